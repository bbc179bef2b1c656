/*
 * Runs a level's state machine. Each Update sets the time scale for the current GameState: frozen
 * in None and Pause, normal in Action and Game, and winAndLoseTimeScale after a result. It then
 * routes Escape between pause, resume and menu, and shows only the GUI panel matching the state.
 * Win and Lose switch state once and request an interstitial ad, while Pause requests one about
 * half the time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class Game : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so it points at the Game of the most recently loaded level.
	/// </summary>
	public static Game Instance;


	public enum GameState
	{
		None = 0,
		Action,
		Game,
		Pause,
		Win,
		Lose
	}
	

	public GameObject gameGUI;
	public GameObject pauseGUI;
	public GameObject winGUI;
	public GameObject loseGUI;
	public Button shootButton;

	public Image playerHealthBar;
	public RectTransform aimTransform;
	public Image aim;
	public Image aimBounds;
	public Button addHealthButton;
	public UITween addHealthButtonTweener;

	public RectTransform tankLabelsContainer;
	public GameObject tankLabelPref;
	public AudioSource audioSource;
	public EasyJoystick joystick;

	public Image reloadProgressImage;
	

	public GameState state;


	public float winAndLoseTimeScale = 1.0f;





	void Awake()
	{
		Instance = this;
		// Starting in None freezes time from the first Update until something moves the state on.
		state = GameState.None;
		if (Sounds.MusicEnabled)
			audioSource.Play ();

	}



	void Update()
	{

		switch(state)
		{
		case GameState.None:
			// The thresholds skip rewriting timeScale every frame when it is already at the
			// target.
			if(Time.timeScale > 0.00001f)
				Time.timeScale = 0;
			break;
		case GameState.Action:
			if(Time.timeScale < 0.99999f)
				Time.timeScale = 1;
			break;
		case GameState.Game:
			if(Time.timeScale < 0.99999f)
				Time.timeScale = 1;
			if(Input.GetKeyDown(KeyCode.Escape))
				Pause();
			break;
		case GameState.Pause:
			if(Time.timeScale > 0.00001f)
				Time.timeScale = 0;
			if(Input.GetKeyDown(KeyCode.Escape))
				Play();
			break;
		case GameState.Win:
			// Assigned every frame, so a change to winAndLoseTimeScale applies on the next frame.
			Time.timeScale = winAndLoseTimeScale;
			if(Input.GetKeyDown(KeyCode.Escape))
				LoadMenu();
			break;
		case GameState.Lose:
			Time.timeScale = winAndLoseTimeScale;
			if(Input.GetKeyDown(KeyCode.Escape))
				LoadMenu();
			break;
		}



		// Runs after the state switch, so panels change in the same frame as the state.
		ShowGUI();
	}


	void FixedUpdate()
	{
		switch (state)
		{
		case GameState.Game:


				break;				
		}
	}




	void ShowGUI()
	{
		ShowSomeGUI(GameState.Game, gameGUI);
		ShowSomeGUI(GameState.Pause, pauseGUI);
		ShowSomeGUI(GameState.Win, winGUI);
		ShowSomeGUI(GameState.Lose, loseGUI);
	}


	/// <summary>
	/// Toggles _gui only when its active flag disagrees with whether state equals _state, so each
	/// panel hides again once state leaves it.
	/// </summary>
	void ShowSomeGUI(GameState _state, GameObject _gui)
	{
		if (state == _state && _gui.activeSelf == false)
			_gui.SetActive (true);
		else if(state != _state && _gui.activeSelf)
			_gui.SetActive(false);
	}






	public void Win()
	{
		// The guard stops repeated calls from requesting the ad again.
		if (state != GameState.Win) 
		{
			state = GameState.Win;
			Ads.ShowAd(null);
		}
	}


	public void Lose()
	{
		if (state != GameState.Lose) 
		{
			state = GameState.Lose;
			Ads.ShowAd(null);
		}
	}



	public void Play()
	{
		UISounds.PlayClick ();
		state = GameState.Game;
	}

	public void Pause()
	{
		UISounds.PlayClick ();
		state = GameState.Pause;
		// Random.Range with floats includes both ends, so this is true for about half of the
		// pauses.
		if(Random.Range(0.0f, 1.0f) > 0.5f)
			Ads.ShowAd(null);
	}



	public void Restart()
	{
		UISounds.PlayClick ();
		// Reloads the current scene, resetting every object in it.
		Application.LoadLevel (Application.loadedLevelName);
	}


	public void NextMap()
	{
		UISounds.PlayClick ();
		// The Loading scene picks a random map and loads it.
		Application.LoadLevel ("Loading");
	}


	public void LoadMenu()
	{
		UISounds.PlayClick ();
		Application.LoadLevel ("MainMenu");
	}















	void WaitingCallbackhanler(ShowResult result)
	{
		switch (result) 
		{
		case ShowResult.Failed:
			break;
		case ShowResult.Finished:
			state = GameState.Pause;
			break;
		case ShowResult.Skipped:
			break;
		}
	}


}

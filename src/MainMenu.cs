/*
 * Drives the main menu. Start shows the on or off button for sound and music from the saved Sounds
 * settings. Each button handler flips its setting and swaps the pair. Update requests one
 * interstitial after ten seconds and quits on Escape.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class MainMenu : MonoBehaviour {

	public GameObject newGameButton;
	public GameObject continueButton;

	public GameObject soundButtonOn;
	public GameObject soundButtonOff;

	public GameObject musicButtonOn;
	public GameObject musicButtonOff;

	public AudioSource audioSource;


	bool adShowed = false;
	float timer;



	void Start () 
	{
		soundButtonOn.SetActive (Sounds.SoundEnabled);
		soundButtonOff.SetActive (!Sounds.SoundEnabled);
		musicButtonOn.SetActive (Sounds.MusicEnabled);
		musicButtonOff.SetActive (!Sounds.MusicEnabled);
		if (Sounds.MusicEnabled)
			audioSource.Play ();
	}




	void Update()
	{
		if (adShowed == false) 
		{
			// adShowed is set even if no ad was ready, so the menu makes no second try.
			if(timer > 10)
			{
				Ads.ShowAd(null);
				adShowed = true;
			}
			timer += Time.deltaTime;
		}

		if(Input.GetKeyDown(KeyCode.Escape))
			Application.Quit();
	}





	/// <summary>
	/// The On button is shown while sound is enabled, so pressing it turns sound off.
	/// </summary>
	public void OnSoundOnButton()
	{
		Sounds.SoundEnabled = false;
		// Sound is already disabled here, so PlayClick stays silent; OnSoundOffButton enables
		// first, so its click is heard.
		UISounds.PlayClick ();
		soundButtonOn.SetActive (false);
		soundButtonOff.SetActive (true);
	}



	public void OnSoundOffButton()
	{
		Sounds.SoundEnabled = true;
		UISounds.PlayClick();
		soundButtonOn.SetActive (true);
		soundButtonOff.SetActive (false);
	}



	public void OnMusicOnButton()
	{
		UISounds.PlayClick ();
		musicButtonOn.SetActive (false);
		musicButtonOff.SetActive (true);
		Sounds.MusicEnabled = false;
		audioSource.Stop ();
	}



	public void OnMusicOffButton()
	{
		UISounds.PlayClick();
		musicButtonOn.SetActive (true);
		musicButtonOff.SetActive (false);
		Sounds.MusicEnabled = true;
		audioSource.Play ();
	}


}

/*
 * Start menu: on first launch it grants 300 coins and records the launch in PlayerPrefs. Its
 * buttons quit the application or load the MainMenu scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StartMenuScript : MonoBehaviour 
{
	public Button exitButton;
	public Button startButton;


	void Start ()
	{
		// FirstLaunch defaults to 0, so the coins are granted only until the flag is saved.
		if (PlayerPrefs.GetInt("FirstLaunch", 0) == 0)
		{
			PlayerPrefs.SetInt("Coins", 300);
			PlayerPrefs.SetInt("FirstLaunch", 1);
			PlayerPrefs.Save();
		}
	}

	public void OnExitButtonClick()
	{
		Application.Quit();
	}

	public void OnStartButtonClick()
	{
		SceneManager.LoadScene("MainMenu");
	}

	void Update ()
	{
	}
}

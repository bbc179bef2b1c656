/*
 * Plays the UI click through one UISounds object kept across scene loads. If no instance has
 * registered in Awake, it is loaded from the "UISounds" resource prefab on first use.
 */
using UnityEngine;

public class UISounds : MonoBehaviour {

	static UISounds Instance;

	public AudioSource audioSource;

	static public void PlayClick()
	{
		if (Sounds.SoundEnabled)
		{
			if (Instance == null)
				LoadInstance ();
			// Skipped while sound is disabled, so the prefab is only loaded once a click can be
			// heard.
			Instance.PlayWithAudioSource("Sounds/click");
		}

	}


	static void LoadInstance()
	{
		GameObject go = Instantiate (Resources.Load<GameObject> ("UISounds"));
		Instance = go.GetComponent<UISounds> ();
		DontDestroyOnLoad (go);
	}


	void Play(string clipName)
	{
		AudioClip clip = Resources.Load<AudioClip> (clipName);
		audioSource.PlayOneShot (clip);
	}

	void PlayWithAudioSource(string clipName)
	{
		AudioClip clip = Resources.Load<AudioClip> (clipName);
		Instance.audioSource.clip = clip;
		audioSource.Play ();
	}


	void Awake()
	{
		if (Instance == null) 
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

}

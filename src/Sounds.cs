/*
 * Keeps the sound and music switches in one lazily created object. They are read from PlayerPrefs
 * on first access, defaulting to on, and saved back on every set.
 */
using UnityEngine;

public class Sounds {
	private static Sounds Instance;



	bool soundEnabled;
	bool musicEnabled;


	public Sounds()
	{
		soundEnabled = PlayerPrefs.GetInt ("SoundEnabled", 1) > 0;
		musicEnabled = PlayerPrefs.GetInt ("MusicEnabled", 1) > 0;
	}


	public static bool SoundEnabled {
		get {
			if(Instance == null)
				Instance = new Sounds ();
			return Instance.soundEnabled;
		}
		set {
			if(Instance == null)
				Instance = new Sounds ();
			// Stored as 1 or -1; the constructor treats any value above zero as enabled.
			PlayerPrefs.SetInt("SoundEnabled", (value?1:-1));
			Instance.soundEnabled = value;
			PlayerPrefs.Save ();
		}
	}


	public static bool MusicEnabled {
		get {
			if(Instance == null)
				Instance = new Sounds ();
			return Instance.musicEnabled;
		}
		set {
			if(Instance == null)
				Instance = new Sounds ();
			PlayerPrefs.SetInt("MusicEnabled", (value?1:-1));
			Instance.musicEnabled = value;
			PlayerPrefs.Save ();
		}
	}

}

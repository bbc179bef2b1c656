/*
 * Accumulates elapsed seconds and formats times as two-digit minutes and seconds.
 */
using UnityEngine;

public class Timer {
	public float time;




	public Timer()
	{
		time = 0;
	}



	public void Add(float dt)
	{
		time += dt;
	}




	public override string ToString()
	{
		int sec = Mathf.FloorToInt (time);
		// Floors to whole seconds, so 125.9 gives "02 : 05"; minutes do not wrap at an hour, so
		// 3700 gives "61 : 40".
		string s = (sec / 60).ToString ("D2") + " : " + (sec % 60).ToString ("D2");
		return s;
	}



	public void Reset()
	{
		time = 0;
	}


	public static string ToString(int seconds)
	{
		string s = (seconds / 60).ToString ("D2") + " : " + (seconds % 60).ToString ("D2");
		return s;
	}

	public static string ToString(float fSeconds)
	{
		// Rounds instead of flooring, so 59.6 becomes "01 : 00".
		int seconds = Mathf.RoundToInt (fSeconds);
		string s = (seconds / 60).ToString ("D2") + " : " + (seconds % 60).ToString ("D2");
		return s;
	}
}

/*
 * Loads a randomly chosen Game_ scene in the background and mirrors its progress on a fill bar.
 * When waitTapIfEnd is set, it holds activation until TapToContinue is called.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Loading : MonoBehaviour {


	private AsyncOperation asyncOp;
	public GameObject button;
	public Image loadingBar;
	public Text message;

	public bool waitTapIfEnd;



	void Start () 
	{
		Time.timeScale = 1;
		// Integer Range excludes the maximum, giving "0", "1" or "2".
		string lvl = Random.Range (0, 3).ToString();
		StartCoroutine(LoadGame(lvl));
		
	}




	void Update()
	{
		if(asyncOp != null)
		{
			// Progress stops at 0.9 while activation is held, so scaling gives a full bar: 0.9 ×
			// 1.111111 ≈ 1.0.
			loadingBar.fillAmount = Mathf.Clamp01(asyncOp.progress * 1.111111f);
			// With waitTapIfEnd the loaded map waits for TapToContinue, whose button shows now.
			if (waitTapIfEnd && asyncOp.progress >= 0.9f)
				button.SetActive(true);
		}
	}




	IEnumerator LoadGame(string lvl)
	{
		asyncOp = Application.LoadLevelAsync ("Game_" + lvl);
		asyncOp.allowSceneActivation = !waitTapIfEnd;
		yield return asyncOp;
	}



	public void TapToContinue()
	{
		asyncOp.allowSceneActivation = true;
	}
}

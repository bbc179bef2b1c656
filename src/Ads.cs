/*
 * Wraps Unity Ads playback for a rewarded placement and a plain video placement. Each call shows
 * its ad only when that placement is ready; otherwise it returns and the callback is never
 * invoked.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class Ads : MonoBehaviour {
    public static void ShowRewardedAd(System.Action<ShowResult> callbackF)
    {
        ShowOptions options = new ShowOptions ();
        // The callback gets the ShowResult when the ad closes; Game passes null, so it ignores the
        // outcome.
        options.resultCallback = callbackF;

        Debug.Log(Advertisement.IsReady("rewardedVideo"));
        if (Advertisement.IsReady("rewardedVideo"))
        {
            Advertisement.Show("rewardedVideo", options);
        }
    }

    public static void ShowAd(System.Action<ShowResult> callbackF)
    {
        ShowOptions options = new ShowOptions ();
        options.resultCallback = callbackF;

        if (Advertisement.IsReady("video"))
        {
            Advertisement.Show("video", options);
        }
    }
}

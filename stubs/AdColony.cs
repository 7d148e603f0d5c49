// Stand-in for the AdColony Unity plugin 2.x (global static class), a video ad service. After
// Configure every zone reports a video available; ShowVideoAd "plays" it at once and raises
// OnVideoFinished.
using UnityEngine;

public static class AdColony
{
    public delegate void VideoFinishedDelegate(bool ad_shown);
    public delegate void AdAvailabilityChangeDelegate(bool available, string zone_id);

    public static VideoFinishedDelegate OnVideoFinished;
    public static AdAvailabilityChangeDelegate OnAdAvailabilityChange;

    public static void Configure(string app_version, string app_id, params string[] zone_ids)
    {
        foreach (string zone in zone_ids)
            if (OnAdAvailabilityChange != null) OnAdAvailabilityChange(true, zone);
    }

    public static bool ShowVideoAd()
    {
        Debug.Log("Ad: video played");
        if (OnVideoFinished != null) OnVideoFinished(true);
        return true;
    }
}

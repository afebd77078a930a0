// Stand-in for the AdColony video ads plug-in: zones are configured but no ad is available,
// unless a test turns on the stand-in-only switch StandInVideoAvailable.
using System;
using UnityEngine;

public static class AdColony
{
    public static Action OnVideoStarted;
    public static Action<bool> OnVideoFinished;
    public static Action<bool, string> OnAdAvailabilityChange;

    static string[] zones = new string[0];
    static bool videoAvailable;

    /// <summary>Stand-in only, off by default: tests set it to offer a video in every configured zone.</summary>
    public static bool StandInVideoAvailable
    {
        get { return videoAvailable; }
        set
        {
            videoAvailable = value;
            foreach (string zone in zones) if (OnAdAvailabilityChange != null) OnAdAvailabilityChange(value, zone);
        }
    }

    public static void Configure(string appVersion, string appId, params string[] zoneIds)
    {
        zones = zoneIds;
        Debug.Log("AdColony.Configure " + appId + " (" + appVersion + ") zones " + string.Join(",", zoneIds));
    }

    public static bool IsVideoAvailable(string zoneId) { return videoAvailable && Array.IndexOf(zones, zoneId) >= 0; }

    public static string StatusForZone(string zoneId)
    {
        if (Array.IndexOf(zones, zoneId) < 0) return "invalid";
        return videoAvailable ? "active" : "loading";
    }

    /// <summary>Starts the video at once; it ends on the next frame, as a played ad reports back later.</summary>
    public static bool ShowVideoAd(string zoneId)
    {
        if (!IsVideoAvailable(zoneId)) return false;
        Debug.Log("AdColony.ShowVideoAd " + zoneId);
        if (OnVideoStarted != null) OnVideoStarted();
        var player = new GameObject("AdColonyVideo");
        UnityEngine.Object.DontDestroyOnLoad(player);
        player.AddComponent<VideoPlayer>();
        return true;
    }

    class VideoPlayer : MonoBehaviour
    {
        void Update()
        {
            Destroy(gameObject);
            if (OnVideoFinished != null) OnVideoFinished(true);
        }
    }
}

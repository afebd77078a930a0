// Stand-in for the MasterAudio sound plug-in: no sound; each call is written to the log.
using UnityEngine;

public static class MasterAudio
{
    public static void FireCustomEvent(string customEventName) { Debug.Log("MasterAudio.FireCustomEvent " + customEventName); }
    public static void StopBus(string busName) { Debug.Log("MasterAudio.StopBus " + busName); }
}

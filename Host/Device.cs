// Stand-in for the phone (a device): answers the push notification plug-in's Java calls.
using System;
using Assets.PushNotification;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Plays the phone for the game's push notification plug-in: its Java calls are answered through the
/// callbacks the plug-in sends back, with the account and device named by DEVICE_USER_ID and DEVICE_ID,
/// and music playing when DEVICE_MUSIC_PLAYING is 1.
/// </summary>
public static class Device
{
    public static void Register()
    {
        string userId = Environment.GetEnvironmentVariable("DEVICE_USER_ID") ?? "player.one@example.com";
        string deviceId = Environment.GetEnvironmentVariable("DEVICE_ID") ?? "device-0001";
        bool musicPlaying = Environment.GetEnvironmentVariable("DEVICE_MUSIC_PLAYING") == "1";
        AndroidJavaClass.Reply = (className, method, args) =>
        {
            switch (method)
            {
                case "getUserId": AndroidPushNotification.OnUserIdReceived(new JObject { ["userId"] = userId }.ToString()); break;
                case "getDeviceId": AndroidPushNotification.OnDeviceIdReceived(new JObject { ["deviceId"] = deviceId }.ToString()); break;
                case "isMusicActive": AndroidPushNotification.OnIsMusicActiveReceived(new JObject { ["isMusicActive"] = musicPlaying }.ToString()); break;
                // The push channel this device gets from the sender named in the call's JSON.
                case "getChannelUri":
                    string senderId = (string)JObject.Parse((string)args[0])["senderId"];
                    AndroidPushNotification.OnChannelUriUpdated(new JObject { ["channelUri"] = "gcm:" + senderId + ":" + deviceId }.ToString());
                    break;
            }
            return null;
        };
    }
}

/*
 * Bridges C# to a Java class named by pushNotificationClass through Unity's AndroidJavaClass. Each
 * request is a static Java call, and the result arrives later as a JSON string in the matching
 * On... method. That method deserializes the string, reads one field and passes it to a static
 * Action. For example, GetUserId asks for the value and OnUserIdReceived later raises
 * UserIdReceived. A listener must be subscribed before the answer comes back, or the value is
 * dropped. The Java class handle is created on first use and reused after that.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.MiniJSON;

namespace Assets.PushNotification
{
    public class AndroidPushNotification 
    {
        private const string DEBUG_TAG = "AndroidPushNotification => ";
        // class name of the PushNotification class from PushNotification package
        private const string pushNotificationClass = "notification.PushNotification";
        public const string SelveFenInfinitySenderId = "YOUR_GCM_SENDER_ID";
        public const string StoreTestSenderId = "YOUR_TEST_GCM_SENDER_ID";

        /// <summary>
        /// Cached handle, null until the PushNotification property is first read; all later calls
        /// reuse the same instance.
        /// </summary>
        static private AndroidJavaClass pushNotification;
        /// <summary>
        /// Each of these Actions stays null until a caller subscribes; the On... handlers check for
        /// null and silently drop the result in that case.
        /// </summary>
        static public Action<string> TokenUpdated;
        static public Action<string> UserIdReceived;
        static public Action<string> DeviceIdReceived;
        static public Action<bool> MusicIsActiveReceived;

        static public AndroidJavaClass PushNotification
        {
            get
            {
                if (pushNotification == null)
                {
                    pushNotification = new AndroidJavaClass(pushNotificationClass);
                    if (pushNotification == null)
                    {
                        throw new MissingReferenceException(string.Format("AndroidPushNotification failed to load {0} class", pushNotificationClass));
                    }
                }
                return pushNotification;
            }
        }

        /// <summary>
        /// Wraps the sender id in a one-key JSON object such as {"senderId":"abc"} and passes it to
        /// getChannelUri as a single string argument.
        /// </summary>
        public static void GetChannelUri(string senderId) {

            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("senderId", senderId);

            string instruction = Json.Serialize(dictionary);

            PushNotification.CallStatic("getChannelUri", instruction);
        }

        public static void GetUserId() {
            PushNotification.CallStatic("getUserId");
        }

        public static void GetDeviceId() {
            PushNotification.CallStatic("getDeviceId");
        }
        
        public static void GetMusicIsActive() {
            PushNotification.CallStatic("isMusicActive");
        }

        /// <summary>
        /// Expects a JSON object holding "channelUri"; the message is parsed only when a listener
        /// exists, and a missing key throws KeyNotFoundException.
        /// </summary>
        static public void OnChannelUriUpdated(string message)
        {
            var dic = Json.Deserialize(message) as Dictionary<string, object>;

            if (TokenUpdated != null) {
                TokenUpdated(dic["channelUri"] as string);
            }
            
        }

        static public void OnUserIdReceived(string message) {
            var dic = Json.Deserialize(message) as Dictionary<string, object>;

            if (UserIdReceived != null) {
                UserIdReceived(dic["userId"] as string);
            }
        }

        static public void OnDeviceIdReceived(string message) {
            var dic = Json.Deserialize(message) as Dictionary<string, object>;

            if (DeviceIdReceived != null) {
                DeviceIdReceived(dic["deviceId"] as string);
            }
        }

        /// <summary>
        /// The value is unboxed straight to bool, so anything other than a JSON true or false in
        /// "isMusicActive" throws InvalidCastException.
        /// </summary>
        static public void OnIsMusicActiveReceived(string message) {
            var dic = Json.Deserialize(message) as Dictionary<string, object>;

            if (MusicIsActiveReceived != null) {
                MusicIsActiveReceived((bool) dic["isMusicActive"]);
            }
        }
    }
}

/*
 * Declares an iOS counterpart that holds only a debug tag.
 */
using UnityEngine;

namespace Assets.PushNotification
{

    public class IOSPushNotification
    {
        private const string DEBUG_TAG = "Assets.PushNotification.IOSPushNotification => ";

    }

}

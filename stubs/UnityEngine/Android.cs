// Stand-in for the Unity engine's AndroidJavaClass: no device here. Each CallStatic is recorded and handed to
// the reply hook, which the start and the tests may set to play the device.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        /// <summary>Stand-in only: every static call made, in order.</summary>
        public static readonly List<(string className, string method, object[] args)> Calls = new List<(string, string, object[])>();
        /// <summary>Stand-in only: answers a static call (class, method, arguments); unset, calls answer null.</summary>
        public static Func<string, string, object[], object> Reply;

        readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args)
        {
            Calls.Add((className, methodName, args));
            Reply?.Invoke(className, methodName, args);
        }
    }
}

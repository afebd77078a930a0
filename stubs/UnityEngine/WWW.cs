// Stand-in for the Unity engine's WWW and WWWForm: the in-process stand-in service registered for the
// address's prefix (WWW.Register) answers, done from the next frame. Nothing leaves the process: an
// address no service answers is logged and gets an empty reply, as a failed request has.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Answer = System.Func<string, string, byte[], System.Collections.Generic.Dictionary<string, string>, string>;

namespace UnityEngine
{
    public class WWW
    {
        static readonly List<(string prefix, Answer answer)> services = new List<(string, Answer)>();

        /// <summary>Stand-in only: addresses starting with the prefix are answered in-process by the function of
        /// (url, method, body, headers): its string is the response body; null answers as not found.</summary>
        public static void Register(string urlPrefix, Answer answer)
        {
            services.RemoveAll(s => s.prefix == urlPrefix);
            services.Add((urlPrefix, answer));
        }

        readonly int answeredFrame;
        byte[] result;

        readonly string url;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, byte[] postData)
        {
            this.url = url;
            string method = postData == null ? "GET" : "POST";
            var service = services.Where(s => url.StartsWith(s.prefix)).OrderByDescending(s => s.prefix.Length).FirstOrDefault();
            if (service.answer != null)
            {
                string body = service.answer(url, method, postData, new Dictionary<string, string>());
                if (body != null) result = Encoding.UTF8.GetBytes(body);
            }
            else Debug.LogWarning("WWW " + url + ": no service answers this address");
            answeredFrame = Time.frameCount;
        }

        public bool isDone { get { return Time.frameCount > answeredFrame; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public byte[] bytes { get { return isDone && result != null ? result : new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public void Dispose() { }
        /// <summary>Pictures are not decoded here: a blank texture named after the address.</summary>
        public Texture2D texture { get { return new Texture2D { name = url }; } }
    }

    public class WWWForm
    {
        // Only the game over board's screenshot posts a form, and nothing starts it.
        public void AddField(string fieldName, string value) { throw new NotSupportedException(); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { throw new NotSupportedException(); }
    }
}

// Stand-in for the Unity engine's WWW and WWWForm: real HTTP with HttpClient on a background task, unless an
// in-process stand-in service registered the address's prefix (WWW.Register); then it answers, done from
// the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Answer = System.Func<string, string, byte[], System.Collections.Generic.Dictionary<string, string>, string>;

namespace UnityEngine
{
    public class WWW
    {
        static readonly List<(string prefix, Answer answer)> services = new List<(string, Answer)>();
        static readonly HttpClient http = new HttpClient();

        /// <summary>Stand-in only: addresses starting with the prefix are answered in-process by the function of
        /// (url, method, body, headers): its string is the response body; null answers as not found.</summary>
        public static void Register(string urlPrefix, Answer answer)
        {
            services.RemoveAll(s => s.prefix == urlPrefix);
            services.Add((urlPrefix, answer));
        }

        readonly Task task;
        readonly int answeredFrame = -1;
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
                answeredFrame = Time.frameCount;
            }
            else task = Task.Run(() => Fetch(method, postData));
        }

        async Task Fetch(string method, byte[] postData)
        {
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(method), url);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                HttpResponseMessage response = await http.SendAsync(request);
                if (response.IsSuccessStatusCode) result = await response.Content.ReadAsByteArrayAsync();
                else Debug.LogWarning("WWW " + url + ": " + (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception e) { Debug.LogWarning("WWW " + url + ": " + e.Message); }
        }

        public bool isDone { get { return task == null ? Time.frameCount > answeredFrame : task.IsCompleted; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public byte[] bytes { get { return isDone && result != null ? result : new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public void Dispose() { }
        /// <summary>Pictures are not decoded here: a blank texture named after the address.</summary>
        public Texture2D texture { get { return new Texture2D { name = url }; } }
    }

    public class WWWForm
    {
        readonly List<(string name, byte[] value, string fileName)> fields = new List<(string, byte[], string)>();

        public void AddField(string fieldName, string value) { fields.Add((fieldName, Encoding.UTF8.GetBytes(value), null)); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { fields.Add((fieldName, contents, fileName)); }
    }
}

// Stand-in for UnityEngine.WWW and WWWForm over HttpClient: a GET, or a form POST, that a
// coroutine waits on.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<(byte[] body, string error)> request;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            request = Send(url, form);
        }

        static async Task<(byte[], string)> Send(string url, WWWForm form)
        {
            try
            {
                HttpResponseMessage response = form == null
                    ? await client.GetAsync(url)
                    : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                return (body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception e)
            {
                return (new byte[0], e.Message);
            }
        }

        public bool isDone { get { return request.IsCompleted; } }
        /// <summary>A frame that waits on the network lasts as long as the frame in real time too.</summary>
        public override bool keepWaiting { get { return !request.Wait(TimeSpan.FromSeconds(Time.unscaledDeltaTime)); } }
        /// <summary>The answer's body, also when the server answered an error.</summary>
        public byte[] bytes { get { return request.Result.body; } }
        public string error { get { return request.Result.error; } }
    }
}

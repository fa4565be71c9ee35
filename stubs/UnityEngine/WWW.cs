// Stand-in for the Unity engine: WWW, a real HTTP request made with .NET's HttpClient; a coroutine
// that yields it resumes once the request is done.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient s_client = new HttpClient();
        readonly Task m_task;
        public string error { get; private set; }
        public string text { get; private set; } = "";

        public WWW(string url) { m_task = Run(() => s_client.GetAsync(url)); }
        public WWW(string url, byte[] postData) { m_task = Run(() => s_client.PostAsync(url, new ByteArrayContent(postData))); }

        public bool isDone { get { return m_task.IsCompleted; } }

        async Task Run(Func<Task<HttpResponseMessage>> send)
        {
            try
            {
                using (HttpResponseMessage response = await send())
                {
                    text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { error = e.Message; }
        }

        public void Dispose() { }
    }
}

// Engine stand-in: WWW, an HTTP GET started at construction. It uses HttpClient with its default
// proxy, so the standard http_proxy setting decides where the request goes.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task task;
        string body = string.Empty;
        string failure;

        public WWW(string url)
        {
            task = Fetch(url);
        }

        async Task Fetch(string address)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(address).ConfigureAwait(false))
                {
                    body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e.GetBaseException().Message;
            }
        }

        public bool isDone => task.IsCompleted;
        public string text => isDone ? body : string.Empty;
        public string error => isDone ? failure : null;
        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
    }
}

namespace UnityEngine.Networking
{
    /// <summary>The namespace is named by the scripts' using directives only; nothing calls the class.</summary>
    public class UnityWebRequest { }
}

// Stand-in for the Unity engine's WWW (not the engine): a real HTTP GET through HttpClient; text, error, isDone.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        private readonly Task task;
        private string m_Text = "";
        private string m_Error;
        private byte[] m_Bytes = new byte[0];

        public WWW(string url)
        {
            task = Fetch(url);
        }

        public bool isDone => task.IsCompleted;
        public string text => isDone ? m_Text : "";
        public string error => isDone ? m_Error : null;

        private async Task Fetch(string address)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(address).ConfigureAwait(false))
                {
                    m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    m_Text = System.Text.Encoding.UTF8.GetString(m_Bytes);
                    if (!response.IsSuccessStatusCode)
                    {
                        m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception ex)
            {
                m_Error = ex is TaskCanceledException ? "Request timeout" : ex.Message;
            }
        }

        // A coroutine waiting on the request holds the frame until it is answered (at most the
        // client's timeout), so a run does not depend on how fast the answer comes.
        internal void WaitBriefly()
        {
            try
            {
                task.Wait(TimeSpan.FromSeconds(15));
            }
            catch (AggregateException)
            {
            }
        }
    }
}

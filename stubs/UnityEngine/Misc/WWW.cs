// Stand-in for UnityEngine.WWW and WWWForm (Unity engine): a real HTTP GET through HttpClient, started when
// the WWW is made. Its results wait for the answer, so a coroutine that yields it resumes on the next frame
// with the answer in, whatever the network's timing: the same input gives the same run.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW
    {
        private static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private Task m_request;
        private byte[] m_bytes = new byte[0];
        private string m_error;

        public WWW(string url)
        {
            m_request = Task.Run(() => Fetch(url));
        }

        /// <summary>
        /// Blocks until the answer is in, so it is always true, whereas Unity's isDone is false
        /// while the download runs.
        /// </summary>
        public bool isDone
        {
            get
            {
                m_request.Wait();
                return true;
            }
        }

        public string error
        {
            get
            {
                m_request.Wait();
                return m_error;
            }
        }

        public string text
        {
            get
            {
                m_request.Wait();
                return Encoding.UTF8.GetString(m_bytes);
            }
        }

        public byte[] bytes
        {
            get
            {
                m_request.Wait();
                return m_bytes;
            }
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public static string UnEscapeURL(string s)
        {
            return WebUtility.UrlDecode(s);
        }

        private void Fetch(string url)
        {
            try
            {
                using (HttpResponseMessage response = s_client.GetAsync(url).GetAwaiter().GetResult())
                {
                    m_bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                    {
                        m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                m_error = e.Message;
            }
        }
    }

    public sealed class WWWForm
    {
        private List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        private List<KeyValuePair<string, byte[]>> m_files = new List<KeyValuePair<string, byte[]>>();

        public void AddField(string fieldName, string value)
        {
            m_fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        /// <summary>
        /// fileName and mimeType are dropped, whereas Unity keeps them for the multipart upload.
        /// </summary>
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            m_files.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
        }
    }
}

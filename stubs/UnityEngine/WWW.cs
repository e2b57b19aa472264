// Stand-in for UnityEngine.WWW (Unity engine): a real HTTP GET with HttpClient, which honours the standard
// http_proxy variable. The first frame that asks isDone waits for the answer, so what a run sees does not
// depend on how fast the frames are pumped. texture is a Texture2D of the PNG's size (from
// its header; 8 x 8 when the bytes are no PNG). With Application.internetReachability NotReachable it
// fails at once, as a phone without a connection would.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly Task m_request;
        private volatile bool m_done;
        private byte[] m_bytes = new byte[0];
        private string m_error;

        public string url { get; }

        public WWW(string p_url)
        {
            url = p_url;
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                m_error = "Cannot resolve destination host";
                m_done = true;
                return;
            }
            m_request = Task.Run(get);
        }

        private async Task get()
        {
            try
            {
                using (HttpResponseMessage l_response = await s_client.GetAsync(url))
                {
                    m_bytes = await l_response.Content.ReadAsByteArrayAsync();
                    if (!l_response.IsSuccessStatusCode)
                    {
                        m_error = (int)l_response.StatusCode + " " + l_response.ReasonPhrase;
                    }
                }
            }
            catch (Exception l_exception)
            {
                m_error = l_exception is TaskCanceledException ? "Request timeout" : l_exception.Message;
            }
            m_done = true;
        }

        public bool isDone
        {
            get
            {
                m_request?.Wait();
                return m_done;
            }
        }

        // Like Unity, the results are empty (error null) until the request is done.
        public string error => m_done ? m_error : null;
        public byte[] bytes => m_done ? m_bytes : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);

        // A new texture each call, as in Unity.
        public Texture2D texture
        {
            get
            {
                byte[] l_b = bytes;
                bool l_png = l_b.Length >= 24 && l_b[0] == 0x89 && l_b[1] == (byte)'P' && l_b[2] == (byte)'N' && l_b[3] == (byte)'G';
                int l_width = l_png ? (l_b[16] << 24) | (l_b[17] << 16) | (l_b[18] << 8) | l_b[19] : 8;
                int l_height = l_png ? (l_b[20] << 24) | (l_b[21] << 16) | (l_b[22] << 8) | l_b[23] : 8;
                return new Texture2D(url, l_width, l_height);
            }
        }
    }
}

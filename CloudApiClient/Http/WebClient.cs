using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace CloudApiClient.Http
{
    /// <summary>
    /// Plain requests to the cloud service. Every answer, an error status included, comes back as
    /// its status and its body; only a service that can't be reached throws.
    /// </summary>
    public class WebClient
    {
        private static readonly HttpClient client = new HttpClient();

        public Tuple<ResponseInfo, string> Get(string url, Dictionary<string, string> headers)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, url), headers);
        }

        public Tuple<ResponseInfo, string> Post(string url, string payload, Dictionary<string, string> headers)
        {
            return Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(payload, Encoding.UTF8) }, headers);
        }

        /// <summary>
        /// Content headers such as Content-Type go on the body; a request without one, a GET,
        /// sends none of them.
        /// </summary>
        private static Tuple<ResponseInfo, string> Send(HttpRequestMessage request, Dictionary<string, string> headers)
        {
            using (request)
            {
                foreach (var header in headers)
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(header.Key);
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using (var response = client.SendAsync(request).GetAwaiter().GetResult())
                {
                    string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    return Tuple.Create(new ResponseInfo { StatusCode = response.StatusCode }, body);
                }
            }
        }
    }
}

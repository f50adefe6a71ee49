/*
 * Holds an answer's HTTP status; WebClient returns the body beside it.
 */
using System.Net;

namespace CloudApiClient.Http
{
    public class ResponseInfo
    {
        public HttpStatusCode StatusCode { get; set; }
    }
}

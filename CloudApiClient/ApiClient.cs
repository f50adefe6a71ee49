using System;
using System.Collections.Generic;
using CloudApiClient.Http;
using FMSLib;
using FMSLib.Models;
using Newtonsoft.Json;

namespace CloudApiClient
{
    /// <summary>
    /// The calls that act for a vessel, authorized by the vessel's own token.
    /// </summary>
    public class ApiClient
    {
        private readonly WebClient webClient = new WebClient();
        private readonly Endpoints endpoint = new Endpoints();

        /// <summary>
        /// Sends the config's tags for its vessel; the server keeps them in place of the ones it had.
        /// </summary>
        public Tuple<ResponseInfo, string> UploadBindings(Config config)
        {
            var headers = new Dictionary<string, string>()
            {
                { "Content-Type", "application/json" },
                { "Accept", "application/json" },
                { "Authorization", "Bearer " + config.Token }
            };
            string payload = JsonConvert.SerializeObject(new { config.VesselId, config.Bindings });
            return webClient.Post(endpoint.UploadTagsUrl, payload, headers);
        }
    }
}

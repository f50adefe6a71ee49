using System;
using System.IO;
using System.Net;
using CloudApiClient;
using FMSLib.Models;
using log4net;
using Newtonsoft.Json;

namespace FleetViewClient.Helper
{
    public static class BindingHelper
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(BindingHelper));

        /// <summary>
        /// Writes the config to the file and, unless isLocal, uploads its tags. Returns 1 on
        /// success and 0 where the server refuses or can't be reached; the cause goes to the log.
        /// </summary>
        public static int SaveBindingsToFile(Config config, ApiClient apiClient, string file, bool isLocal)
        {
            File.WriteAllText(file, JsonConvert.SerializeObject(config, Formatting.Indented));
            if (isLocal)
            {
                return 1;
            }

            try
            {
                var response = apiClient.UploadBindings(config);
                if (response.Item1.StatusCode == HttpStatusCode.OK)
                {
                    return 1;
                }
                log.Error("Upload for vessel " + config.VesselId + " refused: " + (int)response.Item1.StatusCode + " " + response.Item2);
            }
            catch (Exception ex)
            {
                log.Error("Upload for vessel " + config.VesselId + " failed.", ex);
            }
            return 0;
        }
    }
}

using System.Configuration;

namespace FMSLib
{
    /// <summary>
    /// The cloud service's addresses, built on the base address in the appSettings key ServerUrl,
    /// or on http://localhost:5000/ where the key is absent.
    /// </summary>
    public class Endpoints
    {
        private const string DEFAULT_SERVER_URL = "http://localhost:5000/";

        private readonly string serverUrl;

        public Endpoints()
        {
            serverUrl = (ConfigurationManager.AppSettings["ServerUrl"] ?? DEFAULT_SERVER_URL).TrimEnd('/') + "/";
        }

        public string LoginUrl { get { return serverUrl + "api/account/login"; } }
        public string VerifyOTPUrl { get { return serverUrl + "api/account/verify-otp"; } }
        public string GetAllVesselUrl { get { return serverUrl + "api/vessels"; } }
        public string GetVesselTokenUrl { get { return serverUrl + "api/vessels/token"; } }
        public string DeleteTagUrl { get { return serverUrl + "api/tags/delete"; } }
        public string UploadTagsUrl { get { return serverUrl + "api/tags/upload"; } }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using HttpStatusCode = System.Net.HttpStatusCode;
using System.Threading;
using CloudApiClient;
using CloudApiClient.Http;
using FleetViewClient.Helper;
using FleetViewClient.Services;
using FMSLib;
using FMSLib.Models;
using FMSLib.Request.Account;
using FMSLib.Response.Account;
using Newtonsoft.Json;
using Xunit;

namespace FMSConfig.Tests
{
    /// <summary>
    /// Starts the stand-in cloud service on the address that Endpoints uses by default, and keeps
    /// what it prints.
    /// </summary>
    public sealed class CloudServiceFixture : IDisposable
    {
        private readonly Process server;
        private readonly List<string> output = new List<string>();

        public CloudServiceFixture()
        {
            // --urls feeds the server's urls setting, and this address equals the default that
            // Endpoints builds every address on.
            var start = new ProcessStartInfo("dotnet", "FmsServer.dll --urls http://localhost:5000")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            server = Process.Start(start);
            // Lines arrive on another thread, so they are added under the lock that readers take;
            // a null Data marks the end of the stream and is skipped.
            server.OutputDataReceived += (sender, e) => { lock (output) { if (e.Data != null) output.Add(e.Data); } };
            server.BeginOutputReadLine();
            // Blocks until the host logs that it listens, so no test sends a request too early;
            // the server's Warning filter covers only Microsoft.AspNetCore, so this line still
            // prints.
            WaitForLine(0, "Now listening on");
        }

        public int LineCount
        {
            get { lock (output) { return output.Count; } }
        }

        /// <summary>
        /// The first line from the given one on that holds the text.
        /// </summary>
        public string WaitForLine(int from, string text)
        {
            // Polls every 100 ms up to 300 times, about 30 seconds, and stops early if the process
            // exits; the lock spans only the scan, never the sleep.
            for (int waited = 0; waited < 300 && !server.HasExited; waited++)
            {
                lock (output)
                {
                    string line = output.Skip(from).FirstOrDefault(l => l.Contains(text));
                    if (line != null)
                    {
                        return line;
                    }
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("The stand-in server printed no line with: " + text);
        }

        public void Dispose()
        {
            server.Kill(true);
            server.Dispose();
        }
    }

    public class CloudServiceTests : IClassFixture<CloudServiceFixture>
    {
        private readonly CloudServiceFixture server;
        private readonly WebClient webClient = new WebClient();
        private readonly Endpoints endpoint = new Endpoints();
        /// <summary>
        /// xUnit builds a new instance for each test, so changes to these headers last only within
        /// one test.
        /// </summary>
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>()
        {
            { "Content-Type", "application/json" },
            { "Accept", "application/json" }
        };

        public CloudServiceTests(CloudServiceFixture server)
        {
            this.server = server;
        }

        private Tuple<ResponseInfo, string> Login(string username, string password)
        {
            return webClient.Post(endpoint.LoginUrl, JsonConvert.SerializeObject(new LoginRequest { Username = username, Password = password }), headers);
        }

        private Tuple<ResponseInfo, string> GetVessels(string token)
        {
            headers["Authorization"] = "Bearer " + token;
            return webClient.Get(endpoint.GetAllVesselUrl, headers);
        }

        private Config VesselConfig(int vesselId, params string[] dataTagNames)
        {
            // Signs in as the seeded operator and requests a token for the vessel; the Config
            // pairs that vessel token with its id, as UploadBindings needs.
            headers["Authorization"] = "Bearer " + JsonConvert.DeserializeObject<LoginResponse>(Login("operator", "operator123").Item2).Token;
            var response = webClient.Get(endpoint.GetVesselTokenUrl + "?vesselId=" + vesselId, headers);
            return new Config
            {
                VesselId = vesselId,
                Token = JsonConvert.DeserializeObject<LoginResponse>(response.Item2).Token,
                Bindings = dataTagNames.Select(n => new ConfiguredBinding { DataTagName = n }).ToList()
            };
        }

        [Fact]
        public void SignInShowsTheVesselList()
        {
            var login = JsonConvert.DeserializeObject<LoginResponse>(Login("operator", "operator123").Item2);
            Assert.False(login.tfaEnabled);

            var response = GetVessels(login.Token);

            Assert.Equal(HttpStatusCode.OK, response.Item1.StatusCode);
            Assert.Equal(3, JsonConvert.DeserializeObject<List<IdName>>(response.Item2).Count);
        }

        [Fact]
        public void SignInWithAOneTimeCode()
        {
            int from = server.LineCount;
            var login = JsonConvert.DeserializeObject<LoginResponse>(Login("admin", "admin123").Item2);
            Assert.True(login.tfaEnabled);
            // With two-factor on, the returned token only awaits a code and opens no vessel list;
            // the code is the last word of the line the server prints.
            Assert.Equal(HttpStatusCode.Unauthorized, GetVessels(login.Token).Item1.StatusCode);
            string code = server.WaitForLine(from, "One-time code for admin").Split(' ').Last();

            var confirm = new OTPConfirmRequest { OTP = code, Username = "admin", Password = "admin123" };
            // headers still carry the pending token set by GetVessels above, which verify-otp uses
            // to find the code.
            var response = webClient.Post(endpoint.VerifyOTPUrl, JsonConvert.SerializeObject(confirm), headers);

            Assert.Equal(HttpStatusCode.OK, response.Item1.StatusCode);
            Assert.Equal(HttpStatusCode.OK, GetVessels(JsonConvert.DeserializeObject<LoginResponse>(response.Item2).Token).Item1.StatusCode);
        }

        [Fact]
        public void AWrongPasswordAnswersTheErrorList()
        {
            var response = Login("operator", "wrong");

            Assert.Equal(HttpStatusCode.BadRequest, response.Item1.StatusCode);
            Assert.Single(JsonConvert.DeserializeObject<ErrorList>(response.Item2).Error);
        }

        [Fact]
        public void SettingTheVesselSavesAndUploadsItsTags()
        {
            Config config = VesselConfig(2, "tank.T1.Level", "tank.T1.Temp");
            string file = Path.GetTempFileName();
            int from = server.LineCount;

            // The file is written first, then the tags are uploaded with the vessel token; 1 means
            // the server answered 200.
            Assert.Equal(1, BindingHelper.SaveBindingsToFile(config, new ApiClient(), file, false));

            // The server replaces the vessel's tags with the upload and prints them in the order
            // sent.
            Assert.Contains("Vessel 2 holds 2 tags: tank.T1.Level, tank.T1.Temp", server.WaitForLine(from, "Vessel 2 holds"));
            Assert.Equal("tank.T1.Level", JsonConvert.DeserializeObject<Config>(File.ReadAllText(file)).Bindings[0].DataTagName);
        }

        [Fact]
        public void AnUploadTheServerRefusesGivesZero()
        {
            Config config = VesselConfig(1, "tank.T1.Level");
            // The token stays bound to vessel 1, so the server answers 401 for vessel 3 and the
            // helper returns 0, though the file is already written.
            config.VesselId = 3;

            Assert.Equal(0, BindingHelper.SaveBindingsToFile(config, new ApiClient(), Path.GetTempFileName(), false));
        }

        [Fact]
        public void DeletingATagOnTheServer()
        {
            string file = Path.GetTempFileName();
            BindingHelper.SaveBindingsToFile(VesselConfig(3, "tank.T1.Level", "tank.T1.Temp"), new ApiClient(), file, false);
            var manager = new ConfiguredBindingsManager();
            manager.LoadBindingsFromFile(file);
            // Content-Encoding is a content header and this GET has no body, so Send adds it
            // nowhere.
            headers["Content-encoding"] = "gzip, deflate";
            headers["Authorization"] = "Bearer " + manager.GetTokenString();
            string url = endpoint.DeleteTagUrl + "?dataTagName=tank.T1.Level&VesselId=" + manager.GetVesselId();
            int from = server.LineCount;

            // The server drops the tag from its stored set; the next steps drop it locally and
            // upload the rest.
            Assert.Equal(HttpStatusCode.OK, webClient.Get(url, headers).Item1.StatusCode);
            manager.RemoveBinding(manager.GetBinding("tank.T1.Level"));
            Assert.Equal(1, manager.SaveBindingsToFile(file));

            Assert.Contains("Vessel 3 holds 1 tags: tank.T1.Temp", server.WaitForLine(from, "Vessel 3 holds"));
            // A second delete of the same tag finds it gone and answers 404.
            Assert.Equal(HttpStatusCode.NotFound, webClient.Get(url, headers).Item1.StatusCode);
        }

        /// <summary>
        /// The server's error body: one list of messages under Error.
        /// </summary>
        private class ErrorList
        {
            public List<string> Error { get; set; }
        }
    }
}

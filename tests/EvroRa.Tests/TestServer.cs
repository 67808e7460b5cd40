using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using EvroRa.Commands;
using EvroRa.DTO;
using EvroRa.Enums;
using EvroRa.Server;
using EvroRa.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvroRa.Tests
{
    /// <summary>
    /// The stand-in server, started in-process on a free loopback port, with the app's
    /// AppConfig.Url pointed at it through EVRORA_SERVER_URL.
    /// </summary>
    public static class TestServer
    {
        /// <summary>
        /// Starts a server with fresh state from the seed (or <paramref name="dataFile"/>) and
        /// points the app at it.
        /// </summary>
        public static string Start(string dataFile = null)
        {
            TestPlatform.Init();
            Url = ServerHost.Start("http://127.0.0.1:0", dataFile).Urls.First();
            Environment.SetEnvironmentVariable("EVRORA_SERVER_URL", Url);
            AppConfig.SetAppEnvironment(AppConfig.Environment);
            return Url;
        }

        public static string Url { get; private set; }

        /// <summary>A copy of the seed, changed, for <see cref="Start"/>.</summary>
        public static string Seed(Action<JObject> change)
        {
            var seed = JObject.Parse(File.ReadAllText(ServerHost.DefaultDataFile()));
            change(seed);
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "seed.json");
            File.WriteAllText(file, seed.ToString());
            return file;
        }

        /// <summary>
        /// Signs in on the server's sign-in page as the web view would, and reads the callback
        /// page's login JSON as the app does.
        /// </summary>
        public static async Task<SessionDTO> SignInAsync(string userName, string password)
        {
            var client = new HttpClient();
            var page = await client.PostAsync(Url + "/portal/hsid/mobile/signin", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["username"] = userName,
                ["password"] = password
            }));
            var text = await page.Content.ReadAsStringAsync();
            var json = text.Substring(text.IndexOf('\'') + 1, text.LastIndexOf('\'') - text.IndexOf('\'') - 1);
            var user = JsonConvert.DeserializeObject<List<HSIDLoginDTO>>(json)[0];
            return new SessionDTO
            {
                SessionID = user.SessionId,
                Employers = user.Employers,
                SelectedEmployer = user.Employers[0],
                FirstName = user.Employee.FirstName,
                LoggedIn = true
            };
        }

        /// <summary>
        /// Files a $42.50 Lakeside Pharmacy claim from yesterday for the signed-in member, through
        /// the app's ClaimService, as the website would.
        /// </summary>
        public static async Task<ClaimPreprocessDTO> SubmitClaimAsync(SessionDTO user)
        {
            var command = new SubmitClaimCommand { employeeId = user.SelectedEmployer.EmployeeID, sessionId = user.SessionID };
            var claims = new ClaimService(new DataService());
            var day = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
            var types = await claims.ServiceTypes(new ServiceTypeCommand { employeeId = command.employeeId, sessionId = command.sessionId, DateOfService = day });
            return await claims.SubmitClaim(command, ClaimSubmitOptions.FinalSubmit, new ClaimPreprocessDTO
            {
                DateOfService = day,
                ServiceFor = (await claims.ClaimPrefill(command)).ServiceFors[0].Id,
                ServiceTypeId = types.Types[0].ServiceTypeId,
                ProviderName = "Lakeside Pharmacy",
                ClaimAmount = "$42.50"
            });
        }
    }
}

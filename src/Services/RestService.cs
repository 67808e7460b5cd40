using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvroRa.Services
{
    /// <summary>
    /// Posts commands as JSON to the server's API under AppConfig.Url and reads the JSON answer.
    /// The claim calls sit under "claims/".
    /// </summary>
    public class RestService<T>
    {
        private static readonly HttpClient HttpClient = new HttpClient();

        private static string Prefix => typeof(T) == typeof(ClaimService) ? "claims/" : string.Empty;

        /// <summary>
        /// Posts the command to the path; null when the server does not answer with success.
        /// </summary>
        public Task<TResponse> Read<TResponse>(object command, string path)
        {
            return Send<TResponse>(HttpMethod.Post, command, path);
        }

        public Task<TResponse> Delete<TResponse>(object command, string path)
        {
            return Send<TResponse>(HttpMethod.Delete, command, path);
        }

        /// <summary>
        /// Posts the command and hands back the answer's payload with its webSuccessFail code as
        /// Status and its webFailException as Error; null when the server does not answer.
        /// </summary>
        protected async Task<ServiceResponse<TPayload>> Respond<TPayload>(object command, string path)
        {
            var json = await Read<JObject>(command, path);
            if (json == null)
                return null;

            var payload = json["payload"];
            return new ServiceResponse<TPayload>
            {
                Response = payload == null || payload.Type == JTokenType.Null ? default : payload.ToObject<TPayload>(),
                Status = (string)json["webSuccessFail"],
                Error = (string)json["webFailException"]
            };
        }

        private static async Task<TResponse> Send<TResponse>(HttpMethod method, object command, string path)
        {
            var request = new HttpRequestMessage(method, $"{AppConfig.Url}/api/{Prefix}{path}")
            {
                Content = new StringContent(JsonConvert.SerializeObject(command), Encoding.UTF8, "application/json")
            };

            using (var response = await HttpClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                    return default;

                return JsonConvert.DeserializeObject<TResponse>(await response.Content.ReadAsStringAsync());
            }
        }
    }
}

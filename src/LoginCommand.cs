/*
 * Username, password, device and optional token; standalone, carrying no employee or session id.
 */
namespace EvroRa
{
    public class LoginCommand
    {
        public string username { get; set; }

        public string password { get; set; }

        public string device { get; set; }

        public string optionalToken { get; set; }
    }
}

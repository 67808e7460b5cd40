using System.IO;

namespace EvroRa.Tests
{
    /// <summary>
    /// The app started on the stand-in phone against a fresh stand-in server, as a user starts it.
    /// </summary>
    public static class TestPhone
    {
        public static Phone.Phone Start(string dataFile = null)
        {
            var url = TestServer.Start(dataFile);
            var phone = new Phone.Phone();
            phone.Start(url, Directory.CreateTempSubdirectory().FullName);
            return phone;
        }

        /// <summary>
        /// Signs in on the web sign-in page; the screen after the login JSON has been read.
        /// </summary>
        public static string SignIn(this Phone.Phone phone, string userName, string password)
        {
            phone.Run("tap Sign In");
            return phone.Run($"form username={userName} password={password}");
        }

        /// <summary>
        /// Signs alex.rivera in on a started phone (a new one when none is given), answers the
        /// biometric offer, skips the tutorial and closes the first dashboard's alert and marketing popup.
        /// </summary>
        public static Phone.Phone AlexOnDashboard(Phone.Phone phone = null, string biometrics = "CANCEL")
        {
            phone ??= Start();
            phone.SignIn("alex.rivera", "Sunrise2024");
            phone.Do("tap " + biometrics, "tap Skip", "ok", "tap Thanks, Got It");
            return phone;
        }

        /// <summary>Runs the commands; the screen after the last one.</summary>
        public static string Do(this Phone.Phone phone, params string[] commands)
        {
            var screen = "";
            foreach (var command in commands) screen = phone.Run(command);
            return screen;
        }
    }
}

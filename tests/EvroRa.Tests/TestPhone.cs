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
    }
}

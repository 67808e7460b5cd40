using Xunit;

namespace EvroRa.Tests
{
    /// <summary>
    /// Issue 7's jobs, run on the stand-in phone as a member does them.
    /// </summary>
    [Collection(nameof(TestPlatform))]
    public class SignInJobTests
    {
        [Fact]
        public void SignInReachesTheDashboard()
        {
            var phone = TestPhone.Start();

            phone.SignIn("alex.rivera", "Sunrise2024");
            phone.Run("tap CANCEL");

            Assert.IsType<EvroRa.Pages.DashboardPage>(phone.ShownPages()[^1]);
        }
    }
}

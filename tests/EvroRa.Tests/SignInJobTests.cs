/*
 * Scripts sign-in flows on TestPhone: the tutorial, choosing among employers or users, wrong
 * credentials, card validation, biometric sign-in, the profile switch, idle timeout and logout.
 * Steps are typed commands that return screen text. Shown and phone.Look report which page is on
 * top, so tests check page types as well as text. Service state such as CurrentUser or the
 * biometric token is read or set through phone.Invoke and phone.Await. IdleWarnsThenLogsOut
 * changes the static AppConfig.WarningTimeBeforeTimeout and restores it in a finally block.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using EvroRa.Dependencies;
using EvroRa.Helpers;
using EvroRa.Pages;
using EvroRa.Pages.Accounts;
using EvroRa.Resources;
using EvroRa.Services;
using Xunit;

namespace EvroRa.Tests
{
    /// <summary>
    /// The sign-in jobs, run on the stand-in phone as a member does them.
    /// </summary>
    [Collection(nameof(TestPlatform))]
    public class SignInJobTests
    {
        /// <summary>
        /// ^1 indexes from the end, so this is the most recently shown page.
        /// </summary>
        static object Shown(Phone.Phone phone) => phone.ShownPages()[^1];

        /// <summary>Signs alex.rivera in, answers the biometric offer (CANCEL or Accept) and closes the dashboard's first alert and popup.</summary>
        static Phone.Phone OnDashboard(string biometrics = "CANCEL")
        {
            return TestPhone.AlexOnDashboard(biometrics: biometrics);
        }

        [Fact]
        public void FirstSignInShowsTheTutorialOnceThenTheDashboard()
        {
            var phone = TestPhone.Start();
            phone.SignIn("alex.rivera", "Sunrise2024");

            Assert.Contains(Strings.HowToMakePayment, phone.Run("tap CANCEL"));
            Assert.Contains(Strings.LookAtYourList, phone.Run("tap Next"));
            Assert.Contains(Strings.HowToMakePayment, phone.Run("tap Previous"));
            Assert.Contains(Strings.LetsGetStarted, phone.Do("tap Next", "tap Next", "tap Next", "tap Next"));
            phone.Run("tap " + Strings.LetsGetStarted);
            phone.Do("ok", "tap Thanks, Got It");
            Assert.IsType<DashboardPage>(Shown(phone));
            // The tutorial must be gone from the navigation stack, which is why back from the
            // dashboard would leave the app.
            Assert.DoesNotContain(phone.Invoke(() => phone.ShownPages()[^1].Navigation.NavigationStack.ToList()), p => p is TutorialPage);
            Assert.Contains("back would leave the app", phone.Run("back"));

            phone.Do("tap MenuButton", "tap Log Out", "tap Yes");
            phone.SignIn("alex.rivera", "Sunrise2024");
            phone.Run("tap CANCEL");
            // On a second sign-in the tutorial is skipped: CANCEL on the biometric offer leads
            // straight to the dashboard.
            Assert.IsType<DashboardPage>(Shown(phone));
        }

        [Fact]
        public void SignInWithSeveralEmployersOrUsersPicksOneFromAList()
        {
            var blair = TestPhone.Start();
            Assert.Contains("Harbor Lane Schools", blair.SignIn("blair.chen", "Harbor2024"));
            Assert.IsType<MultiEmployersListPage>(Shown(blair));
            blair.Run("tap Harbor Lane Schools");
            Assert.IsType<TouchIdPromptPage>(Shown(blair));

            var casey = TestPhone.Start();
            // This account's sign-in answer carries a callback URL; the regex pulls it out, and
            // "web" opens it as the web view would.
            var ticket = Regex.Match(casey.SignIn("casey.morgan", "Meadow2024"), @"/portal/hsid/mobile/callback\?ticket=\w+").Value;
            Assert.Contains("Bluefield Logistics", casey.Run("web " + ticket));
            Assert.IsType<MultiUserEmployerListPage>(Shown(casey));
            casey.Run("tap Bluefield Logistics");
            Assert.IsType<TouchIdPromptPage>(Shown(casey));
        }

        [Fact]
        public void WrongPasswordOrAFailedStatusSignsNobodyIn()
        {
            var phone = TestPhone.Start();

            Assert.Contains("The user name or password is not correct.", phone.SignIn("alex.rivera", "Sunset2024"));
            // A callback whose ticket the server does not know fails with the expired-sign-in
            // message.
            Assert.Contains("Your sign-in has expired.", phone.Run("web /portal/hsid/mobile/callback?ticket=gone"));

            Assert.IsType<LoginPage>(Shown(phone));
            // After both failures nobody is signed in: the page stays LoginPage and CurrentUser is
            // null.
            Assert.Null(phone.Invoke(() => Resolver.Get<IAccountService>().CurrentUser));
        }

        [Fact]
        public void CardValidationNeedsSixteenDigitsAndTheRightCard()
        {
            var phone = TestPhone.Start();
            phone.SignIn("blair.chen", "Harbor2024");
            phone.Run("tap Cedar Ridge Clinics");
            Assert.IsType<CardValidationPage>(Shown(phone));

            string Submit(string number)
            {
                // Types the number in four-digit chunks into fields 5 to 8; a 15-digit number
                // leaves 3 digits for the last field, for example "6035", "1100", "2233", "482".
                for (var i = 0; i < 4; i++) phone.Run($"type {5 + i} {number.Substring(4 * i, System.Math.Min(4, number.Length - 4 * i))}");
                return phone.Run("tap Submit");
            }

            Assert.Contains(Strings.CardValidationError, Submit("603511002233482"));
            phone.Run("ok");
            // A full 16-digit but wrong number gets CardValidationErrorWrongNumber formatted with
            // 2, and the screen after the prompt holds no "•".
            Assert.Contains(string.Format(Strings.CardValidationErrorWrongNumber, 2), Submit("6035110022334820"));
            Assert.DoesNotContain("•", phone.Run("ok"));
            Submit("6035110022334821");

            Assert.IsType<TouchIdPromptPage>(Shown(phone));
        }

        [Fact]
        public void CardValidationLogsOutAfterTooManyAttemptsOrOnBack()
        {
            var phone = TestPhone.Start();
            phone.SignIn("blair.chen", "Harbor2024");
            phone.Run("tap Cedar Ridge Clinics");

            // Back on the card page asks whether to log out, and No keeps the member there.
            Assert.Contains(Strings.LogoutPrompt, phone.Run("back"));
            phone.Run("tap No");
            for (var attempt = 1; attempt <= 3; attempt++)
            {
                for (var field = 5; field <= 8; field++) phone.Run($"type {field} 1111");
                phone.Run("tap Submit");
                // The first two failures show a prompt to dismiss; the third ends on HsidJumpPage
                // with no ok needed.
                if (attempt < 3) phone.Run("ok");
            }

            Assert.IsType<HsidJumpPage>(Shown(phone));
        }

        [Fact]
        public void BiometricSignInUsesTheStoredTokenAndFallsBackToTheWebSignIn()
        {
            var phone = OnDashboard("Accept");
            phone.Run("tap MenuButton");
            phone.Run("tap Log Out");
            phone.Run("tap Yes");

            // Accepting biometrics at sign-in makes the LoginBiometrics button appear after
            // logout. A failed touch falls back to HsidJumpPage, while a successful one reaches
            // the dashboard.
            Assert.Contains(Strings.LoginBiometrics, phone.Show());
            phone.Run("tap " + Strings.LoginBiometrics);
            phone.Run("touch no");
            Assert.IsType<HsidJumpPage>(Shown(phone));
            phone.Run("tap " + Strings.LoginBiometrics);
            phone.Run("touch yes");
            Assert.IsType<DashboardPage>(Shown(phone));

            phone.Run("tap MenuButton");
            phone.Run("tap Log Out");
            phone.Run("tap Yes");
            // Replaces the stored token with one the server does not know, so the following
            // biometric sign-in ends on LoginPage.
            phone.Invoke(() => AppHelper.SaveTouchId("TUNKNOWN"));
            phone.Run("tap " + Strings.LoginBiometrics);
            phone.Run("touch yes");
            Assert.IsType<LoginPage>(Shown(phone));
        }

        [Fact]
        public void DeclinedBiometricTokenIsDeletedOnTheServer()
        {
            var phone = TestPhone.Start();
            phone.SignIn("alex.rivera", "Sunrise2024");
            // The token is read before CANCEL declines it; the Login call afterwards must no
            // longer answer "A000".
            var token = phone.Invoke(() => Resolver.Get<IAccountService>().CurrentUser.TouchIdToken);

            phone.Do("tap CANCEL", "tap Skip");
            Assert.IsType<DashboardPage>(Shown(phone));

            var login = phone.Await(() => Resolver.Get<IAccountService>().Login(new LoginCommand { optionalToken = token, device = Keys.PlatformDevice }));
            Assert.NotEqual("A000", login.Status);
        }

        [Fact]
        public void ProfileSwitchTurnsBiometricSignInOffAndOn()
        {
            var phone = OnDashboard("Accept");
            phone.Run("tap MenuButton");
            phone.Run("tap Profile");

            // Taps the first switch on the Profile screen by its item number. Turning it off warns
            // with TouchIDOff and, after Continue, signs out with the biometric button gone.
            Assert.Contains(Strings.TouchIDOff, phone.Run("tap " + phone.Look().Items.First(i => i.Kind == "switch").Number));
            phone.Run("tap " + Strings.Continue);
            Assert.IsType<HsidJumpPage>(Shown(phone));
            Assert.DoesNotContain(Strings.LoginBiometrics, phone.Show());

            phone.SignIn("alex.rivera", "Sunrise2024");
            phone.Run("tap CANCEL");
            phone.Run("tap MenuButton");
            phone.Run("tap Profile");
            // Turning the switch back on is confirmed with TouchIDOn, and the next sign-in offers
            // biometrics again through TouchIdPromptPage.
            Assert.Contains(Strings.TouchIDOn, phone.Run("tap " + phone.Look().Items.First(i => i.Kind == "switch").Number));
            phone.Run("ok");
            phone.SignIn("alex.rivera", "Sunrise2024");
            Assert.IsType<TouchIdPromptPage>(Shown(phone));
        }

        [Fact]
        public void IdleWarnsThenLogsOut()
        {
            var warning = AppConfig.WarningTimeBeforeTimeout;
            // Shortens the warning window to 1; the old value is restored in finally because
            // AppConfig is static and shared by other tests.
            AppConfig.WarningTimeBeforeTimeout = 1;
            try
            {
                var phone = OnDashboard();

                phone.Run($"idle {AppConfig.AppTimeoutInSeconds}");
                Assert.IsType<TimeoutWarningPopup>(phone.Look().Page);
                phone.Run("tap Stay Signed In");
                Assert.IsType<DashboardPage>(phone.Look().Page);

                phone.Run($"idle {AppConfig.AppTimeoutInSeconds}");
                // The sleep gives the shortened warning time to pass before the inactivity prompt
                // is checked.
                Thread.Sleep(2500);
                Assert.Contains(Strings.InActivityPrompt, phone.Show());
                phone.Run("ok");
                Assert.IsType<HsidJumpPage>(Shown(phone));
            }
            finally
            {
                AppConfig.WarningTimeBeforeTimeout = warning;
            }
        }

        [Fact]
        public void LogOutFromSettingsAsksFirst()
        {
            var phone = OnDashboard();
            phone.Run("tap MenuButton");

            // Log Out from the menu asks first; No stays on SettingsPage, and Yes ends on
            // HsidJumpPage as the first page, so back goes nowhere.
            Assert.Contains(Strings.LogoutPrompt, phone.Run("tap " + Strings.LogOut));
            phone.Run("tap No");
            Assert.IsType<SettingsPage>(Shown(phone));
            phone.Run("tap " + Strings.LogOut);
            phone.Run("tap Yes");

            Assert.IsType<HsidJumpPage>(Shown(phone));
            Assert.Contains("this is the first page", phone.Run("back"));
        }
    }
}

/*
 * Runs the settings-menu and information jobs on a TestPhone. Most tests first go through
 * Settings, which signs in, clears the prompts of the first dashboard and opens the menu. Screens
 * come back as text: links opened outside the app appear as lines beginning "opened", which Opened
 * extracts, and ShownPages or the popup stack show which page is on top. Some tests fetch an
 * opened address with HttpClient to check the server's page. One test rewrites AppConfig's
 * delete-account address by reflection, so these tests depend on TestServer running.
 */
using System;
using System.Linq;
using System.Net.Http;
using EvroRa.Dependencies;
using EvroRa.DTO;
using EvroRa.Services;
using EvroRa.ViewModel;
using Xunit;

namespace EvroRa.Tests
{
    /// <summary>
    /// The information jobs (web pages, information, feedback, rating, marketing, developer page), run
    /// on the stand-in phone as a member does them.
    /// </summary>
    [Collection(nameof(TestPlatform))]
    public class InformationJobTests
    {
        /// <summary>Signs in as alex.rivera, answers the prompts of the first dashboard and opens Settings.</summary>
        static Phone.Phone Settings(Phone.Phone phone = null)
        {
            // A phone can be passed in, so a test can first act on the sign-in page and then
            // continue into Settings on the same phone.
            phone ??= TestPhone.Start();
            phone.SignIn("alex.rivera", "Sunrise2024");
            phone.Do("tap CANCEL", "tap Skip");
            phone.Run("ok");
            phone.Run("tap Close");
            phone.Run("tap MenuButton");
            return phone;
        }

        /// <summary>
        /// Returns the rest of the one line that starts with `what`, trimmed. Single throws if the
        /// screen has no such line or more than one.
        /// </summary>
        static string Opened(string screen, string what) =>
            screen.Split('\n').Single(l => l.StartsWith(what)).Substring(what.Length).Trim();

        [Fact]
        public void DocumentCenterOpensTheMembersStatements()
        {
            var phone = Settings();
            phone.Run("tap Document Center");

            // Each statement link opens outside the app, and its address is captured for checking.
            var statements = Opened(phone.Run("tap Account Statements"), "opened:");
            var taxes = Opened(phone.Run("tap Tax Statements"), "opened:");

            Assert.Contains("/portal/mobile/dcnbttaxcenter?data=", taxes);
            // Fetching the captured address from the test server shows that the page is built for
            // the signed-in member and their employee id.
            Assert.Contains("For: Alex Rivera (employee E1001", new HttpClient().GetStringAsync(statements).Result);
        }

        [Fact]
        public void EmployerPagesShowTheMembersWebPageAndPdfsOpenOutside()
        {
            var phone = Settings();
            foreach (var item in new[] { "HSA Contribution", "Investment Center", "Beneficiaries", "Commuter Benefits", "Communications", "FAQs" })
            {
                Assert.Contains("Alex Rivera", phone.Run("tap " + item));
                // These two pages link a PDF, which must open outside the app rather than in the
                // web view.
                if (item == "Beneficiaries" || item == "FAQs")
                    Assert.Contains("opened: " + TestServer.Url + "/portal/docs/form.pdf", phone.Run("web " + TestServer.Url + "/portal/docs/form.pdf"));
                phone.Run("back");
            }

            phone.Run("back");
            // Element 2 on the settings page opens chat, so the top page must be ChatPage.
            var chat = phone.Run("tap 2");
            Assert.IsType<Pages.ChatPage>(phone.ShownPages()[^1]);
            Assert.Contains("For: Alex Rivera", chat);
        }

        [Fact]
        public void AccountRecoveryShowsTheMembersProfile()
        {
            var phone = Settings();
            phone.Run("tap Account Recovery");

            var screen = phone.Run("tap Update Security Settings");

            Assert.IsType<Pages.Settings.HsidProfilePage>(phone.ShownPages()[^1]);
            Assert.Contains("Name: Alex Rivera", screen);
        }

        [Fact]
        public void DeleteAccountRemovesTheMemberAfterTheRightPassword()
        {
            var phone = Settings();
            // AppConfig works this address out once per process, from the first test's server: point it at this one.
            var url = new Uri(AppConfig.DeleteAcountUrl);
            // SetValue with a null target writes the static property. Host and port change, while
            // path, query and fragment are kept.
            typeof(AppConfig).GetProperty(nameof(AppConfig.DeleteAcountUrl)).SetValue(null, TestServer.Url + url.PathAndQuery + url.Fragment);
            phone.Do("tap Account Recovery", "tap DeleteAccountButton");
            Assert.IsType<Pages.DeleteAccountPage>(phone.ShownPages()[^1]);

            // A wrong password must be refused before the right one deletes the account.
            Assert.Contains("The user name or password is not correct.", phone.Run("form username=alex.rivera password=Sunset2024"));
            Assert.Contains("has been deleted", phone.Run("form username=alex.rivera password=Sunrise2024"));
            phone.Do("back", "back", "tap Log Out", "tap Yes");

            // After logging out, the deleted member can no longer sign in, while another seeded
            // member still can.
            Assert.Contains("The user name or password is not correct.", phone.SignIn("alex.rivera", "Sunrise2024"));
            Assert.Contains("Harbor Lane Schools", TestPhone.Start().SignIn("blair.chen", "Harbor2024"));
        }

        [Fact]
        public void PrivacyPolicyAndTermsFromSignInAndSettings()
        {
            var phone = TestPhone.Start();
            // Both links are checked from the sign-in page before signing in, then again from
            // Settings on the same phone.
            Assert.Contains("We do not sell your information.", phone.Run("tap Privacy Policy"));
            phone.Run("back");
            Assert.Contains("Keep your user name and password private.", phone.Run("tap Terms of Use"));
            phone.Run("back");

            Settings(phone);
            Assert.Contains("We do not sell your information.", phone.Run("tap Privacy Policy"));
            phone.Run("back");
            Assert.Contains("Keep your user name and password private.", phone.Run("tap Terms of Use"));
        }

        [Fact]
        public void QualityMedicalExpenseSearchAsksBeforeLeaving()
        {
            var phone = Settings();

            // Choosing Never Mind must open nothing. The two screens are joined so that neither
            // may mention the browser.
            Assert.DoesNotContain("opened in the browser", phone.Run("tap Quality Medical Expense Search") + phone.Run("choose Never Mind"));
            phone.Run("tap Quality Medical Expense Search");

            Assert.Contains("opened in the browser: " + AppConfig.QMEUrl, phone.Run("choose I'm Sure"));
        }

        [Fact]
        public void FeedbackIsCheckedInOrderThenComposedAsEmail()
        {
            var phone = Settings();
            phone.Run("tap Feedback");
            phone.Run("tap Send Us Feedback");

            // Each SUBMIT raises one message, in this order: category, text length, missing email,
            // invalid email. ok dismisses each message before the next fix.
            Assert.Contains("Please select a feedback category.", phone.Run("tap SUBMIT"));
            phone.Run("ok");
            phone.Run("pick 3 Report an issue");
            Assert.Contains("between 10 and 250 characters", phone.Run("tap SUBMIT"));
            phone.Run("ok");
            // The run of spaces is collapsed to single spaces in the email body, as the later
            // assertion on the text shows.
            phone.Run("type 7 The claim   screen froze.");
            Assert.Contains("Please enter your email address.", phone.Run("tap SUBMIT"));
            phone.Run("ok");
            phone.Run("type 5 alex@");
            Assert.Contains("Please enter a valid email address", phone.Run("tap SUBMIT"));
            phone.Run("ok");
            phone.Run("type 5 alex@example.com");

            var email = phone.Run("tap SUBMIT");
            // The composed email carries the feedback address, the text and the member's employee
            // id. Choosing Send then returns to the dashboard.
            Assert.Contains("to: AppFeedBack@feedback.example", email);
            Assert.Contains("The claim screen froze.", email);
            Assert.Contains("Employee ID : E1001", email);
            phone.Run("choose Send");
            Assert.IsType<Pages.DashboardPage>(phone.ShownPages()[^1]);
        }

        [Fact]
        public void CustomerServiceIsCalledFromFeedbackAndTheNewCardPages()
        {
            // The developer page (seven taps on the version) turns the new card pages on.
            var phone = TestPhone.Start();
            for (var i = 0; i < 7; i++) phone.Run("tap 2");
            var flags = phone.Look().Items;
            // The setting for SeparateEntity is taken to be the item two places after its label in
            // the screen list; its number is what the tap step needs.
            phone.Run("tap " + flags[flags.FindIndex(x => x.Label == "SeparateEntity") + 2].Number);
            phone.Run("tap Save");

            Settings(phone);
            phone.Run("tap Feedback");
            // The phone number link goes to the dialer, while "call us" on the feedback form opens
            // a tel: address.
            Assert.Contains("dialer: 1-800-555-0142", phone.Run("tap 1-800-555-0142"));
            phone.Run("tap Send Us Feedback");
            Assert.Contains("opened: tel:1-800-555-0142", phone.Run("tap call us"));

            phone.Run("back");
            phone.Run("back");
            phone.Run("tap MenuButton");
            phone.Run("tap Payment Card");
            phone.Run("tap Replace Card");
            // With the flag on, Replace Card on the card page offers the same customer service
            // number.
            Assert.Contains("dialer: 1-800-555-0142", phone.Run("tap 1"));
        }

        [Fact]
        public void OldCardPageShowsTheMailingDate()
        {
            var phone = Settings();

            var screen = phone.Run("tap Payment Card");

            // The old card page shows a mailing date 310 days before today in MM/dd/yyyy, and
            // rendering it must log no errors.
            Assert.Contains("label: " + DateTime.Today.AddDays(-310).ToString("MM/dd/yyyy"), screen);
            Assert.Empty(phone.Errors);
        }

        /// <summary>The claim's success page, pushed as the confirmation step pushes it, and its Home button.</summary>
        static void ClaimSubmittedAndHome(Phone.Phone phone)
        {
            // Await runs the push to completion. The anonymous object carries the values the
            // confirmation step hands to the success page.
            phone.Await(() => Resolver.Get<INavigationService>().PushAsync<PaymentProcessSuccessfulViewModel>(
                new { ClaimIdDecoded = "C-1", NewClaim = new ClaimPreprocessDTO { ServiceCategoryName = "Health Care FSA" }, ChargeId = "1", NavigationBarTitle = "Reimburse Myself" }));
            phone.Run("tap Home");
        }

        [Fact]
        public void RatingPromptAfterAClaimUntilTheMemberOptsOut()
        {
            var phone = Settings();
            phone.Run("back");

            ClaimSubmittedAndHome(phone);
            phone.Run("tap Yes");
            // Answering Yes and then Sure opens the store rating address.
            Assert.Contains("opened: " + AppConfig.RatingUrl, phone.Run("tap Sure"));

            ClaimSubmittedAndHome(phone);
            // Once the member has answered, a second claim must not leave RatingPopUp on top of
            // the popup stack.
            Assert.IsNotType<Pages.RatingPopUp>(Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.LastOrDefault());
        }

        [Fact]
        public void RatingPromptLeadsToTheFeedbackForm()
        {
            var phone = Settings();
            phone.Run("back");
            ClaimSubmittedAndHome(phone);

            // The negative answer leads to a feedback offer, and its button opens the submit form.
            phone.Run("tap It Could Be Better");
            phone.Run("tap Leave Feedback");

            Assert.IsType<Pages.SubmitFeedbackPage>(phone.ShownPages()[^1]);
        }

        [Fact]
        public void MarketingPopupOpensTheShopAndGotItIsRemembered()
        {
            var phone = TestPhone.Start();
            phone.SignIn("alex.rivera", "Sunrise2024");
            phone.Do("tap CANCEL", "tap Skip");
            phone.Run("ok");

            Assert.Contains("opened in the browser: https://shop.example/hsa-fsa-shop/", phone.Run("tap Shop Now"));
            phone.Run("tap MenuButton");
            phone.Run("tap Log Out");
            phone.Run("ok");
            phone.SignIn("alex.rivera", "Sunrise2024");
            phone.Run("tap CANCEL");
            // Shop Now does not dismiss the marketing popup for good: after signing out and back
            // in, it shows again.
            Assert.Contains("Thanks, Got It", phone.Show());
            phone.Run("tap Thanks, Got It");
            phone.Run("tap MenuButton");
            phone.Run("tap Log Out");
            phone.Run("ok");
            phone.SignIn("alex.rivera", "Sunrise2024");

            // "Thanks, Got It" is remembered, so the third sign-in reaches the dashboard without
            // the popup.
            Assert.DoesNotContain("Thanks, Got It", phone.Run("tap CANCEL"));
            Assert.IsType<Pages.DashboardPage>(phone.ShownPages()[^1]);
        }
    }
}

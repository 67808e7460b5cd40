/*
 * Drives the dashboard through scripted taps on a TestPhone backed by TestServer, and asserts on
 * the screen text that each Run or Do call returns, with fragments such as "list: N items",
 * "carousel: i of n" or a page name. Each test starts a phone, sometimes on a changed copy of the
 * seed made by TestServer.Seed. It then calls Dashboard to sign the seeded member in and clear the
 * opening alert and popup before exercising one job. Numbered screen items are tapped by number,
 * and LastItem reads such a number from a screen. All tests share the TestPlatform xUnit
 * collection, so they run one after another, not in parallel.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EvroRa.Tests
{
    /// <summary>
    /// The dashboard's jobs (balances, transactions, claims, claim details, stages), run on the
    /// stand-in phone as a member does them.
    /// </summary>
    [Collection(nameof(TestPlatform))]
    public class DashboardJobTests
    {
        /// <summary>
        /// Checks the balance carousel, an account's alert and a once-only notice. The first
        /// sign-in needs CANCEL, Skip, ok and Thanks before the carousel shows. After logging out
        /// and back in, CANCEL alone reaches "carousel: 1 of 4".
        /// </summary>
        [Fact]
        public void BalancesShowEachAccountItsAlertAndTheNoticeOnce()
        {
            var phone = TestPhone.Start();
            phone.SignIn("alex.rivera", "Sunrise2024");
            Assert.Contains("commuter benefits", phone.Do("tap CANCEL", "tap Skip"));
            // signedIn is true because the two lines above already signed in and captured the
            // commuter notice, which Dashboard would otherwise pass over unchecked.
            var home = Dashboard(phone, signedIn: true);
            Assert.Contains("carousel: 1 of 4", home);

            Assert.Contains("HSA Advance", phone.Run("tap Health Savings Account"));
            // Tapping BulletControl moves the carousel from slide 1 to slide 3 of 4, whose screen
            // must carry the FSA claim deadline alert.
            var fsa = phone.Run("tap BulletControl");
            Assert.Contains("carousel: 3 of 4", fsa);
            Assert.Contains("Submit this plan year's Health Care FSA claims by March 31.", fsa);

            phone.Run("tap menu");
            phone.Run("tap Log Out");
            phone.Run("choose Yes");
            phone.SignIn("alex.rivera", "Sunrise2024");
            Assert.Contains("carousel: 1 of 4", phone.Run("tap CANCEL"));
        }

        [Fact]
        public void NoAccountsOrClaimsShowTheEmptyViews()
        {
            // Seed writes the changed seed to a temporary file and returns its path, which Start
            // loads as the server's data.
            var phone = TestPhone.Start(TestServer.Seed(s =>
            {
                // Index [0] at each level is the first member's first job, so only that job's
                // accounts and claims are emptied.
                s["members"][0]["jobs"][0]["accounts"] = new JArray();
                s["members"][0]["jobs"][0]["claims"] = new JArray();
            }));

            Assert.Contains("You don't have any current accounts available.", Dashboard(phone));
            Assert.Contains(Resources.Strings.ClaimsListEmpty, phone.Run("tap Claim Status"));
        }

        [Fact]
        public async Task AClaimFiledAfterAnEmptyClaimListShowsOnRefresh()
        {
            // With the seed's claims emptied, the claim filed below is the only one, which is why
            // the refresh expects exactly one item.
            var phone = TestPhone.Start(TestServer.Seed(s => s["members"][0]["jobs"][0]["claims"] = new JArray()));
            Dashboard(phone);
            Assert.Contains(Resources.Strings.ClaimsListEmpty, phone.Run("tap Claim Status"));

            // The member files a claim elsewhere, on the website.
            await TestServer.SubmitClaimAsync(await TestServer.SignInAsync("alex.rivera", "Sunrise2024"));

            // The empty list must be fetched again on refresh; a cached empty result would still
            // show ClaimsListEmpty here.
            Assert.Contains("list: 1 items", phone.Run("refresh"));
        }

        [Fact]
        public void TransactionsTabPicksAnAccountLoadsMoreAndRefreshes()
        {
            // ManyTransactions adds 60 HSA transactions, enough for more than one page.
            var phone = TestPhone.Start(ManyTransactions());
            Dashboard(phone);

            // Transactions load in pages of 25: the first page shows 25, and each Load More adds
            // up to 25 more.
            Assert.Contains("list: 25 items", phone.Run("tap Transactions"));
            // A refresh between loads must not break paging: one Load More after it still reaches
            // 50.
            phone.Run("refresh");
            Assert.Contains("list: 50 items", phone.Run("tap Load More Transactions"));
            var fsa = phone.Run("pick 3 Health Care FSA");
            Assert.Contains("list: 4 items", fsa);
            Assert.Contains("Payment to Clearview Optical", fsa);
        }

        [Fact]
        public void AnAccountWithoutTransactionsLeavesTheNextAccountsToLoad()
        {
            // Only the first account's transactions are emptied, so the tab opens on an empty list
            // while the FSA account keeps its 4.
            var phone = TestPhone.Start(TestServer.Seed(s => s["members"][0]["jobs"][0]["accounts"][0]["transactions"] = new JArray()));
            Dashboard(phone);

            Assert.Contains("list: 0 items", phone.Run("tap Transactions"));
            Assert.Contains("list: 4 items", phone.Run("pick 3 Health Care FSA"));
        }

        [Fact]
        public void TransactionSearchLoadsEveryPageAndFilters()
        {
            var phone = TestPhone.Start(ManyTransactions());
            Dashboard(phone);
            phone.Run("tap Transactions");
            phone.Run("tap 4");
            phone.Run("back");

            // Opening item 4 a second time, after backing out, must start again from the first
            // page of 25.
            Assert.Contains("list: 25 items", phone.Run("tap 4"));
            Assert.Contains("list: 50 items", phone.Run("tap Load More Transactions"));
            // 73 transactions in all, so the third page adds only the remaining 23.
            Assert.Contains("list: 73 items", phone.Run("tap Load More Transactions"));

            phone.Run("tap 3");
            phone.Run("type SearchTextBox Payroll");
            // The search combines text and account: "Payroll" within Health Savings leaves 2
            // results.
            phone.Run("pick AccountDropDown Health Savings");
            var found = phone.Run("tap Apply");
            Assert.Contains("list: 2 items", found);
            Assert.Contains("Health Savings Account", found);

            phone.Run("tap 3");
            phone.Run("type SearchTextBox zzz");
            // A search with no matches raises the no-results popup instead of an empty list.
            Assert.Contains(Resources.Strings.SuccessNoResultsPopupText, phone.Run("tap Apply"));
            // The search page left with the back button no longer answers the filter.
            Assert.Contains("TransactionSearchPage", phone.Run("ok"));
            phone.Run("back");
        }

        [Fact]
        public void HsaOnDemandShowsTheAdvanceAccountAndFiltersWithoutAnAccountChosen()
        {
            var phone = TestPhone.Start();
            Dashboard(phone);
            Assert.Contains("button: [View HSA On Demand]", phone.Run("tap Transactions"));

            var hsaod = phone.Run("tap View HSA On Demand");
            Assert.Contains("HsaOnDemandPage \"HSA On-Demand\"", hsaod);
            // The page labels the current calendar year, taken from DateTime.Today so that the
            // test does not go stale.
            Assert.Contains("label: " + DateTime.Today.Year, hsaod);
            Assert.Contains("Advance for Lakeside Family Clinic", hsaod);

            // The filter opens with "All Accounts" chosen, and the text search below must work
            // without picking a specific account.
            Assert.Contains("picker: \"Choose an account\": All Accounts", phone.Run("tap filter"));
            phone.Run("type SearchTextBox Interest");
            Assert.Contains("list: 1 items", phone.Run("tap Apply"));
            // phone.Errors collects failures raised while the steps ran, so an empty list shows
            // the filter with no account chosen raised none.
            Assert.Empty(phone.Errors);
            phone.Run("back");
        }

        [Fact]
        public void ClaimStatusTabFiltersRefreshesAndOpensAClaim()
        {
            var phone = TestPhone.Start();
            Dashboard(phone);

            // The seed gives 11 claims. The status tabs narrow them: Action Required leaves one,
            // #500001.
            Assert.Contains("list: 11 items", phone.Run("tap Claim Status"));
            var action = phone.Run("tap Action Required");
            Assert.Contains("list: 1 items", action);
            Assert.Contains("Claim #500001", action);
            Assert.Contains("Claim #500008", phone.Run("tap Not Submitted"));
            phone.Run("tap All");
            // Tapping All and then refreshing must restore the full 11.
            Assert.Contains("list: 11 items", phone.Run("refresh"));

            Assert.Contains("ClaimDetailsPage", phone.Run("tap Summit Urgent Care"));
        }

        [Fact]
        public void ClaimSearchNeedsOneFilterThenFilters()
        {
            var phone = TestPhone.Start();
            Dashboard(phone);
            phone.Run("tap Claim Status");

            // On the Claim Status screen, item 6 opens the claim search page.
            Assert.Contains("ClaimSearchPage", phone.Run("tap 6"));
            phone.Run("tap 3");
            // Applying with no status chosen is refused with YouMustSelectOneFilter; after the
            // prompt is dismissed, choosing Paid lets Apply filter to 2 claims.
            Assert.Contains(Resources.Strings.YouMustSelectOneFilter, phone.Run("tap Apply"));
            phone.Run("ok");
            phone.Run("tap Paid");
            var paid = phone.Run("tap Apply");
            Assert.Contains("list: 2 items", paid);
            Assert.Contains("Little Acorns Day Care", paid);
        }

        [Fact]
        public void ClaimDetailsShowTheAmountsAndOpenThePdfAndTheImage()
        {
            var phone = TestPhone.Start();
            Dashboard(phone);
            phone.Run("tap Claim Status");

            // The details screen lists the claim amount and a "Documents (1)" section whose entry
            // is the last numbered item.
            var details = phone.Run("tap Clearview Optical");
            Assert.Contains("label: $165", details);
            Assert.Contains("Documents (1)", details);
            Assert.Contains("Claim 500003 document IMG-7002", phone.Run("tap " + LastItem(details)));

            phone.Run("back");
            phone.Run("back");
            details = phone.Run("tap Corner Pharmacy");
            // The second claim's document opens in DocumentViewerPage, whose first item must be an
            // image line ending in .png.
            Assert.Matches(@"DocumentViewerPage[^\n]*\n\s+1\. image: .+\.png", phone.Run("tap " + LastItem(details)));
        }

        [Fact]
        public void AStageIconOpensItsStagePage()
        {
            var phone = TestPhone.Start();
            Dashboard(phone);
            phone.Run("tap Health Savings Account");

            // Item 4 on the HSA account screen opens the stage page with a menu button and the
            // Stage 1 text. Item 3 there returns to DashboardPage.
            var stage = phone.Run("tap 4");
            Assert.Contains("button: [menu]", stage);
            Assert.Contains("Stage 1: Decide COMPLETED", stage);
            Assert.Contains(Resources.Strings.Stage1WhatsNextAnswer, stage);
            Assert.Contains("DashboardPage", phone.Run("tap 3"));
        }

        [Fact]
        public void CoverageOpensTheOutsideSiteAndReturnsHome()
        {
            var phone = TestPhone.Start();
            Dashboard(phone);

            // Coverage first warns that the member is leaving the app. Confirming opens
            // AppConfig.SOLTETIXUrl in the browser and leaves the app on the Home page.
            Assert.Contains(Resources.Strings.YouAreNowLeavingSOLTETIXMessage, phone.Run("tap Coverage"));
            var home = phone.Run("choose " + Resources.Strings.ImSureLabel);
            Assert.Contains("DashboardPage \"Home\"", home);
            Assert.Contains("opened in the browser: " + AppConfig.SOLTETIXUrl, home);
        }

        /// <summary>Signs alex.rivera in and dismisses the commuter notice and the marketing popup.</summary>
        static string Dashboard(Phone.Phone phone, bool signedIn = false)
        {
            // With signedIn false, the helper signs in and dismisses the biometric offer and the
            // tutorial. In both cases it then closes the alert and the popup and returns the
            // dashboard screen text.
            if (!signedIn)
            {
                phone.SignIn("alex.rivera", "Sunrise2024");
                phone.Do("tap CANCEL", "tap Skip");
            }

            phone.Run("ok");
            return phone.Run("tap Thanks, Got It");
        }

        /// <summary>
        /// Takes the last trimmed line that starts with a digit and returns the part before its
        /// first '.', so "  7. button: [x]" gives "7". If no line is numbered, Last throws
        /// InvalidOperationException.
        /// </summary>
        static string LastItem(string screen) =>
            screen.Split('\n').Select(l => l.Trim()).Last(l => l.Length > 0 && char.IsDigit(l[0])).Split('.')[0];

        /// <summary>The seed with 60 older HSA transactions: 73 for alex.rivera in all.</summary>
        static string ManyTransactions() => TestServer.Seed(s =>
        {
            // The cast relies on the first account of the first member's first job holding the HSA
            // transactions.
            var hsa = (JArray)s["members"][0]["jobs"][0]["accounts"][0]["transactions"];
            // Adds entries dated "today-130" through "today-189" with amounts -1 through -60,
            // bringing the member's total to 73.
            for (var i = 0; i < 60; i++)
                hsa.Add(JObject.FromObject(new { date = "today-" + (130 + i), description = "Older payment " + i, amount = -1 - i, type = "Claims/Withdrawal" }));
        });
    }
}

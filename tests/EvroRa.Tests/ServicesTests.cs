/*
 * Calls the app's services directly, with no screens: ClaimService, DataService and
 * PaymentcardService against a freshly started TestServer. Each test signs in with
 * TestServer.SignInAsync, and the SessionDTO it returns supplies the employee and session ids that
 * every command carries. Assertions read status codes from the answers: "A000" for an accepted
 * submission and "S001" when the session is unknown.
 */
using System.Linq;
using System.Threading.Tasks;
using EvroRa.Commands;
using EvroRa.DTO;
using EvroRa.Services;
using Xunit;

namespace EvroRa.Tests
{
    /// <summary>
    /// The app's services against the stand-in server: what the screens read from each answer.
    /// </summary>
    [Collection(nameof(TestPlatform))]
    public class ServicesTests
    {
        /// <summary>
        /// Builds any parameterless BaseCommand filled with the selected employer's EmployeeID and
        /// the session id, the two values every request here needs.
        /// </summary>
        private static T Command<T>(SessionDTO user) where T : BaseCommand, new() =>
            new T { employeeId = user.SelectedEmployer.EmployeeID, sessionId = user.SessionID };

        [Fact]
        public async Task ASubmittedClaimStandsInTheClaimsList()
        {
            // Each test restarts the server, so a submitted claim or activated card from another
            // test does not carry over.
            TestServer.Start();
            var user = await TestServer.SignInAsync("alex.rivera", "Sunrise2024");

            var submitted = await TestServer.SubmitClaimAsync(user);
            // A page size of 100 keeps the new claim on the single page that is fetched.
            var list = await new ClaimService(new DataService()).FetchClaimsList(new FetchClaimsListCommand { employeeId = user.SelectedEmployer.EmployeeID, sessionId = user.SessionID, Page = 1, PageSize = 100 });

            Assert.Equal("A000", submitted.Status);
            Assert.Contains(list.ClaimsList, claim => claim.ChargeId == submitted.ChargeId && claim.ProviderName == "Lakeside Pharmacy");
        }

        [Fact]
        public async Task AnAnswerForAnUnknownSessionTellsTheScreenToSignOut()
        {
            TestServer.Start();
            var user = await TestServer.SignInAsync("alex.rivera", "Sunrise2024");
            // Overwriting the session id makes the server treat both calls below as coming from an
            // unknown session.
            user.SessionID = "expired";

            var pba = await new DataService().ViewPBA(Command<BaseCommand>(user));
            var cards = await new PaymentcardService().GetCardList(Command<BaseCommand>(user));

            Assert.Equal("S001", pba.Status);
            Assert.False(string.IsNullOrEmpty(pba.ErrorMessage));
            Assert.Equal("S001", cards.Status);
        }

        [Fact]
        public async Task ActivatingACardChangesItsStatus()
        {
            TestServer.Start();
            var user = await TestServer.SignInAsync("alex.rivera", "Sunrise2024");
            var service = new PaymentcardService();
            // Status -1 marks an inactive card; First throws if the member has none.
            var inactive = (await service.GetCardList(Command<BaseCommand>(user))).Response.Cards.First(card => card.Status == -1);

            var activation = await service.ActivateCard(new ActivatePaymentCardCommand { employeeId = user.SelectedEmployer.EmployeeID, sessionId = user.SessionID, CardholderId = inactive.CardholderId });
            var after = (await service.GetCardList(Command<BaseCommand>(user))).Response;

            Assert.True(activation.Response.ActionResult);
            Assert.True(after.IsSuccessful);
            // After activation, the same cardholder's card must report status 0.
            Assert.Equal(0, after.Cards.First(card => card.CardholderId == inactive.CardholderId).Status);
        }
    }
}

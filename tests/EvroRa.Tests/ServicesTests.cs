using System.Linq;
using System.Threading.Tasks;
using EvroRa.Commands;
using EvroRa.DTO;
using EvroRa.Enums;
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
        /// This is only for calls that need nothing beyond the signed-in employee and session.
        /// </summary>
        private static T Command<T>(SessionDTO user) where T : BaseCommand, new() =>
            new T { employeeId = user.SelectedEmployer.EmployeeID, sessionId = user.SessionID };

        [Fact]
        public async Task ASubmittedClaimStandsInTheClaimsList()
        {
            TestServer.Start();
            var user = await TestServer.SignInAsync("alex.rivera", "Sunrise2024");
            var dataService = new DataService();
            var claims = new ClaimService(dataService);
            var prefill = await claims.ClaimPrefill(Command<BaseCommand>(user));
            // Service types are fetched for the claim's own date of service.
            var types = await claims.ServiceTypes(new ServiceTypeCommand { employeeId = user.SelectedEmployer.EmployeeID, sessionId = user.SessionID, DateOfService = "2026-12-01" });

            var submitted = await claims.SubmitClaim(Command<SubmitClaimCommand>(user), ClaimSubmitOptions.FinalSubmit, new ClaimPreprocessDTO
            {
                DateOfService = "2026-12-01",
                ServiceFor = prefill.ServiceFors[0].Id,
                ServiceTypeId = types.Types[0].ServiceTypeId,
                ProviderName = "Lakeside Pharmacy",
                ClaimAmount = "$42.50"
            });
            // A page size of 100 keeps the new claim on the first page.
            var list = await claims.FetchClaimsList(new FetchClaimsListCommand { employeeId = user.SelectedEmployer.EmployeeID, sessionId = user.SessionID, Page = 1, PageSize = 100 });

            Assert.Equal("A000", submitted.Status);
            Assert.Contains(list.ClaimsList, claim => claim.ChargeId == submitted.ChargeId && claim.ProviderName == "Lakeside Pharmacy");
        }

        [Fact]
        public async Task AnAnswerForAnUnknownSessionTellsTheScreenToSignOut()
        {
            TestServer.Start();
            var user = await TestServer.SignInAsync("alex.rivera", "Sunrise2024");
            // An unknown session makes both services return "S001" with a message rather than
            // throwing.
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
            // The test picks a card with status -1. After activation, the list reports it as 0.
            var inactive = (await service.GetCardList(Command<BaseCommand>(user))).Response.Cards.First(card => card.Status == -1);

            var activation = await service.ActivateCard(new ActivatePaymentCardCommand { employeeId = user.SelectedEmployer.EmployeeID, sessionId = user.SessionID, CardholderId = inactive.CardholderId });
            var after = (await service.GetCardList(Command<BaseCommand>(user))).Response;

            Assert.True(activation.Response.ActionResult);
            Assert.True(after.IsSuccessful);
            Assert.Equal(0, after.Cards.First(card => card.CardholderId == inactive.CardholderId).Status);
        }
    }
}

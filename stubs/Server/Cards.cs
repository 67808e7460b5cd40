// Stand-in for the EvroRa app's server: payment cards and cardholders. A card's cardholderId is
// the Id of the person (dependent or self) who holds it, so each person has at most one card.
using static EvroRa.Server.Call;

namespace EvroRa.Server;

public static class Cards
{
    /// <summary>The app's PaymentCardStatus values used here.</summary>
    public const int Active = 0, Inactive = -1, LostOrStolen = 2952;

    const string Fee = "$5.00";

    public static void Register(Api a)
    {
        a.On("paymentcard/list", List);
        a.On("paymentcard/cardholders", c => { var list = Holders(c).ToList(); return Ok(new { payload = list }); });
        a.On("paymentcard/detail", Detail);
        a.On("paymentcard/settings", c => Ok(new { payload = new
        {
            HasCard = c.Job.Cards.Count > 0,
            CanOrderReplacement = c.Job.Cards.Count > 0,
            CanReportMissing = c.Job.Cards.Any(x => x.Status != LostOrStolen),
            AddUserEnabled = !c.Employer.Flags.DisablePaymentCardLink,
            RemoveUserEnabled = !c.Employer.Flags.DisablePaymentCardLink,
        } }));
        a.On("paymentcard/activate", Activate);
        a.On("paymentcard/cardholder/add", AddHolder);
        a.On("paymentcard/cardholder/remove", RemoveHolder);
        a.On("paymentcard/replace", Replace);
        a.On("paymentcard/report", Report);
    }

    static Person Holder(Call c, Card card) => c.Member.Dependents.FirstOrDefault(p => p.Id == card.CardholderId);
    static bool IsSelf(Call c, Card card) => Holder(c, card)?.Relationship == "Self";
    static string HolderStatus(int status) => status switch { Active => "Active", Inactive => "Not activated", LostOrStolen => "Lost or stolen", _ => "Unavailable" };

    static object List(Call c)
    {
        var cards = c.Job.Cards.Select(card =>
        {
            var p = Holder(c, card);
            return new
            {
                cardholderId = card.CardholderId,
                status = card.Status,
                holderStatus = HolderStatus(card.Status),
                firstName = p?.FirstName,
                lastName = p?.LastName,
                cardLastFour = card.LastFour,
                expirationDate = card.Expires,
                activationDate = Fmt.Iso(card.Activated),
                mailDate = Fmt.Iso(card.Mailed),
                pinGenerationDate = Fmt.Iso(card.Pin),
                replacementFee = Fee,
                canActivate = card.Status == Inactive,
                canDelete = !IsSelf(c, card),
                canReplace = card.Status is Active or LostOrStolen,
                canReportMissing = card.Status is Active or Inactive,
            };
        });
        return Ok(new { payload = Ok(new
        {
            cards,
            accountsOnCard = c.Job.Accounts.Select(a => a.Name),
            canAddCardholder = !c.Employer.Flags.DisablePaymentCardLink && c.Member.Dependents.Any(p => c.Job.Cards.All(x => x.CardholderId != p.Id)),
            showCardholderAgreement = true,
            cardTypeId = 1,
            additionalCardholderFee = "$0.00",
        }) });
    }

    static IEnumerable<object> Holders(Call c) => c.Job.Cards.Select(card => (card, p: Holder(c, card))).Where(x => x.p != null).Select(x => new
    {
        DependentId = x.p.Id, FirstName = x.p.FirstName, LastName = x.p.LastName, Relationship = x.p.Relationship, Status = HolderStatus(x.card.Status),
    });

    static object Detail(Call c)
    {
        var card = c.Job.Cards.FirstOrDefault(x => IsSelf(c, x)) ?? c.Job.Cards.FirstOrDefault() ?? throw Error("R001", "There is no card on this account.");
        return Ok(new { payload = new
        {
            CardStatus = HolderStatus(card.Status),
            AccountsOnCard = c.Job.Accounts.Select(a => a.Name),
            CardNumber = "XXXX-XXXX-XXXX-" + card.LastFour,
            ExpirationDate = card.Expires,
            ActivationDate = Fmt.Day(card.Activated),
            // The old card page reads the mailing date as Unix seconds.
            MailDate = card.Mailed.HasValue ? new DateTimeOffset(card.Mailed.Value.Date, TimeSpan.Zero).ToUnixTimeSeconds().ToString() : null,
            PinGenerationDate = Fmt.Day(card.Pin),
            CardReplacementCost = Fee,
            CardLostStolenCost = Fee,
        } });
    }

    static object Action(bool result, string message) => Ok(new { payload = new { ActionResult = result, ActionMessage = message } });

    static Card Find(Call c, bool selfIfMissing = false)
    {
        var id = c.Str("cardholderId");
        if (string.IsNullOrEmpty(id) && selfIfMissing) return c.Job.Cards.FirstOrDefault(x => IsSelf(c, x)) ?? throw Error("R001", "There is no card on this account.");
        return c.Job.Cards.FirstOrDefault(x => x.CardholderId == id) ?? throw Error("R001", "The card was not found.");
    }

    static string NewLastFour(Call c) => (long.Parse(c.S.NewId("")) * 7919 % 10000).ToString("D4");

    static object Activate(Call c)
    {
        var card = Find(c);
        if (card.Status != Inactive) return Action(false, "This card does not need activation.");
        card.Status = Active;
        card.Activated = DateTime.Today;
        card.Pin ??= DateTime.Today;
        return Action(true, $"The card ending in {card.LastFour} is now active.");
    }

    static object AddHolder(Call c)
    {
        if (c.Employer.Flags.DisablePaymentCardLink) throw Error("E001", "Your employer does not allow adding cardholders in the app.");
        var id = c.Str("DependentId");
        var p = c.Member.Dependents.FirstOrDefault(x => x.Id == id) ?? throw Error("R001", "The dependent was not found.");
        if (c.Job.Cards.Any(x => x.CardholderId == id)) return Action(false, $"{p.FirstName} {p.LastName} already has a card.");
        var card = new Card { CardholderId = id, LastFour = NewLastFour(c), Status = Inactive, Mailed = DateTime.Today, Expires = DateTime.Today.AddYears(3).ToString("MM/yyyy") };
        c.Job.Cards.Add(card);
        return Action(true, $"A card for {p.FirstName} {p.LastName} will be mailed within 7 to 10 business days.");
    }

    static object RemoveHolder(Call c)
    {
        var card = Find(c);
        if (IsSelf(c, card)) return Action(false, "The main cardholder cannot be removed.");
        c.Job.Cards.Remove(card);
        return Action(true, "The cardholder was removed and the card was closed.");
    }

    static object Replace(Call c)
    {
        var card = Find(c, selfIfMissing: true);
        card.LastFour = NewLastFour(c);
        card.Status = Inactive;
        card.Mailed = DateTime.Today;
        card.Activated = null;
        card.Expires = DateTime.Today.AddYears(3).ToString("MM/yyyy");
        return Action(true, $"A replacement card ending in {card.LastFour} will be mailed to {c.Member.Address1}, {c.Member.City}. A fee of {Fee} applies.");
    }

    static object Report(Call c)
    {
        var card = Find(c, selfIfMissing: true);
        // With no holder id (the old card page, whose holders' cards share one number), every card of the account is reported.
        foreach (var x in string.IsNullOrEmpty(c.Str("cardholderId")) ? c.Job.Cards : new List<Card> { card }) x.Status = LostOrStolen;
        return Action(true, $"The card ending in {card.LastFour} was reported lost or stolen and can no longer be used. Order a replacement from the card page.");
    }
}

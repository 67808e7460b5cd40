// Stand-in for the EvroRa app's server: claims (list, details, documents, the six submit modes,
// payments), service types, payees, providers and dependents.
using System.Net;
using Newtonsoft.Json.Linq;
using static EvroRa.Server.Call;

namespace EvroRa.Server;

public static class Claims
{
    /// <summary>The app's ClaimSubmitOptions, sent as ints.</summary>
    public enum SubmitOption { Preprocess, FCCreateProcessing, FinalSubmit, FCSubmitProcessing, FCChargeDeleteProcessing, CtpProcessing }

    public const string NotSubmitted = "Not Submitted", DocsNeeded = "Pending, Documents Needed", UnderReview = "Under Review";

    public static void Register(Api a)
    {
        a.On("claims/prefill", Prefill);
        a.On("claims/servicetypes", c => Ok(new { Types = TypesFor(c).Select(TypeDto) }));
        a.On("claims/list", List);
        a.On("claims/details", Details);
        a.On("claims/documents/list", Documents);
        a.On("claims/submit", Submit);
        a.On("claims/multipay", Multipay);
        a.On("claims/attachment", Attach);
        a.On("claims/attachment/v2", Attach);
        a.On("claims/payee/add", c => Ok(PayeeDto(SavePayee(c, c.Body, null))));
        a.On("claims/provider", c => Ok(PayeeDto(FindPayee(c, c.Obj("providerInfo")) ?? throw Error("R001", "The provider was not found."))));
        a.On("claims/provider/update", c => Ok(PayeeDto(SavePayee(c, c.Obj("providerInfo") ?? throw Error("R002", "Provider details are required."), FindPayee(c, c.Obj("providerInfo"))))));
        a.On("claims/dependent/add", AddDependent);
        a.On("dependents/add", AddDependent);
        a.On("dependents/edit", EditDependent);
        a.On("dependents/delete", DeleteDependent);
    }

    /// <summary>The claim-list display group of a details status code (the app's Strings.ClaimStatus*Code values).</summary>
    public static string Group(string code) => code switch
    {
        DocsNeeded or "Paid, Documents Needed" => "Action Required",
        NotSubmitted or "Returned Claim Form" => "Incomplete",
        "Ready for Action" => "Ready for Action",
        "Partially Paid" or "Partially Paid, Under Review" => "Partially Paid",
        "Paid" or "Paid, Adj Status TBD" or "Paid, Documents Not Received, Added to Wages" or "Paid by prior Administrator" or "Paid By Other" => "Paid",
        "Closed" => "Closed",
        "Filing Cabinet" => "Out of Pocket",
        "Ineligible" or "Ineligible, Repayment Required" or "Ineligible, Card Suspended, Repayment Required" => "Ineligible",
        "Voided" or "Reimbursement Voided" => "Voided",
        _ => "In Progress",
    };

    #region Reading

    static ClaimRec Find(Call c, params string[] encoded) =>
        encoded.Select(Ids.Decode).Where(n => n.HasValue)
            .Select(n => c.Job.Claims.FirstOrDefault(r => r.Charge == n) ?? c.Job.Claims.FirstOrDefault(r => r.Number == n))
            .FirstOrDefault(r => r != null);

    static ServiceType TypeOf(Call c, string id) => c.S.Data.ServiceTypes.FirstOrDefault(t => t.Id == id);
    static bool IsDcap(ServiceType t) => t?.Section.Contains("Dependent Care", StringComparison.OrdinalIgnoreCase) == true;

    /// <summary>Dependent-care types need a DCAP account, the others an HSA or FSA.</summary>
    static IEnumerable<ServiceType> TypesFor(Call c) => c.S.Data.ServiceTypes.Where(t => c.Job.Accounts.Any(a => IsDcap(t) ? a.Kind == "DCAP" : a.Kind != "DCAP"));

    static IEnumerable<Account> Eligible(Call c, ClaimRec r) =>
        c.Job.Accounts.Where(a => a.Status == "Active" && (IsDcap(TypeOf(c, r.ServiceType)) ? a.Kind == "DCAP" : a.Kind != "DCAP")).OrderBy(a => a.Kind == "HSA");

    static object TypeDto(ServiceType t) => new
    {
        ServiceTypeId = t.Id, SectionName = t.Section, Name = t.Name,
        AllowsDependentClaim = t.Dependent, AllowPayProvider = t.PayProvider, AllowPayProviderOnServiceType = t.PayProviderOnType,
    };

    static object PersonDto(Person p) => new
    {
        Id = p.Id, FirstName = p.FirstName, LastName = p.LastName, SSN = p.Ssn,
        DateOfBirth = Fmt.Day(p.DateOfBirth), Relationship = p.Relationship, Gender = p.Gender,
    };

    static object PayeeDto(Payee p) => new
    {
        PayeeId = p.Id, Name = p.Name, PayeeName = p.Name, Address1 = p.Address1, Address2 = p.Address2, City = p.City, State = p.State, Zipcode = p.Zip,
    };

    static object Prefill(Call c)
    {
        var m = c.Member;
        var bank = c.Job.Bank;
        return Ok(new
        {
            ServiceFors = m.Dependents.OrderBy(p => p.Relationship != "Self").Select(PersonDto),
            Payees = m.Payees.Select(PayeeDto),
            ReimbursementMethod = bank?.Method == "Direct Deposit" && !bank.PendingDelete ? "Direct Deposit" : "Check",
            OnlineBillPay = !c.Employer.Flags.DisablePayProvider,
            PayeeId = (string)null,
            PayToAddress1 = m.Address1, PayToCity = m.City, PayToState = m.State, PayToZipcode = m.Zip,
        });
    }

    static object ListItem(ClaimRec r) => new
    {
        claimId = Ids.Encode(r.Number),
        chargeId = Ids.Encode(r.Charge),
        dateOfService = Fmt.Day(r.Service),
        providerName = r.Provider,
        claimAmount = Fmt.Money(r.Amount),
        claimStatus = Group(r.Status),
        needsDocs = Fmt.YN(r.NeedsDocs),
        docAttached = Fmt.YN(r.Docs.Count > 0),
        claimGrouping = "Not Applicable",
    };

    /// <summary>claims/list: Filter "Action Required"/"Unsubmitted", AdvancedFilter, 1-based pages.</summary>
    static object List(Call c)
    {
        IEnumerable<ClaimRec> q = c.Job.Claims;
        var filter = c.Str("Filter");
        if ("Action Required".Equals(filter, StringComparison.OrdinalIgnoreCase)) q = q.Where(r => Group(r.Status) == "Action Required");
        if ("Unsubmitted".Equals(filter, StringComparison.OrdinalIgnoreCase)) q = q.Where(r => r.Status == NotSubmitted);
        var f = c.Obj("AdvancedFilter");
        if (Str(f, "ClaimStatus") is { Length: > 0 } status && !status.Equals("ALL", StringComparison.OrdinalIgnoreCase))
            q = q.Where(r => Group(r.Status).Equals(status, StringComparison.OrdinalIgnoreCase));
        if (Str(f, "ProviderName") is { Length: > 0 } provider) q = q.Where(r => r.Provider.Contains(provider, StringComparison.OrdinalIgnoreCase));
        if (Str(f, "SearchPhrase")?.Trim() is { Length: > 0 } s)
            q = q.Where(r => r.Provider.Contains(s, StringComparison.OrdinalIgnoreCase) || r.Description.Contains(s, StringComparison.OrdinalIgnoreCase)
                || r.Number.ToString().Contains(s) || Fmt.Money(r.Amount).Contains(s));
        if (Fmt.ParseDate(Str(f, "StartDate")) is { } from) q = q.Where(r => r.Service >= from);
        if (Fmt.ParseDate(Str(f, "EndDate")) is { } to) q = q.Where(r => r.Service <= to);
        q = Str(f, "SortOrder")?.ToUpperInvariant() switch
        {
            "SUBMIT DATE" => q.OrderByDescending(r => r.Submitted ?? DateTime.MaxValue),
            "STATUS" => q.OrderBy(r => Group(r.Status)).ThenByDescending(r => r.Service),
            "VENDOR" => q.OrderBy(r => r.Provider),
            _ => q.OrderByDescending(r => r.Service).ThenByDescending(r => r.Number),
        };
        return Accounts.Page(c, q.ToList(), "claims", ListItem);
    }

    static object ClaimDto(Call c, ClaimRec r) => new
    {
        ChargeId = Ids.Encode(r.Charge),
        ClaimId = Ids.Encode(r.Number),
        ClaimAmount = Fmt.Money(r.Amount),
        ClaimStatus = r.Status,
        DateOfService = Fmt.Day(r.Service),
        NeedsDocs = Fmt.YN(r.NeedsDocs),
        PaidAmount = Fmt.Money(r.Paid),
        ProviderName = r.Provider,
        ProviderId = r.ProviderId,
        ServiceFor = c.Member.Dependents.FirstOrDefault(p => p.Id == r.ServiceFor)?.ServiceForName ?? "",
        ServiceTypeId = r.ServiceType,
        ServiceTypeName = TypeOf(c, r.ServiceType)?.Name ?? "",
        SubmitDate = Fmt.Day(r.Submitted),
        EligibleAccount = Eligible(c, r).Select(a => new { SavingsAccountName = a.Name, SavingsAccountId = a.Id, Balance = Fmt.Money(a.Balance) })
            .Concat(new[] { new { SavingsAccountName = "PBA", SavingsAccountId = "PBA", Balance = "" } }.Where(_ => c.Job.Pba?.Status == "Active")),
        CtpPayeeOption = string.IsNullOrEmpty(r.ProviderId) ? "Self" : "Provider",
        Description = r.Description,
        AccountInvoiceNumber = r.Invoice,
        CheckMemo = r.Memo,
        DocUploadSuppressed = c.Employer.Flags.DisableDocumentUpload,
    };

    static object Details(Call c)
    {
        var r = Find(c, c.Str("chargeId"), c.Str("claimId")) ?? throw Error("R001", "The claim was not found.");
        return Ok(new
        {
            Claim = ClaimDto(c, r),
            ProviderUpdate = string.IsNullOrEmpty(r.ProviderId) && r.Status == "Ready for Action",
            ClaimDocs = r.Docs.Select(d => new { ImageID = d.ImageId, NumberOfDocs = 1, RecievedDate = Fmt.Day(d.Received) }),
        });
    }

    /// <summary>{ClaimId = decoded chargeId} ⇒ {ClaimDocuments: {"0": [{PageNumber, DocumentBytes, FileExtension}], ...}}.</summary>
    static object Documents(Call c)
    {
        var r = Find(c, c.Str("ClaimId")) ?? throw Error("R001", "The claim was not found.");
        var docs = r.Docs.Select((d, i) => (i, pages: (IList<object>)new List<object>
        {
            new { PageNumber = 1, DocumentBytes = Blobs.For(d.Ext, d.Data, $"Claim {r.Number} document {d.ImageId}"), FileExtension = d.Ext },
        })).ToDictionary(x => x.i, x => x.pages);
        return Ok(new { ClaimDocuments = docs });
    }

    #endregion

    #region Submitting and paying

    static object Submit(Call c)
    {
        var option = (SubmitOption)c.Int("ClaimSubmitOption", -1);
        var given = !string.IsNullOrEmpty(c.Str("ChargeId")) || !string.IsNullOrEmpty(c.Str("ClaimId"));
        var r = Find(c, c.Str("ChargeId"), c.Str("ClaimId"));
        if (given && r == null) throw Error("R001", "The claim was not found.");
        switch (option)
        {
            case SubmitOption.Preprocess:
                Apply(c, Copy(r), strict: false);
                return Answer(c, r, r == null || r.Docs.Count == 0);
            case SubmitOption.FCCreateProcessing:
                if (r != null && r.Status != NotSubmitted) throw Error("E001", "Only an unsubmitted claim can be saved for later.");
                Apply(c, r ??= New(c), strict: false);
                Keep(c, r);
                return Answer(c, r, r.Docs.Count == 0);
            case SubmitOption.FinalSubmit:
                Apply(c, r = New(c), strict: true);
                MarkSubmitted(r);
                Keep(c, r);
                return Answer(c, r, r.NeedsDocs);
            case SubmitOption.FCSubmitProcessing:
                if (r == null) throw Error("R001", "The claim was not found.");
                Apply(c, r, strict: true);
                MarkSubmitted(r);
                return Answer(c, r, r.NeedsDocs);
            case SubmitOption.FCChargeDeleteProcessing:
                if (r == null) throw Error("R001", "The claim was not found.");
                if (r.Paid > 0) throw Error("E001", "A claim with payments cannot be deleted.");
                c.Job.Claims.Remove(r);
                return Answer(c, r, false);
            case SubmitOption.CtpProcessing:
                if (r == null) throw Error("R001", "The claim was not found.");
                Pay(c, r, toProvider: !string.IsNullOrEmpty(c.Str("PayToId")));
                return Answer(c, r, r.NeedsDocs);
            default:
                throw Error("R002", "Unknown ClaimSubmitOption.");
        }
    }

    static JObject Answer(Call c, ClaimRec r, bool docsNeeded) => Ok(new
    {
        ClaimId = r == null ? null : Ids.Encode(r.Number),
        ChargeId = r == null ? null : Ids.Encode(r.Charge),
        DocumentsNeeded = docsNeeded,
        LegalText = c.S.Data.Settings.LegalText,
    });

    static ClaimRec Copy(ClaimRec r) => r == null ? new ClaimRec() : new ClaimRec
    {
        Service = r.Service, Amount = r.Amount, Provider = r.Provider, ServiceFor = r.ServiceFor, ServiceType = r.ServiceType, Docs = r.Docs,
    };

    static ClaimRec New(Call c)
    {
        var (number, charge) = c.S.NewClaimNumbers();
        return new ClaimRec { Number = number, Charge = charge, Status = NotSubmitted, Service = DateTime.Today };
    }

    static void Keep(Call c, ClaimRec r)
    {
        if (!c.Job.Claims.Contains(r)) c.Job.Claims.Add(r);
    }

    static void MarkSubmitted(ClaimRec r)
    {
        r.Submitted = DateTime.Today;
        r.NeedsDocs = r.Docs.Count == 0;
        r.Status = r.NeedsDocs ? DocsNeeded : UnderReview;
    }

    /// <summary>Copies the SubmitClaimCommand fields (HTML-decoded) onto the claim; strict = a full submission.</summary>
    static void Apply(Call c, ClaimRec r, bool strict)
    {
        string F(string k) => WebUtility.HtmlDecode(c.Str(k))?.Trim();
        if (Fmt.ParseDate(F("DateOfService")) is { } day)
        {
            if (day > DateTime.Today) throw Error("R002", "The date of service cannot be in the future.");
            r.Service = day;
        }
        else if (!string.IsNullOrEmpty(F("DateOfService"))) throw Error("R002", "The date of service is not valid.");
        if (Fmt.ParseMoney(F("ClaimAmount")) is { } amount)
        {
            if (amount <= 0) throw Error("R002", "The claim amount must be more than $0.00.");
            r.Amount = amount;
        }
        else if (strict && r.Amount <= 0) throw Error("R002", "Enter the claim amount.");
        if (!string.IsNullOrEmpty(F("VendorName"))) r.Provider = F("VendorName");
        else if (strict && string.IsNullOrEmpty(r.Provider)) throw Error("R002", "Enter the provider.");
        if (!string.IsNullOrEmpty(F("ServiceForId")))
            r.ServiceFor = c.Member.Dependents.Any(p => p.Id == F("ServiceForId")) ? F("ServiceForId") : throw Error("R002", "The person this claim is for was not found.");
        r.ServiceFor ??= c.Member.Dependents.FirstOrDefault(p => p.Relationship == "Self")?.Id;
        if (!string.IsNullOrEmpty(F("ServiceTypeId")))
            r.ServiceType = TypeOf(c, F("ServiceTypeId")) != null ? F("ServiceTypeId") : throw Error("R002", "The service type was not found.");
        else if (strict && r.ServiceType == null) throw Error("R002", "Choose a service type.");
        if (!string.IsNullOrEmpty(F("PayToId")))
            r.ProviderId = c.Member.Payees.Any(p => p.Id == F("PayToId")) ? F("PayToId") : throw Error("R002", "The provider was not found.");
        if (c.Get("Description") != null) r.Description = F("Description") ?? "";
        if (c.Get("AccountInvoiceNumber") != null) r.Invoice = F("AccountInvoiceNumber") ?? "";
        if (c.Get("CheckMemo") != null) r.Memo = F("CheckMemo") ?? "";
    }

    /// <summary>Pays what is due from the first eligible account that covers it, and records the debit.</summary>
    static void Pay(Call c, ClaimRec r, bool toProvider)
    {
        var due = r.Amount - r.Paid;
        if (due <= 0) throw Error("E001", "Nothing is left to pay on this claim.");
        if (toProvider && c.Employer.Flags.DisablePayProvider) throw Error("E001", "Your employer does not allow paying providers in the app.");
        if (!toProvider && c.Employer.Flags.DisableReimburseMyself) throw Error("E001", "Your employer does not allow reimbursements in the app.");
        var account = Eligible(c, r).FirstOrDefault(a => a.Balance >= due) ?? throw Error("E001", "No eligible account has enough funds to pay this claim.");
        Debit(account, r, due, toProvider ? $"Payment to {r.Provider}" : $"Reimbursement for {r.Provider}");
        r.Paid += due;
        r.Status = "Paid";
    }

    static void Debit(Account a, ClaimRec r, decimal amount, string what)
    {
        a.Balance -= amount;
        a.Transactions.Add(new Txn { Date = DateTime.Today, Description = what, Amount = -amount, Type = "Claims/Withdrawal", Status = "Pending", Claim = r.Number });
    }

    /// <summary>claimInformation.EligibleAccounts[{SavingsAccountId, PaidAmount}]: debits each account, then updates the claim
    /// with claimInformation.PaidAmount, which also holds the PBA rows a reimbursement leaves out of the list (no account is debited for them).</summary>
    static object Multipay(Call c)
    {
        var info = c.Obj("claimInformation") ?? throw Error("R002", "Claim information is required.");
        var r = Find(c, Str(info, "ChargeId"), Str(info, "ClaimId")) ?? throw Error("R001", "The claim was not found.");
        var lines = (Get(info, "EligibleAccounts") as JArray ?? new JArray()).OfType<JObject>()
            .Select(l => (id: Str(l, "SavingsAccountId"), name: Str(l, "SavingsAccountName"), amount: Fmt.ParseMoney(Str(l, "PaidAmount")) ?? 0))
            .Where(l => l.amount > 0).ToList();
        var total = Math.Max(lines.Sum(l => l.amount), Fmt.ParseMoney(Str(info, "PaidAmount")) ?? 0);
        if (total <= 0) throw Error("R002", "Enter an amount to pay.");
        if (total > r.Amount - r.Paid) throw Error("R002", $"The amount paid cannot be more than {Fmt.Money(r.Amount - r.Paid)}.");
        var debits = lines.Where(l => l.id != "PBA" && l.name != "PBA").Select(l =>
        {
            var a = c.Job.Accounts.FirstOrDefault(x => x.Id == l.id) ?? throw Error("R002", $"Account {l.id} was not found.");
            return a.Balance >= l.amount ? (a, l.amount) : throw Error("E001", $"{a.Name} has only {Fmt.Money(a.Balance)}.");
        }).ToList();
        foreach (var (a, amount) in debits) Debit(a, r, amount, $"Payment to {r.Provider}");
        r.Paid += total;
        r.Status = r.Paid >= r.Amount ? "Paid" : "Partially Paid";
        return Ok(new
        {
            ChargeId = Ids.Encode(r.Charge), ClaimId = Ids.Encode(r.Number), ClaimAmount = Fmt.Money(r.Amount), ClaimStatus = r.Status,
            DateOfService = Fmt.Day(r.Service), PaidAmount = Fmt.Money(r.Paid), ProviderName = r.Provider, ProviderId = r.ProviderId,
        });
    }

    /// <summary>ClaimCommand{claimId, chargeId} with the file as base64 ("bytes" or similar) or multipart; isPdf.</summary>
    static object Attach(Call c)
    {
        if (c.Employer.Flags.DisableDocumentUpload) return Fail("E001", "Your employer does not allow uploads in the app.", new { payload = false });
        var r = Find(c, c.Str("chargeId"), c.Str("claimId")) ?? throw Error("R001", "The claim was not found.");
        var text = new[] { "bytes", "fileBytes", "documentBytes", "file", "data", "attachment", "content" }.Select(c.Str).FirstOrDefault(s => !string.IsNullOrEmpty(s));
        byte[] bytes;
        try { bytes = Convert.FromBase64String(text ?? ""); }
        catch (FormatException) { throw Error("R002", "The file is not valid base64."); }
        if (bytes.Length == 0) throw Error("R002", "The file is empty.");
        var pdf = c.Bool("isPdf") || Blobs.IsPdf(bytes);
        r.Docs.Add(new Doc { ImageId = c.S.NewId("IMG-"), Ext = pdf ? ".pdf" : ".png", Received = DateTime.Today, Data = Convert.ToBase64String(bytes) });
        if (r.NeedsDocs)
        {
            r.NeedsDocs = false;
            r.Status = r.Status == DocsNeeded ? UnderReview : r.Status == "Paid, Documents Needed" ? "Paid" : r.Status;
        }
        return Ok(new { payload = true });
    }

    #endregion

    #region Payees and dependents

    static Payee FindPayee(Call c, JObject o) =>
        c.Member.Payees.FirstOrDefault(p => p.Id == Str(o, "PayeeId")) ?? c.Member.Payees.FirstOrDefault(p => p.Name == (Str(o, "PayeeName") ?? Str(o, "Name")));

    static Payee SavePayee(Call c, JObject o, Payee p)
    {
        string F(string k) => WebUtility.HtmlDecode(Str(o, k))?.Trim();
        var name = F("PayeeName") is { Length: > 0 } n ? n : F("Name");
        if (string.IsNullOrEmpty(name)) throw Error("R002", "Enter the provider name.");
        if (string.IsNullOrEmpty(F("Address1")) || string.IsNullOrEmpty(F("City")) || string.IsNullOrEmpty(F("State")) || string.IsNullOrEmpty(F("Zipcode")))
            throw Error("R002", "Enter the full provider address.");
        if (p == null) c.Member.Payees.Add(p = new Payee { Id = c.S.NewId("P-") });
        (p.Name, p.Address1, p.Address2, p.City, p.State, p.Zip) = (name, F("Address1"), F("Address2") ?? "", F("City"), F("State"), F("Zipcode"));
        return p;
    }

    static JObject PersonAnswer(Person p)
    {
        var o = Ok(PersonDto(p));
        o["payload"] = JObject.FromObject(PersonDto(p));
        return o;
    }

    static void CheckDependentUpdates(Call c)
    {
        if (c.Employer.Flags.DisableDependentUpdates) throw Error("E001", "Your employer does not allow dependent changes in the app.");
    }

    static Person ReadPerson(Call c, Person p)
    {
        var d = c.Obj("dependent") ?? c.Body;
        string F(string k) => WebUtility.HtmlDecode(Str(d, k))?.Trim();
        if (string.IsNullOrEmpty(F("FirstName")) || string.IsNullOrEmpty(F("LastName"))) throw Error("R002", "Enter the first and last name.");
        var dob = Fmt.ParseDate(F("DateOfBirth")) ?? throw Error("R002", "Enter the date of birth.");
        if (dob > DateTime.Today) throw Error("R002", "The date of birth cannot be in the future.");
        var ssn = F("SSN") ?? "";
        if (!ssn.Contains('X') && !ssn.Contains('*'))
        {
            ssn = new string(ssn.Where(char.IsDigit).ToArray());
            if (ssn.Length is not (0 or 9)) throw Error("R002", "The SSN must have 9 digits.");
            p.Ssn = ssn;
        }
        var relationship = F("Relationship") is { Length: > 0 } rel ? rel : p.Relationship ?? "Other";
        if (relationship.Equals("Self", StringComparison.OrdinalIgnoreCase) && p.Relationship != "Self") throw Error("R002", "Choose the relationship.");
        (p.FirstName, p.LastName, p.DateOfBirth, p.Relationship, p.Gender) = (F("FirstName"), F("LastName"), dob, relationship, F("Gender") ?? p.Gender);
        return p;
    }

    static Person FindPerson(Call c) =>
        c.Member.Dependents.FirstOrDefault(p => p.Id == Str(c.Obj("dependent") ?? c.Body, "Id")) ?? throw Error("R001", "The dependent was not found.");

    static object AddDependent(Call c)
    {
        CheckDependentUpdates(c);
        var p = ReadPerson(c, new Person { Id = c.S.NewId("D-") });
        c.Member.Dependents.Add(p);
        return PersonAnswer(p);
    }

    static object EditDependent(Call c)
    {
        CheckDependentUpdates(c);
        return PersonAnswer(ReadPerson(c, FindPerson(c)));
    }

    static object DeleteDependent(Call c)
    {
        CheckDependentUpdates(c);
        var p = FindPerson(c);
        if (p.Relationship == "Self") throw Error("E001", "The account holder cannot be removed.");
        c.Member.Dependents.Remove(p);
        foreach (var j in c.Member.Jobs) j.Cards.RemoveAll(card => card.CardholderId == p.Id);
        return PersonAnswer(p);
    }

    #endregion
}

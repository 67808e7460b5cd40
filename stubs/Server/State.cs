// Stand-in for the EvroRa app's server: the in-memory state, seeded from seed.json, with the
// value formats and id encoding the app expects on the wire.
using System.Globalization;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvroRa.Server;

#region Seed model (seed.json; keys are matched case-insensitively)

public sealed class Seed
{
    public SeedSettings Settings = new();
    public List<Employer> Employers = new();
    public List<Member> Members = new();
    public List<ServiceType> ServiceTypes = new();
    public List<FsaItem> FsaItems = new();
    public List<Category> ReceiptCategories = new();
    public List<Registration> Registrations = new();
}

public sealed class SeedSettings
{
    /// <summary>Password of the app's RNCryptor addresses; empty means they are not decrypted.</summary>
    public string EncryptionPassword = "";
    public string MfaCode = "123456";
    public int MaxCardRetries = 3;
    public string LegalText = "";
    public List<Hint> SecurityQuestions = new();
    public List<string> PasswordRules = new();
}

public sealed class Hint { public string Id, Name, Description, TypeId = "1", Version = "1", Deleted = "N"; }

public sealed class Employer
{
    public string Id, Name, Phone, Hours, Experience = "FIRSTBENEFIT_HSA", SystemAlert = "";
    public List<string> Menus = new();
    public bool RequireCardValidation, CommuterBenefits;
    public List<Campaign> Campaigns = new();
    public EmployerFlags Flags = new();
}

public sealed class EmployerFlags
{
    public bool DisableProfileUpdates, DisableDependentUpdates, DisablePayProvider, DisablePaymentCardLink,
        ShowCommunicationPreferences, DisableDcapEcertify, DisableEmailOptionInMfa, DisableDisplayChat,
        DisableReimburseMyself, DisableDocumentUpload;
}

public sealed class Campaign { public string Id, Type; }

public sealed class Member
{
    public string Id, Username, Password, FirstName, LastName, Email, WorkEmail, Mobile, Ssn,
        Address1, City, State, Zip, QuestionId, Answer;
    public DateTime DateOfBirth;
    /// <summary>Signing in gives one login element per job (a "multi-user" member).</summary>
    public bool MultiUser;
    /// <summary>Sign-in shows the contact check page, with its skip link, before the callback.</summary>
    public bool ContactCheck;
    public bool IsHsidLogin = true;
    public List<Person> Dependents = new();
    public List<Payee> Payees = new();
    public List<Receipt> Receipts = new();
    public List<Job> Jobs = new();
}

public sealed class Person
{
    public string Id, FirstName, LastName, Relationship, Gender, Ssn;
    public DateTime DateOfBirth;
    public string ServiceForName => $"{LastName?.Trim()}, {FirstName?.Trim()}";
}

public sealed class Payee { public string Id, Name, Address1, Address2, City, State, Zip; }

public sealed class Job
{
    public string EmployeeId, EmployerId, CardNumber;
    public List<Account> Accounts = new();
    public List<ClaimRec> Claims = new();
    public List<Card> Cards = new();
    public Bank Bank;
    public Pba Pba;
}

public sealed class Account
{
    public string Id, Name, Kind, Type, Status = "Active", PlanYear, Description = "", Messages = "";
    public int TypeId;
    public decimal Balance, Ytd;
    public decimal? Investment, Advance;
    public decimal Owed;
    public int? Stage;
    /// <summary>The HSA On-Demand (advance) account linked to this one: its id, name and transactions.</summary>
    public Account Linked;
    public List<Txn> Transactions = new();
}

public sealed class Txn
{
    public DateTime Date;
    public string Description, Type, Status = "Settled";
    public decimal Amount;
    public long? Claim;
}

public sealed class ClaimRec
{
    public long Number, Charge;
    public DateTime Service;
    public DateTime? Submitted;
    public string Provider, ProviderId, Status, ServiceFor, ServiceType, Description = "", Invoice = "", Memo = "";
    public decimal Amount, Paid;
    public bool NeedsDocs;
    public List<Doc> Docs = new();
}

public sealed class Doc
{
    public string ImageId, Ext = ".png", Data;
    public DateTime Received;
}

public sealed class Card
{
    public string CardholderId, LastFour, Expires;
    public int Status;
    public DateTime? Activated, Mailed, Pin;
}

public sealed class Bank { public string Method, BankName, AccountType, Routing, Number, Status; public bool PendingDelete; }

public sealed class Pba { public string BankName, AccountType, Routing, Number, Status, RibMethod, Purpose; }

public sealed class Receipt
{
    public string Id, FileName, Data;
    public int FileType, ServiceId;
    public DateTime Uploaded;
    public List<string> Claims;
}

public sealed class ServiceType { public string Id, Section, Name; public bool Dependent, PayProvider, PayProviderOnType; }

public sealed class FsaItem { public string Upc, Gtin, Product, Category, SubCategory, Manufacturer; public bool Eligible; }

public sealed class Category { public int Id; public string Name; }

public sealed class Registration { public DateTime DateOfBirth; public string Last4, FirstName, LastName, Email, EmployerId; }

#endregion

#region Runtime state

public sealed class Session
{
    public string Id, TouchToken, Device;
    public Member Member;
    public List<Job> Jobs;
    public bool Ended;
}

public sealed class TouchToken { public string Token, Device; public Member Member; public List<string> JobIds; }

/// <summary>The whole server state. Every request runs under <see cref="Gate"/>.</summary>
public sealed class State
{
    public readonly object Gate = new();
    public Seed Data;
    public readonly Dictionary<string, Session> Sessions = new();
    /// <summary>Sign-in results by ticket: the sessions one callback page lists.</summary>
    public readonly Dictionary<string, List<string>> Tickets = new();
    public readonly Dictionary<string, TouchToken> Tokens = new();
    public readonly Dictionary<string, Member> Resets = new();
    public readonly Dictionary<string, Registration> PendingRegistrations = new();
    public readonly HashSet<string> MfaSent = new();
    public readonly List<string> LoginLog = new();
    long _next = 1000;
    long _claim, _charge;

    static readonly JsonSerializerSettings SeedSettings = new() { Converters = { new SeedDate() } };

    public static State Load(string file)
    {
        var s = new State { Data = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(file), SeedSettings) };
        var claims = s.Data.Members.SelectMany(m => m.Jobs).SelectMany(j => j.Claims).ToList();
        s._claim = claims.Select(c => c.Number).DefaultIfEmpty(500000).Max();
        s._charge = claims.Select(c => c.Charge).DefaultIfEmpty(900000).Max();
        return s;
    }

    public string NewId(string prefix) => prefix + (++_next);
    public static string Random(string prefix) => prefix + Convert.ToHexString(RandomNumberGenerator.GetBytes(12));
    public (long claim, long charge) NewClaimNumbers() => (++_claim, ++_charge);

    public Employer EmployerOf(Job j) => Data.Employers.First(e => e.Id == j.EmployerId);
    public Member MemberByUsername(string name) =>
        Data.Members.FirstOrDefault(m => string.Equals(m.Username, name?.Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>Signs a member in: one session per login element, with a touch token each.</summary>
    public List<Session> SignIn(Member m, string device, List<Job> only = null)
    {
        var groups = only != null ? new List<List<Job>> { only }
            : m.MultiUser ? m.Jobs.Select(j => new List<Job> { j }).ToList() : new List<List<Job>> { m.Jobs };
        return groups.Select(jobs =>
        {
            var ss = new Session { Id = Random("S"), Member = m, Jobs = jobs, Device = device, TouchToken = Random("T") };
            Sessions[ss.Id] = ss;
            Tokens[ss.TouchToken] = new TouchToken { Token = ss.TouchToken, Device = device, Member = m, JobIds = jobs.Select(j => j.EmployeeId).ToList() };
            return ss;
        }).ToList();
    }

    public string NewTicket(IEnumerable<Session> sessions)
    {
        var t = Random("K");
        Tickets[t] = sessions.Select(s => s.Id).ToList();
        return t;
    }

    public Session LiveSession(string id) =>
        id != null && Sessions.TryGetValue(id, out var s) && !s.Ended ? s : null;

    /// <summary>One HSIDLoginDTO element: what the callback page and biometric sign-in return.</summary>
    public JObject LoginElement(Session ss)
    {
        var m = ss.Member;
        return JObject.FromObject(new
        {
            status = new { webSuccessFail = "A000", webFailException = (string)null },
            loginStatus = "SUCCESS",
            failMessage = (string)null,
            sessionId = ss.Id,
            employee = new { firstName = m.FirstName, lastName = m.LastName },
            employers = ss.Jobs.Select(j => EmployerDto(m, j)),
            touchIdToken = ss.TouchToken,
            deleteTouchIdToken = (string)null,
            cardInfo = new { maxCardRetries = Data.Settings.MaxCardRetries, cardVerificationMessage = "Enter the 16 digits of your benefits card." },
            isHsidLogin = Fmt.YN(m.IsHsidLogin),
            isSynevanBankEligible = "N",
        });
    }

    object EmployerDto(Member m, Job j)
    {
        var e = EmployerOf(j);
        return new
        {
            employeeId = j.EmployeeId,
            employerName = e.Name,
            employerCustomerServiceNumber = e.Phone,
            customerServiceHours = e.Hours,
            email = m.Email,
            workEmail = m.WorkEmail,
            mobileNumber = m.Mobile,
            mfaAuthentication = "N",
            profileUpdate = !e.Flags.DisableProfileUpdates,
            systemAlertMessages = e.SystemAlert,
            employerLogo = "",
            menus = e.Menus,
            requireCardValidation = Fmt.YN(e.RequireCardValidation),
            firstName = m.FirstName,
            lastName = m.LastName,
        };
    }
}

/// <summary>Seed dates: "yyyy-MM-dd", or "today", "today-20", "today+3" relative to the day the server starts.</summary>
sealed class SeedDate : JsonConverter
{
    public override bool CanConvert(Type t) => t == typeof(DateTime) || t == typeof(DateTime?);
    public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
    {
        if (r.TokenType == JsonToken.Null) return null;
        if (r.Value is DateTime d) return d;
        var text = r.Value?.ToString() ?? "";
        if (text.StartsWith("today", StringComparison.OrdinalIgnoreCase))
            return DateTime.Today.AddDays(text.Length > 5 ? int.Parse(text[5..], CultureInfo.InvariantCulture) : 0);
        return DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture);
    }
    public override void WriteJson(JsonWriter w, object v, JsonSerializer s) => w.WriteValue(((DateTime)v).ToString("yyyy-MM-dd"));
}

#endregion

/// <summary>
/// The encoding of claimId/chargeId on the wire: Base64 of the UTF-8 decimal text ("900001" ⇄
/// "OTAwMDAx"). Change only this pair if the app's DecodeClaims differs.
/// </summary>
public static class Ids
{
    public static string Encode(long n) => Convert.ToBase64String(Encoding.UTF8.GetBytes(n.ToString(CultureInfo.InvariantCulture)));

    public static long? Decode(string s)
    {
        if (string.IsNullOrWhiteSpace(s)) return null;
        s = s.Trim();
        if (long.TryParse(s, NumberStyles.None, CultureInfo.InvariantCulture, out var plain)) return plain;
        try { return long.TryParse(Encoding.UTF8.GetString(Convert.FromBase64String(s)), out var n) ? n : null; }
        catch (FormatException) { return null; }
    }
}

/// <summary>Value formats: response dates MM/dd/yyyy, request dates yyyy-MM-dd, amounts "$x.xx", Y/N flags.</summary>
public static class Fmt
{
    static readonly CultureInfo Us = CultureInfo.GetCultureInfo("en-US");
    public static string Money(decimal v) => v.ToString("C", Us);
    public static string Day(DateTime d) => d.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
    public static string Day(DateTime? d) => d.HasValue ? Day(d.Value) : "";
    public static string Iso(DateTime? d) => d?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    public static string YN(bool b) => b ? "Y" : "N";

    public static decimal? ParseMoney(string s) =>
        decimal.TryParse(s?.Replace("$", "").Replace(",", "").Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var v) ? v : null;

    public static DateTime? ParseDate(string s)
    {
        if (string.IsNullOrWhiteSpace(s)) return null;
        string[] forms = { "yyyy-MM-dd", "MM/dd/yyyy", "M/d/yyyy", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ssK", "yyyy-MM-ddTHH:mm:ss.FFFFFFFK" };
        if (DateTime.TryParseExact(s.Trim(), forms, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) return d.Date;
        return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d.Date : null;
    }

    public static string Mask(string s, int keep = 4) =>
        string.IsNullOrEmpty(s) ? "" : new string('X', Math.Max(0, s.Length - keep)) + s[Math.Max(0, s.Length - keep)..];
}

/// <summary>Small real files for documents and receipts that the seed gives no bytes for.</summary>
public static class Blobs
{
    public static byte[] For(string ext, string data, string label) =>
        !string.IsNullOrEmpty(data) ? Convert.FromBase64String(data)
        : ext.Contains("pdf", StringComparison.OrdinalIgnoreCase) ? Pdf(label) : Png(label);

    public static bool IsPdf(byte[] b) => b.Length > 4 && b[0] == '%' && b[1] == 'P' && b[2] == 'D' && b[3] == 'F';

    /// <summary>A 64×48 PNG: a white sheet with grey text lines and a band whose colour follows the label.</summary>
    public static byte[] Png(string label)
    {
        const int w = 64, h = 48;
        var hue = (uint)label.GetHashCode();
        var raw = new byte[h * (w * 3 + 1)];
        for (int y = 0, i = 0; y < h; y++)
        {
            raw[i++] = 0;
            for (var x = 0; x < w; x++)
            {
                var band = y < 10;
                var line = y > 14 && y % 6 == 0 && x > 6 && x < w - 6 - (y * 7 % 20);
                byte r = 255, g = 255, b = 255;
                if (band) { r = (byte)(hue & 0x7F); g = (byte)(hue >> 8 & 0x7F | 0x40); b = (byte)(hue >> 16 & 0x7F | 0x80); }
                else if (line) r = g = b = 150;
                raw[i++] = r; raw[i++] = g; raw[i++] = b;
            }
        }
        using var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
        using var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        var ihdr = new byte[13];
        Be(ihdr, 0, w); Be(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 2;
        Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    static void Be(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

    static void Chunk(Stream s, string type, byte[] data)
    {
        var head = new byte[8];
        Be(head, 0, data.Length);
        Encoding.ASCII.GetBytes(type).CopyTo(head, 4);
        s.Write(head);
        s.Write(data);
        var crc = 0xFFFFFFFFu;
        foreach (var x in head.Skip(4).Concat(data))
        {
            crc ^= x;
            for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
        }
        var c = new byte[4];
        Be(c, 0, (int)~crc);
        s.Write(c);
    }

    /// <summary>A one-page PDF showing the label.</summary>
    public static byte[] Pdf(string label)
    {
        var text = new string(label.Where(ch => ch >= ' ' && ch < 127 && ch != '(' && ch != ')' && ch != '\\').ToArray());
        var content = $"BT /F1 16 Tf 24 120 Td ({text}) Tj ET";
        string[] objs =
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 320 200] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
            $"<< /Length {content.Length} >>\nstream\n{content}\nendstream",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
        };
        var sb = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objs.Length; i++)
        {
            offsets.Add(sb.Length);
            sb.Append($"{i + 1} 0 obj\n{objs[i]}\nendobj\n");
        }
        var xref = sb.Length;
        sb.Append($"xref\n0 {objs.Length + 1}\n0000000000 65535 f \n");
        foreach (var o in offsets) sb.Append($"{o:D10} 00000 n \n");
        sb.Append($"trailer\n<< /Size {objs.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(sb.ToString());
    }
}

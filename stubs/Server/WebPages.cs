// Stand-in for the EvroRa app's server: the web pages the app opens under its server address.
// The identity sign-in is a plain form (no real identity service): right name and password ⇒
// 302 to /portal/hsid/mobile/callback, whose body is exactly <pre>'[HSIDLoginDTO, ...]'</pre>.
// Words for the app's Constants: Callback "mobile/callback", SkipCallback "skipped?sessionId=",
// TargetCallback "mobile/restart", InitUrl "mobile/cancel", PhoneUrlPrefix "tel:".
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvroRa.Server;

public static class WebPages
{
    const string Hsid = "/portal/hsid/mobile";

    public static void Map(WebApplication app, State s)
    {
        IResult Locked(Func<IResult> f) { lock (s.Gate) return f(); }

        app.MapGet("/", () => Page("EvroRa stand-in server", "<p>JSON API under /api/. Pages:</p><ul>" +
            $"<li><a href=\"{Hsid}/login?url=mobile\">Sign in</a></li><li><a href=\"/portal/privacy\">Privacy policy</a></li><li><a href=\"/portal/terms\">Terms of use</a></li></ul>"));
        app.MapGet($"{Hsid}/login", (string url) => SignInForm(url ?? "mobile", "", null));
        app.MapPost($"{Hsid}/login", (HttpRequest q) => SignIn(q, s));
        app.MapPost($"{Hsid}/signin", (HttpRequest q) => SignIn(q, s));
        app.MapGet($"{Hsid}/callback", (string ticket) => Locked(() => Callback(s, ticket)));
        app.MapGet($"{Hsid}/skipped", (string sessionId) => Results.Redirect($"{Hsid}/skip/callback?state=mobile&sessionId={Uri.EscapeDataString(sessionId ?? "")}"));
        app.MapGet($"{Hsid}/skip/callback", (string sessionId) => Locked(() => Skip(s, sessionId)));
        app.MapGet($"{Hsid}/restart", () => Results.Redirect($"{Hsid}/login?url=mobile"));
        app.MapGet($"{Hsid}/cancel", () => Page("Sign-in cancelled", "<p>You left the sign-in page.</p>"));
        app.MapGet($"{Hsid}/profile", (string sso, string sessionId) => Locked(() => Profile(s, s.LiveSession(sso ?? sessionId), null)));
        app.MapPost($"{Hsid}/profile", (HttpRequest q) => SaveProfile(q, s));
        app.MapGet("/portal/secureReceiptImageMobile", (string id, string sessionId, string jobId) => Locked(() => ReceiptImage(s, id, sessionId, jobId)));
        app.MapGet("/portal/commuter", (string sso) => Locked(() => Commuter(s, s.LiveSession(sso))));
        app.MapGet("/portal/privacy", () => Page("Privacy policy", Paragraphs(
            "This stand-in keeps your benefits data only in the memory of the server while it runs.",
            "We use your information to run your benefit accounts, pay your claims and send you the notices the law requires.",
            "We do not sell your information. You may ask for a copy of what we hold about you at any time.")));
        app.MapGet("/portal/terms", () => Page("Terms of use", Paragraphs(
            "By using this app you agree to use it only for your own benefit accounts.",
            "Claims you submit must be for eligible expenses that you have not been reimbursed for elsewhere.",
            "Keep your user name and password private. Contact customer service if you think someone else has used them.")));
        app.MapGet("/dte/", () => DeleteForm("", null));
        app.MapPost("/dte/", (HttpRequest q) => DeleteAccount(q, s));
        app.MapGet("/portal/{**rest}", (HttpContext ctx, string rest) => Locked(() => Encrypted(s, ctx, rest)));
    }

    #region Sign-in

    static IResult SignInForm(string url, string username, string error, int status = 200) => Page("Sign in",
        "<p>Sign in to your benefits account.</p>" +
        (error == null ? "" : $"<p role=\"alert\"><strong>{E(error)}</strong></p>") +
        $"<form method=\"post\" action=\"{Hsid}/signin\"><input type=\"hidden\" name=\"url\" value=\"{E(url)}\">" +
        $"<p><label for=\"username\">User name</label> <input id=\"username\" name=\"username\" value=\"{E(username)}\" autocomplete=\"username\"></p>" +
        "<p><label for=\"password\">Password</label> <input id=\"password\" name=\"password\" type=\"password\" autocomplete=\"current-password\"></p>" +
        "<p><button type=\"submit\">Sign in</button></p></form>" +
        $"<p><a href=\"{Hsid}/restart\">Start over</a> | <a href=\"{Hsid}/cancel\">Cancel</a></p>" +
        "<p>Need help? Call <a href=\"tel:18005550100\">1-800-555-0100</a>.</p>", status);

    static async Task<IResult> SignIn(HttpRequest q, State s)
    {
        var form = await q.ReadFormAsync();
        string F(string k) => form[k].ToString();
        var url = F("url") is { Length: > 0 } u ? u : q.Query["url"].ToString();
        lock (s.Gate)
        {
            var m = s.MemberByUsername(F("username"));
            if (m == null || m.Password != F("password"))
                return SignInForm(url, F("username"), "The user name or password is not correct. Try again.");
            var device = Regex.Match(url, @"iosType=([^&]*)") is { Success: true } d ? d.Groups[1].Value : null;
            var sessions = s.SignIn(m, device);
            var callback = $"{Hsid}/callback?ticket={s.NewTicket(sessions)}";
            if (!m.ContactCheck) return Results.Redirect(callback);
            return Page("Check your contact details",
                $"<p>Is this still right?</p><p>Email: {E(m.Email)}<br>Mobile: {E(m.Mobile)}</p>" +
                $"<p><a href=\"{callback}\">Yes, continue</a></p><p><a href=\"{Hsid}/skipped?sessionId={sessions[0].Id}\">Skip for now</a></p>");
        }
    }

    /// <summary>The page the app reads: exactly one pair of single quotes around a one-line JSON array.</summary>
    static IResult Callback(State s, string ticket)
    {
        var sessions = s.Tickets.TryGetValue(ticket ?? "", out var ids) ? ids.Select(s.LiveSession).Where(x => x != null).ToList() : new List<Session>();
        var elements = sessions.Count > 0 ? new JArray(sessions.Select(x => Clean(s.LoginElement(x))))
            : JArray.FromObject(new[] { new { status = new { webSuccessFail = "S001", webFailException = "Your sign-in has expired. Start over." }, employers = Array.Empty<object>(), isSynevanBankEligible = "N" } });
        return Results.Content($"<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>Signed in</title></head><body><pre>'{elements.ToString(Formatting.None)}'</pre></body></html>",
            "text/html; charset=utf-8");
    }

    /// <summary>Removes from every text value what the app's unescaping would break: quotes, slashes, backslashes and HTML.</summary>
    static JContainer Clean(JContainer t)
    {
        foreach (var v in t.DescendantsAndSelf().OfType<JValue>().Where(v => v.Type == JTokenType.String))
            v.Value = new string(((string)v.Value).Where(ch => "'\"/\\<>&".IndexOf(ch) < 0 && !char.IsControl(ch)).ToArray());
        return t;
    }

    static IResult Skip(State s, string sessionId)
    {
        var session = s.LiveSession(sessionId);
        if (session == null) return Page("Session ended", $"<p>Your sign-in has ended.</p><p><a href=\"{Hsid}/restart\">Start over</a></p>", 401);
        var ticket = s.Tickets.FirstOrDefault(t => t.Value.Contains(session.Id)).Key ?? s.NewTicket(new[] { session });
        return Results.Redirect($"{Hsid}/callback?ticket={ticket}");
    }

    #endregion

    #region Account deletion (stand-in for the outside deletion service at AppConfig.DeleteAcountUrl)

    static IResult DeleteForm(string username, string error) => Page("Delete your account",
        "<p>Deleting your account removes your sign-in and everything the app keeps for you. It can't be undone.</p>" +
        (error == null ? "" : $"<p role=\"alert\"><strong>{E(error)}</strong></p>") +
        "<form method=\"post\" action=\"/dte/\">" +
        $"<p><label for=\"username\">User name</label> <input id=\"username\" name=\"username\" value=\"{E(username)}\"></p>" +
        "<p><label for=\"password\">Password</label> <input id=\"password\" name=\"password\" type=\"password\"></p>" +
        "<p><button type=\"submit\">Delete my account</button></p></form>");

    /// <summary>The right name and password delete the member: its sessions and biometric tokens end with it.</summary>
    static async Task<IResult> DeleteAccount(HttpRequest q, State s)
    {
        var form = await q.ReadFormAsync();
        lock (s.Gate)
        {
            var m = s.MemberByUsername(form["username"]);
            if (m == null || m.Password != form["password"]) return DeleteForm(form["username"], "The user name or password is not correct. Try again.");
            s.Data.Members.Remove(m);
            foreach (var session in s.Sessions.Values.Where(x => x.Member == m)) session.Ended = true;
            foreach (var token in s.Tokens.Values.Where(t => t.Member == m).ToList()) s.Tokens.Remove(token.Token);
            return Page("Account deleted", $"<p>The account {E(m.Username)} has been deleted.</p>");
        }
    }

    #endregion

    #region Profile, commuter, receipts

    static IResult Profile(State s, Session session, string note)
    {
        if (session == null) return Page("Profile", $"<p>Sign in to see your profile.</p><p><a href=\"{Hsid}/login?url=mobile\">Sign in</a></p>", 401);
        var m = session.Member;
        return Page("Profile",
            (note == null ? "" : $"<p role=\"status\"><strong>{E(note)}</strong></p>") +
            $"<p>Name: {E(m.FirstName)} {E(m.LastName)}<br>User name: {E(m.Username)}<br>Employers: {E(string.Join(", ", session.Jobs.Select(j => s.EmployerOf(j).Name)))}</p>" +
            $"<form method=\"post\" action=\"{Hsid}/profile\"><input type=\"hidden\" name=\"sso\" value=\"{E(session.Id)}\">" +
            $"<p><label for=\"email\">Email</label> <input id=\"email\" name=\"email\" value=\"{E(m.Email)}\"></p>" +
            $"<p><label for=\"mobile\">Mobile</label> <input id=\"mobile\" name=\"mobile\" value=\"{E(m.Mobile)}\"></p>" +
            "<p><button type=\"submit\">Save</button></p></form>");
    }

    static async Task<IResult> SaveProfile(HttpRequest q, State s)
    {
        var form = await q.ReadFormAsync();
        lock (s.Gate)
        {
            var session = s.LiveSession(form["sso"].ToString());
            if (session == null) return Profile(s, null, null);
            var email = form["email"].ToString().Trim();
            var mobile = new string(form["mobile"].ToString().Where(char.IsDigit).ToArray());
            if (!email.Contains('@') || mobile.Length is not (0 or 10)) return Profile(s, session, "Enter a valid email and a 10-digit mobile number.");
            (session.Member.Email, session.Member.Mobile) = (email, mobile);
            return Profile(s, session, "Your profile was saved.");
        }
    }

    static IResult Commuter(State s, Session session)
    {
        var job = session?.Jobs.FirstOrDefault(j => s.EmployerOf(j).CommuterBenefits);
        if (job == null) return Page("Commuter benefits", "<p>Commuter benefits are not available for this sign-in.</p>", 401);
        return Page("Commuter benefits", $"<p>{E(session.Member.FirstName)} {E(session.Member.LastName)}, {E(s.EmployerOf(job).Name)}</p>" +
            "<p>Transit election: $150.00 a month<br>Parking election: $0.00 a month</p><p>Changes take effect on the first day of next month.</p>");
    }

    static IResult ReceiptImage(State s, string id, string sessionId, string jobId)
    {
        var session = s.LiveSession(sessionId);
        if (session == null || session.Jobs.All(j => j.EmployeeId != jobId)) return Page("Session ended", "<p>Sign in again to see this receipt.</p>", 401);
        var r = session.Member.Receipts.FirstOrDefault(x => x.Id == id);
        if (r == null) return Page("Not found", "<p>The receipt was not found.</p>", 404);
        var bytes = Blobs.For(r.FileType == 1 ? ".pdf" : ".png", r.Data, $"Receipt {r.Id} {r.FileName}");
        return Results.File(bytes, Blobs.IsPdf(bytes) ? "application/pdf" : "image/png", r.FileName + (Blobs.IsPdf(bytes) ? ".pdf" : ".png"));
    }

    #endregion

    #region Encrypted addresses (document viewer, employer pages)

    /// <summary>Any other /portal/ page: names the page and, when a query value decrypts with the configured password, the member it is for.</summary>
    static IResult Encrypted(State s, HttpContext ctx, string rest)
    {
        var body = new StringBuilder($"<p>Page: {E(rest)}</p>");
        var values = Decrypted(s.Data.Settings.EncryptionPassword, ctx.Request);
        if (values == null)
            body.Append(string.IsNullOrEmpty(s.Data.Settings.EncryptionPassword) ? "" : "<p>This address could not be read.</p>");
        else
        {
            var session = s.LiveSession(values.GetValueOrDefault("sessionId"));
            var job = session?.Jobs.FirstOrDefault(j => j.EmployeeId == values.GetValueOrDefault("jobId"));
            body.Append(session == null ? "<p>Your session has ended. Sign in again.</p>"
                : $"<p>For: {E(session.Member.FirstName)} {E(session.Member.LastName)}" + (job == null ? "" : $" (employee {E(job.EmployeeId)}, {E(s.EmployerOf(job).Name)})") + "</p>");
            var claim = job?.Claims.FirstOrDefault(c => c.Charge == Ids.Decode(values.GetValueOrDefault("claimrequestId")));
            var doc = claim?.Docs.FirstOrDefault(d => d.ImageId == values.GetValueOrDefault("imageId")) ?? claim?.Docs.FirstOrDefault();
            if (doc != null)
            {
                var bytes = Blobs.For(doc.Ext, doc.Data, $"Claim {claim.Number} document {doc.ImageId}");
                body.Append($"<p>Claim {claim.Number}, document {E(doc.ImageId)}, received {Fmt.Day(doc.Received)}</p>");
                body.Append(Blobs.IsPdf(bytes) ? $"<p>PDF document, {bytes.Length} bytes</p>" : $"<p><img alt=\"Document {E(doc.ImageId)}\" src=\"data:image/png;base64,{Convert.ToBase64String(bytes)}\"></p>");
            }
        }
        return Page(rest.Split('/').Last(), body.ToString());
    }

    static Dictionary<string, string> Decrypted(string password, HttpRequest q)
    {
        if (string.IsNullOrEmpty(password)) return null;
        var raw = q.QueryString.HasValue ? q.QueryString.Value![1..] : "";
        var candidates = q.Query.SelectMany(kv => new[] { kv.Value.ToString(), kv.Key + "=" + kv.Value })
            .Append(Uri.UnescapeDataString(raw)).Append(raw).Select(v => v.Replace(' ', '+'));
        foreach (var text in candidates)
        {
            var plain = RnDecrypt(text, password) ?? (text.IndexOf('=') is > 0 and var i ? RnDecrypt(text[(i + 1)..], password) : null);
            if (plain != null) return QueryHelpers.ParseQuery(plain.StartsWith('?') ? plain : "?" + plain).ToDictionary(kv => kv.Key, kv => kv.Value.ToString());
        }
        return null;
    }

    /// <summary>RNCryptor v2/v3 with a password (the app's Security/RNCryptor format); null when it does not verify.</summary>
    public static string RnDecrypt(string base64, string password)
    {
        byte[] d;
        try { d = Convert.FromBase64String(base64.Trim()); }
        catch (FormatException) { return null; }
        // Only the password form of RNCryptor is read here: a message whose options byte is 0
        // (RNCryptor's key-based form, with no salts in its header) gives null, though the
        // RNCryptor library decrypts such messages when it is given the keys.
        if (d.Length < 34 + 16 + 32 || d[0] is not (2 or 3) || d[1] != 1) return null;
        byte[] Key(int at) => Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), d[at..(at + 8)], 10000, HashAlgorithmName.SHA1, 32);
        var mac = HMACSHA256.HashData(Key(10), d[..^32]);
        if (!CryptographicOperations.FixedTimeEquals(mac, d[^32..])) return null;
        using var aes = Aes.Create();
        aes.Key = Key(2);
        try { return Encoding.UTF8.GetString(aes.DecryptCbc(d[34..^32], d[18..34])); }
        catch (CryptographicException) { return null; }
    }

    #endregion

    static string E(string s) => WebUtility.HtmlEncode(s ?? "");
    static string Paragraphs(params string[] ps) => string.Concat(ps.Select(p => $"<p>{E(p)}</p>"));

    static IResult Page(string title, string body, int status = 200) => Results.Content(
        $"<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width\"><title>{E(title)}</title></head>" +
        $"<body><h1>{E(title)}</h1>\n{body}\n</body></html>", "text/html; charset=utf-8", Encoding.UTF8, status);
}

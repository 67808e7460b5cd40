// Stand-in for the EvroRa app's server: sign-in, biometric tokens, employer settings, accounts,
// transactions, banking, FSA eligibility, profile, registration, passwords and MFA.
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using static EvroRa.Server.Call;

namespace EvroRa.Server;

public static class Accounts
{
    /// <summary>The answer to a biometric sign-in with an unknown token: the app falls back to the web sign-in.</summary>
    public const string LoginErrorCode = "L001";

    public static void Register(Api a)
    {
        a.On("user/login", Login, open: true);
        a.On("user/logout", c => { c.Session.Ended = true; return Ok(new { payload = new { WebSuccessFail = "A000", LoggedOutSuccessfully = true } }); });
        a.On("user/login/save", c => { c.S.LoginLog.Add($"{DateTime.Now:O} {c.Member.Username} {c.Str("DeviceType")} {c.Str("DeviceToken")}"); return Ok(); });
        a.On("user/touchid/delete", TouchDelete);
        a.On("user/touchid/refresh", TouchRefresh, open: true);
        a.On("user/card/validate", CardValidate);
        a.On("employer/settings", Settings);
        a.On("ssolinks/wiredcommute", c => Ok(new { ssoLink = c.Employer.CommuterBenefits ? $"{c.BaseUrl}/portal/commuter?sso={c.Session.Id}" : null }));
        a.On("overview/list", c => Ok(new { accounts = c.Job.Accounts.Select(Overview) }));
        a.On("accounts/details", AccountDetails);
        a.On("detailhistory", History);
        a.On("directdeposit", c => Ok(new { directDepositInformation = DirectDeposit(c.Job) }));
        a.On("directdeposit/save", SaveDirectDeposit);
        a.On("directdeposit/delete", DeleteDirectDeposit);
        a.On("pba", c => Ok(PbaDto(c.Job.Pba)));
        a.On("pba/activate", ActivatePba);
        a.On("pba/deactivate", c => { c.Job.Pba = null; return Ok(PbaDto(null)); });
        a.On("fsaeligibility", c => Ok(FindItems(c, exact: true).Select(Item).FirstOrDefault() ?? new { SuccessStatus = false }));
        a.On("fsaeligibility/items/code", c => Ok(new { items = FindItems(c, exact: false).Select(Item) }));
        a.On("fsaeligibility/items/name", c => Ok(new { items = FindItems(c, exact: false).Select(Item) }));
        a.On("employee/profile", c => Ok(new { Email = c.Member.Email, EmailAddress = c.Member.Email, MobileNumber = c.Member.Mobile }));
        a.On("employee/profile/update", UpdateProfile);
        a.On("user/register", RegisterUser, open: true);
        a.On("user/create", CreateUser, open: true);
        a.On("user/forgotpassword/verify", ForgotVerify, open: true);
        a.On("user/forgotpassword", ForgotSend, open: true);
        a.On("user/password/prefill", c => Ok(new
        {
            PasswordQuestions = c.S.Data.Settings.SecurityQuestions,
            PasswordRules = c.S.Data.Settings.PasswordRules,
            PasswordAnswer = "",
            PasswordQuestionId = c.Member.QuestionId,
        }));
        a.On("user/password/change", ChangePassword);
        a.On("user/mfa/code", c => { c.S.MfaSent.Add(c.Session.Id); Console.WriteLine($"[server] MFA code for {c.Member.Username}: {c.S.Data.Settings.MfaCode}"); return Ok(); });
        a.On("user/mfa/validate", c => c.S.MfaSent.Contains(c.Session.Id) && c.Str("code")?.Trim() == c.S.Data.Settings.MfaCode
            ? Ok() : Fail("R002", "The code is not correct or has expired."));
    }

    #region Sign-in and tokens

    /// <summary>Biometric sign-in by optionalToken (or user name and password): a login element plus the status keys.</summary>
    static object Login(Call c)
    {
        var token = c.Str("optionalToken");
        List<Session> sessions;
        if (!string.IsNullOrEmpty(token))
        {
            if (!c.S.Tokens.TryGetValue(token, out var t))
                return Fail(LoginErrorCode, "Biometric sign-in is not set up for this device.", new { status = new { webSuccessFail = LoginErrorCode } });
            var device = c.Str("device");
            if (!string.IsNullOrEmpty(device) && !string.IsNullOrEmpty(t.Device) && !device.Equals(t.Device, StringComparison.OrdinalIgnoreCase))
                return Fail("H002", "Biometric sign-in is no longer valid on this device.", new { status = new { webSuccessFail = "H002" } });
            sessions = c.S.SignIn(t.Member, t.Device, t.Member.Jobs.Where(j => t.JobIds.Contains(j.EmployeeId)).ToList());
            c.S.Tokens.Remove(sessions[0].TouchToken);
            sessions[0].TouchToken = token;
        }
        else
        {
            var m = c.S.MemberByUsername(c.Str("username"));
            if (m == null || m.Password != c.Str("password"))
                return Fail("R001", "The user name or password is not correct.", new { status = new { webSuccessFail = "R001" } });
            sessions = c.S.SignIn(m, c.Str("device"));
        }
        var element = c.S.LoginElement(sessions[0]);
        var answer = Ok();
        foreach (var p in answer.Properties()) element[p.Name] = p.Value;
        return element;
    }

    static object TouchDelete(Call c)
    {
        var mine = c.S.Tokens.Values.Where(t => t.Member == c.Member).ToList();
        var token = c.Str("TouchIdToken");
        var gone = c.Bool("DeleteAllTokens") ? mine : mine.Where(t => t.Token == token).ToList();
        foreach (var t in gone) c.S.Tokens.Remove(t.Token);
        return Ok(new { DeleteSuccessful = gone.Count > 0 });
    }

    /// <summary>TouchID{touchIdToken, tokenToDeEnroll, shouldDeEnroll}: rotates the token (or removes it).</summary>
    static object TouchRefresh(Call c)
    {
        if (c.Bool("shouldDeEnroll") && c.Str("tokenToDeEnroll") is { } old) c.S.Tokens.Remove(old);
        if (!c.S.Tokens.TryGetValue(c.Str("touchIdToken") ?? "", out var t)) return Fail(LoginErrorCode, "Unknown biometric token.");
        c.S.Tokens.Remove(t.Token);
        t.Token = State.Random("T");
        t.Device = c.Str("deviceType") ?? t.Device;
        c.S.Tokens[t.Token] = t;
        return Ok(new { touchIdToken = t.Token });
    }

    static object CardValidate(Call c)
    {
        var typed = new string((c.Str("CardNumber") ?? "").Where(char.IsDigit).ToArray());
        var expected = new string((c.Job.CardNumber ?? "").Where(char.IsDigit).ToArray());
        var valid = expected.Length == 0 ? !c.Employer.RequireCardValidation || typed.Length == 16 : typed == expected;
        return Ok(new { IsCardValid = valid, Status = valid });
    }

    static object Settings(Call c)
    {
        var e = c.Employer;
        var o = JObject.FromObject(e.Flags);
        o["EmployerExperience"] = e.Experience;
        o["MarketingCampaigns"] = JArray.FromObject(e.Campaigns);
        return Ok(o);
    }

    #endregion

    #region Accounts and transactions

    static object Overview(Account a) => new
    {
        Id = a.Id,
        AccountName = a.Name,
        AccountDescription = a.Description,
        AccountTypeId = a.TypeId,
        AccountType = a.Type,
        AccountStatus = a.Status,
        AccountMessages = a.Messages,
        PlanYear = string.IsNullOrEmpty(a.PlanYear) ? DateTime.Today.Year.ToString() : a.PlanYear,
        AccountBalance = a.Balance,
        AvailabletoSpend = a.Balance,
        totalBalance = a.Balance,
        CashBalance = a.Balance,
        InvestmentBalance = a.Investment,
        InvestmentStatus = a.Investment.HasValue ? 1 : -1,
        TotalAccountValue = a.Balance + (a.Investment ?? 0),
        TotalYTDContributions = a.Ytd,
        AdvanceAvailableBalance = a.Advance,
        AmountOwed = a.Owed,
        RolloverBalance = 0m,
        HasLinkedAccount = a.Linked != null,
        LinkedAccountId = a.Linked?.Id ?? "",
        LinkedAccountName = a.Linked?.Name ?? "",
        OfferingName = a.Kind,
        AccountStage = a.Stage,
        GracePeriod = false,
    };

    static object AccountDetails(Call c)
    {
        var a = c.Job.Accounts.FirstOrDefault(x => x.Id == c.Str("accountId")) ?? throw Error("R001", "Unknown account.");
        var running = a.Balance;
        var rows = a.Transactions.OrderByDescending(t => t.Date).Select(t =>
        {
            var row = new { EntryName = t.Description, EntryDate = Fmt.Day(t.Date), EntryBalance = Fmt.Money(running), ClaimId = t.Claim.HasValue ? Ids.Encode(t.Claim.Value) : null };
            running -= t.Amount;
            return row;
        }).ToList();
        return Ok(new { AccountsDetails = rows });
    }

    /// <summary>detailhistory: one account (a linked one too) or all, AdvancedFilter, 1-based pages; no hits ⇒ resultStatus "N".</summary>
    static object History(Call c)
    {
        var id = c.Str("SavingsAccountId");
        var q = (string.IsNullOrEmpty(id) ? c.Job.Accounts : c.Job.Accounts.Concat(c.Job.Accounts.Select(a => a.Linked).Where(l => l != null)).Where(a => a.Id == id)).SelectMany(a => a.Transactions);
        var f = c.Obj("AdvancedFilter");
        var sort = Str(f, "SortOrder")?.ToUpperInvariant();
        var type = Str(f, "TransactionType")?.ToUpperInvariant();
        var status = Str(f, "TransactionStatus")?.ToUpperInvariant();
        var search = Str(f, "SearchPhrase");
        if (Fmt.ParseDate(Str(f, "StartDate")) is { } from) q = q.Where(t => t.Date >= from);
        if (Fmt.ParseDate(Str(f, "EndDate")) is { } to) q = q.Where(t => t.Date <= to);
        q = type switch
        {
            "ALL CREDITS" or "DEPOSITS/FUNDING" => q.Where(t => t.Amount > 0),
            "ALL DEBITS" => q.Where(t => t.Amount < 0),
            "CLAIMS/WITHDRAWL" => q.Where(t => t.Amount < 0 && t.Claim.HasValue || t.Type.Contains("Withdraw", StringComparison.OrdinalIgnoreCase)),
            _ => q,
        };
        if (status is "SETTLED" or "PENDING") q = q.Where(t => t.Status.Equals(status, StringComparison.OrdinalIgnoreCase));
        if (!string.IsNullOrWhiteSpace(search))
            q = q.Where(t => t.Description.Contains(search.Trim(), StringComparison.OrdinalIgnoreCase) || Fmt.Money(t.Amount).Contains(search.Trim()));
        q = sort switch
        {
            "TRANSACTION STATUS" => q.OrderBy(t => t.Status).ThenByDescending(t => t.Date),
            "TRANSACTION TYPE" => q.OrderBy(t => t.Type).ThenByDescending(t => t.Date),
            _ => q.OrderByDescending(t => t.Date),
        };
        return Page(c, q.ToList(), "accountDetailHistory", t => new
        {
            claimId = t.Claim.HasValue ? Ids.Encode(t.Claim.Value) : null,
            activityDescription = t.Description,
            transactionDate = Fmt.Day(t.Date),
            amount = Fmt.Money(t.Amount),
            transactionType = t.Type,
            settlementStatus = t.Status,
        });
    }

    /// <summary>One 1-based page: totalCount, totalPages, page, pageSize and the items under <paramref name="key"/>.</summary>
    public static JObject Page<T>(Call c, List<T> all, string key, Func<T, object> shape)
    {
        var size = c.Int("PageSize", 25) is > 0 and var s ? s : 25;
        var page = Math.Max(1, c.Int("Page", 1));
        var o = Ok(new { totalCount = all.Count, totalPages = Math.Max(1, (all.Count + size - 1) / size), page, pageSize = size }, all.Count == 0 ? "N" : null);
        o[key] = JArray.FromObject(all.Skip((page - 1) * size).Take(size).Select(shape));
        return o;
    }

    #endregion

    #region Banking

    static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? ""));
    static string Unb64(string s) { try { return Encoding.UTF8.GetString(Convert.FromBase64String(s ?? "")); } catch (FormatException) { return s; } }

    static object DirectDeposit(Job j) => new
    {
        ReimbursementMethod = j.Bank?.Method ?? "Defaulted to Check",
        BankAccountInformation = j.Bank?.BankName == null ? null : new
        {
            BankName = B64(j.Bank.BankName),
            AccountType = B64(j.Bank.AccountType),
            RoutingNumber = B64(j.Bank.Routing),
            AccountNumber = B64(Fmt.Mask(j.Bank.Number)),
            BankAccountInformationStatus = B64(j.Bank.Status),
            PendingDelete = j.Bank.PendingDelete,
        },
    };

    static object SaveDirectDeposit(Call c)
    {
        var info = Get(c.Obj("DirectDepositInformation"), "BankAccountInformation") as JObject ?? throw Error("R002", "Bank account information is required.");
        var routing = Unb64(Str(info, "RoutingNumber"))?.Trim();
        var number = Unb64(Str(info, "AccountNumber"))?.Trim();
        if (routing?.Length != 9 || !routing.All(char.IsDigit)) return Fail("R002", "The routing number must have 9 digits.", new { SavedSuccessfully = false });
        if (string.IsNullOrEmpty(number) || !number.All(char.IsDigit)) return Fail("R002", "The account number must be digits.", new { SavedSuccessfully = false });
        c.Job.Bank = new Bank
        {
            Method = "Direct Deposit",
            BankName = Unb64(Str(info, "BankName")),
            AccountType = Unb64(Str(info, "AccountType")),
            Routing = routing,
            Number = number,
            Status = "Pending Verification",
        };
        return Ok(new { SavedSuccessfully = true });
    }

    static object DeleteDirectDeposit(Call c)
    {
        if (c.Job.Bank?.BankName == null) return Fail("R001", "There is no bank account on file.", new { DeleteSuccessful = false });
        c.Job.Bank.PendingDelete = true;
        c.Job.Bank.Method = "Defaulted to Check";
        return Ok(new { DeleteSuccessful = true });
    }

    static object PbaDto(Pba p) => new
    {
        PbaBankName = p?.BankName ?? "",
        PbaAccountType = p?.AccountType ?? "",
        PbaAccountNumber = Fmt.Mask(p?.Number),
        PbaRoutingNumber = p?.Routing ?? "",
        PbaAccountStatus = p?.Status ?? "Inactive",
        DdBankName = "",
        DdAccountType = "",
        DdAccountNumber = "",
        DdRoutingNumber = "",
        RibMethod = p?.RibMethod ?? "",
        AccountPurpose = p?.Purpose ?? "",
    };

    static object ActivatePba(Call c)
    {
        var d = c.Obj("pbaData") ?? throw Error("R002", "Bank details are required.");
        string Pick(string pba, string dd) => string.IsNullOrEmpty(Str(d, pba)) ? Str(d, dd) : Str(d, pba);
        var routing = Pick("PbaRoutingNumber", "DdRoutingNumber");
        if (routing?.Length != 9) throw Error("R002", "The routing number must have 9 digits.");
        c.Job.Pba = new Pba
        {
            BankName = Pick("PbaBankName", "DdBankName"),
            AccountType = Pick("PbaAccountType", "DdAccountType"),
            Number = Pick("PbaAccountNumber", "DdAccountNumber"),
            Routing = routing,
            Status = "Active",
            RibMethod = Str(d, "RibMethod"),
            Purpose = Str(d, "AccountPurpose"),
        };
        return Ok(PbaDto(c.Job.Pba));
    }

    #endregion

    #region FSA eligibility, profile

    static IEnumerable<FsaItem> FindItems(Call c, bool exact)
    {
        var code = c.Str("ItemCode")?.Trim();
        var name = c.Str("ProductName")?.Trim();
        return c.S.Data.FsaItems.Where(i => !string.IsNullOrEmpty(code)
            ? exact ? i.Upc == code || i.Gtin == code : i.Upc.Contains(code) || i.Gtin.Contains(code)
            : !string.IsNullOrEmpty(name) && i.Product.Contains(name, StringComparison.OrdinalIgnoreCase));
    }

    static object Item(FsaItem i) => new
    {
        SuccessStatus = i.Eligible,
        UPC = i.Upc,
        GTIN = i.Gtin,
        Product = i.Product,
        Category = i.Category,
        SubCategory = i.SubCategory,
        Manufacturer = i.Manufacturer,
    };

    static object UpdateProfile(Call c)
    {
        if (c.Employer.Flags.DisableProfileUpdates) return Fail("E001", "Your employer does not allow profile changes in the app.", new { UpdatedSuccessfully = false });
        var p = c.Obj("PersonalInformation") ?? throw Error("R002", "Personal information is required.");
        var email = WebUtility.HtmlDecode(Str(p, "EmailAddress") ?? Str(p, "Email"))?.Trim();
        var mobile = new string((Str(p, "MobileNumber") ?? "").Where(char.IsDigit).ToArray());
        if (string.IsNullOrEmpty(email) || !email.Contains('@')) return Fail("R002", "Enter a valid email address.", new { UpdatedSuccessfully = false });
        if (mobile.Length is not (0 or 10)) return Fail("R002", "Enter a 10-digit mobile number.", new { UpdatedSuccessfully = false });
        c.Member.Email = email;
        c.Member.Mobile = mobile;
        return Ok(new { UpdatedSuccessfully = true });
    }

    #endregion

    #region Registration, passwords

    static object RegisterUser(Call c)
    {
        var dob = Fmt.ParseDate(WebUtility.HtmlDecode(c.Str("DateOfBirth")));
        var last4 = WebUtility.HtmlDecode(c.Str("LastFourOfSsn"))?.Trim();
        var reg = c.S.Data.Registrations.FirstOrDefault(r => r.DateOfBirth == dob && r.Last4 == last4);
        object Auth(string status, string error, string session = null) => Ok(new
        {
            UserAuthenticationResponse = new
            {
                NewUserRegStatus = status,
                NewUserRegErrorMessage = error,
                Email = reg?.Email,
                DrarorexEmployeeId = session == null ? null : "E4" + reg.Last4,
                PasswordHints = c.S.Data.Settings.SecurityQuestions,
                MaxPasswordLength = "32",
                PasswordPolicyId = "1",
                PasswordRules = c.S.Data.Settings.PasswordRules,
                SessionId = session,
            },
        });
        if (reg == null)
        {
            var known = c.S.Data.Members.Any(m => m.DateOfBirth == dob && m.Ssn?.EndsWith(last4 ?? "-") == true);
            return Auth("E", known ? "You already have a user name. Sign in, or recover it from the sign-in page." : "We could not find you with these details.");
        }
        var session = State.Random("R");
        c.S.PendingRegistrations[session] = reg;
        return Auth("S", null, session);
    }

    static object CreateUser(Call c)
    {
        string F(string k) => WebUtility.HtmlDecode(c.Str(k))?.Trim();
        object Answer(string status, string error) => Ok(new { UserCredentialsResponse = new { NewUserRegStatus = status, NewUserRegErrorMessage = error } });
        var (session, reg) = c.S.PendingRegistrations.FirstOrDefault(p => p.Key == c.Str("sessionId") || p.Value.Email.Equals(F("Email"), StringComparison.OrdinalIgnoreCase));
        if (reg == null) return Answer("E", "Start the registration again.");
        if (string.IsNullOrEmpty(F("Username")) || c.S.MemberByUsername(F("Username")) != null) return Answer("E", "This user name is taken.");
        if (PasswordProblems(F("Password")).FirstOrDefault() is { } problem) return Answer("E", problem);
        var id = c.S.NewId("M-");
        var self = new Person { Id = c.S.NewId("D-"), FirstName = reg.FirstName, LastName = reg.LastName, Relationship = "Self", DateOfBirth = reg.DateOfBirth, Ssn = "00000" + reg.Last4 };
        c.S.Data.Members.Add(new Member
        {
            Id = id, Username = F("Username"), Password = F("Password"), FirstName = reg.FirstName, LastName = reg.LastName,
            Email = F("Email"), Mobile = F("MobileNumber"), DateOfBirth = reg.DateOfBirth, Ssn = self.Ssn, Dependents = { self },
            Jobs = { new Job { EmployeeId = "E4" + reg.Last4, EmployerId = reg.EmployerId } },
        });
        c.S.Data.Registrations.Remove(reg);
        c.S.PendingRegistrations.Remove(session);
        return Answer("S", null);
    }

    static IEnumerable<string> PasswordProblems(string p)
    {
        if (string.IsNullOrEmpty(p) || p.Length < 8) yield return "Use at least 8 characters.";
        if (p == null || !p.Any(char.IsLetter) || !p.Any(char.IsDigit)) yield return "Use letters and numbers.";
    }

    static object ForgotVerify(Call c)
    {
        var m = c.S.MemberByUsername(c.Str("username"));
        var ssn = c.Str("ssn")?.Replace("-", "").Trim();
        if (m == null || Fmt.ParseDate(c.Str("date")) != m.DateOfBirth || string.IsNullOrEmpty(ssn) || m.Ssn?.EndsWith(ssn) != true)
            return Fail("R001", "We could not find you with these details.");
        var session = State.Random("F");
        c.S.Resets[session] = m;
        return Ok(new
        {
            PasswordQuestion = c.S.Data.Settings.SecurityQuestions.FirstOrDefault(q => q.Id == m.QuestionId)?.Name,
            EmployeeId = m.Jobs.FirstOrDefault()?.EmployeeId,
            SessionId = session,
            DeliveryMethods = new[] { new { Type = "Email", Value = Fmt.Mask(m.Email, 12) } },
        });
    }

    static object ForgotSend(Call c)
    {
        if (!c.S.Resets.TryGetValue(c.Str("sessionId") ?? "", out var m)) return Fail("S001", "Start again from the sign-in page.");
        if (!string.Equals(c.Str("password_answer")?.Trim(), m.Answer, StringComparison.OrdinalIgnoreCase)) return Fail("R002", "The answer is not correct.");
        c.S.Resets.Remove(c.Str("sessionId"));
        Console.WriteLine($"[server] password reset link sent to {m.Email}");
        return Ok(new { SessionId = (string)null, EmployeeId = m.Jobs.FirstOrDefault()?.EmployeeId });
    }

    static object ChangePassword(Call c)
    {
        object Answer(string status, string message, IEnumerable<string> problems) => new { PasswordChangeStatus = status, PasswordChangeMessage = message, PasswordValidations = problems };
        if (c.Str("current_password") != c.Member.Password) return Fail("R002", "The current password is not correct.", Answer("E", "The current password is not correct.", Array.Empty<string>()));
        var problems = PasswordProblems(c.Str("new_password")).ToList();
        if (problems.Count > 0) return Fail("R002", problems[0], Answer("E", problems[0], problems));
        c.Member.Password = c.Str("new_password");
        if (!string.IsNullOrEmpty(c.Str("password_answer"))) c.Member.Answer = c.Str("password_answer");
        if (!string.IsNullOrEmpty(c.Str("password_question_id"))) c.Member.QuestionId = c.Str("password_question_id");
        return Ok(Answer("S", "Your password was changed.", problems));
    }

    #endregion
}

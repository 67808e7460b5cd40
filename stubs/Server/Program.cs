// Stand-in for the EvroRa app's server: the host, the start entry and the JSON API dispatch.
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvroRa.Server;

/// <summary>Starts the stand-in server in-process (tests, the phone) or from <see cref="Program"/>.</summary>
public static class ServerHost
{
    public const string DefaultUrl = "http://127.0.0.1:5080";

    /// <summary>
    /// Starts the server on a loopback address ("http://127.0.0.1:0" picks a free port; read the
    /// real one from <c>app.Urls</c>) with fresh state from <paramref name="dataFile"/> (default:
    /// seed.json beside the assembly). Stop it with <c>StopAsync</c>.
    /// </summary>
    public static WebApplication Start(string url = DefaultUrl, string dataFile = null, string encryptionPassword = null)
    {
        var uri = new Uri(url);
        if (uri.Host != "127.0.0.1" && uri.Host != "localhost")
            throw new ArgumentException("The stand-in server binds only to 127.0.0.1.", nameof(url));
        var state = State.Load(dataFile ?? DefaultDataFile());
        var password = encryptionPassword ?? Environment.GetEnvironmentVariable("EVRORA_ENCRYPTION_PASSWORD");
        if (password != null) state.Data.Settings.EncryptionPassword = password;

        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseUrls($"http://127.0.0.1:{uri.Port}");
        builder.Logging.ClearProviders();
        builder.Services.AddSingleton(state);
        var app = builder.Build();

        var api = new Api();
        Accounts.Register(api);
        Claims.Register(api);
        Cards.Register(api);
        Receipts.Register(api);
        app.MapMethods("/api/{**path}", new[] { "POST", "DELETE", "PUT" }, ctx => api.Handle(ctx, state));
        WebPages.Map(app, state);
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    public static string DefaultDataFile()
    {
        var beside = Path.Combine(Path.GetDirectoryName(typeof(ServerHost).Assembly.Location) ?? "", "seed.json");
        return File.Exists(beside) ? beside : Path.Combine(AppContext.BaseDirectory, "seed.json");
    }
}

public static class Program
{
    /// <summary>dotnet run --project stubs/Server -- [--urls URL] [--data FILE] [--password TEXT]</summary>
    public static void Main(string[] args)
    {
        string Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
        var url = (Arg("--urls") ?? Environment.GetEnvironmentVariable("EVRORA_SERVER_URL") ?? ServerHost.DefaultUrl).Split(';')[0];
        var app = ServerHost.Start(url, Arg("--data"), Arg("--password"));
        Console.WriteLine($"EvroRa stand-in server listening on {string.Join(" ", app.Urls)} (API under /api/, pages under /portal/). Ctrl+C stops it.");
        app.WaitForShutdown();
    }
}

public delegate object Handler(Call c);

/// <summary>A failure answered as <c>{webSuccessFail: Code, webFailException: Message}</c>.</summary>
public sealed class ApiError(string code, string message) : Exception(message)
{
    public string Code { get; } = code;
}

/// <summary>The operations under /api/, by path; each checks the session unless it is open.</summary>
public sealed class Api
{
    readonly Dictionary<string, (bool open, Handler handler)> _ops = new(StringComparer.OrdinalIgnoreCase);

    public void On(string path, Handler handler, bool open = false) => _ops[path] = (open, handler);

    public async Task Handle(HttpContext ctx, State state)
    {
        var path = (ctx.Request.RouteValues["path"] as string ?? "").Trim('/');
        object result;
        var status = 200;
        JObject body = null;
        try { body = await ReadBody(ctx.Request); }
        catch (Exception) { }
        if (body == null) result = Call.Fail("R002", "The request body is not valid JSON.");
        else if (!_ops.TryGetValue(path, out var op)) { status = 404; result = Call.Fail("R001", $"Unknown operation {path}."); }
        else
        {
            lock (state.Gate)
            {
                var c = new Call(state, body, ctx);
                try { result = op.open || c.Authenticate() ? op.handler(c) : Call.Fail("S001", "Your session has ended. Please sign in again."); }
                catch (ApiError e) { result = Call.Fail(e.Code, e.Message); }
                catch (Exception e) { status = 500; result = Call.Fail("R002", e.Message); }
            }
        }
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/json; charset=utf-8";
        await ctx.Response.WriteAsync(JsonConvert.SerializeObject(result));
    }

    /// <summary>A JSON object body (dates left as text), or form fields with the first file as base64 "bytes".</summary>
    static async Task<JObject> ReadBody(HttpRequest q)
    {
        if (q.HasFormContentType)
        {
            var form = await q.ReadFormAsync();
            var o = new JObject();
            foreach (var kv in form) o[kv.Key] = kv.Value.ToString();
            if (form.Files.FirstOrDefault() is { } file)
            {
                using var ms = new MemoryStream();
                await file.CopyToAsync(ms);
                o["bytes"] = Convert.ToBase64String(ms.ToArray());
                o["fileName"] ??= file.FileName;
            }
            return o;
        }
        using var reader = new StreamReader(q.Body);
        var text = await reader.ReadToEndAsync();
        if (string.IsNullOrWhiteSpace(text)) return new JObject();
        using var json = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None };
        var token = JToken.ReadFrom(json);
        return token as JObject ?? new JObject { ["value"] = token };
    }
}

/// <summary>One API call: the body, the checked session, its member and job, and the answer helpers.</summary>
public sealed class Call(State state, JObject body, HttpContext http)
{
    public State S { get; } = state;
    public JObject Body { get; } = body;
    public Session Session { get; private set; }
    public Member Member => Session?.Member;
    public Job Job { get; private set; }
    public Employer Employer => S.EmployerOf(Job);
    public string BaseUrl => $"{http.Request.Scheme}://{http.Request.Host}";

    /// <summary>sessionId must be live and jobId (employeeId for AddNewPayeeCommand) one of its jobs.</summary>
    public bool Authenticate()
    {
        Session = S.LiveSession(Str("sessionId"));
        var jobId = Str("jobId") ?? Str("employeeId");
        Job = Session?.Jobs.FirstOrDefault(j => j.EmployeeId == jobId);
        return Job != null;
    }

    public static JToken Get(JObject o, string key) => o?.GetValue(key, StringComparison.OrdinalIgnoreCase);
    public JToken Get(string key) => Get(Body, key);
    public JObject Obj(string key) => Get(key) as JObject;

    public static string Str(JObject o, string key) => Get(o, key) switch
    {
        null => null,
        JValue { Value: null } => null,
        JValue v => Convert.ToString(v.Value, CultureInfo.InvariantCulture),
        var t => t.ToString(Formatting.None),
    };
    public string Str(string key) => Str(Body, key);

    public static int Int(JObject o, string key, int fallback = 0) => int.TryParse(Str(o, key), out var v) ? v : fallback;
    public int Int(string key, int fallback = 0) => Int(Body, key, fallback);

    public static bool Bool(JObject o, string key) => Str(o, key)?.ToLowerInvariant() is "true" or "y" or "yes" or "1";
    public bool Bool(string key) => Bool(Body, key);

    /// <summary>The body with the status keys, "webSuccessFail" in camel case as the app reads it.</summary>
    public static JObject Ok(object body = null, string resultStatus = null)
    {
        var o = body == null ? new JObject() : JObject.FromObject(body);
        o["webSuccessFail"] = "A000";
        o["webFailException"] = null;
        o["resultStatus"] = resultStatus;
        o["resultErrorMessage"] = null;
        return o;
    }

    public static JObject Fail(string code, string message, object body = null)
    {
        var o = body == null ? new JObject() : JObject.FromObject(body);
        o["webSuccessFail"] = code;
        o["webFailException"] = message;
        o["resultStatus"] = "E";
        o["resultErrorMessage"] = message;
        return o;
    }

    public static ApiError Error(string code, string message) => new(code, message);
}

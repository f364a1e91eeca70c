// Stand-in for the app's backend (the real server cannot be had): an ASP.NET Core minimal API over
// an in-memory Store, serving every endpoint the app's APIModel calls under /api/v2/, plus the
// uploaded files, catalogue images, checkout page and terms/privacy pages it links to.
//   dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
// In-process (tests): var app = ServerApp.Build(new[]{"--urls","http://127.0.0.1:0"}, store); await app.StartAsync();
//
// Envelope: {status, message, data} (+ top-level pagination on paged lists). Success is status 1.
// APIModel only looks at the body status on POST (JSON: 0 or 401 fail; multipart: 0 fails) and
// only sees a body when HTTP is 2xx, while GET/DELETE hand any 2xx body to the success callback.
// So: a failed POST answers HTTP 200 with status 0 and a message the app shows; a failed GET or
// DELETE answers HTTP 4xx (the engine then reports an error instead of the caller reading data
// that is not there); a missing/invalid token answers status 401 with HTTP 200 on JSON POSTs
// (APIModel's OnError gets the message) and HTTP 401 elsewhere (body 401 would count as success).
using System.Globalization;
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace WOK.Server;

public class Program
{
    public static Task Main(string[] args) => ServerApp.Build(args).RunAsync();
}

public static class ServerApp
{
    /// <summary>Builds the server (not started). Pass a Store to share it with a test, or read it back with StoreOf.</summary>
    public static WebApplication Build(string[] args, Store store = null)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args ?? Array.Empty<string>(), ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.ClearProviders();
        builder.Logging.AddSimpleConsole(o => o.SingleLine = true).SetMinimumLevel(LogLevel.Warning)
            .AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
        builder.Services.AddSingleton(store ??= new Store());
        var app = builder.Build();
        Api.Map(app, store);
        Pages.Map(app, store);
        return app;
    }

    public static Store StoreOf(WebApplication app) => app.Services.GetRequiredService<Store>();
}

/// <summary>One request: its parsed body (JSON or form), the signed-in user, and the envelope helpers.</summary>
public sealed class Ctx
{
    public static readonly JsonSerializerOptions Json = new() { PropertyNamingPolicy = null, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    public readonly HttpContext Http;
    public readonly Store S;
    public JsonObject Body = new();
    public readonly Dictionary<string, string> Fields = new();
    public readonly Dictionary<string, (byte[] Data, string Name)> Files = new();
    public bool IsForm, BadBody;
    public User User;
    public string Token;

    public Ctx(HttpContext http, Store s) { Http = http; S = s; }

    public async Task ReadAsync()
    {
        var req = Http.Request;
        try
        {
            if (req.HasFormContentType)
            {
                IsForm = true;
                var form = await req.ReadFormAsync();
                foreach (var kv in form) Fields[kv.Key] = kv.Value.ToString();
                foreach (var f in form.Files)
                {
                    using var ms = new MemoryStream();
                    await f.CopyToAsync(ms);
                    Files[f.Name] = (ms.ToArray(), f.FileName);
                }
            }
            else if (!HttpMethods.IsGet(req.Method))
            {
                var text = await new StreamReader(req.Body).ReadToEndAsync();
                if (!string.IsNullOrWhiteSpace(text)) Body = JsonNode.Parse(text) as JsonObject ?? throw new JsonException();
            }
        }
        catch (Exception e) when (e is JsonException or InvalidDataException or IOException) { BadBody = true; }
    }

    public bool Authenticate()
    {
        var h = Http.Request.Headers.Authorization.ToString();
        Token = h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? h[7..].Trim() : null;
        User = S.UserForToken(Token);
        return User != null;
    }

    public string Base => $"{Http.Request.Scheme}://{Http.Request.Host}";
    public string Abs(string path) => string.IsNullOrEmpty(path) || !path.StartsWith('/') ? path : Base + path;
    public string Route(string key) => Http.GetRouteValue(key)?.ToString();
    public string Query(string key) => Http.Request.Query[key].FirstOrDefault();

    public string Str(string key)
    {
        if (IsForm) return Fields.TryGetValue(key, out var v) ? v : null;
        if (!Body.ContainsKey(key)) return Query(key); // GET requests carry their parameters in the query
        return Body[key] switch { null => null, JsonValue v when v.TryGetValue<string>(out var s) => s, JsonNode n => n.ToJsonString() };
    }
    public string Trim(string key) => Str(key)?.Trim();
    public long Long(string key, long def = 0)
    {
        var s = Str(key);
        return long.TryParse(s, out var v) ? v : double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? (long)d : def;
    }
    public int Int(string key, int def = 0) => (int)Math.Clamp(Long(key, def), int.MinValue, int.MaxValue);
    public bool Bool(string key) => Str(key)?.ToLowerInvariant() is "true" or "1";
    public List<string> List(string key) =>
        Body[key] is JsonArray a ? a.Select(x => x is JsonValue v && v.TryGetValue<string>(out var s) ? s : x?.ToJsonString()).Where(x => x != null).ToList() : new();

    /// <summary>POST bodies are status-checked by APIModel; GET/DELETE are not (see the header comment).</summary>
    bool BodyStatusRead => HttpMethods.IsPost(Http.Request.Method);

    public IResult Ok(string message, object data = null, object pagination = null)
    {
        var env = new Dictionary<string, object> { ["status"] = 1, ["message"] = message, ["data"] = data ?? new { } };
        if (pagination != null) env["pagination"] = pagination;
        return Results.Json(env, Json);
    }

    public IResult Fail(string message, int http = 400, object data = null) =>
        Results.Json(new { status = 0, message, data = data ?? new { } }, Json, statusCode: BodyStatusRead ? 200 : http);

    public IResult Unauthorized() =>
        Results.Json(new { status = 401, message = "Your session has expired or is not valid. Please log in again.", data = new { } }, Json,
            statusCode: BodyStatusRead && !IsForm ? 200 : 401);

    public static object Page(int total, int page, int limit) =>
        new { total, page, limit, totalPages = Math.Max(1, (total + limit - 1) / limit) };
}

/// <summary>Pages and files outside /api/v2: uploads, catalogue images, checkout, legal pages, deep links.</summary>
public static class Pages
{
    static IResult Html(string title, string body, int status = 200) => Results.Content(
        $"<!doctype html><html><head><meta charset=\"utf-8\"><title>{WebUtility.HtmlEncode(title)}</title></head><body><h1>{WebUtility.HtmlEncode(title)}</h1>{body}</body></html>",
        "text/html; charset=utf-8", null, status);

    static string P(string text) => $"<p>{WebUtility.HtmlEncode(text)}</p>";

    public static void Map(WebApplication app, Store s)
    {
        app.MapGet("/", () => Html("WOK server stand-in",
            P("This is a local replacement for the app's backend. Its API is under /api/v2/; it keeps everything in memory and prints the mails it would send.")));
        app.MapGet("/uploads/{name}", (string name) =>
        {
            lock (s.Sync) return s.Uploads.TryGetValue(name, out var f) ? Results.File(f.Data, f.ContentType) : Results.NotFound();
        });
        app.MapGet("/images/{name}.png", (string name) => Catalogue.Image(name) is { } png ? Results.File(png, "image/png") : Results.NotFound());
        app.MapGet("/checkout/{id}", (string id) =>
        {
            Checkout ck;
            lock (s.Sync) s.Checkouts.TryGetValue(id, out ck);
            if (ck == null) return Html("Checkout not found", P("This checkout link is not known."), 404);
            var what = ck.Kind == "pings" ? $"{ck.Quantity} Ping(s) ({ck.ProductId})" : $"the subscription {ck.ProductId}";
            return Html("Payment isn't available here",
                P($"You asked to pay for {what}. This server is a stand-in for the real backend and cannot take payments.") +
                P("Nothing has been charged and nothing has been added to your account. You can close this page and return to the app."));
        });
        var legal = new Dictionary<string, string>
        {
            ["terms-and-conditions"] = "Terms and Conditions", ["privacy-policy"] = "Privacy Policy",
        };
        foreach (var (path, title) in legal)
            app.MapGet("/" + path, () => Html(title, P($"The {title} of the service would be shown here. This local stand-in server keeps only test data, in memory.")));
        app.MapGet("/open-app-v2", (string pingcode) => Html("Open in the app",
            P(string.IsNullOrEmpty(pingcode) ? "Open the app to see the wall." : $"Open the app to see Ping #{pingcode} on the wall.")));
    }
}

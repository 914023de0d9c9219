// Stand-in for the Portal server (REST v3 authentication and API keys over https, the wss
// /sqlConnector/ link) and the Capture server (the /ws/... REST calls and the ws /ws/websocket
// link), plus /stub/... endpoints that push requests to the connected gateway and show what
// Capture received. Users, buyers and documents come from the data file given with --data.
using System.Collections.Concurrent;
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Microsoft.AspNetCore.Hosting.Server.Features;

var builder = WebApplication.CreateBuilder(args);
var cfg = builder.Configuration;
int portalPort = int.Parse(cfg["portal-port"] ?? "8443"), capturePort = int.Parse(cfg["capture-port"] ?? "8090");
string dataPath = cfg["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json");
var jsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web) { IncludeFields = true };
var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(dataPath), jsonOptions)!;
foreach (var d in data.Capture.Documents) { d.Bytes = Encoding.UTF8.GetBytes(d.Content ?? ""); d.Sha256 = Convert.ToHexString(SHA256.HashData(d.Bytes)); d.Content = null; }
var cert = Certificates.LoadOrCreate(cfg["cert"] ?? "portal.crt");

builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(k =>
{
    k.Listen(IPAddress.Loopback, portalPort, o => o.UseHttps(cert));
    k.Listen(IPAddress.Loopback, capturePort);
});
var app = builder.Build();
app.UseWebSockets();

var sessions = new ConcurrentDictionary<string, (string Which, User User)>(); // session token -> user
var links = new Links();
int refuse = 0;
object gate = new();

User? BasicUser(HttpRequest r, Side side)
{
    string h = r.Headers.Authorization.ToString();
    if (!h.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
    string[] lp = Encoding.UTF8.GetString(Convert.FromBase64String(h[6..].Trim())).Split(':', 2);
    return side.Users.FirstOrDefault(u => u.Login == lp[0] && lp.Length == 2 && u.Password == lp[1]);
}
User? KeyUser(string? key, Side side) =>
    string.IsNullOrEmpty(key) ? null : side.Users.FirstOrDefault(u => u.ApiKeys.Any(k => k.api_key == key));
User? SessionUser(string? token, string which) =>
    token != null && sessions.TryGetValue(token.Split(' ').Last(), out var s) && s.Which == which ? s.User : null;
IResult Error(int status, string code, string message) => Results.Json(new { code, message }, statusCode: status);
string NewSecret() => Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
// The Portal answers on the https endpoint only, Capture on the http one.
EndpointFilterDelegate OnlyHttps(bool https, EndpointFilterDelegate next) => ctx =>
    ctx.HttpContext.Request.IsHttps == https ? next(ctx) : ValueTask.FromResult<object?>(Results.NotFound());

// ---- Portal REST v3 ----
var portal = app.MapGroup("").AddEndpointFilterFactory((_, next) => OnlyHttps(true, next));
IResult? PortalUser(HttpRequest r, out User user)
{
    user = BasicUser(r, data.Portal)!;
    if (user == null) return Error(401, "BAD_CREDENTIALS", "Unknown login or wrong password");
    return user.Disabled ? Error(403, "DISABLED_ACCOUNT", "Account disabled") : null;
}
portal.MapPost("/api/v3/authentication", (HttpRequest r) =>
{
    if (PortalUser(r, out var user) is IResult e) return e;
    if (KeyUser(r.Headers["apikey"], data.Portal) != user) return Error(403, "PERMISSION_DENIED", "Unknown API key");
    string token = NewSecret();
    sessions[token] = ("portal", user);
    return Results.Json(new { token = new { token } });
});
portal.MapGet("/api/v3/apikeys", (HttpRequest r) =>
{
    if (PortalUser(r, out var user) is IResult e) return e;
    lock (gate) return Results.Json(new { apiKeys = user.ApiKeys.ToList() }, jsonOptions);
});
portal.MapPost("/api/v3/apikeys", async (HttpRequest r) =>
{
    if (PortalUser(r, out var user) is IResult e) return e;
    string? description = (await JsonNode.ParseAsync(r.Body))?["description"]?.GetValue<string>();
    if (string.IsNullOrEmpty(description)) return Error(400, "INVALID_REQUEST_PARAMETER", "description is required");
    var key = new Key { api_key = NewSecret(), description = description };
    lock (gate) user.ApiKeys.Add(key);
    return Results.Json(new { apiKey = key }, jsonOptions);
});
portal.Map("/sqlConnector", Task<IResult> (HttpContext c) =>
    SessionUser(c.Request.Query["token"], "portal") == null ? Task.FromResult(Error(401, "INVALID_SESSION", "Unknown token"))
        : links.Serve(c, "portal"));

// ---- Capture REST ----
var capture = app.MapGroup("/ws").AddEndpointFilterFactory((_, next) => OnlyHttps(false, next));
User? CaptureKeyUser(HttpRequest r) => KeyUser(r.Headers["apikey"], data.Capture);
capture.MapGet("/user/tokenAuthentication", (HttpRequest r) =>
{
    var user = BasicUser(r, data.Capture);
    if (user == null) return Error(401, "BAD_CREDENTIALS", "Unknown login or wrong password");
    string token = NewSecret();
    sessions[token] = ("capture", user);
    return Results.Json(new { token, sessionID = token, user = new { id = user.Login, login = user.Login, type = "USER" } });
});
capture.MapPost("/apikey/{name}/{expiration}", (HttpRequest r, string name, long expiration) =>
{
    var user = SessionUser(r.Headers.Authorization, "capture");
    if (user == null) return Error(401, "INVALID_SESSION", "Unknown token");
    var key = new Key { api_key = NewSecret(), description = name };
    lock (gate) user.ApiKeys.Add(key);
    long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    return Results.Json(new { id = Guid.NewGuid().ToString(), userID = user.Login, name, value = key.api_key, creationDate = now, expirationDate = expiration, lastUsedDate = now });
});
capture.MapDelete("/general/unRegisterClient", (HttpRequest r) =>
    sessions.TryRemove(r.Headers.Authorization.ToString().Split(' ').Last(), out _) ? Results.Ok() : Error(401, "INVALID_SESSION", "Unknown token"));
capture.MapGet("/buyer/list/userLimited", (HttpRequest r) =>
{
    var user = CaptureKeyUser(r);
    if (user == null) return Error(401, "INVALID_API_KEY", "Unknown API key");
    return Results.Json(data.Capture.Buyers.Where(b => user.Buyers == null || user.Buyers.Contains((string?)b["id"] ?? "")));
});
capture.MapGet("/capture/serverInformation", (HttpRequest r) =>
    (CaptureKeyUser(r) ?? BasicUser(r, data.Capture)) == null ? Error(401, "BAD_CREDENTIALS", "Not authenticated")
        : Results.Json(new { version = data.Capture.Version }));
capture.MapPost("/document/send/{product}", async (HttpRequest r, string product) =>
{
    bool v1 = product == "gateway";
    if (!v1 && !data.Capture.SendV2) return Results.NotFound();
    var user = CaptureKeyUser(r);
    if (user == null) return Error(401, "INVALID_API_KEY", "Unknown API key");
    var form = await r.ReadFormAsync();
    var file = form.Files["files"];
    if (file == null) return Error(400, "INVALID_REQUEST_PARAMETER", "files is required");
    var buyers = form["buyer"].Select(b => b ?? "").ToList();
    string? unknown = buyers.FirstOrDefault(b => !data.Capture.Buyers.Any(x => (string?)x["id"] == b));
    if (unknown != null) return Error(400, "UNKNOWN_BUYER", "Unknown buyer " + unknown);
    if (Interlocked.Decrement(ref refuse) >= 0) return Error(500, "DOCUMENT_REFUSED", "Document refused");
    Interlocked.Exchange(ref refuse, 0);
    using var ms = new MemoryStream();
    await file.CopyToAsync(ms);
    var doc = new Doc
    {
        Id = Guid.NewGuid().ToString(), FileName = file.FileName, Bytes = ms.ToArray(),
        Buyers = buyers, Checksum = form["OB-CHECKSUM"], ChecksumAlgo = form["OB-CHECKSUM-ALGO"], Api = v1 ? "V1" : "V2",
        SourceProduct = v1 ? null : product, SourceId = form[v1 ? "gatewayID" : "sourceID"], SourcePath = form[v1 ? "gatewayFolderPath" : "sourcePath"],
        User = user.Login, ReceivedAt = DateTime.UtcNow
    };
    doc.Sha256 = Convert.ToHexString(SHA256.HashData(doc.Bytes));
    lock (gate) data.Capture.Documents.Add(doc);
    return Results.Ok(new { id = doc.Id });
});
capture.MapGet("/document/{id}/file", (HttpRequest r, string id) =>
{
    string auth = r.Headers.Authorization.ToString();
    if (SessionUser(auth, "capture") == null && KeyUser(auth.Split(' ').Last(), data.Capture) == null)
        return Error(401, "INVALID_SESSION", "Authorization header missing or unknown");
    Doc? doc;
    lock (gate) doc = data.Capture.Documents.FirstOrDefault(d => d.Id == id);
    return doc == null ? Error(404, "RESOURCE_NOTFOUND", "No document " + id) : Results.File(doc.Bytes, "application/octet-stream", doc.Name);
});
capture.Map("/websocket", Task<IResult> (HttpContext c) =>
    SessionUser(c.Request.Query["token"], "capture") == null && KeyUser(c.Request.Query["api_key"], data.Capture) == null
        ? Task.FromResult(Error(401, "INVALID_API_KEY", "Unknown API key or token")) : links.Serve(c, "capture"));

// ---- Control of the stand-in ----
var stub = app.MapGroup("/stub/{which:regex(^(portal|capture)$)}");
stub.MapPost("/send", async (HttpRequest r, string which, string? gateway, int? timeout) =>
{
    string body = await new StreamReader(r.Body).ReadToEndAsync();
    JsonNode? node = null;
    try { node = JsonNode.Parse(body); } catch (JsonException) { }
    if (node is not JsonObject request) return Results.BadRequest("body must be a JSON request object (use sendraw for other frames)");
    request["id"] ??= Guid.NewGuid().ToString();
    return await links.Send(which, gateway, request.ToJsonString(), (string)request["id"]!, timeout ?? 60);
});
stub.MapPost("/sendraw", async (HttpRequest r, string which, string? gateway, int? timeout) =>
    await links.Send(which, gateway, await new StreamReader(r.Body).ReadToEndAsync(), null, timeout ?? 60));
stub.MapPost("/drop", (string which, string? gateway) => links.Drop(which, gateway));
stub.MapGet("/links", (string which) => Results.Json(links.List(which)));
app.MapGet("/stub/capture/documents", () => { lock (gate) return Results.Json(data.Capture.Documents.ToList(), jsonOptions); });
app.MapPost("/stub/capture/refuse", (int? count) => { Interlocked.Exchange(ref refuse, count ?? 1); return Results.Ok(new { refuse = count ?? 1 }); });

app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("READY " + string.Join(" ",
    app.Services.GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>().Features.Get<IServerAddressesFeature>()!.Addresses)));
app.Run();

class Data { public Side Portal = new(), Capture = new(); }
class Side
{
    public List<User> Users = new();
    public List<JsonObject> Buyers = new();
    public List<Doc> Documents = new();
    public string Version = "1.0";
    public bool SendV2 = true;
}
class User { public string Login = "", Password = ""; public bool Disabled; public List<Key> ApiKeys = new(); public List<string>? Buyers; }
class Key { [JsonPropertyName("api_key")] public string api_key = ""; [JsonPropertyName("description")] public string description = ""; }
class Doc
{
    public string Id = "", FileName = "";
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] public string? Content;
    [JsonIgnore] public byte[] Bytes = [];
    public string Name => FileName.Split('/', '\\').Last();
    public int Size => Bytes.Length;
    public string? Sha256, Checksum, ChecksumAlgo, Api, SourceProduct, SourceId, SourcePath, User;
    public List<string> Buyers = new();
    public DateTime? ReceivedAt;
}

/// <summary>The gateways connected over websocket, and the requests waiting for their answer.</summary>
class Links
{
    class Link
    {
        public required string Which, SenderId, Query;
        public required WebSocket Socket;
        public DateTime Since = DateTime.UtcNow;
        public readonly ConcurrentDictionary<string, TaskCompletionSource<string>> Pending = new();
        public TaskCompletionSource<string>? Unmatched;
        public readonly SemaphoreSlim SendLock = new(1);
    }
    readonly List<Link> all = new();

    public async Task<IResult> Serve(HttpContext c, string which)
    {
        if (!c.WebSockets.IsWebSocketRequest) return Results.BadRequest("websocket expected");
        var link = new Link { Which = which, SenderId = c.Request.Query["sender_id"].ToString(), Query = c.Request.QueryString.Value ?? "", Socket = await c.WebSockets.AcceptWebSocketAsync() };
        lock (all) all.Add(link);
        Console.WriteLine($"{which}: gateway {link.SenderId} connected");
        var buffer = new byte[64 * 1024];
        try
        {
            while (true)
            {
                using var ms = new MemoryStream();
                WebSocketReceiveResult res;
                do
                {
                    res = await link.Socket.ReceiveAsync(buffer, c.RequestAborted);
                    ms.Write(buffer, 0, res.Count);
                } while (!res.EndOfMessage && res.MessageType != WebSocketMessageType.Close);
                if (res.MessageType == WebSocketMessageType.Close) break;
                string text = Encoding.UTF8.GetString(ms.ToArray());
                if (text == "keepalive") { await SendText(link, text); continue; }
                string? id = null;
                try { id = (JsonNode.Parse(text) as JsonObject)?["id"]?.ToString(); } catch (JsonException) { }
                if (id != null && link.Pending.TryRemove(id, out var tcs)) tcs.TrySetResult(text);
                else Interlocked.Exchange(ref link.Unmatched, null)?.TrySetResult(text);
            }
            await link.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
        }
        catch (Exception e) when (e is WebSocketException or OperationCanceledException or IOException) { }
        finally
        {
            lock (all) all.Remove(link);
            foreach (var p in link.Pending.Values) p.TrySetCanceled();
            link.Unmatched?.TrySetCanceled();
            Console.WriteLine($"{which}: gateway {link.SenderId} disconnected");
        }
        return Results.Empty;
    }

    Link? Find(string which, string? gateway)
    {
        lock (all) return all.LastOrDefault(l => l.Which == which && (gateway == null || l.SenderId == gateway));
    }

    static async Task SendText(Link link, string text)
    {
        await link.SendLock.WaitAsync();
        try { await link.Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None); }
        finally { link.SendLock.Release(); }
    }

    /// <summary>Pushes text and waits for the frame answering id (or, without id, the next frame answering nothing pending).</summary>
    public async Task<IResult> Send(string which, string? gateway, string text, string? id, int timeoutSeconds)
    {
        var link = Find(which, gateway);
        if (link == null) return Results.NotFound($"no {which} gateway connected");
        var tcs = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        if (id != null) link.Pending[id] = tcs; else link.Unmatched = tcs;
        try
        {
            await SendText(link, text);
            if (await Task.WhenAny(tcs.Task, Task.Delay(timeoutSeconds * 1000)) != tcs.Task)
                return Results.StatusCode(504);
            return tcs.Task.IsCanceled ? Results.Problem("link closed", statusCode: 502) : Results.Text(tcs.Task.Result, "application/json");
        }
        catch (Exception e) when (e is WebSocketException or ObjectDisposedException) { return Results.Problem(e.Message, statusCode: 502); }
        finally { if (id != null) link.Pending.TryRemove(id, out _); }
    }

    public IResult Drop(string which, string? gateway)
    {
        List<Link> dropped;
        lock (all) dropped = all.Where(l => l.Which == which && (gateway == null || l.SenderId == gateway)).ToList();
        foreach (var l in dropped) l.Socket.Abort();
        return dropped.Count == 0 ? Results.NotFound($"no {which} gateway connected") : Results.Ok(new { dropped = dropped.Count });
    }

    public object List(string which)
    {
        lock (all) return all.Where(l => l.Which == which).Select(l => new { senderId = l.SenderId, since = l.Since, query = l.Query }).ToList();
    }
}

static class Certificates
{
    /// <summary>Loads path (PEM) and its .key beside it, or creates a self-signed certificate for localhost/127.0.0.1 there.</summary>
    public static X509Certificate2 LoadOrCreate(string path)
    {
        string keyPath = Path.ChangeExtension(path, ".key");
        if (File.Exists(path) && File.Exists(keyPath)) return X509Certificate2.CreateFromPemFile(path, keyPath);
        using var rsa = RSA.Create(2048);
        var req = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        san.AddDnsName("localhost");
        san.AddIpAddress(IPAddress.Loopback);
        req.CertificateExtensions.Add(san.Build());
        req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.KeyCertSign, true));
        req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        var cert = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(10));
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        File.WriteAllText(path, cert.ExportCertificatePem());
        File.WriteAllText(keyPath, rsa.ExportPkcs8PrivateKeyPem());
        return cert;
    }
}

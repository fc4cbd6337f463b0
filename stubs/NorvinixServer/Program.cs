// Stand-in for the Norvinix server and its OpenID Connect sign-in service, which cannot be had here.
// One process on 127.0.0.1: the REST API the client calls (accounts, sections, shared items, folder
// contents, folders, uploads, downloads, rename/move/delete/restore, audit log), the sign-in service
// (discovery, authorize that approves a fixed test user at once, token endpoint with PKCE and
// refresh tokens, JWKS, userinfo) and the update XML. Data lives in memory, seeded from seed.json.
// Options: --port N (5080), --seed FILE, --token-lifetime SECONDS (3600), --update-version V (1.0.0.0).
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

var options = new Dictionary<string, string> { ["port"] = "5080", ["seed"] = Path.Combine(AppContext.BaseDirectory, "seed.json"), ["token-lifetime"] = "3600", ["update-version"] = "1.0.0.0" };
for (int i = 0; i + 1 < args.Length; i += 2) options[args[i].TrimStart('-')] = args[i + 1];
string baseUrl = "http://127.0.0.1:" + options["port"];
string issuer = baseUrl + "/auth";
int tokenLifetime = int.Parse(options["token-lifetime"]);

var store = new Store();
store.Seed(JsonNode.Parse(File.ReadAllText(options["seed"])));
var rsa = RSA.Create(2048);
var codes = new ConcurrentDictionary<string, (string Challenge, string RedirectUri, string Nonce, string ClientId)>();
var accessTokens = new ConcurrentDictionary<string, DateTime>();
var refreshTokens = new ConcurrentDictionary<string, string>();
var uploads = new ConcurrentDictionary<string, Upload>();

var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
builder.WebHost.UseUrls(baseUrl);
var app = builder.Build();

static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
static string NewToken() => B64(RandomNumberGenerator.GetBytes(32));
IResult Json(object o, int status = 200) => Results.Text(JsonSerializer.Serialize(o), "application/json", Encoding.UTF8, status);

// ---- sign-in service ----
app.MapGet("/auth/.well-known/openid-configuration", () => Json(new Dictionary<string, object>
{
    ["issuer"] = issuer,
    ["authorization_endpoint"] = issuer + "/authorize",
    ["token_endpoint"] = issuer + "/token",
    ["userinfo_endpoint"] = issuer + "/userinfo",
    ["jwks_uri"] = issuer + "/jwks",
    ["response_types_supported"] = new[] { "code" },
    ["subject_types_supported"] = new[] { "public" },
    ["id_token_signing_alg_values_supported"] = new[] { "RS256" },
    ["code_challenge_methods_supported"] = new[] { "S256" },
    ["grant_types_supported"] = new[] { "authorization_code", "refresh_token" },
    ["scopes_supported"] = new[] { "openid", "profile", "offline_access" }
}));

app.MapGet("/auth/jwks", () =>
{
    var p = rsa.ExportParameters(false);
    return Json(new { keys = new[] { new { kty = "RSA", use = "sig", alg = "RS256", kid = "stand-in", n = B64(p.Modulus), e = B64(p.Exponent) } } });
});

app.MapGet("/auth/authorize", (HttpRequest req) =>
{
    var q = req.Query;
    string redirect = q["redirect_uri"];
    // Any redirect_uri is accepted and scope is never read, whereas an OpenID Connect provider
    // matches the redirect against the client's registered ones and refuses a request without the
    // openid scope.
    if (string.IsNullOrEmpty(redirect) || q["response_type"] != "code" || q["code_challenge_method"] != "S256")
        return Results.BadRequest("invalid_request");
    string code = NewToken();
    codes[code] = (q["code_challenge"], redirect, q["nonce"], q["client_id"]);
    return Results.Redirect(redirect + (redirect.Contains('?') ? "&" : "?") + "code=" + code + "&state=" + Uri.EscapeDataString(q["state"].ToString()));
});

app.MapPost("/auth/token", async (HttpRequest req) =>
{
    var f = await req.ReadFormAsync();
    string grant = f["grant_type"];
    if (grant == "authorization_code")
    {
        // The client_id sent here is not compared with the one the code was issued to, and the
        // verifier's length is not checked, whereas OAuth 2.0 requires that match and PKCE
        // requires a verifier of 43 to 128 characters.
        if (!codes.TryRemove(f["code"].ToString(), out var c) || c.RedirectUri != f["redirect_uri"]
            || B64(SHA256.HashData(Encoding.ASCII.GetBytes(f["code_verifier"].ToString()))) != c.Challenge)
            return Json(new { error = "invalid_grant" }, 400);
        return Json(IssueTokens(c.ClientId, c.Nonce, true));
    }
    if (grant == "refresh_token")
    {
        if (!refreshTokens.TryRemove(f["refresh_token"].ToString(), out var clientId))
            return Json(new { error = "invalid_grant" }, 400);
        return Json(IssueTokens(clientId, null, false));
    }
    return Json(new { error = "unsupported_grant_type" }, 400);
});

app.MapGet("/auth/userinfo", (HttpRequest req) => Authorized(req) ? Json(new { sub = "1", name = "Test User", email = "test.user@example.com" }) : Results.StatusCode(401));

Dictionary<string, object> IssueTokens(string clientId, string nonce, bool withIdToken)
{
    string access = NewToken(), refresh = NewToken();
    accessTokens[access] = DateTime.UtcNow.AddSeconds(tokenLifetime);
    refreshTokens[refresh] = clientId;
    var result = new Dictionary<string, object> { ["access_token"] = access, ["refresh_token"] = refresh, ["token_type"] = "Bearer", ["expires_in"] = tokenLifetime };
    if (withIdToken)
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var claims = new Dictionary<string, object> { ["iss"] = issuer, ["aud"] = clientId, ["sub"] = "1", ["name"] = "Test User", ["iat"] = now, ["nbf"] = now, ["exp"] = now + 3600, ["auth_time"] = now };
        if (!string.IsNullOrEmpty(nonce)) claims["nonce"] = nonce;
        string body = B64(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { alg = "RS256", typ = "JWT", kid = "stand-in" }))) + "." + B64(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(claims)));
        result["id_token"] = body + "." + B64(rsa.SignData(Encoding.ASCII.GetBytes(body), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
    }
    return result;
}

bool Authorized(HttpRequest req)
{
    string h = req.Headers.Authorization.ToString();
    return h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) && accessTokens.TryGetValue(h.Substring(7).Trim(), out var exp) && exp > DateTime.UtcNow;
}

// ---- the Norvinix API: every call needs a bearer token this stand-in issued ----
app.Use(async (ctx, next) =>
{
    if (ctx.Request.Path.StartsWithSegments("/api") && !Authorized(ctx.Request)) { ctx.Response.StatusCode = 401; return; }
    await next();
});

app.MapGet("/api/accounts", () => Json(store.Accounts().Select(a => new { id = a.Id, name = a.Name, canGetSections = a.CanGetSections })));
app.MapGet("/api/accounts/{id:int}/folders", (int id) => store.Get(id) is Item a && a.Kind == "account" && a.CanGetSections
    ? Json(store.Children(id, "folder").Select(s => new { id = s.Id, name = s.Name })) : Json(new { message = "Forbidden" }, 403));
app.MapGet("/api/accounts/{id:int}/shared", (int id) =>
{
    var shared = store.InAccount(id).Where(x => x.Shared).ToList();
    return Json(new
    {
        folders = shared.Where(x => x.Kind == "folder").Select(x => new { id = x.Id, parentId = store.Get(x.ParentId) is Item p && p.Shared ? (int?)p.Id : null, name = x.Name, permissions = new { canDownload = x.CanDownload } }),
        files = shared.Where(x => x.Kind == "file").Select(x => new { id = x.Id, folderId = (int?)x.ParentId, name = x.Name, permissions = new { canDownload = x.CanDownload } })
    });
});
app.MapGet("/api/accounts/{id:int}/audit", (int id, int after) => Json(store.Audit.Where(a => (int)a["accountId"] == id && (int)a["id"] > after).ToList()));

app.MapGet("/api/folders/{id:int}", (int id) => store.Get(id) is Item f && f.Kind != "file"
    ? Json(new
    {
        folders = store.Children(id, "folder").Select(x => new { id = x.Id, name = x.Name, permissions = new { canDownload = x.CanDownload } }),
        files = store.Children(id, "file").Select(x => new { id = x.Id, name = x.Name, permissions = new { canDownload = x.CanDownload } })
    }) : Json(new { message = "Not found" }, 404));

app.MapPost("/api/folders", async (HttpRequest req) =>
{
    var body = JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync());
    var parent = store.Get(int.Parse(body["parentResourceId"].ToString()));
    if (parent == null || parent.Kind == "file") return Json(new { message = "Parent not found" }, 404);
    var folder = store.Add("folder", body["folderName"].ToString(), parent.Id, null);
    return Json(new { id = folder.Id, name = folder.Name });
});

app.MapPost("/api/files/upload", async (HttpRequest req) =>
{
    var body = JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync());
    switch (body["action"]?.ToString())
    {
        case "create":
            var up = new Upload { Id = NewToken(), Key = NewToken() };
            uploads[up.Id] = up;
            return Json(new { uploadId = up.Id, key = up.Key });
        case "part":
            return uploads.TryGetValue(body["uploadId"].ToString(), out var part) && part.Key == body["key"].ToString()
                ? Json(new { url = baseUrl + "/upload/" + part.Id }) : Json(new { message = "Unknown upload" }, 404);
        case "complete":
            if (!uploads.TryRemove(body["uploadId"].ToString(), out var done) || done.Key != body["key"].ToString() || done.Bytes == null)
                return Json(new { message = "Unknown upload" }, 404);
            Item file;
            if (body["fileId"] != null)
            {
                file = store.Get((int)body["fileId"]);
                if (file == null || file.Kind != "file") return Json(new { message = "File not found" }, 404);
                store.NewVersion(file, done.Bytes);
            }
            else
            {
                var folder = store.Get((int)body["folderId"]);
                if (folder == null || folder.Kind == "file") return Json(new { message = "Folder not found" }, 404);
                file = store.Add("file", body["fileName"].ToString(), folder.Id, done.Bytes);
            }
            return Json(new { id = file.Id, name = file.Name, folderId = file.ParentId, size = file.Content.Length });
    }
    return Json(new { message = "Unknown action" }, 400);
});
app.MapPut("/upload/{id}", async (string id, HttpRequest req) =>
{
    if (!uploads.TryGetValue(id, out var up)) return Results.NotFound();
    var ms = new MemoryStream();
    await req.Body.CopyToAsync(ms);
    up.Bytes = ms.ToArray();
    return Results.Ok();
});

app.MapGet("/api/download/{id:int}", (int id) => store.Get(id) is Item f && f.Kind == "file"
    ? (f.CanDownload ? Results.Bytes(f.Content, "application/octet-stream") : Json(new { message = "Forbidden" }, 403)) : Json(new { message = "Not found" }, 404));

async Task<IResult> Change(string kind, int id, HttpRequest req, bool delete)
{
    var item = store.Get(id);
    if (item == null || item.Kind != kind) return Json(new { message = "Not found" }, 404);
    if (delete) { store.Delete(item); return Json(new { id }); }
    var body = JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync());
    if (body["name"] != null) store.Rename(item, body["name"].ToString());
    var target = body["folderId"] ?? body["parentResourceId"];
    if (target != null && store.Get(int.Parse(target.ToString())) is Item t && t.Kind != "file") store.Move(item, t);
    return Json(new { id = item.Id, name = item.Name, parentId = item.ParentId });
}
app.MapPut("/api/files/{id:int}", (int id, HttpRequest req) => Change("file", id, req, false));
app.MapPut("/api/folders/{id:int}", (int id, HttpRequest req) => Change("folder", id, req, false));
app.MapDelete("/api/files/{id:int}", (int id, HttpRequest req) => Change("file", id, req, true));
app.MapDelete("/api/folders/{id:int}", (int id, HttpRequest req) => Change("folder", id, req, true));
app.MapPost("/api/{kind}/{id:int}/restore", (string kind, int id) => store.Restore(id) is Item r ? Json(new { id = r.Id, name = r.Name }) : Json(new { message = "Not found" }, 404));

// ---- update feed ----
app.MapGet("/update.xml", () => Results.Text("<?xml version=\"1.0\" encoding=\"UTF-8\"?><item><version>" + options["update-version"] + "</version><url>" + baseUrl + "/update/NorvinixSyncUpdate.sh</url></item>", "application/xml"));
app.MapGet("/update/NorvinixSyncUpdate.sh", () => Results.Text("#!/bin/sh\necho \"Norvinix Sync update " + options["update-version"] + " started\" > \"${TMPDIR:-/tmp}/NorvinixSyncUpdate.log\"\n", "application/octet-stream"));
app.MapGet("/", () => Results.Text("Norvinix server stand-in"));

Console.WriteLine("Norvinix server stand-in listening on " + baseUrl);
app.Run();

class Item
{
    public int Id, ParentId, AccountId;
    public string Kind, Name;
    public bool CanGetSections = true, CanDownload = true, Shared, Deleted;
    public byte[] Content;
}

class Upload
{
    public string Id, Key;
    public byte[] Bytes;
}

/// <summary>
/// Accounts, folders and files under one id counter; every change is written to the audit log of
/// its account, named by type and event as the client reads them.
/// </summary>
class Store
{
    readonly Dictionary<int, Item> items = new();
    public readonly List<JsonObject> Audit = new();
    int nextId = 1, nextAuditId = 1;
    readonly object sync = new();

    public void Seed(JsonNode seed)
    {
        foreach (var a in seed["accounts"].AsArray())
        {
            var account = New("account", a["name"].ToString(), 0, 0, null);
            account.CanGetSections = a["canGetSections"]?.GetValue<bool>() ?? true;
            account.AccountId = account.Id;
            SeedChildren(a, account);
        }
    }

    void SeedChildren(JsonNode node, Item parent)
    {
        foreach (var f in node["folders"]?.AsArray() ?? new JsonArray())
            SeedChildren(f, Flags(New("folder", f["name"].ToString(), parent.Id, parent.AccountId, null), f));
        foreach (var f in node["files"]?.AsArray() ?? new JsonArray())
            Flags(New("file", f["name"].ToString(), parent.Id, parent.AccountId, Encoding.UTF8.GetBytes(f["content"]?.ToString() ?? "")), f);
    }

    static Item Flags(Item item, JsonNode node)
    {
        item.CanDownload = node["canDownload"]?.GetValue<bool>() ?? true;
        item.Shared = node["shared"]?.GetValue<bool>() ?? false;
        return item;
    }

    Item New(string kind, string name, int parentId, int accountId, byte[] content)
    {
        var item = new Item { Id = nextId++, Kind = kind, Name = name, ParentId = parentId, AccountId = accountId, Content = content };
        items[item.Id] = item;
        return item;
    }

    public Item Get(int id) { lock (sync) return items.TryGetValue(id, out var i) && !i.Deleted ? i : null; }
    public List<Item> Accounts() { lock (sync) return items.Values.Where(i => i.Kind == "account").ToList(); }
    public List<Item> Children(int id, string kind) { lock (sync) return items.Values.Where(i => i.ParentId == id && i.Kind == kind && !i.Deleted).ToList(); }
    public List<Item> InAccount(int id) { lock (sync) return items.Values.Where(i => i.AccountId == id && i.Kind != "account" && !i.Deleted).ToList(); }

    public Item Add(string kind, string name, int parentId, byte[] content)
    {
        lock (sync)
        {
            var parent = items[parentId];
            var item = New(kind, name, parentId, parent.AccountId, content);
            Log(parent, kind == "file" ? "subfileNew" : "subfolderNew", Ref(item));
            return item;
        }
    }

    public void NewVersion(Item file, byte[] content)
    {
        lock (sync) { file.Content = content; Log(file, "version", Ref(file)); }
    }

    public void Rename(Item item, string name)
    {
        lock (sync) { item.Name = name; Log(item, "name", Ref(item)); }
    }

    public void Move(Item item, Item target)
    {
        lock (sync)
        {
            var source = items[item.ParentId];
            item.ParentId = target.Id;
            Log(item, "move", new JsonObject { ["name"] = item.Name, ["source"] = Ref(source), ["target"] = Ref(target) });
        }
    }

    public void Delete(Item item)
    {
        lock (sync) { item.Deleted = true; Log(items[item.ParentId], item.Kind == "file" ? "subfileDelete" : "subfolderDelete", Ref(item)); }
    }

    public Item Restore(int id)
    {
        lock (sync)
        {
            if (!items.TryGetValue(id, out var item) || !item.Deleted) return null;
            item.Deleted = false;
            Log(items[item.ParentId], item.Kind == "file" ? "subfileRestore" : "subfolderRestore", Ref(item));
            return item;
        }
    }

    static JsonObject Ref(Item i) => new JsonObject { ["id"] = i.Id, ["name"] = i.Name };

    /// <summary>
    /// A change to a section (a folder right under an account) is an account event.
    /// </summary>
    void Log(Item entity, string evt, JsonObject data)
    {
        string type = entity.Kind;
        if (type == "account") evt = evt == "subfolderNew" ? "sectionNew" : evt == "subfolderDelete" ? "sectionDelete" : evt;
        Audit.Add(new JsonObject
        {
            ["id"] = nextAuditId++, ["endpoint"] = "/api", ["accountId"] = entity.AccountId, ["type"] = type, ["event"] = evt,
            ["entityId"] = entity.Id, ["time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            ["user"] = new JsonObject { ["id"] = 1, ["name"] = "Test User", ["email"] = "test.user@example.com" }, ["data"] = data
        });
    }
}

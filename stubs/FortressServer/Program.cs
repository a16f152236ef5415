// Stand-in for the signing backend, which cannot be had: a plain in-memory ASP.NET Core server under
// the path base /fortress that answers the calls the desktop client makes. It knows the user codes
// given with --users (default DEMO01), each with an own and a delegated RSA 2048 self-signed
// certificate made at start; its pages ask the person at the client to authorise an identification
// or a signature. --version, --mandatory and --downloads (a folder) feed the upgrade check.
//   dotnet run --project stubs/FortressServer -- --urls http://localhost:5000 --users DEMO01,DEMO02
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();
app.UsePathBase("/fortress");

var users = new Dictionary<string, List<StoredCertificate>>();
foreach (string user in (app.Configuration["users"] ?? "DEMO01").Split(',', StringSplitOptions.RemoveEmptyEntries))
{
    users[user] = new List<StoredCertificate> { StoredCertificate.Create(user, user + "-1", false), StoredCertificate.Create(user, user + "-2", true) };
}
var authorizationCodes = new ConcurrentDictionary<string, string>();
// Access token -> user code; client tokens belong to no user ("").
var tokens = new ConcurrentDictionary<string, string>();
// Auth cache code -> user code.
var authCacheCodes = new ConcurrentDictionary<string, string>();
var signatures = new ConcurrentDictionary<string, Signature>();

string NewCode() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
IResult Error(int status, string error, string description) => Results.Json(new { error, error_description = description }, statusCode: status);
// The user of the request's bearer token: "" for a client token, null for none or an unknown one.
string TokenUser(HttpRequest request)
{
    string header = request.Headers.Authorization.ToString();
    return header.StartsWith("Bearer ") && tokens.TryGetValue(header.Substring(7), out string user) ? user : null;
}
string WithQuery(string url, string query) => url + (url.Contains('?') ? "&" : "?") + query;

app.MapGet("/api/v1/ping", () => Results.Ok());

// Identification (user_code) or signature authorisation (signature_code): a page with two buttons
// that post back to the same address.
app.MapGet("/oauth2/v1/auth", (string user_code, string signature_code, string redirect_uri) =>
{
    string question;
    if (signature_code != null)
    {
        if (!signatures.TryGetValue(signature_code, out Signature signature))
        {
            return Results.Redirect(WithQuery(redirect_uri, "error=invalid_request"));
        }
        question = "¿Autoriza la firma con el certificado " + signature.Certificate.Name + "?";
    }
    else
    {
        if (user_code == null || !users.ContainsKey(user_code))
        {
            return Results.Redirect(WithQuery(redirect_uri, "error=unknown_user"));
        }
        question = "¿Autoriza a la aplicación de escritorio a usar los certificados del usuario " + user_code + "?";
    }
    return Results.Content("<html><body><p>" + WebUtility.HtmlEncode(question) + "</p><form method='post'>" +
        "<input type='submit' name='decision' value='Autorizar'> <input type='submit' name='decision' value='Rechazar'>" +
        "</form></body></html>", "text/html; charset=utf-8");
});

app.MapPost("/oauth2/v1/auth", async (HttpRequest request, string user_code, string signature_code, string redirect_uri) =>
{
    IFormCollection form = await request.ReadFormAsync();
    if (form["decision"] != "Autorizar")
    {
        return Results.Redirect(WithQuery(redirect_uri, "error=access_denied"));
    }
    if (signature_code != null)
    {
        if (!signatures.TryGetValue(signature_code, out Signature signature))
        {
            return Results.Redirect(WithQuery(redirect_uri, "error=invalid_request"));
        }
        signature.Authorized = true;
        return Results.Redirect(redirect_uri);
    }
    if (user_code == null || !users.ContainsKey(user_code))
    {
        return Results.Redirect(WithQuery(redirect_uri, "error=unknown_user"));
    }
    string code = NewCode();
    authorizationCodes[code] = user_code;
    return Results.Redirect(WithQuery(redirect_uri, "code=" + code));
});

app.MapPost("/oauth2/v1/token", async (HttpRequest request) =>
{
    IFormCollection form = await request.ReadFormAsync();
    string token = NewCode();
    if (form["grant_type"] == "authorization_code" && authorizationCodes.TryRemove(form["code"].ToString(), out string user))
    {
        tokens[token] = user;
        return Results.Json(new { access_token = token, user_code = user });
    }
    if (form["grant_type"] == "client_credentials")
    {
        tokens[token] = "";
        return Results.Json(new { access_token = token });
    }
    return Error(401, "invalid_grant", "Unknown grant type or authorization code");
});

app.MapGet("/api/v1/user/{code}/status", (HttpRequest request, string code) =>
{
    if (TokenUser(request) == null)
    {
        return Error(401, "invalid_token", "Invalid access token");
    }
    return users.ContainsKey(code) ? Results.Json(new { sign = true, auth = true }) : Results.NotFound();
});

app.MapGet("/api/v1/user/{code}/certificate", (HttpRequest request, string code) =>
{
    if (TokenUser(request) != code || !users.ContainsKey(code))
    {
        return Error(401, "invalid_token", "Invalid access token");
    }
    return Results.Json(users[code].Select(c => c.ToJson()));
});

app.MapPost("/api/v1/signature", (HttpRequest request, SignRequest signRequest) =>
{
    string user = TokenUser(request);
    if (string.IsNullOrEmpty(user))
    {
        return Error(401, "invalid_token", "Invalid access token");
    }
    StoredCertificate certificate = users[user].FirstOrDefault(c => c.Code == signRequest.certificateCode);
    SignatureConfiguration configuration = signRequest.signatureConfigurations?.FirstOrDefault();
    if (certificate == null || configuration?.document?.bytesB64 == null)
    {
        return Error(400, "invalid_request", "Unknown certificate or no document");
    }
    var signature = new Signature { User = user, Certificate = certificate, Document = Convert.FromBase64String(configuration.document.bytesB64), Algorithm = configuration.signatureAlgorithm };
    string authCode = NewCode();
    string exeCode = NewCode();
    signatures[authCode] = signature;
    signatures[exeCode] = signature;
    return Results.Json(new { authCode, exeCode });
});

app.MapPost("/api/v1/signature/{authCode}/authorize", (HttpRequest request, string authCode, AuthorizeRequest body) =>
{
    string user = TokenUser(request);
    if (!signatures.TryGetValue(authCode, out Signature signature) || signature.User != user
        || body?.authCacheCode == null || !authCacheCodes.TryGetValue(body.authCacheCode, out string cacheUser) || cacheUser != user)
    {
        return Error(401, "unauthorized", "Signature not authorized");
    }
    signature.Authorized = true;
    return Results.Ok();
});

app.MapPost("/api/v1/signature/{exeCode}/execute", (HttpRequest request, string exeCode, bool? authCache) =>
{
    string user = TokenUser(request);
    if (!signatures.TryGetValue(exeCode, out Signature signature) || signature.User != user || !signature.Authorized)
    {
        return Error(401, "unauthorized", "Signature not authorized");
    }
    foreach (var done in signatures.Where(s => s.Value == signature).ToList())
    {
        signatures.TryRemove(done.Key, out _);
    }
    HashAlgorithmName hash = new HashAlgorithmName((signature.Algorithm ?? "RSA_SHA256").Replace("RSA_", ""));
    byte[] signed = signature.Certificate.Key.SignData(signature.Document, hash, RSASignaturePadding.Pkcs1);
    string cacheCode = null;
    if (authCache == true)
    {
        cacheCode = NewCode();
        authCacheCodes[cacheCode] = user;
    }
    return Results.Json(new[] { new { bytesB64 = Convert.ToBase64String(signed), authCacheCode = cacheCode } });
});

app.MapDelete("/api/v1/user/{code}/removeAuthCache", (HttpRequest request, string code) =>
{
    if (TokenUser(request) == null)
    {
        return Error(401, "invalid_token", "Invalid access token");
    }
    foreach (var cache in authCacheCodes.Where(c => c.Value == code).ToList())
    {
        authCacheCodes.TryRemove(cache.Key, out _);
    }
    return Results.Ok();
});

app.MapGet("/desktop/callback", () => Results.Content("<html><body></body></html>", "text/html"));

app.MapGet("/desktop/clientsign/lastestV.json", (HttpRequest request) => Results.Json(new
{
    version = app.Configuration["version"] ?? "1.0.0",
    mandatory = app.Configuration["mandatory"] == "true",
    urlDownload = request.Scheme + "://" + request.Host + request.PathBase + "/desktop/clientsign/download/"
}));

app.MapGet("/desktop/clientsign/download/{file}", (string file) =>
{
    string path = Path.Combine(app.Configuration["downloads"] ?? "downloads", Path.GetFileName(file));
    return File.Exists(path) ? Results.File(Path.GetFullPath(path), "application/octet-stream", file) : Results.NotFound();
});

app.Run();

class StoredCertificate
{
    public string User;
    public string Code;
    public string Name;
    public bool Delegated;
    public X509Certificate2 Certificate;
    public RSA Key;

    public static StoredCertificate Create(string user, string code, bool delegated)
    {
        string name = delegated ? "Delegado de " + user : "Firma de " + user;
        RSA key = RSA.Create(2048);
        var request = new CertificateRequest("CN=" + name + ", SERIALNUMBER=" + user + ", C=ES", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(2));
        return new StoredCertificate { User = user, Code = code, Name = name, Delegated = delegated, Certificate = certificate, Key = key };
    }

    /// <summary>
    /// The desktop client's Certificate model.
    /// </summary>
    public object ToJson() => new
    {
        code = Code,
        name = Name,
        description = Delegated ? "Certificado delegado" : "Certificado propio",
        dateIssued = new DateTimeOffset(Certificate.NotBefore).ToUnixTimeMilliseconds(),
        dateExpired = new DateTimeOffset(Certificate.NotAfter).ToUnixTimeMilliseconds(),
        serialNumber = Certificate.SerialNumber,
        issuer = Certificate.Issuer,
        subject = Certificate.Subject,
        pem = Convert.ToBase64String(Certificate.RawData),
        issuerMap = new { C = "ES", CN = Name },
        subjectMap = new { C = "ES", CN = Name, SERIALNUMBER = User },
        delegated = Delegated,
        level = "1"
    };
}

class Signature
{
    public string User;
    public StoredCertificate Certificate;
    public byte[] Document;
    public string Algorithm;
    public bool Authorized;
}

record SignRequest(List<SignatureConfiguration> signatureConfigurations, string userCode, string certificateCode);
record SignatureConfiguration(Document document, string signatureAlgorithm);
record Document(string bytesB64);
record AuthorizeRequest(string authCacheCode);

// Stand-in for the fleet's cloud service: sign-in with an optional one-time code, the vessel
// list, vessel tokens, and each vessel's tags, all kept in memory. Users and vessels come from
// seed.json. One-time codes are printed on this console, where the real service would send them
// to the user.
using System.Security.Cryptography;
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://localhost:5000");
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")))!;
var state = new object();
var userTokens = new Dictionary<string, string>();
var pendingCodes = new Dictionary<string, (string Username, string Code)>();
var vesselTokens = new Dictionary<string, int>();
var vesselTags = new Dictionary<int, Dictionary<string, JsonElement>>();

IResult Errors(int status, string message) => Results.Json(new { Error = new[] { message } }, statusCode: status);
IResult Empty(int status) => Results.Json(new { }, statusCode: status);
string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
string Bearer(HttpRequest request) => request.Headers.Authorization.ToString().Replace("Bearer ", "");
bool IsVesselToken(HttpRequest request, int vesselId) => vesselTokens.TryGetValue(Bearer(request), out int tokenVessel) && tokenVessel == vesselId;

app.MapPost("/api/account/login", (LoginRequest login) =>
{
    var user = seed.Users.FirstOrDefault(u => u.Username == login.Username);
    if (user == null || string.IsNullOrEmpty(login.Password) || user.Password != login.Password)
    {
        return Errors(400, "Wrong username or password.");
    }
    string token = NewToken();
    lock (state)
    {
        if (!user.TwoFactor)
        {
            userTokens[token] = user.Username;
            return Results.Json(new { Token = token, tfaEnabled = false });
        }
        string code = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
        pendingCodes[token] = (user.Username, code);
        Console.WriteLine($"One-time code for {user.Username}: {code}");
        return Results.Json(new { Token = token, tfaEnabled = true });
    }
});

app.MapPost("/api/account/verify-otp", (OTPConfirmRequest confirm, HttpRequest request) =>
{
    string preToken = Bearer(request);
    lock (state)
    {
        if (!pendingCodes.TryGetValue(preToken, out var pending) || pending.Username != confirm.Username)
        {
            return Empty(401);
        }
        if (pending.Code != confirm.OTP)
        {
            return Errors(400, "Wrong one-time code.");
        }
        pendingCodes.Remove(preToken);
        string token = NewToken();
        userTokens[token] = pending.Username;
        return Results.Json(new { Token = token });
    }
});

app.MapGet("/api/vessels", (HttpRequest request) =>
{
    lock (state)
    {
        return userTokens.ContainsKey(Bearer(request)) ? Results.Json(seed.Vessels) : Empty(401);
    }
});

app.MapGet("/api/vessels/token", (int vesselId, HttpRequest request) =>
{
    lock (state)
    {
        if (!userTokens.ContainsKey(Bearer(request)))
        {
            return Empty(401);
        }
        if (!seed.Vessels.Any(v => v.Id == vesselId))
        {
            return Errors(404, $"Vessel {vesselId} does not exist.");
        }
        string token = NewToken();
        vesselTokens[token] = vesselId;
        return Results.Json(new { Token = token });
    }
});

app.MapPost("/api/tags/upload", (Upload upload, HttpRequest request) =>
{
    lock (state)
    {
        if (!IsVesselToken(request, upload.VesselId))
        {
            return Empty(401);
        }
        int vesselId = upload.VesselId;
        var tags = new Dictionary<string, JsonElement>();
        foreach (var binding in upload.Bindings ?? new List<JsonElement>())
        {
            tags[binding.GetProperty("DataTagName").GetString()!] = binding;
        }
        vesselTags[vesselId] = tags;
        Console.WriteLine($"Vessel {vesselId} holds {tags.Count} tags: {string.Join(", ", tags.Keys)}");
        return Empty(200);
    }
});

app.MapGet("/api/tags/delete", (string dataTagName, int VesselId, HttpRequest request) =>
{
    lock (state)
    {
        if (!IsVesselToken(request, VesselId))
        {
            return Empty(401);
        }
        if (!vesselTags.TryGetValue(VesselId, out var tags) || !tags.Remove(dataTagName))
        {
            return Errors(404, $"Vessel {VesselId} holds no tag {dataTagName}.");
        }
        Console.WriteLine($"Vessel {VesselId} deleted tag {dataTagName}");
        return Empty(200);
    }
});

app.Run();

record User(string Username, string Password, bool TwoFactor);
record Vessel(int Id, string Name);
record Seed(List<User> Users, List<Vessel> Vessels);
record LoginRequest(string? Username, string? Password);
record OTPConfirmRequest(string? OTP, string? Username, string? Password);
record Upload(int VesselId, List<JsonElement>? Bindings);

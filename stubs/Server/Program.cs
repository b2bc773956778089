// Stand-in for the app's web API (IUserService): sign-in, password change and reset, book and video
// lists and the book files, served from the data files; changes live in memory only.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Server
{
    public class Device
    {
        public string AppUserId { get; set; }
        public bool IsPrincipalUser { get; set; }
        public string Model { get; set; }
        public string Manufacturer { get; set; }
        public string Name { get; set; }
        public string VersionString { get; set; }
        public string Platform { get; set; }
        public string Idiom { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }
    }

    public class SignIn : Device
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public record PasswordChange(string OldPassword, string NewPassword, string ConfirmPassword);

    public class User
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string Level { get; set; }
        public bool IsPrincipalUser { get; set; }
        public JsonObject Package { get; set; }
        public List<Device> Devices { get; set; } = new();
    }

    public static class ServerHost
    {
        // Starts the API on url (port 0 picks a free one); the bound address is in app.Urls. Stop with app.StopAsync().
        public static WebApplication Start(string url = "http://127.0.0.1:0", string dataDir = null)
        {
            dataDir = Path.GetFullPath(dataDir ?? Path.Combine(AppContext.BaseDirectory, "data"));
            string Read(string name) => File.ReadAllText(Path.Combine(dataDir, name));
            var users = JsonSerializer.Deserialize<List<User>>(Read("users.json"), new JsonSerializerOptions(JsonSerializerDefaults.Web));
            var lists = new Dictionary<string, JsonArray> { ["pdf"] = JsonNode.Parse(Read("pdfs.json")).AsArray(), ["video"] = JsonNode.Parse(Read("videos.json")).AsArray() };
            var tokens = new ConcurrentDictionary<string, (User User, DateTime Expires)>();
            string Hex(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
            User Caller(HttpRequest r)
            {
                var h = r.Headers.Authorization.ToString();
                return h.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) && tokens.TryGetValue(h[7..].Trim(), out var t) && t.Expires > DateTime.UtcNow ? t.User : null;
            }
            JsonNode Absolute(JsonNode item, HttpRequest r)
            {
                var c = item.DeepClone();
                foreach (var f in new[] { "Url", "PosterPath", "BackdropPath" })
                    if (c[f]?.GetValue<string>() is string v && v.StartsWith('/')) c[f] = $"{r.Scheme}://{r.Host}{r.PathBase}{v}";
                return c;
            }
            IResult Error(string message) => Results.BadRequest(new { error = message });

            var b = WebApplication.CreateBuilder();
            b.WebHost.UseUrls(url);
            b.Logging.SetMinimumLevel(LogLevel.Warning);
            b.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = b.Build();
            app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(dataDir, "files")), RequestPath = "/files" });

            app.MapPost("/api/v2/v2auth/login", (SignIn s) =>
            {
                var u = users.FirstOrDefault(x => string.Equals(x.UserName, s.Username?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (u == null || u.Password != s.Password)
                    return Results.BadRequest(new { login_failure = new[] { "The user name or password is incorrect." } });
                var token = Hex(24);
                var expires = DateTime.UtcNow.AddDays(1);
                tokens[token] = (u, expires);
                lock (u)
                {
                    var d = u.Devices.FirstOrDefault(x => x.Name == s.Name && x.Model == s.Model);
                    if (d == null && (s.Name ?? s.Model) != null) u.Devices.Add(d = new Device { AppUserId = u.Id, IsPrincipalUser = u.IsPrincipalUser });
                    if (d != null) (d.Name, d.Model, d.Manufacturer, d.Platform, d.Idiom, d.VersionString, d.UpdatedAt) =
                        (s.Name, s.Model, s.Manufacturer, s.Platform, s.Idiom, s.VersionString, DateTimeOffset.UtcNow);
                    return Results.Ok(new { id = u.Id, auth_token = token, level = u.Level, userName = u.UserName, u.Package, u.IsPrincipalUser, expires_in = expires, Devices = u.Devices.ToList() });
                }
            });
            app.MapGet("/api/{key}", (string key, HttpRequest r) => Caller(r) == null ? Results.Unauthorized()
                : lists.TryGetValue(key.TrimEnd('s'), out var list) ? Results.Json(new JsonArray(list.Select(x => Absolute(x, r)).ToArray())) : Results.NotFound());
            app.MapPost("/api/accounts/changepassword", (PasswordChange c, HttpRequest r) =>
            {
                var u = Caller(r);
                if (u == null) return Results.Unauthorized();
                if (u.Password != c.OldPassword) return Error("The current password is incorrect.");
                if (string.IsNullOrWhiteSpace(c.NewPassword) || c.NewPassword != c.ConfirmPassword) return Error("The new password is empty or does not match its confirmation.");
                u.Password = c.NewPassword;
                return Results.Ok(new { message = "Your password has been changed." });
            });
            app.MapPost("/api/accounts/resetpassword", ([FromBody] string email) =>
            {
                var u = users.FirstOrDefault(x => x.Email != null && string.Equals(x.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (u == null) return Error("No account uses that email address.");
                u.Password = Hex(4);
                Console.WriteLine($"[mail] to {u.Email}: Hello {u.UserName}, your password has been reset. Your new password is {u.Password}");
                return Results.Ok(new { message = "A new password has been sent to your email address." });
            });
            app.Start();
            return app;
        }
    }

    public static class Program
    {
        // Address: --urls or ASPNETCORE_URLS (default http://127.0.0.1:5080); data folder: --data.
        public static void Main(string[] args)
        {
            var c = new ConfigurationBuilder().AddEnvironmentVariables("ASPNETCORE_").AddCommandLine(args).Build();
            var app = ServerHost.Start(c["urls"] ?? "http://127.0.0.1:5080", c["data"]);
            Console.WriteLine($"[server] listening on {string.Join(" ", app.Urls)}");
            app.WaitForShutdown();
        }
    }
}

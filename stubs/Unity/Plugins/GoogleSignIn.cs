// Stand-in for the Google Sign-In plug-in (namespace Google): no Google service is contacted; SignIn signs in the
// account named by the setting GOOGLE_ACCOUNT and remembers it in a file under Application.persistentDataPath for
// SignInSilently; the id token is an unsigned JWT the Firebase Auth stand-in reads. Not the vendor's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Google
{
    public class GoogleSignInConfiguration
    {
        public string WebClientId;
        public bool RequestIdToken, RequestEmail, RequestAuthCode, UseGameSignIn;
    }

    public class GoogleSignInUser
    {
        public string IdToken { get; internal set; }
        public string UserId { get; internal set; }
        public string Email { get; internal set; }
        public string DisplayName { get; internal set; }
        public string GivenName { get; internal set; }
        public string FamilyName { get; internal set; }
        /// <summary>The account's photo; null: the stand-in's accounts have none.</summary>
        public Uri ImageUrl { get; internal set; }
    }

    public enum GoogleSignInStatusCode { SignInRequired = 4, NetworkError = 7, DeveloperError = 10, Canceled = 16 }

    public class GoogleSignIn
    {
        public class SignInException : Exception
        {
            public GoogleSignInStatusCode Status { get; }
            public SignInException(GoogleSignInStatusCode status, string message) : base(message) { Status = status; }
        }

        public static GoogleSignInConfiguration Configuration { get; set; }
        public static GoogleSignIn DefaultInstance { get; } = new();
        /// <summary>The account SignIn signs in: the setting GOOGLE_ACCOUNT, else google.user@example.com.</summary>
        public static string Account { get; set; } =
            Environment.GetEnvironmentVariable("GOOGLE_ACCOUNT") is { Length: > 0 } a ? a.Trim() : "google.user@example.com";
        static string StoreFile => Path.Combine(Application.persistentDataPath, "google-signin.txt");

        public Task<GoogleSignInUser> SignIn()
        {
            var email = Account;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(StoreFile, email);
            return Later(() => User(email));
        }

        /// <summary>Succeeds only for an account signed in before (this run or a previous one) and not signed out since.</summary>
        public Task<GoogleSignInUser> SignInSilently() => Later(() => File.Exists(StoreFile) && File.ReadAllText(StoreFile).Trim() is { Length: > 0 } email
            ? User(email) : throw new SignInException(GoogleSignInStatusCode.SignInRequired, "Sign in required"));

        public void SignOut() { if (File.Exists(StoreFile)) File.Delete(StoreFile); }

        // Completes on the main thread at the next frame, as the plug-in answers after its native call. Continuations
        // chained on the thread pool (ContinueWithOnMainThread posts from there): the frames wait a moment for them (Player.Track).
        static Task<GoogleSignInUser> Later(Func<GoogleSignInUser> result)
        {
            var done = new TaskCompletionSource<GoogleSignInUser>();
            Player.Post(() =>
            {
                try { done.SetResult(result()); }
                catch (Exception ex) { done.SetException(ex); }
                Player.Track(Task.Delay(30));
            });
            return done.Task;
        }

        static GoogleSignInUser User(string email)
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(email.ToLowerInvariant()));
            var id = "1" + string.Concat(hash.Take(20).Select(b => (char)('0' + b % 10)));
            var words = email.Split('@')[0].Split('.', '_', '-', '+').Where(w => w.Length > 0)
                .Select(w => CultureInfo.InvariantCulture.TextInfo.ToTitleCase(w.ToLowerInvariant())).ToArray();
            var name = string.Join(" ", words);
            var claims = new Dictionary<string, object>
            {
                ["iss"] = "https://accounts.google.com", ["aud"] = Configuration?.WebClientId ?? "", ["sub"] = id,
                ["email"] = email, ["email_verified"] = true, ["name"] = name,
                ["iat"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["exp"] = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds(),
            };
            static string Part(object o) => Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(o)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return new GoogleSignInUser
            {
                IdToken = Part(new Dictionary<string, string> { ["alg"] = "none", ["typ"] = "JWT" }) + "." + Part(claims) + ".",
                UserId = id, Email = email, DisplayName = name,
                GivenName = words.FirstOrDefault() ?? "", FamilyName = words.Length > 1 ? words[^1] : "",
            };
        }
    }
}

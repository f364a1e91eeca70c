// Stand-in for Firebase (Firebase, Firebase.Auth, Firebase.Extensions, Firebase.Messaging): no Firebase service is
// contacted; Auth turns the Google sign-in stand-in's id token into a user, Messaging hands out a token kept under
// Application.persistentDataPath. Not the vendor's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public class FirebaseException : Exception
    {
        public int ErrorCode { get; }
        public FirebaseException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }
    }

    public enum DependencyStatus { Available, UnavailableOther }

    public sealed class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new();
        public string Name => "[DEFAULT]";
        /// <summary>
        /// Always reports Available without checking anything, while the real call checks for and
        /// tries to fix missing platform dependencies (such as Google Play services on Android) and
        /// can report other statuses.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Extensions
{
    /// <summary>Continuations that run on the main thread at the next frame (through Player.Post).</summary>
    public static class TaskExtension
    {
        public static Task<R> ContinueWithOnMainThread<R>(this Task task, Func<Task, R> continuation)
        {
            var done = new TaskCompletionSource<R>();
            task.ContinueWith(t => Player.Post(() =>
            {
                try { done.SetResult(continuation(t)); }
                catch (Exception ex) { done.SetException(ex); }
            }));
            Player.Track(done.Task);
            return done.Task;
        }
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation) =>
            task.ContinueWithOnMainThread<object>(t => { continuation(t); return null; });
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation) =>
            ((Task)task).ContinueWithOnMainThread(t => continuation((Task<T>)t));
        public static Task<R> ContinueWithOnMainThread<T, R>(this Task<T> task, Func<Task<T>, R> continuation) =>
            ((Task)task).ContinueWithOnMainThread(t => continuation((Task<T>)t));
    }
}

namespace Firebase.Auth
{
    public class Credential
    {
        internal string IdToken, AccessToken;
        public string Provider { get; internal set; }
        public bool IsValid() => !string.IsNullOrEmpty(IdToken) || !string.IsNullOrEmpty(AccessToken);
    }

    public static class GoogleAuthProvider
    {
        public const string ProviderId = "google.com";
        public static Credential GetCredential(string idToken, string accessToken) => new() { Provider = ProviderId, IdToken = idToken, AccessToken = accessToken };
    }

    public sealed class FirebaseUser
    {
        public string UserId { get; internal set; }
        public string Email { get; internal set; }
        public string DisplayName { get; internal set; }
        /// <summary>The account's photo; an empty relative Uri (not null) when it has none, so ToString() gives "".</summary>
        public Uri PhotoUrl { get; internal set; }
        public string ProviderId => "firebase";
    }

    public sealed class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new();
        public FirebaseUser CurrentUser { get; private set; }

        /// <summary>Reads the claims of the (unsigned) id token the sign-in stand-in issued; completes on the main thread at the next frame.</summary>
        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            var done = new TaskCompletionSource<FirebaseUser>();
            Player.Post(() =>
            {
                try
                {
                    var claims = Claims(credential?.IdToken);
                    string Claim(string name) => claims.TryGetProperty(name, out var v) ? v.GetString() : null;
                    var sub = Claim("sub") ?? throw new FormatException("no subject");
                    // The user id is made here from a SHA-256 hash of provider and subject, so the
                    // same account gets the same id on every run. The real service assigns the id
                    // itself.
                    var hash = SHA256.HashData(Encoding.UTF8.GetBytes(credential.Provider + ":" + sub));
                    var picture = Claim("picture");
                    CurrentUser = new FirebaseUser
                    {
                        UserId = Convert.ToBase64String(hash)[..28].Replace('+', 'A').Replace('/', 'B'),
                        Email = Claim("email"),
                        DisplayName = Claim("name"),
                        PhotoUrl = string.IsNullOrEmpty(picture) ? new Uri("", UriKind.Relative) : new Uri(picture),
                    };
                    done.SetResult(CurrentUser);
                }
                catch (Exception ex) when (ex is not FirebaseException)
                {
                    done.SetException(new FirebaseException(17004, "The supplied auth credential is malformed or has expired. (" + ex.Message + ")"));
                }
                Player.Track(Task.Delay(30)); // continuations chained on the thread pool (ContinueWithOnMainThread posts from there): frames wait a moment for them
            });
            return done.Task;
        }

        static JsonElement Claims(string idToken)
        {
            var part = idToken?.Split('.') is { Length: >= 2 } parts ? parts[1] : throw new FormatException("not an id token");
            part = part.Replace('-', '+').Replace('_', '/');
            part += new string('=', (4 - part.Length % 4) % 4);
            return JsonDocument.Parse(Convert.FromBase64String(part)).RootElement;
        }
    }
}

namespace Firebase.Messaging
{
    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; }
        public TokenReceivedEventArgs(string token) { Token = token; }
    }

    public sealed class FirebaseMessage
    {
        public IDictionary<string, string> Data { get; internal set; } = new Dictionary<string, string>();
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; }
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
    }

    public static class FirebaseMessaging
    {
        static EventHandler<TokenReceivedEventArgs> tokenReceived;
        static string token, tokenFile;

        /// <summary>Each new subscriber gets the current token at the next frame, as the device delivers it after registering.</summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                tokenReceived += value;
                Player.Post(() => { if (tokenReceived != null && Array.IndexOf(tokenReceived.GetInvocationList(), value) >= 0) value(null, new TokenReceivedEventArgs(Token)); });
            }
            remove { tokenReceived -= value; }
        }
        /// <summary>
        /// Nothing in this stub raises this event, so handlers never run. In the real plug-in it
        /// fires when a message arrives.
        /// </summary>
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        static string TokenFile => Path.Combine(Application.persistentDataPath, "firebase-token.txt");
        static string NewToken() { var id = Guid.NewGuid().ToString("N"); return id[..11] + ":APA91b" + id + Guid.NewGuid().ToString("N"); }

        /// <summary>This install's registration token: made from a GUID once and kept in a file under persistentDataPath.</summary>
        public static string Token
        {
            get
            {
                if (token != null && tokenFile == TokenFile) return token;
                tokenFile = TokenFile;
                if (File.Exists(TokenFile)) return token = File.ReadAllText(TokenFile).Trim();
                Save(NewToken());
                return token;
            }
        }
        static void Save(string value)
        {
            token = value; tokenFile = TokenFile;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(TokenFile, value);
        }
    }
}

// Stand-in for the Sign in with Apple plug-in (AppleAuth, .Enums, .Interfaces, .Native, .Extensions): no Apple
// service is contacted; it signs in the account named by the setting APPLE_ACCOUNT, and, as the real one, answers
// only from Update(). Not the vendor's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using AppleAuth.Enums;
using AppleAuth.Interfaces;
using UnityEngine;

namespace AppleAuth.Enums
{
    [Flags] public enum LoginOptions { None = 0, IncludeFullName = 1, IncludeEmail = 2 }
    public enum CredentialState { Revoked = 0, Authorized = 1, NotFound = 2, Transferred = 3 }
    public enum AuthorizationErrorCode { Unknown = 1000, Canceled = 1001, InvalidResponse = 1002, NotHandled = 1003, Failed = 1004 }
    public enum PersonNameFormatterStyle { Default, Short, Medium, Long, Abbreviated }
    public enum RealUserStatus { Unsupported = 0, Unknown = 1, LikelyReal = 2 }
}

namespace AppleAuth.Interfaces
{
    public interface IPayloadDeserializer { }
    public interface ICredential { string User { get; } }
    public interface IPersonName
    {
        string NamePrefix { get; }
        string GivenName { get; }
        string MiddleName { get; }
        string FamilyName { get; }
        string NameSuffix { get; }
        string Nickname { get; }
    }
    public interface IAppleIDCredential : ICredential
    {
        byte[] IdentityToken { get; }
        byte[] AuthorizationCode { get; }
        string State { get; }
        string[] AuthorizedScopes { get; }
        IPersonName FullName { get; }
        string Email { get; }
        RealUserStatus RealUserStatus { get; }
    }
    public interface IAppleError
    {
        int Code { get; }
        string Domain { get; }
        string LocalizedDescription { get; }
    }
}

namespace AppleAuth.Native
{
    public class PayloadDeserializer : IPayloadDeserializer { }
}

namespace AppleAuth.Extensions
{
    public static class AppleErrorExtensions
    {
        public static AuthorizationErrorCode GetAuthorizationErrorCode(this IAppleError error) =>
            Enum.IsDefined(typeof(AuthorizationErrorCode), error?.Code ?? 0) ? (AuthorizationErrorCode)error.Code : AuthorizationErrorCode.Unknown;
    }
    public static class PersonNameExtensions
    {
        /// <summary>
        /// usePhoneticRepresentation is ignored. The parts are joined with spaces by the rules
        /// below instead of being formatted by the system's name formatter, as the real plug-in
        /// does.
        /// </summary>
        public static string ToLocalizedString(this IPersonName name, PersonNameFormatterStyle style = PersonNameFormatterStyle.Default, bool usePhoneticRepresentation = false)
        {
            if (name == null) return "";
            var parts = style switch
            {
                PersonNameFormatterStyle.Short => new[] { name.Nickname ?? name.GivenName },
                PersonNameFormatterStyle.Abbreviated => new[] { string.Concat(new[] { name.GivenName, name.FamilyName }.Where(p => !string.IsNullOrEmpty(p)).Select(p => p[..1])) },
                PersonNameFormatterStyle.Long => new[] { name.NamePrefix, name.GivenName, name.MiddleName, name.FamilyName, name.NameSuffix },
                _ => new[] { name.GivenName, name.FamilyName },
            };
            return string.Join(" ", parts.Where(p => !string.IsNullOrEmpty(p)));
        }
    }
}

namespace AppleAuth
{
    public struct AppleAuthLoginArgs
    {
        public readonly LoginOptions Options;
        public readonly string Nonce, State;
        public AppleAuthLoginArgs(LoginOptions options, string nonce = null, string state = null) { Options = options; Nonce = nonce; State = state; }
    }

    public interface IAppleAuthManager
    {
        void LoginWithAppleId(AppleAuthLoginArgs loginArgs, Action<ICredential> successCallback, Action<IAppleError> errorCallback);
        void GetCredentialState(string userId, Action<CredentialState> successCallback, Action<IAppleError> errorCallback);
        void SetCredentialsRevokedCallback(Action<string> credentialsRevokedCallback);
        void Update();
    }

    public class AppleAuthManager : IAppleAuthManager
    {
        sealed class PersonName : IPersonName
        {
            public string NamePrefix { get; init; }
            public string GivenName { get; init; }
            public string MiddleName { get; init; }
            public string FamilyName { get; init; }
            public string NameSuffix { get; init; }
            public string Nickname { get; init; }
        }
        sealed class AppleIDCredential : IAppleIDCredential
        {
            public string User { get; init; }
            public byte[] IdentityToken { get; init; }
            public byte[] AuthorizationCode { get; init; }
            public string State { get; init; }
            public string[] AuthorizedScopes { get; init; }
            public IPersonName FullName { get; init; }
            public string Email { get; init; }
            /// <summary>
            /// Always LikelyReal in this stub; the real credential carries whatever status Apple
            /// reports.
            /// </summary>
            public RealUserStatus RealUserStatus => RealUserStatus.LikelyReal;
        }

        /// <summary>The account that signs in: the setting APPLE_ACCOUNT, else apple.user@example.com.</summary>
        public static string Account { get; set; } =
            Environment.GetEnvironmentVariable("APPLE_ACCOUNT") is { Length: > 0 } a ? a.Trim() : "apple.user@example.com";
        /// <summary>Sign in with Apple exists on iPhone and macOS players only.</summary>
        public static bool IsCurrentPlatformSupported => Application.platform is RuntimePlatform.IPhonePlayer or RuntimePlatform.OSXPlayer;

        readonly List<Action> answers = new();
        Action<string> revokedCallback;

        /// <summary>
        /// The deserializer is ignored here, as there is no native payload to parse.
        /// </summary>
        public AppleAuthManager(IPayloadDeserializer payloadDeserializer) { }

        /// <summary>The stable Apple user id of an account ("000123.<32 hex>.0123" form).</summary>
        public static string UserIdOf(string email)
        {
            var hex = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(email.Trim().ToLowerInvariant()))).ToLowerInvariant();
            return "00" + string.Concat(hex.Take(4).Select(c => (char)('0' + c % 10))) + "." + hex[4..36] + "." + string.Concat(hex.Skip(36).Take(4).Select(c => (char)('0' + c % 10)));
        }

        /// <summary>
        /// Always succeeds: no sign-in sheet is shown and errorCallback is never called. The nonce
        /// is ignored, and the identity token is a plain string rather than the signed JWT Apple
        /// issues. The name and email come back on every sign-in, whereas Apple gives them only on
        /// the first authorization.
        /// </summary>
        public void LoginWithAppleId(AppleAuthLoginArgs loginArgs, Action<ICredential> successCallback, Action<IAppleError> errorCallback)
        {
            var email = Account;
            var words = email.Split('@')[0].Split('.', '_', '-', '+').Where(w => w.Length > 0)
                .Select(w => CultureInfo.InvariantCulture.TextInfo.ToTitleCase(w.ToLowerInvariant())).ToArray();
            var credential = new AppleIDCredential
            {
                User = UserIdOf(email),
                IdentityToken = Encoding.UTF8.GetBytes("apple-identity-token." + Guid.NewGuid().ToString("N")),
                AuthorizationCode = Encoding.UTF8.GetBytes(Guid.NewGuid().ToString("N")),
                State = loginArgs.State,
                AuthorizedScopes = new string[0],
                Email = loginArgs.Options.HasFlag(LoginOptions.IncludeEmail) ? email : null,
                FullName = loginArgs.Options.HasFlag(LoginOptions.IncludeFullName)
                    ? new PersonName { GivenName = words.FirstOrDefault() ?? "", FamilyName = words.Length > 1 ? words[^1] : "" } : null,
            };
            lock (answers) answers.Add(() => successCallback?.Invoke(credential));
        }

        /// <summary>Authorized for the id of the account named by APPLE_ACCOUNT, NotFound for any other id.</summary>
        public void GetCredentialState(string userId, Action<CredentialState> successCallback, Action<IAppleError> errorCallback)
        {
            // Never fails. Revoked and Transferred never occur in this stub, unlike the real
            // plug-in.
            var state = userId == UserIdOf(Account) ? CredentialState.Authorized : CredentialState.NotFound;
            lock (answers) answers.Add(() => successCallback?.Invoke(state));
        }

        /// <summary>
        /// The callback is stored but never called, since nothing is revoked in this stub. The real
        /// plug-in calls it when the user revokes the app's access.
        /// </summary>
        public void SetCredentialsRevokedCallback(Action<string> credentialsRevokedCallback) => revokedCallback = credentialsRevokedCallback;

        /// <summary>Delivers the answers waiting since the last call.</summary>
        public void Update()
        {
            Action[] due;
            lock (answers) { due = answers.ToArray(); answers.Clear(); }
            foreach (var answer in due) answer();
        }
    }
}

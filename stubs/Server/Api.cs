// Stand-in for the app's backend: the /api/v2 endpoints for accounts (sign-up with OTP, login,
// social sign-in, password reset and change, profile and email change, account deletion), upload,
// settings, push setting, reminders and notifications. Field names follow the app's
// [JsonProperty] names in src/Models/APIModel.cs and src/Data.
using System.Text.RegularExpressions;

namespace WOK.Server;

public static partial class Api
{
    delegate IResult Handler(Ctx c);

    static WebApplication app;
    static Store store;

    // Mapping runs under a lock, so each handler captures its own app's store (tests may host several).
    static void Map(string method, string path, bool auth, Handler h)
    {
        var s = store;
        app.MapMethods("/api/v2/" + path, new[] { method }, async (HttpContext http) =>
        {
            var c = new Ctx(http, s);
            await c.ReadAsync();
            lock (s.Sync)
            {
                s.Tick();
                if (!c.Authenticate() && auth) return c.Unauthorized();
                if (c.BadBody) return c.Fail("The request body could not be read.");
                return h(c);
            }
        });
    }

    static void Get(string path, Handler h) => Map("GET", path, true, h);
    static void Post(string path, Handler h) => Map("POST", path, true, h);

    public static void Map(WebApplication web, Store s)
    {
        lock (typeof(Api)) { app = web; store = s; MapAccounts(); MapMisc(); MapBricks(); MapCatalogue(); MapBilling(); }
    }

    // ---- validation shared with the app's own rules (Utilities) ----

    static bool IsEmail(string e) => e != null && Regex.IsMatch(e, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    static bool IsPassword(string p) => p != null && Regex.IsMatch(p, @"^(?=.*[a-z])(?=.*[A-Z])(?=.*\d)(?=.*[@$!%*?&])[A-Za-z\d@$!%*?&]{8,20}$");
    static bool IsName(string n) => n != null && n.Trim().Length is >= 2 and <= 30;
    static bool IsPhone(string p) => p != null && Regex.Replace(p, @"\D", "").Length is >= 8 and <= 18 && Regex.IsMatch(p, @"^\+?[\d\s-]+$");
    const string PasswordRule = "Password must be 8–20 characters with upper & lower letters, numbers & symbols (@$!%*?&).";
    const string NoAccount = "No account exists with this email. Please sign up to create an account.";
    const string BadCode = "The code is incorrect or has expired.";

    static object UserJson(User u, string token) => new
    {
        id = u.Id, full_name = u.FullName, email = u.Email, password = (string)null, phone_number = u.Phone, access_token = token,
        profile_url = u.ProfileUrl, otp = (string)null, notification_enabled = u.NotificationEnabled, role = u.Role,
    };

    static void MapAccounts()
    {
        Map("POST", "auth/signup-with-otp", false, c =>
        {
            var email = Store.Norm(c.Str("email"));
            var name = c.Trim("full_name");
            var phone = c.Trim("phone_number");
            var password = c.Str("password");
            if (!IsEmail(email)) return c.Fail("Please enter a valid email address.");
            if (!IsName(name)) return c.Fail("Full name must be 2–30 characters.");
            if (!IsPhone(phone)) return c.Fail("Please enter a valid phone number.");
            if (!IsPassword(password)) return c.Fail(PasswordRule);
            var u = c.S.FindUser(email);
            if (u is { Verified: true }) return c.Fail("An account with this email already exists. Please log in.");
            u ??= c.S.AddUser(email);
            u.FullName = name; u.Phone = phone; u.Role = c.Trim("role") is { Length: > 0 } r ? r : "INDIVIDUAL";
            u.ProfileUrl = string.IsNullOrWhiteSpace(c.Str("profile_url")) ? null : c.Trim("profile_url");
            u.Password = password;
            c.S.SendOtp(email, "signup");
            return c.Ok($"We've sent a 6-digit code to {email}. Enter it to verify your account.");
        });

        Map("POST", "auth/verify-otp", false, c =>
        {
            var u = c.S.FindUser(c.Str("email"));
            if (u == null) return c.Fail(NoAccount);
            if (u.Verified) return c.Fail("This account is already verified. Please log in.");
            if (!c.S.CheckOtp(u.Email, "signup", c.Str("otp"), true)) return c.Fail(BadCode);
            u.Verified = true;
            c.S.LinkPending(u);
            return c.Ok("Your email has been verified. You can now log in.");
        });

        Map("POST", "auth/resend-otp", false, c =>
        {
            var u = c.S.FindUser(c.Str("email"));
            if (u == null) return c.Fail(NoAccount);
            c.S.SendOtp(u.Email, c.S.PendingPurpose(u.Email) ?? (u.Verified ? "reset" : "signup"));
            return c.Ok($"A new code has been sent to {u.Email}.");
        });

        Map("POST", "auth/login", false, c =>
        {
            var u = c.S.FindUser(c.Str("email"));
            if (u == null) return c.Fail(NoAccount);
            if (u.Password == null) return c.Fail("This account signs in with Google or Apple. Please use that button, or reset your password.");
            if (u.Password != c.Str("password")) return c.Fail("The password you entered is incorrect.");
            if (!u.Verified) return c.Fail("This email hasn't been verified yet. Sign up again with it to get a new code.");
            var token = c.S.IssueToken(u, c.Str("device_id"), c.Str("firebase_token"), c.Int("platform"));
            return c.Ok("Logged in successfully.", new { user = UserJson(u, token) });
        });

        Map("POST", "auth/social-signin", false, c =>
        {
            var id = c.Trim("social_id");
            var type = c.Int("social_type");
            if (string.IsNullOrEmpty(id)) return c.Fail("The sign-in did not include an account id.");
            if (type is not (1 or 2)) return c.Fail("Unknown sign-in provider (social_type must be 1 Google or 2 Apple).");
            var u = c.S.Users.Values.FirstOrDefault(x => x.Social.TryGetValue(type, out var sid) && sid == id);
            if (u == null)
            {
                var email = Store.Norm(c.Str("email"));
                if (!IsEmail(email)) return c.Fail("Your email address is needed the first time you sign in.");
                u = c.S.FindUser(email) ?? c.S.AddUser(email);
                u.Social[type] = id;
                if (string.IsNullOrEmpty(u.FullName)) u.FullName = c.Trim("full_name") is { Length: > 0 } n ? n : email.Split('@')[0];
                if (!u.Verified) { u.Verified = true; c.S.LinkPending(u); }
            }
            var token = c.S.IssueToken(u, c.Str("device_id"), c.Str("firebase_token"), c.Int("platform"));
            return c.Ok("Logged in successfully.", new { user = UserJson(u, token) });
        });

        Post("auth/logout", c => { c.S.Sessions.Remove(c.Token); return c.Ok("You have been logged out."); });

        Map("POST", "auth/forgot-password", false, c =>
        {
            var u = c.S.FindUser(c.Str("email"));
            if (u == null) return c.Fail(NoAccount);
            c.S.SendOtp(u.Email, "reset");
            return c.Ok($"We've sent a code to {u.Email} to reset your password.");
        });

        Map("POST", "auth/verify-reset-otp", false, c =>
        {
            var u = c.S.FindUser(c.Str("email"));
            if (u == null) return c.Fail(NoAccount);
            return c.S.CheckOtp(u.Email, "reset", c.Str("otp"), false) ? c.Ok("Code verified. Please choose a new password.") : c.Fail(BadCode);
        });

        Map("POST", "auth/reset-password", false, c =>
        {
            var u = c.S.FindUser(c.Str("email"));
            if (u == null) return c.Fail(NoAccount);
            var password = c.Str("new_password");
            if (!IsPassword(password)) return c.Fail(PasswordRule);
            if (!c.S.CheckOtp(u.Email, "reset", c.Str("otp"), true)) return c.Fail(BadCode);
            u.Password = password;
            u.Verified = true;
            c.S.EndSessions(u);
            return c.Ok("Your password has been reset. Please log in with your new password.");
        });

        Post("auth/change-password", c =>
        {
            var u = c.User;
            var current = c.Str("current_password");
            var next = c.Str("new_password");
            if (u.Password != null && u.Password != current) return c.Fail("Incorrect current password.");
            if (current == next) return c.Fail("New password can’t be same as current password.");
            if (!IsPassword(next)) return c.Fail(PasswordRule);
            u.Password = next;
            c.S.EndSessions(u, c.Token);
            return c.Ok("Your password has been updated.");
        });

        Post("auth/update-profile", c =>
        {
            var u = c.User;
            string name = c.Trim("full_name"), phone = c.Trim("phone_number"), url = c.Trim("profile_url"), password = c.Str("password");
            var email = Store.Norm(c.Str("email"));
            if (!string.IsNullOrEmpty(name) && !IsName(name)) return c.Fail("Full name must be 2–30 characters.");
            if (!string.IsNullOrEmpty(phone) && !IsPhone(phone)) return c.Fail("Please enter a valid phone number.");
            bool newPassword = !string.IsNullOrEmpty(password) && password != u.Password;
            if (newPassword && !IsPassword(password)) return c.Fail(PasswordRule);
            bool newEmail = !string.IsNullOrEmpty(email) && email != u.Email;
            if (newEmail && !IsEmail(email)) return c.Fail("Please enter a valid email address.");
            if (newEmail && c.S.FindUser(email) != null) return c.Fail("This email is already used by another account.");
            if (!string.IsNullOrEmpty(name)) u.FullName = name;
            if (!string.IsNullOrEmpty(phone)) u.Phone = phone;
            if (!string.IsNullOrEmpty(url)) u.ProfileUrl = url;
            if (newPassword) { u.Password = password; c.S.EndSessions(u, c.Token); }
            if (newEmail) { u.PendingEmail = email; c.S.SendOtp(email, "change-email"); }
            return c.Ok(newEmail ? $"We've sent a code to {email}. Enter it to confirm your new email." : "Profile updated successfully.",
                new { profile = new { otp_sent = newEmail }, user = UserJson(u, c.Token) });
        });

        Post("auth/verify-change-email-otp", c =>
        {
            var u = c.User;
            var pending = u.PendingEmail;
            if (pending == null) return c.Fail("There is no email change waiting to be confirmed.");
            var email = Store.Norm(c.Str("email"));
            if (!string.IsNullOrEmpty(email) && email != pending) return c.Fail($"The code was sent to {pending}, not {email}.");
            if (!c.S.CheckOtp(pending, "change-email", c.Str("otp"), true)) return c.Fail(BadCode);
            if (c.S.FindUser(pending) != null) return c.Fail("This email is already used by another account.");
            u.Email = pending;
            u.PendingEmail = null;
            if (IsName(c.Str("full_name"))) u.FullName = c.Trim("full_name");
            if (IsPhone(c.Str("phone_number"))) u.Phone = c.Trim("phone_number");
            if (!string.IsNullOrWhiteSpace(c.Str("profile_url"))) u.ProfileUrl = c.Trim("profile_url");
            c.S.LinkPending(u);
            return c.Ok("Your email has been changed.", new { user = UserJson(u, c.Token) });
        });

        Post("auth/resend-change-email-otp", c =>
        {
            var pending = c.User.PendingEmail;
            if (pending == null) return c.Fail("There is no email change waiting to be confirmed.");
            var email = Store.Norm(c.Str("new_email"));
            if (!string.IsNullOrEmpty(email) && email != pending) return c.Fail($"The pending change is to {pending}, not {email}.");
            c.S.SendOtp(pending, "change-email");
            return c.Ok($"A new code has been sent to {pending}.");
        });

        Get("auth/profile", c => c.Ok("Profile", new { user = UserJson(c.User, c.Token) }));

        Post("auth/delete-account/send-otp", c =>
        {
            c.S.SendOtp(c.User.Email, "delete");
            return c.Ok($"We've sent a code to {c.User.Email} to confirm deleting your account.");
        });

        Post("auth/delete-account", c =>
        {
            if (!c.S.CheckOtp(c.User.Email, "delete", c.Str("otp"), true)) return c.Fail(BadCode);
            c.S.DeleteUser(c.User);
            return c.Ok("Your account has been deleted.");
        });
    }

    static void MapMisc()
    {
        // The app sends no Authorization header with uploads (APIModel.Upload).
        Map("POST", "upload", false, c =>
        {
            if (!c.Files.TryGetValue("file", out var f) || f.Data.Length == 0) return c.Fail("Please attach a file in the \"file\" field.");
            var url = c.S.SaveUpload(f.Data, f.Name);
            return c.Ok("File uploaded.", new { uploads = new { url = c.Abs(url), originalName = f.Name } });
        });

        Map("GET", "settings/urls", false, c => c.Ok("Settings", new
        {
            privacy_policy_url = c.Abs("/privacy-policy"), terms_url = c.Abs("/terms-and-conditions"),
            app_version = new[] { "desktop", "android", "ios" }.Select(d => new
            {
                id = "version-" + d, version = c.S.AppVersion, device_type = d,
                normal_message = "A new version of the app is available.", force_message = "Please update the app to continue.",
                force_update = false, store_url = c.Abs("/"),
            }),
        }));

        Post("user-setting/notification", c =>
        {
            var v = c.Int("notification_enabled", -1);
            if (v is not (0 or 1)) return c.Fail("notification_enabled must be 0 or 1.");
            c.User.NotificationEnabled = v;
            return c.Ok(v == 1 ? "Push notifications are on." : "Push notifications are off.", new { notification_enabled = v });
        });

        // ---- reminders ----
        object R(Reminder r) => new { id = r.Id, label = r.Label, note = r.Note, notify_at = r.NotifyAt, timezone = r.TimeZone };
        string Check(Ctx c)
        {
            var label = c.Trim("label");
            var note = c.Trim("note");
            if (label == null || label.Length is < 2 or > 30) return "Title must be 2–30 characters.";
            if (note == null || note.Length is < 2 or > 200) return "Note must be 2–200 characters.";
            return c.Long("notify_at") <= 0 ? "Please choose a date and time for the reminder." : null;
        }
        void Fill(Ctx c, Reminder r)
        {
            r.Label = c.Trim("label"); r.Note = c.Trim("note"); r.NotifyAt = c.Long("notify_at");
            r.Fired = r.NotifyAt <= c.S.Now;
            if (c.Body.ContainsKey("timezone")) r.TimeZone = c.Str("timezone");
        }
        Get("reminders", c => c.Ok("Reminders", new
        {
            reminders = c.S.Reminders.Where(r => r.UserId == c.User.Id).OrderBy(r => r.NotifyAt).Select(R),
        }));
        Post("reminders", c =>
        {
            if (Check(c) is { } error) return c.Fail(error);
            var r = new Reminder { UserId = c.User.Id };
            Fill(c, r);
            c.S.Reminders.Add(r);
            return c.Ok("Reminder added.", new { reminder = R(r) });
        });
        Post("reminders/{id}", c =>
        {
            var r = c.S.Reminders.Find(x => x.Id == c.Route("id") && x.UserId == c.User.Id);
            if (r == null) return c.Fail("Reminder not found.", 404);
            if (Check(c) is { } error) return c.Fail(error);
            Fill(c, r);
            return c.Ok("Reminder updated.", new { reminder = R(r) });
        });
        Map("DELETE", "reminders/{id}", true, c =>
        {
            var n = c.S.Reminders.RemoveAll(x => x.Id == c.Route("id") && x.UserId == c.User.Id);
            return n == 0 ? c.Fail("Reminder not found.", 404) : c.Ok("Reminder deleted.");
        });

        // ---- notifications ("" or no id = all of the user's) ----
        List<Notification> Pick(Ctx c, out bool found)
        {
            var id = c.Str("id");
            var mine = c.S.Notifications.Where(n => n.UserId == c.User.Id).ToList();
            var pick = string.IsNullOrEmpty(id) ? mine : mine.Where(n => n.Id == id).ToList();
            found = string.IsNullOrEmpty(id) || pick.Count > 0;
            return pick;
        }
        Get("notifications", c => c.Ok("Notifications", new
        {
            notifications = c.S.Notifications.Where(n => n.UserId == c.User.Id).OrderByDescending(n => n.CreatedAt)
                .Select(n => new { id = n.Id, title = n.Title, desc = n.Desc, status = n.Read ? 1 : 0, created_at = n.CreatedAt }),
        }));
        Post("notifications/mark-read", c =>
        {
            var pick = Pick(c, out var found);
            if (!found) return c.Fail("Notification not found.", 404);
            pick.ForEach(n => n.Read = true);
            return c.Ok(pick.Count == 1 ? "Notification marked as read." : "All notifications marked as read.");
        });
        Map("DELETE", "notifications", true, c =>
        {
            var pick = Pick(c, out var found);
            if (!found) return c.Fail("Notification not found.", 404);
            c.S.Notifications.RemoveAll(pick.Contains);
            return c.Ok(pick.Count == 1 ? "Notification deleted." : "All notifications cleared.");
        });
    }
}

// Stand-in for the app's backend: the in-memory store that replaces the real server's database
// (accounts, sessions, one-time codes, pings a.k.a. bricks, reminders, notifications, subscriptions,
// uploads, checkouts) and the mail it would send, which is printed to the console instead.
// Tests reach it in-process: GrantPings and SetSubscription are the only ways to get pings or a
// subscription, since billing here never takes a payment.
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace WOK.Server;

public class User
{
    public string Id = Store.NewId(), Email, FullName, Phone, ProfileUrl, Role = "INDIVIDUAL", PendingEmail;
    public string Password;
    public bool Verified, HadSubscription;
    public int NotificationEnabled = 1;
    public long CreatedAt;
    public Dictionary<int, string> Social = new(); // social_type (1 Google, 2 Apple) -> social_id
    public Subscription Sub;
}

public class Session { public string Token, UserId, DeviceId, FirebaseToken; public int Platform; public long CreatedAt; }

public class Subscription
{
    public string PlanId, Status = "active", PendingPlanId; // status: trial | active | expired | unsubscribed
    public int Provider = 2, Platform = 2;                 // provider 2 = Stripe (web checkout)
    public long StartedAt, TrialEnd;
    public bool IsLive => Status == "active" || Status == "trial";
}

public class BulkRecipient { public string Email, First, Last, UserId; }

/// <summary>One ping. It is minted into an owner's "owned" list, and sending moves it (same id and
/// code) to the sender's "gifted" list and the recipient's "received" list; opening it pins it to the wall.</summary>
public class Brick
{
    public string Id = Store.NewId(), Code, OwnerId, BrickType = "PURCHASED";
    public long CreatedAt, SentAt, SendAt, ReceivedAt, WallAt;
    public bool Sent, Delivered, OnWall, IsPrivate;
    public string SenderId, SenderName, SenderEmail, RecipientId, RecipientEmail, RecipientFirst, RecipientLast, Phone,
        Message, CategoryId, AnimationId, Img, Thumb, Timezone, DeliveryMethod, OrganizationId, LabelId;
    public List<BulkRecipient> Bulk = new();
    public Dictionary<string, int> Reactions = new(); // user id -> 1 like, 2 love, 3 cheer
    public HashSet<string> ReportedBy = new();
    public bool Quarantined => ReportedBy.Count > 0;
    public string RecipientName => OrganizationId != null
        ? string.Join(", ", Bulk.Select(r => $"{r.First} {r.Last}".Trim()))
        : $"{RecipientFirst} {RecipientLast}".Trim();
    /// <summary>The user who decides its visibility: the recipient, or the sender for a business ping.</summary>
    public string OwnerOnWall => OrganizationId != null ? SenderId : RecipientId;
}

public class Reminder { public string Id = Store.NewId(), UserId, Label, Note, TimeZone; public long NotifyAt; public bool Fired; }
public class Notification { public string Id = Store.NewId(), UserId, Title, Desc; public bool Read; public long CreatedAt; }
public class UploadFile { public byte[] Data; public string Name, ContentType; }
public class Checkout { public string Id = Store.NewId(), UserId, Kind, ProductId, OrganizationCode; public int Quantity; public long CreatedAt; }
public record Mail(string To, string Text, string Otp);
record Otp(string Email, string Purpose, string Code, long Expires);

public class Store
{
    public readonly object Sync = new();
    /// <summary>The server's clock; a test may replace it to move time (scheduled pings, reminders, trials).</summary>
    public Func<DateTimeOffset> Clock = () => DateTimeOffset.UtcNow;
    /// <summary>The app version settings/urls announces: the setting WOK_APP_VERSION, else the app's own (above it, the app asks for an update).</summary>
    public string AppVersion = Environment.GetEnvironmentVariable("WOK_APP_VERSION") is { Length: > 0 } v ? v : Catalogue.DesktopVersion;
    /// <summary>Where the mails go; the console by default.</summary>
    public Action<string> Print = Console.WriteLine;
    public readonly Dictionary<string, User> Users = new();
    public readonly Dictionary<string, Session> Sessions = new();
    public readonly Dictionary<string, Brick> Bricks = new();
    public readonly List<Reminder> Reminders = new();
    public readonly List<Notification> Notifications = new();
    public readonly Dictionary<string, UploadFile> Uploads = new();
    public readonly Dictionary<string, Checkout> Checkouts = new();
    public readonly List<Mail> Outbox = new();
    readonly List<Otp> otps = new();
    const int OtpSeconds = 600;

    public long Now => Clock().ToUnixTimeSeconds();
    public static string NewId() => Guid.NewGuid().ToString("N");
    public static string Norm(string email) => email?.Trim().ToLowerInvariant();

    // ---- test-facing API ----

    public User FindUser(string email) { lock (Sync) return Users.Values.FirstOrDefault(u => u.Email == Norm(email)); }

    /// <summary>Adds count pings to the user's owned list (type e.g. "PURCHASED" or "FREE").</summary>
    public List<Brick> GrantPings(string email, int count, string type = "PURCHASED")
    {
        lock (Sync)
        {
            var u = FindUser(email) ?? throw new ArgumentException($"No account for {email}");
            return Enumerable.Range(0, count).Select(_ => Mint(u, type)).ToList();
        }
    }

    /// <summary>Gives the user a subscription to a plan (id, unique_key or name; null removes it).
    /// status: "active", "trial", "expired" or "unsubscribed"; provider 2 = Stripe, which the app may change/cancel.</summary>
    public void SetSubscription(string email, string plan, string status = "active", int provider = 2, DateTimeOffset? trialEnd = null)
    {
        lock (Sync)
        {
            var u = FindUser(email) ?? throw new ArgumentException($"No account for {email}");
            if (plan == null) { u.Sub = null; return; }
            var p = Catalogue.PlanOf(plan) ?? throw new ArgumentException($"No plan {plan}");
            u.Sub = new Subscription
            {
                PlanId = p.Id, Status = status, Provider = provider, StartedAt = Now,
                TrialEnd = status == "trial" ? (trialEnd ?? Clock().AddDays(p.TrialDays)).ToUnixTimeSeconds() : 0,
            };
            u.HadSubscription = true;
        }
    }

    /// <summary>The latest one-time code mailed to this address, or null.</summary>
    public string LastOtp(string email) { lock (Sync) return Outbox.LastOrDefault(m => m.To == Norm(email) && m.Otp != null)?.Otp; }

    // ---- mail and one-time codes ----

    public void Mail(string to, string text, string otp = null)
    {
        Outbox.Add(new Mail(to, text, otp));
        Print($"MAIL to {to}: {text}");
    }

    public string SendOtp(string email, string purpose)
    {
        email = Norm(email);
        var code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
        otps.RemoveAll(o => o.Email == email && o.Purpose == purpose);
        otps.Add(new Otp(email, purpose, code, Now + OtpSeconds));
        var why = purpose switch
        {
            "signup" => "verify your new account", "reset" => "reset your password",
            "change-email" => "confirm this as your new email", "delete" => "confirm deleting your account", _ => purpose,
        };
        Mail(email, $"your OTP is {code} (to {why}; valid for {OtpSeconds / 60} minutes)", code);
        return code;
    }

    /// <summary>The purpose of the last code mailed to the address that is still pending (sign-up, reset, deletion), or null.</summary>
    public string PendingPurpose(string email) => otps.LastOrDefault(o => o.Email == Norm(email))?.Purpose;

    public bool CheckOtp(string email, string purpose, string code, bool consume)
    {
        email = Norm(email);
        var o = otps.FirstOrDefault(x => x.Email == email && x.Purpose == purpose);
        if (o == null || o.Expires < Now || code?.Trim() != o.Code) return false;
        if (consume) otps.Remove(o);
        return true;
    }

    // ---- accounts and sessions ----

    public User AddUser(string email)
    {
        var u = new User { Email = Norm(email), CreatedAt = Now };
        Users[u.Id] = u;
        return u;
    }

    public string IssueToken(User u, string deviceId, string firebaseToken, int platform)
    {
        var s = new Session { Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant(), UserId = u.Id,
            DeviceId = deviceId, FirebaseToken = firebaseToken, Platform = platform, CreatedAt = Now };
        Sessions[s.Token] = s;
        return s.Token;
    }

    public User UserForToken(string token) =>
        token != null && Sessions.TryGetValue(token, out var s) && Users.TryGetValue(s.UserId, out var u) ? u : null;

    public void EndSessions(User u, string except = null)
    {
        foreach (var t in Sessions.Values.Where(s => s.UserId == u.Id && s.Token != except).Select(s => s.Token).ToList()) Sessions.Remove(t);
    }

    /// <summary>Pings sent to an address before it had an account reach it once it is verified.</summary>
    public void LinkPending(User u)
    {
        foreach (var b in Bricks.Values)
        {
            if (b.Sent && b.RecipientId == null && b.RecipientEmail == u.Email) { b.RecipientId = u.Id; if (b.Delivered) NotifyReceived(b, u); }
            foreach (var r in b.Bulk.Where(r => r.UserId == null && r.Email == u.Email)) { r.UserId = u.Id; NotifyReceived(b, u); }
        }
    }

    public void DeleteUser(User u)
    {
        EndSessions(u);
        Users.Remove(u.Id);
        otps.RemoveAll(o => o.Email == u.Email);
        Reminders.RemoveAll(r => r.UserId == u.Id);
        Notifications.RemoveAll(n => n.UserId == u.Id);
        foreach (var b in Bricks.Values.ToList())
        {
            if (!b.Sent && b.OwnerId == u.Id) { Bricks.Remove(b.Id); continue; }
            if (b.SenderId == u.Id) b.SenderId = null;
            if (b.RecipientId == u.Id) { b.RecipientId = null; b.RecipientEmail = null; }
            foreach (var r in b.Bulk.Where(r => r.UserId == u.Id)) { r.UserId = null; r.Email = null; }
            b.Reactions.Remove(u.Id);
        }
    }

    // ---- pings ----

    const string CodeChars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

    public string NewCode()
    {
        while (true)
        {
            var code = new string(Enumerable.Range(0, 8).Select(_ => CodeChars[RandomNumberGenerator.GetInt32(CodeChars.Length)]).ToArray());
            if (!Bricks.Values.Any(b => b.Code == code)) return code;
        }
    }

    public Brick Mint(User owner, string type)
    {
        var b = new Brick { Code = NewCode(), OwnerId = owner?.Id, BrickType = type, CreatedAt = Now };
        Bricks[b.Id] = b;
        return b;
    }

    public IEnumerable<Brick> Owned(User u) => Bricks.Values.Where(b => !b.Sent && b.OwnerId == u.Id);
    public IEnumerable<Brick> Gifted(User u) =>
        Bricks.Values.Where(b => b.Sent && b.SenderId == u.Id && b.OrganizationId == null && b.RecipientId != u.Id);
    public IEnumerable<Brick> Received(User u) =>
        Bricks.Values.Where(b => b.Delivered && (b.RecipientId == u.Id || b.Bulk.Any(r => r.UserId == u.Id)));

    public bool IsUnlimited(User u) => u.Sub is { IsLive: true } s && Catalogue.PlanOf(s.PlanId)?.Unlimited == true;

    public bool IsParticipant(Brick b, User u) =>
        u != null && (b.SenderId == u.Id || b.RecipientId == u.Id || b.Bulk.Any(r => r.UserId == u.Id));

    public void Notify(string userId, string title, string desc) =>
        Notifications.Add(new Notification { UserId = userId, Title = title, Desc = desc, CreatedAt = Now });

    public void NotifyReceived(Brick b, User to)
    {
        var from = b.OrganizationId != null ? $"{b.SenderName} via {Catalogue.OrgOf(b.OrganizationId)?.Name}" : b.SenderName;
        Notify(to.Id, "You've received a Ping!", $"{from} sent you Ping #{b.Code}.");
    }

    /// <summary>Runs before every request: delivers scheduled pings, fires reminders, ends trials.</summary>
    public void Tick()
    {
        long now = Now;
        foreach (var b in Bricks.Values.Where(b => b.Sent && !b.Delivered && b.SendAt <= now))
        {
            b.Delivered = true;
            b.ReceivedAt = now;
            if (b.RecipientId != null && Users.TryGetValue(b.RecipientId, out var to))
            {
                NotifyReceived(b, to);
                if (b.RecipientId != b.SenderId) Mail(to.Email, $"{b.SenderName} sent you a Ping (#{b.Code}). Open the app to see it.");
            }
            else if (b.RecipientEmail != null)
                Mail(b.RecipientEmail, $"{b.SenderName} sent you a Ping (#{b.Code}). Sign up with this email address to receive it.");
        }
        foreach (var r in Reminders.Where(r => !r.Fired && r.NotifyAt <= now))
        {
            r.Fired = true;
            Notify(r.UserId, $"Reminder: {r.Label}", r.Note);
            if (Users.TryGetValue(r.UserId, out var u)) Mail(u.Email, $"Reminder: {r.Label} - {r.Note}");
        }
        foreach (var u in Users.Values.Where(u => u.Sub is { Status: "trial" } s && s.TrialEnd > 0 && s.TrialEnd < now)) u.Sub.Status = "expired";
    }

    // ---- uploads ----

    public string SaveUpload(byte[] data, string originalName)
    {
        var (ext, type) = data.Length > 3 && data[0] == 0x89 && data[1] == 0x50 ? (".png", "image/png")
            : data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8 ? (".jpg", "image/jpeg")
            : (Path.GetExtension(originalName ?? "").ToLowerInvariant() is { Length: > 1 and < 6 } e && Regex.IsMatch(e, @"^\.[a-z0-9]+$") ? e : ".bin",
               "application/octet-stream");
        var name = NewId() + ext;
        Uploads[name] = new UploadFile { Data = data, Name = originalName, ContentType = type };
        return "/uploads/" + name;
    }

    // ---- moderation ----

    static readonly string[] Banned = { "fuck", "shit", "bitch", "bastard", "asshole", "cunt", "whore", "slut", "dickhead", "motherfucker" };

    public static bool IsClean(string text) =>
        !Regex.Split((text ?? "").ToLowerInvariant(), @"[^a-z]+").Any(w => Banned.Contains(w) || Banned.Any(b => w.StartsWith(b) && w.Length <= b.Length + 3));
}

// Stand-in for the app's backend: the catalogue the real server would keep in its database
// (occasion categories and their gallery images, gift animations, ping packages, subscription
// plans, businesses with their QR labels and business codes, app settings), kept here as data,
// plus a tiny PNG generator so every image URL in it is served by this server.
using System.IO.Compression;

namespace WOK.Server;

public record Category(string Id, string Name, string ParentId);
public record Animation(string Id, string Name, string Tag);
public record Package(string Id, string Name, string Description, int Qty, double Price, int Discount, string Promo, string Type, string Key, string Color);
public record Plan(string Id, string Name, string Description, int Months, int PerMonth, double Price, int Discount, string Promo,
    int TrialDays, bool Unlimited, string Type, string Key, string TrialIncludes, string Color);
public record Organisation(string Id, string Name, double Lat, double Lng, string LabelId, string[] Codes, string[] CategoryIds, int GallerySize);

public static class Catalogue
{
    public static readonly List<Category> Categories = new()
    {
        new("birthday", "Birthday", null), new("anniversary", "Anniversary", null), new("thank-you", "Thank You", null),
        new("congratulations", "Congratulations", null), new("christmas", "Christmas", null), new("thanksgiving", "Thanksgiving", null),
        new("get-well", "Get Well Soon", null), new("just-because", "Just Because", null),
        new("birthday-kids", "Kids' Birthday", "birthday"), new("birthday-milestone", "Milestone Birthday", "birthday"),
        new("anniversary-wedding", "Wedding Anniversary", "anniversary"), new("christmas-family", "Family Christmas", "christmas"),
    };

    // Tag names are the Addressables keys the app instantiates (GiftAnimationsModel falls back to
    // "Birthday"; "no_animation" skips the animation in SendPingView and MainView).
    public static readonly List<Animation> Animations = new()
    {
        new("anim-none", "No Animation", "no_animation"), new("anim-birthday", "Birthday", "Birthday"),
        new("anim-balloon", "Balloons", "Balloon"), new("anim-balls", "Balls", "Balls"), new("anim-stars", "Stars", "Stars"),
        new("anim-teddybear", "Teddy Bear", "Teddybear"), new("anim-thanksgiving", "Thanksgiving", "Thanksgiving"),
    };

    public static readonly List<Package> Packages = new()
    {
        new("pkg-solo", "Solo Kickoff", "One Ping to get you started.", 1, 0.99, 0, "Try it out", "Solo Kickoff", "com.wok.solo_kickoff", "theme_solo_kickoff"),
        new("pkg-top", "Top Pick", "Five Pings for friends and family.", 5, 3.99, 20, "Most popular", "Top Pick", "com.wok.top_pick", "theme_top_pick"),
        new("pkg-best", "Best Value", "Twelve Pings for the whole year.", 12, 7.99, 33, "Best value", "Best Value", "com.wok.best_value", "theme_best_value"),
    };

    public static readonly List<Plan> Plans = new()
    {
        new("plan-lite", "Ping Lite", "3 Pings every month.", 1, 3, 2.99, 0, "Start small", 7, false, "Monthly", "com.wok.ping_lite", "3 Pings during the trial", "theme_ping_lite"),
        new("plan-plus", "Ping Plus", "10 Pings every month.", 1, 10, 7.99, 15, "Popular", 7, false, "Monthly", "com.wok.ping_plus", "5 Pings during the trial", "theme_ping_plus"),
        new("plan-pro", "Ping Pro", "Unlimited Pings, billed yearly.", 12, 0, 99.99, 30, "Unlimited", 7, true, "Yearly", "com.wok.ping_pro", "Unlimited Pings during the trial", "theme_ping_pro"),
    };

    // The first label is the one the app's QRScanView feeds as its fixed scan.
    public static readonly List<Organisation> Organisations = new()
    {
        new("org-sunrise-cafe", "Sunrise Cafe", 22.9961, 72.4981, "5a88bf7f-4b21-435a-8462-ac7a007832bb", new[] { "SUNRISE10" }, new[] { "birthday", "thank-you", "congratulations" }, 4),
        new("org-riverside-books", "Riverside Books", 23.0225, 72.5714, "lbl-riverside-books", new[] { "READMORE" }, new[] { "birthday", "just-because" }, 3),
        new("org-peak-fitness", "Peak Fitness", 23.0707, 72.5177, "lbl-peak-fitness", new[] { "PEAKFIT" }, new[] { "congratulations", "get-well" }, 3),
        new("org-old-town-bakery", "Old Town Bakery", 21.1702, 72.8311, "lbl-old-town-bakery", new[] { "BAKERY5" }, new[] { "birthday", "anniversary", "christmas" }, 2),
    };

    public const string DesktopVersion = "1.3";

    public static Category CategoryOf(string id) => Categories.Find(c => c.Id == id);
    public static Animation AnimationOf(string id) => Animations.Find(a => a.Id == id);
    public static Package PackageOf(string key) => Packages.Find(p => p.Key == key || p.Id == key);
    public static Plan PlanOf(string key) => Plans.Find(p => p.Key == key || p.Id == key || string.Equals(p.Name, key, StringComparison.OrdinalIgnoreCase));
    public static Organisation OrgOf(string id) => Organisations.Find(o => o.Id == id);
    public static Organisation OrgByLabel(string label) => Organisations.Find(o => o.LabelId == label);
    public static Organisation OrgByCode(string code) =>
        Organisations.Find(o => o.Codes.Any(c => string.Equals(c, code?.Trim(), StringComparison.OrdinalIgnoreCase)));

    public static string IconPath(Category c) => $"/images/icon-{c.Id}.png";
    public static string DefaultImagePath(Category c) => $"/images/default-{c.Id}.png";
    public static string LogoPath(Organisation o) => $"/images/logo-{o.Id}.png";
    public static IEnumerable<string> GalleryPaths(Category c) =>
        Enumerable.Range(1, c.ParentId == null ? 3 : 2).Select(i => $"/images/gallery-{c.Id}-{i}.png");
    public static IEnumerable<string> BespokePaths(Organisation o) =>
        Enumerable.Range(1, o.GallerySize).Select(i => $"/images/bespoke-{o.Id}-{i}.png");

    // Every image name the catalogue hands out; /images/{name}.png serves exactly these.
    static readonly HashSet<string> imageNames = Categories
        .SelectMany(c => GalleryPaths(c).Append(IconPath(c)).Append(DefaultImagePath(c)))
        .Concat(Organisations.SelectMany(o => BespokePaths(o).Append(LogoPath(o))))
        .Concat(new[] { "/images/private-ping.png", "/images/reported-ping.png" }) // the app's placeholders for hidden pings
        .Select(p => Path.GetFileNameWithoutExtension(p)).ToHashSet();
    static readonly Dictionary<string, byte[]> pngs = new();

    public static byte[] Image(string name)
    {
        if (!imageNames.Contains(name)) return null;
        lock (pngs)
        {
            if (pngs.TryGetValue(name, out var png)) return png;
            bool square = name.StartsWith("icon-") || name.StartsWith("logo-");
            int hash = name.Aggregate(17, (h, ch) => unchecked(h * 31 + ch));
            return pngs[name] = Png(square ? 64 : 256, square ? 64 : 128, (byte)(hash >> 16), (byte)(hash >> 8), (byte)hash);
        }
    }

    /// <summary>A valid RGB PNG: a horizontal gradient from the colour to white.</summary>
    public static byte[] Png(int w, int h, byte r, byte g, byte b)
    {
        var raw = new byte[h * (w * 3 + 1)];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
            {
                int i = y * (w * 3 + 1) + 1 + x * 3;
                double t = x / (double)w * 0.6;
                raw[i] = (byte)(r + (255 - r) * t); raw[i + 1] = (byte)(g + (255 - g) * t); raw[i + 2] = (byte)(b + (255 - b) * t);
            }
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        Chunk(png, "IHDR", BigEndian(w).Concat(BigEndian(h)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
        var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
        Chunk(png, "IDAT", z.ToArray());
        Chunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        s.Write(BigEndian(data.Length));
        var td = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        s.Write(td);
        s.Write(BigEndian((int)Crc32(td)));
    }

    static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

    static readonly uint[] crcTable = Enumerable.Range(0, 256).Select(n =>
    {
        uint c = (uint)n;
        for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
        return c;
    }).ToArray();

    static uint Crc32(byte[] data)
    {
        uint c = 0xFFFFFFFFu;
        foreach (var d in data) c = crcTable[(c ^ d) & 0xFF] ^ (c >> 8);
        return c ^ 0xFFFFFFFFu;
    }
}

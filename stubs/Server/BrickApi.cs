// Stand-in for the app's backend: the /api/v2 endpoints for pings (bricks: lists, send, moderation,
// wall with search, details, pin-to-wall, reactions, visibility, reports, business bulk send),
// the catalogue (categories, gallery, animations, packages, plans, businesses, QR labels, business
// codes) and billing, which never takes a payment: checkouts lead to a "payment isn't available" page.
using System.Text.Json;

namespace WOK.Server;

public static partial class Api
{
    // ---- views of a ping, as BrickData (wall/details) and Brick (the user's lists) read them ----

    static Dictionary<string, object> View(Ctx c, Brick b, bool highlighted = false)
    {
        var v = c.User;
        var cat = Catalogue.CategoryOf(b.CategoryId);
        bool participant = c.S.IsParticipant(b, v);
        bool canView = (!b.IsPrivate && !b.Quarantined) || participant;
        var d = new Dictionary<string, object>
        {
            ["id"] = b.Id, ["code"] = b.Code, ["sender_name"] = b.SenderName, ["receiver_name"] = b.RecipientName,
            ["full_name"] = b.RecipientName, ["occasion"] = cat?.Name, ["category_id"] = b.CategoryId,
            ["icon_url"] = cat == null ? null : c.Abs(Catalogue.IconPath(cat)), ["animation_id"] = b.AnimationId,
            ["is_default_bricks"] = 0, ["status"] = 1, ["send_at"] = b.SendAt, ["is_scheduled"] = !b.Delivered,
            ["total_like"] = b.Reactions.Values.Count(r => r == 1), ["total_love"] = b.Reactions.Values.Count(r => r == 2),
            ["total_cheer"] = b.Reactions.Values.Count(r => r == 3), ["my_reaction"] = v != null && b.Reactions.TryGetValue(v.Id, out var mine) ? mine : 0,
            ["is_highlighted"] = highlighted, ["is_approved"] = !b.Quarantined, ["is_owner"] = v != null && b.OwnerOnWall == v.Id,
            ["can_view_content"] = canView, ["is_private"] = b.IsPrivate, ["is_private_placeholder"] = !canView,
            ["is_quarantined"] = b.Quarantined, ["organization_id"] = b.OrganizationId, ["label_id"] = b.LabelId,
        };
        if (canView)
        {
            d["message"] = b.Message; d["img"] = c.Abs(b.Img); d["img_1"] = c.Abs(b.Thumb); d["img_2"] = c.Abs(b.Thumb);
            if (participant) { d["email"] = b.RecipientEmail; d["phone_no"] = b.Phone; }
        }
        if (Catalogue.OrgOf(b.OrganizationId) is { } org)
        {
            d["organization"] = new { id = org.Id, full_name = org.Name, profile_url = c.Abs(Catalogue.LogoPath(org)), role = "ORGANIZATION" };
            d["bulk_recipients"] = b.Bulk.Select(r => new { email = v?.Id == b.SenderId ? r.Email : null, first_name = r.First, last_name = r.Last });
        }
        return d;
    }

    static object Item(Ctx c, Brick b, string list) => new Dictionary<string, object>
    {
        ["id"] = b.Id, ["code"] = b.Code, ["created_at"] = (int)b.CreatedAt, ["status"] = 1,
        ["state"] = list switch
        {
            "received" => b.OrganizationId != null ? "viewed" : b.OnWall ? "opened" : "can_open",
            "gifted" => !b.Delivered ? "scheduled" : b.OnWall ? "opened" : "delivered",
            _ => null,
        },
        ["img_2"] = c.Abs(b.Thumb), ["animation_id"] = b.AnimationId, ["recipient_name"] = b.Sent ? b.RecipientName : null,
        ["sender_name"] = b.SenderName, ["brick_type"] = b.BrickType, ["received_date"] = (int)b.ReceivedAt, ["sent_date"] = (int)b.SentAt,
        ["timezone"] = b.Timezone, ["label_id"] = b.LabelId, ["organization_id"] = b.OrganizationId,
    };

    static (int Page, int Limit) Paging(Ctx c) => (Math.Max(1, c.Int("page", 1)), c.Int("limit", 100) is var l && l > 0 ? l : 100);

    static bool Matches(Brick b, int type, string search) => type switch
    {
        1 => string.Equals(b.Code, search.Trim().TrimStart('#'), StringComparison.OrdinalIgnoreCase),
        2 => Store.Norm(search) is var e && (b.RecipientEmail == e || b.SenderEmail == e),
        3 => b.CategoryId == search || Catalogue.CategoryOf(b.CategoryId)?.ParentId == search,
        _ => false,
    };

    /// <summary>A page of a wall. With a search, the whole wall is still listed but the matches come
    /// first and are highlighted (the app dims the rest); last_brick_codes lists what was sent so far,
    /// and when the app sends it back those pings are skipped instead of counting pages.</summary>
    static IResult Wall(Ctx c, IEnumerable<Brick> wall, bool matchesOnly = false)
    {
        var (page, limit) = Paging(c);
        int type = c.Int("type");
        var search = c.Str("search");
        var ordered = wall.Where(b => b.OnWall).OrderBy(b => b.WallAt).ThenBy(b => b.Code).ToList();
        if (c.Str("sort_order") != "asc") ordered.Reverse();
        var hits = new HashSet<Brick>();
        if (type != 0 && !string.IsNullOrWhiteSpace(search))
        {
            if (type is < 1 or > 3) return c.Fail("Unknown search type (1 code, 2 email, 3 category).");
            hits = ordered.Where(b => Matches(b, type, search)).ToHashSet();
            if (hits.Count == 0)
                return c.Fail(type switch { 1 => $"No Ping found with the code {search}.", 2 => $"No Pings found for {search}.", _ => "No Pings found in this category." });
            ordered = ordered.Where(hits.Contains).Concat(matchesOnly ? Enumerable.Empty<Brick>() : ordered.Where(b => !hits.Contains(b))).ToList();
        }
        var seen = c.List("last_brick_codes");
        var items = (seen.Count > 0 ? ordered.Where(b => !seen.Contains(b.Code)) : ordered.Skip((page - 1) * limit)).Take(limit).ToList();
        return c.Ok(hits.Count > 0 ? $"{hits.Count} matching Ping(s)." : "Wall", new
        {
            bricks = items.Select(b => View(c, b, hits.Contains(b))),
            last_brick_codes = hits.Count > 0 ? seen.Concat(items.Select(b => b.Code)).ToList() : new List<string>(),
        }, Ctx.Page(ordered.Count, page, limit));
    }

    /// <summary>The wall pings of the same owner as the ping with this code (its recipient, or the business), for swiping in details.</summary>
    static IResult ByCode(Ctx c, IEnumerable<Brick> wall)
    {
        var code = c.Str("code")?.Trim().TrimStart('#');
        var b = wall.FirstOrDefault(x => string.Equals(x.Code, code, StringComparison.OrdinalIgnoreCase));
        if (b == null) return c.Fail($"No Ping found with the code {code}.");
        var (page, limit) = Paging(c);
        var same = wall.Where(x => x.OnWall && x != b && (b.OrganizationId != null ? x.OrganizationId == b.OrganizationId : x.RecipientId != null && x.RecipientId == b.RecipientId))
            .OrderByDescending(x => x.WallAt).ToList();
        return c.Ok("Pings", new { bricks = same.Skip((page - 1) * limit).Take(limit).Select(x => View(c, x)) }, Ctx.Page(same.Count, page, limit));
    }

    static IEnumerable<Brick> MainWall(Ctx c) => c.S.Bricks.Values.Where(b => b.OrganizationId == null && b.Sent);
    static IEnumerable<Brick> OrgWall(Ctx c, string orgId) => c.S.Bricks.Values.Where(b => b.OrganizationId != null && (orgId == null || b.OrganizationId == orgId));
    static bool CanSee(Ctx c, Brick b) => b.Sent && (b.OnWall || c.S.IsParticipant(b, c.User));

    static string StoreImage(Ctx c, string field) =>
        c.Files.TryGetValue(field, out var f) && f.Data.Length > 0 ? c.S.SaveUpload(f.Data, f.Name) : null;

    static void MapBricks()
    {
        Get("bricks", c =>
        {
            var u = c.User;
            var type = c.Query("type");
            IEnumerable<Brick> list = type switch { "owned" => c.S.Owned(u), "received" => c.S.Received(u), "gifted" => c.S.Gifted(u), _ => null };
            if (list == null) return c.Fail("type must be owned, received or gifted.");
            Func<Brick, long> key = type switch { "received" => b => b.ReceivedAt, "gifted" => b => b.SentAt, _ => b => b.CreatedAt };
            var sorted = c.Query("sort_order") == "desc" ? list.OrderByDescending(key).ThenByDescending(b => b.Code) : list.OrderBy(key).ThenBy(b => b.Code);
            return c.Ok("Pings", new
            {
                bricks = sorted.Select(b => Item(c, b, type)),
                stats = new { owned_pings_count = c.S.Owned(u).Count(), gifted_pings_count = c.S.Gifted(u).Count(), received_pings_count = c.S.Received(u).Count() },
                is_unlimited = c.S.IsUnlimited(u),
            });
        });

        Post("bricks/moderate-content", c =>
        {
            var message = c.Trim("message");
            if (string.IsNullOrEmpty(message)) return c.Fail("Please enter your personal message.");
            return Store.IsClean(message)
                ? c.Ok("The message is fine.", new { is_allowed = true })
                : c.Ok("Personal message contains inappropriate language. Please change it.", new { is_allowed = false });
        });

        Post("bricks/send", c =>
        {
            var u = c.User;
            var id = c.Str("id");
            var b = string.IsNullOrEmpty(id) ? c.S.Owned(u).OrderBy(x => x.CreatedAt).FirstOrDefault() : c.S.Owned(u).FirstOrDefault(x => x.Id == id);
            if (b == null)
                return c.Fail(string.IsNullOrEmpty(id) || !c.S.Bricks.ContainsKey(id) ? "You don't have any Pings to send. Please buy Pings first." : "This Ping is not yours to send, or it was already sent.");
            var receiverId = c.Trim("receiver_id");
            bool self = !string.IsNullOrEmpty(receiverId);
            if (self && receiverId != u.Id) return c.Fail("A Ping can only be sent to yourself by id; to send it to someone else, give their email.");
            var email = self ? u.Email : Store.Norm(c.Str("email"));
            string first = c.Trim("first_name"), last = c.Trim("last_name"), message = c.Trim("message");
            if (!self && !IsEmail(email)) return c.Fail("Please enter a valid email address.");
            if (!self && email == u.Email) return c.Fail("You cannot enter your own email address. Please enter a different email.");
            if (!self && (first == null || first.Length is < 2 or > 15)) return c.Fail("First name must be 2–15 characters.");
            if (string.IsNullOrEmpty(message)) return c.Fail("Please enter your personal message.");
            if (message.Length > 200) return c.Fail("Message must not exceed 200 characters.");
            if (!Store.IsClean(message)) return c.Fail("Personal message contains inappropriate language. Please change it.");
            var category = c.Str("category_id");
            if (!string.IsNullOrEmpty(category) && Catalogue.CategoryOf(category) == null) return c.Fail("Please choose an occasion from the list.");
            var anim = c.Str("animation_id");
            if (!string.IsNullOrEmpty(anim) && Catalogue.AnimationOf(anim) == null) return c.Fail("Please choose an animation from the list.");
            var img = StoreImage(c, "img");
            if (img == null) return c.Fail("Please choose image.");
            var schedule = c.Long("schedule_date");
            var names = (u.FullName ?? "").Split(' ', 2);
            var recipient = self ? u : c.S.FindUser(email);
            b.Sent = true; b.SentAt = c.S.Now; b.SendAt = !self && schedule > c.S.Now ? schedule : c.S.Now;
            b.SenderId = u.Id; b.SenderName = u.FullName; b.SenderEmail = u.Email;
            b.RecipientId = recipient?.Id; b.RecipientEmail = email;
            b.RecipientFirst = self ? names[0] : first; b.RecipientLast = self ? names.ElementAtOrDefault(1) : last;
            b.Phone = c.Trim("phone_no"); b.Message = message; b.CategoryId = category; b.AnimationId = anim;
            b.Img = img; b.Thumb = StoreImage(c, "img_1") ?? img; b.DeliveryMethod = c.Str("delivery_method");
            b.Timezone = b.SendAt > b.SentAt ? c.Str("timezone") : null;
            c.S.Tick(); // delivers it now unless scheduled
            var when = b.Delivered ? "" : $" It will be delivered on {DateTimeOffset.FromUnixTimeSeconds(b.SendAt):dd MMM yyyy HH:mm} UTC.";
            return c.Ok(self ? "Your Ping is ready to open." : $"Your Ping #{b.Code} has been sent to {b.RecipientName}.{when}",
                new { send_ping_info = new { is_self = self, brick = View(c, b) } });
        });

        Post("bricks/wall-v2", c => Wall(c, MainWall(c)));
        Post("bricks/search", c => Wall(c, MainWall(c), matchesOnly: true));
        Get("bricks/wall", c => Wall(c, MainWall(c)));
        Post("bricks/by-code", c => ByCode(c, MainWall(c)));

        Get("bricks/{id}", c =>
        {
            var b = c.S.Bricks.GetValueOrDefault(c.Route("id"));
            return b != null && CanSee(c, b) ? c.Ok("Ping", new { bricks = View(c, b) }) : c.Fail("Ping not found.", 404);
        });

        Post("bricks/{id}/pin-to-wall", c =>
        {
            var b = c.S.Bricks.GetValueOrDefault(c.Route("id"));
            if (b == null || !b.Delivered || b.OrganizationId != null || b.RecipientId != c.User.Id) return c.Fail("Only the recipient can attach this Ping to the wall.");
            if (b.OnWall) return c.Fail("This Ping is already on the wall.");
            b.OnWall = true; b.WallAt = c.S.Now; b.IsPrivate = c.Bool("is_private");
            return c.Ok(b.IsPrivate ? "Your Ping is on the wall, visible only to you and the sender." : "Your Ping is on the wall for everyone to see.", new { bricks = View(c, b) });
        });

        Post("bricks/reaction", c =>
        {
            var b = c.S.Bricks.GetValueOrDefault(c.Str("id") ?? "");
            var r = c.Int("reaction");
            if (r is < 1 or > 3) return c.Fail("Unknown reaction (1 like, 2 love, 3 cheer).");
            if (b == null || !b.OnWall || !(bool)View(c, b)["can_view_content"]) return c.Fail("Ping not found.");
            if (b.Quarantined) return c.Fail("This Ping has been reported and can't receive reactions.");
            b.Reactions[c.User.Id] = r;
            if (b.OwnerOnWall is { } owner && owner != c.User.Id)
                c.S.Notify(owner, "New reaction", $"{c.User.FullName} reacted to your Ping #{b.Code}.");
            var v = View(c, b);
            return c.Ok("Thanks for your reaction!", new { id = b.Id, reaction = r, total_like = v["total_like"], total_love = v["total_love"], total_cheer = v["total_cheer"] });
        });

        Post("bricks/{id}/visibility", c =>
        {
            var b = c.S.Bricks.GetValueOrDefault(c.Route("id"));
            if (b == null || !b.OnWall || b.OwnerOnWall != c.User.Id) return c.Fail("Only the Ping's owner can change its visibility.");
            b.IsPrivate = c.Bool("is_private");
            var msg = b.IsPrivate ? "Your Ping is now private." : "Your Ping is now public.";
            return c.Ok(msg, new { id = b.Id, code = b.Code, is_private = b.IsPrivate, visibility_message = msg });
        });

        Post("brick-reports", c =>
        {
            var b = c.S.Bricks.GetValueOrDefault(c.Str("brick_id") ?? "");
            if (b == null || !b.OnWall) return c.Fail("Ping not found.");
            if (c.S.IsParticipant(b, c.User)) return c.Fail("You can't report your own Ping.");
            if (!b.ReportedBy.Add(c.User.Id)) return c.Fail("You have already reported this Ping.");
            return c.Ok("Thank you. The Ping has been reported and is hidden while we review it.");
        });

        Post("bricks/send-organization-bulk", c =>
        {
            var u = c.User;
            var org = Catalogue.OrgByLabel(c.Trim("label_id"));
            if (org == null) return c.Fail("This business label isn't valid.");
            var recipients = new List<BulkRecipient>();
            var raw = c.Str("recipients");
            if (!string.IsNullOrWhiteSpace(raw))
            {
                try
                {
                    foreach (var r in JsonSerializer.Deserialize<List<Dictionary<string, string>>>(raw) ?? new())
                        recipients.Add(new BulkRecipient { Email = Store.Norm(r.GetValueOrDefault("email")), First = r.GetValueOrDefault("first_name")?.Trim(), Last = r.GetValueOrDefault("last_name")?.Trim() });
                }
                catch (JsonException) { return c.Fail("The recipients list could not be read."); }
            }
            if (recipients.FirstOrDefault(r => !IsEmail(r.Email)) is { } bad) return c.Fail($"Please enter a valid email address for {bad.First} {bad.Last}.".Replace("  ", " "));
            if (recipients.GroupBy(r => r.Email).Any(g => g.Count() > 1)) return c.Fail("You can not use same email address");
            var message = c.Trim("message");
            if (string.IsNullOrEmpty(message)) return c.Fail("Please enter your personal message.");
            if (!Store.IsClean(message)) return c.Fail("Personal message contains inappropriate language. Please change it.");
            var category = c.Str("category_id");
            if (!string.IsNullOrEmpty(category) && !org.CategoryIds.Contains(category) && !org.CategoryIds.Contains(Catalogue.CategoryOf(category)?.ParentId))
                return c.Fail("Please choose one of this business's occasions.");
            var anim = c.Str("animation_id");
            if (!string.IsNullOrEmpty(anim) && Catalogue.AnimationOf(anim) == null) return c.Fail("Please choose an animation from the list.");
            var img = StoreImage(c, "img");
            if (img == null) return c.Fail("Please choose image.");
            var b = c.S.Mint(null, "ORGANIZATION");
            b.Sent = b.Delivered = b.OnWall = true; b.SentAt = b.SendAt = b.ReceivedAt = b.WallAt = c.S.Now;
            b.SenderId = u.Id; b.SenderName = u.FullName; b.SenderEmail = u.Email; b.OrganizationId = org.Id; b.LabelId = org.LabelId;
            b.Message = message; b.CategoryId = category; b.AnimationId = anim; b.Img = b.Thumb = img; b.Bulk = recipients;
            foreach (var r in recipients)
            {
                var to = c.S.FindUser(r.Email);
                r.UserId = to?.Id;
                if (to != null) c.S.NotifyReceived(b, to);
                c.S.Mail(r.Email, $"{u.FullName} sent you a Ping from {org.Name} (#{b.Code}).{(to == null ? " Sign up with this email address to receive it." : "")}");
            }
            int registered = recipients.Count(r => r.UserId != null);
            return c.Ok(recipients.Count == 0 ? $"Your Ping is on {org.Name}'s wall." : $"Your Ping has been sent to {recipients.Count} recipient(s).", new
            {
                bulk_send_info = new { brick_id = b.Id, brick_code = b.Code, recipients_count = recipients.Count, registered_users = registered, non_registered = recipients.Count - registered },
            });
        });

        // ---- business walls ----
        Post("organization/bricks/wall-v2", c =>
        {
            var org = Catalogue.OrgOf(c.Str("organization_id"));
            return org == null ? c.Fail("This business isn't known.") : Wall(c, OrgWall(c, org.Id));
        });
        Get("organization/bricks/{id}", c =>
        {
            var b = c.S.Bricks.GetValueOrDefault(c.Route("id"));
            return b != null && b.OrganizationId != null ? c.Ok("Ping", new { brick = View(c, b) }) : c.Fail("Ping not found.", 404);
        });
        Post("organization/bricks/by-code", c => ByCode(c, OrgWall(c, Catalogue.OrgOf(c.Str("organization_id"))?.Id)));
    }

    static void MapCatalogue()
    {
        object Occ(Ctx c, Category x) => new { id = x.Id, name = x.Name, icon_url = c.Abs(Catalogue.IconPath(x)), default_image = c.Abs(Catalogue.DefaultImagePath(x)) };

        Get("category", c =>
        {
            var label = c.Query("label_id");
            var cats = Catalogue.Categories.Where(x => x.ParentId == null);
            if (!string.IsNullOrEmpty(label))
            {
                var org = Catalogue.OrgByLabel(label);
                if (org == null) return c.Fail("This business label isn't valid.", 404);
                cats = cats.Where(x => org.CategoryIds.Contains(x.Id));
            }
            return c.Ok("Categories", new { categories = cats.Select(x => Occ(c, x)) });
        });

        Get("category-gallery/{id}/images", c =>
        {
            var cat = Catalogue.CategoryOf(c.Route("id"));
            if (cat == null) return c.Fail("Category not found.", 404);
            return c.Ok("Gallery", new
            {
                category = new { id = cat.Id, name = cat.Name },
                categories = Catalogue.Categories.Where(x => x.ParentId == cat.Id).Select(x => Occ(c, x)),
                images = Catalogue.GalleryPaths(cat).Select((p, i) => new { id = Path.GetFileNameWithoutExtension(p), image_url = c.Abs(p), display_order = i + 1 }),
            });
        });

        Get("animation", c => c.Ok("Animations", new { animations = Catalogue.Animations.Select(a => new { id = a.Id, type = 1, name = a.Name, tag_name = a.Tag }) }));

        Get("bespoke-gallery", c =>
        {
            var org = Catalogue.OrgByLabel(c.Query("label_id"));
            if (org == null) return c.Fail("This business label isn't valid.", 404);
            return c.Ok("Gallery", Catalogue.BespokePaths(org).Select((p, i) => new { id = Path.GetFileNameWithoutExtension(p), organization_id = org.Id, img = c.Abs(p), order_index = i + 1 }));
        });

        Get("brick-package", c => c.Ok("Ping packages", new
        {
            brickPackage = Catalogue.Packages.Select(p => new
            {
                id = p.Id, name = p.Name, description = p.Description, brick_qty = p.Qty, price = p.Price, discount_percent = p.Discount,
                promotional_text = p.Promo, is_active = 1, package_type = p.Type, unique_key = p.Key, pack_color = p.Color,
            }),
        }));

        Get("subscription", c => c.Ok("Subscription plans", new
        {
            subscriptions = Catalogue.Plans.Select(p => new
            {
                id = p.Id, name = p.Name, description = p.Description, duration_months = p.Months, bricks_per_month = p.PerMonth, price = p.Price,
                discount_percent = p.Discount, promotional_text = p.Promo, trial_days = p.TrialDays, is_active = 1, is_unlimited = p.Unlimited ? 1 : 0,
                subscription_type = p.Type, unique_key = p.Key, trial_includes = p.TrialIncludes, pack_color = p.Color,
            }),
        }));

        Get("nearby-businesses", c =>
        {
            double.TryParse(c.Query("latitude"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var lat);
            double.TryParse(c.Query("longitude"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var lng);
            var filter = c.Query("filter") ?? "all";
            if (filter is not ("all" or "by_distance")) return c.Fail("filter must be all or by_distance.");
            var list = Catalogue.Organisations.Select(o => (o, km: Km(lat, lng, o.Lat, o.Lng)));
            list = filter == "all" ? list.OrderBy(x => x.o.Name) : list.Where(x => x.km <= 25).OrderBy(x => x.km);
            return c.Ok("Businesses", new
            {
                businesses = list.Select(x => new
                {
                    business_id = x.o.Id, business_name = x.o.Name, business_logo = c.Abs(Catalogue.LogoPath(x.o)),
                    distance = x.km.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " km", label_id = x.o.LabelId,
                }),
            });
        });

        Post("labels/verify-code", c =>
        {
            var org = Catalogue.OrgByLabel(c.Trim("qr_code"));
            return org == null
                ? c.Fail("QR is not valid", data: new { is_valid = false })
                : c.Ok("QR code verified.", new { is_valid = true, label = new { label_id = org.LabelId, organization_id = org.Id, name = org.Name } });
        });

        Post("organization/codes/validate", c =>
        {
            var org = Catalogue.OrgByCode(c.Str("code"));
            return org == null
                ? c.Fail("This business code isn't valid.", data: new { validation = new { is_valid = false } })
                : c.Ok($"Business code from {org.Name} applied.", new { validation = new { is_valid = true, organization_id = org.Id, organization_name = org.Name } });
        });
    }

    static double Km(double lat1, double lng1, double lat2, double lng2)
    {
        double R(double d) => d * Math.PI / 180;
        var a = Math.Pow(Math.Sin(R(lat2 - lat1) / 2), 2) + Math.Cos(R(lat1)) * Math.Cos(R(lat2)) * Math.Pow(Math.Sin(R(lng2 - lng1) / 2), 2);
        return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
    }

    // ---- billing: answers unpaid; only a test's call on the Store grants pings or a subscription ----

    static object SubscriptionStatus(User u)
    {
        var s = u.Sub;
        var plan = Catalogue.PlanOf(s?.PlanId);
        bool live = s?.IsLive == true;
        return new
        {
            is_subscribed = live ? 1 : 0, platform = s?.Platform ?? 0, provider = s?.Provider ?? 0,
            payment_mode_type = s == null ? 0 : s.Status == "trial" ? 2 : 1, status = s?.Status ?? "unsubscribed",
            trial_end_date = s?.TrialEnd ?? 0,
            subscription = live ? new { id = plan.Id, name = plan.Name, unique_key = plan.Key } : null,
            ui = new
            {
                show_start_trial_button = !u.HadSubscription && !live, show_cancel_button = live && s.Status == "active" && s.Provider == 2,
                show_change_button = live,
                trial_expiry_text = s?.Status == "trial" ? $"Your trial ends on {DateTimeOffset.FromUnixTimeSeconds(s.TrialEnd):dd MMM yyyy}." : null,
                trial_status_text = s?.Status switch { "trial" => $"You're on a free trial of {plan?.Name}.", "expired" => "Your trial has ended.", _ => null },
            },
        };
    }

    const string NoBilling = "Billing isn't available on this server, so nothing was charged and nothing was added.";

    static void MapBilling()
    {
        Get("subscription-purchase/status", c => c.Ok("Subscription status", new { subscription_status = SubscriptionStatus(c.User) }));
        Get("subscription-purchase/trial/eligibility", c => c.Ok("Trial eligibility", new { trial = new { is_eligible = !c.User.HadSubscription } }));
        Post("subscription-purchase/activate-trial", c =>
            c.Fail(c.User.HadSubscription ? "You've already used your free trial." : "A free trial can't be started here. " + NoBilling));
        foreach (var path in new[] { "subscribe", "one-time-pings", "change" })
            Post("subscription-purchase/" + path, c => c.Fail("The store receipt couldn't be verified. " + NoBilling));
        Post("subscription-purchase/downgrade-android", c =>
        {
            var s = c.User.Sub;
            var plan = Catalogue.PlanOf(c.Str("product_id"));
            if (s?.IsLive != true) return c.Fail("You don't have a subscription to change.");
            if (plan == null) return c.Fail("This plan isn't available.");
            if (plan.Id == s.PlanId) return c.Fail("You're already on this plan.");
            s.PendingPlanId = plan.Id;
            return c.Ok($"Your plan will change to {plan.Name} at the next renewal.");
        });

        IResult Checkout(Ctx c, string kind, string product, int qty, string orgCode)
        {
            var ck = new Checkout { UserId = c.User.Id, Kind = kind, ProductId = product, Quantity = qty, OrganizationCode = orgCode, CreatedAt = c.S.Now };
            c.S.Checkouts[ck.Id] = ck;
            return c.Ok("Checkout created. Note: payment isn't available on this server.", new { checkoutUrl = c.Abs($"/checkout/{ck.Id}") });
        }
        Post("in_app_purchase/generate_payment_url", c =>
        {
            var pkg = Catalogue.PackageOf(c.Str("product_id"));
            if (pkg == null) return c.Fail("This Ping package isn't available.");
            var code = c.Trim("organization_code");
            if (!string.IsNullOrEmpty(code) && Catalogue.OrgByCode(code) == null) return c.Fail("This business code isn't valid.");
            return Checkout(c, "pings", pkg.Key, pkg.Qty, code);
        });
        Post("in_app_purchase/generate_subscription_payment_url", c =>
        {
            var plan = Catalogue.PlanOf(c.Str("product_id"));
            if (plan == null) return c.Fail("This plan isn't available.");
            if (c.User.Sub is { IsLive: true } s && s.PlanId == plan.Id) return c.Fail("You're already subscribed to this plan.");
            return Checkout(c, "subscription", plan.Key, 1, null);
        });
        Post("in_app_purchase/change_stripe_subscription", c =>
        {
            var s = c.User.Sub;
            if (s?.IsLive != true) return c.Fail("You don't have an active subscription to change.");
            if (s.Provider != 2) return c.Fail("This subscription is managed by the app store. Please change it there.");
            var plan = Catalogue.PlanOf(c.Str("product_id"));
            if (plan == null) return c.Fail("This plan isn't available.");
            var old = Catalogue.PlanOf(s.PlanId);
            if (plan.Id == old.Id) return c.Fail("You're already on this plan.");
            if (plan.Price > old.Price) return c.Fail($"A change to {plan.Name} has to be paid for. " + NoBilling);
            s.PlanId = plan.Id;
            return c.Ok($"Your plan has been changed to {plan.Name}.", new { subscription_status = SubscriptionStatus(c.User) });
        });
        Get("in_app_purchase/cancel_stripe_subscription", c =>
        {
            var s = c.User.Sub;
            if (s?.IsLive != true) return c.Fail("You don't have an active subscription to cancel.");
            if (s.Provider != 2) return c.Fail("This subscription is managed by the app store. Please cancel it there.");
            s.Status = "unsubscribed";
            return c.Ok("Your subscription has been cancelled.");
        });
        Get("in_app_purchase/deactivate_stripe_subscription_trial", c =>
            c.User.Sub is { Status: "trial" }
                ? c.Fail("The trial can't be turned into a paid plan here. " + NoBilling, 402)
                : c.Fail("You don't have a trial to activate."));
    }
}

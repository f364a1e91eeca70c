using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using WOK.Data;
using WOK.UI;
using Xunit;
using static WOK.Data.Menu;

namespace WOK.Tests
{
    public class PingTests
    {
        // ---- helpers ----

        static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);

        /// <summary>
        /// Gives "title: message" of the open modal, or null when none is shown.
        /// </summary>
        static string Alert(World world) => world.Shows<ModalView>() ? world.Get<ModalView>().title.text + ": " + world.Get<ModalView>().message.text : null;

        static void Set(World world, object view, string toggle, bool on) => world.Tap(() => Field<Toggle>(view, toggle).isOn = on);

        static string Text(object view, string field) => Field<TMP_Text>(view, field).text;

        static string Filter(World world)
        {
            var panel = Field<UIFilterPanel>(world.Get<MainView>(), "filterPanel");
            // Null while the filter panel is hidden, meaning no filter is applied.
            return panel.gameObject.activeSelf ? Text(panel, "filterText") : null;
        }

        /// <summary>The pings on MainView's wall, in order.</summary>
        static IList<BrickData> Wall(World world) => (IList<BrickData>)typeof(FancyGridView<BrickData, Context>)
            .GetProperty("ItemsSource", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Field<UIGrid>(world.Get<MainView>(), "gridView"));

        /// <summary>A ping from one account to another, delivered (the store's send, made directly).</summary>
        static WOK.Server.Brick Gift(string from, string to, string animation = "anim-none", string message = "Hello")
        {
            // The store is shared between tests and the running app, so every direct change is
            // made under its lock.
            lock (World.Store.Sync)
            {
                // A ping is granted to the sender first, then filled in as though sent and
                // delivered at once.
                var b = World.Store.GrantPings(from, 1)[0];
                var (s, r) = (World.Store.FindUser(from), World.Store.FindUser(to));
                (b.Sent, b.Delivered, b.SentAt, b.ReceivedAt, b.SendAt) = (true, true, World.Store.Now, World.Store.Now, World.Store.Now);
                (b.SenderId, b.SenderName, b.SenderEmail, b.RecipientId, b.RecipientEmail) = (s.Id, s.FullName, s.Email, r.Id, r.Email);
                (b.RecipientFirst, b.Message, b.AnimationId, b.CategoryId, b.Img) = ("Test", message, animation, "birthday", "/images/default-birthday.png");
                // Thumb repeats Img so list cells and details show the same picture.
                b.Thumb = b.Img;
                return b;
            }
        }

        static WOK.Server.Brick Pinned(WOK.Server.Brick b)
        {
            lock (World.Store.Sync) (b.OnWall, b.WallAt) = (true, World.Store.Now);
            return b;
        }

        /// <summary>Taps the wall's cell showing the ping with this code.</summary>
        static void TapCell(World world, string code)
        {
            // First throws if no cell holds this code, so callers wait for the ping to reach the
            // wall. Cells without data are skipped by the null check.
            var cell = Field<UIGrid>(world.Get<MainView>(), "gridView").GetComponentsInChildren<UICell>().First(c => Field<BrickData>(c, "itemData")?.Code == code);
            world.Tap(() => Field<Button>(cell, "button").OnPointerClick(null));
        }

        /// <summary>Taps the ping's cell on the wall and passes the swipe hint: PingDetailsView shows it.</summary>
        static void OpenDetails(World world, string code)
        {
            Assert.True(world.Until(() => Wall(world).Any(b => b.Code == code)));
            TapCell(world, code);
            Assert.True(world.Until(() => world.Shows<PingDetailsView>()));
            // The swipe hint has to be dismissed before the details grid fills.
            world.Answer("OK"); // swipe to explore
            Assert.True(world.Until(() => Details(world).Length > 0));
        }

        static UIBrickDetailsCell[] Details(World world) =>
            Field<UIBrickDetailsGrid>(world.Get<PingDetailsView>(), "gridView").GetComponentsInChildren<UIBrickDetailsCell>();

        /// <summary>Fills SendPingView for a gift to email, with an image from the file panel.</summary>
        static void FillGift(World world, string email, string message)
        {
            var send = world.Get<SendPingView>();
            // A null email means a ping to oneself: the recipient name and email fields stay
            // empty, and the confirmation toggle below is left alone.
            if (email != null)
            {
                world.Type<SendPingView>("firstNameInputField", "Ann");
                world.Type<SendPingView>("lastNameInputField", "Lee");
                world.Type<SendPingView>("emailInputField", email);
            }
            world.Type<SendPingView>("phoneNumberInputField", "5551234567");
            world.Type<SendPingView>("personalMessageInputField", message);
            // The picture is staged before the chooser opens. pingImage becomes active only once
            // it has loaded.
            world.Picture();
            world.Tap(send.ChoosePingImageButtonTapped);
            world.Answer("Photos");
            Assert.True(world.Until(() => Field<Image>(send, "pingImage").gameObject.activeSelf));
            if (email != null) Set(world, send, "SendPingConfirmationToggle", true);
        }

        static void Choose(World world, object view, string dropdown, string option) => world.Tap(() =>
        {
            var list = Field<TMP_Dropdown>(view, dropdown);
            // The option text must match exactly; FindIndex gives -1 when none does.
            list.value = list.options.FindIndex(o => o.text == option);
        });

        // ---- jobs ----

        [Fact]
        public void SendAGiftNowPlaysItsAnimationAndConfirms()
        {
            using var world = new World();
            world.SignIn(2);
            string friend = World.Account();
            var send = world.SendForm();
            FillGift(world, friend, "Happy birthday!");
            Choose(world, send, "animationDropdown", "Birthday");
            Assert.True(Field<Button>(send, "previewButton").interactable);
            world.Tap(send.PreviewButtonTapped);
            Assert.True(world.Until(() => world.Shows<BrickAnimationView>()));
            world.Answer("YES");
            Assert.True(world.Until(() => world.Shows<GiftSendConfirmationPopupView>()));
            Assert.Contains("has been sent to Ann Lee", Text(world.Get<GiftSendConfirmationPopupView>(), "messageText"));
            // friend is a new account, so exactly one brick is addressed to it.
            var brick = World.Store.Bricks.Values.Single(b => b.RecipientEmail == friend);
            Assert.True(brick.Delivered);
            Assert.Equal("Happy birthday!", brick.Message);
            world.Tap(world.Get<GiftSendConfirmationPopupView>().CloseButtonTapped);
            Assert.True(world.Until(() => world.Shows<MainView>()));
            Assert.False(world.Shows<SendPingView>() || world.Shows<BrickAnimationView>() || world.Shows<GiftSendConfirmationPopupView>() || world.Shows<AnimationView>());
        }

        [Fact]
        public void SendAPingToOneselfOpensItOnTheWall()
        {
            using var world = new World();
            string me = world.SignIn(1);
            var send = world.SendForm();
            // The toggle is set first so the handler called next sees it on.
            Set(world, send, "sendToMySelfToggle", true);
            world.Tap(send.SendToMySelfToggleTapped);
            FillGift(world, null, "For me");
            Assert.True(Field<Button>(send, "sendButton").interactable);
            world.Tap(send.SendPingButtonTapped);
            world.Answer("Ping to Wall");
            var brick = World.Store.Bricks.Values.Single(b => b.SenderEmail == me);
            // Exactly one brick comes from this fresh account. The wait ends only once it is
            // pinned and the open modal has gone.
            Assert.True(world.Until(() => brick.OnWall && world.Shows<MainView>() && !world.Shows<OpenPingModalView>()));
            Assert.Equal(me, brick.RecipientEmail);
            Assert.False(brick.IsPrivate);
            Assert.True(world.Until(() => Wall(world).Any(b => b.Code == brick.Code)));
        }

        /// <summary>Signs in, receives a ping with this animation and taps Open on it in MyPingDetailsView.</summary>
        static WOK.Server.Brick OpenReceived(World world, string animation)
        {
            string me = world.SignIn();
            var gift = Gift(World.Account(), me, animation);
            world.Menu(MenuType.MYPINGS);
            // The count text is not pluralised: one ping reads "1 Pings".
            Assert.True(world.Until(() => world.Shows<MyPingsView>() && Text(world.Get<MyPingsView>(), "receivedPingsCountText") == "1 Pings"));
            world.Tap(() => world.Get<MyPingsView>().PingsButtonTapped(2));
            var list = Field<UIList>(world.Get<MyPingDetailsView>(), "receivedPingList");
            Assert.True(world.Until(() => world.Shows<MyPingDetailsView>() && list.Cells.Count == 1));
            world.Tap(list.Cells[0].GetComponent<UIPingCell>().OpenPingButtonTapped);
            return gift;
        }

        /// <summary>
        /// With an empty animation id, no AnimationView is expected before the modal.
        /// </summary>
        [Theory]
        [InlineData("anim-balloon")]
        [InlineData("")] // no animation the app knows: straight to the attach prompt
        public void OpenAReceivedPingPlaysItsAnimationAndPinsItPrivately(string animation)
        {
            using var world = new World();
            var gift = OpenReceived(world, animation);
            if (animation != "") Assert.True(world.Until(() => world.Shows<AnimationView>()));
            // The larger limit leaves room for the whole animation to play before the modal
            // appears.
            Assert.True(world.Until(() => world.Shows<OpenPingModalView>(), 60));
            Set(world, world.Get<OpenPingModalView>(), "privateToggle", true);
            world.Answer("Ping to Wall");
            Assert.True(world.Until(() => gift.OnWall && !world.Shows<AnimationView>()));
            Assert.True(gift.IsPrivate);
            Assert.True(world.Until(() => Wall(world).Any(b => b.Code == gift.Code)));
        }

        /// <summary>
        /// Each animation is skipped at a different point, 1 s and 12 s in, so the freeze holds at
        /// an early and a late moment.
        /// </summary>
        [Theory]
        [InlineData("anim-teddybear", 1f)]
        [InlineData("anim-balloon", 12f)]
        public void ASkippedOpeningStopsWhereItIsAndAsksOnce(string animation, float after)
        {
            using var world = new World();
            var gift = OpenReceived(world, animation);
            Assert.True(world.Until(() => world.Shows<AnimationView>()));
            world.Run(after);
            world.Tap(world.Get<AnimationView>().SkipGiftAnimation);
            // Passing true takes inactive transforms as well, so parts hidden at the moment of the
            // skip are still checked.
            var scene = Field<GameObject>(world.Get<WOK.Models.GiftAnimationsModel>(), "animationObject").GetComponentsInChildren<Transform>(true);
            string Pose() => string.Join(" ", scene.Select(t => $"{t.position}{t.rotation}{t.localScale}"));
            // The pose is recorded right after the skip. Thirty seconds later it must be
            // identical, so the scene stays frozen where it stopped and neither resumes nor
            // resets.
            string pose = Pose();
            Assert.True(world.Until(() => world.Shows<OpenPingModalView>()));
            Set(world, world.Get<OpenPingModalView>(), "privateToggle", true);
            world.Run(30);
            Assert.Equal(pose, Pose());
            world.Answer("Ping to Wall");
            Assert.True(world.Until(() => gift.OnWall && !world.Shows<AnimationView>()));
            Assert.True(gift.IsPrivate);
        }

        [Fact]
        public void ScheduleAGiftForALaterDay()
        {
            using var world = new World();
            world.SignIn(1);
            string friend = World.Account();
            var send = world.SendForm();
            // As with the self toggle, the toggle is set before its handler runs.
            Set(world, send, "scheduleToggle", true);
            world.Tap(send.ScheduleToggleTapped);
            world.Tap(send.OpenDateAndTimePicker);
            var picker = world.Get<DateTimePickerPopupView>();
            Assert.True(world.Until(() => world.Shows<DateTimePickerPopupView>()));
            var day = DateTime.Today.AddDays(2);
            world.Tap(() => Field<global::UI.Dates.DatePicker>(picker, "DatePicker").SelectedDate = day);
            world.Tap(picker.DoneButtonTapped);
            FillGift(world, friend, "See you soon");
            world.Tap(send.PreviewButtonTapped);
            world.Answer("YES");
            Assert.True(world.Until(() => world.Shows<GiftSendConfirmationPopupView>()));
            Assert.Contains("It will be delivered on", Text(world.Get<GiftSendConfirmationPopupView>(), "messageText"));
            var brick = World.Store.Bricks.Values.Single(b => b.RecipientEmail == friend);
            Assert.False(brick.Delivered);
            // DateTime.Today has Kind Local, so this is the chosen day's local midnight in Unix
            // seconds. SendAt may be any time on or after it.
            Assert.True(brick.SendAt >= new DateTimeOffset(day).ToUnixTimeSeconds());
            Assert.False(string.IsNullOrEmpty(brick.Timezone));
        }

        [Fact]
        public void TheGallerysSubCategoryImageBecomesThePingImage()
        {
            using var world = new World();
            world.SignIn(1);
            var send = world.SendForm();
            world.Tap(send.ChoosePingImageButtonTapped);
            world.Answer("Gallery");
            var categories = Field<UIList>(world.Get<GalleryView>(), "mainCategoryList");
            // The exact counts also show that each list has finished filling before a cell is
            // tapped.
            Assert.True(world.Until(() => world.Shows<GalleryView>() && categories.Cells.Count == 8));
            world.Tap(categories.Cells[0].GetComponent<UiCategoryItemCell>().OnCategoryTapped);
            var subCategories = Field<UIList>(world.Get<GalleryCategoryView>(), "subCategoryList");
            Assert.True(world.Until(() => world.Shows<GalleryCategoryView>() && subCategories.Cells.Count == 2));
            Assert.Equal(3, Field<UIList>(world.Get<GalleryCategoryView>(), "galleryImageList").Cells.Count);
            world.Tap(subCategories.Cells[1].GetComponent<UISubCategoryImageCell>().SelectSubCategoryTapped);
            var images = Field<UIList>(world.Get<GallerySubCategoryView>(), "galleryImageList");
            Assert.True(world.Until(() => world.Shows<GallerySubCategoryView>() && images.Cells.Count == 2));
            var image = images.Cells[1].GetComponent<UiCategoryImageCell>();
            // The image is selected only after its placeholder hides, that is, after it has
            // loaded.
            Assert.True(world.Until(() => !Field<GameObject>(image, "placeholder").activeSelf));
            world.Tap(image.SelectImageTapped);
            Assert.True(world.Until(() => Field<Image>(send, "pingImage").gameObject.activeSelf && !world.Shows<GallerySubCategoryView>()));
            Assert.True(world.Shows<SendPingView>());
            Assert.Equal(256, Field<Image>(send, "pingImage").sprite.texture.width); // the gallery's picture
        }

        [Fact]
        public void TheWallPagesToItsEndAndHiddenPingsAlertWhenTapped()
        {
            // These pings are pinned before the World starts, so they are in place for its first
            // wall load. World.Store is shared, so other tests' pings are on the wall too.
            string sender = World.Account(), owner = World.Account();
            var reported = Pinned(Gift(sender, owner));
            var hidden = Pinned(Gift(sender, owner));
            lock (World.Store.Sync) { reported.ReportedBy.Add(sender); hidden.IsPrivate = true; }
            var filler = Enumerable.Range(0, 100).Select(_ => Pinned(Gift(sender, owner))).ToList();
            // Only pinned pings without an organisation count toward the wall. The reported and
            // private ones count too: they stay on the wall and alert when tapped.
            int total = World.Store.Bricks.Values.Count(b => b.OnWall && b.OrganizationId == null);

            using var world = new World();
            world.SignIn();
            // The first load stops at 100 even though more than 100 are pinned. Scrolling to the
            // end fetches the rest.
            Assert.True(world.Until(() => Wall(world).Count == 100));
            Assert.Equal("Total Pings : " + total, Text(world.Get<MainView>().UIBrickSlider, "counterValueText"));
            var scroller = Field<Scroller>(world.Get<MainView>(), "scrollRect");
            world.Tap(() => scroller.Scrollbar.value = 1);
            Assert.True(world.Until(() => Wall(world).Count == total && !world.Shows<LoadingView>()));
            // Scrolling away and back to the end, then waiting 2 s, must fetch nothing more once
            // the wall holds every ping.
            world.Tap(() => scroller.Scrollbar.value = 0.5f);
            world.Tap(() => scroller.Scrollbar.value = 1);
            world.Run(2);
            Assert.Equal(total, Wall(world).Count);
            Assert.False(world.Shows<LoadingView>());

            TapCell(world, reported.Code);
            Assert.Equal("Ping: This is a reported Ping", Alert(world));
            world.Answer("OK");
            TapCell(world, hidden.Code);
            Assert.Equal("Ping: This is a private Ping", Alert(world));
            // A private ping's alert also shows an image.
            Assert.True(world.Until(() => world.Get<ModalView>().image.gameObject.activeSelf));
            lock (World.Store.Sync) filler.ForEach(b => b.OnWall = false); // a lighter wall for the tests after
        }

        [Fact]
        public void PingDetailsShowTheOwnersOtherPingsTakeReactionsAndTheOwnersVisibility()
        {
            string sender = World.Account(), owner = World.Account();
            var older = Pinned(Gift(sender, owner, message: "First"));
            var ping = Pinned(Gift(sender, owner, message: "Second"));
            using var world = new World();
            world.SignIn(email: owner);
            OpenDetails(world, ping.Code);
            Assert.True(world.Until(() => Details(world).Length == 2));
            var cells = Details(world);
            // The owner's pings are listed newest first.
            Assert.Equal(new[] { ping.Code, older.Code }, cells.Select(c => Field<BrickData>(c, "itemData").Code));
            Assert.Contains("Second", Text(cells[0], "messageText"));

            var details = world.Get<PingDetailsView>();
            world.Tap(details.ReactionButtonTapped);
            world.Tap(() => Field<Button>(Field<UIReactionPopup>(details, "uiReactionPopup"), "cheerButton").OnPointerClick(null));
            // Reactions keeps one entry per user, so each tap below replaces the value rather than
            // adding one. The popup's cheer and the cell's cheer both map to 3.
            Assert.True(world.Until(() => ping.Reactions.Values.SingleOrDefault() == 3 && !world.Shows<LoadingView>()));
            foreach (var (button, reaction) in new[] { ("likeEmojiButton", 1), ("loveEmojiButton", 2), ("cheerEmojiButton", 3) })
            {
                world.Tap(() => Field<Button>(cells[0], button).OnPointerClick(null));
                Assert.True(world.Until(() => ping.Reactions.Values.SingleOrDefault() == reaction && !world.Shows<LoadingView>()));
            }
            // After the cycle, the single remaining reaction is the cheer, counted under
            // smileyCountText, while likeCountText falls back to 0.
            Assert.True(world.Until(() => Text(cells[0], "smileyCountText") == "1" && Text(cells[0], "likeCountText") == "0"));

            // Only the owner sees this toggle; turning it on makes the ping private.
            var toggle = Field<Toggle>(cells[0], "isApprovedToggle");
            Assert.True(toggle.gameObject.activeSelf);
            world.Tap(() => toggle.isOn = true);
            world.Tap(cells[0].OnSetBrickVisibilityStatus);
            Assert.True(world.Until(() => Alert(world) == "Update Ping: Your Ping is now private."));
            Assert.True(ping.IsPrivate);
        }

        [Fact]
        public void ReportAPingFromItsDetails()
        {
            var ping = Pinned(Gift(World.Account(), World.Account()));
            using var world = new World();
            string me = world.SignIn();
            OpenDetails(world, ping.Code);
            world.Tap(() => Field<Button>(Details(world)[0], "reportButton").OnPointerClick(null));
            Assert.True(world.Until(() => world.Shows<PingReportView>()));
            Assert.Equal("#" + ping.Code, Text(world.Get<PingReportView>(), "BrickIdText"));
            world.Tap(world.Get<PingReportView>().ProceedButtonTapped);
            Assert.True(world.Until(() => world.Shows<PingReportSuccessView>()));
            // The report records the reporter's user Id.
            Assert.Contains(World.Store.FindUser(me).Id, ping.ReportedBy);
            world.Tap(world.Get<PingReportSuccessView>().DoneButtonTapped);
            Assert.True(world.Until(() => world.Shows<MainView>() && !world.Shows<PingReportSuccessView>() && !world.Shows<PingReportView>() && !world.Shows<PingDetailsView>()));
        }

        [Fact]
        public void FindPingsByCodeEmailAndOccasionThenCancelTheFilter()
        {
            string sender = World.Account(), owner = World.Account();
            var ping = Pinned(Gift(sender, owner));
            lock (World.Store.Sync) ping.CategoryId = "thank-you";
            using var world = new World();
            world.SignIn();
            var find = world.Get<FindBrickView>();
            void Search(Action search, string filter)
            {
                world.Menu(MenuType.FINDPING);
                Assert.True(world.Until(() => world.Shows<FindBrickView>() && !Player.Busy)); // the wall MainView reloads as it goes
                world.Run(0.1f);
                search();
                Assert.True(world.Until(() => world.Shows<MainView>() && Filter(world) == filter));
                // First throws if no ping is highlighted, so a missing highlight fails here.
                Assert.True(Wall(world).First(b => b.IsHighlighted).Code == ping.Code);
            }
            // The code is typed in lower case but the ping is still highlighted, so the lookup
            // ignores case. The filter text echoes the input as typed.
            Search(() => { world.Type<FindBrickView>("brickIdInputField", ping.Code.ToLower()); world.Tap(find.SearchByPingCodeButtonTapped); }, "ID: #" + ping.Code.ToLower());
            Search(() =>
            {
                Choose(world, find, "findBrickDropdown", "Email");
                // Choosing Email shows the second panel.
                Assert.True(Field<List<GameObject>>(find, "findBrickPanels")[1].activeSelf);
                world.Type<FindBrickView>("emailInputField", owner);
                world.Tap(find.SearchByEmailButtonTapped);
            }, "Email: " + owner);
            Search(() =>
            {
                Choose(world, find, "findBrickDropdown", "Occasion");
                Choose(world, find, "occasionDropdown", "Thank You");
                world.Tap(find.SearchByCaetgoryButtonTapped);
            }, "Occasion : Thank You");

            world.Tap(Field<UIFilterPanel>(world.Get<MainView>(), "filterPanel").ButtonCancelTapped);
            // Cancelling clears both the filter and the highlight, then reloads the wall.
            Assert.True(world.Until(() => Filter(world) == null && !Wall(world).Any(b => b.IsHighlighted) && !world.Shows<LoadingView>()));

            world.Menu(MenuType.FINDPING);
            Assert.True(world.Until(() => world.Shows<FindBrickView>()));
            world.Type<FindBrickView>("brickIdInputField", "NOSUCH99");
            world.Tap(find.SearchByPingCodeButtonTapped);
            // An unknown code raises an alert and stays on the search view.
            Assert.True(world.Until(() => Alert(world) == "Find Ping: No Ping found with the code NOSUCH99."));
            Assert.True(world.Shows<FindBrickView>());
        }

        [Fact]
        public void ASearchWhileAnOpenedPingsRevealRunsKeepsItsFilter()
        {
            using var world = new World();
            var gift = OpenReceived(world, "");
            world.Answer("Ping to Wall");
            Assert.True(world.Until(() => Wall(world).Any(b => b.Code == gift.Code && !b.BrickAnimation))); // its reveal (6.45 s) has begun
            world.Menu(MenuType.FINDPING);
            Assert.True(world.Until(() => world.Shows<FindBrickView>()));
            world.Type<FindBrickView>("brickIdInputField", gift.Code);
            world.Tap(world.Get<FindBrickView>().SearchByPingCodeButtonTapped);
            Assert.True(world.Until(() => world.Shows<MainView>() && !world.Shows<LoadingView>()));
            world.Run(7); // past the time the cut reveal would have ended
            Assert.Equal("ID: #" + gift.Code, Filter(world));
            // type starts at 0, so the check also fails if the callback never runs.
            int type = 0;
            world.Tap(() => world.Get<WOK.Controllers.BricksController>().CheckAnyFilterApply(t => type = t));
            Assert.NotEqual(0, type);
            // Every cell back at full scale and the raycaster enabled mean the search left the
            // wall usable after cutting the reveal short.
            Assert.All(Field<UIGrid>(world.Get<MainView>(), "gridView").GetComponentsInChildren<UICell>(), c => Assert.Equal(Vector3.one, c.transform.localScale));
            Assert.True(Field<GraphicRaycaster>(world.Get<MainView>(), "wallRaycaster").enabled);
        }

        [Fact]
        public void ShareCopiesTheDeepLinkWhichFiltersTheWallOnOpening()
        {
            string owner = World.Account();
            var ping = Pinned(Gift(World.Account(), owner));
            string link;
            using (var world = new World())
            {
                world.SignIn(email: owner);
                OpenDetails(world, ping.Code);
                world.Tap(() => Field<Button>(Details(world)[0], "shareButton").OnPointerClick(null));
                Assert.Equal("URL copied: The sharing URL is now copied in your clipboard", Alert(world));
                link = GUIUtility.systemCopyBuffer;
                Assert.Equal(World.Url + "open-app-v2?pingcode=" + ping.Code, link);
            }
            // start: false leaves the app unstarted so the URL can be set first.
            using (var again = new World(start: false))
            {
                // The link has to be set before App.Start reads it. It is cleared after one tick
                // so later starts in this process don't open it again.
                Application.absoluteURL = link;
                WOK.App.Start();
                again.Run(0.1f);
                Application.absoluteURL = "";
                again.SignIn();
                Assert.True(again.Until(() => Filter(again) == "ID: #" + ping.Code));
                Assert.Equal(ping.Code, Wall(again).First(b => b.IsHighlighted).Code);
            }
        }

        [Fact]
        public void MyPingsCountAndListOwnedReceivedAndGiftedPings()
        {
            using var world = new World();
            string me = world.SignIn(2), friend = World.Account();
            Gift(friend, me);
            var gifted = Gift(me, friend);
            world.Menu(MenuType.MYPINGS);
            var view = world.Get<MyPingsView>();
            Assert.True(world.Until(() => world.Shows<MyPingsView>() && Text(view, "ownPingsCountText") == "2 Pings"));
            Assert.Equal("1 Pings", Text(view, "giftedPingsCountText"));
            Assert.Equal("1 Pings", Text(view, "receivedPingsCountText"));

            // Button 1 opens the details on the gifted list, with the owned list hidden.
            world.Tap(() => view.PingsButtonTapped(1));
            var details = world.Get<MyPingDetailsView>();
            Assert.True(world.Until(() => world.Shows<MyPingDetailsView>() && Field<UIList>(details, "ownedPingList").Cells.Count == 2));
            var giftedCell = Field<UIList>(details, "giftedPingList").Cells.Single();
            Assert.Equal("#" + gifted.Code, Text(giftedCell.GetComponent<UIPingCell>(), "pingNumberText"));
            Assert.Equal("Test User", Text(Field<UIList>(details, "receivedPingList").Cells.Single().GetComponent<UIPingCell>(), "pingCodeText"));
            Assert.True(giftedCell.gameObject.activeInHierarchy);
            Assert.False(Field<UIList>(details, "ownedPingList").gameObject.activeInHierarchy);

            // Dropdown value 0 switches to the owned list.
            world.Tap(() => Field<TMP_Dropdown>(details, "pingsDropdown").value = 0);
            Assert.True(Field<UIList>(details, "ownedPingList").gameObject.activeInHierarchy);
            world.Tap(Field<UIList>(details, "ownedPingList").Cells[1].GetComponent<UIPingCell>().SendPingButtonTapped);
            Assert.True(world.Until(() => world.Shows<SendPingView>()));
        }

        // ---- the rules the jobs rest on ----

        [Fact]
        public void WithoutPingsSendingOffersPurchaseInTheWordsOfTheSubscription()
        {
            using var world = new World();
            string me = World.Account();
            World.Store.SetSubscription(me, "plan-plus", status: "trial");
            world.SignIn(email: me);
            world.Menu(MenuType.SENDGIFT);
            Assert.True(world.Until(() => Alert(world) != null));
            // The wording follows the subscription's status, here a trial.
            Assert.StartsWith("No Pings: You've on a trial", Alert(world));
            Assert.False(world.Shows<SendPingView>());
            world.Answer("YES");
            Assert.True(world.Until(() => world.Shows<PurchaseView>()));
        }

        [Fact]
        public void SendRefusesOnesOwnEmailAnEmptyMessageAndAnImproperOne()
        {
            using var world = new World();
            string me = world.SignIn(1);
            var send = world.SendForm();
            FillGift(world, me, "Hi");
            world.Tap(send.PreviewButtonTapped);
            // Sending to one's own email is refused on the form itself, before any preview.
            Assert.Equal(Constant.CHECK_USEREMAIL_AS_SENDEREMAIL_FORMAT, Text(send, "errorIndicatorText"));

            world.Type<SendPingView>("emailInputField", World.Account());
            world.Type<SendPingView>("personalMessageInputField", "");
            world.Tap(send.PreviewButtonTapped);
            Assert.Equal(Constant.CHECK_EMPTY_FIELD_SEND_MESSAGE, Text(send, "errorIndicatorText"));

            world.Type<SendPingView>("personalMessageInputField", "You bastard");
            world.Tap(send.PreviewButtonTapped);
            // The language check answers with an alert and also sets the inline error. Nothing is
            // stored.
            Assert.True(world.Until(() => Alert(world) != null));
            Assert.StartsWith("Error: Personal message contains inappropriate language", Alert(world));
            Assert.Equal(Constant.CHECK_SEND_PING_DESCRIPTION, Text(send, "errorIndicatorText"));
            Assert.True(world.Shows<SendPingView>());
            Assert.DoesNotContain(World.Store.Bricks.Values, b => b.SenderEmail == me);
        }

        [Fact]
        public void ReportingOnesOwnPingIsRefusedAndLeadsBackToTheWall()
        {
            string owner = World.Account();
            var ping = Pinned(Gift(World.Account(), owner));
            using var world = new World();
            world.SignIn(email: owner);
            OpenDetails(world, ping.Code);
            world.Tap(() => Field<Button>(Details(world)[0], "reportButton").OnPointerClick(null));
            Assert.True(world.Until(() => world.Shows<PingReportView>()));
            world.Tap(world.Get<PingReportView>().ProceedButtonTapped);
            // Reporting one's own ping is refused, and ReportedBy stays empty.
            Assert.True(world.Until(() => Alert(world) == "Report Ping: You can't report your own Ping."));
            world.Answer("OK");
            Assert.True(world.Until(() => world.Shows<MainView>() && !world.Shows<PingReportView>()));
            Assert.Empty(ping.ReportedBy);
        }
    }
}

using System;
using System.IO;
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

        /// <summary>An account granted pings on the store, logged in and on MainView.</summary>
        static string SignIn(World world, int pings = 1)
        {
            string email = World.Account();
            if (pings > 0) World.Store.GrantPings(email, pings);
            Assert.True(world.LogIn(email));
            if (world.Shows<PurchaseView>()) world.Tap(world.Get<PurchaseView>().SkipSubscriptionButtonTapped);
            Assert.True(world.Until(() => world.Shows<MainView>()));
            return email;
        }

        /// <summary>Taps a bottom menu item on a view.</summary>
        static void Menu<T>(World world, MenuType menu) where T : BaseView =>
            world.Tap(() => world.Get<T>().GetComponentInChildren<UIBottomMenu>(true).BottomMenuButtons.First(b => b.bottomType == menu).OnPointerClick(null));

        /// <summary>Taps the button so labelled on the alert shown.</summary>
        static void Answer(World world, string label)
        {
            Assert.True(world.Until(() => world.Shows<ModalView>() || world.Shows<OpenPingModalView>()), "no alert");
            UIView modal = world.Shows<ModalView>() ? world.Get<ModalView>() : world.Get<OpenPingModalView>();
            var button = modal.GetComponentsInChildren<Button>().First(b => b.GetComponentInChildren<TMP_Text>()?.text == label);
            world.Tap(() => (modal as ModalView)?.ButtonTapped(button));
            world.Tap(() => (modal as OpenPingModalView)?.ButtonTapped(button));
        }

        static string Alert(World world) => world.Shows<ModalView>() ? world.Get<ModalView>().title.text + ": " + world.Get<ModalView>().message.text : null;

        static void Set(World world, object view, string toggle, bool on) => world.Tap(() => Field<Toggle>(view, toggle).isOn = on);

        static string Text(object view, string field) => Field<TMP_Text>(view, field).text;

        static string Filter(World world)
        {
            var panel = Field<UIFilterPanel>(world.Get<MainView>(), "filterPanel");
            return panel.gameObject.activeSelf ? Text(panel, "filterText") : null;
        }

        /// <summary>The pings on MainView's wall, in order.</summary>
        static IList<BrickData> Wall(World world) => (IList<BrickData>)typeof(FancyGridView<BrickData, Context>)
            .GetProperty("ItemsSource", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Field<UIGrid>(world.Get<MainView>(), "gridView"));

        /// <summary>A ping from one account to another, delivered (the store's send, made directly).</summary>
        static WOK.Server.Brick Gift(string from, string to, string animation = "anim-none", string message = "Hello")
        {
            lock (World.Store.Sync)
            {
                var b = World.Store.GrantPings(from, 1)[0];
                var (s, r) = (World.Store.FindUser(from), World.Store.FindUser(to));
                (b.Sent, b.Delivered, b.SentAt, b.ReceivedAt, b.SendAt) = (true, true, World.Store.Now, World.Store.Now, World.Store.Now);
                (b.SenderId, b.SenderName, b.SenderEmail, b.RecipientId, b.RecipientEmail) = (s.Id, s.FullName, s.Email, r.Id, r.Email);
                (b.RecipientFirst, b.Message, b.AnimationId, b.CategoryId, b.Img) = ("Test", message, animation, "birthday", "/images/default-birthday.png");
                b.Thumb = b.Img;
                return b;
            }
        }

        static string ImageFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "wok-ping-" + Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(path, new Texture2D(8, 4).EncodeToPNG());
            return path;
        }

        /// <summary>Fills SendPingView for a gift to email, with an image from the file panel.</summary>
        static void FillGift(World world, string email, string message)
        {
            var send = world.Get<SendPingView>();
            if (email != null)
            {
                world.Type<SendPingView>("firstNameInputField", "Ann");
                world.Type<SendPingView>("lastNameInputField", "Lee");
                world.Type<SendPingView>("emailInputField", email);
            }
            world.Type<SendPingView>("phoneNumberInputField", "5551234567");
            world.Type<SendPingView>("personalMessageInputField", message);
            string image = ImageFile();
            SFB.StandaloneFileBrowser.Chooser = (_, _) => new[] { image };
            world.Tap(send.ChoosePingImageButtonTapped);
            Answer(world, "Photos");
            Assert.True(world.Until(() => Field<Image>(send, "pingImage").gameObject.activeSelf));
            Set(world, send, "SendPingConfirmationToggle", true);
        }

        static void Choose(World world, object view, string dropdown, string option) => world.Tap(() =>
        {
            var list = Field<TMP_Dropdown>(view, dropdown);
            list.value = list.options.FindIndex(o => o.text == option);
        });

        // ---- jobs ----

        [Fact]
        public void SendAGiftNowPlaysItsAnimationAndConfirms()
        {
            using var world = new World();
            SignIn(world, 2);
            string friend = World.Account();
            Menu<MainView>(world, MenuType.SENDGIFT);
            Assert.True(world.Until(() => world.Shows<SendPingView>()));
            FillGift(world, friend, "Happy birthday!");
            Choose(world, world.Get<SendPingView>(), "animationDropdown", "Birthday");
            world.Tap(world.Get<SendPingView>().PreviewButtonTapped);
            Assert.True(world.Until(() => world.Shows<BrickAnimationView>()), Text(world.Get<SendPingView>(), "errorIndicatorText") + Alert(world) + string.Join("\n", Player.Exceptions));
            Answer(world, "YES");
            Assert.True(world.Until(() => world.Shows<GiftSendConfirmationPopupView>()));
            Assert.Contains("has been sent to Ann Lee", Text(world.Get<GiftSendConfirmationPopupView>(), "messageText"));
            var brick = World.Store.Bricks.Values.Single(b => b.RecipientEmail == friend);
            Assert.True(brick.Delivered);
            Assert.Equal("Happy birthday!", brick.Message);
        }
    
        [Fact]
        public void SendAPingToOneselfOpensItOnTheWall()
        {
            using var world = new World();
            string me = SignIn(world);
            Menu<MainView>(world, MenuType.SENDGIFT);
            Assert.True(world.Until(() => world.Shows<SendPingView>()));
            var send = world.Get<SendPingView>();
            Set(world, send, "sendToMySelfToggle", true);
            world.Tap(send.SendToMySelfToggleTapped);
            FillGift(world, null, "For me");
            world.Tap(send.SendPingButtonTapped);
            Answer(world, "Ping to Wall");
            var brick = World.Store.Bricks.Values.Single(b => b.SenderEmail == me);
            Assert.True(world.Until(() => brick.OnWall && world.Shows<MainView>() && !world.Shows<OpenPingModalView>()));
            Assert.Equal(me, brick.RecipientEmail);
            Assert.False(brick.IsPrivate);
            Assert.True(world.Until(() => Wall(world).Any(b => b.Code == brick.Code)));
        }
    
        [Fact]
        public void OpenAReceivedPingPlaysItsAnimationAndPinsItPrivately()
        {
            using var world = new World();
            string me = SignIn(world, 0);
            var gift = Gift(World.Account(), me, "anim-balloon");
            Menu<MainView>(world, MenuType.MYPINGS);
            Assert.True(world.Until(() => world.Shows<MyPingsView>() && Text(world.Get<MyPingsView>(), "receivedPingsCountText") == "1 Pings"));
            world.Tap(() => world.Get<MyPingsView>().PingsButtonTapped(2));
            var list = Field<UIList>(world.Get<MyPingDetailsView>(), "receivedPingList");
            Assert.True(world.Until(() => world.Shows<MyPingDetailsView>() && list.Cells.Count == 1));
            world.Tap(list.Cells[0].GetComponent<UIPingCell>().OpenPingButtonTapped);
            Assert.True(world.Until(() => world.Shows<AnimationView>()));
            Assert.True(world.Until(() => world.Shows<OpenPingModalView>(), 60));
            Set(world, world.Get<OpenPingModalView>(), "privateToggle", true);
            Set(world, world.Get<OpenPingModalView>(), "publicToggle", false);
            Answer(world, "Ping to Wall");
            Assert.True(world.Until(() => gift.OnWall && !world.Shows<AnimationView>()));
            Assert.True(gift.IsPrivate);
            Assert.True(world.Until(() => Wall(world).Any(b => b.Code == gift.Code)));
        }
    }
}

/*
 * Drives the business features reached from the menu's SCAN: the business send form, which tags
 * receivers and sends one ping to several, QR scanning, nearby businesses and their walls, and the
 * AR walls. Gateway logs in and opens SCAN. OpenSendForm passes once through the scan guide, and
 * Nearby passes through the nearby guide and waits for four business cells. WallPing mints pings
 * straight into the shared World.Store under its lock, with wall times ahead of Now so they come
 * first. Tests that push a time set WallAt back to Now at the end, and most end with no recorded
 * exception.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WOK.Data;
using WOK.Models;
using WOK.UI;
using Xunit;

namespace WOK.Tests
{
    public class BusinessTests
    {
        /// <summary>
        /// Fills the receiver fields that are currently open on the business send form.
        /// </summary>
        private static void Tag(World world, string first, string last, string email)
        {
            world.Type<SendPingBusinessView>("firstNameInputField", first);
            world.Type<SendPingBusinessView>("lastNameInputField", last);
            world.Type<SendPingBusinessView>("emailInputField", email);
        }

        /// <summary>Logs in and opens the menu's SCAN.</summary>
        private static void Gateway(World world, string email)
        {
            Assert.True(world.LogIn(email));
            world.Menu(WOK.Data.Menu.MenuType.SCAN);
            Assert.True(world.Until(() => world.Shows<ScanGatewayView>()));
        }

        /// <summary>Logs in and opens the business send form from the menu's SCAN, through the guide.</summary>
        private static void OpenSendForm(World world, string email)
        {
            Gateway(world, email);
            // The first scan tap shows the guide, and Next returns to the gateway. Only the second
            // tap opens the send form.
            world.Tap(world.Get<ScanGatewayView>().ScanButtonTapped);
            Assert.True(world.Until(() => world.Shows<OrganizationScanGuideView>()));
            world.Tap(world.Get<OrganizationScanGuideView>().NextButtonTapped);
            Assert.True(world.Until(() => world.Shows<ScanGatewayView>()));
            world.Tap(world.Get<ScanGatewayView>().ScanButtonTapped);
            Assert.True(world.Until(() => world.Shows<SendPingBusinessView>()));
        }

        [Fact]
        public void ScanATagAndBulkSend()
        {
            using var world = new World();
            string me = World.Account(), friend = World.Account();
            OpenSendForm(world, me);
            // The first receiver is added with TagSomeone. The second is left in the fields
            // untagged, and the send still includes it after the tagged one.
            Tag(world, "Ann", "Lee", friend);
            world.Tap(world.Get<SendPingBusinessView>().TagSomeoneButtonTapped);
            Tag(world, "Bob", "Ray", "bob@example.com");
            world.Type<SendPingBusinessView>("personalMessageInputField", "Thanks for coming");
            world.Tap(world.Get<SendPingBusinessView>().ChoosePingImageButtonTapped);
            // Picks the gallery from the image-source dialog.
            world.Answer("Gallery");
            UIBusinessGalleryImageCell cell = null;
            // Waits until a gallery cell has loaded its image (placeholder hidden). The lambda
            // keeps the cell for the tap.
            Assert.True(world.Until(() => (cell = world.Get<BusinessGalleryView>().GetComponentInChildren<UIBusinessGalleryImageCell>()) != null && !cell.transform.Find("placeholder").gameObject.activeSelf));
            world.Tap(cell.SelectImageTapped);
            Assert.True(world.Until(() => !world.Shows<BusinessGalleryView>()));
            world.Run(1);
            world.Tap(world.Get<SendPingBusinessView>().SendPingButtonTapped);
            Assert.True(world.Until(() => world.Shows<MainView>()));
            // Exactly one brick comes from this sender, and its bulk list keeps the receivers in
            // the order they were entered.
            var sent = World.Store.Bricks.Values.Single(b => b.SenderEmail == me);
            Assert.Equal(new[] { friend, "bob@example.com" }, sent.Bulk.Select(r => r.Email));
            // The receiver who has an account gets a notification.
            Assert.Contains(World.Store.Notifications, n => n.UserId == World.Store.FindUser(friend).Id);
            world.Menu(WOK.Data.Menu.MenuType.SCAN);
            // After a send, the gateway opens the form without the guide and with no receiver
            // cells left.
            world.Tap(world.Get<ScanGatewayView>().ScanButtonTapped);
            Assert.True(world.Until(() => world.Shows<SendPingBusinessView>()));
            Assert.Empty(world.Get<SendPingBusinessView>().GetComponentsInChildren<UIReceiverCell>());
            Assert.Empty(Player.Exceptions);
        }
    
        [Fact]
        public void AnUnknownQRCodeATwiceTaggedEmailAndAMissingPictureAreRefusedAndAPhotoComesFromTheFilePanel()
        {
            using var world = new World();
            string friend = World.Account();
            OpenSendForm(world, World.Account());
            Tag(world, "Ann", "Lee", friend);
            world.Tap(world.Get<SendPingBusinessView>().TagSomeoneButtonTapped);
            // Tagging the same email twice is refused with a modal, which OK closes.
            Tag(world, "Ann", "Lee", friend);
            world.Tap(world.Get<SendPingBusinessView>().TagSomeoneButtonTapped);
            Assert.True(world.Until(() => world.Get<ModalView>().message.text == "You can not use same email address"));
            world.Answer("OK");
            world.Type<SendPingBusinessView>("personalMessageInputField", "Hello");
            // Sending without a picture names the missing image in the form's error text.
            world.Tap(world.Get<SendPingBusinessView>().SendPingButtonTapped);
            Assert.Equal(Constant.CHECK_EMPTY_FIELD_PING_IMAGE, world.Get<SendPingBusinessView>().transform.Find("errorIndicatorText").GetComponent<TMPro.TMP_Text>().text);

            // A picture is arranged before the Photos choice, and the test waits until pingImage
            // carries the picked texture, checked by its width.
            world.Picture();
            world.Tap(world.Get<SendPingBusinessView>().ChoosePingImageButtonTapped);
            world.Answer("Photos");
            Assert.True(world.Until(() => world.Get<SendPingBusinessView>().transform.Find("pingImage").GetComponent<UnityEngine.UI.Image>().sprite?.texture.width == 8));

            var scan = world.Get<QRScanView>();
            // A link to a label the catalogue does not know is refused with "QR is not valid", and
            // the app returns to the gateway.
            world.Tap(scan.ScanningStart);
            QRCodeDecodeController.Scan("https://scanner.example/labels/scan/unknown-label");
            Assert.True(world.Until(() => world.Shows<ModalView>() && world.Get<ModalView>().message.text == "QR is not valid"));
            Assert.True(world.Until(() => world.Shows<ScanGatewayView>()));
            world.Answer("OK");
            // A second scan, of plain text, gets the same refusal.
            world.Tap(scan.ScanningStart);
            QRCodeDecodeController.Scan("WOK label 42"); // text, not a link
            Assert.True(world.Until(() => world.Shows<ModalView>() && world.Get<ModalView>().message.text == "QR is not valid"));
            Assert.Empty(Player.Exceptions);
        }
    
        /// <summary>The wall cells inside root showing a ping (not the cell template).</summary>
        private static UICell[] Cells(Component root) => root == null ? new UICell[0] : root.GetComponentsInChildren<UICell>().Where(c => c.Index >= 0).ToArray();

        /// <summary>Taps the button so named inside root, as a person does.</summary>
        private static void Press(World world, Component root, string name) =>
            world.Tap(() => root.GetComponentsInChildren<UnityEngine.UI.Button>().First(b => b.name == name).onClick.Invoke());

        /// <summary>Logs in and opens the nearby businesses from the menu's SCAN, through the guide.</summary>
        private static NearbyBusinessesView OpenNearby(World world, string email)
        {
            Gateway(world, email);
            // Opens the nearby list from the gateway that Gateway left on screen.
            return Nearby(world);
        }

        private static NearbyBusinessesView Nearby(World world)
        {
            // The nearby guide comes first, and Next leads on to the list.
            world.Tap(world.Get<ScanGatewayView>().NearbyBusinessButtonTapped);
            Assert.True(world.Until(() => world.Shows<OrganizationNearbyBusinessGuideView>()));
            world.Tap(world.Get<OrganizationNearbyBusinessGuideView>().NextButtonTapped);
            var nearby = world.Get<NearbyBusinessesView>();
            // The list is ready only when it shows four business cells. Tests count on that
            // number, and the filter test expects one fewer.
            Assert.True(world.Until(() => world.Shows<NearbyBusinessesView>() && nearby.GetComponentsInChildren<UIBusinessDetailsCell>().Length == 4));
            return nearby;
        }

        [Fact]
        public void ANearbyBusinessWallsPingGetsAReactionAndAReport()
        {
            // The ping is placed on the organisation's wall before the World starts, with a wall
            // time of Now.
            var ping = WallPing(null, "Well done", 0, "org-peak-fitness");
            using var world = new World();
            string me = World.Account();
            var nearby = OpenNearby(world, me);
            // Picks the business cell by its shown name, not by position.
            var cell = nearby.GetComponentsInChildren<UIBusinessDetailsCell>().First(c => c.GetComponentsInChildren<TMPro.TMP_Text>().Any(t => t.text == "Peak Fitness"));
            world.Tap(cell.BusinessButtonTapped);
            var wall = world.Get<OrganizationMainView>();
            Assert.True(world.Until(() => world.Shows<OrganizationMainView>() && Cells(wall).Length > 0));
            Assert.Equal("Peak Fitness", wall.transform.Find("businessNameText").GetComponent<TMPro.TMP_Text>().text);
            // A tap while offline must not leave LoadingView up. The same tap online then opens
            // the details.
            world.Offline(() =>
            {
                Press(world, Cells(wall)[0], "button");
                Assert.True(world.Until(() => !world.Shows<LoadingView>()));
            });
            Press(world, Cells(wall)[0], "button");
            Assert.True(world.Until(() => world.Shows<OrganizationPingDetailsView>()));
            // Closes the dialog shown with the details before the ping's cell is looked for.
            world.Answer("OK");
            var details = world.Get<OrganizationPingDetailsView>();
            Assert.True(world.Until(() => details.GetComponentsInChildren<UIBusinessBrickDetailsCell>().Any(c => c.GetComponentsInChildren<TMPro.TMP_Text>().Any(t => t.text.EndsWith("Well done")))));
            Press(world, details, "likeEmojiButton");
            var user = World.Store.FindUser(me);
            // A like stores reaction 1 for this user on the server, and the view's count shows
            // "1".
            Assert.True(world.Until(() => ping.Reactions.GetValueOrDefault(user.Id) == 1 && details.GetComponentsInChildren<TMPro.TMP_Text>().Any(t => t.name == "likeCountText" && t.text == "1")));
            Press(world, details, "reportButton");
            Assert.True(world.Until(() => world.Shows<OrganizationPingReportView>()));
            world.Tap(world.Get<OrganizationPingReportView>().ProceedButtonTapped);
            Assert.True(world.Until(() => world.Shows<OrganizationPingReportSuccessView>()));
            // Proceeding with the report adds the user to the ping's ReportedBy.
            Assert.Contains(user.Id, ping.ReportedBy);
            Assert.Empty(Player.Exceptions);
        }
    
        [Fact]
        public void TheSenderOfABusinessPingSwitchesItsVisibilityInItsDetailsAndInAR()
        {
            // The ping is 60 seconds ahead and its sender is set to this user, so the details
            // offer the visibility switch.
            var ping = WallPing(null, "Mine", 60, "org-riverside-books");
            using var world = new World();
            string me = World.Account();
            ping.SenderId = World.Store.FindUser(me).Id;
            var nearby = OpenNearby(world, me);
            world.Tap(nearby.GetComponentsInChildren<UIBusinessDetailsCell>().First(c => c.GetComponentsInChildren<TMPro.TMP_Text>().Any(t => t.text == "Riverside Books")).BusinessButtonTapped);
            var wall = world.Get<OrganizationMainView>();
            Assert.True(world.Until(() => world.Shows<OrganizationMainView>() && Cells(wall).Length > 0));
            Press(world, Cells(wall)[0], "button");
            world.Answer("OK");
            var details = world.Get<OrganizationPingDetailsView>();
            UIBusinessBrickDetailsCell cell = null;
            Assert.True(world.Until(() => (cell = details.GetComponentsInChildren<UIBusinessBrickDetailsCell>().FirstOrDefault(c => c.GetComponentsInChildren<TMPro.TMP_Text>().Any(t => t.text.EndsWith("Mine")))) != null));
            // The toggle is set first, then the handler sends it. The server marks the ping
            // private and the app shows a modal.
            world.Tap(() => cell.transform.Find("isApprovedToggle").GetComponent<UnityEngine.UI.Toggle>().isOn = true);
            world.Tap(cell.OnSetBrickVisibilityStatus);
            Assert.True(world.Until(() => ping.IsPrivate && world.Shows<ModalView>()));
            world.Answer("OK");

            world.Tap(details.BackButtonTapped);
            Assert.True(world.Until(() => world.Shows<OrganizationMainView>()));
            // The same ping in the business AR wall can be made public again from its AR details.
            world.Tap(wall.ViewInARButtonTapped);
            Assert.True(world.Until(() => Cells(Object.FindFirstObjectByType<BusinessARView>()).Length > 0));
            Press(world, Cells(Object.FindFirstObjectByType<BusinessARView>())[0], "button");
            BusinessARPingDetailsView ar = null;
            Assert.True(world.Until(() => (ar = Object.FindFirstObjectByType<BusinessARPingDetailsView>()) != null && ar.transform.Find("messageText").GetComponent<TMPro.TMP_Text>().text.EndsWith("Mine")));
            world.Tap(() => ar.transform.Find("isApprovedToggle").GetComponent<UnityEngine.UI.Toggle>().isOn = false);
            world.Tap(ar.OnSetBrickVisibilityStatus);
            Assert.True(world.Until(() => !ping.IsPrivate));
            Assert.Empty(Player.Exceptions);
            ping.WallAt = World.Store.Now; // no longer ahead of others' pings
        }

        [Fact]
        public void TheFilterByDistanceLeavesOutFarBusinesses()
        {
            using var world = new World();
            var nearby = OpenNearby(world, World.Account());
            // Switching on byDistance and applying the filter leaves three businesses, without Old
            // Town Bakery, and keeps the nearby view.
            world.Tap(nearby.FilterButtonTapped);
            var filter = world.Get<FilterPopupView>();
            Assert.True(world.Until(() => world.Shows<FilterPopupView>()));
            world.Tap(() => filter.transform.Find("byDistanceToggle").GetComponent<UnityEngine.UI.Toggle>().OnPointerClick(null));
            world.Tap(filter.FilterButtonTapped);
            Assert.True(world.Until(() => !world.Shows<FilterPopupView>() && nearby.GetComponentsInChildren<UIBusinessDetailsCell>().Length == 3));
            Assert.True(world.Shows<NearbyBusinessesView>());
            Assert.DoesNotContain(nearby.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text == "Old Town Bakery");
        }
    
        /// <summary>A ping on the main wall (or the organisation's), newest of all (its wall time ahead by seconds).</summary>
        private static Server.Brick WallPing(string recipientId, string message, int seconds, string orgId = null)
        {
            // Minting and setting the fields happen under one lock, so the app never sees a
            // half-built ping.
            lock (World.Store.Sync)
            {
                // An organisation ping is minted as ORGANIZATION, any other as PURCHASED.
                var ping = World.Store.Mint(null, orgId == null ? "PURCHASED" : "ORGANIZATION");
                ping.Sent = ping.Delivered = ping.OnWall = true;
                ping.SentAt = World.Store.Now;
                ping.WallAt = World.Store.Now + seconds;
                (ping.RecipientId, ping.OrganizationId, ping.SenderName, ping.Message) = (recipientId, orgId, "Coach", message);
                // The label comes from the catalogue entry for orgId, and it stays null when OrgOf
                // returns null.
                ping.LabelId = Server.Catalogue.OrgOf(orgId)?.LabelId;
                return ping;
            }
        }

        [Fact]
        public void TheARWallShowsAPingsDetailsWithReactionsAndVisibilityAndHoldsAlertsBack()
        {
            using var world = new World();
            string me = World.Account();
            var user = World.Store.FindUser(me);
            // This user's ping is 60 seconds ahead and a reported one 59, so the user's ping is
            // cell 0 and the reported one cell 1.
            var ping = WallPing(user.Id, "Seen in AR", 60);
            var reported = WallPing(null, "Reported", 59);
            reported.ReportedBy.Add("someone");
            Assert.True(world.LogIn(me));
            world.Menu(WOK.Data.Menu.MenuType.AREXPERIANCE);
            ARView wall = null;
            // Assigns wall inside the lambda. Cells returns an empty array while no ARView exists
            // yet.
            Assert.True(world.Until(() => Cells(wall = Object.FindFirstObjectByType<ARView>()).Length > 1));
            // Entering AR sets the AR flag and hides MainView.
            Assert.True(ManageARModel.isARActive);
            Assert.False(world.Get<MainView>().gameObject.activeInHierarchy);
            // Tapping the reported ping's cell shows no modal even after a second.
            Press(world, Cells(wall)[1], "button");
            world.Run(1);
            Assert.False(world.Shows<ModalView>());
            Press(world, Cells(wall)[0], "button");
            ARPingDetailsView details = null;
            Assert.True(world.Until(() => (details = Object.FindFirstObjectByType<ARPingDetailsView>()) != null
                && details.transform.Find("messageText").GetComponent<TMPro.TMP_Text>().text.EndsWith("Seen in AR")));
            // The details replace the AR wall on screen.
            Assert.False(wall.gameObject.activeSelf);
            world.Tap(details.OnLikeButtonClick);
            Assert.True(world.Until(() => ping.Reactions.GetValueOrDefault(user.Id) == 1));
            world.Tap(() => details.transform.Find("isApprovedToggle").GetComponent<UnityEngine.UI.Toggle>().isOn = true);
            world.Tap(details.OnSetBrickVisibilityStatus);
            Assert.True(world.Until(() => ping.IsPrivate));
            world.Run(1);
            var toggle = details.transform.Find("isApprovedToggle").GetComponent<UnityEngine.UI.Toggle>();
            ping.RecipientId = "someone"; // no longer hers: the server refuses, and the toggle shows the ping still private
            world.Tap(() => toggle.isOn = false);
            world.Tap(details.OnSetBrickVisibilityStatus);
            // The toggle is turned back on and the ping stays private.
            Assert.True(world.Until(() => toggle.isOn) && ping.IsPrivate);
            // Gives the ping back to this user.
            ping.RecipientId = user.Id;

            var back = Object.FindFirstObjectByType<ARSceneView>();
            // The first back closes the details and shows the wall again. The second leaves AR,
            // which clears the flag and shows MainView.
            world.Tap(back.BackButtonTapped);
            Assert.True(wall.gameObject.activeSelf && !details.gameObject.activeSelf);
            world.Tap(back.BackButtonTapped);
            Assert.True(world.Until(() => Object.FindFirstObjectByType<ARView>() == null));
            Assert.False(ManageARModel.isARActive);
            Assert.True(world.Get<MainView>().gameObject.activeInHierarchy);
            Assert.Empty(Player.Exceptions);
            ping.WallAt = reported.WallAt = World.Store.Now; // no longer ahead of others' pings
        }
    
        [Fact]
        public void TheBusinessFormGoesBackWhereItWasOpenedFrom()
        {
            using var world = new World();
            OpenSendForm(world, World.Account());
            var form = world.Get<SendPingBusinessView>();
            // Opened from the gateway, the form's back returns to MainView.
            world.Tap(form.BackButtonTapped);
            Assert.True(world.Until(() => world.Shows<MainView>()));
            world.Menu(WOK.Data.Menu.MenuType.SCAN);
            Assert.True(world.Until(() => world.Shows<ScanGatewayView>()));
            world.Tap(Nearby(world).GetComponentInChildren<UIBusinessDetailsCell>().BusinessButtonTapped);
            Assert.True(world.Until(() => world.Shows<OrganizationMainView>()));
            // Opened from a business wall, the form's back returns to that wall, and each back
            // after it steps through nearby to the gateway.
            world.Tap(world.Get<OrganizationMainView>().SendPingButtonTapped);
            Assert.True(world.Until(() => world.Shows<SendPingBusinessView>()));
            world.Tap(form.BackButtonTapped);
            Assert.True(world.Until(() => world.Shows<OrganizationMainView>()));
            world.Tap(world.Get<OrganizationMainView>().BackButtonTapped);
            Assert.True(world.Until(() => world.Shows<NearbyBusinessesView>()));
            world.Tap(world.Get<NearbyBusinessesView>().BackButtonTapped);
            Assert.True(world.Until(() => world.Shows<ScanGatewayView>()));
            world.Tap(world.Get<ScanGatewayView>().ScanButtonTapped);
            Assert.True(world.Until(() => world.Shows<SendPingBusinessView>()));
            // Opened again from the gateway, back again leads to MainView and not to the gateway.
            world.Tap(form.BackButtonTapped);
            Assert.True(world.Until(() => !world.Shows<SendPingBusinessView>()));
            Assert.True(world.Shows<MainView>());
        }
    }
}

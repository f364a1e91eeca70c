/*
 * Tests that drive the app's views through a World harness, starting from a fresh account, by
 * tapping buttons and typing into named fields, then check both the screen and the records in
 * World.Store. Each test builds its own World in a using declaration, so it is disposed when the
 * test returns. Results come from asynchronous work, so checks are wrapped in world.Until and
 * asserted true, and a test fails if a condition never holds. Offline blocks repeat an action
 * without a connection and then check that the stored or shown state is unchanged. The helpers at
 * the bottom find named children of views, read the cells out of UIList lists and simulate taps on
 * toggles.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WOK.Data;
using WOK.UI;
using Xunit;

namespace WOK.Tests
{
    /// <summary>Reminders, notifications, settings and purchases, run from the start.</summary>
    public class ServiceTests
    {
        [Fact]
        public void AReminderIsAddedEditedAndDeletedAndAOneLetterTitleIsRefused()
        {
            using var world = new World();
            // World.Account returns the new account's email; the user id is read once so later
            // checks can find that user's reminders in the store.
            string email = World.Account(), user = World.Store.FindUser(email).Id;
            var add = world.ReminderForm(email);
            // The one-letter title is typed before a date is set, so the refusal at the Set
            // Reminder tap can be tested with an otherwise complete form.
            world.Type<AddReminderView>("titleInputField", "M");
            world.Type<AddReminderView>("noteInputField", "Buy flowers");
            world.Tap(add.OpenDateAndTimePicker);
            var picker = world.Get<DateTimePickerPopupView>();
            var day = System.DateTime.Today.AddDays(3);
            // All picker choices are made in one Tap: a date three days ahead, hour index 9,
            // minute index 30 and time-zone index 2, then Done. The assertion on the stored record
            // expects the reminder at day plus 9.5 hours, so for a day at midnight that is 09:30,
            // with the zone stored as "America/Denver".
            world.Tap(() => { Find<global::UI.Dates.DatePicker>(picker, "DatePicker").SelectedDate = day; Pick(picker, "hourDropdown", 9); Pick(picker, "minuteDropdown", 30); Pick(picker, "timeZonesDropdown", 2); picker.DoneButtonTapped(); });
            // The button is already enabled with a one-letter title, so the title length is
            // checked only when the button is tapped.
            Assert.True(Find<Button>(add, "SetReminderButton").interactable);
            world.Tap(add.SetReminderButtonTapped);
            Assert.Equal(Constant.CHECK_LABEL_MIN_MAX_LENGTH, Find<TMP_Text>(add, "errorIndicatorText").text);
            world.Type<AddReminderView>("titleInputField", "Mum's birthday");
            world.Tap(add.SetReminderButtonTapped);
            Assert.True(world.Until(() => world.Shows<ReminderAddedPopupView>()));
            // Single throws unless the store holds exactly one reminder for this user, so one
            // successful tap adds exactly one record.
            var reminder = World.Store.Reminders.Single(r => r.UserId == user);
            // NotifyAt is Unix seconds; it is turned back into local clock time and compared with
            // the chosen day plus 9 hours 30 minutes.
            Assert.Equal(("Mum's birthday", "Buy flowers", "America/Denver", day.AddHours(9.5)), (reminder.Label, reminder.Note, reminder.TimeZone,
                System.DateTimeOffset.FromUnixTimeSeconds(reminder.NotifyAt).LocalDateTime));

            world.Tap(world.Get<ReminderAddedPopupView>().BackButtonTapped);
            world.Menu(Menu.MenuType.EVENTREMINDER);
            var list = world.Get<EventReminderView>();
            Assert.True(world.Until(() => list.IsVisible && Cells(list).Length == 1));
            // Editing reopens the same AddReminderView instance, which is why `add` is reused
            // below.
            world.Tap(Cells(list)[0].EditButtonTapped);
            Assert.True(world.Until(() => add.IsVisible));
            // Without a connection the title is changed and the form is left with Back, so the
            // edit is never sent.
            world.Offline(() =>
            {
                world.Type<AddReminderView>("titleInputField", "Gran's birthday");
                world.Tap(add.BackButtonTapped);
                Assert.True(world.Until(() => list.IsVisible));
                world.Tap(Cells(list)[0].EditButtonTapped);
                Assert.True(world.Until(() => add.IsVisible));
            });
            // After reopening, the form shows the stored title, so the change made offline was
            // discarded.
            Assert.Equal("Mum's birthday", Find<TMP_InputField>(add, "titleInputField").text);
            world.Type<AddReminderView>("titleInputField", "Dad's birthday");
            world.Tap(add.SetReminderButtonTapped);
            // The record read earlier is checked again, so the edit has to change that reminder
            // rather than add a second one.
            Assert.True(world.Until(() => reminder.Label == "Dad's birthday" && world.Shows<ReminderAddedPopupView>()));
            // Only the title was retyped, so the note must survive the edit.
            Assert.Equal("Buy flowers", reminder.Note);

            world.Tap(world.Get<ReminderAddedPopupView>().BackButtonTapped);
            world.Menu(Menu.MenuType.EVENTREMINDER);
            Assert.True(world.Until(() => list.IsVisible && Cells(list).Length == 1 && Find<TMP_Text>(Cells(list)[0], "titleText").text == "Dad's birthday"));
            world.Tap(Cells(list)[0].DeleteButtonTapped);
            // Deleting asks for confirmation; answering YES lets the delete go through.
            world.Answer("YES");
            // Both the list cells and the store must be empty, so the delete reaches the server as
            // well as the screen.
            Assert.True(world.Until(() => Cells(list).Length == 0 && !World.Store.Reminders.Any(r => r.UserId == user)));
            // With no reminders left, the empty-list text is shown.
            Assert.True(Find<TMP_Text>(list, "remindersText").gameObject.activeSelf);
        }

        [Fact]
        public void NotificationsOfReceivedPingsAreReadOneAndAllDeletedAndCleared()
        {
            using var world = new World();
            string email = World.Account();
            var user = World.Store.FindUser(email);
            // The three pings are delivered before login, so their notifications are there when
            // the list first loads.
            Receive(user, 3);
            Assert.True(world.LogIn(email));
            world.Menu(Menu.MenuType.NOTIFICATION);
            var view = world.Get<NotificationsView>();
            // `mine` is a deferred LINQ query, so every later check enumerates the store again and
            // sees its current contents.
            var mine = World.Store.Notifications.Where(n => n.UserId == user.Id);
            // Cells and their texts are re-read on each call because the list rebuilds its cells
            // after reads and deletes.
            UINotificationCell[] cells() => Cells<UINotificationCell>(view, "notificationList");
            string text(int i) => Find<TMP_Text>(cells()[i], "messageText").text;
            Assert.True(world.Until(() => cells().Length == 3));
            Assert.Equal("You've received a Ping!", Find<TMP_Text>(cells()[0], "titleText").text);
            // The texts are captured now so the right notifications can still be identified after
            // the cells shift.
            string first = text(0), second = text(1);
            world.Tap(cells()[0].ReadNotificationButtonTapped);
            // Exactly one notification may be read, it must be the first one, and its cell must
            // hide the unread background.
            Assert.True(world.Until(() => mine.SingleOrDefault(n => n.Read)?.Desc == first && !Find<Transform>(cells()[0], "UnreadReadBackground").gameObject.activeSelf));
            world.Tap(cells()[1].DeleteNotificationButtonTapped);
            Assert.True(world.Until(() => mine.Count() == 2 && cells().Length == 2));
            Assert.DoesNotContain(mine, n => n.Desc == second);
            // Without a connection, only the end of loading is awaited; the online Read All and
            // Clear All below still have to work afterwards.
            world.Offline(() =>
            {
                world.Tap(view.ReadAllButtonTapped);
                Assert.True(world.Until(() => !world.Shows<LoadingView>()));
                world.Tap(cells()[0].DeleteNotificationButtonTapped);
                Assert.True(world.Until(() => !world.Shows<LoadingView>()));
            });
            world.Tap(view.ReadAllButtonTapped);
            // Read All must mark every one of the user's notifications as read in the store.
            Assert.True(world.Until(() => mine.All(n => n.Read)));
            world.Tap(view.ClearAllButtonTapped);
            // Clear All empties both the store and the list.
            Assert.True(world.Until(() => !mine.Any() && cells().Length == 0));
            Assert.True(Find<TMP_Text>(view, "notificationText").gameObject.activeSelf);
            // With nothing left, the empty text is shown and the Clear All button is hidden.
            Assert.False(Find<Button>(view, "ClearAllButton").gameObject.activeSelf);
        }

        [Fact]
        public void ThePushNotificationSettingIsSavedOnTheServerAndShownAgain()
        {
            using var world = new World();
            string email = world.SignIn();
            world.Menu(Menu.MenuType.SETTINGS);
            var setting = world.Get<SettingView>();
            // The toggle is found before its view is opened; Find also searches inactive children,
            // so hidden views can be searched.
            var toggle = Find<UINotificationToggle>(world.Get<ManagePushNotificationsView>(), "notificationToggle");
            world.Tap(setting.PushNotificationsButtonTapped);
            // A freshly signed-in account starts with push notifications on.
            Assert.True(world.Until(() => world.Shows<ManagePushNotificationsView>()) && toggle.IsOn);
            // OnPointerClick is called with null event data to stand in for a tap on the toggle's
            // button.
            world.Tap(() => toggle.GetComponent<Button>().OnPointerClick(null));
            // Switching off is stored on the server as NotificationEnabled 0.
            Assert.True(world.Until(() => World.Store.FindUser(email).NotificationEnabled == 0 && !world.Get<LoadingView>().IsVisible));
            world.Run(); // the profile is fetched again
            // The toggle is tapped again offline; after the view is reopened it still shows off,
            // so the offline change was not kept.
            world.Offline(() =>
            {
                world.Tap(() => toggle.GetComponent<Button>().OnPointerClick(null));
                Assert.True(world.Until(() => !world.Get<LoadingView>().IsVisible));
            });
            world.Tap(world.Get<ManagePushNotificationsView>().BackButtonTapped);
            Assert.True(world.Until(() => setting.IsVisible));
            world.Tap(setting.PushNotificationsButtonTapped);
            Assert.True(world.Until(() => world.Shows<ManagePushNotificationsView>()));
            Assert.False(toggle.IsOn);
            // Player.Exceptions must stay empty, so none of these steps, including the offline
            // one, raised an exception.
            Assert.Empty(Player.Exceptions);
        }

        [Fact]
        public void TermsAndPrivacyLinksOpenTheServersUrlsFromSignupSettingsAndSendPing()
        {
            using var world = new World();
            // The expected links are built from World.Url, the server's base address.
            string email = World.Account(), terms = World.Url + "terms-and-conditions", privacy = World.Url + "privacy-policy";
            // The account gets one ping before the send form is opened at the end of the test.
            World.Store.GrantPings(email, 1);
            // Earlier tests may have opened URLs, so the list is cleared and only this test's
            // links are compared.
            Application.OpenedURLs.Clear();
            Constant.TermsAndConditionsURL = Constant.PrivacyPolicyURL = null; // the splash reads them from settings/urls
            world.ToLogin();
            world.Tap(world.Get<LoginView>().SignupButtonTapped);
            Assert.True(world.Until(() => world.Shows<SignupView>()));
            world.Tap(world.Get<SignupView>().TermsAndConditionsButtonTapped);
            world.Tap(world.Get<SignupView>().PrivacyPolicyButtonTapped);
            // Member Login leaves the signup screen so the same account can log in.
            world.Tap(world.Get<SignupView>().MemberLoginButtonTapped);
            Assert.True(world.LogIn(email));
            world.Menu(Menu.MenuType.SETTINGS);
            Assert.True(world.Until(() => world.Shows<SettingView>()));
            world.Tap(world.Get<SettingView>().TermsAndConditionsButtonTapped);
            world.Tap(world.Get<SettingView>().PrivacyPolicyButtonTapped);
            world.Tap(world.SendForm().TermsAndConditionsButtonTapped);
            // The order matters: signup terms, signup privacy, settings terms, settings privacy,
            // then the send form's terms.
            Assert.Equal(new[] { terms, privacy, terms, privacy, terms }, Application.OpenedURLs);
        }

        [Fact]
        public void BuyingPingsListsThePackagesOpensTheCheckoutAndTakesOnlyAValidBusinessCode()
        {
            using var world = new World();
            string email = World.Account();
            Assert.True(world.LogIn(email));
            var view = world.Get<PurchaseView>();
            var popup = world.Get<BusinessCodePopupView>();
            // Straight after login, an account without pings lands on the purchase view.
            Assert.True(view.IsVisible);
            Assert.True(world.Until(() => Packs(view).Length == 3));
            // The second package cell is the one subtitled "Top Pick".
            Assert.Equal("Top Pick", Find<TMP_Text>(Packs(view)[1], "subtitleText").text);
            world.Tap(view.HaveBusinessButtonTapped);
            Assert.True(world.Until(() => popup.IsVisible));
            world.Type<BusinessCodePopupView>("codeInputField", "NOSUCHCODE");
            // An unknown code produces a modal with the server's message rather than an inline
            // error.
            world.Tap(popup.ApplyButtonTapped);
            Assert.True(world.Until(() => world.Get<ModalView>().IsVisible));
            Assert.Equal("This business code isn't valid.", world.Get<ModalView>().message.text);
            world.Answer("OK");
            // Dismissing the modal also closes the code popup and leaves the purchase view open.
            Assert.True(world.Until(() => !popup.IsVisible) && view.IsVisible);
            world.Tap(view.HaveBusinessButtonTapped);
            world.Type<BusinessCodePopupView>("codeInputField", "SUNRISE10");
            Assert.True(Find<Button>(popup, "applyButton").interactable);
            world.Tap(popup.ApplyButtonTapped);
            // A valid code closes the popup and is shown on the purchase view in its own panel.
            Assert.True(world.Until(() => !popup.IsVisible && Find<TMP_Text>(view, "codeText").text == "SUNRISE10"));
            Assert.True(Find<Transform>(view, "addedBusinessCodePanel").gameObject.activeSelf);
            Choose(world, Packs(view)[1]);
            Assert.True(Find<Button>(view, "checkoutButton").interactable);
            // URLs are cleared just before checkout so that Single below sees only the checkout
            // link.
            Application.OpenedURLs.Clear();
            world.Tap(view.PayAsYouGoCheckoutButtonTapped);
            Assert.True(world.Until(() => world.Shows<MainView>()));
            var checkout = World.Store.Checkouts.Values.Single(c => c.UserId == World.Store.FindUser(email).Id);
            // The checkout for the Top Pick package carries its product id, a quantity of 5 and
            // the business code entered earlier.
            Assert.Equal(("com.wok.top_pick", 5, "SUNRISE10"), (checkout.ProductId, checkout.Quantity, checkout.OrganizationCode));
            Assert.Equal(World.Url + "checkout/" + checkout.Id, Application.OpenedURLs.Single());
            // Opening a checkout grants nothing, so the user still owns no pings.
            Assert.Empty(World.Store.Owned(World.Store.FindUser(email)));
        }

        [Fact]
        public void SubscribingOpensTheCheckoutAndASubscriberChangesOnlyToACheaperPlanAndCannotActivateATrialUnpaid()
        {
            using var world = new World();
            string email = World.Account();
            var user = World.Store.FindUser(email);
            Assert.True(world.LogIn(email));
            var view = world.Get<PurchaseView>();
            Assert.True(world.Until(() => Plans(view).Length == 3));
            // With no subscription, the trial checkout button is shown.
            Assert.True(Find<Button>(view, "checkoutTrialButton").gameObject.activeSelf);
            Choose(world, Plans(view)[1]);
            Application.OpenedURLs.Clear();
            world.Tap(view.SubscriptionCheckoutButtonTapped);
            Assert.True(world.Until(() => world.Shows<MainView>()));
            var checkout = World.Store.Checkouts.Values.Single(c => c.UserId == user.Id);
            Assert.Equal(("subscription", "com.wok.ping_plus"), (checkout.Kind, checkout.ProductId));
            Assert.Equal(World.Url + "checkout/" + checkout.Id, Application.OpenedURLs.Single());
            // The checkout link opened, but no subscription exists until the store records one.
            Assert.Null(user.Sub);

            // The store sets the subscription directly, standing in for a completed payment.
            World.Store.SetSubscription(email, "plan-plus");
            OpenPurchases(world);
            Assert.True(world.Until(() => Find<Button>(view, "changeSubscriptionButton").gameObject.activeSelf && !world.Get<LoadingView>().IsVisible));
            // Run lets the remaining work finish before the plan cells are inspected.
            world.Run();
            // The current plan's cell, index 1, offers Cancel.
            Assert.True(Find<Button>(Plans(view)[1], "cancelButton").gameObject.activeSelf);
            Choose(world, Plans(view)[2]);
            world.Tap(view.SubscriptionChangeButtonTapped);
            Assert.True(world.Until(() => world.Get<ModalView>().IsVisible));
            // Changing to the plan at index 2 is refused with a billing message and the plan stays
            // "plan-plus".
            Assert.Contains("Billing isn't available", world.Get<ModalView>().message.text);
            world.Answer("OK");
            Assert.True(world.Until(() => world.Shows<MainView>()));
            Assert.Equal("plan-plus", user.Sub.PlanId);
            OpenPurchases(world);
            Assert.True(world.Until(() => Plans(view).Length == 3 && !world.Get<LoadingView>().IsVisible));
            world.Run();
            // Changing to the plan at index 0 succeeds and the subscription becomes "plan-lite".
            Choose(world, Plans(view)[0]);
            world.Tap(view.SubscriptionChangeButtonTapped);
            Assert.True(world.Until(() => world.Shows<SubscriptionActiveView>()));
            Assert.Equal("plan-lite", user.Sub.PlanId);
            world.Tap(world.Get<SubscriptionActiveView>().DoneButtonTapped);
            Assert.True(world.Until(() => world.Shows<MainView>()));

            // A trial subscription shows an Active button; tapping it gives a modal and the status
            // stays "trial".
            World.Store.SetSubscription(email, "plan-lite", "trial");
            OpenPurchases(world);
            Assert.True(world.Until(() => Find<Button>(Plans(view)[0], "activeButton").gameObject.activeSelf));
            world.Tap(Plans(view)[0].ActiveButtonTapped);
            Assert.True(world.Until(() => world.Get<ModalView>().IsVisible));
            world.Answer("OK");
            Assert.True(world.Until(() => world.Shows<MainView>()));
            Assert.Equal("trial", user.Sub.Status);
        }

        [Fact]
        public void CancellingASubscriptionEndsItAndReturnsToTheWall()
        {
            using var world = new World();
            string email = World.Account();
            World.Store.SetSubscription(email, "plan-plus");
            Assert.True(world.LogIn(email));
            var view = world.Get<PurchaseView>();
            Assert.True(world.Until(() => Plans(view).Length == 3));
            // Cancel on the subscribed plan's cell opens the cancel view; Continue must end on the
            // main view with the status "unsubscribed".
            world.Tap(Plans(view)[1].CancelButtonTapped);
            Assert.True(world.Until(() => world.Shows<SubscriptionCancelView>()));
            world.Tap(world.Get<SubscriptionCancelView>().ContinueButtonTapped);
            Assert.True(world.Until(() => world.Shows<MainView>() && !world.Shows<SubscriptionCanceledView>()));
            Assert.Equal("unsubscribed", World.Store.FindUser(email).Sub.Status);
        }

        [Fact]
        public void AReminderNeedsADateBeforeItCanBeSetAndANoteOfTwoToTwoHundredLetters()
        {
            using var world = new World();
            string email = World.Account();
            var add = world.ReminderForm(email);
            world.Type<AddReminderView>("titleInputField", "Anniversary");
            // Clearing the title shows the empty-field error as soon as the field changes, with no
            // tap needed.
            world.Type<AddReminderView>("titleInputField", "");
            Assert.Equal(Constant.CHECK_EMPTY_FIELD_LABEL, Find<TMP_Text>(add, "errorIndicatorText").text);
            world.Type<AddReminderView>("titleInputField", "Anniversary");
            // The note is 201 letters long; Set Reminder stays disabled only because no date has
            // been chosen yet.
            world.Type<AddReminderView>("noteInputField", new string('x', 201));
            Assert.False(Find<Button>(add, "SetReminderButton").interactable);
            world.Tap(add.OpenDateAndTimePicker);
            // Done without changing anything uses the picker's defaults, and that is enough to
            // enable the button.
            world.Tap(world.Get<DateTimePickerPopupView>().DoneButtonTapped);
            Assert.True(Find<Button>(add, "SetReminderButton").interactable);
            world.Tap(add.SetReminderButtonTapped);
            // The note length is checked on tap, and the reminder is refused.
            Assert.Equal(Constant.CHECK_NOTE_MIN_MAX_LENGTH, Find<TMP_Text>(add, "errorIndicatorText").text);
            world.Run();
            // After letting pending work run, the store must still hold no reminder for this
            // account.
            Assert.DoesNotContain(World.Store.Reminders, r => r.UserId == World.Store.FindUser(email).Id);
        }

        [Fact]
        public void PurchaseButtonsFollowTheSubscriptionAndOnlyStripeOnesAreCancelledInTheApp()
        {
            using var world = new World();
            string email = World.Account();
            World.Store.SetSubscription(email, "plan-plus", "expired");
            Assert.True(world.LogIn(email));
            var view = world.Get<PurchaseView>();
            Assert.True(world.Until(() => Plans(view).Length == 3));
            // An expired subscription shows only the subscribe checkout button; Assert.Equal
            // compares the three visibility flags in order.
            Assert.Equal(new[] { true, false, false }, new[] { "checkoutSubscriptionButton", "checkoutTrialButton", "changeSubscriptionButton" }
                .Select(b => Find<Button>(view, b).gameObject.activeSelf));
            // Every plan cell keeps its selection toggle visible.
            Assert.All(Plans(view), c => Assert.True(Find<Toggle>(c, "toggleButton").gameObject.activeSelf));

            // With provider 1, tapping Cancel opens a modal titled "Cancel Subscription" right
            // away instead of the cancel view, and the status stays "active".
            World.Store.SetSubscription(email, "plan-plus", provider: 1);
            OpenPurchases(world);
            Assert.True(world.Until(() => Find<Button>(view, "changeSubscriptionButton").gameObject.activeSelf && !world.Get<LoadingView>().IsVisible));
            world.Run();
            world.Tap(Plans(view)[1].CancelButtonTapped);
            Assert.True(world.Get<ModalView>().IsVisible);
            Assert.Equal("Cancel Subscription", world.Get<ModalView>().title.text);
            world.Answer("OK");
            world.Run();
            Assert.True(view.IsVisible && !world.Shows<SubscriptionCancelView>());
            Assert.Equal("active", World.Store.FindUser(email).Sub.Status);
        }

        /// <summary>
        /// Opens the purchase view from the settings menu and waits until each screen is showing.
        /// </summary>
        static void OpenPurchases(World world)
        {
            world.Menu(Menu.MenuType.SETTINGS);
            Assert.True(world.Until(() => world.Shows<SettingView>()));
            world.Tap(world.Get<SettingView>().PurchasesButtonTapped);
            Assert.True(world.Until(() => world.Shows<PurchaseView>()));
        }

        /// <summary>Another account sends count pings to user; the server delivers them on its next request.</summary>
        static void Receive(WOK.Server.User user, int count)
        {
            // A fresh sender account is granted the pings, which are then marked as sent to the
            // user directly on the store's records.
            string sender = World.Account();
            // Each brick's fields are written while holding World.Store.Sync, so code that locks
            // the same object never sees a half-written brick; SenderId is the brick's own owner
            // and SendAt is the store's clock.
            foreach (var brick in World.Store.GrantPings(sender, count))
                lock (World.Store.Sync)
                    (brick.Sent, brick.SenderId, brick.SenderName, brick.RecipientId, brick.SendAt) = (true, brick.OwnerId, "Test User", user.Id, World.Store.Now);
        }

        /// <summary>
        /// Reads a list's current cells, skipping null entries, and returns the component of type T
        /// from each.
        /// </summary>
        static T[] Cells<T>(Component view, string list) where T : Component =>
            Find<UIList>(view, list).Cells.Where(c => c != null).Select(c => c.GetComponent<T>()).ToArray();

        /// <summary>
        /// Short forms for the three lists these tests read: subscription plans, pay-as-you-go
        /// packages and reminders.
        /// </summary>
        static UISubscriptionPackageCell[] Plans(PurchaseView view) => Cells<UISubscriptionPackageCell>(view, "subscriptionList");
        static UIPayAsYouGoPackageCell[] Packs(PurchaseView view) => Cells<UIPayAsYouGoPackageCell>(view, "payAsYouGoList");
        static UIEventReminderCell[] Cells(EventReminderView view) => Cells<UIEventReminderCell>(view, "remindersList");

        /// <summary>The object named name on a view, of type T.</summary>
        static T Find<T>(Component view, string name) where T : Component =>
            view.GetComponentsInChildren<T>(true).First(c => c.name == name);

        /// <summary>Chooses option index in the dropdown named name on a view.</summary>
        static void Pick(Component view, string name, int index) => Find<TMP_Dropdown>(view, name).value = index;

        /// <summary>Taps a package cell's toggle: the engine hands the tap to every click handler on it.</summary>
        static void Choose(World world, Component cell) => world.Tap(() =>
        {
            // Every IPointerClickHandler on the toggle object is invoked with null event data, so
            // all of the cell's click handling runs inside one Tap.
            foreach (var handler in Find<Toggle>(cell, "toggleButton").GetComponents<UnityEngine.EventSystems.IPointerClickHandler>())
                handler.OnPointerClick(null);
        });
    }
}

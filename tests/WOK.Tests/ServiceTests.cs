using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WOK.Data;
using WOK.UI;
using Xunit;

namespace WOK.Tests
{
    /// <summary>Reminders, notifications, settings and purchases, run from the start (issue 7).</summary>
    public class ServiceTests
    {
        [Fact]
        public void AReminderIsAddedEditedAndDeletedAndAOneLetterTitleIsRefused()
        {
            using var world = new World();
            string email = World.Account(), user = World.Store.FindUser(email).Id;
            Assert.True(world.LogIn(email));
            Open(world, Menu.MenuType.EVENTREMINDER);
            var add = world.Get<AddReminderView>();
            world.Tap(world.Get<EventReminderView>().AddReminderButtonTapped);
            Assert.True(world.Until(() => add.IsVisible));
            world.Type<AddReminderView>("titleInputField", "M");
            world.Type<AddReminderView>("noteInputField", "Buy flowers");
            world.Tap(add.OpenDateAndTimePicker);
            var picker = world.Get<DateTimePickerPopupView>();
            world.Tap(() => { Pick(picker, "hourDropdown", 9); Pick(picker, "timeZonesDropdown", 2); picker.DoneButtonTapped(); });
            Assert.True(Find<Button>(add, "SetReminderButton").interactable);
            world.Tap(add.SetReminderButtonTapped);
            Assert.Equal(Constant.CHECK_LABEL_MIN_MAX_LENGTH, Find<TMP_Text>(add, "errorIndicatorText").text);
            world.Type<AddReminderView>("titleInputField", "Mum's birthday");
            world.Tap(add.SetReminderButtonTapped);
            Assert.True(world.Until(() => world.Shows<ReminderAddedPopupView>()));
            var reminder = World.Store.Reminders.Single(r => r.UserId == user);
            Assert.Equal(("Mum's birthday", "Buy flowers", "America/Denver", 9), (reminder.Label, reminder.Note, reminder.TimeZone,
                System.DateTimeOffset.FromUnixTimeSeconds(reminder.NotifyAt).LocalDateTime.Hour));

            world.Tap(world.Get<ReminderAddedPopupView>().BackButtonTapped);
            Open(world, Menu.MenuType.EVENTREMINDER);
            var list = world.Get<EventReminderView>();
            Assert.True(world.Until(() => Cells(list).Length == 1));
            world.Tap(Cells(list)[0].EditButtonTapped);
            Assert.True(world.Until(() => add.IsVisible));
            world.Type<AddReminderView>("titleInputField", "Dad's birthday");
            world.Tap(add.SetReminderButtonTapped);
            Assert.True(world.Until(() => reminder.Label == "Dad's birthday" && world.Shows<ReminderAddedPopupView>()));
            Assert.Equal("Buy flowers", reminder.Note);

            world.Tap(world.Get<ReminderAddedPopupView>().BackButtonTapped);
            Open(world, Menu.MenuType.EVENTREMINDER);
            Assert.True(world.Until(() => Cells(list).Length == 1 && Find<TMP_Text>(Cells(list)[0], "titleText").text == "Dad's birthday"));
            world.Tap(Cells(list)[0].DeleteButtonTapped);
            Answer(world, "YES");
            Assert.True(world.Until(() => Cells(list).Length == 0 && !World.Store.Reminders.Any(r => r.UserId == user)));
            Assert.True(Find<TMP_Text>(list, "remindersText").gameObject.activeSelf);
            Assert.Empty(Player.Exceptions);
        }

        static UIEventReminderCell[] Cells(EventReminderView view) =>
            Find<UIList>(view, "remindersList").Cells.Where(c => c != null).Select(c => c.GetComponent<UIEventReminderCell>()).ToArray();

        /// <summary>The object named name on a view, of type T.</summary>
        static T Find<T>(Component view, string name) where T : Component =>
            view.GetComponentsInChildren<T>(true).First(c => c.name == name);

        /// <summary>Taps a menu entry in the side menu.</summary>
        static void Open(World world, Menu.MenuType menu) => world.Tap(() =>
        {
            SliderView.Instance.Show();
            world.Get<SliderView>().GetComponentsInChildren<UISideMenuButton>(true).First(b => b.bottomType == menu).OnPointerClick(null);
        });

        /// <summary>Chooses option index in the dropdown named name on a view.</summary>
        static void Pick(Component view, string name, int index) => Find<TMP_Dropdown>(view, name).value = index;

        /// <summary>Taps the alert's button labelled label.</summary>
        static void Answer(World world, string label) => world.Tap(() =>
            world.Get<ModalView>().ButtonTapped(world.Get<ModalView>().GetComponentsInChildren<Button>(true)
                .First(b => b.gameObject.activeSelf && b.GetComponentInChildren<TMP_Text>().text == label)));
    }
}

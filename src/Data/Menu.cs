/*
 * Enumerates the menu destinations, with NONE first so it equals 0. Each value's number follows
 * its position, so inserting or reordering members changes the numbers of the ones after it.
 */
namespace WOK.Data
{
    public class Menu
    {
        public enum MenuType
        {
            NONE,
            MYPROFILE,
            SENDGIFT,
            MYPINGS,
            FINDPING,
            SETTINGS,
            EVENTREMINDER,
            AREXPERIANCE,
            WOK,
            PURCHASE,
            REMINDER,
            NOTIFICATION,
            MANAGE_NOTIFICATION,
            SCAN
        }
    }
}

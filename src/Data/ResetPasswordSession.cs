/*
 * Holds the email used during a password reset in one static property shared across the app.
 */
namespace WOK.Data
{
    public static class ResetPasswordSession
    {
        public static string Email { get; set; }

        /// <summary>
        /// Sets the email to an empty string, not null.
        /// </summary>
        public static void Clear()
        {
            Email = string.Empty;
        }
    }
}

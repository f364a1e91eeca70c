/*
 * Lists the login methods: Email, Google and Apple. By declaration order they take the values 0, 1
 * and 2.
 */
namespace WOK.Data
{
    public class LoginType
    {
        public enum Type
        {
            Email,
            Google,
            Apple
        }
    }
}

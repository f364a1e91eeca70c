/*
 * Drives the app's account screens end to end through a World harness. Each test builds a World,
 * which the using declaration disposes, moves it to a view, types into fields by name and taps
 * view handlers. It then waits with Until for the next view or text and asserts the result.
 * Results are checked on screen (error texts, shown views, whether a button is interactable) and
 * in the shared World.Store, which is read under its Sync lock through ServerUser. Codes come from
 * the store through TypeOtp, and Restart builds a second World to test start-up from the stored
 * login.
 */
using System;
using System.Linq;
using AppleAuth;
using Google;
using UnityEngine;
using UnityEngine.UI;
using WOK.Models;
using WOK.Server;
using WOK.UI;
using Xunit;
using MenuType = WOK.Data.Menu.MenuType;

namespace WOK.Tests
{
    /// <summary>The account jobs from the start: sign-up, logins, auto-login, password reset, profile, password, delete, logout.</summary>
    public class AccountTests
    {
        private static string NewEmail(string who = "new") => who + Guid.NewGuid().ToString("N")[..10] + "@example.com";

        /// <summary>
        /// Types the last code the store issued for email into the hidden code field, the field
        /// name the code views share, so a test enters the same code the server expects.
        /// </summary>
        private static void TypeOtp<T>(World world, string email) where T : MonoBehaviour =>
            world.Type<T>("hiddenOtpInputFiled", World.Store.LastOtp(email));

        /// <summary>Taps a view's button, which a person can tap only while it is shown and enabled: calls its handler,
        /// or, with none, what the scene wires to the button.</summary>
        private static void Press<T>(World world, string button, Action handler = null) where T : MonoBehaviour
        {
            // Including inactive children (true) makes a hidden button still match by name, so a
            // hidden button fails the assertion below with its name instead of making First throw.
            var shown = world.Get<T>().GetComponentsInChildren<Button>(true).First(b => b.name == button);
            Assert.True(shown.IsActive() && shown.IsInteractable(), button + " cannot be tapped");
            // A given handler is called directly once the button has passed the check. With none,
            // OnPointerClick(null) runs whatever the scene put on the button's onClick.
            world.Tap(handler ?? (() => shown.OnPointerClick(null)));
        }

        /// <summary>
        /// The store is shared with the running app, so every read takes Sync first. Tests expect
        /// null here for an address with no account, such as one deleted or changed.
        /// </summary>
        private static User ServerUser(string email) { lock (World.Store.Sync) return World.Store.FindUser(email); }

        /// <summary>
        /// Runs twice, with and without a picture, and expects ProfileUrl to be set exactly when a
        /// picture was chosen.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SignUpVerifiesTheCodeAndLogsInToPurchaseView(bool withPicture)
        {
            using var world = new World();
            world.ToLogin();
            world.Tap(world.Get<LoginView>().SignupButtonTapped);
            Assert.True(world.Until(() => world.Shows<SignupView>()));
            if (withPicture)
            {
                // The picture is arranged before ProfileButtonTapped so the pick has something to
                // return, and Run(1) lets the app take it in before the form is filled.
                world.Picture();
                world.Tap(world.Get<SignupView>().ProfileButtonTapped);
                world.Run(1);
            }

            string email = NewEmail();
            world.Type<SignupView>("fullNameInputField", "New Person");
            world.Type<SignupView>("phoneNumberInputField", "5551234567");
            world.Type<SignupView>("emailInputField", email);
            world.Type<SignupView>("passwordInputField", World.Password);
            world.Type<SignupView>("confirmpasswordInputField", World.Password);
            world.Toggle<SignupView>("agreeToggle", true);
            world.Toggle<SignupView>("AgeVerificationToggle", true);
            // Press asserts that signupButton is active and interactable, so the test also shows
            // that this fully filled form enables the button before its handler is called.
            Press<SignupView>(world, "signupButton", world.Get<SignupView>().SignupButtonTapped);
            Assert.True(world.Until(() => world.Shows<VerifySignupOTPView>()));

            // Reads the code the store sent to this email, just as a person would read it from
            // their mail.
            TypeOtp<VerifySignupOTPView>(world, email);
            Press<VerifySignupOTPView>(world, "nextButton", world.Get<VerifySignupOTPView>().NextButtonTapped);
            // Closes the dialog shown once the code is accepted. Only after that does the app move
            // on to PurchaseView.
            world.Answer("OK");
            Assert.True(world.Until(() => world.Shows<PurchaseView>()));
            // Checks the server side: the account is verified and stores the typed name.
            var user = ServerUser(email);
            Assert.True(user.Verified);
            Assert.Equal("New Person", user.FullName);
            Assert.Equal(withPicture, user.ProfileUrl != null);
        }

        [Fact]
        public void SignUpRefusesAnEmailWithoutADomainAndPasswordsThatDiffer()
        {
            using var world = new World();
            world.ToLogin();
            world.Tap(world.Get<LoginView>().SignupButtonTapped);
            Assert.True(world.Until(() => world.Shows<SignupView>()));
            // The phone is valid, but the email lacks a top-level part and the confirmation
            // differs from the password by one character, so two errors are waiting.
            world.Type<SignupView>("fullNameInputField", "New Person");
            world.Type<SignupView>("phoneNumberInputField", "5551234567");
            world.Type<SignupView>("emailInputField", "new.person@example");
            world.Type<SignupView>("passwordInputField", World.Password);
            world.Type<SignupView>("confirmpasswordInputField", "Secret@124");

            // The handler is tapped directly rather than through Press, so the view's checks run
            // whether or not the button is enabled. The email error is named first, and the
            // password mismatch appears only once the email is valid.
            world.Tap(world.Get<SignupView>().SignupButtonTapped);
            Assert.Equal(Constant.CHECK_INVALID_EMAIL_FORMAT, world.Text<SignupView>("errorIndicatorText"));
            world.Type<SignupView>("emailInputField", NewEmail());
            world.Tap(world.Get<SignupView>().SignupButtonTapped);
            Assert.Equal(Constant.MATCH_PASSWORD, world.Text<SignupView>("errorIndicatorText"));
            // After the refusal nothing navigates: a second of running still leaves SignupView on
            // screen.
            world.Run(1);
            Assert.True(world.Shows<SignupView>());
        }

        [Fact]
        public void EmailLoginRefusesAWrongPasswordAndGoesToPurchaseViewTheFirstTime()
        {
            // World.Account creates a ready account before the World starts and returns its email.
            string email = World.Account();
            using var world = new World();
            world.ToLogin();
            // On the default platform the Apple button stays inactive. The Apple test shows it
            // once the platform is IPhonePlayer.
            Assert.False(world.Get<LoginView>().transform.Find("appleLoginButton").gameObject.activeSelf);
            world.Type<LoginView>("emailInputField", email);
            world.Type<LoginView>("passwordInputField", "Wrong@123");
            Press<LoginView>(world, "loginButton", world.Get<LoginView>().LoginButtonTapped);
            // The server's refusal reaches the view with a leading "*", and the login screen
            // stays.
            Assert.True(world.Until(() => world.Text<LoginView>("errorIndicatorText") == "*The password you entered is incorrect."));
            Assert.True(world.Shows<LoginView>());

            // LogIn returns whether it succeeded. An account's first login lands on PurchaseView,
            // while the logout test shows that a later login lands on MainView.
            Assert.True(world.LogIn(email));
            Assert.True(world.Shows<PurchaseView>());
        }

        [Fact]
        public void LogoutEndsTheSessionAndForgetsTheLoginAndTheNextLoginSkipsPurchaseView()
        {
            using var world = new World();
            // SignIn leaves the world logged in and returns the account's email for checks against
            // the store.
            string email = world.SignIn();
            world.Menu(MenuType.SETTINGS);
            Assert.True(world.Until(() => world.Shows<SettingView>()));
            world.Tap(world.Get<SettingView>().LogoutButtonTapped);
            // Logout asks twice: YES confirms, then Ok closes the notice.
            world.Answer("YES");
            world.Answer("Ok");
            Assert.True(world.Until(() => world.Shows<LoginView>()));
            // With LoginType gone from PlayerPrefs, a restart has no stored login to reuse.
            Assert.False(PlayerPrefs.HasKey(Constant.LoginType));
            // The server also drops every session of this user, not just the app's state.
            lock (World.Store.Sync) Assert.DoesNotContain(World.Store.Sessions.Values, s => s.UserId == ServerUser(email).Id);

            // The same account logging in a second time skips PurchaseView and goes straight to
            // MainView.
            Assert.True(world.LogIn(email));
            Assert.True(world.Shows<MainView>());
        }

        [Fact]
        public void StartUpLogsInAgainFromPlayerPrefsStraightToMainView()
        {
            using var world = new World();
            world.SignIn();

            // Restart starts another World from the same PlayerPrefs, and it is disposed
            // separately by its own using declaration.
            using var again = world.Restart();
            Assert.True(again.Until(() => again.Shows<MainView>()));
            // The stored login is used silently, with no login screen in between.
            Assert.False(again.Shows<LoginView>());
        }

        [Fact]
        public void StartUpGoesToLoginWhenThePingsFailToLoadAfterTheStoredLogin()
        {
            using var world = new World();
            string email = world.SignIn();

            using var again = world.Restart();
            // Waits until the subscription status has loaded, which shows the stored login worked,
            // before ending the user's sessions in the store.
            Assert.True(again.Until(() => again.Get<PurchaseModel>().GetSubscriptionStatusData.Status != null));
            lock (World.Store.Sync) World.Store.EndSessions(ServerUser(email)); // the session ends while the pings load
            // The requests that follow fail for lack of a session, and start-up falls back to the
            // login screen.
            Assert.True(again.Until(() => again.Shows<LoginView>()));
        }

        [Fact]
        public void StartUpAsksForAnUpdateWhenTheServerAnnouncesANewerVersion()
        {
            // Announces a newer version in the shared store. The finally block puts "1.3" back so
            // the value does not reach other tests.
            World.Store.AppVersion = "1.4";
            try
            {
                using var world = new World();
                Assert.True(world.Until(() => world.Shows<ModalView>()));
                Assert.Equal("App Update", world.Text<ModalView>("title"));
                // Three seconds later start-up still waits on the modal: neither the guide nor the
                // login screen has appeared.
                world.Run(3);
                Assert.False(world.Shows<GuideView>() || world.Shows<LoginView>());
                world.Answer("Later"); // the server's notice is not forced
                // Answering Later lets start-up continue to GuideView.
                Assert.True(world.Until(() => world.Shows<GuideView>()));
            }
            finally { World.Store.AppVersion = "1.3"; }
        }

        [Fact]
        public void GoogleLoginSignsInWithTheFirebaseTokenAndLogsInAgainAtStartUp()
        {
            // The chained assignment sets the account the Google sign-in returns and keeps it for
            // the store lookup.
            string account = GoogleSignIn.Account = NewEmail("google.");
            using var world = new World();
            var log = new System.Text.StringBuilder();
            // Debug.Sink collects every logged line so the test can then show that the access
            // token never appears in the log.
            Debug.Sink = (_, line) => log.AppendLine(line);
            world.ToLogin();
            world.Tap(world.Get<LoginView>().GoogleLoginButtonTapped);
            Assert.True(world.Until(() => world.Shows<PurchaseView>()));
            Assert.DoesNotContain(world.Get<APIModel>().AccessToken, log.ToString());

            var user = ServerUser(account);
            Assert.True(user.Social.ContainsKey(1));
            // A Firebase token must exist on the device and be stored on the user's one session.
            // Single fails if the user has no session or more than one.
            string token = world.Get<PushNotificationModel>().FirebaseToken;
            Assert.False(string.IsNullOrEmpty(token));
            lock (World.Store.Sync)
                Assert.Equal(token, World.Store.Sessions.Values.Single(s => s.UserId == user.Id).FirebaseToken);

            // A Google login is also reused at start-up, going straight to MainView.
            using var again = world.Restart();
            Assert.True(again.Until(() => again.Shows<MainView>()));
        }

        [Fact]
        public void AppleLoginShowsOnIPhoneSignsInAndLogsInAgainAtStartUp()
        {
            var platform = Application.platform;
            // Pretends to run on an iPhone so the login screen shows the Apple button. The finally
            // block restores the real platform.
            Application.platform = RuntimePlatform.IPhonePlayer;
            try
            {
                // Sets the account the Apple sign-in returns and keeps it for the store lookup.
                string account = AppleAuthManager.Account = NewEmail("apple.");
                using var world = new World();
                world.ToLogin();
                Assert.True(world.Get<LoginView>().transform.Find("appleLoginButton").gameObject.activeSelf);
                world.Tap(world.Get<LoginView>().AppleLoginButtonTapped);
                Assert.True(world.Until(() => world.Shows<PurchaseView>()));
                Assert.True(ServerUser(account).Social.ContainsKey(2));

                using var again = world.Restart();
                Assert.True(again.Until(() => again.Shows<MainView>()));
                // After the restart, the profile screen shows a profile picture sprite for the
                // Apple account.
                again.Menu(MenuType.MYPROFILE);
                Assert.True(again.Until(() => again.Shows<MyProfileView>()));
                Assert.NotNull(again.Get<MyProfileView>().GetComponentsInChildren<Image>(true).First(i => i.name == "userProfilePic").sprite);
            }
            finally { Application.platform = platform; }
        }

        [Fact]
        public void ForgotPasswordSendsACodeAndSetsTheNewPassword()
        {
            string email = World.Account();
            using var world = new World();
            world.ToLogin();
            world.Tap(world.Get<LoginView>().ForgetPasswordButtonTapped);
            Assert.True(world.Until(() => world.Shows<ForgetPasswordView>()));
            // An address with no account is refused with the "not found" message prefixed by "*",
            // and the view stays.
            world.Type<ForgetPasswordView>("emailInputField", NewEmail("nobody"));
            Press<ForgetPasswordView>(world, "nextButton", world.Get<ForgetPasswordView>().NextButtonTapped);
            Assert.True(world.Until(() => world.Text<ForgetPasswordView>("errorIndicatorText") == "*" + Constant.CHECK_EMAIL_NOT_FOUND));
            world.Type<ForgetPasswordView>("emailInputField", email);
            // With an existing account, the app moves to the code screen.
            Press<ForgetPasswordView>(world, "nextButton", world.Get<ForgetPasswordView>().NextButtonTapped);
            Assert.True(world.Until(() => world.Shows<VerifyForgetPasswordOTPView>()));

            // Enters the reset code the store issued to this account.
            TypeOtp<VerifyForgetPasswordOTPView>(world, email);
            Press<VerifyForgetPasswordOTPView>(world, "nextButton", world.Get<VerifyForgetPasswordOTPView>().NextButtonTapped);
            Assert.True(world.Until(() => world.Shows<ChangePasswordView>()));
            world.Type<ChangePasswordView>("passwordInputField", "Newer@456");
            world.Type<ChangePasswordView>("confirmPasswordInputField", "Newer@456");
            Press<ChangePasswordView>(world, "submitButton", world.Get<ChangePasswordView>().SubmitButtonTapped);
            Assert.True(world.Until(() => world.Shows<ChangePasswordSuccessView>()));
            // Done returns to the login screen, and the store then holds the new password.
            world.Tap(world.Get<ChangePasswordSuccessView>().DoneButtonTapped);
            Assert.True(world.Until(() => world.Shows<LoginView>()));
            Assert.Equal("Newer@456", ServerUser(email).Password);
        }

        [Fact]
        public void ProfileUpdatesNamePhoneAndPictureThenTheEmailWithItsCode()
        {
            using var world = new World();
            string email = world.SignIn();
            world.Menu(MenuType.MYPROFILE);
            Assert.True(world.Until(() => world.Shows<MyProfileView>()));
            var profile = world.Get<MyProfileView>();

            // A picture is arranged before the profile button, then Run(1) lets the pick land
            // before the edits.
            world.Picture();
            world.Tap(profile.ProfileButtonTapped);
            world.Run(1);
            // The edit buttons have no handler passed, so Press uses their scene wiring, and it
            // first checks that they can be tapped.
            Press<MyProfileView>(world, "fullNameEditButton");
            world.Type<MyProfileView>("fullNameInputField", "Renamed Person");
            Press<MyProfileView>(world, "phoneNumberEditButton");
            world.Type<MyProfileView>("phoneNumberInputField", "5550001111");
            // A single save sends the name, phone and picture. One Ok closes the notice and the
            // app returns to MainView.
            Press<MyProfileView>(world, "saveButton", profile.SaveButtonTappaed);
            world.Answer("Ok");
            Assert.True(world.Until(() => world.Shows<MainView>()));
            Assert.Equal("Renamed Person", ServerUser(email).FullName);
            // EndsWith allows the stored phone to carry more before the typed digits.
            Assert.EndsWith("5550001111", ServerUser(email).Phone);
            Assert.NotNull(ServerUser(email).ProfileUrl);

            // Changing the email needs a code sent to the new address, so a fresh one is used.
            string newEmail = NewEmail("changed");
            world.Menu(MenuType.MYPROFILE);
            Assert.True(world.Until(() => world.Shows<MyProfileView>()));
            Press<MyProfileView>(world, "emailEditButton");
            world.Type<MyProfileView>("emailInputField", newEmail);
            // profile was fetched before the menu was reopened and is reused here. Saving a new
            // email opens the code screen instead of saving at once.
            Press<MyProfileView>(world, "saveButton", profile.SaveButtonTappaed);
            Assert.True(world.Until(() => world.Shows<UpdateProfileOtpView>()));
            TypeOtp<UpdateProfileOtpView>(world, newEmail);
            Press<UpdateProfileOtpView>(world, "confirmButton", world.Get<UpdateProfileOtpView>().ConfrimButtonTapped);
            // Once confirmed, the account is found only under the new address and no longer under
            // the old one.
            Assert.True(world.Until(() => world.Shows<MyProfileView>()));
            Assert.NotNull(ServerUser(newEmail));
            Assert.Null(ServerUser(email));
        }

        [Fact]
        public void ChangePasswordFromTheProfilePopup()
        {
            using var world = new World();
            string email = world.SignIn();
            world.Menu(MenuType.MYPROFILE);
            Assert.True(world.Until(() => world.Shows<MyProfileView>()));
            Press<MyProfileView>(world, "passwordEditButton");
            Assert.True(world.Until(() => world.Shows<ChangePasswordPopupView>()));
            // The popup opens over the profile, and both views are shown at once.
            Assert.True(world.Shows<MyProfileView>());

            var popup = world.Get<ChangePasswordPopupView>();
            world.Type<ChangePasswordPopupView>("currentPasswordInputField", "Wrong@123");
            world.Type<ChangePasswordPopupView>("newPasswordInputField", World.Password);
            world.Type<ChangePasswordPopupView>("confirmPasswordInputField", World.Password);
            // With this input the Save button stays disabled, so the handler is tapped directly to
            // see which error the view names.
            Assert.False(popup.transform.Find("SaveButton").GetComponent<Button>().interactable);
            world.Tap(popup.PasswordSaveButtonTapped);
            Assert.Equal(Constant.CHECK_INCORRECT_PASSWORD, world.Text<ChangePasswordPopupView>("errorIndicatorText"));
            // With the right current password the next check fails: the new password equals the
            // current one.
            world.Type<ChangePasswordPopupView>("currentPasswordInputField", World.Password);
            world.Tap(popup.PasswordSaveButtonTapped);
            Assert.Equal(Constant.CHECK_CURRENT_NEW_PASSWORD_SAME, world.Text<ChangePasswordPopupView>("errorIndicatorText"));

            world.Type<ChangePasswordPopupView>("newPasswordInputField", "Newer@456");
            world.Type<ChangePasswordPopupView>("confirmPasswordInputField", "Newer@456");
            // A new password that differs and matches its confirmation enables SaveButton, which
            // Press checks before tapping.
            Press<ChangePasswordPopupView>(world, "SaveButton", popup.PasswordSaveButtonTapped);
            Assert.True(world.Until(() => world.Shows<PasswordUpdatedPopupView>()));
            world.Tap(world.Get<PasswordUpdatedPopupView>().DoneButtonTapped);
            // Done closes the success popup and leaves the profile view underneath.
            Assert.True(world.Until(() => !world.Shows<PasswordUpdatedPopupView>() && world.Shows<MyProfileView>()));
            Assert.Equal("Newer@456", ServerUser(email).Password);
        }

        [Fact]
        public void ALongNameAShortOrLongPhoneAndAPasswordWithAnotherSymbolAreRefused()
        {
            // The rules are checked directly: a 21-character name, a 9-digit and a 16-digit phone,
            // and a password with '#' are all refused.
            Assert.False(Utilities.IsValidUserName("Twenty-one characters"));
            Assert.False(Utilities.IsValidPhoneNumber("555123456"));
            Assert.False(Utilities.IsValidPhoneNumber("5551234567123456"));
            Assert.False(Utilities.IsValidPassword("Secret#123"));
        }

        [Fact]
        public void TheAccountViewsNameEachMistake()
        {
            using var world = new World();
            world.ToLogin();
            var login = world.Get<LoginView>();
            // Finds a view's button by child name, so the test can read its interactable state.
            Button Button<T>(string name) where T : MonoBehaviour => world.Get<T>().transform.Find(name).GetComponent<Button>();

            // Typing a character first makes the clear an actual change to empty, and the view
            // then names the empty field.
            world.Type<LoginView>("emailInputField", "a");
            world.Type<LoginView>("emailInputField", "");
            Assert.Equal(Constant.CHECK_EMPTY_FIELD_EMAIL, world.Text<LoginView>("errorIndicatorText"));
            world.Type<LoginView>("passwordInputField", "a");
            world.Type<LoginView>("passwordInputField", "");
            Assert.Equal(Constant.CHECK_EMPTY_FIELD_PASSWORD, world.Text<LoginView>("errorIndicatorText"));
            // An empty password keeps login disabled. Any text in both fields enables it, and the
            // email format is checked only on tap.
            Assert.False(Button<LoginView>("loginButton").interactable);
            world.Type<LoginView>("emailInputField", "someone");
            world.Type<LoginView>("passwordInputField", "a");
            Assert.True(Button<LoginView>("loginButton").interactable);
            world.Tap(login.LoginButtonTapped);
            Assert.Equal(Constant.CHECK_INVALID_EMAIL_FORMAT, world.Text<LoginView>("errorIndicatorText"));

            world.Tap(login.SignupButtonTapped);
            Assert.True(world.Until(() => world.Shows<SignupView>()));
            var signup = world.Get<SignupView>();
            // Helper for one signup check. An empty text is preceded by "1" so the clear is a
            // change; any other text is followed by a tap on signup so the form's checks run. It
            // then compares the error the view shows.
            void Mistake(string field, string text, string message)
            {
                if (text.Length == 0) world.Type<SignupView>(field, "1");
                world.Type<SignupView>(field, text);
                if (text.Length > 0) world.Tap(signup.SignupButtonTapped);
                Assert.Equal(message, world.Text<SignupView>("errorIndicatorText"));
            }
            // Errors follow the form's order. With a valid name, the empty phone is next and
            // reported as an invalid number on tap. Once the phone is valid and an email is set,
            // the empty password is next and reported as a format error.
            Mistake("fullNameInputField", "", Constant.CHECK_EMPTY_FIELD_FULLNAME);
            Mistake("fullNameInputField", "N", Constant.CHECK_FULLNAME_MIN_MAX_LENGTH);
            Mistake("fullNameInputField", "New Person", Constant.CHECK_INVALID_PHONE_NUMBER);
            Mistake("phoneNumberInputField", "", Constant.CHECK_EMPTY_FIELD_PHONENUMBER);
            world.Type<SignupView>("emailInputField", NewEmail());
            Mistake("phoneNumberInputField", "5551234567", Constant.CHECK_INVALID_PASSWORD_FORMAT);
            // The form is still incomplete, so signupButton stays disabled and a second of running
            // does not leave SignupView.
            Assert.False(Button<SignupView>("signupButton").interactable);
            world.Run(1);
            Assert.True(world.Shows<SignupView>());
        }

        [Fact]
        public void TheCodeScreensTakeTheCodeOnlyWithAllSixDigits()
        {
            using var world = new World();
            world.ToLogin();
            world.Tap(world.Get<LoginView>().ForgetPasswordButtonTapped);
            Assert.True(world.Until(() => world.Shows<ForgetPasswordView>()));
            world.Type<ForgetPasswordView>("emailInputField", World.Account());
            Press<ForgetPasswordView>(world, "nextButton", world.Get<ForgetPasswordView>().NextButtonTapped);
            Assert.True(world.Until(() => world.Shows<VerifyForgetPasswordOTPView>()));

            // Before any code is typed, both next and resend are disabled.
            var next = world.Get<VerifyForgetPasswordOTPView>().transform.Find("nextButton").GetComponent<Button>();
            Assert.False(next.interactable);
            Assert.False(world.Get<VerifyForgetPasswordOTPView>().transform.Find("resendButton").GetComponent<Button>().interactable);
            // Five digits keep next disabled, and the sixth enables it.
            world.Type<VerifyForgetPasswordOTPView>("hiddenOtpInputFiled", "12345");
            Assert.False(next.interactable);
            world.Type<VerifyForgetPasswordOTPView>("hiddenOtpInputFiled", "123456");
            Assert.True(next.interactable);
        }

        [Fact]
        public void DeleteAccountWithItsResentCodeRemovesItAndClearsPlayerPrefs()
        {
            using var world = new World();
            string email = world.SignIn();
            world.Menu(MenuType.SETTINGS);
            Assert.True(world.Until(() => world.Shows<SettingView>()));
            world.Tap(world.Get<SettingView>().DeleteMyAccountButtonTapped);
            Assert.True(world.Until(() => world.Shows<DeleteAccountView>()));
            world.Tap(world.Get<DeleteAccountView>().ContinueButtonTapped);
            Assert.True(world.Until(() => world.Shows<DeleteAccountOtpView>()));

            // A wrong code is refused with some error text, and the screen stays on the code view.
            world.Type<DeleteAccountOtpView>("hiddenOtpInputFiled", "000000");
            Press<DeleteAccountOtpView>(world, "confirmButton", world.Get<DeleteAccountOtpView>().ConfrimButtonTapped);
            Assert.True(world.Until(() => world.Text<DeleteAccountOtpView>("errorIndicatorText").Length > 0));
            // Resend puts a notice starting "A new code" in the error text. TypeOtp then reads the
            // store's latest code, which is the resent one.
            world.Tap(world.Get<DeleteAccountOtpView>().ResendButtonTapped);
            Assert.True(world.Until(() => world.Text<DeleteAccountOtpView>("errorIndicatorText").StartsWith("A new code")));
            TypeOtp<DeleteAccountOtpView>(world, email);
            Press<DeleteAccountOtpView>(world, "confirmButton", world.Get<DeleteAccountOtpView>().ConfrimButtonTapped);
            Assert.True(world.Until(() => world.Shows<AccountDeletedView>()));
            world.Tap(world.Get<AccountDeletedView>().ReturnToHomeButtonTapped);
            Assert.True(world.Until(() => world.Shows<LoginView>()));

            Assert.Null(ServerUser(email));
            // Deleting the account also removes the stored login type, email and password from
            // PlayerPrefs.
            Assert.False(PlayerPrefs.HasKey(Constant.LoginType) || PlayerPrefs.HasKey(Constant.Email) || PlayerPrefs.HasKey(Constant.Password));
        }
    }
}

/*
 * Holds shared settings as static members: the server base address and the links built from it,
 * user-facing validation and purchase messages, UI colors, a platform code, and key strings
 * grouped under UserPrefs. Static fields initialize in the order they are written, so the links
 * built from BaseUrl depend on StagingURL and ProductionURL being declared above them. Those links
 * and Platform are computed once, when the class is first used, and are not recomputed if the
 * values they came from change later.
 */
using UnityEngine;

/// <summary>
/// Static, so it cannot be instantiated; every member is reached through the class name.
/// </summary>
public static class Constant
{
    /// <summary>
    /// Read-only, so the server is fixed when the class initializes; with false, BaseUrl returns
    /// ProductionURL.
    /// </summary>
    public static readonly bool UseStagingServer = false;
    public static string StagingURL = "https://staging-api.example/";
    public static string ProductionURL = "https://api.example/";
    public static string CurrentVersion = "1.3";
    /// <summary>
    /// Computed on every read, unlike the links below, which copy it once.
    /// </summary>
    public static string BaseUrl
    {
        get
        {
            if (UseStagingServer)
                return StagingURL;
            else
                return ProductionURL;
        }
    }

    public static string BLANK = "";
    /// <summary>
    /// const values are copied into calling code when that code compiles, while the static strings
    /// beside them can be reassigned while the app runs.
    /// </summary>
    public const string CLASSES = "Classes";
    public const string UI = "UI";
    public const string SEGUES = "Segues";
    /// <summary>
    /// The subscription provider number of a web (Stripe) subscription.
    /// </summary>
    public const int STRIPE = 2;
    #region Invalid/EmptyMessages
    /// <summary>
    /// These are texts only: the limits they state are not checked here, so their numbers must be
    /// kept in step with whatever code does the checking.
    /// </summary>
    public static string CHECK_EMPTY_FIELD_FULLNAME = "Please enter your full name";
    public static string CHECK_EMPTY_FIELD_EMAIL = "Please enter your email";
    public static string CHECK_EMPTY_FIELD_PASSWORD = "Please enter your password";
    public static string CHECK_EMPTY_FIELD_EMAIL_PASSWORD = "Please enter your email and password";
    public static string CHECK_EMPTY_FIELD = "Please fill in all fields";
    public static string CHECK_NO_SPACES_ALLOWED = "Fields must not contain any spaces.";
    public static string CHECK_EMPTY_FIELD_FIRSTNAME = "Please enter your first name";
    public static string CHECK_EMPTY_FIELD_LASTNAME = "Please enter your last name";
    public static string CHECK_EMPTY_FIELD_PHONENUMBER = "Please enter your phone number";
    public static string CHECK_EMPTY_FIELD_SEND_MESSAGE = "Please enter your personal message";
    public static string CHECK_EMPTY_FIELD_PING_IMAGE = "Please choose image";
    public static string CHECK_EMPTY_FIELD_LABEL = "Please enter a reminder label";
    public static string CHECK_EMPTY_FIELD_NOTE = "Please enter a reminder note";
    /// <summary>
    /// Two fields share this line; the second holds the first-name range message.
    /// </summary>
    public static string CHECK_FULLNAME_MIN_MAX_LENGTH = "Full Name must be 2–20 characters."; public static string CHECK_FIRSTNAME_MIN_MAX_LENGTH = "First name must be 2–10 characters.";
    public static string CHECK_LASTNAME_MIN_MAX_LENGTH = "Last name must be 2–10 characters.";
    public static string CHECK_LABEL_MIN_MAX_LENGTH = "Title must be 2–30 characters.";
    public static string CHECK_NOTE_MIN_MAX_LENGTH = "Note must be 2–200 characters.";
    public static string CHECK_INVALID_EMAIL_FORMAT = "Please enter a valid email address";
    public static string CHECK_INVALID_PHONENUMBER_FORMAT = "Please enter a valid phone number";
    public const string CHECK_INVALID_PHONE_NUMBER = "Phone number should be 10–15 digits.";
    public static string CHECK_EMAIL_NOT_FOUND = "No account exists with this email. Please sign up to create an account.";
    public static string CHECK_INVALID_PASSWORD_FORMAT = "Password must be at least 8 characters with upper & lower letters, numbers & symbols.";
    public static string CHECK_CURRENT_NEW_PASSWORD_SAME = "New password can’t be same as current password.";
    public static string MATCH_PASSWORD = "Password and Confirm Password must match.";
    public static string CHECK_AGREE_TERMS = "Please agree to the terms and conditions.";
    public static string CHECK_OTP = "Please enter the complete OTP";
    public const string CHECK_INCORRECT_PASSWORD = "Incorrect password. Please enter the correct password.";
    public static string INCORRECT_CURRENT_PASSWORD = "Incorrect current password.";
    public static string CHECK_PROFILE_PIC = "Please choose profile picture";
    public static string CHECK_USEREMAIL_AS_SENDEREMAIL_FORMAT = "You cannot enter your own email address. Please enter a different email.";
    /// <summary>
    /// Each field has separate minimum and maximum messages, so a check can report which bound
    /// failed.
    /// </summary>
    public static string CHECK_FULLNAME_MIN_LENGTH = "Name must be at least 2 characters long.";
    public static string CHECK_FULLNAME_MAX_LENGTH = "Name must not exceed 30 characters.";
    public static string CHECK_FIRSTNAME_MIN_LENGTH = "First name must be at least 2 characters long.";
    public static string CHECK_FIRSTNAME_MAX_LENGTH = "First name must not exceed 15 characters.";
    public static string CHECK_LASTNAME_MIN_LENGTH = "Last name must be at least 2 characters long.";
    public static string CHECK_LASTNAME_MAX_LENGTH = "Last name must not exceed 15 characters.";
    public static string CHECK_EMAIL_MIN_LENGTH = "Email must be at least 5 characters long.";
    public static string CHECK_EMAIL_MAX_LENGTH = "Email must not exceed 40 characters.";
    public static string CHECK_PASSWORD_MIN_LENGTH = "Password must be at least 8 characters long.";
    public static string CHECK_PASSWORD_MAX_LENGTH = "Password must not exceed 20 characters.";
    public static string CHECK_PHONE_MIN_LENGTH = "Phone number must be at least 8 digits long.";
    public static string CHECK_PHONE_MAX_LENGTH = "Phone number must not exceed 15 digits.";
    public static string CHECK_MESSAGE_MIN_LENGTH = "Message must be at least 5 characters long.";
    public static string CHECK_MESSAGE_MAX_LENGTH = "Message must not exceed 200 characters.";
    public static string CHECK_SEND_PING_DESCRIPTION = "Personal message contains inappropriate";
    public static string CHECK_PASSWORD_LOGIN = "The password you entered is incorrect.";
    public static string NO_BRICK_STATS = "No brick stats found";
    public const string FIND_BRICK_PLACEHOLDER = "Find a Brick";
    /// <summary>
    /// A mutable int kept among the messages; any code can change it, and every reader sees the
    /// change.
    /// </summary>
    public static int MY_PING_INDEX = 0;
    #endregion

    #region InAppPurchase Messages

    /// <summary>
    /// Messages for in-app purchase outcomes; choosing which one to show is left to the caller.
    /// </summary>
    public static string PURCHASING_UNAVAILABLE = "In-app purchases are temporarily unavailable. Please try again later.";
    public static string EXITING_PURCHASE_PENDING = "A previous purchase is still being processed. Please wait a few moments before retrying.";
    public static string PRODUCT_UNAVAILABLE = "This product is currently unavailable for purchase. Please check back later.";
    public static string SIGNATURE_INVALID = "We couldn’t verify your purchase details. Please retry or contact support if the issue persists.";
    public static string USER_CANCELLED = "The purchase was cancelled. You can complete it anytime from the store.";
    public static string PAYMENT_DECLINED = "Your payment was declined. Please review your payment method or try another one.";
    public static string DUPLICATE_TRANSACTION = "It looks like this item has already been purchased. Please check your purchase history.";
    public static string UNKNOWN = "An unexpected error occurred while processing your purchase. Please try again later.";
    #endregion

    /// <summary>
    /// Built once at class initialization by plain concatenation; if the two server fields were
    /// declared below this line they would still be null here, and concatenation, which treats null
    /// as empty, would leave only the path.
    /// </summary>
    public static string TermsAndConditionsURL = BaseUrl + "terms-and-conditions";
    public static string PrivacyPolicyURL = BaseUrl + "privacy-policy";
    /// <summary>
    /// Fixed addresses, not built from BaseUrl, so switching servers does not change them.
    /// </summary>
    public static string PrivatePingImageURL = "https://cdn.example/default/private-ping.png";
    public static string ReportedPingImageURL = "https://cdn.example/default/reported-ping.png";

    #region ProductsDialogColors
    /// <summary>
    /// Color32 takes red, green, blue and alpha as bytes from 0 to 255; every color in this class
    /// has alpha 255, fully opaque.
    /// </summary>
    public static readonly UnityEngine.Color32 TopPickTitleColor = new UnityEngine.Color32(250, 239, 84, 255);
    public static readonly UnityEngine.Color32 TopPickOtherColor = new UnityEngine.Color32(255, 255, 255, 255);

    public static readonly UnityEngine.Color32 SoloKickoffTitleColor = new UnityEngine.Color32(89, 89, 89, 255);
    public static readonly UnityEngine.Color32 SoloKickoffOtherColor = new UnityEngine.Color32(0, 0, 0, 255);

    public static readonly UnityEngine.Color32 BestValueTitleColor = new UnityEngine.Color32(195, 51, 119, 255);
    public static readonly UnityEngine.Color32 BestValueOtherColor = new UnityEngine.Color32(0, 0, 0, 255);

    public static readonly UnityEngine.Color32 PingLiteTitleColor = new UnityEngine.Color32(89, 89, 89, 255);
    public static readonly UnityEngine.Color32 PingLiteOtherColor = new UnityEngine.Color32(148, 112, 55, 255);
    public static readonly UnityEngine.Color32 PingLiteBlackColor = new UnityEngine.Color32(0, 0, 0, 255);


    public static readonly UnityEngine.Color32 PingProTitleColor = new UnityEngine.Color32(195, 51, 119, 255);
    public static readonly UnityEngine.Color32 PingProOtherColor = new UnityEngine.Color32(37, 109, 114, 255);
    public static readonly UnityEngine.Color32 PingProBlackColor = new UnityEngine.Color32(0, 0, 0, 255);


    public static readonly UnityEngine.Color32 PingPlusTitleColor = new UnityEngine.Color32(250, 239, 84, 255);
    public static readonly UnityEngine.Color32 PingPlusOtherColor = new UnityEngine.Color32(255, 255, 255, 255);

    /// <summary>
    /// Unlike the readonly colors around them, these four can be reassigned, and every later reader
    /// sees the new value.
    /// </summary>
    public static UnityEngine.Color32 Normal = new UnityEngine.Color32(250, 239, 84, 255);
    public static UnityEngine.Color32 Selected = new UnityEngine.Color32(195, 51, 119, 255);
    public static UnityEngine.Color32 Onstate = new UnityEngine.Color32(202, 56, 125, 255);
    public static UnityEngine.Color32 OffState = new UnityEngine.Color32(199, 199, 199, 255);

    public static readonly UnityEngine.Color32 ReadTitleColor = new UnityEngine.Color32(50, 50, 50, 255);
    public static readonly UnityEngine.Color32 ReadMessageColor = new UnityEngine.Color32(195, 51, 119, 255);
    public static readonly UnityEngine.Color32 ReadTimeColor = new UnityEngine.Color32(50, 50, 50, 255);

    public static readonly UnityEngine.Color32 UnreadTextColor = new UnityEngine.Color32(255, 210, 231, 255);

    #endregion
    #region Filter
    /// <summary>
    /// Repeated values are separate fields, so editing one, such as this toggle color, leaves the
    /// equal title colors unchanged.
    /// </summary>
    public static readonly UnityEngine.Color32 SelectedToggleTextColor = new UnityEngine.Color32(250, 239, 84, 255);
    public static readonly UnityEngine.Color32 UnselectedToggleTextColor = new UnityEngine.Color32(72, 56, 64, 255);
    #endregion
    /// <summary>
    /// Returns 0 on Android, 1 on iOS and 2 on anything else, including the Unity editor on any
    /// desktop, where Application.platform reports an editor value.
    /// </summary>
    public static int CurrentPlatform
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
                return 0;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                return 1;
            return 2;
        }
    }


    #region UserPrefs
    public static int OTPTimer = 60;
    public static string Email = "EMAIL";
    public static string Password = "PASSWORD";
    public static string GuideView = "GUIDEVIEW";
    public static string LoginType = "LOGINTYPE";
    public static string SOCIALID = "SOCIALID";
    public static string Name = "NAME";
    public static string PurchaseView = "PURCHASEVIEW";
    public static string SwipePopup = "SWIPEPOPUP";
    public static string NearbyPopup = "NEARBYPOPUP";
    public static string ScanPopup = "SCANPOPUP";

    /// <summary>
    /// Captured once from CurrentPlatform at class initialization, while the property itself
    /// re-reads Application.platform on every access.
    /// </summary>
    public static int Platform = CurrentPlatform;

    /// <summary>
    /// Fixed store addresses that do not depend on the server choice.
    /// </summary>
    public static string AppleSubscriptionURL = "https://apps.apple.com/account/subscriptions";
    public static string GoogleSubscriptionURL = "https://play.google.com/store/account/subscriptions?package=com.example.app";

    /// <summary>
    /// Built once like the links above, so it follows the server that UseStagingServer selected at
    /// initialization.
    /// </summary>
    public static string DeepLinkURL = BaseUrl + "open-app-v2";
    #endregion

}

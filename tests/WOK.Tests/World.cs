using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using UIToolkit.UI;
using UnityEngine;
using WOK.Server;
using WOK.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WOK.Tests
{
    /// <summary>
    /// One run of the app for a test: a data folder of its own (PlayerPrefs), a fresh engine and
    /// fresh statics, the start's objects, and the backend hosted in-process on a loopback port.
    /// </summary>
    public sealed class World : IDisposable
    {
        private static readonly Lazy<(WebApplication App, Store Store, string Url)> server = new(() =>
        {
            var store = new Store { Print = _ => { } };
            var app = ServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" }, store);
            app.StartAsync().GetAwaiter().GetResult();
            return (app, store, app.Urls.First() + "/");
        });

        public static Store Store => server.Value.Store;
        public static string Url => server.Value.Url;
        public readonly string DataPath;

        public World(string dataPath = null, bool start = true)
        {
            DataPath = dataPath ?? Directory.CreateTempSubdirectory("wok-test-").FullName;
            Environment.SetEnvironmentVariable("WOK_API_URL", Url);
            Application.persistentDataPath = DataPath;
            if (Environment.GetEnvironmentVariable("WOK_LOG") != "console") Debug.Sink = null;
            Player.Reset();
            ResetStatics();
            SFB.StandaloneFileBrowser.Chooser = (title, extensions) => new string[0];
            if (start)
                App.Start();
        }

        /// <summary>A second run of the app on the same device: its data folder is kept.</summary>
        public World Restart() => new World(DataPath);

        public T Get<T>() where T : MonoBehaviour => (T)App.Objects[typeof(T)];

        public bool Shows<T>() where T : UIView => Get<T>().IsVisible;

        public bool Until(Func<bool> condition, float seconds = 30f) => Player.RunUntil(condition, seconds);

        public void Run(float seconds = 1f) => Player.Run(seconds);

        /// <summary>Types into the input field named field (or inside the object so named) on a view, as a person does.</summary>
        public void Type<T>(string field, string text) where T : MonoBehaviour
        {
            var view = Get<T>().transform;
            var input = (view.Find(field) ?? view.GetComponentsInChildren<Transform>(true).First(t => t.name == field)).GetComponentInChildren<TMPro.TMP_InputField>(true);
            Player.Do(() => Assert.True(input.TypeText(text), "cannot type into " + field));
        }

        /// <summary>Sets the toggle named field on a view, as a person taps it.</summary>
        public void Toggle<T>(string field, bool on) where T : MonoBehaviour =>
            Player.Do(() => Get<T>().GetComponentsInChildren<UnityEngine.UI.Toggle>(true).First(t => t.name == field).isOn = on);

        /// <summary>What the text named field on a view shows.</summary>
        public string Text<T>(string field) where T : MonoBehaviour =>
            Get<T>().GetComponentsInChildren<Transform>(true).First(t => t.name == field).GetComponentInChildren<TMPro.TMP_Text>(true).text;

        /// <summary>Taps the button so labelled on the alert that shows (or on the ping's open alert), as a person does.</summary>
        public void Answer(string label)
        {
            Assert.True(Until(() => Shows<ModalView>() || Shows<OpenPingModalView>()), "no alert shows");
            UIView alert = Shows<ModalView>() ? Get<ModalView>() : Get<OpenPingModalView>();
            var button = alert.GetComponentsInChildren<UnityEngine.UI.Button>(false).First(b => b.GetComponentInChildren<TMPro.TMP_Text>()?.text == label);
            Tap(() => button.OnPointerClick(null));
        }

        /// <summary>Taps the side menu's entry for a menu.</summary>
        public void Menu(WOK.Data.Menu.MenuType menu) => Tap(() =>
        {
            SliderView.Instance.Show();
            Get<SliderView>().GetComponentsInChildren<UISideMenuButton>(true).First(b => b.bottomType == menu).OnPointerClick(null);
        });

        /// <summary>Runs steps while the server cannot be reached.</summary>
        public void Offline(Action steps)
        {
            string url = Constant.ProductionURL;
            Constant.ProductionURL = Constant.StagingURL = "http://127.0.0.1:1/";
            try { steps(); }
            finally { Constant.ProductionURL = Constant.StagingURL = url; }
        }

        /// <summary>Taps: calls what a button calls, on the main thread as the engine does.</summary>
        public void Tap(Action handler) => Player.Do(handler);

        /// <summary>Passes the guide, if it shows: LoginView shows.</summary>
        public void ToLogin()
        {
            Assert.True(Until(() => Shows<LoginView>() || Shows<GuideView>()));
            if (Shows<GuideView>()) Tap(Get<GuideView>().ContinueButtonTapped);
            Assert.True(Until(() => Shows<LoginView>()));
        }

        /// <summary>Logs in through LoginView; true when the app reaches MainView or PurchaseView.</summary>
        public bool LogIn(string email)
        {
            ToLogin();
            Type<LoginView>("emailInputField", email);
            Type<LoginView>("passwordInputField", Password);
            Tap(Get<LoginView>().LoginButtonTapped);
            return Until(() => Shows<MainView>() || Shows<PurchaseView>());
        }

        /// <summary>Logs in (a new account unless email is given, granted pings) and passes PurchaseView: MainView shows.</summary>
        public string SignIn(int pings = 0, string email = null)
        {
            email ??= Account();
            if (pings > 0) Store.GrantPings(email, pings);
            Assert.True(LogIn(email));
            if (Shows<PurchaseView>()) Tap(Get<PurchaseView>().SkipSubscriptionButtonTapped);
            Assert.True(Until(() => Shows<MainView>()));
            return email;
        }

        /// <summary>Opens SendPingView from the side menu.</summary>
        public SendPingView SendForm()
        {
            Menu(WOK.Data.Menu.MenuType.SENDGIFT);
            Assert.True(Until(() => Shows<SendPingView>()));
            return Get<SendPingView>();
        }

        /// <summary>Logs in and opens AddReminderView from the reminders list.</summary>
        public AddReminderView ReminderForm(string email)
        {
            Assert.True(LogIn(email));
            Menu(WOK.Data.Menu.MenuType.EVENTREMINDER);
            Tap(Get<EventReminderView>().AddReminderButtonTapped);
            Assert.True(Until(() => Shows<AddReminderView>()));
            return Get<AddReminderView>();
        }

        /// <summary>A picture in the data folder, which the file panel then chooses.</summary>
        public void Picture()
        {
            string path = Path.Combine(DataPath, "picture.png");
            File.WriteAllBytes(path, new Texture2D(8, 8).EncodeToPNG());
            SFB.StandaloneFileBrowser.Chooser = (_, _) => new[] { path };
        }

        /// <summary>The password of every account Account makes.</summary>
        public const string Password = "Secret@123";

        /// <summary>A verified account made on the server's store.</summary>
        public static string Account()
        {
            string email = "user" + Guid.NewGuid().ToString("N")[..10] + "@example.com";
            lock (Store.Sync)
            {
                var user = Store.AddUser(email);
                user.FullName = "Test User";
                user.Verified = true;
                user.Password = Password;
            }
            return email;
        }

        // A new process starts with the app's statics as their initialisers leave them: they are
        // read once, before the first start, and put back for each run.
        private static readonly (FieldInfo Field, object Value)[] statics = typeof(App).Assembly.GetTypes()
            .Where(t => !t.IsGenericTypeDefinition)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly)
            .Select(f => (f, f.GetValue(null)))
            .ToArray();

        private static void ResetStatics()
        {
            foreach (var (field, value) in statics)
                field.SetValue(null, value is System.Collections.IList { Count: 0 } ? Activator.CreateInstance(value.GetType()) : value);
        }

        public void Dispose()
        {
            Player.Reset();
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using UIToolkit.UI;
using UnityEngine;
using WOK.Server;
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
            Debug.Sink = null;
            Player.Reset();
            ResetStatics();
            if (start)
                App.Start();
        }

        /// <summary>A second run of the app on the same device: its data folder is kept.</summary>
        public World Restart() => new World(DataPath);

        public T Get<T>() where T : MonoBehaviour => (T)App.Objects[typeof(T)];

        public bool Shows<T>() where T : UIView => Get<T>().IsVisible;

        public bool Until(Func<bool> condition, float seconds = 30f) => Player.RunUntil(condition, seconds);

        public void Run(float seconds = 1f) => Player.Run(seconds);

        /// <summary>A verified account made on the server's store.</summary>
        public static string Account(string password = "Secret#123")
        {
            string email = "user" + Guid.NewGuid().ToString("N")[..10] + "@example.com";
            lock (Store.Sync)
            {
                var user = Store.AddUser(email);
                user.FullName = "Test User";
                user.Verified = true;
                Store.SetPassword(user, password);
            }
            return email;
        }

        // A new process starts with the app's statics as their initialisers leave them.
        private static void ResetStatics()
        {
            foreach (Type type in typeof(App).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsLiteral && !field.IsInitOnly && !field.Name.Contains('<'))
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                type.TypeInitializer?.Invoke(null, null);
            }
        }

        public void Dispose()
        {
            Player.Reset();
        }
    }
}

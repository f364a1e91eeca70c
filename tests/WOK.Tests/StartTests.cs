/*
 * Tests the app's start and its model setup. The first test has two runs on one data folder: the
 * first goes from splash through the guide to login, and the second skips the guide. The second
 * test checks that one failing model stops ModelsInitializer from reporting completion.
 */
using System.Linq;
using UnityEngine;
using WOK.Models;
using WOK.UI;
using Xunit;

namespace WOK.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstRunShowsTheGuideThenLoginAndASecondRunGoesStraightToLogin()
        {
            string dataPath;
            using (var world = new World())
            {
                // Kept so the second World reuses this run's data folder and sees what the first
                // run stored.
                dataPath = world.DataPath;
                Assert.True(world.Shows<SplashView>());
                Assert.True(world.Until(() => world.Shows<GuideView>()));
                Assert.False(world.Shows<SplashView>());

                world.Get<GuideView>().ContinueButtonTapped();
                Assert.True(world.Until(() => world.Shows<LoginView>()));
                Assert.False(world.Shows<GuideView>());
            }

            using (var again = new World(dataPath))
            {
                Assert.True(again.Until(() => again.Shows<LoginView>()));
                Assert.False(again.Shows<GuideView>());
            }
        }

        private class Model : MonoBehaviour, IModel
        {
            public bool Fails;
            public void Init(System.Action<IModel> OnInitCompleted, System.Action<IModel, string> OnInitFailed)
            {
                // Runs one callback at once, inside Init, as chosen by Fails.
                if (Fails) OnInitFailed(this, "down");
                else OnInitCompleted(this);
            }
        }

        [Fact]
        public void ModelsInitializerDoesNotCompleteWhenOneModelFails()
        {
            // With start false, App.Start is not called, so only the objects built below take
            // part.
            using var world = new World(start: false);
            var models = Enumerable.Range(0, 3).Select(i => new GameObject("m" + i).AddComponent<Model>()).ToList();
            // Only the middle model of three fails, so the other two still complete.
            models[1].Fails = true;
            var initializer = new GameObject("init").AddComponent<ModelsInitializer>();
            initializer.Models = models.Select(m => m.gameObject).ToList();
            bool completed = false;
            initializer.OnModelsInitializationComplete += () => completed = true;

            // One engine frame runs before the checks, and the completion event must not have
            // fired.
            Player.Frame();

            Assert.False(completed);
            Assert.False(initializer.AllModelsInitialized);
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using UIToolkit.UI;
using UnityEngine;
using WOK.Models;
using WOK.UI;
using Xunit;

namespace WOK.Tests
{
    public class ToolkitTests
    {
        /// <summary>A view that writes down each step of its lifecycle and what is visible then.</summary>
        private class StepsView : UIView
        {
            public List<string> Steps;
            public StepsView Other;
            private string Note(string step) => $"{name}.{step} {(IsVisible ? 1 : 0)}{(Other.IsVisible ? 1 : 0)}";
            public override void ViewWillAppear(UIView sourceView = null) => Steps.Add(Note("WillAppear(" + sourceView?.name + ")"));
            public override void ViewAppeared() => Steps.Add(Note("Appeared"));
            public override void ViewWillDissappear() => Steps.Add(Note("WillDisappear"));
            public override void ViewDisappeared() => Steps.Add(Note("Disappeared"));
        }

        [Fact]
        public void SegueRunsNextFrameInLifecycleOrder()
        {
            using var world = new World(start: false);
            var steps = new List<string>();
            var a = new GameObject("A", typeof(Camera)).AddComponent<StepsView>();
            var b = new GameObject("B", typeof(Camera)).AddComponent<StepsView>();
            a.Steps = b.Steps = steps; a.Other = b; b.Other = a;
            b.SetVisible(false);
            var segue = new GameObject("segueToB").AddComponent<UISegue>();
            segue.transform.SetParent(a.transform);
            segue.targetView = b;

            segue.Perform();
            Assert.Empty(steps);
            Player.Frame();

            Assert.Equal(new[] { "A.WillDisappear 10", "B.WillAppear(A) 01", "A.Disappeared 01", "B.Appeared 10" }, steps);
            Assert.False(a.camera.enabled);
            Assert.True(b.camera.enabled);
        }

        [Fact]
        public void RealViewsTransitionHideTheSourceAndGoBackWhereTheyCameFrom()
        {
            using var world = new World();
            var settings = world.Get<SettingView>();
            settings.ViewWillAppear();
            settings.SetVisible(true);

            settings.DeleteMyAccountButtonTapped();
            Assert.True(world.Until(() => world.Shows<DeleteAccountView>()));
            Assert.False(settings.IsVisible);

            world.Get<DeleteAccountView>().BackButtonTapped();
            Assert.True(world.Until(() => settings.IsVisible));
            Assert.False(world.Shows<DeleteAccountView>());
        }

        [Fact]
        public void PopupShowsOverItsSourceAndItsDismissHidesOnlyItself()
        {
            using var world = new World();
            var purchase = world.Get<PurchaseView>();
            purchase.SetVisible(true);
            purchase.transform.Find("segueToInformationPopupView").GetComponent<UISegue>().Perform();
            Assert.True(world.Until(() => world.Shows<InformationPopupView>()));
            Assert.True(purchase.IsVisible);

            world.Get<InformationPopupView>().OKButtonTapped();
            Assert.True(world.Until(() => !world.Shows<InformationPopupView>()));
            Assert.True(purchase.IsVisible);
        }

        private class Model : MonoBehaviour, IModel
        {
            public bool Fails;
            public void Init(System.Action<IModel> OnInitCompleted, System.Action<IModel, string> OnInitFailed)
            {
                if (Fails) OnInitFailed(this, "down");
                else OnInitCompleted(this);
            }
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void ModelsInitializerCompletesOnlyWhenEveryModelSucceeds(bool oneFails, bool completes)
        {
            using var world = new World(start: false);
            var models = Enumerable.Range(0, 3).Select(i => new GameObject("m" + i).AddComponent<Model>()).ToList();
            models[1].Fails = oneFails;
            var initializer = new GameObject("init").AddComponent<ModelsInitializer>();
            initializer.Models = models.Select(m => m.gameObject).ToList();
            bool completed = false;
            initializer.OnModelsInitializationComplete += () => completed = true;

            Player.Frame();

            Assert.Equal(completes, completed);
            Assert.Equal(completes, initializer.AllModelsInitialized);
        }
    }
}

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
    }
}

/*
 * Checks core SDK rules that need no server reply: which application key the settings expose, what
 * a unit configuration derives from its tag indexes, when timer callbacks fire, and that the
 * checks manager is made only once. The class still joins the shared scene collection, so the base
 * constructor clears the scene and installs fresh settings before every test.
 */
using Evmera.Checks;

using System.Collections.Generic;

using UnityEngine;
using Xunit;

namespace Evmera.Tests {
    public class CoreTests : SceneTest {
        public CoreTests(ServerFixture fixture) : base(fixture) { }

        [Fact]
        public void ApplicationKeyFollowsEnvironment() {
            SettingsData settings = new SettingsData();
            settings.SetApplicationKey("release", Environment.RELEASE);
            settings.SetApplicationKey("sandbox", Environment.SANDBOX);
            // An environment with no matching key stores nothing and reads back as an empty
            // string.
            settings.SetApplicationKey("other", (Environment)5);
            Assert.Equal("release", settings.applicationKey);
            Assert.Equal("", settings.GetApplicationKey((Environment)5));
            // Outside the editor the release key is read; in the editor the sandbox key is. The
            // flag is static, so it is reset afterwards to keep it out of later tests.
            Application.isEditor = true;
            Assert.Equal("sandbox", settings.applicationKey);
            Application.isEditor = false;
        }

        [Fact]
        public void ConfigurationRules() {
            Unit.Configuration configuration = new Unit.Configuration();
            // The list holds the unit type index first and the ratio second; index 1 is expected
            // to read as Video, giving ratio 3 and group Application-1-1.
            configuration.tagsIndexies = new List<int>() { 1, (int)Ratio.Landscape };
            configuration.adType = AdType.Application;
            Assert.Equal(3, configuration.ratioID);
            Assert.Equal(UnitType.Video, configuration.unitType);
            Assert.Equal("Application-1-1", configuration.groupId);
            configuration.tagsIndexies[1] = (int)Ratio.Portrait;
            Assert.Equal(2, configuration.ratioID);
            // An empty index list yields an empty group id instead of failing.
            Assert.Equal("", new Unit.Configuration() { tagsIndexies = new List<int>() }.groupId);
        }

        [Fact]
        public void TimerFiresOnceItsTimeHasPassed() {
            new GameObject("Timer").AddComponent<Timer>();
            List<string> fired = new List<string>();
            Timer.AddItem(0.25f, "late", fired.Add);
            // This callback schedules another zero-delay item. The first frame fires only "now",
            // so an item added during a callback waits for the next frame; by 0.3 seconds "added"
            // has fired ahead of "late".
            Timer.AddItem(0f, "now", (string id) => {
                fired.Add(id);
                Timer.AddItem(0f, "added", fired.Add);
            });
            Engine.Frame(0.1f);
            Assert.Equal(new string[] { "now" }, fired);
            Engine.Frame(0.1f);
            Engine.Frame(0.1f);
            Assert.Equal(new string[] { "now", "added", "late" }, fired);
        }

        [Fact]
        public void SingletonMakesOneObject() {
            ChecksManager instance = ChecksManager.Instance;
            Assert.Same(instance, ChecksManager.Instance);
            // The singleton's object is named after its full type name.
            Assert.Same(instance.gameObject, GameObject.Find("Evmera.Checks.ChecksManager"));
        }
    }
}

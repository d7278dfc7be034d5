using Evmera.Checks;

using System.Collections.Generic;
using System.Threading;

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
            settings.SetApplicationKey("other", (Environment)5);
            Assert.Equal("release", settings.applicationKey);
            Assert.Equal("", settings.GetApplicationKey((Environment)5));
            Application.isEditor = true;
            Assert.Equal("sandbox", settings.applicationKey);
            Application.isEditor = false;
        }

        [Fact]
        public void ConfigurationRules() {
            Unit.Configuration configuration = new Unit.Configuration();
            configuration.tagsIndexies = new List<int>() { 1, (int)Ratio.Landscape };
            configuration.adType = AdType.Application;
            Assert.Equal(3, configuration.ratioID);
            Assert.Equal(UnitType.Video, configuration.unitType);
            Assert.Equal("Application-1-1", configuration.groupId);
            configuration.tagsIndexies[1] = (int)Ratio.Portrait;
            Assert.Equal(2, configuration.ratioID);
            Assert.Equal("", new Unit.Configuration() { tagsIndexies = new List<int>() }.groupId);
        }

        [Fact]
        public void TimerFiresOnceItsTimeHasPassed() {
            new GameObject("Timer").AddComponent<Timer>();
            List<string> fired = new List<string>();
            Timer.AddItem(0.25f, "late", fired.Add);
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
            Assert.Same(instance.gameObject, GameObject.Find("Evmera.Checks.ChecksManager"));
        }
    }

    public class SessionTests : SceneTest {
        private List<bool> answers = new List<bool>();

        private int restarts;

        public SessionTests(ServerFixture fixture) : base(fixture) {
            Session.onActivated += answers.Add;
            Session.OnSessionRestart += () => restarts++;
        }

        [Fact]
        public void FailedHeartbeatRestartsSessionAndDeactivateEndsHeartbeats() {
            Activate();
            string token = Session.AccessToken;
            Assert.Equal(0.5f, Session.Settings.heartbeatDelay);
            server.EndSessions();
            Assert.True(Run(() => Session.IsActive && Session.AccessToken != token));
            Assert.Equal(new bool[] { true, true }, answers);
            Assert.Equal(1, restarts);
            int before = server.heartbeats;
            Assert.True(Run(() => server.heartbeats > before));
            Run(() => false, 2);
            Session.Deactivate();
            Thread.Sleep(100);
            before = server.heartbeats;
            Run(() => false, 30);
            Assert.Equal(before, server.heartbeats);
        }

        [Fact]
        public void RefusedKeyOrUnreachableServerFails() {
            SettingsData.Instance.SetApplicationKey("refused", Environment.SANDBOX);
            Session.Activate();
            Assert.True(Run(() => answers.Count == 1));
            SettingsData.Instance.serverUrl = "http://127.0.0.1:1/";
            Session.Activate();
            Assert.True(Run(() => answers.Count == 2));
            Assert.Equal(new bool[] { false, false }, answers);
        }

        [Fact]
        public void ResumeAfterTheWindowRestartsSession() {
            Activate();
            Engine.Send("OnApplicationPause", false);
            Engine.Send("OnApplicationFocus", true);
            Assert.Equal(0, restarts);
            Thread.Sleep(600);
            Engine.Send("OnApplicationPause", false);
            Assert.True(Run(() => Session.IsActive));
            Thread.Sleep(600);
            Engine.Send("OnApplicationFocus", true);
            Assert.Equal(2, restarts);
        }
    }
}

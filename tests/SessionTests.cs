/*
 * Checks the session life cycle against the shared server: activation answers, restarts after a
 * failed heartbeat or a long absence, and silence after deactivation. The constructor records
 * every activation result and counts restart events, which the tests compare with what they
 * provoke.
 */
using System.Collections.Generic;
using System.Threading;

using UnityEngine;
using Xunit;

namespace Evmera.Tests {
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
            // Ending the server's sessions makes the next heartbeat fail, which restarts the
            // session once with a fresh token.
            server.EndSessions();
            Assert.True(Run(() => Session.IsActive && Session.AccessToken != token));
            Assert.Equal(new bool[] { true, true }, answers);
            Assert.Equal(1, restarts);
            int before = server.heartbeats;
            Assert.True(Run(() => server.heartbeats > before));
            Run(() => false, 2);
            Session.Deactivate();
            // The pause lets a heartbeat already in flight finish before counting.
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
            // Nothing is expected to answer at this address, so activation fails.
            SettingsData.Instance.serverUrl = "http://127.0.0.1:1/";
            Session.Activate();
            Assert.True(Run(() => answers.Count == 2));
            Assert.Equal(new bool[] { false, false }, answers);
        }

        [Fact]
        public void ResumeAfterTheWindowRestartsSession() {
            Activate();
            // Returning at once stays inside the window and restarts nothing; after 600 ms away,
            // either a resume or a regained focus restarts the session.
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

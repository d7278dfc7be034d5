/*
 * Sets up the shared scene for every test class in the Scene collection. ServerFixture starts one
 * server and brings the SDK up once through a first unit; each test then resets the session and
 * scene through SceneTest's constructor. Run drives the engine a frame at a time until a condition
 * holds, letting server replies arrive, and AddUnit builds units as a scene would.
 */
using AdServer;

using System;
using System.Collections.Generic;
using System.Threading;

using UnityEngine;
using Xunit;

namespace Evmera.Tests {
    // One stand-in server for all tests. The SDK starts once, as in a game, through the first unit.
    public sealed class ServerFixture : IDisposable {
        /// <summary>
        /// Accepts only "test-key", the sandbox key that Prepare installs.
        /// </summary>
        public Server server = new Server(new string[] { "test-key" }, 1f, 0.5f);

        public ServerFixture() {
            SceneTest.Prepare(server);
            Unit unit = SceneTest.AddUnit(UnitType.Image, Ratio.Landscape, 5f);
            Assert.True(SceneTest.Run(() => unit.activationCounter == 1));
        }

        public void Dispose() {
            server.Dispose();
        }
    }

    /// <summary>
    /// Every class in this collection shares one ServerFixture and runs serially, because all tests
    /// touch the same static session and scene.
    /// </summary>
    [CollectionDefinition("Scene")]
    public class SceneCollection : ICollectionFixture<ServerFixture> { }

    [Collection("Scene")]
    public abstract class SceneTest {
        protected Server server;

        protected SceneTest(ServerFixture fixture) {
            server = fixture.server;
            Session.Deactivate();
            Prepare(server);
        }

        internal static void Prepare(Server server) {
            Engine.Clear();
            SettingsData.Instance = new SettingsData() { environment = Environment.SANDBOX, sandboxApplicationKey = "test-key", serverUrl = server.url, debugMode = true };
            new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        }

        internal static bool Run(Func<bool> until, int frames = 1000) {
            // Each frame advances 0.1 seconds and sleeps 5 ms so replies can land; the final check
            // still counts a condition met on the last frame.
            for (int i = 0; i < frames && until() == false; i++) {
                Engine.Frame(0.1f);
                Thread.Sleep(5);
            }

            return until();
        }

        internal static void Activate() {
            Session.Activate();
            Assert.True(Run(() => Session.IsActive));
        }

        // Configured before it wakes, as in a scene.
        internal static Unit AddUnit(UnitType unitType, Ratio ratio, float z) {
            GameObject gameObject = new GameObject("Unit");
            gameObject.SetActive(false);
            gameObject.transform.position = new Vector3(0f, 0f, z);
            Unit unit = gameObject.AddComponent<Unit>();
            unit.configuration.tagsIndexies = new List<int>() { (int)unitType, (int)ratio };
            unit.configuration.size = 1f;
            gameObject.SetActive(true);
            return unit;
        }
    }
}

/*
 * Counts views per id. Subscribe starts an id's timer and reports its current count, and Register
 * is fed each frame's passing ids with the frame time. Every full VIEW_TIME of unbroken passing
 * adds one view and raises OnViewRegistered with the id's running total. Unsubscribe stops the
 * timer but keeps the count, so a later Subscribe resumes from it.
 */
using System;
using System.Collections.Generic;

namespace Evmera.Checks {
    internal static class ResultsManager {
        public static event Action<string, int> OnViewRegistered;

        private static Dictionary<string, float> times = new Dictionary<string, float>();

        private static Dictionary<string, int> views = new Dictionary<string, int>();

        public static void Subscribe(string id) {
            times[id] = 0f;

            if (views.ContainsKey(id) == false) {
                views.Add(id, 0);
            }

            // A new id reports 0 at once.
            ViewRegistered(id);
        }

        public static void Unsubscribe(string id) {
            times.Remove(id);
        }

        /// <summary>
        /// A view is counted each time an id has passed the checks for the view time without a break.
        /// </summary>
        public static void Register(List<string> passed, float deltaTime) {
            // The loop writes to times while walking its ids, so it walks a copy of the keys.
            foreach (string id in new List<string>(times.Keys)) {
                if (passed.Contains(id) == false) {
                    // One failing frame loses all progress toward the next view.
                    times[id] = 0f;
                    continue;
                }

                times[id] += deltaTime;

                if (times[id] >= Constants.VIEW_TIME) {
                    // Reset to zero, not reduced by VIEW_TIME: with 0.1 s frames, about ten
                    // passing frames make one view and any overshoot is dropped.
                    times[id] = 0f;
                    views[id]++;
                    ViewRegistered(id);
                }
            }
        }

        private static void ViewRegistered(string id) {
            if (OnViewRegistered != null) {
                OnViewRegistered.Invoke(id, views[id]);
            }
        }
    }
}

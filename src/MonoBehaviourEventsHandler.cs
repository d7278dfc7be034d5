/*
 * A singleton behaviour that relays the engine's pause and focus messages as static events and
 * hosts the SDK's request coroutines; RequireComponent makes its object also carry a Timer.
 */
using System;

using UnityEngine;

namespace Evmera {
    [RequireComponent(typeof(Timer))]
    internal sealed class MonoBehaviourEventsHandler : Singleton<MonoBehaviourEventsHandler> {
        public static event Action<bool> OnPause;

        public static event Action<bool> OnFocus;

        private void OnApplicationPause(bool isPause) {
            if (OnPause != null) {
                OnPause.Invoke(isPause);
            }
        }

        private void OnApplicationFocus(bool hasFocus) {
            if (OnFocus != null) {
                OnFocus.Invoke(hasFocus);
            }
        }
    }
}

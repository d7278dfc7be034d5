/*
 * Keeps one process-wide ad session. Activate sends hardware data, and the reply in OnActivate
 * stores the access token and settings, hooks pause and focus events and starts a heartbeat chain.
 * Each completed heartbeat requests the next one, while a failed heartbeat restarts the session.
 * On resume, the time since the last good heartbeat is compared with the session time, and going
 * past it also restarts. Deactivate only clears IsActive and unhooks the events; a pending
 * heartbeat reply then ends the chain by returning early.
 */
using Evmera.Communication;
using Evmera.Communication.Models;

using System;

namespace Evmera {
    internal sealed class Session {
        public static string AccessToken { get; private set; }

        public static bool IsActive { get; private set; }
        
        public static Settings Settings { get; private set; }
        
        private static DateTime lastHeartbeatTime;
        private static double sessionTime;

        public static event Action OnSessionRestart;

        public static event Action<bool> onActivated;

        static Session() {
            lastHeartbeatTime = DateTime.Now;
        }

        public static void Activate() {
            CommunicationManager.PostHardwareData(OnActivate);
        }

        public static void Deactivate() {
            IsActive = false;
            MonoBehaviourEventsHandler.OnPause -= OnPause;
            MonoBehaviourEventsHandler.OnFocus -= OnFocus;
        }

        private static void OnActivate(bool isActive, string accessToken, Settings settings) {
            IsActive = isActive;
            AccessToken = accessToken;
            Settings = settings;

            if (isActive) {
                // This is the number of seconds a resumed app may have slept before the session
                // counts as expired, because it is compared with TotalSeconds. For example, a
                // timeout of 30 and a heartbeat delay of 5 give 25.
                sessionTime = Settings.timeoutDuration - Settings.heartbeatDelay;
                lastHeartbeatTime = DateTime.Now;

                MonoBehaviourEventsHandler.OnPause += OnPause;
                MonoBehaviourEventsHandler.OnFocus += OnFocus;

                CommunicationManager.Heartbeat(accessToken, OnHeartbeat);
            }

            if (onActivated != null) {
                onActivated.Invoke(isActive);
            }
        }

        private static void OnHeartbeat(bool complete) {
            if (IsActive == false) {
                return;
            }
            
            if (complete == true) {
                lastHeartbeatTime = DateTime.Now;
                CommunicationManager.Heartbeat(AccessToken, OnHeartbeat);
            }
            else {
                RestartSession();
            }
        }

        private static void RestartSession() {
            // Deactivating first makes any outstanding heartbeat reply return early, so the old
            // chain stops before Activate starts a new one. OnSessionRestart fires once Activate
            // returns, which need not mean the new reply has arrived.
            Deactivate();
            Activate();
            
            if (OnSessionRestart != null) {
                OnSessionRestart.Invoke();
            }
        }

        private static void OnFocus(bool hasFocus) {
            OnPause(!hasFocus);
        }

        private static void OnPause(bool isPause ) {
            if (isPause == false) {
                // Only a resume is checked. With a session time of 25, returning 26 seconds after
                // the last heartbeat restarts the session.
                if (CheckSessionTimeoutAfterSleep() == true) {
                    RestartSession();
                }
            }
        }

        private static bool CheckSessionTimeoutAfterSleep() {
            return (DateTime.Now - lastHeartbeatTime).TotalSeconds > sessionTime;
        }
    }
}

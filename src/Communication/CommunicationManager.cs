/*
 * Talks to the ad server with UnityWebRequest. Each public call builds a form POST or a GET, runs
 * it as a coroutine on the MonoBehaviourEventsHandler singleton, and hands the parsed answer to a
 * callback once the request ends. A failed call still gets its callback, with defaults: an
 * inactive session, a false success flag with null unit fields, or a null texture. Heartbeat waits
 * heartbeatDelay through Timer and checks Session before posting.
 */
using Evmera.Communication.Models;

using System;
using System.Collections;

using UnityEngine;
using UnityEngine.Networking;

namespace Evmera.Communication {
    internal static class CommunicationManager {
        [Serializable]
        private class SessionAnswer {
            public bool isActive;
            public string accessToken;
            public Settings settings;
        }

        [Serializable]
        private class UnitAnswer {
            public string id;
            public ResourceData resourceData;
        }

        public static void PostHardwareData(Action<bool, string, Settings> callback) {
            Post("session", (string text) => {
                // On failure a fresh SessionAnswer gives isActive false and a null token and
                // settings.
                SessionAnswer answer = text == null ? new SessionAnswer() : JsonUtility.FromJson<SessionAnswer>(text);
                callback.Invoke(answer.isActive, answer.accessToken, answer.settings);
            }, "key", SettingsData.Instance.applicationKey, "device", SystemInfo.deviceUniqueIdentifier, "model", SystemInfo.deviceModel, "os", SystemInfo.operatingSystem);
        }

        /// <summary>
        /// A heartbeat whose session has ended or restarted during its wait is dropped.
        /// </summary>
        public static void Heartbeat(string accessToken, Action<bool> callback) {
            Timer.AddItem(Session.Settings.heartbeatDelay, accessToken, (string id) => {
                // The check runs after the wait, against the session as it stands then.
                if (Session.IsActive == false || id != Session.AccessToken) {
                    return;
                }

                // The callback gets true only for a 200 answer.
                Post("heartbeat", (string text) => callback.Invoke(text != null), "token", accessToken);
            });
        }

        public static void GetUnit(string accessToken, string groupId, int ratioID, Action<bool, string, ResourceData> callback) {
            Post("unit", (string text) => {
                UnitAnswer answer = text == null ? new UnitAnswer() : JsonUtility.FromJson<UnitAnswer>(text);
                // Success is judged by the response alone; on failure id and resourceData are
                // null.
                callback.Invoke(text != null, answer.id, answer.resourceData);
            }, "token", accessToken, "groupId", groupId, "ratioId", ratioID.ToString());
        }

        public static void GetTexture(string url, Action<Texture2D> callback) {
            Send(UnityWebRequest.Get(url), (UnityWebRequest request) => {
                // The 2 by 2 size is a placeholder that LoadImage replaces; the callback gets null
                // on any code but 200 or on data that will not load.
                Texture2D texture = new Texture2D(2, 2);
                callback.Invoke(request.responseCode == 200 && texture.LoadImage(request.downloadHandler.data) ? texture : null);
            });
        }

        /// <summary>
        /// fields are name and value pairs. onDone gets null unless the response code is 200.
        /// </summary>
        private static void Post(string path, Action<string> onDone, params string[] fields) {
            WWWForm form = new WWWForm();

            for (int i = 0; i < fields.Length; i += 2) {
                form.AddField(fields[i], fields[i + 1]);
            }

            // The path is appended straight to serverUrl, so serverUrl must end with a slash.
            Send(UnityWebRequest.Post(SettingsData.Instance.serverUrl + path, form), (UnityWebRequest request) => {
                onDone.Invoke(request.responseCode == 200 ? request.downloadHandler.text : null);
            });
        }

        private static void Send(UnityWebRequest request, Action<UnityWebRequest> onDone) {
            // Every request's coroutine runs on the MonoBehaviourEventsHandler singleton.
            MonoBehaviourEventsHandler.Instance.StartCoroutine(Run(request, onDone));
        }

        private static IEnumerator Run(UnityWebRequest request, Action<UnityWebRequest> onDone) {
            // Yielding the operation holds onDone until the request has finished, failed ones
            // included.
            yield return request.SendWebRequest();
            onDone.Invoke(request);
        }
    }
}

/*
 * ScriptableObject asset holding SDK configuration. It is loaded lazily from Resources at
 * Data/Settings into a shared instance, which the setter can replace. applicationKey returns the
 * sandbox key inside the editor and otherwise the key for the chosen environment.
 */
using UnityEngine;

namespace Evmera {
    public sealed class SettingsData : ScriptableObject {
        private static SettingsData instance;

        public static SettingsData Instance {
            get {
                // If the asset is missing or of another type, the result stays null, so every
                // later read tries loading again.
                if (instance == null) {
                    instance = Resources.Load("Data/Settings", typeof(SettingsData)) as SettingsData;
                }

                return instance;
            }

            set {
                instance = value;
            }
        }

        public string applicationKey {
            get {
                // In the editor the environment field is ignored, so editor runs use the sandbox
                // key even when environment is RELEASE.
                if (Application.isEditor) {
                    return sandboxApplicationKey;
                }
                else {
                    return GetApplicationKey(environment);
                }
            }
        }

        public Environment environment;

        public string releaseApplicationKey;

        public string sandboxApplicationKey;

        public SDKMode platform;

        public bool debugMode;

        /// <summary>
        /// The ad server's address, ending with a slash.
        /// </summary>
        public string serverUrl;

        [HideInInspector]
        public string[] hashes = new string[3];

        public string GetApplicationKey(Environment environment) {
            switch (environment) {
                case Environment.RELEASE:
                    return releaseApplicationKey;
                case Environment.SANDBOX:
                    return sandboxApplicationKey;
            }

            // Any environment value other than the two handled cases yields an empty key, and
            // SetApplicationKey ignores such values in the same way.
            return string.Empty;
        }

        public void SetApplicationKey(string key, Environment environment) {
            switch (environment) {
                case Environment.RELEASE:
                    releaseApplicationKey = key;
                    break;
                case Environment.SANDBOX:
                    sandboxApplicationKey = key;
                    break;
            }
        }
    }
}

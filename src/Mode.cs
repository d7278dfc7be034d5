/*
 * Gives the configured SDK platform, read from SettingsData on every access.
 */
namespace Evmera {
    internal static class Mode {
        public static SDKMode mode {
            get {
                return SettingsData.Instance.platform;
            }
        }
    }
}

/*
 * Loads a Resources asset by path, giving null when it is missing or is not of type T.
 */
using UnityEngine;

namespace Evmera {
    internal static class AssetsManager {
        public static T GetAsset<T>(string path) where T : Object {
            return Resources.Load(path, typeof(T)) as T;
        }
    }
}

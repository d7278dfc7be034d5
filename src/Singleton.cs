/*
 * Lazily creates a new GameObject named after the full type name of T and adds T to it as a
 * component.
 */
using UnityEngine;

namespace Evmera {
    internal abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>, new() {
        private static T instance;

        public static T Instance {
            get {
                if (instance == null) {
                    instance = new GameObject(typeof(T).ToString()).AddComponent<T>();
                }

                return instance;
            }
        }
    }
}

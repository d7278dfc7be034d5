/*
 * Keeps each subscribed id's object and material. Check returns the ids whose material already has
 * a texture and whose object's position falls inside the main camera's viewport and in front of
 * it. Only the position is tested, so an object partly on screen passes or fails by that single
 * point.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Evmera.Checks {
    internal static class TargetsManager {
        private static Dictionary<string, GameObject> gameObjects = new Dictionary<string, GameObject>();

        private static Dictionary<string, Material> materials = new Dictionary<string, Material>();

        public static void Subscribe(string id, GameObject gameObject, Material material) {
            gameObjects[id] = gameObject;
            materials[id] = material;
        }

        public static void Unsubscribe(string id) {
            gameObjects.Remove(id);
            materials.Remove(id);
        }

        public static List<string> Check() {
            List<string> passed = new List<string>();

            foreach (string id in gameObjects.Keys) {
                Vector3 point = Camera.main.WorldToViewportPoint(gameObjects[id].transform.position);

                // Viewport x and y must both lie in 0 to 1, and z above 0; an object behind the
                // camera gets a negative z.
                if (materials[id].mainTexture != null && point.x >= 0f && point.x <= 1f && point.y >= 0f && point.y <= 1f && point.z > 0f) {
                    passed.Add(id);
                }
            }

            return passed;
        }
    }
}

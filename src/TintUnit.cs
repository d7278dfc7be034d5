/*
 * Darkens the renderer's material by a fraction of its first-seen colour, keeping alpha.
 */
using UnityEngine;

namespace Evmera {
    internal sealed class TintUnit : MonoBehaviour {
        private Color? untinted;

        public void Tint(float amount) {
            Material material = GetComponent<Renderer>().material;

            // The first colour is kept, so tints do not compound: on white, Tint(0.5) then
            // Tint(0.2) gives 0.8, not 0.4.
            if (untinted == null) {
                untinted = material.color;
            }

            Color color = untinted.Value;
            material.color = new Color(color.r * (1f - amount), color.g * (1f - amount), color.b * (1f - amount), color.a);
        }
    }
}

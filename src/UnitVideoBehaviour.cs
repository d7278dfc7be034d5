/*
 * Shared behaviour for video units. The unit is always interactable, and a click raises onOpen,
 * then asks VideoPlayer to play VideoUrl under the object's name. The player's later messages
 * arrive in OnNativeCall as strings and become onVideoDone or onClose. Subclasses supply only
 * Load, which fetches what the unit shows before playback.
 */
using Device;

using System;

using UnityEngine;
using UnityEngine.EventSystems;

namespace Evmera {
    /// <summary>
    /// The device's player reports back through OnNativeCall, to the unit's GameObject by name.
    /// </summary>
    internal abstract class UnitVideoBehaviour : UnitBehaviour {
        public static event Action<GameObject> onOpen;

        public static event Action<GameObject> onClose;

        public static event Action<GameObject> onVideoDone;

        public UnitVideoBehaviour(string id, ResourceData resourceData, GameObject gameObject, Unit.Configuration config) : base(id, resourceData, gameObject, config) {
        }

        public override bool IsInteractable() {
            return true;
        }

        public override bool OnPointerClick(PointerEventData data) {
            if (onOpen != null) {
                onOpen.Invoke(gameObject);
            }

            VideoPlayer.PlayVideo(resourceData.VideoUrl, gameObject.name);
            return true;
        }

        public override void OnNativeCall(string data) {
            // Any other message is ignored.
            Action<GameObject> handler = data == "videoDone" ? onVideoDone : data == "close" ? onClose : null;

            if (handler != null) {
                handler.Invoke(gameObject);
            }
        }
    }
}

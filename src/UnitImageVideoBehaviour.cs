/*
 * The image variant of the video unit: Load downloads resourceData.Url as a texture for OnLoaded,
 * null on failure, while UnitVideoBehaviour handles clicks and playback.
 */
using Evmera.Communication;

using UnityEngine;

namespace Evmera {
    internal class UnitImageVideoBehaviour : UnitVideoBehaviour {
        public UnitImageVideoBehaviour(string id, ResourceData resourceData, GameObject gameObject, Unit.Configuration config) : base(id, resourceData, gameObject, config) {
        }

        protected override void Load() {
            CommunicationManager.GetTexture(resourceData.Url, OnLoaded);
        }
    }
}

/*
 * The HTML variant of the video unit: WebView draws resourceData.Url for OnLoaded, while clicks
 * and playback come from UnitVideoBehaviour.
 */
using Device;

using UnityEngine;

namespace Evmera {
    internal class UnitHtmlVideoBehaviour : UnitVideoBehaviour {
        public UnitHtmlVideoBehaviour(string id, ResourceData resourceData, GameObject gameObject, Unit.Configuration config) : base(id, resourceData, gameObject, config) {
        }

        protected override void Load() {
            WebView.Draw(resourceData.Url, OnLoaded);
        }
    }
}

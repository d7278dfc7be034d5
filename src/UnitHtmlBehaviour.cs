/*
 * A unit behaviour for HTML content: Load asks WebView to draw resourceData.Url and passes the
 * base class's OnLoaded as the callback.
 */
using Device;

using UnityEngine;

namespace Evmera {
    internal class UnitHtmlBehaviour : UnitBehaviour {
        public UnitHtmlBehaviour(string id, ResourceData resourceData, GameObject gameObject, Unit.Configuration config) : base(id, resourceData, gameObject, config) {
        }

        protected override void Load() {
            WebView.Draw(resourceData.Url, OnLoaded);
        }
    }
}

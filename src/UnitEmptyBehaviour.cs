/*
 * Placeholder behaviour with an empty id and no resource data; its Destroy does nothing.
 */
using UnityEngine;

namespace Evmera {

    internal class UnitEmptyBehaviour : UnitBehaviour {
         public UnitEmptyBehaviour(GameObject gameObject, Unit.Configuration config) : base(string.Empty, null, gameObject, config) {
         }

        public override void Destroy() { }
    }
}

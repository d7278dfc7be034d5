/*
 * Keeps one TintUnit component per unit id, filled from Unit activation and update events. It
 * tints that component when ResultsManager reports a view count.
 */
using Evmera.Checks;

using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Evmera {
    public static class TintManager {
        private static Dictionary<string, TintUnit> tintUnits = new Dictionary<string, TintUnit>();

        public static void Activate() {
            ResultsManager.OnViewRegistered += Tint;
            Unit.OnActivated += AddTintUnit;
            Unit.OnUpdated += AddTintUnit;
        }

        public static void DeActivate() {
            ResultsManager.OnViewRegistered -= Tint;
            Unit.OnActivated -= AddTintUnit;
            Unit.OnUpdated -= AddTintUnit;
        }

        public static void AddTintUnit(string id, GameObject gameObject) {
            TintUnit tu = gameObject.GetComponent<TintUnit>();

            if (tu != null) {
                // A GameObject keeps its TintUnit across updates, so the entry under its previous
                // id is removed and added again under the new id.
                KeyValuePair<string, TintUnit> pair = tintUnits.FirstOrDefault(kvp => kvp.Value == tu);
                tintUnits.Remove(pair.Key);
                tintUnits.Add(id, tu);
                return;
            }
            
            // Dictionary.Add throws if this id is already mapped.
            tintUnits.Add(id, gameObject.AddComponent<TintUnit>());
        }

        public static void Tint(string id, int viewCount) {
            // The indexer throws if this id was never added by AddTintUnit.
            TintUnit tu = tintUnits[id];

            // A view count of 0 applies a 0.33 tint, and any other count sets the tint to 0.
            if (viewCount == 0) {
                tu.Tint(0.33f);
            }
            else {
                tu.Tint(0f);
            }
        }
    }
}

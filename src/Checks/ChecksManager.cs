/*
 * Each frame, hands ResultsManager the ids that pass TargetsManager's checks with the frame's
 * time; Activate only touches Instance.
 */
using UnityEngine;

namespace Evmera.Checks {
    internal sealed class ChecksManager : Singleton<ChecksManager> {
        public static void Activate() {
            ChecksManager instance = Instance;
        }

        private void Update() {
            ResultsManager.Register(TargetsManager.Check(), Time.deltaTime);
        }
    }
}

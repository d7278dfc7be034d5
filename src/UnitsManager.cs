/*
 * Tracks the live units and gets each one its ad. The first Subscribe starts the SDK: it turns on
 * tinting in debug mode, listens for session activation and activates the session. Each activation
 * then requests a unit for every tracked unit, and a unit subscribing later asks at once if the
 * session is already active. Answers go to Activate while the unit's activation count is 0, and to
 * Reactivate after that.
 */
using Evmera.Communication;

using System.Collections.Generic;

namespace Evmera {
    internal static class UnitsManager {
        private static List<Unit> units = new List<Unit>();

        private static bool isStarted;

        public static void Subscribe(Unit unit) {
            units.Add(unit);

            if (isStarted == false) {
                isStarted = true;

                if (SettingsData.Instance.debugMode) {
                    TintManager.Activate();
                }

                Session.onActivated += OnActivated;
                Session.Activate();
            }
            else if (Session.IsActive) {
                GetUnit(unit);
            }
        }

        public static void Unsubscribe(Unit unit) {
            units.Remove(unit);
        }

        private static void OnActivated(bool isActive) {
            if (isActive == false) {
                return;
            }

            foreach (Unit unit in units) {
                GetUnit(unit);
            }
        }

        private static void GetUnit(Unit unit) {
            CommunicationManager.GetUnit(Session.AccessToken, unit.configuration.groupId, unit.configuration.ratioID, unit.activationCounter == 0 ? unit.Activate : unit.Reactivate);
        }
    }
}

/*
 * Shared constants; VIEW_TIME is the seconds of unbroken passing that ResultsManager counts as one
 * view.
 */
namespace Evmera {
    internal static class Constants {
        internal static class UnitMode {
            public const int LANDSCAPE_ID = 3;
        }

        public const float VIEW_TIME = 1f;
    }
}

/*
 * Session settings sent by the server: the timeout duration and the delay before each heartbeat.
 */
using System;

namespace Evmera.Communication.Models {
    [Serializable]
    internal class Settings {
        public float timeoutDuration;
        public float heartbeatDelay;
    }
}

/*
 * Ad content from a unit answer, filled by JsonUtility matching these field names.
 */
using System;

namespace Evmera {
    [Serializable]
    internal class ResourceData {
        public ContentType ContentType;
        public AdType Type;
        public string Url;
        public string VideoUrl;
    }
}

/*
 * Public option enums; the example stores UnitType and Ratio values as int tag indexes, so their
 * order carries meaning.
 */
namespace Evmera {
    public enum AdType { Image, Video, Application }

    public enum ContentType { Image, Html }

    public enum UnitType { Image, Video }

    public enum Ratio { Square, Landscape, Portrait }

    public enum Location { Indoor, Outdoor }

    public enum Axis { X, Y }

    public enum ConcaveConvex { Concave, Convex }

    public enum WidthHeight { Width, Height }

    public enum SDKMode { MOBILE, VR }

    public enum Environment { RELEASE, SANDBOX }
}

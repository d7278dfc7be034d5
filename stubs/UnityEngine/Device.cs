// Stand-in for the device's native plug-in: its video player and its web view.
using System;

using UnityEngine;

namespace Device {
    public static class VideoPlayer {
        // The video plays to its end at once; the player then messages the receiver by name.
        public static void PlayVideo(string url, string receiver) {
            GameObject.Find(receiver).SendMessage("OnNativeCall", "videoDone");
            GameObject.Find(receiver).SendMessage("OnNativeCall", "close");
        }
    }

    public static class WebView {
        public static void Draw(string url, Action<Texture2D> onDrawn) {
            onDrawn.Invoke(new Texture2D(256, 256));
        }
    }
}

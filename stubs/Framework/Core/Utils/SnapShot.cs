// Stand-in for the framework's SnapShot: there is no renderer, so a capture is a blank texture handed back at once.
using System;
using UnityEngine;

namespace Core.Utils
{
    public static class SnapShot
    {
        public static void TakeCanvasSnapshot(Vector2 viewportPoint, Action<Texture2D> onCaptured, float scale)
        {
            onCaptured(new Texture2D((int)(Screen.width * scale), (int)(Screen.height * scale)));
        }
    }
}

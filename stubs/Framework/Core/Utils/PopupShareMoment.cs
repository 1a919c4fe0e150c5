// Stand-in for the framework's PopupShareMoment: keeps the latest captured moment for sharing.
using UnityEngine;

namespace Core.Utils
{
    public class PopupShareMoment : PopupBase
    {
        private static Texture2D s_screenShot;

        public static void SetScreenShot(Texture2D screenShot)
        {
            s_screenShot = screenShot;
        }
    }
}

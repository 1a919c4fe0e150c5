// Stand-in for the framework's PopupShareMoment: is handed the latest captured moment (nothing is shared).
using UnityEngine;

namespace Core.Utils
{
    public class PopupShareMoment : PopupBase
    {
        public static void SetScreenShot(Texture2D screenShot)
        {
        }
    }
}

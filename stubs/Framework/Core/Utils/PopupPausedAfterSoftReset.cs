// Stand-in for the framework's PopupPausedAfterSoftReset: freezes game time when the app comes back until the player resumes.
using UnityEngine;

namespace Core.Utils
{
    public class PopupPausedAfterSoftReset : PopupBase
    {
        public const string PREFAB_NAME = "Prefabs/Popups/PopupPausedAfterSoftReset";

        private static PopupPausedAfterSoftReset s_shown;

        public static void TryToShow()
        {
            if (s_shown != null)
            {
                return;
            }
            s_shown = ShowPopup<PopupPausedAfterSoftReset>(PREFAB_NAME);
            Time.timeScale = 0f;
        }

        public void OnResumePressed()
        {
            Close();
        }

        protected override void Close()
        {
            s_shown = null;
            Time.timeScale = 1f;
            base.Close();
        }
    }
}

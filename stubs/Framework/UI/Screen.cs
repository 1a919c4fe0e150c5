// Stand-in for the framework's UI.Screen: a full screen on the canvas, shown by ScreenManager, with the back key.
using Core.Utils;
using UnityEngine;

namespace UI
{
    public class Screen : BaseBehaviour
    {
        [SerializeField]
        protected UIAnimator m_uiAnimator;

        /// <summary>
        /// The back key, when no popup is open. A screen with nowhere to go back to ignores it.
        /// </summary>
        public virtual void OnBackPressed()
        {
        }
    }
}

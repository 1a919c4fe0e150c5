// Stand-in for the framework's PopupBase: popups loaded from Resources onto the screen canvas, with a result callback and the back key.
using System.Collections.Generic;
using UnityEngine;

namespace Core.Utils
{
    public abstract class PopupBase : BaseBehaviour
    {
        /// <summary>
        /// Open popups, oldest first; the last one gets the back key.
        /// </summary>
        private static readonly List<PopupBase> s_popups = new List<PopupBase>();

        protected System.Action<int> m_callback;

        public static T ShowPopup<T>(string prefabPath, System.Action<int> callback = null) where T : PopupBase
        {
            GameObject prefab = Resources.Load<GameObject>(prefabPath);
            Transform canvas = MonoSingleton<global::UI.ScreenManager>.Instance.GetCanvas().transform;
            T popup = Instantiate(prefab, canvas).GetComponent<T>();
            popup.m_callback = callback;
            s_popups.Add(popup);
            return popup;
        }

        /// <summary>
        /// Gives the back key to the top popup. False when no popup is open, so the screen gets it instead.
        /// </summary>
        internal static bool SendBackPressedToTopPopup()
        {
            s_popups.RemoveAll(popup => popup == null);
            if (s_popups.Count == 0)
            {
                return false;
            }
            s_popups[s_popups.Count - 1].OnBackPressed();
            return true;
        }

        /// <summary>
        /// Only removes the popup: each popup calls m_callback itself, with its own result, before closing.
        /// </summary>
        protected virtual void Close()
        {
            s_popups.Remove(this);
            Destroy(gameObject);
        }

        protected virtual void OnBackPressed()
        {
            Close();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            s_popups.Remove(this);
        }
    }
}

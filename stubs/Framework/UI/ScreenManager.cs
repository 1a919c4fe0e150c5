// Stand-in for the framework's UI.ScreenManager: the current screen on the scene's canvas, and the phone's back key.
using Core.Utils;
using UnityEngine;

namespace UI
{
    public class ScreenManager : MonoSingleton<ScreenManager>
    {
        private const float CANVAS_WIDTH = 1080f;
        private const float CANVAS_HEIGHT = 1920f;

        [SerializeField]
        private Canvas m_canvas;

        private Screen m_currentScreen;

        public Canvas GetCanvas()
        {
            return m_canvas;
        }

        public Vector2 GetCanvasResolution()
        {
            return new Vector2(CANVAS_WIDTH, CANVAS_HEIGHT);
        }

        public Screen GetCurrentScreen()
        {
            return m_currentScreen;
        }

        /// <summary>
        /// Shows a copy of the screen prefab on the canvas and makes it the current screen; the previous one stays.
        /// </summary>
        public Screen PushScreen(Screen prefab)
        {
            m_currentScreen = Instantiate(prefab, m_canvas.transform);
            return m_currentScreen;
        }

        public Screen ReplaceScreen(Screen prefab)
        {
            if (m_currentScreen != null)
            {
                Destroy(m_currentScreen.gameObject);
            }
            return PushScreen(prefab);
        }

        protected override void Update()
        {
            if (UnityEngine.Input.GetKeyDown(KeyCode.Escape) && !PopupBase.SendBackPressedToTopPopup() && m_currentScreen != null)
            {
                m_currentScreen.OnBackPressed();
            }
        }
    }
}

/*
 * Runs the planet map. When navigation to the map finishes, it creates one widget per planet and
 * measures the scroll range, then converts vertical drags into map-drag events. Dragging and the
 * inertia in FixedUpdate both go through Scroll, which clamps m_scroll to between 0 and
 * s_maxScroll and broadcasts the movement in world and canvas units. A NavigateToPlanet event
 * hides the back button and may mark the map notification read. When that navigation finishes, the
 * start screen replaces this one.
 */
using Core.Localisation;
using Core.Utils;
using Quests;
using UnityEngine;
using UnityEngine.UI;

public class MapScreen : UI.Screen
{
    private const float DRAG_THRESHOLD = 0.01f;
    private const float DRAG_RELEASE_SLOW_DOWN_MULTIPLIER = 0.1f;

    /// <summary>
    /// These fields are static, so the pixel ratios are measured once and reused by later map
    /// screens.
    /// </summary>
    private static float s_canvasToScreenRatio;
    private static float s_worldToScreenRatio = -1;
    private static float s_maxScroll = 700.0f;
    public const string MAP = "map";

    [SerializeField]
    private PlanetWidget m_planetWidgetModel;
    [SerializeField]
    private Transform m_planetWidgetContainer;
    [SerializeField]
    private Button m_backButton;

    private float m_lastPointerPositionY;
    private bool m_dragging;
    private float m_diff;
    private float m_scroll;
    
    protected override void Awake()
    {
        base.Awake();
        GameEvents.NavigateToPlanet += GameEventsGoPlanet;
        GameEvents.NavigateToPlanetFinished += GameEventsGoPlanetFinished;
        GameEvents.NavigateToMapFinished += NavigateToMapFinished;
        GameEvents.CameraRehooked += CameraRehooked;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameEvents.NavigateToPlanet -= GameEventsGoPlanet;
        GameEvents.NavigateToPlanetFinished -= GameEventsGoPlanetFinished;
        GameEvents.NavigateToMapFinished -= NavigateToMapFinished;
        GameEvents.CameraRehooked -= CameraRehooked;
    }

    private void NavigateToMapFinished()
    {
        CreateUIWidgets();
        CalculateScroll();
    }

    private void GameEventsGoPlanet(Planet newPlanet)
    {
        m_backButton.gameObject.SetActive(false);
        CheckToClearMapNotification();
    }

    private void CheckToClearMapNotification()
    {
        int level = MonoSingleton<Core.XP.XPManager>.Instance.GetLevel();
        bool allPlanetsVisited = true;
        for (int i = 0; i < PlanetSystem.CurrentInstance.GetPlanetCount(); i++)
        {
            // Planet 0 and planets at or above the level are skipped. Example: level 3 checks
            // planets 1 and 2, while at level 1 nothing is checked and the notification is
            // cleared.
            if (i < level && i != 0 && !PlanetSystem.CurrentInstance.EverVisited(i))
            {
                allPlanetsVisited = false;
                break;
            }
        }
        if (allPlanetsVisited)
        {
            Core.Notifications.Notification notificationToMap = new Core.Notifications.Notification(string.Empty, MAP);
            Core.Notifications.Notification[] arrayOfNotifications = { notificationToMap };
            MonoSingleton<Core.Notifications.NotificationRefresher>.Instance.SetNotificationsRead(arrayOfNotifications);
        }
    }

    private void CreateUIWidgets()
    {
        float nextLevelXP = MonoSingleton<Core.XP.XPManager>.Instance.GetNextLevelXPForLevel();
        float xp = MonoSingleton<Core.XP.XPManager>.Instance.GetXP();
        int level = MonoSingleton<Core.XP.XPManager>.Instance.GetLevel();
        // XP progress toward the next level as a fraction, handed to every planet widget.
        float fillAmount = xp / nextLevelXP;
        PlanetWidget.ResetValues();

        for (int i = 0; i < PlanetSystem.CurrentInstance.GetPlanetCount(); i++)
        {
            PlanetWidget planet = Instantiate(m_planetWidgetModel, m_planetWidgetContainer);
            planet.Configure(i, level, fillAmount, this);
        }
    }

    private void CameraRehooked()
    { }

    private void GameEventsGoPlanetFinished()
    {
        ApolloScreenManager.ReplaceScreen(ScreenID.START_SCREEN, false);
    }

    public override void OnBackPressed()
    {
        MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.MENU_TOGGLE_OFF);

        PlanetSystem.CurrentInstance.GetCurrentPlanet().Navigate();
    }

    private void CalculateScroll()
    {
        Vector3 firstPlanetScreenPos = Camera.main.WorldToScreenPoint(PlanetSystem.CurrentInstance.GetPlanetPosition(0));
        Vector3 lastPlanetScreenPos = Camera.main.WorldToScreenPoint(PlanetSystem.CurrentInstance.GetPlanetPosition(PlanetSystem.CurrentInstance.GetPlanetCount() - 1));
        // m_scroll is how far the screen's vertical centre sits above the first planet, in pixels;
        // 0 means the first planet is centred and s_maxScroll means the last one is. Example: a
        // screen height of 1920 with the first planet at y 400 gives 560.
        m_scroll = -firstPlanetScreenPos.y + Screen.height * 0.5f;
        s_maxScroll = lastPlanetScreenPos.y - firstPlanetScreenPos.y;
    }

    private void FixedUpdate()
    {
        if (!m_dragging && m_diff != 0)
        {
            // Release inertia: the speed loses 10% each fixed step and snaps to 0 below 0.01, so a
            // flick of 20 px fades out after about 73 steps.
            m_diff = m_diff - m_diff * DRAG_RELEASE_SLOW_DOWN_MULTIPLIER;
            Scroll(m_diff);
            if (Mathf.Abs(m_diff) < DRAG_THRESHOLD)
            {
                m_diff = 0;
            }
        }
    }

    public void OnDragDelegate()
    {
        // m_diff is the pointer's vertical movement since the last drag or press, and it is
        // positive when dragging up.
        m_dragging = true;

        //GetWorldToScreenRatio
        m_diff = Input.mousePosition.y - m_lastPointerPositionY;
        // The ratios are measured once, on the first drag that moves vertically, from two screen
        // points projected 21 units in front of the camera.
        if (s_worldToScreenRatio == -1 && m_diff != 0)
        {
            Vector3 lastPointerWorldPosition = Camera.main.ScreenToWorldPoint(new Vector3(0, m_lastPointerPositionY, 21f));
            Vector3 currentPointerWorldPosition = Camera.main.ScreenToWorldPoint(new Vector3(0, Input.mousePosition.y, 21f));
            // The sign follows the drag, so the ratio below is positive, in world units per pixel.
            // Example: 100 px covering 2.5 world units gives 0.025.
            float worldDiff = (lastPointerWorldPosition - currentPointerWorldPosition).magnitude * Mathf.Sign(m_diff);
            s_worldToScreenRatio = worldDiff / m_diff;
            s_canvasToScreenRatio = MonoSingleton<UI.ScreenManager>.Instance.GetCanvasResolution().y / Screen.height;
        }

        Scroll(m_diff);

        m_lastPointerPositionY = Input.mousePosition.y;
    }

    private void Scroll(float diff)
    {
        float tempScroll = m_scroll;
        // Dragging up lowers m_scroll. At an edge, diff is cut to the distance actually moved:
        // from 30 with diff 50, m_scroll clamps to 0 and diff becomes 30.
        m_scroll -= diff;
        if (m_scroll < 0)
        {
            diff = tempScroll;
            m_scroll = 0;
        }
        else if (m_scroll > s_maxScroll)
        {
            diff = tempScroll - s_maxScroll;
            m_scroll = s_maxScroll;
        }

        float worldDiff = diff * s_worldToScreenRatio;
        float canvasDiff = diff * s_canvasToScreenRatio;
        GameEvents.SendMapDraggedEvent(worldDiff, canvasDiff);
    }

    public void OnPointerDown()
    {
        // Resets the reference point so the first drag delta is measured from the press, not from
        // the previous gesture.
        m_lastPointerPositionY = Input.mousePosition.y;
    }

    public void OnPointerUp()
    {
        // The last m_diff then keeps scrolling through FixedUpdate.
        m_dragging = false;
    }
}

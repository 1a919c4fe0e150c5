/*
 * Map entry for one planet. Configure places it at the planet's camera-projected canvas position,
 * fills in known or unknown details, and lays out a line with dots toward the previous planet that
 * shows how far the player has got. The line's offset, angle and length are kept in static fields,
 * so all widgets share one geometry. While alive, each widget follows map drags and destroys
 * itself on any planet navigation. Pointer events are forwarded to the map screen, and a release
 * counts as a tap only if no drag came in between; a tap travels either directly or after a
 * rewarded video.
 */
using Core.Ads;
using Core.Localisation;
using Core.Utils;
using System;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class PlanetWidget : BaseBehaviour
{
    const string ANIM_INTROLEFT = "IntroLeft";
    const string ANIM_INTRORIGHT = "IntroRight";
    const string ANIM_INTRO = "Intro";
    const string ANIM_LOOP = "Loop";

    [SerializeField]
    private PlanetSystemData m_planetSystemData;

    [SerializeField]
    private Text m_nameText;

    [SerializeField]
    private Text m_bestText;

    [SerializeField]
    private Text m_multiplierText;

    [SerializeField]
    private Image m_progressLine;

    [SerializeField]
    private Image m_navigationLine;

    [SerializeField]
    private Button m_button;

    [SerializeField]
    private GameObject m_unkknow;

    [SerializeField]
    private GameObject m_known;

    [SerializeField]
    private GameObject m_videoIcon;

    [SerializeField]
    private Image[] m_dots;

    [SerializeField]
    private GameObject m_newBadge;

    const float PROGR = 58f;

    private MapScreen m_mapScreen;
    private UIAnimator m_animator;
    private int m_planetIndex;
    private bool m_dragged;
    private bool m_videoEnabled;

    /// <summary>
    /// Line geometry shared by all widgets: the first widget with a nonzero index to be configured
    /// computes it, and the rest reuse it until ResetValues clears s_calculatedDiff.
    /// </summary>
    private static Vector3 s_diff;
    private static Vector3 s_invDiff;
    private static float s_angle;

    private static bool s_calculatedDiff;
    private static float s_worldLineSize;
    private static float s_canvasLineSize;

    protected override void Awake()
    {
        base.Awake();
        m_animator = GetComponent<UIAnimator>();
        GameEvents.MapDragged += MapDragged;
        GameEvents.NavigateToPlanet += NavigateToPlanet;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameEvents.MapDragged -= MapDragged;
        GameEvents.NavigateToPlanet -= NavigateToPlanet;
    }

    /// <summary>
    /// Any planet navigation removes the widget, whatever planet the event names.
    /// </summary>
    void NavigateToPlanet(Planet planet)
    {
        Destroy(gameObject);
    }

    public static void ResetValues()
    {
        s_calculatedDiff = false;
    }

    /// <summary>
    /// Maps a world point through the main camera's viewport into the canvas's local space,
    /// relative to its pivot. For a 1080x1920 canvas with pivot (0.5, 0.5), viewport (0.5, 0.5)
    /// gives (540, 960) minus (540, 960), which is the canvas origin.
    /// </summary>
    Vector2 WorldToCanvasPosition(Vector3 position)
    {
        var canvasRect = MonoSingleton<ScreenManager>.Instance.GetCanvas().transform as RectTransform;
        var uiResolution = MonoSingleton<ScreenManager>.Instance.GetCanvasResolution();
        var camera = Camera.main;

        Vector2 position2d = camera.WorldToViewportPoint(position);
        Vector2 canvasPosition = new Vector2(position2d.x * uiResolution.x, position2d.y * uiResolution.y);
        canvasPosition.x -= uiResolution.x * canvasRect.pivot.x;
        canvasPosition.y -= uiResolution.y * canvasRect.pivot.y;
        return canvasPosition;
    }

    public void Configure(int planetIndex, int level, float levelProgress, MapScreen mapScreen)
    {
        m_newBadge.SetActive(false);
        // Sets m_videoEnabled, which both the icon on the next line and OnButtonPressed read.
        IsTravelVideoEnable(planetIndex, level);
        m_videoIcon.SetActive(m_videoEnabled);

        m_planetIndex = planetIndex;
        m_mapScreen = mapScreen;
        m_animator.PlayAnimation(planetIndex % 2 == 0 ? ANIM_INTROLEFT : ANIM_INTRORIGHT);

        //position
        Vector3 planetPosition = PlanetSystem.CurrentInstance.GetPlanetPosition(planetIndex);
        transform.localPosition = WorldToCanvasPosition(planetPosition);


        // Planets below level are unlocked and show their name, multiplier and best score; the
        // rest show the unknown placeholders and can't be tapped.
        if (planetIndex < level)
        {
            var name = m_planetSystemData.GetPlanetName(planetIndex);
            m_nameText.text = TextManager.Get(name);
            m_multiplierText.text = m_planetSystemData.GetPlanetMultiplier(planetIndex).ToString();
            m_bestText.text = PlanetSystem.CurrentInstance.GetPlanetScore(planetIndex).ToString();
            m_button.interactable = true;
            m_unkknow.SetActive(false);
            m_known.SetActive(true);
            // The first planet never gets the new badge.
            if (planetIndex != 0 && !PlanetSystem.CurrentInstance.EverVisited(planetIndex))
            {
                m_newBadge.SetActive(true);
            }
        }
        else
        {
            m_nameText.text = TextManager.Get("PlanetWidget.Unknow");
            m_multiplierText.text = TextManager.Get("PlanetWidget.Unknow");
            m_bestText.text = "-";
            m_button.interactable = false;
            m_unkknow.SetActive(true);
            m_known.SetActive(false);
        }


        if (planetIndex == 0)
        {
            m_progressLine.gameObject.SetActive(false);
            m_navigationLine.gameObject.SetActive(false);
            foreach (var item in m_dots) item.gameObject.SetActive(false);
        }
        else
        {
            if (!s_calculatedDiff)
            {
                s_calculatedDiff = true;

                var prevPosition = PlanetSystem.CurrentInstance.GetPlanetPosition(planetIndex - 1);
                var prevCanvasPosition = (Vector3)WorldToCanvasPosition(prevPosition);
                // Offset from this widget to the previous planet, in canvas units.
                var diff = prevCanvasPosition - transform.localPosition;

                // Angle of that offset measured from the left direction, used to rotate both
                // lines.
                s_angle = Vector2.SignedAngle(Vector3.left, diff);

                s_diff = transform.parent.localToWorldMatrix.MultiplyVector(diff);
                diff.x *= -1;
                // Neighbouring planets use this mirrored copy. Flipping x also negates the angle,
                // which is why the rotation below uses -s_angle for them.
                s_invDiff = transform.parent.localToWorldMatrix.MultiplyVector(diff);

                // World units per canvas unit, used to turn the navigation line's canvas width
                // into a world length.
                float multiplier = s_diff.magnitude / diff.magnitude;

                s_canvasLineSize = m_navigationLine.rectTransform.sizeDelta.x;
                s_worldLineSize = s_canvasLineSize * multiplier;
            }

            var right = planetIndex % 2 == 0;

            // position is where the previous planet sits relative to this widget's world position,
            // and both lines are centred halfway between the two.
            var position = transform.position + (right ? s_invDiff : s_diff);
            var middle = Vector3.Lerp(position, transform.position, 0.5f);
            var rotation = Quaternion.Euler(0, 0, right ? -s_angle : s_angle);
            m_navigationLine.transform.position = middle;
            m_navigationLine.transform.localRotation = rotation;
            m_progressLine.transform.position = middle;
            m_progressLine.transform.localRotation = rotation;


            var direction = right ? s_invDiff : s_diff;
            direction.Normalize();

            // The direction points toward the previous planet, so lineEnd is the line's end on
            // that side, half the line length from the middle.
            var lineEnd = middle + direction * 0.5f * s_worldLineSize;

            for (int i = 0; i < m_dots.Length; i++)
            {
                // Dots sit at even fractions of the line measured from lineEnd: with 3 dots, p is
                // 0.25, 0.5 and 0.75.
                var p = (i + 1) / (float)(m_dots.Length + 1);
                var dot = m_dots[i];

                dot.transform.position = lineEnd - direction * (p * s_worldLineSize);
                dot.transform.localScale = new Vector3(right ? -1 : 1, 1, 1);


            }


            // Planets below level show a full progress line, the planet at index level shows
            // partial progress, and later ones show only the navigation line.
            if (planetIndex < level)
            {
                m_progressLine.gameObject.SetActive(true);
                m_navigationLine.gameObject.SetActive(false);

                foreach (var dot in m_dots)
                {
                    dot.color = m_progressLine.color;
                }
            }
            else if (planetIndex == level)
            {
                m_progressLine.gameObject.SetActive(true);
                m_navigationLine.gameObject.SetActive(true);

                m_progressLine.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, s_canvasLineSize * levelProgress);
                m_navigationLine.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, s_canvasLineSize * (1 - levelProgress));

                // The progress segment starts at lineEnd and grows toward this planet, and the
                // navigation segment fills the rest; each is placed at its own midpoint.
                m_progressLine.transform.position = lineEnd - direction * (levelProgress * 0.5f * s_worldLineSize);
                m_navigationLine.transform.position = lineEnd - direction * (levelProgress * s_worldLineSize) - direction * ((1 - levelProgress) * 0.5f * s_worldLineSize);

                for (int i = 0; i < m_dots.Length; i++)
                {
                    var dot = m_dots[i];
                    var p = (i + 1) / (float)(m_dots.Length + 1);
                    // A dot takes the progress colour once levelProgress reaches its fraction: 0.6
                    // colours the 0.25 and 0.5 dots but not the 0.75 one.
                    if (levelProgress >= p)
                    {
                        dot.color = m_progressLine.color;
                    }
                    else
                    {
                        dot.color = m_navigationLine.color;
                    }
                }
            }
            else
            {
                m_progressLine.gameObject.SetActive(false);
                m_navigationLine.gameObject.SetActive(true);

                foreach (var dot in m_dots)
                {
                    dot.color = m_navigationLine.color;
                }
            }
        }


    }

    private void IsTravelVideoEnable(int planetIndex, int level)
    {
        var reach = Application.internetReachability;
        bool connected = reach != NetworkReachability.NotReachable;

        ApolloServerObjects.ApolloGameSettings gameSettings = ApolloGameSettingsManager.Instance.GetGameSettings();
        var currentPlanet = PlanetSystem.CurrentInstance.GetCurrentPlanet().Index;

        // The video gate applies only when the device is online, the planet is unlocked and isn't
        // the one the player is on, the settings require videos for travel, and the no-ads
        // purchase doesn't waive them.
        m_videoEnabled =
            connected
            && planetIndex < level
            && planetIndex != currentPlanet
            && gameSettings.gameplaySettings.watchVideoToTravelPlanets
            && ShouldShowAds();
    }

    void MapDragged(float worldOffset, float screenOffset)
    {
        // Only the vertical screen offset is applied; the world offset is ignored.
        transform.localPosition += new Vector3(0f, screenOffset, 0f);
    }

    public void OnButtonPressed()
    {
        if (m_videoEnabled)
        {
            // The ad is requested without a CanShowUserRequestedAd check.
            MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd(OnAdFinished, "reward_planet_travel");
        }
        else
        {
            PlanetSystem.CurrentInstance.GetPlanet(m_planetIndex).Navigate();
        }
    }

    private bool ShouldShowAds()
    {
        ApolloServerObjects.ApolloGameSettings gameSettings = ApolloGameSettingsManager.Instance.GetGameSettings();
        return !(Kanga.Market.ProductManager.Instance.HasPurchasedNoAds() && gameSettings.gameplaySettings.noAdsGivesFreePlanetTravel);
    }

    private void OnAdFinished(AdsManager.VideoResult result)
    {
        switch (result)
        {
        // Failed navigates the same way as Finished; any other result leaves the player where they
        // are.
        case AdsManager.VideoResult.Failed:
        case AdsManager.VideoResult.Finished:
        {
            PlanetSystem.CurrentInstance.GetPlanet(m_planetIndex).Navigate();
        }
        break;
        }
    }


    public void OnPointerDown()
    {
        m_mapScreen.OnPointerDown();
    }

    public void OnPointerUp()
    {
        m_mapScreen.OnPointerUp();
        // A release that follows a drag since pointer down counts as scrolling the map, not a tap;
        // the flag is cleared on every release.
        if (!m_dragged)
        {
            if (m_button.interactable)
            {
                OnButtonPressed();
            }
        }
        m_dragged = false;
    }

    public void OnDragDelegate()
    {
        m_mapScreen.OnDragDelegate();
        m_dragged = true;
    }
}

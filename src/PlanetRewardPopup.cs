/*
 * Popup for the planet that matches the player's XP level, showing its name and score multiplier
 * and placing its model. Closing reports 0 to the caller, logs a not-now world_unlocked event and
 * sends a map notification. Pressing travel either plays a rewarded video or, when none is
 * required or available, goes straight to OnAdFinished, which hides the current screen, navigates
 * to the planet, resets the game and logs a now event. ShouldShowAds decides whether a video is
 * required from the no-ads purchase and two server gameplay settings.
 */
using System.Collections.Generic;
using Core.Ads;
using Core.Analytics;
using Core.Audio;
using Core.Notifications;
using Core.Utils;
using Core.XP;
using UnityEngine;
using Analytics = Core.Analytics.Dispatcher;
using UnityEngine.UI;
using Core.Localisation;

public class PlanetRewardPopup : PopupBase
{
    private const int POP_UP_CLOSED = 0;
    public const string PREFAB_NAME = "Prefabs/PopUps/PlanetRewardPopup";

    private const string MENU_SELECT_SFX = "MENU_SELECT";

    [SerializeField]
    private Text m_planetNameText;

    [SerializeField]
    private Text m_multiplierText;

    [SerializeField]
    private PlanetSystemData m_data;

    [SerializeField]
    private Transform m_planetContainer;

    [SerializeField]
    private GameObject m_videoIcon;

    private int m_planetIndex;

    protected override void Awake()
    {
        base.Awake();
        // XP levels start at 1 and planets at 0, so level 3 maps to planet index 2.
        m_planetIndex = MonoSingleton<XPManager>.Instance.GetLevel() - 1;
        m_planetNameText.text = TextManager.Get(PlanetSystem.CurrentInstance.GetPlanetName(m_planetIndex));
        m_multiplierText.text = "x" + PlanetSystem.CurrentInstance.GetPlanetScoreMultiplier(m_planetIndex);

        var planet = Instantiate(m_data.GetPlanetModel(m_planetIndex), m_planetContainer, false);
        planet.transform.localPosition = Vector3.zero;
        m_videoIcon.SetActive(ShouldShowAds());
    }

    public void OnClosePressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(MENU_SELECT_SFX);

        // The caller gets POP_UP_CLOSED (0) before the popup closes.
        if (m_callback != null) m_callback(POP_UP_CLOSED);

        AnalyticEvent(false);

        Close();

        MonoSingleton<NotificationRefresher>.Instance.SendLocalNotification(string.Empty, "map");
    }

    public void OnPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(MENU_SELECT_SFX);

        var reach = Application.internetReachability;
        bool connected = reach != NetworkReachability.NotReachable;
        if (connected)
        {
            // An ad runs only when one is available and required; otherwise the travel is granted
            // as if the video had finished.
            if (MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd("reward_planet_travel") && ShouldShowAds())
            {
                MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd(OnAdFinished, "reward_planet_travel");
            }
            else {
                OnAdFinished(AdsManager.VideoResult.Finished);
            }
        }
        else
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
        }
        // The popup closes on every path right after starting the ad, the travel or the
        // no-connection popup, so OnAdFinished may run after Close has been called.
        Close();
    }

    private bool ShouldShowAds()
    {
        ApolloServerObjects.ApolloGameSettings gameSettings = ApolloGameSettingsManager.Instance.GetGameSettings();
        // Required only when the no-ads purchase doesn't grant free travel and the settings turn
        // on video-gated travel.
        var show = !(Kanga.Market.ProductManager.Instance.HasPurchasedNoAds() && gameSettings.gameplaySettings.noAdsGivesFreePlanetTravel);
        show &= gameSettings.gameplaySettings.watchVideoToTravelPlanets;
        return show;
    }

    private void AnalyticEvent(bool now)
    {
        var param = new List<Analytics.Param>();
        param.Add(new Analytics.Param("world_id", m_planetIndex.ToString()));
        param.Add(new Analytics.Param("next_option", now ? "now" : "not now"));
        Analytics.SendEvent("world_unlocked", param.ToArray());

    }

    private void OnAdFinished(AdsManager.VideoResult result)
    {
        // Any result other than Finished drops the travel with no message.
        if (result != AdsManager.VideoResult.Finished) return;
        MonoSingleton<AudioManager>.Instance.PlayOneShot(MENU_SELECT_SFX);

        // Hides the current screen before jumping straight to the planet and sending the
        // game-reset event.
        UI.Screen current = MonoSingleton<UI.ScreenManager>.Instance.GetCurrentScreen();
        current.gameObject.SetActive(false);
        PlanetSystem.CurrentInstance.NavigateDirect(m_planetIndex);
        RocketUIEvents.SendGameResetPressedEvent();
        AnalyticEvent(true);
    }
}

/*
 * Drives the home screen. Start fills in the planet name and best score, shows or hides the
 * free-prize button and ad image from saved values and game settings, and may spawn an ambient
 * cross-promotion. Awake subscribes to mission, market, inventory and widget events, and OnDestroy
 * removes the same four handlers; market and inventory fetches both refresh the no-ads button.
 * Once m_tappedAnywhere is set, the play, map and ship handlers do nothing, so the outro and
 * screen replacement start at most once per press sequence. The free prize is granted either
 * directly or after a rewarded video, and each accepted coin popup lowers a saved counter.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Analytics;
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using Core.Ads;
using Core.Events;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Kanga.Market;
using Object = UnityEngine.Object;
using ApolloServerObjects;

public class StartScreen : global::UI.Screen
{
    const string ANIM_OUTRO = "Outro";
    const string ANIM_INTRO = "Intro";
    private const float MISSION_REWARD_DELAY = 0.1f;

    private const string CROSS_PROMO_LOCATION = "StartScreen";

    [SerializeField]
    private Text m_planetName;
    [SerializeField]
    private Text m_bestScore;
    [SerializeField]
    private CoinWidget m_coinWidget;
    [SerializeField]
    private GameObject m_crossPromoAmbientContainer;
    [SerializeField]
    private GameObject m_crossPromoAmbientModel;
    [SerializeField]
    private GameObject m_settings;
    [SerializeField]
    private GameObject m_freePrize;

    [SerializeField]
    private GameObject m_noAds;

    [SerializeField]
    private GameObject m_adImage;

    [SerializeField]
    private GameObject m_bannerBackdrop;

    /// <summary>
    /// Set when play, map or ship navigation begins; checked by those three handlers so further
    /// presses are ignored.
    /// </summary>
    private bool m_tappedAnywhere;

    protected override void Awake()
    {
        m_coinWidget = GetComponentInChildren<CoinWidget>();

        // These handlers are added on the event types themselves, so OnDestroy must remove each
        // one or the events would keep calling a destroyed screen.
        MissionEvents.MissionRewarded += MissionRewarded;
        MarketEvents.ProductsFetched += HandleProductsFetched;
        InventoryEvents.InventoryFetched += HandleInventoryFetched;
        UIEvents.MissionWidgetCreated += HandleMissionWidgetCreated;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MissionEvents.MissionRewarded -= MissionRewarded;
        MarketEvents.ProductsFetched -= HandleProductsFetched;
        InventoryEvents.InventoryFetched -= HandleInventoryFetched;
        UIEvents.MissionWidgetCreated -= HandleMissionWidgetCreated;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Re-checked on every enable because the purchase state may have changed while the screen
        // was hidden.
        UpdateNoAdsButton();
    }

    private void HandleInventoryFetched(bool fromCache)
    {
        UpdateNoAdsButton();
    }

    private void HandleProductsFetched()
    {
        UpdateNoAdsButton();
    }

    void HandleMissionWidgetCreated()
    {
        // Later siblings draw on top in Unity UI, so this keeps the backdrop above a newly created
        // mission widget.
        m_bannerBackdrop.transform.SetAsLastSibling();
    }

    private void UpdateNoAdsButton()
    {
        // The button and the banner backdrop both hide once no-ads has been bought.
        m_noAds.SetActive(!ProductManager.Instance.HasPurchasedNoAds());
        m_bannerBackdrop.SetActive(!ProductManager.Instance.HasPurchasedNoAds());
    }

    private void MissionRewarded(int amount)
    {
        // Runs as a coroutine so the reward can be delayed without blocking the event sender.
        StartCoroutine(GiveRewardCoins(amount));
    }

    private IEnumerator GiveRewardCoins(int amount)
    {
        // Waits MISSION_REWARD_DELAY (0.1 s) before the sound plays and the coins are credited.
        yield return new WaitForSeconds(MISSION_REWARD_DELAY);

        AudioManager.Instance.Play(AudioClips.MISSION_COMPLETE, AudioChannels.CHANNEL_SFX, 0, true, false, null);
        MutationHistoryManager.Instance.DoBankTransaction("coin", amount, "Quest reward");
    }
    protected override void Start()
	{
		base.Start();

        ApolloGameSettings gameSettings = ApolloGameSettingsManager.Instance.GetGameSettings();

        SpecialOfferManager.Instance.TryShowSpecialOfferAtLocation("location_home_screen");

        int planetIndex = PlanetSystem.CurrentInstance.GetCurrentPlanet().Index;

        m_bestScore.text = PlanetSystem.CurrentInstance.GetPlanetScore(planetIndex).ToString();
        m_planetName.text = TextManager.Get(PlanetSystem.CurrentInstance.GetPlanetName(planetIndex));

        // Shown only while the saved counter is positive; ReturnFromCoinVideo lowers it.
        m_freePrize.SetActive(SaveDataManager.GetInt("free_prizes_to_show") > 0); 

        GenerateAmbientCrossPromotion();
        CrossPromotionInterstitialPopup.TryShowBootPromotionInterstitial();

        m_noAds.SetActive(!ProductManager.Instance.HasPurchasedNoAds());

        // The asteroid is free if settings make it free or the prize was never given; otherwise
        // only no-ads plus noAdsGivesFreeAsteroidChest makes it free. For example, with the
        // setting off, the prize already given and no-ads owned with the chest flag on,
        // isAsteriodFree is true and the ad image hides.
        bool isAsteriodFree = gameSettings.gameplaySettings.freeAsteriodPrize || !SaveDataManager.GetBool("asteriod_prize_given");
        if (!isAsteriodFree)
        {
            isAsteriodFree = ProductManager.Instance.HasPurchasedNoAds() && gameSettings.gameplaySettings.noAdsGivesFreeAsteroidChest;
        }

        m_adImage.SetActive(!isAsteriodFree);
    }

    public void TapAnywherePressed()
    {
        if (!m_tappedAnywhere)
        {
            // The interstitial is attempted first, and the flag is set only inside the callback,
            // so navigation waits for that callback.
            AdsManager.Instance.TryToShowInterstitial("interstitial_play", () =>
            {
                AudioManager.Instance.PlayOneShot(AudioClips.CLICK_IN, AudioChannels.CHANNEL_SFX, 1);
                // WaitAndGoGame is passed to the outro animation as its callback.
                m_uiAnimator.PlayAnimation(ANIM_OUTRO, WaitAndGoGame, 0);
                m_tappedAnywhere = true;
            });
        }
    }

    void WaitAndGoGame()
    {
        // The game-start event is sent before the gameplay screen replaces this one.
        RocketUIEvents.SendGameStartPressedEvent();
        ApolloScreenManager.ReplaceScreen(ScreenID.GAMEPLAY_SCREEN, false);
    }

    void WaitAndGoMap()
    {
        ApolloScreenManager.ReplaceScreen(ScreenID.CHALLENGES_MAP_SCREEN, false);
    }

    void WaitAndGoShop()
    {
        ApolloScreenManager.ReplaceScreen(ScreenID.SHOP_SCREEN, false);
    }

    public void PressedMap()
    {
        if (!m_tappedAnywhere)
        {
            AudioManager.Instance.PlayOneShot(AudioClips.BUTTON_POSITIVE, AudioChannels.CHANNEL_SFX, 1);
            // The flag is set before the outro starts, so repeated presses during the animation
            // are ignored.
            m_tappedAnywhere = true;
            m_uiAnimator.PlayAnimation(ANIM_OUTRO, WaitAndGoMap, 0);
            GameEvents.SendNavigateToMapEvent(PlanetSystem.CurrentInstance.GetCurrentPlanet());
        }
	}

	public void PressedSettings()
	{
        AudioManager.Instance.PlayOneShot(AudioClips.BUTTON_POSITIVE, AudioChannels.CHANNEL_SFX, 1);
        m_settings.SetActive(true);
	}

	public void PressedShip()
	{
		if (!m_tappedAnywhere)
		{
            AudioManager.Instance.PlayOneShot(AudioClips.BUTTON_POSITIVE, AudioChannels.CHANNEL_SFX, 1);
            m_tappedAnywhere = true;
			m_uiAnimator.PlayAnimation(ANIM_OUTRO, WaitAndGoShop, 0);
			GameEvents.SendNavigateToShipSelectEvent();

			Dispatcher.SendEvent("cosmetics_pressed");
		}
	}

    /// <summary>
    /// Cross promotion
    /// </summary>
    private void GenerateAmbientCrossPromotion()
    {
        bool canShowCrossPromoGame = CrossPromotionManager.Instance.CanShowCrossPromotionAtLocation(CrossPromotionLocations.AMBIENT);
        // Instantiates only when a model is assigned, the promotion is allowed and the container
        // is empty, so repeated calls never stack ambients.
        if (m_crossPromoAmbientModel != null && canShowCrossPromoGame && m_crossPromoAmbientContainer.transform.childCount == 0)
        {
            GameObject ambientInstance = Instantiate(m_crossPromoAmbientModel, m_crossPromoAmbientContainer.transform);
            ambientInstance.GetComponent<CrossPromotionAmbient>().Init(CrossPromotionLocations.AMBIENT, CROSS_PROMO_LOCATION);
        }
    }


    public void OnNoAdsPressed()
    {
        AudioManager.Instance.PlayOneShot(AudioClips.BUTTON_POSITIVE, AudioChannels.CHANNEL_SFX, 1);
        // Offline, a popup is shown and the method returns before the analytics event and the
        // purchase.
        bool connected = Application.internetReachability != NetworkReachability.NotReachable;
        if (!connected)
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);
            return;
        }

        Dispatcher.SendEvent("no_ads_pressed", "location", "home");

        ProductManager.Instance.BuyNoAds(NoAdsFinished);
    }

    private void NoAdsFinished(Product product, ProductManager.PurchaseResult result)
    {
        // Any result other than SUCCESS leaves the button visible.
        if (result != ProductManager.PurchaseResult.SUCCESS)
        {
            return;
        }

        AdsManager.Instance.OnPurchasedNoAds();

        m_noAds.SetActive(false);
    }

    public void OnFreePrizeButtonPressed()
    {
        var gameSettings = ApolloGameSettingsManager.Instance.GetGameSettings();
        // Unlike Start, this ignores freeAsteriodPrize and the saved prize flag: only no-ads plus
        // the chest setting skips the video.
        bool isAsteriodFree = ProductManager.Instance.HasPurchasedNoAds() && gameSettings.gameplaySettings.noAdsGivesFreeAsteroidChest;
        if (isAsteriodFree)
        {
            GiveFreeReward();
        }
        else
        {
            PopupVideoForCoins.TryShowVideoReward(OnAdFinished);
        }
    }

    private void GiveFreeReward()
    {
        var gameSettings = ApolloGameSettingsManager.Instance.GetGameSettings();
        //Show Free Coin Video
        PopupVideoForCoins popupVideo = PopupBase.ShowPopup<PopupVideoForCoins>("Prefabs/PopUps/PopUpVideoForCoins", ReturnFromCoinVideo);
        // The int overload of Random.Range excludes its maximum, so a min of 10 and a max of 20
        // give 10 to 19.
        int amount = UnityEngine.Random.Range(gameSettings.gameplaySettings.asteriodMinReward, gameSettings.gameplaySettings.asteriodMaxReward);
        // ReturnFromCoinVideo was passed when the popup was shown and runs with the popup's
        // result.
        popupVideo.Configure(amount, "homeScreen", false);
    }

    private void OnAdFinished(AdsManager.VideoResult result)
    {
        // Finished grants the reward. Failed and FailedNoInternet show different popup prefabs.
        // Other results do nothing.
        switch (result)
        {
            case AdsManager.VideoResult.Finished:
                GiveFreeReward();
                break;
            case AdsManager.VideoResult.Failed:
                PopupBase.ShowPopup<PopupNoConnection>("Prefabs/Popups/PopUpNoRewardAds", null);
                break;
            case AdsManager.VideoResult.FailedNoInternet:
                PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);
                break;
            default:
                break;
        }
    }

    public void ReturnFromCoinVideo(int i)
    {
        // Only a result of 1 counts. The counter is lowered only while positive, so it never goes
        // below zero.
        if (i == 1)
        {
            int prizesRemaining = SaveDataManager.GetInt("free_prizes_to_show");
            if (prizesRemaining > 0)
            {
                prizesRemaining--;
                SaveDataManager.SetInt("free_prizes_to_show", prizesRemaining);
            }

            // This is also true when the counter was already zero, so the button hides in that
            // case too.
            if(prizesRemaining == 0)
            {
                m_freePrize.SetActive(false);
            }
        }
    }
}

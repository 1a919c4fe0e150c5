/*
 * Starts the game by filling the shared Bootstrap's init hooks with this game's parts: the
 * debugger systems enum, server, game settings, save manager, cross-promotion slots, ad gating and
 * store products. It also appends the quest system to the base init list. Start then asks for
 * storage permission at most once, loads ship data, starts the music and the optional XP bar, and
 * picks the first screen.
 */
using Core;
using Core.Analytics;
using Core.Audio;
using Core.Utils;
using Kanga.Market;
using Core.Notifications;
using UnityEngine.SceneManagement;
using UnityEngine;
using Core.Localisation;
using Core.Ads;
using KangaRequests;
using ApolloServerObjects;
using UI;

public class ApolloBootstrap : Bootstrap
{
	/// <summary>
	/// PlayerPrefs flag, set to 1 before the permission request so the prompt is offered at most
	/// once even if the player declines it.
	/// </summary>
	private const string PERMISSIONS_ASKED = "permissions_asked";
	/// <summary>
	/// SaveDataManager flag; while it is false, boot skips the start screen and sends the player
	/// straight into gameplay once.
	/// </summary>
	private const string TUTORIAL_ON_BOOT_DISPLAYED = "tutorial_on_boot_disp";
	[SerializeField]
	private Camera m_camera;

    [SerializeField]
    private ShipCollection m_shipCollection;

    [SerializeField]
    private RocketDodgeXPBar m_XPBar;

    protected override void Init() {
		base.Init();
	}

	protected override void InitDebugger() {
		Core.Debugging.Debugger.Init(typeof(ApolloSystems.Systems));
	}

    protected override void InitServer() {
        ApolloServer.Instance.Touch();
    }

    protected override void InitGameSettings() {
        ApolloGameSettingsManager.Instance.Touch();
    }

    protected override void InitSaveDataManager() {
        ApolloSaveManager.Instance.Touch();
    }

	protected override void InitCrossPromotionInterstitialsAndBanners()
	{
		CrossPromotionInterstitialPopup.ConfigureCrossPromotionAds(CrossPromotionLocations.INTERSTITIAL, CrossPromotionLocations.BOOT_INTERS);
		CrossPromotionBanner.ConfigureCrossPromotionBannerAds(CrossPromotionLocations.BANNER);
	}

	protected override void InitAdsCanShowInterstitial()
	{
		AdsManager.Instance.SetCanShowIntersitialAtLocationDelegate(ApolloGameSettingsManager.CanShowInterstitialAtLocation);
	}

	protected override void InitProductManager() {
		ProductManager.Instance.RegisterProducts(new ApolloProducts());
	}

    /// <summary>
    /// Left empty, so this project adds nothing at this init step.
    /// </summary>
    protected override void CheckProjectEnableSlowDeviceCheck()
    {

    }

    private void InitQuestSystem() {
        Kanga.QuestSystemKanga.Initialize();
    }

	/// <summary>
	/// Appends InitQuestSystem to the base class's m_initList so it runs among the other init
	/// steps.
	/// </summary>
	protected override void AmmendInitList () {
		m_initList.Add(InitQuestSystem);
	}

	protected override void Awake()
	{
		base.Awake();
	}

    protected override void Start() {
        base.Start();

        // Asks only when the flag is unset and the device lacks storage permission; the prompt
        // texts come from TextManager keys.
        if (PlayerPrefs.GetInt(PERMISSIONS_ASKED, 0) == 0 && !DeviceSettingsManager.Instance.Settings.HasStoragePermission())
        {
            PlayerPrefs.SetInt(PERMISSIONS_ASKED, 1);
            DeviceSettingsManager.Instance.Settings.RequestStoragePermision(TextManager.Get("Android.StoragePermissionTitle"),
                                                                            TextManager.Get("Android.StoragePermissionBody"),
                                                                            TextManager.Get("Android.Okay"));
        }

        // Requests ship data and subscribes the collection to player, currency, inventory and
        // equip events.
        m_shipCollection.Init();
        RateAppManager.Instance.SetPopupScreen(ScreenID.START_SCREEN);
        AudioManager.Instance.Play(AudioClips.MUSIC, AudioChannels.CHANNEL_MUSIC, loop: true);
        Canvas canvas = ScreenManager.Instance.GetCanvas();
		// The XP bar field may be left unset in the scene; when set, it is handed to
		// ApolloXPBarManager with the canvas transform.
		if (m_XPBar != null)
		{
			ApolloXPBarManager.Instance.Touch();
			ApolloXPBarManager.Instance.SetBar(m_XPBar, canvas.transform);
		}

		if (SaveDataManager.GetBool(TUTORIAL_ON_BOOT_DISPLAYED, false))
		{
			ApolloScreenManager.PushScreen(ScreenID.START_SCREEN, false);
		}
		else
		{
			ApolloScreenManager.PushScreen(ScreenID.GAMEPLAY_SCREEN, false);
			RocketUIEvents.SendGameStartPressedEvent();
			SaveDataManager.SetBool(TUTORIAL_ON_BOOT_DISPLAYED, true);
		}

	}

}

/*
 * Coin-prize popup. Configure sets the amount, the analytics location and whether videos are
 * allowed. Opening the prize may first require a rewarded video; a successful open plays the open
 * animation and then the out animation, ending in CloseWatched, which credits the coins, tells the
 * caller 1 and marks the prize as given. Declining, or backing out of a failure popup, plays the
 * out animation into CloseUnwatched, which tells the caller 0. ShouldShowAds lets the first prize,
 * or every prize when the settings make it free, skip the video, and TryShowVideoReward applies
 * the same rule for callers outside the popup.
 */
using System.Collections.Generic;
using Core.Ads;
using Core.Analytics;
using Core.Audio;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;
using UI;
using Analytics = Core.Analytics.Dispatcher;
using Kanga;

public class PopupVideoForCoins : PopupBase
{
    private const int POP_UP_CLOSED = 0;
    public const int POP_UP_OPENED = 1;
    public const string PREFAB_NAME = "Prefabs/PopUps/PopUpVideoForCoins";

    private const string MENU_SELECT_SFX = "MENU_SELECT"; 

    private const string ANIM_REWARDREVEAL = "RewardReveal";
    private const string ANIM_REWARDLOOP = "RewardLoop";
    private const string ANIM_REWARDOPEN = "RewardOpen";
    private const string ANIM_REWARDOUT = "RewardOut";

    [SerializeField]
    private GameObject m_adImage;

    [SerializeField]
    private UIAnimator m_anim;

    [SerializeField]
    private Text m_cointext;

    [SerializeField]
    private GameObject m_buttonOpen;
    [SerializeField]
    private GameObject m_buttonOpenLater;

    private int m_amountToGive;
    private string m_location;
    private bool m_showAds;
    /// <summary>
    /// Set by the first close or open press so later presses are ignored; only an unrecognised ad
    /// result clears it.
    /// </summary>
    private bool m_buttonPress;
    public void OnClosePressed()
    {
        if (!m_buttonPress)
        {
            m_cointext.text = string.Empty;
            MonoSingleton<AudioManager>.Instance.PlayOneShot(MENU_SELECT_SFX);
            m_anim.PlayAnimation(ANIM_REWARDOUT, CloseUnwatched);
            m_buttonPress = true;

            // Logs the decline as "not now". Opening the prize logs "now" from OnAdFinished.
            FreePrizeAnalytics(false);
        }
    }

    /// <summary>
    /// With showAds false, both buttons are hidden and the reveal animation opens the prize by
    /// itself, and ShouldShowAds then never asks for a video.
    /// </summary>
    public void Configure(int amount, string location, bool showAds = true)
    {
        m_amountToGive = amount;
        m_location = location;
        m_showAds = showAds;
        m_adImage.SetActive(ShouldShowAds());

        m_cointext.text = amount.ToString();

        if (!showAds)
        {
            m_buttonOpen.SetActive(false);
            m_buttonOpenLater.SetActive(false);
            m_anim.PlayAnimation(ANIM_REWARDREVEAL, OnOpenPressed);
        }
    }

    /// <summary>
    /// Applies the ShouldShowAds rule without the per-instance flag and reports through callBack.
    /// If no video is needed, callBack gets Finished whether or not the device is online; if a
    /// video is needed but can't be shown, a popup appears and callBack is not called.
    /// </summary>
    public static void TryShowVideoReward(System.Action<AdsManager.VideoResult> callBack)
    {
        var reach = Application.internetReachability;
        bool connected = reach != NetworkReachability.NotReachable;

        bool showAds;
        ApolloServerObjects.ApolloGameSettings gameSettings = ApolloGameSettingsManager.Instance.GetGameSettings();
        // The prize is free when the settings say so, or when it has not yet been given once.
        if (gameSettings.gameplaySettings.freeAsteriodPrize ||
            !SaveDataManager.GetBool("asteriod_prize_given"))
            showAds = false;
        else
            showAds = !(Kanga.Market.ProductManager.Instance.HasPurchasedNoAds() && gameSettings.gameplaySettings.noAdsGivesFreeAsteroidChest);

        if (connected)
        {
            if (showAds)
            {
                if (MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd("reward_asteriod"))
                {
                    MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd(callBack, "reward_asteriod");
                }
                else
                {
                    PopupBase.ShowPopup<PopupNoConnection>("Prefabs/Popups/PopUpNoRewardAds");
                }
            }
            else
            {
                callBack(AdsManager.VideoResult.Finished);
            }
        }
        else
        {
            if (showAds)
            {
                PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
            }
            else
            {
                callBack(AdsManager.VideoResult.Finished);
            }
        }
    }

    public void OnOpenPressed()
    {
        if (!m_buttonPress)
        {
            m_buttonPress = true;
            MonoSingleton<AudioManager>.Instance.PlayOneShot(MENU_SELECT_SFX);

            var reach = Application.internetReachability;
            bool connected = reach != NetworkReachability.NotReachable;

            var showAds = ShouldShowAds();

            if (connected)
            {
                if (showAds)
                {
                    if (MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd("reward_asteriod"))
                    {
                        MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd(OnAdFinished, "reward_asteriod");
                    }
                    else
                    {
                        PopupBase.ShowPopup<PopupNoConnection>("Prefabs/Popups/PopUpNoRewardAds", ReturnFromPopup);
                    }
                }
                else
                {
                    OnAdFinished(AdsManager.VideoResult.Finished);
                }
            }
            else
            {
                if (showAds)
                {
                    PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", ReturnFromPopup);
                }
                else
                {
                    OnAdFinished(AdsManager.VideoResult.Finished);
                }
            }
        }
    }

    private void FreePrizeAnalytics(bool now)
    {
        var param = new List<Analytics.Param>();
        param.Add(new Analytics.Param("amount", m_amountToGive));
        param.Add(new Analytics.Param("location", m_location));
        param.Add(new Analytics.Param("next_option", now ? "now" : "not now"));
        Analytics.SendEvent("free_prize_awarded", param.ToArray());
    }

    /// <summary>
    /// Returning from a no-connection or no-reward popup, whatever its result, closes this popup
    /// without the prize.
    /// </summary>
    private void ReturnFromPopup(int i)
    {
        m_anim.PlayAnimation(ANIM_REWARDOUT, CloseUnwatched);
    }

    /// <summary>
    /// Credits the coins, reports POP_UP_OPENED, then records that the prize was given, so later
    /// prizes need a video.
    /// </summary>
    private void CloseWatched()
    {
        MonoSingleton<MutationHistoryManager>.Instance.DoBankTransaction("coin", m_amountToGive, "none");
        if (m_callback != null) m_callback(POP_UP_OPENED);

        SaveDataManager.SetBool("asteriod_prize_given", true);
        Close();
    }

    private void CloseUnwatched()
    {
        if (m_callback != null) m_callback(POP_UP_CLOSED);
        Close();
    }

    private bool ShouldShowAds()
    {
        ApolloServerObjects.ApolloGameSettings gameSettings = ApolloGameSettingsManager.Instance.GetGameSettings();
        if (gameSettings.gameplaySettings.freeAsteriodPrize ||
            !SaveDataManager.GetBool("asteriod_prize_given"))
            return false;
        // m_showAds false also turns the video off.
        return !(Kanga.Market.ProductManager.Instance.HasPurchasedNoAds() && gameSettings.gameplaySettings.noAdsGivesFreeAsteroidChest) && m_showAds;
    }

    private void OnOpened()
    {
        m_anim.PlayAnimation(ANIM_REWARDOUT, CloseWatched);
    }

    /// <summary>
    /// Failed and FailedNoInternet check ShouldShowAds again: if a video is no longer needed the
    /// prize still opens; otherwise the matching popup leads back to an unwatched close.
    /// </summary>
    private void OnAdFinished(AdsManager.VideoResult result)
    {
        switch (result)
        {
            case AdsManager.VideoResult.Finished:
                {
                    m_anim.PlayAnimation(ANIM_REWARDOPEN, OnOpened);
                    FreePrizeAnalytics(true);
                    break;
                }
            case AdsManager.VideoResult.Failed:
                {
                    if (ShouldShowAds())
                    {
                        PopupBase.ShowPopup<PopupNoConnection>("Prefabs/Popups/PopUpNoRewardAds", ReturnFromPopup);
                    }
                    else
                    {
                        m_anim.PlayAnimation(ANIM_REWARDOPEN, OnOpened);
                        FreePrizeAnalytics(true);
                    }
                    break;
                }
            case AdsManager.VideoResult.FailedNoInternet:
                {
                    if (ShouldShowAds())
                    {
                        PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", ReturnFromPopup);
                    }
                    else
                    {
                        m_anim.PlayAnimation(ANIM_REWARDOPEN, OnOpened);
                        FreePrizeAnalytics(true);
                    }
                    break;
                }
            // Any other result frees the buttons so the player can try again.
            default:
                {
                    m_buttonPress = false;
                    break;
                }
        }
    }

    protected override void OnBackPressed()
    {
        // Back closes the popup only while no animation is reported as playing, so it can't
        // interrupt the reveal, open or out animations.
        if (string.IsNullOrEmpty(m_anim.GetCurrentAnim()))
        {
            base.OnBackPressed();
        }
    }
}

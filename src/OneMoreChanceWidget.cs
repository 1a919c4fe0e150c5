/*
 * Shows a one-more-chance prompt with a countdown. If the countdown ends or the player declines,
 * the game moves to the result screen. If the player accepts, usually after a rewarded video, the
 * widget plays a ready-go animation, raises the accepted and animation-finished game events and
 * hides itself. Whether a video is required is re-read from the purchase state and the server game
 * settings on each enable and each press, so the icon and the button follow the same ShouldShowAds
 * rule.
 */
using Core.Ads;
using Core.Audio;
using Core.Utils;
using UI;
using UnityEngine;

public class OneMoreChanceWidget : BaseBehaviour
{
    const string ANIM_READYGO = "ReadyGo";
    const string ANIM_READYGOIDLE = "ReadyGoIdle";
    const string ANIM_NORMAL = "Normal";
    const string ANIM_DISABLED = "Disabled";

    [SerializeField]
    private UIAnimator m_countdownAnimation;
    [SerializeField]
    private UIAnimator m_readyGoAnimation;

    [SerializeField]
    private GameObject m_question;
    [SerializeField]
    private GameObject m_readyGo;
    [SerializeField]
    private GameObject m_videoIcon;
    [SerializeField]
    private GameObject m_alternateVideoIcon;

    protected override void OnEnable()
    {
        base.OnEnable();

        // Every enable resets to the question view, because Accept leaves the ready-go view
        // showing when it hides the widget.
        m_question.SetActive(true);
        m_readyGo.SetActive(false);

        // Dismiss is the countdown's callback, so letting it run out has the same effect as
        // pressing no thanks.
        m_countdownAnimation.PlayAnimation(ANIM_NORMAL, Dismiss);
        var showAds = ShouldShowAds();
        m_videoIcon.SetActive(showAds);
        m_alternateVideoIcon.SetActive(!showAds);
    }

    public void OnNoThanksPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.AUDIO_BACK);
        Dismiss();
    }

    public void OnOneMoreChancePressed()
    {
        if (ShouldShowAds())
        {
            // Replaces the running countdown with its disabled animation before the video is
            // requested.
            m_countdownAnimation.PlayAnimation(ANIM_DISABLED);
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.BUTTON_POSITIVE);
            if (MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd("one_more_chance")) {
                MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd(
                (AdsManager.VideoResult result) => {
                    // Only a finished video grants the chance; Failed and FailedNoInternet show
                    // their popups, and any other result does nothing.
                    switch (result) {
                        case AdsManager.VideoResult.Finished:
                            Accept();
                            break;
                        case AdsManager.VideoResult.Failed:
                            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/Popups/PopUpNoRewardAds");
                            break;
                        case AdsManager.VideoResult.FailedNoInternet:
                            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
                            break;
                    }
                }, "one_more_chance");
            }
            else {
                PopupBase.ShowPopup<PopupNoConnection>("Prefabs/Popups/PopUpNoRewardAds");
            }
        }
        else
        {
            Accept();
        }
    }

    private bool ShouldShowAds()
    {
        ApolloServerObjects.ApolloGameSettings gameSettings = ApolloGameSettingsManager.Instance.GetGameSettings();
        // True unless the player bought no-ads and the settings make that purchase grant this
        // chance for free.
        return !(
            Kanga.Market.ProductManager.Instance.HasPurchasedNoAds()
            && gameSettings.gameplaySettings.noAdsGivesFreeOneLastChance
            );
    }

    private void Dismiss()
    {
        ApolloScreenManager.ReplaceScreen(ScreenID.RESULT_SCREEN, false);
    }

    private void Accept()
    {
        m_question.SetActive(false);
        m_readyGo.SetActive(true);
        GameEvents.SendLastMoreChanceAccepted();
        // The finished event is raised, and the widget hidden, only from the ready-go animation's
        // callback, which comes after the accepted event sent above.
        m_readyGoAnimation.PlayAnimation(ANIM_READYGO, () => {
            GameEvents.SendLastMoreChanceAnimationFinished();
            gameObject.SetActive(false);
        });
    }
}

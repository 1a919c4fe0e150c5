/*
 * Keeps the game's server-driven settings as an ApolloGameSettings object and uses them for two
 * jobs. When the app pauses, it schedules localised local push notifications, and it cancels them
 * on resume. It also decides whether an interstitial ad may be shown. Initialize creates the
 * settings object and subscribes to ad events, which stamp static last-shown times in epoch
 * milliseconds. CanShowAnyInterstitial checks those stamps against start delays and cooldowns from
 * adSettings, and CanShowInterstitialAtLocation adds a per-location switch on top of that check.
 */
using Core.Events;
using Kanga;

public class ApolloGameSettingsManager : GameSettingsManager
{
    public const string REWARD_HELPER_LINE = "reward_helper_line";
    public const string REWARD_FREE_PRIZE = "reward_free_prize";
    public const string REWARD_BONUS_PRIZE = "reward_bonus_prize";
    public const string REWARD_ONE_LAST_CHANCE = "reward_one_last_chance";
    public const string REWARD_XP_VIDEO = "reward_xp_video";
    public const string REWARD_UNLOCK_VIDEO = "reward_unlock_video";

    public static ApolloGameSettingsManager Instance
    {
        get { return GetTypedInstance<ApolloGameSettingsManager>(); }
    }

    protected override void Initialize()
    {
        // The settings start as a freshly constructed object, so at this point they hold the field
        // initializer defaults, for example coinMultiplier 1.0.
        m_gameSettings = new ApolloServerObjects.ApolloGameSettings();

        AdEvents.RewardAdShown += UpdateLastRewardAdTime;
        AdEvents.InterstitialAdShown += UpdateLastInterstitialAdTime;
        // Cross-promotion ads stamp the same time as interstitials, so they also restart the
        // interstitial global cooldown.
        AdEvents.CrossPromotionAdShown += UpdateLastInterstitialAdTime;
    }

    public new ApolloServerObjects.ApolloGameSettings GetGameSettings()
    {
        // The cast relies on the base returning the ApolloGameSettings that Initialize created;
        // any other type throws InvalidCastException.
        return (ApolloServerObjects.ApolloGameSettings)base.GetGameSettings();
    }

    #region Pause and Push notifications

    public void OnApplicationPause(bool paused)
    {
        if(paused)
        {
            // A null list schedules nothing. Each entry's title and message keys go through
            // TextManager, so the notification text is localised at pause time.
            if(m_gameSettings.pushNotificationInfos != null)
            {
                for(int i = 0; i < m_gameSettings.pushNotificationInfos.Length; ++i)
                {
                    Core.LocalPushNotification.SendLocalPushNotification(
                        m_gameSettings.pushNotificationInfos[i].timeInMilliSeconds,
                        Core.Localisation.TextManager.Get(m_gameSettings.pushNotificationInfos[i].title),
                        Core.Localisation.TextManager.Get(m_gameSettings.pushNotificationInfos[i].message),
                        string.Empty
                        );
                }
            }
        }
        else
        {
            // Resuming clears all pending local notifications, so every pause schedules a fresh
            // set.
            Core.LocalPushNotification.CancelAllLocalNotifications();
        }
    }

    #endregion

    #region Ads Stuff

    /// <summary>
    /// Both stamps start at zero, the second implicitly. Until an ad is shown, currentTime minus
    /// zero is the whole epoch time, so both cooldowns pass.
    /// </summary>
    static long s_lastRewardAdTime = 0;
    static long s_lastInterstitialTime;

    private void UpdateLastInterstitialAdTime()
    {
        s_lastInterstitialTime = Core.Utils.Date.GetEpochTimeMills();
    }

    public static void UpdateLastRewardAdTime()
    {
        s_lastRewardAdTime = Core.Utils.Date.GetEpochTimeMills();
    }

    public static bool CanShowAnyInterstitial()
    {
        ApolloServerObjects.ApolloGameSettings settings = Instance.GetGameSettings();
        var adSettings = settings.adSettings;
        long currentTime = Core.Utils.Date.GetEpochTimeMills();
        long currentRealTime = (long)(UnityEngine.Time.realtimeSinceStartup * 1000);

        int numOfBoots = Core.Utils.MonoSingleton<Core.UseStatsManager>.Instance.GetNumberOfBoots();
        // The start delays use milliseconds since app start. On a first boot both delays must
        // pass: with delays of 30000 and 60000, 45 seconds in gives false on boot 1 but true on
        // boot 2.
        bool startDelayPassed =
            currentRealTime > adSettings.interstitialStartDelay &&
            (numOfBoots > 1 || currentRealTime > adSettings.firstTimeInterstitialStartDelay);
        
        bool rewardAdCooldownPassed = currentTime - s_lastRewardAdTime > adSettings.rewardAdInterstitialCooldown;

        bool globalCoolDownPassed = currentTime - s_lastInterstitialTime > adSettings.interstitialGlobalCoolDown;

        return startDelayPassed && rewardAdCooldownPassed && globalCoolDownPassed;
    }

    public static bool CanShowInterstitialAtLocation(string location)
    {
        if (CanShowAnyInterstitial())
        {
            ApolloServerObjects.ApolloGameSettings settings = Instance.GetGameSettings();
            var adSettings = settings.adSettings;
            // The first entry whose location matches exactly decides. An unlisted location, or a
            // failed global check, yields false.
            for (int i = 0; i < adSettings.interstitialLocationSettings.Length; i++)
            {
                if (adSettings.interstitialLocationSettings[i].location == location)
                {
                    return adSettings.interstitialLocationSettings[i].canShow;
                }
            }
        }
        return false;
    }
    #endregion
}

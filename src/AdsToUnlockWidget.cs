using Core.Ads;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Watched videos toward a ship's next level. Each finished video is counted (saved); when the
/// count reaches the ad_watch cost the level rises and the count starts again.
/// </summary>
public class AdsToUnlockWidget : BaseBehaviour
{
    private const string ADS_WATCHED_KEY = "ship_ads_watched_";

    [SerializeField]
    private Text m_costText;

    private ShipData m_ship;
    private System.Action m_callback;

    public void Configure(ShipData ship, System.Action callback)
    {
        m_ship = ship;
        m_callback = callback;
        // Shown as watched/needed, e.g. "1/3".
        m_costText.text = SaveDataManager.GetInt(ADS_WATCHED_KEY + ship.code) + "/" + ship.nextUpgradeCost.value;
    }

    public void OnUnlockPressed()
    {
        MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd(OnAdFinished, AdLocations.REWARD_UNLOCK_SHIP);
    }

    private void OnAdFinished(AdsManager.VideoResult result)
    {
        if (result != AdsManager.VideoResult.Finished)
        {
            return;
        }

        int watched = SaveDataManager.GetInt(ADS_WATCHED_KEY + m_ship.code) + 1;
        if (watched < m_ship.nextUpgradeCost.value)
        {
            SaveDataManager.SetInt(ADS_WATCHED_KEY + m_ship.code, watched);
            Configure(m_ship, m_callback);
            return;
        }

        SaveDataManager.SetInt(ADS_WATCHED_KEY + m_ship.code, 0);
        m_ship.upgradeLevel++;
        m_callback();
    }
}

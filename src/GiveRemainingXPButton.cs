/*
 * Shows a button that grants XP, but only when settings enable it, the XP manager reports a
 * level-up within the configured range, and the level is still below the planet count.
 */
using UnityEngine;
using Core.Utils;
using ApolloServerObjects;

public class GiveRemainingXPButton : MonoBehaviour
{
    [SerializeField]
    private GameObject m_videoForXPButton;

    public void Configure()
    {
        var gameSettings = ApolloGameSettingsManager.Instance.GetGameSettings();
        var showXPButton = gameSettings.gameplaySettings.showXPButton;
        var willLevelUp = MonoSingleton<Core.XP.XPManager>.Instance.WillLevelUp(gameSettings.xpSystemSettings.videoForLevelUpXPRange);
        var isMaxLevelReached = MonoSingleton<Core.XP.XPManager>.Instance.GetLevel() >= PlanetSystem.CurrentInstance.GetPlanetCount();

        m_videoForXPButton.SetActive(showXPButton && willLevelUp && !isMaxLevelReached);
    }

    public void GiveRemainingXP()
    {
        var gameSettings = ApolloGameSettingsManager.Instance.GetGameSettings();
        // With giveRemainingXpAfterLevelUp set, the fixed range amount is given; otherwise it
        // gives exactly the XP still needed to level up.
        int xpToGive = gameSettings.xpSystemSettings.giveRemainingXpAfterLevelUp ? gameSettings.xpSystemSettings.videoForLevelUpXPRange : MonoSingleton<Core.XP.XPManager>.Instance.GetXPRequiredToLevelUp();
        MonoSingleton<Core.XP.XPManager>.Instance.GiveXP(xpToGive);
        m_videoForXPButton.SetActive(false);
    }
}

using Core.Utils;
using Core.XP;
using Kanga.Market;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// End of a run. Pays the run's coins and XP, shows them with the score and the best, and when the
/// XP level rises (from the run or the remaining-XP button) adds a free prize and offers the new
/// planet.
/// </summary>
public class ResultScreen : UI.Screen
{
    private const string FREE_PRIZES_TO_SHOW = "free_prizes_to_show";

    [SerializeField]
    private Text m_score;
    [SerializeField]
    private Text m_bestScore;
    [SerializeField]
    private Text m_coins;
    [SerializeField]
    private Text m_xp;
    [SerializeField]
    private CoinWidget m_coinWidget;
    [SerializeField]
    private GiveRemainingXPButton m_giveRemainingXPButton;

    private int m_level;

    protected override void Start()
    {
        base.Start();

        var gameSettings = ApolloGameSettingsManager.Instance.GetGameSettings();
        int score = Scoring.GetScore();
        float planetScoreMultiplier = PlanetSystem.CurrentInstance.GetPlanetScoreMultiplier(PlanetSystem.CurrentInstance.GetCurrentPlanetIndex());
        // GameScreen's formulas, truncated the same way.
        int coins = (int)(score * planetScoreMultiplier * gameSettings.gameplaySettings.coinMultiplier);
        int xp = (int)(score * gameSettings.xpSystemSettings.xpModifier);

        m_score.text = score.ToString();
        m_bestScore.text = Scoring.GetBestScore().ToString();
        m_coins.text = coins.ToString();
        m_xp.text = xp.ToString();

        // The widget starts from the old balance, so it counts the payment up.
        m_coinWidget.Configure(MonoSingleton<BankManager>.Instance.GetCurrencyBalance("coin"));
        MonoSingleton<MutationHistoryManager>.Instance.DoBankTransaction("coin", coins, "none");

        m_level = MonoSingleton<XPManager>.Instance.GetLevel();
        XPManager.XPChanged += HandleXPChanged;
        MonoSingleton<XPManager>.Instance.GiveXP(xp);
        m_giveRemainingXPButton.Configure();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        XPManager.XPChanged -= HandleXPChanged;
    }

    private void HandleXPChanged()
    {
        int level = MonoSingleton<XPManager>.Instance.GetLevel();
        if (level > m_level)
        {
            m_level = level;
            SaveDataManager.SetInt(FREE_PRIZES_TO_SHOW, SaveDataManager.GetInt(FREE_PRIZES_TO_SHOW) + 1);
            PopupBase.ShowPopup<PlanetRewardPopup>(PlanetRewardPopup.PREFAB_NAME);
        }
    }

    public void OnHomePressed()
    {
        ApolloScreenManager.ReplaceScreen(ScreenID.START_SCREEN, false);
    }
}

/*
 * Reads the coin amount from game settings and shows it as '+N'. On CollectCoins it records a bank
 * transaction of that amount in the coin currency.
 */
using Core.Utils;
using Kanga.Market;
using UnityEngine;
using UnityEngine.UI;
using ApolloServerObjects;
using Core.Localisation;

public class CollectCoinWidget : BaseBehaviour
{
    [SerializeField]
    private Text m_text;

    private int m_amountToCollect;

    protected override void Start()
    {
        base.Start();

        var gameSettings = ApolloGameSettingsManager.Instance.GetGameSettings();
        m_amountToCollect = gameSettings.gameplaySettings.adForCoinsAmount;

        m_text.text = "+" + m_amountToCollect;
    }

    public void CollectCoins()
    {
        MonoSingleton<MutationHistoryManager>.Instance.DoBankTransaction("coin", m_amountToCollect, "none");
    }
}

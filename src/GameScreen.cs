/*
 * Drives the in-game HUD and what happens at game over. Start fills the score labels and planet
 * name and tells Gameplay the game has begun, and score updates refresh the labels. On game over
 * it waits a second and sends analytics. It then either offers one more chance or replaces itself
 * with the results screen, so a run gets at most one extra chance. The analytics for the second
 * game over compare against the coins recorded at the first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ApolloServerObjects;
using Core.Analytics;
using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class GameScreen : UI.Screen
{
    private const float GO_TO_RESULTS_TIME = 1.0f;

    [SerializeField]
    private Text m_score;
    [SerializeField]
    private Text m_bestScore;
    [SerializeField]
    private PowerupBar m_powerupBar;
    [SerializeField]
    private GameObject m_oneMoreChanceWidget;
    [SerializeField]
    private Text m_planetName;

    private bool m_oneMoreChanceShowed;
    private bool m_ftueFinished;
    private int m_scoreBeforeOneMoreChance;
    private int m_prevCoins;

    protected override void Start()
    {
        base.Start();
        
        m_score.text = "0";
        m_bestScore.text = Scoring.GetBestScore().ToString();
        Planet currentPlanet = PlanetSystem.CurrentInstance.GetCurrentPlanet();
        m_planetName.text = TextManager.Get(PlanetSystem.CurrentInstance.GetPlanetName(currentPlanet.Index));
        MonoSingleton<Gameplay>.Instance.GameStarted();
    }

    protected override void Awake()
    {
        base.Awake();
        GameEvents.GameOver += HandleGameOver;
        GameEvents.ScoreUpdated += HandleScoreUpdated;
        GameEvents.FTUEFinished += FTUEFinished;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameEvents.GameOver -= HandleGameOver;
        GameEvents.ScoreUpdated -= HandleScoreUpdated;
        GameEvents.FTUEFinished -= FTUEFinished;
    }
    
    private void FTUEFinished()
    {
        // Until this runs, pausing or losing focus does not try to show the paused popup.
        m_ftueFinished = true;
        m_powerupBar.gameObject.SetActive(true);
    }

    private IEnumerator WaitAndGoToResults()
    {
        yield return new WaitForSeconds(GO_TO_RESULTS_TIME);

        // Without a network connection the one-more-chance offer is skipped and the results screen
        // follows directly.
        bool hasInternetAccess = Application.internetReachability != NetworkReachability.NotReachable;

        // Runs before m_oneMoreChanceShowed is set below, so the first game over reports the full
        // stats and the second reports one_last_chance.
        SendGameOverAnalytics();

        if (m_oneMoreChanceShowed || !hasInternetAccess)
        {
            ApolloScreenManager.ReplaceScreen(ScreenID.RESULT_SCREEN, false);
        }
        else
        {
            // Kept so the later one_last_chance event can report the score from before the extra
            // chance.
            m_scoreBeforeOneMoreChance = Scoring.GetScore();
            m_oneMoreChanceWidget.SetActive(true);
            m_oneMoreChanceShowed = true;
        }
    }

    private void HandleScoreUpdated()
    {
        int updatedScore = Scoring.GetScore();
        m_score.text = updatedScore.ToString();
        // The best label follows the current score once it passes the stored best; the stored best
        // itself is not changed here.
        if(updatedScore > Scoring.GetBestScore())
        {
            m_bestScore.text = m_score.text;
        }
    }

    private void HandleGameOver()
    {
        StartCoroutine(WaitAndGoToResults());
    }

    //testing
    public void GameOverTest()
    {
        GameEvents.SendGameOverEvent();
    }

    public void RocketExplodedTest()
    {
        GameEvents.SendRocketExplodedEvent();
    }

    private void OnApplicationPause( bool pause )
    {
        // Both pause and focus loss can trigger this. The popup is held back during the tutorial
        // and while the one-more-chance widget is shown.
        if( pause && m_ftueFinished && !m_oneMoreChanceWidget.activeSelf )
        {
            PopupPausedAfterSoftReset.TryToShow();
        }
    }

    private void OnApplicationFocus( bool hasFocus )
    {
        if( !hasFocus && m_ftueFinished && !m_oneMoreChanceWidget.activeSelf )
        {
            PopupPausedAfterSoftReset.TryToShow();
        }
    }

    private void SendGameOverAnalytics()
    {
        int currentPlanetIndex = PlanetSystem.CurrentInstance.GetCurrentPlanetIndex();
        float planetScoreMultiplier = PlanetSystem.CurrentInstance.GetPlanetScoreMultiplier(currentPlanetIndex);
        
        var gameSettings = ApolloGameSettingsManager.Instance.GetGameSettings();
        
        if(m_oneMoreChanceShowed)
        {
            int score = Scoring.GetScore();
            // Elapsed time, measured with GetEpochTimeMills against Gameplay's start timestamp.
            long timePlayed = Date.GetEpochTimeMills() - MonoSingleton<Gameplay>.Instance.startTimeStamp;
            // Coins for the whole run, truncated to int. Example: score 300, planet multiplier 1.5
            // and coinMultiplier 0.1 give 45.
            int newCoins = (int)(score * planetScoreMultiplier * gameSettings.gameplaySettings.coinMultiplier);

            // coin_amount_after is the gain since the first game over. Example: with 30 coins
            // recorded then, 45 now reports 15.
            List<Dispatcher.Param> dispatchEvents = new List<Dispatcher.Param>()
            {
                new Dispatcher.Param("score_before", m_scoreBeforeOneMoreChance),
                new Dispatcher.Param("score_after", score),
                new Dispatcher.Param("time_after", timePlayed),
                new Dispatcher.Param("coin_amount_after", newCoins - m_prevCoins)
            };
            Dispatcher.SendEvent("one_last_chance", dispatchEvents.ToArray());
        }
        else
        {
            User player = MonoSingleton<Gameplay>.Instance.user;
            ShipData shipData = player.shipData;

            int score = Scoring.GetScore();
            string shipId = shipData.shipID;
            int bestMultiplier = Scoring.BestMultiplier;
            List<Dispatcher.Param> dispatchEvents = new List<Dispatcher.Param>();
            
            int worldId = PlanetSystem.CurrentInstance.GetCurrentPlanetIndex();
            int highScore = PlanetSystem.CurrentInstance.GetPlanetScore(worldId);
            // XP is the score scaled by xpModifier and truncated.
            int xpAwarded = (int)(score * gameSettings.xpSystemSettings.xpModifier);
            int coins = (int)(score * planetScoreMultiplier * gameSettings.gameplaySettings.coinMultiplier);

            // Stored for the one_last_chance event in case the player takes the extra chance.
            m_prevCoins = coins;

            long timePlayed = Date.GetEpochTimeMills() - MonoSingleton<Gameplay>.Instance.startTimeStamp;
            int abilityUsed = PowerupBar.useCount;
            
            dispatchEvents.Add(new Dispatcher.Param("score", score));
            dispatchEvents.Add(new Dispatcher.Param("xp_awarded", xpAwarded));
            dispatchEvents.Add(new Dispatcher.Param("coin_amount", coins));
            dispatchEvents.Add(new Dispatcher.Param("vehicle_id", shipId));
            dispatchEvents.Add(new Dispatcher.Param("highest_combo", bestMultiplier));
            dispatchEvents.Add(new Dispatcher.Param("time", timePlayed));
            dispatchEvents.Add(new Dispatcher.Param("world_id", worldId.ToString()));
            dispatchEvents.Add(new Dispatcher.Param("ability_used", abilityUsed));
            dispatchEvents.Add(new Dispatcher.Param("high_score", highScore));
            Dispatcher.SendEvent("rocketdodge_game_over_stats", dispatchEvents.ToArray());
        }
    }
}

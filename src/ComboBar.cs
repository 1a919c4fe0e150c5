/*
 * Runs the combo multiplier, shown as 'xN' with a shrinking timer bar. Each rocket explosion
 * outside game over scores the current multiplier and is counted for the frame. LateUpdate then
 * raises the multiplier by that count, plays a shake animation where it applies, reports the combo
 * to the quest system and restarts ComboMeter. If that countdown runs out before another explosion
 * stops it, the multiplier drops back to 1. Game over pauses counting until the one-more-chance
 * animation finishes.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;
using ApolloServerObjects;

public class ComboBar : BaseBehaviour
{
    private const string ANIM_COMBOSHAKE = "ComboShake";
    private const string ANIM_DEFAULT = "Default";
    private const string ANIM_COMBOSHAKE10 = "ComboShake10";

    [SerializeField]
    private GameObject m_timer;
    [SerializeField]
    private Text m_comboMeter;
    /// <summary>
    /// Countdown seconds per multiplier, looked up at index multiplier - 1. The settings array
    /// replaces this table when one is configured.
    /// </summary>
    private float[] m_multiplierTimes = new float[]
    {
        6.0f ,
        5.8f,
        5.3f,
        5.0f,
        4.8f,
        4.3f,
        4.0f,
        4.0f,
        3.8f,
        3.8f,
        3.3f,
        3.3f,
        3.0f
    };

    private int m_multiplier = 1;
    private int m_thisFrameMultiplier = 0;
    private bool m_gameOver;

    private UI.UIAnimator m_uiAnimator;

    protected override void Awake()
    {
        base.Awake();
        GameEvents.GameOver += HandleGameOver;
        GameEvents.RocketExploded += HandleRocketExploded;
        GameEvents.OneMoreChanceAnimationFinished += OneMoreChanceAnimationFinished;
        var gameSettings = ApolloGameSettingsManager.Instance.GetGameSettings();
        if (gameSettings.gameplaySettings.comboBarTimes != null)
        {
            m_multiplierTimes = gameSettings.gameplaySettings.comboBarTimes;
        }

        m_timer.transform.localScale = new Vector3(0, 1, 1);
        m_uiAnimator = GetComponent<UI.UIAnimator>();
    }

    protected override void Start()
    {
        base.Start();
        UpdatedComboMeter();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameEvents.GameOver -= HandleGameOver;
        GameEvents.RocketExploded -= HandleRocketExploded;
        GameEvents.OneMoreChanceAnimationFinished -= OneMoreChanceAnimationFinished;
    }
    private void HandleGameOver()
    {
        m_gameOver = true;
    }

    private void OneMoreChanceAnimationFinished()
    {
        m_gameOver = false;
    }

    private void HandleRocketExploded()
    {
        if (!m_gameOver)
        {
            // Stopping the running countdown keeps it from resetting the multiplier, and
            // LateUpdate starts a fresh one.
            StopAllCoroutines();

            m_thisFrameMultiplier++;

            // Scores with the multiplier from before this frame's explosions. Example: at x4, two
            // explosions in one frame each add 4, then LateUpdate makes it x6.
            Scoring.AddScore(m_multiplier);
        }
    }

    private void LateUpdate()
    {
        m_multiplier += m_thisFrameMultiplier;

        if(m_thisFrameMultiplier != 0)
        {
            // x5 to x9 plays ComboShake, and x10 and above plays ComboShake10.
            if(m_multiplier >= 5)
            {
                if(m_multiplier >= 10)
                {
                    m_uiAnimator.PlayAnimation(ANIM_COMBOSHAKE10);
                }
                else
                {
                    m_uiAnimator.PlayAnimation(ANIM_COMBOSHAKE);
                }

                
            }
            Quests.QuestSystem.Instance.SendQuestObjectiveEvent("ComboTimesBy", new Quests.TargetValueMetadata(m_multiplier));
            UpdatedComboMeter();
            StartCoroutine(ComboMeter());
        }

        m_thisFrameMultiplier = 0;
    }

    private IEnumerator ComboMeter()
    {
        m_timer.transform.localScale = new Vector3(1, 1, 1);

        int multiplierTimesIndex = m_multiplier - 1;
        // Multipliers past the end of the table reuse its last entry, so with the default table
        // x13 and above all get 3.0 s.
        if (multiplierTimesIndex  >= m_multiplierTimes.Length)
        {
            multiplierTimesIndex = m_multiplierTimes.Length - 1;
        }
        float time = m_multiplierTimes[multiplierTimesIndex];
        float gameTimer = time;
        
        while(gameTimer > 0)
        {
            // The bar width falls linearly from 1 to 0 over the chosen time.
            m_timer.transform.localScale = new Vector3(gameTimer / time, 1, 1);
            gameTimer -= Time.deltaTime;
            yield return null;
        }
        
        m_timer.transform.localScale = new Vector3(0, 1, 1);
        m_multiplier = 1;
        m_uiAnimator.PlayAnimation(ANIM_DEFAULT);
        UpdatedComboMeter();
    }

    private void UpdatedComboMeter()
    {
        m_comboMeter.text = "x" + m_multiplier.ToString();
    }
}

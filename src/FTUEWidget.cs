/*
 * Runs the first-play tutorial overlay: it shows arrows and counts taps. Once the player has
 * tapped enough times on both sides, or has seen the tutorial enough times before, it swaps the
 * arrows for a message. From that point it stops listening and bumps the saved play count. Two
 * seconds later it plays the message outro and raises the FTUE finished event, which GameScreen
 * uses to show the powerup bar.
 */
using System.Collections;
using Core.Analytics;
using Core.Utils;
using UnityEngine;
using ApolloServerObjects;
using Core.Localisation;

public class FTUEWidget : BaseBehaviour
{
    private const string ANIM_INTRO = "Intro";
    private const string ANIM_OUTRO = "Outro";
    private const float SECOND_FTUI_TIME = 2.0f;

    [SerializeField]
    private UI.UIAnimator m_uiAnimator;
    [SerializeField]
    private GameObject m_arrows;
    [SerializeField]
    private GameObject m_ftueMessage;

    private const string ANIM_FTUETHUMBS = "FTUEThumbs";
    private const string ANIM_FTUETHUMBS2 = "FTUEThumbs2";
    private const string ANIM_FTUETHUMBSLOOP = "FTUEThumbsLoop";
    private const string ANIM_FTUETHUMBS2LOOP = "FTUEThumbs2Loop";
    private const string ANIM_FTUETHUMBS2OUT = "FTUEThumbs2Out";
    private const int DEFAULT_TAP_VALUE = 3;

    private int m_taps;
    private bool m_pushedLeft;
    private bool m_pushedRight;
    private bool m_active;

    private UI.UIAnimator m_messageAnimator;

    protected override void Awake()
    {
        InputEvents.Input += HandleInputReceived;

        m_arrows.SetActive(true);
        m_ftueMessage.SetActive(false);
        m_messageAnimator = m_ftueMessage.GetComponent<UI.UIAnimator>();

        m_uiAnimator = GetComponent<UI.UIAnimator>();
        m_uiAnimator.PlayAnimation(ANIM_FTUETHUMBS);
        m_active = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        InputEvents.Input -= HandleInputReceived;
    }

    private void HandleInputReceived(InputEvents.PressType press, InputEvents.InputType type)
    {
        // Only releases count, so a press and its release make one tap.
        if(press == InputEvents.PressType.UP)
        {
            int tutorialPlayTimes = SaveDataManager.GetInt("tutorial_played_count", 0);
            var gameSettings = ApolloGameSettingsManager.Instance.GetGameSettings();
            m_taps++;
            m_pushedLeft |= type == InputEvents.InputType.LEFT;
            m_pushedRight |= type == InputEvents.InputType.RIGHT;

            // Falls back to 3 taps when no FTUE settings exist, and the repeat-play shortcut below
            // then cannot apply.
            float screenTappedRequirement = gameSettings.ftueSettings != null ? gameSettings.ftueSettings.screenTappedRequirement : DEFAULT_TAP_VALUE;

            // Example with 3 required: releases Left, Left, Right finish on the third, while Left,
            // Left, Left, Right finish on the fourth.
            if ((m_taps >= screenTappedRequirement && m_pushedLeft && m_pushedRight)
                || (gameSettings.ftueSettings != null && tutorialPlayTimes >= gameSettings.ftueSettings.fullFTUECount))
            {
                m_arrows.SetActive(false);
                m_ftueMessage.SetActive(true);

                StartCoroutine(DestroyFTUIAfterSeconds());
                // Unsubscribing here keeps later taps from starting the coroutine or bumping the
                // play count again.
                InputEvents.Input -= HandleInputReceived;

                m_uiAnimator.PlayAnimation(ANIM_FTUETHUMBS2OUT);
                m_active = false;

                // tutorial_complete is dispatched only for the first completion.
                if(tutorialPlayTimes == 0)
                {
                    Dispatcher.SendEvent("tutorial_complete");
                }

                SaveDataManager.SetInt("tutorial_played_count", tutorialPlayTimes + 1);
            }
        }
    }

    private IEnumerator DestroyFTUIAfterSeconds()
    {
        yield return new WaitForSeconds(SECOND_FTUI_TIME);
        m_messageAnimator.PlayAnimation(ANIM_OUTRO, ()=>m_ftueMessage.SetActive(false));
        // The event is sent as the outro starts, not when the message is hidden.
        GameEvents.SendFTUEFinishedEvent();
    }

    public bool IsActive()
    {
        return m_active;
    }
}

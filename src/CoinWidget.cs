/*
 * Keeps a coin balance label in step with currency updates and animates each change. Start seeds
 * the label through Configure, whose first call is the only one that takes effect, and updates
 * that arrive before then are ignored. Later changes go to SetValue, which either sets the value
 * at once or shows the signed difference and starts TotupCoroutine. The coroutine then moves
 * m_value toward the target step by step, so m_value and m_deltaCoins are state shared between the
 * two.
 */
using System.Collections;
using Core.Localisation;
using Core.Utils;
using Kanga.Market;
using UnityEngine;
using UnityEngine.UI;
using ApolloServerObjects;
using Core.Audio;

public class CoinWidget : BaseBehaviour
{
    private const float TOTUP_TIME = 3.0f;
    private const float TOTUP_INC_TIME = 0.05f;
    private const string ANIM_INTRO = "Intro";
    private const string ANIM_OUTRO = "Outro";

    [SerializeField]
    private Text m_valueText;
    [SerializeField]
    private Text m_deltaCoinsText;
    [SerializeField]
    private Animator m_animator;
    [SerializeField]
    private GameObject m_coinParticles;
    [SerializeField]
    private float m_totupDelay;
    [SerializeField]
    private bool m_shouldAnimateDeltaCoins;
    [SerializeField]
    private GameObject m_deltaCoinIcon;

    private int m_value;
    private int m_deltaCoins;
    private bool m_isInitialized;

    protected override void Awake()
    {
        base.Awake();
        Core.Events.CurrencyEvents.CurrencyUpdated += CurrencyUpdated;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Core.Events.CurrencyEvents.CurrencyUpdated -= CurrencyUpdated;
    }

    private void CurrencyUpdated (int newValue)
    {
        if(m_isInitialized && m_value != newValue)
        {
            // A change from a zero balance is applied without animation.
            SetValue(newValue, m_value != 0);
        }
    }

    protected override void Start()
    {
        base.Start();
        int latestValue = MonoSingleton<BankManager>.Instance.GetCurrencyBalance("coin");
        Configure(latestValue);
    }

    public void Configure(int coins)
    {
        if (!m_isInitialized)
        {
            m_isInitialized = true;
            m_value = coins;
            m_valueText.text = m_value.ToString();
        }
    }

    private void SetValue(int newValue, bool animate = true)
    {
        if(animate && m_animator != null && m_animator.isActiveAndEnabled && newValue != m_value)
        {
            MonoSingleton<AudioManager>.Instance.Play(AudioClips.COINS_ADDED);

            // A count-up still running stops here; the new one counts on from the label's value.
            StopAllCoroutines();
            // m_value stays at the old amount here, and TotupCoroutine adds the difference to it.
            // Example: going from 100 to 160 gives m_deltaCoins 60.
            m_deltaCoins = newValue - m_value;
            DisplayDeltaCoins();
            if(m_shouldAnimateDeltaCoins)
            {
                m_animator.Play(ANIM_INTRO);
            }
            StartCoroutine(TotupCoroutine());
        }
        else
        {
            m_value = newValue;
        }
        
        m_valueText.text = m_value.ToString();
    }

    private void DisplayDeltaCoins()
    {
        string plusFormat = string.Empty;
        // Negative differences get their '-' from ToString, and zero shows as '0'.
        if(m_deltaCoins > 0)
        {
            plusFormat = "+";
        }
        m_deltaCoinsText.text = plusFormat + m_deltaCoins.ToString();
    }

    private IEnumerator TotupCoroutine()
    {
        if(m_deltaCoinIcon != null)
        {
            m_deltaCoinIcon.SetActive(true);
        }
        m_deltaCoinsText.enabled = true;
        // Turning the particles off and then on restarts them, even if a previous count-up left
        // them active.
        m_coinParticles.SetActive(false);
        m_coinParticles.SetActive(true);
        float timer = 0.0f;
        while(timer < m_totupDelay)
        {
            timer += Time.deltaTime;
            yield return null;
        }

        float floatDeltaCoins = m_deltaCoins;
        // The step size is delta / 60 (0.05 / 3.0), which gives about 60 steps of 0.05 s each.
        float floatCoinInc = TOTUP_INC_TIME / TOTUP_TIME * floatDeltaCoins;
        while(m_deltaCoins != 0)
        {
            floatDeltaCoins -= floatCoinInc;

            // Each step moves whatever whole amount the truncated float dropped. Example with
            // delta 7: the float falls to 6.883, (int) gives 6, so 1 coin moves and m_deltaCoins
            // becomes 6; the following steps move 0 until the float drops below 6. Truncation
            // toward zero makes negative deltas step down the same way.
            int intCoinInc = m_deltaCoins - (int)floatDeltaCoins;
            m_deltaCoins -= intCoinInc;
            
            m_value += intCoinInc;

            m_valueText.text = m_value.ToString();
            if(m_shouldAnimateDeltaCoins)
            {
                DisplayDeltaCoins();
            }
            
            yield return new WaitForSeconds(TOTUP_INC_TIME);
        }

        if(m_shouldAnimateDeltaCoins)
        {
            m_animator.Play(ANIM_OUTRO);
        }
        else
        {
            m_deltaCoinsText.enabled = false;
        }

        if(m_deltaCoinIcon != null)
        {
            m_deltaCoinIcon.SetActive(false);
        }
    }
}

using Core.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The game screen's powerup button, shown when the tutorial ends. It charges by the equipped
/// ship's stats: from currentStartCharge at currentChargeSpeed a second, from empty after each use,
/// and never full in less than minPowerUpChargeTime. Pressed when full, it fires the equipped
/// ship's powerup.
/// </summary>
public class PowerupBar : BaseBehaviour, IPointerDownHandler
{
    private const int FLARE_COUNT = 3;
    private const float SHIELD_TIME = 5f;

    /// <summary>
    /// The uses of the run.
    /// </summary>
    public static int useCount;

    [SerializeField]
    private ShipCollection m_shipCollection;

    [SerializeField]
    private PowerBar m_powerBar;

    private float m_startCharge;
    private float m_chargeSpeed;
    private float m_minChargeTime;
    private float m_chargeTime;
    private bool m_running;

    static PowerupBar()
    {
        RocketUIEvents.GameStartPressed += () => useCount = 0;
    }

    protected override void Awake()
    {
        base.Awake();
        GameEvents.GameOver += GameOver;
        GameEvents.OneMoreChanceAnimationFinished += OneMoreChanceAnimationFinished;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameEvents.GameOver -= GameOver;
        GameEvents.OneMoreChanceAnimationFinished -= OneMoreChanceAnimationFinished;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        ShipData ship = m_shipCollection.GetEquippedShip();
        m_startCharge = ship.currentStartCharge;
        m_chargeSpeed = ship.currentChargeSpeed;
        m_minChargeTime = ApolloGameSettingsManager.Instance.GetGameSettings().gameplaySettings.minPowerUpChargeTime;
        m_chargeTime = 0;
        m_running = true;
    }

    private void GameOver()
    {
        m_running = false;
    }

    private void OneMoreChanceAnimationFinished()
    {
        m_running = true;
    }

    /// <summary>
    /// 0 to 1. Held down by the time charged over minPowerUpChargeTime, so it cannot fill faster.
    /// </summary>
    internal static float GetCharge(float startCharge, float chargeSpeed, float minChargeTime, float chargeTime)
    {
        float charge = Mathf.Min(startCharge + chargeSpeed * chargeTime, 1f);
        return Mathf.Min(charge, chargeTime / minChargeTime);
    }

    private float GetCharge()
    {
        return GetCharge(m_startCharge, m_chargeSpeed, m_minChargeTime, m_chargeTime);
    }

    protected override void Update()
    {
        if (m_running)
        {
            m_chargeTime += Time.deltaTime;
        }
        m_powerBar.Configure(GetCharge());
    }

    /// <summary>
    /// Does nothing before the bar is full or while the run is over.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!m_running || GetCharge() < 1f)
        {
            return;
        }

        PowerupData powerup = m_shipCollection.GetEquippedPowerup();
        if (powerup == m_shipCollection.flarePowerup)
        {
            Gameplay.Instance.SpawnFlares(FLARE_COUNT);
        }
        else if (powerup == m_shipCollection.nukePowerup)
        {
            Gameplay.Instance.TriggerNuke();
        }
        else
        {
            Gameplay.Instance.user.ActivateShield(SHIELD_TIME);
        }

        useCount++;
        m_startCharge = 0;
        m_chargeTime = 0;
    }
}

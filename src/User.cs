using Core.Audio;
using Core.Utils;
using UnityEngine;

/// <summary>
/// The player's ship. It flies round the planet and turns while a left or right touch is held. A
/// missile that reaches it ends the run, unless the shield is up: then the missile dies. It stops
/// at the game over and flies again when one more chance is accepted or a new run starts.
/// </summary>
public class User : Rocket
{
    [SerializeField]
    private ShipCollection m_shipCollection;

    [SerializeField]
    private GameObject m_shield;

    private bool m_turnLeft;
    private bool m_turnRight;
    private float m_shieldTimeLeft;

    /// <summary>
    /// The equipped ship.
    /// </summary>
    public ShipData shipData
    {
        get { return m_shipCollection.GetEquippedShip(); }
    }

    protected override void Awake()
    {
        base.Awake();
        m_shield.SetActive(false);
        InputEvents.Input += HandleInput;
        RocketUIEvents.GameStartPressed += Fly;
        GameEvents.LastMoreChanceAccepted += Fly;
        GameEvents.NavigateToPlanet += NavigateToPlanet;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        InputEvents.Input -= HandleInput;
        RocketUIEvents.GameStartPressed -= Fly;
        GameEvents.LastMoreChanceAccepted -= Fly;
        GameEvents.NavigateToPlanet -= NavigateToPlanet;
    }

    private void Fly()
    {
        var settings = ApolloGameSettingsManager.Instance.GetGameSettings();
        m_speed = settings.gameplaySettings.playerMoveSpeed;
        m_turn = settings.gameplaySettings.playerTurnSpeed;
        m_turnLeft = false;
        m_turnRight = false;
        m_shieldTimeLeft = 0;
        m_shield.SetActive(false);
        m_rotateAroundPlanet = true;
    }

    private void NavigateToPlanet(Planet planet)
    {
        m_planet = planet;
    }

    private void HandleInput(InputEvents.PressType press, InputEvents.InputType type)
    {
        bool held = press == InputEvents.PressType.DOWN;
        if (type == InputEvents.InputType.LEFT)
        {
            m_turnLeft = held;
        }
        else
        {
            m_turnRight = held;
        }
    }

    public void ActivateShield(float seconds)
    {
        m_shieldTimeLeft = seconds;
        m_shield.SetActive(true);
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.SHIELD_ACTIVATED, AudioChannels.CHANNEL_SFX);
    }

    protected override void Update()
    {
        if (m_shieldTimeLeft > 0)
        {
            m_shieldTimeLeft -= Time.deltaTime;
            m_shield.SetActive(m_shieldTimeLeft > 0);
        }

        if (m_rotateAroundPlanet)
        {
            // Turns about the planet's normal at m_turn radians a second: a positive angle turns
            // right.
            float turn = (m_turnRight ? 1f : 0f) - (m_turnLeft ? 1f : 0f);
            Vector3 up = transform.position - m_planet.transform.position;
            m_velocity = Quaternion.AngleAxis(turn * m_turn * Mathf.Rad2Deg * Time.deltaTime, up) * m_velocity;
        }

        base.Update();
    }

    /// <summary>
    /// Only a missile counts, and only while flying, so a run ends once per life.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        Enemy enemy = other.GetComponent<Enemy>();
        if (enemy == null || !m_rotateAroundPlanet)
        {
            return;
        }

        if (m_shieldTimeLeft > 0)
        {
            enemy.Die();
        }
        else
        {
            m_rotateAroundPlanet = false;
            GameEvents.SendGameOverEvent();
        }
    }
}

using UnityEngine;

/// <summary>
/// A missile. It chases its target round the planet, turning its velocity toward it: the user, or
/// a flare until the flare is gone. It dies when it meets another missile or a flare. Close to the
/// user and aimed at it, it asks Gameplay for slow motion.
/// </summary>
public class Enemy : Rocket
{
    public static int MissileDestroyedCount;

    private User m_user;
    private GameObject m_target;
    private bool m_dead;

    public void Configure(User user, Planet planet, float speed, float turnSpeed)
    {
        m_user = user;
        m_target = user.gameObject;
        m_planet = planet;
        m_speed = speed;
        m_turn = turnSpeed;
    }

    public void SetTarget(GameObject target)
    {
        m_target = target;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Gameplay destroys the missiles left at a game over without Die.
        Gameplay.Instance.RemoveRocket(this);
    }

    protected override void Update()
    {
        if (m_target == null)
        {
            m_target = m_user.gameObject;
        }

        // Turns at m_turn radians a second. Rocket.Update keeps the velocity on the surface, so
        // the straight line to the target becomes the way round the planet.
        Vector3 toTarget = m_target.transform.position - transform.position;
        m_velocity = Vector3.RotateTowards(m_velocity, toTarget, m_turn * Time.deltaTime, 0f);
        base.Update();

        CheckSlowMotion();
    }

    /// <summary>
    /// Aimed at the user and within the distance: the closer, the slower. Head on (the user flying
    /// toward the missile) the two close in fast, so the distance is larger than in a chase (the
    /// missile behind the user).
    /// </summary>
    private void CheckSlowMotion()
    {
        var settings = ApolloGameSettingsManager.Instance.GetGameSettings().gameplaySettings;
        Vector3 toUser = m_user.transform.position - transform.position;
        if (Vector3.Angle(m_velocity, toUser) > settings.checkSlowMoRequiredAimDegrees)
        {
            return;
        }

        bool headOn = Vector3.Angle(m_user.transform.forward, -toUser) < 90f;
        float checkDistance = headOn ? settings.checkSlowMoDistancePlayerIsInFront : settings.checkSlowMoDistancePlayerIsBehind;
        float distance = toUser.magnitude;
        if (distance < checkDistance)
        {
            Gameplay.Instance.RequestTimeScale(distance / checkDistance * settings.slowDownMultiplier);
        }
    }

    /// <summary>
    /// Another missile or a flare. Both missiles of a meeting get this and die.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Enemy>() != null || other.GetComponent<Flare>() != null)
        {
            Die();
        }
    }

    public void Die()
    {
        if (m_dead)
        {
            return;
        }
        m_dead = true;

        GameEvents.SendExplosionRequestEvent(transform.position, transform.rotation);
        GameEvents.SendRocketExplodedEvent();
        MissileDestroyedCount++;
        Gameplay.Instance.RemoveRocket(this);
        Destroy(gameObject);
    }
}

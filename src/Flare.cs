/*
 * Decoy that circles the planet like its Rocket base, slows to a stop, plays its "Dying" clip near
 * the end of a three-second life, then destroys itself; any trigger contact destroys it at once.
 */
using UnityEngine;

public class Flare : Rocket
{
    private const float FLARE_DECELERATION = 2f;
    private const float FLARE_LIFESPAN = 3f;
    private const string ANIM_DYING = "Dying";
    private float m_lifeTimeLeft;
    private Animator m_animator;
    private float m_lengthOfDyingAnimation;
    private bool m_dying;

    public void Configure(Planet planet, float speed)
    {
        m_planet = planet;
        m_speed = speed;
        m_lifeTimeLeft = FLARE_LIFESPAN;
        m_animator = GetComponent<Animator>();

        // If several clips share the name, the last one's length wins; "Dying" starts when
        // remaining life falls to this length, so the clip ends as the flare is destroyed.
        foreach (AnimationClip anim in m_animator.runtimeAnimatorController.animationClips)
        {
            if (anim.name == ANIM_DYING)
            {
                m_lengthOfDyingAnimation = anim.length;
            }
        }
    }

    protected override void Update()
    {
        m_lifeTimeLeft -= Time.deltaTime;

        // The flag makes the clip start once instead of restarting every frame.
        if (m_lifeTimeLeft <= m_lengthOfDyingAnimation && !m_dying)
        {
            m_animator.Play(ANIM_DYING);
            m_dying = true;
        }

        if(m_lifeTimeLeft <= 0)
        {
            Destroy(gameObject);
        }
        else
        {
            // Example: starting from FLARE_SPEED 2, the flare stops after one second and then
            // stays in place until it expires.
            m_speed -= FLARE_DECELERATION * Time.deltaTime;
            if (m_speed < 0)
            {
                m_speed = 0;
            }

            base.Update();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    private void OnTriggerEnter(Collider other)
    {
        Destroy(gameObject);
    }
}

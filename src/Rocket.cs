/*
 * Base for objects that circle the current planet at a fixed radius of 1.2, each frame turning
 * their heading along the surface and keeping their up axis away from the planet.
 */
using UnityEngine;

public class Rocket : Core.Utils.BaseBehaviour {

    protected const float DISTANCE = 1.2f;
    protected Planet m_planet;
    protected Vector3 m_velocity;

    [SerializeField]
    protected float m_speed = 2f;

    [SerializeField]
    protected float m_turn = 5;

    protected bool m_rotateAroundPlanet = true;

    protected override void Awake()
    {
        base.Awake();
        m_velocity = transform.forward;
    }

    public void ReCalcStartVelocity()
    {
        m_velocity = transform.forward;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void Start()
    {
        m_planet = PlanetSystem.CurrentInstance.GetCurrentPlanet();
        base.Start();
    }

    protected override void Update()
    {
        base.Update();

        if (m_planet != null && m_rotateAroundPlanet)
        {
            Vector3 directionVector = m_planet.transform.position - transform.position;
            // The double cross product removes the radial part of the velocity, leaving a
            // direction tangent to the sphere.
            Vector3 tempVector = Vector3.Cross(m_velocity, directionVector);
         
            m_velocity = Vector3.Cross(directionVector, tempVector);
            m_velocity.Normalize();
            // Snaps back to the radius, then steps along the tangent: speed 2 at 0.02 s per frame
            // moves 0.04 units.
            transform.position = m_planet.transform.position 
                                    - (directionVector.normalized * DISTANCE) 
                                    + (m_velocity * m_speed * Time.deltaTime);

            // -directionVector points away from the planet, so the object's up stays outward.
            transform.rotation = Quaternion.LookRotation(m_velocity, -directionVector);
        }
    }
}

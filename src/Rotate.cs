/*
 * Turns the object by a fixed Euler amount every physics step.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    public Vector3 m_rotateValue;

    void FixedUpdate ()
    {
        transform.Rotate(m_rotateValue);
    }
}

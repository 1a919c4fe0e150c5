/*
 * Pushes the object 300 units back along local z once, then turns it 1 degree each physics step.
 */
using UnityEngine;

public class RocketDisplayRotation : MonoBehaviour
{
    private const float INITIAL_Z = -300f;
    private const float ROTATION = 1f;

    private void Start()
    {
        transform.localPosition += new Vector3(0, 0, INITIAL_Z);
    }

    private void FixedUpdate()
    {
        transform.Rotate(0, ROTATION, 0);
    }
}

/*
 * Keeps a halo behind its planet as seen by the main camera, half a unit past the planet centre on
 * the camera-to-planet line, and does nothing until Initializate supplies the planet.
 */
using UnityEngine;

public class MapHalo : MonoBehaviour
{
    private GameObject m_planet;

    private const float DISTANCE_TO_PLANET = .5f;

    public void Initializate(GameObject planet)
    {
        m_planet = planet;
    }

    private void Update()
    {
        if (m_planet != null)
        {
            Vector3 camPosition = Camera.main.transform.position;
            Vector3 planetPosition = m_planet.transform.position;

            Vector3 direction = (planetPosition - camPosition).normalized;
            transform.position = planetPosition + (direction * DISTANCE_TO_PLANET);
        }
    }
}

using System.Collections;
using Core.Utils;
using UnityEngine;

/// <summary>
/// Flies the main camera between a planet and the map: back to the map plane when the map opens,
/// in to a planet when travel starts. Each flight ends with its Finished event.
/// </summary>
public class MapCamera : BaseBehaviour
{
    [SerializeField]
    private float m_planetDistance = 10f;
    /// <summary>
    /// MapScreen measures its drag ratio 21 units in front of the camera, on the map plane.
    /// </summary>
    [SerializeField]
    private float m_mapDistance = 21f;
    [SerializeField]
    private float m_flightTime = 1f;

    protected override void Awake()
    {
        base.Awake();
        GameEvents.NavigateToMap += NavigateToMap;
        GameEvents.NavigateToPlanet += NavigateToPlanet;
        GameEvents.MapDragged += MapDragged;
    }

    protected override void Start()
    {
        base.Start();
        // Boots looking at the saved planet. PlanetSystem places it on its slot, built in Awake.
        transform.position = ViewOf(PlanetSystem.CurrentInstance.GetPlanetPosition(SaveDataManager.GetInt("currentPlanet")), m_planetDistance);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameEvents.NavigateToMap -= NavigateToMap;
        GameEvents.NavigateToPlanet -= NavigateToPlanet;
        GameEvents.MapDragged -= MapDragged;
    }

    private void NavigateToMap(Planet fromPlanet)
    {
        Fly(ViewOf(fromPlanet.transform.position, m_mapDistance), GameEvents.SendNavigateToMapFinishedEvent);
    }

    private void NavigateToPlanet(Planet planet)
    {
        Fly(ViewOf(planet.transform.position, m_planetDistance), GameEvents.SendNavigateToPlanetFinishedEvent);
    }

    /// <summary>
    /// The markers move with the finger on the canvas; the camera moves the other way so the
    /// planets follow them.
    /// </summary>
    private void MapDragged(float worldOffset, float canvasOffset)
    {
        transform.position -= transform.up * worldOffset;
    }

    private Vector3 ViewOf(Vector3 position, float distance)
    {
        return position - transform.forward * distance;
    }

    private void Fly(Vector3 target, System.Action finished)
    {
        StopAllCoroutines();
        StartCoroutine(FlyCoroutine(target, finished));
    }

    private IEnumerator FlyCoroutine(Vector3 target, System.Action finished)
    {
        Vector3 start = transform.position;
        for (float timer = 0f; timer < m_flightTime; timer += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(start, target, timer / m_flightTime);
            yield return null;
        }
        transform.position = target;
        finished();
    }
}

using System.Collections;
using Core.Utils;
using UnityEngine;

/// <summary>
/// Flies the main camera between a planet and the map: back to the map plane when the map opens,
/// in to a planet when travel starts. Each flight ends with its Finished event.
/// </summary>
public class MapCamera : BaseBehaviour
{
    private const float PLANET_DISTANCE = 10f;
    /// <summary>
    /// MapScreen measures its drag ratio 21 units in front of the camera, on the map plane.
    /// </summary>
    private const float MAP_DISTANCE = 21f;
    private const float FLIGHT_TIME = 1f;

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
        transform.position = ViewOf(PlanetSystem.CurrentInstance.GetPlanetPosition(SaveDataManager.GetInt("currentPlanet")), PLANET_DISTANCE);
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
        StartCoroutine(Fly(ViewOf(fromPlanet.transform.position, MAP_DISTANCE), GameEvents.SendNavigateToMapFinishedEvent));
    }

    private void NavigateToPlanet(Planet planet)
    {
        StartCoroutine(Fly(ViewOf(planet.transform.position, PLANET_DISTANCE), GameEvents.SendNavigateToPlanetFinishedEvent));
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

    private IEnumerator Fly(Vector3 target, System.Action finished)
    {
        Vector3 start = transform.position;
        for (float timer = 0f; timer < FLIGHT_TIME; timer += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(start, target, timer / FLIGHT_TIME);
            yield return null;
        }
        transform.position = target;
        finished();
    }
}

/*
 * Static events let the ship, missiles, screens, scoring and camera signal each other without
 * holding references. Each Send method raises its event with the given arguments, or does nothing
 * when no handler is attached. Handlers run at once on the sender's call, in subscription order.
 * Because the events are static they outlive scenes, so components unsubscribe in OnDestroy.
 */
using System;
using UnityEngine;

/// <summary>
/// Events of a run (game over, explosions, score, tutorial, one more chance) and of the map and
/// the ship select screen.
/// </summary>
public static class GameEvents
{
    public static event Action GameOver;
    public static event Action RocketExploded;
    public static event Action ScoreUpdated;
    public static event Action FTUEFinished;
    public static event Action LastMoreChanceAccepted;
    public static event Action OneMoreChanceAnimationFinished;
    public static event Action<Vector3, Quaternion> ExplosionRequest;
    public static event Action<Planet> NavigateToMap;
    public static event Action NavigateToMapFinished;
    public static event Action<Planet> NavigateToPlanet;
    public static event Action NavigateToPlanetFinished;
    public static event Action CameraRehooked;
    /// <summary>
    /// World offset, canvas offset.
    /// </summary>
    public static event Action<float, float> MapDragged;
    public static event Action NavigateToShipSelect;
    public static event Action UpgradedShip;

    public static void SendGameOverEvent()
    {
        if (GameOver != null) GameOver();
    }

    /// <summary>
    /// Enemy.Die raises this right after ExplosionRequest, so explosion handlers see the position
    /// first.
    /// </summary>
    public static void SendRocketExplodedEvent()
    {
        if (RocketExploded != null) RocketExploded();
    }

    public static void SendScoreUpdatedEvent()
    {
        if (ScoreUpdated != null) ScoreUpdated();
    }

    public static void SendFTUEFinishedEvent()
    {
        if (FTUEFinished != null) FTUEFinished();
    }

    /// <summary>
    /// User starts flying again on this, while PowerupBar waits for the later
    /// OneMoreChanceAnimationFinished to resume charging.
    /// </summary>
    public static void SendLastMoreChanceAccepted()
    {
        if (LastMoreChanceAccepted != null) LastMoreChanceAccepted();
    }

    /// <summary>
    /// Sent when the ready-go after an accepted one more chance ends.
    /// </summary>
    public static void SendLastMoreChanceAnimationFinished()
    {
        if (OneMoreChanceAnimationFinished != null) OneMoreChanceAnimationFinished();
    }

    public static void SendExplosionRequestEvent(Vector3 position, Quaternion rotation)
    {
        if (ExplosionRequest != null) ExplosionRequest(position, rotation);
    }

    /// <summary>
    /// MapCamera flies back from this planet to the map plane and raises NavigateToMapFinished when
    /// its one-second flight ends.
    /// </summary>
    public static void SendNavigateToMapEvent(Planet fromPlanet)
    {
        if (NavigateToMap != null) NavigateToMap(fromPlanet);
    }

    public static void SendNavigateToMapFinishedEvent()
    {
        if (NavigateToMapFinished != null) NavigateToMapFinished();
    }

    /// <summary>
    /// User takes the new planet at once, and MapCamera raises NavigateToPlanetFinished after its
    /// one-second flight.
    /// </summary>
    public static void SendNavigateToPlanetEvent(Planet planet)
    {
        if (NavigateToPlanet != null) NavigateToPlanet(planet);
    }

    public static void SendNavigateToPlanetFinishedEvent()
    {
        if (NavigateToPlanetFinished != null) NavigateToPlanetFinished();
    }

    /// <summary>
    /// MapCamera uses only worldOffset, moving against its up axis.
    /// </summary>
    public static void SendMapDraggedEvent(float worldOffset, float canvasOffset)
    {
        if (MapDragged != null) MapDragged(worldOffset, canvasOffset);
    }

    public static void SendNavigateToShipSelectEvent()
    {
        if (NavigateToShipSelect != null) NavigateToShipSelect();
    }

    public static void SendUpgradedShip()
    {
        if (UpgradedShip != null) UpgradedShip();
    }
}

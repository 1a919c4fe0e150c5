/*
 * Asset listing planets in order, each pairing a display name with a Planet model. Index getters
 * read that array and throw for indices outside it. Score multipliers come from the server game
 * settings instead.
 */
using UnityEngine;
using ApolloServerObjects;
using Core.Utils;

[CreateAssetMenu(fileName = "PlanetSystemData", menuName = "Apollo/PlanteSystemData", order = 1)]
public class PlanetSystemData : ScriptableObject
{
    [System.Serializable]
    public struct PlanetData
    {
        public string name;
        public Planet planetModel;
    }

    public PlanetData[] planets;

    public int GetPlanetCount()
    {
        return planets.Length;
    }

    public PlanetData GetPlanetData(int index)
    {
        return planets[index];
    }

    public Planet GetPlanetModel(int index)
    {
        return planets[index].planetModel;
    }

    public string GetPlanetName(int index)
    {
        return planets[index].name;
    }

    public float GetPlanetMultiplier(int index)
    {
        ApolloGameSettings settings = ApolloGameSettingsManager.Instance.GetGameSettings();
        // Indices past the settings array score with 1f; with three multipliers, index 5 stays
        // unscaled.
        if(index < settings.planetScoreMultiplier.Length)
        {
            return settings.planetScoreMultiplier[index];
        }
        return 1f;
    }
}

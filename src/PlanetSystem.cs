/*
 * Manages the planet the player is on and the map of all planets. Awake builds containers in a
 * zigzag, Start loads the saved planet, and map planets and halos are created when the map opens
 * and destroyed when travel finishes. Direct travel is a chain of events: NavigateDirect opens the
 * map, map completion calls Navigate on the target, the planet event makes it current and saves
 * it, and arrival returns to the start screen. A static reference to the latest instance lets
 * other scripts reach the current planet.
 */
using System.Collections.Generic;
using UnityEngine;

using Core.Analytics;
using Param = Core.Analytics.Dispatcher.Param;
using Core.Audio;
using Core.Utils;
using Core.XP;

public class PlanetSystem : BaseBehaviour
{
    private const float XP_PROGRESS_ASTEROID_UNLOCK = 0.33f;

    [SerializeField]
    private PlanetSystemData m_planetSystemData;

    [SerializeField]
    private MapHalo m_haloModel;

    [SerializeField]
    private Planet m_unkonwPlanetModel;

    [SerializeField]
    private GameObject m_sunModel;

    [SerializeField]
    private Vector2 m_planetOffset = new Vector2(5f, 4f);

    [SerializeField]
    private Transform m_mapContainer;

    [SerializeField]
    private Transform m_currentPlanetContainer;

    [SerializeField]
    private Color m_colorLockHalo;

    private Planet m_currentPlanet;

    private Planet[] m_planets;
    private Transform[] m_planetContainers;

    private GameObject m_sun;

    /// <summary>
    /// Set in Awake, so the most recently awoken system is the one returned.
    /// </summary>
    private static PlanetSystem s_currentInstance;

    /// <summary>
    /// Planet index of a pending direct travel; -1 when there is none.
    /// </summary>
    private int m_targetPlanetIndex = -1;

    public static PlanetSystem CurrentInstance
    {
        get
        {
            return s_currentInstance;
        }
    }

    protected override void Awake()
    {
        s_currentInstance = this;
        base.Awake();
        GameEvents.NavigateToMap += NavigateToMap;
        GameEvents.NavigateToPlanet += NavigateToPlanet;
        GameEvents.NavigateToPlanetFinished += NavigateToPlanetFinished;
        GameEvents.NavigateToMapFinished += NavigateToMapFinished;
        // Built in Awake so GenerateInitialPlanet in Start can read container positions.
        GenerateContainers();
    }

    public bool EverVisited(int planetIndex)
    {
        // Reads the flag written by NavigateToPlanet; unvisited indices return false.
        return SaveDataManager.GetBool("PlanetVisited", planetIndex.ToString(), false);
    }

    private void NavigateToMapFinished()
    {
        // Only a travel started by NavigateDirect continues automatically from the map to the
        // target.
        if (m_targetPlanetIndex != -1)
        {
            Planet targetPlanet = GetPlanet(m_targetPlanetIndex);
            targetPlanet.Navigate();
        }
    }

    protected override void Start()
    {
        base.Start();
        GenerateInitialPlanet();
    }

    private void GenerateInitialPlanet()
    {
        int index = SaveDataManager.GetInt("currentPlanet");
        Planet planetModel = m_planetSystemData.GetPlanetModel(index);
        Planet planet = Instantiate(planetModel, m_currentPlanetContainer);
        planet.SetIndex(index);
        // Placed at its map container's world position while parented to the current-planet
        // container, so it sits where the map expects it.
        planet.transform.position = m_planetContainers[index].transform.position;

        SetPlanet(planet);
    }

    public void NavigateDirect(int planetIndex)
    {
        m_targetPlanetIndex = planetIndex;
        GameEvents.SendNavigateToMapEvent(m_currentPlanet);
    }

    public int GetPlanetCount()
    {
        return m_planetContainers.Length;
    }

    public Vector3 GetPlanetPosition(int index)
    {
        return m_planetContainers[index].position;
    }

    public int GetCurrentPlanetIndex()
    {
        return m_currentPlanet.Index;
    }

    public Planet GetCurrentPlanet()
    {
        return m_currentPlanet;
    }

    public Planet GetPlanet(int index)
    {
        // Filled only by GenerateMapPlanets; entries are null until the map is first opened.
        return m_planets[index];
    }

    public string GetPlanetName(int index)
    {
        return m_planetSystemData.GetPlanetName(index);
    }

    public float GetPlanetScoreMultiplier(int index)
    {
        return m_planetSystemData.GetPlanetMultiplier(index);
    }

    public int GetPlanetScore(int planetIndex)
    {
        return Scoring.GetBestScore(planetIndex);
    }

    private void SetPlanet(Planet newPlanet)
    {
        m_currentPlanet = newPlanet;
        // Passing true keeps the world position while moving the planet out of the map containers,
        // which is what lets it survive DestroyMapPlanets.
        m_currentPlanet.transform.SetParent(m_currentPlanetContainer, true);
    }

    private void SendTravelAnalytics(Planet newPlanet)
    {
        List<Param> paramsList = new List<Param>();
        paramsList.Add(new Param("travel_from", m_currentPlanet.Index.ToString()));
        paramsList.Add(new Param("travel_to", newPlanet.Index.ToString()));

        Dispatcher.SendEvent("travel_to_planet", paramsList.ToArray());
    }

    private void GenerateContainers()
    {
        int planetsCount = m_planetSystemData.GetPlanetCount();
        m_planetContainers = new Transform[planetsCount];
        for (int i = 0; i < planetsCount; i++)
        {
            GameObject go = new GameObject("PlanetContainer" + i);
            go.transform.SetParent(m_mapContainer, true);

            //The path zigzags: Left, Right, Left,... rising by the vertical offset each step
            Vector3 position = new Vector3((i % 2 == 0) ? (m_planetOffset.x * -0.5f ): (m_planetOffset.x * 0.5f), //x is the horizontal offset between planets.
                                            i * m_planetOffset.y,                                               //y is the vertical separation (Height) between planets 
                                            0f);                                                                //z is always 0
            // With the default offset (5, 4), containers 0, 1 and 2 sit at (-2.5, 0, 0), (2.5, 4,
            // 0) and (-2.5, 8, 0) in the map container.
            go.transform.localPosition = position;
            m_planetContainers[i] = go.transform;
        }

        m_planets = new Planet[planetsCount];
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameEvents.NavigateToMap -= NavigateToMap;
        GameEvents.NavigateToPlanet -= NavigateToPlanet;
        GameEvents.NavigateToPlanetFinished -= NavigateToPlanetFinished;
        GameEvents.NavigateToMapFinished -= NavigateToMapFinished;
    }

    private void NavigateToPlanet(Planet planet)
    {
        // Analytics runs first because SetPlanet replaces the current planet that is reported as
        // travel_from.
        SendTravelAnalytics(planet);
        SetPlanet(planet);
        MonoSingleton<AudioManager>.Instance.Play(AudioClips.PLANET_SWAP, AudioChannels.CHANNEL_SFX);
        SaveDataManager.SetInt("currentPlanet", planet.Index);
        SaveDataManager.SetBool("PlanetVisited", planet.Index.ToString(), true);
    }

    private void NavigateToMap(Planet fromPlanet)
    {
        // Rotation comes before position because the position offset is measured between world
        // positions that the rotation changes.
        GenerateMapPlanets();
        ApplyCameraRotation();
        ApplyCameraPosition();
        // After the alignment the planet joins its container without moving.
        m_currentPlanet.transform.SetParent(m_planetContainers[m_currentPlanet.Index], true);
    }

    private void ApplyCameraPosition()
    {
        // Moves the whole map so the current planet's container lands on the planet: a container
        // at (2.5, 4, 0) and a planet at (0, 0, 10) shift the map by (-2.5, -4, 10).
        Vector3 offset = (m_planetContainers[m_currentPlanet.Index].position - m_currentPlanet.transform.position);
        m_mapContainer.transform.position -= offset;
    }

    private void ApplyCameraRotation()
    {
        m_mapContainer.transform.rotation = Camera.main.transform.rotation;
    }

    private void GenerateMapPlanets()
    {
        for (int i = 0; i < m_planetContainers.Length; i++)
        {
            MapHalo halo = Instantiate(m_haloModel, m_planetContainers[i]);
            if (i != m_currentPlanet.Index)
            {
                Planet planet;
                int XPLevel = MonoSingleton<XPManager>.Instance.GetLevel();
                // Index 0 is always unlocked; with XP level 3, indices 0 to 2 show their models,
                // and 3 onward use the locked model with a tinted halo.
                if (i >= XPLevel && i != 0)
                {
                    planet = Instantiate(m_unkonwPlanetModel, m_planetContainers[i]);

                    SpriteRenderer spriteRenderer = halo.GetComponent<SpriteRenderer>();
                    spriteRenderer.color = m_colorLockHalo;
                }
                else
                {
                    Planet planetModel = m_planetSystemData.GetPlanetModel(i);
                    planet = Instantiate(planetModel, m_planetContainers[i]);
                }
                planet.SetIndex(i);
                planet.SetAsMap();
                planet.transform.localPosition = Vector3.zero;
                m_planets[i] = planet;
                halo.Initializate(planet.gameObject);
            }
            else
            {
                // The current planet is reused instead of duplicated and gets a halo.
                m_planets[i] = m_currentPlanet;
                halo.Initializate(m_currentPlanet.gameObject);
            }
        }
    }

    private void NavigateToPlanetFinished()
    {
        // Clears every child of every container, halos and map planets alike; only a planet moved
        // out by SetPlanet survives.
        DestroyMapPlanets();

        if (m_targetPlanetIndex != -1)
        {
            // Arrival from a direct travel returns to the start screen and clears the pending
            // target.
            ApolloScreenManager.ReplaceScreen(ScreenID.START_SCREEN, false);
            m_targetPlanetIndex = -1;
        }
    }

    private void DestroyMapPlanets()
    {
        for (int i = 0; i < m_planetContainers.Length; i++)
        {
            Transform planetContainer = m_planetContainers[i];
            int childCount = planetContainer.childCount;
            for (int j = childCount - 1; j >= 0; j--)
            {
                Destroy(planetContainer.GetChild(j).gameObject);
            }
        }
    }
}

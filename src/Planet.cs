/*
 * Planet instance that holds its index, spins slowly while shown on the map, can be reskinned as
 * locked, and starts travel to itself through Navigate.
 */
using UnityEngine;

public class Planet : Core.Utils.BaseBehaviour {

    [SerializeField]
    private int m_planetIndex;

    [SerializeField]
    private Material m_unknowMaterial;

    private Collider m_collider;

    private bool m_rotate = false;

    public int Index
    {
        get { return m_planetIndex; }
    }

    protected override void Awake()
    {
        base.Awake();
        m_collider = GetComponent<Collider>();
        m_collider.enabled = false;
        // Every live planet, the current one included, starts spinning when the map opens.
        GameEvents.NavigateToMap += GameEventsGoMap;
        GameEvents.NavigateToPlanetFinished += NavigateToPlanetFinished;

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameEvents.NavigateToMap -= GameEventsGoMap;
        GameEvents.NavigateToPlanetFinished -= NavigateToPlanetFinished;
    }

    public void SetIndex(int index)
    {
        m_planetIndex = index;
    }

    private void GameEventsGoMap(Planet newPlanet)
    {
        SetAsMap();
    }

    public void SetAsMap()
    {
        m_rotate = true;
    }

    public void StopRotation()
    {
        m_rotate = false;
    }

    public void SetAsUnknow()
    {
        MeshRenderer meshRenderer = GetComponentInChildren<MeshRenderer>();
        meshRenderer.material = m_unknowMaterial;

        // Renderer.materials returns a copy, so each slot is replaced in the array and the array
        // is assigned back.
        Material[] materials = meshRenderer.materials;
        for (int i = 0; i < materials.Length; i++)
        {
            materials[i] = m_unknowMaterial;
        }

        meshRenderer.materials = materials;
    }

    public void Navigate()
    {
        // Listeners such as PlanetSystem make this planet current on this event; the collider is
        // turned off afterwards.
        GameEvents.SendNavigateToPlanetEvent(this);
        m_collider.enabled = false;
    }

    private void NavigateToPlanetFinished()
    {
    }

    protected override void Update()
    {
        if (m_rotate)
        { 
            // Spins 10 degrees per second around the local y axis.
            transform.Rotate(0, Time.deltaTime * 10, 0);
        }
    }
}

/*
 * Builds a horizontal carousel of ShipCell cards and slides it so one card sits in the centre.
 * Start instantiates and configures the cells and snaps to the equipped ship; after that Update
 * animates the container toward m_targetPosition, and MoveLeft and MoveRight only change that
 * target. The index of the centred card becomes current only when a slide ends, which keeps the
 * arrows and bounds checks in step with what is on screen. Equip and upgrade events make every
 * cell refresh its values.
 */
using System.Collections.Generic;
using Core.Audio;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ShipSelectScreen : UI.Screen
{
    [SerializeField] AnimationCurve m_slideTransition;
    [SerializeField] ShipCollection m_ships;
    [SerializeField] ShipCell m_shipCellPrefab;
    [SerializeField] HorizontalLayoutGroup m_shipContainer;
    [SerializeField] GameObject m_leftArrow;
    [SerializeField] GameObject m_rightArrow;

    private RectTransform m_rectToMove;
    /// <summary>
    /// Index of the card centred when the last slide ended; m_nextCellIndex is the card being slid
    /// toward.
    /// </summary>
    private int m_currentCellIndex;
    private int m_nextCellIndex;
    private Vector2 m_targetPosition;
    private Vector2 m_startPosition;
    private bool m_isTransitioning;
    private float m_timer;
    /// <summary>
    /// Length of the current slide, one slide curve length per queued arrow press.
    /// </summary>
    private float m_transitionTime;
    /// <summary>
    /// Update does nothing until Start has built the cells and set a target.
    /// </summary>
    private bool m_isInitialized;

    [SerializeField] private int m_cellSize = 950;
    [SerializeField] private int m_spacing = 100;

    List<ShipCell> m_instantiatedCells = new List<ShipCell>();

    protected override void Awake()
    {
        base.Awake();
        UIEvents.ItemEquipped += this.HandleItemEquipped;
        GameEvents.UpgradedShip += this.HandleUpgradeShip;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UIEvents.ItemEquipped -= this.HandleItemEquipped;
        GameEvents.UpgradedShip -= this.HandleUpgradeShip;
    }

    void HandleItemEquipped (InventoryItemAccessor itemInfo)
    {
        HandleUpgradeShip();
    }

    /// <summary>
    /// Refreshes every cell, so a purchase or equip in one card updates the selected border and
    /// buttons on all of them.
    /// </summary>
    void HandleUpgradeShip()
    {
        for (int i = 0; i < m_instantiatedCells.Count; i++)
        {
            m_instantiatedCells[i].SetValues();
        }   
    }

    protected override void Start()
    {
        base.Start();
        m_instantiatedCells.Clear();

        m_rectToMove = m_shipContainer.transform as RectTransform;
        string equippedShip = m_ships.GetEquippedShip().title;

        m_shipContainer.spacing = m_spacing;
        RectTransform thisRect = GetComponent<RectTransform>();
        // Equal side padding centres the first and last card. With a 1080-wide screen and a 950
        // cell this gives 65 on each side.
        m_shipContainer.padding.left = (int)((thisRect.rect.width - m_cellSize) * 0.5f);
        m_shipContainer.padding.right = m_shipContainer.padding.left;

        for (int i = 0; i < m_ships.ships.Count; i++)
        {
            //Only add cells that are the latest version
            if (m_ships.ships[i].serverData != null)
            {
                ShipCell shipCell = Instantiate(m_shipCellPrefab, m_shipContainer.transform, false);
                shipCell.Configure(m_ships.ships[i], m_ships, m_cellSize, equippedShip);
                // Starts each card fully centred-looking if equipped and in the away state
                // otherwise.
                shipCell.VisualTransition(shipCell.IsSelected(), 1f);
                m_instantiatedCells.Add(shipCell);
            }
        }

        MoveToSelected();
        m_isInitialized = true;
    }

    protected override void Update()
    {
        base.Update();
        if (!m_isInitialized)
        {
            return;
        }

        // A slide starts whenever the container differs from the target; the start position and
        // timer are captured only on the first frame.
        if (m_rectToMove.anchoredPosition != m_targetPosition)
        {
            if (!m_isTransitioning)
            {
                m_isTransitioning = true;
                m_transitionTime = m_slideTransition.keys[m_slideTransition.keys.Length - 1].time;
                m_timer = 0f;
                m_startPosition = m_rectToMove.anchoredPosition;
            }

            m_timer += Time.deltaTime;

            for (int i = 0; i < m_instantiatedCells.Count; i++)
            {
                // Every card is passed the same time; the card being slid toward moves into the
                // centred look while the rest move away.
                m_instantiatedCells[i].VisualTransition(i == m_nextCellIndex, m_timer / m_transitionTime);
            }

            m_rectToMove.anchoredPosition = Vector2.Lerp(m_startPosition , m_targetPosition, m_slideTransition.Evaluate(m_timer / m_transitionTime));
        }
        else
        {
            // Once the target is reached the slide is committed: the index, arrows, timer and
            // slide length are reset for the next move.
            if (m_isTransitioning)
            {
                m_rectToMove.anchoredPosition = m_targetPosition;
                m_currentCellIndex = m_nextCellIndex;

                m_transitionTime = m_slideTransition.keys[m_slideTransition.keys.Length - 1].time;

                m_leftArrow.SetActive(!(m_currentCellIndex == 0));
                m_rightArrow.SetActive(!(m_currentCellIndex == m_instantiatedCells.Count - 1));

                m_timer = 0f;
                m_isTransitioning = false;
            } 
        }
    }

    /// <summary>
    /// Snaps without animation, since position and target end up equal and Update has nothing to
    /// slide. If no cell reports selected, nothing changes.
    /// </summary>
    public void MoveToSelected()
    {
        for (int i = 0; i < m_instantiatedCells.Count; i++)
        {
            if(m_instantiatedCells[i].IsSelected())
            {
                m_leftArrow.SetActive(!(i == 0));
                m_rightArrow.SetActive(!(i == m_instantiatedCells.Count - 1));
                
                m_currentCellIndex = i;
                m_nextCellIndex = i;
                // Each card is one step of cell size plus spacing; with 950 and 100, the third
                // card (i = 2) sits 2100 to the left of the start, clamped to between zero and the
                // last card's offset.
                float targetX = Mathf.Clamp(m_rectToMove.anchoredPosition.x - ((m_cellSize + m_spacing) * i), -((m_ships.ships.Count - 1) * (m_cellSize + m_spacing)), 0);
                m_targetPosition = new Vector2(targetX, m_rectToMove.anchoredPosition.y);

                m_rectToMove.anchoredPosition = m_targetPosition;
                return;
            }   
        }
    }

    /// <summary>
    /// Blocked at the first card, checked against the last committed index. A press while another
    /// is still sliding adds one curve length to the slide time so the longer distance takes
    /// proportionally longer.
    /// </summary>
    public void MoveLeft()
    {
        if (m_currentCellIndex <= 0)
        {
            return;
        }

        if (m_nextCellIndex != 0)
        {
            m_transitionTime += m_slideTransition.keys[m_slideTransition.keys.Length - 1].time;
        }
        else
        {
            m_leftArrow.SetActive(false);
        }

        m_nextCellIndex = Mathf.Max(0, m_nextCellIndex - 1);        
        // Moves the target one step right from the previous target, not the current position, so
        // quick repeated presses accumulate.
        float targetX = Mathf.Clamp(m_targetPosition.x + (m_cellSize + m_spacing), -((m_ships.ships.Count - 1) * (m_cellSize + m_spacing)), 0);
        m_targetPosition = new Vector2(targetX, m_rectToMove.anchoredPosition.y);
        MonoSingleton<AudioManager>.Instance.Play(AudioClips.ROCKET_NAVIGATION);
    }

    /// <summary>
    /// Mirror of MoveLeft: blocked at the last card and moves the target one step of cell size plus
    /// spacing to the left, clamped to the last card's offset.
    /// </summary>
    public void MoveRight()
    {
        if (m_currentCellIndex >= m_instantiatedCells.Count - 1)
        {
            return;
        }

        if (m_nextCellIndex != m_instantiatedCells.Count - 1)
        {
            m_transitionTime += m_slideTransition.keys[m_slideTransition.keys.Length - 1].time;
        }
        else
        {
            m_rightArrow.SetActive(false);
        }

        m_nextCellIndex = Mathf.Min(m_nextCellIndex + 1, m_instantiatedCells.Count - 1);
        float targetX = Mathf.Clamp(m_targetPosition.x - (m_cellSize + m_spacing), -((m_instantiatedCells.Count - 1) * (m_cellSize + m_spacing)), 0);
        m_targetPosition = new Vector2(targetX, m_rectToMove.anchoredPosition.y);
        MonoSingleton<AudioManager>.Instance.Play(AudioClips.ROCKET_NAVIGATION);
    }

    /// <summary>
    /// Plays the back sound and replaces this screen with the start screen.
    /// </summary>
    public void Back()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.NAV_BACK, AudioChannels.CHANNEL_SFX, 1f);
        ApolloScreenManager.ReplaceScreen(ScreenID.START_SCREEN, false);
    }
}

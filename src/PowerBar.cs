/*
 * Colours a row of cells as a fill meter for a fraction delta.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Utils;

public class PowerBar : BaseBehaviour
{
    [SerializeField]
    private Color fullColor;
    [SerializeField]
    private Color emptyColor;
    [SerializeField]
    private Image[] m_cells;

    public void Configure(float delta)
    {
        // With 5 cells and delta 0.5, index is 2 and cells 0 to 2 are full; delta 0 still fills
        // cell 0.
        var index = (int)(m_cells.Length * delta);
        for (var i = 0; i < m_cells.Length; i++)
        {
            m_cells[i].color = (i <= index) ? fullColor : emptyColor;
        }
    }
}

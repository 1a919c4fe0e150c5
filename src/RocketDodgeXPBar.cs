using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The XP bar: the level, and the XP gathered toward the next one.
/// </summary>
public class RocketDodgeXPBar : BaseBehaviour
{
    [SerializeField]
    private Text m_levelText;
    [SerializeField]
    private Text m_progressText;

    public void Configure(int level, int xp, int nextLevelXP)
    {
        m_levelText.text = level.ToString();
        // Shown as gathered/needed, e.g. "150/300".
        m_progressText.text = xp + "/" + nextLevelXP;
    }
}

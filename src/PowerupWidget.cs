using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a powerup's icon, title and description. Title and description are text keys.
/// </summary>
public class PowerupWidget : BaseBehaviour
{
    [SerializeField]
    private Image m_image;
    [SerializeField]
    private Text m_title;
    [SerializeField]
    private Text m_description;

    public void Configure(PowerupData powerup)
    {
        m_image.sprite = powerup.sprite;
        m_title.text = TextManager.Get(powerup.title);
        m_description.text = TextManager.Get(powerup.description);
    }
}

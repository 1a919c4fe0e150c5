using Core.Utils;
using Core.XP;
using UnityEngine;

/// <summary>
/// Puts the XP bar on the canvas and keeps it showing the player's level and progress.
/// </summary>
public class ApolloXPBarManager : MonoSingleton<ApolloXPBarManager>
{
    private RocketDodgeXPBar m_bar;

    /// <summary>
    /// The bar given is a prefab; its copy goes under the parent.
    /// </summary>
    public void SetBar(RocketDodgeXPBar bar, Transform parent)
    {
        m_bar = Instantiate(bar, parent, false);
        XPManager.XPChanged += Refresh;
        Refresh();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        XPManager.XPChanged -= Refresh;
    }

    private void Refresh()
    {
        XPManager xpManager = MonoSingleton<XPManager>.Instance;
        m_bar.Configure(xpManager.GetLevel(), xpManager.GetXP(), xpManager.GetNextLevelXPForLevel());
    }
}

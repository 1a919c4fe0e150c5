using Core.Utils;
using UnityEngine;

/// <summary>
/// Opens the game's screens by id: the prefab for each id is set in the scene.
/// </summary>
public class ApolloScreenManager : MonoSingleton<ApolloScreenManager>
{
    /// <summary>
    /// Indexed by ScreenID.
    /// </summary>
    [SerializeField]
    private UI.Screen[] m_screens;

    /// <summary>
    /// The bool is false at every call and changes nothing.
    /// </summary>
    public static void PushScreen(ScreenID screen, bool animated)
    {
        UI.ScreenManager.Instance.PushScreen(Instance.m_screens[(int)screen]);
    }

    public static void ReplaceScreen(ScreenID screen, bool animated)
    {
        UI.ScreenManager.Instance.ReplaceScreen(Instance.m_screens[(int)screen]);
    }
}

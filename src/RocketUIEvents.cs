using System;

/// <summary>
/// Run start and reset requests from the menus.
/// </summary>
public static class RocketUIEvents
{
    /// <summary>
    /// A new run starts: sent just before or after the game screen opens.
    /// </summary>
    public static event Action GameStartPressed;
    public static event Action GameResetPressed;

    public static void SendGameStartPressedEvent()
    {
        if (GameStartPressed != null) GameStartPressed();
    }

    public static void SendGameResetPressedEvent()
    {
        if (GameResetPressed != null) GameResetPressed();
    }
}

using System;

/// <summary>
/// Presses and releases on the game screen's touch areas.
/// </summary>
public static class InputEvents
{
    public enum PressType
    {
        DOWN,
        UP
    }

    public enum InputType
    {
        LEFT,
        RIGHT
    }

    public static event Action<PressType, InputType> Input;

    public static void SendInputEvent(PressType press, InputType type)
    {
        if (Input != null) Input(press, type);
    }
}

using System;

/// <summary>
/// Cube kinds. ColorType keeps its declaration order (yellow, red, green, blue first): unlocked
/// colour counts and crystal upgrades index it. The colour names are the strings kept in the save.
/// </summary>
public class CubeSetting
{
    public enum FightType
    {
        Normal,
        Turret
    }

    public enum ColorType
    {
        yellow,
        red,
        green,
        blue,
        orange,
        purple
    }

    /// <summary>
    /// Seconds between two shots of a turret; CubeBaseProperty scales it per colour.
    /// </summary>
    public static readonly float BASE_SPEED_TIME = 0.5f;

    /// <summary>
    /// The enum names equal GameSettings.STRING_COLOR_*, so ColorTypeFromString is the exact inverse.
    /// </summary>
    public static string StringFromColorType(ColorType type)
    {
        return type.ToString();
    }

    public static ColorType ColorTypeFromString(string value)
    {
        return (ColorType)Enum.Parse(typeof(ColorType), value);
    }
}

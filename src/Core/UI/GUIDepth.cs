namespace Civilization.Core.UI
{
    /// <summary>
    /// The depth band a panel is shown in, by the Depth value of the band.
    /// </summary>
    public enum GUIDepth
    {
        SUPER_UPPER = Depth.Deep_Exit,
        MOST_UPPER = Depth.Deep_Guide,
        HIGHEST = Depth.Deep_Highest,
        HIGHER = Depth.Deep_Higher,
        HIGH = Depth.Deep_High,
        MIDDLE = Depth.Deep_Middle,
        LOW = Depth.Deep_Low,
        LOWEST = Depth.Deep_Lowest,
        LOWEST2 = Depth.Deep_Lowest2,
    }
}

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Depth a sub UI passes to ISubUI: 0, the default, keeps it on its panel's layer; Second puts
    /// it one step above.
    /// </summary>
    public enum UILayerDefine
    {
        Second = 1,
    }
}

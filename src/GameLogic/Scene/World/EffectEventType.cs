namespace Civilization.GameLogic.Scene.World
{
    /// <summary>
    /// Events a world map effect raises: REMOVED when it ends by itself (DynamicEffect.Dead).
    /// </summary>
    public enum EffectEventType
    {
        REMOVED = 1001,
    }
}

namespace Civilization.GameLogic
{
    /// <summary>
    /// Terrain layers under the names the redeploy styles use. The tile layer is terrain None, a
    /// tile without water, as the alliance building check treats it.
    /// </summary>
    public static class WorldLayerType
    {
        public const LayerSetting.TypeEnum LayerTile = LayerSetting.TypeEnum.None;
    }
}

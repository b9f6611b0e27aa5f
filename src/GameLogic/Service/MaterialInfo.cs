namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Item filters MaterialInfoService.GetMaterialCardsByFilterType takes.
    /// </summary>
    public static class MaterialInfo
    {
        public enum Attribute
        {
            EQUIP = 8,
        }
    }
}

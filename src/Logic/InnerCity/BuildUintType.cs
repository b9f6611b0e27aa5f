/*
 * Classifies a unit kind, from None (0) through Build, Chunk and Region to Character (4).
 */
namespace Civilization.Logic.InnerCity
{
    public enum BuildUintType
    {
        None = 0,
        Build = 1,
        Chunk = 2,
        Region = 3,
        Character=4,
    }
}

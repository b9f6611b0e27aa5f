/*
 * Marks whether something is open: None is 0 and Open is 1.
 */
namespace Civilization.Logic.InnerCity
{
    public enum OpenType
    {
        None = 0,
        Open = 1,
    }
}

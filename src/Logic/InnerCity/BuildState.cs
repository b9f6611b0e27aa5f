/*
 * Marks a building's activity: none (0), upgrading (1) or recruiting (2).
 */
namespace Civilization.Logic.InnerCity
{
    public enum BuildState
    {
        None = 0,
        Upgrading = 1,
        Recruiting = 2,
    }
}

/*
 * Distinguishes building something (0) from upgrading it (1).
 */
namespace Civilization.Logic.InnerCity
{
    public enum BuildUpGrade
    {
        Build = 0,
        Upgrade = 1,
    }
}

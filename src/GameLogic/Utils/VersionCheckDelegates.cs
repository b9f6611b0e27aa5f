/*
 * Two callbacks, each reporting a single yes-or-no result.
 */
namespace Civilization.GameLogic.Utils
{
    public delegate void HasNewVersion(bool result);

    public delegate void HasRemoteLibVersion(bool result);
}

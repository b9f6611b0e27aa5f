/*
 * Launch event types; the only member, TileAllocate, has value 0.
 */
namespace Civilization.Launch.Event
{
    public enum LaunchEventDefine
    {
        TileAllocate,
    }
}

/*
 * World scene item kinds numbered implicitly 0 to 13 in declaration order, so inserting a member
 * shifts every later value.
 */
namespace Civilization.GameLogic.UI
{
    public enum WorldSceneItemType
    {
        TileArmyName,
        TileResName,
        OwnerName,
        BuildName,
        DefendArmy,
        DrawArmy,
        AbandonTile,
        AbandonBuild,
        OccupyResTime,
        DeclareTime,
        UpgradeBuild,
        StudySingularity,
        ConstructBuild,
        OccupyBuildTime,
    };
}

using Civilization.Logic.InnerCity;

namespace Civilization.GameLogic
{
    /// <summary>
    /// The troop buildings of the recruit screen, each with its sub building slot (type plus 100).
    /// </summary>
    public enum eSpecInnerCityType
    {
        Spec_BT_BTYPE_RECRUITING_CAVALRY_SPEED = BuildType.BUILD_TYPE_REDIF_INFANTRY,
        Spec_BT_BTYPE_RECRUITING_CAVALRY_SPEED_EXT = BuildType.BUILD_TYPE_SUB_REDIF_INFANTRY,
        Spec_BT_BTYPE_CALLUP_CAVALRY = BuildType.BUILD_TYPE_REDIF_CAVALRY,
        Spec_BT_BTYPE_CALLUP_CAVALRY_EXT = BuildType.BUILD_TYPE_SUB_REDIF_CAVALRY,
        Spec_BT_BTYPE_CALLUP_ARCHER = BuildType.BUILD_TYPE_REDIF_ARCHER,
        Spec_BT_BTYPE_CALLUP_ARCHER_EXT = BuildType.BUILD_TYPE_SUB_REDIF_ARCHER,
    }
}

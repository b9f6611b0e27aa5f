/*
 * Numbers building and slot types in bands. Inner-city types count up from 0 and outer-city types
 * start at 51. Sub-building slots sit at 101 and up and at 151 and up, each matching a building's
 * value plus 100.
 */
namespace Civilization.Logic.InnerCity
{
    [System.Flags]
    public enum BuildType
    {
        
        /// <summary>
        /// Values here are implicit: BASE is 0, CASTLE 1, up to TRAP 21 and ASSIST_GENERAL 22.
        /// Inserting an entry shifts every later value and breaks the plus-100 match with the SUB_
        /// entries.
        /// </summary>
        BUILD_TYPE_BASE,
        BUILD_TYPE_CASTLE,
        BUILD_TYPE_REDIF_INFANTRY,
        BUILD_TYPE_REDIF_CAVALRY,
        BUILD_TYPE_REDIF_ARCHER,
        BUILD_TYPE_BARRACKS,
        BUILD_TYPE_PUB,
        BUILD_TYPE_EMBASSY,
        BUILD_TYPE_CROP_FAC,
        BUILD_TYPE_WOOD_FAC,
        BUILD_TYPE_METAL_FAC,
        BUILD_TYPE_STONE_FAC,
        BUILD_TYPE_TAXATION,
        BUILD_TYPE_TRADE,
        BUILD_TYPE_STORAGE,
        BUILD_TYPE_WALL,
        BUILD_TYPE_TECHNOLOGY_CENTER,
        BUILD_TYPE_CULTURE_CENTER,
        BUILD_TYPE_DRILL_GROUND,
        BUILD_TYPE_ALLIANCE_BARRACKS,
        BUILD_TYPE_BARTIZAN,
        BUILD_TYPE_TRAP,
        ASSIST_GENERAL,
        // 外城
        BUILD_TYPE_FARMLAND=51,
        BUILD_TYPE_Mill=52,
        BUILD_TYPE_METAL=53,
        BUILD_TYPE_STONE=54,
        BUILD_TYPE_SHIPYARD=55,



        //JZChunk 子建筑坑位   位于实际子建筑坑位类型+100的位置
        BUILD_TYPE_SUB_CASTLE = 101,
        /// <summary>
        /// For example, CASTLE 1 maps to SUB_CASTLE 101 and TRAP 21 to SUB_TRAP 121. Slot 105 is
        /// named COMMANDER_HOUSE, while 5 is BARRACKS.
        /// </summary>
        BUILD_TYPE_SUB_REDIF_INFANTRY = 102,
        BUILD_TYPE_SUB_REDIF_CAVALRY =103,
        BUILD_TYPE_SUB_REDIF_ARCHER = 104,
        BUILD_TYPE_SUB_COMMANDER_HOUSE = 105,
        BUILD_TYPE_SUB_PUB = 106,
        BUILD_TYPE_SUB_EMBASSY = 107,
        BUILD_TYPE_SUB_CROP_FAC =108,
        BUILD_TYPE_SUB_WOOD_FAC = 109,
        BUILD_TYPE_SUB_METAL_FAC = 110,
        BUILD_TYPE_SUB_STONE_FAC = 111,
        BUILD_TYPE_SUB_TAXATION = 112,
        BUILD_TYPE_SUB_TRADE = 113,
        BUILD_TYPE_SUB_STORAGE = 114,
        BUILD_TYPE_SUB_WALL = 115,
        BUILD_TYPE_SUB_TECHNOLOGY_CENTER = 116,
        BUILD_TYPE_SUB_CULTURE_CENTER = 117,
        BUILD_TYPE_SUB_DRILL_GROUND = 118,
        BUILD_TYPE_SUB_ALLIANCE_BARRACKS = 119,
        BUILD_TYPE_SUB_BARTIZAN = 120,
        BUILD_TYPE_SUB_TRAP = 121,


        // 子建筑世界展示用
        BUILD_TYPE_SUB_FARMLAND = 151,
        /// <summary>
        /// These entries are FARMLAND 51 to STONE 54 plus 100; SHIPYARD 55 has no 155 entry.
        /// </summary>
        BUILD_TYPE_SUB_Mill =152,
        BUILD_TYPE_SUB_METAL=153,
        BUILD_TYPE_SUB_STONE=154,
    }
}

/*
 * Three training modes numbered 0 to 2; the default mode is the zero value.
 */
namespace Civilization.GameLogic.UI
{
    public enum ArmyTrainType
    {
        TRAIN_TYPE_DEFAULT = 0,
        TRAIN_TYPE_SPECIFY_COUNT = 1,
        TRAIN_TYPE_ALL = 2,
    }
}

using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic
{
    /// <summary>
    /// March types the choose-army screens open with under their button names: the trade army
    /// sent back to its trade house.
    /// </summary>
    public enum ChooseArmyBtnState
    {
        CHOOSE_ARMY_UI_SCTYPE_TRADE_BACK = MarchType.PURPOSE_TYPE_TRADE_DST_TO_SRC,
    }
}

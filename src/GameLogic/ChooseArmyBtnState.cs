using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic
{
    /// <summary>
    /// March types the choose-army screens open with under their button names: the trade army
    /// sent on a bourse's route from its trade house to the other (the confirmation reads the
    /// route's trade info for this type only).
    /// </summary>
    public enum ChooseArmyBtnState
    {
        CHOOSE_ARMY_UI_SCTYPE_TRADE_BACK = MarchType.PURPOSE_TYPE_TRADE_SRC_TO_DST,
    }
}

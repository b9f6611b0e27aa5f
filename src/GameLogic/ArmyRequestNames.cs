using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Army requests (message 201) under the name the singularity panel uses, as the formation
    /// service numbers them: the generals of an army.
    /// </summary>
    public enum ARMY_FORMATION_CATEGORY
    {
        ARMY_FORMATION_CATEGORY_GENERAL = FormationService.CS_SUB_MSG.CS_SUB_MSG_ARMY_ARMY_HEROS,
    }

    /// <summary>
    /// Troop commands the redeploy panel opens the choose-army screen with: the march that takes a
    /// trade army from home to the trade house.
    /// </summary>
    public static class ArmyInfoMsg
    {
        public static class TRROP_CMD
        {
            public const int A_TroopHandleCmd_PreDispatchTradeTask = (int)MarchType.PURPOSE_TYPE_TRADE_HOME_TO_SRC;
        }
    }
}

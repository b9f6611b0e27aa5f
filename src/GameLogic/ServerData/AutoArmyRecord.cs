/*
 * Holds the armies listed in "auto_defend_army_rec". Each row is filled into an AutoArmyData, and
 * an army's row can be looked up by its uid.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One army of "auto_defend_army_rec" and its automatic defence state.
    /// </summary>
    public class AutoArmyData
    {
        public string ArmyUID { get; private set; }
        public AutoArmyState eState { get; private set; }

        public void SetData(VarStore varStore)
        {
            // The read position is reset, then the army uid string and the state int are read in
            // column order.
            varStore.Position = 0;
            ArmyUID = varStore.GetString();
            eState = (AutoArmyState)varStore.GetInt();
        }
    }

    public class AutoArmyRecord : Record<AutoArmyData>
    {
        public AutoArmyRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.AUTO_DEFEND_ARMY_REC)
        {
        }

        protected override void ReadItemData(int row, AutoArmyData item, VarStore varStore)
        {
            item.SetData(varStore);
        }

        /// <summary>
        /// The row of the army, or null.
        /// </summary>
        public AutoArmyData GetAutoArmyData(string armyUID)
        {
            // A linear scan that returns the first row with that uid and skips null rows.
            for (int i = 0; i < Data.Count; i++)
            {
                if (Data[i] != null && Data[i].ArmyUID == armyUID)
                {
                    return Data[i];
                }
            }
            return null;
        }
    }
}

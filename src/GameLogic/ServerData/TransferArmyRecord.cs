/*
 * Reads the transfer army record into TransferArmyData rows and answers whether an army UID is
 * present. SetData rewinds the VarStore and reads four strings, three ints and then a wide string
 * for the player name, in that fixed order. Exists scans Data for an equal ArmyUID. Create does
 * nothing, and Destroy passes on to the base Destory call.
 */
using System;
using Civilization.Core.Var;
using ClientNet.VirtualObejct;
namespace Civilization.GameLogic.ServerData {
    public class TransferArmyData {
        public TransferArmyData()
        {

        }

        public string ArmyUID {
            get;
            private set;
        }
        public string MainGeneralConfigID {
            get;
            private set;
        }
        public string PlayerUID {
            get;
            private set;
        }
        public string ArmyOwnerCityUID {
            get;
            private set;
        }
        public int MainGeneralLevel {
            get;
            private set;
        }
        public int MainGeneralGradelevel {
            get;
            private set;
        }
        public int Soldiers {
            get;
            private set;
        }
        public string PlayerName {
            get;
            private set;
        }

        public void SetData(VarStore varStore) {

            // Rewinding first lets every call read from column 0, wherever Position was left.
            varStore.Position = 0;
            ArmyUID = varStore.GetString() ;
            MainGeneralConfigID = varStore.GetString();
            PlayerUID = varStore.GetString();
            ArmyOwnerCityUID = varStore.GetString();
            MainGeneralLevel = varStore.GetInt();
            MainGeneralGradelevel = varStore.GetInt();
            Soldiers = varStore.GetInt();
            // The name is read with GetWideStr, unlike the other strings, so that column must hold
            // a wide string.
            PlayerName = varStore.GetWideStr();
            
        }
    }

    public class TransferArmyRecord : VirtualObjectRecord<TransferArmyData> {


        public TransferArmyRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_TRANSFER_ARMY_REC) {
            
        }

        protected override void ReadItemData(int row, TransferArmyData item, VarStore varStore) {
            item.SetData(varStore);
        }

        public override void Create() {

        }

        /// <summary>
        /// string.Equals compares ordinally, so the match is case-sensitive. Returns false when
        /// Data is null or empty. Every row checked, and its ArmyUID, must be non-null, because
        /// Equals is called on them directly.
        /// </summary>
        public bool Exists(string ArmyUID) {

            if (Data != null && Data.Count > 0) {
                for (int i = 0; i < Data.Count; i++) {
                    if (Data[i].ArmyUID.Equals(ArmyUID)) {
                        return true;
                    }
                }
            }

            return false;

        }

        public override void Destroy() {
            Destory();
        }

    }
}

/*
 * Chooses between two dialog branches depending on whether an exchange record exists for the
 * current trade house. The trade ID is read from mDialogDataFromOuter.mTradeID, which
 * AutoSelectorHaveTradeNode sets from the trade house at the dialog's position, and the record
 * lookup goes through SearborneTradeDataService.
 */
using Civilization.GameLogic;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.SystemText;

namespace Civilization.GameLogic
{
    public class ActionTradeExchangeCondNode : CDialogNode
    {
        public ActionTradeExchangeCondNode(CDialogTree dialogTree, int dialogID) : base(dialogTree, dialogID)
        {

        }


        public override CDialogNodeState DoAction(int dialogID, ref CDialogNode nextDialogNode)
        {
            DTradeHouseBaseDataSer xmlSer2 = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>();
            Civilization.GameLogic.Service.SearborneTradeDataService tradeService = API.DataService.Get<Civilization.GameLogic.Service.SearborneTradeDataService>();
            // If a service or the dialog data is missing, mState is returned as it was and no
            // branch is taken.
            if (tradeService == null || xmlSer2 == null
                || mDialogTree == null || mDialogTree.mDialogDataFromOuter == null)
            {
                return mState;
            }
            CDialogNode node = null;

            bool bCan = false;
            // Exchange is possible only when the record list exists and holds an entry whose
            // source trade ID matches.
            if (tradeService.mTradeHouseExchangeRecord != null)
            {
                TradeHouseExchangeData data = tradeService.mTradeHouseExchangeRecord.GetDataBySourceTradeID(mDialogTree.mDialogDataFromOuter.mTradeID);
                if (data != null)
                {
                    bCan = true;
                }
            }

            if (bCan)
            {
                {
                    // An option missing from SpecialOptions leaves both mState and node unchanged,
                    // so nothing is inserted.
                    if (mDialogInfo.SpecialOptions.ContainsKey("CanExchange"))
                    {
                        mState = base.DoAction(mDialogInfo.SpecialOptions["CanExchange"], ref node);
                    }
                }


            }
            else
            {
                {
                    if (mDialogInfo.SpecialOptions.ContainsKey("CantExchange"))
                    {
                        mState = base.DoAction(mDialogInfo.SpecialOptions["CantExchange"], ref node);
                    }
                }
            }


            // The chosen node reaches the dialog only through the tree and the
            // Reserved_Message_Define_20 event; the nextDialogNode argument is not set here.
            if (node != null)
            {
                mDialogTree.InsertDialogNode(node);
                Civilization.Core.Var.VarStore vStore = Civilization.Core.Var.VarStore.CreateVarStore();
                vStore.AddObject(node);
                vStore.AddInt((int)mState);
                API.Event.Send(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_20, vStore);
            }
            return mState;
        }

        public override void Destroy()
        {
            base.Destroy();
        }

      


    }
}

/*
 * Shows the welfare exchange red point when some exchange entry still has uses left and none of
 * its parsed award items passes the BeNoStatics check. Init creates and queries an ExchangeRecord.
 * It then reruns FreshData on record changes and on capital, material and resource change events.
 * Destroy removes the three event handlers and destroys the record.
 */
using Civilization.Core.Net;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using System.Collections.Generic;

namespace Civilization.GameLogic.RedPoint
{
    public class WelfareExchangeRedPoint : BaseRedPoint
    {
        protected ExchangeRecord mExchangeRecord;
        public WelfareExchangeRedPoint() : base(RedPointType.RED_TYPE_WELFARE_EXCHANGE)
        {
        }

        public override bool Init()
        {
            mExchangeRecord = new ExchangeRecord();
            mExchangeRecord.QueryData();
            mExchangeRecord.RegistCallback(OnRecordChange);
            API.Event.Add(EventDefine.CapitalRecord_Change, OnCapitalChange);
            API.Event.Add(EventDefine.MaterialInfoDataView_Change, OnMaterialInfoDataChange);
            API.Event.Add(EventDefine.ResourceRecord_Change, OnResourceRecordChange);
            FreshData();
            return true;
        }

        void OnResourceRecordChange(GameLogic.Event.ObjectEvent oEvent)
        {
            FreshData();
        }

        void OnMaterialInfoDataChange(GameLogic.Event.ObjectEvent oEvent)
        {
            FreshData();
        }

        void OnCapitalChange(GameLogic.Event.ObjectEvent oEvent)
        {
            FreshData();
        }
        
        void FreshData()
        {
            // Starts false. Any qualifying entry sets it true, and the loop still runs through the
            // remaining entries.
            Value = false;
            for (int i = 0; i < mExchangeRecord.Data.Count; i++)
            {
                var m = mExchangeRecord.Data[i];
                var can = false;
                if (m != null)
                {
                    // The serializer is looked up for each entry, and entries without exchange
                    // info are skipped.
                    ExChangeInfoSerializer exChangeInfoSerializer = API.Serial.GetXmlSerializer<ExChangeInfoSerializer>(string.Empty);
                    if (exChangeInfoSerializer != null)
                    {
                        var exChangeInfo = exChangeInfoSerializer.GetExChangeInfo(m.ExchangeID);
                        if (exChangeInfo != null)
                        {
                            // Wraps the entry's single NeedAwardId in a list so the shared award
                            // helper can fill listAwardItemDatas.
                            List<string> strings = new List<string>();
                            strings.Add(exChangeInfo.NeedAwardId);
                            List<AwardItemData> listAwardItemDatas = new List<AwardItemData>();
                            AwardItemCellDataModel.GetAwardItemCellData(strings, ref listAwardItemDatas, false);
                            for (int m1=0;m1<listAwardItemDatas.Count;m1++)
                            {
                                AwardItemData itemData = listAwardItemDatas[m1];
                                if (itemData!=null)
                                {
                                    // Any one item passing BeNoStatics rules the whole entry out.
                                    if (AwardItemCellDataModel.BeNoStatics(itemData))
                                    {
                                        can = true;
                                    }
                                }
                            }
                            // For example, MaxTimes 5 and CurrentTimes 3 leave 2 uses, so the
                            // entry counts if no item ruled it out. With 5 of 5 used it never
                            // counts.
                            if (m.MaxTimes - m.CurrentTimes > 0 && !can)
                            {
                                Value = true;
                            }
                        }
                    }
                }
            }
        }

        void OnRecordChange(RecordMode mode, Record<ExchangeItemData> record, ExchangeItemData item, int row)
        {
            FreshData();
        }
        
        public override void Destroy()
        {
            API.Event.Remove(EventDefine.MaterialInfoDataView_Change, OnMaterialInfoDataChange);
            API.Event.Remove(EventDefine.ResourceRecord_Change, OnResourceRecordChange);
            API.Event.Remove(EventDefine.CapitalRecord_Change, OnCapitalChange);
            if (mExchangeRecord != null)
            {
                mExchangeRecord.Destory();
            }
        }
    }
}

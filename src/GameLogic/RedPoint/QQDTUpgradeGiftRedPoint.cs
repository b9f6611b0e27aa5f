/*
 * Shows the upgrade gift red point when some level gift in the first blue jewel module entry has a
 * level the role has reached but the welfare record does not mark as obtained. SetState recomputes
 * this through GetState whenever the draw flag, draw time or level changes, and again on each
 * Update call.
 */
using System.Collections.Generic;
using Civilization.Core.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.RedPoint
{
    /// <summary>
    /// 青狐-达人-升级礼-红点
    /// </summary>
    public class QQDTUpgradeGiftRedPoint : BaseRedPoint
    {
        public QQDTUpgradeGiftRedPoint()
            : base(RedPointType.QQDT_UpgradeGift)
        {
        }

        public override bool Init()
        {
            // SetState itself is bound as the callback, so each property change recomputes the
            // value directly.
            API.Role.BindProp(RolePropName.BJ_IsDrawNewGiftForQQ, SetState);
            API.Role.BindProp(RolePropName.BJ_CurDrawTimeForQQ, SetState);
            API.Role.BindProp(RolePropName.Level, SetState);
             
            SetState();
            return true;
        }

        void OnPropChange()
        {
            SetState();
        }

        bool GetState()
        {
            NWelfareDataService welfareData = API.DataService.Get<NWelfareDataService>();
            DBlueJewelModuleSer ser = API.Serial.GetXmlSerializer<DBlueJewelModuleSer>(string.Empty);
            // A missing serializer, service or record yields false, so the point stays hidden
            // until all three are available.
            if (ser == null || welfareData == null || welfareData.mQQNoteLvRecord == null)
            {
                return false;
            }
             
            bool r = false;
            DBlueJewelModuleInfo[] data = ser.GetData();
            if (data != null && data.Length > 0 && data[0].PlayerLevelGift != null)
            {
                // Each gift's ItemName serves both as the key in the obtained record and as the
                // level the role must reach.
                List<IS_ItemInfo> itemList = data[0].PlayerLevelGift;
                for (int i = 0; i < itemList.Count; i++)
                {
                    bool state = welfareData.mQQNoteLvRecord.Obtained(itemList[i].ItemName);
                    // r is overwritten for each gift, and the loop stops at the first true one.
                    // Example: at role level 30, with gift 10 obtained and gift 20 not, gift 10
                    // gives false and gift 20 gives true and ends the loop.
                    r = (API.Role.Level >= itemList[i].ItemName && !state);
                    if (r)
                        break;
                }
            }
            return r;
        }

        void SetState()
        {
            this.Value = GetState();
        }
      

        public override void Update()
        {
            base.Update();
            SetState();
        }

        void OnQQNoteLVDataRecordChange(RecordMode mode, Record<QQNoteLVData> record, QQNoteLVData item, int row)
        {
             SetState();
        }

        public override void Destroy()
        {
            API.Role.UnBindProp(RolePropName.BJ_IsDrawNewGiftForQQ, SetState);
            API.Role.UnBindProp(RolePropName.BJ_CurDrawTimeForQQ, SetState);
            API.Role.UnBindProp(RolePropName.Level, SetState);
            // The record listener is removed only if the service and its record can still be
            // found.
            NWelfareDataService welfareData = API.DataService.Get<NWelfareDataService>();
            if (welfareData != null && welfareData.mQQNoteLvRecord != null)
            {
                welfareData.mQQNoteLvRecord.UnRegistCallback(this.OnQQNoteLVDataRecordChange);
            }
            base.Destroy();
        }

    }
}

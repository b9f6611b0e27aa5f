/*
 * A MonoBehaviour that shows one talent entry. Init looks up its child widgets and wires the click
 * handler. SetData fills the icon, background and name from a DSuperItemInfo and remembers its ID.
 * A click then opens ItemDetailPanelService for the DFreeTalentItemInfo with that same ID. Init
 * must run before SetData, because SetData writes through the widget fields that Init caches, and
 * Destroy clears listeners and fields and then destroys the GameObject.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Logic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 英雄天赋图标
    /// </summary>
    public class PropTalentIcon : MonoBehaviour
    {
        /// <summary>
        /// 天赋背景
        /// </summary>
        private CRawImage mTalentBG;

        /// <summary>
        /// 天赋图标
        /// </summary>
        private CRawImage mTalentIconImg;
        /// <summary>
        /// 天赋名字
        /// </summary>
        private CText mTalentName;
        private CButton mTalentBtn;
        private string mStrID;

        public PropTalentIcon() { }

        /// <summary>
        /// Caches child widgets by path under this object. A supplied callback replaces the default
        /// detail handler instead of being added beside it, so callers that pass one get no detail
        /// panel. Returns true even when children are missing.
        /// </summary>
        public bool Init(UnityAction call = null)
        {
            mTalentIconImg = API.UITools.GetChild<CRawImage>("Mask/Icon", this.gameObject);
            mTalentBG = API.UITools.GetChild<CRawImage>("Mask/Bg", this.gameObject);
            mTalentName = API.UITools.GetChild<CText>("ResName", this.gameObject);
            mTalentBtn = API.UITools.GetChild<CButton>("Mask/Icon", this.gameObject);

            if (mTalentBtn != null)
            {
                if (call != null)
                {
                    mTalentBtn.onClick.AddListener(call);
                }
                else
                {
                    mTalentBtn.onClick.AddListener(this.OnShowPropDetail);
                }
            }
            return true;
        }

        /// <summary>
        /// 设置图标数据
        /// </summary>
        /// <param name="strID"></param>
        public void SetData(string strID)
        {
            // Resolves the ID to a DSuperItemInfo first; an unknown ID returns early and leaves
            // the icon showing whatever it showed before.
            DSuperItemInfo item = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(strID);
            if (item == null)  return;
            this.SetData(item);
        }

        public void SetData(DSuperItemInfo superItemInfo)
        {
            if (superItemInfo == null) return;
            // Stored for OnShowPropDetail, which looks up the talent detail by this ID only at
            // click time.
            this.mStrID = superItemInfo.ID;
            API.UITools.SetRawImage(mTalentIconImg, ResourceDefine.HeroTalentTreeIconPath, superItemInfo.Icon);
            API.UITools.SetRawImage(mTalentBG, ResourceDefine.HeroTalentTreeIconPath, superItemInfo.ImgBg);
            // Requires Init to have found the ResName child, because mTalentName is used here
            // without a null check.
            this.mTalentName.text = API.Text.GetNameString(superItemInfo.Name);
        }

        public void Destroy()
        {
            if (mTalentBtn != null)
            {
                mTalentBtn.onClick.RemoveAllListeners();
                mTalentBtn = null;
            }
            mTalentIconImg = null;
            mTalentBG = null;
            mTalentName = null;
            // Destroys the whole GameObject at once through Helper.Asset, so the component must
            // not be used after this call.
            Helper.Asset.DestroyImmediate(this.gameObject);
        }

        /// <summary>
        /// 打开详细页面
        /// </summary>
        private void OnShowPropDetail()
        {
            // A click does nothing when this serializer is unavailable or has no entry for mStrID.
            DFreeTalentItemSer freeTalentSer = API.Serial.GetXmlSerializer<DFreeTalentItemSer>(string.Empty);
            if (freeTalentSer != null)
            {
                DFreeTalentItemInfo freeTalentItem = freeTalentSer.GetByID(mStrID);
                if (freeTalentItem != null)
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddObject(freeTalentItem);
                    API.UIService.Open<ItemDetailPanelService>(varStore);
                }
            }
        }
    }
}

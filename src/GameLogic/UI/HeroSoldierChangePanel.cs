/*
 * Panel for switching a hero to the soldier level type held in mSoldierLvType, using mGeneral and
 * mSoldierLvType inherited from HeroSoldierChangeBase. On the change click it walks the hero's
 * free talent books and checks whether each one's SpecSoldierType list accepts the soldier's sub
 * type, either of its soldier types, or -1. If any book does not fit, a confirm box opens and the
 * change is sent only on confirmation; otherwise the SOLDIER_CHANGE event is sent at once.
 */
using UnityEngine.UI;
using UnityEngine.UI.Extends;

using Civilization.Core.Event;
using Civilization.Core.Var;

using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;

using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Adds the change button and the confirm-then-dispatch logic on top of the shared
    /// soldier-change base panel.
    /// </summary>
    public class HeroSoldierChangePanel : HeroSoldierChangeBase
    {
        /// <summary>
        /// Sent with a VarStore holding the hero UID followed by the chosen soldier level type.
        /// </summary>
        public const int SOLDIER_CHANGE = 1001;

        protected Button mbtnChange;
        protected CText mTextUpgrade;

        public HeroSoldierChangePanel() : base("HeroSoldierChangePanel") { }

        public override void OnStart()
        {
            // The button and its label are looked up before base.OnStart runs.
            mbtnChange = GetChild<Button>("btnUnLock");
            mbtnChange.onClick.AddListener(OnClickBtnChangeHandler);

            mTextUpgrade = GetChild<CText>("btnUnLock/Text");
            base.OnStart();
        }

        public override void OnShow(VarStore varStore)
        {
            base.OnShow(varStore);
            // The button label is set again on every show, after the base panel has refreshed.
            mTextUpgrade.text = API.Text.GetUIString("HeroCardInfoPanel_Change");
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (mbtnChange != null)
            {
                mbtnChange.onClick.RemoveListener(OnClickBtnChangeHandler);
                mbtnChange = null;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Does nothing without a General; if any service or serializer is missing, the book checks
        /// are skipped and the change is sent directly.
        /// </summary>
        private void OnClickBtnChangeHandler()
        {
            if (mGeneral != null)
            {
                var soldierLvTypeSerializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
                var subSoldierTypeInfoSer = API.Serial.GetXmlSerializer<DSubSoldierTypeInfoSer>();
                var soldierEvoSerializer = API.Serial.GetXmlSerializer<DSoldierEvoSer>();
                var talentItemSer = API.Serial.GetXmlSerializer<DFreeTalentItemSer>();
                var TalentService = API.DataService.Get<HeroTalentDataService>();
                if (TalentService != null && talentItemSer != null &&  soldierLvTypeSerializer != null
                    && subSoldierTypeInfoSer != null && soldierEvoSerializer != null)
                {
                    var freeTalentDataList = TalentService.GetFreeTalentData(mGeneral.objIndex);
                    if (freeTalentDataList != null && freeTalentDataList.Count > 0)
                    {
                        for (int i = 0; i < freeTalentDataList.Count; i++)
                        {
                            var item = talentItemSer.GetByID(freeTalentDataList[i].talentBookID);
                            if (item != null)
                            {
                                bool canUse = false;
                                SoldierLvTypeInfo soldierLvTypeInfo = null;
                                DSubSoldierTypeInfo subSoldierTypeInfo = null;
                                // This lookup does not depend on the book, so every iteration
                                // resolves the same soldier info: the upgrade row's SoldierLvType
                                // when mSoldierLvType is an upgrade target, otherwise
                                // mSoldierLvType itself.
                                var levoData = soldierEvoSerializer.GetUpgradeByTargetSoldierLvType(mSoldierLvType);
                                if (levoData != null)
                                {
                                    soldierLvTypeInfo = soldierLvTypeSerializer.GetSoldierInfoByType(levoData.SoldierLvType);
                                }
                                else
                                {
                                    soldierLvTypeInfo = soldierLvTypeSerializer.GetSoldierInfoByType(mSoldierLvType);
                                }

                                // A -1 entry accepts every soldier type.
                                if (item.SpecSoldierType.Contains(-1))
                                {
                                    canUse = true;
                                }
                                if (soldierLvTypeInfo != null)
                                {
                                    subSoldierTypeInfo = subSoldierTypeInfoSer.GetInfoBySubSoldierType(soldierLvTypeInfo.SubType);
                                    if (item.SpecSoldierType.Contains(soldierLvTypeInfo.SubType))
                                    {
                                        canUse = true;
                                    }
                                }
                                if (subSoldierTypeInfo != null)
                                {
                                    // Example: a book listing {3} fits a soldier whose sub type is
                                    // 5 but whose SoldierType1 is 3.
                                    if (item.SpecSoldierType.Contains(subSoldierTypeInfo.SoldierType2)
                                        || item.SpecSoldierType.Contains(subSoldierTypeInfo.SoldierType1))
                                    {
                                        canUse = true;
                                    }
                                }
                                
                                // The first book that fits none of the checks opens an OK/Cancel
                                // box with SureChangeSoldierType as callback and returns, so the
                                // remaining books are not checked.
                                if (!canUse)
                                {
                                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_SureChangeSoldier"),
                                        MessageBoxType.OK_CANCEL, SureChangeSoldierType);
                                    return;
                                }
                            }        
                        }
                    }
                }

                // 如当前不装备技能 只有兵种可用 不弹框提示
                SureChangeSoldierType(null);
            }
        }

        /// <summary>
        /// The VarStore passed by the message box callback is ignored; the payload is built from
        /// the current hero and soldier type.
        /// </summary>
        private void SureChangeSoldierType(VarStore var)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(mGeneral.strUID);
            varStore.AddInt(mSoldierLvType);

            DispatchEvent(new UIEvent(SOLDIER_CHANGE, varStore));
        }
    }
}

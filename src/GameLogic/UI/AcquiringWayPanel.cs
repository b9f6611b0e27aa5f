/*
 * Shows how a hero, skill material, soldier or hero evolution card can be obtained, and sends the
 * Go button to the matching screen. OnShow starts an asynchronous load of the HeroItem prefab and
 * passes the caller's VarStore along as callback data. OnLoadHero creates the item and switches on
 * slot 0 to one Show method. That method reads slot 1, fills the four texts and the item, and
 * records mAcquirGetWay. OnClickGo later reads mAcquirGetWay, plus the two soldier level fields
 * for the map case, so a Show method must have run for Go to act on the current content.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Core.Event;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.UI
{
    public class AcquiringWayPanel : IPanel
    {
        private CText mNameTxt;
        private CText mLockInfoTxt;
        private CText mDescTxt;
        private CText mGetWayTxt;
        private Button mbtnClose;
        private Button mbtnGo;
        private HeroItem mHeroItem;
        private RectTransform mHeroItemPos;

        /// <summary>
        /// Records which of the four kinds the last completed load displayed; it is assigned only
        /// inside the OnLoadHero switch.
        /// </summary>
        private AcquirType mAcquirType;
        /// <summary>
        /// Chooses what OnClickGo opens. Each Show method assigns it, and ShowSoldierInfo may
        /// assign it several times, where the last assignment wins.
        /// </summary>
        private AcquirGetWay mAcquirGetWay;

        /// <summary>
        /// Soldier level type taken from slot 1 for the Soldier kind; sent to the research panel
        /// when no evolution target was recorded.
        /// </summary>
        private int mSoldierLvType;
        /// <summary>
        /// Level type of an evolution whose second consume item drops on the map; ShowSoldierInfo
        /// sets it to 0 first.
        /// </summary>
        private int mTargetEvoSoldierLvType;

        public AcquiringWayPanel() : base("AcquiringWayPanel", true)
        {
        }

        /// <summary>
        /// Finds child controls by hierarchy path and wires both buttons; OnDestroy removes these
        /// same method delegates, so the handlers must stay the same methods.
        /// </summary>
        public override void OnStart()
        {
            mbtnGo = GetChild<Button>("Area/UnlockInfo/BtnGo");
            mbtnGo.onClick.AddListener(OnClickGo);

            mbtnClose = GetChild<Button>("Area/Close");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mNameTxt = GetChild<CText>("Area/ShowInfo/imgNameBg/Text");
            mLockInfoTxt = GetChild<CText>("Area/ShowInfo/txtLockInfo");
            mDescTxt = GetChild<CText>("Area/ShowInfo/txtDesc");
            mGetWayTxt = GetChild<CText>("Area/UnlockInfo/Text");
            mHeroItemPos = GetChild<RectTransform>("Area/ShowInfo/HeroItemPos");
        }

        /// <summary>
        /// Slot 0 must hold the AcquirType and slot 1 its payload. With an empty store nothing
        /// loads and the texts keep whatever the previous show left.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();

            if (varStore.GetCount() >= 1)
            {
                Helper.Asset.LoadAssetAsync(Define.ResourceDefine.HeroItemPath + "HeroItem",
                    OnLoadHero, varStore);
            }
        }


        /// <summary>
        /// Runs when the prefab load completes and does nothing if the asset is not a GameObject,
        /// the store is missing or the anchor was never found.
        /// </summary>
        private void OnLoadHero(Object oAsset, string strFileName, VarStore varStore)
        {
            GameObject pAsset = oAsset as GameObject;
            if (pAsset == null || varStore == null || mHeroItemPos == null)
            {
                return;
            }

            GameObject pGo = GameObject.Instantiate(pAsset);
            if (pGo != null)
            {
                RectTransform pRect = pGo.GetComponent<RectTransform>();
                // Position and scale are reset after reparenting so the item sits at the anchor's
                // origin at unit size whatever transform the prefab was saved with.
                pRect.SetParent(mHeroItemPos);
                pRect.anchoredPosition3D = Vector3.zero;
                pRect.localScale = Vector3.one;

                // HeroItem is attached at runtime and must be initialised before any SetData or
                // SetSkillData call below.
                mHeroItem = pGo.AddComponent<HeroItem>();
                mHeroItem.Init();

                // A type value that matches no case leaves the item blank and keeps mAcquirGetWay
                // from the previous show.
                switch ((AcquirType)varStore.GetInt(0))
                {
                    case AcquirType.Hero:
                        mAcquirType = AcquirType.Hero;
                        ShowHeroInfo(varStore);
                        break;
                    case AcquirType.Skill:
                        mAcquirType = AcquirType.Skill;
                        ShowSkill(varStore);
                        break;
                    case AcquirType.Soldier:
                        mAcquirType = AcquirType.Soldier;
                        ShowSoldierInfo(varStore);
                        break;
                    case AcquirType.HeroEvoCard:
                        mAcquirType = AcquirType.HeroEvoCard;
                        ShowHeroEvoCardInfo(varStore);
                        break;
                }
            }
        }

        /// <summary>
        /// Slot 1 is a color value, and HeroManager supplies the skill material for that color. The
        /// get-way is fixed to PubRecruit, and the lock text is cleared.
        /// </summary>
        private void ShowSkill(VarStore varStore)
        {
            int nColor = varStore.GetInt(1);
            mAcquirGetWay = AcquirGetWay.PubRecruit;

            mNameTxt.text = API.Text.GetUIString("UI_AcquiringWay_04");
            mLockInfoTxt.text = string.Empty;
            mDescTxt.text = API.Text.GetUIString("UI_AcquringWay_LockTips_3_0");
            mGetWayTxt.text = API.Text.GetUIString("UI_AcquringWay_GetWay_3");

            // The serializer is only null-checked. When it is missing the item stays unset while
            // the texts are still filled.
            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            if (heroSerializer != null)
            {
                HeroInfo skill = HeroManager.Instance.GetSkillUpMatByColor(nColor);
                if (skill != null)
                {
                    mHeroItem.SetSkillData(skill);
                }
            }
        }

        private void ShowHeroEvoCardInfo(VarStore varStore)
        {
            // Assigned before the null check, so Go still opens the welfare page even when slot 1
            // holds no General.
            mAcquirGetWay = AcquirGetWay.HeroWelfare;
            General generalInfo = varStore.GetObject(1) as General;
            if (generalInfo == null)
            {
                return;
            }

            // Lock texts change only while GeneralInfoService runs; IsHadByID chooses between the
            // _0 and _1 key variants of both strings.
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                bool bIsLock = API.DataService.Get<GeneralInfoService>().IsHadByID(generalInfo.strID);
                mLockInfoTxt.text = API.Text.GetUIString(bIsLock ? "UI_AcquringWay_LockState_0" : "UI_AcquringWay_LockState_1", API.Text.GetUIString("EvolveCard"));
                mDescTxt.text = API.Text.GetUIString(bIsLock ? "UI_AcquringWay_LockTips_4_1" : "UI_AcquringWay_LockTips_4_0");
            }

            // The key is built from the general's color: nColor 4 gives "HeroEvoCard4_GetWayDesc".
            mGetWayTxt.text = API.Text.GetUIString(API.StringHelper.StringBuilder("HeroEvoCard", generalInfo.nColor.ToString(), "_GetWayDesc"));

            mNameTxt.text = API.Text.GetUIString("EvolveCard");

            if (generalInfo != null)
            {
                mHeroItem.SetData(generalInfo);
            }
        }

        /// <summary>
        /// Follows the same flow as the evolution card, but the get-way is PubRecruit and the
        /// get-way text is keyed per hero: strID X gives "X_GetWayDesc".
        /// </summary>
        private void ShowHeroInfo(VarStore varStore)
        {
            mAcquirGetWay = AcquirGetWay.PubRecruit;
            General generalInfo = varStore.GetObject(1) as General;
            if (generalInfo == null)
            {
                return;
            }

            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                bool bIsLock = API.DataService.Get<GeneralInfoService>().IsHadByID(generalInfo.strID);
                mLockInfoTxt.text = API.Text.GetUIString(bIsLock ? "UI_AcquringWay_LockState_0" : "UI_AcquringWay_LockState_1", API.Text.GetUIString("UI_AcquiringWay_02")); ;
                mDescTxt.text = API.Text.GetUIString(bIsLock ? "UI_AcquringWay_LockTips_1_1" : "UI_AcquringWay_LockTips_1_0"); ;
            }

            mGetWayTxt.text = API.Text.GetUIString(API.StringHelper.StringBuilder(generalInfo.strID, "_GetWayDesc"));

            mNameTxt.text = API.Text.GetUIString("UI_AcquiringWay_02");
            if (generalInfo != null)
            {
                mHeroItem.SetData(generalInfo);
            }
        }

        /// <summary>
        /// Slot 1 is a soldier level type. The card name starts as that level's ConsumeItem and is
        /// replaced by the first consume item of the evolution that targets this level, if one
        /// exists. Ownership and the get-way are then decided from that card name. If a resource
        /// block yields it, the get-way is Map. Otherwise it is NationShop or PubRecruit, and an
        /// evolution consuming the card first is checked for a second item found on the map.
        /// </summary>
        private void ShowSoldierInfo(VarStore varStore)
        {
            int nLimitSolider = varStore.GetInt(1);
            mSoldierLvType = nLimitSolider;
            // Cleared before any early return, so a target found for an earlier soldier cannot
            // reach OnClickGo.
            mTargetEvoSoldierLvType = 0;
            DSoldierEvoSer soldierEvoSer = API.Serial.GetXmlSerializer<DSoldierEvoSer>();
            SoldierSubTypeLvSerializer soldierSubTypeLvSer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            // Without both tables the method returns before touching any text or the item.
            if (soldierSubTypeLvSer == null || soldierEvoSer == null)
            {
                return;
            }

            SoldierLvTypeInfo soldierLvType = soldierSubTypeLvSer.GetSoldierInfoByType(nLimitSolider);
            if (soldierLvType == null)
            {
                return;
            }

            string strName = soldierLvType.ConsumeItem;
            DSoldierEvoSer pSoldierEvoSer = API.Serial.GetXmlSerializer<DSoldierEvoSer>();
            if (pSoldierEvoSer != null)
            {
                // The evolution that produces this level; its first consume item is the card
                // actually needed, and it overrides the level's own ConsumeItem.
                DSoldierEvoInfo pSoldierEvoInfo = pSoldierEvoSer.GetUpgradeByTargetSoldierLvType(soldierLvType.SoldierLvType);
                if (pSoldierEvoInfo != null && pSoldierEvoInfo.ConsumeItem.Count > 0)
                {
                    strName = pSoldierEvoInfo.ConsumeItem[0].ItemName;
                }
            }

            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                // Ownership is checked by card name here rather than by a general ID.
                bool bIsLock = API.DataService.Get<GeneralInfoService>().IsHadByID(strName);
                mLockInfoTxt.text = API.Text.GetUIString(bIsLock ? "UI_AcquringWay_LockState_0" : "UI_AcquringWay_LockState_1", API.Text.GetUIString("UI_AcquiringWay_03"));
                mDescTxt.text = API.Text.GetUIString(bIsLock ? "UI_AcquringWay_LockTips_2_1" : "UI_AcquringWay_LockTips_2_0");
            }

            mNameTxt.text = API.Text.GetUIString("UI_AcquiringWay_03");

            ResourcesBlockSerializer pResourceSer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
            if (pResourceSer != null)
            {
                // A resource block that yields the card makes the map the get-way, and that
                // block's Remark key fills the get-way text.
                ResourcesblockInfo pResourceInfo = pResourceSer.GetRscByCard(strName);
                if (pResourceInfo != null)
                {
                    mAcquirGetWay = AcquirGetWay.Map;
                    mGetWayTxt.text = API.Text.GetUIString("UI_AcquringWay_GetWay_2_1", API.Text.GetUIString(pResourceInfo.Remark));
                }
                else
                {
                    // A color value of 5 selects NationShop; every other value selects PubRecruit.
                    if (soldierLvType.Color == 5)
                    {
                        mAcquirGetWay = AcquirGetWay.NationShop;
                    }
                    else
                    {
                        mAcquirGetWay = AcquirGetWay.PubRecruit;
                    }
                    // Looks for an evolution whose first consume item is this card. When it has a
                    // second item that some resource block yields, the get-way becomes Map and the
                    // evolution's level type is kept for the research panel.
                    DSoldierEvoInfo pDSoldierEvoInfo = soldierEvoSer.GetByUpConsumeItem1(strName);
                    if (pDSoldierEvoInfo != null && pDSoldierEvoInfo.ConsumeItem != null && pDSoldierEvoInfo.ConsumeItem.Count > 1)
                    {
                        mTargetEvoSoldierLvType = pDSoldierEvoInfo.SoldierLvType;
                        pResourceInfo = pResourceSer.GetRscByCard(pDSoldierEvoInfo.ConsumeItem[1].ItemName);
                        if (pResourceInfo != null)
                        {
                            mAcquirGetWay = AcquirGetWay.Map;
                            mGetWayTxt.text = API.Text.GetUIString("UI_AcquringWay_GetWay_2_1", API.Text.GetUIString(pResourceInfo.Remark));
                        }
                    }

                    mGetWayTxt.text = API.Text.GetUIString(API.StringHelper.StringBuilder(strName, "_GetWayDesc"));
                }
            }

            // The item is filled from the level info even when the resource serializer is missing.
            mHeroItem.SetData(soldierLvType, false, false);
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes exactly the listeners added in OnStart before the base teardown runs.
        /// </summary>
        public override void OnDestroy()
        {
            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }

            if (mbtnGo != null)
            {
                mbtnGo.onClick.RemoveListener(OnClickGo);
                mbtnGo = null;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// The panel does not close itself; it dispatches a ClosePanel UIEvent for a listener to
        /// act on.
        /// </summary>
        protected void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent((int)UIClickEventType.ClosePanel));
        }

        /// <summary>
        /// Acts on the get-way recorded by the last Show method.
        /// </summary>
        protected void OnClickGo()
        {
            switch (mAcquirGetWay)
            {
                case AcquirGetWay.HeroWelfare:
                    {
                        VarStore param = VarStore.CreateVarStore();
                        // Opens the welfare panel on the hero activation page, with an empty
                        // string as its second parameter.
                        param.AddInt((int)WelfarePanelService.PanelType.PanelType_HeroActivation);
                        param.AddString(string.Empty);
                        API.UIService.Open<WelfarePanelService>(param);
                        break;
                    }
                case AcquirGetWay.Map:
                    // Unless the current scene type is MainScene, moves to the world scene at the
                    // main city position first.
                    if(Civilization.GameLogic.Manager.SceneManager.SceneType.MainScene != API.Scene.CurSceneType)
                        API.CommonUI.GotoWorldScene(API.Role.MainCityPos.x, API.Role.MainCityPos.y);

                    // Closes each hero, army and formation panel that is running, including this
                    // one, before research opens. Each close is guarded by StateRunning.
                    if (API.UIService.StateRunning<HeroSoldierInfoPanelService>())
                    {
                        API.UIService.Close<HeroSoldierInfoPanelService>();
                    }
                    
                    if (API.UIService.StateRunning<HeroCardAdvancePanelService>())
                    {
                        API.UIService.Close<HeroCardAdvancePanelService>();
                    }

                    if (API.UIService.StateRunning<HeroCardsPanelService>())
                    {
                        API.UIService.Close<HeroCardsPanelService>();
                    }

                    if (API.UIService.StateRunning<HeroCardsPanelService>())
                    {
                        API.UIService.Close<HeroCardsPanelService>();
                    }

                    if (API.UIService.StateRunning<HeroCardInfoPanelService>())
                    {
                        API.UIService.Close<HeroCardInfoPanelService>();
                    }
                    
                    if (API.UIService.StateRunning<AcquiringWayPanelService>())
                    {
                        API.UIService.Close<AcquiringWayPanelService>();
                    }
                    
                    if (API.UIService.StateRunning<ArmyPanelService>())
                    {
                        API.UIService.Close<ArmyPanelService>();
                    }
                    
                    if (API.UIService.StateRunning<FormationService>())
                    {
                        API.UIService.Close<FormationService>();
                    }
                   
                    // Research panel parameters: slot 0 is the SoldierUnlock type and slot 1 is a
                    // soldier level type.
                    VarStore param3 = VarStore.CreateVarStore();
                    param3.AddInt((int)ResearchPanelService.ResType.SoldierUnlock);
                    // Zero means no evolution target was found, so the shown soldier level is used
                    // instead. The value is reset on each soldier show.
                    if(mTargetEvoSoldierLvType != 0)
                    {
                        param3.AddInt(mTargetEvoSoldierLvType);
                    }
                    else
                    {
                        param3.AddInt(mSoldierLvType);
                    }

                    API.UIService.Open<ResearchPanelService>(param3);

                    break;
                case AcquirGetWay.PubRecruit:
                    // Main city data is opened first when not running, then the recruit panel.
                    if (!API.DataService.StateRunning<MainCityDataService>())
                    {
                        API.DataService.Open<MainCityDataService>();
                    }
                    API.UIService.Open<PubRecruitPanelService>();
                    break;
                case AcquirGetWay.NationShop:
                    {
                        // The shop opens only when GuildState is 2 or more; otherwise a message
                        // box with an OK button is shown.
                        if(API.Role.GuildState >= 2)
                            API.UIService.Open<CountryShopPanelService>();
                        else
                        {
                            string sContent = API.Text.GetUIString("CountryShopPanel016");
                            API.CommonUI.ShowMsgBox(sContent, MessageBoxType.OK);
                        }

                    }
                    break;

            }
        }
    }
}

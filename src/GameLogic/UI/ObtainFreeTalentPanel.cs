/*
 * Shows one free talent for viewing. OnShow reads a talent ID from slot 0 of the passed VarStore
 * and fills the detail list through ShowDetails. It then sets the name, icon, background and star
 * row from the item info lookup. ShowDetails gathers the talent's learn conditions into
 * TalentLearnDetailData rows and hands them to ShowDetail, which replaces the contents of the
 * looped scroll. OnStart must run first, because it binds every widget these methods write to, and
 * both the OK and cancel paths only close the panel's service.
 */
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Civilization.GameLogic.Define;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{

    public class ObtainFreeTalentPanel : IPanel
    {
        public ObtainFreeTalentPanel() : base("ObtainFreeTalentPanel", true)
        {
        }

        public const int ShowedEventID = 2000;

        //关闭按钮 
        CButton mCloseBtn;
        //关闭按钮 
        CButton mCancelBtn;
        private CButton mOkBtn;

        private CText mOkText;


        CRawImage mSelIcon;

        CRawImage mSelTalentBg;

        CImage mSelIconImg;

        GameObject mStarsObj;

        CText mTalentNameTxt;

        LoopVerticalScrollRect mDetailScroll;

        public override void OnStart()
        {
            // Cancel and Close are null-checked and both call CancelBtnClick; the OK button and
            // the remaining widgets are bound directly.
            mCancelBtn = GetChild<CButton>("cancel");
            if (mCancelBtn != null)
            {
                mCancelBtn.onClick.AddListener(CancelBtnClick);
            }

            mCloseBtn = GetChild<CButton>("Close");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(CancelBtnClick);
            }
            mOkBtn = GetChild<CButton>("sure");
            mOkBtn.onClick.AddListener(OkBtnClick);
            mOkText = GetChild<CText>("sure/Lable");

            // Icon2 (a sprite image) and Icon (a raw image) share the same spot; OnShow activates
            // exactly one of them depending on the icon name.
            mSelIconImg = GetChild<CImage>("Icon/Mask/Icon2");
            mSelIcon = GetChild<CRawImage>("Icon/Mask/Icon");
            mSelTalentBg = GetChild<CRawImage>("Icon/Mask/Bg");
            mStarsObj = this.GetChild("Icon/stars");
            mTalentNameTxt = GetChild<CText>("Icon/Name");

            mDetailScroll = GetChild<LoopVerticalScrollRect>("ContentScroll");
            // Each filled object becomes a TalentLearnDetailCell, so ShowDetail must be given
            // TalentLearnDetailData items.
            mDetailScroll.SetCellClass<TalentLearnDetailCell>();
        }

        private string talentID;

        public override void OnShow(VarStore varStore = null)
        {
            // base.OnShow gets no argument; the VarStore is read only here, and without one
            // nothing on the panel is refreshed, so the previous contents stay.
            base.OnShow();
            if (varStore != null)
            {
                talentID = varStore.GetString(0);

                // 根据传入参数 设置具体的数值
                ShowDetails(talentID);

                // The HeroSerializer only gates this block. The displayed info comes from the
                // SuperItemSer lookup by the same talent ID, so a missing serializer or an unknown
                // ID leaves name and icons unchanged.
                HeroSerializer talentSer = API.Serial.GetSerializer<HeroSerializer>();
                if (talentSer != null)
                {
                    DSuperItemInfo dHeroInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(talentID);
                    if (dHeroInfo != null)
                    {
                        mTalentNameTxt.text = API.Text.GetUIString("UI_FreeTalent_13", API.Text.GetNameString(dHeroInfo.Name));

                        // Icon names containing "SkillType_" are set as a sprite on the CImage;
                        // any other name is loaded as a texture from the talent tree icon path
                        // into the raw image.
                        if (dHeroInfo.IconPic.Contains("SkillType_"))
                        {
                            mSelIconImg.gameObject.SetActive(true);
                            mSelIcon.gameObject.SetActive(false);

                            mSelIconImg.ChangeSprite(dHeroInfo.IconPic);
                        }
                        else
                        {
                            mSelIcon.gameObject.SetActive(true);
                            mSelIconImg.gameObject.SetActive(false);
                            API.UITools.SetRawImage(mSelIcon, ResourceDefine.HeroTalentTreeIconPath, dHeroInfo.IconPic, "default", false);
                        }

                        API.UITools.SetRawImage(mSelTalentBg, ResourceDefine.HeroTalentTreeIconPath, dHeroInfo.ImgBg, "default", false);

                        if (mStarsObj != null)
                        {
                            // Hides star children from index Color through 4: with Color 3,
                            // children 3 and 4 are turned off and children 0 to 2 keep their
                            // current state.
                            for (int j = dHeroInfo.Color; j < 5; j++)
                            {
                                if (mStarsObj.transform.GetChild(j) != null)
                                    mStarsObj.transform.GetChild(j).gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据条件来判定显示内容
        /// </summary>
        public void ShowDetails(string talentID)
        {
            // All five serializers must exist; if any is missing the method returns before
            // touching the scroll, so the previous detail rows stay.
            SoldierSubTypeLvSerializer soldierSubTypeLvSer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            var dSoldiersubSer = API.Serial.GetXmlSerializer<DSubSoldierTypeInfoSer>();
            var dFreeTalentItemSer = API.Serial.GetXmlSerializer<DFreeTalentItemSer>();
            var dSoldierEvoSer = API.Serial.GetXmlSerializer<DSoldierEvoSer>();
            HeroSerializer talentSer = API.Serial.GetSerializer<HeroSerializer>();

            if (dFreeTalentItemSer == null || dSoldiersubSer == null || talentSer == null || soldierSubTypeLvSer == null || dSoldierEvoSer == null)
                return;

            // Always a one-element array; GetByID may put null in it, which the element null
            // check below catches.
            DFreeTalentItemInfo[] itemInfo = { dFreeTalentItemSer.GetByID(talentID) };

            if (itemInfo[0] == null)
                return;

            for (int i = 0; i < itemInfo.Length; i++)
            {
                // The remaining count is the player's material card count for this item ID, and
                // the learnable amount is set to the same number.
                int restBookAmount = GetRestTalentItemCount(itemInfo[i].ID);

                int couldLearntAmount = restBookAmount;
                // Color comes from the hero table entry with the same ID as the free talent item;
                // an ID missing there skips building the rows entirely.
                HeroInfo talentInfo = talentSer.GetHeroInfoByHeroId(itemInfo[i].ID);
                if (talentInfo == null)
                    continue;
                FreeTalentPointCellData pointCell = new FreeTalentPointCellData();

                pointCell.type = FreeTalentPointCellData.FreeTalentPointCellDataType.ToLearn;
                pointCell.pointIndex = i;

                pointCell.couldLearntAmount = couldLearntAmount;
                pointCell.restBookAmount = restBookAmount;

                pointCell.dfreeItemInfo = itemInfo[i];
                pointCell.color = talentInfo.Color;

                // The condition flags are set to true, so each condition string is built in its
                // plain form with the item's learn level or soldier list inserted.
                pointCell.learnLvCond = true;
                pointCell.learnLvCondStr = API.Text.GetUIString("UI_FreeTalent_04", pointCell.dfreeItemInfo.LearnLevel);
                if (!pointCell.learnLvCond)
                {
                    pointCell.learnLvCondStr = API.Text.GetUIString("StaticsFontColorRed2", pointCell.learnLvCondStr);
                }

                pointCell.soldierTypeCond = true;
                pointCell.soldierTypeCondStr = API.Text.GetUIString("UI_FreeTalent_05", GetSoldierContent(pointCell.dfreeItemInfo));
                if (!pointCell.soldierTypeCond)
                {
                    pointCell.soldierTypeCondStr = API.Text.GetUIString("StaticsFontColorRed2", pointCell.soldierTypeCondStr);
                }

                pointCell.learnAmountCond = true;

                pointCell.learntSameTypeOrColor5Cond = true;

                // Row order is fixed: centered description, right-aligned title, level condition,
                // soldier-type condition, then a diamond-bulleted note, five rows in all.
                List<TalentLearnDetailData> dataList = new List<TalentLearnDetailData>();
                dataList.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Desc, API.StringHelper.StringBuilder(API.Text.GetUIString(pointCell.dfreeItemInfo.Des)), TextAnchor.UpperCenter));
                dataList.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Title, API.Text.GetUIString("UI_FreeTalent_02"), TextAnchor.UpperRight));
                dataList.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Desc, pointCell.learnLvCondStr, TextAnchor.UpperRight));
                dataList.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Desc, pointCell.soldierTypeCondStr, TextAnchor.UpperRight));
                dataList.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Desc, API.StringHelper.StringBuilder("◆", API.Text.GetUIString("UI_ObtainFreeTalent01")), TextAnchor.UpperRight));
                // ShowDetail clears before filling, and the array has one element, so exactly one
                // row set ends up shown.
                ShowDetail(dataList);
            }
          
        }

        public void ShowDetail(List<TalentLearnDetailData> dataList)
        {
            if (mDetailScroll == null)
                return;
            // Cells are cleared first so rows from a previously shown talent do not remain under
            // the new ones.
            mDetailScroll.ClearCells(false);
            mDetailScroll.SetObjectsToFill(new ArrayList(dataList));
        }

        /// <summary>
        /// 获取士兵类型限制内容
        /// </summary>
        private string GetSoldierContent(DFreeTalentItemInfo talentItemInfo)
        {
            // Returns an empty string for a null item or null soldier list; an empty list also
            // yields empty text because the loop never runs.
            if (talentItemInfo == null || talentItemInfo.SpecSoldierType == null)
                return string.Empty;

            string soldierContent = string.Empty;
            for (int i = 0; i < talentItemInfo.SpecSoldierType.Count; i++)
            {
                // Each name comes from a name key formed by appending the soldier type to
                // "SoldierUpgrade"; names after the first are joined with "、", so types A and B
                // give "nameA、nameB".
                string nameContent = API.Text.GetNameString(API.StringHelper.StringBuilder("SoldierUpgrade", talentItemInfo.SpecSoldierType[i]));
                if (i > 0)
                {
                    soldierContent = API.StringHelper.StringBuilder(soldierContent, "、", nameContent);
                }
                else
                {
                    soldierContent = nameContent;
                }
            }

            return soldierContent;
        }

        private int GetRestTalentItemCount(string itemID)
        {
            return API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(itemID);
        }

        void CancelBtnClick()
        {
            API.UIService.Close<ObtainFreeTalentPanelService>();
        }

        void OkBtnClick()
        {
            // Confirming does the same as cancelling: it closes the panel's service.
            API.UIService.Close<ObtainFreeTalentPanelService>();
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Listeners are detached before the base teardown so the buttons no longer call into
            // this panel, and the detail scroll is emptied.
            if (mCancelBtn != null)
            {
                mCancelBtn.onClick.RemoveAllListeners();
            }

            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveAllListeners();
                mCloseBtn = null;
            }

            if (mOkBtn != null)
            {
                mOkBtn.onClick.RemoveListener(OkBtnClick);
            }

            if (mDetailScroll != null)
            {
                mDetailScroll.ClearCells(false);
                mDetailScroll = null;
            }
            base.OnDestroy();
        }
    }
}

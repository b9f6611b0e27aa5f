/*
 * Shows one hero's detail sub-panel. It fills stats, level, stamina, troop count, skill, talent
 * tree, equipment and red-point markers from a General, and lists the hero's soldier types in a
 * looping scroll list. Open reads the General and a HeroCardPhoto.Type from a VarStore.
 * SetHeroPropInfo stores the General in mGeneral and refreshes the soldier list, talent, equipment
 * and skill in turn, and a cell selection flows through SetCurSoldierInfo into the left-hand
 * soldier details and the formation sub-panel. Most buttons do not act here but dispatch UIEvent
 * codes carrying mGeneral to the owning panel, or open another service panel. OnStart must run
 * before Open, because the refresh methods write into the widget fields it caches.
 */
using Civilization.Lanuch.SystemText;
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

using Civilization.Core.Event;
using Civilization.Core.UI;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;


using Civilization.Core.Var;

using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;

using Civilization.Core.Helpers;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Sub-panel controller that holds widget references and the currently shown hero and selected
    /// soldier; all of its state lives in the fields below and is shared by the refresh methods and
    /// click handlers.
    /// </summary>
    public class HeroInfoSubUI : ISubUI
    {
        /// <summary>
        /// Hero being displayed; assigned only in SetHeroPropInfo and nulled by ClearData, and read
        /// by nearly every refresh and click handler.
        /// </summary>
        protected General mGeneral = null;
        /// <summary>
        /// Soldier whose details fill the left-hand soldier area; set in SetCurSoldierInfo and used
        /// by the function, change, detail buttons and the soldier red point.
        /// </summary>
        protected Soldier mSelSoldier = null;
        /// <summary>
        /// Row position of the last selection; starts at 0, so RefreshSoldierTypeScroll treats the
        /// first row as selected when nothing else matches.
        /// </summary>
        protected int mSelSoldierIndex = 0;
        /// <summary>
        /// Config row for mSelSoldier's type, looked up in SetCurSoldierInfo; supplies colour,
        /// sub-type, level and attack/defence bonuses.
        /// </summary>
        protected SoldierLvTypeInfo mSelSoldierSubInfo = null;
        /// <summary>
        /// Soldier list behind the scroll; replaced by ShowAllSoldierInfo or rebuilt from config by
        /// ShowIlluSoldierInfo, and RefreshSoldierTypeScroll does nothing while it is null.
        /// </summary>
        protected Soldier[] mSoldiers = new Soldier[0];

        /// <summary>
        /// Where the hero card was opened from; CARD enables red points and the breakthrough label,
        /// while other types switch the soldier list to the config-built handbook list and change
        /// what the skill button sends.
        /// </summary>
        HeroCardPhoto.Type mFromType = HeroCardPhoto.Type.CARD;
        protected CRawImage rawBG1 = null;
        protected Button mHeroSuitNameBtn = null;
        protected CText mHeroSuitNameTxt = null;
        protected CText mHeroLvTxt = null;
        protected Slider mHeroEXPSlider = null;
        protected CText mHeroEXPTxt = null;
        protected Slider mHeroStaminaSlider = null;
        protected CText mHeroStaminaTxt = null;
        protected Slider mHeroSoldierAmountSlider = null;
        protected CText mHeroSoldierAmountTxt = null;

        /// <summary>
        /// Attribute widgets: each Value label shows the total or "base+bonus", each plus label
        /// shows the growth value from the prop pack, and each icon opens a detail view for that
        /// attribute.
        /// </summary>
        CText mattackValue = null;
        CText mattackplus = null;
        CButton mattackIcon = null;
        CText mdefendValue = null;
        CText mdefendplus = null;
        CButton mdefendIcon = null;
        CText mdevelopValue = null;
        CText mdevelopplus = null;
        CButton mdevelopIcon = null;
        CText mpoliticsValue = null;
        CText mpoliticsplus = null;
        CButton mpoliticsIcon = null;

        CText mSoldierNameTxt = null;
        CButton mSoldierFunBtn = null;
        CButton mSoldierChangeBtn = null;

        CButton mSoldierDetailBtn = null;
        CButton mHeroLvUpBtn = null;
        CText mSoldierAtkTxt = null;
        CText mSoldierDefTxt = null;
        CText mSoldierInformationTxt = null;
        CButton mSoldierObtainSourceBtn = null;

        GameObject mHeroInfoObj = null;
        CanvasGroup mInfoCanvasGroup = null;
        UTweenAlpha mInfoAlphaTween = null;
        CanvasGroup mMainCanvasGroup = null;
        UTweenAlpha mMainAlphaTween = null;

        private ShowState mShowState = ShowState.HeroInfo;

        GameObject mSoldierUpgradeRedpoint = null;

        GameObject mTalentRed = null;
        GameObject mSkillRedpoint = null;

        GameObject mHeroUpgradeRedpoint = null;

        /// <summary>
        /// Looping scroll of SoldierTypeCell rows; its two cell events are routed to
        /// OnClickSelSoliderHandler and OnLearnSoldierClick.
        /// </summary>
        LoopVerticalScrollRect mSoldierTypeScroll = null;
        /// <summary>
        /// Formation display for the selected soldier's type; created once in OnStart and reopened
        /// only when the type prefix changes.
        /// </summary>
        SoldierFormaSubUI mSoldierFormaSubUI = null;
        /// <summary>
        /// Hero level-up panel, created on the first level-up click; while it is open the Info root
        /// is hidden.
        /// </summary>
        NewHeroUpPanel mHeroUpSubUI = null;

        /// <summary>
        /// Particle effect shown only when the selected soldier type has an upgrade entry in the
        /// evolution table.
        /// </summary>
        ParticleSystem mEvoSoldierEffect = null;

        CText mtxtTalent = null;
        Button mbtnTalent = null;
        CRawImage mRawImageTalent = null;

        CPressButton mHeroSkillIconBtn = null;
        GameObject mHeroSkillGo = null;
        RawImage mHeroSkillIcon = null;
        CText mHeroSkillNameTxt = null;
        CText mHeroSkillLvTxt = null;

        RawImage mHeroEquipIcon = null;
        CPhotoImage mHeroEquipPhoto = null;
        CText mHeroEquipNameTxt = null;
        CButton mHeroEquipBtn = null;

        private enum ShowState
        {
            HeroInfo,
            HeroUp,
        }

        /// <summary>
        /// Forwards the root object and UI depth to the base sub-UI; all child lookups are deferred
        /// to OnStart.
        /// </summary>
        public HeroInfoSubUI(GameObject go, int deep) :
            base(go, deep, false)
        {

        }

        /// <summary>
        /// Caches every widget by its path under the root and wires button and scroll listeners.
        /// The level-up, attribute, soldier function/change/detail, scroll, skill and talent
        /// widgets are dereferenced directly, so the prefab must provide them at these paths.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            rawBG1 = this.GetChild<CRawImage>("Bg/CBgRawImage");

            //背景
            if (rawBG1 != null)
            {
                // The background texture is loaded once here and is not changed by any refresh.
                API.UITools.SetRawImage(rawBG1, ResourceDefine.BackgroundPath, "SevenBg");
            }


            // The suit name text and its button sit on the same "SuitName" object, so the label
            // itself is the click target.
            mHeroSuitNameTxt = this.GetChild<CText>("SuitName");
            //套装名

            mHeroSuitNameBtn = this.GetChild<Button>("SuitName");
            if (mHeroSuitNameBtn != null)
            {
                mHeroSuitNameBtn.onClick.AddListener(OnClickSuitNameHandler);
            }

            mHeroLvTxt = this.GetChild<CText>("Info/MainInfo/Level/LevelTxt");
            mHeroEXPSlider = this.GetChild<Slider>("Info/MainInfo/Level/SliderLevel");
            mHeroEXPTxt = this.GetChild<CText>("Info/MainInfo/Level/SliderLevel/SliderText");
            mHeroStaminaSlider = this.GetChild<Slider>("Info/MainInfo/Stamina/SliderStamina");
            mHeroStaminaTxt = this.GetChild<CText>("Info/MainInfo/Stamina/SliderStamina/SliderText");
            mHeroSoldierAmountSlider = this.GetChild<Slider>("Info/MainInfo/SoldierAmount/SliderSoldier");
            mHeroSoldierAmountTxt = this.GetChild<CText>("Info/MainInfo/SoldierAmount/SliderSoldier/SliderText");


            // Level-up button; its red point child is looked up separately below and driven by
            // nothing in this file beyond the lookup.
            mHeroLvUpBtn = this.GetChild<CButton>("Info/MainInfo/Level/ExpBtn");
            mHeroLvUpBtn.onClick.AddListener(OnClickHeroLvUpHandler);

            mattackValue = this.GetChild<CText>("Info/PropInfo/Attack/Value");
            mattackplus = this.GetChild<CText>("Info/PropInfo/Attack/Plus");
            mattackIcon = this.GetChild<CButton>("Info/PropInfo/Attack");
            mattackIcon.onClick.AddListener(OnClickAttackIcon);
            mdefendValue = this.GetChild<CText>("Info/PropInfo/Defend/Value");
            mdefendplus = this.GetChild<CText>("Info/PropInfo/Defend/Plus");
            mdefendIcon = this.GetChild<CButton>("Info/PropInfo/Defend");
            mdefendIcon.onClick.AddListener(OnClickDefIcon);
            mdevelopValue = this.GetChild<CText>("Info/PropInfo/Develop/Value");
            mdevelopplus = this.GetChild<CText>("Info/PropInfo/Develop/Plus");
            mdevelopIcon = this.GetChild<CButton>("Info/PropInfo/Develop");
            mdevelopIcon.onClick.AddListener(OnClickDevelopIcon);
            mpoliticsValue = this.GetChild<CText>("Info/PropInfo/Policy/Value");
            mpoliticsplus = this.GetChild<CText>("Info/PropInfo/Policy/Plus");
            mpoliticsIcon = this.GetChild<CButton>("Info/PropInfo/Policy");
            mpoliticsIcon.onClick.AddListener(OnClickPolicyIcon);

            // The obtain-source button is optional; every use of it below is null-checked.
            mSoldierObtainSourceBtn = this.GetChild<CButton>("Info/Soldier/Left/SoldierObtainSourceBtn");
            if (mSoldierObtainSourceBtn != null)
            {
                mSoldierObtainSourceBtn.onClick.AddListener(OnClickSoldierObtainSourceHandler);
            }
            mSoldierInformationTxt = this.GetChild<CText>("Info/Soldier/Left/information");
            mSoldierNameTxt = this.GetChild<CText>("Info/Soldier/Left/SoldierTypeNameBG/SoldierTypeName");
            mSoldierFunBtn = this.GetChild<CButton>("Info/Soldier/Left/btnSoldierFun");
            mSoldierFunBtn.onClick.AddListener(OnClickSoliderFunHandler);
            mSoldierChangeBtn = this.GetChild<CButton>("Info/Soldier/Left/btnChange");
            mSoldierChangeBtn.onClick.AddListener(OnClickSoliderChangeHandler);
            mSoldierDetailBtn = this.GetChild<CButton>("Info/Soldier/Left/btnDetailArea");
            mSoldierDetailBtn.onClick.AddListener(OnClickSoliderDetailHandler);
            mSoldierAtkTxt = this.GetChild<CText>("Info/Soldier/Left/Attack");
            mSoldierDefTxt = this.GetChild<CText>("Info/Soldier/Left/Defend");

            mSoldierTypeScroll = this.GetChild<LoopVerticalScrollRect>("Info/Soldier/RightSoldierTypeScroll");
            // Rows are built as SoldierTypeCell instances and fed SoldierTypeCellData objects by
            // RefreshSoldierTypeScroll.
            mSoldierTypeScroll.SetCellClass<SoldierTypeCell>();
            // The two cell event codes bubble up from SoldierTypeCell.DispatchEvent to these
            // handlers.
            mSoldierTypeScroll.AddEventListener(SoldierTypeCell.ON_SEL_SOLDIER, OnClickSelSoliderHandler);
            mSoldierTypeScroll.AddEventListener(SoldierTypeCell.ON_LEARN_NEW_SOLDIER, OnLearnSoldierClick);
            #region BugTest

            mEvoSoldierEffect = this.GetChild<ParticleSystem>("Info/Soldier/Left/EvoSoldierEffect");
            if (mEvoSoldierEffect != null)
            {
               // Starts hidden; SetCurSoldierInfo toggles it per selection.
               mEvoSoldierEffect.gameObject.SetActive(false);
            }
            #endregion

            mHeroSkillIcon = this.GetChild<RawImage>("Info/KBG/skillbg/skillIcon");
            mHeroSkillNameTxt = this.GetChild<CText>("Info/KBG/skillbg/skillName");
            mHeroSkillLvTxt = this.GetChild<CText>("Info/KBG/skillbg/skillLv");
            mHeroSkillIconBtn = this.GetChild<CPressButton>("Info/KBG/skillbg/skillIcon");
            mHeroSkillIconBtn.onClick.AddListener(OnClickBtnSkillUpHandler);
            mHeroSkillGo = GetChild("Info/KBG/skillbg/skillInfo");

            // Equipment has two display widgets, a raw icon and a photo; RefreshEquipByRecord
            // shows at most one of them at a time.
            mHeroEquipIcon = this.GetChild<CRawImage>("Info/KBG/Equip/Icon");
            mHeroEquipPhoto = this.GetChild<CPhotoImage>("Info/KBG/Equip/AvatarImg");

            mRawImageTalent = this.GetChild<CRawImage>("Info/KBG/talentbg/TalentBtn");
            if (mRawImageTalent != null)
            {
                // Default icon matches the default tree type 1 that FreshTalentTreeType uses when
                // no talent service is present.
                API.UITools.SetRawImage(mRawImageTalent, ResourceDefine.HeroTalentTreeTypeIconPath, "TalentTreeType1");
            }

            mHeroEquipBtn = this.GetChild<CButton>("Info/KBG/Equip");
            if (mHeroEquipBtn != null)
            {
                mHeroEquipBtn.onClick.AddListener(OnClickEquipHandler);
            }

            mHeroEquipNameTxt = this.GetChild<CText>("Info/KBG/Equip/Name");
            mtxtTalent = this.GetChild<CText>("Info/KBG/talentbg/TalentState");
            mbtnTalent = this.GetChild<Button>("Info/KBG/talentbg/TalentBtn");
            mbtnTalent.onClick.AddListener(OnClickBtnTalentHandler);

            // Red-point markers; talent and skill ones are driven by UpdateHeroRedPoint, the
            // soldier one by UpdateSoldierRedPoint.
            mHeroUpgradeRedpoint = GetChild("Info/MainInfo/Level/ExpBtn/redpoint");
            mTalentRed = GetChild("Info/KBG/talentbg/TalentBtn/redpoint");
            mSkillRedpoint = GetChild("Info/KBG/skillbg/skillIcon/redpoint");
            mSoldierUpgradeRedpoint = GetChild("Info/Soldier/Left/btnSoldierFun/redpoint");
            //兵种阵型
            if (mSoldierFormaSubUI == null)
            {
                // Created only once; the null check stops a second OnStart from making another
                // formation sub-panel.
                GameObject go = GetChild("Info/Soldier/Left/SoldierFormation");
                mSoldierFormaSubUI = new SoldierFormaSubUI(go, UIDeep);
            }

            // A CanvasGroup is added when the root lacks one, so the root always has one after
            // OnStart.
            mMainCanvasGroup = gameObject.GetComponent<CanvasGroup>();
            if (mMainCanvasGroup == null)
            {
                mMainCanvasGroup = gameObject.AddComponent<CanvasGroup>();
            }

            mMainAlphaTween = GetComponent<UTweenAlpha>();

            // Info holds everything except the background; OnClickHeroLvUpHandler hides it and
            // OnHeroUpPanelCloseHandler shows it again.
            mHeroInfoObj = GetChild("Info");
            if (mHeroInfoObj != null)
            {
                mInfoCanvasGroup = mHeroInfoObj.GetComponent<CanvasGroup>();
                if (mInfoCanvasGroup == null)
                {
                    mInfoCanvasGroup = mHeroInfoObj.AddComponent<CanvasGroup>();
                }
                mInfoAlphaTween = mHeroInfoObj.GetComponent<UTweenAlpha>();
            }
        }

        /// <summary>
        /// Called when the level-up panel dispatches its close event; undoes the hiding done in
        /// OnClickHeroLvUpHandler.
        /// </summary>
        private void OnHeroUpPanelCloseHandler(BubbleEventBase bEvent)
        {
            if (mHeroInfoObj != null)
            {
                mHeroInfoObj.SetActive(true);
            }
        }

        /// <summary>
        /// Expects slot 0 to hold a General and slot 1 an int cast to HeroCardPhoto.Type; a null
        /// store leaves the panel as it was.
        /// </summary>
        public override void Open(VarStore varStore)
        {
            base.Open(varStore);
            if (varStore != null)
            {
                General general = varStore.GetObject(0) as General;
                // mFromType must be set before SetHeroPropInfo, because red points and the
                // breakthrough label inside it read the new value.
                mFromType = (HeroCardPhoto.Type)varStore.GetInt(1);
                SetHeroPropInfo(general);

                // Runs after SetHeroPropInfo, so for non-card sources the config-built soldier
                // list replaces whatever list that call displayed.
                PreShowIlluInfo(general);
                // If the level-up panel is still open, it gets the same store so it follows the
                // newly shown hero.
                if (mHeroUpSubUI != null && mHeroUpSubUI.Active)
                {
                    mHeroUpSubUI.Open(varStore);
                }                
            }
        }

        /// <summary>
        /// Detaches every listener OnStart and OnClickHeroLvUpHandler attached and nulls the
        /// references, then lets the base class tear down.
        /// </summary>
        public override void OnDestroy()
        {
            if (mattackIcon != null)
            {
                mattackIcon.onClick.RemoveListener(OnClickAttackIcon);
                mattackIcon = null;
            }
            if (mdefendIcon != null)
            {
                mdefendIcon.onClick.RemoveListener(OnClickDefIcon);
                mdefendIcon = null;
            }
            if (mdevelopIcon != null)
            {
                mdevelopIcon.onClick.RemoveListener(OnClickDevelopIcon);
                mdevelopIcon = null;
            }
            if (mpoliticsIcon != null)
            {
                mpoliticsIcon.onClick.RemoveListener(OnClickPolicyIcon);
                mpoliticsIcon = null;
            }
            if (mHeroLvUpBtn != null)
            {
                mHeroLvUpBtn.onClick.RemoveListener(OnClickHeroLvUpHandler);
                mHeroLvUpBtn = null;
            }
            if (mSoldierTypeScroll != null)
            {
                // Cells are cleared before the scroll's listeners are removed, while the scroll
                // reference is still valid.
                mSoldierTypeScroll.ClearCells();
                mSoldierTypeScroll.RemoveEventListeners();
                mSoldierTypeScroll = null;
            }
            if (mHeroSuitNameBtn != null)
            {
                mHeroSuitNameBtn.onClick.RemoveListener(OnClickSuitNameHandler);
                mHeroSuitNameBtn = null;
            }

            if (mSoldierFunBtn != null)
            {
                mSoldierFunBtn.onClick.RemoveListener(OnClickSoliderFunHandler);
                mSoldierFunBtn = null;
            }

            if (mSoldierChangeBtn != null)
            {
                mSoldierChangeBtn.onClick.RemoveListener(OnClickSoliderChangeHandler);
                mSoldierChangeBtn = null;
            }
            if (mSoldierObtainSourceBtn != null)
            {
                mSoldierObtainSourceBtn.onClick.RemoveListener(OnClickSoldierObtainSourceHandler);
                mSoldierObtainSourceBtn = null;
            }
            if (mSoldierDetailBtn != null)
            {
                mSoldierDetailBtn.onClick.RemoveListener(OnClickSoliderDetailHandler);
                mSoldierDetailBtn = null;
            }

            if (mSoldierFormaSubUI != null)
            {
                mSoldierFormaSubUI.OnDestroy();
                mSoldierFormaSubUI = null;
            }

            if (mHeroUpSubUI != null)
            {
                // The close listener is removed before destroying the level-up panel, so its
                // teardown cannot call back into OnHeroUpPanelCloseHandler.
                mHeroUpSubUI.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnHeroUpPanelCloseHandler);
                mHeroUpSubUI.OnDestroy();
                mHeroUpSubUI = null;
            }

            if (mbtnTalent != null)
            {
                mbtnTalent.onClick.RemoveListener(OnClickBtnTalentHandler);
                mbtnTalent = null;
            }

            if (mHeroSkillIconBtn != null)
            {
                mHeroSkillIconBtn.onClick.RemoveListener(OnClickBtnSkillUpHandler);
                mHeroSkillIconBtn = null;
            }

            if (mHeroEquipBtn != null)
            {
                mHeroEquipBtn.onClick.RemoveListener(OnClickEquipHandler);
                mHeroEquipBtn = null;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Closes the level-up panel first so it does not stay open when this sub-panel closes.
        /// </summary>
        public override void Close()
        {
            if (mHeroUpSubUI != null)
            {
                mHeroUpSubUI.Close();
            }
            base.Close();
        }

        /// <summary>
        /// Drops hero and soldier references; a later RefreshSoldierTypeScroll returns at once
        /// because mSoldiers is null.
        /// </summary>
        public void ClearData()
        {
            mSelSoldier = null;
            mSelSoldierSubInfo = null;
            mGeneral = null;
            mSoldiers = null;
        }

        /// <summary>
        /// Only non-card sources with a hero get the config-built soldier list; card views keep the
        /// list pushed through ShowAllSoldierInfo.
        /// </summary>
        private void PreShowIlluInfo(General general)
        {
            if (mFromType != HeroCardPhoto.Type.CARD && general != null)
            {
                ShowIlluSoldierInfo(general);
            }
        }

        /// <summary>
        /// 图鉴我们要显示兵种进化属性
        /// </summary>
        /// <param name="general"></param>
        private void ShowIlluSoldierInfo(General general)
        {
            // Card and equipment sources are excluded, so only the remaining HeroCardPhoto types
            // reach the list building below.
            if (general == null || mFromType == HeroCardPhoto.Type.CARD || mFromType == HeroCardPhoto.Type.EQUIP)
            {
                return;
            }

            // When the hero has no change-type list, it is filled from the hero config row
            // matching strID and stored on the General, so later opens skip this lookup.
            if (general.nChangeType == null)
            {
                HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
                if (heroSerializer != null)
                {
                    general.nChangeType =API.Tools.DeepCopy(heroSerializer.GetHeroInfoByHeroId(general.strID).ChangeType);
                }
            }
            if(general.nChangeType == null)
            {
                return;
            }
            int changeTypeLen = general.nChangeType.Length;

            // Builds one unlocked, level-0 Soldier per change type, with index equal to its
            // position; for example three change types give soldiers with index 0, 1 and 2.
            mSoldiers = new Soldier[changeTypeLen];
            Soldier soldier = null;
            for (int i = 0; i < changeTypeLen; i++)
            {
                soldier = new Soldier();
                soldier.type = general.nChangeType[i];
                soldier.state = Soldier.State.UnLock;
                soldier.level = 0;
                soldier.index = i;
                mSoldiers[i] = soldier;
            }
            ShowAllSoldierInfo(mSoldiers);
        }

        /// <summary>
        /// Public entry for callers that already hold the hero's soldiers; a null list or a missing
        /// scroll leaves the current list untouched.
        /// </summary>
        public void ShowAllSoldierInfo(Soldier[] soldiers)
        {
            if (soldiers == null)
            {
                return;
            }
            if (mSoldierTypeScroll == null)
            {
                return;
            }
            mSoldiers = soldiers;
            RefreshSoldierTypeScroll();
        }

        /// <summary>
        /// Rebuilds the scroll rows from mSoldiers and re-selects a row. Besides drawing cells, it
        /// calls SetCurSoldierInfo, so the left-hand soldier area is refreshed on every rebuild.
        /// </summary>
        private void RefreshSoldierTypeScroll()
        {
            if (mSoldiers == null)
            {
                return;
            }

            DSoldierEvoSer dSoldierEvoSerializer = API.Serial.GetXmlSerializer<DSoldierEvoSer>();
            if (dSoldierEvoSerializer == null)
            {
                return;
            }

            // Reference type for choosing the selected row: the previously selected soldier, or
            // the hero's current soldier type when nothing was selected yet.
            SoldierLvTypeInfo curSoldierInfo = null;
            if (mSelSoldier != null)
            {
                curSoldierInfo = DSerMgr.Ins.SoldierSubTypeLvSer.GetSoldierInfoByType(mSelSoldier.type);
            }
            else
            {
                curSoldierInfo = DSerMgr.Ins.SoldierSubTypeLvSer.GetSoldierInfoByType(mGeneral.nSoldierLvType);
            }

            // Sub-type of the soldier the hero's current type evolves into; stays 0 when the
            // evolution table has no row for the current type.
            int upgradeOriginalSoldierLvType = 0;
            DSoldierEvoInfo dSEvoInfo = dSoldierEvoSerializer.GetBySoldierLvType(mGeneral.nSoldierLvType);
            if (dSEvoInfo != null)
            {
                SoldierLvTypeInfo slvInfo = DSerMgr.Ins.SoldierSubTypeLvSer.GetSoldierInfoByType(dSEvoInfo.TargetSoldierLvType);
                if (slvInfo != null)
                {
                    upgradeOriginalSoldierLvType = slvInfo.SubType;
                }
            }

            // One row per soldier is always added, even when its config lookup fails; a failed
            // lookup only logs and skips the selection test.
            List<SoldierTypeCellData> dataList = new List<SoldierTypeCellData>(mSoldiers.Length);
            for (int i = 0; i < mSoldiers.Length; i++)
            {
                dataList.Add(new SoldierTypeCellData(mSoldiers[i],mGeneral, i));

                SoldierLvTypeInfo soldierInfo = DSerMgr.Ins.SoldierSubTypeLvSer.GetSoldierInfoByType(mSoldiers[i].type);
                if (soldierInfo == null)
                {
                    LogHelper.LogError("Cant obtain data by SoldierType: " + mSoldiers[i].type + "\tfrom SoldierSubTypeLv.xml");
                    continue;
                }
                // SetCurSoldierInfo runs for every matching row, so the last match wins; for
                // example if row 0 matches mSelSoldierIndex and row 2 matches the reference
                // sub-type, row 2 ends up selected.
                if (soldierInfo.SubType == curSoldierInfo.SubType || i == mSelSoldierIndex || soldierInfo.SubType == upgradeOriginalSoldierLvType)
                {
                    SetCurSoldierInfo(mSoldiers[i], i);
                }
            }
            // Heroes with colour 5 or higher that have a hero evolution entry get empty learn
            // slots at indexes 2 and 3. Two soldiers gives rows 0–3, three soldiers adds only
            // index 3, and four or more adds nothing.
            if (mGeneral.nColor >= 5 && DSerMgr.Ins != null)
            {
                DHeroEvoInfo dheroEvoInfo = DSerMgr.Ins.GetEvoInfoByNewHeroID(mGeneral.strID);
                if (dheroEvoInfo != null)
                {
                    if (mSoldiers.Length <= 2)
                    {
                        dataList.Add(new SoldierTypeCellData(null, mGeneral, 2));
                    }
                    if (mSoldiers.Length <= 3)
                    {
                        dataList.Add(new SoldierTypeCellData(null, mGeneral, 3));
                    }
                }
            }

            // The list is wrapped in an ArrayList for SetObjectsToFill, and RefreshCells then
            // redraws every visible cell through SoldierTypeCell.SetData.
            mSoldierTypeScroll.SetObjectsToFill(new System.Collections.ArrayList(dataList));
            mSoldierTypeScroll.RefreshCells();
        }

        /// <summary>
        /// Payload for one scroll row: a null mSoldier marks an empty learn slot, and mIndex is the
        /// row's slot number returned on selection.
        /// </summary>
        public class SoldierTypeCellData
        {
            public Soldier mSoldier;
            public General mGeneral;
            public int mIndex;
            public SoldierTypeCellData(Soldier soldierInfo, General general, int ind)
            {
                mSoldier = soldierInfo;
                mGeneral = general;
                mIndex = ind;
            }
        }

        /// <summary>
        /// One row of the soldier scroll; it renders lock, learn or normal state from its data and
        /// reports clicks upward through DispatchEvent.
        /// </summary>
        public class SoldierTypeCell : ScrollCellBase
        {
            /// <summary>
            /// Event codes that HeroInfoSubUI subscribes to in OnStart; both events carry the row
            /// data in slot 0 and the row index in slot 1.
            /// </summary>
            public const int ON_SEL_SOLDIER = 1277;
            public const int ON_LEARN_NEW_SOLDIER = 1278;
            /// <summary>
            /// Timer names are this prefix plus the row index and frame count, and the unlock
            /// effect is destroyed after SHOWUNLOCKEFFECTTIME seconds.
            /// </summary>
            private const string LOCKEFFECTNAMEPREFIX = "HeroCardInfoPanelLockeffect";
            private const float SHOWUNLOCKEFFECTTIME = 2f;

            /// <summary>
            /// Resized by SetSoldierIconSelected to mark the selected row.
            /// </summary>
            RectTransform thisRectTrans = null;
            CImage mSelectImg = null;
            GameObject mEffectGo = null;
            CImage mLockImg = null;
            CImage mBgImg = null;
            CImage mLearnedImg = null;
            CImage mUsingImg = null;
            GameObject mSoldierObj = null;
            CImage mSoldierIcon = null;
            CButton mSoldierBtn = null;
            GameObject mLearnObj = null;
            CButton mLearnBtn = null;//槽兵学习
            SoldierTypeCellData mData = null;

            enum BtnState
            {
                Normal,
                Lock,
                Learn,
            }

            /// <summary>
            /// Caches the row's children and hooks the soldier and learn buttons; Destroy removes
            /// both listeners.
            /// </summary>
            public override void Init()
            {
                thisRectTrans = gameObject.GetComponent<RectTransform>();
                mSelectImg = this.GetChild<CImage>("Select");
                mEffectGo = GetChild("effect");
                mLockImg = this.GetChild<CImage>("Lock");
                mSoldierObj = GetChild("Soldier");
                mBgImg = this.GetChild<CImage>("Soldier/BG");
                mUsingImg = this.GetChild<CImage>("Soldier/UsingBG");
                mLearnedImg = this.GetChild<CImage>("Soldier/LearnedBG");
                mSoldierIcon = this.GetChild<CImage>("Soldier/SoldierIcon");
                mSoldierBtn = this.GetChild<CButton>("Soldier");
                mSoldierBtn.onClick.AddListener(OnClickSelSoldierHandler);

                mLearnObj = GetChild("Learn");
                mLearnBtn = this.GetChild<CButton>("Learn");
                mLearnBtn.onClick.AddListener(OnClickLearnSoldierHandler);
            }

            /// <summary>
            /// Redraws the row from a SoldierTypeCellData. Null data, or data without a hero,
            /// returns without touching the visuals.
            /// </summary>
            public override void SetData(object value)
            {
                base.SetData(value);
                mData = value as SoldierTypeCellData;
                if (mData == null || mData.mGeneral == null)
                {
                    return;
                }

                if (mLearnedImg != null)
                {
                    // The learned badge is hidden first and shown again only if the test below
                    // sets showLearnEvo.
                    mLearnedImg.gameObject.SetActive(false);
                }

                SoldierSubTypeLvSerializer soldierSubTypeLvSerializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
                DSoldierEvoSer dSoldierEvoSerializer = API.Serial.GetXmlSerializer<DSoldierEvoSer>();

                GeneralInfoService generalInfoService = API.DataService.Get<GeneralInfoService>();
                // The hero is fetched again from GeneralInfoService by strID, so the change-type
                // list comes from the service's card rather than the General in the row data.
                General general = generalInfoService.GetCard(mData.mGeneral.strID);

                // Collects the sub-types of the hero's change types, then marks the row with the
                // badge only when neither the row's sub-type nor the sub-type it evolves from is
                // in that list.
                bool showLearnEvo = false;//显示兵种学习标志
                List<int> cLevelTypeList = new List<int>();
                if (soldierSubTypeLvSerializer != null && dSoldierEvoSerializer != null && general.nChangeType != null &&
                    mData.mSoldier != null)
                {
                    for (int i = 0; i < general.nChangeType.Length; i++)
                    {
                        SoldierLvTypeInfo changeLevel = soldierSubTypeLvSerializer.GetSoldierInfoByType(general.nChangeType[i]);
                        if (changeLevel != null)
                        {
                            cLevelTypeList.Add(changeLevel.SubType);
                        }
                    }
                    int originType = 0;
                    int curType = 0;
                    SoldierLvTypeInfo curLevel = soldierSubTypeLvSerializer.GetSoldierInfoByType(mData.mSoldier.type);
                    if (curLevel != null)
                    {
                        curType = curLevel.SubType;
                        // Looks up the evolution whose target type is the row's sub-type times 100
                        // plus 7; for example sub-type 12 gives target 1207, and originType
                        // becomes the sub-type of that evolution's source.
                        DSoldierEvoInfo dSEvoInfo = dSoldierEvoSerializer.GetByTargetSoldierLvType(curLevel.SubType * 100 + 7);
                        if (dSEvoInfo != null)
                        {
                            SoldierLvTypeInfo originCurLevel = soldierSubTypeLvSerializer.GetSoldierInfoByType(dSEvoInfo.SoldierLvType);
                            if (originCurLevel != null)
                            {
                                originType = originCurLevel.SubType;
                            }
                        }
                    }

                    // Example: with change sub-types {10, 11}, a row of sub-type 12 that evolves
                    // from sub-type 10 shows no badge, while a row of sub-type 13 with no
                    // evolution source has originType 0 and shows it.
                    if (cLevelTypeList != null && !cLevelTypeList.Contains(originType) && !cLevelTypeList.Contains(curType))
                    {
                        showLearnEvo = true;
                    }
                }
                if (mLearnedImg != null)
                {
                    mLearnedImg.gameObject.SetActive(showLearnEvo);
                }

                //兵种没有学习
                if (mData.mSoldier == null)
                {
                    // An empty slot shows only the learn button, which raises
                    // ON_LEARN_NEW_SOLDIER.
                    SetSoldierButtonState(BtnState.Learn);
                }
                else if (mData.mSoldier != null && mData.mGeneral != null)
                {
                    // Config for the row's soldier and for the hero's current soldier; a missing
                    // row config returns before the icon, selection frame or buttons are changed.
                    SoldierLvTypeInfo soldierInfo = DSerMgr.Ins.SoldierSubTypeLvSer.GetSoldierInfoByType(mData.mSoldier.type);
                    SoldierLvTypeInfo curSoldierInfo = DSerMgr.Ins.SoldierSubTypeLvSer.GetSoldierInfoByType(mData.mGeneral.nSoldierLvType);
                    if (soldierInfo == null)
                    {
                        return;
                    }

                    // Uses the Selected flag inherited from ScrollCellBase to toggle the frame and
                    // row height.
                    SetSoldierIconSelected(Selected);
                    if (mSoldierIcon != null)
                    {
                        string spriteName = soldierInfo.Icon;
                        if (!string.IsNullOrEmpty(spriteName))
                        {
                            mSoldierIcon.ChangeSprite(spriteName);
                        }
                    }

                    // The "in use" background marks the row whose sub-type equals the hero's
                    // current soldier sub-type.
                    SetSoldierUsingState(curSoldierInfo != null && soldierInfo.SubType == curSoldierInfo.SubType);

                    // The zero value of Soldier.State draws the row with the lock overlay.
                    if (mData.mSoldier.state == default(Soldier.State))
                    {
                        SetSoldierButtonState(BtnState.Lock);
                    }
                    else if (mData.mSoldier.state == Soldier.State.UnLock || mData.mSoldier.state == Soldier.State.Lock)
                    {
                        // A Lock-state soldier plays a star effect once under the effect node and
                        // is switched to UnLock, so a later SetData on the same data does not play
                        // it again.
                        if (mData.mSoldier.state == Soldier.State.Lock)
                        {
                            GameObject unlockEffect = (Helper.Asset.LoadAsset(ResourceDefine.EffectsUIPath + "UI_xingxing_0827") as GameObject);
                            GameObject unlockEfObject = (Helper.Asset.Instantiate(unlockEffect, Vector3.zero, Quaternion.identity) as GameObject);
                            unlockEfObject.transform.SetParent(mEffectGo.transform);
                            unlockEfObject.transform.localPosition = Vector3.zero;
                            unlockEfObject.transform.localScale = Vector3.one * 0.4f;
                            // Example name: row index 3 on frame 1500 gives the prefix followed by
                            // "31500"; any timer already under that name is destroyed before the
                            // new one is created.
                            string lockEffectName = LOCKEFFECTNAMEPREFIX + index + Time.frameCount;

                            VarStore vStore = VarStore.CreateVarStore();
                            vStore.AddObject(unlockEfObject);
                            vStore.AddString(lockEffectName);

                            if(Helper.Timer.IsHaveTimer(lockEffectName))
                            {
                                Helper.Timer.DestroyTimer(lockEffectName);
                            }
                            // After SHOWUNLOCKEFFECTTIME seconds DestoryLockEffect receives the
                            // store, with the effect object in slot 0 and the timer name in slot
                            // 1.
                            Helper.Timer.CreateNormalTimer(lockEffectName, SHOWUNLOCKEFFECTTIME, DestoryLockEffect, vStore);
                            mData.mSoldier.state = Soldier.State.UnLock;
                        }
                        // Both UnLock and Lock end in the normal layout; any other state keeps the
                        // layout left from earlier data.
                        SetSoldierButtonState(BtnState.Normal);
                    }
                }
            }

            /// <summary>
            /// Reads the store in the order SetData filled it, destroys the effect object at once
            /// and removes the one-shot timer by name.
            /// </summary>
            private void DestoryLockEffect(VarStore varStore)
            {
                GameObject unlockEfObject = varStore.GetObject(0) as GameObject;
                string lockeffectName =varStore.GetString(1);
                GameObject.DestroyImmediate(unlockEfObject);

                Helper.Timer.DestroyTimer(lockeffectName);
            }

            /// <summary>
            /// Needs all four parts present or changes nothing. Normal shows only the soldier, Lock
            /// shows the soldier with the lock overlay, and Learn shows only the learn button.
            /// </summary>
            private void SetSoldierButtonState(BtnState state)
            {
                if (mLockImg == null || mUsingImg == null || mSoldierObj == null || mLearnObj == null)
                {
                    return;
                }
                switch (state)
                {
                    case BtnState.Normal:
                        mLockImg.gameObject.SetActive(false);
                        mSoldierObj.gameObject.SetActive(true);
                        mLearnObj.gameObject.SetActive(false);
                        break;
                    case BtnState.Lock:
                        mLockImg.gameObject.SetActive(true);
                        mSoldierObj.gameObject.SetActive(true);
                        mLearnObj.gameObject.SetActive(false);
                        break;
                    case BtnState.Learn:
                        mLockImg.gameObject.SetActive(false);
                        mSoldierObj.gameObject.SetActive(false);
                        mLearnObj.gameObject.SetActive(true);
                        break;
                    default:
                        break;
                }
            }
            /// <summary>
            /// A selected row is drawn 10 units taller, 55x65 against 55x55, with the select frame
            /// visible.
            /// </summary>
            private void SetSoldierIconSelected(bool state)
            {
                if (mSelectImg != null)
                {
                    mSelectImg.gameObject.SetActive(state);
                }

                if (thisRectTrans != null)
                {
                    if (state)
                    {
                        thisRectTrans.sizeDelta = new Vector2(55, 65);
                    }
                    else
                    {
                        thisRectTrans.sizeDelta = new Vector2(55, 55);
                    }
                }
            }

            private void SetSoldierUsingState(bool state)
            {
                if(mUsingImg!=null)
                {
                    mUsingImg.gameObject.SetActive(state);
                }
            }

            public override void Destroy()
            {
                if (mSoldierBtn != null)
                {
                    mSoldierBtn.onClick.RemoveListener(OnClickSelSoldierHandler);
                    mSoldierBtn = null;
                }
                if (mLearnBtn != null)
                {
                    mLearnBtn.onClick.RemoveListener(OnClickLearnSoldierHandler);
                    mLearnBtn = null;
                }
                base.Destroy();
            }

            /// <summary>
            /// Sends the row data and row index; the parent reads only the data, using its mIndex
            /// as the selection index.
            /// </summary>
            private void OnClickSelSoldierHandler()
            {
                if (mData == null)
                {
                    return;
                }
                VarStore vArgs = VarStore.CreateVarStore();
                vArgs.AddObject(mData);
                vArgs.AddInt(index);
                DispatchEvent(new UIEvent(ON_SEL_SOLDIER, vArgs));
            }

            /// <summary>
            /// Raised by empty learn slots; the parent ignores the payload and opens the learn
            /// panel for mGeneral.
            /// </summary>
            private void OnClickLearnSoldierHandler()
            {
                if (mData == null)
                {
                    return;
                }
                VarStore vArgs = VarStore.CreateVarStore();
                vArgs.AddObject(mData);
                vArgs.AddInt(index);
                DispatchEvent(new UIEvent(ON_LEARN_NEW_SOLDIER, vArgs));
            }
        }

        /// <summary>
        /// Opens the soldier learning panel with, in order, the Learn type, the hero and the hero's
        /// current soldier type. The type comes from the service's card for this hero, falling back
        /// to nColSoldierType.
        /// </summary>
        private void OnLearnSoldierClick(BubbleEventBase bEvent)
        {
            if (mGeneral == null)
            {
                return;
            }
            int curChangeType = mGeneral.nColSoldierType;
            GeneralInfoService genService = API.DataService.Get<GeneralInfoService>();
            if (genService != null)
            {
                General curgen = genService.GetCard(mGeneral.strID);
                if (curgen != null)
                {
                    curChangeType = curgen.nSoldierLvType;
                }
            }

            VarStore vArgs = VarStore.CreateVarStore();
            vArgs.AddInt((int)SoldierLearnPanelService.LearnType.Learn);
            vArgs.AddObject(mGeneral);
            vArgs.AddInt(curChangeType);
            API.UIService.Open<SoldierLearnPanelService>(vArgs);//选择某种兵种学习界面
        }

        /// <summary>
        /// 成功兵种按钮列表兵种选中按钮
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnClickSelSoliderHandler(BubbleEventBase bEvent)
        {
            // The payload's slot 0 holds the SoldierTypeCellData; an empty payload or a null
            // soldier in it selects nothing.
            UIEvent uievent = bEvent as UIEvent;
            if (uievent.data == null || uievent.data.GetCount() == 0)
            {
                return;
            }
            SoldierTypeCellData data = uievent.data.GetObject(0) as SoldierTypeCellData;
            if (data != null)
            {
                SetCurSoldierInfo(data.mSoldier, data.mIndex);
            }
        }

        /// <summary>
        /// Makes a soldier the selection and redraws the soldier area: evolution effect, scroll
        /// highlight, which buttons show, unlock hint, attack and defence, name and level,
        /// formation and red point. A null soldier, a missing function button or no hero returns
        /// before any state changes.
        /// </summary>
        private void SetCurSoldierInfo(Soldier soldier, int selSoldierIndex)
        {
            if (soldier == null || mSoldierFunBtn == null || mGeneral == null)
            {
                return;
            }

            DSoldierEvoSer dSoldierEvoSerializer = API.Serial.GetXmlSerializer<DSoldierEvoSer>();
            // The effect is shown only when some evolution entry upgrades into this soldier's
            // type.
            if (dSoldierEvoSerializer != null && soldier != null && dSoldierEvoSerializer.GetUpgradeByTargetSoldierLvType(soldier.type) != null)
            {
                if (mEvoSoldierEffect != null)
                {
                    mEvoSoldierEffect.gameObject.SetActive(true);
                }
            }
            else
            {
                if (mEvoSoldierEffect != null)
                {
                    mEvoSoldierEffect.gameObject.SetActive(false);
                }
            }

            // Selection fields are written before the redraw below, since UpdateSoldierRedPoint
            // and the click handlers read them.
            mSelSoldierIndex = selSoldierIndex;
            mSelSoldier = soldier;
            mSelSoldierSubInfo = DSerMgr.Ins.SoldierSubTypeLvSer.GetSoldierInfoByType(soldier.type);
            SoldierLvTypeInfo curSoldierInfo = DSerMgr.Ins.SoldierSubTypeLvSer.GetSoldierInfoByType(mGeneral.nSoldierLvType);

            string soldiuerName = string.Empty;

            if (mSoldierTypeScroll != null)
            {
                // The highlight follows the soldier's own index field; RefreshCells re-runs
                // SetData on every row so the selection frames update.
                mSoldierTypeScroll.SelectedIndex = soldier.index;
                mSoldierTypeScroll.RefreshCells();
            }

            // For an unlocked soldier, the function button appears only when a next level exists
            // and the hero has InGeneralData set; the change button is added only when the
            // selected sub-type differs from the hero's current one.
            if (soldier.state == Soldier.State.UnLock)
            {
                if (mSelSoldierSubInfo.SubType == curSoldierInfo.SubType)//当前没变身兵种
                {
                    mSoldierFunBtn.gameObject.SetActive(DSerMgr.Ins.SoldierSubTypeLvSer.ConatinerNextLvSoldier(soldier.type) && mGeneral.InGeneralData);
                    mSoldierChangeBtn.gameObject.SetActive(false);
                }
                else//当前变身了
                {
                    mSoldierChangeBtn.gameObject.SetActive(mGeneral.InGeneralData);
                    mSoldierFunBtn.gameObject.SetActive(DSerMgr.Ins.SoldierSubTypeLvSer.ConatinerNextLvSoldier(soldier.type) && mGeneral.InGeneralData);
                }

                if (mSoldierObtainSourceBtn != null)
                {
                    mSoldierObtainSourceBtn.gameObject.SetActive(soldier.state == Soldier.State.Condition);
                }
            }
            else if (soldier.state == default(Soldier.State))
            {
                // A locked soldier hides both action buttons and gets an unlock hint instead.
                mSoldierChangeBtn.gameObject.SetActive(false);
                mSoldierFunBtn.gameObject.SetActive(false);

                //兵种还未解锁Lv%d可解锁
                string tmpStr = mSelSoldierSubInfo.SoldierLvType.ToString();
                // Drops the last two digits of SoldierLvType to get the name key; for example 1205
                // becomes "12" and the key "SoldierUpgrade12", whose text fills the
                // "SoldierSubType_Unlock" string.
                if (tmpStr != string.Empty)
                {
                    tmpStr = tmpStr.Remove(tmpStr.Length - 2, 2);
                    soldiuerName = API.Text.GetUIString(
                        "SoldierSubType_Unlock", API.Text.GetNameString(API.StringHelper.StringBuilder("SoldierUpgrade", tmpStr)));
                }

                if (mSoldierObtainSourceBtn != null)
                {
                    mSoldierObtainSourceBtn.gameObject.SetActive(soldier.state == Soldier.State.Condition);
                }
            }
            else
            {

                // In any other state exactly one of the two buttons shows: change when the
                // soldier's type differs from the hero's current type, function when it is equal.
                mSoldierChangeBtn.gameObject.SetActive(soldier.type != mGeneral.nSoldierLvType);
                mSoldierFunBtn.gameObject.SetActive(soldier.type == mGeneral.nSoldierLvType);
                if (mSoldierObtainSourceBtn != null)
                {
                    // The obtain-source button is shown only in the Condition state.
                    mSoldierObtainSourceBtn.gameObject.SetActive(soldier.state == Soldier.State.Condition);
                }
            }
            if (mSoldierInformationTxt != null)
            {
                mSoldierInformationTxt.text = soldiuerName;
            }

            #region 兵种属性加成

            // Shown stats are the config bonus plus the hero's own bonus, floored; for example 120
            // + 15.7 = 135.7 displays "135".
            float baseAtkAdd = mSelSoldierSubInfo.SubAttack + mGeneral.SubAttackAdd;
            float baseDefAdd = mSelSoldierSubInfo.SubDef + mGeneral.SubDefAdd;

            #endregion

            mSoldierAtkTxt.text = Mathf.FloorToInt(baseAtkAdd).ToString();
            mSoldierDefTxt.text = Mathf.FloorToInt(baseDefAdd).ToString();

            string curTypeName = API.Text.GetNameString(API.StringHelper.StringBuilder("SoldierUpgrade", mSelSoldierSubInfo.SubType));
            string curTypeLevel = API.Text.GetUIString("HeroCardInfoPanel_Level", mSelSoldierSubInfo.Level);

            // Name line is the sub-type name followed by the formatted level text.
            mSoldierNameTxt.text = API.StringHelper.StringBuilder(curTypeName, curTypeLevel);
            if (mSoldierFormaSubUI != null)
            {
                //阵型
                string formaSoldierLvType = mSelSoldierSubInfo.SoldierLvType.ToString();
                // Same two-digit strip as the unlock hint, so 1205 opens the formation for type
                // 12.
                formaSoldierLvType = formaSoldierLvType.Substring(0, formaSoldierLvType.Length - 2);
                int intFormaSoldierLvType = API.Tools.IntParse(formaSoldierLvType);

                // The formation sub-panel is reopened only when the type differs from the one it
                // shows, so re-selecting within the same type does not reopen it.
                if (mSoldierFormaSubUI.SubSoldierType != intFormaSoldierLvType)
                {
                    VarStore vStore = VarStore.CreateVarStore();
                    vStore.AddInt(intFormaSoldierLvType);
                    mSoldierFormaSubUI.Open(vStore);
                }
            }
            #region 红点
            // Runs last because it reads mSelSoldier, which was only just assigned.
            UpdateSoldierRedPoint();
            #endregion
        }

        /// <summary>
        /// Fills the main hero area and then chains the soldier list, talent, equipment and skill
        /// refreshes plus the hero red points. mGeneral is set first because those follow-up calls
        /// read it, and a null hero only logs a warning and returns.
        /// </summary>
        private void SetHeroPropInfo(General general)
        {
            if (general != null)
            {
                mGeneral = general;
                HeroPropPackSerializer propPackSeri = API.Serial.GetSerializer<HeroPropPackSerializer>();
                if (propPackSeri != null)
                {
                    HeroPropPackInfo propPackInfo = propPackSeri.GetProppackInfoById(general.nGrowthAddID);
                    if (propPackInfo != null)
                    {
                        float atkAdd = 0;
                        float defAdd = 0;
                        float dvlpAdd = 0;
                        float polAdd = 0;

                        // GetAddProp fills the four bonus values through ref; each attribute then
                        // shows either "base+bonus" or just the total.
                        HeroManager.Instance.GetAddProp(general, ref atkAdd, ref defAdd, ref dvlpAdd, ref polAdd);

                        //Attack
                        if (atkAdd > 0)
                        {
                            // Example: Attack 250.6 with a bonus of 40.2 shows "210+40", because
                            // both floor(250.6 - 40.2) and floor(40.2) are taken; with no bonus it
                            // shows "250".
                            if (mattackValue != null)
                            {
                                mattackValue.text = API.StringHelper.StringBuilder(Mathf.FloorToInt(general.Attack-atkAdd).ToString(), "+", Mathf.FloorToInt(atkAdd));
                            }
                        }
                        else
                        {
                            if (mattackValue != null)
                            {
                                mattackValue.text = Mathf.FloorToInt(general.Attack).ToString();
                            }
                        }

                        //Defense
                        if (defAdd > 0)
                        {
                            if (mdefendValue != null)
                            {
                                mdefendValue.text = API.StringHelper.StringBuilder(Mathf.FloorToInt(general.Defense - defAdd).ToString(), "+", Mathf.FloorToInt(defAdd));
                            }
                        }
                        else
                        {
                            if (mdefendValue != null)
                            {
                                mdefendValue.text = Mathf.FloorToInt(general.Defense).ToString();
                            }
                        }

                        //Develop
                        if (dvlpAdd > 0)
                        {
                            if (mdevelopValue != null)
                            {
                                mdevelopValue.text = API.StringHelper.StringBuilder(Mathf.FloorToInt(general.Develop -dvlpAdd).ToString(), "+", Mathf.FloorToInt(dvlpAdd));
                            }
                        }
                        else
                        {
                            if (mdevelopValue != null)
                            {
                                mdevelopValue.text = Mathf.FloorToInt(general.Develop).ToString();
                            }
                        }

                        //Policy
                        if (polAdd > 0)
                        {
                            if (mpoliticsValue != null)
                            {
                                mpoliticsValue.text = API.StringHelper.StringBuilder(Mathf.FloorToInt(general.Policy - polAdd).ToString(), "+", Mathf.FloorToInt(polAdd));
                            }
                        }
                        else
                        {
                            if (mpoliticsValue != null)
                            {
                                mpoliticsValue.text = Mathf.FloorToInt(general.Policy).ToString();
                            }
                        }
                        // Plus labels show the prop pack's per-attribute growth values, not the
                        // bonuses computed above.
                        mattackplus.text = API.Text.GetUIString("UIHeroBoardPanel10", propPackInfo.AtkAdd);
                        mdefendplus.text = API.Text.GetUIString("UIHeroBoardPanel10", propPackInfo.DefAdd);
                        mdevelopplus.text = API.Text.GetUIString("UIHeroBoardPanel10", propPackInfo.DevelopAdd);
                        mpoliticsplus.text = API.Text.GetUIString("UIHeroBoardPanel10", propPackInfo.PolicyAdd);
                    }
                    else
                    {
                        LogHelper.LogError("HeroCardInfoPanel.cs InitHeroCardInfo() failured. PropPackInfo is nil");
                    }
                }
                else
                {
                    LogHelper.LogError("HeroCardInfoPanel.cs InitHeroCardInfo() failured. propPackSeri is nil or cant get GeneralInfoService");
                }

                SkillInfoSerializer skillSerlizer = API.Serial.GetSerializer<SkillInfoSerializer>();
                if (skillSerlizer != null)
                {
                    // Handbook heroes take their skill id and level from the config "id:level"
                    // string; for example "3005:2" sets strSkill to "3005" and skillLevel to 2.
                    if (general.InHandBook)
                    {
                        #region 获取technics技能配置数据表id与等级
                        HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
                        if(heroSerializer != null)
                        {
                            HeroInfo hInfo = heroSerializer.GetHeroInfoByHeroId(general.strID);
                            if(hInfo != null)
                            {
                                string s = hInfo.Skill;
                                string[] skillInfo = API.StringHelper.Split(s, ':', StringSplitOptions.RemoveEmptyEntries);//获取索引（表格的行号）
                                if (skillInfo != null && skillInfo.Length >= 2)
                                {
                                    general.strSkill = skillInfo[0];
                                    general.skillLevel = API.StringHelper.IntParse(skillInfo[1]);
                                }
                            }
                        }
                        #endregion
                    }

                    SkillInfo skillInfo2 = null;
                    // A skill string still in "id:level" form is split the same way; once split,
                    // strSkill has no colon, so later calls skip this.
                    if (general.strSkill != null && general.strSkill.Contains(":"))
                    {
                       string[] sInfo = API.StringHelper.Split(general.strSkill, ':', StringSplitOptions.RemoveEmptyEntries);
                       if (sInfo!=null && sInfo.Length >=2)
                       {
                           general.strSkill = sInfo[0];
                           general.skillLevel = API.StringHelper.IntParse(sInfo[1]);
                       }
                    }
                    skillInfo2 = skillSerlizer.GetSkillInfoById(general.strSkill);
                }

                #region 套装名称
                if (mHeroSuitNameTxt != null)
                {
                    // Suit name is looked up with key "HeroSuit_" plus the suit id.
                    mHeroSuitNameTxt.text = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_",general.nCharacterSuitID));
                }
                #endregion

                if (mHeroLvTxt != null)
                {
                    mHeroLvTxt.text = API.Text.GetUIString("HeroCardInfoPanel_Level", general.nLevel);
                }

                // Slider fill is current over maximum troops; for example 300 of 1200 gives 0.25.
                if (general.nMaxSoldiers >= 0)
                {
                    if (mHeroSoldierAmountSlider != null)
                    {
                        mHeroSoldierAmountSlider.value = (float)general.nCurSoldiers / (float)general.nMaxSoldiers;
                    }

                    if (mHeroSoldierAmountTxt != null)
                    {
                        mHeroSoldierAmountTxt.text = API.Text.GetUIString("HeroCardInfoPanel_Scale", general.nCurSoldiers, general.nMaxSoldiers);
                    }
                }

                // Stamina is cast to int only for the text; the slider uses the raw ratio.
                if (general.nMaxStamina >= 0)
                {
                    if (mHeroStaminaSlider != null)
                    {
                        mHeroStaminaSlider.value = (float)general.nStamina / (float)general.nMaxStamina;
                    }

                    if (mHeroStaminaTxt != null)
                    {
                        mHeroStaminaTxt.text = API.Text.GetUIString("HeroCardInfoPanel_Scale", (int)general.nStamina, general.nMaxStamina);
                    }
                }

                // Experience is shown only when the maximum is positive; for example 450 of 900
                // gives a half-full slider at font size 18.
                if (general.lMaxExp > 0)
                {
                    if (mHeroEXPSlider != null)
                    {
                        mHeroEXPSlider.value = (float)general.lExp / (float)general.lMaxExp;
                    }

                    if (mHeroEXPTxt != null)
                    {
                        mHeroEXPTxt.fontSize = 18;
                        mHeroEXPTxt.text = API.Text.GetUIString("HeroCardInfoPanel_Scale", general.lExp, general.lMaxExp);
                    }
                }

                WorldTrendDataService worldTrendDataService = API.DataService.Get<WorldTrendDataService>();
                HeroLevelBreachSerializer breachSerializer = API.Serial.GetXmlSerializer<HeroLevelBreachSerializer>();
                // Only card views of heroes with show type Hero or None can switch the experience
                // text to a breakthrough hint.
                if (mFromType == HeroCardPhoto.Type.CARD)
                {
                    if (general.mShowCardType == General.ShowCardsType.Hero || general.mShowCardType == General.ShowCardsType.None)
                    {
                        //突破证书
                        if (general.nLevel >= general.BreachLevel && breachSerializer != null &&
                            worldTrendDataService != null && mGeneral.BreachLevel < worldTrendDataService.MaxPlayerLevelLimit)
                        {
                            // When the hero's level has reached its breach level and the breach
                            // level is below the world's player level cap, the experience text set
                            // above is overwritten with the next breakthrough level at font size
                            // 16.
                            if (mHeroEXPTxt != null)
                            {
                                mHeroEXPTxt.fontSize = 16;
                                mHeroEXPTxt.text = API.Text.GetUIString("UI_BreakthroughLv",breachSerializer.GetNewBreakLevel(mGeneral.BreachLevel));
                            }
                        }
                    }
                }
            }
            else
            {
                LogHelper.LogWarning("HeroCardInfoPanel::InitHeroCardInfo general is null.");
                return;
            }
            // Reached only with a non-null hero. The soldier list is rebuilt first so
            // SetCurSoldierInfo sees the new mGeneral, and the red points come last.
            RefreshSoldierTypeScroll();
            FreshTalentTreeType(general);
            RefreshEquip(general);
            RefreshGeneralSkill(general);
            #region 红点
            UpdateHeroRedPoint();
            #endregion
        }

        /// <summary>
        /// Shows the hero's talent tree type and returns it. It returns 0 for a null hero and uses
        /// type 1 when the talent service is missing; the key "TalentTreeType" plus the type, for
        /// example "TalentTreeType3", is both the label string key and the icon name.
        /// </summary>
        private int FreshTalentTreeType(General general)
        {
            if (general == null)//mGeneral是否为空
            {
                return 0;
            }

            int talenType = 1;
            HeroTalentDataService htDataService = API.DataService.Get<HeroTalentDataService>();
            if (htDataService != null)
            {
                talenType = htDataService.GetTalentTreeIDByMaxNodeCount(general.objIndex);//获取天赋树类型
            }

            string iconNube = API.StringHelper.StringBuilder("TalentTreeType", talenType);
            if (mtxtTalent != null)
            {
                mtxtTalent.text = API.Text.GetUIString(iconNube);
            }
            if (mRawImageTalent != null)
            {
                //更换Icon
                API.UITools.SetRawImage(mRawImageTalent, ResourceDefine.HeroTalentTreeTypeIconPath, iconNube);
            }
            return talenType;
        }

        /// <summary>
        /// 刷新装备
        /// </summary>
        public void RefreshEquipByRecord(HeroEquipRecordInfo recordInfo)
        {
            // With a record, looks up the equipped item by EquipID; an item without an avatar
            // sprite uses the raw icon, otherwise the photo, and both take dInfo.ImgBg. With null,
            // both images are hidden and a placeholder label is shown.
            if (recordInfo != null)
            {
                DSuperItemInfo dInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(recordInfo.EquipID);
                if (dInfo != null)
                {
                    if (mHeroEquipIcon != null)
                    {
                        if (string.IsNullOrEmpty(dInfo.ImgAvatarSprite))
                        {
                            API.UITools.SetRawImage(mHeroEquipIcon, ResourceDefine.ItemIcon, dInfo.ImgBg);
                            mHeroEquipIcon.gameObject.SetActive(true);
                            mHeroEquipPhoto.gameObject.SetActive(false);
                        }
                        else
                        {
                            mHeroEquipPhoto.SetTexture(dInfo.ImgBg);
                            mHeroEquipIcon.gameObject.SetActive(false);
                            mHeroEquipPhoto.gameObject.SetActive(true);
                        }
                    }

                    if (mHeroEquipNameTxt != null)
                    {
                        mHeroEquipNameTxt.text = API.Text.GetNameString(dInfo.Name);
                    }
                }
            }
            else
            {
                if (mHeroEquipIcon != null)
                {
                    mHeroEquipIcon.gameObject.SetActive(false);
                }
                if (mHeroEquipPhoto != null)
                {
                    mHeroEquipPhoto.gameObject.SetActive(false);
                }

                if (mGeneral != null && mHeroEquipNameTxt != null)
                {
                    // The placeholder label uses "UI_Equip09" when the hero is at level 31 or
                    // above and "UI_Unequiped" below that.
                    mHeroEquipNameTxt.text = API.Text.GetUIString(mGeneral.nLevel >= 31 ? "UI_Equip09" : "UI_Unequiped");
                }
            }
        }

        private void RefreshEquip(General general)
        {
            // Clears first so the previous hero's equipment is not left showing when this hero has
            // no record.
            RefreshEquipByRecord(null);
            if (general == null)
            {
                return;
            }

            HeroEquipDataService herEquipService = API.DataService.Get<HeroEquipDataService>();
            if (herEquipService == null)
            {
                return;
            }

            // The record is queried before being read; only the first entry of its list is
            // displayed.
            herEquipService.QueryHeroEquipRecordData(general.objIndex);
            HeroEquipRecord record = herEquipService.GetEquipRecord(general.objIndex);
            if (record != null)
            {
                List<HeroEquipRecordInfo> recordList = record.Data;
                if (recordList != null && recordList.Count > 0)
                {
                    RefreshEquipByRecord(recordList[0]);
                }
            }
        }

        private void RefreshGeneralSkill(General general)
        {
            SkillInfoSerializer skillSerlizer = API.Serial.GetSerializer<SkillInfoSerializer>();
            if (skillSerlizer != null)
            {
                // Same skill-id parsing as in SetHeroPropInfo; running it again does no harm
                // because strSkill is already stripped of its level part.
                if (general.InHandBook)
                {
                    #region 获取technics技能配置数据表id与等级
                    HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
                    if (heroSerializer != null)
                    {
                        HeroInfo hInfo = heroSerializer.GetHeroInfoByHeroId(general.strID);
                        if (hInfo != null)
                        {
                            string s = hInfo.Skill;
                            string[] skillInfo = API.StringHelper.Split(s, ':', StringSplitOptions.RemoveEmptyEntries);//获取索引（表格的行号）
                            if (skillInfo != null && skillInfo.Length >= 2)
                            {
                                general.strSkill = skillInfo[0];
                                general.skillLevel = API.StringHelper.IntParse(skillInfo[1]);
                            }
                        }
                    }
                    #endregion
                }

                SkillInfo skillInfo2 = null;
                if (general.strSkill != null && general.strSkill.Contains(":"))
                {
                    string[] sInfo = API.StringHelper.Split(general.strSkill, ':', StringSplitOptions.RemoveEmptyEntries);
                    if (sInfo != null && sInfo.Length >= 2)
                    {
                        general.strSkill = sInfo[0];
                        general.skillLevel = API.StringHelper.IntParse(sInfo[1]);
                    }
                }
                skillInfo2 = skillSerlizer.GetSkillInfoById(general.strSkill);
                // Labels and icon change only when the skill id resolves, otherwise they keep
                // their previous contents.
                if (skillInfo2 != null)
                {
                    mHeroSkillNameTxt.text = API.Text.GetUIString("HeroCardInfoPanel_SkillName", skillInfo2.Name);
                    mHeroSkillLvTxt.text = API.Text.GetUIString("HeroCardInfoPanel_SkillLevel", general.skillLevel);
                    API.UITools.SetSkillImage(mHeroSkillIcon, skillInfo2.TextureName);
                }
            }
        }
        private void UpdateHeroRedPoint()
        {
            HeroTalentDataService talentDataService = API.DataService.Get<HeroTalentDataService>();
            GeneralInfoService generalInfoService = API.DataService.Get<GeneralInfoService>();

            // Talent and skill markers are hidden for non-card views or when either data service
            // is missing.
            if (talentDataService == null || generalInfoService == null || mFromType != HeroCardPhoto.Type.CARD)
            {
                mTalentRed.SetActive(false);
                mSkillRedpoint.SetActive(false);
                return;
            }

            // The talent marker shows when normal talent points are usable, or when the hero has a
            // free talent reset and has not learned the tree yet.
            mTalentRed.SetActive(generalInfoService.NormalTalentPointCanUse(mGeneral)
                                                        //有免费重置天赋并且该英雄没学过，当作天赋可升级处理                                             
                                                        || talentDataService.TheFreeTalentHeroDoesntLearn(mGeneral)
                                );
            mSkillRedpoint.SetActive(generalInfoService.HeroSkillCanUpgrade(mGeneral));
        }
        /// <summary>
        /// 兵种升级红点
        /// </summary>
        private void UpdateSoldierRedPoint()
        {
            // Hidden for non-card views, with no selection or without the general service;
            // otherwise shown when the selected soldier type can be upgraded or evolved for this
            // hero.
            if (mSoldierUpgradeRedpoint == null)
            {
                return;
            }

            GeneralInfoService generalInfoService = API.DataService.Get<GeneralInfoService>();
            if (generalInfoService == null || mSelSoldier == null || mFromType != HeroCardPhoto.Type.CARD)
            {
                mSoldierUpgradeRedpoint.SetActive(false);
                return;
            }

            mSoldierUpgradeRedpoint.SetActive(generalInfoService.SoldierCanUpgradeOrEvo(mGeneral, mSelSoldier.type));
        }

        private void HideWithOutBG(bool hide)
        {
        }

        /// <summary>
        /// 套装名称
        /// </summary>
        private void OnClickSuitNameHandler()
        {
            // Asks the owning panel, through HERO_LEGEND, to show the suit legend for the current
            // hero.
            if (mGeneral != null)
            {
                VarStore vArgs = VarStore.CreateVarStore();
                vArgs.AddObject(mGeneral);
                DispatchEvent(new UIEvent(NewHeroCardInfoPanel.HERO_LEGEND, vArgs));
            }
        }
        /// <summary>
        /// 英雄突破
        /// </summary>
        private void OnClickHeroLvUpHandler()
        {
            // Sends LEVEL_UP to the owner, then opens the level-up panel with the same args,
            // creating it and its close listener on first use, and hides the Info root until that
            // panel closes.
            if (mGeneral != null)
            {
                VarStore vArgs = VarStore.CreateVarStore();
                vArgs.AddObject(mGeneral);
                DispatchEvent(new UIEvent(NewHeroCardInfoPanel.LEVEL_UP, vArgs));
                if (mHeroUpSubUI == null)
                {
                    GameObject goHeroUpSubUI = GetChild("NewHeroUpPanel");
                    mHeroUpSubUI = new NewHeroUpPanel(goHeroUpSubUI, UIDeep);
                    mHeroUpSubUI.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnHeroUpPanelCloseHandler);
                }
                if (mHeroUpSubUI != null)
                {
                    mHeroUpSubUI.Open(vArgs);
                }

                if (mHeroInfoObj != null)
                {
                    mHeroInfoObj.SetActive(false);
                }
            }
        }

        private void OnClickAttackIcon()
        {
            #region
            // Handbook heroes ignore attribute clicks; otherwise the owner receives the hero and
            // the attack detail type through CLICK_HERO_PROP_ICON, as do the other three attribute
            // handlers.
            if (mGeneral.InHandBook)
            {
                return;
            }
            VarStore vArgs = VarStore.CreateVarStore();
            vArgs.AddObject(mGeneral);
            vArgs.AddInt((int)HeroPropDetailService.PropDetailType.Atk);
            DispatchEvent(new UIEvent(NewHeroCardInfoPanel.CLICK_HERO_PROP_ICON, vArgs));
            #endregion
        }

        void OnClickDefIcon()
        {
            #region
            if (mGeneral.InHandBook)
            {
                return;
            }
            VarStore vArgs = VarStore.CreateVarStore();
            vArgs.AddObject(mGeneral);
            vArgs.AddInt((int)HeroPropDetailService.PropDetailType.Def);
            DispatchEvent(new UIEvent(NewHeroCardInfoPanel.CLICK_HERO_PROP_ICON, vArgs));
            #endregion
        }

        void OnClickDevelopIcon()
        {
            #region
            if (mGeneral.InHandBook)
            {
                return;
            }
            VarStore vArgs = VarStore.CreateVarStore();
            vArgs.AddObject(mGeneral);
            vArgs.AddInt((int)HeroPropDetailService.PropDetailType.Develop);
            DispatchEvent(new UIEvent(NewHeroCardInfoPanel.CLICK_HERO_PROP_ICON, vArgs));
            #endregion
        }

        void OnClickPolicyIcon()
        {
            #region
            if (mGeneral.InHandBook)
            {
                return;
            }
            VarStore vArgs = VarStore.CreateVarStore();
            vArgs.AddObject(mGeneral);
            vArgs.AddInt((int)HeroPropDetailService.PropDetailType.Policy);
            DispatchEvent(new UIEvent(NewHeroCardInfoPanel.CLICK_HERO_PROP_ICON, vArgs));
            #endregion
        }

        private void OnClickSoliderFunHandler()
        {
            if (mGeneral == null || mSelSoldier == null)
            {
                return;
            }

            VarStore vArgs = VarStore.CreateVarStore();

            // Soldiers with colour 3 or lower stop at level 3 with a message; for example colour 3
            // at level 3 never raises an upgrade event.
            if (mSelSoldierSubInfo.Color <= 3 && mSelSoldier.level >= 3)
            {
                //进阶材料不足
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_SoldierEvoTips_10"));
                return;
            }

            // At level 7 a soldier with an evolution row raises SOLDIER_EVO instead of
            // SOLDIER_UPGRADE; both carry the hero and soldier type in the same order.
            if (mSelSoldier.level == 7)
            {
                DSoldierEvoSer dSoldierEvoSerializer = API.Serial.GetXmlSerializer<DSoldierEvoSer>();
                if (dSoldierEvoSerializer != null && dSoldierEvoSerializer.GetBySoldierLvType(mSelSoldier.type) != null)
                {
                    vArgs.AddObject(mGeneral);
                    vArgs.AddInt(mSelSoldier.type);
                    DispatchEvent(new UIEvent(NewHeroCardInfoPanel.SOLDIER_EVO, vArgs));//兵种进阶
                    return;
                }
            }
            vArgs.AddObject(mGeneral);
            vArgs.AddInt(mSelSoldier.type);
            DispatchEvent(new UIEvent(NewHeroCardInfoPanel.SOLDIER_UPGRADE, vArgs));//兵种升级
        }

        private void OnClickSoldierObtainSourceHandler()
        {
            if (mSelSoldierSubInfo == null || mGeneral == null)
            {
                return;
            }

            // Arguments are the Learn type, the soldier level type and the hero, in that order,
            // which differs from the order OnLearnSoldierClick uses for the learn panel.
            VarStore vArgs= VarStore.CreateVarStore();
            vArgs.AddInt((int)SoldierLearnPanelService.LearnType.Learn);
            vArgs.AddInt(mSelSoldierSubInfo.SoldierLvType);
            vArgs.AddObject(mGeneral);
            API.UIService.Open<AcquiringWayPanelService>(vArgs);
        }

        private void OnClickSoliderChangeHandler()
        {
            if (mGeneral == null || mSelSoldier == null)
            {
                return;
            }
            VarStore vArgs = VarStore.CreateVarStore();
            vArgs.AddObject(mGeneral);
            vArgs.AddInt(mSelSoldier.type);
            // The owner receives the hero and the selected type, and performs the switch.
            DispatchEvent(new UIEvent(NewHeroCardInfoPanel.SOLDIER_CHANGE, vArgs));
        }

        private void OnClickSoliderDetailHandler()
        {
            if (mGeneral == null || mSelSoldier == null)
            {
                return;
            }
            VarStore vArgs = VarStore.CreateVarStore();
            // Payload order is soldier type, hero, then the source type as an int.
            vArgs.AddInt(mSelSoldier.type);
            vArgs.AddObject(mGeneral);
            vArgs.AddInt((int)mFromType);
            DispatchEvent(new UIEvent(NewHeroCardInfoPanel.SOLDIER_SHOWINFO, vArgs));
        }

        private void OnClickBtnTalentHandler()
        {
            if (mGeneral != null)
            {
                VarStore vArgs = VarStore.CreateVarStore();
                vArgs.AddObject(mGeneral);
                HeroTalentDataService htDataService = API.DataService.Get<HeroTalentDataService>();
                if (htDataService != null)
                {
                    // The tree id is appended only when the talent service exists, so the
                    // TALENTTREE payload may hold just the hero.
                    vArgs.AddInt(htDataService.GetTalentTreeIDByMaxNodeCount(mGeneral.objIndex));
                }
                DispatchEvent(new UIEvent(NewHeroCardInfoPanel.TALENTTREE, vArgs));
            }
        }

        private void OnClickBtnSkillUpHandler()
        {
            if (mGeneral != null)
            {
                // Non-card views always raise SKILL_UP and include the source type; card views
                // raise it only for heroes with InGeneralData set, and without a hero a system
                // message is shown instead.
                if (mFromType != HeroCardPhoto.Type.CARD)
                {
                    VarStore vArgs = VarStore.CreateVarStore();
                    vArgs.AddObject(mGeneral);
                    vArgs.AddInt((int)mFromType);
                    DispatchEvent(new UIEvent(NewHeroCardInfoPanel.SKILL_UP, vArgs));
                }
                else if(mGeneral.InGeneralData)
                {
                    VarStore vArgs = VarStore.CreateVarStore();
                    vArgs.AddObject(mGeneral);
                    DispatchEvent(new UIEvent(NewHeroCardInfoPanel.SKILL_UP, vArgs));
                }
            }
            else
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("HeroCardInfoPanel_SkillInfoNull"),SystemType.Text);
            }
        }

        /// <summary>
        /// 英雄装备按钮
        /// </summary>
        private void OnClickEquipHandler()
        {
            // Follows the first of these that applies: an equipped item opens the item-use panel;
            // a hero below the minimum wear level gets a message; no equipment cards in the
            // inventory gives another message; otherwise the equip panel opens.
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            DEquipmentEffectSer dEquipmentSerializer = API.Serial.GetXmlSerializer<DEquipmentEffectSer>();
            if (mGeneral == null || dEquipmentSerializer == null || heroSer == null)
            {
                return;
            }
            HeroEquipDataService equipService = API.DataService.Get<HeroEquipDataService>();
            if (equipService != null)
            {
                HeroEquipRecord record = equipService.GetEquipRecord(mGeneral.objIndex);
                if (record != null && record.Data != null && record.Data.Count > 0)
                {
                    List<HeroEquipRecordInfo> recordList = record.Data;
                    if (recordList[0] != null && !string.IsNullOrEmpty(recordList[0].EquipID))
                    {
                        HeroInfo equipInfo = heroSer.GetHeroInfoByHeroId(recordList[0].EquipID);
                        if (equipInfo != null)
                        {
                            VarStore vStore = VarStore.CreateVarStore();
                            // The equipped item is wrapped as a MaterialCard with count 1 and sent
                            // along with the hero, and the method returns without checking level
                            // or inventory.
                            vStore.AddObject(new MaterialCard(equipInfo, 1, false));
                            vStore.AddObject(mGeneral);
                            API.UIService.Open<ItemUsePanelService>(vStore);
                            return;
                        }
                    }
                }
            }

            // Example: with minWearLv 31, a level 20 hero gets the "UI_Equip10" message filled
            // with 31.
            if (mGeneral.nLevel < dEquipmentSerializer.minWearLv)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_Equip10", dEquipmentSerializer.minWearLv.ToString()), SystemType.Text); return;
            }

            // Inventory cards are filtered by the EQUIP attribute; a null or empty result blocks
            // opening the equip panel.
            List<MaterialCard> gearCards = API.DataService.Get<MaterialInfoService>().GetMaterialCardsByFilterType((int)MaterialInfo.Attribute.EQUIP);
            if (gearCards == null || gearCards.Count < 1)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_Equip16"), SystemType.Text);
                return;
            }

            VarStore vArgs = VarStore.CreateVarStore();
            vArgs.AddObject(mGeneral);
            API.UIService.Open<HeroEquipPanelService>(vArgs);
        }
    }
}

/*
 * Runs a panel for learning or switching a general's soldier type, plus the scroll cells that list
 * candidate soldier cards. When shown, the panel reads a learn type, a general and an optional
 * soldier type from the passed VarStore. It enables the OK button only if the player has 1,000,000
 * copper and at least one material card. It then fills the scroll with cards of the same soldier
 * subclass. OK raises a UI event for listeners to act on, and each cell colours its own usage
 * count against the configured LearnSoldierLimit.
 */
namespace Civilization.GameLogic.UI
{
    using Civilization.Core.Interface;
    using Civilization.Core.Var;
    using Civilization.GameLogic.ServerData;
    using Civilization.GameLogic.Service;
    using Civilization.GameLogic.Xml.Serializer;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI.Extends;
    using Lanuch.Serializer;

    /// <summary>
    /// 士兵学习/兵种切换面板
    /// </summary>
    public class SoldierLearnPanel : IPanel
    {
        /// <summary>  点击执行士兵学习H </summary>
        public const int OnClickLearnH = 1001;
        /// <summary>  点击执行兵种切换H </summary>
        public const int OnClickSwitchH = 1002;
        private CButton mMaskBtn;
        private CButton mCloseBtn;
        private CButton mCancelBtn;
        private CButton mOkBtn;

        private CText mTipsText;
        private CText mOkText;

        private CText mTitleText;
        private CText mCopperText;
        private CText mMatText;

        private LoopVerticalScrollRect mSoldierScroll;


        private SoldierLearnPanelService.LearnType mLearnType;
        private General mGeneral;
        private int mCurrentSoldierType;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SoldierLearnPanel()
            : base("SoldierLearnPanel", true)
        {

        }

        /// <summary>
        /// 面板开始执行
        /// </summary>
        public override void OnStart()
        {
            // The cancel, close and mask buttons all route to CancelBtnClick, so each of them
            // closes the panel through its service.
            this.mCancelBtn = this.GetChild<CButton>("cancel");
            if (this.mCancelBtn != null)
            {
                this.mCancelBtn.onClick.AddListener(this.CancelBtnClick);
            }
            this.mCloseBtn = this.GetChild<CButton>("Close");
            if (this.mCloseBtn != null)
            {
                this.mCloseBtn.onClick.AddListener(this.CancelBtnClick);
            }
            
         
            this.mMaskBtn = this.GetChild<CButton>("Mask");
            if (this.mMaskBtn != null)
            {
                this.mMaskBtn.onClick.AddListener(this.CancelBtnClick);
            }
            this.mOkBtn = this.GetChild<CButton>("sure");
            this.mOkBtn.onClick.AddListener(this.OkBtnClick);
            this.mOkText = this.GetChild<CText>("sure/Lable");
            this.mTipsText = this.GetChild<CText>("CText");

            this.mTitleText = this.GetChild<CText>("Title");
            this.mCopperText = this.GetChild<CText>("Copper/value");
            this.mMatText = this.GetChild<CText>("CNumText/value");

           

            this.mSoldierScroll = this.GetChild<LoopVerticalScrollRect>("SoldierScroll");
            // Registers the cell type so the looping scroll creates SoldierIconCell instances;
            // each one later receives a SoldierIconCellData through SetData.
            this.mSoldierScroll.SetCellClass<SoldierIconCell>();
        }

        /// <summary>
        /// 显示面板时调用
        /// </summary>
        /// <param name="varStore">附带参数</param>
        public override void OnShow(VarStore varStore = null)
        {
            // The base receives null, so the parameters below are read only here.
            base.OnShow(null);
            if (varStore != null)
            {

                // Slot 0 holds the learn type. Only Switch rewrites the title and tips; for Learn
                // those texts keep whatever they already showed.
                this.mLearnType = (SoldierLearnPanelService.LearnType)varStore.GetInt(0);
                if (this.mLearnType == SoldierLearnPanelService.LearnType.Switch)
                {
                    this.mTitleText.text = API.Text.GetUIString("UI_LearnSoldier04");
                    // 3 is used only when no GameConfigSerializer is available. Otherwise the
                    // configured value replaces it, parsed with 0 passed as IntParse's second
                    // argument.
                    int learnSoldierLimit = 3;
                    GameConfigSerializer serializer = API.Serial.GetSerializer<GameConfigSerializer>();
                    if (serializer != null)
                    {
                        learnSoldierLimit = API.Tools.IntParse(serializer.GetGameConfigById("LearnSoldierLimit"), 0);
                    }
                    this.mTipsText.text = API.Text.GetUIString("UI_LearnSoldier05", learnSoldierLimit);
                }
                // Slot 1 holds the general; the `as` cast yields null if the slot holds another
                // type.
                this.mGeneral = varStore.GetObject(1) as General;

                // Slot 2 is optional. Without it, mCurrentSoldierType keeps the value from the
                // previous show, because the field is never reset.
                if (varStore.GetCount() > 2)
                {
                    this.mCurrentSoldierType = varStore.GetInt(2);
                }

                // Both the copper check and the material check must pass. If CapitalService is
                // missing this stays false, and the button ends up disabled whatever the material
                // count.
                bool isCanLearn = false;

                CapitalService capitalService = API.DataService.Get<CapitalService>();
                if (capitalService != null)
                {
                    long c = capitalService.Copprer;
                    if (1000000 <= c)
                    {
                        isCanLearn = true;
                        this.mCopperText.color = Color.green;
                    }
                    else
                    {
                        isCanLearn = false;
                        this.mCopperText.color = Color.red;
                    }
                    // The label shows the required amount first, then the amount owned.
                    this.mCopperText.text = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(1000000),"/",API.Tools.CurrencyToString(c)) ;
                }

                int matCount = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount("RandomArmCard");//道具唯一id写死
                if (1 <= matCount)
                {
                    isCanLearn = true && isCanLearn;
                    
                    this.mMatText.color = Color.green;
                }
                else
                {
                    isCanLearn = false;
                    this.mMatText.color = Color.red;
                }
                this.mMatText.text=  API.StringHelper.StringBuilder(1,"/",API.Tools.CurrencyToString(matCount));


                mOkBtn.interactable = isCanLearn;

                // The list is refilled only when parameters were passed; with a null VarStore the
                // panel keeps its previous contents and button state.
                ShowSoldierIcon();
            }

        }

        /// <summary>
        /// Resolves mCurrentSoldierType to its level info, maps that info's SubType to a subclass,
        /// and lists the player's soldier cards of that subclass. If any lookup fails, or the
        /// subclass is None, the scroll is left as it was rather than cleared.
        /// </summary>
        private void ShowSoldierIcon()
        {
            GeneralInfoService pinfoService = API.DataService.Get<GeneralInfoService>();
            SoldierLvTypeInfo sst = DSerMgr.Ins.SoldierSubTypeLvSer.GetSoldierInfoByType(mCurrentSoldierType);
            if (sst != null && pinfoService != null && mSoldierScroll != null)
            {
                SoldierSubClassEnum  soldierSubClass = DSerMgr.Ins.SubSoldierTypeInfoSer.GetSoldierSubClass(sst.SubType);
                if (soldierSubClass != SoldierSubClassEnum.None)
                {
                    List<General> list = pinfoService.GetSoldierCardsBySoldierSubClassEnum(soldierSubClass);
                    if (list != null)
                    {
                        List<SoldierIconCellData> datalist = new List<SoldierIconCellData>();

                        for (int i = 0; i < list.Count; ++i)
                        {
                            if (list[i].nColor < 4)//只取紫色及以上品质
                            {
                                continue;
                            }
                            // Each row pairs the general the panel was opened for with one
                            // candidate card; the cell needs both to check the general's current
                            // soldier types.
                            datalist.Add(new SoldierIconCellData(this.mGeneral, list[i]));
                        }
                        // The list is copied into an ArrayList, which is the form SetObjectsToFill
                        // takes; RefreshCells then redraws the visible cells with the new data.
                        this.mSoldierScroll.SetObjectsToFill(new System.Collections.ArrayList(datalist));
                        this.mSoldierScroll.RefreshCells();
                    }
                }
               
            }
        }

        /// <summary>
        /// Closing goes through the UI service by the panel's service type, not by hiding this
        /// instance directly.
        /// </summary>
        private void CancelBtnClick()
        {
            API.UIService.Close<SoldierLearnPanelService>();
        }

        private void OkBtnClick()
        {
           
            // Listeners read the event data by position. Learn carries only the general's UID,
            // while Switch carries the UID followed by the soldier type. Any other learn type does
            // nothing.
            switch (mLearnType)
            {
                case SoldierLearnPanelService.LearnType.Learn:
                    VarStore variable = VarStore.CreateVarStore();
                    variable.AddString(this.mGeneral.strUID);

                    this.DispatchEvent(new Core.Event.UIEvent(SoldierLearnPanel.OnClickLearnH, variable));
                    break;
                case SoldierLearnPanelService.LearnType.Switch:
                    VarStore variable2 = VarStore.CreateVarStore();
                    variable2.AddString(this.mGeneral.strUID);
                    variable2.AddInt(mCurrentSoldierType);
                    this.DispatchEvent(new Core.Event.UIEvent(SoldierLearnPanel.OnClickSwitchH, variable2));
                    break;
                default:
                    break;
            }
            

        }

        /// <summary>
        /// 面板隐藏调用
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();

        }

        /// <summary>
        /// 面板摧毁调用
        /// </summary>
        public override void OnDestroy()
        {
            // Each listener is removed and each reference dropped before base.OnDestroy runs. The
            // scroll's cells are cleared before its own listeners are removed.
            if (this.mMaskBtn != null)
            {
                this.mMaskBtn.onClick.RemoveAllListeners();
                this.mMaskBtn = null;
            }
            if (this.mCancelBtn != null)
            {
                this.mCancelBtn.onClick.RemoveAllListeners();
                this.mCancelBtn = null;
            }
            if (this.mCloseBtn != null)
            {
                this.mCloseBtn.onClick.RemoveAllListeners();
                this.mCloseBtn = null;
            }
            if (this.mOkBtn != null)
            {
                this.mOkBtn.onClick.RemoveListener(this.OkBtnClick);
            }
            if (this.mSoldierScroll != null)
            {
                this.mSoldierScroll.ClearCells();
                this.mSoldierScroll.RemoveEventListeners();
                this.mSoldierScroll = null;
            }
            base.OnDestroy();
        }


    }

    /// <summary>
    /// Holds one row's data: mHero is the general the panel serves, and mSoldier is the candidate
    /// soldier card shown in the cell.
    /// </summary>
    public class SoldierIconCellData
    {
        public General mHero;
        public General mSoldier;
        public SoldierIconCellData( General hero, General soldier)
        {
            this.mHero = hero;
            this.mSoldier = soldier;
        }
    }

    /// <summary>
    /// A scroll row that shows a soldier card's icon and name, colours a count-versus-limit line,
    /// and opens the soldier info panel when clicked.
    /// </summary>
    public class SoldierIconCell : ScrollCellBase
    {
        private CText mNameTxt;
        private CImage mSodierTypeIcon;
        private CButton mSoldierBtn;

        SoldierIconCellData mSoldierIconCellData;

        public SoldierIconCell()
        { }

        /// <summary>
        /// Finds the icon, name and button under the "Soldier" child; the click handler is attached
        /// only if the button exists.
        /// </summary>
        public override void Init()
        {
            this.mSodierTypeIcon = this.GetChild<CImage>("Soldier/SoldierIcon");
            this.mNameTxt = this.GetChild<CText>("Soldier/SoldierName");
            this.mSoldierBtn = this.GetChild<CButton>("Soldier");
            if (this.mSoldierBtn != null)
            {
                this.mSoldierBtn.onClick.AddListener(this.OnClickSoldierHandler);
            }
        }

        /// <summary>
        /// Runs base cleanup first, then releases the icon sprite and detaches this cell's own
        /// click handler.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            if (this.mSodierTypeIcon != null)
            {
                this.mSodierTypeIcon.Discrete();
                this.mSodierTypeIcon = null;
            }
            if (this.mSoldierBtn != null)
            {
                this.mSoldierBtn.onClick.RemoveListener(this.OnClickSoldierHandler);
                this.mSoldierBtn = null;
            }

        }


        /// <summary>
        /// Data of another type, or a row without a soldier card, returns early and leaves the
        /// previous icon and text in place; the stored data is still replaced. The limit logic
        /// repeats the panel's: 3 unless the config overrides it.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);
            mSoldierIconCellData = value as SoldierIconCellData;
            if (mSoldierIconCellData == null || mSoldierIconCellData.mSoldier == null)
            {
                return;
            }
            if (this.mSodierTypeIcon != null && this.mNameTxt != null)
            {
                int count = 0;
                int learnSoldierLimit = 3;

                GameConfigSerializer serializer = API.Serial.GetSerializer<GameConfigSerializer>();
                if (serializer != null)
                {
                    learnSoldierLimit = API.Tools.IntParse(serializer.GetGameConfigById("LearnSoldierLimit"), 0);
                }

                // The level type identifies the card's soldier info. It is also compared by
                // hundreds below, so 1205 and 1201 both fall in group 12.
                int soldieType = this.mSoldierIconCellData.mSoldier.nSoldierLvType;
                SoldierSubTypeLvSerializer ines = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
                SoldierLvTypeInfo sst = ines.GetSoldierInfoByType(soldieType);
                HeroSerializer hs = API.Serial.GetSerializer<HeroSerializer>();

                HeroSoldierDataService service = API.DataService.Get<HeroSoldierDataService>();
                if (ines != null && sst != null && hs != null)
                {
                    
                    this.mSodierTypeIcon.ChangeSprite(sst.Icon);
                    this.mSodierTypeIcon.SetNativeSize();

                    if (service != null)
                    {
                        bool has = false;
                        HeroInfo hinfo = null;
                        // Counts the generals of this subtype whose hero config lists no
                        // ChangeType entry with a hundreds part equal to SubType. Example: with
                        // SubType 12, ChangeType {1203, 1501} matches (1203 / 100 = 12) and is not
                        // counted, while {1501} is counted. Generals without hero info or
                        // ChangeType are skipped and not counted.
                        List<General> list = service.GetGeneralListBySoldierRealType(sst.SubType);
                        if(list!=null)
                        { 
                            for (int i = 0; i < list.Count; i++)
                            {
                                // The flag is reset for each general so that one match does not
                                // carry over to the next.
                                has = false;
                                hinfo = hs.GetHeroInfoByHeroId(list[i].strID);
                                if (hinfo == null || hinfo.ChangeType == null)
                                {
                                    continue;
                                }
                                for (int j = 0; j < hinfo.ChangeType.Length; j++)
                                {
                                    int prefix2 = hinfo.ChangeType[j] / 100;
                                    if (prefix2 == sst.SubType)
                                    {
                                        has = true;  
                                        break;
                                    }
                                }
                                if (!has)
                                {
                                    count += 1;
                                }
                            }
                        }
                    }
                }

                string name = API.Text.GetNameString(this.mSoldierIconCellData.mSoldier.strID);

                // Checks whether the hero already has a soldier type in the same hundreds group as
                // this card, looked up by the hero's objIndex.
                bool sameTypeHave = false;
                if (service != null && mSoldierIconCellData!=null&&mSoldierIconCellData.mHero!=null)
                {
                    List<int> soldierTypes = service.GetSoldierTypeByHeropos(this.mSoldierIconCellData.mHero.objIndex);
                    if (soldierTypes != null)
                    {
                        for (int i = 0; i < soldierTypes.Count; i++)
                        {
                            if (soldierTypes[i] / 100 == soldieType / 100)
                            {
                                sameTypeHave = true;
                                break;
                            }
                        }
                    }
                }

                // Grey takes priority over the limit check; otherwise the line is red once count
                // reaches the limit, and green below it. Example: with a limit of 3, a count of 3
                // shows red and a count of 2 shows green, unless sameTypeHave is true.
                if (sameTypeHave)
                {
                    mNameTxt.text = API.StringHelper.StringBuilder(name, "\n", API.Text.GetUIString("StaticsFontColorGrey",API.Text.GetUIString("ActivityDetailLoopScrollItem", count, learnSoldierLimit)));
                    }
                else if (count >= learnSoldierLimit)
                {
                    mNameTxt.text = API.StringHelper.StringBuilder(name, "\n", API.Text.GetUIString("StaticsFontColorRed",API.Text.GetUIString("ActivityDetailLoopScrollItem",count,learnSoldierLimit)));
                }
                else
                {
                    mNameTxt.text = API.StringHelper.StringBuilder(name, "\n",API.Text.GetUIString( "StaticsFontColorGreen",(API.Text.GetUIString("ActivityDetailLoopScrollItem", count, learnSoldierLimit))));
                }

            }
        }

        /// <summary>
        /// Passes the card's level type, an empty object slot and the Jump open type, in the
        /// positional order the info panel reads them.
        /// </summary>
        private void OnClickSoldierHandler()
        {
            if (mSoldierIconCellData == null || mSoldierIconCellData.mSoldier == null)
            {
                return;
            }
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt(mSoldierIconCellData.mSoldier.nSoldierLvType);
            vs.AddObject(null);
            vs.AddInt((int)HeroSoldierInfoPanel.OpenType.Jump);
            API.UIService.Open<HeroSoldierInfoPanelService>(vs);
        }

    }

}

/*
 * Lists the fort effects from WarFortEffectSer, grouped under level headings, for the building at
 * the map coordinates given to OnShow. UpdateUI builds one WarFortSelItemData per heading and per
 * effect and fills the loop scroll rect with WarFortSelItemCell rows. While a cooldown is running,
 * a named count timer drives a countdown, and at zero it calls UpdateUI again with no cooldown. A
 * click on an unlocked, ready row raises SEL_WAR_WARN_ITEM with the effect id, which the panel
 * passes on to its owner.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using LitJson;

using System.Collections;
using System.Collections.Generic;
using Civilization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 防御effect
    /// </summary>
    public class WarFortSelPanel : IPanel
    {
        /// <summary>
        /// Raised at the end of every OnShow, after any list rebuild.
        /// </summary>
        public const int AFTER_SHOW_PANEL = 2002;
        public const int SEL_WAR_WARN_ITEM = 2003;

        /// <summary>
        /// Names the countdown timer, so UpdateUI and OnDestroy can find and destroy it.
        /// </summary>
        private const string CDTimerHandler = "eFFECTCDTimerHandler";

        private CText mCDText;
        private Button mCloseBtn;
        private LoopScrollRect mRect;
        private CRawImage mBgTex;

        private CText mOderAmountTxt;

        private DStratagemWarInfo mStratageminfo;

        private bool mDeclaWarCond;   //是否开战后获得的buff

        private int mnBuildX;

        private int mnBuildY;

        private int mnBuildLevel; //建筑物等级

        public WarFortSelPanel() : base("WarFortSelPanel")
        {

        }

        public override void OnStart()
        {

            mCDText = GetChild<CText>("UIFrame/CDTimeTxt");

            mCloseBtn = GetChild<Button>("UIFrame/btnClose");
            // The close button and the scroll rect are used without a null check, so both children
            // must exist.
            mCloseBtn.onClick.AddListener(OnClickClose);

            mRect = GetChild<LoopScrollRect>("CondScroll");
            mRect.SetCellClass<WarFortSelItemCell>();
            mRect.AddEventListener(SEL_WAR_WARN_ITEM, OnSelWarItem);

            mOderAmountTxt = GetChild<CText>("UIFrame/OderAmount");
            mBgTex = GetChild<CRawImage>("UIFrame/Bg");

            if (mBgTex != null)
                API.UITools.SetRawImage(mBgTex
                                , ResourceDefine.BackgroundPath
                                , ViewData.Background_Path
                                , "default");
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);

            // Needs at least two values, the building's X and then its Y; with fewer, the list is
            // not rebuilt, though AFTER_SHOW_PANEL still goes out.
            if (varStore != null && varStore.GetCount() > 1)
            {
                mnBuildX = varStore.GetInt(0);
                mnBuildY = varStore.GetInt(1);

                // Coordinates are cast to ushort for the lookup; if no building is found, the
                // level from an earlier show is kept.
                var buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)mnBuildX, (ushort)mnBuildY);
                if (buildInfo != null)
                {
                    mnBuildLevel = buildInfo.Level;
                }
                UpdateUI();
            }
            DispatchEvent(new UIEvent(AFTER_SHOW_PANEL));
        }

        /// <summary>
        /// 更新界面 effectBeginTime单位秒
        /// </summary>
        public void UpdateUI(int effctiveId = 0, int effctiveCD = 0, long effectBeginTime = 0)
        {
            // Called with no arguments, this builds the list with no cooldown. A caller passes the
            // cooldown length and start time, both in seconds, to lock every effect row until the
            // server clock passes their sum.
            string path = string.Empty;

            var warnEffectSer = API.Serial.GetXmlSerializer<WarFortEffectSer>(path);
            var warEffectInfo = warnEffectSer.GetData();

            // With no effect table, nothing changes, including any running countdown.
            if (warEffectInfo == null)
                return;

            if (mRect == null || mOderAmountTxt == null)
                return;

            //计算冷却时间
            int nCD = 0; //冷却时间
            if (effctiveCD > 0 && effectBeginTime > 0)
            {
                // Remaining seconds = begin + CD - server now; e.g. begin 1000, CD 300, now 1100
                // gives 200. A finished cooldown counts as zero and no timer starts.
                nCD = Mathf.Max(0, (int)(effectBeginTime + effctiveCD - API.GameTime.GetServerTimestamp));
            }
            var limitLevel = -1;
            var mListData = new List<WarFortSelItemData>();
            for (int i = 0; i < warEffectInfo.Length; ++i)
            {
                // A heading is added whenever LimitLevel rises above the highest level seen so
                // far. Levels 1, 1, 3 give heading 1, effect, effect, heading 3, effect. An
                // unsorted 3, 1 gives heading 3, effect, effect, with no heading for level 1.
                if (warEffectInfo[i].LimitLevel > limitLevel)
                {
                    limitLevel = warEffectInfo[i].LimitLevel;
                    WarFortSelItemData titleInfo = new WarFortSelItemData();
                    titleInfo.buildLevel = mnBuildLevel;
                    titleInfo.titleName = API.Text.GetUIString("UI_WarSelPanelSubTitle01", warEffectInfo[i].LimitLevel.ToString());
                    mListData.Add(titleInfo);
                }

                WarFortSelItemData dataInfo = new WarFortSelItemData();
                dataInfo.warnWarnEffect = warEffectInfo[i];
                dataInfo.buildLevel = mnBuildLevel;
                // All effect rows share the one cooldown value.
                dataInfo.CDTime = nCD;
                mListData.Add(dataInfo);
            }

            // The whole list is replaced on every call.
            mRect.ClearCells(false);
            mRect.SetObjectsToFill(new ArrayList(mListData));

            // The previous countdown is removed on every call, so at most one runs, and a call
            // without a cooldown stops it.
            if (Helper.Timer.IsHaveTimer(CDTimerHandler))
            {
                Helper.Timer.DestroyTimer(CDTimerHandler);
            }

            if (nCD > 0)
            {
                // Called once directly so the countdown text appears before the timer's first
                // tick.
                OnEffectTimer(nCD);
                Helper.Timer.CreateCountTimer(CDTimerHandler, nCD, OnEffectTimer);
            }
        }

        /// <summary>
        /// 更新指令使用次数
        /// </summary>
        public void SetOrderAmount(int oderAmount)
        {
            if (mOderAmountTxt != null)
            {
                mOderAmountTxt.text = API.Text.GetUIString("UI_WarSelPanel06", oderAmount);
            }
        }


        /// <summary>
        /// 冷却倒计时
        /// </summary>
        private void OnEffectTimer(int iCount, VarStore var = null)
        {
            // At zero or below, the text is cleared and the list is rebuilt with default
            // arguments. That gives nCD 0, makes ready rows clickable and starts no new timer.
            if (iCount <= 0)
            {
                if (mCDText != null)
                {
                    mCDText.text = string.Empty;
                }
                UpdateUI();
            }
            else
            {
                if (mCDText != null)
                {
                    // The remaining seconds are formatted by ConvertSecondToDate for
                    // UI_WarSelPanel10.
                    mCDText.text = API.Text.GetUIString("UI_WarSelPanel10", API.Tools.ConvertSecondToDate(iCount));
                }
            }
        }
        private void OnSelWarItem(Launch.Event.BubbleEventBase bEvent)
        {
            // Forwarded unchanged; the payload carries the chosen EffectID.
            DispatchEvent(bEvent);
        }

        public override void OnHide()
        {

            base.OnHide();
        }

        private void OnClickClose()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));   //CLOSE事件
        }

        public override void OnDestroy()
        {
            if (mRect != null)
            {
                mRect.ClearCells(false);
                mRect.RemoveEventListeners();
                mRect = null;
            }
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickClose);
                mCloseBtn = null;
            }

            // The named timer is destroyed as well; if left running, its callback would call
            // UpdateUI on this panel.
            if (Helper.Timer.IsHaveTimer(CDTimerHandler))
            {
                Helper.Timer.DestroyTimer(CDTimerHandler);
            }
            mBgTex = null;
            base.OnDestroy();
        }

    }


    /// <summary>
    /// One list row. It is a heading when warnWarnEffect is null and titleName is set, otherwise an
    /// effect row. buildLevel and CDTime decide whether an effect row can be chosen.
    /// </summary>
    public class WarFortSelItemData
    {
        public WarFortEffectInfo warnWarnEffect;   //战争
        public string titleName;
        public int buildLevel;
        public int CDTime; //冷却时间
    }

    /// <summary>
    /// 战争effectCell
    /// </summary>
    public class WarFortSelItemCell : ScrollCellBase
    {
        private GameObject TitleObj;
        private GameObject DetailObj;

        private CText titleTxt;
        private CText nameTxt;
        private CText contentTxt;

        private CText sellBtnTxt;
        private CButton mSelBtn;
        private RectTransform mRectTrans;

        private WarFortSelItemData mData;

        public WarFortSelItemCell()
        {
        }

        public override void Init()
        {
            TitleObj = GetChild("Title");
            DetailObj = GetChild("Detail");

            titleTxt = GetChild<CText>("Title/Text");
            nameTxt = GetChild<CText>("Detail/Name/Text");
            contentTxt = GetChild<CText>("Detail/Content");
            sellBtnTxt = GetChild<CText>("Detail/BtnSel/Text");
            mSelBtn = GetChild<CButton>("Detail/BtnSel");

            // The cell's own RectTransform, whose height SetData sets per row type.
            mRectTrans = GetComponent<RectTransform>();
            mSelBtn.onClick.AddListener(OnClickSel);
        }

        private void OnClickSel()
        {
            // Heading rows carry no effect, so a click on them sends nothing.
            if (mData.warnWarnEffect == null)
                return;

            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mData.warnWarnEffect.EffectID);
            DispatchEvent(new UIEvent(WarFortSelPanel.SEL_WAR_WARN_ITEM, var));
        }

        public override void SetData(object value)
        {
            mData = value as WarFortSelItemData;
            // Without data or a RectTransform, the cell is left as it was.
            if (mData == null || mRectTrans == null)
                return;

            TitleObj.SetActive(mData.warnWarnEffect == null);
            DetailObj.SetActive(mData.warnWarnEffect != null);

            if (mData.warnWarnEffect != null)
            {
                // Effect rows are 100 high and headings 50; the width is kept.
                mRectTrans.sizeDelta = new Vector2(mRectTrans.sizeDelta.x, 100);

                nameTxt.text = API.Text.GetUIString(mData.warnWarnEffect.Name);
                contentTxt.text = API.Text.GetUIString(mData.warnWarnEffect.Desc);

                // Only a cooldown of exactly 0 counts as ready here; UpdateUI clamps the remaining
                // time at 0, so a finished cooldown qualifies. Example: a level 3 building with
                // LimitLevel 5 gives a disabled button with the UI_WarSelPanel05 text.
                mSelBtn.interactable = mData.CDTime == 0 && mData.buildLevel >= mData.warnWarnEffect.LimitLevel;
                if (mData.buildLevel >= mData.warnWarnEffect.LimitLevel)      //满足建筑条件
                {
                    // Unlocked rows show the Consume cost followed by the UIAlliance054 text.
                    sellBtnTxt.text = API.StringHelper.StringBuilder(mData.warnWarnEffect.Consume.ToString()
                          , API.Text.GetUIString("UIAlliance054"));
                }
                else   //展示解锁等级
                {
                    sellBtnTxt.text = API.Text.GetUIString("UI_WarSelPanel05");
                }
            }
            else
            {
                mRectTrans.sizeDelta = new Vector2(mRectTrans.sizeDelta.x, 50);
                titleTxt.text = mData.titleName;
            }
        }

        public override void Destroy()
        {
            if (mSelBtn != null)
            {
                // Only the button listener is released here.
                mSelBtn.onClick.RemoveListener(OnClickSel);
                mSelBtn = null;
            }
        }

    }
}

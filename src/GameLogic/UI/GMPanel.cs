/*
 * Drives a debug command console: the left list picks a menu group, the right list shows that
 * group's commands, the middle list logs each sent command, and the input field submits free text
 * through the Execute button or the Enter key. Every submission goes through SendGMMessage, which
 * echoes it, records it in a history shared by all panel instances, and either handles it in
 * OnLocalGM or forwards it to the server. Up and Down arrows, polled each frame while the panel is
 * shown, step through that history. Some local commands create ArmyTest objects that emit fake
 * marches on a repeat timer.
 */
using Civilization.Core.Interface;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Civilization.Launch.Event;
using Civilization.Launch;
using Civilization.Core.Var;
using Civilization.GameLogic.Tools;
using Civilization.Core;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Scene.Fight;

namespace Civilization.GameLogic.UI
{
    public class GMPanel : IPanel
    {
        /// <summary>
        /// Static, so the history survives closing and reopening the panel; the oldest entries sit
        /// at the front.
        /// </summary>
        private static List<string> mTextHistorys = new List<string>();
        /// <summary>
        /// Event id bubbled by GMMiddleScrollCell when a result row is clicked.
        /// </summary>
        public const int OnClickMidScrollEvent = 12345;
        /// <summary>
        /// One timer name is reused for both delayed hero and reward panels.
        /// </summary>
        private const string ShowHeroPanelTimer = "ShowHeroPanelTimer";
        private Button mClose;
        private Button mCopy;
        private LoopVerticalScrollRect mLeftScrollRect;
        private CInputField mInputField;
        private LoopVerticalScrollRect mRightScrollRect;
        private LoopVerticalScrollRect mMiddleScrollRect;
        private Button mExecute;
        /// <summary>
        /// Cursor into mTextHistorys; a value equal to Count means past the newest entry, so the
        /// next Up returns the newest.
        /// </summary>
        private int mIndexHistory;
        private const int MAXHISTORY = 128;
        /// <summary>
        /// Every result line shown in the middle list, in order; the list is refilled in full on
        /// each addition, and Copy joins it.
        /// </summary>
        private List<GMMiddleScrollCell.MiddleCell> mGmResults = new List<GMMiddleScrollCell.MiddleCell>();
        public GMPanel() : base("GMPanel", true)
        { }

        public override void OnStart()
        {
            mClose = this.GetChild<Button>("Close");
            mClose.onClick.AddListener(OnClickCloseHandler);
            mInputField = this.GetChild<CInputField>("Bottom/InputField");
            mExecute = this.GetChild<Button>("Bottom/Execute");
            mExecute.onClick.AddListener(OnClickExecuteHandler);
            mCopy = this.GetChild<Button>("Bottom/Copy");
            mCopy.onClick.AddListener(OnClickCopyHandler);

            mRightScrollRect = this.GetChild<LoopVerticalScrollRect>("Right/RightScrollRect");
            mRightScrollRect.SetCellClass<GMRightScrollCell>();
            mRightScrollRect.AddEventListener(GMRightScrollCell.GMRightScrollExecute, OnRightScrollEexcute);

            mLeftScrollRect = this.GetChild<LoopVerticalScrollRect>("Left/LeftScrollRect");
            mLeftScrollRect.SetCellClass<GMLeftScrollCell>();
            mLeftScrollRect.AddEventListener(GMLeftScrollCell.SelectedEvent, OnSelectGMTypeHandler);

            mMiddleScrollRect = this.GetChild<LoopVerticalScrollRect>("Middle/MiddleScrollRect");
            mMiddleScrollRect.SetCellClass<GMMiddleScrollCell>();
            mMiddleScrollRect.AddEventListener(OnClickMidScrollEvent, OnClickMiddleScroll);

            // Places the cursor past the newest entry of the static history, so the first Up in a
            // new panel recalls the last command.
            InitMidScrollContent();
        }

        public override void OnShow(VarStore varStore)
        {
            base.OnShow(varStore);

            // The caller passes the menu list as the store's object; the first group's items fill
            // the right list to match the selection of index 0.
            List<GMPanelService.GMMenuItem> gmMenuItems = varStore.GetObject() as List<GMPanelService.GMMenuItem>;
            mLeftScrollRect.SetObjectsToFill(new System.Collections.ArrayList(gmMenuItems));

            mLeftScrollRect.SelectedIndex = 0;

            mRightScrollRect.SetObjectsToFill(new System.Collections.ArrayList(gmMenuItems[0].Items));
            //键值输入相应
            API.UpdateFrame.Add(this, OnUpdateKeyPass);
        }

        /// <summary>
        /// 键值监听
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnUpdateKeyPass(BubbleEventBase bEvent)
        {
            // At most one key acts per frame, checked in this order.
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                mInputField.text = GetHistoryUp();
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                mInputField.text = GetHistoryDown();
            }
            else if (Input.GetKeyDown(KeyCode.Return) ||
                Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                OnClickExecuteHandler();
            }
        }


        public override void OnHide()
        {
            base.OnHide();
            API.UpdateFrame.Remove(this);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // The list is nulled after clearing, so AddGMResult must not run after destroy.
            mGmResults.Clear();
            mGmResults = null;

            if(mClose != null)
            {
                mClose.onClick.RemoveListener(OnClickCloseHandler);
                mClose = null;
            }

            if(mExecute != null)
            {
                mExecute.onClick.RemoveListener(OnClickExecuteHandler);
                mExecute = null;
            }
            if(mCopy != null)
            {
                mCopy.onClick.RemoveListener(OnClickCopyHandler);
                mCopy = null;
            }

            if(mMiddleScrollRect != null)
            {
                mMiddleScrollRect.RemoveEventListener(OnClickMidScrollEvent, OnClickMiddleScroll);
                mMiddleScrollRect.ClearCells(false);
                mMiddleScrollRect = null;
            }

            mLeftScrollRect.RemoveEventListener(GMLeftScrollCell.SelectedEvent, OnSelectGMTypeHandler);
            mRightScrollRect.RemoveEventListener(GMRightScrollCell.GMRightScrollExecute, OnRightScrollEexcute);
        }

        private void InitMidScrollContent()
        {
            // With no history the cursor stays at 0, which equals Count anyway.
            if ( mTextHistorys != null && mTextHistorys.Count > 0 )
            {
                mIndexHistory = mTextHistorys.Count;
            }
        }

        /// <summary>
        /// 添加历史纪录
        /// </summary>
        /// <param name="text"></param>
        public void AddHistorys(string text)
        {
            if(string.IsNullOrEmpty(text) == false)
            {
                // A repeated command moves to the newest slot instead of appearing twice.
                if(mTextHistorys.Contains(text))
                {
                    mTextHistorys.Remove(text);
                }
                // At the cap of 128 the oldest entry is dropped before adding.
                if(mTextHistorys.Count >= MAXHISTORY)
                {
                    mTextHistorys.Remove(mTextHistorys[0]);
                }
                mTextHistorys.Add(text);
                // Any new entry resets navigation to just past the newest item.
                mIndexHistory = mTextHistorys.Count;
            }
        }

        /// <summary>
        /// 获取上一条历史纪录
        /// </summary>
        /// <returns></returns>
        private string GetHistoryUp()
        {
            if(mTextHistorys.Count > 0)
            {
                // With history [a, b, c] and cursor 3, Up gives c (index 2), then b (1), and at 0
                // it keeps returning a.
                mIndexHistory--;
                if(mIndexHistory < 0)
                {
                    mIndexHistory = 0;
                }
                // Keeps the cursor within the list after decrementing.
                if(mIndexHistory >= mTextHistorys.Count)
                {
                    mIndexHistory = mTextHistorys.Count - 1;
                }
                return mTextHistorys[mIndexHistory];
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取下一条历史纪录
        /// </summary>
        /// <returns></returns>
        private string GetHistoryDown()
        {
            if (mTextHistorys.Count > 0)
            {
                // Down stops at the newest entry and never returns to the past-end position, so
                // with [a, b, c] at cursor 1 it returns c twice in a row.
                mIndexHistory++;
                if (mIndexHistory > mTextHistorys.Count - 1)
                {
                    mIndexHistory = mTextHistorys.Count - 1;
                }
                return mTextHistorys[mIndexHistory];

            }
            return string.Empty;
        }

        private void OnRightScrollEexcute(BubbleEventBase bEvent)
        {

            // The right cell stores the command string in slot 0 and its GMItem in slot 1.
            BubbleEvent data = bEvent as BubbleEvent;

            string value = data.data.GetString();
            GMPanelService.GMItem item = data.data.GetObject(1) as GMPanelService.GMItem;
            if (item != null )
            {
                // A composite item runs each child's Command in order, each as its own submission;
                // otherwise the cell's string is sent.
                if(item.Items.Count > 0)
                {
                    for (int i = 0; i < item.Items.Count; i++)
                    {
                        SendGMMessage(item.Items[i].Command);
                    }
                }else
                {
                    SendGMMessage(value);
                }
            }
        }

        public void AddGMResult(string result,Color color)
        {
            mGmResults.Add(new GMMiddleScrollCell.MiddleCell(result,color));
            // The whole list is refilled from a copy each time, so the middle list mirrors
            // mGmResults.
            mMiddleScrollRect.SetObjectsToFill(new System.Collections.ArrayList(mGmResults));
        }

        private void OnSelectGMTypeHandler(BubbleEventBase bEvent)
        {
            BubbleEvent data = bEvent as BubbleEvent;
            GMPanelService.GMMenuItem item = data.data.GetObject() as GMPanelService.GMMenuItem;
            // Switching the left group replaces the right list's contents and redraws its cells.
            mRightScrollRect.SetObjectsToFill(new System.Collections.ArrayList(item.Items));
            mRightScrollRect.RefreshCells();
        }

        private void OnClickMiddleScroll(BubbleEventBase bEvent)
        {
            BubbleEvent data = bEvent as BubbleEvent;
            GMMiddleScrollCell.MiddleCell Data = data.data.GetObject() as GMMiddleScrollCell.MiddleCell;
            if (Data != null)
            {
                // Clicking a logged line puts it back into the input for editing or re-sending.
                this.mInputField.text = Data.value;
            }
        }

        private void OnClickCloseHandler()
        {
            API.UIService.Close<GMPanelService>();
        }

        private void OnClickExecuteHandler()
        {
            string value = mInputField.text;
            SendGMMessage(value);
        }

        private void OnClickCopyHandler()
        {
            if (mGmResults != null)
            {
                string value = string.Empty;
                for (int i = 0; i < mGmResults.Count; i++)
                {
                    // Each result's text is passed to the string helper together with a CRLF,
                    // building one block for the system clipboard.
                    value = API.StringHelper.StringBuilder(value, mGmResults[i].value, "\r\n");
                }
                GUIUtility.systemCopyBuffer = value;
            }
        }

       
        private void SendGMMessage(string value)
        {
            if(string.IsNullOrEmpty(value) == false)
            {
                // The command is logged in green and stored in history before it runs, whether it
                // is handled locally or sent.
                AddGMResult(value, Color.green);
                AddHistorys(value);
                mInputField.text = string.Empty;
                // Clears and refocuses the input so the next command can be typed right away.
                mInputField.Select();
                mInputField.ActivateInputField();
                // OnLocalGM returns false for text it does not consume, and only that text is sent
                // to the server.
                if (OnLocalGM(value) == false)
                {
                    Helper.Net.SendGM(value);
                }
            }
        }

        /// <summary>
        /// GM本地处理
        /// </summary>
        /// <param name="value"></param>
        private bool OnLocalGM(string value)
        {
            //本地调试开关
            if (LaunchInfo.bGM)
            {
                // Commands are matched by prefix in this order, so the first branch whose prefix
                // fits wins. A branch returns true once it has acted, while several branches fall
                // through to the final false when they get too few arguments, and that text then
                // goes to the server.
                if (value.StartsWith("CanSelect") || value.StartsWith("canselect"))
                {
                    string[] param = value.Split(' ');
                    if (param.Length >= 2)
                    {
                        int result = API.StringHelper.IntParse(param[1]);
                        // Any number other than 1 turns the option off, e.g. "CanSelect 1" turns
                        // it on and "CanSelect 0" turns it off.
                        API.Setting.GM_CanSelect = (result == 1);
                        if (API.Setting.GM_CanSelect)
                        {
                            API.CommonUI.ShowSystemText("开启GM命令自选道具", Civilization.Lanuch.SystemText.SystemType.Text, false);
                        }
                        else
                        {
                            API.CommonUI.ShowSystemText("关闭GM命令自选道具", Civilization.Lanuch.SystemText.SystemType.Text, false);
                        }
                    }
                    return true;
                }
                else if (value.StartsWith("patchs"))
                {
                  // Both helper commands return true even on malformed input, so that input is
                  // never forwarded.
                  return OnPatchCommand(value);
                }
                else if(value.StartsWith("customPath"))
                {
                    return OnCustomPathCommand(value);
                }else if(value.StartsWith("netclose"))
                {
                    Helper.Net.Disconnect(true);
                    return true;
                }else if(value.Equals("CityPanel"))
                {
                    // Exact match only; opens the city panel and closes this console.
                    API.UIService.Open<Civilization.GameLogic.Service.CityPanleService>(null);
                    API.UIService.Close<GMPanelService>();
                    return true;
                }
                else if(value.StartsWith("BattleLog"))
                {
                    string[] bParam = value.Split(' ');
                    if (bParam.Length >= 2)
                    {
                        // "BattleLog" with no argument still counts as handled.
                        bool bResult = API.StringHelper.BoolParse(bParam[1]);
                        NativeToolsEx.SetBattleLogEnable(bResult);
                    }
                    return true;
                }
                else if(value.StartsWith("LocalFind"))
                {
                    string[] gParam = value.Split(' ');
                    if (gParam.Length >= 2)
                    {
                        bool gResult = API.StringHelper.BoolParse(gParam[1]);
                        if(gResult)
                        {
                            API.DataService.Open<Civilization.GameLogic.Service.FindRoadService>(null);
                        }else
                        {
                            API.DataService.Close<Civilization.GameLogic.Service.FindRoadService>();
                        }
                        // Without an argument this branch falls through and the text is sent to
                        // the server.
                        return true;
                    }

                }else if(value.StartsWith("Keyboard"))
                {
                    string[] gParam = value.Split(' ');
                    if (gParam.Length >= 2)
                    {
                        bool gResult = API.StringHelper.BoolParse(gParam[1]);
                        ShowFps.KeyBoard = gResult;
                        return true;
                    }
                }else if(value.StartsWith("MouseSpeed"))
                {
                    string[] gParam = value.Split(' ');
                    if (gParam.Length >= 2)
                    {
                        int gResult = API.StringHelper.IntParse(gParam[1]);
                        ShowFps.MouseSpeed = gResult;
                        return true;
                    }
                }else if(value.StartsWith("BattleParam"))
                {
                    string[] gParam = value.Split(' ');
                    if (gParam.Length >= 4)
                    {
                        int gResult = API.StringHelper.IntParse(gParam[1]);
                        bool bResult = API.StringHelper.BoolParse(gParam[2]);
                        bool hResult = API.StringHelper.BoolParse(gParam[3]);
                        NativeToolsEx.SetDebugParam(gResult,bResult, hResult);
                        return true;
                    }
                }else if(value.StartsWith("occupyarea"))
                {
                    string[] gParam = value.Split(' ');
                    if (gParam.Length >= 2)
                    {
                        int gResult = API.StringHelper.IntParse(gParam[1]);
                        Area area = WorldMapManager.Instance.GetArea(gResult);

                        // Sends one occupy_city command for each sub-region of the given area's
                        // parent. Each one goes through SendGMMessage, so it is logged, added to
                        // history and, matching no local prefix, forwarded to the server.
                        List<Area> areaList = WorldMapManager.Instance.GetSubRegion(area.parent);
                        for(int i=0;i<areaList.Count;i++)
                        {
                            string message = API.StringHelper.StringBuilder("occupy_city ", areaList[i].center.x ," ", areaList[i].center.y);
                            SendGMMessage(message);
                        }
                        return true;
                    }
                }
                else if(value.StartsWith("ShowHero") || value.StartsWith("showhero"))
                {
                    string[] gParam = value.Split(' ');
                    if(gParam.Length >= 2)
                    {
                        // Arguments are a key, an optional count (default 1) and an optional delay
                        // (default 10), e.g. "ShowHero k 2 3" opens the hero card panel for k with
                        // count 2 after a delay of 3.
                        string resurceKey = gParam[1];
                        int count = 1;
                        float delayTime = 10;
                        if(gParam.Length >= 3)
                        {
                            count = API.StringHelper.IntParse(gParam[2],0);
                        }
                        if(gParam.Length >= 4)
                        {
                            delayTime = API.StringHelper.FloatParse(gParam[3],0f);
                        }
                        VarStore varStore = VarStore.CreateVarStore();
                        varStore.AddString(resurceKey);
                        varStore.AddInt(count);
                        // Replaces any pending hero timer so only the latest request fires.
                        if(Helper.Timer.IsHaveTimer(ShowHeroPanelTimer) )
                        {
                            Helper.Timer.DestroyTimer(ShowHeroPanelTimer);
                        }
                        Helper.Timer.CreateNormalTimer(ShowHeroPanelTimer, delayTime, DelayShowHeroPanel, varStore);
                        return true;
                    }
                }
                else if(value.StartsWith("ShowReward") || value.StartsWith("showreward"))
                {
                    string[] gParam = value.Split(' ');
                    if (gParam.Length >= 2)
                    {
                        float delayTime = 10;
                        // Needs at least four tokens: delay, order, then key and count pairs. For
                        // example, "ShowReward 5 abc gold 100" waits 5 and then shows order abc
                        // with {gold: 100}. A trailing key with no count is skipped, and with only
                        // two or three tokens the command falls through to the server.
                        if (gParam.Length >= 4)
                        {
                            delayTime = API.StringHelper.FloatParse(gParam[1], 0f);
                            string order = gParam[2];
                            Dictionary<string, int> through = new Dictionary<string, int>();

                            for (int i = 3; i < gParam.Length - 1; i+=2)
                            {
                                through.Add(gParam[i], API.StringHelper.IntParse(gParam[i + 1], 0));
                            }

                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddString(order);
                            varStore.AddObject(through);
                            // Uses the same timer name as ShowHero.
                            Helper.Timer.CreateNormalTimer(ShowHeroPanelTimer, delayTime, DelayShowRewardPanel, varStore);
                            return true;

                        }

                    }
                }
                else if(value.StartsWith("SuperBattleDebugMode"))
                {
                    API.Setting.SuperBattleDebugMode = true;
                    return true;
                }
                else if(value.StartsWith("QuickAttack"))
                {
                    API.Setting.QuickAttack = true;
                    return true;
                }else if(value.StartsWith("ChangeMain") || value.StartsWith("changemain"))
                {
                    string[] gParam = value.Split(' ');
                    if (gParam.Length >= 2)
                    {
                        int mainPanelState = API.Tools.IntParse(gParam[1]);
                        // Only the value 1 forces phone mode; the main panel, if open, is told to
                        // recompute its layout.
                        API.Setting.ForceMainPanelToPhoneMode = (mainPanelState == 1);
                        Civilization.GameLogic.Service.MainPanelService mainService = API.UIService.Get<Civilization.GameLogic.Service.MainPanelService>();
                        if(mainService != null)
                        {
                            mainService.UpdateScreenResolution();
                        }
                        return true;
                    }
                }
                else if(value.StartsWith("ShowObjIndex") || value.StartsWith("showobjindex"))
                {
                    API.Setting.ShowObjIndex = true;
                    return true;
                }
                else if(value.StartsWith("OpenAutoSaoDang"))
                {
                    API.Setting.OpenAutoSaoDang = true;
                    return true;
                }
                else if(value.StartsWith("SetBoatStyle"))
                {
                    string[] gParam = value.Split(' ');
                    if (gParam.Length >= 2)
                    {
                        API.Setting.BoatType = API.Tools.IntParse(gParam[1]);
                    }
                    return true;
                }else if(value.StartsWith("TestCoverFog"))
                {
                    string[] gParam = value.Split(' ');
                    if(gParam.Length >= 3)
                    {
                        // Acts only while the fog service is running, but returns true either way.
                        if(API.DataService.StateRunning<Civilization.GameLogic.Service.FogWarService>())
                        {
                            API.DataService.Get<Civilization.GameLogic.Service.FogWarService>().TestCoverFog(API.Tools.IntParse( gParam[1]), API.Tools.IntParse( gParam[2]));
                        }
                    }
                    return true;
                }else if(value.StartsWith("HideQQ"))
                {
                    // When the main panel is not running, the command falls through to the server.
                    if(API.UIService.StateRunning<Civilization.GameLogic.Service.MainPanelService>())
                    {
                        API.UIService.Get<Civilization.GameLogic.Service.MainPanelService>().SetQQButtonActive(false);
                        API.UIService.Get<Civilization.GameLogic.Service.MainPanelService>().SetGmButtonActive(false);
                        return true;
                    }
                }else if(value.StartsWith("FULLSCREEN"))
                {
                    // Toggles full screen: it leaves full screen, or enters it at the last entry
                    // of Screen.resolutions. Either way the command falls through to false and is
                    // also sent to the server.
                    if(Screen.fullScreen)
                    {
                        Screen.fullScreen = false;
                    }else
                    {
                        Resolution[] resList = Screen.resolutions;
                        if(resList != null && resList.Length > 0)
                        {
                            Screen.SetResolution(resList[resList.Length-1].width, resList[resList.Length - 1].height,true);
                        }

                    }
                }
                else if(value.StartsWith("GOTO") || value.StartsWith("goto"))
                {
                    string[] gParam = value.Split(' ');
                    if(gParam.Length >= 2)
                    {
                        int value1 = API.Tools.IntParse(gParam[1], 0);
                        // The result of GoTo decides whether the text is still sent to the server.
                        return API.GoToTools.GoTo(value1, null);
                    }

                }
                return false;
            }
            // With the local debug switch off, every command counts as handled, so SendGMMessage
            // forwards nothing to the server.
            return true;
        }

        /// <summary>
        /// Timer callback for ShowReward: it expects the order string in slot 0 and the key and
        /// count pairs in slot 1, and shows both the treasure panel and the item award panel.
        /// </summary>
        private void DelayShowRewardPanel(VarStore var)
        {
            if (var == null)
                return;
            Dictionary<string, int> pairs = var.GetObject(1) as Dictionary<string, int>;
            if(pairs != null)
            {
                API.CommonUI.ShowWorldTreasureAwardPanel(var.GetString(0), pairs);
                API.CommonUI.ShowAwardPanelByItem(pairs);
            }
        }

        /// <summary>
        /// Timer callback for ShowHero; it copies key and count into a fresh store before opening
        /// the hero card panel.
        /// </summary>
        private void DelayShowHeroPanel(VarStore var)
        {
            if (var == null)
                return;
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(var.GetString(0));
            varStore.AddInt(var.GetInt(1));
            API.UIService.Open<Civilization.GameLogic.Service.ShowHeroCardPanelService>(varStore);
        }

        /// <summary>
        /// Format: customPath center speed speedRange interval targets, then optionally lineColor,
        /// marchStyles and boatStyles, with targets separated by ';'. Each target gets one ArmyTest
        /// marching from that target to the center. Returns true even with too few tokens.
        /// </summary>
        private bool OnCustomPathCommand(string value)
        {
            string[] gParam = value.Split(' ');
            if (gParam.Length >= 6)
            {
                Vector2 center = API.StringHelper.ParseVector2(gParam[1]);
                IntVector2 centerPos = new IntVector2(center.x, center.y);
                float spactime = API.StringHelper.FloatParse(gParam[2]);
                Vector2 speedRange = API.StringHelper.Vector2Parse( gParam[3]);
                float interval = API.StringHelper.FloatParse(gParam[4]);
                string toPos = gParam[5];
                string[] posArr = toPos.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
                List<Vector2> toPosArr = new List<Vector2>();
                for (int j = 0; j < posArr.Length; j++)
                {
                    Vector2 posValue = API.StringHelper.ParseVector2(posArr[j]);
                    toPosArr.Add(posValue);
                }

                int lineColor = 0;
                int[] marchStyleArr = new int[0];
                int[] boatStyleArr = new int[0];
                // With more than six tokens, tokens six to eight give the relation color and
                // comma-separated style id lists.
                if (gParam.Length > 6)
                {
                    lineColor = API.Tools.IntParse(gParam[6]);
                    marchStyleArr = API.Tools.ParseIntArray(gParam[7], ',');
                    boatStyleArr = API.Tools.ParseIntArray(gParam[8], ',');
                }
                for (int i = 0; i < toPosArr.Count; i++)
                {
                    // The object is not kept here; it works through the repeat timer its
                    // constructor registers.
                    ArmyTest armyTest = new ArmyTest(toPosArr[i], center, spactime, (int)speedRange.x, (int)speedRange.y,  interval, lineColor, marchStyleArr, boatStyleArr);
                }
            }
            return true;
        }

        /// <summary>
        /// 行军数量打桩
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool OnPatchCommand(string value)
        {

            // Format: patchs count center speed speedRange interval, with the same optional
            // trailing tokens as customPath. It starts up to count march streams from areas around
            // the center's area toward the center point.
            string[] gParam = value.Split(' ');
            if (gParam.Length >= 6)
            {
                int count = API.StringHelper.IntParse(gParam[1]);
                Vector2 center = API.StringHelper.ParseVector2(gParam[2]);
                IntVector2 centerPos = new IntVector2(center.x, center.y);
                float spactime = API.StringHelper.FloatParse(gParam[3]);
                Vector2 speedRange = API.StringHelper.Vector2Parse(gParam[4]);
                float interval = API.StringHelper.FloatParse(gParam[5]);

                int lineColor = 0;
                int[] marchStyleArr = new int[0];
                int[] boatStyleArr = new int[0];
                if (gParam.Length > 6)
                {
                    lineColor = API.Tools.IntParse(gParam[6]);
                    marchStyleArr = API.Tools.ParseIntArray(gParam[7], ',');
                    boatStyleArr = API.Tools.ParseIntArray(gParam[8], ',');
                }

                Area area = WorldMapManager.Instance.GetArea(centerPos.x, centerPos.y);
                List<ushort> areaIds = new List<ushort>();

                // Collects centers of up to count areas around the center area, excluding that
                // area itself.
                List<Vector2> posList = GetAreas(centerPos, count, area.index);
                Vector2 selfPos = new Vector2(centerPos.x, centerPos.y);

                // Bounded by both count and the number of areas found, since fewer may exist.
                for (int i = 0; i < count && i < posList.Count; i++)
                {

                    ArmyTest armyTest = new ArmyTest(posList[i], selfPos, spactime, (int)speedRange.x, (int)speedRange.y, interval, lineColor, marchStyleArr, boatStyleArr);
                }
            }
            return true;
        }

        /// <summary>
        /// Emits a stream of fake fight marches from startPos to endPos: a random total is chosen
        /// up front, and one march is created per timer tick until that total is reached.
        /// </summary>
        private class ArmyTest
        {
            private Vector2 startPos;
            private Vector2 endPos;
            private float speed;
            private int min;
            private int max;
            private float interval;
            private int[] marchStyleArr;
            private int[] boatStyleArr;


            private int total;
            private int current;
            private string timeKey;

            private int lineColor = 1;
            public ArmyTest(Vector2 startPos, Vector2 endPos, float speed, int min, int max, float interval, int lineColor, int[] marchStyleArr, int[] boatStyleArr)
            {
                this.startPos = startPos;
                this.endPos = endPos;
                this.speed = speed;
                this.min = min;
                this.max = max;
                this.interval = interval;
                this.lineColor = lineColor;
                this.marchStyleArr = marchStyleArr;
                this.boatStyleArr = boatStyleArr;

                // Integer Random.Range excludes max, so min 2 and max 5 gives 2 to 4 marches.
                total = UnityEngine.Random.Range(min, max);
                current = 0;
                // With max 0 or less no timer starts, so nothing is ever created.
                if (max > 0)
                {
                    // The timer name is built from both endpoints.
                    timeKey = "ArmyTest_" + startPos.ToString() + endPos.ToString();
                    Helper.Timer.CreateRepeatTimer(timeKey, interval, OnTimerHandler, null);
                }
            }

            private void OnTimerHandler(VarStore varStore)
            {
                // One march per tick; the tick after the last march destroys the timer.
                if (current < total)
                {
                    Create();
                    current++;
                }
                else
                {
                    Helper.Timer.DestroyTimer(timeKey);
                }
            }

            public void Create()
            {
                MarchInfo marchInfo = new MarchInfo();
                marchInfo.uniqueId = UnityEngine.Random.Range(0, 1000000000).ToString();
                marchInfo.eventType = MarchType.PURPOSE_TYPE_FIGHT;
                marchInfo.fightResult = FightResultType.Win;
                marchInfo.SetSoldierType("1,0,2");
                marchInfo.playerId = "test";
                // The relation comes straight from the command's line color number.
                marchInfo.relation = (MarchInfo.Relation)lineColor;
                System.Random random = new System.Random();


                if (marchStyleArr != null && marchStyleArr.Length > 0)
                {
                    marchInfo.marchStyleID = (short)API.Tools.GetRandom(marchStyleArr);
                }

                if (boatStyleArr != null && boatStyleArr.Length > 0)
                {
                    marchInfo.boatStyle = (short)API.Tools.GetRandom(boatStyleArr);
                }

                marchInfo.points = new Vector2[] { startPos, endPos };
                float distance = Vector2.Distance(startPos, endPos);
                // Travel time is distance divided by the speed argument, truncated; e.g. a
                // distance of 100 at speed 4 gives 25, so the march ends 25 after the current
                // server timestamp.
                long time = (long)(distance / speed);
                marchInfo.times = new List<long>() { API.GameTime.GetServerTimestamp, (API.GameTime.GetServerTimestamp + time) };

                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(marchInfo);
                // Other systems receive the fake march through the March_Create event.
                API.Event.Send(EventDefine.March_Create, varStore);
            }
        }

        /// <summary>
        /// Returns the centers of up to count areas near center, skipping mineId, in the order they
        /// were found.
        /// </summary>
        private List<Vector2> GetAreas(IntVector2 center, int count, int mineId)
        {
            Area area = WorldMapManager.Instance.GetArea(center.x, center.y);
            List<ushort> areaIds = new List<ushort>(count);
            int index = 0;
            GetAreas(ref areaIds, ref index, area.index, count, mineId);

            List<Vector2> noMineList = new List<Vector2>();
            for(int i = 0;i<areaIds.Count;i++)
            {
                Area tmpArea = WorldMapManager.Instance.GetArea(areaIds[i]);

                noMineList.Add(new Vector2(tmpArea.center.x, tmpArea.center.y));
            }
            return noMineList;
        }

        //递归获取每个子区的指定数量区域
        private void GetAreas(ref List<ushort> areaIds, ref int index,
            ushort areaId, int count, int mineId)
        {
            // Breadth-first expansion: adds this area's unseen neighbors until count is reached,
            // then walks the collected list through the shared index and expands each entry in
            // turn. E.g. with count 3 and center neighbors [5, 6], it collects [5, 6], then
            // expanding 5 adds its first new neighbor.
            Area area = WorldMapManager.Instance.GetArea(areaId);
            List<ushort> tmp = area.neightbors;
            for (int i = 0; i < tmp.Count; i++)
            {
                if (areaIds.Count < count && areaIds.Contains(tmp[i]) == false && mineId != tmp[i])
                {
                    areaIds.Add(tmp[i]);
                }

            }
            // Stops once count is reached or every collected area has been expanded.
            while (index < areaIds.Count && areaIds.Count < count)
            {
                GetAreas(ref areaIds, ref index, areaIds[index++], count, mineId);
            }
        }
    }
}

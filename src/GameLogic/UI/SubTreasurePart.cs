/*
 * Runs the daily world treasure activity panel. OnStart binds the buttons, reads the cost and time
 * window from game config, and fills the list with treasure entries whose hero script is
 * "WorldNpc". It also registers a server callback and a PlayerResCount binding. SetState chooses
 * the free button, the cost button or the notice from the time window and PlayerResCount, and it
 * re-runs whenever that property changes. Either button sends a PLAYER_RES custom message with a
 * sub-command. A reply carrying either reset sub-command queries the world range at the current
 * position and offers to go to the main city.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Task;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.Manager;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Scene.World;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Scene;
using Civilization.GameLogic.Define;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.UI
{
    public class SubTreasurePart : ISubUI//每日活动，世界神器
    {
        /// <summary>
        /// Written as the first int of the outgoing PLAYER_RES message.
        /// </summary>
        public enum C2S_RESET
        {
            CS_SUB_MSG_FREE_RESET = 1,       // 免费刷新
            CS_SUB_MSG_RESET = 2,       // 消耗资源刷新
        }

        /// <summary>
        /// Compared with API.Role.PlayerResCount in SetState: 0 shows the free button, 1 shows the
        /// cost button, and any other value shows the notice.
        /// </summary>
        public enum FreshCount
        {
            CanFree = 0,
            CanCost = 1,
            Not = 2, 
        }

        /// <summary>
        /// Sub-commands read from the incoming PLAYER_RES message.
        /// </summary>
        public enum S2C_RESET
        {
            SC_SUB_MSG_FREE_RESET = 1,       // 免费刷新
            SC_SUB_MSG_RESET = 2,       // 消耗资源刷新
        }

        private CButton mFreeBtn;
        private CButton mCostBtn;
        private CText mCost;
        private GameObject mNotice;
        private LoopVerticalScrollRect loopVerticalScrollRect;
        private CapitalType mCapitalType;//资源类型
        /// <summary>
        /// Taken from the second field of TreasureAcivityCost; stays 0 when the config does not
        /// load.
        /// </summary>
        private int CostVaule;//消耗资源数值
        /// <summary>
        /// The start and end are compared directly with PassedTodaySeconds, so they must use the
        /// same unit.
        /// </summary>
        private int StartActivity;//起始
        private int EndActivity;
        private DailyWorldTreasureSerializer _worldTreasureSerializer;

        private DailyWorldTreasureSerializer worldTreasureSerializer
        {
            get
            {
                // Fetched on first use. While GetSerializer returns null, every access asks again.
                if (_worldTreasureSerializer == null)
                {
                    _worldTreasureSerializer = API.Serial.GetSerializer<DailyWorldTreasureSerializer>();
                }
                return _worldTreasureSerializer;
            }
        }

        public SubTreasurePart(GameObject go)
            : base(go)
        {
        }

        public override void OnStart()
        {
            mFreeBtn = this.GetChild<CButton>("BtnFree");
            mFreeBtn.onClick.AddListener(OnFreeFreshHandler);
            mCostBtn = this.GetChild<CButton>("BtnCost");
            mCostBtn.onClick.AddListener(OnCostFreshHanlder);
            mCost = this.GetChild<CText>("BtnCost/Text");
            mNotice = GetChild("Notice");
            loopVerticalScrollRect = this.GetChild<LoopVerticalScrollRect>("LoopVerticalScrollRect");
            loopVerticalScrollRect.SetCellClass<SubTrasureScoll>();
            // A failed load leaves the times at 0. SetState then treats every positive second as
            // outside the window, so only the notice shows.
            if (!LoadConfig())
            {
                LogHelper.LogWarning("LoadConfig Faild  !");
            }

            SetItem();
            // Both are undone in OnDestroy.
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_PLAYER_RES, OnPlayerResHanlder);
            API.Role.BindProp("PlayerResCount",OnResCountChange, false);
        }

        private void OnResCountChange()
        {
            SetState();     //每日活动的刷新成功与否，是通过资源值变化来传递的
        }

        private void OnPlayerResHanlder(VarStore args)
        {
            // The sub-command is read from index 2; both reset kinds are handled the same way and
            // any other value is ignored.
            int idx = 2;

            int command = args.GetInt(idx++);

            switch (command)
            {
                case (int)S2C_RESET.SC_SUB_MSG_FREE_RESET:
                    {
                        QueryCurWorldInfo();
                        break;
                    }
                case (int)S2C_RESET.SC_SUB_MSG_RESET:
                    {
                        QueryCurWorldInfo();
                        break;
                    }
            }
        }

        private void QueryCurWorldInfo()
        {
            int CurWorldX = 0;
            int CurWorldY = 0;
            // Fills the current world position by ref, requests range info for it, and then asks
            // whether to go to the main city.
            WorldMapManager.Instance.GetCurWorldPos(ref CurWorldX,ref CurWorldY);
            WorldMapManager.Instance.QueryRangInfo(CurWorldX, CurWorldY,false);
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_DailyActivity_14"), MessageBoxType.OK_CANCEL, OnSureHanlder);
        }

        private void OnSureHanlder(VarStore var)
        {
            // Inside MainScene the map is moved to the main city; anywhere else the scene switches
            // there. The activity panel closes in both cases.
            if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
            {
                WorldMapManager.Instance.OnWorldMapGotoPos(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
            }
            else
            {
                API.CommonUI.GotoWorldScene(API.Role.MainCityPos.x, API.Role.MainCityPos.y, null, null);
            }
            API.UIService.Close<OperationActivityService>();
        }

        /// <summary>
        /// 货币消除状态，及活动时间
        /// </summary>
        /// <returns></returns>
        private bool LoadConfig()
        {
            string value = API.Text.GetGameConfigString("TreasureAcivityCost");
            if (!string.IsNullOrEmpty(value))
            {
                // Cost format is "type,value" and time format is "start:end". For example,
                // "3600:7200" gives a start of 3600 and an end of 7200. Any other field count
                // makes the method return false.
                string[] valueArray = API.StringHelper.Split(value, ',', StringSplitOptions.RemoveEmptyEntries);
                if (valueArray.Length == 2)
                {
                    mCapitalType = (CapitalType)API.StringHelper.IntParse(valueArray[0]);
                    CostVaule = API.StringHelper.IntParse(valueArray[1]);
                    string value2 = API.Text.GetGameConfigString("TreasureActivityTime");
                    if (!string.IsNullOrEmpty(value2))
                    {
                        string[] valueArr = API.StringHelper.Split(value2, ':', StringSplitOptions.RemoveEmptyEntries);
                        if (valueArr.Length == 2)
                        {
                            StartActivity = API.StringHelper.IntParse(valueArr[0]);
                            EndActivity = API.StringHelper.IntParse(valueArr[1]);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 加载界面配置
        /// </summary>
        private void SetItem()
        {
            DItemPicSer itemPicSer = API.Serial.GetXmlSerializer<DItemPicSer>();
            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            if (loopVerticalScrollRect != null && heroSerializer != null && itemPicSer != null)
            {
                List<SubTrasureScollData> mDatas = new List<SubTrasureScollData>();
                if (worldTreasureSerializer != null)
                {
                    DailyWorldTreasureInfo[] infos = worldTreasureSerializer.GetData();
                    if (infos != null && infos.Length > 0)
                    {
                        DailyWorldTreasureInfo info = null;
                        for (int dwi = 0; dwi < infos.Length;dwi++)
                        {
                            info = infos[dwi];
                            if (info != null)
                            {
                                DItemPicInfo itemInfo = itemPicSer.GetByID(info.ItemID);
                                HeroInfo heroInfo = heroSerializer.GetHeroInfoByHeroId(info.ItemID);
                                // The same ItemID is looked up in both tables. An entry is shown
                                // only when both lookups succeed and the hero's Script is
                                // "WorldNpc".
                                if (heroInfo != null && itemInfo!=null && heroInfo.Script == "WorldNpc")
                                {
                                    // The image path is WorldResNPCPath joined with the item's
                                    // Photo. The hero Name is passed as a key, which the cell
                                    // localizes.
                                    SubTrasureScollData Idata = new SubTrasureScollData(heroInfo.Name, API.StringHelper.StringBuilder(ResourceDefine.WorldResNPCPath, itemInfo.Photo), info.Num);
                                    mDatas.Add(Idata);
                                }
                            }
                        }
                    }
                }
                
                // Cleared before the new data is set, then refilled so the cells rebuild.
                loopVerticalScrollRect.ClearCells();
                loopVerticalScrollRect.SetObjectsToFill(new ArrayList(mDatas));
                loopVerticalScrollRect.RefillCells();
            }
        }


        private void OnCostFreshHanlder()//消耗资源刷新
        {
            // Funds are checked only while CapitalService is running; otherwise the request goes
            // out unchecked.
            if (API.DataService.StateRunning<CapitalService>())
            {
                long num = API.DataService.Get<CapitalService>().GetCapitalNum(mCapitalType);
                // With 80 held and a cost of 100, a message appears for the two capital types
                // handled here, and nothing is sent. Other types return silently.
                if (num < CostVaule)
                {
                    if (mCapitalType == CapitalType.CAPITAL_COPPRE)
                    {
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRecruit015"), SystemType.Text);
                    }
                    else if (mCapitalType == CapitalType.CAPITAL_SILVER)
                    {
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRecruit016"), SystemType.Text);
                    }
                    return;
                }
            }
            VarStore sendArgs = VarStore.CreateVarStore();
            sendArgs.AddInt((int)C2S_RESET.CS_SUB_MSG_RESET);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PLAYER_RES, sendArgs);
        }

        private void OnFreeFreshHandler()//免费刷新
        {

            // Sent without any local check; the server's reply and the PlayerResCount change drive
            // what happens next.
            VarStore sendArgs = VarStore.CreateVarStore();
            sendArgs.AddInt((int)C2S_RESET.CS_SUB_MSG_FREE_RESET);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PLAYER_RES, sendArgs);
        }

        public override void Open(VarStore store = null)
        {
            // Runs before base.Open, so the buttons match the current time and count when the
            // panel appears.
            SetState();
            base.Open(store);
        }

        private void SetState()//全局，活动时间状态
        {
            int serverSeconds = API.GameTime.PassedTodaySeconds;

            // The bounds are inclusive. With a window of 3600 to 7200, both 3600 and 7200 fall
            // inside, while 7201 falls outside.
            if (serverSeconds < StartActivity || serverSeconds > EndActivity)
            {
                mFreeBtn.gameObject.SetActive(false);
                mCostBtn.gameObject.SetActive(false);
                mNotice.SetActive(true);
            }
            else
            {
                switch (API.Role.PlayerResCount)
                {
                    case (int)FreshCount.CanFree:
                        mFreeBtn.gameObject.SetActive(true);
                        mCostBtn.gameObject.SetActive(false);
                        mNotice.SetActive(false);
                        break;
                    case (int)FreshCount.CanCost:   //=1
                        mFreeBtn.gameObject.SetActive(false);
                        mCostBtn.gameObject.SetActive(true);
                        mNotice.SetActive(false);
                        break;
                    default:    //=2
                        mFreeBtn.gameObject.SetActive(false);
                        mCostBtn.gameObject.SetActive(false);
                        mNotice.SetActive(true);
                        break;
                }
            }

            // The cost label is set in every branch, even while the cost button is hidden.
            mCost.text = API.Text.GetUIString("UI_DailyActivity_08", CostVaule);
        }



        public override void Close()
        {
            base.Close();
        }

        public override void OnDestroy()
        {
            // Unregistered first, so no server reply or property change reaches the handlers after
            // the buttons are released.
            API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_PLAYER_RES, OnPlayerResHanlder);
            API.Role.UnBindProp("PlayerResCount", OnResCountChange);

            if (mFreeBtn != null)
            {
                mFreeBtn.onClick.RemoveListener(OnFreeFreshHandler);
                mFreeBtn = null;
            }
            if (mCostBtn != null)
            {
                mCostBtn.onClick.RemoveListener(OnCostFreshHanlder);
                mCostBtn = null;
            }

            base.OnDestroy();
        }

    }
}

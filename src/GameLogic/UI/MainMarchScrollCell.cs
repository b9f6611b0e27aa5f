/*
 * Shows one row of the main march list: SetData takes an ArmyPosArrData, destroys any countdown
 * timers keyed to its armies and renders only the first army through SetSingleData, which sets
 * name, colours, status icon, auto-state particle loop, highlight and a countdown. The countdown
 * is a named timer in Helper.Timer whose key, kept in strTimeKey, is shared by SetSingleData,
 * ClearData and Destroy so each can stop it. Clicking the button bubbles a selection event
 * carrying the cell's data to parent handlers. Init must run first, since it resolves every child
 * reference and subscribes to the event that rescales the particle loop.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Helper = Civilization.Core.Helpers.Helper;

namespace Civilization.GameLogic.UI
{
    public class MainMarchScrollCell : ScrollCellBase
    {
        /// <summary>
        /// Event id of the BubbleEvent dispatched on click; parent handlers match on this value to
        /// receive the selected cell's data.
        /// </summary>
        public const int MainMarchCell_Selected = 1001;
        private Button mButton;
        private CText mName;
        private CText mTime;
        /// <summary>
        /// Key of the countdown timer this cell owns; set in SetData from the last army in the list
        /// and reused to destroy that timer in ClearData and Destroy.
        /// </summary>
        private string strTimeKey;
        private CImage image;
        private CImage imageBg;
        private CImage imageBg1;
        private GameObject objFight;
        /// <summary>
        /// Prefix joined with an army uniqueId to form timer keys, so each army's countdown has its
        /// own name in Helper.Timer.
        /// </summary>
        public const string ArmyUID = "MainMarchScrollCell_";
        private ArmyPosArrData armyPosArrData = null;
        private ParticleSystem mAutoLoopEffectPar = null;

        public override void Init()
        {
            // Child paths are fixed to the prefab layout; the same "Button" node supplies both the
            // Button component and imageBg1, the background tinted in SetSingleData.
            mAutoLoopEffectPar = GetChild<ParticleSystem>("Button/LoopCircle");
            imageBg1 = GetChild<CImage>("Button");
            mButton = GetChild<Button>("Button");
            mButton.onClick.AddListener(OnSelectMarchItem);
            mName = GetChild<CText>("Button/Text");
            mTime = GetChild<CText>("Button/Time");
            image = GetChild<CImage>("Button/Image");
            imageBg = GetChild<CImage>("Button/Image (1)");
            objFight = GetChild("Button/Selected");
            // The highlight starts hidden; SetSingleData turns it on from data.highlight or from
            // an active trade task.
            objFight.SetActive(false);

            // Subscribing before the first ScreenAdaption call lets later events rescale the
            // particle loop again; Destroy removes this same handler.
            API.Event.Add(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            ScreenAdaption();
        }

        public override void Destroy()
        {
            // Stop the running countdown first so its callback no longer writes to mTime once the
            // cell is destroyed.
            if (Helper.Timer.IsHaveTimer(strTimeKey))
            {
                Helper.Timer.DestroyTimer(strTimeKey);
            }
            mButton.onClick.RemoveListener(OnSelectMarchItem);

            API.Event.Remove(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            base.Destroy();
        }

        void OnSelectMarchItem()
        {
            // The store lives only for the dispatch: it is destroyed as soon as DispatchEvent
            // returns, so handlers must read the data from it during the event.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(GetData());
            this.DispatchEvent(new BubbleEvent(MainMarchCell_Selected, varStore));
            varStore.Destroy();
        }

        public override void SetData(object value)
        {
            // Anything other than an ArmyPosArrData, including null, returns early and leaves the
            // previous display, timer and base data as they were.
            armyPosArrData = value as ArmyPosArrData;
            if (armyPosArrData == null)
            {
                return;
            }
            // The timer key comes from the last army in leftArmyList while the display comes from
            // the first; the list must hold at least one entry, because Count-1 on an empty list
            // is -1 and the index throws.
            strTimeKey = API.StringHelper.StringBuilder(ArmyUID, armyPosArrData.leftArmyList[armyPosArrData.leftArmyList.Count-1].uniqueId);
            // Each army's timer in the group is destroyed before SetSingleData starts a new one,
            // so no countdown from an earlier SetData keeps writing to this cell.
            for (int i = 0; i < armyPosArrData.leftArmyList.Count; i++)
            {
                string key = API.StringHelper.StringBuilder(ArmyUID, armyPosArrData.leftArmyList[i].uniqueId);
                if (Helper.Timer.IsHaveTimer(key))
                {
                    Helper.Timer.DestroyTimer(key);
                }
                if (i == 0)
                {
                    // Only index 0 is rendered; GetCount() supplies the group size shown after
                    // enemy names.
                    SetSingleData(armyPosArrData.leftArmyList[i], armyPosArrData.GetCount());
                }
            }

            base.SetData(value);
        }

        private void SetSingleData(MainLeftArmyCellData data, int dataNum)
        {
            if (data == null)
            {
                return;
            }
            // The highlight is reset from data on each bind; the trade-task check at the end can
            // only turn it on, never off.
            objFight.SetActive(data.highlight);
            // Both branches set both background colours, so the cell never keeps the tint of a
            // previous bind; only enemy and alert-enemy rows append a multiplication sign and the
            // group count to the name.
            if (data.relation == MarchInfo.Relation.REL_TYPE_ENEMY || data.relation == MarchInfo.Relation.REL_TYPE_ALERT_ENEMY)
            {
                if(imageBg!=null)
                    imageBg.color = Color.red;
                if(imageBg1!=null)
                    imageBg1.color = Color.red;
                mName.text = API.StringHelper.StringBuilder(data.armyName, "×", dataNum);
            }
            else
            {
                mName.text = data.armyName;
                 if(imageBg!=null)
                    imageBg.color = Color.white;
                if(imageBg1!=null)
                    imageBg1.color = Color.white;
            }
            SetStateImage(data);
            SetAutoEffect(data);
            //这个地方收到的是服务器时间，用于显示别人的部队倒计时
            if (data.endTime > 0)
            {
                // Remaining count is end time minus server now; for example an endTime 90 above
                // the server timestamp shows 90 at once, while a past endTime gives a negative
                // count that OnShowTimer turns into an empty label.
                long endTime = data.endTime - API.GameTime.GetServerTimestamp;
                // Called directly with a null VarStore so the label is filled before the timer's
                // first callback.
                OnShowTimer((int)endTime, null);
                Helper.Timer.CreateCountTimer(strTimeKey, endTime, OnShowTimer);
            }
            else
            {
                //  是自己的部队，后端不会给时间显示生产的倒计时这边做兼容处理
                long buildTime = -1;
                // Own armies under construction take their countdown from
                // ArmyInfo.ArmyFinishBuildTime instead of data.endTime; any other own army gets no
                // timer.
                if (data is ArmyPosCellData)
                {
                    ArmyPosCellData cellData = data as ArmyPosCellData;
                    if (data.STATUS == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_BUILD)
                    {
                        ArmyInfoService armyInfoService = API.DataService.Get<ArmyInfoService>();
                        if (armyInfoService != null)
                        {
                            ArmyInfo armyInfo = armyInfoService.GetArmyInfoByUID(cellData.uniqueId);
                            if (armyInfo != null)
                            {
                                buildTime = armyInfo.ArmyFinishBuildTime - API.GameTime.GetServerTimestamp;
                                OnShowTimer((int)buildTime, null);
                                Helper.Timer.CreateCountTimer(strTimeKey, buildTime, OnShowTimer);
                            }
                        }
                    }
                }
                // buildTime stays -1 when no build countdown was started, so the label is cleared
                // instead of showing a previous army's time.
                if (buildTime == -1)
                {
                    mTime.text = string.Empty;
                }
            }

            // The trade-task lookup runs after the status icon and timer setup, so its highlight
            // override has the final say.
            SearborneTradeDataService tradeDataService = API.DataService.Get<SearborneTradeDataService>();
            if (tradeDataService != null && tradeDataService.tradeHouseTaskRecord != null)
            {

                TradeHouseTaskData taskData = tradeDataService.tradeHouseTaskRecord.GetDataByArmyUID(data.uniqueId);
                if (taskData != null)
                {
                    // A trade task between CAN_SUBMIT and CAN_GET_REWARD, or one in NO_MONEY,
                    // lights the highlight even if data.highlight was false. This relies on the
                    // numeric order of the TaskState values.
                    if ((taskData.TaskState >= SearborneTradeDataService.TaskState.TH_TASK_STATE_CAN_SUBMIT &&
                        taskData.TaskState <= SearborneTradeDataService.TaskState.TH_TASK_STATE_CAN_GET_REWARD) || taskData.TaskState == SearborneTradeDataService.TaskState.TH_TASK_STATE_NO_MONEY)
                    {
                        objFight.SetActive(true);
                    }
                }
            }
        }
        
        /// <summary>
        /// Stops this cell's countdown before the base clears data, so the timer stops updating
        /// mTime.
        /// </summary>
        public override void ClearData()
        {
            if (Helper.Timer.IsHaveTimer(strTimeKey))
            {
                Helper.Timer.DestroyTimer(strTimeKey);
            }
            base.ClearData();
        }
        /// <summary>
        /// 自动行军、防守、扫荡状态显示动效
        /// </summary>
        /// <param name="data">部队数据</param>
        private void SetAutoEffect(MainLeftArmyCellData data)
        {
            // If the data, service or army info is missing, the loop effect keeps whatever state
            // the last call left it in.
            if (data != null)
            {
                ArmyInfoService armyInfoService = API.DataService.Get<ArmyInfoService>();
                if (armyInfoService != null)
                {
                    ArmyInfo armyInfo = armyInfoService.GetArmyInfoByUID(data.uniqueId);
                    if (armyInfo != null)
                    {
                        AutoArmyState autoState = armyInfoService.GetArmyAutoState(data.uniqueId);
                        // Only the defend, sweep and fight auto states show and play the loop;
                        // every other state hides and stops it.
                        switch (autoState)
                        {
                            case AutoArmyState.AS_DEFEND:
                            case AutoArmyState.AS_SWEEP:
                            case AutoArmyState.AS_FIGHT:
                                if (mAutoLoopEffectPar != null)
                                {
                                    ((Component)mAutoLoopEffectPar).gameObject.SetActive(true);
                                    mAutoLoopEffectPar.Play();
                                    MainPanelService mainPanelService = API.UIService.Get<MainPanelService>();
                                    if (mainPanelService != null)
                                    {
                                        // The main panel's order in layer is copied onto the
                                        // particle renderer's sortingOrder on every show, so the
                                        // effect follows the panel's current order.
                                        int mOrderInLayer = mainPanelService.GetOrderInLayer();
                                        Renderer particlesRender = mAutoLoopEffectPar.GetComponent<Renderer>();
                                        if (particlesRender != null)
                                        {
                                            particlesRender.sortingOrder = mOrderInLayer;
                                        }
                                    }
                                }
                                break;
                            default:
                                if (mAutoLoopEffectPar != null)
                                {
                                    ((Component)mAutoLoopEffectPar).gameObject.SetActive(false);
                                    mAutoLoopEffectPar.Stop();
                                }
                                break;
                        }
                    }
                }
            }
        }

        private void SetStateImage(MainLeftArmyCellData data)
        {
            // No icon change when the image child was not found or data is null.
            if (image == null || data == null)
            {
                return;
            }
            SearborneTradeDataService tradeDataService = API.DataService.Get<SearborneTradeDataService>();
            if (tradeDataService != null && tradeDataService.tradeHouseTaskRecord != null)
            {

                TradeHouseTaskData taskData = tradeDataService.tradeHouseTaskRecord.GetDataByArmyUID(data.uniqueId);
                // An army bound to a trade task in any state other than NONE or COMPLETE shows the
                // trade icon whatever its STATUS, skipping the switch below.
                if (taskData != null && taskData.TaskState != SearborneTradeDataService.TaskState.TH_TASK_STATE_NONE
                    && taskData.TaskState != SearborneTradeDataService.TaskState.TH_TASK_STATE_COMPLETE)
                {
                    image.ChangeSprite("UI_MainUI_Research1");
					// Same AdjustRectEnclosure call as at the end of the method, needed here
					// because this path returns early.
					API.UITools.AdjustRectEnclosure(image, 40f);
                    return;
                }
            }
            // Several statuses share a sprite, such as PRE_FIGHT with FIGHT_CD, the five trade
            // movement statuses, and SALVAGE with TRADE_SEA_DEFEND; unlisted statuses fall back to
            // the marching icon.
            switch (data.STATUS)
            {
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_MARCH:
                    image.ChangeSprite("UI_Main_March_OnMoving");
                    break;
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_RETURN:
                    image.ChangeSprite("UI_Main_March_Back");
                    break;
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_DEFEND:
                    image.ChangeSprite("UI_BuildFunc_Garrison");
                    break;
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_BUILD:
                    image.ChangeSprite("UI_BuildFunc_Build");
                    break;
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_PRE_FIGHT:
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_FIGHT_CD:
                    image.ChangeSprite("UI_Main_March_DrawWait");
                    break;
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_FIGHT:
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_YANWU:
                    image.ChangeSprite("UI_Main_March_Battle");
                    break;
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_COLLECT:
                    image.ChangeSprite("UI_BuildFunc_Hand");
                    break;
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_DRILL:
                    image.ChangeSprite("UI_InnerBuildFunc_Army");
                    break;
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_SALVAGE:
                    image.ChangeSprite("BuildFunc_Salvage");
                    break;
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_SEARCH:
                    image.ChangeSprite("UI_BuildFunc_Extend");
                    break;
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_HOME_TO_SRC:
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_SRC_TO_DST:
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_DST_TO_SRC:
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_TALK_TASK_SRC_TO_DST:
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_TALK_TASK_DST_TO_SRC:
                    image.ChangeSprite("UI_MainUI_Research1");
                    break;
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_SEA_DEFEND:
                    image.ChangeSprite("BuildFunc_Salvage");
                    break;
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_SINGULARITY:  // 奇点
                    image.ChangeSprite("UI_Study");
                    break;
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_HUNT: // 狩猎
                    image.ChangeSprite("UI_SearchTreasure");
                    break;
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_SECRETS: // 密探
                    image.ChangeSprite("UI_SearchSecret");
                    break;
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_ADDRESSING:   // 搜寻
                    image.ChangeSprite("UI_SearchAddresss");
                    break;
                case ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_PROBE:    // 侦查
                    image.ChangeSprite("UI_SearchInFog");
                    break;
                default:
                    image.ChangeSprite("UI_Main_March_OnMoving");
                    break;
            }
			API.UITools.AdjustRectEnclosure(image, 40f);
        }

        private void OnShowTimer(int iCount, VarStore varStore)
        {
            // Counts below 1, zero and negative remainders included, clear the label instead of
            // being formatted.
            if (iCount < 1)
            {
                mTime.text = string.Empty;
                return;
            }
            mTime.text = API.UITools.GetTimeContent5(iCount);
        }

        #region 手机屏幕适配  ,这些适配要搞的话也在节点外面加一层做屏幕适配
        /// <summary>
        /// Handler for Reserved_Message_Define_9, registered in Init and removed in Destroy; it
        /// only reruns ScreenAdaption.
        /// </summary>
        private void OnScreenChanged(Civilization.GameLogic.Event.ObjectEvent oEvent)
        {
            ScreenAdaption();
        }

        /// <summary>
        /// 屏幕适配
        /// iphone 系列12:5 = 2.4, 8p,plus系列16:9 = 1.7777778, 苹果X手机19.5:9=2.1666
        /// ipad系列=1:1.33=0.75
        /// android字体大小：1080:1920 = 0.5625
        /// </summary>
        private void ScreenAdaption()
        {
            // Aspect ratio is width over height, compared below against 16/9 as the threshold.
            float fScale = (float)Screen.width / Screen.height;
            if (mAutoLoopEffectPar != null)
            {
                Vector3 baseScale;
                float screenScale;
                baseScale = new Vector3(3.4f, 3.4f, 3.4f);
                screenScale = (float)16 / 9;
                // Narrower screens shrink the base scale in proportion; a 0.75 ratio gives 3.4 ×
                // 0.75 / 1.7778 ≈ 1.43 on each axis, while any ratio of 16/9 or more keeps 3.4.
                if (fScale < screenScale)
                {
                    ((Component)mAutoLoopEffectPar).transform.localScale = baseScale * (fScale / screenScale);
                }
                else
                {
                    ((Component)mAutoLoopEffectPar).transform.localScale = baseScale;
                }
            }
        }
        #endregion
    }
}

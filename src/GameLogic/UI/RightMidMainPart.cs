/*
 * Runs the right-middle strip of the main HUD. OnStart looks up a column of shortcut buttons under
 * a LayoutGroup, sets their first visibility from launch flags, role properties and a config
 * value, and wires each click to a BubbleEvent that DispatchEvent sends on with a notice id and no
 * data. Red-point badges on those buttons are always recomputed as a whole by UpdateRedPoint,
 * which runs when the red-point service, the global red-point event or the alliance activity
 * record reports a change. A ruins-battle tip is shown, worded or hidden from a packed server
 * event, and its height depends on how many layout buttons are active. The part also owns a
 * retreat list that callers fill through the ShowRetreatInfo family, and OnDestroy removes the
 * listeners, events and property bindings that OnStart adds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Delegate;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Manager;
using Civilization.Launch;
using Civilization.GameLogic.RedPoint;
using Civilization.GameLogic.Scene.World;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// All widget fields below stay null until OnStart resolves them by path under the father node,
    /// and OnDestroy sets most of them back to null.
    /// </summary>
    public class RightMidMainPart : BaseMainPart
    {
        /// <summary>
        /// List of retreat cells backed by RetreatInfoCellData items; the ShowRetreatInfo methods
        /// replace its contents wholesale and UpdateRereatHandler filters them.
        /// </summary>
        LoopVerticalScrollRect mRetreatInfoScrollRect = null;

        /// <summary>
        /// The LayoutGroup node; AdjustRuinsBattleTipsPos counts its active children to choose the
        /// ruins tip's height.
        /// </summary>
        Transform mLayoutTrans = null;

        Button mAmericaTreasure = null;//玛雅圣殿
        Button mOceaniaTreasure = null;//印加秘藏
        Button mActivityBtn = null; //活动按钮
        Button mLoginActivityBtn = null; //登录活动
        Button mArmyCntActBtn = null;//带兵量活动按钮
        Button mSevenLoginBtn = null;//七日登录
        Button mOtherTaskButton = null;
        Button mBindPhoneBtn = null;
        Button mWelfareButton = null;//福利按钮
        Button mAllianceActivityBtn = null;//联盟成就活动
        Button mGrowthButton = null;//成长任务福利
        Button mBlueDiamondBtn = null;//蓝钻福利
        Button mQQWelfareBtn = null;//qq福利
        Button mIntroductionBtn = null;
        /// <summary>
        /// Moved by AdjustRuinsBattleTipsPos, while mRuinsBattle, its Type1 child, is what gets
        /// switched on and off.
        /// </summary>
        RectTransform mRuinsBattleTrans = null;
        GameObject mRuinsBattle = null;
        Button mFaceBookBtn = null;//谷歌play和Facebook玩家社区
        CText mRuinsBattleTxt = null;
        CImage mRuinsBattleIcon = null;
        Button TypeBtn1 = null;//古神宝座战
        Button mGmButton = null; //gm按钮
        /// <summary>
        /// 七日登入红点
        /// </summary>
        GameObject mSevenLoginEffect = null;
        /// <summary>
        /// 成长任务（军资的）
        /// </summary>
        GameObject mGrowthEffect = null;
        /// <summary>
        /// 活动红点
        /// </summary>
        GameObject mActivityEffect = null;
        /// <summary>
        /// 登录活动
        /// </summary>
        GameObject mLoginActivityEffect = null;
        /// <summary>
        /// 福利红点
        /// </summary>
        GameObject mWelfareButtonEffect = null;
        /// <summary>
        /// 联盟福利活动
        /// </summary>
        GameObject mmAllianceActivityBtnEffect = null;
        /// <summary>
        /// 其他任务
        /// </summary>
        GameObject mOtherTaskEffect = null;
        /// <summary>
        /// 蓝钻福利红点
        /// </summary>
        GameObject mBDWelfareRedPointGo = null;
        /// <summary>
        /// qq登录福利红点
        /// </summary>
        GameObject mQQDTWelfareRedPointGo = null;

        /// <summary>
        /// Login-count threshold from the SevenDayTime game config. A MonthlyLoginCount at or below
        /// it shows the seven-day button; above it shows the other-task button.
        /// </summary>
        int SevenDayTime = 0;

        //联盟活动登录记录
        AllianceActivityRecord mAllianceActivityRecord;

        public RightMidMainPart()
        {
        }

        /// <summary>
        /// Must run before any other member: it resolves every widget by path under
        /// fFatherNodeTrans, sets the first visibility of each button, registers all listeners and
        /// does a first badge pass. Several buttons start hidden here and are revealed only by
        /// later events or by SetQQButtonActive. It ends by sending one request to the server for
        /// the alliance activity types.
        /// </summary>
        public override void OnStart(Transform fFatherNodeTrans, Canvas canvas)
        {
            base.OnStart(fFatherNodeTrans, canvas);
            // Kept for AdjustRuinsBattleTipsPos, which counts the active children of this group.
            mLayoutTrans = API.UITools.GetChild<RectTransform>("LayoutGroup", fFatherNodeTrans.gameObject);

            mGmButton = API.UITools.GetChild<Button>("GMButton", fFatherNodeTrans.gameObject);
            mActivityBtn = API.UITools.GetChild<Button>("LayoutGroup/ActivityButton", fFatherNodeTrans.gameObject);
            // Each lookup can come back null when the child is absent, so listeners are attached
            // only to buttons that were found.
            if (mActivityBtn != null)
            {
                mActivityBtn.onClick.AddListener(OnClickActivityBtn);
            }
            mLoginActivityBtn = API.UITools.GetChild<Button>("LayoutGroup/LoginActivityButton", fFatherNodeTrans.gameObject);
            if(mLoginActivityBtn != null)
            {
                // Starts hidden; no code in this class makes it visible again, though its handler
                // stays attached.
                mLoginActivityBtn.gameObject.SetActive(false);
                mLoginActivityBtn.onClick.AddListener(OnClickLoginActivityBtn);
            }
            mLoginActivityEffect = API.UITools.GetChild("LayoutGroup/LoginActivityButton/Effect", fFatherNodeTrans.gameObject);

            mAmericaTreasure = API.UITools.GetChild<Button>("LayoutGroup/AmericaTreasure", fFatherNodeTrans.gameObject);
            if(mAmericaTreasure != null)
            {
                // Both treasure buttons start hidden but keep their click handlers, so they
                // respond as soon as they are made visible.
                mAmericaTreasure.gameObject.SetActive(false);
                mAmericaTreasure.onClick.AddListener(OnClickAmericaTreasure);
            }
            mOceaniaTreasure = API.UITools.GetChild<Button>("LayoutGroup/OceaniaTreasure", fFatherNodeTrans.gameObject);
            if(mOceaniaTreasure != null)
            {
                mOceaniaTreasure.gameObject.SetActive(false);
                mOceaniaTreasure.onClick.AddListener(OnClickOceaniaTreasure);
            }

            mArmyCntActBtn = API.UITools.GetChild<Button>("LayoutGroup/ArmyCntButton", fFatherNodeTrans.gameObject);
            if(mArmyCntActBtn != null)
            {
                mArmyCntActBtn.onClick.AddListener(OnClickArmyCntActBtn);
            }

            // The path must match the node name SenvenLoginButton exactly; the same spelling is
            // used for its Effect badge further down.
            mSevenLoginBtn = API.UITools.GetChild<Button>("LayoutGroup/SenvenLoginButton", fFatherNodeTrans.gameObject);
            if (mSevenLoginBtn != null)
            {
                mSevenLoginBtn.onClick.AddListener(OnClickSevenLogin);
            }

            mIntroductionBtn = API.UITools.GetChild<Button>("LayoutGroup/IntroductionButton", fFatherNodeTrans.gameObject);
            if(mIntroductionBtn != null)
            {
                // Hidden until SetQQButtonActive(true) is called.
                mIntroductionBtn.onClick.AddListener(OnClickIntraduction);
                mIntroductionBtn.gameObject.SetActive(false);
            }

            mOtherTaskButton = API.UITools.GetChild<Button>("LayoutGroup/OtherTaskButton", fFatherNodeTrans.gameObject);
            if (mOtherTaskButton != null)
            {
                mOtherTaskButton.onClick.AddListener(OnClickOtherTask);
            }


            mBindPhoneBtn = API.UITools.GetChild<Button>("LayoutGroup/BindPhoneButton", fFatherNodeTrans.gameObject);
            if (mBindPhoneBtn != null)
            {
                mBindPhoneBtn.onClick.AddListener(OnClickBindPhone);
            }

            mWelfareButton = API.UITools.GetChild<Button>("LayoutGroup/WelfareButton", fFatherNodeTrans.gameObject);
            if (mWelfareButton != null)
            {
                mWelfareButton.onClick.AddListener(OnClickWelfareBtn);
            }
            mWelfareButtonEffect = API.UITools.GetChild("LayoutGroup/WelfareButton/Effect", fFatherNodeTrans.gameObject);

            mAllianceActivityBtn = API.UITools.GetChild<Button>("LayoutGroup/AllianceActivityButton", fFatherNodeTrans.gameObject);
            if (mAllianceActivityBtn != null)
            {
                mAllianceActivityBtn.onClick.AddListener(OnClickAllianceActivityBtn);
            }
            mmAllianceActivityBtnEffect = API.UITools.GetChild("LayoutGroup/AllianceActivityButton/Effect", fFatherNodeTrans.gameObject);

            // The ruins tip lives beside LayoutGroup, not inside it, so it never counts toward the
            // active-child total that decides its own position.
            mRuinsBattleTrans = API.UITools.GetChild<RectTransform>("RuinsBattleTips", fFatherNodeTrans.gameObject);
            mRuinsBattle = API.UITools.GetChild("RuinsBattleTips/Type1", fFatherNodeTrans.gameObject);
            if(mRuinsBattle != null)
            {
                // Hidden until OnRuinsBattleOpen receives a status or ruins state that calls for
                // it.
                mRuinsBattle.gameObject.SetActive(false);
            }
            // The clickable area is the bg child, not the Type1 node itself.
            TypeBtn1 = API.UITools.GetChild<Button>("RuinsBattleTips/Type1/bg", fFatherNodeTrans.gameObject);
            if (TypeBtn1 != null)
            {
                TypeBtn1.onClick.AddListener(OnClickRuinsBattleBtn);
            }
            mRuinsBattleTxt = API.UITools.GetChild<CText>("RuinsBattleTips/Type1/Text", fFatherNodeTrans.gameObject);
            mRuinsBattleIcon = API.UITools.GetChild<CImage>("RuinsBattleTips/Type1/icon", fFatherNodeTrans.gameObject);

            mGrowthButton = API.UITools.GetChild<Button>("LayoutGroup/GrowthButton", fFatherNodeTrans.gameObject);
            if(mGrowthButton != null)
            {
                mGrowthButton.onClick.AddListener(OnClickGrowthBtn);
            }

            mBlueDiamondBtn = API.UITools.GetChild<Button>("LayoutGroup/BlueDiamond", fFatherNodeTrans.gameObject);
            if(mBlueDiamondBtn != null)
            {
                mBlueDiamondBtn.onClick.AddListener(OnClickBlueDiamond);
                // First visibility follows LaunchInfo.bQQ; SetQQButtonActive can later override it
                // together with the introduction and QQ welfare buttons.
                mBlueDiamondBtn.gameObject.SetActive(LaunchInfo.bQQ);
            }
            mQQWelfareBtn = API.UITools.GetChild<Button>("LayoutGroup/QQWelfare", fFatherNodeTrans.gameObject);
            if(mQQWelfareBtn != null)
            {
                mQQWelfareBtn.onClick.AddListener(OnClickQQWelfare);
                mQQWelfareBtn.gameObject.SetActive(LaunchInfo.bQQ);
            }
           
            mFaceBookBtn = API.UITools.GetChild<Button>("LayoutGroup/FacebookShareButton", fFatherNodeTrans.gameObject);

            // Sets the community button's listener and visibility right after it is found.
            UpdateDiscordFaceBookBtn();

            //登录天数不超过配置天数时显示七日登录按钮，否则显示其他任务按钮
            SevenDayTime = API.StringHelper.IntParse(API.Text.GetGameConfigString("SevenDayTime"), 0);
            // Zero covers both an explicit 0 in config and the IntParse fallback, so the threshold
            // then becomes 7. Example with 7: a MonthlyLoginCount of 7 shows the seven-day button
            // and hides the other-task one; 8 does the reverse. Exactly one of the two is active.
            if (SevenDayTime == 0) SevenDayTime = 7;
            mSevenLoginBtn.gameObject.SetActive(API.Role.MonthlyLoginCount <= SevenDayTime);
            mOtherTaskButton.gameObject.SetActive(API.Role.MonthlyLoginCount > SevenDayTime);

            // These badge children are the objects UpdateRedPoint switches on and off.
            mSevenLoginEffect = API.UITools.GetChild("LayoutGroup/SenvenLoginButton/Effect", fFatherNodeTrans.gameObject);
            mGrowthEffect = API.UITools.GetChild("LayoutGroup/GrowthButton/Effect", fFatherNodeTrans.gameObject);
            mActivityEffect = API.UITools.GetChild("LayoutGroup/ActivityButton/Effect", fFatherNodeTrans.gameObject);
            mOtherTaskEffect = API.UITools.GetChild("LayoutGroup/OtherTaskButton/Effect", fFatherNodeTrans.gameObject);
            mBDWelfareRedPointGo = API.UITools.GetChild("LayoutGroup/BlueDiamond/Effect", fFatherNodeTrans.gameObject);
            mQQDTWelfareRedPointGo = API.UITools.GetChild("LayoutGroup/QQWelfare/Effect", fFatherNodeTrans.gameObject);

            // The GM button gets its handler only when the GM flag is set; OnDestroy removes the
            // handler either way, which has no effect when it was never added.
            if (LaunchInfo.bGM)
            {
                mGmButton.gameObject.SetActive(true);
                mGmButton.onClick.AddListener(OnClickGMHandler);
            }
            else
            {
                mGmButton.gameObject.SetActive(false);
            }
                

            //撤军信息列表
            mRetreatInfoScrollRect = API.UITools.GetChild<LoopVerticalScrollRect>("worldnode/March/DetailScrollRect", fFatherNodeTrans.gameObject);
            // Cells are RetreatInfoScrollCell views over RetreatInfoCellData; a selection notice
            // raised by a cell is forwarded by OnSelectedRetreatHandler.
            mRetreatInfoScrollRect.SetCellClass<RetreatInfoScrollCell>();
            mRetreatInfoScrollRect.AddEventListener((int)BUBBLENOTICEID.ID_RETURN_SELECTEDINDEX_OF_EQUIPMENT, OnSelectedRetreatHandler);

            // While the list is being dragged, world-map mouse panning is off; the end-drag
            // callback turns it back on, but only in the main scene.
            mRetreatInfoScrollRect.OnBeginDragEvent.AddListener(OnScrollRectBeginDragCallBack);

            mRetreatInfoScrollRect.OnEndDragEvent.AddListener(OnScrollRectEndDragCallBack);


            // This first pass runs before mAllianceActivityRecord is created, so the alliance
            // badge is skipped now and set once the record reports a change.
            UpdateRedPoint();

            // Subscribes only if the red-point service is already running; OnDestroy uses the same
            // check when unsubscribing.
            if (API.DataService.StateRunning<RedPointDataService>())
            {
                RedPointDataService redPointDataService = API.DataService.Get<RedPointDataService>();
                redPointDataService.AddEventListener(RedPointDataService.RedDispatcherE, OnRedDispatchEveH);
            }
            API.Event.Add(EventDefine.OnRedPointChange, OnRedPointChange);
            API.Event.Add(EventDefine.RuinsBattleOpenEvent, OnRuinsBattleOpen);
            // Re-runs the seven-day/other-task switch whenever MonthlyLoginCount changes, using
            // the threshold computed above.
            API.Role.BindProp("MonthlyLoginCount", OnLoginCountChange);

            if (mBindPhoneBtn != null)
            {
                // Hidden by default. It can appear only when bIPhone is set, bInternet is not, and
                // the account lacks the "$#" prefix; even then it shows only while no phone is
                // bound.
                mBindPhoneBtn.gameObject.SetActive(false);
                //如果不是正式服、账号不是纯数字,且没有绑定过电话，显示天眼按钮
                if (LaunchInfo.bIPhone && !API.Role.Account.StartsWith("$#") && !LaunchInfo.bInternet)
                {
                    mBindPhoneBtn.gameObject.SetActive(!API.Role.BindPhoneStatus);
                }
                    
            }
            // OnBindPhoneStatusChange repeats the same test whenever PhoneBindState changes.
            API.Role.BindProp("PhoneBindState", OnBindPhoneStatusChange);

            //联盟活动
            mAllianceActivityRecord = new AllianceActivityRecord();
            // Any add, update or remove on the record recomputes every badge through
            // OnRedPointRecordChange.
            mAllianceActivityRecord.RegistCallback(OnRedPointRecordChange);
            VarStore vs = VarStore.CreateVarStore();
            // The payload is a single int, 7, sent with C2S_GET_SHOW_ACTIVITY_TYPE; this class
            // does not read a reply itself.
            vs.AddInt(7);
            // 获取联盟活动类型,只需要请求一次
            Helper.Net.SendCustom((int)CUSTOM_MSG.C2S_GET_SHOW_ACTIVITY_TYPE, vs);
        }

        /// <summary>
        /// Shows the community button only when ShowDiscord is true and the build has either the GM
        /// or the internet flag; every other combination hides it. Example: bGM false, bInternet
        /// true, ShowDiscord false leaves it hidden. A missing button makes the call do nothing.
        /// </summary>
        public void UpdateDiscordFaceBookBtn()
        {
            if (mFaceBookBtn != null)
            {
                mFaceBookBtn.onClick.AddListener(OnFaceBookBtn);
                mFaceBookBtn.gameObject.SetActive(false);
                if (LaunchInfo.bGM || LaunchInfo.bInternet)
                {
                    if (API.Setting.ShowDiscord )
                    {
                        mFaceBookBtn.gameObject.SetActive(true);
                    }
                    else
                    {
                        mFaceBookBtn.gameObject.SetActive(false);
                    }
                }
                else
                {
                    mFaceBookBtn.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Callback from mAllianceActivityRecord; item and row are not needed because the whole
        /// badge set is recomputed. Modes other than ADD, UPDATE and REMOVE are ignored.
        /// </summary>
        private void OnRedPointRecordChange(RecordMode mode, Record<AllianceActivity> record, AllianceActivity item, int row)
        {
            switch (mode)
            {
                case RecordMode.ADD:
                case RecordMode.UPDATE:
                case RecordMode.REMOVE:
                    {
                        UpdateRedPoint();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Keeps the two buttons mutually exclusive as the login count changes, using the same
        /// comparison as OnStart.
        /// </summary>
        private void OnLoginCountChange()
        {
            mSevenLoginBtn.gameObject.SetActive(API.Role.MonthlyLoginCount <= SevenDayTime);
            mOtherTaskButton.gameObject.SetActive(API.Role.MonthlyLoginCount > SevenDayTime);
        }

        /// <summary>
        /// Resets to hidden, then re-applies the platform, account-prefix and bound-phone test used
        /// in OnStart.
        /// </summary>
        private void OnBindPhoneStatusChange()
        {
            mBindPhoneBtn.gameObject.SetActive(false);
                //如果不是正式服、账号不是纯数字,且没有绑定过电话，显示天眼按钮
                if (LaunchInfo.bIPhone && !API.Role.Account.StartsWith("$#") && !LaunchInfo.bInternet)
            {
                mBindPhoneBtn.gameObject.SetActive(!API.Role.BindPhoneStatus);
            }
        }

        /// <summary>
        /// Turns a packed battle-status event into one tip. Being inside the ruins before the
        /// deadline wins first, then the island statuses, then the ruins statuses, then the two
        /// treasure statuses; any other status hides the tip. A null event, or one holding 8
        /// entries or fewer, changes nothing, but the tip's position is still adjusted at the end.
        /// </summary>
        private void OnRuinsBattleOpen(ObjectEvent oEvent)
        {
            // Nine values are read below, so more than 8 entries are needed before reading starts.
            if(oEvent!= null && oEvent.data.GetCount() > 8)
            {
                // Rewinds the cursor so reading starts at the first entry even if it had been
                // moved before.
                oEvent.data.Position = 0;
                // Fields must be read in exactly this order because each Get call advances the
                // cursor; of them, only status and remainTime decide the tip.
                RuinsBattleDataService.BATTLE_MODEL_STATUS status = (RuinsBattleDataService.BATTLE_MODEL_STATUS)oEvent.data.GetInt();
                RuinsBattleDataService.CityWar warType = (RuinsBattleDataService.CityWar)oEvent.data.GetInt();
                long remainTime = oEvent.data.GetInt64();
                string atkGuildName = oEvent.data.GetWideStr();
                int attackerNum = oEvent.data.GetInt();
                int duration = oEvent.data.GetInt();
                string defGuildName = oEvent.data.GetWideStr();
                int defenderNum = oEvent.data.GetInt();
                int roleId = oEvent.data.GetInt();
                // The stay in the ruins ends at EnterRuinsTime plus 1800. Example: EnterRuinsTime
                // 10000 gives endTime 11800, and a server time of 11801 gives subTime 1.
                long endTime = API.Role.EnterRuinsTime + 1800;
                long subTime = API.GameTime.GetServerTimestamp - endTime;

                // Shows the over message only for a player marked as in the ruins, and only when
                // subTime is 0 or 1, that is, at endTime or one step after it.
                if (API.Role.IsInRuinsVal==1 && subTime < 2 && subTime >= 0)
                {
                    string bodyStr = API.Text.GetUIString("RuinsBattleOverTips");
                    API.CommonUI.ShowMsgBox(bodyStr, MessageBoxType.OK, null, null, null, null, string.Empty, string.Empty, string.Empty, false, false);
                }

                // Takes priority over every status branch: while the player is in the ruins and
                // endTime is still ahead, the tip counts down endTime minus server time. Example:
                // endTime 11800 at server time 11500 passes 300 to GetTimeContent2.
                if (API.Role.IsInRuinsVal == 1 && API.GameTime.GetServerTimestamp < endTime)
                {
                    //玩家在战场区域内且还没发放奖励
                    if (mRuinsBattle != null)
                    {
                        mRuinsBattle.gameObject.SetActive(true);
                    }
                    if (mRuinsBattleIcon != null)
                    {
                        mRuinsBattleIcon.ChangeSprite("UI_BuildFunc_State_RuinsBattle");
                    }
                    mRuinsBattleTxt.text = API.Text.GetUIString("UI_Ruins_09", API.UITools.GetTimeContent2(endTime - API.GameTime.GetServerTimestamp));
                }
                else if ((int)status >= (int)RuinsBattleDataService.BATTLE_MODEL_STATUS.ISLAND_PREPARE && (int)status <= (int)RuinsBattleDataService.BATTLE_MODEL_STATUS.ISLAND_GIVEUP)
                {
                    if (mRuinsBattle != null)
                    {
                        mRuinsBattle.gameObject.SetActive(true);
                    }
                    if (mRuinsBattleIcon != null)
                    {
                        mRuinsBattleIcon.ChangeSprite("UI_BuildFunc_State_RuinsBattle");
                    }
                    if (status == RuinsBattleDataService.BATTLE_MODEL_STATUS.ISLAND_PREPARE)       //本方准备
                    {
                        if (mRuinsBattleTxt != null)
                        {
                            mRuinsBattleTxt.text = API.Text.GetUIString("UI_IslandPrepare", API.Tools.ConvertSecondToDate(remainTime));
                        }
                    }
                    else if (status == RuinsBattleDataService.BATTLE_MODEL_STATUS.ISLAND_BEGIN) //本方开打
                    {
                        if (mRuinsBattleTxt != null)
                        {
                            mRuinsBattleTxt.text = API.Text.GetUIString("UI_IslandBegin", API.Tools.ConvertSecondToDate(remainTime));
                        }
                    }
                    else if (status == RuinsBattleDataService.BATTLE_MODEL_STATUS.ISLAND_ENTER)     //本方获胜
                    {
                        if (mRuinsBattleTxt != null)
                        {
                            mRuinsBattleTxt.text = API.Text.GetUIString("UI_IslandEnter", API.Tools.ConvertSecondToDate(remainTime));
                        }
                    }
                    else if (status == RuinsBattleDataService.BATTLE_MODEL_STATUS.ISLAND_ENTERED)  //占领
                    {
                        if (mRuinsBattleTxt != null)
                        {
                            mRuinsBattleTxt.text = API.Text.GetUIString("UI_IslandEntered", API.Tools.ConvertSecondToDate(remainTime));
                        }
                    }
                    else if (status == RuinsBattleDataService.BATTLE_MODEL_STATUS.ISLAND_EXPIRED)  //超时
                    {
                        if (mRuinsBattleTxt != null)
                        {
                            mRuinsBattleTxt.text = API.Text.GetUIString("UI_IslandBegin", API.Tools.ConvertSecondToDate(remainTime));
                        }
                    }
                    else if (status == RuinsBattleDataService.BATTLE_MODEL_STATUS.ISLAND_GIVEUP)  //放弃占领
                    {
                        if (mRuinsBattleTxt != null)
                        {
                            mRuinsBattleTxt.text = API.Text.GetUIString("UI_IslandGiveUp", API.Tools.ConvertSecondToDate(remainTime));
                        }
                    }
                }
                else if (status == RuinsBattleDataService.BATTLE_MODEL_STATUS.RUINS_PREPARE || status == RuinsBattleDataService.BATTLE_MODEL_STATUS.RUINS_BEGIN || status == RuinsBattleDataService.BATTLE_MODEL_STATUS.BATTLE)
                {
                    if (status == RuinsBattleDataService.BATTLE_MODEL_STATUS.RUINS_PREPARE)
                    {   //古神准备中
                        if (mRuinsBattle != null)
                        {
                            mRuinsBattle.gameObject.SetActive(true);
                        }

                        if (mRuinsBattleTxt != null)
                        {
                            string content = API.Tools.ConvertSecondToDate(remainTime); ;
                            mRuinsBattleTxt.text = API.Text.GetUIString("UI_Ruins_06", content);
                        }
                        if (mRuinsBattleIcon != null)
                        {
                            mRuinsBattleIcon.ChangeSprite("UI_BuildFunc_State_RuinsBattle");
                        }
                        
                    }
                    else if (status == RuinsBattleDataService.BATTLE_MODEL_STATUS.RUINS_BEGIN)
                    {   //古神开打
                        if (mRuinsBattle != null)
                        {
                            mRuinsBattle.gameObject.SetActive(true);
                        }
                        if (mRuinsBattleTxt != null)
                        {
                            string content = API.Tools.ConvertSecondToDate(remainTime); ;
                            mRuinsBattleTxt.text = API.Text.GetUIString("UI_Ruins_07", content);
                        }
                        if (mRuinsBattleIcon != null)
                        {
                            mRuinsBattleIcon.ChangeSprite("UI_BuildFunc_State_RuinsBattle");
                        }
                    }
                    else if (status == RuinsBattleDataService.BATTLE_MODEL_STATUS.BATTLE)
                    {   //古神关闭
                        if (mRuinsBattle != null)
                        {
                            mRuinsBattle.gameObject.SetActive(true);
                        }
                        if (mRuinsBattleTxt != null)
                        {
                            string content = API.Tools.ConvertSecondToDate(remainTime); ;
                            mRuinsBattleTxt.text = API.Text.GetUIString("UI_Ruins_08", content);
                        }
                        if (mRuinsBattleIcon != null)
                        {
                            mRuinsBattleIcon.ChangeSprite("UI_InnerBuildFunc_Help");
                        }
                    }
                }
                else if (status == RuinsBattleDataService.BATTLE_MODEL_STATUS.OCEANIA_BEGIN || status == RuinsBattleDataService.BATTLE_MODEL_STATUS.AMERICA_BEGIN)
                {
                    if (mRuinsBattle != null)
                    {
                        mRuinsBattle.gameObject.SetActive(true);
                    }
                    if (mRuinsBattleIcon != null)
                    {
                        mRuinsBattleIcon.ChangeSprite("UI_BuildFunc_State_RuinsBattle");
                    }
                    if (status == RuinsBattleDataService.BATTLE_MODEL_STATUS.OCEANIA_BEGIN)
                    {   //印加宝藏开打
                        if (mRuinsBattleTxt != null)
                        {
                            string content = API.Tools.ConvertSecondToDate(remainTime);
                            mRuinsBattleTxt.text = API.Text.GetUIString("UI_OceaniaTreasureOpen", content);
                        }
                    }
                    else if (status == RuinsBattleDataService.BATTLE_MODEL_STATUS.AMERICA_BEGIN)
                    {   //美洲宝藏开打
                        if (mRuinsBattleTxt != null)
                        {
                            string content = API.Tools.ConvertSecondToDate(remainTime);
                            mRuinsBattleTxt.text = API.Text.GetUIString("UI_AmericaTreasureOpen", content);
                        }
                    }
                }
                else
                {
                    // Any status not matched above hides the tip and leaves its last text in
                    // place.
                    if (mRuinsBattle != null)
                    {
                        mRuinsBattle.gameObject.SetActive(false);
                    }
                }
            }

            // Runs for every event, including ignored ones, so the tip follows the current number
            // of visible buttons.
            AdjustRuinsBattleTipsPos();
        }
        
        /// <summary>
        /// Places the ruins tip lower when the layout holds many visible buttons: more than 8
        /// active children gives (346, -230), otherwise (346, -160). Example: 9 active buttons give
        /// y -230 and 8 give -160. Only activeSelf is checked, so each child's own flag counts
        /// regardless of its parents.
        /// </summary>
        private void AdjustRuinsBattleTipsPos()
        {
            if (mLayoutTrans == null)
            {
                return;
            }
            int iCount = 0;
            for (var i = 0; i < mLayoutTrans.childCount; i++)
            {
                if (mLayoutTrans.GetChild(i).gameObject.activeSelf)
                {
                    iCount++;
                }
            }

            mRuinsBattleTrans.anchoredPosition = iCount > 8 ? new Vector2(346, -230) : new Vector2(346, -160);
        }


        /// <summary>
        /// Notice from RedPointDataService; its payload is ignored and every badge is recomputed.
        /// </summary>
        private void OnRedDispatchEveH(BubbleEventBase bEvent)
        {
            UpdateRedPoint();
        }

        /// <summary>
        /// Reads the red-point type from entry 0 and recomputes all badges when the type is one
        /// this part displays; other types are ignored. Each listed type leads to the same full
        /// recompute, so a new badge needs its type here and its lookup in UpdateRedPoint.
        /// </summary>
        private void OnRedPointChange(ObjectEvent oEvent)
        {
            // An event with no entries is ignored.
            if (oEvent != null && oEvent.data.GetCount() > 0)
            {
                RedPointType type = (RedPointType)oEvent.data.GetInt(0);
                bool iRedPost = oEvent.data.GetBool(1);
                if (type == RedPointType.RED_TYPE_SENVENLOGIN) 
                {
                    UpdateRedPoint();
                }
                else if (type == RedPointType.RED_TYPE_TROOPSREDPOINT)
                {
                    UpdateRedPoint();
                }
                else if (type == RedPointType.RED_TYPE_CHALLENGEREDPOINT)
                {
                    UpdateRedPoint();
                }
                else if (type == RedPointType.RED_TYPE_TREASURE)
                {
                    UpdateRedPoint();
                }
                else if (type == RedPointType.RED_TYPE_OPERATIONREDPOINT || type == RedPointType.RED_TYPE_VITALITYTASK)
                {
                    UpdateRedPoint();
                }
                else if (type == RedPointType.RED_TYPE_LOGIN_ACTIVITY)
                {
                    UpdateRedPoint();
                }
                else if(type == RedPointType.RED_TYPE_OTHER_TASK)
                {
                    UpdateRedPoint();
                }
                else if (type == RedPointType.BD_Noob || type == RedPointType.BD_DiaryGift || type == RedPointType.BD_UpgradeGift)
                {
                    UpdateRedPoint();//蓝钻福利红点
                }
                else if (type == RedPointType.QQDT_Noob || type == RedPointType.QQDT_DiaryGift || type == RedPointType.QQDT_UpgradeGift)
                {
                    UpdateRedPoint();//qq福利红点
                }
                else if (type == RedPointType.RED_TYPE_WELFARE_ACTIVITY)
                {
                    UpdateRedPoint();
                }
            }
        }

        /// <summary>
        /// Recomputes every badge from current state rather than applying a change, so it gives the
        /// same result however often or in whatever order it is called. Each flag starts false and
        /// GetRedResult fills it by ref.
        /// </summary>
        private void UpdateRedPoint()
        {
            bool bSevenLogin = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_SENVENLOGIN, ref bSevenLogin);
            // The task service is consulted only when the red-point query says no, so either
            // source can light the seven-day badge.
            if (!bSevenLogin && API.DataService.StateRunning<TaskDataService>())
            {
                TaskDataService taskService = API.DataService.Get<TaskDataService>();
                if(taskService != null)
                {
                    bSevenLogin = taskService.GetSevenLoginRedPoint();
                }
            }
            mSevenLoginEffect.SetActive(bSevenLogin);

            bool bTrooper = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_TROOPSREDPOINT, ref bTrooper);
            bool bChallenge = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_CHALLENGEREDPOINT, ref bChallenge);
            if (mGrowthEffect != null)
            {
                // The growth badge lights when either the troops or the challenge type is set.
                mGrowthEffect.SetActive(bTrooper || bChallenge);
            }
            bool isOperationVisible = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_OPERATIONREDPOINT, ref isOperationVisible);
            if (mActivityEffect != null)
            {
                mActivityEffect.SetActive(isOperationVisible);
            }
            bool isLoginActivityVisible = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_LOGIN_ACTIVITY, ref isLoginActivityVisible);
            if(mLoginActivityEffect != null)
            {
                mLoginActivityEffect.gameObject.SetActive(isLoginActivityVisible);
            }

            if(mBDWelfareRedPointGo != null)
            {
                bool redPoint1 = false;
                API.RedPoint.GetRedResult(RedPointType.BD_Noob, ref redPoint1);
                bool redPoint2 = false;
                API.RedPoint.GetRedResult(RedPointType.BD_DiaryGift, ref redPoint2);
                bool redPoint3 = false;
                API.RedPoint.GetRedResult(RedPointType.BD_UpgradeGift, ref redPoint3);
                // Any one of the three gift types lights the blue-diamond badge.
                mBDWelfareRedPointGo.gameObject.SetActive(redPoint1 || redPoint2 || redPoint3);
            }
            if(mQQDTWelfareRedPointGo != null)
            {
                bool redPoint1 = false;
                API.RedPoint.GetRedResult(RedPointType.QQDT_Noob, ref redPoint1);
                bool redPoint2 = false;
                API.RedPoint.GetRedResult(RedPointType.QQDT_DiaryGift, ref redPoint2);
                bool redPoint3 = false;
                API.RedPoint.GetRedResult(RedPointType.QQDT_UpgradeGift, ref redPoint3);
                // Any one of the three gift types lights the QQ welfare badge.
                mQQDTWelfareRedPointGo.gameObject.SetActive(redPoint1 || redPoint2 || redPoint3);
            }
            // Skipped entirely while RedPointDataService is not running, which leaves the welfare
            // badge as it was; otherwise either the welfare type or the service's
            // WelfareRedpointState lights it.
            if (mWelfareButtonEffect != null && API.DataService.StateRunning<RedPointDataService>())
            {
                bool bWelfare = false;
                API.RedPoint.GetRedResult(RedPointType.RED_TYPE_WELFARE_ACTIVITY, ref bWelfare);
                mWelfareButtonEffect.gameObject.SetActive(bWelfare || API.DataService.Get<RedPointDataService>().WelfareRedpointState);
            }

            // The record check matters because the first call in OnStart comes before the record
            // exists, and OnDestroy sets it back to null.
            if (mmAllianceActivityBtnEffect != null && mAllianceActivityRecord != null)
            {
                mmAllianceActivityBtnEffect.gameObject.SetActive(mAllianceActivityRecord.HasRedPoint());
            }

            if(mOtherTaskEffect != null)
            {
                bool showTestRedPoint = false;
                // Fetched without a running check; a null service leaves the survey flag false.
                RedPointDataService redPointService = API.DataService.Get<RedPointDataService>();
                if (redPointService != null)
                {
                    showTestRedPoint = redPointService.mRedPointRecord.GetRedFlag((int)RedPointDataService.RedNoteType.RNT_SURVEY);
                }
                    
                bool showSumRedPoint = false;
                API.RedPoint.GetRedResult(RedPointType.RED_TYPE_OTHER_TASK, ref showSumRedPoint);
                // Either the survey flag from the record or the other-task type lights this badge.
                mOtherTaskEffect.SetActive(showSumRedPoint || showTestRedPoint);
            }
        }

        /// <summary>
        /// Each time the part is shown, the alliance activity record queries its data again; any
        /// add, update or remove it then reports refreshes the badges.
        /// </summary>
        public override void OnShow(bool isWorldScene)
        {
            base.OnShow(isWorldScene);

            if (mAllianceActivityRecord != null)
            {
                mAllianceActivityRecord.QueryData();
            }
            
        }

        public override void OnHide()
        {
            base.OnHide();
        }
        /// <summary>
        /// Reverses OnStart: removes button and scroll-rect listeners, the red-point service
        /// listener, both global events and both property bindings, then clears and detaches the
        /// alliance record before the base teardown. Any new subscription in OnStart needs a
        /// matching removal here.
        /// </summary>
        public override void OnDestroy()
        {
            if (mRetreatInfoScrollRect != null)
            {
                mRetreatInfoScrollRect.RemoveEventListener((int)BUBBLENOTICEID.ID_RETURN_SELECTEDINDEX_OF_EQUIPMENT, OnSelectedRetreatHandler);
                mRetreatInfoScrollRect.OnBeginDragEvent.RemoveListener(OnScrollRectBeginDragCallBack);
                mRetreatInfoScrollRect.OnEndDragEvent.RemoveListener(OnScrollRectEndDragCallBack);
                mRetreatInfoScrollRect = null;
            }

            if (mGmButton != null)
            {
                mGmButton.onClick.RemoveListener(OnClickGMHandler);
                mGmButton = null;
            }
            
            if (mActivityBtn != null)
            {
                mActivityBtn.onClick.RemoveListener(OnClickActivityBtn);
                mActivityBtn = null;
            }

            if(mLoginActivityBtn != null)
            {
                mLoginActivityBtn.onClick.RemoveListener(OnClickLoginActivityBtn);
                mLoginActivityBtn = null;
            }

            if (mAmericaTreasure != null)
            {
                mAmericaTreasure.onClick.RemoveListener(OnClickAmericaTreasure);
                mAmericaTreasure = null;
            }
            if (mOceaniaTreasure != null)
            {
                mOceaniaTreasure.onClick.RemoveListener(OnClickOceaniaTreasure);
                mOceaniaTreasure = null;
            }
            

            if (mArmyCntActBtn != null)
            {
                mArmyCntActBtn.onClick.RemoveListener(OnClickArmyCntActBtn);
                mArmyCntActBtn = null;
            }

            if (mSevenLoginBtn != null)
            {
                mSevenLoginBtn.onClick.RemoveListener(OnClickSevenLogin);
                mSevenLoginBtn = null;
            }

            if (mIntroductionBtn != null)
            {
                mIntroductionBtn.onClick.RemoveListener(OnClickIntraduction);
                mIntroductionBtn = null;
            }

            if(mOtherTaskButton != null)
            {
                mOtherTaskButton.onClick.RemoveListener(OnClickOtherTask);
                mOtherTaskButton = null;
            }

            if (mBindPhoneBtn != null)
            {
                mBindPhoneBtn.onClick.RemoveListener(OnClickBindPhone);
                mBindPhoneBtn = null;
            }

            if (mWelfareButton != null)
            {
                mWelfareButton.onClick.RemoveListener(OnClickWelfareBtn);
                mWelfareButton = null;
            }
            if (mBlueDiamondBtn != null)
            {
                mBlueDiamondBtn.onClick.RemoveListener(OnClickBlueDiamond);
                mBlueDiamondBtn = null;
            }
            if (mQQWelfareBtn != null)
            {
                mQQWelfareBtn.onClick.RemoveListener(OnClickQQWelfare);
                mQQWelfareBtn = null;
            }
            if (mAllianceActivityBtn != null)
            {
                mAllianceActivityBtn.onClick.RemoveListener(OnClickAllianceActivityBtn);
                mAllianceActivityBtn = null;
            }
            if(mGrowthButton != null)
            {
                mGrowthButton.onClick.RemoveListener(OnClickGrowthBtn);
                mGrowthButton = null;
            }

            if(TypeBtn1 != null)
            {
                TypeBtn1.onClick.RemoveListener(OnClickRuinsBattleBtn);
                mRuinsBattle = null;
            }

            if (mFaceBookBtn != null)
            {
                mFaceBookBtn.onClick.RemoveListener(OnFaceBookBtn);
                mFaceBookBtn = null;
            }

            // Unsubscribes only if the service is still running, the same condition used when
            // subscribing.
            if (API.DataService.StateRunning<RedPointDataService>())
            {
                RedPointDataService redPointDataService = API.DataService.Get<RedPointDataService>();
                redPointDataService.RemoveEventListener(RedPointDataService.RedDispatcherE, OnRedDispatchEveH);
            }

            mRuinsBattleIcon = null;
            API.Event.Remove(EventDefine.OnRedPointChange, OnRedPointChange);
            API.Event.Remove(EventDefine.RuinsBattleOpenEvent, OnRuinsBattleOpen);
            API.Role.UnBindProp("MonthlyLoginCount", OnLoginCountChange);
            API.Role.UnBindProp("PhoneBindState", OnBindPhoneStatusChange);

            // The record is cleared before its callback is removed; setting it to null also makes
            // any later UpdateRedPoint skip the alliance badge.
            if (mAllianceActivityRecord != null)
            {
                mAllianceActivityRecord.Clear();
                mAllianceActivityRecord.UnRegistCallback(OnRedPointRecordChange);
                mAllianceActivityRecord = null;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Every click handler below follows this pattern: a BubbleEvent with one notice id and
        /// null data, handed to DispatchEvent for whatever listens on this part to act on.
        /// </summary>
        void OnClickGMHandler()
        {
            BubbleEvent bEvent = new BubbleEvent((int)BUBBLENOTICEID.ID_GMFORGM_CLICK_BEGIN, null);
            DispatchEvent(bEvent);
        }

        //活动
        void OnClickActivityBtn()
        {
            BubbleEvent bEvent = new BubbleEvent((int)BUBBLENOTICEID.TOPLEFT_OPERATION_BTN_EVENT, null);
            DispatchEvent(bEvent);
        }
        //联盟活动
        void OnClickAllianceActivityBtn()
        {
            //点击联盟活动界面
            BubbleEvent bEvent = new BubbleEvent((int)BUBBLENOTICEID.TOPLEFT_ALLIANCE_ACTIVITY_BTN_EVENT, null);
            DispatchEvent(bEvent);
        }
        //成长任务（军资）
        void OnClickGrowthBtn()
        {
            //打开成长任务界面
            BubbleEvent bEvent = new BubbleEvent((int)BUBBLENOTICEID.TOPLEFT_GROWTH_BTN_EVENT, null);
            DispatchEvent(bEvent);
        }
        //蓝钻福利
        void OnClickBlueDiamond()
        {
            BubbleEvent bEvent = new BubbleEvent((int)BUBBLENOTICEID.TOPLEFT_BLUEDIAMOND_BTN_EVENT, null);
            DispatchEvent(bEvent);
        }
        //qq福利
        void OnClickQQWelfare()
        {
            BubbleEvent bEvent = new BubbleEvent((int)BUBBLENOTICEID.TOPLEFT_QQWELFARE_BTN_EVENT, null);
            DispatchEvent(bEvent);
        }
        //登录活动
        void OnClickLoginActivityBtn()
        {
            BubbleEvent bEvent = new BubbleEvent((int)BUBBLENOTICEID.TOPLEFT_LOGIN_ACTIVITY_BTN_EVENT, null);
            DispatchEvent(bEvent);
        }
        //玛雅圣殿按钮
        void OnClickAmericaTreasure()
        {
            // The America treasure button sends the TOPLEFT_MAYA notice id.
            BubbleEvent bEvent = new BubbleEvent((int)BUBBLENOTICEID.TOPLEFT_MAYA_BTN_EVENT, null);
            DispatchEvent(bEvent);
        }
        //印加密藏按钮
        void OnClickOceaniaTreasure()
        {
            // The Oceania treasure button sends the TOPLEFT_INCA notice id.
            BubbleEvent bEvent = new BubbleEvent((int)BUBBLENOTICEID.TOPLEFT_INCA_BTN_EVENT, null);

            DispatchEvent(bEvent);
        }
        //带兵量活动
        void OnClickArmyCntActBtn()
        {
            BubbleEvent bEvent = new BubbleEvent((int)BUBBLENOTICEID.TOPLEFT_ARMYCNT_ACT_BTN_EVENT, null);
            DispatchEvent(bEvent);
        }

        void OnClickSevenLogin()
        {
            BubbleEvent bEvent = new BubbleEvent((int)BUBBLENOTICEID.TOP_LEFT_SEVENLOGIN_BTN_EVENT, null);
            DispatchEvent(bEvent);
        }

        void OnClickIntraduction()
        {
            BubbleEvent bEvent = new BubbleEvent((int)BUBBLENOTICEID.TOP_LEFT_QQ_INTRODUCTION_BTN_EVENT, null);
            DispatchEvent(bEvent);
        }

        void OnClickOtherTask()
        {
            BubbleEvent bEvent = new BubbleEvent((int)BUBBLENOTICEID.TOP_LEFT_OTHERTASK_BTN_EVENT, null);
            DispatchEvent(bEvent);
        }

        void OnClickBindPhone()
        {
            BubbleEvent bEvent = new BubbleEvent((int)BUBBLENOTICEID.TOP_LEFT_BIND_PHONE_BTN_EVENT, null);
            DispatchEvent(bEvent);
        }
        //福利
        void OnClickWelfareBtn()
        {
            BubbleEvent bEvent = new BubbleEvent((int)BUBBLENOTICEID.TOPLEFT_WELFARE_BTN_EVENT, null);
            DispatchEvent(bEvent);
        }

        void OnClickRuinsBattleBtn()
        {
            // Raised from the ruins tip's bg child, not from a layout button.
            BubbleEvent bEvent = new BubbleEvent((int)BUBBLENOTICEID.TOPLEFT_RUINSBATTLE_BTN_EVENT, null);
            DispatchEvent(bEvent);
        }

        //谷歌play和Facebook玩家社区
        void OnFaceBookBtn()
        {
            BubbleEvent bEvent = new BubbleEvent((int)BUBBLENOTICEID.TOPLEFT_FACEBOOK_BTN_EVENT, null);
            DispatchEvent(bEvent);
        }

        //点击某个可移动的军队
        public void ShowRetreatInfoByOnClickArmy(MainLeftArmyCellData fCurSelectObj)
        {
            RetreatInfoCellData cellData = null;
            if (fCurSelectObj is MarchCellData)
            {
                //行军队伍
                MarchCellData marchCellData = fCurSelectObj as MarchCellData;
                if (marchCellData != null)
                {
                    cellData = new RetreatInfoCellData(marchCellData.Source.data);
                }
            }
            else if (fCurSelectObj is ArmyPosCellData)
            {
                //结营队伍
                ArmyPosCellData armyPosCellData = fCurSelectObj as ArmyPosCellData;
                if (armyPosCellData != null)
                {
                    cellData = new RetreatInfoCellData(armyPosCellData.Source);

                    if (API.DataService.StateRunning<ArmyInfoService>())
                    {
                        ArmyInfo armyInfo = API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(armyPosCellData.uniqueId);
                        if (armyInfo != null)
                        {
                            // Overrides the start position from the position record with the
                            // army's return coordinates.
                            cellData.verStartPos = new Vector2(armyInfo.nReturnX, armyInfo.nReturnY);
                        }
                    }
                }
            }

            if (cellData != null)
            {
                if (mRetreatInfoScrollRect != null)
                {
                    mRetreatInfoScrollRect.gameObject.SetActive(true);

                    ArrayList infoCellDataList = new ArrayList();
                    infoCellDataList.Add(cellData);
                    mRetreatInfoScrollRect.SetObjectsToFill(infoCellDataList);
                    mRetreatInfoScrollRect.RefreshCells();
                }
            }
        }

        /// <summary>
        /// Filters the current retreat list in place: a cell is kept only if its army still exists
        /// in ArmyInfoService and is not in the march state, and each kept cell is refreshed from
        /// that ArmyInfo. Example: three cells where one army is gone and one is marching leave one
        /// cell. If none survive, the list is emptied but stays visible.
        /// </summary>
        public void UpdateRereatHandler(ArmyInfo army)
        {
            ArmyInfoService service = API.DataService.Get<ArmyInfoService>();
            if(mRetreatInfoScrollRect != null && service != null)
            {
                ArrayList infoCellDataList = mRetreatInfoScrollRect.ObjectData;
                ArrayList listData = new ArrayList();
                if (infoCellDataList != null && infoCellDataList.Count > 0)
                {
                    for (int i = 0; i < infoCellDataList.Count; i++)
                    {
                        RetreatInfoCellData curInfoCellData = infoCellDataList[i] as RetreatInfoCellData;
                        if (curInfoCellData != null)
                        {
                            ArmyInfo tempArmyInfo = service.GetArmyInfoByUID(curInfoCellData.strArmyUID);
                            if (tempArmyInfo != null && tempArmyInfo.GetMoveStatus() != ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_MARCH)
                            {
                                curInfoCellData.UpdateDataByArmyInfo(tempArmyInfo);
                                listData.Add(curInfoCellData);
                            }
                        }
                    }
                }

                //更新界面
                mRetreatInfoScrollRect.ClearCells();
                mRetreatInfoScrollRect.SetObjectsToFill(listData);
                mRetreatInfoScrollRect.RefreshCells();
            }
        }

        /// <summary>
        /// Forwards a cell's selection as RETREAT_FOR_TARGET_POS with the same data; events that
        /// are not a BubbleEvent are dropped.
        /// </summary>
        private void OnSelectedRetreatHandler(BubbleEventBase bEvent)
        {
            BubbleEvent bEvent1 = bEvent as BubbleEvent;
            if(bEvent1 != null)
            {
                BubbleEvent spEvent = new BubbleEvent((int)BUBBLENOTICEID.RETREAT_FOR_TARGET_POS, bEvent1.data);
                DispatchEvent(spEvent);
            }
            
        }

        private void OnScrollRectEndDragCallBack(int index)
        {
            // Panning is turned back on only while the main scene is current; a drag that ends in
            // another scene leaves it off.
            if (WorldMapManager.Instance != null && API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
            {
                WorldMapManager.Instance.AllowMousePan(true);
            }
        }

        private void OnScrollRectBeginDragCallBack()
        {
            if (WorldMapManager.Instance != null)
            {
                WorldMapManager.Instance.AllowMousePan(false);
            }
        }

        //检测该点是否有行军队伍，是否有驻军队伍
        public void ShowRetreatInfo(int nDatax, int nDatay)
        {
            List<ArmyPosBase> armyPosBaseList = null;
            TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)nDatax, (ushort)nDatay);
            if (tileInfo != null)
            {
                armyPosBaseList = tileInfo.armyPosList;
            }


            if (armyPosBaseList == null || armyPosBaseList.Count == 0)
            {
                //没有撤军信息隐藏列表
                if (tileInfo == null)
                {
                    return;
                }

                if (mRetreatInfoScrollRect != null)
                {
                    mRetreatInfoScrollRect.gameObject.SetActive(false);
                    mRetreatInfoScrollRect.ClearCells();
                }
            }
            else
            {
                List<RetreatInfoCellData> infoCellDataList = new List<RetreatInfoCellData>();
                for (int i = 0; i < armyPosBaseList.Count; i++)
                {
                    RetreatInfoCellData cellData = new RetreatInfoCellData(armyPosBaseList[i]);
                    if (API.DataService.StateRunning<ArmyInfoService>())
                    {
                        ArmyInfo armyInfo = API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(armyPosBaseList[i].strArmyUID);
                        if (armyInfo != null)
                        {
                            cellData.verStartPos = new Vector2(armyInfo.nReturnX, armyInfo.nReturnY);
                        }
                    }
                    infoCellDataList.Add(cellData);
                }

                if (mRetreatInfoScrollRect != null)
                {
                    mRetreatInfoScrollRect.gameObject.SetActive(true);

                    // The typed list is copied into an ArrayList because SetObjectsToFill takes
                    // that type.
                    mRetreatInfoScrollRect.SetObjectsToFill(new ArrayList(infoCellDataList));
                    mRetreatInfoScrollRect.RefreshCells();
                }
            }
        }

        /// <summary>
        /// Shows a single marching army and replaces the previous contents; unlike the tile
        /// overload, no return-point lookup is done.
        /// </summary>
        public void ShowRetreatInfo(MarchInfo armyInfo)
        {
            List<RetreatInfoCellData> cellDataList = new List<RetreatInfoCellData>();

            RetreatInfoCellData cellData = new RetreatInfoCellData(armyInfo);

            cellDataList.Add(cellData);
            //更新撤军列表
            if (mRetreatInfoScrollRect != null)
            {
                mRetreatInfoScrollRect.gameObject.SetActive(true);
                mRetreatInfoScrollRect.SetObjectsToFill(new ArrayList(cellDataList));
                mRetreatInfoScrollRect.RefreshCells();
            }
        }

        /// <summary>
        /// 隐藏撤退UI
        /// </summary>
        public void HideArmyInfo()
        {
            // Hides the list but keeps its cells; of the methods here, only an empty-tile
            // ShowRetreatInfo and UpdateRereatHandler clear cells.
            if (mRetreatInfoScrollRect != null)
            {
                mRetreatInfoScrollRect.gameObject.SetActive(false);
            }
        }

        //QQ绑定后让一些qq控件可见
        public void SetQQButtonActive(bool active)
        {
            if(mIntroductionBtn != null)
            {
                mIntroductionBtn.gameObject.SetActive(active);
            }
            if (mBlueDiamondBtn != null)
            {
                mBlueDiamondBtn.gameObject.SetActive(active);
            }
            if (mQQWelfareBtn != null)
            {
                mQQWelfareBtn.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// Overrides the GM-flag visibility set in OnStart; the click handler exists only if the GM
        /// flag was set when OnStart ran.
        /// </summary>
        public void SetGmButtonActive(bool active)
        {
            if (mGmButton != null)
            {
                mGmButton.gameObject.SetActive(active);
            }
                
        }
    }
}

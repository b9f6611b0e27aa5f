/*
 * Runs a challenge panel that sends army reinforcements against enemy formations. Start needs the
 * challenge data service to be running; it then registers a network callback and shows the panel,
 * routing the panel's events to the handlers below. An attack click checks the remaining challenge
 * count for type 4, then builds an army request from the main city and opens the army chooser.
 * Server replies either show an award for a claimed box or rebuild the reward dictionary. A global
 * event reporting other panels opening or closing hides or restores this panel's controls.
 */
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.SystemText;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Civilization.GameLogic.Service
{
    public class NewFormationChallengePanelService : BaseService
    {
        #region 字段
        /// <summary>
        /// Set by OpenPanel and cleared by Stop. The handlers check it for null, but Stop uses it
        /// directly, so Stop expects an earlier successful Start.
        /// </summary>
        private NewFormationChallengePanel mPanel = null;
        /// <summary>
        /// Assigned only in Start, and only while ChallengeDataService is running; if it stays
        /// null, Start returns false.
        /// </summary>
        private ChallengeDataService challengeDataService = null;
        private Civilization.Lanuch.Serializer.HeroSerializer _heroSerializer = null;
        private Civilization.Lanuch.Serializer.HeroLevelSerializer _heroLevelSerializer = null;

        /// <summary>
        /// 剩余挑战
        /// </summary>
        private int LeftCount = 0;

        /// <summary>
        /// 出征兵力
        /// </summary>
        private int nTroops = 0;        
        
        /// <summary>
        /// 难度
        /// </summary>
        private int mLevel;

        /// <summary>
        /// 宝箱奖励
        /// </summary>
        private Dictionary<int, GernalRewardItemData> mRewardDic;
        #endregion

        #region 属性
        /// <summary>
        /// Fetched from API.Serial on first access and cached. If GetSerializer returns null, the
        /// next access tries again.
        /// </summary>
        private HeroSerializer heroSerializer
        {
            get
            {
                if (_heroSerializer == null)
                {
                    _heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
                }
                return _heroSerializer;
            }
        }

        /// <summary>
        /// Lazily fetched and cached, like heroSerializer.
        /// </summary>
        private HeroLevelSerializer heroLevelSerializer
        {
            get
            {
                if (_heroLevelSerializer == null)
                {
                    _heroLevelSerializer = API.Serial.GetSerializer<HeroLevelSerializer>();
                }
                return _heroLevelSerializer;
            }
        }
        #endregion
        #region 方法
        #region Service接口实现
        public override bool Create()
        {
            if (base.Create())
            {

                return true;
            }
            return false;
        }

        /// <summary>
        /// The data service is resolved before the callback is registered and the panel opened, so
        /// a failed lookup returns false and leaves no listeners or panel behind.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                if (API.DataService.StateRunning<ChallengeDataService>())
                {
                    challengeDataService = API.DataService.Get<ChallengeDataService>();
                }

                if (challengeDataService == null)
                {
                    LogHelper.LogError("ChallengeDataService Is Null");
                    return false;
                }
                // Replies to the reinforce-attack message arrive in OnReciveMsg.
                API.Recived.RegistCustomCallback(MessageID.Arma_ReinforceAttackNewFormation, OnReciveMsg);
                OpenPanel(varStore);
                return true;
            }
            return false;
        }

        private void OpenPanel(VarStore varStore = null)
        {
            // The panel must exist before listeners can be attached. The VarStore given to Start
            // is passed through to it unchanged.
            mPanel = Helper.GUI.ShowPanel<NewFormationChallengePanel>(varStore);
            mPanel.AddEventListener((int)EnumEventDefine.ClosePanel, OnCloseHandler);
            mPanel.AddEventListener(NewFormationChallengePanel.Attack, OnAttackHanlder);
            mPanel.AddEventListener(NewFormationChallengePanel.ClickHero, OnClickHeroHandler);
            mPanel.AddEventListener(NewFormationChallengePanel.ClickReward, OnGetRewardHandler);
            mPanel.AddEventListener((int)EnumEventDefine.AfterShowPanel, OnAfterShow);
            // This global listener is removed only in Destroy, not in Stop, so it outlives a
            // stopped panel until the service is destroyed.
            API.Event.Add(EventDefine.Reserved_Message_Define_13, OnOtherSvrStateChange);
        }

        /// <summary>
        /// 刷新当前显示
        /// </summary>
        public void FreshPanel()
        {
            if (mPanel != null)
            {
                
            }
        }
        #region
        private void OnAfterShow(BubbleEventBase bEvent)
        {
            // Runs once the panel reports it has been shown.
            Helper.GUI.DeepMiddle(4);
        }

        private void OnGetRewardHandler(BubbleEventBase bEvent)
        {
            API.UIService.Open<HeroChallengeRewardPanelService>();
        }

        /// <summary>
        /// Ignores any event that is not a UIEvent. A UIEvent's data goes unchanged to the hero
        /// card panel.
        /// </summary>
        private void OnClickHeroHandler(BubbleEventBase bEvent)
        {
            if (bEvent == null)
                return;
            UIEvent evt = bEvent as UIEvent;
            if (evt == null)
                return;
            API.UIService.Open<NewHeroCardInfoPanelSvr>(evt.data);
        }

        /// <summary>
        /// Returns null when the serializer cannot be obtained, so callers must check for null.
        /// </summary>
        private HeroLevelInfo GetHeroLevel(int level)
        {
            if (heroLevelSerializer != null)
            {
                return heroLevelSerializer.GetHeroLevelInfo(level);
            }
            return null;
        }
        private void OnAttackHanlder(BubbleEventBase bEvent)
        {
            TryChallenge();
        }
        #endregion
        #region OnReceive
        private void OnReciveMsg(VarStore varStore)
        {
            // The payload is read from slot 2 onward, and index++ advances one slot per field. The
            // read order must therefore match the server's field order exactly.
            int index = 2;
            int type = varStore.GetInt(index++);
            // Type 1 is the result of a box claim and type 2 is the full box list. Any other type
            // is ignored.
            switch (type)
            {
                case 1:
                    {
                        // The three fields are read in this order whatever the code is. An award
                        // is shown only on Succeed.
                        HeroChallengeRewardPanelService.GetReWardState  code = (HeroChallengeRewardPanelService. GetReWardState)varStore.GetInt(index++);
                        int reinforceCount = varStore.GetInt(index++);
                        int nBoxID = varStore.GetInt(index++);
                        if (code == HeroChallengeRewardPanelService.GetReWardState.Succeed)
                        {
                            //成功
                            List<string> strAwardList = new List<string>();
                            // The award panel gets a one-entry list holding the box id as a
                            // string.
                            strAwardList.Add(nBoxID.ToString());
                            API.CommonUI.ShowAwardPanel(strAwardList);
                        }
                        break;
                    }
                case 2:
                    {
                        // The dictionary is emptied first so each list message fully replaces the
                        // earlier reward state.
                        if (mRewardDic != null)
                        {
                            mRewardDic.Clear();
                        }
                        else
                        {
                            mRewardDic = new Dictionary<int, GernalRewardItemData>();
                        }
                        int BoxCount = varStore.GetInt(index++);
                        // Each box takes three ints: id, challengeSize, state. For example, with
                        // type at slot 2 and BoxCount=2 at slot 3, box 0 reads slots 4–6 and box 1
                        // reads slots 7–9.
                        for (int i = 0; i < BoxCount; ++i)
                        {
                            int boxid = varStore.GetInt(index++);
                            int challengeSize = varStore.GetInt(index++);
                            int boxstate = varStore.GetInt(index++);
                            // When an id/state pair repeats, the first entry is kept. The stored
                            // position is the loop index i, so it counts any skipped duplicates.
                            int uniqueId = API.Tools.Mergeint(boxid, boxstate);
                            if (!mRewardDic.ContainsKey(uniqueId))
                            {
                                GernalRewardItemData data = new GernalRewardItemData();
                                data.UpdateData(i, boxstate, boxid, challengeSize);
                                mRewardDic.Add(uniqueId, data);
                            }
                        }
                        FreshPanel();
                        break;
                    }
            }
        }
        #region 数据整理
        /// <summary>
        /// Returns the reward values as a new list sorted by Level, or an empty list when there are
        /// no rewards.
        /// </summary>
        private List<GernalRewardItemData> GetList()
        {
            List<GernalRewardItemData> list = new List<GernalRewardItemData>();
            if (mRewardDic != null && mRewardDic.Count > 0)
            {
                foreach (var item in mRewardDic)
                {
                    list.Add(item.Value);
                }
            }

            if (list.Count > 0)
            {
                list.Sort(SortRewardByLevel);
            }
            return list;
        }

        /// <summary>
        /// Orders rewards by ascending Level. For example, data1.Level=3 and data2.Level=1 returns
        /// 1, which places data1 after data2.
        /// </summary>
        int SortRewardByLevel(GernalRewardItemData data1, GernalRewardItemData data2)
        {
            if (data2.Level < data1.Level)
            {
                return 1;
            }
            else if (data2.Level > data1.Level)
            {
                return -1;
            }
            return 0;
        }
        #endregion
        #endregion
        #region 挑战逻辑
        /// <summary>
        /// 增兵攻打敌军
        /// </summary>
        private void TryChallenge()
        {
            //攻打次数上限
            if (challengeDataService != null)
            {
                // The temporary enemy army is saved before the count check, so it is saved even
                // when the challenge is then refused.
                challengeDataService.SaveTempNewChallengeEnemyArmy();
                // Challenge type 4 matches the final int added to varArmy below.
                NewFormationChallengeData info = challengeDataService.GetNewFormationChallengeData(4);
                if (info != null)
                {
                    // For example, TotalChallengeCount=5 and ChallengeCount=5 leave 0, so a
                    // message is shown and nothing opens. If info is null, no limit is checked.
                    int leftCount = info.TotalChallengeCount - info.ChallengeCount;
                    if (leftCount <= 0)
                    {
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChallenge002"), SystemType.Text);
                        return;
                    }
                }
            }
            // Here the service is only checked for null, and Get is called without a StateRunning
            // check. GetCityUID does check that state separately.
            MainCityDataService mainCityService = API.DataService.Get<MainCityDataService>();

            if (mainCityService == null)
            {
                return;
            }
            // Wraps the challenge logic object as the argument for ChooseArmyPanelService.
            VarStore Internal = VarStore.CreateVarStore();

            var CityUID = GetCityUID();

            if (!string.IsNullOrEmpty(CityUID))
            {
                City city = GetCity(CityUID);
                if (city != null)
                {
                    // The values are positional. Their order and types must match what
                    // ChooseArmyLogicChallenge reads, so add or remove them only in step with that
                    // reader.
                    VarStore varArmy = VarStore.CreateVarStore(); // 0
                    varArmy.AddInt(0);
                    varArmy.AddBool(true);
                    varArmy.AddBool(false);
                    varArmy.AddInt(city.nPosX);
                    varArmy.AddInt(city.nPosY);
                    varArmy.AddInt(nTroops);
                    varArmy.AddInt(mLevel);
                    varArmy.AddObject(new ArmyForbidden(null,null));
                    varArmy.AddInt(4);
                    ChooseArmyLogicChallenge logicNew = new ChooseArmyLogicChallenge(varArmy);
                    Internal.AddObject(logicNew);
                    API.UIService.Open<ChooseArmyPanelService>(Internal);
                }
                else
                {
                    // The UID was found but no city matched it, so nothing opens.
                    LogHelper.LogError("City Is Null : City UID", CityUID);
                }
            }
            else
            {
                LogHelper.LogError("City UID Is Null");
            }
        }

        /// <summary>
        /// Returns null for an empty UID, or when CityInfoService is not running or not available.
        /// </summary>
        private City GetCity(string CityUID)
        {
            if (!string.IsNullOrEmpty(CityUID))
            {
                if (API.DataService.StateRunning<CityInfoService>())
                {
                    CityInfoService cityInfoService = API.DataService.Get<CityInfoService>();
                    if (cityInfoService != null)
                    {
                        return cityInfoService.GetCityByUID(CityUID);
                    }
                }
                
            }
            return null;
        }

        /// <summary>
        /// Returns an empty string when MainCityDataService is not running. TryChallenge treats
        /// that as a missing UID and only logs.
        /// </summary>
        private string GetCityUID()
        {
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                return API.DataService.Get<MainCityDataService>().strCityUID;
            }
            return string.Empty;
        }
        #endregion

        /// <summary>
        /// Expects the panel name in slot 0 and a state int in slot 1. State 0 restores the
        /// controls, 2 hides them, and any other state does nothing. Position is reset to 0 before
        /// reading.
        /// </summary>
        private void OnOtherSvrStateChange(ObjectEvent oEvent)
        {
            if (oEvent == null)
            {
                return;
            }
            if (oEvent.data == null)
            {
                return;
            }
            if (oEvent.data.GetCount() == 0)
            {
                return;
            }
            oEvent.data.Position = 0;
            var panelName = oEvent.data.GetString(0);
            var state = oEvent.data.GetInt(1);
            if (panelName != null)
            {
                // Matching uses Contains, so any panel name that includes the text matches, and
                // the first matching branch wins.
                if (panelName.Contains("ChooseArmyPanel"))
                {
                    switch (state)
                    {
                        case 0://close
                            if (mPanel != null)
                            {
                                mPanel.SetUIControlsShowState(true);
                            }
                            break;
                        case 2://open
                            if (mPanel != null)
                            {
                                mPanel.SetUIControlsShowState(false);
                            }
                            break;
                    }
                }
                else if (panelName.Contains("HeroCardInfoPanel"))
                {
                    switch (state)
                    {
                        case 0://close
                            if (mPanel != null)
                            {
                                mPanel.SetUIControlsShowState(true);
                            }
                            break;
                        case 2://open
                            if (mPanel != null)
                            {
                                mPanel.SetUIControlsShowState(false);
                            }
                            break;
                    }
                }
                else if (panelName.Contains("GuaRewardPreviewPanel"))
                {
                    switch (state)
                    {
                        case 0://close
                            {
                                // When the reward preview closes, the controls come back only if
                                // FullRewardPanelService is not running, so they stay hidden while
                                // that panel is up.
                                if (!API.UIService.StateRunning<FullRewardPanelService>())
                                {
                                    if (mPanel != null)
                                    {
                                        mPanel.SetUIControlsShowState(true);
                                    }                                   
                                }
                            }
                            break;
                        case 2://open
                            {
                                if (mPanel != null)
                                {
                                    mPanel.SetUIControlsShowState(false);
                                }                              
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Removes the five listeners that OpenPanel attached, hides the panel and drops the
        /// reference. The global event listener is left for Destroy.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener((int)EnumEventDefine.ClosePanel, OnCloseHandler);
                mPanel.RemoveEventListener(NewFormationChallengePanel.Attack, OnAttackHanlder);
                mPanel.RemoveEventListener(NewFormationChallengePanel.ClickHero, OnClickHeroHandler);
                mPanel.RemoveEventListener(NewFormationChallengePanel.ClickReward, OnGetRewardHandler);
                mPanel.RemoveEventListener((int)EnumEventDefine.AfterShowPanel, OnAfterShow);
                Helper.GUI.HidePanel<NewFormationChallengePanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the global listener, then releases the reward data and destroys the panel.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                API.Event.Remove(EventDefine.Reserved_Message_Define_13, OnOtherSvrStateChange);
                if (mRewardDic != null)
                {
                    mRewardDic.Clear();
                    mRewardDic = null;
                }
                Helper.GUI.DestroyPanel<NewFormationChallengePanel>();
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {

                return true;
            }
            return false;
        }
        #endregion
        #region EventHandler
        /// <summary>
        /// The panel's close event closes this service through the UI service instead of hiding the
        /// panel directly.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<NewFormationChallengePanelService>();
        }
        #endregion
        #endregion
    }
}

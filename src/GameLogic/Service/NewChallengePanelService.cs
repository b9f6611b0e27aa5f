/*
 * Runs the challenge panel for a challenge type read from slot 0 of the start VarStore. Start
 * requires a running ChallengeDataService and registers OnReciveMsg for
 * Msg_SC_MajorCityGrandeChallenge replies. The attack button goes to TryChallenge. It checks the
 * remaining attempts, builds a ChooseArmyLogicChallenge from the main city's position and this
 * service's troop, level and type values, opens the army selection panel, and then closes this
 * service. Reply sub-message 1 reports a reward claim, and sub-message 2 rebuilds mRewardDic,
 * keyed by merged type and id.
 */
namespace Civilization.GameLogic.Service
{
    using Civilization.Core.Var;
    using Civilization.GameLogic.Define;
    using Civilization.GameLogic.Model;
    using Civilization.GameLogic.Net;
    using Civilization.GameLogic.Scene;
    using Civilization.GameLogic.ServerData;
    using Civilization.GameLogic.UI;
    using Civilization.GameLogic.Xml.Serializer;
    using Civilization.Launch.Event;
    using Civilization.Lanuch;
    using Civilization.Lanuch.Serializer;
    using Civilization.Launch.Helpers;
    using Civilization.Core.Helpers;
    using UnityEngine;
    using System.Collections.Generic;
    using Civilization.GameLogic.Scene.World;
    using Civilization.Core.Event;

    public class NewChallengePanelService : BaseService
    {
        /// <summary>
        /// 挑战界面
        /// </summary>
        private NewChallengePanel mPanel;

        /// <summary>
        /// 远古遗迹挑战里面
        /// </summary>
        private ChallengeDataService challengeDataService;

        /// <summary>
        /// 挑战类型
        /// </summary>
        private int mChallengeType;

        private HeroSerializer _heroSerializer;

        /// <summary>
        /// Both serializer properties fetch once on first access and cache the result; a null
        /// result is fetched again on the next read.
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

        private HeroLevelSerializer _heroLevelSerializer;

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

        /// <summary>
        /// 挑战剩余次数
        /// </summary>
        private int LeftCount;

        /// <summary>
        /// 角色携带的英雄总兵力
        /// </summary>
        private int nTroops;

        /// <summary>
        /// 挑战等级
        /// </summary>
        private int mLevel;

        private Dictionary<int, GernalRewardItemData> mRewardDic;

        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                //数据服务
                if (API.DataService.StateRunning<ChallengeDataService>())
                {
                    challengeDataService = API.DataService.Get<ChallengeDataService>();
                }
                // Without the data service, Start fails before the reply callback is registered
                // and before the panel opens.
                if (challengeDataService == null)
                {
                    LogHelper.LogError("ChallengeDataService Is Null");
                    return false;
                }
                API.Recived.RegistCustomCallback(VarCustomCallbackDefine.Msg_SC_MajorCityGrandeChallenge, OnReciveMsg);
                // Slot 0 of the same store holds the challenge type, and the whole store is also
                // passed on to the panel.
                mChallengeType = varStore.GetInt(0);
                OpenPanel(varStore);
                return true;
            }
            return false;
        }

        private void OpenPanel(VarStore varStore = null)
        {
            mPanel = Helper.GUI.ShowPanel<NewChallengePanel>(varStore);
            mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            mPanel.AddEventListener((int)NewChallengePanel.BUTTON_CALLBACK_EVENT.START_ATTACK, OnAttackHanlder);
            mPanel.AddEventListener((int)NewChallengePanel.BUTTON_CALLBACK_EVENT.CLICK_FORMATION, OnClickFormationHanlder);
            mPanel.AddEventListener((int)NewChallengePanel.BUTTON_CALLBACK_EVENT.MORE_HERO, OnClickHeroHandler);
            mPanel.AddEventListener((int)NewChallengePanel.BUTTON_CALLBACK_EVENT.OPEN_REWARD_PANEL, OnGetRewardHandler);
            mPanel.AddEventListener((int)NewChallengePanel.BUTTON_CALLBACK_EVENT.AFTER_SHOW, OnAfterShow);
        }

        /// <summary>
        /// 刷新显示
        /// </summary> 
        public void FreshPanel()
        {
            if (mPanel != null)
            {
            }
        }

        private void OnAfterShow(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
        }

        /// <summary>
        /// 领取奖励
        /// </summary> 
        private void OnGetRewardHandler(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            // The reward panel service is opened with no arguments.
            API.UIService.Open<HeroChallengeRewardPanelService>(null);
        }

        private void OnClickHeroHandler(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                UIEvent oEvent = bEvent as UIEvent;
                if (oEvent != null)
                {
                    // The hero card service receives the event data exactly as the panel sent it;
                    // events that are not UIEvents are ignored.
                    API.UIService.Open<NewHeroCardInfoPanelSvr>(oEvent.data);
                }
            }
        }

        /// <summary>
        /// Returns null when the level serializer cannot be obtained, so callers must handle a
        /// missing level.
        /// </summary>
        private HeroLevelInfo GetHeroLevel(int level)
        {
            if (heroLevelSerializer != null)
            {
                return heroLevelSerializer.GetHeroLevelInfo(level);
            }
            return null;
        }

        /// <summary>
        /// 挑战位置点击
        /// </summary> 
        private void OnClickFormationHanlder(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
        }

        /// <summary>
        /// 发起挑战
        /// </summary> 
        private void OnAttackHanlder(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            TryChallenge();
        }

        /// <summary>
        /// 返回信息
        /// </summary> 
        private void OnReciveMsg(VarStore varStore)
        {
            // Reply fields start at position 2 with the sub-message id. Each GetInt(idx++) moves
            // to the next field, so fields must be read in the order the server writes them.
            int idx = 2;
            int msgId = varStore.GetInt(idx++);
            switch (msgId)
            {
                case 1:
                    // 宝箱
                    HeroChallengeRewardPanelService.GetReWardState state = (HeroChallengeRewardPanelService.GetReWardState)varStore.GetInt(idx++);
                    int nvilevel = varStore.GetInt(idx++);
                    // 从服务器获取的新的等级
                    int nlevel = varStore.GetInt(idx++);
                    // 宝箱领取成功
                    if (state == HeroChallengeRewardPanelService.GetReWardState.Succeed)
                    {
                        List<string> showRewardItem = new List<string>();
                        // The award panel is given the new level from the reply, as a string, for
                        // display.
                        showRewardItem.Add(nlevel.ToString());
                        API.CommonUI.ShowAwardPanel(showRewardItem);
                    }
                    break;
                case 2:
                    // The dictionary is reused and emptied, so each sub-message 2 fully replaces
                    // the previous reward state rather than merging into it.
                    if (mRewardDic != null)
                    {
                        mRewardDic.Clear();
                    }
                    else
                    {
                        mRewardDic = new Dictionary<int, GernalRewardItemData>();
                    }
                    // nCount is followed by nCount triples of type, success flag and id.
                    int nCount = varStore.GetInt(idx++);
                    for (int index = 0; index < nCount; index++)
                    {
                        int type = varStore.GetInt(idx++);
                        int success = varStore.GetInt(idx++);
                        int GetID = varStore.GetInt(idx++);

                        int nMergerKey = API.Tools.Mergeint(type, GetID);
                        // If two triples merge to the same key, the first one is kept and later
                        // ones are skipped. Each kept entry records its loop position as its
                        // index.
                        if (!mRewardDic.ContainsKey(nMergerKey))
                        {
                            GernalRewardItemData mRewardItemdata = new GernalRewardItemData();
                            mRewardItemdata.UpdateData(index, GetID, type, success);
                            mRewardDic.Add(nMergerKey, mRewardItemdata);
                        }
                    }
                    // 刷新奖励
                    FreshPanel();
                    break;
            }

        }

        /// <summary>
        /// 排序 
        /// </summary> 
        private List<GernalRewardItemData> GetList()
        {
            // Copies the dictionary values into a new list, so sorting never changes mRewardDic;
            // with no rewards, an empty list is returned.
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
                //两个等级排序 大排序
                list.Sort(SortRewardByLevel);
            }
            return list;
        }

        /// <summary>
        /// 排序 
        /// </summary> 
        private int SortRewardByLevel(GernalRewardItemData data1, GernalRewardItemData data2)
        {
            // This sorts in ascending Level order. For data1.Level 3 and data2.Level 1, it returns
            // 1, which places data1 after data2.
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
        /// <summary>
        /// 向服务器发送请求单挑消息
        /// </summary>
        private void TryChallenge()
        {
            int type = -1;
            MainCitySceneService mainCitySvr = API.SceneService.Get<MainCitySceneService>();
            if (mainCitySvr != null)
            {
                // type is 0 when the main city scene service reports bMainCity, 1 when it does
                // not, and -1 when that service is missing.
                type = mainCitySvr.bMainCity ? 0 : 1;
            }
            if (challengeDataService != null)
            {
                //记录临时敌方部队
                challengeDataService.SaveTempNewChallengeEnemyArmy();

                //检测是否还有挑战次数
                Civilization.GameLogic.ServerData.NewFormationChallengeData data = challengeDataService.GetNewFormationChallengeData(mChallengeType);
                if (data != null)
                {
                    // Remaining attempts are the total minus the attempts used. For example, 5
                    // total and 5 used gives 0, which shows UIChallenge002 and stops. If no data
                    // is found for the type, the check is skipped.
                    var tempCount = data.TotalChallengeCount - data.ChallengeCount; ;
                    if (tempCount <= 0)
                    {
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChallenge002"), Civilization.Lanuch.SystemText.SystemType.Text);
                        return;
                    }
                }
            }
            MainCityDataService mMainCityDataService = API.DataService.Get<MainCityDataService>();
            // 切换场景太快时候有可能该场景MainCityDataService为空
            if (mMainCityDataService == null)
            {
                return;
            }
            VarStore store = VarStore.CreateVarStore();
            string uid = GetCityUID();
            if (!string.IsNullOrEmpty(uid))
            {
                City city = GetCity(uid);
                if (city != null)
                {
                    // The store is positional: 0, true, false, the city's X and Y, troops, level,
                    // an ArmyForbidden with two null arguments, and the challenge type. Reordering
                    // these writes changes what the logic object reads.
                    var logicStore = VarStore.CreateVarStore();
                    logicStore.AddInt(0);
                    logicStore.AddBool(true);
                    logicStore.AddBool(false);
                    logicStore.AddInt(city.nPosX);
                    logicStore.AddInt(city.nPosY);
                    logicStore.AddInt(nTroops);
                    logicStore.AddInt(mLevel);
                    logicStore.AddObject(new ArmyForbidden(null, null));
                    logicStore.AddInt(mChallengeType);

                    ChooseArmyLogicChallenge logic = new ChooseArmyLogicChallenge(logicStore);
                    store.AddObject(logic);
                    // The army selection panel opens first, then the main panel service is stopped
                    // and this service closes itself.
                    API.UIService.Open<ChooseArmyPanelService>(store);
                    API.UIService.Stop<MainPanelService>();
                    API.UIService.Close<NewChallengePanelService>();
                }
                else
                {
                    LogHelper.LogError("City Is Null : City UID", uid);
                }
            }
            else
            {
                LogHelper.LogError("City UID Is Null");
            }
        }

        /// <summary>
        /// 根据 CityUID获得myCity
        /// </summary>
        private City GetCity(string CityUID)
        {
            // Returns null for an empty UID or when CityInfoService is not running.
            if (!string.IsNullOrEmpty(CityUID) && API.DataService.StateRunning<CityInfoService>())
            {
                CityInfoService cityService = API.DataService.Get<CityInfoService>();
                if (cityService != null)
                {
                    return cityService.GetCityByUID(CityUID);
                }
            }
            return null;
        }

        /// <summary>
        /// 获取UID
        /// </summary>
        /// <returns></returns>
        private string GetCityUID()
        {
            // An empty result makes TryChallenge log an error and stop.
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                return API.DataService.Get<MainCityDataService>().strCityUID;
            }
            return string.Empty;
        }

        /// <summary>
        /// Stop resets the challenge type, removes all six panel listeners and hides the panel. The
        /// reply callback registered in Start stays in place.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                mChallengeType = 0;
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener((int)NewChallengePanel.BUTTON_CALLBACK_EVENT.START_ATTACK, OnAttackHanlder);
                mPanel.RemoveEventListener((int)NewChallengePanel.BUTTON_CALLBACK_EVENT.CLICK_FORMATION, OnClickFormationHanlder);
                mPanel.RemoveEventListener((int)NewChallengePanel.BUTTON_CALLBACK_EVENT.MORE_HERO, OnClickHeroHandler);
                mPanel.RemoveEventListener((int)NewChallengePanel.BUTTON_CALLBACK_EVENT.OPEN_REWARD_PANEL, OnGetRewardHandler);
                mPanel.RemoveEventListener((int)NewChallengePanel.BUTTON_CALLBACK_EVENT.AFTER_SHOW, OnAfterShow);

                Helper.GUI.HidePanel<NewChallengePanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The reward data is dropped only at Destroy, so it survives a Stop and a restart. The
        /// panel is destroyed here as well.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (mRewardDic != null)
                {
                    mRewardDic.Clear();
                    mRewardDic = null;
                }
                Helper.GUI.DestroyPanel<NewChallengePanel>();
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

        /// <summary>
        /// Closing goes through UIService for this service type rather than hiding the panel
        /// directly.
        /// </summary>
        private void OnCloseHandler(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            API.UIService.Close<NewChallengePanelService>();
        }
    }
}

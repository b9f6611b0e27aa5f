/*
 * Drives the rank challenge panel and turns its attack request into opening the army chooser.
 * Start needs a running ChallengeDataService, records the challenge type from the first VarStore
 * slot, and shows the panel with listeners for close and Attack. On Attack, the chosen entry,
 * troop count and level go into fields. TryChallenge then checks the remaining challenge count,
 * finds the player's city through MainCityDataService and CityInfoService, packs everything for
 * ChooseArmyPanelService, and stops MainPanelService. Stop removes both listeners and hides the
 * panel; Destroy removes it.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UIEvent = Civilization.Core.Event.UIEvent;

namespace Civilization.GameLogic.Service
{
    public class RankChallengePanelService : BaseService
    {
        #region private Value

        private RankChallengePanel mPanel = null;
        private ChallengeDataService challengeDataService;
        private int mChallengeType;
        private HeroSerializer _heroSerializer;
        /// <summary>
        /// Fetched from API.Serial on first use and cached, so later reads reuse the same
        /// serializer.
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

        //剩余的数量
        private int LeftCount;
        //选择士兵数量
        private int nTroops;
        //等级
        private int mLevel;

        #endregion

        #region public Function

        public RankChallengePanelService()
        {
        }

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
                // The field is only assigned while the data service is running. On a first start
                // without it, the field stays null and Start returns false even though base.Start
                // has already succeeded.
                if (API.DataService.StateRunning<ChallengeDataService>())
                {
                    challengeDataService = API.DataService.Get<ChallengeDataService>();
                }

                if (challengeDataService == null)
                {
                    LogHelper.LogError("ChallengeDataService Is Null");
                    return false;
                }

                //获取挑战类型
                mChallengeType = varStore.GetInt(0);

                //打开界面
                OpenPanel(varStore);
                return true;
            }
            return false;
        }

        private void OpenPanel(VarStore varStore = null)
        {
            mPanel = Helper.GUI.ShowPanel<RankChallengePanel>(varStore);
            mPanel.AddEventListener(EventDefine.UIEVENT_BASE_CLOSE, OnCloseHandler);
            // Both listeners are removed in Stop, Attack first and close second.
            mPanel.AddEventListener(RankChallengePanel.Attack, OnAttackHanlder);
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(RankChallengePanel.Attack, OnAttackHanlder);
                mPanel.RemoveEventListener(EventDefine.UIEVENT_BASE_CLOSE, OnCloseHandler);
                Helper.GUI.HidePanel<RankChallengePanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Slot 0 is read as an ArmyForbidden, giving null for another type because of as. Slot 1
        /// is the troop count and slot 2 the level. Events that are not UIEvent or carry no data
        /// are ignored.
        /// </summary>
        private void OnAttackHanlder(BubbleEventBase bEvent)
        {
            UIEvent evt = bEvent as UIEvent;
            if (evt != null && evt.data != null)
            {
                ArmyForbidden armyId = evt.data.GetObject(0) as ArmyForbidden;
                nTroops = evt.data.GetInt(1);

                mLevel = evt.data.GetInt(2);

                TryChallenge(armyId);
            }
        }

        /// <summary>
        /// The enemy army is saved before the remaining count is checked, so the save happens even
        /// when the challenge is refused. With no challenge data for the type, the check is
        /// skipped.
        /// </summary>
        private void TryChallenge(ArmyForbidden armyForbidden)
        {
            int type = -1;
            MainCitySceneService mainCitySceneService = API.SceneService.Get<MainCitySceneService>();
            if (mainCitySceneService != null)
                type = mainCitySceneService.bMainCity ? 0 : 1;
                //当前在主城或者圣盾之下
            if (challengeDataService != null)
            {
                //保存防守阵容
                challengeDataService.SaveTemRankChallengeEnemyArmy();
                RankChallengeData challengeData = challengeDataService.GetRankChallengeData(mChallengeType);
                // Example: TotalChallengeCount 5 and ChallengeCount 5 gives 0, so the
                // UIChallenge002 text shows and nothing opens. With ChallengeCount 3 the
                // difference is 2 and the flow continues.
                if (challengeData != null &&
                    challengeData.TotalChallengeCount - challengeData.ChallengeCount <= 0)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChallenge002"),
                        Civilization.Lanuch.SystemText.SystemType.Text, false);
                    return;
                }
            }

            //打这个位置
            var dataService = API.DataService.Get<MainCityDataService>();
            // Without MainCityDataService the method returns silently, with no log.
            if (dataService == null)
                return;
            // The outer store carries only the logic object; the arguments go into the inner store
            // handed to ChooseArmyLogicChallenge.
            VarStore varStore = VarStore.CreateVarStore();
            string CityUID = GetCityUID();
            if (!string.IsNullOrEmpty(CityUID))
            {
                var city = GetCity(CityUID);
                if (city != null)
                {
                    // VarStore values are read back by index, as the reads in this file are, so
                    // this order of nine values (0, true, false, X, Y, troops, level, entry,
                    // challenge type) is what the receiving side must match.
                    VarStore store = VarStore.CreateVarStore();
                    store.AddInt(0);
                    store.AddBool(true);
                    store.AddBool(false);
                    store.AddInt(city.nPosX);
                    store.AddInt(city.nPosY);
                    store.AddInt(nTroops);
                    store.AddInt(mLevel);
                    store.AddObject(armyForbidden);
                    store.AddInt(mChallengeType);

                    ChooseArmyLogicChallenge logic = new ChooseArmyLogicChallenge(store);
                    varStore.AddObject(logic);
                    API.UIService.Open<ChooseArmyPanelService>(varStore);
                    // MainPanelService is stopped, not closed, after the chooser opens.
                    API.UIService.Stop<MainPanelService>();
                }
                else
                {
                    LogHelper.LogError("City Is Null : City UID", CityUID);
                }
            }
            else
            {
                LogHelper.LogError("City UID Is Null");
            }
        }
        

        /// <summary>
        /// 获取准备挑战的城市
        /// </summary>
        /// <returns></returns>
        private City GetCity(string CityUID)
        {
            // Null is returned for an empty UID, a CityInfoService that is not running or missing,
            // or a UID with no city.
            if (!string.IsNullOrEmpty(CityUID))
                if (API.DataService.StateRunning<CityInfoService>())
                {
                    var mCityInfoService = API.DataService.Get<CityInfoService>();
                    if (mCityInfoService != null)
                    {
                        City city = mCityInfoService.GetCityByUID(CityUID);
                        if (city != null)
                        {
                            return city;
                        }
                    }
                }
            return null;
        }
        private string GetCityUID()
        {
            // When MainCityDataService is not running, the empty string goes back, and
            // TryChallenge logs it as a null UID.
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                var mMainCityDataService = API.DataService.Get<MainCityDataService>();
                return mMainCityDataService.strCityUID;
            }
            return string.Empty;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Destroy removes the panel entirely, while Stop only hides it.
                Helper.GUI.DestroyPanel<RankChallengePanel>();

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

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // The close is routed through the UI service by this service's type.
            API.UIService.Close<RankChallengePanelService>();
        }

        #endregion
    }
}

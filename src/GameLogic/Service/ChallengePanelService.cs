/*
 * Drives the challenge screen for three challenge kinds (formation, general, elite), chosen by the
 * first int of the VarStore given to Start. Start gets the ChallengeDataService and loads the
 * record and config for that kind through InitData. OpenPanel then packs stage, enemy army and
 * reward data into a positional VarStore and shows the panel. Panel clicks and server replies
 * update the shared fields (LeftCount, nTroops, mLevel, mRewardDic), and FreshPanel rebuilds the
 * whole VarStore from them. Attacking hands troops, level and city position to
 * ChooseArmyPanelService and closes this service; Stop and Destroy undo the registrations made in
 * Start and OpenPanel.
 */
#region namespace Usings
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Net;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using System;
using System.Collections.Generic;
using UnityEngine;
#endregion

namespace Civilization.GameLogic.Service
{
    
    /// <summary>
    /// 挑战引导界面
    /// 挑战类型
    /// 1： FormationChallenge:阵型挑战
    /// 2:  GeneralChallenge：名将挑战
    /// 3:  EliteChallenge:精英挑战
    /// </summary>
    public class ChallengePanelService : BaseService
    {
        /// <summary>
        /// 挑战引导界面
        /// </summary>
        private ChallengePanel mPanel;
        /// <summary>
        /// 挑战数据
        /// </summary>
        private ChallengeDataService challengeDataService;
        /// <summary>
        /// 挑战类型
        /// </summary>
        private int mChallengeType;
        /// <summary>
        /// 挑战记录
        /// </summary>
        private ChallengeData challengeRecordData;

        /// <summary>
        /// 挑战配置
        /// </summary>
        private DChallengeConfInfo challengeConfInfo;

        /// <summary>
        /// 挑战阵形
        /// </summary>
        private DFormationSer _mFormationSer;

        /// <summary>
        /// 武将信息
        /// </summary>
        private HeroSerializer _heroSerializer;

        /// <summary>
        /// 武将等级
        /// </summary>
        private HeroLevelSerializer _heroLevelSerializer;


        /// <summary>
        /// 剩余次数
        /// </summary>
        private int LeftCount = 0;

        /// <summary>
        /// Enemy soldier count taken from the last army built by InitArmy; TryChallenge sends it to
        /// the army chooser for every kind except elite, which sends -2 instead.
        /// </summary>
        private int nTroops = 0;

        /// <summary>
        /// 武将最大等级
        /// </summary>
        private int mLevel;

        /// <summary>
        /// 大奖数据
        /// </summary>
        private Dictionary<int, GernalRewardItemData> mRewardDic;


        /// <summary>
        /// 挑战序列
        /// </summary>
        private DFormationSer mFormationSer
        {
            get
            {
                // Each of these lazy getters fetches its serializer on first read and keeps it in
                // the backing field, so later reads reuse the same instance.
                if (_mFormationSer == null)
                {
                    _mFormationSer = API.Serial.GetXmlSerializer<DFormationSer>(string.Empty);
                }

                return _mFormationSer;
            }

        }


        /// <summary>
        /// 武将数据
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
        /// 武将等级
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

        /// <summary>
        /// create
        /// </summary>
        /// <returns></returns>
        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// start
        /// </summary>
        /// <param name="varStore"></param>
        /// <returns></returns>
        public override bool Start(VarStore varStore = null)
        {

            // Order matters here: the data service must be found before InitData, and InitData
            // must succeed before OpenPanel, because building the panel VarStore reads
            // challengeRecordData and challengeConfInfo.
            if (!base.Start(varStore))
            {
                return false;
            }

            // The record callback is registered only when the data service is running and has a
            // record; Destroy re-fetches the service to remove the same callback.
            if (API.DataService.StateRunning<ChallengeDataService>())
            {
                challengeDataService = API.DataService.Get<ChallengeDataService>();

                if (challengeDataService.challengeRecord != null)
                {
                    challengeDataService.challengeRecord.RegistCallback(OnGeneralChallengeRecordChange);
                }
            }
            if (challengeDataService == null)
            {
                
                LogHelper.LogError( "ChallengeDataService Is Null");
                return false;
            }
            API.Recived.RegistCustomCallback(PacketType.CUSTOM2_SC_CHALLENGE_RESULT, OnReciveMsg);
            // The caller must pass a VarStore whose int at position 0 is a ChallengeType value; it
            // decides which InitXxxVarstore branch builds the panel data.
            mChallengeType = varStore.GetInt(0);
            if (!InitData())
            {
                return false;
            }
            OpenPanel();
            return true;
        }


        /// <summary>
        /// open ui panel
        /// </summary>
        private void OpenPanel()
        {
            // The VarStore is built before ShowPanel so the panel is created with its stage data
            // already filled.
            var tVarStore = GetPanelVarStore();
            mPanel = Helper.GUI.ShowPanel<ChallengePanel>(tVarStore);
            // Each listener added here has a matching RemoveEventListener in Stop; a listener
            // added here without one there would stay on the panel after Stop.
            mPanel.AddEventListener(EventDefine.ClosePanel, OnCloseHandler);
            mPanel.AddEventListener(EventDefine.AttackClick, OnAttackHanlder);
            mPanel.AddEventListener(EventDefine.FormationClick, OnClickFormationHanlder);
            mPanel.AddEventListener(EventDefine.HeroClick, OnClickHeroHandler);
            mPanel.AddEventListener(EventDefine.SkipClick, OnSkipHandler);
            mPanel.AddEventListener(EventDefine.RewardClick, OnGetRewardHandler);
            mPanel.AddEventListener(EventDefine.ClickRank, OnClickRankHandler);
            // AfterShow is the point where the general challenge asks the server for big-reward
            // data, since the answer refreshes a panel that must already exist.
            mPanel.AddEventListener(EventDefine.AfterShow, OnAfterShow);
            mPanel.AddEventListener(EventDefine.BigItem, OnGetRewardHanlder);
            
            API.Role.BindProp("GeneralRewardStatus", OnGeneralAwardChange, false);
        }

		/// <summary>
		/// fresh panel
		/// </summary>
		public void FreshPanel()
		{
            // Rebuilds the full VarStore rather than patching fields, so any change to LeftCount,
            // mRewardDic or the record shows up after one call; it does nothing before OpenPanel
            // or after Stop.
            if (mPanel != null)
            {
                var tVarStore = GetPanelVarStore();
                mPanel.FreshPanel(tVarStore);
            }

		}
        /// <summary>
        /// 挑战记录信息
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnAfterShow(BubbleEventBase bEvent)
        {
            // Only the general challenge has big rewards, so the other kinds skip the query.
            if (mChallengeType == (int)ChallengeType.CHALLENGE_GENERAL)
            {
                QueryAwardItem();
            }
        }
        /// <summary>
        /// 查询大奖
        /// </summary>
        private void QueryAwardItem()
        {
            // Sends the reward kind as a single int; the reply arrives in OnReciveMsg as
            // SC_CHALLENGE_MSG_QUERY_REWARD and fills mRewardDic.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)AwardType.GeneralChallenge);
            Helper.Net.SendCustom(PacketType.CUSTOM2_SC_CHALLENGE_QUERY_BIG_REWARD, varStore);
        }

        private void OnClickRankHandler(BubbleEventBase bEvent)
        {
            API.UIService.Open<ChallengeRankPanelService>();
        }

        /// <summary>
        /// 奖励通关时通知挑战界面显示奖励按钮响应
        /// </summary>
        private void OnGeneralAwardChange()
        {
            // Reacts to the role's GeneralRewardStatus property; ignored for other kinds or when
            // no panel is open.
            if (mChallengeType == (int)ChallengeType.CHALLENGE_GENERAL && mPanel != null)
            {
                mPanel.SetAwardEffect(API.Role.GeneralRewardStatus);
            }
        }
        /// <summary>
        /// 点击获得奖励
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnGetRewardHandler(BubbleEventBase bEvent)
        {
            API.UIService.Open<HeroChallengeRewardPanelService>();
        }

        /// <summary>
        /// 点击扫荡
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnSkipHandler(BubbleEventBase bEvent)
        {
            // LeftCount is whatever the last formation or elite panel build computed, so the skip
            // check uses the count shown on screen.
            if (LeftCount <= 0)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChallenge002"), Lanuch.SystemText.SystemType.Text);
                return;
            }
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UISkipNotice"), MessageBoxType.OK_CANCEL, OnOkSkip);
        }
        /// <summary>
        /// 点击确定扫荡
        /// </summary>
        /// <param name="var"></param>
        private void OnOkSkip(VarStore var)
        {
            // Runs only after the player confirms the OK/CANCEL box; the actual skip request is
            // handled by the data service.
            if (challengeDataService != null)
            {
                challengeDataService.TrySkipChallenge(mChallengeType);
            }
        }
        /// <summary>
        /// 点击武将查看详细
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnClickHeroHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                // Only UIEvent carries the hero data, so other event types are ignored.
                UIEvent uiEvent = bEvent as UIEvent;
                if (uiEvent != null)
                {
                    API.UIService.Open<NewHeroCardInfoPanelSvr>(uiEvent.data);
                }
            }


        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <returns></returns>
        private bool InitData()
        {
            // Returns false if the service, the record for mChallengeType or its config is
            // missing; Start then stops before the panel is shown.
            if (challengeDataService != null)
            {
                challengeRecordData = challengeDataService.GetChallengeData(mChallengeType);
                if (challengeRecordData == null)
                {
                    LogHelper.LogError( "init challengeRecordData Faild");
                    return false;
                }

                challengeConfInfo = challengeDataService.GetChallengeConfInfo(mChallengeType);

                if (challengeConfInfo == null)
                {
                    LogHelper.LogError( "init challengeConfInfo Faild");
                    return false;
                }

                return true;
            }
            return false;

        }

        /// <summary>
        /// get panel varstore
        /// </summary>
        /// <returns></returns>
        private VarStore GetPanelVarStore()
        {

            // The panel reads this VarStore by position, so each InitXxxVarstore must append
            // values in the same order: name, message, terrain, skip flag, progress text, reward,
            // count, army block, two flags, reward map. An unknown type returns an empty store.
            VarStore var = VarStore.CreateVarStore();


            if (mChallengeType == (int)ChallengeType.CHALLENGE_FORMATION)
            {
                InitFormationVarstore(var);
            }
            else if (mChallengeType == (int)ChallengeType.CHALLENGE_GENERAL)
            {
                InitGeneralVarstore(var);

            }
            else if (mChallengeType == (int)ChallengeType.CHALLENGE_ELITE)
            {
                InitElitearstore(var);
            }

            return var;
        }
        /// <summary>
        /// 阵型挑战
        /// </summary>
        /// <param name="varStore"></param>
        private void InitFormationVarstore(VarStore varStore)
        {
            // If any lookup below fails, nothing is appended and the panel receives an empty
            // VarStore.
            if (challengeDataService != null && challengeRecordData != null)
            {

                FormationChallengeInfo formationChallengeInfo = challengeDataService.GetFormationChallengeInfo(challengeRecordData.mCurIndex);

                if (formationChallengeInfo != null && API.DataService.StateRunning<MainCityDataService>())
                {
                    MainCityDataService mainCityDataService = API.DataService.Get<MainCityDataService>();

                    if (mainCityDataService != null)
                    {

                        // Remaining attempts, e.g. DailyCount 5 and ChallengeCount 2 give
                        // LeftCount 3 and a "3 of 5" style text.
                        LeftCount = challengeConfInfo.DailyCount - challengeRecordData.ChallengeCount;
                        npc_army_confInfo npcArmyconfInfo = mainCityDataService.GetNpcArmy(formationChallengeInfo.NpcID);

                        varStore.AddString(challengeConfInfo.UIChallengeName);
                        varStore.AddString(formationChallengeInfo.ShowMessage);
                        varStore.AddInt(formationChallengeInfo.Terrian);
                        // Formation and elite pass false in this skip slot; only the general
                        // challenge can set it true.
                        varStore.AddBool(false);
                        varStore.AddString(API.Text.GetUIString("UIChallenge004", LeftCount, challengeConfInfo.DailyCount));
                        varStore.AddString(formationChallengeInfo.Reward);
                        varStore.AddInt(LeftCount);
                        InitArmy(npcArmyconfInfo, varStore);
                        // These two trailing flags differ by kind: formation and elite send true
                        // then false, the general challenge sends false then the reward status.
                        varStore.AddBool(true);
                        varStore.AddBool(false);
                        varStore.AddObject(mRewardDic);

                    }
                }
            }

        }

        /// <summary>
        /// 获取武将更新等级信息
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        private HeroLevelInfo GetHeroLevel(int level)
        {
            if (heroLevelSerializer != null)
            {
                // Returns null when the serializer is missing or has no entry for the level;
                // InitArmy then leaves the hero's experience unset.
                return heroLevelSerializer.GetHeroLevelInfo(level);
            }
            return null;
        }

        /// <summary>
        /// 名将挑战
        /// </summary>
        /// <param name="varStore"></param>
        private void InitGeneralVarstore(VarStore varStore)
        {
            if (challengeDataService != null && challengeRecordData != null)
            {
                // index is the stage shown to the player; it starts as the current stage and drops
                // by one when the current one has no info, e.g. mCurIndex 50 with no entry shows
                // stage 49.
                int index = challengeRecordData.mCurIndex;
                GeneralChallengeInfo generalChallengeInfo = challengeDataService.GetGeneralChallengeInfo(challengeRecordData.mCurIndex);
                if (generalChallengeInfo == null)
                {
                    index = challengeRecordData.mCurIndex - 1;
                   generalChallengeInfo= challengeDataService.GetGeneralChallengeInfo(challengeRecordData.mCurIndex - 1);
                }
                if (generalChallengeInfo != null && API.DataService.StateRunning<MainCityDataService>())
                {
                    MainCityDataService mainCityDataService = API.DataService.Get<MainCityDataService>();

                    if (mainCityDataService != null)
                    {
                       
                        npc_army_confInfo npcArmyconfInfo = mainCityDataService.GetNpcArmy(generalChallengeInfo.NpcID);

                        varStore.AddString(challengeConfInfo.UIChallengeName);
                        varStore.AddString(generalChallengeInfo.ShowMessage);
                        varStore.AddInt(generalChallengeInfo.Terrian);

                        // Skip is offered once the current stage reaches the configured threshold,
                        // e.g. with a threshold of 31, mCurIndex 31 gives true and 30 gives false.
                        // The check uses mCurIndex, not the fallback index.
                        int SkipLevel = API.StringHelper.IntParse(API.Text.GetGameConfigString(Define.GameConfigDefine.GeneralChallengeSkipLevel), 31);
                        if (challengeRecordData.mCurIndex >= SkipLevel)
                        {
                            varStore.AddBool(true);
                        }
                        else
                        {
                            varStore.AddBool(false);
                        }
                        // The general challenge shows progress (the stage index) instead of
                        // remaining attempts, and LeftCount is left unchanged here.
                        varStore.AddString(API.Text.GetUIString("UIchallenge005", index));
                        varStore.AddString(generalChallengeInfo.Reward);
                        varStore.AddInt(index);
                        InitArmy(npcArmyconfInfo, varStore);
                        varStore.AddBool(false);
                        // Read at build time; later changes arrive through OnGeneralAwardChange
                        // without a rebuild.
                        bool rewardStatus = API.Role.GeneralRewardStatus;
                        varStore.AddBool(rewardStatus);
                        varStore.AddObject(mRewardDic);

                    }
                }
            }
        }

        /// <summary>
        /// 精英挑战
        /// </summary>
        /// <param name="varStore"></param>
        private void InitElitearstore(VarStore varStore)
        {

            if (challengeDataService != null && challengeRecordData != null)
            {

                EliteChallengeInfo EliteChallengeInfo = challengeDataService.GetEliteChallengeInfo(challengeRecordData.mCurIndex);

                if (EliteChallengeInfo != null && API.DataService.StateRunning<MainCityDataService>())
                {
                    MainCityDataService mainCityDataService = API.DataService.Get<MainCityDataService>();

                    if (mainCityDataService != null)
                    {


                        // Same remaining-count rule as the formation challenge.
                        LeftCount = challengeConfInfo.DailyCount - challengeRecordData.ChallengeCount;

                        npc_army_confInfo npcArmyconfInfo = mainCityDataService.GetNpcArmy(EliteChallengeInfo.NpcID);

                        varStore.AddString(challengeConfInfo.UIChallengeName);
                        varStore.AddString(EliteChallengeInfo.ShowMessage);
                        varStore.AddInt(EliteChallengeInfo.Terrian);
                        varStore.AddBool(false);
                        varStore.AddString(API.Text.GetUIString("UIChallenge004", LeftCount, challengeConfInfo.DailyCount));
                        varStore.AddString(EliteChallengeInfo.Reward);
                        varStore.AddInt(LeftCount);
                        InitArmy(npcArmyconfInfo, varStore);
                        varStore.AddBool(true);
                        varStore.AddBool(false);
                        varStore.AddObject(mRewardDic);

                    }
                }
            }
        }
        /// <summary>
        /// 初始化军队
        /// </summary>
        /// <param name="npc_Army_Conf"></param>
        /// <param name="varStore"></param>
        private void InitArmy(npc_army_confInfo npc_Army_Conf, VarStore varStore)
        {
            // Appends four values (formation, soldier count, tips, hero list) only when both the
            // army config and its formation are found; otherwise it logs and appends nothing,
            // which shifts every later position the panel reads.
            if (npc_Army_Conf != null)
            {
                DFormationInfo formationInfo = mFormationSer.GetFormationById(npc_Army_Conf.FormationID);

                if (formationInfo != null)
                {
                    varStore.AddObject(formationInfo);
					// 士兵数
					nTroops = npc_Army_Conf.Soliders;
					// Soldiers are stored as Int64 here while TryChallenge later sends nTroops as
					// an int.
					varStore.AddInt64(npc_Army_Conf.Soliders);
                    varStore.AddString(challengeConfInfo.Tips);
                    List<General> generalDataList = new List<General>();
                    // mLevel stays 0 when the army has no hero array, and TryChallenge sends that
                    // 0 as the army level.
                    mLevel = 0;
                    if (npc_Army_Conf.Arrays != null && npc_Army_Conf.Arrays.Length > 0)
                    {


                        PropertyInfo propertyInfo = null;

                        for (int index = 0; index < npc_Army_Conf.Arrays.Length; index++)
                        {
                            propertyInfo = npc_Army_Conf.Arrays[index];
                            if (propertyInfo != null)
                            {
                                HeroInfo heroInfo = heroSerializer.GetHeroInfoByHeroId(propertyInfo.Config);

                                if (heroInfo != null)
                                {
                                    // Each enemy hero gets the army's soldier count as both
                                    // current and max, the army's level, and full stamina 100 of
                                    // 100.
                                    General generalHero = new General(heroInfo, false);

                                    generalHero.nCurSoldiers = npc_Army_Conf.Soliders;
                                    generalHero.nMaxSoldiers = npc_Army_Conf.Soliders;
                                    generalHero.nLevel = npc_Army_Conf.Level;
                                    // nArmyIndex is 1-based and follows the array position, so a
                                    // skipped entry (null or unknown hero) leaves a gap in the
                                    // numbering.
                                    generalHero.nArmyIndex = index + 1;
                                    generalHero.nStamina = 100;
                                    generalHero.nMaxStamina = 100;



                                    CustomPropHeroInfo customPropHeroInfo = GetCustomPropHero(propertyInfo.ReloadProp);
                                    if (customPropHeroInfo != null)
                                    {
                                        generalHero.nSoldierLvType = customPropHeroInfo.SoldierLvType;
                                        // If the custom soldier type is not already among the
                                        // hero's change types, it replaces the last slot, e.g.
                                        // {1,2,3} with type 5 becomes {1,2,5}; an empty or null
                                        // array is left as is.
                                        if (generalHero.nChangeType != null && generalHero.nChangeType.Length > 0)
                                        {
                                            bool flag = false;
                                            for (int j = 0; j < generalHero.nChangeType.Length; j++)
                                            {
                                                if (generalHero.nChangeType[j] == customPropHeroInfo.SoldierLvType)
                                                {
                                                    flag = true;
                                                    break;
                                                }
                                            }
                                            if (!flag)
                                            {
                                                generalHero.nChangeType[generalHero.nChangeType.Length - 1] = customPropHeroInfo.SoldierLvType;
                                            }
                                        }
                                        generalHero.nStage = customPropHeroInfo.Stage;

                                    }

                                    CustomRecHeroInfo customRecHeroInfo = GetCustomRecHeroInfo(propertyInfo.ReloadRec);
                                    if (customRecHeroInfo != null)
                                    {
                                        // The skill is derived from the hero's default skill
                                        // through the custom record, and the skill level comes
                                        // from the same record.
                                        generalHero.strSkill = customRecHeroInfo.Skill_rec.GetSkill(generalHero.strSkill);
                                        generalHero.skillLevel = customRecHeroInfo.Skill_rec.SkillLevel;
                                    }

                                    HeroLevelInfo heroLevelInfo = GetHeroLevel(generalHero.nLevel);

                                    if (heroLevelInfo != null)
                                    {
                                        // Experience is set one below the level's threshold, e.g.
                                        // Exp 1000 gives lExp 999 of 1000.
                                        generalHero.lExp = heroLevelInfo.Exp - 1;
                                        generalHero.lMaxExp = heroLevelInfo.Exp;
                                    }

                                    generalDataList.Add(generalHero);
                                }
                            }
                        }
                        mLevel = npc_Army_Conf.Level;
                    }

                    varStore.AddObject(generalDataList);
                }
                else
                {

                    LogHelper.LogError( "Get FormationInfo Fail ,FormationID= " + npc_Army_Conf.FormationID);
                }
            }
            else
            {
                LogHelper.LogError( "npc_army_confInfo is Null= ");
            }
        }

        /// <summary>
        /// 获取英雄铁匠铺信息
        /// </summary>
        /// <param name="PropIndex"></param>
        /// <returns></returns>
        private CustomPropHeroInfo GetCustomPropHero(int PropIndex)
        {
            // The combine serializer is chosen by the same index that is then looked up in it;
            // null at either step means no custom props are applied.
            CustomPropHeroSerializer CustomPropHeroSerializerFactory= API.Serial.GetCombineSerializer<CustomPropHeroSerializer>(PropIndex);

            if (CustomPropHeroSerializerFactory != null)
            {
                return CustomPropHeroSerializerFactory.GetCustomPropHero(PropIndex);
            }
            return null;
        }

        /// <summary>
        /// 获取武将园区信息
        /// </summary>
        /// <param name="recIndex"></param>
        /// <returns></returns>
        private CustomRecHeroInfo GetCustomRecHeroInfo(int recIndex)
        {
            // Works like GetCustomPropHero, but for skill overrides.
            CustomRecHeroSerializer CustomRecHeroSerializerFactory =API.Serial.GetCombineSerializer<CustomRecHeroSerializer>(recIndex);
            if (CustomRecHeroSerializerFactory != null)
            {
                return CustomRecHeroSerializerFactory.GetCustomRecHeroInfo(recIndex);
            }

            return null;
        }

        /// <summary>
        /// 点击布阵按钮
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnClickFormationHanlder(BubbleEventBase bEvent)
        {

        }

        /// <summary>
        /// 点击出兵
        /// </summary>
        /// <param name="bEvent"></param>
        void OnAttackHanlder(BubbleEventBase bEvent)
        {
            // All limit checks and the hand-off to the army chooser happen in TryChallenge.
            TryChallenge();
        }
        /// <summary>
        /// 消息分发中心
        /// </summary>
        /// <param name="varStore"></param>
        private void OnReciveMsg(VarStore varStore)
        {
            // Reading starts at position 2 and advances with each GetInt, so the fields below must
            // be read in exactly the order the server writes them.
            int index = 2;
            HeroChallengeRewardPanelService.S2C_GERNAL_CHANLLENG action = (HeroChallengeRewardPanelService.S2C_GERNAL_CHANLLENG)varStore.GetInt(index++);
            switch (action)
            {
                case HeroChallengeRewardPanelService.S2C_GERNAL_CHANLLENG.SC_CHALLENGE_MSG_GET_REWARD:
                    // Reward replies carry state, type and reward id in that order; type is read
                    // only to move the position forward.
                    HeroChallengeRewardPanelService.GetReWardState state = (HeroChallengeRewardPanelService.GetReWardState)varStore.GetInt(index++);
                    int type = varStore.GetInt(index++);
                    int rewardID = varStore.GetInt(index++);
                    if (state == HeroChallengeRewardPanelService.GetReWardState.Succeed)
                    {
                        List<string> awardItems = new List<string>();
                        awardItems.Add(rewardID.ToString());
                        // On success the single reward id is shown as a one-item award list.
                        API.CommonUI.ShowAwardPanel(awardItems);
                    }
                    break;
                case HeroChallengeRewardPanelService.S2C_GERNAL_CHANLLENG.SC_CHALLENGE_MSG_QUERY_REWARD:
                    // Each query reply replaces the whole map: clear, or create on first reply.
                    if (mRewardDic != null)
                    {
                        mRewardDic.Clear();
                    }
                    else
                    {
                        mRewardDic = new Dictionary<int, GernalRewardItemData>();
                    }
                    // count is followed by count triples of big-reward id, status and level.
                    int count = varStore.GetInt(index++);
                    for (int i = 0; i < count; i++)
                    {
                        int bigID = varStore.GetInt(index++);
                        int rewardStaus = varStore.GetInt(index++);
                        int level = varStore.GetInt(index++);
                        // The key combines reward id and level, so the same reward at two levels
                        // gets two entries; a repeated pair keeps the first entry and its list
                        // position i.
                        int dicKey = API.Tools.Mergeint(bigID, level);
                        if (!mRewardDic.ContainsKey(dicKey))
                        {
                            GernalRewardItemData itemData = new GernalRewardItemData();
                            itemData.UpdateData(i, level, bigID, rewardStaus);
                            mRewardDic.Add(dicKey, itemData);
                        }
                    }
                    // Rebuilds the panel so the new map reaches it through the VarStore's last
                    // slot.
                    FreshPanel();
                    break;
            }
        }
        /// <summary>
        /// 点击领取大奖
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnGetRewardHanlder(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent customEvent = bEvent as BubbleEvent;
                if (customEvent != null && customEvent.data != null && customEvent.data.GetCount() > 0)
                {
                    // The event data holds the reward's index at position 0 and its level at
                    // position 1.
                    int index = customEvent.data.GetInt(0);
                    int level = customEvent.data.GetInt(1);
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddInt((int)HeroChallengeRewardPanelService.C2S_GERNAL_CHANLLENG.CS_CHALLENGE_MSG_GET_REWARD);
                    varStore.AddInt(index);
                    varStore.AddInt(level);
                    Helper.Net.SendCustom(PacketType.CUSTOM2_SC_CHALLENGE_QUERY_BIG_REWARD, varStore);
                    // After the claim request, a 0.1 second timer re-queries big rewards so
                    // mRewardDic and the panel show the new status.
                    Helper.Timer.CreateNormalTimer("DelayQueryReward", 0.1f, DelayQueryReward, null);
                }
            }

        }

        /// <summary>
        /// 记录改变
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="record"></param>
        /// <param name="item"></param>
        /// <param name="row"></param>
        private void OnGeneralChallengeRecordChange(RecordMode mode, Record<ChallengeData> record, ChallengeData item, int row)
        {

            // Only UPDATE and ADD move the progress text; other record modes are ignored.
            switch (mode)
            {
                case RecordMode.UPDATE:
                case RecordMode.ADD:
                    if (item != null)
                    {
                        // Progress is shown only for the general challenge and only while the
                        // panel is open.
                        if (mPanel != null && mChallengeType == (int)ChallengeType.CHALLENGE_GENERAL)
                        {
                            mPanel.UpdateProcessText(item.mCurIndex);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// delay time
        /// </summary>
        /// <param name="var"></param>
        private void DelayQueryReward(VarStore var)
        {
            QueryAwardItem();
        }

        private List<GernalRewardItemData> GetList()
        {
            // Returns a new list of the map's values ordered by level; an empty or null map gives
            // an empty list.
            List<GernalRewardItemData> list = new List<GernalRewardItemData>();
            if (mRewardDic != null && mRewardDic.Count > 0)
            {
                foreach (KeyValuePair<int, GernalRewardItemData> kvp in mRewardDic)
                {
                    list.Add(kvp.Value);
                }
            }

            if (list.Count > 0)
            {
                list.Sort(SortRewardByLevel);
            }

            return list;
        }
        private int SortRewardByLevel(GernalRewardItemData data1, GernalRewardItemData data2)
        {
            // Ascending by Level: the lower level comes first, e.g. levels 3 and 1 compare as 1 so
            // 1 sorts before 3.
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
        private void TryChallenge()
        {
            // Scene flag passed to the config lookup: -1 when no main-city scene service exists, 0
            // when bMainCity is true, 1 otherwise.
            int isMainCity = -1;
            MainCitySceneService sceneService = API.SceneService.Get<MainCitySceneService>();
            if (sceneService != null)
            {
                isMainCity = sceneService.bMainCity ? 0 : 1;
            }
            if (challengeDataService != null)
            {
                ChallengeData ConfRecordData = challengeDataService.GetChallengeData(mChallengeType);

                if (ConfRecordData != null)
                {
                    DChallengeConfInfo ConfChallengeConfInfo = challengeDataService.GetChallengeConfInfo(mChallengeType, isMainCity);
                    if (ConfChallengeConfInfo != null)
                    {
                        bool flag = true;

                        // General stops once the current stage passes the role's final round;
                        // formation and elite stop when today's count reaches the daily limit,
                        // e.g. 5 of 5 blocks.
                        switch (mChallengeType)
                        {
                            case (int)ChallengeType.CHALLENGE_GENERAL:
                                if (ConfRecordData.mCurIndex > API.Role.GeneralFinalRound)
                                {
                                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChallenge001"), Lanuch.SystemText.SystemType.Text);
                                    flag = false;
                                }
                                break;
                            case (int)ChallengeType.CHALLENGE_FORMATION:
                                if (ConfRecordData.ChallengeCount >= ConfChallengeConfInfo.DailyCount)
                                {
                                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChallenge002"), Lanuch.SystemText.SystemType.Text);
                                    flag = false;
                                }

                                break;

                            case (int)ChallengeType.CHALLENGE_ELITE:
                                if (ConfRecordData.ChallengeCount >= ConfChallengeConfInfo.DailyCount)
                                {
                                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChallenge002"), Lanuch.SystemText.SystemType.Text);
                                    flag = false;
                                }
                                break;
                        }

                        // A blocked challenge returns after showing its message. When the record
                        // or config lookup fails, no limit check runs and the flow continues to
                        // the army chooser.
                        if (!flag)
                        {

                            return;

                        }
                    }
                    else
                    {

                        LogHelper.LogError( " Get ChallengeConf Faild !");

                    }
                }
            }
            MainCityDataService mainCityDataService = API.DataService.Get<MainCityDataService>();

            if (mainCityDataService == null)
            {
                return;
            }

            VarStore unPackVarStore = VarStore.CreateVarStore();
            string CityUID = GetCityUID();

            if (!string.IsNullOrEmpty(CityUID))
            {
                GameLogic.ServerData.City city = GetCity(CityUID);

                if (city != null)
                {
                    // The army chooser reads these values by position: 0, true, false, city x and
                    // y, troops (-2 for elite), army level, forbidden-army rule, challenge type.
                    VarStore jvar = VarStore.CreateVarStore();
                    jvar.AddInt(0);
                    jvar.AddBool(true);
                    jvar.AddBool(false);
                    jvar.AddInt(city.nPosX);
                    jvar.AddInt(city.nPosY);
                    if (mChallengeType == (int)ChallengeType.CHALLENGE_ELITE)
                    { 
                        jvar.AddInt(-2);
                    }
                    else
                    { 
                        jvar.AddInt(nTroops);
                    }
                    jvar.AddInt(mLevel);
                    //可编组武将条件
                    jvar.AddObject(new ArmyForbidden(null, null));
                    //挑战类型
                    jvar.AddInt(mChallengeType);
                    //借助小接口传入选将的逻辑层
                    ChooseArmyLogicChallenge logic = new ChooseArmyLogicChallenge(jvar);
                    unPackVarStore.AddObject(logic);
                    // Order matters: the chooser is opened before the main panel is stopped and
                    // this service is closed.
                    API.UIService.Open<ChooseArmyPanelService>(unPackVarStore);
                    API.UIService.Stop<MainPanelService>();
                    API.UIService.Close<ChallengePanelService>();

                }
                else
                {
                    LogHelper.LogError( "City Is Null : City UID", CityUID);
                }
            }
            else
            {
                LogHelper.LogError( "City UID Is Null");
            }

        }

        /// <summary>
        /// Returns null when the UID is empty, the city service isn't running, or no city matches.
        /// </summary>
        private ServerData.City GetCity(string CityUID)
        {
            if (!string.IsNullOrEmpty(CityUID) && API.DataService.StateRunning<CityInfoService>())
            {
                CityInfoService cityDataService = API.DataService.Get<CityInfoService>();

                if (cityDataService != null)
                {
                    return cityDataService.GetCityByUID(CityUID);
                }
            }
            return null;

        }

        /// <summary>
        /// 获取最后一个CityUID
        /// </summary>
        /// <returns></returns>
        private string GetCityUID()
        {

            // Returns an empty string when the main-city data service isn't running, which makes
            // TryChallenge log and stop.
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                return API.DataService.Get<MainCityDataService>().strCityUID;
            }

            return string.Empty;
        }

        /// <summary>
        /// stop
        /// </summary>
        /// <returns></returns>
        public override bool Stop()
        {
            // Undoes OpenPanel and the packet callback from Start; the data service reference, its
            // record callback and mRewardDic are kept until Destroy.
            if (base.Stop())
            {
                mChallengeType = 0;
                challengeRecordData = null;
                challengeConfInfo = null;
                API.Role.UnBindProp("GeneralRewardStatus", OnGeneralAwardChange);
                API.Recived.UnRegistCustomCallback(PacketType.CUSTOM2_SC_CHALLENGE_RESULT, OnReciveMsg);
           
                // These nine removals mirror the nine listeners added in OpenPanel one for one.
                mPanel.RemoveEventListener(EventDefine.ClosePanel, OnCloseHandler);
                mPanel.RemoveEventListener(EventDefine.AttackClick, OnAttackHanlder);
                mPanel.RemoveEventListener(EventDefine.FormationClick, OnClickFormationHanlder);
                mPanel.RemoveEventListener(EventDefine.HeroClick, OnClickHeroHandler);
                mPanel.RemoveEventListener(EventDefine.SkipClick, OnSkipHandler);
                mPanel.RemoveEventListener(EventDefine.RewardClick, OnGetRewardHandler);
                mPanel.RemoveEventListener(EventDefine.ClickRank, OnClickRankHandler);
                mPanel.RemoveEventListener(EventDefine.AfterShow, OnAfterShow);
                mPanel.RemoveEventListener(EventDefine.BigItem, OnGetRewardHanlder);
                Helper.GUI.HidePanel<ChallengePanel>();
                mPanel = null;

                return true;
            }
            return false;
        }
        /// <summary>
        /// destroy
        /// </summary>
        /// <returns></returns>
        public override bool Destroy()
        {
            // Clears the reward map, destroys the panel and removes the record callback added in
            // Start; the data service is looked up again because it may no longer be running.
            if (base.Destroy())
            {
                if (mRewardDic != null)
                {
                    mRewardDic.Clear();
                    mRewardDic = null;
                }
                Helper.GUI.DestroyPanel<ChallengePanel>();

                if (API.DataService.StateRunning<ChallengeDataService>())
                {
                    challengeDataService = API.DataService.Get<ChallengeDataService>();

                    if (challengeDataService.challengeRecord != null)
                    {
                        challengeDataService.challengeRecord.UnRegistCallback(OnGeneralChallengeRecordChange);
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// reset
        /// </summary>
        /// <returns></returns>
        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 关闭界面
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
         // Closing goes through the UI service rather than hiding the panel directly, so Stop runs
         // and removes the listeners.
         API.UIService.Close<ChallengePanelService>();
        }
    }
}

/*
 * Runs the challenge panel for the challenge type held in mChallengeType, which is set to
 * GeneralChallenge. Start loads the progress record and config from ChallengeDataService,
 * registers server-message, record and event callbacks, and opens the panel. The panel reads a
 * VarStore built value by value in a fixed order. Panel events lead to other UI services, to
 * reward requests to the server, or to the army-choosing flow, which reuses the troop count and
 * level saved while the panel data was built. Replies from the server fill the reward dictionary
 * or fly reward items on the panel. Stop undoes what OpenPanel wires up, and Destroy undoes the
 * callbacks that Start registered.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using UnityEngine;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;
using Civilization.Core.Timer;
using Civilization.Core.Helpers;
using Civilization.Core.Event;
using Civilization.Core.Net;

using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Scene;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.ServerData;

using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.SystemText;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Shared state ties the parts together: InitGeneralVarstore and InitArmy write LeftCount,
    /// nTroops and mLevel, and OnSkipHandler and TryChallenge read them later. Reward replies fill
    /// mRewardDic, which every later panel refresh passes along.
    /// </summary>
    public class NewGeneralChallengePanelService : BaseService
    {
        /// <summary>
        /// OnAfterShow and Destroy both find the repeating timer by this name, so creating it and
        /// removing it depend on the same key.
        /// </summary>
        private const string SendGuajiRewardPerMinHandler = "SendGuajiRewardPerMinHandler";
        /// <summary>
        /// Null until OpenPanel runs and again after Stop. Handlers that can fire while the panel
        /// is closed check it for null before use.
        /// </summary>
        private NewGeneralChallengePanel mPanel = null;

        #region Parameters

        /// <summary>
        /// Private and static, and no code in this class assigns it after this initializer. Every
        /// comparison against GeneralChallenge therefore sees this starting value.
        /// </summary>
        static int mChallengeType = HeroChallengeConst.GeneralChallenge;

        /// <summary>
        /// Set in Start only when the data service is in the running state. If it is still null,
        /// Start logs an error and fails before any panel is opened.
        /// </summary>
        ChallengeDataService challengeDataService;

        /// <summary>
        /// Holds the current progress (mCurIndex, ChallengeCount). InitData sets it and Stop clears
        /// it. InitGeneralVarstore writes nothing while it is null.
        /// </summary>
        ChallengeData challengeRecordData;

        /// <summary>
        /// Supplies DailyCount, UIChallengeName and Tips for the panel data. InitData loads it for
        /// GeneralChallenge with no scene-state argument.
        /// </summary>
        DChallengeConfInfo challengeConfInfo;

        private DFormationSer _mFormationSer;
        /// <summary>
        /// Fetched lazily with an empty key and cached on first use. A null result is not cached,
        /// so the next read tries again.
        /// </summary>
        private DFormationSer mFormationSer
        {
            get
            {
                if (_mFormationSer == null)
                {
                    _mFormationSer = API.Serial.GetXmlSerializer<DFormationSer>(string.Empty);
                }
                return _mFormationSer;
            }
        }

        private HeroSerializer _heroSerializer;
        /// <summary>
        /// Lazy cache like mFormationSer. InitArmy uses it to turn each configured hero id into
        /// HeroInfo.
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
        /// <summary>
        /// Lazy cache used by GetHeroLevel to look up experience thresholds by level.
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
        /// Set only in InitGeneralVarstore as DailyCount minus ChallengeCount, for example 5 − 3 =
        /// 2. It stays 0 until the panel data has been built once. It goes negative if the used
        /// count is above the daily limit, and OnSkipHandler treats that the same as zero.
        /// </summary>
        int LeftCount = 0;
        /// <summary>
        /// Soldier count of the enemy army, saved by InitArmy. TryChallenge passes it to the
        /// army-choosing panel.
        /// </summary>
        int nTroops = 0;
        /// <summary>
        /// Enemy army level. InitArmy resets it to 0 and overwrites it only when the army has
        /// entries. TryChallenge passes it on.
        /// </summary>
        int mLevel = 0;

        /// <summary>
        /// Reward entries keyed by Mergeint(fetched flag, level). The field stays null until the
        /// first list reply arrives. Each panel VarStore carries this same instance.
        /// </summary>
        Dictionary<int, GernalRewardItemData> mRewardDic;

        #endregion

        public NewGeneralChallengePanelService()
        {
        }

        public override bool Create()
        {
            if (!base.Create())
                return false;            
            return true;
        }

        /// <summary>
        /// Returns true only after the data has loaded and the panel is open. The global event
        /// listener is added before either check runs.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Other UI services report their state changes here. OnOtherSvrStateChange uses
                // them to show or hide this panel's controls.
                API.Event.Add(EventDefine.Reserved_Message_Define_13, OnOtherSvrStateChange);

                if (API.DataService.StateRunning<ChallengeDataService>())
                {
                    challengeDataService = API.DataService.Get<ChallengeDataService>();

                    if (challengeDataService.challengeRecord != null)
                    {
                        // Lets the panel's progress text follow changes to mCurIndex pushed
                        // through the challenge record.
                        challengeDataService.challengeRecord.RegistCallback(OnGeneralChallengeRecordChange);
                    }
                }


                if (challengeDataService == null)
                {
                    LogHelper.LogError("ChallengeDataService Is Null");
                    return false;
                }

                // Handles reward replies: type 1 reports a claim result and type 2 sends the
                // reward list.
                API.Recived.RegistCustomCallback(NormalMsg.NMessageBase_NTYPE_GET_GENERAL_REWRAD, OnGeneralRewardMsgHandler);

                // Handles battlefield replies whose reward items are flown onto the panel.
                API.Recived.RegistCustomCallback((int)NMSG_TYPE.NMSG_DEVILDOM_BATTLE, OnBattleFieldMsgHandler);

                // InitData must succeed first, because OpenPanel builds its VarStore from
                // challengeRecordData and challengeConfInfo.
                if (InitData())
                    OpenPanel();
                else
                {
                    return false; 
                }


                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows the panel with freshly built data and attaches one handler per panel event. Stop
        /// removes this exact set, so any listener added here needs a matching removal there.
        /// </summary>
        void OpenPanel()
        {
            VarStore varStore = GetPanelVarStore();

            mPanel = Helper.GUI.ShowPanel<NewGeneralChallengePanel>(varStore);
            
            mPanel.AddEventListener((int)NGeneralChallengePanelEvent.EVENT_CLOSE, OnCloseHandler);
            
            mPanel.AddEventListener((int)NGeneralChallengePanelEvent.EVENT_ATTACK, OnAttackHanlder);
            
            mPanel.AddEventListener((int)NGeneralChallengePanelEvent.EVENT_CLICK_FORMATION, OnClickFormationHanlder);
            
            mPanel.AddEventListener((int)NGeneralChallengePanelEvent.EVENT_CLICK_HERO, OnClickHeroHandler);
            
            mPanel.AddEventListener((int)NGeneralChallengePanelEvent.EVENT_SKIP, OnSkipHandler);

            mPanel.AddEventListener((int)NGeneralChallengePanelEvent.EVENT_CLICK_REWARD, OnGetRewardHandler);

            mPanel.AddEventListener((int)NGeneralChallengePanelEvent.EVENT_CLICK_RANK, OnClickRankHandler);

            mPanel.AddEventListener((int)NGeneralChallengePanelEvent.EVENT_AFTER_SHOW_ANIMATION, OnAfterShow);

            // A preview-panel event id, but it is listened for on this same panel object.
            mPanel.AddEventListener((int)NGeneralPreviewPanelEvent.EVENT_GET_REWARD, OnGetRewardHanlder);


            // Keeps the award effect in step with the role's GeneralRewardStatus for as long as
            // the panel is bound. Stop unbinds it.
            API.Role.BindProp("GeneralRewardStatus", OnGeneralAwardChange);
        }

        /// <summary>
        /// Rebuilds the whole VarStore from the current fields, including mRewardDic, and pushes it
        /// to the open panel. It does nothing when no panel is open.
        /// </summary>
        public void FreshPanel()
        {
            if (mPanel != null)
            {
                VarStore varStore = GetPanelVarStore();
                mPanel.FreshPanel(varStore);
            }
        }

        /// <summary>
        /// Called once the panel's show animation ends. It requests the reward list, then starts
        /// the repeating reward request: one send right away, then one every 60 seconds.
        /// </summary>
        void OnAfterShow(BubbleEventBase bEvent)
        {
            if (mChallengeType == HeroChallengeConst.GeneralChallenge)
            {
                QueryAwardItem();
            }


            // Removing any existing timer first means showing the panel again never leaves two
            // timers running under the same name.
            if (Helper.Timer.IsHaveTimer(SendGuajiRewardPerMinHandler))
            {
                Helper.Timer.DestroyTimer(SendGuajiRewardPerMinHandler);
            }

            SendGuajiReward();

            // The timer callback takes a VarStore, so SendGuajiRewardPerMin wraps SendGuajiReward.
            // The interval is 60 seconds.
            Helper.Timer.CreateNormalTimer(SendGuajiRewardPerMinHandler, 60.0f, SendGuajiRewardPerMin);
        }

        /// <summary>
        /// Sends the hero-reward query with 2 as its only value. OnGetRewardHanlder sends the same
        /// message with 1, a level and a type.
        /// </summary>
        void QueryAwardItem()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(2);
            Helper.Net.SendCustom(NormalMsg.NMessageBase_NTYPE_QUERY_HERO_REWARD, varStore);
        }

        void OnClickRankHandler(BubbleEventBase bEvent)
        {
            API.UIService.Open<ChallengeRankPanelService>();
        }

        /// <summary>
        /// Bound to the role property in OpenPanel. It forwards the new status to the panel only
        /// while the panel is open.
        /// </summary>
        void OnGeneralAwardChange()
        {
            if (mChallengeType == HeroChallengeConst.GeneralChallenge && mPanel != null)
            {
                mPanel.SetAwardEffect(API.Role.GeneralRewardStatus);
            }
        }

        void OnGetRewardHandler(BubbleEventBase bEvent)
        {
            API.UIService.Open<HeroChallengeRewardPanelService>();          
        }

        void OnSkipHandler(BubbleEventBase bEvent)
        {
            // Skip is blocked while LeftCount, the day's attempts left that InitGeneralVarstore
            // counts, is zero or less.
            if (LeftCount <= 0)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChallenge002"), SystemType.Text);
                return;
            }
            // Confirming the message box calls OnOkSkip, which asks the data service to skip the
            // current challenge.
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UISkipNotice"),
                MessageBoxType.OK_CANCEL,
                OnOkSkip);
        }

        void OnOkSkip(VarStore var)
        {
            if (challengeDataService != null)
            {
                challengeDataService.TrySkipChallenge(mChallengeType);
            }
        }

        /// <summary>
        /// Only a UIEvent carries the data handed to the hero card panel. Events of any other type
        /// are ignored.
        /// </summary>
        void OnClickHeroHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                UIEvent uievent = bEvent as UIEvent;

                if (uievent != null)
                {
                    API.UIService.Open<NewHeroCardInfoPanelSvr>(uievent.data);
                }
            }
        }

        /// <summary>
        /// Loads the record and config for GeneralChallenge and logs which part failed. A false
        /// result from either lookup, or a missing data service, makes Start return false.
        /// </summary>
        bool InitData()
        {
            LogHelper.Log("获取名将挑战数据， mChallengeType:" + mChallengeType);
            if (challengeDataService != null)
            {
                challengeRecordData = challengeDataService.GetChallengeData(HeroChallengeConst.GeneralChallenge);
                
                if (challengeRecordData == null)
                {
                    LogHelper.LogError("init challengeRecordData Faild");
                    return false;
                }

                challengeConfInfo = challengeDataService.GetChallengeConfInfo(HeroChallengeConst.GeneralChallenge);

                if (challengeConfInfo == null)
                {
                    LogHelper.LogError("init challengeConfInfo Faild");
                    return false;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a new store on every call. The panel reads values by position, so
        /// InitGeneralVarstore alone decides the layout.
        /// </summary>
        VarStore GetPanelVarStore()
        {
            VarStore varStore = VarStore.CreateVarStore();
            InitGeneralVarstore(varStore);
            return varStore;
        }

        /// <summary>
        /// Returns null when the serializer is unavailable. InitArmy then leaves the hero's
        /// experience unset.
        /// </summary>
        HeroLevelInfo GetHeroLevel(int level)
        {
            if (heroLevelSerializer != null)
            {
                return heroLevelSerializer.GetHeroLevelInfo(level);
            }

            return null; 
        }

        /// <summary>
        /// Appends, in order: challenge name, message, terrain, skip flag, level title, reward,
        /// level, the InitArmy block, a false flag, the reward status and mRewardDic. If the
        /// record, challenge info or NPC serializer is missing, nothing is appended and LeftCount
        /// keeps its old value.
        /// </summary>
        void InitGeneralVarstore(VarStore varStore)
        {           

            if (challengeDataService != null && challengeRecordData != null)
            {
                
                // nCurLevel is the level actually shown. It moves back one step along with the
                // fallback below.
                int nCurLevel = challengeRecordData.mCurIndex;
                GeneralChallengeInfo challengeInfo = challengeDataService.GetGeneralChallengeInfo(challengeRecordData.mCurIndex);
                // With no info for the current index, the previous one is used. For example, index
                // 50 with no entry shows level 49 and its NPC army.
                if (challengeInfo == null)
                {
                    nCurLevel = challengeRecordData.mCurIndex - 1;
                    challengeInfo = challengeDataService.GetGeneralChallengeInfo(challengeRecordData.mCurIndex - 1);
                }

                if (challengeInfo != null)
                {
                    // The combine serializer is picked by NPC id, and the same id then selects the
                    // army entry.
                    npc_army_confSerializer npcArmySerializer = API.Serial.GetCombineSerializer<npc_army_confSerializer>(challengeInfo.NpcID);

                    if (npcArmySerializer != null)
                    {
                        LeftCount = challengeConfInfo.DailyCount - challengeRecordData.ChallengeCount;
                        npc_army_confInfo npcArmyConfInfo = npcArmySerializer.GetNpcArmy(challengeInfo.NpcID);

                        varStore.AddString(challengeConfInfo.UIChallengeName);

                        varStore.AddString(challengeInfo.ShowMessage);

                        varStore.AddInt(challengeInfo.Terrian);
                        
                        // The skip threshold comes from game config, with 31 passed to IntParse as
                        // the fallback.
                        int nSkipLevel = API.StringHelper.IntParse(API.Text.GetGameConfigString(Define.GameConfigDefine.GeneralChallengeSkipLevel), 31);

                        // This compares the raw mCurIndex, not nCurLevel. With a threshold of 31,
                        // index 31 sets the skip flag to true even if the display fell back to
                        // level 30.
                        if (challengeRecordData.mCurIndex >= nSkipLevel)
                        {
                            varStore.AddBool(true);
                        }
                        else
                        {
                            varStore.AddBool(false);
                        }

                        // The level title is formatted with nCurLevel, so it matches the level
                        // number added two values later.
                        varStore.AddString(API.Text.GetUIString("UIchallenge005", new object[] { nCurLevel }));

                        varStore.AddString(challengeInfo.Reward);

                        varStore.AddInt(nCurLevel);

                        InitArmy(npcArmyConfInfo, varStore);
                        
                        varStore.AddBool(false);
                        
                        bool bGetReward = API.Role.GeneralRewardStatus;
                        
                        varStore.AddBool(bGetReward);

                        // Added by reference and possibly null before the first list reply.
                        // Clearing it in place later also changes what earlier stores hold.
                        varStore.AddObject(mRewardDic);
                    }
                }
            }
        }

        /// <summary>
        /// Appends the formation, the soldier count, the tips and the enemy hero list. Each hero
        /// gets the army's soldiers and level, a 1-based slot, and full stamina, then any custom
        /// property and skill overrides. If the army or formation is missing, it logs and appends
        /// nothing.
        /// </summary>
        private void InitArmy(npc_army_confInfo npc_Army_Conf, VarStore varStore)
        {
            if (npc_Army_Conf != null)
            {
                DFormationInfo formationInfo = mFormationSer.GetFormationById(npc_Army_Conf.FormationID);
                    
                if (formationInfo != null)
                {
                    varStore.AddObject(formationInfo);

                    // Saved for TryChallenge, which passes it to the army-choosing panel for
                    // non-HeroHunt challenges.
                    nTroops = npc_Army_Conf.Soliders;
                    varStore.AddInt64(npc_Army_Conf.Soliders);
                    
                    varStore.AddString(challengeConfInfo.Tips);

                    List<General> arrayHero = new List<General>();
                    
                    // The reset means an army with no entries hands level 0 to TryChallenge, not
                    // the level from an earlier build.
                    mLevel = 0;
                    if (npc_Army_Conf.Arrays != null && npc_Army_Conf.Arrays.Length > 0)
                    {
                        PropertyInfo prop = null;
                        for (int j = 0; j < npc_Army_Conf.Arrays.Length; j++)
                        {
                            prop = npc_Army_Conf.Arrays[j];
                            if (prop != null)
                            {
                                // An entry whose hero id has no HeroInfo is skipped, so the list
                                // can be shorter than Arrays. Slot numbers still follow j.
                                HeroInfo heroInfo = heroSerializer.GetHeroInfoByHeroId(prop.Config);
                                
                                if (heroInfo != null)
                                {
                                    General general = new General(heroInfo, false);
                                    
                                    general.nCurSoldiers = npc_Army_Conf.Soliders;
                                    general.nMaxSoldiers = npc_Army_Conf.Soliders;
                                    general.nLevel = npc_Army_Conf.Level;
                                    // The slot number is 1-based: j = 0 gives nArmyIndex 1.
                                    general.nArmyIndex = j + 1;
                                    general.nStamina = 100.0f;
                                    general.nMaxStamina = 100;


                                    CustomPropHeroInfo customProp = GetCustomPropHero(prop.ReloadProp);

                                    if (customProp != null)
                                    {
                                        general.nSoldierLvType = customProp.SoldierLvType;

                                        // Makes sure the custom soldier type appears among the
                                        // change types. If it is absent, it replaces the last one,
                                        // so [1,2,3] with type 5 becomes [1,2,5]. If it is already
                                        // present, the array is left as is.
                                        if (general.nChangeType != null && general.nChangeType.Length > 0)
                                        {
                                            bool bfind = false;
                                            for (int ch = 0; ch < general.nChangeType.Length; ch++)
                                            {
                                                if (general.nChangeType[ch] == customProp.SoldierLvType)
                                                {
                                                    bfind = true;
                                                    break;
                                                }
                                            }

                                            if (!bfind)
                                            {
                                                general.nChangeType[general.nChangeType.Length - 1] = customProp.SoldierLvType;
                                            }
                                        }

                                        general.nStage = customProp.Stage;
                                    }


                                    CustomRecHeroInfo customRec = GetCustomRecHeroInfo(prop.ReloadRec);

                                    if (customRec != null)
                                    {
                                        // GetSkill receives the hero's current skill value and
                                        // returns the one to use.
                                        general.strSkill = customRec.Skill_rec.GetSkill(general.strSkill);
                                        general.skillLevel = customRec.Skill_rec.SkillLevel;
                                    }


                                    HeroLevelInfo heroLevel = GetHeroLevel(general.nLevel);

                                    if (heroLevel != null)
                                    {
                                        // Experience is set one below the level's threshold. A
                                        // threshold of 1000 gives lExp 999 against lMaxExp 1000.
                                        general.lExp = heroLevel.Exp - 1;
                                        general.lMaxExp = heroLevel.Exp;
                                    }                                   

                                    arrayHero.Add(general);
                                }
                            }
                        }

                        // Set after the loop whenever Arrays is non-empty, even if every entry was
                        // skipped.
                        mLevel = npc_Army_Conf.Level;
                    }

                    // Added even when empty, so the panel always finds a list at this position
                    // once a formation exists.
                    varStore.AddObject(arrayHero);
                }
                else
                    LogHelper.LogError("Get FormationInfo Fail ,FormationID= " + npc_Army_Conf.FormationID);
            }
            else
                LogHelper.LogError("npc_army_confInfo is Null= ");
        }

        /// <summary>
        /// The same index picks both the combine serializer and the entry within it. The result is
        /// null when no serializer is found.
        /// </summary>
        private CustomPropHeroInfo GetCustomPropHero(int PropIndex)
        {
            CustomPropHeroSerializer seralizer = API.Serial.GetCombineSerializer<CustomPropHeroSerializer>(PropIndex);

            if (seralizer != null)
            {
                return seralizer.GetCustomPropHero(PropIndex);
            }

            return null;
        }

        /// <summary>
        /// Same lookup pattern as GetCustomPropHero, applied to skill overrides.
        /// </summary>
        private CustomRecHeroInfo GetCustomRecHeroInfo(int recIndex)
        {
            CustomRecHeroSerializer serializer = API.Serial.GetCombineSerializer<CustomRecHeroSerializer>(recIndex);


            if (serializer != null)
            {
                return serializer.GetCustomRecHeroInfo(recIndex);
            }

            return null;
        }


        void OnClickFormationHanlder(BubbleEventBase bEvent)
        {
        }

        void OnAttackHanlder(BubbleEventBase bEvent)
        {
            TryChallenge();
        }

        #region    On Get Msg

        /// <summary>
        /// Timer callback. The VarStore argument is ignored.
        /// </summary>
        public void SendGuajiRewardPerMin(VarStore var)
        {
            SendGuajiReward();
        }

        /// <summary>
        /// The message carries a single int, the reward-mode value.
        /// </summary>
        public void SendGuajiReward()
        {
            VarStore varStore = VarStore.CreateVarStore();
            int nRewardMode = (int)NBattlefieldMode.NBATTLEFIELD_REWARD_MODE.NMSG_BATTLEFIELD_REWARD_MODE_GUAJI;
            varStore.AddInt(nRewardMode);            
            Helper.Net.SendCustom((int)NMSG_TYPE.NMSG_BATTLE_REWARD, varStore);
        }

        #endregion
        
        /// <summary>
        /// Reading starts at position 2. The layout is a status int, a count stored as Int64, then
        /// count pairs of (string, int). A count of 2 reads positions 4 through 7. A non-zero
        /// status returns before anything is read further.
        /// </summary>
        void OnBattleFieldMsgHandler(VarStore varStore)
        {
            int index = 2;

            int nGuajiOK = varStore.GetInt(index++);

            if (nGuajiOK != 0) // 挂机失败
                return;

            int nCounts = (int)varStore.GetInt64(index++);

            List<AwardItemCellData> arrayRewards = new List<AwardItemCellData>();

            for (int i = 0; i < nCounts; i++)
            {
                arrayRewards.Add(new AwardItemCellData(varStore.GetString(index++), varStore.GetInt(index++)));
            }
            
            if(mPanel != null)
            {
                mPanel.FlyRewardItems(arrayRewards);
            }
        }

        /// <summary>
        /// Reading starts at position 2 with a type int. Type 1 is a claim result, type 2 is the
        /// reward list, and any other type is ignored.
        /// </summary>
        void OnGeneralRewardMsgHandler(VarStore varStore)
        {
            int msgIndex = 2;
            int nType = varStore.GetInt(msgIndex++);

            switch (nType)
            {
                case 1:
                    // Reads the result, an int the handler does not use, and an index. Only
                    // Succeed shows the award panel, with the index as its single entry.
                    HeroChallengeRewardPanelService.GetReWardState nResult = (HeroChallengeRewardPanelService.GetReWardState)varStore.GetInt(msgIndex++);
                    int HeroMinChallengeResult = varStore.GetInt(msgIndex++);
                    int nIndex = varStore.GetInt(msgIndex++);

                    if (nResult == HeroChallengeRewardPanelService.GetReWardState.Succeed)
                    {
                        List<string> strList = new List<string>();
                        strList.Add(nIndex.ToString());
                        API.CommonUI.ShowAwardPanel(strList);
                    }

                    break;
                case 2:
                    // Clearing rather than replacing keeps the instance that earlier VarStores
                    // already handed to the panel.
                    if (mRewardDic != null)
                    {
                        mRewardDic.Clear();
                    }
                    else
                    {
                        mRewardDic = new Dictionary<int, GernalRewardItemData>();
                    }

                    int nList = varStore.GetInt(msgIndex++);

                    for (int i = 0; i < nList; i++)
                    {
                        // Each entry is three ints: fetched flag, limit and level.
                        int nHasFetch = varStore.GetInt(msgIndex++);
                        int nLimitInfo = varStore.GetInt(msgIndex++);
                        int nLevel = varStore.GetInt(msgIndex++);
                        // When two entries merge to the same key, only the first is kept. Later
                        // ones are dropped without a message.
                        int nKey = API.Tools.Mergeint(nHasFetch, nLevel);
                        if (!mRewardDic.ContainsKey(nKey))
                        {
                            GernalRewardItemData itemData = new GernalRewardItemData();

                            // i records the entry's position in the reply.
                            itemData.UpdateData(i, nLevel, nHasFetch, nLimitInfo);

                            mRewardDic.Add(nKey, itemData);
                        }

                    }

                    // Pushes the new list to the panel along with a fully rebuilt data set.
                    FreshPanel();

                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Reads a level and a get-type from the event and sends them behind 1 in the hero-reward
        /// message. The list is queried again 0.1 seconds later.
        /// </summary>
        void OnGetRewardHanlder(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent evt = bEvent as BubbleEvent;

                if (evt != null)
                {
                    if (evt.data != null && evt.data.GetCount() > 0)
                    {
                        int nlevel = evt.data.GetInt(0);
                        int nGetType = evt.data.GetInt(1);

                        VarStore varStore = VarStore.CreateVarStore();
                        varStore.AddInt(1);
                        varStore.AddInt(nlevel);
                        varStore.AddInt(nGetType);

                        Helper.Net.SendCustom(NormalMsg.NMessageBase_NTYPE_QUERY_HERO_REWARD, varStore);
                        // The timer name is fixed, so each click uses the same name for its
                        // follow-up query.
                        Helper.Timer.CreateNormalTimer("DelayQueryReward", 0.1f, DelayQueryReward);
                    }
                }
            }
        }

        /// <summary>
        /// Only UPDATE and ADD refresh the progress text, and only while the panel is open. Other
        /// record modes are ignored.
        /// </summary>
        void OnGeneralChallengeRecordChange(RecordMode mode, Record<ChallengeData> record, ChallengeData item, int row)
        {
            switch (mode)
            {
                case RecordMode.UPDATE:
                case RecordMode.ADD:
                    if (item != null && mPanel != null && mChallengeType == HeroChallengeConst.GeneralChallenge)
                    {
                        mPanel.UpdateProcessText(item.mCurIndex);
                    }
                    break;
            }
        }     

        void DelayQueryReward(VarStore var)
        {
            QueryAwardItem();
        }

        /// <summary>
        /// Copies the dictionary values and sorts them by ascending Level. It returns an empty list
        /// when there are none.
        /// </summary>
        List<GernalRewardItemData> GetList()
        {
            List<GernalRewardItemData> array = new List<GernalRewardItemData>();

            if (mRewardDic != null && mRewardDic.Count > 0)
            {
                foreach (var item in mRewardDic)
                {
                    array.Add(item.Value);
                }
            }

            if (array.Count > 0)
            {
                array.Sort(SortRewardByLevel);
            }

            return array;
        }

        /// <summary>
        /// Ascending by Level: it returns 1 when data1 is higher. Equal levels return 0, and
        /// List.Sort does not keep their original order.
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
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Checks the attempt limits for the current challenge type, then opens the army-choosing
        /// panel with a ChooseArmyLogicChallenge built from the city's position, troops and level,
        /// and stops the main panel. A missing record or config is only logged and does not stop
        /// the flow.
        /// </summary>
        void TryChallenge()
        {
            // -1 when no scene service exists, 0 inside the main city, 1 elsewhere. It is passed
            // to the config lookup.
            int CheckCurState = -1;

            MainCitySceneService sc = API.SceneService.Get<MainCitySceneService>();

            if (sc != null)
            {
                CheckCurState = sc.bMainCity ? 0 : 1;
            }


            if (challengeDataService != null)
            {
                ChallengeData data = challengeDataService.GetChallengeData(mChallengeType);

                if (data != null)
                {
                    DChallengeConfInfo confInfo = challengeDataService.GetChallengeConfInfo(mChallengeType, CheckCurState);

                    if (confInfo != null)
                    {
                        bool bContinue = true;

                        switch (mChallengeType)
                        {
                            case HeroChallengeConst.GeneralChallenge:
                                {
                                    // Blocked once mCurIndex passes GeneralFinalRound. A final
                                    // round of 30 blocks index 31 but allows index 30.
                                    if (data.mCurIndex > API.Role.GeneralFinalRound)
                                    {
                                        API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChallenge001"), SystemType.Text);

                                        bContinue = false;
                                    }
                                    break;
                                }

                            case HeroChallengeConst.MinChallenge:
                                {
                                    // Blocked when the used count reaches the daily limit: 5 of 5
                                    // used is refused.
                                    if (data.ChallengeCount >= confInfo.DailyCount)
                                    {
                                        API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChallenge002"), SystemType.Text);

                                        bContinue = false;
                                    }
                                    break;
                                }
                            case HeroChallengeConst.HeroHunt:
                                {
                                    if (data.ChallengeCount >= confInfo.DailyCount)
                                    {
                                        API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChallenge002"), SystemType.Text);

                                        bContinue = false;
                                    }
                                    break;
                                }
                            default:
                                break;
                        }

                        if (!bContinue)
                        {
                            return;
                        }
                    }
                    else
                    {
                        LogHelper.LogError(" Get ChallengeConf Faild !");
                    }
                }
            }
            
            MainCityDataService datas = API.DataService.Get<MainCityDataService>();
            if (datas == null)
                return;

            VarStore varStore = VarStore.CreateVarStore();
            
            // The attack starts from the main city. An empty UID or an unknown city logs an error
            // and opens nothing.
            string strCityUID = GetCityUID();
            
            if (!string.IsNullOrEmpty(strCityUID))
            {
                City city = GetCity(strCityUID);
                if (city != null)
                {                  
                    // The choose-army logic reads these values by position: sort type, two flags,
                    // city X and Y, a battle type or troop count, level, the forbidden set, then
                    // the challenge type.
                    VarStore chooseArmyPanelVar = VarStore.CreateVarStore();
                    
                    chooseArmyPanelVar.AddInt(SkipSortType.Undefine);

                    chooseArmyPanelVar.AddBool(true);

                    chooseArmyPanelVar.AddBool(false);

                    chooseArmyPanelVar.AddInt(city.nPosX);

                    chooseArmyPanelVar.AddInt(city.nPosY);

                    // HeroHunt puts the battle-mode constant in this position. Other types put the
                    // troop count saved by InitArmy.
                    if (mChallengeType == HeroChallengeConst.HeroHunt)
                    {
                        chooseArmyPanelVar.AddInt(NBattleMode.NBATTLE_MODE_HERO_HUNT); //nBattleType
                    }
                    else
                    {
                        chooseArmyPanelVar.AddInt(nTroops);
                    }

                    chooseArmyPanelVar.AddInt(mLevel);

                    chooseArmyPanelVar.AddObject(new ArmyForbidden(null, null));

                    chooseArmyPanelVar.AddInt(mChallengeType);

                    ChooseArmyLogicChallenge cai = new ChooseArmyLogicChallenge(chooseArmyPanelVar);

                    varStore.AddObject(cai);

                    API.UIService.Open<ChooseArmyPanelService>(varStore);

                    // The main panel is stopped only after the army-choosing panel has been
                    // opened.
                    API.UIService.Stop<MainPanelService>();
                }
                else
                {
                    LogHelper.LogError("City Is Null : City UID", strCityUID);
                }
            }
            else
            {
                LogHelper.LogError("City UID Is Null");
            }
        }

        /// <summary>
        /// Returns null for an empty UID or when CityInfoService is not running.
        /// </summary>
        City GetCity(string CityUID)
        {
            if (!string.IsNullOrEmpty(CityUID) && API.DataService.StateRunning<CityInfoService>())
            {
                CityInfoService service = API.DataService.Get<CityInfoService>();

                if (service != null)
                {
                    return service.GetCityByUID(CityUID);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns an empty string when MainCityDataService is not running. TryChallenge treats
        /// that as a missing city.
        /// </summary>
        string GetCityUID()
        {
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                return API.DataService.Get<MainCityDataService>().strCityUID;
            }

            return string.Empty;
        }




        /// <summary>
        /// Clears the loaded data, unbinds the role property, removes the same listeners OpenPanel
        /// added, and hides the panel. Network callbacks, the record callback and the timer stay
        /// registered until Destroy.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                challengeRecordData = null;
                challengeConfInfo = null;

                API.Role.UnBindProp("GeneralRewardStatus", OnGeneralAwardChange);

                mPanel.RemoveEventListener((int)NGeneralChallengePanelEvent.EVENT_CLOSE, OnCloseHandler);

                mPanel.RemoveEventListener((int)NGeneralChallengePanelEvent.EVENT_ATTACK, OnAttackHanlder);

                mPanel.RemoveEventListener((int)NGeneralChallengePanelEvent.EVENT_CLICK_FORMATION, OnClickFormationHanlder);

                mPanel.RemoveEventListener((int)NGeneralChallengePanelEvent.EVENT_CLICK_HERO, OnClickHeroHandler);

                mPanel.RemoveEventListener((int)NGeneralChallengePanelEvent.EVENT_SKIP, OnSkipHandler);

                mPanel.RemoveEventListener((int)NGeneralChallengePanelEvent.EVENT_CLICK_REWARD, OnGetRewardHandler);

                mPanel.RemoveEventListener((int)NGeneralChallengePanelEvent.EVENT_CLICK_RANK, OnClickRankHandler);

                mPanel.RemoveEventListener((int)NGeneralChallengePanelEvent.EVENT_AFTER_SHOW_ANIMATION, OnAfterShow);

                mPanel.RemoveEventListener((int)NGeneralPreviewPanelEvent.EVENT_GET_REWARD, OnGetRewardHanlder);

                Helper.GUI.HidePanel<NewGeneralChallengePanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Empties and drops the reward dictionary and destroys the panel. It also removes the
        /// record callback, both network callbacks, the repeating timer and the global event
        /// listener that Start registered.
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
                Helper.GUI.DestroyPanel<NewGeneralChallengePanel>();

                // The service is fetched again so the record callback is removed only while the
                // data service is still running.
                if (API.DataService.StateRunning<ChallengeDataService>())
                {
                    challengeDataService = API.DataService.Get<ChallengeDataService>();

                    if (challengeDataService.challengeRecord != null)
                    {
                        challengeDataService.challengeRecord.UnRegistCallback(OnGeneralChallengeRecordChange);
                    }
                }

                API.Recived.UnRegistCustomCallback(NormalMsg.NMessageBase_NTYPE_GET_GENERAL_REWRAD, OnGeneralRewardMsgHandler);

                API.Recived.UnRegistCustomCallback((int)NMSG_TYPE.NMSG_DEVILDOM_BATTLE, OnBattleFieldMsgHandler);

                if (Helper.Timer.IsHaveTimer(SendGuajiRewardPerMinHandler))
                {
                    Helper.Timer.DestroyTimer(SendGuajiRewardPerMinHandler);
                }

                API.Event.Remove(EventDefine.Reserved_Message_Define_13, OnOtherSvrStateChange);
                return true;
            }
            return false;
        }

        /// <summary>
        /// data[0] names a service and data[1] gives its state. State 0 (Stop) shows this panel's
        /// controls and state 2 (Destroy) hides them. Names are matched by substring, and the first
        /// matching branch wins.
        /// </summary>
        void OnOtherSvrStateChange(ObjectEvent oEvent)
        {
            if (oEvent != null)
            {                         
                if (oEvent.data == null || oEvent.data.GetCount() == 0)
                    return;
               
                oEvent.data.Position = 0;
                string svrName = oEvent.data.GetString(0);
                int stateSvr = oEvent.data.GetInt(1);

                if (svrName != null)
                {
                    if (svrName.Contains("ChooseArmyPanel"))
                    {
                        switch (stateSvr)
                        {
                            case 0:// Stop
                                {
                                    if (mPanel != null)
                                    {
                                        mPanel.SetUIControlsShowState(true);
                                    }
                                }
                                break;

                            case 2: // Destroy
                                {
                                    if (mPanel != null)
                                    {
                                        mPanel.SetUIControlsShowState(false);
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                    }
                    else if (svrName.Contains("FullRewardPanel"))
                    {
                        switch (stateSvr)
                        {
                            case 0:// Stop
                                {
                                    if (mPanel != null)
                                    {
                                        mPanel.SetUIControlsShowState(true);
                                    }
                                }
                                break;

                            case 2: // Destroy
                                {
                                    if (mPanel != null)
                                    {
                                        mPanel.SetUIControlsShowState(false);
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                    }
                    else if (svrName.Contains("GuaRewardPreviewPanel"))
                    {
                        switch (stateSvr)
                        {
                            case 0:// Stop
                                {
                                    // When the preview panel stops while FullRewardPanelService is
                                    // still running, the controls stay hidden behind the full
                                    // reward panel.
                                    if (!API.UIService.StateRunning<FullRewardPanelService>())
                                    {
                                        if (mPanel != null)
                                        {
                                            mPanel.SetUIControlsShowState(true);
                                        }
                                    }
                                }
                                break;

                            case 2: // Destroy
                                {
                                    if (mPanel != null)
                                    {
                                        mPanel.SetUIControlsShowState(false);
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                    }
                    else if (svrName.Contains("ReportPanel"))
                    {
                        switch (stateSvr)
                        {
                            case 0:// Stop
                                {
                                    // Same rule as the preview panel: the controls reappear only
                                    // if no full reward panel is running.
                                    if (!API.UIService.StateRunning<FullRewardPanelService>())
                                    {
                                        if (mPanel != null)
                                        {
                                            mPanel.SetUIControlsShowState(true);
                                        }
                                    }
                                }
                                break;

                            case 2: // Destroy
                                {
                                    if (mPanel != null)
                                    {
                                        mPanel.SetUIControlsShowState(false);
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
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
        /// The close button asks the UI service to close this service type.
        /// </summary>
        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<NewGeneralChallengePanelService>();
        }

    }
}

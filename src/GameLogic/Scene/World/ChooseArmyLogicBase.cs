/*
 * Turns the parameter list that comes with an army-selection step into typed march properties,
 * then sends the chosen army to the server once the player picks one. The base constructor reads a
 * positional VarStore: march type, inner-city flag, real-army flag and target coordinates, then
 * fields that depend on the march type, then an optional forbidden-state object. Subclasses
 * implement OnSendChooseArmy to turn a second VarStore, whose slot 0 holds an ArmyItem, into a
 * request. They implement Destroy to release the stored data. The challenge subclass skips the
 * base parsing by passing null and reads its own layout, which adds a challenge type after the
 * forbidden state.
 */
namespace Civilization.GameLogic.Scene.World
{
    using Civilization.Core.Helpers;
    using Civilization.Core.Interface;
    using Civilization.Core.Var;

    using Civilization.Launch.Helpers;
    using Civilization.Launch.Utils;

    using Civilization.GameLogic.Define;
    using Civilization.GameLogic.UI;
    using Civilization.GameLogic.ServerData;
    using Civilization.GameLogic.Service;

    
    /// <summary>
    /// 按自己的方式打开面板，在发送出征消息
    /// </summary>
    public abstract class ChooseArmyLogicBase : IDestroy
    {
        /// <summary>
        /// Parameter store given to the constructor; Destroy releases it, and the challenge send
        /// path requires it to be non-null before sending anything.
        /// </summary>
        protected VarStore data;
        public ChooseArmyLogicBase(VarStore varStore)
        {
            // A null store leaves every property at its default (MarchT at the enum's zero value,
            // strings null); the challenge subclass relies on this by passing null to the base.
            if (varStore == null)
                return;

            data = varStore;
            // With four or fewer entries the store is still kept in data but no property is
            // parsed. Entries are read in a fixed order, and idx advances one slot per read.
            if (varStore != null && varStore.GetCount() > 3)
            {
                int idx = 0;
                MarchT = (MarchType)varStore.GetInt(idx++);
                bInnerCity = varStore.GetBool(idx++);
                RealArmy = varStore.GetBool(idx++);
                TargetX = varStore.GetInt(idx++);
                TargetY = varStore.GetInt(idx++);
                // The tail after the five common fields depends on the march type. For example, a
                // FIGHT march with bInnerCity true reads Troops at 5, Level at 6, RegionID at 7
                // and the city UID at 8, leaving idx at 9.
                switch (MarchT)
                {
                    case MarchType.PURPOSE_TYPE_TRANSFER:
                        strCityUID = varStore.GetString(idx++);
                        break;
                    case MarchType.PURPOSE_TYPE_ALLIANCETRANSPORT:
                        // The as cast yields null when the slot holds another object type, so
                        // WorldBuildInfo can be null even for this march type.
                        WorldBuildInfo = varStore.GetObject(idx++) as WorldBuildInfo;
                        break;
                    case MarchType.PURPOSE_TYPE_BUILD_FORT://建造
                        BuildType = varStore.GetInt(idx++);
                        break;
                    case MarchType.PURPOSE_TYPE_FIGHT://战斗
                    case MarchType.PURPOSE_TYPE_SWEEP:
                    case MarchType.PURPOSE_TYPE_STORM:
                    case MarchType.PURPOSE_TYPE_AUTO_SAODANG://扫荡
                    case MarchType.PURPOSE_TYPE_STUDY_SINGULARTIY://奇点探索
                        Troops = varStore.GetInt(idx++);
                        Level = varStore.GetInt(idx++);
                        if (bInnerCity)
                        {
                            RegionID = varStore.GetInt(idx++);//战斗地点
                            strCityUID = varStore.GetString(idx++);//出征城市 体力在此城市
                        }
                        break;
                    default:
                        break;
                }
                // Any slot left after the type-specific fields is taken as the forbidden state;
                // with no extra slot ArmyForbidden stays null.
                if (varStore.GetCount() > idx)
                {
                    ArmyForbidden = varStore.GetObject(idx++) as ArmyForbidden;
                }
            }
        }

        /// <summary>
        /// 行营类型
        /// </summary>
        public MarchType MarchT
        {
            get;
            protected set;
        }

        /// <summary>
        /// 是否内城迁移
        /// </summary>
        public bool bInnerCity
        {
            get;
            protected set;
        }

        /// <summary>
        /// 是否非NPC
        /// </summary>
        public bool RealArmy
        {
            get;
            protected set;
        }

        /// <summary>
        /// 目标X
        /// </summary>
        public int TargetX
        {
            get;
            protected set;
        }

        /// <summary>
        /// 目标Y
        /// </summary>
        public int TargetY
        {
            get;
            protected set;
        }

        /// <summary>
        /// 行军消耗部队数量
        /// </summary>
        public int Troops
        {
            get;
            protected set;
        }

        /// <summary>
        /// 部队等级
        /// </summary>
        public int Level
        {
            get;
            protected set;
        }

        /// <summary>
        /// 部队不可用状态
        /// </summary>
        public ArmyForbidden ArmyForbidden
        {
            get;
            protected set;
        }
        /// <summary>
        /// 建造Info
        /// </summary>
        public WorldBuildInfo WorldBuildInfo
        {
            get;
            protected set;
        }
        /// <summary>
        /// 建造类型
        /// </summary>
        public int BuildType
        {
            get;
            protected set;
        }

        /// <summary>
        /// 进驻城市ID
        /// </summary>
        public string strCityUID
        {
            get;
            protected set;
        }

        /// <summary>
        /// 内市地块id
        /// </summary>
        public int RegionID
        {
            get;
            protected set;
        }

        /// <summary>
        /// Called with the player's selection; the implementations here read the chosen ArmyItem
        /// from slot 0.
        /// </summary>
        public abstract void OnSendChooseArmy(VarStore varStore);

        /// <summary>
        /// Implementations release data, and the challenge version also closes the army-choice
        /// panels.
        /// </summary>
        public abstract void Destroy();
    }

    /// <summary>
    /// 挑战打开面板
    /// </summary>
    public class ChooseArmyLogicChallenge : ChooseArmyLogicBase
    {
        /// <summary>
        /// Passes null so the base constructor returns at once, then repeats the common parse with
        /// a layout of its own.
        /// </summary>
        public ChooseArmyLogicChallenge(VarStore varStore) : base(null)
        {
            if (varStore == null)
                return;

            data = varStore;
            if (varStore != null && varStore.GetCount() > 3)
            {
                int idx = 0;
                MarchT = (MarchType)varStore.GetInt(idx++);
                bInnerCity = varStore.GetBool(idx++);
                RealArmy = varStore.GetBool(idx++);
                TargetX = varStore.GetInt(idx++);
                TargetY = varStore.GetInt(idx++);
                // Only these four combat types carry Troops and Level here; unlike the base
                // layout, no region or city UID is read for inner-city marches.
                switch (MarchT)
                {
                    case MarchType.PURPOSE_TYPE_SWEEP:
                    case MarchType.PURPOSE_TYPE_STORM:
                    case MarchType.PURPOSE_TYPE_AUTO_SAODANG:
                    case MarchType.PURPOSE_TYPE_FIGHT://战斗
                        Troops = varStore.GetInt(idx++);
                        Level = varStore.GetInt(idx++);
                        break;
                    default:
                        break;
                }
                // After the type-specific fields, the forbidden state and then the challenge type
                // are read from the next two slots.
                if (varStore.GetCount() >= idx - 1)
                {
                    ArmyForbidden = varStore.GetObject(idx++) as ArmyForbidden;
                    ChallengeType = varStore.GetInt(idx++);
                }
            }
        }


        /// <summary>
        /// 挑战类型
        /// </summary>
        public int ChallengeType
        {
            get;
            private set;
        }

        /// <summary>
        /// 挑战
        /// </summary>
        /// <param name="varStore"></param>
        public override void OnSendChooseArmy(VarStore varStore)
        {
            // Request layout: slot 0 is the chosen ArmyItem, slot 1 the march type, slot 2 a flag.
            // Nothing is sent if the constructor received no store.
            if (varStore != null && data != null)
            {
                int idex = 0;
                ArmyItem item = varStore.GetObject(idex++) as ArmyItem;
                MarchType MarchT = (MarchType)varStore.GetInt(idex++);
                int IsTwo = varStore.GetInt(idex++);

                ChallengeDataService.CS_CHALLENGE_MSG cS_CHALLENGE_MSG = ChallengeDataService.CS_CHALLENGE_MSG.CS_CHALLENGE_MSG_CHALLENGE;
                // A flag of exactly 1 selects the CHALLENGE_TWO message; any other value keeps the
                // single challenge message.
                if (IsTwo == 1)
                {
                    cS_CHALLENGE_MSG = ChallengeDataService.CS_CHALLENGE_MSG.CS_CHALLENGE_MSG_CHALLENGE_TWO;
                }
                // A request goes out only when the army has a non-empty UID and the challenge data
                // service is running; ChallengeType comes from the constructor's parse.
                if (item != null && item.army != null && !string.IsNullOrEmpty(item.army.strUID) &&
                    API.DataService.StateRunning<ChallengeDataService>())
                {
                    ChallengeDataService chaService = API.DataService.Get<ChallengeDataService>();
                    if (chaService != null)
                    {
                        chaService.TryChallenge(item.army.strUID, ChallengeType, cS_CHALLENGE_MSG, string.Empty);
                    }
                }
            }
        }


        /// <summary>
        /// Releases the parameter store and closes both army-choice panels. It then calls ShowPart
        /// on the main panel if that panel is running, or opens it otherwise.
        /// </summary>
        public override void Destroy()
        {
            data.Destroy();
            API.UIService.Close<ChooseArmyPanelService>();
            API.UIService.Close<ChooseArmySurePanelService>();
            if (API.UIService.StateRunning<MainPanelService>())
            {
                API.UIService.Get<MainPanelService>().ShowPart();
            }
            else
            {
                API.UIService.OpenGround<MainPanelService>();
            }
        }
    }

    /// <summary>
    /// 内部城市
    /// </summary>
    public class ChooseArmyLogicInnerCity : ChooseArmyLogicBase
    {
        /// <summary>
        /// Uses the base parse, which supplies RegionID and strCityUID only for an inner-city
        /// combat march.
        /// </summary>
        public ChooseArmyLogicInnerCity(VarStore varStore) : base(varStore)
        {
        }

        /// <summary>
        /// Builds a CM_CHANGE_CITY message in fixed order: the constant 1, the target region id,
        /// the army UID, then the destination city UID.
        /// </summary>
        public override void OnSendChooseArmy(VarStore varStore)
        {
            if (varStore != null)
            {
                ArmyItem item = varStore.GetObject(0) as ArmyItem;
                VarStore vsvs = VarStore.CreateVarStore();
                vsvs.AddInt(1);         // 迁移-城市id
                vsvs.AddInt(RegionID);  // 目标地块id
                if (item != null && item.army != null)
                {
                    vsvs.AddString(item.army.strUID);
                }
                else
                {
                    // Keeps the four-field layout intact when no army was chosen, so the city UID
                    // stays in the fourth slot.
                    vsvs.AddString(string.Empty);
                }// 部队ID
                vsvs.AddString(strCityUID); // 进驻军城ID
                Helper.Net.SendCustom(NetMsgDefine.CM_CHANGE_CITY, vsvs);
            }

            // The main panel is started even when varStore is null and nothing was sent.
            API.UIService.Start<MainPanelService>();
        }

        /// <summary>
        /// Only releases the stored parameters; no panels are closed here.
        /// </summary>
        public override void Destroy()
        {
            data.Destroy();
        }
    }
}

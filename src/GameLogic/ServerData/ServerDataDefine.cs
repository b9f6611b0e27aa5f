/*
 * Client-side records for armies, generals and material cards, filled from server view objects
 * through property queries keyed by name. Each DataView subclass overrides ReadItemData, which
 * receives an item, a view object and its index, and copies the properties into the item.
 * ArmyInfoDataView delegates this to ArmyInfo.SetDate, while the general and material views copy
 * the fields themselves. ArmyInfo derives some values when they are read: Status combines bit
 * flags with end timestamps checked against server time, and GetMoveStatus overrides the stored
 * move state when the army sits on an unlock point. GeneralDataView adds lookups over its loaded
 * data, registering a callback in its constructor and removing it in Destory.
 */
using UnityEngine;
using Civilization.Core.Net;
using System;
using System.Collections.Generic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;
namespace Civilization.GameLogic.ServerData
{
    #region ArmyInfo
    /// <summary>
    /// 军队信息
    /// </summary>
    public class ArmyInfo
    {
        /// <summary>
        /// Copies every army property from the server view object into the backing fields, by
        /// property name. The map Z coordinates (ReturnZ, CurPosZ and SingularytyZ) go into the Y
        /// fields, so nReturnY, nCurPosY and SingularytyY hold Z-axis values.
        /// ArmyInfoDataView.ReadItemData calls this only when the view object is non-null.
        /// </summary>
        public void SetDate(ClientNet.IGameViewObj viewObj)
        {
            viewObj.QueryPropString("UniqueID", ref _strUID);
            viewObj.QueryPropInt("Capacity", ref _Capacity);
            viewObj.QueryPropInt("ContainerPos", ref _ContainerPos);
            viewObj.QueryPropString("Config", ref _Config);
            viewObj.QueryPropInt("MoveStatus",ref _MoveStatus);
            viewObj.QueryPropInt("Status",ref _Status);
            viewObj.QueryPropFloat("Speed",ref _fSpeed);
            viewObj.QueryPropInt("Formation",ref _nFormationID);
            viewObj.QueryPropString("CityUID", ref _strCityUID);
            viewObj.QueryPropInt("TotalCount", ref _nSoldiers);
            viewObj.QueryPropInt("SoldierCountMax", ref _nSoldiersMax);
            viewObj.QueryPropString("ChiefUID", ref _generalUID);
            // PosCityName is read as a wide string into a local and passed through
            // API.UITools.GetCityName before it is stored. The strPosCityName getter then applies
            // ChatDataTool.ProcessBuildName on every read, so the name is transformed twice
            // between the server and the caller.
            string strPosCityName = string.Empty;
            viewObj.QueryPropStringW("PosCityName", ref strPosCityName);
            this._strPosCityName = API.UITools.GetCityName(strPosCityName);
            viewObj.QueryPropInt("ReturnX", ref _nReturnX);
            viewObj.QueryPropInt("ReturnZ", ref _nReturnY);
            viewObj.QueryPropInt("CanWithdraw", ref _nCanWithdraw);
            // IsOnUnlock is stored in nOnUnlock, which GetMoveStatus checks before it looks at
            // _MoveStatus.
            viewObj.QueryPropInt("IsOnUnlock", ref nOnUnlock);
            viewObj.QueryPropInt("CurPosX", ref _nCurPosX);
            viewObj.QueryPropInt("CurPosZ", ref _nCurPosY);
            viewObj.QueryPropInt64("ArmyHurtTime",ref _nArmyHurtTime );
            viewObj.QueryPropInt64("ArmyTiredToTime", ref _nArmyTiredToTime);
            viewObj.QueryPropInt64("BuildTime", ref _ArmyBeginBuildTime);
            viewObj.QueryPropInt64("BuildFinishTime", ref _ArmyFinishBuildTime);
            viewObj.QueryPropInt("ArmyPos", ref _armyPos);
            viewObj.QueryPropInt64("PredictTime", ref _PredictTime);
            viewObj.QueryPropInt("TradeHouseSrcID",ref _TradeHouseSrcID);
            viewObj.QueryPropInt("SingularytyX", ref _SingularytyX);
            viewObj.QueryPropInt("SingularytyZ", ref _SingularytyY);
            viewObj.QueryPropFloat("SingularityValue", ref _SingularityValue);
            viewObj.QueryPropInt("TradeHouseTalkSrcTradeID", ref _TradeHouseTalkSrcTradeID);
            viewObj.QueryPropInt("TradeHouseTalkDstTradeID", ref _TradeHouseTalkDstTradeID);
            viewObj.QueryPropInt("TradeHouseTalkTaskID", ref _TradeHouseTalkTaskID);
            viewObj.QueryPropString("TradeHouseTalkTaskReturnPos", ref _TradeHouseTalkTaskReturnPos);
        }
        /// <summary>
        /// Fills only the identity, owning city, general and status timing of an army, with no view
        /// object involved; every other field keeps its current value. The status enum's integer
        /// value is stored as-is in _Status, and the Status getter later reads that value as bit
        /// flags.
        /// </summary>
        public void SetTempData(string armyUID,string campGenUID,string cityUID,ARMY_STATIC_STATUS status ,long hurtTime ,long tiredTime)
        {
            this._strUID = armyUID;
            this._generalUID = campGenUID;
            this._Status = (int)status;
            this._nArmyHurtTime = hurtTime;
            this._nArmyTiredToTime = tiredTime;
            this._strCityUID = cityUID;
        }
        public const float ArmyCostPower = 20; //军队造价系数 
        /// <summary>
        /// 军队唯一ID
        /// </summary>
        public string strUID
        {
            get { return _strUID; }
        }
        private string _strUID;
     
        private int _MoveStatus = 0;//状态

        /// <summary>
        /// Raw server bitmask: bit 1 marks tired and bit 2 marks hurt, and each counts only while
        /// its matching end timestamp is still in the future.
        /// </summary>
        private int _Status;
        /// <summary>
        /// Derives one status from the bitmask and the two end times, comparing against
        /// API.GameTime.GetServerTimestamp on every read, so the result can change without new
        /// server data. When both conditions are active, the one that lasts longer wins. Example:
        /// _Status 6 (bits 1 and 2), tired until 1000, hurt until 900. At time 800 both hold and
        /// 1000 &gt; 900 gives TIRED. At 950 only tired holds. At 1000 neither holds and NULL is
        /// returned.
        /// </summary>
        public ARMY_STATIC_STATUS Status
        {
            get
            {
                bool bTired = Convert.ToBoolean((_Status >> 0) & 1);
                // Bit 1 counts only while _nArmyTiredToTime is still ahead of server time; once
                // that time has passed, the flag reads false even though the bit is set.
                bool bInjured = Convert.ToBoolean((_Status >> 1) & 1)
                    && _nArmyTiredToTime > API.GameTime.GetServerTimestamp;//疲劳状态是否持续（

                // Bit 2 is gated the same way by _nArmyHurtTime, so an expired hurt time hides the
                // flag.
                bool bHurt = Convert.ToBoolean((_Status >> 2) & 1)
                    && _nArmyHurtTime > API.GameTime.GetServerTimestamp;   //受伤状态是否持续（

                if (bInjured && bHurt)
                {
                    // Equal end times fail this strict comparison and fall through to HURT.
                    if (_nArmyTiredToTime > _nArmyHurtTime)
                        return ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_TIRED;
                    else
                        return ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_HURT;
                }
                else if (bInjured)
                {
                    return ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_TIRED;
                }
                else if (bHurt)
                {
                    return ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_HURT;
                }
                else
                {
                    return ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_NULL;
                }
            }
        }
       
        /// <summary>
        /// 移动速度(速度乘以总的兵力人数)
        /// </summary>
        private float _fSpeed;
        public float Speed
        {
            get { return _fSpeed; }
        }

        /// <summary>
        /// 部队编制类型 ARMY_FORMATION_TYPE
        /// </summary>
        private int _nFormationID;
        public int nFormationID
        {
            get { return _nFormationID; }
        }

        /// <summary>
        /// 所在城市的ID
        /// </summary>
        private string _strCityUID;
        public string strCityUID
        {
            get { return _strCityUID; }
        }

        /// <summary>
        /// 停驻的位置名字，如果玩家在采集就是城池的名字，出征就是玩家的名字
        /// </summary>
        private string _strPosCityName;
        public string strPosCityName
        {
            get { return API.ChatDataTool.ProcessBuildName(_strPosCityName); }
        }

        /// <summary>
        /// 返回目城池路径坐标点
        /// </summary>
        private int _nReturnX;
        public int nReturnX
        {
            get { return _nReturnX; }
        }
        private int _nReturnY;
        public int nReturnY
        {
            get { return _nReturnY; }
        }

        /// <summary>
        /// 当前兵力
        /// </summary>
        private int _nSoldiers;
        public int nSoldiers
        {
            get { return _nSoldiers; }
        }

        /// <summary>
        /// 最大兵力
        /// </summary>
        private int _nSoldiersMax;
        public int nSoldiersMax
        {
            get { return _nSoldiersMax; }
        }

        /// <summary>
        /// 统领武将的唯一ID
        /// </summary>
        private string _generalUID;
        public string generalUID
        {
            get { return _generalUID; }
        }

        /// <summary>
        /// 部队是否可以撤回,当该随原来驻防的城池攻打别的玩家时，不能原行撤回
        /// </summary>
        private int _nCanWithdraw;
        public int nCanWithdraw
        {
            get { return _nCanWithdraw; }
        }

        /// <summary>
        /// 当前位置坐标
        /// </summary>
        private int _nCurPosX;
        public int nCurPosX
        {
            get { return _nCurPosX; }
        }

        private int _nCurPosY;
        public int nCurPosY
        {
            get { return _nCurPosY; }
        }



        /// <summary>
        /// 受伤时间
        /// </summary>
        private long _nArmyHurtTime;
        public long ArmyHurtTime
        {
            get { return _nArmyHurtTime; }
        }

        /// <summary>
        /// 疲劳时间
        /// </summary>
        private long _nArmyTiredToTime;
        public long ArmyTiredToTime
        {
            get { return _nArmyTiredToTime; }
        }

        /// <summary>
        /// 开始建造时间
        /// </summary>
        private  long _ArmyBeginBuildTime;
        public  long ArmyBeginBuildTime
        {
            get { return _ArmyBeginBuildTime; }
        }

        private  long _ArmyFinishBuildTime;
        public  long ArmyFinishBuildTime
        {
            get { return _ArmyFinishBuildTime; }
        }

        /// <summary>
        /// When nOnUnlock equals IFALSE.TRUE, the army is reported as marching whatever _MoveStatus
        /// holds. Otherwise the raw int is cast to ARMY_DYNAMIC_STATUS without a range check, so an
        /// unknown server value produces an unnamed enum value.
        /// </summary>
        public ARMY_DYNAMIC_STATUS GetMoveStatus()
        {
            if (nOnUnlock == (int)IFALSE.TRUE)
                return ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_MARCH;// 如果驻扎在解锁地，说明已经占领了，占领的部队应该返回

            return (ARMY_DYNAMIC_STATUS)_MoveStatus;				// 部队行军走 足 行军模式
        }

        int nOnUnlock;

        private int _armyPos;//军队位置状态，当在要塞时有值，其他状态下没有值
        public ARMY_POS ArmyPos
        {
            get { return (ARMY_POS)_armyPos; }
        }

        private long _PredictTime;
        public long PredictTime
        {
            get { return _PredictTime; }
        }
        /// <summary>
		/// 商船对应的商港的一个封装
		/// 写到ArmyInfo里是为明了
		/// </summary>
		public int _TradeHouseSrcID;
        public int TradeHouseSrcID
        {
            get { return _TradeHouseSrcID; }
        }

		//寻找目标地点(玩家采矿地点)X、Z

        /// <summary>
        /// 奇点位置X
        /// </summary>
		public int _SingularytyX;
        public int SingularytyX
        {
            get { return _SingularytyX; }
        }

        /// <summary>
        /// 奇点位置Y
        /// </summary>
		public int _SingularytyY;
        public int SingularytyY
        {
            get { return _SingularytyY; }
        }

        /// <summary>
        /// 奇点位置Y能量
        /// </summary>
		public float _SingularityValue;
        public float SingularityValue
        {
            get { return _SingularityValue; }
        }

		/// <summary>
		/// 交易来源ID
		/// </summary>
		public int _TradeHouseTalkSrcTradeID;
        public int TradeHouseTalkSrcTradeID
        {
            get { return _TradeHouseTalkSrcTradeID; }
        }
		
		/// <summary>
		/// 交易目标ID
		/// </summary>
		public int _TradeHouseTalkDstTradeID;
        public int TradeHouseTalkDstTradeID
        {
            get { return _TradeHouseTalkDstTradeID; }
        }

		/// <summary>
		/// 任务ID
		/// </summary>
		public int _TradeHouseTalkTaskID;
        public int TradeHouseTalkTaskID
        {
            get { return _TradeHouseTalkTaskID; }
        }

		/// <summary>
		/// 当前这份走过来的城主ID，也就是目标城主ID
		/// </summary>
		public string _TradeHouseTalkTaskReturnPos;
        public string TradeHouseTalkTaskReturnPos
        {
            get { return _TradeHouseTalkTaskReturnPos; }
        }

        /// <summary>
        /// These three values are filled in SetDate from Capacity, ContainerPos and Config. Their
        /// public backing fields sit just below.
        /// </summary>
        public int Capacity { get { return _Capacity; } }
        public int ContainerPos { get { return _ContainerPos; } }
        public string Config { get { return _Config; } }
        public int _Capacity;
        public int _ContainerPos;
        public string _Config;
    }
    #endregion

    #region ArmyInfoDataView
    /// <summary>
    /// 军队数据
    /// </summary>
    public class ArmyInfoDataView : DataView<ArmyInfo>
    {
        public ArmyInfoDataView()
            : base(2)
        {
        }
        /// <summary>
        /// Hands each incoming army object to ArmyInfo.SetDate. A null view object leaves the item
        /// untouched, and objIndex is not recorded on ArmyInfo.
        /// </summary>
        protected override void ReadItemData(ArmyInfo item, ClientNet.IGameViewObj viewObj, int objIndex)
        {

            if (viewObj != null)
            {
                item.SetDate(viewObj);
            }
        }
    }
    #endregion

    /// <summary>
    /// Plain data record holding a type, level and index together with a lock-state value from
    /// State.
    /// </summary>
    public class Soldier
    {
        public enum State
        {
            Condition = 0, //准备状态
            Lock = 1, //锁定
            UnLock = 2, //解锁
        };

        public int type;
        public State state;
        public int level;
        public int index;
    }

    #region GeneralDataView

    /// <summary>
    /// 将军数据
    /// </summary>
    public class GeneralDataView : DataView<General>
    {
        /// <summary>
        /// Registers OnGeneralDataViewChange with the base view at construction. Destory removes
        /// the same method, so the two calls must stay paired if the handler is renamed or
        /// replaced.
        /// </summary>
        public GeneralDataView()
            : base(1)
        {
            RegistCallback(OnGeneralDataViewChange);
        }

        private void OnGeneralDataViewChange(ViewMode mode, DataView<General> view, General item, int obj_index = -1)
        {
        }

        /// <summary>
        /// 获取指定武将的同名や进阶武将
        /// </summary>
        /// <param name="mine">武将</param>
        /// <returns></returns>
        public List<General> GetAdvanceGenerals(General mine)
        {
            List<General> gens = new List<General>();
            foreach (var item in this.Data)
            {
                if (item.Value.nCharacterSuitID == mine.nCharacterSuitID &&
                    !item.Value.strUID.Equals(mine.strUID))
                {
                    gens.Add(item.Value);
                }
            }
            return gens;
        }

        /// <summary>
        /// Linear search for the general whose objIndex, stored by ReadItemData, equals pos.
        /// Returns the first match in Data's enumeration order, or null if no general has that
        /// index.
        /// </summary>
        public General GetGeneralByPos(int pos)
        {
            foreach (var item in this.Data)
            {
                if (item.Value.objIndex == pos)
                {
                    return item.Value;
                }
            }
            return null;
        }

        public override void Clear()
        {
            base.Clear();
        }

        public override void Destory()
        {
            // Mirrors the RegistCallback in the constructor and runs before the base teardown.
            UnRegistCallback(OnGeneralDataViewChange);
            base.Destory();
        }

        /// <summary>
        /// Copies a general's attributes from the view object; a null object leaves the item
        /// unchanged, including objIndex and InGeneralData. Stats are read as the current value
        /// plus Init/Add/Mul components exactly as the server sends them, and no derived values are
        /// computed here.
        /// </summary>
        protected override void ReadItemData(General item, ClientNet.IGameViewObj viewObj, int objIndex)
        {
            if (viewObj != null)
            {
                viewObj.QueryPropInt("Level", ref item.nLevel);
                viewObj.QueryPropString("UniqueID", ref item.strUID);
                viewObj.QueryPropString("ArmyUID", ref item.strArmyID);
                viewObj.QueryPropString("Config", ref item.strID);
                viewObj.QueryPropInt("SoldierType", ref item.nSoldier);
                viewObj.QueryPropFloat("Atk", ref item.Attack);
                viewObj.QueryPropFloat("Def", ref item.Defense);
                viewObj.QueryPropFloat("Develop", ref item.Develop);
                viewObj.QueryPropFloat("Policy", ref item.Policy);
                viewObj.QueryPropInt("GrowthAddID", ref item.nGrowthAddID);
                viewObj.QueryPropFloat("Stamina", ref item.nStamina);
                viewObj.QueryPropInt("MaxStamina", ref item.nMaxStamina);
                viewObj.QueryPropInt64("Exp", ref item.lExp);
                viewObj.QueryPropInt64("MaxExp", ref item.lMaxExp);
                viewObj.QueryPropInt("SoldierCount", ref item.nCurSoldiers);
                viewObj.QueryPropInt("SoldierCountMax", ref item.nMaxSoldiers);
                viewObj.QueryPropInt("Color", ref item.nColor);
                viewObj.QueryPropInt("Stage", ref item.nStage);
                viewObj.QueryPropInt("ArmyPos", ref item.nArmyIndex);
                viewObj.QueryPropString("FormationID", ref item.strFormationID);
                viewObj.QueryPropFloat("Cost", ref item.Cost); //造价
                viewObj.QueryPropInt64("RecruitEndTime", ref item.lRecruitTime);  //招募完成时间
                //武力
                viewObj.QueryPropFloat("AtkInit", ref item.AtkInit);
                viewObj.QueryPropFloat("AtkAdd", ref item.AtkAdd);
                viewObj.QueryPropFloat("AtkMul", ref item.AtkMul);

                //智力
                viewObj.QueryPropFloat("DefInit", ref item.DefInit);
                viewObj.QueryPropFloat("DefAdd", ref item.DefAdd);
                viewObj.QueryPropFloat("DefMul", ref item.DefMul);

                //政治
                viewObj.QueryPropFloat("PolicyInit", ref item.PolicyInit);
                viewObj.QueryPropFloat("PolicyAdd", ref item.PolicyAdd);

                //统御力
                viewObj.QueryPropFloat("DevelopInit", ref item.DevelopInit);
                viewObj.QueryPropFloat("DevelopAdd", ref item.DevelopAdd);

                viewObj.QueryPropFloat("SubAttack", ref item.SubAttack);
                viewObj.QueryPropFloat("SubAttackInit", ref item.SubAttackInit);
                viewObj.QueryPropFloat("SubAttackAdd", ref item.SubAttackAdd);
                viewObj.QueryPropFloat("SubDef", ref item.SubDef);
                viewObj.QueryPropFloat("SubDefInit", ref item.SubDefInit);
                viewObj.QueryPropFloat("SubDefAdd", ref item.SubDefAdd);

                viewObj.QueryPropFloat("SubHit", ref item.SubHit);
                viewObj.QueryPropFloat("SubHitInit", ref item.SubHitInit);
                viewObj.QueryPropFloat("SubHitMul", ref item.SubHitMul);
                viewObj.QueryPropFloat("SubHitAdd", ref item.SubHitAdd);
                viewObj.QueryPropFloat("SubDodge", ref item.SubDodge);
                viewObj.QueryPropFloat("SubDodgeInit", ref item.SubDodgeInit);
                viewObj.QueryPropFloat("SubDodgeAdd", ref item.SubDodgeAdd);
                viewObj.QueryPropFloat("SubDodgeMul", ref item.SubDodgeMul);

                viewObj.QueryPropFloat("SubCrit", ref item.SubCrit);
                viewObj.QueryPropFloat("SubCritInit", ref item.SubCritInit);
                viewObj.QueryPropFloat("SubCritAdd", ref item.SubCritAdd);
                viewObj.QueryPropFloat("SubCritMul", ref item.SubCritMul);
                viewObj.QueryPropFloat("SubCritDamage", ref item.SubCritDamage);
                viewObj.QueryPropFloat("SubCritDamageInit", ref item.SubCritDamageInit);
                viewObj.QueryPropFloat("SubCritDamageAdd", ref item.SubCritDamageAdd);
                viewObj.QueryPropFloat("SubCritDamageMul", ref item.SubCritDamageMul);

                viewObj.QueryPropFloat("SubCritDef", ref item.SubCritDef);
                viewObj.QueryPropFloat("SubCritDefInit", ref item.SubCritDefInit);
                viewObj.QueryPropFloat("SubCritDefAdd", ref item.SubCritDefAdd);
                viewObj.QueryPropFloat("SubCritDefMul", ref item.SubCritDefMul);

                viewObj.QueryPropFloat("AtkResAdd", ref item.AtkResAdd);
                viewObj.QueryPropFloat("DefResAdd", ref item.DefResAdd);
                viewObj.QueryPropFloat("DevelopResAdd", ref item.DevelopResAdd);

                viewObj.QueryPropFloat("PolicyResAdd", ref item.PolicyResAdd);//政治资源加成

                viewObj.QueryPropInt("AssistLevel", ref item.AJLevel);//武将军师内政等级
                viewObj.QueryPropInt64("AssistExp", ref item.AJExp);//武将军师经验
                // Enum-typed fields are first read into a local int, because the query takes an
                // int by reference, and then cast. AssistJob, CurOfficer, SumState and AJState all
                // work this way, and each ends up as enum value 0 if the query leaves its local
                // unwritten.
                int AssistJob = 0;
                viewObj.QueryPropInt("AssistJob", ref AssistJob);
                item.AssistJob = (HeroAssistDef.AssistJobType)AssistJob;//武将军师内政的类型（经济 农业）

                int CurOfficer = 0;
                viewObj.QueryPropInt("CurOfficer", ref CurOfficer);
                item.CurOfficer = (HeroAssistDef.OfficerType)CurOfficer;//武将军师字符（将员 内政）

                int sumState = 0;
                viewObj.QueryPropInt("SumState", ref sumState);
                item.SumState = (HeroAssistDef.SumState)sumState;//武将军师状态（空闲 任职 锁定）

                viewObj.QueryPropInt("CurEventID", ref item.CurEventID);//当前事件
                viewObj.QueryPropInt64("EndEventTime", ref item.EndEventTime);//结束时间

                int eState = 0;
                viewObj.QueryPropInt("AJState", ref eState);
                item.AJState = (General.AJStateEnum)eState;//武将内政军师状态
                viewObj.QueryPropString("AJ_EndInfo", ref item.AJEndInfo);//武将内政军师发生事件的时候 是否完成的信息
                viewObj.QueryPropString("AJGiftInfo", ref item.AJGiftInfo);//武将内政军师通过事件获得的奖励信息
                viewObj.QueryPropInt("AJAddAssistExp", ref item.AJAddAJExp);//武将内政军师通过事件获得的奖励加军师经验信息
                viewObj.QueryPropInt("AJAddExp", ref item.AJAddHeroExp);//武将内政军师通过事件获得的奖励加武将经验信息
                viewObj.QueryPropInt("AJAddCityStable", ref item.AJAddCityStable);//武将内政军师通过事件获得的奖励加稳定度大小
                viewObj.QueryPropInt("AJAddCityBoom", ref item.AJAddCityBoom);//武将内政军师通过事件获得的奖励加繁荣度大小

                // Skill arrives as a colon-separated pair; for example, "S10:3" gives strSkill
                // "S10" and skillLevel 3. Empty parts are dropped, parts after the second are
                // ignored, and with fewer than two parts both fields keep their previous values. A
                // level that is not a number is parsed with 0 as the fallback.
                string skill = string.Empty;
                viewObj.QueryPropString("Skill", ref skill);

                string[] data = API.StringHelper.Split(skill, ':', StringSplitOptions.RemoveEmptyEntries);
                if (data != null && data.Length >= 2)
                {
                    item.strSkill = data[0];
                    item.skillLevel = API.StringHelper.IntParse(data[1], 0);
                }
                viewObj.QueryPropInt64("HurtTime", ref item.lHurtTime);
                viewObj.QueryPropInt64("TiredToTime", ref item.lTiredToTime);
                viewObj.QueryPropString("WakedSkill", ref item.strWakedSkill);
                viewObj.QueryPropInt("CharacterSuitID", ref item.nCharacterSuitID);
                viewObj.QueryPropInt("SoldierLvType", ref item.nSoldierLvType);
                viewObj.QueryPropInt("ProtectState", ref item.ProtectState);
                viewObj.QueryPropInt("TalentPoint", ref item.TalentPoint);
                viewObj.QueryPropInt("AllTalentPoint", ref item.AllTalentPoint);

                viewObj.QueryPropFloat("SiegeRatio", ref item.SiegeRatio);//破坏城门能力
                viewObj.QueryPropFloat("SiegeRatioInit", ref item.SiegeRatioInit);
                viewObj.QueryPropFloat("SiegeRatioMul", ref item.SiegeRatioMul);
                viewObj.QueryPropFloat("SiegeRatioMul2", ref item.SiegeRatioMul2);
                viewObj.QueryPropInt("BreachLevel", ref item.BreachLevel);//武将破坏能力	

                // Set last, and only for non-null objects: objIndex is the value GetGeneralByPos
                // matches on. InGeneralData is set true only on this path;
                // MaterialDataView.ReadItemData does not set it.
                item.objIndex = objIndex;
                item.InGeneralData = true;
            }

        }
    }


    #endregion

    /// <summary>
    /// 材料卡数据
    /// </summary>
    public class MaterialCard : General
    {
        /// <summary>
        /// 这个开源卡在container中的位置
        /// </summary>
        public int obj_index;

        public MaterialCard() : base() { }

        /// <summary>
        /// Builds a card from hero info through General's constructor, then stores amount in
        /// nAmount. bHandBook, nLevel and soldierLvType are forwarded unchanged.
        /// </summary>
        public MaterialCard(HeroInfo info, int amount, bool bHandBook = true, int nLevel = 1, int soldierLvType = 0)
            : base(info, bHandBook, nLevel, soldierLvType)
        {
            this.nAmount = amount;
        }

        /// <summary>
        /// Merges static item config into a card. nCardType is always overwritten from ItemType,
        /// while suit, color and icon are filled only when they are still at their defaults (0 or
        /// empty), so values already read from the server take precedence. Example: nColor 3 stays
        /// 3, while nColor 0 becomes fHeroInfo.Color. Because 0 counts as unset, a real server
        /// value of 0 is replaced as well.
        /// </summary>
        public void SetConfigData(DSuperItemInfo fHeroInfo)
        {
            this.nCardType = (HeroManager.Card_Type)fHeroInfo.ItemType;

            if (this.nCharacterSuitID == 0)
                this.nCharacterSuitID = fHeroInfo.CharacterSuitID;

            if (this.nColor == 0)
                this.nColor = fHeroInfo.Color;

            if (string.IsNullOrEmpty(this.strPicID))
                this.strPicID = fHeroInfo.IconPic;
        }

    }


    #region MaterialDataView

    /// <summary>
    /// 材料卡数据
    /// </summary>
    public class MaterialDataView : DataView<MaterialCard>
    {
        /// <summary>
        /// Calls QueryData in the constructor, which the army and general views here do not do.
        /// </summary>
        public MaterialDataView()
            : base(3)
        {
            QueryData();
        }

        /// <summary>
        /// Reads a reduced set of General fields plus Name and Amount. The container index goes
        /// into obj_index and the inherited objIndex is left unset. TiredToTime, the sub-stat and
        /// assist properties, and InGeneralData are not touched here.
        /// </summary>
        protected override void ReadItemData(MaterialCard item, ClientNet.IGameViewObj viewObj, int objIndex)
        {
            if (viewObj != null)
            {
                item.obj_index = objIndex;
                viewObj.QueryPropInt("Level", ref item.nLevel);
                // Name is read as a wide string; the general view does not read Name at all.
                viewObj.QueryPropStringW("Name", ref item.strName);
                viewObj.QueryPropString("UniqueID", ref item.strUID);
                viewObj.QueryPropString("ArmyUID", ref item.strArmyID);
                viewObj.QueryPropString("Config", ref item.strID);
                viewObj.QueryPropInt("SoldierType", ref item.nSoldier);
                viewObj.QueryPropFloat("Atk", ref item.Attack);
                viewObj.QueryPropFloat("Def", ref item.Defense);
                viewObj.QueryPropFloat("Develop", ref item.Develop);
				viewObj.QueryPropFloat("Policy", ref item.Policy);
				viewObj.QueryPropInt("GrowthAddID", ref item.nGrowthAddID);
                viewObj.QueryPropFloat("Stamina", ref item.nStamina);
                viewObj.QueryPropInt("MaxStamina", ref item.nMaxStamina);
                viewObj.QueryPropInt64("Exp", ref item.lExp);
                viewObj.QueryPropInt64("MaxExp", ref item.lMaxExp);
                viewObj.QueryPropInt("SoldierCount", ref item.nCurSoldiers);
                viewObj.QueryPropInt("SoldierCountMax", ref item.nMaxSoldiers);
                viewObj.QueryPropInt("Color", ref item.nColor);
                viewObj.QueryPropInt("Stage", ref item.nStage);
                viewObj.QueryPropInt("ArmyPos", ref item.nArmyIndex);
                viewObj.QueryPropString("FormationID", ref item.strFormationID);
                viewObj.QueryPropFloat("Cost", ref item.Cost); //造价

                string skill = string.Empty;
                viewObj.QueryPropString("Skill", ref skill);
                // Uses the same colon-split skill parsing as GeneralDataView: fewer than two parts
                // leaves strSkill and skillLevel unchanged.
                string[] data = API.StringHelper.Split(skill, ':', StringSplitOptions.RemoveEmptyEntries);
                if (data != null && data.Length >= 2)
                {
                    item.strSkill = data[0];
                    item.skillLevel = API.StringHelper.IntParse(data[1], 0);
                }
                viewObj.QueryPropInt64("HurtTime", ref item.lHurtTime);
                viewObj.QueryPropString("WakedSkill", ref item.strWakedSkill);
                viewObj.QueryPropInt("CharacterSuitID", ref item.nCharacterSuitID);
                viewObj.QueryPropInt("SoldierLvType", ref item.nSoldierLvType);
                viewObj.QueryPropInt("ProtectState", ref item.ProtectState);
                // Overwrites nAmount, which the MaterialCard constructor also sets, with the
                // server value on each read.
                viewObj.QueryPropInt("Amount", ref item.nAmount);
            }
        }
    }

    #endregion
}

/*
 * Keeps the player's generals (heroes) and the history of cards they have owned, and answers
 * queries about them for the UI and other services. Create builds the general data view and the
 * card history record. Start registers change callbacks, queries both, and subscribes three server
 * custom messages; Stop undoes this and drops every cached card list. Roster queries read the live
 * view, while the catalog lists (handbook, material book, soldier sub-class, draw preview) are
 * built from config serializers and cached in fields. The red-point checks compare config costs
 * with amounts from CapitalService and MaterialInfoService.
 */
using System;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.Core.Net;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using System.Collections.Generic;
using UnityEngine;
using Civilization.Lanuch.Utils;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Other code reaches this service through API.DataService.Get&lt;GeneralInfoService&gt;().
    /// GetHeros and HasGenOrOrEvoByID fetch the instance the same way, not through this.
    /// </summary>
    public class GeneralInfoService : BaseService
    {
        //武将帅选枚举
        public enum General_Filter
        {
            /// <summary>
            /// Values count up from ALL = 0, so SOLDIER0 is 1, SOLDIER2 is 3 and COLOR6 is 7.
            /// COLOR5 is declared before COLOR4, so the numeric values do not follow the digits in
            /// the names.
            /// </summary>
            ALL = 0,  //全部
            SOLDIER0,//步兵
            SOLDIER1,//骑兵
            SOLDIER2,//弓兵            
            COLOR5,//攻击型
            COLOR4,//统帅型
            COLOR3,//防御型
            COLOR6, //中立型
        }

        //武将帅选属性
        public class HeroFilterClass
        {
            /// <summary>
            /// Each array is an OR list for one criterion, and GetHerosByFilter joins the four
            /// criteria with AND. A null or empty array makes that criterion pass for every
            /// general.
            /// </summary>
            public General.SoldierType[] soldierTypeArr = null;
            public int[] colorArr = null;
            public General_State_Filter[] generalStateFilterArr = null;
            public HeroAssistDef.AssistJobType[] assiteJobFilterArr = null;

            /// <summary>
            /// Stores the caller's arrays by reference without copying them, so editing those
            /// arrays later changes what this filter matches.
            /// </summary>
            public HeroFilterClass(General.SoldierType[] s, int[] c, General_State_Filter[] g, HeroAssistDef.AssistJobType[] a)
            {
                this.soldierTypeArr = s;
                this.colorArr = c;
                this.generalStateFilterArr = g;
                this.assiteJobFilterArr = a;
            }

            /// <summary>
            /// Wraps each single value in a one-element array. With the defaults, the state entry
            /// NONE falls into the default case of the state switch and the job entry AJT_NONE is a
            /// wildcard, so both criteria pass for every general.
            /// </summary>
            public HeroFilterClass(General.SoldierType s, int c, General_State_Filter g = General_State_Filter.NONE, HeroAssistDef.AssistJobType a = HeroAssistDef.AssistJobType.AJT_NONE)
            {
                this.soldierTypeArr = new General.SoldierType[] { s };
                this.colorArr = new int[] { c };
                this.generalStateFilterArr = new General_State_Filter[] { g };
                this.assiteJobFilterArr = new HeroAssistDef.AssistJobType[] { a };
            }
        }

        /// <summary>
        /// GetHerosByFilter tests only NOARMY and InArmy. Any other value, NONE included, lets
        /// every general through the state criterion.
        /// </summary>
        public enum General_State_Filter
        {
            NONE = 0, //无过滤
            NOARMY = 1, //没部署           
            InArmy = 2, //已部署（已经纳入部队标记）(含已在策略府中设置官职状态下已出征的伏罗)
        }

        /// <summary>
        /// 物品来源
        /// </summary>
        public enum LOG_ITEM_TYPE
        {
            /// <summary>
            /// Output reasons lie between LOG_ITEM_OUTPUT_MIN and LOG_ITEM_OUTPUT_MAX (13001 to
            /// 13299), and consume reasons between 13301 and 13398, all inside LOG_ITEM_MIN to
            /// LOG_ITEM_MAX. GetHeroCardSource maps only LOG_ITEM_OUTPUT_SYSTEM_MAIL and
            /// LOG_ITEM_OUTPUT_REWARD to a panel layout.
            /// </summary>
            LOG_ITEM_MIN = 13000,

            /// <summary>
            /// 输出最小值
            /// </summary>
            LOG_ITEM_OUTPUT_MIN = 13001,

            /// <summary>
            /// 出生
            /// </summary>
            LOG_ITEM_OUTPUT_BORN = 13002,

            /// <summary>
            /// GM后台发送
            /// </summary>
            LOG_ITEM_OUTPUT_GM = 13003,

            /// <summary>
            /// 招募     
            /// </summary>
            LOG_ITEM_OUTPUT_PUB = 13004,

            /// <summary>
            /// 招募
            /// </summary>
            LOG_ITEM_OUTPUT_PUB_REWARD = 13005,

            /// <summary>
            /// 百炼购买礼包奖励
            /// </summary>
            LOG_ITEM_OUTPUT_BS_PAYGIFT_AWARD = 13006,

            /// <summary>
            /// 系统工单
            /// </summary>
            LOG_ITEM_OUTPUT_SYSTEM_MAIL = 13007,

            /// <summary>
            /// 奖励
            /// </summary>
            LOG_ITEM_OUTPUT_REWARD = 13008,

            /// <summary>
            /// 输出最大值
            /// </summary>
            LOG_ITEM_OUTPUT_MAX = 13299,

            /// <summary>
            /// 消耗最小值
            /// </summary>
            LOG_ITEM_CONSUME_MIN = 13301,

            /// <summary>
            /// 英雄突破
            /// </summary>
            LOG_ITEM_CONSUME_HERO_STAGE = 13302,

            /// <summary>
            /// 英雄技能提升
            /// </summary>
            LOG_ITEM_CONSUME_HERO_SKILL_UP = 13303,

            /// <summary>
            /// 英雄解锁
            /// </summary>
            LOG_ITEM_CONSUME_HERO_UNLOCK = 13304,

            /// <summary>
            /// 英雄兵种升级
            /// </summary>
            LOG_ITEM_CONSUME_HERO_TYPE_LV = 13305,

            /// <summary>
            /// 英雄经验 
            /// </summary>
            LOG_ITEM_CONSUME_HERO_EXP = 13306,

            //以上增加日志类型不会影响日志解析规则               
            LOG_ITEM_CONSUME_MAX = 13398,

            LOG_ITEM_MAX = 13999

        }

        //武将协筹
        private const int PUBRECRUIT_CARD_PACK = 1;

        //材料帅选枚举
        public enum Material_Filter
        {
            /// <summary>
            /// Values run 0 to 2 in declaration order, with ADV_SOLDIER first.
            /// </summary>
            ADV_SOLDIER = 0, //兵种突破
            ADV = 1, //武将突破
            SOLDIER = 2, //兵种升级         
        }

        //碎片合成返回成功
        private const int SC_SUB_MSG_HERO_FRAGMENT_COMBIN_SUCCE = 0;
        //武将进化成功
        private const int SC_SUB_MSG_HERO_EVOLUTION_SUCCE = 0;

        /// <summary>
        /// Created in Create, hooked up and queried in Start, cleared in Stop, destroyed and set to
        /// null in Destroy. GeneralDictionary, GetGenerals and most queries guard against null.
        /// GetSoldierUpgrade, GetOtherGenerals and GetHasArmyGenerals read its Data directly, so
        /// they must only be called between Create and Destroy.
        /// </summary>
        private GeneralDataView mGeneralDataView;
        /// <summary>
        /// HistoryIDList returns this record's Data with no null check, so IsHadByID, GetHisCardID,
        /// RecordOldHistory and the preview weighting all need the record to exist.
        /// </summary>
        private HistoryHeroCardRecord mHistoryCardRecord;

        /// <summary>
        /// Lazy cache filled by GetHandBookCards. It is rebuilt whenever it is null or empty, and
        /// Stop clears it and sets it to null.
        /// </summary>
        private List<General> handbookCards = null;
        /// <summary>
        /// Lazy cache filled by GetMetialBookCards. It is rebuilt only when null, so an empty list
        /// stays cached until Stop.
        /// </summary>
        private List<General> metialBookCards = null;
        /// <summary>
        /// GetPreviewCards clears and refills this one list on every call. A list returned earlier
        /// is therefore the same object and changes with the next call.
        /// </summary>
        private List<General> previewCards = null;
        /// <summary>
        /// Per-subclass cache for GetSoldierCardsBySoldierSubClassEnum. A key is filled only on its
        /// first request and kept until Stop.
        /// </summary>
        private Dictionary<SoldierSubClassEnum, List<General>> mSoldierSubTypeDic = null;
        /// <summary>
        /// Last pack id passed to GetPreviewCards. GetPreviewBySoldierType and GetPreviewByColor
        /// reuse it, so they show the pack from the most recent GetPreviewCards call, or pack 0 if
        /// none has run since construction.
        /// </summary>
        private int mCardPackID;

        /// <summary>
        /// All setup happens in Create and Start, so the service holds no data until both have run.
        /// </summary>
        public GeneralInfoService()
        {
            
        }

        //武将卡牌数据字典
        public DictionaryEx<int, General> GeneralDictionary
        {
            // Returns the live dictionary of the view. When the view is null it returns a new
            // empty dictionary, and anything written into that one is lost.
            get
            {
                if (mGeneralDataView != null)
                    return mGeneralDataView.Data;
                else
                    return new DictionaryEx<int, General>();
            }
        }

        public List<General> GetGenerals
        {
            get
            {
                // Each access allocates a fresh list of the current values. Sorting or editing the
                // result leaves the view unchanged, and loops that read this property per index
                // build a new copy on every read.
                if (mGeneralDataView != null && mGeneralDataView.Data != null && mGeneralDataView.Data.Values != null)
                    return new List<General>(mGeneralDataView.Data.Values);
                else
                    return new List<General>();
            }
        }

        //获取当前兵数
        public long CurrentSoldiers
        {
            get
            {
                // Sums nCurSoldiers over generals with a non-empty strArmyID only. For example,
                // deployed generals with 300 and 500 soldiers plus an undeployed one with 1000
                // give 800.
                long currentSoldiers = 0;
                if (mGeneralDataView != null && mGeneralDataView.Data != null)
                {
                    foreach (var item in mGeneralDataView.Data)
                    {
                        if (item.Value != null)
                        {
                            if (!string.IsNullOrEmpty(item.Value.strArmyID))
                                currentSoldiers += item.Value.nCurSoldiers;
                        }
                    }
                }
                return currentSoldiers;
            }
        }

        //获取当前所有上阵英雄的满卒量
        public long CurrentMaxSoldiers
        {
            get
            {
                // Same walk as CurrentSoldiers but sums nMaxSoldiers, so only deployed generals
                // count toward the total capacity.
                long maxSoldiers = 0;
                if (mGeneralDataView != null && mGeneralDataView.Data != null)
                {
                    foreach (var item in mGeneralDataView.Data)
                    {
                        if (item.Value != null)
                        {
                            if (!string.IsNullOrEmpty(item.Value.strArmyID))
                                maxSoldiers += item.Value.nMaxSoldiers;
                        }
                    }
                }
                return maxSoldiers;

            }
        }

        /// <summary>
        /// Returns the live General objects of one army, in dictionary order. An empty or null UID
        /// gives an empty list.
        /// </summary>
        public List<General> GetGeneralByArmyUID(string strArmyUID)
        {
            List<General> generals = new List<General>();
            if (mGeneralDataView != null && mGeneralDataView.Data != null && !string.IsNullOrEmpty(strArmyUID))
            {
                foreach (var item in mGeneralDataView.Data)
                {
                    if (item.Value != null)
                    {
                        if (item.Value.strArmyID.Equals(strArmyUID))
                            generals.Add(item.Value);
                    }
                }
            }
            return generals;
        }

        /// <summary>
        /// Builds clones of the army's generals for an attack preview and fills two totals through
        /// ref: weight is the carry load and attackCity is the siege value. Both are reset to 0
        /// first, so the caller's earlier values never carry over.
        /// </summary>
        public List<General> GetGeneralByArmyUID(string armyUID, int attackPosX, int attackPosY, ref long weight, ref long attackCity, bool realArmy = false)
        {
            //是否攻击野外
            bool isAttackWild = false;

            // The map lookup casts the coordinates to ushort, so they are expected to be in that
            // range.
            TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)attackPosX, (ushort)attackPosY);

            if (tileInfo != null)
            {
                // The wild siege bonus applies only when the tile belongs to another owner, not to
                // the alliance, to the player or to no one, and WorldRegionService's bGoTchrough
                // returns true for the tile. If that service is not running, isAttackWild stays
                // false.
                if (tileInfo.Adscription != TileAds.GRID_BELONG_ALLIANCE && tileInfo.Adscription != TileAds.GRID_BELONG_SELF && tileInfo.Adscription != TileAds.GRID_BELONG_NULL)
                {
                    WorldRegionService region = API.DataService.StateRunning<WorldRegionService>() ? API.DataService.Get<WorldRegionService>() : null;
                    if (region != null)
                    {
                        if (region.bGoTchrough(attackPosX, attackPosY))
                        {
                            isAttackWild = true;
                        }
                        else
                        {
                            isAttackWild = false;
                        }
                    }
                }
            }

            List<General> generals = new List<General>();
            int minStamina = int.MaxValue;
            weight = 0;
            attackCity = 0;
            General general = null;
            // Each read of GetGenerals makes a new copy, so Count and the indexer here look at
            // separate lists built from the same view.
            for (int i = 0; i < GetGenerals.Count; ++i)
            {
                general = GetGenerals[i];
                if (general != null && !string.IsNullOrEmpty(general.strArmyID))
                {
                    if (general.strArmyID.Equals(armyUID))
                    {
                        if (general.nStamina < minStamina)
                            minStamina = (int)general.nStamina;

                        // Works on a clone so that overwriting the soldier count below leaves the
                        // owned general untouched.
                        General newGeneral = general.Clone();
                        newGeneral.lRecruitTime = general.lRecruitTime;
                        // realArmy true keeps the current soldier count. Otherwise the preview
                        // assumes a full unit by using nMaxSoldiers.
                        if (realArmy)
                        {
                            newGeneral.nCurSoldiers = general.nCurSoldiers;

                        }
                        else
                        {
                            newGeneral.nCurSoldiers = general.nMaxSoldiers;
                        }                      

                        //负载量
                        SoldierLvTypeInfo soldierLvTypeInfo = DSerMgr.Ins.SoldierSubTypeLvSer.GetSoldierInfoByType(newGeneral.nSoldierLvType);
                        if (soldierLvTypeInfo != null)
                        {
                            // Load is soldiers times CarryRes of the soldier level type, rounded
                            // up per general. For example, 333 soldiers with CarryRes 1.5 give
                            // 499.5, which becomes 500. A general whose level type has no config
                            // adds no load.
                            weight += (int)Math.Ceiling(newGeneral.nCurSoldiers * soldierLvTypeInfo.CarryRes);
                        }
                        //攻城量
                        int newSiegeRatio = 0;

                        if (isAttackWild)
                        {
                            // SiegeRatioMul2 is read in ten-thousandths and the product is
                            // truncated. For example, 1000 soldiers, SiegeRatioInit 0.5 and
                            // SiegeRatioMul2 2000 give 1000 × 0.5 × 0.2 = 100.
                            newSiegeRatio = (int)(newGeneral.nCurSoldiers * newGeneral.SiegeRatioInit * (newGeneral.SiegeRatioMul2 / 10000f));
                        }

                        // Base siege is rounded up and the wild bonus is added. Continuing the
                        // example, SiegeRatio 0.3 gives 300 + 100 = 400 added to attackCity.
                        int siegeRatio = (int)Math.Ceiling(newGeneral.nCurSoldiers * newGeneral.SiegeRatio) + newSiegeRatio;
                        attackCity += siegeRatio;


                        generals.Add(newGeneral);
                    }
                }
            }
            return generals;
        }

        //ArmyView中使用，根据军队FormationUID得到所有的武将士兵类型
        public List<int> GetSoldierTypeByArmyUID(string strArmyUID)
        {
            // Collects each distinct nSoldier value once, in dictionary enumeration order. An
            // empty UID gives an empty list.
            List<int> types = new List<int>();
            if (mGeneralDataView != null && mGeneralDataView.Data != null && !string.IsNullOrEmpty(strArmyUID))
            {
                foreach (var item in mGeneralDataView.Data)
                {
                    if (item.Value != null)
                    {
                        if (item.Value.strArmyID.Equals(strArmyUID))
                        {
                            if (!types.Contains(item.Value.nSoldier))
                                types.Add(item.Value.nSoldier);
                        }
                    }
                }
            }
            return types;
        }

        //判断所拥有的英雄是否有该兵种
        public bool GernalsHasSoldierType(string soldierID)
        {
            // Returns true when any owned general has a config entry whose ChangeType list maps to
            // a soldier level type, and the text of that type's SubType appears in soldierID. The
            // test is a substring match, so SubType 1 matches soldierID "12" as well as "1".
            List<General> generals = GetGenerals;
            if (generals != null && generals.Count > 0)
            {
                HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
                SoldierSubTypeLvSerializer soldierSubTypeLvSerializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
                if (soldierSubTypeLvSerializer != null && heroSerializer != null)
                {
                    foreach (var general in generals)
                    {
                        if (general != null)
                        {
                            // Generals with no hero config or with no ChangeType entries are
                            // skipped and never match.
                            HeroInfo hero = heroSerializer.GetHeroInfoByHeroId(general.strID);
                            if (hero == null)
                                continue;
                            if (hero.ChangeType == null || hero.ChangeType.Length == 0)
                            {
                                continue;
                            }
                            else
                            {
                                for (int i = 0; i < hero.ChangeType.Length; i++)
                                {
                                    SoldierLvTypeInfo soldierLvType = soldierSubTypeLvSerializer.GetSoldierInfoByType(hero.ChangeType[i]);
                                    if (soldierLvType != null)
                                    {
                                        if (soldierID.Contains(soldierLvType.SubType.ToString()))
                                        {
                                            return true;
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            return false;
        }

        //获取所有可以使用soldierID序列对应兵种的武将
        public List<General> GernalsCanUseSoldierType(string soldierID)
        {
            // Uses the same ChangeType and SubType substring test as GernalsHasSoldierType, but
            // collects the matching generals instead of stopping at the first one.
            List<General> ret = new List<General>();
            List<General> generals = GetGenerals;
            if (generals != null && generals.Count > 0)
            {
                HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
                SoldierSubTypeLvSerializer soldierSubTypeLvSerializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
                if (soldierSubTypeLvSerializer != null && heroSerializer != null)
                {
                    foreach (var general in generals)
                    {
                        if (general != null)
                        {
                            HeroInfo hero = heroSerializer.GetHeroInfoByHeroId(general.strID);
                            if (hero == null)
                                continue;
                            if (hero.ChangeType == null || hero.ChangeType.Length == 0)
                            {
                                continue;
                            }
                            else
                            {
                                for (int i = 0; i < hero.ChangeType.Length; i++)
                                {
                                    SoldierLvTypeInfo soldierLvType = soldierSubTypeLvSerializer.GetSoldierInfoByType(hero.ChangeType[i]);
                                    if (soldierLvType != null)
                                    {
                                        if (soldierID.Contains(soldierLvType.SubType.ToString()))
                                        {
                                            // The break ends the scan of this hero's ChangeType
                                            // after the first match, so each general is added at
                                            // most once.
                                            if (!ret.Contains(general))
                                                ret.Add(general);
                                            break;
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }

            // The result is ordered by HeroManager's SortHeroColorLv comparer.
            ret.Sort(HeroManager.Instance.SortHeroColorLv);
            return ret;
        }

        //将传入的武将列表按传入的过滤方式进行过滤并排序(品质,快捷键,等级)
        public List<General> GetHerosByFilter(HeroFilterClass heroFilterClass)
        {
            // Filters a fresh copy of the roster, so the in-place sort in the overload does not
            // touch the view.
            return GetHerosByFilter(GetGenerals, heroFilterClass);
        }

        //将传入的武将列表按传入的过滤方式进行过滤并排序(品质,快捷键,等级)
        public List<General> GetHerosByFilter(List<General> tmp, HeroFilterClass heroFilterClass)
        {
            // Sorts tmp in place with SortHeroColorLv, so the caller's list is reordered too, then
            // keeps the generals that pass all four criteria in that order. A null list or a null
            // filter gives an empty list.
            List<General> ret = new List<General>();
            if (tmp == null || heroFilterClass == null)
                return ret;

            tmp.Sort(HeroManager.Instance.SortHeroColorLv);
            bool soldierTypeOk = false;
            bool colorOk = false;
            bool generalStateOK = false;
            bool assistJobState = false;
            foreach (var general in tmp)
            {
                soldierTypeOk = false;
                colorOk = false;
                generalStateOK = false;
                assistJobState = false;

                //过滤士兵类型
                if (heroFilterClass.soldierTypeArr != null && heroFilterClass.soldierTypeArr.Length > 0)
                {
                    for (int i = 0; i < heroFilterClass.soldierTypeArr.Length; i++)
                    {
                        // An AllSolierType or None entry anywhere before a match makes the soldier
                        // criterion pass for every general.
                        if (heroFilterClass.soldierTypeArr[i] == General.SoldierType.AllSolierType
                            || heroFilterClass.soldierTypeArr[i] == General.SoldierType.None)//全部兵
                        {
                            soldierTypeOk = true;
                            break;
                        }
                        if (general.nSoldier == (int)heroFilterClass.soldierTypeArr[i])
                        {
                            soldierTypeOk = true;
                            break;
                        }

                    }
                }
                else
                {
                    soldierTypeOk = true;
                }

                if (!soldierTypeOk)
                    continue;

                //过滤品质
                if (heroFilterClass.colorArr != null && heroFilterClass.colorArr.Length > 0)
                {
                    for (int i = 0; i < heroFilterClass.colorArr.Length; i++)
                    {
                        // Any color entry below Hero_Color_Filter.Color3 counts as "all heroes"
                        // and passes at once. Other entries must equal nColor exactly.
                        if (heroFilterClass.colorArr[i] < (int)HeroManager.Hero_Color_Filter.Color3)//全部英雄
                        {
                            colorOk = true;
                            break;
                        }
                        if (general.nColor == heroFilterClass.colorArr[i])
                        {
                            colorOk = true;
                            break;
                        }
                    }
                }
                else
                {
                    colorOk = true;
                }

                if (!colorOk)
                    continue;


                //过滤状态
                if (heroFilterClass.generalStateFilterArr != null && heroFilterClass.generalStateFilterArr.Length > 0)
                {
                    for (int i = 0; i < heroFilterClass.generalStateFilterArr.Length; i++)
                    {
                        switch (heroFilterClass.generalStateFilterArr[i])
                        {
                            // NOARMY needs both no army and SumState SS_NONE, so a general holding
                            // an office or in SS_TEAM is not counted as idle.
                            case General_State_Filter.NOARMY:
                                //没有被装备到军队中,且没有授予官职
                                //或者武将正在战法书研读或开荒
                                if (string.IsNullOrEmpty(general.strArmyID) && general.SumState == HeroAssistDef.SumState.SS_NONE)
                                {
                                    generalStateOK = true;
                                }
                                break;
                            // InArmy passes on an army id or on SumState SS_TAKEOFFICE or SS_TEAM,
                            // so officials count as deployed even without an army.
                            case General_State_Filter.InArmy:
                                //已部署（已经纳入部队标记）(含已在策略府中设置官职状态下已出征的武将)
                                if (!string.IsNullOrEmpty(general.strArmyID) || general.SumState == HeroAssistDef.SumState.SS_TAKEOFFICE
                                    || general.SumState == HeroAssistDef.SumState.SS_TEAM)
                                {
                                    generalStateOK = true;
                                }
                                break;
                            // NONE and any other value pass, so one such entry lets every general
                            // through this criterion.
                            default: generalStateOK = true; break;
                        }

                        if (generalStateOK)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    generalStateOK = true;
                }
                if (!generalStateOK)
                    continue;

                //过滤工作状态
                if (heroFilterClass.assiteJobFilterArr != null && heroFilterClass.assiteJobFilterArr.Length > 0)
                {
                    for (int i = 0; i < heroFilterClass.assiteJobFilterArr.Length; i++)
                    {
                        // AJT_NONE and AJT_MAX are wildcards. Any other entry must equal the
                        // general's AssistJob.
                        if (heroFilterClass.assiteJobFilterArr[i] == HeroAssistDef.AssistJobType.AJT_NONE
                           || heroFilterClass.assiteJobFilterArr[i] == HeroAssistDef.AssistJobType.AJT_MAX)
                        {
                            assistJobState = true;
                            break;
                        }
                        if (general.AssistJob == heroFilterClass.assiteJobFilterArr[i])
                        {
                            assistJobState = true;
                            break;
                        }
                    }
                }
                else
                {
                    assistJobState = true;
                }
                if (!assistJobState)
                    continue;

                ret.Add(general);
            }

            return ret;
        }

        /// <summary>
        /// Reads the roster through the API-registered instance and sorts it with SortHeroColor,
        /// not SortHeroColorLv. When that service is not running it returns an empty list.
        /// </summary>
        private List<General> GetHeros()
        {
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                GeneralInfoService heroData = API.DataService.Get<GeneralInfoService>();
                List<General> ret = heroData.GetGenerals;
                ret.Sort(HeroManager.Instance.SortHeroColor);
                return ret;
            }
            return new List<General>();
        }

        //获取武将(带过滤器)
        public List<General> GetGeneralBySoldierType(int SoldierTypeGroup, General.SoldierType SoldierType = General.SoldierType.AllSolierType)
        {
            // SoldierType picks the mode. AllSolierType matches nSoldier against SoldierTypeGroup
            // and ignores deployment. InArmy and NoArmy also filter by deployment, and a
            // SoldierTypeGroup equal to Hero_Color_Filter.All drops the soldier-type test.
            List<General> generalBySoldierType = new List<General>();
            List<General> general = GetGenerals;
            //排序
            general.Sort(HeroManager.Instance.SortHeroColorLv);

            foreach (var item in general)
            {
                switch (SoldierType)
                {
                    //全兵种
                    case General.SoldierType.AllSolierType:
                        {
                            if (item.nSoldier == SoldierTypeGroup)
                            {
                                generalBySoldierType.Add(item);//带兵 和 没带兵  
                            }
                            break;
                        }
                    //已编装
                    case General.SoldierType.InArmy:
                        {

                            // Deployed means an army id or SumState SS_TAKEOFFICE or SS_TEAM, the
                            // same rule as the InArmy filter in GetHerosByFilter.
                            if (SoldierTypeGroup == (int)HeroManager.Hero_Color_Filter.All)//全部英雄
                            {
                                if (!string.IsNullOrEmpty(item.strArmyID))//已编装
                                {
                                    generalBySoldierType.Add(item);
                                }
                                else if (item.SumState == HeroAssistDef.SumState.SS_TAKEOFFICE
                                    || item.SumState == HeroAssistDef.SumState.SS_TEAM)//OR处于官职状态
                                {//已赋官的英雄不能再进行研读战法，但是如果是赋官状态下会显示为已编装（放到已有军队中）
                                 //已经赋官现在出征
                                    generalBySoldierType.Add(item);
                                }
                            }
                            else
                            {
                                if (item.nSoldier == SoldierTypeGroup && (!string.IsNullOrEmpty(item.strArmyID)
                                || item.SumState == HeroAssistDef.SumState.SS_TAKEOFFICE
                                || item.SumState == HeroAssistDef.SumState.SS_TEAM))
                                {
                                    generalBySoldierType.Add(item);
                                }
                            }
                            break;
                        }
                    case General.SoldierType.NoArmy:
                        {
                            // Idle means no army id and SumState SS_NONE.
                            if (SoldierTypeGroup == (int)HeroManager.Hero_Color_Filter.All)//全部英雄
                            {
                                if (string.IsNullOrEmpty(item.strArmyID) && item.SumState == HeroAssistDef.SumState.SS_NONE)
                                {
                                    generalBySoldierType.Add(item);
                                }
                            }
                            else
                            {
                                if (item.nSoldier == SoldierTypeGroup && string.IsNullOrEmpty(item.strArmyID) && item.SumState == HeroAssistDef.SumState.SS_NONE)
                                {
                                    generalBySoldierType.Add(item);
                                }
                            }
                            break;
                        }
                    default:
                        {
                            // Any other SoldierType adds nothing and logs once per general in the
                            // roster.
                            LogHelper.LogError("General.SoldierType is Error!");
                            break;
                        }
                }
            }
            return generalBySoldierType;
        }

        //获取武将最大等级
        public int GetMaxHeroLv()
        {
            // Starts at 1, so an empty roster, or one where every level is 1 or lower, returns 1.
            int max = 1;
            List<General> generals = GetGenerals;
            if (generals != null)
            {
                for (int i = 0; i < generals.Count; i++)
                {
                    if (generals[i].nLevel > max)
                        max = generals[i].nLevel;
                }
            }
            return max;
        }

        //获取所有武将
        public List<General> GetGeneralAll()
        {
            // Returns a sorted fresh copy of the roster.
            List<General> generalAll = GetGenerals;
            generalAll.Sort(HeroManager.Instance.SortHeroColorLv);
            return generalAll;
        }

        //武将过滤（bFalg true 当前出征武将 false 未出征武将）
        public List<General> GetGeneralByArmy(bool bFalg)
        {
            // Splits only on whether strArmyID is empty. Unlike the NOARMY filter, SumState is
            // ignored here, so an official without an army counts as not deployed.
            List<General> generalBySoldierType = new List<General>();
            List<General> general = GetGenerals;
            general.Sort(HeroManager.Instance.SortHeroColorLv);
            foreach (var item in general)
            {
                if (bFalg)
                {
                    if (!string.IsNullOrEmpty(item.strArmyID))
                    {
                        generalBySoldierType.Add(item);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(item.strArmyID))
                    {
                        generalBySoldierType.Add(item);
                    }
                }
            }
            return generalBySoldierType;
        }

        //按品质过滤武将
        public List<General> GetGeneralByColor(int color)
        {
            // Exact nColor match over a copy of the roster sorted by SortHeroColorLv.
            List<General> generalBySoldierType = new List<General>();
            List<General> general = GetGenerals;
            general.Sort(HeroManager.Instance.SortHeroColorLv);

            foreach (var item in general)
            {
                if (item.nColor == color)
                {
                    generalBySoldierType.Add(item);
                }
            }
            return generalBySoldierType;
        }

        // 图鉴帅选按照武种
        public List<General> GetHandBookBySoldierType(int type)
        {
            // Filters the handbook catalog on nColSoldierType, not on nSoldier.
            return GetGeneralsBySoldierType(type, GetHandBookCards);
        }

        // 图鉴帅选按照颜色
        public List<General> GetHandBookByColor(int color)
        {
            return GetGeneralsByColor(color, GetHandBookCards);
        }

        // 材料帅选按照武种
        public List<General> GetMetrialBookBySoldierType(int type)
        {
            // Filters the cached material-book list on nColSoldierType. That list is never null.
            List<General> generalBySoldierType = new List<General>();

            foreach (var item in GetMetialBookCards)
            {
                if (item.nColSoldierType == type)
                {
                    generalBySoldierType.Add(item);
                }
            }
            return generalBySoldierType;
        }

        // 材料帅选按照颜色
        public List<General> GetMetrialBookByColor(int color)
        {
            List<General> generalBySoldierType = new List<General>();

            foreach (var item in GetMetialBookCards)
            {
                if (item.nColor == color)
                {
                    generalBySoldierType.Add(item);
                }
            }

            return generalBySoldierType;
        }

        //预览按照武种
        public List<General> GetPreviewBySoldierType(int type)
        {
            // Calling GetPreviewCards here rebuilds the shared preview list for the stored
            // mCardPackID before filtering it.
            return GetGeneralsBySoldierType(type, GetPreviewCards(mCardPackID));
        }

        //预览按照颜色
        public List<General> GetPreviewByColor(int color)
        {
            return GetGeneralsByColor(color, GetPreviewCards(mCardPackID));
        }

        //根据武种获取武将列表
        public List<General> GetGeneralsBySoldierType(int type, List<General> generals)
        {
            // Matches on nColSoldierType and keeps the input order.
            List<General> generalBySoldierType = new List<General>();
            foreach (var item in generals)
            {
                if (item.nColSoldierType == type)
                {
                    generalBySoldierType.Add(item);
                }
            }
            return generalBySoldierType;
        }

        //根据颜色获取武将列表
        public List<General> GetGeneralsByColor(int color, List<General> generals, bool filterNewWorld = true)
        {
            // With filterNewWorld, a general whose show config has ShowWorldType above
            // API.Role.WorldType is dropped. For example, ShowWorldType 2 against WorldType 1 is
            // hidden. Generals with no show config, or any general when the show serializer is
            // missing, are kept.
            DShowHeroCfgSer showHeroSerializer = API.Serial.GetXmlSerializer<DShowHeroCfgSer>(string.Empty);

            List<General> generalByColor = new List<General>();
            foreach (var item in generals)
            {
                if (item.nColor == color)
                {
                    //新世界中的武将滤掉
                    if(filterNewWorld && showHeroSerializer != null)
                    {
                        DShowHeroCfgInfo showinfo = showHeroSerializer.GetByID(item.strID);
                        if (showinfo == null)
                        {
                            generalByColor.Add(item);
                            continue;
                        }
                        else
                        {
                            if (showinfo.ShowWorldType <= API.Role.WorldType)
                                generalByColor.Add(item);
                            continue;
                        }
                    }
                    else
                    {
                        generalByColor.Add(item);
                        continue;
                    }
                    
                }
            }
            return generalByColor;
        }

        //使用布阵区的Card位置来获取武将
        public General GetGeneralByPos(int pos)
        {
            // Returns null until Create has built the view.
            if (mGeneralDataView == null)
                return null;

            return mGeneralDataView.GetGeneralByPos(pos);
        }

        //武将图鉴卡牌列表
        public List<General> GetHandBookCards
        {
            get
            {
                // An empty list counts the same as null, so a catalog that ends up empty is
                // rebuilt on every access.
                if (handbookCards == null || handbookCards.Count == 0)
                {
                    DShowHeroCfgSer showHeroSerializer = API.Serial.GetXmlSerializer<DShowHeroCfgSer>(string.Empty);
                    HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();

                    // Returns null and caches nothing when either serializer is unavailable.
                    if (heroSerializer == null || showHeroSerializer == null)
                        return null;

                    handbookCards = new List<General>(heroSerializer.mHeros.Length);

                    foreach (HeroInfo heroInfo in heroSerializer.mHeros)
                    {
                        //兵书和进化券排除
                        //进化后的武将排除
                        if (heroInfo.ItemType != (int)HeroManager.Card_Type.HeroCard
                            || DSerMgr.Ins.GetEvoInfoByNewHeroID(heroInfo.ID) != null)//图鉴中进化后武将不显示
                            continue;

                        // Same visibility rule as GetGeneralsByColor: no show config means
                        // visible, otherwise ShowWorldType must not exceed the role's WorldType.
                        bool isEnable = false;
                        DShowHeroCfgInfo showinfo = showHeroSerializer.GetByID(heroInfo.ID);
                        if (showinfo == null)
                        {
                            isEnable = true;
                        }
                        else
                        {
                            if (showinfo.ShowWorldType <= API.Role.WorldType)
                                isEnable = true;
                        }
                        if (isEnable)
                        {
                            // These Generals are built from config, not from the player's roster,
                            // and are marked as handbook cards.
                            General item = new General(heroInfo);
                            //图鉴使用
                            item.mShowCardType = General.ShowCardsType.HerosBook;                            
                            handbookCards.Add(item);
                        } 
                    }

                    handbookCards.Sort(HeroManager.Instance.SortHeroColorLv);
                }
                return handbookCards;
            }
        }

        //根据ID得到卡牌
        public General GetCard(string strID)
        {
            // Builds a config-based General, or returns null when the serializer or the hero id is
            // missing.
            General general = null;
            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            if (heroSerializer != null)
            {
                HeroInfo heroInfo = heroSerializer.GetHeroInfoByHeroId(strID);
                if (heroInfo != null)
                {
                    general = new General(heroInfo);
                }
            }
            return general;
        }

        //武将材料卡牌列表
        public List<General> GetMetialBookCards
        {
            get
            {
                // The list is created before the serializer check, so if any serializer is missing
                // an empty list is cached until Stop clears it.
                if (metialBookCards == null)
                {
                    DShowHeroCfgSer showHeroSerializer = API.Serial.GetXmlSerializer<DShowHeroCfgSer>(string.Empty);
                    DSoldierEvoSer soldierEvoSer = API.Serial.GetXmlSerializer<DSoldierEvoSer>(string.Empty);
                    HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();

                    metialBookCards = new List<General>();
                    if (soldierEvoSer != null && heroSerializer != null && showHeroSerializer != null)
                    {
                        foreach (HeroInfo heroInfo in heroSerializer.mHeros)
                        {
                            //兵书和进化券排除
                            //进化后的武将排除
                            if (heroInfo.ItemType != (int)HeroManager.Card_Type.SoldierUp
                                || soldierEvoSer.GetByUpConsumeItem1(heroInfo.ID) != null)//兵种进化后消耗的招兵权，在卡牌库中不显示
                                continue;

                            bool isEnable = false;
                            DShowHeroCfgInfo showinfo = showHeroSerializer.GetByID(heroInfo.ID);
                            if (showinfo == null)
                            {
                                isEnable = true;
                            }
                            else
                            {
                                if (showinfo.ShowWorldType <= API.Role.WorldType)
                                    isEnable = true;
                            }
                            if (isEnable)
                            {
                                General item = new General(heroInfo);

                                //帅选、材料图鉴筛选
                                item.mShowCardType = General.ShowCardsType.MetriaslBook;
                                metialBookCards.Add(item);
                            }
                        }

                        // The sort runs only inside the branch where the list was filled.
                        metialBookCards.Sort(HeroManager.Instance.SortHeroColorLv);
                    }
                }
                return metialBookCards;
            }
        }

        public List<General> GetSoldierCardsBySoldierSubClassEnum(SoldierSubClassEnum subClass)
        {
            // Builds the list for subClass only on its first request. The key is added before the
            // serializer check, so a request made while a serializer is missing caches an empty
            // list for that subClass until Stop.
            if (mSoldierSubTypeDic == null || !mSoldierSubTypeDic.ContainsKey(subClass))
            {
                if (mSoldierSubTypeDic == null)
                {
                    mSoldierSubTypeDic = new Dictionary<SoldierSubClassEnum, List<General>>();
                }
                if (!mSoldierSubTypeDic.ContainsKey(subClass))
                {
                    mSoldierSubTypeDic.Add(subClass, new List<General>());
                }
                List<General> generals = mSoldierSubTypeDic[subClass];

                DShowHeroCfgSer showHeroSerializer = API.Serial.GetXmlSerializer<DShowHeroCfgSer>(string.Empty);
                DSoldierEvoSer soldierEvoSer = API.Serial.GetXmlSerializer<DSoldierEvoSer>(string.Empty);
                HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();

                if (soldierEvoSer != null && heroSerializer != null && showHeroSerializer != null)
                {
                    foreach (HeroInfo heroInfo in heroSerializer.mHeros)
                    {
                        //兵书和进化券排除
                        //进化后的武将排除
                        if (heroInfo.ItemType != (int)HeroManager.Card_Type.SoldierUp
                            || soldierEvoSer.GetByUpConsumeItem1(heroInfo.ID) != null)//兵种进化后消耗的招兵权，在卡牌库中不显示
                            continue;

                        bool isEnable = false;
                        DShowHeroCfgInfo showinfo = showHeroSerializer.GetByID(heroInfo.ID);
                        if (showinfo == null)
                        {
                            isEnable = true;
                        }
                        else
                        {
                            if (showinfo.ShowWorldType <= API.Role.WorldType)
                                isEnable = true;
                        }

                        if (isEnable)
                        {
                            // A card's subclass is derived in two steps: its SoldierLvType gives a
                            // level type, and that type's SubType gives the subclass. Cards with
                            // no level type config are skipped.
                            SoldierLvTypeInfo soldierLvTypeInfo = DSerMgr.Ins.SoldierSubTypeLvSer.GetSoldierInfoByType(heroInfo.SoldierLvType);
                            if (soldierLvTypeInfo != null)
                            {
                                SoldierSubClassEnum cur_subClass = DSerMgr.Ins.SubSoldierTypeInfoSer.GetSoldierSubClass(soldierLvTypeInfo.SubType);
                                if (cur_subClass == subClass)
                                {
                                    //帅选、材料图鉴筛选
                                    General item = new General(heroInfo);
                                    item.mShowCardType = General.ShowCardsType.MetriaslBook;
                                    generals.Add(item);
                                }
                            }
                        }
                    }

                    generals.Sort(HeroManager.Instance.SortHeroColorLv);
                }
                
            }
            // Returns the cached list object itself, so callers share it.
            return mSoldierSubTypeDic[subClass];
        }

        //抽卡面板预览卡牌列表
        public List<General> GetPreviewCards(int CardPackId)
        {
            // Reuses one list and clears it on every call. Because mCardPackID is set before any
            // check, the preview filters use this id even when the build fails.
            if (previewCards == null)
                previewCards = new List<General>();

            previewCards.Clear();

            mCardPackID = CardPackId;

            CardPackReflectSerializer cardPackReflectSerializer = API.Serial.GetSerializer<CardPackReflectSerializer>();
            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();

            if (cardPackReflectSerializer != null && heroSerializer != null)
            {
                DCardPackInfoSer packSer = API.Serial.GetXmlSerializer<DCardPackInfoSer>(string.Empty);
                // The list has already been cleared at this point, so a missing pack serializer
                // leaves it empty while the method returns null.
                if (packSer == null)
                    return null;

                // The requested id goes through CardPackReflectSerializer's GetRealPackID before
                // the pack lookup.
                int realPackId = cardPackReflectSerializer.GetRealPackID(CardPackId);

                List<DCardPackInfo> cardList = packSer.GetHeroIDsByPackId(realPackId);
                float totalWeight = CalculateWeight(cardList);
                for (int i = 0; i < cardList.Count; i++)
                {
                    // Cards that HeroManager reports as unobtainable are skipped.
                    if (HeroManager.Instance.CanObtainCard(cardList[i].ConfigID))
                    {
                        //图鉴限制的卡牌只有已获得过才显示
                        HeroInfo heroInfo = null;
                        // Cards with IllustrateLimit 0 are always shown. Limited cards are shown
                        // only if the card history says the player has had them.
                        if (cardList[i].IllustrateLimit == 0)
                        {
                            heroInfo = heroSerializer.GetHeroInfoByHeroId(cardList[i].ConfigID);
                        }
                        else
                        {
                            if (IsHadByID(cardList[i].ConfigID))
                                heroInfo = heroSerializer.GetHeroInfoByHeroId(cardList[i].ConfigID);
                        }

                        if (heroInfo == null)
                            continue;

                        General gerne = new General(heroInfo);
                        // Display chance is weight over total weight, times 5, capped at 1. For
                        // example, weight 10 out of 200 gives 0.25, and weight 50 out of 200 gives
                        // 1.25, which is capped to 1.
                        gerne.pubPercent = cardList[i].Weight / totalWeight * 5;
                        gerne.pubPercent = gerne.pubPercent > 1 ? 1 : gerne.pubPercent;
                        previewCards.Add(gerne);
                    }
                }

                // Passed by ref, but the sort changes the same list object in place.
                SortPreviewCards(ref previewCards);
            }


            return previewCards;
        }
        //计算一共的权重值
        public float CalculateWeight(List<DCardPackInfo> heroIdsList)
        {
            // Returns 0 when the list or the ResourcesBlock serializer is missing. Counted entries
            // must pass CanObtainCard and then have IllustrateLimit 0, or be owned, or not contain
            // "SoldierUpgrade" in their ConfigID, or have no ResourcesBlock entry. A limited card
            // that is not owned can still count here while GetPreviewCards hides it, so the total
            // can exceed the sum of the shown weights.
            float totalWeight = 0;
            ResourcesBlockSerializer rscSerializer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
            if (heroIdsList == null || rscSerializer == null)
                return totalWeight;

            DCardPackInfo cardPackInfo = null;
            for (int i = 0; i < heroIdsList.Count; ++i)
            {
                cardPackInfo =heroIdsList[i];
                if (cardPackInfo == null)
                    continue;

                if (!HeroManager.Instance.CanObtainCard(cardPackInfo.ConfigID))//某功能未开启,过滤掉
                    continue;

                //使用ResourcesBlock.xml表中的ConfigID与卡包表(cardList[i].ConfigID)中替换后匹配：进化后的武将
                if (heroIdsList[i].IllustrateLimit == 0)//基础武将
                {
                    totalWeight += cardPackInfo.Weight;
                }
                else if (IsHadByID(cardPackInfo.ConfigID))//如果已经拥有这个武将了，为进化武将或者兵种进化材料
                {
                    totalWeight += cardPackInfo.Weight;
                }
                else//特殊-部队进化卡牌-没有获得的武将排除
                {
                    //兵种升级(抽卡应该特殊处理)需求：新世界必显
                    if (!cardPackInfo.ConfigID.Contains("SoldierUpgrade"))//英雄必显
                    {
                        totalWeight += cardPackInfo.Weight;
                    }
                    else
                    {
                        ResourcesblockInfo resb = rscSerializer.GetRscByCard(cardPackInfo.ConfigID);
                        if (resb == null)
                            totalWeight += cardPackInfo.Weight;
                    }
                }
            }

            return totalWeight;
        }

        //排序预览卡牌
        private void SortPreviewCards(ref List<General> heros)
        {
            // After sorting by SortHeroColorLv, a stable split puts HeroCard entries first and all
            // other card types after, each group keeping its sorted order.
            heros.Sort(HeroManager.Instance.SortHeroColorLv);
            List<General> upgradeHeroCards = new List<General>();
            List<General> heroUpCards = new List<General>();
            for (int i = 0; i < heros.Count; ++i)
            {
                if ((int)heros[i].nCardType == (int)HeroManager.Card_Type.HeroCard)
                {
                    upgradeHeroCards.Add(heros[i]);
                }
                else
                {
                    heroUpCards.Add(heros[i]);
                }
            }
            heros.Clear();

            for (int i = 0; i < upgradeHeroCards.Count; ++i)
            {
                heros.Add(upgradeHeroCards[i]);
            }
            for (int i = 0; i < heroUpCards.Count; ++i)
            {
                heros.Add(heroUpCards[i]);
            }
        }

        //获取所有配置中的武将
        public List<General> GetUnGainedGenerals
        {
            get
            {
                // Builds a General for every hero config entry, owned or not. There is no null
                // check on the serializer.
                HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
                List<General> unGainedGenerals = new List<General>();
                foreach (HeroInfo item in heroSerializer.mHeros)
                {
                    unGainedGenerals.Add(new General(item));
                }

                return unGainedGenerals;
            }
        }

        /// <summary>
        /// Returns other owned generals (different strUID) with the same nColor whose config
        /// ChangeType contains soldierType. A general is added once per matching ChangeType entry,
        /// so repeated entries add it more than once.
        /// </summary>
        public List<General> GetSoldierUpgrade(General mine, int soldierType)
        {
            List<General> ret = new List<General>();
            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            foreach (var item in mGeneralDataView.Data)
            {
                if (item.Value.strUID != mine.strUID && item.Value.nColor == mine.nColor)
                {
                    HeroInfo hero = heroSerializer.GetHeroInfoByHeroId(item.Value.strID);
                    if (hero != null)
                    {
                        for (int i = 0; i < hero.ChangeType.Length; i++)
                        {
                            if (hero.ChangeType[i] == soldierType)
                            {
                                ret.Add(item.Value);
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns every general except the one whose strUID equals mine's. A null mine gives an
        /// empty list.
        /// </summary>
        public List<General> GetOtherGenerals(General mine)
        {
            List<General> ret = new List<General>();

            if (mine != null)
            {
                foreach (var item in mGeneralDataView.Data)
                {
                    if (item.Value.strUID != mine.strUID)
                    {
                        ret.Add(item.Value);
                    }
                }
            }

            return ret;
        }


        /// <summary>
        /// Orders by nColor descending, then by nLevel descending. A null entry is logged and
        /// compared as equal.
        /// </summary>
        private int SortColor(General general1, General general2)
        {
            if (general1 == null || general2 == null)
            {
                LogHelper.LogError("list has null data !!!");
                return 0;
            }

            int color = general2.nColor.CompareTo(general1.nColor);
            if (color == 0)
                color = general2.nLevel.CompareTo(general1.nLevel);

            return color;
        }

        /// <summary>
        /// Keeps generals that have both a UID and an army id.
        /// </summary>
        public List<General> GetHasArmyGenerals()
        {
            List<General> ret = new List<General>();
            foreach (var itemKey in mGeneralDataView.Data)
            {
                if (!string.IsNullOrEmpty(itemKey.Value.strUID) && !string.IsNullOrEmpty(itemKey.Value.strArmyID))
                {
                    ret.Add(itemKey.Value);
                }
            }
            return ret;
        }

        /// <summary>
        /// Linear scan of the dictionary for an instance UID. It returns null for an empty argument
        /// or when there is no match.
        /// </summary>
        public General GetGeneralByUID(string strUID)
        {
            if (string.IsNullOrEmpty(strUID))
                return null;

            foreach (var item in GeneralDictionary)
            {
                if (item.Value.strUID.Equals(strUID))
                    return item.Value;
            }
            return null;
        }

        /// <summary>
        /// Matches the config id strID and returns the first hit in dictionary order, which matters
        /// when several owned generals share one config id. GetGeneralByCfg below uses the same
        /// comparison.
        /// </summary>
        public General GetGeneralByID(string strID)
        {
            if (string.IsNullOrEmpty(strID))
                return null;

            foreach (var item in GeneralDictionary)
            {
                if (item.Value.strID.Equals(strID))
                    return item.Value;
            }
            return null;
        }

        public General GetGeneralByCfg(string strCfg)
        {
            if (string.IsNullOrEmpty(strCfg))
                return null;

            foreach (var item in GeneralDictionary)
            {

                if (item.Value.strID.Equals(strCfg))
                    return item.Value;
            }

            return null;
        }


        /// <summary>
        /// True when at least one owned general has this config id.
        /// </summary>
        public bool IsGeneralGainedByID(string strID)
        {
            if (string.IsNullOrEmpty(strID))
                return false;

            foreach (var item in GeneralDictionary)
            {
                if (item.Value.strID.Equals(strID))
                    return true;
            }

            return false;
        }

        //获取时候有相应的武将、材料卡牌
        //可参考：图谱显示View的SetModel方法中的逻辑
        //考虑卡牌对应的更高级武将是否有
        public bool HasGenOrOrEvoByID(string strID, ref General general, bool bincludeThisHero = true, bool bincludeEvoHero = true, bool bincludeUnevoHero = false, bool bTurnCardTohero = false)
        {
            // Steps run in order. With bTurnCardTohero, an evolve card the player holds as
            // material returns true while general stays null; otherwise the id is mapped to the
            // evolved hero, and a hero-up card is mapped to its hero. Next, bincludeThisHero
            // checks the roster for the id itself. Then up to two forward evolution steps are
            // looked up in the roster. Finally, with bincludeUnevoHero, one step back to the
            // pre-evolution hero is checked.
            general = null;
            if (string.IsNullOrEmpty(strID))
                return false;

            // Uses the API-registered services. It returns false when either service or the hero
            // config is missing.
            GeneralInfoService generalData = API.DataService.Get<GeneralInfoService>();
            MaterialInfoService materialData = API.DataService.Get<MaterialInfoService>();
            HeroInfo heroInfo = DSerMgr.Ins.HeroSer.GetHeroInfoByHeroId(strID);
            if (heroInfo == null || materialData == null || generalData == null)
                return false;

            if (bTurnCardTohero)//转化成武将英雄ID
            {
                switch ((HeroManager.Card_Type)heroInfo.ItemType)
                {
                    case HeroManager.Card_Type.EvolveCard://进化卡(武将进化卡、兵种进化卡)
                        MaterialCard materialCard = materialData.GetMaterialCard(strID);
                        if (materialCard != null)
                        {
                            return true;
                        }
                        else
                        {
                            DHeroEvoInfo evoInfo = DSerMgr.Ins.GetEvoInfoByConsumeID(strID);
                            if (evoInfo != null)
                                strID = evoInfo.NewHeroID;
                        }
                        break;
                    case HeroManager.Card_Type.HeroUp://武将升级卡(武将突破卡)
                        HeroInfo heroCfgInfo = HeroManager.Instance.GetHeroInfoByHeroUpMatId(strID);
                        if (heroCfgInfo != null)
                        {
                            strID = heroCfgInfo.ID;
                        }
                        break;
                }
            }
            if (bincludeThisHero)
            {
                //判断现有的武将
                foreach (var item in GeneralDictionary)
                {
                    if (item.Value.strID.Equals(strID))
                    {
                        general = item.Value;
                        return true;
                    }
                }
            }

            // Looks forward up to two evolution steps. For example, A evolves to B and B to C, so
            // asking for A finds an owned B or else an owned C.
            DHeroEvoInfo ret = DSerMgr.Ins.GetEvoInfoByHeroID(strID);
            if (ret != null)
            {
                general = generalData.GetGeneralByID(ret.NewHeroID);
                if (general != null)
                    return true;

                DHeroEvoInfo evoCfg = DSerMgr.Ins.GetEvoInfoByHeroID(ret.NewHeroID);
                if (evoCfg != null)
                {
                    general = generalData.GetGeneralByID(evoCfg.NewHeroID);
                    if (general != null)
                        return true;
                }
            }
            if (bincludeUnevoHero)
            {
                // Looks back only one step: it finds the HeroID whose evolution produces strID.
                DHeroEvoInfo evoInfoRet = DSerMgr.Ins.GetEvoInfoByNewHeroID(strID);
                if (evoInfoRet != null)
                {
                    general = generalData.GetGeneralByID(evoInfoRet.HeroID);
                    if (general != null)
                        return true;
                }
            }
            return false;
        }

        public int GetGeneralGainedCountByID(string strID)
        {
            // Counts owned generals with this config id. An empty id gives 0.
            int count = 0;
            if (string.IsNullOrEmpty(strID))
                return count;

            foreach (var item in GeneralDictionary)
            {
                if (item.Value.strID.Equals(strID))
                    count++;
            }
            return count;
        }

        /// <summary>
        /// 登录时拥有的卡牌
        ///  抽卡里的数据
        ///  只通过接口更新
        /// </summary>
        public List<HistoryHeroCardID> HistoryIDList
        {
            get
            {
                // Returns the record's data directly, with no null guard, so this is only valid
                // between Create and Destroy.
                return mHistoryCardRecord.Data;
            }
        }

        //存储上次打开兵书界面打开到的位置
        public List<HistoryHeroCardID> OldHistoryIDList { get; private set; }

        /// <summary>
        /// 是否已经获取过这张卡了(兵书)
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsHadByID(string id)
        {
            // Linear scan comparing mCardID with the given id.
            for (int i = 0; i < HistoryIDList.Count; i++)
            {
                if (HistoryIDList[i].mCardID == id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first history entry with this card id, or null.
        /// </summary>
        public HistoryHeroCardID GetHisCardID(string id)
        {
            for (int i = 0; i < HistoryIDList.Count; i++)
            {
                if (HistoryIDList[i].mCardID == id)
                {
                    return HistoryIDList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 用于记录上次逻辑处理过的数据
        /// </summary>
        public void RecordOldHistory()
        {
            // Takes a snapshot by copying the entries of the current history into
            // OldHistoryIDList. The entries themselves are the same objects as in the record.
            if (OldHistoryIDList != null)
            {
                OldHistoryIDList.Clear();
            }
            if (OldHistoryIDList == null)
            {
                OldHistoryIDList = new List<HistoryHeroCardID>();
            }
            foreach (HistoryHeroCardID item in HistoryIDList)
            {
                OldHistoryIDList.Add(item);
            }
        }

        /// <summary>
        /// 是否已经获取过这张卡了(兵书)
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsHadByIDByOldHistory(string id)
        {
            // Answers from the previous snapshot and then refreshes it, so each call moves the
            // baseline. For example, a card gained after the last snapshot gives false on the
            // first call and true on the next. Returns false, without snapshotting, while no
            // snapshot exists.
            if (OldHistoryIDList == null)
            {
                return false;
            }
            bool isHad = false;
            for (int i = 0; i < OldHistoryIDList.Count; i++)
            {
                if (OldHistoryIDList[i].mCardID == id)
                {
                    isHad = true;
                }
            }
            //记录新的记录
            RecordOldHistory();
            return isHad;
        }

        void OnGeneralDataViewChange(ViewMode mode, DataView<General> view, General item, int obj_index = -1)
        {
            // Sends the change mode as an int first and the changed General second. Listeners to
            // GeneralInfoDataView_Change read them in that order.
            VarStore store = VarStore.CreateVarStore();
            store.AddInt((int)mode);
            store.AddObject(item);
            API.Event.Send(EventDefine.GeneralInfoDataView_Change, store);
        }

        void OnGridRecordChange(RecordMode mode, Record<HistoryHeroCardID> record, HistoryHeroCardID item, int row)
        {
            // Only the ADD case is listed, and it takes no action.
            switch (mode)
            {
                case RecordMode.ADD:
                    //获取了新的武将
                    break;
            }
        }

        //ServiceInterface
        public override bool Create()
        {
            // Builds both data holders only if the base Create succeeds.
            if(base.Create())
            {
                mGeneralDataView = new GeneralDataView();
                mHistoryCardRecord = new HistoryHeroCardRecord();
                
                return true;
            }

            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Each callback is registered before its QueryData call, so if the query's results
                // come back through the callback, they are forwarded.
                mGeneralDataView.RegistCallback(OnGeneralDataViewChange);
                mGeneralDataView.QueryData();

                mHistoryCardRecord.RegistCallback(OnGridRecordChange);
                mHistoryCardRecord.QueryData();

                // Stop unregisters exactly these three handlers.
                API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CARD_FRAGMENT, OnFragmentCombiHandler);

                API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_HERO_EVOLUTION, OnHeroEvoHandler);

                API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_ITEM_INFO, OnMessageCallBack);

                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            if(base.Stop())
            {
                // Dropping every cache makes the next lazy build read the config and
                // API.Role.WorldType again.
                mGeneralDataView.UnRegistCallback(OnGeneralDataViewChange);
                mGeneralDataView.Clear();

                mHistoryCardRecord.UnRegistCallback(OnGridRecordChange);
                mHistoryCardRecord.Clear();

                if (handbookCards != null)
                {
                    handbookCards.Clear();
                    handbookCards = null;
                }

                if (metialBookCards != null)
                {
                    metialBookCards.Clear();
                    metialBookCards = null;
                }

                if (previewCards != null)
                {
                    previewCards.Clear();
                    previewCards = null;
                }

                if (mSoldierSubTypeDic != null)
                {
                    mSoldierSubTypeDic.Clear();
                    mSoldierSubTypeDic = null;
                }

                API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CARD_FRAGMENT, OnFragmentCombiHandler);

                API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_HERO_EVOLUTION, OnHeroEvoHandler);

                API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_ITEM_INFO, OnMessageCallBack);

                return true;
            }

            return false;
        }

        public override bool Reset()
        {
            if(base.Reset())
            {
                // Restarts on the same data-view objects. Caches are rebuilt lazily after the
                // restart.
                Stop();
                Start();
                
                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if(base.Destroy())
            {
                // After this, the null-guarded getters return empty results. HistoryIDList and the
                // unguarded queries need Create to run again.
                mGeneralDataView.Destory();
                mGeneralDataView = null;

                mHistoryCardRecord.Destory();
                mHistoryCardRecord = null;

                return true;
            }

            return false;
        }

        //武将材料进化回调
        void OnHeroEvoHandler(VarStore args)
        {
            // Reads start at index 2: a result code, then the hero id. Amount and getway are read
            // only when the count exceeds pos + 1, meaning two more values exist. With pos at 4
            // after the id, that needs at least 6 values.
            int pos = 2;

            int retSucces = args.GetInt(pos++);
            if (retSucces != SC_SUB_MSG_HERO_EVOLUTION_SUCCE)
            {
                return;
            }

            string evoHeroId = args.GetString(pos++);

            int amount = 0;
            int getway = 0;
            if (args.GetCount() > pos + 1)
            {
                amount = args.GetInt(pos++);
                getway = args.GetInt(pos++);
            }

            HeroSerializer heroSerial = API.Serial.GetSerializer<HeroSerializer>();
            if (heroSerial != null)
            {
                HeroInfo evoHeroInfo = heroSerial.GetHeroInfoByHeroId(evoHeroId);
                if (evoHeroInfo != null)
                {
                    // For a hero card, the evolution panel is closed, an open info panel is
                    // refreshed with the owned General (which may be null), and the card panel
                    // opens in HeroEvo layout. Any other item type shows a one-item award panel
                    // instead.
                    if (evoHeroInfo.ItemType == (int)HeroManager.Card_Type.HeroCard)
                    {
                        //关闭英雄进化面板
                        if (API.UIService.StateRunning<HeroEvoPanelService>())
                        {
                            API.UIService.Close<HeroEvoPanelService>();
                        }
                        //刷新
                        if (API.UIService.StateRunning<NewHeroCardInfoPanelSvr>())
                        {
                            VarStore refreshStore = VarStore.CreateVarStore();
                            refreshStore.AddObject(GetGeneralByID(evoHeroId));
                            refreshStore.AddInt(0);
                            API.UIService.Get<NewHeroCardInfoPanelSvr>().RefreshShowing(refreshStore);
                        }

                        VarStore store = VarStore.CreateVarStore();
                        // The shown hero is built from config with amount and getway, not taken
                        // from the roster.
                        General hero = new General(evoHeroInfo, bHandBook: true, amount, getway);
                        store.AddInt((int)GetHeroCradPanelService.LayoutType.HeroEvo);
                        store.AddObject(hero);

                        API.UIService.Open<GetHeroCradPanelService>(store);

                    }
                    else
                    {
                        List<AwardItemCellData> mAwardItems = new List<AwardItemCellData>();
                        mAwardItems.Add(new AwardItemCellData(evoHeroInfo.ID, 1));
                        API.CommonUI.ShowAwardPanel(mAwardItems);
                    }
                }
            }

        }

        //合成回调
        void OnFragmentCombiHandler(VarStore args)
        {
            // Layout from index 2: a result code, the item id and the amount, then tag and getway
            // only when two more values exist. Tag is read before getway.
            int pos = 2;

            int retSucces = args.GetInt(pos++);
            if (retSucces != SC_SUB_MSG_HERO_FRAGMENT_COMBIN_SUCCE)
            {
                return;
            }

            string itemId = args.GetString(pos++);
            int amount = args.GetInt(pos++);

            int getway = 0;
            int tag = 0;
            if (args.GetCount() > pos + 1)
            {
                tag = args.GetInt(pos++);
                getway = args.GetInt(pos++);
            }

            HeroSerializer heroSerial = API.Serial.GetSerializer<HeroSerializer>();
            if (heroSerial != null)
            {
                HeroInfo heroInfo = heroSerial.GetHeroInfoByHeroId(itemId);
                if (heroInfo != null)
                {
                    switch ((HeroManager.Card_Type)heroInfo.ItemType)
                    {
                        // Upgrade cards get a config General with only nAmount set. Hero and
                        // evolve cards also pass tag and getway to the constructor. Both use the
                        // CardNums layout.
                        case HeroManager.Card_Type.HeroUp:
                        case HeroManager.Card_Type.SoldierUp:
                            VarStore upgradeCardStore = VarStore.CreateVarStore();
                            General _hero = new General(heroInfo);
                            _hero.nAmount = amount;
                            upgradeCardStore.AddInt((int)GetHeroCradPanelService.LayoutType.CardNums);
                            upgradeCardStore.AddObject(_hero);
                            API.UIService.Open<GetHeroCradPanelService>(upgradeCardStore);
                            break;
                        case HeroManager.Card_Type.HeroCard:
                        case HeroManager.Card_Type.EvolveCard:
                            VarStore heroCardStore = VarStore.CreateVarStore();
                            heroCardStore.AddInt((int)GetHeroCradPanelService.LayoutType.CardNums);
                            General hero = new General(heroInfo, bHandBook: true, tag, getway);
                            hero.nAmount = (amount);
                            heroCardStore.AddObject(hero);
                            API.UIService.Open<GetHeroCradPanelService>(heroCardStore);
                            break;
                        // Other item types show an award panel with a count of 1.
                        default:
                            List<AwardItemCellData> mAwardItems = new List<AwardItemCellData>();
                            mAwardItems.Add(new AwardItemCellData(heroInfo.ID, 1));
                            API.CommonUI.ShowAwardPanel(mAwardItems);
                            break;
                    }
                }
            }

        }

        void OnMessageCallBack(VarStore args)
        {
            // Setting Position to 2 makes the following reads sequential from that index: item
            // type, config id, amount.
            args.Position = 2;
            int itemType = args.GetInt();
            string itemCfgID = args.GetString();
            int amount = args.GetInt();

            // A source of 0 means the reason has no card panel. Only the system-mail and reward
            // reasons continue.
            int type = GetHeroCardSource((LOG_ITEM_TYPE)itemType);
            if (type != 0)
            {
                General general = GetGeneralByCfg(itemCfgID);
                // The panel opens only if the player already owns a General with that config id
                // and its card type is HeroCard. The first int in the store is the layout value
                // from GetHeroCardSource.
                if (general != null && (int)general.nCardType == (int)HeroManager.Card_Type.HeroCard)
                {
                    VarStore cardStore = VarStore.CreateVarStore();
                    cardStore.AddInt(type);
                    cardStore.AddObject(general);
                    API.UIService.Open<GetHeroCradPanelService>(cardStore);
                }
            }
        }

        public int GetHeroCardSource(LOG_ITEM_TYPE type)
        {
            // Reasons not listed return 0.
            int source = 0;
            switch (type)
            {
                case LOG_ITEM_TYPE.LOG_ITEM_OUTPUT_SYSTEM_MAIL:
                    source = (int)GetHeroCradPanelService.LayoutType.SystemMail;
                    break;
                case LOG_ITEM_TYPE.LOG_ITEM_OUTPUT_REWARD:
                    source = (int)GetHeroCradPanelService.LayoutType.SysActiveRank;
                    break;
            }
            return source;
        }

        /// <summary>
        /// Returns true at the first general that passes any of the five checks. A missing bond
        /// service makes it return false even when another check would pass.
        /// </summary>
        public bool HeroRedPoint()
        {
            List<General> list = GetGenerals;
            if (list == null)
                return false;

            var bondService = API.DataService.Get<HeroBondDataService>();
            if (bondService == null)
                return false;

            List<int> outActBondList = null;
            General item = null;
            for (int i = 0; i < list.Count; i++)
            {
                item = list[i];                
                if (HeroCanPromote(item) || NormalTalentPointCanUse(item) || SoldierCanUpgradeOrEvo(item)||ShowAJRedPoint(item)
                     || bondService.CanActiveOrUpgradeBond(item, ref outActBondList))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Same five checks for a single general. Null gives false.
        /// </summary>
        public bool ShowHeroRedpoint(General general)
        {
            if (general == null)
                return false;

            var bondService = API.DataService.Get<HeroBondDataService>();
            if (bondService == null)
                return false;

            List<int> outActBondList = null;
            if (HeroCanPromote(general) || NormalTalentPointCanUse(general) || SoldierCanUpgradeOrEvo(general) || ShowAJRedPoint(general)
                 || bondService.CanActiveOrUpgradeBond(general, ref outActBondList))
                return true;

            return false;
        }

        //武将天赋点使用初级天赋书
        public bool NormalTalentPointCanUse(General general)
        {
            // The config value is split on ':' into a capital type and a cost. Anything other than
            // exactly two parts, or a capital type other than the two listed, gives false. It also
            // needs TalentPoint above 0.
            CapitalService capitalService = API.DataService.Get<CapitalService>();
            GameConfigSerializer gameConfigSer = API.Serial.GetSerializer<GameConfigSerializer>();
            if (gameConfigSer != null && capitalService != null)
            {
                string tmp = gameConfigSer.GetGameConfigById("HeroTalentCusume");
                string[] keyArr = tmp.Split(new char[1] { ':' });
                if (keyArr.Length == 2)
                {
                    int cost = API.Tools.IntParse(keyArr[1]);
                    switch ((CapitalType)API.Tools.IntParse(keyArr[0]))
                    {
                        case CapitalType.CAPITAL_COPPRE:
                            return capitalService.Copprer >= cost && general.TalentPoint > 0;
                        case CapitalType.CAPITAL_SILVER:
                            return capitalService.Silver >= cost && general.TalentPoint > 0;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 当武将忠诚度达到了可赋官状态，而且该武将尚未赋官，
        /// 显示提示 --策略府赋官红点
        /// </summary>
        /// <returns></returns>
        public bool ShowAJRedPoint(General general)
        {
            if(general!=null)
            {
                // Needs Policy of at least 80 and no assist job. The cost check then follows the
                // same "type:cost" pattern as NormalTalentPointCanUse, read from a different
                // config entry, including the TalentPoint test.
                if(general.Policy>=80f&&general.AssistJob==HeroAssistDef.AssistJobType.AJT_NONE)
                {
                    CapitalService capitalService = API.DataService.Get<CapitalService>();
                    GameConfigSerializer gameConfigSer = API.Serial.GetSerializer<GameConfigSerializer>();
                    if (gameConfigSer != null && capitalService != null)
                    {
                        string tmp = gameConfigSer.GetGameConfigById("HeroAJConsume");
                        string[] keyArr = tmp.Split(new char[1] { ':' });
                        if (keyArr.Length == 2)
                        {
                            int cost = API.Tools.IntParse(keyArr[1]);
                            switch ((CapitalType)API.Tools.IntParse(keyArr[0]))
                            {
                                case CapitalType.CAPITAL_COPPRE:
                                    return capitalService.Copprer >= cost && general.TalentPoint > 0;
                                case CapitalType.CAPITAL_SILVER:
                                    return capitalService.Silver >= cost && general.TalentPoint > 0;
                            }
                        }
                    }
                }
            }
            return false;
        }



        //判断当前英雄是否可以进阶：进阶材料是否足够
        public bool HeroCanPromote(General general)
        {
            // If the hero has an up-material config, owning none of it gives false. A hero with no
            // such config skips the material check.
            bool result = false;
            if (general == null)
                return result;
            //判断英雄是否有进阶材料
            HeroInfo heroUpMaterial = HeroManager.Instance.GetHeroUpMatByHeroId(general.strID);
            if (heroUpMaterial != null)
            {
                int matNum = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(heroUpMaterial.ID);
                if (matNum == 0)
                {
                    return false;//没有进阶材料,返回false
                }
            }
            HeroMoneySerializer heroMoneySerial = API.Serial.GetSerializer<HeroMoneySerializer>();
            HeroStageSerializer heroStageSerial = API.Serial.GetSerializer<HeroStageSerializer>();
            if (heroStageSerial != null && heroMoneySerial != null)
            {
                //Stage递增逻辑：general.nStage+1
                HeroStageInfo heroStageInfo = heroStageSerial.GetHeroStageInfo(general.strID, general.nStage + 1);
                if (heroStageInfo != null)
                {
                    //获取消耗货币信息
                    II_ItemInfo consumeMoney = heroMoneySerial.GetHeroMoney(heroStageInfo.ConsumeMoney, general.nColor);
                    if (consumeMoney != null)
                    {
                        //判断货币是否够
                        long ownMoney = 0;
                        // When CapitalService is not running, owned money stays 0, so only a cost
                        // of 0 or less passes. For example, a cost of 2000 against 1500 silver
                        // gives false.
                        if (API.DataService.StateRunning<CapitalService>())
                        {
                            CapitalService ret = API.DataService.Get<CapitalService>();
                            if (ret != null)
                            {
                                if (consumeMoney.ItemName == (int)CapitalType.CAPITAL_COPPRE)
                                    ownMoney = ret.Copprer;
                                else if (consumeMoney.ItemName == (int)CapitalType.CAPITAL_SILVER)
                                    ownMoney = ret.Silver;
                            }
                        }

                        if (consumeMoney.ItemVaule > ownMoney)
                        {
                            result = false;
                        }
                        else
                        {
                            result = true;
                        }

                    }
                }
            }
            return result;
        }
       
        ///判断当前英雄是否可以兵种升级或者进化
        public bool SoldierCanUpgradeOrEvo(General general)
        {
            if (general == null)
                return false;
            // Checks the step after the general's current soldier level type.
            return SoldierCanUpgradeOrEvo(general, general.nSoldierLvType);
        }

       

        public bool SoldierCanUpgradeOrEvo(General general, int currentSoldierLvType)
        {
            bool result = false;
            if (general == null)
                return result;


            // Any missing service or serializer gives false.
            MaterialInfoService miService = API.DataService.Get<MaterialInfoService>();
            DSoldierEvoSer soldierEvoSer = API.Serial.GetXmlSerializer<DSoldierEvoSer>(string.Empty);
            SoldierSubTypeLvSerializer soldierSubTypeLvSerializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            HeroMoneySerializer heroMoneySerial = API.Serial.GetSerializer<HeroMoneySerializer>();
            HeroStageSerializer heroStageSerial = API.Serial.GetSerializer<HeroStageSerializer>();
            SoldierHeroLvSerializer soldierHeroLvSerializer = API.Serial.GetSerializer<SoldierHeroLvSerializer>();

            if (miService == null || soldierSubTypeLvSerializer == null || soldierEvoSer == null || heroMoneySerial == null || heroStageSerial == null || soldierHeroLvSerializer == null)
                return false;

            //获取下一等级兵种
            SoldierLvTypeInfo nextSoldierLvInfo = soldierSubTypeLvSerializer.GetSoldierInfoByType(currentSoldierLvType + 1);
            if (nextSoldierLvInfo != null)
            {
                // The hero's level must reach the requirement that SoldierHeroLvSerializer gives
                // for the next level.
                int needLv = soldierHeroLvSerializer.GetHeroLv(nextSoldierLvInfo.Level);
                if (general.nLevel < needLv)
                    return false;

                //紫八以前都只是兵种升级，不会进化
                if (nextSoldierLvInfo.Color <= (int)General.HeroColor.HC_PURPLE3 && nextSoldierLvInfo.Level > 3)
                {
                    return false;
                }
                //5.特殊：当前为紫八,满足完全进化条件
                if (soldierEvoSer.GetBySoldierLvType(currentSoldierLvType) != null && nextSoldierLvInfo.Level == 8)
                {
                    if (!API.Role.IsNewWorld2)
                        return false;

                    //5.3完全进化消耗消耗判断
                    DSoldierEvoInfo soldierEvoInfo = soldierEvoSer.GetBySoldierLvType(currentSoldierLvType);
                    if (soldierEvoInfo != null && soldierEvoInfo.ConsumeItem != null && soldierEvoInfo.ConsumeItem.Count >= 2)
                    {
                        //物品
                        bool itemIsEnough = true;
                        if (soldierEvoInfo.ConsumeItem != null && soldierEvoInfo.ConsumeItem.Count > 0)//写死的两个卡牌
                        {
                            for (int i = 0; i < soldierEvoInfo.ConsumeItem.Count; ++i)
                            {
                                // Every consume item must be covered by the owned material count.
                                // There is no early exit, so one short item makes the whole check
                                // false.
                                if (miService.GetMaterialCardCount(soldierEvoInfo.ConsumeItem[i].ItemName) < soldierEvoInfo.ConsumeItem[i].ItemVaule)
                                {
                                    itemIsEnough = false;
                                }
                            }

                        }
                        else
                        {
                            itemIsEnough = false;
                        }


                        //金钱
                        bool moneyIsEnough = false;
                        // Evolution money comes straight from ConsumeMoney on the evolution entry,
                        // not from the color-based money table. With no money entry, moneyIsEnough
                        // stays false.
                        if (soldierEvoInfo.ConsumeMoney != null)
                        {
                            long ownMoney = 0;
                            if (API.DataService.StateRunning<CapitalService>())
                            {
                                CapitalService ret = API.DataService.Get<CapitalService>();
                                if (ret != null)
                                {
                                    if (soldierEvoInfo.ConsumeMoney.ItemName == (int)CapitalType.CAPITAL_COPPRE)
                                        ownMoney = ret.Copprer;
                                    else if (soldierEvoInfo.ConsumeMoney.ItemName == (int)CapitalType.CAPITAL_SILVER)
                                        ownMoney = ret.Silver;
                                }
                            }
                            moneyIsEnough = soldierEvoInfo.ConsumeMoney.ItemVaule <= ownMoney;
                        }

                        result = itemIsEnough && moneyIsEnough;
                    }
                }
                else
                {
                    //两道材料+消耗货币
                    //物品
                    bool itemIsEnough = true;//兵种进化使用兵种书的逻辑
                    // In the upgrade branch, every item on the next level must be covered. An
                    // entry with no items counts as not enough.
                    if (nextSoldierLvInfo.ConsumeItems != null && nextSoldierLvInfo.ConsumeItems.Count > 0)
                    {
                        for (int i = 0; i < nextSoldierLvInfo.ConsumeItems.Count; ++i)
                        {
                            if (miService.GetMaterialCardCount(nextSoldierLvInfo.ConsumeItems[i].ItemName) < nextSoldierLvInfo.ConsumeItems[i].ItemVaule)
                            {
                                itemIsEnough = false;
                            }
                        }
                    }
                    else
                    {
                        itemIsEnough = false;//兵种升级
                    }

                    //金钱
                    bool moneyIsEnough = false;
                    // Upgrade money is looked up by the hero's color and the next level's
                    // ConsumeMoney id.
                    moneyIsEnough = HasEnoughMoneyToPromoteSoldier(general.nColor, nextSoldierLvInfo.ConsumeMoney);
                    result = itemIsEnough && moneyIsEnough;
                }


            }
            return result;
        }

        //是否有足够的金钱提升兵种
        private bool HasEnoughMoneyToPromoteSoldier(General general, int currentSoldierLvType)
        {
            // Finds the next level through GetNextLvSoldier instead of adding one to the id, then
            // checks the money for that level.
            SoldierSubTypeLvSerializer soldierSubTypeLvSerializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            if (soldierSubTypeLvSerializer == null)
                return false;

            SoldierLvTypeInfo nextSoldierLvInfo = null;
            if (!soldierSubTypeLvSerializer.GetNextLvSoldier(currentSoldierLvType, ref nextSoldierLvInfo))
                return false;

            if (nextSoldierLvInfo != null)
                return HasEnoughMoneyToPromoteSoldier(general.nColor, nextSoldierLvInfo.ConsumeMoney);

            return false;
        }

        //是否有足够的金钱提升兵种
        private bool HasEnoughMoneyToPromoteSoldier(int heroColor, int consumeMoneyID)
        {
            // The cost depends on both the money id and the hero color. When CapitalService is not
            // running, owned money counts as 0.
            HeroMoneySerializer heroMoneySerial = API.Serial.GetSerializer<HeroMoneySerializer>();
            if (heroMoneySerial == null)
                return false;
            II_ItemInfo consumeMoney = heroMoneySerial.GetHeroMoney(consumeMoneyID, heroColor);
            if (consumeMoney != null)
            {
                //消耗的金钱
                long ownMoney = 0;
                if (API.DataService.StateRunning<CapitalService>())
                {
                    CapitalService ret = API.DataService.Get<CapitalService>();
                    if (ret != null)
                    {
                        //拥有的金钱
                        if (consumeMoney.ItemName == (int)CapitalType.CAPITAL_COPPRE)
                            ownMoney = ret.Copprer;
                        else if (consumeMoney.ItemName == (int)CapitalType.CAPITAL_SILVER)
                            ownMoney = ret.Silver;
                    }
                }
                bool right = consumeMoney.ItemVaule <= ownMoney;
                return right;
            }

            return false;
        }

        //判断当前技能是否可以升级
        public bool HeroSkillCanUpgrade(General general)
        {
            // general must not be null, because skillLevel is read before any check. The check
            // targets the next skill level.
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            HeroSkillUpgradeSerializer heroSkillUpgradeSer = API.Serial.GetSerializer<HeroSkillUpgradeSerializer>();
            HeroMoneySerializer HeroMoneySer = API.Serial.GetSerializer<HeroMoneySerializer>();
            int skillLevel = general.skillLevel+1;
            if (heroSer != null && heroSkillUpgradeSer != null && HeroMoneySer != null)
            {
                HeroSkillUpgradeInfo info = heroSkillUpgradeSer.GetHeroSkillUp(skillLevel);
                if (info != null)
                {
                    //项目升级所需货币
                    II_ItemInfo consumeMoney = HeroMoneySer.GetHeroMoney(info.ConsumeMoneyID, general.nColor);
                    if (consumeMoney != null)
                    {
                        //已拥货币
                        long ownMoney = 0;
                        if (API.DataService.StateRunning<CapitalService>())
                        {
                            CapitalService ret = API.DataService.Get<CapitalService>();
                            if (ret != null)
                            {
                                if (consumeMoney.ItemName == (int)CapitalType.CAPITAL_COPPRE)
                                    ownMoney = ret.Copprer;
                                else if (consumeMoney.ItemName == (int)CapitalType.CAPITAL_SILVER)
                                    ownMoney = ret.Silver;
                            }
                        }

                        // Needs both money and skill-up material for the hero's color. For
                        // example, needing 3 cards with 5 owned, and a cost of 1000 against 1200
                        // owned, gives true. With no material config for the color it returns
                        // false.
                        HeroInfo HeroSkillUp = HeroManager.Instance.GetSkillUpMatByColor(general.nColor);
                        int itemNum = heroSkillUpgradeSer.GetHeroSkillUpCount(skillLevel);
                        if (HeroSkillUp != null)
                        {
                            int CardNum = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(HeroSkillUp.ID);

                            return CardNum >= itemNum && consumeMoney.ItemVaule <= ownMoney;
                        }

                    }
                }
            }
            return false;

        }
    }
}

/*
 * Keeps one live red-point object per RedPointType and passes their changes on to the rest of the
 * game. Init subscribes to role lifecycle and subsystem-state events and builds the fixed set
 * through RegisterAll. Role init and reset rebuild that set, role removal tears it down, and
 * RegisterInnerCityRedPoint adds or replaces inner-city points one at a time. Each registered
 * point's change and count events are re-sent as global events, and its on/off state is pushed to
 * any GameObjects bound with BindRedObj. The manager also records which subsystem panels have
 * opened, so red points can ask OpenedSvr whether a panel has already been seen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;

using Civilization.GameLogic.Service;
namespace Civilization.GameLogic.RedPoint
{
    public class RedPointManager : Civilization.Core.Interface.IDestroy
    {
        /// <summary>
        /// Registry keyed by type. RegisterRedPoint refuses a second entry for a type, so at most
        /// one instance per type is live and receiving events.
        /// </summary>
        private Dictionary<RedPointType, BaseRedPoint> RedPoints;
        /// <summary>
        /// Names of subsystems seen opening, filled by OnSubPanelStateHandler and
        /// OnOtherSvrStateChange. Entries are never removed before Destroy, so a role removal or
        /// reset does not forget them.
        /// </summary>
        private List<string> mOpenedSvrList;
        /// <summary>
        /// GameObjects whose active state mirrors a red point's on/off value. BindRedObj fills this
        /// and OnRedPointChangeHandler updates it.
        /// </summary>
        private Dictionary<RedPointType, List<GameObject>> mBinedRedObjDic;
        /// <summary>
        /// All three collections are created here, before Init, so lookups, bindings and OpenedSvr
        /// queries work before any red point is registered.
        /// </summary>
        public RedPointManager()
        {
            mBinedRedObjDic = new Dictionary<RedPointType, List<GameObject>>();
            RedPoints = new Dictionary<RedPointType, BaseRedPoint>();
            mOpenedSvrList = new List<string>();
        }

        /// <summary>
        /// Rebuilds the fixed set from scratch. Clear first destroys and unsubscribes the types it
        /// lists, so a repeated call does not leave old instances listening. A type that is still
        /// present after Clear keeps its old instance, because RegisterRedPoint skips types already
        /// in the registry and the new instance is dropped without Init.
        /// </summary>
        private void RegisterAll()
        {
            UnityEngine.Debug.LogWarning("RedPointManager.RegisterAll ");
            Clear();
            //判定红点类型并创建实例加入到RedPoints        
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.HeroAssistRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.TaskRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.MailRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.PubRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.GuildRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.BattleReportRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.ArmyRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.HeroRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.EraRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.NewEraRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.FriendRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.AchievementRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.BattleArenaRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.TrainGeneralRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.SenvenLoginRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.TroopsRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.ChallengeRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.OperationRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.HongBaoRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.VitalityTaskRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.RuinsBattleRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.TreasureRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.LoginActivityRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.WelfareActivityRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.WelfareGrouthRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.WelfareFirstPayRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.WelfareInvestRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.WelfareWeekRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.WelfareMonthRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.WelfareFoundationRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.WelfareExchangeRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.OtherTaskRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.BDNoobRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.BDDiaryGiftRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.BDUpgradeGiftRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.QQDTDiaryGiftRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.QQDTNoobRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.QQDTUpgradeGiftRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.WorldSinguSeedRedPoint());
            RegisterRedPoint(new Civilization.GameLogic.RedPoint.CollectLandRedPoint());
        }

        /// <summary>
        /// Hooks the role lifecycle and subsystem-state events, then registers the fixed set at
        /// once, so red points exist even if no role-init event arrives later. Destroy removes the
        /// same five handlers.
        /// </summary>
        public void Init()
        {
            UnityEngine.Debug.LogWarning("RedPointManager.Init ");
            API.Event.Add(EventDefine.On_ROLE_INIT, OnRoleInitHanlder);
            API.Event.Add(EventDefine.On_ROLE_REST, OnRoleRestHanlder);
            API.Event.Add(EventDefine.On_ROLE_REMOVE, OnRoleRemoveHanlder);
            API.Event.Add(EventDefine.Reserved_Message_Define_14, OnSubPanelStateHandler);
            API.Event.Add(EventDefine.Reserved_Message_Define_13, OnOtherSvrStateChange);
            RegisterAll();
            
        }
    
        /// <summary>
        /// On role removal the points are destroyed, but the opened-subsystem list and the bound
        /// objects are kept.
        /// </summary>
        private void OnRoleRemoveHanlder(ObjectEvent oEvent)
        {
            UnityEngine.Debug.LogWarning("OnRoleRemoveHanlder.Init ");
            Clear();
        }


        /// <summary>
        /// Reset tears everything down and rebuilds it. The Clear inside RegisterAll then finds
        /// nothing left to remove.
        /// </summary>
        private void OnRoleRestHanlder(ObjectEvent oEvent)
        {
            Clear();
            RegisterAll();
        }

        /// <summary>
        /// Role init only registers; RegisterRedPoint's duplicate check leaves types that are
        /// already present untouched.
        /// </summary>
        private void OnRoleInitHanlder(ObjectEvent oEvent)
        {
          
            RegisterAll();
        }


        /// <summary>
        /// Returns null when the type has no entry. Callers treat null as "no such red point".
        /// </summary>
        BaseRedPoint GetBaseRedPoint(RedPointType redPointType)
        {
            if (RedPoints != null)
            {
                BaseRedPoint baseRedPoint = null;
                if (RedPoints.TryGetValue(redPointType, out baseRedPoint))
                {
                    return baseRedPoint;
                }
            }
            return null;
        }

        //注册红点
        void RegisterRedPoint(BaseRedPoint baseRedPoint)
        {
            // The point is initialised and subscribed only when its type is new. A duplicate
            // instance is neither initialised nor stored.
            if (RedPoints != null && !RedPoints.ContainsKey(baseRedPoint.PointType))
            {
                // Init runs before the listeners are attached, so change events raised inside Init
                // reach no handler here. The starting state is read later through GetRedResult or
                // GetRedNum.
                baseRedPoint.Init();
                baseRedPoint.AddEventListener(RedPointDefine.OnRedPointChange, OnRedPointChangeHandler);
                baseRedPoint.AddEventListener(RedPointDefine.OnRedPointNumChange, OnRedPointNumChangeHandler);
                RedPoints.Add(baseRedPoint.PointType, baseRedPoint);
            }
        }

        //删除红点
        void UnRegisterRedPoint(RedPointType mRedPointType)
        {
            // Missing types are ignored, which lets Clear list types that may never have been
            // registered.
            if (RedPoints.ContainsKey(mRedPointType))
            {
                BaseRedPoint baseRedPoint = RedPoints[mRedPointType];
                if (baseRedPoint != null)
                {
                    // Listeners are removed before Destroy, so nothing the point raises while
                    // being destroyed is forwarded.
                    baseRedPoint.RemoveEventListener(RedPointDefine.OnRedPointChange, OnRedPointChangeHandler);
                    baseRedPoint.RemoveEventListener(RedPointDefine.OnRedPointNumChange, OnRedPointNumChangeHandler);
                    baseRedPoint.Destroy();
                }
                RedPoints.Remove(mRedPointType);
            }
        }

        /// <summary>
        /// Expects the event data to hold the red-point type as an int at index 0 and its on/off
        /// flag as a bool at index 1. The whole payload is re-sent globally as OnRedPointChange,
        /// then every GameObject bound to that type is shown or hidden to match the flag.
        /// </summary>
        private void OnRedPointChangeHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent be = (bEvent as BubbleEvent);
                if (be != null && be.data != null && be.data.GetCount() > 0)
                {
                    RedPointType rt = (RedPointType)be.data.GetInt(0);
                    bool b = be.data.GetBool(1);
                    API.Event.Send(EventDefine.OnRedPointChange, be.data);
                    //绑定在红点上的物体
                    if (mBinedRedObjDic != null && mBinedRedObjDic.ContainsKey(rt))
                    {
                        List<GameObject> objs = mBinedRedObjDic[rt];
                        if (objs != null)
                        {
                            // Walks backwards so RemoveAt does not shift items not yet visited.
                            // Unity reports destroyed objects as == null, so bound objects that
                            // were destroyed are pruned here instead of being touched.
                            for (int i = objs.Count - 1; i >= 0; i--)
                            { 
                                if (objs[i] == null)
                                {
                                    objs.RemoveAt(i);
                                }
                                else
                                {
                                    objs[i].SetActive(b);
                                }
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Ticks every registered red point once. A Dictionary must not change during foreach, so a
        /// point's Update must not register or unregister points.
        /// </summary>
        public void Update()
        {
            if (RedPoints == null)
            {
                return;
            }

            foreach (KeyValuePair<RedPointType, BaseRedPoint> kvp in RedPoints)
            {
                if (kvp.Value != null)
                {
                    kvp.Value.Update();
                }
            }

        }

        //指定红点类型的刷新
        public void Update(RedPointType redPointType)
        {
            if (RedPoints == null)
            {
                return;
            }

            // Linear scan that stops at the first matching key; an unregistered type does nothing.
            foreach (KeyValuePair<RedPointType, BaseRedPoint> kvp in RedPoints)
            {
                if (kvp.Value != null && kvp.Key == redPointType)
                {
                    kvp.Value.Update();
                    break;
                }
            }
        }

        /// <summary>
        /// Unregisters a fixed list of types. Inner-city types such as RED_TYPE_TRADE or
        /// RED_TYPE_FORCERES are not listed, so those entries stay registered across role reset,
        /// role removal and Destroy, and change only through the inner-city methods.
        /// </summary>
        private void Clear()
        {
            UnRegisterRedPoint(RedPointType.RED_TYPE_TASK);
            UnRegisterRedPoint(RedPointType.RED_TYPE_MAIL);
            UnRegisterRedPoint(RedPointType.RED_TYPE_PUB);
            UnRegisterRedPoint(RedPointType.RED_TYPE_GUILD);
            UnRegisterRedPoint(RedPointType.RED_TYPE_BATTLEREPORT);
            UnRegisterRedPoint(RedPointType.RED_TYPE_ARMY);
            UnRegisterRedPoint(RedPointType.RED_TYPE_HERO);
            UnRegisterRedPoint(RedPointType.RED_TYPE_ERA);
            UnRegisterRedPoint(RedPointType.RED_TYPE_NEW_ERA);
            UnRegisterRedPoint(RedPointType.RED_TYPE_FRIEND);
            UnRegisterRedPoint(RedPointType.RED_TYPE_ACHIEVEMENT);
            UnRegisterRedPoint(RedPointType.RED_TYPE_BATTLEARENA);
            UnRegisterRedPoint(RedPointType.RED_TYPE_TRAINGENERAL);
            UnRegisterRedPoint(RedPointType.RED_TYPE_SENVENLOGIN);
            UnRegisterRedPoint(RedPointType.RED_TYPE_TROOPSREDPOINT);
            UnRegisterRedPoint(RedPointType.RED_TYPE_CHALLENGEREDPOINT);
            UnRegisterRedPoint(RedPointType.RED_TYPE_OPERATIONREDPOINT);
            UnRegisterRedPoint(RedPointType.RED_TYPE_HBGIFT);
            UnRegisterRedPoint(RedPointType.RED_TYPE_VITALITYTASK);
            UnRegisterRedPoint(RedPointType.RED_TYPE_RUINSBATTLE);
            UnRegisterRedPoint(RedPointType.RED_TYPE_TREASURE);
            UnRegisterRedPoint(RedPointType.RED_TYPE_LOGIN_ACTIVITY);
            UnRegisterRedPoint(RedPointType.RED_TYPE_WELFARE_ACTIVITY);
            UnRegisterRedPoint(RedPointType.RED_TYPE_WELFARE_GROUTH);
            UnRegisterRedPoint(RedPointType.RED_TYPE_WELFARE_INVEST);
            UnRegisterRedPoint(RedPointType.RED_TYPE_WELFARE_FIRST_PAY);
            UnRegisterRedPoint(RedPointType.RED_TYPE_WELFARE_WEEK);
            UnRegisterRedPoint(RedPointType.RED_TYPE_WELFARE_MONTH);
            UnRegisterRedPoint(RedPointType.RED_TYPE_WELFARE_FOUNDATION);
            UnRegisterRedPoint(RedPointType.RED_TYPE_WELFARE_EXCHANGE);
            UnRegisterRedPoint(RedPointType.RED_TYPE_OTHER_TASK);
            UnRegisterRedPoint(RedPointType.BD_Noob);
            UnRegisterRedPoint(RedPointType.BD_DiaryGift);
            UnRegisterRedPoint(RedPointType.BD_UpgradeGift);
            UnRegisterRedPoint(RedPointType.QQDT_Noob);
            UnRegisterRedPoint(RedPointType.QQDT_DiaryGift);
            UnRegisterRedPoint(RedPointType.QQDT_UpgradeGift);
            UnRegisterRedPoint(RedPointType.RED_TYPE_WORLD_SIN_SEED);
            UnRegisterRedPoint(RedPointType.RED_TYPE_WORLD_LAND_COLLECT);
        }

        //主城中的红点是不存在删除的只能放在这里
        public bool RegisterInnerCityRedPoint(RedPointType redPointType, ClientNet.VirtualObejct.VirtualCityObject mCityObject = null)
        {
            // Uses two rules. City-object types (trade, the three ...REDIF types and unlock area)
            // replace any existing entry with a new instance built on mCityObject. The other
            // listed types refuse a second registration and return false. Unlisted types leave
            // mRedPoint null and reach the final failure log. The method returns true only when a
            // new point was passed to RegisterRedPoint.
            BaseRedPoint mRedPoint = null;
            switch (redPointType)
            {
                case RedPointType.RED_TYPE_TRADE:
                    {
                        if (RedPoints.ContainsKey(redPointType))
                        {
                            // The old entry is removed first because RegisterRedPoint would
                            // otherwise skip the new instance as a duplicate.
                            UnRegisterInnerCityRedPoint(redPointType);
                        }
                        // This check runs after the old entry has been removed, so a null city
                        // object leaves this type with no red point at all.
                        if (mCityObject == null)
                        {
                            LogHelper.LogWarning("Register ", redPointType, "Faild  ,this VirtualCityObject is null");
                            return false;
                        }
                        mRedPoint = new TradeRedpoint(mCityObject);
                    }
                    break;
                case RedPointType.RED_TYPE_INFREDIF:
                    {
                        if (RedPoints.ContainsKey(redPointType))
                        {
                            UnRegisterInnerCityRedPoint(redPointType);
                        }
                        // Unlike trade, a null city object is passed to the constructor without a
                        // check, here and for the cavalry, archer and unlock-area cases.
                        mRedPoint = new InfRedifRedPoint(mCityObject);
                    }
                    break;
                case RedPointType.RED_TYPE_CAVREDIF:
                    {
                        if (RedPoints.ContainsKey(redPointType))
                        {
                            UnRegisterInnerCityRedPoint(redPointType);
                        }
                        mRedPoint = new CavRedifRedPoint(mCityObject);
                    }
                    break;
                case RedPointType.ED_TYPE_ARCREDIF:
                    {
                        if (RedPoints.ContainsKey(redPointType))
                        {
                            UnRegisterInnerCityRedPoint(redPointType);
                        }
                        mRedPoint = new ArcRedifRedPoint(mCityObject);
                    }
                    break;
                case RedPointType.RED_TYPE_FORCERES:
                    {
                        // Registered once only. A second call logs and returns false without
                        // touching the existing instance. The cases down to sea trade follow the
                        // same rule.
                        if (!RedPoints.ContainsKey(redPointType))
                        {
                            mRedPoint = new ForceResRedPoint();
                        }
                        else
                        {
                            LogHelper.LogWarning("Register ", redPointType, "Faild  ,has Contains this RedPoint");
                            return false;
                        }
                    }
                    break;
                case RedPointType.RED_TYPE_TAXTION:
                    {
                        if (!RedPoints.ContainsKey(redPointType))
                        {
                            mRedPoint = new TaxtionRedPoint();
                        }
                        else
                        {
                            LogHelper.LogWarning("Register ", redPointType, "Faild  ,has Contains this RedPoint");
                            return false;
                        }
                    }
                    break;
                case RedPointType.RED_TYPE_CGFOMATION:
                    {
                        if (!RedPoints.ContainsKey(redPointType))
                        {
                            mRedPoint = new ChallengFomationRedPoint();
                        }
                        else
                        {
                            LogHelper.LogWarning("Register ", redPointType, "Faild  ,has Contains this RedPoint");
                            return false;

                        }
                    }
                    break;
                case RedPointType.RED_TYPE_CGGENERAL:
                    {
                        if (!RedPoints.ContainsKey(redPointType))
                        {
                            mRedPoint = new ChallengeGeneralRedPoint();
                        }
                        else
                        {
                            LogHelper.LogWarning("Register ", redPointType, "Faild  ,has Contains this RedPoint");
                            return false;
                        }
                    }
                    break;

                case RedPointType.RED_TYPE_ELITE:
                    {
                        if (!RedPoints.ContainsKey(redPointType))
                        {
                            mRedPoint = new ChallengeEliteRedPoint();
                        }
                        else
                        {
                            LogHelper.LogWarning("Register ", redPointType, "Faild  ,has Contains this RedPoint");
                            return false;
                        }
                    }
                    break;
                case RedPointType.RED_TYPE_NEW_FOMATION:
                    {
                        if (!RedPoints.ContainsKey(redPointType))
                        {
                            mRedPoint = new ChallengNewFomationRedPoint();
                        }
                        else
                        {
                            LogHelper.LogWarning("Register ", redPointType, "Faild  ,has Contains this RedPoint");
                            return false;
                        }
                    }
                    break;
                case RedPointType.RED_TYPE_RANK_FOMATION:
                    {
                        if (!RedPoints.ContainsKey(redPointType))
                        {
                            mRedPoint = new ChallengRankFomationRedPoint();
                        }
                        else
                        {
                            LogHelper.LogWarning("Register ", redPointType, "Faild  ,has Contains this RedPoint");
                            return false;
                        }
                    }
                    break;
                //海上贸易
                case RedPointType.RED_TYPE_RANK_SEABORNETRADE:
                    {
                        if (!RedPoints.ContainsKey(redPointType))
                        {
                            mRedPoint = new SearborneTradeRedPoint();
                        }
                        else
                        {
                            LogHelper.LogWarning("Register ", redPointType, "Faild  ,has Contains this RedPoint");
                            return false;
                        }
                    }
                    break;


                case RedPointType.RED_TYPE_UNLOCK_AREA:
                    {
                        if (RedPoints.ContainsKey(redPointType))
                        {
                            UnRegisterInnerCityRedPoint(redPointType);
                        }
                        mRedPoint = new UnLockAreaRedPoint(mCityObject);
                    }
                    break;
                default:
                    break;
            }

            // mRedPoint is null here for an unlisted type, so the method falls through to the
            // generic failure log.
            if (mRedPoint != null)
            {
                RegisterRedPoint(mRedPoint);
                return true;
            }

            LogHelper.LogWarning("Register ", redPointType, "Faild");
            return false;
        }

        public void UnRegisterInnerCityRedPoint(RedPointType redPointType)
        {
            // Same teardown as UnRegisterRedPoint, but the entry is found through GetBaseRedPoint,
            // so an entry whose stored value is null stays in the registry.
            BaseRedPoint mBaseRedPoint = GetBaseRedPoint(redPointType);

            if (mBaseRedPoint != null)
            {
                mBaseRedPoint.RemoveEventListener(RedPointDefine.OnRedPointChange, OnRedPointChangeHandler);
                mBaseRedPoint.RemoveEventListener(RedPointDefine.OnRedPointNumChange, OnRedPointNumChangeHandler);
                mBaseRedPoint.Destroy();
                mBaseRedPoint = null;

                RedPoints.Remove(redPointType);
            }
        }

        /// <summary>
        /// Re-sends count changes globally as RedPointNumChange without reading the payload; empty
        /// payloads are dropped.
        /// </summary>
        private void OnRedPointNumChangeHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent be = (bEvent as BubbleEvent);
                if (be != null && be.data != null && be.data.GetCount() > 0)
                {
                    API.Event.Send(EventDefine.RedPointNumChange, be.data);
                }
            }
        }

        /// <summary>
        /// On success, writes the point's Value into result and returns true. For an unregistered
        /// type, result keeps the caller's value and the method returns false.
        /// </summary>
        public bool GetRedResult(RedPointType redPointType, ref bool result)
        {
            if (RedPoints != null)
            {
                var baseRedPoint = GetBaseRedPoint(redPointType);
                if (baseRedPoint != null)
                {
                    result = baseRedPoint.Value;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns 0 for an unregistered type, so callers cannot tell it apart from a registered
        /// point whose count is 0.
        /// </summary>
        public int GetRedNum(RedPointType redPointType)
        {
            if (RedPoints != null)
            {
                var baseRedPoint = GetBaseRedPoint(redPointType);
                if (baseRedPoint != null)
                {
                    return baseRedPoint.RedNum;
                }
            }
            return 0;
        }

        /// <summary>
        /// Unsubscribes the five events Init added, destroys the listed points and drops the helper
        /// collections. After this, BindRedObj and OpenedSvr return early because their collections
        /// are null.
        /// </summary>
        public void Destroy()
        {
            API.Event.Remove(EventDefine.On_ROLE_INIT, OnRoleInitHanlder);
            API.Event.Remove(EventDefine.On_ROLE_REST, OnRoleRestHanlder);
            API.Event.Remove(EventDefine.On_ROLE_REMOVE, OnRoleRemoveHanlder);
            API.Event.Remove(EventDefine.Reserved_Message_Define_14, OnSubPanelStateHandler);
            API.Event.Remove(EventDefine.Reserved_Message_Define_13, OnOtherSvrStateChange);
            Clear();

           
            if (mOpenedSvrList != null)
            {
                mOpenedSvrList.Clear();
                mOpenedSvrList = null;
            }
            if(mBinedRedObjDic != null)
            {
                mBinedRedObjDic.Clear();
                mBinedRedObjDic = null;
            }
          
        }

        /// <summary>
        /// Reads a subsystem name at index 0 and an ISubUI status at index 1. Only a Running status
        /// adds the name, and only once.
        /// </summary>
        private void OnSubPanelStateHandler(ObjectEvent oEvent)
        {
            if (oEvent == null || oEvent.data == null)
                return;
            string svrName = oEvent.data.GetString(0);
            Civilization.GameLogic.UI.ISubUI.StatusEnum state = (Civilization.GameLogic.UI.ISubUI.StatusEnum)oEvent.data.GetInt(1);
            if (!string.IsNullOrEmpty(svrName) && state == Civilization.GameLogic.UI.ISubUI.StatusEnum.Running)
            {
                if (!mOpenedSvrList.Contains(svrName))
                {
                    mOpenedSvrList.Add(svrName);
                }
            }
        }

        private void OnOtherSvrStateChange(ObjectEvent oEvent)
        {
            if (oEvent == null || oEvent.data == null || oEvent.data.GetCount() == 0)
                return;
            // Rewinds the payload's read position to its start before the name and state are read.
            oEvent.data.Position = 0;
            string mSubSysttemName = oEvent.data.GetString(0);
            int mComponentStates = oEvent.data.GetInt(1);
            // Only a state value of 2 counts. Reserved_Message_Define_15 is sent only the first
            // time a name is added, so red points that listen for it, such as RuinsBattleRedPoint,
            // recompute once the subsystem is recorded as opened.
            if (mSubSysttemName != null && mComponentStates == 2)
            {
                if (!mOpenedSvrList.Contains(mSubSysttemName))
                {
                    mOpenedSvrList.Add(mSubSysttemName);
                    //如果添加了一个界面函数立刻刷新 否则点击界面有可能有红点
                    API.Event.Send(EventDefine.Reserved_Message_Define_15, oEvent.data.Clone());
                }
            }
        }

        /// <summary>
        /// Matches by substring, not by equality: a recorded name counts if it contains svrName. A
        /// short type name therefore matches any recorded name that embeds it, and an empty svrName
        /// matches as soon as any name is recorded.
        /// </summary>
        public bool OpenedSvr(string svrName)
        {
            if (mOpenedSvrList == null)
                return false;
            for (int i = 0; i < mOpenedSvrList.Count; i++)
            {
                if (mOpenedSvrList[i].Contains(svrName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stores gobj under the type, once per object, and sets its active state at once from the
        /// current result through API.RedPoint, so it is right before the next change event. For an
        /// unregistered type bstate stays false and the object is hidden.
        /// </summary>
        public void BindRedObj(RedPointType redPointType,GameObject gobj)
        {
            if (gobj == null || mBinedRedObjDic == null)
                return;
            if (!mBinedRedObjDic.ContainsKey(redPointType))
            {
                mBinedRedObjDic.Add(redPointType, new List<GameObject>());
            }
            List<GameObject> mgoList = mBinedRedObjDic[redPointType];
            if (!mgoList.Contains(gobj))
            {
                mgoList.Add(gobj);
            }
          
            bool bstate = false;
          
            API.RedPoint.GetRedResult(redPointType,ref bstate);
            gobj.SetActive(bstate);
        }
    }

}

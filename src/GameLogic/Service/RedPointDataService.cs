/*
 * Tracks which red notification markers are on, using a server-synced RedPointRecord. Every add,
 * remove or update on the record rebuilds the full id-to-state dictionary and broadcasts it as one
 * RedDispatcherEvent. Listeners therefore always get the complete set of states, not just the
 * changed row. WelfareRedpointState folds the welfare-related ids into a single flag, and
 * RegisterRedDispach keeps one dispatcher per index in a lazily created dictionary.
 */
using System.Collections.Generic;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;
using UnityEngine;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.RedPoint;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Bubble event carrying a red-point state dictionary keyed by RedNoteType value; the
    /// constructor stores the reference it receives.
    /// </summary>
    public class RedDispatcherEvent: Civilization.Launch.Event.BubbleEventBase
    {
        public Dictionary<int, bool> showDic;
        public RedDispatcherEvent(int eventtype, Dictionary<int,bool> d):base(eventtype)
        {
            this.showDic = d;
        }
    }


    public class RedPointDataService : BaseService
    {

        
        public enum RedNoteType
        {
            /// <summary>
            /// Ints from the record are cast to these members, so values run by position from
            /// RNT_SUPER_WELFARE = 0 up to RNT_MAX = 11. Inserting a member shifts every id after
            /// it.
            /// </summary>
            RNT_NONE = -1,
            RNT_SUPER_WELFARE,
            RNT_FIRST_PAY,
            RNT_INVEST_WELFARE,
            RNT_GROWING_FUND,//成长基金
            RNT_WEEK_WELFARE,
            RNT_MONTH_WELFARE,
            RNT_CONQUER_SHOP,
            RNT_EXCHANEG_SHOP,
            RNT_STYLE,           //皮肤活动中心
            RNT_RUNIS,           //符文
            RNT_SURVEY,          //问卷调查
            RNT_MAX,
        }

        public RedPointRecord mRedPointRecord { get; private set; }

        //全部福利的红点
        public bool WelfareRedpointState
        {
            get
            {
                if(mRedPointRecord==null)
                {
                    return false;
                }
                // True as soon as any enabled id is one of the seven listed kinds;
                // RNT_CONQUER_SHOP, RNT_STYLE, RNT_RUNIS and RNT_SURVEY do not count. A null
                // record or list gives false.
                List<int> list = mRedPointRecord.GetEnableRedList();
                if (list!=null)
                {
                    for (int i=0; i < list.Count; i++)
                    {
                        RedNoteType redType = (RedNoteType)list[i];
                        if(redType==RedNoteType.RNT_SUPER_WELFARE
                            || redType== RedNoteType.RNT_FIRST_PAY
                            || redType == RedNoteType.RNT_INVEST_WELFARE
                            || redType == RedNoteType.RNT_GROWING_FUND
                            || redType == RedNoteType.RNT_WEEK_WELFARE
                            || redType == RedNoteType.RNT_MONTH_WELFARE
                            || redType == RedNoteType.RNT_EXCHANEG_SHOP
                            )
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }




        public override bool Create()
        {
            if (base.Create())
            {
                mRedPointRecord = new RedPointRecord();
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                if (null != mRedPointRecord)
                {
                    mRedPointRecord.QueryData();
                    mRedPointRecord.RegistCallback(OnRedPointRecordChange);
                }
                return true;
            }
            return false;
        }

        void OnRedPointRecordChange(RecordMode mode, Record<RedPointRData> record, RedPointRData item, int row)
        {
            switch (mode)
            {
                case RecordMode.ADD:
                case RecordMode.REMOVE:
                case RecordMode.UPDATE:
                    {

                        if(mRedPointRecord!=null)
                        {
                            // The whole state dictionary is sent, not just the changed row, with
                            // the fixed RedDispatcherE as the event type.
                            Dictionary<int, bool> ds = mRedPointRecord.GetRedStateDic();

                            DispatchEvent(new RedDispatcherEvent(RedDispatcherE, ds));
                           
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 注册红点分发器
        /// </summary>
        /// <param name="redDispa">红点分发器</param>
        /// <param name="index">索引</param>
        public void RegisterRedDispach(RedDispatcher redDispa,int index)
        {
            // The dictionary is created on first registration. Registering an index again replaces
            // its dispatcher, so the last registration wins.
            if(null==mRedDispatcherDic)
            {
                mRedDispatcherDic = new Dictionary<int, RedDispatcher>();
            }
            if (mRedDispatcherDic.ContainsKey(index))
                mRedDispatcherDic[index] = redDispa;
            else
                mRedDispatcherDic.Add(index, redDispa);
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                if (null != mRedPointRecord)
                {
                    mRedPointRecord.Clear();
                    mRedPointRecord.UnRegistCallback(OnRedPointRecordChange);
                }
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (null != mRedPointRecord)
                {
                    mRedPointRecord.Destory();
                    mRedPointRecord = null;
                }
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                Stop();
                Start();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Event type stamped on every RedDispatcherEvent this service dispatches.
        /// </summary>
        public const int RedDispatcherE = 123456;
        Dictionary<int, RedDispatcher> mRedDispatcherDic;
    }
}

/*
 * Builds the lord's buff lists for display. Start takes the player ID from slot 0 of the VarStore
 * and loads BufferSerializer asynchronously. Once it loads, and the ID is not empty, the service
 * queries the role's buffs. The callback stores the buff ID strings, and UpdateBuffList resolves
 * them to BufferInfo, sorts them by BuffType into fight, economy and assist lists, and joins them
 * into AllBuffList. A running LordPanelService is then told to show them.
 */
using System.Collections.Generic;

using UnityEngine;

using Civilization.Lanuch.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Buff;
using Civilization.GameLogic.UI;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Pairs a buff with showTitle, which is true only for the first buff of its category and marks
    /// where each category starts in AllBuffList.
    /// </summary>
    public class LordBuffInfo
    {
        public BufferInfo bufferInfo;
        public bool showTitle;

        public LordBuffInfo(BufferInfo info, bool s)
        {
            bufferInfo = info;
            showTitle = s;
        }
    }
    public class LordDataService : BaseService
    {
        /// <summary>
        /// Set when the config loads and nulled in Destroy; UpdateBuffList does nothing until it
        /// exists.
        /// </summary>
        private BufferSerializer mBuffSerializer;
        private List<LordBuffInfo> mAllBuffList = new List<LordBuffInfo>();
        private List<LordBuffInfo> mFightList = new List<LordBuffInfo>();
        private List<LordBuffInfo> mEconomyList = new List<LordBuffInfo>();
        private List<LordBuffInfo> mAssistList = new List<LordBuffInfo>();

        /// <summary>
        /// Buff IDs from the latest query, held by reference as the callback delivered them.
        /// </summary>
        private List<string> mPlayerBuffStringList;

        /// <summary>
        /// Empty when Start receives no VarStore; in that case the config-load handler sends no
        /// query. RequeryRoleBuff sends with whatever value it holds.
        /// </summary>
        private string mPlayerID;

        public List<LordBuffInfo> AllBuffList
        {
            get { return mAllBuffList; }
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
                mPlayerID = string.Empty;
                if (varStore != null)
                {
                    mPlayerID = varStore.GetString(0);
                }

                API.Serial.GetSerializerAsync<BufferSerializer>(OnConfigLoadHanlder);

                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                if (null != mFightList)
                {
                    mFightList.Clear();
                }
                if (null != mEconomyList)
                {
                    mEconomyList.Clear();
                }
                if (null != mAssistList)
                {
                    mAssistList.Clear();
                }
                if (null != mAllBuffList)
                {
                    mAllBuffList.Clear();
                }
                if (null != mPlayerBuffStringList)
                {
                    mPlayerBuffStringList.Clear();
                }

                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (null != mBuffSerializer)
                {
                    mBuffSerializer = null;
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
        /// Queries buffs only when the serializer loaded and a player ID is known.
        /// </summary>
        private void OnConfigLoadHanlder(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            if (null != serializer && mPlayerID != string.Empty)
            {
                mBuffSerializer = serializer as BufferSerializer;
                API.Buff.QueryRoleBuff(mPlayerID, QUERYTYPE.BUFF, RoleBuffInfoCallBack);
            }
        }

        public void RequeryRoleBuff()
        {
            API.Buff.QueryRoleBuff(mPlayerID, QUERYTYPE.BUFF, RoleBuffInfoCallBack);
        }

        private void RoleBuffInfoCallBack(string strUID, BuffObject obj)
        {
            mPlayerBuffStringList = obj.mBuffList;
            UpdateBuffList();
        }

        /// <summary>
        /// Rebuilds every list from scratch on each callback, so buffs missing from the latest
        /// query disappear.
        /// </summary>
        private void UpdateBuffList()
        {
            if (null == mBuffSerializer)
            {
                return;
            }

            mFightList.Clear();
            mEconomyList.Clear();
            mAssistList.Clear();
            mAllBuffList.Clear();

            List<BufferInfo> bufflist = new List<BufferInfo>();

            if (null != mPlayerBuffStringList)
            {
                for (int i = 0; i < mPlayerBuffStringList.Count; i++)
                {
                    BufferInfo info = mBuffSerializer.GetBufferInfo(mPlayerBuffStringList[i]);
                    if (null != info)
                    {
                        // BuffType 0 is excluded here. Other types that match no case in the
                        // switch below are dropped as well.
                        if (info.BuffType != 0)
                        {
                            bufflist.Add(info);
                        }
                    }
                }
            }

            for (int i = 0; i < bufflist.Count; i++)
            {
                BufferInfo info = bufflist[i];
                switch ((PlayerInfoHelper.BuffType)(info.BuffType))
                {
                    case PlayerInfoHelper.BuffType.Fight:
                        mFightList.Add(new LordBuffInfo(info, mFightList.Count == 0));
                        break;
                    case PlayerInfoHelper.BuffType.Economy:
                        mEconomyList.Add(new LordBuffInfo(info, mEconomyList.Count == 0));
                        break;
                    case PlayerInfoHelper.BuffType.Assist:
                        mAssistList.Add(new LordBuffInfo(info, mAssistList.Count == 0));
                        break;
                }
            }

            // The fixed order is assist, then fight, then economy. Example: buffs F1, E1, A1, F2
            // become A1 (title), F1 (title), F2, E1 (title).
            mAllBuffList.AddRange(mAssistList);
            mAllBuffList.AddRange(mFightList);
            mAllBuffList.AddRange(mEconomyList);

            // The panel is refreshed only while it is running.
            if (API.UIService.StateRunning<LordPanelService>())
            {
                API.UIService.Get<LordPanelService>().ShowBuff();
            }
        }
    }
}

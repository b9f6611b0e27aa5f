/*
 * Requests and caches combat buffs for war-warning and war-fort tiles, keyed by the tile
 * coordinates packed with MathTools.SpellInt. QueryTileBuff records the queried position and sends
 * a custom message chosen by the tile's city type. The server's reply arrives through callbacks
 * registered in Start. Because coordinates are not read from the reply, the handlers store the
 * parsed buff under that recorded position. GetBuff reads the cache, which exists only between
 * Start and Stop; Reset rebuilds it empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.GameLogic.Scene.World;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using System.IO;
using Civilization.Launch;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Tools;
using Civilization.GameLogic.Net;

namespace Civilization.GameLogic.Service
{
    
    public class TileBuffDataSvr : BaseService
	{
        /// <summary>
        /// Each outgoing query pairs with an incoming reply: 323 with 416 for warnings, 325 with
        /// 417 for forts.
        /// </summary>
        private const int WAR_WARN_QUERY_MSG = 323;
        private const int WAR_FORT_QUERY_MSG = 325;
        private const int WAR_WARN_INFO_MSG = 416;
        private const int WAR_FORT_INFO_MSG = 417;

        /// <summary>
        /// Null before Start and after Stop, so GetBuff and the handlers rely on being used only
        /// between the two.
        /// </summary>
        public Dictionary<uint, TileBuffInfoBase> mTileBuffInfoDic { get; private set; }
        public Vector2Int lastQueryPos { get; private set; }

        public override bool Start(VarStore varStore = null)
        {
			if (base.Start(varStore))
			{
                mTileBuffInfoDic = new Dictionary<uint, TileBuffInfoBase>();
                API.Recived.RegistCustomCallback(WAR_FORT_INFO_MSG, OnRecWarFortInfoHandler);
                API.Recived.RegistCustomCallback(WAR_WARN_INFO_MSG, OnRecWarWarnInfoHandler);
                return true;
			}

			return false;
        }

        //外部使用
        public TileBuffInfoBase GetBuff(int posX, int posY)
        {
            // The casts keep only the low 16 bits in an unchecked context, so 65536 maps to 0 and
            // -1 maps to 65535.
            return GetBuff((ushort)posX, (ushort)posY);
        }

        public TileBuffInfoBase GetBuff(ushort posX, ushort posY)
        {
            uint key = MathTools.SpellInt(posX, posY);
            // Returns null when no reply has been stored for the tile.
            if (mTileBuffInfoDic.ContainsKey(key))
            {
                return mTileBuffInfoDic[key];
            }
            return null;
        }

        public void QueryTileBuff(TileInfo tileInfo)
        {
            if (null == tileInfo)
                return;

            QueryTileBuff((int)tileInfo.ServerX, (int)tileInfo.ServerY, tileInfo.CityType);
        }

        /// <summary>
        /// 主动发送请求查询关卡种类
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="cityType"></param>
        public void QueryTileBuff(int x, int y, CityType cityType)
        {
            // Overwritten on every call, even for city types that send nothing, so a reply is
            // filed under whichever position was queried last.
            lastQueryPos = new Vector2Int(x, y);
            switch (cityType)
            {
                case CityType.CONF_CITY_TYPE_WAR_WARNNING:
                    VarStore warVar = VarStore.CreateVarStore();
                    warVar.AddInt((int)C2SWarWarnSubMsg.CONSULT); //info type  查询
                    warVar.AddInt(x);
                    warVar.AddInt(y);
                    Helper.Net.SendCustom(WAR_WARN_QUERY_MSG, warVar);
                    break;
                case CityType.CONF_CITY_TYPE_WAR_FORT:
                    VarStore fortVar = VarStore.CreateVarStore();
                    fortVar.AddInt((int)C2SWarFortSubMsg.C2SWF_QUERY_WAR_FORT_INFO); //info type  查询
                    fortVar.AddInt(x);
                    fortVar.AddInt(y);
                    Helper.Net.SendCustom(WAR_FORT_QUERY_MSG, fortVar);
                    break;
                // Other city types have no buff query and send nothing.
                default:
                    break;
            }

        }

        #region war
        private void OnRecWarWarnInfoHandler(VarStore varStore)
        {
            if (null == varStore || varStore.GetCount() == 0)
            {
                return;
            }

            // The first two values are skipped; the payload starts at index 2.
            int index = 2;
                                                                                                                
            //查询 成功/失败
            S2CWarWarnSubMsg infoType = (S2CWarWarnSubMsg)varStore.GetInt(index++);
            // Other sub-message types are ignored.
            if (infoType == S2CWarWarnSubMsg.S2CWW_QUERY_WAR_WARN_INFO)
            {
                int lostType = varStore.GetInt(index++);     //0-没阻断，无消耗，1-阻断，有消耗
                int effectID = varStore.GetInt(index++);    //buff展示 效果对应指挥部状态id-副本id
                long beginTime = varStore.GetInt64(index++);
                int attackCD = varStore.GetInt(index++);
                // The key comes from lastQueryPos, not from the reply.
                uint key = MathTools.SpellInt((ushort)lastQueryPos.x, (ushort)lastQueryPos.y);
                // The lostType value is passed as the fourth argument and so is stored in
                // allianceOrderAmount.
                WarTileBuffInfo warTileBuffInfo = new WarTileBuffInfo(effectID, beginTime, attackCD, lostType);
                // Replaces any earlier entry for the same tile.
                if (mTileBuffInfoDic.ContainsKey(key)) //已经存在，更新
                {
                    mTileBuffInfoDic[key] = warTileBuffInfo;
                }
                else
                {
                    mTileBuffInfoDic.Add(key,warTileBuffInfo);
                }
            }

        }

        private void OnRecWarFortInfoHandler(VarStore varStore)
        {
            if (null == varStore || varStore.GetCount() == 0)
            {
                return;
            }

            // Uses the same payload offset as the warning handler.
            int index = 2;
            //查询 成功/失败   
            S2CWarFortSubMsg infoType = (S2CWarFortSubMsg)varStore.GetInt(index++);
            if (infoType == S2CWarFortSubMsg.S2CWF_QUERY_WAR_FORT_INFO)
            {
                int lostType = varStore.GetInt(index++);     //0-没阻断，无消耗，1-阻断，有消耗
                int isAlive = varStore.GetInt(index++);  //1-存在，2-已摧毁
                // A destroyed fort (2) stores nothing and leaves any earlier entry for the tile in
                // place; its remaining fields are not read.
                if (isAlive == 1)
                {
                    int effeId = varStore.GetInt(index++);     //buff展示 效果对应指挥部状态id-副本id
                    long beginTime = varStore.GetInt64(index++);
                    int cdTime = varStore.GetInt(index++);
                    // As with warnings, the reply is filed under the last queried position.
                    uint key = MathTools.SpellInt((ushort)lastQueryPos.x, (ushort)lastQueryPos.y);
                    WarTileBuffInfo warTileBuffInfo = new WarTileBuffInfo(effeId, beginTime, cdTime, lostType);
                    if (mTileBuffInfoDic.ContainsKey(key)) //已经存在，更新
                    {
                        mTileBuffInfoDic[key] = warTileBuffInfo;
                    }
                    else
                    {
                        mTileBuffInfoDic.Add(key, warTileBuffInfo);
                    }
                }
            }
           
        }

        #endregion

        public override bool Stop()
        {
			if (base.Stop())
			{
                // The cache is cleared and the handlers unregistered only when base.Stop succeeds.
                if (mTileBuffInfoDic != null)
                {
                    mTileBuffInfoDic.Clear();
                    mTileBuffInfoDic = null;
                }

                API.Recived.UnRegistCustomCallback(WAR_FORT_INFO_MSG, OnRecWarFortInfoHandler);
                API.Recived.UnRegistCustomCallback(WAR_WARN_INFO_MSG, OnRecWarWarnInfoHandler);
                return true;
			}

			return false;
        }

        public override bool Create()
        {
			if (base.Create())
			{
				return true;
			}

			return false;
        }

        public override bool Destroy()
        {
			if (base.Destroy())
			{
				return true;
			}

			return false;
        }

        public override bool Reset()
        {
			if (base.Reset())
			{
                // Stop and Start each do their own work only if their base calls succeed. When
                // both succeed, the cache is a new empty dictionary and both handlers are
                // registered again.
                Stop();
                Start(null);
                return true;
			}

			return false;
        }
    }

    public class TileBuffInfoBase
    {
        public int effectID;                      //buff展示 效果对应指挥部状态id-副本id
        public long beginTime;
        public int cdTime;
        public TileBuffInfoBase(int e, long b, int c)
        {
            effectID = e; beginTime = b; cdTime = c;
        }

        /// <summary>
        /// Remaining cooldown in the server timestamp's units: beginTime + cdTime minus the current
        /// server timestamp. For example, 1000 + 60 − 1030 = 30, and at 1100 it gives −40, so it
        /// goes negative once the cooldown has passed. It is 0 when either stored value is not
        /// positive.
        /// </summary>
        public int restSec
        {
            get
            {
                if (cdTime > 0 && beginTime > 0)
                {
                    return (int)(beginTime + cdTime - API.GameTime.GetServerTimestamp);
                }
                return 0;
            }
        }
    }

    public class WarTileBuffInfo : TileBuffInfoBase
    {
        public int allianceOrderAmount;
        public WarTileBuffInfo(int e,long b,int c,int a):base(e,b,c)
        {
            allianceOrderAmount = a;
        }
    }
}

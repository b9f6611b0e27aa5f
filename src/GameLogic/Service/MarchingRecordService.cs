/*
 * Keeps the client's list of marches and their paths, and raises march events for the world view.
 * Two record sources, own marches and other players' marches, report ADD, UPDATE and REMOVE
 * changes to OnMarchRecordChange. That handler wraps each march in MarchRecordData, destroys
 * marches in the stay sub-state, and otherwise sends a path query. OnMarchData writes the reply's
 * points and times into the stored MarchInfo and raises March_Create or March_Update according to
 * the wrapper's mode. A 3-second repeating timer queries own marches again while their path
 * timestamps are incomplete. Create builds the records and registers the reply handler, Start
 * builds the list and starts the timer, Stop undoes Start, and Destroy releases everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


using Civilization.Core;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Var;

using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.UI;
using System.IO;
namespace Civilization.GameLogic.Service
{
	public class MarchingRecordService : BaseService
	{
		#region 协议枚举
		// cs协议类型
		public enum CS_SUB_MSG
		{
			CS_MSG_QUERY_MARCH = 1,						// 查询行军
			CS_MSG_GUILD_PASS_INFO = 2,					// 查询联盟免战行军
			CS_MSG_QUERY_SPEED_ADD = 3,					// 查询急行军信息
		}
		// sc协议类型
		public enum SC_SUB_MSG
		{
			SC_MSG_QUERY_MARCH = 1,						// 查询行军
			SC_MSG_GUILD_PASS_INFO = 2,					// 查询联盟免战行军
			SC_MSG_GUILD_ADD_PASS = 3,					// 联盟新增免战行军
			SC_MSG_GUILD_DEL_PASS = 4,					// 联盟移除免战行军
			SC_MSG_QUERY_SPEED_ADD = 5,					// 查询急行军信息
		}
		#endregion
		public class MarchRecordData
		{
			public MarchInfo marchInfo;
			/// <summary>
			/// Mode of the latest ADD or UPDATE seen for this march; OnMarchData reads it to choose
			/// between March_Create and March_Update once the path arrives.
			/// </summary>
			public RecordMode mode;

			public MarchRecordData(MarchInfo info, RecordMode rm)
			{
				marchInfo = info;
				mode = rm;
			}
		}

		// 行军信息
		private MyMarchingRecord mMyMarchRecord;
		private OtherMarchingRecord mOtherMarchRecord;
		//记录所有行军信息的列表
		public List<MarchRecordData> MarchRecordList { get; protected set; }

		// 管理查询行军走过坐标点的时间
		private Dictionary<string, long> mCheckQueryMarchInfoTimeDic;
		private string mLoopCheckMarchTimer = "LoopCheckMarchTime";

		// 自己的队伍
		public List<MarchInfo> MineArmy
		{
			get
			{
				if( null != mMyMarchRecord )
				{
					return mMyMarchRecord.Data;
				}

				return null;
			}
		}

		// 所有队伍（除自己外）
		public List<MarchInfo> OtherArmy
		{
			get
			{
				if( null != mOtherMarchRecord )
				{
					return mOtherMarchRecord.Data;
				}
					
				return null;
			}
		}

		/// <summary>
		/// Own marches are searched before the others, so the first uid match wins; the result is
		/// null when neither record holds the uid.
		/// </summary>
		public MarchInfo GetMarchInfoByUID( string UID )
		{
			for( int i = 0; i < mMyMarchRecord.Data.Count; i++ )
			{
				if( UID.Equals( mMyMarchRecord.Data[i].uniqueId ) )
				{
					return mMyMarchRecord.Data[i];
				}
			}

			for( int i = 0; i < mOtherMarchRecord.Data.Count; i++ )
			{
				if( UID.Equals( mOtherMarchRecord.Data[i].uniqueId ) )
				{
					return mOtherMarchRecord.Data[i];
				}
			}

			return null;
		}

		/// <summary>
		/// 通过终点的坐标位置, 尝试获取读行军信息
		/// </summary>
		/// <param name="endPos"></param>
		/// <returns></returns>
		public MarchInfo GetMarchInfoByEndPos( Vector2 endPos )
		{
			for( int i = 0; i < mMyMarchRecord.Data.Count; i++ )
			{
				if( endPos == mMyMarchRecord.Data[i].endDataPos )
				{
					return mMyMarchRecord.Data[i];
				}
			}

			for( int i = 0; i < mOtherMarchRecord.Data.Count; i++ )
			{
				if( endPos == mOtherMarchRecord.Data[i].endDataPos )
				{
					return mOtherMarchRecord.Data[i];
				}
			}

			return null;
		}

		public override bool Create()
		{
			if( base.Create() )
			{
				// The reply handler is registered here and not in Start, so it stays registered
				// across Stop and Start and is removed only in Destroy.
				mMyMarchRecord = new MyMarchingRecord();
				mOtherMarchRecord = new OtherMarchingRecord();
				// 查询行军
				API.Recived.RegistCustomCallback( Define.ServerMsgDefine.SERVER_CUSTOMMSG_MARCH, OnQueryMarchHandler );

				return true;
			}
			return false;
		}

		void OnQueryMarchHandler( VarStore args )
		{
			// The subcode is read at index 2; only SC_MSG_QUERY_MARCH is handled, and other
			// subcodes are ignored.
			int index = 2;
			SC_SUB_MSG msgType = (SC_SUB_MSG)args.GetInt(index++);
			switch (msgType)
			{
				// 查询行军信息
				case SC_SUB_MSG.SC_MSG_QUERY_MARCH:
					{
						OnMarchData(index, args);
					}
					break;
			}
		}

		void OnMarchData( int p, VarStore args )
		{
			string unique = args.GetString(p++);
			// The reply is matched to a wrapper in MarchRecordList; a reply that arrives before
			// Start builds the list, or for a march already removed, only logs a warning.
			MarchRecordData data = this.GetMarchInfoById(unique);
			if (null == data)
			{
				LogHelper.LogWarning("MarchRecordData is NULL at UID = " + unique);
				return;
			}
			MarchInfo marchInfo = data.marchInfo;
			// After the uid, the payload holds a count and then that many x, y, timestamp triples.
			int len = args.GetInt(p++);
			marchInfo.points = new Vector2[len];		// 获取 路径
			marchInfo.times = new List<long>();

			for (int j = 0; j < len; j++)
			{
				int pointX = args.GetInt(p++);
				int pointY = args.GetInt(p++);
				long timeStamp = args.GetInt64(p++);
		
				marchInfo.points[j] = new Vector2(pointX, pointY);
				
				// Zero or negative timestamps are dropped, so times can be shorter than points;
				// with 5 points whose last two stamps are 0, times holds 3, and LoopCheckMarchTime
				// uses that shortfall to query again.
				if( timeStamp > 0 )
				{
					marchInfo.times.Add( timeStamp );
				}
			}


			// A march in the stay sub-state is reported as destroyed even when its path reply
			// arrives.
			if (marchInfo.subMarchState == ServerData.SubMarchState.PURPOSE_SUB_TYPE_STAY)
			{
				VarStore vs = VarStore.CreateVarStore();

				vs.AddObject(marchInfo);
				API.Event.Send(EventDefine.March_Destroy, vs);
			}
			else
			{
				VarStore vs = VarStore.CreateVarStore();

				vs.AddObject(marchInfo);

				if (data.mode == RecordMode.ADD)
				{
					API.Event.Send(EventDefine.March_Create, vs);
				}
				else if (data.mode == RecordMode.UPDATE)
				{
					API.Event.Send(EventDefine.March_Update, vs);
				}
			}
		}

		private MarchRecordData GetMarchInfoById(string armyUID)
		{
			if (MarchRecordList != null)
			{
				for (int i = 0; i < MarchRecordList.Count; i++)
				{
					if (MarchRecordList[i].marchInfo.uniqueId.Equals(armyUID))
					{
						return MarchRecordList[i];
					}
				}
			}

			return null;
		}

		/// <summary>
		/// 行军队伍列表的回调触发,
		/// 行军队伍的变化有三种情况
		/// 1. 新部队-创建
		/// 2. 移除部队-销毁
		/// 3. 行军中的数据变化-更新
		/// </summary>
		/// <param name="mode"></param>
		/// <param name="record"></param>
		/// <param name="item"></param>
		/// <param name="row"></param>
		private void OnMarchRecordChange( RecordMode mode, Record<MarchInfo> record, MarchInfo item, int row )
		{
			string log = string.Empty;
			if (item != null)
			{
				log = API.StringHelper.StringBuilder("MarchRecordMode:", mode, "\t", item.LogData);
			}
			LogHelper.Log(log);
			if( mode == RecordMode.ADD ) // 新增
			{
				// Every new march gets a wrapper; a stay march is destroyed at once, and any other
				// march waits for its path reply before March_Create is raised.
				MarchRecordData record2 = new MarchRecordData(item, mode);
				if (!MarchRecordList.Contains(record2))
				{
					MarchRecordList.Add(record2);
				}
				if ( item.subMarchState == SubMarchState.PURPOSE_SUB_TYPE_STAY )
				{
					VarStore vs = VarStore.CreateVarStore();

					vs.AddObject( item );
					API.Event.Send(EventDefine.March_Destroy, vs);
				}
				else
				{
					QueryMarchInfo( item );
				}
			}
			else if( mode == RecordMode.UPDATE ) // 更新
			{
				MarchRecordData record2 = GetMarchInfoById(item.uniqueId);
				if (record2 != null)
				{
					// Switching the stored mode makes the next path reply raise March_Update
					// instead of March_Create.
					record2.mode = RecordMode.UPDATE;
				}
				else
				{
					record2 = new MarchRecordData(item, mode);
					if (!MarchRecordList.Contains(record2))
					{
						MarchRecordList.Add(record2);
					}
				}
				
				if (item.subMarchState == SubMarchState.PURPOSE_SUB_TYPE_STAY)
				{
					VarStore vs = VarStore.CreateVarStore();
					vs.AddObject(item);
					API.Event.Send(EventDefine.March_Destroy, vs);
				}
				else
				{
					QueryMarchInfo( item );
				}
			}
			else if( mode == RecordMode.REMOVE ) // 删除
			{
				MarchInfo info = null;
				MarchRecordData record2 = GetMarchInfoById(item.uniqueId);
				if (record2 != null)
				{
					// The stored wrapper's MarchInfo is preferred because path replies wrote
					// points and times into it; the incoming item is the fallback.
					info = record2.marchInfo;
				}
				else
				{
					LogHelper.LogWarning("MarchRecordData is NULL at UID = " + item.uniqueId);
					info = item;
				}
				
				if (info != null)
				{
					VarStore vs = VarStore.CreateVarStore();

					vs.AddObject(info);
					API.Event.Send(EventDefine.March_Destroy, vs);
					MarchRecordList.Remove(record2);
					// When the removed march ended on the tile currently clicked on the world map,
					// that tile's detail is requested again.
					if (WorldMapManager.Instance != null)
					{
						if (WorldMapManager.Instance.CurClickCoord.x == (int)info.endDataPos.x
						    && WorldMapManager.Instance.CurClickCoord.y == (int)info.endDataPos.y)
						{
							if (Helper.worldTileCache != null)
							{
								Helper.worldTileCache.RequestTileDedailInfo(WorldMapManager.Instance.CurClickCoord.x, 
								                                 WorldMapManager.Instance.CurClickCoord.y);
							}
						}
					}
				}
			}

			// Sent for every mode after the mode-specific handling, carrying the mode as an int
			// and the incoming item.
			VarStore vs2 = VarStore.CreateVarStore();

			vs2.AddInt( (int) mode );
			vs2.AddObject( item );
			API.Event.Send(EventDefine.Reserved_Message_Define_11, vs2 );
		}

		public void QueryMarchInfo( MarchInfo info )
		{
			VarStore vs2 = VarStore.CreateVarStore();
			
			// 1 equals CS_MSG_QUERY_MARCH; the request carries the march uid and the player id,
			// and the reply comes back through OnQueryMarchHandler.
			vs2.AddInt( 1 );
			vs2.AddString( info.uniqueId );
			vs2.AddString( info.playerId );
			
			Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MARCH, vs2);
		}

		public override bool Start(VarStore varStore = null)
		{
			if ( base.Start(varStore) )
			{
				// Both collections are rebuilt on each Start, so a Reset drops earlier wrappers
				// and earlier query times.
				MarchRecordList = new List<MarchRecordData>();
				mCheckQueryMarchInfoTimeDic = new Dictionary<string, long>();

				mMyMarchRecord.RegistCallback( OnMarchRecordChange );
				mMyMarchRecord.QueryData();
				mOtherMarchRecord.RegistCallback( OnMarchRecordChange );
				mOtherMarchRecord.QueryData();
				// Any existing timer with this name is destroyed first, so only one 3-second loop
				// runs after repeated Starts.
				if( Helper.Timer.IsHaveTimer( mLoopCheckMarchTimer ) )
				{
					Helper.Timer.DestroyTimer( mLoopCheckMarchTimer );
				}
				Helper.Timer.CreateRepeatTimer( mLoopCheckMarchTimer, 3.0f, LoopCheckMarchTime );
				return true;
			}
			return false;
		}

		public override bool Stop()
		{
			if ( base.Stop() )
			{
				if( Helper.Timer.IsHaveTimer( mLoopCheckMarchTimer ) )
				{
					Helper.Timer.DestroyTimer( mLoopCheckMarchTimer );
				}
				
				if( null != MarchRecordList )
				{
					MarchRecordList.Clear();
				}

				mMyMarchRecord.UnRegistCallback( OnMarchRecordChange );
				mMyMarchRecord.Clear();
				mOtherMarchRecord.UnRegistCallback( OnMarchRecordChange );
				mOtherMarchRecord.Clear();

				return true;
			}
			return false;
		}

		public override bool Destroy()
		{
			if ( base.Destroy() )
			{
				mMyMarchRecord.Destory();
				mMyMarchRecord = null;

				if( null != MarchRecordList )
				{
					MarchRecordList.Clear();
					MarchRecordList = null;
				}

				if( null != mCheckQueryMarchInfoTimeDic )
				{
					mCheckQueryMarchInfoTimeDic.Clear();
					mCheckQueryMarchInfoTimeDic = null;
				}
				mOtherMarchRecord.Destory();
				mOtherMarchRecord = null;

				API.Recived.UnRegistCustomCallback( Define.ServerMsgDefine.SERVER_CUSTOMMSG_MARCH, OnQueryMarchHandler );

				return true;
			}
			return false;
		}

		public override bool Reset()
		{
			if ( base.Reset() )
			{
				Stop();
				Start();

				return true;
			}
			return false;
		}

		/// <summary>
		/// 循环检查行军是否需要查询点的时间
		/// </summary>
		/// <param name="var"></param>
		private void LoopCheckMarchTime(VarStore var)
		{
			// Only own marches are checked; other players' marches are not queried again here.
			if (mMyMarchRecord == null )
			{
				return;
			}
			List<MarchInfo> tempMyArmy = mMyMarchRecord.Data;
			if( null == tempMyArmy)
			{
				return;
			}

			long nowTime = API.GameTime.GetServerTimestamp;
			MarchInfo info = null;
			for (int i = 0; i < tempMyArmy.Count; i++)
			{
				info = tempMyArmy[i];
				if( null == info || null == info.times)
				{
					continue;
				}

				if( info.times.Count <= 3 )
				{
					continue;
				}

				// A march is queried again when some path points still lack a timestamp and the
				// third-from-last known stamp is already past; for example, 10 points with 6
				// stamps where times[3] is less than now.
				if( info.times.Count < info.points.Length && info.times[info.times.Count - 3] < nowTime )
				{
					// 在这个期间, 有可能已经尝试查询过,
					// 为了减少服务器压力, 这个查询的时候做一个判断
					if( mCheckQueryMarchInfoTimeDic.ContainsKey( info.uniqueId ) )
					{
						// A repeat query waits until the time since the last query for this uid
						// reaches moveSpeed / 10; with moveSpeed 200 that is 20 server-time units.
						if (nowTime - mCheckQueryMarchInfoTimeDic[info.uniqueId] < info.moveSpeed / 10.0f)
						{
							continue;
						}

						mCheckQueryMarchInfoTimeDic[info.uniqueId] = nowTime;
					}
					else
					{
						mCheckQueryMarchInfoTimeDic.Add( info.uniqueId, nowTime );
					}

					QueryMarchInfo( info );
				}
			}
		}
	}
}

/*
 * Keeps two server-synced records of army positions, one for the player's own armies and one for
 * other armies, and answers lookups over them by UID or map tile. Create builds both records,
 * Start registers change handlers and queries the data, Stop unregisters the handlers and clears
 * the records, and Destroy releases them. Create must run before Start or any lookup, because the
 * fields are null until then. Changes to the player's own armies are re-sent as ArmyPos_Create or
 * ArmyPos_Destroy events that carry the changed item.
 */
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.Service
{
	/// <summary>
	/// 部队坐标服务
	/// </summary>
	public class ArmyPosRecordService : BaseService
	{
		#region 数据
		/// <summary>
		/// Both records are null before Create and after Destroy, so every member that reads them
		/// depends on that lifecycle.
		/// </summary>
		private ArmyPosRecord mArmyPosRecord;//己方军队数据
		private OtherArmyPosRecord mOtherArmyPosRecord;//敌方军队数据
		#endregion

		#region 功能接口
		/// <summary>
		/// 构造函数
		/// </summary>
		public ArmyPosRecordService() : base()
		{
		}

		/// <summary>
		/// 获取自己部队数据
		/// </summary>
		public System.Collections.Generic.List<ArmyPos> ArmyDatas
		{
			// Returns the record's own list rather than a copy, and throws a
			// NullReferenceException if Create has not run.
			get { return mArmyPosRecord.Data; }
		}

		/// <summary>
		/// 获取敌方部队数据
		/// </summary>
		public System.Collections.Generic.List<OtherArmyPos> OtherArmyDatas
		{
			get { return mOtherArmyPosRecord.Data; }
		}


		/// <summary>
		/// 创建
		/// </summary>
		public override bool Create()
		{
			// If the base service fails to create, the records are never built and the failure is
			// passed up.
			if (!base.Create())
				return false;

			mArmyPosRecord = new ArmyPosRecord();
			mOtherArmyPosRecord = new OtherArmyPosRecord();

			return true;
		}

		/// <summary>
		/// 启动
		/// </summary>
		public override bool Start(Core.Var.VarStore varStore = null)
		{
			if (!base.Start(varStore))
				return false;

			//监听部队数据返回
			mArmyPosRecord.RegistCallback(OnArmyPosRecordChange);
            // The handler is registered before the query is issued, so changes that follow from
            // the query reach OnArmyPosRecordChange.
            mArmyPosRecord.QueryData();

            //敌方军队
            mOtherArmyPosRecord.RegistCallback(OnOtherArmyPosRecordChange);
            mOtherArmyPosRecord.QueryData();
			return true;
		}

		/// <summary>
		/// 停止
		/// </summary>
		public override bool Stop()
		{
			if (!base.Stop())
				return false;

			mArmyPosRecord.UnRegistCallback(OnArmyPosRecordChange);
			// Stop keeps the record objects, so a later Start can reuse them. Only Destroy sets
			// them to null.
			mArmyPosRecord.Clear();

			//敌方数据
			mOtherArmyPosRecord.UnRegistCallback(OnOtherArmyPosRecordChange);
			mOtherArmyPosRecord.Clear();
			return true;
		}

		/// <summary>
		/// 销毁
		/// </summary>
		public override bool Destroy()
		{
			if (!base.Destroy())
				return false;

			// The null checks let Destroy run after a failed Create or a second time without
			// throwing.
			if (mArmyPosRecord != null)
			{
				mArmyPosRecord.Destory();
				mArmyPosRecord = null;
			}

			if (mOtherArmyPosRecord != null)
			{
				mOtherArmyPosRecord.Destory();
				mOtherArmyPosRecord = null;
			}

			return true;
		}

		/// <summary>
		/// 重置
		/// </summary>
		public override bool Reset()
		{
			if (!base.Reset())
				return false;

			// Stop followed by Start re-registers the handlers and queries both records again.
			// Start gets no VarStore here.
			Stop();
			Start();

			return true;
		}

		/// <summary>
		/// 获取包含的部队信息
		/// </summary>
		/// <param name="strUID">部队唯一Id</param>
		/// <returns></returns>
		public ArmyPosBase GetAllArmyPosInfoInclude(string strUID)
		{
			// Own armies are searched first, so a UID found in both records returns the own entry.
			// The method returns null if neither record has it.
			ArmyPosBase arminfo = GetArmyPosInfo(strUID);
			if (arminfo != null) return arminfo;

			arminfo = GetOtherArmyPosInfo(strUID);
			if (arminfo != null) return arminfo;
			return null;
		}

		/// <summary>
		/// 获取己方部队信息
		/// </summary>
		/// <param name="strUID">部队唯一Id</param>
		/// <returns></returns>
		public ArmyPos GetArmyPosInfo(string strUID)
		{
			// A linear scan that returns the first army whose UID matches.
			for (int i = 0; i < mArmyPosRecord.Data.Count; i++)
			{
				var data = mArmyPosRecord.Data[i];
				if (data.strArmyUID.Equals(strUID))
				{
					return data;
				}
			}


			return null;
		}

		/// <summary>
		/// 获取敌方部队信息
		/// </summary>
		/// <param name="strUID">部队唯一Id</param>
		/// <returns></returns>
		public OtherArmyPos GetOtherArmyPosInfo(string strUID)
		{
			for (int i = 0; i < mOtherArmyPosRecord.Data.Count; i++)
			{
				var data = mOtherArmyPosRecord.Data[i];
				if (data.strArmyUID.Equals(strUID))
				{
					return data;
				}
			}


			return null;
		}

		/// <summary>
		/// 获取部队时间
		/// </summary>
		/// <param name="ServerX"></param>
		/// <param name="ServerY"></param>
		/// <returns></returns>
		public long GetArmyPosTime(int ServerX, int ServerY)
		{
			for (int i = 0; i < mArmyPosRecord.Data.Count; i++)
			{
				ArmyPos data = mArmyPosRecord.Data[i];
				if (data.nPosX == ServerX && data.nPosY == ServerY)
				{
					// Gives the remaining time of the first army on the tile that has not yet
					// finished. For example, lEndTime 1000 with a server timestamp of 940 returns
					// 60. If the difference is zero or less, the scan moves on, and it returns 0
					// when no army has time left.
					long endTime = data.lEndTime - API.GameTime.GetServerTimestamp;
					if (endTime > 0)
					{
						return endTime;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// 获取坐标上的部队
		/// </summary>
		/// <param name="ServerX"></param>
		/// <param name="ServerY"></param>
		/// <returns></returns>
		public System.Collections.Generic.List<ArmyPos> GetArmyPosInfo(int ServerX, int ServerY)
		{
			// Always returns a new list, which is empty when no own army is on the tile.
			System.Collections.Generic.List<ArmyPos> list = new System.Collections.Generic.List<ArmyPos>();

			for (int i = 0; i < mArmyPosRecord.Data.Count; i++)
			{
				ArmyPos data = mArmyPosRecord.Data[i];

				if (data.nPosX == ServerX && data.nPosY == ServerY)
				{
					list.Add(data);
				}
			}

			return list;
		}


		/// <summary>
		/// 己方军队
		/// </summary>
		/// <param name="mode"></param>
		/// <param name="record"></param>
		/// <param name="item"></param>
		/// <param name="row"></param>
		private void OnArmyPosRecordChange(Core.Net.RecordMode mode, Core.Net.Record<ArmyPos> record, ArmyPos item, int row)
		{
			if (mode == Core.Net.RecordMode.ADD || mode == Core.Net.RecordMode.UPDATE)
			{
				// ADD and UPDATE both send ArmyPos_Create, so listeners get Create again for an
				// army they already know when it updates. Each event gets a new VarStore holding
				// the changed item.
				var pVarStore = Core.Var.VarStore.CreateVarStore();
				pVarStore.AddObject(item);
				API.Event.Send(Launch.Event.EventDefine.ArmyPos_Create, pVarStore);
			}
			else if (mode == Core.Net.RecordMode.REMOVE)
			{
				//删除各种数据
				var pVarStore = Core.Var.VarStore.CreateVarStore();
				pVarStore.AddObject(item);
				API.Event.Send(Launch.Event.EventDefine.ArmyPos_Destroy, pVarStore);
			}
		}

		/// <summary>
		/// 敌方军队
		/// </summary>
		/// <param name="mode"></param>
		/// <param name="record"></param>
		/// <param name="item"></param>
		/// <param name="row"></param>
		private void OnOtherArmyPosRecordChange(Core.Net.RecordMode mode, Core.Net.Record<OtherArmyPos> record, OtherArmyPos item, int row)
		{
		}

		#endregion
	}
}

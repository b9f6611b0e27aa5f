/*
 * Keeps the player's task, daily affairs and vitality task records on the client, indexes tasks by
 * type, and turns record changes and two custom server messages into game events and UI. Create
 * builds the containers, queries the three records and hooks their change callbacks plus the
 * server handlers. Start and every task record change run InitDictionary, which rebuilds
 * TaskDictionary and resends both red-point events. Stop clears and unhooks the records, and
 * Destroy also drops the server handlers. Task configuration comes from TaskMainSerializer, and
 * submit, exchange and option choices go out as custom net messages.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.Core.Var;
using Civilization.Core.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Net;
using Civilization.Logic.InnerCity;
using Civilization.GameLogic.Task;
using Civilization.GameLogic.Define;
using CA = Civilization.GameLogic.UI.CommonUIHelper.OpenTradeType;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Manager;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.Service
{
	public class TaskDataService : BaseService
	{
		/// <summary>
		/// Source of every task lookup and red-point check; all these methods read its Data list
		/// directly.
		/// </summary>
		TaskRecord taskRecord = null;
		DailyAffairsRecord dailyAffairsRecord = null;
		VitalityTaskRecord vitalityTaskRecord = null;
		private SevenLoginSerializer _sevenLoginSerializer = null;
		/// <summary>
		/// Builds TaskTypeBase instances by criteria type; initialised in Create and destroyed in
		/// Destroy.
		/// </summary>
		TaskTypeFactory typeFactory = new TaskTypeFactory ();

		/// <summary>
		/// Fetched lazily on first use, so seven-login red-point checks only touch the serializer
		/// when a seven-login task is submittable.
		/// </summary>
		SevenLoginSerializer sevenLoginSerializer {
			get 
			{
				if (_sevenLoginSerializer == null) 
				{
					_sevenLoginSerializer = API.Serial.GetSerializer<SevenLoginSerializer> ();
				}
				return _sevenLoginSerializer;
			}
		}
		/// <summary>
		/// 按任务类型将任务数据进行分类
		/// key为任务类型，value为同类型的任务数据列表
		/// </summary>
		public Dictionary<TaskTypes, Dictionary<int, TaskData>> TaskDictionary {
			private set ;
			get ;
		}

		//按enum类型进行组合的本地数据表
		Dictionary<int, TaskTypeBase> taskTypeDic = null;

		public TaskDataService ()
			:base()
		{
			
		}

		/// <summary>
		/// Order matters: the dictionaries must exist before InitDictionary runs in Start or from a
		/// record callback. Each record is created, queried and then given its change callback.
		/// </summary>
		public override bool Create ()
		{
			if (base.Create ())
			{
				typeFactory.Init ();

                TaskDictionary = new Dictionary<TaskTypes, Dictionary<int, TaskData>>();
                taskTypeDic = new Dictionary<int, TaskTypeBase>();

                taskRecord = new TaskRecord ();
				taskRecord.QueryData ();
				taskRecord.RegistCallback (OnTaskRecordChange);

                dailyAffairsRecord = new DailyAffairsRecord();
                dailyAffairsRecord.QueryData();
                dailyAffairsRecord.RegistCallback(OnDailyAffairsRecordChange);

                vitalityTaskRecord = new VitalityTaskRecord();
                vitalityTaskRecord.QueryData();
                vitalityTaskRecord.RegistCallback(OnVitalityTaskRecordChange);

                // These server handlers stay registered through Stop and are removed only in
                // Destroy.
                API.Recived.RegistCustomCallback (ServerMsgDefine.SERVER_CUSTOMMSG_TASK_MSG, OnReciveTaskMsg);
				API.Recived.RegistCustomCallback (ServerMsgDefine.SERVER_CUSTOMMSG_DAILY_AFFAIRS, OnDailyAffairsMsg);

				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds the type index from whatever the task record holds now and sends the initial
		/// red-point events.
		/// </summary>
		public override bool Start (VarStore varStore = null)
		{
			if (base.Start (varStore))
			{
				InitDictionary ();
				return true;
			}
			return false;
		}

		public override bool Reset ()
		{
			if (base.Reset ())
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Clears the index and the record contents and unhooks the record callbacks. The task and
		/// daily affairs message handlers remain active.
		/// </summary>
		public override bool Stop ()
		{
			if (base.Stop ())
			{
                TaskDictionary.Clear();
                taskTypeDic.Clear();
                taskRecord.Clear ();
				taskRecord.UnRegistCallback (OnTaskRecordChange);

                dailyAffairsRecord.Clear();
                dailyAffairsRecord.UnRegistCallback(OnDailyAffairsRecordChange);

                vitalityTaskRecord.Clear();
                vitalityTaskRecord.UnRegistCallback(OnVitalityTaskRecordChange);

                return true;
			}
			return false;
		}

		/// <summary>
		/// Unhooks the records only if they were created, but clears both dictionaries
		/// unconditionally, so Create must have succeeded first.
		/// </summary>
		public override bool Destroy ()
		{
			if (base.Destroy ())
			{
                API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_TASK_MSG, OnReciveTaskMsg);
                API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_DAILY_AFFAIRS, OnDailyAffairsMsg);

                if (taskRecord != null)
                {
                    taskRecord.UnRegistCallback(OnTaskRecordChange);
                }
                if (dailyAffairsRecord != null)
                {
                    dailyAffairsRecord.UnRegistCallback(OnDailyAffairsRecordChange);
                }
                if (vitalityTaskRecord != null)
                {
                    vitalityTaskRecord.UnRegistCallback(OnVitalityTaskRecordChange);
                }
				TaskDictionary.Clear();
                taskTypeDic.Clear();
                typeFactory.Destroy ();

				return true;
			}
			return false;
		}

        #region Record的集合数据
        /// <summary>
        /// Returns the record's own list, not a copy. It is null until Create has run.
        /// </summary>
        public List<DailyAffairsData> DailyAffairsList
        {
            get
            {
                if (dailyAffairsRecord != null)
                {
                    return dailyAffairsRecord.Data;
                }
                return null;
            }
        }

        public List<VitalityTaskData> VitalityTaskDataList
        {
            get
            {
                if (vitalityTaskRecord != null)
                {
                    return vitalityTaskRecord.Data;
                }
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Linear scan that returns the first row matching both the affairs ID and the row value,
        /// or null when the record is empty or missing.
        /// </summary>
        public DailyAffairsData GetDailyAffairsData(int DailyAffairID, int row)
        {
            if (dailyAffairsRecord == null || dailyAffairsRecord.Data == null || dailyAffairsRecord.Data.Count <= 0)
            {
                return null;
            }
            DailyAffairsData data = null;
            for (int i = 0; i < dailyAffairsRecord.Data.Count; i++)
            {
                data = dailyAffairsRecord.Data[i];
                if (data != null && data.DailyAffairsID == DailyAffairID && data.Row == row)
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on the row value alone, so the first entry with that row wins whatever its
        /// affairs ID.
        /// </summary>
        public DailyAffairsData GetDailyAffairsData(int row)
        {
            if (dailyAffairsRecord == null || dailyAffairsRecord.Data == null || dailyAffairsRecord.Data.Count <= 0)
            {
                return null;
            }
            DailyAffairsData data = null;
            for (int i = 0; i < dailyAffairsRecord.Data.Count; i++)
            {
                data = dailyAffairsRecord.Data[i];
                if (data != null && data.Row == row)
                {
                    return data;
                }
            }
            return null;
        }

		/// <summary>
		/// First entry whose ID matches, scanning in record order; null entries are skipped.
		/// </summary>
		public VitalityTaskData GetVitalityTaskData(int ID)
		{
			if (vitalityTaskRecord == null || vitalityTaskRecord.Data == null || vitalityTaskRecord.Data.Count <= 0)
			{
				return null;
			}
			VitalityTaskData data = null;
			for (int i = 0; i < vitalityTaskRecord.Data.Count; i++)
			{
				data = vitalityTaskRecord.Data[i];
				if (data != null && data.ID == ID)
				{
					return data;
				}
			}
			return null;
		}

        private void OnDailyAffairsMsg(VarStore args)
        {
            // Values are read from index 2 onward; indices 0 and 1 are not read by this handler.
            int varIdx = 2;
            int Type = args.GetInt(varIdx++);

            if (Type == 1)
            {
            }
        }

		private void OnReciveTaskMsg (VarStore args)
		{
			// The sub-type at index 2 decides how many further values follow: type 2 carries a
			// task ID and a prompt string, and type 3 carries one task ID.
			int varIdx = 2;
			int type = args.GetInt (varIdx++);

			if (type == 1) {

			} else if (type == 2) {
				int taskID = args.GetInt (varIdx++);
				string prompt = args.GetString (varIdx++);

				// A type 2 message is only logged as a warning with its task ID and prompt.
				LogHelper.LogWarning ("TaskID:" + taskID + "      Prompt:" + prompt);
				return;
			} else if (type == 3) {
				int taskID = args.GetInt (varIdx++);
				// A type 3 message names a committed task. Its configuration picks the reward
				// display, and nothing happens if the config is missing.
				var taskInfo = GetTaskMainInfo (taskID);
				if (taskInfo != null) {
					// Seven-login tasks get the full reward panel; every other type uses the
					// common award panel with the same award ID.
					if (taskInfo.Type == (int)TaskTypes.TASK_TYPE_SEVEN_LOGIN)
					{
						var award = new List<string>() ;
						award.Add (taskInfo.AwardID);

						var awardDataList = new List<AwardItemCellData> ();

						// Expands the single award ID into item cells. The panel opens only when
						// at least one cell results.
						API.CommonUI.GetAward (award, ref awardDataList);

						if (awardDataList != null && awardDataList.Count > 0) {
							// Show FullRewardPanel;
							var rewardItemDataList = new List<PropItemCellClass2.ItemData> ();
							// Each award cell becomes an item entry of string ID and count for the
							// reward panel.
							for (int i = 0; i < awardDataList.Count; ++i) {
								rewardItemDataList.Add (
									new PropItemCellClass2.ItemData (
										awardDataList[i].strID,
										awardDataList[i].ItemCount
									)
								);
							}

							FullRewardClass fullRewardClass = new FullRewardClass (rewardItemDataList, null, null);
							fullRewardClass.strItemRewardContent = API.Text.GetUIString ("UI_CDialog_TradeHouse_03");

							VarStore args1 = VarStore.CreateVarStore ();
							args1.AddObject (fullRewardClass);
							API.UIService.Open<FullRewardPanelService> (args1);
						}
					}
					else
					{
						var tar = new List<string> () {
							taskInfo.AwardID
						};
						API.CommonUI.ShowAwardPanel (tar);
					}
					// Sent for every type 3 message whose task config exists, even if no reward
					// panel was shown.
					API.Event.Send (Civilization.Launch.Event.EventDefine.OnCommitTaskSuccess, null);
				}
			}
		}

		/// <summary>
		/// Rebuilds the whole type index from scratch and recomputes both red points in one pass
		/// over the task record.
		/// </summary>
		private void InitDictionary()
		{
			bool hasRedPoint = false;
			bool hasLoginRedPoint = false;

            TaskDictionary.Clear();
            taskTypeDic.Clear();

			if (taskRecord != null && taskRecord.Data.Count > 0)
			{
				TaskData data = null;
				for ( int i = 0; i < taskRecord.Data.Count; ++i )
				{
					data = taskRecord.Data[i];
					if ( data != null )
					{
						// Only submittable tasks can raise a red point. Main and branch tasks
						// raise the task red point, and seven-login tasks raise the login red
						// point.
						if ( data.TaskState == TaskStatusTypes.TASK_STATUS_CANSUBMIT )
                        {
							if ( data.TaskType == TaskTypes.TASK_TYPE_MAIN || data.TaskType == TaskTypes.TASK_TYPE_BRANCH )
							{
								hasRedPoint = true;
							} else if (data.TaskType == TaskTypes.TASK_TYPE_SEVEN_LOGIN) {
								// A day of -1 means no day is mapped to the task. Example: a task
								// mapped to day 3 lights the login red point only when
								// MonthlyLoginCount is 3 or more.
								int day = sevenLoginSerializer.GetDayByTaskID(data.TaskID);
								if (day != -1 && day <= API.Role.MonthlyLoginCount) {
									hasLoginRedPoint = true;
								}
							}
						}

						Dictionary<int, TaskData> outDataDic = null;
						// Tasks are grouped by TaskType and then TaskID. A repeated TaskID within
						// one type keeps the later row.
						if ( TaskDictionary.TryGetValue ( data.TaskType, out outDataDic ) )
						{
							if ( !outDataDic.ContainsKey (data.TaskID) )
							{
								outDataDic.Add ( data.TaskID, data );
							}
							else
							{
								outDataDic [ data.TaskID ] = data;
							}
						}
						else
						{
							outDataDic = new Dictionary<int, TaskData> ();
							outDataDic.Add ( data.TaskID, data );
							TaskDictionary.Add ( data.TaskType, outDataDic );
						}
					}
				}
			}

			// Both events are sent even when the record is empty, so listeners receive false and
			// can clear their markers.
			VarStore args = VarStore.CreateVarStore ();
			args.AddBool (hasRedPoint);
			API.Event.Send ( Civilization.Launch.Event.EventDefine.OnTaskRedPointChange, args );

			VarStore loginArgs = VarStore.CreateVarStore ();
			loginArgs.AddBool (hasLoginRedPoint);
			API.Event.Send (Civilization.Launch.Event.EventDefine.OnTaskLoginRedPointChange, loginArgs);
		}

		/// <summary>
		/// 返回主城界面需要显示的任务.
		/// </summary>
		public void GetShowTask(ref TaskMainInfo mainInfo, ref TaskMainInfo subInfo)
		{
			// Main slot priority: any visible main task, then a submittable branch, then any
			// branch, then an access-resource task.
			mainInfo = GetTaskInfoByType (TaskTypes.TASK_TYPE_MAIN);
			if (mainInfo == null) {
				mainInfo = GetCompleteTaskInfoByType (TaskTypes.TASK_TYPE_BRANCH);
			}
			if (mainInfo == null) {
				mainInfo = GetTaskInfoByType (TaskTypes.TASK_TYPE_BRANCH);
			}
			if (mainInfo == null) {
				mainInfo = GetTaskInfoByType(TaskTypes.TASK_TYPE_ACCESS_RESOURCE);
			}

			// The side slot considers ruins battle tasks only while IsInRuinsVal is 1. Each later
			// fallback runs only while subInfo is still null.
			if (API.Role.IsInRuinsVal == 1) {
				subInfo = GetTaskInfoByType (TaskTypes.TASK_TYPE_RUINS_BATTLE);
			}
			if (subInfo == null) {
				// Passing mainInfo excludes the task already chosen for the main slot, so one task
				// never fills both slots.
				subInfo = GetCompleteTaskInfoByType( TaskTypes.TASK_TYPE_ACCESS_RESOURCE, mainInfo );
			}
			if (subInfo == null) {
				subInfo = GetCompleteTaskInfoByType( TaskTypes.TASK_TYPE_BRANCH, mainInfo );
			}
			if (subInfo == null) {
				subInfo = GetTaskInfoByType( TaskTypes.TASK_TYPE_ACCESS_RESOURCE, mainInfo );
			}
			if (subInfo == null) {
				subInfo = GetTaskInfoByType( TaskTypes.TASK_TYPE_BRANCH, mainInfo );
			}
		}

		/// <summary>
		/// The chunk table is loaded from a path made of XMLPath, the player's inner-city style
		/// name, "/" and "InnerCityChunk".
		/// </summary>
		public Vector3 GetInnerCityChunckPosition(int chunckid)//获得内城chunk的世界坐标位置
		{
			InnerCityChunkSerializer temSerializer= API.Serial.GetSerializer<InnerCityChunkSerializer>(API.StringHelper.StringBuilder( ResourceDefine.XMLPath,((Civilization.Logic.InnerCity.BuildStyle)API.Role.InnerCityStyle).ToString(),"/","InnerCityChunk"));

			if(temSerializer!=null)
			{
				InnerCityChunkInfo temInfo=temSerializer.GetInnerCityChunkInfo(chunckid);
                if (temInfo != null)
                { 
                    return temInfo.ModelPosition;
                }
			}
			// Returned when the serializer or the chunk entry is missing, so callers cannot tell a
			// missing chunk from a real origin position.
			return UnityEngine.Vector3.zero;

		}

		/// <summary>
		/// Walks the record from its last row to its first, so later rows win. A match must be a
		/// visible config of the given type in submittable state, and it must differ from
		/// taskInfo's TaskID when taskInfo is given.
		/// </summary>
		private TaskMainInfo GetCompleteTaskInfoByType( TaskTypes type, TaskMainInfo taskInfo = null ) {
			// Dereferences taskRecord without a check, so it relies on Create having run.
			for ( int i = this.taskRecord.Data.Count - 1; 0 <= i; i-- ) {
				TaskData data = this.taskRecord.Data [i];
				TaskMainSerializer ser = API.Serial.GetXmlSerializer<TaskMainSerializer> ( string.Empty );
				if ( ser != null && data != null ) {
					var mainTaskInfo = ser.GetTaskMainInfo ( data.TaskID );
					if ( mainTaskInfo != null && mainTaskInfo.Show && mainTaskInfo.Type == ( int ) type && data.TaskState == TaskStatusTypes.TASK_STATUS_CANSUBMIT ) {
						if ( taskInfo != null ) {
							if ( mainTaskInfo.TaskID != taskInfo.TaskID ) {
								return mainTaskInfo;
							}
						} else {
							return mainTaskInfo;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same walk and exclusion as GetCompleteTaskInfoByType, but any task state qualifies.
		/// </summary>
		private TaskMainInfo GetTaskInfoByType( TaskTypes type, TaskMainInfo taskInfo = null )
		{
			for ( int i = this.taskRecord.Data.Count - 1; 0 <= i; i-- )
			{
				TaskData data = this.taskRecord.Data[i];
				TaskMainSerializer ser = API.Serial.GetXmlSerializer<TaskMainSerializer> ( string.Empty );
				if ( ser != null && data != null )
				{
					var mainTaskInfo = ser.GetTaskMainInfo ( data.TaskID );
					if ( mainTaskInfo != null && mainTaskInfo.Show && mainTaskInfo.Type == ( int ) type )
					{
						if ( taskInfo != null )
						{
							if ( mainTaskInfo.TaskID != taskInfo.TaskID )
							{
								return mainTaskInfo;
							}
						}
						else
						{
							return mainTaskInfo;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Applies the same main/branch rule as InitDictionary on demand and stops at the first
		/// submittable match.
		/// </summary>
		public bool GetRedPoint()
		{
			if ( taskRecord != null && taskRecord.Data != null && taskRecord.Data.Count > 0 )
			{
				TaskData data = null;
				for ( int i = 0; i < taskRecord.Data.Count; ++i )
				{
					data = taskRecord.Data[i];
					if ( data != null && data.TaskState == TaskStatusTypes.TASK_STATUS_CANSUBMIT )
					{
						if ( data.TaskType == TaskTypes.TASK_TYPE_MAIN || data.TaskType == TaskTypes.TASK_TYPE_BRANCH )
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// On-demand form of the seven-login rule in InitDictionary: a submittable seven-login task
		/// whose mapped day has been reached.
		/// </summary>
		public bool GetSevenLoginRedPoint() {
			if ( taskRecord != null && taskRecord.Data != null && taskRecord.Data.Count > 0 )
			{
				TaskData data = null;
				for ( int i = 0; i < taskRecord.Data.Count; ++i )
				{
					data = taskRecord.Data[i];
					if ( data != null && data.TaskState == TaskStatusTypes.TASK_STATUS_CANSUBMIT )
					{
						if ( data.TaskType == TaskTypes.TASK_TYPE_SEVEN_LOGIN )
						{
							int day = sevenLoginSerializer.GetDayByTaskID(data.TaskID);
							if (day != -1 && day <= API.Role.MonthlyLoginCount) {
								return true;
							}
						}
					}
				}
			}
			return false;
		}

        /// <summary>
        /// Only grow and conquer types can return true. Example with WorldTaskIndex 2: a grow task
        /// with WorldType 1 qualifies, since it only needs WorldType at or below the index, but a
        /// conquer task with WorldType 1 does not, since it must equal it.
        /// </summary>
        public bool GetOtherTaskRedPoint( TaskTypes type )
        {
            if ( taskRecord != null && taskRecord.Data != null && taskRecord.Data.Count > 0 )
            {
                TaskData data = null;
                for ( int i = 0; i < taskRecord.Data.Count; ++i )
                {
                    data = taskRecord.Data[i];
                    if ( data != null && data.TaskState == TaskStatusTypes.TASK_STATUS_CANSUBMIT )
                    {                      
						if ( data.TaskType == type)
						{
							var taskDataSer = API.DataService.Get<TaskDataService>();
							if(taskDataSer != null)
							{
								var taskMainInfo = taskDataSer.GetTaskMainInfo( data.TaskID );
								if(taskMainInfo != null)
								{
									if ( type == TaskTypes.TASK_TYPE_GROW)
										{
											if(taskMainInfo.WorldType <= API.Role.WorldTaskIndex)
											{
												return true;                                            
											}
										}
									else if ( type == TaskTypes.TASK_TYPE_CONQUER)
									{
										if(taskMainInfo.WorldType == API.Role.WorldTaskIndex)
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

		/// <summary>
		/// Pure configuration lookup that does not consult the player's record; null when the
		/// serializer or entry is missing.
		/// </summary>
		public TaskMainInfo GetTaskMainInfo( int TaskID )
		{
			TaskMainSerializer ser = API.Serial.GetXmlSerializer<TaskMainSerializer> ( string.Empty );
			if ( ser != null )
			{
				return ser.GetTaskMainInfo ( TaskID );
			}
			return null;
		}

		/// <summary>
		/// Returns the live inner dictionary. InitDictionary builds new inner dictionaries on each
		/// rebuild, so a held reference stops tracking the record after the next change.
		/// </summary>
		public Dictionary<int, TaskData> GetTaskData( TaskTypes task )
		{
			Dictionary<int, TaskData> outDataDic = null;
			if ( TaskDictionary.TryGetValue ( task, out outDataDic ) )
			{
				return outDataDic;
			}
			return null;
		}

		public TaskData GetTaskData( TaskTypes task, int TaskID )
		{
			Dictionary<int, TaskData> outDataDic = null;
			if ( TaskDictionary.TryGetValue ( task, out outDataDic ) )
			{
				TaskData outData = null;
				if ( outDataDic.TryGetValue ( TaskID, out outData ) )
				{
					return outData;
				}
			}
			return null;
		}

		/// <summary>
		/// The type comes from the config, not the record, so the lookup fails if the record files
		/// the task under another TaskType.
		/// </summary>
		public TaskData GetTaskData( int TaskID )
		{
			TaskMainInfo mainInfo = GetTaskMainInfo ( TaskID );
			if ( mainInfo != null )
			{
				return GetTaskData ( ( TaskTypes ) mainInfo.Type, TaskID );
			}
			return null;
		}

		/// <summary>
		/// Builds a TaskData from config alone. Values are added in a fixed order for SetData: task
		/// ID, type, a zero int, "0", TotalCount as text, two zero 64-bit values and an empty
		/// string.
		/// </summary>
		public TaskData GetFakeTaskData( TaskMainInfo taskMainInfo, TaskTypes task, int TaskID)
		{
			if(taskMainInfo == null)
			{
				return null;
			}
			VarStore args = VarStore.CreateVarStore ();
			args.AddInt ( TaskID );
			args.AddInt ( (int)task );
			args.AddInt ( 0 );
			args.AddString ( "0" );
			args.AddString ( taskMainInfo.TotalCount.ToString () );
			args.AddInt64 ( 0 );
			args.AddInt64 (  0 );
			args.AddString ( string.Empty );
			TaskData data = new TaskData ();
			data.SetData ( args );
			return data;
		}

		/// <summary>
		/// The first call for a criteria type stores a factory-made instance in taskTypeDic. The
		/// value returned is a fresh typeFactory.Create result on every call.
		/// </summary>
		public TaskTypeBase CreatTaskType( int criteriaType )
		{
			TaskTypeBase typeBase = null;
			if (!taskTypeDic.TryGetValue(criteriaType, out typeBase))
			{
                typeBase = CreatTaskType2(criteriaType);
                taskTypeDic.Add(criteriaType, typeBase);
            }
			return typeFactory.Create (criteriaType);
		}

		public TaskTypeBase CreatTaskType2(int criteriaType)
		{
			return typeFactory.Create(criteriaType);
		}

        /// <summary>
        /// Trade house task 1 submits by travelling to the source trade house. Every other type
        /// sends the submit opcode with the task ID to the server.
        /// </summary>
        public bool SubmitTask(int taskID)
        {
            DTradeHouseBaseDataSer dTradeHouseBaseDataSer = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>(string.Empty);
            SearborneTradeDataService searborneTradeDataService = API.DataService.Get<SearborneTradeDataService>();
            TaskDataService taskDataService = API.DataService.Get<TaskDataService>();

            if (dTradeHouseBaseDataSer == null || searborneTradeDataService == null || taskDataService == null)
                return false;
            
            TaskMainInfo taskMainInfo = taskDataService.GetTaskMainInfo(taskID);

            if (taskMainInfo == null)
                return false;

            if (taskMainInfo.Type == (int)TaskTypes.TASK_TYPE_TRADE_HOUSE_TASK1)
            {
                // Maps the task ID to its trade house UID entry, whose SrcTradeID locates the
                // trade house and its map position.
                TradeHouseNewTaskUID tradeHouseNewTaskUID = searborneTradeDataService.mTradeHouseNewTaskUIDRec.GetDataByTaskUID(taskID);
                if (tradeHouseNewTaskUID != null && taskMainInfo != null)
                {
                    DTradeHouseBaseDataInfo dTradeHouseBaseDataInfo = dTradeHouseBaseDataSer.GetByTradeID(tradeHouseNewTaskUID.SrcTradeID);
                    if (dTradeHouseBaseDataInfo != null)
                    {
                        // Outside the main scene the world scene is loaded first, and the callback
                        // reads back X at index 0 and Z at index 1 before opening the trade.
                        if (API.Scene.CurSceneType != SceneManager.SceneType.MainScene)
                        {
                            VarStore param = VarStore.CreateVarStore();
                            param.AddInt(dTradeHouseBaseDataInfo.PosX);
                            param.AddInt(dTradeHouseBaseDataInfo.PosZ);

                            API.CommonUI.GotoWorldScene(dTradeHouseBaseDataInfo.PosX, dTradeHouseBaseDataInfo.PosZ,
                                delegate (VarStore args)
                                {
                                    if (args != null)
                                    {
                                        int posx = args.GetInt(0);
                                        int posy = args.GetInt(1);
                                        OpenTradeByTradeTask(posx, posy);
                                    }
                                }, param);
                        }
                        else
                        {
                            // Already in the main scene: the map is moved to the position, with
                            // the extra bool flag true, and the trade opens at once.
                            VarStore param = VarStore.CreateVarStore();
                            param.AddInt(dTradeHouseBaseDataInfo.PosX);
                            param.AddInt(dTradeHouseBaseDataInfo.PosZ);
                            param.AddBool(true);
                            API.Event.Send(Civilization.Launch.Event.EventDefine.WorldMap_GotoPos, param);
                            OpenTradeByTradeTask(dTradeHouseBaseDataInfo.PosX, dTradeHouseBaseDataInfo.PosZ);
                        }
                    }
                    // Returns true once the UID entry exists, even if the trade house config was
                    // missing and nothing opened.
                    return true;
                }
                else
                {
                    LogHelper.LogError("You Cant goto TradeHouse cause cant get data by TaskID = " + taskID + " from trade_house_new_task_uid_rec");
                    return false;
                }
            }
            else
            {
                VarStore args = VarStore.CreateVarStore();
                args.AddInt((int)TradeHouseTaskOpCode.SUBMIT_OR_EXCHANGE_TASK_SUBMIT);//提交任务要先告诉服务器提交
                args.AddInt(taskID);

                // A failed send is only logged; the method still returns true.
                bool b = Civilization.Core.Helpers.Helper.Net.SendCustom((int)DNResMsgType.CODE_C2S_REQ_TRADE_HOUSE_NEW_TASK, args);
                if (!b)
                {
                    LogHelper.Log("SubmitTask Faild TaskID=" + taskID);
                }
            }
            return true;
        }

        /// <summary>
        /// Only the NoneArmy and WaitArmy results show a message; any other result from OpenTrade
        /// shows nothing here.
        /// </summary>
        private void OpenTradeByTradeTask(int tradeX, int tradeY)
        {
            CA returnType = API.CommonUI.OpenTrade(tradeX, tradeY);
            if (returnType == CA.NoneArmy)
            {
                API.CommonUI.ShowSystemText(API.Text.GetStringPlus("UI_CmpleteTask"), Civilization.Lanuch.SystemText.SystemType.Text, false);
            }
            else if (returnType == CA.WaitArmy)
            {
                API.CommonUI.ShowSystemText(API.Text.GetStringPlus("UI_CmpleteTask2"), Civilization.Lanuch.SystemText.SystemType.Text, false);
            }

        }


        /// <summary>
        /// Uses the same message code as submitting, told apart by the exchange opcode; the send
        /// result is ignored.
        /// </summary>
        public void ExchangeTask( int TaskID )
		{
			VarStore args = VarStore.CreateVarStore ();
			args.AddInt ( ( int ) TradeHouseTaskOpCode.SUBMIT_OR_EXCHANGE_TASK_EXCHANGE );
			args.AddInt ( TaskID );
			Civilization.Core.Helpers.Helper.Net.SendCustom ( ( int )DNResMsgType.CODE_C2S_REQ_TRADE_HOUSE_NEW_TASK, args );
		}

		/// <summary>
		/// Sends the chosen option ID for a row through the select-option message; the send result
		/// is ignored.
		/// </summary>
		public void SelectOption( int Row, int OptionID )
		{
			VarStore args = VarStore.CreateVarStore ();
			args.AddInt ( ( int ) TradeHouseSelectOptionOpCode.TRADE_HOUSE_SELECT_OPT_OP_SELECT_OPT );
			args.AddInt ( Row );
			args.AddInt ( OptionID );
			Civilization.Core.Helpers.Helper.Net.SendCustom ( ( int )DNResMsgType.CODE_C2S_REQ_TRADE_HOUSE_SELECT_OPT, args );
		}


		/// <summary>
		/// Queries the one task.
		/// </summary>
		/// <returns>The one task.</returns>
		/// <param name="taskId">Task identifier.</param>
		public TaskData QueryTask( int taskId ){
			// Linear scan in record order that returns the first row with a matching TaskID,
			// skipping the type index.
			if (taskRecord == null) {
				return null;
			}
			for (int i = 0; i < taskRecord.Data.Count; ++i) {
				if (taskRecord.Data [i].TaskID == taskId) {
					return taskRecord.Data [i];
				}
			}
			return null;
		}

		private void OnTaskRecordChange( RecordMode mode, Record<TaskData> record, TaskData item, int row )
		{
			// Any change rebuilds the whole index before listeners hear of it, so handlers of
			// OnTaskRecordChange see updated lookups and red points.
			InitDictionary ();
			VarStore args = VarStore.CreateVarStore ();
			args.AddObject ( (object)item );
			API.Event.Send ( Civilization.Launch.Event.EventDefine.OnTaskRecordChange, args );
		}

		private void OnDailyAffairsRecordChange(RecordMode mode, Record<DailyAffairsData> record, DailyAffairsData item, int row)
		{
			// Unlike the task callback, daily affairs changes are forwarded only when an item is
			// present.
			if (item != null)
			{
				VarStore args = VarStore.CreateVarStore();
				args.AddObject((object)item);
				API.Event.Send(Civilization.Launch.Event.EventDefine.OnDailyAffairsRecordChange, args);
			}
		}
		private void OnVitalityTaskRecordChange(RecordMode mode, Record<VitalityTaskData> record, VitalityTaskData item, int row)
		{
			// Vitality task changes follow the same rule: nothing is sent for a null item.
			if (item != null)
			{
				VarStore args = VarStore.CreateVarStore();
				args.AddObject((object)item);
				API.Event.Send(Civilization.Launch.Event.EventDefine.OnVitalityTaskRecordChange, args);
			}
		}

	}
}

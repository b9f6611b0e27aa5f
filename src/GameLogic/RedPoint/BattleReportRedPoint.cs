using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using UnityEngine.Assertions;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.UI;
using ClientNet.VirtualObejct;
using Civilization.Logic.InnerCity;
using Civilization.GameLogic.Manager;

namespace Civilization.GameLogic.RedPoint
{
	/// <summary>
	/// Tracks the unread report count and handles intro report lists, which may open a battle demo.
	/// </summary>
	public class BattleReportRedPoint : BaseRedPoint
	{
		float lastChangeValTime;
		float lastRedNum;
		private string QuerySimpleReportTimerH = "QuerySimpleReportTimerHandler";

		public BattleReportRedPoint() : base(RedPointType.RED_TYPE_BATTLEREPORT)
		{

		}

		public override bool Init()
		{
			// The trailing true appears to run the handler once on bind, but that depends on
			// BindProp.
			API.Role.BindProp("BattleReportUnreadNums", OnReportAmountChange, true);
			API.Recived.RegistCustomCallback(SC_MAINID.SC_MAINID_REPORT, OnReportHandler);

			return true;
		}

		private void OnReportAmountChange()
		{
			// lastRedNum keeps the count from before this change and goes back to 0 once
			// everything has been read.
			lastRedNum = RedNum;
			RedNum = API.Role.UnreadReportAmount;
			if (RedNum == 0)
				lastRedNum = 0;
			Value = API.Role.UnreadReportAmount > 0;
		}

		private void QuerySimpleReportTimerHandler(VarStore arg)
		{
			BattleReportDataService service = API.DataService.Get<BattleReportDataService>();
			if (service == null)
				return;
			List<BattleReportUnit> unit = service.GetPersonalReports(AttackType.ALL, false, string.Empty);
			if (unit != null && unit.Count > 0)
			{
				if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
				{
					ChallengeDataService chalenageservice = API.DataService.Get<ChallengeDataService>();
					if (chalenageservice != null)
					{
						if (chalenageservice.NewNpcArmyID != 0 || chalenageservice.RankChaNpcArmyID != 0)
						{
							VarStore varStore = VarStore.CreateVarStore();
							varStore.AddObject(unit[0]);
							API.UIService.Open<BattleDemoPanelService>(varStore);
						}
					}
				}
				else if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
				{
					API.UIService.Get<MainPanelService>().ShowLastReport(unit[0]);
				}
			}
		}

		private void QuerySimpleReport()
		{
			VarStore varStore = VarStore.CreateVarStore();
			varStore.AddInt(1);
			varStore.AddInt(0);
			varStore.AddInt(0);
			varStore.AddInt(0);
			varStore.AddInt((int)AttackType.LAST);
			Helper.Net.SendCustom((int)CS_MAINID.CS_MAINID_REPORT, varStore);
		}

		/// <summary>
		/// base.Destroy is not called here, so the base listener and the value reset are skipped.
		/// </summary>
		public override void Destroy()
		{
			API.Recived.UnRegistCustomCallback(SC_MAINID.SC_MAINID_REPORT, OnReportHandler);
			API.Role.UnBindProp("BattleReportUnreadNums", OnReportAmountChange);
		}

		private void OnReportHandler(VarStore args)
		{
			int index = (int)CSCustom.START_SUB;
			int subCMD = args.GetInt(index++);

			SCSubMsgReport sub = (SCSubMsgReport)subCMD;
			switch (sub)
			{
				case SCSubMsgReport.SC_SUB_MSG_SEND_INTRO_REPORTS:
					{
						DecodeReportListVar(args, index);
						break;
					}
			}
		}
		/// <summary>
		/// Each entry is read in this fixed order, and one slot is skipped after the sub item
		/// count.
		/// </summary>
		public void DecodeReportListVar(VarStore args, int p)
		{
			int brrSourceType = args.GetInt(p++);
			int brrColReportType = args.GetInt(p++);
			int nSize = args.GetInt(p++);
			for (int i = 0; i < nSize; i++)
			{
				BattleReportUnit unit = new BattleReportUnit();
				unit.mBrrSourceType = brrSourceType;
				unit.mBrrColDate = args.GetInt64(p++);
				unit.mstrBrrColUid = args.GetString(p++);
				unit.mBrrColSubType = args.GetInt(p++);
				unit.mBrrColPosX = args.GetInt(p++);
				unit.mBrrColPosY = args.GetInt(p++);
				unit.mBrrColResult = args.GetInt(p++);
				unit.mBrrColIsRead = args.GetInt(p++);
				unit.mBrrColIsCollect = args.GetInt(p++);
				unit.mOccupyState = (AttackResult)args.GetInt(p++);
				// The sub item count sent on the wire is one higher than the count that is stored.
				unit.mSubItemNums = args.GetInt(p++) - 1;
				p++;

				string info = args.GetWideStr(p++);
				unit.SetItemInfo(info);

				// Only source type 1 carries a player name, so the read position moves differently
				// for other sources.
				if (brrSourceType == 1)
				{
					unit.mPlayerName = args.GetWideStr(p++);
				}

				// At most one report opens a demo: the loop returns at the first qualifying one,
				// and also when its challenge type is not in the configured list, so later entries
				// are never decoded.
				if (unit.mBattleType == BattleType.BT_YANWU && !API.UIService.StateRunning<FullRewardPanelService>()
				  && !API.UIService.StateRunning<CommonRewardPanelService>() && !API.UIService.StateRunning<BattleReportPanelService>())
				{
					var config = API.Serial.GetSerializer<Lanuch.Serializer.GameConfigSerializer>();
					if (config != null)
					{
						string UnplayChallengeType = config.GetGameConfigById("UnplayChallengeType");
						var challengeArray = API.StringHelper.SplitInt(UnplayChallengeType);

						if (!challengeArray.Contains((int)unit.challengeType))
						{
							return;
						}
					}
					VarStore varStore = VarStore.CreateVarStore();
					varStore.AddObject(unit);
					API.UIService.Open<BattleDemoPanelService>(varStore);
					return;
				}
			}
		}
	}
}

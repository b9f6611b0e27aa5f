/*
 * Loads general challenge dialog rows, each naming a round and the dialog IDs used at its start
 * and for win, failure, draw and total failure. Every lookup is a linear scan that returns the
 * first row in load order whose chosen field equals the argument. It returns null when the table
 * is not loaded or no row matches.
 */
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;
using Civilization.Logic;


namespace Civilization.GameLogic.Xml.Serializer
{
	public class DCDialogGeneralChallengeKVSer : XmlSerializer
	{
		[UnityEngine.SerializeField]
		private DCDialogGeneralChallengeKVInfo[] mArrays;

		public string FileName
		{
			get
			{
				return GetXMLName ("CDialogGeneralChallengeKV");
			}
		}

		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			if (mArrays == null)
			{
				mArrays = new DCDialogGeneralChallengeKVInfo[iMaxRows];
			}
			mArrays[iRow] = new DCDialogGeneralChallengeKVInfo(table);
		}
		/// <summary>
		/// Reports empty until the first row arrives and again after Destroy.
		/// </summary>
		public override bool DataIsEmpty()
		{
			return mArrays == null;
		}

		public override void Destroy()
		{
			mArrays = null;
			base.Destroy();
		}

		//根据RoundID获取对应的DCDialogGeneralChallengeKVInfo单条记录
		public DCDialogGeneralChallengeKVInfo GetByRoundID(int roundid)
		{
			if (mArrays == null)
				return null;

			// If two rows share a round ID, only the earlier one can ever be found here.
			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].RoundID == roundid)
				{
					return mArrays[i];
				}
			}

			return null;
		}

		//根据BeginDialogID获取对应的DCDialogGeneralChallengeKVInfo单条记录
		public DCDialogGeneralChallengeKVInfo GetByBeginDialogID(int begindialogid)
		{
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				// The dialog-ID lookups answer the reverse question of which round uses a given
				// dialog; if several rounds share that dialog ID, the earliest round wins.
				if (mArrays[i].BeginDialogID == begindialogid)
				{
					return mArrays[i];
				}
			}

			return null;
		}

		//根据WinDialogID获取对应的DCDialogGeneralChallengeKVInfo单条记录
		public DCDialogGeneralChallengeKVInfo GetByWinDialogID(int windialogid)
		{
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].WinDialogID == windialogid)
				{
					return mArrays[i];
				}
			}

			return null;
		}

		//根据FailureDialogID获取对应的DCDialogGeneralChallengeKVInfo单条记录
		public DCDialogGeneralChallengeKVInfo GetByFailureDialogID(int failuredialogid)
		{
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].FailureDialogID == failuredialogid)
				{
					return mArrays[i];
				}
			}

			return null;
		}

		//根据DrawDialogID获取对应的DCDialogGeneralChallengeKVInfo单条记录
		public DCDialogGeneralChallengeKVInfo GetByDrawDialogID(int drawdialogid)
		{
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].DrawDialogID == drawdialogid)
				{
					return mArrays[i];
				}
			}

			return null;
		}

		//根据AllFailureDailogID获取对应的DCDialogGeneralChallengeKVInfo单条记录
		public DCDialogGeneralChallengeKVInfo GetByAllFailureDailogID(int allfailuredailogid)
		{
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].AllFailureDailogID == allfailuredailogid)
				{
					return mArrays[i];
				}
			}

			return null;
		}
	}
}

/*
 * Shows one red packet in a scroll list and offers a claim only while the packet is unclaimed.
 * SetData writes the sender, the send time converted from server seconds, and a claimed/total
 * count. It then turns on exactly one of three state objects. Clicking the background dispatches
 * ONGETGIFT carrying the packet's gift UID. RedPacketItemData holds these values, and UpdateValue
 * changes the counts and the state in place.
 */
namespace Civilization.GameLogic.UI
{
	using UnityEngine.UI.Extends;
	using UnityEngine.UI;
	using UnityEngine;
	using Core.Interface;
	using Core.Var;
	using Core.Event;
	using Scene.World;
	using Core.Net;
	using Service;
	using Launch.Event;
	using Define;
	using GameLogic;

	public class RedPacketItem : ScrollCellBase
	{
		public const int ONGETGIFT = 10001;
		
		private CButton mGetBtn;
		private CText mSender;
		private CText mSendTimer;
		private CText mRedPackNum;

		private GameObject HasGet;
		private GameObject NoGet;
		private GameObject None;

		private CRawImage mRedPacket;

		public RedPacketItem()
		{

		}

		public override void Init()
		{
			mGetBtn = this.GetChild<CButton>("imgBg");
			mGetBtn.onClick.AddListener(OnGetHanlder);
			mSender = this.GetChild<CText>("imgNameBg/Title");
			mSendTimer = this.GetChild<CText>("txtTime");
			mRedPackNum = this.GetChild<CText>("txtNum");

			HasGet = GetChild("State/Yes");
			NoGet = GetChild("State/No");
			None = GetChild("State/None");

			mRedPacket = this.GetChild<CRawImage>("State/No");
			API.UITools.SetRawImage(mRedPacket, ResourceDefine.LanguageTexPath, "hongbao");
	}

		void OnGetHanlder()
		{
			RedPacketItemData data = GetData() as RedPacketItemData;
			// The state is checked on the data as last bound, so a click on a HasGet packet, or on
			// one in any other non-NoGet state, produces no event.
			if (data != null && data.State == RedPacketState.NoGet)
			{
				VarStore var = VarStore.CreateVarStore();
				var.AddString(data.sGiftUID);
				DispatchEvent(new UIEvent(ONGETGIFT,var));
			}
		}

		public override void SetData(object value)
		{
			base.SetData(value);
			RedPacketItemData data = value as RedPacketItemData;
			if (data != null)
			{
				mSender.text = API.Text.GetUIString("UI_RedPacket_01", data.mSender);
				mSendTimer.text = API.GameTime.ConvertSecsToServerDataTime(data.mSendTimer).ToString("yyyy-MM-dd  HH:mm:ss");
				mRedPackNum.text = API.Text.GetUIString("UI_RedPacket_02", data.HasGetCount,data.TotalCount);

				// Each branch sets all three objects, so rebinding a reused cell never leaves a
				// previous state's object visible. Any state other than HasGet or NoGet falls to
				// the last branch, which also blanks the count text.
				if (data.State == RedPacketState.HasGet)
				{
					HasGet.SetActive(true);
					NoGet.SetActive(false);
					None.SetActive(false);
				}
				else if (data.State == RedPacketState.NoGet)
				{
					HasGet.SetActive(false);
					NoGet.SetActive(true);
					None.SetActive(false);
				}
				else
				{
					HasGet.SetActive(false);
					NoGet.SetActive(false);
					None.SetActive(true);
					mRedPackNum.text = string.Empty;
				}
			}
		}

		

		public override void Destroy()
		{
			if (mGetBtn != null)
			{
				mGetBtn.onClick.RemoveListener(OnGetHanlder);
				mGetBtn = null;

			}

			base.Destroy();
		}

	}
}



public class RedPacketItemData
{

	public RedPacketItemData(string sender, long timer, string uid, int has, int total,RedPacketState state)
	{
		mSender = sender;
		mSendTimer = timer;
		sGiftUID = uid;
		HasGetCount = has;
		TotalCount = total;
		State = state;
	}
	public string mSender { get; private set; }
	public long mSendTimer { get; private set; }
	public string sGiftUID { get; private set; }

	public int HasGetCount { get; private set; }
	public int TotalCount { get; private set; }

	public RedPacketState State { get; private set; }

	/// <summary>
	/// Only the counts and the state change here; the sender, time and UID stay fixed. A cell shows
	/// the new values only after SetData is called again with this object.
	/// </summary>
	public void UpdateValue(int has, int total, RedPacketState state)
	{
		HasGetCount = has;
		TotalCount = total;
		State = state;
	}
}

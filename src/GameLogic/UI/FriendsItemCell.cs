/*
 * Fills one friends-list cell from a FriendsData value and routes its three buttons. The row opens
 * the player's info through a common-button event, the head opens the role info panel, and the
 * delete button asks the friends service to remove the player. Init must run before SetData,
 * because SetData writes to the children Init looks up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic;
using Civilization.Core.Event;
using Civilization.GameLogic.RedPoint;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.UI
{
	public class FriendsItemCell : ScrollCellBase
	{
		//玩家名称
		private CText mName;
		//联盟名称
		private CText mAllianName;
		//玩家头像 mHeadImage
		private CImage mHeadImage;
		private Button mHeadBtn;
		private FriendsItemBase mItemB;
		private Button mDelBtn;

		private FriendsData mFriendData;

		public override void Init()
		{
			mHeadImage = GetChild<CImage>("Item/Common/Head/HeadMask/Head");

			mName = GetChild<CText>("Item/Common/txtPlayerName");
			mAllianName = GetChild<CText>("Item/Common/txtPlayerAlliance");
			mItemB = GetChild<FriendsItemBase>("Item");

			// If the row has no slide component, one is added and wired here. Its target graphic
			// is the row image, its drag forwarding goes to the cell's grandparent list, and its
			// drag positions are measured in this cell's RectTransform.
			if (mItemB == null)
			{
				Transform goItem = GetChild("Item").transform;
				if (goItem != null)
				{
					mItemB = goItem.gameObject.AddComponent<FriendsItemBase>();
					mItemB.targetGraphic = GetChild<CImage>("Item");
					mItemB.interactable = true;
					mItemB.anotherScrollRect = transform.parent.parent.GetComponent<LoopVerticalScrollRect>();
					mItemB.rectTrans = GetComponent<RectTransform>();
				}
			}
			// Row clicks arrive only through the slide component, which ignores them during a
			// drag.
			mItemB.onClick.AddListener(OnClickItem);

			mDelBtn = GetChild<Button>("Item/Common/btnDelete");
			mDelBtn.onClick.AddListener(OnClickDel);

			mHeadBtn = GetChild<Button>("Item/Common/Head/imgHeadBg");
			mHeadBtn.onClick.AddListener(OnClickHead);
		}

		public override void Destroy()
		{
			mName = null;
			mAllianName = null;
			mHeadImage = null;
			mHeadBtn = null;
			mItemB = null;
			mDelBtn = null;
			mFriendData = null;
			base.Destroy();
		}

		public override void SetData(object value)
		{
			base.SetData (value);
			// value must be a FriendsData; any other type leaves mFriendData null, and the next
			// line dereferences it.
			mFriendData = value as FriendsData;
			mName.text = mFriendData.playerName;
			mAllianName.text = mFriendData.allianName;
			int headID = mFriendData.headID;
			RoleHeadInfoSerializer roleHeadInfoSerializer = API.Serial.GetSerializer<RoleHeadInfoSerializer>();
			// The portrait is set only when the head-info serializer is registered; otherwise the
			// image keeps whatever it had.
			if (roleHeadInfoSerializer != null)
			{
				API.UITools.SetPortrait(mHeadImage, headID);
			}
		}

		private void OnClickDel()
		{
			// Removal is keyed by player name and is skipped while the friends service isn't
			// running.
			if (API.DataService.StateRunning<FriendsDataService>())
			{
				API.DataService.Get<FriendsDataService>().DelPlayer(mFriendData.playerName);
			}
		}
		//打开玩家信息
		private void OnClickItem()
		{
			VarStore varStore = VarStore.CreateVarStore();
			VarStore data = VarStore.CreateVarStore();
			// The payload is the int code followed by a nested store holding the name and then the
			// ID.
			data.AddWideStr(mFriendData.playerName);
			data.AddString(mFriendData.uID);
			varStore.AddInt(10002);
			varStore.AddObject(data);
			API.Event.Send(EventDefine.OnCommonButtonClick, varStore);
		}

		private void OnClickHead()
		{
			VarStore varStore = VarStore.CreateVarStore();
			varStore.AddInt(6);
			varStore.AddString(mFriendData.playerName);
			API.UIService.Open<RoleInfoPanelService>(varStore);
		}
	}
}

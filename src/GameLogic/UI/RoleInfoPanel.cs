/*
 * Shows another player's profile card and the social actions on that player. OnShow reads a
 * fixed-order VarStore into fields, and OnPlayerInfo can later overwrite many of them. Both end in
 * UpdateRoleInfo, which redraws the card and rechecks whether the name is in the local blacklist,
 * friends or contacts lists. Those three flags pick both the button labels and whether a click
 * adds or removes. Other clicks bubble an event id defined here, with an optional VarStore.
 */
namespace Civilization.GameLogic.UI
{
	using UnityEngine.UI.Extends;
	using UnityEngine.UI;
	using Core.Interface;
	using Core.Var;
	using Core.Event;
	using Scene.World;
	using Core.Net;
	using Service;
	using ServerData;
	using Launch.Event;
	using Civilization.GameLogic.Define;
	using Define;
	using System.Text;
	using Lanuch.Serializer;
	using static Civilization.GameLogic.API;
	using GameLogic;

	public class RoleInfoPanel : IPanel
	{
		/// <summary>
		/// Bubble event payloads: CLICK_CORD carries X then Y as ints, CLICK_GUILD carries an int
		/// then the guild name as a wide string, and CLICK_HEAD carries the name as an object.
		/// SENDEMAIL and CLICK_INFORM carry nothing.
		/// </summary>
		public const int SENDEMAIL = 1001;
		public const int CLICK_HEAD = 1002;
		public const int CLICK_CORD = 1003;
		public const int CLICK_INFORM = 1004;
		public const int CLICK_GUILD = 1005;

		private CButton mMaskBtn;
		private CButton mClose;

		private CText mAddBlackText;
		private CText mAddFriendText;
		private CText mAddContactText;


		private CText mName;
		private CText mLevel;
		private CText mGuild;
		private CText mArea;
		private CButton mAddContact;
		private CButton mAddFriend;
		private CButton mAddBlank;
		private CButton mSendEMail;
	
		private CImage mHead;
		private CImage mHeadFrame;

		private CButton mHeadBtn;
		private Button mCordBtn;
		private CButton mInformBtn;
		private Button mGuildBtn;
		/// <summary>
		/// Name is the key matched against the friends-service entries and passed to every add or
		/// remove call.
		/// </summary>
		private string name = string.Empty;
		private string uid = string.Empty;

		private int level;
		private string guildname;
		private string guildposition;
		private int MainCityPosx = 0;
		private int MainCityPosy = 0;
		private int MainCityLevel;

		private string headicon;
		private int headframe;

		/// <summary>
		/// These are set by UpdateRoleInfo; each one selects its button's label and whether that
		/// button's click adds or removes.
		/// </summary>
		private bool mHadBlackList = false;
		private bool mHadFriendList = false;
		private bool mHadContactList = false;

		/// <summary>
		/// This is the portrait id from OnPlayerInfo. While it is -1, the portrait is looked up
		/// from headicon instead; nothing here sets it back to -1.
		/// </summary>
		private int headId = -1;

		private RoleInfoPanelService.SourceType mSourceType = RoleInfoPanelService.SourceType.FromChat;
		
		

		public RoleInfoPanel() : base("RoleInfoPanel", true) { }

		public override void OnStart()
		{
			mMaskBtn = this.GetChild<CButton>("Mask");
			if (mMaskBtn != null)
			{
				mMaskBtn.onClick.AddListener(OnClickCloseHandler);
			}

			mClose = this.GetChild<CButton>("Close");
			mClose.onClick.AddListener(OnClickCloseHandler);

			mName = this.GetChild<CText>("Top/Info/NameTile/Name");
			mLevel = this.GetChild<CText>("Top/Info/LevelTile/Level");
			mGuild = this.GetChild<CText>("Top/Info/GuildTile/Guild");
			mArea = this.GetChild<CText>("Top/Info/AreaTile/Area");

			mHead = this.GetChild<CImage>("Top/HeadBg/Head");
			mHeadFrame = this.GetChild<CImage>("Top/imgHeadBg");
			mHeadBtn = this.GetChild<CButton>("Top/HeadBg");
			mHeadBtn.onClick.AddListener(OnClickHeadHandler);

			mAddBlackText = this.GetChild<CText>("Buttons/AddBlank/Text");
			mAddFriendText = this.GetChild<CText>("Buttons/AddFriend/Text");
			mAddContactText = this.GetChild<CText>("Buttons/AddContact/Text");

			mAddFriend = this.GetChild<CButton>("Buttons/AddFriend");
			mAddFriend.onClick.AddListener(OnClickAddFriendHandler);

			mAddContact = this.GetChild<CButton>("Buttons/AddContact");
			mAddContact.onClick.AddListener(OnClickAddContactHandler);

			mAddBlank = this.GetChild<CButton>("Buttons/AddBlank");
			mAddBlank.onClick.AddListener(OnClickAddBlankHandler);

			mSendEMail = this.GetChild<CButton>("Buttons/SendEMail");
			mSendEMail.onClick.AddListener(OnClickSendEMailHandler);

			mInformBtn = this.GetChild<CButton>("Buttons/InformPlayer");
			mInformBtn.onClick.AddListener(InformPlayerHandler);

			mCordBtn = this.GetChild<Button>("Top/Info/AreaTile");
			mCordBtn.onClick.AddListener(OnClickCordHandler);

			mGuildBtn = this.GetChild<Button>("Top/Info/GuildTile/Guild");
			mGuildBtn.onClick.AddListener(OnClickGuild);

			// The handlers are registered only if the service is running when OnStart runs.
			if (API.DataService.StateRunning<FriendsDataService>())
			{
				var service = API.DataService.Get<FriendsDataService>();
				service.RegisterBlackHandler(OnBlacklistRecordChange);
				service.RegisterFriendsHandler(OnFriendsRecordChange);
				service.RegisterContactsHandler(OnContactsRecordChange);
			}


		}

		private void InformPlayerHandler()
		{
			DispatchEvent(new Launch.Event.BubbleEvent(CLICK_INFORM, null));
		}
		public override void OnShow(VarStore varStore = null)
		{
			// Without a payload, the fields keep their previous values and the card is only
			// redrawn.
			if (varStore != null && varStore.GetCount() > 0)
			{
				// Reads must follow the sender's order: int source, wide name, uid, level, X, Y,
				// city level, wide guild name, wide position, head icon string, head frame int.
				varStore.Position = 0;
				bool informBtnShow = false;
				mSourceType = (RoleInfoPanelService.SourceType)varStore.GetInt();
				// Only the chat and apply sources show the report button; every other source hides
				// it.
				informBtnShow = mSourceType == RoleInfoPanelService.SourceType.FromChat || mSourceType == RoleInfoPanelService.SourceType.FromApply;
				name = varStore.GetWideStr();
				uid = varStore.GetString();
				level = varStore.GetInt();
				MainCityPosx = varStore.GetInt();
				MainCityPosy = varStore.GetInt();
				MainCityLevel = varStore.GetInt();
				guildname = varStore.GetWideStr();
				guildposition = varStore.GetWideStr();
				headicon = varStore.GetString();
				headframe = varStore.GetInt();

				mInformBtn.gameObject.SetActive(informBtnShow);
			}
		
			UpdateRoleInfo();
			base.OnShow();
		}

		private void UpdateRoleInfo()
		{
			if (mName != null)
			{
				mName.text = name;
			}

			if (mLevel != null)
			{
				mLevel.text = level.ToString();
			}

			// For example, guild "A" with position "B" shows "A.B", guild "A" without a position
			// shows "A", and no guild shows empty text.
			if (!string.IsNullOrEmpty(guildname))
			{
				if (string.IsNullOrEmpty(guildposition))
				{
					mGuild.text = guildname;

				}
				else
				{
					mGuild.text = API.StringHelper.StringBuilder(guildname, ".", guildposition);
				}

			}
			else
			{
				mGuild.text = string.Empty;
			}

			if (mArea != null)
			{
				//是否同一联盟，可以显示坐标
				if (guildname == API.Role.GuildName && !string.IsNullOrEmpty(guildname)
					)
				{
					// For a member of the viewer's guild, the region city name is followed by
					// coordinates. Both numbers are replaced by the question-mark string when the
					// ruins battle service marks that position invisible.
					string cityNameStr = API.Text.GetRegionString(WorldMapManager.Instance.GetRegionCityName2(MainCityPosx, MainCityPosy));
					if (API.DataService.StateRunning<RuinsBattleDataService>()
						&& API.DataService.Get<RuinsBattleDataService>().InvisiblePosInfo(MainCityPosx,MainCityPosy))
					{
						string Qmask=API.Text.GetUIString("UI_QuestionMask");
						mArea.text = API.StringHelper.StringBuilder(cityNameStr," (", Qmask,",", Qmask, ")");
					}
					else
					{
						mArea.text = API.StringHelper.StringBuilder(cityNameStr, " (", MainCityPosx, ",", MainCityPosy, ")");
					}

				}
				else
				{
					//否则显示所处省份
					Area area = WorldMapManager.Instance.GetArea(MainCityPosx, MainCityPosy);
					// Any other player shows only the province name found from the area at the
					// main city position, with no coordinates.
					int provinceId = WorldMapManager.Instance.GetRegionProvinceId(area.index);
					string provinceName = API.Text.GetRegionName(provinceId);
					mArea.text = provinceName;

				}

			}

			if (headId != -1)
			{
				API.UITools.SetPortrait(mHead, headId);
			}
			else
			{
				RoleHeadInfoSerializer serializer = API.Serial.GetSerializer<RoleHeadInfoSerializer>();
				if (serializer != null)
				{

					// If the serializer is unavailable, the portrait is left unchanged.
					int iheadid = serializer.GetHeadId(headicon);
					API.UITools.SetPortrait(mHead, iheadid);
				}
			}

			if (mHeadFrame != null)
			{
				API.UITools.SetHeadFrame(mHeadFrame, headframe, 170f);

			}

			// The flags are reset before the scan, so a name no longer listed, or a service that
			// is not running, yields false flags.
			mHadBlackList = false;
			mHadFriendList = false;
			mHadContactList = false;

			if (API.DataService.StateRunning<FriendsDataService>())
			{
				var service = API.DataService.Get<FriendsDataService>();

				if (service.BlackListData != null)
				{
					for (int i = 0; i < service.BlackListData.Count; ++i)
					{
						var it = service.BlackListData[i];
						// Matching is by display name, not by uid, and stops at the first hit.
						if (it != null && it.playerName == name)
						{
							mHadBlackList = true;
							break;
						}
					}
				}

				if (service.FriendsData != null)
				{
					for (int i = 0; i < service.FriendsData.Count; ++i)
					{
						var item = service.FriendsData[i];
						if (item != null && item.playerName == name)
						{
							mHadFriendList = true;
							break;
						}
					}
				}

				if (service.ContactsData != null)
				{
					for (int i = 0; i < service.ContactsData.Count; ++i)
					{
						var item = service.ContactsData[i];
						if (item != null && item.playerName == name)
						{
							mHadContactList = true;
							break;
						}
					}
				}

			}

			mAddFriendText.text = mHadFriendList ? API.Text.GetUIString("UIFunc1007") : API.Text.GetUIString("UIFunc1001");
			mAddContactText.text = mHadContactList ? API.Text.GetUIString("UIFunc1006") : API.Text.GetUIString("UIFunc1004");
			mAddBlackText.text = mHadBlackList ? API.Text.GetUIString("UIFunc1005") : API.Text.GetUIString("UIFunc1002");
		}

		/// <summary>
		/// Overwrites fields from a fetched PlayerInfo and treats a zero coordinate as missing. For
		/// example, X 0 and Y 250 keeps the old X and sets Y to 250. The guild position and head
		/// icon are not touched, so the position read in OnShow is still appended to the new guild
		/// name.
		/// </summary>
		public void OnPlayerInfo(OtherLordPanelService.PlayerInfo playerInfo)
		{
			if (playerInfo != null)
			{
				name = playerInfo.Name;
				if (playerInfo.CityPosX != 0)
				{
					MainCityPosx = playerInfo.CityPosX;
				}

				if (playerInfo.CityPosY != 0)
				{
					MainCityPosy = playerInfo.CityPosY;
				}
				level = playerInfo.Level;
				
				headId = playerInfo.PhotoId;
				guildname = playerInfo.Alliance;
				headframe = playerInfo.HeadFrame;

				UpdateRoleInfo();
			}
		}


		public override void OnHide()
		{
			base.OnHide();
		}

		public override void OnDestroy()
		{
			if (mClose != null)
			{
				mClose.onClick.RemoveListener(OnClickCloseHandler);
				mClose = null;
			}

			if (mMaskBtn != null)
			{
				mMaskBtn.onClick.RemoveListener(OnClickCloseHandler);
				mMaskBtn = null;
			}

			if (mAddFriend != null)
			{
				mAddFriend.onClick.RemoveListener(OnClickAddFriendHandler);
				mAddFriend = null;
			}

			if (mAddBlank != null)
			{
				mAddBlank.onClick.RemoveListener(OnClickAddBlankHandler);
				mAddBlank = null;
			}

			if (mSendEMail != null)
			{
				mSendEMail.onClick.RemoveListener(OnClickSendEMailHandler);
				mSendEMail = null;
			}

			if (mInformBtn != null)
			{
				mInformBtn.onClick.RemoveListener(InformPlayerHandler);
				mInformBtn = null;
			}

			if (mCordBtn != null)
			{
				mCordBtn.onClick.RemoveListener(OnClickCordHandler);
				mCordBtn = null;
			}

			if (mGuildBtn != null)
			{
				mGuildBtn.onClick.RemoveListener(OnClickGuild);
				mGuildBtn = null;
			}


			// These calls undo the three registrations made in OnStart and run only while the
			// service is running.
			if (API.DataService.StateRunning<FriendsDataService>())
			{
				var service = API.DataService.Get<FriendsDataService>();
				service.UnregisterBlackHandler(OnBlacklistRecordChange);
				service.UnregisterContactsHandler(OnContactsRecordChange);
				service.UnregisterFriendsHandler(OnFriendsRecordChange);
			}

			base.OnDestroy();
		}

		/// <summary>
		/// Any change to a list triggers a full redraw; mode, record, item and row are not
		/// inspected.
		/// </summary>
		void OnBlacklistRecordChange(RecordMode mode, Record<BlackListData> record, BlackListData item, int row)
		{
			UpdateRoleInfo();
		}

		void OnFriendsRecordChange(RecordMode mode, Record<FriendsData> record, FriendsData item, int row)
		{
			UpdateRoleInfo();
		}


		void OnContactsRecordChange(RecordMode mode, Record<ContactsData> record, ContactsData item, int row)
		{
			UpdateRoleInfo();
		}
		void OnClickCloseHandler()
		{
			DispatchEvent(new Launch.Event.BubbleEvent(Launch.Event.DispatchEventDefine.UIEVENT_CLOSE, null));
		}

		void OnClickAddFriendHandler()
		{
			// Removing a friend calls the service directly. Adding instead opens the friends panel
			// with the int 1 and the name, and leaves the request to that panel.
			if (mHadFriendList)
			{
				if (API.DataService.StateRunning<FriendsDataService>())
				{
					API.DataService.Get<FriendsDataService>().DelPlayer(name);
				}
				
			}
			else
			{
				VarStore var = VarStore.CreateVarStore();
				var.AddInt(1);
				var.AddString(name);
				API.UIService.Open<FriendsPanelService>(var);
			}
		}

		void OnClickAddContactHandler()
		{
			// Both the contact and the blacklist toggle need the service running; without it, the
			// click does nothing.
			if (API.DataService.StateRunning<FriendsDataService>())
			{
				if (mHadContactList)
				{
					API.DataService.Get<FriendsDataService>().DelContact(name);
				}
				else
				{
					API.DataService.Get<FriendsDataService>().AddContact(name);
				}
			}

		}
		void OnClickAddBlankHandler()
		{
			if (API.DataService.StateRunning<FriendsDataService>())
			{
				if (mHadBlackList)
				{
					API.DataService.Get<FriendsDataService>().DelBlackList(name);
				}
				else
				{
					API.DataService.Get<FriendsDataService>().AddBlackList(name);
				}
			}
		}
		void OnClickSendEMailHandler()
		{
			DispatchEvent(new Launch.Event.BubbleEvent(SENDEMAIL, null));
		
		}

		void OnClickCordHandler()
		{
			// CLICK_CORD is bubbled with X then Y only when the guild names are equal and the
			// ruins battle service does not hide the position.
			if (guildname != API.Role.GuildName)
			{
				return;
			}
			if (API.DataService.StateRunning<RuinsBattleDataService>() &&
				API.DataService.Get<RuinsBattleDataService>().InvisiblePosInfo(MainCityPosx, MainCityPosy))
			{
				return;
			}
			VarStore var = VarStore.CreateVarStore();
			var.AddInt(MainCityPosx);
			var.AddInt(MainCityPosy);
			DispatchEvent(new Launch.Event.BubbleEvent(CLICK_CORD, var));
		}

		/// <summary>
		/// 点击联盟名字打开对应的联盟
		/// </summary>
		void OnClickGuild()
		{
			if (string.IsNullOrEmpty(guildname))
			{
				return;
			}
			
			// For the viewer's own guild, the alliance panel is launched locally if it is not
			// already running, and no event is sent. Any other guild bubbles CLICK_GUILD.
			if (guildname == API.Role.GuildName)
			{
				//如果是自己的联盟
				if (!API.UIService.StateRunning<AlliancePanelService>())
				{
					API.DataService.Get<AllianceService>().LaunchPanelService(false);
				}
				return;
			}
			VarStore var = VarStore.CreateVarStore();
			var.AddInt(43);
			var.AddWideStr(guildname);
			DispatchEvent(new Launch.Event.BubbleEvent(CLICK_GUILD, var));
		}
		/// <summary>
		/// 点击头像
		/// </summary>
		void OnClickHeadHandler()
		{
			VarStore var = VarStore.CreateVarStore();
			var.AddObject(name);
			DispatchEvent(new Launch.Event.BubbleEvent(CLICK_HEAD, var));
		}
	}
}

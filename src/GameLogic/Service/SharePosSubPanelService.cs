/*
 * Runs the share sub-panel. When the panel raises its share click, the service reads a fixed-order
 * payload. By share type and channel, it then builds a text that it sends to chat, puts into a new
 * mail or copies to the system clipboard, and closes itself. Battle reports are serialized to JSON
 * and sent to chat. Chat sends go through SendChatContent, which checks the role's level against
 * the chat service's world and region limits. Start and Stop hook and unhook the close and share
 * listeners.
 */
namespace Civilization.GameLogic.Service
{
	using Civilization.Launch.Delegate;
	using Civilization.Launch.Event;
	using Civilization.Core.Var;
	using Civilization.Core.Helpers;
	using Civilization.GameLogic.UI;
	using Civilization.GameLogic.Delegate;
	using Civilization.Core.Event;

	public class SharePosSubPanelService : BaseService
	{
		/// <summary>
		/// Events of the share panel.
		/// </summary>
		public enum ShareFuncEvent
		{
			ClosePanel = 99001,
		}

		//! 分享类型
		public enum ShareType :int
		{
			DecarePos = 0,
			DecarePosFromCollectUI = 1,
			BattleReport=2,
		}

		//! 下级分享类型
		public enum ShareChannel :int
		{
			Chat = 0,
			Mail = 1,
			Board = 2,
			BoardWithFamousCityID = 3,
		}

		private SharePosSubPanel mPanel = null;

		public SharePosSubPanelService()
		{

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
				mPanel = Helper.GUI.ShowPanelHigh<SharePosSubPanel>(varStore,true);
				mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
				mPanel.AddEventListener(SharePosSubPanel.CLICK_SHARE, OnShareHandler);
				return true;
			}

			return false;
		}

		public override bool Stop()
		{
			if (base.Stop())
			{
				mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
				mPanel.RemoveEventListener(SharePosSubPanel.CLICK_SHARE, OnShareHandler);
				Helper.GUI.HidePanel<SharePosSubPanel>();
				mPanel = null;
				return true;
			}

			return false;
		}

		public override bool Destroy()
		{
			if (base.Destroy())
			{
				Helper.GUI.DestroyPanel<SharePosSubPanel>();
				return true;
			}

			return false;
		}

		public override bool Reset()
		{
			if (base.Reset())
			{
				return true;
			}

			return false;
		}


		private void OnCloseHandler(BubbleEventBase bEvent)
		{
			API.UIService.Close<SharePosSubPanelService>();
		}

		private void OnShareHandler(BubbleEventBase bEvent)
		{
			UIEvent evt = bEvent as UIEvent;
			// A non-UI event skips sharing, but the panel is still closed at the end.
			if (evt != null)
			{	
				int offset = 0;
				// Payload order is share type, channel and chat room type as ints, then either a
				// battle report object or x, y, city, town and role name. offset advances by one
				// per read, so this order must match what the panel packs.
				ShareType shareType=(ShareType)evt.data.GetInt(offset++);
				ShareChannel shareChannel = (ShareChannel)evt.data.GetInt(offset++);
				Civilization.GameLogic.Chat.ChatTypeData chatype = (Civilization.GameLogic.Chat.ChatTypeData)evt.data.GetInt(offset++);
				string shareContent = string.Empty;
				if (shareType==ShareType.BattleReport)
				{
					// The report goes to chat as JSON behind a control character and the
					// "BattleHead_" prefix; the channel read above is not consulted on this path.
					Civilization.GameLogic.Chat.BattleReprotChatData chat=evt.data.GetObject(offset++) as Civilization.GameLogic.Chat.BattleReprotChatData;
					string chatdata=API.Chat.ToJson(chat);
					shareContent =API.StringHelper.StringBuilder((char)3,"BattleHead_",chatdata);
					SendChatContent(chatype,shareContent);
				} 
				else
				{
					int px = evt.data.GetInt(offset++);
					int py = evt.data.GetInt(offset++);
					string city = evt.data.GetString(offset++);
					string town = evt.data.GetString(offset++);
					string roleName = evt.data.GetString(offset++);

					switch (shareChannel)
					{
						case ShareChannel.Mail:
							// Without a role name the text uses UICollectName1 with city and town.
							// With a role name it uses UICollectName2, which also names the role.
							if (string.IsNullOrEmpty(roleName))
							{
								shareContent = API.Text.GetUIString("UICollectName1", API.ChatDataTool.ProcessBuildName(city), town);
							}
							else
							{
								shareContent = API.Text.GetUIString("UICollectName2", roleName,API.ChatDataTool.ProcessBuildName(city), town);
							}

							// Coordinates are appended in brackets; x 120 and y 45 give
							// "(120,45)".
							shareContent = API.StringHelper.StringBuilder(shareContent, "(", px, ",", py, ")");

							// The mail panel is opened with an int 0 followed by the built text.
							VarStore vPara = VarStore.CreateVarStore();
							vPara.AddInt(0);
							vPara.AddString(shareContent);
							API.UIService.Open<WriteMailPanelService>(vPara);
							break;

						case ShareChannel.Chat:
							// Shares from the collect UI use one localized template. Other
							// position shares build a key-and-arguments string such as
							// "UIShareToChat2#Name,@,city,town,120,45" and pass it through
							// CombineShareChatContent before adding the prefix.
							if (shareType == ShareType.DecarePosFromCollectUI)
							{
								shareContent = API.StringHelper.StringBuilder((char)3,"SharePosition_",API.Text.GetUIString("UIShareToChatGreen", API.Role.Name, city, px,py));
							}
							else if (string.IsNullOrEmpty(roleName))
							{
								shareContent = API.StringHelper.StringBuilder("UIShareToChat2", "#", API.Role.Name, ",@,", city, ",", town, ",", px.ToString(), ",", py.ToString());
								shareContent = API.ChatDataTool.CombineShareChatContent(shareContent);
								shareContent = API.StringHelper.StringBuilder((char)3, "SharePosition_", shareContent);
								
							}
							else
							{
								shareContent = API.StringHelper.StringBuilder("UIShareToChat3", "#", API.Role.Name, ",", roleName, ",@,", city, ",", town, ",", px.ToString(), ",", py.ToString());
								shareContent = API.ChatDataTool.CombineShareChatContent(shareContent);
								shareContent = API.StringHelper.StringBuilder((char)3, "SharePosition_", shareContent);
								
							}
							
							SendChatContent(chatype,shareContent);
							break;

						case ShareChannel.Board:
							// Board copies only "x y" to the clipboard, e.g. "120 45".
							shareContent = API.StringHelper.StringBuilder(px, " ", py);
							UnityEngine.GUIUtility.systemCopyBuffer = shareContent;
							break;

						case ShareChannel.BoardWithFamousCityID:
							// The do-while(false) runs exactly once and only groups the search.
							do 
							{
								var areaProvinceId = 0;
								var High = API.Text.GetRegionString("SuperRegion31");
								var Medium = API.Text.GetRegionString("SuperRegion32");
								var Low = API.Text.GetRegionString("SuperRegion20");
								// Walks diagonally from the position in steps of 5, up to 2000
								// steps. Each step checks the point at +i*5 on both axes, then the
								// point at -i*5, and stops at the first point whose province's
								// region name matches none of the three super-region names. At i=0
								// both checks use the position itself. A null area leaves the
								// previous province ID in place, and if no point qualifies the
								// last ID found is used.
								for (var i = 0; i < 2000; i++)
								{
									Area area1 = Civilization.GameLogic.Scene.World.WorldMapManager.Instance.GetArea(px + i * 5, py + i * 5);
									if (area1 != null)
									{
										areaProvinceId = Civilization.GameLogic.Scene.World.WorldMapManager.Instance.GetRegionProvinceId(area1.index);
									}
									if (API.Text.GetRegionName(areaProvinceId) != Low && API.Text.GetRegionName(areaProvinceId) != Medium &&
										API.Text.GetRegionName(areaProvinceId) != High)
									{
										break;
									}
									Area area2 = Civilization.GameLogic.Scene.World.WorldMapManager.Instance.GetArea(px - i * 5, py - i * 5);
									if (area2 != null)
									{
										areaProvinceId = Civilization.GameLogic.Scene.World.WorldMapManager.Instance.GetRegionProvinceId(area2.index);
									}
									if (API.Text.GetRegionName(areaProvinceId) != Low && API.Text.GetRegionName(areaProvinceId) != Medium &&
										API.Text.GetRegionName(areaProvinceId) != High)
									{
										break;
									}
								}

								// For example, province 17 at (120,45) copies ID="17"
								// Pos="120,45".
								shareContent = API.StringHelper.StringBuilder("ID=\"", areaProvinceId, "\" Pos=\"", px, ",", py, "\"");
								UnityEngine.GUIUtility.systemCopyBuffer = shareContent;
							} while (false);
							break;
					}

				}				
			}

			// The service closes after every share click, whatever path was taken.
			API.UIService.Close<SharePosSubPanelService>();
		}

		/// <summary>
		/// World and region rooms send only if ChatLevel passes. World uses the world-room send,
		/// while region and every other type look up the room ID for the type and use the
		/// single-room send. Other types skip the level check.
		/// </summary>
		private void SendChatContent(Civilization.GameLogic.Chat.ChatTypeData chatType,string shareContent)
        {	
			switch (chatType)
			{
				case Civilization.GameLogic.Chat.ChatTypeData.CHATROOMTYPE_WORLD://世界聊天
					if (ChatLevel(chatType))
					{
						API.Chat.SendWorldRoomChat(shareContent,false);
					}
					break;
				case Civilization.GameLogic.Chat.ChatTypeData.CHATROOMTYPE_REGION://地区聊天
					if (ChatLevel(chatType))
					{
						long roomId = API.Chat.getRoomId(chatType);
						API.Chat.SendSignalRoomChat(roomId,shareContent,false);
					}
					break;
				default:
					long roomId1 = API.Chat.getRoomId(chatType);
					API.Chat.SendSignalRoomChat(roomId1,shareContent,false);
					break;
			}
		}
		/// <summary>
		/// Returns false and shows a tip only when the role's level is below the world or region
		/// limit. It returns true when the chat data service is not running or not found, and for
		/// any other room type. For example, level 8 against a world limit of 10 shows
		/// UIChatCDTips001 with 10 and blocks the send.
		/// </summary>
		private bool ChatLevel(Civilization.GameLogic.Chat.ChatTypeData s)
		{
			if (API.DataService.StateRunning<ChatDataService>())
			{
				ChatDataService chatService=API.DataService.Get<ChatDataService>();
				if (chatService!=null)
				{	
					if (s == Civilization.GameLogic.Chat.ChatTypeData.CHATROOMTYPE_WORLD)
					{	
						if (API.Role.Level<chatService.WorldChatLevelLimt)
						{
							API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChatCDTips001",chatService.WorldChatLevelLimt),Civilization.Lanuch.SystemText.SystemType.Text,false);
							return false;
						}
					}
					else if (s == Civilization.GameLogic.Chat.ChatTypeData.CHATROOMTYPE_REGION)
					{
						if (API.Role.Level<chatService.RegionChatLevelLimt)
						{
							API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChatCDTips002",chatService.RegionChatLevelLimt),Civilization.Lanuch.SystemText.SystemType.Text,false);
							return false;
						}
					}
				}
			}

			return true;
		}
	}
}

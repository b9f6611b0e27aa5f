/*
 * Drives the achievement panel. Start shows the panel and subscribes to its close, show and
 * achievement-click events. When the panel reports it is shown, the service joins the running
 * AchievementRecordService's records with their configuration entries, orders them and hands the
 * list to the panel, then listens for global achievement updates to refresh single items. A click
 * forwards the panel's event data to the server as an award request. Stop unhooks the listeners
 * and hides the panel, and Destroy drops the panel reference and destroys the panel.
 */
namespace Civilization.GameLogic.Service
{
    using System.Collections.Generic;
    using UnityEngine;
    using Civilization.Launch.Delegate;
    using Civilization.Launch.Event;
    using Civilization.Core.Var;
    using Civilization.Core.Event;
    using Civilization.Core.Helpers;
    using Civilization.GameLogic.ServerData;
    using Civilization.GameLogic.UI;
    using Civilization.GameLogic.Delegate;
    using Civilization.Launch.Helpers;
    using Civilization.Lanuch.Serializer;

    public class AchievementPanelService : BaseService
    {
		private AchievementSerializer achievementConfigSerializer;              //成就配置数据
        private AchievementPanel mPanel = null;

		/// <summary>
		/// 成就配置属性
		/// </summary>
		public AchievementSerializer AchievementConfig
		{
			get
			{
				// The serializer is fetched on first access and cached, so later reads reuse the
				// same instance.
				if (null == achievementConfigSerializer)
				{
					achievementConfigSerializer = API.Serial. GetSerializer<AchievementSerializer>();
				}
				
				return achievementConfigSerializer;
			}
		}
		
        public AchievementPanelService()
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

				mPanel = Helper.GUI.ShowPanel<AchievementPanel>(varStore);
				mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
				// The list is not built here but in the show handler, so data is gathered only
				// after the panel reports it is displayed.
				mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);
				mPanel.AddEventListener (AchievementPanel.CLICK_ACHIEVEMENT, OnClickAchievement);
                return true;
            }

            return false;
        }

		private void OnClickAchievement(BubbleEventBase bEvent)
		{
			UIEvent evt = bEvent as UIEvent;
			if (evt != null && evt.data != null)
			{	
                // The event payload is sent unchanged as the award-receive custom message; an
                // event without data sends nothing.
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_RECEIVE_AWARD, evt.data);
			}
		}
		

		private void OnPanelShow(BubbleEventBase bEvent)
		{
            this.OnShowAchievementList();
            // The global update listener is added only after the full list has been shown, so
            // per-item updates come after the list exists; Stop removes it again.
            API.Event.Add(Civilization.Launch.Event.EventDefine.OnAchievementUpdate, OnAchievementUpdateHanlder);
		}

		private void OnShowAchievementList()
		{
            // If the record service is not running, the method does nothing.
            if (API.DataService.StateRunning <AchievementRecordService>())
            {
				//#先拿成就列表数据，然后再结合机格式配置表，把两个结合，传给UI列表
                List<AchievementItemData> datas = new List<AchievementItemData>();
                List<AchievementData> achievements = API.DataService.Get <AchievementRecordService>().AchievementDatas;
                // The game config string "Achievement" holds comma-separated achievement IDs, and
                // an ID's position in it becomes the item's display order. Empty entries are
                // dropped, so "3,,5" yields two entries.
                string[] arrays = API.StringHelper.Split(API.Text.GetGameConfigString("Achievement"), ',', System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < achievements.Count; i++)
				{	
					// A record with no config entry for its ID and stage is logged and left out of
					// the list.
					AchievementInfo achievementConfigData = AchievementConfig.GetAchievementInfoByID(achievements[i].nID,achievements[i].nStage);
					if (achievementConfigData == null)
					{
						LogHelper.LogError("AchievementInfo is NULL at AchievementPanelService.OnPanelShow() by id = " + achievements[i].nID);
						continue;
					}
					AchievementItemData data = new AchievementItemData(achievementConfigData, achievements[i]);
					// Linear search for the config ID in the order list. For example, with "7,3,9"
					// an achievement with ID 3 gets Index 1. An ID not in the list keeps the Index
					// set by the constructor.
					for (int k = 0; k < arrays.Length; k++)
					{
						string str = arrays[k];
						int achievementId = API.StringHelper.IntParse(str, 0);
						if (achievementId == achievementConfigData.AchievementID)
						{
							data.Index = k;
							break;
						}
					}
					
					datas.Add(data);

				}

                if (mPanel!=null)
                {
					// Sorting happens only when a panel exists to receive the list.
					datas.Sort(OnSortAchievementItem);

                    mPanel.ShowAchievementList(datas);
                } 
				

            }
		}

		/// <summary>
		/// Done items come first, and items in the same done or not-done group are ordered by
		/// Index. For example, x done with Index 4 and y not done with Index 0 gives -1, so x goes
		/// first. Two undone items with Index 2 and 5 also give -1, from CompareTo.
		/// </summary>
		private int  OnSortAchievementItem(AchievementItemData x, AchievementItemData y)
        {
            int sortValue = 0;
            if (x.Data.eState == AchievementState.ACHIEVEMENT_STATE_DONE && y.Data.eState != AchievementState.ACHIEVEMENT_STATE_DONE)
            {
                sortValue = -1;
            }
            else if (x.Data.eState != AchievementState.ACHIEVEMENT_STATE_DONE && y.Data.eState == AchievementState.ACHIEVEMENT_STATE_DONE)
            {
                sortValue = 1;
            }
            if (sortValue == 0)
            {
                sortValue = x.Index.CompareTo(y.Index);
            }
            return sortValue;
        }


		private void OnAchievementUpdateHanlder(Civilization.GameLogic.Event.ObjectEvent oEvent)
		{
            if (oEvent != null && oEvent.data != null)
            {

				// The updated record is read as the first object of the event data; any other
				// value is ignored.
				AchievementData achievementData = oEvent.data.GetObject(0) as AchievementData;
                if (achievementData != null && mPanel!=null)
                {
					AchievementInfo achievementConfigData = AchievementConfig.GetAchievementInfoByID(achievementData.nID,achievementData.nStage);//获得对应的配置表数据
					AchievementItemData data = new AchievementItemData(achievementConfigData, achievementData);//创造一个新的对象作为列表的item
					mPanel.UpdateAchievementItem(data);//更新列表
				}
            }

		}

		public override bool Stop()
		{
			if (base.Stop())
			{	
				if (mPanel!=null)
				{
					mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE,OnCloseHandler);
					mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);
					// The global update listener is removed here to match the add in OnPanelShow.
					API.Event.Remove(Civilization.Launch.Event.EventDefine.OnAchievementUpdate, OnAchievementUpdateHanlder);
                   
				}
					
				Helper.GUI.HidePanel<AchievementPanel>();
				return true;
			}

			return false;
		}

		public override bool Destroy()
		{
			if (base.Destroy())
			{
				// Clearing the reference makes the list builder and the update handler skip the
				// panel after this point.
				mPanel=null;
				Helper.GUI.DestroyPanel<AchievementPanel>();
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
			API.UIService.Close<AchievementPanelService>();
		}

	}
}

/*
 * Task NPC that walks a path like the other model NPCs and carries at most one task at a time.
 * AddTask and RemoveTask change TaskID and Row and refresh the head info through
 * InitTaskObjectHeadInfo, which OnModelLoad also calls once the model has loaded.
 */
namespace Civilization.Logic.InnerCity
{
    using UnityEngine;
    using Core.Var;
    using Lanuch.Serializer;
    using GameLogic.Service;
    using Launch.Define;
    using GameLogic;

    /// <summary>
    /// 任务类Npc
    /// </summary>
    public class TaskObject : ModelObject
    {
        public int TaskID { get; private set; }

        public int Row { get; private set; }

        public bool HaskTask { get; private set; }

        public override bool Init(VarStore varstore = null)
        {
            if (base.Init(varstore))
            {
                // Slots 2 and 3 hold the NpcInfo and the model. bInit must be true before
                // SetModel, which otherwise returns at once.
                bInit = true;
                npcInfo = varstore.GetObject(2) as NpcInfo;
                GameObject obj = varstore.GetObject(3) as GameObject;
                if (npcInfo != null)
                {
                    SetModel(obj);
                    return true;
                }
            }
            return false;
        }


        public void AddTask(int mTaskID, int row)
        {
            // A second AddTask before RemoveTask is ignored, so the first task's ID and row are
            // kept.
            if (!HaskTask)
            {
                TaskID = mTaskID;
                Row = row;
                HaskTask = true;
                // Head info is refreshed only while HeadInfoPanelService is running.
                if (API.UIService.StateRunning<HeadInfoPanelService>())
                {
                    HeadInfoPanelService headInfo = API.UIService.Get<HeadInfoPanelService>();
                    if (headInfo != null)
                    {
                        headInfo.InitTaskObjectHeadInfo(this);
                    }
                }
            }
        }

        public void RemoveTask()
        {
            if (HaskTask)
            {
                // -1 in TaskID and Row marks that no task is held.
                TaskID = -1;
                Row = -1;
                HaskTask = false;
                if (API.UIService.StateRunning<HeadInfoPanelService>())
                {
                    HeadInfoPanelService headInfo = API.UIService.Get<HeadInfoPanelService>();
                    if (headInfo != null)
                    {
                        headInfo.InitTaskObjectHeadInfo(this);
                    }
                }
            }
        }

        protected override void OnModelLoad()
        {
            base.OnModelLoad();
            if (API.UIService.StateRunning<HeadInfoPanelService>())
            {
                HeadInfoPanelService headInfo = API.UIService.Get<HeadInfoPanelService>();
                if (headInfo != null)
                {
                    headInfo.InitTaskObjectHeadInfo(this);
                }
            }
            // Puts the sprite on the "High" sorting layer after the head info has been set up.
            SetSpriteSortLayer("High");
        }

        /// <summary>
        /// 获得Npc 类型
        /// </summary>
        /// <returns></returns>
        public override CharacterType GetCharacterType()
        {
            return CharacterType.TaskNpc;
        }

    }
}

using System.Collections.Generic;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.Lanuch.SystemText;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Scrolling notices. Each notice is a SystemTextItem that rises through slots 0 to 2 as newer
    /// notices arrive and fades out; the panel reports SYSTEMTIPS_OPENED when shown and
    /// SYSTEMTIPS_DONE whenever a notice finishes.
    /// </summary>
    public class SystemTipsPanel : IPanel
    {
        private const int ITEM_COUNT = 4;

        private List<SystemBaseItem> mItems = new List<SystemBaseItem>();

        // 播放过程中完成的条目不再单独通知
        private bool mPlaying;

        public SystemTipsPanel() : base("SystemTipsPanel", true)
        {
        }

        public override void OnStart()
        {
            mItems.Clear();
            for (int i = 0; i < ITEM_COUNT; i++)
            {
                SystemTextItem item = GetChild<SystemTextItem>("Items/TextItem" + i);
                if (item != null)
                {
                    mItems.Add(item);
                }
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            DispatchEvent(new BubbleEvent((int)EventID.SYSTEMTIPS_OPENED, null));
        }

        /// <summary>
        /// True while at least one notice item is free.
        /// </summary>
        public bool CanPlay
        {
            get
            {
                for (int i = 0; i < mItems.Count; i++)
                {
                    if (mItems[i] != null && mItems[i].Index == -1)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Number of notices on screen.
        /// </summary>
        public int PlayingCount
        {
            get
            {
                int count = 0;
                for (int i = 0; i < mItems.Count; i++)
                {
                    if (mItems[i] != null && mItems[i].Index != -1)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Whether the same notice of the same type is on screen.
        /// </summary>
        public bool Exist(string content, SystemType type)
        {
            for (int i = 0; i < mItems.Count; i++)
            {
                SystemBaseItem item = mItems[i];
                if (item != null && item.Index != -1 && item.GetSystemType() == type && item.Content == content)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts a notice in slot 0 and moves the others up one slot; a notice pushed past slot 2
        /// finishes. Returns false when no free item of the type is left.
        /// </summary>
        public bool Play(SystemType type, string content)
        {
            SystemBaseItem free = null;
            for (int i = 0; i < mItems.Count; i++)
            {
                if (mItems[i] != null && mItems[i].Index == -1 && mItems[i].GetSystemType() == type)
                {
                    free = mItems[i];
                    break;
                }
            }
            if (free == null)
            {
                return false;
            }

            mPlaying = true;
            for (int slot = 2; slot >= 0; slot--)
            {
                for (int i = 0; i < mItems.Count; i++)
                {
                    if (mItems[i] != null && mItems[i] != free && mItems[i].Index == slot)
                    {
                        mItems[i].Index = slot + 1;
                    }
                }
            }

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(content);
            free.Init(varStore);
            free.OnFinish = OnItemFinish;
            free.Index = 0;
            mPlaying = false;
            return true;
        }

        private void OnItemFinish(VarStore varStore)
        {
            if (!mPlaying)
            {
                DispatchEvent(new BubbleEvent((int)EventID.SYSTEMTIPS_DONE, null));
            }
        }

        public override void OnDestroy()
        {
            for (int i = 0; i < mItems.Count; i++)
            {
                if (mItems[i] != null)
                {
                    mItems[i].OnFinish = null;
                }
            }
            mItems.Clear();
            base.OnDestroy();
        }
    }
}

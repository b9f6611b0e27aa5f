/*
 * Keeps screen-space heads pinned over world positions. BaseHead.Update projects a head's 3D
 * position through the main camera onto its canvas and eases its 2D position toward that point,
 * and HeadManager updates every live head each frame. Adds and removals are queued and only
 * applied at the start of HeadManager.Update, before the heads are updated, so a head added by id
 * can be looked up only after the next Update. Clear destroys live and queued heads at once.
 */
using System.Collections.Generic;
using Civilization.GameLogic;
using Civilization.GameLogic.Scene.Fight;
using UnityEngine;

namespace Civilization.GameLogic.UI
{
    public abstract class BaseHead
    {
        protected GameObject gameObject;
        protected Vector2 offsetPos;

        public BaseHead(string id)
        {
            this.uniqueId = id;
        }

        public string uniqueId { get; protected set; }

        public virtual bool active { get; set; }

        public virtual Vector3 postion3D { get; set; }

        public virtual Vector2 postion2D { get; set; }

        public virtual Canvas canvas { get; set; }

        public virtual void Destroy()
        {
        }

        /// <summary>
        /// With no main camera or no UI camera, the 2D position is zeroed. Otherwise, the current
        /// position minus offsetPos moves toward the projected point by a Lerp factor of the fight
        /// delta time; for example, 0.02 from (0,0) toward (100,0) gives (2,0). A gap of more than
        /// 1000 units jumps straight to the point, and a failed conversion leaves the position
        /// unchanged.
        /// </summary>
        public virtual void Update(ref Camera mainCamera, ref Camera uiCamera)
        {
            if (mainCamera == null || uiCamera == null)
            {
                postion2D = Vector3.zero;
            }

            if (mainCamera != null)
            {
                Vector3 screenPoint = mainCamera.WorldToScreenPoint(postion3D);
                Vector2 localPoint;
                if (uiCamera != null && RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, screenPoint, canvas.worldCamera, out localPoint))
                {
                    Vector2 old = postion2D - offsetPos;
                    if(Vector2.Distance(old, localPoint)>1000)
                    {
                        old = localPoint;
                    }
                    else
                    {
                        old = Vector2.Lerp(old, localPoint, BattleUtils.RealFightDeltaTime);
                    }
                    postion2D = old;
                }
            }
        }

    }

    public class HeadManager
    {
        private BaseHead mTempHeadName;
        private List<BaseHead> mListNames = new List<BaseHead>();
        private List<BaseHead> mDestroyList = new List<BaseHead>();
        private List<BaseHead> mAddList = new List<BaseHead>();

        public HeadManager()
        {
        }

        public void Update(ref Camera mainCamera, ref Camera uiCamera)
        {
            // Queued removals and adds are applied here, before the loop below, so the list does
            // not change while heads update.
            while (mDestroyList.Count > 0)
            {
                BaseHead name = mDestroyList[0];
                mDestroyList.RemoveAt(0);
                mListNames.Remove(name);
                name.Destroy();
            }

            while (mAddList.Count > 0)
            {
                BaseHead name = mAddList[0];
                mAddList.RemoveAt(0);
                mListNames.Add(name);
            }

            for (int i = 0; i < mListNames.Count; i++)
            {
                mTempHeadName = mListNames[i];
                if (mTempHeadName != null)
                {
                    mTempHeadName.Update(ref mainCamera, ref uiCamera);
                }
            }

        }

        /// <summary>
        /// Searches only live heads. A head still in the add queue is not found, so Show, Hide and
        /// Remove ignore it until the next Update.
        /// </summary>
        public bool Contains(string uniqueId)
        {
            for (int i = 0; i < mListNames.Count; i++)
            {
                if (mListNames[i].uniqueId == uniqueId)
                {
                    return true;
                }
            }

            return false;
        }


        public BaseHead GetHeadName(string uniqueId)
        {
            for (int i = 0; i < mListNames.Count; i++)
            {
                if (mListNames[i].uniqueId == uniqueId)
                {
                    return mListNames[i];
                }
            }

            return null;
        }

        public void Show(string uniqueId)
        {
            BaseHead name = GetHeadName(uniqueId);
            if (name != null)
            {
                name.active = true;
            }
        }


        public void Hide(string uniqueId)
        {
            BaseHead name = GetHeadName(uniqueId);
            if (name != null)
            {
                name.active = false;
            }
        }


        /// <summary>
        /// A head whose id is already live or queued is ignored, so the first head added under an
        /// id wins.
        /// </summary>
        public void Add(BaseHead head)
        {

            // Both the live list and the add queue are checked, so an id is queued at most once
            // before the next Update.
            if (!Contains(head.uniqueId) && !mAddList.Exists(h => h.uniqueId == head.uniqueId))
            {
                mAddList.Add(head); 
            }
        }


        public void Remove(string uniqueId)
        {
            BaseHead name = GetHeadName(uniqueId);
            if (name != null)
            {
                Remove(name);
            }
        }


        /// <summary>
        /// In SuperBattleDebugMode nothing is removed. Only a live head is queued, and its Destroy
        /// runs on the next Update.
        /// </summary>
        public void Remove(BaseHead head)
        {
            if (API.Setting.SuperBattleDebugMode)
            {
                return;
            }
            if (mListNames.Contains(head))
            {
                mDestroyList.Add(head);
            }
        }


        /// <summary>
        /// Unlike Remove, destroys at once, including heads still waiting in either queue, and
        /// ignores SuperBattleDebugMode.
        /// </summary>
        public void Clear()
        {
            if (mListNames != null)
            {
                DestroyListHead(mListNames);
            }
            
            if (mDestroyList != null)
            {
                DestroyListHead(mDestroyList);
            }

            if (mAddList != null)
            {
                DestroyListHead(mAddList);
            }
        }


        private void DestroyListHead(List<BaseHead> list)
        {
            while (list.Count > 0)
            {
                BaseHead name = list[0];
                list.RemoveAt(0);
                name.Destroy();
            }
        }

    }
}

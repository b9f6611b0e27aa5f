/*
 * A Unity component that shows or hides a set of scene objects according to red point flags from
 * the red point data service. Start sets each listed object from the service's stored record and
 * subscribes to its dispatcher event; later events carry a map of index to flag, and each entry is
 * applied to the first listed object with that index. The component also wraps its own event
 * dispatcher, and Destroy, called from OnDestroy, unsubscribes from the service and releases that
 * dispatcher.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.Launch.Event;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;

namespace Civilization.GameLogic.RedPoint
{
    public class RedDispatcher : MonoBehaviour, IEventDispatcher
    {
        /// <summary>
        /// Pairs a red point index with the object whose active state follows it; being
        /// serializable lets the list be filled in the Unity inspector.
        /// </summary>
        [System.Serializable]
        public struct indexGoS
        {
            public int index;
            public GameObject go;
        }

        EventDispatcher eventDispatcher = new EventDispatcher();

        [SerializeField]
        public List<indexGoS> relationList;


        void Start()
        {
            // If the service is not running at Start, nothing is subscribed and the objects keep
            // their authored active state, with no later retry.
            if (!API.DataService.StateRunning<RedPointDataService>())
                return;

           RedPointDataService redPointService = API.DataService.Get<RedPointDataService>();
           redPointService.AddEventListener(RedPointDataService.RedDispatcherE, OnRedDispatchEveH);

            // The initial sync applies flags set before this component started; entries without an
            // object are skipped.
            if (relationList != null && (null != redPointService.mRedPointRecord))
            {
                foreach (var item in relationList)
                {
                    if (item.go != null)
                    {
                        item.go.SetActive(redPointService.mRedPointRecord.GetRedFlag(item.index));
                    }
                }
            }
        }

        void OnDestroy()
        {
            Destroy();
        }

        void OnRedDispatchEveH(BubbleEventBase bEvent)
        {
            if (bEvent == null)
                return;

            RedDispatcherEvent redE = bEvent as RedDispatcherEvent;
            if (redE == null)
                return;
            if (relationList != null)
            {
                foreach (var item in redE.showDic)
                {
                    foreach (var relation in relationList)
                    {
                        // The break means only the first listed object for each index is updated;
                        // event indices with no match are ignored.
                        if (relation.go != null && relation.index == item.Key)
                        {
                            relation.go.SetActive(item.Value);
                            break;
                        }
                    }
                }
            }
        }

        #region IEventDispatcher
        /// <summary>
        /// Every wrapper guards against a null dispatcher, since Destroy sets it to null; after
        /// that, adds and removes do nothing and queries return false.
        /// </summary>
        public void RemoveEventListener(int type, OnBubbleEventHandler function)
        {
            if (null != this.eventDispatcher)
            {
                this.eventDispatcher.RemoveEventListener(type, function);
            }
        }

        public void RemoveEventListeners()
        {
            if (null != this.eventDispatcher)
            {
                this.eventDispatcher.RemoveEventListeners();
            }
        }

        public void AddEventListener(int type, OnBubbleEventHandler function)
        {
            if (null != this.eventDispatcher)
            {
                this.eventDispatcher.AddEventListener(type, function);
            }
        }

        public bool DispatchEvent(BubbleEventBase eve)
        {
            if (null != this.eventDispatcher)
            {
                return this.eventDispatcher.DispatchEvent(eve);
            }

            return false;
        }

        public bool HasEventListener(int type)
        {
            if (null != this.eventDispatcher)
            {
                return this.eventDispatcher.HasEventListener(type);
            }

            return false;
        }

        public virtual void Destroy()
        {
            // The service listener is removed only while the service is still running.
            if (API.DataService.StateRunning<RedPointDataService>())
            {
                RedPointDataService redPointService = API.DataService.Get<RedPointDataService>();
                redPointService.RemoveEventListener(RedPointDataService.RedDispatcherE, OnRedDispatchEveH);
            }

            if (null != this.eventDispatcher)
            {
                this.eventDispatcher.Destroy();
                this.eventDispatcher = null;
            }
        }
        #endregion
        
    }
}

/*
 * A Unity component that shows redPointGo when any id in redList appears among the enabled ids of
 * RedPointDataService's record, and that asks the server to delete each of those ids when the
 * button is clicked. Start subscribes to the service's RedDispatcherE event and does the first
 * check; every later dispatch repeats the check, and Destroy undoes the subscriptions. The
 * IEventDispatcher members forward to a private EventDispatcher.
 */
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using Civilization.GameLogic.Task;
using UnityEngine.SceneManagement;
using Civilization.GameLogic.Define;
namespace Civilization.GameLogic.RedPoint
{
    public class RedSetter : MonoBehaviour, IEventDispatcher
    {
        /// <summary>
        ///  请求清除红点
        /// </summary>
        [SerializeField]
        public Button removeRedBtn;
        /// <summary>
        /// 红点提示
        /// </summary>
        [SerializeField]
        public GameObject redPointGo;

        /// <summary>
        /// Red-point ids this widget watches, matched by exact int against the service's enabled
        /// list.
        /// </summary>
        [SerializeField]
        public int[] redList;

        EventDispatcher eventDispatcher = new EventDispatcher();
      

        /// <summary>
        /// The getter reads back the GameObject's own activeSelf, so it returns false whenever
        /// redPointGo is missing, even after the setter was called.
        /// </summary>
        public bool ShowRedPoint
        {
            set
            {
                if (redPointGo != null)
                {
                    redPointGo.SetActive(value);
                }
            }
            get
            {
                if (redPointGo == null)
                {
                    return false;
                }
                return redPointGo.activeSelf;
            }
        }

        void Start()
        {
            
            // If the service is not running at Start, nothing is subscribed and the button is not
            // wired, so the widget stays as authored.
            if (!API.DataService.StateRunning<RedPointDataService>())
            {
                return;
            }
            RedPointDataService redPointDataService = API.DataService.Get<RedPointDataService>();
            redPointDataService.AddEventListener(RedPointDataService.RedDispatcherE, OnRedDispatchEveH);
            UpdateRedPointState();
            if (removeRedBtn != null)
            {
                removeRedBtn.onClick.AddListener(OnClickRemoveRedHandler);
            }

        }


        void UpdateRedPointState()
        {
            // Hidden first, so the point is off whenever the service, the record or the enabled
            // list is missing, or when no id matches. One match is enough to show it.
            ShowRedPoint = false;
            if (!API.DataService.StateRunning<RedPointDataService>())
            {
                return;
            }

            RedPointDataService redPointDataService = API.DataService.Get<RedPointDataService>();
            if (redPointGo != null && redList != null && redPointDataService.mRedPointRecord != null)
            {
                List<int> mEnableRedList = redPointDataService.mRedPointRecord.GetEnableRedList();
                if (mEnableRedList != null)
                {
                    for (int i = 0; i < redList.Length; i++)
                    {
                        if (mEnableRedList.Contains(redList[i]))
                        {
                            ShowRedPoint = true;
                            break;
                        }
                    }
                }
            }

        }

        private void OnRedDispatchEveH(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            UpdateRedPointState();

        }


        /// <summary>
        /// Sends one CLIENT_CUSTOMMSG_ASK_ASK_DEL_REDNOTE message per id, each with a new VarStore
        /// holding that id. The dot is not hidden here; it changes only when the service dispatches
        /// again.
        /// </summary>
        void OnClickRemoveRedHandler()
        {
            if (redList != null)
            {
                for (int i = 0; i < redList.Length; i++)
                {
                    VarStore mVarStore = VarStore.CreateVarStore();
                    mVarStore.AddInt(redList[i]);
                    Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_ASK_DEL_REDNOTE, mVarStore);
                }
            }
        }

        /// <summary>
        /// After Destroy the dispatcher is null, so these members do nothing and the query methods
        /// return false.
        /// </summary>
        public void RemoveEventListener(int type, OnBubbleEventHandler function)
        {
            if (eventDispatcher != null)
            {
                eventDispatcher.RemoveEventListener(type, function);
            }
        }
        public void RemoveEventListeners()
        {
            if (eventDispatcher != null)
            {
                eventDispatcher.RemoveEventListeners();
            }
        }
        public void AddEventListener(int type, OnBubbleEventHandler function)
        {
            if (eventDispatcher != null)
            {
                eventDispatcher.AddEventListener(type, function);
            }

        }
        public bool DispatchEvent(BubbleEventBase eve)
        {
            if (eventDispatcher != null)
            {
                return eventDispatcher.DispatchEvent(eve);
            }
            return false;
        }
        public bool HasEventListener(int type)
        {
            if (eventDispatcher != null)
            {
                return eventDispatcher.HasEventListener(type);
            }
            return false;
        }

        /// <summary>
        /// A plain virtual method, not Unity's OnDestroy, so it runs only when called. It removes
        /// the service listener and the button listener added in Start.
        /// </summary>
        public virtual void Destroy()
        {
            if (API.DataService.StateRunning<RedPointDataService>())
            {
                RedPointDataService redPointDataService = API.DataService.Get<RedPointDataService>();
                redPointDataService.RemoveEventListener(RedPointDataService.RedDispatcherE, OnRedDispatchEveH);
            }

            if (eventDispatcher != null)
            {
                eventDispatcher.Destroy();
                eventDispatcher = null;
            }

            if (removeRedBtn != null)
            {
                removeRedBtn.onClick.RemoveListener(OnClickRemoveRedHandler);
                removeRedBtn = null;
            }
        }
    }
}

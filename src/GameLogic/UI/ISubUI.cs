/*
 * Wraps an existing GameObject as a sub-screen that can be opened, closed and destroyed, keeping
 * its lifecycle in Status and broadcasting each change through the global event API. The
 * constructor runs OnStart once the object is set. Open shows the object, makes sure it has a
 * CanvasGroup and optionally plays an alpha tween. Close hides it, after a tween when fading out,
 * and OnDestroy tears down the local dispatcher.
 */
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Delegate;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using UnityEngine;

namespace Civilization.GameLogic.UI
{
    public class ISubUI : IEventDispatcher
    {
        //事件
        protected EventDispatcher m_EventDispatcher = new EventDispatcher();

        /// <summary>
        /// Lifecycle states, sent as their int values by DispatchStateChanged; Loaded has the same
        /// value as Stoped, so the two compare equal and cannot be told apart.
        /// </summary>
        public enum StatusEnum
        {
            Started,
            Running,
            Stoped,
            Destroied,
            Loaded = Stoped,
        }
        /// <summary>
        /// Starts at default(StatusEnum), which is Started, so an instance built with a null
        /// GameObject still reads Started although no state event was sent.
        /// </summary>
        public StatusEnum Status { get; private set; }
        
        public int UIDeep { get; protected set; }
        public bool EnableFadeIn { get; set; }
        public bool EnableFadeOut { get; set; }

        protected GameObject mGo;
        protected UTweenAlpha adm;          
        protected CanvasGroup mCanvasGroup;
        public GameObject gameObject
        {
            get
            {
                return mGo;
            }
        }
		public virtual bool Active
        {
            get
            {
                if (mGo == null)
                {
                    return false;
                }
                return mGo.activeSelf;
            }
            set
            {
                if (mGo != null)
                {
                    mGo.SetActive(value);
                }
            }
        }

        /// <summary>
        /// OnStart is virtual and called from here, so a subclass override runs before the subclass
        /// constructor body and may rely only on base state and field initializers. With a null
        /// GameObject, OnStart is skipped and only an error is logged.
        /// </summary>
        public ISubUI(UnityEngine.GameObject go,int deep = 0, bool enableFadeIn = false, bool enableFadeOut = false)
        {         
            UIDeep = deep;
            EnableFadeIn = enableFadeIn;
            EnableFadeOut = enableFadeOut;
            if (go != null)
            {
                mGo = go;
                OnStart();
            }
            else
            {
                LogHelper.LogError(this, " GameObject is Null");
            }
        }

        public virtual void OnStart()
        {
            Status = StatusEnum.Started;
            DispatchStateChanged();
        }

        public virtual void Open(VarStore store = null)
        {
            Active = true;
            Status = StatusEnum.Running;
            DispatchStateChanged();
            if (mGo != null)
            {
                mCanvasGroup = mGo.GetComponent<CanvasGroup>();
                if (mCanvasGroup == null)
                {
                    mCanvasGroup = mGo.AddComponent<CanvasGroup>();
                }
                // Alpha is set to 0 in both branches, so the screen does not show at full opacity
                // before the tween starts or before alpha is set to 1 below.
                mCanvasGroup.alpha = 0;
            
                if (EnableFadeIn)
                {
                    adm = mGo.GetComponent<UTweenAlpha>();
                    if (adm == null)
                    {
                        adm = mGo.AddComponent<UTweenAlpha>();
                    }
                    adm.from = 0;
                    adm.to = 1;
                    adm.tweenFactor = 0;
                    adm.duration = 0.3f;
                    adm.PlayForward();
                    adm.enabled = EnableFadeIn;
                }
                else
                {
                    if (adm != null)
                    {
                        adm.enabled = EnableFadeIn;
                    }
                
                    mCanvasGroup.alpha = 1;
                }            
            }
        }
        /// <summary>
        /// Status and the close event go out before the object is hidden, so listeners already see
        /// Stoped while a fade-out may still be running.
        /// </summary>
        public virtual void Close()
        {
            Status = StatusEnum.Stoped;
            DispatchStateChanged();
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
            // Fading out needs adm, which only Open creates and only when EnableFadeIn was set;
            // without it the object is hidden at once even if EnableFadeOut is set. With the
            // tween, Active turns false in its completion callback, after the 0.3 second fade.
            if (adm != null && EnableFadeOut)
            {
                    adm.from = 1;
                    adm.to = 0;
                    adm.tweenFactor = 0; 
                    adm.duration = 0.3f;  
                    adm.enabled = EnableFadeOut;
                    adm.PlayForward(delegate(VarStore v)
                    {
                        Active = false;
                    });
            }
            else
            {
                if (adm != null)
                {
                    adm.enabled = EnableFadeOut;
                }
                Active = false;
            }
        }

        /// <summary>
        /// The local dispatcher is destroyed before the Destroied broadcast, which still goes out
        /// because DispatchStateChanged sends through API.Event, not m_EventDispatcher.
        /// </summary>
        public virtual void OnDestroy()
        {
            Status = StatusEnum.Destroied;
            m_EventDispatcher.Destroy();
            DispatchStateChanged();
        }

        /// <summary>
        /// Payload: index 0 is the runtime type's full name, index 1 the status as an int; for
        /// example, opening a LanguageSetSubUI sends Civilization.GameLogic.UI.LanguageSetSubUI and
        /// 1 (Running).
        /// </summary>
        protected virtual void DispatchStateChanged()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddString(GetType().ToString());
            store.AddInt((int)Status);
            API.Event.Send(EventDefine.Reserved_Message_Define_14,store);
        }
 
        public GameObject GetChild(string name)
        {
            return API.UITools.GetChild(name, mGo);
        }
        
        public T GetComponent<T>() where T: Component
        {
            return API.UITools.GetComponent<T>(mGo);
        }

        public T GetChild<T>(string name) where T : Component
        {
            return API.UITools.GetChild<T>(name, mGo);
        }

        #region " - 事件处理 - "

        public void AddEventListener(int type, OnBubbleEventHandler function)
        {
            m_EventDispatcher.AddEventListener(type, function);
        }

        public bool DispatchEvent(BubbleEventBase eve)
        {
            return m_EventDispatcher.DispatchEvent(eve);
        }

        public bool HasEventListener(int type)
        {
            return m_EventDispatcher.HasEventListener(type);
        }

        public void RemoveEventListener(int type, OnBubbleEventHandler function)
        {
            m_EventDispatcher.RemoveEventListener(type, function);
        }

        public void RemoveEventListeners()
        {
            m_EventDispatcher.RemoveEventListeners();
        }

        #endregion
    }
}

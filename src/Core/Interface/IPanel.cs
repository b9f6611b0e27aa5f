/*
 * Wraps one UI prefab instance and its Canvas, CView and scaler components, and reports its
 * lifecycle to listeners through events such as PANELEVENT_LOAD_COMPLETE. Load obtains the
 * instance from the GUI pool, a synchronous load or an asynchronous load depending on
 * OnImmediatelyDestroy, then caches its components and attaches the stored button handlers.
 * OnDestroy later returns the instance to that pool or destroys it, under the same flag. Between
 * them, OnStart subscribes to a screen message, OnShow activates and optionally fades the panel
 * in, and OnHide deactivates it. Sorting, camera binding and wide-screen insets are applied to the
 * cached components.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extends;
using UnityEngine.UI;
using UnityEngine.Events;
using Civilization.Core.Interface;
using Civilization.Core.Pools;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Define;
using API = Civilization.GameLogic.API;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;


namespace Civilization.Core.Interface
{
	public class IPanel : EventDispatcher
	{
		/// <summary>
		/// Maps button child paths to click handlers. The map is kept so the same handlers can be
		/// removed later and reattached whenever a new instance is bound.
		/// </summary>
		private Dictionary<string, UnityAction> mBtnFunDic;
		private string mstrPrefabId = string.Empty;
		protected GameObject moPrefab;
		protected Canvas mCanvas;
		protected CView mCview;
		protected CCanvasScaler mCanvasScaler;
		protected GraphicRaycaster mGraphicRaycaster;
		protected CanvasGroup mCanvasGroup;
		protected UTweenAlpha mTweenAlpha;
		/// <summary>
		/// When true, the instance is loaded asynchronously and destroyed in OnDestroy. When false,
		/// it is taken from and returned to Helper.GUI.uIMapPool.
		/// </summary>
		private bool _OnImmediately = true;

		public IPanel(string strPrefabId, bool fadeOut = true)
		{
			mstrPrefabId = strPrefabId;
		}

		public string PrefabID
		{
			get
			{
				return mstrPrefabId;
			}
			set
			{
				mstrPrefabId = value;
			}
		}

		public GameObject UIPrefab
		{
			get
			{
				return moPrefab;
			}
			set
			{
				moPrefab = value;
			}
		}

		public int Deep { get; set; }

		public bool EnableFade { get; set; }

		public string Layer { get; set; }

		public void OrderLayer()
		{
			if (mCanvas != null)
			{
				mCanvas.sortingLayerName = Layer;
				// Mesh renderers listed in CView get Deep + 1, so on the same sorting layer they
				// draw above this canvas. For example, Deep 10 puts the canvas at 10 and the
				// meshes at 11.
				mCanvas.sortingOrder = Deep;
			}
			if ((mCview != null) && (mCview.Mesh_Renderer != null) && (mCview.Mesh_Renderer.Length > 0))
			{
				for (int i = 0; i < mCview.Mesh_Renderer.Length; i++)
				{
					if (mCview.Mesh_Renderer[i] == null)
						continue;
					mCview.Mesh_Renderer[i].sortingLayerName = Layer;
					mCview.Mesh_Renderer[i].sortingOrder = Deep + 1;
				}
			}
		}

		public short Child_Deep
		{
			get
			{
				if (mCview != null)
				{
					return mCview.Child_Deep;
				}
				// Falls back to 1 when no CView is bound yet.
				return 1;
			}
		}

		public Canvas Canvas
		{
			get
			{
				return mCanvas;
			}
		}

		public CView ViewData
		{
			get
			{
				return mCview;
			}
		}

		public bool OnImmediatelyDestroy
		{
			get { return _OnImmediately; }
			set { _OnImmediately = value; }
		}

		/// <summary>
		/// Caches the prefab's components each time an instance is bound, so a pooled instance and
		/// a fresh one are treated the same. A null prefab leaves the previously cached components
		/// in place.
		/// </summary>
		private void SetPrefab(GameObject oPrefab)
		{
			moPrefab = oPrefab;
			if (moPrefab != null)
			{
				mCanvas = oPrefab.GetComponent<Canvas>();
				mCview = oPrefab.GetComponent<CView>();
				mCanvasScaler = oPrefab.GetComponent<CCanvasScaler>();
				mGraphicRaycaster = oPrefab.GetComponent<GraphicRaycaster>();
			}
		}

		protected virtual void SetRenderCamera(Camera uguiCamera, bool widthMatch)
		{
			if (mCanvas != null && uguiCamera != null)
			{
				mCanvas.renderMode = RenderMode.ScreenSpaceCamera;
				mCanvas.worldCamera = uguiCamera;
				// Scales against a 1280 by 720 reference. matchWidthOrHeight is 0 when widthMatch
				// is true and 1 otherwise.
				mCanvasScaler.uiScaleMode = CCanvasScaler.ScaleMode.ScaleWithScreenSize;
				mCanvasScaler.referenceResolution = new Vector2(1280f, 720f);
				mCanvasScaler.matchWidthOrHeight = widthMatch ? 0 : 1;
				mCanvasScaler.ForceScale();
			}
		}

		public void CreatePanel(Camera camera,bool widthMatch)
		{
			if (moPrefab != null)
			{
				SetRenderCamera(camera, widthMatch);
				// Parented with worldPositionStays false, then reset to unit scale at the origin,
				// so the panel sits on the UI camera regardless of where it was instantiated.
				moPrefab.transform.SetParent(camera.transform, false);
				moPrefab.transform.localScale = Vector3.one;
				moPrefab.transform.localPosition = Vector3.zero;
			}
		}

		public virtual void ChangeMatchWidthOrHeight(bool widthMatch)
		{
			if(mCanvasScaler != null)
			{
				mCanvasScaler.matchWidthOrHeight = widthMatch ? 0 : 1;
				mCanvasScaler.ForceScale();
			}
		}

		public void ClearCamera()
		{
			if (mCanvas != null)
			{
				mCanvas.worldCamera = null;
			}
		}

		public bool IsShow()
		{
			if (moPrefab == null || moPrefab.activeInHierarchy == false)
			{
				return false;
			}
			return true;
		}

		public void Load(VarStore varStore = null)
		{
			// An already bound instance only re-announces completion. Otherwise the flag picks
			// between the pool path and the asynchronous path.
			if (moPrefab == null)
			{
				if (OnImmediatelyDestroy == false)
				{
					// Looks up the pool by PrefabID. A miss, or an entry that is not a GameObject,
					// falls back to a synchronous load.
					PoolItem oPoolItem = Helper.GUI.uIMapPool.PopItem(PrefabID);
					if (oPoolItem != null)
					{
						GameObject oPrefab = oPoolItem.ItemObejct as GameObject;
						if (oPrefab != null)
						{
							SetPrefab(oPrefab);
							RegisterBtnFun();
							if (HasEventListener(DispatchEventDefine.PANELEVENT_LOAD_COMPLETE))
							{
								DispatchEvent(new PanelEvent(DispatchEventDefine.PANELEVENT_LOAD_COMPLETE, this, varStore));
							}
						}
						else
						{
							LoadOnImmediately(varStore);
						}
					}
					else
					{
						LoadOnImmediately(varStore);
					}
				}
				else
				{
					Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.UIPath, PrefabID), OnLoadPrefabComplete, varStore);
				}
			}
			else
			{
				if (HasEventListener(DispatchEventDefine.PANELEVENT_LOAD_COMPLETE))
				{
					DispatchEvent(new PanelEvent(DispatchEventDefine.PANELEVENT_LOAD_COMPLETE, this, varStore));
				}
			}
		}

		public void UnregisterButtonClickFun()
		{
			if (mBtnFunDic != null && mBtnFunDic.Count > 0)
			{
				foreach (KeyValuePair<string,UnityAction> pair in mBtnFunDic)
				{
					Button btn = GetChild<Button>(pair.Key);
					if(btn != null)
					{
						btn.onClick.RemoveListener(pair.Value);
					}
				}
			}
		}

		public void RegisterButtonsClickFuns(Dictionary<string,UnityAction> btnFunDic)
		{
			// Old listeners are removed before the dictionary is cleared, because
			// UnregisterButtonClickFun finds them through its entries.
			if(mBtnFunDic != null)
			{
				UnregisterButtonClickFun();
				mBtnFunDic.Clear();
			}
			else
			{
				mBtnFunDic = new Dictionary<string, UnityAction>();
			}

			if(btnFunDic != null)
			{
				foreach (KeyValuePair<string, UnityAction> pair in btnFunDic)
				{
					mBtnFunDic.Add(pair.Key, pair.Value);
				}
			}

			// With no instance yet, the handlers wait here until Load binds one and calls
			// RegisterBtnFun.
			if (moPrefab != null)
			{
				RegisterBtnFun();
			}
		}

		protected void RegisterBtnFun()
		{
			if (mBtnFunDic != null && mBtnFunDic.Count > 0)
			{
				foreach (KeyValuePair<string, UnityAction> pair in mBtnFunDic)
				{
					Button btn = GetChild<Button>(pair.Key);
					if (btn != null)
					{
						btn.onClick.AddListener(pair.Value);
					}
				}
			}
		}

		private void LoadOnImmediately(VarStore varStore)
		{
			Object oAsset = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(ResourceDefine.UIPath, PrefabID));
			if (oAsset != null)
			{
				// Without a LOAD_COMPLETE listener nothing is instantiated, so a panel loaded this
				// way stays unbound.
				if (HasEventListener(DispatchEventDefine.PANELEVENT_LOAD_COMPLETE))
				{
					GameObject oPrefab = Object.Instantiate(oAsset) as GameObject;
					SetPrefab(oPrefab);
					RegisterBtnFun();
					DispatchEvent(new PanelEvent(DispatchEventDefine.PANELEVENT_LOAD_COMPLETE, this, varStore));
				}
			}
		}

		private void OnLoadPrefabComplete(Object oAsset, string strFileName, VarStore varStore)
		{
			GameObject oPrefab = oAsset as GameObject;
			if (oPrefab != null)
			{
				// The instance is created only when something listens for completion; otherwise
				// the load is logged as unused. A failed load raises PANELEVENT_LOAD_ERROR
				// instead.
				if (HasEventListener(DispatchEventDefine.PANELEVENT_LOAD_COMPLETE))
				{
					GameObject oInstaniatePrefab = Helper.Asset.Instantiate(oPrefab, Vector3.zero, Quaternion.identity) as GameObject;
					SetPrefab(oInstaniatePrefab);
					RegisterBtnFun();
					DispatchEvent(new PanelEvent(DispatchEventDefine.PANELEVENT_LOAD_COMPLETE, this, varStore));
				}
				else
				{
					LogHelper.LogError("IPanel::OnLoadPrefabComplete strFileName = ", strFileName," Unused ! ");
				}
			}
			else
			{
				if(HasEventListener(DispatchEventDefine.PANELEVENT_LOAD_ERROR))
				{
					DispatchEvent(new PanelEvent(DispatchEventDefine.PANELEVENT_LOAD_ERROR, this, null));
				}
			}
		}

		public virtual void OnStart()
		{
			if(HasEventListener(DispatchEventDefine.PANELEVENT_START))
			{
				DispatchEvent(new PanelEvent(DispatchEventDefine.PANELEVENT_START, this, null));
			}
			// Paired with the removal in OnDestroy. The handler for this message reruns
			// ScreenAdaption.
			API.Event.Add(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
		}

		public virtual void OnShow(VarStore varStore = null)
		{
			//屏幕大小变化时
			ScreenAdaption();
			if (moPrefab != null)
			{
				moPrefab.SetActive(true);
			}
			if(HasEventListener(DispatchEventDefine.PANELEVENT_SHOW))
			{
				DispatchEvent(new PanelEvent(DispatchEventDefine.PANELEVENT_SHOW, this, null));
			}

			if(UIPrefab != null && EnableFade)
			{
				// Fading reuses an existing CanvasGroup and UTweenAlpha when present. A newly
				// added tween is set to go from 0 to 1 over 0.3 seconds, and alpha starts at 0
				// before it plays forward.
				mCanvasGroup = UIPrefab.GetComponent<CanvasGroup>();
				if (mCanvasGroup == null)
					mCanvasGroup = UIPrefab.AddComponent<CanvasGroup>();
				mCanvasGroup.alpha = 0;
				mTweenAlpha = UIPrefab.GetComponent<UTweenAlpha>();
				if (mTweenAlpha == null)
				{
					mTweenAlpha = UIPrefab.AddComponent<UTweenAlpha>();
					mTweenAlpha.from = 0f;
					mTweenAlpha.to = 1f;
					mTweenAlpha.duration = 0.3f;
					mTweenAlpha.delay = 0;
					mTweenAlpha.useFixedUpdate = true;
				}
				mTweenAlpha.PlayForward();
			}
		}

		public virtual void OnShowLater(VarStore varStore = null)
		{
			if(ViewData != null)
			{
				// The background image is set only when CView names a path and holds an image,
				// which is cast to RawImage.
				if(!string.IsNullOrEmpty(ViewData.Background_Path))
				{
					if (ViewData.Background_Img != null)
					{
						API.UITools.SetRawImage((RawImage)ViewData.Background_Img, ResourceDefine.BackgroundPath, ViewData.Background_Path);
					}
				}
			}
		}

		public virtual void OnHide()
		{
			if(moPrefab != null)
			{
				moPrefab.SetActive(false);
			}
		}

		public virtual void OnDestroy()
		{
			API.Event.Remove(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
			Destroy();
			UnregisterButtonClickFun();
			ClearCamera();
			if (moPrefab != null)
			{
				// Pooled panels are pushed back under their PrefabID for the next Load to pop. The
				// camera was cleared just above, so the pooled canvas no longer references it.
				if (OnImmediatelyDestroy == false)
				{
					PoolItem oPoolItem = new PoolItem(moPrefab);
					Helper.GUI.uIMapPool.PushItem(PrefabID, oPoolItem);
				}
				else
				{
					Helper.Asset.Destroy(moPrefab);
				}
			}
		}

		public T GetComponent<T>() where T : Component
		{
			return GetComponent(typeof(T)) as T;
		}

		public Component GetComponent(System.Type cType)
		{
			return GetComponent(cType, moPrefab);
		}
		
		public Component GetComponent(System.Type cType, GameObject oControl)
		{
			if (oControl == null)
			{
				return null;
			}
			return oControl.GetComponent(cType);
		}

		public T GetChild<T>(string name) where T:Component
		{
			return GetChild(typeof(T), name) as T;
		}

		public Component GetChild(System.Type cType, string strName)
		{
			return GetChild(cType, strName, moPrefab);
		}

		public Component GetChild(System.Type cType,string strName, GameObject oControl)
		{
			if (oControl == null)
			{
				return null;
			}
			// Transform.Find accepts slash-separated paths relative to this instance, so names may
			// point to nested children. A missing child yields null.
			Transform oTransform = oControl.transform.Find(strName);
			if (oTransform == null)
			{
				oTransform = oControl.transform.Find(strName);
				if (oTransform == null)
				{
					return null;
				}
			}
			return oTransform.gameObject.GetComponent(cType);
		}
		
		public GameObject GetChild(string strName)
		{
			return GetChild(strName, moPrefab);
		}
		
		public GameObject GetChild(string strName, GameObject oControl)
		{
			if (oControl == null)
			{
				return null;
			}
			Transform oTransform = oControl.transform.Find(strName);
			if (oTransform == null)
			{
				return null;
			}
			return oTransform.gameObject;
		}

		private void OnScreenChanged(ObjectEvent oEvent)
		{
			ScreenAdaption();
		}

		private void ScreenAdaption()
		{
			if (mCview != null)
			{
				if (mCview.mAutoResizeByScreenChangedRectTrans != null && mCview.mAutoResizeByScreenChangedRectTrans.Length > 0)
				{
					float rateWidth = 0;
					// The aspect ratio decides the inset. 2400x1080 gives about 2.22, which is
					// above 2, so stretched rects are pulled in by
					// mAutoResizeByScreenChangedRectTransLength on both sides. 1920x1080 gives
					// about 1.78 and resets the inset to 0.
					float rate = (float)Screen.width / (float)Screen.height;
					if (rate > 2)
					{
						rateWidth = mCview.mAutoResizeByScreenChangedRectTransLength;
					}
					else
					{
						rateWidth = 0;
					}
					RectTransform rectTranItem = null;
					for (int i = 0; i < mCview.mAutoResizeByScreenChangedRectTrans.Length; i++)
					{
						rectTranItem = mCview.mAutoResizeByScreenChangedRectTrans[i];
						if (rectTranItem == null)
						{
							continue;
						}
						// Only rects anchored to stretch across the whole parent are adjusted, and
						// their vertical offsets are kept.
						if (rectTranItem.anchorMax == Vector2.one && rectTranItem.anchorMin == Vector2.zero)
						{
							rectTranItem.offsetMin = new Vector2(rateWidth, rectTranItem.offsetMin.y);
							rectTranItem.offsetMax = new Vector2(-rateWidth, rectTranItem.offsetMax.y);
						}
					}
				}
			}
		}
	}
}

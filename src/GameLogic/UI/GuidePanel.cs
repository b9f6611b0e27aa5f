/*
 * Draws a tutorial step over the game UI: a dark mask with a hole around the target, a pointer
 * copied from one of four corner templates, or a looping slide from a start rect to an end rect.
 * ShowGuide reads the step and the target geometry from a VarStore. UpdateUI then matches the
 * canvas scale to the guided panel, and Init shows the hole and the pointer. With a mask, a
 * repeating timer shrinks the hole from screen size down to the target and turns clicks back on
 * when it gets there; without one, a per-frame check waits for a mouse release, removes the step
 * and asks GuideDataService for the next. The skip buttons either open a confirm box that
 * dispatches ONCLICK_OVER or end the current drama at once.
 */
using System;
using System.Collections.Generic;
using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.Fight;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.View;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Object = UnityEngine.Object;
namespace Civilization.GameLogic.UI
{
	public class GuidePanel : IPanel
	{
		/// <summary>
		/// Step being shown. ShowGuide replaces it and later methods read it, so they must not run
		/// before ShowGuide has succeeded.
		/// </summary>
		private GuidestepInfo mGuideStepInfo;

		/// <summary>
		/// Timer key for the hole-shrinking animation; with one key, ShowHole can stop a running
		/// animation before it starts a new one.
		/// </summary>
		private string mstrHoleAnimKey = "HoleAnimKey";

		private string mstrGuideCheckPosKey = "GuideCheckPosKey";

		private string mstrGuideSlideKey = "GuideSlideKey";

		/// <summary>
		/// Target height and width read from the VarStore. The hole shrinks down to them and the
		/// pointer's Dianji child is sized to them; a height of zero or less makes the hole a
		/// circle.
		/// </summary>
		private float mHeight;

		private float mWidth;

		/// <summary>
		/// Target position as received; mTransHoleVector3 is the position actually used for the
		/// hole and the pointer.
		/// </summary>
		private Vector2 mRealHoleVector3;

		private Vector2 mTransHoleVector3;

		private Color mColorHide;

		private Color mColorShow;

		/// <summary>
		/// Start rect of a slide step (GuideType 3), read only for that type.
		/// </summary>
		private float mHeightStar;

		private float mWidthStar;

		private Vector2 mVectorStar;

		private CImage mDisableMask;

		private RectTransform mTranStar;

		private RectTransform mTranEnd;

		private TweenPosition mTweenPos;

		private HoleImage mImageHole;

		private GameObject mObjLeftTop;

		private GameObject mObjLeftBottom;

		private GameObject mObjRightTop;

		private GameObject mObjRightBottom;

		private Transform mTranParent;

		private Button mOverGuideBtn;

		private Button mOverDramBtn;

		private RectTransform mRectOver;

		public const int ONCLICK_OVER = 1001;

		/// <summary>
		/// Holds one pointer clone per step, so RemoveGuide can find and destroy it.
		/// </summary>
		private DictionaryEx<GuidestepInfo, GameObject> mDicGuide;

		/// <summary>
		/// Current hole size during the shrink animation; it starts at the screen resolution and
		/// falls each tick.
		/// </summary>
		private float mfHoleWidth;

		private float mfHoldHeight;

		private GameObject mObjSureOver;

		private Button mBtnSureOver;

		private Button mBtnCloseOver;

		private Button mBtnCloseOverObj;

		/// <summary>
		/// Panel being guided; while it is active, its canvas scaler decides this panel's reference
		/// resolution.
		/// </summary>
		private IPanel mBeGuidePanel;

		public GuidePanel()
			: base("GuidePanel", true)
		{
		}

		public override void OnStart()
		{
			mColorHide = new Color(0f, 0f, 0f, 0f);
			mDicGuide = new DictionaryEx<GuidestepInfo, GameObject>();
			mImageHole = GetChild<HoleImage>("Mask");
			mObjLeftTop = GetChild("LeftTop");
			mObjLeftBottom = GetChild("LeftBottom");
			mObjRightTop = GetChild("RightTop");
			mObjRightBottom = GetChild("RihthBottom");
			mTranParent = GetChild("parent").transform;
			mDisableMask = GetChild<CImage>("DisableMask");

			// mColorShow is taken after the image is set up, so ShowGuide can restore this tint
			// after a step of type 6 or 9 has changed it.
			API.UITools.SetRawImage(mImageHole, API.StringHelper.StringBuilder(ResourceDefine.DialoguePanel_TPModel_Path, "guideUI"));
			mColorShow = mImageHole.color;
			mTweenPos = GetChild<TweenPosition>("Slide/spr");
			mTranStar = GetChild<RectTransform>("Slide/Star");
			mTranEnd = GetChild<RectTransform>("Slide/End");
			mRectOver = GetChild<RectTransform>("Over");
			mOverGuideBtn = GetChild<Button>("Over/OverGuideBtn");
			mOverGuideBtn.onClick.AddListener(OnClickOverGuide);
			mOverDramBtn = GetChild<Button>("Over/OverDramBtn");
			mOverDramBtn.onClick.AddListener(OnClickOverDrama);
			mObjSureOver = GetChild("Message");
			mBtnSureOver = GetChild<Button>("Message/hideNode/Bg/Yes");
			mBtnSureOver.onClick.AddListener(OnClickOver);
			mBtnCloseOver = GetChild<Button>("Message/hideNode/Bg/No");
			mBtnCloseOver.onClick.AddListener(OnClickHideOver);
			mBtnCloseOverObj = GetChild<Button>("Message/hideNode/Bg/CloseBtn");
			mBtnCloseOverObj.onClick.AddListener(OnClickHideOver);
		}

		/// <summary>
		/// Closes the skip confirmation without skipping.
		/// </summary>
		void OnClickHideOver()
		{
			if (mObjSureOver != null)
			{
				mObjSureOver.SetActive(false);
			}
		}

		void OnClickOverGuide()
		{
			if (mObjSureOver != null)
			{
				mObjSureOver.SetActive(true);
			}
		}

		/// <summary>
		/// Skips a drama at once, with no confirm box: ends the current guide if the guide service
		/// is running, then closes the dialogue panel.
		/// </summary>
		void OnClickOverDrama()
		{
			if(API.DataService.StateRunning<GuideDataService>())
			{
				API.DataService.Get<GuideDataService>().EndCurGuide();
			}
			API.UIService.Close<DialoguePanelService>();
		}

		/// <summary>
		/// Confirmed skip; listeners of this panel decide what ONCLICK_OVER does.
		/// </summary>
		void OnClickOver()
		{
			DispatchEvent(new UIEvent(ONCLICK_OVER, null));
		}

		/// <summary>
		/// Shows only one skip button: the drama one when the guide service flags a new drama, the
		/// guide one otherwise. varStore is not passed on, since step data arrives through
		/// ShowGuide.
		/// </summary>
		public override void OnShow(VarStore varStore = null)
		{
			if (mOverDramBtn != null && mOverGuideBtn != null)
			{
				var guideService = API.DataService.Get<GuideDataService>();
				if (guideService != null)
				{
					mOverGuideBtn.gameObject.SetActive(!guideService.bNewDrama);
					mOverDramBtn.gameObject.SetActive(guideService.bNewDrama);
				}
			}
			base.OnShow(null);
		}

		/// <summary>
		/// Shows DisableMask, which blocks clicks until CanClick hides it again; each path through
		/// ShowHole ends in CanClick, either at once or when the animation finishes.
		/// </summary>
		public void CantClick()
		{
			if (mDisableMask != null)
			{
				mDisableMask.gameObject.SetActive(true);
			}
		}

		public void CanClick()
		{
			if (mDisableMask != null)
			{
				mDisableMask.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Values are read in a fixed order: the step first. When the store holds more than one
		/// value, the guided panel, target height, target width and target position follow, and a
		/// slide step adds start height, start width and start position. An empty store, or a first
		/// value that is not a GuidestepInfo, closes the panel.
		/// </summary>
		public void ShowGuide(VarStore varStore)
		{
			if (varStore == null || varStore.GetCount() == 0)
			{
				LogHelper.LogError("VarStore is NULL at GuidePanel.OnShow()");
				DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
				return;
			}
			// Restores the normal mask tint in case the last step was of type 6 or 9.
			mImageHole.color = mColorShow;
			mGuideStepInfo = null;
			mBeGuidePanel = null;
			// Rewinds the store so that reading starts at its first value.
			varStore.Position = 0;
			mGuideStepInfo = varStore.GetObject() as GuidestepInfo;
			if (mGuideStepInfo == null)
			{
				LogHelper.LogError("mGuideStepInfo is NULL at GuidePanel.OnShow()");
				DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
				return;
			}
			if (varStore.GetCount() > 1)
			{
				mBeGuidePanel = varStore.GetObject() as IPanel;
				mHeight = varStore.GetFloat();
				mWidth = varStore.GetFloat();
				mRealHoleVector3 = varStore.GetVector3();
				mTransHoleVector3 = mRealHoleVector3;
				SetOverPos();
				if (mGuideStepInfo.GuideType == 3)
				{
					mHeightStar = varStore.GetFloat();
					mWidthStar = varStore.GetFloat();
					mVectorStar = varStore.GetVector3();
				}
			}

			UpdateUI();
		}

		/// <summary>
		/// Picks the canvas reference resolution, then calls Init. In phone mode
		/// (ForceMainPanelToPhoneMode set or LaunchInfo.bWin false), MainPanel gets 1408x792 on a
		/// screen narrower than 2:1 and 1280x720 on a wider one; for example, 2400x1080 has aspect
		/// 2.22 and gets 1280x720. Otherwise MainPanel gets 1600x900. Every other panel gets
		/// 1280x720.
		/// </summary>
		void UpdateUI()
		{
			if (mGuideStepInfo.PanelName.Equals("MainPanel"))
			{
				var aspect = Screen.width / (float)Screen.height;
				if (API.Setting.ForceMainPanelToPhoneMode || !LaunchInfo.bWin)
				{
					if (aspect < 2.0f)
					{
						mCanvasScaler.referenceResolution = new Vector2(1408, 792);
					}
					else
					{
						mCanvasScaler.referenceResolution = new Vector2(1280, 720);
					}
					mCanvasScaler.ForceScale();
				}
				else
				{
					mCanvasScaler.referenceResolution = new Vector2(1600, 900);
					mCanvasScaler.ForceScale();
				}
			}
			else if (API.Setting.ForceMainPanelToPhoneMode || !LaunchInfo.bWin)
			{
				if (!mCanvasScaler.referenceResolution.Equals(new Vector2(1280, 720)))
				{
					mCanvasScaler.referenceResolution = new Vector2(1280, 720);
					mCanvasScaler.ForceScale();
				}
			}
			else
			{
				if (LaunchInfo.bWin)
				{
					if (!mCanvasScaler.referenceResolution.Equals(new Vector2(1280, 720)))
					{
						mCanvasScaler.referenceResolution = new Vector2(1280, 720);
						mCanvasScaler.ForceScale();
					}
				}
			}
			// Overrides the choice above so the hole and the pointer use the same scale as the
			// active guided panel's own canvas.
			if (mBeGuidePanel != null && mBeGuidePanel.UIPrefab != null && mBeGuidePanel.UIPrefab.activeSelf)
			{
				CCanvasScaler csca = mBeGuidePanel.GetComponent<CCanvasScaler>();
				if (csca != null)
				{
					mCanvasScaler.referenceResolution = csca.referenceResolution;
					mCanvasScaler.ForceScale();
				}
			}
			Init();
		}

		/// <summary>
		/// A SkipPos of zero leaves the skip area where the prefab placed it.
		/// </summary>
		void SetOverPos()
		{
			if (mRectOver != null)
			{
				if (mGuideStepInfo.SkipPos != Vector2.zero)
				{
					mRectOver.anchoredPosition3D = mGuideStepInfo.SkipPos;
				}
			}
		}

		void SetGuide(VarStore varStore)
		{
			mTransHoleVector3 = GetTranUIPos(mRealHoleVector3);
			Debug.LogError("SetGuide Hole Pos:" + mTransHoleVector3);

			Init();
		}

		Vector2 GetTranUIPos(Vector3 mVecRecordPoint)
		{
			return CoordinateHelp.UIPostionToLocalPointInRectangle(Canvas.transform as RectTransform, Canvas, mVecRecordPoint);
		}

		void Init()
		{
			ShowHole();
			ShowGuideDirection();
		}

		/// <summary>
		/// Types 6 and 9 show the image without the shrink animation, tinted at alpha 0.43138 with
		/// a mask or fully clear without one. A step with no mask waits for a mouse release in
		/// OnUpdate, and a slide step leaves the hole to ShowSlideGuideDirection.
		/// </summary>
		private void ShowHole()
		{
			if (mImageHole != null)
			{
				if (mGuideStepInfo.GuideType == 6 || mGuideStepInfo.GuideType == 9)
				{
					mImageHole.gameObject.SetActive(true);
					mImageHole.color = mGuideStepInfo.Mask
						? new Color(1,1,1,0.43138f)
						: new Color(1,1,1,0);
					CanClick();
					return;
				}

				mImageHole.gameObject.SetActive(mGuideStepInfo.Mask);
			}
            if (!mGuideStepInfo.Mask)
            {
				API.UpdateFrame.Add(this, OnUpdate);
				CanClick();
				return;
            }

            if (mGuideStepInfo.GuideType == 3)
            {
				CanClick();
				return;
            }
			mfHoldHeight = Civilization.Launch.Utils.Resolution.height;
			mfHoleWidth = Civilization.Launch.Utils.Resolution.width;

			// The hole closes in five equal steps along the longer screen side. For example, a
			// 1280-wide landscape screen and a 200-wide target give (1280 - 200) / 5 = 216 per
			// tick.
			float distanceValue = 0;
			if (mfHoleWidth > mfHoldHeight)
			{
				distanceValue = (mfHoleWidth - mWidth) / 5.0f;
			}
			else
			{
				distanceValue = (mfHoldHeight - mHeight) / 5.0f;
			}

			var var = VarStore.CreateVarStore();
			var.AddFloat(distanceValue);
			// Stops any running animation so the hole restarts from full size and only one timer
			// runs under this key.
			if (Helper.Timer.IsHaveTimer(mstrHoleAnimKey))
			{
				Helper.Timer.DestroyTimer(mstrHoleAnimKey);
			}
			Helper.Timer.CreateRepeatTimer(mstrHoleAnimKey, 0.01f, OnRepeatTimerEvent, var);
		}

		/// <summary>
		/// Registered only for steps without a mask: the first left-button release anywhere removes
		/// the step and asks the guide service to run the next one.
		/// </summary>
		void OnUpdate(BubbleEventBase bEvent)
		{
			if (Listening())
			{
				API.UpdateFrame.Remove(this);
				RemoveGuide(mGuideStepInfo);
				if (API.DataService.StateRunning<GuideDataService>())
				{
					API.DataService.Get<GuideDataService>().PerformGuide();
				}
			}
		}

		/// <summary>
		/// True only in the frame in which the left mouse button is released.
		/// </summary>
		public bool Listening()
		{
			if (Input.GetMouseButtonUp(0))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// On each tick, about every 0.01 s, subtracts the step stored by ShowHole from both sides
		/// of the hole and clamps at the target size. With a 1280x720 screen, a 200x80 target and a
		/// step of 216, the height reaches 80 on the third tick and the width reaches 200 on the
		/// fifth; clicks then return and the timer stops. A target height of zero or less draws a
		/// circle sized by width only, and a null store or image stops the timer at once.
		/// </summary>
		private void OnRepeatTimerEvent(VarStore varStore)
		{
			if (varStore == null || mImageHole == null)
			{
				Helper.Timer.DestroyTimer(mstrHoleAnimKey);
				CanClick();
				return;
			}

			float tempValue = varStore.GetFloat(0);
			mfHoleWidth -= tempValue;

			if (mfHoleWidth < mWidth)
			{
				mfHoleWidth = mWidth;
			}

			if (mHeight > 0)
			{
				mfHoldHeight -= tempValue;

				if (mfHoldHeight <= mHeight)
				{
					mfHoldHeight = mHeight;
				}

				if (mfHoleWidth <= mWidth && mfHoldHeight <= mHeight)
				{
					CanClick();
					Helper.Timer.DestroyTimer(mstrHoleAnimKey);
					mfHoleWidth = mWidth;
					mfHoldHeight = mHeight;
				}

				SetHole(true, mTransHoleVector3, false, mfHoleWidth, mfHoldHeight);
			}
			else
			{
				if (mfHoleWidth <= mWidth)
				{
					CanClick();
					Helper.Timer.DestroyTimer(mstrHoleAnimKey);
					mfHoleWidth = mWidth;
				}
				SetHole(true, mTransHoleVector3, true, mfHoleWidth, 0.1f);
			}
		}

		/// <summary>
		/// A hidden hole is drawn as a zero-size circle at the origin; a shown hole is a circle of
		/// size fWidth or a rect of fWidth by fHeight.
		/// </summary>
		private void SetHole(bool show , Vector2 point = default(Vector2), bool isCircle = true, float fWidth = 0.1f, float fHeight = 0.1f)
		{
			if (mImageHole == null)
			{
				return;
			}

			if (show)
			{
				if (isCircle)
				{
					mImageHole.SetHole(point, fWidth);
				}
				else
				{
					mImageHole.SetHoleRect(point, fWidth, fHeight);
				}
			}
			else
			{
				mImageHole.SetHole(Vector2.zero, 0);
			}
		}

		/// <summary>
		/// Types 6 and 9 get no pointer, and type 3 gets the slide instead. GuideDirection 1, 2, 3
		/// or 4 picks the LeftTop, LeftBottom, RightBottom or RightTop template.
		/// </summary>
		private void ShowGuideDirection()
		{
			if (mGuideStepInfo.GuideType == 6 || mGuideStepInfo.GuideType == 9)
			{
				return;
			}

			if (mGuideStepInfo.GuideType == 3)
			{
				ShowSlideGuideDirection();
				return;
			}

			GameObject obj = null;
			switch (mGuideStepInfo.GuideDirection)
			{
				case 2:
					obj = Object.Instantiate(mObjLeftBottom);
					break;
				case 1:
					obj = Object.Instantiate(mObjLeftTop);
					break;
				case 3:
					obj = Object.Instantiate(mObjRightBottom);
					break;
				case 4:
					obj = Object.Instantiate(mObjRightTop);
					break;
			}

			// A new clone is placed under the parent node at the target position; if the step
			// already has a clone, that clone is moved and its text refreshed instead.
			if (obj != null && !mDicGuide.ContainsKey(mGuideStepInfo))
			{
				mDicGuide.Add(mGuideStepInfo, obj);
				obj.transform.SetParent(mTranParent);
				obj.transform.localScale = Vector3.one;
				obj.SetActive(true);
				RectTransform rectTran = obj.GetComponent<RectTransform>();
				rectTran.anchoredPosition3D = mTransHoleVector3;
				RectTransform rectDianji = API.UITools.GetChild<RectTransform>("Dianji", obj);
				if (rectDianji != null)
				{
					rectDianji.sizeDelta = new Vector2(mWidth, mHeight);
				}

				CText text = API.UITools.GetChild<CText>("content", obj);
				if (text != null)
				{
					text.text = API.Text.GetTaskString(mGuideStepInfo.Desc);
				}
			}
			else
			{
				GameObject tempObj = mDicGuide[mGuideStepInfo];
				if (tempObj != null)
				{
					RectTransform rectTran = tempObj.GetComponent<RectTransform>();
					rectTran.anchoredPosition3D = mTransHoleVector3;

					RectTransform rectDianji = API.UITools.GetChild<RectTransform>("Dianji", tempObj);
					if (rectDianji != null)
					{
						rectDianji.sizeDelta = new Vector2(mWidth, mHeight);
					}

					CText text = API.UITools.GetChild<CText>("content", tempObj);
					if (text != null)
					{
						text.text = API.Text.GetTaskString(mGuideStepInfo.Desc);
					}
				}
			}
		}

		/// <summary>
		/// Cuts two rect holes, one for the start rect and one for the target rect, and loops the
		/// slide sprite from start to target.
		/// </summary>
		private void ShowSlideGuideDirection()
		{
			mTranEnd.anchoredPosition3D = mTransHoleVector3;
			mTranEnd.sizeDelta = new Vector2(mWidth, mHeight);
			mTranStar.anchoredPosition3D = mVectorStar;
			mTranStar.sizeDelta = new Vector2(mWidthStar, mHeightStar);
			mImageHole.SetHoleRect(mTransHoleVector3, mWidth, mHeight, mVectorStar, mWidthStar, mHeightStar);
			mTweenPos.from = mVectorStar;
			mTweenPos.to = mTransHoleVector3;
			mTweenPos.style = UITweener.Style.Loop;
			mTweenPos.PlayForward();
			mTweenPos.transform.parent.gameObject.SetActive(true);

			if (Helper.Timer.IsHaveTimer(mstrGuideSlideKey))
			{
				Helper.Timer.DestroyTimer(mstrGuideSlideKey);
			}
		}

		/// <summary>
		/// Undoes a step: clears both holes, destroys its pointer clone, tells a running guide
		/// service to drop its handler, and hides the slide for a slide step. A null step does
		/// nothing.
		/// </summary>
		public void RemoveGuide(GuidestepInfo info)
		{
			if (info == null)
			{
				return;
			}

			if (mImageHole != null)
			{
				mImageHole.SetHoleRect(Vector2.zero, 0, 0, Vector2.zero, 0, 0);
			}

			if (mDicGuide != null && mDicGuide.ContainsKey(info))
			{
				GameObject obj = mDicGuide[info];
				mDicGuide.Remove(info);
				Helper.Asset.Destroy(obj);
			}

			if (API.DataService.StateRunning<GuideDataService>())
			{
				API.DataService.Get<GuideDataService>().RemoveHandler();
			}
			if (info.GuideType == 3)
			{
				if (mTweenPos != null)
				{
					mTweenPos.transform.parent.gameObject.SetActive(false);
				}
			}
		}

		public override void OnHide()
		{
			base.OnHide();
		}

		/// <summary>
		/// Unhooks every button listener added in OnStart before the base teardown.
		/// </summary>
		public override void OnDestroy()
		{
			if (mOverGuideBtn != null)
			{
				mOverGuideBtn.onClick.RemoveListener(OnClickOverGuide);
				mOverGuideBtn = null;
			}

			if (mOverDramBtn != null)
			{
				mOverDramBtn.onClick.RemoveListener(OnClickOverDrama);
				mOverDramBtn = null;
			}

			if (mBtnCloseOver != null)
			{
				mBtnCloseOver.onClick.RemoveListener(OnClickHideOver);
				mBtnCloseOver = null;
			}

			if (mBtnCloseOverObj != null)
			{
				mBtnCloseOverObj.onClick.RemoveListener(OnClickHideOver);
				mBtnCloseOverObj = null;
			}

			if (mBtnSureOver != null)
			{
				mBtnSureOver.onClick.RemoveListener(OnClickOver);
				mBtnSureOver = null;
			}
			base.OnDestroy();
		}
	}
}

/*
 * Shows one card slot (a hero, item, soldier-upgrade or skill card) and opens a detail panel when
 * it is clicked. Init must run first: it finds the child widgets, adds a CanvasGroup and hides the
 * slot at alpha 0. The SetData overloads and SetSkillData then fill in the slot. The General
 * overload queues its texture loads in a static queue shared by every HeroItem, and one shared
 * repeat timer runs one queued load per tick. When the last pending load finishes, a per-instance
 * timer fades the slot in and the caller's load callback fires once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Core.Var;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Tools;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;
using System.Collections.Generic;
using System;

namespace Civilization.GameLogic.UI
{
	public class HeroItem : MonoBehaviour
	{
		// 计时器用到的key
		private readonly string strTimeKeyListRecruitKey = "strHeroItemRecruitKey_";
		/// <summary>
		/// Sprite for a plain star; SetHereStar uses RedStar instead for slots below the stage
		/// level.
		/// </summary>
		private string NormalStar = "UI_CardInfo_FullStar";
		private string RedStar = "UI_CardInfo_UpgradeStar";
		/// <summary>
		/// Per-instance fade-in timer key, built in SetData(General) from the GameObject instance
		/// ID.
		/// </summary>
		private string mTweenAlphaTimer = string.Empty;
		/// <summary>
		/// Texture name for the placeholder shown when the card is not owned or has no display
		/// data.
		/// </summary>
		private const string UnLockName = "unlock";
		public General mGeneral { get; set; }
		private Button mButton;
		private CRawImage mRawIconImage;
		private CRawImage mRawFullImage;
		private CPhotoImage mFullPhotoImg;
		private GameObject NameBg;
		private CText mName;
		private CText mSuitName;
		private CText mLvl;
		private GameObject mLvBGObj;
		private CImage mSodierType;
		private GridLayoutGroup mLayout;
		private CImage mStar;
		/// <summary>
		/// Read from the game config in Init, falling back to 0 when parsing fails.
		/// </summary>
		private int nWearyValue = 0;
		private CText mTextAmount;
		private CText mTextState;
		private CImage mBGPercent;
		private CText mTextPercent;
		private CText mTextTime;
		private CText mObjIndexTxt;
		private string strTimeKeyListRecruit;
		private GameObject mEffectFour;
		private GameObject mEffectFive;
		private GameObject mEffectSix;
		private GameObject mGrayGo;
		private GameObject mHeroGo;
		private CanvasGroup mCanvasGroup;
		private Action OnClickCallBack;
		/// <summary>
		/// Shared counter for queue keys; it is zero-padded to five digits so that sorted key order
		/// follows the order loads were queued.
		/// </summary>
		private static int LoadIndex = 0;
		/// <summary>
		/// Caller's callback for SetData(General); FinishLoadedHandler calls it once and then
		/// clears it.
		/// </summary>
		private Action<bool, VarStore> mOnLoadedCallBack;
		/// <summary>
		/// Maps each texture name this item is waiting for to its key in the shared load queue;
		/// ClearLoadQueue uses the keys to cancel loads, FinishLoadedHandler removes entries by
		/// name as loads complete.
		/// </summary>
		private Dictionary<string, string> mLoadImageList;

		/// <summary>
		/// Pending texture loads from all HeroItem instances, keyed by "index_kind+instanceID";
		/// TTTT runs them one at a time in key order.
		/// </summary>
		private static SortedDictionary<string, Action> _loadQueue;
		private static SortedDictionary<string, Action> ins_loadQueue
		{
			get
			{
				if (_loadQueue == null)
				{
					_loadQueue = new SortedDictionary<string, Action>();
				}

				return _loadQueue;
			}
		}
		#region 初始化
		/// <summary>
		/// Sets up the slot; call it once before any SetData. callBack replaces the default click
		/// action, which opens a detail panel.
		/// </summary>
		public void Init(Action callBack = null)
		{

			mCanvasGroup = this.gameObject.GetComponent<CanvasGroup>();
			if (mCanvasGroup == null)
			{
				mCanvasGroup = this.gameObject.AddComponent<CanvasGroup>();
			}
			if (mCanvasGroup != null)
			{
				// Starts fully transparent so no stale content shows before SetData or the
				// fade-in.
				mCanvasGroup.alpha = 0;
			}
			if (callBack == null)
			{
				OnClickCallBack = OnShowPropDetail;
			}
			else
			{
				OnClickCallBack = callBack;
			}

			mButton = GetComponent<Button>();
			mHeroGo = API.UITools.GetChild("Hero", this.gameObject);
			mTextAmount = API.UITools.GetChild<CText>("Hero/Component/Amount", this.gameObject);
			mRawIconImage = API.UITools.GetChild<CRawImage>("state/Item", this.gameObject);
			mObjIndexTxt = API.UITools.GetChild<CText>("Hero/Component/ObjIndex", this.gameObject);
			mRawFullImage = API.UITools.GetChild<CRawImage>("Hero/Component/MaskItem/ItemPic", this.gameObject);
			mFullPhotoImg = API.UITools.GetChild<CPhotoImage>("Hero/Component/Mask/Icon", this.gameObject);
			NameBg = API.UITools.GetChild("Hero/Component/nameBg", this.gameObject);
			mName = API.UITools.GetChild<CText>("Hero/Component/nameBg/name", this.gameObject);
			mSuitName = API.UITools.GetChild<CText>("Hero/Component/suitNameBg/name", this.gameObject);
			mLvl = API.UITools.GetChild<CText>("Hero/Component/lvl", this.gameObject);
			mLvBGObj = API.UITools.GetChild("Hero/Component/LvBg", this.gameObject);
			mSodierType = API.UITools.GetChild<CImage>("Hero/Component/sodiertype", this.gameObject);
			mLayout = API.UITools.GetChild<GridLayoutGroup>("Hero/Component/stars", this.gameObject);
			mStar = API.UITools.GetChild<CImage>("Hero/Component/stars/Image", this.gameObject);
			nWearyValue = API.StringHelper.IntParse(API.Text.GetGameConfigString("WearyValue"), 0);
			mTextPercent = API.UITools.GetChild<CText>("PercentBG/Percent", this.gameObject);
			mBGPercent = API.UITools.GetChild<CImage>("PercentBG", this.gameObject);
			mTextState = API.UITools.GetChild<CText>("state/Text", this.gameObject);
			mTextTime = API.UITools.GetChild<CText>("state/Time/TextTime", this.gameObject);
			mEffectFour = API.UITools.GetChild("Hero/Component/Effect/4", this.gameObject);
			mEffectFive = API.UITools.GetChild("Hero/Component/Effect/5", this.gameObject);
			mEffectSix = API.UITools.GetChild("Hero/Component/Effect/6", this.gameObject);
			mGrayGo = API.UITools.GetChild("Hero/Component/Gray", this.gameObject);
			if (mButton != null)
			{
				mButton.onClick.AddListener(OnClick);
			}
			// Clears any countdown and queued loads, so a reused slot starts empty.
			ClearData();
		}
		/// <summary>
		/// Picks the panel by card data: hero cards open the card info panel, with mode 0 when the
		/// hero is in the player's general data and 3 otherwise. Ids starting with "SoldierUpgrade"
		/// that resolve to a HeroInfo open the soldier panel with that soldier level type.
		/// Everything else opens the item detail panel with the amount.
		/// </summary>
		public void OnShowPropDetail()
		{
			if (mGeneral == null)
			{ return; }

			if (mGeneral != null)
			{
				switch (mGeneral.nCardType)
				{
					case HeroManager.Card_Type.HeroCard:
						VarStore var = VarStore.CreateVarStore();
						var.AddObject(mGeneral);
						if (mGeneral.InGeneralData == true)
						{
							var.AddInt(0);
						}
						else
						{
							var.AddInt(3);
						}
						API.UIService.Open<NewHeroCardInfoPanelSvr>(var);
						return;


					default:
						break;
				}
				// 士兵升级卡牌展示相对位置
				HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
				if (mGeneral.strID.StartsWith("SoldierUpgrade") && heroSer != null)
				{

					VarStore varSoldierUpStore = VarStore.CreateVarStore();

					HeroInfo heroData = heroSer.GetHeroInfoByHeroId(mGeneral.strID);
					if (heroData != null)
					{
						varSoldierUpStore.AddInt(heroData.SoldierLvType);
						API.UIService.Open<HeroSoldierInfoPanelService>(varSoldierUpStore);

						return;
					}
				}
			}
			VarStore detailVar = VarStore.CreateVarStore();
			detailVar.AddObject(mGeneral);
			detailVar.AddInt(mGeneral.nAmount);
			API.UIService.Open<ItemDetailPanelService>(detailVar);
		}
		private void OnClick()
		{
			if (OnClickCallBack != null)
			{
				OnClickCallBack();
			}
		}

		/// <summary>
		/// Removes this item's pending entries from the shared queue, so a load queued for old data
		/// cannot land on a recycled slot. It then drops the name map; SetData recreates it.
		/// </summary>
		private void ClearLoadQueue()
		{
			if (ins_loadQueue != null
				&& mLoadImageList != null)
			{
				foreach (var item in mLoadImageList)
				{
					if (ins_loadQueue.ContainsKey(item.Value))
					{
						ins_loadQueue.Remove(item.Value);
					}
				}

				if (mLoadImageList != null)
				{
					mLoadImageList.Clear();
					mLoadImageList = null;
				}
			}
		}

		/// <summary>
		/// Runs at the start of each SetData overload and of SetSkillData, so one item never keeps
		/// the previous card's countdown or loads.
		/// </summary>
		public void ClearData()
		{
			if (Helper.Timer.IsHaveTimer(strTimeKeyListRecruit))
			{
				Helper.Timer.DestroyTimer(strTimeKeyListRecruit);
			}
			strTimeKeyListRecruit = string.Empty;
			ClearLoadQueue();

		}
		/// <summary>
		/// 销毁
		/// </summary>
		public void Destroy()
		{
			ClearLoadQueue();
			if (mButton != null)
			{
				mButton.onClick.RemoveListener(OnClick);
			}

			mOnLoadedCallBack = null;

			if (mFullPhotoImg != null)
			{
				mFullPhotoImg.Discrete();
				mFullPhotoImg = null;
			}

			if (mRawIconImage != null)
			{
				mRawIconImage.Discrete();
				mRawIconImage = null;
			}

			if (mRawFullImage != null)
			{
				mRawFullImage.Discrete();
				mRawFullImage = null;
			}

			if (mSodierType != null)
			{
				mSodierType.Discrete();
				mSodierType = null;
			}

			mName = null;
			mLvl = null;
			mLayout = null;
			mStar = null;

			if (Helper.Timer.IsHaveTimer(strTimeKeyListRecruit))
			{
				Helper.Timer.DestroyTimer(strTimeKeyListRecruit);
			}

			if (Helper.Timer.IsHaveTimer(mTweenAlphaTimer))
			{
				Helper.Timer.DestroyTimer(mTweenAlphaTimer);
			}
		}

		/// <summary>
		/// Shared timer tick, about every 0.015 s: it runs and removes only the first non-null
		/// queued action in key order. The break is required because the dictionary cannot be
		/// changed while it is being enumerated.
		/// </summary>
		private void TTTT(VarStore var)
		{
			if (ins_loadQueue != null
								&& ins_loadQueue.Count > 0)
			{
				emptyTTTTCount = 0;
				foreach (KeyValuePair<string, Action> item in ins_loadQueue)
				{
					if (item.Value != null)
					{
						item.Value();
						ins_loadQueue.Remove(item.Key);
						break;
					}
				}
			}
			else
			{
				// After more than 50 ticks in a row with an empty queue (about 0.75 s), the shared
				// timer stops itself; the next SetData(General) recreates it.
				emptyTTTTCount++;
				if (emptyTTTTCount > 50)
				{
					Helper.Timer.DestroyTimer("TTTTTTTTTTTTT");
				}
			}
		}
		/// <summary>
		/// Idle-tick count for the shared timer. It is reset whenever a load runs and in
		/// SetData(General).
		/// </summary>
		int emptyTTTTCount;
		/// <summary>
		/// 设置数据
		/// </summary>
		/// <param name="gen"></param>
		public void SetData(General gen, bool showPhotoByGained = true, Action<bool, VarStore> CallBack = null)
		{
			ClearData();

			mGeneral = gen;
			// With no General the slot is made visible as it is and nothing else is set.
			if (mGeneral == null)
			{
				if (mCanvasGroup != null)
				{
					mCanvasGroup.alpha = 1;
				}
				LogHelper.LogError("General is NULL! when HeroItem.SetData");
				return;
			}

			if (mLoadImageList != null)
			{
				mLoadImageList.Clear();
			}
			else
			{
				mLoadImageList = new Dictionary<string, string>();
			}

			mTweenAlphaTimer = API.StringHelper.StringBuilder("HeroItemTweenAlpha", this.gameObject.GetInstanceID());

			emptyTTTTCount = 0;
			// Only one shared queue timer exists at a time; any SetData(General) restarts it after
			// it has stopped from idling.
			if (!Helper.Timer.IsHaveTimer("TTTTTTTTTTTTT"))
			{
				Helper.Timer.CreateRepeatTimer("TTTTTTTTTTTTT", 0.015f, TTTT);
			}

			mOnLoadedCallBack = CallBack;

			strTimeKeyListRecruit = API.StringHelper.StringBuilder(strTimeKeyListRecruitKey, gen.strUID);
			// 是否拥有这张卡牌
			bool isHad = true;
			// 如果是图鉴里的那么就从图鉴库获取已有列表
			if (gen.InHandBook && API.DataService.StateRunning<GeneralInfoService>())
			{
				isHad = API.DataService.Get<GeneralInfoService>().IsHadByID(mGeneral.strID);
			}
			if (mName != null && NameBg != null)
			{
				string nameStr = API.Text.GetNameString(mGeneral.strID);
				// A name lookup that comes back empty or equal to the id means there is no display
				// name, so the name background is hidden.
				if (!string.IsNullOrEmpty(nameStr) && nameStr != mGeneral.strID)
				{
					NameBg.SetActive(true);
					mName.text = nameStr;
				}
				else
				{
					NameBg.SetActive(false);
				}
			}
			if (mSuitName != null)
			{
				// 如果是武将进化卡，获得套装名字
				string strCardName = string.Empty;
				string suitName = HeroManager.Instance.GetEvoCardName(mGeneral.strID, ref strCardName);
				mSuitName.text = suitName;
			}
			// 等级
			if (mGeneral.nLevel != 0 && (mGeneral.nCardType == HeroManager.Card_Type.HeroCard || mGeneral.nCardType == HeroManager.Card_Type.SoldierUp))
			{
				SetLv(API.Text.GetUIString("UI_Level", mGeneral.nLevel.ToString()));
			}
			else
			{
				SetLv(string.Empty);
			}
			// 数量
			if (mGeneral.nAmount > 0)
			{
				SetAmount(mGeneral.nAmount.ToString());
			}
			else
			{
				SetAmount(string.Empty);
			}
			if (mObjIndexTxt != null && API.Setting.ShowObjIndex)
			{
				mObjIndexTxt.text = mGeneral.objIndex.ToString();
			}

			// All three image widgets are hidden first; each is shown again only when it is given
			// a texture below.
			if (mRawFullImage != null)
			{
				mRawFullImage.gameObject.SetActive(false);
			}

			if (mRawIconImage != null)
			{
				mRawIconImage.gameObject.SetActive(false);
			}

			if (mFullPhotoImg != null)
			{
				mFullPhotoImg.gameObject.SetActive(false);
			}

			bool needRefreshUnlockIcon = false;

			// Real images need display data; otherwise needRefreshUnlockIcon selects the unlock
			// placeholder.
			if (isHad || !showPhotoByGained)
			{
				DSuperItemInfo heroData = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(gen.strID);
				if (heroData != null)
				{
					// A background image goes to the photo widget when a card sprite is also
					// defined, otherwise to the raw full image. The load is skipped when the
					// current texture's name already equals ImgBg.
					if (!string.IsNullOrEmpty(heroData.ImgBg))
					{
						if (!string.IsNullOrEmpty(heroData.ImgCardSprite) && mFullPhotoImg != null)
						{
							mFullPhotoImg.gameObject.SetActive(true);

							if (mFullPhotoImg.mainTexture == null || mFullPhotoImg.mainTexture.name != heroData.ImgBg)
							{
								// Key example: LoadIndex 7 on instance 1234 gives "00007_1"
								// followed by the instance ID.
								string keyStr = API.StringHelper.StringBuilder(LoadIndex++.ToString("D5"), "_1", this.gameObject.GetInstanceID());
								var textureName = API.UITools.ConvertSoldierImgName(heroData.Color, heroData.ImgBg);
								if (mLoadImageList != null && !mLoadImageList.ContainsKey(textureName))
								{
									mLoadImageList.Add(textureName, keyStr);
								}

								// Only queued here; TTTT later runs the lambda, which checks the
								// widget still exists because Destroy may have cleared it.
								ins_loadQueue.Add(keyStr, () =>
								{
									if (mFullPhotoImg != null)
									{
										mFullPhotoImg.SetTexture(textureName, heroData.ImgCardSprite, OnLoadedPhotoImageCallBack);
									}
								});
							}
						}
						else if (mRawFullImage != null)
						{
							mRawFullImage.gameObject.SetActive(true);
							if (mRawFullImage.texture == null || mRawFullImage.texture.name != heroData.ImgBg)
							{
								string keyStr = API.StringHelper.StringBuilder(LoadIndex++.ToString("D5"), "_2", this.gameObject.GetInstanceID());
								if (mLoadImageList != null && !mLoadImageList.ContainsKey(heroData.ImgBg))
								{
									mLoadImageList.Add(heroData.ImgBg, keyStr);
								}
								ins_loadQueue.Add(keyStr, () =>
								{
									if (mRawFullImage != null)
									{
										API.UITools.SetRawImage(mRawFullImage, ResourceDefine.ItemIcon, heroData.ImgBg,
										 "default", false, OnLoadedRawImageCallBack);
									}

								});
							}
						}
					}
					if (!string.IsNullOrEmpty(heroData.Icon) && mRawIconImage != null)
					{
						mRawIconImage.gameObject.SetActive(true);

						// An icon value containing "/" is loaded at once as an atlas, and its
						// texture is used without going through the queue or the name map.
						if (heroData.Icon.Contains("/"))
						{
							string sir_path = heroData.Icon;
							var atlas = Helper.Asset.LoadAsset<UIAtlas>(sir_path);
							if (atlas != null)
							{
								mRawIconImage.texture = atlas.texture;
							}
						}
						else if (mRawIconImage.texture == null || mRawIconImage.texture.name != heroData.Icon)
						{
							string keyStr = API.StringHelper.StringBuilder(LoadIndex++.ToString("D5"), "_3", this.gameObject.GetInstanceID());
							if (mLoadImageList != null && !mLoadImageList.ContainsKey(heroData.Icon))
							{
								mLoadImageList.Add(heroData.Icon, keyStr);
							}

							ins_loadQueue.Add(keyStr, () =>
							{
								if (mRawIconImage != null)
								{
									API.UITools.SetRawImage(mRawIconImage, ResourceDefine.ItemIcon, heroData.Icon, "default", false, OnLoadedRawImageCallBack);
								}
							});
						}
					}
				}
				else
				{
					needRefreshUnlockIcon = true;
				}
			}
			else
			{
				needRefreshUnlockIcon = true;
			}

			if (needRefreshUnlockIcon && mFullPhotoImg != null)
			{
				// Loads right away, not through the queue.
				mFullPhotoImg.SetTexture(UnLockName, "Default", OnLoadedPhotoImageCallBack);
			}

			if (mSodierType != null)
			{
				// With no soldier level type on the General, the icon comes from data: super item
				// data for hero-upgrade cards, hero data for soldier-upgrade cards, and the
				// generic "Item" sprite for any other type except hero cards.
				if (mGeneral.nSoldierLvType == 0)
				{
					if (mGeneral.nCardType == HeroManager.Card_Type.HeroUp)
					{
						SoldierSubTypeLvSerializer soldierSubTypeSer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
						if (DSerMgr.Ins.SuperItemSer != null && soldierSubTypeSer != null)
						{
							DSuperItemInfo data = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(mGeneral.strID);
							if (data != null)
							{
								mSodierType.ChangeSprite(soldierSubTypeSer.GetSoldierIcon(data.SoldierLvType));
								mSodierType.SetNativeSize();
							}
						}
					}
					else if (mGeneral.nCardType == HeroManager.Card_Type.SoldierUp)
					{
						SoldierSubTypeLvSerializer soldierSubTypeSer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
						HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
						if (heroSer != null && soldierSubTypeSer != null)
						{
							HeroInfo heroData = heroSer.GetHeroInfoByHeroId(mGeneral.strID);
							if (heroData != null)
							{
								mSodierType.ChangeSprite(soldierSubTypeSer.GetSoldierIcon(heroData.SoldierLvType));
								mSodierType.SetNativeSize();
							}
						}
					}
					else if (mGeneral.nCardType != HeroManager.Card_Type.HeroCard && mGeneral.nCardType != HeroManager.Card_Type.HeroUp && mGeneral.nCardType != HeroManager.Card_Type.SoldierUp)
					{
						mSodierType.ChangeSprite("Item");
						mSodierType.SetNativeSize();
					}
				}
				else
				{
					// 士兵类型
					SoldierSubTypeLvSerializer soldierSubTypeSer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
					if (soldierSubTypeSer != null)
					{
						mSodierType.ChangeSprite(soldierSubTypeSer.GetSoldierIcon(mGeneral.nSoldierLvType));
						mSodierType.SetNativeSize();
					}
				}
				// Visibility depends only on card type, whatever sprite was set above.
				mSodierType.gameObject.SetActive(ShowSoldierTypeIcon(mGeneral.nCardType));
			}

			if (mLayout != null)
			{
				// 星级
				HeroManager.Instance.SetHereStar(mLayout, mGeneral.nColor, mGeneral.nStage, mGeneral.nCardType);
			}

			if (mEffectFour != null && mEffectFive != null && mEffectSix != null)
			{
				// 特效
				if (mGeneral.nCardType == HeroManager.Card_Type.HeroCard || mGeneral.nCardType == HeroManager.Card_Type.HeroUp || mGeneral.nCardType == HeroManager.Card_Type.EvolveCard)
				{
					ShowHeroEffect(mGeneral.nColor);
				}
				else
				{
					ShowHeroEffect(0);
				}
			}

			// 进度
			SetPercent(mGeneral.pubPercent, mGeneral.nAmount);

			// While loads are pending the slot stays transparent until FinishLoadedHandler fades
			// it in; with nothing queued it is shown at once.
			if (mLoadImageList != null && mLoadImageList.Count > 0)
			{
				if (mCanvasGroup != null)
				{
					mCanvasGroup.alpha = 0;
				}
			}
			else
			{
				if (mCanvasGroup != null)
				{
					mCanvasGroup.alpha = 1;
				}
			}

		}
		private bool ShowSoldierTypeIcon(HeroManager.Card_Type cardType)
		{
			switch (cardType)
			{
				case HeroManager.Card_Type.HeroCard:
				case HeroManager.Card_Type.SoldierUp:
					return true;
			}

			return false;
		}
		/// <summary>
		/// Reads the load result: string 0 is a directory, string 1 the texture name, entry 2 is
		/// skipped and entry 3 is the image. It reports the name to FinishLoadedHandler.
		/// </summary>
		private void OnLoadedPhotoImageCallBack(bool isLoad, VarStore varStore)
		{
			var indexOut = 0;
			string strDir = varStore.GetString(indexOut++);
			string strName = varStore.GetString(indexOut++);
			indexOut++;
			CPhotoImage cPhotoImage = varStore.GetObject(indexOut++) as CPhotoImage;

			if (cPhotoImage != null && isLoad == true)
			{
				cPhotoImage.gameObject.SetActive(true);
			}

			FinishLoadedHandler(strName);
		}

		/// <summary>
		/// Here the image is entry 2, entry 3 is skipped, and the string at entry 4 is reported to
		/// FinishLoadedHandler. It must match the name the load was registered under for the
		/// fade-in to start.
		/// </summary>
		private void OnLoadedRawImageCallBack(bool isLoad, VarStore varStore)
		{
			var indexOut = 0;
			string strDir = varStore.GetString(indexOut++);
			string strName = varStore.GetString(indexOut++);
			RawImage cRawImage = varStore.GetObject(indexOut++) as RawImage;

			indexOut++;
			string strKeyListPath = varStore.GetString(indexOut++);
			if (cRawImage != null && isLoad == true)
			{
				cRawImage.gameObject.SetActive(true);
			}

			FinishLoadedHandler(strKeyListPath);

		}
		/// <summary>
		/// The fade-in starts when the map is empty or null, even for a name it does not hold, such
		/// as the unlock placeholder's load.
		/// </summary>
		private void FinishLoadedHandler(string textureName)
		{
			if (mLoadImageList != null && mLoadImageList.ContainsKey(textureName))
			{
				mLoadImageList.Remove(textureName);
			}
			if (mLoadImageList == null || mLoadImageList.Count <= 0)
			{
				if (Helper.Timer.IsHaveTimer(mTweenAlphaTimer))
				{
					Helper.Timer.DestroyTimer(mTweenAlphaTimer);
				}
				// Any running fade is restarted, so several completions never leave two fade
				// timers for one item.
				Helper.Timer.CreateRepeatTimer(mTweenAlphaTimer, 0.015f, TweenAlphaHandler);
				if (mOnLoadedCallBack != null)
				{

					mOnLoadedCallBack(true, null);

					mOnLoadedCallBack = null;
				}

			}
		}

		/// <summary>
		/// Adds 0.2 alpha per 0.015 s tick, so a fade from 0 takes about five ticks; the next tick
		/// at or above 1 stops the timer.
		/// </summary>
		private void TweenAlphaHandler(VarStore varStore)
		{
			if (mCanvasGroup != null && mCanvasGroup.alpha < 1.0f)
			{
				mCanvasGroup.alpha += 0.2f;
			}
			else
			{
				Helper.Timer.DestroyTimer(mTweenAlphaTimer);
			}
		}

		#region 士兵升级界面
		/// <summary>
		/// Fills the slot for a soldier-upgrade entry. Everything is set synchronously and the slot
		/// is shown at once, with no load queue or callback.
		/// </summary>
		public void SetData(SoldierLvTypeInfo soldierLvTypeInfo, bool showPhotoByGained = true, bool showLv = false)
		{
			ClearData();
			if (soldierLvTypeInfo == null)
			{
				if (mCanvasGroup != null)
				{
					mCanvasGroup.alpha = 1;
				}

				LogHelper.LogError("General is NULL! when HeroItem.SetData");
				return;
			}

			bool isHad = true;
			if (API.DataService.StateRunning<GeneralInfoService>())
			{
				isHad = API.DataService.Get<GeneralInfoService>().IsHadByID(soldierLvTypeInfo.ConsumeItem);
			}
			if (mName != null)
			{
				string nameStr = API.Text.GetNameString(soldierLvTypeInfo.ConsumeItem);
				if (!string.IsNullOrEmpty(nameStr) && nameStr != soldierLvTypeInfo.ConsumeItem)
				{
					NameBg.SetActive(true);
					mName.text = nameStr;
				}
				else
				{
					NameBg.SetActive(false);
				}
			}
			if (mSuitName != null)
			{
				// 如果是士兵升级卡，获得名字
				mSuitName.text = API.Text.GetNameString(API.StringHelper.StringBuilder("SoldierUpgrade", soldierLvTypeInfo.SubType));
			}
			if (mLvl != null)
			{
				if (showLv)
				{
					if (mLvBGObj != null)
					{
						mLvBGObj.SetActive(true);
					}
					mLvl.gameObject.SetActive(true);
					mLvl.text = soldierLvTypeInfo.Level.ToString();
				}
				else
				{
					if (mLvBGObj != null)
					{
						mLvBGObj.SetActive(false);
					}
					mLvl.gameObject.SetActive(false);
				}
			}
			string photoStr = UnLockName;
			if (!showPhotoByGained || isHad)
			{
				photoStr = API.UITools.ConvertSoldierImgName(soldierLvTypeInfo.Color, API.UITools.GetHeroPath(soldierLvTypeInfo.ConsumeItem));
				// For colour 5 the image comes from the first consume item of the evolution that
				// produces this soldier level type, when one exists.
				if (soldierLvTypeInfo.Color == 5)//龙卡
				{
					DSoldierEvoSer _soldierEvoSer = API.Serial.GetXmlSerializer<DSoldierEvoSer>();
					if (_soldierEvoSer != null)
					{
						DSoldierEvoInfo evo = _soldierEvoSer.GetUpgradeByTargetSoldierLvType(soldierLvTypeInfo.SoldierLvType);
						if (evo != null && evo.ConsumeItem.Count > 0)
						{
							photoStr = API.UITools.ConvertSoldierImgName(soldierLvTypeInfo.Color, API.UITools.GetHeroPath(evo.ConsumeItem[0].ItemName));
						}
					}
				}

			}
			if (mFullPhotoImg != null)
			{
				mFullPhotoImg.SetTexture(photoStr, "Default");
				mFullPhotoImg.gameObject.SetActive(true);
			}

			if (mSodierType != null)
			{
				SoldierSubTypeLvSerializer soldierSubTypeSer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
				if (soldierSubTypeSer != null)
				{
					mSodierType.ChangeSprite(soldierSubTypeSer.GetSoldierIcon(soldierLvTypeInfo.SoldierLvType));
					mSodierType.SetNativeSize();
				}
				mSodierType.gameObject.SetActive(true);
			}
			// 星级
			if (mLayout != null)
			{
				// Stars equal the colour; stage 0 means no red stars.
				SetHereStar(soldierLvTypeInfo.Color, HeroManager.Card_Type.HeroCard);
			}
			// 特效
			ShowHeroEffect(0);

			if (mCanvasGroup != null)
			{
				mCanvasGroup.alpha = 1;
			}
		}
		#endregion
		#region 武将列表进度
		/// <summary>
		/// Shows the progress badge only for percent &gt; 0, formatted with three decimals as a
		/// percentage; for example 0.12345 gives about "12.345%", depending on culture.
		/// </summary>
		private void SetPercent(float percent, int amount)
		{
			if (mTextPercent != null)
			{
				if (percent > 0)
				{
					mBGPercent.gameObject.SetActive(true);
					mTextPercent.text = API.Text.GetUIString("UI_Percent", string.Format("{0:P3}", percent));

				}
				else
				{
					mBGPercent.gameObject.SetActive(false);
				}
			}
		}
		#endregion
		/// <summary>
		/// 武将技能
		/// </summary>
		/// <param name="heroInfo"></param>
		public void SetSkillData(HeroInfo heroInfo)
		{
			ClearData();
			if (mName != null)
			{
				string nameStr = API.Text.GetNameString(heroInfo.ID);
				if (!string.IsNullOrEmpty(nameStr) && nameStr != heroInfo.ID)
				{
					NameBg.SetActive(true);
					mName.text = nameStr;
				}
				else
				{
					NameBg.SetActive(false);
				}
			}
			if (mSuitName != null)
			{
				// The suit label comes from the hero's CharacterSuitID with a "HeroSuit_" prefix.
				mSuitName.text = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_", heroInfo.CharacterSuitID));
			}
			if (mSodierType != null)
			{
				mSodierType.gameObject.SetActive(false);
			}
			if (mLvl != null)
			{
				mLvl.gameObject.SetActive(false);
			}
			if(mLvBGObj!=null)
			{
				mLvBGObj.SetActive(false);
			}

			if (mFullPhotoImg != null)
			{
				switch (heroInfo.Color)
				{
					case 3:
						mFullPhotoImg.SetTexture(API.UITools.GetHeroPath("Skill1001"), "Avatar");
						break;
					case 4:
						mFullPhotoImg.SetTexture(API.UITools.GetHeroPath("Skill1002"), "Avatar");
						break;
					case 5:
						mFullPhotoImg.SetTexture(API.UITools.GetHeroPath("Skill1003"), "Avatar");
						break;
				}
				mFullPhotoImg.gameObject.SetActive(true);
			}
			// 星级
			if (mLayout != null)
			{
				SetHereStar(heroInfo.Color, HeroManager.Card_Type.HeroCard);
			}
			// 特效
			ShowHeroEffect(0);

			if (mCanvasGroup != null)
			{
				mCanvasGroup.alpha = 1;
			}
		}
		#region 状态文本
		/// <summary>
		/// Returns the state text, or an empty string when the label is missing.
		/// </summary>
		public string GetTextGeneralState()
		{
			if (mTextState != null)
			{
				return mTextState.text;
			}
			return string.Empty;
		}
		public void SetHeroIconColor(Color color)
		{
			if (mFullPhotoImg != null)
			{
				mFullPhotoImg.color = color;
			}
		}
		public void SetTextGeneralState(string strState)
		{
			if (mTextState != null)
			{
				mTextState.text = strState;
			}
		}
		#endregion
		#region 按钮开关
		public void SetButton(bool flag)
		{
			if (mButton != null)
			{
				mButton.enabled = flag;
			}
		}
		#endregion
		#region 是否可用
		public void SetGray(bool flag)
		{
			if (mGrayGo != null)
			{
				mGrayGo.SetActive(flag);
			}
		}

		#endregion
		/// <summary>
		/// 数量
		/// </summary>
		/// <param name="strAmount"></param>
		public void SetAmount(string strAmount)
		{
			if (mTextAmount != null)
			{
				mTextAmount.text = strAmount;
			}
			if (mName != null)
			{
				mName.gameObject.SetActive(string.IsNullOrEmpty(strAmount));
			}
			if (!string.IsNullOrEmpty(strAmount))
			{
				SetLv(string.Empty);
			}
		}
		/// <summary>
		///等级
		/// </summary>
		/// <param name="strLv"></param>
		public void SetLv(string strLv)
		{
			if (mLvl != null)
			{
				mLvl.gameObject.SetActive(!string.IsNullOrEmpty(strLv));
				mLvl.text = strLv;
			}
			if (mLvBGObj != null)
			{
				mLvBGObj.SetActive(!string.IsNullOrEmpty(strLv));
			}
		}
		/// <summary>
		///归队时间
		/// </summary>
		/// <param name="time"></param>
		public void SetTime(long time)
		{

			if (mTextTime != null && time > 0)
			{
				// The long is cast to int for the first display.
				OnRecruitTimer((int)time, null);
				mTextTime.transform.parent.gameObject.SetActive(true);
				if (Helper.Timer.IsHaveTimer(strTimeKeyListRecruit))
				{
					Helper.Timer.UpdateDurationForCount(strTimeKeyListRecruit, time);
				}
				else
				{
					Helper.Timer.CreateCountTimer(strTimeKeyListRecruit, time, OnRecruitTimer);
				}

			}
			else
			{
				if (mTextTime != null)
				{
					mTextTime.transform.parent.gameObject.SetActive(false);
				}
				if (Helper.Timer.IsHaveTimer(strTimeKeyListRecruit))
				{
					Helper.Timer.DestroyTimer(strTimeKeyListRecruit);
				}
			}
		}
		/// <summary>
		/// At zero the countdown and state text are cleared. Otherwise the seconds are shown as
		/// HH:mm:ss of a day, e.g. 3725 gives 01:02:05; only the time of day is used, so 90000
		/// shows 01:00:00.
		/// </summary>
		private void OnRecruitTimer(int iCount, VarStore varStore)
		{
			if (mTextTime != null)
			{
				if (iCount <= 0)
				{
					mTextTime.transform.parent.gameObject.SetActive(false);
					mTextState.text = string.Empty;

				}
				else
				{
					DateTime datetime = new DateTime();
					datetime = datetime.AddSeconds(iCount);
					mTextTime.text = API.StringHelper.StringBuilder(datetime.Hour.ToString("00"), ":", datetime.Minute.ToString("00"), ":", datetime.Second.ToString("00"));
				}

			}
		}
		/// <summary>
		/// 设置星级
		/// </summary>
		/// <param name="baseLv">基本星级</param>
		/// <param name="stageLv">当前进度</param>
		private void SetHereStar(int baseLv, HeroManager.Card_Type cardType, int stageLv = 0)
		{
			if (mLayout == null)
			{ return; }
			for (int i = 0; i < mLayout.transform.childCount; i++)
			{
				Transform cTransform = mLayout.transform.GetChild(i);
				if (cTransform == null)
				{ continue; }
				CImage cImage = cTransform.GetComponent<CImage>();
				if (cImage == null)
				{
					continue;
				}
				cImage.ChangeSprite((i < stageLv) ? RedStar : NormalStar);
				cTransform.gameObject.SetActive((i < baseLv));
				if (cardType == HeroManager.Card_Type.ITEMTYPE_EQUIPMENT)
				{
					if (baseLv - mLayout.transform.childCount > i)
					{
						cImage.color = new Color(239 / 255f, 88 / 255f, 255 / 255f);
					}
					else
					{
						cImage.color = Color.white;
					}
				}
				else
				{
					cImage.color = Color.white;
				}
			}
		}
		/// <summary>
		///特效显示
		/// </summary>
		/// <param name="color"></param>
		private void ShowHeroEffect(int color)
		{
			if (mEffectFour != null && mEffectFive != null && mEffectSix != null)
			{
				switch (color)
				{

					case 3: //蓝色
						mEffectFour.SetActive(false);
						mEffectFive.SetActive(false);
						mEffectSix.SetActive(false);
						break;
					case 4://紫色
						mEffectFive.SetActive(false);
						mEffectFour.SetActive(true);
						mEffectSix.SetActive(false);
						break;
					case 5://橙色
						mEffectFour.SetActive(false);
						HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
						if (heroSer != null)
						{
							// Looks up mGeneral, so the super-card branch assumes a General was
							// set by SetData(General), which is the only caller that passes a
							// non-zero colour.
							HeroInfo heroInfo = heroSer.GetHeroInfoByHeroId(mGeneral.strID);
							if (heroInfo != null)
							{
								mEffectFive.SetActive(heroInfo.SuperCard != 1);
								mEffectSix.SetActive(heroInfo.SuperCard == 1);
							}
							// 找不到就显示kapai1
							else
							{
								mEffectFive.SetActive(true);
								mEffectSix.SetActive(false);
							}
						}
						else
						{
							mEffectFive.SetActive(true);
							mEffectSix.SetActive(false);
						}
						break;
					case 6://仙品
						mEffectFour.SetActive(false);
						mEffectFive.SetActive(false);
						mEffectSix.SetActive(true);
						break;
					default://初始白色
						mEffectFour.SetActive(false);
						mEffectFive.SetActive(false);
						mEffectSix.SetActive(false);
						break;
				}
			}
		}
		#endregion
	}
}

/*
 * Renders one achievement row inside a looping scroll list, along with the award cells nested in
 * it. SetData takes an AchievementItemData and fills the description, the progress slider, three
 * star images, the nested award list and the receive button, all from the achievement's stage,
 * progress and state. Award IDs are expanded through the award config into AwardItemCellData
 * entries. Each entry is shown by an AchievementAwardItemCell that loads its prop item prefab
 * asynchronously. Clicking receive on a finished achievement bubbles CLICK_ACHIEVEMENT with the
 * achievement ID up to the panel, shows the award panel and plays star and fly effects. Init must
 * run before SetData, because SetData reads the child references Init caches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Core.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.SystemText;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.UI
{
	public class AchievementLoopScrollItem : ScrollCellBase
	{
		private CText mTextContext;
		/// <summary>
		/// The three star images in order, indexed by (nStage - 1) % 3.
		/// </summary>
		private List<CImage> mCimageStarList;
		private LoopScrollRect mAwardScrollRect;
		private Button mBtnReceive;
		private Slider mSlider;
		private CText mTextSliderValue;
		private string mStrEffectPath;
		private GameObject mObjEffectPrefab;
		/// <summary>
		/// Label on the receive button; SetButton rewrites it.
		/// </summary>
		private CText text;
		/// <summary>
		/// Used as a temporary while Init collects the stars, then left holding the receive
		/// button's image, which SetButton tints.
		/// </summary>
		private CImage image;
		public AchievementLoopScrollItem() : base()
		{
		}
		public override void Init()
		{
			mTextContext = GetChild<CText>("txtCondition");
			mCimageStarList = new List<CImage>();
			for (int i = 0; i < 3; i++)
			{
				// Children are named Stars/imgStarBg1 to imgStarBg3, so the zero-based index is
				// offset by one.
				image = GetChild<CImage>(API.StringHelper.StringBuilder("Stars/imgStarBg", i + 1));
				mCimageStarList.Add(image);
			}
			mAwardScrollRect = GetChild<LoopScrollRect>("AwardScroll");
			mAwardScrollRect.SetCellClass<AchievementAwardItemCell>();
			// Award cells bubble AchievementAwardItemCellClick events up through this nested
			// scroll rect.
			mAwardScrollRect.AddEventListener(AchievementAwardItemCell.AchievementAwardItemCellClick, OnBubbleEventHandler);
			mAwardScrollRect.SelectedIndex = 0;
			mBtnReceive = GetChild<Button>("btnGetAward");
			mBtnReceive.onClick.AddListener(OnClickReceive);
			mSlider = GetChild<Slider>("Slider");
			mTextSliderValue = GetChild<CText>("Slider/SliderText");
			mStrEffectPath = API.StringHelper.StringBuilder(
				GameLogic.Define.ResourceDefine.EffectsUIPath,
				"Effect_UI_Achievement_1");
			// Loaded once per cell in Init and instantiated again on every receive click that
			// reaches the reward branch.
			mObjEffectPrefab = Helper.Asset.LoadAsset(mStrEffectPath, null) as GameObject;
			text = API.UITools.GetChild<CText>("Text", mBtnReceive.gameObject);
			image = mBtnReceive.GetComponent<CImage>();
		}
		public void OnBubbleEventHandler(BubbleEventBase bEvent)
		{
		}
		private void OnClickReceive()
		{
			AchievementItemData info = GetData() as AchievementItemData;
			if (info == null)
			{
				LogHelper.LogError("AchievementItemData is NULL at AchievementLoopScrollItem.OnClickReceive()");
				return;
			}
			// Any state other than DOING and AWD_RECIEVE falls through to the reward branch; these
			// two only show a message and stop.
			if (info.Data.eState == AchievementState.ACHIEVEMENT_STATE_DOING)
			{
				API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_Achievement_04"), SystemType.Text, false);
				return;
			}
			else if (info.Data.eState == AchievementState.ACHIEVEMENT_STATE_AWD_RECIEVE)
			{
				API.CommonUI.ShowSystemText(API.Text.GetUIString("MailPanel22"), SystemType.Text, false);
				return;
			}
			else 
			{
				// The achievement ID is carried as the first int of the VarStore; AchievementPanel
				// catches this bubble on its scroll rect and forwards the same data as a UIEvent.
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(info.Data.nID);
				BubbleEvent evt = new BubbleEvent(AchievementPanel.CLICK_ACHIEVEMENT, varStore);
				DispatchEvent(evt);
				List<string> strAwardList = new List<string>();
				strAwardList.Add(info.Item.AwardID.ToString());
				API.CommonUI.ShowAwardPanel(strAwardList);
				List<Color> colorList = new List<Color>();
				// AchievementStarColor is a comma-separated list of colours, one per tier, so tier
				// 0 uses the first entry.
				string str = API.Text.GetGameConfigString("AchievementStarColor");
				if (!string.IsNullOrEmpty(str))
				{
					string[] subStrings = API.StringHelper.Split(str, ',', StringSplitOptions.RemoveEmptyEntries);
					if (subStrings != null)
					{
						for (int i = 0; i < subStrings.Length; i++)
						{
							string substr = subStrings[i];
							colorList.Add(API.StringHelper.ColorParse(substr));
						}
					}
				}
				GameObject obj = GameObject.Instantiate(mObjEffectPrefab);
				// Stage is 1-based with three stars per tier: stage 5 gives starIndex 1 and tier
				// 1, so the effect lands on the second star with the second colour.
				int starIndex = (info.Data.nStage - 1) % 3;
				int tier = (info.Data.nStage - 1) / 3; 
				if (obj != null)
				{
					Image[] components = obj.GetComponentsInChildren<Image>();
					if (components != null)
					{
						for (int i = 0; i < components.Length; i++)
						{
							Image component = components[i];
							if (component != null)
							{
								// Tiers beyond the configured colours fall back to white.
								if (colorList.Count > tier)
								{
									component.color = colorList[tier];
								}
								else
								{
									component.color = Color.white;
								}
							}
						}
					}
				}
				// starIndex is negative when nStage is 0 or less, and the effect is then left
				// unparented.
				if (starIndex >= 0 && starIndex < mCimageStarList.Count)
				{
					obj.transform.SetParent(mCimageStarList[starIndex].transform);
				}
				// The local transform is reset after reparenting so the effect sits centred on the
				// star at double size.
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one * 2;
				obj.transform.localRotation = Quaternion.identity;
				FlyEffect();
				API.Sound.PlayUIAudio("UI_Achive_Complete");
			}
		}
		private void FlyEffect()                                                                                             
		{
			// Each award cell clones itself and flies the copy to the configured target for its
			// item type.
			AchievementAwardItemCell[] cells = mAwardScrollRect.GetAllScrollBase<AchievementAwardItemCell>();
			for(int i = 0;i < cells.Length;i++)
			{
				cells[i].FlyEffect();
			}
		}
		/// <summary>
		/// The receive listener is detached before the reference is dropped, so a destroyed cell no
		/// longer reacts to clicks.
		/// </summary>
		public override void Destroy()
		{
			mTextSliderValue = null;
			if (mBtnReceive != null)
			{
				mBtnReceive.onClick.RemoveListener(OnClickReceive);
				mBtnReceive = null;
			}
			mAwardScrollRect = null;
			mObjEffectPrefab = null;
			base.Destroy();
		}
		/// <summary>
		/// Matches by AchievementID rather than by reference, so fresh data for the same
		/// achievement can be pushed into the row showing it; returns false while the cell has no
		/// data.
		/// </summary>
		public bool EqualCell(AchievementItemData data)
		{
			AchievementItemData info = m_data as AchievementItemData;
			if (info == null)
			{
				return false;
			}
			else
			{
				if (data.Item.AchievementID == info.Item.AchievementID)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		public override void SetData(object value)
		{
			// The base stores the value first, so GetData and m_data reflect it even when the cast
			// below fails.
			base.SetData(value);
			AchievementItemData data = value as AchievementItemData;
			if (data == null)
			{
				LogHelper.LogError("AchievementItemData is NULL");
				return;
			}
			if (mTextContext != null)
			{
				mTextContext.text = API.Text.GetUIString(data.Item.Desc);
			}
			if (mTextSliderValue != null)
			{
				mTextSliderValue.text = API.Text.GetUIString("UIFacility3", data.Data.lProgress, data.Item.Progress);
			}
			// Guards against a zero or negative target, which would divide by zero; in that case
			// the slider keeps its previous value.
			if (mSlider != null && data.Item.Progress > 0)
			{
				mSlider.value = (float)data.Data.lProgress / (float)data.Item.Progress;
			}
			List<string> strSpriteList = new List<string>();
			// AchievementStarSprite lists one sprite name per tier, separated by commas.
			string str = API.Text.GetGameConfigString("AchievementStarSprite");
			if (!string.IsNullOrEmpty(str))
			{
				string[] subStrings = API.StringHelper.Split(str, ',', StringSplitOptions.RemoveEmptyEntries);
				if (subStrings != null)
				{
					for (int i = 0; i < subStrings.Length; i++)
					{
						string substr = subStrings[i];
						strSpriteList.Add(substr);
					}
				}
			}
			// A stage of 0 or below means no star has been earned, so all three stars show the
			// empty sprite.
			if (data.Data.nStage <= 0)
			{
				for (int i = 0; i < mCimageStarList.Count; i++)
				{
					mCimageStarList[i].ChangeSprite("UI_CardInfo_EmptyStar");
					mCimageStarList[i].color = Color.white;
				}
			}
			else
			{
				int starIndex = (data.Data.nStage - 1) % 3;
				int tier = (data.Data.nStage - 1) / 3; 
				if (mCimageStarList != null)
				{
					for (int i = 0; i < mCimageStarList.Count; i++)
					{
						// A star is lit in the current tier when it lies before the current star,
						// or is the current star and its reward was received. For example, stage 5
						// received gives starIndex 1 and tier 1: stars 0 and 1 get the tier-1
						// sprite and star 2 keeps the tier-0 sprite.
						if (i == starIndex && data.Data.eState == AchievementState.ACHIEVEMENT_STATE_AWD_RECIEVE ||
							i < starIndex)
						{
							if (strSpriteList.Count > tier)
							{
								mCimageStarList[i].ChangeSprite(strSpriteList[tier]);
							}
							else
							{
								// Tiers without a configured sprite fall back to the default star
								// sprite.
								mCimageStarList[i].ChangeSprite("UI_Achievement_Star");
							}
						}
						else
						{
							// Unlit stars show the previous tier's sprite, since all three were
							// completed in that tier; in tier 0 they are empty.
							if (tier > 0)
							{
								if (strSpriteList.Count > tier - 1)
								{
									mCimageStarList[i].ChangeSprite(strSpriteList[tier - 1]);
								}
								else
								{
									mCimageStarList[i].ChangeSprite("UI_Achievement_Star");
								}
							}
							else
							{
								mCimageStarList[i].ChangeSprite("UI_CardInfo_EmptyStar");
								mCimageStarList[i].color = Color.white;
							}
						}
					}
				}
			}
			SetAward(data.Item.AwardID);
			SetButton(data.Data.eState);
		}
		/// <summary>
		/// Only DONE enables the button with a white image; DOING and AWD_RECIEVE disable it, grey
		/// it out and set their own labels. Any other state leaves the button as it was.
		/// </summary>
		private void SetButton(AchievementState achievementState)
		{
			if (mBtnReceive == null)
			{
				return;
			}
			switch (achievementState)
			{
				case AchievementState.ACHIEVEMENT_STATE_AWD_RECIEVE:
					if (image != null)
					{
						image.color = Color.gray;
					}
					if (text != null)
					{
						text.text = API.Text.GetUIString("MailPanel22");
					}
					mBtnReceive.enabled = false;
					break;
				case AchievementState.ACHIEVEMENT_STATE_DONE:
					mBtnReceive.enabled = true;
					if (image != null)
					{
						image.color = Color.white;
					}
					if (text != null)
					{
						text.text = API.Text.GetUIString("UI_Achievement_02");
					}
					break;
				case AchievementState.ACHIEVEMENT_STATE_DOING:
					mBtnReceive.enabled = false;
					if (image != null)
					{
						image.color = Color.gray;
					}
					if (text != null)
					{
						text.text = API.Text.GetUIString("UI_Achievement_05");
					}
					break;
			}
		}
		/// <summary>
		/// Expands a single award ID and replaces the nested list's contents with the result.
		/// </summary>
		private void SetAward(int awardId)
		{
			if (mAwardScrollRect != null)
			{
				List<AwardItemCellData> list = new List<AwardItemCellData>();
				GetAwardItemCellData(new List<string>() { awardId.ToString() }, ref list);
				mAwardScrollRect.SetObjectsToFill(new ArrayList(list));
				mAwardScrollRect.RefreshCells();
			}
		}
		private BufferSerializer bufferSerializer = null;
		/// <summary>
		/// The serializer is fetched lazily and cached; a null result is fetched again on the next
		/// access.
		/// </summary>
		public BufferSerializer Buffer
		{
			get
			{
				if (bufferSerializer == null)
				{
					bufferSerializer = API.Serial.GetSerializer<BufferSerializer>();
				}
				return bufferSerializer;
			}
		}
		private HeroSerializer heroSerializer = null;
		/// <summary>
		/// Uses the same lazy caching as Buffer.
		/// </summary>
		public HeroSerializer Hero
		{
			get
			{
				if (heroSerializer == null)
				{
					heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
				}
				return heroSerializer;
			}
		}
		/// <summary>
		/// Looks up each award ID in the award config and appends one entry per reward, in category
		/// order Resource, CardFavor, Hero, Buffer, Item, Capital. Empty IDs, unknown IDs and a
		/// null or empty input add nothing, and the list is appended to, not cleared.
		/// </summary>
		public void GetAwardItemCellData(List<string> strAwardList, ref List<AwardItemCellData> list)
		{
			if (strAwardList != null && strAwardList.Count > 0 && list != null)
			{
				string str = string.Empty;
				for (int i = 0; i < strAwardList.Count; i++)
				{
					str = strAwardList[i];
					if (!string.IsNullOrEmpty(str))
					{
						DRewardInfo info = DSerMgr.Ins.GetAwardConfigInfo(str);
						if (info != null)
						{
							if (info.Resource.HasItem())
							{
								foreach (ItemInfo item in info.Resource.List)
								{
									AwardItemCellData data = GetItemConfig(item.ItemID, item.Count);
									if (data != null)
									{
										list.Add(data);
									}
								}
							}
							if (info.CardFavor.HasItem())
							{
								foreach (ItemInfo item in info.CardFavor.List)
								{
									AwardItemCellData data = GetHeroItem(item.ItemID, item.Count);
									if (data != null)
									{
										list.Add(data);
									}
								}
							}
							if (info.Hero.HasItem())
							{
								foreach (ItemInfo item in info.Hero.List)
								{
									AwardItemCellData data = GetHeroItem(item.ItemID, item.Count);
									if (data != null)
									{
										list.Add(data);
									}
								}
							}
							// Buff rewards need the buffer serializer for their name, icon and
							// description, and are dropped when it has no entry for them.
							if (info.Buffer.HasItem())
							{
								foreach (ItemInfo item in info.Buffer.List)
								{
									AwardItemCellData data = GetBuffItem(item.ItemID, item.Count);
									if (data != null)
									{
										list.Add(data);
									}
								}
							}
							if (info.Item.HasItem())
							{
								foreach (ItemInfo item in info.Item.List)
								{
									AwardItemCellData data = GetItemConfig(item.ItemID, item.Count);
									if (data != null)
									{
										list.Add(data);
										continue;
									}
									else
									{
										data = GetHeroItem(item.ItemID, item.Count);
										if (data != null)
										{
											list.Add(data);
											continue;
										}
										else
										{
											data = GetBuffItem(item.ItemID, item.Count);
											if (data != null)
											{
												list.Add(data);
												continue;
											}
										}
									}
								}
							}
							if (info.Capital.HasItem())
							{
								foreach (ItemInfo item in info.Capital.List)
								{
									AwardItemCellData data = GetItemConfig(item.ItemID, item.Count);
									if (data != null)
									{
										list.Add(data);
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Returns null only for an empty ID; otherwise it builds an entry from the ID and count.
		/// </summary>
		private AwardItemCellData GetHeroItem(string strHeroID, int Count)
		{
			if (string.IsNullOrEmpty(strHeroID))
			{
				return null;
			}
			return new AwardItemCellData(strHeroID, Count);
		}
		/// <summary>
		/// Builds a Buff-typed entry from the buffer config, with the icon path formed by prefixing
		/// BuffIcon with the buff icon folder. Returns null for an empty ID, and logs a warning and
		/// returns null when the serializer or the buff info is missing.
		/// </summary>
		private AwardItemCellData GetBuffItem(string strBufferID, int Count)
		{
			if (Buffer != null)
			{
				if (string.IsNullOrEmpty(strBufferID))
				{
					return null;
				}
				BufferInfo info = Buffer.GetBufferInfo(strBufferID);
				if (info != null)
				{
					return new AwardItemCellData(
						info.Name,
						AwardItemCellData.ItemType.Buff,
						API.StringHelper.StringBuilder(ResourceDefine.BuffIcon, info.BuffIcon),
						info.BuffDes,
						Count,
						string.Empty);
				}
				else
				{
					LogHelper.LogWarning("GetBuffItem Faild HeroID :", strBufferID);
				}
			}
			else
			{
				LogHelper.LogWarning("itemConfigSerializer is Null:");
			}
			return null;
		}
		private AwardItemCellData GetItemConfig(string strItemID, int Count)
		{
			return new AwardItemCellData(strItemID, Count);
		}
	}
	/// <summary>
	/// Shows one reward inside an achievement row by loading the shared prop item prefab under its
	/// ItemPos child.
	/// </summary>
	public class AchievementAwardItemCell : ScrollCellBase
	{
		/// <summary>
		/// Event ID the achievement row listens for on its award scroll rect.
		/// </summary>
		public const int AchievementAwardItemCellClick = 20001;
		private FlyEffect flyEffect = new FlyEffect();
		private AwardItemCellData awardItem;
		private Transform mItemPosTrans;
		private PropItemBase mPropItem;
		public AchievementAwardItemCell() : base()
		{
		}
		public override void Init()
		{
			mItemPosTrans = GetChild("ItemPos").transform;
		}
		/// <summary>
		/// Opens the item detail panel with this cell's award data as the first object in the
		/// VarStore.
		/// </summary>
		private void BgClick()
		{
			VarStore tempVar = VarStore.CreateVarStore();
			tempVar.AddObject(awardItem);
			API.UIService.Open<ItemDetailPanelService>(tempVar);
		}
		public override void SetData(object value)
		{
			base.SetData(value);
			awardItem = value as AwardItemCellData;
			if (awardItem != null)
			{
				VarStore var = VarStore.CreateVarStore();
				var.AddObject(awardItem);
				// The data travels with the load request in the VarStore, so the callback binds
				// the data that was current when the load started.
				Helper.Asset.LoadAssetAsync(ResourceDefine.PropItemPath, OnLoadPropItem, var);
			}
		}
		private void OnLoadPropItem(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
		{
			GameObject asset = oAsset as GameObject;
			if (asset == null || varStore == null || mItemPosTrans == null)
			{
				return;
			}
			// Recycled cells get a fresh prop item: the old component is torn down before its
			// GameObject is destroyed.
			if (mPropItem != null)
			{
				GameObject oldGo = mPropItem.gameObject;
				mPropItem.Destroy();
				mPropItem = null;
				GameObject.Destroy(oldGo);
			}
			GameObject go = GameObject.Instantiate(asset);
			RectTransform rectTrans = go.GetComponent<RectTransform>();
			// Only an instance with a RectTransform is placed under ItemPos and bound to data.
			if (rectTrans != null)
			{
				rectTrans.SetParent(mItemPosTrans.transform);
				rectTrans.anchoredPosition3D = Vector3.zero;
				rectTrans.localScale = Vector3.one;
				mPropItem = go.AddComponent<PropItemBase>();
				mPropItem.Init();
				AwardItemCellData data = varStore.GetObject(0) as AwardItemCellData;
				if (data != null)
				{
					mPropItem.SetData(data);
				}
			}
		}
		public void FlyEffect()
		{
			// Clones the whole cell, so the flying copy looks like it while the original stays in
			// the list.
			GameObject obj = GameObject.Instantiate(this.gameObject);
			flyEffect.CopyItem(obj, TergetPosition());
		}
		/// <summary>
		/// Reads the config key FlyTarget_ followed by the numeric item type and parses it as a
		/// Vector3; the cell's own world position is the starting value of target.
		/// </summary>
		private Vector3 TergetPosition()
		{
			Vector3 target = this.transform.position;
			if (awardItem != null)
			{
				string str = API.StringHelper.StringBuilder("FlyTarget_", (int)awardItem.itemType);
				string strTarget = API.Text.GetGameConfigString(str);
				API.StringHelper.TryParseVector3(strTarget, out target);
			}
			return target;
		}
		/// <summary>
		/// Tears down the prop item component before the base cell cleanup.
		/// </summary>
		public override void Destroy()
		{
			if (mPropItem != null)
			{
				mPropItem.Destroy();
				mPropItem = null;
			}
			base.Destroy();
		}
	}
	/// <summary>
	/// Holds an award's name, resource path, description and count; all four are set only by the
	/// constructor.
	/// </summary>
	public class AchievementAwardItemCellData
	{
		public AchievementAwardItemCellData(string itemName, string resPath, string desc, int count)
		{
			ItemName = itemName;
			ItemResPath = resPath;
			ItemDesc = desc;
			ItemCount = count;
		}
		public string ItemResPath
		{
			get;
			private set;
		}
		public string ItemDesc
		{
			get;
			private set;
		}
		public int ItemCount
		{
			get;
			private set;
		}
		public string ItemName
		{
			get;
			private set;
		}
	}
}

/*
 * Shows a hero-property popup and the item cells of a scrolling list of hero items. HeroPropDetail
 * is a panel with a title, a description and seven label/value rows; its close button and its
 * shade both close it. HeroItemData is one item entry, and its CanUse result decides whether a
 * cell is greyed out. HeroItemScrollItem renders a HeroItemData through a PropItemBase child. It
 * masks unusable items, shows experience text for experience cards and, when the item is clicked,
 * bubbles GETBUTTONCLICK carrying its own index.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System;
using System.Collections.Generic;
using Civilization.GameLogic.Model;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Define;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using Civilization.GameLogic.UI;
using Civilization.Core.Interface;
using Civilization.Launch.Delegate;

/// <summary>
/// 提升属性
/// </summary>
namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The close button and the shade share one handler, so both send the same close event. Show
    /// reads fields that OnStart fills, so it must be called after OnStart.
    /// </summary>
    public class HeroPropDetail : IPanel
    {
        private Button mBtnClose;
        private Button mBtnBg;
        private CText mTitle;
        private CText mDescText;
        private List<CText> mContentText;
        private List<CText> mContentTitle;
        /// <summary>
        /// Dispatched at the end of OnShow, once the panel is visible, so a handler can fill it
        /// with Show at that point.
        /// </summary>
        public const int AFTER_SHOW_PANEL = 1000;
        public HeroPropDetail()
            : base("HeroPropDetail", true)
        {
        }

        public override void OnStart()
        {
            mBtnClose = GetChild<Button>("UIFrame/Frame/btnClose");
            mBtnClose.onClick.AddListener(OnClickCloseHandler);
            mBtnBg = GetChild<Button>("shade");
            mBtnBg.onClick.AddListener(OnClickCloseHandler);

            mContentText = new List<CText>();
            mContentTitle = new List<CText>();
            // With i running from 2 to 8 this finds seven title/value pairs, so index 0 in both
            // lists is the pair built with i = 2 and index 6 the one built with i = 8.
            for (int i = 2; i <= 8; ++i)
            {
                mContentTitle.Add(this.GetChild<CText>(API.StringHelper.StringBuilder("Detail/T", i)));
                mContentText.Add(this.GetChild<CText>(API.StringHelper.StringBuilder("Detail/T", i, "/V")));
            }
            mDescText = GetChild<CText>("Desc");
            mTitle = GetChild<CText>("UIFrame/Frame/Title/Text");
        }

        /// <summary>
        /// The incoming varStore is ignored; all content arrives later through Show.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            DispatchEvent(new UIEvent(AFTER_SHOW_PANEL));
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Listeners are removed before the references are dropped, so the buttons no longer call
        /// back into a destroyed panel.
        /// </summary>
        public override void OnDestroy()
        {
            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickCloseHandler);
                mBtnClose = null;
            }
            if (mBtnBg != null)
            {
                mBtnBg.onClick.RemoveListener(OnClickCloseHandler);
                mBtnBg = null;
            }
            if (mContentText != null)
            {
                mContentText.Clear();
                mContentText = null;
            }
            if (mContentTitle != null)
            {
                mContentTitle.Clear();
                mContentTitle = null;
            }
            base.OnDestroy();
        }

        void OnClickCloseHandler()
        {
            this.DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

        /// <summary>
        /// The title and description are set on every call, but the rows are filled only when the
        /// dictionary has at least four entries; with fewer entries or null, the rows keep whatever
        /// text they had before. Rows follow the dictionary's enumeration order and stop after
        /// seven. For example, 10 entries fill rows 0–6 and drop the rest, while 5 entries fill
        /// rows 0–4 and leave rows 5 and 6 unchanged.
        /// </summary>
        public void Show(string title, string explain, Dictionary<string, string> contentDic)
        {
            mTitle.text = title;
            mDescText.text = explain;
            if (contentDic == null || contentDic.Count < 4)
            {
                return;
            }
            int i = 0;
            foreach (KeyValuePair<string, string> pairValue in contentDic)
            {
                if (mContentTitle[i] != null)
                {
                    mContentTitle[i].text = pairValue.Key;
                }
                if (mContentText[i] != null)
                {
                    mContentText[i].text = pairValue.Value;
                }
                ++i;
                // Both lists hold the same seven entries, so checking mContentText.Count also
                // keeps mContentTitle[i] in range.
                if (i >= mContentText.Count)
                {
                    break;
                }
            }
        }
    }

    public class HeroItemData
    {
        public enum UseState { CanUse, Error1, Error2, Error3 }
        public int index;
        /// <summary>
        /// 符合条件的等级描述
        /// </summary>
        public string mCDesText;
        public string ItemID;
        public string ItemNameStr;
        public ItemType ItemType;
        public string ItemResPath;
        public int ItemCount;
        public int Color;
        /// <summary>
        /// The general the item would be used on. When it is null, every check in CanUse is skipped
        /// and the result is CanUse.
        /// </summary>
        public ServerData.General mGeneral;

        /// <summary>
        /// For level-breach items with nLevel 40 and BreachLevel 40: if the world limit is also 40,
        /// the result is Error2. If the limit is 60, the result is CanUse only when ItemID matches
        /// GetBreakItemID(40), and Error2 otherwise. If nLevel is 38, the result is Error1. Item
        /// types other than the two handled here are always usable.
        /// </summary>
        public UseState CanUse()
        {
            if (ItemType == ItemType.HeroLevelBreach)
            {
                if (mGeneral != null)
                {
                    if (mGeneral.nLevel != mGeneral.BreachLevel)
                    {
                        return UseState.Error1;
                    }
                    else if (mGeneral.nLevel == mGeneral.BreachLevel)
                    {
                        WorldTrendDataService worldTrendDataService = API.DataService.Get<WorldTrendDataService>();
                        // Error3 here means the world-trend service could not be obtained.
                        if (worldTrendDataService != null)
                        {
                            if (mGeneral.BreachLevel == worldTrendDataService.MaxPlayerLevelLimit)
                            {
                                return UseState.Error2;
                            }
                            else
                            {
                                HeroLevelBreachSerializer heroLevelBreachSerializer = API.Serial.GetXmlSerializer<HeroLevelBreachSerializer>();
                                // If the serializer is missing, the item-ID match is not checked
                                // and the method falls through to CanUse.
                                if (heroLevelBreachSerializer != null)
                                {
                                    string breakItemID = heroLevelBreachSerializer.GetBreakItemID(mGeneral.BreachLevel);
                                    if (!ItemID.Equals(breakItemID))
                                    {
                                        return UseState.Error2;
                                    }
                                }
                            }
                        }
                        else
                        {
                            return UseState.Error3;
                        }
                    }
                }
            }
            else if (ItemType == ItemType.HeroExpCard)
            {
                if (mGeneral != null)
                {
                    // An experience card is usable only while nLevel is still below BreachLevel.
                    // For example, nLevel 30 with BreachLevel 30 gives Error3, and nLevel 29 gives
                    // CanUse.
                    if (mGeneral.BreachLevel <= mGeneral.nLevel)
                    {
                        return UseState.Error3;
                    }
                }
            }
            return UseState.CanUse;
        }
    }

    public class HeroItemScrollItem : ScrollCellBase
    {
        /// <summary>
        /// Bubble event ID raised by GetBtnClick; its VarStore holds this cell's index as the first
        /// int.
        /// </summary>
        public const int GETBUTTONCLICK = 20001;

        private PropItemBase mPropItem;
        private CText mDescText;
        private CImage mCheckMark;
        private CImage mMask;
        private CText mItemName;

        /// <summary>
        /// PropItemBase is added when the prefab lacks it, so mPropItem is set whenever the
        /// "PropItem" child exists. The other lookups may yield null, and SetData checks each one.
        /// </summary>
        public override void Init()
        {
            GameObject obj = GetChild("PropItem");
            if (obj != null)
            {
                mPropItem = obj.GetComponent<PropItemBase>();
                if (mPropItem == null)
                {
                    mPropItem = obj.AddComponent<PropItemBase>();
                }
                mPropItem.Init(GetBtnClick);
            }
            mDescText = this.GetChild<CText>("PropItem/CDesText");
            mCheckMark = this.GetChild<CImage>("PropItem/Checkmark");
            mMask = this.GetChild<CImage>("PropItem/Mask");
            mItemName = this.GetChild<CText>("PropItem/item/ResName");
        }

        /// <summary>
        /// Values that are not HeroItemData only reach base.SetData and leave the visuals as they
        /// were.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);
            HeroItemData data = value as HeroItemData;
            if (data != null)
            {
                if (mPropItem != null)
                {
                    mPropItem.SetData(data);
                }
                if(mCheckMark!=null)
                {
                    mCheckMark.gameObject.SetActive(Selected);
                }
                if(mMask!=null)
                {
                    // Both the mask and the grey name depend on CanUse, which is evaluated once
                    // here and once again below.
                    mMask.gameObject.SetActive(!(data.CanUse()==HeroItemData.UseState.CanUse));
                }
                if (mItemName != null)
                {
                    if (data.CanUse() != HeroItemData.UseState.CanUse)
                    {
                        mItemName.color = Color.gray;
                    }
                    else
                    {
                        mItemName.color = Color.white;
                    }
                }
                // Breach items hide the description, and experience cards show their Exp value
                // from CardExpSerializer. If the serializer or the entry is missing, or the item
                // is of another type, the description keeps its previous visibility and text.
                if(data.ItemType==ItemType.HeroLevelBreach)
                {
                    if(mDescText!=null)
                    {
                        mDescText.gameObject.SetActive(false);
                    }
                }
                else if(data.ItemType==ItemType.HeroExpCard)
                {
                    CardExpSerializer cardExpSerializer = API.Serial.GetSerializer<CardExpSerializer>();
                    if (cardExpSerializer != null)
                    {
                        CardexpInfo cardexpInfo = cardExpSerializer.GetCardexpInfo(data.ItemID);
                        if(cardexpInfo!=null)
                        {
                            if (mDescText != null)
                            {
                                mDescText.gameObject.SetActive(true);
                                mDescText.text = API.Text.GetUIString("UIHeroLevelUp010", cardexpInfo.Exp);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The index comes from ScrollCellBase, and a receiver reads it with GetInt(0).
        /// </summary>
        private void GetBtnClick()
        {
            HeroItemData heroItemData = GetData() as HeroItemData;
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(index);
            BubbleEvent bubbleEvent = new BubbleEvent(GETBUTTONCLICK, varStore);
            DispatchEvent(bubbleEvent);
        }

        /// <summary>
        /// PropItemBase is destroyed before base.Destroy, and its reference is cleared so the cell
        /// does not use it again.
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
}

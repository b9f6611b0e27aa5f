/*
 * A scroll list cell like the detail cell, with a prop icon added. Description rows also show the
 * icon for their config ID, and clicking that icon looks up the material card and opens the item
 * use panel with it. Init attaches a PropItemBase to the PropItem child and gives it the click
 * callback. SetData keeps the entry in mPropData, which that callback reads later.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.UI
{
    public class Coll_Total_PropScrollCellClass : ScrollCellBase
    {
        public const int ON_CLICK_ITEM = 12345;
        private CText mTitleTxt;
        private CText mDescText;
        private PropItemBase mPropItembase;
        private CImage mBG;
        private CollectionsPropData mPropData;

        public Coll_Total_PropScrollCellClass()
        {
        }

        public override void Init()
        {
            mTitleTxt = GetChild<CText>("TitlePart/Title");
            mBG = GetChild<CImage>("content/imgBg");
            mDescText = GetChild<CText>("content/Text");
            if (mDescText != null)
            {
                mDescText.lineSpacing = 1.1f;
            }

            GameObject itemObj = GetChild("PropItem");
            // The icon component is added at runtime and wired to OnClickPropItem.
            mPropItembase = itemObj.AddComponent<PropItemBase>();
            if (mPropItembase != null)
            {
                mPropItembase.Init(OnClickPropItem);
            }
        }

        public override void Destroy()
        {
            mTitleTxt = null;
            mDescText = null;
            base.Destroy();
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            float currHeight = 0f;
            // Kept in a field because the icon click handler needs the config ID after SetData
            // returns. A value that is not CollectionsPropData stores null, and the handler then
            // does nothing.
            mPropData = value as CollectionsPropData;
            if (mPropData != null)
            {
                mTitleTxt.transform.parent.gameObject.SetActive(mPropData.type == CollectionsPropData.Type.Title);
                mDescText.gameObject.SetActive(mPropData.type == CollectionsPropData.Type.Desc);
                switch (mPropData.type)
                {
                    case CollectionsPropData.Type.Desc:
                        mDescText.text = mPropData.content;
                        currHeight = mDescText.preferredHeight + 2f + mDescText.fontSize * 0.6f;
                        // UpperRight here means keep the text's current alignment; any other
                        // anchor, including the default MiddleLeft, replaces it.
                        if (mPropData.textAnchor != TextAnchor.UpperRight)
                        {
                            mDescText.alignment = mPropData.textAnchor;
                        }
                        if (mPropItembase != null)
                        {
                            // The config ID is passed with a zero second argument, and the item is
                            // switched to show only its icon.
                            mPropItembase.SetData(mPropData.configID,0);
                            mPropItembase.SetOnlyShowIcon(true);
                        }
                        break;
                    case CollectionsPropData.Type.Title:
                        mTitleTxt.text = mPropData.content;
                        currHeight = mTitleTxt.preferredHeight + 5f + mTitleTxt.fontSize * 1.2f;
                        break;
                }
                RectTransform trans = GetComponent<RectTransform>();
                trans.sizeDelta = new Vector2(trans.sizeDelta.x, currHeight);
                LayoutElement element = GetComponent<LayoutElement>();
                element.preferredHeight = currHeight;
            }
        }

        /// <summary>
        /// Returns without action if the material service is missing, no entry has been set or the
        /// config ID has no card. Otherwise the card is the only object in the store passed to
        /// ItemUsePanelService.
        /// </summary>
        private void OnClickPropItem()
        {
            MaterialInfoService tpsData = API.DataService.Get<MaterialInfoService>();
            if (tpsData == null || mPropData == null){
                return;
            }
            MaterialCard tpsCard = tpsData.GetMaterialCard(mPropData.configID);
            if (tpsCard != null){
                VarStore vs = VarStore.CreateVarStore();
                vs.AddObject(tpsCard);
                API.UIService.Open<ItemUsePanelService>(vs);
            }
        }

        /// <summary>
        /// The store is empty, so listeners get no entry data from this event.
        /// </summary>
        public void OnClickItem()
        {
            VarStore varStore = VarStore.CreateVarStore();
            UIEvent eve = new UIEvent(ON_CLICK_ITEM, varStore);
            DispatchEvent(eve);
        }
    }
}

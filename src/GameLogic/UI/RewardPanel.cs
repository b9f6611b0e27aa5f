/*
 * Shows a batch of rewards and flies each one to a target before closing. RewardPanel.OnShow reads
 * a reward type and then either a name-to-count dictionary or a counted run of AwardItemCellData
 * from the VarStore. Hero and evolve cards open the card panel instead, and every other entry
 * becomes a clone of a template item on a three-column grid, wrapped in a RewardItem. NextFly,
 * scheduled through API.NextFrame, starts every item's flight, and the panel counts OnFinishFly
 * events and requests close once all have landed, or at once if no grid items were made.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Interface;
using UnityEngine.UI.Extends;
using Civilization.Core.Event;
using Civilization.Core.Var;
using System.Collections.Generic;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.UI
{

	public class RewardPanel:IPanel
    {
        CButton mMask;
        GameObject mTempItem;
        GameObject mExpItem;
        /// <summary>
        /// Grid items of the current batch; its count is how many OnFinishFly events must arrive
        /// before the panel closes.
        /// </summary>
        List<RewardItem> mList = new List<RewardItem>();
		const int MaxCol = 3;
        /// <summary>
        /// Landed items so far; compared against mList.Count in OnFinishFly.
        /// </summary>
        int count = 0;

        public RewardPanel() : base("RewardPanel", true){
        }

        public override void OnStart() {
			mMask = GetChild<CButton>("Mask");
			mMask.onClick.AddListener(OnCloseHandler);
            mTempItem= GetChild("Content/Item");
            mExpItem = GetChild("Content/Exp");
            // Templates are hidden so only their active clones appear.
            mTempItem.SetActive(false);
            mExpItem.SetActive(false);
        }
        void OnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

        public override void OnShow(VarStore varStore = null){
            // Resetting the count and destroying old items first keeps a reopened panel from
            // mixing the previous batch into this one.
            count = 0;
            ClearItem();
            if (null != varStore)
            {
                int index = 0;
				if(varStore.GetCount()>0)
				{
					List<AwardItemCellData> templist = new List<AwardItemCellData>();
					// VarStore layout: slot 0 is the RewardType; ItemStr is followed by one
					// Dictionary<string,int> of name to count, RewardData by an int cell count and
					// then that many AwardItemCellData objects.
					RewardPanelService.RewardType type = (RewardPanelService.RewardType)varStore.GetInt(index++);
					switch(type)
					{
					case RewardPanelService.RewardType.ItemStr:
						// If this slot holds some other type nothing is added, and the empty list
						// below leads to a close request.
						if(varStore.GetObject(index) is Dictionary<string,int>)
						{
							Dictionary<string,int> ditem = varStore.GetObject(index++) as Dictionary<string,int>;
							foreach (var item in ditem) {
                            templist.Add(new AwardItemCellData(item.Key, item.Value));
							}
						}

                            break;
                        case RewardPanelService.RewardType.RewardData:
                            int CellCount = varStore.GetInt(index++);
                            for(int i=0;i< CellCount; i++)
                            {
                                templist.Add(varStore.GetObject(index++) as AwardItemCellData);
                            }
                      
                            break;
					}
				    

					// An empty list, for example from a RewardType with no matching case, requests
					// close straight away.
					if(null != templist && templist.Count>0)
					{
						HeroSerializer ser = API.Serial.GetSerializer<HeroSerializer>();
                        int index1 = 0;
                        for (int i = 0; i < templist.Count; i++)
                        {
                            if (ser != null)
                            {
                                HeroInfo info = null;
                                // The lookup key is strID when set, otherwise ItemName.
                                if (string.IsNullOrEmpty(templist[i].strID))
                                {
                                    info = ser.GetHeroInfoByHeroId(templist[i].ItemName);
                                    
                                }
                                else
                                {
                                    info = ser.GetHeroInfoByHeroId(templist[i].strID);
                                   
                                }

                                // Entries with no serializer or no HeroInfo get no grid item and
                                // no card panel.
                                if (info != null)
                                {
                                    // 如果是宠物或卡牌的数据跳出来其他的合成一组飞向目标点
                                    switch ((HeroManager.Card_Type)info.ItemType)
                                    {
                                        case HeroManager.Card_Type.EvolveCard:
                                        case HeroManager.Card_Type.HeroCard:
                                            // Hero and evolve cards are kept out of the grid; each
                                            // one opens GetHeroCradPanelService with the NewCard
                                            // show type and its General data.
                                            General card = API.DataService.Get<GeneralInfoService>().GetCard(info.ID);
                                            VarStore var = VarStore.CreateVarStore();
                                            var.AddInt((int)GetHeroCradPanelService.ShowType.NewCard);
                                            var.AddObject(card);
                                            API.UIService.Open<GetHeroCradPanelService>(var);
                                            break;
                                        default:
                                            // index1 counts only grid items, so card entries leave
                                            // no gaps; with MaxCol 3 the fifth grid item (index1
                                            // 4) lands at row 1, col 1.
                                            int row = index1 / MaxCol;
                                            int col = index1 % MaxCol;
                                            CreatItem(row, col, templist[i]);
                                            index1++;
                                            break;
                                    }             
                                }       
                            }
                        }
                    }
					else
					{
						DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
					}
				}
            }

            base.OnShow();

            // Flight is deferred to NextFly rather than started here, so items are first shown in
            // their grid places.
            API.NextFrame.Add(35, NextFly);
        }

        void NextFly(VarStore varStore)
        {
            // Unregisters itself before acting so this callback does not fire again.
            API.NextFrame.Remove(NextFly);

            // With no grid items no OnFinishFly will ever arrive, so the panel closes here instead
            // of waiting.
            if(mList.Count<1)
            {
                DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
            }
            else
            { 
                for (int i=0;i< mList.Count;i++)
                {
                    mList[i].Fly();
                }
            }
        }

        void CreatItem(int row,int col, AwardItemCellData data)
        {
            GameObject go = GameObject.Instantiate<GameObject>(mTempItem);
            go.SetActive(true);
            go.transform.SetParent(mTempItem.transform.parent);
            // Placed relative to the template's parent: columns at x = -170, 0 and 170, rows 110
            // units apart going down; e.g. row 1, col 2 gives (170, -110, 0).
            go.transform.localPosition = new Vector3(-170 + col * 170, -110 * row,0 );
            go.transform.rotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
			RewardItem Item = new RewardItem (go,data,row,col);
			Item.Init ();
            // This listener is removed again in ClearItem before the item is destroyed.
            Item.AddEventListener(RewardItem.OnFinishFly, OnFinishFly);
			mList.Add (Item);
        }

        void OnFinishFly(BubbleEventBase bEvent)
        {
            count++;
            // Close fires when the last item lands, e.g. the fourth event for four items; since
            // count is reset in OnShow, only the current batch is counted.
            if (count == mList.Count)
            {
                DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
            }
        }

		public override void OnHide()
		{
			base.OnHide ();
		}

		public override void OnDestroy()
		{
			if (null != mMask)
			{
				mMask.onClick.RemoveListener (OnCloseHandler);
				mMask = null;
			}
            count = 0;
			base.OnDestroy ();
		}

        void ClearItem()
        {
            if (null != mList && mList.Count > 0)
            {
                RewardItem Item = null;
                for (int i = 0; i < mList.Count; i++)
                {
                    Item = mList[i];
                    if (null != Item)
                    {
                        // Unhooking before Destroy keeps a destroyed item from reaching
                        // OnFinishFly.
                        Item.RemoveEventListener(RewardItem.OnFinishFly, OnFinishFly);
                        Item.Destroy();
                    }
                }
                mList.Clear();
            }

        }

    }

    /// <summary>
    /// Wraps one cloned grid object. Init finds its count text, effect and icon parent and loads
    /// the icon, Fly runs this item's own FlyEffect toward a configured target, and OnFinishFly is
    /// dispatched after the object is hidden on landing.
    /// </summary>
    public class RewardItem : EventDispatcher
    {
        public const int OnFinishFly = 100002;

        protected GameObject mItem;
		protected GameObject itemParentGo;
		protected NumText numText;
		protected AwardItemCellData mCellData;
        protected GameObject mEffect;
		protected PropItemBase mPropItem;
        /// <summary>
        /// Each item has its own FlyEffect, so several items can fly at once without sharing
        /// listeners.
        /// </summary>
        FlyEffect flyEffect = new FlyEffect();

        public RewardItem(GameObject go,AwardItemCellData data,int row,int col)
        {
            this.mItem = go;
            this.mCellData = data;
            this.Row = row;
            this.Col = col;
        }

        public int Row{ get; private set;}
        public int Col{ get; private set;}

		public void Init()
		{
            this.numText = API.UITools.GetChild<NumText> ("NumText", mItem);
            this.mEffect = API.UITools.GetChild("Effect_UI_GetRes", mItem);
            this.itemParentGo = API.UITools.GetChild("ItemPropParent", mItem);

            Show();
        }

        public virtual Vector3 GetTargetPos()
		{
			Vector3 ret = mItem.transform.position;
			if(mCellData != null)
			{
				// The target is read from the game config key FlyTarget_ plus the numeric item
				// type, e.g. FlyTarget_3 for type 3; without cell data the item's current world
				// position is returned.
				string key = API.StringHelper.StringBuilder ("FlyTarget_", (int)mCellData.itemType);
				string posStr = API.Text.GetGameConfigString (key);
				API.StringHelper.TryParseVector3 (posStr, out ret);
			}
			return ret;
		}

        public void Show()
        {
            if (null != mCellData)
            {
                numText.Num = mCellData.ItemCount;
                // Icon lookup follows the same strID-then-ItemName rule as the hero lookup in
                // RewardPanel.OnShow.
                if (string.IsNullOrEmpty(mCellData.strID))
                {
                    API.CommonUI.DynamicLoadPropItem(itemParentGo, mCellData.ItemName, mCellData.ItemCount, null, OnLoadedPropItem);
                }
                else
                {
                    API.CommonUI.DynamicLoadPropItem(itemParentGo, mCellData.strID, mCellData.ItemCount, null, OnLoadedPropItem);
                }
            }
        }

        void OnLoadedPropItem(GameObject go)
        {
            if (null == go)
            {
                return;
            }
            mPropItem = go.GetComponent<PropItemBase>();
            if (null != mPropItem)
            {
                mPropItem.ShowFrame(false);
            }
            GameObject HeroImageGo = API.UITools.GetChild("item/HeroImage", go);
            CRawImage RawImage = API.UITools.GetChild<CRawImage>("item/RawImage", go);
            // When the loaded icon shows its raw image, the hero image child is hidden so only one
            // picture is visible.
            if (null != RawImage && RawImage.gameObject.activeSelf)
            {
                if (null != HeroImageGo)
                    HeroImageGo.SetActive(false);
            }
        }

        public override void Destroy()
        {
            if (null != mPropItem)
            {
                mPropItem.Destroy();
                mPropItem = null;
            }
            // Destroys the cloned grid object together with its prop item, so ClearItem leaves no
            // clones behind.
            GameObject.Destroy(mItem);
            base.Destroy();
        }

        public void Fly()
        {
            // The listener is added here and removed in OnFlyFinish, which pairs one OnFinishFly
            // dispatch with each Fly call.
            flyEffect.AddEventListener(FlyEffect.OnFlyFinish, OnFlyFinish);
            mEffect.SetActive(true);
            flyEffect.CopyItem(mItem, GetTargetPos());
        }
        void OnFlyFinish(BubbleEventBase bEvent)
        {
            flyEffect.RemoveEventListener(FlyEffect.OnFlyFinish, OnFlyFinish);
            // On landing the object is only hidden; it is destroyed later by ClearItem.
            mItem.SetActive(false);
            DispatchEvent(new UIEvent(OnFinishFly));
        }

    }

}

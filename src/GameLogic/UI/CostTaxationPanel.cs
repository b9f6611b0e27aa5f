/*
 * Shows three tax payment options, each a TaxationItem bound to child Item1 to Item3 under key 1
 * to 3, and passes their click and not-enough-money events up unchanged. OnShow reads a base float
 * and then one CCostTaxationConfigInfo per item from the VarStore. After a payment, FreshItem
 * redraws one item and plays a coin effect. The hidden "Item" object shows the amount at the
 * item's money position, FlyEffect flies it to a target read from game config, and it is hidden
 * again when the flight finishes.
 */
using System;
using System.Collections.Generic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 缴纳税
    /// </summary>
    public class CostTaxationPanel : Civilization.Core.Interface.IPanel
    {
        /// <summary>
        /// The panel's events as its service listens for them (the tax item cells' events).
        /// </summary>
        public enum EventDefine
        {
            /// <summary>
            /// These values come from TaxationItem, so the panel's listeners use the same IDs the
            /// items dispatch.
            /// </summary>
            ClickItem = TaxationItem.OnClickTaxation,
            LessMoney = TaxationItem.LessMenoy,
        }

        private Button mClose;
        private Dictionary<int, TaxationItem> dictionary;
        /// <summary>
        /// The float read first from the OnShow store; it is passed to every item with its config
        /// and kept so that FreshItem can reuse it.
        /// </summary>
        private float BaseMinVaule = 0;
        private EffectWatcher mEffect;
        private NumText numText;
        private RawImage mImgIcon;
        private FlyEffect flyEffect = new FlyEffect();
        public CostTaxationPanel() : base("CostTaxationPanel", true)
        {
        }

        public override void OnStart()
        {
            dictionary = new Dictionary<int, TaxationItem>();
            mClose = GetChild<Button>("Close");
            mClose.onClick.AddListener(OnClickCloseHandler);
            TaxationItem item1 = new TaxationItem(GetChild("FF/Items/Item1"), 1);
            item1.OnStart();
            item1.AddEventListener(TaxationItem.OnClickTaxation, OnClickItemHandler);
            item1.AddEventListener(TaxationItem.LessMenoy,OnLessMoneyHandler);
            dictionary.Add(1, item1);
            TaxationItem item2 = new TaxationItem(GetChild("FF/Items/Item2"), 2);
            item2.OnStart();
            item2.AddEventListener(TaxationItem.OnClickTaxation, OnClickItemHandler);
            item2.AddEventListener(TaxationItem.LessMenoy, OnLessMoneyHandler);
            dictionary.Add(2, item2);
            TaxationItem item3 = new TaxationItem(GetChild("FF/Items/Item3"), 3);
            item3.OnStart();
            item3.AddEventListener(TaxationItem.OnClickTaxation, OnClickItemHandler);
            item3.AddEventListener(TaxationItem.LessMenoy, OnLessMoneyHandler);
            dictionary.Add(3, item3);
            mEffect = GetChild<EffectWatcher>("Item");
            // Stays hidden until PlayEffect shows it for a payment.
            mEffect.gameObject.SetActive(false);
            numText = GetChild<NumText>("Item/NumText");
            mImgIcon = GetChild<RawImage>("Item/imgIcon");
            if (mImgIcon != null)
            {
                API.UITools.SetRawImage(mImgIcon, ResourceDefine.ItemIcon, "jin", "default");
            }
        }

        private void OnLessMoneyHandler(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            // Forwards the item's event unchanged, so the same ID and data reach the panel's
            // listeners.
            DispatchEvent(bEvent);
        }
        /// <summary>
        /// 点击使用道具
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnClickItemHandler(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
          
            DispatchEvent(bEvent);
        }

        public override void OnShow(Civilization.Core.Var.VarStore varStore = null)
        {
            if (varStore != null) 
            {
                if (varStore.GetCount() > 0)
                {
                    // Rewinding to 0 makes the reads below start at the first slot, whatever was
                    // read from the store before.
                    varStore.Position = 0;
                    BaseMinVaule = varStore.GetFloat();
                    if (dictionary != null)
                    {
                        // Each step reads the next object from the store, so the store must hold
                        // the float followed by one config per item, consumed in the order the
                        // dictionary enumerates its entries. An object of another type reaches the
                        // item as null.
                        foreach (KeyValuePair<int,TaxationItem> keyValuePair in dictionary)
                        {
                            CCostTaxationConfigInfo info =
                                varStore.GetObject() as CCostTaxationConfigInfo;
                            keyValuePair.Value.OnShow(info, BaseMinVaule);
                        }
                    }
                }
            }
            // This runs even with a null or empty store, in which case the items keep what they
            // showed before.
            base.OnShow(varStore);
        }

        public void FreshItem(int Index,CCostTaxationConfigInfo configInfo)
        {
            if (dictionary != null)
            {
                TaxationItem mTaxationItem = null;
                // Keys are 1 to 3; any other index changes nothing and plays no effect.
                dictionary.TryGetValue(Index, out mTaxationItem);
                if (mTaxationItem != null)
                {
                    mTaxationItem.OnShow(configInfo,BaseMinVaule);
                    PlayEffect(configInfo.Money,mTaxationItem.MoneyItemPosition());
                }
            }
        }

        private void PlayEffect(int Num,Vector3 effectPosition)
        {
            if (mEffect != null)
            {
                numText.Num = Num;
                mEffect.transform.position = effectPosition;
                mEffect.ResetEffect();
                // Position, effect state and scale are set before the object is activated, so it
                // appears already in place.
                mEffect.transform.localScale = Vector3.one;
                mEffect.gameObject.SetActive(true);
                // The listener is added for each play and removed in OnFlyFinish, which also hides
                // the effect object.
                flyEffect.AddEventListener(FlyEffect.OnFlyFinish,OnFlyFinish);
                flyEffect.CopyItem(mEffect.gameObject,TergetPosition(),0.5f);
                API.Sound.PlayUIAudio("UI_Taxation");
            }
        }

        private Vector3 TergetPosition()
        {
            Vector3 targetPosition = Vector3.zero;
            // The config key is "FlyTarget_" joined with 8, and its value is parsed as a Vector3
            // into a variable that starts as Vector3.zero.
            string newKey = API.StringHelper.StringBuilder("FlyTarget_", 8);
            string v = API.Text.GetGameConfigString(newKey);
            API.StringHelper.TryParseVector3(v, out targetPosition);
            return targetPosition;
        }

        private void OnFlyFinish(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            flyEffect.RemoveEventListener(FlyEffect.OnFlyFinish,OnFlyFinish);
            mEffect.gameObject.SetActive(false);
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnClickCloseHandler);
                mClose = null;
            }
            if (dictionary != null)
            {
                foreach (KeyValuePair<int,TaxationItem> keyValuePair in dictionary)
                {
                    // Each item loses the panel's click listener and is destroyed; the dictionary
                    // keeps its entries.
                    keyValuePair.Value.RemoveEventListener(TaxationItem.OnClickTaxation, OnClickItemHandler);
                    keyValuePair.Value.Destroy();
                }
            }
            BaseMinVaule = 0;
            base.OnDestroy();
        }
        #region 界面事件
        /// <summary>
        /// 点击关闭按钮
        /// </summary>
        void OnClickCloseHandler()
        {
            DispatchEvent(new Civilization.Launch.Event.BubbleEvent(Civilization.Launch.Event.DispatchEventDefine.UIEVENT_CLOSE, null));
        }
        #endregion
    }
}

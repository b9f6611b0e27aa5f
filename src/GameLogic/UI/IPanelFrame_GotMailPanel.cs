/*
 * Shows a mail-received animation. OnShow reads a mail count from the VarStore, builds one flying
 * item from a hidden template under the panel's Content, and ten frames later NextFly starts the
 * flight of every item. Each MailFlyItem hands its GameObject to a FlyEffect, hides it when the
 * flight ends and raises OnFinishFly. The panel counts these events and asks to close once the
 * count equals the number of items in mList. The Mask button also asks to close at any time. Each
 * show first resets the finished counter and clears the previous items, so both describe the
 * current show.
 */
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
namespace Civilization.GameLogic.UI
{

    //获得邮件panel
    public class GotMailPanel : IPanel
    {
        private CButton mMask;
        /// <summary>
        /// Hidden template that CreatItem clones; it stays inactive, so only its clones appear on
        /// screen.
        /// </summary>
        private GameObject mTempItem;
        private const int MaxCol = 3;
        private List<MailFlyItem> mList = new List<MailFlyItem>();
        public GotMailPanel()
            : base("GotMailPanel", true)
        { }
        public override void OnStart()
        {
            mMask = GetChild<CButton>("Mask");
            mMask.onClick.AddListener(OnCloseHandler);
            mTempItem = GetChild("Content/Item");
            mTempItem.SetActive(false);
        }
        /// <summary>
        /// Number of items whose flight has finished in the current show; OnFinishFly compares it
        /// with mList.Count.
        /// </summary>
        int count = 0;
        public override void OnShow(VarStore varStore = null)
        {
            // Reset before new items are made, so finish events from this show are counted from
            // zero.
            count = 0;
            ClearItem();
            int n = 0;
            // Only the first VarStore value is read, as the mail count. With no values the panel
            // asks to close, yet base.OnShow still runs and NextFly is still scheduled below.
            if (varStore != null && varStore.GetCount() > 0)
            {
                int cou = varStore.GetInt(n++);
                CreatItem(cou);
            }
            else
            {
                DispatchEvent(new UIEvent((int)UIEvent.EventType.ClosePanel, null));
            }
            base.OnShow();
            // The flight starts ten frames after showing, not at once; NextFly removes its own
            // registration when it runs.
            API.NextFrame.Add(10, NextFly, null);
        }
        public override void OnHide()
        {
            base.OnHide();
        }
        public override void OnDestroy()
        {
            if (mMask != null)
            {
                mMask.onClick.RemoveListener(OnCloseHandler);
                mMask = null;
            }
            count = 0;
            base.OnDestroy();
        }
        private void OnCloseHandler()
        {
            DispatchEvent(new UIEvent((int)UIEvent.EventType.ClosePanel, null));
        }
        private void ClearItem()
        {
            if (mList != null && mList.Count > 0)
            {
                MailFlyItem itemObj = null;
                for (int i = 0; i < mList.Count; i++)
                {
                    itemObj = mList[i];
                    if (itemObj != null)
                    {
                        // The listener is removed before destroying, so a destroyed item no longer
                        // reaches OnFinishFly.
                        itemObj.RemoveEventListener(MailFlyItem.OnFinishFly, OnFinishFly);
                        itemObj.Destroy();
                    }
                }
                mList.Clear();
            }
        }
        private void NextFly(VarStore varStore)
        {
            // Unregisters itself first, then starts the flight of every item created in OnShow.
            API.NextFrame.Remove(NextFly);
            for (int i = 0; i < mList.Count; i++)
            {
                mList[i].Fly();
            }
        }
        private void CreatItem(int count)
        {
            // The clone is parented under the template's parent, placed at a fixed local position
            // with identity rotation and scaled down to a tenth before it is wrapped in a
            // MailFlyItem.
            GameObject tempItem = GameObject.Instantiate<GameObject>(mTempItem);
            tempItem.SetActive(true);
            tempItem.transform.SetParent(mTempItem.transform.parent);
            tempItem.transform.localPosition = new Vector3(351, 145 + 14, 0);
            tempItem.transform.rotation = Quaternion.identity;
            tempItem.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            MailFlyItem item = new MailFlyItem(tempItem, count);
            item.Init();
            item.AddEventListener(MailFlyItem.OnFinishFly, OnFinishFly);
            mList.Add(item);
        }

        /// <summary>
        /// 飞完回调
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnFinishFly(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            count += 1;
            // Only one item is created per show, so the first finished flight makes count 1 and
            // mList.Count 1, and the panel asks to close.
            if (count == mList.Count)
            {
                DispatchEvent(new UIEvent((int)UIEvent.EventType.ClosePanel, null));
            }
        }
    }
    /// <summary>
    /// 邮件飞行单个item
    /// </summary>
    public class MailFlyItem : Civilization.Launch.Event.EventDispatcher
    {
        /// <summary>
        /// 飞行完毕
        /// </summary>
        public const int OnFinishFly = 0x186A2;
        private GameObject mItem;
        private NumText numText;
        private GameObject mEffect;
        /// <summary>
        /// Created with the item and reused by Fly; its finish listener is added for each flight
        /// and removed in OnFlyFinish.
        /// </summary>
        private FlyEffect flyEffect = new FlyEffect();
        public MailFlyItem(GameObject go, int count)
        {
            mItem = go;
            Count = count;
        }
        /// <summary>
        /// 邮件数量
        /// </summary>
        public int Count { get; private set; }
        /// <summary>
        /// 初始化item
        /// </summary>
        public void Init()
        {
            numText = API.UITools.GetChild<NumText>("NumText", mItem);
            mEffect = API.UITools.GetChild("Effect_UI_GetRes", mItem);
            Show();
        }
        private Vector3 GetTargetPos()
        {
            // The target comes from the game config entry under the key built here. Because vec is
            // passed as an out argument, the value returned is whatever TryParseVector3 writes
            // into it.
            Vector3 vec = mItem.transform.position;
            string key = API.StringHelper.StringBuilder(new object[] { "FlyTarget_Mail" });
            var content = API.Text.GetGameConfigString(key);
            API.StringHelper.TryParseVector3(content, out vec);
            return vec;
        }

        /// <summary>
        /// 显示
        /// </summary>
        public void Show()
        {
            // Init calls this, so the number text and the effect start hidden.
            if (numText != null)
            {
                numText.gameObject.SetActive(false);
            }
            if (mEffect != null)
            {
                mEffect.SetActive(false);
            }
        }
        /// <summary>
        /// 销毁
        /// </summary>
        public override void Destroy()
        {
            // Destroys the wrapped GameObject, then runs the base dispatcher teardown.
            GameObject.Destroy(mItem);
            base.Destroy();
        }
        /// <summary>
        /// 飞
        /// </summary>
        public void Fly()
        {
            flyEffect.AddEventListener(FlyEffect.OnFlyFinish, OnFlyFinish);
            // The target position is read at the moment of flying, from the game config.
            flyEffect.CopyItem(mItem, GetTargetPos(), 10);
        }
        private void OnFlyFinish(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            flyEffect.RemoveEventListener(FlyEffect.OnFlyFinish, OnFlyFinish);
            // Hides the original once the effect's flight ends, then raises OnFinishFly for the
            // panel to count.
            mItem.SetActive(false);
            DispatchEvent(new UIEvent(OnFinishFly, null));
        }
    }
}

/*
 * Shows one lottery treasure box in a scroll list. A click dispatches ON_CLICK_ITEM carrying the
 * cell's data, and the reward is revealed once the box animation reaches its key frame. Init finds
 * the CImageAnimation on "Box" or adds one, fills it with eight frames from the "TreasureBox"
 * atlas, pops a pooled HeroItem and hides it, and hooks the box button. SetData decides whether
 * the animation may play and fills the hero item from GeneralInfoService. AnimationFinishedHandler
 * scales the hero item in. Destroy returns the hero item to the pool and removes the listeners
 * that Init added.
 */
using Civilization.Core.UI;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI.Extends;
using Civilization.Core.Event;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Per-cell payload: which trade and slot the box belongs to, whether it has already been
    /// opened, and the reward card id and count shown inside.
    /// </summary>
    public class EquipLotteryCellData
    {
        public int srcTradeID;
        public int slot;
        public bool obtained;
        public string rewardID;
        public int rewardCount;
        /// <summary>
        /// When false, SetData shows the box already at its last frame and keeps the hero item at
        /// zero scale until the key event scales it in.
        /// </summary>
        public bool bShowEquip = true;

        public EquipLotteryCellData(int srcTra, int slo, bool obt, string reward, int rCount)
        {
            srcTradeID = srcTra;
            slot = slo;
            obtained = obt;
            rewardID = reward;
            rewardCount = rCount;
        }
    }

    public class EquipLotteryCell : ScrollCellBase
    {
        /// <summary>
        /// Event id sent up from the cell on a box click; the listener reads the
        /// EquipLotteryCellData at index 0 of the event's VarStore.
        /// </summary>
        public const int ON_CLICK_ITEM = 12344;

        private CImageAnimation mBoxAni;
        private CImage mBoxImg;
        private HeroItem mHeroItem;
        private TweenScale mTweenScale;
        private CButton mBoxBtn;
        private EquipLotteryCellData mItemData;

        private CText mAmount;
        private CText mName;
        private EffectWatcher mBoxEffect;

        public override void Init()
        {
            mBoxImg = GetChild<CImage>("Box");

            // "Box" carries the image, the animation and the button at once; the animation
            // component is added at runtime when the prefab lacks one, so later steps can rely on
            // it.
            mBoxAni = GetChild<CImageAnimation>("Box");
            if (null == mBoxAni)
            {
                var boxGo = GetChild("Box");
                if (null != boxGo)
                {
                    mBoxAni = boxGo.AddComponent<CImageAnimation>();
                }
            }

            if (null != mBoxAni)
            {
                mBoxAni.frameIndex = 0;
                mBoxAni.framerate = 22;
                // The animation plays once (no loop) and raises SPRITE_ANIMATION_EVENT_KEY at the
                // frame set by keyIndex, which drives the reward reveal.
                mBoxAni.loop = false;
                mBoxAni.keyEvent = true;
                mBoxAni.keyIndex = 3;
                mBoxAni.AddEventListener(DispatchEventDefine.SPRITE_ANIMATION_EVENT_KEY, AnimationFinishedHandler);

                var atlas = AtlasManager.Instance.GetAtlas("TreasureBox");
                if (null != atlas)
                {
                    var spList = new List<Sprite>();
                    // Sprites named "10001" through "10008" become frames 0..7 in order; if the
                    // atlas is missing, frames stays as it was.
                    for (int i = 10001; i <= 10008; i++)
                    {
                        spList.Add(atlas.GetSprite(i.ToString()));
                    }
                    mBoxAni.frames = spList.ToArray();
                }
            }

            // The guard keeps a repeated Init from popping a second pooled item.
            if (null == mHeroItem)
            {
                var heroItem = GetChild("HeroItem");
                if (null != heroItem)
                {
                    // Hidden until the animation's key event, so the reward is not visible before
                    // the box opens.
                    mHeroItem = API.CommonUI.PopHeroItem(heroItem.transform);
                    mHeroItem.gameObject.SetActive(false);
                }
            }

            mBoxBtn = GetChild<CButton>("Box");
            if (null != mBoxBtn)
                mBoxBtn.onClick.AddListener(OnClickBox);

            mAmount = GetChild<CText>("HeroItem/Hero/Component/Amount");
            mName = GetChild<CText>("HeroItem/Hero/Component/nameBg/name");
            mBoxEffect = GetChild<EffectWatcher>("GetEffect");
            if (null != mBoxEffect)
            {
                mBoxEffect.gameObject.SetActive(false);
            }
        }


        protected virtual void AnimationFinishedHandler(BubbleEventBase bEvent)
        {
            if (null != mHeroItem)
            {
                // Starting from zero scale and tweening to one over 0.5 s makes the reward pop out
                // of the box.
                mHeroItem.transform.localScale = Vector3.zero;
                TweenScale.Begin(mHeroItem.gameObject, 0.5f, Vector3.one);
                mHeroItem.gameObject.SetActive(true);
            }

            if (null != mBoxEffect)
            {
                mBoxEffect.gameObject.SetActive(true);
            }
        }

        private void OnClickBox()
        {
            // Already opened boxes ignore clicks.
            if (mItemData.obtained) return;

            //播放宝箱动画
            if (null != mBoxAni)
            {
                // Rewinding means the animation starts from its first frame once SetData enables
                // it.
                mBoxAni.frameIndex = 0;
            }

            var varStore = VarStore.CreateVarStore();
            varStore.AddObject(mItemData);
            var eve = new UIEvent(ON_CLICK_ITEM, varStore);
            DispatchEvent(eve);
        }

        /// <summary>
        /// Hands the hero item back through PushHeroItem, because Init took it from PopHeroItem
        /// rather than owning it.
        /// </summary>
        public override void Destroy()
        {
            if (null != mHeroItem)
            {
                API.CommonUI.PushHeroItem(mHeroItem);
                mHeroItem = null;
            }

            if (null != mBoxAni)
            {
                mBoxAni.RemoveEventListeners();
                mBoxAni.Destroy();
                mBoxAni = null;
            }

            if (null != mBoxBtn)
            {
                mBoxBtn.onClick.RemoveListener(OnClickBox);
                mBoxBtn = null;
            }

            base.Destroy();
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            // A value of any other type leaves mItemData null and skips all updates.
            mItemData = value as EquipLotteryCellData;
            if(null != mItemData)
            {
                if (null != mBoxAni)
                {
                    if (mItemData.bShowEquip)
                    {
                        // With bShowEquip the animation is enabled only for an obtained box; an
                        // unopened one stays frozen.
                        mBoxAni.enabled = mItemData.obtained;
                    }
                    else
                    {
                        // Without bShowEquip the box jumps to its final, open frame; enabled still
                        // follows obtained.
                        mBoxAni.frameIndex = mBoxAni.frames.Length - 1;
                        mBoxAni.enabled = mItemData.obtained;
                    }
                }

                if (null != mHeroItem &&  !string.IsNullOrEmpty(mItemData.rewardID))
                {
                    if (!mItemData.bShowEquip)
                    {
                        // Keeps the reward invisible at its slot until AnimationFinishedHandler
                        // tweens it to full size.
                        mHeroItem.transform.localScale = Vector3.zero;
                    }

                    var generalInfoService = API.DataService.Get<GeneralInfoService>();
                    if (null != generalInfoService)
                    {
                        var general = generalInfoService.GetCard(mItemData.rewardID);
                        if (null != general)
                        {
                            // The amount badge shows the lottery's rewardCount rather than the
                            // card's own count.
                            general.nAmount = mItemData.rewardCount;
                            mHeroItem.SetData(general, false, null);
                        }
                    }
                }

                if (null != mName)
                {
                    // The name label is hidden for every reward.
                    mName.gameObject.SetActive(false);
                }
            }
        }
    }
}

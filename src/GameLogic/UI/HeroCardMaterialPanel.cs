/*
 * Shows a single general's card on a panel whose background click closes it. OnStart wires the
 * background button and finds the "card" anchor. OnShow takes the general from slot 0 of the
 * passed store and starts an asynchronous load of the card prefab. When the load completes, the
 * prefab is instantiated under the anchor, given a HeroCardPhoto component and filled with the
 * stored general. OnDestroy unhooks the button and tears down the card.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 英雄卡牌吞材料面板
    /// </summary>
    public class HeroCardMaterialPanel : IPanel
    {
        private Button mBg;
        private HeroCardPhoto mHeroCardPhoto;
        private Transform mRotateHelper;

        private General mGeneral;

        public HeroCardMaterialPanel() : base("HeroCardMaterialPanel", true) { }

        public override void OnStart()
        {
            mBg = GetChild<Button>("Bg");
            mBg.onClick.AddListener(OnClickBgHandler);
            mRotateHelper = GetChild<Transform>("card");
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();

            // This local shadows the field, which is only overwritten when the cast succeeds. On a
            // missing or wrong-typed value the error is logged and no load starts, so any earlier
            // card stays on screen.
            General mGeneral = varStore.GetObject(0) as General;
            if (mGeneral != null)
            {
                this.mGeneral = mGeneral;
                LoadHeroCardPhoto();
            }
            else
            {
                LogHelper.LogError("HeroCardMaterialPanel::OnShow mGeneral is null !");
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (mBg != null)
            {
                mBg.onClick.RemoveListener(OnClickBgHandler);
                mBg = null;
            }
            if (mHeroCardPhoto != null)
            {
                mHeroCardPhoto.Destory();
                mHeroCardPhoto = null;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// 加载英雄卡牌图片
        /// </summary>
        private void LoadHeroCardPhoto()
        {

            // The prefab arrives later through the callback. InitHeroCardPhoto reads mGeneral only
            // at that point, so if OnShow runs again before then, the card shows the newest
            // general.
            Civilization.Core.Helpers.Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.HeroItemPath, "HeroCardPhoto"), OnLoadHeroCardPhotoComplete, null);
        }

        private void OnLoadHeroCardPhotoComplete(Object oAsset, string strFileName, VarStore varStore)
        {
            GameObject go = oAsset as GameObject;
            if (go != null)
            {
                // Each completed load replaces the previous card instead of stacking a second one
                // under the anchor.
                if (mHeroCardPhoto != null)
                {
                    GameObject oldGo = mHeroCardPhoto.gameObject;
                    mHeroCardPhoto.Destory();
                    Object.Destroy(oldGo);
                    mHeroCardPhoto = null;
                }
                GameObject myGo = Helper.Asset.Instantiate(go) as GameObject;
                // After reparenting, the local rotation, position and scale are reset so the card
                // sits exactly on the anchor, whatever transform the prefab carried.
                myGo.transform.SetParent(mRotateHelper);
                myGo.transform.localRotation = Quaternion.identity;
                myGo.transform.localPosition = Vector3.zero;
                myGo.transform.localScale = Vector3.one;
                mHeroCardPhoto = myGo.AddComponent<HeroCardPhoto>();
                InitHeroCardPhoto();
            }
        }

        /// <summary>
        /// Init runs before InitData so the card's own widgets exist before data is written into
        /// them.
        /// </summary>
        private void InitHeroCardPhoto()
        {
            if (mHeroCardPhoto != null)
            {
                mHeroCardPhoto.Init();
                mHeroCardPhoto.InitData(mGeneral, HeroCardPhoto.Type.HERO_CARD_INFO, false);
            }
        }

        /// <summary>
        /// Updates an already created card in place without reloading the prefab. It does nothing
        /// while the load is still pending.
        /// </summary>
        private void SetHeroCardPhotoData(General general)
        {
            if (mHeroCardPhoto != null)
            {
                mHeroCardPhoto.SetData(general, HeroCardPhoto.Type.HERO_CARD_INFO);
            }
        }

        private void OnClickBgHandler()
        {
            // Closing goes through a UI event with no payload instead of hiding the panel
            // directly.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
    }
}

/*
 * Shows a hero the player has just gained, laid out according to a source code passed to OnShow.
 * OnStart caches widgets under "FF/New" and "FF/Old", subscribes to a screen event, and attaches
 * the close handlers only after a one-second timer. OnShow hides both layouts, reads the source
 * and the General, and for most sources starts loading a large hero image.
 * OnLoadHeroRawImageReturn later shows the "New" layout if the load succeeds, or runs the fallback
 * stored in mOnLoadRawImgFailure to show the "Old" card layout. Name, stars and a voice line come
 * from the same General, and OnDestroy removes the listeners and clears the texture.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using Civilization.Launch.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class GetHeroCradPanel : FFBasePanel
    {
        /// <summary>
        /// Where a shown card comes from, as the panel reads it into HeroCardSouce.
        /// </summary>
        public enum CardSourceType
        {
            /// <summary>
            /// Its one member has the same numeric value as HeroCardSouce.RewardGet, so passing it
            /// as the int at VarStore index 0 selects the reward branch in OnShow.
            /// </summary>
            NewHeroCard = HeroCardSouce.RewardGet,
        }

        CText mTile;

        Button mCloseBg;

        HeroCardPhoto mHeroCardPhoto;

        CRawImage mHeroRawImage;

        CText mHeroNameTxt;

        CText mDialogContentTxt;

        LayoutGroup mStarsLayout;

        /// <summary>
        /// Effect in the Old layout, turned on whenever the fallback card is shown (EquipCompound
        /// or a failed image load).
        /// </summary>
        EffectWatcher mOldEffectWatcher;
        /// <summary>
        /// Effect in the New layout, shown only after the large image has loaded.
        /// </summary>
        EffectWatcher mNewGetHeroEffectWatcher;

        TweenScale mExpandEffectTween;

        EffectWatcher mTaskFinishEffect;

        /// <summary>
        /// Roots of the two alternative layouts; OnShow hides both, and only the branch or image
        /// callback that runs later turns one of them on.
        /// </summary>
        GameObject mNewObj, mOldObj;

        /// <summary>
        /// Config entry for the shown hero; its ImgBg gives the name of the large image.
        /// </summary>
        DSuperItemInfo mItemCfgInfo;

        General mGeneral;

        string mCardName;

        /// <summary>
        /// Set from VarStore index 0 in OnShow; it decides the layout, the title, the name rule and
        /// which voice line is shown.
        /// </summary>
        HeroCardSouce mCardSouce;

        public GetHeroCradPanel() : base("GetHeroCradPanel", true) { }

        public override void OnStart()
        {
            base.OnStart();
            // HeroCardPhoto is added at runtime to the Old layout's card node and initialised
            // before any hero data is given to it.
            GameObject objCardFront = GetChild("FF/Old/HeroCardPhoto");
            mHeroCardPhoto = objCardFront.AddComponent<HeroCardPhoto>();
            mHeroCardPhoto.Init();
            mOldEffectWatcher = this.GetChild<EffectWatcher>("FF/Old/Ani_UI_GetHero");
            // Both effects start hidden so they appear only when a later branch turns them on.
            mOldEffectWatcher.gameObject.SetActive(false);
            mNewGetHeroEffectWatcher = this.GetChild<EffectWatcher>("FF/New/GetHeroEffect");
            mNewGetHeroEffectWatcher.gameObject.SetActive(false);
            mTile = this.GetChild<CText>("FF/Old/Image/Text");
            mCloseBg = this.GetChild<Button>("Bg");
            mHeroRawImage = this.GetChild<CRawImage>("FF/New/HeroRawImg");
            mDialogContentTxt = this.GetChild<CText>("FF/New/DialogArea/Dialog/content");
            mHeroNameTxt = this.GetChild<CText>("FF/New/NameArea/Name");
            mStarsLayout = this.GetChild<LayoutGroup>("FF/New/NameArea/HeroStars");
            mNewObj = GetChild("FF/New");
            mOldObj = GetChild("FF/Old");
            mExpandEffectTween = this.GetChild<TweenScale>("FF/New");
            // Removed again in OnDestroy; each event reruns ScreenAdaption.
            API.Event.Add(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            // Applies the size once at start rather than waiting for the first screen event.
            ScreenAdaption();
            if (mExpandEffectTween != null)
            {
                mExpandEffectTween.enabled = true;
            }
            // Because the handlers are attached by this one-second timer, clicks on the background
            // or card during the first second do not close the panel.
            Helper.Timer.CreateNormalTimer("GetHeroCradOnClickBg", 1.0f, DelayAddEventHandler);
        }

        void DelayAddEventHandler(VarStore varStore)
        {
            if (mCloseBg != null)
            {
                mCloseBg.onClick.AddListener(OnClickBg);
            }
            if (mHeroCardPhoto != null)
            {
                mHeroCardPhoto.OnClickPhotoEvent.AddListener(OnCardFrontClickHandler);
            }
        }

        /// <summary>
        /// Card clicks and background clicks both dispatch the same close UIEvent with no payload.
        /// </summary>
        void OnCardFrontClickHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        void OnClickBg()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Expects the source as an int at index 0 and, for every source the switch handles, a
        /// General at index 1.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);

            mCardSouce = (HeroCardSouce)varStore.GetInt(0);
            API.Sound.PlayUIAudio("UI_Hero_GetHero");
            if (mTile != null)
            {
                // Called without a HeroInfo, so for PubRecruit GetTileString returns its default
                // text.
                mTile.text = GetTileString();
            }
            // Both layouts start hidden; the switch below or the image callback decides which one
            // appears.
            if (mOldObj != null)
            {
                mOldObj.SetActive(false);
            }
            if (mNewObj != null)
            {
                mNewObj.SetActive(false);
            }
            switch (mCardSouce)
            {
                case HeroCardSouce.HeroUpgradeStage:
                    mGeneral = varStore.GetObject(1) as General;
                    // Kept in a field because the image load finishes later in
                    // OnLoadHeroRawImageReturn; on failure this lambda fills the Old card as
                    // PUB_RECRUIT and shows its effect.
                    mOnLoadRawImgFailure = () =>
                    {
                        this.mHeroCardPhoto.InitData(this.mGeneral, HeroCardPhoto.Type.PUB_RECRUIT, false);
                        this.mOldEffectWatcher.gameObject.SetActive(true);
                    };
                    if (mHeroRawImage != null)
                    {
                        mItemCfgInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(mGeneral.strID);
                        // The large image name is ImgBg with "_2048" appended, loaded from
                        // Hero2048PhotoPath; the load result goes to OnLoadHeroRawImageReturn.
                        string spriteName = API.StringHelper.StringBuilder(mItemCfgInfo.ImgBg, "_2048");
                        API.UITools.SetRawImage(mHeroRawImage, ResourceDefine.Hero2048PhotoPath, spriteName, "default", false, OnLoadHeroRawImageReturn);
                    }
                    break;
                case HeroCardSouce.PubRecruit:
                    mGeneral = varStore.GetObject(1) as General;
                    mOnLoadRawImgFailure = () =>
                    {
                        this.mHeroCardPhoto.InitData(this.mGeneral, HeroCardPhoto.Type.PUB_RECRUIT, false);
                        this.mOldEffectWatcher.gameObject.SetActive(true);
                    };
                    if (mHeroRawImage != null)
                    {
                        mItemCfgInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(mGeneral.strID);

                        string spriteName = API.StringHelper.StringBuilder(mItemCfgInfo.ImgBg, "_2048");
                        API.UITools.SetRawImage(mHeroRawImage, ResourceDefine.Hero2048PhotoPath, spriteName, "default", false, OnLoadHeroRawImageReturn);
                    }
                    break;
                case HeroCardSouce.Fragment:
                case HeroCardSouce.HeroEvo:
                    mGeneral = varStore.GetObject(1) as General;
                    mOnLoadRawImgFailure = () =>
                    {
                        this.mHeroCardPhoto.InitData(this.mGeneral, HeroCardPhoto.Type.PUB_RECRUIT, false);
                        this.mOldEffectWatcher.gameObject.SetActive(true);
                    };
                    if (mHeroRawImage != null)
                    {
                        mItemCfgInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(mGeneral.strID);
                        string spriteName = API.StringHelper.StringBuilder(mItemCfgInfo.ImgBg, "_2048");
                        API.UITools.SetRawImage(mHeroRawImage, ResourceDefine.Hero2048PhotoPath, spriteName, "default", false, OnLoadHeroRawImageReturn);
                    }
                    break;
                case HeroCardSouce.RewardGet:
                case HeroCardSouce.MailGet:
                    mGeneral = varStore.GetObject(1) as General;
                    mOnLoadRawImgFailure = () =>
                    {
                        // Reward and mail sources fill the fallback card as HERO_CARD_INFO, while
                        // the other image branches use PUB_RECRUIT.
                        this.mHeroCardPhoto.InitData(this.mGeneral, HeroCardPhoto.Type.HERO_CARD_INFO, false);
                        this.mOldEffectWatcher.gameObject.SetActive(true);
                    };
                    if (mHeroRawImage != null)
                    {
                        mItemCfgInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(mGeneral.strID);
                        // If the hero has no config entry, no image load starts, so neither layout
                        // is turned on for this source.
                        if (mItemCfgInfo != null)
                        {
                            string spriteName = API.StringHelper.StringBuilder(mItemCfgInfo.ImgBg,"_2048");
                            API.UITools.SetRawImage(mHeroRawImage, ResourceDefine.Hero2048PhotoPath, spriteName, "default", false, OnLoadHeroRawImageReturn);
                        }
                    }
                    break;
                case HeroCardSouce.EquipCompound:
                    // Equipment compounds skip the large image and show the Old layout directly,
                    // with the card filled as EQUIP.
                    if (mOldObj != null)
                    {
                        mOldObj.SetActive(true);
                    }
                    mOldEffectWatcher.gameObject.SetActive(true);
                    mGeneral = varStore.GetObject(1) as General;
                    mHeroCardPhoto.InitData(mGeneral, HeroCardPhoto.Type.EQUIP, false);
                    break;
            }
            switch (mCardSouce)
            {
                case HeroCardSouce.Fragment:
                    if (mGeneral != null)
                    {
                        string strName = API.Text.GetNameString(mGeneral.strID);
                        string upgradeName = API.Text.GetNameString("Upgrade3001");
                        // For fragments, when the localised name contains the "Upgrade3001" text
                        // and is at most one character longer than it, the picture's name is put
                        // in front; e.g. upgrade text of length 4 and a name of length 5 passes (5
                        // < 6) and becomes picName + strName.
                        if (strName.Contains(upgradeName) && strName.Length < upgradeName.Length + 2)
                        {
                            string picName = API.Text.GetNameString(mGeneral.strPicID);
                            strName = API.StringHelper.StringBuilder(picName, strName);
                        }
                        mCardName = strName;
                    }
                    break;
                default:
                    if (mGeneral != null)
                    {
                        mCardName = API.Text.GetNameString(mGeneral.strID);
                    }
                    break;
            }
            // The label is not set when the looked-up name equals the hero's ID.
            if (mHeroNameTxt != null && !string.IsNullOrEmpty(mCardName)
                && mCardName != mGeneral.strID)
            {
                mHeroNameTxt.text = mCardName;
            }

            // Heroes with nColor 5 or higher on this one channel also trigger the SDK review
            // prompt.
            if (mGeneral != null && mGeneral.nColor >= 5 && Config.strChannelUniqueName.Equals("android_northAGoogle"))
            {
                Helper.Sdk.Abroad.OnShowReview();
            }
            // Stars are drawn from the hero's colour, stage and card type.
            HeroManager.Instance.SetHereStar(mStarsLayout, mGeneral.nColor, mGeneral.nStage, mGeneral.nCardType);
            var voiceCfgTable = API.Serial.GetXmlSerializer<DHeroVoiceSer>(string.Empty);
            if (voiceCfgTable != null && mGeneral != null)
            {
                // The voice entry is looked up by hero ID first, then by picture ID.
                var voiceInfo = voiceCfgTable.GetByID(mGeneral.strID);
                if (voiceInfo == null)
                {
                    voiceInfo = voiceCfgTable.GetByID(mGeneral.strPicID);
                }
                if (mDialogContentTxt != null && voiceInfo != null)
                {
                    // Evolution shows EvoVoice, stage upgrade shows UpStageVoice, and every other
                    // source shows GetVoice.
                    switch (mCardSouce)
                    {
                        case HeroCardSouce.HeroEvo:
                            mDialogContentTxt.text = API.Text.GetUIString(voiceInfo.EvoVoice);
                            break;
                        case HeroCardSouce.HeroUpgradeStage:
                            mDialogContentTxt.text = API.Text.GetUIString(voiceInfo.UpStageVoice);
                            break;
                        default:
                            mDialogContentTxt.text = API.Text.GetUIString(voiceInfo.GetVoice);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Callback from SetRawImage; isLoad false means the large image did not load, so the Old
        /// layout and the source-specific fallback are used instead.
        /// </summary>
        private void OnLoadHeroRawImageReturn(bool isLoad, VarStore varStore)
        {
            if (!isLoad)
            {
                if (mOldObj != null)
                {
                    mOldObj.SetActive(true);
                }
                if (mOnLoadRawImgFailure != null)
                {
                    mOnLoadRawImgFailure();
                }
                return;
            }
            if (mNewObj != null)
            {
                mNewObj.SetActive(true);
            }
            mNewGetHeroEffectWatcher.ResetEffect();
            mNewGetHeroEffectWatcher.gameObject.SetActive(true);
            if (mHeroRawImage != null)
            {
                // A white tint leaves the loaded texture's colours unchanged.
                mHeroRawImage.color = Color.white;
                mHeroRawImage.gameObject.SetActive(true);
            }
            return;
        }

        /// <summary>
        /// Returns the title text for mCardSouce; heroinfo matters only for PubRecruit, and sources
        /// not listed here, such as HeroUpgradeStage, get an empty string.
        /// </summary>
        private string GetTileString(HeroInfo heroinfo = null)
        {
            switch (mCardSouce)
            {
                case HeroCardSouce.PubRecruit:
                    if (heroinfo != null)
                    {
                        switch ((HeroManager.Card_Type)heroinfo.ItemType)
                        {
                            case HeroManager.Card_Type.HeroCard:
                            case HeroManager.Card_Type.HeroUp:
                                // When the service is running, whether the hero was owned before
                                // picks between two texts; otherwise a fixed text is used.
                                if (API.DataService.StateRunning<GeneralInfoService>())
                                {
                                    bool isHad = API.DataService.Get<GeneralInfoService>().IsHadByIDByOldHistory(heroinfo.ID);
                                    return isHad ? API.Text.GetUIString("UIHeroCardSouce008") : API.Text.GetUIString("UIHeroCardSouce001");
                                }
                                return API.Text.GetUIString("UIHeroCardSouce001");
                            case HeroManager.Card_Type.SoldierUp:
                                if (API.DataService.StateRunning<GeneralInfoService>())
                                {
                                    bool isHad = API.DataService.Get<GeneralInfoService>().IsHadByIDByOldHistory(heroinfo.ID);
                                    return isHad ? API.Text.GetUIString("UIHeroCardSouce007") : API.Text.GetUIString("UIHeroCardSouce006");
                                }
                                // Without the service, SoldierUp falls back to the same text as
                                // its owned case.
                                return API.Text.GetUIString("UIHeroCardSouce007");
                        }
                    }
                    return API.Text.GetUIString("UIHeroCardSouce001");
                case HeroCardSouce.RewardGet:
                    return API.Text.GetUIString("UIHeroCardSouce002");
                case HeroCardSouce.MailGet:
                    return API.Text.GetUIString("UIHeroCardSouce003");
                case HeroCardSouce.Fragment:
                    return API.Text.GetUIString("UIHeroCardSouce004");
                case HeroCardSouce.HeroEvo:
                    return API.Text.GetUIString("UIHeroCardSouce005");
                case HeroCardSouce.EquipCompound:
                    return API.Text.GetUIString("UIHeroCardSouce004");
            }
            return string.Empty;
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes the handlers added by the timer and the screen event from OnStart, destroys the
        /// card and clears the hero texture before the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            if (mCloseBg != null)
            {
                mCloseBg.onClick.RemoveListener(OnClickBg);
                mCloseBg = null;
            }
            if(mHeroCardPhoto != null)
            {
                mHeroCardPhoto.OnClickPhotoEvent.RemoveListener(OnCardFrontClickHandler);
                mHeroCardPhoto.Destory();
                mHeroCardPhoto = null;
            }
            mOnLoadRawImgFailure = null;
            ReleaseHeroTex();
            API.Event.Remove(EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            base.OnDestroy();
        }

        void ReleaseHeroTex()
        {
            if (mHeroRawImage != null)
            {
                // Drops the texture reference only; the widget itself stays.
                mHeroRawImage.texture = null;
            }
        }

        void OnScreenChanged(ObjectEvent oEvent)
        {
            ScreenAdaption();
        }

        /// <summary>
        /// Keeps the height at 720 and sets the width from the aspect ratio clamped between 16:9
        /// and 2:1; e.g. 2400x1080 (2.22) gives 1440x720, and 1024x768 (1.33) gives 1280x720;
        /// mFFRectTrans comes from the base panel.
        /// </summary>
        void ScreenAdaption()
        {
            if (mFFRectTrans == null)
            {
                return;
            }
            float ratio = (float)Screen.width / (float)Screen.height;
            ratio = Mathf.Clamp(ratio, 1.7777778f, 2.0f);
            mFFRectTrans.sizeDelta = new Vector2(ratio * 720.0f, 720.0f);
        }

        /// <summary>
        /// Signature of the per-source fallback that OnShow stores and OnLoadHeroRawImageReturn
        /// runs when the image fails to load.
        /// </summary>
        private delegate void OnLoadRawImgFailure();

        private OnLoadRawImgFailure mOnLoadRawImgFailure;
    }
}

/*
 * Shows one hero card behind a short reveal effect. OnStart wires the card photo, the effect, the
 * title text and the background button. OnShow resolves the hero from a VarStore id, fills the
 * card, hides it and turns the effect on. A timer named "EffectPlayed" then reveals the card after
 * 1.35 seconds; that name is destroyed before it is recreated in OnShow, and again in the callback
 * and in OnDestroy, so this code leaves at most one pending. A click on the card or on the
 * background dispatches a UIEVENT_CLOSE UIEvent to the panel's listeners.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.UI.Extends;
using Civilization.Launch.Event;




namespace Civilization.GameLogic.UI
{
    public class ShowHeroCardPanel : IPanel
    {
        private Button mCloseBg;
        private HeroCardPhoto heroCardPhoto;
        private EffectWatcher watcher;
        private CText mTile;
        /// <summary>
        /// Set only when the OnShow lookup succeeds, so a failed lookup leaves the previous hero
        /// and card data in place.
        /// </summary>
        private HeroInfo mHeroInfo;
        /// <summary>
        /// Read by GetTileString to choose which source title the card shows.
        /// </summary>
        private HeroCardSouce cardSouce;

    public ShowHeroCardPanel() : base("ShowHeroCardPanel", true)
    {
      
    }

    public override void OnStart()
    {

        GameObject cardPhotoGo = GetChild("HeroCardPhoto");
       
            // A new HeroCardPhoto is added on each OnStart, and Init must run before OnShow calls
            // InitData on it.
            heroCardPhoto = cardPhotoGo.AddComponent<HeroCardPhoto>();
           
          



        heroCardPhoto.Init();

        watcher = GetChild<EffectWatcher>("Ani_UI_GetHero");

        // The reveal effect starts hidden; each OnShow turns it on.
        watcher.gameObject.SetActive(false);

        mTile = GetChild<CText>("Image/Text");

        mCloseBg = GetChild<Button>("Bg");

        heroCardPhoto.OnClickPhotoEvent.AddListener(OnCardFrontClickHandler);

        // The background button is optional; OnDestroy applies the same null check before removing
        // the listener.
        if (mCloseBg != null) mCloseBg.onClick.AddListener(OnClickBg);
    }
        private void OnCardFrontClickHandler()
        {
            // Asks the panel's listeners to close it, with no payload; OnClickBg sends the same
            // request.
            this.DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
        private void OnClickBg()
        {
            this.DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
        public override void OnShow(VarStore varStore = null)
        {
            // Slot 0 must hold the hero id. Slot 1, when present, holds the count; otherwise the
            // count stays 1.
            string strHeroId = varStore.GetString(0);

            int nCount = 1;
            if (varStore.GetCount() > 1)
            {
                nCount = varStore.GetInt(1);
            }

            HeroSerializer heroService = API.Serial.GetSerializer<HeroSerializer>();
            if (heroService != null)
            {
                // Ids may arrive without the prefix: "101" becomes "Hero101", while any id already
                // containing "Hero" anywhere is left unchanged.
                if (!strHeroId.Contains("Hero"))
                {
                    strHeroId = string.Concat("Hero", strHeroId);
                }
                HeroInfo info = heroService.GetHeroInfoByHeroId(strHeroId);
                if (info != null)
                {
                    mHeroInfo = info;
                    heroCardPhoto.InitData(new Civilization.GameLogic.ServerData.General(mHeroInfo, true, nCount), HeroCardPhoto.Type.PUB_RECRUIT);
                }
            }

            // The card is hidden while the effect plays; OnEffectPlay shows it when the timer
            // fires.
            heroCardPhoto.gameObject.SetActive(false);

            watcher.gameObject.SetActive(true);

            // Called with no hero, so a PubRecruit source resolves to UIHeroCardSouce001 rather
            // than the item-type branches.
            mTile.text = GetTileString();

            // Removing a pending timer first restarts the 1.35 s delay when the panel is reshown
            // before the earlier reveal, instead of leaving two timers with one name.
            if (Helper.Timer.IsHaveTimer("EffectPlayed"))
            {
                Helper.Timer.DestroyTimer("EffectPlayed");
            }

            Helper.Timer.CreateNormalTimer("EffectPlayed", 1.35f, OnEffectPlay);

            base.OnShow();
        }

        /// <summary>
        /// Reveals the card and drops the named timer, so a later OnShow or OnDestroy finds none
        /// pending.
        /// </summary>
        private void OnEffectPlay(VarStore varStore)
        {
            heroCardPhoto.gameObject.SetActive(true);
            if (Helper.Timer.IsHaveTimer("EffectPlayed"))
            {
                Helper.Timer.DestroyTimer("EffectPlayed");
            }
        }

        private string GetTileString(HeroInfo heroinfo = null)
        {
            // PubRecruit with a HeroCard or HeroUp item gives 008 when the running
            // GeneralInfoService reports the id in old history, else 001. SoldierUp gives 007 or
            // 006 by the same check, and 007 when the service is not running. Other item types or
            // a null hero give 001. Sources not listed give an empty string.
            switch (cardSouce)
            {
                case HeroCardSouce.PubRecruit:// 公共招募
                    if (heroinfo != null)
                    {
                        switch ((HeroManager.Card_Type)heroinfo.ItemType)
                        {
                            case HeroManager.Card_Type.HeroCard:
                            case HeroManager.Card_Type.HeroUp:
                                if (API.DataService.StateRunning<GeneralInfoService>())
                                {
                                    if(API.DataService.Get<GeneralInfoService>().IsHadByIDByOldHistory(heroinfo.ID))
                                        return API.Text.GetUIString("UIHeroCardSouce008");
                                    else
                                        return API.Text.GetUIString("UIHeroCardSouce001");
                                }
                                else
                                    return API.Text.GetUIString("UIHeroCardSouce001");
                            case HeroManager.Card_Type.SoldierUp:
                                if (API.DataService.StateRunning<GeneralInfoService>())
                                {
                                    if(API.DataService.Get<GeneralInfoService>().IsHadByIDByOldHistory(heroinfo.ID))
                                        return API.Text.GetUIString("UIHeroCardSouce007");
                                    else
                                        return API.Text.GetUIString("UIHeroCardSouce006");
                                }
                                else
                                    return API.Text.GetUIString("UIHeroCardSouce007");
                            default:
                                break;
                        }
                    }
                    return API.Text.GetUIString("UIHeroCardSouce001");
                case HeroCardSouce.RewardGet: // 战报获得
                    return API.Text.GetUIString("UIHeroCardSouce002");
                case HeroCardSouce.MailGet: // 邮件获得
                    return API.Text.GetUIString("UIHeroCardSouce003");
                case HeroCardSouce.Fragment: // 碎片合成
                    return API.Text.GetUIString("UIHeroCardSouce004");
                case HeroCardSouce.HeroEvo: // 卡牌进化
                    return API.Text.GetUIString("UIHeroCardSouce005");
                default:
                    return string.Empty;

            }
        }
        
        public override void OnHide()
        {
            base.OnHide();
            
        }

        public override void OnDestroy()
        {
            // Teardown order is: the pending reveal timer, the background listener, then the card
            // photo listener before its Destory. After that, no callback reaches this panel once
            // base.OnDestroy runs.
            if (Helper.Timer.IsHaveTimer("EffectPlayed"))
            {
                Helper.Timer.DestroyTimer("EffectPlayed");
            }

            if (mCloseBg != null)
            {
                mCloseBg.onClick.RemoveListener(OnClickBg);
                mCloseBg = null;
            }

            mHeroInfo = null;
            if(heroCardPhoto != null)
            {
                heroCardPhoto.OnClickPhotoEvent.RemoveListener(OnCardFrontClickHandler);
                heroCardPhoto.Destory();
                heroCardPhoto = null;
            }
            base.OnDestroy();
        }
    }
}

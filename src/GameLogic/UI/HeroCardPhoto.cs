/*
 * Draws a hero or soldier card from data. Init finds the child widgets by path and hooks the photo
 * button. SetData, which InitData forwards to, then fills the portrait, level, soldier icon,
 * names, stars, frame and rarity effect from a General. SetSoldierData fills the same card from
 * soldier-upgrade data instead. The Type argument matters only for EQUIP, which changes the
 * portrait source, and PUB_RECRUIT, which changes the name rule. Clicks on the photo are forwarded
 * to OnClickPhotoEvent for outside listeners. Init must run before the setters, because they skip
 * work when widgets are missing.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using UnityEngine;
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Define;
using Civilization.Core.Var;

namespace Civilization.GameLogic.UI
{
    public class HeroCardPhoto : MonoBehaviour
    {
        /// <summary>
        /// Display modes for the card. NONE is -1 and the other values count up from 0 in the order
        /// listed.
        /// </summary>
        public enum Type
        {
            HERO_CARD_INFO = 0,
            PUB_RECRUIT,
            ILLUSTRATED,
            NPCCARD,
            EQUIP,
            LEARN_SOLDIER,
            CARD,
            HASGET,
            HERO_LIST,
            ALLMY,
            NONE = -1,
        }

        /// <summary>
        /// A parameterless UnityEvent subclass, so the click event has a concrete type.
        /// </summary>
        [SerializeField]
        public class OnClickPhoto : UnityEvent
        {
        }

        /// <summary>
        /// Created with the component and exposed through a getter only, so callers add listeners
        /// but can't replace the event.
        /// </summary>
        OnClickPhoto mOnClickPhotoEvent = new OnClickPhoto();
        public OnClickPhoto OnClickPhotoEvent { get { return mOnClickPhotoEvent; } }

        private CPhotoImage mPhoto;
        private CRawImage mRawImg;
        private Button mButton;
        private CImage mFrame;
        private RawImage mSuitFrame;
        private CText mSuitName;
        private CText mHeroName;
        private CText mLvl;
        private CText mCost;
        private CText mPower;
        private CImage mSodierType;
        private GameObject mEffect;
        private HorizontalLayoutGroup mStarLayout;
        private GameObject mHeroNameParent;
        private SoldierSubTypeLvSerializer mSodierTypeSerial;
        const string CARD_INFO_FRAME = "UI_CARD_CARDFRAME";
        const string CARD_INFO_NAMEFRAME = "UI_CARD_CARDNAME";

        private General mGeneral;
        private GameObject mEffectFour;
        private GameObject mEffectFive;
        private GameObject mEffectSix;
        const string FRAME_COLOR_3_NAME = "Gold";
        const string FRAME_COLOR_4_NAME = "Silvery";
        const string FRAME_COLOR_5_NAME = "Platinum";

        /// <summary>
        /// Looks up the RectTransform on every access rather than caching it.
        /// </summary>
        public RectTransform RectTrans
        {
            get
            {
                return gameObject.GetComponent<RectTransform>();
            }
        }

        /// <summary>
        /// The "Photo" child is fetched twice, once as the image and once as the button that raises
        /// clicks. The soldier-type serializer is fetched once here and reused by SetData.
        /// </summary>
        public void Init()
        {
            mPhoto = API.UITools.GetChild<CPhotoImage>("Photo", gameObject);
            mRawImg = API.UITools.GetChild<CRawImage>("ItemPic", gameObject);
            mButton = API.UITools.GetChild<Button>("Photo", gameObject);
            if (mButton != null)
            {
                mButton.onClick.AddListener(OnClickHeroCard);
            }
            mFrame = API.UITools.GetChild<CImage>("Frame", gameObject);
            mSuitFrame = API.UITools.GetChild<RawImage>("namesuitbg", gameObject);
            mSuitName = API.UITools.GetChild<CText>("namesuitbg/name", gameObject);
            mHeroName = API.UITools.GetChild<CText>("nameBg/name", gameObject);
            mLvl = API.UITools.GetChild<CText>("lvlbg/level", gameObject);
            mCost = API.UITools.GetChild<CText>("Cost", gameObject);
            mPower = API.UITools.GetChild<CText>("power", gameObject);
            mSodierType = API.UITools.GetChild<CImage>("soldierIcon", gameObject);
            mStarLayout = API.UITools.GetChild<HorizontalLayoutGroup>("stars", gameObject);
            mHeroNameParent = API.UITools.GetChild("nameBg", gameObject);
            mSodierTypeSerial = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            mEffect = API.UITools.GetChild("Effect", gameObject);
            // Effect children named 4, 5 and 6 are the rarity effects that ShowHeroEffect switches
            // on and off.
            mEffectFour = API.UITools.GetChild("Effect/4", gameObject);
            mEffectFive = API.UITools.GetChild("Effect/5", gameObject);
            mEffectSix = API.UITools.GetChild("Effect/6", gameObject);
        }

        /// <summary>
        /// Returns without changes if the general or the photo, level, soldier-icon or suit-name
        /// widget is missing. Otherwise it keeps the general in mGeneral for SetHeroStageLevel and
        /// ShowHeroEffect.
        /// </summary>
        public void SetData(General general, Type type = Type.HERO_CARD_INFO)
        {
            if (general == null || mPhoto == null || mLvl == null || mSodierType == null || mSuitName == null)
            {
                return;
            }
            mGeneral = general;
            // EQUIP draws the hero art into the item-icon raw image and leaves the photo alone.
            // Every other type loads the photo and hides the raw image.
            if (type == Type.EQUIP)
            {
                if (mRawImg != null)
                {
                    API.UITools.SetRawImage(mRawImg, ResourceDefine.ItemIcon, API.UITools.GetHeroPath(general.strID));
                    mRawImg.gameObject.SetActive(true);
                }
            }
            else
            {
                if (mPhoto != null)
                {
                    mPhoto.SetTexture(API.UITools.GetHeroPath(general.strID));
                }
                if (mRawImg != null)
                {
                    mRawImg.gameObject.SetActive(false);
                }
            }
            // 卡牌等级
            if (general.nLevel == 0)
            {
                // A level of 0 hides the label. Any other level is formatted through the
                // HeroCardInfoPanel_Level string.
                mLvl.gameObject.SetActive(false);
            }
            else
            {
                mLvl.gameObject.SetActive(true);
                mLvl.text = API.Text.GetUIString("HeroCardInfoPanel_Level", general.nLevel);
            }
            // 卡牌兵种
            if (mGeneral.nCardType == HeroManager.Card_Type.HeroCard
                || mGeneral.nCardType == HeroManager.Card_Type.HeroUp
                || mGeneral.nCardType == HeroManager.Card_Type.SoldierUp)
            {
                // Hero cards, hero upgrades and soldier upgrades use the icon for the general's
                // soldier level type. Other card kinds show the "Item" sprite.
                mSodierType.ChangeSprite(mSodierTypeSerial.GetSoldierIcon(general.nSoldierLvType));
            }
            else
            {
                mSodierType.ChangeSprite("Item");
            }
            string heroname = string.Empty;
            // Returns the evolve-card name and fills heroname through the ref. The switch picks
            // which of the two goes into the suit label, and soldier upgrades add a soldier-type
            // suffix to the hero name.
            var name = HeroManager.Instance.GetEvoCardName(general.strID, ref heroname);
            switch (general.nCardType)
            {
                case Civilization.GameLogic.Service.HeroManager.Card_Type.EvolveCard:
                    // 显示名称
                    mSuitName.text = name;
                    break;
                case Civilization.GameLogic.Service.HeroManager.Card_Type.HeroCard:
                    // 显示英雄
                    mSuitName.text = heroname;
                    break;
                case Civilization.GameLogic.Service.HeroManager.Card_Type.SoldierUp:
                    mSuitName.text = heroname + "(" + API.Text.GetUIString("HeroCardInfoPanel_SoilderType") + ")";
                    break;
                default:
                    mSuitName.text = heroname;
                    break;
            }
            // An empty name, or one that just echoes the id back, means there is no display name,
            // so the name plate is hidden.
            var hero = API.Text.GetNameString(general.strID);
            if (string.IsNullOrEmpty(hero) || general.strID == hero)
            {
                mHeroNameParent.SetActive(false);
            }
            else
            {
                mHeroNameParent.SetActive(true);
                // PUB_RECRUIT特殊处理
                if (type == Type.PUB_RECRUIT && general.nCardType == Civilization.GameLogic.Service.HeroManager.Card_Type.SoldierUp)
                {
                    // In the recruit view, a soldier-upgrade card shows the real name only when
                    // its card record's ActiveState is 2. With no record it shows the unlock
                    // prompt, and any other state leaves the label as it was.
                    var hc = Civilization.GameLogic.API.DataService.Get<GeneralInfoService>().GetHisCardID(general.strID);
                    if (hc != null)
                    {
                        if (hc.ActiveState == 2)
                        {
                            mHeroName.text = API.Text.GetNameString(general.strID);
                        }
                    }
                    else
                    {
                        mHeroName.text = API.Text.GetUIString("UISoldierTypeUnLock");
                    }
                }
                else
                {
                    mHeroName.text = API.Text.GetNameString(general.strID);
                }
            }

            // Stars depend on colour, stage and card type. The frame and effects are then chosen
            // from the colour.
            HeroManager.Instance.SetHereStar(mStarLayout, general.nColor, general.nStage, general.nCardType);
            SetHeroFrame(general.nColor);
            ShowHeroEffect(general);
        }


        /// <summary>
        /// 部队升级卡片数据填充
        /// </summary>
        public void SetSoldierData(SoldierLvTypeInfo soldierLvTypeInfo)
        {
            // Each widget is guarded separately, so missing parts are skipped. The name comes from
            // the consume item and the photo from "SoldierUpgrade" plus the subtype. mGeneral is
            // not changed.
            if (mHeroName != null)
            {
                var name = API.Text.GetNameString(soldierLvTypeInfo.ConsumeItem);
                mHeroName.text = name;
            }
            if (mLvl != null)
            {
                mLvl.gameObject.SetActive(true);
                mLvl.text = soldierLvTypeInfo.Level.ToString();
            }
            if (mPhoto != null)
            {
                mPhoto.SetTexture(API.StringHelper.StringBuilder("SoldierUpgrade", soldierLvTypeInfo.SubType));
            }
            if (mSodierType != null)
            {
                // Fetches the serializer again instead of using mSodierTypeSerial.
                var serial = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
                if (serial != null)
                {
                    mSodierType.ChangeSprite(serial.GetSoldierIcon(soldierLvTypeInfo.SoldierLvType));
                    // Resizes the icon to its sprite's native size, which SetData doesn't do.
                    mSodierType.SetNativeSize();
                }
            }
            // 颜色
            SetHeroFrame(soldierLvTypeInfo.Color);
            //stars
            HeroManager.Instance.SetHereStar(mStarLayout, soldierLvTypeInfo.Color, 0, HeroManager.Card_Type.HeroCard);
        }

        /// <summary>
        /// A null general is logged as an error, and SetData then returns without touching the
        /// card.
        /// </summary>
        public void InitData(General general, Type type = Type.HERO_CARD_INFO, bool showSoldierType = false)
        {
            if (general == null)
            {
                Debug.LogError("general is null ");
            }
            SetData(general, type);
        }

        /// <summary>
        /// Builds the sprite name from the colour. For example, colour 5 selects "HeroFrame_5".
        /// </summary>
        private void SetHeroFrame(int nColor)
        {
            if (mFrame != null)
            {
                mFrame.ChangeSprite(API.StringHelper.StringBuilder("HeroFrame_", nColor));
            }
        }

        private void OnClickHeroCard()
        {
            if (OnClickPhotoEvent != null)
            {
                OnClickPhotoEvent.Invoke();
            }
        }

        /// <summary>
        /// Removes the click listener and drops widget references. After this, SetData returns
        /// early because mPhoto is null, so Init has to run again before the card is reused.
        /// </summary>
        public void Destory()
        {
            if (mButton != null)
            {
                mButton.onClick.RemoveListener(OnClickHeroCard);
                mButton = null;
            }
            mPower = null;
            mPhoto = null;
            mSuitFrame = null;
            mFrame = null;
            mSuitName = null;
            mHeroName = null;
            mLvl = null;
            mCost = null;
            mSodierType = null;
            mStarLayout = null;
            mHeroNameParent = null;
            if (mSodierTypeSerial != null)
            {
                mSodierTypeSerial = null;
            }
        }

        /// <summary>
        /// Redraws only the stars for the general last set by SetData, using a new stage and card
        /// type. It does nothing before SetData has stored a general.
        /// </summary>
        public void SetHeroStageLevel(HeroManager.Card_Type cardType, int stageLv)
        {
            if (mGeneral != null)
            {
                HeroManager.Instance.SetHereStar(mStarLayout, mGeneral.nColor, stageLv, cardType);
            }
        }

        #region 英雄特效
        /// <summary>
        /// 显示英雄特效
        /// </summary>
        protected void ShowHeroEffect(General general)
        {
            // All three effect objects are required; if any is missing, the effects are left
            // untouched.
            if (general == null || mEffectFour == null || mEffectFive == null || mEffectSix == null)
            {
                return;
            }
            if (general.nCardType == global::Civilization.GameLogic.Service.HeroManager.Card_Type.HeroCard ||
                mGeneral.nCardType == global::Civilization.GameLogic.Service.HeroManager.Card_Type.HeroUp)
            {
                // Colour selects one effect. Colour 3 shows none, 4 shows the first, 5 depends on
                // the hero data and 6 shows the third. Any other colour leaves the effects as they
                // were.
                switch (general.nColor)
                {
                    case 3:
                        mEffectFour.SetActive(false);
                        mEffectFive.SetActive(false);
                        mEffectSix.SetActive(false);
                        break;
                    case 4:
                        mEffectFive.SetActive(false);
                        mEffectFour.SetActive(true);
                        mEffectSix.SetActive(false);
                        break;
                    case 5:
                        mEffectFour.SetActive(false);
                        // For colour 5, a hero record with LegalPoint set chooses by SuperCard: 0
                        // shows effect 5, 1 shows effect 6 and any other value hides both. Without
                        // such a record, effect 5 is shown.
                        var heroserial = API.Serial.GetSerializer<HeroSerializer>();
                        if (heroserial != null)
                        {
                            var info = heroserial.GetHeroInfoByHeroId(mGeneral.strID);
                            if (info != null && info.LegalPoint != null)
                            {
                                mEffectFive.SetActive(info.SuperCard == 0);
                                mEffectSix.SetActive(info.SuperCard == 1);
                                break;
                            }
                        }
                        mEffectFive.SetActive(true);
                        mEffectSix.SetActive(false);
                        break;
                    case 6:
                        mEffectFive.SetActive(false);
                        mEffectFour.SetActive(false);
                        mEffectSix.SetActive(true);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Any other card kind hides all three effects.
                mEffectFour.SetActive(false);
                mEffectFive.SetActive(false);
                mEffectSix.SetActive(false);
            }
        }
        #endregion
    }
}

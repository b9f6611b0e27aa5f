/*
 * Binds one item, hero card, talent or reward entry to a Unity UI cell and shows its icon, name,
 * count, quality effect and, for heroes, optional stars. Init looks up every child component by
 * fixed paths under "item" and "Camp" and wires the button, and it runs on each OnEnable.
 * SetData(object) passes the data by runtime type to typed overloads. Most overloads first try the
 * super-item table through SetData(string, int) and fall back to their own image and name setup.
 * The SetImage variants pick the raw image, a photo image revealed by OnLoadedPhotoImageCallBack
 * once loaded, or an asynchronously instantiated talent icon. mstrObjID, mDataObj and mObjCount
 * keep the last bound item, and OnShowPropDetail reads them to choose a detail panel when the cell
 * is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Var;
using UnityEngine.UI.Extends;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Define;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Model;

namespace Civilization.GameLogic.UI
{
    public class PropItemBase : MonoBehaviour
    {
        /// <summary>
        /// ID of the last bound item or hero. OnShowPropDetail matches its prefix, and EnableCampus
        /// builds the hero texture path from it, so both only work after a SetData call.
        /// </summary>
        public string mstrObjID { get; private set; }
        CImage mShopItemBG;
        CImage mImgBG2;
        CImage mImgBG;
        CText nameText;
        Button mBtn;
        CRawImage cRawImage;
        CPhotoImage heroImage;
        CImage mImageCountBG;
        CImage mImageNameBG;
        CText numText;
        GameObject mEffectFour;
        GameObject mEffectFive;
        GameObject mEffectSix;
        LayoutGroup mStarsLayout;
        GameObject mRandomObj;
        PropTalentIcon mPropTalentIcon;
        GameObject mPropTalentChoiceGo;
        GameObject mItemPropGo;
        GameObject mCampGo;
        CMaskPhotoImage mCampHeroImg;
        /// <summary>
        /// Click callback given to Init. It is kept so that a talent icon created later in
        /// OnLoadTalentIconItem receives the same callback. A later Init(null) leaves the earlier
        /// value in place.
        /// </summary>
        UnityAction mcall = null;
        /// <summary>
        /// Last bound object. Wrapper overloads such as the ClientActivityItem one store the
        /// wrapper first, but a successful super-item lookup replaces it with the DSuperItemInfo.
        /// The AwardItemCellData overload is the exception, because it puts the wrapper back.
        /// </summary>
        object mDataObj = null;
        /// <summary>
        /// Remembered so that OnLoadedPhotoImageCallBack can apply the same frame visibility again
        /// after an asynchronous texture load.
        /// </summary>
        bool mbShowFrame = true;

        /// <summary>
        /// Count shown for the bound item. It is handed to the item detail panel, and
        /// SetData(object) hides the count text when it is zero or below.
        /// </summary>
        int mObjCount = 0;
        /// <summary>
        /// Remembered so that a talent icon that finishes loading after SetSelStatus was called
        /// still gets the right selection marker.
        /// </summary>
        bool mbSelStatus = false;

        /// <summary>
        /// Calls Init without a callback, so each time the object is re-enabled the button goes
        /// back to OnShowPropDetail. Selection, shop background, frame and camp view are also
        /// reset.
        /// </summary>
        public void OnEnable()
        {
            Init();
        }

        /// <summary>
        /// Shows either the shop background or the two normal backgrounds, never both. It returns
        /// false and changes nothing when any of the three is missing.
        /// </summary>
        public bool SetShopBGState(bool enable)
        {
            if (mShopItemBG == null || mImgBG == null || mImgBG2 == null)
            {
                return false;
            }

            mShopItemBG.gameObject.SetActive(enable);
            mImgBG.gameObject.SetActive(!enable);
            mImgBG2.gameObject.SetActive(!enable);

            return true;
        }
        /// <summary>
        /// Resolves every child reference again on each call, so it is safe to call more than once.
        /// It must run before any SetData, because until then all references are null and most
        /// setters skip their work.
        /// </summary>
        public void Init(UnityAction call = null)
        {
            if (call != null)
            {
                mcall = call;
            }

            // Cleared here and applied again in OnLoadTalentIconItem, so a reused cell starts
            // unselected.
            mbSelStatus = false;

            nameText = API.UITools.GetChild<CText>("item/ResName", gameObject);

            mBtn = API.UITools.GetChild<Button>("item/imgBg", gameObject);
            if (mBtn != null)
            {
                // Clearing first stops repeated Init calls, including the one from each OnEnable,
                // from stacking several click handlers.
                mBtn.onClick.RemoveAllListeners();
                if (call != null)
                {
                    mBtn.onClick.AddListener(call);
                }
                else
                {
                    // Without a callback a click opens the detail panel chosen from the bound
                    // data.
                    mBtn.onClick.AddListener(OnShowPropDetail);
                }
            }

            cRawImage = API.UITools.GetChild<CRawImage>("item/RawImage", gameObject);
            heroImage = API.UITools.GetChild<CPhotoImage>("item/HeroImage", gameObject);
            if (heroImage != null)
            {
                heroImage.raycastTarget = false;
            }
            numText = API.UITools.GetChild<CText>("item/ResNum", gameObject);
            mEffectFour = API.UITools.GetChild("item/Effect/4", gameObject);
            mEffectFive = API.UITools.GetChild("item/Effect/5", gameObject);
            mEffectSix = API.UITools.GetChild("item/Effect/6", gameObject);
            mStarsLayout = API.UITools.GetChild<LayoutGroup>("item/Stars", gameObject);

            mRandomObj = API.UITools.GetChild("item/PercentRemind", gameObject);
            // The percent marker starts hidden. Only the AwardItemData overload turns it on.
            ShowRandom(false);

            // Root of the normal item visuals. Talent items and the camp view hide it and show
            // their own content in its place.
            mItemPropGo = API.UITools.GetChild("item", gameObject);

            mImgBG = API.UITools.GetChild<CImage>("item/imgBg", gameObject);
            mImgBG2 = API.UITools.GetChild<CImage>("item/CImage", gameObject);

            //商店
            mShopItemBG = API.UITools.GetChild<CImage>("item/ShopItemBG", gameObject);
            mImageCountBG = API.UITools.GetChild<CImage>("item/imgCountBg", gameObject);
            mImageNameBG = API.UITools.GetChild<CImage>("item/imgNameBg", gameObject);

            mCampGo = API.UITools.GetChild("Camp", gameObject);
            mCampHeroImg = API.UITools.GetChild<CMaskPhotoImage>("Camp/Icon", gameObject);

            // These steps put the cell back to its default look: normal backgrounds, frame visible
            // (which also sets mbShowFrame to true) and camp view hidden.
            SetShopBGState(false);
            ShowFrame(true);

            if (mCampGo != null)
            {
                mCampGo.SetActive(false);
            }
        }

        /// <summary>
        /// Completion callback for the talent-icon prefab loaded by SetImage for item type 21. Slot
        /// 0 of the store holds the item ID that was queued with the request.
        /// </summary>
        void OnLoadTalentIconItem(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            GameObject goTalentIconAsset = oAsset as GameObject;
            if (goTalentIconAsset == null || varStore == null)
            {
                return;
            }

            // The instance is placed under this cell with zero anchored position and unit scale,
            // so it sits over the hidden item visuals whatever the prefab's own transform values
            // are.
            GameObject goTalentIcon = UnityEngine.Object.Instantiate(goTalentIconAsset);
            RectTransform rcttTalentIcon = goTalentIcon.GetComponent<RectTransform>();
            if (rcttTalentIcon != null)
            {
                rcttTalentIcon.SetParent(gameObject.transform);
                rcttTalentIcon.anchoredPosition3D = Vector3.zero;
                rcttTalentIcon.localScale = Vector3.one;

                // A PropTalentIcon component on the prefab is reused. One is added only when the
                // prefab lacks it, so Init and SetData always have a target.
                mPropTalentIcon = goTalentIcon.GetComponent<PropTalentIcon>();
                if (mPropTalentIcon == null)
                {
                    mPropTalentIcon = goTalentIcon.AddComponent<PropTalentIcon>();
                }
                mPropTalentIcon.Init(mcall);

                string strTalentID = varStore.GetString(0);
                if (strTalentID != null)
                {
                    mPropTalentIcon.SetData(strTalentID);
                }

                goTalentIcon.gameObject.SetActive(true);

                // The "Chosen" child is the selection marker that SetSelStatus toggles. It exists
                // only after this load finishes.
                mPropTalentChoiceGo = API.UITools.GetChild("Chosen", goTalentIcon);

                if (mItemPropGo != null)
                {
                    mItemPropGo.gameObject.SetActive(false);
                }

                // Applies the selection state again, in case SetSelStatus was called while the
                // asset was still loading.
                SetSelStatus(mbSelStatus);
            }
        }

        /// <summary>
        /// Drops listeners and references and tears down the talent icon. The cell's GameObject
        /// itself is not destroyed here.
        /// </summary>
        public void Destroy()
        {
            if (mBtn != null)
            {
                mBtn.onClick.RemoveAllListeners();
                mBtn = null;
            }

            if (mPropTalentIcon != null)
            {
                mPropTalentIcon.Destroy();
                mPropTalentIcon = null;
            }

            nameText = null;
            cRawImage = null;
            heroImage = null;
            numText = null;
            mEffectFour = null;
            mEffectFive = null;
            mDataObj = null;
        }

        //打开物品详情界面
        public void OnShowPropDetail()
        {
            // Panels are chosen in this order: a General with a hero or soldier card type opens
            // its own panel, then an ID starting with "Hero" or "SoldierUpgrade" opens one, and
            // anything else opens the generic item detail panel with the data and count.
            if (mDataObj == null)
                return;

            if (mDataObj is General)
            {
                General xGeneral = (mDataObj as General);
                if (xGeneral != null)
                {
                    // Other card types fall through to the ID checks below.
                    switch (xGeneral.nCardType)
                    {
                        case HeroManager.Card_Type.HeroCard:
                            {
                                VarStore varStore = VarStore.CreateVarStore();
                                varStore.AddObject(xGeneral);
                                varStore.AddInt(3);    //最多显示3级

                                API.UIService.Open<NewHeroCardInfoPanelSvr>(varStore);
                            }
                            return;

                        case HeroManager.Card_Type.SoldierUp:
                            {
                                VarStore v = VarStore.CreateVarStore();
                                v.AddInt(xGeneral.nSoldierLvType);
                                API.UIService.Open<HeroSoldierInfoPanelService>(v);
                            }
                            return;

                        default:
                            break;
                    }
                }
            }

            // Reached when the data is not a General or the card type was not handled. Because the
            // checks use prefixes, an ID such as "HeroFragment…" also enters the hero branch, but
            // it only opens the hero card when its entry has ItemType 0.
            if (!string.IsNullOrEmpty(mstrObjID))
            {
                HeroSerializer heroSererializer = API.Serial.GetSerializer<HeroSerializer>();
                if (mstrObjID.StartsWith("Hero") && heroSererializer != null)
                {
                    HeroInfo heroInfo = heroSererializer.GetHeroInfoByHeroId(mstrObjID);
                    // Only entries with ItemType 0 become a temporary General for the hero card
                    // panel. Other hero-table entries reach the generic detail panel below.
                    if (heroInfo != null && heroInfo.ItemType == 0)
                    {
                        General cGeneral = new General(heroInfo, true, 1, 0);
                        if (cGeneral != null)
                        {
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddObject(cGeneral);
                            varStore.AddInt(3);    //最多显示3级

                            API.UIService.Open<NewHeroCardInfoPanelSvr>(varStore);
                            return;
                        }
                    }
                }
                else if (mstrObjID.StartsWith("SoldierUpgrade") && heroSererializer != null)
                {
                    // The soldier panel is given only the soldier level type from the hero table
                    // entry. If no entry is found, the generic panel opens.
                    VarStore v = VarStore.CreateVarStore();
                    HeroInfo heroInfo = heroSererializer.GetHeroInfoByHeroId(mstrObjID);
                    if (heroInfo != null)
                    {
                        v.AddInt(heroInfo.SoldierLvType);
                        API.UIService.Open<HeroSoldierInfoPanelService>(v);
                        return;
                    }
                }
            }

            // Fallback for every case not handled above, including prefix matches whose lookup
            // failed. The panel receives the raw bound object and mObjCount.
            VarStore xVarStore = VarStore.CreateVarStore();
            xVarStore.AddObject(mDataObj);
            xVarStore.AddInt(mObjCount);

            API.UIService.Open<ItemDetailPanelService>(xVarStore);
        }

        /// <summary>
        /// Toggles the "PercentRemind" marker when it exists.
        /// </summary>
        public void ShowRandom(bool bShow)
        {
            if (mRandomObj != null)
            {
                mRandomObj.SetActive(bShow);
            }
        }

        /// <summary>
        /// The flag is stored before any early return, so OnLoadedPhotoImageCallBack can apply the
        /// latest value later.
        /// </summary>
        public void ShowFrame(bool bShow)
        {
            mbShowFrame = bShow;
            // The photo image is treated as part of the frame only while the raw image is active,
            // that is, when it serves as a background behind an icon. When it is the main picture
            // it stays as it is.
            if (cRawImage != null && cRawImage.gameObject.activeSelf)
            {
                if (heroImage != null)
                {
                    heroImage.gameObject.SetActive(bShow);
                }
            }

            // If any frame part is missing, the remaining toggles are skipped, but the flag and
            // photo image above are already applied.
            if (mImgBG == null || mImgBG2 == null || numText == null || nameText == null || mImageCountBG == null 
                || mImageNameBG == null || mEffectFour == null || mEffectFour.transform.parent == null)
            {
                return;
            }

            mImgBG.gameObject.SetActive(bShow);
            mImgBG2.gameObject.SetActive(bShow);
            numText.gameObject.SetActive(bShow);
            nameText.gameObject.SetActive(bShow);
            mImageCountBG.gameObject.SetActive(bShow);
            mImageNameBG.gameObject.SetActive(bShow);
            // The parent of effect "4" is the "item/Effect" container, so all quality effects are
            // hidden or shown together.
            mEffectFour.transform.parent.gameObject.SetActive(bShow);
        }

        /// <summary>
        /// Swaps the normal item view for the camp view, whose masked image is loaded from the hero
        /// path for mstrObjID. Nothing happens until an ID is bound or when the camp children are
        /// missing.
        /// </summary>
        public void EnableCampus(bool enable)
        {
            if (mCampGo != null && mCampHeroImg != null && !string.IsNullOrEmpty(mstrObjID))
            {
                if (enable)
                {
                    {
                        mItemPropGo.gameObject.SetActive(false);
                        mCampGo.gameObject.SetActive(true);
                        mCampHeroImg.SetTexture(API.UITools.GetHeroPath(mstrObjID));
                    }
                }
                else
                {
                    mItemPropGo.gameObject.SetActive(true);
                    mCampGo.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Tints both images gray or white. White restores the unchanged look because the graphic
        /// color multiplies the texture. This differs from SetGray, which only affects the photo
        /// image through its own method.
        /// </summary>
        public void SetStatus(bool gray)
        {
            {
                if (gray)
                {
                    if (cRawImage != null)
                    {
                        cRawImage.color = Color.gray;
                    }
                    if (heroImage != null)
                    {
                        heroImage.color = Color.gray;
                    }
                }
                else
                {
                    if (cRawImage != null)
                    {
                        cRawImage.color = Color.white;
                    }
                    if (heroImage != null)
                    {
                        heroImage.color = Color.white;
                    }
                }
            }
        }

        /// <summary>
        /// The flag is always stored. The marker changes only when a talent icon has already
        /// loaded, and otherwise OnLoadTalentIconItem applies the flag later.
        /// </summary>
        public void SetSelStatus(bool bSel)
        {
            mbSelStatus = bSel;

            if (mPropTalentChoiceGo != null)
            {
                mPropTalentChoiceGo.gameObject.SetActive(bSel);
            }
        }

        /// <summary>
        /// Load callback for photo textures. Images are set inactive before SetTexture and shown
        /// here, so they appear only once the texture is in place.
        /// </summary>
        void OnLoadedPhotoImageCallBack(bool isLoad, VarStore varStore)
        {
            int index = 0;
            // The store is read by position. The index moves past two strings and one more slot,
            // and the photo image is taken from the fourth slot.
            string texString = varStore.GetString(index++);
            string texture = varStore.GetString(index++);
            index++;
            CPhotoImage photoImage = varStore.GetObject(index++) as CPhotoImage;
            if (photoImage != null)
            {
                photoImage.gameObject.SetActive(true);
            }

            // Applies the frame state again after the image was just activated. For example, after
            // ShowFrame(false) with the raw image active, the photo image would otherwise show
            // through when its load finishes.
            ShowFrame(mbShowFrame);
        }

        /// <summary>
        /// Dispatches on the runtime type in this order, and the first match wins. amount is used
        /// only for string, HeroInfo, DItemPropInfo and DSuperItemInfo, and bShowHeroLv only for
        /// General. For any other type nothing is bound, but the frame is still applied.
        /// </summary>
        public void SetData(object obj, int amount = -1, bool bShowFrame = true, bool bShowHeroLv = true)
        {
            if (obj is MaterialCard)
            {
                SetData(obj as MaterialCard);
            }
            else if (obj is AwardItemCellData)
            {
                SetData(obj as AwardItemCellData);
            }
            else if (obj is ClientActivityItem)
            {
                SetData(obj as ClientActivityItem);
            }
            else if (obj is CountryShopItem)
            {
                SetData(obj as CountryShopItem);
            }
            else if (obj is HeroItemData)
            {
                SetData(obj as HeroItemData);
            }
            else if (obj is AwardItemData)
            {
                SetData(obj as AwardItemData);
            }
            else if (obj is GernalRewardItemData)
            {
                SetData(obj as GernalRewardItemData);
            }
            else if (obj is DDrawRollsMainInfo)
            {
                SetData(obj as DDrawRollsMainInfo);
            }
            else if (obj is CShopItemInfo)
            {
                SetData(obj as CShopItemInfo);
            }
            else if (obj is string)
            {
                SetData((string)obj, amount);
            }
            else if (obj is HeroInfo)
            {
                SetData(obj as HeroInfo, amount);
            }
            else if (obj is DItemPropInfo)
            {
                SetData(obj as DItemPropInfo, amount);
            }
            else if (obj is DSuperItemInfo)
            {
                SetData(obj as DSuperItemInfo, amount);
            }
            else if (obj is General)
            {
                SetData(obj as General, bShowHeroLv);
            }

            // Applied after binding, so it can show the count and name that the frame covers.
            ShowFrame(bShowFrame);

            // Hides the count again when the resolved item has no positive count. For example, the
            // default amount of -1 gives mObjCount -1, so the count ShowFrame(true) just showed is
            // hidden. This also covers wrapper overloads whose ID resolved, since they leave a
            // DSuperItemInfo in mDataObj.
            if (mDataObj is DSuperItemInfo && mObjCount <= 0 && numText != null)
            {
                numText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Material cards always go through the super-item table, and their name comes from the
        /// evolution-card name for the item ID.
        /// </summary>
        public void SetData(MaterialCard materialCard)
        {
            if (materialCard == null)
            {
                return;
            }

            mstrObjID = materialCard.strID;
            mDataObj = materialCard;
            mObjCount = materialCard.nAmount;

            DSuperItemInfo xDSuperItemInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(materialCard.strID);
            // When the ID is not in the table, the ID, data and count are still stored but the
            // visuals keep their previous content.
            if (xDSuperItemInfo == null)
            {
                return;
            }

            string evoType = string.Empty;
            string strName = HeroManager.Instance.GetEvoCardName(xDSuperItemInfo.ID, ref evoType);

            if (nameText != null)
            {
                nameText.text = strName;
            }

            if (numText != null)
            {
                numText.text = materialCard.nAmount.ToString();
            }

            SetImage(xDSuperItemInfo);
        }

        /// <summary>
        /// Tries the super-item table by strID first. On success the wrapper and its count are
        /// stored again, because SetData(string, int) replaced mDataObj with the table entry.
        /// </summary>
        public void SetData(AwardItemCellData awardItem)
        {
            if (awardItem == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(awardItem.strID))
            {
                if (SetData(awardItem.strID, awardItem.ItemCount))
                {
                    mstrObjID = awardItem.strID;
                    mDataObj = awardItem;
                    mObjCount = awardItem.ItemCount;
                    return;
                }
            }

            mstrObjID = awardItem.strID;
            mDataObj = awardItem;
            mObjCount = awardItem.ItemCount;

            // The fallback looks up the table by ItemName, not strID, and only uses that entry
            // when it has an IconPic.
            DSuperItemInfo superItemInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(awardItem.ItemName);
            // Hero rewards take their name from ItemDesc. Without an icon entry, both images are
            // hidden and the portrait appears through the load callback.
            if (awardItem.itemType == AwardItemCellData.ItemType.Hero)
            {
                numText.gameObject.SetActive(true);
                numText.text = awardItem.ItemCount.ToString();

                nameText.text = GetName(awardItem.ItemDesc);

                if (superItemInfo != null && !string.IsNullOrEmpty(superItemInfo.IconPic))
                {
                    SetImage(superItemInfo);
                }
                else
                {
                    ShowHeroEffect(0);
                    cRawImage.gameObject.SetActive(false);
                    heroImage.gameObject.SetActive(false);
                    heroImage.SetTexture(API.UITools.GetHeroPath(awardItem.ItemName), OnLoadedPhotoImageCallBack);
                }
            }
            else if (awardItem.itemType == AwardItemCellData.ItemType.HeroFragment3 || awardItem.itemType == AwardItemCellData.ItemType.HeroFragment4 || awardItem.itemType == AwardItemCellData.ItemType.HeroFragment5 || awardItem.itemType == AwardItemCellData.ItemType.HeroEvoFragment3 || awardItem.itemType == AwardItemCellData.ItemType.HeroEvoFragment4 || awardItem.itemType == AwardItemCellData.ItemType.HeroEvoFragment5 || awardItem.itemType == AwardItemCellData.ItemType.RandomArmCard || awardItem.itemType == AwardItemCellData.ItemType.WorldRefreshCard)
            {
                if (superItemInfo != null && !string.IsNullOrEmpty(superItemInfo.IconPic))
                {
                    SetImage(superItemInfo);
                }
                else
                {
                    cRawImage.gameObject.SetActive(false);
                    heroImage.gameObject.SetActive(true);
                    heroImage.SetTexture(API.UITools.GetHeroPath(awardItem.ItemName), null);
                }

                numText.gameObject.SetActive(true);
                numText.text = awardItem.ItemCount.ToString();

                nameText.text = GetName(awardItem.ItemName);

                ShowHeroEffect(0);
            }
            else
            {
                // All other reward types draw their icon from ItemResPath on the raw image and
                // show no quality effect.
                numText.gameObject.SetActive(true);

                cRawImage.gameObject.SetActive(true);
                heroImage.gameObject.SetActive(false);
                API.UITools.SetRawImage(cRawImage, awardItem.ItemResPath);

                numText.text = awardItem.ItemCount.ToString();

                nameText.text = GetName(awardItem.ItemName);

                ShowHeroEffect(0);

            }
        }

        /// <summary>
        /// Stores the wrapper first and then tries the super-item table. On success the table entry
        /// becomes mDataObj. Otherwise the image is chosen by item type, and the name, count and
        /// Color effect come from the wrapper.
        /// </summary>
        public void SetData(ClientActivityItem awardItem)
        {
            if (awardItem == null)
            {
                return;
            }

            mstrObjID = awardItem.ItemID;
            mDataObj = awardItem;
            mObjCount = awardItem.ItemCount;

            {
                if (SetData(awardItem.ItemID, awardItem.ItemCount))
                {
                    return;
                }
            }

            SetImage(awardItem.ItemType, awardItem.ItemID, awardItem.ItemResPath);

            if (numText != null)
            {
                numText.text = awardItem.ItemCount.ToString();
            }

            if (nameText != null)
            {
                nameText.text = GetName(awardItem.ItemNameStr);
            }

            ShowHeroEffect(awardItem.Color);
        }

        /// <summary>
        /// Same binding order as the ClientActivityItem overload, applied to a country shop entry.
        /// </summary>
        public void SetData(CountryShopItem awardItem)
        {
            if (awardItem == null)
            {
                return;
            }

            mstrObjID = awardItem.ItemID;
            mDataObj = awardItem;
            mObjCount = awardItem.ItemCount;

            {
                if (SetData(awardItem.ItemID, awardItem.ItemCount))
                {
                    return;
                }
            }

            SetImage(awardItem.ItemType, awardItem.ItemID, awardItem.ItemResPath);

            if (numText != null)
            {
                numText.text = awardItem.ItemCount.ToString();
            }

            if (nameText != null)
            {
                nameText.text = GetName(awardItem.ItemNameStr);
            }

            ShowHeroEffect(awardItem.Color);
        }

        /// <summary>
        /// Same binding order as the ClientActivityItem overload. SetData(object) has no branch for
        /// this type, so it must be called directly.
        /// </summary>
        public void SetData(ConquerShopItem awardItem)
        {
            if (awardItem == null)
            {
                return;
            }

            mstrObjID = awardItem.ItemID;
            mDataObj = awardItem;
            mObjCount = awardItem.ItemCount;

            {
                if (SetData(awardItem.ItemID, awardItem.ItemCount))
                {
                    return;
                }
            }

            SetImage(awardItem.ItemType, awardItem.ItemID, awardItem.ItemResPath);

            if (numText != null)
            {
                numText.text = awardItem.ItemCount.ToString();
            }

            if (nameText != null)
            {
                nameText.text = GetName(awardItem.ItemNameStr);
            }

            ShowHeroEffect(awardItem.Color);
        }

        /// <summary>
        /// Same binding order as the ClientActivityItem overload, applied to hero item data.
        /// </summary>
        public void SetData(HeroItemData awardItem)
        {
            if (awardItem == null)
            {
                return;
            }

            mstrObjID = awardItem.ItemID;
            mDataObj = awardItem;
            mObjCount = awardItem.ItemCount;

            {
                if (SetData(awardItem.ItemID, awardItem.ItemCount))
                {
                    return;
                }
            }

            SetImage(awardItem.ItemType, awardItem.ItemID, awardItem.ItemResPath);

            if (numText != null)
            {
                numText.text = awardItem.ItemCount.ToString();
            }

            if (nameText != null)
            {
                nameText.text = GetName(awardItem.ItemNameStr);
            }

            ShowHeroEffect(awardItem.Color);
        }

        public void SetData(AwardItemData awardItem)
        {
            if (awardItem != null)
            {
                mstrObjID = awardItem.ItemID;
                mDataObj = awardItem;
                mObjCount = awardItem.ItemCount;

                // Set before the table lookup so the marker reflects WeightPercent on both paths.
                // For example, 0 hides it and any positive weight shows it.
                ShowRandom(awardItem.WeightPercent > 0);

                {
                    if (SetData(awardItem.ItemID, awardItem.ItemCount))
                    {
                        return;
                    }
                }

                SetImage(awardItem.itemType, awardItem.ItemID, awardItem.ItemResPath);

                if (numText != null)
                {
                    numText.text = awardItem.ItemCount.ToString();
                }

                if (nameText != null)
                {
                    nameText.text = GetName(awardItem.ItemNameStr);
                }

                ShowHeroEffect(awardItem.Color);
            }
        }


        /// <summary>
        /// Same binding order as the ClientActivityItem overload, applied to a general reward
        /// entry.
        /// </summary>
        public void SetData(GernalRewardItemData awardItem)
        {
            if (awardItem == null)
            {
                return;
            }

            mstrObjID = awardItem.ItemID;
            mDataObj = awardItem;
            mObjCount = awardItem.ItemCount;

            {
                if (SetData(awardItem.ItemID, awardItem.ItemCount))
                {
                    return;
                }
            }

            SetImage(awardItem.ItemType, awardItem.ItemID, awardItem.ItemResPath);

            if (numText != null)
            {
                numText.text = awardItem.ItemCount.ToString();
            }

            if (nameText != null)
            {
                nameText.text = GetName(awardItem.ItemNameStr);
            }

            ShowHeroEffect(awardItem.Color);
        }

        /// <summary>
        /// Returns before storing anything when the hero serializer is unavailable, so the cell
        /// keeps its previous data.
        /// </summary>
        public void SetData(DDrawRollsMainInfo drawRoolsMainInfo)
        {
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            if (drawRoolsMainInfo == null || heroSer == null)
            {
                return;
            }

            mstrObjID = drawRoolsMainInfo.Name;
            mDataObj = drawRoolsMainInfo;
            mObjCount = drawRoolsMainInfo.Num;

            HeroInfo heroInfo = null;
            // Hero is preferred over Icon for the hero lookup. If neither gives a hero entry, Icon
            // is used as a raw-image name under the item icon path.
            if (!string.IsNullOrEmpty(drawRoolsMainInfo.Hero))
            {
                heroInfo = heroSer.GetHeroInfoByHeroId(drawRoolsMainInfo.Hero);
            }
            else if (!string.IsNullOrEmpty(drawRoolsMainInfo.Icon))
            {
                heroInfo = heroSer.GetHeroInfoByHeroId(drawRoolsMainInfo.Icon);
            }
            if (heroInfo != null)
            {
                SetImage(heroInfo);
            }
            else
            {
                if (cRawImage != null)
                {
                    cRawImage.gameObject.SetActive(true);
                    API.UITools.SetRawImage(cRawImage, API.StringHelper.StringBuilder(ResourceDefine.ItemIcon, drawRoolsMainInfo.Icon));
                }

                if (heroImage != null)
                {
                    heroImage.gameObject.SetActive(false);
                }
            }

            if (numText != null)
            {
                numText.text = drawRoolsMainInfo.Num.ToString();
            }

            if (nameText != null)
            {
                // The name comes straight from the name table, without the UI-string fallback that
                // GetName adds.
                nameText.text = API.Text.GetNameString(drawRoolsMainInfo.Name);
            }
        }

        /// <summary>
        /// Binds only the configured resource ID and count. If the ID is not in the super-item
        /// table, nothing is stored or drawn.
        /// </summary>
        public void SetData(CShopItemInfo goodsInfo)
        {
            if (goodsInfo == null)
            {
                return;
            }

            SetData(goodsInfo.GetRes.ConfigID, goodsInfo.GetRes.Count);
        }

        /// <summary>
        /// Returns true and binds the table entry when the ID exists. False leaves all state
        /// untouched, and callers use that result to run their own fallback.
        /// </summary>
        public bool SetData(string strID, int amount)
        {
            DSuperItemInfo superItemInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(strID);
            if (superItemInfo != null)
            {
                SetData(superItemInfo, amount);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resolves through the super-item table by the hero's ID. When that fails the cell keeps
        /// its previous content.
        /// </summary>
        public void SetData(HeroInfo heroInfo, int amount)
        {
            if (heroInfo == null)
            {
                return;
            }

            SetData(heroInfo.ID, amount);
        }

        /// <summary>
        /// Resolves through the super-item table by the prop's ID, with the same no-change result
        /// when the ID is absent.
        /// </summary>
        public void SetData(DItemPropInfo itemInfo, int amount)
        {
            if (itemInfo == null)
            {
                return;
            }

            SetData(itemInfo.ID, amount);
        }

        /// <summary>
        /// Common end point of the ID-based overloads. It sets count, ID and data together so the
        /// detail panel sees a consistent set.
        /// </summary>
        public void SetData(DSuperItemInfo superItemInfo, int amount)
        {
            mObjCount = amount;
            mstrObjID = superItemInfo.ID;
            mDataObj = superItemInfo;

            SetImage(superItemInfo);

            if (numText != null)
            {
                numText.text = amount.ToString();
                // The count is hidden for zero or negative amounts, such as the default -1.
                numText.gameObject.SetActive(amount > 0);
            }

            if (nameText != null)
            {
                nameText.text = GetName(superItemInfo);
            }
        }

        /// <summary>
        /// Hides count, name and name background. A later ShowFrame(true), which SetData(object)
        /// calls, shows them again, so call this after binding.
        /// </summary>
        public void SetOnlyShowIcon(bool onlyShowIcon)
        {
            {
                if (numText != null)
                {
                    numText.gameObject.SetActive(!onlyShowIcon);
                }

                if (nameText != null)
                {
                    nameText.gameObject.SetActive(!onlyShowIcon);
                }

                if (mImageNameBG != null)
                {
                    mImageNameBG.gameObject.SetActive(!onlyShowIcon);
                }
            }
        }

        /// <summary>
        /// Returns false when the ID is not in the super-item table, which lets callers fall back
        /// to other image sources.
        /// </summary>
        bool SetImageByID(string id)
        {
            DSuperItemInfo superItemInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(id);
            return SetImage(superItemInfo);
        }

        /// <summary>
        /// Returns true whenever an entry is given, even if some image components are missing. The
        /// quality effect uses the entry's Color only for item types 0, 1 and 13, and the others
        /// get no effect.
        /// </summary>
        bool SetImage(DSuperItemInfo superItemInfo)
        {
            if (superItemInfo != null)
            {
                if (superItemInfo.ItemType == 0 || superItemInfo.ItemType == 1 || superItemInfo.ItemType == 13)
                {
                    ShowHeroEffect(superItemInfo.Color);
                }
                else
                {
                    ShowHeroEffect(0);
                }

                // Item type 21 is drawn by a separate talent icon prefab instead of the raw and
                // photo images.
                if (superItemInfo.ItemType == 21)
                {
                    // The prefab is loaded asynchronously once per cell. Until it arrives the item
                    // visuals stay hidden, and later calls reuse the instance.
                    if (mPropTalentIcon == null)
                    {
                        if (mItemPropGo != null)
                        {
                            mItemPropGo.gameObject.SetActive(false);
                        }

                        VarStore varStore = VarStore.CreateVarStore();
                        varStore.AddString(superItemInfo.ID);
                        Helper.Asset.LoadAssetAsync(ResourceDefine.TalentIconItemPath, OnLoadTalentIconItem, varStore);
                    }
                    else
                    {
                        mPropTalentIcon.Init(mcall);
                        mPropTalentIcon.SetData(superItemInfo.ID);

                        if (mPropTalentIcon.gameObject != null)
                        {
                            mPropTalentIcon.gameObject.SetActive(true);
                        }

                        if (mItemPropGo != null)
                        {
                            mItemPropGo.gameObject.SetActive(false);
                        }
                    }
                }
                else if (cRawImage != null && heroImage != null)
                {
                    if (mItemPropGo != null)
                    {
                        mItemPropGo.gameObject.SetActive(true);
                    }

                    if (mPropTalentIcon != null)
                    {
                        mPropTalentIcon.gameObject.SetActive(false);
                    }

                    if (string.IsNullOrEmpty(superItemInfo.Icon))
                    {
                        cRawImage.gameObject.SetActive(false);
                    }
                    else
                    {
                        cRawImage.gameObject.SetActive(true);
                        // An icon containing "/" is treated as an atlas asset path and loaded
                        // synchronously, and the atlas texture is assigned. Any other value is an
                        // icon name under the item icon folder.
                        if (superItemInfo.Icon.Contains("/"))
                        {
                            string strPath = superItemInfo.Icon;

                            UIAtlas textureAsset = Helper.Asset.LoadAsset<UIAtlas>(strPath);
                            if (textureAsset != null)
                            {
                                cRawImage.texture = textureAsset.texture;
                            }
                        }
                        else
                        {
                            API.UITools.SetRawImage(cRawImage, ResourceDefine.ItemIcon, superItemInfo.Icon);
                        }
                    }

                    if (string.IsNullOrEmpty(superItemInfo.ImgBg))
                    {
                        heroImage.gameObject.SetActive(false);
                    }
                    else
                    {
                        // With an icon or avatar sprite, ImgBg becomes a background photo that
                        // stays hidden until its load callback. With neither, ImgBg is drawn on
                        // the raw image as the icon.
                        if (!string.IsNullOrEmpty(superItemInfo.Icon) || !string.IsNullOrEmpty(superItemInfo.ImgAvatarSprite))
                        {
                            heroImage.gameObject.SetActive(false);
                            if (string.IsNullOrEmpty(superItemInfo.ImgAvatarSprite))
                            {
                                heroImage.SetTexture(superItemInfo.ImgBg, OnLoadedPhotoImageCallBack);
                            }
                            else
                            {
                                heroImage.SetTexture(superItemInfo.ImgBg, superItemInfo.ImgAvatarSprite, OnLoadedPhotoImageCallBack);
                            }
                        }
                        else
                        {
                            cRawImage.gameObject.SetActive(true);
                            API.UITools.SetRawImage(cRawImage, ResourceDefine.ItemIcon, superItemInfo.ImgBg);
                        }
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// The hero's own Color sets the effect first. A successful SetImageByID then replaces it
        /// with the effect chosen from the item table entry.
        /// </summary>
        void SetImage(HeroInfo heroInfo)
        {
            if (heroInfo == null || heroImage == null || cRawImage == null)
            {
                return;
            }

            ShowHeroEffect(heroInfo.Color);

            if (SetImageByID(heroInfo.ID))
            {
                return;
            }

            SetImageByID(heroInfo.ID);
        }

        /// <summary>
        /// The super-item table wins when the ID is listed. Otherwise the item type decides between
        /// a hero portrait, an item picture in the photo image, or the raw icon from itemResPath.
        /// </summary>
        void SetImage(Model.ItemType itemType, string itemID, string itemResPath)
        {
            if (SetImageByID(itemID))
            {
                return;
            }

            if (cRawImage == null || heroImage == null)
            {
                return;
            }

            switch (itemType)
            {
                // Card-type items hide both images and load the item picture into the photo image,
                // and the callback reveals it.
                case Model.ItemType.RandomArmCard:
                case Model.ItemType.SoldierEvoCard:
                    {
                        heroImage.gameObject.SetActive(false);
                        cRawImage.gameObject.SetActive(false);
                        ShowHeroEffect(0);
                        heroImage.SetTexture(API.UITools.GetItemPath(itemID), OnLoadedPhotoImageCallBack);
                    }
                    break;
                // Hero items load the portrait with no callback, so the photo image is not
                // activated or framed through OnLoadedPhotoImageCallBack.
                case Model.ItemType.Hero:
                    {
                        heroImage.gameObject.SetActive(false);
                        cRawImage.gameObject.SetActive(false);
                        heroImage.SetTexture(API.UITools.GetHeroPath(itemID));
                        ShowHeroEffect(0);
                    }
                    break;
                // Four- and five-star fragments use the item picture in the photo image and no
                // quality effect.
                case Model.ItemType.HeroFragment4:
                case Model.ItemType.HeroFragment5:
                case Model.ItemType.HeroEvoFragment4:
                case Model.ItemType.HeroEvoFragment5:
                    {
                        heroImage.gameObject.SetActive(false);
                        cRawImage.gameObject.SetActive(false);
                        heroImage.SetTexture(API.UITools.GetItemPath(itemID), OnLoadedPhotoImageCallBack);
                        ShowHeroEffect(0);
                    }
                    break;
                default:
                    {
                        // The raw image shows the item icon. The item background, if there is
                        // one, becomes visible through the load callback.
                        cRawImage.gameObject.SetActive(true);
                        API.UITools.SetRawImage(cRawImage, itemResPath);
                        // An empty background string leaves the photo image hidden, so only the
                        // raw icon is visible.
                        string strBg = API.UITools.GetItemBackground(itemID);
                        if (!string.IsNullOrEmpty(strBg))
                        {
                            heroImage.gameObject.SetActive(false);
                            heroImage.SetTexture(strBg, OnLoadedPhotoImageCallBack);
                        }
                        else
                        {
                            heroImage.gameObject.SetActive(false);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Binds a hero card. It logs and returns on null. mObjCount is not changed here, so the
        /// detail panel receives whatever count was bound before.
        /// </summary>
        public void SetData(General gen, bool bshowLv = true)
        {
            if (gen == null)
            {
                Civilization.Launch.Helpers.LogHelper.LogError("General is NULL!");
                return;
            }

            mstrObjID = gen.strID;
            mDataObj = gen;

            if (nameText != null)
            {
                // The name is cleared first. A localized name is used only when it differs from
                // the ID. Suit ID 0 uses the UI string "BattleReport3". Any other suit ID, for
                // example 12, looks up "HeroSuit_12" and leaves the name empty if that lookup
                // fails.
                nameText.text = string.Empty;
                string heroName = API.Text.GetNameString(gen.strID);
                if (!string.IsNullOrEmpty(heroName) && heroName != gen.strID)
                {
                    nameText.text = heroName;
                }
                else if (gen.nCharacterSuitID == 0)
                {
                    nameText.text = API.Text.GetUIString("BattleReport3");
                }
                else
                {
                    string suitHero = API.Text.GetNameString($"HeroSuit_{gen.nCharacterSuitID}");
                    if(!string.IsNullOrEmpty(suitHero) && suitHero != gen.strID)
                    {
                        nameText.text = suitHero;
                    }
                }
            }

            // An empty ID shows the "unlock" texture in the photo image instead of looking up the
            // table.
            if (string.IsNullOrEmpty(gen.strID) && heroImage != null)
            {
                heroImage.SetTexture("unlock", OnLoadedPhotoImageCallBack);
            }
            else
            {
                SetImageByID(gen.strID);
            }

            if (numText != null)
            {
                numText.text = string.Empty;
            }

            // With bshowLv the stars are hidden and the count text shows the level string, hidden
            // at level 0. Otherwise the stars show color and stage and the count is hidden.
            if (bshowLv)
            {
                if (mStarsLayout != null)
                {
                    mStarsLayout.gameObject.SetActive(false);
                }

                if (numText != null)
                {
                    numText.text = API.Text.GetUIString("HeroCardInfoPanel_SkillLevel", gen.nLevel);
                    numText.gameObject.SetActive(gen.nLevel > 0);
                }
            }
            else
            {
                if (mStarsLayout != null)
                {
                    // 设置英雄的星级
                    HeroManager.Instance.SetHereStar(mStarsLayout, gen.nColor, gen.nStage, HeroManager.Card_Type.HeroCard);
                    mStarsLayout.gameObject.SetActive(true);
                }

                if (numText != null)
                {
                    numText.gameObject.SetActive(false);
                    numText.text = " ";
                }
            }
        }

        /// <summary>
        /// Greys only the photo image, through its own method. The raw image keeps its color.
        /// </summary>
        public void SetGray(bool isGray)
        {
            if (heroImage != null)
            {
                heroImage.SetGray(isGray);
            }
        }

        /// <summary>
        /// Replaces the count text without changing whether it is visible.
        /// </summary>
        public void SetNumText(string name)
        {
            if (numText != null)
            {
                numText.text = name;
            }
        }

        /// <summary>
        /// Sets the name from the hero-table entry's Name through GetName. Nothing changes when the
        /// serializer or entry is missing.
        /// </summary>
        void SetNameByID(string strId)
        {
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            if (heroSer != null)
            {
                HeroInfo heroInfo = heroSer.GetHeroInfoByHeroId(strId);
                if (heroInfo != null)
                {
                    if (nameText != null && heroInfo != null)
                    {
                        nameText.text = GetName(heroInfo.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Colors 4, 5 and 6 each turn on exactly one effect, and any other value turns all off.
        /// Without a "6" child, color 6 shows the "5" effect. If "4" or "5" is missing, nothing
        /// changes.
        /// </summary>
        void ShowHeroEffect(int color)
        {
            if (mEffectFour != null && mEffectFive != null)
            {
                if (mEffectSix != null)
                {
                    switch (color)
                    {
                        case 4:
                            mEffectFive.SetActive(false);
                            mEffectFour.SetActive(true);
                            mEffectSix.SetActive(false);
                            break;
                        case 5:
                            mEffectFour.SetActive(false);
                            mEffectFive.SetActive(true);
                            mEffectSix.SetActive(false);
                            break;
                        case 6:
                            mEffectFour.SetActive(false);
                            mEffectFive.SetActive(false);
                            mEffectSix.SetActive(true);
                            break;
                        default:
                            mEffectFour.SetActive(false);
                            mEffectFive.SetActive(false);
                            mEffectSix.SetActive(false);
                            break;
                    }
                }
                else
                {
                    switch (color)
                    {
                        case 4:
                            mEffectFive.SetActive(false);
                            mEffectFour.SetActive(true);
                            break;
                        case 5:
                        case 6:
                            mEffectFour.SetActive(false);
                            mEffectFive.SetActive(true);
                            break;
                        default:
                            mEffectFour.SetActive(false);
                            mEffectFive.SetActive(false);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The name table returns the key itself when it has no entry, so an empty or unchanged
        /// result is treated as a miss and the UI string table is tried. For example, a key with no
        /// name entry comes back unchanged and is looked up as a UI string.
        /// </summary>
        string GetName(string strName)
        {
            string strValue = API.Text.GetNameString(strName);
            if (string.IsNullOrEmpty(strValue) || strValue == strName)
            {
                strValue = API.Text.GetUIString(strName);
            }
            return strValue;
        }
        /// <summary>
        /// An unchanged lookup result counts as a miss, and the evolution-card name for the hero ID
        /// is used instead.
        /// </summary>
        string GetName(HeroInfo heroInfo)
        {
            string strValue = API.Text.GetNameString(heroInfo.Name);
            if (strValue == heroInfo.Name)
            {
                string evoType = string.Empty;
                strValue = HeroManager.Instance.GetEvoCardName(heroInfo.ID, ref evoType);
            }
            return strValue;
        }
        /// <summary>
        /// Same rule as for heroes, applied to a super-item entry. SetData(DSuperItemInfo, int)
        /// uses this for every table-resolved name.
        /// </summary>
        string GetName(DSuperItemInfo heroInfo)
        {
            string strValue = API.Text.GetNameString(heroInfo.Name);
            if (strValue == heroInfo.Name)
            {
                string evoType = string.Empty;
                strValue = HeroManager.Instance.GetEvoCardName(heroInfo.ID, ref evoType);
            }
            return strValue;
        }
    }
}

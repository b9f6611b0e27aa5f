/*
 * Shows one army entry in a hero list: the hero card from HeroItemBase, plus the army's city,
 * return position, formation name, troop and stamina bars, a status line and an icon for where the
 * army sits. OnStart caches the child widgets under mRoot, and OnShow then draws everything from
 * the ArmyItemCellData in slot 0 of the VarStore. OnShow runs ShowCurrent, then ShowSlider, then
 * the status branch, and all of them read the shared mItem. The go-to button moves the world map
 * to the army's return coordinates, and the close button raises OnClickDissolveEventID with mItem
 * as its payload.
 */
using UnityEngine;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.GameLogic.Service;
using UnityEngine.UI.Extends;
using UnityEngine.UI;
using Civilization.GameLogic;
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.UI
{
    public class ArmyShowItem : HeroItemBase
    {
        /// <summary>
        /// Event ID dispatched by OnClickClose; listeners find the affected ArmyItemCellData as
        /// object 0 of the event's VarStore.
        /// </summary>
        public const int OnClickDissolveEventID = 20001;

        /// <summary>
        /// Set by OnShow from slot 0 of its VarStore and read by ShowCurrent, ShowSlider and both
        /// button handlers; it stays null until OnShow gets a non-null store.
        /// </summary>
        private ArmyItemCellData mItem = null;
        private GameObject mCityNameGo;
        private CText CityName;
        private CText mPosition;
        private GameObject PositionRoot;
        private CButton mGoto;
        private CButton mCloseBtn;
        private Slider mSliderTroops;
        private CText mNum;
        private Slider mSliderPhyPower;
        private CText mSliderPhyPowerText;
        private RectTransform mCityNameLine;
        private CImage mImgCityIconBg;
        private CImage mImgCityIcon;
        private GameObject mFormationNameGo;
        private CText mFormationNameTxt;
        private LayoutGroup mInfoLayoutGroup;
        private GameObject mSelectGo;

        public ArmyShowItem(GameObject go) : base(go)
        {

        }

        public override void OnStart()
        {
            base.OnStart();

            // Each widget is looked up by a path under mRoot; mSelectGo may come back null, which
            // is why SetSelectState checks it.
            mSelectGo = API.UITools.GetChild("imgSelected", mRoot);
            mCityNameGo = API.UITools.GetChild("Layout/imgPosBg", mRoot);
            CityName = API.UITools.GetChild<CText>("Layout/imgPosBg/btnGoTo/txtCityName", mRoot);
            mPosition = API.UITools.GetChild<CText>("Layout/imgPosBg/txtPosiiton", mRoot);
            // Same path as mCityNameGo, so both fields point to the city-name row.
            PositionRoot = API.UITools.GetChild("Layout/imgPosBg", mRoot);
            mSliderTroops = API.UITools.GetChild<Slider>("Layout/SliderTroops", mRoot);
            mNum = API.UITools.GetChild<CText>("Layout/SliderTroops/SliderText", mRoot);
            mSliderPhyPower = API.UITools.GetChild<Slider>("Layout/SliderPhyPower", mRoot);
            mSliderPhyPowerText = API.UITools.GetChild<CText>("Layout/SliderPhyPower/SliderText", mRoot);
            mCityNameLine = API.UITools.GetChild<RectTransform>("Layout/imgPosBg/btnGoTo/imgLine", mRoot);
            mImgCityIcon = API.UITools.GetChild<CImage>("Layout/imgPosBg/btnGoTo/ImgCityIcon", mRoot);
            mImgCityIconBg = API.UITools.GetChild<CImage>("Layout/imgPosBg/btnGoTo/ImgCityIconBg", mRoot);

            mGoto = API.UITools.GetChild<CButton>("Layout/imgPosBg/btnGoTo", mRoot);
            // Registered here and removed in OnDestroy.
            mGoto.onClick.AddListener(GotoTargetHandler);

            mFormationNameGo = API.UITools.GetChild("Layout/Formaiton", mRoot);
            mFormationNameTxt = API.UITools.GetChild<CText>("Layout/Formaiton/F/FormationName", mRoot);
            mInfoLayoutGroup = API.UITools.GetChild<LayoutGroup>("Layout");


            // The close button is optional; when it exists it starts hidden, so no dissolve event
            // can fire until something shows it.
            mCloseBtn = API.UITools.GetChild<CButton>("BtnClose", mRoot);
            if (null != mCloseBtn)
            {
                mCloseBtn.onClick.AddListener(OnClickClose);
                mCloseBtn.gameObject.SetActive(false);
            }
        }

        void OnClickClose()
        {
            // Packs mItem as object 0 of a new VarStore so the listener can tell which army row
            // was clicked.
            API.Sound.PlayUIAudio("ButtonClick");
            VarStore vars = VarStore.CreateVarStore();
            vars.AddObject(mItem);
            DispatchEvent(new UIEvent(OnClickDissolveEventID,vars));
        }

        /// <summary>
        /// Toggles the selection highlight and does nothing if the item has no imgSelected child.
        /// </summary>
        public void SetSelectState(bool bSel)
        {
            if(null != mSelectGo)
            {
                mSelectGo.SetActive(bSel);
            }
        }

        /// <summary>
        /// 士兵与体力
        /// </summary>
        private void ShowSlider(General general)
        {
            // Writes the troop counts into the General passed in, so the caller's object is
            // changed, not just the bars.
            if (null != general && null != mSliderTroops && null != mSliderPhyPower)
            {
                    // With an army, the current count is the army's soldiers and the max is summed
                    // over every general in that army; e.g. three generals with max 1000 each and
                    // 1500 soldiers give 1500/3000 and a bar value of 0.5.
                    if(null != mItem.army)
                    {
                    general.nCurSoldiers = mItem.army.nSoldiers;
                    general.nMaxSoldiers = GetMaxMaxSoldiers(general.strArmyID);
                }
                    else
                    {
                    // Without an army both counts become 0, which hides the troop bar below.
                    general.nCurSoldiers = general.nMaxSoldiers = 0;
                    }

                if (general.nMaxSoldiers > 0)
                {
                    if (general.nMaxSoldiers > 0)
                    {
                        mSliderTroops.value = general.nCurSoldiers * 1f / general.nMaxSoldiers;
                    }
                    else
                    {
                        mSliderTroops.value = 0;
                    }

                    if (null != mNum)
                    {
                        mNum.text = API.StringHelper.StringBuilder(general.nCurSoldiers, @"/", general.nMaxSoldiers);
                    }

                    mSliderTroops.gameObject.SetActive(true);
                }
                else
                {
                    mSliderTroops.gameObject.SetActive(false);
                }
                
                //体力
                if (general.nMaxStamina <= 0)
                {
                    mSliderPhyPower.gameObject.SetActive(false);
                }
                else
                {
                    mSliderPhyPower.gameObject.SetActive(true);
                    if (null != mSliderPhyPowerText)
                    {
                        // The int cast truncates the shown stamina (9.8 shows as 9), while the red
                        // test below uses the raw value.
                        string strStaminaText = API.StringHelper.StringBuilder((int)general.nStamina, "/", general.nMaxStamina);
                        // Low stamina is wrapped in the StaticsFontColorRed2 UI string; e.g. 7/100
                        // shows red text and a bar value of 0.07.
                        if (general.nStamina < 10)
                        {
                            strStaminaText = API.Text.GetUIString("StaticsFontColorRed2",strStaminaText);
                        }
                        mSliderPhyPowerText.text = strStaminaText;

                    }
                    if (general.nMaxStamina > 0)
                    {
                        mSliderPhyPower.value = general.nStamina * 1f / general.nMaxStamina;
                    }
                    else
                    {
                        mSliderPhyPower.value = 0;
                    }
                }
            }

           

        }

        /// <summary>
        /// Does nothing beyond the base call when varStore is null; otherwise slot 0 must hold an
        /// ArmyItemCellData, because mItem.army is read without a null check.
        /// </summary>
        public override void OnShow(General general,VarStore varStore = null)
        {
            base.OnShow(general,varStore);
            if (null != varStore)
            {
                mItem = varStore.GetObject(0) as ArmyItemCellData;

                // ShowCurrent and ShowSlider run before the status logic so the city row and bars
                // are filled even when the branches below return early on state.
                this.ShowCurrent();

                this.ShowSlider(general);

                bool isSetButton = true;
                if (null != mItem.army)
                {
                    NameBg.SetActive(false);
                    mAmount.gameObject.SetActive(false);

                    isSetButton = true;

                    // Movement status wins over static status; the localized key is the prefix
                    // plus the enum's int value, e.g. a value of 3 looks up ArmyDynamicStatus3,
                    // and a grey icon marks a busy army.
                    if (mItem.army.GetMoveStatus() != ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL )
                    {
                        this.SetTextGeneralState(API.Text.GetUIString(API.StringHelper.StringBuilder(@"ArmyDynamicStatus", (int)mItem.army.GetMoveStatus())));
                        this.SetHeroIconColor(Color.grey);
                    }
                    else if (mItem.army.Status != ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_NULL)
                    {
                        this.SetTextGeneralState(API.Text.GetUIString(API.StringHelper.StringBuilder(@"ArmyStaticStatus", (int)mItem.army.Status)));
                        this.SetHeroIconColor(Color.grey);
                    }
                    else
                    {
                        this.SetTextGeneralState(string.Empty);
                        this.SetHeroIconColor(Color.white);
                    }

                    // The icon depends on the army's position and on whether this item's city is
                    // the player's main city.
                    this.ShowArmyPosIcon(mItem.CityUID.Equals(API.Role.MainCityUID), mItem.army.ArmyPos);

                    this.SetArmyState(mItem.army);
                }
                else
                {
                    // With no army object the item is drawn as if stationed at a city.
                    this.ShowArmyPosIcon(mItem.CityUID.Equals(API.Role.MainCityUID), ARMY_POS.CITY_PRESIDENT);

                    NameBg.SetActive(false);
                    mAmount.gameObject.SetActive(false);



                    ArmyInfoService service = API.DataService.Get<ArmyInfoService>();
                    ArmyInfo info = null;
                    if (null != service)
                    {
                        info = service.GetArmyInfoByUID(general.strArmyID);
                    }
                    // While formation data is loading, the loading text shows and the button is
                    // turned off; this is the only path that passes false to SetButton.
                    if (null != mItem && mItem.bIsLoadFormationData)
                    {
                        SetTextGeneralState(API.Text.GetUIString("UI_LoadingArmy"));
                        this.SetHeroIconColor(Color.white);
                        isSetButton = false;
                    }
                    else if (null != info)
                    {
                        SetTextGeneralState(API.Text.GetUIString("UICard015"));
                        this.SetHeroIconColor(Color.grey);
                        this.SetArmyState(mItem.army);
                        isSetButton = true;
                    }
                    else
                    {
                        this.SetHeroIconColor(Color.white);
                        this.SetTextGeneralState(string.Empty);
                        // Remaining hurt time is lHurtTime minus server time; e.g. 1000 − 940
                        // shows a red 60, and hurt is checked before tired.
                        if (general.lHurtTime - API.GameTime.GetServerTimestamp > 0)
                        {
                            this.SetArmyStateTime(general.lHurtTime - API.GameTime.GetServerTimestamp, Color.red);
                            this.SetTextGeneralState(API.Text.GetUIString(API.StringHelper.StringBuilder(@"ArmyStaticStatus", (int)ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_HURT)));
                            this.SetHeroIconColor(Color.grey);
                            isSetButton = true;
                        }
                        else if (general.lTiredToTime - API.GameTime.GetServerTimestamp > 0)
                        {
                            this.SetArmyStateTime(general.lTiredToTime - API.GameTime.GetServerTimestamp, Color.red);
                            this.SetTextGeneralState(API.Text.GetUIString(API.StringHelper.StringBuilder(@"ArmyStaticStatus", (int)ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_TIRED)));
                            this.SetHeroIconColor(Color.grey);
                            isSetButton = true;
                        }
                        else
                        {
                            // Neither timer is running, so the timer is cleared to 0 in white.
                            this.SetArmyStateTime(0, Color.white);
                            isSetButton = true;
                        }
                    }
                }
                SetButton(isSetButton);
            }
        }
        /// <summary>
        /// Positions other than the three listed leave both sprites as they were from an earlier
        /// show.
        /// </summary>
        void ShowArmyPosIcon(bool mainCity,ARMY_POS pos)
        {
            switch(pos)
            {
                case ARMY_POS.CITY_PRESIDENT:
                    mImgCityIconBg.ChangeSprite("UI_FuncBtn_1");
                    mImgCityIcon.ChangeSprite( mainCity ? "UI_BuildFunc_SetMain" : "UI_BuildFunc_Auxiliary");
                    break;
                case ARMY_POS.GUILD_BARRACKS:
                    mImgCityIconBg.ChangeSprite("UI_FuncBtn_4");
                    mImgCityIcon.ChangeSprite( "UI_BuildFunc_AllianceBarracks" );
                    break;
                case ARMY_POS.GUILD_FORT:
                    mImgCityIconBg.ChangeSprite("UI_FuncBtn_4");
                    mImgCityIcon.ChangeSprite("UI_BuildFunc_Fortess");
                    break;
            }
        }

        /// <summary>
        /// Sums nMaxSoldiers over every general whose strArmyID matches; generals with an empty ID
        /// are skipped, and the result is 0 when GeneralInfoService is not running or nothing
        /// matches.
        /// </summary>
        int GetMaxMaxSoldiers(string ArmyUID)
        {
            int iSoldiers = 0;
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                GeneralInfoService service = API.DataService.Get<GeneralInfoService>();
                General general;
                for (int idx = 0; idx < service.GetGenerals.Count; idx++)
                {
                    general = service.GetGenerals[idx];
                    if (null != general && !string.IsNullOrEmpty(general.strArmyID) && general.strArmyID.Equals(ArmyUID))
                    {
                        iSoldiers += general.nMaxSoldiers;
                    }
                }
            }
            
            return iSoldiers;
        }


        private void ShowCurrent()
        {
            if (null != mItem)
            {

                if (null != mCityNameGo)
                {
                    // The city row is hidden when the name is empty, but the text is still
                    // assigned.
                    mCityNameGo.SetActive(!string.IsNullOrEmpty(mItem.mCityName));
                    CityName.text = mItem.mCityName;
                    // The underline's width follows the text's preferred width and its height is
                    // fixed at 2.
                    mCityNameLine.sizeDelta = new Vector2( CityName.preferredWidth ,2);
                    // The position text is only rewritten when there is an army; otherwise it
                    // keeps whatever it showed before.
                    if ( mItem.army != null)
                    {
                        mPosition.text = API.StringHelper.StringBuilder(mItem.army.nReturnX, ",", mItem.army.nReturnY);
                    }
                    
                }

                if (null != mFormationNameGo)
                {
                    mFormationNameGo.SetActive(!string.IsNullOrEmpty(mItem.mFormationName));
                    mFormationNameTxt.text = mItem.mFormationName;
                }
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes the listeners added in OnStart before the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            CityName = null;
            PositionRoot = null;
            if (null != mGoto)
            {
                mGoto.onClick.RemoveListener(GotoTargetHandler);
            }

            if (null != mCloseBtn)
            {
                mCloseBtn.onClick.RemoveListener(OnClickClose);
                mCloseBtn = null;
            }
            

            base.OnDestroy();
        }

        void GotoTargetHandler()
        {

            // Only acts in the main scene and only for an item with an army; it closes the army
            // panel first, then centres the world map on the army's return X,Y.
            if (null != mItem && null != mItem.army && API.Scene.CurSceneType == Manager.SceneManager.SceneType.MainScene)
            {
                API.UIService.Close<ArmyPanelService>();
                Scene.World.WorldMapManager.Instance.OnWorldMapGotoPos(mItem.army.nReturnX, mItem.army.nReturnY, true,false);
            }
        }

    }
}

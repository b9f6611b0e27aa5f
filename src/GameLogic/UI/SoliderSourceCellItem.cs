/*
 * Renders one row in a scrolling list of cities that can supply troops. The row shows the city's
 * name, type and coordinates, plus one column each for infantry, cavalry and archers, and it turns
 * clicks into UIEvents for whoever listens to the row. SetData takes a RedifInfo, fills the shared
 * labels, then calls one setter per troop type. Each setter shows either an idle panel with a
 * recruit button or, while recruitment runs, a progress slider driven by a per-city countdown
 * timer that refreshes it on each count. The click handlers read the bound RedifInfo back through
 * GetData. Timers live in a shared helper keyed by string, so ClearData and Destroy remove them,
 * and Init must run before SetData because every widget field is resolved there.
 */
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using ClientNet;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// One instance serves one visible row: the widget fields below are resolved once in Init and
    /// reused each time the row is rebound through SetData.
    /// </summary>
    public class SoliderSourceCellItem : ScrollCellBase
    {
        /// <summary>
        /// Event ids handed to DispatchEvent; a JUMPTO payload carries PosX then PosY as ints.
        /// </summary>
        public const int JUMPTO = 10001;
        /// <summary>
        /// The infantry, cavalry and archer recruit handlers all send this id, with BuildType,
        /// BuildID, CityUID and virtualCity added in that order, so a listener must read the
        /// parameters by that position.
        /// </summary>
        public const int REDIFINF = 10002;
        public const int REDIFCAV = 10003;
        public const int REDIFARC = 10004;
        /// <summary>
        /// The DISSOLVE payload holds only the CityUID string, and OnClickDissolve sends it only
        /// for extra cities.
        /// </summary>
        public const int DISSOLVE = 10005;

        //公用UI
        CText CityName;
        CText CityType;
        CText mPosition;
        CButton mGoto;

        //步兵
        GameObject InfantryRecruitObj;
        /// <summary>
        /// The Recruit object holds the progress slider shown while recruitment runs; the
        /// NonRecruit object holds the count, the image, the recruit button and its label, shown
        /// when the column is idle.
        /// </summary>
        GameObject InfNoRecruitObj;
        /// <summary>
        /// Scaling component on the idle panel's image; the setter disables it for extra cities and
        /// enables it for every other city type.
        /// </summary>
        AutoScaleMono InfIconScale;
        CImage InfIcon;
        CButton InfantryBtn;
        CText InfantryNum;
        CText InfantryRedifNum;
        Slider InfSlider;
        CText InfTimer;
        CText InftxtRecruit;
        /// <summary>
        /// Name of this column's countdown in the shared timer helper. The initial value is only a
        /// prefix: SetInfantryInfo replaces it with the prefix plus the CityUID, so rows for
        /// different cities use different timers.
        /// </summary>
        string InfRedifKey = "InfRedifKey_Timer_";

        //骑兵
        GameObject CavalryRecruitObj;
        GameObject CavNoRecruitObj;
        AutoScaleMono CavIconScale;
        CImage CavIcon;
        CButton CavalryBtn;
        CText CavalryNum;
        CText CavantryRedifNum;
        Slider CavSlider;
        CText CavTimer;
        CText CavtxtRecruit;
        /// <summary>
        /// Replaced in SetCavantryInfo by a key built from a prefix and the CityUID; ClearData and
        /// Destroy use whatever value it last holds.
        /// </summary>
        string CavRedifKey = "CavRedifKey_Timer_";

        //弓箭兵
        GameObject ArcherRecruitObj;
        GameObject ArcNoRecruitObj;
        AutoScaleMono ArcIconScale;
        CImage ArcIcon;
        CButton ArcherBtn;
        CText ArcherNum;
        CText ArcantryRedifNum;
        Slider ArcSlider;
        CText ArcTimer;
        CText ArctxtRecruit;
        /// <summary>
        /// Rebuilt in SetArcantryInfo from this same prefix plus the CityUID.
        /// </summary>
        string ArcRedifKey = "ArcRedifKey_Timer_";

        CButton DissolveBtn;
        /// <summary>
        /// Recruit label colours: green when the city has a building to recruit from, light gray
        /// when BuildType or BuildID is 0. The components are 0..255 values divided by 255 because
        /// Color takes the 0..1 range.
        /// </summary>
        Color ColorGreen = new Color(119.0f / 255.0f, 185.0f / 255.0f, 103.0f / 255.0f, 1.0f);
        Color ColorGray = new Color(210.0f / 255.0f, 210.0f / 255.0f, 210.0f / 255.0f, 1.0f);
        /// <summary>
        /// Resolves each widget by its path in the row prefab and attaches the click listeners.
        /// Destroy removes these same listeners, so any handler renamed here must be renamed there
        /// too.
        /// </summary>
        public override void Init()
        {
            //公用UI
            CityName = this.GetChild<CText>("City/txtCityName");
            CityType = this.GetChild<CText>("Layout/Res/restype");
            mPosition = this.GetChild<CText>("Layout/Pos/BtnPosition/location");
            mGoto = this.GetChild<CButton>("Layout/Pos/BtnPosition");
            mGoto.onClick.AddListener(JumpToHandler);

            //步兵
            InfantryRecruitObj = GetChild("Layout/Infantry/Recruit");
            // All three troop columns share one layout under Layout/<type>. Recruit holds NumTxt
            // and Slider/SliderText; NonRecruit holds imgRecruit, NumTxt and BtnRecruit with
            // imgAdd and txtRecruit.
            InfNoRecruitObj = GetChild("Layout/Infantry/NonRecruit");
            InfIconScale = this.GetChild<AutoScaleMono>("Layout/Infantry/NonRecruit/imgRecruit");
            InfIcon = this.GetChild<CImage>("Layout/Infantry/NonRecruit/BtnRecruit/imgAdd");
            InfantryBtn = this.GetChild<CButton>("Layout/Infantry/NonRecruit/BtnRecruit");
            InfantryNum = this.GetChild<CText>("Layout/Infantry/NonRecruit/NumTxt");
            InfantryRedifNum = this.GetChild<CText>("Layout/Infantry/Recruit/NumTxt");
            InfSlider = this.GetChild<Slider>("Layout/Infantry/Recruit/Slider");
            InfTimer = this.GetChild<CText>("Layout/Infantry/Recruit/Slider/SliderText");
            InfantryBtn.onClick.AddListener(RedifInfHandler);
            InftxtRecruit = this.GetChild<CText>("Layout/Infantry/NonRecruit/BtnRecruit/txtRecruit");

            //骑兵
            CavalryRecruitObj = GetChild("Layout/Cavalry/Recruit");
            CavNoRecruitObj = GetChild("Layout/Cavalry/NonRecruit");
            CavIconScale = this.GetChild<AutoScaleMono>("Layout/Cavalry/NonRecruit/imgRecruit");
            CavIcon = this.GetChild<CImage>("Layout/Cavalry/NonRecruit/BtnRecruit/imgAdd");
            CavalryBtn = this.GetChild<CButton>("Layout/Cavalry/NonRecruit/BtnRecruit");
            CavalryNum = this.GetChild<CText>("Layout/Cavalry/NonRecruit/NumTxt");
            CavantryRedifNum = this.GetChild<CText>("Layout/Cavalry/Recruit/NumTxt");
            CavSlider = this.GetChild<Slider>("Layout/Cavalry/Recruit/Slider");
            CavTimer = this.GetChild<CText>("Layout/Cavalry/Recruit/Slider/SliderText");
            CavalryBtn.onClick.AddListener(RedifCavHandler);
            CavtxtRecruit = this.GetChild<CText>("Layout/Cavalry/NonRecruit/BtnRecruit/txtRecruit");

            //弓箭兵
            ArcherRecruitObj = GetChild("Layout/Archer/Recruit");
            ArcNoRecruitObj = GetChild("Layout/Archer/NonRecruit");
            ArcIconScale = this.GetChild<AutoScaleMono>("Layout/Archer/NonRecruit/imgRecruit");
            ArcIcon = this.GetChild<CImage>("Layout/Archer/NonRecruit/BtnRecruit/imgAdd");
            ArcherBtn = this.GetChild<CButton>("Layout/Archer/NonRecruit/BtnRecruit");
            ArcherNum = this.GetChild<CText>("Layout/Archer/NonRecruit/NumTxt");
            ArcantryRedifNum = this.GetChild<CText>("Layout/Archer/Recruit/NumTxt");
            ArcSlider = this.GetChild<Slider>("Layout/Archer/Recruit/Slider");
            ArcTimer = this.GetChild<CText>("Layout/Archer/Recruit/Slider/SliderText");
            ArcherBtn.onClick.AddListener(RedifArcHandler);
            ArctxtRecruit = this.GetChild<CText>("Layout/Archer/NonRecruit/BtnRecruit/txtRecruit");

            // The dissolve button sits directly under the row root, outside Layout; SetData shows
            // it only for extra cities.
            DissolveBtn = this.GetChild<CButton>("BtnDissolve");
            DissolveBtn.onClick.AddListener(OnClickDissolve);
        }

        //征召步兵
        private void RedifInfHandler()
        {
            // Reads the row's bound item back. If it is missing or not a RedifInfo, the click does
            // nothing.
            RedifInfo redifInfo = GetData() as RedifInfo;
            if (redifInfo != null)
            {
                // Extra cities cannot recruit, so a system message is shown instead of an event.
                // SetInfantryInfo already hides the button for them; this check applies the same
                // rule at click time.
                if (redifInfo.CityType == (int)CityVIs.UIEXTRACITY)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_SoliderSource_06"));
                    return;
                }
                // A zero BuildType or BuildID means there is no building to recruit from. The same
                // test greys the icon in SetInfantryInfo.
                if (redifInfo.Infantry.BuildType == 0 || redifInfo.Infantry.BuildID == 0)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_SoliderSource_07"));
                    return;
                }

                // The payload order is fixed (BuildType, BuildID, CityUID, virtualCity) and
                // matches the other two recruit handlers.
                Core.Var.VarStore parms = VarStore.CreateVarStore();
                parms.AddInt(redifInfo.Infantry.BuildType);
                parms.AddInt(redifInfo.Infantry.BuildID);
                parms.AddString(redifInfo.CityUID);
                parms.AddObject(redifInfo.virtualCity);
                DispatchEvent(new UIEvent(REDIFINF, parms));
            }
        }

        //征召骑兵
        private void RedifCavHandler()
        {
            // Same checks as the infantry handler, reading the Cavalry entry and showing message
            // 08 when there is no building; the event id and payload layout match the infantry
            // handler.
            RedifInfo redifInfo = GetData() as RedifInfo;
            if (redifInfo != null)
            {
                if (redifInfo.CityType == (int)CityVIs.UIEXTRACITY)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_SoliderSource_06"));
                    return;
                }
                if (redifInfo.Cavalry.BuildType == 0 || redifInfo.Cavalry.BuildID == 0)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_SoliderSource_08"));
                    return;
                }

                Core.Var.VarStore parms = VarStore.CreateVarStore();
                parms.AddInt(redifInfo.Cavalry.BuildType);
                parms.AddInt(redifInfo.Cavalry.BuildID);
                parms.AddString(redifInfo.CityUID);
                parms.AddObject(redifInfo.virtualCity);
                DispatchEvent(new UIEvent(REDIFINF, parms));
            }
        }

        //征召弓箭兵
        private void RedifArcHandler()
        {
            // Same checks as the infantry handler, reading the Archer entry and showing message 09
            // when there is no building.
            RedifInfo redifInfo = GetData() as RedifInfo;
            if (redifInfo != null)
            {
                if (redifInfo.CityType == (int)CityVIs.UIEXTRACITY)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_SoliderSource_06"));
                    return;
                }
                if (redifInfo.Archer.BuildType == 0 || redifInfo.Archer.BuildID == 0)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_SoliderSource_09"));
                    return;
                }
                Core.Var.VarStore parms = VarStore.CreateVarStore();
                parms.AddInt(redifInfo.Archer.BuildType);
                parms.AddInt(redifInfo.Archer.BuildID);
                parms.AddString(redifInfo.CityUID);
                parms.AddObject(redifInfo.virtualCity);
                DispatchEvent(new UIEvent(REDIFINF, parms));
            }
        }

        //解散
        private void OnClickDissolve()
        {
            RedifInfo redifInfo = GetData() as RedifInfo;
            if (redifInfo != null)
            {
                // Dissolve applies only to extra cities, so a click for any other city type is
                // ignored. This matches SetData, which hides the button for those types.
                if (redifInfo.CityType == (int)CityVIs.UIEXTRACITY)
                {
                    Core.Var.VarStore parms = VarStore.CreateVarStore();
                    parms.AddString(redifInfo.CityUID);
                    DispatchEvent(new UIEvent(DISSOLVE, parms));
                }
            }
        }

        //跳转
        private void JumpToHandler()
        {
            RedifInfo redifInfo = GetData() as RedifInfo;
            if (redifInfo != null)
            {
                // Sends the raw PosX and PosY even when SetData has masked the displayed
                // coordinates with question marks.
                Core.Var.VarStore parms = VarStore.CreateVarStore();
                parms.AddInt(redifInfo.PosX);
                parms.AddInt(redifInfo.PosY);
                DispatchEvent(new UIEvent(JUMPTO, parms));
            }
        }

        /// <summary>
        /// Stops the row's three countdowns under their current keys before the base clears the
        /// bound data, so no timer keeps writing into this row's slider and text once it holds no
        /// city. IsHaveTimer is checked first because a key may have no timer, for example when
        /// that column was idle.
        /// </summary>
        public override void ClearData()
        {
            //步兵
            if (Core.Helpers.Helper.Timer.IsHaveTimer(InfRedifKey))
            {
                Core.Helpers.Helper.Timer.DestroyTimer(InfRedifKey);
            }

            //骑兵
            if (Core.Helpers.Helper.Timer.IsHaveTimer(CavRedifKey))
            {
                Core.Helpers.Helper.Timer.DestroyTimer(CavRedifKey);
            }

            //弓箭兵
            if (Core.Helpers.Helper.Timer.IsHaveTimer(ArcRedifKey))
            {
                Core.Helpers.Helper.Timer.DestroyTimer(ArcRedifKey);
            }

            base.ClearData();
        }

        /// <summary>
        /// Stores the value through the base first so the click handlers can read it back with
        /// GetData. A value that is not a RedifInfo leaves every widget as it was.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);

            RedifInfo redifInfo = value as RedifInfo;
            if (redifInfo != null)
            {
                //公用UI
                gameObject.name = redifInfo.CityUID;
                CityName.text = redifInfo.CurPosition;
                CityType.text = GetCityType(redifInfo.CityType);
                // When the ruins battle service exists and reports the tile as hidden, both
                // coordinates show the question-mark string. Otherwise, for example, PosX 120 and
                // PosY 45 display as (120,45).
                RuinsBattleDataService ruinsDataService = API.DataService.Get<RuinsBattleDataService>();
                if (ruinsDataService != null && ruinsDataService.InvisiblePosInfo(redifInfo.PosX, redifInfo.PosY))
                {
                    mPosition.text = API.StringHelper.StringBuilder("(", API.Text.GetUIString("UI_QuestionMask"), ",", API.Text.GetUIString("UI_QuestionMask"), ")");
                }
                else
                {
                    mPosition.text = API.StringHelper.StringBuilder("(", redifInfo.PosX, ",", redifInfo.PosY, ")");
                }

                // Each setter reads only its own troop entry and writes only its own widgets and
                // timer key, so the order of these three calls does not matter.
                SetInfantryInfo(redifInfo);
                SetCavantryInfo(redifInfo);
                SetArcantryInfo(redifInfo);

                // The dissolve button is visible only for extra cities, which are exactly the
                // cities whose recruit buttons the setters hide.
                DissolveBtn.gameObject.SetActive(redifInfo.CityType == (int)CityVIs.UIEXTRACITY);
            }
        }

        //步兵
        private void SetInfantryInfo(RedifInfo redifInfo)
        {
            if (redifInfo != null)
            {
                // Both count labels get RedifCount, so the number matches whichever panel is
                // visible.
                InfantryRedifNum.text = redifInfo.Infantry.RedifCount.ToString();
                InfantryNum.text = redifInfo.Infantry.RedifCount.ToString();
                // The key is the prefix plus the CityUID. Any timer already under that key is
                // destroyed first, so rebinding the same city never runs two countdowns on this
                // slider.
                InfRedifKey = API.StringHelper.StringBuilder("InfRedifKey_Timer_", redifInfo.CityUID);

                if (Core.Helpers.Helper.Timer.IsHaveTimer(InfRedifKey))
                {
                    Core.Helpers.Helper.Timer.DestroyTimer(InfRedifKey);
                }
                // Extra-city layout: no recruit button, no scaling and no progress panel. The idle
                // panel appears only when RedifCount > 0, so a city with a count of 0 shows
                // neither panel.
                if (redifInfo.CityType == (int)CityVIs.UIEXTRACITY)
                {
                    InfantryBtn.gameObject.SetActive(false);
                    InfIconScale.enabled = false;
                    InfantryRecruitObj.SetActive(false);
                    // Icon and label state: gray with text 10 when there is no building, green
                    // with text 04 otherwise.
                    if (redifInfo.Infantry.BuildType == 0 || redifInfo.Infantry.BuildID == 0)
                    {
                        InfIcon.SetGray(true);
                        InftxtRecruit.text = API.Text.GetUIString("UI_SoliderSource_10");
                        InftxtRecruit.color = ColorGray;
                    }
                    else
                    {
                        InfIcon.SetGray(false);
                        InftxtRecruit.text = API.Text.GetUIString("UI_SoliderSource_04");
                        InftxtRecruit.color = ColorGreen;
                    }
                    InfNoRecruitObj.SetActive(redifInfo.Infantry.RedifCount > 0);
                }
                else
                {
                    InfantryBtn.gameObject.SetActive(true);
                    InfIconScale.enabled = true;
                    // bRedifing selects the progress panel and hides the idle panel, so only one
                    // of the two is shown.
                    if (redifInfo.Infantry.bRedifing)
                    {
                        InfantryRecruitObj.SetActive(true);
                        InfNoRecruitObj.SetActive(false);
                        // Once server time reaches EndRedifTime, the slider is full, the text is
                        // empty and no timer is started; the progress panel stays until the next
                        // SetData.
                        if (API.GameTime.GetServerTimestamp >= redifInfo.Infantry.EndRedifTime)
                        {
                            InfSlider.value = 1;
                            InfTimer.text = string.Empty;
                        }
                        else
                        {
                            // Worked case: start 1000, end 1600, server time 1450 gives 150 left
                            // out of 600 total. The slider reads 1 - 150/600 = 0.75, and the label
                            // formats 150 through ConvertSecondToDate.
                            var curLeftTime = redifInfo.Infantry.EndRedifTime - API.GameTime.GetServerTimestamp;
                            var totolTime = redifInfo.Infantry.EndRedifTime - redifInfo.Infantry.StartRedifTime;
                            InfSlider.value = 1f - (float)curLeftTime / (float)totolTime;
                            InfTimer.text = API.Text.GetUIString("UI_SoliderSource_05", API.Tools.ConvertSecondToDate(curLeftTime));

                            // The total duration travels in the timer's VarStore at index 0,
                            // because the callback receives only the count and this store;
                            // OnInfTimerCount reads it back with GetInt64(0).
                            Core.Var.VarStore varStore = Core.Var.VarStore.CreateVarStore();
                            varStore.AddInt64(totolTime);
                            // Starts a countdown of the remaining time under the per-city key,
                            // calling OnInfTimerCount on each count.
                            Core.Helpers.Helper.Timer.CreateCountTimer(InfRedifKey, curLeftTime, OnInfTimerCount, varStore);
                        }
                    }
                    else
                    {
                        // Not recruiting: the idle panel with its recruit button is shown, greyed
                        // when BuildType or BuildID is 0, using the same texts as the extra-city
                        // case.
                        InfantryRecruitObj.SetActive(false);
                        InfNoRecruitObj.SetActive(true);
                        if (redifInfo.Infantry.BuildType == 0 || redifInfo.Infantry.BuildID == 0)
                        {
                            InfIcon.SetGray(true);
                            InftxtRecruit.text = API.Text.GetUIString("UI_SoliderSource_10");
                            InftxtRecruit.color = ColorGray;
                        }
                        else
                        {
                            InfIcon.SetGray(false);
                            InftxtRecruit.text = API.Text.GetUIString("UI_SoliderSource_04");
                            InftxtRecruit.color = ColorGreen;
                        }
                    }
                }
            }
        }

        //骑兵
        private void SetCavantryInfo(RedifInfo redifInfo)
        {
            if (redifInfo != null)
            {
                // Mirrors SetInfantryInfo step for step, using the Cavalry entry, the Cav widgets
                // and OnCavTimerCount.
                CavantryRedifNum.text = redifInfo.Cavalry.RedifCount.ToString();
                CavalryNum.text = redifInfo.Cavalry.RedifCount.ToString();
                // The key is built from CavantryKey_Timer_ plus the CityUID, so after the first
                // SetData the field no longer holds its initial value. The existing-timer check,
                // ClearData and Destroy all use this rebuilt key.
                CavRedifKey = API.StringHelper.StringBuilder("CavantryKey_Timer_", redifInfo.CityUID);

                if (Core.Helpers.Helper.Timer.IsHaveTimer(CavRedifKey))
                {
                    Core.Helpers.Helper.Timer.DestroyTimer(CavRedifKey);
                }

                // Same extra-city layout as infantry: the idle panel shows only when the cavalry
                // RedifCount is above 0.
                if (redifInfo.CityType == (int)CityVIs.UIEXTRACITY)
                {
                    CavalryBtn.gameObject.SetActive(false);
                    CavIconScale.enabled = false;
                    CavalryRecruitObj.SetActive(false);
                    if (redifInfo.Cavalry.BuildType == 0 || redifInfo.Cavalry.BuildID == 0)
                    {
                        CavIcon.SetGray(true);
                        CavtxtRecruit.text = API.Text.GetUIString("UI_SoliderSource_10");
                        CavtxtRecruit.color = ColorGray;
                    }
                    else
                    {
                        CavIcon.SetGray(false);
                        CavtxtRecruit.text = API.Text.GetUIString("UI_SoliderSource_04");
                        CavtxtRecruit.color = ColorGreen;
                    }
                    CavNoRecruitObj.SetActive(redifInfo.Cavalry.RedifCount > 0);
                }
                else
                {
                    CavalryBtn.gameObject.SetActive(true);
                    CavIconScale.enabled = true;
                    if (redifInfo.Cavalry.bRedifing)
                    {
                        CavalryRecruitObj.SetActive(true);
                        CavNoRecruitObj.SetActive(false);
                        if (API.GameTime.GetServerTimestamp >= redifInfo.Cavalry.EndRedifTime)
                        {
                            CavSlider.value = 1;
                            CavTimer.text = string.Empty;
                        }
                        else
                        {
                            var curLeftTime = redifInfo.Cavalry.EndRedifTime - API.GameTime.GetServerTimestamp;
                            var totalTime = redifInfo.Cavalry.EndRedifTime - redifInfo.Cavalry.StartRedifTime;
                            // Same progress formula as infantry; for example, 30 left out of 120
                            // total gives 1 - 0.25 = 0.75.
                            CavSlider.value = 1f - (float)curLeftTime / (float)totalTime;
                            CavTimer.text = API.Text.GetUIString("UI_SoliderSource_05", API.Tools.ConvertSecondToDate(curLeftTime));

                            Core.Var.VarStore varStore = Core.Var.VarStore.CreateVarStore();
                            varStore.AddInt64(totalTime);
                            Core.Helpers.Helper.Timer.CreateCountTimer(CavRedifKey, curLeftTime, OnCavTimerCount, varStore);
                        }
                    }
                    else
                    {
                        CavalryRecruitObj.SetActive(false);
                        CavNoRecruitObj.SetActive(true);
                        if (redifInfo.Cavalry.BuildType == 0 || redifInfo.Cavalry.BuildID == 0)
                        {
                            CavIcon.SetGray(true);
                            CavtxtRecruit.text = API.Text.GetUIString("UI_SoliderSource_10");
                            CavtxtRecruit.color = ColorGray;
                        }
                        else
                        {
                            CavIcon.SetGray(false);
                            CavtxtRecruit.text = API.Text.GetUIString("UI_SoliderSource_04");
                            CavtxtRecruit.color = ColorGreen;
                        }
                    }
                }
            }
        }

        //弓箭兵
        private void SetArcantryInfo(RedifInfo redifInfo)
        {
            if (redifInfo != null)
            {
                // Mirrors SetInfantryInfo for the Archer entry, the Arc widgets and
                // OnArcTimerCount.
                ArcantryRedifNum.text = redifInfo.Archer.RedifCount.ToString();
                ArcherNum.text = redifInfo.Archer.RedifCount.ToString();
                // Unlike the cavalry key, this prefix equals the field's initial value, followed
                // by the CityUID.
                ArcRedifKey = API.StringHelper.StringBuilder("ArcRedifKey_Timer_", redifInfo.CityUID);

                if (Core.Helpers.Helper.Timer.IsHaveTimer(ArcRedifKey))
                {
                    Core.Helpers.Helper.Timer.DestroyTimer(ArcRedifKey);
                }
                if (redifInfo.CityType == (int)CityVIs.UIEXTRACITY)
                {
                    ArcherBtn.gameObject.SetActive(false);
                    ArcIconScale.enabled = false;
                    ArcherRecruitObj.SetActive(false);
                    if (redifInfo.Archer.BuildType == 0 || redifInfo.Archer.BuildID == 0)
                    {
                        ArcIcon.SetGray(true);
                        ArctxtRecruit.text = API.Text.GetUIString("UI_SoliderSource_10");
                        ArctxtRecruit.color = ColorGray;
                    }
                    else
                    {
                        ArcIcon.SetGray(false);
                        ArctxtRecruit.text = API.Text.GetUIString("UI_SoliderSource_04");
                        ArctxtRecruit.color = ColorGreen;
                    }
                    ArcNoRecruitObj.SetActive(redifInfo.Archer.RedifCount > 0);
                }
                else
                {
                    ArcherBtn.gameObject.SetActive(true);
                    ArcIconScale.enabled = true;
                    if (redifInfo.Archer.bRedifing)
                    {
                        ArcherRecruitObj.SetActive(true);
                        ArcNoRecruitObj.SetActive(false);
                        if (API.GameTime.GetServerTimestamp >= redifInfo.Archer.EndRedifTime)
                        {
                            ArcSlider.value = 1;
                            ArcTimer.text = string.Empty;
                        }
                        else
                        {
                            var curLeftTime = redifInfo.Archer.EndRedifTime - API.GameTime.GetServerTimestamp;
                            var totalTime = redifInfo.Archer.EndRedifTime - redifInfo.Archer.StartRedifTime;
                            // Same progress formula: the fraction of the total duration already
                            // elapsed.
                            ArcSlider.value = 1f - (float)curLeftTime / (float)totalTime;
                            ArcTimer.text = API.Text.GetUIString("UI_SoliderSource_05", API.Tools.ConvertSecondToDate(curLeftTime));

                            Core.Var.VarStore varStore = Core.Var.VarStore.CreateVarStore();
                            varStore.AddInt64(totalTime);
                            Core.Helpers.Helper.Timer.CreateCountTimer(ArcRedifKey, curLeftTime, OnArcTimerCount, varStore);
                        }
                    }
                    else
                    {
                        ArcherRecruitObj.SetActive(false);
                        ArcNoRecruitObj.SetActive(true);
                        if (redifInfo.Archer.BuildType == 0 || redifInfo.Archer.BuildID == 0)
                        {
                            ArcIcon.SetGray(true);
                            ArctxtRecruit.text = API.Text.GetUIString("UI_SoliderSource_10");
                            ArctxtRecruit.color = ColorGray;
                        }
                        else
                        {
                            ArcIcon.SetGray(false);
                            ArctxtRecruit.text = API.Text.GetUIString("UI_SoliderSource_04");
                            ArctxtRecruit.color = ColorGreen;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Timer callback. iCount is used as the time left, the same quantity SetInfantryInfo
        /// started the timer with. Below 1 the countdown is over and the column switches back to
        /// the idle panel; otherwise the slider and text are recomputed from the total in the
        /// VarStore, so iCount 60 with a total of 600 gives 0.9.
        /// </summary>
        private void OnInfTimerCount(int iCount, Core.Var.VarStore varStore)
        {
            if (iCount < 1)
            {
                InfantryRecruitObj.SetActive(false);
                InfNoRecruitObj.SetActive(true);
            }
            else
            {
                var totalTime = varStore.GetInt64(0);
                InfSlider.value = 1f - (float)iCount / (float)totalTime;
                InfTimer.text = API.Text.GetUIString("UI_SoliderSource_05", API.Tools.ConvertSecondToDate(iCount));
            }
        }

        /// <summary>
        /// Cavalry counterpart of OnInfTimerCount: below 1 it shows the idle panel, otherwise it
        /// updates CavSlider and CavTimer using the total stored at index 0.
        /// </summary>
        private void OnCavTimerCount(int iCount, Core.Var.VarStore varStore)
        {
            if (iCount < 1)
            {
                CavalryRecruitObj.SetActive(false);
                CavNoRecruitObj.SetActive(true);
            }
            else
            {
                var totalTime = varStore.GetInt64(0);
                CavSlider.value = 1f - (float)iCount / (float)totalTime;
                CavTimer.text = API.Text.GetUIString("UI_SoliderSource_05", API.Tools.ConvertSecondToDate(iCount));
            }

        }

        /// <summary>
        /// Archer counterpart of OnInfTimerCount: below 1 it shows the idle panel, otherwise it
        /// updates ArcSlider and ArcTimer using the total stored at index 0.
        /// </summary>
        private void OnArcTimerCount(int iCount, Core.Var.VarStore varStore)
        {
            if (iCount < 1)
            {
                ArcherRecruitObj.SetActive(false);
                ArcNoRecruitObj.SetActive(true);
            }
            else
            {
                var totalTime = varStore.GetInt64(0);
                ArcSlider.value = 1f - (float)iCount / (float)totalTime;
                ArcTimer.text = API.Text.GetUIString("UI_SoliderSource_05", API.Tools.ConvertSecondToDate(iCount));
            }
        }

        /// <summary>
        /// Maps a CityVIs value to its localized label. Any other value returns an empty string,
        /// which leaves the type label blank.
        /// </summary>
        private string GetCityType(int cityType)
        {
            switch (cityType)
            {
                case (int)CityVIs.UIMAINCITY:
                    return API.Text.GetUIString("Redeploy_ZhuCheng");

                case (int)CityVIs.UISUBCITY:
                    return API.Text.GetUIString("UISUBCITY");

                case (int)CityVIs.UIEXTRACITY:
                    return API.Text.GetUIString("UIEXTRACITY");
            }
            return string.Empty;
        }

        /// <summary>
        /// Performs the same timer teardown as ClearData, then drops widget references and removes
        /// the listeners that Init added. The null checks skip buttons that were never assigned.
        /// </summary>
        public override void Destroy()
        {
            //步兵
            if (Core.Helpers.Helper.Timer.IsHaveTimer(InfRedifKey))
            {
                Core.Helpers.Helper.Timer.DestroyTimer(InfRedifKey);
            }

            //骑兵
            if (Core.Helpers.Helper.Timer.IsHaveTimer(CavRedifKey))
            {
                Core.Helpers.Helper.Timer.DestroyTimer(CavRedifKey);
            }

            //弓箭兵
            if (Core.Helpers.Helper.Timer.IsHaveTimer(ArcRedifKey))
            {
                Core.Helpers.Helper.Timer.DestroyTimer(ArcRedifKey);
            }

            CityName = null;
            CityType = null;
            mPosition = null;
            if (mGoto != null)
            {
                mGoto.onClick.RemoveListener(JumpToHandler);
            }
            InfantryRecruitObj = null;
            InfNoRecruitObj = null;
            InfantryNum = null;
            InfantryRedifNum = null;
            InfSlider = null;
            InfTimer = null;
            if (InfantryBtn != null)
            {
                InfantryBtn.onClick.RemoveListener(RedifInfHandler);
                InfantryBtn = null;
            }
            CavalryRecruitObj = null;
            CavNoRecruitObj = null;
            CavalryNum = null;
            CavantryRedifNum = null;
            CavSlider = null;
            CavTimer = null;
            if (CavalryBtn != null)
            {
                CavalryBtn.onClick.RemoveListener(RedifCavHandler);
                CavalryBtn = null;
            }
            ArcherRecruitObj = null;
            ArcNoRecruitObj = null;
            ArcherNum = null;
            ArcantryRedifNum = null;
            ArcSlider = null;
            ArcTimer = null;
            if (ArcherBtn != null)
            {
                ArcherBtn.onClick.RemoveListener(RedifArcHandler);
                ArcherBtn = null;
            }
            if (DissolveBtn != null)
            {
                DissolveBtn.onClick.RemoveListener(OnClickDissolve);
                DissolveBtn = null;
            }

            // Base teardown runs last, after this row's own timers and listeners are gone.
            base.Destroy();
        }
    }
}

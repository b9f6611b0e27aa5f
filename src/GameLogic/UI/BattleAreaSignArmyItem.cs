/*
 * Shows an army the player can sign up for the arena: a troop bar, the city name with an underline
 * sized to it, and an icon for where the army is stationed. OnShow stores the
 * ArenaArmyItemCellData from VarStore slot 0, writes the army's soldier count and a summed maximum
 * onto the passed General, and draws from those values. The maximum comes from GetMaxMaxSoldiers,
 * which adds up the capacity of every general in GeneralInfoService that shares the army ID.
 * ShowCurrent and ShowArmyPosIcon read the stored cell data and the widgets found in OnStart.
 */
using System;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using UnityEngine;
using UnityEngine.UI.Extends;
using UnityEngine.UI;

namespace Civilization.GameLogic.UI
{
    public class BattleAreaSignArmyItem : HeroItemBase
    {
        /// <summary>
        /// This field is kept across calls, so ShowCurrent can use the data from the most recent
        /// OnShow.
        /// </summary>
        private ArenaArmyItemCellData mArenaArmyItemCellData;

        private CText CityName;         //显示选中城市名称
        private Slider mSliderTroops;   //当前部队士兵进度条
        private CText mNum;             //当前部队士兵数量/当前城内部队最大士兵数量
        private RectTransform mCityNameLine;
        private CImage mImgCityIconBg;
        private CImage mImgCityIcon;
        private GameObject mSelectedState;      //选中状态

        /// <summary>
        /// 构造
        /// </summary>
        public BattleAreaSignArmyItem(GameObject go) : base(go)
        {

        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            this.CityName = API.UITools.GetChild<CText>("SelfInfo/Player/txtCityName", mRoot);
            this.mSliderTroops = API.UITools.GetChild<Slider>("SliderTroops", mRoot);
            this.mNum = API.UITools.GetChild<CText>("SliderTroops/SliderText", mRoot);
            this.mCityNameLine = API.UITools.GetChild<RectTransform>("SelfInfo/Player/imgLine", mRoot);
            this.mImgCityIcon = API.UITools.GetChild<CImage>("SelfInfo/Player/ImgCityIconBg/ImgCityIcon", mRoot);
            this.mImgCityIconBg = API.UITools.GetChild<CImage>("SelfInfo/Player/ImgCityIconBg", mRoot);
            this.mSelectedState = API.UITools.GetChild("SelectedState", mRoot);
        }

        /// <summary>
        /// 显示
        /// </summary>
        public override void OnShow(General general, VarStore varStore = null)
        {
            base.OnShow(general, varStore);

            this.NameBg.SetActive(false);
            this.mAmount.gameObject.SetActive(false);
            // At this point mArenaArmyItemCellData still holds the data from the previous show, so
            // the old city name is shown until the second call below.
            this.ShowCurrent();
            if (varStore != null)
            {
                this.mArenaArmyItemCellData = varStore.GetObject(0) as ArenaArmyItemCellData;

                if (this.mArenaArmyItemCellData != null)
                {
                    //获取士兵数量
                    general.nCurSoldiers = this.mArenaArmyItemCellData.army.nSoldiers;
                    //获取当前城最大兵力
                    general.nMaxSoldiers = this.GetMaxMaxSoldiers(general.strArmyID);


                    // For example, 1200 soldiers against a summed maximum of 2000 gives 0.6. A
                    // maximum of 0, as when the service is not running, gives an empty bar.
                    if (general.nMaxSoldiers > 0)
                        this.mSliderTroops.value = general.nCurSoldiers / (float)general.nMaxSoldiers;
                    else
                        this.mSliderTroops.value = 0;
                    this.mNum.text = API.StringHelper.StringBuilder(general.nCurSoldiers, "/", general.nMaxSoldiers);

                    //判断是否是当前选中城市
                    this.ShowCurrent();
                    // The army counts as being in the main city when its city UID equals the
                    // role's main city UID. This only changes the icon for CITY_PRESIDENT.
                    this.ShowArmyPosIcon(this.mArenaArmyItemCellData.CityUID.Equals(API.Role.MainCityUID), this.mArenaArmyItemCellData.army.ArmyPos);
                    SetTextGeneralState(string.Empty);
                    SetHeroIconColor(Color.white);
                    SetButton(true);
                    SetArmyStateTime(0);

                    if (mSelectedState != null)
                    {
                        mSelectedState.gameObject.SetActive(this.mArenaArmyItemCellData.BChoosed);
                    }
                }
            }
        }

        /// <summary>
        /// 隐藏
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public override void OnDestroy()
        {
            this.CityName = null;
            this.mSliderTroops = null;
            this.mNum = null;
            this.mCityNameLine = null;
            this.mImgCityIconBg = null;
            this.mImgCityIcon = null;
            this.mSelectedState = null;
            base.OnDestroy();
        }

        #region Private
        /// <summary>
        /// 判断当前的选中城市
        /// </summary>
        private void ShowCurrent()
        {
            if (this.mArenaArmyItemCellData != null)
            {
                //显示选中城市名称
                this.CityName.text = this.mArenaArmyItemCellData.mCityName;

                // The underline takes the text's preferred width and a fixed height of 2, so it
                // must run after the name text is set.
                this.mCityNameLine.sizeDelta = new Vector2(this.CityName.preferredWidth, 2);
            }
        }

        private void ShowArmyPosIcon(bool mainCity, ARMY_POS pos)
        {
            // Each known position picks a background sprite and an icon sprite; any other position
            // leaves both images as they were.
            switch (pos)
            {
                case ARMY_POS.CITY_PRESIDENT:
                    {
                        this.mImgCityIconBg.ChangeSprite("UI_FuncBtn_1");
                        this.mImgCityIcon.ChangeSprite(mainCity ? "UI_BuildFunc_SetMain" : "UI_BuildFunc_Auxiliary");
                    }
                    break;
                case ARMY_POS.GUILD_BARRACKS:
                    {
                        this.mImgCityIconBg.ChangeSprite("UI_FuncBtn_4");
                        this.mImgCityIcon.ChangeSprite("UI_BuildFunc_AllianceBarracks");
                    }
                    break;
                case ARMY_POS.GUILD_FORT:
                    {
                        this.mImgCityIconBg.ChangeSprite("UI_FuncBtn_4");
                        this.mImgCityIcon.ChangeSprite("UI_BuildFunc_Fortess");
                    }
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// 获取当前城池武将最大兵力
        /// </summary>
        /// <returns></returns>
        private int GetMaxMaxSoldiers(string ArmyUID)
        {
            int maxCount = 0;
            // If the GeneralInfoService is not running, the result is 0.
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                GeneralInfoService service = API.DataService.Get<GeneralInfoService>();
                General g = null;
                for (int i = 0; i < service.GetGenerals.Count; i++)
                {
                    g = service.GetGenerals[i];
                    // Generals with no army ID are skipped, and each match adds its own capacity.
                    // For example, three generals with 500, 700 and 800 give 2000.
                    if (g != null && !string.IsNullOrEmpty(g.strArmyID) && g.strArmyID.Equals(ArmyUID))
                    {
                        maxCount = maxCount + g.nMaxSoldiers;
                    }

                }
            }
            return maxCount;
        }
        #endregion
    }
}

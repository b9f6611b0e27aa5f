/*
 * Shows one side of a battle report: it fills the player name, formation name and
 * remaining-strength bar from a prefab root, and builds one hero card per hero by cloning a hidden
 * template cell. Refresh disposes any old cards and rebuilds them, and ShowAmountInfo later writes
 * soldier counts onto those cards. Results are matched to heroes by comparing armyPos with mIndex.
 * Count updates find a card by the hero's index in heroList, so Refresh must run before
 * ShowAmountInfo. HeroCell is the component added to each clone; its Init must run before SetData
 * and ShowResultInfo, because both use the child widgets that Init looks up.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Plain helper, not a component: it holds references into an existing prefab instance and owns
    /// the hero cards it creates under that prefab's grid.
    /// </summary>
    public class ArmyFrameUI
    {
        /// <summary>
        /// Root of the frame prefab; every child path in OnStart is resolved relative to it.
        /// </summary>
        private GameObject mGo;

        private Slider mSlider;
        private CText mPowerText;
        private CText mPlayerName;
        private CText mFormationName;


        /// <summary>
        /// Template card that is never filled itself; each clone is placed under the template's
        /// parent at the template's local position.
        /// </summary>
        private GameObject mHeroCellObj;

        /// <summary>
        /// One entry per hero card, in heroList order; may hold null placeholders for heroes that
        /// have no matching result, so use index i as the heroList index.
        /// </summary>
        private List<GameObject> mItemList = new List<GameObject>();

        private ShowAttack mShowAttack;

        /// <summary>
        /// A null root leaves every widget field null; each draw method checks its widget, and
        /// ShowGridItem checks mHeroCellObj, so such an instance draws nothing.
        /// </summary>
        public ArmyFrameUI(GameObject go)
        {
            if (go == null)
            {
                return;
            }

            mGo = go;

            OnStart();
        }

        private void OnStart()
        {
            mSlider = API.UITools.GetChild<Slider>("Power/PowerSlider",mGo);
            mPowerText = API.UITools.GetChild<CText>("Power/PowerText",mGo);
            mPlayerName = API.UITools.GetChild<CText>("Name/PlayerName/PowerText",mGo);
            mFormationName = API.UITools.GetChild<CText>("Formation/FormationName/PowerText",mGo);
            mHeroCellObj = API.UITools.GetChild("Formation/Grid/Hero",mGo);
        }


        #region public method
        /// <summary>
        /// The side flag is stored before drawing because ShowMainAmounts reads it later. A null
        /// army changes nothing, including the existing cards, because Dispose runs only inside
        /// ShowGridItem.
        /// </summary>
        public void Refresh(ArmyFrame army, List<TeamResult> resultList, ShowAttack showAttack)
        {
            mShowAttack = showAttack;

            if (army != null)
            {
                ShowPlayerName(army);
                ShowFormationName(army);
                ShowGridItem(army, resultList);
            }  
            
        }



        /// <summary>
        /// The bar and total are always updated here, and may be cleared; per-card counts are
        /// written only when a result list is given.
        /// </summary>
        public void ShowAmountInfo(ArmyFrame army, List<TeamResult> teamResultList)
        {
            if (army != null && mItemList != null)
            {
                ShowMainAmounts(army, teamResultList);
                if (teamResultList != null)
                {
                    ShowGridItemAmount(army, teamResultList);
                }
            }
        }

        /// <summary>
        /// Shows or hides the statistics node on every live card; null placeholder slots are
        /// skipped.
        /// </summary>
        public void ActiveAllResultText(bool isShow) 
        {
            for (int i = 0; i < mItemList.Count; i++)
            {
                if (mItemList[i] != null)
                {
                    GameObject obj = mItemList[i];
                    HeroCell heroCell = obj.GetComponent<HeroCell>();
                    if (heroCell != null)
                    {
                       heroCell.ActiveResultText(isShow);
                    }
                }
            }
        }

        /// <summary>
        /// With a name and an alliance, both are formatted into one localized string; with a name
        /// only, the raw name is shown; with no name, a fixed localized label is used.
        /// </summary>
        private void ShowPlayerName(ArmyFrame army) 
        {
            if (mPlayerName != null)
            {
                if (!string.IsNullOrEmpty(army.playerName))
                {
                    if (!string.IsNullOrEmpty(army.allianceName))
                    {
                        mPlayerName.text = API.Text.GetUIString("UIBattleReport_name_alliance", army.playerName, army.allianceName);
                    }
                    else
                    {
                        mPlayerName.text = army.playerName;
                    }
                }
                else
                {
                    mPlayerName.text = API.Text.GetUIString("UIBattleReport_Shoujun");
                }
            }
        }

        /// <summary>
        /// The formation name from the data table is itself a text key and is localized again. If
        /// the serializer or the formation id is missing, the label keeps its previous text.
        /// </summary>
        private void ShowFormationName(ArmyFrame army)
        {
            if (mFormationName != null)
            {
                DFormationSer formationSer = API.Serial.GetXmlSerializer<DFormationSer>(string.Empty);

                if (formationSer != null)
                {
                    DFormationInfo formationInfo = formationSer.GetFormationById(army.formationId);

                    if (formationInfo != null)
                    {
                        mFormationName.text = API.Text.GetUIString(formationInfo.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Without results, the bar and text are cleared only for a defender that is not the local
        /// role, or an attacker that is the local role; in every other case the previous values
        /// stay.
        /// </summary>
        private void ShowMainAmounts(ArmyFrame army, List<TeamResult> teamResultList)
        {
            if (teamResultList == null || teamResultList.Count == 0)
            {
                if ((mShowAttack == ShowAttack.Defend && army.playerName != API.Role.Name) || (mShowAttack == ShowAttack.Attack && army.playerName == API.Role.Name))
                {
                    if (mPowerText != null)
                    {
                        mPowerText.text = string.Empty;
                    }

                    if (mSlider != null)
                    {
                        mSlider.value = 0;
                    }
                }
            }
            else
            {
                // Sums the surviving soldiers of all teams, e.g. teams with 200, 150 and 0 give
                // 350; against TeamMax 500 the bar reads 0.7 and the text shows 350 of 500.
                int restTotal = 0;
                for (int i = 0; i < teamResultList.Count; i++)
                {
                    restTotal += teamResultList[i].soliderCount;
                }

                if (mSlider != null)
                {
                    // Both operands are cast to float; integer division would give 350 / 500 = 0
                    // and leave the bar empty.
                    mSlider.value = (float)restTotal / (float)army.TeamMax;
                }

                if (mPowerText != null)
                {
                    mPowerText.text = API.Text.GetUIString("BattleReportHP", restTotal, army.TeamMax);
                }
            }
        }

        /// <summary>
        /// For each result, every hero with a matching mIndex is updated through the card at the
        /// same index i. The Count check skips heroes that have no card slot. If two results share
        /// an armyPos, the later one is written last and wins.
        /// </summary>
        private void ShowGridItemAmount(ArmyFrame army, List<TeamResult> teamResultList)
        {

            for (int j = 0; j < teamResultList.Count; j++)
            {
                for (int i = 0; i < army.heroList.Count; i++)
                {
                    if (army.heroList[i].mIndex == teamResultList[j].armyPos)
                    {
                        if (mItemList.Count > i)
                        {
                            GameObject obj = mItemList[i];

                            if (obj != null)
                            {
                                HeroCell heroCell = obj.GetComponent<HeroCell>();

                                if (heroCell != null)
                                {
                                    heroCell.ShowItemAmount(teamResultList[j].soliderCount, army.heroList[i].TeamNumMax);
                                    // A card whose team has no soldiers left turns grey, and its
                                    // quality effect is switched off so a defeated hero does not
                                    // glow.
                                    bool isGray = heroCell.ShowIconGrey(teamResultList[j].soliderCount);

                                    if (isGray)
                                    {
                                        heroCell.CancleHeroEffect();
                                    }

                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Old cards are destroyed first so repeated refreshes do not pile up clones. With results,
        /// only heroes that have a matching result get a card. Without results, every hero gets a
        /// card with placeholder statistics.
        /// </summary>
        private void ShowGridItem(ArmyFrame army, List<TeamResult> resultList)
        {
            Dispose();

            if (mHeroCellObj != null && army.heroList != null && army.heroList.Count > 0 && resultList != null && resultList.Count > 0)
            {
                for (int i = 0; i < army.heroList.Count; i++)
                {
                    int index = -1;
                    // The loop does not stop at the first match, so when several results share an
                    // armyPos the last one is used.
                    for (int j = 0; j < resultList.Count; j++)
                    {
                        if (army.heroList[i].mIndex == resultList[j].armyPos)
                        {
                            index = j;
                        }
                    }

                    // When results are given, a hero with no matching result gets no card, and an
                    // empty slot keeps later heroes' positions in mItemList aligned with heroList.
                    if (index != -1)
                    {
                        GameObject obj = CreatGridItem(mHeroCellObj, army.heroList[i], resultList[index]);

                        if (obj != null)
                        {
                            mItemList.Add(obj);
                        }
                    }
                    else
                    {
                        mItemList.Add(null);
                    }
                }
            }
            else if (mHeroCellObj != null && army.heroList != null && army.heroList.Count > 0)
            {
                for (int i = 0; i < army.heroList.Count; i++)
                {
                    GameObject obj = CreatGridItem(mHeroCellObj, army.heroList[i], null);

                    if (obj != null)
                    {
                        mItemList.Add(obj);
                    }
                }
            }

        }

        /// <summary>
        /// Clones the template, adds a HeroCell, then parents, scales and positions the clone to
        /// match the template. Init runs before SetData and ShowResultInfo because they write to
        /// widgets that Init resolves. A null resultData shows placeholder statistics. Returns null
        /// if the clone or the component cannot be made.
        /// </summary>
        private GameObject CreatGridItem(GameObject item, HeroFrame hero, TeamResult resultData)
        {
            GameObject obj = Civilization.Core.Helpers.Helper.Asset.Instantiate(item.gameObject) as GameObject;

            if (obj == null)
            {
                return null;
            }

            HeroCell heroCell = obj.AddComponent<HeroCell>();

            if (heroCell == null)
            {
                return null;
            }

            heroCell.transform.SetParent(item.transform.parent); //设置Parent之后localPosition会发生改变，需重新设置
            heroCell.transform.localScale = Vector3.one;
            heroCell.transform.localPosition = item.transform.localPosition;
            // Activated explicitly, whatever active state the template had.
            heroCell.gameObject.SetActive(true);

            heroCell.Init();
            heroCell.SetData(hero);
            heroCell.ShowResultInfo(resultData);

            return obj;
        }

        /// <summary>
        /// While the game is playing, each card's HeroCell.Destroy runs before its GameObject is
        /// destroyed, and null placeholders are skipped. When not playing, nothing is destroyed and
        /// the list is only emptied.
        /// </summary>
        public void Dispose()
        {
            for (int i = 0; i < mItemList.Count; i++)
            {
                if (Application.isPlaying)
                {
                    if (mItemList[i] != null && mItemList[i].gameObject != null)
                    {
                        HeroCell hero = mItemList[i].gameObject.GetComponent<HeroCell>();
                        if (hero != null)
                        {
                            hero.Destroy();
                        }
                    }

                    if (mItemList[i] != null && mItemList[i].gameObject != null)
                    {
                        Civilization.Core.Helpers.Helper.Asset.Destroy(mItemList[i].gameObject);
                    }
                }
            }

            mItemList.Clear();
        }
        #endregion

        #region HeroCell

        /// <summary>
        /// Component added at runtime to each cloned card; it binds the card's children and shows
        /// the hero's identity, stars, soldier type, quality effect and battle statistics.
        /// </summary>
        public class HeroCell : ScrollCellBase
        {
            #region widget

            private CText mPosition;
            private CText mName;
            private CText mLvl;

            private Slider mSliderTeam;
            private CText mTeam;

            private CPhotoImage mIcon;

            private GameObject mEffectFour;
            private GameObject mEffectFive;
            private GameObject mEffectSix;


            /// <summary>
            /// Star transforms in child order; index i is the i-th star, and starChildCount caches
            /// how many there are.
            /// </summary>
            private List<Transform> mStarsList = new List<Transform>();
            private GameObject mStarFather;
            private int starChildCount;

            /// <summary>
            /// 战斗结算战报
            /// </summary>
            private GameObject mgoResultObj;
            private CText mlbNomalAttackDamage;
            private CText mlbAttackTimeSum;
            private CText mlbHelpNums;
            private CText mlbSaveNums;
            private CText mlbLoseNums;
            private CText mlbWoundNums;
            private CImage mspSoldierType;
            #endregion

            /// <summary>
            /// Resolves every widget by path under the card. Init expects a "Stars" child, because
            /// its child count is read directly.
            /// </summary>
            public override void Init()
            {
                mPosition = this.GetChild<CText>("position/positiontext");
                mName = this.GetChild<CText>("name");
                mLvl = this.GetChild<CText>("lvl");
                mSliderTeam = this.GetChild<Slider>("PowerSlider");
                mTeam = this.GetChild<CText>("teamNum");
                mIcon = this.GetChild<CPhotoImage>("Mask/portrait");

                mStarFather = GetChild("Stars");
                mspSoldierType = this.GetChild<CImage>("imgType");
                mEffectFour = GetChild("Effect/4");
                mEffectFive = GetChild("Effect/5");
                mEffectSix = GetChild("Effect/6");
                starChildCount = mStarFather.transform.childCount;
                for (int i = 0; i < starChildCount; i++)
                {
                    mStarsList.Add(mStarFather.transform.GetChild(i));
                }


                mgoResultObj = GetChild("resultNode");
                mlbNomalAttackDamage = this.GetChild<CText>("resultNode/Text1");
                mlbAttackTimeSum = this.GetChild<CText>("resultNode/Text2");
                mlbHelpNums = this.GetChild<CText>("resultNode/Text3");
                mlbSaveNums = this.GetChild<CText>("resultNode/Text4");
                mlbLoseNums = this.GetChild<CText>("resultNode/Text5");
                mlbWoundNums = this.GetChild<CText>("resultNode/Text6");

            }

            /// <summary>
            /// After base cleanup, drops the references to the portrait, name and level widgets;
            /// the other widget references are kept.
            /// </summary>
            public override void Destroy()
            {
                base.Destroy();

                if (mIcon != null)
                {
                    mIcon = null;
                }
                mName = null;
                mLvl = null;
            }

            #region public method
            /// <summary>
            /// Returns early, leaving the widgets as cloned, when the value is not a HeroFrame, the
            /// hero serializer is unavailable, or the hero id has no table entry. Otherwise it
            /// draws position, name, level, portrait, stars, soldier type and quality effect.
            /// </summary>
            public override void SetData(object value)
            {
                HeroFrame hero = value as HeroFrame;

                if (hero == null)
                {
                    return;
                }

                HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
                if (heroSer == null)
                {
                    return;
                }

                HeroInfo heroInfo = heroSer.GetHeroInfoByHeroId(hero.HeroId);

                if (heroInfo == null)
                {
                    return;
                }

                ShowPosition(hero);
                ShowName(heroInfo.CharacterSuitID);
                ShowLevel(hero);
                ShowCardIcon(hero);
                ShowStarsInfo(hero);
                ShowSoldierType(hero);
                ShowHeroEffect(heroInfo);
            }
            /// <summary>
            /// Picks the icon for the hero's soldier sub-type and resizes the image to that sprite.
            /// It expects both the serializer and the imgType child to exist.
            /// </summary>
            public void ShowSoldierType(HeroFrame hero)
            {

                SoldierSubTypeLvSerializer SoldierSers = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();

                mspSoldierType.ChangeSprite(SoldierSers.GetSoldierIcon(hero.mSoldierType));
                mspSoldierType.SetNativeSize();

            }

            /// <summary>
            /// With a result, shows damage, attack count, skill count, restored, lost and wounded
            /// soldiers. Without a result, every label shows 0 except the attack count, which is
            /// left blank. Each label is reactivated in both cases.
            /// </summary>
            public void ShowResultInfo(TeamResult teamResult)
            {
                if (teamResult != null)
                {
                    // 显示结果文本
                    mlbNomalAttackDamage.gameObject.SetActive(true);
                    mlbNomalAttackDamage.text = API.StringHelper.StringBuilder(teamResult.comAtkDamageSum);

                    mlbAttackTimeSum.gameObject.SetActive(true);
                    mlbAttackTimeSum.text = API.StringHelper.StringBuilder(teamResult.attackTimeSum);

                    mlbHelpNums.gameObject.SetActive(true);
                    mlbHelpNums.text = API.StringHelper.StringBuilder(teamResult.teamSkillCountSum);

                    mlbSaveNums.gameObject.SetActive(true);
                    mlbSaveNums.text = API.StringHelper.StringBuilder(teamResult.restoreSoliderCountSum);

                    mlbLoseNums.gameObject.SetActive(true);
                    mlbLoseNums.text = API.StringHelper.StringBuilder(teamResult.loseSoliderCountSum);

                    mlbWoundNums.gameObject.SetActive(true);
                    mlbWoundNums.text = API.StringHelper.StringBuilder(teamResult.wounderSoliderCountSum);
                }
                else
                {
                    mlbNomalAttackDamage.gameObject.SetActive(true);
                    mlbNomalAttackDamage.text = API.StringHelper.StringBuilder(0);

                    mlbAttackTimeSum.gameObject.SetActive(true);
                    mlbAttackTimeSum.text = string.Empty;

                    mlbHelpNums.gameObject.SetActive(true);
                    mlbHelpNums.text = API.StringHelper.StringBuilder(0);

                    mlbSaveNums.gameObject.SetActive(true);
                    mlbSaveNums.text = API.StringHelper.StringBuilder(0);

                    mlbLoseNums.gameObject.SetActive(true);
                    mlbLoseNums.text = API.StringHelper.StringBuilder(0);

                    mlbWoundNums.gameObject.SetActive(true);
                    mlbWoundNums.text = API.StringHelper.StringBuilder(0);
                }
            }

            private void ShowStarsInfo(HeroFrame hero)
            {

                // 隐藏或者显示星星
                for (int i = 0; i < starChildCount; i++)
                {
                    if (mStarsList.Count > i)
                    {
                        if (i < hero.RankLevel)
                        {
                            mStarsList[i].gameObject.SetActive(true);
                        }
                        else
                        {
                            mStarsList[i].gameObject.SetActive(false);
                        }
                    }
                }


                // Red stars recolor the first redRankLevel stars with the upgrade sprite, e.g. a
                // value of 2 changes stars 0 and 1. Values of 0 or below, or above the star count,
                // change nothing.
                int starDelta = hero.redRankLevel;
                if (starDelta > 0 && starDelta <= starChildCount)
                {
                    for (int i = 0; i < hero.redRankLevel; i++)
                    {
                        CImage tmpCimg = mStarsList[i].GetComponent<CImage>();
                        tmpCimg.ChangeSprite("UI_CardInfo_UpgradeStar");
                    }
                }
            }
            #endregion

            /// <summary>
            /// Toggles the whole statistics node; ArmyFrameUI.ActiveAllResultText calls this on
            /// every card.
            /// </summary>
            public void ActiveResultText(bool isShow)
            {
                mgoResultObj.SetActive(isShow);
            }

            #region private method
            /// <summary>
            /// 设置位置
            /// </summary>
            private void ShowPosition(HeroFrame hero)
            {
                // The station name is localized first; any result containing "Repo" is replaced
                // with a single space.
                if (mPosition != null)
                {
                    string str = API.Text.GetUIString(hero.stationName);
                    if (!string.IsNullOrEmpty(str) && str.Contains("Repo"))
                    {
                        mPosition.text = " ";
                    }
                    else
                    {
                        mPosition.text = str;
                    }
                }
            }

            /// <summary>
            /// 显示名字
            /// </summary>
            private void ShowName(int suitId)
            {
                // The name key is built from the suit id, e.g. suit 12 looks up "HeroSuit_12".
                if (mName != null)
                {
                    string name = API.Text.GetNameString("HeroSuit_" + suitId);
                    mName.text = name;
                }
            }

            /// <summary>
            /// 级别
            /// </summary>
            private void ShowLevel(HeroFrame hero)
            {
                if (mLvl != null)
                {
                    // The level number is passed as an argument to the "UI_Level" format string.
                    mLvl.text = API.Text.GetUIString("UI_Level", hero.Level.ToString());
                }
            }

            /// <summary>
            /// 显示图片
            /// </summary>
            private void ShowCardIcon(HeroFrame hero)
            {
                if (mIcon != null)
                {
                    // The portrait path comes from the hero id, and the icon is then made visible.
                    mIcon.SetTexture(API.UITools.GetHeroPath(hero.HeroId), null);
                    mIcon.gameObject.SetActive(true);
                }
            }

            /// <summary>
            /// Shows current against maximum soldiers, e.g. 300 and 500 give a bar of 0.6 and the
            /// text "300/500".
            /// </summary>
            public void ShowItemAmount(int nowNums, int oldNums)
            {
                if (mSliderTeam != null)
                {
                    mSliderTeam.value = (float)nowNums / (float)oldNums;
                }

                if (mTeam != null)
                {
                    mTeam.text = API.StringHelper.StringBuilder(nowNums, "/", oldNums);
                }
            }

            /// <summary>
            /// Greys the portrait exactly when no soldiers remain. Returns true only if the icon
            /// exists and the count is 0; the caller uses that to switch off effects.
            /// </summary>
            public bool ShowIconGrey(int nowNums)
            {
                if (mIcon != null)
                {
                    mIcon.SetGray(nowNums == 0);

                    if (nowNums == 0)
                    {
                        return true;
                    }

                    return false;
                }
                return false;
            }

            /// <summary>
            /// Blue shows no effect, Purple shows effect 4, and Red shows effect 6. Orange shows
            /// effect 5 for a normal card, effect 6 for a super card, and neither for any other
            /// super-card value. Other colors leave the effects unchanged. It does nothing if any
            /// effect node is missing.
            /// </summary>
            protected void ShowHeroEffect(HeroInfo heroInfo)
            {
                if (heroInfo == null || mEffectFour == null || mEffectFive == null || mEffectSix == null)
                {
                    return;
                }

                switch (heroInfo.Color)
                {
                    case (int)CardColor.Blue:
                        mEffectFour.SetActive(false);
                        mEffectFive.SetActive(false);
                        mEffectSix.SetActive(false);
                        break;
                    case (int)CardColor.Purple:
                        mEffectFive.SetActive(false);
                        mEffectFour.SetActive(true);
                        mEffectSix.SetActive(false);
                        break;

                    case (int)CardColor.Orange:
                        mEffectFour.SetActive(false);
                        mEffectFive.SetActive(heroInfo.SuperCard == (int)SuperCardType.None);
                        mEffectSix.SetActive(heroInfo.SuperCard == (int)SuperCardType.SuperCard);
                        break;
                    case (int)CardColor.Red:

                        mEffectFour.SetActive(false);
                        mEffectFive.SetActive(false);
                        mEffectSix.SetActive(true);
                        break;
                }
            }

            /// <summary>
            /// Hides all three quality effects; used for heroes whose team was wiped out.
            /// </summary>
            public void CancleHeroEffect()
            {
                if (mEffectFour == null || mEffectFive == null || mEffectSix == null)
                {
                    return;
                }

                mEffectFour.SetActive(false);
                mEffectFive.SetActive(false);
                mEffectSix.SetActive(false);
            }
            #endregion

        }
        #endregion
    }
}

/*
 * Builds the back side of a hero card: bond groups that list the heroes each bond needs, the stat
 * bonuses it grants, and the hero's legend text. Hero names are coloured by whether the player
 * owns them. OnStart caches the handbook, the bond template, the legend rect and the legend CText.
 * That CText is both the legend display and the template cloned for every name and bonus line. The
 * bond helpers return the height they take up, built from a fixed 17.5 step and fixed offsets.
 * CreateBondGroupObject places a group copy at a given y.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class HeroCardBackSubUI : ISubUI
    {
        CImage mContentBg;
        GameObject mBondGroupObject;
        RectTransform mBondParent;
        RectTransform mLegendRect;
        CText mText;
        GameObject mHandBookObject;

        float fInitPosY = -15;
        /// <summary>
        /// Vertical step for laid-out text. A block of n entries in two columns spans (2 * ceil(n /
        /// 2) - 1) steps.
        /// </summary>
        float fTextCellY = 17.5f;

        const string BondNamePrefix = "BondID";

        /// <summary>
        /// Grey marks an unowned hero, and also every bonus line of a bond that has any unowned
        /// hero; white marks owned ones.
        /// </summary>
        readonly Color HERO_INACTIVE_COLOR = Color.grey;
        readonly Color HERO_ACTIVE_COLOR = Color.white;

        public HeroCardBackSubUI(GameObject go) :
            base(go, 0, false, false)
        {

        }

        public override void OnStart()
        {
            base.OnStart();
            mContentBg = this.GetComponent<CImage>();
            mBondGroupObject = GetChild("HandBook/HandBook/Bond");
            mBondParent = GetChild<RectTransform>("HandBook/HandBook");
            mLegendRect = GetChild<RectTransform>("Legend");
            mHandBookObject = GetChild("HandBook");
            mText = GetChild<CText>("Legend/Text");
            
        }

        public override void Open(VarStore store)
        {
            base.Open(store);
        }

        public override void Close()
        {
            base.Close();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            mContentBg = null;
            mBondGroupObject = null;
            mBondParent = null;
            mLegendRect = null;
            mText = null;
            mHandBookObject = null;
        }

        /// <summary>
        /// 生成羁绊组
        /// </summary>
        /// <param name="go">模板</param>
        /// <param name="heroList">羁绊英雄ID列表</param>
        /// <param name="packId">属性包Id</param>
        /// <param name="bondId">羁绊Key</param>
        /// <returns></returns>
        private float CreateBondGroup(GameObject go, List<string> heroList, int packId, int bondId)
        {
            float prefferdTotalHeight = 0.0f;

            CText textHeroName = API.UITools.GetChild<CText>("Hero", go);
            GameObject heroParent = API.UITools.GetChild("Hero/Names", go);
            GameObject proppackParent = API.UITools.GetChild("Prop/Names", go);
            RectTransform propTitle = API.UITools.GetChild<RectTransform>("Prop", go);

            // All four template children must exist; otherwise the group is left untouched and the
            // height is 0.
            if (textHeroName
                && heroParent
                && proppackParent
                && propTitle)
            {
                bool active = true;
                // active starts true, and CreateHeroToCollect clears it when any listed hero is
                // not owned. It then picks the bonus colour and the heading text.
                prefferdTotalHeight = CreateHeroToCollect(heroParent, heroList, ref active);

                //加上属性名的高度
                prefferdTotalHeight += 32;

                //属性名之上的英雄列表高度
                prefferdTotalHeight += 50;

                Civilization.Lanuch.Serializer.HeroPropPackSerializer serHeroPropPack;
                serHeroPropPack = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.HeroPropPackSerializer>();
                if (serHeroPropPack != null)
                {
                    Civilization.Lanuch.Serializer.HeroPropPackInfo packInfo = serHeroPropPack.GetProppackInfoById(packId);

                    if (packInfo != null)
                    {
                        // The prop title moves down to sit below the hero block. With 3 heroes the
                        // height is 52.5 + 32 + 50 = 134.5, so the title goes to y = -134.5.
                        Vector3 localPosition = propTitle.localPosition;
                        localPosition.y = -prefferdTotalHeight;
                        propTitle.localPosition = localPosition;

                        // Adds the bonus block. With 4 bonuses it adds 3 * 17.5 + 50 = 102.5, so
                        // the 3-hero example totals 237.
                        prefferdTotalHeight += CreatePropPacks(proppackParent, packInfo.PropList, active);

                    }
                }

                if (active)
                {
                    textHeroName.text = API.Text.GetUIString("HeroCardInfoPanel_Collected", API.Text.GetUIString(API.StringHelper.StringBuilder(BondNamePrefix,bondId,"_Name"))); //添加已收集的文本
                }
                else
                {
                    textHeroName.text = API.Text.GetUIString("HeroCardInfoPanel_ToCollect", API.Text.GetUIString(API.StringHelper.StringBuilder(BondNamePrefix, bondId, "_Name"))); //添加收集收集的文本
                }
            }

            return prefferdTotalHeight;
        }

        /// <summary>
        /// 生成收集英雄列表
        /// </summary>
        /// <param name="go"></param>
        /// <param name="heroList"></param>
        /// <returns></returns>
        private float CreateHeroToCollect(GameObject go, List<string> heroList, ref bool active)
        {
            float prefferdHeight = 0;

            General general = null;

            for (int i = 0; i < heroList.Count; i++)
            {
                Color textColor = HERO_ACTIVE_COLOR;
                
                // Names are created and ownership is checked only while GeneralInfoService is
                // running. Otherwise no names appear and active stays true.
                if (API.DataService.StateRunning <GeneralInfoService>() )
                {
                    // HasGenOrOrEvoByID decides ownership. general is passed by ref, but its value
                    // is not used here.
                    if ( !API.DataService.Get<GeneralInfoService>().HasGenOrOrEvoByID(heroList[i], ref general))
                    {
                        active = false;
                        textColor = HERO_INACTIVE_COLOR;
                    }

                    CreatDescText(mText.gameObject, go.transform, API.Text.GetNameString(heroList[i]), textColor);
                }

            }

            // Two names per row. 3 heroes give 2 rows, so the height is (2 * 2 - 1) * 17.5 = 52.5;
            // an empty list gives -17.5.
            int lineCount = Mathf.CeilToInt(heroList.Count / 2.0f);

            prefferdHeight = (lineCount * 2 - 1) * fTextCellY;

            return prefferdHeight;
        }

        /// <summary>
        /// 生成属性包
        /// </summary>
        /// <param name="go"></param>
        /// <param name="propList"></param>
        /// <returns></returns>
        private float CreatePropPacks(GameObject go, List<Civilization.Lanuch.Serializer.PropInfo> propList, bool active)
        {
            float prefferdHeight = 0;

            Color textColor = HERO_INACTIVE_COLOR;
            if (active)
            {
                textColor = HERO_ACTIVE_COLOR;
            }

            for (int i = 0; i < propList.Count; i++)
            {
                Civilization.Lanuch.Serializer.PropInfo info = propList[i];
                string content = API.Text.GetUIString("HeroCardInfoPanel_PropAdd", API.Text.GetUIString(info.PropName), info.PropVaule);

                CreatDescText(mText.gameObject, go.transform, content, textColor);
            }

            // Same two-column height as the hero list, plus 50.
            int lineCount = Mathf.CeilToInt(propList.Count / 2.0f);

            prefferdHeight = (lineCount * 2 - 1) * fTextCellY;
            prefferdHeight += 50;

            return prefferdHeight;
        }

        /// <summary>
        /// 生成英雄描述
        /// </summary>
        /// <param name="heroId"></param>
        /// <returns></returns>
        private float CreateLegentDest(string heroId)
        {
            // The description key is the hero id with _Desc appended. The text goes into the
            // shared legend CText, and its preferredHeight after the change is returned.
            string desc = API.Text.GetUIString(API.StringHelper.StringBuilder(heroId, "_Desc"));
            mText.text = desc;
            return mText.preferredHeight;
        }

        /// <summary>
        /// 生成羁绊组对象
        /// </summary>
        /// <param name="model"></param>
        /// <param name="parent"></param>
        /// <param name="posY"></param>
        /// <returns></returns>
        private GameObject CreateBondGroupObject(GameObject model, Transform parent, float posY)
        {
            // The copy is parented under parent with local rotation and scale reset. x comes from
            // the template's local position, and only y is set to posY.
            GameObject bondGroup = UnityEngine.Object.Instantiate<GameObject>(model);
            RectTransform rect = API.UITools.GetComponent<RectTransform>(bondGroup);
            rect.SetParent(parent);
            rect.localRotation = Quaternion.identity;
            rect.localScale = Vector3.one;

            Vector3 localPosition = model.transform.localPosition;
            localPosition.y = posY;
            rect.localPosition = localPosition;

            bondGroup.SetActive(true);
            return bondGroup;
        }

        /// <summary>
        /// 生成描述文本
        /// </summary>
        /// <param name="model"></param>
        /// <param name="parent"></param>
        /// <param name="content"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        private CText CreatDescText(GameObject model, Transform parent, string content, Color color)
        {
            GameObject textObject = UnityEngine.Object.Instantiate<GameObject>(model);
            CText text = API.UITools.GetComponent<CText>(textObject);
            // Returns null when the clone has no CText.
            if (text == null)
            {
                return null;
            }

            // Rich text is turned off, so names and bonus strings show as literal text.
            text.supportRichText = false;
            text.text = content;
            text.color = color;
            text.transform.SetParent(parent);
            text.transform.localRotation = Quaternion.identity;
            text.transform.localScale = Vector3.one;
            // Keeps the cloned x and y and sets z to 0.
            text.transform.localPosition = new Vector3(text.transform.localPosition.x, text.transform.localPosition.y, 0);

            return text;
        }
    }
}

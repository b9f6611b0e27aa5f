/*
 * Wraps an existing GameObject to show one general: hero image, name, level and up to five stars.
 * OnStart must be called before SetData or OnDestroy. It looks up the children and builds the star
 * list, which both of those methods use.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Civilization.Core;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Helpers;


namespace Civilization.GameLogic.UI
{
    public class ChooseArmyInfoItem
    {
        private GameObject mRoot;

        private RawImage mRawImage;
        private CText mTextGeneralName;
        private CText mTextGeneralLv;

        private List<GameObject> mObjStartList;

        /// <summary>
        /// Only stores the root. Nothing is looked up until OnStart.
        /// </summary>
        public ChooseArmyInfoItem(GameObject obj)
        {
            mRoot = obj;
        }

        public void OnStart()
        {
            mRawImage = API.UITools.GetChild<RawImage>("image", mRoot);
            mTextGeneralName = API.UITools.GetChild<CText>("NameBg/name", mRoot);
            mTextGeneralLv = API.UITools.GetChild<CText>("LevelBG/Lv", mRoot);

            mObjStartList = new List<GameObject>();
            // Collects star children 0 to 4 under "Stars" in order, so list index i is star i+1.
            // Each starts hidden.
            for (int i = 0; i < 5; ++i)
            {
                GameObject starObj = API.UITools.GetChild(API.StringHelper.StringBuilder("Stars/", i), mRoot);
                starObj.SetActive(false);
                mObjStartList.Add(starObj);
            }

        }

        public void SetActive(bool bFlag)
        {
            mRoot.SetActive(bFlag);
        }

        public void SetData(General general)
        {
            // A null general leaves the previous image, texts and stars unchanged.
            if (general == null)
            {
                return;
            }
            API.UITools.SetHeroImage(mRawImage, general.strID, false);
            mTextGeneralName.text = API.Text.GetNameString(general.strID);
            // The level number is formatted into the localized "UIUnLockRegion007" string.
            mTextGeneralLv.text = API.Text.GetUIString("UIUnLockRegion007", general.nLevel);

            // nColor is the star count; values above 5 index past the list and throw. All stars
            // are hidden first, then the first nColor are switched on.
            for (int i = 0; i < mObjStartList.Count; i++)
            {
                mObjStartList[i].SetActive(false);
            }
            for (int i = 0; i < general.nColor; i++)
            {
                mObjStartList[i].SetActive(true);
            }
        }

        public void OnDestroy()
        {
            mRoot = null;
            mRawImage = null;
            mTextGeneralLv = null;
            mTextGeneralName = null;
            // Only the wrapper's list is emptied. The star GameObjects themselves are not
            // deactivated or destroyed.
            mObjStartList.Clear();
            mObjStartList = null;
        }
    }
}

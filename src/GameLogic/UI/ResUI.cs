/*
 * Sub-panel that lists resources in a recycling scroll list. Callers build ResItem values, each
 * pairing a server ResourceInfo with a name key and an icon name, and pass them to OnResList. Each
 * ResCell then shows the localized name, the current amount over the maximum, and the icon sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extends;
using Object = UnityEngine.Object;
using Civilization.Launch.Event;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.UI
{
	
    public class ResUI : ISubUI
    {

        /// <summary>
        /// strName is a UI text key, looked up when the cell is shown; strIcon is a sprite name
        /// given to CImage.ChangeSprite.
        /// </summary>
        public class ResItem
        {
            public ServerData.ResourceInfo info = null;

            public string strName = string.Empty;

            public string strIcon = string.Empty;
                   
            public ResItem(ServerData.ResourceInfo Info, string name, string icon)
            {
                info = Info;
                strName = name;
                strIcon = icon;
            }
        }

        public class ResCell : ScrollCellBase
        {
            private CText mName = null;
            
            private CText mLevel = null;

            private CImage mImage = null;
            
            public ResCell() : base()
            {                
            }

            public override void Init()
            {
                mName = GetChild<CText>("name");
                mLevel = GetChild<CText>("Level");
                mImage = GetChild<CImage>("type");
            }

            public override void Destroy()
            {
                mName = null;
                mLevel = null;
                mImage = null;

                base.Destroy();
            }

            public override void SetData(object value)
            {
                base.SetData(value);

                ResItem data = value as ResItem;

                if (data == null)
                {
                    return;
                }

                if (mName != null)
                {
                    mName.text = API.Text.GetUIString(data.strName);
                }

                if (mLevel != null)
                {                    
                    // Shows lNum/lMaxNum, so 300 and 1000 give "300/1000"; info must be non-null
                    // at this point.
                    mLevel.text = API.StringHelper.StringBuilder(data.info.lNum, "/", data.info.lMaxNum);
                }

                if(mImage != null)
                {
                    mImage.ChangeSprite(data.strIcon);
                }
            }
        }

        LoopScrollRect mRect = null;

        public ResUI(GameObject go) : base(go)
        {

        }

        /// <summary>
        /// The "Scroll" child must exist, because mRect is used here without a check.
        /// </summary>
        public override void OnStart()
        {
            mRect = API.UITools.GetChild<LoopScrollRect>("Scroll", mGo);
            mRect.SetCellClass<ResUI.ResCell>();
            mRect.SelectedIndex = 0;
        }

        public override void OnDestroy()
        {
            if (mRect != null)
            {
                mRect.ClearCells(false);
                mRect = null;
            }
        }

        /// <summary>
        /// Clears the cells, stops on a null list, then copies the list into an ArrayList and
        /// rebuilds from index 0; it does nothing when mRect is null.
        /// </summary>
        public void OnResList(List<ResItem> list)
        {
            if (mRect == null)
            {
                return;
            }
            mRect.ClearCells(false);
            if (list == null)
            {
                return;
            }

            mRect.SetObjectsToFill( new System.Collections.ArrayList(list));
            mRect.RefillCells(0);
        }
    }
}

/*
 * Scroll list cell showing one current building stat: Init finds the icon, name and value
 * children, and SetData fills them from a BuildCurrentDetailsItemCellData, treating its Name as a
 * UI text key and its CurrentVaule as ready text. Data of any other type leaves the cell as it
 * was.
 */
using Civilization.Core.Var;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.BuildDetailsLogic;

namespace Civilization.GameLogic.UI
{
    public class BuildCurrentDetailsItemCell : ScrollCellBase
    {
       
        private CImage mIcon;
        private CText mName;
        private CText mCurrent;
 
        public BuildCurrentDetailsItemCell()
        {
        }

        public override void Init() 
        {
            mIcon = this.GetChild<CImage>("Icon");
            mName = this.GetChild<CText>("Name");
            mCurrent = this.GetChild<CText>("Vaule");
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            BuildCurrentDetailsItemCellData data = value as BuildCurrentDetailsItemCellData;
            if (data != null)
            {
                mIcon.ChangeSprite(data.Icon);
                mName.text = API.Text.GetUIString(data.Name);
                mCurrent.text = data.CurrentVaule;
            }
        }

        public override void Destroy()
        {
            mIcon = null;
            mName = null;
            mCurrent = null;
            base.Destroy();
        }
    }
}

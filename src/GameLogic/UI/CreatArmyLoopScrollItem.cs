/*
 * Implements a scroll list cell for choosing a formation. Init finds the name, description, button
 * and selected marker under the cell, and SetData fills the two texts from a DFormationInfo via UI
 * string lookup and shows the marker according to Selected. Clicking the button bubbles event 2001
 * carrying the cell's stored data, and Destroy detaches that click listener.
 */
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine.UI;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    //阵型切换
    public class CreatArmyLoopScrollItem : ScrollCellBase
    {
        public CText lblName;
        public CText lblDesc;
        public Button btnChoose;
        public GameObject mSelected;

        /// <summary>
        /// Bubbled to parent listeners with the cell's data; parents must match this id.
        /// </summary>
        public const int FormationPanel_ChooseFormation = 2001;//阵型选择

        public override void Init()
        {
            lblName = GetChild<CText>("name");
            lblDesc = GetChild<CText>("desc");
            btnChoose = GetChild<Button>("btn");
            btnChoose.onClick.AddListener(OnClickChoose);

            mSelected = GetChild("imgSelected");
        }

        void OnClickChoose()
        {
            VarStore varData = VarStore.CreateVarStore();
            varData.AddObject(m_data);
            BubbleEvent _event = new BubbleEvent(FormationPanel_ChooseFormation, varData);
            DispatchEvent(_event);
        }

        public override bool Selected
        {
            get
            {
                return base.Selected;
            }

            set
            {
                // The setter only forwards changed values and does not touch mSelected, so the
                // marker reflects Selected only as of the last SetData.
                if (base.Selected != value)
                {
                    base.Selected = value;
                }
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            // The listener is removed after base.Destroy runs.
            btnChoose.onClick.RemoveListener(OnClickChoose);
            lblName = null;
            lblDesc = null;
            btnChoose = null;
            mSelected = null;
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            DFormationInfo data = value as DFormationInfo;
            // Other value types leave the old texts in place, although base.SetData has already
            // stored the value that a click will send.
            if (data == null)
            {
                return;
            }
            lblName.text = API.Text.GetUIString(data.Name);
            lblDesc.text = API.Text.GetUIString(data.Desc);
            mSelected.gameObject.SetActive(Selected);
            

        }
    }
}

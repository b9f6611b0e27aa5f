/*
 * Implements a formation list cell that shows only a name, looked up as a UI string from a
 * DFormationInfo, and bubbles event 1002 with the cell's stored data when its button is clicked.
 */
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.ServerData;
using UnityEngine.UI;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    //阵型切换
    public class FormationInfoLoopScrollItem : ScrollCellBase
    {
        public CText lblName;
        public Button btnChoose;

        public override void Init()
        {
            lblName = GetChild<CText>("name");
            btnChoose = GetChild<Button>("btn");
            btnChoose.onClick.AddListener(OnClickChoose);
        }

        void OnClickChoose()
        {
            VarStore varData = VarStore.CreateVarStore();
            varData.AddObject(m_data);
            // 1002 is a literal here, unlike the named 2001 in CreatArmyLoopScrollItem; listeners
            // must match this number.
            BubbleEvent _event = new BubbleEvent(1002, varData);
            DispatchEvent(_event);
        }

        public override void Destroy()
        {
            base.Destroy();
            // The listener is removed after base.Destroy runs, and the fields are then cleared.
            btnChoose.onClick.RemoveListener(OnClickChoose);
            lblName = null;
            btnChoose = null;
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            DFormationInfo data = value as DFormationInfo;
            if (data == null)
            {
                // Other value types keep the old label, though base.SetData has already stored the
                // value a click will send.
                return;
            }

            lblName.text = API.Text.GetUIString(data.Name);            
        }
    }
}

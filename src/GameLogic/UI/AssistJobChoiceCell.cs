/*
 * Shows one assistant job option inside a scrolling list and reports a tap on it. Init finds the
 * child widgets and binds the button. SetData runs each time the cell is filled: it updates the
 * selection highlight and the localized description from an AssistJobChoiceCellData. A click
 * dispatches a CityEvent.OnChooseAssistJob UI event carrying the job type and this cell's index.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.View.Item;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.View;
using static Civilization.GameLogic.Define.HeroAssistDef;


namespace Civilization.GameLogic.UI
{
    public class AssistJobChoiceCell : ScrollCellBase
    {
        private CText mContent;

        private GameObject mSelect;

        private CButton mBtn;

        private AssistJobChoiceCellData mcellData;

        public override void Init()
        {
            mContent = GetChild<CText>("content");
            mSelect = GetChild("imgSelected");
            mBtn = GetChild<CButton>("btn");
            mBtn.onClick.AddListener(this.OnSelectItem);
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            if (mSelect != null)
            {
                // The highlight follows the base Selected state and is set before the type check,
                // so it updates even when the value is not an AssistJobChoiceCellData.
                mSelect.SetActive(Selected);
            }
            mcellData = value as AssistJobChoiceCellData;
            if (mcellData == null)
            {
                return;
            }
            // The description key is the enum name followed by "_Desc", so a job type named Foo
            // looks up "Foo_Desc".
            mContent.text = API.Text.GetUIString(API.StringHelper.StringBuilder(mcellData.assistJobType.ToString(), "_Desc"));
        }

        /// <summary>
        /// 选择了助理职位
        /// </summary>
        private void OnSelectItem()
        {
            // The payload order is fixed: the job type as an int first, then the cell index, so a
            // listener must read them in that order.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)mcellData.assistJobType);
            varStore.AddInt(index);

            DispatchEvent(new UIEvent(CityEvent.OnChooseAssistJob, varStore));
        }

        public override void Destroy()
        {
            mContent = null;
            mSelect = null;

            if (mBtn != null) 
            {
                mBtn.onClick.RemoveAllListeners();
                mBtn = null;
            }
           

            base.Destroy();
        }
    }

}

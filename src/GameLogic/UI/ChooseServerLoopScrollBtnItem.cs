/*
 * A toggle cell in a scroll list for one ChooseServerPanel.ServerItem. SetData stores the item,
 * shows its Text and sets the toggle's index from its Page. Each value change of the toggle
 * dispatches a BubbleEvent with id 2001 that carries the stored item.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    public class ChooseServerLoopScrollBtnItem : ScrollCellBase
    {
        public CText mTextServerName;
        public CToggle mBtnServer;
        public ChooseServerPanel.ServerItem mItem;
        public const int ChooseServerPanel_ServerItemBtn = 2001;

        public override void Init()
        {
            mTextServerName = GetChild<CText>("Text");
            mBtnServer = GetChild<CToggle>("Servers");
            mBtnServer.onValueChanged.AddListener(OnClickServer);
        }
        /// <summary>
        /// The base setter runs only when the value actually changes, so assigning the current
        /// value again does nothing.
        /// </summary>
        public override bool Selected
        {
            get
            {
                return base.Selected;
            }
            set
            {
                if(base.Selected != value)
                {
                    base.Selected = value;          
                }
            }
        }
        /// <summary>
        /// Runs on every change the toggle reports, whether on or off. The payload is mItem as last
        /// set, which is null before any ServerItem arrived.
        /// </summary>
        void OnClickServer(CToggle arg0)
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddObject(mItem);
            BubbleEvent e = new BubbleEvent(ChooseServerPanel_ServerItemBtn, store);
            DispatchEvent(e);
        }
        public override void Destroy()
        {
            base.Destroy();

            if(mBtnServer != null)
            {
                mBtnServer.onValueChanged.RemoveListener(OnClickServer);
                mBtnServer = null;
            }
            mTextServerName = null;
            mItem = null;
        }
        public override void SetData(object value)
        {
            base.SetData(value);
            ChooseServerPanel.ServerItem info = value as ChooseServerPanel.ServerItem;
            // Data of another type leaves mItem, the label and the toggle as they were.
            if(info != null)
            {
                mItem = info;
                mTextServerName.text = info.Text;
                mBtnServer.SetToogleIndex(info.Page);
            }
        }
    }
}

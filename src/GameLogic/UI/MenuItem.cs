/*
 * Wraps one menu entry GameObject that MenuLoopScrollItem clones for a
 * ChooseServerPanel.ServerItem. The constructor binds the check mark, label and button, and
 * SetData stores the item and shows its Text. A click dispatches a BubbleEvent with id 20001
 * carrying the stored item, which the parent compares against its children to set Selected.
 */
using System;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;

namespace Civilization.GameLogic.UI
{
    public class MenuItem : ISubUI
    {
        public ChooseServerPanel.ServerItem mServerItem;
        CImage mCheckMark;
        CText mPageName;
        CButton mBtn;
        public const int MenuItemClickEvent = 20001;
        bool selected;


        public MenuItem(GameObject go) : base(go, 0, false, false)
        {
            mCheckMark = GetChild<CImage>("CheckMark");
            mPageName = GetChild<CText>("PageName");
            mBtn = GetChild<CButton>("Bg");
            if (mBtn != null)
            {
                mBtn.onClick.AddListener(BtnClick);
            }
        }

        public override void OnDestroy()
        {
            if (mBtn != null)
            {
                mBtn.onClick.RemoveListener(BtnClick);
                mBtn = null;
            }
            mCheckMark = null;
            mPageName = null;
            // Destroys the entry's GameObject too, so the parent's teardown of a MenuItem also
            // removes it from the scene.
            UnityEngine.Object.DestroyObject(gameObject);
            base.OnDestroy();
        }
        void BtnClick()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddObject(mServerItem);
            BubbleEvent e = new BubbleEvent(MenuItemClickEvent, store);
            DispatchEvent(e);
        }
        /// <summary>
        /// A null item keeps the previous item and label.
        /// </summary>
        public void SetData(ChooseServerPanel.ServerItem item)
        {
            if(item != null)
            {
                mServerItem = item;
                if (mPageName != null)
                {
                    mPageName.text = item.Text;
                }
                            
            }
        }

        public bool Selected
        {
            get { return selected; }
            // The flag is kept even when the check mark is missing; only the check mark's
            // visibility depends on it.
            set
            {
                selected = value;
                if (mCheckMark != null)
                {
                    mCheckMark.gameObject.SetActive(selected);
                }
            }
        }
    }
}

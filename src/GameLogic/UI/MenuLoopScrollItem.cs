/*
 * Shows one ChooseServerPanel.MenuType as an expandable group: a header button with a title and
 * check mark, plus one MenuItem per ServerItem in Datas, cloned from the template
 * "MenuItems/Item". SetData destroys the previous children, builds new ones, resizes the cell and,
 * if the cell is Selected, selects the first child. A header click bubbles
 * MenuLoopScrollItemClickEvent with the cell index. A child click or SelectMenuItem bubbles
 * MenuLoopMenuItemClickEvent with the cell index and the chosen child index. mMenuItemList and
 * selectedItemIndex are the state these paths share.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;

namespace Civilization.GameLogic.UI
{
    public class MenuLoopScrollItem : ScrollCellBase
    {
        CImage mCheckMark;
        CText ServerName;
        GameObject mMenuItems;
        GameObject mMenuItem;
        List<MenuItem> mMenuItemList;
        RectTransform mMenuItemsRect;
        CButton mBtn;
        /// <summary>
        /// Index of the chosen child, -1 for none at start. SetData does not reset it, so it keeps
        /// its last value until a child is clicked or SelectMenuItem runs.
        /// </summary>
        int selectedItemIndex = -1;
        public const int MenuLoopScrollItemClickEvent = 10001;
        public const int MenuLoopMenuItemClickEvent = 10002;
        public override void Init()
        {
            mCheckMark = GetChild<CImage>("Checkmark");
            ServerName = GetChild<CText>("Background/ServerName");
            mMenuItems = GetChild("MenuItems");
            // Taken with GetComponent rather than from the "MenuItems" path, and resized in
            // SetData to fit the children.
            mMenuItemsRect = GetComponent<RectTransform>();
            mMenuItem = GetChild("MenuItems/Item");
            mBtn = GetChild<CButton>("Background");
            if (mBtn != null)
            {
                mBtn.onClick.AddListener(ServerNameBtnClick);
            }
        }
        public override void SetData(object value)
        {
            base.SetData(value);
            // Unhooks and destroys the children of the previous data, which also destroys their
            // GameObjects, so refilling a cell does not stack old entries. Setting item to null
            // only clears the local variable.
            if(mMenuItemList != null)
            {
                for (int i = 0; i < mMenuItemList.Count; i++)
                {
                    MenuItem item = mMenuItemList[i];
                    if(item != null)
                    {
                        item.RemoveEventListener(MenuItem.MenuItemClickEvent, MenuItemClickEvent);
                        item.OnDestroy();
                        item = null;
                    }
                }
            }
            mMenuItemList = new List<MenuItem>();
            ChooseServerPanel.MenuType info = value as ChooseServerPanel.MenuType;
            if(info != null)
            {
                // Writes this cell's selection state into the data object.
                info.Selected = Selected;
                if (ServerName != null)
                {
                    ServerName.text = info.Title;
                }
                if (mCheckMark != null)
                {
                    mCheckMark.gameObject.SetActive(Selected);
                }
                if (info.Datas != null)
                {
                    // Height is 90 plus 57 per entry at width 189, so three entries give 90 + 171
                    // = 261. Null entries still count toward Count, though no child is made for
                    // them.
                    mMenuItemsRect.sizeDelta = new Vector2(189, 90 + 57 * info.Datas.Count);
                    for (int i = 0; i < info.Datas.Count; i++)
                    {
                        ChooseServerPanel.ServerItem si = info.Datas[i];
                        if(si != null)
                        {
                            GameObject go = GameObject.Instantiate(mMenuItem);
                            if(go != null)
                            {
                                // The clone is shown whatever the template's active state, then
                                // reset to unit scale at the parent's origin.
                                go.gameObject.SetActive(true);
                                go.transform.parent = mMenuItems.transform;
                                go.transform.localScale = Vector3.one;
                                go.transform.localPosition = Vector3.zero;
                                MenuItem newItem = new MenuItem(go);
                                if(newItem != null)
                                {
                                    newItem.SetData(si);
                                    // The same handler is removed in SetData and Destroy, so each
                                    // child carries this cell's listener only while it lives.
                                    newItem.AddEventListener(MenuItem.MenuItemClickEvent, this.MenuItemClickEvent);
                                    mMenuItemList.Add(newItem);
                                }                                
                            }
                        }                                               
                    }
                }
                // Selecting the first child also dispatches MenuLoopMenuItemClickEvent, so filling
                // a selected cell emits that event.
                if (Selected)
                    SelectMenuItem(0);

                if (mMenuItemsRect != null)
                {
                    // Queues a layout rebuild so the new height and children are laid out on the
                    // next layout pass.
                    LayoutRebuilder.MarkLayoutForRebuild(mMenuItemsRect);
                }                  
            }
        }

        public override void Destroy()
        {
            if (mMenuItemList != null)
            {
                for (int i = 0; i < mMenuItemList.Count; i++)
                {
                    MenuItem item = mMenuItemList[i];
                    if (item != null)
                    {
                        item.RemoveEventListener(MenuItem.MenuItemClickEvent, MenuItemClickEvent);
                        item.OnDestroy();
                        item = null;
                    }
                }
            }
            if (mBtn != null)
            {
                mBtn.onClick.RemoveListener(ServerNameBtnClick);
                mBtn = null;
            }
            base.Destroy();
        }
        /// <summary>
        /// The payload is only this cell's index, with no child index.
        /// </summary>
        void ServerNameBtnClick()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(index);
            Launch.Event.BubbleEvent e = new Launch.Event.BubbleEvent(MenuLoopScrollItemClickEvent,store);
            DispatchEvent(e);
        }
        /// <summary>
        /// Marks the child whose stored item is == to the clicked one and unmarks the rest. The
        /// event is sent even when nothing matches or the payload is missing, and then it carries
        /// the previous selectedItemIndex.
        /// </summary>
        void MenuItemClickEvent(Launch.Event.BubbleEventBase bEvent)
        {
            Launch.Event.BubbleEvent e = bEvent as Launch.Event.BubbleEvent;
            if(e != null)
            {
                if(e.data != null)
                {
                    ChooseServerPanel.ServerItem si = e.data.GetObject(0) as ChooseServerPanel.ServerItem;
                    if (si != null)
                    {
                        if (mMenuItemList != null)
                        {
                            for (int i = 0; i < mMenuItemList.Count; i++)
                            {
                                MenuItem item = mMenuItemList[i];
                                if (item != null)
                                {
                                    if (item.mServerItem == si)
                                    {
                                        item.Selected = true;
                                        selectedItemIndex = i;
                                    }
                                    else
                                    {
                                        item.Selected = false;
                                    }
                                }
                            }
                        }
                    } 
                }
            }
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(index);
            store.AddInt(selectedItemIndex);
            Launch.Event.BubbleEvent ee = new Launch.Event.BubbleEvent(MenuLoopMenuItemClickEvent, store);
            DispatchEvent(ee);
        }
        /// <summary>
        /// Stores the index even when no child has it. With three children, SelectMenuItem(5) sets
        /// selectedItemIndex to 5, changes no check mark and still sends 5. A negative index passes
        /// the Count test but matches no i, so every child is unmarked.
        /// </summary>
        public void SelectMenuItem(int itemIndex)
        {
            selectedItemIndex = itemIndex;
            if (mMenuItemList != null)
            {
                if (mMenuItemList.Count > itemIndex)
                {
                    for (int i = 0; i < mMenuItemList.Count; i++)
                    {
                        MenuItem item = mMenuItemList[i];
                        if (item != null)
                        {
                            if (i == itemIndex)
                            {
                                item.Selected = true;
                            }
                            else
                            {
                                item.Selected = false;
                            }
                        }
                    }
                }
            }
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(index);
            store.AddInt(selectedItemIndex);
            Launch.Event.BubbleEvent e = new Launch.Event.BubbleEvent(MenuLoopMenuItemClickEvent, store);
            DispatchEvent(e);
        }
    }
}

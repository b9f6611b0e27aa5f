/*
 * Holds the row data and the cell view of the guild treasure list. TreasurePanelScrollCellData is
 * a plain mutable record that the panel creates and updates. The cell shows its name, range and
 * description through UI string lookups, and its cost through a format key. SetData shows the
 * action button only for unlocked rows and the description otherwise, and it enables the button
 * only when the row's type is None. A click disables the button at once, sends the row's ID to the
 * server, and starts a one-second timer that may enable it again.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Service;
using System;
using Civilization.GameLogic;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 珍宝加载列表cell的数据
    /// </summary>
    public class TreasurePanelScrollCellData
    {
        public int ID;
        public string Name;
        public string Range;
        public int Cost;
        public string Desc;
        public bool Unlock;
        /// <summary>
        /// None means nothing blocks the row; the panel sets the other values when rights, limits
        /// or cost block it.
        /// </summary>
        public TreasureType mTreasureType;

        public TreasurePanelScrollCellData()
        {

        }
    }

    /// <summary>
    /// 珍宝加载列表的cell
    /// </summary>
    public class TreasurePanelScrollCell : ScrollCellBase
    {
        CText mName;
        CText mRange;
        CText mCost;
        CText mDesc;
        CButton mFun;

        public TreasurePanelScrollCell()
        {

        }

        public override void Init()
        {
            // Children are found once here; SetData and the click handler use these fields.
            mName = this.GetChild<CText>("Name/Text");
            mRange = this.GetChild<CText>("Range");
            mCost = this.GetChild<CText>("Cost");
            mDesc = this.GetChild<CText>("Desc");
            mFun = this.GetChild<CButton>("BtnFun");
            if (null != mFun)
            {
                mFun.onClick.AddListener(() =>
                {
                    if (null != mFun)
                    {
                        mFun.interactable = false;
                    }
                    
                    // The timer name includes the cell's index, so each cell gets its own
                    // one-second timer name.
                    Helper.Timer.CreateNormalTimer("TreasurePanelScrollCell" + index.ToString(), 1f, varstore =>
                    {
                        // Data is read again when the timer fires because the cell may have been
                        // reused for another row by then; only rows with no blocking state (None)
                        // become clickable again.
                        TreasurePanelScrollCellData cellData = this.GetData() as TreasurePanelScrollCellData;
                        if (null != cellData)
                        {
                            if (mFun != null && cellData.mTreasureType == TreasureType.None)
                            {
                                mFun.interactable = true;
                            }
                        }
                    });
                    // The ID is read at click time, so the request names the row the cell
                    // currently shows.
                    TreasurePanelScrollCellData mData = this.GetData() as TreasurePanelScrollCellData;
                    if (null != mData)
                    {
                        VarStore vs = VarStore.CreateVarStore();
                        vs.AddInt(mData.ID);
                        Helper.Net.SendCustom((int)CEvent.ClientFunctionGetImperialCrownTreasure, vs);
                    }
                });
            }
        }

        public override void SetData(System.Object value)
        {
            base.SetData(value);

            TreasurePanelScrollCellData data = value as TreasurePanelScrollCellData;
            if (null != data)
            {
                if (null != mName)
                {
                    mName.text = API.Text.GetUIString(data.Name);
                }

                if (null != mRange)
                {
                    mRange.text = API.Text.GetUIString(data.Range);
                }

                if (null != mCost)
                {
                    // The cost number is inserted into the TreasurePanel010 format rather than
                    // shown raw.
                    mCost.text = API.Text.GetUIString("TreasurePanel010", data.Cost);
                }

                if (null != mDesc)
                {
                    mDesc.text = API.Text.GetUIString(data.Desc);
                }

                // Both the button and the description must exist; if either is missing, neither
                // visibility nor interactable is changed.
                if(null!= mFun && null!= mDesc)
                {
                    if (data.Unlock == false)
                    {
                        // Locked rows hide the button and show the description; unlocked rows do
                        // the reverse.
                        mFun.gameObject.SetActive(false);
                        mDesc.gameObject.SetActive(true);
                    }
                    else
                    {
                        mFun.gameObject.SetActive(true);
                        mDesc.gameObject.SetActive(false);
                        
                    }

                    // Only treasures with no blocking state (None) have a clickable button;
                    // every other type shows it disabled.
                    if (data.mTreasureType != TreasureType.None)
                    {
                        mFun.interactable = false;
                    }
                    else
                    {
                        mFun.interactable = true;
                    }
                        
                }
            }
        }
    }
}

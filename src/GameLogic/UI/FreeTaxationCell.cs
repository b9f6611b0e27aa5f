/*
 * Draws one row of a free tax list, showing the 1-based attempt number. The current row (State 1)
 * also shows the tax amount and one status text, and any other row shows only a different status
 * text. FreeTaxationData carries a row's index, tax and state, and only State can change after
 * construction.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Object = System.Object;
using System;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.UI
{
    public class FreeTaxationCell : ScrollCellBase
    {
        /// <summary>
        /// 次数文本
        /// </summary>
        private CText mIndexTex;
        /// <summary>
        /// 收益文本
        /// </summary>
        private CText mTaxTex;
        /// <summary>
        /// 状态文本
        /// </summary>
        private CText mStateTex;
        /// <summary>
        /// 金币部分
        /// </summary>
        private GameObject mTaxPart;
        public override void Init()
        {
            mIndexTex = GetChild<CText>("Index");
            mTaxTex = GetChild<CText>("Icon/Num");
            mTaxPart = GetChild("Icon");
            // Hidden by default; SetData shows it only for the current row.
            mTaxPart.SetActive(false);
            mStateTex = GetChild<CText>("State");
        }

        public override void SetData(Object value)
        {
            base.SetData(value);

            // A value of any other type throws here, and a null value returns after the base call.
            var mdata = (FreeTaxationData)value;
            if (mdata == null)
                return;

            // Index is 0-based, so the row with Index 0 is shown as attempt 1 through the
            // UITaxation003 format.
            mIndexTex.text = API.Text.GetUIString("UITaxation003",mdata.Index + 1);
            // Any State other than 1 takes the else branch, which hides the amount and shows
            // UITaxation004 instead of UITaxation005.
            if (mdata.State == 1)
            { 
                mTaxPart.SetActive(true);
                mTaxTex.text = mdata.Tax.ToString();
                mStateTex.text = API.Text.GetUIString("UITaxation005");
            }
            else
            {              
                mTaxPart.SetActive(false); 
                mStateTex.text = API.Text.GetUIString("UITaxation004");
            }
        }

        public override void Destroy()
        {
            if (mIndexTex != null)
            {
                mIndexTex = null;
            }

            if (mTaxTex != null)
            {
                mTaxTex = null;
            }

            if (mStateTex != null)
            {
                mStateTex = null;
            }
            if (mTaxPart != null)
            {
                mTaxPart = null;
            }
        }
    }

    public class FreeTaxationData
    {

        public FreeTaxationData(int index,int tax,int state)
        {
            Index = index;
            Tax = tax;
            State = state;
        }
        /// <summary>
        /// 下标
        /// </summary>
        public int Index { get; private set; }
        /// <summary>
        /// 收税
        /// </summary>
        public int Tax{ get; private set; }

        /// <summary>
        /// 状态
        /// 1为当前次数
        /// </summary>
        public int State { get; set; }

    }
}

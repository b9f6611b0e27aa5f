/*
 * Fills one row of the resource-harvest list from a ResourceInfo: its name, three production
 * columns scaled by the production percentage, the hourly consumption and a net total.
 */
using Civilization.GameLogic.ServerData;
using System;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.UI
{
    //资源收益
    public class ResHarvestInfoCell: ScrollCellBase
    {
        private CText mlbName;
        private CText mlbDiKuaiChanLiang;
        private CText mlbChengChiChanLiang;
        private CText mlbQiTaChanLiang;
        private CText mlbRiChangXiaoHao;
        private CText mlbZongChanLiang;

        private ResourceInfo mTempResInfo = null;

        public override void Init()
        {
            mlbName = GetChild<CText>("lb1");
            mlbDiKuaiChanLiang = GetChild<CText>("lb2");
            mlbChengChiChanLiang = GetChild<CText>("lb3");
            mlbQiTaChanLiang = GetChild<CText>("lb4");
            mlbRiChangXiaoHao = GetChild<CText>("lb5");
            mlbZongChanLiang = GetChild<CText>("lb6");
        }

        public override void SetData(System.Object value)
        {
            base.SetData(value);
            // A value that is not a ResourceInfo leaves the labels showing the previous data and
            // only logs a warning.
            mTempResInfo = m_data as ResourceInfo;
            if (mTempResInfo != null)
            {
                mlbName.text = ResourceInfo.GetResNameByType(mTempResInfo.sType);
                mlbDiKuaiChanLiang.text = GetProduction(mTempResInfo.mLandIncrement).ToString();
                mlbChengChiChanLiang.text = GetProduction(mTempResInfo.mCityIncrement).ToString();
                mlbQiTaChanLiang.text = GetProduction(mTempResInfo.mBaseIncrement).ToString();
                mlbRiChangXiaoHao.text = mTempResInfo.mHourConsume.ToString();
                // The net value is nIncrement minus mHourConsume, taken directly rather than
                // summed from the three scaled columns above.
                mlbZongChanLiang.text = (mTempResInfo.nIncrement - mTempResInfo.mHourConsume).ToString();
            }
            else
            {
                LogHelper.LogWarning("SetData()  grid data is null!!!");
            }
        }
        
        /// <summary>
        /// Adds value * nProductionPercentage / 10000 to the raw amount, with integer division
        /// truncating; a zero or negative percentage leaves the amount as it is. Example: 300 at
        /// 1500 gives 300*1500/10000 + 300 = 345. It reads mTempResInfo, so it is only called from
        /// SetData after the null check.
        /// </summary>
        private int GetProduction(int value)
        {
            int vRet = value;
            if (mTempResInfo.nProductionPercentage > 0)
            {
                vRet = value * mTempResInfo.nProductionPercentage / 10000 + value;
            }

            return vRet;
        }

        public override void Destroy()
        {
            mlbName = null;
            mlbDiKuaiChanLiang = null;
            mlbChengChiChanLiang = null;
            mlbQiTaChanLiang = null;
            mlbRiChangXiaoHao = null;
            mlbZongChanLiang = null;
            base.Destroy();
        }
    }
}

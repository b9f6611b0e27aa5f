/*
 * Loads the style config table and finds rows by style type, by ID, or by both. OnLogicExportXml
 * stores rows in table order, and each query scans them linearly, skipping null slots. Each row
 * stores Type as an int, so every query casts STYLE_TYPE to int before comparing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;
using Civilization.GameLogic.UI;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class StyleConfSerializer : XmlSerializer
    {
        public const string FileName = "StyleConf";
        [SerializeField]
        private StyleConfInfo[] mArrays;
        public StyleConfSerializer() : base()
        {
        }


        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (null == mArrays)
            {
                mArrays = new StyleConfInfo[iMaxRows];
            }
            mArrays[iRow] = new StyleConfInfo(table);
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Collects every row whose Type equals type, in table order. When nothing matches or the
        /// table is not loaded, it returns an empty list rather than null.
        /// </summary>
        public List<StyleConfInfo> GetData(STYLE_TYPE type)
        {
            List<StyleConfInfo> info = new List<StyleConfInfo>();
            if (null != mArrays)
            {
                for (int i = 0; i < mArrays.Length; i++)
                {
                    if (null != mArrays[i])
                    {
                        if (mArrays[i].Type == (int)type)
                        {
                            info.Add(mArrays[i]);
                        }
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// Both ID and type must match, and the first such row is returned. This tells apart rows
        /// that share an ID across types.
        /// </summary>
        public StyleConfInfo GetDataByID(int id, STYLE_TYPE type)
        {
            if (null != mArrays)
            {
                for (int i = 0; i < mArrays.Length; i++)
                {
                    if (null != mArrays[i])
                    {
                        if (mArrays[i].ID == id && mArrays[i].Type == (int)type)
                        {
                            return mArrays[i];
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Ignores type and returns the first row with this ID in table order. When an ID is shared
        /// across types, the result depends on row order.
        /// </summary>
        public StyleConfInfo GetDataByID(int id)
        {
            if (null != mArrays)
            {
                for (int i = 0; i < mArrays.Length; i++)
                {
                    if (null != mArrays[i])
                    {
                        if (mArrays[i].ID == id)
                        {
                            return mArrays[i];
                        }
                    }
                }
            }
            return null;
        }
    }
}

/*
 * Maps photo IDs to DPhotoItemRuleInfo rows loaded from the PhotoItemRule table. OnLogicExportXml
 * fills mArrays by row index. The first GetByPhotoID call, or an explicit Init, builds a
 * dictionary from those rows once, guarded by bInit. Destroy empties the dictionary, clears the
 * flag and drops the rows, so the next lookup rebuilds from whatever is loaded then.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Civilization.GameLogic.Xml.Serializer
{
    public class DPhotoItemRuleSer : XmlSerializer
    {
        [UnityEngine.SerializeField]
        private DPhotoItemRuleInfo[] mArrays;

        private Dictionary<string, DPhotoItemRuleInfo> dictionary;
        private bool bInit;
        public const string FileName = @"PhotoItemRule";

        public DPhotoItemRuleSer()
        {
        }
        public override void OnLogicExportXml(int iMaxRows, int iRow, Lanuch.XML.XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DPhotoItemRuleInfo[iMaxRows];
            }
            mArrays[iRow] = new DPhotoItemRuleInfo(table);
        }

        /// <summary>
        /// Builds the dictionary only once until Destroy resets bInit. Rows exported after that
        /// build are not visible to lookups. Null rows are skipped, and for a repeated PhotoID the
        /// earliest row is kept.
        /// </summary>
        public void Init()
        {
            if(!bInit)
            {
                if(dictionary == null)
                {
                    dictionary = new Dictionary<string, DPhotoItemRuleInfo>();
                }
                dictionary.Clear();
                if (mArrays != null && mArrays.Length > 0)
                {
                    DPhotoItemRuleInfo photoItem = null;
                    for (int i =0;i< mArrays.Length; ++i)
                    {
                        photoItem = mArrays[i];
                        if(photoItem!=null && !dictionary.ContainsKey(photoItem.PhotoID))
                        {
                            dictionary.Add(photoItem.PhotoID, photoItem);
                        }
                    }
                }

                bInit = true;
            }
        }

        /// <summary>
        /// Init runs first, so the dictionary always exists here. An unknown ID gives null, while a
        /// null photoID makes the Dictionary lookup throw ArgumentNullException.
        /// </summary>
        public DPhotoItemRuleInfo GetByPhotoID(string photoID)
        {
            if (!bInit)
            {
                Init();
            }
            DPhotoItemRuleInfo item = null;
            if(dictionary.TryGetValue(photoID,out item))
            {
                return item;
            }
            return null;
        }

        /// <summary>
        /// Resetting bInit together with the cleared dictionary makes a later lookup rebuild the
        /// map instead of reading it empty.
        /// </summary>
        public override void Destroy()
        {
            if(dictionary!=null)
            {
                dictionary.Clear();
            }
            bInit = false;
            mArrays = null;
            base.Destroy();
        }
    }
}

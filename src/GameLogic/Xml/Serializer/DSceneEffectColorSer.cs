/*
 * Loads the SceneEffectColor table and finds the row for a scene type by comparing each row's Type
 * with a SceneManager.SceneType value. The first matching row wins. Null comes back before
 * loading, after Destroy, or for a scene type that has no row.
 */
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DSceneEffectColorSer : XmlSerializer
    {
        [SerializeField]
        DSceneEffectColorInfo[] mArrays;

        public string FileName
        {
            get 
            { 
                return GetXMLName("SceneEffectColor"); 
            }
        }

        public override void OnLogicExportXml( int iMaxRows, int iRow, Lanuch.XML.XMLNode table )
        {
        	if( mArrays == null )
        	{
                // Sized from iMaxRows on the first call only; each row is parsed by the
                // DSceneEffectColorInfo constructor into slot iRow.
                mArrays = new DSceneEffectColorInfo[iMaxRows];
        	}
        	mArrays[iRow] = new DSceneEffectColorInfo(table);
        }

        public override bool DataIsEmpty()
        {
           return mArrays == null;
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public DSceneEffectColorInfo GetBySceneType(Manager.SceneManager.SceneType type)
        {
            if (mArrays == null)
            {
                return null;
            }

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Type == type)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

    }
}

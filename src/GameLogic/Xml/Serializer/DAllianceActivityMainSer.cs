/*
 * Loads alliance activity main rows into an array and offers linear lookups by ID, group, title
 * text and UI type. Each lookup returns the first row in load order whose field equals the
 * argument. Fields are compared with string ==, so matching is exact and case-sensitive. The file
 * name comes from the base class's GetXMLName with the base name.
 */
namespace Civilization.GameLogic.Xml.Serializer
{
    using Civilization.Lanuch.XML;
    using UnityEngine;

    public class DAllianceActivityMainSer : XmlSerializer
    {
        [SerializeField]
        private DAllianceActivityMainInfo[] mArrays;

        public DAllianceActivityMainSer()
        {
        }

        /// <summary>
        /// The array is allocated once from iMaxRows when the first row arrives; later rows fill it
        /// by index.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (this.mArrays == null)
            {
                this.mArrays = new DAllianceActivityMainInfo[iMaxRows];
            }
            this.mArrays[iRow] = new DAllianceActivityMainInfo(table);
        }

        public override void Destroy()
        {
            this.mArrays = null;
            base.Destroy();
        }

        public DAllianceActivityMainInfo GetByID(string id)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].ID == id)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Many rows may share one group, but only the earliest is returned. Null means no data or
        /// no match.
        /// </summary>
        public DAllianceActivityMainInfo GetByGroup(string group)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].Group == group)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        public DAllianceActivityMainInfo GetByTitleDesc(string titledesc)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].TitleDesc == titledesc)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// A null argument matches a row whose UIType is also null, because string == treats two
        /// nulls as equal.
        /// </summary>
        public DAllianceActivityMainInfo GetByUIType(string uitype)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].UIType == uitype)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        public string FileName
        {
            get
            {
                return base.GetXMLName("AllianceActivityMain");
            }
        }
    }
}

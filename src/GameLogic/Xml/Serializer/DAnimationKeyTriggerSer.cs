/*
 * Loads animation key trigger rows into an array and finds rows by ID, by ID together with
 * animation name, by path or by scale. Every lookup is a linear scan that returns the first row in
 * load order whose fields match. It returns null when nothing has loaded or nothing matches. The
 * file name is resolved through the base class's GetXMLName.
 */
namespace Civilization.GameLogic.Xml.Serializer
{
    using Civilization.Lanuch.XML;
    using UnityEngine;

    public class DAnimationKeyTriggerSer : XmlSerializer
    {
        [SerializeField]
        private DAnimationKeyTriggerInfo[] mArrays;

        public DAnimationKeyTriggerSer()
        {
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (this.mArrays == null)
            {
                this.mArrays = new DAnimationKeyTriggerInfo[iMaxRows];
            }
            this.mArrays[iRow] = new DAnimationKeyTriggerInfo(table);
        }

        /// <summary>
        /// Counts as empty only before the first row has loaded or after Destroy.
        /// </summary>
        public override bool DataIsEmpty()
        {
            return (this.mArrays == null);
        }

        public override void Destroy()
        {
            this.mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Ignores the animation, so for an ID with several animation rows this returns whichever
        /// row comes first in the table.
        /// </summary>
        public DAnimationKeyTriggerInfo GetByID(string id)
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
        /// Needs both the ID and the animation name to match; use this when one ID has several
        /// rows.
        /// </summary>
        public DAnimationKeyTriggerInfo GetByAnimation(string id, string animation)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if ((this.mArrays[i].ID == id) && (this.mArrays[i].Animation == animation))
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        public DAnimationKeyTriggerInfo GetByPath(string path)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].Path == path)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The float comparison is exact, so a scale of 1.5 matches 1.5 but not a value that
        /// differs only by rounding.
        /// </summary>
        public DAnimationKeyTriggerInfo GetByScale(float scale)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].Scale == scale)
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
                return base.GetXMLName("AnimationKeyTrigger");
            }
        }
    }
}

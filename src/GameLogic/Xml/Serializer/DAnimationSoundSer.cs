/*
 * Loads animation sound rows into an array and finds rows by ID and animation name together, by
 * animation alone, or by sound ID. Each lookup scans in load order and returns the first match, or
 * null when nothing has loaded or nothing matches.
 */
namespace Civilization.GameLogic.Xml.Serializer
{
    using Civilization.Lanuch.XML;
    using UnityEngine;

    public class DAnimationSoundSer : XmlSerializer
    {
        [SerializeField]
        private DAnimationSoundInfo[] mArrays;

        public DAnimationSoundSer()
        {
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (this.mArrays == null)
            {
                this.mArrays = new DAnimationSoundInfo[iMaxRows];
            }
            this.mArrays[iRow] = new DAnimationSoundInfo(table);
        }

        /// <summary>
        /// Counts as empty only while the array is null, which is before the first row loads or
        /// after Destroy.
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
        /// Both ID and animation must match, so the same animation name under two IDs gives
        /// separate rows.
        /// </summary>
        public DAnimationSoundInfo GetData(string id, string ani)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if ((this.mArrays[i].ID == id) && (this.mArrays[i].Animation == ani))
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Ignores the ID, so when several IDs share an animation name, the earliest row across all
        /// of them is returned.
        /// </summary>
        public DAnimationSoundInfo GetByAnimation(string animation)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].Animation == animation)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Uses an exact string match on SoundId; a sound used by several rows returns only the
        /// first.
        /// </summary>
        public DAnimationSoundInfo GetBySoundId(string soundid)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].SoundId == soundid)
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
                return base.GetXMLName("AnimationSound");
            }
        }
    }
}

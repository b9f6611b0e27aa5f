/*
 * Holds one animation key trigger row from an XMLNode. ID, Animation, ShootValue and Path are kept
 * as raw strings. Scale and Color are converted once by API.StringHelper's float and color
 * parsers. All values are read-only after construction.
 */
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DAnimationKeyTriggerInfo : DInfoBase
    {
        /// <summary>
        /// Kept as a string key rather than parsed as a number, so lookups by this ID compare text.
        /// </summary>
        private string mID;
        private string mAnimation;
        private string mShootValue;
        private string mPath;
        private float mScale;
        private Color mColor;

        public DAnimationKeyTriggerInfo(XMLNode table)
        {
            mID = table.GetValue("@ID");
            mAnimation = table.GetValue("@Animation");
            mShootValue = table.GetValue("@ShootValue");
            mPath = table.GetValue("@Path");
            mScale = API.StringHelper.FloatParse(table.GetValue("@Scale"));
            mColor = API.StringHelper.ColorParse(table.GetValue("@Color"));
        }

        public string ID
        {
            get { return mID; }
        }

        public string Animation
        {
            get { return mAnimation; }
        }

        public string ShootValue
        {
            get { return mShootValue; }
        }

        public string Path
        {
            get { return mPath; }
        }

        public float Scale
        {
            get { return mScale; }
        }

        public Color Color
        {
            get { return mColor; }
        }
    }
}

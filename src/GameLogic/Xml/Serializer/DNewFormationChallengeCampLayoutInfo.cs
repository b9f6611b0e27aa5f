/*
 * Holds one camp position for the formation challenge layout, either read from an XML node or
 * given directly as an ID and a Vector2.
 */
using System.Xml;
using UnityEngine;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DNewFormationChallengeCampLayoutInfo : DInfoBase
    {
        private int mID;
        public int ID
        {
            get { return mID; }
        }
        
        private Vector2 mCampPos;
        public Vector2 CampPos
        {
            get { return mCampPos; }
        }

        public DNewFormationChallengeCampLayoutInfo(Lanuch.XML.XMLNode table)
            : base()
        {
            mID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
            // CampPos text is turned into a Vector2 by Vector2Parse.
            mCampPos = API.StringHelper.Vector2Parse(table.GetValue("@CampPos"));
        }

        /// <summary>
        /// Lets code build a layout entry without an XML node.
        /// </summary>
        public DNewFormationChallengeCampLayoutInfo( int id, Vector2 campPos)
        {
            mID = id;
            mCampPos = campPos;
        }
    }
}

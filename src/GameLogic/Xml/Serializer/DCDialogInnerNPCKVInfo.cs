/*
 * Reads one XML row holding an inner NPC type, an ID and a title, each from the attribute of the
 * same name and read-only afterwards.
 */
using Civilization.Lanuch.Utils;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;
using UnityEngine;
using Civilization.Lanuch;


namespace Civilization.GameLogic.Xml.Serializer
{
    public class DCDialogInnerNPCKVInfo : DInfoBase
    {
        private int mInnerNPCType;
        public int InnerNPCType { get { return mInnerNPCType; } }
        private int mID;
        public int ID { get { return mID; } }
        private string mTitle;
        public string Title { get { return mTitle; } }

        public DCDialogInnerNPCKVInfo(XMLNode table)
        {
			// The numeric attributes get 0 as their IntParse default, and Title keeps whatever
			// GetValue returns.
			mInnerNPCType = API.StringHelper.IntParse(table.GetValue("@InnerNPCType"), 0);
			mID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
			mTitle = table.GetValue("@Title");
        }

    }
}

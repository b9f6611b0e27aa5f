/*
 * Maps a scene type to a named colour from XML. The SceneType integer is cast to
 * SceneManager.SceneType, and the color attribute is turned into a UnityEngine Color by
 * API.StringHelper.ColorParse.
 */
using System;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using UnityEngine;
using Civilization.GameLogic.Manager;

namespace Civilization.GameLogic.Xml.Serializer 
{
	public class DSceneEffectColorInfo : DInfoBase 
	{
        private SceneManager.SceneType mType;
        private string mName;
        private Color mcolor;

		public DSceneEffectColorInfo(XMLNode table) 
		{
            // The cast accepts any integer, so a value with no named SceneType member is kept as
            // it is.
            mType = (SceneManager.SceneType)API.StringHelper.IntParse(table.GetValue("@SceneType"));
            mName = table.GetValue("@Name");
            mcolor = API.StringHelper.ColorParse(table.GetValue("@color"));
		}

        public SceneManager.SceneType Type
        {
            get { return mType; }
        }

        public string Name
        {
            get { return mName; }
        }

        public Color color
        {
            get { return mcolor; }
        }

	}
}

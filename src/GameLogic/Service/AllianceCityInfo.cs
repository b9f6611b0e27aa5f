/*
 * Holds one alliance city's data as public fields, with a display name worked out on each read
 * from the stored raw name.
 */
using System;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Service
{
	public class AllianceCityInfo
	{
        public int ID;
        public int Type;
        public string strType;
        public string NaturalName { get; private set; }
        /// <summary>
        /// Each get passes NaturalName through ChatDataTool.ProcessBuildName. A set stores the
        /// value as given, so NaturalName always keeps the raw text.
        /// </summary>
        public string Name
        {
            get
            {
                return API.ChatDataTool.ProcessBuildName(NaturalName);
            }
            set
            {
                NaturalName = value;
            }
        }
        public int CoordX;
        public int CorrdY;
        public int Level;
        public ResourcesblockInfo resBlockInfo;
        public string BuffDesc = string.Empty;
        public bool isBuilding = true;
	}
}

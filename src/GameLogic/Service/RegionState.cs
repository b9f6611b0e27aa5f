/*
 * Holds one region's area id, owning player UID and guild name, built either from values or from a
 * fixed 68-byte record in a packed byte array, then looks up the area's center on the world map.
 * The byte constructor reads the fields in order through helpers that each advance one shared
 * position: a 4-byte int, a 40-byte UTF-8 UID, then a 24-byte name.
 */
using System;
using UnityEngine;
using LaunchTools = Civilization.Lanuch.Utils.LaunchUtils;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Tools;

namespace Civilization.GameLogic.Service

{
    public class RegionState
    {
        /// <summary>
        /// Field widths in bytes; their sum, 68, is the record size returned by DataLength.
        /// </summary>
        const int TYPE_INT = 4;
        const int TYPE_PLAYER_UID = 40;
        const int TYPE_GUILD_NAME = 24;

        public int AreaID;
        public string GuildName;
        public string PlayerUID;
        public eGuideRelation eRelation;
        public IntVector2 centerPos;
        public RegionState() { }
        public RegionState(int areaID, string playerUID, string allianceName)
        {
            AreaID = areaID;
            PlayerUID = playerUID;
            GuildName = allianceName;
            LoadCenterPos();
        }

        public RegionState(ref byte[] bytes, int index)
        {
            // Records lie end to end, so index 3 starts at 3 * 68 = 204: area id at 204–207, UID
            // at 208–247, guild name at 248–271.
            int positon = index * DataLength;
            AreaID = GetInt(ref bytes, ref  positon);
            PlayerUID = GetStringUID(ref bytes, ref positon);
            GuildName = GetGuildName(ref bytes, ref positon);
            LoadCenterPos();
        }

        public int DataLength
        {
            get
            {
                return TYPE_INT + TYPE_PLAYER_UID + TYPE_GUILD_NAME;
            }
        }

        public RegionAds Adscrip {
            get;
            set;
        }
            

        void LoadCenterPos()
        {
            // If the area is unknown, centerPos keeps its default value.
            Area area = WorldMapManager.Instance.GetArea(AreaID);
            if (area != null)
            {
                centerPos = area.center;
            }
        }

        private int GetInt(ref byte[] bytes, ref int postion)
        {
            // When fewer than four bytes remain, the result is 0 and the position is not advanced.
            if (bytes.Length < postion + TYPE_INT)
            {
                return 0;
            }
            byte[] temparr = new byte[TYPE_INT];
            Buffer.BlockCopy(bytes, postion, temparr, 0, TYPE_INT);
            // Decoded in the platform's byte order.
            int val = BitConverter.ToInt32(temparr, 0);
            postion = postion + TYPE_INT;
            return val;
        }

        private string GetStringUID(ref byte[] bytes, ref int position)
        {
            string val = LaunchTools.GetUTF8String(ref bytes, position, TYPE_PLAYER_UID);
            position = position + TYPE_PLAYER_UID;
            return val;
        }

        private string GetGuildName(ref byte[] bytes, ref int position)
        {
            string val = LaunchTools.GetUniCodeString(ref bytes, position, TYPE_GUILD_NAME);
            position = position + TYPE_GUILD_NAME;
            return val;

        }

    }


}

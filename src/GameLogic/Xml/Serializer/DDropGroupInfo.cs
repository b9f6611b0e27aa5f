/*
 * Holds one drop group row, with an ID, a drop group ID and a list of item groups, filled either
 * from XML or by CopyFromLaunch from a DropGroupConfInfo.
 */
using System.Collections.Generic;
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DDropGroupInfo : DInfoBase
    {
        #region

        public DDropGroupInfo(XMLNode table)
        {
            ID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
            DropGroupID = API.StringHelper.IntParse(table.GetValue("@DropGroupID"), 0);
            // The list is parsed with semicolons separating its II_ItemInfo entries.
            ItemGroupList = ParseListII<II_ItemInfo>(table.GetValue("@ItemGroupList"), ';');
        }

        public DDropGroupInfo(DropGroupConfInfo launchData)
        {
            CopyFromLaunch(launchData);
        }
        #endregion

        #region define

        //ID
        public int ID { get; private set; }

        //掉落组ID
        public int DropGroupID { get; private set; }

        //物品组列表
        public List<II_ItemInfo> ItemGroupList { get; private set; }
        #endregion

        /// <summary>
        /// Null launch data leaves every field at its default. Otherwise the item group list is
        /// taken by reference, so both objects share it.
        /// </summary>
        public void CopyFromLaunch(DropGroupConfInfo launchData)
        {
            if (launchData == null)
            {
                return;
            }

            ID = launchData.ID;
            DropGroupID = launchData.DropGroupID;
            ItemGroupList = launchData.ItemGroupList;
        }
    }
}

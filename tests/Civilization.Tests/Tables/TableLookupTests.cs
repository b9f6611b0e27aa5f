/*
 * Fills config tables from JSON text the way the asset loader fills their serialized fields, then
 * checks the look-ups the panels call on them. Load gives each test a fresh ScriptableObject with
 * only that test's mArrays rows. The tests check both hits and misses: an unknown key gives null,
 * an empty string or false rather than throwing.
 */
using Civilization.Lanuch.Serializer;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.Tables
{
    /// <summary>
    /// Config tables as the asset loader fills them from their serialized fields, and the look-ups
    /// that the panels use on them.
    /// </summary>
    public class TableLookupTests
    {
        /// <summary>
        /// T must be a ScriptableObject because CreateInstance is how Unity makes one in memory,
        /// with no asset file behind it.
        /// </summary>
        private static T Load<T>(string json) where T : ScriptableObject
        {
            T table = ScriptableObject.CreateInstance<T>();
            AssetFactory.Fill(table, json);
            return table;
        }

        [Fact]
        public void SoldierLevelsFindTheirTypeAndTheNextLevelOfTheSameSubType()
        {
            // Sub type 1 has levels 1 and 2 (types 101 and 102), and sub type 2 has only level 2
            // (201); 102 is listed after 201, so the next level is not simply the next row.
            SoldierSubTypeLvSerializer table = Load<SoldierSubTypeLvSerializer>(@"{""mArrays"": [
                {""mSoldierLvType"": 101, ""mSubType"": 1, ""mLevel"": 1, ""mIcon"": ""inf1"",
                 ""mSoldierConsume"": [{""mItemName"": 3, ""mItemVaule"": 50}]},
                {""mSoldierLvType"": 201, ""mSubType"": 2, ""mLevel"": 2, ""mIcon"": ""cav2""},
                {""mSoldierLvType"": 102, ""mSubType"": 1, ""mLevel"": 2, ""mIcon"": ""inf2""}]}");

            SoldierLvTypeInfo info = table.GetSoldierInfoByType(101);
            Assert.Equal(1, info.Level);
            Assert.Equal(3, info.SoldierConsume[0].ItemName);
            Assert.Equal(50, info.SoldierConsume[0].ItemVaule);

            SoldierLvTypeInfo next = null;
            // 101 is level 1 of sub type 1, so the next level is level 2 of sub type 1, type 102,
            // which comes back through the ref argument.
            Assert.True(table.GetNextLvSoldier(101, ref next));
            Assert.Equal(102, next.SoldierLvType);
            // Level 2 of sub type 2 exists, but it is not the next level of sub type 1.
            Assert.False(table.ConatinerNextLvSoldier(102));
            Assert.Equal("cav2", table.GetSoldierIcon(201));
            // No row has type 999: the info look-up gives null and the icon look-up gives an empty
            // string.
            Assert.Null(table.GetSoldierInfoByType(999));
            Assert.Equal(string.Empty, table.GetSoldierIcon(999));
        }

        [Fact]
        public void ResourceBlocksAreFoundByTypeAndLevelByIdAndByOccupationCard()
        {
            ResourcesBlockSerializer table = Load<ResourcesBlockSerializer>(@"{""mArrays"": [
                {""mID"": 7, ""mResType"": 2, ""mResLevel"": 3, ""mRemark"": ""Wood3"", ""_occupyCard"": ""card_w3""},
                {""mID"": 8, ""mResType"": 2, ""mResLevel"": 4, ""mRemark"": ""Wood4"", ""_occupyCard"": ""card_w4""}]}");

            // Type 2 at level 4 is the row with id 8; no row has type 3, so its block name is
            // empty.
            Assert.Equal(8, table.GetRessourceInfo(2, 4).ID);
            Assert.Equal("Wood3", table.GetBlockName(2, 3));
            Assert.Equal(string.Empty, table.GetBlockName(3, 3));
            Assert.Equal(7, table.GetResourcesblockInfo(7).ID);
            Assert.Equal(8, table.GetRscByCard("card_w4").ID);
            // A null card matches no row and gives null.
            Assert.Null(table.GetRscByCard(null));
        }

        [Fact]
        public void PrestigeLevelsPlaceThePrestigeBetweenTheLevelBoundsAndGiveTheLevelPack()
        {
            PrestigeLevelSerializer table = Load<PrestigeLevelSerializer>(@"{""mArrays"": [
                {""level"": 1, ""maxPrestige"": 100, ""propPackID"": ""p1""},
                {""level"": 2, ""maxPrestige"": 300, ""propPackID"": ""p2""}]}");

            int min, max;
            // 200 lies between level 1's maxPrestige of 100 and level 2's of 300, so min is 100,
            // max is 300 and the percent is (200 - 100) / (300 - 100) = 0.5.
            float percent = table.GetLevelPercent(200, out min, out max);
            Assert.Equal(100, min);
            Assert.Equal(300, max);
            Assert.Equal(0.5f, percent, 3);
            // Past the last bound the bar is full.
            Assert.Equal(1f, table.GetLevelPercent(400, out min, out max));
            Assert.Equal("p2", table.GetPropPackID(2));
            float total;
            // For level 1, the total comes out as that level's maxPrestige, 100.
            table.GetPrestige(1, out total);
            Assert.Equal(100f, total);
        }

        [Fact]
        public void CostColumnsGiveTheFourResources()
        {
            ConfigResource res = new ConfigResource();
            // The text holds key:amount pairs separated by commas; keys 1, 2 and 4 fill Crop, Wood
            // and Stone, and Metal has no pair, so it stays 0.
            res.SetValue("1:10,2:20,4:40");
            Assert.Equal(10, res.Crop);
            Assert.Equal(20, res.Wood);
            Assert.Equal(0, res.Metal);
            Assert.Equal(40, res.Stone);
        }
    }
}

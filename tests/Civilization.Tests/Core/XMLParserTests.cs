/*
 * Tests XMLParser's node tree as the table loaders use it. A path has the form "name>index>child",
 * where "@" picks an attribute and "_text" picks an element's text. Rows are handed to
 * DRewardInfo, and malformed text throws.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.XML;
using Xunit;

namespace Civilization.Tests.Core
{
    public class XMLParserTests
    {
        /// <summary>
        /// Starts with a byte order mark before the declaration, and row 11's name holds an escaped
        /// ampersand.
        /// </summary>
        private const string RewardTable =
            "\uFEFF<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
            "<Object>\n" +
            "  <Property ID=\"10\" Name=\"First\" Capital=\"1001:5,,1002:3\" Resource=\"\" CardFavor=\"\" Hero=\"\" Buffer=\"\" Item=\"2001:1\" Property=\"3001:2\"/>\n" +
            "  <Property ID=\"11\" Name=\"A &amp; B\" Capital=\"\" Resource=\"4:100\" CardFavor=\"\" Hero=\"\" Buffer=\"\" Item=\"\" Property=\"\"/>\n" +
            "</Object>";

        [Fact]
        public void TableRowsAreReadAsTheSerializersReadThem()
        {
            // SerializerExtendsHelper hands each node of "Object>0>Property" to the row class.
            XMLNode root = new XMLParser().Parse(RewardTable);
            XMLNodeList rows = root.GetNodeList("Object>0>Property");
            Assert.Equal(2, rows.Count);

            List<DRewardInfo> rewards = new List<DRewardInfo>();
            foreach (XMLNode row in rows)
            {
                rewards.Add(new DRewardInfo(row));
            }
            Assert.Equal("10", rewards[0].ID);
            // The empty entry between the two commas is skipped, leaving two capital entries, and
            // the second one's Count is the 3 after its colon.
            Assert.Equal(2, rewards[0].Capital.List.Count);
            Assert.Equal(3, rewards[0].Capital.List[1].Count);
            Assert.Equal(2, rewards[0].Item.List.Count);
            // "&amp;" comes back unescaped as "&".
            Assert.Equal("A & B", rewards[1].Name);
            Assert.False(rewards[1].Capital.HasItem());
            // Index 1 picks the second Property, read through one full path from the root.
            Assert.Equal("11", root.GetValue("Object>0>Property>1>@ID"));
        }

        [Fact]
        public void PathsThatLeadToNoTextGiveNull()
        {
            XMLNode root = new XMLParser().Parse("<Assets Version=\"3.1\"><Asset Name=\"a\"><Color>ff0000</Color></Asset></Assets>");
            XMLNode assets = root.GetNode("Assets>0");
            Assert.Equal("3.1", assets.GetValue("@Version"));
            XMLNode asset = assets.GetNode("Asset>0");
            // An element, not an attribute: there is no value at that path.
            Assert.Null(asset.GetValue("Color"));
            // An element's text sits under "_text" of the element's node.
            Assert.Equal("ff0000", asset.GetValue("Color>0>_text"));
            // An index past the last element gives a null node rather than throwing.
            Assert.Null(assets.GetNode("Asset>1"));
            Assert.Null(assets.GetValue("@Missing"));
        }

        [Fact]
        public void OnlyAttributesCarryTheAtSign()
        {
            // ShopDataManager keeps the entries of a row whose key starts with '@'.
            XMLNode row = new XMLParser().Parse("<Object><Property Price=\"6\" Level=\"2\"><Extra/></Property></Object>").GetNode("Object>0>Property>0");
            List<string> attributes = new List<string>();
            // Enumerating a node yields DictionaryEntry items. Attributes are keyed "@Name" and
            // the child Extra is keyed without "@", so the test keeps only Price and Level.
            // Sorting makes the check independent of enumeration order.
            foreach (DictionaryEntry entry in row)
            {
                string key = (string)entry.Key;
                if (key[0] == '@')
                {
                    attributes.Add(key.Substring(1) + "=" + entry.Value);
                }
            }
            attributes.Sort();
            Assert.Equal(new[] { "Level=2", "Price=6" }, attributes);
        }

        [Fact]
        public void TextThatIsNotXmlThrows()
        {
            // The table loaders catch this and log the file as unreadable.
            Assert.ThrowsAny<System.Xml.XmlException>(() => new XMLParser().Parse("<Object><Property></Object>"));
        }
    }
}

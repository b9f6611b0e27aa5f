/*
 * Reads one head frame row into properties. Unlike its neighbours it does not derive from
 * DInfoBase, so the Buff and HeroPropPack lists are built with string.Split instead of the shared
 * parsers. Both lists are created lazily by their getters, which is why the constructor can call
 * Clear and AddRange on them before any assignment.
 */
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;
using System;
using System.Collections.Generic;
using UnityEngine;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Utils;
namespace Civilization.GameLogic.Xml.Serializer
{
    public class DHeadFrameInfo
    {
        private List<string> _buff;
        private List<string> _heroPropPack;

        public DHeadFrameInfo(XMLNode table)
        {
            ID = API.StringHelper.IntParse(table.GetValue("@ID"),0);
            Name = table.GetValue("@Name");
            Desc = table.GetValue("@Desc");
            Img = table.GetValue("@Img");
            MoneyType = API.StringHelper.IntParse(table.GetValue("@MoneyType"),0);
            Price = API.StringHelper.IntParse(table.GetValue("@Price"), 0);
            // ObtainType is cast straight from the parsed integer, so a number with no matching
            // HeadFrameObainType member is still stored as that value.
            ObtainType = (HeadFrameObainType)API.StringHelper.IntParse(table.GetValue("@ObtainType"), 0);
            // string.Split always returns at least one element. So an empty Buff attribute gives a
            // list holding one empty string, not an empty list. Readers of Buff should expect
            // blank entries.
            string[] buffs = table.GetValue("@Buff").Split(',');
            Buff.Clear();
            if(buffs != null && buffs.Length > 0)
            {
                Buff.AddRange(buffs);
            }

            // HeroPropPack follows the same rule: segments are kept as raw strings, blanks
            // included, with no trimming.
            string[] hps = table.GetValue("@HeroPropPack").Split(',');
            HeroPropPack.Clear();
            if(hps != null && hps.Length > 0)
            {
                HeroPropPack.AddRange(hps);
            }
           
        }

        public int ID { get; private set; }
        public string Name { get; private set; }
        public string Desc { get; private set; }
        public string Img { get; private set; }
        public int MoneyType { get; private set; }
        public int Price { get; private set; }
        public HeadFrameObainType ObtainType { get; private set; }
        public List<string> Buff
        {
            get { if (_buff == null) { _buff = new List<string>(); }return _buff; }
            private set { _buff = value; }
        }
        public List<string> HeroPropPack
        {
            get
            {
                if (_heroPropPack == null)
                {
                    _heroPropPack = new List<string>();
                }
                return _heroPropPack;
            }

            private set { _heroPropPack = value; }
        }
    }
}

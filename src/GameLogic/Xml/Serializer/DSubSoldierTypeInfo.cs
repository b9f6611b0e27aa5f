/*
 * Turns one soldier sub-type row of an XML table into display and battle data. This covers which
 * soldier types the row belongs to, how its actors are scaled, spaced and offset in the UI, which
 * battle models it names and what plays when it dies. Numbers go through StringHelper's int, float
 * and vector parsers, text columns are kept as read, and one column is cast to
 * SoldierSubClassEnum. No value depends on another, and nothing changes after the constructor has
 * run.
 */
using UnityEngine;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DSubSoldierTypeInfo : DInfoBase
    {
        public DSubSoldierTypeInfo(XMLNode table)
        {
            SoldierType2 = StringHelper.IntParse(table.GetValue("@SoldierType2"), 0);
            SoldierType1 = StringHelper.IntParse(table.GetValue("@SoldierType1"), 0);
            // UISoldierScale and ActorNumsMul are read as floats, so fractional values from the
            // table are kept.
            UISoldierScale = StringHelper.FloatParse(table.GetValue("@UISoldierScale"), 0);
            ActorNumsMul = StringHelper.FloatParse(table.GetValue("@ActorNumsMul"), 0);
            // ActorUIOffset and ActorInterval are read as two-component vectors, while
            // SoldierInfoPanelUIOffset below is read with three components.
            ActorUIOffset = StringHelper.ParseVector2(table.GetValue("@ActorUIOffset"));
            // BattleModel, EuroBattleModel, AsiaBattleModel and TransformBattleModel are separate
            // text columns. Each is kept exactly as read, and the code never falls back from one
            // to another.
            BattleModel = table.GetValue("@BattleModel");
            ActorInterval = StringHelper.ParseVector2(table.GetValue("@ActorInterval"));
            SoldierInfoPanelUIOffset = StringHelper.ParseVector3(table.GetValue("@SoldierInfoPanelUIOffset"));
            ID = StringHelper.IntParse(table.GetValue("@ID"), 0);
            SoldierSubType = StringHelper.IntParse(table.GetValue("@SoldierSubType"), 0);
            Icon = table.GetValue("@Icon");
            EuroBattleModel = table.GetValue("@EuroBattleModel");
            AsiaBattleModel = table.GetValue("@AsiaBattleModel");
            TransformBattleModel = table.GetValue("@TransformBattleModel");
            // The parsed int is cast straight to SoldierSubClassEnum. C# does not check such a
            // cast, so a number with no named member still gives a value of the enum type.
            SoldierSubClass = (SoldierSubClassEnum)StringHelper.IntParse(table.GetValue("@SoldierSubClass"), 0);
            ActorType = StringHelper.IntParse(table.GetValue("@ActorType"), 0);
            // DeadEffect is read as one entry through GetItemInfo, not as a comma-separated list
            // like the lists that ParseListII reads.
            DeadEffect = GetItemInfo<SI_ItemInfo>(table.GetValue("@DeadEffect"));
        }

        public int SoldierType2 { get; private set; }
        public int SoldierType1 { get; private set; }
        public float UISoldierScale { get; private set; }
        public float ActorNumsMul { get; private set; }
        public Vector2 ActorUIOffset { get; private set; }
        public string BattleModel { get; private set; }
        public Vector2 ActorInterval { get; private set; }
        public Vector3 SoldierInfoPanelUIOffset { get; private set; }
        public int ID { get; private set; }
        public int SoldierSubType { get; private set; }
        public string Icon { get; private set; }
        public string EuroBattleModel { get; private set; }
        public string AsiaBattleModel { get; private set; }
        public string TransformBattleModel { get; private set; }
        public SoldierSubClassEnum SoldierSubClass { get; private set; }
        public int ActorType { get; private set; }
        /// <summary>
        /// Effect name and the second of the death at which it plays; null for a sub-type with none.
        /// </summary>
        public SI_ItemInfo DeadEffect { get; private set; }
    }
}

using System.Collections.Generic;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DSuperItemInfo : DInfoBase
    {
        public DSuperItemInfo(XMLNode table)
        {
            ID = table.GetValue("@ID");
            Name = table.GetValue("@Name");
            Photo = table.GetValue("@Photo");
            Color = StringHelper.IntParse(table.GetValue("@Color"), 0);
            ImgBg = table.GetValue("@ImgBg");
            ItemType = StringHelper.IntParse(table.GetValue("@ItemType"), 0);
            Script = table.GetValue("@Script");
            ObtainType = StringHelper.IntParse(table.GetValue("@ObtainType"), 0);
            LegalPoint = ParseInt32List(table.GetValue("@LegalPoint"));
            CharacterSuitID = StringHelper.IntParse(table.GetValue("@CharacterSuitID"), 0);
            IconPic = table.GetValue("@IconPic");
            ImgAvatarSprite = table.GetValue("@ImgAvatarSprite");
            CanBeGive = StringHelper.IntParse(table.GetValue("@CanBeGive"), 0);
            Icon = table.GetValue("@Icon");
            ImgCardSprite = table.GetValue("@ImgCardSprite");
            SoldierLvType = StringHelper.IntParse(table.GetValue("@SoldierLvType"), 0);
            ImgRecruitSprite = table.GetValue("@ImgRecruitSprite");
            Desc = table.GetValue("@Desc");
        }

        public string ID { get; private set; }
        public string Name { get; private set; }
        public string Photo { get; private set; }
        public int Color { get; private set; }
        public string ImgBg { get; private set; }
        public int ItemType { get; private set; }
        public string Script { get; private set; }
        public int ObtainType { get; private set; }
        public List<int> LegalPoint { get; private set; }
        public int CharacterSuitID { get; private set; }
        public string IconPic { get; private set; }
        public string ImgAvatarSprite { get; private set; }
        public int CanBeGive { get; private set; }
        public string Icon { get; private set; }
        public string ImgCardSprite { get; private set; }
        public int SoldierLvType { get; private set; }
        public string ImgRecruitSprite { get; private set; }
        public string Desc { get; private set; }
    }
}

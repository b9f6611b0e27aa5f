/*
 * Builds one combined hero-or-item entry from up to three table rows and tells which picture it
 * should show. Each constructor first fills the ID, and for a hero every hero column as well.
 * SetProp then overlays the text and usage columns of the item property row, and SetPic overlays
 * the picture columns; each step is skipped when its row is null. Photo and IconPic choose between
 * the icon and the background picture.
 */
using System.Collections.Generic;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// One entry of the hero-and-item index: a card of the hero table, or an item that only the
    /// item tables know, with its texts and pictures. The pictures of the item picture row win
    /// over those of the hero row; without a picture row the hero row's are kept.
    /// </summary>
    public class DSuperItemInfo : DInfoBase
    {
        /// <summary>
        /// The hero row is copied first so that the property and picture rows, applied after it,
        /// replace the values they share. heroInfo must not be null, because its members are read
        /// directly.
        /// </summary>
        public DSuperItemInfo(HeroInfo heroInfo, DItemPropInfo propInfo, DItemPicInfo picInfo)
        {
            ID = heroInfo.ID;
            Name = heroInfo.Name;
            Script = heroInfo.Script;
            ItemType = heroInfo.ItemType;
            CharacterSuitID = heroInfo.CharacterSuitID;
            SoldierLvType = heroInfo.SoldierLvType;
            Color = heroInfo.Color;
            LegalPoint = heroInfo.LegalPoint;
            CanBeGive = heroInfo.CanBeGive;
            Desc = heroInfo.Desc;
            UsingType = heroInfo.UsingType;
            ObtainType = heroInfo.ObtainType;
            Icon = heroInfo.Icon;
            ImgBg = heroInfo.ImgBg;
            ImgAvatarSprite = heroInfo.ImgAvatarSprite;
            ImgCardSprite = heroInfo.ImgCardSprite;
            ImgRecruitSprite = heroInfo.ImgRecruitSprite;
            // SetProp and SetPic set different properties, so their order only matters relative to
            // the hero copy above, which both of them overwrite.
            SetProp(propInfo);
            SetPic(picInfo);
        }

        /// <summary>
        /// For an item with no hero row, Name, Script, ItemType, CharacterSuitID, SoldierLvType,
        /// Color, LegalPoint and CanBeGive keep their default values, null or 0.
        /// </summary>
        public DSuperItemInfo(DItemPropInfo propInfo, DItemPicInfo picInfo)
        {
            // The ID is read from propInfo, so this constructor needs a non-null propInfo even
            // though SetProp itself accepts null.
            ID = propInfo.ID;
            SetProp(propInfo);
            SetPic(picInfo);
        }

        private void SetProp(DItemPropInfo propInfo)
        {
            // A null row leaves Desc, UsingType and ObtainType unchanged, which for a hero keeps
            // the values copied from the hero row.
            if (propInfo == null)
            {
                return;
            }
            Desc = propInfo.Desc;
            UsingType = propInfo.UsingType;
            ObtainType = propInfo.ObtainType;
        }

        private void SetPic(DItemPicInfo picInfo)
        {
            if (picInfo == null)
            {
                return;
            }
            Icon = picInfo.Icon;
            ImgBg = picInfo.ImgBg;
            ImgAvatarSprite = picInfo.ImgAvatarSprite;
            ImgCardSprite = picInfo.ImgCardSprite;
            ImgRecruitSprite = picInfo.ImgRecruitSprite;
        }

        public string ID { get; private set; }
        public string Name { get; private set; }
        public string Script { get; private set; }
        public int ItemType { get; private set; }
        public int CharacterSuitID { get; private set; }
        public int SoldierLvType { get; private set; }
        public int Color { get; private set; }
        public List<int> LegalPoint { get; private set; }
        public int CanBeGive { get; private set; }
        public string Desc { get; private set; }
        public int UsingType { get; private set; }
        public int ObtainType { get; private set; }
        public string Icon { get; private set; }
        public string ImgBg { get; private set; }
        public string ImgAvatarSprite { get; private set; }
        public string ImgCardSprite { get; private set; }
        public string ImgRecruitSprite { get; private set; }

        /// <summary>
        /// The icon when there is one, otherwise the background picture.
        /// </summary>
        public string Photo
        {
            get
            {
                // An empty Icon counts the same as a null one. For example, Icon "" with ImgBg
                // "bg" returns "bg", and when both are empty the ImgBg value is returned as it is.
                if (string.IsNullOrEmpty(Icon))
                {
                    return ImgBg;
                }
                return Icon;
            }
        }

        /// <summary>
        /// Returns exactly what Photo returns.
        /// </summary>
        public string IconPic
        {
            get { return Photo; }
        }
    }
}

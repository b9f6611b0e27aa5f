/*
 * Loads one item's picture settings from an XML node: an ID and the sprite names used for icon,
 * background, default, avatar, card, recruit and report images. Values are set once in the
 * constructor. Photo then chooses between the icon and the background at read time.
 */
using System.Xml;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DItemPicInfo : DInfoBase
    {
        // ID
        public string ID { get; private set; }
        // 道具图标
        public string Icon { get; private set; }
        // 背景底图
        public string ImgBg { get; private set; }
        // 缺省图
        public string ImgDefaultSprite { get; private set; }
        // 头像图
        public string ImgAvatarSprite { get; private set; }
        // 卡牌图
        public string ImgCardSprite { get; private set; }
        // 招募图
        public string ImgRecruitSprite { get; private set; }
        // 战报图
        public string ImgReportSprite { get; private set; }
        // 图片不为空用icon,为空用ImgBg
        public string Photo
        {
            get
            {
                // A null or empty Icon falls back to ImgBg, so callers get one image name without
                // checking both fields themselves.
                if (string.IsNullOrEmpty(this.Icon))
                {
                    return this.ImgBg;
                }
                return this.Icon;
            }
        }

        public DItemPicInfo(Lanuch.XML.XMLNode table)
            : base()
        {
            ID = table.GetValue("@ID");
            Icon = table.GetValue("@Icon");
            ImgBg = table.GetValue("@ImgBg");
            ImgDefaultSprite = table.GetValue("@ImgDefaultSprite");
            // A missing or empty default-sprite attribute becomes the literal "Default", so this
            // property is never left empty.
            if (string.IsNullOrEmpty(this.ImgDefaultSprite))
            {
                ImgDefaultSprite = "Default";
            }
            ImgAvatarSprite = table.GetValue("@ImgAvatarSprite");
            ImgCardSprite = table.GetValue("@ImgCardSprite");
            ImgRecruitSprite = table.GetValue("@ImgRecruitSprite");
            ImgReportSprite = table.GetValue("@ImgReportSprite");
        }
    }
}

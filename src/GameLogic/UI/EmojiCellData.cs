namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// One emoji of the emoji panel: its kind (3 an emoji put into the text, 4 a big emoji sent
    /// on its own), its sprite name and the atlas the sprite is in.
    /// </summary>
    public class EmojiCellData
    {
        public int Flag;
        public string Emoji;
        public string AtlasName;
    }
}

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events of the mail writing panel's emoji panel and channel list, as they raise them.
    /// </summary>
    public enum BubbleMessageID
    {
        Emoji = EmojiSubPanel.EMOJI_CLICK,
        ClickChatChannel = MailChannelCellItem.ITEM_CLICK,
    }
}

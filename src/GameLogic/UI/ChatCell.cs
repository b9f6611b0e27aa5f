namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// One private chat message on the mail panel's chat page: drawn as in the chat panel, with
    /// the mail panel's event ids.
    /// </summary>
    public class ChatCell : ChatItemCell
    {
        protected override int ClickItemEvent
        {
            get { return MailPanel.ONCLICKITEM; }
        }

        protected override int SharePointEvent
        {
            get { return MailPanel.ONCLICKPOS; }
        }

        protected override int TranslationEvent
        {
            get { return MailPanel.ONCLICKTRANSLATION; }
        }
    }
}

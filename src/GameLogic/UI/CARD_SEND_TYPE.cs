namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Tavern sub-messages the interaction panel sends (PubRecruitPanelService.C2S_SUB_MSG).
    /// </summary>
    public enum CARD_SEND_TYPE
    {
        CARD_SEND_INTERACT = Service.PubRecruitPanelService.C2S_SUB_MSG.C2S_SUB_MSG_INTERACT,
        CARD_SEND_INTERACT_RANDOM = Service.PubRecruitPanelService.C2S_SUB_MSG.C2S_SUB_MSG_HANDLE_RANDOM,
    }
}

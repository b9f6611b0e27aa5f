using Civilization.GameLogic.UI;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// How the hero card info panel is opened from a reward or task: as the card shown for
    /// viewing, the same way the seven-day task rewards open it.
    /// </summary>
    public enum CmdCardInfoOpentype
    {
        CMD_CARDINFO_GOOD = HeroCardPhoto.Type.NPCCARD,
    }
}

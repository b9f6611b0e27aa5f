using Civilization.Logic.InnerCity;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Kinds of the inner city NPC dialog table (InnerNPCType), as the NPC character types number
    /// them.
    /// </summary>
    public static class CommonUI
    {
        public enum CDialogInnerNPCType
        {
            CDIN_TrainNpc = CharacterType.TrainGeneralNpc,
        }
    }
}

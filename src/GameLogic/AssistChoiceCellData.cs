/*
 * Carries one general for a choice cell with an officer type and one flag: the first constructor
 * sets the office-taking flag, the second the open flag, and the flag it skips stays false.
 */
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
namespace Civilization.GameLogic
{
    public class AssistChoiceCellData
    {
        public General General { get; private set; }

        public bool isTakingOffice { get; private set; }

        public bool IsOpen { get; private set; }

        public HeroAssistDef.OfficerType ChoiceOfficerType;

        public AssistChoiceCellData(General gen, bool takingOff, HeroAssistDef.OfficerType choiceOfficerType)
        {
            General = gen;
            isTakingOffice = takingOff;
            ChoiceOfficerType = choiceOfficerType;
        }

        public AssistChoiceCellData(General gen, int choiceOfficerType , bool isOpen)
        {
            General = gen;
            // C# keeps the int as it is, so a number that matches no named OfficerType member is
            // still stored.
            ChoiceOfficerType = (HeroAssistDef.OfficerType)choiceOfficerType;
            IsOpen = isOpen;
        }

        ~AssistChoiceCellData()
        {
            General = null;
        }
    }
}

/*
 * Holds the settings one join-country cell reads to size, label and tint itself.
 */
namespace Civilization.GameLogic.UI
{
    public class CountryOpenData
    {
        public string CountryID;
        public bool BeOpen;
        public int CountryCount;
        public string Name;
        public string BgImageStr;
        public bool EnableSelectChangeState;
    }
}

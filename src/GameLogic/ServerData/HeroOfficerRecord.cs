using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One office of "OfficerRec": its type, whether it is open (1) and the position of the hero in it (0 when empty).
    /// </summary>
    public class HeroOfficerData
    {
        public int OfficerType { get; private set; }
        public int IsOpen { get; private set; }
        public int HeroPos { get; private set; }

        public void SetData(VarStore varStore)
        {
            varStore.Position = 0;
            OfficerType = varStore.GetInt();
            IsOpen = varStore.GetInt();
            HeroPos = varStore.GetInt();
        }
    }

    public class HeroOfficerRecord : Record<HeroOfficerData>
    {
        public HeroOfficerRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_HERO_OFFICER_REC)
        {
        }

        protected override void ReadItemData(int row, HeroOfficerData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}

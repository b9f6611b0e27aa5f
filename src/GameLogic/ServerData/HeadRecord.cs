/*
 * Reads the portrait record: each row becomes a HeadRecordData holding a portrait id and an icon
 * string, filled by SetData.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One portrait of "PlayerDysPhotoRec": its id and icon.
    /// </summary>
    public class HeadRecordData
    {
        public int headID { get; private set; }
        public string headIcon { get; private set; }

        public void SetData(VarStore varStore)
        {
            // The cursor is rewound, so the columns are read from the start: the int id first,
            // then the icon string.
            varStore.Position = 0;
            headID = varStore.GetInt();
            headIcon = varStore.GetString();
        }
    }

    public class HeadRecord : Record<HeadRecordData>
    {
        public HeadRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_HEAD)
        {
        }

        protected override void ReadItemData(int row, HeadRecordData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}

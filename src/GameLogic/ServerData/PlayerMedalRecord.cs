/*
 * Turns each row of the medals record into a read-only PlayerMedalData.
 * PlayerMedalRecord.ReadItemData hands the row's VarStore to SetDate, which is the only place the
 * backing fields are written, and the properties expose those values afterwards.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
namespace Civilization.GameLogic.ServerData
{
    /*
* 客户端获取徽章数据  
*/
    /// <summary>
    /// 徽章数据
    /// </summary>
    public class PlayerMedalData
    {
        private string _configID;
        private int _source;
        private int _suit;
        private int _isShow;
        private long _lastIncTime;

        /// <summary>
        /// 从服务器填充数据
        /// </summary>
        /// <param name="varStore"></param>
        public void SetDate(VarStore varStore)
        {
            // Reads five columns by fixed index: the config ID string at 0, three shorts at 1 to 3
            // widened into int fields, and a 64-bit time at 4.
            int index = 0;
            _configID = varStore.GetString(index++);
            _source = varStore.GetShort(index++);
            _suit = varStore.GetShort(index++);
            _isShow = varStore.GetShort(index++);
            _lastIncTime = varStore.GetInt64(index++);
        }
        /// <summary>
        /// 徽章配置ID
        /// </summary>

        public string ConfigID
        {
            get { return _configID; }
        }

        /// <summary>
        /// 徽章来源
        /// </summary>
        public int Source
        {
            get { return _source; }
        }

        /// <summary>
        /// Suit, IsShow and LastIncTime return the raw values of columns 2, 3 and 4 unchanged, and
        /// all three are 0 until SetDate runs.
        /// </summary>
        public int Suit
        {
            get
            {
                return _suit;
            }
        }

        public int IsShow
        {
            get
            {
                return _isShow;
            }
        }

        public long LastIncTime
        {
            get
            {
                return _lastIncTime;
            }
        }
    }

    /// <summary>
    ///       徽章记录
    /// </summary>
    public class PlayerMedalRecord : Record<PlayerMedalData>
    {
        public PlayerMedalRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_MEDALS)
        {

        }

        protected override void ReadItemData(int row, PlayerMedalData item, VarStore varStore)
        {
            item.SetDate(varStore);
        }
    }
}

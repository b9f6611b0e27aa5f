/*
 * Loads one ResourceInfo per resource row and keeps the amount and cap of the four main resources
 * as summary properties on the record. ReadItemData reads the row into the item, then calls
 * SetValue, which routes the amount and cap to the matching pair by type. ResourceInfo also
 * carries static helpers that turn a resource type into UI text or a sprite name.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
namespace Civilization.GameLogic.ServerData
{
	public class ResourceInfo   
	{
		public ResType sType;
		public long lNum = 0 ;
		public long lMaxNum = 0  ;
		//每小时增加的数量
		public int nIncrement = 0 ;
		public int mLandIncrement = 0;
		public int mCityIncrement = 0;
		public int mBaseIncrement = 0;
        public int mHourConsume = 0;
        public int nProductionPercentage;       
        /// <summary>
        /// Returns localized text for crop, wood, metal, stone and the level-one type; any other
        /// type gives string.Empty.
        /// </summary>
        public  static string GetResNameByType(ResType fType)
        {
            string ResName = string.Empty;
            switch (fType)
            {
                case ResType.RESOURCE_TYPE_CROP:
                    ResName = API.Text.GetUIString("UIResType1"); break;
                case ResType.RESOURCE_TYPE_WOOD:
                    ResName = API.Text.GetUIString("UIResType2"); break;
                case ResType.RESOURCE_TYPE_METAL:
                    ResName = API.Text.GetUIString("UIResType3"); break;
                case ResType.RESOURCE_TYPE_STONE:
                    ResName = API.Text.GetUIString("UIResType4"); break;
				case ResType.RESOURCE_TYPE_LEVEL1:
					ResName = API.Text.GetUIString("Res_0"); break;
                default: break;
            }
            return ResName;
        }

        /// <summary>
        /// Uses a shorter label set that covers only the four main types; RESOURCE_TYPE_LEVEL1 and
        /// every other type give string.Empty.
        /// </summary>
        public static string GetShortResNameByType(ResType fType)
        {
            string resName = string.Empty;
            switch (fType)
            {
                case ResType.RESOURCE_TYPE_CROP:
                    resName = API.Text.GetUIString("CarryResType_1"); break;
                case ResType.RESOURCE_TYPE_WOOD:
                    resName = API.Text.GetUIString("CarryResType_2"); break;
                case ResType.RESOURCE_TYPE_METAL:
                    resName = API.Text.GetUIString("CarryResType_3"); break;
                case ResType.RESOURCE_TYPE_STONE:
                    resName = API.Text.GetUIString("CarryResType_4"); break;
                default: break;
            }
            return resName;
        }
        /// <summary>
        /// Returns a fixed sprite name for the four main types, with no text lookup, and
        /// string.Empty for any other type.
        /// </summary>
        public static string GetResSpriteName(ResType fType)
        {
            string resName = string.Empty;
            switch (fType)
            {
                case ResType.RESOURCE_TYPE_CROP:
                    resName = "UI_MainUI_liang"; break;
                case ResType.RESOURCE_TYPE_WOOD:
                    resName = "UI_MainUI_mu"; break;
                case ResType.RESOURCE_TYPE_METAL:
                    resName = "UI_MainUI_tie"; break;
                case ResType.RESOURCE_TYPE_STONE:
                    resName = "UI_MainUI_shi"; break;
                default: break;
            }
            return resName;
        }
    }
	/// <summary>
	/// 客户端资源记录表
	/// </summary>
	public class ResourceRecord : Record<ResourceInfo>
	{
		public ResourceRecord():base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_RESOURCE)
		{

		}

		/// <summary>
		/// These summary values are written only by SetValue, and each stays 0 until a row of its
		/// type has been read.
		/// </summary>
		public long Crop { get; private set; }
		public long MaxCrop { get; private set; }
		public long Wood { get; private set; }
		public long MaxWood { get; private set; }
		public long Metal { get; private set; }
		public long MaxMetal { get; private set; }
		public long Stone { get; private set; }
		public long MaxStone { get; private set; }
		

		protected override void ReadItemData(int row, ResourceInfo item, VarStore varStore)
		{
			// Reads sequentially from column 0: the type as a short, the amount and cap as 64-bit
			// values, five ints for the increment and consumption figures, then two skipped
			// columns, so nProductionPercentage comes from column 10.
			varStore.Position = 0;
			item.sType = (ResType)varStore.GetShort();
			item.lNum = varStore.GetInt64();
			item.lMaxNum = varStore.GetInt64();
			item.nIncrement = varStore.GetInt();
			item.mLandIncrement = varStore.GetInt();
			item.mCityIncrement = varStore.GetInt();
			item.mBaseIncrement = varStore.GetInt();
			item.mHourConsume = varStore.GetInt();
			varStore.Position++; //跳过城市修正
			varStore.Position++; //跳过基础修正
			item.nProductionPercentage = varStore.GetInt();
			// Runs after the item is filled, so the summary properties follow each row as it is
			// read; if two rows carry the same type, the later read wins.
			SetValue(item.sType, item.lNum , item.lMaxNum);
		}

		//私有函数 - 设置资源成员变量Value 
		private void SetValue(ResType mType , long Value , long maxVal )
		{
			// Types outside the four main ones, RESOURCE_TYPE_LEVEL1 included, leave every summary
			// property untouched.
			switch(mType)
			{
				case ResType.RESOURCE_TYPE_CROP: Crop = Value ;MaxCrop = maxVal; break ;
				case ResType.RESOURCE_TYPE_WOOD: Wood = Value ;MaxWood = maxVal; break ;
				case ResType.RESOURCE_TYPE_METAL:Metal = Value ;MaxMetal = maxVal; break ;
				case ResType.RESOURCE_TYPE_STONE: Stone = Value ;MaxStone = maxVal; break ;
			}
		}
	}
}

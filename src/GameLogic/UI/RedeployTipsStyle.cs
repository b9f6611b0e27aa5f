using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.Launch;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Base of the redeploy panel's tips for one kind of tile. Create starts the row list from the
    /// tile the panel shows, SetAdscription adds the rows that need the tile details, and ShowInfo
    /// hands the rows to the tips lists.
    /// </summary>
    public class RedeployTipsStyle
    {
        /// <summary>
        /// Kind of a tips row; Separator must stay 0, the lists merge runs of zero rows.
        /// </summary>
        public enum TipsInfoType
        {
            Separator = 0,
            Name,
            Alliance,
            Climate,
            ClimateDesc,
            ResDesc,
            Occupy,
            AvoidWar,
            Crop,
            Metal,
            Wood,
            Stone,
            Defenders,
            DefendersRefresh,
            BuildTip,
            TileTip,
            Ocean,
            AllianceOccupy,
            GuardLeaveCount,
            RoleHeadPlayerName,
            RoleHeadTitle,
        }

        protected RedeployPanel mParent;

        protected RedeployTipsManager mTipsManager;

        protected CityType showType;

        protected List<TipsInfo> strValue = new List<TipsInfo>();

        private TileBase mTile;

        public RedeployTipsStyle(RedeployPanel parent, RedeployTipsManager tipsManager)
        {
            mParent = parent;
            mTipsManager = tipsManager;
        }

        /// <summary>
        /// Starts a new row list; slot 0 of the store holds the tile or building shown.
        /// </summary>
        public virtual void Create(VarStore varStore)
        {
            strValue.Clear();
            mTile = varStore != null && varStore.GetCount() > 0 ? varStore.GetObject(0) as TileBase : null;
        }

        public virtual void SetAdscription(TileDetailInfo tileDetailInfo)
        {
        }

        public void ShowInfo()
        {
            if (mTipsManager != null)
            {
                mTipsManager.ShowInfo(strValue);
            }
        }

        public virtual void Destroy()
        {
            strValue.Clear();
            mTile = null;
            if (mTipsManager != null)
            {
                mTipsManager.Clear();
            }
        }

        /// <summary>
        /// The name of the kind of tile this style shows.
        /// </summary>
        protected string GetTypeName()
        {
            switch (showType)
            {
                case CityType.CONF_CITY_TYPE_BLOCK:
                case CityType.CONF_CITY_TYPE_ALLIANCEGOLD:
                    return API.Text.GetUIString("ui_landinfo_ziyuan");
                case CityType.CONF_CITY_TYPE_BRIDGE:
                    return API.Text.GetUIString("Redeploy_Bridge");
                default:
                    return API.Text.GetUIString("UIRedeploy17");
            }
        }

        /// <summary>
        /// Whether the names on tiles of this area are hidden from the player.
        /// </summary>
        protected bool InvisiblePosInfo(int areaId)
        {
            if (!API.DataService.StateRunning<RuinsBattleDataService>())
            {
                return false;
            }
            return API.DataService.Get<RuinsBattleDataService>().InvisiblePosInfo(areaId);
        }

        /// <summary>
        /// The province name of an area.
        /// </summary>
        protected string GetCityRegionName(int areaId)
        {
            return API.Text.GetRegionString(WorldMapManager.Instance.GetProvinceName(areaId));
        }

        /// <summary>
        /// The row kind of a resource's output, so the row shows that resource's icon.
        /// </summary>
        protected TipsInfoType GetTipsTypeByRes(int outputType)
        {
            switch ((ResType)outputType)
            {
                case ResType.RESOURCE_TYPE_CROP:
                    return TipsInfoType.Crop;
                case ResType.RESOURCE_TYPE_WOOD:
                    return TipsInfoType.Wood;
                case ResType.RESOURCE_TYPE_METAL:
                    return TipsInfoType.Metal;
                case ResType.RESOURCE_TYPE_STONE:
                    return TipsInfoType.Stone;
                default:
                    return TipsInfoType.ResDesc;
            }
        }

        /// <summary>
        /// Adds the ranking of the tile's attackers under a title: each row carries the player's
        /// name and "rank@portrait".
        /// </summary>
        protected void ShowHeadRank(TileDetailInfo tileDetailInfo, string title)
        {
            if (tileDetailInfo == null || tileDetailInfo.roleHeadDic == null || tileDetailInfo.roleHeadDic.Count == 0)
            {
                return;
            }
            strValue.Add(new TipsInfo(title, TipsInfoType.RoleHeadTitle, string.Empty, true));
            int rank = 0;
            foreach (KeyValuePair<string, string> kv in tileDetailInfo.roleHeadDic)
            {
                rank++;
                strValue.Add(new TipsInfo(kv.Key, TipsInfoType.RoleHeadPlayerName, API.StringHelper.StringBuilder(rank, "@", kv.Value), true));
            }
        }

        /// <summary>
        /// GM clients also see the tile's coordinates and area.
        /// </summary>
        protected void ShowGMInfo()
        {
            if (!LaunchInfo.bGM || mTile == null)
            {
                return;
            }
            int areaId = WorldMapManager.Instance.GetAreaId(mTile.ServerX, mTile.ServerY);
            strValue.Add(new TipsInfo(API.StringHelper.StringBuilder("X:", mTile.ServerX, " Y:", mTile.ServerY, " Area:", areaId), TipsInfoType.ResDesc, string.Empty, true));
        }
    }
}

/*
 * Holds client-side world-map tile data and the logic that picks where armies stand around a
 * target tile. TileBase keeps a packed coordinate and its two halves in step. TileInfo unpacks a
 * packed header int into its fields and swaps the visual tile's resource for a small treasure.
 * TileDetailInfo reads a fixed run of values from a VarStore through a shared cursor. TilePoints
 * looks at the eight tiles around a target and sorts army points into melee, land-remote and
 * boat-remote lists. It then hands those points out in order of fewest uses first and nearest
 * second, cycling through each list.
 */
using System;
using System.Collections.Generic;
using Civilization.GameLogic.Service;
using Civilization.Launch.Tools;
using Serializer = Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Scene.World
{
    public abstract class TileBase
    {
        public TileBase()
        {
            // Calls the virtual SetDataEmpty from the constructor, so an override in a derived
            // class runs before that class's own constructor body.
            SetDataEmpty();
        }

        public int bigtreasureType = 0;
        public int bigtreasureID = 0;
        /// <summary>
        /// SetDataEmpty does not reset this field, unlike the two treasure fields above.
        /// </summary>
        public long lUpdateTimeStamp = 0;

        public CityType CityType { get; set; }
        public ushort ServerX { get; protected set; }
        public ushort ServerY { get; protected set; }
        public string Name { get; set; }
        public string NativeName { get; set; }

        /// <summary>
        /// The base version returns -1, meaning no state; TileInfo overrides it with its State
        /// value.
        /// </summary>
        public virtual int GetState()
        {
            return -1;
        }
        protected uint mCoord;
        /// <summary>
        /// The setter passes the value to MathTools.SplitShort and stores the two halves as ServerX
        /// and ServerY. Those stay in step with Coord only while writes go through this property,
        /// not through mCoord.
        /// </summary>
        public uint Coord
        {
            get
            {
                return mCoord;
            }
            set
            {
                mCoord = value;
                MathTools.SplitShort(value, out ushort x, out ushort y);
                ServerX = x;
                ServerY = y;
            }
        }

        public virtual void SetDataEmpty()
        {
            CityType = CityType.CONF_CITY_TYPE_NULL;
            ServerY = ServerX = 0;
            Name = NativeName = string.Empty;
            bigtreasureType = bigtreasureID = 0;
            mCoord = 0;
        }
    }

    public class TileDetailInfo
    {
        protected uint mCoord;

        /// <summary>
        /// Reads values from args in a fixed order, starting at index p, and moves p past each
        /// read. Because p is passed by ref, the caller can go on reading after this record.
        /// Adding, removing or reordering a read shifts every later field. When args is null,
        /// nothing is read, p is left unchanged, every property keeps its default and roleHeadDic
        /// stays null.
        /// </summary>
        public TileDetailInfo(ref Core.Var.VarStore args, ref int p)
        {

            if (args != null)
            {
                strOwnerName = args.GetWideStr(p++);
                notFormatAllianceName = args.GetWideStr(p++);
                nBuildCurValue = args.GetInt(p++);
                nBuildTotalValue = args.GetInt(p++);
                lAvoidWarTime = args.GetInt64(p++);
                lAvoidWarCoolTime = args.GetInt64(p++);
                nOutput = args.GetInt(p++);
                nPlayerBonus = args.GetInt(p++);
                eGuildLevel = (GuildLevel)args.GetInt(p++);
                nDefendersLevel = args.GetInt(p++);
                nDefendersCount = args.GetInt(p++);
                nGuardLeaveCount = args.GetInt(p++);
                nDefendersTime = args.GetInt64(p++);
                lAllianceMarshall = args.GetInt64(p++);
                lAllianceMarshallCoolTime = args.GetInt64(p++);
                // The flag arrives as a float and counts as true only when it is strictly
                // positive.
                bAddDefend = args.GetFloat(p++) > 0;
                freshTime = args.GetInt64(p++);
                tilePermit = args.GetInt(p++);
                // Goes through the Coord property so that ServerX and ServerY are filled as well.
                Coord = (uint)args.GetInt(p++);
                treasurePeopleAmount = args.GetInt(p++);
                treasurePeopleAmountMax = args.GetInt(p++);

                // The string holds comma-separated key and value pairs. For example, "a,1,b,2"
                // gives {a:1, b:2}, and an odd trailing item is ignored, so "a,1,b" gives only
                // {a:1}. An empty string leaves roleHeadDic null, while a single item gives an
                // empty dictionary. A repeated key makes Dictionary.Add throw.
                string wideStr = args.GetWideStr(p++);
                if (!string.IsNullOrEmpty(wideStr))
                {
                    roleHeadDic = new Dictionary<string, string>();
                    var roleHeadStrs = wideStr.Split(new char[1] { ',' });
                    if (roleHeadStrs.Length >= 2)
                    {
                        for (int i = 0; i < roleHeadStrs.Length - 1; i += 2)
                        {
                            roleHeadDic.Add(roleHeadStrs[i], roleHeadStrs[i + 1]);
                        }
                    }
                }
                // Records the server time at which this record was parsed.
                lDataFreshTime = API.GameTime.GetServerTimestamp;
            }
        }

        #region 战争相关
        public string strOwnerName { get; set; }
        public string notFormatAllianceName { get; private set; }
        /// <summary>
        /// Built fresh on every read from the raw alliance name plus the localized guild-level name
        /// in parentheses. It is empty when there is no alliance name.
        /// </summary>
        public string strAllianceName
        {
            get
            {
                if (!string.IsNullOrEmpty(notFormatAllianceName))
                {
                    string strLevel = API.Text.GetUIString(API.DataService.Get<AllianceService>().GetGuildName((int)eGuildLevel));
                    return API.StringHelper.StringBuilder(notFormatAllianceName, "(", strLevel, ")");
                }
                return string.Empty;
            }
        }
        //联盟关系
        public string strAllianceRelation { get; set; }

        public int nBuildCurValue { get; private set; }
        public int nBuildTotalValue { get; private set; }
        public long lAvoidWarTime { get; private set; }
        public long lAvoidWarCoolTime { get; private set; }
        public int nOutput { get; private set; }
        public int nPlayerBonus { get; private set; }
        public GuildLevel eGuildLevel { get; private set; }
        public int nDefendersLevel { get; private set; }
        public int nDefendersCount { get; private set; }
        public int nGuardLeaveCount { get; private set; }
        public long nDefendersTime { get; private set; }
        public long lAllianceMarshall { get; private set; }
        public long lAllianceMarshallCoolTime { get; private set; }
        public bool bAddDefend { get; private set; }
        public long freshTime { get; private set; }
        public long lDataFreshTime { get; private set; }
        public int tilePermit { get; private set; }
        public int treasurePeopleAmount { get; private set; }
        public int treasurePeopleAmountMax { get; private set; }
        /// <summary>
        /// Tests the bit numbered by tileState in tilePermit. For example, a state value of 3 gives
        /// the mask 8, so a tilePermit of 10 (binary 1010) returns true.
        /// </summary>
        public bool EnableTileFun(TileState tileState) => ((1 << (int)tileState) & tilePermit) != 0;
        #endregion

        public int ServerX { get; private set; }
        public int ServerY { get; private set; }

        public Dictionary<string, string> roleHeadDic { get; private set; }

        public uint Coord
        {
            get
            {
                return mCoord;
            }
            set
            {
                mCoord = value;
                MathTools.SplitShort(value, out ushort x, out ushort y);
                ServerX = x;
                ServerY = y;
            }
        }
        /// <summary>
        /// Returns false whenever ArmyInfoService is not running; otherwise it asks that service
        /// about this tile's position.
        /// </summary>
        public bool bCanAttack
        {
            get
            {
                if (API.DataService.StateRunning<ArmyInfoService>())
                {
                    return API.DataService.Get<ArmyInfoService>().GetCanAttackByPos(ServerX, ServerY);
                }
                return false;
            }
        }

        /// <summary>
        /// Looks the tile up in WorldTile on every read rather than caching it, so it reflects the
        /// current map data.
        /// </summary>
        public TileInfo tileInfo
        {
            get
            {
                return WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)ServerX, (ushort)ServerY);
            }
        }
    }


    public class TileInfo : TileBase
    {
        private Serializer.DynamicResTypeSerializer _dynamicRes;
        /// <summary>
        /// Fetches the serializer on first use and reuses it afterwards.
        /// </summary>
        private Serializer.DynamicResTypeSerializer dynamicResTypeSerializer
        {
            get
            {
                if (_dynamicRes == null)
                {
                    _dynamicRes = API.Serial.GetSerializer<Serializer.DynamicResTypeSerializer>();
                }
                return _dynamicRes;
            }
        }

        /// <summary>
        /// The order of steps matters here. Head fills SmallTreasureResID, CityType, State and
        /// Adscription, and Coord fills ServerX and ServerY. ReplaceResWithSmallTreasure needs all
        /// of these, so it must run last.
        /// </summary>
        public TileInfo(int head, uint coord)
        {
            Head = head;
            Coord = coord;

            BuildId = 0;
            ReplaceResWithSmallTreasure();
        }

        /// <summary>
        /// State is always set to GRID_STATUS_NULL here. The resource swap runs last because it
        /// depends on Coord and SmallTreasureResID.
        /// </summary>
        public TileInfo(uint coord, float hpPercent, short smallTreasureResID, int smallTreasureLevel, uint buildID,
            CityType cityType, string playerName,                  string playerUID,        string allianceFullName,  string allianceShortName, TileAds tileAds)
        {
            Coord = coord;

            HPPercent = hpPercent;
            BuildId = buildID;
            SmallTreasureResID = smallTreasureResID;
            SmallTreasureLevel = smallTreasureLevel;
            State = TileState.GRID_STATUS_NULL;

            CityType = cityType;
            Adscription = tileAds;
            PlayerName = playerName;
            PlayerUID = playerUID;
            AllianceName = allianceFullName;
            AllianceShort = allianceShortName;
            ReplaceResWithSmallTreasure();
        }

        public short SmallTreasureResID { get; set; }
        public int SmallTreasureLevel { get; set; }

        public TileState State { get; private set; }
        public override int GetState()
        {
            return (int)State;
        }

        public TileAds Adscription { get; private set; }
        /// <summary>
        /// Casts the raw int straight to TileAds without any range check.
        /// </summary>
        public void SetAdscription(int ads)
        {
            Adscription = (TileAds)ads;
        }
        public uint BuildId { get; set; }
        public string AllianceName { get; set; }

        public string PlayerName { get; set; }
        public string PlayerUID { get; set; }
        public string AllianceShort { get; set; }


        public long AbandonTime { get; set; }
        public long AvoidWarTime { get; set; }
        public long OccupiedRestTime { get; set; }
        public long OccupiedSumTime { get; set; }
        public float HPPercent { get; set; }

        /// <summary>
        /// When the small-treasure id is a treasure box, the visual tile shows that treasure and
        /// Level takes the treasure's level. Otherwise Level takes the tile's own resource level
        /// and the resource is reset. If there is no visual tile at these coordinates, Level is
        /// left as it was.
        /// </summary>
        public void ReplaceResWithSmallTreasure()
        {

            if (bTreasureBox((int)SmallTreasureResID))
            {
                var tile = WorldMapManager.Instance.GetTileByDataCoord(ServerX, ServerY);
                if (tile != null)
                {
                    tile.ReplaceRes(SmallTreasureResID, SmallTreasureLevel);
                    Level = SmallTreasureLevel;
                }
            }
            else
            {
                var tile = WorldMapManager.Instance.GetTileByDataCoord(ServerX, ServerY);
                if (tile != null)
                {
                    Level = tile.resLevel;
                    tile.ResetRes();
                }
            }
        }
        /// <summary>
        /// SmallTreasureResID CityType State TileAds
        /// </summary>
        private int mHead = 0;
        /// <summary>
        /// BitConverter.GetBytes follows the machine's byte order. On a little-endian machine,
        /// 0x05020301 gives b[3]=0x05 (SmallTreasureResID), b[2]=0x02 (CityType), b[1]=0x03 (State)
        /// and b[0]=0x01 (Adscription). Through this path SmallTreasureResID can only take values
        /// from 0 to 255.
        /// </summary>
        public int Head
        {
            get
            {
                return mHead;
            }
            set
            {
                mHead = value;
                byte[] b = BitConverter.GetBytes(value);
                SmallTreasureResID = b[3];
                CityType = (CityType)b[2];
                State = (TileState)b[1];
                Adscription = (TileAds)b[0];
            }
        }
        public int Level { get; set; }

        private int _marchStyle = 0;
        /// <summary>
        /// Setting zero stores 300 instead, while other values, including negative ones, are stored
        /// as they are. Before the first set, the getter returns 0.
        /// </summary>
        public int MarchStyle
        {
            get
            {
                return _marchStyle;
            }
            set
            {
                if (value == 0)
                {
                    value = 300;
                }
                _marchStyle = value;
            }
        }

        /// <summary>
        /// This field is public, so writing it directly skips the zero-to-200 substitution that the
        /// BoatStyle setter applies.
        /// </summary>
        public int _boatStyle = 0;
        public int BoatStyle
        {
            get
            {
                return _boatStyle;
            }
            set
            {
                if (value == 0)
                {
                    value = 200;
                }
                _boatStyle = value;
            }
        }

        public int CoolArmyCount { get; set; }

        /// <summary>
        /// 是否是宝箱
        /// </summary>
        /// <returns></returns>
        public bool bTreasureBox()
        {
            return bTreasureBox((int)SmallTreasureResID);
        }

        /// <summary>
        /// Asks the dynamic resource serializer whether this tile's own SmallTreasureResID is a
        /// treasure box.
        /// </summary>
        public bool bTreasureBox(int resID)
        {
            return dynamicResTypeSerializer.bTreasureBox(SmallTreasureResID);
        }

        /// <summary>
        /// Formats the header fields and coordinates into one string for logging.
        /// </summary>
        public string ToString()
        {
            return API.StringHelper.StringBuilder("Event = ", SmallTreasureResID, " CityType = ", CityType, " State = ", State, " Adscription = ", Adscription
                , " TileX = ", ServerX, " TileY = ", ServerY);
        }
        /// <summary>
        /// 出兵规模，1代表100
        /// </summary>
        public int DrawArmyCount
        {
            // Splits CoolArmyCount with MathTools.SplitShort and returns only the first half; the
            // second half is discarded.
            get
            {
                ushort count = 0;
                ushort mtmpcount = 0;
                Civilization.Launch.Tools.MathTools.SplitShort((uint)CoolArmyCount, out count, out mtmpcount);
                return count;
            }
        }

        /// <summary>
        /// 驻防数量
        /// </summary>
        public int DefendArmyCount
        {
            // Scans every entry of the manager's army dictionary for the key equal to Coord. It
            // counts armies in either of the two defend states. The result is 0 when the
            // dictionary is null or has no entry for this tile.
            get
            {
                int count = 0;
                var dic = Civilization.GameLogic.Scene.World.WorldMapManager.Instance.mAllArmiesCountDic;
                if (dic != null)
                {
                    foreach (var entry in dic)
                    {
                        if (entry.Key == Coord)
                        {
                            var list = entry.Value;
                            if (list != null)
                            {
                                for (int k = 0; k < list.Count; k++)
                                {
                                    if (list[k].State == ArmyStateOnGrid.GRID_STATUS_DEFEND ||
                                        list[k].State == ArmyStateOnGrid.GRID_STATUS_SEC_DEFEND)
                                    {
                                        count++;
                                    }
                                }
                            }
                        }
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// 部队list
        /// </summary>
        public List<Civilization.GameLogic.ServerData.ArmyPosBase> armyPosList
        {
            get
            {
                // Returns the manager's own list for this coordinate rather than a copy, or null
                // when the manager, its dictionary or the entry is missing.
                if (Civilization.GameLogic.Scene.World.WorldMapManager.Instance != null && Civilization.GameLogic.Scene.World.WorldMapManager.Instance.mAllArmiesCountDic != null && Civilization.GameLogic.Scene.World.WorldMapManager.Instance.mAllArmiesCountDic.ContainsKey(Coord))
                {
                    return Civilization.GameLogic.Scene.World.WorldMapManager.Instance.mAllArmiesCountDic[Coord];
                }
                return null;
            }
        }
    }

    public class TileInfoEvent : Civilization.Launch.Event.BubbleEvent
    {
        /// <summary>
        /// Passes null as the base event's second argument and keeps the tile itself on this event.
        /// </summary>
        public TileInfoEvent(int type, TileBase tileInfo) : base(type, null)
        {
            this.tileInfo = tileInfo;
        }
        public TileBase tileInfo { get; private set; }
    }

    public class TilePoints
    {
        /// <summary>
        /// Assigned only when CalculateLayerType goes past its early return, so it keeps the old
        /// value when a recalculation is skipped.
        /// </summary>
        public uint tileId;

        List<Serializer.ArmyPoint> meleePoints;
        List<Serializer.ArmyPoint> remotePoints;
        List<Serializer.ArmyPoint> remoteBoatPoints;
        public LayerSetting.TypeEnum mTargetLayerType { get; private set; }
        /// <summary>
        /// The loop fills this array in neighbor order by data offset (dx, dy): [0]=(+1,+1),
        /// [1]=(+1,0), [2]=(+1,-1), [3]=(0,+1), [4]=(0,-1), [5]=(-1,+1), [6]=(-1,0), [7]=(-1,-1).
        /// </summary>
        LayerSetting.TypeEnum[] mTileTypeArr;//记录目标左上方，中方，右上方，左方，右方，左下方，中方，右下方共8个TIlE信息

        public TilePoints(uint tileId, List<Serializer.ArmyPoint> melees, List<Serializer.ArmyPoint> remotes, UnityEngine.Vector3 endPos)
        {
            // mTileTypeArr is still null at this point, so the first calculation always runs in
            // full.
            CalculateLayerType(tileId, melees, remotes, endPos);
        }

        /// <summary>
        /// 避免切tile时，判定错误(setCameraPosition 会设置mTileTypeArr为null或已经记录的目标方位信息)
        /// </summary>
        public void CalculateLayerType(uint tileId, List<Serializer.ArmyPoint> melees, List<Serializer.ArmyPoint> remotes, UnityEngine.Vector3 endPos)
        {
            // After a first calculation, this returns early and keeps the existing lists when the
            // target and all eight neighbors are typed as something other than None, Lake or Null.
            // In that case the new tileId, point lists and endPos are ignored.
            if (mTileTypeArr != null)//赋值了
            {
                bool FirstChange = false;
                if (mTargetLayerType == LayerSetting.TypeEnum.None || mTargetLayerType == LayerSetting.TypeEnum.Lake || mTargetLayerType == LayerSetting.TypeEnum.Null)
                {
                    FirstChange = true;
                }
                for (int k = 0; k < mTileTypeArr.Length; k++)
                {
                    if (mTileTypeArr[k] == LayerSetting.TypeEnum.None || mTileTypeArr[k] == LayerSetting.TypeEnum.Lake || mTileTypeArr[k] == LayerSetting.TypeEnum.Null)
                    {
                        FirstChange = true;
                        break;
                    }
                }
                if (FirstChange == false)//第一次不清,TileChange非第一次就清
                {
                    return;
                }
            }

            mTargetLayerType = LayerSetting.TypeEnum.None;
            this.tileId = tileId;

            // The lists are emptied and reused rather than replaced.
            if (meleePoints != null)
            {
                meleePoints.Clear();
            }
            else
            {
                meleePoints = new List<Serializer.ArmyPoint>();
            }
            if (remotePoints != null)
            {
                remotePoints.Clear();
            }
            else
            {
                remotePoints = new List<Serializer.ArmyPoint>();
            }
            if (remoteBoatPoints != null)
            {
                remoteBoatPoints.Clear();
            }
            else
            {
                remoteBoatPoints = new List<Serializer.ArmyPoint>();
            }
            Tile tile_1 = null;
            Area area_1 = null;
            int tileX = 0;
            int tileY = 0;
            int dataX = 0, dataY = 0;
            // Converts endPos into data coordinates and then tile coordinates. The target's layer
            // type comes from the tile when it has combinNumbers above 0, otherwise from the area.
            // If neither exists, it stays None.
            WorldMapManager.Instance.TileMap.GetDataCoordByUIPos((int)endPos.x, (int)endPos.y, ref dataX, ref dataY);
            WorldMapManager.Instance.TileMap.GetTileCoordByData(dataX, dataY, ref tileX, ref tileY);
            tile_1 = Tile.Get(tileX, tileY);
            area_1 = WorldMapManager.Instance.GetArea(dataX, dataY);
            if (tile_1 != null && tile_1.combinNumbers > 0)
            {
                mTargetLayerType = tile_1.GetTerrainType();
            }
            else if (area_1 != null)
            {
                mTargetLayerType = area_1.layer;
            }

            LayerSetting.TypeEnum type = LayerSetting.TypeEnum.None;
            if (WorldMapManager.Instance.TileMap != null)//所有水陆判定都是基于目标点的相邻TIle
            {
                // A new array is allocated on every full calculation, with all eight slots set to
                // None first.
                mTileTypeArr = new LayerSetting.TypeEnum[8];
                for (int index = 0; index < mTileTypeArr.Length; index++)
                {
                    mTileTypeArr[index] = LayerSetting.TypeEnum.None;
                }

                int k = 0;
                // The neighbors are scanned only when both data coordinates are nonzero. Otherwise
                // every slot stays None, and GetNeardTileIndex returns None for any angle.
                if (dataX != 0 && dataY != 0)
                {
                    for (int dx = dataX + 1; dx >= dataX - 1; dx--)//左上方 上方 右上方  1、0、-1
                    {
                        for (int dy = dataY + 1; dy >= dataY - 1; dy--)
                        {
                            WorldMapManager.Instance.TileMap.GetTileCoordByData(dx, dy, ref tileX, ref tileY);
                            tile_1 = Tile.Get(tileX, tileY);
                            area_1 = WorldMapManager.Instance.GetArea(dx, dy);
                            if (tile_1 == null)
                            {
                                Launch.Helpers.LogHelper.Log("Tile(" + dx.ToString() + "," + dy.ToString() + ") is Nil!!!!!");
                            }
                            // Skipping the center cell means exactly eight slots are written, so k
                            // ends at 8.
                            if (dx != dataX || dy != dataY)
                            {
                                if (tile_1 != null && tile_1.combinNumbers > 0)
                                {
                                    type = tile_1.GetTerrainType();
                                }
                                else if (area_1 != null)
                                {
                                    type = area_1.layer;
                                }
                                else
                                {
                                    type = LayerSetting.TypeEnum.None;
                                }
                                mTileTypeArr[k++] = type;
                            }
                        }
                    }
                }
            }
            // Each point is cloned against endPos. When the target itself is Lake, River or Null,
            // a melee point is kept only if the neighbor in its direction is not one of those
            // types, and a None neighbor counts as usable. On any other target, every melee point
            // is kept.
            for (int index = 0; index < melees.Count; index++)
            {
                var point = melees[index].Clone(endPos);

                if (mTargetLayerType == LayerSetting.TypeEnum.Lake || mTargetLayerType == LayerSetting.TypeEnum.River || mTargetLayerType == LayerSetting.TypeEnum.Null)
                {
                    float angle = 0;
                    // Turns the point's offset into an angle from 0 to 360, measured from +x and
                    // increasing toward +y; a negative y maps the angle into 180 to 360.
                    if (melees[index].Position.y < 0)
                    {
                        angle = 360f - UnityEngine.Vector3.Angle(UnityEngine.Vector3.right, melees[index].Position.normalized);
                    }
                    else
                    {
                        angle = UnityEngine.Vector3.Angle(UnityEngine.Vector3.right, melees[index].Position.normalized);
                    }

                    LayerSetting.TypeEnum layerType = GetNeardTileIndex(angle);
                    if (layerType != LayerSetting.TypeEnum.Lake && layerType != LayerSetting.TypeEnum.River && layerType != LayerSetting.TypeEnum.Null)
                    {
                        point.AddEventListener(Serializer.ArmyPoint.POP_EVENT, OnPopMeleeArmyPointHandler);
                        meleePoints.Add(point);
                    }
                    else
                    {
                        Launch.Helpers.LogHelper.LogError("LayerType : " + layerType.ToString() + "  angle: " + angle);
                    }

                    continue;
                }
                point.AddEventListener(Serializer.ArmyPoint.POP_EVENT, OnPopMeleeArmyPointHandler);
                meleePoints.Add(point);
            }
            // Remote points are sorted by the neighbor in their direction. Lake, River or Null
            // neighbors send the point to the boat list, a None neighbor drops it, and any other
            // type puts it in the land remote list.
            for (int index = 0; index < remotes.Count; index++)//边缘点判定时水陆区分，保证边缘点的属于resTile有范围的图上
            {
                var point = remotes[index].Clone(endPos);

                float angle = 0;
                if (remotes[index].Position.y < 0)
                {
                    angle = 360f - UnityEngine.Vector3.Angle(UnityEngine.Vector3.right, remotes[index].Position.normalized);
                }
                else
                {
                    angle = UnityEngine.Vector3.Angle(UnityEngine.Vector3.right, remotes[index].Position.normalized);
                }
                LayerSetting.TypeEnum layerType = GetNeardTileIndex(angle);
                if (layerType == LayerSetting.TypeEnum.Lake || layerType == LayerSetting.TypeEnum.River || layerType == LayerSetting.TypeEnum.Null)
                {
                    remoteBoatPoints.Add(point);
                    point.AddEventListener(Serializer.ArmyPoint.POP_EVENT, OnPopRemoteBoatPointHandler);
                    continue;
                }
                else if (layerType == LayerSetting.TypeEnum.None)
                {
                    continue;
                }//大于0的是地表，都可驻扎
                remotePoints.Add(point);
                point.AddEventListener(Serializer.ArmyPoint.POP_EVENT, OnPopRemoteArmyPointHandler);
            }
        }

        /// <summary>
        /// Maps an angle onto one neighbor slot in 45-degree sectors. For example, an offset of
        /// (1,-1) gives 45 degrees with y below 0, so 315 degrees, which selects slot [0]. An
        /// offset of (0,1) gives 90 degrees and selects slot [4].
        /// </summary>
        LayerSetting.TypeEnum GetNeardTileIndex(float angle)
        {
            // Returns None when no neighbor array has been built yet, for example after Clear.
            if (mTileTypeArr == null || mTileTypeArr.Length < 8)
            {
                return LayerSetting.TypeEnum.None;
            }
            if (angle >= 315)
            {
                return mTileTypeArr[0];
            }
            if (angle >= 270)
            {
                return mTileTypeArr[3];
            }
            if (angle >= 225)
            {
                return mTileTypeArr[5];
            }
            if (angle >= 180)
            {
                return mTileTypeArr[6];
            }
            if (angle >= 135)
            {
                return mTileTypeArr[7];
            }
            if (angle >= 90)
            {
                return mTileTypeArr[4];
            }
            if (angle >= 45)
            {
                return mTileTypeArr[2];
            }
            if (angle >= 0)
            {
                return mTileTypeArr[1];
            }

            return LayerSetting.TypeEnum.None;
        }

        ~TilePoints()
        {
            Clear();
        }

        /// <summary>
        /// Nulling mTileTypeArr means the next CalculateLayerType call runs the full calculation
        /// instead of returning early.
        /// </summary>
        public void Clear()
        {
            if (meleePoints != null)
            {
                meleePoints.Clear();
                meleePoints = null;
            }
            if (remotePoints != null)
            {
                remotePoints.Clear();
                remotePoints = null;
            }
            if (remoteBoatPoints != null)
            {
                remoteBoatPoints.Clear();
                remoteBoatPoints = null;
            }
            if (mTileTypeArr != null)
            {
                mTileTypeArr = null;
            }
        }

        /// <summary>
        /// A popped boat point marks the remote lists for re-sorting and steps the boat index back
        /// by 2, the same step GetRemotePoint uses, never going below 0.
        /// </summary>
        void OnPopRemoteBoatPointHandler(Launch.Event.BubbleEventBase bEvent)
        {
            sortRemotePoints = true;
            remoteBoatIndex -= 2;
            remoteBoatIndex = remoteBoatIndex < 0 ? 0 : remoteBoatIndex;
        }

        /// <summary>
        /// Marks the remote lists for re-sorting and steps the land remote index back by one, never
        /// going below 0.
        /// </summary>
        void OnPopRemoteArmyPointHandler(Launch.Event.BubbleEventBase bEvent)
        {
            sortRemotePoints = true;

            remoteIndex--;
            remoteIndex = remoteIndex < 0 ? 0 : remoteIndex;
        }

        /// <summary>
        /// Marks the melee list for re-sorting and steps the melee index back by one, never going
        /// below 0.
        /// </summary>
        void OnPopMeleeArmyPointHandler(Launch.Event.BubbleEventBase bEvent)
        {
            sortMeleePoints = true;
            meleeIndex--;
            meleeIndex = meleeIndex < 0 ? 0 : meleeIndex;
        }

        /// <summary>
        /// These hold the last positions used for sorting. A list is sorted again only when the
        /// caller's position changes or a pop handler has set the matching flag.
        /// </summary>
        UnityEngine.Vector3 curMeleeCalculatePos;
        UnityEngine.Vector3 curRemoteCalculatePos;
        int meleeIndex;
        int remoteIndex;
        int remoteBoatIndex;
        bool sortRemotePoints;
        bool sortMeleePoints;
        /// <summary>
        /// Re-sorts when needed, then returns points in order. Re-sorting does not reset
        /// meleeIndex, and once the index passes the end it wraps with modulo: with 3 points the
        /// indices 0, 1, 2, 3, 4 return [0], [1], [2], [0], [1]. With no melee points it falls back
        /// to GetRemotePoint. That call returns null rather than coming back here when there are no
        /// melee points, so the two methods cannot recurse forever.
        /// </summary>
        public Serializer.ArmyPoint GetMeleePoint(UnityEngine.Vector3 currentPos, bool isBoat = false)
        {
            if (curMeleeCalculatePos != currentPos)
            {
                curMeleeCalculatePos = currentPos;
                sortMeleePoints = false;
                SortMelee(currentPos);
            }
            else if (sortMeleePoints)
            {
                sortMeleePoints = false;
                SortMelee(currentPos);
            }

            if (meleePoints == null || meleePoints.Count == 0)
            {
                return GetRemotePoint(currentPos, isBoat);
            }

            if (meleePoints.Count > meleeIndex)
            {
                return meleePoints[meleeIndex++];
            }

            return meleePoints[meleeIndex++ % meleePoints.Count];
        }

        /// <summary>
        /// Returns true when there are no land remote points, or when the index has reached the
        /// last one and boat points exist. For example, with 4 remote points, remoteIndex 3 and a
        /// non-empty boat list, it returns true. It returns false when the list is null.
        /// </summary>
        public bool LandDontHasRemotePoint()
        {
            if (remotePoints != null)
            {
                if (remotePoints.Count == 0)
                {
                    return true;
                }
                else if (remoteIndex >= remotePoints.Count - 1)
                {
                    if (remoteBoatPoints != null && remoteBoatPoints.Count > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Follows the same rule as LandDontHasRemotePoint, applied to the melee list and
        /// meleeIndex.
        /// </summary>
        public bool LandDontHasMeleePoint()
        {
            if (meleePoints != null)
            {
                if (meleePoints.Count == 0)
                {
                    return true;
                }
                else if (meleeIndex >= meleePoints.Count - 1)
                {
                    if (remoteBoatPoints != null && remoteBoatPoints.Count > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The boat list is used when there are no land remote points or when isBoat is set. The
        /// index is advanced by 2 before reading and reset to 0 once it passes the end. With 5 boat
        /// points, calls from index 0 return [2], [4], [0], [2]; with 1 or 2 points they always
        /// return [0]. If the boat list is empty, the call falls through to the land logic, even
        /// when isBoat is set.
        /// </summary>
        public Serializer.ArmyPoint GetRemotePoint(UnityEngine.Vector3 currentPos, bool isBoat = false)
        {
            if (curRemoteCalculatePos != currentPos)
            {
                curRemoteCalculatePos = currentPos;
                sortRemotePoints = false;
                SortRemote(currentPos);
            }
            else if (sortRemotePoints)
            {
                sortRemotePoints = false;
                SortRemote(currentPos);
            }

            if (remotePoints.Count == 0 || isBoat)
            {
                if (remoteBoatPoints != null && remoteBoatPoints.Count > 0)
                {
                    if (remoteBoatPoints.Count > remoteBoatIndex)
                    {
                        if ((remoteBoatIndex += 2) > remoteBoatPoints.Count - 1)
                        {
                            remoteBoatIndex = 0;
                        }
                        var point = remoteBoatPoints[remoteBoatIndex];

                        return point;
                    }
                    else
                    {
                        remoteBoatIndex = 0;
                        return remoteBoatPoints[remoteBoatIndex];
                    }
                }
            }

            // Land remote points cycle in the same way as melee points. When there are none, the
            // call falls back to the melee points, or returns null when there are none of those
            // either.
            if (remotePoints.Count > 0)
            {
                if (remotePoints.Count > remoteIndex)
                {
                    var point = remotePoints[remoteIndex++];
                    return point;
                }

                return remotePoints[remoteIndex++ % remotePoints.Count];
            }

            if (meleePoints == null || meleePoints.Count == 0)
            {
                return null;
            }
            return GetMeleePoint(currentPos, isBoat);
        }

        /// <summary>
        /// Stores each point's distance to currentPos before sorting, so the comparer can use it.
        /// The boat list is sorted here too.
        /// </summary>
        private void SortRemote(UnityEngine.Vector3 currentPos)
        {
            for (var i = 0; i < remotePoints.Count; i++)
            {
                remotePoints[i].distance = UnityEngine.Vector3.Distance(remotePoints[i].Position, currentPos);
            }
            // List.Sort is not stable, so points with equal use counts and equal distances may
            // change order between sorts.
            remotePoints.Sort(OnCompareDistance);

            for (var i = 0; i < remoteBoatPoints.Count; i++)
            {
                remoteBoatPoints[i].distance = UnityEngine.Vector3.Distance(remoteBoatPoints[i].Position, currentPos);
            }
            remoteBoatPoints.Sort(OnCompareDistance);
        }

        private void SortMelee(UnityEngine.Vector3 currentPos)
        {
            for (var i = 0; i < meleePoints.Count; i++)
            {
                meleePoints[i].distance = UnityEngine.Vector3.Distance(meleePoints[i].Position, currentPos);
            }
            meleePoints.Sort(OnCompareDistance);
        }

        /// <summary>
        /// Orders points by fewer uses first, then by shorter distance. For example, a point with
        /// useCount 0 at distance 10 comes before one with useCount 1 at distance 2.
        /// </summary>
        int OnCompareDistance(Serializer.ArmyPoint x, Serializer.ArmyPoint y)
        {
            if (x.useCount > y.useCount)
            {
                return 1;
            }
            else if (x.useCount < y.useCount)
            {
                return -1;
            }
            else
            {
                if (x.distance > y.distance)
                {
                    return 1;
                }
                else if (x.distance < y.distance)
                {
                    return -1;
                }
                return 0;
            }
        }
    }
}

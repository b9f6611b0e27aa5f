/*
 * Parses one alliance battle record from a server VarStore into read-only fields for the attacking
 * and defending sides. The caller passes a shared read cursor by reference, and the constructor
 * advances it past the record so the caller can read the next one. The record holds two side
 * blocks, a relation type and two 64-bit times. Which side the first block fills depends on the
 * camp passed in. Job positions are turned into display text through the position config and the
 * alliance service. The constructor also stamps the local clock time at which the record was
 * built.
 */
using Civilization.GameLogic.Scene.World;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    public class AliBattleData
    {
/// <summary>
/// Chooses the order of the two side blocks in the stream: the attack block comes first only when
/// this is GUID_WAR_CAMP_ATTACK.
/// </summary>
private GUID_WAR_CAMP        _attackSide;           // 主方，0 是攻方，其他是防守方
private AliBaRelationType    _relationType;         // 关系类型
private long                 _startTime;            // 大王开始时间
private long                 _arriveTime;           // 大王到达时间

private string               _attackName;           // 攻方 角色名称
private string               _attackAlli;           // 攻方 联盟名字
private string               _attackStartAlliShortName;  // 攻方行动前所属联盟简称
private string               _attackJobPosition;    // 攻方联盟职位
private Vector2Int           _attackStartPos;       // 攻方所在位置
private CityType             _attackCityType;       // 攻方类型
private string               _attackStartName;      // 攻方初始名字
private int                  _attackHeadID;         // 攻方头像ID

private string               _defenseName;          // 防守方 角色名称
private string               _defenseAlli;          // 防守方 联盟名称
private string               _defenseJobPosition;   // 防守方 联盟职位
private Vector2Int           _defenseStartPos;      // 防守方行动位置
private CityType             _defenseCityType;      // 防守方类型
private string               _defenseStartName;     // 防守方初始名字
private int                  _defenseHeadID;        // 防守方头像ID
private string               _defenseStartAlliShortName; // 防守建筑初始所属联盟简称
private System.DateTime _recordDT;
/// <summary>
/// Consumes 23 slots from args starting at p: 10 for the first side block, 1 for the relation, 10
/// for the second side block and 2 for the times. p ends just past the record.
/// </summary>
public  AliBattleData(ref int p, Civilization.Core.Var.VarStore args, GUID_WAR_CAMP attackSide)
        {
            _attackSide = attackSide;
            // 攻方
            if (attackSide == GUID_WAR_CAMP.GUID_WAR_CAMP_ATTACK)
            {
                // For the attack camp the layout is attacker block, relation, target block, start
                // time, arrive time.
                OnReadWarInfo(ref p, args, GUID_WAR_CAMP.GUID_WAR_CAMP_ATTACK, true);
                _relationType = (AliBaRelationType)args.GetInt(p++);
                OnReadWarInfo(ref p, args, GUID_WAR_CAMP.GUID_WAR_CAMP_TARGET, true);
                _startTime = args.GetInt64(p++);
                _arriveTime = args.GetInt64(p++);
            }
            else // 防守方
            {
                // For any other camp the two side blocks swap places, but the relation and the two
                // times keep the same positions in the stream.
                OnReadWarInfo(ref p, args, GUID_WAR_CAMP.GUID_WAR_CAMP_TARGET, true);
                _relationType = (AliBaRelationType)args.GetInt(p++);
                OnReadWarInfo(ref p, args, GUID_WAR_CAMP.GUID_WAR_CAMP_ATTACK, true);
                _startTime = args.GetInt64(p++);
                _arriveTime = args.GetInt64(p++);
            }
            System.DateTime serverTiem = API.GameTime.GetLocalDataTime;
            long ticksNow = serverTiem.Ticks;
            // Uses the device's local clock, not the game time read just above.
            _recordDT = System.DateTime.Now;
        }

        /// <summary>
        /// Reads one 10-slot side block: int, four wide strings, two ints for x and y, city type,
        /// start name and head ID. attackSide picks which side's fields receive the values.
        /// </summary>
        private void OnReadWarInfo(ref int p, Civilization.Core.Var.VarStore args, GUID_WAR_CAMP attackSide, bool convertPos)
        {
            int sign;
            // 攻方
            if (attackSide == GUID_WAR_CAMP.GUID_WAR_CAMP_ATTACK)
            {
                // The leading int is read only to move the cursor past it.
                sign = args.GetInt(p++);
                _attackName = args.GetWideStr(p++);
                _attackAlli = args.GetWideStr(p++);
                _attackStartAlliShortName = args.GetWideStr(p++);
                // The raw position string is replaced by its resolved display text, which is empty
                // when it cannot be resolved (see ParsePosName).
                _attackJobPosition = ParsePosName(args.GetWideStr(p++));
                // 兼容坐标系
                if (convertPos)
                {
                    // With convertPos set, the coordinates read in the attacker block go into the
                    // defense position. The constructor always passes true, so the two positions
                    // are always stored crosswise in this way.
                    _defenseStartPos = new Vector2Int(args.GetInt(p++), args.GetInt(p++));
                }
                else
                {
                    _attackStartPos = new Vector2Int(args.GetInt(p++), args.GetInt(p++));
                }

                _attackCityType = (CityType)args.GetInt(p++);
                _attackStartName = args.GetWideStr(p++);
                _attackHeadID = args.GetInt(p++);
            }
            else  // 防守方
            {
                sign = args.GetInt(p++);
                _defenseName = args.GetWideStr(p++);
                _defenseAlli = args.GetWideStr(p++);
                _defenseStartAlliShortName = args.GetWideStr(p++);
                _defenseJobPosition = ParsePosName(args.GetWideStr(p++));
                // 兼容坐标系
                if (convertPos)
                {
                    // The crosswise rule mirrored: coordinates from the defender block land in the
                    // attack position.
                    _attackStartPos = new Vector2Int(args.GetInt(p++), args.GetInt(p++));
                }
                else
                {
                    _defenseStartPos = new Vector2Int(args.GetInt(p++), args.GetInt(p++));
                }

                _defenseCityType = (CityType)args.GetInt(p++);
                _defenseStartName = args.GetWideStr(p++);
                _defenseHeadID = args.GetInt(p++);
            }
        }

		//关系转换对应
		private string GetRelationStr(AliBaRelationType type)
		{
			// Self and friend give the same green text. Enemy and any unlisted value give the same
			// red text. Affiliated and get-affiliate each have their own green string.
			switch (type)
			{
				case AliBaRelationType.GUILD_RELATION_SELF:
					return API.Text.GetUIString("StaticsFontColorGreen", API.Text.GetUIString("AllianceDiplomacy010"));
				case AliBaRelationType.GUILD_RELATION_FRIEND:
					return API.Text.GetUIString("StaticsFontColorGreen", API.Text.GetUIString("AllianceDiplomacy010"));
				case AliBaRelationType.GUILD_RELATION_ENEMY:
					return API.Text.GetUIString("StaticsFontColorRed", API.Text.GetUIString("AllianceDiplomacy011"));
				case AliBaRelationType.GUILD_RELATION_AFFILIATED:
					return API.Text.GetUIString("StaticsFontColorGreen", API.Text.GetUIString("AllianceDiplomacy012"));
				case AliBaRelationType.GUILD_RELATION_GET_AFFILIATE:
					return API.Text.GetUIString("StaticsFontColorGreen", API.Text.GetUIString("AllianceDiplomacy013"));
				default:
					return API.Text.GetUIString("StaticsFontColorRed", API.Text.GetUIString("AllianceDiplomacy011"));
			}
		}
		
		/// <summary>
		/// Expects "id;name;extra" separated by semicolons. For example, "5;x;0" looks up position
		/// config 5 and returns its Desc as converted by the alliance service. The name part is
		/// never used.
		/// </summary>
		private string ParsePosName(string strPosition)
		{
			var confGet = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.PositionConfSerializer>();
			
			string strRet = string.Empty;
			string[] strList = strPosition.Split(';');
			// Fewer than three parts gives an empty string.
			if (strList.Length > 2)
			{
				int eID     = API.Tools.IntParse(strList[0], 0);
				string name = strList[1];
				int extra   = API.Tools.IntParse(strList[2], 0);
				// A non-zero or unparsable-to-non-zero extra field, or a missing serializer, also
				// gives an empty string.
				if (extra == 0 && confGet != null)
				{
					Civilization.Lanuch.Serializer.PositionConfInfo info = confGet.GetPositionConfInfoByID(eID);
					if (info != null)
					{
						// The text is converted only while AllianceService is running. Otherwise
						// the result stays empty even when the config entry exists.
						if (API.DataService.StateRunning<Civilization.GameLogic.Service.AllianceService>())
						{
							strRet = API.DataService.Get<Civilization.GameLogic.Service.AllianceService>().ConvertGuildPos(info.Desc);
						}
					}
				}
			}
			
			confGet = null;
			return strRet;
		}
        public GUID_WAR_CAMP        attackSide   { get { return _attackSide;           } }
        public AliBaRelationType    relationType { get { return _relationType;         } }
        public long                 startTime    { get { return _startTime;            } }
        public long                 arriveTime   { get { return _arriveTime;           } }
        
        public string               attackName        { get { return _attackName;              } }
        public string               attackAlli        { get { return _attackAlli;              } }
        public string               attackStartAlliShortName { get {return _attackStartAlliShortName;}}
        public string               attackJobPosition { get { return _attackJobPosition;       } }
        public Vector2Int           attackStartPos    { get { return _attackStartPos;          } }
        public Civilization.GameLogic.Scene.World.CityType             attackCityType    { get { return _attackCityType;          } }
        public string               attackStartName   { get { return _attackStartName;         } }
        public int                  attackHeadID      { get { return _attackHeadID;            } }
        
        public string               defenseName       { get { return _defenseName;             } }
        public string               defenseAlli       { get { return _defenseAlli;             } }
        public string               defenseJobPosition{ get { return _defenseJobPosition;      } }
        public Vector2Int           defenseStartPos   { get { return _defenseStartPos;         } }
        public Civilization.GameLogic.Scene.World.CityType             defenseCityType   { get { return _defenseCityType;         } }
        public string               defenseStartName  { get { return _defenseStartName;        } }
        public int                  defenseHeadID     { get { return _defenseHeadID;           } }
        public string               defenseStartAlliShortName{ get{ return _defenseStartAlliShortName;}}

        public System.DateTime      recordDT          { get { return _recordDT;                }}
    }
}

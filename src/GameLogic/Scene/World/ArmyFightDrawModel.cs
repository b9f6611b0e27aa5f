/*
 * Builds and drives the map figures for one army taking part in a waiting fight. The constructor
 * copies the army id, previous position and fight tile out of its WorldFightState and creates an
 * empty child GameObject. Create then moves that object to a stand slot. When soldier types are
 * known, Create fills it with either one boat (if the fight tile is water) or up to three columns
 * of soldier controllers, then orients them with Play. Start, Stop and Destroy forward to every
 * boat and soldier controller that was built.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.Launch.Tools;
using Civilization.GameLogic.Service;
using Civilization.Launch.Define;
using Civilization.Launch;

namespace Civilization.GameLogic.Scene.World
{
    class ArmyFightDrawModel
    {
        /// <summary>
        /// 军队模型list
        /// </summary>
        private List<MapArmyController> armyControllers;
        /// <summary>
        /// 船模型Control
        /// </summary>
        private List<BoatController> boatControllers;

        //部队站位资讯
        private WorldFightState worldFightState;

        /// <summary>
        /// Spacing_x is also the x of the first column; each later column is placed further toward
        /// negative x.
        /// </summary>
        const float Spacing_x = 40;  // 部队列与列之间的间距
        const float Spacing_y = 45; // 部队行与行之间的间距
        /// <summary>
        /// This is the step subtracted from the column x after an archer or footman column; after a
        /// rider column the x steps by a literal 150 instead.
        /// </summary>
        const float RiderWidth = 110; // 骑兵宽度 = 前后兵的宽度+2行间距
        const float ArcherWidth = 70; // 弓兵列宽度
        const float FootManWidth = 70; // 步兵列宽度

        /// <summary>
        /// Footman and archer rows are 45 apart and rider rows 67.5 apart, all starting at y =
        /// 67.5.
        /// </summary>
        const int FOOTMAN_COUNT = 4; // 步兵列行数
        const int ARCHER_COUNT = 4; // 弓兵列行数
        const int RIDER_COUNT = 3; // 骑兵列行数

        /// <summary>
        /// Multiplied by Scale_Value, every soldier controller receives a scale of (210, 420, 210);
        /// Play also shrinks each formation offset by the same 0.7.
        /// </summary>
        private readonly Vector3 Scale = new Vector3(300, 600, 300);
        private const float Scale_Value = 0.7f;
        private const float MOVE_SPEED = 2;

        /// <summary>
        /// Every soldier's local rotation is set to this 45 degree turn about z.
        /// </summary>
        private Quaternion rotation = Quaternion.Euler(0, 0, 45);

        /// <summary>
        /// worldFightState is dereferenced here, so it must not be null. Created stays false until
        /// Create runs, which lets the owning effect tell placed models from waiting ones.
        /// </summary>
        public ArmyFightDrawModel(Transform parent, WorldFightState worldFightState)
        {
            armyControllers = new List<MapArmyController>();
            boatControllers = new List<BoatController>();

            // prevPos is the position the owner measures stand slots against; CreateBoat converts
            // it from UI to data coordinates.
            prevPos = worldFightState.prevPos;
            this.worldFightState = worldFightState;
            armyId = worldFightState.armyId;
            // fightPos holds data coordinates: IsInWater truncates its x and y to look up the
            // fight tile.
            fightPos = new Vector3(worldFightState.x, worldFightState.y);

            gameObject = new GameObject(armyId);
            gameObject.transform.SetParent(parent);
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// gameobject
        /// </summary>
        public GameObject gameObject { get; private set; }
        /// <summary>
        /// 军队id
        /// </summary>
        public string armyId { get; private set; }

        /// <summary>
        /// 是否已创建
        /// </summary>
        public bool Created { get; private set; }

        /// <summary>
        /// 站位index
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// 战前所在位置
        /// </summary>
        public Vector3 prevPos { get; private set; }

        /// <summary>
        /// 战斗位置
        /// </summary>
        public Vector3 fightPos { get; private set; }

        /// <summary>
        /// 创建军队
        /// </summary>
        /// <param name="position"></param>
        /// <param name="index"></param>
        public void Create(Vector3 position, int index)
        {
            // Index is the stand slot the owner must free when this model is removed.
            Index = index;
            gameObject.transform.localPosition = position;
            if (worldFightState != null)
            {
                if (worldFightState.soldierTypes != null)
                {
                    CreateFormationWin(gameObject, worldFightState.soldierTypes, worldFightState.boatStyle, worldFightState.boatLv, worldFightState.bEuroStyle);
                    // Orients the soldiers using this slot position and the parent's origin as the
                    // two points.
                    Play(gameObject.transform.localPosition, Vector3.zero);
                }
            }
            // Set even when no soldier types were given, so the slot counts as occupied and is
            // released on removal.
            Created = true;
        }

        public void Destroy()
        {
            for (int i = 0; i < armyControllers.Count; i++)
            {
                armyControllers[i].Destroy();
            }
            for (int i = 0; i < boatControllers.Count; i++)
            {
                boatControllers[i].Destroy();
            }
        }

        public void Start()
        {
            for (int i = 0; i < armyControllers.Count; i++)
            {
                armyControllers[i].Start();
            }
            for (int i = 0; i < boatControllers.Count; i++)
            {
                boatControllers[i].Start();
            }
        }

        /// <summary>
        /// Stopping pauses the controllers instead of destroying them, so a later Start reaches the
        /// same controllers.
        /// </summary>
        public void Stop()
        {
            for (int i = 0; i < armyControllers.Count; i++)
            {
                armyControllers[i].Pause();
            }
            for (int i = 0; i < boatControllers.Count; i++)
            {
                boatControllers[i].Pause();
            }
        }

        /// <summary>
        /// Builds a matrix with no translation, a z rotation by the angle MathTools.GetAngle gives
        /// for cPos and tPos, and a uniform scale of 0.7, then maps every soldier's stored
        /// formationPos through it. Because each call starts from formationPos, repeated calls do
        /// not compound; at angle 0 the offset (40, 67.5) becomes (28, 47.25). Boats are not moved
        /// here.
        /// </summary>
        public void Play(Vector3 cPos, Vector3 tPos)
        {
            float angle = MathTools.GetAngle(cPos, tPos);

            Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, angle),
                Vector3.one * Scale_Value);
            MapArmyController ctrl;
            for (int i = 0; i < armyControllers.Count; i++)
            {
                ctrl = armyControllers[i];
                if (ctrl != null)
                {
                    ctrl.gameObject.transform.localPosition = matrix.MultiplyPoint3x4(ctrl.formationPos);
                    // Each soldier then restarts the Stand animation with the same two points.
                    ctrl.Play("Stand",
                        cPos,
                        tPos,
                        true);
                }
            }
        }

        /// <summary>
        /// 是否在水中
        /// </summary>
        private bool IsInWater()
        {
            // The terrain type of the tile at the fight coordinate is used when a tile exists;
            // otherwise the layer of the surrounding area decides.
            LayerSetting.TypeEnum type = LayerSetting.TypeEnum.None;
            Tile tile = WorldMapManager.Instance.GetTileByDataCoord((int)fightPos.x, (int)fightPos.y);
            if (tile != null)
            {
                type = tile.GetTerrainType();
            }
            else
            {
                Area area = WorldMapManager.Instance.GetArea((int)fightPos.x, (int)fightPos.y);
                type = area.layer;
            }

            // Lake, river and sea count as water; every other type, including None, counts as
            // land.
            if ((type == LayerSetting.TypeEnum.Lake) || (type == LayerSetting.TypeEnum.River) || (type == LayerSetting.TypeEnum.Sea))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 创建军队
        /// </summary>
        /// <param name="formation"></param>
        /// <param name="soldierTypes"></param>
        /// <param name="boatStyle"></param>
        private void CreateFormationWin(GameObject formation, GameDefine.SoldierType[] soldierTypes, int boatStyle, int boatLv, bool bEuroStyle)
        {
            // On water the whole army is drawn as a single boat at x = 40. On land the first three
            // soldier types, in order, become columns starting at x = 40: for [Archer, Rider,
            // Footman] the columns sit at 40, -70 and -220. Types past the third are ignored, and
            // any other type adds no column and leaves the x unchanged.
            if (IsInWater())
            {
                float col_x = Spacing_x;
                CreateBoat(formation, col_x, boatStyle, boatLv);
            }
            else
            {
                float col_x = Spacing_x;
                for (int i = 0; i < 3; i++)
                {
                    if (soldierTypes.Length > i)
                    {
                        GameDefine.SoldierType type = soldierTypes[i];
                        if (type == GameDefine.SoldierType.SOLDIER_TYPE_ARCHER)
                        {
                            CreateArcherColumn(formation, (int)type, col_x, bEuroStyle);
                            col_x -= RiderWidth;
                        }
                        else if (type == GameDefine.SoldierType.SOLDIER_TYPE_FOOTMAN)
                        {
                            CreateFootManColumn(formation, (int)type, col_x, bEuroStyle);
                            col_x -= RiderWidth;
                        }
                        else if (type == GameDefine.SoldierType.SOLDIER_TYPE_RIDER)
                        {
                            CreateRiderColumn(formation, (int)type, col_x, bEuroStyle);
                            col_x -= 150f;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 创建船只
        /// </summary>
        /// <param name="formation"></param>
        private void CreateBoat(GameObject formation, float _x, int boatStyle, int boatLv)
        {
            // y = 22.5 + 45 = 67.5, the same top row height the soldier columns use.
            float _y = Spacing_y / 2 + Spacing_y;
            Vector3 pos = new Vector3(_x, _y, 0);
            BoatController ctrl = new BoatController(formation, pos, boatStyle, boatLv, "Lower");
            ctrl.SetSpeed(MOVE_SPEED);
            ctrl.Init();

            int _dataCoordX = 0;
            int _dataCoordY = 0;
            // prevPos is a UI position, so it is converted to data coordinates before the boat
            // plays Run between the fight tile and that previous tile.
            WorldMapManager.Instance.TileMap.GetDataCoordByUIPos((int)prevPos.x, (int)prevPos.y, ref _dataCoordX, ref _dataCoordY);
            ctrl.Play("Run", fightPos, new Vector3(_dataCoordX, _dataCoordY, 0));

            boatControllers.Add(ctrl);
        }

        /// <summary>
        /// 创建骑兵列
        /// </summary>
        /// <param name="formation"></param>
        /// <param name="type"></param>
        /// <param name="_x"></param>
        private void CreateRiderColumn(GameObject formation, int type, float _x, bool bEuroStyle)
        {
            // Starting at 67.5 and stepping down by 67.5, the three riders sit at 67.5, 0 and
            // -67.5, centred on y = 0.
            float _y = Spacing_y / 2 + Spacing_y;
            for (int i = 0; i < RIDER_COUNT; i++)
            {
                MapArmyController ctrl = new MapArmyController(true, (Launch.Define.GameDefine.SoldierType)type, bEuroStyle, formation.transform, Scale * Scale_Value);
                ctrl.gameObject.name = API.StringHelper.StringBuilder(type, "_", i);
                ctrl.gameObject.transform.localPosition = new Vector3(_x, _y, 0);
                ctrl.gameObject.transform.localRotation = rotation;
                // The unrotated, unscaled position is kept so Play can recompute the final
                // position from it.
                ctrl.formationPos = ctrl.gameObject.transform.localPosition;
                ctrl.attackType = MapArmyController.AttackType.Melee;
                ctrl.SetSpeed(MOVE_SPEED);
                // Init runs before AutoPlay, and the controller is listed so Start, Stop, Play and
                // Destroy reach it.
                ctrl.Init();
                ctrl.AutoPlay();
                armyControllers.Add(ctrl);
                _y -= Spacing_y * 3.0f / 2.0f;
            }
        }

        /// <summary>
        /// 创建步兵列
        /// </summary>
        /// <param name="formation"></param>
        /// <param name="type"></param>
        /// <param name="_x"></param>
        private void CreateFootManColumn(GameObject formation, int type, float _x, bool bEuroStyle)
        {
            // Four rows from 67.5 down in steps of 45: 67.5, 22.5, -22.5 and -67.5; archer columns
            // use the same rows.
            float _y = Spacing_y / 2 + Spacing_y;
            for (int i = 0; i < FOOTMAN_COUNT; i++)
            {
                MapArmyController ctrl = new MapArmyController(true, (Launch.Define.GameDefine.SoldierType)type, bEuroStyle, formation.transform, Scale * Scale_Value);
                ctrl.gameObject.name = API.StringHelper.StringBuilder(type, "_", i);
                ctrl.gameObject.transform.localPosition = new Vector3(_x, _y, 0);
                ctrl.gameObject.transform.localRotation = rotation;
                ctrl.formationPos = ctrl.gameObject.transform.localPosition;
                ctrl.attackType = MapArmyController.AttackType.Melee;
                ctrl.SetSpeed(MOVE_SPEED);
                ctrl.Init();
                ctrl.AutoPlay();
                armyControllers.Add(ctrl);
                _y -= Spacing_y;
            }
        }

        /// <summary>
        /// 创建弓兵列
        /// </summary>
        /// <param name="formation"></param>
        /// <param name="type"></param>
        /// <param name="_x"></param>
        private void CreateArcherColumn(GameObject formation, int type, float _x, bool bEuroStyle)
        {
            float _y = Spacing_y / 2 + Spacing_y;
            for (int i = 0; i < ARCHER_COUNT; i++)
            {
                MapArmyController ctrl = new MapArmyController(true, (Launch.Define.GameDefine.SoldierType)type, bEuroStyle, formation.transform, Scale * Scale_Value);
                ctrl.gameObject.name = API.StringHelper.StringBuilder(type, "_", i);
                ctrl.gameObject.transform.localPosition = new Vector3(_x, _y, 0);
                ctrl.gameObject.transform.localRotation = rotation;
                ctrl.formationPos = ctrl.gameObject.transform.localPosition;
                // Archers are the only column marked as ranged; riders and footmen are melee.
                ctrl.attackType = MapArmyController.AttackType.Remote;
                ctrl.SetSpeed(MOVE_SPEED);
                ctrl.Init();
                ctrl.AutoPlay();
                armyControllers.Add(ctrl);
                _y -= Spacing_y;
            }
        }
    }
}

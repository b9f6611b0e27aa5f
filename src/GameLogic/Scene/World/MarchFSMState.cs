/*
 * Runs a per-march state machine that decides how a march on the world map is drawn: as soldiers
 * or as a boat, and moving, idle or attacking. MarchFSMMgr holds one MarchFSMBase subclass per
 * MarchFSMType. The caller feeds OnUpdate a VarStore holding the current position, the
 * destination, a speed and a delta time. The current state then reads the terrain under the march
 * and its distance to the march's end point, and either moves its controllers or calls
 * TranslateState, which exits the old state and enters the new one with the same arguments. Attack
 * states place troops and start a fight effect keyed by tile id, and undo both on exit.
 */
using Civilization.Core.Var;
using System.Collections.Generic;
using UnityEngine;
using Civilization.Launch.Utils.Character;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Tools;
using Civilization.GameLogic.UI;

namespace Civilization.GameLogic.Scene.World
{
    /// <summary>
    /// 军队攻击状态
    /// </summary>
    public class MarchArmyAttackState : MarchFSMBase
    {
        public MarchArmyAttackState(MarchObject marchObj)
          : base(MarchFSMType.ARMY_ATTACK, marchObj)
        {
        }

        /// <summary>
        /// Entry only needs args and the march to exist; unlike the move states it reads no
        /// positions from args. Smoke is switched off before ShowArmy, which hides the boat, shows
        /// each army controller and reactivates the smoke root object. SetArmyStandPos then places
        /// the troops and starts the fight effect, and the special-style soldiers are hidden for
        /// the attack.
        /// </summary>
        public override void OnEnter(VarStore args)
        {
            if (args != null && mMarchObj != null)
            {
                base.OnEnter(args);

                SetSmokeActive(false);
                this.ShowArmy();
                SetArmyStandPos();

                SetSPSoldierShow(false);
            }
        }

        public override void OnUpdate(VarStore args)
        {
            // Needs all four slots: slot 0 is used as the march's current world position (named
            // dir), slot 1 as its current destination, slot 2 as speed and slot 3 as delta time.
            // With fewer slots the update does nothing.
            if (args != null && mMarchObj != null && args.GetCount() >= 4)
            {
                base.OnUpdate(args);

                var dir = args.GetVector3(0);
                var dest = args.GetVector3(1);
                var speed = args.GetFloat(2);
                var deltaTime = args.GetFloat(3);

                // The end point is passed through UIPosToWorldPos so it can be compared with the
                // destination from args. Unity's Vector3 equality is approximate, not exact.
                var endPos = WorldMapManager.Instance.TileMap.UIPosToWorldPos(mMarchObj.m_endPos);
                // While the march is still heading for its own end point and is within
                // AttackAnimationDistance (1.6) of it, the attack is re-issued each update and no
                // transition happens.
                if (mMarchObj.needAttackAnim && dest == endPos)
                {
                    if (Vector3.Distance(dir, endPos) < AttackAnimationDistance)
                    {
                        ArmyAttack();
                        return;
                    }

                    // Heading for the end point but 1.6 or farther from it: switch to idle. The
                    // layer check below still runs in this same update, so a ground or water
                    // result moves on from idle to a move state at once, while NONE leaves the
                    // march idle.
                    mFsmMgr.TranslateState(MarchFSMType.ARMY_IDLE, args);
                }

                // Chooses land or boat movement from the terrain under the current position. A
                // NONE result changes nothing, so the attack state stays current.
                var layerType = IsInWaterWhenMove(dir, dest);
                if (layerType == MarchLayerType.GROUND)
                {
                    mFsmMgr.TranslateState(MarchFSMType.ARMY_MOVE, args);
                }
                else if (layerType == MarchLayerType.WATER)
                {
                    mFsmMgr.TranslateState(MarchFSMType.BOAT_MOVE, args);
                }
            }
        }

        /// <summary>
        /// Runs only when the march plays attack animations. A tile counts as a city when its
        /// TileInfo has a BuildId above zero, and that flag is passed to each controller's
        /// GetStandPos with the tile id, the march position and the end point. Every controller is
        /// set to ATTACK_SPEED and starts attacking. One fight effect is then started for the whole
        /// march, and OnExit must stop it through StopAttack.
        /// </summary>
        protected void SetArmyStandPos()
        {
            if (mMarchObj != null && mMarchObj.armyControllers != null && mMarchObj.needAttackAnim)
            {
                TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo(mMarchObj.tileId);
                bool isCity = false;
                if (tileInfo != null && tileInfo.BuildId > 0)
                {
                    isCity = true;
                }

                //构成站位
                for (int i = 0; i < mMarchObj.armyControllers.Count; ++i)
                {
                    mMarchObj.armyControllers[i].GetStandPos(mMarchObj.tileId, isCity, mMarchObj.position, mMarchObj.m_endPos);
                    mMarchObj.armyControllers[i].SetSpeed(ATTACK_SPEED);
                    mMarchObj.armyControllers[i].Attack();
                }

                PlayAttackEffect();
            }
        }

        /// <summary>
        /// Called each update while in range. It only re-issues Attack on every controller; it does
        /// not recompute stand positions or touch the fight effect.
        /// </summary>
        protected void ArmyAttack()
        {
            if (mMarchObj != null && mMarchObj.armyControllers != null && mMarchObj.needAttackAnim)
            {
                for (int i = 0; i < mMarchObj.armyControllers.Count; ++i)
                {
                    mMarchObj.armyControllers[i].Attack();
                }
            }
        }

        public override void SetDir(string ani, Vector3 from, Vector3 to)
        {
            SetArmyDir(ani, from, to);
        }

        /// <summary>
        /// The troops are popped before StopAttack ends the controller attacks and releases this
        /// march's share of the fight effect. The base reset of the heading and animation comes
        /// last.
        /// </summary>
        public override void OnExit(VarStore args)
        {
            PopAttackTroops();
            StopAttack();

            base.OnExit(args);
        }

        /// <summary>
        /// 军队出击状态下，下一个目的地只能是行军，返回，或征服时：
        /// 状态在出击状态，调用Pop后续dying后面的代码，不会执行
        /// 需要在退出加入Pop，回到idle闲置状态
        /// </summary>
        private void PopAttackTroops()
        {
            if (mMarchObj != null && mMarchObj.armyControllers != null && mMarchObj.needAttackAnim)
            {
                for (int i = 0; i < mMarchObj.armyControllers.Count; ++i)
                {
                    if (mMarchObj.armyControllers[i] != null)
                    {
                        mMarchObj.armyControllers[i].Pop();
                    }
                }
            }
        }
    }

    /// <summary>
    /// 军队闲置状态
    /// </summary>
    public class MarchArmyIdleState : MarchFSMBase
    {
        public MarchArmyIdleState(MarchObject marchObj)
          : base(MarchFSMType.ARMY_IDLE, marchObj)
        {
        }

        public override void OnEnter(VarStore args)
        {
            base.OnEnter(args);
        }

        /// <summary>
        /// Idle never moves troops itself. Each update it only decides which state should take
        /// over, reading the same slot layout as the other states.
        /// </summary>
        public override void OnUpdate(VarStore args)
        {
            if (args != null && mMarchObj != null && args.GetCount() >= 2)
            {
                base.OnUpdate(args);

                var dir = args.GetVector3(0);
                var dest = args.GetVector3(1);
                var speed = args.GetFloat(2);
                var deltaTime = args.GetFloat(3);

                var endPos = WorldMapManager.Instance.TileMap.UIPosToWorldPos(mMarchObj.m_endPos);
                // An attack is only considered when the march wants the attack animation and its
                // destination equals the converted end point.
                if (mMarchObj.needAttackAnim && dest == endPos)
                {
                    if (Vector3.Distance(dir, mMarchObj.m_endPos) < AttackAnimationDistance)
                    {
                        // Both checks are combined, and water wins. WATER from either the
                        // attack-point check or the terrain under the march picks the boat attack.
                        // Only when neither says WATER does a GROUND result pick the army attack,
                        // and two NONE results leave the state unchanged. Example: if all troops
                        // are melee and the end tile has no land melee point, IsInWaterWhenAttack
                        // gives WATER, so the boat attack is used even on land terrain.
                        var layerType = IsInWaterWhenAttack();
                        var moveLayerType = IsInWaterWhenMove(dir, dest);
                        if (layerType == MarchLayerType.WATER || moveLayerType == MarchLayerType.WATER)
                        {
                            mFsmMgr.TranslateState(MarchFSMType.BOAT_ATTACK, args);
                        }
                        else if (layerType == MarchLayerType.GROUND || moveLayerType == MarchLayerType.GROUND)
                        {
                            mFsmMgr.TranslateState(MarchFSMType.ARMY_ATTACK, args);
                        }
                    }
                    else
                    {
                        var layerType = IsInWaterWhenMove(dir, dest);
                        if (layerType == MarchLayerType.GROUND)
                        {
                            mFsmMgr.TranslateState(MarchFSMType.ARMY_MOVE, args);
                        }
                        else if (layerType == MarchLayerType.WATER)
                        {
                            mFsmMgr.TranslateState(MarchFSMType.BOAT_MOVE, args);
                        }
                    }
                }
                else
                {
                    // For any other destination, pick the move state for the terrain under the
                    // current position. NONE, for example when TileMap is missing, keeps the march
                    // idle.
                    var layerType = IsInWaterWhenMove(dir, dest);
                    if (layerType == MarchLayerType.GROUND)
                    {
                        mFsmMgr.TranslateState(MarchFSMType.ARMY_MOVE, args);
                    }
                    else if (layerType == MarchLayerType.WATER)
                    {
                        mFsmMgr.TranslateState(MarchFSMType.BOAT_MOVE, args);
                    }
                }
            }
        }

        public override void OnExit(VarStore args)
        {
            base.OnExit(args);
        }
    }

    /// <summary>
    /// 军队移动状态
    /// </summary>
    public class MarchArmyMoveState : MarchFSMBase
    {
        /// <summary>
        /// Records whether SetMoveSpeed reached both the army controllers and the special-style
        /// controller. It is stored on enter and again on every update.
        /// </summary>
        private bool mbSetAniSpeed = false;
        public MarchArmyMoveState(MarchObject marchObj)
          : base(MarchFSMType.ARMY_MOVE, marchObj)
        {
        }

        /// <summary>
        /// Needs at least slots 0 and 1, the start and the target. With fewer, the state is entered
        /// without base setup or any visual change, yet the manager already treats it as current.
        /// </summary>
        public override void OnEnter(VarStore args)
        {
            if (args == null || args.GetCount() < 2)
            {
                return;
            }

            base.OnEnter(args);

            var from = args.GetVector3(0);
            var to = args.GetVector3(1);

            mbSetAniSpeed = SetMoveSpeed(from, to);
            ShowArmy();
            // "Run" is the animation name that SetArmyDir hands to every army controller.
            SetDir("Run", from, to);

            // Special-style soldiers are shown only while marching on land; the attack and boat
            // states hide them.
            SetSPSoldierShow(true);
        }

        public override void OnUpdate(VarStore args)
        {
            if (args != null && mMarchObj != null && args.GetCount() >= 4)
            {
                base.OnUpdate(args);
                // ShowArmy on entry only reactivates the smoke root. This call also re-enables the
                // particle objects under it, which the attack and boat states switch off.
                SetSmokeActive(true);

                var dir = args.GetVector3(0);
                var dest = args.GetVector3(1);
                var speed = args.GetFloat(2);
                var deltaTime = args.GetFloat(3);

                // Called every update, but SetArmyDir only rebuilds the formation when the heading
                // changes by more than 0.05 or the animation name differs.
                SetDir("Run", dir, dest);
                var endPos = WorldMapManager.Instance.TileMap.UIPosToWorldPos(mMarchObj.m_endPos);

                // Recomputed every update because the climate modifier depends on the area under
                // the current position, which can change as the march moves.
                mbSetAniSpeed = SetMoveSpeed(dir, dest);

                // The range test uses a strict <. At exactly 1.6 from the end point the army keeps
                // moving, whereas the boat move state already switches to an attack there.
                if (mMarchObj.needAttackAnim && dest == endPos)
                {
                    if (Vector3.Distance(dir, endPos) < AttackAnimationDistance)
                    {
                        var layerType = IsInWaterWhenAttack();
                        var moveLayerType = IsInWaterWhenMove(dir, dest);
                        if (layerType == MarchLayerType.WATER || moveLayerType == MarchLayerType.WATER)
                        {
                            mFsmMgr.TranslateState(MarchFSMType.BOAT_ATTACK, args);
                        }
                        else if (layerType == MarchLayerType.GROUND || moveLayerType == MarchLayerType.GROUND)
                        {
                            mFsmMgr.TranslateState(MarchFSMType.ARMY_ATTACK, args);
                        }
                    }
                    else
                    {
                        var layerType = IsInWaterWhenMove(dir, dest);
                        if (layerType == MarchLayerType.WATER)
                        {
                            mFsmMgr.TranslateState(MarchFSMType.BOAT_MOVE, args);
                        }
                        else if (layerType == MarchLayerType.GROUND)
                        {
                            // Still on land and short of the end point: advance all controllers to
                            // the current position.
                            Move(dir);
                        }
                    }
                }
                else
                {
                    var layerType = IsInWaterWhenMove(dir, dest);
                    if (layerType == MarchLayerType.WATER)
                    {
                        mFsmMgr.TranslateState(MarchFSMType.BOAT_MOVE, args);
                    }
                    else if (layerType == MarchLayerType.GROUND)
                    {
                        Move(dir);
                    }
                }
            }
        }

        /// <summary>
        /// Passes the march's current world position to each army controller and to the
        /// special-style controller, if there is one. A missing TileMap skips the whole move.
        /// </summary>
        private void Move(Vector3 pos)
        {
            if (WorldMapManager.Instance.TileMap != null && mMarchObj != null)
            {
                if (mMarchObj.armyControllers != null)
                {
                    for (int i = 0; i < mMarchObj.armyControllers.Count; ++i)
                    {
                        mMarchObj.armyControllers[i].Move(pos);
                    }
                }

                if (mMarchObj.spControllers != null)
                {
                    mMarchObj.spControllers.Move(pos);
                }
            }
        }

        public override void SetDir(string ani, Vector3 from, Vector3 to)
        {
            SetArmyDir(ani, from, to);
        }

        public override void OnExit(VarStore args)
        {
            base.OnExit(args);
        }

        /// <summary>
        /// Speed is SOLDIER_MOVE_SPEED or SP_STYLE_MOVE_SPEED, multiplied by (1 + climate
        /// modifier). When the march data has a positive moveSpeed, it is also multiplied by
        /// moveSpeed / 85. The modifier comes from the climate of the area under from, through its
        /// buff id, its effect package and the package's army speed multiplier; it is divided by
        /// 10000 and floored at -0.6. Returns true only if both a non-empty army controller list
        /// and the special-style controller received a speed.
        /// </summary>
        protected bool SetMoveSpeed(Vector3 from, Vector3 to)
        {
            bool armySpeedSet = false;
            bool styleSpeedSet = false;
            if (mMarchObj != null)
            {
                float fCityBuffValue = 0;
                Vector3 pos = WorldMapManager.Instance.TileMap.WorldPos2TilePos(from);
                Area area = WorldMapManager.Instance.GetArea((int)pos.x, (int)pos.y);
                if (area != null)
                {
                    ClimateBuffInfo climateInfo = API.Buff.GetClimateBuff((int)area.climate);
                    if (climateInfo != null)
                    {
                        EffectTypeInfo value = API.Buff.GetEffectTypeInfo(API.StringHelper.IntParse(climateInfo.BuffID, 0));
                        if (!string.IsNullOrEmpty(value.Packages))
                        {
                            CityPropPackInfo packInfo = API.Buff.GetPackInfo(API.StringHelper.IntParse(value.Packages, 0));
                            if (packInfo != null)
                            {
                                // Example: a multiplier of -8000 gives -0.8, which is floored to
                                // -0.6, so soldiers move at 1.0 × 0.4 = 0.4 before the moveSpeed
                                // factor.
                                fCityBuffValue = API.Buff.GetArmySpeedMul(packInfo) / 10000.0f;
                                if (fCityBuffValue < -0.6)
                                {
                                    fCityBuffValue = -0.6f;
                                }
                            }
                        }
                    }
                }

                // Returning marches ignore slowing climates: a negative modifier is reset to 0,
                // while a positive one still applies.
                if (mMarchObj != null && mMarchObj.data != null && mMarchObj.data.eventType == ServerData.MarchType.PURPOSE_TYPE_RETURN && fCityBuffValue < 0)
                {
                    fCityBuffValue = 0;
                }

                if (mMarchObj.armyControllers != null && mMarchObj.armyControllers.Count > 0)
                {
                    float speed = SOLDIER_MOVE_SPEED * (1 + fCityBuffValue);
                    if (mMarchObj.data != null && mMarchObj.data.moveSpeed > 0)
                    {
                        // A moveSpeed of 85 leaves the speed unchanged, 170 doubles it and 42.5
                        // halves it. Zero or negative values skip this factor.
                        speed *= mMarchObj.data.moveSpeed / 85.0f;
                    }
                    for (int i = 0; i < mMarchObj.armyControllers.Count; ++i)
                    {
                        var ctrl = mMarchObj.armyControllers[i];
                        if (ctrl != null)
                        {
                            ctrl.SetSpeed(speed);
                        }
                    }

                    armySpeedSet = true;
                }
                if (mMarchObj.spControllers != null)
                {
                    // SP_STYLE_MOVE_SPEED may have been replaced from the march style config in
                    // LoadMoveSpeedCfg, but the same climate and moveSpeed factors apply to it.
                    float speed = SP_STYLE_MOVE_SPEED * (1 + fCityBuffValue);
                    if (mMarchObj.data != null && mMarchObj.data.moveSpeed > 0)
                    {
                        speed *= mMarchObj.data.moveSpeed / 85.0f;
                    }
                    mMarchObj.spControllers.SetSpeed(speed);
                    styleSpeedSet = true;
                }
            }

            return armySpeedSet && styleSpeedSet;
        }
    }

    /// <summary>
    /// 船出击状态
    /// </summary>
    public class MarchBoatAttackState : MarchFSMBase
    {
        public MarchBoatAttackState(MarchObject marchObj)
          : base(MarchFSMType.BOAT_ATTACK, marchObj)
        {
        }

        /// <summary>
        /// Boat counterpart of the army attack entry. Smoke is switched off, the boat is shown and
        /// all army controllers hidden, the boat is placed and set attacking, and special-style
        /// soldiers are hidden.
        /// </summary>
        public override void OnEnter(VarStore args)
        {
            if (args != null && mMarchObj != null)
            {
                base.OnEnter(args);

                SetSmokeActive(false);
                this.ShowBoat();
                SetBoatStandPos();

                SetSPSoldierShow(false);
            }
        }

        public override void OnUpdate(VarStore args)
        {
            if (args != null && mMarchObj != null && args.GetCount() >= 4)
            {
                // ShowBoat runs every update, so the boat stays visible and the army controllers
                // stay hidden while this state is current.
                this.ShowBoat();

                base.OnUpdate(args);

                var dir = args.GetVector3(0);
                var dest = args.GetVector3(1);
                var speed = args.GetFloat(2);
                var deltaTime = args.GetFloat(3);

                var endPos = WorldMapManager.Instance.TileMap.UIPosToWorldPos(mMarchObj.m_endPos);
                // Unlike the army attack state there is no idle step. If this test fails,
                // including when the boat is farther than 1.6 from the end point, control goes
                // straight to the terrain check below. The range test here is inclusive (<=).
                if (mMarchObj.needAttackAnim && dest == endPos && Vector3.Distance(dir, endPos) <= AttackAnimationDistance)
                {
                    BoatAttack();
                    return;
                }

                // Land under the march hands over to army movement and water to boat movement.
                // NONE keeps the boat attack state without re-issuing Attack.
                var layerType = IsInWaterWhenMove(dir, dest);
                if (layerType == MarchLayerType.GROUND)
                {
                    mFsmMgr.TranslateState(MarchFSMType.ARMY_MOVE, args);
                }
                else if (layerType == MarchLayerType.WATER)
                {
                    mFsmMgr.TranslateState(MarchFSMType.BOAT_MOVE, args);
                }
            }
        }

        /// <summary>
        /// Same placement as the army version, but for the single boat controller: the city flag
        /// comes from the tile's BuildId, then the stand position, ATTACK_SPEED and Attack are
        /// applied, and one fight effect is started.
        /// </summary>
        private void SetBoatStandPos()
        {
            if (mMarchObj != null && mMarchObj.boatController != null && mMarchObj.needAttackAnim)
            {
                TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo(mMarchObj.tileId);
                bool isCity = false;
                if (tileInfo != null && tileInfo.BuildId > 0)
                {
                    isCity = true;
                }
                //构成站位
                mMarchObj.boatController.GetStandPos(mMarchObj.tileId, isCity, mMarchObj.position, mMarchObj.m_endPos);
                mMarchObj.boatController.SetSpeed(ATTACK_SPEED);
                mMarchObj.boatController.Attack();

                PlayAttackEffect();
            }
        }

        private void BoatAttack()
        {
            if (mMarchObj != null && mMarchObj.boatController != null && mMarchObj.needAttackAnim)
            {
                mMarchObj.boatController.Attack();
            }
        }

        public override void SetDir(string ani, Vector3 from, Vector3 to)
        {
            SetBoatDir(ani, from, to);
        }

        /// <summary>
        /// The boat is popped before StopAttack, in the same order as the army attack exit.
        /// </summary>
        public override void OnExit(VarStore args)
        {
            PopTroops();
            StopAttack();
            base.OnExit(args);
        }

        /// <summary>
        /// 军队出击状态下，下一个目的地只能是行军，返回，或征服时：
        /// 状态在出击状态，调用Pop后续dying后面的代码，不会执行
        /// 需要在退出加入Pop，回到idle闲置状态
        /// </summary>
        private void PopTroops()
        {
            if (mMarchObj != null && mMarchObj.boatController != null && mMarchObj.needAttackAnim)
            {
                mMarchObj.boatController.Pop();
            }
        }
    }

    /// <summary>
    /// 船移动状态
    /// </summary>
    public class MarchBoatMoveState : MarchFSMBase
    {
        public MarchBoatMoveState(MarchObject marchObj)
          : base(MarchFSMType.BOAT_MOVE, marchObj)
        {
        }

        /// <summary>
        /// Requires slots 0 and 1. The boat is shown and the armies hidden before its heading and
        /// speed are applied.
        /// </summary>
        public override void OnEnter(VarStore args)
        {
            if (args == null || args.GetCount() < 2)
            {
                return;
            }

            base.OnEnter(args);

            var from = args.GetVector3(0);
            var to = args.GetVector3(1);

            ShowBoat();
            SetBoatDir(from, to);

            // Boat speed is the configured BOAT_MOVE_SPEED only; no climate or moveSpeed factor is
            // applied.
            SetMoveSpeed(from, to);
            SetSPSoldierShow(false);
        }

        public override void OnUpdate(VarStore args)
        {
            if (args != null && mMarchObj != null && args.GetCount() >= 4)
            {
                base.OnUpdate(args);

                // Smoke is switched off on every update, so it stays off while the boat moves.
                SetSmokeActive(false);

                var dir = args.GetVector3(0);
                var dest = args.GetVector3(1);
                var speed = args.GetFloat(2);
                var deltaTime = args.GetFloat(3);

                // The boat heading is refreshed every update, with no angle threshold.
                SetBoatDir(dir, dest);
                var endPos = WorldMapManager.Instance.TileMap.UIPosToWorldPos(mMarchObj.m_endPos);

                if (mMarchObj.needAttackAnim && dest == endPos)
                {
                    // Inclusive range test: at exactly 1.6 from the end point the boat switches to
                    // an attack state.
                    if (Vector3.Distance(dir, endPos) <= AttackAnimationDistance)
                    {
                        var layerType = IsInWaterWhenAttack();
                        var moveLayerType = IsInWaterWhenMove(dir, dest);
                        if (layerType == MarchLayerType.WATER || moveLayerType == MarchLayerType.WATER)
                        {
                            mFsmMgr.TranslateState(MarchFSMType.BOAT_ATTACK, args);
                        }
                        else if (layerType == MarchLayerType.GROUND || moveLayerType == MarchLayerType.GROUND)
                        {
                            mFsmMgr.TranslateState(MarchFSMType.ARMY_ATTACK, args);
                        }
                    }
                    else
                    {
                        var layerType = IsInWaterWhenMove(dir, dest);
                        if (layerType == MarchLayerType.GROUND)
                        {
                            mFsmMgr.TranslateState(MarchFSMType.ARMY_MOVE, args);
                        }
                        else if (layerType == MarchLayerType.WATER)
                        {
                            Move(dir);
                        }
                    }
                }
                else
                {
                    var layerType = IsInWaterWhenMove(dir, dest);
                    if (layerType == MarchLayerType.GROUND)
                    {
                        // Reaching land hands the march to the army move state, which shows the
                        // army again and recomputes the speeds.
                        mFsmMgr.TranslateState(MarchFSMType.ARMY_MOVE, args);
                    }
                    else if (layerType == MarchLayerType.WATER)
                    {
                        Move(dir);
                    }
                }
            }
        }

        /// <summary>
        /// Only the boat controller moves. The army controllers stay hidden by ShowBoat, and the
        /// special-style controller stays inactive.
        /// </summary>
        private void Move(Vector3 pos)
        {
            if (WorldMapManager.Instance.TileMap != null && mMarchObj != null && mMarchObj.boatController != null)
            {
                mMarchObj.boatController.Move(pos);
            }

        }

        public override void SetDir(string ani, Vector3 from, Vector3 to)
        {
            SetBoatDir(ani, from, to);
        }

        public override void OnExit(VarStore args)
        {
            base.OnExit(args);
        }

        protected void SetMoveSpeed(Vector3 from, Vector3 to)
        {
            if (mMarchObj != null && mMarchObj.boatController != null)
            {
                mMarchObj.boatController.SetSpeed(BOAT_MOVE_SPEED);
            }
        }
    }

    /// <summary>
    /// 行军状态
    /// </summary>
    public class MarchFSMBase
    {
        /// <summary>
        /// The march whose controllers, smoke object and data this state acts on.
        /// </summary>
        protected MarchObject mMarchObj;
        /// <summary>
        /// Back-reference set by MarchFSMMgr.AddState. Every transition in OnUpdate goes through
        /// it, so a state must be added before it is updated.
        /// </summary>
        public MarchFSMMgr mFsmMgr;

        protected int CheckCount;
        protected const int CheckRate = 2;
        /// <summary>
        /// Distance from the converted end point within which a march heading there switches to, or
        /// stays in, an attack.
        /// </summary>
        protected const float AttackAnimationDistance = 1.6f;
        protected const float ATTACK_SPEED = 1.0f;
        protected readonly Vector3 Scale = new Vector3(300, 600, 300) * Scale_Value;
        /// <summary>
        /// Last heading and animation applied by SetArmyDir; OnExit resets them.
        /// </summary>
        protected float mPrevAngle;
        protected string mPrevAni = string.Empty;
        protected const float SOLDIER_MOVE_SPEED = 1.0f;
        /// <summary>
        /// Default speeds for the special-style controller and the boat. They are not constants
        /// because LoadMoveSpeedCfg may replace them from style config.
        /// </summary>
        protected float SP_STYLE_MOVE_SPEED = 0.6f;
        protected float BOAT_MOVE_SPEED = 2.0f;
        protected const float Scale_Value = 0.7f;

        /// <summary>
        /// The style config is read once here, from the march data present at construction time.
        /// Later changes to the boat or march style do not reach this state.
        /// </summary>
        public MarchFSMBase(MarchFSMType fsmType, MarchObject marchObj)
        {
            FsmType = fsmType;
            mMarchObj = marchObj;

            LoadMoveSpeedCfg();
        }

        ~MarchFSMBase()
        {
            mMarchObj = null;
        }

        public MarchFSMType FsmType { get; set; }

        public virtual void OnEnter(VarStore args)
        {
        }

        public virtual void OnUpdate(VarStore args)
        {
        }

        /// <summary>
        /// Clearing mPrevAni means the next SetArmyDir call with any non-empty animation name
        /// rebuilds the formation, whatever the angle.
        /// </summary>
        public virtual void OnExit(VarStore args)
        {
            mPrevAngle = -1000;
            mPrevAni = string.Empty;
        }

        public virtual void SetDir(string ani, Vector3 from, Vector3 to)
        {
        }

        /// <summary>
        /// Boat and army views are exclusive here: the boat is shown, every army controller is
        /// hidden, and the smoke and its particles are switched off.
        /// </summary>
        protected virtual void ShowBoat()
        {
            if (mMarchObj == null)
            {
                return;
            }

            if (mMarchObj.boatController != null)
            {
                mMarchObj.boatController.Show();
            }

            if (mMarchObj.armyControllers != null)
            {
                for (int i = 0; i < mMarchObj.armyControllers.Count; ++i)
                {
                    mMarchObj.armyControllers[i].Hide();
                }
            }

            SetSmokeActive(false);
        }

        /// <summary>
        /// Toggles both the smoke root and each object holding a ParticleSystem under it; ShowArmy
        /// touches only the root.
        /// </summary>
        protected virtual void SetSmokeActive(bool active)
        {
            if (mMarchObj.mSmokeObje != null)
            {
                mMarchObj.mSmokeObje.SetActive(active);
                SetSmoketParticleEnabled(active);
            }
        }

        protected virtual void SetSmoketParticleEnabled(bool active)
        {
            if (mMarchObj.mSmokeObje != null)
            {
                var particles = mMarchObj.mSmokeObje.GetComponentsInChildren<ParticleSystem>();
                if (particles != null)
                {
                    for (int i = 0; i < particles.Length; ++i)
                    {
                        particles[i].gameObject.SetActive(active);
                    }
                }
            }
        }

        protected virtual void SetBoatDir(Vector3 from, Vector3 to)
        {
            if (mMarchObj.boatController != null)
            {
                mMarchObj.boatController.Play(from, to);
            }
        }

        protected virtual void ShowArmy()
        {
            if (mMarchObj.boatController != null)
            {
                mMarchObj.boatController.Hide();
            }

            if (mMarchObj.armyControllers != null)
            {
                for (int i = 0; i < mMarchObj.armyControllers.Count; ++i)
                {
                    mMarchObj.armyControllers[i].Show();
                }
            }

            if (mMarchObj.mSmokeObje != null)
            {
                mMarchObj.mSmokeObje.SetActive(true);
            }
        }

        /// <summary>
        /// Classifies the terrain at from only. The tile at its UI-derived tile coordinates is
        /// preferred, and the area at its tile position is the fallback. Lake, River and Sea give
        /// WATER. None, from a missing tile and area or a None terrain, gives NONE. Anything else
        /// gives GROUND. A missing TileMap also gives NONE, which callers treat as no transition.
        /// </summary>
        protected MarchLayerType IsInWaterWhenMove(Vector3 from, Vector3 to)
        {
            if (WorldMapManager.Instance.TileMap != null)
            {
                int tileX = 0;
                int tileY = 0;
                Vector3 fromPos = WorldMapManager.Instance.TileMap.WorldPos2UIPos(from);
                Vector3 toPos = WorldMapManager.Instance.TileMap.WorldPos2UIPos(to);
                WorldMapManager.Instance.TileMap.GetTileCoordByUIPos((int)fromPos.x, (int)fromPos.y, ref tileX, ref tileY);

                Tile tile = Tile.Get(tileX, tileY);
                Vector3 pos = WorldMapManager.Instance.TileMap.WorldPos2TilePos(from);
                Area area = WorldMapManager.Instance.GetArea((int)pos.x, (int)pos.y);
                LayerSetting.TypeEnum layerType = LayerSetting.TypeEnum.None;
                if (tile != null)
                {
                    layerType = tile.GetTerrainType();
                }
                else if (area != null)
                {
                    layerType = area.layer;
                }
                if (layerType == LayerSetting.TypeEnum.Lake || layerType == LayerSetting.TypeEnum.River || layerType == LayerSetting.TypeEnum.Sea)
                {
                    return MarchLayerType.WATER;
                }
                else if (layerType == LayerSetting.TypeEnum.None)
                {
                    return MarchLayerType.NONE;
                }

                return MarchLayerType.GROUND;
            }

            return MarchLayerType.NONE;
        }

        /// <summary>
        /// Decides whether the end tile offers land attack points for the kinds of troops in the
        /// march. The scan stops once both a melee and a remote controller have been found. The
        /// result is GROUND if any needed kind has a land point, and WATER if none does, including
        /// when no controller is melee or remote at all. It is NONE when marchAttack or the
        /// controller list is missing.
        /// </summary>
        protected MarchLayerType IsInWaterWhenAttack()
        {
            bool need_melee = false;
            bool need_remote = false;
            bool is_melee = false;
            bool is_remote = false;

            if (mMarchObj != null && mMarchObj.marchAttack != null && mMarchObj.armyControllers != null)
            {
                for (int j = 0; j < mMarchObj.armyControllers.Count; ++j)
                {
                    if (need_melee && need_remote)
                    {
                        break;
                    }

                    var ctrl = mMarchObj.armyControllers[j];
                    if (ctrl != null)
                    {
                        // Because of the else, one controller sets at most one flag, decided by
                        // its attackType.
                        if (!need_melee && ctrl.attackType == MapArmyController.AttackType.Melee)
                        {
                            need_melee = true;
                        }
                        else if (!need_remote && ctrl.attackType == MapArmyController.AttackType.Remote)
                        {
                            need_remote = true;
                        }
                    }
                }
            }
            else
            {
                return MarchLayerType.NONE; ;
            }

            Vector3 pos = WorldMapManager.Instance.TileMap.WorldPos2TilePos(mMarchObj.m_endPos);
            if (need_melee)
            {
                is_melee = !mMarchObj.marchAttack.LandDontHasMeleePoint(mMarchObj.tileId, mMarchObj.position, mMarchObj.m_endPos);
            }
            if (need_remote)
            {
                is_remote = !mMarchObj.marchAttack.LandDontHasRemotePoint(mMarchObj.tileId, mMarchObj.position, mMarchObj.m_endPos);
            }


            if (!is_melee && !is_remote)
            {
                return MarchLayerType.WATER;
            }
            else
            {
                return MarchLayerType.GROUND;
            }
        }

        /// <summary>
        /// Fight effects are shared per target tile and keyed by the tile id string. The first
        /// march creates one at its end point and registers it; later ones add a reference with
        /// UseRef. attackState marks that this march holds a reference, so StopAttackEffect
        /// releases it once.
        /// </summary>
        protected void PlayAttackEffect()
        {
            ArmyFightEffect effect = WorldMapManager.Instance.GetEffect<ArmyFightEffect>(mMarchObj.tileId.ToString());
            if (effect == null)
            {
                effect = new ArmyFightEffect(mMarchObj.tileId.ToString());
                effect.SetLocalPosition(mMarchObj.m_endPos);
                WorldMapManager.Instance.AddEffect(effect);
            }
            else
            {
                effect.UseRef();
            }

            mMarchObj.attackState = true;
        }

        /// <summary>
        /// The march's reference is released only while attackState is set, so repeated stops
        /// release it once. The effect is removed from the map only when Release reports true.
        /// attackState is cleared in every case.
        /// </summary>
        public void StopAttackEffect()
        {
            var marchAttackId = mMarchObj.tileId.ToString();
            ArmyFightEffect effect = WorldMapManager.Instance.GetEffect<ArmyFightEffect>(marchAttackId);
            if (effect != null && mMarchObj != null && mMarchObj.attackState && effect.Release())
            {
                WorldMapManager.Instance.RemoveEffect<ArmyFightEffect>(marchAttackId);
            }

            mMarchObj.attackState = false;
        }

        /// <summary>
        /// Stops the attack on every army controller and on the boat, then releases the fight
        /// effect. Calling it again only repeats the controller stops, since the effect release
        /// depends on attackState.
        /// </summary>
        public void StopAttack()
        {
            if (mMarchObj == null)
            {
                return;
            }

            if (mMarchObj.armyControllers != null)
            {
                for (int i = 0; i < mMarchObj.armyControllers.Count; ++i)
                {
                    mMarchObj.armyControllers[i].StopAttack();
                }
            }

            if (mMarchObj.boatController != null)
            {
                mMarchObj.boatController.StopAttack();
            }
            StopAttackEffect();
        }

        protected void SetBoatDir(string ani, Vector3 from, Vector3 to)
        {
            if (WorldMapManager.Instance.TileMap != null && mMarchObj.boatController != null)
            {
                mMarchObj.boatController.Play(from, to);
            }
        }

        /// <summary>
        /// The formation layout follows the march heading. The angle from from to to is compared
        /// with the last one, and only a change over 0.05 or a new animation name rebuilds the
        /// layout; from == to does nothing. Each controller's formationPos is rotated about z by
        /// the angle in degrees and scaled by 0.7. Example: formationPos (1,0,0) at angle 90
        /// becomes (0,0.7,0).
        /// </summary>
        protected void SetArmyDir(string ani, Vector3 from, Vector3 to)
        {
            float angle = MathTools.GetAngle(from, to);
            if (WorldMapManager.Instance.TileMap != null && from != to)
            {
                if (Mathf.Abs(mPrevAngle - angle) > 0.05f || ani != mPrevAni)
                {
                    mPrevAngle = angle;
                    mPrevAni = ani;

                    mMarchObj.smokeAngle = Quaternion.Euler(0, 0, angle);
                    Matrix4x4 trs = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, angle), Vector3.one * Scale_Value);
                    if (mMarchObj != null && mMarchObj.mSmokeObje != null)
                    {
                        mMarchObj.mSmokeObje.transform.localRotation = mMarchObj.smokeAngle;
                    }

                    if (mMarchObj.armyControllers != null && mMarchObj.armyControllers.Count > 0)
                    {
                        for (int i = 0; i < mMarchObj.armyControllers.Count; ++i)
                        {
                            var ctrl = mMarchObj.armyControllers[i];
                            if (ctrl != null)
                            {
                                ctrl.martixFormationPos = trs.MultiplyPoint3x4(ctrl.formationPos);
                                ctrl.Play(ani, from, to, false);
                            }
                        }
                    }

                    if (mMarchObj.spControllers != null)
                    {
                        // LandShowOffset.x is added before the transform, so it turns with the
                        // formation. LandShowOffset.y is added afterwards as an unrotated y shift.
                        mMarchObj.spControllers.martixFormationPos = trs.MultiplyPoint3x4(mMarchObj.spControllers.formationPos + new Vector3(mMarchObj.LandShowOffset.x, 0, 0)) + new Vector3(0, mMarchObj.LandShowOffset.y, 0);
                        mMarchObj.spControllers.Play(from, to, false);
                    }
                }
            }
        }

        protected void SetSPSoldierShow(bool bShow)
        {
            if (mMarchObj.spControllers != null)
            {
                mMarchObj.spControllers.SetActive(bShow);
            }
        }


        /// <summary>
        /// Defaults are reset first, so missing config or march data leaves 0.6 and 2.0. Boat speed
        /// comes from the SHIPFLAG style of data.boatStyle, and the special-style speed from the
        /// MARCHFLAG style of data.marchStyleID.
        /// </summary>
        protected void LoadMoveSpeedCfg()
        {
            SP_STYLE_MOVE_SPEED = 0.6f;
            BOAT_MOVE_SPEED = 2.0f;

            var serialize = API.Serial.GetXmlSerializer<StyleConfSerializer>();
            if (serialize != null && mMarchObj != null && mMarchObj.data != null)
            {
                var boatConf = serialize.GetDataByID((int)mMarchObj.data.boatStyle, STYLE_TYPE.STYLE_TYPE_SHIPFLAG);
                if (boatConf != null)
                {
                    BOAT_MOVE_SPEED = boatConf.MoveSpeed;
                }

                var marchConf = serialize.GetDataByID((int)mMarchObj.data.marchStyleID, STYLE_TYPE.STYLE_TYPE_MARCHFLAG);
                if (marchConf != null)
                {
                    SP_STYLE_MOVE_SPEED = marchConf.MoveSpeed;
                }
            }
        }
    }

    /// <summary>
    /// 行军状态切换类
    /// </summary>
    public class MarchFSMMgr
    {
        /// <summary>
        /// One state per MarchFSMType; AddState keeps the first state registered for a type.
        /// </summary>
        public Dictionary<MarchFSMType, MarchFSMBase> fsmDic;
        public MarchFSMBase privousState;
        public MarchFSMBase currentState;
        /// <summary>
        /// Reports ARMY_IDLE before any transition has happened and after Clear.
        /// </summary>
        public MarchFSMType CurrentStateType
        {
            get
            {
                if (currentState == null)
                {
                    return MarchFSMType.ARMY_IDLE;
                }
                return currentState.FsmType;
            }
        }

        public MarchFSMMgr()
        {
            fsmDic = new Dictionary<MarchFSMType, MarchFSMBase>();
            privousState = null;
            currentState = null;
        }

        ~MarchFSMMgr()
        {
            Clear();
        }

        /// <summary>
        /// Ends the current state as if leaving it, calling StopAttackEffect, StopAttack and
        /// OnExit(null). An attacking march therefore releases its shared fight effect and pops its
        /// troops. The dictionary is then set to null, so AddState and TranslateState must not be
        /// called afterwards.
        /// </summary>
        public void Clear()
        {
            if (currentState != null)
            {
                currentState.StopAttackEffect();
                currentState.StopAttack();
                currentState.OnExit(null);
            }

            if (fsmDic != null)
            {
                fsmDic.Clear();
                fsmDic = null;
            }
            privousState = null;
            currentState = null;
        }

        /// <summary>
        /// Null states and duplicate types are ignored; only an accepted state gets its mFsmMgr
        /// back-reference.
        /// </summary>
        public void AddState(MarchFSMBase state)
        {
            if (state == null)
            {
                return;
            }

            if (!fsmDic.ContainsKey(state.FsmType))
            {
                fsmDic.Add(state.FsmType, state);
                state.mFsmMgr = this;
            }
        }

        /// <summary>
        /// An unregistered type leaves the current state unchanged. Otherwise the old state's
        /// OnExit runs before the new OnEnter, both with the same args, so the new state can read
        /// the current position and destination from them. Translating to the current type exits
        /// and re-enters it.
        /// </summary>
        public void TranslateState(MarchFSMType fsmType, VarStore args)
        {
            if (!fsmDic.ContainsKey(fsmType))
            {
                return;
            }
            privousState = currentState;
            if (privousState != null)
            {
                privousState.OnExit(args);
            }

            currentState = fsmDic[fsmType];
            currentState.OnEnter(args);
        }

        /// <summary>
        /// Updates are dropped until a state is current and args carry all four slots.
        /// </summary>
        public void OnUpdate(VarStore args)
        {
            if (currentState != null && args != null && args.GetCount() >= 4)
            {
                currentState.OnUpdate(args);
            }
        }
    }
}

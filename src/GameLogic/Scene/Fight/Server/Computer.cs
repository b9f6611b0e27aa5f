/*
 * Runs one battle simulation in native code as a thread job and records its result. Load stores
 * both sides' JSON and calls Create. Create loads the navmesh asset, builds the native battle from
 * its bytes and then initialises the armies. Execute does nothing unless that produced a battle
 * handle. It advances the battle by deltaTime per step until the battle ends, the step cap is
 * passed or Stop clears isBreak, then stores resultJson and the elapsed milliseconds. Destroy
 * frees the native battle.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Tools;
using Civilization.Launch.Helpers;
using SysUtils;
using System;
using UnityEngine;

namespace Civilization.GameLogic.Scene.Fight.Server
{
    public class Computer : ThreadJob
    {
        /// <summary>
        /// Native battle handle. Zero means not created or already destroyed, and Execute and
        /// InitArmyData check for it.
        /// </summary>
        private IntPtr m_pBattle = IntPtr.Zero;

        public Computer(uint terrainType, uint randomSeed, int deltaTime, UniqueID battleManagerId)
        {
            // isBreak true means keep running. Stop sets it to false so the Execute loop ends at
            // its next check.
            isBreak = true;
            TerrainType = terrainType;
            RandomSeed = randomSeed;
            this.deltaTime = deltaTime;
            this.battleManagerId = battleManagerId;
        }

        private string attacker_json { get; set; }

        private string defender_json { get; set; }

        private uint TerrainType { get; set; }

        private uint RandomSeed;

        public int step { get; private set; }

        private int deltaTime;
        private const int Max_Step = 1000;

        public double executeTime { get; private set; }

        public UniqueID battleManagerId { get; private set; }

        public string resultJson { get; private set; }

        public bool isBreak { get; set; }

        public bool Load(string attacker, string defender)
        {
            // Both sides must be non-empty; otherwise nothing is stored and no battle is created.
            if (!string.IsNullOrEmpty(attacker) && !string.IsNullOrEmpty(defender))
            {
                attacker_json = attacker;
                defender_json = defender;
                return Create();
            }
            return false;
        }

        private bool Create()
        {
            TextAsset asset = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(Define.ResourceDefine.FightNavMesh, "all_tiles_navmesh"), null) as TextAsset;
            if (asset == null)
            {
                LogHelper.LogError("Computer::Create NavMesh load failed !");
                return false;
            }
            try
            {
                // An exception here is only logged and m_pBattle is left unchanged, so on a first
                // call the zero check below returns false.
                m_pBattle = NativeToolsEx.CreateBattleBackgroundWar(asset.bytes, RandomSeed, TerrainType, "0");
                Helper.Asset.UnLoadAsset(asset);
            }
            catch (Exception e)
            {
                LogHelper.LogError("Battle::Create Exception = ", e.Message);
            }
            if (m_pBattle == IntPtr.Zero)
            {
                LogHelper.LogError("Computer::Create Crate Battle failed !");
                return false;
            }
            if (InitArmyData()) { return true; }
            LogHelper.LogError("Computer::Create Init ArmyData failed !");
            return false;
        }

        public override void Stop()
        {
            isBreak = false;
        }

        public override void Destroy()
        {
            // Base cleanup runs first. The handle is then freed and zeroed, so a second Destroy
            // skips the native call.
            base.Destroy();
            try
            {
                if (IntPtr.Zero != m_pBattle)
                {
                    NativeToolsEx.BattleDestroy(m_pBattle);
                    m_pBattle = IntPtr.Zero;
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError("Computer::Destroy is failed. Exception = ", e.Message);
            }
        }

        private bool InitArmyData()
        {
            if ((string.IsNullOrEmpty(attacker_json) || string.IsNullOrEmpty(defender_json)))
            {
                LogHelper.LogError("Computer::InitArmyData attacker = ", attacker_json, " defender = ", defender_json);
                return false;
            }

            try
            {
                if (m_pBattle != IntPtr.Zero)
                {
                    // Both skill stages below run after init whatever it returned, but only the
                    // init result is returned.
                    bool isSuccess = NativeToolsEx.BattleWarInit(m_pBattle, attacker_json, defender_json);
                    // 被动技能
                    NativeToolsEx.BattlePassiveSkillStage(m_pBattle);
                    // 指挥官技能
                    NativeToolsEx.BattleCommandSkillStage(m_pBattle);
                    return isSuccess;
                }
                else
                {
                    LogHelper.LogError("Computer::InitArmyData m_pBattle is null.");
                    return false;
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError("Computer::InitArmyData attacker = ", attacker_json, " defender = ", defender_json, " Exception = ", e.Message);
                return false;
            }
        }

        public override void Execute()
        {
            if (m_pBattle != IntPtr.Zero)
            {
                // Wall-clock time is measured around the loop and stored in executeTime in
                // milliseconds, even when an exception ends the loop.
                DateTime startTime = DateTime.Now;
                try
                {
                    while (isBreak)
                    {
                        // step is checked before the update and incremented after it, so at most
                        // 1001 updates run (steps 0 to 1000). At step 1001 resultJson is set to
                        // empty, so a capped run leaves an empty result while an ended battle
                        // leaves the native one.
                        if (step <= Max_Step)
                        {
                            if (NativeToolsEx.IsBattleEnd(m_pBattle))
                            {
                                // The end check comes before each update, so a battle that has
                                // already ended at step 0 returns its result without any update.
                                resultJson = NativeToolsEx.GetBattleResult(m_pBattle);
                                break;
                            }
                            else
                            {
                                NativeToolsEx.Update(m_pBattle, deltaTime);
                            }
                        }
                        else
                        {
                            resultJson = string.Empty;
                            break;
                        }
                        step++;
                    }
                }
                catch (Exception e)
                {
                    // Only logged; resultJson keeps whatever it held before.
                    LogHelper.LogWarning("Computer::Execute Exception = ", e.Message);
                }
                TimeSpan ts = DateTime.Now.Subtract(startTime);
                executeTime = ts.TotalMilliseconds;
            }
        }
    }
}

/*
 * Loads the battle configuration tables from text assets into native battle code, one table after
 * another in a fixed order. For each table it checks a Complete flag on NativeToolsEx. If the flag
 * is false, it loads the text asset named from FightConfigPath and the table name. It hands the
 * whole text and its length to the matching NativeToolsEx loader and logs an error if the asset is
 * missing or the loader returns false. It then unloads the asset. No failure stops the sequence or
 * throws from this code; failures show up only in the error log.
 */
using Civilization.Core.Helpers;
using Civilization.GameLogic;
using Civilization.GameLogic.Scene.Fight;
using Civilization.Launch.Helpers;
using UnityEngine;

/// <summary>
/// Has only a static entry point and keeps no state of its own; whether a table is loaded is read
/// from NativeToolsEx flags, not tracked here.
/// </summary>
public class BattleLoadUtils
{
    /// <summary>
    /// Can be called more than once. Each of the ten tables is skipped while its NativeToolsEx
    /// Complete flag is true, so a later call only retries tables whose flag is still false.
    /// </summary>
    public static void LoadBattleData()
    {
        // Formation table first; its asset name is built by API.StringHelper.StringBuilder from
        // FightConfigPath and "Formation".
        if (!NativeToolsEx.LoadFormationDataComplete)
        {
            TextAsset asset = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(Civilization.GameLogic.Define.ResourceDefine.FightConfigPath, "Formation"), null) as TextAsset;
            // The as cast gives null both when the asset is missing and when it is not a
            // TextAsset; both cases take the null branch and are only logged.
            if (null != asset)
            {
                // asset.text.Length is the string's character count, not an encoded byte count.
                // The native loader gets the text and that count, and a false return is only
                // logged.
                if (!NativeToolsEx.LoadFormationData(asset.text, asset.text.Length))
                {
                    LogHelper.LogError("LocalServer::LoadFormationData formation data is failed !");
                }
            }
            else
            {
                LogHelper.LogError("LocalServer::LoadFormationData formation data is null !");
            }
            // Unload runs in both branches, after the native loader has taken the text, so the
            // asset is released once this table is handled; on the failure path the value passed
            // is null.
            Helper.Asset.UnLoadAsset(asset);
        }

        // Soldier type table, read from the asset named "SubSoldierTypeData" and handled the same
        // way: flag check, load, hand to native, log on failure, unload.
        if (!NativeToolsEx.LoadSoliderTypeDataComplete)
        {
            TextAsset asset = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(Civilization.GameLogic.Define.ResourceDefine.FightConfigPath, "SubSoldierTypeData"), null) as TextAsset;
            if (null != asset)
            {
                if (!NativeToolsEx.LoadSoliderTypeData(asset.text, asset.text.Length))
                {
                    LogHelper.LogError("LocalServer::LoadSoliderTypeData soliderType data is failed !");
                }
            }
            else
            {
                LogHelper.LogError("LocalServer::LoadSoliderTypeData soliderType data is null !");
            }
            Helper.Asset.UnLoadAsset(asset);
        }
        // Team actor count table. A failure here does not keep the skill tables below from
        // loading, because each block runs on its own flag alone.
        if (!NativeToolsEx.LoadTeamActorNumDataComplete)
        {
            TextAsset asset = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(Civilization.GameLogic.Define.ResourceDefine.FightConfigPath, "TeamActorNum"), null) as TextAsset;
            if (null != asset)
            {
                if (!NativeToolsEx.LoadTeamActorNumData(asset.text, asset.text.Length))
                {
                    LogHelper.LogError("LocalServer::LoadTeamActorNumData teamActorNum data is failed !");
                }
            }
            else
            {
                LogHelper.LogError("LocalServer::LoadTeamActorNumData teamActorNum data is null !");
            }
            Helper.Asset.UnLoadAsset(asset);
        }
        // The skill tables follow, each guarded by its own Complete flag: skill data, skill
        // conditions, skill effects and effect classification.
        if (!NativeToolsEx.LoadSkillDataComplete)
        {
            TextAsset asset = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(Civilization.GameLogic.Define.ResourceDefine.FightConfigPath, "SkillData"), null) as TextAsset;
            if (null != asset)
            {
                if (!NativeToolsEx.LoadSkillData(asset.text, asset.text.Length))
                {
                    LogHelper.LogError("LocalServer::LoadSkillData skilldata data is failed !");
                }
            }
            else
            {
                LogHelper.LogError("LocalServer::LoadSkillData skilldata data is null !");
            }
            Helper.Asset.UnLoadAsset(asset);
        }
        if (!NativeToolsEx.LoadSkillConditionDataComplete)
        {
            TextAsset asset = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(Civilization.GameLogic.Define.ResourceDefine.FightConfigPath, "SkillCondition"), null) as TextAsset;
            if (null != asset)
            {
                if (!NativeToolsEx.LoadSkillConditionData(asset.text, asset.text.Length))
                {
                    LogHelper.LogError("LocalServer::LoadSkillConditionData skillcondition data is failed !");
                }
            }
            else
            {
                LogHelper.LogError("LocalServer::LoadSkillConditionData skillcondition data is null !");
            }
            Helper.Asset.UnLoadAsset(asset);
        }
        if (!NativeToolsEx.LoadSkillEffectDataComplete)
        {
            TextAsset asset = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(Civilization.GameLogic.Define.ResourceDefine.FightConfigPath, "SkillEffect"), null) as TextAsset;
            if (null != asset)
            {
                if (!NativeToolsEx.LoadSkillEffectData(asset.text, asset.text.Length))
                {
                    LogHelper.LogError("LocalServer::LoadSkillEffectData skilleffect data is failed !");
                }
            }
            else
            {
                LogHelper.LogError("LocalServer::LoadSkillEffectData skilleffect data is null !");
            }
            Helper.Asset.UnLoadAsset(asset);
        }
        if (!NativeToolsEx.LoadSkillEffectClassifyInfoComplete)
        {
            TextAsset asset = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(Civilization.GameLogic.Define.ResourceDefine.FightConfigPath, "SkillEffectClassify"), null) as TextAsset;
            if (null != asset)
            {
                if (!NativeToolsEx.LoadSkillEffectClassifyInfo(asset.text, asset.text.Length))
                {
                    LogHelper.LogError("LocalServer::LoadSkillEffectClassifyInfo skilleffectclassify data is failed !");
                }
            }
            else
            {
                LogHelper.LogError("LocalServer::LoadSkillEffectClassifyInfo skilleffectclassify data is null !");
            }
            Helper.Asset.UnLoadAsset(asset);
        }

        // Battle table, from the asset named "Battle", loaded with the same guarded pattern as the
        // tables above.
        if (!NativeToolsEx.LoadBattleConfigDataComplete)
        {
            TextAsset asset = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(Civilization.GameLogic.Define.ResourceDefine.FightConfigPath, "Battle"), null) as TextAsset;
            if (null != asset)
            {
                if (!NativeToolsEx.LoadBattleConfigData(asset.text, asset.text.Length))
                {
                    LogHelper.LogError("LocalServer::LoadBattleConfigData battle data is failed !");
                }
            }
            else
            {
                LogHelper.LogError("LocalServer::LoadBattleConfigData battle data is null !");
            }
            Helper.Asset.UnLoadAsset(asset);
        }
        // Skill effect condition table. It is loaded after the battle table rather than beside the
        // other skill tables, but no block here reads another block's result.
        if (!NativeToolsEx.LoadSkillEffectConditionInfoComplete)
        {
            TextAsset asset = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(Civilization.GameLogic.Define.ResourceDefine.FightConfigPath, "SkillEffectCondition"), null) as TextAsset;
            if (null != asset)
            {
                if (!NativeToolsEx.LoadSkillEffectConditionInfo(asset.text, asset.text.Length))
                {
                    LogHelper.LogError("LocalServer::LoadSkillEffectConditionInfo skillEffectCondition data is failed !");
                }
            }
            else
            {
                LogHelper.LogError("LocalServer::LoadSkillEffectConditionInfo skillEffectCondition data is null !");
            }
            Helper.Asset.UnLoadAsset(asset);
        }
        // Change model table, the last one loaded; its error messages name only the loader, not
        // the table.
        if (!NativeToolsEx.LoadChangeModelDataComplete)
        {
            TextAsset asset = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(Civilization.GameLogic.Define.ResourceDefine.FightConfigPath, "ChangeModel"), null) as TextAsset;
            if (null != asset)
            {
                if (!NativeToolsEx.LoadChangeModelData(asset.text, asset.text.Length))
                {
                    LogHelper.LogError("LocalServer::LoadChangeModelData data is failed !");
                }
            }
            else
            {
                LogHelper.LogError("LocalServer::LoadChangeModelData data is null !");
            }
            // As for every table, the asset is unloaded whether or not native loading succeeded.
            Helper.Asset.UnLoadAsset(asset);
        }
    }
}

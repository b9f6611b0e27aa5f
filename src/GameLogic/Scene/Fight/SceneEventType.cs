using Civilization.Launch.Event;
using Civilization.GameLogic.Scene.Fight.Phase;

namespace Civilization.GameLogic.Scene.Fight
{
    /// <summary>
    /// What a Battle tells its owner, numbered as the battle events of DispatchEventDefine; the
    /// preparation's end is the preparation phase's own COMPLETE.
    /// </summary>
    public enum SceneEventType
    {
        EXIT_BATTLE_SCENE = DispatchEventDefine.BATTLE_OVER,
        INIT_FIGHT_TEAM = DispatchEventDefine.BATTLE_EVENT_CREATE_TEAM,
        SCENE_LOADING_COMPLETE = DispatchEventDefine.BATTLE_CREATE_COMPLETE,
        START_FIGHT_FAIL = DispatchEventDefine.BATTLE_CREATE_FAILED,
        SHOW_FIGHT_EFFECT = DispatchEventDefine.BATTLE_EVENT_EFFECT,
        INIT_FIGHT_ACTOR = DispatchEventDefine.BATTLE_EVENT_CREATE_ACTOR,
        START_BATTLE_SCENE = DispatchEventDefine.BATTLE_EVENT_ATTACK_STATE,
        SCENE_PREPARATION_COMPLETE = PreparationPhase.COMPLETE,
    }
}

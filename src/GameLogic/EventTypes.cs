using Civilization.Launch.Event;
using Civilization.GameLogic.Scene.Fight;
using Civilization.GameLogic.UI;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Events of the resource loaders, the progress events of DispatchEventDefine.
    /// </summary>
    public static class EventId
    {
        public const int Loader_progress = DispatchEventDefine.PROGRESSEVENT_PROGRESS;
        public const int Loader_Complete = DispatchEventDefine.PROGRESSEVENT_COMPLETE;
        public const int Loader_Error = DispatchEventDefine.PROGRESSEVENT_ERROR;
    }

    /// <summary>
    /// Event ids listened to on dispatchers of several kinds. Each one that another name already
    /// numbers takes that number: the sprite and animation events, the battle's scene events, the
    /// loader events, the common close and the panels' own ids. The main HUD's, the dialog's and
    /// the list selections, which only these names carry, are numbered in order from 1.
    /// </summary>
    public static class BubbleEventType
    {
        public const int ANIMATION_FINISH = DispatchEventDefine.SPRITE_ANIMATION_EVENT_FINISHED;
        public const int ANIMATION_PAUSE = DispatchEventDefine.SPRITE_ANIMATION_EVENT_PAUSE;
        public const int ANIMATION_KEY = DispatchEventDefine.SPRITE_ANIMATION_EVENT_KEY;
        public const int ANIMATION_SOUND = DispatchEventDefine.SPRITE_ANIMATION_EVENT_SOUND;
        public const int EVENT_ANIMATION_FINISH = DispatchEventDefine.ANIMATION_EVENT_FINISHED;

        public const int EVENT_BATTLE_OVER_MSG = (int)SceneEventType.EXIT_BATTLE_SCENE;
        public const int EVENT_BATTLE_CREATE_MSG = (int)SceneEventType.SCENE_LOADING_COMPLETE;
        public const int EVENT_BATTLE_CREATE_FAILED_MSG = (int)SceneEventType.START_FIGHT_FAIL;
        public const int EVENT_BATTLE_ATTACK_STATE_MSG = (int)SceneEventType.START_BATTLE_SCENE;
        public const int EVENT_BATTLE_CREATE_TEAM_MSG = (int)SceneEventType.INIT_FIGHT_TEAM;
        public const int EVENT_BATTLE_EFFECT_MSG = (int)SceneEventType.SHOW_FIGHT_EFFECT;

        public const int EVENT_RESOURCE_PROGRESS = EventId.Loader_progress;
        public const int EVENT_RESOURCE_GROUP_COMPLETE = EventId.Loader_Complete;

        public const int CLOSE_PANEL = DispatchEventDefine.UIEVENT_CLOSE;
        public const int SPEEDUP_BY_ITEM = BuildSpeedUpPanel.OnItemSpeedUp;
        public const int SPEEDUP_FREE = BuildSpeedUpPanel.OnFreeSpeedUp;
        public const int SPEEDUP_USE_CARD = BuildSpeedUpPanel.OnUseCard;
        public const int Buy_PASS_RIGHT = BuyPassRightPanel.BUYPASSRIGHT;

        public const int SELECTEDCITY = 1;
        public const int CLICK_PAYMENTPANEL = UI.MainPanel.CLICK_SHOP;
        public const int RES_INFO = UI.MainPanel.CLICK_ResInfo;
        public const int CLICK_WORLDATTITUDE = UI.MainPanel.CLICK_Trend;
        public const int OPEN_WORLDMAPPANEL = UI.MainPanel.CLICK_MIP_MAP;
        public const int CLICK_MAP_SEARCHPANEL = UI.MainPanel.CLICK_SEARCH;
        public const int OPEN_LOCALCITYFLYPANEL = 7;
        public const int BUBBLE_WIND_OPENCOUNTRY = 8;
        public const int VIEW_TASK_DIALOG = 9;
        public const int EVENT_DIALOG_CHANGE = 10;
        // The fight's head panel shown: the show every panel raises (IPanel.OnShow).
        public const int EVENT_TEAMHEAD_SHOW = DispatchEventDefine.PANELEVENT_SHOW;
    }
}

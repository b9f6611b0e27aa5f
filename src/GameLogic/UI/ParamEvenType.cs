/*
 * Gives the hero card info panel's events names of their own. Each member's value is the panel's
 * or the dispatcher's event constant itself, so an event ID cast to this enum reads as one of
 * these names.
 */
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events of the hero card info panel (and the sub views it passes on) as its service names them.
    /// </summary>
    public enum ParamEvenType
    {
        /// <summary>
        /// Values follow the panel's constants, so editing a constant there changes the member
        /// here. If two constants ever become equal, their members become aliases of one value.
        /// </summary>
        NEW_HERO_ADVANCE = NewHeroCardInfoPanel.HERO_ADVANCE,
        NEW_HERO_INFO_RESET = NewHeroCardInfoPanel.HERO_RESET,
        NEW_HERO_INFO_LOCK = NewHeroCardInfoPanel.HERO_LOCK,
        NEW_HERO_SKIL_UP = NewHeroCardInfoPanel.SKILL_UP,
        NEW_HERO_SOLDIER_LEVEL_UP = NewHeroCardInfoPanel.SOLDIER_UPGRADE,
        NEW_HERO_SOLDIER_CHANGE = NewHeroCardInfoPanel.SOLDIER_CHANGE,
        NEW_HERO_SOLDIER_LOCK = NewHeroCardInfoPanel.SOLDIER_UNLOCK,
        NEW_HERO_FORMATION_UP = NewHeroCardInfoPanel.FORMATION_CLICK,
        SOLDIER_CHANGE_SHOW_INFO = NewHeroCardInfoPanel.SOLDIER_SHOWINFO,
        NEW_HERO_LEVEL_UP = NewHeroCardInfoPanel.LEVEL_UP,
        NEW_HERO_TALENT_TREE = NewHeroCardInfoPanel.TALENTTREE,
        SWITCH_HERO_CARD_PHOTO = NewHeroCardInfoPanel.SWITCH_HERO,
        SHOW_PROP_ICON = NewHeroCardInfoPanel.CLICK_HERO_PROP_ICON,
        NEW_HERO_EVOLUTION_PREVIEW = NewHeroCardInfoPanel.CLICK_EVO_PREVIEW,
        NEW_HERI_INFO_CLICK_AJ_CARD = NewHeroCardInfoPanel.CLICK_AJ,
        NEW_HERO_SOLDIER_EVOLUTION = NewHeroCardInfoPanel.SOLDIER_EVO,
        NEW_HERO_GET_WAY = NewHeroCardInfoPanel.GET_WAY,
        /// <summary>
        /// The panel's prefab has loaded (IPanel).
        /// </summary>
        NEW_HERO_INFO_LOAD_COMPLETE = DispatchEventDefine.PANELEVENT_LOAD_COMPLETE,
        /// <summary>
        /// Closing uses the shared UI close event, not a constant of the panel.
        /// </summary>
        NEW_HERO_INFO_CLOSE = DispatchEventDefine.UIEVENT_CLOSE,
    }
}

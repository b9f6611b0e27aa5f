/*
 * Gives names to the integer ids of bubble events that the main panel's right part raises and its
 * handlers react to. Each name takes its value straight from a constant on the class that raises
 * the event, so comparing a raised id with an enum member matches.
 */
namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events of the main panel's right part, as MainPanel listens for them.
    /// </summary>
    public enum BUBBLENOTICEID
    {
        /// <summary>
        /// A row of the retreat list is selected (RetreatInfoScrollCell).
        /// </summary>
        ID_RETURN_SELECTEDINDEX_OF_EQUIPMENT = RetreatInfoScrollCell.RetreatInfoCell_Selected,
        /// <summary>
        /// Every value comes from a constant on MainPanel, so changing one of those constants
        /// changes the member too. C# allows two members to share a value, so two equal constants
        /// would give one id two names.
        /// </summary>
        ID_GMFORGM_CLICK_BEGIN = MainPanel.OPEN_GM,
        RETREAT_FOR_TARGET_POS = MainPanel.RETREAT_MARCH,
        TOPLEFT_OPERATION_BTN_EVENT = MainPanel.CLICK_ACTIVITY,
        TOPLEFT_LOGIN_ACTIVITY_BTN_EVENT = MainPanel.CLICK_LOGIN_ACTIVITY,
        TOPLEFT_ARMYCNT_ACT_BTN_EVENT = MainPanel.CLICK_ARMY_CNT_ACTIVITY,
        TOP_LEFT_SEVENLOGIN_BTN_EVENT = MainPanel.CLICK_SENEVNLOGIN,
        TOPLEFT_WELFARE_BTN_EVENT = MainPanel.CLICK_WELFARE,
        TOPLEFT_ALLIANCE_ACTIVITY_BTN_EVENT = MainPanel.CLICK_ALLIANCEACTIVITY,
        TOPLEFT_GROWTH_BTN_EVENT = MainPanel.CLICK_GROWTHBUTTON,
        TOPLEFT_RUINSBATTLE_BTN_EVENT = MainPanel.CLICK_RUINS_BATTLE,
        TOPLEFT_FACEBOOK_BTN_EVENT = MainPanel.CLICK_FACEBOOK,
        TOP_LEFT_BIND_PHONE_BTN_EVENT = MainPanel.CLICK_BINDPHONE,
        TOP_LEFT_OTHERTASK_BTN_EVENT = MainPanel.CLICK_OTHERTASK,
        TOPLEFT_MAYA_BTN_EVENT = MainPanel.CLICK_AMERICA_TREASURE,
        TOPLEFT_INCA_BTN_EVENT = MainPanel.CLICK_OCEANIA_TREASURE,
        TOPLEFT_BLUEDIAMOND_BTN_EVENT = MainPanel.CLICK_Blue_Diamond,
        TOPLEFT_QQWELFARE_BTN_EVENT = MainPanel.CLICK_QQ_Welfare,
        TOP_LEFT_QQ_INTRODUCTION_BTN_EVENT = MainPanel.CLICK_INTRADUCTION,
    }
}

/*
 * Message box button layouts, numbered 0 to 2 by position.
 */
namespace Civilization.GameLogic.UI
{
    public enum MessageBoxType
    {
        OK,
        OK_CANCEL,
        OK1_OK2_CANCEL,  //多个按钮
    }
}

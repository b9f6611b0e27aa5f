/*
 * Head-frame actions numbered 0 to 2, with Buy as the default value.
 */
namespace Civilization.GameLogic.UI
{
    public enum HeadFrameMsgEnum
    {
        Buy = 0,
        Unuse = 1,
        Use = 2,
    }
}

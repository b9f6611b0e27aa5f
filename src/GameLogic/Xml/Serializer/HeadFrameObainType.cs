/*
 * Ways a head frame can be obtained, numbered 0 to 2, with Unconditional as the default.
 */
using Civilization.GameLogic.Utils;
using System.Xml;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Tools;
namespace Civilization.GameLogic.Xml.Serializer
{
    public enum HeadFrameObainType
    {
        Unconditional = 0,         // 无条件
        Buy = 1,    // 购买
        UseItem = 2,         // 使用道具
    }
}

/*
 * Six soldier subclasses numbered 1 to 6 in groups of three, two and one, with None as zero.
 */
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Tools;

namespace Civilization.GameLogic.Xml.Serializer
{
    public enum SoldierSubClassEnum
    {
        None = 0,

        // Big Infantry
        Footman = 1,
        Lancer = 2,
        Warrior = 3,

        // Big Cavalry
        LightCavalry = 4,
        HeavyCavalry = 5,

        // Big Jouster
        Archer = 6,
    }
}

/*
 * Extends ArmyObject with a GameObject property that only this class can set; the shown
 * constructor leaves it null.
 */
using UnityEngine;
using Civilization.Launch;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Scene.World
{
    /// <summary>
    /// 绘制的军队
    /// </summary>
    public class DrawArmyObject : ArmyObject
    {
        /// <summary>
        /// 军队对象承载的gameobject
        /// </summary>
        public GameObject gameObject { get; private set; }

        public DrawArmyObject() : base()
        { }
    }
}

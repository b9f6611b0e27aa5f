/*
 * Shared game constants: scene names, preset vectors and rotations, and two enums for direction
 * and soldier type.
 */
using Civilization.Launch.Scene.Fight;
using UnityEngine;

namespace Civilization.Launch.Define
{
    public class GameDefine
    {
        public const string MainCity = "MainCity";
        public const string Battle = "Battle";
        public const string WorldMap = "WorldMap";
        public const string Main = "Main";

        /// <summary>
        /// 一些常用的Vector3
        /// </summary>
        public static readonly Vector3 VECOTR3_MAX = new Vector3(99999, 99999, 99999);
        /// <summary>
        /// Static readonly fields are built once and shared. Vector3, Vector2 and Quaternion are
        /// structs, so readers receive copies.
        /// </summary>
        public static readonly Vector2 VECTOR2_MAX = new Vector2(99999, 99999);
        public static readonly Vector3 VECTOR3_ZERO = Vector3.zero;
        public static readonly ActorPos ACTOR_POS_ZERO = new ActorPos(Vector3.zero);
        /// <summary>
        /// A 180-degree turn about the Y axis, alongside a zero rotation.
        /// </summary>
        public static readonly Quaternion QUATERNION_180 = Quaternion.Euler(0, 180, 0);
        public static readonly Quaternion QUATERNION_0 = Quaternion.Euler(0, 0, 0);
        /// <summary>
        /// NULL (-1) means no direction. The values 0 to 15 are explicit, so reordering the names
        /// does not change the stored numbers.
        /// </summary>
        public enum Direction
        {
            NULL = -1,
            Up = 0,
            Down = 1,
            Left = 2,
            Right = 3,
            Up_Left = 4,
            Up_Right = 5,
            Down_Left = 6,
            Down_Right = 7,
            Right_UP_Right = 8,
            Right_Down_Right = 9,
            Up_Up_Right = 10,
            Up_Up_Left = 11,
            Left_Up_Left = 12,
            Left_Down_Left = 13,
            Down_Down_Left = 14,
            Down_Down_Right = 15
        }

        /// <summary>
        /// The values jump from 2 to 10 and are explicit, so new members must not reuse 0, 1, 2, 10
        /// or 11.
        /// </summary>
        public enum SoldierType
        {
            SOLDIER_TYPE_FOOTMAN = 0,
            SOLDIER_TYPE_RIDER = 1,
            SOLDIER_TYPE_ARCHER = 2,
            SOLDIER_TYPE_LANCER = 10,
            SOLDIER_TYPE_LENG = 11
        }
    }
}

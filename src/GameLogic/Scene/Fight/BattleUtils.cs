/*
 * Static settings and helpers for the battle scene: which side a camp is drawn on, the mapping of
 * logical coordinates to on-screen position and scale, and the splitting of parameter strings.
 * Position and scale both go through TransformRate, which narrows x according to depth within
 * BattleBounds. When the BattleOverview45 setting is on, that rate is also divided by a factor
 * chosen from the screen's aspect ratio, and TransformShowPos rotates the result by
 * BattleRotationAngle. BattleBounds is a shared static, so it must be set before these conversions
 * give meaningful results.
 */
using Civilization.Launch.Define;
using Civilization.Launch.Event;
using System;
using UnityEngine;

namespace Civilization.GameLogic.Scene.Fight
{
    /// <summary>
    /// 战场的工具
    /// </summary>
    public class BattleUtils
    {
        /// <summary>
        /// 视角角度
        /// </summary>
        public static float angle = 45.3f;
        /// <summary>
        /// 地图上兵种之间的修改系数
        /// </summary>
        public static float scaleValue = 1.35f;
        /// <summary>
        /// 兵种模型的缩放 
        /// - 这里要改战斗的视角
        /// </summary>
        public static Vector2 modelScale = new Vector2(1.6f, 0.75f);
        /// <summary>
        /// 战斗场景内战斗时间的流速
        /// </summary>
        public static float RealFightDeltaTime = 1f;
        /// <summary>
        /// 战斗场景坐标系的地图尺寸 , x 表示整个地图的宽度 , y 表示整个地图的高度
        /// </summary>
        public static Bounds BattleBounds;

        /// <summary>
        /// 战斗场景初始化时加载的尺寸
        /// </summary>
        public static Vector2 size = new Vector2(0.5f, 1f);
        static Vector3 transformPos = Vector3.one;
        const float Offset = 0f;
        /// <summary>
        /// 战斗偏角
        /// </summary>
        public static float BattleRotationAngle
        {
            get
            {
                // 40 when BattleOverview45 is on, otherwise 0; TransformShowPos only applies it
                // when the setting is on.
                if (API.Setting.BattleOverview45)
                {
                    return 40f;
                }
                else
                {
                    return 0f;
                }
            }
        }

        public static Direction GetBattleDiretion(ShowAttack showAttack, BATTLE_CAMP camp)
        {
            // In the Attack view the attacker is left/blue and any other camp is right/red; in
            // every other view the defender is left and any other camp is right, so a camp swaps
            // sides between views.
            if (showAttack == ShowAttack.Attack)
            {
                if (camp == BATTLE_CAMP.ATTACK)
                {
                    return Direction.Left_Blue;
                }
                else
                {
                    return Direction.Right_Red;
                }
            }
            else  //反过来的时候全部取反
            {
                if (camp == BATTLE_CAMP.DEFENSE)
                {
                    return Direction.Left_Blue;
                }
                else
                {
                    return Direction.Right_Red;
                }
            }

        }

        /// <summary>
        /// 通过逻辑坐标计算显示坐标
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="showPos"></param>
        public static Vector3 TransformShowPos(Vector3 pos, int coefficient, ref Vector3 showPos)
        {
            if (API.Setting.BattleOverview45)
            {
                // Example: pos (10, 0, 4) with rate 0.5 and coefficient 1 gives x = 10 × 0.5 × 1.6
                // = 8, y = 4 × 0.75 = 3 and z = 0.04, so logical z sets both height and a small
                // depth.
                float rate = TransformRate(pos);  //获取转换系数       
                showPos.x = pos.x * rate * modelScale.x * coefficient;
                showPos.y = pos.z * modelScale.y;
                showPos.z = pos.z * 0.01f;
                // Rotates about the origin around the z axis, so the whole layout tilts in the
                // screen plane.
                showPos = RotateRound(showPos, Vector3.zero, new Vector3(0f, 0f, 1f), BattleRotationAngle);
                return showPos;
            }
            else
            {
                // The same mapping without rotation; both branches write into showPos and also
                // return it.
                float rate = TransformRate(pos);  //获取转换系数       
                showPos.x = pos.x * rate * modelScale.x * coefficient;
                showPos.y = pos.z * modelScale.y;
                showPos.z = pos.z * 0.01f;
                return showPos;
            }
        }

        /// <summary>    
        /// 绕任意点旋转 
        /// </summary>
        /// <param name="position">旋转点</param>  
        /// <param name="center">旋转中心</param>   
        /// <param name="axis">Vector3.forward是顺时针 , Vector3.back是逆时针</param>        
        /// <param name="angle">旋转角度</param>   
        /// <returns>旋转后的坐标点</returns>     
        public static Vector3 RotateRound(Vector3 position, Vector3 center, Vector3 axis, float angle)
        {
            // The offset from center is rotated and then moved back; for example, (1, 0, 0) about
            // (0, 0, 1) by 90 becomes (0, 1, 0).
            return Quaternion.AngleAxis(angle, axis) * (position - center) + center;
        }

        /// <summary>
        /// 通过逻辑坐标计算显示大小
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="scale"></param>
        public static void TransformShowScale(Vector3 pos, ref Vector3 scale)
        {
            // The result is clamped to [size.x, size.y] = [0.5, 1]: a rate of 1 gives 1.35, capped
            // to 1; a rate of 0.3 gives 0.405, raised to 0.5.
            float scaleFloat = TransformRate(pos) * BattleUtils.scaleValue;
            float scaleFloat2 = Mathf.Min(scaleFloat, size.y);
            float scaleFloat3 = Mathf.Max(scaleFloat2, size.x);
            scale = Vector3.one * scaleFloat3;
        }

        /// <summary>
        /// 转坐标系数
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public static float TransformRate(Vector3 pos)
        {
            float screenRate = (float)Screen.width / (float)Screen.height;
            if (API.Setting.BattleOverview45)
            {
                // addZ measures depth from the bounds' top edge, and twice distance is removed
                // from the full width. Example: a width of 20 and a distance of 5 give (20 − 10) /
                // 20 = 0.5; addZ of 0 gives 1.
                float addZ = pos.z + BattleBounds.max.y;
                float distance = addZ / (Mathf.Tan(BattleUtils.angle)); //最大偏移值
                float transformRate = (BattleBounds.size.x - distance * 2) / (BattleBounds.size.x);

                // Divisors by aspect ratio: 1.5 from 1.6 upward, 1.7 from 1.3, 1.8 from 1, and 2
                // below that. A 1920×1080 screen (about 1.78) turns a rate of 1 into about 0.667.
                if (screenRate >= 2f)
                {
                    transformRate /= 1.5f;
                }
                else if (screenRate >= 1.6)
                {
                    transformRate /= 1.5f;
                }
                else if (screenRate >= 1.3)
                {
                    transformRate /= 1.7f;
                }
                else if (screenRate >= 1f)
                {
                    transformRate /= 1.8f;
                }
                else
                {
                    transformRate /= 2f;
                }
                return transformRate;
            }
            else
            {
                // Same depth formula, with no aspect-ratio divisor.
                float addZ = pos.z + BattleBounds.max.y;
                float distance = addZ / (Mathf.Tan(BattleUtils.angle)); //最大偏移值
                float transformRate = (BattleBounds.size.x - distance * 2) / (BattleBounds.size.x);
                return transformRate;
            }
        }

        /// <summary>
        /// 解析战斗参数
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static string[] ResolveBattleParam(string param)
        {
            // Splits on '|' with empty entries removed, e.g. "a||b|" gives ["a", "b"]; null or
            // empty input returns an empty array, never null.
            if (!string.IsNullOrEmpty(param))
            {
                string[] args = API.StringHelper.Split(param, '|', StringSplitOptions.RemoveEmptyEntries);
                return args;
            }
            return new string[0];
        }

    }
}

using System.Collections.Generic;
using Civilization.Launch.Define;
using UnityEngine;

namespace Civilization.Launch.Tools
{
    /// <summary>
    /// Tile coordinates packed two to a 32-bit value (x in the high half, y in the low half, as the
    /// server sends them), and the angles and facings between two map points (degrees counted
    /// from the right, counter-clockwise, y up).
    /// </summary>
    public static class MathTools
    {
        public static uint SpellInt(ushort x, ushort y)
        {
            return ((uint)x << 16) | y;
        }

        public static void SplitShort(uint value, out ushort x, out ushort y)
        {
            x = (ushort)(value >> 16);
            y = (ushort)(value & 0xFFFF);
        }

        public static void SplitShort(uint value, ref Vector2Int pos)
        {
            pos.x = (int)(value >> 16);
            pos.y = (int)(value & 0xFFFF);
        }

        /// <summary>
        /// The angle from cPos to tPos, from -180 to 180.
        /// </summary>
        public static float GetAngle(Vector2 cPos, Vector2 tPos)
        {
            return Mathf.Atan2(tPos.y - cPos.y, tPos.x - cPos.x) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Left or right of cPos; a target straight above or below counts as right.
        /// </summary>
        public static GameDefine.Direction Get2Direction(Vector2 cPos, Vector2 tPos)
        {
            return tPos.x < cPos.x ? GameDefine.Direction.Left : GameDefine.Direction.Right;
        }

        /// <summary>
        /// The side of the larger offset; equal offsets go to left or right.
        /// </summary>
        public static GameDefine.Direction Get4Direction(Vector2 cPos, Vector2 tPos)
        {
            float dx = tPos.x - cPos.x;
            float dy = tPos.y - cPos.y;
            if (Mathf.Abs(dy) > Mathf.Abs(dx))
            {
                return dy > 0 ? GameDefine.Direction.Up : GameDefine.Direction.Down;
            }
            return dx < 0 ? GameDefine.Direction.Left : GameDefine.Direction.Right;
        }

        public static GameDefine.Direction Get8Direction(Vector2 cPos, Vector2 tPos)
        {
            return GetAnimationNormalByPos(cPos, tPos, 45f);
        }

        /// <summary>
        /// The nearest of the eight basic facings: sectors of the given width centred on right,
        /// up-right, up and so on round.
        /// </summary>
        public static GameDefine.Direction GetAnimationNormalByPos(Vector2 sPos, Vector2 ePos, float sector = 45f)
        {
            float angle = GetAngle(sPos, ePos);
            if (angle < 0)
            {
                angle += 360f;
            }
            int index = Mathf.FloorToInt((angle + sector * 0.5f) / sector) % 8;
            switch (index)
            {
                case 0: return GameDefine.Direction.Right;
                case 1: return GameDefine.Direction.Up_Right;
                case 2: return GameDefine.Direction.Up;
                case 3: return GameDefine.Direction.Up_Left;
                case 4: return GameDefine.Direction.Left;
                case 5: return GameDefine.Direction.Down_Left;
                case 6: return GameDefine.Direction.Down;
                default: return GameDefine.Direction.Down_Right;
            }
        }

        /// <summary>
        /// The nearest of the sixteen running facings, in sectors of 22.5 degrees.
        /// </summary>
        public static GameDefine.Direction GetAnimationRunByPos(Vector2 sPos, Vector2 ePos)
        {
            float angle = GetAngle(sPos, ePos);
            if (angle < 0)
            {
                angle += 360f;
            }
            int index = Mathf.FloorToInt((angle + 11.25f) / 22.5f) % 16;
            switch (index)
            {
                case 0: return GameDefine.Direction.Right;
                case 1: return GameDefine.Direction.Right_UP_Right;
                case 2: return GameDefine.Direction.Up_Right;
                case 3: return GameDefine.Direction.Up_Up_Right;
                case 4: return GameDefine.Direction.Up;
                case 5: return GameDefine.Direction.Up_Up_Left;
                case 6: return GameDefine.Direction.Up_Left;
                case 7: return GameDefine.Direction.Left_Up_Left;
                case 8: return GameDefine.Direction.Left;
                case 9: return GameDefine.Direction.Left_Down_Left;
                case 10: return GameDefine.Direction.Down_Left;
                case 11: return GameDefine.Direction.Down_Down_Left;
                case 12: return GameDefine.Direction.Down;
                case 13: return GameDefine.Direction.Down_Down_Right;
                case 14: return GameDefine.Direction.Down_Right;
                default: return GameDefine.Direction.Right_Down_Right;
            }
        }

        /// <summary>
        /// The point distance along the way from vStart towards vEnd.
        /// </summary>
        public static Vector2 GetBetweenPoint(Vector2 vStart, Vector2 vEnd, float distance)
        {
            Vector2 way = vEnd - vStart;
            if (way.sqrMagnitude <= 0f)
            {
                return vStart;
            }
            return vStart + way.normalized * distance;
        }

        /// <summary>
        /// The largest value of the list; 0 for an empty list.
        /// </summary>
        public static int GetBiggerInt(List<int> values)
        {
            int bigger = 0;
            for (int i = 0; i < values.Count; i++)
            {
                if (i == 0 || values[i] > bigger)
                {
                    bigger = values[i];
                }
            }
            return bigger;
        }
    }
}

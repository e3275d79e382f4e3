/*
 * Two helpers for 2D screen geometry: the angle in degrees from one point toward another, and a
 * shift of screen coordinates so that the screen centre becomes the origin.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.System.Tools
{
    public class ExtensionVectorMath
    {
        /// <summary>
        /// Расчитывает угол между началом и точкой
        /// </summary>
        /// <param name="startPosition"></param>
        /// <param name="targetPosition"></param>
        /// <returns></returns>
        public float GetLineDirection(Vector2 startPosition, Vector2 targetPosition)
        {
            var a = startPosition;
            var b = targetPosition;
            // c is the corner at the target's x and the start's y, which makes a right triangle
            // a-c-b with its right angle at c.
            var c = new Vector2(b.x, a.y);

            float result = 0f;

            // расчет угла между стороной a и гипотенузой с
            var YBC = a.y - b.y;
            var XBC = b.x - a.x;
            var YAC = a.y - c.y;
            var XAC = c.x - a.x;

            // Horizontal and vertical lines are handled first. The general formula divides by (b.x
            // - a.x) squared, which is zero for a vertical line. Identical points fall into this
            // first branch and give 0.
            if (Math.Abs(a.y - b.y) < Mathf.Epsilon)
            {
                result = a.x > b.x ? 180 : 0;
            }
            else if (Math.Abs(a.x - b.x) < Mathf.Epsilon)
            {
                result = a.y > b.y ? 270 : 90;
            }
            else
            {
                // Because YAC is zero, this reduces to atan((b.y - a.y) / (b.x - a.x)) in degrees.
                // For example, a=(0,0) and b=(2,1) give about 26.57.
                result = -Mathf.Atan((YBC * XAC - YAC * XBC) / (YBC * YAC + XBC * XAC)) * 180f / Mathf.PI;

                // Atan only covers -90 to 90, so the two left-hand quadrants are shifted. For
                // a=(0,0) and b=(-1,-1), 45 becomes 225. For b=(-1,1), -45 becomes -225, which is
                // the same direction as 135, so results are not all in one range.
                if (a.y > b.y && a.x > b.x)
                {
                    result += 180;
                }
                if (a.x > b.x && a.y < b.y)
                {
                    result -= 180;
                }
            }

            return result;
        }

        /// <summary>
        /// Позиция на холсте
        /// (0,0) в центре канваса
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Vector2 ScreenToCanvasPoint(Vector2 value)
        {
            // Screen.width / 2 is integer division, so an odd width of 801 puts the centre at 400.
            return new Vector2(value.x - Screen.width / 2, value.y - Screen.height / 2);
        }
    }
}

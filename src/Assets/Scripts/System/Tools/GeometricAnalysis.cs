using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.System.Tools
{
    public class GeometricAnalysis
    {
        /// <summary>
        /// Определяет нахождение <paramref name="point"/> внутри полигона (<paramref name="path"/>)
        /// </summary>
        /// <param name="point"></param>
        /// <param name="path">вершины полигона должны быть представлены списком против часовой стрелки</param>
        /// <returns></returns>
        public bool IsInside(Vector2 point, Vector2[] path)
        {
            // begin ends up as the largest x of the polygon and the point, end as the smallest x
            // of the polygon. Only begin is used, as the far end of the ray, so a point to the
            // right of the polygon casts an empty ray.
            float begin = point.x;
            float end = float.MaxValue;
            for (int i = 0; i < path.Length; i++)
            {
                if (path[i].x > begin)
                    begin = path[i].x;

                if (path[i].x < end)
                    end = path[i].x;
            }

            List<float> crosses = new List<float>();
            float x;
            for (int i = 0; i < path.Length - 1; i++)
            {
                if (CrossDetect(point.x, begin, point.y, path[i], path[i + 1], out x))
                    crosses.Add(x);
            }
            if (CrossDetect(point.x, begin, point.y, path[path.Length - 1], path[0], out x))
                crosses.Add(x);

            if (crosses.Count % 2 == 0)
                return false;

            return true;
        }

        public bool CrossDetect(float begin, float end, float y, Vector2 pA, Vector2 pB, out float x)
        {
            return CrossDetect(begin, end, y, pA.x, pA.y, pB.x, pB.y, out x);
        }

        /// <summary>
        /// Returns true only if y lies within the segment's y span and the crossing x lies between
        /// begin and end. Both bounds are inclusive and may come in either order.
        /// </summary>
        public bool CrossDetect(float begin, float end, float y, float pAx, float pAy, float pBx, float pBy, out float x)
        {
            // The endpoints are swapped so that pAy is the lower one, which the span test relies
            // on.
            if (pAy > pBy)
            {
                float temp = pAx;
                pAx = pBx;
                pBx = temp;
                temp = pAy;
                pAy = pBy;
                pBy = temp;
            }

            float yis = y;
            // coef is the inverse slope dx/dy, so a vertical edge gives 0. A horizontal edge
            // divides by zero, making xis NaN, so it never counts. Example: A(0,0), B(2,4), y=2
            // gives coef 0.5, d 0, x 1.
            float coef = (pAx - pBx) / (pAy - pBy);
            float d = pAx - coef * pAy;
            float xis = coef * yis + d;

            // The lower end is inclusive and the upper end exclusive, so a ray passing exactly
            // through a vertex is counted once when the edges meeting there lie on opposite sides.
            if (pAy <= yis && pBy > yis && Mathf.Min(begin, end) <= xis && Mathf.Max(begin, end) >= xis)
            {
                x = xis;
                return true;
            }

            x = 0;
            return false;
        }

        /// <summary>
        /// Intersects the two infinite lines, then keeps the point if the segments cross, or if it
        /// lies on both segments under BelongTo's exact float comparisons (a touch at an end).
        /// Parallel lines make both denominators zero.
        /// </summary>
        public bool IsCrossed(Vector2 Abegin, Vector2 Aend, Vector2 Bbegin, Vector2 Bend, out Vector2 cross)
        {
            float Ax = Abegin.x;
            float Ay = Abegin.y;
            float Anx = Aend.x - Abegin.x;
            float Any = Aend.y - Abegin.y;

            float Bx = Bbegin.x;
            float By = Bbegin.y;
            float Bnx = Bend.x - Bbegin.x;
            float Bny = Bend.y - Bbegin.y;

            float CrossX = (Ax * Any * Bnx - Bx * Bny * Anx - Ay * Anx * Bnx + By * Anx * Bnx) / (Any * Bnx - Bny * Anx);
            float CrossY = (Ay * Anx * Bny - By * Bnx * Any - Ax * Any * Bny + Bx * Any * Bny) / (Anx * Bny - Bnx * Any);

            cross = new Vector2(CrossX, CrossY);

            return IsCrossed(Abegin, Aend, Bbegin, Bend) || BelongTo(Abegin, Aend, cross) && BelongTo(Bbegin, Bend, cross);
        }

        /// <summary>
        /// The same intersection without the segment test. Parallel or coincident lines give
        /// infinite or NaN components.
        /// </summary>
        public Vector2 Intersect(Vector2 Abegin, Vector2 Aend, Vector2 Bbegin, Vector2 Bend)
        {
            float Ax = Abegin.x;
            float Ay = Abegin.y;
            float Anx = Aend.x - Abegin.x;
            float Any = Aend.y - Abegin.y;

            float Bx = Bbegin.x;
            float By = Bbegin.y;
            float Bnx = Bend.x - Bbegin.x;
            float Bny = Bend.y - Bbegin.y;

            float CrossX = (Ax * Any * Bnx - Bx * Bny * Anx - Ay * Anx * Bnx + By * Anx * Bnx) / (Any * Bnx - Bny * Anx);
            float CrossY = (Ay * Anx * Bny - By * Bnx * Any - Ax * Any * Bny + Bx * Any * Bny) / (Anx * Bny - Bnx * Any);

            return new Vector2(CrossX, CrossY);
        }

        /// <summary>
        /// Each segment's endpoints must lie strictly on opposite sides of the other's line. A
        /// product of zero returns false, so touching at an endpoint or collinear overlap does not
        /// count.
        /// </summary>
        public bool IsCrossed(Vector2 start1, Vector2 end1, Vector2 start2, Vector2 end2)
        {
            Vector2 vP = end1 - start1;
            Vector2 vQ = end2 - start2;

            float a = -vP.y;

            float b = vP.x;

            float d = -(a * start1.x + b * start1.y);

            float c = -vQ.y;
            float f = vQ.x;
            float e = -(c * start2.x + f * start2.y);

            float crit1 = c * start1.x + f * start1.y + e;
            float crit2 = c * end1.x + f * end1.y + e;

            float crit3 = a * start2.x + b * start2.y + d;
            float crit4 = a * end2.x + b * end2.y + d;

            if (crit1 * crit2 >= 0 || crit3 * crit4 >= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A zero 2D cross product means point lies on the line through the origin along line. This
        /// uses exact equality with no tolerance.
        /// </summary>
        public bool BelongTo(Vector2 line, Vector2 point)
        {
            return point.x * line.y == point.y * line.x;
        }

        public bool BelongTo(Vector2 begin, Vector2 end, Vector2 point)
        {
            return BelongTo(end - begin, point - begin) && InRange(begin.x, end.x, point.x) && InRange(begin.y, end.y, point.y);
        }

        /// <summary>
        /// The two distances add up to the span only when val lies between the borders, in either
        /// order. Example: 1, 3, 2 gives 1+1 == 2.
        /// </summary>
        public bool InRange(float borderA, float borderB, float val)
        {
            return Mathf.Abs(borderB - val) + Mathf.Abs(borderA - val) == Mathf.Abs(borderB - borderA);
        }

        /// <summary>
        /// Only segment[0] and segment[1] are used. c1 &lt;= 0 puts the foot before the start, and
        /// c2 &lt;= c1 puts it past the end. Example: point (1,1) and segment (0,0)-(2,0) give c1
        /// 2, c2 4, b 0.5, distance 1. A zero-length segment gives c1 0 and returns before
        /// dividing.
        /// </summary>
        public float Distance(Vector2 point, Vector2[] segment)
        {
            Vector2 v = segment[1] - segment[0];
            Vector2 w = point - segment[0];
            float c1 = Vector2.Dot(w, v);
            if (c1 <= 0)
                return Vector2.Distance(point, segment[0]);

            float c2 = Vector2.Dot(v, v);
            if (c2 <= c1)
                return Vector2.Distance(point, segment[1]);

            float b = c1 / c2;
            Vector2 Pb = segment[0] + b * v;
            return Vector2.Distance(point, Pb);
        }


        public float Distance(Vector2 point, Vector2 s0, Vector2 s1)
        {
            Vector2 v = s1 - s0;
            Vector2 w = point - s0;
            float c1 = Vector2.Dot(w, v);
            if (c1 <= 0)
                return Vector2.Distance(point, s0);

            float c2 = Vector2.Dot(v, v);
            if (c2 <= c1)
                return Vector2.Distance(point, s1);

            float b = c1 / c2;
            Vector2 Pb = s0 + b * v;
            return Vector2.Distance(point, Pb);
        }
    }
}

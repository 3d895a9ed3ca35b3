/*
 * Simplifies connector point lists through a chain of rules, where each rule's output feeds the
 * next. LineRule drops points that lie on the line through the last kept point and the following
 * point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.Behaviors
{
    internal abstract class BasePointsRule
    {
        private readonly BasePointsRule _next;

        protected BasePointsRule(BasePointsRule next)
        {
            _next = next;
        }

        internal IEnumerable<NPointF> Run(IEnumerable<NPointF> points)
        {
            var collection = RunRule(points);
            return _next == null ? collection : _next.Run(collection);
        }

        protected abstract IEnumerable<NPointF> RunRule(IEnumerable<NPointF> points);
    }

    internal sealed class LineRule : BasePointsRule
    {
        public LineRule(BasePointsRule next = null) : base(next)
        {
        }

        protected override IEnumerable<NPointF> RunRule(IEnumerable<NPointF> connectorPoints)
        {
            var points = connectorPoints.ToList();
            var pointsPerRemove = new List<NPointF>();
            using (var enumerator = points.GetEnumerator())
            {
                // Lists with fewer than three points are returned as they are.
                if (!enumerator.MoveNext())
                {
                    return points;
                }

                var point = enumerator.Current;

                if (!enumerator.MoveNext())
                {
                    return points;
                }

                var otherPoint = enumerator.Current;

                // point is the last kept vertex and otherPoint the candidate. When nextPoint lies
                // on the line point→otherPoint, the candidate is dropped and the anchor stays, so
                // straight runs collapse to their ends. Example: (0,0),(5,0),(10,0),(10,5) becomes
                // (0,0),(10,0),(10,5).
                while (enumerator.MoveNext())
                {
                    var nextPoint = enumerator.Current;
                    if (IsLine(nextPoint, point, otherPoint))
                    {
                        pointsPerRemove.Add(otherPoint);
                        otherPoint = nextPoint;
                    }
                    else
                    {
                        point = otherPoint;
                        otherPoint = nextPoint;
                    }
                }
            }

            foreach (var pointRemove in pointsPerRemove)
            {
                points.Remove(pointRemove);
            }

            return points;
        }

        private static bool IsLine(NPointF pt, NPointF pt1, NPointF pt2)
        {
            // This is the cross product of pt−pt1 and pt2−pt1, which is twice the triangle area;
            // below 1.25 counts as collinear. A candidate pt2 equal to pt1 gives 0, so it is
            // always dropped.
            return Math.Abs((pt.X - pt1.X) * (pt2.Y - pt1.Y) - (pt2.X - pt1.X) * (pt.Y - pt1.Y)) < 1.25f;
        }
    }
}

/*
 * Rewrites a polyline so that its segments run along the axes: each pair of neighbouring points
 * that is neither nearly vertical nor nearly horizontal is replaced by a route through one corner
 * point. Both possible corners are tried together with the segment's previous and next points,
 * each passed through a LineRule, and the shorter result wins. The chosen points replace the pair
 * in the working list, and the walk resumes at the last of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.Behaviors.PointsRules
{
    internal sealed class NormalRule : BasePointsRule
    {
        /// <summary>
        /// Used only by OptimizePoints to process each corner candidate; it has no next rule.
        /// </summary>
        private readonly LineRule _lineRule;

        #region Constructor
        public NormalRule(BasePointsRule next = null)
            : base(next)
        {
            _lineRule = new LineRule(null);
        }
        #endregion


        protected override IEnumerable<NPointF> RunRule(IEnumerable<NPointF> source)
        {
            // The copy is used for neighbour lookups, because targetPoints is spliced while the
            // loop walks it; it is taken again after each splice, so its indices match.
            var sourcePoints = source.ToList();
            var targetPoints = sourcePoints.ToList();

            var index = 0;

            // Each pass handles the pair at index and index + 1, so a list of zero or one points
            // comes back unchanged.
            while (index + 1 < targetPoints.Count)
            {
                var twoPoints = targetPoints.Skip(index).Take(2).ToList();

                var startPoint = twoPoints[0];

                if (twoPoints.Count < 2)
                    break;

                var endPoint = twoPoints[1];

                targetPoints.RemoveRange(index, 2);

                var points = IsNormal(startPoint, endPoint)
                    ? new[] { startPoint, endPoint }
                    : OptimizePoints(startPoint, endPoint, index, sourcePoints);

                var list = points.ToList();
                targetPoints.InsertRange(index, list);
                sourcePoints = targetPoints.ToList();

                // The next pair starts at the last spliced point: a kept pair advances index by
                // one, and a three-point corner route advances it by two. Math.Max stops index
                // from dropping below zero when an empty result is spliced at position 0.
                index = Math.Max(index + list.Count - 1, 0);
            }

            return targetPoints;
        }

        private IEnumerable<NPointF> OptimizePoints(
            NPointF pt1,
            NPointF pt2,
            int index,
            ICollection<NPointF> sourcePoints)
        {
            // At index 0 the segment has no previous point.
            var prepreviousPoints = sourcePoints.Skip(index - 1).Take(index > 0 ? 1 : 0).ToList();
            var nextPoints = sourcePoints.Skip(index + 2).Take(1).ToList();

            // This candidate keeps pt1's X and takes pt2's Y for the corner, so it moves
            // vertically first; points2 moves horizontally first.
            var points1 = _lineRule.Run(
                    prepreviousPoints
                    .Concat(new[]
                    {
                    pt1,
                    new NPointF(pt1.X, pt2.Y),
                    pt2
                    })
                    .Concat(nextPoints))
                    .ToArray();

            var points2 = _lineRule.Run(
                    prepreviousPoints
                        .Concat(new[]
                        {
                        pt1,
                        new NPointF(pt2.X, pt1.Y),
                        pt2
                        })
                        .Concat(nextPoints))
                        .ToArray();

            // On a tie the second, horizontal-first candidate wins.
            IEnumerable<NPointF> target = points1.Length < points2.Length
                ? points1
                : points2;

            // The neighbours were added only as context, so one point is dropped from each end
            // that had one before the result is spliced.
            if (prepreviousPoints.Count > 0)
                target = target.Skip(1);

            if (nextPoints.Count > 0)
                target = target.Take(target.Count() - 1);

            return target;
        }

        private static bool IsNormal(NPointF pt1, NPointF pt2)
        {
            // A segment counts as axis-aligned when X or Y differ by less than 1.25: (0,0)-(1,10)
            // passes on X, while (0,0)-(3,4) gets a corner.
            return Math.Abs(pt1.X - pt2.X) < 1.25f || Math.Abs(pt1.Y - pt2.Y) < 1.25f;
        }
    }
}

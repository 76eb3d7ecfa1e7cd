/*
 * Validates and searches screen positions on a logical grid that runs from 27 to 107 across and
 * from 12.5 to 42.5 down, with the anchor display centred at 67, 27.5. A layout is accepted when
 * it has at most four extra rectangles, each stays inside the grid, each is at least 0.5 units
 * from the anchor and from the others on some axis, and each reaches the anchor through a chain of
 * snap-adjacent neighbours. The placement search walks candidate centres along a host's sides in
 * 0.5 steps, and TryFindNearest keeps the closest candidate that passes a validity predicate.
 * Comparisons allow a 0.000001 tolerance for floating-point drift.
 */
using System;
using System.Collections.Generic;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    internal static class CustomLayoutGeometry
    {
        /// <summary>
        /// The grid is 80 units wide and 30 tall; LayoutCenterX and LayoutCenterY are its midpoint,
        /// (27+107)/2 and (12.5+42.5)/2.
        /// </summary>
        internal const double GridLeft = 27;
        internal const double GridRight = 107;
        internal const double GridTop = 12.5;
        internal const double GridBottom = 42.5;
        internal const double LayoutCenterX = 67;
        internal const double LayoutCenterY = 27.5;
        /// <summary>
        /// Neighbouring rectangles sit exactly this far apart; anything closer on both axes counts
        /// as overlapping.
        /// </summary>
        internal const double LogicalGap = 0.5;
        internal const double SnapStep = 0.5;
        /// <summary>
        /// This limit counts only the rectangles passed to IsLayoutValid; the anchor is not
        /// included.
        /// </summary>
        internal const int MaxVirtualScreens = 4;
        private const double Epsilon = 0.000001;

        internal static readonly CustomLayoutSide[] AllSides =
            new CustomLayoutSide[] { CustomLayoutSide.Up, CustomLayoutSide.Down, CustomLayoutSide.Left, CustomLayoutSide.Right };

        internal static CustomLayoutRect CreateAnchorRect(double ratioWidth, double ratioHeight)
        {
            return CustomLayoutRect.FromCenter(LayoutCenterX, LayoutCenterY, ratioWidth, ratioHeight);
        }

        /// <summary>
        /// Edges that lie exactly on the grid border pass; the tolerance absorbs rounding from
        /// centre-plus-half-size arithmetic.
        /// </summary>
        internal static bool IsInsideBounds(CustomLayoutRect rect)
        {
            return rect.Left >= GridLeft - Epsilon
                && rect.Right <= GridRight + Epsilon
                && rect.Top >= GridTop - Epsilon
                && rect.Bottom <= GridBottom + Epsilon;
        }

        /// <summary>
        /// Each gap is negative while the spans overlap on that axis, so a larger gap of at least
        /// 0.5 means a clear gap on one axis. Example: spans 59..75 and 75.5..91 give a horizontal
        /// gap of 0.5, which counts as separated whatever the vertical positions.
        /// </summary>
        internal static bool IsSeparated(CustomLayoutRect first, CustomLayoutRect second)
        {
            return Math.Max(GetHorizontalGap(first, second), GetVerticalGap(first, second)) >= (LogicalGap - Epsilon);
        }

        internal static bool IsSnapAdjacent(CustomLayoutRect first, CustomLayoutRect second)
        {
            return GetSnapAdjacencyLength(first, second) > 0;
        }

        /// <summary>
        /// Returns the length of the shared edge when the two rectangles sit exactly one gap apart
        /// on one axis and truly overlap on the other; corner contact or a wider gap gives 0.
        /// Example: 59..75 beside 75.5..91, with vertical spans 23..32 and 27..36, gives 32 - 27 =
        /// 5.
        /// </summary>
        internal static double GetSnapAdjacencyLength(CustomLayoutRect first, CustomLayoutRect second)
        {
            double horizontalGap = GetHorizontalGap(first, second);
            double verticalGap = GetVerticalGap(first, second);

            if (Math.Abs(horizontalGap - LogicalGap) <= Epsilon && verticalGap < -Epsilon)
            {
                return GetVerticalOverlap(first, second);
            }

            if (Math.Abs(verticalGap - LogicalGap) <= Epsilon && horizontalGap < -Epsilon)
            {
                return GetHorizontalOverlap(first, second);
            }

            return 0;
        }

        /// <summary>
        /// A breadth-first walk from the anchor across snap adjacency. Each rectangle is marked
        /// when first reached and is enqueued only once, so the loop always ends. The anchor is not
        /// in rects. The returned flags line up with rects by index, and an empty list gives an
        /// empty array.
        /// </summary>
        internal static bool[] GetAnchorConnectedFlags(CustomLayoutRect anchor, IList<CustomLayoutRect> rects)
        {
            var connected = new bool[rects.Count];
            var queue = new Queue<CustomLayoutRect>();
            queue.Enqueue(anchor);

            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                for (int candidateIndex = 0; candidateIndex < rects.Count; candidateIndex++)
                {
                    if (connected[candidateIndex] || !IsSnapAdjacent(current, rects[candidateIndex]))
                    {
                        continue;
                    }

                    connected[candidateIndex] = true;
                    queue.Enqueue(rects[candidateIndex]);
                }
            }

            return connected;
        }

        /// <summary>
        /// An empty list is valid. The anchor itself is not checked against the grid; only the
        /// other rectangles are checked, against the grid and against the anchor.
        /// </summary>
        internal static bool IsLayoutValid(CustomLayoutRect anchor, IList<CustomLayoutRect> rects)
        {
            if (rects.Count > MaxVirtualScreens)
            {
                return false;
            }

            for (int index = 0; index < rects.Count; index++)
            {
                if (!IsInsideBounds(rects[index]) || !IsSeparated(rects[index], anchor))
                {
                    return false;
                }

                // Starting at index + 1 tests each unordered pair once.
                for (int previous = index + 1; previous < rects.Count; previous++)
                {
                    if (!IsSeparated(rects[index], rects[previous]))
                    {
                        return false;
                    }
                }
            }

            // Separation alone is not enough: a rectangle set apart from the group fails here
            // because it cannot be reached from the anchor.
            var connected = GetAnchorConnectedFlags(anchor, rects);
            foreach (bool isConnected in connected)
            {
                if (!isConnected)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A lighter check than IsLayoutValid for adding one rectangle. The candidate must fit the
        /// grid, be separated from the anchor and from every rectangle in others, and be
        /// snap-adjacent to the anchor or to at least one of others. It does not check whether
        /// others are themselves connected.
        /// </summary>
        internal static bool IsPlacementValid(CustomLayoutRect candidate, CustomLayoutRect anchor, IList<CustomLayoutRect> others)
        {
            if (!IsInsideBounds(candidate) || !IsSeparated(candidate, anchor))
            {
                return false;
            }

            // The anchor is connected by construction. This checks the candidate's relation to other attached screens.
            bool connected = IsSnapAdjacent(candidate, anchor);
            foreach (var other in others)
            {
                if (!IsSeparated(candidate, other))
                {
                    return false;
                }
                if (!connected && IsSnapAdjacent(candidate, other))
                {
                    connected = true;
                }
            }

            return connected;
        }

        /// <summary>
        /// Yields candidate centres for a width by height rectangle placed one gap beyond the given
        /// side of host. The fixed coordinate puts the candidate's near edge exactly LogicalGap
        /// from the host's edge. The sliding coordinate runs on the 0.5 grid over each centre whose
        /// span strictly overlaps the host's span, so corner-only contact is excluded. Bounds and
        /// collisions are not checked here.
        /// </summary>
        internal static IEnumerable<CustomLayoutCenter> EnumerateSidePlacements(
            CustomLayoutRect host,
            CustomLayoutSide side,
            double width,
            double height)
        {
            bool isHorizontalSide = side == CustomLayoutSide.Left || side == CustomLayoutSide.Right;
            double fixedValue;
            double slideMin;
            double slideMaxExclusive;

            if (isHorizontalSide)
            {
                fixedValue = side == CustomLayoutSide.Right
                    ? host.Right + LogicalGap + width / 2
                    : host.Left - LogicalGap - width / 2;
                // Example: a host with top 23 and bottom 32 and a candidate of height 9 give the
                // open range 18.5..36.5, so the loop produces centres 19.0 through 36.0.
                slideMin = host.Top - height / 2;
                slideMaxExclusive = host.Bottom + height / 2;
            }
            else
            {
                fixedValue = side == CustomLayoutSide.Down
                    ? host.Bottom + LogicalGap + height / 2
                    : host.Top - LogicalGap - height / 2;
                slideMin = host.Left - width / 2;
                slideMaxExclusive = host.Right + width / 2;
            }

            // Adding 0.5 repeatedly is exact in binary floating point, so the values stay on the
            // grid without drift.
            for (double slide = FirstGridValueAbove(slideMin);
                 slide < slideMaxExclusive - Epsilon;
                 slide += SnapStep)
            {
                yield return isHorizontalSide
                    ? new CustomLayoutCenter(fixedValue, slide)
                    : new CustomLayoutCenter(slide, fixedValue);
            }
        }

        /// <summary>
        /// Looks for a placement on one side of host that still covers the host's centre line, and
        /// picks the valid one closest to that centre. Returns false, with placement at (0, 0),
        /// when no candidate passes IsPlacementValid.
        /// </summary>
        internal static bool TryFindSidePlacement(
            CustomLayoutRect host,
            CustomLayoutSide side,
            double width,
            double height,
            CustomLayoutRect anchor,
            IList<CustomLayoutRect> others,
            out CustomLayoutCenter placement)
        {
            bool isHorizontalSide = side == CustomLayoutSide.Left || side == CustomLayoutSide.Right;
            double preferred = isHorizontalSide ? host.CenterY : host.CenterX;
            // Half the candidate's size along the sliding axis; a centre farther than this from
            // the host's centre would leave that centre line uncovered. Example: a host centre Y
            // of 27.5 and a candidate height of 9 keep only Y strictly between 23 and 32.
            double reach = (isHorizontalSide ? height : width) / 2;

            return TryFindNearest(
                EnumerateCenteredSidePlacements(host, side, width, height, preferred, reach, isHorizontalSide),
                width,
                height,
                candidate => IsPlacementValid(candidate, anchor, others),
                candidate => Math.Abs((isHorizontalSide ? candidate.Y : candidate.X) - preferred),
                out placement);
        }

        private static IEnumerable<CustomLayoutCenter> EnumerateCenteredSidePlacements(
            CustomLayoutRect host,
            CustomLayoutSide side,
            double width,
            double height,
            double preferred,
            double reach,
            bool isHorizontalSide)
        {
            foreach (var candidate in EnumerateSidePlacements(host, side, width, height))
            {
                double value = isHorizontalSide ? candidate.Y : candidate.X;
                if (Math.Abs(value - preferred) < reach - Epsilon)
                {
                    yield return candidate;
                }
            }
        }

        /// <summary>
        /// Used when an item is dropped. It tries every side of the anchor and of each other
        /// rectangle, and returns the valid centre nearest to the drop point by straight-line
        /// distance. A candidate is valid when others plus the candidate still form a valid layout
        /// and, if leaf is given, leaf still passes IsPlacementValid against that layout.
        /// </summary>
        internal static bool TryFindNearestValidPlacement(
            CustomLayoutRect anchor,
            IList<CustomLayoutRect> others,
            double width,
            double height,
            double dropCenterX,
            double dropCenterY,
            CustomLayoutRect? leaf,
            out CustomLayoutCenter placement)
        {
            // The last slot starts as the anchor, but each tested candidate overwrites it, so one
            // list is reused instead of a new one per candidate. This relies on TryFindNearest
            // calling the predicate for one candidate at a time.
            var layout = new List<CustomLayoutRect>(others) { anchor };
            int candidateIndex = layout.Count - 1;

            return TryFindNearest(
                EnumerateAllPlacements(anchor, others, width, height),
                width,
                height,
                candidate =>
                {
                    layout[candidateIndex] = candidate;
                    return IsLayoutValid(anchor, layout)
                        && (!leaf.HasValue || IsPlacementValid(leaf.Value, anchor, layout));
                },
                candidate => Distance(candidate, dropCenterX, dropCenterY),
                out placement);
        }

        private static IEnumerable<CustomLayoutCenter> EnumerateAllPlacements(
            CustomLayoutRect anchor,
            IList<CustomLayoutRect> others,
            double width,
            double height)
        {
            var hosts = new List<CustomLayoutRect> { anchor };
            hosts.AddRange(others);
            foreach (var host in hosts)
            {
                foreach (var side in AllSides)
                {
                    foreach (var candidate in EnumerateSidePlacements(host, side, width, height))
                    {
                        yield return candidate;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the first valid candidate with the smallest distance. A later candidate must beat
        /// the best by more than Epsilon, so ties go to the one that comes first in enumeration
        /// order. Distance is checked before validity, so the costlier predicate runs only for
        /// candidates that could improve the result.
        /// </summary>
        private static bool TryFindNearest(
            IEnumerable<CustomLayoutCenter> candidates,
            double width,
            double height,
            Func<CustomLayoutRect, bool> isValid,
            Func<CustomLayoutCenter, double> distance,
            out CustomLayoutCenter placement)
        {
            bool found = false;
            double bestDistance = 0;
            placement = new CustomLayoutCenter(0, 0);

            foreach (var candidate in candidates)
            {
                double candidateDistance = distance(candidate);
                if (found && candidateDistance >= bestDistance - Epsilon)
                {
                    continue;
                }

                // The predicate works on the full rectangle, built from the candidate centre and
                // the given size.
                var rect = CustomLayoutRect.FromCenter(candidate.X, candidate.Y, width, height);
                if (!isValid(rect))
                {
                    continue;
                }

                found = true;
                bestDistance = candidateDistance;
                placement = candidate;
            }

            return found;
        }

        private static double Distance(CustomLayoutCenter candidate, double centerX, double centerY)
        {
            double deltaX = candidate.X - centerX;
            double deltaY = candidate.Y - centerY;
            return Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
        }

        // Returns the first 0.5 grid value strictly greater than exclusiveLowerBound.
        private static double FirstGridValueAbove(double exclusiveLowerBound)
        {
            // Example: a bound of 18.5 floors to 18.5, which is not strictly above it, so 19.0 is
            // returned. A bound of 18.3 floors to 18.0 and steps once, to 18.5.
            double start = Math.Floor(exclusiveLowerBound / SnapStep) * SnapStep;
            while (start <= exclusiveLowerBound + Epsilon)
            {
                start += SnapStep;
            }

            return start;
        }

        /// <summary>
        /// Negative when the horizontal spans overlap; for a partial overlap its magnitude equals
        /// the overlap length.
        /// </summary>
        private static double GetHorizontalGap(CustomLayoutRect first, CustomLayoutRect second)
        {
            return Math.Max(first.Left - second.Right, second.Left - first.Right);
        }

        private static double GetVerticalGap(CustomLayoutRect first, CustomLayoutRect second)
        {
            return Math.Max(first.Top - second.Bottom, second.Top - first.Bottom);
        }

        /// <summary>
        /// Positive only when the spans overlap; it is read only after the gap checks in
        /// GetSnapAdjacencyLength.
        /// </summary>
        private static double GetHorizontalOverlap(CustomLayoutRect first, CustomLayoutRect second)
        {
            return Math.Min(first.Right, second.Right) - Math.Max(first.Left, second.Left);
        }

        private static double GetVerticalOverlap(CustomLayoutRect first, CustomLayoutRect second)
        {
            return Math.Min(first.Bottom, second.Bottom) - Math.Max(first.Top, second.Top);
        }
    }
}

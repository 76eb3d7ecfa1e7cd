/*
 * Turns logical custom-layout rectangles into pixel rectangles placed relative to the anchor
 * display's pixel position. Each CustomLayoutPlacement takes its logical size and pixel resolution
 * from its aspect ratio. Project then walks outward from the anchor one round at a time, attaching
 * each placement to the placed neighbour that shares the longest snapped edge and deriving its
 * pixel origin from that parent. Pixel rectangles touch their parent directly, so the logical 0.5
 * gap does not appear in pixels, and the offset along the shared edge is scaled by the parent's
 * pixels per logical unit.
 */
using System;
using System.Collections.Generic;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    internal sealed class CustomLayoutPlacement
    {
        public CustomLayoutPlacement(string aspectRatio, double centerX, double centerY)
        {
            // GetSyntheticSizeForRatio fills in the size and resolution from the ratio alone; the
            // logical size is in whole units.
            VirtualScreenSettingsViewModel.GetSyntheticSizeForRatio(
                aspectRatio,
                out int logicalWidth,
                out int logicalHeight,
                out int hRes,
                out int vRes);
            AspectRatio = aspectRatio;
            CenterX = centerX;
            CenterY = centerY;
            LogicalWidth = logicalWidth;
            LogicalHeight = logicalHeight;
            HRes = hRes;
            VRes = vRes;
        }

        public string AspectRatio { get; }
        public double CenterX { get; }
        public double CenterY { get; }
        public int LogicalWidth { get; }
        public int LogicalHeight { get; }
        public int HRes { get; }
        public int VRes { get; }
        /// <summary>
        /// Rebuilt on each read from the centre and the logical size.
        /// </summary>
        public CustomLayoutRect Rect => CustomLayoutRect.FromCenter(CenterX, CenterY, LogicalWidth, LogicalHeight);
    }

    internal readonly struct CustomLayoutPixelRect
    {
        public CustomLayoutPixelRect(int left, int top, int hRes, int vRes)
        {
            Left = left;
            Top = top;
            HRes = hRes;
            VRes = vRes;
        }

        public int Left { get; }
        public int Top { get; }
        public int HRes { get; }
        public int VRes { get; }
    }

    internal static class CustomLayoutPixelProjector
    {
        private const double Epsilon = 0.000001;

        /// <summary>
        /// Returns one pixel rectangle per placement, in the same order as placements. It throws
        /// InvalidOperationException if any placement cannot be reached from the anchor through
        /// snap adjacency, and an empty list gives an empty list.
        /// </summary>
        internal static List<CustomLayoutPixelRect> Project(
            PrimaryScreenMetadata anchor,
            IList<CustomLayoutPlacement> placements)
        {
            var anchorRect = CustomLayoutGeometry.CreateAnchorRect(anchor.RatioWidth, anchor.RatioHeight);
            var anchorPixels = new CustomLayoutPixelRect(anchor.Left, anchor.Top, anchor.HRes, anchor.VRes);
            var results = new CustomLayoutPixelRect[placements.Count];
            var connected = new bool[placements.Count];
            // Index -1 means the anchor: GetRect maps it to anchorRect, and the parent lookup
            // below maps it to anchorPixels.
            var frontier = new List<int> { -1 };

            // A bounded graph walk avoids ordering primaries by array position.
            while (frontier.Count > 0)
            {
                // Only placements attached in the current round form the next frontier, so each
                // placed rectangle is offered as a parent for one round, and every placement still
                // unattached is tested against it then.
                var next = new List<int>();
                for (int childIndex = 0; childIndex < placements.Count; childIndex++)
                {
                    if (connected[childIndex])
                    {
                        continue;
                    }

                    var child = placements[childIndex].Rect;
                    int parentIndex = 0;
                    double bestAdjacency = 0;
                    foreach (int candidateIndex in frontier)
                    {
                        double adjacency = CustomLayoutGeometry.GetSnapAdjacencyLength(
                            GetRect(candidateIndex, anchorRect, placements),
                            child);
                        // A candidate must beat the best adjacency by more than Epsilon, so among
                        // equal shared edges the one that comes first in the frontier becomes the
                        // parent.
                        if (adjacency <= bestAdjacency + Epsilon)
                        {
                            continue;
                        }

                        bestAdjacency = adjacency;
                        parentIndex = candidateIndex;
                    }

                    // No frontier rectangle is adjacent this round; the placement may still attach
                    // later through a rectangle placed now.
                    if (bestAdjacency <= 0)
                    {
                        continue;
                    }

                    // The parent's pixel rectangle is already known, because the parent is the
                    // anchor or was attached in an earlier round.
                    results[childIndex] = Derive(
                        GetRect(parentIndex, anchorRect, placements),
                        parentIndex < 0 ? anchorPixels : results[parentIndex],
                        placements[childIndex]);
                    connected[childIndex] = true;
                    next.Add(childIndex);
                }

                // The walk stops when a round attaches nothing, which takes at most
                // placements.Count + 1 rounds.
                frontier = next;
            }

            for (int index = 0; index < placements.Count; index++)
            {
                if (!connected[index])
                {
                    throw new InvalidOperationException("Custom layout screen is not connected to the anchor display.");
                }
            }

            return new List<CustomLayoutPixelRect>(results);
        }

        private static CustomLayoutRect GetRect(
            int index,
            CustomLayoutRect anchorRect,
            IList<CustomLayoutPlacement> placements)
        {
            return index < 0 ? anchorRect : placements[index].Rect;
        }

        /// <summary>
        /// Chooses the side from the logical positions, testing right, then left, then below, and
        /// treating anything else as above. A snapped neighbour on the right has Left equal to the
        /// parent's Right plus 0.5, so it passes the first test, and its pixel left is the parent's
        /// pixel right edge.
        /// </summary>
        private static CustomLayoutPixelRect Derive(
            CustomLayoutRect parentRect,
            CustomLayoutPixelRect parentPixel,
            CustomLayoutPlacement child)
        {
            var childRect = child.Rect;

            if (childRect.Left > parentRect.Right - Epsilon)
            {
                return new CustomLayoutPixelRect(
                    parentPixel.Left + parentPixel.HRes,
                    CenterAlignedStart(
                        childRect.CenterY,
                        parentRect.CenterY,
                        parentRect.Height,
                        parentPixel.Top,
                        parentPixel.VRes,
                        child.VRes),
                    child.HRes,
                    child.VRes);
            }

            // Placed to the left, so the child's pixel right edge meets the parent's pixel left
            // edge.
            if (childRect.Right < parentRect.Left + Epsilon)
            {
                return new CustomLayoutPixelRect(
                    parentPixel.Left - child.HRes,
                    CenterAlignedStart(
                        childRect.CenterY,
                        parentRect.CenterY,
                        parentRect.Height,
                        parentPixel.Top,
                        parentPixel.VRes,
                        child.VRes),
                    child.HRes,
                    child.VRes);
            }

            if (childRect.Top > parentRect.Bottom - Epsilon)
            {
                return new CustomLayoutPixelRect(
                    CenterAlignedStart(
                        childRect.CenterX,
                        parentRect.CenterX,
                        parentRect.Width,
                        parentPixel.Left,
                        parentPixel.HRes,
                        child.HRes),
                    parentPixel.Top + parentPixel.VRes,
                    child.HRes,
                    child.VRes);
            }

            return new CustomLayoutPixelRect(
                CenterAlignedStart(
                    childRect.CenterX,
                    parentRect.CenterX,
                    parentRect.Width,
                    parentPixel.Left,
                    parentPixel.HRes,
                    child.HRes),
                parentPixel.Top - child.VRes,
                child.HRes,
                child.VRes);
        }

        /// <summary>
        /// Maps the child's logical centre offset from the parent's centre into parent pixels, then
        /// subtracts half the child's length to get its start. Example: a parent starting at 0,
        /// 1920 pixels across 16 logical units, with a child 1080 pixels long whose centre is 4
        /// units right of the parent's centre, gives 0 + 960 + 480 - 540 = 900. Halves round away
        /// from zero.
        /// </summary>
        private static int CenterAlignedStart(
            double childLogicalCenter,
            double parentLogicalCenter,
            double parentLogicalLength,
            int parentPixelStart,
            int parentPixelLength,
            int childPixelLength)
        {
            return (int)Math.Round(
                parentPixelStart
                + parentPixelLength / 2.0
                + (childLogicalCenter - parentLogicalCenter) / parentLogicalLength * parentPixelLength
                - childPixelLength / 2.0,
                MidpointRounding.AwayFromZero);
        }
    }
}

/*
 * Geometry and numeric helpers, an axis-aligned 3D box, a point type, and an R-tree that indexes
 * spatial objects by their bounding boxes. The static helpers are stateless: interval tests, polar
 * offsets, string-based rounding, triangle area, distances, and unit and angle conversions. The
 * R-tree keeps a root node and an item count. Insert descends through ChooseLeaf, adds the item,
 * then either splits an overfull node or recomputes boxes upward with AdjustTree, so each node's
 * box encloses everything below it. Range and nearest-neighbour queries rely on that invariant to
 * skip subtrees, using BoundingBox3D.Intersects and Point.DistanceTo against node boxes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MELMEVEX_Math
{
    /// <summary>
    /// Stateless helpers that take and return plain doubles or IPoint values; the methods creating
    /// points return this file's Point class.
    /// </summary>
    public static class Math
    {
        /// <summary>
        /// The test is strict and works whichever bound is larger: 5 between 1 and 10 or between 10
        /// and 1 gives true, while 1 itself gives false. Equal bounds fall to the else branch,
        /// whose two strict tests cannot both hold, so the result is false.
        /// </summary>
        public static bool CheckIfNumberIsBetweenTwoNumbers(double selNum, double value1, double value2)
        {
            if (value1 < value2)
            {
                if ((value1 < selNum) && (selNum < value2))
                {
                    return true;
                }
            }
            else
            {
                if ((value2 < selNum) && (selNum < value1))
                {
                    return true;
                }
            }

            return false;
        }

        public static LorroRen.Interfaces.IPoint PolarPoints2D(LorroRen.Interfaces.IPoint pPt, double dAng, double dDist)
        {
            // The angle is in radians, measured from the +X axis toward +Y. For example, base
            // (1,2), angle 0 and distance 3 give (4,2,0); Z is set to 0 whatever the base Z is.
            Point basePoint = new(pPt.X + dDist * System.Math.Cos(dAng), pPt.Y + dDist * System.Math.Sin(dAng), 0);

            return basePoint;
        }

        public static LorroRen.Interfaces.IPoint PolarPoints3D(LorroRen.Interfaces.IPoint pPt, double dAng, double dDist)
        {
            // Same offset as PolarPoints2D, but the base point's Z is carried over unchanged.
            Point basePoint = new(pPt.X + dDist * System.Math.Cos(dAng), pPt.Y + dDist * System.Math.Sin(dAng), pPt.Z);

            return basePoint;
        }

        public static bool IsNumeric(string input)
        {
            // Uses the current culture's number format, so whether "1,5" counts as numeric depends
            // on the running culture.
            return double.TryParse(input, out _);
        }

        public static double ConvertDecimalToSlope(double value)
        {
            // Takes the reciprocal, e.g. 0.02 becomes 50 and 50 becomes 0.02. An input of zero
            // gives infinity under double division rather than an exception.
            return 1 / value;
        }

        public static double ConvertSlopeToDecimal(double value)
        {
            // Same reciprocal as ConvertDecimalToSlope, so converting back and forth returns the
            // original value.
            return 1 / value;
        }

        public static LorroRen.Interfaces.IPoint PolarPoint(LorroRen.Interfaces.IPoint BasePoint, double angle, double distance)
        {
            // Unlike PolarPoints2D, the angle here is measured from the +Y axis and turns toward
            // -X. For example, base (0,0), angle π/2 and distance 2 give Value1 = 2 and Value2 ≈
            // 0, so the result is (-2, 0).
            double Value1 = distance * System.Math.Sin(angle);
            double Value2 = distance * System.Math.Cos(angle);

            // The two-argument constructor leaves Z at 0.
            Point point1 = new(BasePoint.X - Value1, BasePoint.Y + Value2);

            return point1;
        }

        public static double Round(double number, int decimalCount, bool roundUp)
        {
            // Invariant culture guarantees '.' as the decimal separator searched for below. A
            // whole number gets a trailing '.' so the cut position can be found.
            string numberString = number.ToString(CultureInfo.InvariantCulture);
            if (!numberString.Contains('.')) numberString += ".";

            // The cut keeps the integer part plus decimalCount digits. For 2.345 with two
            // decimals: '.' is at index 1 and cut = 4, giving "2.34". For 2 with two decimals:
            // "2." is padded to "2.00".
            int cut = numberString.IndexOf('.') + (decimalCount > 0 ? decimalCount + 1 : 0);
            numberString = numberString.PadRight(cut, '0').Substring(0, cut);

            // Rounding up adds one step in the last kept digit, away from zero, to the truncated
            // value. For example, 2.345 becomes 2.34 + 0.01 = 2.35 and -2.345 becomes -2.35. The
            // step is added even when nothing was cut, so 2.3 becomes 2.31.
            if (roundUp == true)
            {
                // The sum is done in decimal so 2.34 + 0.01 does not pick up binary fraction error
                // before converting back to double.
                decimal step = (decimal)System.Math.Pow(10, -decimalCount);

                return (double)(decimal.Parse(numberString, CultureInfo.InvariantCulture) + (number < 0 ? -step : step));
            }

            // Without rounding up, the result is the truncated value, i.e. rounded toward zero.
            return double.Parse(numberString, CultureInfo.InvariantCulture);
        }

        public static double AreaOfTriangle(LorroRen.Interfaces.IPoint pt1, LorroRen.Interfaces.IPoint pt2, LorroRen.Interfaces.IPoint pt3)
        {
            double modBaseX;
            double modBaseY;
            double modBaseZ;
            double modSideX;
            double modSideY;
            double modSideZ;

            double normX;
            double normY;
            double normZ;
            double length;
            double halfNorm;

            // The two edge vectors are taken from pt1 to pt2 and from pt1 to pt3.
            modBaseX = pt2.X - pt1.X;
            modBaseY = pt2.Y - pt1.Y;
            modBaseZ = pt2.Z - pt1.Z;

            modSideX = pt3.X - pt1.X;
            modSideY = pt3.Y - pt1.Y;
            modSideZ = pt3.Z - pt1.Z;

            // These are the components of the edge vectors' cross product. normY has the opposite
            // sign to the usual y component, but it is squared below, so the length is unaffected.
            normX = (modBaseY * modSideZ) - (pt2.Z - pt1.Z) * modSideY;
            normY = (modBaseX * modSideZ) - (pt2.Z - pt1.Z) * (pt3.X - pt1.X);
            normZ = (modBaseX * modSideY) - (modBaseY * modSideX);

            // The area is half the cross product's length. For (0,0,0), (2,0,0) and (0,3,0), normZ
            // = 2·3 = 6 and the area is 3.
            length = System.Math.Sqrt(System.Math.Pow(normX, 2) + System.Math.Pow(normY, 2) + System.Math.Pow(normZ, 2));

            halfNorm = 0.5 * length;

            return halfNorm;
        }

        public static double LengthBetweenPoints(LorroRen.Interfaces.IPoint pt1, LorroRen.Interfaces.IPoint pt2)
        {
            // Plan distance only; Z is ignored.
            return System.Math.Sqrt(System.Math.Pow(pt1.X - pt2.X, 2) + System.Math.Pow(pt1.Y - pt2.Y, 2));
        }

        public static double ConvertMeterToFoot(double meter, bool useUsSSurveyFoot)
        {
            // One US survey foot is 0.3048006096 m and one international foot is 0.3048 m. So
            // 0.3048 m gives exactly 1 international foot and slightly less than 1 survey foot.
            if (useUsSSurveyFoot == true)
            {
                return meter / 0.3048006096; // US Survey Foot;
            }
            else
            {
                return meter / 0.3048; // International Foot;
            }
        }

        /// <summary>
        /// Takes degrees as a parameter and converts it to radians.
        /// </summary>
        public static double DegreesToRadians(double degrees)
        {
            return degrees * (System.Math.PI / 180);
        }

        /// <summary>
        /// Takes degrees as a parameter and converts it to grads.
        /// </summary>
        public static double DegreesToGrads(double degrees)
        {
            // A right angle is 90° or 100 grads, so 90 maps to 100.
            return degrees * (200.0 / 180.0);
        }

        /// <summary>
        /// Converts radians to degrees.
        /// </summary>
        public static double RadiansToDegrees(double rads)
        {
            return (180.0 / System.Math.PI) * rads;
        }

        /// <summary>
        /// Converts radians to grad.
        /// </summary>
        public static double RadiansToGrads(double rads)
        {
            return (200.0 / System.Math.PI) * rads;
        }

        /// <summary>
        /// Converts grads to radians.
        /// </summary>
        public static double GradsToRads(double grads)
        {
            return (System.Math.PI / 200) * grads;
        }

        /// <summary>
        /// Converts grads to degrees.
        /// </summary>
        public static double GradsToDegrees(double grads)
        {
            return grads * (180.0 / 200.0);
        }
    }

    /// <summary>
    /// Represents a 3D bounding box
    /// </summary>
    /// <remarks>
    /// Creates a new bounding box
    /// </remarks>
    public struct BoundingBox3D(double minX, double minY, double minZ, double maxX, double maxY, double maxZ)
    {
        /// <summary>
        /// The properties are initialised from the primary constructor parameters in the order
        /// minX, minY, minZ, maxX, maxY, maxZ. No check is made that each minimum is below its
        /// maximum.
        /// </summary>
        public double MinX { get; set; } = minX;
        public double MinY { get; set; } = minY;
        public double MinZ { get; set; } = minZ;
        public double MaxX { get; set; } = maxX;
        public double MaxY { get; set; } = maxY;
        public double MaxZ { get; set; } = maxZ;

        /// <summary>
        /// Gets the volume of the bounding box
        /// </summary>
        public double GetVolume()
        {
            return (MaxX - MinX) * (MaxY - MinY) * (MaxZ - MinZ);
        }

        /// <summary>
        /// Gets the surface area of the bounding box
        /// </summary>
        public double GetSurfaceArea()
        {
            double lx = MaxX - MinX;
            double ly = MaxY - MinY;
            double lz = MaxZ - MinZ;
            return 2 * (lx * ly + lx * lz + ly * lz);
        }

        /// <summary>
        /// Checks if this bounding box intersects with another
        /// </summary>
        public bool Intersects(BoundingBox3D other)
        {
            // The comparisons are inclusive, so boxes that only share a face, edge or corner count
            // as intersecting. A box checked against itself also returns true.
            return MinX <= other.MaxX && MaxX >= other.MinX &&
                   MinY <= other.MaxY && MaxY >= other.MinY &&
                   MinZ <= other.MaxZ && MaxZ >= other.MinZ;
        }

        /// <summary>
        /// Checks if this bounding box completely contains another
        /// </summary>
        public bool Contains(BoundingBox3D other)
        {
            // Inclusive on every side, so a box contains itself.
            return MinX <= other.MinX && MaxX >= other.MaxX &&
                   MinY <= other.MinY && MaxY >= other.MaxY &&
                   MinZ <= other.MinZ && MaxZ >= other.MaxZ;
        }

        /// <summary>
        /// Expands this bounding box to contain another
        /// </summary>
        public BoundingBox3D ExpandToContain(BoundingBox3D other)
        {
            // Returns a new box and leaves this one unchanged, which is why callers assign the
            // result.
            return new(
                System.Math.Min(MinX, other.MinX),
                System.Math.Min(MinY, other.MinY),
                System.Math.Min(MinZ, other.MinZ),
                System.Math.Max(MaxX, other.MaxX),
                System.Math.Max(MaxY, other.MaxY),
                System.Math.Max(MaxZ, other.MaxZ)
            );
        }

        /// <summary>
        /// Gets the distance to another bounding box
        /// </summary>
        public double DistanceTo(BoundingBox3D other)
        {
            // On each axis the gap is the larger of the two one-sided separations, floored at
            // zero. For X ranges 0..2 and 5..6 the values are 3 and -6, so dx = 3; overlapping
            // ranges give two negatives and a gap of 0.
            double dx = System.Math.Max(0, System.Math.Max(other.MinX - MaxX, MinX - other.MaxX));
            double dy = System.Math.Max(0, System.Math.Max(other.MinY - MaxY, MinY - other.MaxY));
            double dz = System.Math.Max(0, System.Math.Max(other.MinZ - MaxZ, MinZ - other.MaxZ));
            return System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }

    /// <summary>
    /// Represents a point object.
    /// </summary>
    public class Point : LorroRen.Interfaces.IPoint, IEquatable<Point>
    {
        /// <summary>
        /// A point with Z exactly 0 reports as 2D even when built with the three-argument
        /// constructor.
        /// </summary>
        bool LorroRen.Interfaces.IPoint.Is3d => Z != 0;

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        /// <summary>
        /// Z is not assigned here, so it keeps the double default of 0.
        /// </summary>
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public Point(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Calculates the gradient from the current point to the othe point given as a parameter.
        /// </summary>
        public double GetGradeToPoint(LorroRen.Interfaces.IPoint otherPoint)
        {
            double grade = 0;

            // Rise over horizontal run, always non-negative. Z of 10 and 12 at a plan distance of
            // 100 give 0.02. Points with the same X and Y divide by zero, giving infinity, or NaN
            // if Z also matches.
            grade = System.Math.Abs((Z - otherPoint.Z) / this.GetDistanceToPoint(otherPoint, true));

            return grade;
        }

        /// <summary>
        /// Calculates the distance between the current point and the other point given as a parameter.
        /// </summary>
        public double GetDistanceToPoint(LorroRen.Interfaces.IPoint otherPoint, bool horizontal = false)
        {
            double distance = double.NaN;

            // A 3D distance is used unless horizontal is requested.
            if (horizontal == true)
            {
                distance = Distance2DToPoint(otherPoint);
            }
            else
            {
                distance = Distance3DToPoint(otherPoint);
            }

            return distance;
        }

        private double Distance2DToPoint(LorroRen.Interfaces.IPoint otherPoint)
        {
            double distance;

            double x1 = X;
            double y1 = Y;
            double x2 = otherPoint.X;
            double y2 = otherPoint.Y;

            distance = System.Math.Sqrt(System.Math.Pow((x2 - x1), 2) + System.Math.Pow((y2 - y1), 2));

            return distance;
        }

        private double Distance3DToPoint(LorroRen.Interfaces.IPoint otherPoint)
        {
            double distance;

            double x1 = X;
            double y1 = Y;
            double x2 = otherPoint.X;
            double y2 = otherPoint.Y;
            double z1 = Z;
            double z2 = otherPoint.Z;


            distance = System.Math.Sqrt(System.Math.Pow((x2 - x1), 2) + System.Math.Pow((y2 - y1), 2) + System.Math.Pow((z2 - z1), 2));

            return distance;
        }

        public double DistanceTo(BoundingBox3D box)
        {
            // Per-axis gaps from the point to the box, each floored at zero. A point inside the
            // box, or on its surface, gives 0; this is the distance the R-tree's nearest search
            // ranks by.
            double dx = System.Math.Max(0, System.Math.Max(box.MinX - X, X - box.MaxX));
            double dy = System.Math.Max(0, System.Math.Max(box.MinY - Y, Y - box.MaxY));
            double dz = System.Math.Max(0, System.Math.Max(box.MinZ - Z, Z - box.MaxZ));
            return System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        public bool Equals(Point other)
        {
            // Uses exact floating-point equality on each coordinate, so values that differ only by
            // rounding error are unequal.
            return other != null &&
                   this.X == other.X &&
                   this.Y == other.Y &&
                   this.Z == other.Z;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        public override bool Equals(object other)
        {
            if (other == null)
                return false;

            // Requires the exact same runtime type, so an instance of a class derived from Point
            // is never equal to a plain Point.
            if (other.GetType() != this.GetType())
                return false;

            return Equals((Point)other);
        }

        public override string ToString()
        {
            // Each coordinate is formatted with the current culture and then joined with commas.
            return $"{this.X.ToString()},{this.Y.ToString()},{this.Z.ToString()}";
        }

    }

    /// <summary>
    /// Implementation of a R-Tree for 3D point storage and retrieval.
    /// </summary>
    /// <remarks>
    /// Typical performance: Points can be provided from any source directly to the R-tree.
    /// Search from a point and get the k closest points.
    /// Results are sorted, so as soon as you have found what you need you should stop.
    /// The structure can be used for a 3D search using the Z-axis.
    /// </remarks>
    public class RTree3D<T> where T : LorroRen.Interfaces.ISpatialObject
    {
        /// <summary>
        /// A leaf holding 13 items, or an internal node with 13 children, is split.
        /// </summary>
        private const int MAX_CAPACITY = 12; // Maximum items per node
        /// <summary>
        /// Only Remove checks this bound: a non-root leaf that drops below 6 items has them
        /// reinserted.
        /// </summary>
        private const int MIN_CAPACITY = 6;  // Minimum items per node

        /// <summary>
        /// Starts as an empty leaf. It is replaced by a new internal node whenever the root itself
        /// is split.
        /// </summary>
        private RTreeNode<T> _root;
        /// <summary>
        /// Incremented by Insert and decremented by Remove. Reinsert subtracts one before each
        /// Insert, so moved items are not counted twice.
        /// </summary>
        private int _count;

        /// <summary>
        /// Determines whether the specified node is the root node.
        /// </summary>
        private bool IsRoot(RTreeNode<T> node)
        {
            return node == _root;
        }

        /// <summary>
        /// The amount of objects that are stored in the tree.
        /// </summary>
        public int Count => _count;

        /// <summary>
        /// Creates a new instance of the RTree class.
        /// </summary>
        public RTree3D()
        {
            _root = new RTreeNode<T> { IsLeaf = true };
            _count = 0;
        }

        /// <summary>
        /// Inserts a new item into the R-tree.
        /// </summary>
        public void Insert(T item)
        {
            var boundingBox = item.GetBoundingBox();
            // ChooseLeaf descends from the root to the leaf whose box needs the least growth. The
            // leaf's box is refreshed afterwards by either SplitNode or AdjustTree.
            ChooseLeaf(_root, item, boundingBox, out RTreeNode<T> leaf);

            leaf.Items.Add(item);
            _count++;

            if (leaf.Items.Count > MAX_CAPACITY)
            {
                SplitNode(leaf);
            }
            else
            {
                AdjustTree(leaf);
            }
        }

        /// <summary>
        /// Finds all items within the specified bounding box.
        /// </summary>
        public List<T> QueryRange(BoundingBox3D queryBox)
        {
            var results = new List<T>();
            SearchNode(_root, queryBox, results);
            return results;
        }

        /// <summary>
        /// Same search as the box overload, using the query object's own bounding box.
        /// </summary>
        public List<T> QueryRange(LorroRen.Interfaces.ISpatialObject queryObject)
        {
            var queryBox = queryObject.GetBoundingBox();
            var results = new List<T>();
            SearchNode(_root, queryBox, results);
            return results;
        }

        /// <summary>
        /// Finds the k-nearest neighbors to the specified point.
        /// </summary>
        public List<T> FindNearestNeighbors(Point point, int k)
        {
            // SearchNearest keeps at most k candidates. The sort here puts them nearest first, and
            // ties on distance are ordered by Id so results are repeatable.
            var candidates = new List<CandidateItem>();
            SearchNearest(_root, point, k, candidates);

            return candidates
                .OrderBy(c => c.Distance)
                .ThenBy(c => c.Item.Id)
                .Take(k)
                .Select(c => c.Item)
                .ToList();
        }

        /// <summary>
        /// Removes an item from the R-tree.
        /// </summary>
        public bool Remove(T item)
        {
            var boundingBox = item.GetBoundingBox();
            // A null result means no leaf reached through enclosing boxes holds an item equal to
            // this one.
            var leaf = FindLeaf(_root, item, boundingBox);

            if (leaf == null) return false;

            // List.Remove takes out only the first item equal to the given one.
            leaf.Items.Remove(item);
            _count--;

            // The root is exempt from the minimum, so a tree may shrink to an empty root leaf.
            if (leaf.Items.Count < MIN_CAPACITY && !IsRoot(leaf))
            {
                Reinsert(leaf);
            }
            else
            {
                AdjustTree(leaf);
            }

            return true;
        }

        /// <summary>
        /// Clears all items from the R-tree.
        /// </summary>
        public void Clear()
        {
            _root = new RTreeNode<T> { IsLeaf = true };
            _count = 0;
        }

        private void SearchNode(RTreeNode<T> node, BoundingBox3D queryBox, List<T> results)
        {
            // A subtree whose box misses the query is skipped entirely. This depends on AdjustTree
            // keeping each node's box around its contents.
            if (!node.BoundingBox.Intersects(queryBox))
                return;

            if (node.IsLeaf)
            {
                foreach (var item in node.Items)
                {
                    // Each item is tested on its own, since a leaf's box can overlap the query
                    // where none of its items do.
                    if (item.GetBoundingBox().Intersects(queryBox))
                        results.Add(item);
                }
            }
            else
            {
                foreach (var child in node.Children)
                {
                    SearchNode(child, queryBox, results);
                }
            }
        }

        private void SearchNearest(RTreeNode<T> node, Point point, int k, List<CandidateItem> candidates)
        {
            if (node.IsLeaf)
            {
                foreach (var item in node.Items)
                {
                    var dist = point.DistanceTo(item.GetBoundingBox());
                    // Items are taken freely until k are held. After that, an item is taken only
                    // if it is strictly closer than the farthest held, which is then dropped to
                    // keep the list at k.
                    if (candidates.Count < k || dist < GetMaxDistance(candidates))
                    {
                        candidates.Add(new CandidateItem { Distance = dist, Item = item });
                        if (candidates.Count > k)
                        {
                            // Remove the farthest candidate
                            var farthest = GetFarthestCandidate(candidates);
                            candidates.Remove(farthest);
                        }
                    }
                }
            }
            else
            {
                // Children are visited nearest box first, so close candidates fill the list early
                // and the tighter maximum prunes the farther children.
                var sortedChildren = node.Children
                    .Select(c => (Distance: point.DistanceTo(c.BoundingBox), Node: c))
                    .OrderBy(x => x.Distance)
                    .ToList();

                foreach (var child in sortedChildren)
                {
                    // A box's distance is a lower bound for everything inside it. Once k
                    // candidates are held, a child no closer than the current farthest cannot
                    // improve the result.
                    if (candidates.Count < k || child.Distance < GetMaxDistance(candidates))
                    {
                        SearchNearest(child.Node, point, k, candidates);
                    }
                }
            }
        }

        private RTreeNode<T> FindLeaf(RTreeNode<T> node, T item, BoundingBox3D boundingBox)
        {
            if (node.IsLeaf)
            {
                // Membership uses the item type's equality, matching how Remove deletes it.
                return node.Items.Contains(item) ? node : null;
            }

            foreach (var child in node.Children)
            {
                // Only children whose box fully encloses the item's box are searched. More than
                // one may qualify, so the first leaf that actually holds the item wins.
                if (child.BoundingBox.Contains(boundingBox))
                {
                    var result = FindLeaf(child, item, boundingBox);
                    if (result != null) return result;
                }
            }

            return null;
        }

        private void ChooseLeaf(RTreeNode<T> node, T item, BoundingBox3D boundingBox, out RTreeNode<T> leaf)
        {
            if (node.IsLeaf)
            {
                leaf = node;
                return;
            }

            RTreeNode<T> bestChild = null;
            // Starting from MaxValue lets the first child win. If a node had no children,
            // bestChild would stay null.
            double bestVolumeIncrease = double.MaxValue;
            double smallestSurfaceArea = double.MaxValue;

            foreach (var child in node.Children)
            {
                var expandedBox = child.BoundingBox.ExpandToContain(boundingBox);
                var volumeIncrease = expandedBox.GetVolume() - child.BoundingBox.GetVolume();
                var surfaceArea = expandedBox.GetSurfaceArea();

                // The child needing the least volume growth is chosen. Increases within 0.0001
                // count as a tie, broken by the smaller enlarged surface area. For a 2×2×2 child
                // at the origin and a point at (3,0,0), the box grows to 3×2×2, an increase of 4.
                if (volumeIncrease < bestVolumeIncrease ||
                    System.Math.Abs(volumeIncrease - bestVolumeIncrease) < 0.0001 && surfaceArea < smallestSurfaceArea)
                {
                    bestVolumeIncrease = volumeIncrease;
                    smallestSurfaceArea = surfaceArea;
                    bestChild = child;
                }
            }

            ChooseLeaf(bestChild, item, boundingBox, out leaf);
        }

        private void AdjustTree(RTreeNode<T> leaf)
        {
            var node = leaf;
            while (node != null)
            {
                // A leaf's box is the union of its item boxes and an internal node's box is the
                // union of its child boxes. An empty node gets the default box, all zeros.
                node.BoundingBox = node.IsLeaf
                    ? node.Items.Count > 0
                        ? node.Items.Skip(1).Aggregate(
                            node.Items[0].GetBoundingBox(),
                            (acc, item) => acc.ExpandToContain(item.GetBoundingBox()))
                        : default
                    : node.Children.Count > 0
                        ? node.Children.Skip(1).Aggregate(
                            node.Children[0].BoundingBox,
                            (acc, child) => acc.ExpandToContain(child.BoundingBox))
                        : default;

                // The root has no parent to update, so the upward walk ends there.
                if (node == _root)
                    break;

                // Nodes hold no parent link, so each step searches the whole tree from the root.
                var parent = FindParent(_root, node);
                // A node not yet attached to the tree has no parent. For such a node only its own
                // box is recomputed.
                if (parent == null)
                    break;

                node = parent;
            }
        }

        /// <summary>
        /// Depth-first search for the node that lists target among its children. It returns null
        /// when target is the root or is not in the tree.
        /// </summary>
        private RTreeNode<T> FindParent(RTreeNode<T> node, RTreeNode<T> target)
        {
            if (node.IsLeaf)
                return null;

            if (node.Children.Contains(target))
                return node;

            foreach (var child in node.Children)
            {
                var result = FindParent(child, target);
                if (result != null)
                    return result;
            }

            return null;
        }

        private void SplitNode(RTreeNode<T> node)
        {
            if (!node.IsLeaf)
            {
                SplitInternalNode(node);
                return;
            }

            // Simple linear split algorithm
            var items = new List<T>(node.Items);
            // Items are copied first so the leaf can be refilled with just its half.
            node.Items.Clear();

            // Find the overall extent of all items
            var minX = items[0].GetBoundingBox();
            var maxX = items[0].GetBoundingBox();

            foreach (var item in items.Skip(1))
            {
                var bounds = item.GetBoundingBox();
                minX = new BoundingBox3D(
                    System.Math.Min(minX.MinX, bounds.MinX),
                    System.Math.Min(minX.MinY, bounds.MinY),
                    System.Math.Min(minX.MinZ, bounds.MinZ),
                    minX.MaxX, minX.MaxY, minX.MaxZ);

                maxX = new BoundingBox3D(
                    maxX.MinX, maxX.MinY, maxX.MinZ,
                    System.Math.Max(maxX.MaxX, bounds.MaxX),
                    System.Math.Max(maxX.MaxY, bounds.MaxY),
                    System.Math.Max(maxX.MaxZ, bounds.MaxZ));
            }

            // Determine which axis to split along
            double xSize = maxX.MaxX - minX.MinX;
            double ySize = maxX.MaxY - minX.MinY;
            double zSize = maxX.MaxZ - minX.MinZ;

            // The longest extent picks the axis, and ties prefer X, then Y.
            int axis = xSize >= ySize && xSize >= zSize ? 0 :
                      ySize >= zSize ? 1 : 2;

            // Sort items along the chosen axis
            var sortedItems = axis switch
            {
                0 => items.OrderBy(i => (i.GetBoundingBox().MinX + i.GetBoundingBox().MaxX) / 2).ToList(),
                1 => items.OrderBy(i => (i.GetBoundingBox().MinY + i.GetBoundingBox().MaxY) / 2).ToList(),
                _ => items.OrderBy(i => (i.GetBoundingBox().MinZ + i.GetBoundingBox().MaxZ) / 2).ToList(),
            };

            // Split the items
            int splitIndex = sortedItems.Count / 2;
            // With 13 items, 6 stay in this node and 7 move to the new leaf, split by item centre
            // along the axis.
            node.Items.AddRange(sortedItems.Take(splitIndex));

            var newNode = new RTreeNode<T> { IsLeaf = true };
            newNode.Items.AddRange(sortedItems.Skip(splitIndex));

            // The new leaf is not yet under a parent, so AdjustTree only sets its own box. The
            // original node's change is propagated up to the root.
            AdjustTree(node);
            AdjustTree(newNode);

            // Handle the split
            var parent = FindParent(_root, node);
            // No parent means the split node was the root. A new internal root is created above
            // both halves, adding one level to the tree.
            if (parent == null)
            {
                // Create a new root
                var newRoot = new RTreeNode<T> { IsLeaf = false };
                newRoot.Children.Add(node);
                newRoot.Children.Add(newNode);
                newRoot.BoundingBox = node.BoundingBox.ExpandToContain(newNode.BoundingBox);
                _root = newRoot;
            }
            else
            {
                parent.Children.Add(newNode);
                // Adding the new leaf can overfill the parent; SplitNode then hands it to
                // SplitInternalNode, and splitting can cascade up to the root.
                if (parent.Children.Count > MAX_CAPACITY)
                {
                    SplitNode(parent);
                }
                else
                {
                    AdjustTree(parent);
                }
            }
        }

        private void SplitInternalNode(RTreeNode<T> node)
        {
            // The union of all child boxes decides the split axis, with the same longest-extent
            // and tie rules as leaf splits.
            var box = node.Children.Skip(1).Aggregate(node.Children[0].BoundingBox, (acc, c) => acc.ExpandToContain(c.BoundingBox));
            double xSize = box.MaxX - box.MinX;
            double ySize = box.MaxY - box.MinY;
            double zSize = box.MaxZ - box.MinZ;
            int axis = xSize >= ySize && xSize >= zSize ? 0 : ySize >= zSize ? 1 : 2;

            // Sorting on min plus max gives the same order as sorting on box centres.
            var sorted = node.Children.OrderBy(c => axis == 0 ? c.BoundingBox.MinX + c.BoundingBox.MaxX :
                                                    axis == 1 ? c.BoundingBox.MinY + c.BoundingBox.MaxY :
                                                    c.BoundingBox.MinZ + c.BoundingBox.MaxZ).ToList();
            int splitIndex = sorted.Count / 2;
            // With 13 children, 6 stay here and 7 move to the new internal node.
            node.Children = sorted.Take(splitIndex).ToList();
            var newNode = new RTreeNode<T> { IsLeaf = false, Children = sorted.Skip(splitIndex).ToList() };

            AdjustTree(node);
            AdjustTree(newNode);

            var parent = FindParent(_root, node);
            if (parent == null)
            {
                // Splitting the root grows the tree by one level, just as a leaf root split does.
                _root = new RTreeNode<T> { IsLeaf = false, Children = [node, newNode], BoundingBox = node.BoundingBox.ExpandToContain(newNode.BoundingBox) };
            }
            else
            {
                parent.Children.Add(newNode);
                if (parent.Children.Count > MAX_CAPACITY) SplitNode(parent); else AdjustTree(parent);
            }
        }

        private void Reinsert(RTreeNode<T> node)
        {
            // This runs only for non-root nodes, so a parent is expected. The node is detached
            // before its items go back in, so none of them can land back in it.
            var parent = FindParent(_root, node);
            if (parent != null)
            {
                parent.Children.Remove(node);

                if (node.IsLeaf)
                {
                    foreach (T item in node.Items)
                    {
                        // The decrement offsets Insert's increment, leaving Count unchanged by the
                        // move.
                        _count--;
                        Insert(item);
                    }
                }
                else
                {
                    foreach (var child in node.Children)
                    {
                        ReinsertNode(child);
                    }
                }
            }
        }

        private void ReinsertNode(RTreeNode<T> node)
        {
            if (node.IsLeaf)
            {
                foreach (var item in node.Items)
                {
                    Insert(item);
                }
            }
            else
            {
                foreach (var child in node.Children)
                {
                    ReinsertNode(child);
                }
            }
        }

        private double GetMaxDistance(List<CandidateItem> candidates)
        {
            // An empty list gives MaxValue, so the first candidate passes the distance test.
            return candidates.Count == 0 ? double.MaxValue : candidates.Max(c => c.Distance);
        }

        private CandidateItem GetFarthestCandidate(List<CandidateItem> candidates)
        {
            // Descending sort takes the largest distance; among equal distances the stable sort
            // returns the earliest added.
            return candidates.OrderByDescending(c => c.Distance).First();
        }

        /// <summary>
        /// Pairs an item with its distance from the query point, so the distance is computed once
        /// per item during a search.
        /// </summary>
        private class CandidateItem
        {
            public double Distance { get; set; }
            public T Item { get; set; }
        }
    }

    /// <summary>
    /// Represents a node in the R-tree.
    /// </summary>
    public class RTreeNode<T> where T : LorroRen.Interfaces.ISpatialObject
    {
        /// <summary>
        /// True if this in node contains the actual items.
        /// False if it is an internal node.
        /// </summary>
        public bool IsLeaf { get; set; }

        /// <summary>
        /// The bounding box enclosing everything below this node.
        /// </summary>
        public BoundingBox3D BoundingBox { get; set; }

        /// <summary>
        /// The count of items for a leaf node, or of children otherwise.
        /// </summary>
        public int Count => IsLeaf ? Items.Count : Children.Count;

        /// <summary>
        /// List of RTreeNodes.
        /// </summary>
        public List<RTreeNode<T>> Children { get; set; } = [];

        /// <summary>
        /// List of objects.
        /// </summary>
        public List<T> Items { get; set; } = [];
    }
}

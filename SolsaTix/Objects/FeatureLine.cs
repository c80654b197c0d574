using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Styles;
using Settings;
using Settings.Enums;
using SolsaTix.Classes;
using UIStrings = CalviVex.Localization.UIStrings;

namespace SolsaTix.Objects
{
    /// <summary>
    /// Wraps a Civil 3D feature line by ObjectId; each member opens it in its own transaction on
    /// the active drawing.
    /// </summary>
    public class FeatureLine : MelmevexCivilEntity, IFeatureLine
    {
        public IFeatureLineStyle Style
        {
            get
            {
                IFeatureLineStyle retVal = null;
                AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database, tr =>
                {
                    if (tr.GetObject(ObjectId, OpenMode.ForRead) is Autodesk.Civil.DatabaseServices.FeatureLine featureLine)
                    {
                        retVal = new Styles.FeatureLineStyle(featureLine.StyleId);
                    }
                });
                return retVal;
            }
            // A null style, or one that is not a wrapped style, leaves the feature line as it is.
            set
            {
                if (value is Styles.FeatureLineStyle style)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                    {
                        if (tr.GetObject(ObjectId, OpenMode.ForWrite) is Autodesk.Civil.DatabaseServices.FeatureLine featureLine)
                        {
                            featureLine.StyleId = style.ObjectId;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Null when the feature line belongs to no site.
        /// </summary>
        public ISite Site
        {
            get
            {
                ISite retVal = null;
                AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database, tr =>
                {
                    if (tr.GetObject(ObjectId, OpenMode.ForRead) is Autodesk.Civil.DatabaseServices.FeatureLine featureLine
                        && !featureLine.SiteId.IsNull)
                    {
                        retVal = new Objects.Site(featureLine.SiteId);
                    }
                });
                return retVal;
            }
        }

        /// <summary>
        /// All points of the feature line, elevation points included, in drawing order.
        /// </summary>
        public Point3dCollection Points
        {
            get
            {
                Point3dCollection retVal = new Point3dCollection();
                AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database, tr =>
                {
                    if (tr.GetObject(ObjectId, OpenMode.ForRead) is Autodesk.Civil.DatabaseServices.FeatureLine featureLine)
                    {
                        retVal = featureLine.GetPoints(FeatureLinePointType.AllPoints);
                    }
                });
                return retVal;
            }
        }

        public FeatureLine(ObjectId featureLineId) : base(featureLineId)
        {
        }

        /// <summary>
        /// Creates one new feature line for each row of the offset set, in row order, and returns
        /// them. A row whose source is Selected offsets this feature line; Previous offsets the
        /// line the row before created (this line for the first row). The offset is horizontal,
        /// to the right of the line's direction for a positive distance and to the left for a
        /// negative one. The elevations of the new line are those of the source raised by: the
        /// factor itself (ElevationDifference); the distance times the factor as a percent grade
        /// (Grade); the distance divided by the factor as a run to one rise (Slope). A negative
        /// factor lowers the line. Style, site and layer are taken by name; an empty or not
        /// assigned entry creates the line without a site and keeps the default style and
        /// current layer.
        /// </summary>
        public List<FeatureLine> StepOffset(FLStepOffsetExtended_Offsets settings)
        {
            List<FeatureLine> retVal = new List<FeatureLine>();
            if (settings == null || settings.Offsets == null)
                return retVal;

            Point3dCollection selectedPoints = Points;
            Point3dCollection previousPoints = selectedPoints;
            foreach (FLStepOffsetExtended_Offset offset in settings.Offsets)
            {
                Point3dCollection sourcePoints = offset.SourceFeatureLine == FLStepOffsetSourceType.Previous
                    ? previousPoints
                    : selectedPoints;
                if (sourcePoints.Count < 2)
                    break;

                double distance = System.Math.Abs(offset.OffsetDistance);
                double rise = 0.0;
                switch (offset.ElevationControl)
                {
                    case FLStepOffsetElevationControlType.ElevationDifference:
                        rise = offset.ElevationFactor;
                        break;
                    case FLStepOffsetElevationControlType.Grade:
                        rise = distance * offset.ElevationFactor / 100.0;
                        break;
                    case FLStepOffsetElevationControlType.Slope:
                        if (offset.ElevationFactor != 0)
                            rise = distance / offset.ElevationFactor;
                        break;
                }

                Point3dCollection newPoints = OffsetPoints(sourcePoints, offset.OffsetDistance, rise);

                ObjectId siteId = IsAssigned(offset.Site) ? Civil3D.SiteIdByName(offset.Site) : ObjectId.Null;
                ObjectId newId = CreateFeatureLine(newPoints, siteId);
                if (newId.IsNull)
                    break;

                FeatureLine newLine = new FeatureLine(newId);
                if (IsAssigned(offset.Style))
                    newLine.Style = new Styles.FeatureLineStyle(Civil3D.Styles.FeatureLineStyleId(offset.Style));
                if (IsAssigned(offset.Layer))
                    AutoCAD.Layers.ChangeLayer(newId, AutoCAD.Layers.LayerId(offset.Layer));

                retVal.Add(newLine);
                previousPoints = newPoints;
            }
            return retVal;
        }

        /// <summary>
        /// Moves the end of the feature line nearer the picked point onto the surface, and returns
        /// false, leaving the line as it is, when that end can't be brought to it. When the line
        /// crosses the surface, the crossing nearest that end becomes the end and the part beyond
        /// it is trimmed; else the end segment is extended, in plan and at its grade, to where it
        /// meets the surface. The line is replaced by a new one with the same name, style, site and
        /// layer.
        /// </summary>
        public bool ExtendTrimToSurface(ISurface surface, Point3d pickedPoint)
        {
            List<Point3d> vertices = new List<Point3d>(Points.Cast<Point3d>());
            if (vertices.Count < 2)
                return false;
            Point2d Plan(Point3d p) => new Point2d(p.X, p.Y);
            bool atStart = Modules.Math.LengthBetweenPoints(Plan(pickedPoint), Plan(vertices[0]))
                < Modules.Math.LengthBetweenPoints(Plan(pickedPoint), Plan(vertices[vertices.Count - 1]));
            if (atStart)
                vertices.Reverse();

            // Height of a point above the surface, NaN off it.
            Func<Point3d, double> height = p => p.Z - surface.ElevationAtLocation(p.X, p.Y);
            bool moved = false;
            for (int i = vertices.Count - 1; i > 0 && !moved; i--)
            {
                if (FindCrossing(vertices[i], (vertices[i - 1] - vertices[i]) * (1.0 / Samples), height, out Point3d crossing))
                {
                    vertices.RemoveRange(i, vertices.Count - i);
                    vertices.Add(crossing);
                    moved = true;
                }
            }
            if (!moved)
            {
                Point3d end = vertices[vertices.Count - 1];
                Vector3d direction = end - vertices[vertices.Count - 2];
                double planLength = Modules.Math.LengthBetweenPoints(Plan(end), Plan(vertices[vertices.Count - 2]));
                // Far enough to pass the farthest corner of the surface's extents.
                double reach = System.Math.Sqrt(System.Math.Pow(System.Math.Max(System.Math.Abs(surface.MinXCoordinate - end.X), System.Math.Abs(surface.MaxXCoordinate - end.X)), 2)
                                              + System.Math.Pow(System.Math.Max(System.Math.Abs(surface.MinYCoordinate - end.Y), System.Math.Abs(surface.MaxYCoordinate - end.Y)), 2));
                if (planLength == 0 || !FindCrossing(end, direction * (reach / planLength / Samples), height, out Point3d meeting))
                    return false;
                vertices[vertices.Count - 1] = meeting;
            }
            if (atStart)
                vertices.Reverse();

            string name = Name;
            IFeatureLineStyle style = Style;
            ILayer layer = Layer;
            ObjectId siteId = Site is Objects.Site site ? site.ObjectId : ObjectId.Null;
            FeatureLine newLine = new FeatureLine(CreateFeatureLine(new Point3dCollection(vertices.ToArray()), siteId));
            Erase();
            newLine.Name = name;
            newLine.Style = style;
            newLine.Layer = layer;
            return true;
        }

        private const int Samples = 200;

        /// <summary>
        /// Walks Samples steps from the start and returns, found by halving, the first point where
        /// the height changes sign between two points on the surface.
        /// </summary>
        private static bool FindCrossing(Point3d start, Vector3d step, Func<Point3d, double> height, out Point3d crossing)
        {
            Point3d previous = start;
            double previousHeight = height(start);
            for (int k = 1; k <= Samples && previousHeight != 0; k++)
            {
                Point3d current = start + step * k;
                double currentHeight = height(current);
                if (previousHeight * currentHeight < 0)
                {
                    for (int halving = 0; halving < 50; halving++)
                    {
                        Point3d middle = previous + (current - previous) * 0.5;
                        if (previousHeight * height(middle) <= 0)
                            current = middle;
                        else
                            previous = middle;
                    }
                    crossing = current;
                    return true;
                }
                if (!double.IsNaN(currentHeight))
                {
                    previous = current;
                    previousHeight = currentHeight;
                }
            }
            crossing = previous;
            return previousHeight == 0;
        }

        private static bool IsAssigned(string name)
        {
            return !string.IsNullOrEmpty(name) && !name.Contains(UIStrings.ListItemNotAssigned);
        }

        /// <summary>
        /// Offsets the vertices in plan by the distance, right of the direction of travel when
        /// positive, joining the offset segments at their mitre, and adds the rise to every
        /// elevation. A line whose last point is its first is offset as a closed ring.
        /// </summary>
        private static Point3dCollection OffsetPoints(Point3dCollection points, double distance, double rise)
        {
            // Repeated vertices give no direction, so they are dropped first.
            List<Point3d> vertices = new List<Point3d>();
            foreach (Point3d point in points)
            {
                if (vertices.Count == 0 || vertices[vertices.Count - 1].X != point.X || vertices[vertices.Count - 1].Y != point.Y)
                    vertices.Add(point);
            }
            bool closed = vertices.Count > 2 && vertices[0].X == vertices[vertices.Count - 1].X
                                             && vertices[0].Y == vertices[vertices.Count - 1].Y;
            if (closed)
                vertices.RemoveAt(vertices.Count - 1);

            int count = vertices.Count;
            int segmentCount = closed ? count : count - 1;
            // Right-hand unit normal of each segment: (dy, -dx) of its unit direction.
            double[] normalX = new double[segmentCount];
            double[] normalY = new double[segmentCount];
            for (int i = 0; i < segmentCount; i++)
            {
                Point3d start = vertices[i];
                Point3d end = vertices[(i + 1) % count];
                double length = System.Math.Sqrt((end.X - start.X) * (end.X - start.X) + (end.Y - start.Y) * (end.Y - start.Y));
                normalX[i] = (end.Y - start.Y) / length;
                normalY[i] = -(end.X - start.X) / length;
            }

            Point3dCollection retVal = new Point3dCollection();
            for (int i = 0; i < count; i++)
            {
                int segmentIn = closed ? (i - 1 + segmentCount) % segmentCount : System.Math.Max(i - 1, 0);
                int segmentOut = closed ? i % segmentCount : System.Math.Min(i, segmentCount - 1);
                double shiftX = normalX[segmentIn] * distance;
                double shiftY = normalY[segmentIn] * distance;
                // At a bend both offset segments meet on the bisector of the two normals, at the
                // distance divided by the cosine of half the turn.
                double bisectorX = normalX[segmentIn] + normalX[segmentOut];
                double bisectorY = normalY[segmentIn] + normalY[segmentOut];
                double bisectorLength = System.Math.Sqrt(bisectorX * bisectorX + bisectorY * bisectorY);
                if (bisectorLength > 1e-9)
                {
                    bisectorX /= bisectorLength;
                    bisectorY /= bisectorLength;
                    double cos = bisectorX * normalX[segmentOut] + bisectorY * normalY[segmentOut];
                    shiftX = bisectorX * distance / cos;
                    shiftY = bisectorY * distance / cos;
                }
                retVal.Add(new Point3d(vertices[i].X + shiftX, vertices[i].Y + shiftY, vertices[i].Z + rise));
            }
            if (closed)
                retVal.Add(retVal[0]);
            return retVal;
        }

        /// <summary>
        /// Builds a feature line from a temporary 3D polyline through the points, so the
        /// elevations are kept, placing it in the site when one is given; the polyline is erased
        /// afterwards.
        /// </summary>
        private static ObjectId CreateFeatureLine(Point3dCollection points, ObjectId siteId)
        {
            ObjectId retVal = ObjectId.Null;
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
            {
                var polyline = tr.GetObject(AutoCAD.CreatePolyline3d(points), OpenMode.ForRead) as Polyline3d;
                retVal = siteId.IsNull
                    ? Autodesk.Civil.DatabaseServices.FeatureLine.Create("", polyline.ObjectId)
                    : Autodesk.Civil.DatabaseServices.FeatureLine.Create("", polyline.ObjectId, siteId);
                AutoCAD.RemoveEntityFromDrawing(polyline, polyline.Database);
            });
            return retVal;
        }
    }
}

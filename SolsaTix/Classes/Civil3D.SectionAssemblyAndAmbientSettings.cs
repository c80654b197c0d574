/*
 * Builds a polyline in section-view drawing space that follows a section's points between two
 * offsets, and gives read-only access to a Civil 3D document's ambient drawing settings and
 * general text abbreviations. GetAssemblyProfile opens a section and its section view in one
 * transaction. It finds the points that bracket the start and end offsets, extends the bracketing
 * segments to exactly those offsets, and passes the ordered vertex list to AutoCAD.CreatePolyline.
 * Every settings accessor takes an optional CivilDocument and uses the active document when given
 * null, so callers can query a specific drawing or the current one. The nested per-category
 * classes turn Civil 3D enum values into fixed integer codes, while the flat accessors return a
 * precision integer or the enum member's name as text.
 */
using System.Windows.Controls;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.Settings;
using Autodesk.AutoCAD.Runtime;

namespace SolsaTix.Classes
{
    public static partial class Civil3D
    {
        public static partial class Section
        {
            /// <summary>
            /// startOffset and endOffset are in the same space as SectionPoints[i].Location.X, the
            /// section's offset axis. Every vertex of the result is in the section view's drawing
            /// coordinates at Z 0. The point scans assume the section points run in increasing X,
            /// with at least one point at or before startOffset and one beyond endOffset.
            /// </summary>
            public static ObjectId  GetAssemblyProfile(ObjectId sectionId, ObjectId sectionViewid, 
                                                        double startOffset, double endOffset)
            {
                // On every normal return this holds CreatePolyline's result, because the single
                // path through the transaction assigns it before the method returns.
                ObjectId retVal = ObjectId.Null;
                using (Transaction tr = AutoCAD.Active.Database.TransactionManager.StartTransaction())
                {
                    // Both objects are opened read-only, and the method only reads them. With the
                    // as casts, an id of another object type yields null instead of an
                    // invalid-cast exception.
                    Autodesk.Civil.DatabaseServices.Section section = tr.GetObject(sectionId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Section;
                    Autodesk.Civil.DatabaseServices.SectionView sectionView = tr.GetObject(sectionViewid, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.SectionView;

                    // -1 means the start point is not yet found. The first point whose X exceeds
                    // startOffset stores the index just before it. For example, X values 0, 5, 10,
                    // 15 with startOffset 7 give 1, the point at X 5.
                    int  lastPointBeforeStart = -1;
                    // 0 means the end point is not yet found. The first point whose X exceeds
                    // endOffset is stored. With the X values above and endOffset 12, this gives 3,
                    // the point at X 15.
                    int  firstPointAfterEnd   = 0;

                    // One pass fills both indices. Each index is set at its first qualifying point
                    // only, because its sentinel test fails once it has been assigned, even though
                    // the loop keeps running to the end.
                    for (int i = 0; i < section.SectionPoints.Count; i++)
                    {
                        if (section.SectionPoints[i].Location.X > startOffset & lastPointBeforeStart == -1)
                        {
                            lastPointBeforeStart = i - 1;
                        }
                        if (section.SectionPoints[i].Location.X > endOffset & firstPointAfterEnd == 0)
                        {
                            firstPointAfterEnd = i;
                        }
                    }

                    // Vertices are added in polyline order: the projected start point, then the
                    // interior section points, then the projected end point.
                    Point3dCollection coords = new Point3dCollection();

                    /**************************************/
                    /*      Project points backwards      */
                    /**************************************/
                    double xOne = double.NaN;
                    // Point One is the last section point before startOffset, and Point Two is the
                    // one after it. Both are converted from offset and elevation into view drawing
                    // X/Y, so the slope and the projected Y share one coordinate space.
                    double yOne = double.NaN;   //Section Y Value of Point One
                    sectionView.FindXYAtOffsetAndElevation(section.SectionPoints[lastPointBeforeStart].Location.X, 
                                                      section.SectionPoints[lastPointBeforeStart].Location.Y, ref xOne, ref yOne);
                    double xTwo = double.NaN;
                    double yTwo = double.NaN;   //Section Y Value of Point Two
                    sectionView.FindXYAtOffsetAndElevation(section.SectionPoints[lastPointBeforeStart + 1].Location.X, 
                                                      section.SectionPoints[lastPointBeforeStart + 1].Location.Y, ref xTwo, ref yTwo);  
                    // This is the slope of the segment that crosses startOffset, measured in
                    // drawing units. Equal X values give a zero divisor, and double division then
                    // gives an infinity or NaN instead of throwing.
                    double slope = (yTwo - yOne) / (xTwo - xOne);

                    double xStart = double.NaN;
                    double yStart = double.NaN;   //Start X and Y Value
                    // Elevation 0 only completes the call. Only xStart, the drawing X of
                    // startOffset, is used, and yStart is ignored.
                    sectionView.FindXYAtOffsetAndElevation(startOffset, 0, ref xStart, ref yStart);

                    // This is linear interpolation along the bracketing segment. For example, with
                    // xOne 100, yOne 50, xTwo 110 and yTwo 55, the slope is 0.5, and xStart 104
                    // gives 50 + 4 * 0.5 = 52.
                    double projStartBackward = (yOne + ((xStart - xOne) * slope));   //Slope formula
                    Point3d startPtBack = new Point3d(xStart, projStartBackward, 0);


                    /***********************************/
                    /*      Project points forward     */
                    /***********************************/
                    xOne = double.NaN;
                    // The same variables are reset to NaN and reused for the segment around
                    // endOffset.
                    yOne = double.NaN;
                    // Index firstPointAfterEnd - 1 is the last point at or before endOffset, and
                    // firstPointAfterEnd is the first point past it. That segment is extended to
                    // the end offset.
                    sectionView.FindXYAtOffsetAndElevation(section.SectionPoints[firstPointAfterEnd - 1].Location.X, 
                                                      section.SectionPoints[firstPointAfterEnd - 1].Location.Y, ref xOne, ref yOne);
                    xTwo = double.NaN;
                    yTwo = double.NaN;
                    sectionView.FindXYAtOffsetAndElevation(section.SectionPoints[firstPointAfterEnd].Location.X, 
                                                      section.SectionPoints[firstPointAfterEnd].Location.Y, ref xTwo, ref yTwo);
                    // The slope is recomputed for the end segment and replaces the start slope,
                    // which is no longer needed.
                    slope = (yTwo - yOne) / (xTwo - xOne);

                    double xEnd = double.NaN;
                    double yEnd = double.NaN;   //End X and Y Value
                    // As at the start, elevation 0 only completes the call, and only xEnd is used.
                    sectionView.FindXYAtOffsetAndElevation(endOffset, 0, ref xEnd, ref yEnd);

                    // For example, with xOne 200, yOne 40, xTwo 210 and yTwo 35, the slope is
                    // -0.5, and xEnd 206 gives 40 + 6 * -0.5 = 37.
                    double projEndForward = (yOne + ((xEnd - xOne) * slope));   //Slope formula
                    Point3d endPt = new Point3d(xEnd, projEndForward, 0);

                    // The start point goes first so the vertices run from startOffset toward
                    // endOffset.
                    coords.Add(startPtBack);

                    // This covers the points with X above startOffset up to the last one at or
                    // below endOffset. With X values 0, 5, 10, 15, start 7 and end 12, only index
                    // 2 (X 10) is added, so the vertices are the projection at 7, the point at 10,
                    // and the projection at 12.
                    for (int i = lastPointBeforeStart + 1; i < firstPointAfterEnd; i++)
                    {
                        double xInsertLine = double.NaN;
                        double yInsertLine = double.NaN;

                        // Interior points keep their own offset and elevation, converted through
                        // the section view the same way as the bracketing points.
                        sectionView.FindXYAtOffsetAndElevation(section.SectionPoints[i].Location.X, section.SectionPoints[i].Location.Y, 
                                                          ref xInsertLine, ref yInsertLine);

                        coords.Add(new Point3d(xInsertLine, yInsertLine, 0));
                    }
                    coords.Add(endPt);

                    // The finished vertex list goes to AutoCAD.CreatePolyline while this
                    // transaction is still open, and its id becomes the method's result.
                    retVal = AutoCAD.CreatePolyline(coords, null, false);
                }
                return retVal;
            }
        }

        public static partial class Settings
        {
            public static partial class DrawingSettings
            {
                public static partial class AmbientSettings
                {
                    /// <summary>
                    /// Like every accessor below, this replaces a null civilDocument with
                    /// Civil3D.Active.CivilDocument before reading. A call with no argument
                    /// therefore reads the drawing that is active at call time.
                    /// </summary>
                    public static int CoordinatePrecision(CivilDocument civilDocument = null)
                    {
                        if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                        return civilDocument.Settings.DrawingSettings.AmbientSettings.Coordinate.Precision.Value;
                    }
                    
                    /// <summary>
                    /// This returns the unit as the enum member's name, through ToString.
                    /// Coordinate.Unit returns a numeric code for the same setting.
                    /// </summary>
                    public static string CoordinateUnits(CivilDocument civilDocument = null)
                    {
                        if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                        return civilDocument.Settings.DrawingSettings.AmbientSettings.Coordinate.Unit.Value.ToString();
                    }
                    
                    /// <summary>
                    /// Distance.Precision below reads the same setting.
                    /// </summary>
                    public static int DistancePrecision(CivilDocument civilDocument = null)
                    {
                        if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                        return civilDocument.Settings.DrawingSettings.AmbientSettings.Distance.Precision.Value;
                    }
                    
                    /// <summary>
                    /// This returns the distance unit's enum name, not the integer code that
                    /// Distance.Unit gives.
                    /// </summary>
                    public static string DistanceUnits(CivilDocument civilDocument = null)
                    {
                        if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                        return civilDocument.Settings.DrawingSettings.AmbientSettings.Distance.Unit.Value.ToString();
                    }

                    /// <summary>
                    /// No nested Elevation class exists, so these two flat accessors are the only
                    /// way to read elevation settings here.
                    /// </summary>
                    public static int ElevationPrecision(CivilDocument civilDocument = null)
                    {
                        if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                        return civilDocument.Settings.DrawingSettings.AmbientSettings.Elevation.Precision.Value;
                    }
                    
                    /// <summary>
                    /// This returns the elevation unit's enum name as text.
                    /// </summary>
                    public static string ElevationUnits(CivilDocument civilDocument = null)
                    {
                        if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                        return civilDocument.Settings.DrawingSettings.AmbientSettings.Elevation.Unit.Value.ToString();
                    }

                    /// <summary>
                    /// Area.Precision below reads this same value.
                    /// </summary>
                    public static int AreaPrecision(CivilDocument civilDocument = null)
                    {
                        if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                        return civilDocument.Settings.DrawingSettings.AmbientSettings.Area.Precision.Value;
                    }
                    
                    /// <summary>
                    /// This returns the area unit's enum name, for example the AreaUnitType
                    /// member's name, not the code from Area.Unit.
                    /// </summary>
                    public static string AreaUnits(CivilDocument civilDocument = null)
                    {
                        if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                        return civilDocument.Settings.DrawingSettings.AmbientSettings.Area.Unit.Value.ToString();
                    }

                    /// <summary>
                    /// This reads the precision of the grade and slope setting.
                    /// </summary>
                    public static int GradeSlopePrecision(CivilDocument civilDocument = null)
                    {
                        if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                        return civilDocument.Settings.DrawingSettings.AmbientSettings.GradeSlope.Precision.Value;
                    }
                    
                    /// <summary>
                    /// Unlike the other Units accessors, this one reads GradeSlope.Format rather
                    /// than a Unit property, so the text is the name of the format value.
                    /// </summary>
                    public static string GradeSlopeUnits(CivilDocument civilDocument = null)
                    {
                        if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                        return civilDocument.Settings.DrawingSettings.AmbientSettings.GradeSlope.Format.Value.ToString();
                    }
                    
                    /// <summary>
                    /// This reads the volume precision. No nested Volume class exists, so this
                    /// accessor and VolumeUnits are the only volume accessors here.
                    /// </summary>
                    public static int VolumePrecision(CivilDocument civilDocument = null)
                    {
                        if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                        return civilDocument.Settings.DrawingSettings.AmbientSettings.Volume.Precision.Value;
                    }
                    
                    /// <summary>
                    /// This returns the volume unit's enum name as text.
                    /// </summary>
                    public static string VolumeUnits(CivilDocument civilDocument = null)
                    {
                        if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                        return civilDocument.Settings.DrawingSettings.AmbientSettings.Volume.Unit.Value.ToString();
                    }

                    /// <summary>
                    /// Dimension.Precision below reads the same setting.
                    /// </summary>
                    public static int DimensionPrecision(CivilDocument civilDocument = null)
                    {
                        if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                        return civilDocument.Settings.DrawingSettings.AmbientSettings.Dimension.Precision.Value;
                    }
                    
                    /// <summary>
                    /// Despite its general name, this returns the unit of the Dimension ambient
                    /// setting, as the enum member's name.
                    /// </summary>
                    public static string Units(CivilDocument civilDocument = null)
                    {
                        if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                        return civilDocument.Settings.DrawingSettings.AmbientSettings.Dimension.Unit.Value.ToString();
                    }
                    
                    /// <summary>
                    /// This covers unitless values, which have only a precision and no unit.
                    /// </summary>
                    public static int UnitlessPrecision(CivilDocument civilDocument = null)
                    {
                        if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                        return civilDocument.Settings.DrawingSettings.AmbientSettings.Unitless.Precision.Value;
                    }

                    /// <summary>
                    /// The enum-valued angle settings come back as small integer codes in case
                    /// order. Any value not listed falls to default and returns 0, the same code as
                    /// the first listed case.
                    /// </summary>
                    public static class Angle
                    {
                        public static int Precision(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            return civilDocument.Settings.DrawingSettings.AmbientSettings.Angle.Precision.Value;
                        }
                        
                        /// <summary>
                        /// The codes are DecimalDegrees 0, DegreesMinutesSeconds 1,
                        /// DegreesMinutesSecondsSpaced 2, and DecimalDegreesMinutesSeconds 3. An
                        /// unlisted format also returns 0.
                        /// </summary>
                        public static int Format(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Angle.Format.Value)
                            {
                                case AngleFormatType.DecimalDegrees: return 0;
                                case AngleFormatType.DegreesMinutesSeconds: return 1;
                                case AngleFormatType.DegreesMinutesSecondsSpaced: return 2;
                                case AngleFormatType.DecimalDegreesMinutesSeconds: return 3;
                                default: return 0;
                            }
                        }
                        
                        /// <summary>
                        /// The codes are Degree 0, Grad 1 and Radian 2. For example, a drawing set
                        /// to radians yields 2, and any other value yields 0.
                        /// </summary>
                        public static int Unit(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Angle.Unit.Value)
                            {
                                case AngleUnitType.Degree: return 0;
                                case AngleUnitType.Grad: return 1;
                                case AngleUnitType.Radian: return 2;
                                default: return 0;
                            }
                        }
                        
                        /// <summary>
                        /// The rounding codes are RoundNormal 0, RoundUp 1 and Truncate 2. The
                        /// other categories below use the same table.
                        /// </summary>
                        public static int Rounding(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Angle.Rounding.Value)
                            {
                                case RoundingType.RoundNormal: return 0;
                                case RoundingType.RoundUp: return 1;
                                case RoundingType.Truncate: return 2;
                                default: return 0;
                            }
                        }
                        
                        /// <summary>
                        /// The sign codes are Negative 0, NegativeIfNeeded 1 and Positive 2. The
                        /// other categories below share this mapping.
                        /// </summary>
                        public static int Sign(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Angle.Sign.Value)
                            {
                                case SignType.Negative: return 0;
                                case SignType.NegativeIfNeeded: return 1;
                                case SignType.Positive: return 2;
                                default: return 0;
                            }
                        }
                    }

                    /// <summary>
                    /// These are integer-code accessors for the area settings. Precision matches
                    /// the flat AreaPrecision.
                    /// </summary>
                    public static class Area
                    {
                        public static int Precision(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            return civilDocument.Settings.DrawingSettings.AmbientSettings.Area.Precision.Value;
                        }
                        
                        /// <summary>
                        /// Seven area units map to 0 through 6, from Acres 0 to SquareMilesUsSurvey
                        /// 6. An unlisted unit also returns 0, the Acres code.
                        /// </summary>
                        public static int Unit(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Area.Unit.Value)
                            {
                                case AreaUnitType.Acres: return 0;
                                case AreaUnitType.AcreUsSurvey: return 1;
                                case AreaUnitType.Hectares: return 2;
                                case AreaUnitType.SquareFeet: return 3;
                                case AreaUnitType.SquareKilometer: return 4;
                                case AreaUnitType.SquareMeters: return 5;
                                case AreaUnitType.SquareMilesUsSurvey: return 6;
                                default: return 0;
                            }
                        }
                        
                        /// <summary>
                        /// This uses the same rounding table as Angle.Rounding.
                        /// </summary>
                        public static int Rounding(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Area.Rounding.Value)
                            {
                                case RoundingType.RoundNormal: return 0;
                                case RoundingType.RoundUp: return 1;
                                case RoundingType.Truncate: return 2;
                                default: return 0;
                            }
                        }
                        
                        /// <summary>
                        /// This uses the same sign table as Angle.Sign.
                        /// </summary>
                        public static int Sign(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Area.Sign.Value)
                            {
                                case SignType.Negative: return 0;
                                case SignType.NegativeIfNeeded: return 1;
                                case SignType.Positive: return 2;
                                default: return 0;
                            }
                        }
                    }

                    /// <summary>
                    /// These are integer-code accessors for the coordinate settings. Precision
                    /// matches the flat CoordinatePrecision.
                    /// </summary>
                    public static class Coordinate
                    {
                        public static int Precision(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            return civilDocument.Settings.DrawingSettings.AmbientSettings.Coordinate.Precision.Value;
                        }
                        
                        /// <summary>
                        /// LinearUnitType maps to 0 through 7, from Feet 0 to Millimeters 7.
                        /// Dimension.Unit and Distance.Unit use the identical table, so a code
                        /// means the same unit across all three classes.
                        /// </summary>
                        public static int Unit(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Coordinate.Unit.Value)
                            {
                                case LinearUnitType.Feet: return 0;
                                case LinearUnitType.Inches: return 1;
                                case LinearUnitType.KilometersInternational: return 2;
                                case LinearUnitType.KilometersUsSurvey: return 3;
                                case LinearUnitType.MetersInternational: return 4;
                                case LinearUnitType.MetersUsSurvey: return 5;
                                case LinearUnitType.MilesUsSurvey: return 6;
                                case LinearUnitType.Millimeters: return 7;
                                default: return 0;
                            }
                        }
                        
                        /// <summary>
                        /// This uses the same rounding table as Angle.Rounding.
                        /// </summary>
                        public static int Rounding(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Coordinate.Rounding.Value)
                            {
                                case RoundingType.RoundNormal: return 0;
                                case RoundingType.RoundUp: return 1;
                                case RoundingType.Truncate: return 2;
                                default: return 0;
                            }
                        }
                        
                        /// <summary>
                        /// This uses the same sign table as Angle.Sign.
                        /// </summary>
                        public static int Sign(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Coordinate.Sign.Value)
                            {
                                case SignType.Negative: return 0;
                                case SignType.NegativeIfNeeded: return 1;
                                case SignType.Positive: return 2;
                                default: return 0;
                            }
                        }
                    }

                    /// <summary>
                    /// These are integer-code accessors for the dimension settings.
                    /// </summary>
                    public static class Dimension
                    {
                        public static int Precision(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            return civilDocument.Settings.DrawingSettings.AmbientSettings.Dimension.Precision.Value;
                        }
                        
                        /// <summary>
                        /// This uses the same linear-unit table as Coordinate.Unit. For example,
                        /// MetersInternational gives 4.
                        /// </summary>
                        public static int Unit(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Dimension.Unit.Value)
                            {
                                case LinearUnitType.Feet: return 0;
                                case LinearUnitType.Inches: return 1;
                                case LinearUnitType.KilometersInternational: return 2;
                                case LinearUnitType.KilometersUsSurvey: return 3;
                                case LinearUnitType.MetersInternational: return 4;
                                case LinearUnitType.MetersUsSurvey: return 5;
                                case LinearUnitType.MilesUsSurvey: return 6;
                                case LinearUnitType.Millimeters: return 7;
                                default: return 0;
                            }
                        }
                        
                        /// <summary>
                        /// This uses the same rounding table as Angle.Rounding.
                        /// </summary>
                        public static int Rounding(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Dimension.Rounding.Value)
                            {
                                case RoundingType.RoundNormal: return 0;
                                case RoundingType.RoundUp: return 1;
                                case RoundingType.Truncate: return 2;
                                default: return 0;
                            }
                        }
                        
                        /// <summary>
                        /// This uses the same sign table as Angle.Sign.
                        /// </summary>
                        public static int Sign(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Dimension.Sign.Value)
                            {
                                case SignType.Negative: return 0;
                                case SignType.NegativeIfNeeded: return 1;
                                case SignType.Positive: return 2;
                                default: return 0;
                            }
                        }
                    }

                    /// <summary>
                    /// These are integer-code accessors for the distance settings.
                    /// </summary>
                    public static class Distance
                    {
                        public static int Precision(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            return civilDocument.Settings.DrawingSettings.AmbientSettings.Distance.Precision.Value;
                        }
                        
                        /// <summary>
                        /// This uses the same linear-unit table as Coordinate.Unit. For example,
                        /// Millimeters gives 7, and an unlisted unit gives 0, the Feet code.
                        /// </summary>
                        public static int Unit(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Distance.Unit.Value)
                            {
                                case LinearUnitType.Feet: return 0;
                                case LinearUnitType.Inches: return 1;
                                case LinearUnitType.KilometersInternational: return 2;
                                case LinearUnitType.KilometersUsSurvey: return 3;
                                case LinearUnitType.MetersInternational: return 4;
                                case LinearUnitType.MetersUsSurvey: return 5;
                                case LinearUnitType.MilesUsSurvey: return 6;
                                case LinearUnitType.Millimeters: return 7;
                                default: return 0;
                            }
                        }
                        
                        /// <summary>
                        /// This uses the same rounding table as Angle.Rounding.
                        /// </summary>
                        public static int Rounding(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Distance.Rounding.Value)
                            {
                                case RoundingType.RoundNormal: return 0;
                                case RoundingType.RoundUp: return 1;
                                case RoundingType.Truncate: return 2;
                                default: return 0;
                            }
                        }
                        
                        /// <summary>
                        /// This uses the same sign table as Angle.Sign.
                        /// </summary>
                        public static int Sign(CivilDocument civilDocument = null)
                        {
                            if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                            switch (civilDocument.Settings.DrawingSettings.AmbientSettings.Distance.Sign.Value)
                            {
                                case SignType.Negative: return 0;
                                case SignType.NegativeIfNeeded: return 1;
                                case SignType.Positive: return 2;
                                default: return 0;
                            }
                        }
                    }
                }

                /// <summary>
                /// These read the general text abbreviations stored in the drawing's abbreviation
                /// settings, with the same null-to-active-document fallback as the ambient
                /// accessors.
                /// </summary>
                public static class Abbreviations
                {
                    /// <summary>
                    /// This returns the string the drawing uses as its general abbreviation for
                    /// right, as stored.
                    /// </summary>
                    public static string Right(CivilDocument civilDocument = null)
                    {
                        if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                        return civilDocument.Settings.DrawingSettings.AbbreviationsSettings.GeneralText.Right;
                    }

                    /// <summary>
                    /// This returns the string the drawing uses as its general abbreviation for
                    /// left, as stored.
                    /// </summary>
                    public static string Left(CivilDocument civilDocument = null)
                    {
                        if (civilDocument == null) civilDocument = Civil3D.Active.CivilDocument;
                        return civilDocument.Settings.DrawingSettings.AbbreviationsSettings.GeneralText.Left;
                    }
                }
            }
        }
    }
}

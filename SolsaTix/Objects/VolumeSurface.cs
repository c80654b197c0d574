/*
 * Wraps a Civil 3D TIN or grid volume surface, identified by its ObjectId, behind the
 * IVolumeSurface interface. Most property getters open the surface in a short transaction on the
 * active database, read one value and let the transaction abort, so each access fetches a fresh
 * value rather than a cached one; Name, Description and RebuildAutomatic write through committing
 * transactions. A smaller group of members (type, style, cut and fill factors, base and comparison
 * surfaces, analysis) lives in fields filled by the constructors, and their setters change only
 * those fields. The constructors either wrap an existing surface, clearing ObjectId when it is a
 * plain TIN or grid surface or not a surface at all, or create a new volume surface from
 * view-model names. Most live getters return a default value when ObjectId is Null.
 */
using Autodesk.AutoCAD.DatabaseServices;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;
using SolsaTix.Objects.Labels;
using SolsaTix.Objects.Styles;
using BridaLor.ViewModels;
using System;
using System.Collections.Generic;
using CivilDb = Autodesk.Civil.DatabaseServices;

namespace SolsaTix.Objects
{
    /// <summary>
    /// Many members are declared with new, which hides the base members rather than overriding
    /// them, so a call through a Surface-typed reference runs the base implementation and not the
    /// one here.
    /// </summary>
    public class VolumeSurface : Surface, IVolumeSurface
    {
        #region Private Fields
        /// <summary>
        /// Set from the exact runtime type of the drawing surface or from the view model's type
        /// string; if neither matches it stays at the enum default, and TriangleAtPoint relies on
        /// it through Type.
        /// </summary>
        private SurfaceType _type;
        /// <summary>
        /// Cached style wrapper filled by the constructors or lazily by Style; it is not refreshed
        /// if the drawing surface's style changes later.
        /// </summary>
        private ISurfaceStyle _surfStyle;
        /// <summary>
        /// Wrapper built from the base surface id in the volume properties or from a name lookup;
        /// the setter replaces only this field and writes nothing to the drawing.
        /// </summary>
        private ISurface _baseSurface;
        /// <summary>
        /// Same as _baseSurface, for the comparison surface.
        /// </summary>
        private ISurface _comparisonSurface;
        /// <summary>
        /// Built only when a constructor sees a volume surface; it stays null otherwise, including
        /// for the id-based creation overloads.
        /// </summary>
        private ISurfaceAnalysis _surfAnalysis;
        /// <summary>
        /// Copy of the cut factor read once at construction; changing it through CutFactor does not
        /// affect the adjusted volumes, which are read from the drawing.
        /// </summary>
        private double _cut;
        /// <summary>
        /// Copy of the fill factor read once at construction; FillFactor changes only this copy.
        /// </summary>
        private double _fill;
        #endregion Private Fields

        #region Public Properties
        /// <summary>
        /// Reads and writes go straight to the drawing object; the getter returns an empty string
        /// when ObjectId is Null or the id opens as something other than a Civil 3D surface.
        /// </summary>
        public new string Name
        {
            get
            {
                string retVal = "";

                if (ObjectId != ObjectId.Null)
                {
                    // The surface is only read here, so the transaction is aborted rather than
                    // committed; the lambda writes its result into retVal from the enclosing
                    // getter.
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                        if (surf != null)
                        {
                            retVal = surf.Name;
                        }
                    });
                }

                return retVal;
            }

            // Writes under a committing transaction on the active drawing; a Null ObjectId or a
            // non-surface object turns the assignment into a silent no-op.
            set
            {
                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Drawing,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForWrite) as CivilDb.Surface;
                        if (surf != null)
                        {
                            surf.Name = value;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Same read and write pattern as Name, applied to the surface's description text.
        /// </summary>
        public new string Description
        {
            get
            {
                string retVal = "";

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                        if (surf != null)
                        {
                            retVal = surf.Description;
                        }
                    });
                }

                return retVal;
            }

            set
            {
                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Drawing,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForWrite) as CivilDb.Surface;
                        if (surf != null)
                        {
                            surf.Description = value;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// On first read with nothing cached, the drawing's style id is wrapped and cached; returns
        /// null if nothing is cached and ObjectId is Null. The setter replaces only the cached
        /// wrapper and does not assign a style to the drawing surface.
        /// </summary>
        public new ISurfaceStyle Style
        {
            get
            {
                if (_surfStyle == null)
                {
                    if (ObjectId != ObjectId.Null)
                    {
                        AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                        (tr) =>
                        {
                            CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                            if (surf != null)
                            {
                                _surfStyle = new SurfaceStyle(surf.StyleId);
                            }
                        });
                    }
                }

                return _surfStyle;
            }

            set { _surfStyle = value; }
        }

        /// <summary>
        /// Returns the cached type set by the constructors; it is not read from the drawing again.
        /// </summary>
        public new SurfaceType Type => _type;

        /// <summary>
        /// Unlike the other getters, this one opens the surface through ParentDrawing rather than
        /// the active database, and it reads under a committing transaction instead of an aborting
        /// one.
        /// </summary>
        public new bool RebuildAutomatic
        {
            get
            {
                bool retVal = false;

                if (ObjectId != ObjectId.Null)
                {
                AutoCAD.UsingTransactionCommit(ParentDrawing,
                (tr) =>
                {
                    CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                    if (surf != null)
                    {
                        retVal = surf.AutoRebuild;
                    }
                });
                }

                return retVal;
            }

            // The new value is applied only when ParentDrawing is the active drawing; otherwise it
            // is dropped without any error.
            set
            {
                if (ParentDrawing.Equals(AutoCAD.Active.Drawing))
                {
                    AutoCAD.UsingTransactionCommit(ParentDrawing,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForWrite) as CivilDb.Surface;
                        if (surf != null)
                        {
                            surf.AutoRebuild = value;
                        }
                    });
                }
            }
        }

        public ISurface BaseSurface
        {
            get { return _baseSurface; }
            set { _baseSurface = value; }
        }

        public ISurface ComparisonSurface
        {
            get { return _comparisonSurface; }
            set { _comparisonSurface = value; }
        }

        /// <summary>
        /// Builds a new list on each read from the contour label group ids Civil 3D reports for
        /// this surface, so changes to the returned list do not touch the drawing.
        /// </summary>
        public List<ISurfaceContourLabelGroup> ContourLabelGroups
        {
            get
            {
                List<ISurfaceContourLabelGroup> retVal = new List<ISurfaceContourLabelGroup>();

                AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                (tr) =>
                {
                    ObjectIdCollection surfContourLabelGroupIds = CivilDb.SurfaceContourLabelGroup.GetAvailableLabelGroupIds(ObjectId);
                    foreach (ObjectId id in surfContourLabelGroupIds)
                    {
                        retVal.Add(new SurfaceContourLabelGroup(id));
                    }
                });

                return retVal;
            }
        }

        /// <summary>
        /// Unlike ContourLabelGroups, the id lookup runs without a surrounding transaction; each
        /// returned id is wrapped in a new SurfaceElevationLabel, giving a new list on every read.
        /// </summary>
        public List<ISurfaceElevationLabel> ElevationLabels
        {
            get
            {
                List<ISurfaceElevationLabel> retVal = new List<ISurfaceElevationLabel>();

                ObjectIdCollection surfElevLabelIds = CivilDb.SurfaceElevationLabel.GetAvailableSurfaceElevationLabelIds(ObjectId);
                foreach (ObjectId id in surfElevLabelIds)
                {
                    retVal.Add(new SurfaceElevationLabel(id));
                }

                return retVal;
            }
        }

        /// <summary>
        /// Same pattern as ElevationLabels, wrapping each slope label id in a new
        /// SurfaceSlopeLabel.
        /// </summary>
        public List<ISurfaceSlopeLabel> SlopeLabels
        {
            get
            {
                List<ISurfaceSlopeLabel> retVal = new List<ISurfaceSlopeLabel>();

                ObjectIdCollection surfSlopeLabelIds = CivilDb.SurfaceSlopeLabel.GetAvailableSurfaceSlopeLabelIds(ObjectId);
                foreach (ObjectId id in surfSlopeLabelIds)
                {
                    retVal.Add(new SurfaceSlopeLabel(id));
                }

                return retVal;
            }
        }

        /// <summary>
        /// Starts as the cut factor copied from the drawing's volume properties; setting it changes
        /// only the in-memory copy.
        /// </summary>
        public double CutFactor
        {
            get { return _cut; }
            set { _cut = value; }
        }

        /// <summary>
        /// Starts as the fill factor copied at construction; setting it changes only the in-memory
        /// copy.
        /// </summary>
        public double FillFactor
        {
            get { return _fill; }
            set { _fill = value; }
        }

        /// <summary>
        /// Reads the adjusted cut volume, which Civil 3D derives by scaling the unadjusted cut with
        /// the surface's cut factor, so 100 with a factor of 1.2 reads 120. Returns 0.0 when
        /// ObjectId is Null or the runtime type is neither volume type.
        /// </summary>
        public double CutVolumeAdj
        {
            get
            {
                double retVal = 0.0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                        // An exact type comparison, so only objects whose runtime type is exactly
                        // GridVolumeSurface or TinVolumeSurface select a branch.
                        if (surf.GetType() == typeof(CivilDb.GridVolumeSurface))
                        {
                            CivilDb.GridVolumeSurface gridVolSurf = surf as CivilDb.GridVolumeSurface;
                            retVal = gridVolSurf.GetVolumeProperties().AdjustedCutVolume;
                        }
                        else if (surf.GetType() == typeof(CivilDb.TinVolumeSurface))
                        {
                            CivilDb.TinVolumeSurface tinVolSurf = surf as CivilDb.TinVolumeSurface;
                            retVal = tinVolSurf.GetVolumeProperties().AdjustedCutVolume;
                        }
                    });
                }

                return retVal;
            }
        }

        /// <summary>
        /// Adjusted fill volume, chosen per type the same way as CutVolumeAdj; 0.0 when there is no
        /// object or no matching type.
        /// </summary>
        public double FillVolumeAdj
        {
            get
            {
                double retVal = 0.0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                        if (surf.GetType() == typeof(CivilDb.GridVolumeSurface))
                        {
                            CivilDb.GridVolumeSurface gridVolSurf = surf as CivilDb.GridVolumeSurface;
                            retVal = gridVolSurf.GetVolumeProperties().AdjustedFillVolume;
                        }
                        else if (surf.GetType() == typeof(CivilDb.TinVolumeSurface))
                        {
                            CivilDb.TinVolumeSurface tinVolSurf = surf as CivilDb.TinVolumeSurface;
                            retVal = tinVolSurf.GetVolumeProperties().AdjustedFillVolume;
                        }
                    });
                }

                return retVal;
            }
        }

        /// <summary>
        /// Adjusted net volume from the same per-type choice; 0.0 when there is no object or no
        /// matching type.
        /// </summary>
        public double NetVolumeAdj
        {
            get
            {
                double retVal = 0.0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                        if (surf.GetType() == typeof(CivilDb.GridVolumeSurface))
                        {
                            CivilDb.GridVolumeSurface gridVolSurf = surf as CivilDb.GridVolumeSurface;
                            retVal = gridVolSurf.GetVolumeProperties().AdjustedNetVolume;
                        }
                        else if (surf.GetType() == typeof(CivilDb.TinVolumeSurface))
                        {
                            CivilDb.TinVolumeSurface tinVolSurf = surf as CivilDb.TinVolumeSurface;
                            retVal = tinVolSurf.GetVolumeProperties().AdjustedNetVolume;
                        }
                    });
                }

                return retVal;
            }
        }

        /// <summary>
        /// Same per-type choice as CutVolumeAdj, but returns the unadjusted figure, which does not
        /// apply the cut factor.
        /// </summary>
        public double CutVolume
        {
            get
            {
                double retVal = 0.0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                        if (surf.GetType() == typeof(CivilDb.GridVolumeSurface))
                        {
                            CivilDb.GridVolumeSurface gridVolSurf = surf as CivilDb.GridVolumeSurface;
                            retVal = gridVolSurf.GetVolumeProperties().UnadjustedCutVolume;
                        }
                        else if (surf.GetType() == typeof(CivilDb.TinVolumeSurface))
                        {
                            CivilDb.TinVolumeSurface tinVolSurf = surf as CivilDb.TinVolumeSurface;
                            retVal = tinVolSurf.GetVolumeProperties().UnadjustedCutVolume;
                        }
                    });
                }

                return retVal;
            }
        }

        /// <summary>
        /// Unadjusted fill volume, using the same per-type choice; 0.0 when there is no object or
        /// no matching type.
        /// </summary>
        public double FillVolume
        {
            get
            {
                double retVal = 0.0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                        if (surf.GetType() == typeof(CivilDb.GridVolumeSurface))
                        {
                            CivilDb.GridVolumeSurface gridVolSurf = surf as CivilDb.GridVolumeSurface;
                            retVal = gridVolSurf.GetVolumeProperties().UnadjustedFillVolume;
                        }
                        else if (surf.GetType() == typeof(CivilDb.TinVolumeSurface))
                        {
                            CivilDb.TinVolumeSurface tinVolSurf = surf as CivilDb.TinVolumeSurface;
                            retVal = tinVolSurf.GetVolumeProperties().UnadjustedFillVolume;
                        }
                    });
                }

                return retVal;
            }
        }

        /// <summary>
        /// Unadjusted net volume, using the same per-type choice; 0.0 when there is no object or no
        /// matching type.
        /// </summary>
        public double NetVolume
        {
            get
            {
                double retVal = 0.0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                        if (surf.GetType() == typeof(CivilDb.GridVolumeSurface))
                        {
                            CivilDb.GridVolumeSurface gridVolSurf = surf as CivilDb.GridVolumeSurface;
                            retVal = gridVolSurf.GetVolumeProperties().UnadjustedNetVolume;
                        }
                        else if (surf.GetType() == typeof(CivilDb.TinVolumeSurface))
                        {
                            CivilDb.TinVolumeSurface tinVolSurf = surf as CivilDb.TinVolumeSurface;
                            retVal = tinVolSurf.GetVolumeProperties().UnadjustedNetVolume;
                        }
                    });
                }

                return retVal;
            }
        }

        /// <summary>
        /// With a Null ObjectId the getter returns negative infinity rather than 0, so a caller can
        /// tell a missing surface apart from a real elevation of zero.
        /// </summary>
        public new double MinElevation
        {
            get
            {
                double retVal = double.NegativeInfinity;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                        retVal = surf.GetGeneralProperties().MinimumElevation;
                    });
                }

                return retVal;
            }
        }

        /// <summary>
        /// With a Null ObjectId the getter returns positive infinity; unlike MinElevation, the
        /// value read from the drawing is rounded to the drawing's ambient elevation precision.
        /// </summary>
        public new double MaxElevation
        {
            get
            {
                double retVal = double.PositiveInfinity;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        // Math.Round uses the precision as a count of decimal places and, by .NET
                        // default, rounds halves to even: with precision 2, 123.4567 becomes
                        // 123.46 and 1.125 becomes 1.12.
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                        // Correct rounding for surf.GetGeneralProperties().MaximumElevation.
                        retVal = Math.Round(surf.GetGeneralProperties().MaximumElevation, Civil3D.Settings.DrawingSettings.AmbientSettings.ElevationPrecision(null));
                    });
                }

                return retVal;
            }
        }

        /// <summary>
        /// Returns 0 when ObjectId is Null; otherwise returns the revision count from the surface's
        /// general properties.
        /// </summary>
        public new int RevisionNumber
        {
            get
            {
                int retVal = 0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                        retVal = surf.GetGeneralProperties().RevisionNumber;
                    });
                }

                return retVal;
            }
        }

        /// <summary>
        /// Point count from the general properties; returns 0 when ObjectId is Null.
        /// </summary>
        public new int NumberOfPoints
        {
            get
            {
                int retVal = 0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                        retVal = surf.GetGeneralProperties().NumberOfPoints;
                    });
                }

                return retVal;
            }
        }

        /// <summary>
        /// The coordinate extents follow the same pattern as MinElevation and MaxElevation:
        /// minimums default to negative infinity and maximums to positive infinity, and none of
        /// them are rounded.
        /// </summary>
        public new double MinXCoordinate
        {
            get
            {
                double retVal = double.NegativeInfinity;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                        retVal = surf.GetGeneralProperties().MinimumCoordinateX;
                    });
                }

                return retVal;
            }
        }

        public new double MaxXCoordinate
        {
            get
            {
                double retVal = double.PositiveInfinity;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                        retVal = surf.GetGeneralProperties().MaximumCoordinateX;
                    });
                }

                return retVal;
            }
        }

        public new double MinYCoordinate
        {
            get
            {
                double retVal = double.NegativeInfinity;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                        retVal = surf.GetGeneralProperties().MinimumCoordinateY;
                    });
                }

                return retVal;
            }
        }

        public new double MaxYCoordinate
        {
            get
            {
                double retVal = double.PositiveInfinity;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                        retVal = surf.GetGeneralProperties().MaximumCoordinateY;
                    });
                }

                return retVal;
            }
        }

        /// <summary>
        /// Defaults to 0 rather than an infinity, so a Null ObjectId and a true mean elevation of
        /// zero return the same value.
        /// </summary>
        public new double MeanElevation
        {
            get
            {
                double retVal = 0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                        retVal = surf.GetGeneralProperties().MeanElevation;
                    });
                }

                return retVal;
            }
        }

        /// <summary>
        /// The TIN statistics from here on are read by viewing the object as a TinSurface; each
        /// returns 0 when ObjectId is Null.
        /// </summary>
        public new int NumberOfTriangles
        {
            get
            {
                int retVal = 0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.TinSurface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.TinSurface;
                        retVal = surf.GetTinProperties().NumberOfTriangles;
                    });
                }

                return retVal;
            }
        }

        public new double MaxTriangleArea
        {
            get
            {
                double retVal = 0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.TinSurface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.TinSurface;
                        retVal = surf.GetTinProperties().MaximumTriangleArea;
                    });
                }

                return retVal;
            }
        }

        public new double MinTriangleArea
        {
            get
            {
                double retVal = 0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.TinSurface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.TinSurface;
                        retVal = surf.GetTinProperties().MinimumTriangleArea;
                    });
                }

                return retVal;
            }
        }

        public new double MaxTriangleLength
        {
            get
            {
                double retVal = 0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.TinSurface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.TinSurface;
                        retVal = surf.GetTinProperties().MaximumTriangleLength;
                    });
                }

                return retVal;
            }
        }

        public new double MinTriangleLength
        {
            get
            {
                double retVal = 0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.TinSurface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.TinSurface;
                        retVal = surf.GetTinProperties().MinimumTriangleLength;
                    });
                }

                return retVal;
            }
        }

        /// <summary>
        /// Terrain properties are also read through the TinSurface view; SurfaceArea2D is the
        /// planimetric area and SurfaceArea3D below is the area measured along the slopes.
        /// </summary>
        public new double SurfaceArea2D
        {
            get
            {
                double retVal = 0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.TinSurface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.TinSurface;
                        retVal = surf.GetTerrainProperties().SurfaceArea2D;
                    });
                }

                return retVal;
            }
        }

        public new double SurfaceArea3D
        {
            get
            {
                double retVal = 0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.TinSurface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.TinSurface;
                        retVal = surf.GetTerrainProperties().SurfaceArea3D;
                    });
                }

                return retVal;
            }
        }

        /// <summary>
        /// Grade and slope statistics come from the terrain properties, read through the TinSurface
        /// view; each returns 0 when ObjectId is Null.
        /// </summary>
        public new double MinGradeSlope
        {
            get
            {
                double retVal = 0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.TinSurface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.TinSurface;
                        retVal = surf.GetTerrainProperties().MinimumGradeOrSlope;
                    });
                }

                return retVal;
            }
        }

        public new double MaxGradeSlope
        {
            get
            {
                double retVal = 0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.TinSurface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.TinSurface;
                        retVal = surf.GetTerrainProperties().MaximumGradeOrSlope;
                    });
                }

                return retVal;
            }
        }

        public new double MeanGradeSlope
        {
            get
            {
                double retVal = 0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.TinSurface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.TinSurface;
                        retVal = surf.GetTerrainProperties().MeanGradeOrSlope;
                    });
                }

                return retVal;
            }
        }

        /// <summary>
        /// The grid statistics from here on view the object as a GridSurface; each returns 0 when
        /// ObjectId is Null.
        /// </summary>
        public new double Orientation
        {
            get
            {
                double retVal = 0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.GridSurface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.GridSurface;
                        retVal = surf.GetGridProperties().Orientation;
                    });
                }

                return retVal;
            }
        }

        /// <summary>
        /// Cell spacing along X; grid volume surfaces created by the view-model constructor start
        /// with 5 here.
        /// </summary>
        public new double GridSpacingX
        {
            get
            {
                double retVal = 0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.GridSurface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.GridSurface;
                        retVal = surf.GetGridProperties().SpacingX;
                    });
                }

                return retVal;
            }
        }

        public new double GridSpacingY
        {
            get
            {
                double retVal = 0;

                if (ObjectId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                    (tr) =>
                    {
                        CivilDb.GridSurface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.GridSurface;
                        retVal = surf.GetGridProperties().SpacingY;
                    });
                }

                return retVal;
            }
        }

        /// <summary>
        /// Set only when a constructor recognised a volume surface; null otherwise.
        /// </summary>
        public ISurfaceAnalysis SurfaceAnalysis => _surfAnalysis;
        #endregion Public Properties

        #region Constructor
        /// <summary>
        /// Wraps an existing drawing object. The base constructor receives the id first; ObjectId
        /// is then assigned again here and may be cleared to Null below, after which most live
        /// getters return their defaults.
        /// </summary>
        public VolumeSurface(ObjectId surfaceId)
        : base(surfaceId)
        {
            ObjectId = surfaceId;

            // A Null id skips every read, leaving the type, factors and wrappers at their default
            // values.
            if (!surfaceId.IsNull)
            {
                AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
                (tr) =>
                {
                    CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;
                    if (surf != null)
                    {
                        // Exact type checks: a plain TIN or grid surface is rejected by clearing
                        // ObjectId, while a volume surface has a different runtime type and is
                        // kept.
                        if (surf.GetType() == typeof(CivilDb.TinSurface))
                        {
                            ObjectId = ObjectId.Null;
                        }

                        if (surf.GetType() == typeof(CivilDb.GridSurface))
                        {
                            ObjectId = ObjectId.Null;
                        }

                        // IsVolumeSurface is insufficient to tell the difference between TIN and Grid Volume Surfaces.
                        if (surf.IsVolumeSurface)
                        {
                            // Stays null when the runtime type is neither volume type; in that
                            // case the factors and the base and comparison wrappers are not set.
                            CivilDb.VolumeSurfaceProperties surfVolProps = null;

                            if (surf.GetType() == typeof(CivilDb.TinVolumeSurface))
                            {
                                _type = SurfaceType.TinVolumeSurface;
                                // The object is opened a second time through AutoCAD.GetDBObject
                                // with the original surfaceId, rather than through tr, to read its
                                // volume properties.
                                surfVolProps = (AutoCAD.GetDBObject(surfaceId, OpenMode.ForRead, AutoCAD.Active.Database) as CivilDb.TinVolumeSurface).GetVolumeProperties();
                            }

                            if (surf.GetType() == typeof(CivilDb.GridVolumeSurface))
                            {
                                _type = SurfaceType.GridVolumeSurface;
                                surfVolProps = (AutoCAD.GetDBObject(surfaceId, OpenMode.ForRead, AutoCAD.Active.Database) as CivilDb.GridVolumeSurface).GetVolumeProperties();
                            }

                            if (surfVolProps != null)
                            {
                                // The factors are copied once here; later edits made in the
                                // drawing are not reflected by CutFactor or FillFactor.
                                _cut = surfVolProps.CutFactor;
                                _fill = surfVolProps.FillFactor;
                                // The base and comparison ids stored in the volume properties are
                                // wrapped as plain Surface objects, not as volume wrappers.
                                _baseSurface = new Surface(surfVolProps.BaseSurface);
                                _comparisonSurface = new Surface(surfVolProps.ComparisonSurface);
                            }

                            // The style and analysis wrappers are built for any volume surface,
                            // even when surfVolProps stayed null.
                            if (surf != null)
                            {
                                _surfStyle = new SurfaceStyle(surf.StyleId);
                                _surfAnalysis = new SurfaceAnalysis(surf);
                            }
                        }
                    }
                    else
                    {
                        // An id that does not open as a Civil 3D surface is cleared, so this
                        // wrapper behaves as empty.
                        ObjectId = ObjectId.Null;
                    }
                });
            }
        }

        /// <summary>
        /// Only Surface instances can supply an id; any other ISurface implementation, or null, is
        /// passed to CreateSurface as ObjectId.Null. CreateSurface is inherited, so this class's
        /// private fields such as _type and _surfStyle stay at their defaults.
        /// </summary>
        public VolumeSurface(string newSurfaceName, SurfaceType newSurfaceType, Database database = null,
        ISurface baseSurface = null, ISurface comparisonSurface = null, double gridX = 5, double gridY = 5, double gridOrientation = 0.0)
        {
            Surface baseSurf = baseSurface as Surface;
            Surface compSurf = comparisonSurface as Surface;
            CreateSurface(newSurfaceName, newSurfaceType, database, baseSurf != null ? baseSurf.ObjectId : ObjectId.Null,
                          compSurf != null ? compSurf.ObjectId : ObjectId.Null, gridX, gridY, gridOrientation);
        }

        /// <summary>
        /// Overload that takes ids: all of the work happens in the base constructor, and this
        /// class's private fields keep their defaults.
        /// </summary>
        public VolumeSurface(string newSurfaceName, SurfaceType newSurfaceType, Database database = null,
        ObjectId? baseSurfaceId = null, ObjectId? comparisonSurfaceId = null, double gridX = 5, double gridY = 5, double gridOrientation = 0.0)
        : base(newSurfaceName, newSurfaceType, database, baseSurfaceId, comparisonSurfaceId, gridX, gridY, gridOrientation)
        { }
        #endregion Constructor

        #region Constructor (vm)
        /// <summary>
        /// Creates a new volume surface in the active Civil 3D document from names held by the view
        /// model. A null or empty Type skips everything, so no surface is created and no fields are
        /// set.
        /// </summary>
        public VolumeSurface(VmVolumeSurface vmVolSurface)
        {
            if (!string.IsNullOrEmpty(vmVolSurface.Type))
            {
                // Type is compared with the localized UI strings, so it must match the displayed
                // text exactly; an unmatched string leaves _type at its default, and the create
                // branches below then run only if that default equals one of the two volume types.
                if (vmVolSurface.Type == CalviVex.Localization.UIStrings.SurfaceTypeGridVolume)
                {
                    _type = SurfaceType.GridVolumeSurface;
                }

                if (vmVolSurface.Type == CalviVex.Localization.UIStrings.SurfaceTypeTinVolume)
                {
                    _type = SurfaceType.TinVolumeSurface;
                }

                // The surfaces and the style are resolved by name before creation, and their
                // wrappers are stored even if the creation below fails.
                ObjectId baseSurfaceId = Civil3D.SurfaceIdByName(vmVolSurface.BaseSurfaceName,
                                                                 Civil3D.Active.CivilDocument);
                _baseSurface = new Surface(baseSurfaceId);

                ObjectId compSurfaceId = Civil3D.SurfaceIdByName(vmVolSurface.ComparisonSurfaceName,
                                                                 Civil3D.Active.CivilDocument);
                _comparisonSurface = new Surface(compSurfaceId);

                ObjectId surfStyleId = Civil3D.Styles.SurfaceStyleByName(vmVolSurface.StyleName, Civil3D.Active.CivilDocument);
                _surfStyle = new SurfaceStyle(surfStyleId);

                // Creation errors are logged instead of thrown, so the constructor returns
                // normally and ObjectId keeps whatever value it already had.
                try
                {
                    if (_type == SurfaceType.TinVolumeSurface)
                    {
                        ObjectId = CivilDb.TinVolumeSurface.Create(vmVolSurface.Name, baseSurfaceId, compSurfaceId, surfStyleId);
                    }

                    // The grid spacing of 5 by 5 and orientation of 0 are fixed here and do not
                    // take the gridX, gridY or gridOrientation parameters of the other
                    // constructors.
                    if (_type == SurfaceType.GridVolumeSurface)
                    {
                        // Initial Civil3D default values.
                        ObjectId = CivilDb.GridVolumeSurface.Create(vmVolSurface.Name, baseSurfaceId, compSurfaceId, 5, 5, 0, surfStyleId);
                    }
                }
                catch (Exception e)
                {
                    CalviVex.Modules.Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData(e.Message));
                }

                // Setup after creation runs only when creation produced an id.
                if (!ObjectId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Drawing,
                    (tr) =>
                    {
                        CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForWrite) as CivilDb.Surface;

                        // The boundary comes from the view model's object handle; a handle of 0 or
                        // less skips the boundary step entirely.
                        if (vmVolSurface.BoundaryObject != null)
                        {
                            ObjectIdCollection objIds = new ObjectIdCollection();
                            long bndryhandle = vmVolSurface.BoundaryObject.Handle;

                            if (bndryhandle > 0)
                            {
                                // The numeric handle is turned into an AutoCAD Handle and resolved
                                // to an id in the active database; that id is the only entry in
                                // the collection.
                                Handle boundaryHandle = new Handle(bndryhandle);
                                objIds.Add(AutoCAD.GetObjectId(boundaryHandle, AutoCAD.Active.Database));

                                try
                                {
                                    if (surf != null)
                                    {
                                        // Adds a data-clip boundary using the view model's
                                        // mid-ordinate distance and non-destructive flag, then
                                        // rebuilds the surface so the boundary takes effect. If
                                        // either call throws, the error is logged and the
                                        // transaction still commits.
                                        surf.BoundariesDefinition.AddBoundaries(objIds, vmVolSurface.MidOrdinateDistance,
                                        Autodesk.Civil.SurfaceBoundaryType.DataClip, vmVolSurface.NonDestructiveBoundary);
                                        surf.Rebuild();
                                    }
                                }
                                catch (Exception e)
                                {
                                    CalviVex.Modules.Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData(e.Message));
                                }
                            }
                        }

                        // The style and analysis are read again from the created surface,
                        // replacing the wrapper built earlier from the style name.
                        if (surf != null)
                        {
                            _surfStyle = new SurfaceStyle(surf.StyleId);
                            _surfAnalysis = new SurfaceAnalysis(surf);
                        }
                    });
                }
            }
        }
        #endregion Constructor (vm)

        #region Public Methods
        /// <summary>
        /// Probes the surface with FindDirectionAtXY and treats any exception as off the surface;
        /// the returned direction is discarded. Each miss adds a Warning entry to the log, so
        /// checking many points off the surface adds many entries.
        /// </summary>
        public bool PointIsOnSurface(IPoint point)
        {
            bool retVal = false;

            AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
            (tr) =>
            {
                CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;

                try
                {
                    surf.FindDirectionAtXY(point.X, point.Y);
                    retVal = true;
                }
                catch (Exception e)
                {
                    CalviVex.Modules.Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData(e.Message, MELMEVEX_Logger.Enums.LogLevel.Warning));
                    retVal = false;
                }
            });

            return retVal;
        }

        /// <summary>
        /// Returns NaN when the lookup throws, for example for a point off the surface, and logs
        /// the exception as a warning. Callers should test the result with double.IsNaN, because
        /// NaN never compares equal to itself.
        /// </summary>
        public double ElevationAtLocation(IPoint point)
        {
            double retVal = double.NaN;

            AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database,
            (tr) =>
            {
                CivilDb.Surface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilDb.Surface;

                try
                {
                    retVal = surf.FindElevationAtXY(point.X, point.Y);
                }
                catch (Exception e)
                {
                    CalviVex.Modules.Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData(e.Message, MELMEVEX_Logger.Enums.LogLevel.Warning));
                }
            });

            return retVal;
        }

        /// <summary>
        /// Returns null unless the wrapper has an object and Type equals SurfaceType.TinVolumeSurface.
        /// </summary>
        public ISurfaceTriangle TriangleAtPoint(IPoint point)
        {
            ISurfaceTriangle surfTri = null;

            // Type returns _type, so only a wrapper whose constructor recognised a TIN volume
            // surface passes this check.
            if (ObjectId != ObjectId.Null && Type == SurfaceType.TinVolumeSurface)
            {
                // Opened through AutoCAD.GetDBObject rather than inside a transaction wrapper; the
                // triangle found at the point's X and Y is wrapped directly in a SurfaceTriangle.
                CivilDb.TinSurface surf = AutoCAD.GetDBObject(ObjectId, OpenMode.ForRead, AutoCAD.Active.Database) as CivilDb.TinSurface;
                CivilDb.TinSurfaceTriangle tri = surf.FindTriangleAtXY(point.X, point.Y);
                surfTri = new SurfaceTriangle(tri);
            }

            return surfTri;
        }
        #endregion Public Methods
    }
}

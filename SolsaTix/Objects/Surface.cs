/*
 * Wraps one Civil 3D surface, found by its ObjectId, behind the ISurface interface so callers can
 * read statistics, list its labels, change its style and rebuild setting, and add contours,
 * boundaries or a pasted surface. Most members open the surface afresh inside an
 * AutoCAD.UsingTransactionCommit or UsingTransactionAbort callback, copy one value into a local
 * and return it. The only state kept between calls is the surface type, the cached style and the
 * analysis object. Readers fall back to a default (0, an infinity, NaN, null or an empty list)
 * when the id is null, the object is not the expected surface class, or the Civil call throws.
 * Constructors either attach to an existing surface or create a new one, then fill that cached
 * state. The label getters also search the active drawing when the surface lies in an external
 * reference.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using MELMEVEX_Logger;
using MELMEVEX_Logger.Enums;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;
using static SolsaTix.Classes.Civil3D.Settings;
using SolsaTix.Modules;
using SolsaTix.Objects.Styles;
using CalviVex.Modules;
using System;
using System.Collections.Generic;
using System.Linq;
using CivilSurface = Autodesk.Civil.DatabaseServices.Surface;

namespace SolsaTix.Objects
{
    /// <summary>
    /// Adapter over Autodesk.Civil.DatabaseServices.Surface, aliased CivilSurface to avoid a clash
    /// with this class's own name. Statistic getters each open their own transaction, so reading
    /// several values costs one transaction per value.
    /// </summary>
    public class Surface : MelmevexCivilEntity, ISurface
    {
            /// <summary>
            /// Cached kind of surface. It is set by SetType in the attaching constructors, or
            /// directly by CreateSurface, and nothing in this class changes it afterwards. Area2D,
            /// Area3D, AddContours, PasteSurface and TriangleAtPoint branch on it rather than on
            /// the live object.
            /// </summary>
            private SurfaceType type;
			/// <summary>
			/// Hides the base Style. It prefers the style captured at construction or last set and reads the
			/// current StyleId only when none was captured.
			/// </summary>
			public new ISurfaceStyle Style
			{
				get
				{
					ISurfaceStyle retVal = null;
                
					// Once cached, this value is returned; the setter keeps it in step with
					// StyleId.
					if (_surfStyle is not null)
                    {
                    	retVal = _surfStyle;
                    }
                    else if (ObjectId != ObjectId.Null)
                    {
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    retVal = new SurfaceStyle(surf.StyleId);
                                }
                            }
                        );
                    }
                    return retVal;
                }
                // Writes only when ParentDrawing is the active drawing and the id is set;
                // otherwise the assignment is dropped without an error, for example for a surface
                // read from an external reference.
                set
                {
                	if (ParentDrawing.Equals(AutoCAD.Active.Drawing) && ObjectId != ObjectId.Null)
                    {
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForWrite) is CivilSurface surf)
                                {
                                    // The value must be a non-null SurfaceStyle: the cast throws
                                    // InvalidCastException for another ISurfaceStyle
                                    // implementation. The cache is updated only after the StyleId
                                    // write, so a failed open leaves the old cached style.
                                    surf.StyleId = ((SurfaceStyle) value).ObjectId;
                                    _surfStyle = value;
                                }
                            }
                        );
                    }
                }
			}
				
			/// <summary>
			/// Returns the cached enum from construction and does not re-read the drawing, so it
			/// reports the kind found by SetType or chosen in CreateSurface.
			/// </summary>
			public SurfaceType Type
			{
				get
				{
					return type;
				}
			}
			
			/// <summary>
			/// Reads and writes the Civil AutoRebuild flag directly, with no cached copy.
			/// </summary>
			public bool RebuildAutomatic
			{
				get
				{
					bool retVal = false;
                
					// Unlike the other readers, the getter does not test for a null id first; the
					// flag comes back false when the opened object is not a CivilSurface.
					AutoCAD.UsingTransactionCommit(
                        ParentDrawing,
                        tr =>
                        {
                            if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                            {
                                retVal = surf.AutoRebuild;
                            }
                        }
                    );
                    return retVal;
				}
				set
				{
					// The same rule as the Style setter: changes are applied only when
					// ParentDrawing is the active drawing, and are silently skipped otherwise.
					if (ParentDrawing.Equals(AutoCAD.Active.Drawing))
                    {
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForWrite) is CivilSurface surf)
                                {
                                    surf.AutoRebuild = value;
                                }
                            }
                        );
					}
				}
			}
					
			/// <summary>
			/// Classifies the surface from the caller's point of view in the active drawing.
			/// </summary>
			public override ReferenceType ReferenceType
			{
				get
				{
					
					// The order of tests matters. A data reference is reported as DataReference
					// even when ParentDrawing differs from the active drawing. Example:
					// IsDataReference true and a foreign ParentDrawing gives DataReference, not
					// ExternalReference. Only a surface that is neither gives None.
					if (IsDataReference)
					{
						return ReferenceType.DataReference;
					}
					if (!ParentDrawing.Equals(AutoCAD.Active.Drawing))
					{
						return ReferenceType.ExternalReference;
					}
					return ReferenceType.None;
				}
			}
        	
			/// <summary>
			/// Builds a fresh list on each read: first the label groups that Civil lists for this
			/// surface, then, for an xref surface, matching label groups found in the active
			/// drawing. Returns an empty list when the id is null.
			/// </summary>
			public List<ISurfaceContourLabelGroup> ContourLabelGroups
			{
				get
				{
					List<ISurfaceContourLabelGroup> retVal = new List<ISurfaceContourLabelGroup>();
					
					if (ObjectId != ObjectId.Null)
					{
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                // GetAvailableLabelGroupIds is a static Civil lookup keyed by the
                                // surface id. These wrappers use the single-argument constructor,
                                // while the xref ones below also receive this surface.
                                foreach (ObjectId lblId in SurfaceContourLabelGroup.GetAvailableLabelGroupIds(ObjectId))
                                {
                                    retVal.Add(new
                                        Labels.SurfaceContourLabelGroup(lblId));
                                }
                            }
                        );
                        
                        // For a surface in an external reference, labels placed in the host
                        // drawing are not part of the lookup above, so they are collected by a
                        // selection over the whole active drawing.
                        if (IsInXRef)
                        {
                            TypedValue[] tvs = new TypedValue[1];
                            // DXF group code 0 filters by entity type name, so SelectAll returns
                            // only contour label group entities.
                            tvs.SetValue(new TypedValue(0, "AECC_SURFACE_CONTOUR_LABEL_GROUP"), 0);
                            SelectionFilter filter = new SelectionFilter(tvs);

                            // SelectAll runs against the active editor's drawing, not
                            // ParentDrawing. Value is null when nothing matches, which gives
                            // no ids here.
                            foreach (ObjectId selId in AutoCAD.Active.Editor.SelectAll(filter).Value?.GetObjectIds() ?? new ObjectId[0])
                            {
                                SurfaceContourLabelGroup label =
                                    AutoCAD.GetDBObject(selId, OpenMode.ForRead, null) as SurfaceContourLabelGroup;
                                
                                // Keeps only labels whose FeatureId is this surface's id, dropping
                                // labels of other surfaces in the same drawing.
                                if (label.FeatureId == ObjectId)
                                {
                                    ISurfaceContourLabelGroup xLabel =
                                        new Labels.SurfaceContourLabelGroup(selId, this);
                                    
                                    // Duplicates are judged by the wrapper's own equality, so
                                    // whether a label already found above is skipped depends on
                                    // how Labels.SurfaceContourLabelGroup compares instances.
                                    if (!retVal.Contains(xLabel))
                                    {
                                        retVal.Add(xLabel);
                                    }
                                }
                            }
                        }
					}
					return retVal;
				}
			}
				
			
			
			/// <summary>
			/// Same two-step collection as ContourLabelGroups, for elevation labels. Here the xref
			/// search runs even when the id is null.
			/// </summary>
			public List<ISurfaceElevationLabel> ElevationLabels
			{
				get
				{
					List<ISurfaceElevationLabel> retVal = new List<ISurfaceElevationLabel>();

                    if (ObjectId != ObjectId.Null)
                    {                        
                        // This lookup runs without opening a transaction of its own, unlike the
                        // contour group lookup.
                        foreach (ObjectId lblId in
                                 SurfaceElevationLabel.GetAvailableSurfaceElevationLabelIds(ObjectId))
                        {
                            retVal.Add(new Labels.SurfaceElevationLabel(lblId));
                        }
                    }

                    // Scans the active editor's drawing for elevation label entities attached to
                    // this surface's id. It skips those already present by wrapper equality.
                    if (IsInXRef)
                    {
                        TypedValue[] tvs = new TypedValue[1];
                        tvs.SetValue(new TypedValue(0, "AECC_SURFACE_ELEVATION_LABEL"), 0);
                        SelectionFilter filter = new SelectionFilter(tvs);

                        foreach (ObjectId selId in AutoCAD.Active.Editor.SelectAll(filter).Value?.GetObjectIds() ?? new ObjectId[0])
                        {
                            SurfaceElevationLabel label =
                                AutoCAD.GetDBObject(selId, OpenMode.ForRead, null) as SurfaceElevationLabel;

                            if (label.FeatureId == ObjectId)
                            {
                                ISurfaceElevationLabel xLabel =
                                    new Labels.SurfaceElevationLabel(selId, this);

                                if (!retVal.Contains(xLabel))
                                {
                                    retVal.Add(xLabel);
                                }
                            }
                        }
                    }

                    return retVal;
                }
			}
			
			/// <summary>
			/// Same pattern for slope labels: Civil's list for the id, plus the host-drawing
			/// matches for an xref surface, filtered by FeatureId.
			/// </summary>
			public List<ISurfaceSlopeLabel> SlopeLabels
			{
				get
				{
					List<ISurfaceSlopeLabel> retVal = new List<ISurfaceSlopeLabel>();
					
                    if (ObjectId != ObjectId.Null)
                    {	
                        foreach (ObjectId lblId in SurfaceSlopeLabel.GetAvailableSurfaceSlopeLabelIds(ObjectId))
                        {
                            retVal.Add(new Labels.SurfaceSlopeLabel(lblId));
                        }
                    }

                    if (IsInXRef)
                    {
                        TypedValue[] tvs = new TypedValue[1];
                        tvs.SetValue(new TypedValue(0, "AECC_SURFACE_SLOPE_LABEL"), 0);
                        SelectionFilter filter = new SelectionFilter(tvs);

                        foreach (ObjectId selId in AutoCAD.Active.Editor.SelectAll(filter).Value?.GetObjectIds() ?? new ObjectId[0])
                        {
                            SurfaceSlopeLabel label =
                                AutoCAD.GetDBObject(selId, OpenMode.ForRead, null) as SurfaceSlopeLabel;

                            if (label.FeatureId == ObjectId)
                            {
                                ISurfaceSlopeLabel xLabel =
                                    new Labels.SurfaceSlopeLabel(selId, this);

                                if (!retVal.Contains(xLabel))
                                {
                                    retVal.Add(xLabel);
                                }
                            }
                        }
                    }
                    return retVal;
				}
			}
				
			
			/// <summary>
			/// Lowest elevation from GetGeneralProperties, rounded to the drawing's elevation
			/// precision.
			/// </summary>
			public double MinElevation
			{
				get
				{
					// NegativeInfinity, not 0, is returned when the id is null, the object is not
					// a surface, or the read or rounding throws. A caller can tell that case apart
					// from a real elevation of 0.
					double retVal = double.NegativeInfinity;

                    if (ObjectId != ObjectId.Null)
                    {
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    try
                                    {
                                        // Math.Round takes the precision as a count of decimal
                                        // digits. Example: a precision of 2 turns 101.2468 into
                                        // 101.25. A precision outside 0–15 makes Round throw, and
                                        // the catch leaves the infinity.
                                        retVal = System.Math.Round(surf.GetGeneralProperties().MinimumElevation,
                                                            DrawingSettings.AmbientSettings.ElevationPrecision());
                                    }
                                    catch (Exception e)
                                    {
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			/// <summary>
			/// Highest elevation, rounded like MinElevation.
			/// </summary>
			public double MaxElevation
			{
				get
				{
					// PositiveInfinity marks the failure case, mirroring MinElevation's
					// NegativeInfinity.
					double retVal = double.PositiveInfinity;

                    if (ObjectId != ObjectId.Null)
                    {
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    try
                                    {
                                        retVal = System.Math.Round(surf.GetGeneralProperties().MaximumElevation,
                                                            DrawingSettings.AmbientSettings.ElevationPrecision());
                                    }
                                    catch (Exception e)
                                    {
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			/// <summary>
			/// Civil's revision counter for the surface from the general properties; 0 when nothing
			/// could be read.
			/// </summary>
			public int RevisionNumber
			{
				get
				{
					int retVal = 0;
                    
                    if (ObjectId != ObjectId.Null)
                    {
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    try
                                    {
                                        retVal = surf.GetGeneralProperties().RevisionNumber;
                                    }
                                    catch (Exception e)
                                    {
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			/// <summary>
			/// Point count from the general properties; 0 doubles as the failure value, so it
			/// cannot be told apart from an empty surface.
			/// </summary>
			public int NumberOfPoints
			{
				get
				{
					int retVal = 0;
                    
                    if (ObjectId != ObjectId.Null)
                    {
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    try
                                    {
                                        retVal = surf.GetGeneralProperties().NumberOfPoints;
                                    }
                                    catch (Exception e)
                                    {
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			/// <summary>
			/// The four extent getters read the general properties' bounding coordinates. Each
			/// returns 0 on failure, which is also a legal coordinate.
			/// </summary>
			public double MinXCoordinate
			{
				get
				{
					double retVal = 0;
                    
                    if (ObjectId != ObjectId.Null)
                    {
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    try
                                    {
                                        retVal = surf.GetGeneralProperties().MinimumCoordinateX;
                                    }
                                    catch (Exception e)
                                    {
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			
			/// <summary>
			/// Largest X of the surface extents; 0 when unreadable.
			/// </summary>
			public double MaxXCoordinate
			{
				get
				{
					double retVal = 0;
                    
                    if (ObjectId != ObjectId.Null)
                    {
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    try
                                    {
                                        retVal = surf.GetGeneralProperties().MaximumCoordinateX;
                                    }
                                    catch (Exception e)
                                    {
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			
			/// <summary>
			/// Smallest Y of the surface extents; 0 when unreadable.
			/// </summary>
			public double MinYCoordinate
			{
				get
				{
					double retVal = 0;
                    
                    if (ObjectId != ObjectId.Null)
                    {
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    try
                                    {
                                        retVal = surf.GetGeneralProperties().MinimumCoordinateY;
                                    }
                                    catch (Exception e)
                                    {
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			
			/// <summary>
			/// Largest Y of the surface extents; 0 when unreadable.
			/// </summary>
			public double MaxYCoordinate
			{
				get
				{
					double retVal = 0;
                    
                    if (ObjectId != ObjectId.Null)
                    {
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    try
                                    {
                                        retVal = surf.GetGeneralProperties().MaximumCoordinateY;
                                    }
                                    catch (Exception e)
                                    {
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			
			/// <summary>
			/// Mean elevation is returned unrounded, unlike MinElevation and MaxElevation. It is 0
			/// when unreadable.
			/// </summary>
			public double MeanElevation
			{
				get
				{
					double retVal = 0;
                    
                    if (ObjectId != ObjectId.Null)
                    {
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    try
                                    {
                                        retVal = surf.GetGeneralProperties().MeanElevation;
                                    }
                                    catch (Exception e)
                                    {
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			
			/// <summary>
			/// Triangle statistics exist only on TIN surfaces; any other surface class yields 0.
			/// </summary>
			public int NumberOfTriangles
			{
				get
				{
					int retVal = 0;
                    
                    if (ObjectId != ObjectId.Null)
                    {
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    // This pattern test accepts TinSurface and any class derived
                                    // from it, so it is broader than the exact-type check in
                                    // SetType.
                                    if (surf is TinSurface tin)
                                    {
                                        try
                                        {
                                            retVal = tin.GetTinProperties().NumberOfTriangles;
                                        }
                                        catch (Exception e)
                                        {
                                        }
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			
			/// <summary>
			/// Largest triangle area from GetTinProperties; 0 for non-TIN surfaces or on failure.
			/// </summary>
			public double MaxTriangleArea
			{
				get
				{
					double retVal = 0;
                    
                    if (ObjectId != ObjectId.Null)
                    {
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    if (surf is TinSurface tin)
                                    {
                                        try
                                        {
                                            retVal = tin.GetTinProperties().MaximumTriangleArea;
                                        }
                                        catch (Exception e)
                                        {
                                        }
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			
			/// <summary>
			/// Smallest triangle area; 0 for non-TIN surfaces or on failure.
			/// </summary>
			public double MinTriangleArea
			{
				get
				{
					double retVal = 0;
                    
                    if (ObjectId != ObjectId.Null)
                    {
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    if (surf is TinSurface tin)
                                    {
                                        try
                                        {
                                            retVal = tin.GetTinProperties().MinimumTriangleArea;
                                        }
                                        catch (Exception e)
                                        {
                                        }
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			
			/// <summary>
			/// Longest triangle edge from the TIN properties; 0 when unavailable.
			/// </summary>
			public double MaxTriangleLength
			{
				get
				{
					double retVal = 0;
                    
                    if (ObjectId != ObjectId.Null)
                    {
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    if (surf is TinSurface tin)
                                    {
                                        try
                                        {
                                            retVal = tin.GetTinProperties().MaximumTriangleLength;
                                        }
                                        catch (Exception e)
                                        {
                                        }
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			
			/// <summary>
			/// Shortest triangle edge from the TIN properties; 0 when unavailable.
			/// </summary>
			public double MinTriangleLength
			{
				get
				{
					double retVal = 0;
                    
                    if (ObjectId != ObjectId.Null)
                    {
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    if (surf is TinSurface tin)
                                    {
                                        try
                                        {
                                            retVal = tin.GetTinProperties().MinimumTriangleLength;
                                        }
                                        catch (Exception e)
                                        {
                                        }
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			/// <summary>
			/// Sums, in plan, the areas of TIN triangles that have at least one vertex at or below
			/// elevation 0. It walks the triangles itself rather than reading Civil's terrain
			/// properties. The result is 0 for any type other than TinSurface.
			/// </summary>
			public double Area2D
			{
				get
				{
					double area2d = 0;

                    // Gated on the cached type, so a surface that SetType classified as a volume
                    // surface returns 0 here.
                    if (type == SurfaceType.TinSurface)
                    {
                    	// Opens the object through the active database with UsingTransactionAbort,
                    	// while SurfaceArea2D and the other readers use ParentDrawing.
                    	AutoCAD.UsingTransactionAbort(
                            AutoCAD.Active.Database,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is TinSurface tin)
                                {
                                    try
                                    {
                                        TinSurfaceTriangleCollection tris = tin.Triangles;

                                        foreach (TinSurfaceTriangle tri in tris)
                                        {
                                            // The single `|` evaluates all three comparisons, with
                                            // the same result as `||`. Example: vertex Z values of
                                            // -1, 2 and 2 include the triangle, while 1, 2 and 3
                                            // skip it.
                                            if ((tri.Vertex1.Location.Z <= 0) |
                                                (tri.Vertex2.Location.Z <= 0) |
                                                (tri.Vertex3.Location.Z <= 0))
                                            {
                                                Point2d p1 = new Point2d(tri.Vertex1.Location.X, tri.Vertex1.Location.Y);
                                                Point2d p2 = new Point2d(tri.Vertex2.Location.X, tri.Vertex2.Location.Y);
                                                Point2d p3 = new Point2d(tri.Vertex3.Location.X, tri.Vertex3.Location.Y);

                                                // Z is dropped, so the helper receives the triangle
                                                // projected onto the XY plane. An exception partway
                                                // through the loop keeps the partial sum gathered so
                                                // far.
                                                area2d += Modules.Math.AreaOfTriangle(p1, p2, p3);
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                    }
                                }
                            }
                        );
                    }
                    return area2d;
				}
			}
			
			
			/// <summary>
			/// Same selection of triangles as Area2D, at or below elevation 0, but passes full 3D
			/// points, so sloped triangles contribute their true area rather than their footprint.
			/// </summary>
			public double Area3D
			{
				get
				{
					double area3d = 0;
                    
                    if (type == SurfaceType.TinSurface)
                    {
                    	AutoCAD.UsingTransactionAbort(
                            AutoCAD.Active.Database,
                            tr =>
                            {
                                // The third argument lets GetObject open the surface even if it is
                                // erased; Area2D does not pass it.
                                if (tr.GetObject(ObjectId, OpenMode.ForRead, true) is TinSurface tin)
                                {
                                    try
                                    {
                                        TinSurfaceTriangleCollection tris = tin.Triangles;

                                        foreach (TinSurfaceTriangle tri in tris)
                                        {
                                            if ((tri.Vertex1.Location.Z <= 0) |
                                                (tri.Vertex2.Location.Z <= 0) |
                                                (tri.Vertex3.Location.Z <= 0))
                                            {
                                                Point3d p1 = new Point3d(tri.Vertex1.Location.X,
                                                                         tri.Vertex1.Location.Y,
                                                                         tri.Vertex1.Location.Z);
                                                Point3d p2 = new Point3d(tri.Vertex2.Location.X,
                                                                         tri.Vertex2.Location.Y,
                                                                         tri.Vertex2.Location.Z);
                                                Point3d p3 = new Point3d(tri.Vertex3.Location.X,
                                                                         tri.Vertex3.Location.Y,
                                                                         tri.Vertex3.Location.Z);

                                                // Calls the Point3d overload of
                                                // Modules.Math.AreaOfTriangle, keeping the Z of each
                                                // vertex.
                                                area3d += Modules.Math.AreaOfTriangle(p1, p2, p3);
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                    }
                                }
                            }
                        );
                    }
                    return area3d;
				}
			}
			
			
			/// <summary>
			/// Civil's own plan area from the terrain properties of a TIN. Unlike Area2D, it covers
			/// every triangle, not only those at or below 0.
			/// </summary>
			public double SurfaceArea2D
			{
				get
				{
					double retVal = 0;
                    
                    // This getter alone also requires a non-null ParentDrawing before opening a
                    // transaction.
                    if (ObjectId != ObjectId.Null && ParentDrawing is not null)
                    {
                    	AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    if (surf is TinSurface tin)
                                    {
                                        try
                                        {
                                            retVal = tin.GetTerrainProperties().SurfaceArea2D;
                                        }
                                        catch (Exception e)
                                        {
                                        }
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			
			/// <summary>
			/// Civil's 3D area from the terrain properties; 0 for non-TIN surfaces or on failure.
			/// </summary>
			public double SurfaceArea3D
			{
				get
				{
					double retVal = 0;
                    
                    if (ObjectId != ObjectId.Null)
                    {
                    	AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    if (surf is TinSurface tin)
                                    {
                                        try
                                        {
                                            retVal = tin.GetTerrainProperties().SurfaceArea3D;
                                        }
                                        catch (Exception e)
                                        {
                                        }
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			
			/// <summary>
			/// The three grade getters read the terrain statistics of any TinSurface, including
			/// derived classes. They return 0 for grids or on failure, so 0 is ambiguous with a
			/// flat surface.
			/// </summary>
			public double MinGradeSlope
			{
				get
				{
					double retVal = 0;
                    
                    if (ObjectId != ObjectId.Null)
                    {
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    if (surf is TinSurface tin)
                                    {
                                        try
                                        {
                                            retVal = tin.GetTerrainProperties().MinimumGradeOrSlope;
                                        }
                                        catch (Exception e)
                                        {
                                        }
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			
			/// <summary>
			/// Steepest grade or slope from the terrain properties.
			/// </summary>
			public double MaxGradeSlope
			{
				get
				{
					double retVal = 0;
                    
                    if (ObjectId != ObjectId.Null)
                    {
                    	AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    if (surf is TinSurface tin)
                                    {
                                        try
                                        {
                                            retVal = tin.GetTerrainProperties().MaximumGradeOrSlope;
                                        }
                                        catch (Exception e)
                                        {
                                        }
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			
			/// <summary>
			/// Mean grade or slope from the terrain properties.
			/// </summary>
			public double MeanGradeSlope
			{
				get
				{
					double retVal = 0;
                    
                    if (ObjectId != ObjectId.Null)
                    {
                    	AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    if (surf is TinSurface tin)
                                    {
                                        try
                                        {
                                            retVal = tin.GetTerrainProperties().MeanGradeOrSlope;
                                        }
                                        catch (Exception e)
                                        {
                                        }
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
				
			
			/// <summary>
			/// Grid orientation from GetGridProperties; the value is only meaningful for grid
			/// surfaces.
			/// </summary>
			public double Orientation
			{
				get
				{
					double retVal = 0;
                    
                    if (ObjectId != ObjectId.Null)
                    {
                    	AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    // Matches GridSurface and classes derived from it; a TIN
                                    // surface falls through and returns 0.
                                    if (surf is GridSurface grid)
                                    {
                                        try
                                        {
                                            retVal = grid.GetGridProperties().Orientation;
                                        }
                                        catch (Exception e)
                                        {
                                        }
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			
			/// <summary>
			/// Grid spacing along X; 0 for non-grid surfaces or when the read throws.
			/// </summary>
			public double GridSpacingX
			{
				get
				{
					double retVal = 0;
                    
                    if (ObjectId != ObjectId.Null)
                    {
                    	AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    if (surf is GridSurface grid)
                                    {
                                        try
                                        {
                                            retVal = grid.GetGridProperties().SpacingX;
                                        }
                                        catch (Exception e)
                                        {
                                        }
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
			
			
			/// <summary>
			/// Grid spacing along Y; 0 for non-grid surfaces or when the read throws.
			/// </summary>
			public double GridSpacingY
			{
				get
				{
					double retVal = 0;

                    if (ObjectId != ObjectId.Null)
                    {
                        AutoCAD.UsingTransactionCommit(
                            ParentDrawing,
                            tr =>
                            {
                                if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                                {
                                    if (surf is GridSurface grid)
                                    {
                                        try
                                        {
                                            retVal = grid.GetGridProperties().SpacingY;
                                        }
                                        catch (Exception e)
                                        {
                                        }
                                    }
                                }
                            }
                        );
                    }
                    return retVal;
				}
			}
             
        	/// <summary>
        	/// Style cached at construction or by the Style setter; null until one of those
        	/// succeeds.
        	/// </summary>
        	private ISurfaceStyle _surfStyle;
			/// <summary>
			/// Exposes the analysis object built in the constructors; null when construction did
			/// not find a Civil surface.
			/// </summary>
			public ISurfaceAnalysis SurfaceAnalysis => _surfAnalysis;
			/// <summary>
			/// Built from the CivilSurface instance opened at construction and not rebuilt
			/// afterwards.
			/// </summary>
			private ISurfaceAnalysis _surfAnalysis;

            /// <summary>
            /// Leaves type, style and analysis unset, so Style falls back to reading StyleId, and
            /// the type-gated members do nothing unless the id and type are assigned later.
            /// </summary>
            public Surface()
            {
            }

            /// <summary>
            /// Attaches to an existing surface by id; a null id gives an object with no cached
            /// state.
            /// </summary>
            public Surface(ObjectId surfaceId) : base(surfaceId)
            {
                ObjectId = surfaceId;
                
                if (!surfaceId.IsNull)
                {
                    // The object is read through the active database, while SetType opens it
                    // through ParentDrawing. The caches are filled only when the id names a
                    // CivilSurface.
                    if (AutoCAD.GetDBObject(surfaceId, OpenMode.ForRead,
                                              AutoCAD.Active.Database) is CivilSurface surf)
                    {
                        // SetType runs before the style and analysis are built; the three caches
                        // are filled together or not at all.
                        SetType();
                        _surfStyle = new SurfaceStyle(surf.StyleId);
                        _surfAnalysis = new SurfaceAnalysis(surf);
                    }
                }
            }
            
            /// <summary>
            /// Attaches to an already opened Civil surface and takes its id from it. An object with
            /// a null id leaves every cache unset.
            /// </summary>
            public Surface(CivilSurface surface) : base(surface)
            {
                if (surface.ObjectId != ObjectId.Null)
                {
                    ObjectId = surface.ObjectId;
                    
                    if (!ObjectId.IsNull)
                    {
                        SetType();
                        _surfStyle = new SurfaceStyle(surface.StyleId);
                        _surfAnalysis = new SurfaceAnalysis(surface);
                    }
                }
            }
            
            /// <summary>
            /// Resolves a handle to an id in the given database, defaulting to the active one, then
            /// fills the caches like the ObjectId constructor.
            /// </summary>
            public Surface(Handle handle, Database database=null) : base(handle, database)
            {
                if (database is null)
                {
                    database = AutoCAD.Active.Database;
                }
                // With createIfNotFound false, no new id is created for an unknown handle; the
                // last argument is 0.
                ObjectId = database.GetObjectId(false, handle, 0);

                if (!ObjectId.IsNull)
                {
                    // The object is opened through the active database even when another database
                    // was passed for the handle lookup.
                    if (AutoCAD.GetDBObject(ObjectId, OpenMode.ForRead,
                                              AutoCAD.Active.Database) is CivilSurface surf)
                    {
                        SetType();
                        _surfStyle = new SurfaceStyle(surf.StyleId);
                        _surfAnalysis = new SurfaceAnalysis(surf);
                    }
                }
            }

            /// <summary>
            /// Creates a new surface in the drawing instead of attaching to one; all work is in
            /// CreateSurface. The grid arguments apply only to grid and grid volume surfaces.
            /// </summary>
            public Surface(string newSurfaceName, SurfaceType newSurfaceType,
                           Database database = null, ObjectId? baseSurfaceId = null,
                           ObjectId? comparisonSurfaceId = null, double gridX = 5,
                           double gridY = 5, double gridOrientation = 0)
            {
                CreateSurface(newSurfaceName, newSurfaceType, database, baseSurfaceId, comparisonSurfaceId, 
                              gridX, gridY, gridOrientation);
            }

            /// <summary>
            /// Creates the Civil surface of the requested kind and stores its id. Volume kinds use
            /// the base and comparison ids, and the grid kinds use spacing and orientation. If no
            /// branch matches, ObjectId keeps its previous value and the caches are not filled from
            /// a new object.
            /// </summary>
            protected void CreateSurface(string newSurfaceName, SurfaceType newSurfaceType,
                                Database database = null, ObjectId? baseSurfaceId = null,
                                ObjectId? comparisonSurfaceId = null, double gridX = 5,
                                double gridY = 5, double gridOrientation = 0)
            {
                if (database is null)
                {
                    database = AutoCAD.Active.Database;
                }

                // The type is taken from the request rather than from SetType, so Type reflects
                // the argument even before the object is read back.
                type = newSurfaceType;
                
                if (newSurfaceType == SurfaceType.TinSurface)
                {
                    ObjectId = TinSurface.Create(database, newSurfaceName);
                }
                else if (newSurfaceType == SurfaceType.GridSurface)
                {
                    ObjectId = GridSurface.Create(database, newSurfaceName, gridX, gridY, gridOrientation);
                }
                else if (newSurfaceType == SurfaceType.TinVolumeSurface &
                                baseSurfaceId != ObjectId.Null & comparisonSurfaceId != ObjectId.Null)
                {
                    // The volume creators take no database argument. Both ids are unwrapped from
                    // ObjectId? only after the comparisons against ObjectId.Null in the condition.
                    ObjectId = TinVolumeSurface.Create(newSurfaceName, (ObjectId) baseSurfaceId, (ObjectId) comparisonSurfaceId);
                }
                else if (newSurfaceType == SurfaceType.GridVolumeSurface &
                                baseSurfaceId != ObjectId.Null & comparisonSurfaceId != ObjectId.Null)
                {
                    ObjectId = GridVolumeSurface.Create(newSurfaceName, (ObjectId) baseSurfaceId, (ObjectId) comparisonSurfaceId, 
                                                          gridX, gridY, gridOrientation);
                }

                // Reads the new surface back to fill the style and analysis caches.
                if (!ObjectId.IsNull)
                {
                    if (AutoCAD.GetDBObject(ObjectId, OpenMode.ForRead,
                                             AutoCAD.Active.Database) is CivilSurface surf)
                    {
                        _surfStyle = new SurfaceStyle(surf.StyleId);
                        _surfAnalysis = new SurfaceAnalysis(surf);
                    }
                }
            }

            /// <summary>
            /// Adds polylines as contour data to a TIN surface and rebuilds it. For any other type
            /// the call returns without a change or an error.
            /// </summary>
            public void AddContours(List<IPolyline> contours,
                                    double midOrdinate = 0.1, double maxDistance = 10,
                                    double weedDistance = 5, double weedAngle = 4)
            {
                if (type == SurfaceType.TinSurface)
                {
                    AutoCAD.UsingTransactionCommit(
                        AutoCAD.Active.Database,
                        tr =>
                        {
                            TinSurface tSurf =
                                AutoCAD.GetDBObject(ObjectId, OpenMode.ForWrite,
                                                      AutoCAD.Active.Database) as TinSurface;
                            
                            ObjectIdCollection idCol = new ObjectIdCollection();

                            // The foreach casts each IPolyline to Polyline, so an element of
                            // another implementation throws InvalidCastException and aborts the
                            // whole add.
                            foreach (Polyline c in contours)
                            {
                                idCol.Add(c.ObjectId);
                            }
                            
                            // Every contour in the call shares the same mid-ordinate, maximum
                            // distance and weeding settings; the defaults are 0.1, 10, 5 and 4.
                            tSurf.ContoursDefinition.AddContours(idCol, midOrdinate, maxDistance,
                                                                 weedDistance, weedAngle);
                            // Rebuilds at once, so the new contours show in the surface without
                            // waiting for AutoRebuild.
                            tSurf.Rebuild();
                        }
                    );
                }
            }

            /// <summary>
            /// Adds one polyline as a boundary and rebuilds. A null boundary skips the work but
            /// still runs an empty transaction.
            /// </summary>
            public void AddBoundary(IPolyline boundary, SurfaceBoundaryType boundaryType, double midOrdinate = 0.1)
            {
                AutoCAD.UsingTransactionCommit(
                    AutoCAD.Active.Database,
                    tr =>
                    {
                        if (boundary != null)
                        {
                            CivilSurface surf =
                                AutoCAD.GetDBObject(ObjectId, OpenMode.ForWrite,
                                                      AutoCAD.Active.Database) as CivilSurface;

                            ObjectIdCollection idCol = new ObjectIdCollection();
                            // The boundary must be a Polyline; the cast throws for other IPolyline
                            // implementations.
                            idCol.Add(((Polyline)boundary).ObjectId);

                            // The boundary kind is translated by name. The enum value's name is
                            // parsed into Autodesk.Civil.SurfaceBoundaryType, so a name with no
                            // Civil counterpart makes Enum.Parse throw ArgumentException.
                            surf.BoundariesDefinition.AddBoundaries(idCol, midOrdinate,
                                                                    (Autodesk.Civil.SurfaceBoundaryType)Enum.Parse(typeof(Autodesk.Civil.SurfaceBoundaryType), boundaryType.ToString()), true);
                            surf.Rebuild();
                        }
                    }
                );
            }

            /// <summary>
            /// Adds several polylines as one boundary definition of a single kind, then rebuilds
            /// once. Unlike AddBoundary, it has no null guard on the list.
            /// </summary>
            public void AddBoundaries(List<IPolyline> boundaries,
                                      SurfaceBoundaryType boundaryType, double midOrdinate = 0.1)
            {
                AutoCAD.UsingTransactionCommit(
                    AutoCAD.Active.Database,
                    tr =>
                    {
                        CivilSurface surf = AutoCAD.GetDBObject(ObjectId, OpenMode.ForWrite,
                                                             AutoCAD.Active.Database) as CivilSurface;
                        ObjectIdCollection idCol = new ObjectIdCollection();
							
                        // The same Polyline cast rule as AddContours applies to each element. An
                        // empty list passes an empty collection and still triggers a rebuild.
                        foreach (Polyline b in boundaries)
                        {
                            idCol.Add(b.ObjectId);
                        }

                        surf.BoundariesDefinition.AddBoundaries(idCol, midOrdinate,
                                                                (Autodesk.Civil.SurfaceBoundaryType)Enum.Parse(typeof(Autodesk.Civil.SurfaceBoundaryType), boundaryType.ToString()), true);
                        surf.Rebuild();
                    }
                );
            }

            /// <summary>
            /// Pastes another surface into this one. It acts only when this surface is a TIN and
            /// otherwise returns without a change.
            /// </summary>
            public void PasteSurface(ISurface surface)
            {
                if (type == SurfaceType.TinSurface)
                {
                    AutoCAD.UsingTransactionCommit(
                        AutoCAD.Active.Database,
                        tr =>
                        {
                            TinSurface dSurf = AutoCAD.GetDBObject(ObjectId, OpenMode.ForWrite,
                                                                     AutoCAD.Active.Database) as TinSurface;
                            // The argument must be this Surface class; any other ISurface becomes
                            // null here and the next line throws NullReferenceException.
                            Surface surf = surface as Surface;
                            
                            // Only the source's id is handed over. Civil reads the source surface
                            // itself, and the rebuild applies the paste.
                            dSurf.PasteSurface(surf.ObjectId);
                            dSurf.Rebuild();
                        }
                    );
                }
            }
            
            /// <summary>
            /// Derives the cached type from the runtime class of the opened object. If none of the
            /// four classes matches, type keeps its current value.
            /// </summary>
            private void SetType()
            {
            	if (!ObjectId.IsNull)
                {
                    AutoCAD.UsingTransactionCommit(
                        ParentDrawing,
                        tr =>
                        {
                            if (tr.GetObject(ObjectId, OpenMode.ForRead) is CivilSurface surf)
                            {
                                // The comparisons use exact types, not `is`, so an object of a
                                // class derived from TinSurface is not classified as TinSurface by
                                // this test. Each test checks for its own class only.
                                if (surf.GetType() == typeof(TinSurface))
                                {
                                    type = SurfaceType.TinSurface;
                                }

                                if (surf.GetType() == typeof(GridSurface))
                                {
                                    type = SurfaceType.GridSurface;
                                }

                                if (surf.GetType() == typeof(TinVolumeSurface))
                                {
                                    type = SurfaceType.TinVolumeSurface;
                                }

                                if (surf.GetType() == typeof(GridVolumeSurface))
                                {
                                    type = SurfaceType.GridVolumeSurface;
                                }
                            }
                        }
                    );
                }
            }

            /// <summary>
            /// Answers by trying an elevation lookup. Any exception, including a point outside the
            /// surface or a failed open, yields false and writes an Error entry to the current log.
            /// </summary>
            public bool PointIsOnSurface(IPoint point)
            {
				bool retVal = false;
                
                AutoCAD.UsingTransactionCommit(
                    ParentDrawing,
                    tr =>
                    {
                        CivilSurface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilSurface;
						
                        try
                        {
                            // The elevation is discarded; only whether the call throws matters. Z
                            // of the point is ignored.
                            surf.FindElevationAtXY(point.X, point.Y);
                            retVal = true;
                        }
                        catch (Exception e)
                        {
                            // Each miss is logged at Error level, so polling many outside points
                            // fills the log.
                            Globals.Application.Logger.Current.Add(new LogData(e.Message,
                                                                       LogLevel.Error));
                            retVal = false;
                        }
                    }
                );
                return retVal;
            }

            /// <summary>
            /// Returns the surface elevation at the point's X and Y, with NaN when the lookup
            /// throws; the failure is also logged.
            /// </summary>
            public double ElevationAtLocation(IPoint point)
            {
                // NaN distinguishes failure from a real elevation of 0, unlike most statistic
                // getters here.
                double retVal = double.NaN;

                AutoCAD.UsingTransactionCommit(
                    ParentDrawing,
                    tr =>
                    {
                        CivilSurface surf = tr.GetObject(ObjectId, OpenMode.ForRead) as CivilSurface;
						
                        try
                        {
                            retVal = surf.FindElevationAtXY(point.X, point.Y);
                        }
                        catch (Exception e)
                        {
                            Globals.Application.Logger.Current.Add(new LogData(e.Message,
                                                                       LogLevel.Error));
                        }
                    }
                );
                return retVal;
            }

            /// <summary>
            /// Builds a Point at Z 0 for the lookup; the Z value plays no part because only X and Y
            /// are read.
            /// </summary>
            public double ElevationAtLocation(double x, double y) => ElevationAtLocation(new Point(x, y, 0));

            /// <summary>
            /// Finds the TIN triangle under a point, or returns null when the surface is not a TIN,
            /// the id is null, or the lookup throws.
            /// </summary>
            public ISurfaceTriangle TriangleAtPoint(IPoint point)
            {
                ISurfaceTriangle triangle = null;

                // Uses the cached Type, so only surfaces classified exactly as TinSurface are
                // searched.
                if (ObjectId != ObjectId.Null && Type == SurfaceType.TinSurface)
                {
                    TinSurface tSurf =
                        AutoCAD.GetDBObject(ObjectId, OpenMode.ForRead,
                                              AutoCAD.Active.Database) as TinSurface;
						
                    try
                    {
                        // The surface is opened through the active database without a transaction
                        // in this method. An exception from FindTriangleAtXY is logged and leaves
                        // the result null.
                        triangle = new SurfaceTriangle(tSurf.FindTriangleAtXY(point.X, point.Y));
                    }
                    catch (Exception e)
                    {
                        Globals.Application.Logger.Current.Add(new LogData(e.Message,
                                                                   LogLevel.Error));
                    }
                }

                return triangle;
            }
    }
}

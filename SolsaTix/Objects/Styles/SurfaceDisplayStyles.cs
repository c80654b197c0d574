/*
 * Exposes the visibility flags and layers of one Civil 3D surface style's display components, in
 * plan and model view, through the ISurfaceDisplayStyle interface. Only the style's ObjectId is
 * held. Each property that finds a non-null id opens the style again through
 * AutoCAD.UsingTransactionCommit on the active database, picks one DisplayStyle by component type
 * and view, and then reads or writes its Visible flag or its Layer. GetDisplayStyle serves the
 * getters, and SetDisplayStyle and SetDisplayStyleLayerName serve the setters, each in its own
 * transaction call. Layer properties exchange ObjectIds with callers and layer names with the
 * style, converting between them through AutoCAD.Layers.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using LorroRen.Enums;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;
using CivilSurfaceStyle = Autodesk.Civil.DatabaseServices.Styles.SurfaceStyle;

namespace SolsaTix.Objects.Styles;

/// <summary>
/// Wraps one surface style by id rather than by object reference. A wrapper built with
/// ObjectId.Null returns null from the visibility getters and ObjectId.Null from the layer getters,
/// and its setters change no style.
/// </summary>
public class SurfaceDisplayStyles : ISurfaceDisplayStyle
{
    #region Constructors

    /// <summary>
    /// Only civilSurfaceStyle.Id is kept, not the object itself, so every later read or write
    /// reaches the style through that id.
    /// </summary>
    public SurfaceDisplayStyles(CivilSurfaceStyle civilSurfaceStyle)
    {
        _styleId = civilSurfaceStyle.Id;
    }

    /// <summary>
    /// Takes the id directly. ObjectId.Null is accepted, and it leaves the wrapper inert because
    /// the members test the id before they touch the style.
    /// </summary>
    public SurfaceDisplayStyles(ObjectId styleId)
    {
        _styleId = styleId;
    }

    #endregion

    #region Private Fields

    /// <summary>
    /// Assigned only in the constructors and never changed afterwards. ObjectId.Null is the value
    /// each member checks to decide whether there is a style to open.
    /// </summary>
    ObjectId _styleId;

    #endregion

    #region Private Methods

    /// <summary>
    /// Opens the style read-only in its own transaction call and returns the DisplayStyle for the
    /// given component and view. It returns null when the id is null, when the id leads to
    /// something other than a CivilSurfaceStyle, or when the view is not Plan, Model or Section.
    /// Callers use the returned reference after the lambda has finished.
    /// </summary>
    DisplayStyle GetDisplayStyle(
            SurfaceDisplayStyleType displayStyleType,
            ObjectDisplayView objectDisplayView)
    {
        // Stays null unless one of the view branches assigns it, and that null is what reaches the
        // caller in the unmatched cases.
        DisplayStyle retVal = null;

        if (_styleId != ObjectId.Null)
        {
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
            {
                // The as cast yields null when the id names an object of another type, and the
                // lookup below is then skipped.
                CivilSurfaceStyle surfaceStyle = tr.GetObject(_styleId, OpenMode.ForRead) as CivilSurfaceStyle;

                if (surfaceStyle != null)
                {
                    // Plan and Model pick a display style for each component, so the result
                    // depends on both arguments. For example, (Triangles, Model) gives
                    // GetDisplayStyleModel(Triangles).
                    if (objectDisplayView == ObjectDisplayView.Plan)
                    {
                        retVal = surfaceStyle.GetDisplayStylePlan(displayStyleType);
                    }
                    else if (objectDisplayView == ObjectDisplayView.Model)
                    {
                        retVal = surfaceStyle.GetDisplayStyleModel(displayStyleType);
                    }
                    else if (objectDisplayView == ObjectDisplayView.Section)
                    {
                        // The section accessor takes no component argument, so with Section every
                        // displayStyleType yields this same display style.
                        retVal = surfaceStyle.GetDisplayStyleSection();
                    }
                }
            });
        }

        // The result is whatever the lambda stored in the captured retVal, or null if the id test
        // failed.
        return retVal;
    }

    /// <summary>
    /// Uses the same view dispatch as GetDisplayStyle but opens the style for write and sets
    /// Visible on the chosen DisplayStyle. The visibility setters pass an already unwrapped bool
    /// here.
    /// </summary>
    void SetDisplayStyle(
            SurfaceDisplayStyleType displayStyleType,
            ObjectDisplayView objectDisplayView,
            bool setValue)
    {
        DisplayStyle dStyle = null;

        if (_styleId != ObjectId.Null)
        {
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
            {
                // Unlike GetDisplayStyle, this opens the style ForWrite, because the Visible flag
                // of one of its display styles is changed through this opened object.
                CivilSurfaceStyle surfaceStyle = tr.GetObject(_styleId, OpenMode.ForWrite) as CivilSurfaceStyle;

                if (surfaceStyle != null)
                {
                    if (objectDisplayView == ObjectDisplayView.Plan)
                    {
                        dStyle = surfaceStyle.GetDisplayStylePlan(displayStyleType);
                    }
                    else if (objectDisplayView == ObjectDisplayView.Model)
                    {
                        dStyle = surfaceStyle.GetDisplayStyleModel(displayStyleType);
                    }
                    else if (objectDisplayView == ObjectDisplayView.Section)
                    {
                        dStyle = surfaceStyle.GetDisplayStyleSection();
                    }
                }

                // The flag is assigned inside the same lambda as the ForWrite open, so the change
                // goes through the transaction that tr belongs to.
                dStyle.Visible = setValue;
            });
        }
    }

    /// <summary>
    /// Works like SetDisplayStyle but assigns a layer name to the chosen DisplayStyle instead of
    /// the Visible flag. The layer-id setters call it after turning an ObjectId into a name with
    /// AutoCAD.Layers.LayerName.
    /// </summary>
    void SetDisplayStyleLayerName(
            SurfaceDisplayStyleType displayStyleType,
            ObjectDisplayView objectDisplayView,
            string layerName)
    {
        DisplayStyle retVal = null;

        if (_styleId != ObjectId.Null)
        {
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
            {
                CivilSurfaceStyle surfaceStyle = tr.GetObject(_styleId, OpenMode.ForWrite) as CivilSurfaceStyle;

                if (surfaceStyle != null)
                {
                    if (objectDisplayView == ObjectDisplayView.Plan)
                    {
                        retVal = surfaceStyle.GetDisplayStylePlan(displayStyleType);
                    }
                    else if (objectDisplayView == ObjectDisplayView.Model)
                    {
                        retVal = surfaceStyle.GetDisplayStyleModel(displayStyleType);
                    }
                    else if (objectDisplayView == ObjectDisplayView.Section)
                    {
                        retVal = surfaceStyle.GetDisplayStyleSection();
                    }
                }

                // Layer holds a name string, not an id. That is why callers convert before calling
                // here and the getters convert back with AutoCAD.Layers.LayerId.
                retVal.Layer = layerName;
            });
        }
    }

    #endregion

    #region Custom Properties

    /// <summary>
    /// Boundary lines visibility in plan view
    /// </summary>
    public bool? BoundaryPlanVisibility
    {
        // Returns null only when no style id is held. Otherwise it returns the Visible flag of the
        // Boundary display style in plan view, fetched through GetDisplayStyle.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.Boundary,
                    ObjectDisplayView.Plan);

                retVal = ds.Visible;
            }
            
            return retVal;
        }
        // value.Value unwraps the nullable, so assigning null throws InvalidOperationException
        // when a style id is held. With no id the value is never read.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.Boundary,
                    ObjectDisplayView.Plan,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Boundary lines visibility in 3d model view
    /// </summary>
    public bool? BoundaryModelVisibility
    {
        // Same lookup as the plan flag but through the model accessor, so plan and model boundary
        // visibility are stored and changed separately.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.Boundary,
                    ObjectDisplayView.Model);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // Changes only the model-view Boundary flag. For example, setting false here leaves
        // BoundaryPlanVisibility as it was.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.Boundary,
                    ObjectDisplayView.Model,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Surface triangles visibility in plan view
    /// </summary>
    public bool? TrianglePlanVisibility
    {
        // Reads the Triangles component in plan view. The bool? result is null only when no style
        // id is held, and otherwise it is the stored flag.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.Triangles,
                    ObjectDisplayView.Plan);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // Writes through SetDisplayStyle, which opens the style for write in a transaction call
        // separate from any earlier getter.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.Triangles,
                    ObjectDisplayView.Plan,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Surface triangles visibility in 3d model view
    /// </summary>
    public bool? TriangleModelVisibility
    {
        // Reads Triangles in model view. Each get opens the style anew, so two reads can differ if
        // the style was changed between them.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.Triangles,
                    ObjectDisplayView.Model);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // Passes value.Value, so a non-null bool is required whenever a style id is held.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.Triangles,
                    ObjectDisplayView.Model,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Surface points visibility in plan view
    /// </summary>
    public bool? PointPlanVisibility
    {
        // Points in plan view. The getter opens the style read-only through GetDisplayStyle and
        // returns that display style's Visible flag.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.Points,
                    ObjectDisplayView.Plan);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // Sets the Points flag for plan view only. The model-view Points flag lives in a separate
        // display style and is left alone.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.Points,
                    ObjectDisplayView.Plan,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Surface points visibility in 3d model view
    /// </summary>
    public bool? PointModelVisibility
    {
        // Reads the Points display style from the model accessor. A wrapper without a style id
        // returns null here.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.Points,
                    ObjectDisplayView.Model);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // Only the model-view Points display style is written, in one SetDisplayStyle call.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.Points,
                    ObjectDisplayView.Model,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Minor contours visibility in plan view
    /// </summary>
    public bool? ContourMinorPlanVisibility
    {
        // Reads only the minor contour display style. AnalysisContoursPlanVisibility combines this
        // flag with the major one.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.MinorContour,
                    ObjectDisplayView.Plan);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // Writes the flag that AnalysisContoursPlanVisibility also reads, so the combined getter
        // reflects the change.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.MinorContour,
                    ObjectDisplayView.Plan,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Minor countours visibility in 3d model view
    /// </summary>
    public bool? ContourMinorModelVisibility
    {
        // Minor contours in model view. This is one of the two flags that
        // AnalysisContoursModelVisibility ORs together.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.MinorContour,
                    ObjectDisplayView.Model);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // Changing this alone can leave AnalysisContoursModelVisibility true if the major contour
        // is still visible.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.MinorContour,
                    ObjectDisplayView.Model,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Major contours visibility in plan view
    /// </summary>
    public bool? ContourMajorPlanVisibility
    {
        // Reads the major contour display style in plan view, which is the first of the two flags
        // the combined plan contour getter reads.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.MajorContour,
                    ObjectDisplayView.Plan);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // Sets only the major contour. For example, setting false while minor contours are visible
        // leaves AnalysisContoursPlanVisibility true.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.MajorContour,
                    ObjectDisplayView.Plan,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Major contours visibility in 3d model view
    /// </summary>
    public bool? ContourMajorModelVisibility
    {
        // Major contours in model view, read through GetDisplayStyleModel with the MajorContour
        // type.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.MajorContour,
                    ObjectDisplayView.Model);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // Writes the model-view major contour flag and nothing else.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.MajorContour,
                    ObjectDisplayView.Model,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// User Contours visibility in plan view
    /// </summary>
    public bool? UserContourPlanVisibility
    {
        // Reads the UserContours display style in plan view, the same one
        // AnalysisUserContoursPlanVisibility reads.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.UserContours,
                    ObjectDisplayView.Plan);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // Unlike AnalysisUserContoursPlanVisibility, this setter changes only the visibility flag
        // and leaves the contour style's UseColorScheme as it was.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.UserContours,
                    ObjectDisplayView.Plan,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// User Contours visibility in 3d model view
    /// </summary>
    public bool? UserContourModelVisibility
    {
        // Same display style as AnalysisUserContoursModelVisibility, so both getters return the
        // same value for one style.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.UserContours,
                    ObjectDisplayView.Model);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // Only Visible is changed here. The paired Analysis property's setter also turns on
        // UseColorScheme.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.UserContours,
                    ObjectDisplayView.Model,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Anaylysis Watershed Boundaries in plan view
    /// </summary>
    public bool? AnalysisWatershedPlanVisibility
    {
        // Reads the Watersheds display style in plan view. The getter returns null when no style
        // id is held.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.Watersheds,
                    ObjectDisplayView.Plan);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // One SetDisplayStyle call with the Watersheds type and plan view.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.Watersheds,
                    ObjectDisplayView.Plan,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Anaylysis Watershed Boundaries in 3d view
    /// </summary>
    public bool? AnalysisWatershedModelVisibility
    {
        // Watersheds in model view, looked up through the model accessor.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.Watersheds,
                    ObjectDisplayView.Model);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // Writes only the model-view Watersheds flag, so the plan-view flag is not affected.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.Watersheds,
                    ObjectDisplayView.Model,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Anaylysis Slope Arrows visibility in plan view
    /// </summary>
    public bool? AnalysisSlopeArrowsPlanVisibility
    {
        // Reads the SlopeArrows display style in plan view.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.SlopeArrows,
                    ObjectDisplayView.Plan);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // Writes the SlopeArrows plan flag in its own transaction call.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.SlopeArrows,
                    ObjectDisplayView.Plan,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Anaylysis Slope Arrows visibility in 3d view
    /// </summary>
    public bool? AnalysisSlopeArrowsModelVisibility
    {
        // SlopeArrows in model view. Each call of this getter opens the style again through
        // GetDisplayStyle.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.SlopeArrows,
                    ObjectDisplayView.Model);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // A null value throws from value.Value when a style id is held, as in the other visibility
        // setters.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.SlopeArrows,
                    ObjectDisplayView.Model,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Anaylysis Elevations visibility in plan view
    /// </summary>
    public bool? AnalysisElevationsPlanVisibility
    {
        // Reads the Elevations display style in plan view.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.Elevations,
                    ObjectDisplayView.Plan);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // Sets the plan-view Elevations flag only.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.Elevations,
                    ObjectDisplayView.Plan,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Anaylysis Elevations visibility in 3d view
    /// </summary>
    public bool? AnalysisElevationsModelVisibility
    {
        // Elevations in model view, through GetDisplayStyleModel.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.Elevations,
                    ObjectDisplayView.Model);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // Writes the model-view Elevations flag and leaves the plan-view one unchanged.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.Elevations,
                    ObjectDisplayView.Model,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Anaylysis Direction visibility in plan view
    /// </summary>
    public bool? AnalysisDirectionPlanVisibility
    {
        // Reads the Directions display style in plan view.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.Directions,
                    ObjectDisplayView.Plan);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // Sets only the plan-view Directions flag.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.Directions,
                    ObjectDisplayView.Plan,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Anaylysis Direction visibility in 3d view
    /// </summary>
    public bool? AnalysisDirectionModelVisibility
    {
        // Directions in model view. The getter returns null when no style id is held.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.Directions,
                    ObjectDisplayView.Model);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // One SetDisplayStyle call with Directions and Model.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.Directions,
                    ObjectDisplayView.Model,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Anaylysis Contours visibility in plan view
    /// </summary>
    public bool? AnalysisContoursPlanVisibility
    {
        // Combines two display styles: the result is true when either the major or the minor
        // contour is visible. For example, major false and minor true gives true, and only both
        // false gives false.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.MajorContour,
                    ObjectDisplayView.Plan);

                DisplayStyle ds1 = GetDisplayStyle(
                    SurfaceDisplayStyleType.MinorContour,
                    ObjectDisplayView.Plan);

                retVal = ds.Visible || ds1.Visible;
            }

            return retVal;
        }
        // Writes the same value to both the major and the minor contour, so after setting false
        // both are hidden and the getter returns false. Each write is a separate SetDisplayStyle
        // call.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.MajorContour,
                    ObjectDisplayView.Plan,
                    value.Value);

                // The minor contour is written after the major one, in a second call that takes
                // the same unwrapped value.
                SetDisplayStyle(
                    SurfaceDisplayStyleType.MinorContour,
                    ObjectDisplayView.Plan,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Anaylysis Contours visibility in 3d view
    /// </summary>
    public bool? AnalysisContoursModelVisibility
    {
        // Model-view version of the combined contour flag. It reads major and minor through two
        // GetDisplayStyle calls and ORs them.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.MajorContour,
                    ObjectDisplayView.Model);

                DisplayStyle ds1 = GetDisplayStyle(
                    SurfaceDisplayStyleType.MinorContour,
                    ObjectDisplayView.Model);

                retVal = ds.Visible || ds1.Visible;
            }

            return retVal;
        }
        // Sets both model-view contour flags to the same value, major first and then minor.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.MajorContour,
                    ObjectDisplayView.Model,
                    value.Value);

                SetDisplayStyle(
                    SurfaceDisplayStyleType.MinorContour,
                    ObjectDisplayView.Model,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Anaylysis Slopes visibility in plan view
    /// </summary>
    public bool? AnalysisSlopesPlanVisibility
    {
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.Slopes,
                    ObjectDisplayView.Plan);

                retVal = ds.Visible;
            }

            return retVal;
        }
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.Slopes,
                    ObjectDisplayView.Plan,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Anaylysis Slopes visibility in 3d view
    /// </summary>
    public bool? AnalysisSlopesModelVisibility
    {
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.Slopes,
                    ObjectDisplayView.Model);

                retVal = ds.Visible;
            }

            return retVal;
        }
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.Slopes,
                    ObjectDisplayView.Model,
                    value.Value);
            }
        }
    }

    /// <summary>
    /// Reads and writes the same UserContours plan display style as UserContourPlanVisibility. Only
    /// the setter differs.
    /// </summary>
    public bool? AnalysisUserContoursPlanVisibility
    {
        // Returns null only when no style id is held, and otherwise the UserContours plan flag.
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.UserContours,
                    ObjectDisplayView.Plan);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // After the visibility write, a second transaction call opens the style for write and sets
        // ContourStyle.UseColorScheme to true whatever value was passed, so assigning false still
        // turns the color scheme on.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.UserContours,
                    ObjectDisplayView.Plan,
                    value.Value);

                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurfaceStyle surfaceStyle = tr.GetObject(_styleId, OpenMode.ForWrite) as CivilSurfaceStyle;

                    surfaceStyle.ContourStyle.UseColorScheme = true;
                });
            }
        }
    }

    /// <summary>
    /// Model-view counterpart of AnalysisUserContoursPlanVisibility, sharing its display style with
    /// UserContourModelVisibility.
    /// </summary>
    public bool? AnalysisUserContoursModelVisibility
    {
        get
        {
            bool? retVal = null;

            if (_styleId != ObjectId.Null)
            {
                DisplayStyle ds = GetDisplayStyle(
                    SurfaceDisplayStyleType.UserContours,
                    ObjectDisplayView.Model);

                retVal = ds.Visible;
            }

            return retVal;
        }
        // Writes the visibility flag first and then, in a separate call, sets UseColorScheme to
        // true regardless of the value.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyle(
                    SurfaceDisplayStyleType.UserContours,
                    ObjectDisplayView.Model,
                    value.Value);

                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurfaceStyle surfaceStyle = tr.GetObject(_styleId, OpenMode.ForWrite) as CivilSurfaceStyle;

                    surfaceStyle.ContourStyle.UseColorScheme = true;
                });
            }
        }
    }

    /// <summary>
    /// Typed as object for the interface. The getter returns a boxed ObjectId and the setter
    /// expects one.
    /// </summary>
    public object BoundaryPlanLayerId
    {
        // Opens the style read-only, then calls GetDisplayStyle, which makes its own
        // AutoCAD.UsingTransactionCommit call inside this one. The Boundary plan display style's
        // layer name is then turned back into an id.
        get
        {
            ObjectId retVal = ObjectId.Null;

            if (_styleId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurfaceStyle surfaceStyle = tr.GetObject(_styleId, OpenMode.ForRead) as CivilSurfaceStyle;

                    DisplayStyle layerName = GetDisplayStyle(
                                                    SurfaceDisplayStyleType.Boundary,
                                                    ObjectDisplayView.Plan);

                    // The name is resolved against surfaceStyle.Database, the database the style
                    // belongs to.
                    retVal = AutoCAD.Layers.LayerId(layerName.Layer, surfaceStyle.Database);
                });
            }

            return retVal;
        }
        // The (ObjectId)value unboxing happens only when a style id is held. In that case a null
        // or non-ObjectId value throws before the style is opened. The id is turned into a name
        // because DisplayStyle stores layers by name.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyleLayerName(
                    SurfaceDisplayStyleType.Boundary,
                    ObjectDisplayView.Plan,
                    AutoCAD.Layers.LayerName((ObjectId)value));
            }
        }
    }

    /// <summary>
    /// Layer of the Boundary display style in model view, exchanged with callers as a boxed
    /// ObjectId.
    /// </summary>
    public object BoundaryModelLayerId
    {
        // Returns ObjectId.Null when no style id is held. Otherwise it reads the layer name
        // through a nested GetDisplayStyle call and looks up that name's id.
        get
        {
            ObjectId retVal = ObjectId.Null;

            if (_styleId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurfaceStyle surfaceStyle = tr.GetObject(_styleId, OpenMode.ForRead) as CivilSurfaceStyle;

                    DisplayStyle layerName = GetDisplayStyle(
                                                SurfaceDisplayStyleType.Boundary,
                                                ObjectDisplayView.Model);

                    retVal = AutoCAD.Layers.LayerId(layerName.Layer, surfaceStyle.Database);
                });
            }

            return retVal;
        }
        // Converts the incoming id to a layer name and writes it through SetDisplayStyleLayerName
        // with Boundary and Model.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyleLayerName(
                    SurfaceDisplayStyleType.Boundary,
                    ObjectDisplayView.Model,
                    AutoCAD.Layers.LayerName((ObjectId)value));
            }
        }
    }

    /// <summary>
    /// Layer of the Triangles display style in plan view.
    /// </summary>
    public object TrianglePlanLayerId
    {
        // Same id-to-name round trip as the boundary layers. A layer assigned through the setter
        // is reported back as the id for that name in the style's database.
        get
        {
            ObjectId retVal = ObjectId.Null;

            if (_styleId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurfaceStyle surfaceStyle = tr.GetObject(_styleId, OpenMode.ForRead) as CivilSurfaceStyle;

                    DisplayStyle layerName = GetDisplayStyle(
                                                SurfaceDisplayStyleType.Triangles,
                                                ObjectDisplayView.Plan);

                    retVal = AutoCAD.Layers.LayerId(layerName.Layer, surfaceStyle.Database);
                });
            }

            return retVal;
        }
        // Writes the Triangles plan layer name in one SetDisplayStyleLayerName call.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyleLayerName(
                    SurfaceDisplayStyleType.Triangles,
                    ObjectDisplayView.Plan,
                    AutoCAD.Layers.LayerName((ObjectId)value));
            }
        }
    }

    /// <summary>
    /// Layer of the Triangles display style in model view. Its setter has an extra write step that
    /// the other layer setters lack.
    /// </summary>
    public object TriangleModelLayerId
    {
        // Reads the model-view Triangles layer name and looks up its id in the style's database.
        get
        {
            ObjectId retVal = ObjectId.Null;

            if (_styleId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurfaceStyle surfaceStyle = tr.GetObject(_styleId, OpenMode.ForRead) as CivilSurfaceStyle;

                    DisplayStyle layerName = GetDisplayStyle(
                                                SurfaceDisplayStyleType.Triangles,
                                                ObjectDisplayView.Model);

                    retVal = AutoCAD.Layers.LayerId(layerName.Layer, surfaceStyle.Database);
                });
            }

            return retVal;
        }
        // The guarded call writes the layer name the same way the other layer setters do, before
        // the block below runs.
        set 
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyleLayerName(
                    SurfaceDisplayStyleType.Triangles,
                    ObjectDisplayView.Model,
                    AutoCAD.Layers.LayerName((ObjectId)value));
            }
            
            // After the guarded set, the layer is written a second time through GetDisplayStyle in
            // a further transaction. This step is skipped for a null value or when no style is
            // held, as GetDisplayStyle then gives no display style.
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
            {
                // GetDisplayStyle returns a reference from its own nested transaction call, and
                // the Layer assignment below is made on that reference inside this outer lambda.
                DisplayStyle dStyle = GetDisplayStyle(
                                            SurfaceDisplayStyleType.Triangles,
                                            ObjectDisplayView.Model);

                if (value != null && _styleId != ObjectId.Null)
                {
                    // The name is produced again by AutoCAD.Layers.LayerName from the same value,
                    // so it matches the name the guarded call wrote.
                    dStyle.Layer = AutoCAD.Layers.LayerName((ObjectId)value);
                }
            });
        }
    }

    /// <summary>
    /// Layer of the Points display style in plan view.
    /// </summary>
    public object PointPlanLayerId
    {
        // Returns ObjectId.Null when no style id is held. Otherwise it returns the id that the
        // Points plan layer name maps to.
        get
        {
            ObjectId retVal = ObjectId.Null;

            if (_styleId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurfaceStyle surfaceStyle = tr.GetObject(_styleId, OpenMode.ForRead) as CivilSurfaceStyle;

                    DisplayStyle layerName = GetDisplayStyle(
                                                SurfaceDisplayStyleType.Points,
                                                ObjectDisplayView.Plan);

                    retVal = AutoCAD.Layers.LayerId(layerName.Layer, surfaceStyle.Database);
                });
            }

            return retVal;
        }
        // Unboxes value to an ObjectId and stores its layer name on the Points plan display style.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyleLayerName(
                    SurfaceDisplayStyleType.Points,
                    ObjectDisplayView.Plan,
                    AutoCAD.Layers.LayerName((ObjectId)value));
            }
        }
    }

    /// <summary>
    /// Layer of the Points display style in model view.
    /// </summary>
    public object PointModelLayerId
    {
        // Opens the style for its Database, then reads the layer name of the model-view Points
        // display style.
        get
        {
            ObjectId retVal = ObjectId.Null;

            if (_styleId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurfaceStyle surfaceStyle = tr.GetObject(_styleId, OpenMode.ForRead) as CivilSurfaceStyle;

                    DisplayStyle layerName = GetDisplayStyle(
                                                SurfaceDisplayStyleType.Points,
                                                ObjectDisplayView.Model);

                    retVal = AutoCAD.Layers.LayerId(layerName.Layer, surfaceStyle.Database);
                });
            }

            return retVal;
        }
        // The Points model layer is set by name through SetDisplayStyleLayerName.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyleLayerName(
                    SurfaceDisplayStyleType.Points,
                    ObjectDisplayView.Model,
                    AutoCAD.Layers.LayerName((ObjectId)value));
            }
        }
    }

    /// <summary>
    /// Layer of the minor contour display style in plan view.
    /// </summary>
    public object ContourMinorPlanLayerId
    {
        // Reads the minor contour plan layer name and converts it to an id in the style's
        // database.
        get
        {
            ObjectId retVal = ObjectId.Null;

            if (_styleId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurfaceStyle surfaceStyle = tr.GetObject(_styleId, OpenMode.ForRead) as CivilSurfaceStyle;

                    DisplayStyle layerName = GetDisplayStyle(
                                                SurfaceDisplayStyleType.MinorContour,
                                                ObjectDisplayView.Plan);

                    retVal = AutoCAD.Layers.LayerId(layerName.Layer, surfaceStyle.Database);
                });
            }

            return retVal;
        }
        // Writes the minor contour plan layer. The major contour layer is a separate property and
        // is not changed.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyleLayerName(
                    SurfaceDisplayStyleType.MinorContour,
                    ObjectDisplayView.Plan,
                    AutoCAD.Layers.LayerName((ObjectId)value));
            }
        }
    }

    /// <summary>
    /// Layer of the minor contour display style in model view.
    /// </summary>
    public object ContourMinorModelLayerId
    {
        // Returns ObjectId.Null without opening anything when no style id is held.
        get
        {
            ObjectId retVal = ObjectId.Null;

            if (_styleId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurfaceStyle surfaceStyle = tr.GetObject(_styleId, OpenMode.ForRead) as CivilSurfaceStyle;

                    DisplayStyle layerName = GetDisplayStyle(
                                                SurfaceDisplayStyleType.MinorContour,
                                                ObjectDisplayView.Model);

                    retVal = AutoCAD.Layers.LayerId(layerName.Layer, surfaceStyle.Database);
                });
            }

            return retVal;
        }
        // Converts the id to a name and writes it to the minor contour model display style.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyleLayerName(
                    SurfaceDisplayStyleType.MinorContour,
                    ObjectDisplayView.Model,
                    AutoCAD.Layers.LayerName((ObjectId)value));
            }
        }
    }

    /// <summary>
    /// Layer of the major contour display style in model view.
    /// </summary>
    public object ContourMajorModelLayerId
    {
        // Looks up the id of the layer named on the major contour model display style.
        get
        {
            ObjectId retVal = ObjectId.Null;

            if (_styleId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurfaceStyle surfaceStyle = tr.GetObject(_styleId, OpenMode.ForRead) as CivilSurfaceStyle;

                    DisplayStyle layerName = GetDisplayStyle(
                                                SurfaceDisplayStyleType.MajorContour,
                                                ObjectDisplayView.Model);

                    retVal = AutoCAD.Layers.LayerId(layerName.Layer, surfaceStyle.Database);
                });
            }

            return retVal;
        }
        // Writes the major contour model layer name, leaving the plan-view major layer unchanged.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyleLayerName(
                    SurfaceDisplayStyleType.MajorContour,
                    ObjectDisplayView.Model,
                    AutoCAD.Layers.LayerName((ObjectId)value));
            }
        }
    }

    /// <summary>
    /// Layer of the major contour display style in plan view.
    /// </summary>
    public object ContourMajorPlanLayerId
    {
        // Reads the major contour plan layer name through a nested GetDisplayStyle call and
        // converts it to an id.
        get
        {
            ObjectId retVal = ObjectId.Null;

            if (_styleId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurfaceStyle surfaceStyle = tr.GetObject(_styleId, OpenMode.ForRead) as CivilSurfaceStyle;

                    DisplayStyle layerName = GetDisplayStyle(
                                                SurfaceDisplayStyleType.MajorContour,
                                                ObjectDisplayView.Plan);

                    retVal = AutoCAD.Layers.LayerId(layerName.Layer, surfaceStyle.Database);
                });
            }

            return retVal;
        }
        // Unboxes the id, converts it to its name and stores it on the major contour plan display
        // style.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyleLayerName(
                    SurfaceDisplayStyleType.MajorContour,
                    ObjectDisplayView.Plan,
                    AutoCAD.Layers.LayerName((ObjectId)value));
            }
        }
    }

    /// <summary>
    /// Layer of the UserContours display style in plan view, the same display style whose flag both
    /// user contour plan properties read.
    /// </summary>
    public object UserContourPlanLayerId
    {
        // Returns the id for the UserContours plan layer name, or ObjectId.Null when no style id
        // is held.
        get
        {
            ObjectId retVal = ObjectId.Null;

            if (_styleId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurfaceStyle surfaceStyle = tr.GetObject(_styleId, OpenMode.ForRead) as CivilSurfaceStyle;

                    DisplayStyle layerName = GetDisplayStyle(
                                                SurfaceDisplayStyleType.UserContours,
                                                ObjectDisplayView.Plan);

                    retVal = AutoCAD.Layers.LayerId(layerName.Layer, surfaceStyle.Database);
                });
            }

            return retVal;
        }
        // Writes only the layer name. Unlike AnalysisUserContoursPlanVisibility, this setter does
        // not touch UseColorScheme.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyleLayerName(
                    SurfaceDisplayStyleType.UserContours,
                    ObjectDisplayView.Plan,
                    AutoCAD.Layers.LayerName((ObjectId)value));
            }
        }
    }

    /// <summary>
    /// Layer of the UserContours display style in model view.
    /// </summary>
    public object UserContourModelLayerId
    {
        // Reads the model-view UserContours layer name and resolves it to an id in the style's
        // database.
        get
        {
            ObjectId retVal = ObjectId.Null;

            if (_styleId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    CivilSurfaceStyle surfaceStyle = tr.GetObject(_styleId, OpenMode.ForRead) as CivilSurfaceStyle;

                    DisplayStyle layerName = GetDisplayStyle(
                                                SurfaceDisplayStyleType.UserContours,
                                                ObjectDisplayView.Model);

                    retVal = AutoCAD.Layers.LayerId(layerName.Layer, surfaceStyle.Database);
                });
            }

            return retVal;
        }
        // Converts the incoming id to a name and writes it to the UserContours model display style
        // in one SetDisplayStyleLayerName call.
        set
        {
            if (_styleId != ObjectId.Null)
            {
                SetDisplayStyleLayerName(
                    SurfaceDisplayStyleType.UserContours,
                    ObjectDisplayView.Model,
                    AutoCAD.Layers.LayerName((ObjectId)value));
            }
        }
    }

    #endregion
}

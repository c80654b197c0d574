/*
 * Implements an AutoCAD Civil 3D command that copies a profile view's setup onto other alignments.
 * The user picks a source profile view (or names one in a list dialog), then one or more
 * alignments, an insertion point, a horizontal or vertical arrangement and a spacing. The command
 * records the existing-ground profiles that the source view shows for its own alignment as
 * parallel lists of surface, offset, layer and style. Each chosen alignment gets a surface profile
 * for every recorded surface it lacks, then a new profile view stepped along from the picked
 * point, with the source view's elevation range, style and bands. All work runs inside one
 * transaction that is committed at the end.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.Settings;

//Core
using MELMEVEX_AppCoreResources.Core; //VmEntitySelector
//UI
using MELMEVEX_AppCoreResources.UI; //UC_ObjectListBox, Dlg_Container
using MELMEVEX_LoggerOperations;
using SolsaTix.Classes;
using static SolsaTix.Classes.AutoCAD;
using SolsaTix.Modules;
using CalviVex.Localization;
using Exception = System.Exception;

namespace SurfaceProductivityTools
{
    /// <summary>
    /// This class contains the ACAD commands of the surface productivity tools.
    /// </summary>
    public partial class SurfaceProductivityCommands : IExtensionApplication
    {
        [CommandMethod("MELMEVEX_CreateProfileViewCopy", CommandFlags.Modal)]
        public void CreateProfileViewCopy()
        {
            Log.MethodBase methodBase = new Log.MethodBase();
            methodBase.StartTimer();

            // Every read and edit below shares this transaction. The early returns leave the using
            // block without calling Commit, so the transaction is disposed uncommitted.
            using (Transaction tr = Active.Database.TransactionManager.StartTransaction())
            {
                bool? isnull = null; //A passable boolean value
                Point3d entityPoint = default;

                //This gets a default profile view name from the user selections
                ObjectId pvId = Selections.PromptForEntityByType<ProfileView>(Active.Editor, PromptStrings.PromptSelectProfileViewOrClick, ref entityPoint, ref isnull);
                //This opens an entity selection dialog with the autocad database available names
                if (isnull.GetValueOrDefault())
                {
                    // When the prompt sets isnull to true, the user asked for a list instead of a
                    // pick. The dialog is filled from the drawing's profile view names, and pvId
                    // is replaced only if a name comes back.
                    VmEntitySelector selUserInterface = new VmEntitySelector(appDataObject.appData.AppName, PromptStrings.PromptSelectProfileViewCopyUI, Civil3D.ProfileViewNames(null, null, true));
                    Dlg_Container userInterface = new Dlg_Container(new UC_ObjectListBox(selUserInterface));
                    userInterface.DataContext = selUserInterface;
                    // The modal window blocks until it is closed, so SelectedEntityName is read
                    // only after the user has finished with the dialog.
                    Application.ShowModalWindow(Application.MainWindow.Handle, userInterface, true);
                    // An empty name leaves pvId as the prompt returned it. The null check below
                    // then catches the case where neither the pick nor the dialog gave a view.
                    if (selUserInterface.SelectedEntityName.Length > 0)
                    {
                        pvId = Civil3D.ProfileViewIdByName(selUserInterface.SelectedEntityName);
                    }
                    // isnull is cleared so the alignment prompt later starts from the same unset
                    // state.
                    isnull = null;
                }

                // Reached when no profile view was obtained. The command ends with a cancel
                // message and makes no changes.
                if (pvId == ObjectId.Null)
                {
                    Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                    return;
                }

                //This section collects the surface profiles shown in the source profile view.
                ObjectIdCollection ids = new ObjectIdCollection();
                // ids, lids, sids and offsets are filled together in one branch, so index i refers
                // to the same source profile in all four. The creation loop further down relies on
                // this alignment of indexes.
                ObjectIdCollection lids = new ObjectIdCollection();
                ObjectIdCollection sids = new ObjectIdCollection();
                List<double> offsets = new List<double>();

                ProfileView profView = AutoCAD.GetDBObject(pvId) as ProfileView;
                // GraphOverrides lists the profiles the view draws. Each one is opened to read its
                // alignment, type and source.
                foreach (ProfileOverride gproj in profView.GraphOverrides)
                {
                    Profile prof = tr.GetObject(gproj.ProfileId, OpenMode.ForRead) as Profile;
                    // Only profiles on the view's own alignment are copied. Profiles that belong
                    // to other alignments are ignored.
                    if (prof.AlignmentId == profView.AlignmentId)
                    {
                        // An EG profile is sampled from a surface, so its DataSourceId is that
                        // surface. Other profile types are not recreated.
                        if (prof.ProfileType == ProfileType.EG)
                        {
                            ids.Add(prof.DataSourceId);
                            offsets.Add(prof.Offset);
                            lids.Add(prof.LayerId);
                            sids.Add(prof.StyleId);
                        }
                    }

                }
                
                // The source range and style are captured once. They are reused for every new view
                // and for the vertical spacing.
                double elevMin = profView.ElevationMin;
                double elevMax = profView.ElevationMax;
                ProfileViewStyle style = AutoCAD.GetDBObject(profView.StyleId) as ProfileViewStyle;

                if (pvId != ObjectId.Null)
                {
                    isnull = null;
                    //This selects Alignments by type, with a picked entity, or by an autocad db list User interface dialog
                    ObjectIdCollection alIds = Selections.PromptForEntitiesByType<Alignment>(Active.Editor, PromptStrings.PromptSelectAlignmentOrClick, out isnull);
                    // As with the profile view, a true isnull means the user wants a list. This
                    // list allows extended multi-select and appends each chosen alignment id to
                    // those already picked.
                    if (isnull.GetValueOrDefault())
                    {
                        VmEntitySelector selUI = new VmEntitySelector(appDataObject.appData.AppName,
                            PromptStrings.PromptSelectAlignmentsUI, Civil3D.AlignmentNames());
                        selUI.MultipleSelection = SelectionMode.Extended;
                        Dlg_Container dlgUI = new Dlg_Container(new UC_ObjectListBox(selUI));
                        dlgUI.DataContext = selUI;
                        Application.ShowModalWindow(Application.MainWindow.Handle, dlgUI, true);
                        foreach (string altName in selUI.SelectedEntityNames)
                        { alIds.Add(Civil3D.AlignmentIdByName(altName)); }
                        isnull = false;
                    }

                    //Alignments that already have EG Profiles of the target tin surfaces
                    //get no new profile for those surfaces. This requires all the alignment
                    //profiles to be checked against the extant EG profiles

                    double paneloffset = 0;
                    // NaN marks that no view has been placed yet. The first alignment resets it to
                    // 0, and later ones use the spacing formula.
                    double panelmin = double.NaN;
                    double panelmax = double.NaN;
                    // Horizontal is the default arrangement and changes only when the Vertical
                    // keyword is chosen.
                    bool horizontal = true;
                    // Holds the station span of the last view created, used as its width when
                    // placing the next view horizontally. It is 0 before the first view.
                    double newcpvheight=0;
                    
                    // With no alignments, nothing is prompted or created, and the empty
                    // transaction is still committed.
                    if (alIds.Count > 0)
                    {

                        bool gotNew = true;
                        // gotNew is passed by ref and reports whether a point was obtained. If
                        // not, the cancel message is written and nothing is created.
                        Point3d pvpoint = Selections.PromptForPoint(
                            Active.Editor,
                            PromptStrings.PromptPickNewPVInsertionPoint,
                            ref gotNew);

                        if (gotNew)
                        {
                            if (alIds.Count > 0)
                            {
                                //Dialog here for locating new views.
                                //Horizontal
                                PromptKeywordOptions dlgArrangementOpts = new PromptKeywordOptions(Environment.NewLine + PromptStrings.PromptProfileViewArrayDirection);
                                dlgArrangementOpts.Keywords.Add(Keywords.KeywordHorizontal);
                                dlgArrangementOpts.Keywords.Add(Keywords.KeywordVertical);
                                dlgArrangementOpts.Keywords.Default = Keywords.KeywordHorizontal;
                                dlgArrangementOpts.AllowNone = false;
                                PromptResult dlgArrangement = Active.Editor.GetKeywords(dlgArrangementOpts);
                                // Escape or any other non-OK status ends the command before any
                                // profile or view is made, and the transaction is dropped
                                // uncommitted.
                                if (dlgArrangement.Status != PromptStatus.OK)
                                {
                                    Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                                    return;
                                }

                                // The spacing prompt text follows the chosen direction. Any result
                                // other than Vertical keeps the horizontal layout.
                                string dlgpvsMessage = PromptStrings.PromptProfileViewArrayHorizontalSpacing;

                                if (dlgArrangement.StringResult == Keywords.KeywordVertical)
                                {
                                    dlgpvsMessage = PromptStrings.PromptProfileViewArrayVerticalSpacing;
                                    horizontal = false;
                                }

                                // The spacing is the gap added between neighbouring views, and its
                                // starting value of 0 is passed to the prompt.
                                paneloffset = Selections.PromptForDouble(
                                    Active.Editor,
                                    dlgpvsMessage,
                                    paneloffset
                                    );

                                int addedui = 0;
                                int numadded = 0;
                                // Each alignment gets its missing surface profiles and then one
                                // new profile view, in the order of alIds.
                                foreach (ObjectId id in alIds)
                                {
                                    //Now check if profile exists on alignment for all required target surfaces              
                                    Alignment al = AutoCAD.GetDBObject(id) as Alignment;
                                    // unadded gathers the source surfaces that this alignment
                                    // already has an EG profile for. Profiles for those surfaces
                                    // are not created again.
                                    ObjectIdCollection unadded = new ObjectIdCollection();
                                    foreach (ObjectId profileid in al.GetProfileIds())
                                    {
                                        Profile prof = tr.GetObject(profileid, OpenMode.ForRead) as Profile;
                                        if (prof.ProfileType == ProfileType.EG)
                                        { if (ids.Contains(prof.DataSourceId)) unadded.Add(prof.DataSourceId); }
                                    }

                                    //Looping through ensures the correct ordering.
                                    for (int i = 0; i < ids.Count; i++)
                                    { 
                                        // Walking ids by index keeps the new profiles in the
                                        // source view's order and lets lids, sids and offsets be
                                        // read at the same i. A surface listed twice in ids is
                                        // created twice when the alignment lacks it.
                                        if(!unadded.Contains(ids[i]))
                                        {
                                            //Add id to exlude test
                                            ObjectId id2 = ids[i];

                                            //add a profile
                                            addedui++;
                                            // Example: for alignment Main, the first name tried is
                                            // Main followed by the surface keyword. If that name
                                            // is taken, " - (1)", then " - (2)" and so on is
                                            // appended until a free name is found. The drawing's
                                            // profile names are fetched again on each pass.
                                            string profilename = $"{al.Name} {Keywords.KeywordSurface}";
                                            int ppv = 1;
                                            while (Civil3D.ProfileNames().Contains(profilename))
                                            {
                                                profilename = $"{al.Name} {Keywords.KeywordSurface} - ({ppv.ToString()})";
                                                ppv = ppv + 1;
                                            }

                                            ObjectId profilestyle = Civil3D.LabelStyles.LabelSetStyles.ProfileLabelSetStyles(null)[0];
                                            // The new profile spans the whole alignment from its
                                            // starting to its ending station, with the sample offset
                                            // of the matching source profile. The first profile label set style in the
                                            // drawing is used, so the drawing needs at least one
                                            // such style.
                                            ObjectId profilecreated = Profile.CreateFromSurface(profilename, id, id2, lids[i], sids[i], profilestyle, offsets[i], al.StartingStation, al.EndingStation);
                                            numadded++;
                                        }
                                    }
                                    
                                    // After the first pass, pvpoint holds the previous view's
                                    // insertion point, so the shifts below accumulate from view to
                                    // view.
                                    double x = pvpoint.X;
                                    double y = pvpoint.Y;
                                    double z = pvpoint.Z;

                                    AnnotationScale sc = Active.Database.Cannoscale;
                                    if (horizontal)
                                    {
                                        // The first view sits exactly on the picked point. The x
                                        // shift is added only from the second view on.
                                        if (!double.IsNaN(panelmin))
                                        {
                                            //Get style padding, exaggeration, and scale
                                            double displayToDrawingMultiplier = 1;
                                            // Axis offsets are scaled by 12 when the drawing units
                                            // are feet, and then by the current annotation scale,
                                            // before they are added to the grid padding, which
                                            // counts major station intervals.
                                            if (CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == DrawingUnitType.Feet)
                                                displayToDrawingMultiplier = 12;
                                            // Example in feet with GridPaddingLeft 1, a major
                                            // interval of 100, AxisOffsetLeft 0.5 and
                                            // sc.DrawingUnits 1: leftPad = 1*100 + 0.5*12*1 = 106.
                                            double leftPad = style.GridStyle.GridPaddingLeft * style.BottomAxis.MajorTickStyle.Interval + style.GridStyle.AxisOffsetLeft * displayToDrawingMultiplier * sc.DrawingUnits;
                                            double rightPad = style.GridStyle.GridPaddingRight * style.BottomAxis.MajorTickStyle.Interval + style.GridStyle.AxisOffsetRight * displayToDrawingMultiplier * sc.DrawingUnits;

                                            //If Left Mode
                                            // paneloffset = NewProfileview + NewProfileLeftPad + existProfileWidth + existProfileRightPad
                                            panelmin = paneloffset + newcpvheight + leftPad + rightPad;
                                            // With a spacing of 50, a previous station span of
                                            // 1000 and pads of 106 on each side, the next view
                                            // starts 50+1000+106+106 = 1262 to the right of the
                                            // previous one.
                                            x = x + panelmin;
                                        }
                                        else panelmin = 0;

                                    }
                                    else
                                        //Vertical
                                    {
                                        // Vertically, the first view is also placed at the picked
                                        // point. Later views are moved down by the height of the
                                        // source elevation band plus the spacing.
                                        if (!double.IsNaN(panelmax))
                                        {
                                            //Get style padding, exaggeration, and scale
                                            double displayToDrawingMultiplier = 1;
                                            if (CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == DrawingUnitType.Feet)
                                                displayToDrawingMultiplier = 12;
                                            double majortick = style.LeftAxis.MajorTickStyle.Interval;
                                            // cpad and bpad count grid padding rows plus scaled
                                            // axis offsets above and below. Their sums are
                                            // multiplied by the left axis major interval in the
                                            // height formula.
                                            double cpad = style.GridStyle.GridPaddingAbove + style.GridStyle.AxisOffsetAbove * displayToDrawingMultiplier * sc.DrawingUnits;
                                            double bpad = style.GridStyle.GridPaddingBottom + style.GridStyle.AxisOffsetBottom * displayToDrawingMultiplier * sc.DrawingUnits;

                                            double c = elevMin;
                                            double d = elevMax;
                                            // Example: elevations 100 to 150, cpad 1, bpad 1 and
                                            // majortick 10 give 150 + 10 - (100 - 10) = 70.
                                            double elevh = d + cpad * majortick - (c - bpad * majortick);

                                            // With exaggeration 10 and spacing 50, that height of
                                            // 70 becomes a step of 700 + 50 = 750 down from the
                                            // previous view, since panelmax is 0 here.
                                            double exag = style.GraphStyle.VerticalExaggeration;
                                            // newheight = paneloffset + newpvheight + exaggeration + padStuff + exaggeration 

                                            y = y - panelmax - paneloffset - elevh * exag;

                                        }
                                        else panelmax = 0;

                                    }

                                    pvpoint = new Point3d(x, y, z);
                                    // ProfileView.Create builds the view for alignment id at the
                                    // computed point. The view is then opened for write in the
                                    // same transaction so the source settings can be copied onto
                                    // it.
                                    ObjectId newpvId = ProfileView.Create(id, pvpoint);
                                    ProfileView newpv = tr.GetObject(newpvId, OpenMode.ForWrite) as ProfileView;
                                    // The range mode is switched to user-specified so the source
                                    // view's minimum and maximum elevations can be set on the new
                                    // view.
                                    newpv.ElevationRangeMode = ElevationRangeType.UserSpecified;
                                    newpv.ElevationMin = elevMin;
                                    newpv.ElevationMax = elevMax;
                                    newpv.StyleId = style.Id;
                                    // This span becomes newcpvheight for the next horizontal
                                    // placement, so each view's offset depends on the view created
                                    // just before it.
                                    newcpvheight = newpv.StationEnd - newpv.StationStart;

                                    //Add Bands if they exists
                                    if (profView.Bands.GetBottomBandItems().Count > 0 || profView.Bands.GetTopBandItems().Count > 0)
                                    {
                                        // Fresh band collections tied to the new view are built
                                        // and filled here, then each is assigned to the view in
                                        // one call.
                                        ProfileViewBandItemCollection bottombands = new ProfileViewBandItemCollection(newpv.ObjectId, BandLocationType.Bottom);
                                        ProfileViewBandItemCollection topbands = new ProfileViewBandItemCollection(newpv.ObjectId, BandLocationType.Top);
                                        foreach (ProfileViewBandItem pvbi in profView.Bands.GetBottomBandItems())
                                        {
                                            // index is read before Add, so it points at the band
                                            // just appended.
                                            int index = bottombands.Count;
                                            bottombands.Add(pvbi.BandStyleId);
                                            // Each property is copied in its own try block, so a
                                            // property that throws for this band type is skipped
                                            // without stopping the rest. A null data source is not
                                            // copied at all.
                                            if (!pvbi.DataSourceId.IsNull) { try { bottombands[index].DataSourceId = pvbi.DataSourceId; } catch (Exception) { } }
                                            try { bottombands[index].Gap = pvbi.Gap; } catch (Exception) { }
                                            try { bottombands[index].LabelAtEndStation = pvbi.LabelAtEndStation; } catch (Exception) { }
                                            try { bottombands[index].LabelAtStartStation = pvbi.LabelAtStartStation; } catch (Exception) { }
                                            try { bottombands[index].MajorInterval = pvbi.MajorInterval; } catch (Exception) { }
                                            try { bottombands[index].MinorInterval = pvbi.MinorInterval; } catch (Exception) { }
                                            try { bottombands[index].Profile1Id = pvbi.Profile1Id; } catch (Exception) { }
                                            try { bottombands[index].Profile2Id = pvbi.Profile2Id; } catch (Exception) { }
                                            try { bottombands[index].ShowLabels = pvbi.ShowLabels; } catch (Exception) { }
                                            try { bottombands[index].StaggerLabel = pvbi.StaggerLabel; } catch (Exception) { }
                                            try { bottombands[index].StaggerLineHeight = pvbi.StaggerLineHeight; } catch (Exception) { }
                                            try { bottombands[index].Weeding = pvbi.Weeding; } catch (Exception) { }
                                            try { bottombands[index].SetVerticalGeometryPointsOptions(pvbi.GetVerticalGeometryPointsOptions()); } catch (Exception) { }
                                            try { bottombands[index].SetHorizontalGeometryPointsOptions(pvbi.GetHorizontalGeometryPointsOptions()); } catch (Exception) { }

                                        }

                                        // Top bands are copied the same way as bottom bands, one
                                        // property at a time.
                                        foreach (ProfileViewBandItem pvbi in profView.Bands.GetTopBandItems())
                                        {
                                            int index = topbands.Count;
                                            topbands.Add(pvbi.BandStyleId);
                                            if (!pvbi.DataSourceId.IsNull) { try { topbands[index].DataSourceId = pvbi.DataSourceId; } catch (Exception) { } }
                                            try { topbands[index].Gap = pvbi.Gap; } catch (Exception) { }
                                            try { topbands[index].LabelAtEndStation = pvbi.LabelAtEndStation; } catch (Exception) { }
                                            try { topbands[index].LabelAtStartStation = pvbi.LabelAtStartStation; } catch (Exception) { }
                                            try { topbands[index].MajorInterval = pvbi.MajorInterval; } catch (Exception) { }
                                            try { topbands[index].MinorInterval = pvbi.MinorInterval; } catch (Exception) { }
                                            try { topbands[index].Profile1Id = pvbi.Profile1Id; } catch (Exception) { }
                                            try { topbands[index].Profile2Id = pvbi.Profile2Id; } catch (Exception) { }
                                            try { topbands[index].ShowLabels = pvbi.ShowLabels; } catch (Exception) { }
                                            try { topbands[index].StaggerLabel = pvbi.StaggerLabel; } catch (Exception) { }
                                            try { topbands[index].StaggerLineHeight = pvbi.StaggerLineHeight; } catch (Exception) { }
                                            try { topbands[index].Weeding = pvbi.Weeding; } catch (Exception) { }
                                            try { topbands[index].SetVerticalGeometryPointsOptions(pvbi.GetVerticalGeometryPointsOptions()); } catch (Exception) { }
                                            try { topbands[index].SetHorizontalGeometryPointsOptions(pvbi.GetHorizontalGeometryPointsOptions()); } catch (Exception) { }
                                        }

                                        newpv.Bands.SetTopBandItems(topbands);
                                        newpv.Bands.SetBottomBandItems(bottombands);

                                        // The band increment setting is copied only when the
                                        // source has bands, since it sits inside this branch.
                                        newpv.Bands.MatchIncrementToGridIntervals = profView.Bands.MatchIncrementToGridIntervals;
                                    }
                                }

                            }
                        }
                        else Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                    }
                }

                // Commit is reached on normal completion, including when no alignment or no
                // insertion point was given.
                tr.Commit();
            }
        }

    }
}

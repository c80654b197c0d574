/*
 * Adds AutoCAD Civil 3D commands. The main one copies a chosen profile view onto one or more
 * alignments. It reads the existing-ground surface profiles drawn in the source view. It gives
 * each target alignment any of those surface profiles it lacks. It then builds one new profile
 * view per alignment, in a row or a column from a picked point, with the source view's elevation
 * range, style and band settings. Smaller commands rebuild and show the palette set, toggle the
 * ribbon tab and save that choice, show the updates form and toggle the update identifier. These
 * smaller commands read and write class-level settings and ribbon state rather than their own
 * locals.
 */
#region Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Controls;

using Acad = Autodesk.AutoCAD.ApplicationServices.Application;
using Exception = System.Exception;
using System.Windows;

using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using AcGe = Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows.Data;

using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;

using Autodesk.Windows;

using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;

using ValvaFen.Delegates;
using ValvaFen.OperatingSystem;

using MELMEVEX_Logger;

using CalviVex;
using CalviVex.Localization;
using DimerApplicationGlobals = CalviVex.Modules.Globals;
using static CalviVex.Modules.Globals;

using SolsaTix.Classes;
using SolsaTix.Modules;

using RalvaBex_UI.SettingsUI;

using SynoDor;

using MELMEVEX_SurfaceUI;

using SurfaceProductivityTools.Forms;
using BridaLor.HelpUI;
using BridaLor.MiscellaneousUI;
using SolsaTix.Extensions;
using CalviVex.Extensions;
using SurfaceProductivityTools.Ribbon;
using System.Windows.Media;
using static MELMEVEX_AppCoreResources.Core.UiUtility;
using ValvaFen.Delegates;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.LayerManager;
using Autodesk.Civil.Settings;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using SolsaTix.Extensions;
using Autodesk.AutoCAD.GraphicsInterface;
using ValvaFen.UI;
using ValvaFen.Delegates;

#endregion



namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands : IExtensionApplication
    {
        #region Commands

        #region Replicate Profile View Multiple

        //  Command >>  Replicate a Profile View with surface profiles
        [CommandMethod("MELMEVEX_SptReplicateProfileViews")]
        public static void ReplicateProfileViewMultipleCommand()
        {
            //  Verify Licensing
            if (!DimerApplicationGlobals.FlexAppProgram.GetLicense(ref appDataObject.appData))
                return;

            // Logging starts only after the license check succeeds; an unlicensed run returns
            // before any log or transaction exists.
            DimerApplicationGlobals.Application.Logger.CreateLog();

            // All the work runs inside one transaction passed to the delegate as tr, and the
            // helper commits it. Profiles, profile views and band changes created below all belong
            // to this transaction.
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, delegate (Transaction tr)
            {
                // The selection helper writes this nullable flag. When it comes back true, the
                // code below offers a list dialog of profile view names instead of the on-screen
                // pick.
                bool? possibleNull;
                possibleNull = null;
                Point3d userSelectedpoint = default(Point3d);
                ObjectId profileViewId = Selections.PromptForEntityByType<ProfileView>(AutoCAD.Active.Editor, PromptStrings.PromptSelectProfileViewOrClick, ref userSelectedpoint, ref possibleNull);
                if (possibleNull == true)
                {
                    // Every profile view name is offered so the user can choose by name from the
                    // dialog.
                    List<string> objectlist = Civil3D.ProfileViewNames();

                    VmEntitySelector selectorVM = new VmEntitySelector(appDataObject.appData.AppName, PromptStrings.PromptSelectProfileViewCopyUI, objectlist);

                    Dlg_Container dlg = new Dlg_Container(new UC_ObjectListBox(selectorVM));
                    dlg.DataContext = selectorVM;

                    // The modal window blocks until the dialog closes, so the view model's
                    // selection is final when it is read next.
                    Acad.ShowModalWindow(Acad.MainWindow.Handle, dlg, true);

                    // An empty selection leaves profileViewId as the prompt returned it; a null id
                    // then leads to the cancel message below.
                    if (selectorVM.SelectedEntityName.Length > 0)
                    {
                        profileViewId = Civil3D.ProfileViewIdByName(selectorVM.SelectedEntityName);
                    }

                    // The flag is cleared so the alignment prompt starts from a neutral state.
                    possibleNull = null;
                }

                // A null id here covers both a cancelled pick and a dialog closed without a
                // choice.
                if (profileViewId.IsNull)
                {
                    AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                }
                else
                {
                    // These four collections are parallel. Entry i in each describes the same
                    // source surface profile: surface id, offset, layer and style. The creation
                    // loop indexes all four with the same i, so they must stay the same length and
                    // order.
                    ObjectIdCollection alignProfileIds = new ObjectIdCollection();
                    ObjectIdCollection profileLayerStyleIds = new ObjectIdCollection();
                    ObjectIdCollection profileStyleIds = new ObjectIdCollection();
                    List<double> layerOffsetDist = new List<double>();

                    ProfileView profileView = AutoCAD.GetDBObject(profileViewId, OpenMode.ForRead) as ProfileView;
                    // Only existing-ground profiles on the view's own alignment are kept. For
                    // example, a view showing one surface profile and one design profile yields a
                    // single entry in each collection.
                    foreach (ProfileOverride profileOverride in profileView.GraphOverrides)
                    {
                        Profile profile = tr.GetObject(profileOverride.ProfileId, OpenMode.ForRead) as Profile;
                        if (profile.AlignmentId == profileView.AlignmentId && profile.ProfileType == ProfileType.EG)
                        {
                            // DataSourceId of an EG profile is the surface it samples. This
                            // surface id is what later decides whether a target alignment already
                            // has that profile.
                            alignProfileIds.Add(profile.DataSourceId);
                            layerOffsetDist.Add(profile.Offset);
                            profileLayerStyleIds.Add(profile.LayerId);
                            profileStyleIds.Add(profile.StyleId);
                        }
                    }

                    //  Store ProfileView Display Settings
                    double elevMin = profileView.ElevationMin;
                    double elevMax = profileView.ElevationMax;

                    // The source style is assigned to each new view and also supplies the grid
                    // padding and axis offsets used to space the views apart.
                    ProfileViewStyle profileViewStyle = AutoCAD.GetDBObject(profileView.StyleId, OpenMode.ForRead) as ProfileViewStyle;

                    //  Prompt for the alignments to apply to
                    if (profileViewId != ObjectId.Null)
                    {
                        possibleNull = null;
                        // Alignments can be picked on screen. If the helper sets the flag to true,
                        // a list dialog is shown instead.
                        ObjectIdCollection alignmentIds = Selections.PromptForEntitiesByType<Autodesk.Civil.DatabaseServices.Alignment>(AutoCAD.Active.Editor, PromptStrings.PromptSelectAlignmentOrClick, out possibleNull);
                        if (possibleNull == true)
                        {
                            List<string> objectlist = Civil3D.AlignmentNames();

                            VmEntitySelector selectorVM = new VmEntitySelector(appDataObject.appData.AppName, PromptStrings.PromptSelectAlignmentsUI, objectlist);
                            // Extended selection mode lets the user choose several alignment names
                            // at once.
                            selectorVM.MultipleSelection = System.Windows.Controls.SelectionMode.Extended;

                            Dlg_Container dlg = new Dlg_Container(new UC_ObjectListBox(selectorVM));
                            dlg.DataContext = selectorVM;

                            Acad.ShowModalWindow(Acad.MainWindow.Handle, dlg, true);

                            // Each chosen name is converted to an id and appended to whatever the
                            // on-screen prompt already returned.
                            foreach (string name in selectorVM.SelectedEntityNames)
                                alignmentIds.Add(Civil3D.AlignmentIdByName(name));

                            possibleNull = false;
                        }

                        // Layout state carried from one alignment to the next. xOffsetTotal is the
                        // user's gap, used in either direction. offsetX1 and offsetY1 start as NaN
                        // to mark that no view has been placed yet. stationRangeTotal holds the
                        // station length of the previously created view.
                        double xOffsetTotal = 0;
                        double offsetX1 = double.NaN;
                        double offsetY1 = double.NaN;
                        bool isHorizontal = true;
                        double stationRangeTotal = 0;
                        // With no alignments selected, nothing else is prompted and no message is
                        // written.
                        if (alignmentIds.Count > 0)
                        {
                            bool inputAccepted = true;
                            // If the point prompt is not accepted, inputAccepted comes back false
                            // and the cancel message further down is written.
                            Point3d point = Selections.PromptForPoint(AutoCAD.Active.Editor, PromptStrings.PromptPickNewPVInsertionPoint, ref inputAccepted);
                            if (inputAccepted == true) //  Was the user terminated the command before selecting objects?
                            {
                                if (alignmentIds.Count > 0)
                                {
                                    // The user chooses Horizontal or Vertical, with Horizontal as
                                    // the default. AllowNone is false, so an empty Enter is not
                                    // accepted as an answer.
                                    PromptKeywordOptions pko = new PromptKeywordOptions(Environment.NewLine + PromptStrings.PromptProfileViewArrayDirection);
                                    pko.Keywords.Add(Keywords.KeywordHorizontal);
                                    pko.Keywords.Add(Keywords.KeywordVertical);
                                    pko.Keywords.Default = Keywords.KeywordHorizontal;
                                    pko.AllowNone = false;
                                    PromptResult pr = AutoCAD.Active.Editor.GetKeywords(pko);

                                    string sUnitMessage = PromptStrings.PromptProfileViewArrayHorizontalSpacing;
                                    // Any result other than the Vertical keyword keeps the row
                                    // layout and the horizontal spacing prompt.
                                    if (pr.StringResult == Keywords.KeywordVertical)
                                    {
                                        sUnitMessage = PromptStrings.PromptProfileViewArrayVerticalSpacing;
                                        isHorizontal = false;
                                    }

                                    // The gap between views is asked for once. The current value,
                                    // 0, is passed in as the default, and the same gap is used for
                                    // every view.
                                    xOffsetTotal = Selections.PromptForDouble(AutoCAD.Active.Editor, sUnitMessage, xOffsetTotal);

                                    int profileCounter = 0;
                                    int profileViewCounter = 0;
                                    //  Loop through each of the alignments and create a new profile view and new profiles
                                    foreach (ObjectId alignId in alignmentIds)
                                    {
                                        // Each alignment gets its missing surface profiles first,
                                        // then its own profile view.
                                        Autodesk.Civil.DatabaseServices.Alignment alignment = AutoCAD.GetDBObject(alignId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Alignment;

                                        // This collects the source surfaces that already have an
                                        // EG profile on this alignment, so they are not
                                        // duplicated.
                                        ObjectIdCollection existingRefSurfaces = new ObjectIdCollection();
                                        foreach (ObjectId profileId in alignment.GetProfileIds())
                                        {
                                            Profile profile = tr.GetObject(profileId, OpenMode.ForRead) as Profile;
                                            if (profile.ProfileType == ProfileType.EG && alignProfileIds.Contains(profile.DataSourceId))
                                            {
                                                existingRefSurfaces.Add(profile.DataSourceId);
                                            }
                                        }

                                        // Only missing surfaces get a new profile. For example, if
                                        // the source view shows surfaces A and B and the target
                                        // alignment already has an EG profile from A, only a
                                        // profile from B is created.
                                        for (int i = 0; i < alignProfileIds.Count; i++)
                                        {
                                            if (!existingRefSurfaces.Contains(alignProfileIds[i]))
                                            {
                                                ObjectId sourceId = alignProfileIds[i];

                                                profileCounter++;

                                                // The base name is the alignment name plus the
                                                // surface keyword. If it is taken, " - (1)", " -
                                                // (2)" and so on are tried until the name is not in
                                                // Civil3D.ProfileNames(). That list is fetched again
                                                // on each check. Two surfaces on one alignment
                                                // therefore share the base name, and the second
                                                // needs a suffix.
                                                string profileName = alignment.Name + " " + Keywords.KeywordSurface;

                                                int count = 1;
                                                while (Civil3D.ProfileNames().Contains(profileName))
                                                {
                                                    profileName = alignment.Name + " " + Keywords.KeywordSurface + " - (" + count + ")";
                                                    count++;
                                                }

                                                // The first profile label set style in the list is
                                                // applied to every created profile.
                                                ObjectId profileLabelSet = Civil3D.LabelStyles.LabelSetStyles.ProfileLabelSetStyles()[0];
                                                // The layer, style and offset come from the matching
                                                // source profile at index i. The profile spans the
                                                // alignment's full station range.
                                                Profile.CreateFromSurface(profileName, alignId, sourceId, profileLayerStyleIds[i], profileStyleIds[i], profileLabelSet, layerOffsetDist[i], alignment.StartingStation, alignment.EndingStation);
                                                profileViewCounter++;
                                            }
                                        }


                                        // Coordinates start from point. The point is replaced by
                                        // each new view's location, so every view is offset from
                                        // the one before it, not from the first pick.
                                        double xT = point.X;
                                        double yT = point.Y;
                                        double zT = point.Z;

                                        // The current annotation scale's DrawingUnits multiplies
                                        // the axis offsets below.
                                        AnnotationScale annoScale = AutoCAD.Active.Database.Cannoscale;

                                        if (isHorizontal)
                                        {
                                            // The first view keeps the picked point, and offsetX1
                                            // is set to 0 so later views take the other branch.
                                            // Each later view moves right by the gap, the previous
                                            // view's station length and the left and right
                                            // padding. In feet drawings the axis offsets are also
                                            // multiplied by 12 and DrawingUnits.
                                            if (!double.IsNaN(offsetX1))
                                            {
                                                double _scaleFactor = 1;
                                                if (CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == DrawingUnitType.Feet)
                                                {
                                                    _scaleFactor = 12;
                                                }
                                                double left = profileViewStyle.GridStyle.GridPaddingLeft + (profileViewStyle.GridStyle.AxisOffsetLeft * _scaleFactor * annoScale.DrawingUnits);
                                                double right = profileViewStyle.GridStyle.GridPaddingRight + (profileViewStyle.GridStyle.AxisOffsetRight * _scaleFactor * annoScale.DrawingUnits);

                                                // Worked example in feet, with DrawingUnits 1, zero
                                                // grid padding and axis offsets of 1: left and right
                                                // are each 12. With a gap of 50 and a previous
                                                // station range of 1000, the next view sits 50 +
                                                // 1000 + 24 = 1074 to the right.
                                                offsetX1 = xOffsetTotal + stationRangeTotal + left + right;

                                                xT += offsetX1;
                                            }
                                            else
                                            {
                                                offsetX1 = 0;
                                            }
                                        }
                                        else
                                        {
                                            // Vertical layout mirrors the horizontal one. The
                                            // first view stays at the picked point, and each later
                                            // one moves down by the gap plus the padded elevation
                                            // height times the vertical exaggeration.
                                            if (!double.IsNaN(offsetY1))
                                            {
                                                double _scaleFactor = 1;
                                                if (CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == DrawingUnitType.Feet)
                                                {
                                                    _scaleFactor = 12;
                                                }
                                                double majorVertGridInterval = profileViewStyle.LeftAxis.MajorTickStyle.Interval;
                                                double above = profileViewStyle.GridStyle.GridPaddingAbove + (profileViewStyle.GridStyle.AxisOffsetAbove * _scaleFactor * annoScale.DrawingUnits);
                                                double bottom = profileViewStyle.GridStyle.GridPaddingBottom + (profileViewStyle.GridStyle.AxisOffsetBottom * _scaleFactor * annoScale.DrawingUnits);

                                                double origElevMin = elevMin;
                                                double origElevMax = elevMax + (above * majorVertGridInterval);
                                                // Example with elevMin 100, elevMax 150, above and
                                                // bottom both 1 and a major interval of 5.
                                                // origElevMax is 155 and origRange is 155 - (100 -
                                                // 5) = 60. With exaggeration 10 and a gap of 20,
                                                // offsetY1 is 20 + 600 = 620.
                                                double origRange = (origElevMax - (origElevMin - (bottom * majorVertGridInterval)));
                                                double origVertEx = profileViewStyle.GraphStyle.VerticalExaggeration;

                                                offsetY1 = xOffsetTotal + origRange * origVertEx;

                                                // Subtracting the offset stacks the views downward
                                                // from the picked point.
                                                yT = yT - offsetY1;
                                            }
                                            else
                                            {
                                                offsetY1 = 0;
                                            }
                                        }

                                        // The new location is stored back into point, and the next
                                        // alignment offsets from it.
                                        point = new Point3d(xT, yT, zT);

                                        //  Create profile views
                                        ObjectId pvId = ProfileView.Create(alignId, point);
                                        // The view is opened for write so its range, style and
                                        // bands can be changed after creation.
                                        ProfileView pv = tr.GetObject(pvId, OpenMode.ForWrite) as ProfileView;

                                        // The range mode is switched to user-specified so the
                                        // copied minimum and maximum are used in place of an
                                        // automatic range.
                                        pv.ElevationRangeMode = ElevationRangeType.UserSpecified;
                                        pv.ElevationMin = elevMin;
                                        pv.ElevationMax = elevMax;

                                        pv.StyleId = profileViewStyle.Id;

                                        // The station length is recorded after this view is
                                        // created, so the next horizontal offset uses this view's
                                        // length, not its own.
                                        stationRangeTotal = pv.StationEnd - pv.StationStart;

                                        //  ProfileView Bands
                                        if (profileView.Bands.GetBottomBandItems().Count > 0 || profileView.Bands.GetTopBandItems().Count > 0)
                                        {
                                            // These new collections are tied to the new view's id.
                                            // They are filled from the source bands and then
                                            // applied to the view after both loops.
                                            ProfileViewBandItemCollection pviCbottom = new ProfileViewBandItemCollection(pv.ObjectId, BandLocationType.Bottom);
                                            ProfileViewBandItemCollection pviCtop = new ProfileViewBandItemCollection(pv.ObjectId, BandLocationType.Top);

                                            foreach (ProfileViewBandItem bandItem in profileView.Bands.GetBottomBandItems())
                                            {
                                                // The count taken before Add is the index of the
                                                // item Add appends, so pviCbottom[i] addresses the
                                                // band just added.
                                                int i = pviCbottom.Count;
                                                pviCbottom.Add(bandItem.BandStyleId);
                                                // The data source is copied only when the source
                                                // band has one. Bands without a source keep whatever
                                                // Add gave them.
                                                if (!bandItem.DataSourceId.IsNull)
                                                {
                                                    // Each property is copied in its own try block. A
                                                    // property that throws for this band type is
                                                    // skipped, keeps its default, and does not stop the
                                                    // remaining properties from being copied.
                                                    try
                                                    {
                                                        pviCbottom[i].DataSourceId = bandItem.DataSourceId;
                                                    }
                                                    catch (Exception) { /*ignore*/ }
                                                }
                                                try
                                                {
                                                    // The gap between this band and its neighbour is
                                                    // copied as is.
                                                    pviCbottom[i].Gap = bandItem.Gap;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCbottom[i].LabelAtEndStation = bandItem.LabelAtEndStation;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCbottom[i].LabelAtStartStation = bandItem.LabelAtStartStation;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCbottom[i].MajorInterval = bandItem.MajorInterval;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCbottom[i].MinorInterval = bandItem.MinorInterval;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    // Profile1Id and Profile2Id point at the source
                                                    // view's profiles, not at the profiles just created
                                                    // for the new alignment.
                                                    pviCbottom[i].Profile1Id = bandItem.Profile1Id;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCbottom[i].Profile2Id = bandItem.Profile2Id;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCbottom[i].ShowLabels = bandItem.ShowLabels;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCbottom[i].StaggerLabel = bandItem.StaggerLabel;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCbottom[i].StaggerLineHeight = bandItem.StaggerLineHeight;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCbottom[i].Weeding = bandItem.Weeding;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    // The geometry point options are read from the
                                                    // source band and written to the new one as a whole,
                                                    // one call for vertical points and one for
                                                    // horizontal points.
                                                    pviCbottom[i].SetVerticalGeometryPointsOptions(bandItem.GetVerticalGeometryPointsOptions());
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCbottom[i].SetHorizontalGeometryPointsOptions(bandItem.GetHorizontalGeometryPointsOptions());
                                                }
                                                catch (Exception) { /*ignore*/ }
                                            }
                                            // The top bands are copied with the same per-property
                                            // steps as the bottom bands.
                                            foreach (ProfileViewBandItem bandItem in profileView.Bands.GetTopBandItems())
                                            {
                                                // As below, the count before Add gives the index of
                                                // the top band just appended.
                                                int i = pviCtop.Count;
                                                pviCtop.Add(bandItem.BandStyleId);
                                                if (!bandItem.DataSourceId.IsNull)
                                                {
                                                    try
                                                    {
                                                        pviCtop[i].DataSourceId = bandItem.DataSourceId;
                                                    }
                                                    catch (Exception) { /*ignore*/ }
                                                }
                                                try
                                                {
                                                    pviCtop[i].Gap = bandItem.Gap;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCtop[i].LabelAtEndStation = bandItem.LabelAtEndStation;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCtop[i].LabelAtStartStation = bandItem.LabelAtStartStation;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCtop[i].MajorInterval = bandItem.MajorInterval;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCtop[i].MinorInterval = bandItem.MinorInterval;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCtop[i].Profile1Id = bandItem.Profile1Id;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCtop[i].Profile2Id = bandItem.Profile2Id;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCtop[i].ShowLabels = bandItem.ShowLabels;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCtop[i].StaggerLabel = bandItem.StaggerLabel;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCtop[i].StaggerLineHeight = bandItem.StaggerLineHeight;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCtop[i].Weeding = bandItem.Weeding;
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCtop[i].SetVerticalGeometryPointsOptions(bandItem.GetVerticalGeometryPointsOptions());
                                                }
                                                catch (Exception) { /*ignore*/ }
                                                try
                                                {
                                                    pviCtop[i].SetHorizontalGeometryPointsOptions(bandItem.GetHorizontalGeometryPointsOptions());
                                                }
                                                catch (Exception) { /*ignore*/ }
                                            }
                                            // The filled collections are written to the new view
                                            // here. Building the collections alone does not change
                                            // the view's bands.
                                            pv.Bands.SetTopBandItems(pviCtop);
                                            pv.Bands.SetBottomBandItems(pviCbottom);

                                            // The interval-matching flag is copied last, after
                                            // both band sets are in place.
                                            pv.Bands.MatchIncrementToGridIntervals = profileView.Bands.MatchIncrementToGridIntervals;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // This runs when the insertion point prompt was not accepted.
                                AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                            }
                        }
                    }
                }
            });
        }

        #endregion

        #region Reset Palette

        //  Command >>  Resets the palette
        [CommandMethod("MELMEVEX_SptResetPalette", CommandFlags.NoUndoMarker)]
        public static void ResetPaletteCommand()
        {
            //  Create
            ZaldeRia.PaletteSet.SurfaceToolsPaletteSet dialogPal = ZaldeRia.PaletteSet.SurfaceToolsPaletteSet.Create();

            //  Set Configs
            dialogPal.Size = new System.Drawing.Size(825, 300);
            // The minimum size equals the initial size, so the palette cannot be made smaller than
            // 825 by 300.
            dialogPal.MinimumSize = new System.Drawing.Size(825, 300);
            // Close and auto-hide buttons are shown, snapping is on, and docking is limited to a
            // single row or column.
            dialogPal.Style = PaletteSetStyles.ShowAutoHideButton | PaletteSetStyles.ShowCloseButton | PaletteSetStyles.Snappable | PaletteSetStyles.SingleRowDock | PaletteSetStyles.SingleColDock;

            //  Show
            dialogPal.Visible = true;
        }

        #endregion


        #region Ribbon

        //  Command >>  Shows or hides the Surface Productivity Toolbar Ribbon
        [CommandMethod("MELMEVEX_SptRibbon", CommandFlags.NoUndoMarker)]
        public static void RibbonCommand()
        {
            //  Toggle visibility
            if (settingsRibbon != null)
                settingsRibbon.ShowRibbon = !settingsRibbon.ShowRibbon;
            else if (!LoadSettings()) //  Load Settings
                return;

            // The tab's visibility is flipped from its current state rather than set from
            // ShowRibbon.
            melmevexSurfRibbonTab.IsVisible = !melmevexSurfRibbonTab.IsVisible;

            // The setting is replaced in the shared collection and the file is written right away,
            // so the choice carries over to later sessions.
            settingsCollection.ReplaceSettings(settingsRibbon);
            settingsCollection.WriteSettingsFile();
        }

        //  Command >>  Display updates form
        [CommandMethod("MELMEVEX_SptUpdates", CommandFlags.NoUndoMarker)]
        public static void RibbonUpdatesCommand()
        {
            // The same updates form is shown in both cases; only the description text differs,
            // depending on whether an update is available.
            if (appCommon.software.Updates.UpdateAvailable)
                MELMEVEX_AppCoreResources.Core.UiUtility.ShowUpdates(appCommon.software, Commands.Btn_Updates_DescriptionOutdated);
            else
                MELMEVEX_AppCoreResources.Core.UiUtility.ShowUpdates(appCommon.software, Commands.Btn_Updates_DescriptionCurrent);
        }

        /// <summary>
        /// Calls RibbonToggleVersionUpdates with false. Like the other ribbon commands, it uses
        /// NoUndoMarker, so it adds no undo step.
        /// </summary>
        [CommandMethod("MELMEVEX_SptToggleUpdateIdentifier", CommandFlags.NoUndoMarker)]
        public static void RibbonUpdateIdentifierCommand()
        {
            RibbonToggleVersionUpdates(false);
        }

        #endregion

        #endregion
    }
}

/*
 * Defines the add-in's commands for replicating a profile view, resetting the palette, toggling
 * the ribbon and showing update information. The replicate command runs inside one transaction
 * passed to UsingTransactionCommit. It takes a source profile view and reads its surface (EG)
 * profiles, elevation range, style and bands. Then, for each chosen alignment, it adds any of
 * those surface profiles the alignment lacks and places a new view in a row or column from a
 * picked point. The ribbon, palette and update commands work through class-level state such as
 * settingsRibbon, settingsCollection, melmevexSurfRibbonTab and appCommon.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Autodesk.Windows;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using SolsaTix.Classes;
using static SolsaTix.Classes.Civil3D.LabelStyles;
using SolsaTix.Modules;
using ZaldeRia.PaletteSet;
using CalviVex.Localization;
using CalviVex.Modules;
using SurfaceProductivityTools.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Classes = SolsaTix.Classes;
namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands : IExtensionApplication
    {     
        #region Commands
        /// <summary>
        /// Replicates one profile view onto many alignments. Every prompt, dialog and database
        /// change happens inside the single transaction delegate below. Cancelling the direction
        /// keyword returns from that delegate, so views already created stay in it. Cancelling any
        /// other prompt only writes the cancel message.
        /// </summary>
        [CommandMethod("MELMEVEX_SptReplicateProfileViews")]
        public static void ReplicateProfileViewMultipleCommand()
        {
            // The command stops at once when GetLicense returns false; appData is passed by ref,
            // so the call can update it.
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

            LorroRen.Interfaces.ILog log = Globals.Application.Logger.CreateLog();

            // All profile reads and new-view writes below go through tr, which this delegate
            // receives.
            Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, delegate (Transaction tr)
            {
                // selecting stays null until the prompt runs; a true value afterwards sends the
                // user to the name-list dialog instead of the on-screen pick.
                bool? selecting = null;
                Point3d pickedPoint = default(Point3d);
                ObjectId sourcePV = Selections.PromptForEntityByType<ProfileView>(Classes.AutoCAD.Active.Editor, PromptStrings.PromptSelectProfileViewOrClick, ref pickedPoint, ref selecting);
                if (selecting == true)
                {
                    // The dialog lists every profile view name and only returns after it is
                    // closed, because it is shown modally over the main window.
                    List<string> listEntries = Classes.Civil3D.ProfileViewNames();
                    VmEntitySelector vm = new VmEntitySelector(appDataObject.appData.AppName, PromptStrings.PromptSelectProfileViewCopyUI, listEntries);
                    UC_ObjectListBox uc = new UC_ObjectListBox(vm);
                    Dlg_Container dlg = new Dlg_Container(uc);
                    dlg.DataContext = vm;
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Application.MainWindow.Handle, dlg, true);
                    
                    // An empty SelectedEntityName means nothing was chosen in the list, so
                    // sourcePV keeps whatever the click prompt returned.
                    if (vm.SelectedEntityName.Length > 0)
                    {
                        sourcePV = Classes.Civil3D.ProfileViewIdByName(vm.SelectedEntityName);
                    }
                    // selecting is cleared so that the alignment prompt below starts from the same
                    // null state.
                    selecting = null;
                }
                // A null id here means neither the click nor the list gave a view; only the cancel
                // message is written.
                if (sourcePV.IsNull)
                {
                    Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                }
                else
                {
                    #region Get Source Profile Data
                    // These four collections are parallel: index j in each describes the same
                    // source surface profile (surface id, layer, style and, in sourceOffsets,
                    // offset), and the create loop below relies on that alignment of indices.
                    ObjectIdCollection sourceProfileIds = new ObjectIdCollection();
                    ObjectIdCollection sourceProfileLayerIds = new ObjectIdCollection();
                    ObjectIdCollection sourceProfileStyleIds = new ObjectIdCollection();
                    List<double> sourceOffsets = new List<double>();
                    ProfileView pv = Classes.AutoCAD.GetDBObject(sourcePV) as ProfileView;
                    // Only profiles drawn in the view that belong to the view's own alignment and
                    // are of type EG are kept; profiles from other alignments that are overlaid on
                    // the view are ignored. For example, a view showing EG profiles from surface A
                    // at offset 0 and surface B at offset 10 yields two entries.
                    foreach (ProfileOverride profileOverride in pv.GraphOverrides)
                    {
                        Profile prof = tr.GetObject(profileOverride.ProfileId, OpenMode.ForRead) as Profile;
                        if (prof.AlignmentId == pv.AlignmentId)
                        {
                            if (prof.ProfileType == ProfileType.EG)
                            {
                                // DataSourceId is stored instead of the profile id because it is
                                // later passed to Profile.CreateFromSurface as the surface to
                                // sample.
                                sourceProfileIds.Add(prof.DataSourceId);
                                sourceOffsets.Add(prof.Offset);
                                sourceProfileLayerIds.Add(prof.LayerId);
                                sourceProfileStyleIds.Add(prof.StyleId);
                            }
                        }
                    }
                    // The source elevation range is copied unchanged to every new view and also
                    // drives the vertical stacking height.
                    double sourceDepthMin = pv.ElevationMin, sourceDepthMax = pv.ElevationMax;
                    // The source style is reused both as the style of each new view and as the
                    // source of padding, tick interval and exaggeration values in the spacing
                    // math.
                    ProfileViewStyle sourceProfileViewStyle = Classes.AutoCAD.GetDBObject(pv.StyleId) as ProfileViewStyle;
                    #endregion


                    if (sourcePV != ObjectId.Null)
                    {
                        selecting = null;
                        // Alignments can be clicked; if the prompt reports selecting as true, a
                        // list dialog is used instead, and its Extended selection mode lets
                        // several names be chosen.
                        ObjectIdCollection sourceAlignmentIds = Selections.PromptForEntitiesByType<Alignment>(Classes.AutoCAD.Active.Editor, PromptStrings.PromptSelectAlignmentOrClick, out selecting);
                        if (selecting == true)
                        {
                            List<string> alignmentNames = Classes.Civil3D.AlignmentNames();
                            VmEntitySelector vmAligns = new VmEntitySelector(appDataObject.appData.AppName, PromptStrings.PromptSelectAlignmentsUI, alignmentNames);
                            vmAligns.MultipleSelection = System.Windows.Controls.SelectionMode.Extended;
                            UC_ObjectListBox ucAligns = new UC_ObjectListBox(vmAligns);
                            Dlg_Container dlgAligns = new Dlg_Container(ucAligns);
                            dlgAligns.DataContext = vmAligns;

                            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Application.MainWindow.Handle, dlgAligns, true);

                            // Each chosen name is turned into an id and appended to the clicked
                            // ids, if any.
                            foreach(string name in vmAligns.SelectedEntityNames)
                            {
                                sourceAlignmentIds.Add(Classes.Civil3D.AlignmentIdByName(name));
                            }

                            selecting = false;
                        }

                        // xSpacing holds the user's gap for either direction. ySpacing and
                        // xSpacingHoriz start as NaN to mark that no view has been placed yet.
                        // pvLength carries the previous view's station length into the next
                        // horizontal step.
                        double xSpacing = 0, ySpacing = double.NaN, xSpacingHoriz = double.NaN;
                        bool horiz = true;
                        double pvLength = 0;


                        // With no alignments chosen nothing further happens and no message is
                        // written.
                        if (sourceAlignmentIds.Count > 0)
                        {
                            bool pass = true;
                            // The picked point is where the first new view is inserted; later
                            // views are offset from it.
                            Point3d newPVLoc = Selections.PromptForPoint(Classes.AutoCAD.Active.Editor, PromptStrings.PromptPickNewPVInsertionPoint, ref pass);
                            if (pass)
                            {
                                #region Get Spacing Parameters
                                if (sourceAlignmentIds.Count > 0)
                                {
                                    // The direction keyword defaults to Horizontal and empty input
                                    // is not accepted. Any status other than OK writes the cancel
                                    // message and leaves the whole delegate.
                                    PromptKeywordOptions keyopOrder = new PromptKeywordOptions(Environment.NewLine + PromptStrings.PromptProfileViewArrayDirection);
                                    keyopOrder.Keywords.Add(Keywords.KeywordHorizontal);
                                    keyopOrder.Keywords.Add(Keywords.KeywordVertical);
                                    keyopOrder.Keywords.Default = Keywords.KeywordHorizontal;
                                    keyopOrder.AllowNone = false;
                                    PromptResult prOrder = Classes.AutoCAD.Active.Editor.GetKeywords(keyopOrder);
                                    if (prOrder.Status != PromptStatus.OK)
                                    {
                                        Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                                        return;
                                    }
                                    string promptStringText = PromptStrings.PromptProfileViewArrayHorizontalSpacing;
                                    // Choosing Vertical swaps the spacing prompt text and sets
                                    // horiz to false, which selects the downward-stacking branch
                                    // below.
                                    if (prOrder.StringResult == Keywords.KeywordVertical)
                                    {
                                        promptStringText = PromptStrings.PromptProfileViewArrayVerticalSpacing;
                                        horiz = false;
                                    }

                                    // The entered gap goes into xSpacing for both directions; the
                                    // current value of 0 is passed along with the prompt.
                                    xSpacing = Selections.PromptForDouble(Classes.AutoCAD.Active.Editor, promptStringText, xSpacing);
                                }
                                #endregion

                                int missingCount = 0;
                                int esrfCount = 0;
                                foreach (ObjectId alignmentId in sourceAlignmentIds)
                                {
                                    #region Get Alignment Missing Surfaces

                                    // Collects the surfaces this alignment already has an EG
                                    // profile for, limited to surfaces used by the source view.
                                    // Offsets are not compared, so a surface already sampled at
                                    // any offset counts as present.
                                    Alignment sourceAlignment = Classes.AutoCAD.GetDBObject(alignmentId) as Alignment;
                                    ObjectIdCollection existingProfileNames = new ObjectIdCollection();
                                    foreach (ObjectId profileID in sourceAlignment.GetProfileIds())
                                    {
                                        Profile pf = tr.GetObject(profileID, OpenMode.ForRead) as Profile;
                                        if (pf.ProfileType == ProfileType.EG)
                                        {
                                            if (sourceProfileIds.Contains(pf.DataSourceId))
                                            {
                                                existingProfileNames.Add(pf.DataSourceId);
                                            }
                                        }
                                    }
                                    #endregion


                                    #region Create Profiles
                                    // For each source surface missing on this alignment, a surface
                                    // profile is created with the source layer, style and offset,
                                    // spanning the alignment's full station range.
                                    for (int j = 0; j < sourceProfileIds.Count; j++)
                                    {
                                        if (!existingProfileNames.Contains(sourceProfileIds[j]))
                                        {
                                            ObjectId profile = sourceProfileIds[j];

                                            missingCount++;
                                            // Builds a unique profile name from the alignment name
                                            // plus the surface keyword. If it is taken, the
                                            // suffixes " - (1)", " - (2)" and so on are tried in
                                            // order. For example, with the base name and the (1)
                                            // name both in use, the loop stops at (2). The profile
                                            // name list is fetched again on every check.
                                            string surfaceName = sourceAlignment.Name + " " + Keywords.KeywordSurface;
                                            int index = 1;
                                            while(Classes.Civil3D.ProfileNames().Contains(surfaceName))
                                            {
                                                surfaceName = sourceAlignment.Name + " " + Keywords.KeywordSurface + " - (" + index + ")";
                                                index++;
                                            }

                                            // The first profile label set style in the drawing is
                                            // used, so at least one such style must exist.
                                            ObjectId style = LabelSetStyles.ProfileLabelSetStyles()[0];

                                            ObjectId surfaceProfile = Profile.CreateFromSurface(surfaceName, alignmentId, profile, sourceProfileLayerIds[j], sourceProfileStyleIds[j], style, sourceOffsets[j], sourceAlignment.StartingStation, sourceAlignment.EndingStation);
                                            esrfCount++;
                                        }
                                    }
                                    #endregion

                                    // newPVLoc is overwritten at the end of each pass, so every
                                    // offset below is measured from the previous view's insertion
                                    // point and the steps add up.
                                    double outX = newPVLoc.X;
                                    double outY = newPVLoc.Y;
                                    double outZ = newPVLoc.Z;

                                    Database db = Classes.AutoCAD.Active.Database;
                                    // The current annotation scale's DrawingUnits scales the
                                    // style's axis offsets in both spacing formulas.
                                    AnnotationScale oCurAnnoScale = db.Cannoscale;

                                    #region Calculate Next Spacing Location

                                    // In the horizontal branch, the first alignment finds
                                    // xSpacingHoriz as NaN, sets it to 0 and is placed at the
                                    // picked point; each later view is shifted right from the
                                    // previous one.
                                    if (horiz)
                                    {
                                        if (!double.IsNaN(xSpacingHoriz))
                                        {
                                            double xMult = 1;
                                            // When the drawing units are feet, the axis offsets
                                            // are multiplied by 12 before the annotation scale is
                                            // applied.
                                            if (CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == Autodesk.Civil.Settings.DrawingUnitType.Feet)
                                            {
                                                xMult = 12;
                                            }

                                            // Left padding is the grid padding count times the
                                            // bottom axis major tick interval plus the scaled left
                                            // axis offset. For example, padding 1, interval 100,
                                            // axis offset 0.5, xMult 12 and DrawingUnits 40 give
                                            // 100 + 240 = 340.
                                            double pad = sourceProfileViewStyle.GridStyle.GridPaddingLeft * sourceProfileViewStyle.BottomAxis.MajorTickStyle.Interval + ((sourceProfileViewStyle.GridStyle.AxisOffsetLeft * xMult) * oCurAnnoScale.DrawingUnits);
                                            double rightPad = sourceProfileViewStyle.GridStyle.GridPaddingRight * sourceProfileViewStyle.BottomAxis.MajorTickStyle.Interval + ((sourceProfileViewStyle.GridStyle.AxisOffsetRight * xMult) * oCurAnnoScale.DrawingUnits);
                                            // The step is the gap plus the previous view's station
                                            // length plus both paddings. For example, gap 50,
                                            // length 1000 and paddings of 340 each give 1730.
                                            xSpacingHoriz = xSpacing + pvLength + pad + rightPad;

                                            outX += xSpacingHoriz;
                                        }
                                        else
                                        {
                                            // First view in a row: no shift. The value is no
                                            // longer NaN, so later views take the branch above.
                                            xSpacingHoriz = 0;
                                        }
                                    }
                                    else
                                    {

                                        // In the vertical branch, the first view also stays at the
                                        // picked point; each later view is moved down from the
                                        // previous one.
                                        if (!double.IsNaN(ySpacing))
                                        {
                                            double xMult = 1;
                                            if (CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == Autodesk.Civil.Settings.DrawingUnitType.Feet)
                                            {
                                                xMult = 12;
                                            }

                                            // The left axis major tick interval scales the above
                                            // and below grid padding. The axis offset terms in pad
                                            // and rightPad are scaled by this interval too.
                                            double bottomLabOffset = sourceProfileViewStyle.LeftAxis.MajorTickStyle.Interval;
                                            double pad = sourceProfileViewStyle.GridStyle.GridPaddingAbove + ((sourceProfileViewStyle.GridStyle.AxisOffsetAbove * xMult) * oCurAnnoScale.DrawingUnits);
                                            double rightPad = sourceProfileViewStyle.GridStyle.GridPaddingBottom + ((sourceProfileViewStyle.GridStyle.AxisOffsetBottom * xMult) * oCurAnnoScale.DrawingUnits);

                                            double totalNegHeight = sourceDepthMin;
                                            double totalPosHeight = sourceDepthMax;

                                            // The height works out to (max - min) plus (pad +
                                            // rightPad) times the interval. For example, min 100,
                                            // max 150, paddings 2 and 2 and interval 5 give 150 +
                                            // 10 - (100 - 10) = 70.
                                            double pvHeightPos = totalPosHeight + (pad * bottomLabOffset) - (totalNegHeight - (rightPad * bottomLabOffset));
                                            double verticalExag = sourceProfileViewStyle.GraphStyle.VerticalExaggeration;

                                            // The step down is the gap plus the height times the
                                            // vertical exaggeration; ySpacing is 0 here.
                                            // Continuing the example with exaggeration 10 and gap
                                            // 20, the new Y is the previous Y minus 720. The range
                                            // is the same every time, so the step is constant.
                                            outY = (outY - ySpacing - xSpacing) - (pvHeightPos * verticalExag);
                                        }
                                        else
                                        {
                                            ySpacing = 0;
                                        }
                                    }
                                    #endregion

                                    // Each new view is created on its own alignment at the
                                    // computed point and then opened for write through tr to set
                                    // its range and style.
                                    newPVLoc = new Point3d(outX, outY, outZ);
                                    ObjectId newProfileView = ProfileView.Create(alignmentId, newPVLoc);
                                    ProfileView profileView = tr.GetObject(newProfileView, OpenMode.ForWrite) as ProfileView;

                                    // UserSpecified mode is set before min and max, so the copied
                                    // source range takes effect.
                                    profileView.ElevationRangeMode = ElevationRangeType.UserSpecified;
                                    profileView.ElevationMin = sourceDepthMin;
                                    profileView.ElevationMax = sourceDepthMax;
                                    profileView.StyleId = sourceProfileViewStyle.Id;

                                    // Read after creation; this length only affects the next
                                    // alignment's horizontal step. For example, if view 1 spans
                                    // stations 0 to 1000, view 2 is shifted by 1000 plus gap and
                                    // paddings.
                                    pvLength = profileView.StationEnd - profileView.StationStart;

                                    #region Set Bands
                                    // Bands are copied only when the source view has at least one
                                    // top or bottom band.
                                    if (pv.Bands.GetBottomBandItems().Count > 0 || pv.Bands.GetTopBandItems().Count > 0)
                                    {
                                        // New band collections are built for the new view, filled
                                        // item by item, and only take effect when they are
                                        // assigned back at the end.
                                        ProfileViewBandItemCollection BandCollBottom = new ProfileViewBandItemCollection(profileView.ObjectId, Autodesk.Civil.BandLocationType.Bottom);
                                        ProfileViewBandItemCollection BandCollTop = new ProfileViewBandItemCollection(profileView.ObjectId, Autodesk.Civil.BandLocationType.Top);

                                        foreach (ProfileViewBandItem item in pv.Bands.GetBottomBandItems())
                                        {
                                            // Count is read before Add, so index addresses the
                                            // item just appended.
                                            int index = BandCollBottom.Count;
                                            BandCollBottom.Add(item.BandStyleId);

                                            // A data source is copied only when the source band
                                            // has one.
                                            if (!item.DataSourceId.IsNull)
                                            {
                                                // Each property is copied in its own try block. A
                                                // property that throws for this band is skipped
                                                // silently and the remaining ones are still copied.
                                                try
                                                {
                                                    BandCollBottom[index].DataSourceId = item.DataSourceId;
                                                }
                                                catch (System.Exception) { }
                                            }

                                            try
                                            {
                                                BandCollBottom[index].Gap = item.Gap;
                                            }
                                            catch (System.Exception) { }

                                            try
                                            {
                                                BandCollBottom[index].LabelAtEndStation = item.LabelAtEndStation;
                                            }
                                            catch (System.Exception) { }

                                            try
                                            {
                                                BandCollBottom[index].LabelAtStartStation = item.LabelAtStartStation;
                                            }
                                            catch (System.Exception) { }

                                            try
                                            {
                                                BandCollBottom[index].MajorInterval = item.MajorInterval;
                                            }
                                            catch (System.Exception) { }

                                            try
                                            {
                                                BandCollBottom[index].MinorInterval = item.MinorInterval;
                                            }
                                            catch (System.Exception) { }

                                            try
                                            {
                                                BandCollBottom[index].Profile1Id = item.Profile1Id;
                                            }
                                            catch (System.Exception) { }

                                            try
                                            {
                                                BandCollBottom[index].Profile2Id = item.Profile2Id;
                                            }
                                            catch (System.Exception) { }

                                            try
                                            {
                                                BandCollBottom[index].ShowLabels = item.ShowLabels;
                                            }
                                            catch (System.Exception) { }

                                            try
                                            {
                                                BandCollBottom[index].StaggerLabel = item.StaggerLabel;
                                            }
                                            catch (System.Exception) { }
                                            try
                                            {
                                                BandCollBottom[index].StaggerLineHeight = item.StaggerLineHeight;
                                            }
                                            catch (System.Exception) { }
                                            try
                                            {
                                                BandCollBottom[index].Weeding = item.Weeding;
                                            }
                                            catch (System.Exception) { }
                                            try
                                            {
                                                // Geometry point options are copied through their
                                                // get/set method pairs rather than as properties.
                                                BandCollBottom[index].SetVerticalGeometryPointsOptions(item.GetVerticalGeometryPointsOptions());
                                            }
                                            catch (System.Exception) { }
                                            try
                                            {
                                                BandCollBottom[index].SetHorizontalGeometryPointsOptions(item.GetHorizontalGeometryPointsOptions());
                                            }
                                            catch (System.Exception) { }
                                        }

                                        // Top bands are copied the same way as bottom bands, using
                                        // their own index count.
                                        foreach (ProfileViewBandItem item in pv.Bands.GetTopBandItems())
                                        {
                                            int index = BandCollTop.Count;

                                            BandCollTop.Add(item.BandStyleId);

                                            if (!item.DataSourceId.IsNull)
                                            {
                                                try
                                                {
                                                    BandCollTop[index].DataSourceId = item.DataSourceId;

                                                }
                                                catch (System.Exception) { }
                                            }
                                            try
                                            {
                                                BandCollTop[index].Gap = item.Gap;
                                            }
                                            catch (System.Exception) { }

                                            try
                                            {
                                                BandCollTop[index].LabelAtEndStation = item.LabelAtEndStation;
                                            }
                                            catch (System.Exception) { }

                                            try
                                            {
                                                BandCollTop[index].LabelAtStartStation = item.LabelAtStartStation;
                                            }
                                            catch (System.Exception) { }

                                            try
                                            {
                                                BandCollTop[index].MajorInterval = item.MajorInterval;
                                            }
                                            catch (System.Exception) { }

                                            try
                                            {
                                                BandCollTop[index].MinorInterval = item.MinorInterval;
                                            }
                                            catch (System.Exception) { }

                                            try
                                            {
                                                BandCollTop[index].Profile1Id = item.Profile1Id;
                                            }
                                            catch (System.Exception) { }

                                            try
                                            {
                                                BandCollTop[index].Profile2Id = item.Profile2Id;
                                            }
                                            catch (System.Exception) { }

                                            try
                                            {
                                                BandCollTop[index].ShowLabels = item.ShowLabels;
                                            }
                                            catch (System.Exception) { }

                                            try
                                            {
                                                BandCollTop[index].StaggerLabel = item.StaggerLabel;
                                            }
                                            catch (System.Exception) { }
                                            try
                                            {
                                                BandCollTop[index].StaggerLineHeight = item.StaggerLineHeight;
                                            }
                                            catch (System.Exception) { }
                                            try
                                            {
                                                BandCollTop[index].Weeding = item.Weeding;
                                            }
                                            catch (System.Exception) { }
                                            try
                                            {
                                                BandCollTop[index].SetVerticalGeometryPointsOptions(item.GetVerticalGeometryPointsOptions());
                                            }
                                            catch (System.Exception) { }
                                            try
                                            {
                                                BandCollTop[index].SetHorizontalGeometryPointsOptions(item.GetHorizontalGeometryPointsOptions());
                                            }
                                            catch (System.Exception) { }
                                        }

                                        // Assigning the filled collections applies the bands to
                                        // the new view; the source's grid-interval matching flag
                                        // is copied after that.
                                        profileView.Bands.SetTopBandItems(BandCollTop);
                                        profileView.Bands.SetBottomBandItems(BandCollBottom);
                                        profileView.Bands.MatchIncrementToGridIntervals = pv.Bands.MatchIncrementToGridIntervals;
                                    }

                                    #endregion
                                }

                            }
                            else
                            {
                                // Reached when the insertion point prompt reports pass as false.
                                Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Creates the surface tools palette set, docked in a single row or column, and shows it.
        /// The minimum size equals the initial 825 by 300 size, so the palette cannot be made
        /// smaller than that.
        /// </summary>
        [CommandMethod("MELMEVEX_SptResetPalette", CommandFlags.NoHistory)]
        public static void ResetPaletteCommand()
        {
            SurfaceToolsPaletteSet palette = SurfaceToolsPaletteSet.Create();
            palette.Size = new System.Drawing.Size(825, 300);
            palette.MinimumSize = new System.Drawing.Size(825, 300);
            palette.Style = PaletteSetStyles.ShowPropertiesMenu | PaletteSetStyles.ShowAutoHideButton | PaletteSetStyles.ShowCloseButton | PaletteSetStyles.SingleRowDock | PaletteSetStyles.SingleColDock;
            palette.Visible = true;
        }

        /// <summary>
        /// Toggles the add-in ribbon tab and saves the new state. When settingsRibbon is already
        /// loaded, settings are read again and ShowRibbon is flipped. When it is null, settings are
        /// only loaded and ShowRibbon is left as read, while the tab visibility is still flipped.
        /// </summary>
        [CommandMethod("MELMEVEX_SptRibbon", CommandFlags.NoHistory)]
        public static void RibbonCommand()
        {
            if (settingsRibbon != null)
            {
                // Read again so values saved by other commands since startup are kept.
                if (!LoadSettings())
                {
                    // If loading fails, neither the tab nor the settings file is changed.
                    return;
                }
                settingsRibbon.ShowRibbon = !settingsRibbon.ShowRibbon;
            }
            else
            {
                if (!LoadSettings())
                {
                    return;
                }
            }

            // The tab's visibility is flipped from its own current value, not set from ShowRibbon.
            // The settings are then replaced in the collection and written to the settings file.
            melmevexSurfRibbonTab.IsVisible = !melmevexSurfRibbonTab.IsVisible;
            settingsCollection.ReplaceSettings(settingsRibbon);
            settingsCollection.WriteSettingsFile();
        }


        /// <summary>
        /// Shows the updates dialog for the software. Its description text depends on whether
        /// UpdateAvailable reports a newer version.
        /// </summary>
        [CommandMethod("MELMEVEX_SptUpdates", CommandFlags.NoHistory)]
        public static void RibbonUpdatesCommand()
        {
            if (appCommon.software.Updates.UpdateAvailable)
                UiUtility.ShowUpdates(appCommon.software, Commands.Btn_Updates_DescriptionOutdated);
            else
                UiUtility.ShowUpdates(appCommon.software, Commands.Btn_Updates_DescriptionCurrent);
        }

        /// <summary>
        /// Calls RibbonToggleVersionUpdates with false.
        /// </summary>
        [CommandMethod("MELMEVEX_SptToggleUpdateIdentifier", CommandFlags.NoHistory)]
        public static void RibbonUpdateIdentifierCommand()
        {
            RibbonToggleVersionUpdates(false);
        }

        #endregion
    }
}

/*
 * Exports Civil 3D profile views to DXF. For each chosen view it rebuilds the profiles as closed
 * polylines, moves them from view drawing coordinates to station-and-elevation coordinates, writes
 * each one to its own DWG with Wblock, and then converts every DWG in that view's output folder to
 * DXF. Execute drives the whole run and first sets the static fields (database, editor, settings,
 * output folder, counters, error list), which the helpers then read. Profile outlines can also be
 * united into one boundary region, turned back into a polyline and written as a separate file, and
 * picked linework can be copied into the same coordinate frame and saved together. Errors are
 * gathered into a list and shown at the end with a summary of each view's output, after which the
 * output folders are opened in Explorer.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using MELMEVEX_AppCoreResources.Common;
using MELMEVEX_AppCoreResources.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Civil3dEntity = Autodesk.Civil.DatabaseServices.Entity;

namespace SolsaTix.Objects
{
    using Resources = CalviVex;

    public partial class ExportProfileViewToDxf
    {
        #region  Private Variables

        /// <summary>
        /// Selection set from the most recent PickMultipleEntities call, kept between calls.
        /// </summary>
        private static SelectionSet acSSet = null;
        /// <summary>
        /// Entities picked for linework export; PickMultipleEntities replaces this collection on
        /// each call and SelectAndProcessLinework reads it back.
        /// </summary>
        private static ObjectIdCollection objColl = new ObjectIdCollection();

        #endregion Private Variables

        #region Public Variables

        /// <summary>
        /// Database, document, editor and Civil document of the drawing that was active when
        /// Execute started; they are assigned only in Execute, so they keep pointing at that
        /// drawing even after CreateDxfWithPreview opens other documents.
        /// </summary>
        public static Database db;
        public static Document doc;
        public static Editor ed;
        public static Autodesk.Civil.ApplicationServices.CivilDocument civilDoc;
        /// <summary>
        /// Export folder the user chose; each profile view gets its own subfolder beneath it.
        /// </summary>
        public static string path = null;
        public static string prodName = null;
        /// <summary>
        /// Output folder for the profile view being processed, set at the top of each loop pass in
        /// Execute and read by the DWG and DXF helpers, which create it on first use.
        /// </summary>
        public static string pathProfileView = null;
        public static string fullpath = null;
        /// <summary>
        /// Raised by the mode helpers for each profile outline they create; Execute puts its value
        /// into the report.
        /// </summary>
        public static int profCnt = 0;
        /// <summary>
        /// Raised once per ProcessPolyColl call, whether or not a boundary file was written.
        /// </summary>
        public static int extCnt = 0;
        /// <summary>
        /// DWG format used by CreateWBlock and CreateWBlockMultiple, set by
        /// GetDwgVersionFromSetting.
        /// </summary>
        public static DwgVersion dwgVersion;

        /// <summary>
        /// Profiles the user picked in SelectProfilesFromProfileView; cleared and refilled for each
        /// view in Selection and Boundary mode.
        /// </summary>
        public static ObjectIdCollection selProfObjIDColl = new ObjectIdCollection();
        /// <summary>
        /// Displacement last applied by ProcessProfileFiles or TraceLineworkAndRelocate, from
        /// profile view drawing coordinates to station and elevation coordinates.
        /// </summary>
        public static Vector3d vect3d = new Vector3d();
        private static Settings.SettingsExportProfileViewsToDxf settings;

        #endregion Public Variables
        /// <summary>
        /// Error texts (message, inner exception and stack trace) gathered during a run and shown
        /// together after the lock and transaction are released.
        /// </summary>
        private static List<string> errorList;
        /// <summary>
        /// One entry per exported profile view, turned into the export summary text at the end of
        /// Execute.
        /// </summary>
        private static List<OutputMessage> resultList;
        /// <summary>
        /// Output folders to open in Explorer when the run ends.
        /// </summary>
        private static List<string> pathList;
        /// <summary>
        /// Runs the whole export: picks the output folder and mode, prompts for profile views, then
        /// for each view builds outlines, writes DWG files, converts them to DXF and records a
        /// result. All drawing work happens inside one document lock and one outer transaction, and
        /// the helpers' nested transactions commit into it, so aborting it rolls back every drawing
        /// change made so far while files already written stay on disk.
        /// </summary>
        public static void Execute(string productName, Settings.SettingsExportProfileViewsToDxf settingsExportProfileViewsToDxf)
        {
            // The four static handles are reset on every run, so they follow whichever drawing is
            // active when the command starts.
            db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;
            civilDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
            settings = settingsExportProfileViewsToDxf;
            prodName = productName;
            // Fresh lists each run, so errors and results from an earlier run never show up in
            // this run's summary.
            errorList = new List<string>();
            resultList = new List<OutputMessage>();
            pathList = new List<string>(0);
            DocumentLock docLock = null;
            // Must come after settings is assigned above, because it reads settings.DwgVersion.
            GetDwgVersionFromSetting();

            // The lock is needed because the helpers add, transform and erase entities in this
            // document.
            using (docLock = doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // The folder prompt starts in the drawing's own directory.
                        string dwgPath = System.IO.Path.GetDirectoryName(Classes.AutoCAD.Active.Document.Name);
                        string lastPath = dwgPath;
                        // Repeats until the user picks a folder with write access; an empty result
                        // or a folder that does not exist cancels the whole command.
                        while (true)
                        {
                            path = FolderSelect.SelectFolder(Resources.Localization.PromptStrings.PromptSelectExportPath, lastPath);

                            if (string.IsNullOrEmpty(path) || !System.IO.Directory.Exists(path))
                            {
                                ed.WriteMessage(Environment.NewLine + Resources.Localization.MessageStrings.MessageCommandCanceled);
                                return;
                            }
                            else
                            {
                                bool writable = DirectoryProperties.DoesDirectoryHaveWriteAccess(path);
                                if (writable)
                                {
                                    break;
                                }
                                else
                                {
                                    // lastPath is not changed, so the next prompt starts again in
                                    // the drawing's directory.
                                    UiUtility.ShowMessageBoxError(productName, Resources.Localization.ErrorMessages.ErrorPathError, Resources.Localization.ErrorMessages.ErrorPathWriteAccess, null);
                                }
                            }
                        }

                        // Chosen once and used for every selected view.
                        ExportProfileViewToDxfMode exportMode = SelectMode();

                        // The same exaggeration flag is passed here and to the selection prompt
                        // below.
                        List<string> pviews = Classes.Civil3D.ProfileViewNames(null, null, settingsExportProfileViewsToDxf.ExportWithVerticalExaggeration);

                        if (pviews == null || pviews.Count == 0)
                        {
                            ed.WriteMessage(Environment.NewLine + Resources.Localization.ErrorMessages.ErrorNoProfileViewsMatchingExaggerationSettingFound);
                            return;
                        }
                        else if (pviews != null && pviews.Count > 0)
                        {
                            // The first name serves as the default for the selection prompt, which
                            // takes it by reference.
                            string selectedPviewOnTool = pviews[0];
                            if (string.IsNullOrEmpty(selectedPviewOnTool) || !pviews.Contains(selectedPviewOnTool))
                            {
                                if (pviews.Count > 0) { selectedPviewOnTool = pviews[0]; }
                            }

                            string promptPview = "";
                            // The two prompts differ only in the phrase put into the shared format
                            // string, chosen by the exaggeration setting.
                            if (settingsExportProfileViewsToDxf.ExportWithVerticalExaggeration)
                            {
                                promptPview = Environment.NewLine + string.Format(Resources.Localization.PromptStrings.PromptSelectProfileViewsWithProfiles, Resources.Localization.PromptStrings.PromptSelectProfileViewsWithProfilesExagIncl);
                            }
                            else
                            {
                                promptPview = Environment.NewLine + string.Format(Resources.Localization.PromptStrings.PromptSelectProfileViewsWithProfiles, Resources.Localization.PromptStrings.PromptSelectProfileViewsWithProfilesExagExcl);
                            }

                            ObjectIdCollection pviewIdColl = Modules.Selections.PromptForEntitiesByType<Autodesk.Civil.DatabaseServices.ProfileView>
                                (Classes.AutoCAD.Active.Editor, promptPview, out _, ref selectedPviewOnTool, "", pviews, null, settingsExportProfileViewsToDxf.ExportWithVerticalExaggeration);

                            // A null collection means the prompt was cancelled.
                            if (pviewIdColl == null)
                            {
                                ed.WriteMessage(Environment.NewLine + Resources.Localization.MessageStrings.MessageCommandCanceled);
                                return;
                            }
                            foreach (ObjectId pviewId in pviewIdColl)
                            {
                                // The view's alignment supplies the profile list in All mode, and
                                // the view's graph overrides tell which of those profiles are
                                // drawn in it.
                                Autodesk.Civil.DatabaseServices.ProfileView selPView = pviewId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.ProfileView;
                                Autodesk.Civil.DatabaseServices.Alignment selPViewAlign = selPView.AlignmentId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Alignment;
                                ProfileOverrideCollection grphOvrdColl = selPView.GraphOverrides;
                                new ObjectIdCollection();

                                // Each view gets its own subfolder named by the current date, a
                                // space and T, then the time with dashes instead of colons, which
                                // Windows file names cannot hold, followed by a space and the view
                                // name.
                                pathProfileView = System.IO.Path.Combine(path, System.DateTime.Now.ToString("yyyy'-'MM'-'dd' T'HH'-'mm'-'ss") + " " + selPView.Name);

                                // Profile outlines are only moved, never scaled, so any vertical
                                // exaggeration in the view stays in the exported shapes; when the
                                // setting excludes exaggeration, a view whose style exaggerates by
                                // anything other than 1 stops the run.
                                double vertXag = GetPviewVertExag(selPView.StyleId);
                                if (!settings.ExportWithVerticalExaggeration && vertXag != 1)
                                {
                                    UiUtility.ShowMessageBoxWarning(productName, string.Format(Resources.Localization.MessageStrings.MessageExportProfileViewsPviewExag1, vertXag), Resources.Localization.MessageStrings.MessageExportProfileViewsPviewExag2 + Environment.NewLine + Environment.NewLine + Resources.Localization.MessageStrings.MessageExportProfileViewsPviewExag3 + Environment.NewLine + Environment.NewLine + Resources.Localization.MessageStrings.MessageExportProfileViewsPviewExag4, null);
                                    ed.WriteMessage(Environment.NewLine + Resources.Localization.MessageStrings.MessageCommandCanceled);
                                    // Aborting the outer transaction rolls back the drawing
                                    // changes made for earlier views, and the return skips the
                                    // summary boxes and the folder opening, though files already
                                    // written stay on disk.
                                    tr.Abort();
                                    return;
                                }
                                // Filled by the mode helpers with the ids of the outline
                                // polylines, which stay in the drawing until ProcessPolyColl
                                // erases them.
                                ObjectIdCollection polyIdColl = new ObjectIdCollection();
                                switch (exportMode)
                                {
                                    case ExportProfileViewToDxfMode.All:
                                        // All mode exports each qualifying profile of the
                                        // alignment and writes a DWG for each; when none qualify,
                                        // the view still goes on to DXF conversion and gets a
                                        // result entry.
                                        ExecuteModeAll(selPView, selPViewAlign, grphOvrdColl, ref polyIdColl);
                                        if (polyIdColl.Count == 0)
                                        {
                                            ed.WriteMessage(Environment.NewLine + selPView.Name + " did not have any profiles to export...");
                                        }
                                        else
                                        {
                                            ProcessPolyColl(polyIdColl);
                                        }

                                        // The current view is saved and restored around the zoom,
                                        // because ZoomToPviewEntity changes it so the user can
                                        // pick linework on screen.
                                        if (settings.AllowForLineworkSelection)
                                        {
                                            ViewTableRecord cView = ed.GetCurrentView();
                                            ZoomToPviewEntity(pviewId);
                                            ProcessLinework(pviewId);
                                            ed.SetCurrentView(cView);
                                        }
                                        break;

                                    case ExportProfileViewToDxfMode.Selection:
                                        // Selection mode writes a DWG for each picked profile as
                                        // well as the merged boundary.
                                        ExecuteModeSelection(selPView, true, ref polyIdColl);
                                        if (polyIdColl.Count == 0)
                                        {
                                            ed.WriteMessage(Environment.NewLine + selPView.Name + " did not have any profiles to export...");
                                            // continue skips linework, DXF conversion and the
                                            // result entry for this view, unlike All mode.
                                            continue;
                                        }
                                        else
                                        {
                                            ProcessPolyColl(polyIdColl);
                                        }

                                        if (settings.AllowForLineworkSelection)
                                        {
                                            ViewTableRecord cView = ed.GetCurrentView();
                                            ZoomToPviewEntity(pviewId);
                                            ProcessLinework(pviewId);
                                            ed.SetCurrentView(cView);
                                        }
                                        break;

                                    case ExportProfileViewToDxfMode.Boundary:
                                        // Boundary mode passes false, so no per-profile DWG is
                                        // written and the merged boundary from ProcessPolyColl is
                                        // the only profile output.
                                        ExecuteModeSelection(selPView, false, ref polyIdColl);
                                        if (polyIdColl.Count == 0)
                                        {
                                            ed.WriteMessage(Environment.NewLine + selPView.Name + " did not have any profiles to export...");
                                            continue;
                                        }
                                        else
                                        {
                                            ProcessPolyColl(polyIdColl);
                                        }

                                        if (settings.AllowForLineworkSelection)
                                        {
                                            ViewTableRecord cView = ed.GetCurrentView();
                                            ZoomToPviewEntity(pviewId);
                                            ProcessLinework(pviewId);
                                            ed.SetCurrentView(cView);
                                        }
                                        break;
                                }
                                // Runs after the DWG files for this view are written, because it
                                // converts whatever DWG files the view folder holds at that point.
                                int dxfCount = ProcessDxf();
                                string profileReport = null;
                                string extReport = null;

                                // Reports are filled only when DWG files are kept; otherwise both
                                // stay null and the summary shows just the DXF count.
                                if (settings.SaveWBlockFiles)
                                {
                                    // Two format strings cover the singular and plural wording.
                                    if (profCnt == 1)
                                    {
                                        profileReport = string.Format(Resources.Localization.MessageStrings.MessageExportProfileViewsWblockReport1, profCnt) + Environment.NewLine;
                                    }
                                    else
                                    {
                                        profileReport = string.Format(Resources.Localization.MessageStrings.MessageExportProfileViewsWblockReport2, profCnt) + Environment.NewLine;
                                    }

                                    // The boundary count is reported in All and Boundary mode
                                    // only.
                                    if (exportMode != ExportProfileViewToDxfMode.Selection)
                                    {
                                        extReport = string.Format(Resources.Localization.MessageStrings.MessageExportProfileViewsWblockReport3, extCnt) + Environment.NewLine;
                                    }
                                }

                                // Each result holds the reports, the DXF count, a closing message
                                // and the view folder; the folder is also queued for opening in
                                // Explorer.
                                resultList.Add(new OutputMessage(profileReport, extReport, dxfCount, Resources.Localization.MessageStrings.MessageExportProfileViewsWblockReport4, pathProfileView));
                                pathList.Add(pathProfileView);
                            }
                            // Commit happens only after every view is processed; an exception in
                            // any view jumps to the catch, and the transaction is then disposed
                            // without commit, which rolls back its drawing changes.
                            tr.Commit();
                            ed.Regen();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The first exception thrown here ends the view loop; its text joins any
                        // errors the helpers logged themselves.
                        errorList.Add(ex.Message + Environment.NewLine + ex.InnerException + Environment.NewLine + ex.StackTrace);
                    }
                }
            }
            // Built after the using blocks end, from whatever the lists hold, so views finished
            // before an exception still appear in the summary.
            string errorText = "";
            string messageText = "";
            foreach (string item in errorList)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    errorText += item + Environment.NewLine + Environment.NewLine;
                }
            }
            foreach (OutputMessage item in resultList)
            {
                string profText = "";
                if (!string.IsNullOrEmpty(item.ProfileReport))
                {
                    profText += item.ProfileReport;
                }
                if (!string.IsNullOrEmpty(item.ExtReport))
                {
                    profText += item.ExtReport;
                }

                // The count is appended as digits directly before item.Message, so the resource
                // text supplies any spacing between them.
                profText = profText + $"{item.DxfCount}";

                if (!string.IsNullOrEmpty(item.Message))
                {
                    profText = profText + item.Message + Environment.NewLine + Environment.NewLine;
                }
                if (!string.IsNullOrEmpty(item.Path))
                {
                    profText += item.Path;
                }
                messageText = messageText + profText + Environment.NewLine + Environment.NewLine;
            }

            // Errors and the summary get separate boxes; either box is skipped when its text is
            // empty.
            if (!string.IsNullOrEmpty(errorText))
            {
                UiUtility.ShowMessageBoxInfo(prodName, "Errors Occurred During Export", errorText, null);
            }

            if (!string.IsNullOrEmpty(messageText))
            {
                UiUtility.ShowMessageBoxInfo(prodName, "Export Summary", messageText, null);
            }
            // pathList is created at the start of the run, so it is empty here only when no view
            // reached the end of its loop pass.
            if (pathList?.Count > 0)
            {
                OpenFoldersInTabs(pathList);
            }
        }

        /// <summary>
        /// Asks for All, Selection or Boundary, with All as the default; any result that matches
        /// none of the three keywords also falls back to All.
        /// </summary>
        private static ExportProfileViewToDxfMode SelectMode()
        {
            PromptKeywordOptions keyOptions = new PromptKeywordOptions("");
            keyOptions.Message = Environment.NewLine + Resources.Localization.PromptStrings.PromptSelectProfileExportMode;
            keyOptions.Keywords.Add(Resources.Localization.PromptStrings.PromptSelectProfileExportModeAll);
            keyOptions.Keywords.Add(Resources.Localization.PromptStrings.PromptSelectProfileExportModeSelection);
            keyOptions.Keywords.Add(Resources.Localization.PromptStrings.PromptSelectProfileExportModeBoundary);
            keyOptions.Keywords.Default = Resources.Localization.PromptStrings.PromptSelectProfileExportModeAll;
            keyOptions.AllowNone = false;

            PromptResult keyRes = doc.Editor.GetKeywords(keyOptions);
            if (keyRes.StringResult == Resources.Localization.PromptStrings.PromptSelectProfileExportModeAll)
            {
                return ExportProfileViewToDxfMode.All;
            }
            else if (keyRes.StringResult == Resources.Localization.PromptStrings.PromptSelectProfileExportModeSelection)
            {
                return ExportProfileViewToDxfMode.Selection;
            }
            else if (keyRes.StringResult == Resources.Localization.PromptStrings.PromptSelectProfileExportModeBoundary)
            {
                return ExportProfileViewToDxfMode.Boundary;
            }
            else
            {
                return ExportProfileViewToDxfMode.All;
            }
        }

        /// <summary>
        /// Collects each profile of type FG with positive length; with ExportDrawnProfilesOnly set,
        /// a profile also needs a graph override in this view whose Draw flag is true. Profiles
        /// come from the alignment rather than the view, which is why the overrides are checked.
        /// </summary>
        private static void ExecuteModeAll(Autodesk.Civil.DatabaseServices.ProfileView selPView, Autodesk.Civil.DatabaseServices.Alignment selPViewAlign, ProfileOverrideCollection grphOvrdColl, ref ObjectIdCollection polyIdColl)
        {
            // GetProfileIds covers every profile on the alignment, including ones this view does
            // not show.
            foreach (ObjectId profId in selPViewAlign.GetProfileIds())
            {
                Autodesk.Civil.DatabaseServices.Profile prof = profId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Profile;
                if (prof.ProfileType == Autodesk.Civil.DatabaseServices.ProfileType.FG)
                {
                    bool profIsDrawn = false;
                    // If several overrides share the profile id, the last one wins; a profile with
                    // no override counts as not drawn.
                    foreach (ProfileOverride profDisp in grphOvrdColl)
                    {
                        if (profId == profDisp.ProfileId)
                        {
                            profIsDrawn = profDisp.Draw;
                        }
                    }
                    if (settings.ExportDrawnProfilesOnly)
                    {
                        if (profIsDrawn && prof.Length > 0)
                        {
                            // The true flag writes a DWG for each profile in this mode.
                            ObjectId polyId = ProcessProfileFiles(selPView.ObjectId, profId, true, pathProfileView);
                            polyIdColl.Add(polyId);
                            profCnt++;
                        }
                    }
                    else
                    {
                        if (prof.Length > 0)
                        {
                            ObjectId polyId = ProcessProfileFiles(selPView.ObjectId, profId, true, pathProfileView);
                            polyIdColl.Add(polyId);
                            profCnt++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The flag decides whether each picked profile also gets its own DWG; unlike All mode, any
        /// profile type is accepted and no drawn check is made.
        /// </summary>
        private static void ExecuteModeSelection(Autodesk.Civil.DatabaseServices.ProfileView selPView, bool createWBlockOfMainProfiles, ref ObjectIdCollection polyIdColl)
        {
            // Cleared first, so a view for which no picker is shown (no profile names) leaves an
            // empty collection rather than the previous view's picks.
            selProfObjIDColl.Clear();
            SelectProfilesFromProfileView(selPView);
            if (selProfObjIDColl.Count > 0)
            {
                foreach (ObjectId profId in selProfObjIDColl)
                {
                    // A zero-length profile is skipped and not counted.
                    Autodesk.Civil.DatabaseServices.Profile prof = profId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Profile;
                    if (prof.Length > 0)
                    {
                        ObjectId polyId = ProcessProfileFiles(selPView.ObjectId, profId, createWBlockOfMainProfiles, pathProfileView);
                        polyIdColl.Add(polyId);
                        profCnt++;
                    }
                }
            }
        }

        /// <summary>
        /// Zooms to the view so the user can pick profiles on screen, prompts with the names of
        /// profiles in this view, stores the picked ids in selProfObjIDColl, then restores the
        /// previous view.
        /// </summary>
        private static void SelectProfilesFromProfileView(Autodesk.Civil.DatabaseServices.ProfileView selPView)
        {
            ViewTableRecord cView = ed.GetCurrentView();
            ZoomToPviewEntity(selPView.ObjectId);

            // When this list is null or empty, no prompt is shown and selProfObjIDColl keeps what
            // it held, which ExecuteModeSelection cleared just before.
            List<string> profs = Classes.Civil3D.ProfileNames(null, null, selPView);
            if (profs != null && profs.Count > 0)
            {
                string selectedProfOnTool = profs[0];
                if (string.IsNullOrEmpty(selectedProfOnTool) || !profs.Contains(selectedProfOnTool))
                {
                    if (profs.Count > 0) { selectedProfOnTool = profs[0]; }
                }

                string promptProf = Environment.NewLine + Resources.Localization.PromptStrings.PromptSelectProfiles;
                selProfObjIDColl = Modules.Selections.PromptForEntitiesByType<Autodesk.Civil.DatabaseServices.Profile>
                    (Classes.AutoCAD.Active.Editor, promptProf, out _, ref selectedProfOnTool, "", profs, selPView.Name, false);
            }

            ed.SetCurrentView(cView);
        }

        /// <summary>
        /// Unites all outline polylines into one region, turns its outline back into a polyline,
        /// writes that as the boundary DWG and erases it, then erases the outline polylines. Errors
        /// only go to the console, so a failure ends this method without entering errorList.
        /// </summary>
        private static void ProcessPolyColl(ObjectIdCollection polyIdColl)
        {
            try
            {
                if (polyIdColl.Count > 0)
                {
                    // Each later step is skipped when the step before it produced ObjectId.Null.
                    ObjectId polyUnionId = CreateMergedRegionFromPolylines(polyIdColl);
                    ObjectId polyId = ObjectId.Null;
                    if (polyUnionId != ObjectId.Null)
                    {
                        polyId = RegionToPolyline(polyUnionId);
                    }
                    if (polyId != ObjectId.Null)
                    {
                        CreateWBlock(polyId, Resources.Localization.UIStrings.ExportProfileViewExternalBoundary, pathProfileView);
                        // The boundary polyline is erased right after being written to its file.
                        Autodesk.AutoCAD.DatabaseServices.Polyline poly = polyId.GetObject(OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Polyline;
                        poly?.Erase(true);
                    }

                    // The outline polylines from the mode helpers are erased here too, after the
                    // region no longer needs them.
                    foreach (ObjectId objId in polyIdColl)
                    {
                        Autodesk.AutoCAD.DatabaseServices.Polyline poly = objId.GetObject(OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Polyline;
                        poly?.Erase(true);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }

            // Raised even when the try block failed.
            extCnt++;
        }

        /// <summary>
        /// Builds one profile's outline as a polyline in its own nested transaction and returns its
        /// id, or ObjectId.Null when any step throws. The points are the profile line in view
        /// drawing coordinates followed by two points at the view's StartPoint.Y, at the profile's
        /// end and start stations, so the outline runs down from the profile's last point and back
        /// toward its first.
        /// </summary>
        private static ObjectId ProcessProfileFiles(ObjectId PviewID, ObjectId ProfileID, bool CreateWBlockFile, string path)
        {
            ObjectId alignPlineId = ObjectId.Null;
            try
            {
                // Nested inside Execute's outer transaction, so a committed outline still rolls
                // back if the outer transaction aborts.
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    Autodesk.Civil.DatabaseServices.Profile prof = ProfileID.GetObject(OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Profile;
                    Autodesk.Civil.DatabaseServices.ProfileView pview = PviewID.GetObject(OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.ProfileView;
                    double pviewMinElev = pview.ElevationMin;
                    Point3dCollection vPnts = new Point3dCollection();

                    // Each profile gets its own layer, named by putting DXF_ in front of the
                    // profile name.
                    string layerName = "DXF_" + prof.Name;
                    Classes.AutoCAD.Layers.CreateLayer(layerName);

                    // FG profiles are rebuilt from their PVIs only, giving straight segments
                    // between PVIs; other profile types are traced into a temporary polyline whose
                    // vertices are copied.
                    if (prof.ProfileType == Autodesk.Civil.DatabaseServices.ProfileType.FG)
                    {
                        foreach (ProfilePVI pVI in prof.PVIs)
                        {
                            double x = 0.0;
                            double y = 0.0;
                            // Converts station and elevation to the view's drawing X and Y, so the
                            // points follow the view's vertical exaggeration.
                            pview.FindXYAtStationAndElevation(pVI.Station, pVI.Elevation, ref x, ref y);
                            Point3d profPt = new Point3d(x, y, 0);
                            vPnts.Add(profPt);
                        }
                    }
                    else
                    {
                        ObjectId selTrace = Classes.Civil3D.Profile.TraceProfile(prof.ObjectId, pview.ObjectId, prof.StartingStation, prof.EndingStation, out bool[] profArr);
                        Autodesk.AutoCAD.DatabaseServices.Polyline plTrace = selTrace.GetObject(OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Polyline;
                        for (int i = 0; i < plTrace.NumberOfVertices; i++)
                        {
                            Point3d profPt = new Point3d(plTrace.GetPoint2dAt(i).X, plTrace.GetPoint2dAt(i).Y, 0);
                            vPnts.Add(profPt);
                        }
                        // The trace polyline only supplies vertices and is erased once they are
                        // copied.
                        plTrace.Erase();
                    }
                    // X is the view's StartPoint.X plus the station offset from StationStart, one
                    // drawing unit per station unit; for example StartPoint.X 1000, StationStart 0
                    // and EndingStation 250 give bX 1250.
                    double bX = pview.StartPoint.X + (prof.EndingStation - pview.StationStart);
                    Point3d endPt = new Point3d(bX, pview.StartPoint.Y, 0);
                    vPnts.Add(endPt);
                    double cX = pview.StartPoint.X + (prof.StartingStation - pview.StationStart);
                    Point3d strtPt = new Point3d(cX, pview.StartPoint.Y, 0);
                    vPnts.Add(strtPt);
                    ObjectId plId = Classes.AutoCAD.CreatePolyline(vPnts, null, true);

                    double startPtY = 0;
                    // cX is overwritten with the X of the profile's start in the view and startPtY
                    // gets its Y, giving the view point where the profile begins.
                    pview.FindXYAtStationAndElevation(prof.StartingStation, prof.ElevationAt(prof.StartingStation), ref cX, ref startPtY);
                    Point3d profStrtPt = new Point3d(cX, startPtY, 0);
                    Point3d navStrtPt = new Point3d(prof.StartingStation, prof.ElevationAt(prof.StartingStation), 0);
                    Autodesk.AutoCAD.DatabaseServices.Polyline plTrans = plId.GetObject(OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Polyline;
                    // The vector carries that view point to (station, elevation); a start drawn at
                    // (1500, 800) with station 100 and elevation 45 gives (-1400, -755), so the
                    // outline's start lands at X = station, Y = elevation.
                    Vector3d theVect = profStrtPt.GetVectorTo(navStrtPt);
                    vect3d = theVect;
                    plTrans.TransformBy(Matrix3d.Displacement(theVect));
                    plTrans.Layer = layerName;

                    // Boundary mode skips the per-profile file; the polyline still goes back to
                    // the caller for the merged boundary.
                    if (CreateWBlockFile)
                    {
                        CreateWBlock(plTrans.ObjectId, prof.Name, path);
                    }

                    // The polyline stays in the drawing after commit; ProcessPolyColl erases it
                    // later.
                    alignPlineId = plTrans.ObjectId;

                    tr.Commit();
                }
            }
            catch (Exception ex)
            {
                errorList.Add(ex.Message + Environment.NewLine + ex.InnerException + Environment.NewLine + ex.StackTrace);
            }
            return alignPlineId;
        }

        /// <summary>
        /// Writes one entity to a new DWG named filename in path, replacing any file with that
        /// name, in the format held by dwgVersion. The folder check uses pathProfileView, which is
        /// also what every caller passes as path.
        /// </summary>
        private static void CreateWBlock(ObjectId Obj, string filename, string path)
        {
            if (!System.IO.Directory.Exists(pathProfileView))
            {
                System.IO.Directory.CreateDirectory(pathProfileView);
            }

            ObjectIdCollection ObjIds = new ObjectIdCollection();
            ObjIds.Add(Obj);
            try
            {
                using (Database sourceDb = new Database(true, false))
                {
                    // Wblock copies the entity and what it depends on, such as its layer, into the
                    // new database with the origin as base point, so its coordinates are kept.
                    db.Wblock(sourceDb, ObjIds, Point3d.Origin, DuplicateRecordCloning.Ignore);

                    // The name is used as the file name as it stands; an exception from writing it
                    // is logged below and that entity gets no file.
                    string fileFinalName = path + "\\" + filename + ".dwg";
                    if (System.IO.File.Exists(fileFinalName))
                    {
                        System.IO.File.Delete(fileFinalName);
                    }
                    sourceDb.SaveAs(fileFinalName, dwgVersion);
                }
            }
            catch (Exception ex)
            {
                errorList.Add(ex.Message + Environment.NewLine + ex.InnerException + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Writes several entities to one DWG; unlike CreateWBlock, it does not delete an existing
        /// file of the same name first.
        /// </summary>
        private static void CreateWBlockMultiple(ObjectIdCollection ObjIds, string filename, string path)
        {
            if (!System.IO.Directory.Exists(pathProfileView))
            {
                System.IO.Directory.CreateDirectory(pathProfileView);
            }
            try
            {
                using (Database sourceDb = new Database(true, false))
                {
                    db.Wblock(sourceDb, ObjIds, Point3d.Origin, DuplicateRecordCloning.Ignore);

                    string fileFinalName = path + "\\" + filename + ".dwg";
                    sourceDb.SaveAs(fileFinalName, dwgVersion);
                }
            }
            catch (Exception ex)
            {
                errorList.Add(ex.Message + Environment.NewLine + ex.InnerException + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Converts every DWG in the current view folder to DXF, by opening each one in the editor
        /// when quick preview is on or by reading it into a side database otherwise, and returns
        /// how many DWG files were attempted.
        /// </summary>
        private static int ProcessDxf()
        {
            int dxfCount = 0;
            if (settings.PerformExportWithQuickPreview)
            {
                dxfCount = CreateDxfWithPreview(pathProfileView);
            }
            else
            {
                dxfCount = CreateDxfWithoutPreview(pathProfileView);
            }

            // When DWG files are not to be kept, each .dwg and .bak below the view folder is
            // deleted after conversion, leaving only the DXF files; the DWGs still had to be
            // written, because the DXFs are made from them.
            if (!settings.SaveWBlockFiles)
            {
                System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(pathProfileView);
                foreach (var item in dir.GetFiles("*.dwg", System.IO.SearchOption.AllDirectories))
                {
                    item.Delete();
                }
                foreach (var item in dir.GetFiles("*.bak", System.IO.SearchOption.AllDirectories))
                {
                    item.Delete();
                }
            }
            return dxfCount;
        }

        /// <summary>
        /// Opens each DWG in the editor, where it becomes the active document, zooms, writes a DXF
        /// beside it and closes it with saving. The count grows for each DWG file tried, whether or
        /// not its conversion threw.
        /// </summary>
        private static int CreateDxfWithPreview(string path)
        {
            if (!System.IO.Directory.Exists(pathProfileView))
            {
                System.IO.Directory.CreateDirectory(pathProfileView);
            }
            int dxfCount = 0;
            // Only the top level of the folder is scanned, and any file whose path contains .dwg
            // is taken.
            string[] strFiles = System.IO.Directory.GetFileSystemEntries(path);
            DocumentCollection acDocMgr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            foreach (string strFile in strFiles)
            {
                if (System.IO.File.Exists(strFile) && strFile.Contains(".dwg"))
                {
                    try
                    {
                        Document mdiActiveDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        string fullPath2 = System.IO.Path.GetFullPath(mdiActiveDoc.Name);
                        int pos = fullPath2.LastIndexOf("\\") + 1;
                        fullPath2.Remove(pos, fullPath2.Length - pos);
                        // Opening the file makes it the active document, which newDoc picks up on
                        // the next line.
                        Autodesk.AutoCAD.DatabaseServices.Database db2 = acDocMgr.Open(strFile, false).Database;
                        Document newDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        using (Transaction tr = mdiActiveDoc.Database.TransactionManager.StartTransaction())
                        {
                            // All-zero points make ZoomExtents fit the drawing extents, and
                            // 1.01075 is the factor that multiplies the fitted width and height.
                            ZoomExtents(new Point3d(), new Point3d(), new Point3d(), 1.01075);
                            // The DXF path is the DWG's full path with .dwg replaced by .dxf.
                            string fulldxfpath = newDoc.Name.Replace(".dwg", ".dxf");
                            newDoc.Database.DxfOut(fulldxfpath, 16, GetDxfVersion());
                            tr.Commit();
                            // Saved under its own name before closing, so the DWG on disk is
                            // rewritten too.
                            newDoc.CloseAndSave(newDoc.Name);
                        }
                    }
                    catch (Exception ex)
                    {
                        errorList.Add(ex.Message + Environment.NewLine + ex.InnerException + Environment.NewLine + ex.StackTrace);
                    }
                    dxfCount++;
                }
            }
            return dxfCount;
        }

        /// <summary>
        /// Reads each DWG into a side database without opening it in the editor, writes a DXF of
        /// the same name next to it and disposes the database; as in the preview path, the count
        /// includes files whose conversion threw.
        /// </summary>
        private static int CreateDxfWithoutPreview(string filefullpath)
        {
            if (!System.IO.Directory.Exists(pathProfileView))
            {
                System.IO.Directory.CreateDirectory(pathProfileView);
            }
            int dxfCount = 0;
            string[] strFiles = System.IO.Directory.GetFileSystemEntries(filefullpath);
            DocumentCollection acDocMgr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            foreach (string strFile in strFiles)
            {
                if (System.IO.File.Exists(strFile) && strFile.Contains(".dwg"))
                {
                    try
                    {
                        // Not built with default contents, as ReadDwgFile requires.
                        Database db2 = new Database(false, false);
                        // FileShare.ReadWrite lets the file be read while other handles hold it
                        // open.
                        db2.ReadDwgFile(strFile, System.IO.FileShare.ReadWrite, false, "");
                        using (Transaction tr = db2.TransactionManager.StartTransaction())
                        {
                            string fileName = System.IO.Path.GetFileName(strFile);
                            // The folder part is found by removing the file name from the full
                            // path.
                            string filePath = strFile.Replace(fileName, "");
                            string NewFileName = fileName.Replace(".dwg", ".dxf");
                            db2.DxfOut((filePath + NewFileName).ToString(), 16, GetDxfVersion());
                            tr.Commit();
                        }
                        db2.Dispose();
                    }
                    catch (Exception ex)
                    {
                        errorList.Add(ex.Message + Environment.NewLine + ex.InnerException + Environment.NewLine + ex.StackTrace);
                    }
                    dxfCount++;
                }
            }
            return dxfCount;
        }

        /// <summary>
        /// Sets the current view to fit a window. With pMin and pMax both at the origin it takes
        /// the drawing extents: model space extents when TileMode is on, paper space extents when
        /// CVPORT is 1, otherwise model space extents. A non-origin pCenter keeps the current view
        /// size centred on that point, and a non-zero dFactor scales the final size.
        /// </summary>
        private static void ZoomExtents(Point3d pMin, Point3d pMax, Point3d pCenter, double dFactor)
        {
            int vmax = Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CVPORT"));
            if (db.TileMode)
            {
                if (pMin.Equals(new Point3d()) && pMax.Equals(new Point3d()))
                {
                    pMin = db.Extmin;
                    pMax = db.Extmax;
                }
            }
            else if (vmax == 1)
            {
                if (pMin.Equals(new Point3d()) && pMax.Equals(new Point3d()))
                {
                    pMin = db.Pextmin;
                    pMax = db.Pextmax;
                }
            }
            else
            {
                if (pMin.Equals(new Point3d()) && pMax.Equals(new Point3d()))
                {
                    pMin = db.Extmin;
                    pMax = db.Extmax;
                }
            }
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                using (ViewTableRecord acView = doc.Editor.GetCurrentView())
                {
                    Extents3d Filterlim;
                    // PlaneToWorld, displacement to the target and the twist rotation together map
                    // display coordinates to world; the inverse below turns the window into
                    // display coordinates so it is measured in the view's own frame.
                    Matrix3d matWCS2DCS = Matrix3d.PlaneToWorld(acView.ViewDirection);
                    matWCS2DCS = Matrix3d.Displacement(acView.Target - Point3d.Origin) * matWCS2DCS;
                    matWCS2DCS = Matrix3d.Rotation(-acView.ViewTwist, acView.ViewDirection, acView.Target) * matWCS2DCS;
                    // A non-origin centre replaces the corners with a window of the current view's
                    // size around it.
                    if (pCenter.DistanceTo(Point3d.Origin) != 0)
                    {
                        pMin = new Point3d(pCenter.X - (acView.Width / 2), pCenter.Y - (acView.Height / 2), 0);
                        pMax = new Point3d((acView.Width / 2) + pCenter.X, (acView.Height / 2) + pCenter.Y, 0);
                    }
                    // A temporary line between the two corners gives an extents box with min and
                    // max sorted by coordinate, whichever corner is which.
                    using (Autodesk.AutoCAD.DatabaseServices.Line acLine = new Autodesk.AutoCAD.DatabaseServices.Line(pMin, pMax))
                    {
                        Filterlim = new Extents3d(acLine.Bounds.Value.MinPoint, acLine.Bounds.Value.MaxPoint);
                    }
                    // Aspect ratio of the current view, used below to fit the window.
                    double dViewRatio = (acView.Width / acView.Height);
                    matWCS2DCS = matWCS2DCS.Inverse();
                    Filterlim.TransformBy(matWCS2DCS);
                    double width, height;
                    Point2d newCenter;
                    // A centre point keeps the present width and height; otherwise size and centre
                    // come from the transformed extents.
                    if (pCenter.DistanceTo(Point3d.Origin) != 0)
                    {
                        width = acView.Width;
                        height = acView.Height;
                        if (dFactor == 0)
                        {
                            pCenter = pCenter.TransformBy(matWCS2DCS);
                        }
                        newCenter = new Point2d(pCenter.X, pCenter.Y);
                    }
                    else
                    {
                        width = (Filterlim.MaxPoint.X - Filterlim.MinPoint.X);
                        height = (Filterlim.MaxPoint.Y - Filterlim.MinPoint.Y);
                        newCenter = new Point2d((Filterlim.MaxPoint.X + Filterlim.MinPoint.X) * 0.5, (Filterlim.MaxPoint.Y + Filterlim.MinPoint.Y) * 0.5);
                    }
                    // Raises the height to keep the view's aspect ratio when the window is
                    // relatively wider; for example a ratio of 2 with a 100 by 30 window gives 100
                    // > 60, so height becomes 50.
                    if (width > (height * dViewRatio)) height = width / dViewRatio;
                    // With the factor passed by CreateDxfWithPreview, a 100 by 50 window becomes
                    // 101.075 by 50.5375; a factor of zero leaves the size unscaled.
                    if (dFactor != 0)
                    {
                        acView.Height = height * dFactor;
                        acView.Width = width * dFactor;
                    }
                    // The centre is in display coordinates, as the view record expects.
                    acView.CenterPoint = newCenter;
                    doc.Editor.SetCurrentView(acView);
                }
                acTrans.Commit();
            }
        }

        /// <summary>
        /// Runs ZOOM with the Window option through the editor's synchronous Command call, so the
        /// zoom is done when the call returns.
        /// </summary>
        private static void ZoomWindow(Point3d minPoint, Point3d maxPoint)
        {
            doc.Editor.Command("_ZOOM", "_W", minPoint, maxPoint);
        }

        /// <summary>
        /// Zooms to the profile view's graph area widened by 100 drawing units on every side; any
        /// other entity type returns without zooming. Errors go to the command line and are not
        /// added to errorList.
        /// </summary>
        private static void ZoomToPviewEntity(ObjectId entityId)
        {

            try
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    Entity ent = tr.GetObject(entityId, OpenMode.ForRead) as Entity;
                    if (ent.GetType() != typeof(Autodesk.Civil.DatabaseServices.ProfileView))
                    {
                        return;
                    }

                    Autodesk.Civil.DatabaseServices.ProfileView pview = entityId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.ProfileView;
                    double xCoord = 0;
                    double yCoord = 0;

                    // The lower-left corner comes from the start station at minimum elevation and
                    // the upper-right from the end station at maximum elevation, both converted to
                    // drawing coordinates.
                    pview.FindXYAtStationAndElevation(pview.StationStart, pview.ElevationMin, ref xCoord, ref yCoord);
                    // For example a graph corner at (1000, 500) gives p1 at (900, 400).
                    Point3d p1 = new Point3d(xCoord - 100, yCoord - 100, 0);
                    pview.FindXYAtStationAndElevation(pview.StationEnd, pview.ElevationMax, ref xCoord, ref yCoord);
                    Point3d p2 = new Point3d(xCoord + 100, yCoord + 100, 0);
                    Point3d midPoint = new Point3d(Math.Abs(p2.X - p1.X), Math.Abs(p2.Y - p1.Y), 0);
                    ZoomWindow(p1, p2);
                    tr.Commit();
                }
            }
            catch (Exception ex)
            {
                ed.WriteMessage($"\nError zooming to entity: {ex.Message}");
            }
        }

        /// <summary>
        /// Makes regions from the outline polylines and unites them all into the first, which is
        /// the only one added to model space; two overlapping outlines give one region covering
        /// both. If no region comes out, reading Rout[0] throws and ProcessPolyColl's catch ends
        /// the boundary step.
        /// </summary>
        private static ObjectId CreateMergedRegionFromPolylines(ObjectIdCollection objidcoll)
        {
            ObjectId regionId = ObjectId.Null;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Model space is opened for write so the united region can be appended.
                BlockTableRecord modelSpace = Classes.AutoCAD.ModelSpace(db, OpenMode.ForWrite);
                DBObjectCollection tempEList = new DBObjectCollection();
                if (objidcoll.Count > 0)
                {
                    foreach (ObjectId objId in objidcoll)
                    {
                        Autodesk.AutoCAD.DatabaseServices.Polyline pl = objId.GetObject(OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Polyline;
                        tempEList.Add(pl);
                    }
                }
                DBObjectCollection Rout = new DBObjectCollection();
                Rout = Region.CreateFromCurves(tempEList);
                Region Reg = (Region)Rout[0];
                for (int i = 1; i <= Rout.Count - 1; i++)
                {
                    Region Reg2 = (Region)Rout[i];
                    // BoolUnite merges Reg2 into Reg and leaves Reg2 empty; Reg2 is never added to
                    // the database.
                    Reg.BooleanOperation(BooleanOperationType.BoolUnite, Reg2);
                }
                modelSpace.AppendEntity(Reg);
                tr.AddNewlyCreatedDBObject(Reg, true);
                regionId = Reg.ObjectId;
                tempEList.Dispose();
                Rout.Dispose();
                tr.Commit();
            }
            return regionId;
        }

        //convert Region to polyline
        private static ObjectId RegionToPolyline(ObjectId Regid)
        {
            // Replaces the region with the entities PolylineFromRegion builds from it, each put on
            // the DXF_EXTERNAL_BOUNDARY layer, and erases the region. plObjId ends as the id of
            // the last entity added, so when the region has several loops only that one id is
            // returned.
            ObjectId plObjId = ObjectId.Null;
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                BlockTableRecord modelSpace = Classes.AutoCAD.ModelSpace(db, OpenMode.ForWrite);
                // A non-region id makes the cast null, so nothing is converted and ObjectId.Null
                // is returned.
                Region ordReg = tr.GetObject(Regid, OpenMode.ForRead) as Region;
                if (ordReg != null)
                {
                    DBObjectCollection acDbObjColl = PolylineFromRegion(ordReg);
                    modelSpace.UpgradeOpen();

                    foreach (Entity item in acDbObjColl)
                    {
                        Classes.AutoCAD.Layers.CreateLayer("DXF_EXTERNAL_BOUNDARY");
                        item.Layer = "DXF_EXTERNAL_BOUNDARY";
                        modelSpace.AppendEntity(item);
                        tr.AddNewlyCreatedDBObject(item, true);
                        plObjId = item.ObjectId;
                    }

                    // The region was only a step between the united outlines and the boundary
                    // polyline, so it is erased once its loops are copied out.
                    ordReg.UpgradeOpen();
                    ordReg.Erase(true);
                }
                tr.Commit();
            }

            return plObjId;
        }

        //Polyline from Region
        private static DBObjectCollection PolylineFromRegion(Region reg)
        {
            // Explodes the region into edge curves and rebuilds its loops: closed curves are kept
            // as they are, open curves are chained end to start into 2D polylines in the region's
            // plane, and nested regions are handled by recursion.
            DBObjectCollection plCol = new DBObjectCollection();

            //explode the region
            DBObjectCollection edgeEnts = new DBObjectCollection();
            // Explode fills edgeEnts with new objects that are not in the database.
            reg.Explode(edgeEnts);

            //plane to convert 3D curves
            Plane plane = new Plane(new Point3d(0, 0, 0), reg.Normal);

            // The plane passes through the origin and is normal to the region, so Convert2d
            // projects edge points into the region's plane.
            using (plane)
            {
                bool done = false;
                // Each pass takes out closed curves, chains one loop from the first open curve,
                // then recurses into nested regions; it stops once nothing is left or only
                // non-curve entities remain after a chain.
                while (!done && edgeEnts.Count > 0)
                {
                    //count of open curves (not closed shapes e.g. a circle) in exploded region
                    int openCurve = 0;

                    //count of entities in exploded region that are not curves (e.g. nested regions)
                    int arcCount = 0;

                    //index of the first open curve found
                    int firstOpenCurve = -1;

                    //collect closed shapes and count the open curves
                    for (int i = 0; i <= edgeEnts.Count - 1; i++)
                    {
                        Curve cur = edgeEnts[i] as Curve;

                        //not a curve, count it
                        if (cur == null)
                        {
                            arcCount++;
                        }
                        //if closed shape (circle? ellipse? etc.)
                        else if (cur.Closed)
                        {
                            plCol.Add(cur);

                            //remove the closed shape
                            edgeEnts.Remove(cur);

                            //reset index since we removed an item
                            i--;
                        }
                        else
                        {
                            openCurve++;

                            //save off index of the first open curve
                            if (firstOpenCurve == -1)
                            {
                                firstOpenCurve = i;
                            }
                        }
                    }//if we get here there are no closed shapes left

                    //make sure there is at least one open curve
                    if (firstOpenCurve >= 0)
                    {
                        // The first open curve starts the polyline; its bulge goes on the first
                        // vertex, since that curve runs from start to end.
                        Curve cur = (Curve)edgeEnts[firstOpenCurve];

                        //create the 2d polyline
                        Autodesk.AutoCAD.DatabaseServices.Polyline pl = new Autodesk.AutoCAD.DatabaseServices.Polyline();
                        // Takes layer, colour and the other common entity properties from the
                        // region.
                        pl.SetPropertiesFrom(reg);

                        //add open curves into polyline while we can
                        pl.AddVertexAt(pl.NumberOfVertices, cur.StartPoint.Convert2d(plane), BulgeFromCurve(cur, false), 0.0, 0.0);
                        // The end vertex gets zero bulge until a following segment sets it.
                        pl.AddVertexAt(pl.NumberOfVertices, cur.EndPoint.Convert2d(plane), 0.0, 0.0, 0.0);
                        edgeEnts.Remove(cur);

                        //save the last point
                        Point3d lastPoint = cur.EndPoint;
                        cur.Dispose();

                        //keep chaining as long as a connecting segment was found in the last pass
                        int startArcCount = edgeEnts.Count + 1;
                        // startArcCount starts one above the count, so the first pass always runs;
                        // a pass that removes nothing leaves the count equal to startArcCount and
                        // ends the loop.
                        while (edgeEnts.Count > arcCount && edgeEnts.Count < startArcCount)
                        {
                            //reset on each iteration
                            startArcCount = edgeEnts.Count;

                            //find the next segment
                            foreach (var ent in edgeEnts)
                            {
                                Curve chainCur = ent as Curve;
                                if (chainCur != null)
                                {
                                    // A segment joins only where one of its end points compares
                                    // equal to lastPoint.
                                    if (chainCur.StartPoint == lastPoint || chainCur.EndPoint == lastPoint)
                                    {
                                        // A segment met at its end point is walked backwards, so
                                        // its bulge is negated; the bulge goes on the vertex
                                        // already at lastPoint, which starts that segment.
                                        double bulge = BulgeFromCurve(chainCur, chainCur.EndPoint == lastPoint);
                                        if (bulge != 0)
                                        {
                                            pl.SetBulgeAt(pl.NumberOfVertices - 1, bulge);
                                        }
                                        if (chainCur.StartPoint == lastPoint)
                                        {
                                            lastPoint = chainCur.EndPoint;
                                        }
                                        else
                                        {
                                            lastPoint = chainCur.StartPoint;
                                        }

                                        // The far end becomes the next vertex; for a rectangle's
                                        // four edges the last vertex added lands back on the first
                                        // point, but the polyline is not marked closed.
                                        pl.AddVertexAt(pl.NumberOfVertices, lastPoint.Convert2d(plane), 0.0, 0.0, 0.0);
                                        // Removal happens just before break, so the foreach never
                                        // continues over the changed collection.
                                        edgeEnts.Remove(chainCur);
                                        chainCur.Dispose();
                                        break;
                                    }
                                }
                            }
                        }

                        //move the polyline back to world coordinates and add it to the result
                        pl.TransformBy(Matrix3d.PlaneToWorld(plane));
                        plCol.Add(pl);
                        // Only non-curve entities left means no more loops can be chained.
                        if (edgeEnts.Count == arcCount)
                        {
                            done = true;
                        }
                    }
                    // Entities that are Regions are converted by a recursive call and their
                    // results join plCol; any other non-curve entity stays in edgeEnts.
                    if (arcCount > 0 && edgeEnts.Count > 0)
                    {
                        foreach (var ent in edgeEnts)
                        {
                            Region regent = ent as Region;
                            if (regent != null)
                            {
                                foreach (var item in PolylineFromRegion(regent))
                                {
                                    plCol.Add(item);
                                }
                                edgeEnts.Remove(regent);
                                regent.Dispose();
                            }
                        }
                    }
                    if (edgeEnts.Count == 0)
                    {
                        done = true;
                    }
                }
            }
            return plCol;
        }

        /// <summary>
        /// Lets the user pick linework for this view, copies it into station and elevation
        /// coordinates, writes the copies to one DWG and erases the copies. Erase errors only reach
        /// the console.
        /// </summary>
        private static void ProcessLinework(ObjectId selPviewId)
        {
            ObjectIdCollection objColl = SelectAndProcessLinework(selPviewId);
            if (objColl != null && objColl.Count > 0)
            {
                // All copies for this view go into one file named by the linework resource string.
                CreateWBlockMultiple(objColl, Resources.Localization.UIStrings.ExportProfileViewExternalLinework, pathProfileView);
                try
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId id in objColl)
                        {
                            Entity e = id.GetObject(OpenMode.ForWrite) as Entity;
                            // Only the copies are erased; the entities the user picked stay as
                            // they were.
                            e.Erase();
                        }
                        tr.Commit();
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// Creates the DXF_LineworkObjects layer before any copy is put on it, and keeps only
        /// copies that were made, dropping ObjectId.Null results from failed traces.
        /// </summary>
        private static ObjectIdCollection SelectAndProcessLinework(ObjectId pviewId)
        {
            // The result is stored in the static objColl as well as used here.
            objColl = PickMultipleEntities();
            ObjectIdCollection objcoll = new ObjectIdCollection();
            if (objColl != null)
            {
                Classes.AutoCAD.Layers.CreateLayer("DXF_LineworkObjects");
                foreach (ObjectId item in objColl)
                {
                    ObjectId objId = TraceLineworkAndRelocate(pviewId, item);
                    if (objId != ObjectId.Null)
                    {
                        objcoll.Add(objId);
                    }
                }
            }
            return objcoll;
        }

        /// <summary>
        /// Uses the pickfirst selection when there is one, otherwise clears it and asks for a
        /// selection; either way only Line, Polyline, Polyline2d and Polyline3d entities are kept.
        /// A cancelled prompt returns an empty collection, never null, since objColl is replaced
        /// before any return.
        /// </summary>
        private static ObjectIdCollection PickMultipleEntities()
        {
            PromptSelectionResult psr = null;
            psr = ed.SelectImplied();
            objColl = new ObjectIdCollection();
            if (psr.Status == PromptStatus.OK)
            {
                // The format string gets the count and an s suffix, which is empty when one object
                // is selected.
                ed.WriteMessage(Environment.NewLine + Resources.Localization.PromptStrings.PromptObjectSelectedCount, psr.Value.Count, psr.Value.Count == 1 ? "" : "s");
                acSSet = psr.Value;
                foreach (ObjectId acObjectId in acSSet.GetObjectIds())
                {
                    if (IsCorrectType(acObjectId))
                    {
                        objColl.Add(acObjectId);
                    }
                }
            }
            else
            {
                ObjectId[] noSelection = null;
                ed.SetImpliedSelection(noSelection);
                PromptSelectionOptions pso = new PromptSelectionOptions();
                pso.MessageForAdding = Environment.NewLine + Resources.Localization.PromptStrings.PromptSelectPolylines2d3dLines;

                PromptSelectionResult dres = null;

                try
                {
                    // On cancel the status is not OK and the empty collection is returned.
                    dres = ed.GetSelection(pso);
                    if (dres.Status == PromptStatus.OK)
                    {
                        acSSet = dres.Value;
                        foreach (ObjectId acObjectId in acSSet.GetObjectIds())
                        {
                            if (IsCorrectType(acObjectId))
                            {
                                objColl.Add(acObjectId);
                            }
                        }
                    }
                    else
                    {
                        return objColl;
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex);
                }
            }
            return objColl;
        }

        /// <summary>
        /// Compares exact types, so subclasses of these four types are rejected; the transaction
        /// only serves the read and is disposed on return without commit.
        /// </summary>
        private static bool IsCorrectType(ObjectId id)
        {
            using (var tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                Entity e = id.GetObject(OpenMode.ForRead) as Entity;
                if (e.GetType() == typeof(Autodesk.AutoCAD.DatabaseServices.Line) || e.GetType() == typeof(Autodesk.AutoCAD.DatabaseServices.Polyline) || e.GetType() == typeof(Polyline2d) || e.GetType() == typeof(Polyline3d))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Copies one picked linework entity and moves the copy from view drawing coordinates
        /// toward station and elevation coordinates, putting it on DXF_LineworkObjects. Returns the
        /// copy's id, or ObjectId.Null when anything throws, which is only written to the console.
        /// </summary>
        private static ObjectId TraceLineworkAndRelocate(ObjectId PviewId, ObjectId lineWorkId)
        {
            ObjectId plObjId = ObjectId.Null;
            try
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                    BlockTableRecord modelSpace = Classes.AutoCAD.ModelSpace(db, OpenMode.ForWrite);

                    Autodesk.Civil.DatabaseServices.ProfileView pview = PviewId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.ProfileView;
                    double pviewMinElev = pview.ElevationMin;
                    Point3dCollection vPnts = new Point3dCollection();

                    Entity ent = lineWorkId.GetObject(OpenMode.ForRead) as Entity;
                    double minSta = 0;
                    double minElev = 0;
                    double maxSta = 0;

                    // The types are compared exactly, so at most one branch matches; for any other
                    // type the stations and elevation stay 0.
                    if (ent.GetType() == typeof(Autodesk.AutoCAD.DatabaseServices.Line))
                    {
                        Autodesk.AutoCAD.DatabaseServices.Line lwork = lineWorkId.GetObject(OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Line;
                        double length = lwork.Length;
                        double sta1 = 0;
                        double ele1 = 0;
                        // Both ends are converted to station and elevation so that the end with
                        // the lower station can be found.
                        pview.FindStationAndElevationAtXY(lwork.StartPoint.X, lwork.StartPoint.Y, ref sta1, ref ele1);
                        double sta2 = 0;
                        double ele2 = 0;
                        pview.FindStationAndElevationAtXY(lwork.EndPoint.X, lwork.EndPoint.Y, ref sta2, ref ele2);
                        // Ties go to the else branch, so a line whose ends share a station uses
                        // its end point as the lower-station end.
                        if (sta1 < sta2)
                        {
                            vPnts.Add(lwork.StartPoint);
                            vPnts.Add(lwork.EndPoint);
                            // minSta and minElev come from the lower-station end and maxSta from
                            // the other; they feed the displacement below.
                            minSta = sta1;
                            minElev = ele1;
                            maxSta = sta2;
                        }
                        else
                        {
                            vPnts.Add(lwork.EndPoint);
                            vPnts.Add(lwork.StartPoint);
                            minSta = sta2;
                            minElev = ele2;
                            maxSta = sta1;
                        }
                    }

                    if (ent.GetType() == typeof(Autodesk.AutoCAD.DatabaseServices.Polyline))
                    {
                        Autodesk.AutoCAD.DatabaseServices.Polyline lwork = lineWorkId.GetObject(OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Polyline;
                        double length = lwork.Length;
                        double sta1 = 0;
                        double ele1 = 0;
                        pview.FindStationAndElevationAtXY(lwork.StartPoint.X, lwork.StartPoint.Y, ref sta1, ref ele1);
                        double sta2 = 0;
                        double ele2 = 0;
                        pview.FindStationAndElevationAtXY(lwork.EndPoint.X, lwork.EndPoint.Y, ref sta2, ref ele2);
                        if (sta1 < sta2)
                        {
                            vPnts.Add(lwork.StartPoint);
                            vPnts.Add(lwork.EndPoint);
                            for (int i = 0; i < lwork.NumberOfVertices; i++)
                            {
                                vPnts.Add(lwork.GetPoint3dAt(i));
                            }
                            minSta = sta1;
                            minElev = ele1;
                            maxSta = sta2;
                        }
                        else
                        {
                            vPnts.Add(lwork.EndPoint);
                            vPnts.Add(lwork.StartPoint);
                            for (int i = lwork.NumberOfVertices - 1; i > 0; i--)
                            {
                                vPnts.Add(lwork.GetPoint3dAt(i));
                            }
                            minSta = sta2;
                            minElev = ele2;
                            maxSta = sta1;
                        }
                    }

                    if (ent.GetType() == typeof(Polyline2d))
                    {
                        Polyline2d lwork = lineWorkId.GetObject(OpenMode.ForWrite) as Polyline2d;
                        double length = lwork.Length;

                        double sta1 = 0;
                        double ele1 = 0;
                        pview.FindStationAndElevationAtXY(lwork.StartPoint.X, lwork.StartPoint.Y, ref sta1, ref ele1);
                        double sta2 = 0;
                        double ele2 = 0;
                        pview.FindStationAndElevationAtXY(lwork.EndPoint.X, lwork.EndPoint.Y, ref sta2, ref ele2);

                        Point3dCollection ptColl2d = new Point3dCollection();
                        // Iterating a Polyline2d yields its vertex ids, which are opened here for
                        // their positions and flattened to Z = 0.
                        foreach (ObjectId v in lwork)
                        {
                            Vertex2d vert = (Vertex2d)tr.GetObject(v, OpenMode.ForRead);
                            ptColl2d.Add(new Point3d(vert.Position.X, vert.Position.Y, 0));
                        }
                        if (sta1 < sta2)
                        {
                            vPnts.Add(lwork.StartPoint);
                            vPnts.Add(lwork.EndPoint);
                            for (int i = 0; i < ptColl2d.Count; i++)
                            {
                                vPnts.Add(ptColl2d[i]);
                            }
                            minSta = sta1;
                            minElev = ele1;
                            maxSta = sta2;
                        }
                        else
                        {
                            vPnts.Add(lwork.EndPoint);
                            vPnts.Add(lwork.StartPoint);
                            for (int i = ptColl2d.Count - 1; i < 0; i--)
                            {
                                vPnts.Add(ptColl2d[i]);
                            }
                            minSta = sta2;
                            minElev = ele2;
                            maxSta = sta1;
                        }
                    }

                    if (ent.GetType() == typeof(Polyline3d))
                    {
                        Polyline3d lwork = lineWorkId.GetObject(OpenMode.ForWrite) as Polyline3d;
                        double length = lwork.Length;

                        double sta1 = 0;
                        double ele1 = 0;
                        pview.FindStationAndElevationAtXY(lwork.StartPoint.X, lwork.StartPoint.Y, ref sta1, ref ele1);
                        double sta2 = 0;
                        double ele2 = 0;
                        pview.FindStationAndElevationAtXY(lwork.EndPoint.X, lwork.EndPoint.Y, ref sta2, ref ele2);

                        Point3dCollection ptColl2d = new Point3dCollection();
                        foreach (ObjectId v in lwork)
                        {
                            // The cast skips any object that is not a PolylineVertex3d.
                            PolylineVertex3d vert = tr.GetObject(v, OpenMode.ForRead) as PolylineVertex3d;
                            if (vert != null)
                            {
                                 Point3d point = vert.Position;
                                ptColl2d.Add(new Point3d(point.X, point.Y, 0));
                            }
                        }
                        if (sta1 < sta2)
                        {
                            vPnts.Add(lwork.StartPoint);
                            vPnts.Add(lwork.EndPoint);
                            for (int i = 0; i < ptColl2d.Count; i++)
                            {
                                vPnts.Add(ptColl2d[i]);
                            }
                            minSta = sta1;
                            minElev = ele1;
                            maxSta = sta2;
                        }
                        else
                        {
                            vPnts.Add(lwork.EndPoint);
                            vPnts.Add(lwork.StartPoint);
                            for (int i = ptColl2d.Count - 1; i < 0; i--)
                            {
                                vPnts.Add(ptColl2d[i]);
                            }
                            minSta = sta2;
                            minElev = ele2;
                            maxSta = sta1;
                        }
                    }

                    double cX = 0;
                    double cY = 0;
                    // cX, cY is the drawing point at the lower station on the view's minimum
                    // elevation, and dX, dY the same for the higher station.
                    pview.FindXYAtStationAndElevation(minSta, pviewMinElev, ref cX, ref cY);
                    double dX = 0;
                    double dY = 0;
                    pview.FindXYAtStationAndElevation(maxSta, pviewMinElev, ref dX, ref dY);
                    Point3d endPt = new Point3d(dX, dY, 0);
                    vPnts.Add(endPt);
                    Point3d strtPt = new Point3d(cX, cY, 0);
                    vPnts.Add(strtPt);
                    ObjectId plId = Classes.AutoCAD.CreatePolyline(vPnts, null, true);

                    Point3d profileStart = new Point3d(cX, cY, 0);
                    Point3d navigatedStart = new Point3d(minSta, minElev, 0);
                    Autodesk.AutoCAD.DatabaseServices.Polyline plTrans = plId.GetObject(OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Polyline;
                    // theVect runs from the view point at the lower station and minimum view
                    // elevation to the point (minSta, minElev).
                    Vector3d theVect = profileStart.GetVectorTo(navigatedStart);
                    vect3d = theVect;
                    // GetTransformedCopy leaves the picked entity in place and returns a moved
                    // copy, which is appended to model space on the linework layer.
                    Entity newEnt = ent.GetTransformedCopy(Matrix3d.Displacement(theVect));
                    newEnt.Layer = "DXF_LineworkObjects";
                    plTrans.Erase();
                    modelSpace.AppendEntity(newEnt);
                    tr.AddNewlyCreatedDBObject(newEnt, true);
                    plObjId = newEnt.ObjectId;

                    tr.Commit();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
            return plObjId;
        }

        /// <summary>
        /// Opens each output folder in Explorer, choosing the helper by Windows version; an error
        /// that escapes either helper is written to the console and ends the opening.
        /// </summary>
        private static void OpenFoldersInTabs(List<string> paths)
        {
            if (paths.Count == 0)
                return;

            try
            {
                // Check if running Windows 11 (or later)
                if (IsWindows11OrLater())
                {
                    OpenFoldersInTabsWindows11(paths);
                }
                else
                {
                    OpenFoldersPreWindows11(paths);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error opening folders: " + ex.Message);
            }
        }

        private static bool IsWindows11OrLater()
        {
            try
            {
                Version osVersion = Environment.OSVersion.Version;
                // Windows 11 is version 10.0.22000 or later
                return osVersion.Major > 10 || (osVersion.Major == 10 && osVersion.Build >= 22000);
            }
            catch
            {
                // A failure reading the version is treated as an earlier Windows.
                return false;
            }
        }

        /// <summary>
        /// Starts one Explorer process per folder. The first start is outside any try, so if it
        /// throws, OpenFoldersInTabs catches it and no later folder is opened; each later folder
        /// has its own try, so one failure does not stop the rest.
        /// </summary>
        private static void OpenFoldersInTabsWindows11(List<string> paths)
        {
            // Open first folder normally
            Process.Start("explorer.exe", "\"" + paths[0] + "\"");

            // Open each further folder in turn
            for (int i = 1; i < paths.Count; i++)
            {
                try
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = "explorer.exe",
                        Arguments = "\"" + paths[i] + "\"",
                        UseShellExecute = true
                    });
                }
                catch (Exception tabEx)
                {
                    Console.WriteLine("Error opening folder tab: " + tabEx.Message);
                }
            }
        }

        /// <summary>
        /// Like the Windows 11 branch, except that every folder, the first included, has its own
        /// try.
        /// </summary>
        private static void OpenFoldersPreWindows11(List<string> paths)
        {
            // For older Windows, open each folder normally
            foreach (string path in paths)
            {
                try
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = "explorer.exe",
                        Arguments = "\"" + path + "\"",
                        UseShellExecute = true
                    });
                }
                catch (Exception folderEx)
                {
                    Console.WriteLine("Error opening folder: " + folderEx.Message);
                }
            }
        }

        /// <summary>
        /// Returns the bulge of an arc segment, the tangent of a quarter of its included angle, or
        /// 0 for any curve that is not an Arc, which makes a straight segment. When the start angle
        /// exceeds the end angle, 2π (8·atan 1) is subtracted from it so the sweep stays positive:
        /// start 350° and end 10° become -10° and 10°, a 20° sweep and bulge tan 5° ≈ 0.0875.
        /// </summary>
        private static double BulgeFromCurve(Curve cv, bool clockwise)
        {
            double bulge = 0.0;
            Arc arc = cv as Arc;
            if (arc != null)
            {
                double start = arc.StartAngle;
                if (arc.StartAngle > arc.EndAngle)
                {
                    start = arc.StartAngle - (8.0 * Math.Atan(1.0));
                }
                bulge = Math.Tan((arc.EndAngle - start) / 4.0);
                // Walking the arc from its end to its start reverses direction, which flips the
                // bulge's sign; a quarter circle gives ±0.4142.
                if (clockwise)
                {
                    bulge = -bulge;
                }
            }
            return bulge;
        }

        /// <summary>
        /// Appends an arc with the given centre, radius and angles in radians to model space, in
        /// its own transaction.
        /// </summary>
        private static ObjectId AddArc(Point3d cenPt, double rad, double strtAng, double endAng)
        {
            ObjectId plObjId = ObjectId.Null;

            using (Transaction tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.
                TransactionManager.StartTransaction())
            {
                BlockTableRecord modelSpace = Classes.AutoCAD.ModelSpace(db, OpenMode.ForWrite);
                using (Arc arc = new Arc(cenPt, rad, strtAng, endAng))
                {
                    modelSpace.AppendEntity(arc);
                    tr.AddNewlyCreatedDBObject(arc, true);
                }
                tr.Commit();
            }
            return plObjId;
        }

        /// <summary>
        /// The vertical exaggeration set in the graph of the profile view style, read in the
        /// transaction that is open.
        /// </summary>
        private static double GetPviewVertExag(ObjectId pviewStyleId)
        {
            // Execute compares the result with 1 to decide whether an export without exaggeration
            // can go ahead.
            var pviewStyle = pviewStyleId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.ProfileViewStyle;
            return pviewStyle.GraphStyle.VerticalExaggeration;
        }

        /// <summary>
        /// Returns the first save version the database reports.
        /// </summary>
        private static DwgVersion GetDrawingVersion()
        {
            return (db.GetSupportedSaveVersions())[0];
        }

        /// <summary>
        /// Returns the first DXF-out version the original drawing's database reports; both DXF
        /// converters pass it to DxfOut.
        /// </summary>
        private static DwgVersion GetDxfVersion()
        {
            return (db.GetSupportedDxfOutVersions())[0];
        }

        /// <summary>
        /// Reads settings, so settings must be assigned first; the result is used by every DWG
        /// write of the run.
        /// </summary>
        private static void GetDwgVersionFromSetting()
        {
            // Maps the setting to a save format. Current and any unlisted value use AC1032.
            switch (settings.DwgVersion)
            {
                case Settings.Enums.DwgVersion.DwgR14:
                    dwgVersion = DwgVersion.AC1014;
                    break;

                case Settings.Enums.DwgVersion.Dwg2000:
                    dwgVersion = DwgVersion.AC1015;
                    break;

                case Settings.Enums.DwgVersion.Dwg2004:
                    dwgVersion = DwgVersion.AC1018;
                    break;

                case Settings.Enums.DwgVersion.Dwg2007:
                    dwgVersion = DwgVersion.AC1021;
                    break;

                case Settings.Enums.DwgVersion.Dwg2010:
                    dwgVersion = DwgVersion.AC1024;
                    break;

                case Settings.Enums.DwgVersion.Dwg2013:
                    dwgVersion = DwgVersion.AC1027;
                    break;

                case Settings.Enums.DwgVersion.Dwg2018:
                    dwgVersion = DwgVersion.AC1032;
                    break;

                case Settings.Enums.DwgVersion.Current:
                    dwgVersion = DwgVersion.AC1032;
                    break;

                default:
                    dwgVersion = DwgVersion.AC1032;
                    break;
            }
        }
    }
}

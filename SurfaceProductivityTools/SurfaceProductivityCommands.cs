/*
 * Registers Civil 3D commands that read shared static license data and then act on the active
 * drawing. The style assignment command shows a dialog with rows keyed by surface style name. For
 * each matching surface, it applies the chosen label, marker, profile and section styles to
 * objects tied to that surface, then reports counts. Three license commands only locate and start
 * an external utility. The profile command copies a dynamic surface profile, makes the copy static
 * and shifts every PVI elevation. The export command writes feature line offset styles to an XML
 * file after an overwrite check.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows;

using Path = System.IO.Path;

using MELMEVEX_AppCoreResources.UI;

using MELMEVEX_AppCoreResources.Core;

using CysaVia;

using MELMEVEX_Logger;

using LorroRen.Interfaces;

using SolsaTix.Classes;
using SolsaTix.Modules;

using BridaLor;
using BridaLor.ViewModels;

using Task = System.Threading.Tasks.Task;

using static BridaLor.DialogHelper;
using static CalviVex.Modules.Globals;

[assembly: CommandClass(typeof(SurfaceProductivityTools.SurfaceProductivityCommands))]
[assembly: ExtensionApplication(typeof(SurfaceProductivityTools.SurfaceProductivityCommands))]

namespace SurfaceProductivityTools
{
    /// <summary>Surface Productivity Tools bundle commands.</summary>
    public partial class SurfaceProductivityCommands : IExtensionApplication
    {
        #region | Variables |

        /// <summary>
        /// License state shared by the commands. Its appData is passed by reference to the license
        /// check so the check can update it, and the utility commands read IsNetworkLicense from
        /// it. Commands use it without a null check, so it must be set before any of them runs.
        /// </summary>
        public static SurfaceProductivityToolsApp appDataObject;
        /// <summary>
        /// Passed to the About dialog builder, so it must be populated before MELMEVEX_SptAbout
        /// runs.
        /// </summary>
        public static Objects.AppCommon appCommon;
        public static Settings.SettingsCollection settingsCollection;
        public static Settings.SettingsStartup settingsRibbon;

        private static RibbonTab melmevexSurfRibbonTab = null;

        #endregion

        #region | Command methods |

        /// <summary>
        /// The Session flag makes AutoCAD run this command in the application context rather than
        /// in a document's context.
        /// </summary>
        [CommandMethod("MELMEVEX_SptAbout", CommandFlags.Session)]
        public static void AboutCommand()
        {
            // Shows the dialog modally over the AutoCAD main window; the last argument asks
            // AutoCAD to keep the window's size and position.
            AcadApp.ShowModalWindow(AcadApp.MainWindow.Handle, AboutDialog(appCommon), true);
        }

        [CommandMethod("MELMEVEX_SptAssociatedStyles")]
        public static void AssociatedStylesCommand()
        {
            #region | Licensing |

            // When the license check fails, the command returns before showing the dialog or
            // touching the drawing.
            if (FlexAppProgram.GetLicense(ref appDataObject.appData) == false) return;

            #endregion

            ILog logger = Application.Logger.CreateLog();

            // The dialog's view model supplies StyleRows; each row pairs a surface style name with
            // the label, marker, profile and section style names to apply.
            var dlg = AssociatedSurfaceStyles();
            
            AcadApp.ShowModalWindow(AcadApp.MainWindow.Handle, dlg, true);

            // Read after the dialog closes, but used only when DialogResult is true.
            var styleSettings = dlg.DataContext as VmAssociatedStyles;

            // Cancelling the dialog leaves the drawing unchanged and writes no summary.
            if (dlg.DialogResult == true)
            {
                // Counters for the summary. Contour groups and spot labels are counted once even
                // when two of their styles change; slope labels, profiles and sections are counted
                // per object changed.
                int contLabelCount = 0, spotLabelCount = 0, slopeLabelCount = 0, profileCount = 0, sectionCount = 0;

                // All reads and edits below run inside the delegate passed to this transaction
                // helper.
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, a =>
                {
                    foreach (ObjectId surfId in Civil3D.Active.SurfaceIds)
                    {
                        var surface = AutoCAD.GetDBObject(surfId) as Autodesk.Civil.DatabaseServices.Surface;

                        var surfStyle = AutoCAD.GetDBObject(surface.StyleId) as Autodesk.Civil.DatabaseServices.Styles.SurfaceStyle;

                        // A surface is changed only when its style name matches a row. If several
                        // rows match, only the first is used. Surfaces whose style has no row are
                        // skipped entirely.
                        var rows = styleSettings.StyleRows.Where(row => row.SurfaceStyleName == surfStyle.Name).ToList();

                        if (rows.Count > 0)
                        {
                            // Update the selected style assignments
                            var row = rows[0];

                            // Contour labels
                            foreach (ObjectId labelGroupId in Autodesk.Civil.DatabaseServices.SurfaceContourLabelGroup.GetAvailableLabelGroupIds(surfId))
                            {
                                // Counts style changes on this one group so that the group adds
                                // one to contLabelCount however many of its styles changed.
                                int changedCount = 0;

                                var labelGroup = AutoCAD.GetDBObject(labelGroupId) as Autodesk.Civil.DatabaseServices.SurfaceContourLabelGroup;

                                if (labelGroup != null)
                                {
                                    // An empty name in the row keeps the current style. A name
                                    // that resolves to ObjectId.Null is skipped the same way.
                                    if (!string.IsNullOrEmpty(row.ContourLabelMajorName))
                                    {
                                        ObjectId majLabId = Civil3D.LabelStyles.SurfaceLabelStyleContourId(row.ContourLabelMajorName);

                                        if (majLabId != ObjectId.Null)
                                        {
                                            // The group is switched to write mode just before
                                            // assignment, so groups with nothing to change are
                                            // left unmodified.
                                            labelGroup.UpgradeOpen();

                                            labelGroup.MajorContourLabelStyleId = majLabId;

                                            changedCount++;
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(row.ContourLabelMinorName))
                                    {
                                        ObjectId minLabId = Civil3D.LabelStyles.SurfaceLabelStyleContourId(row.ContourLabelMinorName);

                                        if (minLabId != ObjectId.Null)
                                        {
                                            labelGroup.UpgradeOpen();

                                            labelGroup.MinorContourLabelStyleId = minLabId;

                                            changedCount++;
                                        }
                                    }

                                    // Example: if both the major and minor styles are set,
                                    // changedCount is 2, but contLabelCount still rises by only 1.
                                    if (changedCount > 0) contLabelCount++;
                                }
                            }

                            // Spot labels
                            foreach (ObjectId spotLabelId in Autodesk.Civil.DatabaseServices.SurfaceElevationLabel.GetAvailableSurfaceElevationLabelIds(surfId))
                            {
                                // Spot labels follow the contour pattern: label style and anchor
                                // marker style, each applied only when named and found, and the
                                // label is counted once.
                                int changedCount = 0;

                                var spotLabel = AutoCAD.GetDBObject(spotLabelId) as Autodesk.Civil.DatabaseServices.SurfaceElevationLabel;

                                if (spotLabel != null)
                                {
                                    if (!string.IsNullOrEmpty(row.SpotLabelStyleName))
                                    {
                                        ObjectId lblId = Civil3D.LabelStyles.SurfaceLabelStyleSpotId(row.SpotLabelStyleName);

                                        if (lblId != ObjectId.Null)
                                        {
                                            spotLabel.UpgradeOpen();

                                            spotLabel.StyleId = lblId;

                                            changedCount++;
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(row.SpotMarkerStyleName))
                                    {
                                        // The marker style is looked up among general styles, not
                                        // among label styles.
                                        ObjectId mkrId = Civil3D.Styles.MarkerStyleId(row.SpotMarkerStyleName);

                                        if (mkrId != ObjectId.Null)
                                        {
                                            spotLabel.UpgradeOpen();

                                            spotLabel.AnchorMarkerStyleId = mkrId;

                                            changedCount++;
                                        }
                                    }

                                    if (changedCount > 0) spotLabelCount++;
                                }
                            }

                            // Slope labels
                            foreach (ObjectId slopeLabelId in Autodesk.Civil.DatabaseServices.SurfaceSlopeLabel.GetAvailableSurfaceSlopeLabelIds(surfId))
                            {
                                // A slope label has a single style, so each label that changes
                                // adds one to slopeLabelCount directly.
                                var slopeLabel = AutoCAD.GetDBObject(slopeLabelId) as Autodesk.Civil.DatabaseServices.SurfaceSlopeLabel;

                                if (slopeLabel != null)
                                {
                                    if (!string.IsNullOrEmpty(row.SlopeLabelStyleName))
                                    {
                                        ObjectId lblId = Civil3D.LabelStyles.SurfaceLabelStyleSlopeId(row.SlopeLabelStyleName);

                                        if (lblId != ObjectId.Null)
                                        {
                                            slopeLabel.UpgradeOpen();

                                            slopeLabel.StyleId = lblId;

                                            slopeLabelCount++;
                                        }
                                    }
                                }
                            }

                            // Profiles / Offset labels
                            foreach (ObjectId alignId in Civil3D.Active.AlignmentIds)
                            {
                                // Every alignment in the drawing is scanned again for each
                                // matching surface, but only profiles sampled from the current
                                // surface are touched.
                                var align = AutoCAD.GetDBObject(alignId) as Autodesk.Civil.DatabaseServices.Alignment;

                                if (align != null)
                                {
                                    foreach (ObjectId profileId in align.GetProfileIds())
                                    {
                                        var profile = AutoCAD.GetDBObject(profileId) as Autodesk.Civil.DatabaseServices.Profile;

                                        if (profile != null)
                                        {
                                            // Only existing-ground profiles whose data source is
                                            // this surface receive the row's profile style.
                                            if (profile.ProfileType == Autodesk.Civil.DatabaseServices.ProfileType.EG)
                                            {
                                                if (profile.DataSourceId == surfId)
                                                {
                                                    // Ok to update this profile
                                                    ObjectId lblId = Civil3D.Styles.ProfileStyleId(row.ProfileStyleName);

                                                    // ProfileStyleName is not checked for empty here.
                                                    // The profile changes only when the lookup returns a
                                                    // non-null id.
                                                    if (lblId != ObjectId.Null)
                                                    {
                                                        profile.UpgradeOpen();

                                                        profile.StyleId = lblId;

                                                        profileCount++;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Sample line offset labels
                                foreach (ObjectId sampleLineGroupId in align.GetSampleLineGroupIds())
                                {
                                    var sampleLineGroup = AutoCAD.GetDBObject(sampleLineGroupId) as Autodesk.Civil.DatabaseServices.SampleLineGroup;

                                    // The section style is looked up once per sample line group.
                                    // If it is not found, none of that group's sections change.
                                    ObjectId sectionStyleId = Civil3D.Styles.SectionStyleId(row.SectionStyleName);

                                    if (sectionStyleId != ObjectId.Null)
                                    {
                                        if (sampleLineGroup != null)
                                        {
                                            foreach (Autodesk.Civil.DatabaseServices.SectionSource section in sampleLineGroup.GetSectionSources())
                                            {
                                                // Only section sources built from the current
                                                // surface have their sections restyled, and each
                                                // section adds one to sectionCount.
                                                if (section.SourceId == surfId)
                                                {
                                                    foreach (ObjectId sectionId in section.GetSectionIds())
                                                    {
                                                        var snLab = AutoCAD.GetDBObject(sectionId) as Autodesk.Civil.DatabaseServices.Section;

                                                        if (snLab != null)
                                                        {
                                                            snLab.UpgradeOpen();

                                                            snLab.StyleId = sectionStyleId;

                                                            sectionCount++;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                });

                // Builds the summary with one localized line per category, each formatted with its
                // single count.
                string outputString = Environment.NewLine +
                        string.Format(CalviVex.Localization.MessageStrings.MessageAssociatedStylesContoursUpdated, contLabelCount) + Environment.NewLine +
                        string.Format(CalviVex.Localization.MessageStrings.MessageAssociatedStylesSpotsUpdated, spotLabelCount) + Environment.NewLine +
                        string.Format(CalviVex.Localization.MessageStrings.MessageAssociatedStylesSlopesUpdated, slopeLabelCount) + Environment.NewLine +
                        string.Format(CalviVex.Localization.MessageStrings.MessageAssociatedStylesProfilesUpdated, profileCount) + Environment.NewLine +
                        string.Format(CalviVex.Localization.MessageStrings.MessageAssociatedStylesSectionsUpdated, sectionCount);

                // Written only when the dialog was accepted, even if every count is zero.
                AutoCAD.Active.WriteMessage(outputString);
            }
        }

        [CommandMethod("MELMEVEX_SptNetworkBorrowLicense")]
        public static void BorrowCommand()
        {
            // No license check is made here. The utility path is resolved under the Network
            // folder. If the license is not a network one, or the executable is missing, only a
            // message is written.
            if (appDataObject.appData.IsNetworkLicense)
            {
                string pathToExe = Application.GetAppPath("Network", "MELMEVEX_NetworkBorrowLicenseUtility.exe");

                if (File.Exists(pathToExe))
                {
                    // Process.Start launches the executable and returns without waiting for it to
                    // exit.
                    System.Diagnostics.Process.Start(pathToExe);
                }
                else
                {
                    AutoCAD.Active.WriteMessage(Environment.NewLine + CalviVex.Localization.MessageStrings.MessageUnableToLocateExe);
                }
            }
            else
            {
                AutoCAD.Active.WriteMessage(Environment.NewLine + CalviVex.Localization.MessageStrings.MessageLicenseNotNetwork);
            }
        }

        [CommandMethod("MELMEVEX_SptStandaloneHostId")]
        public static void StandaloneLicenseHostIdCommand()
        {
            if (appDataObject.appData.IsNetworkLicense)
            {
                // Resolves the host id utility under the Standalone folder. Launching and messages
                // follow the same branches as the borrow command.
                string pathToExe = Application.GetAppPath("Standalone", "MELMEVEX_Flexera-StandaloneHostId.exe");

                if (File.Exists(pathToExe))
                {
                    System.Diagnostics.Process.Start(pathToExe);
                }
                else
                {
                    AutoCAD.Active.WriteMessage(Environment.NewLine + CalviVex.Localization.MessageStrings.MessageUnableToLocateExe);
                }
            }
            else
            {
                AutoCAD.Active.WriteMessage(Environment.NewLine + CalviVex.Localization.MessageStrings.MessageLicenseNotNetwork);
            }
        }

        [CommandMethod("MELMEVEX_SptNetworkLicenseWhoHas")]
        public static void NetworkLicenseWhoHasCommand()
        {
            if (appDataObject.appData.IsNetworkLicense)
            {
                // Resolves the who-has utility under the Network folder, with the same launch and
                // message branches as the borrow command.
                string pathToExe = Application.GetAppPath("Network", "MELMEVEX_Flexera-NetworkWhoHas.exe");

                if (File.Exists(pathToExe))
                {
                    System.Diagnostics.Process.Start(pathToExe);
                }
                else
                {
                    AutoCAD.Active.WriteMessage(Environment.NewLine + CalviVex.Localization.MessageStrings.MessageUnableToLocateExe);
                }
            }
            else
            {
                AutoCAD.Active.WriteMessage(Environment.NewLine + CalviVex.Localization.MessageStrings.MessageLicenseNotNetwork);
            }
        }

        [CommandMethod("MELMEVEX_SptCRLPROF")]
        public static void CopyRaiseLowerProfileCommand()
        {
            // Passed by reference to the selection prompt, which can fill it. It keeps its value
            // across passes of the loop below.
            Point3d ptLoc = default(Point3d);

            #region | Licensing |

            if (FlexAppProgram.GetLicense(ref appDataObject.appData) == false) return;

            #endregion

            ILog logger = Application.Logger.CreateLog();

            // The loop prompts again after a pick that is not an existing-ground profile or is not
            // dynamic. It ends after an accepted dynamic surface profile, whether or not a shift
            // was entered, or when nothing is selected.
            while (true)
            {
                bool? keepHilite = false;

                // A Null result is treated as nothing selected and ends the command with a
                // message.
                ObjectId profId = Selections.PromptForEntityByType<Autodesk.Civil.DatabaseServices.Profile>(
                        AutoCAD.Active.Editor,
                        CalviVex.Localization.PromptStrings.PromptSelectDynamicSurfaceProfile,
                        ref ptLoc,
                        ref keepHilite);

                if (profId != ObjectId.Null)
                {
                    var prof = AutoCAD.GetDBObject(profId) as Autodesk.Civil.DatabaseServices.Profile;
                    
                        // Only existing-ground profiles qualify. Any other type reaches the
                        // not-from-surface message below, and the loop prompts again.
                        if (prof.ProfileType == Autodesk.Civil.DatabaseServices.ProfileType.EG)
                        {
                            // Only a dynamic profile is copied. A static one gets a message, and
                            // continue restarts the selection.
                            if (prof.UpdateMode == Autodesk.Civil.DatabaseServices.ProfileUpdateType.Dynamic)
                            {
                                // Prompt for elevation value
                                double shiftValue = Selections.PromptForDouble(
                                                            AutoCAD.Active.Editor,
                                                            CalviVex.Localization.PromptStrings.PromptEnterUnitsToRaiseLower);

                                // NaN is treated as no value entered. The command then ends
                                // through the break below without creating a profile.
                                if (!double.IsNaN(shiftValue))
                                {
                                    // Alignment, surface, layer and style are taken from the
                                    // source so the new profile is sampled from the same surface
                                    // along the same alignment.
                                    ObjectId alignId = prof.AlignmentId;

                                    ObjectId dataSourceId = prof.DataSourceId;

                                    ObjectId layerId = prof.LayerId;

                                    ObjectId styleId = prof.StyleId;

                                    // The new profile gets the first profile label set style
                                    // returned for the drawing.
                                    ObjectId labelStyleId = SolsaTix.Classes.Civil3D.LabelStyles.LabelSetStyles.ProfileLabelSetStyles()[0];

                                    // If the dialog is cancelled or no name is chosen, styleId
                                    // keeps the source profile's style.
                                    var dlg = SelectStyles(CalviVex.Localization.PromptStrings.PromptSelectProfileStyle,
                                                           SolsaTix.Classes.Civil3D.Styles.ProfileStyleNames());

                                    AcadApp.ShowModalWindow(AcadApp.MainWindow.Handle, dlg, true);

                                    if (dlg.DialogResult == true)
                                    {
                                        var dataContext = dlg.DataContext as VmEntitySelector;

                                        if (!string.IsNullOrEmpty(dataContext.SelectedEntityName))
                                            styleId = SolsaTix.Classes.Civil3D.Styles.ProfileStyleId(dataContext.SelectedEntityName);
                                    }

                                    string shiftString = "";
                                    string shiftingString = "";
                                    // Example: a shift of 1.5 gives "1.5" followed by the
                                    // drawing's insert-unit text. A zero shift clears this text
                                    // and uses the "none" message instead.
                                    string levelString = shiftValue.ToString() + AutoCAD.InsertUnits();

                                    if (shiftValue == 0)
                                    {
                                        shiftString = CalviVex.Localization.MessageStrings.MessageRaiseLowerNone;
                                        levelString = "";
                                    }
                                    else if (shiftValue > 0)
                                    {
                                        shiftString = CalviVex.Localization.MessageStrings.MessageRaisedProfile;
                                        shiftingString = CalviVex.Localization.MessageStrings.MessageRaisingProfile + " ";
                                    }
                                    else
                                    {
                                        shiftString = CalviVex.Localization.MessageStrings.MessageLoweredProfile;
                                        shiftingString = CalviVex.Localization.MessageStrings.MessageLoweringProfile + " ";
                                    }

                                    // The new name is the source name plus a localized suffix
                                    // built from the direction text and the amount.
                                    string profileNewName = prof.Name + " " +
                                            string.Format(CalviVex.Localization.MessageStrings.MessageProfileCopySuffix, shiftString, levelString);

                                    // DoesProfileNameExist fills suffixCounter. When the name is
                                    // taken, a counter above 1 appends the counter minus one in
                                    // brackets to the name shown. The prompt's default then adds
                                    // the counter itself in brackets.
                                    int suffixCounter = 0;

                                    // Check to see if the default new name exists, if so then prompt the user for a new profile name.
                                    if (Civil3D.Profile.DoesProfileNameExist(profileNewName, ref suffixCounter) == true)
                                    {
                                        if (suffixCounter > 1) profileNewName += string.Format(" ({0})", suffixCounter - 1);

                                        PromptStringOptions ps = new PromptStringOptions(Environment.NewLine +
                                            string.Format(CalviVex.Localization.MessageStrings.MessageProfileNameExists, profileNewName) +
                                            Environment.NewLine +
                                            CalviVex.Localization.PromptStrings.PromptEnterProfileName);

                                        ps.DefaultValue = profileNewName + string.Format(" ({0})", suffixCounter);

                                        PromptResult pr = AutoCAD.Active.Editor.GetString(ps);

                                        // If the prompt is cancelled, the name built above is used
                                        // as it stands.
                                        if (pr.Status == PromptStatus.OK) profileNewName = pr.StringResult;
                                    }

                                    // Create the profile
                                    ObjectId profNewId = Autodesk.Civil.DatabaseServices.Profile.CreateFromSurface(profileNewName, alignId, dataSourceId,
                                                                                   layerId, styleId, labelStyleId);

                                    // Opened for write because the update mode, PVI elevations and
                                    // style change next. The copy is made static first so that the
                                    // shifted elevations are not rebuilt from the surface.
                                    var newProf = AutoCAD.GetDBObject(profNewId, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Profile;

                                    // Turn off dynamic updating!!!
                                    newProf.UpdateMode = Autodesk.Civil.DatabaseServices.ProfileUpdateType.Static;

                                    var meter = new ProgressMeter();

                                    meter.Start(string.Format(CalviVex.Localization.MessageStrings.MessageProfileNameProgressText,
                                                shiftingString,
                                                 prof.Name));

                                    // The limit equals the PVI count, so the meter advances once
                                    // per PVI in the loop below.
                                    meter.SetLimit(newProf.PVIs.Count());

                                    double pnt = double.NaN, lastpnt = double.NaN;

                                    foreach (Autodesk.Civil.DatabaseServices.ProfilePVI pvi in newProf.PVIs)
                                    {
                                        meter.MeterProgress();

                                        lastpnt = pvi.Elevation;

                                        // Example: a PVI at 102.40 with a shift of -0.75 becomes
                                        // 101.65. The shift is applied to every PVI, so the whole
                                        // profile moves by the same amount.
                                        pnt = lastpnt + shiftValue;

                                        pvi.Elevation = pnt;
                                    }

                                    meter.Stop();

                                    // The chosen style is applied again after the elevation edits.
                                    newProf.StyleId = styleId;
                                }
                            }
                            else
                            {
                                AutoCAD.Active.WriteMessage(Environment.NewLine + CalviVex.Localization.ErrorMessages.ErrorSelectedProfileNotDynamic);

                                continue;
                            }

                        // Reached only for dynamic existing-ground profiles. The loop ends after
                        // the copy is made or after a NaN shift.
                        break;
                    }

                    // Reached for profiles of any other type; the loop then prompts for another
                    // profile.
                    AutoCAD.Active.WriteMessage(Environment.NewLine + CalviVex.Localization.ErrorMessages.ErrorSelectedProfileNotFromSurface);
                }
                else
                {
                    AutoCAD.Active.WriteMessage(Environment.NewLine + CalviVex.Localization.ErrorMessages.ErrorNothingSelected);

                    // An empty selection ends the command without changing anything.
                    break;
                }
            }
        }

        [CommandMethod("MELMEVEX_ExportExtendStepOffStyles")]
        public static void ExportExtendStepOffStylesCommand()
         {
            #region | Licensing |

            // When the license check fails, the command returns before any dialog is shown.
            if (FlexAppProgram.GetLicense(ref appDataObject.appData) == false) return;

            #endregion

            // The save dialog opens in the folder of the current drawing.
            string pathCurDwg = Path.GetDirectoryName(AutoCAD.Active.Document.Name);

            var dlg = new System.Windows.Forms.SaveFileDialog();

            dlg.Title = CalviVex.Localization.UIStrings.WindowTitleExportSurfaceLabelFile;
            dlg.InitialDirectory = pathCurDwg;
            dlg.Filter = CalviVex.Localization.UIStrings.FileSelectionFilterXMLFiles;
            // FilterIndex is 1-based, so 2 preselects the second description and pattern pair in
            // the localized filter string.
            dlg.FilterIndex = 2;
            dlg.FileName = "ExportFLExtendedOffsets.xml";

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var osFileName = dlg.FileName;

                if (File.Exists(osFileName))
                {
                    // The overwrite prompt defaults to No, so pressing Enter keeps the existing
                    // file.
                    PromptKeywordOptions pko = new PromptKeywordOptions(Environment.NewLine + "File already exists. Do you want to overwrite it?");
                    pko.Keywords.Add("Yes");
                    pko.Keywords.Add("No");
                    pko.Keywords.Default = "No";

                    PromptResult pr = AutoCAD.Active.Editor.GetKeywords(pko);

                    // Any prompt status other than OK, or the No keyword, cancels the export.
                    if (pr.Status != PromptStatus.OK || pr.StringResult == "No")
                    {
                        AutoCAD.Active.WriteMessage(Environment.NewLine + "Export cancelled.");

                        return;
                    }
                }

                AutoCAD.Active.WriteMessage(Environment.NewLine + "Exporting Extended Feature Line Offset Styles.");

                // Export runs only when the target passes the writability check. The success
                // message appears only when ExportAsXML returns true; otherwise nothing more is
                // written.
                if (Utility.IsDirectoryWritable(osFileName))
                    if (StylesCollections.ExtendedFeatureLineOffsetsCollection.ExportAsXML(osFileName))
                        AutoCAD.Active.WriteMessage(Environment.NewLine + "File exported.");
            }
        }

        #endregion
    }
}

/*
 * Adds Civil 3D commands that restyle surface-related objects, copy surface profiles, start
 * external license utilities, export extended feature line offset styles and show an About dialog.
 * The restyling, profile copy and export commands run only after a license check that receives the
 * shared appDataObject.appData by reference. The utility launchers only read its IsNetworkLicense
 * flag. The restyling command reads a dialog's rows and changes label, profile and section styles
 * in one transaction, then reports counts. The profile command loops on a selection prompt and
 * creates a static, offset copy of a dynamic existing-ground profile.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Windows;

using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Flexera;
using MELMEVEX_AppCoreResources.UI;

using CysaVia;

using ValvaFen.Objects;

using IxviLia;

using MELMEVEX_Logger;

using SolsaTix;
using SolsaTix.Classes;
using SolsaTix.Modules;

using BridaLor;
using BridaLor.UI;
using BridaLor.ViewModels;

using CalviVex.Localization;
using CalviVex.Modules;

using SynoDor;

using RibbonButton = Autodesk.Windows.RibbonButton;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Surface = Autodesk.Civil.DatabaseServices.Surface;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

[assembly: CommandClass(typeof(SurfaceProductivityTools.SurfaceProductivityCommands))]

namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands : IExtensionApplication
    {
        #region Properties

        /// <summary>
        /// Shared license data: its appData member is passed by reference to the license check in
        /// each gated command and read for IsNetworkLicense by the utility launchers, so it must be
        /// set before any of them runs.
        /// </summary>
        public static SurfaceProductivityToolsApp appDataObject;

        /// <summary>
        /// Handed to the About dialog builder; the About command uses it without any license check.
        /// </summary>
        public static Objects.AppCommon appCommon;

        public static Settings.SettingsCollection settingsCollection;

        public static Settings.SettingsStartup settingsRibbon;

        static RibbonTab melmevexSurfRibbonTab;

        #endregion Properties

        #region Commands

        /// <summary>
        /// NoUndoMarker keeps this display-only command from adding an undo mark to the drawing.
        /// </summary>
        [CommandMethod("MELMEVEX_SptAbout", CommandFlags.NoUndoMarker)]
        public static void AboutCommand()
        {
            Application.ShowModalWindow(Application.MainWindow.Handle, DialogHelper.AboutDialog(appCommon), true);
        }

        [CommandMethod("MELMEVEX_SptAssociatedStyles")]
        public static void AssociatedStylesCommand()
        {
            // The dialog and all edits happen only when the license check returns true; because
            // appData is passed by reference, the check can update the shared license data in
            // place.
            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                Globals.Application.Logger.CreateLog();

                Dlg_Container DialogBox = DialogHelper.AssociatedSurfaceStyles();

                Application.ShowModalWindow(Application.MainWindow.Handle, DialogBox, true);
                // The view model is read after the dialog closes; its StyleRows pair a surface
                // style name with the label, marker, profile and section style names to apply to
                // that surface's objects.
                VmAssociatedStyles styleSettings = DialogBox.DataContext as VmAssociatedStyles;

                if (DialogBox.DialogResult == true)
                {
                    // These counters are captured by the transaction lambda and reported after it
                    // ends; each one counts objects changed, not style assignments made.
                    int contLabelCount = 0;
                    int spotLabelCount = 0;
                    int slopeLabelCount = 0;

                    int profileCount = 0;
                    int sectionCount = 0;

                    // All edits run inside one transaction supplied by the helper, so objects are
                    // opened ForRead and upgraded to write only at the moment a style id is
                    // actually assigned.
                    Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, (Transaction t) =>
                    {
                        foreach (ObjectId surfId in Classes.Civil3D.Active.SurfaceIds)
                        {
                            Surface surf = Classes.AutoCAD.GetDBObject(surfId, OpenMode.ForRead) as Surface;
                            Autodesk.Civil.DatabaseServices.Styles.SurfaceStyle surfStyle = Classes.AutoCAD.GetDBObject(surf.StyleId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.SurfaceStyle;

                            // Rows are matched on the exact surface style name; when several rows
                            // share a name only the first is used, and a surface whose style has
                            // no row is left untouched.
                            List<VmAssociatedStyleRow> associatedStyleRows = styleSettings.StyleRows.Cast<VmAssociatedStyleRow>().Where(row => row.SurfaceStyleName == surfStyle.Name).ToList();

                            if (associatedStyleRows.Count > 0)
                            {
                                VmAssociatedStyleRow aRow = associatedStyleRows[0];
                                //#####################################################################
                                //##  Update contours labels
                                foreach (ObjectId groupId in SurfaceContourLabelGroup.GetAvailableLabelGroupIds(surfId))
                                {
                                    // cCount lets a contour label group count once even when both
                                    // of its styles change; for example, major and minor both set
                                    // gives cCount 2 but contLabelCount rises by only 1.
                                    int cCount = 0;
                                    SurfaceContourLabelGroup labelGroup = Classes.AutoCAD.GetDBObject(groupId, OpenMode.ForRead) as SurfaceContourLabelGroup;
                                    if (labelGroup != null)
                                    {
                                        // An empty style name in the row means keep the current
                                        // style; a name whose lookup returns ObjectId.Null is
                                        // skipped the same way, so nothing is cleared.
                                        if (!string.IsNullOrEmpty(aRow.ContourLabelMajorName))
                                        {
                                            ObjectId badId = Classes.Civil3D.LabelStyles.SurfaceLabelStyleContourId(aRow.ContourLabelMajorName);
                                            if (badId != ObjectId.Null)
                                            {
                                                labelGroup.UpgradeOpen();
                                                labelGroup.MajorContourLabelStyleId = badId;
                                                cCount++;
                                            }
                                        }

                                        if (!string.IsNullOrEmpty(aRow.ContourLabelMinorName))
                                        {
                                            ObjectId badId = Classes.Civil3D.LabelStyles.SurfaceLabelStyleContourId(aRow.ContourLabelMinorName);
                                            if (badId != ObjectId.Null)
                                            {
                                                labelGroup.UpgradeOpen();
                                                labelGroup.MinorContourLabelStyleId = badId;
                                                cCount++;
                                            }
                                        }

                                        if (cCount > 0)
                                        {
                                            contLabelCount++;
                                        }
                                    }
                                }

                                //#####################################################################
                                //##  Update spot labels
                                foreach (ObjectId labelId in SurfaceElevationLabel.GetAvailableSurfaceElevationLabelIds(surfId))
                                {
                                    // Same per-object counting as the contour groups: a spot label
                                    // whose label style and marker style both change adds 1 to
                                    // spotLabelCount, not 2.
                                    int cCount = 0;
                                    SurfaceElevationLabel spotLabel = Classes.AutoCAD.GetDBObject(labelId, OpenMode.ForRead) as SurfaceElevationLabel;
                                    if (spotLabel != null)
                                    {
                                        if (!string.IsNullOrEmpty(aRow.SpotLabelStyleName))
                                        {
                                            ObjectId badId = Classes.Civil3D.LabelStyles.SurfaceLabelStyleSpotId(aRow.SpotLabelStyleName);
                                            if (badId != ObjectId.Null)
                                            {
                                                spotLabel.UpgradeOpen();
                                                spotLabel.StyleId = badId;
                                                cCount++;
                                            }
                                        }

                                        if (!string.IsNullOrEmpty(aRow.SpotMarkerStyleName))
                                        {
                                            // The marker comes from the general marker style
                                            // lookup rather than the surface label style lookup
                                            // used for the spot label style.
                                            ObjectId badId = Classes.Civil3D.Styles.MarkerStyleId(aRow.SpotMarkerStyleName);
                                            if (badId != ObjectId.Null)
                                            {
                                                spotLabel.UpgradeOpen();
                                                spotLabel.AnchorMarkerStyleId = badId;
                                                cCount++;
                                            }
                                        }

                                        if (cCount > 0)
                                        {
                                            spotLabelCount++;
                                        }
                                    }
                                }

                                //#####################################################################
                                //##  Update slope labels
                                foreach (ObjectId slopeId in SurfaceSlopeLabel.GetAvailableSurfaceSlopeLabelIds(surfId))
                                {
                                    // Slope labels take a single style, so slopeLabelCount rises
                                    // once for each label whose style is assigned.
                                    SurfaceSlopeLabel slopeLabel = Classes.AutoCAD.GetDBObject(slopeId, OpenMode.ForRead) as SurfaceSlopeLabel;
                                    if (slopeLabel != null)
                                    {
                                        if (!string.IsNullOrEmpty(aRow.SlopeLabelStyleName))
                                        {
                                            ObjectId badId = Classes.Civil3D.LabelStyles.SurfaceLabelStyleSlopeId(aRow.SlopeLabelStyleName);
                                            if (badId != ObjectId.Null)
                                            {
                                                slopeLabel.UpgradeOpen();
                                                slopeLabel.StyleId = badId;
                                                slopeLabelCount++;
                                            }
                                        }
                                    }
                                }

                                //#####################################################################
                                //##  Update profiles
                                foreach (ObjectId alignId in Classes.Civil3D.Active.AlignmentIds)
                                {
                                    // Every alignment in the drawing is scanned again for each
                                    // matched surface; profiles and sections are tied back to the
                                    // surface through their data source ids rather than through
                                    // the alignment.
                                    Alignment align = Classes.AutoCAD.GetDBObject(alignId, OpenMode.ForRead) as Alignment;
                                    if (align != null)
                                    {
                                        //##  Surface Profiles
                                        foreach (ObjectId pId in align.GetProfileIds())
                                        {
                                            Profile pro = Classes.AutoCAD.GetDBObject(pId, OpenMode.ForRead) as Profile;
                                            // Only existing-ground profiles sampled from this
                                            // exact surface are restyled; profiles of other types
                                            // or built from another surface keep their styles.
                                            if (pro != null && pro.ProfileType == ProfileType.EG && pro.DataSourceId == surfId)
                                            {
                                                // Unlike the label styles, the name is not checked
                                                // for empty first; the profile changes only when the
                                                // lookup returns a non-null id.
                                                ObjectId properlyStyleId = Classes.Civil3D.Styles.ProfileStyleId(aRow.ProfileStyleName);
                                                if (properlyStyleId != ObjectId.Null)
                                                {
                                                    pro.UpgradeOpen();
                                                    pro.StyleId = properlyStyleId;
                                                    profileCount++;
                                                }
                                            }
                                        }
                                        //##  Surface Profiles


                                        //##  Surface Sections
                                        foreach (ObjectId groupId in align.GetSampleLineGroupIds())
                                        {
                                            SampleLineGroup group = Classes.AutoCAD.GetDBObject(groupId, OpenMode.ForRead) as SampleLineGroup;
                                            // The section style is looked up once per sample line
                                            // group, before its sources are checked; a null style
                                            // or an object that is not a SampleLineGroup skips the
                                            // whole group.
                                            ObjectId properlyStyleId = Classes.Civil3D.Styles.SectionStyleId(aRow.SectionStyleName);
                                            if (properlyStyleId != ObjectId.Null && group != null)
                                            {
                                                foreach (SectionSource source in group.GetSectionSources())
                                                {
                                                    // Only sections sampled from this surface are
                                                    // restyled, and every section of a matching source
                                                    // adds 1 to sectionCount.
                                                    if (source.SourceId == surfId)
                                                    {
                                                        foreach (ObjectId sectionId in source.GetSectionIds())
                                                        {
                                                            Autodesk.Civil.DatabaseServices.Section section = Classes.AutoCAD.GetDBObject(sectionId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Section;
                                                            if (section != null)
                                                            {
                                                                section.UpgradeOpen();
                                                                section.StyleId = properlyStyleId;
                                                                sectionCount++;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        //##  Surface Sections
                                    }
                                }
                            }
                        }
                    });

                    // The five totals go to the command line after the transaction has finished,
                    // each on its own line; zero totals are printed as well.
                    Classes.AutoCAD.Active.WriteMessage(Environment.NewLine +
                        string.Format(MessageStrings.MessageAssociatedStylesContoursUpdated, contLabelCount) + Environment.NewLine +
                        string.Format(MessageStrings.MessageAssociatedStylesSpotsUpdated, spotLabelCount) + Environment.NewLine +
                        string.Format(MessageStrings.MessageAssociatedStylesSlopesUpdated, slopeLabelCount) + Environment.NewLine +
                        string.Format(MessageStrings.MessageAssociatedStylesProfilesUpdated, profileCount) + Environment.NewLine +
                        string.Format(MessageStrings.MessageAssociatedStylesSectionsUpdated, sectionCount));

                }
            }
        }

        [CommandMethod("MELMEVEX_SptNetworkBorrowLicense")]
        public static void BorrowCommand()
        {
            // Unlike the drawing commands, this one only reads the license type already held in
            // appData and does not call the license check.
            if(appDataObject.appData.IsNetworkLicense)
            {
                // The process is started only when the resolved file exists; otherwise a message
                // is written and nothing runs.
                string exeBorrowUtilityPath = Globals.Application.GetAppPath("Network", "MELMEVEX_NetworkBorrowLicenseUtility.exe");

                if(File.Exists(exeBorrowUtilityPath))
                {
                    // Process.Start does not wait, so the command returns while the utility keeps
                    // running on its own.
                    Process myProcess = Process.Start(exeBorrowUtilityPath);
                }
                else
                {
                    Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageUnableToLocateExe);
                }
            }
            else
            {
                Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageLicenseNotNetwork);
            }
        }

        [CommandMethod("MELMEVEX_SptStandaloneHostId")]
        public static void StandaloneLicenseHostIdCommand()
        {
            if (appDataObject.appData.IsNetworkLicense)
            {
                // Same steps as the borrow command, using the executable resolved from the
                // "Standalone" location.
                string exeUtilityPath = Globals.Application.GetAppPath("Standalone", "MELMEVEX_Flexera-StandaloneHostId.exe");

                if (File.Exists(exeUtilityPath))
                {
                    Process myProcess = Process.Start(exeUtilityPath);
                }
                else
                {
                    Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageUnableToLocateExe);
                }
            }
            else
            {
                Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageLicenseNotNetwork);
            }
        }

        [CommandMethod("MELMEVEX_SptNetworkLicenseWhoHas")]
        public static void NetworkLicenseWhoHasCommand()
        {
            if (appDataObject.appData.IsNetworkLicense)
            {
                // Same steps as the borrow command, using the who-has executable from the
                // "Network" location.
                string exeUtilityPath = Globals.Application.GetAppPath("Network", "MELMEVEX_Flexera-NetworkWhoHas.exe");

                if (File.Exists(exeUtilityPath))
                {
                    Process myProcess = Process.Start(exeUtilityPath);
                }
                else
                {
                    Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageUnableToLocateExe);
                }
            }
            else
            {
                Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageLicenseNotNetwork);
            }
        }

        [CommandMethod("MELMEVEX_SptCRLPROF")]
        public static void CopyRaiseLowerProfileCommand()
        {
            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                Globals.Application.Logger.CreateLog();

                Point3d surfacePoint = new Point3d();

                // The loop re-prompts after a profile of the wrong type or mode. It ends with
                // break when nothing is selected. It ends with return once a dynamic surface
                // profile has been handled, even if no offset was entered.
                while (true)
                {
                    bool? usePickedPoint = false;
                    ObjectId entityId = Selections.PromptForEntityByType<Profile>(Classes.AutoCAD.Active.Editor, PromptStrings.PromptSelectDynamicSurfaceProfile, out surfacePoint, out usePickedPoint);

                    if (entityId != ObjectId.Null)
                    {
                        Profile pro = Classes.AutoCAD.GetDBObject(entityId, OpenMode.ForRead) as Profile;

                        // Both checks must pass: a profile of another type or a non-dynamic one
                        // writes an error and loops back to the selection prompt.
                        if (pro.ProfileType == ProfileType.EG)
                        {
                            if (pro.UpdateMode == ProfileUpdateType.Dynamic)
                            {
                                // NaN is passed as the fallback value and tested right after, so
                                // no copy is made when no number comes back from the prompt.
                                double offset = Selections.PromptForDouble(Classes.AutoCAD.Active.Editor, PromptStrings.PromptEnterUnitsToRaiseLower, Double.NaN);

                                if (!Double.IsNaN(offset))
                                {
                                    // The alignment, surface, layer and style are taken from the
                                    // picked profile, so the copy samples the same surface along
                                    // the same alignment.
                                    ObjectId alignId = pro.AlignmentId;
                                    ObjectId surfId = pro.DataSourceId;
                                    ObjectId layerId = pro.LayerId;
                                    ObjectId styleId = pro.StyleId;
                                    // The label set is always the first entry of the drawing's
                                    // profile label set styles.
                                    ObjectId labelStyleId = Classes.Civil3D.LabelStyles.LabelSetStyles.ProfileLabelSetStyles()[0];

                                    // Choosing a style is optional: if the dialog is cancelled or
                                    // the selection is empty, styleId keeps the picked profile's
                                    // style.
                                    Dlg_Container DialogBox = DialogHelper.SelectStyles(PromptStrings.PromptSelectProfileStyle, Classes.Civil3D.Styles.ProfileStyleNames());
                                    Application.ShowModalWindow(Application.MainWindow.Handle, DialogBox, true);

                                    if (DialogBox.DialogResult == true)
                                    {
                                        VmEntitySelector vmEntitySelector = DialogBox.DataContext as VmEntitySelector;

                                        if (!string.IsNullOrEmpty(vmEntitySelector.SelectedEntityName))
                                        {
                                            styleId = Classes.Civil3D.Styles.ProfileStyleId(vmEntitySelector.SelectedEntityName);
                                        }
                                    }

                                    string raiseLowerText = "";
                                    string progressText = "";
                                    // The amount text is the offset followed by the drawing's
                                    // insert units string; for example, offset 1.5 gives "1.5"
                                    // plus that unit text.
                                    string raiseLowerAmount = offset.ToString() + Classes.AutoCAD.InsertUnits();

                                    // A zero offset still creates a copy, using the no-change text
                                    // with an empty amount and an empty progress prefix. Positive
                                    // values use the raised wording and negative values the
                                    // lowered wording.
                                    if (offset == 0)
                                    {
                                        raiseLowerText = MessageStrings.MessageRaiseLowerNone;
                                        raiseLowerAmount = "";
                                    }
                                    else if (offset > 0)
                                    {
                                        raiseLowerText = MessageStrings.MessageRaisedProfile;
                                        progressText = MessageStrings.MessageRaisingProfile + " ";
                                    }
                                    else
                                    {
                                        raiseLowerText = MessageStrings.MessageLoweredProfile;
                                        progressText = MessageStrings.MessageLoweringProfile + " ";
                                    }

                                    // The new name is the source name, a space, then the suffix
                                    // built from the direction text and the amount.
                                    string profileName = pro.Name + " " + string.Format(MessageStrings.MessageProfileCopySuffix, raiseLowerText, raiseLowerAmount);

                                    int count = 0;
                                    // DoesProfileNameExist fills count by reference; when count is
                                    // above 1 the proposed name gets count − 1 in parentheses, so
                                    // count 3 appends " (2)".
                                    if (Classes.Civil3D.Profile.DoesProfileNameExist(profileName, ref count))
                                    {
                                        if (count > 1)
                                        {
                                            profileName = profileName + $" ({count - 1})";
                                        }

                                        // The user sees the clashing name and may type another;
                                        // any prompt status other than OK keeps the proposed name.
                                        PromptStringOptions pStrOptions = new PromptStringOptions(Environment.NewLine +
                                            string.Format(MessageStrings.MessageProfileNameExists, profileName) + Environment.NewLine +
                                            PromptStrings.PromptEnterProfileName);
                                        pStrOptions.DefaultValue = profileName + $" ({count})";
                                        PromptResult pStrResult = Classes.AutoCAD.Active.Editor.GetString(pStrOptions);
                                        if (pStrResult.Status == PromptStatus.OK)
                                        {
                                            profileName = pStrResult.StringResult;
                                        }
                                    }

                                    // The copy is created from the surface and opened ForWrite in
                                    // the same step so its PVIs can be edited below.
                                    Profile pNew = Classes.AutoCAD.GetDBObject(Profile.CreateFromSurface(profileName,
                                        alignId, surfId, layerId, styleId, labelStyleId),
                                        OpenMode.ForWrite) as Profile;

                                    // Switching the copy to Static stops it from following the
                                    // surface, so the shifted elevations set below stay as
                                    // written.
                                    pNew.UpdateMode = ProfileUpdateType.Static;

                                    ProgressMeter pMeter = new ProgressMeter();
                                    pMeter.Start(string.Format(MessageStrings.MessageProfileNameProgressText, progressText, pro.Name));
                                    // The meter limit is the PVI count, and the loop ticks once
                                    // per PVI.
                                    pMeter.SetLimit(pNew.PVIs.Count());

                                    double raisedElev = Double.NaN;
                                    foreach (ProfilePVI pvi in pNew.PVIs)
                                    {
                                        pMeter.MeterProgress();
                                        // Every PVI moves by the same offset, so the profile keeps
                                        // its shape; for example, a PVI at 100.00 with offset −2.5
                                        // ends at 97.50.
                                        raisedElev = pvi.Elevation + offset;
                                        pvi.Elevation = raisedElev;
                                    }

                                    pMeter.Stop();

                                    pNew.StyleId = styleId;
                                }

                                return;
                            }
                            else
                            {
                                Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSelectedProfileNotDynamic);
                            }
                        }
                        else
                        {
                            Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSelectedProfileNotFromSurface);
                        }
                    }
                    else
                    {
                        Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNothingSelected);
                        break;
                    }
                }
            }
        }

        [CommandMethod("MELMEVEX_ExportExtendStepOffStyles")]
        public static void ExportExtendStepOffStylesCommand()
        {
            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                // The save dialog opens in the folder of the active drawing, taken from the
                // document's file name.
                string initialDirectory = Path.GetDirectoryName(Classes.AutoCAD.Active.Document.Name);

                SaveFileDialog sfDialog = new SaveFileDialog();
                sfDialog.Title = UIStrings.WindowTitleExportSurfaceLabelFile;
                sfDialog.InitialDirectory = initialDirectory;
                sfDialog.Filter = UIStrings.FileSelectionFilterXMLFiles;
                sfDialog.FilterIndex = 2;
                // The suggested file name; the user can change it in the dialog.
                sfDialog.FileName = "ExportFLExtendedOffsets.xml";
                if (sfDialog.ShowDialog() == DialogResult.OK)
                {
                    string sfFilePath = sfDialog.FileName;
                    // An existing file triggers a command-line Yes/No prompt with No as the
                    // default, so answering No or any non-OK prompt status cancels the export.
                    if (File.Exists(sfFilePath))
                    {
                        PromptKeywordOptions pKeyWordOpts = new PromptKeywordOptions(Environment.NewLine +
                            $"File already exists. Do you want to overwrite it?");
                        pKeyWordOpts.Keywords.Add("Yes");
                        pKeyWordOpts.Keywords.Add("No");
                        pKeyWordOpts.Keywords.Default = "No";
                        PromptResult pKeyWordRes = Classes.AutoCAD.Active.Editor.GetKeywords(pKeyWordOpts);

                        if (pKeyWordRes.Status != PromptStatus.OK || pKeyWordRes.StringResult == "No")
                        {
                            Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + "Export cancelled.");
                            return;
                        }
                    }

                    Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + "Exporting Extended Feature Line Offset Styles.");

                    // The export runs only when the writability check on the chosen path passes.
                    // The success message appears only when ExportAsXML returns true; otherwise
                    // the command ends with no further message.
                    if (Utility.IsDirectoryWritable(sfFilePath))
                    {
                        if (StylesCollections.ExtendedFeatureLineOffsetsCollection.ExportAsXML(sfFilePath))
                        {
                            Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + "File exported.");
                        }
                    }
                }
            }
        }
        #endregion
    }
}

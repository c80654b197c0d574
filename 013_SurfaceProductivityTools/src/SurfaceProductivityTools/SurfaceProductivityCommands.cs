/*
 * Registers AutoCAD Civil 3D commands that restyle surface labels and their derived profiles and
 * sections, copy a dynamic surface profile to a static one shifted up or down by a fixed amount,
 * export extended feature line offset styles to XML, show an About box, and launch external
 * license utilities. The static fields hold application-wide state that every command reads. The
 * restyle, profile-copy and export commands return before doing anything when `GetLicense` fails.
 * The three launcher commands only check whether the license is a network license, and the About
 * command does no license check. Database changes run inside a single committed transaction, and
 * counts or status lines are written to the command line afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using CysaVia;
using BridaLor;
using BridaLor.ViewModels;
using CalviVex.Localization;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Classes = SolsaTix.Classes;
using DBObject = Autodesk.AutoCAD.DatabaseServices.DBObject;
using Entity = Autodesk.Civil.DatabaseServices.Entity;
using Globals = CalviVex.Modules.Globals;
using Label = Autodesk.Civil.DatabaseServices.Label;
using Modules = SolsaTix.Modules;
using RibbonTab = Autodesk.Windows.RibbonTab;
using Section = Autodesk.Civil.DatabaseServices.Section;
using Surface = Autodesk.Civil.DatabaseServices.Surface;

namespace SurfaceProductivityTools;
public partial class SurfaceProductivityCommands : IExtensionApplication
{
	/// <summary>
	/// Shared application data; its `appData` member is passed by reference to `GetLicense`, so the
	/// license call can update it, and the launcher commands read `IsNetworkLicense` from it.
	/// </summary>
	public static SurfaceProductivityToolsApp appDataObject;

	/// <summary>
	/// Common application information handed to the About dialog.
	/// </summary>
	public static Objects.AppCommon appCommon;

	public static Settings.SettingsCollection settingsCollection;

	public static Settings.SettingsStartup settingsRibbon;

	private static RibbonTab melmevexSurfRibbonTab;

	/// <summary>
	/// `CommandFlags.Session` makes the command run in the application context rather than a
	/// document context, so the modal About window can open without a document lock.
	/// </summary>
	[CommandMethod("MELMEVEX_SptAbout", CommandFlags.Session)]
	public static void AboutCommand()
	{
		Application.ShowModalWindow(Application.MainWindow.Handle, DialogHelper.AboutDialog(appCommon));
	}

	[CommandMethod("MELMEVEX_SptAssociatedStyles")]
	public static void AssociatedStylesCommand()
	{
		// The license check comes first so an unlicensed session never opens the dialog or touches
		// the drawing.
		if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
		{
			return;
		}
		Globals.Application.Logger.CreateLog();
		Dlg_Container dlg_Container = DialogHelper.AssociatedSurfaceStyles();
		Application.ShowModalWindow(Application.MainWindow.Handle, dlg_Container);
		// Work proceeds only when the dialog returned true and its view model is a
		// `VmAssociatedStyles`; a cancel or a different data context ends the command with no
		// changes.
		if (!(((FrameworkElement)dlg_Container).DataContext is VmAssociatedStyles associatedStylesSettings) || !dlg_Container.DialogResult.Value)
		{
			return;
		}
		// Counters count objects, not property changes: a contour label group that gets both a
		// major and a minor style adds one to `contLabelCount`.
		int contLabelCount = 0;
		int spotLabelCount = 0;
		int slopeLabelCount = 0;
		int profileCount = 0;
		int sectionCount = 0;
		// Every lookup and edit below runs in one transaction that is committed at the end, so
		// objects are opened for read and upgraded to write only when a style is really assigned.
		Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, delegate
		{
			foreach (ObjectId surfaceId in Classes.Civil3D.Active.SurfaceIds)
			{
				Surface surface = Classes.AutoCAD.GetDBObject(surfaceId) as Surface;
				SurfaceStyle surfaceStyle = Classes.AutoCAD.GetDBObject(((Entity)surface).StyleId) as SurfaceStyle;
				// Rows are matched to a surface by its current surface style name; when several
				// rows share that name, only the first is used, and a surface with no matching row
				// is skipped entirely.
				List<VmAssociatedStyleRow> list = associatedStylesSettings.StyleRows.Where((VmAssociatedStyleRow row) => row.SurfaceStyleName == surfaceStyle.Name).ToList();
				if (list.Count <= 0)
				{
					continue;
				}
				VmAssociatedStyleRow styleRow = list[0];
				foreach (ObjectId labelGroupId in SurfaceContourLabelGroup.GetAvailableLabelGroupIds(surfaceId))
				{
					int styleChanges = 0;
					SurfaceContourLabelGroup surfaceContourLabelGroup = Classes.AutoCAD.GetDBObject(labelGroupId) as SurfaceContourLabelGroup;
					if (surfaceContourLabelGroup == null)
					{
						continue;
					}
					// An empty style name in the row means "leave this setting alone"; a name that
					// resolves to `ObjectId.Null` is also skipped silently.
					if (!string.IsNullOrEmpty(styleRow.ContourLabelMajorName))
					{
						ObjectId majorStyleId = Classes.Civil3D.LabelStyles.SurfaceLabelStyleContourId(styleRow.ContourLabelMajorName);
						if (majorStyleId != ObjectId.Null)
						{
							((DBObject)surfaceContourLabelGroup).UpgradeOpen();
							surfaceContourLabelGroup.MajorContourLabelStyleId = majorStyleId;
							styleChanges++;
						}
					}
					if (!string.IsNullOrEmpty(styleRow.ContourLabelMinorName))
					{
						ObjectId minorStyleId = Classes.Civil3D.LabelStyles.SurfaceLabelStyleContourId(styleRow.ContourLabelMinorName);
						if (minorStyleId != ObjectId.Null)
						{
							((DBObject)surfaceContourLabelGroup).UpgradeOpen();
							surfaceContourLabelGroup.MinorContourLabelStyleId = minorStyleId;
							styleChanges++;
						}
					}
					if (styleChanges > 0)
					{
						contLabelCount++;
					}
				}
				// Spot elevation labels can change their label style, their anchor marker style,
				// or both; either one is enough to count the label once.
				foreach (ObjectId elevationLabelId in SurfaceElevationLabel.GetAvailableSurfaceElevationLabelIds(surfaceId))
				{
					int labelChanges = 0;
					SurfaceElevationLabel surfaceElevationLabel = Classes.AutoCAD.GetDBObject(elevationLabelId) as SurfaceElevationLabel;
					if (surfaceElevationLabel == null)
					{
						continue;
					}
					if (!string.IsNullOrEmpty(styleRow.SpotLabelStyleName))
					{
						ObjectId spotStyleId = Classes.Civil3D.LabelStyles.SurfaceLabelStyleSpotId(styleRow.SpotLabelStyleName);
						if (spotStyleId != ObjectId.Null)
						{
							((DBObject)surfaceElevationLabel).UpgradeOpen();
							((Entity)surfaceElevationLabel).StyleId = spotStyleId;
							labelChanges++;
						}
					}
					if (!string.IsNullOrEmpty(styleRow.SpotMarkerStyleName))
					{
						ObjectId markerStyleId = Classes.Civil3D.Styles.MarkerStyleId(styleRow.SpotMarkerStyleName);
						if (markerStyleId != ObjectId.Null)
						{
							((DBObject)surfaceElevationLabel).UpgradeOpen();
							((Label)surfaceElevationLabel).AnchorMarkerStyleId = markerStyleId;
							labelChanges++;
						}
					}
					if (labelChanges > 0)
					{
						spotLabelCount++;
					}
				}
				foreach (ObjectId surfaceSlopeLabelId in SurfaceSlopeLabel.GetAvailableSurfaceSlopeLabelIds(surfaceId))
				{
					SurfaceSlopeLabel surfaceSlopeLabel = Classes.AutoCAD.GetDBObject(surfaceSlopeLabelId) as SurfaceSlopeLabel;
					if (surfaceSlopeLabel != null && !string.IsNullOrEmpty(styleRow.SlopeLabelStyleName))
					{
						ObjectId slopeStyleId = Classes.Civil3D.LabelStyles.SurfaceLabelStyleSlopeId(styleRow.SlopeLabelStyleName);
						if (slopeStyleId != ObjectId.Null)
						{
							((DBObject)surfaceSlopeLabel).UpgradeOpen();
							((Entity)surfaceSlopeLabel).StyleId = slopeStyleId;
							slopeLabelCount++;
						}
					}
				}
				// Every alignment in the drawing is searched again for each matched surface,
				// looking for objects whose data source is this surface.
				foreach (ObjectId alignmentId in Classes.Civil3D.Active.AlignmentIds)
				{
					Alignment alignment = Classes.AutoCAD.GetDBObject(alignmentId) as Alignment;
					if (alignment != null)
					{
						foreach (ObjectId profileId in alignment.GetProfileIds())
						{
							Profile profile = Classes.AutoCAD.GetDBObject(profileId) as Profile;
							// Only existing-ground (EG) profiles sampled from this surface are
							// restyled. Layout profiles and profiles from other surfaces keep
							// their styles.
							if (profile != null && profile.ProfileType == ProfileType.EG && profile.DataSourceId == surfaceId)
							{
								ObjectId profileStyleId = Classes.Civil3D.Styles.ProfileStyleId(styleRow.ProfileStyleName);
								if (profileStyleId != ObjectId.Null)
								{
									((DBObject)profile).UpgradeOpen();
									((Entity)profile).StyleId = profileStyleId;
									profileCount++;
								}
							}
						}
					}
					foreach (ObjectId sampleLineGroupId in alignment.GetSampleLineGroupIds())
					{
						SampleLineGroup sampleLineGroup = Classes.AutoCAD.GetDBObject(sampleLineGroupId) as SampleLineGroup;
						// The section style is resolved once per sample line group; when it cannot
						// be found, the group is skipped before its sources are read.
						ObjectId sectionStyleId = Classes.Civil3D.Styles.SectionStyleId(styleRow.SectionStyleName);
						if (sectionStyleId == ObjectId.Null || sampleLineGroup == null)
						{
							continue;
						}
						foreach (SectionSource sectionSource in sampleLineGroup.GetSectionSources())
						{
							// A sample line group can sample several sources, so only sections
							// whose source is this surface are restyled.
							if (sectionSource.SourceId != surfaceId)
							{
								continue;
							}
							foreach (ObjectId sectionId in sectionSource.GetSectionIds())
							{
								Section section = Classes.AutoCAD.GetDBObject(sectionId) as Section;
								if (section != null)
								{
									((DBObject)section).UpgradeOpen();
									((Entity)section).StyleId = sectionStyleId;
									sectionCount++;
								}
							}
						}
					}
				}
			}
		});
		// The five counts are reported together on separate lines after the transaction, so they
		// reflect only objects whose style was actually assigned.
		Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageAssociatedStylesContoursUpdated, contLabelCount) + Environment.NewLine + string.Format(MessageStrings.MessageAssociatedStylesSpotsUpdated, spotLabelCount) + Environment.NewLine + string.Format(MessageStrings.MessageAssociatedStylesSlopesUpdated, slopeLabelCount) + Environment.NewLine + string.Format(MessageStrings.MessageAssociatedStylesProfilesUpdated, profileCount) + Environment.NewLine + string.Format(MessageStrings.MessageAssociatedStylesSectionsUpdated, sectionCount));
	}

	[CommandMethod("MELMEVEX_SptNetworkBorrowLicense")]
	public static void BorrowCommand()
	{
		// Each launcher starts an external executable from the application's install folders when
		// the license is a network license; a missing file gives a message instead of an exception
		// from `Process.Start`.
		if (appDataObject.appData.IsNetworkLicense)
		{
			string appPath = Globals.Application.GetAppPath("Network", "MELMEVEX_NetworkBorrowLicenseUtility.exe");
			if (File.Exists(appPath))
			{
				Process.Start(appPath);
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
		// This launcher uses the same `IsNetworkLicense` gate and the same not-network message as
		// the network utilities, but reads from the "Standalone" folder.
		if (appDataObject.appData.IsNetworkLicense)
		{
			string appPath = Globals.Application.GetAppPath("Standalone", "MELMEVEX_Flexera-StandaloneHostId.exe");
			if (File.Exists(appPath))
			{
				Process.Start(appPath);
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
			string appPath = Globals.Application.GetAppPath("Network", "MELMEVEX_Flexera-NetworkWhoHas.exe");
			if (File.Exists(appPath))
			{
				Process.Start(appPath);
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
		if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
		{
			return;
		}
		Globals.Application.Logger.CreateLog();
		Point3d pickedPoint = default(Point3d);
		// The loop keeps prompting after a wrong selection, such as a non-surface profile or a
		// static one, and reports why. A null selection leaves the loop and prints the
		// nothing-selected error.
		while (true)
		{
			bool? wasClicked = false;
			ObjectId selectedId = Modules.Selections.PromptForEntityByType<Profile>(Classes.AutoCAD.Active.Editor, PromptStrings.PromptSelectDynamicSurfaceProfile, ref pickedPoint, ref wasClicked);
			if (!(selectedId != ObjectId.Null))
			{
				break;
			}
			Profile sourceProfile = Classes.AutoCAD.GetDBObject(selectedId) as Profile;
			// Only a surface (EG) profile in Dynamic update mode is accepted as the source.
			if (sourceProfile.ProfileType == ProfileType.EG)
			{
				if (sourceProfile.UpdateMode == ProfileUpdateType.Dynamic)
				{
					double zVal = Modules.Selections.PromptForDouble(Classes.AutoCAD.Active.Editor, PromptStrings.PromptEnterUnitsToRaiseLower, double.NaN);
					// A NaN result means the distance prompt did not return a value, so the
					// command ends without creating a profile.
					if (double.IsNaN(zVal))
					{
						return;
					}
					// The copy inherits the source's alignment, surface, layer and style. The
					// label set is always the first profile label set style in the drawing.
					ObjectId alignmentId = sourceProfile.AlignmentId;
					ObjectId dataSourceId = sourceProfile.DataSourceId;
					ObjectId layerId = ((Entity)sourceProfile).LayerId;
					ObjectId styleId = ((Entity)sourceProfile).StyleId;
					ObjectId labelSetStyleId = Classes.Civil3D.LabelStyles.LabelSetStyles.ProfileLabelSetStyles()[0];
					Dlg_Container styleDialog = DialogHelper.SelectStyles(PromptStrings.PromptSelectProfileStyle, Classes.Civil3D.Styles.ProfileStyleNames(), false);
					Application.ShowModalWindow(Application.MainWindow.Handle, styleDialog);
					// The style picker is optional; if it is cancelled or nothing is chosen, the
					// source profile's style is kept.
					if (styleDialog.DialogResult.Value && ((FrameworkElement)styleDialog).DataContext is VmEntitySelector vmEntitySelector && !string.IsNullOrEmpty(vmEntitySelector.SelectedEntityName))
					{
						styleId = Classes.Civil3D.Styles.ProfileStyleId(vmEntitySelector.SelectedEntityName);
					}
					string changeText = "";
					string progressPrefix = "";
					// The amount text is the number followed by the drawing's insert units; for
					// example, zVal 1.5 gives "1.5" plus the unit text, and the "raised" wording.
					string amountText = zVal + Classes.AutoCAD.InsertUnits();
					// A zero shift uses the "none" wording, drops the amount from the name and
					// leaves the progress prefix empty. A negative shift uses the "lowered"
					// wording.
					if (zVal == 0.0)
					{
						changeText = MessageStrings.MessageRaiseLowerNone;
						amountText = "";
					}
					else if (zVal > 0.0)
					{
						changeText = MessageStrings.MessageRaisedProfile;
						progressPrefix = MessageStrings.MessageRaisingProfile + " ";
					}
					else
					{
						changeText = MessageStrings.MessageLoweredProfile;
						progressPrefix = MessageStrings.MessageLoweringProfile + " ";
					}
					string profileName = ((Entity)sourceProfile).Name + " " + string.Format(MessageStrings.MessageProfileCopySuffix, changeText, amountText);
					int count = 0;
					// `count` comes back by reference from the name check. With count 3, the
					// proposed name gets " (2)" appended and the prompt default becomes that name
					// plus " (3)". Any non-OK reply keeps the proposed name.
					if (Classes.Civil3D.Profile.DoesProfileNameExist(profileName, ref count))
					{
						if (count > 1)
						{
							profileName += $" ({count - 1})";
						}
						PromptStringOptions nameOptions = new PromptStringOptions(Environment.NewLine + string.Format(MessageStrings.MessageProfileNameExists, profileName) + Environment.NewLine + PromptStrings.PromptEnterProfileName);
						nameOptions.DefaultValue = profileName + $" ({count})";
						PromptResult nameResult = Classes.AutoCAD.Active.Editor.GetString(nameOptions);
						if (nameResult.Status == PromptStatus.OK)
						{
							profileName = nameResult.StringResult;
						}
					}
					// `CreateFromSurface` builds a new surface profile. Setting it to Static
					// detaches it from the surface, so the shifted PVI elevations are not rebuilt
					// from the surface.
					Profile newProfile = Classes.AutoCAD.GetDBObject(Profile.CreateFromSurface(profileName, alignmentId, dataSourceId, layerId, styleId, labelSetStyleId), OpenMode.ForWrite) as Profile;
					newProfile.UpdateMode = ProfileUpdateType.Static;
					ProgressMeter progressMeter = new ProgressMeter();
					progressMeter.Start(string.Format(MessageStrings.MessageProfileNameProgressText, progressPrefix, ((Entity)sourceProfile).Name));
					// The meter limit equals the number of PVIs, and each one is advanced by one
					// step as its elevation is shifted by zVal; for example, 102.0 with zVal -0.5
					// becomes 101.5.
					progressMeter.SetLimit(((IEnumerable<ProfilePVI>)newProfile.PVIs).Count());
					double elevation = double.NaN;
					foreach (ProfilePVI pVI in newProfile.PVIs)
					{
						progressMeter.MeterProgress();
						elevation = pVI.Elevation + zVal;
						pVI.Elevation = elevation;
					}
					// The meter is stopped before the chosen style is applied to the new profile;
					// the command then returns, so one successful copy ends the loop.
					progressMeter.Stop();
					((Entity)newProfile).StyleId = styleId;
					return;
				}
				Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSelectedProfileNotDynamic);
			}
			else
			{
				Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSelectedProfileNotFromSurface);
			}
		}
		Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNothingSelected);
	}

	[CommandMethod("MELMEVEX_ExportExtendStepOffStyles")]
	public static void ExportExtendStepOffStylesCommand()
	{
		// Export requires a license, starts in the drawing's folder, and proposes a fixed default
		// file name.
		if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
		{
			return;
		}
		string directoryName = Path.GetDirectoryName(Classes.AutoCAD.Active.Document.Name);
		SaveFileDialog saveFileDialog = new SaveFileDialog();
		saveFileDialog.Title = UIStrings.WindowTitleExportSurfaceLabelFile;
		saveFileDialog.InitialDirectory = directoryName;
		saveFileDialog.Filter = UIStrings.FileSelectionFilterXMLFiles;
		// `FilterIndex` is 1-based and selects the second entry of the localized filter string as
		// the initial choice.
		saveFileDialog.FilterIndex = 2;
		saveFileDialog.FileName = "ExportFLExtendedOffsets.xml";
		if (saveFileDialog.ShowDialog() != DialogResult.OK)
		{
			return;
		}
		string fileName = saveFileDialog.FileName;
		// For an existing file, the overwrite prompt defaults to "No", and any non-OK status
		// cancels the export the same way as answering "No".
		if (File.Exists(fileName))
		{
			PromptKeywordOptions overwriteOptions = new PromptKeywordOptions(Environment.NewLine + "File already exists. Do you want to overwrite it?");
			((PromptOptions)overwriteOptions).Keywords.Add("Yes");
			((PromptOptions)overwriteOptions).Keywords.Add("No");
			((PromptOptions)overwriteOptions).Keywords.Default = "No";
			PromptResult keywords = Classes.AutoCAD.Active.Editor.GetKeywords(overwriteOptions);
			if (keywords.Status != PromptStatus.OK || keywords.StringResult == "No")
			{
				Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + "Export cancelled.");
				return;
			}
		}
		Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + "Exporting Extended Feature Line Offset Styles.");
		// The XML is written only if the target location passes the writability check. The success
		// message appears only when `ExportAsXML` returns true; a failure prints nothing further.
		if (Utility.IsDirectoryWritable(fileName) && StylesCollections.ExtendedFeatureLineOffsetsCollection.ExportAsXML(fileName))
		{
			Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + "File exported.");
		}
	}
}

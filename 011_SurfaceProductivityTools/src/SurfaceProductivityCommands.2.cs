/*
 * Registers licensed Civil 3D commands that export profile views, surface labels and surface
 * statistics label styles, plus a feature line extend/trim command. Each command first asks
 * FlexAppProgram.GetLicense for a licence and returns quietly if it is refused. The label export
 * loops on a command-line keyword prompt: help or a cancelled dialog sends it back to the prompt,
 * while the Reference and Selection modes fill one shared label container that is then written to
 * an XML file chosen in a save dialog. The profile view export loads its settings, runs the
 * exporter and then saves the settings again, so values present after a run carry over to the next
 * one.
 */
#pragma warning disable RCS1163, IDE0060, RCS1213, CL0001

using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_Attributes.Attributes;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using SolsaTix.Classes;
using SolsaTix.Modules;
using SolsaTix.Objects;
using SolsaTix.Objects.Labels;
using BridaLor.Modules;
using BridaLor.ViewModels;
using BridaLor.Views;
using Settings;
using Application = CalviVex.Modules.Globals.Application;
using FlexAppProgram = CalviVex.Modules.Globals.FlexAppProgram;
using Localization = CalviVex.Localization;

namespace SurfaceProductivityTools {
	/// <summary>
	/// Main Surface Productivity Tools commands class.
	/// </summary>
	public partial class SurfaceProductivityCommands : IExtensionApplication {
		/// <summary>
		/// Command for the .NET tool that exports a profile view to a selected format. [final version].
		/// </summary>
		[CommandMethod("MELMEVEX_SptExportProfileViews")]
		public static void ExportProfileViewsToDxfCommand() {
			// appData is passed by ref, so GetLicense can update the shared application data
			// before anything else reads it.
			if (!FlexAppProgram.GetLicense(ref appDataObject.appData)) {
				return;
			}

			Application.Logger.CreateLog();

			// GetSettingsByType is cast with "as", so a missing entry or one of another type gives
			// null, and fresh default settings are used in its place.
			var settings = appDataObject.ReadSettings();
			SettingsExportProfileViewsToDxf exportSettings = settings.GetSettingsByType(typeof(SettingsExportProfileViewsToDxf)) as SettingsExportProfileViewsToDxf;

			if (exportSettings is null) {
				exportSettings = new SettingsExportProfileViewsToDxf();
			}

			// Profile views are checked before profiles, and each missing kind has its own exit
			// message; nothing is exported unless both counts are above zero.
			if (Civil3D.ProfileViewNames().Count > 0) {
				if (Civil3D.ProfileNames().Count > 0) {
					ExportProfileViewToDxf.Execute(appDataObject.appData.AppName, exportSettings);
					// The settings object goes back into the collection and is saved only after
					// Execute has used it, so whatever values it holds after the export persist.
					settings.ReplaceSettings(exportSettings);
					GenSettingsFunctions.SaveSettings(appDataObject.appData, settings);
				} else {
					AutoCAD.Active.WriteMessage(Environment.NewLine + Localization.ErrorMessages.ErrorNoProfileInDrawingExitCommand);
				}
			} else {
				AutoCAD.Active.WriteMessage(Environment.NewLine + Localization.ErrorMessages.ErrorNoProfileViewsInDrawingExitCommand);
			}
		}

		/// <summary>
		/// Command for the .Net tool that exports surface labels and their associated styles.
		/// </summary>
		[CommandMethod("MELMEVEX_SptExportLabels")]
		public static void ExportSurfaceLabelsCommand() {
			if (!FlexAppProgram.GetLicense(ref appDataObject.appData)) {
				return;
			}

			// The log is kept so that, if writing the file fails, its last entry can be shown as
			// detail in the error box.
			ILog log = Application.Logger.CreateLog();

			// This flag is never changed in this method; it is handed to the view model and
			// decides which surfaces' labels are gathered.
			bool includeXRefSurfaces = true;

			if (Civil3D.Surfaces(true).Count > 0) {
				ObjectIdCollection selectionIds;
				ZaldeRia.Objects.SurfaceLabels labelsToExport = new ZaldeRia.Objects.SurfaceLabels();

				// continue re-shows the keyword prompt (after help, or after the dialog is closed
				// without OK); break ends the command; the return statements leave it at once.
				while (true) {
					PromptKeywordOptions pKeyOpts = new PromptKeywordOptions(Environment.NewLine + Localization.PromptStrings.PromptExportLabelMode + ": ");
					pKeyOpts.Keywords.Add(Localization.Keywords.KeywordReference);
					pKeyOpts.Keywords.Add(Localization.Keywords.KeywordSelection);
					pKeyOpts.Keywords.Add(Localization.Keywords.KeywordHelp);
					pKeyOpts.Keywords.Default = Localization.Keywords.KeywordReference;
					pKeyOpts.AllowNone = false;

					PromptResult result = AutoCAD.Active.Editor.GetKeywords(pKeyOpts);

					if (result.Status == PromptStatus.Keyword) {
						if (result.StringResult == Localization.Keywords.KeywordReference) {
							// Surfaces(false) and Surfaces(true) differ only in their argument;
							// removing each surface of the first from the second leaves only the
							// extra ones. For example, true gives A, B, X and false gives A, B, so
							// XRefSurfaces ends as X.
							VmExportSurfaceLabels viewModel = new VmExportSurfaceLabels {
								Surfaces = Civil3D.Surfaces(false)
							};
							viewModel.IncludeXRefSurfaces = includeXRefSurfaces;
							viewModel.XRefSurfaces = Civil3D.Surfaces(true);

							foreach (ISurface surface in viewModel.Surfaces) {
								viewModel.XRefSurfaces.Remove(surface);
							}

							// Labels from every surface returned are appended into three flat
							// lists, which the dialog then shows side by side.
							foreach (ISurface surface in Civil3D.Surfaces(includeXRefSurfaces)) {
								if (surface is not null) {
									foreach (ISurfaceContourLabelGroup label in surface.ContourLabelGroups) {
										viewModel.ContourLabelList.Add(label);
									}

									foreach (ISurfaceElevationLabel label in surface.ElevationLabels) {
										viewModel.ElevationLabelList.Add(label);
									}

									foreach (ISurfaceSlopeLabel label in surface.SlopeLabels) {
										viewModel.SlopeLabelList.Add(label);
									}

									// These are set again on every pass, but always to element 0,
									// so each default style ends up as the first label collected
									// across all surfaces.
									if (viewModel.ElevationLabelList.Count > 0) {
										viewModel.SelectedSpotElevationStyle = viewModel.ElevationLabelList[0].Name;
									}

									if (viewModel.SlopeLabelList.Count > 0) {
										viewModel.SelectedSlopeStyle = viewModel.SlopeLabelList[0].Name;
									}

									if (viewModel.ContourLabelList.Count > 0) {
										viewModel.SelectedContourStyle = viewModel.ContourLabelList[0].Name;
									}
								}
							}

							// The single & evaluates all three counts. If every list is empty, the
							// whole command ends instead of re-prompting.
							if ((viewModel.ContourLabelList.Count == 0) & (viewModel.ElevationLabelList.Count == 0) & (viewModel.SlopeLabelList.Count == 0)) {
								AutoCAD.Active.WriteMessage(Environment.NewLine + Localization.ErrorMessages.ErrorNoLabelsInDrawingToExport);

								return;
							}

							ucExportSurfaceLabels view = new ucExportSurfaceLabels {
								DataContext = viewModel
							};
							MELMEVEX_AppCoreResources.UI.Dlg_Container window = new MELMEVEX_AppCoreResources.UI.Dlg_Container(view);

							// ShowModalWindow returns a nullable bool, so both false and null
							// count as a cancel and lead back to the keyword prompt.
							if (Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, window, true) != true) {
								continue;
							}

							// For each chosen style, matching labels are collected. With no
							// surfaces selected, every match is taken; otherwise only labels whose
							// Owner equals one of the selected surfaces are taken.
							if (viewModel.SelectedStyles.Count > 0) {
								foreach (ILabelBase style in viewModel.SelectedStyles) {
									if (style is ISurfaceElevationLabel) {
										foreach (ISurfaceElevationLabel label in viewModel.ElevationLabelList) {
											if (label.Equals(style)) {
												if (viewModel.SelectedSurfaces.Count == 0) {
													labelsToExport.SurfaceElevationLabels.Add((SurfaceElevationLabel)label);
												} else {
													foreach (ISurface surface in viewModel.SelectedSurfaces) {
														if (surface.Equals(label.Owner)) {
															labelsToExport.SurfaceElevationLabels.Add((SurfaceElevationLabel)label);
														}
													}
												}
											}
										}
									} else if (style is ISurfaceSlopeLabel) {
										foreach (ISurfaceSlopeLabel label in viewModel.SlopeLabelList) {
											if (label.Equals(style)) {
												if (viewModel.SelectedSurfaces.Count == 0) {
													labelsToExport.SurfaceSlopeLabels.Add((SurfaceSlopeLabel)label);
												} else {
													foreach (ISurface surface in viewModel.SelectedSurfaces) {
														if (surface.Equals(label.Owner)) {
															labelsToExport.SurfaceSlopeLabels.Add((SurfaceSlopeLabel)label);
														}
													}
												}
											}
										}
									} else if (style is ISurfaceContourLabelGroup styleGroup) {
										foreach (ISurfaceContourLabelGroup label in viewModel.ContourLabelList) {
											// Contour groups are matched by comparing their
											// visibility flags and major, minor and user styles
											// rather than by Equals, so every group with the same
											// combination is collected, not just the chosen one.
											if ((label.MajorIsVisible == styleGroup.MajorIsVisible) & label.MajorStyle.Equals(styleGroup.MajorStyle) & (label.MinorIsVisible == styleGroup.MinorIsVisible) & label.MinorStyle.Equals(styleGroup.MinorStyle) & label.UserStyle.Equals(styleGroup.UserStyle) & (label.UserIsVisible == styleGroup.UserIsVisible)) {
												if (viewModel.SelectedSurfaces.Count == 0) {
													labelsToExport.SurfaceContourLabelsGroup.Add((SurfaceContourLabelGroup)label);
												} else {
													foreach (ISurface surface in viewModel.SelectedSurfaces)
														if (surface.Equals(label.Owner)) {
															labelsToExport.SurfaceContourLabelsGroup.Add((SurfaceContourLabelGroup)label);
														}
												}
											}
										}
									}
								}
							} else {
								AutoCAD.Active.WriteMessage(Environment.NewLine + Localization.MessageStrings.MessageNoLabelsSelectedToExport);

								return;
							}
						} else if (result.StringResult == Localization.Keywords.KeywordSelection) {
							// The selection is limited to the three Civil 3D label types. The
							// second prompt text is used when removing objects from the selection.
							selectionIds = Selections.PromptForEntitiesByTypes(AutoCAD.Active.Editor, Localization.PromptStrings.PromptSelectLabelsToExport + " ", new System.Collections.Generic.List<Type> { typeof(Autodesk.Civil.DatabaseServices.SurfaceElevationLabel), typeof(Autodesk.Civil.DatabaseServices.SurfaceSlopeLabel), typeof(Autodesk.Civil.DatabaseServices.SurfaceContourLabelGroup) }, out bool? returnValue, Localization.PromptStrings.PromptRemoveLabelsFromSelection + " ");

							if (selectionIds.Count > 0) {
								// Each id is wrapped inside one committed transaction. ObjectClass
								// is compared with the exact runtime class of each type, so an id
								// lands in at most one list.
								AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr => {
									foreach (ObjectId id in selectionIds) {
										if (id.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.SurfaceElevationLabel))) {
											labelsToExport.SurfaceElevationLabels.Add(new SurfaceElevationLabel(id));
										}

										if (id.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.SurfaceSlopeLabel))) {
											labelsToExport.SurfaceSlopeLabels.Add(new SurfaceSlopeLabel(id));
										}

										if (id.ObjectClass == RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.SurfaceContourLabelGroup))) {
											labelsToExport.SurfaceContourLabelsGroup.Add(new SurfaceContourLabelGroup(id));
										}
									}
								});
							} else {
								AutoCAD.Active.WriteMessage(Environment.NewLine + Localization.MessageStrings.MessageNoLabelsSelectedToExport);
							}
						} else if (result.StringResult == Localization.Keywords.KeywordHelp) {
							DialogHelper.ShowImportExportLabelsHelp(Localization.UIStrings.LabelExportLabelHelp);

							continue;
						}

						// Both the Reference and the Selection paths reach this point, and only a
						// non-empty container leads to the save dialog.
						if (labelsToExport.Count > 0) {
							// The dialog opens in the folder that holds the active drawing's file.
							string curDir = Path.GetDirectoryName(AutoCAD.Active.Document.Name);
							SaveFileDialog dlg = new SaveFileDialog {
								Title = Localization.UIStrings.WindowTitleExportSurfaceLabelFile,
								InitialDirectory = curDir,
								Filter = Localization.UIStrings.FileSelectionFilterXMLFiles,
								FilterIndex = 2,
								FileName = "ExportLabels.xml"
							};

							if (dlg.ShowDialog() == DialogResult.OK) {
								if (ZaldeRia.Modules.SurfaceLabels.WriteLabelFile(dlg.FileName, labelsToExport)) {
									// A count of exactly 1 picks the singular message. The count
									// and the file name are passed to it as format arguments.
									string message = String.Format((labelsToExport.Count == 1) ? Localization.MessageStrings.MessageExportLabelSingleOutput : Localization.MessageStrings.MessageExportLabelMultipleOutput, labelsToExport.Count, dlg.FileName);
									UiUtility.ShowMessageBoxInfo(Localization.MessageStrings.MessageExportLabelComplete, message);
								} else {
									// When the log has no entries, an empty string is passed as
									// the detail text.
									UiUtility.ShowMessageBoxError(Localization.ErrorMessages.ErrorWritingExportFile, String.Format(Localization.ErrorMessages.ErrorWritingFileWithName, dlg.FileName), log.LogData.Count > 0 ? log.Last.Contents : "");
								}
							}
						} else {
							AutoCAD.Active.WriteMessage(Environment.NewLine + Localization.MessageStrings.MessageNoLabelsSelectedToExport);
						}

						// Any keyword path that reaches here ends the loop, whether or not a file
						// was written.
						break;
					} else {
						// A status other than Keyword, such as a cancelled prompt, ends the
						// command without exporting.
						break;
					}
				}
			} else {
				AutoCAD.Active.WriteMessage(Environment.NewLine + Localization.ErrorMessages.ErrorNoSurfacesInDrawingExitCommand);
			}
		}

		/// <summary>
		/// Command for the .Net tool that exports a surface statistics styles.
		/// </summary>
		[CommandMethod("MELMEVEX_ExportSurfaceStatisticsStyles")]
		public static void ExportSurfaceStatisticsStylesCommand() {
			if (!FlexAppProgram.GetLicense(ref appDataObject.appData)) {
				return;
			}

			// Retrieve the current directory of the drawing
			string curDir = Path.GetDirectoryName(AutoCAD.Active.Document.Name);

			// Initialize the SaveFileDialog
			SaveFileDialog dlg = new SaveFileDialog {
				Title = Localization.UIStrings.WindowTitleExportSurfaceLabelFile,
				InitialDirectory = curDir,
				Filter = Localization.UIStrings.FileSelectionFilterXMLFiles,
				FilterIndex = 2,
				FileName = "ExportSurfStatLabels.xml" // Default filename
			};

			// Show the dialog and check if the user clicked OK
			if (dlg.ShowDialog() == DialogResult.OK) {
				// Unlike the label export, this command has no drawing checks: the path is chosen
				// first and the styles are read only when exporting.
				string exportPath = dlg.FileName;

				// Check if the file already exists
				if (File.Exists(exportPath)) {
					// The overwrite question is asked on the command line, not in a dialog, and
					// its default keyword is No.
					PromptKeywordOptions pKeyOpts = new PromptKeywordOptions(Environment.NewLine + "File already exists. Do you want to overwrite it?");
					pKeyOpts.Keywords.Add("Yes");
					pKeyOpts.Keywords.Add("No");
					pKeyOpts.Keywords.Default = "No";

					PromptResult promptResult = AutoCAD.Active.Editor.GetKeywords(pKeyOpts);
					// Any outcome other than choosing the Yes keyword cancels the command, leaving
					// the existing file untouched.
					if (promptResult.Status != PromptStatus.Keyword || promptResult.StringResult == "No") {
						AutoCAD.Active.WriteMessage(Environment.NewLine + "Export cancelled.");
						return; // User chose not to overwrite or cancelled the prompt
					}
				}

				// Proceed with exporting the styles to the specified path
				AutoCAD.Active.WriteMessage(Environment.NewLine + "Exporting Surface Statistics Label Styles.");
				// && short-circuits, so the export is attempted only when the writability check on
				// the chosen path passes. When either step fails, nothing further is printed.
				if (Utility.IsDirectoryWritable(exportPath) && CysaVia.StylesCollections.SurfaceStatisticLabels.ExportAsXML(exportPath)) {
					AutoCAD.Active.WriteMessage(Environment.NewLine + "File exported.");
				}
			}
		}

		/// <summary>
		/// Command for the .Net tool that extends or trims a feature line to a surface.
		/// </summary>
		[CommandMethod("MELMEVEX_SptExtendTrimFeatureLineToSurface")]
		public void ExtendTrimFeatureLineToSurfaceCommand() {
			if (!FlexAppProgram.GetLicense(ref appDataObject.appData)) {
				return;
			}

			// The log is created even though this command keeps no reference to it.
			Application.Logger.CreateLog();

			// An empty surface list only prints the exit message; in neither case does the command
			// go further.
			if (Civil3D.Active.SurfaceIds.Count <= 0) {
				AutoCAD.Active.WriteMessage(Environment.NewLine + Localization.ErrorMessages.ErrorNoSurfacesInDrawingExitCommand);
			}
		}
	}
}

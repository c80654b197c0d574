/*
 * Moves one kind of surface analysis at a time between Civil 3D surfaces and plain text files.
 * Export takes a single surface, checks that it carries analysis of the requested type, asks for a
 * save path, and writes a header line followed by one line per analysis entry, each taken from the
 * entry's ToString. Import reads such a file back and uses the header line to decide which entry
 * class parses each data line. It rejects files whose entries differ from the requested type, may
 * switch or edit surface styles so the analysis is visible, and then replaces each chosen
 * surface's data of that type. The localized header strings tie the two directions together, and a
 * separate routine writes a copy of a file with its colors mirrored from last to first.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.DatabaseServices;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;
using SolsaTix.Modules;
using SolsaTix.Objects;
using BridaLor;
using BridaLor.Views;
using BridaLor.ViewModels;
using CalviVex.Localization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELMEVEX_AppCoreResources.UI;
using MELMEVEX_AppCoreResources.Core;
using System.Windows.Forms;
using static CalviVex.Constants.CoreConstants;
using Autodesk.Civil.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Surface = SolsaTix.Objects.Surface;

namespace ZaldeRia.Modules
{
	/// <summary>
	/// Every member is static, and the file prompts and commands work from the active document
	/// given by the AutoCAD and Civil3D helpers.
	/// </summary>
	internal static class SurfaceAnalysis
	{
		/// <summary>
		/// Extension without a dot; the prompts and InvertAnalysisFile join it with ".", so a
		/// default name such as C3DSurfaceSlopeAnalysis becomes C3DSurfaceSlopeAnalysis.anl. The
		/// field is not read-only, so assigning it changes every file name built afterwards.
		/// </summary>
		internal static string analysisExtension = "anl";

		/// <summary>
		/// Shows an open-file dialog in the drawing's folder and returns the chosen path, or an
		/// empty string when the user cancels. A non-empty default name is put into the dialog with
		/// the analysis extension added; an empty default leaves the name box blank.
		/// </summary>
		internal static string PromptForAnalysisFileForRead(string defaultFileName = "")
		{
			// Stays empty unless the dialog returns OK, and callers treat empty as no file chosen.
			string result = "";

			string dwgName = System.IO.Path.GetFullPath(AutoCAD.Active.Document.Name);
			String dwgFile = System.IO.Path.GetFileName(dwgName);
			// Removing the file name from the full path leaves the folder with its trailing
			// separator, which becomes the dialog's start folder.
			dwgName = dwgName.Replace(dwgFile, "");
			// Browse for a file
			OpenFileDialog dwgDialog = new OpenFileDialog();
			dwgDialog.Title = "";
			dwgDialog.InitialDirectory = dwgName;
			if (defaultFileName.Length > 0)
			{
				dwgName = System.IO.Path.Combine(dwgName, defaultFileName);
				dwgDialog.FileName = defaultFileName + "." + analysisExtension;
			}
			dwgDialog.Filter = UIStrings.FileDialogFilterAnalysisFile;
			// FilterIndex is one-based, so 2 preselects the second pattern pair in the localized
			// filter string.
			dwgDialog.FilterIndex = 2;
			// RestoreDirectory puts the process's current directory back after the dialog closes,
			// so browsing elsewhere does not change later relative paths.
			dwgDialog.RestoreDirectory = true;
			if (dwgDialog.ShowDialog() == DialogResult.OK)
			{
				result = dwgDialog.FileName;
			}

			return result;
		}

		/// <summary>
		/// Save-dialog counterpart of the read prompt; the default name is always placed in the
		/// dialog here, so callers pass the per-type name from GetDefaultAnalysisFilename. Returns
		/// an empty string on cancel.
		/// </summary>
		internal static string PromptForAnalysisFileForWrite(string defaultFileName)
		{
			string result = "";

			string dwgName = System.IO.Path.GetFullPath(AutoCAD.Active.Document.Name);
			dwgName = dwgName.Replace(System.IO.Path.GetFileName(dwgName), "");
			// Browse for a file
			SaveFileDialog dwgDialog = new SaveFileDialog();
			dwgDialog.Title = "";
			dwgDialog.InitialDirectory = dwgName;
			dwgName = System.IO.Path.Combine(dwgName, defaultFileName);
			dwgDialog.Filter = UIStrings.FileDialogFilterAnalysisFile;
			dwgDialog.FilterIndex = 2;
			dwgDialog.FileName = defaultFileName + "." + analysisExtension;

			if (dwgDialog.ShowDialog() == DialogResult.OK)
			{
				result = dwgDialog.FileName;
			}

			return result;
		}

		/// <summary>
		/// Writes the header text as the first line, then each entry's ToString on its own line in
		/// list order. FileMode.Create replaces any existing file at the path, so an export or an
		/// inversion overwrites the file rather than appending to it.
		/// </summary>
		internal static void WriteAnalysisToFile(string path, string fileHeaderText, List<ISurfaceAnalysisData> analysisData)
		{
			StreamWriter file = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write));
			file.BaseStream.Seek(0, SeekOrigin.End);
			// The header goes first because ReadAnalysisFile takes the first line as the header
			// and picks the parser from it.
			file.Write(fileHeaderText + System.Environment.NewLine);
			foreach (ISurfaceAnalysisData analysis in analysisData)
			{
				file.WriteLine(analysis.ToString());
			}
			file.Close();
		}

		/// <summary>
		/// Exports the chosen analysis type of one surface. With no surfaces in the drawing only a
		/// message is shown. A surface without that analysis type gives a message naming the
		/// localized analysis.
		/// </summary>
		internal static void ExportAnalysis(SurfaceAnalysisType type)
		{
			List<ObjectId> surfaces = Civil3D.Surfaces();
			if (surfaces.Count > 0)
			{
				// Filled by the selection prompt through ref; together with the returned ids it
				// decides whether the surface dialog is shown or the picked entity is used.
				bool? result = false;
				// Base and derived Civil 3D surface classes, so TIN, grid and volume surfaces can
				// all be picked.
				List<Type> types = new List<Type>
				{
					typeof(Autodesk.Civil.DatabaseServices.Surface),
					typeof(TinSurface),
					typeof(GridSurface),
					typeof(GridVolumeSurface),
					typeof(TinVolumeSurface)
				};
				ObjectIdCollection ids = Selections.PromptForEntitiesByTypes(AutoCAD.Active.Editor, PromptStrings.PromptSelectSurfaceOrClick, types, ref result);
				ObjectId surfaceID = ObjectId.Null;
				if (result == true)
				{
					// An empty selection with the flag set falls back to a dialog listing the
					// drawing's surfaces by name.
					if (ids.Count == 0)
					{
						Dlg_Container container = DialogHelper.SelectSurfaces(SurfaceSelectionType.Single);
						Application.ShowModalWindow(Application.MainWindow.Handle, container, true);
						// A dialog closed without OK leaves surfaceID null.
						if (container.DialogResult == true)
						{
							VmEntitySelector vm = container.DataContext as VmEntitySelector;
							// set selection type
							vm.MultipleSelection = System.Windows.Controls.SelectionMode.Single;
							if (!string.IsNullOrEmpty(vm.SelectedEntityName))
							{
								// The surface is found again by the name chosen in the dialog; an
								// empty name leaves surfaceID null.
								surfaceID = Civil3D.SurfaceByName(vm.SelectedEntityName).ObjectId;
							}
						}
					}
				}
				else if (ids.Count > 0)
				{
					// Only the first picked entity is exported, even if several were selected.
					surfaceID = ids[0];
				}
				// A null id, from a cancelled dialog or no pick, ends the command with no message.
				if (!surfaceID.IsNull)
				{
					ISurface surface = new Surface(surfaceID);
					if (surface.SurfaceAnalysis.HasAnalysis(type))
					{
						//store output file
						string analysisOutputFilename = SurfaceAnalysis.PromptForAnalysisFileForWrite(GetDefaultAnalysisFilename(type));
						// An empty path means the save dialog was cancelled.
						if (!string.IsNullOrEmpty(analysisOutputFilename))
						{
							// The header comes from the same type as the data, so the written file
							// loads back through ReadAnalysisFile as this type.
							WriteAnalysisToFile(analysisOutputFilename, GetAnalysisFileHeader(type), surface.SurfaceAnalysis.GetAnalysisByType(type));
						}
						else
						{
							AutoCAD.Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorSurfaceAnalysisExportFileNotProvided}");
						}
					}
					else
					{
						AutoCAD.Active.WriteMessage($"{Environment.NewLine}{string.Format(ErrorMessages.ErrorSurfaceAnalysisNotApplied, GetLocalizedAnalysis(type))}");
					}
				}
			}
			else
			{
				AutoCAD.Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorNoSurfacesInDrawingExitCommand}");
			}
		}

		/// <summary>
		/// Imports one analysis type from a file onto one or more surfaces. The steps run in a
		/// fixed order: choose surfaces, choose a file, read and check it, settle styles, then
		/// clear and write data. A rejected file therefore stops the command before any style or
		/// data is touched.
		/// </summary>
		internal static void ImportAnalysis(SurfaceAnalysisType type)
		{
			List<ObjectId> surfaces = Civil3D.Surfaces();
			if (surfaces.Count > 0)
			{
				bool? result = false;
				List<Type> types = new List<Type>
				{
					typeof(Autodesk.Civil.DatabaseServices.Surface),
					typeof(TinSurface),
					typeof(GridSurface),
					typeof(GridVolumeSurface),
					typeof(TinVolumeSurface)
				};
				// Unlike export, every picked surface is kept.
				ObjectIdCollection ids = Selections.PromptForEntitiesByTypes(AutoCAD.Active.Editor, PromptStrings.PromptSelectSurfaceMultiple, types, ref result);
				if (result == true)
				{
					// With nothing picked and the flag set, the surface dialog is shown, and every
					// name it returns is looked up and added to the same id collection.
					if (ids.Count == 0)
					{					
						Dlg_Container container = DialogHelper.SelectSurfaces(SurfaceSelectionType.Single);
						Application.ShowModalWindow(Application.MainWindow.Handle, container, true);
						if (container.DialogResult == true)
						{
							VmEntitySelector vm = container.DataContext as VmEntitySelector;
							// set selection type
							vm.MultipleSelection = System.Windows.Controls.SelectionMode.Extended;
							if (vm.SelectedEntityNames.Count > 0)
							{
								foreach(string s in vm.SelectedEntityNames)
								{
									ids.Add(Civil3D.SurfaceByName(s).ObjectId);
								}
							}
						}
					}
				}
				// Reached with no ids after both the pick and the dialog, which leads to the
				// message in the else branch.
				if (ids.Count > 0)
				{
					List<ISurface> surfaceList = new List<ISurface>();
					foreach (ObjectId id in ids)
					{
						// Each id is wrapped once, and the same wrappers are used for the style
						// step and the data step below.
						surfaceList.Add(new Surface(id));
					}
					// An empty path from a cancelled dialog ends the command with no message.
					string analysisInputFilename = SurfaceAnalysis.PromptForAnalysisFileForRead(GetDefaultAnalysisFilename(type));
					if (!string.IsNullOrEmpty(analysisInputFilename))
					{
						// Checked here because ReadAnalysisFile opens the file without checking
						// that it exists.
						if (File.Exists(analysisInputFilename))
						{
							//analysis data adjustments
							List<ISurfaceAnalysisData> analysisData = ReadAnalysisFile(analysisInputFilename);
							// A file not recognized, or of another analysis type, leaves the surfaces as they are.
							if (analysisData == null || analysisData.Any(d => d.Type != type))
							{
								AutoCAD.Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorSurfaceAnalysisFileNotRecognized}");
								return;
							}

							//style adjustments
							//collect the styles of surfaces whose analysis display is off
							List<IStyle> stylesWithNoAnalysisDisplayOn = new List<IStyle>();
							// The casts to Surface hold because every item was built as Surface
							// above. Only the count of this list is used, to decide whether the
							// style dialog is needed.
							foreach (Surface s in surfaceList)
							{
								if (!SurfaceAnalysis.AnalysisDisplayStyleIsOn(s, type))
								{
									stylesWithNoAnalysisDisplayOn.Add(s.Style);
								}
							}
							ISurfaceStyle styleToUse=null;
							bool modifyCurrentStyle = false;
							// The dialog appears only when at least one chosen surface has the
							// display for this type off; if all are on, both flags keep their
							// defaults and styles are untouched.
							if (stylesWithNoAnalysisDisplayOn.Count>0)
							{
								List<ISurfaceStyle > sStyles = new List<ISurfaceStyle>();
								//get all styles 
								foreach (ISurfaceStyle style in Civil3D.Styles.SurfaceStyles())
								{
									// Only styles that already show this analysis type are
									// offered, so assigning one of them makes the imported data
									// visible without editing any style.
									if (SurfaceAnalysis.AnalysisDisplayStyleIsOn(style, type))
									{
										sStyles.Add(style);
									}
								}
								VmSurfaceStyleAnalysisError vm = new VmSurfaceStyleAnalysisError();
								BridaLor.Views.ucSurfaceStyleAnalysisError view = new ucSurfaceStyleAnalysisError();
								// With no such style, the view model keeps whatever list it starts
								// with, and SelectedStyle is not set here.
								if (sStyles.Count>0)
								{
									//offer the existing styles that have display on, the first in the list is the default
									vm.Styles.Clear();
									foreach(IStyle style in sStyles)
									{
										vm.Styles.Add(style.Name);
									}
									vm.SelectedStyle = vm.Styles[0];
								}

								view.DataContext = vm;
								Dlg_Container container = new Dlg_Container(view);
								//show the existing styles and the options to choose from
								Application.ShowModalWindow(Application.MainWindow.Handle, container, true);
								// A dialog closed without OK leaves styleToUse null and
								// modifyCurrentStyle false, so styles stay as they are and the
								// data is still imported.
								if (container.DialogResult == true)
								{
									//use selected existing style that has display on
									if (vm.SelectUseStyle)
									{
										// A chosen name that is not among the offered styles, for
										// example when no style had the display on, leaves the style.
										styleToUse = sStyles.FirstOrDefault(x => x.Name == vm.SelectedStyle);
									}
									//or leave style as is and turn the analysis display settings for this type of analysis on
									if (vm.SelectModifyCurrentStyle)
									{
										modifyCurrentStyle = true;
									}
								}
							}
							// Both options can be set at once. The new style is assigned first, so
							// TurnOnDisplayStyle then edits the style that was just assigned
							// rather than the previous one.
							foreach (Surface s in surfaceList)
							{
								//replace style on all surfaces
								if (styleToUse!=null)
								{
									s.Style = styleToUse;
								}
								//or edit the style so all surfaces are updated
								if (modifyCurrentStyle)
								{
									SurfaceAnalysis.TurnOnDisplayStyle(s.Style, type);
								}
							}

							// Data is cleared before it is applied, so the file's entries replace
							// the existing ones rather than being added to them. If
							// ReadAnalysisFile returned an empty list, the surface is left with no
							// analysis of this type.
							foreach (Surface s in surfaceList)
							{
								s.SurfaceAnalysis.ClearData(type);
								SurfaceAnalysis.ApplyAnalysisToSurface(s, analysisData, type);
							}
						}
						else
						{
							AutoCAD.Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorSurfaceAnalysisImportFileDoesNotExist}");
						}
					}
				}
				else
				{
					AutoCAD.Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorSurfaceAnalysisImportFileNotProvided}");
				}
			}
			else
			{
				AutoCAD.Active.WriteMessage($"{Environment.NewLine}{ErrorMessages.ErrorNoSurfacesInDrawingExitCommand}");
			}
		}

		/// <summary>
		/// Copies the generic entries into a list of the type-specific interface and assigns it to
		/// the matching surface analysis property. Null or empty data, and a type outside the six
		/// cases, change nothing. Every entry must implement the interface for the given type or
		/// the cast throws InvalidCastException; ImportAnalysis ensures this by rejecting files
		/// whose entry types differ.
		/// </summary>
		internal static void ApplyAnalysisToSurface(ISurface surface, List<ISurfaceAnalysisData> data, SurfaceAnalysisType type)
		{
			if (data != null)
			{
				if (data.Count > 0)
				{
					switch(type)
					{
						case SurfaceAnalysisType.Contour:
							{
								List<ISurfaceAnalysisContourData> d = new List<ISurfaceAnalysisContourData>();
								foreach (ISurfaceAnalysisData analysis in data)
								{
									d.Add((ISurfaceAnalysisContourData)analysis);
								}
								surface.SurfaceAnalysis.SurfaceAnalysisContourData = d;
							}
							break;
						case SurfaceAnalysisType.Direction:
							{
								List<ISurfaceAnalysisDirectionData> d = new List<ISurfaceAnalysisDirectionData>();
								foreach (ISurfaceAnalysisData analysis in data)
								{
									d.Add((ISurfaceAnalysisDirectionData)analysis);
								}
								surface.SurfaceAnalysis.SurfaceAnalysisDirectionData = d;
							}
						break;
						case SurfaceAnalysisType.Elevation:
							{
								List<ISurfaceAnalysisElevationData> d = new List<ISurfaceAnalysisElevationData>();
								foreach (ISurfaceAnalysisData analysis in data)
								{
									d.Add((ISurfaceAnalysisElevationData)analysis);
								}
								surface.SurfaceAnalysis.SurfaceAnalysisElevationData = d;
							}
						break;
						case SurfaceAnalysisType.SlopeArrow:
							{
								List<ISurfaceAnalysisSlopeArrowData> d = new List<ISurfaceAnalysisSlopeArrowData>();
								foreach (ISurfaceAnalysisData analysis in data)
								{
									d.Add((ISurfaceAnalysisSlopeArrowData)analysis);
								}
								surface.SurfaceAnalysis.SurfaceAnalysisSlopeArrowData = d;
							}
						break;
						case SurfaceAnalysisType.Slope:
							{
								List<ISurfaceAnalysisSlopeData> d = new List<ISurfaceAnalysisSlopeData>();
								foreach (ISurfaceAnalysisData analysis in data)
								{
									d.Add((ISurfaceAnalysisSlopeData)analysis);
								}
								surface.SurfaceAnalysis.SurfaceAnalysisSlopeData = d;
							}
						break;
						case SurfaceAnalysisType.UserContour:
							{
								List<ISurfaceAnalysisUserContourData> d = new List<ISurfaceAnalysisUserContourData>();
								foreach (ISurfaceAnalysisData analysis in data)
								{
									d.Add((ISurfaceAnalysisUserContourData)analysis);
								}
								// User contours go to the UserContours property rather than to a
								// property named after the data type.
								surface.SurfaceAnalysis.UserContours = d;
							}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Parses an analysis file. The first line is the header, lines starting with ";" directly
		/// after it are skipped, and the following lines are data up to the first empty line or the
		/// end of the file. Returns null for an empty file or an unrecognized header, and an empty
		/// list for a recognized header with no data lines. Each data line goes to the constructor
		/// of the entry class chosen by the header.
		/// </summary>
		internal static List<ISurfaceAnalysisData> ReadAnalysisFile(string fileName)
		{
			List<ISurfaceAnalysisData> result = new List<ISurfaceAnalysisData>(0);
			// read data from file
			StreamReader sr = new StreamReader(fileName);
			string headerText = sr.ReadLine();
			string line = sr.ReadLine();
			//skip comment lines
			while (line != null && line.StartsWith(";"))
			{
				line = sr.ReadLine();
			}
			//get all data and put into list of strings
			List<string> data = new List<string>();
			// The first empty line ends reading, so lines after a blank line are ignored. Example:
			// header, "a", "", "b" gives one entry, built from "a".
			while (!string.IsNullOrEmpty(line))
			{
				data.Add(line);
				line = sr.ReadLine();
			}
			sr.Close();
			//check for matching headers; an empty file has no header and gives null
			if (headerText == null)
			{
				result = null;
			}
			else if (CalviVex.Localization.MessageStrings.MessageExportSurfaceContourAnalysisHeader.Contains(headerText))
			{
				foreach(string d in data)
				{
					result.Add(new SurfaceAnalysisContourData(d));
				}
			}
			else if (CalviVex.Localization.MessageStrings.MessageExportSurfaceDirectionAnalysisHeader.Contains(headerText))
			{
				foreach (string d in data)
				{
					result.Add(new SurfaceAnalysisDirectionData(d));
				}
			}
			else if (CalviVex.Localization.MessageStrings.MessageExportSurfaceElevationAnalysisHeader.Contains(headerText))
			{
				foreach (string d in data)
				{
					result.Add(new SurfaceAnalysisElevationsData(d));
				}
			}
			else if (CalviVex.Localization.MessageStrings.MessageExportSurfaceSlopeArrowAnalysisHeader.Contains(headerText))
			{
				foreach (string d in data)
				{
					result.Add(new SurfaceAnalysisSlopeArrowData(d));
				}
			}
			else if (CalviVex.Localization.MessageStrings.MessageExportSurfaceSlopeAnalysisHeader.Contains(headerText))
			{
				foreach (string d in data)
				{
					result.Add(new SurfaceAnalysisSlopeData(d));
				}
			}
			else if (CalviVex.Localization.MessageStrings.MessageStringExportUserContourAnalysisHeader.Contains(headerText))
			{
				foreach (string d in data)
				{
					result.Add(new SurfaceAnalysisUserContourData(d));
				}
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Reads the visibility flag for the given type from the surface's current style and
		/// returns true only when it is set to true. A null flag, or a type outside the six cases,
		/// gives false. For user contours the flag read is the model visibility one.
		/// </summary>
		internal static bool AnalysisDisplayStyleIsOn(ISurface surface, SurfaceAnalysisType type)
		{
			bool result = false;
			switch (type)
			{
				case SurfaceAnalysisType.Contour:
					if(surface.Style.DisplayStyle.AnalysisContoursPlanVisibility!=null)
					{
						if((bool)surface.Style.DisplayStyle.AnalysisContoursPlanVisibility==true)
						{
							result = true;
						}
					}
					break;
				case SurfaceAnalysisType.Direction:
					if (surface.Style.DisplayStyle.AnalysisDirectionPlanVisibility != null)
					{
						if ((bool)surface.Style.DisplayStyle.AnalysisDirectionPlanVisibility == true)
						{
							result = true;
						}
					}
					break;

				case SurfaceAnalysisType.Elevation:
					if (surface.Style.DisplayStyle.AnalysisElevationsPlanVisibility != null)
					{
						if ((bool)surface.Style.DisplayStyle.AnalysisElevationsPlanVisibility == true)
						{
							result = true;
						}
					}
					break;

				case SurfaceAnalysisType.SlopeArrow:
					if (surface.Style.DisplayStyle.AnalysisSlopeArrowsPlanVisibility != null)
					{
						if ((bool)surface.Style.DisplayStyle.AnalysisSlopeArrowsPlanVisibility == true)
						{
							result = true;
						}
					}
					break;

				case SurfaceAnalysisType.Slope:
					if (surface.Style.DisplayStyle.AnalysisSlopesPlanVisibility != null)
					{
						if ((bool)surface.Style.DisplayStyle.AnalysisSlopesPlanVisibility == true)
						{
							result = true;
						}
					}
					break;

				case SurfaceAnalysisType.UserContour:
					if (surface.Style.DisplayStyle.UserContourModelVisibility != null)
					{
						if ((bool)surface.Style.DisplayStyle.UserContourModelVisibility == true)
						{
							result = true;
						}
					}
					break;
			}
			return result;
		}

		/// <summary>
		/// Same check applied directly to a style; import uses it to filter the drawing's styles
		/// into the list it offers.
		/// </summary>
		internal static bool AnalysisDisplayStyleIsOn(ISurfaceStyle surfaceStyle, SurfaceAnalysisType type)
		{
			bool result = false;
			switch (type)
			{
				case SurfaceAnalysisType.Contour:
					if (surfaceStyle.DisplayStyle.AnalysisContoursPlanVisibility != null)
					{
						if ((bool)surfaceStyle.DisplayStyle.AnalysisContoursPlanVisibility == true)
						{
							result = true;
						}
					}
					break;
				case SurfaceAnalysisType.Direction:
					if (surfaceStyle.DisplayStyle.AnalysisDirectionPlanVisibility != null)
					{
						if ((bool)surfaceStyle.DisplayStyle.AnalysisDirectionPlanVisibility == true)
						{
							result = true;
						}
					}
					break;
				case SurfaceAnalysisType.Elevation:
					if (surfaceStyle.DisplayStyle.AnalysisElevationsPlanVisibility != null)
					{
						if ((bool)surfaceStyle.DisplayStyle.AnalysisElevationsPlanVisibility == true)
						{
							result = true;
						}
					}
					break;
				case SurfaceAnalysisType.SlopeArrow:
					if (surfaceStyle.DisplayStyle.AnalysisSlopeArrowsPlanVisibility != null)
					{
						if ((bool)surfaceStyle.DisplayStyle.AnalysisSlopeArrowsPlanVisibility == true)
						{
							result = true;
						}
					}
					break;
				case SurfaceAnalysisType.Slope:
					if (surfaceStyle.DisplayStyle.AnalysisSlopesPlanVisibility != null)
					{
						if ((bool)surfaceStyle.DisplayStyle.AnalysisSlopesPlanVisibility == true)
						{
							result = true;
						}
					}
					break;
				case SurfaceAnalysisType.UserContour:
					if (surfaceStyle.DisplayStyle.UserContourModelVisibility != null)
					{
						if ((bool)surfaceStyle.DisplayStyle.UserContourModelVisibility == true)
						{
							result = true;
						}
					}
					break;
			}
			return result;
		}

		/// <summary>
		/// Base file name without extension for each type; the prompts add the extension. Any other
		/// type gives an empty string, which leaves the read dialog without a default name.
		/// </summary>
		internal static string GetDefaultAnalysisFilename(SurfaceAnalysisType type)
		{
			string result = "";
			switch(type)
			{
				case SurfaceAnalysisType.Contour:
					result = $"C3DSurfaceContourAnalysis";
					break;
				case SurfaceAnalysisType.Direction:
					result = $"C3DSurfaceDirectionAnalysis";
					break;
				case SurfaceAnalysisType.Elevation:
					result = $"C3DSurfaceElevationAnalysis";
					break;
				case SurfaceAnalysisType.SlopeArrow:
					result = $"C3DSurfaceSlopeArrowAnalysis";
					break;
				case SurfaceAnalysisType.Slope:
					result = $"C3DSurfaceSlopeAnalysis";
					break;
				case SurfaceAnalysisType.UserContour:
					result = $"C3DSurfaceUserContourAnalysis";
					break;
			}
			return result;
		}

		/// <summary>
		/// Localized first line written on export. ReadAnalysisFile compares against these same
		/// strings, so changing one changes which files import as that type.
		/// </summary>
		internal static string GetAnalysisFileHeader(SurfaceAnalysisType type)
		{
			string result = "";
			switch (type)
			{
				case SurfaceAnalysisType.Contour:
					result = CalviVex.Localization.MessageStrings.MessageExportSurfaceContourAnalysisHeader;
					break;
				case SurfaceAnalysisType.Direction:
					result = CalviVex.Localization.MessageStrings.MessageExportSurfaceDirectionAnalysisHeader;
					break;
				case SurfaceAnalysisType.Elevation:
					result = CalviVex.Localization.MessageStrings.MessageExportSurfaceElevationAnalysisHeader;
					break;
				case SurfaceAnalysisType.SlopeArrow:
					result = CalviVex.Localization.MessageStrings.MessageExportSurfaceSlopeArrowAnalysisHeader;
					break;
				case SurfaceAnalysisType.Slope:
					result = CalviVex.Localization.MessageStrings.MessageExportSurfaceSlopeAnalysisHeader;
					break;
				case SurfaceAnalysisType.UserContour:
					result = CalviVex.Localization.MessageStrings.MessageStringExportUserContourAnalysisHeader;
					break;
			}
			return result;
		}

		/// <summary>
		/// Localized analysis name inserted into the message shown when a surface lacks that
		/// analysis.
		/// </summary>
		internal static string GetLocalizedAnalysis(SurfaceAnalysisType type)
		{
			string result = "";
			switch (type)
			{
				case SurfaceAnalysisType.Contour:
					result = CalviVex.Localization.ObjectNames.AnalysisContours;
					break;
				case SurfaceAnalysisType.Direction:
					result = CalviVex.Localization.ObjectNames.AnalysisDirections;
					break;
				case SurfaceAnalysisType.Elevation:
					result = CalviVex.Localization.ObjectNames.AnalysisElevations;
					break;
				case SurfaceAnalysisType.SlopeArrow:
					result = CalviVex.Localization.ObjectNames.AnalysisSlopeArrows;
					break;
				case SurfaceAnalysisType.Slope:
					result = CalviVex.Localization.ObjectNames.AnalysisSlopes;
					break;
				case SurfaceAnalysisType.UserContour:
					result = CalviVex.Localization.ObjectNames.AnalysisUserContours;
					break;
			}
			return result;
		}

		/// <summary>
		/// Sets the flag for the given type to true on the style's display settings. Other flags
		/// keep their values, and a type outside the six cases changes nothing.
		/// </summary>
		internal static void TurnOnDisplayStyle(ISurfaceStyle surfaceStyle, SurfaceAnalysisType type)
		{
			ISurfaceDisplayStyle displayStyle = surfaceStyle.DisplayStyle;
			switch (type)
			{
				case SurfaceAnalysisType.Contour:
					displayStyle.AnalysisContoursPlanVisibility = true;
					break;
				case SurfaceAnalysisType.Direction:
					displayStyle.AnalysisDirectionPlanVisibility = true;
					break;
				case SurfaceAnalysisType.Elevation:
					displayStyle.AnalysisElevationsPlanVisibility = true;
					break;
				case SurfaceAnalysisType.SlopeArrow:
					displayStyle.AnalysisSlopeArrowsPlanVisibility = true;
					break;
				case SurfaceAnalysisType.Slope:
					displayStyle.AnalysisSlopesPlanVisibility = true;
					break;
				case SurfaceAnalysisType.UserContour:
					displayStyle.AnalysisUserContoursPlanVisibility = true;
					break;
			}
		}

		/// <summary>
		/// Writes a copy of the data with its attributes mirrored end to end and returns the new
		/// path, or an empty string if the file is missing after writing. The new file sits beside
		/// the original, named after it with a hyphen, the localized MessageInverted text and the
		/// analysis extension, and an existing file of that name is overwritten. data must hold at
		/// least one entry, since the header type is read from data[0].
		/// </summary>
		internal static string InvertAnalysisFile(string fileName, List<ISurfaceAnalysisData> data, bool invertColorsOnly)
		{
			string result = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileName), System.IO.Path.GetFileNameWithoutExtension(fileName) + "-" + CalviVex.Localization.MessageStrings.MessageInverted + "." + analysisExtension);
			//invert it
			List<ISurfaceAnalysisData> tempData = new List<ISurfaceAnalysisData>();
			SurfaceAnalysisType type = data[0].Type;
			// Entry i takes its color from entry Count-1-i, while everything else comes from entry
			// i itself. Example with three entries: entry 0 gets entry 2's color, entry 1 keeps
			// its own, and entry 2 gets entry 0's, so ranges stay in order while the color ramp is
			// reversed.
			for(int i = 0; i < data.Count; i++)
			{

				if(data[i].Type == SurfaceAnalysisType.Contour)
				{
					// The copy is built by parsing the entry's ToString into a new object, so
					// setting its members leaves the input list's entries unchanged.
					ISurfaceAnalysisContourData t = new SurfaceAnalysisContourData(data[i].ToString());
					//changing needed member variables to the opposite
					t.MajorColor = ((ISurfaceAnalysisContourData)data[data.Count - 1 - i]).MajorColor;
					t.MinorColor = ((ISurfaceAnalysisContourData)data[data.Count - 1 - i]).MinorColor;
					// With invertColorsOnly false, line weights and linetypes are mirrored as well
					// as the colors.
					if(!invertColorsOnly)
					{
						t.MinorLineWeight = ((ISurfaceAnalysisContourData)data[data.Count - 1 - i]).MinorLineWeight;
						t.MajorLineWeight = ((ISurfaceAnalysisContourData)data[data.Count - 1 - i]).MajorLineWeight;
						t.MinorLinetype = ((ISurfaceAnalysisContourData)data[data.Count - 1 - i]).MinorLinetype;
						t.MajorLinetype = ((ISurfaceAnalysisContourData)data[data.Count - 1 - i]).MajorLinetype;
					}
					tempData.Add(t);
				}
				else if(data[i].Type==SurfaceAnalysisType.Direction)
				{
					ISurfaceAnalysisDirectionData t = new SurfaceAnalysisDirectionData(data[i].ToString());
					t.ColorScheme = ((ISurfaceAnalysisDirectionData)data[data.Count - 1 - i]).ColorScheme;
					tempData.Add(t);
				}
				else if (data[i].Type == SurfaceAnalysisType.Elevation)
				{
					ISurfaceAnalysisElevationData t = new SurfaceAnalysisElevationsData(data[i].ToString());
					t.ColorScheme = ((ISurfaceAnalysisElevationData)data[data.Count - 1 - i]).ColorScheme;
					tempData.Add(t);
				}
				else if (data[i].Type == SurfaceAnalysisType.SlopeArrow)
				{
					ISurfaceAnalysisSlopeArrowData t = new SurfaceAnalysisSlopeArrowData(data[i].ToString());
					t.ColorScheme = ((ISurfaceAnalysisSlopeArrowData)data[data.Count - 1 - i]).ColorScheme;
					tempData.Add(t);
				}
				else if (data[i].Type == SurfaceAnalysisType.Slope)
				{
					ISurfaceAnalysisSlopeData t = new SurfaceAnalysisSlopeData(data[i].ToString());
					t.ColorScheme = ((ISurfaceAnalysisSlopeData)data[data.Count - 1 - i]).ColorScheme;
					tempData.Add(t);
				}
				else if(data[i].Type == SurfaceAnalysisType.UserContour)
				{
					ISurfaceAnalysisUserContourData t = new SurfaceAnalysisUserContourData(data[i].ToString());
					t.Color = ((ISurfaceAnalysisUserContourData)data[data.Count - 1 - i]).Color;
					tempData.Add(t);
				}
			}
			//write to new file
			WriteAnalysisToFile(result, GetAnalysisFileHeader(type), tempData);
			// An empty return tells the caller the file was not found after writing.
			if(File.Exists(result))
			{
				return result;
			}
			return "";
		}
	}
}

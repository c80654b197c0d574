/*
 * Moves Civil 3D surface analysis data between drawings and plain text files, and can write a copy
 * of an analysis with its colour order reversed. Export takes one picked surface, checks that it
 * has the chosen analysis, asks for a file name and writes a header line followed by one line per
 * entry. Import takes one or more surfaces, asks for a file, and may offer a style change when a
 * surface's style hides that analysis. It then reads the file back, checks that every entry
 * matches the requested type, and replaces each surface's data of that type. The header strings
 * from GetAnalysisFileHeader are the only link between writing and reading, because
 * ReadAnalysisFile picks the entry class by matching the first line against them.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;

using Microsoft.Win32;

using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;

using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Styles;

using CalviVex.Localization;

using SolsaTix.Modules;
using SolsaTix.Classes;
using SolsaTix.Objects;

using BridaLor;
using BridaLor.ViewModels;
using BridaLor.Views;

using Form = System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using CivilSurface = Autodesk.Civil.DatabaseServices.Surface;
using Surface = SolsaTix.Objects.Surface;

#endregion

namespace ZaldeRia.Modules {
  /// <summary>
  /// Holds no state besides the extension field; the prompts and commands read the active document,
  /// editor and drawing through AutoCAD.Active and Civil3D.
  /// </summary>
  internal static class SurfaceAnalysis {
    #region Fields
    /// <summary>
    /// The extension has no leading dot; the code adds the "." itself when it builds default and
    /// inverted file names, so a value with a leading dot would give two dots.
    /// </summary>
    internal static string analysisExtension = "anl";
    #endregion

    #region Internal Method
    #region Methods for importing and exporting analysis
    /// <summary>
    /// Shows an open-file dialog that starts in the active drawing's folder and returns the chosen
    /// path, or an empty string when the user cancels; ImportAnalysis reports that empty result as
    /// no file provided.
    /// </summary>
    internal static string PromptForAnalysisFileForRead(string defaultFileName = "") {
      var fileName = string.Empty;
      // Gets the drawing's folder by cutting the file name off the full path, so ...\site.dwg
      // becomes ...\ with the trailing separator kept.
      var filePath = Path.GetFullPath(AutoCAD.Active.Document.Name);
      var dwgName = Path.GetFileName(filePath);
      filePath = filePath.Replace(dwgName, "");

      var openFileDialog = new Form::OpenFileDialog {
        Title = Tokens.Msg_FileDialogTitle,
        InitialDirectory = filePath
      };

      // An empty default leaves the dialog's file name box blank; otherwise the box is filled with
      // the extension added, so C3DSurfaceSlopeAnalysis becomes C3DSurfaceSlopeAnalysis.anl.
      if (defaultFileName.Length > 0) {
        filePath = Path.Combine(filePath, defaultFileName);
        openFileDialog.FileName = defaultFileName + "." + analysisExtension;
      }

      openFileDialog.Filter = UIStrings.FileDialogFilterAnalysisFile;
      // FilterIndex is one-based in Windows Forms, so 2 preselects the second filter pair in the
      // filter string.
      openFileDialog.FilterIndex = 2;
      // RestoreDirectory puts the process's current directory back after the dialog closes.
      openFileDialog.RestoreDirectory = true;

      if (openFileDialog.ShowDialog() == Form::DialogResult.OK) {
        fileName = openFileDialog.FileName;
      }

      return fileName;
    }

    /// <summary>
    /// Uses the same folder logic as the read prompt, but the default name is required and is
    /// always filled in; it returns the chosen path, or an empty string on cancel, which
    /// ExportAnalysis reports as no file provided.
    /// </summary>
    internal static string PromptForAnalysisFileForWrite(string defaultFileName) {
      var fileName = string.Empty;
      var filePath = Path.GetFullPath(AutoCAD.Active.Document.Name);
      filePath = filePath.Replace(Path.GetFileName(filePath), "");

      var saveFileDialog = new Form::SaveFileDialog() {
        Title = Tokens.Msg_FileDialogTitle,
        InitialDirectory = filePath
      };

      filePath = Path.Combine(filePath, defaultFileName);
      saveFileDialog.Filter = UIStrings.FileDialogFilterAnalysisFile;
      saveFileDialog.FilterIndex = 2;
      saveFileDialog.FileName = defaultFileName + "." + analysisExtension;

      if (saveFileDialog.ShowDialog() == Form::DialogResult.OK) {
        fileName = saveFileDialog.FileName;
      }

      return fileName;
    }

    /// <summary>
    /// Writes the header as the first line and then one line per entry from its ToString(), in list
    /// order. ReadAnalysisFile reads this layout back and matches the first line against the known
    /// headers, so the header must be one that GetAnalysisFileHeader returns for the file to be
    /// recognised on import.
    /// </summary>
    internal static void WriteAnalysisToFile(string path, string fileHeaderText, List<ISurfaceAnalysisData> analysisData) {

      // FileMode.Create truncates an existing file or creates a new one, so the file holds only
      // what this call writes.
      var fs = new FileStream(path, FileMode.Create, FileAccess.Write);
      var writer = new StreamWriter(fs);

      // Place the writer to the end
      writer.BaseStream.Seek(0, SeekOrigin.End);

      // Write the file header
      writer.Write(fileHeaderText + Environment.NewLine);

      // Write the analysis data
      foreach (ISurfaceAnalysisData data in analysisData) {
        // An entry whose text is empty would end reading at that line in ReadAnalysisFile, and the
        // entries after it would be dropped on import.
        writer.WriteLine(data.ToString());
      }

      // Closing the stream will flush the output buffer
      writer.Close();

    }

    /// <summary>
    /// Exports one analysis type from a single surface: the first picked surface, or the one chosen
    /// in the single-selection dialog when the prompt is escaped with nothing picked. Nothing is
    /// written when the surface lacks that analysis or no file is given, and each of these cases is
    /// reported on the command line.
    /// </summary>
    internal static void ExportAnalysis(SurfaceAnalysisType type) {
      // Checked first so the selection prompt never runs in a drawing that has no surfaces.
      if (Civil3D.Surfaces().Count > 0) {
        // Types to select
        var typesToSelect = new List<Type> {
                        typeof(CivilSurface),
                        typeof(TinSurface),
                        typeof(GridSurface),
                        typeof(GridVolumeSurface),
                        typeof(TinVolumeSurface)
                    };

        // Prompt to select entities
        bool? isEscaped = false;
        // isEscaped comes back through ref and decides which of the branches below finds the
        // surface.
        var ids = Selections.PromptForEntitiesByTypes(AutoCAD.Active.Editor, PromptStrings.PromptSelectSurfaceOrClick, typesToSelect, ref isEscaped);

        var idToExport = ObjectId.Null;

        // If the prompt is escaped with surfaces already picked, idToExport stays null, so nothing
        // is exported and no message is shown.
        if (isEscaped == true) {
          // if the selection was escaped with no object selected
          if (ids.Count == 0) {
            // Open the selection window
            var container = DialogHelper.SelectSurfaces(SurfaceSelectionType.Single);
            Application.ShowModalWindow(Application.MainWindow.Handle, container, true);

            if (container.DialogResult == true) {
              // The chosen name is read from the dialog's data context, taken as VmEntitySelector.
              var vm = container.DataContext as VmEntitySelector;
              vm.MultipleSelection = SelectionMode.Single;

              if (!string.IsNullOrEmpty(vm.SelectedEntityName)) {
                // The surface is looked up by the name returned from the dialog.
                idToExport = Civil3D.SurfaceByName(vm.SelectedEntityName).ObjectId;
              }
            }
          }

        } else {
          if (ids.Count > 0) {
            // When several surfaces are picked, only the first is exported and the rest are
            // ignored.
            idToExport = ids[0];
          }
        }

        // A null id here means no surface was picked or the dialog was cancelled, and the command
        // ends without a message.
        if (!idToExport.IsNull) {
          // Extract surface information
          ISurface surfaceToExport = new Surface(idToExport);

          // The file dialog opens only when the surface has this analysis, so a missing analysis
          // never produces a file.
          if (surfaceToExport.SurfaceAnalysis.HasAnalysis(type)) {

            // Provide file name
            var filePath = PromptForAnalysisFileForWrite(GetDefaultAnalysisFilename(type));

            // Export surface analysis
            if (!string.IsNullOrEmpty(filePath)) {
              // The header comes from GetAnalysisFileHeader, which lets ReadAnalysisFile recognise
              // the type later.
              WriteAnalysisToFile(filePath, GetAnalysisFileHeader(type), surfaceToExport.SurfaceAnalysis.GetAnalysisByType(type));
            } else {
              AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSurfaceAnalysisExportFileNotProvided);
            }
          } else {
            AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(ErrorMessages.ErrorSurfaceAnalysisNotApplied, GetLocalizedAnalysis(type)));
          }
        }

      } else {
        AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoSurfacesInDrawingExitCommand);
      }
    }

    /// <summary>
    /// Reads an analysis file and applies it to one or more surfaces, replacing each surface's
    /// existing data of that type. Surfaces come from the picks, or from the multi-selection dialog
    /// when the prompt is escaped with nothing picked. If a chosen surface's style doesn't show the
    /// analysis, the user can pick another style that does or turn the display on in the current
    /// style. Surfaces and styles change only after the file has been read and its types checked.
    /// </summary>
    internal static void ImportAnalysis(SurfaceAnalysisType type) {
      if (Civil3D.Surfaces().Count > 0) {
        // Types to select
        var typesToSelect = new List<Type> {
                        typeof(CivilSurface),
                        typeof(TinSurface),
                        typeof(GridSurface),
                        typeof(GridVolumeSurface),
                        typeof(TinVolumeSurface)
                    };

        // Prompt to select entities
        bool? isEscaped = false;
        // Unlike export, escaping with surfaces already picked keeps them and the import goes on.
        var ids = Selections.PromptForEntitiesByTypes(AutoCAD.Active.Editor, PromptStrings.PromptSelectSurfaceMultiple, typesToSelect, ref isEscaped);

        // Filter selected surfaces if any
        if (isEscaped == true) {

          // if the selection was escaped with no object selected
          if (ids.Count == 0) {

            // Open the selection window
            var container = DialogHelper.SelectSurfaces();
            Application.ShowModalWindow(Application.MainWindow.Handle, container, true);

            if (container.DialogResult == true) {
              var vm = container.DataContext as VmEntitySelector;
              vm.MultipleSelection = SelectionMode.Extended;

              if (vm.SelectedEntityNames.Count > 0) {
                foreach (var surfaceName in vm.SelectedEntityNames) {
                  // Names chosen in the dialog are added to the same ids list the prompt returned,
                  // so the steps below treat both sources alike.
                  ids.Add(Civil3D.SurfaceByName(surfaceName).ObjectId);
                }
              }
            }
          }
        }

        // Modify selected surfaces
        if (ids.Count > 0) {
          // Extract surface information
          var surfaces = new List<ISurface>();
          // Each id is wrapped in a Surface before the file prompt; with no ids the command ends
          // without a message.
          foreach (ObjectId id in ids) {
            surfaces.Add(new Surface(id));
          }

          // Provide file name
          var path = PromptForAnalysisFileForRead(GetDefaultAnalysisFilename(type));

          // Import surface analysis
          if (!string.IsNullOrEmpty(path)) {
            // A path that doesn't exist is reported and nothing changes.
            if (File.Exists(path)) {

              // ssWhere collects the styles of surfaces whose style doesn't show this analysis;
              // only its count is used, to decide whether to show the style warning.
              var ssWhere = new List<IStyle>();
              foreach (var surface in surfaces) {
                if (!AnalysisDisplayStyleIsOn(surface, type)) {
                  ssWhere.Add(surface.Style);
                }
              }

              ISurfaceStyle surfaceStyleToUse = null;
              bool modifyCurrentStyle = false;

              // When every surface already shows the analysis, the warning is skipped and both
              // style choices stay off.
              if (ssWhere.Count > 0) {
                var surfaceStylesWithType = new List<ISurfaceStyle>();

                // Candidates are all drawing styles that already show this analysis, offered as a
                // replacement style.
                foreach (var ss in Civil3D.Styles.SurfaceStyles()) {
                  if (AnalysisDisplayStyleIsOn(ss, type)) {
                    surfaceStylesWithType.Add(ss);
                  }
                }

                // ** Show the analysis not on surface warning
                // ** Give user two options of choosing a style that currently is set with display style OR modify current display styles
                var vm = new VmSurfaceStyleAnalysisError();
                var ucView = new ucSurfaceStyleAnalysisError();

                // With no candidates, the view model's Styles list is left as constructed and
                // SelectedStyle isn't set.
                if (surfaceStylesWithType.Count > 0) {
                  vm.Styles.Clear();
                  foreach (var ss in surfaceStylesWithType) {
                    vm.Styles.Add(ss.Name);
                  }
                  // The first candidate is preselected.
                  vm.SelectedStyle = vm.Styles[0];
                }

                ucView.DataContext = vm;

                var container = new Dlg_Container(ucView);
                Application.ShowModalWindow(Application.MainWindow.Handle, container, true);

                // A cancelled dialog keeps surfaceStyleToUse null and modifyCurrentStyle false, so
                // the import still runs and styles stay as they are.
                if (container.DialogResult == true) {
                  if (vm.SelectUseStyle) {
                    // Styles are matched by name; FirstOrDefault gives null when none matches, and
                    // then no style is assigned.
                    surfaceStyleToUse = surfaceStylesWithType.Where(x => x.Name == vm.SelectedStyle).FirstOrDefault();
                  }

                  // Both choices can hold at once; the new style is then assigned first, and its
                  // display is turned on afterwards.
                  if (vm.SelectModifyCurrentStyle) {
                    modifyCurrentStyle = true;
                  }
                }
              }

              // Read analysis file
              var data = ReadAnalysisFile(path);
              // A file not recognized, or of another analysis type, leaves the surfaces as they are.
              if (data == null || data.Any(d => d.Type != type)) {
                AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSurfaceAnalysisFileNotRecognized);
                return;
              }

              // Apply imported analysis
              foreach (Surface surface in surfaces) {

                // The style chosen in the dialog goes to every selected surface, including those
                // that already showed the analysis.
                if (surfaceStyleToUse != null) {
                  surface.Style = surfaceStyleToUse;
                }

                if (modifyCurrentStyle) {
                  // Turns the display on in the style the surface uses now, which is the new style
                  // if one was assigned above.
                  TurnOnDisplayStyle(surface.Style, type);
                }

                // Existing data of this type is cleared first. For a file with a header but no
                // data lines the list is empty, ApplyAnalysisToSurface does nothing, and the
                // surface is left with that analysis cleared.
                surface.SurfaceAnalysis.ClearData(type);
                ApplyAnalysisToSurface(surface, data, type);
              }

            } else {
              AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSurfaceAnalysisImportFileDoesNotExist);
            }
          } else {
            AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSurfaceAnalysisImportFileNotProvided);
          }
        }

      } else {
        AutoCAD.Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoSurfacesInDrawingExitCommand);
      }
    }

    /// <summary>
    /// Copies the generic list into a list of the type-specific interface and assigns it to the
    /// matching property of the surface's analysis. A null or empty list leaves the surface
    /// untouched. Each foreach casts every entry to the requested type's interface, so an entry of
    /// another type throws InvalidCastException; ImportAnalysis checks the entry types before
    /// calling.
    /// </summary>
    internal static void ApplyAnalysisToSurface(ISurface surface, List<ISurfaceAnalysisData> data, SurfaceAnalysisType type) {
      if (data != null) {
        if (data.Count > 0) {
          switch (type) {
            case SurfaceAnalysisType.AnalysisContour:
                var contoursToSend = new List<ISurfaceAnalysisContourData>();
                foreach (ISurfaceAnalysisContourData x in data) {
                  contoursToSend.Add(x);
                }
                surface.SurfaceAnalysis.SurfaceAnalysisContourData = contoursToSend;
                break;

            case SurfaceAnalysisType.AnalysisDirection:
                var directionsToSend = new List<ISurfaceAnalysisDirectionData>();
                foreach (ISurfaceAnalysisDirectionData x in data) {
                  directionsToSend.Add(x);
                }
                surface.SurfaceAnalysis.SurfaceAnalysisDirectionData = directionsToSend;
                break;

            case SurfaceAnalysisType.AnalysisElevation:
                var elevationsToSend = new List<ISurfaceAnalysisElevationData>();
                foreach (ISurfaceAnalysisElevationData x in data) {
                  elevationsToSend.Add(x);
                }
                surface.SurfaceAnalysis.SurfaceAnalysisElevationData = elevationsToSend;
                break;

            case SurfaceAnalysisType.AnalysisSlopeArrow:
                var slopeArrowsToSend = new List<ISurfaceAnalysisSlopeArrowData>();
                foreach (ISurfaceAnalysisSlopeArrowData x in data) {
                  slopeArrowsToSend.Add(x);
                }
                surface.SurfaceAnalysis.SurfaceAnalysisSlopeArrowData = slopeArrowsToSend;
                break;

            case SurfaceAnalysisType.AnalysisSlope:
                var slopesToSend = new List<ISurfaceAnalysisSlopeData>();
                foreach (ISurfaceAnalysisSlopeData x in data) {
                  slopesToSend.Add(x);
                }
                surface.SurfaceAnalysis.SurfaceAnalysisSlopeData = slopesToSend;
                break;

            case SurfaceAnalysisType.AnalysisUserContour:
                var userContourToSend = new List<ISurfaceAnalysisUserContourData>();
                foreach (ISurfaceAnalysisUserContourData x in data) {
                  userContourToSend.Add(x);
                }
                surface.SurfaceAnalysis.UserContours = userContourToSend;
                break;
          }
        }
      }
    }

    /// <summary>
    /// Parses a file laid out by WriteAnalysisToFile. It returns null when the file has no lines or
    /// its first line matches no known header; otherwise it returns one entry per data line, each
    /// built from that line by the class for the matched type. The list is empty when no data lines
    /// follow the header.
    /// </summary>
    internal static List<ISurfaceAnalysisData> ReadAnalysisFile(string fileName) {
      var result = new List<ISurfaceAnalysisData>(0);

      var reader = new StreamReader(fileName);
      // The first line identifies the analysis type.
      var analysisType = reader.ReadLine();
      var dataValue = reader.ReadLine();

      // Only the run of lines starting with ";" directly after the header is skipped; a ";" line
      // that comes later counts as data.
      while (dataValue != null && dataValue.StartsWith(";")) {
        dataValue = reader.ReadLine();
      }

      var dataValueList = new List<string>();
      // Data ends at the first empty line or at end of file: a header followed by ";note", "a",
      // "b", "" and "c" gives entries a and b, and c is never read.
      while (!string.IsNullOrEmpty(dataValue)) {
        dataValueList.Add(dataValue);
        dataValue = reader.ReadLine();
      }
      reader.Close();

      if (analysisType == null) {
        result = null;
      } else if (MessageStrings.MessageExportSurfaceContourAnalysisHeader.Contains(analysisType)) {
        foreach (var x in dataValueList) {
          result.Add(new SurfaceAnalysisContourData(x));
        }
      } else if (MessageStrings.MessageExportSurfaceDirectionAnalysisHeader.Contains(analysisType)) {
        foreach (var x in dataValueList) {
          result.Add(new SurfaceAnalysisDirectionData(x));
        }
      } else if (MessageStrings.MessageExportSurfaceElevationAnalysisHeader.Contains(analysisType)) {
        foreach (var x in dataValueList) {
          result.Add(new SurfaceAnalysisElevationsData(x));
        }
      } else if (MessageStrings.MessageExportSurfaceSlopeArrowAnalysisHeader.Contains(analysisType)) {
        foreach (var x in dataValueList) {
          result.Add(new SurfaceAnalysisSlopeArrowData(x));
        }
      } else if (MessageStrings.MessageExportSurfaceSlopeAnalysisHeader.Contains(analysisType)) {
        foreach (var x in dataValueList) {
          result.Add(new SurfaceAnalysisSlopeData(x));
        }
      } else if (MessageStrings.MessageStringExportUserContourAnalysisHeader.Contains(analysisType)) {
        foreach (var x in dataValueList) {
          result.Add(new SurfaceAnalysisUserContourData(x));
        }
      } else {
        // An unknown header gives null, which ImportAnalysis reports as an unrecognised file.
        result = null;
      }

      return result;
    }

    /// <summary>
    /// Tells whether the surface's current style shows the given analysis. The visibility flags are
    /// nullable, and null counts as off, as does any type not listed.
    /// </summary>
    internal static bool AnalysisDisplayStyleIsOn(ISurface surface, SurfaceAnalysisType type) {
      var analysisDisplayStyleIsOn = false;

      switch (type) {
        case SurfaceAnalysisType.AnalysisContour:
          if (surface.Style.DisplayStyle.AnalysisContoursPlanVisibility != null) {
            if (surface.Style.DisplayStyle.AnalysisContoursPlanVisibility == true) {
              analysisDisplayStyleIsOn = true;
            }
          }
          break;

        case SurfaceAnalysisType.AnalysisDirection:
          if (surface.Style.DisplayStyle.AnalysisDirectionPlanVisibility != null) {
            if (surface.Style.DisplayStyle.AnalysisDirectionPlanVisibility == true) {
              analysisDisplayStyleIsOn = true;
            }
          }
          break;

        case SurfaceAnalysisType.AnalysisElevation:
          if (surface.Style.DisplayStyle.AnalysisElevationsPlanVisibility != null) {
            if (surface.Style.DisplayStyle.AnalysisElevationsPlanVisibility == true) {
              analysisDisplayStyleIsOn = true;
            }
          }
          break;

        case SurfaceAnalysisType.AnalysisSlopeArrow:
          if (surface.Style.DisplayStyle.AnalysisSlopeArrowsPlanVisibility != null) {
            if (surface.Style.DisplayStyle.AnalysisSlopeArrowsPlanVisibility == true) {
              analysisDisplayStyleIsOn = true;
            }
          }
          break;

        case SurfaceAnalysisType.AnalysisSlope:
          if (surface.Style.DisplayStyle.AnalysisSlopesPlanVisibility != null) {
            if (surface.Style.DisplayStyle.AnalysisSlopesPlanVisibility == true) {
              analysisDisplayStyleIsOn = true;
            }
          }
          break;

        case SurfaceAnalysisType.AnalysisUserContour:
          if (surface.Style.DisplayStyle.UserContourModelVisibility != null) {
            if (surface.Style.DisplayStyle.UserContourModelVisibility == true) {
              analysisDisplayStyleIsOn = true;
            }
          }
          break;
      }

      return analysisDisplayStyleIsOn;
    }

    /// <summary>
    /// Runs the same test as the overload above, but on a style directly; ImportAnalysis uses it to
    /// find drawing styles that could replace a surface's style.
    /// </summary>
    internal static bool AnalysisDisplayStyleIsOn(ISurfaceStyle surfaceStyle, SurfaceAnalysisType type) {
      var analysisDisplayStyleIsOn = false;

      switch (type) {
        case SurfaceAnalysisType.AnalysisContour:
          if (surfaceStyle.DisplayStyle.AnalysisContoursPlanVisibility != null) {
            if (surfaceStyle.DisplayStyle.AnalysisContoursPlanVisibility == true) {
              analysisDisplayStyleIsOn = true;
            }
          }
          break;

        case SurfaceAnalysisType.AnalysisDirection:
          if (surfaceStyle.DisplayStyle.AnalysisDirectionPlanVisibility != null) {
            if (surfaceStyle.DisplayStyle.AnalysisDirectionPlanVisibility == true) {
              analysisDisplayStyleIsOn = true;
            }
          }
          break;

        case SurfaceAnalysisType.AnalysisElevation:
          if (surfaceStyle.DisplayStyle.AnalysisElevationsPlanVisibility != null) {
            if (surfaceStyle.DisplayStyle.AnalysisElevationsPlanVisibility == true) {
              analysisDisplayStyleIsOn = true;
            }
          }
          break;

        case SurfaceAnalysisType.AnalysisSlopeArrow:
          if (surfaceStyle.DisplayStyle.AnalysisSlopeArrowsPlanVisibility != null) {
            if (surfaceStyle.DisplayStyle.AnalysisSlopeArrowsPlanVisibility == true) {
              analysisDisplayStyleIsOn = true;
            }
          }
          break;

        case SurfaceAnalysisType.AnalysisSlope:
          if (surfaceStyle.DisplayStyle.AnalysisSlopesPlanVisibility != null) {
            if (surfaceStyle.DisplayStyle.AnalysisSlopesPlanVisibility == true) {
              analysisDisplayStyleIsOn = true;
            }
          }
          break;

        case SurfaceAnalysisType.AnalysisUserContour:
          if (surfaceStyle.DisplayStyle.UserContourModelVisibility != null) {
            if (surfaceStyle.DisplayStyle.UserContourModelVisibility == true) {
              analysisDisplayStyleIsOn = true;
            }
          }
          break;
      }

      return analysisDisplayStyleIsOn;
    }

    /// <summary>
    /// Gives the name, without extension, that the file dialogs fill in; a type not listed gives an
    /// empty string.
    /// </summary>
    internal static string GetDefaultAnalysisFilename(SurfaceAnalysisType type) {
      var filename = string.Empty;

      switch (type) {
        case SurfaceAnalysisType.AnalysisContour:
          filename = "C3DSurfaceContourAnalysis";
          break;

        case SurfaceAnalysisType.AnalysisDirection:
          filename = "C3DSurfaceDirectionAnalysis";
          break;

        case SurfaceAnalysisType.AnalysisElevation:
          filename = "C3DSurfaceElevationAnalysis";
          break;

        case SurfaceAnalysisType.AnalysisSlopeArrow:
          filename = "C3DSurfaceSlopeArrowAnalysis";
          break;

        case SurfaceAnalysisType.AnalysisSlope:
          filename = "C3DSurfaceSlopeAnalysis";
          break;

        case SurfaceAnalysisType.AnalysisUserContour:
          filename = "C3DSurfaceUserContourAnalysis";
          break;
      }

      return filename;
    }

    /// <summary>
    /// Returns the header line that WriteAnalysisToFile writes first and that ReadAnalysisFile
    /// matches against, so each type's entry here must agree with the branch ReadAnalysisFile uses
    /// for it.
    /// </summary>
    internal static string GetAnalysisFileHeader(SurfaceAnalysisType type) {
      var filename = string.Empty;

      switch (type) {
        case SurfaceAnalysisType.AnalysisContour:
          filename = MessageStrings.MessageExportSurfaceContourAnalysisHeader;
          break;

        case SurfaceAnalysisType.AnalysisDirection:
          filename = MessageStrings.MessageExportSurfaceDirectionAnalysisHeader;
          break;

        case SurfaceAnalysisType.AnalysisElevation:
          filename = MessageStrings.MessageExportSurfaceElevationAnalysisHeader;
          break;

        case SurfaceAnalysisType.AnalysisSlopeArrow:
          filename = MessageStrings.MessageExportSurfaceSlopeArrowAnalysisHeader;
          break;

        case SurfaceAnalysisType.AnalysisSlope:
          filename = MessageStrings.MessageExportSurfaceSlopeAnalysisHeader;
          break;

        case SurfaceAnalysisType.AnalysisUserContour:
          filename = MessageStrings.MessageStringExportUserContourAnalysisHeader;
          break;
      }

      return filename;
    }

    /// <summary>
    /// Gives the display name of a type, used in the export message when the surface lacks that
    /// analysis.
    /// </summary>
    internal static string GetLocalizedAnalysis(SurfaceAnalysisType type) {
      var filename = string.Empty;

      switch (type) {
        case SurfaceAnalysisType.AnalysisContour:
          filename = ObjectNames.AnalysisContours;
          break;

        case SurfaceAnalysisType.AnalysisDirection:
          filename = ObjectNames.AnalysisDirections;
          break;

        case SurfaceAnalysisType.AnalysisElevation:
          filename = ObjectNames.AnalysisElevations;
          break;

        case SurfaceAnalysisType.AnalysisSlopeArrow:
          filename = ObjectNames.AnalysisSlopeArrows;
          break;

        case SurfaceAnalysisType.AnalysisSlope:
          filename = ObjectNames.AnalysisSlopes;
          break;

        case SurfaceAnalysisType.AnalysisUserContour:
          filename = ObjectNames.AnalysisUserContours;
          break;
      }

      return filename;
    }

    /// <summary>
    /// Sets the flag for the given analysis to true in the style's display settings; a type not
    /// listed changes nothing.
    /// </summary>
    internal static void TurnOnDisplayStyle(ISurfaceStyle surfaceStyle, SurfaceAnalysisType type) {
      var displayStyle = surfaceStyle.DisplayStyle;

      switch (type) {
        case SurfaceAnalysisType.AnalysisContour:
          displayStyle.AnalysisContoursPlanVisibility = true;
          break;

        case SurfaceAnalysisType.AnalysisDirection:
          displayStyle.AnalysisDirectionPlanVisibility = true;
          break;

        case SurfaceAnalysisType.AnalysisElevation:
          displayStyle.AnalysisElevationsPlanVisibility = true;
          break;

        case SurfaceAnalysisType.AnalysisSlopeArrow:
          displayStyle.AnalysisSlopeArrowsPlanVisibility = true;
          break;

        case SurfaceAnalysisType.AnalysisSlope:
          displayStyle.AnalysisSlopesPlanVisibility = true;
          break;

        case SurfaceAnalysisType.AnalysisUserContour:
          displayStyle.AnalysisUserContoursPlanVisibility = true;
          break;
      }
    }

    /// <summary>
    /// Writes a copy of an analysis with its colour order reversed next to the given file. It
    /// returns the new path, or an empty string if the file isn't there after writing. Entry i
    /// keeps its own values but takes its colours from entry Count-1-i, and for contours also the
    /// linetypes and lineweights unless invertColorsOnly is set. With three entries, entry 0 takes
    /// from 2, entry 1 keeps its own, and entry 2 takes from 0.
    /// </summary>
    internal static string InvertAnalysisFile(string fileName, List<ISurfaceAnalysisData> data, bool invertColorsOnly) {
      // The new name adds "-" and the MessageInverted text before the extension, so slopes.anl
      // becomes slopes-{MessageInverted}.anl in the same folder; an existing file with that name
      // is overwritten.
      var result = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + "-" + MessageStrings.MessageInverted + "." + analysisExtension);
      var dataToSend = new List<ISurfaceAnalysisData>();
      // The header follows the first entry's type, so data must hold at least one entry, and all
      // entries need that type for the header to describe them.
      var analysisType = data[0].Type;

      for (var i = 0; i < data.Count; i++) {
        if (data[i].Type == SurfaceAnalysisType.AnalysisContour) {
          // Each copy starts from the entry's own text, so every value except the swapped ones
          // stays as it was.
          var dataToAdd = new SurfaceAnalysisContourData(((ISurfaceAnalysisContourData)data[i]).ToString()) {
            MajorColor = ((ISurfaceAnalysisContourData)data[data.Count - 1 - i]).MajorColor,
            MinorColor = ((ISurfaceAnalysisContourData)data[data.Count - 1 - i]).MinorColor
          };

          if (!invertColorsOnly) {
            dataToAdd.MinorLineWeight = ((ISurfaceAnalysisContourData)data[data.Count - 1 - i]).MinorLineWeight;
            dataToAdd.MajorLineWeight = ((ISurfaceAnalysisContourData)data[data.Count - 1 - i]).MajorLineWeight;
            dataToAdd.MinorLinetype = ((ISurfaceAnalysisContourData)data[data.Count - 1 - i]).MinorLinetype;
            dataToAdd.MajorLinetype = ((ISurfaceAnalysisContourData)data[data.Count - 1 - i]).MajorLinetype;
          }

          dataToSend.Add(dataToAdd);

        } else if (data[i].Type == SurfaceAnalysisType.AnalysisDirection) {
          var dataToAdd = new SurfaceAnalysisDirectionData(((ISurfaceAnalysisDirectionData)data[i]).ToString()) {
            ColorScheme = ((ISurfaceAnalysisDirectionData)data[data.Count - 1 - i]).ColorScheme
          };

          dataToSend.Add(dataToAdd);

        } else if (data[i].Type == SurfaceAnalysisType.AnalysisElevation) {
          var dataToAdd = new SurfaceAnalysisElevationsData(((ISurfaceAnalysisElevationData)data[i]).ToString()) {
            ColorScheme = ((ISurfaceAnalysisElevationData)data[data.Count - 1 - i]).ColorScheme
          };

          dataToSend.Add(dataToAdd);

        } else if (data[i].Type == SurfaceAnalysisType.AnalysisSlopeArrow) {
          var dataToAdd = new SurfaceAnalysisSlopeArrowData(((ISurfaceAnalysisSlopeArrowData)data[i]).ToString()) {
            ColorScheme = ((ISurfaceAnalysisSlopeArrowData)data[data.Count - 1 - i]).ColorScheme
          };

          dataToSend.Add(dataToAdd);

        } else if (data[i].Type == SurfaceAnalysisType.AnalysisSlope) {
          var dataToAdd = new SurfaceAnalysisSlopeData(((ISurfaceAnalysisSlopeData)data[i]).ToString()) {
            ColorScheme = ((ISurfaceAnalysisSlopeData)data[data.Count - 1 - i]).ColorScheme
          };

          dataToSend.Add(dataToAdd);

        } else if (data[i].Type == SurfaceAnalysisType.AnalysisUserContour) {
          var dataToAdd = new SurfaceAnalysisUserContourData(((ISurfaceAnalysisUserContourData)data[i]).ToString()) {
            Color = ((ISurfaceAnalysisUserContourData)data[data.Count - 1 - i]).Color
          };

          dataToSend.Add(dataToAdd);
        }
      }

      // Written with the same header logic as export, so the new file can be imported like any
      // exported one.
      WriteAnalysisToFile(result, GetAnalysisFileHeader(analysisType), dataToSend);

      // Check to see if the file was created, which we need, before returning
      if (File.Exists(result)) {
        return result;
      } else {
        return "";
      }
    }

    #endregion
    #endregion

  }
}

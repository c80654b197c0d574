/*
 * Moves Civil 3D surface analysis settings (contours, directions, elevations, slope arrows, slopes
 * and user contours) between drawing surfaces and text files. Export takes one surface, checks
 * that it has the requested analysis, asks for a target path and writes a header line followed by
 * one line per analysis item. Import takes one or more surfaces and reads a file, identifying its
 * type by the header. It can then swap or switch on surface styles so the analysis displays, and
 * it clears and replaces each surface's data of that type. Per-type switch helpers map an analysis
 * type to a file name, header, display name or style flag, and the header written on export is the
 * same string the reader matches against. A mirror helper writes a copy of a file with each item's
 * styling taken from the opposite end of the list.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;
using SolsaTix.Modules;
using SolsaTix.Objects;
using BridaLor;
using BridaLor.ViewModels;
using BridaLor.Views;
using CalviVex.Localization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Active = SolsaTix.Classes.AutoCAD.Active;
using SurfaceAnalysisContourData = SolsaTix.Objects.SurfaceAnalysisContourData;
using SurfaceAnalysisDirectionData = SolsaTix.Objects.SurfaceAnalysisDirectionData;
using SurfaceAnalysisSlopeArrowData = SolsaTix.Objects.SurfaceAnalysisSlopeArrowData;
using SurfaceAnalysisSlopeData = SolsaTix.Objects.SurfaceAnalysisSlopeData;

namespace ZaldeRia.Modules
{
    /// <summary>
    /// Keeps no per-instance state. The only shared member is the extension string; every method
    /// takes what it needs as arguments or reads it from the active drawing.
    /// </summary>
    internal static class SurfaceAnalysis
    {
        /// <summary>
        /// Extension without its dot. Every place that builds a file name adds the "." itself, so a
        /// ContourData default becomes "C3DSurfaceContourAnalysis.anl". Since it is a mutable
        /// static, changing it alters the names in both dialogs and in InvertAnalysisFile output.
        /// </summary>
        internal static string analysisExtension = "anl";
        
        /// <summary>
        /// Shows an open-file dialog starting in the folder of the active drawing and returns the
        /// chosen full path, or an empty string when the dialog is not confirmed. A non-empty
        /// defaultFileName is preset as the name plus the analysis extension; an empty one leaves
        /// the name box blank. The caller still has to check that the file exists.
        /// </summary>
        internal static string PromptForAnalysisFileForRead(string defaultFileName = "")
        {
            // Setup return value.
            string returnValue = "";

            // Setup the initial directory.
            string path = Path.GetFullPath(Active.Document.Name);
            // Removing the file name from the full path leaves the folder with its trailing
            // separator, so D:\Work\Plan.dwg gives D:\Work\ as the starting folder.
            string fileName = Path.GetFileName(path);
            path = path.Replace(fileName, "");

            // Setup the dialog.
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Title = "";
            openFileDialog.InitialDirectory = path;
            if (defaultFileName.Length > 0)
            {
                path = Path.Combine(path, defaultFileName);
                openFileDialog.FileName = defaultFileName + "." + analysisExtension;
            }
            // The filter text comes from a resource, and FilterIndex is one-based, so 2 preselects
            // the second filter pair in that string.
            openFileDialog.Filter = UIStrings.FileDialogFilterAnalysisFile;
            openFileDialog.FilterIndex = 2;
            // RestoreDirectory puts the process working directory back after the dialog closes, so
            // browsing elsewhere does not change later relative paths.
            openFileDialog.RestoreDirectory = true;
            // Any result other than OK, such as Cancel, keeps the empty return value, which
            // callers treat as no file chosen.
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                returnValue = openFileDialog.FileName;
            }

            // Exit method.
            return returnValue;
        }

        /// <summary>
        /// Save counterpart of the read prompt, with the same starting folder and filter. Here the
        /// default name is always preset, so an empty defaultFileName gives just "." plus the
        /// extension. The returned path may name a file that does not exist yet; an unconfirmed
        /// dialog returns an empty string.
        /// </summary>
        internal static string PromptForAnalysisFileForWrite(string defaultFileName)
        {
            // Setup return value.
            string returnValue = "";

            // Setup the initial directory.
            string path = Path.GetFullPath(SolsaTix.Classes.AutoCAD.Active.Document.Name);
            path = path.Replace(Path.GetFileName(path), "");
            System.Windows.Forms.SaveFileDialog openFileDialog = new System.Windows.Forms.SaveFileDialog();
            openFileDialog.Title = "";
            openFileDialog.InitialDirectory = path;
            path = Path.Combine(path, defaultFileName);
            openFileDialog.Filter = UIStrings.FileDialogFilterAnalysisFile;
            openFileDialog.FilterIndex = 2;
            openFileDialog.FileName = defaultFileName + "." + analysisExtension;
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                returnValue = openFileDialog.FileName;
            }

            // Exit method.
            return returnValue;
        }

        /// <summary>
        /// Writes the header line, then one line per item using each item's ToString, in list
        /// order. FileMode.Create empties or creates the file, so the output holds only this call's
        /// content. ReadAnalysisFile stops at the first empty line, so an item whose text is empty
        /// would end reading there on import.
        /// </summary>
        internal static void WriteAnalysisToFile(string path, string fileHeaderText, List<ISurfaceAnalysisData> analysisData)
        {
            // Create the file.
            StreamWriter sw = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write));
            sw.BaseStream.Seek(0, SeekOrigin.End);

            // Write the description.
            sw.Write(fileHeaderText + Environment.NewLine);

            // Write the analysis data to the file.
            foreach (ISurfaceAnalysisData data in analysisData)
            {
                // Each item's ToString is the text that the matching data class's string
                // constructor parses when the file is read back.
                sw.WriteLine(data.ToString());
            }

            // Close the stream.
            sw.Close();
        }

        /// <summary>
        /// Exports one surface's analysis of the given type. First it confirms the drawing has
        /// surfaces, then gets one surface by pick or from a list, checks it has that analysis,
        /// asks for a target path and writes header plus items. Each failure point writes a
        /// command-line message, except when no surface ends up chosen; in that case the method
        /// ends silently.
        /// </summary>
        internal static void ExportAnalysis(SurfaceAnalysisType type)
        {
            // Check that there are surfaces in the drawing.
            if (Civil3D.Surfaces(false).Count > 0)
            {
                // Prompt for a surface.
                bool? cancel = false;
                // The base Surface type and the four concrete TIN, grid and volume kinds are all
                // passed to the picker, so each of these kinds can be selected.
                List<Type> allTypes = new List<Type>()
                {
                    typeof(Autodesk.Civil.DatabaseServices.Surface), typeof(TinSurface), typeof(GridSurface), typeof(GridVolumeSurface), typeof(TinVolumeSurface)
                };
                // cancel reports whether the pick prompt ended without a normal selection.
                // Together with the returned ids, it decides between falling back to the list
                // dialog and using the picked entity.
                ObjectIdCollection ids = Selections.PromptForEntitiesByTypes(Active.Editor, PromptStrings.PromptSelectSurfaceOrClick, allTypes, out cancel);
                ObjectId id = ObjectId.Null;
                // Cancelled with nothing picked falls back to a single-choice surface list.
                // Cancelled with something picked leaves id null, so nothing is exported.
                if (cancel == true)
                {
                    // If we didn't get a selection, prompt by list.
                    if (ids.Count == 0)
                    {
                        // Show the Entity selection interface.
                        Dlg_Container window = DialogHelper.SelectSurfaces(SurfaceSelectionType.AllSurfaces, false);
                        // ShowModalWindow blocks until the dialog closes, so DialogResult and the
                        // view model hold their final values when read below.
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, window, true);
                        if (window.DialogResult == true)
                        {
                            VmEntitySelector vm = window.DataContext as VmEntitySelector;
                            vm.MultipleSelection = SelectionMode.Single;
                            // A null or empty selected name leaves id null, which skips the export
                            // below without a message.
                            if (!string.IsNullOrEmpty(vm.SelectedEntityName))
                            {
                                // The chosen name is turned back into an ObjectId through the
                                // drawing's surface lookup by name.
                                id = Civil3D.SurfaceByName(vm.SelectedEntityName).ObjectId;
                            }
                        }
                    }
                }
                else
                {
                    // Only the first picked surface is exported; any further picks are ignored.
                    if (ids.Count > 0)
                    {
                        id = ids[0];
                    }
                }

                // If there is a surface id gathered by this method or the previous method, write the analysis.
                if (!id.IsNull)
                {
                    // Create a surface.
                    ISurface surface = new SolsaTix.Objects.Surface(id);

                    // Does the surface have the specified analysis?
                    if (surface.SurfaceAnalysis.HasAnalysis(type))
                    {
                        // Prompt for the analysis file.
                        string fileName = PromptForAnalysisFileForWrite(GetDefaultAnalysisFilename(type));
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            // Export the analysis to the given file.
                            WriteAnalysisToFile(fileName, GetAnalysisFileHeader(type), surface.SurfaceAnalysis.GetAnalysisByType(type));
                        }
                        else
                        {
                            // An empty name means the save dialog was not confirmed; no file is
                            // written.
                            Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSurfaceAnalysisExportFileNotProvided);
                        }
                    }
                    else
                    {
                        // Notify of no surface contour analysis.
                        Active.WriteMessage(Environment.NewLine + string.Format(ErrorMessages.ErrorSurfaceAnalysisNotApplied, GetLocalizedAnalysis(type)));
                        // When the surface lacks this analysis, the message names it through
                        // GetLocalizedAnalysis and no save dialog opens.
                        return;
                    }
                }
            }
            else
            {
                // No surfaces at all in the drawing: the command stops before any prompt.
                Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoSurfacesInDrawingExitCommand);
            }
        }

        /// <summary>
        /// Imports a file of the given analysis type into one or more surfaces. It gathers surfaces
        /// by pick or list, with several allowed, then asks for the file and confirms it exists.
        /// Next it asks how to handle styles whose analysis display is off, parses the file and
        /// rejects it unless every item matches the type. Finally, for each surface it optionally
        /// swaps or switches on the style, clears old data of this type and applies the new items.
        /// </summary>
        internal static void ImportAnalysis(SurfaceAnalysisType type)
        {
            // Check that there are surfaces in the drawing.
            if (Civil3D.Surfaces(false).Count > 0)
            {
                // Prompt for surface.
                bool? cancel = false;
                List<Type> allTypes = new List<Type>()
                {
                    typeof(Autodesk.Civil.DatabaseServices.Surface), typeof(TinSurface), typeof(GridSurface), typeof(GridVolumeSurface), typeof(TinVolumeSurface)
                };
                // Unlike export, this prompt allows several surfaces, and every picked id is kept.
                ObjectIdCollection ids = Selections.PromptForEntitiesByTypes(Active.Editor, PromptStrings.PromptSelectSurfaceMultiple, allTypes, out cancel);
                // A picked set is used as it stands. Only a cancelled prompt with nothing picked
                // opens the list dialog, and the names chosen there are appended to the same id
                // collection.
                if (cancel == true)
                {
                    // If we didn't get a selection, prompt by list.
                    if (ids.Count == 0)
                    {
                        // Show the Entity selection interface.
                        Dlg_Container window = DialogHelper.SelectSurfaces(SurfaceSelectionType.AllSurfaces, false);
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, window, true);
                        if (window.DialogResult == true)
                        {
                            VmEntitySelector vm = window.DataContext as VmEntitySelector;
                            // Extended selection lets the list return several names; each name is
                            // resolved to its surface id in turn.
                            vm.MultipleSelection = SelectionMode.Extended;
                            if (vm.SelectedEntityNames.Count > 0)
                            {
                                foreach (string sn in vm.SelectedEntityNames)
                                {
                                    ids.Add(Civil3D.SurfaceByName(sn).ObjectId);
                                }
                            }
                        }
                    }
                }

                // Check that a selection was made either by surface or sketch line.
                if (ids.Count > 0)
                {
                    // Create the surfaces.
                    List<ISurface> surfaces = new List<ISurface>();
                    // Each id becomes a project surface object of this concrete class. That is why
                    // the later loops can iterate the list as SolsaTix.Objects.Surface without a
                    // failing cast.
                    foreach (ObjectId id in ids)
                    {
                        surfaces.Add(new SolsaTix.Objects.Surface(id));
                    }

                    // Prompt for anaylsis file.
                    string fileName = PromptForAnalysisFileForRead(GetDefaultAnalysisFilename(type));
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        // Check that the file exists.
                        if (File.Exists(fileName))
                        {
                            // Check for turned off surface styles import option is checked.
                            List<IStyle> notOnStyles = new List<IStyle>();
                            // Collects the style of each selected surface whose display of this
                            // analysis is off; a null visibility flag counts as off. Surfaces
                            // sharing a style add it once per surface.
                            foreach (SolsaTix.Objects.Surface surface in surfaces)
                            {
                                // Check if the style has the correct analysis setting on.
                                if (!AnalysisDisplayStyleIsOn(surface, type))
                                {
                                    // Not on.
                                    notOnStyles.Add(surface.Style);
                                }
                            }

                            // If we have any styles that don't have the setting on.
                            ISurfaceStyle useStyle = null;
                            // useStyle and modifyCurrentStyle stay null and false unless the style
                            // dialog below is confirmed, so by default every surface keeps its
                            // style untouched.
                            bool modifyCurrentStyle = false;
                            // The style dialog appears only when at least one selected surface
                            // would not show the analysis.
                            if (notOnStyles.Count > 0)
                            {
                                List<ISurfaceStyle> onStyles = new List<ISurfaceStyle>();
                                // Candidate replacements are the surface styles in the drawing
                                // that already show this analysis.
                                foreach (ISurfaceStyle onStyle in Civil3D.Styles.SurfaceStyles())
                                {
                                    if (AnalysisDisplayStyleIsOn(onStyle, type))
                                    {
                                        onStyles.Add(onStyle);
                                    }
                                }
                                VmSurfaceStyleAnalysisError vm = new VmSurfaceStyleAnalysisError();
                                ucSurfaceStyleAnalysisError uc = new ucSurfaceStyleAnalysisError();
                                // With at least one candidate, the list is refilled with their
                                // names and the first is preselected. With none, the view model's
                                // list is left as it was, and useStyle can only stay null because
                                // the name lookup below searches the empty onStyles.
                                if (onStyles.Count > 0)
                                {
                                    vm.Styles.Clear();
                                    foreach (ISurfaceStyle style in onStyles)
                                    {
                                        vm.Styles.Add(style.Name);
                                    }
                                    vm.SelectedStyle = vm.Styles[0];
                                }
                                uc.DataContext = vm;
                                Dlg_Container window = new Dlg_Container(uc);
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, window, true);
                                // Both options are read independently, so a confirmed dialog can
                                // request a style swap, a style change, both or neither.
                                if (window.DialogResult == true)
                                {
                                    if (vm.SelectUseStyle)
                                    {
                                        // Matching is by name against the candidates; a name not
                                        // among them yields null and no swap.
                                        useStyle = onStyles.FirstOrDefault(x => x.Name == vm.SelectedStyle);
                                    }
                                    if (vm.SelectModifyCurrentStyle)
                                    {
                                        modifyCurrentStyle = true;
                                    }
                                }
                            }

                            // Read the annotation file.
                            List<ISurfaceAnalysisData> analysisData = ReadAnalysisFile(fileName);
                            // A file not recognized, or of another analysis type, leaves the surfaces as they are.
                            if (analysisData == null || analysisData.Any(d => d.Type != type))
                            {
                                Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSurfaceAnalysisFileNotRecognized);
                                return;
                            }

                            // Apply the file data to the selected surface(s).
                            foreach (SolsaTix.Objects.Surface surface in surfaces)
                            {
                                // Use the user specified style if applicable.
                                if (useStyle != null)
                                {
                                    surface.Style = useStyle;
                                }

                                // Modify the current style if applicable.
                                if (modifyCurrentStyle)
                                {
                                    // This runs for every selected surface when requested, whether
                                    // or not its style already showed the analysis.
                                    TurnOnDisplayStyle(surface.Style, type);
                                }

                                // Clear existing analysis data.
                                surface.SurfaceAnalysis.ClearData(type);

                                // Apply the analysis data.
                                ApplyAnalysisToSurface(surface, analysisData, type);
                            }
                        }
                        else
                        {
                            // File.Exists returned false for the chosen name; no surface or style
                            // has been changed at this point.
                            Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSurfaceAnalysisImportFileDoesNotExist);
                            return;
                        }
                    }
                }
                else
                {
                    // Reached when neither the pick nor the list produced any surface; nothing is
                    // read or changed.
                    Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSurfaceAnalysisImportFileNotProvided);
                    return;
                }
            }
            else
            {
                Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoSurfacesInDrawingExitCommand);
            }
        }

        /// <summary>
        /// Stores parsed items on a surface as the typed list for the given analysis type. Null or
        /// empty data, or a type outside the six cases, leaves the surface unchanged. Each foreach
        /// casts every item to the type's interface, so an item of another kind throws
        /// InvalidCastException. ImportAnalysis checks beforehand that every item reports the
        /// requested Type.
        /// </summary>
        internal static void ApplyAnalysisToSurface(ISurface surface, List<ISurfaceAnalysisData> data, SurfaceAnalysisType type)
        {
            if (data != null)
            {
                if (data.Count > 0)
                {
                    switch (type)
                    {
                        case SurfaceAnalysisType.ContourData:
                            // A new typed list is needed because List<T> is invariant: the general
                            // item list cannot be assigned where a list of the contour interface
                            // is expected.
                            List<ISurfaceAnalysisContourData> clist = new List<ISurfaceAnalysisContourData>();
                            foreach (ISurfaceAnalysisContourData content in data)
                            {
                                clist.Add(content);
                            }
                            surface.SurfaceAnalysis.SurfaceAnalysisContourData = clist;
                            break;
                        case SurfaceAnalysisType.DirectionData:
                            List<ISurfaceAnalysisDirectionData> dlist = new List<ISurfaceAnalysisDirectionData>();
                            foreach (ISurfaceAnalysisDirectionData content in data)
                            {
                                dlist.Add(content);
                            }
                            surface.SurfaceAnalysis.SurfaceAnalysisDirectionData = dlist;
                            break;
                        case SurfaceAnalysisType.ElevationData:
                            List<ISurfaceAnalysisElevationData> elist = new List<ISurfaceAnalysisElevationData>();
                            foreach (ISurfaceAnalysisElevationData content in data)
                            {
                                elist.Add(content);
                            }
                            surface.SurfaceAnalysis.SurfaceAnalysisElevationData = elist;
                            break;
                        case SurfaceAnalysisType.SlopeArrowData:
                            List<ISurfaceAnalysisSlopeArrowData> salist = new List<ISurfaceAnalysisSlopeArrowData>();
                            foreach (ISurfaceAnalysisSlopeArrowData content in data)
                            {
                                salist.Add(content);
                            }
                            surface.SurfaceAnalysis.SurfaceAnalysisSlopeArrowData = salist;
                            break;
                        case SurfaceAnalysisType.SlopeData:
                            List<ISurfaceAnalysisSlopeData> slist = new List<ISurfaceAnalysisSlopeData>();
                            foreach (ISurfaceAnalysisSlopeData content in data)
                            {
                                slist.Add(content);
                            }
                            surface.SurfaceAnalysis.SurfaceAnalysisSlopeData = slist;
                            break;
                        case SurfaceAnalysisType.UserDefinedContourData:
                            List<ISurfaceAnalysisUserContourData> ulist = new List<ISurfaceAnalysisUserContourData>();
                            foreach (ISurfaceAnalysisUserContourData content in data)
                            {
                                ulist.Add(content);
                            }
                            // User-defined contours are stored through UserContours, not a
                            // property named after the data type as in the other cases.
                            surface.SurfaceAnalysis.UserContours = ulist;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Parses an analysis file into typed items. The first line is the header, and lines after
        /// it that start with ";" are skipped. Lines are then collected until the first empty line
        /// or the end of the file, so anything after a blank line is ignored. The header selects
        /// the item class, and each collected line goes to that class's string constructor. An
        /// empty file or unknown header returns null; a known header with no data lines returns an
        /// empty list.
        /// </summary>
        internal static List<ISurfaceAnalysisData> ReadAnalysisFile(string fileName)
        {
            List<ISurfaceAnalysisData> returnValue = new List<ISurfaceAnalysisData>(0);

            // Read the file.
            StreamReader sr = new StreamReader(fileName);
            // The header is read before comments are skipped, so a first line beginning with ";"
            // is still taken as the header.
            string header = sr.ReadLine();
            string line = sr.ReadLine();
            // Only comment lines directly after the header are skipped; a ";" line further down is
            // kept as data.
            while (line != null && line.StartsWith(";"))
            {
                line = sr.ReadLine();
            }

            // Read the lines.
            List<string> fileContents = new List<string>();
            // IsNullOrEmpty stops both at the end of the file, where ReadLine gives null, and at a
            // blank line.
            while (!string.IsNullOrEmpty(line))
            {
                fileContents.Add(line);
                line = sr.ReadLine();
            }
            // All lines are buffered and the file is closed before any item is parsed.
            sr.Close();

            // Find out which type the file is. An empty file has no header and gives null.
            if (header == null)
            {
                returnValue = null;
            }
            else if (MessageStrings.MessageExportSurfaceContourAnalysisHeader.Contains(header))
            {
                // The header test is Contains: the file's header line must appear inside the
                // resource string. The exact header written by GetAnalysisFileHeader therefore
                // matches, as would any shorter part of it. The branches are tried in this order,
                // and the first match decides the item class.
                foreach (string str in fileContents)
                {
                    returnValue.Add(new SurfaceAnalysisContourData(str));
                }
            }
            else if (MessageStrings.MessageExportSurfaceDirectionAnalysisHeader.Contains(header))
            {
                foreach (string str in fileContents)
                {
                    returnValue.Add(new SurfaceAnalysisDirectionData(str));
                }
            }
            else if (MessageStrings.MessageExportSurfaceElevationAnalysisHeader.Contains(header))
            {
                foreach (string str in fileContents)
                {
                    returnValue.Add(new SurfaceAnalysisElevationsData(str));
                }
            }
            else if (MessageStrings.MessageExportSurfaceSlopeArrowAnalysisHeader.Contains(header))
            {
                foreach (string str in fileContents)
                {
                    returnValue.Add(new SurfaceAnalysisSlopeArrowData(str));
                }
            }
            else if (MessageStrings.MessageExportSurfaceSlopeAnalysisHeader.Contains(header))
            {
                foreach (string str in fileContents)
                {
                    returnValue.Add(new SurfaceAnalysisSlopeData(str));
                }
            }
            else if (MessageStrings.MessageStringExportUserContourAnalysisHeader.Contains(header))
            {
                foreach (string str in fileContents)
                {
                    returnValue.Add(new SurfaceAnalysisUserContourData(str));
                }
            }
            else
            {
                // Any other header also gives null, which ImportAnalysis reports as an
                // unrecognized file. Callers must test for null before using the list.
                returnValue = null;
            }

            // Exit method.
            return returnValue;
        }

        /// <summary>
        /// Reports whether the surface's style shows the given analysis in plan. Each case reads
        /// one nullable flag from the style's display settings; null and false both give false, as
        /// does a type outside the six cases. User-defined contours are checked through the model
        /// visibility flag rather than a plan flag.
        /// </summary>
        internal static bool AnalysisDisplayStyleIsOn(ISurface surface, SurfaceAnalysisType type)
        {
            bool returnValue = false;
            switch (type)
            {
                case SurfaceAnalysisType.ContourData:
                    if (surface.Style.DisplayStyle.AnalysisContoursPlanVisibility != null)
                    {
                        if ((bool)surface.Style.DisplayStyle.AnalysisContoursPlanVisibility)
                        {
                            returnValue = true;
                        }
                    }
                    break;
                case SurfaceAnalysisType.DirectionData:
                    if (surface.Style.DisplayStyle.AnalysisDirectionPlanVisibility != null)
                    {
                        if ((bool)surface.Style.DisplayStyle.AnalysisDirectionPlanVisibility)
                        {
                            returnValue = true;
                        }
                    }
                    break;
                case SurfaceAnalysisType.ElevationData:
                    if (surface.Style.DisplayStyle.AnalysisElevationsPlanVisibility != null)
                    {
                        if ((bool)surface.Style.DisplayStyle.AnalysisElevationsPlanVisibility)
                        {
                            returnValue = true;
                        }
                    }
                    break;
                case SurfaceAnalysisType.SlopeArrowData:
                    if (surface.Style.DisplayStyle.AnalysisSlopeArrowsPlanVisibility != null)
                    {
                        if ((bool)surface.Style.DisplayStyle.AnalysisSlopeArrowsPlanVisibility)
                        {
                            returnValue = true;
                        }
                    }
                    break;
                case SurfaceAnalysisType.SlopeData:
                    if (surface.Style.DisplayStyle.AnalysisSlopesPlanVisibility != null)
                    {
                        if ((bool)surface.Style.DisplayStyle.AnalysisSlopesPlanVisibility)
                        {
                            returnValue = true;
                        }
                    }
                    break;
                case SurfaceAnalysisType.UserDefinedContourData:
                    if (surface.Style.DisplayStyle.UserContourModelVisibility != null)
                    {
                        if ((bool)surface.Style.DisplayStyle.UserContourModelVisibility)
                        {
                            returnValue = true;
                        }
                    }
                    break;
            }
            return returnValue;
        }

        /// <summary>
        /// Same test as the surface overload, applied to a style directly. ImportAnalysis uses it
        /// to list the drawing's styles that could replace a style whose display is off.
        /// </summary>
        internal static bool AnalysisDisplayStyleIsOn(ISurfaceStyle surfaceStyle, SurfaceAnalysisType type)
        {
            bool returnValue = false;
            switch (type)
            {
                case SurfaceAnalysisType.ContourData:
                    if (surfaceStyle.DisplayStyle.AnalysisContoursPlanVisibility != null)
                    {
                        if ((bool)surfaceStyle.DisplayStyle.AnalysisContoursPlanVisibility)
                        {
                            returnValue = true;
                        }
                    }
                    break;
                case SurfaceAnalysisType.DirectionData:
                    if (surfaceStyle.DisplayStyle.AnalysisDirectionPlanVisibility != null)
                    {
                        if ((bool)surfaceStyle.DisplayStyle.AnalysisDirectionPlanVisibility)
                        {
                            returnValue = true;
                        }
                    }
                    break;
                case SurfaceAnalysisType.ElevationData:
                    if (surfaceStyle.DisplayStyle.AnalysisElevationsPlanVisibility != null)
                    {
                        if ((bool)surfaceStyle.DisplayStyle.AnalysisElevationsPlanVisibility)
                        {
                            returnValue = true;
                        }
                    }
                    break;
                case SurfaceAnalysisType.SlopeArrowData:
                    if (surfaceStyle.DisplayStyle.AnalysisSlopeArrowsPlanVisibility != null)
                    {
                        if ((bool)surfaceStyle.DisplayStyle.AnalysisSlopeArrowsPlanVisibility)
                        {
                            returnValue = true;
                        }
                    }
                    break;
                case SurfaceAnalysisType.SlopeData:
                    if (surfaceStyle.DisplayStyle.AnalysisSlopesPlanVisibility != null)
                    {
                        if ((bool)surfaceStyle.DisplayStyle.AnalysisSlopesPlanVisibility)
                        {
                            returnValue = true;
                        }
                    }
                    break;
                case SurfaceAnalysisType.UserDefinedContourData:
                    if (surfaceStyle.DisplayStyle.UserContourModelVisibility != null)
                    {
                        if ((bool)surfaceStyle.DisplayStyle.UserContourModelVisibility)
                        {
                            returnValue = true;
                        }
                    }
                    break;
            }
            return returnValue;
        }

        /// <summary>
        /// Base file name suggested in the dialogs for each type; the dialogs add the extension. An
        /// unmatched type returns an empty string, which the open dialog treats as having no
        /// default.
        /// </summary>
        internal static string GetDefaultAnalysisFilename(SurfaceAnalysisType type)
        {
            string returnValue = "";
            switch (type)
            {
                case SurfaceAnalysisType.ContourData:
                    returnValue = "C3DSurfaceContourAnalysis";
                    break;
                case SurfaceAnalysisType.DirectionData:
                    returnValue = "C3DSurfaceDirectionAnalysis";
                    break;
                case SurfaceAnalysisType.ElevationData:
                    returnValue = "C3DSurfaceElevationAnalysis";
                    break;
                case SurfaceAnalysisType.SlopeArrowData:
                    returnValue = "C3DSurfaceSlopeArrowAnalysis";
                    break;
                case SurfaceAnalysisType.SlopeData:
                    returnValue = "C3DSurfaceSlopeAnalysis";
                    break;
                case SurfaceAnalysisType.UserDefinedContourData:
                    returnValue = "C3DSurfaceUserContourAnalysis";
                    break;
            }
            return returnValue;
        }

        /// <summary>
        /// Header line for export files. These are the same resource strings ReadAnalysisFile
        /// searches in, so a file written for a type is read back as that type. Unmatched types
        /// give an empty header.
        /// </summary>
        internal static string GetAnalysisFileHeader(SurfaceAnalysisType type)
        {
            string returnValue = "";
            switch (type)
            {
                case SurfaceAnalysisType.ContourData:
                    returnValue = MessageStrings.MessageExportSurfaceContourAnalysisHeader;
                    break;
                case SurfaceAnalysisType.DirectionData:
                    returnValue = MessageStrings.MessageExportSurfaceDirectionAnalysisHeader;
                    break;
                case SurfaceAnalysisType.ElevationData:
                    returnValue = MessageStrings.MessageExportSurfaceElevationAnalysisHeader;
                    break;
                case SurfaceAnalysisType.SlopeArrowData:
                    returnValue = MessageStrings.MessageExportSurfaceSlopeArrowAnalysisHeader;
                    break;
                case SurfaceAnalysisType.SlopeData:
                    returnValue = MessageStrings.MessageExportSurfaceSlopeAnalysisHeader;
                    break;
                case SurfaceAnalysisType.UserDefinedContourData:
                    returnValue = MessageStrings.MessageStringExportUserContourAnalysisHeader;
                    break;
            }
            return returnValue;
        }

        /// <summary>
        /// Display name of the analysis, filled into the not-applied message in ExportAnalysis.
        /// </summary>
        internal static string GetLocalizedAnalysis(SurfaceAnalysisType type)
        {
            string returnValue = "";
            switch (type)
            {
                case SurfaceAnalysisType.ContourData:
                    returnValue = ObjectNames.AnalysisContours;
                    break;
                case SurfaceAnalysisType.DirectionData:
                    returnValue = ObjectNames.AnalysisDirections;
                    break;
                case SurfaceAnalysisType.ElevationData:
                    returnValue = ObjectNames.AnalysisElevations;
                    break;
                case SurfaceAnalysisType.SlopeArrowData:
                    returnValue = ObjectNames.AnalysisSlopeArrows;
                    break;
                case SurfaceAnalysisType.SlopeData:
                    returnValue = ObjectNames.AnalysisSlopes;
                    break;
                case SurfaceAnalysisType.UserDefinedContourData:
                    returnValue = ObjectNames.AnalysisUserContours;
                    break;
            }
            return returnValue;
        }

        /// <summary>
        /// Sets the plan visibility flag for the analysis on the style passed in, changing its
        /// display settings in place. Other flags are left as they are, and an unmatched type
        /// changes nothing.
        /// </summary>
        internal static void TurnOnDisplayStyle(ISurfaceStyle surfaceStyle, SurfaceAnalysisType type)
        {
            ISurfaceDisplayStyle displayStyle = surfaceStyle.DisplayStyle;
            switch (type)
            {
                case SurfaceAnalysisType.ContourData:
                    displayStyle.AnalysisContoursPlanVisibility = true;
                    break;
                case SurfaceAnalysisType.DirectionData:
                    displayStyle.AnalysisDirectionPlanVisibility = true;
                    break;
                case SurfaceAnalysisType.ElevationData:
                    displayStyle.AnalysisElevationsPlanVisibility = true;
                    break;
                case SurfaceAnalysisType.SlopeArrowData:
                    displayStyle.AnalysisSlopeArrowsPlanVisibility = true;
                    break;
                case SurfaceAnalysisType.SlopeData:
                    displayStyle.AnalysisSlopesPlanVisibility = true;
                    break;
                case SurfaceAnalysisType.UserDefinedContourData:
                    displayStyle.AnalysisUserContoursPlanVisibility = true;
                    break;
            }
        }

        /// <summary>
        /// Writes a copy of an analysis file beside the original. Each item keeps its own text but
        /// takes its styling from the mirror item at the other end of the list, which reverses the
        /// color order. The new name is the original name plus "-", the inverted resource word and
        /// the analysis extension. data must hold at least one item, since data[0] supplies the
        /// type for the header.
        /// </summary>
        internal static string InvertAnalysisFile(string fileName, List<ISurfaceAnalysisData> data, bool invertColorsOnly)
        {
            // Create file name.
            string returnValue = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + "-" + MessageStrings.MessageInverted + "." + analysisExtension);

            // Create new temp data list.
            List<ISurfaceAnalysisData> newData = new List<ISurfaceAnalysisData>();

            // Get the type of analysis.
            SurfaceAnalysisType type = data[0].Type;

            // Validate the new data.
            for (int i = 0; i < data.Count; i++)
            {
                // Item i is paired with item Count-1-i. With 4 items, 0↔3 and 1↔2; with 5, the
                // middle item 2 pairs with itself and keeps its styling. The mirror is cast to the
                // same interface as item i, so the items are expected to share the one type taken
                // from data[0].
                if (data[i].Type == SurfaceAnalysisType.ContourData)
                {
                    // The copy is a new object built from the item's text, so setting its fields
                    // does not alter the source list.
                    ISurfaceAnalysisContourData newItem = new SurfaceAnalysisContourData(data[i].ToString());
                    newItem.MajorColor = ((ISurfaceAnalysisContourData)data[data.Count - 1 - i]).MajorColor;
                    newItem.MinorColor = ((ISurfaceAnalysisContourData)data[data.Count - 1 - i]).MinorColor;
                    // With invertColorsOnly false, line weights and linetypes of both minor and
                    // major contours are mirrored as well as the colors.
                    if (!invertColorsOnly)
                    {
                        newItem.MinorLineWeight = ((ISurfaceAnalysisContourData)data[data.Count - 1 - i]).MinorLineWeight;
                        newItem.MajorLineWeight = ((ISurfaceAnalysisContourData)data[data.Count - 1 - i]).MajorLineWeight;
                        newItem.MinorLinetype = ((ISurfaceAnalysisContourData)data[data.Count - 1 - i]).MinorLinetype;
                        newItem.MajorLinetype = ((ISurfaceAnalysisContourData)data[data.Count - 1 - i]).MajorLinetype;
                    }
                    newData.Add(newItem);
                }
                else if (data[i].Type == SurfaceAnalysisType.DirectionData)
                {
                    // Direction, elevation, slope-arrow and slope items each mirror only their
                    // color scheme.
                    ISurfaceAnalysisDirectionData newItem = new SurfaceAnalysisDirectionData(data[i].ToString());
                    newItem.ColorScheme = ((ISurfaceAnalysisDirectionData)data[data.Count - 1 - i]).ColorScheme;
                    newData.Add(newItem);
                }
                else if (data[i].Type == SurfaceAnalysisType.ElevationData)
                {
                    ISurfaceAnalysisElevationData newItem = new SurfaceAnalysisElevationsData(data[i].ToString());
                    newItem.ColorScheme = ((ISurfaceAnalysisElevationData)data[data.Count - 1 - i]).ColorScheme;
                    newData.Add(newItem);
                }
                else if (data[i].Type == SurfaceAnalysisType.SlopeArrowData)
                {
                    ISurfaceAnalysisSlopeArrowData newItem = new SurfaceAnalysisSlopeArrowData(data[i].ToString());
                    newItem.ColorScheme = ((ISurfaceAnalysisSlopeArrowData)data[data.Count - 1 - i]).ColorScheme;
                    newData.Add(newItem);
                }
                else if (data[i].Type == SurfaceAnalysisType.SlopeData)
                {
                    ISurfaceAnalysisSlopeData newItem = new SurfaceAnalysisSlopeData(data[i].ToString());
                    newItem.ColorScheme = ((ISurfaceAnalysisSlopeData)data[data.Count - 1 - i]).ColorScheme;
                    newData.Add(newItem);
                }
                else if (data[i].Type == SurfaceAnalysisType.UserDefinedContourData)
                {
                    ISurfaceAnalysisUserContourData newItem = new SurfaceAnalysisUserContourData(data[i].ToString());
                    // User contours mirror their single color.
                    newItem.Color = ((ISurfaceAnalysisUserContourData)data[data.Count - 1 - i]).Color;
                    newData.Add(newItem);
                }
            }

            // Write the file.
            WriteAnalysisToFile(returnValue, GetAnalysisFileHeader(type), newData);

            // Return the file name.
            if (File.Exists(returnValue))
            {
                // FileMode.Create in the writer replaces any earlier inverted file of the same
                // name, so repeated runs overwrite it rather than add copies.
                return returnValue;
            }
            else
            {
                return "";
            }
        }
    }
}

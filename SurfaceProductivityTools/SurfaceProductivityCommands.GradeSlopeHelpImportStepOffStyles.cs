/*
 * Provides three AutoCAD commands: one traces a constant grade across a Civil 3D surface into a
 * feature line or polyline, one opens a help page, and one loads extended feature line offset
 * styles from XML. The grading command first checks the license and loads settings, then asks for
 * a surface. It then asks for a start point, where the user may also change options, and shows two
 * candidate downhill or uphill directions. After the user picks a direction, it walks triangle by
 * triangle across the surface and builds the output from the collected points. Settings are saved
 * only when the command runs to its normal end; every early return skips the save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using CysaVia;
using MELMEVEX_Logger;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;
using SolsaTix.Modules;
using SolsaTix.Objects;
using SolsaTix.Objects.Styles;
using ZaldeRia.Modules;
using ZaldeRia.Objects;
using BridaLor;
using CalviVex;
using CalviVex.Localization;
using CalviVex.Modules;
using SynoDor;
using Settings;
using SynoDor.Styles.StyleCollections;


namespace SurfaceProductivityTools
{
  public partial class SurfaceProductivityCommands : Autodesk.AutoCAD.Runtime.IExtensionApplication
   {
      /// <summary>
      /// Starts the grading workflow. Each nested loop re-prompts instead of exiting, so a bad
      /// point or an option change returns the user to the prompt they were at.
      /// </summary>
      [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptGradeSlopeAlongSurface")]
      public static void GradeSlopeAlongSurfaceCommand()
      {
         // Without a license the command returns silently before touching the drawing or the
         // settings.
         if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

         try
         {
            // The command needs at least one surface in the drawing, so the check runs before any
            // prompt.
            if (Civil3D.Surfaces(false).Count > 0)
            {
               LorroRen.Interfaces.ILog log = Globals.Application.Logger.CreateLog();

               SettingsCollection settingsCollection = appDataObject.ReadSettings(false);
               // Settings are looked up by type in the shared collection. If that type is missing,
               // defaults are used and the user is told.
               SettingsGradeSlopeAlongSurface settings = settingsCollection.GetSettingsByType(typeof(SettingsGradeSlopeAlongSurface)) as SettingsGradeSlopeAlongSurface;
               if (settings == null)
               {
                  settings = new SettingsGradeSlopeAlongSurface();
                  AutoCAD.Active.WriteMessage(System.Environment.NewLine + ErrorMessages.ErrorSettingsWereEmpty);
               }

               // The value starts as true so that a prompt which returns no entity without setting
               // it is still treated as "not canceled" and falls through to the surface list
               // dialog.
               bool? canceled = true;
               Autodesk.AutoCAD.DatabaseServices.ObjectId surfaceId = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
               Autodesk.AutoCAD.Geometry.Point3d point = new Autodesk.AutoCAD.Geometry.Point3d();
               surfaceId = Selections.PromptForEntityByType<Autodesk.Civil.DatabaseServices.Surface>(AutoCAD.Active.Editor, PromptStrings.PromptSelectSurfaceOrClick, ref point, ref canceled);

               // A null id has two meanings: an explicit cancel, handled by returning, or a click
               // or Enter with no entity, handled by offering the list of all surfaces.
               if (surfaceId == Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
               {
                  if (canceled == false)
                  {
                     AutoCAD.Active.WriteMessage(System.Environment.NewLine + MessageStrings.MessageCommandCanceled);
                     return;
                  }

                  Dlg_Container dlg_container = BridaLor.DialogHelper.SelectSurfaces(LorroRen.Enums.SurfaceSelectionType.AllSurfaces);

                  Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, dlg_container, true);

                  // DialogResult is nullable; only true counts as accepting the dialog, while
                  // false and null both leave surfaceId null.
                  canceled = dlg_container.DialogResult;
                  if (canceled == true)
                  {
                     VmEntitySelector selector = dlg_container.DataContext as VmEntitySelector;
                     // An empty selection leaves surfaceId null, so the command falls through to
                     // the "nothing selected" message below.
                     if (!string.IsNullOrEmpty(selector.SelectedEntityName)) surfaceId = Civil3D.SurfaceByName(selector.SelectedEntityName, null, null).ObjectId;
                  }
               }

               if (surfaceId != Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
               {
                  ISurface surface = new Surface(surfaceId);
                  // These six options are accepted at the start point prompt. Each one is handled
                  // by the keyword loop below, which then prompts for the point again.
                  List<string> keywords = new List<string>();
                  keywords.Add(Keywords.KeywordGrade);
                  keywords.Add(Keywords.KeywordSlope);
                  keywords.Add(Keywords.KeywordVertices);
                  keywords.Add(Keywords.KeywordLength);
                  keywords.Add(Keywords.KeywordElevation);
                  keywords.Add(Keywords.KeywordSettings);

                  string keyword = "";
                  bool returnNotNull = false;
                  string prevKeyword = "";
                  string message1 = "";

                  // The outer loop repeats the whole start point stage when no valid grading
                  // direction exists at the chosen point (doPoint set true further down).
                  bool doPoint = true;
                  while (doPoint)
                  {
                     IPoint startPoint;
                     List<string> onOffKeywords;
                     while (true)
                     {
                        // doPoint is cleared here on each pass, so the outer loop runs again only
                        // if the direction stage sets it back to true.
                        doPoint = false;
                        startPoint = new Point(Selections.PromptForPoint(AutoCAD.Active.Editor,
                                                                         PromptStrings.PromptGradeAlongSurfaceStartPoint,
                                                                         ref returnNotNull,
                                                                         ref keyword,
                                                                         keywords));
                        // A picked point with Z equal to zero takes its elevation from the
                        // surface. A point with a nonzero Z keeps it for now, but its Z is
                        // replaced with the surface elevation before any grading starts.
                        if (startPoint.Z == 0) startPoint.Z = surface.ElevationAtLocation(startPoint);

                        onOffKeywords = new List<string> { Keywords.KeywordOn, Keywords.KeywordOff };

                        // The loop is left when a keyword was entered or when the prompt returned
                        // nothing. Only a plain picked point goes on to the on-surface check.
                        if (!(string.IsNullOrEmpty(keyword) & returnNotNull == true)) break;
                        if (surface.PointIsOnSurface(startPoint)) break;
                        AutoCAD.Active.WriteMessage(System.Environment.NewLine + ErrorMessages.ErrorSelectedPointNotOnSurface);

                        // When a point lies off the surface, the keyword is reset to the last
                        // option handled before the prompt runs again.
                        keyword = prevKeyword;
                     }

                     // Each pass handles one option and then prompts for the start point again.
                     // The loop ends once a prompt returns a point or nothing instead of a
                     // keyword.
                     while (!string.IsNullOrEmpty(keyword))
                     {
                        if (keyword == Keywords.KeywordGrade)
                        {
                           prevKeyword = keyword;
                           // Grade and Slope both write the same settings.Slope value; they differ
                           // only in how the helper prompts for it.
                           settings.Slope = GradeSlopeAlongSurface.PromptForGrade(settings.Slope);
                        }

                        else if (keyword == Keywords.KeywordSlope)
                        {
                           prevKeyword = keyword;
                           settings.Slope = GradeSlopeAlongSurface.PromptForSlope(settings.Slope);
                        }

                        else if (keyword == Keywords.KeywordVertices)
                        {
                           prevKeyword = keyword;

                           string kw = settings.UseMaxLength ? Keywords.KeywordOn : Keywords.KeywordOff;
                           // The number prompt repeats while it keeps returning a keyword. Off
                           // turns the limit off and ends the loop, and any other keyword turns it
                           // on and asks again.
                           while (!string.IsNullOrEmpty(kw))
                           {
                              // The returned double is cast to int, which truncates it, so
                              // entering 12.9 stores 12 vertices.
                              settings.MaximumVertices = (int)Selections.PromptForDouble(AutoCAD.Active.Editor,
                                                                        string.Format(PromptStrings.PromptGradeAlongSurfaceMaxVertices, message1),
                                                                        ref kw,
                                                                        settings.MaximumVertices,
                                                                        onOffKeywords);

                              if (kw == Keywords.KeywordOff)
                              {
                                 settings.UseMaxVertices = false;
                                 break;
                              }
                              settings.UseMaxVertices = true;
                           }

                           if (settings.UseMaxVertices) AutoCAD.Active.WriteMessage(System.Environment.NewLine + string.Format(MessageStrings.MessageGradeAlongSurfaceMaxVerticesSetToValue, settings.MaximumVertices));
                           else AutoCAD.Active.WriteMessage(System.Environment.NewLine + MessageStrings.MessageGradeAlongSurfaceMaxVerticesTurnedOff);

                        }

                        else if (keyword == Keywords.KeywordLength)
                        {
                           prevKeyword = keyword;

                           string kw = settings.UseMaxLength ? Keywords.KeywordOn : Keywords.KeywordOff;
                           while (!string.IsNullOrEmpty(kw))
                           {
                              // Works the same way as the vertices prompt, but MaximumLength keeps
                              // the full double value.
                              settings.MaximumLength = Selections.PromptForDouble(AutoCAD.Active.Editor,
                                                                        string.Format(PromptStrings.PromptGradeAlongSurfaceMaxLength, message1),
                                                                        ref kw,
                                                                        settings.MaximumLength,
                                                                        onOffKeywords);

                              if (kw == Keywords.KeywordOff)
                              {
                                 settings.UseMaxLength = false;
                                 break;
                              }
                              settings.UseMaxLength = true;
                           }

                           if (settings.UseMaxLength) AutoCAD.Active.WriteMessage(System.Environment.NewLine + string.Format(MessageStrings.MessageGradeAlongSurfaceMaxLengthSetToValue, settings.MaximumLength));
                           else AutoCAD.Active.WriteMessage(System.Environment.NewLine + MessageStrings.MessageGradeAlongSurfaceMaxLengthTurnedOff);
                        }

                        else if (keyword == Keywords.KeywordElevation)
                        {
                           prevKeyword = keyword;

                           string kw = settings.UseMaxLength ? Keywords.KeywordOn : Keywords.KeywordOff;
                           while (!string.IsNullOrEmpty(kw))
                           {
                              // The elevation change limit uses the same on/off prompt pattern as
                              // the length limit.
                              settings.MaximumElevationChange = Selections.PromptForDouble(AutoCAD.Active.Editor,
                                                                        string.Format(PromptStrings.PromptGradeAlongSurfaceMaxElevation, message1),
                                                                        ref kw,
                                                                        settings.MaximumElevationChange,
                                                                        onOffKeywords);

                              if (kw == Keywords.KeywordOff)
                              {
                                 settings.UseMaxElevChange = false;
                                 break;
                              }
                              settings.UseMaxElevChange = true;
                           }

                           if (settings.UseMaxElevChange) AutoCAD.Active.WriteMessage(System.Environment.NewLine + string.Format(MessageStrings.MessageGradeAlongSurfaceMaxElevationSetToValue, settings.MaximumElevationChange));
                           else AutoCAD.Active.WriteMessage(System.Environment.NewLine + MessageStrings.MessageGradeAlongSurfaceMaxElevationTurnedOff);
                        }

                        else if (keyword == Keywords.KeywordSettings)
                        {
                           prevKeyword = keyword;
                           // Opens the settings dialog for this settings type. The collection is
                           // passed by ref, so the dialog can replace it.
                           ZaldeRia.Objects.DialogHelper.ShowSettings(ref settingsCollection, typeof(SettingsGradeSlopeAlongSurface), appDataObject.appData.AppName);
                        }

                        // Prompts for the start point again after an option is handled, using the
                        // same break rules as the first prompt.
                        while (true)
                        {
                           startPoint = new Point(Selections.PromptForPoint(AutoCAD.Active.Editor,
                                                                            PromptStrings.PromptGradeAlongSurfaceStartPoint,
                                                                            ref returnNotNull,
                                                                            ref keyword,
                                                                            keywords));
                           if (!(string.IsNullOrEmpty(keyword) & returnNotNull == true)) break;
                           if (surface.PointIsOnSurface(startPoint)) break;

                           AutoCAD.Active.WriteMessage(System.Environment.NewLine + ErrorMessages.ErrorSelectedPointNotOnSurface);
                           keyword = prevKeyword;
                        }
                     }

                     // returnNotNull false here means the point prompt ended without a value, so
                     // the command stops without saving settings.
                     if (returnNotNull == false)
                     {
                        AutoCAD.Active.WriteMessage(System.Environment.NewLine + MessageStrings.MessageCommandCanceled);
                        return;
                     }

                     startPoint.Z = surface.ElevationAtLocation(startPoint);
                     // Grading begins in the triangle under the start point. Without one there is
                     // no plane to work out a direction from.
                     ISurfaceTriangle surfaceTriangle = surface.TriangleAtPoint(startPoint);

                     if (surfaceTriangle == null)
                     {
                        AutoCAD.Active.WriteMessage(System.Environment.NewLine + ErrorMessages.ErrorGradeSlopeAlongSurfaceNoTriangleSelected);
                        return;
                     }

                     bool doLoop = true;
                     double angle1 = double.NaN;
                     double angle2 = double.NaN;
                     IPoint point1 = new Point(0, 0, 0);
                     bool isAscending = true;
                     while (doLoop)
                     {
                        // A zero or positive slope grades uphill and a negative one downhill. The
                        // value is recomputed on each pass because the user can change the slope
                        // inside this loop.
                        isAscending = settings.Slope >= 0;
                        // Two candidate directions are computed, main and secondary. A NaN means
                        // that direction cannot hold the slope on this triangle.
                        angle1 = GradeSlopeAlongSurface.GetSlopeAngle(surface, surfaceTriangle, startPoint, settings.Slope, isAscending, false);
                        angle2 = GradeSlopeAlongSurface.GetSlopeAngle(surface, surfaceTriangle, startPoint, settings.Slope, isAscending, true);

                        // When neither direction works, doPoint sends control back to the start
                        // point prompt instead of ending the command.
                        if (double.IsNaN(angle1) & double.IsNaN(angle2))
                        {
                           doPoint = true;
                           AutoCAD.Active.WriteMessage(System.Environment.NewLine + MessageStrings.MessageNoValidDirectionsToGrade);
                           break;
                        }

                        // Transient markers show the start point and both candidate leaders. They
                        // are cleared before any redraw, exit or output.
                        AutoCAD.Graphics.DrawMarkers(GradeSlopeAlongSurface.Crosshairs(startPoint), Autodesk.AutoCAD.GraphicsInterface.TransientDrawingMode.Main);

                        AutoCAD.Graphics.DrawMarkers(GradeSlopeAlongSurface.MainLeader(startPoint, angle1), Autodesk.AutoCAD.GraphicsInterface.TransientDrawingMode.Main);
                        AutoCAD.Graphics.DrawMarkers(GradeSlopeAlongSurface.SecondaryLeader(startPoint, angle2), Autodesk.AutoCAD.GraphicsInterface.TransientDrawingMode.Main);

                        // pick the next point
                        startPoint.Z = surface.ElevationAtLocation(startPoint);

                        // Only Grade and Slope are accepted while picking a direction. Either one
                        // clears the markers and repeats this loop so the leaders are redrawn for
                        // the new slope.
                        List<string> kwords = new List<string>() { Keywords.KeywordGrade, Keywords.KeywordSlope };
                        string kword = "";
                        returnNotNull = false;

                        point1 = new Point(Selections.PromptForPoint(AutoCAD.Active.Editor,
                                                                PromptStrings.PromptGradeAlongSurfacePickDirection,
                                                                ref returnNotNull,
                                                                ref kword,
                                                                kwords));

                        if (!string.IsNullOrEmpty(kword))
                        {
                           if (kword == Keywords.KeywordGrade)
                           {
                              prevKeyword = kword;
                              settings.Slope = GradeSlopeAlongSurface.PromptForGrade(settings.Slope);
                           }

                           else if (kword == Keywords.KeywordSlope)
                           {
                              prevKeyword = kword;
                              settings.Slope = GradeSlopeAlongSurface.PromptForSlope(settings.Slope);
                           }

                           AutoCAD.Graphics.ClearMarkers();
                           GradeSlopeAlongSurface.ClearGraphicObjects();
                        }

                        else doLoop = false;

                        // The picked point only tells the code which leader it is nearest to, so a
                        // zero Z is filled from the surface.
                        if (point1.Z == 0) point1.Z = surface.ElevationAtLocation(point1);
                     }

                     // Clears the leaders drawn for a point that could not be graded before asking
                     // for a new start point.
                     if (doPoint)
                     {
                        AutoCAD.Graphics.ClearMarkers();
                        GradeSlopeAlongSurface.ClearGraphicObjects();
                        continue;
                     }

                     if (!returnNotNull)
                     {
                        AutoCAD.Active.WriteMessage(System.Environment.NewLine + MessageStrings.MessageCommandCanceled);
                        AutoCAD.Graphics.ClearMarkers();
                        GradeSlopeAlongSurface.ClearGraphicObjects();
                        return;
                     }

                     double angle = angle1;
                     bool secondary = false;

                     // The pick chooses between the two leaders. The secondary flag is kept so
                     // that each later triangle uses the same branch of GetSlopeAngle.
                     if (!GradeSlopeAlongSurface.IsPickClosestToMainSlope(point1))
                     {
                        angle = angle2;
                        secondary = true;
                     }

                     // The collected points become the vertices of the output. The start point is
                     // always the first vertex.
                     List<IPoint> surfacePoints = new List<IPoint>();
                     surfacePoints.Add(startPoint);

                     IPoint prevTriPt = startPoint;
                     ISurfaceTriangle prevTing = surfaceTriangle;
                     bool doWhile = true;
                     while (doWhile)
                     {
                        // The probe point is set one unit beyond the triangle's longest length, so
                        // the segment always leaves the triangle. For example, a MaximumLength of
                        // 10 puts the probe 11 units along the angle.
                        IPoint pt = SolsaTix.Modules.Math.PolarPoint(prevTriPt, angle, prevTing.MaximumLength + 1);

                        // The exit point on the current triangle's edge becomes the next vertex
                        // once its elevation is read from the surface.
                        IPoint pt1 = prevTing.GetIntersectionAlongLine(prevTriPt, pt);

                        try
                        {
                           IPoint pt2 = new Point(pt1.X, pt1.Y, surface.ElevationAtLocation(pt1));

                           double grade = prevTriPt.GetGradeToPoint(pt2);
                           // The step is kept only while the measured grade stays within 1 of the
                           // target slope in absolute value. Otherwise tracing stops without
                           // adding the point.
                           if (System.Math.Abs(grade) - System.Math.Abs(settings.Slope) < 1)
                           {
                              try
                              {
                                 // Crossing into the neighbouring triangle starts the next step.
                                 // Its angle is recomputed at that triangle's center, so the path
                                 // bends to hold the slope on each face.
                                 ISurfaceTriangle triangle = prevTing.GetNeighboringTriangle(pt2);
                                 angle = GradeSlopeAlongSurface.GetSlopeAngle(surface, triangle, triangle.CenterPoint, settings.Slope, isAscending, secondary);

                                 IPoint badpoint = null;
                                 // Checks the vertex, length and elevation limits in the settings
                                 // against the points collected so far. On failure it returns the
                                 // point at which the output should end.
                                 bool ok = GradeSlopeAlongSurface.ControlCreationCheck(settings, surfacePoints, pt2, out badpoint);

                                 if (ok == true)
                                 {
                                    surfacePoints.Add(pt2);
                                    prevTriPt = pt2;
                                    prevTing = triangle;
                                 }
                                 else
                                 {
                                    // The stopping point from the limit check is added as the last
                                    // vertex and tracing ends.
                                    surfacePoints.Add(badpoint);
                                    doWhile = false;
                                 }
                              }
                              catch (System.Exception)
                              {
                                 AutoCAD.Active.WriteMessage(System.Environment.NewLine + ErrorMessages.ErrorSelectedPointNotOnSurface);
                                 // If no neighbouring triangle is found, for example at the
                                 // surface edge, the exit point is still kept as the last vertex
                                 // before stopping.
                                 surfacePoints.Add(pt2);
                                 doWhile = false;
                              }
                           }
                           else
                           {
                              doWhile = false;
                           }
                        }
                        catch (System.Exception)
                        {
                           // If the exit point has no surface elevation, the step is dropped and
                           // tracing stops with the points gathered so far.
                           AutoCAD.Active.WriteMessage(System.Environment.NewLine + ErrorMessages.ErrorSelectedPointNotOnSurface);
                           doWhile = false;
                        }
                     }

                     Autodesk.AutoCAD.Geometry.Point3dCollection coordinates = new Autodesk.AutoCAD.Geometry.Point3dCollection();
                     // Each collected point is cast to Point to read its AutoCAD coordinate form.
                     foreach (Point pt in surfacePoints) coordinates.Add(pt.AsPoint3d);
                     Autodesk.AutoCAD.DatabaseServices.ObjectId newLineId = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
                     if (settings.OutputObjectType == ObjectNames.FeatureLine)
                     {
                        // A site name that is empty or contains the "not assigned" list text
                        // creates the feature line without a site.
                        if (string.IsNullOrEmpty(settings.FeatureLineSite) || settings.FeatureLineSite.Contains(UIStrings.ListItemNotAssigned))
                           newLineId = Civil3D.CreateFeatureLine(coordinates);

                        else
                           newLineId = Civil3D.CreateFeatureLine(coordinates, Civil3D.SiteIdByName(settings.FeatureLineSite));

                        // A style is applied only when one is named; otherwise the feature line
                        // keeps whatever style it was created with.
                        if (!string.IsNullOrEmpty(settings.FeatureLineStyle) && !settings.FeatureLineStyle.Contains(UIStrings.ListItemNotAssigned))
                        {
                           IFeatureLine newLine = new FeatureLine(newLineId);
                           newLine.Style = new FeatureLineStyle(Civil3D.Styles.FeatureLineStyleId(settings.FeatureLineStyle));
                        }

                     }

                     else if (settings.OutputObjectType == ObjectNames.Polyline2d) newLineId = AutoCAD.CreatePolyline(coordinates);

                     else if (settings.OutputObjectType == ObjectNames.Polyline3d) newLineId = AutoCAD.CreatePolyline3d(coordinates);

                     // The layer change runs for every output type whenever a layer name is set.
                     if (!string.IsNullOrEmpty(settings.OutputLayer)) AutoCAD.Layers.ChangeLayer(newLineId, AutoCAD.Layers.LayerId(settings.OutputLayer));

                     AutoCAD.Graphics.ClearMarkers();
                     GradeSlopeAlongSurface.ClearGraphicObjects();
                     // Reports the output type, the vertex count and the slope times 100, so a
                     // slope of 0.05 prints as 5.
                     if (!newLineId.IsNull) AutoCAD.Active.WriteMessage(System.Environment.NewLine + string.Format(MessageStrings.MessageGradeAlongSurfaceOutputCreated, settings.OutputObjectType, coordinates.Count, settings.Slope * 100));
                  }
               }

               else AutoCAD.Active.WriteMessage(System.Environment.NewLine + ErrorMessages.ErrorNothingSelected);

               // save settings to app data
               settingsCollection.ReplaceSettings(settings);
               // Saves the edited settings object back to app data so the next run starts with the
               // same slope and limits.
               GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
            }

            else AutoCAD.Active.WriteMessage(System.Environment.NewLine + ErrorMessages.ErrorNoSurfacesInDrawingExitCommand);
         }
         catch (System.Exception ex)
         {
            // Any failure in the command is caught here and written to the console instead of
            // being shown in AutoCAD.
            Console.WriteLine(ex.Message);
            Console.WriteLine(ex.StackTrace);
         }
      }

      /// <summary>
      /// NoUndoMarker keeps this command out of the drawing's undo history, since it only opens
      /// help.
      /// </summary>
      [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_SptHelp", Autodesk.AutoCAD.Runtime.CommandFlags.NoUndoMarker)]
      public static void HelpCommand()
      {
         // The help location is built as a file Uri, and LocalPath turns it back into a plain file
         // system path for the existence check.
         string helpPath = SurfaceProductivityCommands.GetHelpFileLocation().LocalPath;

         if (!File.Exists(helpPath))
         {
            UiUtility.ShowMessageBoxError("Error", "Unable to locate the help file", helpPath);
            return;
         }
         // Opens the help file with an empty topic, so it shows from its start.
         Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(helpPath, "");
      }

      /// <summary>
      /// Finds the help page by going two folders above the assembly's folder and then into
      /// Resources. For example, an assembly in root\bin\Debug resolves to root\Resources.
      /// </summary>
      public static System.Uri GetHelpFileLocation()
      {
         string localPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
         string devLevel = Directory.GetParent(Directory.GetParent(localPath).FullName).FullName;

         string helpName = "RalvaBex.html";

         string helpFile = "";

         helpFile = Path.Combine(devLevel, "Resources", helpName);

         return new System.Uri(helpFile);
      }

      /// <summary>
      /// Loads extended feature line offset styles from an XML file the user picks and reports how
      /// many were added.
      /// </summary>
      [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_ImportExtendStepOffStyles")]
      public static void ImportExtendStepOffStylesCommand()
      {
         if (!CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

         var openFileDlg = new OpenFileDialog();
         openFileDlg.Title = UIStrings.WindowTitleSelectExportedLabelsFile;
         // The dialog opens in the folder of the current drawing. If a file with the default
         // export name is there, it is preselected.
         openFileDlg.InitialDirectory = Path.GetDirectoryName(AutoCAD.Active.Document.Name);
         openFileDlg.Filter = UIStrings.FileSelectionFilterXMLFiles;
         // FilterIndex is 1-based, so this selects the second entry of the filter string.
         openFileDlg.FilterIndex = 2;
         openFileDlg.RestoreDirectory = true;

         if (File.Exists(Path.Combine(openFileDlg.InitialDirectory, "ExportFLExtendedOffsets.xml")))
         {
            openFileDlg.FileName = Path.Combine(openFileDlg.InitialDirectory, "ExportFLExtendedOffsets.xml");

         }

         if (openFileDlg.ShowDialog() == DialogResult.OK)
         {
            string fileName2 = openFileDlg.FileName;
            using (StreamReader reader = new StreamReader(fileName2))
            {
               AutoCAD.Active.WriteMessage(System.Environment.NewLine + "Importing Extended Feature Line Offset Styles.");

               try
               {
                  // The count is taken before loading so it can be compared after the shared
                  // collection is replaced.
                  int mycount = StylesCollections.ExtendedFeatureLineOffsetsCollection.Count;
                  XmlSerializer serializer = new XmlSerializer(typeof(ExtFeatureLineOffsetsCollection));
                  // Deserializing replaces the whole shared collection with the file's contents. A
                  // failed cast leaves it null, and the Count call below then throws into the
                  // catch.
                  StylesCollections.ExtendedFeatureLineOffsetsCollection = serializer.Deserialize(reader) as ExtFeatureLineOffsetsCollection;

                  int mycount2 = StylesCollections.ExtendedFeatureLineOffsetsCollection.Count;
                  // Only a higher count is reported as an import. An equal or lower count gives
                  // the "no new styles" message.
                  if (mycount2 > mycount) AutoCAD.Active.WriteMessage(System.Environment.NewLine + string.Format("Imported {0} styles.", mycount2 - mycount));
                  else AutoCAD.Active.WriteMessage(System.Environment.NewLine + "No new offset styles were imported.");
               }
               catch (System.Exception ex)
               {
                  // Logs the inner exception when there is one, since XmlSerializer wraps parse
                  // errors, and falls back to the outer exception.
                  Globals.Application.Logger.Current.Add(new LogData((ex.InnerException ?? ex).ToString(), "ImportExtendStepOffStylesCommand", @"C:\Users\devuser\Documents\GitHub\SurfaceProductivityTools\src\ZaldeRia\Commands\CommandImportExtendStepOffStyles.cs", 79));
                  Console.WriteLine(ex.Message);
                  Console.WriteLine(ex.InnerException);
               }
            }
         }
      }
   }
}

/*
 * Holds two AutoCAD commands. The first traces a profile or a section with a polyline between two
 * stations or offsets. It finds the views under the pick and asks which one to use when several
 * overlap. It then reads a start and an end value, either as a typed number or as a point inside
 * the view, orders them, calls the matching trace routine, reports the result and puts the
 * polyline on the layer from the saved settings. The trace settings are saved back on every path
 * past the license check. The second command lists the drawing's surfaces in a dialog; after OK,
 * it passes every entry not marked read-only to the VolumeSurface constructor.
 */
using System;
using System.Collections.Generic;
using CalviVex.Localization;
using SolsaTix.Modules;
using SolsaTix.Classes;
using SolsaTix.Objects;
using CalviVex.Modules;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using Settings;
using LogLevel = MELMEVEX_Logger.Enums.LogLevel;
using Math = System.Math;
using BridaLor.Views.TraceProfileSectionComponents;
using Autodesk.AutoCAD.ApplicationServices;
using MELMEVEX_AppCoreResources.UI;
using CalviVex.Core.Validation;
using static SolsaTix.Classes.AutoCAD;
using Civil3D = SolsaTix.Classes.Civil3D;

namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands
    {
        [CommandMethod("MELMEVEX_SptTraceProfile")]
        public static void TraceProfileOrSectionWithPolyCommand()
        {
            // A failed license check ends the command before settings are read.
            if (!CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
            CalviVex.Modules.Globals.Application.Logger.CreateLog();

            SettingsCollection allSettings = appDataObject.ReadSettings(false);
            SettingsTraceProfileSection userSettingsObject =
                allSettings.GetSettingsByType(typeof(SettingsTraceProfileSection)) as SettingsTraceProfileSection;

            // With no stored settings of this type, defaults are used; they are saved on every
            // later exit.
            if (userSettingsObject == null)
            {
                userSettingsObject = new SettingsTraceProfileSection();
                Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSettingsWereEmpty);
            }


            // Select profile entity:
            Point3d pickPointProfileView = new Point3d();
            bool? from3D = false;
            List<Type> typesProfileEntity = new List<Type>()
            {
                typeof(Profile),
                typeof(Autodesk.Civil.DatabaseServices.Section)
            };
            // The pick point is kept because the views are looked up at that location, not from
            // the entity itself.
            ObjectId profileEntityId = Selections.PromptForEntityByType(Active.Editor, 
                Environment.NewLine + PromptStrings.PromptSelectProfileOrSection, typesProfileEntity, out pickPointProfileView, out from3D);
            // Settings are saved even on this early exit, so defaults created above are stored.
            if (profileEntityId == ObjectId.Null)
            {
                Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNoProfileOrSectionSelected);
                allSettings.ReplaceSettings(userSettingsObject);
                GenSettingsFunctions.SaveSettings(appDataObject.appData, allSettings);
                return;
            }

            // Select which profile view to use if more than one is found:
            bool isProfileViewEntity = profileEntityId.ObjectClass != RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Section));

            // If no view is found at the pick point, this stays null and is passed on as
            // ObjectId.Null.
            ObjectId profileViewId = ObjectId.Null;

            ObjectIdCollection profileViewIds = new ObjectIdCollection();

            // NaN marks "no value yet"; the end prompt runs only when the start is not NaN, and
            // the trace runs only when the end is not NaN.
            double pvStartStation = double.NaN;
            double pvEndStation = double.NaN;
            double pickedElevation = 0;

            // Profiles are matched with profile views and sections with section views found at the
            // same pick point.
            if (isProfileViewEntity)
                profileViewIds = Civil3D.ProfileView.GetProfileViews(pickPointProfileView);
            else
                profileViewIds = Civil3D.SectionView.GetSectionViews(pickPointProfileView);

            // With more than one view at the pick point, the user picks the view directly; with
            // exactly one, it is used without asking.
            if (profileViewIds.Count > 1)
            {
                // select a profile view
                Point3d pickPointProfileView2 = new Point3d();
                if (isProfileViewEntity)
                {
                    profileViewId = Selections.PromptForEntityByType<ProfileView>(Active.Editor, PromptStrings.PromptSelectProfileView, out pickPointProfileView2, out from3D);
                }
                else
                {
                    profileViewId = Selections.PromptForEntityByType<SectionView>(Active.Editor, PromptStrings.PromptSelectSectionView, out pickPointProfileView2, out from3D);
                }
            }
            else if (profileViewIds.Count == 1)
            {
                profileViewId = profileViewIds[0];
            }

            // Select start point or station:
            PromptPointOptions pPtOpts;
            // Arbitrary input lets the user type a station (profile) or an offset (section)
            // instead of picking a point; typed text comes back with Keyword status.
            if (isProfileViewEntity)
            {
                pPtOpts = new PromptPointOptions(Environment.NewLine + PromptStrings.PromptPickStartPointOrStation);
                pPtOpts.AllowArbitraryInput = true;
            }
            else
            {
                pPtOpts = new PromptPointOptions(Environment.NewLine + PromptStrings.PromptPickStartPointOrOffset);
                pPtOpts.AllowArbitraryInput = true;
            }
                
            PromptPointResult pPtRes = null;
            // A null result means the input was rejected, so the prompt repeats; a parsed number,
            // an in-view point, a cancel or any other status ends the loop.
            while (pPtRes == null)
            {
                pPtRes = Active.Editor.GetPoint(pPtOpts);
                // Typed text that does not parse as a double is rejected. Text that does parse,
                // such as 125.5, is stored directly in pvStartStation without being checked
                // against the view.
                if (pPtRes.Status == PromptStatus.Keyword && !double.TryParse(pPtRes.StringResult, out pvStartStation))
                {
                    if (isProfileViewEntity)
                        Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorInputNotValidStation);
                    else
                        Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorInputNotValidOffset);
                    pPtRes = null;
                }
                if (pPtRes != null && pPtRes.Status == PromptStatus.OK)
                {
                    if (isProfileViewEntity)
                    {
                        // For a picked point, IsWithinView fills in the station and elevation from
                        // the view; a point outside it is rejected and the prompt repeats.
                        if (!Civil3D.ProfileView.IsWithinView(pPtRes.Value, profileViewId, 
                            ref pvStartStation, ref pickedElevation))
                        {
                            Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSelectedPointOutsideProfileView);
                            pPtRes = null;
                        }
                            
                    }
                    else if (!Civil3D.SectionView.IsWithinView(pPtRes.Value, profileViewId,
                            ref pvStartStation, ref pickedElevation))
                    {
                        Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSelectedPointOutsideSectionView);
                        pPtRes = null;
                    }
                }

                // Cancel leaves pvStartStation as it stands, and the NaN check below uses it to
                // decide whether to continue.
                if (pPtRes != null && pPtRes.Status == PromptStatus.Cancel) break; // break out when cancelled
            }

            // The end value is asked for only when pvStartStation holds a number.
            if (!double.IsNaN(pvStartStation))
            {
                // Select end point or station:
                if (isProfileViewEntity)
                    pPtOpts = new PromptPointOptions(Environment.NewLine + PromptStrings.PromptPickEndPointOrStation);
                else
                    pPtOpts = new PromptPointOptions(Environment.NewLine + PromptStrings.PromptPickEndPointOrOffset);
                pPtOpts.AllowArbitraryInput = true;
                pPtRes = null;
                while (pPtRes == null)
                {
                    pPtRes = Active.Editor.GetPoint(pPtOpts);
                    if (pPtRes.Status == PromptStatus.Keyword && !double.TryParse(pPtRes.StringResult, out pvEndStation))
                    {
                        if (isProfileViewEntity)
                            Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorInputNotValidStation);
                        else
                            Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorInputNotValidOffset);
                        // TryParse sets 0 on failure, so NaN is restored here; otherwise a later
                        // cancel would pass the NaN check below with an end value of 0.
                        pvEndStation = double.NaN;
                        pPtRes = null;
                    }
                    if (pPtRes != null && pPtRes.Status == PromptStatus.OK)
                    {
                        if (isProfileViewEntity)
                        {
                            if (!Civil3D.ProfileView.IsWithinView(pPtRes.Value, profileViewId, 
                                ref pvEndStation, ref pickedElevation))
                            {
                                Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSelectedPointOutsideProfileView);
                                pPtRes = null;
                            }

                        }
                        else if (!Civil3D.SectionView.IsWithinView(pPtRes.Value, profileViewId, 
                            ref pvEndStation, ref pickedElevation))
                        {
                            Active.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSelectedPointOutsideSectionView);
                            pPtRes = null;
                        }
                    }

                    if (pPtRes != null && pPtRes.Status == PromptStatus.Cancel) break; // break out when cancelled
                }

                if (!double.IsNaN(pvEndStation))
                {
                    // Make sure start station was higher than end station
                    if (pvEndStation < pvStartStation)
                    {
                        // For example, a start of 250 and an end of 100 are swapped to 100 and
                        // 250, so the trace routines always receive start <= end.
                        double temp = pvEndStation;
                        pvEndStation = pvStartStation;
                        pvStartStation = temp;
                    }

                    ObjectId newPolyId = ObjectId.Null;
                    if (isProfileViewEntity)
                    {
                        // hasMessage carries four flags, read in order as: start before the
                        // profile, start in a gap, end after the profile, end in a gap. Each set
                        // flag adds a note before the success message.
                        newPolyId = Civil3D.Profile.TraceProfile(profileEntityId, profileViewId, pvStartStation, pvEndStation, out bool[] hasMessage);

                        if (!newPolyId.IsNull)
                        {
                            if (hasMessage[0])
                                Active.WriteMessage(Environment.NewLine + MessageStrings.MessageTraceProfileStartStationBeforeProfile);
                            if (hasMessage[1])
                                Active.WriteMessage(Environment.NewLine + MessageStrings.MessageTraceProfileStartStationInGap);
                            if (hasMessage[2])
                                Active.WriteMessage(Environment.NewLine + MessageStrings.MessageTraceProfileEndStationAfterProfile);
                            if (hasMessage[3])
                                Active.WriteMessage(Environment.NewLine + MessageStrings.MessageTraceProfileEndStationInGap);

                            // Stations are rounded to the drawing's distance precision only for
                            // this message; the trace itself used the unrounded values.
                            Active.WriteMessage(Environment.NewLine + string.Format(
                                MessageStrings.MessagePolylineCreatedFromProfileStations,
                                Civil3D.Profile.GetName(profileEntityId),
                                Math.Round(pvStartStation, Civil3D.Settings.DrawingSettings.AmbientSettings.DistancePrecision()),
                                Math.Round(pvEndStation, Civil3D.Settings.DrawingSettings.AmbientSettings.DistancePrecision())));
                        }
                        else
                        {
                            Active.WriteMessage(Environment.NewLine + string.Format(
                                ErrorMessages.ErrorCreatingPolylineFromProfile,
                                Civil3D.Profile.GetName(profileEntityId)));
                        }
                    }
                    else
                    {
                        // For sections the two values are offsets, and this routine returns no
                        // warning flags.
                        newPolyId = Civil3D.Section.TraceSection(profileEntityId, profileViewId, pvStartStation, pvEndStation);

                        if (!newPolyId.IsNull)
                        {
                            Active.WriteMessage(Environment.NewLine + string.Format(
                                MessageStrings.MessagePolylineCreatedFromSectionStations,
                                Civil3D.Section.GetName(profileEntityId),
                                Math.Round(pvStartStation, Civil3D.Settings.DrawingSettings.AmbientSettings.DistancePrecision()),
                                Math.Round(pvEndStation, Civil3D.Settings.DrawingSettings.AmbientSettings.DistancePrecision())));
                        } else
                        {
                            Active.WriteMessage(Environment.NewLine + string.Format(
                                ErrorMessages.ErrorCreatingPolylineFromSection,
                                Civil3D.Section.GetName(profileEntityId)));
                        }
                    }
                    // The layer comes from the saved settings and is applied to whatever id the
                    // trace returned.
                    Layers.SetLayer(newPolyId, userSettingsObject.PolylineLayer);
                }
            }
            // This save covers every path after the early exit, including cancelled prompts and
            // failed traces.
            allSettings.ReplaceSettings(userSettingsObject);
            GenSettingsFunctions.SaveSettings(appDataObject.appData, allSettings);

        }



        [CommandMethod("MELMEVEX_SptCreateMultipleVolSurf")]
        public static void CreateMultipleVolSurfCommand()
        {
            if (!CalviVex.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
            CalviVex.Modules.Globals.Application.Logger.CreateLog();
            // At least two surfaces are required; when fewer exist, the count chooses the singular
            // message for 1 and the plural one for 0.
            int surfaceCount = Civil3D.Active.SurfaceIds.Count;

            if (surfaceCount < 2)
            {
                Active.WriteMessage(surfaceCount == 1 ? 
                    string.Format(MessageStrings.MessageFileHasSurfaceCountSingle, surfaceCount) : string.Format(MessageStrings.MessageFileHasSurfaceCountMultiple, surfaceCount));
                return;
            }

            List<LorroRen.Interfaces.IVolumeSurface> volumeSurfaces = new List<LorroRen.Interfaces.IVolumeSurface>();

            // Each surface id is wrapped as a VolumeSurface, and wrappers whose ObjectId comes
            // back null are left out of the dialog list.
            foreach (ObjectId sId in Civil3D.Active.SurfaceIds)
            {
                VolumeSurface vs = new VolumeSurface(sId);
                if (vs.ObjectId != ObjectId.Null)
                {
                    volumeSurfaces.Add(vs);
                }
            }

            if (Civil3D.Active.SurfaceIds.Count == 0)
                volumeSurfaces = null;

            // The helper builds the dialog together with its view model, which is read back
            // through DataContext to reach the edited list.
            Dlg_Container dialog = BridaLor.DialogHelper.CreateMultipleVolumeSurfaces(volumeSurfaces);

            var dataContext = dialog.DataContext as BridaLor.ViewModels.VmCreateMultipleVolumeSurfaces;


            Application.ShowModalWindow(Application.MainWindow.Handle, dialog, true);
            if (dialog.DialogResult == true)
            {
                // Entries marked ReadOnly are skipped; every other entry is passed to the
                // VolumeSurface constructor.
                foreach (var volumeSurface in dataContext.VolumeSurfaces)
                {
                    if (!volumeSurface.ReadOnly)
                    {
                        VolumeSurface obj = new VolumeSurface(volumeSurface);
                    }
                }
            }
        }


    }
}

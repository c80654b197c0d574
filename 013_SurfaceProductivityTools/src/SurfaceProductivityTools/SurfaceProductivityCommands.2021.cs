/*
 * Copies the display setup of one Civil 3D profile view onto another: its view style, styles for
 * matching profiles on the target view's alignment, and its top and bottom band items. After a
 * license check and log creation, everything runs inside one transaction delegate. The user picks
 * a source view and then a target view, either on screen or, when the prompt reports a tabular
 * choice, from a modal list dialog. Target profiles take styles from source profiles by type, the
 * source bands are rebuilt into new collections for the target, and one message reports how many
 * style assignments were made against the target alignment's profile count.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using SolsaTix.Classes;
using CalviVex.Localization;
using CalviVex.Modules;
using SolsaTix.Modules;
using Exception = System.Exception;
namespace SurfaceProductivityTools
{
    public partial class SurfaceProductivityCommands:IExtensionApplication
    {
        #region Commands

        /// <summary>
        /// Match profiles
        /// </summary>
        [CommandMethod("MELMEVEX_SptMatchProfileViews")]
        public static void MatchProfileViewsCommand()
        {
            // The command does anything only when the license check returns true; otherwise it
            // ends with no message. appData is passed by ref, so the check may update it.
            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                // The log is created only after the license passes and before the drawing is
                // inspected.
                Globals.Application.Logger.CreateLog();
                // Work proceeds when the drawing holds at least one profile view; with none, only
                // the exit message below is written.
                if (Globals.Drawing.ProfileViews.Count > 0)
                {
                    // All reads and writes below go through this transaction delegate, and every
                    // early return only leaves the delegate, handing control back to this helper.
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, delegate (Transaction tr)
                    {
                        // isTabular and selectedPoint are shared by ref with both entity prompts;
                        // when a prompt sets isTabular to true, the code uses the list dialog
                        // instead of an on-screen pick.
                        bool? isTabular = null;
                        Point3d selectedPoint = default(Point3d);
                        // The prompt returns ObjectId.Null when no profile view was picked, which
                        // leads to the cancel message at the end of the delegate.
                        var profileViewId = AutoCAD.Active.Editor.PromptForEntityByType<ProfileView>(PromptStrings.PromptSelectPrimaryProfileViewOrClick, ref selectedPoint, ref isTabular);
                        if (isTabular ?? false)
                        {
                            // The dialog offers every profile view name in the drawing, and the
                            // chosen name is turned back into an id below.
                            var profileViews = Civil3D.ProfileViewNames();                            
                            var objectSelector = new VmEntitySelector(appDataObject.appData.AppName, PromptStrings.PromptSelectProfileView, profileViews);
                            var dlg = new Dlg_Container(new UC_ObjectListBox(objectSelector)) { DataContext = objectSelector };
                            // ShowModalWindow blocks until the dialog closes, with the AutoCAD
                            // main window as owner, so the selection is read only after the user
                            // is done.
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, dlg);
                            // An empty name leaves profileViewId as the prompt returned it, so
                            // closing the list without a choice falls through to the Null check.
                            if (objectSelector.SelectedEntityName.Length > 0)
                            {
                                profileViewId = objectSelector.SelectedEntityName.ProfileViewIdByName();
                            }
                            // Resetting to null keeps a true from the first prompt from being read
                            // as the second prompt's answer.
                            isTabular = null;
                        }

                        // From here on pv is the source; the block below runs only when a source
                        // view id was obtained.
                        if (profileViewId != ObjectId.Null)
                        {
                            //selected ProfileView
                            var pv = AutoCAD.GetDBObject(profileViewId, OpenMode.ForRead) as ProfileView;
                            // The source alignment supplies the profiles whose styles are copied
                            // to the target's profiles.
                            var alignment = AutoCAD.GetDBObject(pv.AlignmentId, OpenMode.ForRead) as Alignment;
                            
                            // The second prompt uses the same ref variables, so the point and
                            // tabular flag from the first pick are passed in again.
                            var toMatchProfileViewId = AutoCAD.Active.Editor.PromptForEntityByType<ProfileView>(PromptStrings.PromptSelectProfileViewToModifyOrClick, ref selectedPoint, ref isTabular);
                            if (isTabular ?? false)
                            {
                                var profileViews = Civil3D.ProfileViewNames();
                                // Removing the source name keeps the source view from being
                                // offered as its own target.
                                profileViews.Remove(pv.Name);
                                var objectSelector = new VmEntitySelector(appDataObject.appData.AppName, PromptStrings.PromptSelectProfileView, profileViews);
                                var uc = new UC_ObjectListBox(objectSelector);
                                objectSelector.MultipleSelection = System.Windows.Controls.SelectionMode.Extended;
                                var dlg = new Dlg_Container(uc) {DataContext = objectSelector};
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, dlg);
                                // As with the first pick, an empty name leaves the prompt's id in
                                // place, and a Null id leads to the cancel message.
                                if (objectSelector.SelectedEntityName.Length > 0)
                                {
                                    toMatchProfileViewId = objectSelector.SelectedEntityName.ProfileViewIdByName();
                                }
                                isTabular = null;
                            }

                            if (toMatchProfileViewId != ObjectId.Null)
                            {
                                // The target view is opened for write because its style and bands
                                // change; its alignment is only read, while its profiles are
                                // opened for write in the loop.
                                var pv2 = tr.GetObject(toMatchProfileViewId,OpenMode.ForWrite) as ProfileView;
                                var alignment2 = tr.GetObject(pv2.AlignmentId,OpenMode.ForRead) as Alignment;

                                // The view style is copied whether or not any profile style
                                // matches later.
                                pv2.StyleId = pv.StyleId;

                                /*
                                 copy profile styles (by data source or by profile type)
                                */
                                var matchedProfileStyles = 0;
                                // matchedProfileStyles counts style assignments, not distinct
                                // profiles: each matching source profile adds one, and the last
                                // match's style stays on profile1.
                                foreach (ObjectId profile1Id in alignment2.GetProfileIds())
                                {
                                    var profile1 = tr.GetObject(profile1Id, OpenMode.ForWrite) as Profile;

                                    // Only static EG profiles on the target take part here; each
                                    // takes the style of a static EG source profile with the same
                                    // DataSourceId, so profiles from different sources are left
                                    // alone.
                                    if (profile1.ProfileType == ProfileType.EG &&
                                        profile1.UpdateMode == ProfileUpdateType.Static)
                                    {
                                        //for existing and design from surface
                                        foreach (ObjectId profile2Id in alignment.GetProfileIds())
                                        {
                                            var profile2 = tr.GetObject(profile2Id, OpenMode.ForRead) as Profile;

                                            if (profile2.ProfileType == ProfileType.EG &&
                                                profile2.UpdateMode == ProfileUpdateType.Static &&
                                                profile2.DataSourceId == profile1.DataSourceId)
                                            {
                                                profile1.StyleId = profile2.StyleId;
                                                matchedProfileStyles = matchedProfileStyles + 1;
                                            }

                                        }
                                    }

                                    // An FG target profile matches any FG source profile, with no
                                    // data source test; with two FG profiles on the source
                                    // alignment, the target profile ends with the second one's
                                    // style and the count rises by two.
                                    if (profile1.ProfileType == ProfileType.FG)
                                    {
                                        foreach (ObjectId profile2Id in alignment.GetProfileIds())
                                        {
                                            var profile2 = tr.GetObject(profile2Id, OpenMode.ForRead) as Profile;

                                            if (profile2.ProfileType == ProfileType.FG)
                                            {
                                                profile1.StyleId = profile2.StyleId;
                                                matchedProfileStyles = matchedProfileStyles + 1;
                                            }
                                        }
                                    }
                                }


                                //match bands
                                if (pv.Bands.GetBottomBandItems().Count > 0 || pv.Bands.GetTopBandItems().Count > 0)
                                {
                                    //destination bands
                                    var destBandItems = new ProfileViewBandItemCollection(pv2.ObjectId, Autodesk.Civil.BandLocationType.Bottom);
                                    // One new collection per band location is bound to the target
                                    // view, filled from the source, and assigned back after both
                                    // loops.
                                    var destBandItems2 = new ProfileViewBandItemCollection(pv2.ObjectId, Autodesk.Civil.BandLocationType.Top);


                                    //bottom
                                    foreach (ProfileViewBandItem s in pv.Bands.GetBottomBandItems())
                                    {
                                        // The index of the added item is the count before Add;
                                        // with two items already present, the new item sits at
                                        // index 2.
                                        var newItem = destBandItems.Count;
                                        destBandItems.Add(s.BandStyleId);
                                        // DataSourceId is copied only when the source band has
                                        // one, so an unset source leaves the new item's default in
                                        // place.
                                        if (!s.DataSourceId.IsNull)
                                        {                                            
                                            try { destBandItems[newItem].DataSourceId = s.DataSourceId; } catch (Exception) { }                                            
                                        }
                                        // Each property copy has its own try block, so a property
                                        // that a band type rejects is skipped while the remaining
                                        // properties are still copied.
                                        try { destBandItems[newItem].Gap = s.Gap; } catch (Exception) { }
                                        try { destBandItems[newItem].LabelAtEndStation = s.LabelAtEndStation; } catch (Exception) { }
                                        try { destBandItems[newItem].LabelAtStartStation = s.LabelAtStartStation; } catch (Exception) { }
                                        try { destBandItems[newItem].MajorInterval = s.MajorInterval; } catch (Exception) { }
                                        try { destBandItems[newItem].MinorInterval = s.MinorInterval; } catch (Exception) { }
                                        try { destBandItems[newItem].Profile1Id = s.Profile1Id; } catch (Exception) { }
                                        try { destBandItems[newItem].Profile2Id = s.Profile2Id; } catch (Exception) { }
                                        try { destBandItems[newItem].ShowLabels = s.ShowLabels; } catch (Exception) { }
                                        try { destBandItems[newItem].StaggerLabel = s.StaggerLabel; } catch (Exception) { }
                                        try { destBandItems[newItem].StaggerLineHeight = s.StaggerLineHeight; } catch (Exception) { }
                                        try { destBandItems[newItem].Weeding = s.Weeding; } catch (Exception) { }
                                        // The vertical and horizontal geometry point options are
                                        // passed through the get and set methods, in the same
                                        // order for both locations.
                                        try { destBandItems[newItem].SetVerticalGeometryPointsOptions(s.GetVerticalGeometryPointsOptions()); } catch (Exception) { }
                                        try { destBandItems[newItem].SetHorizontalGeometryPointsOptions(s.GetHorizontalGeometryPointsOptions()); } catch (Exception) { }
                                    }

                                    //top
                                    foreach (ProfileViewBandItem s in pv.Bands.GetTopBandItems())
                                    {
                                        // The top bands use the same index-after-Add approach and
                                        // the same per-property try blocks as the bottom loop.
                                        var newItem = destBandItems2.Count;
                                        destBandItems2.Add(s.BandStyleId);

                                        if (!s.DataSourceId.IsNull)
                                        {
                                            try { destBandItems2[newItem].DataSourceId = s.DataSourceId; } catch (Exception) { }
                                        }
                                        try { destBandItems2[newItem].Gap = s.Gap; } catch (Exception) { }
                                        try { destBandItems2[newItem].LabelAtEndStation = s.LabelAtEndStation; } catch (Exception) { }
                                        try { destBandItems2[newItem].LabelAtStartStation = s.LabelAtStartStation; } catch (Exception) { }
                                        try { destBandItems2[newItem].MajorInterval = s.MajorInterval; } catch (Exception) { }
                                        try { destBandItems2[newItem].MinorInterval = s.MinorInterval; } catch (Exception) { }
                                        try { destBandItems2[newItem].Profile1Id = s.Profile1Id; } catch (Exception) { }
                                        try { destBandItems2[newItem].Profile2Id = s.Profile2Id; } catch (Exception) { }
                                        try { destBandItems2[newItem].ShowLabels = s.ShowLabels; } catch (Exception) { }
                                        try { destBandItems2[newItem].StaggerLabel = s.StaggerLabel; } catch (Exception) { }
                                        try { destBandItems2[newItem].StaggerLineHeight = s.StaggerLineHeight; } catch (Exception) { }
                                        try { destBandItems2[newItem].Weeding = s.Weeding; } catch (Exception) { }
                                        try { destBandItems2[newItem].SetVerticalGeometryPointsOptions(s.GetVerticalGeometryPointsOptions()); } catch (Exception) { }
                                        try { destBandItems2[newItem].SetHorizontalGeometryPointsOptions(s.GetHorizontalGeometryPointsOptions()); } catch (Exception) { }
                                    }

                                    // Both collections and the grid increment flag are assigned
                                    // only when the source has any band items; otherwise the
                                    // target's bands are left as they were.
                                    pv2.Bands.SetTopBandItems(destBandItems2);
                                    pv2.Bands.SetBottomBandItems(destBandItems);
                                    pv2.Bands.MatchIncrementToGridIntervals = pv.Bands.MatchIncrementToGridIntervals;

                                }


                                // Message choice depends on matched and on total minus matched.
                                // For example, matched 1 and total 3 gives a difference of 2,
                                // selecting the single-updated, multiple-not-updated format with
                                // arguments 1, the target name, 2 and the source name.
                                if (matchedProfileStyles > 0)
                                {
                                    // The total counts every profile on the target alignment,
                                    // including types that never match, such as non-static EG
                                    // profiles.
                                    var totalProfileStyles = alignment2.GetProfileIds().Count;

                                    if (matchedProfileStyles == 1)
                                    {                                        
                                        // A difference of zero or less, for example matched 2
                                        // against total 2, falls to the plain updated message,
                                        // where total 1 selects the Single format.
                                        if ((totalProfileStyles - matchedProfileStyles) > 0)
                                        {
                                           AutoCAD.Active.WriteMessage(Environment.NewLine + ((totalProfileStyles - matchedProfileStyles) == 1 ? string.Format(MessageStrings.MessageProfileUpdatedWithNotUpdatedInPVSingle, 
                                               matchedProfileStyles, pv2.Name, totalProfileStyles - matchedProfileStyles, pv.Name) : string.Format(MessageStrings.MessageProfileUpdatedWithNotUpdatedInPVMultiple, 
                                               matchedProfileStyles, pv2.Name, totalProfileStyles - matchedProfileStyles, pv.Name)));    
                                        }
                                        else
                                        {
                                            AutoCAD.Active.WriteMessage(Environment.NewLine +  string.Format( totalProfileStyles ==1 ? MessageStrings.MessageProfilesUpdatedInPVSingle:MessageStrings.MessageProfilesUpdatedInPVMultiple ,matchedProfileStyles,pv.Name));    
                                        }                                        
                                        // Returning here ends the delegate once the message is
                                        // written; nothing below runs for this branch.
                                        return;
                                    }
                                    else
                                    {
                                        // With two or more assignments, the same test on the
                                        // difference picks between the partly-updated and
                                        // fully-updated formats.
                                        if ((totalProfileStyles - matchedProfileStyles) > 0)
                                        {
                                            AutoCAD.Active.WriteMessage(Environment.NewLine + ((totalProfileStyles - matchedProfileStyles) == 1 ? string.Format(MessageStrings.MessageProfilesUpdatedWithNotUpdatedInPVSingle, matchedProfileStyles, pv2.Name, totalProfileStyles - matchedProfileStyles, pv.Name) : string.Format(MessageStrings.MessageProfilesUpdatedWithNotUpdatedInPVMultiple, matchedProfileStyles, pv2.Name, totalProfileStyles - matchedProfileStyles, pv.Name)));
                                        }
                                        else
                                        {
                                            AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(totalProfileStyles == 1 ? MessageStrings.MessageProfilesUpdatedInPVSingle : MessageStrings.MessageProfilesUpdatedInPVMultiple, matchedProfileStyles, pv.Name));
                                        }  
                                        // Return ends the delegate after the multiple-match
                                        // message, in the same way as the single-match branch.
                                        return;
                                    }
                                    
                                }
                                else
                                {
                                    // Zero style assignments writes only this message, although
                                    // the view style and bands above may still have been copied.
                                    AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageNoProfilesUpdated);
                                    return;
                                }
                            }

                            //no selected profileview
                            AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                            // Reached when the target prompt and list gave no id; the source was
                            // read but nothing was written.
                            return;
                        }

                        //no profile view selectecd
                        AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                        // Reached when no source profile view was obtained from either the prompt
                        // or the list.
                        return;
                    });
                }
                else
                {
                    // Written when the drawing holds no profile views, so no prompt is shown.
                    AutoCAD.Active.WriteMessage((Environment.NewLine + MessageStrings.MessageOnlyOneProfileViewCommandExited));
                }

            }
        }

        #endregion

    }
}

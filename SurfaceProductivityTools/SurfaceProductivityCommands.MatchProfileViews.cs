/*
 * Copies the look of one profile view onto another in a single command. After a license check, the
 * user picks a reference view and then a target view. Each pick is made by clicking in the drawing
 * or, when the prompt reports that, from a list dialog of profile view names. Inside one
 * transaction the target takes the reference view's style, and its FG and EG profiles take styles
 * from matching profiles on the reference view's alignment. The reference bands are then rebuilt
 * on the target. The number of profile style copies chooses which summary message goes to the
 * command line.
 */
namespace SurfaceProductivityTools
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;

    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.AutoCAD.Runtime;

    using Autodesk.Civil;
    using Autodesk.Civil.DatabaseServices;

    using LorroRen.Interfaces;

    using CalviVex.Modules;
    using CalviVex.Localization;

    using SolsaTix.Classes;
    using SolsaTix.Modules;
    using MELMEVEX_AppCoreResources.Core;
    using MELMEVEX_AppCoreResources.UI;

    using Exception = System.Exception;

    public partial class SurfaceProductivityCommands : IExtensionApplication
    {
        /// <summary>
        /// Registers the method as an AutoCAD command under this global name, so typing it at the
        /// command line runs the whole pick, match and report sequence below.
        /// </summary>
        [CommandMethod("MELMEVEX_SptMatchProfileViews")]
        public static void MatchProfileViewsCommand()
        {
            // A failed license check ends the command before any prompt, dialog or database access
            // happens.
            if (!Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
                return;

            ILog log = Globals.Application.Logger.CreateLog();
            // With no profile views in the drawing there is nothing to pick, so only a message is
            // written and no transaction is started.
            if (Globals.Drawing.ProfileViews.Count <= 0)
                AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageOnlyOneProfileViewCommandExited);
            else
            {
                // All reads and writes below happen inside the lambda, using the transaction tr
                // that the helper passes in; the pick of both views also happens inside it, so
                // cancelling at either prompt just ends the lambda with a message.
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    // The prompt helper writes back through moreObjects; null is its starting
                    // state, and true means the user asked for the list dialog instead of clicking
                    // a view.
                    bool? moreObjects = null;
                    ObjectId idReference;
                    // ptScreen is passed by reference to both prompts, so the second prompt starts
                    // with whatever point the first one left in it.
                    Point3d ptScreen = default(Point3d);
                    idReference = Selections.PromptForEntityByType<ProfileView>(AutoCAD.Active.Editor, PromptStrings.PromptSelectPrimaryProfileViewOrClick, ref ptScreen, ref moreObjects);

                    // The list route is taken only when the prompt set moreObjects to true;
                    // otherwise idReference keeps whatever the prompt returned.
                    if (moreObjects == true)
                    {
                        List<string> objectNames = Civil3D.ProfileViewNames();
                        VmEntitySelector viewModel = new VmEntitySelector(appDataObject.appData.AppName, PromptStrings.PromptSelectProfileView, objectNames);
                        UC_ObjectListBox entitySelector = new UC_ObjectListBox(viewModel);

                        Dlg_Container dlg = new Dlg_Container(entitySelector) { DataContext = viewModel, };
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Application.MainWindow.Handle, dlg, true);
                        // An empty selected name means nothing was chosen in the dialog, so
                        // idReference keeps the value the prompt returned; otherwise the chosen
                        // name is resolved back to an object id.
                        if (viewModel.SelectedEntityName.Length > 0)
                        {
                            idReference = Civil3D.ProfileViewIdByName(viewModel.SelectedEntityName);
                        }
                        // Resetting moreObjects to null makes the second prompt start in the same
                        // state as the first; left at true, the second list route could be entered
                        // without the user asking for it.
                        moreObjects = null;
                    }

                    // A null id here means no reference view was picked by either route, and the
                    // command ends with the cancel message.
                    if (idReference != ObjectId.Null)
                    {
                        // The reference view and its alignment are only read, so they are opened
                        // read-only through the helper rather than through tr.
                        ProfileView pv1 = AutoCAD.GetDBObject(idReference, OpenMode.ForRead) as ProfileView;
                        Alignment aAlignment1 = AutoCAD.GetDBObject(pv1.AlignmentId, OpenMode.ForRead) as Alignment;

                        // NOW SELECT A PROFILE VIEW IN WHICH PROFILES SHOULD BE UPDATED
                        idReference = Selections.PromptForEntityByType<ProfileView>(AutoCAD.Active.Editor, PromptStrings.PromptSelectProfileViewToModifyOrClick, ref ptScreen, ref moreObjects);

                        // Same list fallback as for the reference view, but for the view whose
                        // profiles and bands will be changed.
                        if (moreObjects == true)
                        {
                            List<string> objectNames = Civil3D.ProfileViewNames();
                            // The reference view's own name is removed so it cannot be picked as
                            // its own target; if two views share that name, only the first entry
                            // is removed.
                            objectNames.Remove(pv1.Name);

                            VmEntitySelector viewModel = new VmEntitySelector(appDataObject.appData.AppName, PromptStrings.PromptSelectProfileView, objectNames);
                            UC_ObjectListBox entitySelector = new UC_ObjectListBox(viewModel);
                            // Extended selection lets the list accept several rows, but only
                            // SelectedEntityName is read below, so a single view id is resolved.
                            viewModel.MultipleSelection = SelectionMode.Extended;

                            Dlg_Container dlg = new Dlg_Container(entitySelector) { DataContext = viewModel, };
                            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Application.MainWindow.Handle, dlg, true);
                            if (viewModel.SelectedEntityName.Length > 0)
                            {
                                idReference = Civil3D.ProfileViewIdByName(viewModel.SelectedEntityName);
                            }
                            moreObjects = null;
                        }

                        // A null id means no target was picked, and the command ends with the
                        // cancel message without changing anything.
                        if (idReference != ObjectId.Null)
                        {
                            // The target view is opened for write because its style and bands are
                            // replaced; its alignment is only read to list the profiles whose
                            // styles change.
                            ProfileView pv2 = tr.GetObject(idReference, OpenMode.ForWrite) as ProfileView;
                            Alignment aAlignment2 = tr.GetObject(pv2.AlignmentId, OpenMode.ForRead) as Alignment;

                            // UPDATE CHOOSEN PROFILE VIEW
                            pv2.StyleId = pv1.StyleId;

                            // Counts style copies, not distinct profiles: each matching reference
                            // profile adds one, so a single target profile can add more than one.
                            // For example, two EG profiles on the reference alignment give a count
                            // of 2 for one EG target profile.
                            int updatedProfiles = 0;
                            // Every profile on the target alignment is opened for write, even
                            // those whose type matches neither branch and so are left unchanged.
                            foreach (ObjectId pId2 in aAlignment2.GetProfileIds())
                            {
                                Profile fProfile2 = tr.GetObject(pId2, OpenMode.ForWrite) as Profile;
                                // Only FG profiles whose update mode is Dynamic are matched, and
                                // they are paired by DataSourceId with FG Dynamic profiles on the
                                // reference alignment.
                                if (fProfile2.ProfileType == ProfileType.FG)
                                {
                                    if (fProfile2.UpdateMode == ProfileUpdateType.Dynamic)
                                    {
                                        foreach (ObjectId pId1 in aAlignment1.GetProfileIds())
                                        {
                                            Profile fProfile1 = tr.GetObject(pId1, OpenMode.ForRead) as Profile;
                                            // All three conditions must hold; when several
                                            // reference profiles share the data source, each copy
                                            // overwrites the one before, so the last one in
                                            // GetProfileIds order sets the style.
                                            if (fProfile1.ProfileType == ProfileType.FG)
                                                if (fProfile1.UpdateMode == ProfileUpdateType.Dynamic)
                                                    if (fProfile1.DataSourceId == fProfile2.DataSourceId)
                                                    {
                                                        fProfile2.StyleId = fProfile1.StyleId;
                                                        updatedProfiles++;
                                                    }
                                        }
                                    }
                                }
                                // EG profiles are matched by type alone, with no data source
                                // check, so every EG profile on the reference alignment is copied
                                // in turn. Example: reference EG styles A then B leave the target
                                // EG profile with B and add 2 to the count.
                                if (fProfile2.ProfileType == ProfileType.EG)
                                {
                                    foreach (ObjectId pId1 in aAlignment1.GetProfileIds())
                                    {
                                        Profile fProfile1 = tr.GetObject(pId1, OpenMode.ForRead) as Profile;
                                        if (fProfile1.ProfileType == ProfileType.EG)
                                        {
                                            fProfile2.StyleId = fProfile1.StyleId;
                                            updatedProfiles++;
                                        }
                                    }
                                }
                            }

                            // NOW TRY TO MATCH BANDS
                            if (pv1.Bands.GetBottomBandItems().Count > 0 || pv1.Bands.GetTopBandItems().Count > 0)
                            {
                                // New band collections are built for the target view, one for each
                                // location, and are filled from the reference view's band items
                                // below.
                                ProfileViewBandItemCollection cBottom = new ProfileViewBandItemCollection(pv2.ObjectId, BandLocationType.Bottom);
                                ProfileViewBandItemCollection cTop = new ProfileViewBandItemCollection(pv2.ObjectId, BandLocationType.Top);

                                // Each reference bottom band is added by its band style, then its
                                // other settings are copied onto the entry just added.
                                foreach (ProfileViewBandItem item in pv1.Bands.GetBottomBandItems())
                                {
                                    // Taking Count before Add makes index point at the entry that
                                    // Add appends. For example, with 2 entries already present the
                                    // new band is at index 2.
                                    int index = cBottom.Count;
                                    cBottom.Add(item.BandStyleId);
                                    // A null DataSourceId is not copied, so the new band keeps
                                    // whatever data source it has after Add.
                                    if (!item.DataSourceId.IsNull)
                                    {
                                        // Each property copy has its own try block, so a setting
                                        // the new band rejects is skipped without losing the
                                        // settings that follow or the remaining bands.
                                        try
                                        {
                                            cBottom[index].DataSourceId = item.DataSourceId;
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                    try
                                    {
                                        cBottom[index].Gap = item.Gap;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        cBottom[index].LabelAtEndStation = item.LabelAtEndStation;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        cBottom[index].LabelAtStartStation = item.LabelAtStartStation;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        cBottom[index].MajorInterval = item.MajorInterval;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        cBottom[index].MinorInterval = item.MinorInterval;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        cBottom[index].Profile1Id = item.Profile1Id;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        cBottom[index].Profile2Id = item.Profile2Id;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        cBottom[index].ShowLabels = item.ShowLabels;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        cBottom[index].StaggerLabel = item.StaggerLabel;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        cBottom[index].StaggerLineHeight = item.StaggerLineHeight;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        cBottom[index].Weeding = item.Weeding;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        // The geometry-point options are read from the reference
                                        // band and handed over whole, in the same per-setting try
                                        // as the plain properties.
                                        cBottom[index].SetVerticalGeometryPointsOptions(item.GetVerticalGeometryPointsOptions());
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        cBottom[index].SetHorizontalGeometryPointsOptions(item.GetHorizontalGeometryPointsOptions());
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }

                                // Top bands are copied the same way as bottom bands, one try block
                                // per setting, into the top collection.
                                foreach (ProfileViewBandItem item in pv1.Bands.GetTopBandItems())
                                {
                                    // As with the bottom bands, index is read before Add so it
                                    // addresses the entry just appended to cTop.
                                    int index = cTop.Count;
                                    cTop.Add(item.BandStyleId);
                                    if (!item.DataSourceId.IsNull)
                                    {
                                        try
                                        {
                                            cTop[index].DataSourceId = item.DataSourceId;
                                        }
                                        catch (Exception) { }
                                    }
                                    try
                                    {
                                        cTop[index].Gap = item.Gap;
                                    }
                                    catch (Exception) { }
                                    try
                                    {
                                        cTop[index].LabelAtEndStation = item.LabelAtEndStation;
                                    }
                                    catch (Exception) { }
                                    try
                                    { 
                                        cTop[index].LabelAtStartStation = item.LabelAtStartStation;
                                    }
                                    catch (Exception) { }
                                    try
                                    { 
                                        cTop[index].MajorInterval = item.MajorInterval;
                                    }
                                    catch (Exception) { }
                                    try
                                    {
                                        cTop[index].MinorInterval = item.MinorInterval;
                                    }
                                    catch (Exception) { }
                                    try
                                    {
                                        cTop[index].Profile1Id = item.Profile1Id;
                                    }
                                    catch (Exception) { }
                                    try
                                    {
                                        cTop[index].Profile2Id = item.Profile2Id;
                                    }
                                    catch (Exception) { }
                                    try
                                    {
                                        cTop[index].ShowLabels = item.ShowLabels;
                                    }
                                    catch (Exception) { }
                                    try
                                    {
                                        cTop[index].StaggerLabel = item.StaggerLabel;
                                    }
                                    catch (Exception) { }
                                    try
                                    {
                                        cTop[index].StaggerLineHeight = item.StaggerLineHeight;
                                    }
                                    catch (Exception) { }
                                    try
                                    {
                                        cTop[index].Weeding = item.Weeding;
                                    }
                                    catch (Exception) { }
                                    try
                                    {
                                        cTop[index].SetVerticalGeometryPointsOptions(item.GetVerticalGeometryPointsOptions());
                                    }
                                    catch (Exception) { }
                                    try
                                    {
                                        cTop[index].SetHorizontalGeometryPointsOptions(item.GetHorizontalGeometryPointsOptions());
                                    }
                                    catch (Exception) { }
                                }

                                // The filled collections are assigned back to the target view;
                                // only then do the added bands and copied settings reach pv2.
                                pv2.Bands.SetTopBandItems(cTop);
                                pv2.Bands.SetBottomBandItems(cBottom);
                                // Copied last, after both band lists are set on the target view.
                                pv2.Bands.MatchIncrementToGridIntervals = pv1.Bands.MatchIncrementToGridIntervals;
                            }

                            // The summary depends on the style-copy count; zero copies gives the
                            // single no-update message, even when the view style or bands were
                            // changed.
                            if (updatedProfiles > 0)
                            {
                                // totalProfiles is the number of profiles on the target alignment.
                                // Because the count can exceed it, totalProfiles - updatedProfiles
                                // can be negative, and then the branches below that report
                                // profiles left unchanged are skipped.
                                int totalProfiles = aAlignment2.GetProfileIds().Count;
                                // A count of exactly 1 chooses the singular family of messages;
                                // any larger count goes to the plural family in the else branch.
                                if (updatedProfiles == 1)
                                {
                                    // Example: 3 target profiles and 1 copy leave 2 unchanged, so
                                    // the Multiple variant gets the arguments 1, pv2's name, 2 and
                                    // pv1's name; with 2 target profiles the Single variant is
                                    // used.
                                    if (totalProfiles - updatedProfiles > 0)
                                        AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(
                                            (totalProfiles - updatedProfiles == 1 ?
                                                MessageStrings.MessageProfileUpdatedWithNotUpdatedInPVSingle :
                                                MessageStrings.MessageProfileUpdatedWithNotUpdatedInPVMultiple
                                            ),
                                            updatedProfiles, pv2.Name, totalProfiles - updatedProfiles, pv1.Name));
                                    else
                                        AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(
                                            (totalProfiles == 1 ?
                                            MessageStrings.MessageProfilesUpdatedInPVSingle :
                                            MessageStrings.MessageProfilesUpdatedInPVMultiple
                                        ), updatedProfiles, pv1.Name));
                                }
                                else
                                {
                                    // Example: 4 target profiles and 3 copies leave 1 unchanged,
                                    // choosing the Single variant; 3 copies on 3 profiles leave 0
                                    // and use the updated-only message with the count and pv1's
                                    // name.
                                    if (totalProfiles - updatedProfiles > 0)
                                        AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(
                                            (totalProfiles - updatedProfiles == 1 ? 
                                                MessageStrings.MessageProfilesUpdatedWithNotUpdatedInPVSingle : 
                                                MessageStrings.MessageProfilesUpdatedWithNotUpdatedInPVMultiple
                                            ),
                                            updatedProfiles, pv2.Name, totalProfiles - updatedProfiles, pv1.Name));
                                    else
                                        AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(
                                            (totalProfiles == 1 ? 
                                            MessageStrings.MessageProfilesUpdatedInPVSingle :
                                            MessageStrings.MessageProfilesUpdatedInPVMultiple
                                        ), updatedProfiles, pv1.Name));
                                }
                            }
                            else
                                AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageNoProfilesUpdated);
                        }
                        else
                            AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                    }
                    else
                        AutoCAD.Active.WriteMessage(Environment.NewLine + MessageStrings.MessageCommandCanceled);
                });
            }
        }
    }
}

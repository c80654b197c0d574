/*
 * Marks the buttons of a product's ribbon tab as new or updated, and clears those marks again.
 * NotifyOfProductUpdate tags a single button when an update is reported. The startup method
 * compares the saved ribbon version and first-seen date, which the caller holds in ref settings,
 * with the running assembly to decide whether ToggleCommandUpdates runs; the command method runs
 * it directly. ToggleCommandUpdates reads the command list from VersionUpdates.xml and sets or
 * clears button, panel-title and split-button highlights through the two FindHosting helpers. It
 * then writes back whether anything was highlighted, and AreCommandUpdatesOn reads the same file
 * to report whether any listed button still carries a mark.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.PackageData;
using MELMEVEX_AppCoreResources.Settings.AppSettings;
using System;
using System.IO;
using System.Xml.Serialization;

namespace PelriFen
{
    /// <summary>
    /// Static helpers only; all state lives in the ribbon objects and in the settings the caller
    /// passes by ref, and the caller must persist those itself.
    /// </summary>
    public class Notifications
    {

        /// <summary>
        /// Acts only when UpdateAvailable is true and the tab is non-null. Every failure inside,
        /// including a lookup or format error, is caught and dropped, so the caller gets no signal
        /// when nothing was marked.
        /// </summary>
        public static void NotifyOfProductUpdate(RibbonTab ribTab, bool UpdateAvailable, string NewVersion, string UpdateMessage, string NotifyCommandName)
        {
            if (UpdateAvailable)
            {
                try
                {
                    //Find our scriptlet/plugin/product ribbon tab holding the button with this command

                    
                    if (ribTab != null)
                    {
                        //If its the tab we're looking for, find the command button
                        RibbonItem rbi = ribTab.FindItem(NotifyCommandName, true);
                        if (rbi != null)
                        {
                            // GetType equality accepts exactly RibbonButton, so an item of a
                            // derived button type found under this id is left unmarked.
                            if (rbi.GetType() == typeof(RibbonButton))
                            {
                                RibbonButton rb = (RibbonButton)rbi;
                                
                                rbi.Highlight = Autodesk.Internal.Windows.HighlightMode.New;
                                rb.Highlight = Autodesk.Internal.Windows.HighlightMode.New;
                                // The highlight is set before the description, so if string.Format
                                // throws (for example because UpdateMessage uses a placeholder
                                // index above {0}), the button keeps the New mark with its old
                                // description. Example: "Version {0} is available" with NewVersion
                                // "3.2" becomes "Version 3.2 is available".
                                rb.Description = string.Format(UpdateMessage, NewVersion);
                            }       
                        }
                    }
                }
                catch (System.Exception) { }
            }
        }

        /// <summary>
        /// Decides at load time whether to apply the update highlights, using three caller-held
        /// settings passed by ref. Changes made here or inside ToggleCommandUpdates reach the next
        /// session only if the caller saves them.
        /// </summary>
        public static void NotifyOfCommandUpdateStartup(string AssemblyDirectory, Version AssemblyVersion, string ProductName, RibbonTab RibTabId, ref string SettingRibbonSavedVersion, ref DateTime SettingNewUpdatesFirstSeen, ref bool SettingShowCommandUpdates)
        {
            
            
            Version SavedVersion = null;
            // TryParse leaves SavedVersion null when the stored text is null or is not a version
            // string, and that selects the first branch.
            Version.TryParse(SettingRibbonSavedVersion, out SavedVersion);

            // With no usable saved version, the highlights follow the current show flag. Neither
            // the saved version nor the first-seen date is written in this branch.
            if (SavedVersion == null)
            {
                //Minimum settings must not have existed so we'll just highlight 'undisplayed' new commands
                ToggleCommandUpdates(AssemblyDirectory, ProductName, RibTabId, ref SettingShowCommandUpdates);
            }
            else if (SavedVersion == AssemblyVersion)
            {
                //The ribbon has previously been updated so we're just showing 'undisplayed' new commands
                DateTime CurrentDate = System.DateTime.Today;
                TimeSpan ts = CurrentDate - SettingNewUpdatesFirstSeen;

                // Highlights show for 14 days inclusive. If the date first seen is day 0, a start
                // on day 14 gives TotalDays 14 and still applies them, while day 15 gives 15 and
                // skips the call, leaving the flag and the buttons untouched. A first-seen date in
                // the future gives a negative span and also passes.
                if (SettingShowCommandUpdates && ts.TotalDays <= 14)
                {
                    ToggleCommandUpdates(AssemblyDirectory, ProductName, RibTabId, ref SettingShowCommandUpdates);
                }
            }
            else
            {
                //We can assume a new version of this application exists and we need to update our saved data
                //Cause the new highlights to be shown
                //'Turn on' the initial setting of SHOW command updates
                SettingShowCommandUpdates = true;
                //Set the current date/time to remember when the updates were first shown
                SettingNewUpdatesFirstSeen = System.DateTime.Today;
                //Set the ribbon version so we can track when it has been 'seen' actually
                SettingRibbonSavedVersion = AssemblyVersion.ToString();
                //Update the commands
                ToggleCommandUpdates(AssemblyDirectory, ProductName, RibTabId, ref SettingShowCommandUpdates);
            }

        }

        /// <summary>
        /// Applies highlights according to the flag as it stands, skipping the version and date
        /// checks of the startup path; the flag may come back changed.
        /// </summary>
        public static void NotifyOfCommandUpdateCommand(string AssemblyDirectory, Version AssemblyVersion, string ProductName, RibbonTab RibTabId, ref string SettingRibbonSavedVersion, ref DateTime SettingNewUpdatesFirstSeen, ref bool SettingShowCommandUpdates)
        {
            ToggleCommandUpdates(AssemblyDirectory, ProductName, RibTabId, ref SettingShowCommandUpdates);
        }

        

        /// <summary>
        /// The flag is not inverted here. True applies New or Updated highlights and descriptions,
        /// false removes them, and after a full pass the flag is overwritten with whether at least
        /// one highlight was applied. A missing file, an unreadable file or a null tab leaves the
        /// flag untouched.
        /// </summary>
        private static void ToggleCommandUpdates(string AssemblyDirectory, string ProductName, RibbonTab ribTabId, ref bool ShowCommandUpdates)
        {

            //Get the file location
            string XMLFileName = "VersionUpdates.xml";
            // The XML sits in the parent of AssemblyDirectory: "C:\App\bin" gives
            // "C:\App\VersionUpdates.xml". With a trailing separator, "C:\App\bin\" has the parent
            // "C:\App\bin", so the file is then looked for inside bin.
            String XMLFullPath = Path.Combine(Directory.GetParent(AssemblyDirectory).FullName, XMLFileName);


            //Check that file exists
            if (File.Exists(XMLFullPath))
            {
                //Try to read the file
                Commands _commands;
                // ReadFromFile signals failure with null, which is checked next; in that case the
                // ribbon is left unchanged.
                _commands = Utilities.ReadFromFile(XMLFullPath);

                //Ensure the file was read correctly, if we need to check to prove its content, just re-add a null check etc etc
                if (_commands == null)
                {
                    //If the file WAS NOT read correctly, notify the user, but the application still continues
                    MelmevexMessageBox.Show(ProductName, MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingVersionUpdates, null, MelmevexMessageBox.MelmevexMessageBoxImages.None, null, MelmevexMessageBox.MelmevexMessageBoxResults.OK, MelmevexMessageBox.MelmevexMessageBoxResults.OK);
                }
                else
                {
                    //Read in correctly
                    if (ribTabId == null)
                    {
                        // A null tab is reported the same way, and the flag keeps its value.
                        MelmevexMessageBox.Show(ProductName, MELMEVEX_AppCoreResources.Localization.Translation.Error_CannotFindRibbonTab, null, MelmevexMessageBox.MelmevexMessageBoxImages.None, null, MelmevexMessageBox.MelmevexMessageBoxResults.OK, MelmevexMessageBox.MelmevexMessageBoxResults.OK);
                    }
                    else
                    {
                        //Go through the list of commands adding ribbon notifications
                        int NewCommandsHighlighted = 0;
                        // Each entry is matched by its Global value as the ribbon item id. Entries
                        // whose item is missing or is not exactly a RibbonButton are skipped
                        // without being counted.
                        foreach (Command comm in _commands.CommandList)
                        {
                            //Find the command button
                            RibbonPanel parpan = null;
                            // The ref argument fills parpan, which both host searches below then
                            // match against tab panels by Source.Name.
                            RibbonItem rbi = ribTabId.FindItem(comm.Global, ref parpan, true);
                            if (rbi != null)
                            {
                                if (rbi.GetType() == typeof(RibbonButton))
                                {
                                    RibbonButton rb = (RibbonButton)rbi;

                                    RibbonPanel PanelInSpPanel = null;
                                    bool bIfHideShowStylePanel = false;
                                    // Both host lookups run for every found button in either mode,
                                    // so the same containers are found whether highlighting or
                                    // clearing.
                                    bIfHideShowStylePanel = FindHostingSpPanelDropDown(ribTabId, parpan, comm.Global, out PanelInSpPanel);

                                    RibbonSplitButton PanelInSplitButton = null;
                                    bool bControleedBySplitButton = false;
                                    bControleedBySplitButton = FindHostingSplitButton(ribTabId, parpan, comm.Global, out PanelInSplitButton);

                                    if (ShowCommandUpdates)
                                    {
                                        //Add new highlights
                                        if (comm.IsNew)
                                        {
                                            // If an entry is both new and updated, this New mark
                                            // and description are overwritten by the Updated block
                                            // below, and the counter rises by two.
                                            rb.Highlight = Autodesk.Internal.Windows.HighlightMode.New;
                                            rb.Description = comm.Description;

                                            // The title bar belongs to the tab panel whose row
                                            // panel holds this button directly.
                                            if (bIfHideShowStylePanel)
                                            {
                                                //Highlight the panel title bar
                                                PanelInSpPanel.HighlightPanelTitleBar = true;
                                            }

                                            if (bControleedBySplitButton)
                                            {
                                                // For a button held inside a split button, the split
                                                // button's drop-down arrow carries the same New
                                                // mark.
                                                PanelInSplitButton.HighlightDropDown = Autodesk.Internal.Windows.HighlightMode.New;
                                            }

                                            // The counter only decides the final flag, so any
                                            // value above zero has the same effect.
                                            NewCommandsHighlighted++;
                                        }

                                        if (comm.IsUpdated)
                                        {
                                            rb.Highlight = Autodesk.Internal.Windows.HighlightMode.Updated;
                                            // Updated entries show UpdatesDescription rather than
                                            // Description.
                                            rb.Description = comm.UpdatesDescription;

                                            if (bIfHideShowStylePanel)
                                            {
                                                //Highlight the panel title bar
                                                PanelInSpPanel.HighlightPanelTitleBar = true;
                                            }

                                            if (bControleedBySplitButton)
                                            {
                                                PanelInSplitButton.HighlightDropDown = Autodesk.Internal.Windows.HighlightMode.Updated;
                                            }

                                            NewCommandsHighlighted++;
                                        }
                                    }
                                    else
                                    {
                                        //Remove highlights
                                        if (comm.IsNew)
                                        {
                                            // Clearing sets None. The Description is reassigned
                                            // its own value, so text written while highlighting
                                            // stays on the button.
                                            rb.Highlight = Autodesk.Internal.Windows.HighlightMode.None;
                                            rb.Description = rb.Description;

                                            // The title-bar mark belongs to the whole panel, so
                                            // clearing it for one command also clears it for every
                                            // other command in that panel.
                                            if (bIfHideShowStylePanel)
                                            {
                                                //Remove the panel title bar highlight
                                                PanelInSpPanel.HighlightPanelTitleBar = false;
                                            }

                                            if (bControleedBySplitButton)
                                            {
                                                PanelInSplitButton.HighlightDropDown = Autodesk.Internal.Windows.HighlightMode.None;
                                            }

                                            // The counter is zeroed rather than decremented, and
                                            // nothing increments it in this branch, so a clearing
                                            // pass always ends with the flag false.
                                            NewCommandsHighlighted = 0;
                                        }

                                        if (comm.IsUpdated)
                                        {
                                            rb.Highlight = Autodesk.Internal.Windows.HighlightMode.None;
                                            rb.Description = rb.Description;

                                            if (bIfHideShowStylePanel)
                                            {
                                                //Remove the panel title bar highlight
                                                PanelInSpPanel.HighlightPanelTitleBar = false;
                                            }

                                            if (bControleedBySplitButton)
                                            {
                                                PanelInSplitButton.HighlightDropDown = Autodesk.Internal.Windows.HighlightMode.None;
                                            }

                                            NewCommandsHighlighted = 0;
                                        }
                                    }
                                }
                            }

                        }//end of foreach

                        // Example: three entries, with one new button found and two ids absent
                        // from the tab, give 1, so the flag stays true. If none is found, the flag
                        // becomes false even though highlighting was requested.
                        if (NewCommandsHighlighted > 0)
                        {
                            ShowCommandUpdates = true;
                        }
                        else
                        {
                            ShowCommandUpdates = false;
                        }

                    }//end of ribbon tab found

                }//end of xml file read successfully

            }//end of xml file exits
            else
            {
                return;
            }

        }

        /// <summary>
        /// Reads the marks on the ribbon itself rather than the saved flag, and only button
        /// highlights count, not panel or split-button marks. A missing or unreadable file or a
        /// null tab yields false.
        /// </summary>
        public static bool AreCommandUpdatesOn(string AssemblyDirectory, string ProductName, RibbonTab ribTabId)
        {
            bool bFoundNotification = false;

            //Get the file location
            string XMLFileName = "VersionUpdates.xml";
            // Uses the same path rule as ToggleCommandUpdates, so both methods read the same file.
            String XMLFullPath = Path.Combine(Directory.GetParent(AssemblyDirectory).FullName, XMLFileName);

            //Check that file exists
            if (File.Exists(XMLFullPath))
            {
                //Try to read the file
                Commands _commands;
                _commands = Utilities.ReadFromFile(XMLFullPath);

                //Ensure the file was read correctly, if we need to check to prove its content, just re-add a null check etc etc
                if (_commands == null)
                {
                    return false;
                }
                else
                {
                    //Read XML file correctly
                    if (ribTabId == null)
                    {
                        return false;
                    }
                    else
                    {
                        foreach (Command comm in _commands.CommandList)
                        {
                            // https://forums.autodesk.com/t5/net/protected-member-findindex-int32-from-parent-class/td-p/5476824

                            RibbonPanel panel = null;
                            // The lookup mirrors ToggleCommandUpdates, so both methods examine the
                            // same buttons.
                            RibbonItem rbi = ribTabId.FindItem(comm.Global, ref panel, true);

                            if (rbi != null)
                            {


                                if (rbi.GetType() == typeof(RibbonButton))
                                {
                                    RibbonButton rb = (RibbonButton)rbi;

                                    if (rb != null)
                                    {
                                        // The break leaves the foreach at the first marked button,
                                        // so later entries are not looked up.
                                        if (rb.Highlight == Autodesk.Internal.Windows.HighlightMode.New || rb.Highlight == Autodesk.Internal.Windows.HighlightMode.Updated)
                                        {
                                            bFoundNotification = true;
                                            break;
                                        }
                                    }
                                }
                            }

                            if (bFoundNotification)
                            {
                                break;
                            }
                        }

                    }

                }
            }

            return bFoundNotification;
        }

        /// <summary>
        /// Finds the split button, inside a row panel of the named parent panel, whose child
        /// button's command parameter contains Id. A child with a null CommandParameter is
        /// skipped.
        /// </summary>
        private static bool FindHostingSplitButton(Autodesk.Windows.RibbonTab ribTabId, RibbonPanel parentPanel, string Id, out RibbonSplitButton rsb)
        {
            // Panels are matched by Source.Name, so every tab panel whose source shares the name
            // of the found item's panel is searched, in tab order.
            foreach (Autodesk.Windows.RibbonPanel ribPanel in ribTabId.Panels)
            {
                if (ribPanel.Source.Name != parentPanel.Source.Name)
                {
                    continue;
                }

                RibbonPanelSource rps = ribPanel.Source;
                foreach (Autodesk.Windows.RibbonItem rbi in rps.Items)
                {
                    // Only direct row-panel children of the panel source are examined, and exact
                    // types are required, so split buttons placed straight in the panel or in
                    // deeper containers are not found.
                    if (rbi.GetType() == typeof(Autodesk.Windows.RibbonRowPanel))
                    {
                        Autodesk.Windows.RibbonRowPanel rrp = (Autodesk.Windows.RibbonRowPanel)rbi;
                        foreach (Autodesk.Windows.RibbonItem item in rrp.Items)
                        {
                            if (item.GetType() == typeof(Autodesk.Windows.RibbonSplitButton))
                            {
                                Autodesk.Windows.RibbonSplitButton textBtn = (Autodesk.Windows.RibbonSplitButton)item;
                                foreach (Autodesk.Windows.RibbonItem tbb in textBtn.Items)
                                {
                                    if (tbb.GetType() == typeof(Autodesk.Windows.RibbonButton))
                                    {
                                        Autodesk.Windows.RibbonButton tb = (Autodesk.Windows.RibbonButton)tbb;
                                        // Contains is a case-sensitive substring test, so an Id of
                                        // "CMD" also matches a parameter "CMD_EXTRA". The first
                                        // split button with a match wins.
                                        if (tb.CommandParameter != null && tb.CommandParameter.ToString().Contains(Id))
                                        {
                                            rsb = textBtn;
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


            // With no match, the out value is null, and the caller touches it only when the result
            // is true.
            rsb = null;
            return false;

        }

        /// <summary>
        /// Walks the same path as FindHostingSplitButton, but looks for a plain RibbonButton
        /// directly in a row panel. It returns the enclosing tab panel rather than the row panel,
        /// so the caller can mark that panel's title bar; buttons inside a split button do not
        /// match here.
        /// </summary>
        private static bool FindHostingSpPanelDropDown(Autodesk.Windows.RibbonTab ribTabId, RibbonPanel parentPanel, string Id, out RibbonPanel rsp)
        {
            foreach (Autodesk.Windows.RibbonPanel ribPanel in ribTabId.Panels)
            {
                if (ribPanel.Source.Name != parentPanel.Source.Name)
                {
                    continue;
                }

                RibbonPanelSource rps = ribPanel.Source;
                foreach (Autodesk.Windows.RibbonItem rbi in rps.Items)
                {
                    if (rbi.GetType() == typeof(Autodesk.Windows.RibbonRowPanel))
                    {
                        Autodesk.Windows.RibbonRowPanel rrp = (Autodesk.Windows.RibbonRowPanel)rbi;
                        foreach (Autodesk.Windows.RibbonItem item in rrp.Items)
                        {
                            if (item.GetType() == typeof(Autodesk.Windows.RibbonButton))
                            {
                                Autodesk.Windows.RibbonButton textBtn = (Autodesk.Windows.RibbonButton)item;
                                // Uses the same substring rule as the split-button search, and the
                                // first matching button decides the panel.
                                if (textBtn.CommandParameter.ToString().Contains(Id))
                                {
                                    rsp = ribPanel;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }


            // With no match, the out value is null; the caller uses it only when true is returned.
            rsp = null;
            return false;

        }

    }
}

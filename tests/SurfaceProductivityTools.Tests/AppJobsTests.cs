/*
 * Runs the plug-in's application commands on copies of App.xml: help, support, updates, network
 * licence borrowing and palette reset. Each test checks the command output, the message boxes and
 * the open forms. The settings dialog and the ribbon's update identifier are driven instead
 * through the plug-in's own methods and fields, reached directly or by reflection. Shared state is
 * put back in finally blocks: the UI culture, the help file's place, the update source variable,
 * the licence registry value, the settings file in the settings test and the palette's visibility.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using CalviVex.Localization;
using MELMEVEX_AppCoreResources.Core;
using Microsoft.Win32;
using PelriFen;
using Settings;
using Xunit;
using ZaldeRia.PaletteSet;
using CoreApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace SurfaceProductivityTools.Tests
{
    // Settings and the ribbon's update identifier go through WPF, which Mono cannot load: for those
    // the project's own methods behind the view are called.
    public class AppJobsTests
    {
        /// <summary>
        /// Resolves a file in the Data folder beside the test assembly.
        /// </summary>
        private static string DataFile(string name) =>
            Path.Combine(Path.GetDirectoryName(typeof(AppJobsTests).Assembly.Location), "Data", name);

        /// <summary>Runs the host with the given user interface language, as a user of that language starts it.</summary>
        private static string RunInLanguage(string language, string[] lines)
        {
            // The old culture is kept so the finally block restores it even when the run throws,
            // leaving later tests on this thread in their usual language.
            var culture = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
            try
            {
                return HostSession.Run(HostSession.CopyOfDrawing("App.xml"), lines);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void Help_OpensTheShippedHelpFileBesideTheInstall()
        {
            // The path comes from the plug-in itself, so the test follows wherever the plug-in
            // places the file.
            var helpFile = SurfaceProductivityCommands.GetHelpFileLocation().LocalPath;

            var output = HostSession.Run(HostSession.CopyOfDrawing("App.xml"), new[] { "MELMEVEX_SptHelp" });

            Assert.Contains("Help: " + helpFile, output);
            Assert.Empty(HostSession.MessageBoxTexts);
            // The shipped file must mention the help command with "Spt" filled into its format
            // string.
            Assert.Contains(string.Format(Commands.Btn_Help_Command, "Spt"), File.ReadAllText(helpFile));
        }

        [Fact]
        public void Help_WithoutTheHelpFile_TellsTheUserItIsMissing()
        {
            var helpFile = SurfaceProductivityCommands.GetHelpFileLocation().LocalPath;
            // The file is moved aside for this run only and moved back in finally; "OK" answers
            // the message box.
            File.Move(helpFile, helpFile + ".away");
            string output;
            try
            {
                output = HostSession.Run(HostSession.CopyOfDrawing("App.xml"), new[] { "MELMEVEX_SptHelp" }, "OK");
            }
            finally
            {
                File.Move(helpFile + ".away", helpFile);
            }

            // Exactly one message box, naming the missing path; no "Help: " line means nothing was
            // opened.
            var text = Assert.Single(HostSession.MessageBoxTexts);
            Assert.Contains("Unable to locate the help file", text);
            Assert.Contains(helpFile, text);
            Assert.DoesNotContain("Help: ", output);
        }

        [Fact]
        public void Support_ShowsTheHelpDeskPageInTheUsersLanguage()
        {
            try
            {
                RunInLanguage("de-DE", new[] { "MELMEVEX_SptSupport" });

                // The support form is found by being visible and carrying the product title; its
                // third page's text carries the language code "de" taken from the de-DE culture.
                var form = System.Windows.Forms.Application.OpenForms.Cast<Form>().Single(f => f.Visible && f.Text == Product.SurfaceProductivityTools);
                var pages = form.Controls.OfType<TabControl>().Single().TabPages.Cast<TabPage>().ToList();
                Assert.Equal(new[] { "Website", "YouTube", "Support Page" }, pages.Select(p => p.Text));
                Assert.Equal("https://toolvendor.example/support/?lang=de", pages[2].Controls[0].Text);
            }
            finally
            {
                // Hides the palette set again so later tests do not find it visible.
                SurfaceToolsPaletteSet.Create().Visible = false;
            }
        }

        [Fact]
        public void Updates_ShowsTheNewerVersionTheUpdateSourceHolds()
        {
            // The current update source is kept and restored even on failure; if it was unset,
            // setting null removes it again.
            var source = Environment.GetEnvironmentVariable(SoftwareDefinition.UpdateSourceSetting);
            Environment.SetEnvironmentVariable(SoftwareDefinition.UpdateSourceSetting, DataFile("AppVersions.txt"));
            try
            {
                HostSession.Run(HostSession.CopyOfDrawing("App.xml"), new[] { "MELMEVEX_SptUpdates" }, "OK");
            }
            finally
            {
                Environment.SetEnvironmentVariable(SoftwareDefinition.UpdateSourceSetting, source);
            }

            var text = Assert.Single(HostSession.MessageBoxTexts);
            Assert.StartsWith(Commands.Btn_Updates_DescriptionOutdated, text);
            Assert.Contains(string.Format(MELMEVEX_AppCoreResources.Localization.UIStrings.MessageUpdatesNewVersion, "2.5.0.0"), text);
        }

        [Fact]
        public void ToggleUpdateIdentifier_LogicBehindTheRibbon_SwitchesTheShippedNewAndUpdatedHighlightsOnAndOff()
        {
            // a first start: the settings are made in memory (reading them back is what Mono cannot do)
            if (File.Exists(StartTests.SettingsFile)) File.Delete(StartTests.SettingsFile);
            // With the settings file deleted, this run starts the plug-in as on a first start.
            HostSession.Run(HostSession.CopyOfDrawing("App.xml"), new string[0]);
            // the plug-in's tab, with buttons as CreateRibbonContent makes them (WPF): each has its command as its id
            typeof(SurfaceProductivityCommands).GetMethod("GetRibbonTab", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new SurfaceProductivityCommands(), null);
            // GetRibbonTab is called on a new instance only for its effect of filling the static
            // melmevexSurfRibbonTab field, read back here.
            var tab = (RibbonTab)typeof(SurfaceProductivityCommands).GetField("melmevexSurfRibbonTab", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Button ids are the command templates with "Spt" filled in; the "Plain" description
            // makes any prefix added later visible.
            var buttons = new[] { Commands.Cmd_TraceProfile_Command, Commands.Cmd_ExportProfileView_Command, Commands.Cmd_MatchProfileViews_Command }
                .Select(command => new RibbonButton { Id = string.Format(command, "Spt"), Description = "Plain" }).ToList();
            tab.Panels.Add(new RibbonPanel { Source = new RibbonPanelSource { Name = "Profiles" } });
            buttons.ForEach(tab.Panels[0].Source.Items.Add);

            // The first call marks the trace-profile button New and the export-profile-view button
            // Updated, prefixing their descriptions; the match-profile-views button stays unmarked
            // and keeps "Plain".
            SurfaceProductivityCommands.RibbonUpdateIdentifierCommand();
            Assert.Equal(new[] { HighlightMode.New, HighlightMode.Updated, HighlightMode.None }, buttons.Select(b => b.Highlight).ToArray());
            Assert.StartsWith("New: ", buttons[0].Description);
            Assert.StartsWith("Updated: ", buttons[1].Description);
            Assert.Equal("Plain", buttons[2].Description);

            // A second call turns every highlight off again.
            SurfaceProductivityCommands.RibbonUpdateIdentifierCommand();
            Assert.All(buttons, b => Assert.Equal(HighlightMode.None, b.Highlight));
        }

        [Fact]
        public void NetworkBorrowLicense_UtilityMissing_WritesThatItCannotBeFound()
        {
            // A network licence: the licence file setting names a server, not a folder.
            const string keyName = @"SOFTWARE\FLEXlm License Manager", valueName = "FLEXRTC_LICENSE_FILE";
            string output;
            // Whether the key existed is recorded first, so a key made only for this test is
            // removed afterwards.
            var keyExisted = Registry.CurrentUser.OpenSubKey(keyName) != null;
            using (var key = Registry.CurrentUser.CreateSubKey(keyName))
            {
                var before = key.GetValue(valueName);
                key.SetValue(valueName, "27000@licence-server");
                try
                {
                    output = HostSession.Run(HostSession.CopyOfDrawing("App.xml"), new[] { "MELMEVEX_SptNetworkBorrowLicense" });
                }
                finally
                {
                    // Puts the registry back: the value is deleted if it did not exist before,
                    // otherwise its old value is written.
                    if (before == null) key.DeleteValue(valueName);
                    else key.SetValue(valueName, before);
                }
            }
            if (!keyExisted) Registry.CurrentUser.DeleteSubKey(keyName);

            // The utility is absent from the application's Network folder, so the command reports
            // that it cannot locate it and borrowing stays disallowed.
            Assert.False(File.Exists(CalviVex.Modules.Globals.Application.GetAppPath("Network", "MELMEVEX_NetworkBorrowLicenseUtility.exe")));
            Assert.Contains(MessageStrings.MessageUnableToLocateExe, output);
            Assert.False(FlexLicense.FlexAppProgram.allow);
        }

        [Fact]
        public void Settings_LogicBehindTheDialog_WhatIsAppliedGoesToTheDrawingOrToTheSettingsFile()
        {
            var drawing = HostSession.CopyOfDrawing("App.xml");
            HostSession.Run(drawing, new string[0]);
            // The application data object is filled in by the run just before.
            var app = SurfaceProductivityCommands.appDataObject;
            var settings = app.CreateNewSettingsCollection();
            // The settings file's bytes, or null if it is absent, so finally can rewrite it or
            // delete it.
            var original = File.Exists(settings.FileName) ? File.ReadAllBytes(settings.FileName) : null;
            try
            {
                // Applied with the settings kept in the drawing: the saved drawing holds them.
                ((SettingsTraceProfileSection)settings.GetSettingsByType(typeof(SettingsTraceProfileSection))).PolylineLayer = "TRACE";
                GenSettingsFunctions.SaveSettings(app.appData, settings);
                // Saving the drawing and running the host again reloads it, so the settings are
                // read from the saved copy rather than from memory.
                CoreApplication.DocumentManager.MdiActiveDocument.Database.Save(drawing);
                HostSession.Run(drawing, new string[0]);
                var inDrawing = XDocument.Parse(GenSettingsFunctions.ReadSettingsFromDrawing(app.appData)).Root;
                Assert.Equal("TRACE", (string)inDrawing.Element("SettingsTraceProfileSection").Element("PolylineLayer"));

                // Applied with the settings kept in the file: the file holds them, the drawing no longer.
                ((SettingsStartup)settings.GetSettingsByType(typeof(SettingsStartup))).StoreInDrawing = false;
                GenSettingsFunctions.SaveSettings(app.appData, settings);
                // With StoreInDrawing off, the same save removes the settings from the drawing and
                // writes them to the file instead.
                Assert.Null(GenSettingsFunctions.ReadSettingsFromDrawing(app.appData));
                var inFile = XDocument.Parse(File.ReadAllText(settings.FileName)).Root;
                Assert.Equal("TRACE", (string)inFile.Element("SettingsTraceProfileSection").Element("PolylineLayer"));
                Assert.Equal("false", (string)inFile.Element("SettingsStartup").Element("StoreInDrawing"));
            }
            finally
            {
                if (original != null) File.WriteAllBytes(settings.FileName, original);
                else File.Delete(settings.FileName);
            }
        }

        [Fact]
        public void ResetPalette_ShowsTheOnePaletteSet()
        {
            try
            {
                // The command runs twice; Create then fetches the palette set, and the single form
                // with the product title shows that the second run made no other one.
                HostSession.Run(HostSession.CopyOfDrawing("App.xml"), new[] { "MELMEVEX_SptResetPalette", "MELMEVEX_SptResetPalette" });

                var paletteSet = SurfaceToolsPaletteSet.Create();
                Assert.True(paletteSet.Visible);
                Assert.Equal(new System.Drawing.Size(825, 300), paletteSet.Size);
                Assert.Single(System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Text == Product.SurfaceProductivityTools));
            }
            finally
            {
                SurfaceToolsPaletteSet.Create().Visible = false;
            }
        }
    }
}

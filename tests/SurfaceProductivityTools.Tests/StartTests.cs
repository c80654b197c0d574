/*
 * Checks the plug-in's start through the host. Every localized command string must name a
 * CommandMethod of the commands class, and a first start must write the default settings file. The
 * licence flag decides whether a command reaches its first prompt or stops at the refusal message
 * box.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Runtime;
using FlexLicense;
using Xunit;

namespace SurfaceProductivityTools.Tests
{
    public class StartTests
    {
        /// <summary>The default settings file the plug-in writes on its first start.</summary>
        internal static string SettingsFile => Path.Combine(
            Path.GetDirectoryName(Path.GetDirectoryName(typeof(SurfaceProductivityCommands).Assembly.Location)), "DefaultSettings", "Settings.xml");

        [Fact]
        public void EveryCommandStringNamesARegisteredCommand()
        {
            // Collects the global names of every CommandMethod attribute on the commands class,
            // public or not, static or instance.
            var registered = typeof(SurfaceProductivityCommands).GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance)
                .SelectMany(m => m.GetCustomAttributes(typeof(CommandMethodAttribute), false).Cast<CommandMethodAttribute>())
                .Select(a => a.GlobalName).ToList();
            // Each *_Command resource is a format string; filling it with "Spt" gives the typed
            // name, e.g. the updates button's command becomes MELMEVEX_SptUpdates.
            var names = typeof(CalviVex.Localization.Commands).GetProperties(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .Where(p => p.Name.EndsWith("_Command"))
                .Select(p => string.Format((string)p.GetValue(null), "Spt")).ToList();

            Assert.NotEmpty(names);
            // Names are matched without regard to case; any unmatched name shows up in the failure
            // message.
            Assert.Empty(names.Where(n => !registered.Contains(n, StringComparer.OrdinalIgnoreCase)));
        }

        [Fact]
        public void FirstStartWritesTheDefaultSettingsFile()
        {
            // Deleting the file makes this run a first start, so the file read below must have
            // been written by the start.
            if (File.Exists(SettingsFile)) File.Delete(SettingsFile);

            HostSession.Run(HostSession.CopyOfDrawing("Empty.xml"), new string[0]);

            var text = File.ReadAllText(SettingsFile);
            Assert.Contains("<SettingsStartup", text);
            Assert.Contains("<SettingsGradeSlopeAlongSurface", text);
        }

        [Fact]
        public void LicensedCommandReachesItsFirstPrompt()
        {
            var output = HostSession.RunLicensed(HostSession.CopyOfDrawing("Empty.xml"), new[] { "MELMEVEX_SptSetUserContours", "*Cancel*" });

            Assert.Contains(CalviVex.Localization.PromptStrings.PromptSelectSurfaceSingle.Trim(), output);
        }

        [Fact]
        public void WithoutALicenceTheCommandStopsAtTheRefusal()
        {
            // The single "OK" answers the one message box the refusal opens, so the session does
            // not wait on it.
            var output = HostSession.Run(HostSession.CopyOfDrawing("Empty.xml"), new[] { "MELMEVEX_SptSetUserContours" }, "OK");

            Assert.DoesNotContain(CalviVex.Localization.PromptStrings.PromptSelectSurfaceSingle.Trim(), output);
            // Run, unlike RunLicensed, never sets the flag from its ReadLine hook, so it must
            // still be false here.
            Assert.False(FlexAppProgram.allow);
            Assert.Contains(FlexAppProgram.flexMsg, Assert.Single(HostSession.MessageBoxTexts));
        }
    }
}

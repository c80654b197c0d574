/*
 * Exercises the plug-in's surface analysis module on a fresh copy of Analysis.xml per test,
 * covering analysis range files, inverting those files and setting user contours. Module reaches
 * the module's internal static methods by reflection, so the logic behind WPF dialogs can be
 * driven directly. Start and HostSession.CopyOfDrawing give each test its own drawing copy; the
 * command tests then pass scripted prompt answers and button clicks through
 * HostSession.RunLicensed. Results are checked in the saved drawing XML, the written .anl files or
 * the command output. SavedSurface writes the active database over the copy before reading it, so
 * it must come after the change it checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using BridaLor.ViewModels;
using CalviVex.Localization;
using LorroRen.Enums;
using SolsaTix.Classes;
using Xunit;
using CoreApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace SurfaceProductivityTools.Tests
{
    /// <summary>
    /// Surface analysis files and user contours on Analysis.xml: a TIN surface EG (elevations 100..104, style
    /// "Analysis" that shows every analysis) with ranges of each kind, a surface FG with the same points and style
    /// holding a stale slope range and user contour, and a surface PG (100..104) whose style "Plain" shows no
    /// analysis.
    /// </summary>
    public class AnalysisTests
    {
        /// <summary>Calls a static method of the plug-in's internal module ZaldeRia.Modules.SurfaceAnalysis.</summary>
        private static object Module(string method, params object[] args)
        {
            // Reflection wraps anything the invoked method throws in TargetInvocationException;
            // rethrowing the inner exception lets tests such as Assert.Throws<FormatException> see
            // the module's own exception type.
            try
            {
                // The method is chosen by name and by matching each parameter type against the
                // argument's runtime type through AssignableTo, so every argument must be
                // non-null; Single throws when no static non-public method matches, or when more
                // than one does.
                return typeof(SurfaceProductivityCommands).Assembly.GetType("ZaldeRia.Modules.SurfaceAnalysis")
                    .GetMethods(BindingFlags.Static | BindingFlags.NonPublic)
                    .Single(m => m.Name == method && m.GetParameters().Select(p => p.ParameterType)
                        .SequenceEqual(args.Select(a => a.GetType()), new AssignableTo()))
                    .Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// The comparison is one-way: a parameter type counts as equal to an argument type when the
        /// argument can be assigned to it, so an object parameter accepts any argument.
        /// </summary>
        private class AssignableTo : IEqualityComparer<Type>
        {
            public bool Equals(Type parameter, Type argument) => parameter.IsAssignableFrom(argument);
            /// <summary>
            /// SequenceEqual only calls Equals, so the constant hash code is never relied on.
            /// </summary>
            public int GetHashCode(Type t) => 0;
        }

        /// <summary>
        /// Copies the named test drawing and runs the host on it with no command lines, so the
        /// later lookups and saves in the test act on that copy; the copy's path is returned.
        /// </summary>
        private static string Start(string drawingName)
        {
            var drawing = HostSession.CopyOfDrawing(drawingName);
            HostSession.Run(drawing, new string[0]);
            return drawing;
        }

        /// <summary>
        /// Saving first makes the XML read back include every change made so far; Single throws
        /// unless exactly one top-level element carries the name.
        /// </summary>
        private static XElement SavedSurface(string drawing, string name)
        {
            CoreApplication.DocumentManager.MdiActiveDocument.Database.Save(drawing);
            return XDocument.Load(drawing).Root.Elements().Single(e => (string)e.Attribute("name") == name);
        }

        /// <summary>
        /// Each range is kept as its full XML text, so two surfaces match only if every attribute
        /// value and the element order agree.
        /// </summary>
        private static List<string> Ranges(XElement surface, string element) =>
            surface.Elements(element).Select(e => e.ToString()).ToList();

        // The export and import commands stop when Mono loads ExportAnalysis/ImportAnalysis: their bodies name the
        // WPF surface list (Dlg_Container, VmEntitySelector with SelectionMode) and, on import, the style error view.
        // The test runs what they do once the surface is picked and the file is named: export writes the header and
        // the surface's ranges of the kind; import reads the file, clears the kind on the chosen surface and applies
        // the file's ranges.
        [Theory]
        [InlineData(SurfaceAnalysisType.SlopeData, "SlopeAnalysis", "0|5|ByAci:1")]
        [InlineData(SurfaceAnalysisType.SlopeArrowData, "SlopeArrowAnalysis", "0|2.5|ByAci:4")]
        [InlineData(SurfaceAnalysisType.ElevationData, "ElevationAnalysis", "100|101.5|ByAci:5")]
        [InlineData(SurfaceAnalysisType.DirectionData, "DirectionAnalysis", "0|180|ByAci:8")]
        [InlineData(SurfaceAnalysisType.ContourData, "ContourAnalysis", "Min|101|ByAci:1|ByAci:11|DASHED|HIDDEN|0.50|0.13")]
        [InlineData(SurfaceAnalysisType.UserDefinedContourData, "UserContourAnalysis", "101|ByAci:1|DASHED|0.30")]
        public void ExportThenImport_LogicBehindTheDialogs_RangesRoundTripOntoASecondSurface(SurfaceAnalysisType type, string element, string firstLine)
        {
            var drawing = Start("Analysis.xml");
            // The file takes the module's default name for the kind plus ".anl" and sits beside
            // the drawing copy.
            var file = Path.Combine(Path.GetDirectoryName(drawing), Module("GetDefaultAnalysisFilename", type) + ".anl");
            var eg = Civil3D.SurfaceByName("EG", false);
            var fg = Civil3D.SurfaceByName("FG", false);

            // EG must already hold ranges of this kind, so the round trip starts from real data.
            Assert.True(eg.SurfaceAnalysis.HasAnalysis(type));
            // Export: the kind's header line followed by EG's ranges of that kind, one line each.
            Module("WriteAnalysisToFile", file, Module("GetAnalysisFileHeader", type), eg.SurfaceAnalysis.GetAnalysisByType(type));

            // FG's style must show this kind, which is the case where import applies the file
            // without the style error view.
            Assert.True((bool)Module("AnalysisDisplayStyleIsOn", fg, type));
            var data = Module("ReadAnalysisFile", file);
            // Cleared as import does before applying, so the comparison below sees what the file
            // brought rather than FG's stale slope range or user contour.
            fg.SurfaceAnalysis.ClearData(type);
            Module("ApplyAnalysisToSurface", fg, data, type);

            var lines = File.ReadAllLines(file);
            Assert.Equal(Module("GetAnalysisFileHeader", type), lines[0]);
            // The first range line has "|"-separated fields, e.g. "0|5|ByAci:1" for slopes;
            // contour ranges carry eight fields and user contours four.
            Assert.Equal(firstLine, lines[1]);
            var expected = Ranges(SavedSurface(drawing, "EG"), element);
            // One range element per line after the header, so export neither dropped nor added a
            // range.
            Assert.Equal(lines.Length - 1, expected.Count);
            // FG's saved ranges must equal EG's element by element and in the same order.
            Assert.Equal(expected, Ranges(SavedSurface(drawing, "FG"), element));
        }

        // The style error view (ucSurfaceStyleAnalysisError) is WPF: its options exclude each other, and
        // "modify the current style" turns the analysis on in the surface's own style.
        [Fact]
        public void ImportOnAStyleThatHidesTheAnalysis_LogicBehindTheDialog_ModifyingTheCurrentStyleShowsTheAnalysis()
        {
            var drawing = Start("Analysis.xml");
            var type = SurfaceAnalysisType.ElevationData;
            var pg = Civil3D.SurfaceByName("PG", false);
            // PG's style "Plain" shows no analysis, the case that brings up the style error view
            // on import.
            Assert.False((bool)Module("AnalysisDisplayStyleIsOn", pg, type));

            var vm = new VmSurfaceStyleAnalysisError();
            vm.SelectUseStyle = true;
            vm.SelectModifyCurrentStyle = true;
            // Choosing "modify the current style" after "use style" clears "use style": the last
            // option chosen wins.
            Assert.False(vm.SelectUseStyle);

            // The analysis is turned on in PG's style object itself; the check that follows reads
            // it back through the surface.
            Module("TurnOnDisplayStyle", pg.Style, type);
            Assert.True((bool)Module("AnalysisDisplayStyleIsOn", pg, type));
            // The saved style attribute shows the change went into PG's current style instead of
            // assigning PG another style.
            Assert.Equal("21", (string)SavedSurface(drawing, "PG").Attribute("style"));
        }

        [Fact]
        public void InvertAnalysisFile_ContourFile_ColorsSwapsColoursOnly_AllSwapsLinetypesAndWeightsToo()
        {
            // Only a copy is made here, since RunLicensed opens the drawing itself.
            var drawing = HostSession.CopyOfDrawing("Analysis.xml");
            var folder = Path.GetDirectoryName(drawing);
            var file = Path.Combine(folder, "Contours.anl");
            var inverted = Path.Combine(folder, "Contours-inverted.anl");
            // Three contour ranges; as the assertions below show, the last six fields are read as
            // colour, linetype and weight pairs.
            File.WriteAllLines(file, new[]
            {
                "Surface contour analysis",
                "Min|101|ByAci:1|ByAci:11|DASHED|HIDDEN|0.50|0.13",
                "101|102.5|ByAci:2|ByAci:12|HIDDEN|HIDDEN|0.35|0.18",
                "102.5|Max|ByAci:3|ByAci:13|HIDDEN|DASHED|0.25|0.09"
            });

            // Answers: the command, "" to take the default of the Colors/All prompt, the file to
            // pick, then OK on the message box.
            HostSession.RunLicensed(drawing, new[] { "MELMEVEX_SptInvertAnalysisFile", "" }, file, "OK");
            // Colours are reversed by row order: row 1 takes row 3's ByAci:3|ByAci:13 and row 3
            // takes row 1's, while the middle row of three keeps its own; bounds, linetypes and
            // weights stay put.
            Assert.Equal(new[]
            {
                "Surface contour analysis",
                "Min|101|ByAci:3|ByAci:13|DASHED|HIDDEN|0.50|0.13",
                "101|102.5|ByAci:2|ByAci:12|HIDDEN|HIDDEN|0.35|0.18",
                "102.5|Max|ByAci:1|ByAci:11|HIDDEN|DASHED|0.25|0.09"
            }, File.ReadAllLines(inverted));
            // The one message box names the output file, written beside the source with
            // "-inverted" added to its name.
            Assert.Contains(inverted, HostSession.MessageBoxTexts.Single());

            // "All" also swaps linetypes and weights, so row 1 now holds HIDDEN|DASHED|0.25|0.09;
            // the second run replaces the same inverted file.
            HostSession.RunLicensed(drawing, new[] { "MELMEVEX_SptInvertAnalysisFile", "All" }, file, "OK");
            Assert.Equal(new[]
            {
                "Surface contour analysis",
                "Min|101|ByAci:3|ByAci:13|HIDDEN|DASHED|0.25|0.09",
                "101|102.5|ByAci:2|ByAci:12|HIDDEN|HIDDEN|0.35|0.18",
                "102.5|Max|ByAci:1|ByAci:11|DASHED|HIDDEN|0.50|0.13"
            }, File.ReadAllLines(inverted));
        }

        [Fact]
        public void InvertAnalysisFile_UserContourFile_SwapsColoursWithoutAsking()
        {
            var drawing = HostSession.CopyOfDrawing("Analysis.xml");
            var file = Path.Combine(Path.GetDirectoryName(drawing), "User.anl");
            // User contour lines hold an elevation, a colour, a linetype and a weight; a colour
            // may also come in the ByTC form.
            File.WriteAllLines(file, new[]
            {
                "Surface user contour analysis",
                "101|ByAci:1|DASHED|0.30",
                "102|ByTC:10,20,30|HIDDEN|0.50"
            });

            // "SAVE" follows the command directly: no Colors/All answer is given.
            var output = HostSession.RunLicensed(drawing, new[] { "MELMEVEX_SptInvertAnalysisFile", "SAVE" }, file, "OK");

            Assert.DoesNotContain("[Colors/All]", output);
            // Only the two colours change rows; elevations, linetypes and weights stay where they
            // were.
            Assert.Equal(new[]
            {
                "Surface user contour analysis",
                "101|ByTC:10,20,30|DASHED|0.30",
                "102|ByAci:1|HIDDEN|0.50"
            }, File.ReadAllLines(Path.Combine(Path.GetDirectoryName(drawing), "User-inverted.anl")));
        }

        [Fact]
        public void InvertAnalysisFile_UnknownFile_IsRefused()
        {
            var drawing = HostSession.CopyOfDrawing("Analysis.xml");
            var folder = Path.GetDirectoryName(drawing);
            var unknown = Path.Combine(folder, "Unknown.anl");
            // The header names a kind the command does not recognise.
            File.WriteAllLines(unknown, new[] { "Surface volume analysis", "1|2|ByAci:1" });

            var output = HostSession.RunLicensed(drawing, new[] { "MELMEVEX_SptInvertAnalysisFile" }, unknown);

            // The error goes to the command line, no message box is shown, and no inverted file is
            // written: the folder holds only the drawing copy and the unknown file.
            Assert.Contains(ErrorMessages.ErrorSurfaceAnalysisFileNotRecognized, output);
            Assert.Empty(HostSession.MessageBoxTexts);
            Assert.Equal(new[] { "Analysis.xml", "Unknown.anl" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
        }

        // ReadAnalysisFile, which import and invert both rest on: a file of the header alone holds no ranges (import
        // then leaves the kind empty), and a range that is not a number is refused before any surface is cleared.
        [Fact]
        public void ReadAnalysisFile_HeaderOnlyHasNoRanges_ANonNumberIsRefused()
        {
            var drawing = Start("Analysis.xml");
            var folder = Path.GetDirectoryName(drawing);
            var headerOnly = Path.Combine(folder, "HeaderOnly.anl");
            var bad = Path.Combine(folder, "Bad.anl");
            File.WriteAllLines(headerOnly, new[] { "Surface slope analysis" });
            File.WriteAllLines(bad, new[] { "Surface slope analysis", "0|five|ByAci:1" });

            // A header with no lines after it reads as an empty list.
            Assert.Empty((System.Collections.IList)Module("ReadAnalysisFile", headerOnly));
            // The non-number "five" in a bound throws FormatException while the file is read,
            // before any surface is touched.
            Assert.Throws<FormatException>(() => Module("ReadAnalysisFile", bad));
        }

        [Fact]
        public void SetUserContours_ContoursEveryIncrementFromMinimumToMaximum()
        {
            var drawing = HostSession.CopyOfDrawing("Analysis.xml");

            // Minimum 101, maximum 103.5 and increment 0.5 give contours at 101, 101.5, 102,
            // 102.5, 103 and 103.5: six contours, both ends included.
            var output = HostSession.RunLicensed(drawing,
                new[] { "MELMEVEX_SptSetUserContours", "30", "101", "103.5", "0.5", "SAVE" }, "OK", "Cancel", "OK");

            Assert.Contains(MessageStrings.MessageSurfaceAnalysisApplied, output);
            var contours = XDocument.Load(drawing).Root.Elements("TinSurface").Single(e => (string)e.Attribute("name") == "EG").Elements("UserContourAnalysis").ToList();
            Assert.Equal(new[] { "101", "101.5", "102", "102.5", "103", "103.5" }, contours.Select(c => (string)c.Attribute("elevation")));
            var continuous = XDocument.Load(drawing).Root.Elements("LinetypeTableRecord").Single(e => (string)e.Attribute("name") == "Continuous");
            // Every contour refers to the drawing's Continuous linetype by its handle and has the
            // ByLineWeightDefault weight.
            Assert.All(contours, c => Assert.Equal((string)continuous.Attribute("handle"), (string)c.Attribute("linetype")));
            Assert.All(contours, c => Assert.Equal("ByLineWeightDefault", (string)c.Attribute("weight")));
        }

        [Fact]
        public void SetUserContours_ValuesOutsideTheSurfaceOrNoIncrement_AreAskedAgain()
        {
            var drawing = HostSession.CopyOfDrawing("Analysis.xml");

            // Traced on EG (100..104): minimum 99 is below the surface and 104 is refused with the
            // less-than-maximum message, so 101 is kept; maximum 104.5 is above the surface and
            // 100 is not above 101, so 102 is kept; increment 0 is refused and 0.5 kept.
            var output = HostSession.RunLicensed(drawing,
                new[] { "MELMEVEX_SptSetUserContours", "30", "99", "104", "101", "104.5", "100", "102", "0", "0.5", "SAVE" }, "Cancel", "Cancel", "Cancel");

            Assert.Contains(MessageStrings.MessageMinMustBeGreaterEqualToSurfaceMin, output);
            Assert.Contains(MessageStrings.MessageMinMustBeLessThanMax, output);
            Assert.Contains(MessageStrings.MessageMaxMustBeLessEqualToSurfaceMax, output);
            Assert.Contains(MessageStrings.MessageMaxMustBeGreaterThanMin, output);
            Assert.Contains(MessageStrings.MessageIncrementMustBeGreaterThanZero, output);
            var eg = XDocument.Load(drawing).Root.Elements("TinSurface").Single(e => (string)e.Attribute("name") == "EG");
            // 101 to 102 by 0.5 gives three contours.
            Assert.Equal(new[] { "101", "101.5", "102" }, eg.Elements("UserContourAnalysis").Select(c => (string)c.Attribute("elevation")));
        }

        [Fact]
        public void SetUserContours_StyleHidesThem_YesSwitchesToAStyleThatShowsThem()
        {
            var drawing = HostSession.CopyOfDrawing("Analysis.xml");

            // Blank minimum and maximum take PG's own 100 and 104, so increment 2 gives 100, 102
            // and 104; the last answer, "Yes", accepts switching PG to a style that shows user
            // contours.
            var output = HostSession.RunLicensed(drawing,
                new[] { "MELMEVEX_SptSetUserContours", "32", "", "", "2", "SAVE" }, "Cancel", "Cancel", "Cancel", "Yes");

            Assert.Contains(string.Format(MessageStrings.MessageSurfaceAnalysisAppliedStyleChangedName, "Analysis"), output);
            var root = XDocument.Load(drawing).Root;
            var pg = root.Elements("TinSurface").Single(e => (string)e.Attribute("name") == "PG");
            // PG's style attribute changes, and the Analysis style it moved to has
            // contourColorScheme "true" in the saved drawing.
            Assert.Equal("20", (string)pg.Attribute("style"));
            Assert.Equal(new[] { "100", "102", "104" }, pg.Elements("UserContourAnalysis").Select(c => (string)c.Attribute("elevation")));
            Assert.Equal("true", (string)root.Elements("SurfaceStyle").Single(e => (string)e.Attribute("name") == "Analysis").Attribute("contourColorScheme"));
        }
    }
}

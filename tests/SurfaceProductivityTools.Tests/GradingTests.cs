/*
 * Exercises the grading commands against copies of the Grading.xml drawing. Each fact starts the
 * host on its own CopyOfDrawing, then does one of three things: calls a non-public static method
 * of the GradeSlopeAlongSurface module by reflection, drives a command through scripted prompt
 * answers, or builds offset styles directly. Results are read back either from the EG surface or
 * from the drawing saved as XML. Feature lines are compared by the x, y, z attributes of their P
 * elements, and stored styles by the value strings of TypedValue elements inside Xrecord elements.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using LorroRen.Interfaces;
using Settings;
using Settings.Enums;
using SolsaTix.Classes;
using Xunit;
using CoreApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Point = SolsaTix.Objects.Point;

namespace SurfaceProductivityTools.Tests
{
    public class GradingTests
    {
        /// <summary>
        /// Finds the module type by its full name in the plug-in assembly and invokes the named
        /// method with no instance. GetMethod by name alone requires the method not to be
        /// overloaded. Because the args array goes straight to Invoke, any out or ref value is
        /// written back into that array, which is how a caller can read args[3] afterwards.
        /// </summary>
        private static object Module(string name, params object[] args) =>
            typeof(SurfaceProductivityCommands).Assembly.GetType("ZaldeRia.Modules.GradeSlopeAlongSurface")
                .GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

        /// <summary>
        /// Runs the host on a copy of Grading.xml with no commands and wraps the surface named EG;
        /// the facts that only need a surface start here.
        /// </summary>
        private static ISurface StartOnEG()
        {
            HostSession.Run(HostSession.CopyOfDrawing("Grading.xml"), new string[0]);
            return new SolsaTix.Objects.Surface(Civil3D.SurfaceIdByName("EG"));
        }

        /// <summary>
        /// Saves the active document over the given path and reloads it as XML, so the save must
        /// come after the step whose result is checked. The FeatureLine elements come back in
        /// document order, which the callers index into.
        /// </summary>
        private static List<XElement> SavedFeatureLines(string drawing)
        {
            CoreApplication.DocumentManager.MdiActiveDocument.Database.Save(drawing);
            return XDocument.Load(drawing).Root.Elements("FeatureLine").ToList();
        }

        /// <summary>
        /// Reads the P children in order; a missing x, y or z attribute makes the explicit double
        /// conversion of a null XAttribute throw.
        /// </summary>
        private static List<Point3d> Points(XElement line) =>
            line.Elements("P").Select(p => new Point3d((double)p.Attribute("x"), (double)p.Attribute("y"), (double)p.Attribute("z"))).ToList();

        // The command names WPF types, so it doesn't run under Mono: the module's turn of the
        // triangle's slope direction that each step of its trace rests on is checked here, for the
        // main and the opposing direction, at 2 % up the surface.
        [Fact]
        public void GradeSlopeAlongSurface_LogicBehindTheCommand_BothDirectionsRiseAtTheSetGrade()
        {
            ISurface surface = StartOnEG();
            IPoint start = new Point(3, 6, 0);
            // The start is placed on the surface, so the rise checked below is measured from the
            // surface's own elevation there.
            start.Z = surface.ElevationAtLocation(start);
            // The triangle holding the start point is the one whose slope direction the module
            // turns.
            var triangle = surface.TriangleAtPoint(start);

            // Calls GetSlopeAngle once per direction with a grade of 0.02 and the fifth argument
            // true; only the last argument, oppose, changes between the two calls.
            var angles = new[] { false, true }.Select(oppose => (double)Module("GetSlopeAngle", surface, triangle, start, 0.02, true, oppose)).ToList();

            // The two angles must differ to six decimals, so the two directions are not the same
            // answer twice.
            Assert.NotEqual(angles[0], angles[1], 6);
            // Stepping 0.5 along each angle must land on the surface 0.02 × 0.5 = 0.01 above the
            // start elevation, the rise a 2 % grade gives over that distance.
            Assert.All(angles, angle => Assert.Equal(start.Z + 0.02 * 0.5, surface.ElevationAtLocation(SolsaTix.Modules.Math.PolarPoint(start, angle, 0.5)), 6));
        }

        // Going down from a whole-number elevation the next whole unit is a full unit below, so a
        // direction is still found.
        [Fact]
        public void GradeSlopeAlongSurface_LogicBehindTheCommand_DownFromAWholeElevationFindsADirection()
        {
            ISurface surface = StartOnEG();
            // The z of 101 is set directly rather than read from the surface, so the start is
            // exactly on a whole number.
            IPoint start = new Point(7.5, 0, 101);

            // The triangle is taken half a unit from the start, at (7.5, 0.5), with a grade of
            // 0.02 and both flags false.
            var angle = (double)Module("GetSlopeAngle", surface, surface.TriangleAtPoint(new Point(7.5, 0.5, 0)), start, 0.02, false, false);

            // Only the presence of an angle is checked; its value is not.
            Assert.False(double.IsNaN(angle));
        }

        // Each step of the trace walks into the triangle across the edge it reaches, from either side.
        [Fact]
        public void GradeSlopeAlongSurface_LogicBehindTheCommand_TheWalkCrossesAnEdgeFromEitherSide()
        {
            ISurface surface = StartOnEG();
            // The point at x 10 is meant to lie on the edge shared by the triangles sampled one
            // unit to either side, at x 9 and x 11.
            IPoint onEdge = new Point(10, 5, 0);
            onEdge.Z = surface.ElevationAtLocation(onEdge);
            var left = surface.TriangleAtPoint(new Point(9, 5, 0));
            var right = surface.TriangleAtPoint(new Point(11, 5, 0));

            // Triangles are compared only by the X of their center points, to six decimals, so
            // each neighbour must be the triangle on the other side.
            Assert.Equal(right.CenterPoint.X, left.GetNeighboringTriangle(onEdge).CenterPoint.X, 6);
            Assert.Equal(left.CenterPoint.X, right.GetNeighboringTriangle(onEdge).CenterPoint.X, 6);
        }

        // The vertex count ends the line on the new point; the length clips it back to the maximum
        // along the line.
        [Fact]
        public void GradeSlopeAlongSurface_ControlCreationCheck_EndsTheLineAtTheVertexCountOrTheLength()
        {
            HostSession.Run(HostSession.CopyOfDrawing("Grading.xml"), new string[0]);
            // The line so far runs 30 units along x; the candidate point lies 40 units further
            // along y.
            var points = new List<IPoint> { new Point(0, 0, 100), new Point(30, 0, 100) };
            IPoint last = new Point(30, 40, 100);

            // Only the vertex limit is on: two points are held, and the candidate would be the
            // third, reaching MaximumVertices = 3. The check therefore returns false and hands the
            // candidate back through the out slot.
            var settings = new SettingsGradeSlopeAlongSurface { MaximumVertices = 3, UseMaxLength = false, UseMaxElevChange = false };
            var args = new object[] { settings, points, last, null };
            Assert.False((bool)Module("ControlCreationCheck", args));
            // Assert.Same checks reference identity: the very object passed in comes back.
            Assert.Same(last, args[3]);

            // Only the length limit is on. The held line is 30 long, so a maximum of 50 leaves 20
            // of the 40-unit leg towards (30, 40). The clipped end is therefore (30, 20), at the
            // elevation 100 of the points.
            settings = new SettingsGradeSlopeAlongSurface { MaximumLength = 50, UseMaxVertices = false, UseMaxElevChange = false };
            args = new object[] { settings, points, last, null };
            Assert.False((bool)Module("ControlCreationCheck", args));
            Assert.Equal(new Point3d(30, 20, 100), ((Point)args[3]).AsPoint3d);
        }

        // The command opens the WPF dialog before offsetting, so what its OK hands on is offset here.
        [Fact]
        public void FLStepOffsetExtended_LogicBehindTheDialog_LinesAtTheSetDistancesAndElevations()
        {
            var drawing = HostSession.CopyOfDrawing("Grading.xml");
            HostSession.Run(drawing, new string[0]);
            // the style chosen at the prompt is taken by name from the stored ones (Curb, Stairs)
            var settings = new SettingsFLStepOffsetExtended();
            // A fresh settings object names Curb as its current style.
            Assert.Equal("Curb", settings.CurrentStyleName);
            settings.CurrentStyleName = "Stairs";
            // Setting the name alone makes CurrentStyle resolve to the stored Stairs style,
            // compared with Equals rather than by reference.
            Assert.True(settings.CurrentStyle.Equals((FLStepOffsetExtended_Offsets)CysaVia.StylesCollections.ExtendedFeatureLineOffsetsCollection["Stairs"]));

            // These three offsets are what StepOffset receives: two take the selected line as
            // source, and one takes the line created just before it.
            var style = new FLStepOffsetExtended_Offsets { Name = "Test" };
            // The style, site and layer are given by name here and are checked below as the
            // attribute values the saved drawing holds.
            style.Offsets.Add(new FLStepOffsetExtended_Offset { SourceFeatureLine = FLStepOffsetSourceType.Selected, OffsetDistance = 2, ElevationControl = FLStepOffsetElevationControlType.ElevationDifference, ElevationFactor = 0.5, Style = "Curb", Site = "Road", Layer = "C-GRAD" });
            style.Offsets.Add(new FLStepOffsetExtended_Offset { SourceFeatureLine = FLStepOffsetSourceType.Previous, OffsetDistance = 4, ElevationControl = FLStepOffsetElevationControlType.Grade, ElevationFactor = 5 });
            // A negative distance puts this line on the other side of the selected line.
            style.Offsets.Add(new FLStepOffsetExtended_Offset { SourceFeatureLine = FLStepOffsetSourceType.Selected, OffsetDistance = -3, ElevationControl = FLStepOffsetElevationControlType.Slope, ElevationFactor = 2 });

            var created = new SolsaTix.Objects.FeatureLine(AutoCAD.GetObjectId(new Handle(0x40))).StepOffset(style);

            Assert.Equal(3, created.Count);
            // Skip(1) passes over the source line, the first FeatureLine saved, leaving the three
            // new lines in creation order.
            var lines = SavedFeatureLines(drawing).Skip(1).ToList();
            // The source runs along y 5 starting at elevation 100. An offset of 2 moves it to y 3
            // and adds 0.5 to each vertex, so 100 becomes 100.5, and the corner moves out to x 27.
            Assert.Equal(new[] { new Point3d(5, 3, 100.5), new Point3d(27, 3, 101.5), new Point3d(27, 25, 102.5) }, Points(lines[0]));
            // The Previous offset works from the line at y 3. Going 4 further gives y −1, and a
            // grade of 5 over 4 adds 0.2, so 100.5 becomes 100.7.
            Assert.Equal(new[] { new Point3d(5, -1, 100.7), new Point3d(31, -1, 101.7), new Point3d(31, 25, 102.7) }, Points(lines[1]));
            // The −3 offset lands on the other side, at y 8. A slope of 2 over 3 adds 1.5, so 100
            // becomes 101.5.
            Assert.Equal(new[] { new Point3d(5, 8, 101.5), new Point3d(22, 8, 102.5), new Point3d(22, 25, 103.5) }, Points(lines[2]));
            // The first line is saved with the style, site and layer it was given; the second,
            // which names no style, is saved with style 20.
            Assert.Equal(new[] { "21", "25", "11" }, new[] { "style", "site", "layer" }.Select(a => (string)lines[0].Attribute(a)));
            Assert.Equal("20", (string)lines[1].Attribute("style"));

            // a set removed in the dialog leaves the stored sets once the edits are applied
            var vm = new BridaLor.ViewModels.VmFLStepOffsetExtended(settings.CurrentStyle) { SelectedStandardsFile = "Stairs" };
            vm.CommandRemoveSettings.Execute(null);
            vm.ApplyPendingEdits();
            // The stored collection is read after ApplyPendingEdits, and only Curb is left in it.
            Assert.Equal(new[] { "Curb" }, CysaVia.StylesCollections.ExtendedFeatureLineOffsetsCollection.ToList().Select(s => s.Name));
        }

        /// <summary>
        /// Runs the host twice under the German culture, whose decimal separator is a comma, and
        /// expects the Curb defaults read back on the second run to keep 0.01, 0.49 and −1.5.
        /// </summary>
        [Fact]
        public void FLStepOffsetExtended_StylesStoredOnAMachineWithADecimalComma_ComeBackWithTheirNumbers()
        {
            var drawing = HostSession.CopyOfDrawing("Grading.xml");
            var culture = CultureInfo.CurrentCulture;
            // The culture is set before both runs, so the write and the read both see the comma.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // the first start stores the default styles in the drawing, the second reads them
                HostSession.Run(drawing, new[] { "SAVE" });
                HostSession.Run(drawing, new string[0]);
                var curb = (FLStepOffsetExtended_Offsets)CysaVia.StylesCollections.ExtendedFeatureLineOffsetsCollection["Curb"];
                Assert.Equal(new[] { 0.01, 0.49, -1.5 }, curb.Offsets.Select(o => o.OffsetDistance));
                Assert.Equal(new[] { 0.5, 0, 1 }, curb.Offsets.Select(o => o.ElevationFactor));
            }
            finally
            {
                // The previous culture is restored in finally, so later facts run under it even
                // when an assert fails.
                CultureInfo.CurrentCulture = culture;
            }
        }

        // Each line is picked near the end to move: the first ends short of the surface and is
        // extended at its grade, the second crosses it and is trimmed there, "Edge" never meets it.
        [Fact]
        public void ExtendTrimFeatureLineToSurface_PickedEndsMeetTheSurface()
        {
            var drawing = HostSession.CopyOfDrawing("Grading.xml");
            var xml = XDocument.Load(drawing);
            // Two lines are written into the XML before the host loads it. Short falls from
            // (2,15,110) to (8,15,108), and Long rises from (2,25,95) to (28,25,110). Only Short
            // carries a style, layer and site.
            xml.Root.Add(XElement.Parse("<FeatureLine handle='41' name='Short' style='21' layer='11' site='25'><P x='2' y='15' z='110' /><P x='8' y='15' z='108' /></FeatureLine>"),
                         XElement.Parse("<FeatureLine handle='42' name='Long' style='20'><P x='2' y='25' z='95' /><P x='28' y='25' z='110' /></FeatureLine>"));
            xml.Save(drawing);

            // Each pick gives a handle and a point near the end to move; an empty answer follows
            // the last pick, and SAVE writes the drawing back to the same file.
            var output = HostSession.RunLicensed(drawing, new[] { "MELMEVEX_SptExtendTrimFeatureLineToSurface", "30", "41 7,15", "42 27,25", "40 24,25", "", "SAVE" });

            ISurface surface = new SolsaTix.Objects.Surface(Civil3D.SurfaceIdByName("EG"));
            var lines = XDocument.Load(drawing).Root.Elements("FeatureLine").ToDictionary(e => (string)e.Attribute("name"));
            // The message for a line that never meets the surface must appear, and Edge must keep
            // its three original points.
            Assert.Contains(CalviVex.Localization.MessageStrings.MessageFeatureLineDoesNotMeetSurface, output);
            Assert.Equal(new[] { new Point3d(5, 5, 100), new Point3d(25, 5, 101), new Point3d(25, 25, 102) }, Points(lines["Edge"]));
            // No element keeps handle 41 or 42, so the lines are looked up by name, and Short must
            // still carry its style, layer and site.
            Assert.DoesNotContain(lines.Values, e => (string)e.Attribute("handle") == "41" || (string)e.Attribute("handle") == "42");
            Assert.Equal(new[] { "21", "11", "25" }, new[] { "style", "layer", "site" }.Select(a => (string)lines["Short"].Attribute(a)));

            var extended = Points(lines["Short"]);
            Assert.Equal(new Point3d(2, 15, 110), extended[0]);
            Assert.True(extended[1].X > 8);
            // Short falls 2 over 6, a grade of 1/3, so the extended end sits at 110 − (x − 2)/3
            // and must also lie on EG.
            Assert.Equal(110 - (extended[1].X - 2) / 3, extended[1].Z, 6);
            Assert.Equal(surface.ElevationAtLocation(extended[1].X, extended[1].Y), extended[1].Z, 6);

            var trimmed = Points(lines["Long"]);
            Assert.Equal(new Point3d(2, 25, 95), trimmed[0]);
            Assert.True(trimmed[1].X < 28);
            // Long rises 15 over 26, so the trimmed end sits at 95 + 15(x − 2)/26 on the original
            // line and also lies on EG.
            Assert.Equal(95 + 15 * (trimmed[1].X - 2) / 26, trimmed[1].Z, 6);
            Assert.Equal(surface.ElevationAtLocation(trimmed[1].X, trimmed[1].Y), trimmed[1].Z, 6);
        }

        [Fact]
        public void ExtendTrimFeatureLineToSurface_WithoutASurface_SaysSo()
        {
            // Empty.xml holds no surface, so the command must stop with the no-surfaces error.
            var output = HostSession.RunLicensed(HostSession.CopyOfDrawing("Empty.xml"), new[] { "MELMEVEX_SptExtendTrimFeatureLineToSurface" });

            Assert.Contains(CalviVex.Localization.ErrorMessages.ErrorNoSurfacesInDrawingExitCommand, output);
        }

        [Fact]
        public void ExportThenImportExtendStepOffStyles_TheRowsComeBackUnderNewNamesWithTheirDescriptions()
        {
            var drawing = HostSession.CopyOfDrawing("Grading.xml");
            var file = Path.Combine(Path.GetDirectoryName(drawing), "ExportFLExtendedOffsets.xml");
            // the first start stores the two default styles in the drawing; Curb is given a description
            HostSession.Run(drawing, new[] { "SAVE" });
            var xml = XDocument.Load(drawing);
            // The Desc entry is inserted directly after the Name=Curb value of the stored style,
            // so it belongs to Curb's record.
            xml.Root.Descendants("TypedValue").Single(v => (string)v.Attribute("value") == "Name=Curb")
                .AddAfterSelf(new XElement("TypedValue", new XAttribute("code", 1000), new XAttribute("type", "System.String"), new XAttribute("value", "Desc=Kerb step")));
            xml.Save(drawing);

            // Export and import are given the same path, so the import reads exactly what the
            // export wrote.
            var output = HostSession.RunLicensed(drawing, new[] { "MELMEVEX_ExportExtendStepOffStyles", "MELMEVEX_ImportExtendStepOffStyles", "SAVE" }, file, file);

            Assert.Equal(new[] { "Curb", "Stairs" }, XDocument.Load(file).Root.Elements().Select(e => (string)e.Attribute("Name")));
            // The export carries Desc as an attribute; Stairs has none, so it reads null.
            Assert.Equal(new[] { "Kerb step", null }, XDocument.Load(file).Root.Elements().Select(e => (string)e.Attribute("Desc")));
            Assert.Contains("Imported 2 styles.", output);
            // Each stored offsets style is an Xrecord whose values include a Name= and an Offsets=
            // entry, and each is keyed by its Name= string.
            var styles = XDocument.Load(drawing).Root.Elements("Xrecord")
                .Select(x => x.Descendants("TypedValue").Select(v => (string)v.Attribute("value")).ToList())
                .Where(v => v.Any(s => s.StartsWith("Offsets=")))
                .ToDictionary(v => v.Single(s => s.StartsWith("Name=")));
            // The four styles are two originals plus two imports. An import under an existing name
            // is added with a " - (1)" suffix rather than replacing the original.
            Assert.Equal(4, styles.Count);
            // Each row reads source, distance, elevation control and factor, followed by three
            // empty fields, and matches the Curb defaults 0.01, 0.49 and −1.5.
            Assert.Equal("Offsets={(Selected,0.01,ElevationDifference,0.5,,,)(Previous,0.49,ElevationDifference,0,,,)(Selected,-1.5,Grade,1,,,)}", styles["Name=Curb - (1)"].Single(v => v.StartsWith("Offsets=")));
            Assert.Contains("Desc=Kerb step", styles["Name=Curb"]);
            Assert.Contains("Desc=Kerb step", styles["Name=Curb - (1)"]);
            Assert.Equal(styles["Name=Stairs"].Single(v => v.StartsWith("Offsets=")), styles["Name=Stairs - (1)"].Single(v => v.StartsWith("Offsets=")));
        }
    }
}

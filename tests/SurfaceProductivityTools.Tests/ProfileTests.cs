using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CalviVex.Localization;
using SolsaTix.Classes;
using Xunit;

namespace SurfaceProductivityTools.Tests
{
    // Profile.xml: alignment A1 (0,0)-(100,0) with the design profile "A1 Design" (PVIs 0/10, 40/14,
    // 100/12) and the surface profile "A1 Surface" in view PV-A1 (lower left corner 0,100, elevations
    // 5 to 20, 1:1, two bands); alignment A2 with its profiles in view PV-A2 (0,200); a section of A1
    // at station 50 in section view SV 50 (200,100, offsets -20 to 20, elevations from 8).
    // CRLPROF names WPF types (the list dialog, its view model and container) in its own body, which
    // Mono cannot compile: its test calls the project's method that the command rests on.
    public class ProfileTests
    {
        private static void Start(string drawing) => HostSession.Run(drawing, new string[0]);

        private static double Num(XElement e, string name) => double.Parse((string)e.Attribute(name), CultureInfo.InvariantCulture);

        private static string[] Vertices(XElement polyline) =>
            polyline.Elements("P").Select(p => $"{Num(p, "x"):0.###},{Num(p, "y"):0.###}").ToArray();

        /// <summary>The vertices of each LWPOLYLINE of a DXF file, by its layer.</summary>
        private static Dictionary<string, string[]> DxfPolylines(string file)
        {
            var lines = File.ReadAllLines(file);
            var result = new Dictionary<string, string[]>();
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                if (lines[i] != "0" || lines[i + 1] != "LWPOLYLINE") continue;
                string layer = null;
                var xs = new List<double>();
                var points = new List<string>();
                for (i += 2; i + 1 < lines.Length && lines[i] != "0"; i += 2)
                {
                    var value = lines[i + 1];
                    if (lines[i] == "8") layer = value;
                    if (lines[i] == "10") xs.Add(double.Parse(value, CultureInfo.InvariantCulture));
                    if (lines[i] == "20") points.Add($"{xs.Last():0.###},{double.Parse(value, CultureInfo.InvariantCulture):0.###}");
                }
                i -= 2;
                result[layer] = points.ToArray();
            }
            return result;
        }

        [Fact]
        public void ExportProfileViews_AllMode_WritesTheWholeDesignProfileInStationAndElevationToDxf_AndReportsTheFolder()
        {
            var drawing = HostSession.CopyOfDrawing("Profile.xml");
            var folder = Path.GetDirectoryName(drawing);
            // the view shows stations 20 to 80 of the profile's 0 to 100
            var doc = XDocument.Load(drawing);
            var view = doc.Root.Elements("ProfileView").Single(v => (string)v.Attribute("name") == "PV-A1");
            view.SetAttributeValue("stationStart", "20");
            view.SetAttributeValue("stationEnd", "80");
            doc.Save(drawing);

            // the folder dialog starts in the drawing's folder: OK takes it; then the summary
            HostSession.RunLicensed(drawing, new[] { "MELMEVEX_SptExportProfileViews", "All", "220" }, "OK", "OK");

            var viewFolder = Assert.Single(Directory.GetDirectories(folder));
            Assert.EndsWith(" PV-A1", viewFolder);
            // only design (FG) profiles go out in All mode; the block files are removed after the DXF
            Assert.Equal(new[] { "A1 Design.dxf", "Boundary.dxf" }, Directory.GetFiles(viewFolder).Select(Path.GetFileName).OrderBy(n => n));
            // the profile's PVIs, closed down to the view's lowest elevation
            Assert.Equal(new[] { "0,10", "40,14", "100,12", "100,5", "0,5" }, DxfPolylines(Path.Combine(viewFolder, "A1 Design.dxf"))["DXF_A1 Design"]);
            var report = Assert.Single(HostSession.MessageBoxTexts);
            Assert.Contains("2" + MessageStrings.MessageExportProfileViewsWblockReport4, report);
            Assert.Contains(viewFolder, report);
        }

        [Fact]
        public void ExportProfileViews_OnlyExaggeratedViews_TellsThatNoneMatchTheSettingAndWritesNothing()
        {
            var drawing = HostSession.CopyOfDrawing("Profile.xml");
            var doc = XDocument.Load(drawing);
            foreach (var style in doc.Root.Elements("ProfileViewStyle")) style.SetAttributeValue("exaggeration", "10");
            doc.Save(drawing);

            var output = HostSession.RunLicensed(drawing, new[] { "MELMEVEX_SptExportProfileViews", "All" }, "OK");

            Assert.Contains(ErrorMessages.ErrorNoProfileViewsMatchingExaggerationSettingFound, output);
            Assert.Empty(Directory.GetDirectories(Path.GetDirectoryName(drawing)));
        }

        [Fact]
        public void TraceProfile_PolylineRunsThroughThePVIsBetweenTheStations_AStartBeforeTheProfileIsHeldToIt()
        {
            var drawing = HostSession.CopyOfDrawing("Profile.xml");

            // the profile picked in PV-A1; a typed start station, a picked end point
            var output = HostSession.RunLicensed(drawing, new[] { "MELMEVEX_SptTraceProfile", "210 20,112", "-5", "90,110", "SAVE" });

            Assert.Contains(MessageStrings.MessageTraceProfileStartStationBeforeProfile, output);
            var polyline = Assert.Single(XDocument.Load(drawing).Root.Elements("Polyline"));
            // stations 0, 40 and 90 at elevations 10, 14 and 12.333 in the view
            Assert.Equal(new[] { "0,105", "40,109", "90,107.333" }, Vertices(polyline));
        }

        [Fact]
        public void TraceProfile_OverASectionView_PolylineFollowsTheSectionBetweenTheOffsets()
        {
            var drawing = HostSession.CopyOfDrawing("Profile.xml");

            HostSession.RunLicensed(drawing, new[] { "MELMEVEX_SptTraceProfile", "231 210,104.5", "-10", "15", "SAVE" });

            var polyline = Assert.Single(XDocument.Load(drawing).Root.Elements("Polyline"));
            // offsets -10, 0 and 15 at elevations 12.25, 12.5 and 11.375
            Assert.Equal(new[] { "210,104.25", "220,104.5", "235,103.375" }, Vertices(polyline));
        }

        [Fact]
        public void DrawPlanLineFromProfile_LineCrossesTheAlignmentSquareAtThePickedStation_AtItsElevation()
        {
            var drawing = HostSession.CopyOfDrawing("Profile.xml");

            // station 30, elevation 13 in PV-A1; a line 10 long
            HostSession.RunLicensed(drawing, new[] { "MELMEVEX_SptDrawPlanLineFromProfile", "220 50,110", "10", "30,108", "SAVE" });

            var vertices = XDocument.Load(drawing).Root.Elements("PolylineVertex3d").Select(v => v.Element("P"))
                .Select(p => $"{Num(p, "x"):0.###},{Num(p, "y"):0.###},{Num(p, "z"):0.###}");
            Assert.Equal(new[] { "30,5,13", "30,0,13", "30,-5,13" }, vertices);
        }

        // CRLPROF names its copy after the surface profile with a suffix; the name check it rests on
        // counts every profile whose name starts with the one given.
        [Fact]
        public void CRLPROF_LogicBehindTheStyleDialog_ProfileNamesAreCountedByTheirStart()
        {
            Start(HostSession.CopyOfDrawing("Profile.xml"));
            int count = 0;

            Assert.True(Civil3D.Profile.DoesProfileNameExist("A1 Surface", ref count));
            Assert.Equal(1, count);
            Assert.True(Civil3D.Profile.DoesProfileNameExist("A1 ", ref count));
            Assert.Equal(2, count);
            Assert.False(Civil3D.Profile.DoesProfileNameExist("A1 Surface (raised", ref count));
            Assert.Equal(0, count);
        }
    }
}

/*
 * Exercises the surface label features on copies of Labels.xml, covering five features. Labels are
 * exported from EG to a file and recreated on FG. A read file that names a style the drawing lacks
 * has that style swapped. Spot labels are rotated and then reset through scripted prompts.
 * Statistics labels are refreshed after the surface changes. Statistics label styles are exported
 * and then imported. Module methods are reached by reflection, Civil objects are opened for read
 * through a committed transaction, and command runs are checked through the drawing saved as XML
 * and through the command output.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SolsaTix.Classes;
using Xunit;
using CivilElevationLabel = Autodesk.Civil.DatabaseServices.SurfaceElevationLabel;
using CivilSlopeLabel = Autodesk.Civil.DatabaseServices.SurfaceSlopeLabel;
using CivilContourLabelGroup = Autodesk.Civil.DatabaseServices.SurfaceContourLabelGroup;

namespace SurfaceProductivityTools.Tests
{
    /// <summary>
    /// Surface labels (export, import), spot label rotation and surface statistics labels on Labels.xml: a TIN
    /// surface EG (0..20 square) with two spot elevation labels (one at 18,18), a slope label and a contour label
    /// group, and a smaller TIN surface FG (0..12 square).
    /// </summary>
    public class LabelTests
    {
        /// <summary>Calls a static method of the plug-in's internal modules (ZaldeRia.Modules).</summary>
        private static object Module(string type, string method, params object[] args) =>
            typeof(SurfaceProductivityCommands).Assembly.GetType(type)
                .GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Single(m => m.Name == method && m.GetParameters().Length == args.Length)
                .Invoke(null, args);

        /// <summary>
        /// Returns the object opened for read in a transaction that is committed at once; the
        /// callers read location and style properties from it.
        /// </summary>
        private static T Open<T>(ObjectId id) where T : DBObject
        {
            T obj = null;
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr => obj = (T)tr.GetObject(id, OpenMode.ForRead));
            return obj;
        }

        // The export and import dialogs are WPF: their commands stop here when Mono loads them. The test calls
        // what the commands call behind them: SurfaceLabels.WriteLabelFile and ReadLabelFile, the surface's check
        // that a label's point is on it (else the label goes to the report), and each row's label Create.
        [Fact]
        public void ExportThenImportLabels_LogicBehindTheDialogs_SameLabelsOnAnotherSurface_OffSurfaceToTheReport()
        {
            var drawing = HostSession.CopyOfDrawing("Labels.xml");
            HostSession.Run(drawing, new string[0]);
            // The export file is placed beside the drawing copy.
            var file = Path.Combine(Path.GetDirectoryName(drawing), "ExportLabels.xml");

            var eg = Civil3D.SurfaceByName("EG", false);
            // The set is filled with every elevation, slope and contour group label on EG, the
            // three lists the file carries.
            var labels = new ZaldeRia.Objects.SurfaceLabels();
            labels.SurfaceElevationLabels.AddRange(eg.ElevationLabels.Cast<SolsaTix.Objects.Labels.SurfaceElevationLabel>());
            labels.SurfaceSlopeLabels.AddRange(eg.SlopeLabels.Cast<SolsaTix.Objects.Labels.SurfaceSlopeLabel>());
            labels.SurfaceContourLabelsGroup.AddRange(eg.ContourLabelGroups.Cast<SolsaTix.Objects.Labels.SurfaceContourLabelGroup>());
            // WriteLabelFile reports success as a bool.
            Assert.True((bool)Module("ZaldeRia.Modules.SurfaceLabels", "WriteLabelFile", file, labels));

            var read = (ZaldeRia.Objects.SurfaceLabels)Module("ZaldeRia.Modules.SurfaceLabels", "ReadLabelFile", file);
            // Two spot labels, one slope label and one contour group make four.
            Assert.Equal(4, read.Count);
            var fg = (SolsaTix.Objects.Surface)Civil3D.SurfaceByName("FG", false);
            var spots = read.SurfaceElevationLabels.Select(label => new BridaLor.ViewModels.VmImportElevationLabel(label)).ToList();
            // FG covers only 0..12, so of the two spot labels only the first lies on it; the one
            // at 18,18 is the label left for the report.
            Assert.Equal(new[] { true, false }, spots.Select(row => fg.PointIsOnSurface(row.InsertionLocation)));
            var slopeRow = new BridaLor.ViewModels.VmImportSlopeLabel(Assert.Single(read.SurfaceSlopeLabels));
            // The slope label's first point also lies on FG, so that label can be recreated there.
            Assert.True(fg.PointIsOnSurface(slopeRow.Point1));

            // Only the spot on FG is created, so FG ends up with exactly one elevation label.
            Assert.True(spots[0].OriginalLabel.Create(fg));
            Assert.True(slopeRow.OriginalLabel.Create(fg));
            Assert.True(new BridaLor.ViewModels.VmImportContourGroup(Assert.Single(read.SurfaceContourLabelsGroup)).OriginalLabel.Create(fg));

            // Assert.Single over the labels on FG proves one was created, at its original location
            // 5,5 and with its style name kept.
            var spot = Assert.Single(CivilElevationLabel.GetAvailableSurfaceElevationLabelIds(fg.ObjectId).Cast<ObjectId>().Select(Open<CivilElevationLabel>));
            Assert.Equal(new Point2d(5, 5), spot.Location);
            Assert.Equal("Spot Large", spot.StyleName);
            var slope = Assert.Single(CivilSlopeLabel.GetAvailableSurfaceSlopeLabelIds(fg.ObjectId).Cast<ObjectId>().Select(Open<CivilSlopeLabel>));
            Assert.Equal(new Point2d(8, 4), slope.Location);
            Assert.Equal(Autodesk.Civil.DatabaseServices.SurfaceSlopeLabelType.OnePoint, slope.SlopeLabelType);
            Assert.Equal("Slope Percent", slope.StyleName);
            var group = Assert.Single(CivilContourLabelGroup.GetAvailableLabelGroupIds(fg.ObjectId).Cast<ObjectId>().Select(Open<CivilContourLabelGroup>));
            // The contour group keeps both line points in order, and its major contour label style
            // resolves to the same name.
            Assert.Equal(new[] { new Point2d(2, 2), new Point2d(10, 3) }, group.LabelLinePoints.Cast<Point2d>());
            Assert.Equal("Contour Elevation", Open<Autodesk.Civil.DatabaseServices.Styles.StyleBase>(group.MajorContourLabelStyleId).Name);
        }

        [Fact]
        public void ImportLabels_LogicBehindTheDialog_AStyleMissingFromTheDrawingIsSwappedAndReported()
        {
            var drawing = HostSession.CopyOfDrawing("Labels.xml");
            HostSession.Run(drawing, new string[0]);
            // The log is created before the read, so the style swap writes the only entry in it.
            var log = CalviVex.Modules.Globals.Application.Logger.CreateLog();

            // The file is read from the Data folder beside the test assembly, not from a drawing
            // copy.
            var read = (ZaldeRia.Objects.SurfaceLabels)Module("ZaldeRia.Modules.SurfaceLabels", "ReadLabelFile",
                Path.Combine(Path.GetDirectoryName(typeof(LabelTests).Assembly.Location), "Data", "LabelsUnknownStyle.xml"));

            // The missing style is replaced by Spot Large, a style the drawing has.
            Assert.Equal("Spot Large", Assert.Single(read.SurfaceElevationLabels).Style.Name);
            var entry = Assert.Single(log.LogData);
            // The swap is logged at Info level and names the missing style.
            Assert.Equal(MELMEVEX_Logger.Enums.LogLevel.Info, entry.LogLevel);
            Assert.Contains("Spot Missing", entry.Contents);
        }

        [Fact]
        public void SpotLabelRotation_SetsThePickedOrTheExistingAngle_ResetClearsIt()
        {
            var drawing = HostSession.CopyOfDrawing("Labels.xml");
            // SAVE with a path writes these snapshots beside the drawing, so the state after
            // rotating and the state after resetting can both be read.
            var rotated = drawing + ".rotated.xml";
            var reset = drawing + ".reset.xml";

            // Two rotation runs, then one reset of the labels with handles 40 and 41. Both must
            // read π/4 after the runs, so the second run gives 41 the same angle as 40.
            HostSession.RunLicensed(drawing, new[]
            {
                "MELMEVEX_SptSurfaceSpotLabelRotation", "40", "40", "10,10",
                "MELMEVEX_SptSurfaceSpotLabelRotation", "41", "40", "Yes",
                "SAVE " + rotated,
                "MELMEVEX_SptSurfaceSpotLabelRotationReset", "40 41",
                "SAVE " + reset
            });

            // Reads the rotation attribute of the SurfaceElevationLabel with the given handle;
            // Single throws if that handle is absent or repeated.
            Func<string, string, double> rotation = (file, handle) => (double)XDocument.Load(file).Root.Elements("SurfaceElevationLabel").Single(e => (string)e.Attribute("handle") == handle).Attribute("rotation");
            Assert.Equal(Math.PI / 4, rotation(rotated, "40"), 9);
            Assert.Equal(Math.PI / 4, rotation(rotated, "41"), 9);
            // After the reset both rotations are exactly 0, compared without tolerance.
            Assert.Equal(0, rotation(reset, "40"));
            Assert.Equal(0, rotation(reset, "41"));
        }

        // MELMEVEX_SptSurfStatLabel's method names a WPF dialog (the surface list it offers when nothing is
        // picked), and the update commands read the settings through the path that fails under Mono: the test
        // places an MText and a table label with the module the commands use and updates them after the surface
        // changes.
        [Fact]
        public void SurfStatLabel_LogicBehindTheDialog_TextCarriesTheStatisticsAndChangesAfterAnUpdate()
        {
            var drawing = HostSession.CopyOfDrawing("Labels.xml");
            HostSession.Run(drawing, new string[0]);
            var db = AutoCAD.Active.Database;
            // The MText style is taken by name from the stored statistics styles.
            var style = (BelteRix.SurfaceStatisticLabelStyle)CysaVia.StylesCollections.SurfaceStatisticLabels["Mtext - Tin Surface"];
            var eg = (SolsaTix.Objects.Surface)Civil3D.SurfaceByName("EG", false);

            // The copy differs by LabelType 2, and its label is found as the only Table that is
            // not erased.
            var tableStyle = new BelteRix.SurfaceStatisticLabelStyle(style) { LabelType = 2 };
            // Reads the cell at row 4, column 1 of that Table; the checks show it holds the 2D
            // area.
            Func<string> tableArea = () => db.Objects.OfType<Table>().Single(t => !t.IsErased).Cells[4, 1].TextString;

            Assert.True((bool)Module("ZaldeRia.Modules.SurfaceStatLabels", "CreateLabel", new SolsaTix.Objects.Point(30, 5, 0), eg, style, false));
            // Single also requires that the drawing held no other MText.
            var label = Assert.Single(db.Objects.OfType<MText>());
            Assert.True((bool)Module("ZaldeRia.Modules.SurfaceStatLabels", "CreateLabel", new SolsaTix.Objects.Point(30, 15, 0), eg, tableStyle, false));
            Assert.Contains("SURFACE NAME: EG", label.Contents);
            // EG spans the 0..20 square, so its 2D area is 400.
            Assert.Contains("MEAN ELEVATION: 103", label.Contents);
            Assert.Contains("2D SURFACE AREA: 400", label.Contents);
            Assert.Equal("400", tableArea());

            // A vertex at (25,10,120) outside the square adds a triangle with base 20 and height
            // 5. That is 50 more area, so 400 becomes 450, and the mean elevation moves off 103.
            AutoCAD.UsingTransactionCommit(db, tr =>
                ((Autodesk.Civil.DatabaseServices.TinSurface)tr.GetObject(eg.ObjectId, OpenMode.ForWrite)).AddVertices(new Point3dCollection { new Point3d(25, 10, 120) }));
            // Each label is refreshed by its own id with the style it was made with; the MText
            // read earlier is checked again afterwards.
            Module("ZaldeRia.Modules.SurfaceStatLabels", "UpdateLabels", new ObjectIdCollection { label.ObjectId }, style);
            Module("ZaldeRia.Modules.SurfaceStatLabels", "UpdateLabels", new ObjectIdCollection { db.Objects.OfType<Table>().Single(t => !t.IsErased).ObjectId }, tableStyle);

            Assert.Contains("2D SURFACE AREA: 450", label.Contents);
            Assert.DoesNotContain("MEAN ELEVATION: 103", label.Contents);
            Assert.Equal("450", tableArea());
        }

        // Labels.xml also holds a feature line offsets preset ("Curb") in the plug-in's dictionary: it is no
        // statistics label style.
        [Fact]
        public void SurfaceStatisticsStyles_ExportThenImport_AddsTheSameStylesUnderNewNames_EachVolumeFlagByItsOwnName()
        {
            var drawing = HostSession.CopyOfDrawing("Labels.xml");
            var file = Path.Combine(Path.GetDirectoryName(drawing), "ExportSurfStatLabels.xml");
            // a first export stores the default styles in the drawing; the volume style then shows the adjusted volumes only
            HostSession.RunLicensed(drawing, new[] { "MELMEVEX_ExportSurfaceStatisticsStyles", "SAVE" }, file + ".first");
            var xml = XDocument.Load(drawing);
            // The Contents entry of the stored Mtext - Tin Volume style is overwritten to list
            // only the three adjusted volume flags.
            xml.Root.Elements("Xrecord").Single(x => x.Descendants("TypedValue").Any(v => (string)v.Attribute("value") == "Name=Mtext - Tin Volume"))
                .Descendants("TypedValue").Single(v => ((string)v.Attribute("value")).StartsWith("Contents="))
                .SetAttributeValue("value", "Contents=ShowCutVolAdj,ShowFillVolAdj,ShowNetVolAdj");
            xml.Save(drawing);

            // Export and import share one file, so the import adds back exactly the styles
            // exported.
            var output = HostSession.RunLicensed(drawing, new[] { "MELMEVEX_ExportSurfaceStatisticsStyles", "MELMEVEX_ImportSurfaceStatisticsStyles", "SAVE" }, file, file);

            var exported = XDocument.Load(file).Root.Elements().ToList();
            // The export lists the three statistics styles in order, and the Curb preset is not
            // among them.
            Assert.Equal(new[] { "Mtext - All Surface Coords", "Mtext - Tin Surface", "Mtext - Tin Volume" }, exported.Select(e => (string)e.Attribute("Name")));
            // a flag that is off is left out, but for the two that are on by default
            Assert.Equal(new[] { "ShowCutVolAdj", "ShowFillVolAdj", "ShowNetVolAdj" },
                exported[2].Attributes().Select(a => a.Name.LocalName).Where(n => n.Contains("Vol")));
            // LinesAsRow and ShowSurfaceName are written out as False.
            Assert.Equal(new[] { "False", "False" }, new[] { "LinesAsRow", "ShowSurfaceName" }.Select(n => (string)exported[2].Attribute(n)));
            Assert.Contains("Imported 3 styles.", output);
            // Statistics styles are the Xrecords with an AppliesTo= entry; ID= entries are dropped
            // so a copy can be compared with its original.
            var styles = XDocument.Load(drawing).Root.Elements("Xrecord").Where(x => x.Descendants("TypedValue").Any(v => ((string)v.Attribute("value")).StartsWith("AppliesTo=")))
                .Select(x => x.Descendants("TypedValue").Select(v => (string)v.Attribute("value")).Where(v => !v.StartsWith("ID=")).ToList()).ToList();
            // Three originals and three copies under " - (1)" names.
            Assert.Equal(6, styles.Count);
            var original = styles.Single(s => s.Contains("Name=Mtext - Tin Surface"));
            var copy = styles.Single(s => s.Contains("Name=Mtext - Tin Surface - (1)"));
            Assert.Contains("Style=Standard", original);
            // Skipping the first entry of each, the copy holds the same values as the original, in
            // the same order.
            Assert.Equal(original.Skip(1), copy.Skip(1));
            // Splitting on both '=' and ',' yields the key Contents followed by each flag name.
            var volumeContents = styles.Single(s => s.Contains("Name=Mtext - Tin Volume - (1)")).Single(v => v.StartsWith("Contents=")).Split('=', ',');
            Assert.Equal(new[] { "ShowCutVolAdj", "ShowFillVolAdj", "ShowNetVolAdj" }, volumeContents.Where(n => n.Contains("Vol")));
            Assert.DoesNotContain("LinesAsRow", volumeContents);
            Assert.DoesNotContain("ShowSurfaceName", volumeContents);
        }
    }
}

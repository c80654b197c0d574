/*
 * Starts the host on a copy of SurfaceJobs.xml for each test and drives the view models and
 * SolsaTix objects that the surface commands use. It checks their results against values worked
 * out from the drawing: EG is the plane 100 + 0.2x + 0.2y over a 10 by 10 square, and FG is flat
 * at 101. Contours, the border, volume surfaces, stage-storage, associated styles and the display
 * toggle each get one test. Drawing objects are opened through AutoCAD.GetDBObject and found by
 * name or handle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using BridaLor.ViewModels;
using CalviVex.Localization;
using CalviVex.Modules;
using LorroRen.Enums;
using LorroRen.Interfaces;
using Settings;
using SolsaTix.Classes;
using SolsaTix.Objects;
using Xunit;
using C3DStyles = Autodesk.Civil.DatabaseServices.Styles;
using CivilDb = Autodesk.Civil.DatabaseServices;
using DBObject = Autodesk.AutoCAD.DatabaseServices.DBObject;

namespace SurfaceProductivityTools.Tests
{
    // The dialogs of contours, border, volume surfaces, stage-storage and associated styles are
    // WPF, which Mono cannot load, and the surface toggle reads its settings back through
    // SettingsCollection.ReadSettings, which names WPF's MessageBox. So each test starts the host on
    // its drawing and calls the project's own methods that the command calls (its view model,
    // SolsaTix), checking what they return or write.
    public class SurfaceJobsTests
    {
        /// <summary>The host's start on a copy of the drawing, which stays the active document.</summary>
        private static void Start(string drawing) => HostSession.Run(HostSession.CopyOfDrawing(drawing), new string[0]);

        /// <summary>
        /// The cast is unchecked by type, so an id of another kind of object throws
        /// InvalidCastException.
        /// </summary>
        private static T Open<T>(ObjectId id) where T : DBObject => (T)AutoCAD.GetDBObject(id);

        /// <summary>
        /// First throws when no surface has that name, so a drawing without it fails the test at
        /// once.
        /// </summary>
        private static ISurface DrawingSurface(string name) => Globals.Drawing.Surfaces.First(s => s.Name == name);

        [Fact]
        public void ExtractContours_LogicBehindTheDialog_ElevationsAreListedOnceInOrder_SteppedUpToTheMaximum()
        {
            Start("SurfaceJobs.xml");
            var vm = new VmExtractContoursFromSurface();
            vm.Elevation = 101;
            // Adding the same single elevation twice leaves one entry, so the list holds each
            // elevation once.
            vm.CommandAdd.Execute(vm);
            vm.CommandAdd.Execute(vm);
            Assert.Equal(new[] { 101.0 }, vm.Elevations);

            // The second elevation type turns Add into a range from Elevation to MaxElevation by
            // Increment: 100 to 102 by 0.5 gives five values, and 101, already listed, is neither
            // repeated nor left out of order.
            vm.SelectedElevationType = vm.ElevationTypes[1].Text;
            vm.Elevation = 100;
            vm.MaxElevation = 102;
            vm.Increment = 0.5;
            vm.CommandAdd.Execute(vm);

            Assert.Equal(new[] { 100, 100.5, 101, 101.5, 102 }, vm.Elevations);
        }

        [Fact]
        public void ExtractBorder_LogicBehindTheDialog_TheStylesBorderLayer_AndA2DCopyOfThe3DBorder()
        {
            Start("SurfaceJobs.xml");
            var eg = DrawingSurface("EG");

            // the layer option "from the style": the plan border component of EG's style
            Assert.Equal("BORDER", (eg.Style.GetDisplayStyle(2, ObjectDisplayView.Plan) as C3DStyles.DisplayStyle).Layer);

            // ExtractBorder for the plan view gives the 3D border polylines; the first is
            // converted to a 2D polyline whose vertices are then opened one by one.
            var border3d = Open<CivilDb.TinSurface>(Civil3D.SurfaceIdByName("EG")).ExtractBorder(Autodesk.Civil.SurfaceExtractionSettingsType.Plan)[0];
            var border = Open<Polyline2d>(AutoCAD.ConvertPolyline3dTo2d(border3d));

            // Sorting the strings keeps the check independent of the vertex the border starts at
            // and the way it runs.
            Assert.Equal(new[] { "0,0", "0,10", "10,0", "10,10" },
                border.Cast<ObjectId>().Select(id => Open<Vertex2d>(id).Position).Select(p => $"{p.X:0.###},{p.Y:0.###}").OrderBy(p => p));
        }

        [Fact]
        public void CreateMultipleVolSurf_LogicBehindTheDialog_TheRowMakesAVolumeSurfaceWithCutAndFill_ShownReadOnlyNextTime()
        {
            Start("SurfaceJobs.xml");
            // the command lists only volume surfaces: a TIN gives none
            Assert.Equal(ObjectId.Null, new VolumeSurface(Civil3D.SurfaceIdByName("EG")).ObjectId);

            // Building from a view-model row creates the volume surface in the drawing; the object
            // is not kept, and the surface is found again by name below.
            new VolumeSurface(new VmVolumeSurface
            {
                Name = "EG-FG", BaseSurfaceName = "EG", ComparisonSurfaceName = "FG", StyleName = "Design", Type = UIStrings.SurfaceTypeTinVolume
            });

            // FG (flat at 101) less EG (100 + 0.2x + 0.2y on 10 x 10): fill where x + y < 5, cut elsewhere.
            var volume = new VolumeSurface(Civil3D.SurfaceIdByName("EG-FG"));
            Assert.Equal(SurfaceType.TinVolumeSurface, volume.Type);
            Assert.Equal(new[] { "Design", "EG", "FG" }, new[] { volume.Style.Name, volume.BaseSurface.Name, volume.ComparisonSurface.Name });
            // Worked: FG - EG = 1 - 0.2(x + y) is positive on the triangle x + y < 5, of area 12.5
            // and depth 1 at its corner, so fill is 12.5 × 1/3. EG averages 102 over the square of
            // area 100, 1 above FG, so cut less fill is 100. Net is fill less cut, -100.
            Assert.Equal(12.5 / 3, volume.FillVolume, 6);
            Assert.Equal(100 + 12.5 / 3, volume.CutVolume, 6);
            Assert.Equal(-100, volume.NetVolume, 6);

            // A row made from an existing volume surface is read-only, and the count text uses the
            // single form for one surface.
            var viewModel = new VmCreateMultipleVolumeSurfaces(new List<IVolumeSurface> { volume });
            var row = Assert.Single(viewModel.VolumeSurfaces);
            Assert.True(row.ReadOnly);
            Assert.StartsWith(UIStrings.SurfaceTypeTinVolume, row.Type);
            Assert.Equal(string.Format(UIStrings.LabelExistingVolumeSurfaceCountSingle, 1), viewModel.ExistingVolumeCountText);
        }

        [Fact]
        public void StageStorageByVolume_LogicBehindTheDialog_AFlatStageOverTheSurfaceHoldsTheVolumeBelowIt()
        {
            Start("SurfaceJobs.xml");
            var vm = new VmStageStorageByVolumeSurface();
            // Choosing the base surface sets the range from EG's lowest and highest points: 100 at
            // (0,0) and 104 at (10,10).
            vm.SelectedBaseSurface = "EG";
            Assert.Equal(new[] { 100.0, 104.0 }, new[] { vm.MinElevation, vm.MaxElevation });

            // the stage at 102: the bounding polyline at that elevation as the contour and outer boundary
            var polyline = new SolsaTix.Objects.Polyline(AutoCAD.Active.Database.GetObjectIdByHandle("70")).Copy() as IPolyline;
            // The copy, not the drawing's polyline, is raised to the stage elevation and used as
            // both contour and outer boundary.
            polyline.Elevation = 102;
            var stage = new SolsaTix.Objects.Surface("STAGE-STORAGE-102", SurfaceType.TinSurface);
            stage.AddContours(new List<IPolyline> { polyline }, 0.1, 10, 5, 4);
            stage.AddBoundary(polyline, SurfaceBoundaryType.Outer, 0.1);
            // EG is the base and the flat stage the comparison, so fill is the space between EG
            // and the stage where EG lies lower.
            var volume = new VolumeSurface("CALC-STAGE-STORAGE-102", SurfaceType.TinVolumeSurface, AutoCAD.Active.Database,
                new SolsaTix.Objects.Surface(Civil3D.SurfaceIdByName("EG")), stage);
            var areas = new SolsaTix.Objects.Surface("CALC-AREAS-STAGE-STORAGE-102", SurfaceType.TinSurface);
            areas.PasteSurface(volume);

            // EG (100 + 0.2x + 0.2y on 10 x 10) lies below 102 where x + y < 10: half the square each way.
            Assert.Equal(100.0 / 3, volume.FillVolumeAdj, 6);
            // Worked: 102 - EG = 2 - 0.2(x + y) is positive on the triangle x + y < 10, of area 50
            // and depth 2 at its corner, so fill is 50 × 2/3 = 100/3. The other triangle mirrors
            // it for cut.
            Assert.Equal(100.0 / 3, volume.CutVolumeAdj, 6);
            // Pasting the volume surface into a TIN covers the whole 10 by 10 square, so the plan
            // area is 100.
            Assert.Equal(100, areas.Area2D, 6);
        }

        [Fact]
        public void AssociatedStyles_LogicBehindTheDialog_RowsFromTheSavedFile_StylesFoundByNameOrNotAtAll()
        {
            Start("SurfaceJobs.xml");
            // a saved settings file, as the dialog's save writes it: a row for EG's style, and one for a style the drawing lacks
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Written with the XmlSerializer of AssociatedStyles, the form the view model reads
            // back when a file is chosen.
            var saved = new AssociatedStyles();
            saved.StyleSettings.Add(new AssociatedStyle { SurfaceStyle = "Standard", ContourMajor = "Major B", SpotLabel = "Spot B", SpotMarker = "Marker B" });
            saved.StyleSettings.Add(new AssociatedStyle { SurfaceStyle = "Gone", ContourMajor = "Major B" });
            using (var writer = new StreamWriter(Path.Combine(folder, "Site.xml")))
                new XmlSerializer(typeof(AssociatedStyles)).Serialize(writer, saved);

            var styleSettings = new VmAssociatedStyles { SettingsFileLocation = folder };
            // Pointing the view model at the folder and choosing "Site" loads Site.xml into
            // StyleRows.
            styleSettings.SelectedSettingsFile = "Site";

            // The row for the style "Gone", which the drawing lacks, shows the first not-assigned
            // entry instead of its own name.
            Assert.Equal(new[] { "Standard", VmItemSources.SurfaceStylesWithNotAssigned[0].Text }, styleSettings.StyleRows.Select(r => r.SurfaceStyleName));
            var row = styleSettings.StyleRows[0];
            // Each style name in the row resolves to the drawing's style of that name, checked by
            // opening the id.
            Assert.Equal("Major B", Open<C3DStyles.StyleBase>(Civil3D.LabelStyles.SurfaceLabelStyleContourId(row.ContourLabelMajorName)).Name);
            Assert.Equal("Spot B", Open<C3DStyles.StyleBase>(Civil3D.LabelStyles.SurfaceLabelStyleSpotId(row.SpotLabelStyleName)).Name);
            Assert.Equal("Marker B", Open<C3DStyles.StyleBase>(Civil3D.Styles.MarkerStyleId(row.SpotMarkerStyleName)).Name);
            // Names the drawing lacks give ObjectId.Null, not an exception.
            Assert.Equal(ObjectId.Null, Civil3D.LabelStyles.SurfaceLabelStyleContourId("Major C"));
            Assert.Equal(ObjectId.Null, Civil3D.Styles.ProfileStyleId("Profile C"));
        }

        [Fact]
        public void SurfTogl_LogicBehindTheSettingsRead_FlipsTheComponentInTheChosenViewOnly()
        {
            Start("SurfaceJobs.xml");
            // Both styles are opened by handle before the toggle and read again after it.
            var egStyle = Open<C3DStyles.SurfaceStyle>(AutoCAD.Active.Database.GetObjectIdByHandle("20"));
            var fgStyle = Open<C3DStyles.SurfaceStyle>(AutoCAD.Active.Database.GetObjectIdByHandle("21"));
            var border = C3DStyles.SurfaceDisplayStyleType.Boundary;

            // The same scheme is passed to both toggles below.
            var scheme = Civil3D.SurfaceDisplayStyle(Keywords.KeywordBoundary, true);
            Civil3D.SurfaceDisplayStyleToggle(Civil3D.SurfaceIdByName("EG"), true, Keywords.KeywordBoundary, scheme);

            // After one toggle only the plan boundary of EG's style is hidden; its model boundary,
            // its triangles and FG's style keep their visibility.
            Assert.False(egStyle.GetDisplayStylePlan(border).Visible);
            Assert.True(egStyle.GetDisplayStyleModel(border).Visible);
            Assert.True(fgStyle.GetDisplayStylePlan(border).Visible);
            Assert.True(egStyle.GetDisplayStylePlan(C3DStyles.SurfaceDisplayStyleType.Triangles).Visible);

            // A second toggle with the same arguments shows the plan boundary again, so the toggle
            // flips the state rather than setting it.
            Civil3D.SurfaceDisplayStyleToggle(Civil3D.SurfaceIdByName("EG"), true, Keywords.KeywordBoundary, scheme);
            Assert.True(egStyle.GetDisplayStylePlan(border).Visible);
        }
    }
}

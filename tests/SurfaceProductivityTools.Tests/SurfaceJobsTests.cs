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
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;

namespace SurfaceProductivityTools.Tests
{
    // The dialogs of contours, border, volume surfaces, stage-storage and associated styles are
    // WPF, which Mono cannot load, and the surface toggle reads its settings back through
    // SettingsCollection.ReadSettings, which names WPF's MessageBox. So each test starts the host on
    // its drawing, fills the dialog's view model (or takes the settings) as the dialog would, and
    // then runs the lines the command runs once the dialog closes with OK.
    public class SurfaceJobsTests
    {
        private static string SettingsFile => Path.Combine(
            Path.GetDirectoryName(Path.GetDirectoryName(typeof(SurfaceProductivityCommands).Assembly.Location)), "DefaultSettings", "Settings.xml");

        /// <summary>The host's start on a copy of the drawing, which stays the active document.</summary>
        private static void Start(string drawing) => HostSession.Run(HostSession.CopyOfDrawing(drawing), new string[0]);

        private static T Open<T>(ObjectId id) where T : DBObject => (T)AutoCAD.GetDBObject(id);

        private static List<T> AllOf<T>() where T : DBObject
        {
            var all = new List<T>();
            AutoCAD.UsingTransactionAbort(AutoCAD.Active.Database, tr =>
            {
                foreach (ObjectId id in (BlockTableRecord)tr.GetObject(AutoCAD.Active.Database.CurrentSpaceId, OpenMode.ForRead))
                    if (tr.GetObject(id, OpenMode.ForRead) is T t) all.Add(t);
            });
            return all;
        }

        private static ISurface DrawingSurface(string name) => Globals.Drawing.Surfaces.First(s => s.Name == name);

        private static List<Point3d> Vertices(Polyline polyline) =>
            Enumerable.Range(0, polyline.NumberOfVertices).Select(polyline.GetPoint3dAt).ToList();

        [Fact]
        public void ExtractContours_LogicBehindTheDialog_ContourCrossesTheTrianglesAtTheElevation()
        {
            Start("SurfaceJobs.xml");
            var vm = new VmExtractContoursFromSurface();
            vm.Elevation = 101;
            vm.CommandAdd.Execute(vm);
            vm.SelectedSurfaces.Add(DrawingSurface("EG"));
            vm.UseCurrentLayer = false;
            vm.SelectedLayerName = "CONTOURS";

            // ExtractContoursCommand after the dialog
            var newEntities = new ObjectIdCollection();
            foreach (var iSurface in vm.SelectedSurfaces)
            {
                var surface = Civil3D.SurfaceByName(iSurface.Name, null, null);
                if (iSurface.Type == SurfaceType.TinSurface)
                    foreach (var elevation in vm.Elevations)
                        foreach (ObjectId contourId in (surface as CivilDb.TinSurface).ExtractContoursAt(elevation))
                            newEntities.Add(contourId);
            }
            if (!vm.UseCurrentLayer)
            {
                var newLayerId = AutoCAD.Layers.LayerId(vm.SelectedLayerName);
                foreach (ObjectId objId in newEntities) AutoCAD.Layers.ChangeLayer(objId, newLayerId);
            }

            // EG rises 0.2 a unit in x and in y from 100 at the origin: 101 enters at (5,0) and leaves at
            // (0,5), with a vertex where it crosses the triangles' inner edge.
            var contour = Open<Polyline>(Assert.Single(newEntities.Cast<ObjectId>()));
            Assert.Equal("CONTOURS", contour.Layer);
            Assert.Equal(101, contour.Elevation, 6);
            var eg = Open<CivilDb.TinSurface>(Civil3D.SurfaceIdByName("EG"));
            var vertices = Vertices(contour);
            Assert.Equal(new[] { "0,5", "5,0" }, new[] { vertices.First(), vertices.Last() }.Select(p => $"{p.X:0.###},{p.Y:0.###}").OrderBy(p => p));
            Assert.All(vertices, p => Assert.Equal(101, eg.FindElevationAtXY(p.X, p.Y), 6));
        }

        // ExtractBorderCommand after the dialog (the layers are on, so no question is asked)
        private static List<ObjectId> ExtractBorderAsTheCommandDoes(VmExtractBoundaryFromSurface vm)
        {
            var all = new List<ObjectId>();
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, a =>
            {
                foreach (var surface in vm.SelectedSurfaces)
                {
                    var newBorders = new ObjectIdCollection();
                    var surf = Civil3D.SurfaceByName(surface.Name, null, null);
                    switch (surface.Type)
                    {
                        case SurfaceType.TinSurface:
                            foreach (ObjectId borderId in (surf as CivilDb.TinSurface).ExtractBorder(Autodesk.Civil.SurfaceExtractionSettingsType.Plan))
                                newBorders.Add(borderId);
                            break;
                        case SurfaceType.TinVolumeSurface:
                            var volSurface = surf as CivilDb.TinVolumeSurface;
                            var newSurface = AutoCAD.GetDBObject(CivilDb.TinSurface.Create(AutoCAD.Active.Database, "tempExtractionSurface"), OpenMode.ForRead) as CivilDb.TinSurface;
                            newSurface.StyleId = volSurface.StyleId;
                            newSurface.PasteSurface(volSurface.ObjectId);
                            foreach (ObjectId borderId in newSurface.ExtractBorder(Autodesk.Civil.SurfaceExtractionSettingsType.Plan))
                                newBorders.Add(borderId);
                            newSurface.Erase();
                            break;
                    }
                    var boundaries = new ObjectIdCollection();
                    if (vm.Use3DPolyline)
                    {
                        foreach (ObjectId borderId in newBorders) boundaries.Add(borderId);
                    }
                    else
                    {
                        foreach (ObjectId borderId in newBorders)
                        {
                            boundaries.Add(AutoCAD.ConvertPolyline3dTo2d(borderId));
                            (a.GetObject(borderId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Entity).Erase();
                        }
                    }
                    var layerId = AutoCAD.Layers.LayerId(vm.SelectedLayerName);
                    if (vm.LayerOptionStyle)
                        layerId = AutoCAD.Layers.LayerId((surface.Style.GetDisplayStyle(2, ObjectDisplayView.Plan)
                            as C3DStyles.DisplayStyle).Layer);
                    foreach (ObjectId objId in boundaries) AutoCAD.Layers.ChangeLayer(objId, layerId);
                    all.AddRange(boundaries.Cast<ObjectId>());
                }
            });
            return all;
        }

        private static IEnumerable<string> Corners(IEnumerable<Point3d> vertices) => vertices.Select(p => $"{p.X:0.###},{p.Y:0.###}").OrderBy(p => p);

        [Fact]
        public void ExtractBorder_LogicBehindTheDialog_BorderFollowsTheOuterEdgesOnTheStyleLayer()
        {
            Start("SurfaceJobs.xml");
            var vm = new VmExtractBoundaryFromSurface();
            vm.SelectedSurfaces.Add(DrawingSurface("EG"));
            vm.Use3DPolyline = false;
            vm.LayerOptionStyle = true;

            var borders = ExtractBorderAsTheCommandDoes(vm);

            // The style's plan border component draws on BORDER; the 2D copy runs round EG's four corners.
            var border = Open<Polyline2d>(Assert.Single(borders));
            Assert.Equal("BORDER", border.Layer);
            Assert.Equal(new[] { "0,0", "0,10", "10,0", "10,10" }, Corners(border.Cast<ObjectId>().Select(id => Open<Vertex2d>(id).Position)));
            Assert.Empty(AllOf<Polyline3d>());
        }

        [Fact]
        public void ExtractBorder_OfAVolumeSurface_ComesThroughAScratchSurfaceThatIsErased()
        {
            Start("SurfaceJobs.xml");
            new VolumeSurface("EG-FG", SurfaceType.TinVolumeSurface, AutoCAD.Active.Database,
                (ObjectId?)Civil3D.SurfaceIdByName("EG"), (ObjectId?)Civil3D.SurfaceIdByName("FG"));
            var vm = new VmExtractBoundaryFromSurface();
            vm.SelectedSurfaces.Add(DrawingSurface("EG-FG"));
            vm.LayerOptionSelect = true;
            vm.SelectedLayerName = "CONTOURS";

            var borders = ExtractBorderAsTheCommandDoes(vm);

            // A TIN pasted from the volume surface gives the border, kept as a 3D polyline; the TIN is erased.
            var border = Open<Polyline3d>(Assert.Single(borders));
            Assert.Equal("CONTOURS", border.Layer);
            Assert.Equal(new[] { "0,0", "0,10", "10,0", "10,10" }, Corners(border.Cast<ObjectId>().Select(id => Open<PolylineVertex3d>(id).Position)));
            Assert.Equal(new[] { "EG", "EG-FG", "FG" }, Globals.Drawing.Surfaces.Select(s => s.Name).OrderBy(n => n));
        }

        // CreateMultipleVolSurfCommand before the dialog: a read-only row for each volume surface of the drawing
        private static VmCreateMultipleVolumeSurfaces VolumeSurfacesDialogModel()
        {
            var volumeSurfaces = new List<IVolumeSurface>();
            foreach (ObjectId surfaceId in Civil3D.Active.SurfaceIds)
            {
                var surface = new VolumeSurface(surfaceId);
                if (surface.ObjectId != ObjectId.Null) volumeSurfaces.Add(surface);
            }
            return new VmCreateMultipleVolumeSurfaces(volumeSurfaces);
        }

        // and after it
        private static void CreateVolumeSurfacesAsTheCommandDoes(VmCreateMultipleVolumeSurfaces viewModel)
        {
            foreach (VmVolumeSurface surface in viewModel.VolumeSurfaces)
            {
                if (surface.ReadOnly) continue;
                new VolumeSurface(surface);
            }
        }

        [Fact]
        public void CreateMultipleVolSurf_LogicBehindTheDialog_VolumeSurfaceReportsCutAndFillBetweenItsSurfaces()
        {
            Start("SurfaceJobs.xml");
            var viewModel = VolumeSurfacesDialogModel();
            Assert.Empty(viewModel.VolumeSurfaces);
            // the row the add dialog (VmVolumeSurface) gives
            viewModel.VolumeSurfaces.Add(new VmVolumeSurface
            {
                Name = "EG-FG", BaseSurfaceName = "EG", ComparisonSurfaceName = "FG", StyleName = "Design", Type = UIStrings.SurfaceTypeTinVolume
            });

            CreateVolumeSurfacesAsTheCommandDoes(viewModel);

            // FG (flat at 101) less EG (100 + 0.2x + 0.2y on 10 x 10): fill where x + y < 5, cut elsewhere.
            var volume = new VolumeSurface(Civil3D.SurfaceIdByName("EG-FG"));
            Assert.Equal(SurfaceType.TinVolumeSurface, volume.Type);
            Assert.Equal("Design", volume.Style.Name);
            Assert.Equal("EG", volume.BaseSurface.Name);
            Assert.Equal("FG", volume.ComparisonSurface.Name);
            Assert.Equal(12.5 / 3, volume.FillVolume, 6);
            Assert.Equal(100 + 12.5 / 3, volume.CutVolume, 6);
            Assert.Equal(-100, volume.NetVolume, 6);
        }

        [Fact]
        public void CreateMultipleVolSurf_AnExistingVolumeSurfaceIsShownReadOnlyAndNotMadeAgain()
        {
            Start("SurfaceJobs.xml");
            new VolumeSurface("EG-FG", SurfaceType.TinVolumeSurface, AutoCAD.Active.Database,
                (ObjectId?)Civil3D.SurfaceIdByName("EG"), (ObjectId?)Civil3D.SurfaceIdByName("FG"));

            var viewModel = VolumeSurfacesDialogModel();
            CreateVolumeSurfacesAsTheCommandDoes(viewModel);

            var row = Assert.Single(viewModel.VolumeSurfaces);
            Assert.True(row.ReadOnly);
            Assert.Equal(new[] { "EG-FG", "EG", "FG" }, new[] { row.Name, row.BaseSurfaceName, row.ComparisonSurfaceName });
            Assert.StartsWith(UIStrings.SurfaceTypeTinVolume, row.Type);
            Assert.Equal(string.Format(UIStrings.LabelExistingVolumeSurfaceCountSingle, 1), viewModel.ExistingVolumeCountText);
            Assert.Equal(3, Civil3D.Active.SurfaceIds.Count);
        }

        [Fact]
        public void StageStorageByVolume_LogicBehindTheDialog_RowsGrowCumulatively()
        {
            Start("SurfaceJobs.xml");
            var vm = new VmStageStorageByVolumeSurface();
            vm.SelectedBaseSurface = "EG";
            Assert.Equal(new[] { 100.0, 104.0 }, new[] { vm.MinElevation, vm.MaxElevation });
            vm.MinElevation = 101;
            vm.MaxElevation = 103;
            vm.BoundingPolyline = new SolsaTix.Objects.Polyline(AutoCAD.Active.Database.GetObjectIdByHandle("70"));

            // StageStorageByVolumeCommand after the dialog (flat method, from min to max)
            var issvdList = new List<ZaldeRia.Objects.StageStorageVolumeData>();
            using (var trans = AutoCAD.Active.Database.TransactionManager.StartOpenCloseTransaction())
            {
                var prevIssvd = new ZaldeRia.Objects.StageStorageVolumeData();
                for (var cElev = vm.MinElevation; cElev <= vm.MaxElevation && cElev >= vm.MinElevation; cElev += vm.SurfaceIncrement)
                {
                    var issvd = new ZaldeRia.Objects.StageStorageVolumeData();
                    var surfaceDtm = new SolsaTix.Objects.Surface(Civil3D.SurfaceIdByName(vm.SelectedBaseSurface));
                    var polyline = vm.BoundingPolyline.Copy() as IPolyline;
                    AutoCAD.Layers.CreateLayer("STAGE-STORAGE-" + cElev);
                    polyline.LayerName = "STAGE-STORAGE-" + cElev;
                    if (vm.FlatSurfaceMethod && polyline != null) polyline.Elevation = cElev;
                    var surfaceStage = new SolsaTix.Objects.Surface("STAGE-STORAGE-" + cElev, SurfaceType.TinSurface);
                    surfaceStage.AddContours(new List<IPolyline>() { polyline }, 0.1, 10, 5, 4);
                    surfaceStage.AddBoundary(polyline, SurfaceBoundaryType.Outer, 0.1);
                    var surfaceVolume = new VolumeSurface("CALC-STAGE-STORAGE-" + cElev, SurfaceType.TinVolumeSurface, AutoCAD.Active.Database, surfaceDtm, surfaceStage);
                    issvd.ContourElevation = cElev;
                    issvd.IncrementalVolumeCut = surfaceVolume.CutVolumeAdj;
                    issvd.IncrementalVolumeFill = surfaceVolume.FillVolumeAdj;
                    issvd.CumulativeVolumeCut = prevIssvd.CumulativeVolumeCut + issvd.IncrementalVolumeCut;
                    issvd.CumulativeVolumeFill = prevIssvd.CumulativeVolumeFill + issvd.IncrementalVolumeFill;
                    var surfaceContour = new SolsaTix.Objects.Surface("CALC-AREAS-STAGE-STORAGE-" + cElev, SurfaceType.TinSurface);
                    surfaceContour.PasteSurface(surfaceVolume);
                    issvd.ContourArea2D = surfaceContour.Area2D;
                    issvd.ContourArea3D = surfaceContour.Area3D;
                    issvdList.Add(issvd);
                    prevIssvd = issvd;
                }
                trans.Abort();
            }

            // A flat stage at e over EG (100 + 0.2x + 0.2y, 10 x 10) holds (e - 100 - 0.2x - 0.2y) where positive:
            // 12.5/3 at 101, 100/3 at 102, 100 + 12.5/3 at 103; what stands above it is the cut.
            Assert.Equal(new[] { 101.0, 102.0, 103.0 }, issvdList.Select(r => r.ContourElevation));
            Assert.Equal(new[] { 12.5 / 3, 100.0 / 3, 100 + 12.5 / 3 }, issvdList.Select(r => r.IncrementalVolumeFill), new Near());
            Assert.Equal(new[] { 100 + 12.5 / 3, 100.0 / 3, 12.5 / 3 }, issvdList.Select(r => r.IncrementalVolumeCut), new Near());
            Assert.Equal(new[] { 12.5 / 3, 12.5 / 3 + 100.0 / 3, 12.5 / 3 + 100.0 / 3 + 100 + 12.5 / 3 }, issvdList.Select(r => r.CumulativeVolumeFill), new Near());
            Assert.All(issvdList, r => Assert.Equal(100, r.ContourArea2D, 6));
        }

        [Fact]
        public void AssociatedStyles_LogicBehindTheDialog_ChangesExactlyTheLabelsOfMatchingSurfaces()
        {
            Start("SurfaceJobs.xml");
            // a saved settings file, as the dialog's save writes it: a row for EG's style, and one for a style the drawing lacks
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var saved = new AssociatedStyles();
            saved.StyleSettings.Add(new AssociatedStyle
            {
                SurfaceStyle = "Standard", ContourMajor = "Major B", ContourMinor = "Major B", SpotLabel = "Spot B", SpotMarker = "Marker B",
                SlopeLabel = "Slope B", ProfileStyle = "Profile B", SectionStyle = "Section B"
            });
            saved.StyleSettings.Add(new AssociatedStyle { SurfaceStyle = "Gone", ContourMajor = "Major B" });
            using (var writer = new StreamWriter(Path.Combine(folder, "Site.xml")))
                new XmlSerializer(typeof(AssociatedStyles)).Serialize(writer, saved);
            var styleSettings = new VmAssociatedStyles { SettingsFileLocation = folder };
            styleSettings.SelectedSettingsFile = "Site";
            Assert.Equal(new[] { "Standard", VmItemSources.SurfaceStylesWithNotAssigned[0].Text }, styleSettings.StyleRows.Select(r => r.SurfaceStyleName));

            // AssociatedStylesCommand after the dialog
            int contLabelCount = 0, spotLabelCount = 0, slopeLabelCount = 0, profileCount = 0, sectionCount = 0;
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, a =>
            {
                foreach (ObjectId surfId in Civil3D.Active.SurfaceIds)
                {
                    var surface = AutoCAD.GetDBObject(surfId) as CivilDb.Surface;
                    var surfStyle = AutoCAD.GetDBObject(surface.StyleId) as C3DStyles.SurfaceStyle;
                    var rows = styleSettings.StyleRows.Where(row => row.SurfaceStyleName == surfStyle.Name).ToList();
                    if (rows.Count == 0) continue;
                    var row = rows[0];
                    foreach (ObjectId labelGroupId in CivilDb.SurfaceContourLabelGroup.GetAvailableLabelGroupIds(surfId))
                    {
                        int changedCount = 0;
                        var labelGroup = AutoCAD.GetDBObject(labelGroupId) as CivilDb.SurfaceContourLabelGroup;
                        ObjectId majLabId = Civil3D.LabelStyles.SurfaceLabelStyleContourId(row.ContourLabelMajorName);
                        if (majLabId != ObjectId.Null) { labelGroup.UpgradeOpen(); labelGroup.MajorContourLabelStyleId = majLabId; changedCount++; }
                        ObjectId minLabId = Civil3D.LabelStyles.SurfaceLabelStyleContourId(row.ContourLabelMinorName);
                        if (minLabId != ObjectId.Null) { labelGroup.UpgradeOpen(); labelGroup.MinorContourLabelStyleId = minLabId; changedCount++; }
                        if (changedCount > 0) contLabelCount++;
                    }
                    foreach (ObjectId spotLabelId in CivilDb.SurfaceElevationLabel.GetAvailableSurfaceElevationLabelIds(surfId))
                    {
                        int changedCount = 0;
                        var spotLabel = AutoCAD.GetDBObject(spotLabelId) as CivilDb.SurfaceElevationLabel;
                        ObjectId lblId = Civil3D.LabelStyles.SurfaceLabelStyleSpotId(row.SpotLabelStyleName);
                        if (lblId != ObjectId.Null) { spotLabel.UpgradeOpen(); spotLabel.StyleId = lblId; changedCount++; }
                        ObjectId mkrId = Civil3D.Styles.MarkerStyleId(row.SpotMarkerStyleName);
                        if (mkrId != ObjectId.Null) { spotLabel.UpgradeOpen(); spotLabel.AnchorMarkerStyleId = mkrId; changedCount++; }
                        if (changedCount > 0) spotLabelCount++;
                    }
                    foreach (ObjectId slopeLabelId in CivilDb.SurfaceSlopeLabel.GetAvailableSurfaceSlopeLabelIds(surfId))
                    {
                        var slopeLabel = AutoCAD.GetDBObject(slopeLabelId) as CivilDb.SurfaceSlopeLabel;
                        ObjectId lblId = Civil3D.LabelStyles.SurfaceLabelStyleSlopeId(row.SlopeLabelStyleName);
                        if (lblId != ObjectId.Null) { slopeLabel.UpgradeOpen(); slopeLabel.StyleId = lblId; slopeLabelCount++; }
                    }
                    foreach (ObjectId alignId in Civil3D.Active.AlignmentIds)
                    {
                        var align = AutoCAD.GetDBObject(alignId) as CivilDb.Alignment;
                        foreach (ObjectId profileId in align.GetProfileIds())
                        {
                            var profile = AutoCAD.GetDBObject(profileId) as CivilDb.Profile;
                            if (profile.ProfileType == CivilDb.ProfileType.EG && profile.DataSourceId == surfId)
                            {
                                ObjectId lblId = Civil3D.Styles.ProfileStyleId(row.ProfileStyleName);
                                if (lblId != ObjectId.Null) { profile.UpgradeOpen(); profile.StyleId = lblId; profileCount++; }
                            }
                        }
                        foreach (ObjectId sampleLineGroupId in align.GetSampleLineGroupIds())
                        {
                            var sampleLineGroup = AutoCAD.GetDBObject(sampleLineGroupId) as CivilDb.SampleLineGroup;
                            ObjectId sectionStyleId = Civil3D.Styles.SectionStyleId(row.SectionStyleName);
                            if (sectionStyleId == ObjectId.Null) continue;
                            foreach (CivilDb.SectionSource section in sampleLineGroup.GetSectionSources())
                                if (section.SourceId == surfId)
                                    foreach (ObjectId sectionId in section.GetSectionIds())
                                    {
                                        var snLab = AutoCAD.GetDBObject(sectionId) as CivilDb.Section;
                                        snLab.UpgradeOpen();
                                        snLab.StyleId = sectionStyleId;
                                        sectionCount++;
                                    }
                        }
                    }
                }
            });

            // EG (style Standard) has one of each; FG (style Design) keeps the A styles.
            Assert.Equal(new[] { 1, 1, 1, 1, 1 }, new[] { contLabelCount, spotLabelCount, slopeLabelCount, profileCount, sectionCount });
            string StyleOf(string handle) => Open<DBObject>(AutoCAD.Active.Database.GetObjectIdByHandle(handle)) is CivilDb.Entity e
                ? Open<C3DStyles.StyleBase>(e.StyleId).Name : null;
            var egContours = Open<CivilDb.SurfaceContourLabelGroup>(AutoCAD.Active.Database.GetObjectIdByHandle("50"));
            var fgContours = Open<CivilDb.SurfaceContourLabelGroup>(AutoCAD.Active.Database.GetObjectIdByHandle("53"));
            Assert.Equal("Major B", Open<C3DStyles.StyleBase>(egContours.MajorContourLabelStyleId).Name);
            Assert.Equal("Major B", Open<C3DStyles.StyleBase>(egContours.MinorContourLabelStyleId).Name);
            Assert.Equal("Major A", Open<C3DStyles.StyleBase>(fgContours.MajorContourLabelStyleId).Name);
            Assert.Equal(new[] { "Spot B", "Slope B", "Profile B", "Section B" }, new[] { "51", "52", "61", "64" }.Select(StyleOf));
            Assert.Equal(new[] { "Spot A", "Slope A", "Profile A", "Section A" }, new[] { "54", "55", "62", "65" }.Select(StyleOf));
            Assert.Equal("Marker B", Open<C3DStyles.StyleBase>(
                Open<CivilDb.SurfaceElevationLabel>(AutoCAD.Active.Database.GetObjectIdByHandle("51")).AnchorMarkerStyleId).Name);
        }

        [Fact]
        public void SurfTogl_LogicBehindTheSettingsRead_FlipsTheComponentAndKeepsTheKeyword()
        {
            // a first start: the defaults are made in memory (reading them back is what Mono cannot do)
            if (File.Exists(SettingsFile)) File.Delete(SettingsFile);
            Start("SurfaceJobs.xml");
            var settingsDict = SurfaceProductivityCommands.settingsCollection;
            var settings = settingsDict.GetSettingsByType(typeof(SettingsSurfaceStyleToggle)) as SettingsSurfaceStyleToggle;
            Assert.True(settings.PromptForPlanView);
            var egStyle = Open<C3DStyles.SurfaceStyle>(AutoCAD.Active.Database.GetObjectIdByHandle("20"));
            var fgStyle = Open<C3DStyles.SurfaceStyle>(AutoCAD.Active.Database.GetObjectIdByHandle("21"));
            var border = C3DStyles.SurfaceDisplayStyleType.Boundary;
            Assert.True(egStyle.GetDisplayStylePlan(border).Visible);

            // SurfaceToggleCommand once the keyword (Boundary) and the surface (EG) are given
            var keyword = Keywords.KeywordBoundary;
            settings.Keyword = keyword;
            var surfId = Civil3D.SurfaceIdByName("EG");
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, surf =>
            {
                var scheme = Civil3D.SurfaceDisplayStyle(keyword, settings.PromptForPlanView);
                Civil3D.SurfaceDisplayStyleToggle(surfId, settings.PromptForPlanView, keyword, scheme);
            });
            settingsDict.ReplaceSettings(settings);
            GenSettingsFunctions.SaveSettings(Globals.Application.AppData, settingsDict);

            Assert.False(egStyle.GetDisplayStylePlan(border).Visible);
            Assert.True(egStyle.GetDisplayStyleModel(border).Visible);
            Assert.True(fgStyle.GetDisplayStylePlan(border).Visible);
            Assert.True(egStyle.GetDisplayStylePlan(C3DStyles.SurfaceDisplayStyleType.Triangles).Visible);
            var kept = System.Xml.Linq.XElement.Parse(GenSettingsFunctions.ReadSettingsFromDrawing(Globals.Application.AppData));
            Assert.Equal(keyword, (string)kept.Element("SettingsSurfaceStyleToggle").Element("Keyword"));
        }

        private sealed class Near : IEqualityComparer<double>
        {
            public bool Equals(double x, double y) => Math.Abs(x - y) < 1e-6;
            public int GetHashCode(double obj) => 0;
        }
    }
}

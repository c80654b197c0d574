// Stand-in of the CAD host's managed API (surface analysis ranges): only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;

namespace Autodesk.Civil.DatabaseServices
{
    /// <summary>The analysis ranges of a surface, kept with the surface in the drawing.</summary>
    public sealed partial class SurfaceAnalysis
    {
        private readonly Surface surface;
        internal SurfaceAnalysis(Surface surface) { this.surface = surface; }

        public SurfaceAnalysisContourData[] GetContourData() => surface.analysis.Contour.ToArray();
        public void SetContourData(SurfaceAnalysisContourData[] data) => surface.analysis.Contour = data.ToList();
        public SurfaceAnalysisDirectionData[] GetDirectionData() => surface.analysis.Direction.ToArray();
        public void SetDirectionData(SurfaceAnalysisDirectionData[] data) => surface.analysis.Direction = data.ToList();
        public SurfaceAnalysisElevationData[] GetElevationData() => surface.analysis.Elevation.ToArray();
        public void SetElevationData(SurfaceAnalysisElevationData[] data) => surface.analysis.Elevation = data.ToList();
        public SurfaceAnalysisSlopeArrowData[] GetSlopeArrowData() => surface.analysis.SlopeArrow.ToArray();
        public void SetSlopeArrowData(SurfaceAnalysisSlopeArrowData[] data) => surface.analysis.SlopeArrow = data.ToList();
        public SurfaceAnalysisSlopeData[] GetSlopeData() => surface.analysis.Slope.ToArray();
        public void SetSlopeData(SurfaceAnalysisSlopeData[] data) => surface.analysis.Slope = data.ToList();
        public SurfaceAnalysisWatershedData[] GetWatershedData() => surface.analysis.Watershed.ToArray();
        public SurfaceAnalysisUserDefinedContourData[] GetUserDefinedContourData() => surface.analysis.UserContour.ToArray();
        public void SetUserDefinedContourData(SurfaceAnalysisUserDefinedContourData[] data) => surface.analysis.UserContour = data.ToList();
    }

    /// <summary>for the stand-in: a surface's analysis ranges and how they are written to the drawing.</summary>
    internal sealed class AnalysisStore
    {
        internal List<SurfaceAnalysisContourData> Contour = new List<SurfaceAnalysisContourData>();
        internal List<SurfaceAnalysisDirectionData> Direction = new List<SurfaceAnalysisDirectionData>();
        internal List<SurfaceAnalysisElevationData> Elevation = new List<SurfaceAnalysisElevationData>();
        internal List<SurfaceAnalysisSlopeArrowData> SlopeArrow = new List<SurfaceAnalysisSlopeArrowData>();
        internal List<SurfaceAnalysisSlopeData> Slope = new List<SurfaceAnalysisSlopeData>();
        internal List<SurfaceAnalysisWatershedData> Watershed = new List<SurfaceAnalysisWatershedData>();
        internal List<SurfaceAnalysisUserDefinedContourData> UserContour = new List<SurfaceAnalysisUserDefinedContourData>();

        private static string C(Color c) => (c ?? new Color()).ToXml();
        private static Color C(XElement e, string name) => Color.FromXml((string)e.Attribute(name));
        private static LineWeight W(XElement e, string name) =>
            e.Attribute(name) == null ? LineWeight.ByLayer : (LineWeight)Enum.Parse(typeof(LineWeight), (string)e.Attribute(name));

        internal void Write(XElement e)
        {
            string D(double v) => CivilHost.D(v);
            foreach (var d in Contour)
                e.Add(new XElement("ContourAnalysis", new XAttribute("min", D(d.MinimumElevation)), new XAttribute("max", D(d.MaximumElevation)),
                    new XAttribute("majorColor", C(d.ContourValue.MajorColor)), new XAttribute("minorColor", C(d.ContourValue.MinorColor)),
                    new XAttribute("majorLinetype", CivilHost.Ref(d.ContourValue.MajorLineTypeId) ?? ""), new XAttribute("minorLinetype", CivilHost.Ref(d.ContourValue.MinorLineTypeId) ?? ""),
                    new XAttribute("majorWeight", d.ContourValue.MajorLineWeight), new XAttribute("minorWeight", d.ContourValue.MinorLineWeight)));
            foreach (var d in Direction)
                e.Add(new XElement("DirectionAnalysis", new XAttribute("min", D(d.MinimumDirection)), new XAttribute("max", D(d.MaximumDirection)), new XAttribute("color", C(d.Scheme))));
            foreach (var d in Elevation)
                e.Add(new XElement("ElevationAnalysis", new XAttribute("min", D(d.MinimumElevation)), new XAttribute("max", D(d.MaximumElevation)), new XAttribute("color", C(d.Scheme))));
            foreach (var d in SlopeArrow)
                e.Add(new XElement("SlopeArrowAnalysis", new XAttribute("min", D(d.MinimumSlope)), new XAttribute("max", D(d.MaximumSlope)), new XAttribute("color", C(d.Scheme))));
            foreach (var d in Slope)
                e.Add(new XElement("SlopeAnalysis", new XAttribute("min", D(d.MinimumSlope)), new XAttribute("max", D(d.MaximumSlope)), new XAttribute("color", C(d.Scheme))));
            foreach (var d in Watershed)
                e.Add(new XElement("WatershedAnalysis", new XAttribute("id", d.AreaID), new XAttribute("type", d.Type), new XAttribute("description", d.Description ?? ""),
                    new XAttribute("drainsInto", string.Join(" ", d.DrainsInto)), new XAttribute("areaColor", C(d.AreaColor)), new XAttribute("hatch", d.AreaHatchPatternName ?? ""),
                    new XAttribute("segmentColor", C(d.SegmentColor)), new XAttribute("segmentLinetype", CivilHost.Ref(d.SegmentLineTypeId) ?? ""),
                    new XAttribute("segmentWeight", d.SegmentLineWeight), new XAttribute("visible", d.Visible)));
            foreach (var d in UserContour)
                e.Add(new XElement("UserContourAnalysis", new XAttribute("elevation", D(d.Elevation)), new XAttribute("color", C(d.Color)),
                    new XAttribute("linetype", CivilHost.Ref(d.LineTypeId) ?? ""), new XAttribute("weight", d.LineWeight)));
        }

        internal void Read(Database db, XElement e)
        {
            double N(XElement x, string n) => CivilHost.Num(x, n);
            ObjectId L(XElement x, string n) => CivilHost.Resolve(db, x, n);
            Contour = e.Elements("ContourAnalysis").Select(x => new SurfaceAnalysisContourData(N(x, "min"), N(x, "max"),
                new ContourValues(C(x, "majorColor"), C(x, "minorColor"), L(x, "majorLinetype"), L(x, "minorLinetype"), W(x, "majorWeight"), W(x, "minorWeight")))).ToList();
            Direction = e.Elements("DirectionAnalysis").Select(x => new SurfaceAnalysisDirectionData(N(x, "min"), N(x, "max"), C(x, "color"))).ToList();
            Elevation = e.Elements("ElevationAnalysis").Select(x => new SurfaceAnalysisElevationData(N(x, "min"), N(x, "max"), C(x, "color"))).ToList();
            SlopeArrow = e.Elements("SlopeArrowAnalysis").Select(x => new SurfaceAnalysisSlopeArrowData(N(x, "min"), N(x, "max"), C(x, "color"))).ToList();
            Slope = e.Elements("SlopeAnalysis").Select(x => new SurfaceAnalysisSlopeData(N(x, "min"), N(x, "max"), C(x, "color"))).ToList();
            Watershed = e.Elements("WatershedAnalysis").Select(x => new SurfaceAnalysisWatershedData
            {
                AreaID = (int)N(x, "id"),
                Type = (WatershedType)Enum.Parse(typeof(WatershedType), (string)x.Attribute("type") ?? "Boundary"),
                Description = (string)x.Attribute("description") ?? "",
                DrainsInto = ((string)x.Attribute("drainsInto") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray(),
                AreaColor = C(x, "areaColor"),
                AreaHatchPatternName = (string)x.Attribute("hatch") ?? "",
                SegmentColor = C(x, "segmentColor"),
                SegmentLineTypeId = L(x, "segmentLinetype"),
                SegmentLineWeight = W(x, "segmentWeight"),
                Visible = (string)x.Attribute("visible") != "false"
            }).ToList();
            UserContour = e.Elements("UserContourAnalysis").Select(x => new SurfaceAnalysisUserDefinedContourData
            {
                Elevation = N(x, "elevation"), Color = C(x, "color"), LineTypeId = L(x, "linetype"), LineWeight = W(x, "weight")
            }).ToList();
        }
    }

    public sealed partial class SurfaceAnalysisContourData
    {
        public SurfaceAnalysisContourData(double minimumElevation, double maximumElevation, ContourValues contourValue)
        {
            MinimumElevation = minimumElevation;
            MaximumElevation = maximumElevation;
            ContourValue = contourValue;
        }
        public double MinimumElevation { get; set; }
        public double MaximumElevation { get; set; }
        public ContourValues ContourValue { get; set; }
    }

    public sealed partial class SurfaceAnalysisDirectionData
    {
        public SurfaceAnalysisDirectionData(double minimumDirection, double maximumDirection, Color scheme)
        {
            MinimumDirection = minimumDirection;
            MaximumDirection = maximumDirection;
            Scheme = scheme;
        }
        public double MinimumDirection { get; set; }
        public double MaximumDirection { get; set; }
        public Color Scheme { get; set; }
    }

    public sealed partial class SurfaceAnalysisElevationData
    {
        public SurfaceAnalysisElevationData(double minimumElevation, double maximumElevation, Color scheme)
        {
            MinimumElevation = minimumElevation;
            MaximumElevation = maximumElevation;
            Scheme = scheme;
        }
        public double MinimumElevation { get; set; }
        public double MaximumElevation { get; set; }
        public Color Scheme { get; set; }
    }

    public sealed partial class SurfaceAnalysisSlopeArrowData
    {
        public SurfaceAnalysisSlopeArrowData(double minimumSlope, double maximumSlope, Color scheme)
        {
            MinimumSlope = minimumSlope;
            MaximumSlope = maximumSlope;
            Scheme = scheme;
        }
        public double MinimumSlope { get; set; }
        public double MaximumSlope { get; set; }
        public Color Scheme { get; set; }
    }

    public sealed partial class SurfaceAnalysisSlopeData
    {
        public SurfaceAnalysisSlopeData(double minimumSlope, double maximumSlope, Color scheme)
        {
            MinimumSlope = minimumSlope;
            MaximumSlope = maximumSlope;
            Scheme = scheme;
        }
        public double MinimumSlope { get; set; }
        public double MaximumSlope { get; set; }
        public Color Scheme { get; set; }
    }

    public enum WatershedType { Boundary, BoundarySegment, Depression, FlatArea, MultiDrain, MultiDrainNotch }

    public sealed partial class SurfaceAnalysisWatershedData
    {
        internal SurfaceAnalysisWatershedData() { }
        public int AreaID { get; internal set; }
        public WatershedType Type { get; internal set; }
        public string Description { get; set; }
        public int[] DrainsInto { get; internal set; } = new int[0];
        public Color AreaColor { get; set; }
        public string AreaHatchPatternName { get; set; }
        public Color SegmentColor { get; set; }
        public ObjectId SegmentLineTypeId { get; set; }
        public LineWeight SegmentLineWeight { get; set; }
        public bool Visible { get; set; } = true;
    }

    public sealed partial class SurfaceAnalysisUserDefinedContourData
    {
        public SurfaceAnalysisUserDefinedContourData() { }
        public string Description { get; set; } = "";
        public double Elevation { get; set; }
        public Color Color { get; set; }
        public ObjectId LineTypeId { get; set; }
        public LineWeight LineWeight { get; set; }
    }
}

namespace Autodesk.Civil.DatabaseServices.Styles
{
    public sealed partial class ContourValues
    {
        public ContourValues(Color majorColor, Color minorColor, ObjectId majorLineTypeId, ObjectId minorLineTypeId, LineWeight majorLineWeight, LineWeight minorLineWeight)
        {
            MajorColor = majorColor;
            MinorColor = minorColor;
            MajorLineTypeId = majorLineTypeId;
            MinorLineTypeId = minorLineTypeId;
            MajorLineWeight = majorLineWeight;
            MinorLineWeight = minorLineWeight;
        }

        public Color MajorColor { get; set; }
        public Color MinorColor { get; set; }
        public ObjectId MajorLineTypeId { get; set; }
        public ObjectId MinorLineTypeId { get; set; }
        public LineWeight MajorLineWeight { get; set; }
        public LineWeight MinorLineWeight { get; set; }
    }
}

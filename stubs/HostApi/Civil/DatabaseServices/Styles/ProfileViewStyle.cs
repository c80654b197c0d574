// Stand-in of the CAD host's managed API (profile view styles: grid padding, axis ticks, vertical exaggeration): only the members the plug-in calls.
using System.Xml.Linq;

namespace Autodesk.Civil.DatabaseServices.Styles
{
    public partial class ProfileViewStyle
    {
        public GridStyle GridStyle { get; } = new GridStyle();
        public GraphStyle GraphStyle { get; } = new GraphStyle();
        public AxisStyle LeftAxis { get; } = new AxisStyle();
        public AxisStyle BottomAxis { get; } = new AxisStyle();

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("exaggeration", CivilHost.D(GraphStyle.VerticalExaggeration));
            e.SetAttributeValue("majorTick", CivilHost.D(LeftAxis.MajorTickStyle.Interval));
            e.SetAttributeValue("majorStationTick", CivilHost.D(BottomAxis.MajorTickStyle.Interval));
            e.SetAttributeValue("padLeft", CivilHost.D(GridStyle.GridPaddingLeft));
            e.SetAttributeValue("padRight", CivilHost.D(GridStyle.GridPaddingRight));
            e.SetAttributeValue("padAbove", CivilHost.D(GridStyle.GridPaddingAbove));
            e.SetAttributeValue("padBottom", CivilHost.D(GridStyle.GridPaddingBottom));
            e.SetAttributeValue("axisLeft", CivilHost.D(GridStyle.AxisOffsetLeft));
            e.SetAttributeValue("axisRight", CivilHost.D(GridStyle.AxisOffsetRight));
            e.SetAttributeValue("axisAbove", CivilHost.D(GridStyle.AxisOffsetAbove));
            e.SetAttributeValue("axisBottom", CivilHost.D(GridStyle.AxisOffsetBottom));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            GraphStyle.VerticalExaggeration = CivilHost.Num(e, "exaggeration", 1);
            LeftAxis.MajorTickStyle.Interval = CivilHost.Num(e, "majorTick", 10);
            BottomAxis.MajorTickStyle.Interval = CivilHost.Num(e, "majorStationTick", 10);
            GridStyle.GridPaddingLeft = CivilHost.Num(e, "padLeft");
            GridStyle.GridPaddingRight = CivilHost.Num(e, "padRight");
            GridStyle.GridPaddingAbove = CivilHost.Num(e, "padAbove");
            GridStyle.GridPaddingBottom = CivilHost.Num(e, "padBottom");
            GridStyle.AxisOffsetLeft = CivilHost.Num(e, "axisLeft");
            GridStyle.AxisOffsetRight = CivilHost.Num(e, "axisRight");
            GridStyle.AxisOffsetAbove = CivilHost.Num(e, "axisAbove");
            GridStyle.AxisOffsetBottom = CivilHost.Num(e, "axisBottom");
        }
    }

    public sealed partial class GridStyle
    {
        public double GridPaddingLeft { get; set; }
        public double GridPaddingRight { get; set; }
        public double GridPaddingAbove { get; set; }
        public double GridPaddingBottom { get; set; }
        public double AxisOffsetLeft { get; set; }
        public double AxisOffsetRight { get; set; }
        public double AxisOffsetAbove { get; set; }
        public double AxisOffsetBottom { get; set; }
    }

    public sealed partial class GraphStyle
    {
        public double VerticalExaggeration { get; set; } = 1;
    }

    public sealed partial class AxisStyle
    {
        public TickStyle MajorTickStyle { get; } = new TickStyle();
    }

    public sealed partial class TickStyle
    {
        public double Interval { get; set; } = 10;
    }
}

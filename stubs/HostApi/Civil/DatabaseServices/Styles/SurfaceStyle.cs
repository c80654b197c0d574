// Stand-in of the CAD host's managed API (surface styles and their display styles): only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Civil.DatabaseServices.Styles
{
    /// <summary>How one component of a style shows in one view.</summary>
    public sealed partial class DisplayStyle
    {
        internal DisplayStyle() { }
        public bool Visible { get; set; }
        public string Layer { get; set; } = "0";
    }

    /// <summary>How a surface style draws contours.</summary>
    public sealed partial class ContourStyle
    {
        internal ContourStyle() { }
        public bool UseColorScheme { get; set; }
    }

    public partial class SurfaceStyle
    {
        // keyed "Plan:Boundary", "Model:Triangles", "Section"
        private readonly Dictionary<string, DisplayStyle> displayStyles = new Dictionary<string, DisplayStyle>();

        private DisplayStyle Display(string key)
        {
            if (!displayStyles.TryGetValue(key, out var d)) displayStyles[key] = d = new DisplayStyle();
            return d;
        }

        public DisplayStyle GetDisplayStylePlan(SurfaceDisplayStyleType type) => Display("Plan:" + type);
        public DisplayStyle GetDisplayStyleModel(SurfaceDisplayStyleType type) => Display("Model:" + type);
        public DisplayStyle GetDisplayStyleSection() => Display("Section");

        public ContourStyle ContourStyle { get; } = new ContourStyle();

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            foreach (var kv in displayStyles)
                e.Add(new XElement("Display", new XAttribute("component", kv.Key), new XAttribute("visible", kv.Value.Visible), new XAttribute("layer", kv.Value.Layer)));
            e.SetAttributeValue("contourColorScheme", ContourStyle.UseColorScheme);
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            displayStyles.Clear();
            foreach (var d in e.Elements("Display"))
            {
                var ds = Display((string)d.Attribute("component"));
                ds.Visible = (string)d.Attribute("visible") == "true";
                ds.Layer = (string)d.Attribute("layer") ?? "0";
            }
            ContourStyle.UseColorScheme = (string)e.Attribute("contourColorScheme") == "true";
        }
    }
}

// Stand-in of the CAD host's managed API (civil sites): only the members the plug-in calls.
using System.Xml.Linq;

namespace Autodesk.Civil.DatabaseServices
{
    public partial class Site : Autodesk.AutoCAD.DatabaseServices.DBObject
    {
        public string Name { get; set; } = "";

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("name", Name);
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            Name = (string)e.Attribute("name") ?? "";
        }
    }
}

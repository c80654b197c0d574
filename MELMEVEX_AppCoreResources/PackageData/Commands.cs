using System.Collections.Generic;
using System.Xml.Serialization;

namespace MELMEVEX_AppCoreResources.PackageData
{
    /// <summary>
    /// The list of a release's new and updated commands (VersionUpdates.xml).
    /// </summary>
    [XmlRoot("Commands")]
    public class Commands
    {
        [XmlElement("Command")]
        public List<Command> CommandList { get; set; } = new List<Command>();
    }

    /// <summary>
    /// A command of the release: the id of its ribbon button (Global), whether it is new or
    /// updated, and the text its button shows for each case.
    /// </summary>
    public class Command
    {
        public string Global { get; set; }
        public bool IsNew { get; set; }
        public bool IsUpdated { get; set; }
        public string Description { get; set; }
        public string UpdatesDescription { get; set; }
    }
}

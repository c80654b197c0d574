// Stand-in of the CAD host's managed API (civil application and document): only the members the plug-in calls.
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Autodesk.Civil.Settings;

namespace Autodesk.Civil.ApplicationServices
{
    public static partial class CivilApplication
    {
        /// <summary>The civil view of the active document's drawing.</summary>
        public static CivilDocument ActiveDocument => CivilDocument.GetCivilDocument(CivilHost.ActiveDatabase);
    }

    /// <summary>The civil objects of one drawing, found by scanning the drawing's objects.</summary>
    public sealed partial class CivilDocument
    {
        private readonly Database database;

        private CivilDocument(Database database)
        {
            this.database = database;
        }

        public static CivilDocument GetCivilDocument(Database database) => database == null ? null : new CivilDocument(database);

        public SettingsRoot Settings => new SettingsRoot(database);

        public StylesRoot Styles => new StylesRoot(database);

        private ObjectIdCollection IdsOf<T>() where T : DBObject
        {
            var ids = new ObjectIdCollection();
            foreach (var o in CivilHost.All<T>(database)) ids.Add(o.ObjectId);
            return ids;
        }

        public ObjectIdCollection GetSurfaceIds() => IdsOf<Surface>();

        public ObjectIdCollection GetAlignmentIds() => IdsOf<Alignment>();

        public ObjectIdCollection GetSiteIds() => IdsOf<Site>();
    }
}

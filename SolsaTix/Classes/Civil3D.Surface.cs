/*
 * Looks up Civil 3D surfaces by name, creates feature lines from point lists, and exposes the
 * active civil document's id lists. SurfaceByName searches the document's surfaces first and falls
 * back to the list from Surfaces(true). Each CreateFeatureLine overload builds a temporary
 * polyline in model space, creates the feature line from it and then removes the polyline, all
 * within one committed transaction.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using LorroRen.Interfaces;
using AcadApp = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using CalviVex.Modules;
using SolsaTix.Objects;
using AcadDb = Autodesk.AutoCAD.DatabaseServices;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;

namespace SolsaTix.Classes
{
    public static partial class Civil3D
    {
        /// <summary>
        /// Returns the first surface whose Name equals surfaceName exactly. The name must exist in
        /// one of the two lookups: if both come back empty, surfaces[0] throws
        /// ArgumentOutOfRangeException. When several surfaces share the name, the order of the ids
        /// decides which one is returned.
        /// </summary>
        public static Autodesk.Civil.DatabaseServices.Surface SurfaceByName(string surfaceName, CivilDocument civilDocument = null, AcadDb.Database db = null)
        {
            if (db == null)
            {
                db = AutoCAD.Active.Database;
            }
            if (civilDocument == null)
            {
                civilDocument = Active.CivilDocument;
            }
            var surfaces = civilDocument.GetSurfaceIds().OfType<Autodesk.Civil.DatabaseServices.Surface>(db.TransactionManager.StartOpenCloseTransaction(), OpenMode.ForRead).Where(s => s.Name == surfaceName).ToList<Autodesk.Civil.DatabaseServices.Surface>();

            if (surfaces.Count == 0)
            {
                #region Do Cache

                // Fallback search over the list from Surfaces(true). Each match is reopened by its
                // ObjectId so the method still returns a drawing object.
                var surfaceCache = Surfaces(true);

                var ss = surfaceCache.Where(s => s.Name == surfaceName).ToList();

                var tr = db.TransactionManager.StartOpenCloseTransaction();
                {
                    foreach (SolsaTix.Objects.Surface cachedSurface in ss)
                    {
                        var surface = tr.GetObject(cachedSurface.ObjectId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Surface;
                        surfaces.Add(surface);
                    }
                    // The transaction is left open, as in the drawing lookup above, so the surfaces
                    // added to the list stay readable after this method returns.
                }

                #endregion
            }

            return surfaces[0];
        }

        /// <summary>
        /// Builds a 3D polyline through the points, so each point's Z is kept. A siteless feature
        /// line is created only when the polyline's length is positive; otherwise ObjectId.Null is
        /// returned. The temporary polyline is removed in both cases.
        /// </summary>
        public static ObjectId CreateFeatureLine(Point3dCollection points, CivilDocument civilDocument = null, AcadDb.Database db = null)
        {
            ObjectId retVal = ObjectId.Null;

            AutoCAD.UsingTransactionCommit(db ?? AutoCAD.Active.Database, tr =>
            {
                var fLine = tr.GetObject(AutoCAD.CreatePolyline3d(points, AutoCAD.ModelSpace(db)), OpenMode.ForRead) as Polyline3d;

                if (fLine.Length > 0)
                {
                    retVal = Autodesk.Civil.DatabaseServices.FeatureLine.Create("", fLine.ObjectId);
                }

                // Cleanup the temporary polyline that was used to create the feature line and erase from the drawing.
                AutoCAD.RemoveEntityFromDrawing(fLine, fLine.Database);
            });


            return retVal;
        }

        /// <summary>
        /// Uses a 2D Polyline instead and creates the feature line in siteId's site. There is no
        /// length check here, so zero-length input still reaches FeatureLine.Create.
        /// </summary>
        public static ObjectId CreateFeatureLine(Point3dCollection points, ObjectId siteId, CivilDocument civilDocument = null, AcadDb.Database db = null)
        {
            ObjectId retVal = ObjectId.Null;

            AutoCAD.UsingTransactionCommit(db ?? AutoCAD.Active.Database, tr =>
            {
                var fLine = tr.GetObject(AutoCAD.CreatePolyline(points, AutoCAD.ModelSpace(db)), OpenMode.ForRead) as Polyline;
                retVal = Autodesk.Civil.DatabaseServices.FeatureLine.Create("", fLine.ObjectId, siteId);

                // Cleanup the temporary polyline that was used to create the feature line and erase from the drawing.
                AutoCAD.RemoveEntityFromDrawing(fLine, fLine.Database);
            });


            return retVal;
        }

        /// <summary>
        /// Each property reads CivilApplication.ActiveDocument again on every access, so the values
        /// follow whichever drawing is active at the moment of the call.
        /// </summary>
        public static class Active
        {
            public static CivilDocument CivilDocument => CivilApplication.ActiveDocument;

            public static ObjectIdCollection SurfaceIds => CivilDocument.GetSurfaceIds();
            
            public static ObjectIdCollection AlignmentIds => CivilDocument.GetAlignmentIds();
            
            public static ObjectIdCollection SiteIds => CivilDocument.GetSiteIds();
        }
    }
}

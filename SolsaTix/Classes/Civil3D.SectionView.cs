/*
 * Finds section views under a drawing point and converts a point into a section view's offset and
 * elevation. Both methods open entities in an aborted read-only transaction and accept only the
 * exact SectionView type. They follow the pattern of the profile view helpers but use
 * FindOffsetAndElevationAtXY.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using AcadApp = Autodesk.AutoCAD.ApplicationServices;

namespace SolsaTix.Classes;

public static partial class Civil3D
{
    public static class SectionView 
    {
        /// <summary>
        /// Selects all AECC_GRAPH_SECTION_VIEW entities and keeps those for which
        /// FindOffsetAndElevationAtXY succeeds at the point's X and Y. point.Z is ignored, and the
        /// collection comes back empty when the selection status is not OK.
        /// </summary>
        public static ObjectIdCollection GetSectionViews(Point3d point, AcadApp.Document? doc = null)
        {
            var retVal = new ObjectIdCollection();
            
            if (doc == null) 
            {
                doc = AutoCAD.Active.Document;
            }
            var acadDb = doc.Database; var pd = doc.Editor;
            TypedValue[] ftl = new[] { new TypedValue(0, "AECC_GRAPH_SECTION_VIEW") };
            var pSelFilter = new SelectionFilter(ftl);
            var pSelRes = pd.SelectAll(pSelFilter);

            if (pSelRes.Status == PromptStatus.OK)
            {
                var ss = pSelRes.Value;
                AutoCAD.UsingTransactionAbort(acadDb, tr =>
                {
                    foreach (ObjectId id in new ObjectIdCollection(ss.GetObjectIds()))
                    {
                        // The cast is to the Civil Entity type, so objects that are only AutoCAD
                        // entities drop out before the exact SectionView test.
                        if (tr.GetObject(id, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Entity is { } ent)
                        {
                            if (ent.GetType() == typeof(Autodesk.Civil.DatabaseServices.SectionView))
                            {
                                var pvi = ent as Autodesk.Civil.DatabaseServices.SectionView;
                                var offset = 0.0;
                                var elev = 0.0;
                                if (pvi.FindOffsetAndElevationAtXY(point.X, point.Y, ref offset, ref elev))
                                {
                                    retVal.Add(id);
                                }
                            }
                        }
                    }
                });
            }

            return retVal;
        }

        /// <summary>
        /// For section views, the station value actually holds the offset from
        /// FindOffsetAndElevationAtXY. Both values stay NaN when the id is not a section view.
        /// </summary>
        public static bool IsWithinView(Point3d point, ObjectId profViewId, ref double station, ref double elevation, Database db = null)
        {
            var sta = double.NaN;
            var elev = double.NaN;
            var retVal = false;

            if (db == null)
            {
                db = AutoCAD.Active.Database;
            }
            AutoCAD.UsingTransactionAbort(db, tr =>
            {
                // The same Civil Entity cast and exact-type test as in GetSectionViews decide
                // whether the offset lookup runs at all.
                if (tr.GetObject(profViewId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Entity is { } ent)
                {
                    if (ent.GetType() == typeof(Autodesk.Civil.DatabaseServices.SectionView))
                    {
                        var pvi = ent as Autodesk.Civil.DatabaseServices.SectionView;
                        retVal = pvi.FindOffsetAndElevationAtXY(point.X, point.Y, ref sta, ref elev);
                    }
                }
            });

            station = sta;
            elevation = elev;
            return retVal;
        }
    }
}

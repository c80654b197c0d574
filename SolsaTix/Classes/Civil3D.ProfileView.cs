/*
 * Finds Civil 3D profile views in a document and queries them. Each search gets every entity whose
 * DXF type name is AECC_PROFILE_VIEW through the editor's SelectAll. It then opens them in an
 * aborted read-only transaction and keeps only exact ProfileView types before testing a point or a
 * name. IsExaggerated compares a view's horizontal and vertical scales, and IsWithinView converts
 * a drawing point into the view's station and elevation.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using System.Collections.ObjectModel;
using AcadApp = Autodesk.AutoCAD.ApplicationServices;

namespace SolsaTix.Classes;

public static partial class Civil3D
{
    public static class ProfileView
    {
        /// <summary>
        /// Returns each profile view for which FindStationAndElevationAtXY reports success at the
        /// point's X and Y. point.Z is ignored, and a point over two overlapping views returns both
        /// ids. The collection comes back empty when SelectAll does not return OK.
        /// </summary>
        public static ObjectIdCollection GetProfileViews(Point3d point, AcadApp.Document doc = null)
        {
            var retVal = new ObjectIdCollection();

            if (doc == null)
            {
                doc = AutoCAD.Active.Document;
            }
            var acadDb = doc.Database; var pd = doc.Editor;
            // DXF group code 0 filters the selection by entity type name.
            TypedValue[] ftl = new[] { new TypedValue(0, "AECC_PROFILE_VIEW") };
            var pSelFilter = new SelectionFilter(ftl);
            var pSelRes = pd.SelectAll(pSelFilter);

            if (pSelRes.Status == PromptStatus.OK)
            {
                var ss = pSelRes.Value;
                AutoCAD.UsingTransactionAbort(acadDb, tr =>
                {
                    foreach (ObjectId id in new ObjectIdCollection(ss.GetObjectIds()))
                    {
                        if (tr.GetObject(id, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity is { } ent)
                        {
                            // Comparing with GetType accepts only the exact ProfileView class, not
                            // subclasses.
                            if (ent.GetType() == typeof(Autodesk.Civil.DatabaseServices.ProfileView))
                            {
                                var pvi = ent as Autodesk.Civil.DatabaseServices.ProfileView;
                                var sta = 0.0;
                                var elev = 0.0;
                                if (pvi.FindStationAndElevationAtXY(point.X, point.Y, ref sta, ref elev))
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
        /// Names are compared with exact, case-sensitive equality. The inner loop calls Add once
        /// per equal entry, so a name listed twice in names adds the same id twice.
        /// </summary>
        public static ObjectIdCollection GetProfileViewsByNames(ObservableCollection<string> names, AcadApp.Document doc = null)
        {
            var retVal = new ObjectIdCollection();

            if (doc == null)
            {
                doc = AutoCAD.Active.Document;
            }
            var acadDb = doc.Database; var pd = doc.Editor;
            TypedValue[] ftl = new[] { new TypedValue(0, "AECC_PROFILE_VIEW") };
            var pSelFilter = new SelectionFilter(ftl);
            var pSelRes = pd.SelectAll(pSelFilter);

            if (pSelRes.Status == PromptStatus.OK)
            {
                var ss = pSelRes.Value;
                AutoCAD.UsingTransactionAbort(acadDb, tr =>
                {
                    foreach (ObjectId id in new ObjectIdCollection(ss.GetObjectIds()))
                    {
                        if (tr.GetObject(id, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity is { } ent)
                        {
                            if (ent.GetType() == typeof(Autodesk.Civil.DatabaseServices.ProfileView))
                            {
                                var pvi = ent as Autodesk.Civil.DatabaseServices.ProfileView;
                                foreach (var name in names)
                                {
                                    if (pvi.Name == name)
                                    {
                                        retVal.Add(id);
                                    }
                                }
                            }
                        }
                    }
                });
            }

            return retVal;
        }

        /// <summary>
        /// True when the view's X and Y scale factors differ at all, for example X 1 and Y 10 for a
        /// tenfold vertical exaggeration. Also false when the id does not open as a ProfileView.
        /// </summary>
        public static bool IsExaggerated(ObjectId selPViewId, AcadApp.Document doc = null)
        {
            if (doc == null)
            {
                doc = AutoCAD.Active.Document;
            }
            var acadDb = doc.Database; var pd = doc.Editor;
            var isExaggerated = false;

            AutoCAD.UsingTransactionAbort(acadDb, tr =>
            {
                if (tr.GetObject(selPViewId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity is { } ent)
                {
                    if (ent.GetType() == typeof(Autodesk.Civil.DatabaseServices.ProfileView))
                    {
                        var pviewE = ent as Autodesk.Civil.DatabaseServices.ProfileView;
                        if (pviewE.ViewScale.X != pviewE.ViewScale.Y)
                        {
                            isExaggerated = true;
                        }
                    }
                }
            });
            return isExaggerated;
        }

        /// <summary>
        /// On return, station and elevation are overwritten with the view's values when the lookup
        /// runs, and with NaN when the id is not a ProfileView. The bool result tells the caller
        /// which case applies.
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
                if (tr.GetObject(profViewId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity is { } ent)
                {
                    if (ent.GetType() == typeof(Autodesk.Civil.DatabaseServices.ProfileView))
                    {
                        var pvi = ent as Autodesk.Civil.DatabaseServices.ProfileView;
                        retVal = pvi.FindStationAndElevationAtXY(point.X, point.Y, ref sta, ref elev);
                    }
                }
            });

            station = sta;
            elevation = elev;
            return retVal;
        }
    }
}

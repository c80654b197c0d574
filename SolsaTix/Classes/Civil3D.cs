/*
 * Looks up Civil 3D surfaces, alignments, profiles, profile views and sites by name or id. Most
 * methods first replace a missing db with the active AutoCAD database and a missing civil document
 * with the active one. They then enumerate the document's object ids and open the objects for
 * read. Name methods return sorted lists, geometry methods wrap objects in the Objects types
 * behind the LorroRen interfaces, and id lookups return ObjectId.Null when nothing matches.
 * Profiles and profile views are reached through their parent alignments.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.GraphicsInterface;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;



using LorroRen.Interfaces;
using CivilProduction = SolsaTix.Classes.Civil3D;
using static SolsaTix.Classes.Civil3D;


#nullable disable
namespace SolsaTix.Classes
{
    public static partial class Civil3D
    {
        #region Names

        /// <summary>
        /// Delegates to Surfaces, which fills in the civil document, so xref surfaces are included
        /// only when includeXrefs is true; the names are sorted with the default string comparer
        /// and duplicates are kept.
        /// </summary>
        public static List<string> SurfaceNames(bool includeXrefs = false, CivilDocument civilDocument = null, Database db = null)
        {
            if (db == null)
                db = AutoCAD.Active.Database;

            var retVal = Surfaces(includeXrefs, civilDocument, db).Select(s => s.Name).ToList();
            retVal.Sort();
            return retVal;
        }
        /// <summary>
        /// Unlike most helpers here, a null civilDocument is not replaced by the active document;
        /// the surface ids come from Civil3D.Active.SurfaceIds instead, while db only supplies the
        /// open-close transaction.
        /// </summary>
        public static List<string> NonVolumeSurfaceNames(CivilDocument civilDocument = null, Database db = null)
        {
            if (db == null)
                db = AutoCAD.Active.Database;

            List<string> retVal;
            if (civilDocument == null)
            {
                retVal = Civil3D.Active.SurfaceIds
                            .OfType<Autodesk.Civil.DatabaseServices.Surface>(db.TransactionManager.StartOpenCloseTransaction())
                                .Where(x => !x.IsVolumeSurface)
                                    .Select(s => s.Name).ToList();
            }
            else
            {
                retVal = civilDocument.GetSurfaceIds()
                            .OfType<Autodesk.Civil.DatabaseServices.Surface>(db.TransactionManager.StartOpenCloseTransaction())
                                .Where(x => !x.IsVolumeSurface)
                                    .Select(s => s.Name).ToList();
            }
            retVal.Sort();
            return retVal;
        }
        public static List<string> AlignmentNames(CivilDocument civilDocument = null, Database db = null)
        {
            if (db == null)
                db = AutoCAD.Active.Database;

            if (civilDocument == null)
                civilDocument = Civil3D.Active.CivilDocument;

            // The result holds one name per alignment, sorted, so a document without alignments
            // gives an empty list.
            var retVal = civilDocument.GetAlignmentIds().OfType<Alignment>(db.TransactionManager.StartOpenCloseTransaction())
                .Select(s => s.Name).ToList();
            retVal.Sort();
            return retVal;
        }
        /// <summary>
        /// With no SelPView, walks every alignment and every profile of each alignment, so a name
        /// used on two alignments appears twice; with SelPView, only the view's graph overrides are
        /// read and civilDocument and db go unused.
        /// </summary>
        public static List<string> ProfileNames(CivilDocument civilDocument = null, Database db = null, Autodesk.Civil.DatabaseServices.ProfileView SelPView = null)
        {
            List<string> profileNames = new List<string>();

            if (db == null)
                db = AutoCAD.Active.Database;

            if (civilDocument == null)
                civilDocument = Civil3D.Active.CivilDocument;

            if (SelPView == null)
                AutoCAD.UsingTransactionAbort(db, tr =>
                {
                    var alignmentIds = civilDocument.GetAlignmentIds();

                    foreach (ObjectId alignmentId in alignmentIds)
                    {
                        var alignment = AutoCAD.GetDBObject(alignmentId, OpenMode.ForRead, null) as Alignment;

                        var profileIds = alignment.GetProfileIds();

                        foreach (ObjectId profId in profileIds)
                        {
                            var profile = AutoCAD.GetDBObject(profId, OpenMode.ForRead, null) as Autodesk.Civil.DatabaseServices.Profile;
                            profileNames.Add(profile.Name);
                        }

                    }
                });

            else
            {
                // Only overrides with Draw set contribute, so profiles hidden in this view are
                // left out of the list.
                foreach (ProfileOverride profOverride in SelPView.GraphOverrides)
                {
                    if (profOverride.Draw)
                    {
                        profileNames.Add(profOverride.ProfileName);
                    }
                }
            }


            profileNames.Sort();

            return profileNames;


        }
        /// <summary>
        /// Profile views are collected per alignment and the combined names are sorted at the end,
        /// so the order does not follow the alignments.
        /// </summary>
        public static List<string> ProfileViewNames(CivilDocument civilDocument = null, Database db = null, bool allowExaggerated = true)
        {
            List<string> profileViewNames = new List<string>();

            if (db == null)
                db = AutoCAD.Active.Database;

            if (civilDocument == null)
                civilDocument = Civil3D.Active.CivilDocument;


            AutoCAD.UsingTransactionAbort(db, tr =>
            {
                var alignmentIds = civilDocument.GetAlignmentIds();

                foreach (ObjectId alignmentId in alignmentIds)
                {
                    DBObject Object = AutoCAD.GetDBObject(alignmentId, OpenMode.ForRead, null);

                    Alignment alignment = Object as Alignment;

                    ObjectIdCollection ProfileViewIds = alignment.GetProfileViewIds();

                    foreach (ObjectId profId in ProfileViewIds)
                    {
                        var profileView = AutoCAD.GetDBObject(profId, OpenMode.ForRead, null) as Autodesk.Civil.DatabaseServices.ProfileView;

                        // allowExaggerated true lists every view; false leaves the exaggerated
                        // ones out.
                        if (allowExaggerated || !ProfileView.IsExaggerated(profileView.ObjectId))
                        {
                            profileViewNames.Add(profileView.Name);
                        }
                    }

                }
            });


            profileViewNames.Sort();

            return profileViewNames;


        }
        /// <summary>
        /// As with NonVolumeSurfaceNames, a null civilDocument makes it read
        /// Civil3D.Active.SiteIds; either way the names are sorted.
        /// </summary>
        public static List<string> SiteNames(CivilDocument civilDocument = null, Database db = null)
        {
            if (db == null)
                db = AutoCAD.Active.Database;

            List<string> retVal;
            if (civilDocument != null)
                retVal = civilDocument.GetSiteIds().OfType<Autodesk.Civil.DatabaseServices.Site>(db.TransactionManager.StartOpenCloseTransaction())
                    .Select(s => s.Name).ToList();
            else
                retVal = Civil3D.Active.SiteIds.OfType<Autodesk.Civil.DatabaseServices.Site>(db.TransactionManager.StartOpenCloseTransaction())
                    .Select(s => s.Name).ToList();

            retVal.Sort();
            return retVal;
        }
        #endregion

        #region Geometry
        /// <summary>
        /// Host surfaces are wrapped first; with includeXrefs each node of the host's xref graph is
        /// walked, and every outgoing child whose Database is non-null adds the surfaces of its own
        /// civil document, opened through the host db's transaction manager.
        /// </summary>
        public static List<ISurface> Surfaces(bool includeXrefs = false, CivilDocument civilDocument = null, Database db = null)
        {
            if (db == null)
                db = AutoCAD.Active.Database;

            if (civilDocument == null)
                civilDocument = Civil3D.Active.CivilDocument;

            var retVal = civilDocument.GetSurfaceIds()
                .OfType<Autodesk.Civil.DatabaseServices.Surface>(db.TransactionManager.StartOpenCloseTransaction())
                .Select(s => new Objects.Surface(s)).ToList<ISurface>();
            if (includeXrefs)
            {
                var acadDb = db;
                XrefGraph xGraph = acadDb.GetHostDwgXrefGraph(false);
                if (xGraph.NumNodes > 0)
                {
                    for (int j = 0; j < xGraph.NumNodes; j++)
                    {
                        XrefGraphNode node = xGraph.GetXrefNode(j);
                        // A drawing that is the child of several nodes is reached once per edge,
                        // so its surfaces can be added more than once.
                        for (int i = 0; i < node.NumOut; i++)
                        {
                            Autodesk.AutoCAD.DatabaseServices.XrefGraphNode osubNode = node.Out(i) as Autodesk.AutoCAD.DatabaseServices.XrefGraphNode;

                            if (osubNode.Database != null)
                            {
                                Autodesk.Civil.ApplicationServices.CivilDocument subCiviDoc = Autodesk.Civil.ApplicationServices.CivilDocument.GetCivilDocument(osubNode.Database);
                                retVal.AddRange(subCiviDoc.GetSurfaceIds()
                .OfType<Autodesk.Civil.DatabaseServices.Surface>(db.TransactionManager.StartOpenCloseTransaction())
                .Select(s => new Objects.Surface(s)).ToList<ISurface>());
                            }
                        }
                    }
                }
            }
            // List.Sort uses the default comparer, so the order comes from how the ISurface
            // wrappers compare themselves; host and xref entries are sorted together.
            retVal.Sort();
            return retVal;
        }
        /// <summary>
        /// Scans only the given document's own surfaces, not xrefs, and returns null when no
        /// surface has surfId.
        /// </summary>
        public static ISurface SurfaceById(ObjectId surfId, CivilDocument civilDocument = null, Database db = null)
        {
            if (db == null)
                db = AutoCAD.Active.Database;

            if (civilDocument == null)
                civilDocument = Civil3D.Active.CivilDocument;

            return civilDocument.GetSurfaceIds()
                .OfType<Autodesk.Civil.DatabaseServices.Surface>(db.TransactionManager.StartOpenCloseTransaction())
                .Where(s => s.ObjectId == surfId)
                .Select(s => new Objects.Surface(s))
                    .FirstOrDefault();
        }
        /// <summary>
        /// Builds the whole sorted list from Surfaces and returns the first exact, case-sensitive
        /// name match, or null; with includeXrefs a host and an xref surface of the same name can
        /// both match, and the sort decides which one is returned.
        /// </summary>
        public static ISurface SurfaceByName(string surfaceName, bool includeXrefs, CivilDocument civilDocument = null, Database db = null)
        {
            if (db == null)
                db = AutoCAD.Active.Database;

            if (civilDocument == null)
                civilDocument = Civil3D.Active.CivilDocument;

            return Surfaces(includeXrefs, civilDocument, db)
                    .Where(s => s.Name == surfaceName)
                        .FirstOrDefault();
        }
        /// <summary>
        /// Each wrapper is built from the id alone, so Objects.Alignment resolves the entity again
        /// through UsingEntity; the list keeps document order and is not sorted.
        /// </summary>
        public static List<IAlignment> Alignments(CivilDocument civilDocument = null, Database db = null)
        {
            if (db == null)
                db = AutoCAD.Active.Database;

            if (civilDocument == null)
                civilDocument = Civil3D.Active.CivilDocument;

            return civilDocument.GetAlignmentIds()
                .OfType<Autodesk.Civil.DatabaseServices.Alignment>(db.TransactionManager.StartOpenCloseTransaction())
                    .Select(s => new Objects.Alignment(s.ObjectId)).ToList<IAlignment>();

        }
        /// <summary>
        /// The result is grouped by alignment in document order, then by each alignment's profile
        /// view order; each alignment's view ids are opened through a new open-close transaction on
        /// db.
        /// </summary>
        public static List<IProfileView> ProfileViews(CivilDocument civilDocument = null, Database db = null)
        {
            List<IProfileView> retVal = new List<IProfileView>();

            if (db == null)
                db = AutoCAD.Active.Database;

            if (civilDocument == null)
                civilDocument = Civil3D.Active.CivilDocument;

            var alignmentIds = civilDocument.GetAlignmentIds()
                .OfType<Autodesk.Civil.DatabaseServices.Alignment>(db.TransactionManager.StartOpenCloseTransaction()).ToList();

            foreach (var alignment in alignmentIds)
            {
                retVal.AddRange(
                    alignment.GetProfileViewIds()
                    .OfType<Autodesk.Civil.DatabaseServices.ProfileView>(db.TransactionManager.StartOpenCloseTransaction())
                        .Select(p => new Objects.ProfileView(p.ObjectId)).ToList<IProfileView>()
                            );
            }


            return retVal;

        }
        #endregion

        #region Utilities
        /// <summary>
        /// Returns the id of the first profile, in alignment-then-profile order, whose name matches
        /// exactly, or ObjectId.Null when none does or the document has no alignments.
        /// </summary>
        public static ObjectId ProfileIdByName(string profileName, CivilDocument civilDocument = null, Database db = null)
        {
            ObjectId retVal = ObjectId.Null;
            if (db == null)
                db = AutoCAD.Active.Database;

            if (civilDocument == null)
                civilDocument = Civil3D.Active.CivilDocument;

            AutoCAD.UsingTransactionAbort(db, tr =>
            {
                var alignmentIds = civilDocument.GetAlignmentIds();

                foreach (ObjectId alignmentId in alignmentIds)
                {
                    DBObject Object = AutoCAD.GetDBObject(alignmentId, OpenMode.ForRead, null);

                    Alignment alignment = Object as Alignment;

                    ObjectIdCollection profileIds = alignment.GetProfileIds();

                    foreach (ObjectId profId in profileIds)
                    {
                        var Object2 = AutoCAD.GetDBObject(profId, OpenMode.ForRead, null);
                        var profile = Object2 as Autodesk.Civil.DatabaseServices.Profile;
                        if (profile.Name == profileName)
                        {
                            retVal = profId;
                            // The break only leaves the profile loop; the check after it stops the
                            // alignment loop too, so later alignments with a profile of the same
                            // name are not visited.
                            break;
                        }
                    }

                    if (retVal != ObjectId.Null)
                        break;
                }
            });

            return retVal;
        }
        /// <summary>
        /// Same search as ProfileIdByName but over each alignment's profile views, with the same
        /// two-level early exit and ObjectId.Null when nothing matches.
        /// </summary>
        public static ObjectId ProfileViewIdByName(string profileViewName, CivilDocument civilDocument = null, Database db = null)
        {
            ObjectId retVal = ObjectId.Null;
            if (db == null)
                db = AutoCAD.Active.Database;

            if (civilDocument == null)
                civilDocument = Civil3D.Active.CivilDocument;



            AutoCAD.UsingTransactionAbort(db, tr =>
            {
                var alignmentIds = civilDocument.GetAlignmentIds();

                foreach (ObjectId alignmentId in alignmentIds)
                {
                    DBObject Object = AutoCAD.GetDBObject(alignmentId, OpenMode.ForRead, null);

                    Alignment alignment = Object as Alignment;

                    ObjectIdCollection ProfileViewIds = alignment.GetProfileViewIds();

                    foreach (ObjectId profId in ProfileViewIds)
                    {
                        var Object2 = AutoCAD.GetDBObject(profId, OpenMode.ForRead, null);

                        var profileView = Object2 as Autodesk.Civil.DatabaseServices.ProfileView;

                        if (profileView.Name == profileViewName)
                        {
                            retVal = profId;
                            break;
                        }
                    }

                    if (retVal != ObjectId.Null)
                        break;
                }
            });

            return retVal;
        }

        /// <summary>
        /// DefaultIfEmpty turns no match into ObjectId.Null, so First does not throw; with two
        /// alignments of the same name, the first in document order wins.
        /// </summary>
        public static ObjectId AlignmentIdByName(string alignmentName, CivilDocument civilDocument = null, Database db = null)
        {
            if (db == null)
                db = AutoCAD.Active.Database;

            if (civilDocument == null)
                civilDocument = Civil3D.Active.CivilDocument;

            return civilDocument.GetAlignmentIds()
                .OfType<Alignment>(db.TransactionManager.StartOpenCloseTransaction())
                    .Where(s => s.Name == alignmentName).Select(s => s.ObjectId).DefaultIfEmpty(ObjectId.Null).First();
        }
        /// <summary>
        /// All sites with the name are collected before the first is taken; an empty list gives
        /// ObjectId.Null.
        /// </summary>
        public static ObjectId SiteIdByName(string siteName, CivilDocument civilDocument = null, Database db = null)
        {

            if (db == null)
                db = AutoCAD.Active.Database;

            if (civilDocument == null)
                civilDocument = Civil3D.Active.CivilDocument;

            List<Autodesk.Civil.DatabaseServices.Site> Sites = civilDocument.GetSiteIds()
                .OfType<Autodesk.Civil.DatabaseServices.Site>(db.TransactionManager.StartOpenCloseTransaction())
                    .Where(s => s.Name == siteName).ToList();

            if (Sites.Count > 0)
                return Sites[0].ObjectId;
            else
                return ObjectId.Null;
        }
        /// <summary>
        /// Searches only this document's surfaces, unlike SurfaceByName which can include xrefs; no
        /// match gives ObjectId.Null.
        /// </summary>
        public static ObjectId SurfaceIdByName(string surfaceName, CivilDocument civilDocument = null, Database db = null)
        {
            if (db == null)
                db = AutoCAD.Active.Database;

            if (civilDocument == null)
                civilDocument = Civil3D.Active.CivilDocument;

            return civilDocument.GetSurfaceIds()
                .OfType<Autodesk.Civil.DatabaseServices.Surface>(db.TransactionManager.StartOpenCloseTransaction())
                    .Where(s => s.Name == surfaceName).Select(s => s.ObjectId).DefaultIfEmpty(ObjectId.Null).First();

        }
        #endregion
    }
}

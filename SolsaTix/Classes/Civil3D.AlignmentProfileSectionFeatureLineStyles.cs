/*
 * Reads the Civil 3D styles of a drawing for five kinds: alignment, profile, section, feature line
 * and marker. Results come back as sorted name lists, as lists of wrapper objects built from each
 * style's ObjectId, or, for some kinds, as one ObjectId found by name. Each kind has a method
 * taking an optional CivilDocument and Database, which fall back to the active ones when null, and
 * an IDrawing overload that passes that drawing's database and the civil document obtained from
 * it. Enumeration goes through OfType with a new open-close transaction from the database's
 * transaction manager, and no state is kept between calls.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using SolsaTix.Objects;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Styles;
using SolsaTix.Objects.Styles;
using System.Collections.Generic;
using System.Linq;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using C3DStyles = Autodesk.Civil.DatabaseServices.Styles;

namespace SolsaTix.Classes
{
    public static partial class Civil3D
    {
        public static partial class Styles
        {
            /// <summary>
            /// Gives the marker styles for spot labels of a given drawing by handing its database,
            /// and the civil document got from that database, to the overload that takes both.
            /// </summary>
            public static List<IMarkerStyle> SurfaceLabelSpotMarkerStyles(IDrawing drawing)
            {
                // The drawing must be a Drawing. Any other IDrawing, or null, makes the as-cast
                // yield null, and the next line then throws on reading Database.
                Drawing MELMEVEXDrawing = drawing as Drawing;
                return SurfaceLabelSpotMarkerStyles(CivilDocument.GetCivilDocument(MELMEVEXDrawing.Database), MELMEVEXDrawing.Database);
            }

            /// <summary>
            /// Each default is filled in on its own, so a caller passing only one argument gets the
            /// active value for the other. Pass a civil document and database that belong together.
            /// </summary>
            public static List<string> AlignmentStyleNames(CivilDocument civilDocument = null, Database db = null)
            {
                if (db == null) {db = AutoCAD.Active.Database;}
                if (civilDocument == null) {civilDocument = Civil3D.Active.CivilDocument;}
                // Style objects are read through the open-close transaction only to take their
                // names. Sort then orders them with the default culture-aware string comparer, so
                // ["Road", "Basic", "alpha"] becomes ["alpha", "Basic", "Road"] rather than plain
                // ordinal order.
                List<string> alignmentStyles = civilDocument.Styles.AlignmentStyles.OfType<C3DStyles.AlignmentStyle>(db.TransactionManager.StartOpenCloseTransaction()).Select(s => s.Name).ToList();
                alignmentStyles.Sort();
                return alignmentStyles;
            }

            /// <summary>
            /// Same as the optional-argument overload, but pinned to this drawing's database rather
            /// than the active one. Every IDrawing overload below follows this pattern and has the
            /// same Drawing cast precondition.
            /// </summary>
            public static List<string> AlignmentStyleNames(IDrawing drawing)
            {
                Drawing MELMEVEXDrawing = drawing as Drawing;
                return AlignmentStyleNames(CivilDocument.GetCivilDocument(MELMEVEXDrawing.Database), MELMEVEXDrawing.Database);
            }

            /// <summary>
            /// Builds one AlignmentStyle wrapper per style in the drawing. The list keeps the
            /// collection's order and is not sorted, unlike AlignmentStyleNames.
            /// </summary>
            public static List<IAlignmentStyle> AlignmentStyles(CivilDocument civilDocument = null, Database db = null)
            {
                if (db == null) { db = AutoCAD.Active.Database; }
                if (civilDocument == null) { civilDocument = Civil3D.Active.CivilDocument; }
                List<IAlignmentStyle> alignmentStyles = new List<IAlignmentStyle>();
                // The ObjectIds are collected into a list before the loop starts, so each wrapper
                // is created from an id alone. An empty style collection gives an empty list, not
                // null.
                foreach (ObjectId id in civilDocument.Styles.AlignmentStyles.OfType<C3DStyles.AlignmentStyle>(db.TransactionManager.StartOpenCloseTransaction()).Select(s => s.ObjectId).ToList())
                {
                    alignmentStyles.Add(new AlignmentStyle(id));
                }
                return alignmentStyles;
            }

            public static List<IAlignmentStyle> AlignmentStyles(IDrawing drawing)
            {
                Drawing MELMEVEXDrawing = drawing as Drawing;
                return AlignmentStyles(CivilDocument.GetCivilDocument(MELMEVEXDrawing.Database), MELMEVEXDrawing.Database);
            }


            /// <summary>
            /// Sorted profile style names, with the same default and ordering rules as
            /// AlignmentStyleNames.
            /// </summary>
            public static List<string> ProfileStyleNames(CivilDocument civilDocument = null, Database db = null)
            {
                if (db == null) { db = AutoCAD.Active.Database; }
                if (civilDocument == null) { civilDocument = Civil3D.Active.CivilDocument; }
                List<string> profileStyles = civilDocument.Styles.ProfileStyles.OfType<C3DStyles.ProfileStyle>(db.TransactionManager.StartOpenCloseTransaction()).Select(s => s.Name).ToList();
                profileStyles.Sort();
                return profileStyles;
            }

            public static List<string> ProfileStyleNames(IDrawing drawing)
            {
                Drawing MELMEVEXDrawing = drawing as Drawing;
                return ProfileStyleNames(CivilDocument.GetCivilDocument(MELMEVEXDrawing.Database), MELMEVEXDrawing.Database);
            }

            /// <summary>
            /// Finds a profile style's ObjectId by exact name. Callers must check the result for
            /// ObjectId.Null, which stands for no match.
            /// </summary>
            public static ObjectId ProfileStyleId(string styleName, CivilDocument civilDocument = null, Database db = null)
            {
                if (db == null) { db = AutoCAD.Active.Database; }
                if (civilDocument == null) { civilDocument = Civil3D.Active.CivilDocument; }

                // The == comparison is ordinal and case-sensitive, so "basic" does not match a
                // style named "Basic". A null styleName matches nothing.
                var profileStyles = civilDocument.Styles.ProfileStyles.OfType<C3DStyles.ProfileStyle>(db.TransactionManager.StartOpenCloseTransaction()).Where(s => s.Name == styleName).ToList();
                // If several styles share the name, the first in enumeration order wins. With no
                // match the method falls through to ObjectId.Null instead of throwing.
                if (profileStyles.Count > 0)
                {
                    return profileStyles[0].ObjectId;
                }
                return ObjectId.Null;
            }

            /// <summary>
            /// Two passes: first every profile style's ObjectId is gathered, then each is wrapped
            /// in a ProfileStyle. The result follows the collection's order.
            /// </summary>
            public static List<IProfileStyle> ProfileStyles(CivilDocument civilDocument = null, Database db = null)
            {
                if (db == null) { db = AutoCAD.Active.Database; }
                if (civilDocument == null) { civilDocument = Civil3D.Active.CivilDocument; }
                List<ObjectId> profileStyles = civilDocument.Styles.ProfileStyles.OfType<C3DStyles.ProfileStyle>(db.TransactionManager.StartOpenCloseTransaction()).Select(s => s.ObjectId).ToList();
                List<IProfileStyle> MELMEVEXProfileStyles = new List<IProfileStyle>();
                foreach (ObjectId id in profileStyles)
                {
                    MELMEVEXProfileStyles.Add(new ProfileStyle(id));
                }
                return MELMEVEXProfileStyles;
            }

            public static List<IProfileStyle> ProfileStyles(IDrawing drawing)
            {
                Drawing MELMEVEXDrawing = drawing as Drawing;
                return ProfileStyles(CivilDocument.GetCivilDocument(MELMEVEXDrawing.Database), MELMEVEXDrawing.Database);
            }


            /// <summary>
            /// Sorted section style names, with the same default and ordering rules as the other
            /// name lists.
            /// </summary>
            public static List<string> SectionStyleNames(CivilDocument civilDocument = null, Database db = null)
            {
                if (db == null) { db = AutoCAD.Active.Database; }
                if (civilDocument == null) { civilDocument = Civil3D.Active.CivilDocument; }
                List<string> sectionStyles = civilDocument.Styles.SectionStyles.OfType<C3DStyles.SectionStyle>(db.TransactionManager.StartOpenCloseTransaction()).Select(s => s.Name).ToList();
                sectionStyles.Sort();
                return sectionStyles;
            }

            public static List<string> SectionStyleNames(IDrawing drawing)
            {
                Drawing MELMEVEXDrawing = drawing as Drawing;
                return SectionStyleNames(CivilDocument.GetCivilDocument(MELMEVEXDrawing.Database), MELMEVEXDrawing.Database);
            }

            /// <summary>
            /// Section style lookup by exact, case-sensitive name. It returns the first match, or
            /// ObjectId.Null when none is found.
            /// </summary>
            public static ObjectId SectionStyleId(string styleName, CivilDocument civilDocument = null, Database db = null)
            {
                if (db == null) { db = AutoCAD.Active.Database; }
                if (civilDocument == null) { civilDocument = Civil3D.Active.CivilDocument; }

                var sectionStyles = civilDocument.Styles.SectionStyles.OfType<C3DStyles.SectionStyle>(db.TransactionManager.StartOpenCloseTransaction()).Where(s => s.Name == styleName).ToList();
                if (sectionStyles.Count > 0)
                {
                    return sectionStyles[0].ObjectId;
                }
                return ObjectId.Null;
            }

            /// <summary>
            /// One SectionStyle wrapper per section style, in collection order. An empty collection
            /// gives an empty list.
            /// </summary>
            public static List<ISectionStyle> SectionStyles(CivilDocument civilDocument = null, Database db = null)
            {
                if (db == null) { db = AutoCAD.Active.Database; }
                if (civilDocument == null) { civilDocument = Civil3D.Active.CivilDocument; }
                List<ISectionStyle> sectionStyles = new List<ISectionStyle>();
                foreach (ObjectId id in civilDocument.Styles.SectionStyles.OfType<C3DStyles.SectionStyle>(db.TransactionManager.StartOpenCloseTransaction()).Select(s => s.ObjectId).ToList())
                {
                    sectionStyles.Add(new SectionStyle(id));
                }
                return sectionStyles;
            }

            public static List<ISectionStyle> SectionStyles(IDrawing drawing)
            {
                Drawing MELMEVEXDrawing = drawing as Drawing;
                return SectionStyles(CivilDocument.GetCivilDocument(MELMEVEXDrawing.Database), MELMEVEXDrawing.Database);
            }
            
            /// <summary>
            /// Sorted feature line style names, read the same way as the other kinds.
            /// </summary>
            public static List<string> FeatureLineStyleNames(CivilDocument civilDocument = null, Database db = null)
            {
                if (db == null) { db = AutoCAD.Active.Database; }
                if (civilDocument == null) { civilDocument = Civil3D.Active.CivilDocument; }
                List<string> FLStyles = civilDocument.Styles.FeatureLineStyles.OfType<C3DStyles.FeatureLineStyle>(db.TransactionManager.StartOpenCloseTransaction()).Select(s => s.Name).ToList();
                FLStyles.Sort();
                return FLStyles;
            }

            public static List<string> FeatureLineStyleNames(IDrawing drawing)
            {
                Drawing MELMEVEXDrawing = drawing as Drawing;
                return FeatureLineStyleNames(CivilDocument.GetCivilDocument(MELMEVEXDrawing.Database), MELMEVEXDrawing.Database);
            }

            /// <summary>
            /// Unlike the profile, section and marker lookups, this one does not enumerate or
            /// filter. It reads the collection's string indexer directly.
            /// </summary>
            public static ObjectId FeatureLineStyleId(string styleName, CivilDocument civilDocument = null, Database db = null)
            {
                if (db == null) { db = AutoCAD.Active.Database; }
                if (civilDocument == null) { civilDocument = Civil3D.Active.CivilDocument; }
                // The result, and what happens when no style has that name, come from the Civil 3D
                // collection's indexer. There is no ObjectId.Null fallback here as in the other Id
                // methods.
                return civilDocument.Styles.FeatureLineStyles[styleName];
            }

            /// <summary>
            /// One FeatureLineStyle wrapper per feature line style, in collection order and
            /// unsorted.
            /// </summary>
            public static List<IFeatureLineStyle> FeatureLineStyles(CivilDocument civilDocument = null, Database db = null)
            {
                if (db == null) { db = AutoCAD.Active.Database; }
                if (civilDocument == null) { civilDocument = Civil3D.Active.CivilDocument; }
                List<IFeatureLineStyle> RTCLFLStyles = new List<IFeatureLineStyle>();
                foreach (ObjectId id in civilDocument.Styles.FeatureLineStyles.OfType<C3DStyles.FeatureLineStyle>(db.TransactionManager.StartOpenCloseTransaction()).Select(s => s.ObjectId).ToList())
                {
                    RTCLFLStyles.Add(new FeatureLineStyle(id));
                }
                return RTCLFLStyles;
            }

            public static List<IFeatureLineStyle> FeatureLineStyles(IDrawing drawing)
            {
                Drawing MELMEVEXDrawing = drawing as Drawing;
                return FeatureLineStyles(CivilDocument.GetCivilDocument(MELMEVEXDrawing.Database), MELMEVEXDrawing.Database);
            }


            /// <summary>
            /// Sorted marker style names, read through the open-close transaction like the other
            /// name lists.
            /// </summary>
            public static List<string> MarkerStyleNames(CivilDocument civilDocument = null, Database db = null)
            {
                if (db == null) { db = AutoCAD.Active.Database; }
                if (civilDocument == null) { civilDocument = Civil3D.Active.CivilDocument; }
                List<string> markerStyles = civilDocument.Styles.MarkerStyles.OfType<C3DStyles.MarkerStyle>(db.TransactionManager.StartOpenCloseTransaction()).Select(s => s.Name).ToList();
                markerStyles.Sort();
                return markerStyles;
            }

            public static List<string> MarkerStyleNames(IDrawing drawing)
            {
                Drawing MELMEVEXDrawing = drawing as Drawing;
                return MarkerStyleNames(CivilDocument.GetCivilDocument(MELMEVEXDrawing.Database), MELMEVEXDrawing.Database);
            }

            /// <summary>
            /// Marker style lookup by exact, case-sensitive name. If several match, the first is
            /// returned, and ObjectId.Null is returned when none does.
            /// </summary>
            public static ObjectId MarkerStyleId(string styleName, CivilDocument civilDocument = null, Database db = null)
            {
                if (db == null) { db = AutoCAD.Active.Database; }
                if (civilDocument == null) { civilDocument = Civil3D.Active.CivilDocument; }

                var markerStyles = civilDocument.Styles.MarkerStyles.OfType<C3DStyles.MarkerStyle>(db.TransactionManager.StartOpenCloseTransaction()).Where(s => s.Name == styleName).ToList();
                if (markerStyles.Count > 0)
                {
                    return markerStyles[0].ObjectId;
                }
                return ObjectId.Null;
            }

            /// <summary>
            /// One MarkerStyle wrapper per marker style, built from ids collected before the loop.
            /// The list follows collection order.
            /// </summary>
            public static List<IMarkerStyle> MarkerStyles(CivilDocument civilDocument = null, Database db = null)
            {
                if (db == null) { db = AutoCAD.Active.Database; }
                if (civilDocument == null) { civilDocument = Civil3D.Active.CivilDocument; }
                List<IMarkerStyle> markerStyles = new List<IMarkerStyle>();
                foreach (ObjectId id in civilDocument.Styles.MarkerStyles.OfType<C3DStyles.MarkerStyle>(db.TransactionManager.StartOpenCloseTransaction()).Select(s => s.ObjectId).ToList())
                {
                    markerStyles.Add(new MarkerStyle(id));
                }
                return markerStyles;
            }

            /// <summary>
            /// Marker styles of the given drawing, taken from its own database instead of the
            /// active one.
            /// </summary>
            public static List<IMarkerStyle> MarkerStyles(IDrawing drawing)
            {
                Drawing MELMEVEXDrawing = drawing as Drawing;
                return MarkerStyles(CivilDocument.GetCivilDocument(MELMEVEXDrawing.Database), MELMEVEXDrawing.Database);
            }
        }
    }
}

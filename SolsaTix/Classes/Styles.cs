using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices.Styles;

using LorroRen.Interfaces;
using LorroRen.Interfaces.Styles;
using LorroRen.Interfaces.LabelStyles;

namespace SolsaTix.Classes
{
    public static partial class Civil3D
    {
        /// <summary>
        /// Class for Civil 3D Styles
        /// </summary>
        public static partial class Styles
        {
            #region Surface Styles

            #region Get Style Names

            #region From Name

            /// <summary>
            /// Get Surface Style Names List from Database or CivilDocument
            /// </summary>
            /// <param name="civilDocument">Civil document object</param>
            /// <param name="db">Database</param>
            /// <returns>List of Surface Style Names</returns>
            public static List<string> SurfaceStyleNames(CivilDocument civilDocument = null, Database db = null)
            {
                if (db is null) db = AutoCAD.Active.Database;
                if (civilDocument is null) civilDocument = Civil3D.Active.CivilDocument;

                // Only entries that come back as SurfaceStyle are kept. The transaction is handed
                // to OfType to open each style id, and the names are read before the list is
                // returned.
                var names = civilDocument.Styles.SurfaceStyles
                    .OfType<SurfaceStyle>(db.TransactionManager.StartOpenCloseTransaction())
                    .Select(s => s.Name).ToList();
                // List<string>.Sort uses the current culture's string comparison, so the order can
                // differ between machines with different culture settings.
                names.Sort();

                return names;
            }

            /// <summary>
            /// Get Surface Style Names List from Drawing
            /// </summary>
            /// <param name="drawing">Drawing</param>
            /// <returns>List of Surface Style Names</returns>
            public static List<string> SurfaceStyleNames(IDrawing drawing)
            {
                // If drawing is not an Objects.Drawing (or is null), the as-cast yields null and
                // the next line throws NullReferenceException. The Civil document is taken from
                // the drawing's own database rather than from the active document.
                var newDrawing = drawing as Objects.Drawing;
                return SurfaceStyleNames(CivilDocument.GetCivilDocument(newDrawing.Database), newDrawing.Database);
            }

            #endregion

            #region From Object ID

            /// <summary>
            /// Get Surface Style From Name
            /// </summary>
            /// <param name="surfaceStyleName">Surface Style Name</param>
            /// <param name="civilDocument">Civil Document</param>
            /// <param name="db">Database</param>
            /// <returns>Surface Style ObjectId</returns>
            public static ObjectId SurfaceStyleByName(string surfaceStyleName, CivilDocument civilDocument = null, Database db = null)
            {
                // Either argument can be left null on its own. Each one then falls back to the
                // active drawing, so a caller that passes only one of them gets the other from the
                // active drawing.
                if (db is null) db = AutoCAD.Active.Database;
                if (civilDocument is null) civilDocument = Civil3D.Active.CivilDocument;

                // The name match uses string ==, which is ordinal and case-sensitive. "Contours"
                // will not match "contours", and a name with trailing spaces will not match a
                // trimmed one.
                var surfaceStyle = civilDocument.Styles.SurfaceStyles
                    .OfType<SurfaceStyle>(db.TransactionManager.StartOpenCloseTransaction())
                    .Where(s => s.Name == surfaceStyleName)
                    .ToList()[0];

                return surfaceStyle.ObjectId;
            }

            #endregion

            #endregion

            #region Get Classes

            #region Get List of Surface Styles

            /// <summary>
            /// Get list of all surface styles in drawing
            /// </summary>
            /// <param name="civilDocument">Civil document</param>
            /// <param name="db">Database</param>
            /// <returns>List of surface styles ordered by name</returns>
            public static List<ISurfaceStyle> SurfaceStyles(CivilDocument civilDocument = null, Database db = null)
            {
                if (db is null) db = AutoCAD.Active.Database;
                if (civilDocument is null) civilDocument = Civil3D.Active.CivilDocument;

                // Each wrapper is built from the style's ObjectId only, so the list carries ids
                // rather than the opened style objects.
                var lst = civilDocument.Styles.SurfaceStyles
                    .OfType<SurfaceStyle>(db.TransactionManager.StartOpenCloseTransaction())
                    .Select(s => (ISurfaceStyle)new Objects.Styles.SurfaceStyle(s.ObjectId))
                    .ToList();
                // Sorting a list of interface references needs the wrapper type to provide a
                // comparison. Without one, Sort throws InvalidOperationException. The "ordered by
                // name" promise rests on that comparison.
                lst.Sort();

                return lst;
            }

            /// <summary>
            /// Get list of all surface styles in drawing
            /// </summary>
            /// <param name="drawing">Drawing</param>
            /// <returns>List of surface styles ordered by name</returns>
            public static List<ISurfaceStyle> SurfaceStyles(IDrawing drawing)
            {
                // Same cast rule as the other IDrawing overloads: any IDrawing that is not an
                // Objects.Drawing ends in a NullReferenceException.
                var newDrawing = drawing as Objects.Drawing;
                return SurfaceStyles(CivilDocument.GetCivilDocument(newDrawing.Database), newDrawing.Database);
            }

            #endregion

            #endregion

            #endregion

            #region Surface Label Styles

            #region Get Style Names

            #region Surface Label Contour Styles

            #region From Name

            /// <summary>
            /// Get list of surface label contour style names from database or CivilDocument ordered by name
            /// </summary>
            /// <param name="civilDocument">Civil document</param>
            /// <param name="db">Database</param>
            /// <returns>List of surface label contour style names ordered by name</returns>
            public static List<string> SurfaceLabelContourStyleNames(CivilDocument civilDocument = null, Database db = null)
            {
                if (db is null) db = AutoCAD.Active.Database;
                if (civilDocument is null) civilDocument = Civil3D.Active.CivilDocument;

                // Contour label styles are reached through LabelStyles.SurfaceLabelStyles. Entries
                // that do not come back as LabelStyle are dropped.
                var names = civilDocument.Styles.LabelStyles.SurfaceLabelStyles.ContourLabelStyles
                    .OfType<LabelStyle>(db.TransactionManager.StartOpenCloseTransaction())
                    .Select(s => s.Name).ToList();
                // Culture-sensitive sort, so the order follows the same rule as the surface style
                // names.
                names.Sort();

                return names;
            }

            /// <summary>
            /// Get list of surface label contour style names from drawing ordered by name
            /// </summary>
            /// <param name="drawing">Drawing</param>
            /// <returns>List of surface label contour style names ordered by name</returns>
            public static List<string> SurfaceLabelContourStyleNames(IDrawing drawing)
            {
                var newDrawing = drawing as Objects.Drawing;
                return SurfaceLabelContourStyleNames(CivilDocument.GetCivilDocument(newDrawing.Database), newDrawing.Database);
            }

            #endregion

            #region From Object ID

            /// <summary>
            /// Get surface label contour style Object ID from name
            /// </summary>
            /// <param name="surfaceStyleName">Style Name</param>
            /// <param name="civilDocument">Civil document</param>
            /// <param name="db">Database</param>
            /// <returns>Surface Label Style ObjectId</returns>
            public static ObjectId SurfaceLabelContourStyleByName(string surfaceStyleName, CivilDocument civilDocument = null, Database db = null)
            {
                if (db is null) db = AutoCAD.Active.Database;
                if (civilDocument is null) civilDocument = Civil3D.Active.CivilDocument;

                // Ordinal, case-sensitive match. An unknown name throws
                // ArgumentOutOfRangeException, and with duplicate names the first match is
                // returned.
                var surfaceStyle = civilDocument.Styles.LabelStyles.SurfaceLabelStyles.ContourLabelStyles
                    .OfType<LabelStyle>(db.TransactionManager.StartOpenCloseTransaction())
                    .Where(s => s.Name == surfaceStyleName)
                    .ToList()[0];

                return surfaceStyle.ObjectId;
            }

            #endregion

            #endregion

            #region Get Classes

            #region Get List of Surface Label Contour Styles

            /// <summary>
            /// Get list of all surface label contour styles in database or CivilDocument
            /// </summary>
            /// <param name="civilDocument">Civil document</param>
            /// <param name="db">Database</param>
            /// <returns>List of surface label contour styles ordered by name</returns>
            public static List<ISurfaceContourLabelStyle> SurfaceLabelContourStyles(CivilDocument civilDocument = null, Database db = null)
            {
                if (db is null) db = AutoCAD.Active.Database;
                if (civilDocument is null) civilDocument = Civil3D.Active.CivilDocument;

                // The wrappers hold only the ObjectId of each contour label style.
                var lst = civilDocument.Styles.LabelStyles.SurfaceLabelStyles.ContourLabelStyles
                    .OfType<LabelStyle>(db.TransactionManager.StartOpenCloseTransaction())
                    .Select(s => (ISurfaceContourLabelStyle)new Objects.Styles.SurfaceContourLabelStyle(s.ObjectId))
                    .ToList();
                // The order depends on the comparison provided by SurfaceContourLabelStyle.
                // Without one, Sort throws.
                lst.Sort();

                return lst;
            }

            /// <summary>
            /// Get list of all surface label contour styles in drawing
            /// </summary>
            /// <param name="drawing">Drawing</param>
            /// <returns>List of surface label contour styles ordered by name</returns>
            public static List<ISurfaceContourLabelStyle> SurfaceLabelContourStyles(IDrawing drawing)
            {
                var newDrawing = drawing as Objects.Drawing;
                return SurfaceLabelContourStyles(CivilDocument.GetCivilDocument(newDrawing.Database), newDrawing.Database);
            }

            #endregion

            #endregion

            #endregion

            #region Surface Label Spot Styles

            #region Get Style Names

            #region Surface Label Spot Styles

            #region From Name

            /// <summary>
            /// Get list of surface label spot style names from database or CivilDocument ordered by name
            /// </summary>
            /// <param name="civilDocument">Civil document</param>
            /// <param name="db">Database</param>
            /// <returns>List of surface label spot style names ordered by name</returns>
            public static List<string> SurfaceLabelSpotStyleNames(CivilDocument civilDocument = null, Database db = null)
            {
                if (db is null) db = AutoCAD.Active.Database;
                if (civilDocument is null) civilDocument = Civil3D.Active.CivilDocument;

                // Spot styles here are the SpotElevationLabelStyles collection, not the marker
                // styles further down.
                var names = civilDocument.Styles.LabelStyles.SurfaceLabelStyles.SpotElevationLabelStyles
                    .OfType<LabelStyle>(db.TransactionManager.StartOpenCloseTransaction())
                    .Select(s => s.Name).ToList();
                names.Sort();

                return names;
            }

            /// <summary>
            /// Get list of surface label spot style names from drawing ordered by name
            /// </summary>
            /// <param name="drawing">Drawing</param>
            /// <returns>List of surface label spot style names ordered by name</returns>
            public static List<string> SurfaceLabelSpotStyleNames(IDrawing drawing)
            {
                var newDrawing = drawing as Objects.Drawing;
                return SurfaceLabelSpotStyleNames(CivilDocument.GetCivilDocument(newDrawing.Database), newDrawing.Database);
            }

            #endregion

            #region From Object ID

            /// <summary>
            /// Get surface label spot style Object ID from name
            /// </summary>
            /// <param name="surfaceStyleName">Style Name</param>
            /// <param name="civilDocument">Civil document</param>
            /// <param name="db">Database</param>
            /// <returns>Surface Label Style ObjectId</returns>
            public static ObjectId SurfaceLabelSpotStyleByName(string surfaceStyleName, CivilDocument civilDocument = null, Database db = null)
            {
                if (db is null) db = AutoCAD.Active.Database;
                if (civilDocument is null) civilDocument = Civil3D.Active.CivilDocument;

                // Ordinal, case-sensitive match. An unknown name throws
                // ArgumentOutOfRangeException, and with duplicate names the first match is
                // returned.
                var surfaceStyle = civilDocument.Styles.LabelStyles.SurfaceLabelStyles.SpotElevationLabelStyles
                    .OfType<LabelStyle>(db.TransactionManager.StartOpenCloseTransaction())
                    .Where(s => s.Name == surfaceStyleName)
                    .ToList()[0];

                return surfaceStyle.ObjectId;
            }

            #endregion

            #endregion

            #region Get Classes

            #region Get List of Surface Label Spot Styles

            /// <summary>
            /// Get list of all surface label spot styles in database or CivilDocument
            /// </summary>
            /// <param name="civilDocument">Civil document</param>
            /// <param name="db">Database</param>
            /// <returns>List of surface label spot styles ordered by name</returns>
            public static List<ISurfaceElevationLabelStyle> SurfaceLabelSpotStyles(CivilDocument civilDocument = null, Database db = null)
            {
                if (db is null) db = AutoCAD.Active.Database;
                if (civilDocument is null) civilDocument = Civil3D.Active.CivilDocument;

                var lst = civilDocument.Styles.LabelStyles.SurfaceLabelStyles.SpotElevationLabelStyles
                    .OfType<LabelStyle>(db.TransactionManager.StartOpenCloseTransaction())
                    .Select(s => (ISurfaceElevationLabelStyle)new Objects.Styles.SurfaceElevationLabelStyle(s.ObjectId))
                    .ToList();
                // The order depends on the comparison provided by SurfaceElevationLabelStyle.
                // Without one, Sort throws.
                lst.Sort();

                return lst;
            }

            /// <summary>
            /// Get list of all surface label spot styles in drawing
            /// </summary>
            /// <param name="drawing">Drawing</param>
            /// <returns>List of surface label spot styles ordered by name</returns>
            public static List<ISurfaceElevationLabelStyle> SurfaceLabelSpotStyles(IDrawing drawing)
            {
                var newDrawing = drawing as Objects.Drawing;
                return SurfaceLabelSpotStyles(CivilDocument.GetCivilDocument(newDrawing.Database), newDrawing.Database);
            }

            #endregion

            #endregion

            #endregion

            #endregion

            #region Surface Label Slope Styles

            #region Get Style Names

            #region Surface Label Slope Styles

            #region From Name

            /// <summary>
            /// Get list of surface label slope style names from database or CivilDocument ordered by name
            /// </summary>
            /// <param name="civilDocument">Civil document</param>
            /// <param name="db">Database</param>
            /// <returns>List of surface label slope style names ordered by name</returns>
            public static List<string> SurfaceLabelSlopeStyleNames(CivilDocument civilDocument = null, Database db = null)
            {
                if (db is null) db = AutoCAD.Active.Database;
                if (civilDocument is null) civilDocument = Civil3D.Active.CivilDocument;

                // Slope label styles come from SurfaceLabelStyles.SlopeLabelStyles, and only
                // entries that come back as LabelStyle are kept.
                var names = civilDocument.Styles.LabelStyles.SurfaceLabelStyles.SlopeLabelStyles
                    .OfType<LabelStyle>(db.TransactionManager.StartOpenCloseTransaction())
                    .Select(s => s.Name).ToList();
                names.Sort();

                return names;
            }

            /// <summary>
            /// Get list of surface label slope style names from drawing ordered by name
            /// </summary>
            /// <param name="drawing">Drawing</param>
            /// <returns>List of surface label slope style names ordered by name</returns>
            public static List<string> SurfaceLabelSlopeStyleNames(IDrawing drawing)
            {
                var newDrawing = drawing as Objects.Drawing;
                return SurfaceLabelSlopeStyleNames(CivilDocument.GetCivilDocument(newDrawing.Database), newDrawing.Database);
            }

            #endregion

            #region From Object ID

            /// <summary>
            /// Get surface label slope style Object ID from name
            /// </summary>
            /// <param name="surfaceStyleName">Style Name</param>
            /// <param name="civilDocument">Civil document</param>
            /// <param name="db">Database</param>
            /// <returns>Surface Label Style ObjectId</returns>
            public static ObjectId SurfaceLabelSlopeStyleByName(string surfaceStyleName, CivilDocument civilDocument = null, Database db = null)
            {
                if (db is null) db = AutoCAD.Active.Database;
                if (civilDocument is null) civilDocument = Civil3D.Active.CivilDocument;

                // Ordinal, case-sensitive match. An unknown name throws
                // ArgumentOutOfRangeException, and with duplicate names the first match is
                // returned.
                var surfaceStyle = civilDocument.Styles.LabelStyles.SurfaceLabelStyles.SlopeLabelStyles
                    .OfType<LabelStyle>(db.TransactionManager.StartOpenCloseTransaction())
                    .Where(s => s.Name == surfaceStyleName)
                    .ToList()[0];

                return surfaceStyle.ObjectId;
            }

            #endregion

            #endregion

            #region Get Classes

            #region Get List of Surface Label Slope Styles

            /// <summary>
            /// Get list of all surface label slope styles in database or CivilDocument
            /// </summary>
            /// <param name="civilDocument">Civil document</param>
            /// <param name="db">Database</param>
            /// <returns>List of surface label slope styles ordered by name</returns>
            public static List<ISurfaceSlopeLabelStyle> SurfaceLabelSlopeStyles(CivilDocument civilDocument = null, Database db = null)
            {
                if (db is null) db = AutoCAD.Active.Database;
                if (civilDocument is null) civilDocument = Civil3D.Active.CivilDocument;

                var lst = civilDocument.Styles.LabelStyles.SurfaceLabelStyles.SlopeLabelStyles
                    .OfType<LabelStyle>(db.TransactionManager.StartOpenCloseTransaction())
                    .Select(s => (ISurfaceSlopeLabelStyle)new Objects.Styles.SurfaceSlopeLabelStyle(s.ObjectId))
                    .ToList();
                // The order depends on the comparison provided by SurfaceSlopeLabelStyle. Without
                // one, Sort throws.
                lst.Sort();

                return lst;
            }

            /// <summary>
            /// Get list of all surface label slope styles in drawing
            /// </summary>
            /// <param name="drawing">Drawing</param>
            /// <returns>List of surface label slope styles ordered by name</returns>
            public static List<ISurfaceSlopeLabelStyle> SurfaceLabelSlopeStyles(IDrawing drawing)
            {
                var newDrawing = drawing as Objects.Drawing;
                return SurfaceLabelSlopeStyles(CivilDocument.GetCivilDocument(newDrawing.Database), newDrawing.Database);
            }

            #endregion

            #endregion

            #endregion

            #endregion

            #region Surface Label Spot Marker Styles

            #region Get Style Names

            #region Surface Label Spot Marker Styles

            #region From Name

            /// <summary>
            /// Get list of surface label spot/marker style names from database or CivilDocument ordered by name
            /// </summary>
            /// <param name="civilDocument">Civil document</param>
            /// <param name="db">Database</param>
            /// <returns>List of surface label spot/marker style names ordered by name</returns>
            public static List<string> SurfaceLabelSpotMarkerStyleNames(CivilDocument civilDocument = null, Database db = null)
            {
                if (db is null) db = AutoCAD.Active.Database;
                if (civilDocument is null) civilDocument = Civil3D.Active.CivilDocument;

                // Marker styles are read from LabelStyles.GeneralMarkerLabelStyles, which sits
                // directly under LabelStyles rather than under SurfaceLabelStyles.
                var names = civilDocument.Styles.LabelStyles.GeneralMarkerLabelStyles
                    .OfType<LabelStyle>(db.TransactionManager.StartOpenCloseTransaction())
                    .Select(s => s.Name).ToList();
                names.Sort();

                return names;
            }

            /// <summary>
            /// Get list of surface label spot/marker style names from drawing ordered by name
            /// </summary>
            /// <param name="drawing">Drawing</param>
            /// <returns>List of surface label spot/marker style names ordered by name</returns>
            public static List<string> SurfaceLabelSpotMarkerStyleNames(IDrawing drawing)
            {
                // Same cast rule as the other IDrawing overloads: a null drawing, or any other
                // IDrawing type, throws NullReferenceException.
                var newDrawing = drawing as Objects.Drawing;
                return SurfaceLabelSpotMarkerStyleNames(CivilDocument.GetCivilDocument(newDrawing.Database), newDrawing.Database);
            }

            #endregion

            #region From Object ID

            /// <summary>
            /// Get surface label spot/marker style Object ID from name
            /// </summary>
            /// <param name="surfaceStyleName">Style Name</param>
            /// <param name="civilDocument">Civil document</param>
            /// <param name="db">Database</param>
            /// <returns>Surface Label Style ObjectId</returns>
            public static ObjectId SurfaceLabelSpotMarkerStyleByName(string surfaceStyleName, CivilDocument civilDocument = null, Database db = null)
            {
                if (db is null) db = AutoCAD.Active.Database;
                if (civilDocument is null) civilDocument = Civil3D.Active.CivilDocument;

                // Ordinal, case-sensitive match against the general marker styles. An unknown name
                // throws ArgumentOutOfRangeException, and with duplicate names the first match is
                // returned.
                var surfaceStyle = civilDocument.Styles.LabelStyles.GeneralMarkerLabelStyles
                    .OfType<LabelStyle>(db.TransactionManager.StartOpenCloseTransaction())
                    .Where(s => s.Name == surfaceStyleName)
                    .ToList()[0];

                return surfaceStyle.ObjectId;
            }

            #endregion

            #endregion

            #region Get Classes

            #region Get List of Surface Label Spot Marker Styles

            /// <summary>
            /// Get list of all surface label spot/marker styles in database or CivilDocument
            /// </summary>
            /// <param name="civilDocument">Civil document</param>
            /// <param name="db">Database</param>
            /// <returns>List of surface label spot/marker styles ordered by name</returns>
            public static List<IMarkerStyle> SurfaceLabelSpotMarkerStyles(CivilDocument civilDocument = null, Database db = null)
            {
                if (db is null) db = AutoCAD.Active.Database;
                if (civilDocument is null) civilDocument = Civil3D.Active.CivilDocument;

                // Each marker style is wrapped as MarkerStyle from its ObjectId alone.
                var lst = civilDocument.Styles.LabelStyles.GeneralMarkerLabelStyles
                    .OfType<LabelStyle>(db.TransactionManager.StartOpenCloseTransaction())
                    .Select(s => (IMarkerStyle)new Objects.Styles.MarkerStyle(s.ObjectId))
                    .ToList();
                // The order depends on the comparison provided by MarkerStyle. Without one, Sort
                // throws.
                lst.Sort();

                return lst;
            }

            #endregion

            #endregion

            #endregion

            #endregion

            #endregion
        }
    }
}

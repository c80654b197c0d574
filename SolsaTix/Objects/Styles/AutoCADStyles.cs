/*
 * Exposes the AutoCAD table, text, multileader and dimension styles of one drawing through
 * AutoCAD.Styles helpers. Each property queries the drawing's database again on every read, so
 * nothing is cached and the results follow the drawing's current contents. Only TableStyles wraps
 * styles as objects; the others return names.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;

namespace SolsaTix.Objects.Styles
{
    public class AutoCADStyles : IAutoCADStyles
    {
        private Drawing _drawing;
        public AutoCADStyles(IDrawing drawing)
        {
            // The drawing must be a Drawing instance, because the properties read its Database;
            // with any other IDrawing the cast leaves _drawing null.
            _drawing = drawing as Drawing;
        }
        /// <summary>
        /// Lists the names first and then looks up each name's id in a second call, giving one
        /// AcadTableStyle per table style name.
        /// </summary>
        public List<IAcadTableStyle> TableStyles => AutoCAD.Styles.TableStyleNames(_drawing.Database)
            .Select(name => (IAcadTableStyle)new AcadTableStyle(AutoCAD.Styles.TableStyleId(name, _drawing.Database))).ToList();
        public List<string> TableStyleNames => AutoCAD.Styles.TableStyleNames(_drawing.Database);
        public List<string> TextStyleNames => AutoCAD.Styles.TextStyleNames(_drawing.Database);

        public List<string> MLeaderStyleNames => AutoCAD.Styles.MLeaderStyleNames(_drawing.Database);

        public List<string> DimensionStyleNames => AutoCAD.Styles.DimensionStyleNames(_drawing.Database);
    }
}

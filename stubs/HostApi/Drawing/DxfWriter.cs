// Stand-in of the CAD host's managed API (DXF output of a drawing's model space): for the stand-in only.
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.Drawing
{
    /// <summary>Writes an ASCII DXF with the layers and the model space lines, arcs, polylines and texts.</summary>
    internal static class DxfWriter
    {
        /// <summary>
        /// Unlike the host's DXF output, which writes the whole drawing, this stub writes only the
        /// layer table and the model-space entities. It leaves out the header, blocks and objects
        /// sections.
        /// </summary>
        internal static void Write(Database db, string fileName, int precision)
        {
            var f = "F" + System.Math.Max(0, System.Math.Min(16, precision));
            using (var w = new StreamWriter(fileName))
            {
                void Pair(int code, object value) =>
                    w.Write(code.ToString(CultureInfo.InvariantCulture) + "\n" +
                            (value is double d ? d.ToString(f, CultureInfo.InvariantCulture) : System.Convert.ToString(value, CultureInfo.InvariantCulture)) + "\n");
                void Point(int code, Point3d p) { Pair(code, p.X); Pair(code + 10, p.Y); Pair(code + 20, p.Z); }

                Pair(0, "SECTION"); Pair(2, "TABLES");
                Pair(0, "TABLE"); Pair(2, "LAYER");
                foreach (var layer in db.Objects.OfType<LayerTableRecord>().Where(l => !l.IsErased))
                {
                    Pair(0, "LAYER"); Pair(2, layer.Name); Pair(70, 0); Pair(62, (int)layer.Color.ColorIndex); Pair(6, "CONTINUOUS");
                }
                Pair(0, "ENDTAB"); Pair(0, "ENDSEC");

                Pair(0, "SECTION"); Pair(2, "ENTITIES");
                var space = db.ModelSpaceId;
                foreach (var e in db.Objects.OfType<Entity>().Where(x => !x.IsErased && x.OwnerId == space))
                {
                    // Model-space entities of any type not matched below are left out of the file
                    // without notice, whereas the host's DXF output writes every entity.
                    switch (e)
                    {
                        case Line l:
                            Pair(0, "LINE"); Pair(8, l.Layer); Point(10, l.StartPoint); Point(11, l.EndPoint);
                            break;
                        case Arc a:
                            Pair(0, "ARC"); Pair(8, a.Layer); Point(10, a.Center); Pair(40, a.Radius);
                            Pair(50, a.StartAngle * 180 / System.Math.PI); Pair(51, a.EndAngle * 180 / System.Math.PI);
                            break;
                        case Polyline p:
                            Pair(0, "LWPOLYLINE"); Pair(8, p.Layer); Pair(90, p.NumberOfVertices); Pair(70, p.Closed ? 1 : 0); Pair(38, p.Elevation);
                            for (var i = 0; i < p.NumberOfVertices; i++)
                            {
                                Pair(10, p.GetPoint2dAt(i).X); Pair(20, p.GetPoint2dAt(i).Y);
                                if (p.GetBulgeAt(i) != 0) Pair(42, p.GetBulgeAt(i));
                            }
                            break;
                        case Polyline3d p3:
                            Pair(0, "POLYLINE"); Pair(8, p3.Layer); Pair(66, 1); Point(10, Point3d.Origin); Pair(70, 8 | (p3.Closed ? 1 : 0));
                            foreach (ObjectId vid in p3)
                            {
                                Pair(0, "VERTEX"); Pair(8, p3.Layer); Point(10, ((PolylineVertex3d)db.GetObjectInternal(vid)).Position); Pair(70, 32);
                            }
                            Pair(0, "SEQEND");
                            break;
                        case Polyline2d p2:
                            Pair(0, "POLYLINE"); Pair(8, p2.Layer); Pair(66, 1); Point(10, new Point3d(0, 0, p2.Elevation)); Pair(70, p2.Closed ? 1 : 0);
                            foreach (ObjectId vid in p2)
                            {
                                var v = (Vertex2d)db.GetObjectInternal(vid);
                                Pair(0, "VERTEX"); Pair(8, p2.Layer); Point(10, v.Position); if (v.Bulge != 0) Pair(42, v.Bulge);
                            }
                            Pair(0, "SEQEND");
                            break;
                        case MText t:
                            Pair(0, "MTEXT"); Pair(8, t.Layer); Point(10, t.Location); Pair(40, t.TextHeight); Pair(41, t.Width);
                            Pair(50, t.Rotation * 180 / System.Math.PI); Pair(1, t.Contents);
                            break;
                    }
                }
                Pair(0, "ENDSEC");
                Pair(0, "EOF");
            }
        }
    }
}

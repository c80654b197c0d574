// Stand-in of the CAD host's managed API (annotations: multiline text, multileaders, tables and their styles): only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Multiline text. Its measured size follows its text: characters 0.6 and lines 5/3 of the text height.</summary>
    public partial class MText : Entity
    {
        private const double CharacterWidth = 0.6;
        private const double LineSpacing = 5.0 / 3.0;
        private double? height;

        public string Contents { get; set; } = "";
        public Point3d Location { get; set; }
        public double TextHeight { get; set; } = 2.5;
        public double Width { get; set; }
        public double Rotation { get; set; }
        public ObjectId TextStyleId { get; set; }

        public string TextStyleName => (Database?.GetObjectInternal(TextStyleId) as TextStyleTableRecord)?.Name ?? "Standard";

        private string[] Lines => (Contents ?? "").Replace("\\P", "\n").Split('\n');

        public double ActualWidth => Lines.Max(l => l.Length) * TextHeight * CharacterWidth;

        internal double ActualHeight => Contents == "" ? 0 : Lines.Length * TextHeight * LineSpacing;

        public double Height { get => height ?? ActualHeight; set => height = value; }

        internal override void OnAdded()
        {
            base.OnAdded();
            if (TextStyleId.IsNull) TextStyleId = ((TextStyleTable)Database.GetObjectInternal(Database.TextStyleTableId))["Standard"];
        }

        /// <summary>
        /// The box runs right and down from Location as if Rotation were 0. AutoCAD's extents of
        /// rotated text follow the rotation.
        /// </summary>
        public override Extents3d? Bounds =>
            new Extents3d(new Point3d(Location.X, Location.Y - ActualHeight, Location.Z), new Point3d(Location.X + Math.Max(Width, ActualWidth), Location.Y, Location.Z));

        /// <summary>
        /// Only the insertion point moves. Unlike AutoCAD, a rotating or scaling transform leaves
        /// Rotation, TextHeight and Width as they were.
        /// </summary>
        public override void TransformBy(Matrix3d transform) => Location = Location.TransformBy(transform);

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            e.SetAttributeValue("contents", Contents);
            e.SetAttributeValue("textHeight", TextHeight);
            e.SetAttributeValue("width", Width);
            if (height.HasValue) e.SetAttributeValue("height", height.Value);
            e.SetAttributeValue("rotation", Rotation);
            if (!TextStyleId.IsNull) e.SetAttributeValue("textStyle", TextStyleId.Handle.ToString());
            e.Add(Xml.Point(Location));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            Contents = (string)e.Attribute("contents") ?? "";
            TextHeight = (double?)e.Attribute("textHeight") ?? 2.5;
            Width = (double?)e.Attribute("width") ?? 0;
            height = (double?)e.Attribute("height");
            Rotation = (double?)e.Attribute("rotation") ?? 0;
            TextStyleId = Ref(e, "textStyle");
            var p = e.Element("P");
            Location = p == null ? Point3d.Origin : Xml.Point(p);
        }
    }

    /// <summary>A multileader: leader lines to an MText content.</summary>
    public partial class MLeader : Entity
    {
        private readonly List<Leader> leaders = new List<Leader>();
        private MText mtext;

        private sealed class Leader
        {
            public readonly List<Point3d> Vertices = new List<Point3d>();
            public Vector3d Dogleg = new Vector3d(1, 0, 0);
        }

        public ObjectId MLeaderStyle { get; set; }
        public ContentType ContentType { get; set; }
        public double TextHeight { get; set; } = 2.5;
        public double Scale { get; set; } = 1;
        public AnnotativeStates Annotative { get; set; }
        public bool EnableAnnotationScale { get; set; }

        /// <summary>A copy of the content; set it back to change it.</summary>
        public MText MText
        {
            get => mtext == null ? null : (MText)Drawing.DrawingXml.Copy(mtext, null, ObjectId.Null);
            set
            {
                if (value == null) { mtext = null; return; }
                if (value.Database == null) value.Database = Database;
                mtext = (MText)Drawing.DrawingXml.Copy(value, null, ObjectId.Null);
            }
        }

        public int AddLeader() { leaders.Add(new Leader()); return leaders.Count - 1; }
        /// <summary>
        /// A leader and its leader line share one index here, so calling this twice for the same
        /// leader adds no second line. AutoCAD creates a new leader line and returns its own index.
        /// </summary>
        public int AddLeaderLine(int leaderIndex) => leaderIndex;
        public void AddFirstVertex(int leaderLineIndex, Point3d point) => leaders[leaderLineIndex].Vertices.Insert(0, point);
        public void AddLastVertex(int leaderLineIndex, Point3d point) => leaders[leaderLineIndex].Vertices.Add(point);
        public void SetDogleg(int leaderIndex, Vector3d vector) => leaders[leaderIndex].Dogleg = vector;

        internal override void OnAdded()
        {
            base.OnAdded();
            if (mtext != null) mtext.Database = Database;
            if (MLeaderStyle.IsNull) MLeaderStyle = ((DBDictionary)Database.GetObjectInternal(Database.MLeaderStyleDictionaryId)).GetAt("Standard");
        }

        public override Extents3d? Bounds
        {
            get
            {
                var points = leaders.SelectMany(l => l.Vertices).ToList();
                if (mtext?.Bounds != null) { points.Add(mtext.Bounds.Value.MinPoint); points.Add(mtext.Bounds.Value.MaxPoint); }
                return Extents3d.Of(points);
            }
        }

        /// <summary>
        /// Points, doglegs and the content's location move, but TextHeight and Scale stay unchanged
        /// under a scaling transform.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            foreach (var l in leaders)
            {
                for (var i = 0; i < l.Vertices.Count; i++) l.Vertices[i] = l.Vertices[i].TransformBy(transform);
                l.Dogleg = transform.Apply(l.Dogleg);
            }
            mtext?.TransformBy(transform);
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (!MLeaderStyle.IsNull) e.SetAttributeValue("style", MLeaderStyle.Handle.ToString());
            e.SetAttributeValue("contentType", ContentType);
            e.SetAttributeValue("textHeight", TextHeight);
            e.SetAttributeValue("scale", Scale);
            e.SetAttributeValue("annotative", Annotative);
            e.SetAttributeValue("enableAnnotationScale", EnableAnnotationScale);
            foreach (var l in leaders)
                e.Add(new XElement("Leader",
                    new XAttribute("dx", l.Dogleg.X), new XAttribute("dy", l.Dogleg.Y), new XAttribute("dz", l.Dogleg.Z),
                    l.Vertices.Select(Xml.Point)));
            if (mtext != null)
            {
                var m = new XElement("MText");
                mtext.WriteXml(m);
                e.Add(m);
            }
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            MLeaderStyle = Ref(e, "style");
            ContentType = (ContentType)Enum.Parse(typeof(ContentType), (string)e.Attribute("contentType") ?? "MTextContent");
            TextHeight = (double?)e.Attribute("textHeight") ?? 2.5;
            Scale = (double?)e.Attribute("scale") ?? 1;
            Annotative = (AnnotativeStates)Enum.Parse(typeof(AnnotativeStates), (string)e.Attribute("annotative") ?? "False");
            EnableAnnotationScale = (bool?)e.Attribute("enableAnnotationScale") ?? false;
            leaders.Clear();
            foreach (var x in e.Elements("Leader"))
            {
                var l = new Leader { Dogleg = new Vector3d((double)x.Attribute("dx"), (double)x.Attribute("dy"), (double)x.Attribute("dz")) };
                l.Vertices.AddRange(x.Elements("P").Select(Xml.Point));
                leaders.Add(l);
            }
            var m = e.Element("MText");
            mtext = null;
            if (m != null)
            {
                mtext = new MText { Database = Database };
                mtext.ReadXml(m);
            }
        }
    }

    /// <summary>A table of text cells, laid out from its rows' and columns' sizes.</summary>
    public partial class Table : Entity
    {
        private readonly List<Row> rows = new List<Row>();
        private readonly List<Column> columns = new List<Column>();
        private readonly List<List<Cell>> cells = new List<List<Cell>>();

        public Table()
        {
            Cells = new CellRange(this);
            Rows = new RowsCollection(rows);
            Columns = new ColumnsCollection(columns);
        }

        public ObjectId TableStyle { get; set; }
        public string TableStyleName => (Database?.GetObjectInternal(TableStyle) as TableStyle)?.Name ?? "";
        public Point3d Position { get; set; }
        public double Rotation { get; set; }
        public CellRange Cells { get; }
        public RowsCollection Rows { get; }
        public ColumnsCollection Columns { get; }
        public double Width => columns.Sum(c => c.Width);
        public double Height => rows.Sum(r => r.Height);

        private TableStyle Style => Database?.GetObjectInternal(TableStyle) as TableStyle;

        public void SetSize(int rowCount, int columnCount)
        {
            while (rows.Count < rowCount) rows.Add(new Row());
            while (rows.Count > rowCount) rows.RemoveAt(rows.Count - 1);
            while (columns.Count < columnCount) columns.Add(new Column());
            while (columns.Count > columnCount) columns.RemoveAt(columns.Count - 1);
            while (cells.Count < rowCount) cells.Add(new List<Cell>());
            while (cells.Count > rowCount) cells.RemoveAt(cells.Count - 1);
            foreach (var r in cells)
            {
                while (r.Count < columnCount) r.Add(new Cell());
                while (r.Count > columnCount) r.RemoveAt(r.Count - 1);
            }
        }

        internal Cell CellAt(int row, int column) => cells[row][column];

        private double TextHeightOf(Cell cell, Row row) => cell.TextHeight > 0 ? cell.TextHeight : Style?.TextHeight(row.Style) ?? 2.5;

        /// <summary>Sizes each row to its tallest text and each column without a width to its widest text, with a margin of one text height.</summary>
        public void GenerateLayout()
        {
            for (var r = 0; r < rows.Count; r++)
            {
                var tallest = cells[r].Select(c => TextHeightOf(c, rows[r])).DefaultIfEmpty(0).Max();
                rows[r].Height = Math.Max(rows[r].Height, tallest * 2);
            }
            for (var c = 0; c < columns.Count; c++)
            {
                if (columns[c].Width > 0) continue;
                var widest = Enumerable.Range(0, rows.Count)
                    .Select(r => (cells[r][c].TextString ?? "").Length * 0.6 * TextHeightOf(cells[r][c], rows[r]) + TextHeightOf(cells[r][c], rows[r]))
                    .DefaultIfEmpty(0).Max();
                columns[c].Width = widest;
            }
        }

        /// <summary>
        /// The flag is ignored and only GenerateLayout runs; no block graphics are rebuilt, unlike
        /// AutoCAD, which regenerates the table's block.
        /// </summary>
        public void RecomputeTableBlock(bool forceUpdate) => GenerateLayout();

        internal override void OnAdded()
        {
            base.OnAdded();
            if (TableStyle.IsNull) TableStyle = ((DBDictionary)Database.GetObjectInternal(Database.TableStyleDictionaryId)).GetAt("Standard");
        }

        /// <summary>
        /// Like the MText bounds, this box ignores Rotation and hangs down and right from Position.
        /// </summary>
        public override Extents3d? Bounds =>
            new Extents3d(new Point3d(Position.X, Position.Y - Height, Position.Z), new Point3d(Position.X + Width, Position.Y, Position.Z));

        /// <summary>
        /// Only Position moves; Rotation and the row and column sizes are not changed by a rotating
        /// or scaling transform.
        /// </summary>
        public override void TransformBy(Matrix3d transform) => Position = Position.TransformBy(transform);

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (!TableStyle.IsNull) e.SetAttributeValue("style", TableStyle.Handle.ToString());
            e.SetAttributeValue("rotation", Rotation);
            e.Add(Xml.Point(Position));
            foreach (var c in columns) e.Add(new XElement("Column", new XAttribute("width", c.Width)));
            for (var r = 0; r < rows.Count; r++)
                e.Add(new XElement("Row", new XAttribute("style", rows[r].Style ?? ""), new XAttribute("height", rows[r].Height),
                    cells[r].Select(c =>
                    {
                        var x = new XElement("Cell", new XAttribute("text", c.TextString ?? ""), new XAttribute("textHeight", c.TextHeight), new XAttribute("state", c.State));
                        if (!c.TextStyleId.IsNull) x.SetAttributeValue("textStyle", c.TextStyleId.Handle.ToString());
                        return x;
                    })));
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            TableStyle = Ref(e, "style");
            Rotation = (double?)e.Attribute("rotation") ?? 0;
            Position = e.Element("P") == null ? Point3d.Origin : Xml.Point(e.Element("P"));
            columns.Clear(); rows.Clear(); cells.Clear();
            foreach (var c in e.Elements("Column")) columns.Add(new Column { Width = (double)c.Attribute("width") });
            foreach (var r in e.Elements("Row"))
            {
                rows.Add(new Row { Style = (string)r.Attribute("style"), Height = (double)r.Attribute("height") });
                cells.Add(r.Elements("Cell").Select(c => new Cell
                {
                    TextString = (string)c.Attribute("text"),
                    TextHeight = (double)c.Attribute("textHeight"),
                    State = (CellStates)Enum.Parse(typeof(CellStates), (string)c.Attribute("state")),
                    TextStyleId = Ref(c, "textStyle")
                }).ToList());
            }
        }
    }

    public sealed partial class Cell
    {
        internal Cell() { }
        public string TextString { get; set; } = "";
        public ObjectId TextStyleId { get; set; }
        public double TextHeight { get; set; }
        public CellStates State { get; set; }
    }

    public sealed partial class CellRange
    {
        private readonly Table table;
        internal CellRange(Table table) { this.table = table; }
        public Cell this[int row, int column] => table.CellAt(row, column);
        public void DeleteContent()
        {
            for (var r = 0; r < table.Rows.Count; r++)
                for (var c = 0; c < table.Columns.Count; c++) table.CellAt(r, c).TextString = "";
        }
    }

    public sealed partial class Row
    {
        internal Row() { }
        public string Style { get; set; } = "Data";
        public double Height { get; set; }
    }

    public sealed partial class Column
    {
        internal Column() { }
        public double Width { get; set; }
    }

    public sealed partial class RowsCollection
    {
        private readonly List<Row> rows;
        internal RowsCollection(List<Row> rows) { this.rows = rows; }
        public Row this[int index] => rows[index];
        public int Count => rows.Count;
    }

    public sealed partial class ColumnsCollection
    {
        private readonly List<Column> columns;
        internal ColumnsCollection(List<Column> columns) { this.columns = columns; }
        public Column this[int index] => columns[index];
        public int Count => columns.Count;
    }

    public partial class MLeaderStyle : DBObject
    {
        public string Name => Database?.GetObjectInternal(OwnerId) is DBDictionary d ? d.NameAt(ObjectId) : "";
        public ObjectId TextStyleId { get; set; }
        public double TextHeight { get; set; } = 2.5;
        public AnnotativeStates Annotative { get; set; }
        public double Scale { get; set; } = 1;

        internal override void OnAdded()
        {
            base.OnAdded();
            if (TextStyleId.IsNull) TextStyleId = ((TextStyleTable)Database.GetObjectInternal(Database.TextStyleTableId))["Standard"];
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (!TextStyleId.IsNull) e.SetAttributeValue("textStyle", TextStyleId.Handle.ToString());
            e.SetAttributeValue("textHeight", TextHeight);
            e.SetAttributeValue("annotative", Annotative);
            e.SetAttributeValue("scale", Scale);
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            TextStyleId = Ref(e, "textStyle");
            TextHeight = (double?)e.Attribute("textHeight") ?? 2.5;
            Annotative = (AnnotativeStates)Enum.Parse(typeof(AnnotativeStates), (string)e.Attribute("annotative") ?? "False");
            Scale = (double?)e.Attribute("scale") ?? 1;
        }
    }

    /// <summary>A table style: text style and height by row type ("Title", "Header", "Data").</summary>
    public partial class TableStyle : DBObject
    {
        private ObjectId textStyleId;
        private double textHeight = 2.5;

        public string Name => Database?.GetObjectInternal(OwnerId) is DBDictionary d ? d.NameAt(ObjectId) : "";

        /// <summary>
        /// The row type is ignored and every row gets one text style. An AutoCAD table style keeps
        /// a separate value for each row type.
        /// </summary>
        public ObjectId TextStyle(RowType rowType) => textStyleId;

        /// <summary>
        /// The argument is ignored, so title, header and data rows all get the same height.
        /// </summary>
        public double TextHeight(string rowType) => textHeight;

        internal override void OnAdded()
        {
            base.OnAdded();
            if (textStyleId.IsNull) textStyleId = ((TextStyleTable)Database.GetObjectInternal(Database.TextStyleTableId))["Standard"];
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (!textStyleId.IsNull) e.SetAttributeValue("textStyle", textStyleId.Handle.ToString());
            e.SetAttributeValue("textHeight", textHeight);
        }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            textStyleId = Ref(e, "textStyle");
            textHeight = (double?)e.Attribute("textHeight") ?? 2.5;
        }
    }
}

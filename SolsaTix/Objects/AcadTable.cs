/*
 * Wraps one AutoCAD Table entity behind the IAcadTable interface and reads or writes its position,
 * cell text, style, size and rotation, each access opening the table in its own committed
 * transaction. A table is either created through AutoCAD.CreateTable by the first constructor or
 * adopted from an existing id by the second. The Content setter and UpdateTable both resize the
 * grid, write cell text and widen columns by measuring each string with a temporary invisible
 * MText, which is erased before the layout is regenerated. UpdateTable also builds a title row and
 * a header row from an ITableStyle and can sort the data rows first.
 */
using Autodesk.AutoCAD.Geometry;
using FlexLicense;
using LorroRen;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using Autodesk.AutoCAD.DatabaseServices;

namespace SolsaTix.Objects
{
    /// <summary>
    /// The first constructor assigns both the inherited ObjectId and _tableId from the created
    /// table; the properties address the table through _tableId, while UpdateTable goes through
    /// ObjectId.
    /// </summary>
    public class AcadTable : DBObject, IAcadTable
    {
        /// <summary>
        /// Tells the caller whether there is a table present or not.
        /// </summary>
        public bool IsDrawn => _tableId != ObjectId.Null && !_tableId.IsNull && !_tableId.IsErased;

        /// <summary>
        /// Gets the handle value of the AutoCAD Table
        /// </summary>
        public long Handle => _tableId != ObjectId.Null ? _tableId.Handle.Value : 0;

        /// <summary>
        /// Gets and sets the insertion point of the AutoCAD Table
        /// </summary>
        public IPoint Location
        {
            get
            {
                // A NaN point tells callers no table is attached, since a real position can be any
                // finite coordinate, including the origin.
                IPoint retVal = new Point(double.NaN, double.NaN, double.NaN);

                if (_tableId != ObjectId.Null)
                {
                    // The opened Table is only usable inside the transaction lambda, so its
                    // coordinates are copied into a new Point before the lambda returns.
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (tr =>
                    {
                        var table = ((Table)tr.GetObject(_tableId, OpenMode.ForRead));
                        retVal = new Point(table.Position.X, table.Position.Y, table.Position.Z);
                    }));
                }

                return retVal;
            }
            set
            {
                if (value != null && _tableId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (tr =>
                    {
                        var table = ((Table)tr.GetObject(_tableId, OpenMode.ForRead));
                        // The table is opened for read and upgraded only for the position write;
                        // the commit at the end of UsingTransactionCommit makes the move persist.
                        table.UpgradeOpen();
                        // The cast requires the concrete Point type, which supplies AsPoint3d; any
                        // other IPoint implementation throws here.
                        Point point = (Point)value;
                        table.Position = point.AsPoint3d;
                        table.DowngradeOpen();
                    }));
                }
            }
        }

        /// <summary>
        /// Gets and sets the content of the AutoCAD Table
        /// </summary>
        public List<string[]> Content
        {
            get
            {
                List<string[]> retVal = new List<string[]>();
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (tr =>
                {
                    var table = ((Table)tr.GetObject(_tableId, OpenMode.ForRead));

                    if (table != null)
                    {
                        // Each row array is sized to the full column count, so a 3-row, 2-column
                        // table yields three arrays of length 2.
                        for (int row = 0; row < table.Rows.Count; row++)
                        {
                            string[] rowContent = new string[table.Columns.Count];
                            for (int col = 0; col < table.Columns.Count; col++)
                            {
                                rowContent[col] = table.Cells[row, col].TextString;
                            }
                            retVal.Add(rowContent);
                        }
                    }
                }));
                return retVal;
            }
            set
            {
                if (_tableId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (tr =>
                    {
                        // Model space is opened for write so that the measuring MText below can be
                        // appended to it.
                        BlockTableRecord btr = AutoCAD.ModelSpace(null, OpenMode.ForWrite);
                        var table = ((Table)tr.GetObject(_tableId, OpenMode.ForWrite));

                        int numberOfColumns = 0;
                        int numberOfRows = 0;

                        // The grid takes its size from the row count and the longest row: rows of
                        // lengths 2, 4 and 3 give a 3 x 4 table.
                        foreach (var item in value)
                        {
                            if (item.Length > numberOfColumns)
                            {
                                numberOfColumns = item.Length;
                            }
                            numberOfRows++;
                        }

                        // The table's own style is read only to supply the data-row text style,
                        // which is assigned to every written cell.
                        var tableStyle = AutoCAD.GetDBObject(table.TableStyle, OpenMode.ForRead) as TableStyle;

                        // SetSize runs before any cell is written, so every index used below lies
                        // inside the grid.
                        table.SetSize(numberOfRows, numberOfColumns);


                        // The helper MText is appended to model space and registered with the
                        // transaction so that it can measure each string; it stays invisible and
                        // is erased after the loop.
                        var mtStringWidth = new Autodesk.AutoCAD.DatabaseServices.MText();
                        mtStringWidth.SetDatabaseDefaults();
                        mtStringWidth.Location = new Point3d(0, 0, 0);
                        mtStringWidth.Contents = "";
                        mtStringWidth.Visible = false;
                        btr.AppendEntity(mtStringWidth);
                        tr.AddNewlyCreatedDBObject(mtStringWidth, true);

                        int rowIndex = 0;
                        foreach (var rowContent in value)
                        {
                            // Loops to this row's own length, so a row shorter than
                            // numberOfColumns leaves its trailing cells empty.
                            for (int colIndex = 0; colIndex < rowContent.Length; colIndex++)
                            {
                                table.Cells[rowIndex, colIndex].TextString = rowContent[colIndex].ToString();

                                mtStringWidth.Contents = rowContent[colIndex];

                                // Columns only ever grow. A string 10 units wide in an 8-unit
                                // column sets the width to 12 (10 × 1.2), and an empty string
                                // measures 0 and is skipped.
                                if (mtStringWidth.ActualWidth > 0 && table.Columns[colIndex].Width < mtStringWidth.ActualWidth)
                                {
                                    table.Columns[colIndex].Width = mtStringWidth.ActualWidth * 1.2;
                                }

                                // Resetting the contents keeps one cell's text from affecting the
                                // next measurement.
                                mtStringWidth.Contents = "";
                                table.Cells[rowIndex, colIndex].TextStyleId = tableStyle.TextStyle(RowType.DataRow);
                            }
                            rowIndex++;
                        }

                        // The helper is erased before GenerateLayout, so only the table remains,
                        // and its layout is recomputed from the new widths and texts.
                        mtStringWidth.Erase();
                        table.GenerateLayout();
                    }));
                }
            }
        }
        
        /// <summary>
        /// Gets the name of the Table Style that this table is using
        /// </summary>
        public string StyleName
        {
            get
            {
                // An empty name is returned when no table id is set.
                string retVal = "";
                if (_tableId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (tr =>
                    {
                        var table = ((Table)tr.GetObject(_tableId, OpenMode.ForRead));
                        retVal = table.TableStyleName;
                    }));
                }
                return retVal;
            }
        }

        /// <summary>
        /// Gets the handle value of the Table Style that this Table is referencing
        /// </summary>
        public long StyleHandle
        {
            get
            {
                long retVal = 0;

                if (_tableId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (tr =>
                    {
                        var table = ((Table)tr.GetObject(_tableId, OpenMode.ForRead));
                        retVal = (long)table.TableStyle.Handle.Value;
                    }));
                }

                return retVal;
            }
            set { }
        }

        /// <summary>
        /// Gets and sets the overall width of this table
        /// </summary>
        public double Width
        {
            get
            {
                // Width, Height and Rotation all report 0 when no table is attached.
                double retVal = 0;

                if (_tableId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (tr =>
                    {
                        var table = ((Table)tr.GetObject(_tableId, OpenMode.ForRead));
                        retVal = table.Width;
                    }));
                }

                return retVal;

            }
            set { }
        }

        /// <summary>
        /// Gets and sets the overall height of this table
        /// </summary>
        public double Height
        {
            get
            {
                double retVal = 0;

                if (_tableId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (tr =>
                    {
                        var table = ((Table)tr.GetObject(_tableId, OpenMode.ForRead));

                        retVal = table.Height;
                    }));
                }

                return retVal;

            }
            set { }
        }

        /// <summary>
        /// Gets and sets the table rotation
        /// </summary>
        public double Rotation
        {
            get
            {
                double retVal = 0;
                if (_tableId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (tr =>
                    {
                        var table = ((Table)tr.GetObject(_tableId, OpenMode.ForRead));

                        retVal = table.Rotation;
                    }));
                }
                return retVal;

            }
            set { }
        }



        /// <summary>
        /// Constructor for the AcadTable object
        /// </summary>
        /// <param name="insertionPoint">Insertion point of the AutoCAD table</param>
        /// <param name="content">Table content</param>
        /// <param name="styleName">Name of the AutoCAD Table Style</param>
        /// <param name="layerName">Name of the AutoCAD Layer that this entity should be placed on</param>
        /// <param name="textHeight">The height of the text used, used to generate default row height</param>
        /// <param name="useCurrentSpace">Write to current space or model</param>
        public AcadTable(IPoint insertionPoint, List<string[]> content, string styleName = "Standard", string layerName = "0", double textHeight = 0, bool useCurrentSpace = false)
        {
            // The `as` cast yields null for an IPoint that is not a Point, and point.AsPoint3d
            // then throws, so callers must pass Point.
            Point point = insertionPoint as Point;
            // A null or empty name falls back to "Standard", so passing "" behaves the same as
            // omitting the argument.
            if (string.IsNullOrEmpty(styleName)) styleName = "Standard";
            // With useCurrentSpace set, the table goes into the current paper space; otherwise it
            // goes into model space. In both cases the space is opened for read and handed to
            // CreateTable.
            var tableId = AutoCAD.CreateTable(point.AsPoint3d, content, AutoCAD.Styles.TableStyleId(styleName), layerName, textHeight,
                useCurrentSpace ? AutoCAD.CurrentPaperSpace(null, OpenMode.ForRead) : AutoCAD.ModelSpace(null, OpenMode.ForRead));

            // The returned id is stored in _tableId, in the inherited ObjectId and in a new XData,
            // so the properties, UpdateTable and the extended data all refer to the same table.
            _tableId = tableId;
            ObjectId = tableId;
            XData = new XData(tableId);
        }
        /// <summary>
        /// Constructor for using AcadTable that is already in the AutoCAD drawings
        /// </summary>
        /// <param name="tableId">ObjectId for that AutoCAD table</param>
        public AcadTable(ObjectId tableId) : base(tableId)
        {
            _tableId = tableId;
        }

        /// <summary>
        /// ObjectId.Null means no table. IsDrawn, Handle and every property accessor except the
        /// Content getter check for it before opening a transaction.
        /// </summary>
        private ObjectId _tableId = ObjectId.Null;

        /// <summary>
        /// Writes the content to the AutoCAD database
        /// </summary>
        /// <param name="content">Rows of the table data</param>
        /// <param name="tableStyle">Style describing title, columns and sorting</param>
        /// <returns>true/false</returns>
        public bool UpdateTable(List<string[]> content, LorroRen.Interfaces.Styles.ITableStyle tableStyle)
        {
            // This stays false when ObjectId is null. Otherwise it ends up true only if every data
            // row was written without an exception.
            bool retVal = false;

            if (ObjectId != ObjectId.Null)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, (tr =>
                {
                    var table = ((Table)tr.GetObject(ObjectId, OpenMode.ForWrite));

                    if (table != null)
                    {
                        int numberOfCol = tableStyle.Columns.Count;
                        // Row 0 holds the title, row 1 the column headers and rows 2 onward the
                        // data, so 5 content rows give 7 table rows; the column count comes from
                        // the style, not from the content.
                        int numberOfRows = content.Count + 2; //add 2 rows for title and header

                        //sort table content
                        if (tableStyle.SortDataByColumnNumber != 0)
                        {
                            // SortDataByColumnNumber is a 1-based column number whose sign sets
                            // the direction. A value of 2 sorts ascending on each row's second
                            // entry, -2 sorts the same way and then reverses into descending
                            // order, and 0 leaves the order unchanged. The caller's list is
                            // reordered in place.
                            int sortKey = Math.Abs(tableStyle.SortDataByColumnNumber);
                            // string.Compare orders the values as text, so "10" sorts before "9".
                            content.Sort((a, b) => string.Compare(a[sortKey - 1], b[sortKey - 1]));
                            if (tableStyle.SortDataByColumnNumber < 0)
                            {
                                content.Reverse();
                            }
                        }

                        //assign the table style and update content
                        var tableStyleId = AutoCAD.Styles.TableStyleId(tableStyle.AcadTableStyleName);
                        //try to set it to our table's style
                        if (tableStyleId != ObjectId.Null) table.TableStyle = tableStyleId;

                        // Text heights and text styles come from the named style when it exists;
                        // otherwise they come from the style the table already uses.
                        TableStyle acadTableStyle = null;
                        if (!tableStyleId.IsNull)
                        {
                            acadTableStyle = tableStyleId.GetObject(OpenMode.ForRead) as TableStyle;
                        }
                        else
                        {
                            acadTableStyle = tr.GetObject(table.TableStyle, OpenMode.ForRead) as TableStyle;
                        }

                        var mtStringWidth = new Autodesk.AutoCAD.DatabaseServices.MText();
                        mtStringWidth.SetDatabaseDefaults();
                        mtStringWidth.Location = new Point3d(0, 0, 0);
                        mtStringWidth.Contents = "";
                        // When the named style is not found, the table's current style supplies
                        // the text height.
                        mtStringWidth.TextHeight = acadTableStyle.TextHeight("Data");
                        mtStringWidth.Visible = false;
                        // Here the measuring MText goes into the current space, not into model
                        // space as in the Content setter.
                        AutoCAD.CurrentSpace(AutoCAD.Active.Database, OpenMode.ForWrite).AppendEntity(mtStringWidth);
                        tr.AddNewlyCreatedDBObject(mtStringWidth, true);

                        // Clearing the contents before resizing ensures that no earlier text
                        // survives in the cells that SetSize keeps.
                        table.Cells.DeleteContent();
                        table.SetSize(numberOfRows, numberOfCol);

                        try
                        {
                            // The title fills only cell (0,0). Any failure here is written to the
                            // console and the update continues.
                            table.Cells[0, 0].TextString = tableStyle.TableHeader;
                            table.Rows[0].Style = "Title";
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }

                        try
                        {
                            try
                            {
                                // This assignment can fail when the style has no "Header" cell
                                // style; the failure is logged, and the header texts are still
                                // written.
                                table.Rows[1].Style = "Header";
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                            }

                            for (int col = 0; col < numberOfCol; col++)
                            {

                                table.Cells[1, col].TextString = tableStyle.Columns[col].HeaderText;
                                mtStringWidth.Contents = tableStyle.Columns[col].HeaderText;
                                mtStringWidth.Height = (double)acadTableStyle.TextHeight("Header");
                                // Only auto-width columns, whose style ColumnWidth is 0, are
                                // touched here: their width is set to exactly 1.2 × the measured
                                // header text, and the data rows can then only widen them. Columns
                                // with a fixed width keep the width they already have.
                                if (tableStyle.Columns[col].ColumnWidth == 0)
                                {
                                    if (tableStyle.Columns[col].ColumnWidth != 0)
                                    {
                                        if (table.Columns[col].Width < tableStyle.Columns[col].ColumnWidth)
                                        {
                                            table.Columns[col].Width = (double)tableStyle.Columns[col].ColumnWidth;
                                        }
                                    }
                                    else
                                    {
                                        if (table.Columns[col].Width != mtStringWidth.ActualWidth * 1.2)
                                        {
                                            table.Columns[col].Width = mtStringWidth.ActualWidth * 1.2;
                                        }
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }

                        // An exception in the data loop abandons the remaining rows and makes the
                        // method return false. The layout is still regenerated and the transaction
                        // committed, so the partly filled table stays in the drawing.
                        bool contentWritten = true;
                        try
                        {
                            //content

                            for (int row = 2; row < numberOfRows; row++)
                            {
                                try
                                {
                                    // A missing "Data" cell style is ignored silently.
                                    table.Rows[row].Style = "Data";
                                }
                                catch (Exception)
                                {
                                }
                                for (int col = 0; col < numberOfCol; col++)
                                {
                                    // Clearing the state lets the write succeed on cells that an
                                    // earlier UpdateTable left ContentLocked; the lock is set
                                    // again after the write.
                                    table.Cells[row, col].State = CellStates.None;
                                    // Each content row needs at least as many entries as the style
                                    // has columns, or this throws, the remaining rows are
                                    // skipped by the catch and the update returns false.
                                    table.Cells[row, col].TextString = content[row - 2][col].ToString();

                                    mtStringWidth.Contents = content[row - 2][col];

                                    // Auto-width columns grow to 1.2 × the widest data string, so
                                    // a string measuring 15 gives a width of 18. Fixed-width
                                    // columns are left unchanged.
                                    if (tableStyle.Columns[col].ColumnWidth == 0)
                                    {
                                        if (mtStringWidth.ActualWidth > 0 && table.Columns[col].Width < mtStringWidth.ActualWidth * 1.2)
                                        {
                                            table.Columns[col].Width = mtStringWidth.ActualWidth * 1.2;
                                        }
                                    }

                                    mtStringWidth.Contents = "";
                                    // The data text style is applied only when the named style was
                                    // found; otherwise each cell keeps its existing text style.
                                    if (!tableStyleId.IsNull)
                                    {
                                        table.Cells[row, col].TextStyleId = acadTableStyle.TextStyle(RowType.DataRow);
                                    }
                                    table.Cells[row, col].State = CellStates.ContentLocked;
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                            contentWritten = false;
                        }

                        mtStringWidth.Erase();
                        table.GenerateLayout();
                        // After GenerateLayout, RecomputeTableBlock(true) makes the table's
                        // graphics reflect the new layout.
                        table.RecomputeTableBlock(true);

                        retVal = contentWritten;
                    }
                }));
            }
            return retVal;
        }
    }
}

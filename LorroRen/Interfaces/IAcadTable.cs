using System.Collections.Generic;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// An Acad table
    /// </summary>
    public interface IAcadTable : IEntity
    {
        /// <summary>
        /// The lower left point of the table
        /// </summary>
        IPoint Location { get; set; }

        /// <summary>
        /// The style name of this table
        /// </summary>
        string StyleName { get; }

        /// <summary>
        /// The handle to the style attached to this table.
        /// Sets/Gets the active table style of the table.
        /// Changes the style of the table, and the properties of the table change to match the new style.
        /// Resets the style of all cells to Data.
        /// Changes the row height of all cells to the default height for the new style.
        /// A cell may have a custom text height; use the TextHeight property to reset the text height of a cell.
        /// 
        /// @TableStyleOverrides(11344.10) 
        /// </summary>
        long StyleHandle { get; set; }

        /// <summary>
        /// Gets/Sets the width of the table
        /// </summary>
        double Width { get; set; }

        /// <summary>
        /// Gets/Sets the height of the table
        /// </summary>
        double Height { get; set; }

        /// <summary>
        /// Gets/Sets the rotation of the style.  
        /// Specify as radians
        /// </summary>
        double Rotation { get; set; }

        /// <summary>
        /// !!! UNDERSTAND THAT THIS ADDS ROWS AUTOMATICALLY WITHOUT ERROR.  JUST BE SURE YOU ARE SENDING THE CORRECT AMOUNT OF CELLS IN EACH ROW !!!
        /// Updates the table to contain the supplied rowData as text.
        /// </summary>
        /// <param name="rowData"></param>
        /// <param name="tableStyle"></param>
        /// <returns></returns>
         bool UpdateTable(List<string[]> rowData, Styles.ITableStyle tableStyle);
    }
}

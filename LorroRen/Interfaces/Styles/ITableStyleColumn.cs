/*
 * One table column: its order, its width, its header text, its cell text, and an InvalidText
 * string.
 */
namespace LorroRen.Interfaces.Styles
{
    public interface ITableStyleColumn
    {
        #region Properties

        int ColumnOrder { get; set; }

        int ColumnWidth { get; set; }

        string ColumnText { get; set; }

        string HeaderText { get; set; }

        string InvalidText { get; set; }

        #endregion
    }
}

/*
 * A cloneable table style definition: an Acad table style name and layer, a header, columns, a
 * sort column number, text wrapping, and lists of properties and expressions.
 */
using System.Collections.Generic;

using LorroRen.Interfaces.Labels;

namespace LorroRen.Interfaces.Styles
{
    public interface ITableStyle : IStyle, System.ICloneable
    {
        #region Properties

        string Description { get; set; }

        string AcadTableStyleName { get; set; }

        string AcadTableLayerName { get; set; }

        bool WrapTextInColumns { get; set; }

        int SortDataByColumnNumber { get; set; }

        IList<ITableStyleColumn> Columns { get; set; }

        string TableHeader { get; set; }

        IList<IProperty> Properties { get; set; }

        IList<IExpression> Expressions { get; set; }

        #endregion
    }
}

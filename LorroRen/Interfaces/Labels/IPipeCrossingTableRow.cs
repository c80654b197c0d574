/*
 * Pairs one crossing label with a list of column styles and exposes the row's text as a string
 * array.
 */
using System.Collections.Generic;
using LorroRen.Interfaces.Styles;

namespace LorroRen.Interfaces.Labels
{
    public interface IPipeCrossingTableRow
    {
        IPipeCrossingLabel CrossingLabel { get; }
        IList<ITableStyleColumn> ColumnStyles { get; set; }
        string[] Output { get; }

    }
}

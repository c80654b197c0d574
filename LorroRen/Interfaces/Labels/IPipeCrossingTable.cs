/*
 * Builds and refreshes a drawing table that lists pipe crossing labels, formatted by a table style
 * and placed at an insertion point.
 */
using System.Collections.Generic;
using LorroRen.Interfaces.Styles;

namespace LorroRen.Interfaces.Labels
{
    public interface IPipeCrossingTable
    {
        ITableStyle TableStyle { get; set; }
        IList<IPipeCrossingLabel> CrossingLabels { get; set; }
        IPoint InsertionPoint { get; }
        void ConvertTableToStyle();
        bool CreateTable();
        bool UpdateTable();
    }
}

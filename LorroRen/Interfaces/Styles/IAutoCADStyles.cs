/*
 * Exposes table styles as objects, and the names of table, text, multileader and dimension styles
 * as string lists.
 */
using System.Collections.Generic;

namespace LorroRen.Interfaces.Styles
{
    public interface IAutoCADStyles
    {
        #region Properties

        List<IAcadTableStyle> TableStyles { get; }

        List<string> TableStyleNames { get; }

        List<string> TextStyleNames { get; }

        List<string> MLeaderStyleNames { get; }

        List<string> DimensionStyleNames { get; }

        #endregion
    }
}

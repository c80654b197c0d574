/*
 * A style placed in a tree, with one parent and a list of child styles.
 */
using System.Collections.Generic;

namespace LorroRen.Interfaces.Styles
{
    public interface INestableStyle : IStyle
    {
        #region Properties

        IStyle Parent { get; }
        List<IStyle> Children { get; }

        #endregion
    }
}

using LorroRen.Interfaces.Collections;
using System;
namespace LorroRen.Interfaces.Labels
{
    /// <summary>
    /// Defines an expression that can be used in a label.
    /// </summary>
    public interface IExpression : ICollectible, ICloneable
    {
        /// <summary>
        /// Determines the type of value for the expression result.
        /// </summary>
        int FormatResultAs { get; set; }
        /// <summary>
        /// The expression string that is processed to result in a string value.
        /// </summary>
        string ExpressionString { get; set; }
        /// <summary>
        /// Returns the expression as a property object.
        /// </summary>
        IProperty AsProperty();
    }
}

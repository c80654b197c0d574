using Autodesk.AutoCAD.DatabaseServices;
using SolsaTix.Classes;
//: namespaces


namespace SolsaTix.Objects
{
    #region Enumerator ExportProfileViewToDxfMode
    /// <summary>
    /// The Export Mode to formulate Profile DXFs
    /// </summary>
    public enum ExportProfileViewToDxfMode
    {
        /// <summary>
        /// Values start at 1, so a default-initialised field of this type, which is 0, matches no
        /// named mode.
        /// </summary>
        All = 1,
        Selection = 2,
        /// <summary>
        /// The numbers are explicit, so stored or passed integer values keep their meaning if
        /// members are reordered.
        /// </summary>
        Boundary = 3
    };
    #endregion
}

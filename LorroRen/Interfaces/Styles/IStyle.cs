/*
 * Base style contract: a read-only numeric ID and a settable name.
 */
namespace LorroRen.Interfaces.Styles
{
    public interface IStyle
    {
        #region Properties

        long ID { get; }
        string Name { get; set; }

        #endregion
    }
}

using System.Collections.Generic;

namespace LorroRen.Interfaces.Services
{
    /// <summary>
    /// Renames parts while keeping names unique. NameToOwnerId maps each name to the id of the part
    /// that owns it.
    /// </summary>
    public interface IRenameService
    {
        #region Properties

        List<object> ConflictComponents { get; }
        bool HasConflicts { get; }

        List<IPart> SelectedEntities { get; set; }
        Dictionary<string, string> NameToOwnerId { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Validates whether <paramref name="name"/> is allowed to be part name,
        /// cannot be duplicate nor have invalid characters
        /// </summary>
        /// <param name="name">Name of part</param>
        /// <param name="itemIdToExclude">Database id of part to exclude in comparison</param>
        /// <returns></returns>
        bool NameIsValid(string name, string itemIdToExclude = null);

        /// <summary>
        /// Asynchronous, so callers must await it before reading HasConflicts or
        /// ConflictComponents.
        /// </summary>
        System.Threading.Tasks.Task RenameAsync(string objectId, string newName);

        void ProcessSelection();

        System.Threading.Tasks.Task ReprocessComponentAsync(string componentId);

        /// <summary>
        /// Writes the pending name changes to the parts.
        /// </summary>
        void ApplyNameChanges();

        #endregion
    }
}

/*
 * Reads docs-drive metadata for local paths through the Desktop Connector API. Each public lookup
 * first checks IsFileInDrives, opens a wrapper from getDesktopConnectorWrapper inside a using
 * block, resolves a FileItem, and reads named properties such as ForgeItemId, ForgeProjectId,
 * ForgeHubId and ForgeParentId. All exceptions are swallowed. Paths outside the drives and failed
 * lookups give empty strings, the protected helpers give "unknown" when their own lookup throws,
 * and ref-parameter methods leave their arguments as passed or partly filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using Autodesk.DesktopConnector.API;

namespace DesktopConnectorInterop
{
    public class DocsDrive : DesktopConnectorDrive
    {
        /// <summary>
        /// Builds a new DesktopConnectorApiWrapper for each wrapper request and marks the drive as
        /// BIMDocs.
        /// </summary>
        public DocsDrive()
            : base(() => new DesktopConnectorApiWrapper())
        {
            DriveType = DriveType.BIMDocs;
        }

        /// <summary>
        /// Leaves DriveType as the base constructor set it.
        /// </summary>
        public DocsDrive(Autodesk.DesktopConnector.API.Drive drive)
            : base(drive)
        {
        }

        public DocsDrive(DesktopConnectorWrapperDelegate wrapperDelegate)
            : base(wrapperDelegate)
        {
            DriveType = DriveType.BIMDocs;
        }



        /// <summary>
        /// Null until the first successful fetch. A failed fetch leaves it null, so the next read
        /// tries again.
        /// </summary>
        private List<PropertyDefinition> _propertyDefs = null;
        protected List<PropertyDefinition> PropertyDefinitions
        {
            get
            {
                if (_propertyDefs == null)
                {
                    // Creates its wrapper directly rather than through getDesktopConnectorWrapper.
                    using (var dcWrapper = new DesktopConnectorApiWrapper())
                    {
                        try
                        {
                            _propertyDefs = dcWrapper.GetPropertyDefinitions(DriveType);
                        }
                        catch (Exception) { }
                    }
                }

                return _propertyDefs;

            }
        }

        protected override void AddWaypointFileAttribute(CollaborationUtils.AdpWaypoint waypoint, DesktopConnectorApiWrapper wrapper, FileItem fileItem, string filePath)
        {
            waypoint.addAttribute<string>(CollaborationUtils.WaypointAttributes.ProjectId, GetProjectId(wrapper, fileItem, filePath));
        }

        /// <summary>
        /// Walks up from the path to the first ancestor that is on the server and returns that
        /// folder's ForgeProjectId. For an existing file X:\H\P\F\a.dwg, folderPath becomes
        /// X:\H\P\F, and the first lookup is made on X:\H\P. Each loop pass moves folderPath up one
        /// level and looks up that level's parent. A missing property gives an empty string. Any
        /// exception, such as a null item or reaching the root, gives "unknown".
        /// </summary>
        protected virtual string GetProjectId(DesktopConnectorApiWrapper wrapper, FileItem fileItem, string filePath)
        {
            Func<DesktopConnectorApiWrapper, Item, string> getDCOnlineProperty = delegate (DesktopConnectorApiWrapper dcWrapper, Item dcItem)
            {
                // Reads only the single requested property. When none comes back, FirstOrDefault
                // gives null, which becomes an empty string.
                var properties = dcWrapper.GetProperties(new ItemId[] { dcItem.Id }, new string[] { "ForgeProjectId" }, false);
                var value = properties.FirstOrDefault();
                if (value == null)
                    return string.Empty;

                return (string)(value.Value);
            };
            string projectId = "unknown";
            try
            {
                var folderPath = string.Empty;
                if(File.Exists(filePath))
                {
                    folderPath = Path.GetDirectoryName(filePath);
                }
                else
                {
                    folderPath = filePath;
                }
                FileItem folderItem = GetFileItemByPath(wrapper, Path.GetDirectoryName(folderPath), false);
                while (!folderItem.IsOnServer)
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(folderPath);
                    folderPath = dirInfo.Parent.FullName;
                    folderItem = GetFileItemByPath(wrapper, Path.GetDirectoryName(folderPath), false);
                }
                // The project id is read from the folder found by the loop.
                return getDCOnlineProperty(wrapper, folderItem.Item);
            }
            catch (Exception) {}

            return projectId;
        }

        /// <summary>
        /// Returns an empty string when the path is outside the drives or the lookup throws.
        /// Otherwise it returns whatever the protected overload gives, which may be "unknown".
        /// </summary>
        public string GetProjectId(string filePath)
        {
            // We cannot get docs info from a path if path not in docs drive
            if (false == DesktopConnectorDrive.IsFileInDrives(filePath))
                return string.Empty;

            string projectId = string.Empty;
            using (var dcWrapper = getDesktopConnectorWrapper())
            {
                try
                {
                    FileItem fileItem = GetFileItemByPath(dcWrapper, filePath, false);
                    if (fileItem == null)
                    {
                        // Throwing inside the try only jumps to the catch, so the empty default is
                        // returned.
                        throw new InvalidPathException();
                    }
                    projectId = GetProjectId(dcWrapper, fileItem, filePath);
                }
                catch (Exception) {}
            }

            return projectId;
        }
        /// <summary>
        /// Returns ForgeItemId for items on the server, or an empty string if that property is
        /// absent. Items not on the server, and any exception, give "unknown".
        /// </summary>
        protected virtual string GetDCItemId(DesktopConnectorApiWrapper wrapper, FileItem fileItem)
        {
            string dcOnlineItemId = "unknown";
            try
            {
                if (fileItem.IsOnServer)
                {
                    var properties = wrapper.GetProperties(new ItemId[] { fileItem.Item.Id }, new string[] { "ForgeItemId" }, false);
                    var value = properties.FirstOrDefault();
                    return value != null ? (string)(value.Value) : string.Empty;
                }

            }
            catch (Exception) {}

            return dcOnlineItemId;
        }

        public string GetDCItemId(string filePath)
        {
            // We cannot get item info from a path if path not in Drives
            if (false == IsFileInDrives(filePath))
                return string.Empty;

            string itemId = string.Empty;
            using (var dcWrapper = getDesktopConnectorWrapper())
            {
                try
                {
                    FileItem fileItem = GetFileItemByPath(dcWrapper, filePath, false);
                    if (fileItem == null)
                    {
                        throw new InvalidPathException();
                    }
                    itemId = GetDCItemId(dcWrapper, fileItem);
                }
                catch (Exception) {}
            }

            return itemId;
        }

        /// <summary>
        /// The relative path is taken straight from the item, whether or not the item is on the
        /// server.
        /// </summary>
        public string GetDCItemRelativePath(string filePath)
        {
            // We cannot get item info from a path if path not in drives
            if (false == IsFileInDrives(filePath))
                return string.Empty;

            string itemRelativePath = string.Empty;
            using (var dcWrapper = getDesktopConnectorWrapper())
            {
                try
                {
                    FileItem fileItem = GetFileItemByPath(dcWrapper, filePath, false);
                    if (fileItem == null)
                    {
                        throw new InvalidPathException();
                    }
                    itemRelativePath = fileItem.RelativePath;
                }
                catch (Exception) { }
            }

            return itemRelativePath;
        }

        /// <summary>
        /// Account and project ids come from ForgeHubId and ForgeProjectId. The names are the first
        /// two segments of the hub property's RelativePath, so "Hub\Proj\Docs" gives accountName
        /// "Hub" and projectName "Proj". If a step throws, arguments already assigned keep their
        /// new values and the rest stay as passed.
        /// </summary>
        public void GetAgentDomain(string filePath, ref string accountId, ref string accountName, ref string projectId, ref string projectName)
        {
            // We cannot get docs info from a path if path not in docs drive
            if (false == DesktopConnectorDrive.IsFileInDrives(filePath))
                return;

            using (var dcWrapper = getDesktopConnectorWrapper())
            {
                try
                {
                    FileItem fileItem = GetFileItemByPath(dcWrapper, filePath, false);
                    if (fileItem == null)
                    {
                        throw new InvalidPathException();
                    }
                    // FileItem.Id returns Item.Id, so this is the same id that the item-id lookups
                    // use.
                    var accountIdProperty = dcWrapper.GetProperties(new ItemId[] { fileItem.Id }, new string[] { "ForgeHubId" }, false).FirstOrDefault();
                    var projectIdProperty = dcWrapper.GetProperties(new ItemId[] { fileItem.Id }, new string[] { "ForgeProjectId" }, false).FirstOrDefault();
                    accountId = accountIdProperty.Value.ToString();
                    projectId = projectIdProperty.Value.ToString();

                    var domainPath = accountIdProperty.RelativePath.Split(Path.DirectorySeparatorChar);
                    accountName = domainPath[0];
                    projectName = domainPath[1];

                } catch (Exception) {
                }
            }
        }

        public void GetDocsInfo(string filePath, ref string fileName, ref string relativeFilePath, ref string fileId, ref string folderId, ref string folderPath, ref string folderDepth,
            ref string projectId, ref string projectName, ref string accountId, ref string accountName)
        {
            // We cannot get docs info from a path if path not in docs drive
            if (false == DesktopConnectorDrive.IsFileInDrives(filePath))
                return;

            using (var dcWrapper = getDesktopConnectorWrapper())
            {
                try
                {
                    // Only items on the server fill any of the ref arguments; for any other item
                    // they all stay as passed.
                    FileItem fileItem = GetFileItemByPath(dcWrapper, filePath, true);
                    if (fileItem == null)
                    {
                        throw new InvalidPathException();
                    }

                    if (fileItem.IsOnServer)
                    {
                        fileName = fileItem.Name;
                        relativeFilePath = fileItem.RelativePath;

                        var itemProperty = dcWrapper.GetProperties(new ItemId[] { fileItem.Item.Id }, new string[] { "ForgeItemId" }, true).FirstOrDefault();
                        fileId = itemProperty != null ? (string)(itemProperty.Value) : string.Empty;
                        itemProperty = dcWrapper.GetProperties(new ItemId[] { fileItem.Item.Id }, new string[] { "ForgeParentId" }, true).FirstOrDefault();
                        folderId = itemProperty != null ? (string)(itemProperty.Value) : string.Empty;
                        // For a relative path of Hub\Proj\Sub\a.dwg, folderPath is Hub\Proj\Sub.
                        folderPath = Path.GetDirectoryName(relativeFilePath);
                        // The count includes the file name, so Hub\Proj\Sub\a.dwg gives "4".
                        folderDepth = relativeFilePath.Split(Path.DirectorySeparatorChar).Length.ToString();

                        var accountIdProperty = dcWrapper.GetProperties(new ItemId[] { fileItem.Id }, new string[] { "ForgeHubId" }, true).FirstOrDefault();
                        var projectIdProperty = dcWrapper.GetProperties(new ItemId[] { fileItem.Id }, new string[] { "ForgeProjectId" }, true).FirstOrDefault();
                        accountId = accountIdProperty.Value.ToString();
                        projectId = projectIdProperty.Value.ToString();

                        var domainPath = accountIdProperty.RelativePath.Split(Path.DirectorySeparatorChar);
                        accountName = domainPath[0];
                        projectName = domainPath[1];
                    }
                }
                catch (Exception)
                {
                }
            }

        }
    }
}

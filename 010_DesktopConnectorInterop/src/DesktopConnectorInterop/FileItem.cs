/*
 * Wraps a connector Item and forwards its name, id, server, folder and path properties. The
 * properties are virtual, so a subclass can supply values without an Item. With the parameterless
 * constructor, Item stays null and the base getters throw unless they are overridden.
 */
using Autodesk.DesktopConnector.API;

namespace DesktopConnectorInterop
{
    public class FileItem
    {
        public FileItem()
        {

        }

        public FileItem(Autodesk.DesktopConnector.API.Item item)
        {
            Item = item;
        }

        public Item Item { get; private set; }

        public virtual string Name
        {
            get { return Item.Name; }
        }

        public virtual ItemId Id
        {
            get { return Item.Id; }
        }

        public virtual bool IsOnServer
        {
            get { return Item.IsOnServer; }
        }

        public virtual bool IsFolder
        {
            get { return Item.IsFolder; }
        }

        public virtual string RelativePath
        {
            get { return Item.RelativePath; }
        }

        public virtual string WorkspacePath
        {
            get { return Item.WorkspacePath; }
        }
    }
}

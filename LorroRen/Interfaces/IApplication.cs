using MELMEVEX_AppCoreResources.Core;
using LorroRen.Interfaces.Labels;
using System.Collections.Generic;
using System.Xml;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// Application services shared with add-in code. GetSettings returns object, so callers must
    /// cast the result to their own settings type.
    /// </summary>
    public interface IApplication
    {
        /// <summary>
        /// this is assuming that you are using an AppCommon from MELMEVEX Core Resources.  
        /// You can always override this no matter what appData type you are dealing with
        /// </summary>
        AppCommon AppCommon { get; }

        /// <summary>
        /// Gets or sets the path to the settings file
        /// </summary>
        string SettingsFileName { get; set; }

        /// <summary>
        /// Gets the appData object 
        /// </summary>
        FlexLicense.FlexAppData AppData { get; }

        /// <summary>
        /// Gets the local application with the filename merged.
        /// </summary>
        /// <param name="folderName"></param>
        /// <param name="appFileName"></param>
        /// <returns></returns>
        string GetAppPath(string folderName, string appFileName);

        /// <summary>
        /// The name InvalidateSettingsCache suggests settings are cached. Whether ReadSettingsFile
        /// forces a fresh read depends on the implementing class.
        /// </summary>
        object GetSettings(bool ReadSettingsFile = false, string filename = "");

        void InvalidateSettingsCache();

        /// <summary>
        /// Gets the logger.
        /// </summary>
        ILogger Logger { get; }

        void ImportExpressionsFromXml(XmlReader reader, string styleKey);

        List<IExpression> GetExpressionsForLabel(string styleKey);

        List<IProperty> GetPropertiesForLabel(string styleKey);

        /// <summary>
        /// Opens a Civil 3D Drawing using the ObjectFactory class
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        IDrawing OpenDrawing(string path);

        IObjectFactory ObjectFactory { get; }

        string AssemblyDirectory { get; }

        IDataExchange DataExchanger { get; }
    }
}

using FlexLicense;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// This is the context class for the application that contains objects that need to be accessible by the whole application.
    /// It is mostly used to pass information about the application harness to other parts of an application like the aecc programs or
    /// a library.
    /// </summary>
    public interface IAppContext
    {
        /// <summary>
        /// Gets the feature name that is used in the flexera lic.dat file
        /// </summary>
        string FeatureName { get; }

        /// <summary>
        /// Gets the FlexApp Program class
        /// </summary>
        FlexAppProgram FlexAppProgram { get; }

        /// <summary>
        /// Gets the App Data Class
        /// </summary>
        FlexAppData AppData { get; }

        /// <summary>
        /// Gets the path to the App Working Folder located on the local machine, typically found in the AppData setting in windows.
        /// </summary>
        string ApplicationDataPath { get; }

        /// <summary>
        /// Gets the IApplication class from LorroRen
        /// </summary>
        IApplication Application { get; }

        /// <summary>
        /// Gets the context logger that can be passed around to any part of the app who needs to log debug and error information.
        /// </summary>
        ILogger Logger { get; set; }
    }
}

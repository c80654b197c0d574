using System;
using MELMEVEX_AppCoreResources.Core;

namespace MELMEVEX_AppCoreResources.AdskVersionControl
{
    /// <summary>
    /// The host release a product runs in.
    /// </summary>
    public class AdskVersionControl
    {
        public SoftwareDefinition Software { get; }

        /// <summary>
        /// The running host: its install folder and release number.
        /// </summary>
        public AdskVersion CurrentVersionOpened { get; }

        public AdskVersionControl(SoftwareDefinition software)
        {
            Software = software;

            Version hostVersion = global::Autodesk.AutoCAD.ApplicationServices.Core.Application.Version;
            CurrentVersionOpened = new AdskVersion
            {
                path = AppDomain.CurrentDomain.BaseDirectory,
                rVersionInt = hostVersion != null ? hostVersion.Major : 0
            };
        }
    }

    /// <summary>
    /// A host release: the folder it is installed in and its release number (the major part of
    /// the host's version).
    /// </summary>
    public class AdskVersion
    {
        public string path;
        public int rVersionInt;
    }
}

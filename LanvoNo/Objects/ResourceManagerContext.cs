/*
 * Bundles a resource manager with the assembly that owns the resources, and derives the WPF pack
 * URI prefix for that assembly's Resources folder. RibbonImageProvider builds its image URIs from
 * that prefix.
 */
using System;
using System.Reflection;
using System.Resources;

namespace LanvoNo.Objects
{

    public class ResourceManagerContext
    {
        public ResourceManager ResourceManager { get; }
        public Assembly ResourceAssembly { get; }
        public string ProjectName { get; }
        public string PackUriResourceBase { get; }

        public ResourceManagerContext(ResourceManager resourceManager, Assembly resourceAssembly)
        {
            if (resourceManager == null) throw new ArgumentNullException(nameof(resourceManager));
            if (resourceAssembly == null) throw new ArgumentNullException(nameof(resourceAssembly));

            ResourceManager = resourceManager;
            ResourceAssembly = resourceAssembly;
            ProjectName = resourceAssembly.GetName().Name;
            PackUriResourceBase = BuildPackUri(ProjectName);
        }

        private static string BuildPackUri(string projectName)
        {
            return "pack://application:,,,/" + projectName + ";component/Resources/";
        }
    }

}

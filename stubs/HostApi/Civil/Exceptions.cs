// Stand-in of the CAD host's managed API (civil exceptions): only the members the plug-in calls.
using System;

namespace Autodesk.Civil
{
    /// <summary>Thrown when a location is not on the entity (outside a surface, off an alignment).</summary>
    public partial class PointNotOnEntityException : ArgumentException
    {
        public PointNotOnEntityException(string message) : base(message) { }
    }
}

// Stand-in of the CAD host's managed API (selection sets and selection filters): only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>The objects a selection prompt returned.</summary>
    public partial class SelectionSet
    {
        private readonly List<ObjectId> ids;

        internal SelectionSet(IEnumerable<ObjectId> ids) { this.ids = ids.ToList(); }

        public int Count => ids.Count;
        public ObjectId[] GetObjectIds() => ids.ToArray();
    }

    /// <summary>
    /// Keeps the entities that match a list of DXF conditions: group 0 is the entity's DXF type name
    /// (several names separated by commas), group -4 brackets conditions in
    /// "&lt;OR" … "OR&gt;", "&lt;AND" … "AND&gt;" or "&lt;NOT" … "NOT&gt;"; conditions side by side must all hold.
    /// </summary>
    public sealed partial class SelectionFilter
    {
        private readonly TypedValue[] values;

        public SelectionFilter(TypedValue[] value) { values = value ?? new TypedValue[0]; }

        internal bool Matches(Entity entity)
        {
            int index = 0;
            var result = MatchAll(entity, ref index, null);
            if (index != values.Length) throw new ArgumentException("Unbalanced selection filter.");
            return result;
        }

        // Reads conditions until the closing operator (or the end) and combines them: AND unless the group is OR.
        private bool MatchAll(Entity entity, ref int index, string group)
        {
            var results = new List<bool>();
            while (index < values.Length)
            {
                var tv = values[index++];
                if (tv.TypeCode == (int)DxfCode.Operator)
                {
                    var op = Convert.ToString(tv.Value).Trim().ToUpperInvariant();
                    if (op.StartsWith("<"))
                    {
                        var name = op.Substring(1);
                        var inner = MatchAll(entity, ref index, name);
                        results.Add(name == "NOT" ? !inner : inner);
                        continue;
                    }
                    if (op.EndsWith(">") && op.Substring(0, op.Length - 1) == group)
                        break;
                    throw new ArgumentException("Unbalanced selection filter.");
                }
                results.Add(MatchValue(entity, tv));
            }
            return group == "OR" ? results.Any(r => r) : results.All(r => r);
        }

        private static bool MatchValue(Entity entity, TypedValue tv)
        {
            if (tv.TypeCode == (int)DxfCode.Start)
                return Convert.ToString(tv.Value).Split(',').Any(name => DxfNameMatches(entity.GetType(), name.Trim()));
            throw new ArgumentException("Selection filter group " + tv.TypeCode + " is not read here.");
        }

        // DXF type names that do not follow from the class name.
        private static readonly Dictionary<string, string> dxfNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "MULTILEADER", "MLeader" },
            { "AECC_GRAPH_SECTION_VIEW", "SectionView" },
        };

        /// <summary>
        /// Whether a class has the DXF type name: the class name in capitals, with "AECC" before the
        /// civil classes; in the DXF name a prefix "ACAD_" and the underscores do not count
        /// (AECC_PROFILE_VIEW is ProfileView, ACAD_TABLE is Table), but for the names listed above.
        /// </summary>
        private static bool DxfNameMatches(Type type, string dxfName)
        {
            if (dxfNames.TryGetValue(dxfName, out var className))
                return type.Name == className;
            var name = dxfName.ToUpperInvariant();
            if (name.StartsWith("ACAD_")) name = name.Substring(5);
            name = name.Replace("_", "");
            var civil = type.Namespace != null && type.Namespace.StartsWith("Autodesk.Civil");
            return name == (civil ? "AECC" : "") + type.Name.ToUpperInvariant();
        }
    }
}

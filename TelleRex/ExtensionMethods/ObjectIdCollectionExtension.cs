/*
 * Extends ObjectIdCollection: AddRange appends another collection's ids in place, while both
 * Concat overloads return a deferred sequence of these ids followed by the others and change
 * neither collection.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using SolsaTix.Classes;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;


namespace TelleRex.ExtensionMethods
{
    public static class ObjectIdCollectionExtension
    {
        public static void AddRange(this ObjectIdCollection ids, ObjectIdCollection otherIds)
        {
            foreach (ObjectId id in otherIds)
            {
                ids.Add(id);
            }
        }

        public static IEnumerable<ObjectId> Concat(this ObjectIdCollection ids, IEnumerable<ObjectId> otherIds)
        {
            return ids.Cast<ObjectId>().Concat(otherIds);
        }

        public static IEnumerable<ObjectId> Concat(this ObjectIdCollection ids, ObjectIdCollection otherIds)
        {
            // The second collection is cast to ObjectId and passed on to the IEnumerable overload
            // above.
            return ids.Concat(otherIds.Cast<ObjectId>());
        }
    }
}

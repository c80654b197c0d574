using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices.Styles;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SolsaTix.Classes
{
    /// <summary>
    /// Extension Methods Class
    /// </summary>
    public static class ExtensionMethods
    {
        #region OfType Object Methods

        /// <summary>
        /// Of Type Extension Method for ObjectId Enumberable Collection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumerable"></param>
        /// <param name="tr"></param>
        /// <param name="openMode"></param>
        /// <returns></returns>
        public static IEnumerable<T> OfType<T>(this IEnumerable<ObjectId> enumerable, Transaction tr, OpenMode openMode = OpenMode.ForRead) where T : DBObject
        {
            // The runtime class is looked up once per call, so each id test below is only a cheap
            // class-hierarchy check without opening any object.
            var rxClass = RXObject.GetClass(typeof(T));
            // Filtering on ObjectClass keeps ids of unrelated types from being opened, and derived
            // classes still match, so a base type returns its subclasses too.
            var filtered = enumerable.Cast<ObjectId>().Where(objectId => objectId.ObjectClass.IsDerivedFrom(rxClass));

            // The query is deferred: objects are opened only while the result is enumerated, so
            // enumeration must finish before the transaction ends.
            var selected = filtered.Select(objectId => (T)tr.GetObject(objectId, openMode));

            return selected;
        }

        /// <summary>
        /// Of Type Extension Method for ObjectIdCollection Collection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumerable"></param>
        /// <param name="tr"></param>
        /// <param name="openMode"></param>
        /// <returns></returns>
        public static IEnumerable<T> OfType<T>(this ObjectIdCollection enumerable, Transaction tr, OpenMode openMode = OpenMode.ForRead) where T : DBObject
        {
            // Same filter as the enumerable overload, for collections that expose ids only through
            // the non-generic interface.
            var rxClass = RXObject.GetClass(typeof(T));
            var filtered = enumerable.Cast<ObjectId>().Where(objectId => objectId.ObjectClass.IsDerivedFrom(rxClass));

            // Each enumeration opens the objects again in the given mode, so opening for write
            // twice repeats the open.
            var selected = filtered.Select(objectId => (T)tr.GetObject(objectId, openMode));

            return selected;
        }

        /// <summary>
        /// Of Type Extension Method for LabelStyleCollection Collection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumerable"></param>
        /// <param name="tr"></param>
        /// <param name="openMode"></param>
        /// <returns></returns>
        public static IEnumerable<T> OfType<T>(this LabelStyleCollection enumerable, Transaction tr, OpenMode openMode = OpenMode.ForRead) where T : DBObject
        {
            // Style collections hold style ids, so T should be a style type or nothing matches.
            var rxClass = RXObject.GetClass(typeof(T));
            var filtered = enumerable.Cast<ObjectId>().Where(objectId => objectId.ObjectClass.IsDerivedFrom(rxClass));

            var selected = filtered.Select(objectId => (T)tr.GetObject(objectId, openMode));

            return selected;
        }
        #endregion
    }
}

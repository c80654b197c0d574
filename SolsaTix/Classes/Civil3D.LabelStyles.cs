using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using System;
using System.Collections.Generic;
using System.Linq;
namespace SolsaTix.Classes
{
    /// <summary>
    /// Utilities for working with Civil 3D objects.
    /// </summary>
    public static partial class Civil3D
    {
        /// <summary>
        /// Methods for working with Civil 3D label styles.
        /// </summary>
        public static partial class LabelStyles
        {
            #region Surface Label Style Methods
            /// <summary>
            /// Gets a list of the names of all surface contour label styles in the current Civil 3D drawing.
            /// </summary>
            /// <returns>List of surface contour label style names.</returns>
            /// <param name="civilDocument">The CivilDocument associated with the current drawing. Use Civil3D.CurrentCivilDocument to obtain the CivilDocument.</param>
            /// <param name="db">The current AutoCAD database object. Use AutoCAD.CurrentDb to obtain the current drawing's Database object.</param>
            public static List<string> SurfaceLabelStyleContourNames(CivilDocument civilDocument = null, Database db = null)
            {
                var retVal = new List<string>();
                //
                // If any required parameters are not provided, obtain default values.
                if (db == null)
                {
                    db = AutoCAD.Active.Database;
                }
                if (civilDocument == null)
                {
                    civilDocument = Civil3D.Active.CivilDocument;
                }

                //
                // Expand all the parent label styles to see the child label styles.
                using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    // Only top-level contour styles are enumerated here; child styles are reached
                    // through ChildrenCount and the indexer below, otherwise nested styles would
                    // be missing from the list.
                    foreach (ObjectId id in civilDocument.Styles.LabelStyles.SurfaceLabelStyles.ContourLabelStyles)
                    {
                        // The 'as' cast gives null for a non-LabelStyle object, and the next line
                        // would then throw.
                        var ls = tr.GetObject(id, OpenMode.ForRead) as LabelStyle;
                        retVal.Add(ls.Name);
                        if (ls.ChildrenCount > 0)
                        {
                            // Children are appended after their parent, but the final sort
                            // discards that grouping, so the result is purely alphabetical across
                            // all depths.
                            retVal.AddRange(ChildContourNames(tr, ls));
                        }
                    }
                }

                //
                // Sort the list alphabetically.
                retVal.Sort();


                // Return the list.
                return retVal;
            }
            /// <summary>
            /// Recursively collects names of every descendant of parentStyle, depth first; must be
            /// called inside an open transaction because it opens each child for read.
            /// </summary>
            private static List<string> ChildContourNames(Transaction tr, LabelStyle parentStyle)
            {
                var retVal = new List<string>();
                for (int i = 0; i < parentStyle.ChildrenCount; i++)
                {
                    LabelStyle ls = tr.GetObject(parentStyle[i], OpenMode.ForRead) as LabelStyle;
                    retVal.Add(ls.Name);
                    if (ls.ChildrenCount > 0)
                    {
                        retVal.AddRange(ChildContourNames(tr, ls));
                    }
                }
                // This inner sort has no effect on the caller's result, which is sorted again
                // after all names are gathered.
                retVal.Sort();
                return retVal;
            }
            /// <summary>
            /// Gets a list of the names of all surface spot label styles in the current Civil 3D drawing.
            /// </summary>
            /// <returns>List of surface spot label styles.</returns>
            /// <param name="civilDocument">The CivilDocument associated with the current drawing. Use Civil3D.CurrentCivilDocument to obtain the CivilDocument.</param>
            /// <param name="db">The current AutoCAD database object. Use AutoCAD.CurrentDb to obtain the current drawing's Database object.</param>
            public static List<string> SurfaceLabelStyleSpotNames(CivilDocument civilDocument = null, Database db = null)
            {
                //
                // If any required parameters are not provided, obtain default values.
                if (db == null)
                {
                    db = AutoCAD.Active.Database;
                }
                if (civilDocument == null)
                {
                    civilDocument = Civil3D.Active.CivilDocument;
                }

                // Get all the spot label style names and append them to a list.
                List<string> l;
                using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    l =
                        civilDocument.Styles.LabelStyles.SurfaceLabelStyles.SpotElevationLabelStyles.OfType<LabelStyle>(tr, OpenMode.ForRead).Select(s => s.Name).ToList();
                }

                //
                // Sort the list alphabetically.
                l.Sort();
                //
                // Return the list.
                return l;
            }
            /// <summary>
            /// Gets a list of the names of all surface slope label styles in the current Civil 3D drawing.
            /// </summary>
            /// <returns>List of surface slope label style names.</returns>
            /// <param name="civilDocument">The CivilDocument associated with the current drawing. Use Civil3D.CurrentCivilDocument to obtain the CivilDocument.</param>
            /// <param name="db">The current AutoCAD database object. Use AutoCAD.CurrentDb to obtain the current drawing's Database object.</param>
            public static List<string> SurfaceLabelStyleSlopeNames(CivilDocument civilDocument = null, Database db = null)
            {
                //
                // If any required parameters are not provided, obtain default values.
                if (db == null)
                {
                    db = AutoCAD.Active.Database;
                }
                if (civilDocument == null)
                {
                    civilDocument = Civil3D.Active.CivilDocument;
                }

                // Get all the slope label style names and append them to a list.
                List<string> l;
                using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    l =
                        civilDocument.Styles.LabelStyles.SurfaceLabelStyles.SlopeLabelStyles.OfType<LabelStyle>(tr, OpenMode.ForRead).Select(s => s.Name).ToList();
                }

                //
                // Sort the list alphabetically.
                l.Sort();
                //
                // Return the list.
                return l;
            }
            /// <summary>
            /// Gets the ID of the label style based on the specified style name.
            /// </summary>
            /// <returns>ObjectId of the label style.</returns>
            /// <param name="styleName">Name of the label style.</param>
            /// <param name="civilDocument">The CivilDocument associated with the current drawing. Use Civil3D.CurrentCivilDocument to obtain the CivilDocument.</param>
            /// <param name="db">The current AutoCAD database object. Use AutoCAD.CurrentDb to obtain the current drawing's Database object.</param>
            public static ObjectId SurfaceLabelStyleContourId(string styleName, CivilDocument civilDocument = null, Database db = null)
            {
                //
                // If any required parameters are not provided, obtain default values.
                if (db == null)
                {
                    db = AutoCAD.Active.Database;
                }
                if (civilDocument == null)
                {
                    civilDocument = Civil3D.Active.CivilDocument;
                }

                //
                // Get all the label styles, including child styles, and append them to a list.
                // NOTE: it is possible for multiple label styles to have the same styleName so the search list holds the label styles themselves
                var ls = new List<LabelStyle>();
                List<ObjectId> match;
                // Styles are opened inside this transaction, and their Name and ObjectId are read
                // before it is disposed at the end of the block.
                using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    // Each parent is added before its children, so a parent shadows any child with
                    // the same name.
                    foreach (ObjectId id in civilDocument.Styles.LabelStyles.SurfaceLabelStyles.ContourLabelStyles)
                    {
                        var parentStyle = tr.GetObject(id, OpenMode.ForRead) as LabelStyle;
                        ls.Add(parentStyle);
                        if (parentStyle.ChildrenCount > 0)
                        {
                            var ids = ChildContourIds(tr, parentStyle);
                            foreach (ObjectId lid in ids)
                            {
                                ls.Add(tr.GetObject(lid, OpenMode.ForRead) as LabelStyle);
                            }
                        }
                    }

                    //
                    // Find the label style with the matching name.
                    match = ls.Where(s => s.Name == styleName).Select(s => s.ObjectId).ToList();
                }
                // Duplicate names are possible across parents and children, so the first match
                // wins; order is parents first, each followed by its descendants depth first.
                if (match.Count > 0)
                {
                    return match[0];
                }
                else
                {
                    // ObjectId.Null signals no match; callers should test IsNull rather than
                    // expect an exception.
                    return ObjectId.Null;
                }
            }
            /// <summary>
            /// Recursive counterpart of ChildContourNames that returns IDs, with each child listed
            /// before its own descendants; the order is kept, not sorted, so it determines which
            /// duplicate name wins.
            /// </summary>
            private static ObjectIdCollection ChildContourIds(Transaction tr, LabelStyle parentStyle)
            {
                var retVal = new ObjectIdCollection();
                for (int i = 0; i < parentStyle.ChildrenCount; i++)
                {
                    LabelStyle ls = tr.GetObject(parentStyle[i], OpenMode.ForRead) as LabelStyle;
                    retVal.Add(ls.ObjectId);
                    if (ls.ChildrenCount > 0)
                    {
                        foreach (ObjectId lid in ChildContourIds(tr, ls))
                        {
                            retVal.Add(lid);
                        }
                    }
                }
                return retVal;
            }
            /// <summary>
            /// Gets the ID of the label style based on the specified style name.
            /// </summary>
            /// <returns>ObjectId of the label style.</returns>
            /// <param name="styleName">Name of the label style.</param>
            /// <param name="civilDocument">The CivilDocument associated with the current drawing. Use Civil3D.CurrentCivilDocument to obtain the CivilDocument.</param>
            /// <param name="db">The current AutoCAD database object. Use AutoCAD.CurrentDb to obtain the current drawing's Database object.</param>
            public static ObjectId SurfaceLabelStyleSpotId(string styleName, CivilDocument civilDocument = null, Database db = null)
            {
                //
                // If any required parameters are not provided, obtain default values.
                if (db == null)
                {
                    db = AutoCAD.Active.Database;
                }
                if (civilDocument == null)
                {
                    civilDocument = Civil3D.Active.CivilDocument;
                }

                //
                // Get all the spot label styles with the matching name.
                List<ObjectId> l;
                using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    l =
                        civilDocument.Styles.LabelStyles.SurfaceLabelStyles.SpotElevationLabelStyles.OfType<Autodesk.Civil.DatabaseServices.Styles.LabelStyle>(tr, OpenMode.ForRead)
                        .Where(s => s.Name == styleName).Select(s => s.ObjectId).ToList();
                }
                //
                // Return the first matching label style.
                if (l.Count > 0)
                {
                    // Only top-level spot styles are searched; child styles are not expanded here,
                    // unlike the contour lookup.
                    return l[0];
                }
                else
                {
                    // Null ObjectId means no spot style had exactly this name; the comparison is
                    // case-sensitive.
                    return ObjectId.Null;
                }
            }
            /// <summary>
            /// Gets the ID of the label style based on the specified style name.
            /// </summary>
            /// <returns>ObjectId of the label style.</returns>
            /// <param name="styleName">Name of the label style.</param>
            /// <param name="civilDocument">The CivilDocument associated with the current drawing. Use Civil3D.CurrentCivilDocument to obtain the CivilDocument.</param>
            /// <param name="db">The current AutoCAD database object. Use AutoCAD.CurrentDb to obtain the current drawing's Database object.</param>
            public static ObjectId SurfaceLabelStyleSlopeId(string styleName, CivilDocument civilDocument = null, Database db = null)
            {
                //
                // If any required parameters are not provided, obtain default values.
                if (db == null)
                {
                    db = AutoCAD.Active.Database;
                }
                if (civilDocument == null)
                {
                    civilDocument = Civil3D.Active.CivilDocument;
                }

                //
                // Get all the slope label styles with the matching name.
                List<ObjectId> l;
                using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    l =
                        civilDocument.Styles.LabelStyles.SurfaceLabelStyles.SlopeLabelStyles.OfType<Autodesk.Civil.DatabaseServices.Styles.LabelStyle>(tr, OpenMode.ForRead)
                        .Where(s => s.Name == styleName).Select(s => s.ObjectId).ToList();
                }
                //
                // Return the first matching label style.
                if (l.Count > 0)
                {
                    // Only top-level slope styles are searched; nested child styles with this name
                    // are not found.
                    return l[0];
                }
                else
                {
                    // Null ObjectId means no match; the name comparison is ordinal and
                    // case-sensitive.
                    return ObjectId.Null;
                }
            }
            #endregion
            /// <summary>
            /// Methods for working with Civil 3D label set styles.
            /// </summary>
            public static partial class LabelSetStyles
            {
                #region Profile Label Set Styles
                /// <summary>
                /// Gets the IDs of all profile label set styles in the current Civil 3D drawing.
                /// </summary>
                /// <returns>Collection of profile label set style IDs.</returns>
                /// <param name="civilDocument">The CivilDocument associated with the current drawing. Use Civil3D.CurrentCivilDocument to obtain the CivilDocument.</param>
                public static ObjectIdCollection ProfileLabelSetStyles(CivilDocument civilDocument = null)
                {
                    if (civilDocument == null)
                    {
                        civilDocument = Civil3D.Active.CivilDocument;
                    }

                    ObjectIdCollection retVal = new ObjectIdCollection();
                    // Copied into a new collection so callers get their own ObjectIdCollection
                    // instead of the document's style collection.
                    foreach (ObjectId id in civilDocument.Styles.LabelSetStyles.ProfileLabelSetStyles)
                    {
                        retVal.Add(id);
                    }

                    return retVal;
                }
                #endregion
            }
        }
    }
}

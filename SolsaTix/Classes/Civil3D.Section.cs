using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;

namespace SolsaTix.Classes
{
    /// <summary>
    /// Utilities for working with Civil 3D objects.
    /// </summary>
    public static partial class Civil3D
    {
        /// <summary>
        /// Methods for working with Civil 3D section objects.
        /// </summary>
        public static partial class Section
        {
            /// <summary>
            /// Traces the section as a polyline.
            /// </summary>
            /// <returns>ID of the polyline.</returns>
            /// <param name="sectionId">ID of the section.</param>
            public static ObjectId TraceSection(ObjectId sectionId, ObjectId sectionViewid, double startOffset, double endOffset)
            {
                var retVal = ObjectId.Null;

                //
                // Start an AutoCAD transaction to interact with the Civil 3D objects.
                AutoCAD.UsingTransactionCommit(sectionId.Database, tr =>
                {
                    //
                    // Get a reference to the section and the section view.
                    Autodesk.Civil.DatabaseServices.Section section = tr.GetObject(sectionId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Section;
                    
                    Autodesk.Civil.DatabaseServices.SectionView sectionView = tr.GetObject(sectionViewid, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.SectionView;
                    // The trace needs the section view for placement; offsets bound the traced
                    // portion left and right of the section's centre.
                    retVal = section.TraceSection(sectionView, startOffset, endOffset);
                });

                return retVal;
            }
            public static string GetName(ObjectId profileId)
            {
                var retVal = "";
                // Read-only access, so the transaction is aborted and nothing is written.
                AutoCAD.UsingTransactionAbort(profileId.Database, tr =>
                {
                    var section = tr.GetObject(profileId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Section;
                    // A non-section ID is tolerated and yields an empty string instead of
                    // throwing.
                    if (section!=null)
                    {
                        retVal = section.Name;
                    }
                });

                return retVal;
            }
        }
    }
}

/*
 * Wraps one Civil 3D alignment behind IAlignment: the constructor keeps the ObjectId and resolves
 * the database alignment through UsingEntity. ProfileViews rebuilds its list on every read by
 * fetching all profile views and keeping those whose parent alignment id equals this one.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil;
using Autodesk.Civil.DatabaseServices;
using LorroRen.Interfaces;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.GraphicsInterface;
using static Autodesk.AutoCAD.GraphicsSystem.Manager;

using LorroRen.Interfaces;
using static SolsaTix.Classes.Civil3D;

#nullable disable

namespace SolsaTix.Objects
{
    public class Alignment : IAlignment
    {
        public ObjectId AlignmentId { get; }
        public Autodesk.Civil.DatabaseServices.Alignment SourceAlignment { get; }

        /// <summary>
        /// No civil document is passed, so the alignment ids come from the active document, while
        /// SourceAlignment.Database supplies the transactions.
        /// </summary>
        public List<IProfileView> ProfileViews => Classes.Civil3D.ProfileViews(db: SourceAlignment.Database).FindAll(p => p.ParentAlignmentId == AlignmentId);


        public Alignment(ObjectId id)
        {
            AlignmentId = id;
            SourceAlignment = UsingEntity(id, (Autodesk.Civil.DatabaseServices.Alignment o) => o);
        }
    }
}

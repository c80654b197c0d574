/*
 * Wraps the AutoCAD .NET database API in static helpers that read, create, erase and look up
 * drawing objects; many of them fall back to the active document's database when no Database is
 * passed. Most work goes through the UsingTransaction helpers near the end of the class, which run
 * a lambda inside a regular or open-close transaction and then commit or abort it. The Create
 * methods of the outer class catch their own exceptions, so a failure shows up as ObjectId.Null
 * rather than as a thrown error. Nested classes group active-document access, layer handling,
 * style lookup with storage of ICollectible styles as Xrecords in the named objects dictionary,
 * and transient marker graphics kept in one shared static collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using OpenMode = Autodesk.AutoCAD.DatabaseServices.OpenMode;
using DBObject = Autodesk.AutoCAD.DatabaseServices.DBObject;
using DBDictionary = Autodesk.AutoCAD.DatabaseServices.DBDictionary;
using MText = Autodesk.AutoCAD.DatabaseServices.MText;
using MLeader = Autodesk.AutoCAD.DatabaseServices.MLeader;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Collections;
using SolsaTix.Objects;
using CalviVex.Modules;
using CysaVia;
using BelteRix;

namespace SolsaTix.Classes
{
    /// <summary>
    /// Static entry point for all helpers. The nested classes Active, Layers, Styles and Graphics
    /// call back into the outer class's transaction helpers and object openers, so changing how
    /// those open or close transactions affects every nested class too.
    /// </summary>
    public static class AutoCAD
    {        
        /// <summary>
        /// Builds a "major.minor" string from the host application's version; for example, Major 24
        /// and Minor 1 give "24.1". CreateMLeader searches this string for "19.0" to decide whether
        /// to copy the style scale. It reads the active document's editor first, so it needs an
        /// open document.
        /// </summary>
        public static string GetAcadVersion()
        {
            Editor ed = AutoCAD.Active.Document.Editor;
            Version version = Application.Version;
            return version.Major.ToString() + "." + version.Minor.ToString();
        }
        
        /// <summary>
        /// Opens the linetype table for read inside an open-close transaction and then aborts,
        /// because nothing is changed. The table object is handed back after that transaction has
        /// ended. LineTypeId enumerates the ids of the table returned here.
        /// </summary>
        public static LinetypeTable LinetypeTable(Database db = null)
        {
            if (db == null)
                db = Active.Database;
            LinetypeTable linetypeTable = null;
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                linetypeTable = tr.GetObject(db.LinetypeTableId, OpenMode.ForRead ) as LinetypeTable;
                tr.Abort();
            }
            return linetypeTable;
        }        
            
        /// <summary>
        /// Opens the block table for read and takes the model space record id by its reserved name.
        /// It then opens that record in the requested mode through GetDBObject, so it works both
        /// inside a caller's transaction and without one. Create methods pass OpenMode.ForWrite so
        /// they can append entities straight away.
        /// </summary>
        public static BlockTableRecord ModelSpace(Database db = null, OpenMode mode = OpenMode.ForRead)
        {
            if (db == null)
                db = Active.Database;
            return GetDBObject((GetDBObject(db.BlockTableId, OpenMode.ForRead, db) as BlockTable)[BlockTableRecord.ModelSpace], mode, db) as BlockTableRecord;
        }
        
        /// <summary>
        /// Returns the block table record named by db.CurrentSpaceId, which is whichever space is
        /// current in that database, opened in the requested mode. CreatePolyline3d,
        /// CreatePolyline, CreateLine and CreateMLeader call this when the record they were handed
        /// is a layout that is not open for write.
        /// </summary>
        public static BlockTableRecord CurrentPaperSpace(Database db = null, OpenMode mode = OpenMode.ForRead)
        {
            if (db == null)
                db = Active.Database;
            GetDBObject(db.BlockTableId, OpenMode.ForRead, db);
            return GetDBObject(db.CurrentSpaceId, mode, db) as BlockTableRecord;
        }
        
        /// <summary>
        /// Opens the record of db.CurrentSpaceId in the requested mode through GetDBObject.
        /// CreateMText and CreateTable use this as their default target, so new text and tables
        /// land in whatever space the user currently has active.
        /// </summary>
        public static BlockTableRecord CurrentSpace(Database db = null, OpenMode mode = OpenMode.ForRead)
        {
            if (db == null)
                db = Active.Database;
            GetDBObject(db.BlockTableId, OpenMode.ForRead, db);
            return GetDBObject(db.CurrentSpaceId, mode, db) as BlockTableRecord;
        }
        
        /// <summary>
        /// Looks up one linetype record by id inside a regular transaction that is aborted
        /// afterwards. The record is handed back after the transaction ends. An id that is not a
        /// linetype gives null through the as-cast.
        /// </summary>
        public static LinetypeTableRecord Linetype(ObjectId linetypeId, Database db = null)
        {
            if (db == null)
                db = Active.Database;
            LinetypeTableRecord linetypeModelSpace = null;
            UsingTransactionAbort(db, tr => linetypeModelSpace = tr.GetObject(linetypeId, OpenMode.ForRead) as LinetypeTableRecord);
            return linetypeModelSpace;
        }        
        
        /// <summary>
        /// Walks every linetype id and opens each record to compare its name. The first exact,
        /// case-sensitive match (string ==) wins, so "DASHED" does not match "Dashed". When nothing
        /// matches, the result stays ObjectId.Null. The transaction is aborted because the scan
        /// only reads.
        /// </summary>
        public static ObjectId LineTypeId(string lineTypeName, Database db = null)
        {
            if (db == null)
                db = Active.Database;
            ObjectId retVal = ObjectId.Null;
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                foreach (ObjectId ltId in LinetypeTable())
                {
                    if (((LinetypeTableRecord)tr.GetObject(ltId, OpenMode.ForRead) as LinetypeTableRecord).Name == lineTypeName)
                    {
                        retVal = ltId;
                        break;
                    }
                }
                tr.Abort();
            }
            return retVal;
        }        
        
        /// <summary>
        /// Maps the drawing's INSUNITS value to a short suffix for labels. Survey units share the
        /// suffix of their standard counterparts: USSurveyFeet and Feet both give an apostrophe,
        /// and USSurveyInch and Inches both give a double quote. Undefined units, and any enum
        /// value not listed, fall to the default and return an empty string, so callers can append
        /// the result without a null check.
        /// </summary>
        public static string InsertUnits(Database db = null)
        {
            if (db == null)
                db = Active.Database;
            switch (db.Insunits)
            {
                case UnitsValue.Inches:
                    return "\"";
                case UnitsValue.Feet:
                    return "'";
                case UnitsValue.Meters:
                    return "m";
                case UnitsValue.Millimeters:
                    return "mm";
                case UnitsValue.Centimeters:
                    return "cm";
                case UnitsValue.Miles:
                    return "mi";
                case UnitsValue.Kilometers:
                    return "km";
                case UnitsValue.Microinches:
                    return "μinch";
                case UnitsValue.Mils:
                    return "mil";
                case UnitsValue.Yards:
                    return "yd";
                case UnitsValue.Angstroms:
                    return "Å";
                case UnitsValue.Nanometers:
                    return "nm";
                case UnitsValue.Microns:
                    return "µm";
                case UnitsValue.Decimeters:
                    return "dm";
                case UnitsValue.Dekameters:
                    return "dam";
                case UnitsValue.Hectometers:
                    return "hm";
                case UnitsValue.Gigameters:
                    return "G";
                case UnitsValue.Astronomical:
                    return "au";
                case UnitsValue.LightYears:
                    return "ly";
                case UnitsValue.Parsecs:
                    return "pc";
                case UnitsValue.USSurveyFeet:
                    return "'";
                case UnitsValue.USSurveyInch:
                    return "\"";
                case UnitsValue.USSurveyYard:
                    return "yd";
                case UnitsValue.USSurveyMile:
                    return "mi";
                default:
                    return "";
            }
        }        
        
        /// <summary>
        /// Returns null for ObjectId.Null without touching the database. Otherwise it first tries
        /// ObjectId.GetObject, which opens the object through the current top transaction. If that
        /// throws, for instance when no transaction is active, it reopens the object in an
        /// open-close transaction of db and commits it. Many helpers in this class open objects
        /// this way.
        /// </summary>
        public static DBObject GetDBObject(ObjectId objectId, OpenMode mode = OpenMode.ForRead, Database db = null)
        {
            if (db == null)
                db = Active.Database;
            DBObject retVal = null;
            if (objectId != ObjectId.Null)
            {
                try
                {
                    retVal = objectId.GetObject(mode);
                }
                catch (Exception)
                {
                    // Only the fallback path uses db. An exception thrown here is not caught, so a
                    // bad id still reaches the caller once both attempts have failed.
                    using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                    {
                        retVal = tr.GetObject(objectId, mode);
                        tr.Commit();
                    }
                }
            }            
            return retVal;
        }        
        
        /// <summary>
        /// Appends an entity that is not yet in a database to blockTable, inside its own committed
        /// transaction. A record already open for read is upgraded in place; a record not open for
        /// read is reopened for write through this transaction. Exceptions are swallowed, so on
        /// failure the entity stays outside the database while the transaction still commits.
        /// ConvertPolyline3dTo2d depends on the entity being in the database after this call,
        /// because it appends vertices next.
        /// </summary>
        public static void AddEntityToDrawing(BlockTableRecord blockTable, Entity entity)
        {
            UsingTransactionCommit(blockTable.Database, a =>
            {
                try
                {
                    if (blockTable.IsReadEnabled)
                        blockTable.UpgradeOpen();
                    else
                        blockTable = a.GetObject(blockTable.ObjectId, OpenMode.ForWrite) as BlockTableRecord;                    
                    blockTable.AppendEntity(entity);
                    // Registering the new entity hands it to the transaction, which then manages
                    // and closes it at commit together with the record it was appended to.
                    a.AddNewlyCreatedDBObject(entity, true);
                }
                catch (Exception)
                { }
            });
        }        
        
        /// <summary>
        /// Erases the entity in a committed transaction. An entity already open for read is
        /// upgraded; otherwise it is reopened for write by its ObjectId. There is no catch, so a
        /// failure, such as the entity being on a locked layer, propagates to the caller.
        /// </summary>
        public static void RemoveEntityFromDrawing(Entity entity, Database db = null)
        {
            if (db == null)
                db = Active.Database;
            UsingTransactionCommit(db, a => {
                if (entity.IsReadEnabled)
                    entity.UpgradeOpen();
                else
                    entity = a.GetObject(entity.ObjectId, OpenMode.ForWrite) as Entity;
                entity.Erase();
            });
        }        
        
        /// <summary>
        /// Erases by id in one committed transaction. The as-cast yields null for an object that is
        /// not an Entity, and calling Erase on that null throws out of this method. The same
        /// happens for an id from another database opened through this one.
        /// </summary>
        public static void RemoveFromDrawing(ObjectId objectId, Database db = null)
        {
            if (db == null)
                db = Active.Database;
            UsingTransactionCommit(db, a => { (a.GetObject(objectId, OpenMode.ForWrite) as Entity).Erase(); });
        }        
        
        /// <summary>
        /// Resolves a handle to an ObjectId without creating one (the first argument is false). Any
        /// failure, such as a handle that db does not know, is swallowed and ObjectId.Null is
        /// returned. Callers must therefore check IsNull rather than rely on an exception.
        /// </summary>
        public static ObjectId GetObjectId(Handle handle, Database db = null)
        {
            if (db == null)
                db = Active.Database;
            ObjectId retVal = ObjectId.Null;
            try
            {
                retVal = db.GetObjectId(false, handle, 0);
            }
            catch (Exception)
            { }
            return retVal;
        }
        
        /// <summary>
        /// Wraps a raw handle value, for example one saved earlier from Handle.Value, in a Handle
        /// before the same lookup. Unknown or invalid values are swallowed and give ObjectId.Null.
        /// </summary>
        public static ObjectId GetObjectId(long handle, Database db = null)
        {
            if (db == null)
                db = Active.Database;
            ObjectId retVal = ObjectId.Null;
            try
            {
                Handle h = new Handle(handle);
                retVal = db.GetObjectId(false, h, 0);
            }
            catch (Exception)
            { }
            return retVal;
        }
        
        /// <summary>
        /// Drops Z: (1, 2, 3) becomes (1, 2).
        /// </summary>
        public static Point2d ConvertPoint3dTo2d(Point3d point)
        {
            return new Point2d(point.X, point.Y);
        }        

        /// <summary>
        /// Sets Z to 0: (1, 2) becomes (1, 2, 0). Converting 3D to 2D and back therefore flattens
        /// every point onto the XY plane.
        /// </summary>
        public static Point3d ConvertPoint2dTo3d(Point2d point)
        {
            return new Point3d(point.X, point.Y, 0);
        }

        /// <summary>
        /// Converts point by point in enumeration order; an empty collection gives an empty result.
        /// </summary>
        public static Point3dCollection ConvertPoint2dCollectionTo3d(Point2dCollection points)
        {
            Point3dCollection retVal = new Point3dCollection();
            Point2dCollectionEnumerator enumerator = points.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Point2d point = enumerator.Current;
                retVal.Add(ConvertPoint2dTo3d(point));
            }
            return retVal;
        }
        
        /// <summary>
        /// Flattens each 3D point with ConvertPoint3dTo2d, keeping the order; CreatePolyline does
        /// the same conversion one vertex at a time.
        /// </summary>
        public static Point2dCollection ConvertPoint3dCollectionTo2d(Point3dCollection points)
        {
            Point2dCollection retVal = new Point2dCollection();
            foreach (Point3d point in points)
            {
                retVal.Add(ConvertPoint3dTo2d(point));
            }
            return retVal;
        }
        
        /// <summary>
        /// Reads the vertex positions of a 3D polyline and builds a new 2D polyline with one vertex
        /// per position. The new polyline always goes into the model space of the active database,
        /// whatever db is. The source polyline is left as it is. Any exception is swallowed, and
        /// retVal then stays ObjectId.Null.
        /// </summary>
        public static ObjectId ConvertPolyline3dTo2d(ObjectId poly3dId, Database db = null)
        {
            ObjectId retVal = ObjectId.Null;
            if (db == null)
            {
                db = Active.Database;
            }            
            UsingTransactionCommit(db, a =>
            {
                try
                {
                    Point3dCollection vertices = new Point3dCollection();
                    // Enumerating a Polyline3d yields the ids of its vertices. Only records whose
                    // exact runtime type is PolylineVertex3d are kept, in their stored order.
                    foreach (ObjectId svId in a.GetObject(poly3dId, OpenMode.ForRead) as Polyline3d)
                    {
                        Entity vert = a.GetObject(svId, OpenMode.ForRead) as Entity;
                        if (vert.GetType() == typeof(PolylineVertex3d))
                        {
                            PolylineVertex3d pv = vert as PolylineVertex3d;
                            vertices.Add(pv.Position);
                        }
                    }

                    // AddEntityToDrawing runs its own nested transaction and puts the polyline
                    // into the database before any vertex is appended. Appending vertices to a
                    // polyline that is not in a database is not allowed.
                    Polyline2d polyline2d = new Polyline2d();
                    polyline2d.SetDatabaseDefaults();
                    AddEntityToDrawing(ModelSpace(), polyline2d);
                    foreach (Point3d vertex in vertices)
                    {
                        // Bulge, start width, end width and tangent are all 0, so every segment is
                        // straight with no width. Each Vertex2d still receives the full 3D
                        // position read from the source.
                        Vertex2d vertex2d = new Vertex2d(vertex,0,0,0,0);
                        polyline2d.AppendVertex(vertex2d);
                        // Each vertex is registered with the outer transaction, so it is committed
                        // together with the polyline when the lambda returns.
                        a.AddNewlyCreatedDBObject(vertex2d, true);
                    }
                    retVal = polyline2d.ObjectId;
                }
                catch (Exception)
                { }
            });            
            return retVal;
        }        
        
        /// <summary>
        /// Creates a 3D polyline through the given points in blockTable, which defaults to the
        /// active model space. Vertices keep their Z values, unlike CreatePolyline. Exceptions
        /// inside the transaction are swallowed, and the method then returns ObjectId.Null.
        /// </summary>
        public static ObjectId CreatePolyline3d(Point3dCollection points, BlockTableRecord blockTable = null, bool closed = false)
        {
            ObjectId retVal = ObjectId.Null;
            if (blockTable == null)
            {
                blockTable = ModelSpace();
            }
            Database db = blockTable.Database;
            UsingTransactionCommit(db, tr =>
            {
                try
                {
                    // A record not open for write is not upgraded but replaced. A layout is
                    // replaced by the current space of db; anything else is replaced by model
                    // space of the active database, opened for write. The default from
                    // ModelSpace() is opened for read, so it always takes this branch.
                    if (!blockTable.IsWriteEnabled)
                    {
                        if (blockTable.IsLayout)
                            blockTable = CurrentPaperSpace(db, OpenMode.ForWrite);
                        else
                            blockTable = ModelSpace(null, OpenMode.ForWrite);
                    }
                    Polyline3d polyline3d = new Polyline3d();
                    polyline3d.SetDatabaseDefaults();
                    // The polyline is appended and registered before the loop, because vertices
                    // can only be appended to a polyline that is already in the database.
                    blockTable.AppendEntity(polyline3d);
                    tr.AddNewlyCreatedDBObject(polyline3d, true);
                    foreach (Point3d point in points)
                    {
                        PolylineVertex3d vertex = new PolylineVertex3d(point);
                        polyline3d.AppendVertex(vertex);
                        tr.AddNewlyCreatedDBObject(vertex, true);
                        // Closed and the returned id are set inside the loop. With an empty points
                        // collection the polyline is still appended and committed, but retVal
                        // stays ObjectId.Null.
                        polyline3d.Closed = closed;
                        retVal = polyline3d.ObjectId;
                    }
                }
                catch (Exception)
                { }
            });
            return retVal;
        }        
        
        /// <summary>
        /// Creates a lightweight polyline whose vertices are the points with Z dropped; for example
        /// (0,0,5) and (10,0,5) become (0,0) and (10,0) at the default elevation. Unlike
        /// CreatePolyline3d, an empty points collection still returns the new polyline's id.
        /// Failures are swallowed and give ObjectId.Null.
        /// </summary>
        public static ObjectId CreatePolyline(Point3dCollection points, BlockTableRecord blockTable = null, bool closed = false)
        {
            ObjectId retVal = ObjectId.Null;
            if (blockTable == null)
                blockTable = ModelSpace();
            Database db = blockTable.Database;
            UsingTransactionCommit(db, tr =>
            {
                try
                {
                    if (!blockTable.IsWriteEnabled)
                    {
                        if (blockTable.IsLayout)
                            blockTable = CurrentPaperSpace(db, OpenMode.ForWrite);
                        else
                            blockTable = ModelSpace(null, OpenMode.ForWrite);
                    }
                    Polyline polyline = new Polyline();
                    polyline.SetDatabaseDefaults();
                    blockTable.AppendEntity(polyline);
                    for (int i = 0; i < points.Count; i++)
                        polyline.AddVertexAt(i, ConvertPoint3dTo2d(points[i]), 0, 0, 0);
                    polyline.Closed = closed;
                    // Here the polyline is registered only after its vertices and Closed are set;
                    // a lightweight polyline holds its vertices itself, so there are no vertex
                    // objects to register.
                    tr.AddNewlyCreatedDBObject(polyline, true);
                    retVal = polyline.ObjectId;
                }
                catch (Exception)
                { }
            });
            return retVal;
        }        
        
        /// <summary>
        /// Creates a line between two IPoint values, using all three coordinates. The default
        /// target is the active model space opened for write, so the reopen branch is normally
        /// skipped. The active document is locked for the whole operation, which allows changing it
        /// when the call comes from outside a command. Exceptions are swallowed and give
        /// ObjectId.Null.
        /// </summary>
        public static ObjectId CreateLine(IPoint startPoint, IPoint endPoint, BlockTableRecord blockTable = null)
        {
            ObjectId retVal = ObjectId.Null;
            if (blockTable == null)
                blockTable = ModelSpace(null,OpenMode.ForWrite);
            Database db = blockTable.Database;
            UsingTransactionCommit(db, tr =>
            {
                // The lock is taken on the active document, not on the document that owns
                // blockTable, and it is released when the using block ends, before the transaction
                // commits.
                using (Active.Document.LockDocument())
                {
                    try
                    {
                        if (!blockTable.IsWriteEnabled)
                        {
                            if (blockTable.IsLayout)
                                blockTable = CurrentPaperSpace(db, OpenMode.ForWrite);
                            else
                                blockTable = ModelSpace(null, OpenMode.ForWrite);
                        }
                        // Checked again because the replacement record may still not be writable.
                        // In that case no line is created and retVal stays ObjectId.Null.
                        if (blockTable.IsWriteEnabled)
                        {
                            Line line = new Line();
                            line.SetDatabaseDefaults();
                            blockTable.AppendEntity(line);
                            // The start and end points are set after appending; for example,
                            // IPoint values (0,0,0) and (10,5,0) give a line from (0,0,0) to
                            // (10,5,0).
                            line.StartPoint = new Point3d(startPoint.X, startPoint.Y, startPoint.Z);
                            line.EndPoint = new Point3d(endPoint.X, endPoint.Y, endPoint.Z);
                            tr.AddNewlyCreatedDBObject(line, true);
                            retVal = line.ObjectId;
                        }                        
                    }
                    catch (Exception)
                    { }
                }
            });
            return retVal;
        }        
        
        /// <summary>
        /// Creates MText at insPoint with the given contents, by default in the current space of
        /// the active database. If the record still is not writable, it tries two reopen paths: the
        /// current space of the active database, then db's CurrentSpaceId through GetDBObject.
        /// Failures are swallowed and give ObjectId.Null.
        /// </summary>
        public static ObjectId CreateMText(Point3d insPoint, string content = "", BlockTableRecord blockTable = null)
        {
            ObjectId retVal = ObjectId.Null;
            Database db = blockTable == null ? Active.Database : blockTable.Database;
            if (blockTable == null)
                blockTable = CurrentSpace(db, OpenMode.ForWrite);
            UsingTransactionCommit(db, tr =>
            {
                try
                {
                    if (!blockTable.IsWriteEnabled)
                        blockTable = CurrentSpace(null, OpenMode.ForWrite);
                    if (!blockTable.IsWriteEnabled)
                        blockTable = GetDBObject(db.CurrentSpaceId, OpenMode.ForWrite, db) as BlockTableRecord;
                    // Only Location and Contents are set here, so text height and style come from
                    // the MText's own initial values.
                    MText mText = new MText();
                    mText.Location = insPoint;
                    mText.Contents = content;
                    blockTable.AppendEntity(mText);
                    tr.AddNewlyCreatedDBObject(mText, true);
                    retVal = mText.ObjectId;
                }
                catch (Exception)
                { }
            });
            return retVal;
        }        
        
        /// <summary>
        /// Builds a multileader with one leader per point in leaderPoints, each running from its
        /// point to insPoint and ending in a horizontal dogleg. The MText content takes the text
        /// style and height of the given multileader style. An empty leaderPoints list gives a
        /// multileader with text only. A null or wrong style id makes mLeaderStyle null, the next
        /// access throws, and the swallowed exception returns ObjectId.Null.
        /// </summary>
        public static ObjectId CreateMLeader(List<Point3d> leaderPoints, Point3d insPoint, ObjectId mLeaderStyleId, string content = "", string layerName = "0", BlockTableRecord blockTable = null)
        {
            ObjectId retVal = ObjectId.Null;
            if (blockTable == null)
                blockTable = ModelSpace(null,OpenMode.ForWrite);
            Database db = blockTable.Database;
            UsingTransactionCommit(db, tr =>
            {
                try
                {
                    if (!blockTable.IsWriteEnabled)
                    {
                        if (blockTable.IsLayout)
                            blockTable = CurrentPaperSpace(db, OpenMode.ForWrite);
                        else
                            blockTable = ModelSpace(null, OpenMode.ForWrite);
                    }
                    MLeader mLeader = new MLeader();
                    // The style is assigned after SetDatabaseDefaults.
                    mLeader.SetDatabaseDefaults();
                    mLeader.MLeaderStyle = mLeaderStyleId;
                    // The style is opened through GetDBObject while this transaction is the top
                    // transaction, so ObjectId.GetObject succeeds directly without the open-close
                    // fallback.
                    MLeaderStyle mLeaderStyle = GetDBObject(mLeaderStyleId, OpenMode.ForRead) as MLeaderStyle;
                    for (int i = 0; i < leaderPoints.Count; i++)
                    {
                        // AddLeader returns the new leader's index. That index is used to add a
                        // leader line and to set its first vertex (the leader point) and its last
                        // vertex (insPoint).
                        int leaderIndex = mLeader.AddLeader();
                        mLeader.AddLeaderLine(leaderIndex);
                        mLeader.AddFirstVertex(leaderIndex, leaderPoints[i]);
                        mLeader.AddLastVertex(leaderIndex, insPoint);
                        // The dogleg vector is +X when the leader point lies left of insPoint, and
                        // -X otherwise, including equal X. For example, leader point (0,0) with
                        // insPoint (10,5) gives (1,0,0), and leader point (20,0) gives (-1,0,0).
                        if (leaderPoints[i].X < insPoint.X)
                        {
                            Vector3d vector0 = new Vector3d(1, 0, 0);
                            mLeader.SetDogleg(leaderIndex, vector0);
                        }
                        else
                        {
                            Vector3d vector0 = new Vector3d(-1, 0, 0);
                            mLeader.SetDogleg(leaderIndex, vector0);
                        }
                    }
                    // The text is built as a standalone MText and assigned as the leader's
                    // content, so it is not appended to the block record itself. The height is set
                    // on both the MText and the leader so that both match the style.
                    mLeader.ContentType = ContentType.MTextContent;
                    MText mText = new MText();
                    mText.SetDatabaseDefaults();
                    mText.TextStyleId = mLeaderStyle.TextStyleId;
                    mText.Contents = content;
                    mText.TextHeight = mLeaderStyle.TextHeight;
                    mLeader.MText = mText;
                    mLeader.TextHeight = mLeaderStyle.TextHeight;
                    // For an annotative style the annotative flag is copied and annotation
                    // scale is enabled. In the other branch, Scale is copied from the style unless
                    // the application version string contains "19.0".
                    if (mLeaderStyle.Annotative != AnnotativeStates.False)
                    {
                        mLeader.Annotative = mLeaderStyle.Annotative;
                        mLeader.EnableAnnotationScale = true;
                    }
                    else
                    {
                        mLeader.EnableAnnotationScale = false;
                        string acadVersion = AutoCAD.GetAcadVersion();
                        string version19 = "19.0";
                        if (!acadVersion.Contains(version19))
                            mLeader.Scale = mLeaderStyle.Scale;
                    }
                    // layerName defaults to "0". The layer is set before the leader is appended to
                    // blockTable and registered with the transaction.
                    mLeader.Layer = layerName;
                    blockTable.AppendEntity(mLeader);
                    tr.AddNewlyCreatedDBObject(mLeader, true);
                    retVal = mLeader.ObjectId;
                }
                catch (Exception)
                { }
            });
            return retVal;
        }
        
        /// <summary>
        /// Builds a table with one row per string array in tableData and as many columns as the
        /// longest array. Each data cell gets its text and, when textHeight is positive, that
        /// height. A hidden MText measures each string so a column can be widened to fit. Any
        /// failure is swallowed and gives ObjectId.Null.
        /// </summary>
        public static ObjectId CreateTable(Point3d insPoint, List<string[]> tableData, ObjectId tableStyleId, string layerName = "0", double textHeight = 0, BlockTableRecord blockTable = null)
        {
            ObjectId retVal = ObjectId.Null;
            if (blockTable == null)
                blockTable = ModelSpace(null,OpenMode.ForWrite);
            Database db = blockTable.Database;
            UsingTransactionCommit(db, tr =>
            {
                try
                {
                    // Up to three attempts get a writable record: the current space, db's
                    // CurrentSpaceId through GetDBObject, and finally UpgradeOpen on whatever
                    // record is left.
                    if (!blockTable.IsWriteEnabled)
                        blockTable = CurrentSpace(db, OpenMode.ForWrite);
                    if (!blockTable.IsWriteEnabled)
                        blockTable = GetDBObject(db.CurrentSpaceId, OpenMode.ForWrite, db) as BlockTableRecord;
                    if (!blockTable.IsWriteEnabled)
                        blockTable.UpgradeOpen();
                    Table table = new Table();
                    table.SetDatabaseDefaults();
                    // A null tableStyleId leaves the database default table style in place, and
                    // the later style lookups are skipped for it.
                    if (tableStyleId != ObjectId.Null)
                        table.TableStyle = tableStyleId;
                    table.Position = insPoint;
                    table.Layer = layerName;
                    // One pass finds the size. For example, arrays of lengths 3, 2 and 3 give rows
                    // = 3 and longestRow = 3, so SetSize(3, 3). An empty tableData gives
                    // SetSize(0, 0).
                    int longestRow = 0;
                    int rows = 0;
                    foreach (string[] tableRow in tableData)
                    {
                        if (tableRow.GetLength(0) > longestRow)
                        {
                            longestRow = tableRow.GetLength(0);
                        }
                        rows++;
                    }
                    TableStyle ts = null;
                    if (!tableStyleId.IsNull)
                    {
                        ts = tableStyleId.GetObject(OpenMode.ForRead) as TableStyle;
                    }

                    table.SetSize(rows, longestRow);
                    
                    // This MText is appended to the same record but made invisible. Its
                    // ActualWidth measures each cell string at the height the table will use:
                    // textHeight when positive, otherwise the style's "Data" row height, otherwise
                    // the MText default.
                    MText empty = new MText();
                    empty.SetDatabaseDefaults();
                    empty.Location = Point3d.Origin;
                    empty.Contents = "";
                    if(textHeight > 0)
                        empty.TextHeight = textHeight;
                    else if (ts != null)
                        empty.TextHeight = ts.TextHeight("Data");
                    empty.Visible = false;
                    blockTable.AppendEntity(empty);
                    tr.AddNewlyCreatedDBObject(empty, true);

                    int row = 0;
                    foreach (string[] record in tableData)
                    {
                        try
                        {
                            // Setting the row's cell style to "Data" can fail, for example on a
                            // style without that cell style; the failure is ignored so filling
                            // continues.
                            table.Rows[row].Style = "Data";
                        }
                        catch (Exception)
                        { }
                        for (int col = 0; col < longestRow; col++)
                        {
                            // Assumes every array has longestRow entries. A shorter array throws
                            // IndexOutOfRangeException when col passes its end, and a null entry
                            // throws on ToString; both end in the outer catch with ObjectId.Null.
                            table.Cells[row, col].TextString = record[col].ToString();
                            if(textHeight > 0)
                                table.Cells[row, col].TextHeight = textHeight;
                            empty.Contents = record[col];
                            // A column grows only when the measured text is wider than the column,
                            // and then gets 20% extra. For example, a width of 4 with text
                            // measuring 5 becomes 6; later, wider text in the same column can
                            // enlarge it again.
                            if(empty.ActualWidth > 0)
                                if (table.Columns[col].Width < empty.ActualWidth)
                                    table.Columns[col].Width = empty.ActualWidth * 1.2;
                            empty.Contents = "";
                            if (!tableStyleId.IsNull)
                            {
                                // When a style was given, every data cell takes the text style
                                // that the style assigns to data rows.
                                table.Cells[row, col].TextStyleId = ts.TextStyle(RowType.DataRow);
                            }
                        }
                        row += 1;
                    }
                    // The measuring MText is erased once all cells are filled. GenerateLayout then
                    // recomputes the table geometry from the new sizes before the table is
                    // appended.
                    empty.Erase();
                    table.GenerateLayout();
                    blockTable.AppendEntity(table);
                    tr.AddNewlyCreatedDBObject(table, true);
                    retVal = table.ObjectId;
                }
                catch (Exception)
                { }
            });
            return retVal;
        }
        
        /// <summary>
        /// Parses the display strings produced by the other GetLineWeight overload. The match is
        /// exact and case-sensitive: "0.25" gives LineWeight025, while "0.3" or "byLayer" fall
        /// through to ByLineWeightDefault, the same result as "Default".
        /// </summary>
        public static LineWeight GetLineWeight(string value)
        {
            LineWeight lineWeight = LineWeight.ByLineWeightDefault;
            switch (value)
            {
                case "Default":
                    lineWeight = LineWeight.ByLineWeightDefault;
                    break;
                case "ByBlock":
                    lineWeight = LineWeight.ByBlock;
                    break;
                case "ByLayer":
                    lineWeight = LineWeight.ByLayer;
                    break;
                case "0.00":
                    lineWeight = LineWeight.LineWeight000;
                    break;
                case "0.05":
                    lineWeight = LineWeight.LineWeight005;
                    break;
                case "0.09":
                    lineWeight = LineWeight.LineWeight009;
                    break;
                case "0.13":
                    lineWeight = LineWeight.LineWeight013;
                    break;
                case "0.15":
                    lineWeight = LineWeight.LineWeight015;
                    break;
                case "0.18":
                    lineWeight = LineWeight.LineWeight018;
                    break;
                case "0.20":
                    lineWeight = LineWeight.LineWeight020;
                    break;
                case "0.25":
                    lineWeight = LineWeight.LineWeight025;
                    break;
                case "0.30":
                    lineWeight = LineWeight.LineWeight030;
                    break;
                case "0.35":
                    lineWeight = LineWeight.LineWeight035;
                    break;
                case "0.40":
                    lineWeight = LineWeight.LineWeight040;
                    break;
                case "0.50":
                    lineWeight = LineWeight.LineWeight050;
                    break;
                case "0.53":
                    lineWeight = LineWeight.LineWeight053;
                    break;
                case "0.60":
                    lineWeight = LineWeight.LineWeight060;
                    break;
                case "0.70":
                    lineWeight = LineWeight.LineWeight070;
                    break;
                case "0.80":
                    lineWeight = LineWeight.LineWeight080;
                    break;
                case "0.90":
                    lineWeight = LineWeight.LineWeight090;
                    break;
                case "1.00":
                    lineWeight = LineWeight.LineWeight100;
                    break;
                case "1.06":
                    lineWeight = LineWeight.LineWeight106;
                    break;
                case "1.20":
                    lineWeight = LineWeight.LineWeight120;
                    break;
                case "1.40":
                    lineWeight = LineWeight.LineWeight140;
                    break;
                case "1.58":
                    lineWeight = LineWeight.LineWeight158;
                    break;
                case "2.00":
                    lineWeight = LineWeight.LineWeight200;
                    break;
                case "2.11":
                    lineWeight = LineWeight.LineWeight211;
                    break;
            }
            return lineWeight;
        }
                        
        /// <summary>
        /// Inverse of the string overload, so a value converted to text and back round-trips for
        /// every case listed. Any value not listed returns "Default".
        /// </summary>
        public static string GetLineWeight(LineWeight value)
        {
            string lineWeight = "Default";
            switch (value)
            {
                case LineWeight.ByLineWeightDefault:
                    lineWeight = "Default";
                    break;
                case LineWeight.ByBlock:
                    lineWeight = "ByBlock";
                    break;
                case LineWeight.ByLayer:
                    lineWeight = "ByLayer";
                    break;
                case LineWeight.LineWeight000:
                    lineWeight = "0.00";
                    break;
                case LineWeight.LineWeight005:
                    lineWeight = "0.05";
                    break;
                case LineWeight.LineWeight009:
                    lineWeight = "0.09";
                    break;
                case LineWeight.LineWeight013:
                    lineWeight = "0.13";
                    break;
                case LineWeight.LineWeight015:
                    lineWeight = "0.15";
                    break;
                case LineWeight.LineWeight018:
                    lineWeight = "0.18";
                    break;
                case LineWeight.LineWeight020:
                    lineWeight = "0.20";
                    break;
                case LineWeight.LineWeight025:
                    lineWeight = "0.25";
                    break;
                case LineWeight.LineWeight030:
                    lineWeight = "0.30";
                    break;
                case LineWeight.LineWeight035:
                    lineWeight = "0.35";
                    break;
                case LineWeight.LineWeight040:
                    lineWeight = "0.40";
                    break;
                case LineWeight.LineWeight050:
                    lineWeight = "0.50";
                    break;
                case LineWeight.LineWeight053:
                    lineWeight = "0.53";
                    break;
                case LineWeight.LineWeight060:
                    lineWeight = "0.60";
                    break;
                case LineWeight.LineWeight070:
                    lineWeight = "0.70";
                    break;
                case LineWeight.LineWeight080:
                    lineWeight = "0.80";
                    break;
                case LineWeight.LineWeight090:
                    lineWeight = "0.90";
                    break;
                case LineWeight.LineWeight100:
                    lineWeight = "1.00";
                    break;
                case LineWeight.LineWeight106:
                    lineWeight = "1.06";
                    break;
                case LineWeight.LineWeight120:
                    lineWeight = "1.20";
                    break;
                case LineWeight.LineWeight140:
                    lineWeight = "1.40";
                    break;
                case LineWeight.LineWeight158:
                    lineWeight = "1.58";
                    break;
                case LineWeight.LineWeight200:
                    lineWeight = "2.00";
                    break;
                case LineWeight.LineWeight211:
                    lineWeight = "2.11";
                    break;
            }
            return lineWeight;
        }        
        
        /// <summary>
        /// Serialises a colour for GetColor(string). ACI colours become "ByAci:&lt;index&gt;", so
        /// index 1 gives "ByAci:1". Colour book colours become "ByCB:&lt;book&gt;name". Everything
        /// else becomes "ByTC:" plus the display name. ByLayer and ByBlock are not ByAci colours
        /// here, so they land in the last branch, whose display name the parser compares against.
        /// </summary>
        public static string GetColor(Color color)
        {
            string colorString = "";
            if (color.ColorMethod == Autodesk.AutoCAD.Colors.ColorMethod.ByAci)
                colorString = colorString + "ByAci:" + color.ColorIndex;
            else if (color.HasBookName)
                colorString = colorString + "ByCB:<" + color.BookName + ">" + color.ColorName;
            else
                colorString = colorString + "ByTC:" + color.ColorNameForDisplay;
            return colorString;
        }      
        
        /// <summary>
        /// Parses the strings produced by GetColor(Color). "ByAci:n" gives an index colour.
        /// "ByCB:&lt;book&gt;name" gives a colour book colour. A ByLayer or ByBlock display name
        /// gives that colour. Anything else must be "prefix:r,g,b", with each part 0-255. A
        /// malformed string throws.
        /// </summary>
        public static Color GetColor(string color)
        {
            Color newColor = new Color();
            // Only the part before the first colon picks the branch. A[1] is the part after it;
            // anything after a second colon is ignored.
            string[] A = color.Split(':');
            if (A[0].StartsWith("ByAci"))
            {
                newColor = Color.FromColorIndex(ColorMethod.ByAci, short.Parse(A[1]));
            }
            else if (A[0].StartsWith("ByCB"))
            {
                string[] B = A[1].Split('>');
                // "ByCB:<Book>Red" gives A[1] = "<Book>Red", then B[0] = "<Book" and B[1] = "Red".
                // After trimming '<', FromNames receives colour "Red" and book "Book".
                newColor = Color.FromNames(B[1], B[0].TrimStart('<'));
            }
            else if (A[1] == Color.FromColorIndex(ColorMethod.ByLayer, 256).ColorNameForDisplay)
            {
                newColor = Color.FromColorIndex(ColorMethod.ByLayer, 256);
            }
            else if (A[1] == Color.FromColorIndex(ColorMethod.ByBlock, 0).ColorNameForDisplay)
            {
                newColor = Color.FromColorIndex(ColorMethod.ByBlock, 0);
            }
            else
            {
                // For example, "ByTC:255,128,0" becomes FromRgb(255, 128, 0). A part such as "300"
                // fails byte.Parse.
                string[] C = A[1].Split(',');
                newColor = Color.FromRgb(byte.Parse(C[0]), byte.Parse(C[1]), byte.Parse(C[2]));
            }
            return newColor;
        }        
        
        // Highlights or unhighlights the entities passed to it,
        // skipping those on locked layers.
        public static void HighlightEntities(Transaction tran, ObjectIdCollection idColl, bool highlight = true)
        {
            // Each id needs an entity opened in the caller's transaction, so tran must stay open
            // for the whole call.
            foreach (ObjectId id in idColl)
            {
                // Invalid ids are skipped before the null check, and neither kind is opened.
                if (id.IsValid)
                {
                    if (id != ObjectId.Null)
                    {
                        // The direct cast throws InvalidCastException for an id that is not an
                        // entity. That happens outside the try, so it ends the loop and reaches
                        // the caller.
                        var ent = (Entity)tran.GetObject(id, OpenMode.ForRead);
                        var layId = ent.LayerId;
                        var layRec = (LayerTableRecord)tran.GetObject(layId, OpenMode.ForRead);
                        if (!layRec.IsLocked)
                        {
                            try
                            {
                                // The entity is opened for write before highlighting. Any failure
                                // for this entity is swallowed, so the remaining ids are still
                                // processed.
                                ent.UpgradeOpen();
                                if (highlight)
                                    ent.Highlight();
                                else
                                    ent.Unhighlight();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }        
        
        /// <summary>
        /// Deep-clones one object into the same owner it already has in the active database, for
        /// example an entity into its own model space. The IdMapping pairs the source id with the
        /// id of its clone, and that clone id is returned. Any failure is swallowed and gives
        /// ObjectId.Null.
        /// </summary>
        public static ObjectId CopyObject(ObjectId objectToCopy)
        {
            ObjectId retObj = ObjectId.Null;
            UsingTransactionCommit(Active.Database, tr =>
            {
                try
                {
                    ObjectIdCollection idsToClone = new ObjectIdCollection();
                    idsToClone.Add(objectToCopy);
                    IdMapping idm = new IdMapping();
                    DBObject objTemp = tr.GetObject(objectToCopy, OpenMode.ForRead);
                    // The last argument false asks for id translation to happen inside this call,
                    // so the mapping is complete as soon as it returns.
                    Active.Database.DeepCloneObjects(idsToClone, objTemp.OwnerId, idm, false);
                    IdPair pair = idm[objectToCopy];
                    retObj = pair.Value;
                }
                catch (Exception)
                { }
            });
            return retObj;
        }
        
        /// <summary>
        /// Runs action inside a regular transaction and commits it. If action throws, Commit is
        /// skipped, and disposing an uncommitted transaction aborts it, so no partial changes from
        /// the action are kept.
        /// </summary>
        public static void UsingTransactionCommit(Database database, System.Action<Transaction> action)
        {
            using (Transaction tr = database.TransactionManager.StartTransaction())
            {
                action(tr);
                tr.Commit();
            }
        }
        
        /// <summary>
        /// drawing must be a SolsaTix Drawing; any other IDrawing makes aDrawing null and throws.
        /// </summary>
        public static void UsingTransactionCommit(LorroRen.Interfaces.IDrawing drawing, System.Action<Transaction> action)
        {
            var aDrawing = drawing as SolsaTix.Objects.Drawing;
            // The IDrawing overloads open the transaction on the Database of the SolsaTix Drawing,
            // so they follow the same commit and abort rules as the Database overloads.
            using (Transaction tr = aDrawing.Database.TransactionManager.StartTransaction())
            {
                action(tr);
                tr.Commit();
            }
        }
        
        /// <summary>
        /// Same as UsingTransactionCommit but with an open-close transaction, which opens and
        /// closes objects directly and has lower overhead than a regular transaction.
        /// </summary>
        public static void UsingOpenCloseTransactionCommit(Database database, System.Action<Transaction> action)
        {
            using (Transaction tr = database.TransactionManager.StartOpenCloseTransaction())
            {
                action(tr);
                tr.Commit();
            }
        }
        
        public static void UsingOpenCloseTransactionCommit(LorroRen.Interfaces.IDrawing drawing, System.Action<Transaction> action)
        {
            var aDrawing = drawing as SolsaTix.Objects.Drawing;
            using (Transaction tr = aDrawing.Database.TransactionManager.StartOpenCloseTransaction())
            {
                action(tr);
                tr.Commit();
            }
        }
        
        /// <summary>
        /// Runs action and then aborts, for read-only lookups: anything the action changed is
        /// rolled back. Values read inside the lambda must be copied out into locals, as the Layers
        /// and Styles lookups do.
        /// </summary>
        public static void UsingTransactionAbort(Database database, System.Action<Transaction> action)
        {
            using (Transaction tr = database.TransactionManager.StartTransaction())
            {
                action(tr);
                tr.Abort();
            }
        }
        
        /// <summary>
        /// IDrawing variant of the aborting regular transaction; the drawing is resolved to its
        /// Database exactly as in UsingTransactionCommit.
        /// </summary>
        public static void UsingTransactionAbort(LorroRen.Interfaces.IDrawing drawing, System.Action<Transaction> action)
        {
            var aDrawing = drawing as SolsaTix.Objects.Drawing;
            using (Transaction tr = aDrawing.Database.TransactionManager.StartTransaction())
            {
                action(tr);
                tr.Abort();
            }
        }
        
        /// <summary>
        /// Aborting open-close transaction for read-only work on a Database.
        /// </summary>
        public static void UsingOpenCloseTransactionAbort(Database database, System.Action<Transaction> action)
        {
            using (Transaction tr = database.TransactionManager.StartOpenCloseTransaction())
            {
                action(tr);
                tr.Abort();
            }
        }
        
        /// <summary>
        /// Aborting open-close transaction for an IDrawing, resolved to its Database like the other
        /// IDrawing overloads.
        /// </summary>
        public static void UsingOpenCloseTransactionAbort(LorroRen.Interfaces.IDrawing drawing, System.Action<Transaction> action)
        {
            var aDrawing = drawing as SolsaTix.Objects.Drawing;
            using (Transaction tr = aDrawing.Database.TransactionManager.StartOpenCloseTransaction())
            {
                action(tr);
                tr.Abort();
            }
        }
        #region Active Access

        // Gathers active access to various important database properties
        // for the current file
        public class Active
        {
            /// <summary>
            /// Each access reads MdiActiveDocument again, so these properties follow document
            /// switches. When no document is open, Document is null and Database, Editor and
            /// Drawing throw.
            /// </summary>
            public static Document Document => Application.DocumentManager.MdiActiveDocument;            
            public static Database Database => Document.Database;
            /// <summary>
            /// Builds a new Drawing wrapper on every access, so two reads give two separate objects
            /// for the same document.
            /// </summary>
            public static LorroRen.Interfaces.IDrawing Drawing => new Drawing(Document);
            public static Editor Editor => Document.Editor;            
            

            /// <summary>
            /// Writes to the active editor's command line. No newline is added, so callers include
            /// their own.
            /// </summary>
            public static void WriteMessage(string message)
            {
                Editor.WriteMessage(message);
            }

            /// <summary>
            /// Zooms the active view to an entity's geometric extents inside a committed
            /// transaction. ObjectId.Null is ignored. An id that is not an entity makes the as-cast
            /// null, and reading GeometricExtents then throws to the caller.
            /// </summary>
            public static void ZoomToEntity(ObjectId entId)
            {
                if (entId != ObjectId.Null)
                {
                    AutoCAD.UsingTransactionCommit(Database, tr =>
                    {
                        Editor.GetCurrentView();
                        var entity = tr.GetObject(entId, OpenMode.ForRead) as Entity;
                        var min = entity.GeometricExtents;
                        min.TransformBy(Editor.CurrentUserCoordinateSystem.Inverse());
                        // The window passed to ZoomWin is the entity's extents taken directly from
                        // GeometricExtents.
                        ZoomWin(Editor, entity.GeometricExtents.MinPoint, entity.GeometricExtents.MaxPoint);
                    });
                }
            }

            /// <summary>
            /// Builds a view centred on the box's midpoint with the box's width and height, and
            /// makes it current. For example, min (0,0) and max (10,4) give centre (5,2), width 10
            /// and height 4. Z values are ignored.
            /// </summary>
            private static void ZoomWin(Editor ed, Point3d min, Point3d max)
            {
                var mi = new Point2d(min.X, min.Y);
                var ma = new Point2d(max.X, max.Y);

                //http://forums.autodesk.com/t5/NET/ActiveEditor-ZoomWindow-function/m-p/3088944#M9182
                var midPoint = mi + ((ma - mi) / 2);

                // Create a View, set it's center point, width & height
                // and make it the editor's current view

                var vTable = new ViewTableRecord();
                // Centre, height and width come only from the two corners, so a flat box (equal Y)
                // gives a height of 0.
                vTable.CenterPoint = midPoint;
                vTable.Height = ma.Y - mi.Y;
                vTable.Width = ma.X - mi.X;

                ed.SetCurrentView(vTable);
            }
        }       
        #endregion
        
        #region Layer Management

        // Functions for reading and changing layers
        public static class Layers
        {
            // Gets the name of a layer from the layerId
            public static string LayerName(ObjectId layerId, Database db = null)
            {
                // The id must be a layer record. Any other object makes the as-cast null, and
                // reading Name then throws out of the aborted transaction.
                if (db == null)
                    db = AutoCAD.Active.Database;
                string retVal = "";
                AutoCAD.UsingTransactionAbort(db, tr => {
                    LayerTableRecord layerModelSpace = tr.GetObject(layerId, OpenMode.ForRead) as LayerTableRecord;
                    retVal = layerModelSpace.Name;
                });            
                return retVal;
            }
            
            // Collates all the layer names in a current drawing
            public static List<string> LayerNames(Database db = null)
            {
                if (db == null)
                    db = Active.Database;
                List<string> retVal = new List<string>();
                AutoCAD.UsingTransactionAbort(db, tr => {
                    // Table and records are opened through GetDBObject, which succeeds directly
                    // because this lambda's transaction is the top transaction.
                    LayerTable layerTable = GetDBObject(db.LayerTableId, OpenMode.ForRead, db) as LayerTable;
                    foreach (ObjectId layer in layerTable)
                    {
                        LayerTableRecord ltr = GetDBObject(layer, OpenMode.ForRead, db) as LayerTableRecord;
                        retVal.Add(ltr.Name);
                    }
                    // Sorted with the default string comparer, which is culture-sensitive, so the
                    // order can differ from an ordinal sort.
                    retVal.Sort();                    
                });            
                return retVal;
            }
            
            // Creates a new layer given a new layer name
            public static ObjectId CreateLayer(string layerName, Database db = null)
            {
                if (db == null)
                    db = AutoCAD.Active.Database;
                ObjectId retVal = ObjectId.Null;
                UsingTransactionCommit(db, a =>
                {
                    // The layer table is opened for write so the new record can be added. A
                    // duplicate or invalid name makes Add throw; nothing catches it, so the
                    // exception leaves the method and the transaction is not committed.
                    LayerTable lt = GetDBObject(db.LayerTableId, OpenMode.ForWrite, db) as LayerTable;
                    LayerTableRecord ltr = new LayerTableRecord();
                    ltr.Name = layerName;
                    // All other layer properties keep the values of a new LayerTableRecord; only
                    // the name is set.
                    ObjectId layerId = lt.Add(ltr);
                    a.AddNewlyCreatedDBObject(ltr, true);
                    retVal = layerId;
                });
                return retVal;
            }
            
            // Gets the id of a layer from its name, creating the layer when the drawing lacks it
            public static ObjectId LayerId(string layerName, Database db = null)
            {
                if (db == null)
                    db = AutoCAD.Active.Database;
                ObjectId retVal = ObjectId.Null;
                // A null or empty name returns ObjectId.Null without creating anything.
                if (string.IsNullOrEmpty(layerName))
                    return retVal;
                UsingTransactionAbort(db, tr =>
                {
                    LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                    // Has and the indexer look the name up in the layer table; a found layer's id
                    // is kept.
                    if (lt.Has(layerName))
                        retVal = lt[layerName];
                });
                // Creation runs only after the lookup transaction has been aborted, so CreateLayer
                // commits in its own transaction. Calling LayerId for a missing name therefore
                // adds that layer to the drawing.
                if (retVal.IsNull)
                    retVal = CreateLayer(layerName, db);
                return retVal;
            }

            // Changes an object to a different layer
            public static bool ChangeLayer(ObjectId entityIdToModify, ObjectId layerId, Database db = null)
            {
                bool retVal = false;
                if (db == null)
                {
                    db = Active.Database;
                }
                UsingTransactionCommit(db, a =>
                {
                    try
                    {
                        // The entity is opened for write in this transaction; an id that is not an
                        // entity gives null, and the assignment below then throws into the logging
                        // catch.
                        Entity entityToModify = a.GetObject(entityIdToModify, OpenMode.ForWrite) as Entity;
                        entityToModify.LayerId = layerId;
                        // Success is confirmed by reading the layer back. Any exception is logged
                        // through the global logger and the result stays false; the transaction
                        // still commits.
                        if (entityToModify.LayerId == layerId)
                        {
                            retVal = true;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData(ex.Message));
                    }
                });            
                return retVal;
            }
            
            public static bool SetLayer(ObjectId entityId, string layerName, Database db = null)
            {
                bool retVal = false;
                // The local function is the action passed to UsingTransactionCommit. It opens the
                // entity through GetDBObject, which uses that transaction as the top transaction.
                // It has no catch, so a failure propagates out of SetLayer.
                void action(Transaction tr)
                {
                    Entity entityToModify = GetDBObject(entityId, OpenMode.ForWrite) as Entity;
                    entityToModify.Layer = layerName;
                    // Success is read back by layer name; retVal is set only after the assignment
                    // has gone through.
                    if(entityToModify.Layer == layerName)
                        retVal = true;
                }                

                if (db == null)
                    db = Active.Database;
                UsingTransactionCommit(db, action);                
                return retVal;
            }

        }
        #endregion

        #region Style Management
        
        // Functions for getting the layout style names and iding
        public static class Styles
        {
            /// <summary>
            /// Reads the table style dictionary; each entry's value is the id of a style object.
            /// The names are returned sorted, and the transaction is aborted.
            /// </summary>
            public static List<string> TableStyleNames(Database db = null)
            {
                if (db == null)
                    db = Active.Database;
                List<string> retVal = new List<string>();
                UsingTransactionAbort(db, tr =>
                {
                    DBDictionary ts = tr.GetObject(db.TableStyleDictionaryId, OpenMode.ForRead) as DBDictionary;
                    foreach (DBDictionaryEntry tstyle in ts)
                    {
                        TableStyle tsObject = tr.GetObject(tstyle.Value, OpenMode.ForRead) as TableStyle;
                        retVal.Add(tsObject.Name);
                    }
                    retVal.Sort();
                });
                return retVal;
            }
            
            /// <summary>
            /// Scans the table style dictionary for the first style whose name matches exactly.
            /// With no match the result is ObjectId.Null. The transaction is aborted because
            /// nothing is written.
            /// </summary>
            public static ObjectId TableStyleId(string tableStyleName, Database db = null)
            {
                if (db == null)
                    db = AutoCAD.Active.Database;
                ObjectId retVal = ObjectId.Null;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    DBDictionary tsDict = tr.GetObject(db.TableStyleDictionaryId, OpenMode.ForRead) as DBDictionary;
                    foreach (DBDictionaryEntry tstyle in tsDict)
                    {
                        TableStyle tsObject = tr.GetObject(tstyle.Value, OpenMode.ForRead) as TableStyle;
                        if (tsObject.Name == tableStyleName)
                        {
                            retVal =  tsObject.ObjectId;
                            break;
                        }
                    }
                    tr.Abort();
                }
                return retVal;
            }

            /// <summary>
            /// Lists text style names but skips records flagged as shape files, so only text styles
            /// appear. The names come back sorted. GetDBObject opens each record inside this
            /// lambda's transaction.
            /// </summary>
            public static List<string> TextStyleNames(Database db = null)
            {
                if (db == null)
                    db = Active.Database;
                List<string> retVal = new List<string>();
                UsingTransactionAbort(db, tr => {
                    TextStyleTable textTableSpace = GetDBObject(db.TextStyleTableId, OpenMode.ForRead, db) as TextStyleTable;
                foreach (ObjectId textStyleId in textTableSpace)
                {
                    DBObject dbo = GetDBObject(textStyleId, OpenMode.ForRead, db);
                    DBObject objTemp = GetDBObject(textStyleId, OpenMode.ForRead, db);
                    // GetDBObject gives null only for ObjectId.Null, and such an entry is skipped.
                    if (objTemp != null)
                    {
                        TextStyleTableRecord textStyle = objTemp as TextStyleTableRecord;
                        if (textStyle.IsShapeFile == false)   
                            retVal.Add(textStyle.Name);
                    }                            
                }
                retVal.Sort();
                });
                return retVal;
            }
            
            // Gets the text style id to modify a text style
            public static ObjectId TextStyleId(string textStyleName, Database db = null)
            {
                if (db == null)
                    db = Active.Database;
                ObjectId retVal = ObjectId.Null;
                UsingTransactionAbort(db, tr => {
                    TextStyleTable textTableSpace = GetDBObject(db.TextStyleTableId, OpenMode.ForRead, db) as TextStyleTable;
                    SymbolTableEnumerator en = textTableSpace.GetEnumerator();
                    while (en.MoveNext())
                    {
                        DBObject dbo = GetDBObject(en.Current, OpenMode.ForRead, db);
                        // The type test guards the cast, so any other object in the table is
                        // passed over.
                        if (dbo is TextStyleTableRecord)
                        {
                            TextStyleTableRecord textStyle = dbo as TextStyleTableRecord;
                            if (textStyle.Name == textStyleName)
                            {
                                retVal = en.Current;
                                break;
                            }
                        }
                    }
                });            
                return retVal;
            }
            
            // Gets the mleader style names
            public static List<string> MLeaderStyleNames(Database db = null)
            {
                if (db == null)
                    db = Active.Database;
                List<string> retVal = new List<string>();
                UsingTransactionAbort(db, tr => {
                    DBDictionary mlDict = tr.GetObject(db.MLeaderStyleDictionaryId, OpenMode.ForRead) as DBDictionary;
                    foreach (DBDictionaryEntry mlstyle in mlDict)
                    {
                        MLeaderStyle mlObject = tr.GetObject(mlstyle.Value, OpenMode.ForRead) as MLeaderStyle;
                        retVal.Add(mlObject.Name);
                    }
                    retVal.Sort();
                });            
                return retVal;
            }
            
            /// <summary>
            /// Compares handle values taken from the dictionary ids without opening any style. For
            /// example, a value saved earlier from a style's Handle.Value finds that style again,
            /// and an unknown value gives ObjectId.Null.
            /// </summary>
            public static ObjectId MLeaderStyleId(long mLeaderStyleHandle, Database db = null)
            {
                if (db == null)
                    db = Active.Database;
                ObjectId retVal = ObjectId.Null;
                UsingTransactionAbort(db, tr => {
                    DBDictionary mlDict = tr.GetObject(db.MLeaderStyleDictionaryId, OpenMode.ForRead) as DBDictionary;
                    foreach (DBDictionaryEntry mlstyle in mlDict)
                    {
                        if (mlstyle.Value.Handle.Value == mLeaderStyleHandle)
                        {
                            retVal = mlstyle.Value;
                            break;
                        }
                    }
                });            
                return retVal;
            }
            
            /// <summary>
            /// Opens each multileader style and returns the id of the first one whose name matches
            /// exactly, or ObjectId.Null when there is none.
            /// </summary>
            public static ObjectId MLeaderStyleId(string mLeaderStyleName, Database db = null)
            {
                if (db == null)
                    db = Active.Database;
                ObjectId retVal = ObjectId.Null;
                UsingTransactionAbort(db, tr => {
                    DBDictionary mlDict = tr.GetObject(db.MLeaderStyleDictionaryId, OpenMode.ForRead) as DBDictionary;
                    foreach (DBDictionaryEntry mlstyle in mlDict)
                    {
                        MLeaderStyle mlObject = tr.GetObject(mlstyle.Value, OpenMode.ForRead) as MLeaderStyle;
                        if (mlObject.Name == mLeaderStyleName)
                        {
                            retVal =  mlObject.ObjectId;
                            break;
                        }
                    }
                });            
                return retVal;
            }
            
            // Gets the name of a specific mleader style (probably not needed)
            public static string MLeaderStyleName(ObjectId mLeaderStyleId, Database db = null)
            {
                // Returns an empty string when no style in the dictionary has that id, so a result
                // of "" means not found.
                if (db == null)
                    db = Active.Database;
                string retVal = "";
                UsingTransactionAbort(db, tr => {
                    DBDictionary mlDict = tr.GetObject(db.MLeaderStyleDictionaryId, OpenMode.ForRead) as DBDictionary;
                    foreach (DBDictionaryEntry mlstyle in mlDict)
                    {
                        MLeaderStyle mlObject = tr.GetObject(mlstyle.Value, OpenMode.ForRead) as MLeaderStyle;
                        if (mlObject.ObjectId == mLeaderStyleId)
                        {
                            retVal = mlObject.Name;
                            break;
                        }
                    }
                });            
                return retVal;
            }
            
            // Gets the dimension style names
            public static List<string> DimensionStyleNames(Database db = null)
            {
                if (db == null)
                    db = Active.Database;
                List<string> retVal = new List<string>();
                UsingTransactionAbort(db, tr => {
                    DimStyleTable dimTable = tr.GetObject(db.DimStyleTableId, OpenMode.ForRead) as DimStyleTable;
                    foreach (ObjectId dimStyleId in dimTable)
                    {
                        DimStyleTableRecord dimRecord = tr.GetObject(dimStyleId, OpenMode.ForRead) as DimStyleTableRecord;
                        retVal.Add(dimRecord.Name);
                    }
                });            
                return retVal;
            }
            
            /// <summary>
            /// Matches the raw handle value of each table id without opening the records; with no
            /// match the result is ObjectId.Null.
            /// </summary>
            public static ObjectId DimensionStyleId(long dimensionStyleHandle, Database db = null)
            {
                if (db == null)
                    db = Active.Database;
                ObjectId retVal = ObjectId.Null;
                UsingTransactionAbort(db, tr => {
                    DimStyleTable dimTable = tr.GetObject(db.DimStyleTableId, OpenMode.ForRead) as DimStyleTable;
                    foreach (ObjectId dimStyleId in dimTable)
                    {
                        if (dimStyleId.Handle.Value == dimensionStyleHandle)
                        {
                            retVal = dimStyleId;
                            break;
                        }
                    }
                    tr.Abort();
                });            
                return retVal;
            }
            
            /// <summary>
            /// Opens each dimension style record and returns the id of the first one whose name
            /// matches exactly, or ObjectId.Null.
            /// </summary>
            public static ObjectId DimensionStyleId(string dimensionStyleName, Database db = null)
            {
                if (db == null)
                    db = Active.Database;
                ObjectId retVal = ObjectId.Null;
                UsingTransactionAbort(db, tr => {
                    DimStyleTable dimTable = tr.GetObject(db.DimStyleTableId, OpenMode.ForRead) as DimStyleTable;
                    foreach (ObjectId dimStyleId in dimTable)
                    {
                        DimStyleTableRecord dimRecord = tr.GetObject(dimStyleId, OpenMode.ForRead) as DimStyleTableRecord;
                        if (dimRecord.Name == dimensionStyleName)
                        {
                            retVal = dimStyleId;
                            break;
                        }
                    }
                });            
                return retVal;
            }
            
            // Get the current dimension style name by the id
            public static string DimensionStyleName(ObjectId dimensionStyleId, Database db = null)
            {
                if (db == null)
                    db = Active.Database;
                string retVal = "";
                UsingTransactionAbort(db, tr =>
                {
                    DimStyleTable dimTable = tr.GetObject(db.DimStyleTableId, OpenMode.ForRead) as DimStyleTable;
                    foreach (ObjectId dimStyleId in dimTable)
                    {
                        DimStyleTableRecord dimRecord = tr.GetObject(dimStyleId, OpenMode.ForRead) as DimStyleTableRecord;
                        if (dimRecord.ObjectId == dimensionStyleId)
                        {
                            retVal = dimRecord.Name;
                            break;
                        }
                    }
                });            
                return retVal;
            }
            
            // Saves the given styles into the app data of the drawing.
            public static void SaveAppDataToDrawing(List<ICollectible> allStyles, string appKey, string styleKey, Database db = null)
            {
                // Stores styles under the drawing's named objects dictionary, following the path
                // "Melmevex_Apps", then appKey, then styleKey, with one Xrecord per style keyed by
                // its Name. Every stored record is erased first, so the dictionary ends up holding
                // exactly allStyles. Undo recording is off for the whole call and switched back on
                // at the end, including after a logged exception.
                if (db == null)
                    db = Active.Database;
                // Disable undo as it could cause a crash
                db.DisableUndoRecording(true);
                try
                {
                    UsingTransactionCommit(db, tr =>
                    {
                        // The appKey dictionary is fetched or created inside this same
                        // transaction, so everything created along the path commits together with
                        // the records.
                        DBDictionary appDataDictionary = GetAppDataDictionary(appKey, db, tr);
                        if (appDataDictionary != null)
                        {
                            DBDictionary surfaceStyleDict = null;
                            if (appDataDictionary.Contains(styleKey))
                            {
                                surfaceStyleDict = tr.GetObject(appDataDictionary.GetAt(styleKey), OpenMode.ForWrite) as DBDictionary;
                            }
                            else
                            {
                                // If the upgrade to write fails, the dictionary is reopened for
                                // write through this transaction.
                                if (!appDataDictionary.IsWriteEnabled)
                                {
                                    try
                                    {
                                        appDataDictionary.UpgradeOpen();
                                    }
                                    catch (Exception)
                                    {
                                        ObjectId id = appDataDictionary.ObjectId;
                                        appDataDictionary = tr.GetObject(id, OpenMode.ForWrite) as DBDictionary;
                                    }
                                }
                                // Attempt to write to drawing
                                try
                                {
                                    surfaceStyleDict = new DBDictionary();
                                    appDataDictionary.SetAt(styleKey, surfaceStyleDict);
                                    tr.AddNewlyCreatedDBObject(surfaceStyleDict, true);
                                }
                                catch (System.Exception ex)
                                {
                                    Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData(ex.Message));
                                    // The return only leaves the lambda. The surrounding helper
                                    // still commits, keeping any dictionaries GetAppDataDictionary
                                    // created, but no records are written.
                                    return;
                                }

                            }
                            // The old ids are copied into a list before any are removed, so the
                            // dictionary is not changed while its enumerator is in use. Each old
                            // Xrecord is then removed and erased.
                            DbDictionaryEnumerator curStyleDbEnum = surfaceStyleDict.GetEnumerator();
                            List<ObjectId> oldRecordIds = new List<ObjectId>();
                            while (curStyleDbEnum.MoveNext())
                                oldRecordIds.Add(curStyleDbEnum.Current.Value);
                            foreach (ObjectId oldRecordId in oldRecordIds)
                            {
                                Xrecord xRecord = tr.GetObject(oldRecordId, OpenMode.ForWrite) as Xrecord;
                                surfaceStyleDict.Remove(xRecord.ObjectId);
                                xRecord.Erase();
                            }
                            
                            foreach (var s in allStyles)
                            {                                
                                // Every public property of the style's runtime type is stored as
                                // one ASCII string, "Name=value". For example, a Name property of
                                // "Contours" becomes "Name=Contours", and a null value becomes
                                // "Name=". The order follows the reflection property order.
                                var values = new List<System.Reflection.PropertyInfo>(s.GetType().GetProperties());
                                Xrecord surfaceStyleRecord = new Xrecord();
                                foreach (var value in values)
                                {                                    
                                    string id = value.Name + "=" + value.GetValue(s, null)?.ToString();
                                    ResultBuffer rb = new ResultBuffer();
                                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, id));
                                    surfaceStyleRecord.Append(rb);
                                }

                                // Because the dictionary was just emptied, this branch only runs
                                // for a repeated name within allStyles. In that case the later
                                // style's record replaces the earlier one, so the last style with
                                // a given name wins.
                                if (surfaceStyleDict.Contains(s.Name))
                                {
                                    surfaceStyleDict.Remove(s.Name);
                                    surfaceStyleDict.SetAt(s.Name, surfaceStyleRecord);
                                }
                                else
                                {
                                    surfaceStyleDict.SetAt(s.Name, surfaceStyleRecord);
                                }
                                tr.AddNewlyCreatedDBObject(surfaceStyleRecord, true);
                            }
                        }
                    });
                }
                catch (System.Exception ex)
                {
                    Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData(ex.Message));
                }
                db.DisableUndoRecording(false);
            }
            
            // Returns the stored styles from the app data of the drawing
            public static List<ICollectible> GetAppDataFromDrawing(List<KeyValuePair<string,Type>> appDataKeys, string appKey, Database db = null)
            {
                // Reads back what SaveAppDataToDrawing stored under appKey: each sub-dictionary
                // whose key appears in appDataKeys is walked, and every Xrecord in it becomes one
                // ICollectible. The transaction commits because GetAppDataDictionary may have to
                // create the path. Undo recording is switched off and back on as in the save path.
                if (db == null)
                    db = Active.Database;
                List<ICollectible> retVal = new List<ICollectible>();
                if (db != null)
                {
                    db.DisableUndoRecording(true);
                    try
                    {
                        UsingTransactionCommit(db, tr =>
                        {
                            // Get App Data dictionary
                            DBDictionary appDataDictionary = GetAppDataDictionary(appKey, db, tr);
                            if (appDataDictionary != null)
                            {
                                DbDictionaryEnumerator appDataDictionaryEnumerator = appDataDictionary.GetEnumerator();
                                // An appKey dictionary with no entries skips the walk, and an
                                // empty list is returned.
                                if (appDataDictionaryEnumerator.MoveNext())
                                {
                                    tr.GetObject(appDataDictionaryEnumerator.Value, OpenMode.ForWrite);
                                    DbDictionaryEnumerator curStyleDbEnum = appDataDictionary.GetEnumerator();
                                    while (curStyleDbEnum.MoveNext())
                                    {
                                        // First throws when a stored key has no entry in
                                        // appDataKeys. The outer catch logs it and the method
                                        // returns only the styles collected before that key.
                                        var type = appDataKeys.Where(x => x.Key == curStyleDbEnum.Current.Key).First();
                                        if (type.Key != "")
                                        {
                                            var stylesDict = tr.GetObject(curStyleDbEnum.Value, OpenMode.ForRead) as DBDictionary;
                                            DbDictionaryEnumerator styleDbEnum = stylesDict.GetEnumerator();
                                            while (styleDbEnum.MoveNext())
                                            {
                                                DBObject obj = tr.GetObject(styleDbEnum.Value, OpenMode.ForRead);
                                                if (obj is Xrecord x)
                                                {
                                                    List<KeyValuePair<string, object>> dataCommandList = new List<KeyValuePair<string, object>>();
                                                    ICollectible collectible = new CollectibleBase();
                                                    foreach (var d in x)
                                                    {
                                                        // Each stored string is split at '='. For example,
                                                        // "Name=Contours" gives ("Name", "Contours");
                                                        // "A=b=c" keeps only "b"; a string with no '='
                                                        // throws on split[1] into the outer catch. All
                                                        // values come back as strings.
                                                        string[] split = d.Value.ToString().Split('=');
                                                        dataCommandList.Add(new KeyValuePair<string, object>(split[0], split[1]));
                                                    }
                                                    // Only the key "Melmevex_SurfStatLabels" builds a
                                                    // SurfaceStatisticLabelStyle from the pairs. Any
                                                    // other key adds an empty CollectibleBase, so the
                                                    // returned list still has one item per Xrecord.
                                                    switch (type.Key)
                                                    {   
                                                        case "Melmevex_SurfStatLabels":
                                                            collectible = new SurfaceStatisticLabelStyle(dataCommandList);
                                                            break;
                                                        default:
                                                            break;
                                                    }
                                                    retVal.Add(collectible);
                                                }
                                            }
                                        }
                                    }
                                }                                
                            }
                        });
                    }
                    catch (System.Exception ex)
                    {
                        Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData(ex.Message));
                    }
                    db.DisableUndoRecording(false);
                }
                return retVal;
            }
            
            // Returns the App Dictionary that contains the App Data
            public static DBDictionary GetAppDataDictionary(string appKeyName, Database db = null, Transaction tr = null)
            {
                // Returns the dictionary at "Melmevex_Apps" and then appKeyName under the named
                // objects dictionary, creating either level when it is missing, so it never
                // returns an existing-but-missing path. Failures are logged and give null.
                if (db == null)
                    db = Active.Database;
                DBDictionary retVal = null;
                if (db != null)
                {
                    // Disable undo as it could cause a crash
                    db.DisableUndoRecording(true);
                    try
                    {
                        bool newTrans = false;
                        if (tr == null)
                        {
                            // An active top transaction belongs to the caller and is used as is.
                            // Only a transaction started here is committed and disposed below.
                            tr = db.TransactionManager.TopTransaction;
                            if (tr == null)
                            {
                                tr = db.TransactionManager.StartTransaction();
                                newTrans = true;
                            }
                        }
                        // Get NamedObjectsDictionary
                        DBDictionary namedObjectDict = tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                        DBDictionary appDataDictionary = null;
                        // Check for app data dictionary
                        if (namedObjectDict.Contains("Melmevex_Apps"))
                        {
                            // The existing app dictionary is opened for write so a missing
                            // sub-dictionary can be added to it without a further upgrade.
                            appDataDictionary = tr.GetObject(namedObjectDict.GetAt("Melmevex_Apps"), OpenMode.ForWrite) as DBDictionary;
                        }
                        else
                        {
                            // Create app data dictionary if it does not exist
                            appDataDictionary = new DBDictionary();
                            // The named objects dictionary is opened for read above, so it is
                            // upgraded before the new entry is set.
                            namedObjectDict.UpgradeOpen();
                            namedObjectDict.SetAt("Melmevex_Apps", appDataDictionary);
                            tr.AddNewlyCreatedDBObject(appDataDictionary, true);
                        }
                        if (appDataDictionary != null)
                        {
                            // Check if subdictionary exists, if not create it
                            DBDictionary surfaceStyleDictionary = null;
                            if (appDataDictionary.Contains(appKeyName))
                            {
                                surfaceStyleDictionary = tr.GetObject(appDataDictionary.GetAt(appKeyName), OpenMode.ForWrite) as DBDictionary;
                            }
                            else
                            {
                                surfaceStyleDictionary = new DBDictionary();
                                // A newly created app dictionary is already writable, so this
                                // upgrade is needed only when the dictionary was found and opened
                                // in some other way.
                                if (!appDataDictionary.IsWriteEnabled)
                                {
                                    appDataDictionary.UpgradeOpen();
                                }
                                appDataDictionary.SetAt(appKeyName, surfaceStyleDictionary);
                                tr.AddNewlyCreatedDBObject(surfaceStyleDictionary, true);
                            }
                            // The returned dictionary is open for write in tr. When this method
                            // started the transaction itself, it commits and disposes it before
                            // returning, so the caller gets an object from a finished transaction;
                            // the save and read paths pass their own transaction instead.
                            retVal = surfaceStyleDictionary;
                        }
                        if (newTrans)
                        {
                            tr.Commit();
                            tr.Dispose();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData(ex.Message));
                    }
                    db.DisableUndoRecording(false);
                }
                return retVal;
            }           
        }
        #endregion


        #region Graphings
        
        /// <summary>
        /// Manages temporary on-screen markers through the TransientManager. These are not added to
        /// the drawing database and are not saved. Every marker drawn is also kept in _markers so
        /// ClearMarkers can remove them all at once.
        /// </summary>
        public static class Graphics
        {
            /// <summary>
            /// Static and shared by every caller and document, so ClearMarkers removes markers
            /// drawn by any caller, not only the most recent one.
            /// </summary>
            static DBObjectCollection _markers = new DBObjectCollection();
            
            /// <summary>
            /// Adds one marker as a transient in the given mode and records it in _markers. The
            /// marker must stay alive until it is erased, because ClearMarkers and RemoveMarker
            /// dispose it.
            /// </summary>
            public static void DrawMarker(Drawable marker, TransientDrawingMode mode = TransientDrawingMode.Highlight)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    IntegerCollection intCol = new IntegerCollection();
                    TransientManager tm = TransientManager.CurrentTransientManager;
                    _markers.Add(marker as DBObject);
                    tm.AddTransient(marker, mode, 128, intCol);
                });
            }
            
            /// <summary>
            /// Same as DrawMarker for each item in order; an empty list adds nothing.
            /// </summary>
            public static void DrawMarkers(List<Drawable> markers, TransientDrawingMode mode = TransientDrawingMode.Highlight)
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    IntegerCollection intCol = new IntegerCollection();
                    TransientManager tm = TransientManager.CurrentTransientManager;
                    foreach (var marker in markers)
                    {
                        _markers.Add(marker as DBObject);
                        tm.AddTransient(marker, mode, 128, intCol);
                    }
                });
            }
            
            /// <summary>
            /// Erases each recorded marker from the screen, disposes it, and then empties the
            /// collection. Markers passed to ClearMarkers or RemoveMarker must not be used
            /// afterwards.
            /// </summary>
            public static void ClearMarkers()
            {
                IntegerCollection intCol = new IntegerCollection();
                TransientManager tm = TransientManager.CurrentTransientManager;
                foreach (DBObject marker in _markers)
                {
                    tm.EraseTransient(marker as Drawable, intCol);
                    marker.Dispose();
                }
                _markers.Clear();
            }
            
            /// <summary>
            /// Erases and disposes one marker and drops it from _markers. Calling ClearMarkers
            /// later does not touch it again, because it is no longer in the collection.
            /// </summary>
            public static void RemoveMarker(Drawable marker)
            {
                IntegerCollection intCol = new IntegerCollection(); 
                TransientManager.CurrentTransientManager.EraseTransient(marker, intCol);
                _markers.Remove(marker as DBObject);
                marker.Dispose();
            }
        }
        #endregion
    }
}

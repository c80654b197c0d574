/*
 * Exposes the properties of one layer record in the active AutoCAD drawing through ILayer, holding
 * only that record's ObjectId. Each getter opens the record for read inside a lambda passed to
 * UsingTransactionAbort and copies the value out through a captured local. Each setter opens the
 * record for write inside a lambda passed to UsingTransactionCommit. Nothing is cached, so every
 * access goes back to Active.Database. Every accessor catches all exceptions and logs them at
 * Error level with the property name without rethrowing; getters then return a fixed fallback and
 * setters simply return. The three constructors differ only in how the ObjectId is found, and none
 * of them checks it.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using CalviVex.Modules;
using static SolsaTix.Classes.AutoCAD;
using MELMEVEX_Logger.Enums;
using MELMEVEX_Logger;
using LorroRen.Interfaces;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;

namespace SolsaTix.Objects
{
    /// <summary>
    /// A wrapper class for AutoCAD LayerTableRecord.
    /// </summary>
    public class Layer : ILayer
    {
        /// <summary>
        /// The only state the wrapper keeps. It is set once by a constructor, and public code may
        /// reassign it. A bad or stale id is not detected at construction; it only shows up later
        /// as logged errors and fallback values from the properties.
        /// </summary>
        public ObjectId LayerId;
        /// <summary>
        /// The display name of the layer
        /// </summary>
        public string Name
        {
            get
            {
                // Fallback returned when the read fails. It is declared outside the lambda so the
                // lambda can assign it as a captured variable.
                string retVal = "";
                // Active.Database is evaluated on every call, so LayerId must belong to whichever
                // database it returns at that moment. The "as" cast yields null for a non-layer
                // id, and the following member access then throws, which lands in the catch below.
                try { UsingTransactionAbort(Active.Database, tr => { LayerTableRecord layerRecord = tr.GetObject(LayerId, OpenMode.ForRead) as LayerTableRecord; retVal = layerRecord.Name; }); }
                catch (Exception e) { Globals.Application.Logger.Current.Add(new LogData(
                    e.Message,
                    MELMEVEX_Logger.Enums.LogLevel.Error,
                    "Name",
                    @"C:\Users\devuser\source\repos\VelsaBex\SurfaceProductivityTools\src\SolsaTix\SharedCore\Objects\Layer.cs",
                    55
                )); }
                // Either the name read inside the lambda or the empty-string fallback; callers
                // cannot tell a failed read from an empty result.
                return retVal;
            }
            set
            {
                // Any rejection of the new name, such as a conflict or invalid text, surfaces as
                // an exception that is logged here, so the caller sees no error.
                try { UsingTransactionCommit(Active.Database, tr => (tr.GetObject(LayerId, OpenMode.ForWrite) as LayerTableRecord).Name = value); }
                catch (Exception e) { Globals.Application.Logger.Current.Add(new LogData(
                    e.Message,
                    MELMEVEX_Logger.Enums.LogLevel.Error,
                    "Name",
                    @"C:\Users\devuser\source\repos\VelsaBex\SurfaceProductivityTools\src\SolsaTix\SharedCore\Objects\Layer.cs",
                    72
                )); }
            }
        }
        /// <summary>
        /// A description of the layer.
        /// </summary>
        public string Description
        {
            get
            {
                // Empty string doubles as the failure value, the same as for Name.
                string retVal = "";
                // Same read pattern as Name: a read-only open, with the value carried out through
                // the captured local.
                try { UsingTransactionAbort(Active.Database, tr => { LayerTableRecord layerRecord = tr.GetObject(LayerId, OpenMode.ForRead) as LayerTableRecord; retVal = layerRecord.Description; }); }
                catch (Exception e) { Globals.Application.Logger.Current.Add(new LogData(
                    e.Message,
                    MELMEVEX_Logger.Enums.LogLevel.Error,
                    "Description",
                    @"C:\Users\devuser\source\repos\VelsaBex\SurfaceProductivityTools\src\SolsaTix\SharedCore\Objects\Layer.cs",
                    92
                )); }
                return retVal;
            }
            set {
                // Writes the description in a single committing transaction; a failure is logged
                // only.
                try { UsingTransactionCommit(Active.Database, tr => (tr.GetObject(LayerId, OpenMode.ForWrite) as LayerTableRecord).Description = value); }
                catch (Exception e) { Globals.Application.Logger.Current.Add(new LogData(
                    e.Message,
                    MELMEVEX_Logger.Enums.LogLevel.Error,
                    "Description",
                    @"C:\Users\devuser\source\repos\VelsaBex\SurfaceProductivityTools\src\SolsaTix\SharedCore\Objects\Layer.cs",
                    109
                )); }
            }
        }
        /// <summary>
        /// The display color of the layer.
        /// </summary>
        public object Color
        {
            get
            {
                // The fallback is a boxed int, not a Color object, so consumers of this property
                // must handle both types.
                object retVal = 7;
                // On success the returned object is the record's Autodesk.AutoCAD.Colors.Color
                // instance, boxed as object.
                try { UsingTransactionAbort(Active.Database, tr => { LayerTableRecord layerRecord = tr.GetObject(LayerId, OpenMode.ForRead) as LayerTableRecord; retVal = layerRecord.Color; }); }
                catch (Exception e) { Globals.Application.Logger.Current.Add(new LogData(
                    e.Message,
                    MELMEVEX_Logger.Enums.LogLevel.Error,
                    "Color",
                    @"C:\Users\devuser\source\repos\VelsaBex\SurfaceProductivityTools\src\SolsaTix\SharedCore\Objects\Layer.cs",
                    129
                )); }
                // Returns either the record's Color or the int fallback described above.
                return retVal;
            }
            set
            {
                // The explicit cast requires the value to be an Autodesk.AutoCAD.Colors.Color.
                // Passing an int such as the getter's own fallback throws InvalidCastException
                // inside the lambda, and that exception is only logged.
                try { UsingTransactionCommit(Active.Database, tr => (tr.GetObject(LayerId, OpenMode.ForWrite) as LayerTableRecord).Color = (Autodesk.AutoCAD.Colors.Color)value); }
                catch (Exception e) { Globals.Application.Logger.Current.Add(new LogData(
                    e.Message,
                    MELMEVEX_Logger.Enums.LogLevel.Error,
                    "Color",
                    @"C:\Users\devuser\source\repos\VelsaBex\SurfaceProductivityTools\src\SolsaTix\SharedCore\Objects\Layer.cs",
                    146
                )); }
            }
        }
        /// <summary>
        /// The display name of the LineType.
        /// </summary>
        public string LineType
        {
            get
            {
                // Returned when the lookup fails.
                string retVal = "Continuous";
                // The record stores only the linetype's ObjectId, so the name comes from the
                // object that the Linetype helper returns for that id.
                try { UsingTransactionAbort(Active.Database, tr => { LayerTableRecord layerRecord = tr.GetObject(LayerId, OpenMode.ForRead) as LayerTableRecord; retVal = Linetype(layerRecord.LinetypeObjectId).Name; }); }
                catch (Exception e) { Globals.Application.Logger.Current.Add(new LogData(
                    e.Message,
                    MELMEVEX_Logger.Enums.LogLevel.Error,
                    "LineType",
                    @"C:\Users\devuser\source\repos\VelsaBex\SurfaceProductivityTools\src\SolsaTix\SharedCore\Objects\Layer.cs",
                    166
                )); }
                // Either the resolved linetype name or the fallback.
                return retVal;
            }
            set
            {
                // The database is declared outside the try so that a single Active.Database value
                // is captured once.
                Database db = null;
                // Using the same db for the transaction and for the LineTypeId lookup keeps the
                // linetype id and the layer in one database. Any exception from the lookup, such
                // as an unresolved name, is caught and logged like the other setters.
                try { db = Active.Database; UsingTransactionCommit(db, tr => (tr.GetObject(LayerId, OpenMode.ForWrite) as LayerTableRecord).LinetypeObjectId = LineTypeId(value, db)); }
                catch (Exception e) { Globals.Application.Logger.Current.Add(new LogData(
                    e.Message,
                    MELMEVEX_Logger.Enums.LogLevel.Error,
                    "LineType",
                    @"C:\Users\devuser\source\repos\VelsaBex\SurfaceProductivityTools\src\SolsaTix\SharedCore\Objects\Layer.cs",
                    183
                )); }
            }
        }
        /// <summary>
        /// The display name of the LineWeight.
        /// </summary>
        public string LineWeight
        {
            get
            {
                // Returned when the read fails.
                string retVal = "Default";
                // LineWeight is an AutoCAD enum, so ToString gives the enum member's name. A value
                // with no named member would come out as its number instead.
                try { UsingTransactionAbort(Active.Database, tr => { LayerTableRecord layerRecord = tr.GetObject(LayerId, OpenMode.ForRead) as LayerTableRecord; retVal = layerRecord.LineWeight.ToString();  }); }
                catch (Exception e) { Globals.Application.Logger.Current.Add(new LogData(
                    e.Message,
                    MELMEVEX_Logger.Enums.LogLevel.Error,
                    "LineWeight",
                    @"C:\Users\devuser\source\repos\VelsaBex\SurfaceProductivityTools\src\SolsaTix\SharedCore\Objects\Layer.cs",
                    203
                )); }
                // Either the enum name or the fallback string.
                return retVal;
            }
            // The incoming string is converted by GetLineWeight before assignment. Whether it
            // accepts every string the getter produces depends on that helper.
            set
            {
                // A conversion failure inside GetLineWeight surfaces here as a logged exception.
                try { UsingTransactionCommit(Active.Database, tr => (tr.GetObject(LayerId, OpenMode.ForWrite) as LayerTableRecord).LineWeight = GetLineWeight(value)); }
                catch (Exception e) { Globals.Application.Logger.Current.Add(new LogData(
                    e.Message,
                    MELMEVEX_Logger.Enums.LogLevel.Error,
                    "LineWeight",
                    @"C:\Users\devuser\source\repos\VelsaBex\SurfaceProductivityTools\src\SolsaTix\SharedCore\Objects\Layer.cs",
                    220
                )); }
            }
        }
        /// <summary>
        /// the transparency value of the layer.
        /// </summary>
        public int Transparency
        {
            get
            {
                // Returned when the read fails.
                int retVal = 0;
                // Returns the raw Alpha byte, so results range from 0 to 255.
                try { UsingTransactionAbort(Active.Database, tr => { LayerTableRecord layerRecord = tr.GetObject(LayerId, OpenMode.ForRead) as LayerTableRecord; retVal = layerRecord.Transparency.Alpha; }); }
                catch (Exception e) { Globals.Application.Logger.Current.Add(new LogData(
                    e.Message,
                    MELMEVEX_Logger.Enums.LogLevel.Error,
                    "Transparency",
                    @"C:\Users\devuser\source\repos\VelsaBex\SurfaceProductivityTools\src\SolsaTix\SharedCore\Objects\Layer.cs",
                    240
                )); }
                // Either the alpha byte widened to int or the fallback of zero.
                return retVal;
            }
            set
            {
                // The int is narrowed with a (byte) cast, which in the default unchecked context
                // wraps instead of failing. For example, 300 becomes 44 (300 − 256), and −1
                // becomes 255. Values outside 0–255 are therefore stored silently as different
                // alphas.
                try { UsingTransactionCommit(Active.Database, tr => { LayerTableRecord layerRecord = tr.GetObject(LayerId, OpenMode.ForWrite) as LayerTableRecord; Transparency transparent = new Transparency((byte)value); layerRecord.Transparency = transparent; }); }
                catch (Exception e) { Globals.Application.Logger.Current.Add(new LogData(
                    e.Message,
                    MELMEVEX_Logger.Enums.LogLevel.Error,
                    "Transparency",
                    @"C:\Users\devuser\source\repos\VelsaBex\SurfaceProductivityTools\src\SolsaTix\SharedCore\Objects\Layer.cs",
                    258
                )); }
            }
        }
        /// <summary>
        /// A value indicating if the layer is "On"
        /// </summary>
        public bool On
        {
            get
            {
                // The fallback reports the layer as off when the read fails.
                bool retVal = false;
                // AutoCAD stores the opposite flag, IsOff, so the value is negated on read.
                try { UsingTransactionAbort(Active.Database, tr => { LayerTableRecord layerRecord = tr.GetObject(LayerId, OpenMode.ForRead) as LayerTableRecord; retVal = !layerRecord.IsOff; }); }
                catch (Exception e) { Globals.Application.Logger.Current.Add(new LogData(
                    e.Message,
                    MELMEVEX_Logger.Enums.LogLevel.Error,
                    "On",
                    @"C:\Users\devuser\source\repos\VelsaBex\SurfaceProductivityTools\src\SolsaTix\SharedCore\Objects\Layer.cs",
                    278
                )); }
                // Either the negated IsOff flag or the fallback.
                return retVal;
            }
            set {
                // The value is negated on write as well, so setting On to true clears IsOff.
                try { UsingTransactionCommit(Active.Database, tr => (tr.GetObject(LayerId, OpenMode.ForWrite) as LayerTableRecord).IsOff = !value); }
                catch (Exception e) { Globals.Application.Logger.Current.Add(new LogData(
                    e.Message,
                    MELMEVEX_Logger.Enums.LogLevel.Error,
                    "On",
                    @"C:\Users\devuser\source\repos\VelsaBex\SurfaceProductivityTools\src\SolsaTix\SharedCore\Objects\Layer.cs",
                    295
                )); }
            }
        }
        /// <summary>
        /// A value indicating if the layer is "Frozen"
        /// </summary>
        public bool Frozen
        {
            get
            {
                // The fallback reports the layer as not frozen when the read fails.
                bool retVal = false;
                // Reads IsFrozen directly, with no inversion.
                try { UsingTransactionAbort(Active.Database, tr => { LayerTableRecord layerRecord = tr.GetObject(LayerId, OpenMode.ForRead) as LayerTableRecord; retVal = layerRecord.IsFrozen; }); }
                catch (Exception e) { Globals.Application.Logger.Current.Add(new LogData(
                    e.Message,
                    MELMEVEX_Logger.Enums.LogLevel.Error,
                    "Frozen",
                    @"C:\Users\devuser\source\repos\VelsaBex\SurfaceProductivityTools\src\SolsaTix\SharedCore\Objects\Layer.cs",
                    315
                )); }
                // Either the IsFrozen value or the fallback.
                return retVal;
            }
            set
            {
                // Writes IsFrozen directly. An error raised by AutoCAD for this layer is caught
                // and logged like the other setters.
                try { UsingTransactionCommit(Active.Database, tr => (tr.GetObject(LayerId, OpenMode.ForWrite) as LayerTableRecord).IsFrozen = value); }
                catch (Exception e) { Globals.Application.Logger.Current.Add(new LogData(
                    e.Message,
                    MELMEVEX_Logger.Enums.LogLevel.Error,
                    "Frozen",
                    @"C:\Users\devuser\source\repos\VelsaBex\SurfaceProductivityTools\src\SolsaTix\SharedCore\Objects\Layer.cs",
                    332
                )); }
            }
        }
        /// <summary>
        /// A value indicating if the layer is "Plottable"
        /// </summary>
        public bool Plottable {
            get {
                // The fallback reports the layer as not plottable when the read fails.
                bool retVal = false;
                // Reads IsPlottable through the same read-only pattern as the other getters.
                try { UsingTransactionAbort(Active.Database, tr => { LayerTableRecord layerRecord = tr.GetObject(LayerId, OpenMode.ForRead) as LayerTableRecord; retVal = layerRecord.IsPlottable; }); }
                catch (Exception e) { Globals.Application.Logger.Current.Add(new LogData(
                    e.Message,
                    MELMEVEX_Logger.Enums.LogLevel.Error,
                    "Plottable",
                    @"C:\Users\devuser\source\repos\VelsaBex\SurfaceProductivityTools\src\SolsaTix\SharedCore\Objects\Layer.cs",
                    352
                )); }
                // Either the IsPlottable value or the fallback.
                return retVal;
            }
            set
            {
                // Writes IsPlottable in its own committing transaction. Setting several properties
                // therefore makes one separate transaction per property, not one combined change.
                try { UsingTransactionCommit(Active.Database, tr => (tr.GetObject(LayerId, OpenMode.ForWrite) as LayerTableRecord).IsPlottable = value); }
                catch (Exception e) { Globals.Application.Logger.Current.Add(new LogData(
                    e.Message,
                    MELMEVEX_Logger.Enums.LogLevel.Error,
                    "Plottable",
                    @"C:\Users\devuser\source\repos\VelsaBex\SurfaceProductivityTools\src\SolsaTix\SharedCore\Objects\Layer.cs",
                    369
                )); }
            }
        }

        /// <summary>
        /// Initialize a new Layer using and existing LayerId.
        /// </summary>
        public Layer(ObjectId layerId) => LayerId = layerId;

        /// <summary>
        /// Initialize a new Layer using and existing LayerRecord.
        /// </summary>
        public Layer(LayerTableRecord layerRecord) => LayerId = layerRecord.ObjectId;

        /// <summary>
        /// Initialize a new Layer using an existing layer name.
        /// </summary>
        public Layer(string layerName) => LayerId = Layers.LayerId(layerName);
    }
}

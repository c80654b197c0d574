/*
 * Provides the common base for style wrappers that are identified only by an ObjectId. Equality
 * and hashing use that id alone, so two wrappers built for the same style compare equal and hash
 * alike in sets and Contains checks. Name reads and writes a Civil 3D style, with each access in
 * its own committed transaction on the active database. Name, ObjectId and ID hide DBObject's
 * members with `new`, so they apply only through references typed as StyleBase or a subclass.
 */
using Autodesk.AutoCAD.DatabaseServices;
using MELMEVEX_Logger;
using MELMEVEX_Logger.Enums;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;
using CalviVex.Modules;
using System;

namespace SolsaTix.Objects.Styles
{
    [Serializable]
    public abstract class StyleBase : DBObject, IStyle, IEquatable<StyleBase>
    {
        private readonly ObjectId _styleId;

        /// <summary>
        /// A null argument throws on the field access; the catch logs it and returns false, so
        /// Equals(null) is false.
        /// </summary>
        public bool Equals(StyleBase other)
        {
            try
            {
                return _styleId == other._styleId;
            }
            catch (Exception e)
            {
                Globals.Application.Logger.Current.Add(
                    new LogData(e.Message, LogLevel.Error, "Equals",
                        "C:\\Users\\devuser\\source\\repos\\ExampleWorks\\SurfaceProductivityTools\\src\\SolsaTix\\SharedCore\\Objects\\Styles\\StyleBase.cs",
                        53));
                return false;
            }
        }

        /// <summary>
        /// Any object that is not a StyleBase becomes null through `as` and then takes the same
        /// false path.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as StyleBase);

        public override int GetHashCode()
        {
            // Hashes only the id, plus a constant, so wrappers with equal ids give equal hashes,
            // which matches Equals.
            return 241822014 + _styleId.GetHashCode();
        }

        public new string Name
        {
            get
            {
                string retVal = null;
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    Autodesk.Civil.DatabaseServices.Styles.StyleBase style =
                        tr.GetObject(_styleId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.StyleBase;

                    retVal = style.Name;
                });

                return retVal;
            }
            set
            {
                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    Autodesk.Civil.DatabaseServices.Styles.StyleBase style =
                        tr.GetObject(_styleId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.StyleBase;

                    // The style is opened for read first and upgraded only when the name actually
                    // changes, so setting the same name causes no write open.
                    if (style.Name != value)
                    {
                        style.UpgradeOpen();
                        style.Name = value;
                    }
                });
            }
        }

        /// <summary>
        /// Returns the id given to the constructor instead of DBObject's id.
        /// </summary>
        public new ObjectId ObjectId => _styleId;

        public new long ID => ObjectId.Handle.Value;

        public StyleBase(ObjectId styleId)
        {
            _styleId = styleId;
        }
    }
}

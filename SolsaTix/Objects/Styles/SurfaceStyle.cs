/*
 * Wraps a Civil 3D surface style identified by its ObjectId and exposes its name, its contour
 * colour-scheme flag and its display styles through ISurfaceStyle. No style values are cached.
 * Every getter and setter opens the style again inside its own
 * Classes.AutoCAD.UsingTransactionCommit call against the active document's database, so each
 * access sees current drawing data and each read costs a transaction. When the id is ObjectId.Null
 * or the object does not cast to a Civil surface style, getters fall back to an empty string,
 * false or null, and setters do nothing.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using LorroRen.Enums;
using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Styles;
using SolsaTix.Classes;
using SolsaTix.Objects.Styles;
using System;

namespace SolsaTix.Objects.Styles
{
    public class SurfaceStyle : DBObject, ISurfaceStyle
    {
        #region Private Fields

        /// <summary>
        /// Set once in the constructor, this is the only link to the drawing; ObjectId.Null makes
        /// every property fall back to its default.
        /// </summary>
        ObjectId _styleId;
        /// <summary>
        /// Created in the constructor only for a non-null id, so DisplayStyle returns null
        /// otherwise.
        /// </summary>
        ISurfaceDisplayStyle _displayStyle;

        #endregion

        public long ID => base.ObjectId.Handle.Value;

        public string Name
        {
            get
            {
                string retVal = "";
                if (_styleId != ObjectId.Null)
                {
                    // retVal is captured by the lambda, so it changes only if the callback runs
                    // and the opened object is a surface style; otherwise the empty string is
                    // returned.
                    Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, new Action<Transaction>((tr) =>
                    {
                        Autodesk.Civil.DatabaseServices.Styles.SurfaceStyle Style = tr.GetObject(_styleId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.SurfaceStyle;
                        if (Style != null)
                        {
                            retVal = Style.Name;
                        }
                    }));
                }
                return retVal;
            }
            set
            {
                if (_styleId != ObjectId.Null)
                {
                    Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, new Action<Transaction>((tr) =>
                    {
                        // The style is opened for write so the name can be assigned within the
                        // same transaction the helper runs.
                        Autodesk.Civil.DatabaseServices.Styles.SurfaceStyle Style = tr.GetObject(_styleId, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Styles.SurfaceStyle;
                        if (Style != null)
                        {
                            Style.Name = value;
                        }
                    }));
                }
            }
        }

        public ISurfaceDisplayStyle DisplayStyle => _displayStyle;

        public bool ContourStyleUseColorScheme
        {
            get
            {
                bool retVal = false;
                if (_styleId != ObjectId.Null)
                {
                    Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, new Action<Transaction>((tr) =>
                    {
                        Autodesk.Civil.DatabaseServices.Styles.SurfaceStyle Style = tr.GetObject(_styleId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.SurfaceStyle;
                        if (Style != null)
                        {
                            // The flag lives on the style's ContourStyle sub-object, read inside
                            // the same transaction that opened the style.
                            retVal = Style.ContourStyle.UseColorScheme;
                        }
                    }));
                }
                return retVal;
            }
            set
            {
                if (_styleId != ObjectId.Null)
                {
                    Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, new Action<Transaction>((tr) =>
                    {
                        Autodesk.Civil.DatabaseServices.Styles.SurfaceStyle Style = tr.GetObject(_styleId, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Styles.SurfaceStyle;
                        if (Style != null)
                        {
                            Style.ContourStyle.UseColorScheme = value;
                        }
                    }));
                }
            }
        }

        public SurfaceStyle(ObjectId styleId) : base(styleId)
        {
            _styleId = styleId;
            if (styleId != ObjectId.Null)
            {
                _displayStyle = new SurfaceDisplayStyles(_styleId);
            }
        }

        /// <summary>
        /// This is an explicit interface implementation: the int is cast to SurfaceDisplayStyleType
        /// without a range check, and the DisplayStyle is handed back typed as object.
        /// </summary>
        object ISurfaceStyle.GetDisplayStyle(int displayStyleType, ObjectDisplayView objectDisplayView)
        {
            return GetDisplayStyle((SurfaceDisplayStyleType)displayStyleType, objectDisplayView);
        }

        private DisplayStyle GetDisplayStyle(SurfaceDisplayStyleType displayStyleType, ObjectDisplayView objectDisplayView)
        {
            DisplayStyle retVal = null;
            if (_styleId != ObjectId.Null)
            {
                Classes.AutoCAD.UsingTransactionCommit(Classes.AutoCAD.Active.Database, new Action<Transaction>((tr) =>
                {
                    // The style is opened for write, so the display style returned comes from a
                    // write-open style object.
                    Autodesk.Civil.DatabaseServices.Styles.SurfaceStyle Style = tr.GetObject(_styleId, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Styles.SurfaceStyle;
                    if (Style != null)
                    {
                        // Plan and Model select by displayStyleType. Section ignores
                        // displayStyleType and returns the single section display style. Any other
                        // view leaves retVal null.
                        switch (objectDisplayView)
                        {
                            case ObjectDisplayView.Plan:
                                {
                                    retVal = Style.GetDisplayStylePlan(displayStyleType);
                                }
                                break;
                            case ObjectDisplayView.Model:
                                {
                                    retVal = Style.GetDisplayStyleModel(displayStyleType);
                                }
                                break;
                            case ObjectDisplayView.Section:
                                {
                                    retVal = Style.GetDisplayStyleSection();
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }));
            }
            return retVal;
        }
    }
}

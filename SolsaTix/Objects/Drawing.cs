/*
 * Wraps one drawing database and its Civil 3D document, exposing file details, the saved flag,
 * name lists of layers, styles and Civil objects, external references and per-document user data.
 * Most list properties pass _database or _civilDocument to the shared Classes.AutoCAD and
 * Classes.Civil3D helpers on each read, so every access queries the drawing again. Constructors
 * bind a given database, a document's database or the active drawing, then attach save event
 * handlers. Two drawings count as equal when their database file names match.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using MELMEVEX_Logger.Enums;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Settings;
using LorroRen.Interfaces.Styles;
using SolsaTix.Modules;
using CalviVex.Modules;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using coll = CysaVia;

namespace SolsaTix.Objects
{
    public class Drawing : IDrawing, IEquatable<IDrawing>, IEqualityComparer<IDrawing>
    {
        #region Private Fields

        /// <summary>
        /// Set only by the constructors. It stays null when the Document constructor receives null.
        /// </summary>
        private Database _database;
        private CivilDocument _civilDocument;

        #endregion Private Fields


        #region Public Properties

        public Database Database => _database;
        /// <summary>
        /// Reads DBMOD from the application's current document, which may not be _database. A value
        /// of 0 means no unsaved changes. The setter writes 1 for false and 0 for true.
        /// </summary>
        public bool IsSaved
        {
            get => (int)Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("DBMOD") == 0;
            set
            {
                var val = value == false ? 1 : 0;
                Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable("DBMOD", val);
            }
        }
        /// <summary>
        /// Checks only that some document is active, without consulting _database.
        /// </summary>
        public bool IsValid => Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.CurrentDocument != null;
        /// <summary>
        /// Takes the file name without folder or extension, so "site.dwg" gives "site". Path
        /// returns the containing folder of the same file name.
        /// </summary>
        public string Name => System.IO.Path.GetFileNameWithoutExtension(_database.Filename);
        public string Path => Directory.GetParent(_database.Filename).FullName;
        public bool UnitIsFeet => Classes.Civil3D.Settings.DrawingSettings.UnitZoneSettings.DrawingUnitIsFeet(_civilDocument);
        
        public List<string> LayerNames => Classes.AutoCAD.Layers.LayerNames(_database);
        public List<string> DimensionStyleNames => Classes.AutoCAD.Styles.DimensionStyleNames(_database);
        public List<string> TextStyleNames => Classes.AutoCAD.Styles.TextStyleNames(_database);
        public List<string> MLeaderStyleNames => Classes.AutoCAD.Styles.MLeaderStyleNames(_database);
        /// <summary>
        /// TableStyleStrings and TableStyleNames both call the same helper and return the same
        /// names.
        /// </summary>
        public List<string> TableStyleStrings => Classes.AutoCAD.Styles.TableStyleNames(_database);
        public List<string> TableStyleNames => Classes.AutoCAD.Styles.TableStyleNames(_database);
        public List<string> SurfaceStyleNames => Classes.Civil3D.Styles.SurfaceStyleNames(_civilDocument);
        public List<string> SurfaceNames => Classes.Civil3D.SurfaceNames(false, _civilDocument);
        public List<string> NonVolumeSurfaceNames => Classes.Civil3D.NonVolumeSurfaceNames(_civilDocument);
        public List<string> AlignmentNames => Classes.Civil3D.AlignmentNames(_civilDocument);
        public List<string> AlignmentStyles => Classes.Civil3D.Styles.AlignmentStyleNames(_civilDocument);
        public List<string> FeatureLineStyleNames => Classes.Civil3D.Styles.FeatureLineStyleNames(_civilDocument);
        public List<string> SitesNames => Classes.Civil3D.SiteNames(_civilDocument);
        public List<string> SurfaceLabelContourStyleNames => Classes.Civil3D.LabelStyles.SurfaceLabelStyleContourNames(_civilDocument);
        public List<string> SurfaceLabelSpotStyleNames => Classes.Civil3D.LabelStyles.SurfaceLabelStyleSpotNames(_civilDocument);
        public List<string> SurfaceLabelSpotMarkerStyleNames => Classes.Civil3D.Styles.MarkerStyleNames(_civilDocument);
        public List<string> SurfaceLabelSlopeStyleNames => Classes.Civil3D.LabelStyles.SurfaceLabelStyleSlopeNames(_civilDocument);
        public List<string> ProfileStyleNames => Classes.Civil3D.Styles.ProfileStyleNames(_civilDocument);
        public List<string> SectionStyleNames => Classes.Civil3D.Styles.SectionStyleNames(_civilDocument);


        /// <summary>
        /// Walks every node of the host xref graph built without ghost nodes. For each outgoing
        /// edge whose child has a loaded database, it adds a new Drawing. A child reached from
        /// several parents is added once per parent. Each new Drawing attaches its own save
        /// handlers to that database.
        /// </summary>
        public List<IDrawing> ExternalReferences
        {
            get
            {
                var externalReferences = new List<IDrawing>();
                var xg = _database.GetHostDwgXrefGraph(false);
                if (xg.NumNodes > 0)
                {
                    for (var i = 0; i < xg.NumNodes; i++)
                    {
                        var node = xg.GetXrefNode(i);

                        for (var j = 0; j < node.NumOut; j++)
                        {
                            var childNode = node.Out(j) as XrefGraphNode;
                            if (childNode.Database != null)
                            {
                                externalReferences.Add(new Drawing(childNode.Database));
                            }
                        }
                    }
                }

                return externalReferences;
            }
        }

        #endregion Public Properties


        #region Constructors

        public Drawing(Database database)
        {
            _database = database;
            _civilDocument = CivilDocument.GetCivilDocument(database);
            AddHandlers();
        }

        /// <summary>
        /// A null document leaves both fields unset and attaches no handlers.
        /// </summary>
        public Drawing(Document document)
        {
            if (document != null)
            {
                _database = document.Database;
                _civilDocument = CivilDocument.GetCivilDocument(_database);
                AddHandlers();
            }
        }

        /// <summary>
        /// Binds to whichever drawing is active at construction time and keeps it even after the
        /// active drawing changes.
        /// </summary>
        public Drawing()
        {
            _database = Classes.AutoCAD.Active.Database;
            _civilDocument = CivilDocument.GetCivilDocument(_database);
            AddHandlers();
        }

        #endregion Constructors


        #region Public Event Handlers

        public event EventHandler ActiveDrawingChanged;

        #endregion Public Event Handlers


        #region Private Methods

        /// <summary>
        /// Subscribes to the database's save events. RemoveHandlers must use the same handler
        /// methods to detach them.
        /// </summary>
        private void AddHandlers()
        {
            _database.BeginSave += new DatabaseIOEventHandler(_database_BeginSave);
            _database.SaveComplete += new DatabaseIOEventHandler(_database_SaveComplete);
        }

        private void RemoveHandlers()
        {
            _database.BeginSave -= new DatabaseIOEventHandler(_database_BeginSave);
            _database.SaveComplete -= new DatabaseIOEventHandler(_database_SaveComplete);
        }

        private void _database_BeginSave(object sender, DatabaseIOEventArgs e)
        {

        }

        private void _database_SaveComplete(object sender, DatabaseIOEventArgs e)
        {

        }

        /// <summary>
        /// Prompts the user in the active editor. A null id, as when nothing is picked, returns
        /// null, and the picked point is discarded.
        /// </summary>
        public IPolyline GetPolyline()
        {
            var polylineId = Selections.PromptForPolyline(Classes.AutoCAD.Active.Editor, out var selectionPoint);
            IPolyline retval = null;
            if (polylineId != ObjectId.Null)
            {
                retval = new Polyline(polylineId);
            }

            return retval;
        }

        /// <summary>
        /// CLAYER comes from the application's current document, not from _database.
        /// </summary>
        public string GetCurrentLayer()
        {
            var retval = Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("CLAYER") as string;
            return retval;
        }

        public List<ISurface> Surfaces => Classes.Civil3D.Surfaces(false, _civilDocument);

        public List<IProfileView> ProfileViews => Classes.Civil3D.ProfileViews(_civilDocument);

        public List<IAlignment> Alignments => Classes.Civil3D.Alignments(_civilDocument);

        /// <summary>
        /// Works in two modes on the document's UserData hashtable, defaulting to the active
        /// document. Without a replacement list, it returns the list stored under listKey. If the
        /// key is missing, an empty list is created and stored. If the key holds a non-list value,
        /// a fresh unstored list is returned. A non-Document argument gets a new, unattached list,
        /// and exceptions are logged and give null. With a replacement list, the list is stored
        /// under the key, and the method returns the empty local list rather than the replacement.
        /// </summary>
        public List<object> UserData(string listKey, object document = null, List<object> replacementList = null)
        {
            var listUserData = new List<object>();
            if (document == null)
            {
                document = Classes.AutoCAD.Active.Document;
            }

            var doc = document as Document;
            if (replacementList == null)
            {
                try
                {
                    // Get the named hashtable for the current document
                    if (doc != null)
                    {
                        // Undo recording is switched off around the hashtable access and switched
                        // back on before returning.
                        doc.Database.DisableUndoRecording(true);
                        Hashtable ht = doc.UserData;
                        if ((listUserData = ht[listKey] as List<object>) == null)
                        {
                            // create a new list if one doesn't exist
                            listUserData = new List<object>();
                            if (!ht.ContainsKey(listKey))
                            {
                                ht.Add(listKey, listUserData);
                            }
                        }

                        doc.Database.DisableUndoRecording(false);
                        return listUserData;
                    }
                    else
                    {
                        return new List<object>();
                    }
                }
                catch (Exception er)
                {
                    Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData(er.Message, LogLevel.Error));
                    return null;
                }
            }
            else
            {
                try
                {
                    var database = doc.Database;
                    doc.Database.DisableUndoRecording(true);
                    // Get the named hashtable for the current document
                    Hashtable ht = doc.UserData;
                    // A key that exists but holds null reaches Add, which throws for a duplicate
                    // key. That exception is logged and the list is not stored.
                    if (ht[listKey] == null)
                    {
                        ht.Add(listKey, replacementList);
                    }
                    else
                    {
                        ht[listKey] = replacementList;
                    }

                    doc.Database.DisableUndoRecording(false);
                }
                catch (Exception er)
                {
                    Globals.Application.Logger.Current.Add(new MELMEVEX_Logger.LogData(er.Message, LogLevel.Error));
                }

                return listUserData;
            }
        }


        /// <summary>
        /// Compares database file names with ordinal, case-sensitive string equality. A null
        /// argument gives false.
        /// </summary>
        public bool Equals(IDrawing other)
        {
            if (other == null)
            {
                return false;
            }
            else
            {
                var otherDrawing = other as Drawing;

                //Check whether the compared object references the same data. 
                if (this._database.Filename == otherDrawing._database.Filename)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Applies the same file-name comparison to two drawings, returning false if either is
        /// null.
        /// </summary>
        public bool Equals(IDrawing x, IDrawing y)
        {
            if (x == null || y == null)
            {
                return false;
            }
            else
            {
                var xDrawing = x as Drawing;
                var yDrawing = y as Drawing;

                //Check whether the compared object references the same data. 
                if (xDrawing._database.Filename == yDrawing._database.Filename)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public int GetHashCode(IDrawing obj)
        {
            var hash = 241822014 + _database.GetHashCode();
            return hash;
        }

        #endregion Private Methods

        #region Explicit Interface Implementations
        
        /// <summary>
        /// Always holds five StyleType keys. The statistic label list is copied from the shared
        /// coll.StylesCollections.SurfaceStatisticLabels collection, not read from this drawing.
        /// </summary>
        public Dictionary<StyleType, List<IStyle>> Styles
        {
            get
            {
                var retval = new Dictionary<StyleType, List<IStyle>>();

                var surfaceStyles = new List<IStyle>();
                var alignmentStyles = new List<IStyle>();
                var profileStyles = new List<IStyle>();
                var sectionStyles = new List<IStyle>();
                var statisticLabels = new List<IStyle>();
                foreach (IStyle style in coll.StylesCollections.SurfaceStatisticLabels)
                {
                    statisticLabels.Add(style);
                }

                retval.Add(StyleType.Surface, surfaceStyles);
                retval.Add(StyleType.Alignment, alignmentStyles);
                retval.Add(StyleType.Profile, profileStyles);
                retval.Add(StyleType.Section, sectionStyles);
                retval.Add(StyleType.SurfaceStatisticLabelStyle, statisticLabels);

                return retval;
            }
        }

        public List<string> SiteNames => Classes.Civil3D.SiteNames(_civilDocument);

        #region Notes
        /// <summary>
        /// Each access builds a new wrapper bound to this drawing, so callers should keep the
        /// instance rather than re-read the property.
        /// </summary>
        public ICivilStyles CivilStyles => new Objects.Styles.CivilStyles(this);
        public IAutoCADStyles AutoCADStyles => new Objects.Styles.AutoCADStyles(this);

        #endregion Notes

        #endregion Explicit Interface Implementations
    }
}

// Stand-in of the CAD host's managed API (the command line of a drawing: prompts, selections, view): only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// The command line of one drawing. Each prompt writes its text, reads its answer as the next line
    /// of HostInput and echoes it: an entity by its handle (optionally followed by the picked point),
    /// a selection by handles separated by spaces, a point as x,y[,z], a number, a keyword or text as
    /// typed, an empty line for Enter, "*Cancel*" (or the end of the input) for Escape. An answer the
    /// prompt cannot take is refused and the prompt asks again.
    /// </summary>
    public sealed partial class Editor
    {
        internal const string CancelAnswer = "*Cancel*";

        private readonly Document document;
        private ObjectId[] impliedSelection = new ObjectId[0];

        internal Editor(Document document)
        {
            this.document = document;
        }

        /// <summary>True when no command runs in the drawing.</summary>
        public bool IsQuiescent => document.RunningCommand == null;

        /// <summary>The user coordinate system: the world's here.</summary>
        public Matrix3d CurrentUserCoordinateSystem { get; } = Matrix3d.Identity;

        public void WriteMessage(string message, params object[] parameter)
        {
            Console.Out.Write(parameter == null || parameter.Length == 0 ? message : string.Format(message, parameter));
        }

        #region Reading answers

        // Writes the prompt, reads the answer and echoes it; null stands for Escape.
        internal static string Ask(string promptText)
        {
            Console.Out.Write(promptText);
            var line = HostInput.ReadLine();
            if (line == null)
            {
                Console.Out.WriteLine(CancelAnswer);
                return null;
            }
            Console.Out.WriteLine(line);
            line = line.Trim();
            return line == CancelAnswer ? null : line;
        }

        internal static bool TryParsePoint(string text, out Point3d point)
        {
            point = Point3d.Origin;
            var parts = text.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            var values = new double[3];
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i])) return false;
            point = new Point3d(values[0], values[1], values[2]);
            return true;
        }

        internal static bool TryParseDouble(string text, out double value)
            => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

        private static void Refuse(string message)
        {
            Console.Out.WriteLine(message);
        }

        #endregion

        #region Prompts

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            while (true)
            {
                var answer = Ask(options.PromptText(null));
                if (answer == null) return new PromptPointResult(PromptStatus.Cancel, null, Point3d.Origin);
                if (answer.Length == 0)
                {
                    if (options.AllowNone) return new PromptPointResult(PromptStatus.None, null, Point3d.Origin);
                    Refuse("Point or option keyword required.");
                    continue;
                }
                if (TryParsePoint(answer, out var point)) return new PromptPointResult(PromptStatus.OK, null, point);
                var keyword = options.Keywords.Match(answer);
                if (keyword != null) return new PromptPointResult(PromptStatus.Keyword, keyword, Point3d.Origin);
                if (options.AllowArbitraryInput) return new PromptPointResult(PromptStatus.Other, answer, Point3d.Origin);
                Refuse("Point or option keyword required.");
            }
        }

        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                var answer = Ask(options.PromptText(null));
                if (answer == null) return new PromptEntityResult(PromptStatus.Cancel, null, ObjectId.Null, Point3d.Origin);
                if (answer.Length == 0)
                {
                    if (options.AllowNone) return new PromptEntityResult(PromptStatus.None, null, ObjectId.Null, Point3d.Origin);
                    Refuse("Select an object or press Esc.");
                    continue;
                }
                var keyword = options.Keywords.Match(answer);
                if (keyword != null) return new PromptEntityResult(PromptStatus.Keyword, keyword, ObjectId.Null, Point3d.Origin);

                var parts = answer.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                var entity = FindEntity(parts[0]);
                if (entity == null)
                {
                    Refuse("Nothing selected.");
                    continue;
                }
                if (!options.Allows(entity.GetType()))
                {
                    Refuse(options.RejectMessage ?? "The object is not of an allowed type.");
                    continue;
                }
                Point3d picked;
                if (parts.Length > 1)
                {
                    if (!TryParsePoint(parts[1].Trim(), out picked))
                    {
                        Refuse("The picked point must be x,y[,z].");
                        continue;
                    }
                }
                else
                {
                    picked = PickPointOf(entity);
                }
                return new PromptEntityResult(PromptStatus.OK, null, entity.ObjectId, picked);
            }
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                var answer = Ask(options.PromptText(null));
                if (answer == null) return new PromptResult(PromptStatus.Cancel, null);
                if (answer.Length == 0)
                {
                    if (!string.IsNullOrEmpty(options.Keywords.Default))
                    {
                        var def = options.Keywords.Match(options.Keywords.Default);
                        return new PromptResult(PromptStatus.OK, def ?? options.Keywords.Default);
                    }
                    if (options.AllowNone) return new PromptResult(PromptStatus.None, null);
                    Refuse("Invalid option keyword.");
                    continue;
                }
                var keyword = options.Keywords.Match(answer);
                if (keyword != null) return new PromptResult(PromptStatus.OK, keyword);
                if (options.AllowArbitraryInput) return new PromptResult(PromptStatus.OK, answer);
                Refuse("Invalid option keyword.");
            }
        }

        public PromptResult GetString(PromptStringOptions options)
        {
            var answer = Ask(options.PromptText(string.IsNullOrEmpty(options.DefaultValue) ? null : options.DefaultValue));
            if (answer == null) return new PromptResult(PromptStatus.Cancel, null);
            if (answer.Length == 0 && !string.IsNullOrEmpty(options.DefaultValue))
                return new PromptResult(PromptStatus.OK, options.DefaultValue);
            // Spaces are not allowed in the answer: a space ends it, as Enter does.
            if (answer.Contains(" "))
                answer = answer.Substring(0, answer.IndexOf(' '));
            return new PromptResult(PromptStatus.OK, answer);
        }

        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            var defaultText = options.UseDefaultValue ? options.DefaultValue.ToString(CultureInfo.InvariantCulture) : null;
            while (true)
            {
                var answer = Ask(options.PromptText(defaultText));
                if (answer == null) return new PromptDoubleResult(PromptStatus.Cancel, null, 0);
                if (answer.Length == 0)
                {
                    if (options.UseDefaultValue) return new PromptDoubleResult(PromptStatus.OK, null, options.DefaultValue);
                    Refuse("Requires numeric value.");
                    continue;
                }
                if (TryParseDouble(answer, out var value)) return new PromptDoubleResult(PromptStatus.OK, null, value);
                var keyword = options.Keywords.Match(answer);
                if (keyword != null) return new PromptDoubleResult(PromptStatus.Keyword, keyword, 0);
                Refuse("Requires numeric value.");
            }
        }

        #endregion

        #region Selections

        public PromptSelectionResult GetSelection(PromptSelectionOptions options) => GetSelection(options, null);

        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            var message = string.IsNullOrEmpty(options.MessageForAdding) ? "Select objects: " : options.MessageForAdding;
            if (options.Keywords.Count > 0 && !message.Contains(options.Keywords.GetDisplayString(true)))
                message = message.TrimEnd().TrimEnd(':') + " " + options.Keywords.GetDisplayString(true) + ": ";
            while (true)
            {
                var answer = Ask(message);
                if (answer == null) return new PromptSelectionResult(PromptStatus.Cancel, null);
                if (answer.Length == 0) return new PromptSelectionResult(PromptStatus.Error, null);
                var keyword = options.Keywords.Match(answer);
                if (keyword != null)
                {
                    options.OnKeywordInput(keyword);
                    continue;
                }
                var ids = new List<ObjectId>();
                string missing = null;
                foreach (var handle in answer.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var entity = FindEntity(handle);
                    if (entity == null) { missing = handle; break; }
                    if (options.RejectObjectsOnLockedLayers && IsOnLockedLayer(entity)) continue;
                    if (filter != null && !filter.Matches(entity)) continue;
                    if (!ids.Contains(entity.ObjectId)) ids.Add(entity.ObjectId);
                }
                if (missing != null)
                {
                    Refuse("No object has the handle " + missing + ".");
                    continue;
                }
                Console.Out.WriteLine(ids.Count + " found");
                if (ids.Count == 0) return new PromptSelectionResult(PromptStatus.Error, null);
                return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
            }
        }

        /// <summary>Selects every entity of the drawing that the filter keeps; Error when none.</summary>
        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            var ids = AllEntities().Where(e => filter == null || filter.Matches(e)).Select(e => e.ObjectId).ToList();
            return ids.Count == 0
                ? new PromptSelectionResult(PromptStatus.Error, null)
                : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        public PromptSelectionResult SelectAll() => SelectAll(null);

        /// <summary>The objects selected before the command started (pick-first set); Error when there are none.</summary>
        public PromptSelectionResult SelectImplied()
        {
            var ids = impliedSelection.Where(id => !id.IsNull && !id.IsErased).ToList();
            return ids.Count == 0
                ? new PromptSelectionResult(PromptStatus.Error, null)
                : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        public void SetImpliedSelection(ObjectId[] selectedObjects)
        {
            impliedSelection = selectedObjects ?? new ObjectId[0];
        }

        private IEnumerable<Entity> AllEntities()
        {
            return document.Database.Objects.OfType<Entity>().Where(e => !e.IsErased);
        }

        private Entity FindEntity(string handle)
        {
            ObjectId id;
            try { id = document.Database.GetObjectIdByHandle(handle); }
            catch (System.Exception) { return null; }
            if (id.IsNull || id.IsErased) return null;
            return document.Database.GetObjectInternal(id) as Entity;
        }

        private bool IsOnLockedLayer(Entity entity)
        {
            var layer = document.Database.Objects.OfType<LayerTableRecord>().FirstOrDefault(l => !l.IsErased && string.Equals(l.Name, entity.Layer, StringComparison.OrdinalIgnoreCase));
            return layer != null && layer.IsLocked;
        }

        // Without a picked point in the answer, the pick is the middle of the entity's extents.
        private static Point3d PickPointOf(Entity entity)
        {
            try
            {
                var extents = entity.GeometricExtents;
                return new Point3d((extents.MinPoint.X + extents.MaxPoint.X) / 2, (extents.MinPoint.Y + extents.MaxPoint.Y) / 2, (extents.MinPoint.Z + extents.MaxPoint.Z) / 2);
            }
            catch (System.Exception)
            {
                return Point3d.Origin;
            }
        }

        #endregion

        #region Jigs

        /// <summary>
        /// Runs a jig: the jig's Sampler reads one answer (one pick), the entity is updated with it,
        /// and the result carries the status of that answer.
        /// </summary>
        public PromptResult Drag(EntityJig jig)
        {
            var prompts = new JigPrompts();
            var status = jig.RunSampler(prompts);
            var result = prompts.LastResult ?? new PromptResult(PromptStatus.OK, null);
            if (status == SamplerStatus.Cancel)
                return new PromptResult(result.Status == PromptStatus.OK ? PromptStatus.Cancel : result.Status, result.StringResult);
            if (result.Status == PromptStatus.OK)
                jig.RunUpdate();
            return new PromptResult(result.Status, result.StringResult);
        }

        #endregion

        #region View

        private ViewTableRecord currentView;

        /// <summary>The current view; the first time, a view of the whole drawing.</summary>
        public ViewTableRecord GetCurrentView()
        {
            if (currentView == null)
                currentView = ExtentsView();
            // Only CenterPoint, Height and Width are copied here. The ViewTableRecord that AutoCAD
            // returns also carries the view direction, target, twist and the other view settings
            // of the viewport.
            var copy = new ViewTableRecord();
            copy.CenterPoint = currentView.CenterPoint;
            copy.Height = currentView.Height;
            copy.Width = currentView.Width;
            return copy;
        }

        public void SetCurrentView(ViewTableRecord value)
        {
            // Only CenterPoint, Height and Width are kept here. Any direction, target or twist set
            // on the record is dropped, whereas AutoCAD applies those settings to the viewport as
            // well.
            var view = new ViewTableRecord();
            view.CenterPoint = value.CenterPoint;
            view.Height = value.Height;
            view.Width = value.Width;
            currentView = view;
        }

        // VIEWSIZE: the height of the current view.
        internal double ViewHeight => (currentView ?? (currentView = ExtentsView())).Height;

        // A new drawing's limits: 12 by 9 units from the origin.
        private const double DefaultLimitsWidth = 12, DefaultLimitsHeight = 9;

        private ViewTableRecord ExtentsView()
        {
            var db = document.Database;
            var min = db.Extmin;
            var max = db.Extmax;
            if (max.X < min.X || max.Y < min.Y)
            {
                min = Point3d.Origin;
                max = new Point3d(DefaultLimitsWidth, DefaultLimitsHeight, 0);
            }
            return WindowView(min, max);
        }

        private static ViewTableRecord WindowView(Point3d min, Point3d max)
        {
            var view = new ViewTableRecord();
            view.CenterPoint = new Point2d((min.X + max.X) / 2, (min.Y + max.Y) / 2);
            view.Height = Math.Abs(max.Y - min.Y);
            view.Width = Math.Abs(max.X - min.X);
            return view;
        }

        /// <summary>Redraws the drawing: nothing shows here.</summary>
        public void Regen() { }

        /// <summary>
        /// Runs a host command in the command context. The one the plug-in runs is ZOOM with a window
        /// ("_ZOOM", "_W", corner, corner): the current view becomes that window.
        /// </summary>
        public void Command(params object[] parameter)
        {
            if (parameter != null && parameter.Length == 4
                && Convert.ToString(parameter[0]).TrimStart('_', '.').Equals("ZOOM", StringComparison.OrdinalIgnoreCase)
                && Convert.ToString(parameter[1]).TrimStart('_').Equals("W", StringComparison.OrdinalIgnoreCase)
                && parameter[2] is Point3d first && parameter[3] is Point3d second)
            {
                // The window becomes the view exactly. For example, corners 0,0 and 10,2 give
                // center 5,1, width 10 and height 2. AutoCAD instead fits the window into the
                // viewport and keeps the viewport's aspect ratio, so there one side usually comes
                // out larger than the window.
                currentView = WindowView(first, second);
                return;
            }
            // Any other command, including ZOOM in another form or with other arguments, throws
            // here. AutoCAD's Editor.Command runs whatever command and arguments it is given.
            throw new NotSupportedException("The host stand-in runs no command " + string.Join(" ", parameter ?? new object[0]) + ".");
        }

        #endregion
    }
}

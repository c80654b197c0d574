// Stand-in of the CAD host's managed API (command-line prompt options, keywords and results): only the members the plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        None = 5000,
        Other = 5028,
        OK = 5100,
        Keyword = -5005,
        Cancel = -5002,
        Error = -5001
    }

    /// <summary>The keywords a prompt accepts besides its value.</summary>
    public partial class KeywordCollection : IEnumerable
    {
        private readonly List<string> keywords = new List<string>();

        public void Add(string globalName)
        {
            keywords.Add(globalName);
        }

        /// <summary>The keyword that Enter picks (GetKeywords); shown in angle brackets.</summary>
        public string Default { get; set; }

        /// <summary>The keywords as the prompt shows them: "[A/B/C]" and, unless showNoDefault, " &lt;Default&gt;".</summary>
        public string GetDisplayString(bool showNoDefault)
        {
            if (keywords.Count == 0) return "";
            var text = "[" + string.Join("/", keywords) + "]";
            if (!showNoDefault && !string.IsNullOrEmpty(Default))
                text += " <" + Default + ">";
            return text;
        }

        internal int Count => keywords.Count;

        public IEnumerator GetEnumerator() => keywords.GetEnumerator();

        /// <summary>The keyword the typed text names: whole name first, then a prefix naming only one keyword.</summary>
        internal string Match(string input)
        {
            if (string.IsNullOrEmpty(input)) return null;
            var exact = keywords.FirstOrDefault(k => string.Equals(k, input, StringComparison.OrdinalIgnoreCase));
            if (exact != null) return exact;
            var byPrefix = keywords.Where(k => k.StartsWith(input, StringComparison.OrdinalIgnoreCase)).ToList();
            return byPrefix.Count == 1 ? byPrefix[0] : null;
        }
    }

    public abstract partial class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }

        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();

        /// <summary>The text the command line shows: the message, then the keywords and the default.</summary>
        internal virtual string PromptText(string defaultText)
        {
            var message = Message ?? "";
            if (Keywords.Count == 0 && defaultText == null) return message;
            var text = message.TrimEnd();
            if (text.EndsWith(":")) text = text.Substring(0, text.Length - 1);
            if (Keywords.Count > 0) text += " " + Keywords.GetDisplayString(true);
            var def = defaultText ?? Keywords.Default;
            if (!string.IsNullOrEmpty(def)) text += " <" + def + ">";
            return text + ": ";
        }
    }

    public partial class PromptEntityOptions : PromptOptions
    {
        private readonly List<KeyValuePair<Type, bool>> allowedClasses = new List<KeyValuePair<Type, bool>>();

        public PromptEntityOptions(string message) : base(message) { }

        public bool AllowNone { get; set; }
        internal string RejectMessage { get; private set; }

        public void SetRejectMessage(string message) { RejectMessage = message; }

        /// <summary>
        /// This stub accepts a class at any time. AutoCAD throws unless SetRejectMessage has been
        /// called before the first AddAllowedClass.
        /// </summary>
        public void AddAllowedClass(Type type, bool exactMatch)
        {
            allowedClasses.Add(new KeyValuePair<Type, bool>(type, exactMatch));
        }

        internal bool Allows(Type type)
        {
            if (allowedClasses.Count == 0) return true;
            return allowedClasses.Any(c => c.Value ? c.Key == type : c.Key.IsAssignableFrom(type));
        }
    }

    public partial class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }

        public bool AllowNone { get; set; }
        /// <summary>Typed text that is neither a point nor a keyword comes back with status Other.</summary>
        public bool AllowArbitraryInput { get; set; }
    }

    public partial class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }

        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
    }

    public partial class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }

        public string DefaultValue { get; set; }
    }

    public partial class PromptDoubleOptions : PromptOptions
    {
        private double defaultValue;

        public PromptDoubleOptions(string message) : base(message) { }

        /// <summary>Setting a default makes Enter answer it; without one, Enter is refused.</summary>
        public double DefaultValue
        {
            get => defaultValue;
            // Setting the value also turns UseDefaultValue on, and that flag is internal here. In
            // AutoCAD, UseDefaultValue is a public property that stays false until set, so a
            // DefaultValue alone is neither shown nor returned on Enter.
            set { defaultValue = value; UseDefaultValue = true; }
        }

        internal bool UseDefaultValue { get; set; }
    }

    public partial class SelectionTextInputEventArgs : EventArgs
    {
        internal SelectionTextInputEventArgs(string input) { Input = input; }
        public string Input { get; }
    }

    public delegate void SelectionTextInputEventHandler(object sender, SelectionTextInputEventArgs e);

    public partial class PromptSelectionOptions
    {
        public PromptSelectionOptions() { }

        public string MessageForAdding { get; set; }
        public string MessageForRemoval { get; set; }
        public bool RejectObjectsOnLockedLayers { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();

        /// <summary>Raised when a keyword is typed at the selection prompt; the selection then goes on.</summary>
        public event SelectionTextInputEventHandler KeywordInput;

        internal void OnKeywordInput(string keyword)
        {
            KeywordInput?.Invoke(this, new SelectionTextInputEventArgs(keyword));
        }
    }

    public partial class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public partial class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, string stringResult, ObjectId objectId, Point3d pickedPoint)
            : base(status, stringResult)
        {
            ObjectId = objectId;
            PickedPoint = pickedPoint;
        }

        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
    }

    public partial class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, string stringResult, Point3d value) : base(status, stringResult)
        {
            Value = value;
        }

        public Point3d Value { get; }
    }

    public partial class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, string stringResult, double value) : base(status, stringResult)
        {
            Value = value;
        }

        public double Value { get; }
    }

    public partial class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; }
        /// <summary>The selected objects; null unless the status is OK.</summary>
        public SelectionSet Value { get; }
    }
}

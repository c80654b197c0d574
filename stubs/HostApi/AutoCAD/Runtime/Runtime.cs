// Stand-in of the CAD host's managed API (runtime: command attributes, RX classes, host exceptions): only the members the plug-in calls.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        Transparent = 1,
        UsePickSet = 2,
        Redraw = 4,
        NoHistory = 8,
        NoUndoMarker = 16,
        Session = 32,
        AuditPostCommand = 64
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed partial class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public CommandMethodAttribute(string globalName, CommandFlags flags) { GlobalName = globalName; Flags = flags; }
        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed partial class CommandClassAttribute : Attribute
    {
        public CommandClassAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed partial class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    public partial interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    public abstract partial class DisposableWrapper : IDisposable
    {
        /// <summary>
        /// Dispose does nothing here, whereas the host's wrappers release the native object they
        /// hold.
        /// </summary>
        public virtual void Dispose() { }
    }

    public abstract partial class RXObject : DisposableWrapper
    {
        public static RXClass GetClass(Type type) => RXClass.Of(type);
    }

    /// <summary>A runtime class: one per CLR type, compared by that type.</summary>
    public sealed partial class RXClass
    {
        private static readonly System.Collections.Generic.Dictionary<Type, RXClass> classes = new System.Collections.Generic.Dictionary<Type, RXClass>();
        internal Type Type { get; }
        private RXClass(Type type) { Type = type; }

        // for the stand-in
        public static RXClass Of(Type type)
        {
            lock (classes)
            {
                if (!classes.TryGetValue(type, out var c)) classes[type] = c = new RXClass(type);
                return c;
            }
        }

        public string Name => Type.Name;
        public bool IsDerivedFrom(RXClass other) => other != null && other.Type.IsAssignableFrom(Type);
    }

    /// <summary>
    /// The numbers behind these names are not the host's own, so code should compare ErrorStatus
    /// values by name and never by their numeric value.
    /// </summary>
    public enum ErrorStatus
    {
        OK = 0,
        KeyNotFound,
        WasErased,
        NotTopTransaction,
        NotOpenForWrite,
        NullObjectId,
        UnknownHandle,
        InvalidExtents,
        InvalidInput
    }

    public partial class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus) : base(errorStatus.ToString()) { ErrorStatus = errorStatus; }
        public Exception(ErrorStatus errorStatus, string message) : base(message) { ErrorStatus = errorStatus; }
        public ErrorStatus ErrorStatus { get; }
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>A progress meter: the stand-in writes its caption and nothing else.</summary>
    public partial class ProgressMeter : DisposableWrapper
    {
        private int limit, position;

        /// <summary>
        /// Only the caption is written, to the console, whereas the host shows a progress bar with
        /// this caption in its status bar and moves it as MeterProgress is called.
        /// </summary>
        public void Start(string displayString) { position = 0; System.Console.Out.WriteLine(displayString); }
        public void SetLimit(int max) => limit = max;
        public void MeterProgress() => position = System.Math.Min(limit, position + 1);
        public void Stop() { }
    }
}

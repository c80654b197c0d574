// Stand-in of the CAD host's managed API (jigs: an entity dragged by the user's input): only the members the plug-in calls.
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum SamplerStatus
    {
        OK = 0,
        NoChange = 1,
        Cancel = 2
    }

    [Flags]
    public enum UserInputControls
    {
        NullResponseAccepted = 0x8,
        GovernedByOrthoMode = 0x1000
    }

    public enum CursorType
    {
        RubberBand = 3
    }

    /// <summary>Drags an entity: the host asks the jig to sample the input, then to update the entity.</summary>
    public abstract partial class EntityJig
    {
        protected EntityJig(Entity entity) { Entity = entity; }

        public Entity Entity { get; }

        protected abstract SamplerStatus Sampler(JigPrompts prompts);
        protected abstract bool Update();

        // The editor's calls into the jig while dragging.
        internal SamplerStatus RunSampler(JigPrompts prompts) => Sampler(prompts);
        internal bool RunUpdate() => Update();
    }

    public abstract partial class JigPromptOptions
    {
        protected JigPromptOptions(string message) { Message = message; }

        public string Message { get; }
        public UserInputControls UserInputControls { get; set; }
        public CursorType Cursor { get; set; }
    }

    public abstract partial class JigPromptGeometryOptions : JigPromptOptions
    {
        protected JigPromptGeometryOptions(string message) : base(message) { }

        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    public partial class JigPromptAngleOptions : JigPromptGeometryOptions
    {
        public JigPromptAngleOptions(string message) : base(message) { }

        public double DefaultValue { get; set; }
    }

    /// <summary>What a jig's Sampler reads the input through; each Acquire reads one answer.</summary>
    public partial class JigPrompts
    {
        internal JigPrompts() { }

        internal PromptResult LastResult { get; private set; }

        /// <summary>
        /// Reads an angle: a number in degrees, or a point (x,y[,z]) whose direction from the base
        /// point gives the angle; Enter takes the default where null responses are accepted.
        /// The value is in radians.
        /// </summary>
        public PromptDoubleResult AcquireAngle(JigPromptAngleOptions options)
        {
            PromptDoubleResult result;
            while (true)
            {
                var answer = Editor.Ask(options.Message ?? "");
                if (answer == null) { result = new PromptDoubleResult(PromptStatus.Cancel, null, options.DefaultValue); break; }
                if (answer.Length == 0)
                {
                    if ((options.UserInputControls & UserInputControls.NullResponseAccepted) != 0)
                    {
                        result = new PromptDoubleResult(PromptStatus.None, null, options.DefaultValue);
                        break;
                    }
                    Console.Out.WriteLine("Requires an angle or a point.");
                    continue;
                }
                if (Editor.TryParseDouble(answer, out var degrees))
                {
                    result = new PromptDoubleResult(PromptStatus.OK, null, degrees * Math.PI / 180.0);
                    break;
                }
                if (options.UseBasePoint && Editor.TryParsePoint(answer, out var point))
                {
                    var angle = Math.Atan2(point.Y - options.BasePoint.Y, point.X - options.BasePoint.X);
                    if (angle < 0) angle += 2 * Math.PI;
                    result = new PromptDoubleResult(PromptStatus.OK, null, angle);
                    break;
                }
                Console.Out.WriteLine("Requires an angle or a point.");
            }
            LastResult = result;
            return result;
        }
    }
}

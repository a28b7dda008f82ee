// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
// The editor: messages go to standard output; prompts and jigs take their answer from the
// host's input, one line each (a point as x,y,z; an empty line or the end of input cancels).
using System;
using System.Globalization;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// Prompt options and results, the jig types and the Editor stand in for the host's input
    /// classes; ReadPoint is the one loop that turns input lines into a point and a status, and
    /// both GetPoint and a jig's sampler use it (the sampler through JigPrompts.AcquirePoint),
    /// while Drag returns the sampler's last result after showing the jig once.
    /// </summary>
    public enum PromptStatus { None = 5000, Modeless = 5027, Other = 5028, OK = 5100, Keyword = -5005, Cancel = -5002, Error = -5001 }
    public enum SamplerStatus { OK, NoChange, Cancel }
    public enum CursorType { NotSpecified, Crosshair, RectangularCursor, RubberBand, NoRubberBand, TargetBox, RotatedCrosshair, CrosshairNoRotate, Invisible, EntitySelect, Parallelogram, EntitySelectNoPersp, PkfirstOrGrips, CrosshairDashed }

    [Flags]
    public enum UserInputControls { Accept3dCoordinates = 128, AcceptMouseUpAsPoint = 256, AnyBlankTerminatesInput = 512, InitialBlankTerminatesInput = 1024, NullResponseAccepted = 2048, NoZeroResponseAccepted = 4096, NoNegativeResponseAccepted = 8192, DoNotEchoCancelForCtrlC = 16384, DoNotUpdateLastPoint = 32768, GovernedByUCSDetect = 65536, NoDwgLimitsChecking = 131072 }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string text) { Status = status; StringResult = text; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value) : base(status, null) { Value = value; }
        public Point3d Value { get; }
    }

    public class PromptOptions
    {
        public PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
    }

    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }
        public string DefaultValue { get; set; } = "";
        public bool UseDefaultValue { get; set; }
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        public Point3d BasePoint { get; set; }
        /// <summary>
        /// The prompt here reads neither BasePoint nor UseBasePoint; AutoCAD draws a rubber-band
        /// line from the base point while the user picks.
        /// </summary>
        public bool UseBasePoint { get; set; }
        public bool AllowNone { get; set; }
    }

    public class JigPromptOptions
    {
        public string Message { get; set; } = "";
        public CursorType Cursor { get; set; }
        public UserInputControls UserInputControls { get; set; }
    }

    public class JigPromptPointOptions : JigPromptOptions
    {
        public JigPromptPointOptions() { }
        public JigPromptPointOptions(string message) { Message = message; }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    // Each acquisition reads one input line: the picked point.
    public class JigPrompts
    {
        private readonly Editor editor;
        internal JigPrompts(Editor editor) { this.editor = editor; }
        internal PromptPointResult Last { get; private set; }

        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            Last = editor.ReadPoint(options.Message, (options.UserInputControls & UserInputControls.NullResponseAccepted) != 0);
            return Last;
        }
    }

    public abstract class Jig
    {
        protected abstract SamplerStatus Sampler(JigPrompts prompts);
        internal SamplerStatus RunSampler(JigPrompts prompts) { return Sampler(prompts); }
        internal abstract void Show();
    }

    public abstract class EntityJig : Jig
    {
        protected EntityJig(Entity entity) { Entity = entity; }
        protected Entity Entity { get; }
        protected abstract bool Update();
        internal override void Show() { Update(); }
        public Entity GetEntity() { return Entity; }
    }

    public abstract class DrawJig : Jig
    {
        protected virtual bool WorldDraw(WorldDraw draw) { return true; }
        protected virtual void ViewportDraw(ViewportDraw draw) { }

        // The jig's graphics for the point taken, drawn once, in the current view.
        internal override void Show()
        {
            var wd = new ViewportDraw();
            wd.Viewport.ViewDirection = Application.DocumentManager.MdiActiveDocument?.Editor.ViewDirection ?? Vector3d.ZAxis;
            if (!WorldDraw(wd)) { ViewportDraw(wd); }
        }
    }

    public class Editor
    {
        private readonly Document document;

        internal Editor(Document document) { this.document = document; }

        // Where the host's answers come from; standard input unless the host sets another.
        internal static TextReader Input = Console.In;

        public Document Document { get { return document; } }
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;

        public event EventHandler EnteringQuiescentState;

        internal void RaiseQuiescent() { EnteringQuiescentState?.Invoke(this, EventArgs.Empty); }

        public void WriteMessage(string message)
        {
            Console.Write(message);
        }

        public void WriteMessage(string format, params object[] args)
        {
            Console.Write(format, args);
        }

        // Draws every model-space entity again through the overrules, and prints what was drawn.
        public void Regen() { Regen(Console.Out, false); }

        internal void Regen(TextWriter output, bool plotting)
        {
            Database db = document.Database;
            var space = (BlockTableRecord)db.GetModelSpaceId().GetObject(OpenMode.ForRead);
            foreach (ObjectId id in space)
            {
                ((Entity)id.GetObject(OpenMode.ForRead)).DrawTo(output, plotting);
            }
        }

        public ViewTableRecord GetCurrentView()
        {
            return new ViewTableRecord { ViewDirection = ViewDirection };
        }

        public void SetCurrentView(ViewTableRecord view)
        {
            ViewDirection = view.ViewDirection;
        }

        private string ReadLine(string message)
        {
            Console.Write(message);
            string line = Input.ReadLine();
            Console.WriteLine(line == null ? "" : " " + line);
            return line;
        }

        public PromptResult GetString(PromptStringOptions options)
        {
            string line = ReadLine(options.Message);
            if (line == null) { return new PromptResult(PromptStatus.Cancel, ""); }
            if (line.Length == 0 && options.UseDefaultValue) { line = options.DefaultValue; }
            return new PromptResult(PromptStatus.OK, line);
        }

        public PromptResult GetString(string message) { return GetString(new PromptStringOptions(message)); }

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            return ReadPoint(options.Message, options.AllowNone);
        }

        public PromptPointResult GetPoint(string message) { return GetPoint(new PromptPointOptions(message)); }

        // A line that is no point is answered as the host does: "Invalid point." and the prompt again.
        internal PromptPointResult ReadPoint(string message, bool allowNone)
        {
            while (true)
            {
                string line = ReadLine(message);
                if (line == null) { return new PromptPointResult(PromptStatus.Cancel, Point3d.Origin); }
                if (line.Trim().Length == 0) { return new PromptPointResult(allowNone ? PromptStatus.None : PromptStatus.Cancel, Point3d.Origin); }
                string[] parts = line.Split(',');
                var v = new double[3];
                bool valid = parts.Length >= 2 && parts.Length <= 3;
                for (int i = 0; valid && i < parts.Length; i++)
                {
                    valid = double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v[i]);
                }
                if (valid) { return new PromptPointResult(PromptStatus.OK, new Point3d(v[0], v[1], v[2])); }
                Console.WriteLine("Invalid point.");
            }
        }

        // One answer line is the user's pick: the sampler takes it, the jig shows the result.
        public PromptResult Drag(Jig jig)
        {
            var prompts = new JigPrompts(this);
            // The sampler runs once here, on one input line; AutoCAD calls it again on each cursor
            // move and updates the jig after each change until the user picks or cancels.
            SamplerStatus status = jig.RunSampler(prompts);
            PromptPointResult picked = prompts.Last ?? new PromptPointResult(PromptStatus.Cancel, Point3d.Origin);
            if (picked.Status == PromptStatus.OK && status != SamplerStatus.Cancel) { jig.Show(); }
            return picked;
        }
    }
}

// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
// Drawing records every primitive and every entity drawn, with the traits in force, as a plain
// line of text, so a person can read what was drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public class Drawable : RXObject
    {
        public virtual ObjectId Id { get { return ObjectId.Null; } }

        // Drawing goes through the overrules that apply to the drawable.
        public bool WorldDraw(WorldDraw wd) { return Overrule.DrawWorld(this, wd); }
        public void ViewportDraw(ViewportDraw vd) { Overrule.DrawViewport(this, vd); }

        // The drawable's own graphics; true when it needs no viewport draw.
        protected internal virtual bool SubWorldDraw(WorldDraw wd) { return true; }
        protected internal virtual void SubViewportDraw(ViewportDraw vd) { }
    }

    public class DrawableOverrule : Overrule
    {
        public virtual bool WorldDraw(Drawable drawable, WorldDraw wd) { return Overrule.NextWorldDraw(this, drawable, wd); }
        public virtual void ViewportDraw(Drawable drawable, ViewportDraw vd) { Overrule.NextViewportDraw(this, drawable, vd); }
    }

    public enum RegenType { InvalidRegenType, StandardDisplay, HideOrShadeCommand, RenderCommand, ShadedDisplay, ForExplode, AllRegens }

    public class Context
    {
        public bool IsPlotGeneration { get; set; }
        public Database Database { get; set; }
    }

    public class Viewport
    {
        public Vector3d ViewDirection { get; set; } = new Vector3d(0, 0, 1);
        private Vector3d? up;

        // Unless set, world Z is up, as the host has it (world Y for a view along Z).
        public Vector3d CameraUpVector
        {
            get { return up ?? (ViewDirection.IsParallelTo(Vector3d.ZAxis) ? Vector3d.YAxis : Vector3d.ZAxis); }
            set { up = value; }
        }
        public Point3d CameraTarget { get; set; }

        // From eye coordinates (x right, y up, z towards the viewer) to world coordinates.
        public Matrix3d EyeToModelTransform
        {
            get
            {
                Vector3d z = ViewDirection.GetNormal();
                Vector3d y = CameraUpVector.IsParallelTo(z) ? z.GetPerpendicularVector() : (CameraUpVector - z * CameraUpVector.DotProduct(z)).GetNormal();
                Vector3d x = y.CrossProduct(z);
                return Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, CameraTarget, x, y, z);
            }
        }
    }

    public class SubEntityTraits
    {
        public ObjectId Layer { get; set; }
        public ObjectId LineType { get; set; }
        public short Color { get; set; } = 256;
        public bool Sectionable { get; set; }
        public Colors.Transparency Transparency { get; set; }
        public LineWeight LineWeight { get; set; } = LineWeight.ByLayer;

        internal SubEntityTraits Copy() { return (SubEntityTraits)MemberwiseClone(); }
    }

    public class WorldGeometry
    {
        private readonly WorldDraw owner;
        internal WorldGeometry(WorldDraw owner) { this.owner = owner; }

        private static string F(double d) { return Math.Round(d, 4).ToString("0.####", CultureInfo.InvariantCulture); }
        internal static string P(Point3d p) { return "(" + F(p.X) + "," + F(p.Y) + "," + F(p.Z) + ")"; }

        public bool WorldLine(Point3d start, Point3d end) { owner.Record("LINE " + P(start) + " " + P(end)); return false; }

        /// <summary>
        /// The normal and subentity marker are ignored and only the points are logged, unlike the
        /// host, which uses the marker to identify the subentity it draws.
        /// </summary>
        public bool Polyline(Point3dCollection points, Vector3d normal, IntPtr subEntityMarker)
        {
            owner.Record("POLYLINE " + string.Join(" ", points.Cast<Point3d>().Select(P)));
            return false;
        }

        public bool Polygon(Point3dCollection points) { owner.Record("POLYGON " + string.Join(" ", points.Cast<Point3d>().Select(P))); return false; }

        /// <summary>
        /// The normal is ignored and only the center and radius are logged, while the host draws
        /// the circle in the plane that the normal gives.
        /// </summary>
        public bool Circle(Point3d center, double radius, Vector3d normal) { owner.Record("CIRCLE center=" + P(center) + " r=" + F(radius)); return false; }

        /// <summary>
        /// The arc type is ignored in this stub, so sectors and chords are logged like simple arcs,
        /// unlike the host, which closes them through the center or with a chord.
        /// </summary>
        public bool CircularArc(Point3d center, double radius, Vector3d normal, Vector3d startVector, double sweepAngle, ArcType arcType)
        {
            Point3d start = center + startVector.GetNormal() * radius;
            Point3d end = center + startVector.GetNormal().RotateBy(sweepAngle, normal) * radius;
            owner.Record("ARC center=" + P(center) + " r=" + F(radius) + " from " + P(start) + " to " + P(end));
            return false;
        }

        /// <summary>
        /// The arc type is ignored here too, so the three points are logged the same for every arc
        /// type, while the host closes sector and chord arcs.
        /// </summary>
        public bool CircularArc(Point3d start, Point3d point, Point3d end, ArcType arcType)
        {
            owner.Record("ARC " + P(start) + " " + P(point) + " " + P(end));
            return false;
        }

        /// <summary>
        /// Width, oblique angle and normal are ignored; only the message, position, height and
        /// direction are logged, while the host lays out the text with all of them.
        /// </summary>
        public bool Text(Point3d position, Vector3d normal, Vector3d direction, double height, double width, double oblique, string message)
        {
            owner.Record("TEXT \"" + message + "\" at " + P(position) + " h=" + F(height) + " dir=" + P(new Point3d(direction.X, direction.Y, direction.Z)));
            return false;
        }

        // Draws another drawable (an entity made on the fly) through its overrules.
        public bool Draw(Drawable value)
        {
            owner.DrawNested(value);
            return false;
        }
    }

    public class ViewportGeometry : WorldGeometry
    {
        internal ViewportGeometry(WorldDraw owner) : base(owner) { }
    }

    public class WorldDraw
    {
        private int depth;

        public WorldDraw()
        {
            Geometry = CreateGeometry();
            Context = new Context();
        }

        internal virtual WorldGeometry CreateGeometry() { return new WorldGeometry(this); }

        public WorldGeometry Geometry { get; }
        public SubEntityTraits SubEntityTraits { get; internal set; } = new SubEntityTraits();
        public RegenType RegenType { get; set; } = RegenType.StandardDisplay;
        public Context Context { get; }

        // What was drawn, one line per primitive or entity, in order.
        public List<string> Log { get; } = new List<string>();

        internal void Record(string what)
        {
            Log.Add(new string(' ', 2 * depth) + what + " [layer=" + Name(SubEntityTraits.Layer) + " ltype=" + Name(SubEntityTraits.LineType) + " color=" + SubEntityTraits.Color + "]");
        }

        private static string Name(ObjectId id)
        {
            if (id.IsNull || !id.IsValid) { return "-"; }
            return (id.GetObject(OpenMode.ForRead) as SymbolTableRecord)?.Name ?? "-";
        }

        // An entity drawn inside another's drawing: its traits in force while it draws.
        internal void DrawNested(Drawable value)
        {
            SubEntityTraits saved = SubEntityTraits.Copy();
            var ent = value as Entity;
            if (ent != null)
            {
                ent.ApplyTraits(SubEntityTraits);
                string text = ent.Describe();
                Log.Add(new string(' ', 2 * depth) + "ENTITY " + ent.GetType().Name + (text == null ? "" : " " + text) + " [layer=" + ent.Layer + " ltype=" + ent.Linetype + " color=" + ent.ColorIndex + "]");
            }
            depth++;
            bool done = value.WorldDraw(this);
            if (!done && this is ViewportDraw vd) { value.ViewportDraw(vd); }
            depth--;
            SubEntityTraits = saved;
        }
    }

    public class ViewportDraw : WorldDraw
    {
        internal override WorldGeometry CreateGeometry() { return new ViewportGeometry(this); }

        public new ViewportGeometry Geometry { get { return (ViewportGeometry)base.Geometry; } }
        public Viewport Viewport { get; } = new Viewport();
        public ObjectId ViewportObjectId { get; set; }
    }

    public enum ArcType { ArcSimple, ArcSector, ArcChord }

    public struct FontDescriptor
    {
        public FontDescriptor(string typeFace, bool bold, bool italic, int characterSet, int pitchAndFamily)
        {
            TypeFace = typeFace; Bold = bold; Italic = italic; CharacterSet = characterSet; PitchAndFamily = pitchAndFamily;
        }

        public string TypeFace { get; }
        public bool Bold { get; }
        public bool Italic { get; }
        public int CharacterSet { get; }
        public int PitchAndFamily { get; }
    }
}

// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
// The entities: curves (lines, arcs, circles, polylines, 3D polylines, splines) with real
// geometry, text and mtext, 2D solids, block references and their attributes, viewports, and the
// plain Solid3d and Region, which keep only the bounding box of what built them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum AttachmentPoint
    {
        TopLeft = 1, TopCenter = 2, TopRight = 3,
        MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6,
        BottomLeft = 7, BottomCenter = 8, BottomRight = 9,
        BaseLeft = 10, BaseCenter = 11, BaseRight = 12,
        BaseAlign = 13, BottomAlign = 14, MiddleAlign = 15, TopAlign = 16,
        BaseFit = 17, BottomFit = 18, MiddleFit = 19, TopFit = 20,
        BaseMid = 21, BottomMid = 22, MiddleMid = 23, TopMid = 24
    }

    public enum TextHorizontalMode { TextLeft = 0, TextCenter = 1, TextRight = 2, TextAlign = 3, TextMid = 4, TextFit = 5 }
    public enum TextVerticalMode { TextBase = 0, TextBottom = 1, TextVerticalMid = 2, TextTop = 3 }
    public enum Intersect { OnBothOperands = 0, ExtendThis = 1, ExtendArgument = 2, ExtendBoth = 3 }
    public enum Poly3dType { SimplePoly = 0, QuadSplinePoly = 1, CubicSplinePoly = 2 }
    public enum BooleanOperationType { BoolUnite = 0, BoolIntersect = 1, BoolSubtract = 2 }
    public enum SweepOptionsAlignOption { NoAlignment = 0, AlignSweepEntityToPath = 1, TranslateSweepEntityToPath = 2, TranslatePathToSweepEntity = 3 }

    public class SweepOptions
    {
        public SweepOptionsAlignOption Align { get; set; } = SweepOptionsAlignOption.NoAlignment;
        public bool Bank { get; set; }
        public double TwistAngle { get; set; }
        public double ScaleFactor { get; set; } = 1.0;
        public double DraftAngle { get; set; }

        // The profile's point that goes to the path; none set means the profile's middle.
        public Point3d BasePoint { get { return basePoint ?? Point3d.Origin; } set { basePoint = value; } }
        internal Point3d? basePoint;
    }

    public class SweepOptionsBuilder
    {
        private readonly SweepOptions options = new SweepOptions();

        public SweepOptionsBuilder() { }
        public SweepOptionsBuilder(SweepOptions options) { this.options = options.Copy(); }

        public SweepOptionsAlignOption Align { get { return options.Align; } set { options.Align = value; } }
        public bool Bank { get { return options.Bank; } set { options.Bank = value; } }
        public Point3d BasePoint { get { return options.BasePoint; } set { options.BasePoint = value; } }
        public double TwistAngle { get { return options.TwistAngle; } set { options.TwistAngle = value; } }
        public double ScaleFactor { get { return options.ScaleFactor; } set { options.ScaleFactor = value; } }
        public double DraftAngle { get { return options.DraftAngle; } set { options.DraftAngle = value; } }
        public SweepOptions ToSweepOptions() { return options.Copy(); }
    }

    internal static class SweepOptionsExtensions
    {
        internal static SweepOptions Copy(this SweepOptions o)
        {
            return new SweepOptions { Align = o.Align, Bank = o.Bank, TwistAngle = o.TwistAngle, ScaleFactor = o.ScaleFactor, DraftAngle = o.DraftAngle, basePoint = o.basePoint };
        }
    }

    public class LoftOptions
    {
        public bool Ruled { get; set; }
        public bool Closed { get; set; }
        public bool Periodic { get; set; }
        public bool Simplify { get; set; } = true;
    }

    // Plane helpers: the object coordinate system of a normal (arbitrary axis algorithm) and the
    // angles measured in it.
    internal static class Ecs
    {
        // A box moved with its entity: the box around its transformed corners.
        internal static Extents3d? Transformed(Extents3d? box, Matrix3d transform)
        {
            if (box == null) { return null; }
            Extents3d e = box.Value;
            e.TransformBy(transform);
            return e;
        }

        internal const double TwoPi = 2 * Math.PI;

        internal static Vector3d X(Vector3d normal) { return normal.GetPerpendicularVector(); }
        internal static Vector3d Y(Vector3d normal) { return normal.GetNormal().CrossProduct(X(normal)); }

        internal static double Norm(double angle)
        {
            double a = angle % TwoPi;
            return a < 0 ? a + TwoPi : a;
        }

        // Angle of the vector's projection on the normal's plane, from the plane's X axis.
        internal static double Angle(Vector3d normal, Vector3d v)
        {
            Vector3d n = normal.GetNormal();
            Vector3d p = v - n * v.DotProduct(n);
            return Norm(Math.Atan2(p.DotProduct(Y(n)), p.DotProduct(X(n))));
        }

        internal static Vector3d Direction(Vector3d normal, double angle)
        {
            return X(normal) * Math.Cos(angle) + Y(normal) * Math.Sin(angle);
        }

        // The normal a transform gives to the plane: the image of the plane's axes, crossed.
        internal static Vector3d TransformNormal(Vector3d normal, Matrix3d m)
        {
            Vector3d n = X(normal).TransformBy(m).CrossProduct(Y(normal).TransformBy(m));
            return n.Length < 1e-300 ? normal : n.GetNormal();
        }

        internal static Extents3d? Union(Extents3d? a, Extents3d? b)
        {
            if (a == null) { return b; }
            if (b == null) { return a; }
            Extents3d e = a.Value;
            e.AddExtents(b.Value);
            return e;
        }

        internal static Extents3d Box(IEnumerable<Point3d> points)
        {
            var e = new Extents3d();
            foreach (Point3d p in points) { e.AddPoint(p); }
            return e;
        }

        internal static string Text(Extents3d e) { return "box " + WorldGeometry.P(e.MinPoint) + " " + WorldGeometry.P(e.MaxPoint); }

        // An object of the database without opening it (opening for read would end a write open).
        internal static DBObject Peek(ObjectId id)
        {
            if (id.IsNull || !id.IsValid) { return null; }
            DBObject o = id.Database.Lookup(id.Handle.Value);
            return o == null || o.IsErased ? null : o;
        }

        // The drawing traits of one entity copied to another.
        internal static void CopyTraits(Entity from, Entity to)
        {
            ObjectId layer = from.LayerId;
            if (!layer.IsNull) { to.LayerId = layer; }
            ObjectId linetype = from.LinetypeId;
            if (!linetype.IsNull) { to.LinetypeId = linetype; }
            to.Color = from.Color;
            to.LineWeight = from.LineWeight;
            to.LinetypeScale = from.LinetypeScale;
            to.Visible = from.Visible;
        }
    }

    // Which world draw last drew each entity: an entity drawn by a world draw is not drawn again
    // by the viewport draw that follows it, while a viewport draw called on its own (as the
    // plug-in does for entities made on the fly) draws it.
    internal static class DrawMemo
    {
        private static readonly ConditionalWeakTable<Entity, WorldDraw> last = new ConditionalWeakTable<Entity, WorldDraw>();

        internal static bool World(Entity entity, WorldDraw wd, Action<WorldDraw> graphics)
        {
            last.Remove(entity);
            last.Add(entity, wd);
            if (entity.Visible) { graphics(wd); }
            return true;
        }

        internal static void Viewport(Entity entity, ViewportDraw vd, Action<WorldDraw> graphics)
        {
            WorldDraw drawn;
            if (last.TryGetValue(entity, out drawn) && drawn == vd) { return; }
            if (entity.Visible) { graphics(vd); }
        }
    }

    // One piece of a curve's path, a straight segment or a circular arc, over a stretch of the
    // curve's parameter. A fraction runs 0 at the piece's start to 1 at its end.
    internal sealed class CurvePiece
    {
        internal const double Tol = 1e-7;

        public bool IsArc;
        public Point3d Start, End;
        public Point3d Center;
        public Vector3d Normal, Ref;
        public double Radius, StartAngle, Sweep;
        public double P0, P1;

        public static CurvePiece Segment(Point3d start, Point3d end, double p0, double p1)
        {
            return new CurvePiece { Start = start, End = end, P0 = p0, P1 = p1 };
        }

        // An arc counterclockwise about the normal, its angles from the reference vector.
        public static CurvePiece Arc(Point3d center, Vector3d normal, Vector3d reference, double radius, double startAngle, double sweep, double p0, double p1)
        {
            Vector3d n = normal.GetNormal();
            Vector3d r = (reference - n * reference.DotProduct(n)).GetNormal();
            var piece = new CurvePiece { IsArc = true, Center = center, Normal = n, Ref = r, Radius = radius, StartAngle = startAngle, Sweep = sweep, P0 = p0, P1 = p1 };
            piece.Start = piece.PointAtFraction(0);
            piece.End = piece.PointAtFraction(1);
            return piece;
        }

        public Point3d PointAtFraction(double f)
        {
            if (IsArc) { return Center + Ref.RotateBy(StartAngle + Sweep * f, Normal) * Radius; }
            return Start + (End - Start) * f;
        }

        public double ParamAt(double f) { return P0 + (P1 - P0) * f; }
        public double FractionAt(double p) { return P1 == P0 ? 0 : (p - P0) / (P1 - P0); }
        public double Length { get { return IsArc ? Radius * Math.Abs(Sweep) : Start.DistanceTo(End); } }

        // Angle of the point about the center, from the arc's start, 0..2π.
        private double Offset(Point3d p)
        {
            return Ecs.Norm(Ref.GetAngleTo(p - Center - Normal * (p - Center).DotProduct(Normal), Normal) - StartAngle);
        }

        // The fraction of the point nearest to p; an extended end lets a segment run on as a line
        // and an arc as its whole circle.
        public double ClosestFraction(Point3d p, bool extendStart, bool extendEnd)
        {
            if (!IsArc)
            {
                Vector3d d = End - Start;
                double dd = d.DotProduct(d);
                double f = dd == 0 ? 0 : (p - Start).DotProduct(d) / dd;
                if (!extendStart) { f = Math.Max(0, f); }
                if (!extendEnd) { f = Math.Min(1, f); }
                return f;
            }
            Vector3d v = p - Center - Normal * (p - Center).DotProduct(Normal);
            if (v.Length < 1e-12) { return 0; }
            double o = Offset(p);
            if (o <= Sweep || extendStart || extendEnd) { return o / Sweep; }
            // Off the arc: the nearer end.
            return p.DistanceTo(Start) <= p.DistanceTo(End) ? 0 : 1;
        }

        // Whether a point found on the piece's line or circle lies on the piece.
        public bool Contains(Point3d p, bool extendStart, bool extendEnd)
        {
            if (!IsArc)
            {
                Vector3d d = End - Start;
                double len = d.Length;
                if (len == 0) { return p.DistanceTo(Start) <= Tol; }
                double f = (p - Start).DotProduct(d) / (len * len);
                double eps = Tol / len;
                return (extendStart || f >= -eps) && (extendEnd || f <= 1 + eps);
            }
            if (extendStart || extendEnd) { return true; }
            double o = Offset(p);
            double aeps = Tol / Math.Max(Radius, 1e-12);
            return o <= Sweep + aeps || o >= Ecs.TwoPi - aeps;
        }

        public void AddTo(ref Extents3d ext)
        {
            ext.AddPoint(Start);
            ext.AddPoint(End);
            if (!IsArc) { return; }
            // Each coordinate is extreme where the arc's tangent is across that axis.
            Vector3d u = Ref, v = Normal.CrossProduct(Ref);
            double[] us = { u.X, u.Y, u.Z }, vs = { v.X, v.Y, v.Z };
            for (int i = 0; i < 3; i++)
            {
                if (us[i] == 0 && vs[i] == 0) { continue; }
                double a = Math.Atan2(vs[i], us[i]);
                foreach (double angle in new[] { a, a + Math.PI })
                {
                    double o = Ecs.Norm(angle - StartAngle);
                    if (o <= Sweep) { ext.AddPoint(Center + (u * Math.Cos(angle) + v * Math.Sin(angle)) * Radius); }
                }
            }
        }
    }

    // Where segments and arcs meet, on their lines and circles; the caller keeps the points that
    // lie on the pieces.
    internal static class Meet
    {
        private const double Tol = CurvePiece.Tol;

        internal static List<Point3d> Pieces(CurvePiece a, CurvePiece b)
        {
            if (!a.IsArc && !b.IsArc) { return Lines(a.Start, a.End - a.Start, b.Start, b.End - b.Start); }
            if (!a.IsArc) { return LineCircle(a.Start, a.End - a.Start, b.Center, b.Normal, b.Radius); }
            if (!b.IsArc) { return LineCircle(b.Start, b.End - b.Start, a.Center, a.Normal, a.Radius); }
            return Circles(a.Center, a.Normal, a.Radius, b.Center, b.Normal, b.Radius);
        }

        internal static List<Point3d> Lines(Point3d p, Vector3d d, Point3d q, Vector3d e)
        {
            var result = new List<Point3d>();
            Vector3d w = p - q;
            double a = d.DotProduct(d), b = d.DotProduct(e), c = e.DotProduct(e), dw = d.DotProduct(w), ew = e.DotProduct(w);
            double den = a * c - b * b;
            if (a == 0 || c == 0 || Math.Abs(den) <= 1e-12 * a * c) { return result; }
            double s = (b * ew - c * dw) / den;
            double t = (a * ew - b * dw) / den;
            Point3d ps = p + d * s, qt = q + e * t;
            if (ps.DistanceTo(qt) <= Tol) { result.Add(ps); }
            return result;
        }

        internal static List<Point3d> LineCircle(Point3d q, Vector3d d, Point3d center, Vector3d normal, double radius)
        {
            var result = new List<Point3d>();
            double len = d.Length;
            if (len == 0) { return result; }
            Vector3d dir = d / len;
            double dn = dir.DotProduct(normal);
            if (Math.Abs(dn) > 1e-12)
            {
                Point3d p = q + dir * ((center - q).DotProduct(normal) / dn);
                if (Math.Abs(p.DistanceTo(center) - radius) <= Tol) { result.Add(p); }
                return result;
            }
            if (Math.Abs((q - center).DotProduct(normal)) > Tol) { return result; }
            Vector3d w = q - center;
            double b = w.DotProduct(dir);
            double disc = b * b - (w.DotProduct(w) - radius * radius);
            if (disc < -Tol * Math.Max(1, radius)) { return result; }
            double root = Math.Sqrt(Math.Max(0, disc));
            result.Add(q + dir * (-b - root));
            if (root > 1e-9) { result.Add(q + dir * (-b + root)); }
            return result;
        }

        internal static List<Point3d> Circles(Point3d c1, Vector3d n1, double r1, Point3d c2, Vector3d n2, double r2)
        {
            var result = new List<Point3d>();
            if (n1.IsParallelTo(n2, new Tolerance(1e-9, 1e-9)))
            {
                if (Math.Abs((c2 - c1).DotProduct(n1)) > Tol) { return result; }
                Vector3d dv = c2 - c1;
                double d = dv.Length;
                if (d < 1e-12 || d > r1 + r2 + Tol || d < Math.Abs(r1 - r2) - Tol) { return result; }
                double a = (r1 * r1 - r2 * r2 + d * d) / (2 * d);
                double h = Math.Sqrt(Math.Max(0, r1 * r1 - a * a));
                Point3d foot = c1 + dv * (a / d);
                Vector3d across = n1.GetNormal().CrossProduct(dv / d);
                result.Add(foot + across * h);
                if (h > 1e-9) { result.Add(foot - across * h); }
                return result;
            }
            // The line where the two planes meet, crossed with the first circle.
            Vector3d n1u = n1.GetNormal(), n2u = n2.GetNormal();
            double h1 = n1u.DotProduct(c1.GetAsVector()), h2 = n2u.DotProduct(c2.GetAsVector()), k = n1u.DotProduct(n2u);
            double den = 1 - k * k;
            Point3d on = Point3d.Origin + n1u * ((h1 - h2 * k) / den) + n2u * ((h2 - h1 * k) / den);
            foreach (Point3d p in LineCircle(on, n1u.CrossProduct(n2u), c1, n1u, r1))
            {
                if (Math.Abs(p.DistanceTo(c2) - r2) <= Tol) { result.Add(p); }
            }
            return result;
        }
    }

    // A curve: its path is a chain of segments and arcs, from which points, parameters,
    // distances, closest points, splits and intersections are worked out.
    public abstract class Curve : Entity
    {
        private const double Tol = CurvePiece.Tol;

        // The curve's pieces in order of parameter.
        internal abstract List<CurvePiece> Pieces();

        // The curve between two of its parameters (on a closed curve the end may pass the end
        // parameter and wrap round).
        internal abstract Curve SubCurve(double from, double to);

        // Draws the curve's own graphics.
        internal abstract void Graphics(WorldDraw wd);

        protected internal override bool SubWorldDraw(WorldDraw wd) { return DrawMemo.World(this, wd, Graphics); }
        protected internal override void SubViewportDraw(ViewportDraw vd) { DrawMemo.Viewport(this, vd, Graphics); }

        private List<CurvePiece> NonEmptyPieces()
        {
            List<CurvePiece> pieces = Pieces();
            if (pieces.Count == 0) { throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "The curve has no geometry."); }
            return pieces;
        }

        public virtual Point3d StartPoint
        {
            get { return NonEmptyPieces()[0].Start; }
            set { throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable); }
        }

        public virtual Point3d EndPoint
        {
            get { List<CurvePiece> p = NonEmptyPieces(); return Closed ? p[0].Start : p[p.Count - 1].End; }
            set { throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable); }
        }

        public virtual double StartParam { get { return NonEmptyPieces()[0].P0; } }
        public virtual double EndParam { get { List<CurvePiece> p = NonEmptyPieces(); return p[p.Count - 1].P1; } }

        public virtual bool Closed
        {
            get { return false; }
            set { throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable); }
        }

        // Whether the path comes back to where it starts.
        internal bool IsClosedPath
        {
            get
            {
                List<CurvePiece> p = Pieces();
                return p.Count > 0 && (Closed || p[0].Start.DistanceTo(p[p.Count - 1].End) <= Tol);
            }
        }

        public virtual bool IsPlanar
        {
            get
            {
                var points = new List<Point3d>();
                var normals = new List<Vector3d>();
                foreach (CurvePiece piece in Pieces())
                {
                    points.Add(piece.Start);
                    points.Add(piece.End);
                    if (piece.IsArc) { points.Add(piece.PointAtFraction(0.5)); normals.Add(piece.Normal); }
                }
                Vector3d? n = normals.Count > 0 ? normals[0] : (Vector3d?)null;
                for (int i = 1; n == null && i < points.Count; i++)
                {
                    for (int j = i + 1; n == null && j < points.Count; j++)
                    {
                        Vector3d c = (points[i] - points[0]).CrossProduct(points[j] - points[0]);
                        if (c.Length > 1e-9 * Math.Max(1, (points[i] - points[0]).Length * (points[j] - points[0]).Length)) { n = c.GetNormal(); }
                    }
                }
                if (n == null) { return true; }
                return points.All(p => Math.Abs((p - points[0]).DotProduct(n.Value)) <= Tol)
                    && normals.All(v => v.IsParallelTo(n.Value, new Tolerance(1e-9, 1e-9)));
            }
        }

        // The parameter brought within the curve's range (wrapped round a closed curve).
        private double InRange(double param)
        {
            double start = StartParam, end = EndParam;
            if (Closed && end > start) { param = start + ((param - start) % (end - start) + (end - start)) % (end - start); }
            if (param < start - 1e-9 * Math.Max(1, Math.Abs(start)) || param > end + 1e-9 * Math.Max(1, Math.Abs(end)))
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "The parameter is off the curve.");
            }
            return Math.Min(end, Math.Max(start, param));
        }

        private static CurvePiece PieceAt(List<CurvePiece> pieces, double param)
        {
            foreach (CurvePiece piece in pieces)
            {
                if (param <= piece.P1) { return piece; }
            }
            return pieces[pieces.Count - 1];
        }

        public Point3d GetPointAtParameter(double value)
        {
            double param = InRange(value);
            CurvePiece piece = PieceAt(NonEmptyPieces(), param);
            return piece.PointAtFraction(piece.FractionAt(param));
        }

        public double GetDistanceAtParameter(double value)
        {
            double param = InRange(value);
            double distance = 0;
            foreach (CurvePiece piece in NonEmptyPieces())
            {
                if (param >= piece.P1) { distance += piece.Length; continue; }
                distance += piece.Length * Math.Max(0, piece.FractionAt(param));
                break;
            }
            return distance;
        }

        public double GetParameterAtDistance(double distance)
        {
            List<CurvePiece> pieces = NonEmptyPieces();
            foreach (CurvePiece piece in pieces)
            {
                double len = piece.Length;
                if (distance <= len + Tol) { return piece.ParamAt(len == 0 ? 0 : Math.Min(1, distance / len)); }
                distance -= len;
            }
            throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "The distance is past the curve's end.");
        }

        public Point3d GetPointAtDist(double distance) { return GetPointAtParameter(GetParameterAtDistance(distance)); }

        public double GetParameterAtPoint(Point3d point)
        {
            Point3d on;
            double param = Closest(point, false, out on);
            if (on.DistanceTo(point) > Tol * Math.Max(1, point.GetAsVector().Length)) { throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "The point is not on the curve."); }
            return param;
        }

        public double GetDistAtPoint(Point3d point) { return GetDistanceAtParameter(GetParameterAtPoint(point)); }

        // The curve's whole length.
        internal double PathLength { get { return Pieces().Sum(p => p.Length); } }

        // Whether the first piece may run on before the start and the last past the end.
        private void Ends(List<CurvePiece> pieces, int i, bool extend, out bool extendStart, out bool extendEnd)
        {
            bool open = extend && !Closed;
            extendStart = open && i == 0;
            extendEnd = open && i == pieces.Count - 1;
        }

        // The parameter and point of the curve nearest to the point.
        private double Closest(Point3d point, bool extend, out Point3d nearest)
        {
            List<CurvePiece> pieces = NonEmptyPieces();
            double best = double.MaxValue, bestParam = 0;
            nearest = pieces[0].Start;
            for (int i = 0; i < pieces.Count; i++)
            {
                bool es, ee;
                Ends(pieces, i, extend, out es, out ee);
                double f = pieces[i].ClosestFraction(point, es, ee);
                Point3d p = pieces[i].PointAtFraction(f);
                double d = p.DistanceTo(point);
                if (d < best - 1e-12) { best = d; bestParam = pieces[i].ParamAt(f); nearest = p; }
            }
            return bestParam;
        }

        public Point3d GetClosestPointTo(Point3d givenPoint, bool extend)
        {
            Point3d nearest;
            Closest(givenPoint, extend, out nearest);
            return nearest;
        }

        // The pieces of the curve between the points (each taken at its nearest point of the
        // curve): on an open curve from the start to the first point, ... to the end; on a closed
        // one from each point to the next and round to the first.
        public virtual DBObjectCollection GetSplitCurves(Point3dCollection points)
        {
            double start = StartParam, end = EndParam;
            double eps = 1e-9 * Math.Max(1, end - start);
            var cuts = new List<double>();
            foreach (Point3d p in points)
            {
                Point3d on;
                double param = Closest(p, false, out on);
                if (Closed && param >= end - eps) { param = start; }
                if (!Closed && (param <= start + eps || param >= end - eps)) { continue; }
                if (!cuts.Any(c => Math.Abs(c - param) <= eps)) { cuts.Add(param); }
            }
            cuts.Sort();
            var result = new DBObjectCollection();
            if (Closed)
            {
                if (cuts.Count == 0) { result.Add((DBObject)Clone()); return result; }
                for (int i = 0; i < cuts.Count; i++)
                {
                    double to = i + 1 < cuts.Count ? cuts[i + 1] : cuts[0] + (end - start);
                    result.Add(SubCurve(cuts[i], to));
                }
                return result;
            }
            cuts.Insert(0, start);
            cuts.Add(end);
            for (int i = 0; i + 1 < cuts.Count; i++) { result.Add(SubCurve(cuts[i], cuts[i + 1])); }
            return result;
        }

        // The points where this curve meets the other, on both, or on either or both extended.
        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
        {
            // An argument that is not a curve, such as text, a solid or a block reference, adds no
            // points in this stub. AutoCAD intersects any pair of entities.
            var other = entityPointer as Curve;
            if (other == null) { return; }
            bool extendThis = intersectType == Intersect.ExtendThis || intersectType == Intersect.ExtendBoth;
            bool extendOther = intersectType == Intersect.ExtendArgument || intersectType == Intersect.ExtendBoth;
            List<CurvePiece> mine = Pieces(), theirs = other.Pieces();
            var found = new List<Point3d>();
            for (int i = 0; i < mine.Count; i++)
            {
                bool es, ee;
                Ends(mine, i, extendThis, out es, out ee);
                for (int j = 0; j < theirs.Count; j++)
                {
                    bool os, oe;
                    other.Ends(theirs, j, extendOther, out os, out oe);
                    foreach (Point3d p in Meet.Pieces(mine[i], theirs[j]))
                    {
                        if (mine[i].Contains(p, es, ee) && theirs[j].Contains(p, os, oe) && !found.Any(f => f.DistanceTo(p) <= Tol)) { found.Add(p); }
                    }
                }
            }
            foreach (Point3d p in found) { points.Add(p); }
        }

        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, long thisGraphicSystemMarker, long otherGraphicSystemMarker)
        {
            IntersectWith(entityPointer, intersectType, points, IntPtr.Zero, IntPtr.Zero);
        }

        protected internal override Extents3d? SubGetExtents()
        {
            List<CurvePiece> pieces = Pieces();
            if (pieces.Count == 0) { return null; }
            var ext = new Extents3d();
            foreach (CurvePiece piece in pieces) { piece.AddTo(ref ext); }
            return ext;
        }

        // Draws the pieces one by one: segments as lines, arcs as arcs.
        internal static void DrawPieces(WorldDraw wd, List<CurvePiece> pieces)
        {
            foreach (CurvePiece piece in pieces)
            {
                if (piece.IsArc) { wd.Geometry.CircularArc(piece.Center, piece.Radius, piece.Normal, piece.Start - piece.Center, piece.Sweep, ArcType.ArcSimple); }
                else { wd.Geometry.WorldLine(piece.Start, piece.End); }
            }
        }

        internal static void DrawPoints(WorldDraw wd, IEnumerable<Point3d> points, bool closed, Vector3d normal)
        {
            var pts = new Point3dCollection(points);
            if (closed && pts.Count > 1) { pts.Add(pts[0]); }
            if (pts.Count > 0) { wd.Geometry.Polyline(pts, normal, IntPtr.Zero); }
        }
    }

    public class Line : Curve
    {
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { start = pointer1; end = pointer2; }

        private Point3d start, end;

        public override Point3d StartPoint { get { return start; } set { start = value; Transaction.Touch(this); } }
        public override Point3d EndPoint { get { return end; } set { end = value; Transaction.Touch(this); } }
        public override double StartParam { get { return 0; } }
        public override double EndParam { get { return Length; } }
        public double Length { get { return start.DistanceTo(end); } }
        public Vector3d Delta { get { return end - start; } }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Thickness { get; set; }

        // Angle of the line in the XY plane, from the X axis.
        public double Angle { get { return Ecs.Norm(Math.Atan2(end.Y - start.Y, end.X - start.X)); } }

        internal override List<CurvePiece> Pieces() { return new List<CurvePiece> { CurvePiece.Segment(start, end, 0, Length) }; }

        internal override Curve SubCurve(double from, double to)
        {
            var copy = (Line)Clone();
            copy.start = GetPointAtParameter(from);
            copy.end = GetPointAtParameter(to);
            return copy;
        }

        internal override void Graphics(WorldDraw wd) { wd.Geometry.WorldLine(start, end); }

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            start = start.TransformBy(transform);
            end = end.TransformBy(transform);
            Normal = Ecs.TransformNormal(Normal, transform);
        }
    }

    // Angles run counterclockwise about the normal, from the X axis of the normal's plane.
    public class Arc : Curve
    {
        private Point3d center;
        private Vector3d normal = Vector3d.ZAxis;
        private double radius, startAngle, endAngle;

        public Arc() { }
        public Arc(Point3d center, double radius, double startAngle, double endAngle) : this(center, Vector3d.ZAxis, radius, startAngle, endAngle) { }

        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
        {
            this.center = center;
            this.normal = normal.GetNormal();
            this.radius = radius;
            this.startAngle = Ecs.Norm(startAngle);
            this.endAngle = Ecs.Norm(endAngle);
        }

        public Point3d Center { get { return center; } set { center = value; Transaction.Touch(this); } }
        public Vector3d Normal { get { return normal; } set { normal = value.GetNormal(); Transaction.Touch(this); } }
        public double Radius { get { return radius; } set { radius = value; Transaction.Touch(this); } }
        public double StartAngle { get { return startAngle; } set { startAngle = Ecs.Norm(value); Transaction.Touch(this); } }
        public double EndAngle { get { return endAngle; } set { endAngle = Ecs.Norm(value); Transaction.Touch(this); } }
        public double Thickness { get; set; }

        // The sweep from the start angle to the end angle; equal angles make the whole circle.
        public double TotalAngle
        {
            get
            {
                double sweep = Ecs.Norm(endAngle - startAngle);
                return sweep < 1e-12 ? Ecs.TwoPi : sweep;
            }
        }

        public double Length { get { return radius * TotalAngle; } }
        public override double StartParam { get { return startAngle; } }
        public override double EndParam { get { return startAngle + TotalAngle; } }

        internal override List<CurvePiece> Pieces()
        {
            return new List<CurvePiece> { CurvePiece.Arc(center, normal, Ecs.X(normal), radius, startAngle, TotalAngle, startAngle, startAngle + TotalAngle) };
        }

        internal override Curve SubCurve(double from, double to)
        {
            var copy = (Arc)Clone();
            copy.startAngle = Ecs.Norm(from);
            copy.endAngle = Ecs.Norm(to);
            return copy;
        }

        internal override void Graphics(WorldDraw wd)
        {
            wd.Geometry.CircularArc(center, radius, normal, Ecs.Direction(normal, startAngle), TotalAngle, ArcType.ArcSimple);
        }

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            double sweep = TotalAngle;
            Point3d start = StartPoint.TransformBy(transform);
            radius *= Ecs.X(normal).TransformBy(transform).Length;
            normal = Ecs.TransformNormal(normal, transform);
            center = center.TransformBy(transform);
            startAngle = Ecs.Angle(normal, start - center);
            endAngle = Ecs.Norm(startAngle + sweep);
        }
    }

    public class Circle : Curve
    {
        private Point3d center;
        private Vector3d normal = Vector3d.ZAxis;
        private double radius;

        public Circle() { }

        public Circle(Point3d center, Vector3d normal, double radius)
        {
            this.center = center;
            this.normal = normal.GetNormal();
            this.radius = radius;
        }

        public Point3d Center { get { return center; } set { center = value; Transaction.Touch(this); } }
        public Vector3d Normal { get { return normal; } set { normal = value.GetNormal(); Transaction.Touch(this); } }
        public double Radius { get { return radius; } set { radius = value; Transaction.Touch(this); } }
        public double Diameter { get { return 2 * radius; } set { Radius = value / 2; } }
        public double Circumference { get { return Ecs.TwoPi * radius; } }
        public double Area { get { return Math.PI * radius * radius; } }
        public double Thickness { get; set; }
        public override bool Closed { get { return true; } set { } }
        public override double StartParam { get { return 0; } }
        public override double EndParam { get { return Ecs.TwoPi; } }

        internal override List<CurvePiece> Pieces()
        {
            return new List<CurvePiece> { CurvePiece.Arc(center, normal, Ecs.X(normal), radius, 0, Ecs.TwoPi, 0, Ecs.TwoPi) };
        }

        // The pieces of a circle are arcs.
        internal override Curve SubCurve(double from, double to)
        {
            var arc = new Arc(center, normal, radius, from, to);
            Ecs.CopyTraits(this, arc);
            return arc;
        }

        internal override void Graphics(WorldDraw wd) { wd.Geometry.Circle(center, radius, normal); }

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            radius *= Ecs.X(normal).TransformBy(transform).Length;
            normal = Ecs.TransformNormal(normal, transform);
            center = center.TransformBy(transform);
        }
    }

    // A lightweight polyline: 2D vertices in the plane of its normal, at its elevation, each with
    // the bulge (tangent of a quarter of the arc's sweep) and widths of the segment it starts.
    public class Polyline : Curve
    {
        private struct Vertex
        {
            public Point2d Point;
            public double Bulge, StartWidth, EndWidth;
        }

        private List<Vertex> vertices = new List<Vertex>();
        private bool closed;
        private Vector3d normal = Vector3d.ZAxis;

        public Polyline() { }
        public Polyline(int vertices) { }

        public int NumberOfVertices { get { return vertices.Count; } }
        public override bool Closed { get { return closed; } set { closed = value; Transaction.Touch(this); } }
        public Vector3d Normal { get { return normal; } set { normal = value.GetNormal(); Transaction.Touch(this); } }
        public double Elevation { get; set; }
        public double Thickness { get; set; }
        public bool HasBulges { get { return vertices.Any(v => v.Bulge != 0); } }
        public double Length { get { return PathLength; } }

        public double ConstantWidth
        {
            get { return vertices.Count == 0 ? 0 : vertices[0].StartWidth; }
            set
            {
                for (int i = 0; i < vertices.Count; i++) { Vertex v = vertices[i]; v.StartWidth = value; v.EndWidth = value; vertices[i] = v; }
                Transaction.Touch(this);
            }
        }

        private void Check(int index)
        {
            if (index < 0 || index >= vertices.Count) { throw new Runtime.Exception(Runtime.ErrorStatus.InvalidIndex); }
        }

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            if (index < 0 || index > vertices.Count) { throw new Runtime.Exception(Runtime.ErrorStatus.InvalidIndex); }
            vertices.Insert(index, new Vertex { Point = pt, Bulge = bulge, StartWidth = startWidth, EndWidth = endWidth });
            Transaction.Touch(this);
        }

        public void RemoveVertexAt(int index) { Check(index); vertices.RemoveAt(index); Transaction.Touch(this); }
        public Point2d GetPoint2dAt(int index) { Check(index); return vertices[index].Point; }
        public double GetBulgeAt(int index) { Check(index); return vertices[index].Bulge; }
        public double GetStartWidthAt(int index) { Check(index); return vertices[index].StartWidth; }
        public double GetEndWidthAt(int index) { Check(index); return vertices[index].EndWidth; }

        public void SetPointAt(int index, Point2d pt) { Check(index); Vertex v = vertices[index]; v.Point = pt; vertices[index] = v; Transaction.Touch(this); }
        public void SetBulgeAt(int index, double bulge) { Check(index); Vertex v = vertices[index]; v.Bulge = bulge; vertices[index] = v; Transaction.Touch(this); }
        public void SetStartWidthAt(int index, double width) { Check(index); Vertex v = vertices[index]; v.StartWidth = width; vertices[index] = v; Transaction.Touch(this); }
        public void SetEndWidthAt(int index, double width) { Check(index); Vertex v = vertices[index]; v.EndWidth = width; vertices[index] = v; Transaction.Touch(this); }

        // The vertex in world coordinates.
        public Point3d GetPoint3dAt(int index)
        {
            Check(index);
            Point2d p = vertices[index].Point;
            return new Point3d(p.X, p.Y, Elevation).TransformBy(Matrix3d.PlaneToWorld(normal));
        }

        private int SegmentCount { get { return vertices.Count < 2 ? 0 : (closed ? vertices.Count : vertices.Count - 1); } }

        internal override List<CurvePiece> Pieces()
        {
            var pieces = new List<CurvePiece>();
            if (vertices.Count == 1) { pieces.Add(CurvePiece.Segment(GetPoint3dAt(0), GetPoint3dAt(0), 0, 0)); }
            for (int i = 0; i < SegmentCount; i++)
            {
                Point3d a = GetPoint3dAt(i), b = GetPoint3dAt((i + 1) % vertices.Count);
                double bulge = vertices[i].Bulge;
                if (Math.Abs(bulge) < 1e-12 || a.DistanceTo(b) < 1e-12) { pieces.Add(CurvePiece.Segment(a, b, i, i + 1)); continue; }
                // A positive bulge turns counterclockwise about the normal: the center lies left
                // of the chord.
                Vector3d chord = b - a;
                double len = chord.Length;
                Vector3d left = normal.CrossProduct(chord / len);
                Point3d center = a + chord / 2 + left * (len / 2 * (1 - bulge * bulge) / (2 * bulge));
                Vector3d arcNormal = bulge > 0 ? normal : normal.Negate();
                pieces.Add(CurvePiece.Arc(center, arcNormal, a - center, (a - center).Length, 0, 4 * Math.Atan(Math.Abs(bulge)), i, i + 1));
            }
            return pieces;
        }

        internal override Curve SubCurve(double from, double to)
        {
            var copy = (Polyline)Clone();
            copy.vertices = new List<Vertex>();
            copy.closed = false;
            int n = vertices.Count;
            double period = SegmentCount;
            Matrix3d toPlane = Matrix3d.PlaneToWorld(normal).Inverse();
            var cuts = new List<double> { from };
            for (double k = Math.Floor(from) + 1; k < to - 1e-9; k++) { cuts.Add(k); }
            cuts.Add(to);
            for (int i = 0; i < cuts.Count; i++)
            {
                double u = cuts[i];
                Point3d p = GetPointAtParameter(u > period ? u - period : u).TransformBy(toPlane);
                var v = new Vertex { Point = new Point2d(p.X, p.Y) };
                if (i + 1 < cuts.Count)
                {
                    int segment = (int)Math.Floor(u + 1e-9) % n;
                    Vertex s = vertices[segment];
                    double share = cuts[i + 1] - u;
                    v.Bulge = Math.Tan(Math.Atan(s.Bulge) * share);
                    double at = u - Math.Floor(u + 1e-9);
                    v.StartWidth = s.StartWidth + (s.EndWidth - s.StartWidth) * at;
                    v.EndWidth = s.StartWidth + (s.EndWidth - s.StartWidth) * (at + share);
                }
                copy.vertices.Add(v);
            }
            return copy;
        }

        internal override void Graphics(WorldDraw wd)
        {
            if (HasBulges) { DrawPieces(wd, Pieces()); }
            else { DrawPoints(wd, Enumerable.Range(0, vertices.Count).Select(GetPoint3dAt), closed, normal); }
        }

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            var points = Enumerable.Range(0, vertices.Count).Select(i => GetPoint3dAt(i).TransformBy(transform)).ToList();
            double scale = Ecs.X(normal).TransformBy(transform).Length;
            normal = Ecs.TransformNormal(normal, transform);
            Matrix3d toPlane = Matrix3d.PlaneToWorld(normal).Inverse();
            for (int i = 0; i < vertices.Count; i++)
            {
                Point3d p = points[i].TransformBy(toPlane);
                Vertex v = vertices[i];
                v.Point = new Point2d(p.X, p.Y);
                v.StartWidth *= scale;
                v.EndWidth *= scale;
                vertices[i] = v;
                if (i == 0) { Elevation = p.Z; }
            }
        }

        public override object Clone()
        {
            var copy = (Polyline)base.Clone();
            copy.vertices = new List<Vertex>(vertices);
            return copy;
        }
    }

    // A vertex of a 3D polyline, for building one vertex at a time.
    public class PolylineVertex3d : Entity
    {
        public PolylineVertex3d() { }
        public PolylineVertex3d(Point3d position) { Position = position; }
        public Point3d Position { get; set; }
    }

    // A 3D polyline of straight segments; the parameter of each vertex is its index.
    public class Polyline3d : Curve
    {
        private List<Point3d> points = new List<Point3d>();
        private bool closed;

        public Polyline3d() { }

        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed)
        {
            PolyType = type;
            points = new List<Point3d>(vertices);
            this.closed = closed;
        }

        public Poly3dType PolyType { get; set; }
        public override bool Closed { get { return closed; } set { closed = value; Transaction.Touch(this); } }
        public double Length { get { return PathLength; } }
        internal List<Point3d> Points { get { return points; } }

        /// <summary>
        /// This stub keeps only the vertex's position in a list and returns the null id. In AutoCAD
        /// the polyline must already be in a database, and each appended vertex becomes an object
        /// of its own with a real id.
        /// </summary>
        public ObjectId AppendVertex(PolylineVertex3d vertexToAppend)
        {
            points.Add(vertexToAppend.Position);
            Transaction.Touch(this);
            return ObjectId.Null;
        }

        internal override List<CurvePiece> Pieces() { return Chain(points, closed); }

        internal static List<CurvePiece> Chain(List<Point3d> points, bool closed)
        {
            var pieces = new List<CurvePiece>();
            if (points.Count == 1) { pieces.Add(CurvePiece.Segment(points[0], points[0], 0, 0)); }
            int count = points.Count < 2 ? 0 : (closed ? points.Count : points.Count - 1);
            for (int i = 0; i < count; i++) { pieces.Add(CurvePiece.Segment(points[i], points[(i + 1) % points.Count], i, i + 1)); }
            return pieces;
        }

        // The points of a chain between two parameters: the ends and the vertices between.
        internal static List<Point3d> SubChain(Curve curve, double from, double to)
        {
            double period = curve.EndParam - curve.StartParam;
            var result = new List<Point3d> { curve.GetPointAtParameter(from) };
            for (double k = Math.Floor(from) + 1; k < to - 1e-9; k++) { result.Add(curve.GetPointAtParameter(k > period ? k - period : k)); }
            result.Add(curve.GetPointAtParameter(to > period ? to - period : to));
            return result;
        }

        internal override Curve SubCurve(double from, double to)
        {
            var copy = (Polyline3d)Clone();
            copy.points = SubChain(this, from, to);
            copy.closed = false;
            return copy;
        }

        internal override void Graphics(WorldDraw wd) { DrawPoints(wd, points, closed, Vector3d.ZAxis); }

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            points = points.Select(p => p.TransformBy(transform)).ToList();
        }

        public override object Clone()
        {
            var copy = (Polyline3d)base.Clone();
            copy.points = new List<Point3d>(points);
            return copy;
        }
    }

    // A spline through its fit points, kept as the polyline through them.
    public class Spline : Curve
    {
        /// <summary>
        /// The path of this spline is the straight chain through its fit points, so its points,
        /// lengths, closest points, splits and intersections follow that chain, and Degree and
        /// FitTolerance change nothing. AutoCAD's spline is a smooth curve through the fit points,
        /// so its results differ from these between the fit points.
        /// </summary>
        private List<Point3d> fitPoints = new List<Point3d>();

        public Spline() { }

        public Spline(Point3dCollection fitPoints, int order, double fitTolerance)
        {
            this.fitPoints = new List<Point3d>(fitPoints);
            Degree = order;
            FitTolerance = fitTolerance;
        }

        public int Degree { get; set; } = 3;
        public double FitTolerance { get; set; }
        public int NumFitPoints { get { return fitPoints.Count; } }
        public Point3d GetFitPointAt(int index) { return fitPoints[index]; }
        public void SetFitPointAt(int index, Point3d point) { fitPoints[index] = point; Transaction.Touch(this); }

        internal override List<CurvePiece> Pieces() { return Polyline3d.Chain(fitPoints, false); }

        internal override Curve SubCurve(double from, double to)
        {
            var copy = (Spline)Clone();
            copy.fitPoints = Polyline3d.SubChain(this, from, to);
            return copy;
        }

        internal override void Graphics(WorldDraw wd) { DrawPoints(wd, fitPoints, false, Vector3d.ZAxis); }

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            fitPoints = fitPoints.Select(p => p.TransformBy(transform)).ToList();
        }

        public override object Clone()
        {
            var copy = (Spline)base.Clone();
            copy.fitPoints = new List<Point3d>(fitPoints);
            return copy;
        }
    }

    // Measures text without fonts: each character about CharWidth of the height wide, lines
    // LineSpacing of the height apart.
    internal static class TextMeasure
    {
        internal const double CharWidth = 0.8;
        internal const double LineSpacing = 5.0 / 3.0;

        internal sealed class Line
        {
            public System.Text.StringBuilder Text = new System.Text.StringBuilder();
            public double Width;      // in text heights
            public double Height = 1; // in text heights
        }

        // The lines of an MText's contents, its formatting codes read for what changes the size
        // (\P new paragraph, \W width factor, \H height, \S stacking) and the rest dropped.
        internal static List<Line> Parse(string contents, double textHeight)
        {
            var lines = new List<Line> { new Line() };
            var saved = new Stack<double[]>();
            double wf = 1, hf = 1;
            string s = contents ?? "";
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                Line line = lines[lines.Count - 1];
                if (ch == '{') { saved.Push(new[] { wf, hf }); continue; }
                if (ch == '}') { if (saved.Count > 0) { double[] st = saved.Pop(); wf = st[0]; hf = st[1]; } continue; }
                if (ch == '\n') { lines.Add(new Line()); continue; }
                if (ch == '\r') { continue; }
                if (ch == '%' && i + 2 < s.Length && s[i + 1] == '%')
                {
                    char sym = char.ToLowerInvariant(s[i + 2]);
                    string glyph = sym == 'c' ? "\u00D8" : sym == 'd' ? "\u00B0" : sym == 'p' ? "\u00B1" : null;
                    if (glyph != null) { Add(line, glyph, wf, hf); i += 2; continue; }
                }
                if (ch == '\\' && i + 1 < s.Length)
                {
                    char code = s[++i];
                    switch (code)
                    {
                        case 'P':
                        case 'N':
                            lines.Add(new Line());
                            continue;
                        case '~':
                            Add(line, " ", wf, hf);
                            continue;
                        case 'L': case 'l': case 'O': case 'o': case 'K': case 'k':
                            continue;
                        case 'W': case 'H': case 'S': case 'f': case 'F': case 'C': case 'c': case 'T': case 'Q': case 'A': case 'p':
                            int end = s.IndexOf(';', i + 1);
                            string arg = end < 0 ? s.Substring(i + 1) : s.Substring(i + 1, end - i - 1);
                            i = end < 0 ? s.Length : end;
                            if (code == 'W') { wf = Factor(arg, wf, 1); }
                            else if (code == 'H') { hf = Factor(arg, hf, textHeight > 0 ? 1 / textHeight : 1); }
                            else if (code == 'S')
                            {
                                string[] parts = arg.Split('^', '/', '#');
                                line.Text.Append(string.Join("/", parts));
                                line.Width += parts.Max(p => p.Length) * CharWidth * wf * hf;
                            }
                            continue;
                        default:
                            Add(line, code.ToString(), wf, hf);
                            continue;
                    }
                }
                Add(line, ch.ToString(), wf, hf);
            }
            return lines;
        }

        private static void Add(Line line, string text, double wf, double hf)
        {
            line.Text.Append(text);
            line.Width += text.Length * CharWidth * wf * hf;
            line.Height = Math.Max(line.Height, hf);
        }

        // A size code's value: "0.6x" relative to the current one, "0.6" absolute.
        private static double Factor(string arg, double current, double absoluteScale)
        {
            bool relative = arg.EndsWith("x", StringComparison.OrdinalIgnoreCase);
            double value;
            if (!double.TryParse(relative ? arg.Substring(0, arg.Length - 1) : arg, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) { return current; }
            return relative ? current * value : value * absoluteScale;
        }

        // The four corners of a text box: from the bottom-left corner, along the direction and up.
        internal static IEnumerable<Point3d> Corners(Point3d bottomLeft, Vector3d direction, Vector3d up, double width, double height)
        {
            yield return bottomLeft;
            yield return bottomLeft + direction * width;
            yield return bottomLeft + direction * width + up * height;
            yield return bottomLeft + up * height;
        }
    }

    // Single-line text: the position is its left baseline point; other justifications place it
    // at the alignment point.
    public class DBText : Entity
    {
        private static readonly AttachmentPoint[,] justifications =
        {
            { AttachmentPoint.BaseLeft, AttachmentPoint.BaseCenter, AttachmentPoint.BaseRight, AttachmentPoint.BaseAlign, AttachmentPoint.BaseMid, AttachmentPoint.BaseFit },
            { AttachmentPoint.BottomLeft, AttachmentPoint.BottomCenter, AttachmentPoint.BottomRight, AttachmentPoint.BottomAlign, AttachmentPoint.BottomMid, AttachmentPoint.BottomFit },
            { AttachmentPoint.MiddleLeft, AttachmentPoint.MiddleCenter, AttachmentPoint.MiddleRight, AttachmentPoint.MiddleAlign, AttachmentPoint.MiddleMid, AttachmentPoint.MiddleFit },
            { AttachmentPoint.TopLeft, AttachmentPoint.TopCenter, AttachmentPoint.TopRight, AttachmentPoint.TopAlign, AttachmentPoint.TopMid, AttachmentPoint.TopFit },
        };

        private ObjectId textStyleId;
        private string textString = "";
        private Vector3d normal = Vector3d.ZAxis;

        public Point3d Position { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public double Height { get; set; } = 0.2;
        public double Rotation { get; set; }
        public double WidthFactor { get; set; } = 1.0;
        public double Oblique { get; set; }
        public double Thickness { get; set; }
        public Vector3d Normal { get { return normal; } set { normal = value.GetNormal(); } }
        public TextHorizontalMode HorizontalMode { get; set; } = TextHorizontalMode.TextLeft;
        public TextVerticalMode VerticalMode { get; set; } = TextVerticalMode.TextBase;
        public bool IsMirroredInX { get; set; }
        public bool IsMirroredInY { get; set; }
        public bool IsDefaultAlignment { get { return HorizontalMode == TextHorizontalMode.TextLeft && VerticalMode == TextVerticalMode.TextBase; } }

        public string TextString
        {
            get { return textString; }
            set { textString = value ?? ""; Transaction.Touch(this); }
        }

        // A text with no style of its own takes its drawing's current one.
        public ObjectId TextStyleId
        {
            get
            {
                if (!textStyleId.IsNull) { return textStyleId; }
                Database db = Database ?? HostApplicationServices.WorkingDatabase;
                return db == null ? ObjectId.Null : db.Textstyle;
            }
            set { textStyleId = value; }
        }

        public string TextStyleName { get { return (Ecs.Peek(TextStyleId) as SymbolTableRecord)?.Name ?? ""; } }

        public AttachmentPoint Justify
        {
            get { return justifications[(int)VerticalMode, (int)HorizontalMode]; }
            set
            {
                for (int v = 0; v < 4; v++)
                {
                    for (int h = 0; h < 6; h++)
                    {
                        if (justifications[v, h] == value) { VerticalMode = (TextVerticalMode)v; HorizontalMode = (TextHorizontalMode)h; }
                    }
                }
            }
        }

        /// <summary>
        /// This body is empty in this stub, so Position is never worked out again from
        /// AlignmentPoint and the justification. AutoCAD updates the position from them.
        /// </summary>
        public void AdjustAlignment(Database alternateDatabaseToUse) { }

        // The text's direction and up vector in the world.
        internal Vector3d Direction { get { return Ecs.Direction(normal, Rotation); } }
        internal Vector3d Up { get { return normal.CrossProduct(Direction); } }

        // The string drawn: an attribute definition shows its tag.
        internal virtual string Shown { get { return textString; } }

        protected internal override string Describe() { return "\"" + Shown + "\""; }

        protected internal override bool SubWorldDraw(WorldDraw wd) { return DrawMemo.World(this, wd, Graphics); }
        protected internal override void SubViewportDraw(ViewportDraw vd) { DrawMemo.Viewport(this, vd, Graphics); }

        private void Graphics(WorldDraw wd)
        {
            wd.Geometry.Text(IsDefaultAlignment ? Position : AlignmentPoint, normal, Direction, Height, Height * WidthFactor, Oblique, Shown);
        }

        protected internal override Extents3d? SubGetExtents()
        {
            // The width here is estimated from the character count and TextMeasure's fixed ratio.
            // AutoCAD measures the text with its font, so these extents differ from the host's.
            double width = Shown.Length * TextMeasure.CharWidth * Height * WidthFactor;
            Point3d corner = Position;
            if (!IsDefaultAlignment)
            {
                double across = HorizontalMode == TextHorizontalMode.TextLeft ? 0 : HorizontalMode == TextHorizontalMode.TextRight ? 1 : 0.5;
                double upward = VerticalMode == TextVerticalMode.TextTop ? 1 : VerticalMode == TextVerticalMode.TextVerticalMid || HorizontalMode == TextHorizontalMode.TextMid ? 0.5 : 0;
                corner = AlignmentPoint - Direction * (width * across) - Up * (Height * upward);
            }
            return Ecs.Box(TextMeasure.Corners(corner, Direction, Up, width, Height));
        }

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            Vector3d direction = Direction.TransformBy(transform), up = Up.TransformBy(transform);
            Position = Position.TransformBy(transform);
            AlignmentPoint = AlignmentPoint.TransformBy(transform);
            if (up.Length > 0) { WidthFactor *= direction.Length / up.Length; }
            Height *= up.Length;
            normal = Ecs.TransformNormal(normal, transform);
            Rotation = Ecs.Angle(normal, direction);
        }

        // The text properties of another text.
        internal void CopyTextFrom(DBText other)
        {
            Position = other.Position;
            AlignmentPoint = other.AlignmentPoint;
            Height = other.Height;
            Rotation = other.Rotation;
            WidthFactor = other.WidthFactor;
            Oblique = other.Oblique;
            Thickness = other.Thickness;
            normal = other.normal;
            HorizontalMode = other.HorizontalMode;
            VerticalMode = other.VerticalMode;
            IsMirroredInX = other.IsMirroredInX;
            IsMirroredInY = other.IsMirroredInY;
            textStyleId = other.textStyleId;
            textString = other.textString;
        }
    }

    public class AttributeDefinition : DBText
    {
        public AttributeDefinition() { }

        public AttributeDefinition(Point3d position, string text, string tag, string prompt, ObjectId style)
        {
            Position = position;
            TextString = text;
            Tag = tag;
            Prompt = prompt;
            TextStyleId = style;
        }

        public string Tag { get; set; } = "";
        public string Prompt { get; set; } = "";
        public bool Constant { get; set; }
        public bool Invisible { get; set; }
        public bool Verifiable { get; set; }
        public bool Preset { get; set; }
        public bool LockPositionInBlock { get; set; }
        public bool IsMTextAttributeDefinition { get; set; }

        // A constant attribute shows its value; another shows its tag where it is defined.
        internal override string Shown { get { return Constant ? TextString : Tag; } }
    }

    public class AttributeReference : DBText
    {
        private MText mtext;

        public AttributeReference() { }

        public string Tag { get; set; } = "";
        public bool Invisible { get; set; }
        public bool IsConstant { get; set; }
        public bool LockPositionInBlock { get; set; }
        public bool IsMTextAttribute { get; set; }

        // The attribute as multiline text, placed at the attribute's position.
        public MText MTextAttribute
        {
            get
            {
                if (mtext == null) { mtext = new MText(); }
                mtext.Contents = TextString;
                mtext.Location = Position;
                mtext.TextHeight = Height;
                mtext.Normal = Normal;
                mtext.Rotation = Rotation;
                return mtext;
            }
            set
            {
                mtext = value;
                IsMTextAttribute = value != null;
                if (value != null) { TextString = value.Contents; Position = value.Location; }
            }
        }

        public void UpdateMTextAttribute()
        {
            if (IsMTextAttribute && mtext != null) { mtext.Location = Position; mtext.Contents = TextString; }
            Transaction.Touch(this);
        }

        // Takes the definition's text, tag and properties, placed by the reference's transform.
        public void SetAttributeFromBlock(AttributeDefinition attributeDefinition, Matrix3d blockTransform)
        {
            CopyTextFrom(attributeDefinition);
            Ecs.CopyTraits(attributeDefinition, this);
            Tag = attributeDefinition.Tag;
            Invisible = attributeDefinition.Invisible;
            IsConstant = attributeDefinition.Constant;
            LockPositionInBlock = attributeDefinition.LockPositionInBlock;
            IsMTextAttribute = attributeDefinition.IsMTextAttributeDefinition;
            SubTransformBy(blockTransform);
            Transaction.Touch(this);
        }

        /// <summary>
        /// This overload is empty in this stub, so the attribute is neither moved by the transform
        /// nor updated from its definition, unlike AutoCAD.
        /// </summary>
        public void SetAttributeFromBlock(Matrix3d blockTransform) { }

        protected internal override string Describe() { return Tag + "=\"" + TextString + "\""; }

        public override object Clone()
        {
            var copy = (AttributeReference)base.Clone();
            copy.mtext = null;
            return copy;
        }
    }

    // Multiline text: placed by its attachment point at the location, running along the
    // direction; its size is estimated from the text's length and height.
    public class MText : Entity
    {
        private ObjectId textStyleId;
        private string contents = "";
        private Vector3d normal = Vector3d.ZAxis;

        public Point3d Location { get; set; }
        public double TextHeight { get; set; } = 0.2;
        public double Width { get; set; }
        public double Height { get; set; }
        public double Rotation { get; set; }
        public AttachmentPoint Attachment { get; set; } = AttachmentPoint.TopLeft;
        public double LineSpacingFactor { get; set; } = 1.0;
        public bool BackgroundFill { get; set; }
        public bool UseBackgroundColor { get; set; }
        public double BackgroundScaleFactor { get; set; } = 1.5;
        public Colors.Color BackgroundFillColor { get; set; }

        public Vector3d Normal { get { return normal; } set { normal = value.GetNormal(); } }

        // The text's direction in the world: its rotation from the X axis of the normal's plane.
        public Vector3d Direction
        {
            get { return Ecs.Direction(normal, Rotation); }
            set { Rotation = Ecs.Angle(normal, value); }
        }

        public string Contents
        {
            get { return contents; }
            set { contents = value ?? ""; Transaction.Touch(this); }
        }

        // The contents without formatting codes, lines split by line breaks.
        public string Text { get { return string.Join("\r\n", TextMeasure.Parse(contents, TextHeight).Select(l => l.Text.ToString())); } }

        public ObjectId TextStyleId
        {
            get
            {
                if (!textStyleId.IsNull) { return textStyleId; }
                Database db = Database ?? HostApplicationServices.WorkingDatabase;
                return db == null ? ObjectId.Null : db.Textstyle;
            }
            set { textStyleId = value; }
        }

        // The widths and heights of the lines as laid out, long lines wrapped at the width.
        private List<double[]> Layout()
        {
            var rows = new List<double[]>();
            if (contents.Length == 0) { return rows; }
            foreach (TextMeasure.Line line in TextMeasure.Parse(contents, TextHeight))
            {
                double width = line.Width * TextHeight, height = line.Height * TextHeight;
                int wraps = Width > 0 && width > Width ? (int)Math.Ceiling(width / Width) : 1;
                for (int i = 0; i < wraps; i++) { rows.Add(new[] { Math.Min(width, Width > 0 ? Width : width), height }); }
            }
            return rows;
        }

        /// <summary>
        /// The width and height are estimated from character counts and TextMeasure's fixed ratios.
        /// AutoCAD measures the laid-out text with its font, so these values differ from the
        /// host's.
        /// </summary>
        public double ActualWidth { get { List<double[]> rows = Layout(); return rows.Count == 0 ? 0 : rows.Max(r => r[0]); } }

        public double ActualHeight
        {
            get
            {
                List<double[]> rows = Layout();
                if (rows.Count == 0) { return 0; }
                return rows[0][1] + rows.Skip(1).Sum(r => r[1] * TextMeasure.LineSpacing * LineSpacingFactor);
            }
        }

        // The text's box: its bottom-left corner, width and height.
        private Point3d BottomLeft(double width, double height)
        {
            int a = (int)Attachment;
            int column = a >= 1 && a <= 9 ? (a - 1) % 3 : 0;
            int row = a >= 1 && a <= 9 ? (a - 1) / 3 : 0;
            Vector3d up = normal.CrossProduct(Direction);
            return Location - Direction * (width * column / 2) + up * (height * row / 2) - up * height;
        }

        protected internal override string Describe() { return "\"" + Text.Replace("\r\n", "\\P") + "\""; }

        protected internal override bool SubWorldDraw(WorldDraw wd) { return DrawMemo.World(this, wd, Graphics); }
        protected internal override void SubViewportDraw(ViewportDraw vd) { DrawMemo.Viewport(this, vd, Graphics); }

        private void Graphics(WorldDraw wd)
        {
            double width = ActualWidth, height = ActualHeight;
            if (BackgroundFill)
            {
                // The mask reaches past the text by the scale factor's share of the height.
                double border = (BackgroundScaleFactor - 1) * TextHeight;
                Vector3d up = normal.CrossProduct(Direction);
                Point3d corner = BottomLeft(width, height) - Direction * border - up * border;
                wd.Geometry.Polygon(new Point3dCollection(TextMeasure.Corners(corner, Direction, up, width + 2 * border, height + 2 * border)));
            }
            wd.Geometry.Text(Location, normal, Direction, TextHeight, width, 0, Text.Replace("\r\n", "\\P"));
        }

        protected internal override Extents3d? SubGetExtents()
        {
            double width = ActualWidth, height = ActualHeight;
            return Ecs.Box(TextMeasure.Corners(BottomLeft(width, height), Direction, normal.CrossProduct(Direction), width, height));
        }

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            Vector3d direction = Direction.TransformBy(transform), up = normal.CrossProduct(Direction).TransformBy(transform);
            Location = Location.TransformBy(transform);
            TextHeight *= up.Length;
            Width *= direction.Length;
            Height *= up.Length;
            normal = Ecs.TransformNormal(normal, transform);
            Rotation = Ecs.Angle(normal, direction);
        }
    }

    // A 2D solid: a filled triangle or quadrilateral (its corners in the order 1, 2, 4, 3).
    public class Solid : Entity
    {
        private Point3d[] points = new Point3d[4];

        public Solid() { }
        public Solid(Point3d pointer1, Point3d pointer2, Point3d pointer3) : this(pointer1, pointer2, pointer3, pointer3) { }
        public Solid(Point3d pointer1, Point3d pointer2, Point3d pointer3, Point3d pointer4) { points = new[] { pointer1, pointer2, pointer3, pointer4 }; }

        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Thickness { get; set; }
        public Point3d GetPointAt(short index) { return points[index]; }
        public void SetPointAt(short index, Point3d value) { points[index] = value; Transaction.Touch(this); }

        private IEnumerable<Point3d> Outline()
        {
            yield return points[0];
            yield return points[1];
            yield return points[3];
            if (!points[2].IsEqualTo(points[3])) { yield return points[2]; }
        }

        protected internal override bool SubWorldDraw(WorldDraw wd) { return DrawMemo.World(this, wd, Graphics); }
        protected internal override void SubViewportDraw(ViewportDraw vd) { DrawMemo.Viewport(this, vd, Graphics); }
        private void Graphics(WorldDraw wd) { wd.Geometry.Polygon(new Point3dCollection(Outline())); }
        protected internal override Extents3d? SubGetExtents() { return Ecs.Box(points); }

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            points = points.Select(p => p.TransformBy(transform)).ToArray();
            Normal = Ecs.TransformNormal(Normal, transform);
        }

        public override object Clone()
        {
            var copy = (Solid)base.Clone();
            copy.points = (Point3d[])points.Clone();
            return copy;
        }
    }

    // No solid modelling here: a solid is the bounding box of what built it, or empty.
    public class Solid3d : Entity
    {
        /// <summary>
        /// Every method of this stub sets or combines only an axis-aligned box. AutoCAD builds real
        /// solid geometry, so the shape, volume and exact extents of a host solid differ from this
        /// box.
        /// </summary>
        private Extents3d? box;

        public Solid3d() { }

        // The box a profile's extents make swept along a path, the path's start at the profile.
        private static Extents3d Sweep(Extents3d profile, Extents3d path, Point3d pathStart)
        {
            return new Extents3d(profile.MinPoint + (path.MinPoint - pathStart), profile.MaxPoint + (path.MaxPoint - pathStart));
        }

        private static Extents3d BoxOf(Entity entity)
        {
            Extents3d? e = entity == null ? null : entity.Bounds;
            if (e == null) { throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "The entity has no extents."); }
            return e.Value;
        }

        private void Set(Extents3d? value) { box = value; Transaction.Touch(this); }

        /// <summary>
        /// The sweep options are ignored in this stub. AutoCAD applies their draft angle, twist and
        /// scale to the extrusion.
        /// </summary>
        public void CreateExtrudedSolid(Entity profile, Vector3d extrusionDirection, SweepOptions sweepOptions)
        {
            Set(Sweep(BoxOf(profile), Ecs.Box(new[] { Point3d.Origin, Point3d.Origin + extrusionDirection }), Point3d.Origin));
        }

        /// <summary>
        /// The taper angle is ignored in this stub and in ExtrudeAlongPath. AutoCAD tapers the
        /// extruded sides by it.
        /// </summary>
        public void Extrude(Region region, double height, double taperAngle)
        {
            CreateExtrudedSolid(region, Vector3d.ZAxis * height, new SweepOptions());
        }

        public void ExtrudeAlongPath(Region region, Curve path, double taperAngle)
        {
            Set(Sweep(BoxOf(region), BoxOf(path), path.StartPoint));
        }

        // With alignment the profile goes to the path's start (by its base point, or its middle);
        // aligned to the path it may turn any way, so it counts as the cube around its reach.
        public void CreateSweptSolid(Entity sweepEntity, Entity pathEntity, SweepOptions sweepOptions)
        {
            Extents3d profile = BoxOf(sweepEntity);
            var path = pathEntity as Curve;
            Point3d start = path != null ? path.StartPoint : BoxOf(pathEntity).MinPoint;
            SweepOptionsAlignOption align = sweepOptions == null ? SweepOptionsAlignOption.NoAlignment : sweepOptions.Align;
            if (align == SweepOptionsAlignOption.AlignSweepEntityToPath || align == SweepOptionsAlignOption.TranslateSweepEntityToPath)
            {
                Point3d middle = profile.MinPoint + (profile.MaxPoint - profile.MinPoint) / 2;
                Point3d basePoint = sweepOptions.basePoint ?? middle;
                Vector3d move = start - basePoint;
                if (align == SweepOptionsAlignOption.AlignSweepEntityToPath)
                {
                    double reach = Math.Max(basePoint.DistanceTo(profile.MinPoint), basePoint.DistanceTo(profile.MaxPoint));
                    Vector3d r = new Vector3d(reach, reach, reach);
                    profile = new Extents3d(start - r, start + r);
                }
                else
                {
                    profile = new Extents3d(profile.MinPoint + move, profile.MaxPoint + move);
                }
            }
            Set(Sweep(profile, BoxOf(pathEntity), start));
        }

        public void CreateLoftedSolid(Entity[] crossSectionCurves, Entity[] guideCurves, Entity pathCurve, LoftOptions loftOptions)
        {
            Extents3d? e = null;
            foreach (Entity entity in (crossSectionCurves ?? new Entity[0]).Concat(guideCurves ?? new Entity[0]))
            {
                e = Ecs.Union(e, BoxOf(entity));
            }
            if (pathCurve != null) { e = Ecs.Union(e, BoxOf(pathCurve)); }
            if (e == null) { throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "A loft needs cross sections."); }
            Set(e);
        }

        // A boxes' union, intersection, or the own box for a subtraction; the other solid is used
        // up (left empty), as in the host.
        public void BooleanOperation(BooleanOperationType operation, Solid3d solid)
        {
            if (solid == null) { throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput); }
            Extents3d? other = solid.box;
            // BoolSubtract has no case here, so a subtraction leaves this solid's box as it was.
            // Intersection keeps only the overlap of the two boxes. AutoCAD works on the real
            // shapes, so there a subtraction takes material away.
            switch (operation)
            {
                case BooleanOperationType.BoolUnite:
                    Set(Ecs.Union(box, other));
                    break;
                case BooleanOperationType.BoolIntersect:
                    Extents3d? both = null;
                    if (box != null && other != null)
                    {
                        Point3d a = box.Value.MinPoint, b = box.Value.MaxPoint, c = other.Value.MinPoint, d = other.Value.MaxPoint;
                        var min = new Point3d(Math.Max(a.X, c.X), Math.Max(a.Y, c.Y), Math.Max(a.Z, c.Z));
                        var max = new Point3d(Math.Min(b.X, d.X), Math.Min(b.Y, d.Y), Math.Min(b.Z, d.Z));
                        if (min.X <= max.X && min.Y <= max.Y && min.Z <= max.Z) { both = new Extents3d(min, max); }
                    }
                    Set(both);
                    break;
            }
            solid.Set(null);
        }

        /// <summary>
        /// This body is empty in this stub, so the solid stays whole. AutoCAD cuts the solid by the
        /// plane.
        /// </summary>
        public void Slice(Plane plane) { }
        /// <summary>
        /// This body is empty in this stub. AutoCAD imprints the entity's edges onto the solid's
        /// faces.
        /// </summary>
        public void ImprintEntity(Entity imprintEntity) { }

        public void CreateBox(double xLength, double yLength, double zLength)
        {
            Set(new Extents3d(new Point3d(-xLength / 2, -yLength / 2, -zLength / 2), new Point3d(xLength / 2, yLength / 2, zLength / 2)));
        }

        public void CreateFrustum(double height, double xRadius, double yRadius, double topXRadius)
        {
            double x = Math.Max(xRadius, topXRadius), y = Math.Max(yRadius, xRadius == 0 ? 0 : yRadius * topXRadius / xRadius);
            Set(new Extents3d(new Point3d(-x, -y, -height / 2), new Point3d(x, y, height / 2)));
        }

        public void CreateSphere(double radius) { CreateBox(2 * radius, 2 * radius, 2 * radius); }

        protected internal override bool SubWorldDraw(WorldDraw wd) { return DrawMemo.World(this, wd, Graphics); }
        protected internal override void SubViewportDraw(ViewportDraw vd) { DrawMemo.Viewport(this, vd, Graphics); }

        private void Graphics(WorldDraw wd)
        {
            if (box != null) { wd.Record("SOLID3D " + Ecs.Text(box.Value)); }
        }

        protected internal override Extents3d? SubGetExtents() { return box; }

        protected internal override void SubTransformBy(Matrix3d transform) { box = Ecs.Transformed(box, transform); }
    }

    // No modelling here: a region is the bounding box of the closed loop it was made from.
    public class Region : Entity
    {
        private Extents3d? box;

        public Region() { }

        private const double Gap = 1e-6;

        // One region for each closed curve and for each chain of curves that closes end to end;
        // curves that make no closed loop give none.
        public static DBObjectCollection CreateFromCurves(DBObjectCollection curveSegments)
        {
            // Each region in this stub keeps only the box of its loop, found by joining curve ends
            // within Gap. AutoCAD builds real regions bounded by the curves, with their true
            // outline and area.
            var result = new DBObjectCollection();
            var open = new List<Curve>();
            foreach (DBObject o in curveSegments)
            {
                var curve = o as Curve;
                if (curve == null || curve.Pieces().Count == 0) { continue; }
                if (curve.Closed) { result.Add(new Region { box = curve.Bounds }); } else { open.Add(curve); }
            }
            while (open.Count > 0)
            {
                Curve first = open[0];
                open.RemoveAt(0);
                Point3d start = first.StartPoint, end = first.EndPoint;
                Extents3d? e = first.Bounds;
                bool grown = true;
                while (start.DistanceTo(end) > Gap && grown)
                {
                    grown = false;
                    for (int i = 0; i < open.Count && !grown; i++)
                    {
                        if (open[i].StartPoint.DistanceTo(end) <= Gap) { end = open[i].EndPoint; grown = true; }
                        else if (open[i].EndPoint.DistanceTo(end) <= Gap) { end = open[i].StartPoint; grown = true; }
                        if (grown) { e = Ecs.Union(e, open[i].Bounds); open.RemoveAt(i); }
                    }
                }
                if (start.DistanceTo(end) <= Gap) { result.Add(new Region { box = e }); }
            }
            return result;
        }

        protected internal override bool SubWorldDraw(WorldDraw wd) { return DrawMemo.World(this, wd, Graphics); }
        protected internal override void SubViewportDraw(ViewportDraw vd) { DrawMemo.Viewport(this, vd, Graphics); }

        private void Graphics(WorldDraw wd)
        {
            if (box != null) { wd.Record("REGION " + Ecs.Text(box.Value)); }
        }

        protected internal override Extents3d? SubGetExtents() { return box; }

        protected internal override void SubTransformBy(Matrix3d transform) { box = Ecs.Transformed(box, transform); }
    }

    // The attributes of a block reference, by id; they are owned by the reference.
    public class AttributeCollection : IEnumerable<ObjectId>
    {
        private readonly BlockReference owner;
        private readonly List<ObjectId> ids = new List<ObjectId>();

        internal AttributeCollection(BlockReference owner) { this.owner = owner; }
        internal AttributeCollection(BlockReference owner, IEnumerable<ObjectId> ids) : this(owner) { this.ids.AddRange(ids); }

        public int Count { get { return ids.Count; } }
        public ObjectId this[int index] { get { return ids[index]; } }
        public bool IsReadEnabled { get { return true; } }

        // The reference must be in a database: the attribute joins it, owned by the reference.
        public ObjectId AppendAttribute(AttributeReference attributeToAdd)
        {
            Database db = owner.Database;
            if (db == null) { throw new Runtime.Exception(Runtime.ErrorStatus.NotInDatabase); }
            if (attributeToAdd.ObjectId.IsNull)
            {
                if (attributeToAdd.LayerId.IsNull) { attributeToAdd.SetDatabaseDefaults(db); }
                db.AddObject(attributeToAdd, owner.ObjectId);
            }
            else
            {
                attributeToAdd.OwnerId = owner.ObjectId;
            }
            ids.Add(attributeToAdd.ObjectId);
            Transaction.Touch(attributeToAdd);
            Transaction.Touch(owner);
            return attributeToAdd.ObjectId;
        }

        public void Clear() { ids.Clear(); }

        public IEnumerator<ObjectId> GetEnumerator() { return ids.Where(id => !id.IsErased).ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    // A block placed at a position, turned about its normal and scaled; it draws the block's
    // entities through its transform, then its attributes.
    public class BlockReference : Entity
    {
        private Point3d position;
        private double rotation;
        private Scale3d scaleFactors = new Scale3d(1);
        private Vector3d normal = Vector3d.ZAxis;

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            this.position = position;
            BlockTableRecord = blockTableRecord;
            AttributeCollection = new AttributeCollection(this);
        }

        public Point3d Position { get { return position; } set { position = value; Transaction.Touch(this); } }
        public double Rotation { get { return rotation; } set { rotation = value; Transaction.Touch(this); } }
        public Scale3d ScaleFactors { get { return scaleFactors; } set { scaleFactors = value; Transaction.Touch(this); } }
        public Vector3d Normal { get { return normal; } set { normal = value.GetNormal(); Transaction.Touch(this); } }
        public ObjectId BlockTableRecord { get; set; }
        /// <summary>
        /// These values are fixed in this stub: no reference is dynamic, and the dynamic record is
        /// always the plain one. In AutoCAD a reference to a dynamic block reports true here and
        /// points back to the dynamic definition.
        /// </summary>
        public ObjectId DynamicBlockTableRecord { get { return BlockTableRecord; } }
        public bool IsDynamicBlock { get { return false; } }
        public AttributeCollection AttributeCollection { get; private set; }

        public string Name { get { return (Ecs.Peek(BlockTableRecord) as BlockTableRecord)?.Name ?? ""; } }

        // From the block's coordinates to the world: the block's origin to the position, scaled,
        // turned about the normal, in the normal's plane.
        public Matrix3d BlockTransform
        {
            get
            {
                Point3d origin = (Ecs.Peek(BlockTableRecord) as BlockTableRecord)?.Origin ?? Point3d.Origin;
                var scale = new Matrix3d(new double[] { scaleFactors.X, 0, 0, 0, 0, scaleFactors.Y, 0, 0, 0, 0, scaleFactors.Z, 0, 0, 0, 0, 1 });
                return Matrix3d.Displacement(position.GetAsVector()) * Matrix3d.PlaneToWorld(normal) * Matrix3d.Rotation(rotation, Vector3d.ZAxis, Point3d.Origin)
                    * scale * Matrix3d.Displacement(origin.GetAsVector().Negate());
            }
        }

        // The block's entities, placed; attribute definitions other than constant ones show only
        // through the reference's attributes.
        private IEnumerable<Entity> Placed()
        {
            var btr = Ecs.Peek(BlockTableRecord) as BlockTableRecord;
            if (btr == null) { yield break; }
            Matrix3d transform = BlockTransform;
            foreach (ObjectId id in btr)
            {
                var entity = Ecs.Peek(id) as Entity;
                if (entity == null || (entity is AttributeDefinition ad && !ad.Constant)) { continue; }
                yield return entity.GetTransformedCopy(transform);
            }
        }

        private IEnumerable<AttributeReference> Attributes()
        {
            return AttributeCollection.Select(id => Ecs.Peek(id) as AttributeReference).Where(a => a != null);
        }

        protected internal override string Describe() { return "block=" + Name; }

        protected internal override bool SubWorldDraw(WorldDraw wd) { return DrawMemo.World(this, wd, Graphics); }
        protected internal override void SubViewportDraw(ViewportDraw vd) { DrawMemo.Viewport(this, vd, Graphics); }

        private void Graphics(WorldDraw wd)
        {
            foreach (Entity entity in Placed()) { wd.Geometry.Draw(entity); }
            foreach (AttributeReference attribute in Attributes())
            {
                if (!attribute.Invisible) { wd.Geometry.Draw(attribute); }
            }
        }

        protected internal override Extents3d? SubGetExtents()
        {
            Extents3d? e = null;
            foreach (Entity entity in Placed()) { e = Ecs.Union(e, entity.Bounds); }
            foreach (AttributeReference attribute in Attributes()) { e = Ecs.Union(e, attribute.Bounds); }
            return e;
        }

        // The new position, normal, rotation and scales come from the transformed block axes;
        // the reference's own attributes move with it.
        protected internal override void SubTransformBy(Matrix3d transform)
        {
            Matrix3d full = transform * BlockTransform;
            Vector3d x = Vector3d.XAxis.TransformBy(full), y = Vector3d.YAxis.TransformBy(full), z = Vector3d.ZAxis.TransformBy(full);
            Vector3d n = x.CrossProduct(y);
            if (n.Length > 1e-300) { normal = n.GetNormal(); }
            scaleFactors = new Scale3d(x.Length, y.Length, z.DotProduct(normal));
            rotation = Ecs.Angle(normal, x);
            position = position.TransformBy(transform);
            if (!ObjectId.IsNull)
            {
                foreach (AttributeReference attribute in Attributes())
                {
                    if (attribute.OwnerId == ObjectId) { attribute.TransformBy(transform); }
                }
            }
        }

        public override object Clone()
        {
            var copy = (BlockReference)base.Clone();
            copy.AttributeCollection = new AttributeCollection(copy, AttributeCollection);
            return copy;
        }
    }

    // A layout viewport: where it sits on the sheet and how it looks at the model.
    public class Viewport : Entity
    {
        public Point3d CenterPoint { get; set; }
        public double Width { get; set; } = 10;
        public double Height { get; set; } = 10;
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
        public Point3d ViewTarget { get; set; }
        public Point2d ViewCenter { get; set; }
        public double ViewHeight { get; set; } = 10;
        public double TwistAngle { get; set; }
        public double CustomScale { get; set; } = 1.0;
        public int Number { get; set; } = -1;
        public bool On { get; set; } = true;
        public bool Locked { get; set; }
        public AnnotationScale AnnotationScale { get; set; } = new AnnotationScale { Name = "1:1", Scale = 1.0 };

        private IEnumerable<Point3d> Corners()
        {
            Vector3d x = Vector3d.XAxis * (Width / 2), y = Vector3d.YAxis * (Height / 2);
            return new[] { CenterPoint - x - y, CenterPoint + x - y, CenterPoint + x + y, CenterPoint - x + y };
        }

        protected internal override bool SubWorldDraw(WorldDraw wd) { return DrawMemo.World(this, wd, Graphics); }
        protected internal override void SubViewportDraw(ViewportDraw vd) { DrawMemo.Viewport(this, vd, Graphics); }
        private void Graphics(WorldDraw wd) { Curve.DrawPoints(wd, Corners(), true, Vector3d.ZAxis); }
        protected internal override Extents3d? SubGetExtents() { return Ecs.Box(Corners()); }
        protected internal override void SubTransformBy(Matrix3d transform) { CenterPoint = CenterPoint.TransformBy(transform); }
    }
}

// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// Point and vector arithmetic in doubles, where IsEqualTo, the other Is tests and the ==
    /// operators compare against Tolerance.Global unless a tolerance is passed, while Equals
    /// compares coordinates exactly. Matrix3d keeps a row-major array of 16 values that its
    /// constructor copies, so products, inverses and frames each build a new one, and points and
    /// vectors pass through its Apply methods. Plane converts (u, v) coordinates to points and
    /// back, and the line, segment and arc classes meet in CircularArc3d.IntersectWith, which keeps
    /// only candidates inside the line's parameter range and the arc's sweep. Extents3d grows an
    /// axis-aligned box point by point and rebuilds it from its eight transformed corners.
    /// </summary>
    public struct Tolerance
    {
        public Tolerance(double equalVector, double equalPoint)
        {
            EqualVector = equalVector;
            EqualPoint = equalPoint;
        }

        public double EqualVector { get; }
        public double EqualPoint { get; }

        public static Tolerance Global { get; } = new Tolerance(1e-12, 1e-10);
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        // The point of the plane at the plane's (u, v) coordinates.
        public Point3d(Plane plane, Point2d point) : this(0, 0, 0)
        {
            this = plane.EvaluatePoint(point);
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static Point3d Origin => new Point3d(0, 0, 0);

        public Vector3d GetAsVector() => new Vector3d(X, Y, Z);
        public Vector3d GetVectorTo(Point3d point) => point - this;
        public double DistanceTo(Point3d point) => (point - this).Length;

        public Point3d TransformBy(Matrix3d m) => m.Apply(this);

        // The (u, v) coordinates of the point's projection on the plane.
        public Point2d Convert2d(Plane plane) => plane.ToPlaneCoordinates(this);

        // Moves the point along the direction until it meets the plane.
        public Point3d Project(Plane plane, Vector3d direction)
        {
            Vector3d n = plane.Normal;
            double dn = direction.DotProduct(n);
            if (Math.Abs(dn) < 1e-12)
            {
                throw new ArgumentException("The projection direction is parallel to the plane.");
            }
            double t = (plane.PointOnPlane - this).DotProduct(n) / dn;
            return this + direction * t;
        }

        public bool IsEqualTo(Point3d point) => IsEqualTo(point, Tolerance.Global);
        public bool IsEqualTo(Point3d point, Tolerance tolerance) => DistanceTo(point) <= tolerance.EqualPoint;

        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static bool operator ==(Point3d a, Point3d b) => a.IsEqualTo(b);
        public static bool operator !=(Point3d a, Point3d b) => !a.IsEqualTo(b);

        public override bool Equals(object obj) => obj is Point3d p && p.X == X && p.Y == Y && p.Z == Z;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => Geo.Format(X, Y, Z);
    }

    public struct Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }

        public static Point2d Origin => new Point2d(0, 0);

        public Vector2d GetVectorTo(Point2d point) => new Vector2d(point.X - X, point.Y - Y);
        public double GetDistanceTo(Point2d point) => GetVectorTo(point).Length;

        public bool IsEqualTo(Point2d point) => IsEqualTo(point, Tolerance.Global);
        public bool IsEqualTo(Point2d point, Tolerance tolerance) => GetDistanceTo(point) <= tolerance.EqualPoint;

        public static Point2d operator +(Point2d p, Vector2d v) => new Point2d(p.X + v.X, p.Y + v.Y);
        public static Point2d operator -(Point2d p, Vector2d v) => new Point2d(p.X - v.X, p.Y - v.Y);
        public static bool operator ==(Point2d a, Point2d b) => a.IsEqualTo(b);
        public static bool operator !=(Point2d a, Point2d b) => !a.IsEqualTo(b);

        public override bool Equals(object obj) => obj is Point2d p && p.X == X && p.Y == Y;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
        public override string ToString() => Geo.Format(X, Y);
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        // The vector of the plane given by its (u, v) components.
        public Vector3d(Plane plane, Vector2d vector) : this(0, 0, 0)
        {
            this = plane.UAxis * vector.X + plane.VAxis * vector.Y;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public Vector3d MultiplyBy(double factor) => this * factor;
        public Vector3d DivideBy(double divisor) => new Vector3d(X / divisor, Y / divisor, Z / divisor);
        public Vector3d Negate() => new Vector3d(-X, -Y, -Z);

        public Vector3d GetNormal()
        {
            double length = Length;
            return length == 0 ? this : DivideBy(length);
        }

        // A unit vector perpendicular to this one, by the arbitrary axis algorithm (the X axis of
        // the object coordinate system whose Z axis is this vector).
        public Vector3d GetPerpendicularVector()
        {
            Vector3d n = GetNormal();
            Vector3d x = Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? YAxis.CrossProduct(n) : ZAxis.CrossProduct(n);
            return x.GetNormal();
        }

        // Unsigned angle between the vectors, 0..π.
        public double GetAngleTo(Vector3d v)
        {
            double lengths = Length * v.Length;
            if (lengths == 0)
            {
                return 0;
            }
            return Math.Atan2(CrossProduct(v).Length, DotProduct(v));
        }

        // Angle from this vector to v, counterclockwise about the reference axis, 0..2π.
        public double GetAngleTo(Vector3d v, Vector3d referenceAxis)
        {
            double angle = GetAngleTo(v);
            return referenceAxis.DotProduct(CrossProduct(v)) >= 0 ? angle : 2 * Math.PI - angle;
        }

        // Angle of the vector's projection on the plane, from the plane's U axis about its normal.
        public double AngleOnPlane(Plane plane)
        {
            double angle = Math.Atan2(DotProduct(plane.VAxis.GetNormal()), DotProduct(plane.UAxis.GetNormal()));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        // Rotates the vector about the axis (right-hand rule), by Rodrigues' formula.
        public Vector3d RotateBy(double angle, Vector3d axis)
        {
            Vector3d k = axis.GetNormal();
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            return this * cos + k.CrossProduct(this) * sin + k * (k.DotProduct(this) * (1 - cos));
        }

        // Projects the vector onto the plane of the normal, along the direction.
        public Vector3d ProjectTo(Vector3d planeNormal, Vector3d projectionDirection)
        {
            double dn = projectionDirection.DotProduct(planeNormal);
            if (Math.Abs(dn) < 1e-12)
            {
                throw new ArgumentException("The projection direction is parallel to the plane.");
            }
            return this - projectionDirection * (DotProduct(planeNormal) / dn);
        }

        public Vector3d TransformBy(Matrix3d m) => m.Apply(this);

        // The (u, v) components of the vector's projection on the plane.
        public Vector2d Convert2d(Plane plane)
        {
            Point2d p = plane.ToPlaneCoordinates(plane.PointOnPlane + this);
            return new Vector2d(p.X, p.Y);
        }

        public bool IsParallelTo(Vector3d v) => IsParallelTo(v, Tolerance.Global);
        public bool IsParallelTo(Vector3d v, Tolerance tolerance) =>
            GetNormal().CrossProduct(v.GetNormal()).Length <= tolerance.EqualVector;
        public bool IsPerpendicularTo(Vector3d v) => IsPerpendicularTo(v, Tolerance.Global);
        public bool IsPerpendicularTo(Vector3d v, Tolerance tolerance) =>
            Math.Abs(GetNormal().DotProduct(v.GetNormal())) <= tolerance.EqualVector;
        public bool IsCodirectionalTo(Vector3d v) => IsCodirectionalTo(v, Tolerance.Global);
        public bool IsCodirectionalTo(Vector3d v, Tolerance tolerance) =>
            (GetNormal() - v.GetNormal()).Length <= tolerance.EqualVector;

        public bool IsEqualTo(Vector3d v) => IsEqualTo(v, Tolerance.Global);
        public bool IsEqualTo(Vector3d v, Tolerance tolerance) => (this - v).Length <= tolerance.EqualVector;

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d v) => v.Negate();
        public static Vector3d operator *(Vector3d v, double f) => new Vector3d(v.X * f, v.Y * f, v.Z * f);
        public static Vector3d operator *(double f, Vector3d v) => v * f;
        public static Vector3d operator /(Vector3d v, double f) => v.DivideBy(f);
        public static bool operator ==(Vector3d a, Vector3d b) => a.IsEqualTo(b);
        public static bool operator !=(Vector3d a, Vector3d b) => !a.IsEqualTo(b);

        public override bool Equals(object obj) => obj is Vector3d v && v.X == X && v.Y == Y && v.Z == Z;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => Geo.Format(X, Y, Z);
    }

    public struct Vector2d
    {
        public Vector2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }

        public double Length => Math.Sqrt(X * X + Y * Y);

        // Angle from the X axis, 0..2π.
        public double Angle
        {
            get
            {
                double angle = Math.Atan2(Y, X);
                return angle < 0 ? angle + 2 * Math.PI : angle;
            }
        }

        public Vector2d GetNormal()
        {
            double length = Length;
            return length == 0 ? this : DivideBy(length);
        }

        public Vector2d Negate() => new Vector2d(-X, -Y);
        public Vector2d DivideBy(double divisor) => new Vector2d(X / divisor, Y / divisor);

        // Counterclockwise rotation.
        public Vector2d RotateBy(double angle)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            return new Vector2d(X * cos - Y * sin, X * sin + Y * cos);
        }

        public static Vector2d operator *(Vector2d v, double f) => new Vector2d(v.X * f, v.Y * f);
        public static Vector2d operator *(double f, Vector2d v) => v * f;
        public static Vector2d operator /(Vector2d v, double f) => v.DivideBy(f);

        public override string ToString() => Geo.Format(X, Y);
    }

    // A 4x4 transformation matrix, row-major; a point is a column (x, y, z, 1), a vector (x, y, z, 0).
    public struct Matrix3d
    {
        // Null in a default Matrix3d, which then stands for the identity.
        private readonly double[] m;

        public Matrix3d(double[] values)
        {
            if (values == null || values.Length != 16)
            {
                throw new ArgumentException("A Matrix3d needs 16 values.");
            }
            m = (double[])values.Clone();
        }

        public double this[int row, int column] => m == null ? (row == column ? 1 : 0) : m[row * 4 + column];

        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        public static Matrix3d Displacement(Vector3d v) =>
            new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });

        // Rotation by the angle about the axis through the center (right-hand rule).
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            Vector3d k = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            double x = k.X, y = k.Y, z = k.Z;
            Matrix3d r = new Matrix3d(new double[]
            {
                t * x * x + c,     t * x * y - s * z, t * x * z + s * y, 0,
                t * x * y + s * z, t * y * y + c,     t * y * z - s * x, 0,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c,     0,
                0, 0, 0, 1
            });
            Vector3d toCenter = center.GetAsVector();
            return Displacement(toCenter) * r * Displacement(toCenter.Negate());
        }

        // Maps the coordinate system "from" onto the coordinate system "to".
        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
            Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis)
        {
            return Frame(toOrigin, toXAxis, toYAxis, toZAxis) * Frame(fromOrigin, fromXAxis, fromYAxis, fromZAxis).Inverse();
        }

        // Maps the XY plane onto the plane (whose axes come from the arbitrary axis algorithm
        // when only a normal is given).
        public static Matrix3d PlaneToWorld(Vector3d normal) => PlaneToWorld(new Plane(Point3d.Origin, normal));

        public static Matrix3d PlaneToWorld(Plane plane) => Frame(plane.PointOnPlane, plane.UAxis, plane.VAxis, plane.Normal);

        // The matrix whose columns are the axes and the origin.
        private static Matrix3d Frame(Point3d o, Vector3d x, Vector3d y, Vector3d z) =>
            new Matrix3d(new double[] { x.X, y.X, z.X, o.X, x.Y, y.Y, z.Y, o.Y, x.Z, y.Z, z.Z, o.Z, 0, 0, 0, 1 });

        // Inverse by Gauss-Jordan elimination with partial pivoting.
        public Matrix3d Inverse()
        {
            double[,] a = new double[4, 8];
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    a[r, c] = this[r, c];
                }
                a[r, 4 + r] = 1;
            }
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < 4; r++)
                {
                    if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
                    {
                        pivot = r;
                    }
                }
                if (Math.Abs(a[pivot, col]) < 1e-300)
                {
                    throw new InvalidOperationException("The matrix is singular.");
                }
                for (int c = 0; c < 8; c++)
                {
                    double tmp = a[col, c];
                    a[col, c] = a[pivot, c];
                    a[pivot, c] = tmp;
                }
                double p = a[col, col];
                for (int c = 0; c < 8; c++)
                {
                    a[col, c] /= p;
                }
                for (int r = 0; r < 4; r++)
                {
                    if (r != col && a[r, col] != 0)
                    {
                        double f = a[r, col];
                        for (int c = 0; c < 8; c++)
                        {
                            a[r, c] -= f * a[col, c];
                        }
                    }
                }
            }
            double[] result = new double[16];
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    result[r * 4 + c] = a[r, 4 + c];
                }
            }
            return new Matrix3d(result);
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            double[] result = new double[16];
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    double sum = 0;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += a[r, k] * b[k, c];
                    }
                    result[r * 4 + c] = sum;
                }
            }
            return new Matrix3d(result);
        }

        // Points take the translation (and the projective row); vectors don't.
        internal Point3d Apply(Point3d p)
        {
            double x = this[0, 0] * p.X + this[0, 1] * p.Y + this[0, 2] * p.Z + this[0, 3];
            double y = this[1, 0] * p.X + this[1, 1] * p.Y + this[1, 2] * p.Z + this[1, 3];
            double z = this[2, 0] * p.X + this[2, 1] * p.Y + this[2, 2] * p.Z + this[2, 3];
            double w = this[3, 0] * p.X + this[3, 1] * p.Y + this[3, 2] * p.Z + this[3, 3];
            return w == 1 || w == 0 ? new Point3d(x, y, z) : new Point3d(x / w, y / w, z / w);
        }

        internal Vector3d Apply(Vector3d v) => new Vector3d(
            this[0, 0] * v.X + this[0, 1] * v.Y + this[0, 2] * v.Z,
            this[1, 0] * v.X + this[1, 1] * v.Y + this[1, 2] * v.Z,
            this[2, 0] * v.X + this[2, 1] * v.Y + this[2, 2] * v.Z);
    }

    public struct Scale3d
    {
        public Scale3d(double factor) : this(factor, factor, factor)
        {
        }

        public Scale3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    // A plane: origin + u * UAxis + v * VAxis.
    public class Plane : IDisposable
    {
        // The in-plane axes come from the arbitrary axis algorithm.
        public Plane(Point3d origin, Vector3d normal)
        {
            PointOnPlane = origin;
            Vector3d n = normal.GetNormal();
            UAxis = n.GetPerpendicularVector();
            VAxis = n.CrossProduct(UAxis);
        }

        public Plane(Point3d origin, Vector3d uAxis, Vector3d vAxis)
        {
            PointOnPlane = origin;
            UAxis = uAxis;
            VAxis = vAxis;
        }

        // The plane through three points: origin, with U and V axes toward the other two.
        public Plane(Point3d pointU, Point3d origin, Point3d pointV) : this(origin, pointU - origin, pointV - origin)
        {
        }

        public Point3d PointOnPlane { get; }
        public Vector3d UAxis { get; }
        public Vector3d VAxis { get; }
        public Vector3d Normal => UAxis.CrossProduct(VAxis).GetNormal();

        public Point3d EvaluatePoint(Point2d point) => PointOnPlane + UAxis * point.X + VAxis * point.Y;

        public double GetSignedDistanceTo(Point3d point) => (point - PointOnPlane).DotProduct(Normal);
        public double DistanceTo(Point3d point) => Math.Abs(GetSignedDistanceTo(point));

        // The same plane facing the other way (the V axis reversed); a property, as the plug-in
        // reads it.
        public Plane ReverseNormal => new Plane(PointOnPlane, UAxis, VAxis.Negate());

        // The (u, v) of the point's projection, solved against the axes (which need not be
        // orthogonal or of unit length).
        internal Point2d ToPlaneCoordinates(Point3d point)
        {
            Vector3d d = point - PointOnPlane;
            double uu = UAxis.DotProduct(UAxis), uv = UAxis.DotProduct(VAxis), vv = VAxis.DotProduct(VAxis);
            double du = d.DotProduct(UAxis), dv = d.DotProduct(VAxis);
            double det = uu * vv - uv * uv;
            return new Point2d((du * vv - dv * uv) / det, (dv * uu - du * uv) / det);
        }

        /// <summary>
        /// Dispose does nothing here; in AutoCAD the geometry classes wrap a native object that
        /// Dispose releases.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class Point3dCollection : List<Point3d>, IDisposable
    {
        public Point3dCollection()
        {
        }

        public Point3dCollection(IEnumerable<Point3d> points) : base(points)
        {
        }

        public void Dispose()
        {
        }
    }

    public class Point2dCollection : List<Point2d>, IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class Curve3d : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }

    // A line through PointOnLine along a vector; the parameter t gives PointOnLine + t * vector.
    public class LinearEntity3d : Curve3d
    {
        protected LinearEntity3d(Point3d point1, Point3d point2)
        {
            PointOnLine = point1;
            Vector = point2 - point1;
        }

        public Point3d PointOnLine { get; }
        protected Vector3d Vector { get; }

        // Unit direction.
        public Vector3d Direction => Vector.GetNormal();

        public Point3d EvaluatePoint(double parameter) => PointOnLine + Vector * parameter;

        // Whether the parameter lies on the entity (segments keep 0..1).
        internal virtual bool IsOn(double parameter, double tolerance) => true;

        // The parameter of the point's projection on the line.
        internal double ParameterOf(Point3d point) => (point - PointOnLine).DotProduct(Vector) / Vector.DotProduct(Vector);
    }

    public class Line3d : LinearEntity3d
    {
        public Line3d(Point3d point1, Point3d point2) : base(point1, point2)
        {
        }
    }

    // A segment, its parameter running 0 at the start to 1 at the end.
    public class LineSegment3d : LinearEntity3d
    {
        public LineSegment3d(Point3d startPoint, Point3d endPoint) : base(startPoint, endPoint)
        {
        }

        public double Length => Vector.Length;

        internal override bool IsOn(double parameter, double tolerance) => parameter >= -tolerance && parameter <= 1 + tolerance;
    }

    // An arc: angles run counterclockwise about Normal, from ReferenceVector.
    public class CircularArc3d : Curve3d
    {
        // A full circle.
        public CircularArc3d(Point3d center, Vector3d normal, double radius)
            : this(center, normal, normal.GetPerpendicularVector(), radius, 0, 2 * Math.PI)
        {
        }

        public CircularArc3d(Point3d center, Vector3d normal, Vector3d referenceVector, double radius, double startAngle, double endAngle)
        {
            Center = center;
            Normal = normal.GetNormal();
            // The reference vector is kept in the arc's plane.
            ReferenceVector = (referenceVector - Normal * referenceVector.DotProduct(Normal)).GetNormal();
            Radius = radius;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        // The arc from the start point through the middle point to the end point.
        public CircularArc3d(Point3d startPoint, Point3d point, Point3d endPoint)
        {
            Vector3d a = point - startPoint;
            Vector3d b = endPoint - startPoint;
            Vector3d axb = a.CrossProduct(b);
            double d = 2 * axb.DotProduct(axb);
            if (d < 1e-20)
            {
                throw new ArgumentException("The three points are collinear or coincide.");
            }
            // Circumcenter of the triangle.
            Vector3d toCenter = (axb.CrossProduct(a) * b.DotProduct(b) + b.CrossProduct(axb) * a.DotProduct(a)) / d;
            Center = startPoint + toCenter;
            Normal = axb.GetNormal();
            Radius = toCenter.Length;
            ReferenceVector = toCenter.Negate().GetNormal();
            StartAngle = 0;
            EndAngle = ReferenceVector.GetAngleTo(endPoint - Center, Normal);
        }

        public Point3d Center { get; }
        public Vector3d Normal { get; }
        public Vector3d ReferenceVector { get; }
        public double Radius { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }

        public Point3d StartPoint => PointAtAngle(StartAngle);
        public Point3d EndPoint => PointAtAngle(EndAngle);

        private Point3d PointAtAngle(double angle) => Center + ReferenceVector.RotateBy(angle, Normal) * Radius;

        // Whether the point at the angle (from ReferenceVector) lies on the arc.
        private bool IsOnArc(double angle)
        {
            double sweep = EndAngle - StartAngle;
            if (sweep >= 2 * Math.PI - 1e-12)
            {
                return true;
            }
            double offset = (angle - StartAngle) % (2 * Math.PI);
            if (offset < 0)
            {
                offset += 2 * Math.PI;
            }
            return offset <= sweep + 1e-9 || offset >= 2 * Math.PI - 1e-9;
        }

        // The points where the line meets the arc, or null when there are none.
        public Point3d[] IntersectWith(LinearEntity3d line)
        {
            const double tol = 1e-9;
            Vector3d dir = line.Direction;
            double dn = dir.DotProduct(Normal);
            List<Point3d> candidates = new List<Point3d>();
            if (Math.Abs(dn) > tol)
            {
                // The line crosses the arc's plane at one point.
                Point3d p = line.PointOnLine + dir * ((Center - line.PointOnLine).DotProduct(Normal) / dn);
                if (Math.Abs(p.DistanceTo(Center) - Radius) <= tol * Math.Max(1, Radius))
                {
                    candidates.Add(p);
                }
            }
            else if (Math.Abs((line.PointOnLine - Center).DotProduct(Normal)) <= tol * Math.Max(1, Radius))
            {
                // The line lies in the arc's plane: |q + t d - c| = r.
                Vector3d w = line.PointOnLine - Center;
                double b = w.DotProduct(dir);
                double disc = b * b - (w.DotProduct(w) - Radius * Radius);
                if (disc >= -tol)
                {
                    double root = Math.Sqrt(Math.Max(0, disc));
                    candidates.Add(line.PointOnLine + dir * (-b - root));
                    if (root > tol)
                    {
                        candidates.Add(line.PointOnLine + dir * (-b + root));
                    }
                }
            }
            List<Point3d> result = new List<Point3d>();
            foreach (Point3d p in candidates)
            {
                if (line.IsOn(line.ParameterOf(p), tol) && IsOnArc(ReferenceVector.GetAngleTo(p - Center, Normal)))
                {
                    result.Add(p);
                }
            }
            return result.Count == 0 ? null : result.ToArray();
        }
    }

    // A box spanned from a base point by three direction vectors.
    public class BoundBlock3d
    {
        public BoundBlock3d(Point3d basePoint, Vector3d direction1, Vector3d direction2, Vector3d direction3)
        {
            BasePoint = basePoint;
            Direction1 = direction1;
            Direction2 = direction2;
            Direction3 = direction3;
        }

        public Point3d BasePoint { get; }
        public Vector3d Direction1 { get; }
        public Vector3d Direction2 { get; }
        public Vector3d Direction3 { get; }

        // The corners of the axis-aligned box that holds the block's eight corners.
        public Point3d GetMinimumPoint() => Corner(Math.Min);
        public Point3d GetMaximumPoint() => Corner(Math.Max);

        private Point3d Corner(Func<double, double, double> pick)
        {
            Point3d best = BasePoint;
            for (int i = 1; i < 8; i++)
            {
                Point3d p = BasePoint;
                if ((i & 1) != 0) p += Direction1;
                if ((i & 2) != 0) p += Direction2;
                if ((i & 4) != 0) p += Direction3;
                best = new Point3d(pick(best.X, p.X), pick(best.Y, p.Y), pick(best.Z, p.Z));
            }
            return best;
        }
    }

    internal static class Geo
    {
        public static string Format(params double[] values)
        {
            string[] parts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                parts[i] = values[i].ToString(CultureInfo.InvariantCulture);
            }
            return "(" + string.Join(",", parts) + ")";
        }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    using Autodesk.AutoCAD.Geometry;

    // An axis-aligned box; a default Extents3d is empty until a point or extents is added.
    public struct Extents3d
    {
        private bool isSet;

        public Extents3d(Point3d min, Point3d max)
        {
            MinPoint = min;
            MaxPoint = max;
            isSet = true;
        }

        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }

        public void AddPoint(Point3d point)
        {
            if (!isSet)
            {
                MinPoint = point;
                MaxPoint = point;
                isSet = true;
                return;
            }
            MinPoint = new Point3d(Math.Min(MinPoint.X, point.X), Math.Min(MinPoint.Y, point.Y), Math.Min(MinPoint.Z, point.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, point.X), Math.Max(MaxPoint.Y, point.Y), Math.Max(MaxPoint.Z, point.Z));
        }

        public void AddExtents(Extents3d extents)
        {
            if (extents.isSet)
            {
                AddPoint(extents.MinPoint);
                AddPoint(extents.MaxPoint);
            }
        }

        // The box that holds the transformed eight corners.
        public void TransformBy(Matrix3d transform)
        {
            if (!isSet)
            {
                return;
            }
            Point3d min = MinPoint, max = MaxPoint;
            isSet = false;
            for (int i = 0; i < 8; i++)
            {
                Point3d corner = new Point3d((i & 1) != 0 ? max.X : min.X, (i & 2) != 0 ? max.Y : min.Y, (i & 4) != 0 ? max.Z : min.Z);
                AddPoint(corner.TransformBy(transform));
            }
        }
    }
}

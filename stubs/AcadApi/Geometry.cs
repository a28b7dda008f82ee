// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d { }
    public struct Point2d { }
    public struct Vector3d { }
    public struct Vector2d { }
    public struct Matrix3d { }
    public struct Scale3d { }
    public class Plane { }
    public struct Tolerance { }
    public class Point3dCollection : System.Collections.Generic.List<Point3d> { }
    public class Point2dCollection : System.Collections.Generic.List<Point2d> { }
    public class Curve3d { }
    public class LinearEntity3d : Curve3d { }
    public class Line3d : LinearEntity3d { }
    public class LineSegment3d : LinearEntity3d { }
    public class CircularArc3d : Curve3d { }
    public class BoundBlock3d { }
}

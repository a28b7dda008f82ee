/*
 * Carries the geometry and size data for one point of a part: two points, a centreline point, two
 * normals, a direction and a few sizes. It can tell whether the main point and normal have been
 * set, and it can copy itself.
 */
using Autodesk.AutoCAD.Geometry;

namespace SolteNo.SyroDexClasses
{
    public class PointInformation
    {
        public Point3d Point1 = Point3d.Origin;
        public Point3d Point2 = Point3d.Origin;
        public Point3d CenterLinePoint = Point3d.Origin;
        public Vector3d Normal1 = Point3d.Origin.GetAsVector();
        public Vector3d Normal2 = Point3d.Origin.GetAsVector();
        public Vector3d Direction = Vector3d.XAxis;

        
        public double InsulationThickness;
        public double ItemWidth;
        public double ItemDepth;
        /// <summary>
        /// NaN marks a diameter that has not been set. The other doubles start at 0.
        /// </summary>
        public double Diameter = double.NaN;
        public double MiscDouble1;

        public PointInformation()
        {
        }
        /// <summary>
        /// Unset means the default value: Point1 at the world origin or a zero Normal1 makes the
        /// object invalid. A real point exactly at the origin is reported as invalid too.
        /// </summary>
        public bool IsValid()
        {
            if (Point1 == Point3d.Origin)
                return false;
            if (Normal1 == Point3d.Origin.GetAsVector())
                return false;
            return true;
        }
        /// <summary>
        /// Every field is copied. The points and vectors are value types, so the copy can be
        /// changed without affecting the original.
        /// </summary>
        public PointInformation Clone()
        {
            PointInformation tmp = new PointInformation()
            {
                Point1 = this.Point1,
                Point2 = this.Point2,
                CenterLinePoint = this.CenterLinePoint,
                Normal1 = this.Normal1,
                Normal2 = this.Normal2,
                Direction = this.Direction,
                InsulationThickness = this.InsulationThickness,
                ItemWidth = this.ItemWidth,
                ItemDepth = this.ItemDepth,
                Diameter = this.Diameter,
                MiscDouble1 = this.MiscDouble1
            };
            return tmp;

        }

    }
}

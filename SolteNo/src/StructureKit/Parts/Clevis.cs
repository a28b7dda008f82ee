/*
 * Models a pipe clevis hanger as one solid. An outer body outline, sized for the pipe plus two
 * wall thicknesses, is extruded across Width. An inner outline sized for the bare pipe is
 * subtracted to hollow the body, and a cylindrical bolt is united across the upper joints.
 * GetClevisRegion builds each outline and also returns the two joint points where the straight
 * sides meet the tapers. The bolt is placed from the outer outline's joints.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SolteNo.Utilities;
using System;
namespace SolteNo.StructureKit.Parts
{
    public class Clevis : Part3d
    {
        public double BoltSize
        {
            get
            {
                return Dims["Bolt Size"];
            }
            set
            {
                Dims["Bolt Size"] = value;
            }
        }

        public double PipeSize
        {
            get
            {
                return Dims["Pipe Size"];
            }
            set
            {
                Dims["Pipe Size"] = value;
            }
        }

        /// <summary>
        /// Location is the centre of the pipe circle, so this point lies Depth above the clevis's
        /// outer bottom, which is pipe radius plus thickness below the centre.
        /// </summary>
        public override Point3d TopLocation
        {
            get
            {
                Point3d location = Location;
                double depth = Part3d.ConvertDim(Depth);
                double thickness = Part3d.ConvertDim(Thickness);
                double pipeSize = Part3d.ConvertDim(PipeSize);
                return location + (Normal.Negate() * (pipeSize / 2.0 + thickness)) + (Normal * depth);
            }
        }
        /// <summary>
        /// Defaults: pipe size 10 and bolt size 0. Width, Depth and Thickness keep Part3d's values.
        /// </summary>
        public Clevis()
        {
            Dims.Add("Pipe Size", 10.0);
            Dims.Add("Bolt Size", 0.0);
        }

        public override Solid3d CreateSolid()
        {
            double dWidth = Part3d.ConvertDim(Width);
            double dDepth = Part3d.ConvertDim(Depth);
            double dThickness = Part3d.ConvertDim(Thickness);
            double dSize = Part3d.ConvertDim(PipeSize);
            Solid3d obj = new Solid3d();
            // Bolt diameter is a third of the width. For example, a width of 3 gives a 1-wide
            // bolt.
            double boltDiameter = dWidth / 3.0;
            // The extrusion starts half a width behind Location and runs the full width, so it is
            // centred on Location.
            Point3d point3d = Location + (Direction.Negate() * (dWidth / 2.0));
            Vector3d vector3d = Direction.RotateBy(-Math.PI / 2, Normal);
            Point3d leftJoint = Point3d.Origin;
            Point3d rightJoint = Point3d.Origin;
            // Outer outline, with a diameter of pipe plus two thicknesses and the full depth as
            // its height.
            Region clevisRegion = GetClevisRegion(point3d, Direction, Normal, dSize + dThickness * 2.0, dDepth, out leftJoint, out rightJoint);
            obj.CreateExtrudedSolid(clevisRegion, Direction * dWidth, new SweepOptions());
            clevisRegion.Dispose();
            Solid3d obj2 = new Solid3d();
            Point3d point2 = Point3d.Origin;
            Point3d point3 = Point3d.Origin;
            // The inner outline has a diameter of pipe size and is two thicknesses shorter, so a
            // wall of one thickness remains all round. Its joint points are not used.
            Region clevisRegion2 = GetClevisRegion(point3d, Direction, Normal, dSize, dDepth - dThickness * 2.0, out point2, out point3);
            obj2.CreateExtrudedSolid(clevisRegion2, Direction * dWidth, new SweepOptions());
            clevisRegion2.Dispose();
            Solid3d obj3 = new Solid3d();
            // Lowers the joints by two bolt diameters along the world Z axis, not along Normal.
            leftJoint += Vector3d.ZAxis.Negate() * (boltDiameter * 2.0);
            rightJoint += Vector3d.ZAxis.Negate() * (boltDiameter * 2.0);
            // Moves the joints to the middle of the extrusion, which is back in Location's plane.
            leftJoint += Direction * (dWidth / 2.0);
            rightJoint += Direction * (dWidth / 2.0);
            Vector3d vector3d2 = leftJoint.GetVectorTo(rightJoint);
            vector3d2 = vector3d2.DivideBy(vector3d2.Length);
            // Extends the bolt half a width past each joint. With width 3, the bolt sticks out 1.5
            // on each side.
            leftJoint += vector3d2.Negate() * (dWidth / 2.0);
            rightJoint += vector3d2 * (dWidth / 2.0);
            Line line = new Line(leftJoint, rightJoint);
            // The circle lies across the joint-to-joint line and is extruded along that line. The
            // Line object only supplies the length.
            Circle circle = new Circle(leftJoint, vector3d2, boltDiameter / 2.0);
            obj3.CreateExtrudedSolid(circle, vector3d2 * line.Length, new SweepOptions());
            // The hollow is subtracted before the bolt is added, so the bolt stays whole where it
            // crosses the hollow.
            obj.BooleanOperation(BooleanOperationType.BoolSubtract, obj2);
            obj.BooleanOperation(BooleanOperationType.BoolUnite, obj3);
            obj2.Dispose();
            obj3.Dispose();
            line.Dispose();
            circle.Dispose();
            return obj;
        }

        /// <summary>
        /// Creates a region that represents the Clevis body
        /// </summary>
        /// <param name="Location">Base of the clevis body</param>
        /// <param name="Direction">The direction the clevis will be extruded in</param>
        /// <param name="Normal">The normal from the base to the top of the clevis body</param>
        /// <param name="Width">The width of the clevis</param>
        private Region GetClevisRegion(Point3d Location, Vector3d Direction, Vector3d Normal, double Width, double overallHeight, out Point3d leftClevisJoint, out Point3d rightClevisJoint)
        {
            Point3d baseCenter = Location;

            Vector3d normal = Normal;
            Vector3d direction = Direction;
            double diameter = Width;
            double height = overallHeight;
            normal = normal.DivideBy(normal.Length);

            // The vertical and horizontal axes both come out as Direction × Normal, the sideways
            // axis of the outline.
            Vector3d vertical = normal.RotateBy(Math.PI / 2, direction);
            direction = direction.DivideBy(direction.Length);
            Vector3d horizontal = direction.RotateBy(-Math.PI / 2, normal);

            // The circle lies in the plane perpendicular to Direction, centred on the base.
            Circle baseCircle = new Circle(Location, direction, diameter / 2);

            Point3d p1 = baseCenter + vertical * (diameter / 2);
            Point3d p2 = baseCenter + vertical.Negate() * (diameter / 2);
            DBObjectCollection curves = new DBObjectCollection();
            Point3dCollection splitPoints = new Point3dCollection();

            splitPoints.Add(p1);
            splitPoints.Add(p2);

            // Splitting at the two sideways ends of the circle gives two half-circles. The first
            // is taken as the bottom arc.
            curves = baseCircle.GetSplitCurves(splitPoints);

            Arc bottomArc = (Arc)curves[0];

            // The flat top is half the diameter wide. It sits height - diameter/2 above the
            // centre, which puts it `height` above the arc's lowest point. For example, diameter
            // 10 and height 12 put it 7 above the centre, 5 wide.
            Point3d q1 = baseCenter + (normal * (height - (diameter / 2))) + horizontal * (diameter / 4);
            Point3d q2 = q1 + horizontal.Negate() * (diameter / 2);

            // Normal rotated by ±135° (about 2.356 radians) about Direction gives a direction 45°
            // below the sideways axis. The tapers from the top corners follow these directions.
            Vector3d projectionDirection1 = normal.RotateBy(DegreesToRadians(135.0), direction);
            Vector3d projectionDirection2 = normal.RotateBy(DegreesToRadians(-135.0), direction);

            // Vertical planes through the two arc ends. The straight sides of the outline lie in
            // them.
            Plane leftPlane = new Plane(bottomArc.StartPoint, horizontal.Negate());
            Plane rightPlane = new Plane(bottomArc.EndPoint, horizontal);

            // Each top corner is projected along a taper direction onto a side plane. The
            // resulting points are both the taper ends and the joints returned to CreateSolid.
            Point3d rightPoint = q1.Project(leftPlane, projectionDirection1);
            Point3d leftPoint = q2.Project(rightPlane, projectionDirection2);

            leftPoint = new Point3d(leftPoint.X, leftPoint.Y, leftPoint.Z);
            rightPoint = new Point3d(rightPoint.X, rightPoint.Y, rightPoint.Z);

            leftClevisJoint = leftPoint;
            rightClevisJoint = rightPoint;


            // The outline is closed in order: arc end, side, taper, top, taper, side, back to arc
            // start. Region.CreateFromCurves needs this closed loop, and the first region is used.
            Line leftLine = new Line(bottomArc.EndPoint, leftPoint);
            Line middleLine = new Line(leftPoint, q2);

            Line rightLine = new Line(q2, q1);
            Line topLine = new Line(q1, rightPoint);
            Line rightVerticalLine = new Line(rightPoint, bottomArc.StartPoint);

            DBObjectCollection coll = new DBObjectCollection();
            coll.Add(bottomArc);
            coll.Add(leftLine);
            coll.Add(middleLine);
            coll.Add(rightLine);
            coll.Add(topLine);
            coll.Add(rightVerticalLine);
            Region region = (Region)Region.CreateFromCurves(coll)[0];

            baseCircle.Dispose();
            bottomArc.Dispose();
            coll.Dispose();
            curves.Dispose();
            splitPoints.Dispose();
            leftPlane.Dispose();
            rightPlane.Dispose();
            leftLine.Dispose();
            middleLine.Dispose();
            rightLine.Dispose();
            topLine.Dispose();
            rightVerticalLine.Dispose();
            return region;
        }

        /// <summary>
        /// Converts degrees to radians; for example, 135 gives 3π/4.
        /// </summary>
        public double DegreesToRadians(double angleDegress)
        {
            return (Math.PI * angleDegress) / 180.0;
        }
    }
}

/*
 * Models a band hanger as one solid. The outline is a bottom arc around the pipe circle, two lines
 * tangent to it, and a short flat top. It is extruded across Width once for the outside and once
 * for the pipe-sized inside, and the inside is subtracted to leave a band one thickness thick.
 * TopLocation puts the top Depth above the outer bottom of the band, which is the pipe radius plus
 * thickness below Location.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SolteNo.Utilities;
using System;
namespace SolteNo.StructureKit.Parts
{
    /// <summary>
    /// A Clevis that has less structural integrity but is far easier to make
    /// It's basically a semi-circle around the pipe that the pipe hangs from
    /// </summary>
    public class ClevisBand : Part3d
    {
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
        /// Only the pipe size gets a default, 10. Width, Depth and Thickness keep Part3d's values.
        /// </summary>
        public ClevisBand()
        {
            Dims.Add("Pipe Size", 10.0);
        }

        public override Solid3d CreateSolid()
        {
            double dWidth = Part3d.ConvertDim(Width);
            double dDepth = Part3d.ConvertDim(Depth);
            double dThickness = Part3d.ConvertDim(Thickness);
            double dPipeSize = Part3d.ConvertDim(PipeSize);
            Solid3d obj = new Solid3d();
            // The extrusion starts half a width behind Location and runs the full width, so it is
            // centred on Location.
            Point3d point3d = Location + (Direction.Negate() * (dWidth / 2.0));
            Vector3d vector3d = Direction.RotateBy(-Math.PI / 2, Normal);
            Region clevisBandRegion = GetClevisBandRegion(point3d, Direction, Normal, dPipeSize + dThickness * 2.0, dDepth);
            obj.CreateExtrudedSolid(clevisBandRegion, Direction * dWidth, new SweepOptions());
            clevisBandRegion.Dispose();
            Solid3d obj2 = new Solid3d();
            // The inner outline uses the bare pipe diameter and a height two thicknesses shorter
            // than the outer one.
            Region clevisBandRegion2 = GetClevisBandRegion(point3d, Direction, Normal, dPipeSize, dDepth - dThickness * 2.0);
            obj2.CreateExtrudedSolid(clevisBandRegion2, Direction * dWidth, new SweepOptions());
            obj.BooleanOperation(BooleanOperationType.BoolSubtract, obj2);
            clevisBandRegion2.Dispose();
            obj2.Dispose();
            return obj;
        }

        private Region GetClevisBandRegion(Point3d Location, Vector3d Direction, Vector3d Normal, double Width, double overallHeight)
        {
            
            Point3d baseCenter = Location;

            Vector3d normal = Normal;
            Vector3d direction = Direction;
            double diameter = Width;
            double height = overallHeight;

            // Half the width of the flat top: 25 in metric drawings and 1 otherwise, so the top is
            // 50 or 2 wide.
            double distance = SolteNo.Utilities.Units.IsDrawingMetric ? 25 : 1;

            normal = normal.DivideBy(normal.Length);
            direction = direction.DivideBy(direction.Length);
            // Sideways axis, perpendicular to both Direction and Normal.
            Vector3d vertical = direction.RotateBy(-(System.Math.PI / 2), normal);

            // The top points sit height - diameter/2 above the centre, which is `height` above the
            // circle's bottom, and one half-width to either side. Both must lie outside the circle
            // for the tangent lengths to be real.
            Point3d clevisBandLocation = baseCenter + (normal * (height - diameter / 2)) + (vertical * distance);
            Point3d clevisBandPointTwo = clevisBandLocation + vertical.Negate() * (distance * 2);

            Circle baseCircle = new Circle(Location, direction, diameter / 2);

            // Tangent from a top point to the circle: the length is the square root of (distance²
            // - radius²), and asin(radius/distance) is the angle between the centre line and the
            // tangent. For example, radius 3 and distance 5 give length 4 and about 36.87°.
            double sideOne = baseCircle.Center.DistanceTo(clevisBandPointTwo);
            double oppOne = baseCircle.Radius;
            double adjOne = System.Math.Sqrt(System.Math.Pow(sideOne, 2) - System.Math.Pow(oppOne, 2));

            double angleOne = System.Math.Asin(oppOne / sideOne);
            Vector3d vectorOne = clevisBandPointTwo.GetVectorTo(baseCircle.Center);
            // Turns the line toward the centre by the tangent angle. The other side turns by the
            // opposite sign, so the two tangents wrap around opposite sides of the circle.
            Vector3d directionOne = vectorOne.RotateBy(angleOne, baseCircle.Normal);
            directionOne = directionOne.DivideBy(directionOne.Length);

            Line lineOne = new Line(clevisBandPointTwo, clevisBandPointTwo + directionOne * adjOne);


            double sideTwo = baseCircle.Center.DistanceTo(clevisBandLocation);
            double oppTwo = baseCircle.Radius;
            double adjTwo = System.Math.Sqrt(System.Math.Pow(sideTwo, 2) - System.Math.Pow(oppTwo, 2));

            double angleTwo = System.Math.Asin(oppTwo / sideTwo);
            Vector3d vectorTwo = clevisBandLocation.GetVectorTo(baseCircle.Center);
            Vector3d directionTwo = vectorTwo.RotateBy(-angleTwo, baseCircle.Normal);
            directionTwo = directionTwo.DivideBy(directionTwo.Length);

            Line lineTwo = new Line(clevisBandLocation, clevisBandLocation + directionTwo * adjTwo);


            DBObjectCollection collOne = new DBObjectCollection();
            Point3dCollection splitPointsOne = new Point3dCollection();
            // Splits the circle at the tangent points, found as the points on the circle closest
            // to each line's end. The first piece is taken as the arc under the pipe.
            splitPointsOne.Add(baseCircle.GetClosestPointTo(lineTwo.EndPoint, true));
            splitPointsOne.Add(baseCircle.GetClosestPointTo(lineOne.EndPoint, true));

            collOne = baseCircle.GetSplitCurves(splitPointsOne);

            Arc bottomArc = (Arc)collOne[0];
            Line connector = new Line(clevisBandPointTwo, clevisBandLocation);

            DBObjectCollection collTwo = new DBObjectCollection();
            collTwo.Add(bottomArc);
            collTwo.Add(lineOne);
            collTwo.Add(connector);
            collTwo.Add(lineTwo);

            // Builds the outline from the arc, one tangent, the flat top and the other tangent.
            // The first region created is used, and all temporary curves are disposed afterwards.
            Region region = (Region)Region.CreateFromCurves(collTwo)[0];

            baseCircle.Dispose();
            bottomArc.Dispose();
            collOne.Dispose();
            collTwo.Dispose();
            splitPointsOne.Dispose();
            lineOne.Dispose();
            connector.Dispose();
            lineTwo.Dispose();
            return region;
        }
    }
}

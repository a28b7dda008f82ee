/*
 * Builds the solid for a concrete insert: an eight-point C-shaped outline in the Direction/Normal
 * plane, extruded through the part's thickness along widthV.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SolteNo.StructureKit.Parts
{
    /// <summary>
    /// 3d representation of a ConcreteInsert
    /// </summary>
    public class ConcreteInsert : Part3d
    {
        public ConcreteInsert()
        {
            this.Thickness = 2;
            this.Width = 3.5;
            this.Depth = 2.5;
        }

        /// <summary>
        /// Returns a solid of that of an ConcreteInsert 
        /// </summary>
        /// <returns>Solid3d solid of ConcreteInsert defined by width, depth, thickness</returns>       
        public override Solid3d CreateSolid()
        {
            double width = ConvertDim(this.Width);
            double depth = ConvertDim(this.Depth);
            double thickness = ConvertDim(this.Thickness);

            Solid3d solid = new Solid3d();

            Vector3d widthV = Normal.RotateBy(Math.PI / -2, Direction);

            // p1 sits a quarter width behind Location, half the depth up Normal and half the
            // thickness back along widthV, so the extrusion is centred on Location across Normal
            // and widthV.
            Point3d p1 = Location + Direction.Negate() * (width / 4) + Normal * (depth / 2) + widthV.Negate() * (thickness / 2);
            Point3d p2 = p1 + Direction * width;
            Point3d p3 = p2 + Normal.Negate() * (depth / 4);
            Point3d p4 = p3 + Direction.Negate() * (width / 2);
            Point3d p5 = p4 + Normal.Negate() * (depth / 2);
            Point3d p6 = p5 + Direction * (width / 2);
            Point3d p7 = p6 + Normal.Negate() * (depth / 4);
            // For converted width 4 and depth 2 the outline spans -1 to 3 along Direction, with a
            // notch from 1 to 3 between -0.5 and 0.5 along Normal, leaving a web 2 wide.
            Point3d p8 = p1 + Normal.Negate() * depth;

            Point3dCollection points = new Point3dCollection();
            points.Add(p1);
            points.Add(p2);
            points.Add(p3);
            points.Add(p4);
            points.Add(p5);
            points.Add(p6);
            points.Add(p7);
            points.Add(p8);

            Polyline3d baseLine = new Polyline3d(Poly3dType.SimplePoly, points, true);
            Vector3d dir = widthV * thickness;
            // Any exception from the extrusion is caught and dropped, so the caller receives the
            // solid object rather than an exception.
            try
            {
                solid.CreateExtrudedSolid(baseLine, dir, new SweepOptions());
            }
            catch (Exception) { }

            points.Dispose();
            baseLine.Dispose();
            return solid;
        }
    }
}

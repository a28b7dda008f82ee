using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SolteNo.StructureKit.Parts
{
    /// <summary>
    /// 3d representation of a Equipment Pad
    /// </summary>
    /// <remarks>Contains property <c>PadSize</c> giving Width x Depth x Length.</remarks>
    public class EquipmentPad : Part3d
    {
        public EquipmentPad()
        {
            // Default pad is 36 wide, 6 deep and 48 long, extruded along Direction.
            this.Width = 36;
            this.Length = 48;
            this.Depth = 6;
        }

        /// <summary>
        /// Returns the PadSize
        /// </summary>
        /// <remarks>Width x Depth x Length</remarks>
        public string PadSize
        {
            // Built from raw values with default number formatting, e.g. "36x6x48".
            get { return this.Width.ToString() + "x" + this.Depth.ToString() + "x" + this.Length.ToString(); }
        }

        /// <summary>
        /// Returns a solid of that of a Equipment Pad 
        /// </summary>
        /// <returns>Solid3d solid of Equipment Pad defined by length, width, depth</returns>
        public override Solid3d CreateSolid ()
        {
            Solid3d solid = new Solid3d();
            Point3dCollection points = new Point3dCollection();

            Vector3d widthV = Normal.RotateBy(Math.PI / -2, Direction);

            // Dimensions are used without ConvertDim, unlike the other parts.
            Point3d p1 = Location + widthV * (Width / 2);
            Point3d p2 = p1 + widthV.Negate() * Width;
            // The pad hangs below Location along negative Normal, so Location marks its top face.
            Point3d p3 = p2 + Normal.Negate() * Depth;
            Point3d p4 = p3 + widthV * Width;

            points.Add(p1);
            points.Add(p2);
            points.Add(p3);
            points.Add(p4);

            Polyline3d baseLine = new Polyline3d(Poly3dType.SimplePoly, points, true);

            solid.CreateExtrudedSolid(baseLine, Direction * Length, new SweepOptions());

            points.Dispose();
            baseLine.Dispose();

            return solid; 
        }
    }
}

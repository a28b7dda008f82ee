/*
 * Builds a bent brace plate and extrudes it across Width. Its six-point profile has a flat leg of
 * FixedBracketLength along Direction and an outer leg of OuterBracketLength turned by Angle, both
 * Thickness thick. Any exception while building is written to the console, and the solid, possibly
 * still empty, is returned. The preview is the same full solid.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SolteNo.Utilities;
using System;
using System.Linq;

namespace SolteNo.StructureKit.Parts
{    
    public class SolidBrace : BracePart    
    {        
        public SolidBrace() : base()
        {
        }                

        public override Solid3d CreateSolid()
        {
            Solid3d solidOut = new Solid3d();

            try
            {
                double depth = ConvertDim(Thickness);
                double width = ConvertDim(Width);                
                double outerLength = ConvertDim(OuterBracketLength);
                double innerLength = ConvertDim(FixedBracketLength);

                Vector3d leftVec = this.Normal.RotateBy(-Math.PI / 2.0, Direction);
                // RotateBy takes radians, so Angle is used here as radians. Normalizing makes
                // outerLength a true distance along the outer leg.
                Vector3d dirVec = Direction.RotateBy(this.Angle, leftVec);

                dirVec = dirVec.DivideBy(dirVec.Length);

                // The flat leg is centered on Location along Direction and reaches Thickness below
                // it toward -Normal.
                Point3d centerPoint = this.Location + Direction.Negate() * innerLength / 2.0;    
                Point3d point1 = centerPoint + leftVec * (width / 2) + this.Normal.Negate() * depth;
                Point3d point2 = point1 + Direction * innerLength;
                Point3d point3 = point2 + dirVec * outerLength;
                Point3d point4 = point3 + dirVec.RotateBy(-Math.PI / 2.0, leftVec) * depth;
                Point3d point5 = centerPoint + leftVec * (width / 2);

                // point6 is the inner bend corner, where the outer leg's offset face traced back
                // from point4 meets the flat leg's top traced forward from point5. If the two
                // 1000-unit lines do not cross, intPoints stays empty, and indexing it throws into
                // the catch.
                Line line1 = new Line(point4, point4 + dirVec.Negate()*1000);
                Line line2 = new Line(point5, point5 + Direction*1000);
                
                Point3dCollection intPoints = new Point3dCollection();

                line1.IntersectWith(line2, Intersect.OnBothOperands, intPoints, IntPtr.Zero, IntPtr.Zero);
                
                Point3d point6 = intPoints[0];

                Point3dCollection plPoints = new Point3dCollection();

                plPoints.Add(point1);
                plPoints.Add(point2);
                plPoints.Add(point3);
                plPoints.Add(point4);
                plPoints.Add(point6);
                plPoints.Add(point5);
                
                Polyline3d ply = new Polyline3d(Poly3dType.SimplePoly, plPoints, true);

                // Starting from the +width/2 side and extruding width along -leftVec centers the
                // plate's width on Location.
                Vector3d sweepDir = leftVec.Negate() * width;                

                solidOut.CreateExtrudedSolid(ply, sweepDir, new SweepOptions());
                
                plPoints.Dispose();
                ply.Dispose();        
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return solidOut;
        }

        /// <summary>
        /// Overridden method for creating a solid from this object's properties
        /// </summary>
        /// <returns>returns a solid created from the objects properties</returns>
        public override Solid3d CreateSolidPreview()
        {
            return CreateSolid();
        }
    }
}

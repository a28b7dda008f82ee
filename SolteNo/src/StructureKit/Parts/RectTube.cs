/*
 * Builds a hollow rectangular tube along Direction. An outer width-by-depth rectangle hangs from
 * Location toward -Normal, centered across the width. It is extruded over Length plus both
 * extensions. A rectangle inset by the wall thickness is extruded slightly longer and subtracted
 * to hollow it out.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SolteNo.Utilities;
using System;

namespace SolteNo.StructureKit.Parts
{    
    public class RectTube : ExtendablePart    
    {
        public RectTube() : base()
        {
        }

        public override Solid3d CreateSolid()
        {            
            double width = ConvertDim(Width);
            double depth = ConvertDim(Depth);
            double thickness = ConvertDim(Thickness);
            
            Solid3d solidOut = new Solid3d();
            Solid3d solidIn = new Solid3d();

            Point3dCollection plyPoints = new Point3dCollection();            
            Polyline3d ply;

            // The profile starts Extension1 behind Location, so the extrusion of Length +
            // Extension1 + Extension2 ends Extension2 past the far end. The extensions are used as
            // given, while the cross-section sizes go through ConvertDim.
            Point3d outPoint1 = Location + Direction.Negate() * Extension1;
            Vector3d horizVec = Normal.RotateBy(-Math.PI / 2.0, Direction);
            Point3d outPoint2 = outPoint1 + horizVec * (width / 2.0);
            Point3d outPoint3 = outPoint2 + horizVec.Negate() * width;
            Point3d outPoint4 = outPoint3 + Normal.Negate() * depth;
            Point3d outPoint5 = outPoint4 + horizVec * width;
            
            plyPoints.Add(outPoint2);
            plyPoints.Add(outPoint3);
            plyPoints.Add(outPoint4);
            plyPoints.Add(outPoint5);

            ply = new Polyline3d(Poly3dType.SimplePoly, plyPoints, true);

            solidOut.CreateExtrudedSolid(ply, Direction * (this.Length + Extension1 + Extension2), new SweepOptions());

            ply.Dispose();

            // The cutting profile starts 1.0 before the outer start and is extruded 2.0 longer. It
            // therefore overhangs both end faces by 1.0, and the subtraction opens the tube at
            // both ends instead of leaving coincident end faces.
            Point3d inPoint1 = outPoint2 +  Direction.Negate() * 1.0;
            
            inPoint1 = inPoint1 + horizVec.Negate() * thickness;
            inPoint1 = inPoint1 + Normal.Negate() * thickness;
            // The opening is inset by thickness on every side: width 4, depth 2 and thickness 0.25
            // give a 3.5 by 1.5 opening.
            Point3d inPoint2 = inPoint1 + horizVec.Negate() * (width - (thickness * 2.0));
            Point3d inPoint3 = inPoint2 + Normal.Negate() * (depth - (thickness * 2.0));
            Point3d inPoint4 = inPoint3 + horizVec * (width - (thickness * 2));
            
            plyPoints.Clear();
                
            plyPoints.Add(inPoint1);
            plyPoints.Add(inPoint2);
            plyPoints.Add(inPoint3);
            plyPoints.Add(inPoint4);
            
            ply = new Polyline3d(Poly3dType.SimplePoly, plyPoints, true);
            
            solidIn.CreateExtrudedSolid(ply, Direction * (this.Length + Extension1 + Extension2 + 2.0), new SweepOptions());
           
            solidOut.BooleanOperation(BooleanOperationType.BoolSubtract, solidIn);
            
            solidIn.Dispose();                        
            plyPoints.Dispose();
            ply.Dispose();            

            return solidOut;
        }
    }
}

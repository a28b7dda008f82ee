/*
 * Builds a T-shaped lintel: a flange of full Width and Thickness at Location, plus a centred stem
 * Thickness wide that reaches Depth along Normal. The shape is extruded Length along Direction,
 * and the part's minimum length is its Width.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;

namespace SolteNo.StructureKit.Parts
{
    public class LintelT : Part3d
    {
        public LintelT()
        {

        }

        public override double MinLength
        {
            // The minimum length is Width as stored, without ConvertDim.
            get { return Width; }
        }

        public override Solid3d CreateSolid()
        {
            double width = ConvertDim(Width);
            double depth = ConvertDim(Depth);
            double thickness = ConvertDim(Thickness);

            Solid3d newLintel = new Solid3d();
            Point3dCollection pts = new Point3dCollection();
            Polyline3d pl;
            Vector3d widdir = Normal.RotateBy(-Math.PI / 2, Direction);

            //Down leg
            Point3d ptFaceTopInside = Location + widdir * (width / 2);
            // The outline runs across the flange top, along the flange side, in to the stem at
            // -thickness/2, out to depth, across to +thickness/2 and back to the far flange edge.
            // With width 12 and thickness 1, the stem spans -0.5 to 0.5.
            Point3d ptFaceTopOutside = Location + widdir.Negate() * (width / 2);
            Point3d ptFaceBottomOutside = ptFaceTopOutside + Normal * thickness;
            Point3d ptFaceBottom = ptFaceBottomOutside + widdir * (width / 2 - thickness / 2);
            Point3d ptDepthTop = ptFaceBottom + Normal * (depth - thickness);
            Point3d ptFaceBottomInside = ptDepthTop + widdir * thickness;
            Point3d ptFaceTop = ptFaceTopInside + Normal * thickness;
            Point3d ptFaceInside = ptFaceTop + widdir.Negate() * (width / 2 - thickness / 2);

            pts.Add(ptFaceTopInside);
            pts.Add(ptFaceTopOutside);
            pts.Add(ptFaceBottomOutside);
            pts.Add(ptFaceBottom);
            pts.Add(ptDepthTop);
            pts.Add(ptFaceBottomInside);
            pts.Add(ptFaceInside);
            pts.Add(ptFaceTop);

            pl = new Polyline3d(Poly3dType.SimplePoly, pts, true);
            // A failed extrusion leaves newLintel empty, and it is returned anyway.
            try
            {
                newLintel.CreateExtrudedSolid(pl, Direction * Length, new SweepOptions());
            }
            catch (Exception)
            {

            }
            pts.Dispose();
            pl.Dispose();

            return newLintel;
        }
    }
}

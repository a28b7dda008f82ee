/*
 * Models an L-shaped angle section as an extendable part and builds its 3D solid by extruding an L
 * profile along the part's direction, including both extensions.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;

namespace SolteNo.StructureKit.Parts
{
    public class Angle : ExtendablePart
    {
        #region constructor

        /// <summary>
        /// Default section is 0.25 thick, 1.25 wide and 1.25 deep, as values before ConvertDim is
        /// applied.
        /// </summary>
        public Angle()
        {
            Thickness = 0.25;
            Width = 1.25;
            Depth = 1.25;
        }

        #endregion 

        #region methods

        public override Solid3d CreateSolid()
        {
            //convert dimensions
            double temp_width = ConvertDim(Width);
            double temp_depth = ConvertDim(Depth);
            double temp_thickness = ConvertDim(Thickness);

            //create solid
            Solid3d sol = new Solid3d();

            //now create angle profile
            Point3d corner = Location + Direction.Negate()*Extension1;
            // Turns Normal a quarter turn about Direction to give the profile's second in-plane
            // axis.
            Vector3d lateral = Normal.RotateBy(-Math.PI/2, Direction);
            // In (lateral, normal) offsets from corner, with width 1.25, depth 1.25 and thickness
            // 0.25: a(0.625,0), b(-0.625,0), c(-0.625,-1.25), d(-0.375,-1.25), e(-0.375,-0.25),
            // f(0.625,-0.25). This gives a full-width flange and a leg down one side.
            Point3d a = corner + lateral*(temp_width/2);
            Point3d b = a + lateral.Negate()*temp_width;
            Point3d c = b + Normal.Negate()*temp_depth;
            Point3d d = c + lateral*temp_thickness;
            Point3d e = d + Normal*(temp_depth - temp_thickness);
            Point3d f = e + lateral*(temp_width - temp_thickness);

            Point3dCollection col = new Point3dCollection();
            col.Add(a);
            col.Add(b);
            col.Add(c);
            col.Add(d);
            col.Add(e);
            col.Add(f);

            Polyline3d pl = new Polyline3d(Poly3dType.SimplePoly, col, true);

            // The profile starts Extension1 back from Location, so this extrusion ends Extension2
            // past the far end of Length.
            Vector3d extrudevector = Direction*(Length + Extension1 + Extension2);
            // If the extrusion throws, the exception is swallowed and the Solid3d is returned
            // without a body; the caller owns and disposes it.
            try
            {
                sol.CreateExtrudedSolid(pl, extrudevector, new SweepOptions());
            }
            catch (System.Exception) {}

            col.Dispose();
            pl.Dispose();

            return sol;
        }

        #endregion 
    }
}

/*
 * Builds an I-beam solid by tracing its cross-section across breadth and Normal and extruding it
 * along Direction for Length. Location marks the centre of the top flange's upper face, and the
 * section hangs toward −Normal.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SolteNo.StructureKit.Parts
{
    public class IBeam : Part3d
    {
        public IBeam()
            : base()
        {
        }

        /// <summary>
        /// The beam cannot be shorter than its own flange width.
        /// </summary>
        public override double MinLength
        {
            get
            {
                return Width;
            }
        }

        public override Solid3d CreateSolid()
        {
            Double width = ConvertDim(Width);
            Double depth = ConvertDim(Depth);
            Double thickness = ConvertDim(Thickness);

            Solid3d beamSolid = new Solid3d();

            Point3dCollection pnt3dCol = new Point3dCollection();
            Vector3d breadth = Normal.RotateBy(-Math.PI / 2.0, Direction);
            // Twelve points go round the top flange, web and bottom flange, each one thickness
            // thick, with the web centred. Width 4, depth 8 and thickness 0.5 give a web spanning
            // −0.25 to +0.25 across breadth and a clear web height of 8 − 2 × 0.5 = 7.
            Point3d point1 = Location + (breadth * (width / 2));
            Point3d point2 = Location + (breadth.Negate() * (width / 2));
            Point3d point3 = point2 + (Normal.Negate() * thickness);
            Point3d point4 = point3 + (breadth * (width / 2 - thickness / 2));
            Point3d point5 = point4 + (Normal.Negate() * ((depth - (thickness * 2))));
            Point3d point6 = point5 + (breadth.Negate() * (width / 2 - thickness / 2));
            Point3d point7 = point2 + (Normal.Negate() * depth);
            Point3d point8 = point1 + (Normal.Negate() * depth);
            Point3d point9 = point8 + (Normal * thickness);
            Point3d point10 = point9 + (breadth.Negate() * (width / 2 - thickness / 2));
            Point3d point11 = point10 + (Normal * ((depth - (thickness * 2))));
            Point3d point12 = point1 + (Normal.Negate() * (thickness));

            pnt3dCol.Add(point1);
            pnt3dCol.Add(point2);
            pnt3dCol.Add(point3);
            pnt3dCol.Add(point4);
            pnt3dCol.Add(point5);
            pnt3dCol.Add(point6);
            pnt3dCol.Add(point7);
            pnt3dCol.Add(point8);
            pnt3dCol.Add(point9);
            pnt3dCol.Add(point10);
            pnt3dCol.Add(point11);
            pnt3dCol.Add(point12);

            Polyline3d outerwall = new Polyline3d(Poly3dType.SimplePoly, pnt3dCol, true);
            try
            {
                // An exception during extrusion is swallowed, so a profile that cannot be extruded
                // returns an empty solid.
                beamSolid.CreateExtrudedSolid(outerwall, this.Direction * Length, new SweepOptions());
            }
            catch (Exception e) { }
            pnt3dCol.Dispose();
            outerwall.Dispose();

            return beamSolid;
        }
    }
}

/*
 * Builds a C-shaped clamp solid. It traces an eight-point closed outline in the plane of Direction
 * and Normal and extrudes it sideways by the thickness. The defaults give a 2 by 2 outline that is
 * 0.8 thick before ConvertDim scaling.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
namespace SolteNo.StructureKit.Parts
{
    public class CClamp : Part3d
    {
        public CClamp()
        {
            Thickness = 0.8;
            Width = 2.0;
            Depth = 2.0;
        }

        public override Solid3d CreateSolid()
        {
            double dWidth = Part3d.ConvertDim(Width);
            double dDepth = Part3d.ConvertDim(Depth);
            double dThickness = Part3d.ConvertDim(Thickness);
            Solid3d obj = new Solid3d();
            // Side axis, found by rotating Normal by -90° about Direction. The outline starts half
            // a thickness back along it, so the extrusion is centred on Location.
            Vector3d vector3d = Normal.RotateBy(-Math.PI / 2, Direction);
            // The outline starts a quarter width behind Location and half the depth above it. It
            // runs along the top, steps in by half the width for a jaw half the depth tall, and
            // comes back along the bottom, making a C that opens toward Direction.
            Point3d point3d = Location + ((Direction.Negate() * (dWidth / 4.0)) + (Normal * (dDepth / 2.0)) + (vector3d.Negate() * (dThickness / 2.0)));
            Point3d point = point3d + (Direction * dWidth);
            Point3d point2 = point + (Normal.Negate() * (dDepth / 4.0));
            Point3d point3 = point2 + (Direction.Negate() * (dWidth / 2.0));
            Point3d point4 = point3 + (Normal.Negate() * (dDepth / 2.0));
            Point3d point5 = point4 + (Direction * (dWidth / 2.0));
            Point3d point6 = point5 + (Normal.Negate() * (dDepth / 4.0));
            Point3d point7 = point3d + (Normal.Negate() * dDepth);
            Point3dCollection point3dCollection = new Point3dCollection();
            point3dCollection.Add(point3d);
            point3dCollection.Add(point);
            point3dCollection.Add(point2);
            point3dCollection.Add(point3);
            point3dCollection.Add(point4);
            point3dCollection.Add(point5);
            point3dCollection.Add(point6);
            point3dCollection.Add(point7);
            Polyline3d polyline3d = new Polyline3d(Poly3dType.SimplePoly, point3dCollection, true);
            Vector3d vector = vector3d * dThickness;
            // If the extrusion throws, the error is caught and obj is returned without geometry.
            try
            {
                obj.CreateExtrudedSolid(polyline3d, vector, new SweepOptions());
            }
            catch (Exception)
            {
            }
            point3dCollection.Dispose();
            polyline3d.Dispose();
            return obj;
        }
    }
}

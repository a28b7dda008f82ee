/*
 * Builds a U-shaped channel solid. An eight-point cross-section is traced in the plane across
 * Direction and extruded along Direction. The web lies level with Location, and the two legs hang
 * Depth along -Normal. If the first extrusion throws, the profile is rebuilt with double wall
 * thickness and extruded once more.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
namespace SolteNo.StructureKit.Parts
{
    public class Channel : ExtendablePart
    {
        public Channel()
        {
        }

        public override Solid3d CreateSolid()
        {
            double dWidth = Part3d.ConvertDim(Width);
            double dDepth = Part3d.ConvertDim(Depth);
            double dThickness = Part3d.ConvertDim(Thickness);
            Solid3d obj = new Solid3d();
            // The profile starts Extension1 behind Location. The extrusion length is Length +
            // Extension1 + Extension2, so it ends Extension2 past the far end.
            Point3d point3d = Location + (Direction.Negate() * Extension1);
            // Side axis across the channel width, found by rotating Normal by -90° about
            // Direction.
            Vector3d vector3d = Normal.RotateBy(-Math.PI / 2, Direction);
            Point3d point = point3d + (vector3d * (dWidth / 2.0));
            Point3d point2 = point3d + (vector3d.Negate() * (dWidth / 2.0));
            // The outline runs down the outer leg, across its thickness, up to one thickness below
            // the top, across the inside (width minus two walls), and down the other leg. For
            // example, width 2, depth 1 and thickness 0.125 give an inner gap of 1.75 and an inner
            // height of 0.875.
            Point3d point3 = point2 + (Normal.Negate() * dDepth);
            Point3d point4 = point3 + (vector3d * dThickness);
            Point3d point5 = point4 + (Normal * (dDepth - dThickness));
            Point3d point6 = point5 + (vector3d * (dWidth - dThickness * 2.0));
            Point3d point7 = point6 + (Normal.Negate() * (dDepth - dThickness));
            Point3d point8 = point7 + (vector3d * dThickness);
            Point3dCollection point3dCollection = new Point3dCollection();
            point3dCollection.Add(point);
            point3dCollection.Add(point2);
            point3dCollection.Add(point3);
            point3dCollection.Add(point4);
            point3dCollection.Add(point5);
            point3dCollection.Add(point6);
            point3dCollection.Add(point7);
            point3dCollection.Add(point8);
            Polyline3d polyline3d = new Polyline3d(Poly3dType.SimplePoly, point3dCollection, true);
            Vector3d vector = Direction * (Length + Extension1 + Extension2);
            try
            {
                obj.CreateExtrudedSolid(polyline3d, vector, new SweepOptions());
            }
            catch (Exception)
            {
                // Retries with walls twice as thick. In the example above, 0.125 becomes 0.25 and
                // the inner gap shrinks from 1.75 to 1.5.
                dThickness *= 2.0;
                point = point3d + (vector3d * (dWidth / 2.0));
                point2 = point3d + (vector3d.Negate() * (dWidth / 2.0));
                point3 = point2 + (Normal.Negate() * dDepth);
                point4 = point3 + (vector3d * dThickness);
                point5 = point4 + (Normal * (dDepth - dThickness));
                point6 = point5 + (vector3d * (dWidth - dThickness * 2.0));
                point7 = point6 + (Normal.Negate() * (dDepth - dThickness));
                point8 = point7 + (vector3d * dThickness);
                Point3dCollection point3dCollection2 = new Point3dCollection();
                point3dCollection2.Add(point);
                point3dCollection2.Add(point2);
                point3dCollection2.Add(point3);
                point3dCollection2.Add(point4);
                point3dCollection2.Add(point5);
                point3dCollection2.Add(point6);
                point3dCollection2.Add(point7);
                point3dCollection2.Add(point8);
                Polyline3d polyline3d2 = new Polyline3d(Poly3dType.SimplePoly, point3dCollection2, true);
                // If the retry also throws, the error is caught and obj is returned without
                // geometry.
                try
                {
                    obj.CreateExtrudedSolid(polyline3d2, vector, new SweepOptions());
                }
                catch (Exception)
                {
                }
                point3dCollection2.Dispose();
                polyline3d2.Dispose();
            }
            // Only the temporary outline objects are disposed; the returned solid belongs to the
            // caller.
            point3dCollection.Dispose();
            polyline3d.Dispose();
            return obj;
        }
    }
}

/*
 * Round bar part: a circle of diameter Thickness (0.5 by default) at Location, extruded along
 * Direction for Length plus Extension1. TotalLength also adds Extension2. A failed extrusion
 * returns an empty solid.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;


namespace SolteNo.StructureKit.Parts
{
    public class Rod : ExtendablePart
    {
        public Rod()
        {
            Thickness = 0.5;
            Width = 0.5;
            Depth = 0.5;
        }

        public override double TotalLength
        {
            get { return this.Length + this.Extension1 + this.Extension2; }
        }

        public override Solid3d CreateSolid()
        {
            double thickness = Part3d.ConvertDim(this.Thickness);
            Solid3d newBar = new Solid3d();
            Vector3d widdir = Normal.RotateBy(-Math.PI / 2, Direction);
            Circle c = new Circle(Location, this.Direction, (thickness / 2));
            try
            {
                newBar.CreateExtrudedSolid(c, Direction * (Length + Extension1), new SweepOptions());
            }
            catch (Exception)
            {
            }
            c.Dispose();

            return newBar;
        }
    }
}

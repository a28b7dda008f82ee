/*
 * Builds band-shaped parts from extruded profiles. Strap is a flat bar, width by thickness,
 * extruded Length along Direction, with optional end legs built as child Strap instances whose
 * solids are united in. StrapBand is an oval ring made by subtracting an inner oval extrusion from
 * one grown by twice the thickness. Tab is a flat rectangular plate. TrapezeBand is an oval ring
 * with a Strap across it when extensions are set. Each CreateSolid returns a new Solid3d to the
 * caller.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SolteNo.Utilities;
using System;

namespace SolteNo.StructureKit.Parts
{    
    public class Strap : ExtendablePart
    {

        public Strap() : base()
        {
            Thickness = 0.25;
            Width = 1.0;
            Depth = 0.25;
        }

        public override Solid3d CreateSolid()
        {
            double width = ConvertDim(Width);
            double depth = ConvertDim(Depth);
            double thickness = ConvertDim(Thickness);
            
            Solid3d solidOut = new Solid3d();

            Vector3d horizVec = this.Normal.RotateBy(-Math.PI / 2.0, Direction);

            horizVec = horizVec.DivideBy(horizVec.Length);

            // The bar's top edge is centered on Location across the width, and its thickness
            // extends toward -Normal.
            Point3d point1 = this.Location + horizVec * (width / 2.0);
            Point3d point2 = point1 + Normal.Negate() * thickness;
            Point3d point3 = point2 + horizVec.Negate() * width;
            Point3d point4 = point3 + Normal * thickness;

            Point3dCollection plyPoints = new Point3dCollection();

            plyPoints.Add(point1);
            plyPoints.Add(point2);
            plyPoints.Add(point3);
            plyPoints.Add(point4);
            
            Polyline3d ply = new Polyline3d(Poly3dType.SimplePoly, plyPoints, true);

            // Only Length is used for the bar itself; Extension1 and Extension2 play no part here,
            // and the end legs come from ExtensionAngle1 and ExtensionAngle2.
            solidOut.CreateExtrudedSolid(ply, Direction * Length, new SweepOptions());

            plyPoints.Dispose();
            ply.Dispose();

            // The start leg occupies the thickness-wide slot just before Location and runs
            // ExtensionAngle1 toward -Normal. Its Normal is -Direction, so the child's thickness
            // lies along the bar's axis.
            if (ExtensionAngle1 > 0)
            {
                Strap s = new Strap()
                {
                    Width = this.Width,
                    Depth = this.Depth,
                    Thickness = this.Thickness,
                    Location = this.Location + Direction.Negate() * thickness,
                    Direction = this.Normal.Negate(),
                    Normal = this.Direction.Negate(),
                    Length = this.ExtensionAngle1
                };

                Solid3d extensionSolid = s.CreateSolid();

                solidOut.BooleanOperation(BooleanOperationType.BoolUnite, extensionSolid);

                extensionSolid.Dispose();
            }

            if (ExtensionAngle2 > 0)
            {
                // The end leg starts one thickness below the far end and runs ExtensionAngle2
                // toward +Normal. Its thickness lies just past the bar's end along Direction.
                Strap s2 = new Strap()
                {
                    Width = this.Width,
                    Depth = this.Depth,
                    Thickness = this.Thickness,
                    Location = this.Location + Direction * this.Length
                };

                s2.Location += Normal.Negate() * thickness;

                s2.Direction = Normal;
                s2.Normal = this.Direction.Negate();
                s2.Length = this.ExtensionAngle2;

                Solid3d extensionSolid2 = s2.CreateSolid();

                solidOut.BooleanOperation(BooleanOperationType.BoolUnite, extensionSolid2);

                extensionSolid2.Dispose();
            }

            return solidOut;
        }
    }

    public class StrapBand : Part3d
    {
        public StrapBand() : base()
        {
            Thickness = 0.25;            
        }

        /// <summary>
        /// Half of ObjectDepth plus the converted thickness above Location along Normal, giving the
        /// outer top of the band.
        /// </summary>
        public override Point3d TopLocation
        {
            get
            {

                Point3d tempPoint = this.Location + this.Normal * (this.ObjectDepth / 2.0);

                double thickness = ConvertDim(Thickness);

                return tempPoint + this.Normal * thickness;
            }
        }

        public override Solid3d CreateSolid()
        {
            double width = ConvertDim(Width);
            double thickness = ConvertDim(Thickness);

            Solid3d solidOut = new Solid3d();

            // Starting half the width behind Location centers the width-long extrusion on
            // Location.
            Point3d startPoint = this.Location + Direction.Negate() * (width / 2.0);
            Vector3d horizVec = this.Normal.RotateBy(-Math.PI / 2.0, Direction);            

            Region outerRegion, innerRegion;

            try
            {
                // If either oval region cannot be made, an empty solid is returned.
                innerRegion = Drawing.GetOvalRegion(startPoint, Direction, Normal, ObjectWidth, ObjectDepth);
                outerRegion = Drawing.GetOvalRegion(startPoint, Direction, Normal, ObjectWidth + thickness * 2, ObjectDepth + thickness * 2);
            }
            catch (Exception)
            {
                return solidOut;
            }
       
            solidOut.CreateExtrudedSolid(outerRegion, Direction * width, new SweepOptions());

            Solid3d innerSolid = new Solid3d();

            innerSolid.CreateExtrudedSolid(innerRegion, Direction * width, new SweepOptions());

            // Subtracting the inner oval from the outer one leaves a ring one thickness thick
            // around ObjectWidth by ObjectDepth.
            solidOut.BooleanOperation(BooleanOperationType.BoolSubtract, innerSolid);
            
            innerSolid.Dispose();            
            innerRegion.Dispose();
            outerRegion.Dispose();

            return solidOut;
        }
    }

    public class Tab : Part3d
    {
        public override Solid3d CreateSolid()
        {
            double width = ConvertDim(Width);
            double depth = ConvertDim(Depth);
            double thickness = ConvertDim(Thickness);

            Solid3d solidOut = new Solid3d();

            // The rectangle spans depth along Direction and width along vert, centered on
            // Location. It is extruded thickness toward -Normal, so its top face lies in
            // Location's plane.
            Vector3d vert = this.Normal.RotateBy(Math.PI / 2.0, Direction);

            Point3d pointLocation = this.Location + Direction.Negate() * depth / 2.0 + vert.Negate() * width / 2.0;
            Point3d point1 = pointLocation + Direction * depth;
            Point3d point2 = point1 + vert * width;
            Point3d point3 = point2 + Direction.Negate() * depth;

            Point3dCollection baseCorners = new Point3dCollection();

            baseCorners.Add(pointLocation);
            baseCorners.Add(point1);
            baseCorners.Add(point2);
            baseCorners.Add(point3);

            Polyline3d ply = new Polyline3d(Poly3dType.SimplePoly, baseCorners, true);

            Vector3d sweepDir = this.Normal.Negate() * thickness;
        
            solidOut.CreateExtrudedSolid(ply, sweepDir, new SweepOptions());

            baseCorners.Dispose();
            ply.Dispose();

            return solidOut;
        }

        public override Solid3d CreateSolidPreview()
        {
            return CreateSolid();
        }
    }

    public class TrapezeBand : ExtendablePart
    {
        public TrapezeBand() : base()
        {
            Thickness = 0.25;
        }

        public override Solid3d CreateSolid()
        {
            double width = ConvertDim(Width);        //dimensions of trapeze are translated to cad units
            double depth = ConvertDim(Depth);
            double thickness = ConvertDim(Thickness);

            Solid3d solidOut = new Solid3d();     //solid for output

            Point3d startPoint = Location + Direction.Negate() * width / 2.0;  //start point for the oval is shifted back by half the band width

            Vector3d vert = Normal.RotateBy(-Math.PI / 2, Direction);         //  top vertical for the oval

            Region innerOval = Drawing.GetOvalRegion(startPoint,Direction, Normal, ObjectWidth, ObjectDepth); //get a region for the inner oval

            Region outterOval = Drawing.GetOvalRegion(startPoint, Direction, Normal,  //get the outer oval region with the width and height +2 t
                ObjectWidth + thickness * 2.0, ObjectDepth + thickness * 2.0);
            
            solidOut.CreateExtrudedSolid(outterOval,
                Direction * width, new SweepOptions());     //extrude the outer oval into a solid
            
            // The cross strap starts Extension1 beyond the outer oval on the -vert side and ends
            // Extension2 beyond it on the other. With ObjectWidth 10, thickness 0.25, Extension1 2
            // and Extension2 3, it starts 7.25 from Location and is 15.5 long.
            if (Extension1 > 0 || Extension2 > 0)
            {
                Strap str = new Strap()
                {
                    Location = Location + vert.Negate() * (ObjectWidth / 2.0 + thickness + Extension1),
                    Direction = vert,
                    Normal = Normal,
                    Width = Width,
                    Depth = Thickness,
                    Thickness = Thickness,
                    Length = ObjectWidth + thickness * 2 + (Extension1 + Extension2)
                };
                Solid3d extensionSolid = str.CreateSolid();
                solidOut.BooleanOperation(BooleanOperationType.BoolUnite, extensionSolid);
                extensionSolid.Dispose();
            }
            
            // The inner oval is subtracted after the strap is united, so the part of the strap
            // inside the band's opening is cut away too.
            Solid3d innerSolid = new Solid3d();
            
            innerSolid.CreateExtrudedSolid(innerOval, Direction * width, new SweepOptions());
            
            solidOut.BooleanOperation(BooleanOperationType.BoolSubtract, innerSolid);
            
            innerSolid.Dispose();            
            innerOval.Dispose();
            outterOval.Dispose();

            return solidOut;
        }
    }
}

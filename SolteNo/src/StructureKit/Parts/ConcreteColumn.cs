/*
 * Builds the AutoCAD solid for a concrete column whose sizes live in the inherited Dims table and
 * pass through ConvertDim before any geometry is made. A shaft is extruded along Direction from
 * Location, either rectangular or round. When their thicknesses are positive, a lofted capital and
 * then a rectangular drop are united on top, stacked so the drop's upper face sits at Length.
 * Every cross-section lies in the widthV/Normal plane, centred on the shaft's axis, and the
 * returned solid belongs to the caller.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SolteNo.StructureKit.Parts
{
    public class ConcreteColumn : Part3d
    {
        /// <summary>
        /// Registers defaults for the extra keys so the property getters below can index Dims; the
        /// nominal sizes nest from a 12 by 12 shaft through a 16 by 16 capital to a 20 by 20 drop.
        /// </summary>
        public ConcreteColumn()
        {
            Dims.Add("Drop Width", 20);
            Dims.Add("Drop Depth", 20);
            Dims.Add("Drop Thickness", 6);
            Dims.Add("Capital Width", 16);
            Dims.Add("Capital Depth", 16);
            Dims.Add("Capital Thickness", 6);
            Dims.Add("IsRound", 0);

            this.Width = 12;
            this.Depth = 12;

        }

        /// <summary>
        /// Each wrapper reads and writes Dims directly, so a property and its Dims key always hold
        /// the same value.
        /// </summary>
        public double DropWidth { get { return Dims["Drop Width"]; } set { Dims["Drop Width"] = value; } }
        public double DropDepth { get { return Dims["Drop Depth"]; } set { Dims["Drop Depth"] = value; } }
        public double DropThickness { get { return Dims["Drop Thickness"]; } set { Dims["Drop Thickness"] = value; } }
        public double CapitalWidth { get { return Dims["Capital Width"]; } set { Dims["Capital Width"] = value; } }
        public double CapitalDepth { get { return Dims["Capital Depth"]; } set { Dims["Capital Depth"] = value; } }
        public double CapitalThickness { get { return Dims["Capital Thickness"]; } set { Dims["Capital Thickness"] = value; } }
        /// <summary>
        /// Dims holds numbers, so the flag is stored as 0 or 1, and any nonzero stored value reads
        /// back as true.
        /// </summary>
        public bool IsRound { 
            get 
            {
                if (Dims["IsRound"] == 0)
                    return false;
                else
                    return true;
            } 
            set 
            {
                if (value == true)
                    Dims["IsRound"] = 1;
                else
                    Dims["IsRound"] = 0;
            }
        }

        public override Solid3d CreateSolid()
        {
            double width = ConvertDim(this.Width);
            double depth = ConvertDim(this.Depth);
            double dropWidth = ConvertDim(this.DropWidth);
            double dropDepth = ConvertDim(this.DropDepth);
            double dropThickness = ConvertDim(this.DropThickness);
            double capitalWidth = ConvertDim(this.CapitalWidth);
            double capitalDepth = ConvertDim(this.CapitalDepth);
            double capitalThickness = ConvertDim(this.CapitalThickness);

            Solid3d solid = new Solid3d();

            Point3dCollection points = new Point3dCollection();

            // widthV is Normal turned a quarter turn about Direction; the rectangle spans width
            // centred on Location along widthV and runs depth from Location against Normal, so
            // Location is the middle of the section's Normal-side edge.
            Vector3d widthV = Normal.RotateBy(Math.PI/-2, Direction);
            Point3d p1 = Location + widthV * (width / 2);
            Point3d p2 = p1 + widthV.Negate() * width;
            Point3d p3 = p2 + Normal.Negate() * depth;
            Point3d p4 = p3 + widthV * width;

            points.Add(p1);
            points.Add(p2);
            points.Add(p3);
            points.Add(p4);

            // A round shaft is a circle as wide as the section, centred where the square one is.
            Entity baseLine = IsRound ? (Entity)new Circle(Location + Normal.Negate() * (depth / 2), Direction, width / 2) : new Polyline3d(Poly3dType.SimplePoly, points, true);

            // The shaft stops short of Length by both thicknesses, e.g. Length 120 with 6 and 6
            // leaves a 108 shaft, so shaft, capital and drop stack up to Length.
            double length = Length - (dropThickness + capitalThickness);
            solid.CreateExtrudedSolid(baseLine, Direction * length, new SweepOptions());

            //Add the capital on top
            if (capitalThickness > 0)
            {
                // The capital's lower profile repeats the shaft rectangle at the shaft's end
                // whatever IsRound says, so the loft always starts from a width by depth
                // rectangle.
                p1 = Location + Direction * length;
                p1 += widthV * (width / 2);
                p2 = p1 + widthV.Negate() * width;
                p3 = p2 + Normal.Negate() * depth;
                p4 = p3 + widthV * width;

                Point3d topRight = p1;
                Point3d botRight = p3;

                points.Clear();
                points.Add(p1);
                points.Add(p2);
                points.Add(p3);
                points.Add(p4);

                Polyline3d top = new Polyline3d(Poly3dType.SimplePoly, points, true);

                p1 = Location + Direction * (Length - dropThickness);
                p1 += widthV * (capitalWidth / 2);
                // Shifting by half the depth difference keeps the larger section on the shaft
                // axis: with depth 12 and capital depth 16 the edges fall 2 above Location and 14
                // below, centre 6 below, as for the shaft.
                p1 += Normal * ((capitalDepth - depth) / 2);
                p2 = p1 + widthV.Negate() * capitalWidth;
                p3 = p2 + Normal.Negate() * capitalDepth;
                p4 = p3 + widthV * capitalWidth;

                Point3d topLeft = p1;
                Point3d botLeft = p3;

                points.Clear();
                points.Add(p1);
                points.Add(p2);
                points.Add(p3);
                points.Add(p4);

                Polyline3d bot = new Polyline3d(Poly3dType.SimplePoly, points, true);

                Polyline3d[] profs = new Polyline3d[] { top, bot };
                // Each guide line joins matching corners of the two profiles so the loft flares
                // evenly from shaft size to capital size.
                Line[] paths = new Line[] { new Line(topRight, topLeft), new Line(botRight, botLeft) };

                Solid3d ext = new Solid3d();
                ext.CreateLoftedSolid(profs, paths, null, new LoftOptions());

                solid.BooleanOperation(BooleanOperationType.BoolUnite, ext);
                ext.Dispose();
                top.Dispose();
                bot.Dispose();

            }

            //add the drop above the capital
            if (dropThickness > 0)
            {
                // The drop starts where the capital ends and is centred the same way, so extruding
                // it by dropThickness brings its top to Length.
                p1 = Location + Direction * (Length - dropThickness);
                p1 += widthV * (dropWidth / 2);
                p1 += Normal * ((dropDepth - depth) / 2);
                p2 = p1 + widthV.Negate() * dropWidth;
                p3 = p2 + Normal.Negate() * dropDepth;
                p4 = p3 + widthV * dropWidth;

                points.Clear();
                points.Add(p1);
                points.Add(p2);
                points.Add(p3);
                points.Add(p4);

                Polyline3d topLine = new Polyline3d(Poly3dType.SimplePoly, points, true);

                Solid3d ext = new Solid3d();

                ext.CreateExtrudedSolid(topLine, Direction * dropThickness, new SweepOptions());

                solid.BooleanOperation(BooleanOperationType.BoolUnite, ext);
                ext.Dispose();
                topLine.Dispose();
            }

            // The shared point collection and shaft profile were only extrusion inputs and are
            // released before returning.
            points.Dispose();
            baseLine.Dispose();

            return solid;
        }
    }
}

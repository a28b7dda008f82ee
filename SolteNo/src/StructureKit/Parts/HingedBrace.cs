/*
 * Builds the solid of a hinged bracket from two parts: a fixed U-shaped channel centred on
 * Location along Direction, and a wider outer channel that starts near the fixed channel's far end
 * and is swung about a hinge axis by HingeAngle. The bracket lengths and the hinge angle live in
 * Dims under string keys and are read and written through wrapper properties. CreateSolid and
 * CreateSolidPreview build identical geometry, so a change to one must be copied to the other to
 * keep the preview and the final solid matching.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SolteNo.SyroDexClasses;
using SolteNo.Utilities;

namespace SolteNo.StructureKit.Parts
{
    public class HingedBrace : Part3d
    {
        /// <summary>
        /// In this class Length is used only as the offset of the hinge back from the fixed
        /// channel's far end, so the defaults put the hinge 0.001 before that end. Hinge Angle goes
        /// to Matrix3d.Rotation, so it is in radians; 0.7854 is about 45 degrees.
        /// </summary>
        public HingedBrace()
            : base()
        {
            this.Thickness = 0.125;
            this.Width = 1.375;
            this.Depth = 0.125;
            this.Length = 0.001;
            this.Dims.Add("Outer Bracket Length", 3.375);
            this.Dims.Add("Fixed Bracket Length", 2);
            this.Dims.Add("Hinge Angle", 0.7854);
        }

        /// <summary>
        /// These properties read and write the Dims entries the constructor adds, so their key
        /// strings must match the constructor's exactly.
        /// </summary>
        public Double OuterBracketLength
        {
            get
            {
                return Dims["Outer Bracket Length"];
            }
            set
            {
                Dims["Outer Bracket Length"] = value;
            }
        }

        public Double FixedBracketLength
        {
            get
            {
                return Dims["Fixed Bracket Length"];
            }
            set
            {
                Dims["Fixed Bracket Length"] = value;
            }
        }

        public Double HingeAngle
        {
            get
            {
                return Dims["Hinge Angle"];
            }
            set
            {
                Dims["Hinge Angle"] = value;
            }
        }

        public override Solid3d CreateSolid()
        {

            // Every size passes through ConvertDim before any geometry is built.
            Double thickness = ConvertDim(Thickness);
            Double width = ConvertDim(Width);
            // The fixed channel is one wall thickness narrower on each side so that it nests
            // inside the outer channel; with the default sizes before conversion, that is 1.375 −
            // 2 × 0.125 = 1.125.
            Double innerWidth = width - (thickness * 2);
            Double depth = ConvertDim(Depth);
            Double outerBracketLength = ConvertDim(OuterBracketLength);
            Double fixedBracketLength = ConvertDim(FixedBracketLength);
            Double length = ConvertDim(Length);

            Solid3d fixedBracketSolid = new Solid3d();
            // breadth is perpendicular to both Normal and Direction (Normal × Direction when they
            // are perpendicular unit vectors); it is the profile's sideways axis and the hinge
            // axis.
            Vector3d breadth = Normal.RotateBy(-Math.PI / 2.0, Direction);

            // Starting half the fixed length behind Location centres the fixed channel on
            // Location; with the default length of 2, it runs from 1 behind to 1 ahead.
            Point3d topBottomLoc = Location + (Direction.Negate() * fixedBracketLength / 2);
            // The nine points trace a closed U in the breadth–Normal plane: a web one thickness
            // deep along the top and two legs, each one thickness wide, hanging toward −Normal to
            // the full depth; the ninth point returns to the first.
            Point3d point1 = topBottomLoc + (breadth * (innerWidth / 2));
            Point3d point2 = point1 + (Normal.Negate() * depth);
            Point3d point3 = point2 + (breadth.Negate() * thickness);
            Point3d point4 = point3 + (Normal * (depth - thickness));
            Point3d point5 = point4 + (breadth.Negate() * (innerWidth - (thickness * 2)));
            Point3d point6 = point5 + (Normal.Negate() * (depth - thickness));
            Point3d point7 = point6 + (breadth.Negate() * thickness);
            Point3d point8 = point7 + (Normal * depth);
            Point3d point9 = point8 + (breadth * innerWidth);

            Point3dCollection pnt3dCol = new Point3dCollection();

            pnt3dCol.Add(point1);
            pnt3dCol.Add(point2);
            pnt3dCol.Add(point3);
            pnt3dCol.Add(point4);
            pnt3dCol.Add(point5);
            pnt3dCol.Add(point6);
            pnt3dCol.Add(point7);
            pnt3dCol.Add(point8);
            pnt3dCol.Add(point9);

            Polyline3d innerWall = new Polyline3d(Poly3dType.SimplePoly, pnt3dCol, true);
            Vector3d vecLoc = this.Direction * fixedBracketLength;
            // Extrudes the fixed profile forward along Direction for the fixed length.
            fixedBracketSolid.CreateExtrudedSolid(innerWall, vecLoc, new SweepOptions());


            Solid3d hingedBracketSolid = new Solid3d();

            // The outer channel's profile plane sits Length short of the fixed channel's far end,
            // and that point is also the pivot of the hinge rotation.
            topBottomLoc = topBottomLoc + (this.Direction * (fixedBracketLength - length));

            // Traces the same U outline at full width, so the outer channel's legs sit outside the
            // fixed channel's legs.
            Point3d point11 = topBottomLoc + (breadth * width / 2);
            Point3d point12 = point11 + (Normal.Negate() * depth);
            Point3d point13 = point12 + (breadth.Negate() * thickness);
            Point3d point14 = point13 + (Normal * (depth - thickness));
            Point3d point15 = point14 + (breadth.Negate() * (width - (thickness * 2)));
            Point3d point16 = point15 + (Normal.Negate() * (depth - thickness));
            Point3d point17 = point16 + (breadth.Negate() * thickness);
            Point3d point18 = point17 + (Normal * depth);
            Point3d point19 = point18 + (breadth * width);

            Point3dCollection pnt3dCol1 = new Point3dCollection();
            pnt3dCol1.Add(point11);
            pnt3dCol1.Add(point12);
            pnt3dCol1.Add(point13);
            pnt3dCol1.Add(point14);
            pnt3dCol1.Add(point15);
            pnt3dCol1.Add(point16);
            pnt3dCol1.Add(point17);
            pnt3dCol1.Add(point18);
            pnt3dCol1.Add(point19);
            
            Polyline3d outerWall = new Polyline3d(Poly3dType.SimplePoly, pnt3dCol1, true);

            Vector3d vecLoc1 = this.Direction * outerBracketLength;
            // The outer channel is extruded along Direction first, then turned by HingeAngle about
            // the breadth axis through the pivot, which tilts it out of line with the fixed
            // channel.
            hingedBracketSolid.CreateExtrudedSolid(outerWall, vecLoc1, new SweepOptions());
            hingedBracketSolid.TransformBy(Matrix3d.Rotation(HingeAngle, breadth, topBottomLoc));

            // The outer channel is merged into the fixed one, which is returned and owned by the
            // caller; the point collections and polylines are disposed before returning.
            fixedBracketSolid.BooleanOperation(BooleanOperationType.BoolUnite, hingedBracketSolid);

            pnt3dCol.Dispose();
            pnt3dCol1.Dispose();
            innerWall.Dispose();
            outerWall.Dispose();
            return fixedBracketSolid;
        }

        /// <summary>
        /// Repeats CreateSolid step for step, so the preview has the final shape.
        /// </summary>
        public override Solid3d CreateSolidPreview()
        {
            Double thickness = ConvertDim(Thickness);
            Double width = ConvertDim(Width);
            Double innerWidth = width - (thickness * 2);
            Double depth = ConvertDim(Depth);
            Double outerBracketLength = ConvertDim(OuterBracketLength);
            Double fixedBracketLength = ConvertDim(FixedBracketLength);
            Double length = ConvertDim(Length);

            Solid3d fixedBracketSolid = new Solid3d();
            Vector3d breadth = Normal.RotateBy(-Math.PI / 2.0, Direction);

            Point3d topBottomLoc = Location + (Direction.Negate() * fixedBracketLength / 2);
            Point3d point1 = topBottomLoc + (breadth * (innerWidth / 2));
            Point3d point2 = point1 + (Normal.Negate() * depth);
            Point3d point3 = point2 + (breadth.Negate() * thickness);
            Point3d point4 = point3 + (Normal * (depth - thickness));
            Point3d point5 = point4 + (breadth.Negate() * (innerWidth - (thickness * 2)));
            Point3d point6 = point5 + (Normal.Negate() * (depth - thickness));
            Point3d point7 = point6 + (breadth.Negate() * thickness);
            Point3d point8 = point7 + (Normal * depth);
            Point3d point9 = point8 + (breadth * innerWidth);

            Point3dCollection pnt3dCol = new Point3dCollection();

            pnt3dCol.Add(point1);
            pnt3dCol.Add(point2);
            pnt3dCol.Add(point3);
            pnt3dCol.Add(point4);
            pnt3dCol.Add(point5);
            pnt3dCol.Add(point6);
            pnt3dCol.Add(point7);
            pnt3dCol.Add(point8);
            pnt3dCol.Add(point9);

            Polyline3d innerWall = new Polyline3d(Poly3dType.SimplePoly, pnt3dCol, true);
            Vector3d vecLoc = this.Direction * fixedBracketLength;
            fixedBracketSolid.CreateExtrudedSolid(innerWall, vecLoc, new SweepOptions());


            Solid3d hingedBracketSolid = new Solid3d();

            topBottomLoc = topBottomLoc + (this.Direction * (fixedBracketLength - length));

            Point3d point11 = topBottomLoc + (breadth * width / 2);
            Point3d point12 = point11 + (Normal.Negate() * depth);
            Point3d point13 = point12 + (breadth.Negate() * thickness);
            Point3d point14 = point13 + (Normal * (depth - thickness));
            Point3d point15 = point14 + (breadth.Negate() * (width - (thickness * 2)));
            Point3d point16 = point15 + (Normal.Negate() * (depth - thickness));
            Point3d point17 = point16 + (breadth.Negate() * thickness);
            Point3d point18 = point17 + (Normal * depth);
            Point3d point19 = point18 + (breadth * width);

            Point3dCollection pnt3dCol1 = new Point3dCollection();
            pnt3dCol1.Add(point11);
            pnt3dCol1.Add(point12);
            pnt3dCol1.Add(point13);
            pnt3dCol1.Add(point14);
            pnt3dCol1.Add(point15);
            pnt3dCol1.Add(point16);
            pnt3dCol1.Add(point17);
            pnt3dCol1.Add(point18);
            pnt3dCol1.Add(point19);

            Polyline3d outerWall = new Polyline3d(Poly3dType.SimplePoly, pnt3dCol1, true);

            Vector3d vecLoc1 = this.Direction * outerBracketLength;
            hingedBracketSolid.CreateExtrudedSolid(outerWall, vecLoc1, new SweepOptions());
            hingedBracketSolid.TransformBy(Matrix3d.Rotation(HingeAngle, breadth, topBottomLoc));

            fixedBracketSolid.BooleanOperation(BooleanOperationType.BoolUnite, hingedBracketSolid);

            pnt3dCol.Dispose();
            pnt3dCol1.Dispose();
            innerWall.Dispose();
            outerWall.Dispose();
            return fixedBracketSolid;
        }
    }
}

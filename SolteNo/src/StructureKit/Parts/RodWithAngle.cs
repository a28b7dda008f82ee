/*
 * Models a round rod with an L-shaped angle beside it and builds the two as one AutoCAD solid. The
 * sizes live in the inherited Dims table under text keys, and the four size properties read and
 * write those entries. CreateSolid and CreateSolidPreview run the same steps. Each extrudes a
 * circle for the rod and builds a closed six-point L outline offset from the rod. It then turns
 * the outline about the rod axis, extrudes it over the middle stretch of the rod and unites it
 * into the rod solid.
 */
using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace SolteNo.StructureKit.Parts
{
    public class RodWithAngle : ExtendablePart
    {
        /// <summary>
        /// Seeds the Dims keys that the properties below index by name, so each key string here
        /// must match its property's. SecondaryLength1 and SecondaryLength2 set how far the angle
        /// stops short of each end of Length.
        /// </summary>
        public RodWithAngle()
        {
            Dims.Add("Angle Width", 2.000);
            Dims.Add("Angle Depth", 2.000);
            Dims.Add("Angle Thickness", 0.03125);
            Dims.Add("Rod Thickness", 0.125);
            Width = 0.5;

            SecondaryLength1 = 5;
            SecondaryLength2 = 5;
        }
        /// <summary>
        /// Adds both extensions to Length; with Length 10 and extensions 1 and 2 it returns 13.
        /// </summary>
        public override double TotalLength
        {
            get
            {
                return Length + Extension1 + Extension2;
            }
        }

        public double AngleWidth
        {
            get { return Dims["Angle Width"]; }
            set
            {
                Dims["Angle Width"] = value;
            }
        }

        public double AngleDepth
        {
            get { return Dims["Angle Depth"]; }
            set
            {
                Dims["Angle Depth"] = value;
            }
        }

        public double AngleThickness
        {
            get { return Dims["Angle Thickness"]; }
            set
            {
                Dims["Angle Thickness"] = value;
            }
        }

        public double RodThickness
        {
            get { return Dims["Rod Thickness"]; }
            set
            {
                Dims["Rod Thickness"] = value;
            }
        }

        public override Solid3d CreateSolid()
        {
            double angW = Part3d.ConvertDim(AngleWidth);
            double angD = Part3d.ConvertDim(AngleDepth);
            double angT = Part3d.ConvertDim(AngleThickness);
            double rodT = Part3d.ConvertDim(RodThickness);

            Solid3d rod = new Solid3d();
            // rNormal is Normal turned a quarter turn about Direction. rNormal and nNormal are the
            // two in-section axes that place the angle around the rod.
            Vector3d rNormal = this.Normal.RotateBy(-Math.PI * 0.5, this.Direction);
            Vector3d nNormal = Normal;
            Circle startCircle = new Circle(Location, Direction, rodT / 2);
            try
            {
                // The rod runs from Location along Direction for Length + Extension1.
                rod.CreateExtrudedSolid(startCircle, Direction * (Length + Extension1), new SweepOptions());
            }
            catch (Exception) { }
            // An ExtensionAngle1 of 1 flips both in-section axes, which mirrors the angle to the
            // opposite side of the rod.
            if (1 == ExtensionAngle1)
            {
                nNormal = Normal.Negate();
                rNormal = rNormal.Negate();
            }
            // The base point sits on the rod surface plus a quarter of the angle thickness, then
            // moves SecondaryLength1 along the rod. With rodT 0.125 and angT 0.03125 the offset is
            // 0.0703125.
            Point3d BP = this.Location + rNormal * (rodT / 2 + angT * 0.25);
            BP = BP + Direction * SecondaryLength1;

            // The six corners walk the L outline: one leg of length angD and thickness angT, and
            // one leg of width angW. The last edge closes back to M.
            Point3d M = BP + rNormal.Negate() * (angD - angT);
            Point3d S = M + nNormal.Negate() * angT;
            Point3d U = S + rNormal * angD;
            Point3d V = U + nNormal * angW;
            Point3d X = V + rNormal.Negate() * angT;
            Point3d Z = X + nNormal.Negate() * (angW - angT);
            Point3dCollection orig = new Point3dCollection();
            orig.Add(M);
            orig.Add(S);
            orig.Add(U);
            orig.Add(V);
            orig.Add(X);
            orig.Add(Z);

            // Passing true closes the polyline, so the outline forms a closed profile for
            // extrusion.
            Polyline3d angleSection = new Polyline3d(Poly3dType.SimplePoly, orig, true);

            // Turns the outline by 0.7854 rad, about 45 degrees, around the reversed rod direction
            // with BP as the pivot. Because BP is the pivot, the angle keeps its offset from the
            // rod while it tilts.
            angleSection.TransformBy(Matrix3d.Rotation(-0.7854, Direction.Negate(), BP));


            // The angle starts SecondaryLength1 along the rod and runs for Length minus both
            // secondary lengths. With Length 20 and the default 5 and 5, it spans 10. If Length is
            // at most their sum, this vector is zero or points backward.
            Vector3d bd = Direction * (Length - (SecondaryLength1 + SecondaryLength2));

            Solid3d sol3d = new Solid3d();
            sol3d.CreateExtrudedSolid(angleSection, bd, new SweepOptions());

            // Merges the angle into the rod, so the caller gets back a single solid.
            rod.BooleanOperation(BooleanOperationType.BoolUnite, sol3d);
            orig.Dispose();
            angleSection.Dispose();
            return rod;
        }

        /// <summary>
        /// Repeats CreateSolid step for step, so the preview shape matches the final one. Any
        /// change to the geometry has to be made in both methods.
        /// </summary>
        public override Solid3d CreateSolidPreview()
        {
            double angW = Part3d.ConvertDim(AngleWidth);
            double angD = Part3d.ConvertDim(AngleDepth);
            double angT = Part3d.ConvertDim(AngleThickness);
            double rodT = Part3d.ConvertDim(RodThickness);

            Solid3d rod = new Solid3d();
            Vector3d rNormal = this.Normal.RotateBy(-Math.PI * 0.5, this.Direction);
            Vector3d nNormal = Normal;
            Circle startCircle = new Circle(Location, Direction, rodT / 2);
            try
            {
                rod.CreateExtrudedSolid(startCircle, Direction * (Length + Extension1), new SweepOptions());
            }
            catch (Exception) { }
            if (1 == ExtensionAngle1)
            {
                nNormal = Normal.Negate();
                rNormal = rNormal.Negate();
            }
            Point3d BP = this.Location + rNormal * (rodT / 2 + angT * 0.25);
            BP = BP + Direction * SecondaryLength1;

            Point3d M = BP + rNormal.Negate() * (angD - angT);
            Point3d S = M + nNormal.Negate() * angT;
            Point3d U = S + rNormal * angD;
            Point3d V = U + nNormal * angW;
            Point3d X = V + rNormal.Negate() * angT;
            Point3d Z = X + nNormal.Negate() * (angW - angT);
            Point3dCollection orig = new Point3dCollection();
            orig.Add(M);
            orig.Add(S);
            orig.Add(U);
            orig.Add(V);
            orig.Add(X);
            orig.Add(Z);

            Polyline3d angleSection = new Polyline3d(Poly3dType.SimplePoly, orig, true);

            angleSection.TransformBy(Matrix3d.Rotation(-0.7854, Direction.Negate(), BP));


            Vector3d bd = Direction * (Length - (SecondaryLength1 + SecondaryLength2));

            Solid3d sol3d = new Solid3d();
            sol3d.CreateExtrudedSolid(angleSection, bd, new SweepOptions());

            rod.BooleanOperation(BooleanOperationType.BoolUnite, sol3d);
            orig.Dispose();
            angleSection.Dispose();
            return rod;
        }
    }
}

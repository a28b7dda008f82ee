/*
 * Models a round rod with a strut profile fixed along it and builds both as one AutoCAD solid. The
 * strut and rod sizes live in the inherited Dims table under text keys behind four properties.
 * CreateSolid and CreateSolidPreview share the same steps. Each extrudes a circle for the rod and
 * works out strut outline points in the plane of two axes across Direction. It cuts four circles
 * into half arcs for the curled lips and joins lines and arcs into one closed region. It then
 * extrudes that region over the middle of the rod and unites it into the rod.
 */
using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace SolteNo.StructureKit.Parts
{
    public class RodWithStrut : ExtendablePart
    {
        /// <summary>
        /// Seeds the Dims keys that the properties below index by name, so each key string must
        /// match its property's. The strut covers the rod except for SecondaryLength1 and
        /// SecondaryLength2 at the two ends.
        /// </summary>
        public RodWithStrut()
        {
            Dims.Add("Strut Width", 1.25);
            Dims.Add("Strut Depth", 0.5);
            Dims.Add("Strut Thickness", 0.03125);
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
                return Length+Extension1+Extension2;
            }
        }

        public double StrutWidth
        {
            get { return Dims["Strut Width"]; }
            set
            {
                Dims["Strut Width"] = value;
            }
        }

        public double StrutDepth
        {
            get { return Dims["Strut Depth"]; }
            set
            {
                Dims["Strut Depth"] = value;
            }
        }

        public double StrutThickness
        {
            get { return Dims["Strut Thickness"]; }
            set
            {
                Dims["Strut Thickness"] = value;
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
            double strW = Part3d.ConvertDim(StrutWidth);
            double strD = Part3d.ConvertDim(StrutDepth);
            double strT = Part3d.ConvertDim(StrutThickness);
            double rodT = Part3d.ConvertDim(RodThickness);

            Solid3d rod = new Solid3d();
            // rNormal is Normal turned a quarter turn about Direction. rNormal and nNormal span
            // the strut's cross-section plane.
            Vector3d rNormal = this.Normal.RotateBy(-Math.PI * 0.5, this.Direction);
            Vector3d nNormal = Normal;
            Circle startCircle = new Circle(Location, Direction, rodT / 2);
            try
            {
                // The rod runs from Location along Direction for Length + Extension1.
                rod.CreateExtrudedSolid(startCircle, Direction * (Length + Extension1), new SweepOptions());
            }
            catch (Exception) { }
            // An ExtensionAngle1 of 1 flips both section axes, which mirrors the strut to the
            // other side of the rod.
            if (1 == ExtensionAngle1)
            {
                nNormal = Normal.Negate();
                rNormal = rNormal.Negate();
            }
            // start is the outer base corner of the first wall. It lies rodT/2 + strT out along
            // rNormal (0.09375 with the defaults), SecondaryLength1 along the rod and strW/2
            // across. This centres the strut on the rod axis, puts the base's inner face on the
            // rod surface and lets the walls run back past the axis on both sides.
            Point3d start = this.Location + rNormal * (rodT / 2 + strT)+Direction*SecondaryLength1+nNormal.Negate()*(strW/2);
            
            //Strut
            Point3d loc1 = start + rNormal.Negate() * strD +nNormal*(strT*6)+ rNormal*(strT*6);
            Point3d loc2 = loc1 + nNormal.Negate() * strT;
            Point3d loc3 = loc1 + nNormal.Negate() * strT * 3;
            Point3d loc4 = loc1 + nNormal.Negate() * strT * 5;
            Point3d loc5 = loc4 + nNormal.Negate() * strT;


            // loc8 and loc9 are the base's inner corners, strT below the base. With the defaults,
            // the straight inner wall edge is strD - 7*strT = 0.28125 and the inner base span is
            // strW - 2*strT = 1.1875.
            Point3d loc8 = loc4 + rNormal * (strD - strT*7);
            Point3d loc9 = loc8+nNormal*(strW-strT*2) ;
            Point3d loc10 = loc9 + rNormal.Negate() * (strD - strT * 7);
            Point3d loc11 = loc10 + nNormal.Negate() * (strT*2);
            // loc10 to loc14 mirror loc1 to loc5 for the far wall, with the lip centred on loc11.
            // loc15 is the far wall's outer base corner, strW across from start.
            Point3d loc12 = loc10 + nNormal * strT;
            Point3d loc13 = loc10 + nNormal.Negate() * (strT * 5);
            Point3d loc14 = loc13 + nNormal * strT;
            Point3d loc15 = loc13 + rNormal.Negate() * (strT * 6) + nNormal * (strT * 6) + rNormal * strD;
           

            // Each lip is a half ring with inner radius 2*strT and outer radius 3*strT around one
            // centre, so the curl keeps the wall thickness strT (0.0625 and 0.09375 with the
            // defaults). The outer circles use the reversed normal, which reverses their winding.
            Circle hole = new Circle(loc3,Direction,strT*2);
            Circle hole2 = new Circle(loc3, Direction.Negate(), strT * 3);
            Circle hole3 = new Circle(loc11, Direction, strT * 2);
            Circle hole4 = new Circle(loc11, Direction.Negate(), strT * 3);

            Point3dCollection p1 = new Point3dCollection();
            p1.Add(loc2);
            p1.Add(loc4);
            // Splitting at two points on the circle gives two halves, and only index 0 is kept.
            // Which half that is follows the circle's winding and the split points. Those points
            // and normals must stay in step with the outline order below.
            DBObjectCollection c1Split = hole.GetSplitCurves(p1);
            Arc arc1 = (Arc)c1Split[0];

            Point3dCollection p2 = new Point3dCollection();
            p2.Add(loc5);
            p2.Add(loc1);
            DBObjectCollection c2Split = hole2.GetSplitCurves(p2);
            Arc arc2 = (Arc)c2Split[0];

            Point3dCollection p3 = new Point3dCollection();
            p3.Add(loc10);
            p3.Add(loc14);
            DBObjectCollection c3Split = hole3.GetSplitCurves(p3);
            Arc arc3 = (Arc)c3Split[0];

            Point3dCollection p4 = new Point3dCollection();
            p4.Add(loc13);
            p4.Add(loc12);
            DBObjectCollection c4Split = hole4.GetSplitCurves(p4);
            Arc arc4 = (Arc)c4Split[0];

            // These twelve curves must join end to end into one closed loop in this order. The
            // loop runs down the first wall's outer face, round the outer then inner curl and up
            // the inner face. It continues across the base, down the far inner face and round its
            // curl, then up the far outer face and along the base's outer face back to start.
            DBObjectCollection Crvs = new DBObjectCollection();
            Crvs.Add(new Line(start, arc2.StartPoint));
            Crvs.Add(arc2);
            Crvs.Add(new Line(arc2.EndPoint, arc1.StartPoint));
            Crvs.Add(arc1);
            Crvs.Add(new Line(arc1.EndPoint, loc8));
            Crvs.Add(new Line(loc8, loc9));
            Crvs.Add(new Line(loc9, arc3.StartPoint));
            Crvs.Add(arc3);
            Crvs.Add(new Line(arc3.EndPoint, arc4.StartPoint));
            Crvs.Add(arc4);
            Crvs.Add(new Line(arc4.EndPoint, loc15));
            Crvs.Add(new Line(loc15, start));

            // Only the first region built from the loop is used.
            Region reg = (Region)(Region.CreateFromCurves(Crvs)[0]);

            // The strut starts SecondaryLength1 along the rod and runs for Length minus both
            // secondary lengths. With Length 20 and the defaults, that is 10.
            Vector3d bd = Direction * (Length - (SecondaryLength1 + SecondaryLength2));

            Solid3d sol3d = new Solid3d();
            sol3d.CreateExtrudedSolid(reg, bd, new SweepOptions());

            // Merges the strut into the rod, so the caller gets back a single solid.
            rod.BooleanOperation(BooleanOperationType.BoolUnite, sol3d);
            // Frees the temporary circles, point lists, split results, arcs, region and strut
            // solid. The returned rod is left to the caller.
            hole.Dispose();
            hole2.Dispose();
            hole3.Dispose();
            hole4.Dispose();
            p1.Dispose();
            p2.Dispose();
            p3.Dispose();
            p4.Dispose();
            c1Split.Dispose();
            c2Split.Dispose();
            c3Split.Dispose();
            c4Split.Dispose();
            arc1.Dispose();
            arc2.Dispose();
            arc3.Dispose();
            arc4.Dispose();
            Crvs.Clear();
            Crvs.Dispose();
            reg.Dispose();
            sol3d.Dispose();
            return rod;
        }

        /// <summary>
        /// Repeats CreateSolid step for step, so the preview shape matches the final one. Any
        /// change to the geometry has to be made in both methods.
        /// </summary>
        public override Solid3d CreateSolidPreview()
        {
            double strW = Part3d.ConvertDim(StrutWidth);
            double strD = Part3d.ConvertDim(StrutDepth);
            double strT = Part3d.ConvertDim(StrutThickness);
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
            if (1==ExtensionAngle1)
            {
                nNormal = Normal.Negate();
                rNormal = rNormal.Negate();
            }
            Point3d start = this.Location + rNormal * (rodT / 2 + strT) + Direction * SecondaryLength1 + nNormal.Negate() * (strW / 2);

            //Strut
            Point3d loc1 = start + rNormal.Negate() * strD + nNormal * (strT * 6) + rNormal * (strT * 6);
            Point3d loc2 = loc1 + nNormal.Negate() * strT;
            Point3d loc3 = loc1 + nNormal.Negate() * strT * 3;
            Point3d loc4 = loc1 + nNormal.Negate() * strT * 5;
            Point3d loc5 = loc4 + nNormal.Negate() * strT;


            Point3d loc8 = loc4 + rNormal * (strD - strT * 7);
            Point3d loc9 = loc8 + nNormal * (strW - strT * 2);
            Point3d loc10 = loc9 + rNormal.Negate() * (strD - strT * 7);
            Point3d loc11 = loc10 + nNormal.Negate() * (strT * 2);
            Point3d loc12 = loc10 + nNormal * strT;
            Point3d loc13 = loc10 + nNormal.Negate() * (strT * 5);
            Point3d loc14 = loc13 + nNormal * strT;
            Point3d loc15 = loc13 + rNormal.Negate() * (strT * 6) + nNormal * (strT * 6) + rNormal * strD;


            Circle hole = new Circle(loc3, Direction, strT * 2);
            Circle hole2 = new Circle(loc3, Direction.Negate(), strT * 3);
            Circle hole3 = new Circle(loc11, Direction, strT * 2);
            Circle hole4 = new Circle(loc11, Direction.Negate(), strT * 3);

            Point3dCollection p1 = new Point3dCollection();
            p1.Add(loc2);
            p1.Add(loc4);
            DBObjectCollection c1Split = hole.GetSplitCurves(p1);
            Arc arc1 = (Arc)c1Split[0];

            Point3dCollection p2 = new Point3dCollection();
            p2.Add(loc5);
            p2.Add(loc1);
            DBObjectCollection c2Split = hole2.GetSplitCurves(p2);
            Arc arc2 = (Arc)c2Split[0];

            Point3dCollection p3 = new Point3dCollection();
            p3.Add(loc10);
            p3.Add(loc14);
            DBObjectCollection c3Split = hole3.GetSplitCurves(p3);
            Arc arc3 = (Arc)c3Split[0];

            Point3dCollection p4 = new Point3dCollection();
            p4.Add(loc13);
            p4.Add(loc12);
            DBObjectCollection c4Split = hole4.GetSplitCurves(p4);
            Arc arc4 = (Arc)c4Split[0];

            DBObjectCollection Crvs = new DBObjectCollection();
            Crvs.Add(new Line(start, arc2.StartPoint));
            Crvs.Add(arc2);
            Crvs.Add(new Line(arc2.EndPoint, arc1.StartPoint));
            Crvs.Add(arc1);
            Crvs.Add(new Line(arc1.EndPoint, loc8));
            Crvs.Add(new Line(loc8, loc9));
            Crvs.Add(new Line(loc9, arc3.StartPoint));
            Crvs.Add(arc3);
            Crvs.Add(new Line(arc3.EndPoint, arc4.StartPoint));
            Crvs.Add(arc4);
            Crvs.Add(new Line(arc4.EndPoint, loc15));
            Crvs.Add(new Line(loc15, start));

            Region reg = (Region)(Region.CreateFromCurves(Crvs)[0]);

            Vector3d bd = Direction * (Length - (SecondaryLength1 + SecondaryLength2));

            Solid3d sol3d = new Solid3d();
            sol3d.CreateExtrudedSolid(reg, bd, new SweepOptions());

            rod.BooleanOperation(BooleanOperationType.BoolUnite, sol3d);
            hole.Dispose();
            hole2.Dispose();
            hole3.Dispose();
            hole4.Dispose();
            p1.Dispose();
            p2.Dispose();
            p3.Dispose();
            p4.Dispose();
            c1Split.Dispose();
            c2Split.Dispose();
            c3Split.Dispose();
            c4Split.Dispose();
            arc1.Dispose();
            arc2.Dispose();
            arc3.Dispose();
            arc4.Dispose();
            Crvs.Clear();
            Crvs.Dispose();
            reg.Dispose();
            sol3d.Dispose();
            return rod;
        }
    }
}

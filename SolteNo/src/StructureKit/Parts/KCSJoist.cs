/*
 * Builds a detailed joist solid from these pieces: paired angle top chords, angle seats at both
 * ends, angle bottom chords, a round bar web that zigzags between the chords, and rods tying the
 * web ends to the seats. Each piece is a six-point profile extruded along Direction into the
 * scratch solid cutsolid, which is then united into the result. The same cutsolid is reused for
 * every piece. Every size passes through ConvertDim before any point is placed relative to
 * Location, Normal and right.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SolteNo.StructureKit.Parts
{
    public class KCSJoist : Joist
    {
        // Thickness is the additional width added on each side
        public KCSJoist()
        {
            // These keys already exist, added by the Joist constructor that runs first, so the
            // properties only overwrite them.
            BearingDepth1 = 2.5;
            BearingDepth2 = 2.5;

            BearingLength1 = 4;
            BearingLength2 = 4;

            Thickness = 0.25;
            Width = (1.25 + Thickness) * 2;
        }

        public override Solid3d CreateSolid()
        {
            var w = ConvertDim(Width);
            var d = ConvertDim(Depth);
            var t = ConvertDim(Thickness);

            // Only the first bearing's depth and length are read, and both ends are built from
            // them.
            var bd = ConvertDim(BearingDepth1);
            var bl = ConvertDim(BearingLength1);

            var solid = new Solid3d();
            var cutsolid = new Solid3d();

            var pts = new Point3dCollection(); 
            Polyline3d plm;
            var right = Normal.RotateBy(-System.Math.PI / 2, Direction);

            // L part

            double remain = (w - t) / 2;

            // remain is each angle's leg length; for w = 3 and t = 0.25 it is 1.375. The outline
            // starts t off the centre line, runs out remain, drops t, and comes back to 2t off
            // centre. It then runs down the inner leg to depth remain, leaving a 2t gap between
            // the paired angles.
            var pt = Location + (right * t);
            var pt2 = pt + right * remain;
            var pt3 = pt2 + Normal.Negate() * t;
            var pt4 = pt3 + (right.Negate() * (remain - t));
            var pt5 = pt + Normal.Negate() * remain;
            var pt6 = pt5 + (right * t);

            // pt6 is added before pt5 so the outline walks round the L without crossing itself.
            pts.Add(pt);
            pts.Add(pt2);
            pts.Add(pt3);
            pts.Add(pt4);
            pts.Add(pt6);
            pts.Add(pt5);

            plm = new Polyline3d(Poly3dType.SimplePoly, pts, true);

            // The first angle is extruded straight into solid, giving the later pieces something
            // to unite with.
            solid.CreateExtrudedSolid(plm, Direction * Length, new SweepOptions());

            plm.Dispose();

            // mirrored L part

            pt = Location + (right.Negate() * t);
            // Mirror of the first angle, built along -right.
            pt2 = pt + right.Negate() * remain;
            pt3 = pt2 + Normal.Negate() * t;
            pt4 = pt3 + (right * (remain - t));
            pt5 = pt + Normal.Negate() * remain;
            pt6 = pt5 + (right.Negate() * t);

            pts.Clear();

            pts.Add(pt);
            pts.Add(pt2);
            pts.Add(pt3);
            pts.Add(pt4);
            pts.Add(pt6);
            pts.Add(pt5);

            plm = new Polyline3d(Poly3dType.SimplePoly, pts, true);

            cutsolid.CreateExtrudedSolid(plm, Direction * Length, new SweepOptions());

            solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);
            plm.Dispose();

            // L joist bearing
            pt = Location + (right * t);
            // The seat profile is the L turned over. Its flat leg lies at depth bd and its upright
            // leg climbs to depth remain, where the top chord's inner leg ends.
            pt = pt + Normal.Negate() * bd;
            pt2 = pt + right * remain;
            pt3 = pt2 + Normal * t;
            pt4 = pt3 + (right.Negate() * (remain - t));
            pt5 = pt + Normal * (bd - remain);
            pt6 = pt5 + (right * t);

            pts.Clear();

            pts.Add(pt);
            pts.Add(pt2);
            pts.Add(pt3);
            pts.Add(pt4);
            pts.Add(pt6);
            pts.Add(pt5);

            plm = new Polyline3d(Poly3dType.SimplePoly, pts, true);

            // Seats are extruded only bl along Direction, starting at Location.
            cutsolid.CreateExtrudedSolid(plm, Direction * bl, new SweepOptions());

            solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);

            // L joist bearing 2
            var matrix = new Matrix3d();
            // Shifting the same profile Length - bl forward forms the far seat; with Length 240
            // and bl 4 it spans 236 to 240. matrix is kept for the mirrored seat below.
            matrix = Matrix3d.Displacement(Direction * (Length - bl));
            plm.TransformBy(matrix);

            cutsolid.CreateExtrudedSolid(plm, Direction * bl, new SweepOptions());

            solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);
            plm.Dispose();

            // J piece

            pt = Location + (right.Negate() * t);
            pt = pt + Normal.Negate() * bd;
            pt2 = pt + right.Negate() * remain;
            pt3 = pt2 + Normal * t;
            pt4 = pt3 + (right * (remain - t));
            pt5 = pt + Normal * (bd - remain);
            pt6 = pt5 + (right.Negate() * t);

            pts.Clear();

            pts.Add(pt);
            pts.Add(pt2);
            pts.Add(pt3);
            pts.Add(pt4);
            pts.Add(pt6);
            pts.Add(pt5);

            plm = new Polyline3d(Poly3dType.SimplePoly, pts, true);

            cutsolid.CreateExtrudedSolid(plm, Direction * bl, new SweepOptions());

            solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);

            // J joist bearing 2
            plm.TransformBy(matrix);

            // plm still holds the mirrored seat profile, so the kept matrix moves it to the far
            // end.
            cutsolid.CreateExtrudedSolid(plm, Direction * bl, new SweepOptions());

            solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);
            plm.Dispose();

            // bottom L part
            pt = Location + (right * t);
            // Bottom chords are inset d from each end. For Length 240 and d 12 they run 216, from
            // 12 to 228.
            var span = Length - d * 2;
            pt = pt + Direction * d;
            // The bottom angle's flat leg sits at depth d, and its upright leg rises remain toward
            // the top.
            pt = pt + Normal.Negate() * d;
            pt2 = pt + right * remain;
            pt3 = pt2 + Normal * t;
            pt4 = pt3 + (right.Negate() * (remain - t));
            pt5 = pt + Normal * remain;
            pt6 = pt5 + (right * t);

            pts.Clear();

            pts.Add(pt);
            pts.Add(pt2);
            pts.Add(pt3);
            pts.Add(pt4);
            pts.Add(pt6);
            pts.Add(pt5);

            plm = new Polyline3d(Poly3dType.SimplePoly, pts, true);

            cutsolid.CreateExtrudedSolid(plm, Direction * span, new SweepOptions());

            solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);
            plm.Dispose();

            // bottom mirrored L part
            pt = Location + (right.Negate() * t);
            pt = pt + Direction * d;
            pt = pt + Normal.Negate() * d;
            pt2 = pt + right.Negate() * remain;
            pt3 = pt2 + Normal * t;
            pt4 = pt3 + (right * (remain - t));
            pt5 = pt + Normal * remain;
            pt6 = pt5 + (right.Negate() * t);

            pts.Clear();

            pts.Add(pt);
            pts.Add(pt2);
            pts.Add(pt3);
            pts.Add(pt4);
            pts.Add(pt6);
            pts.Add(pt5);

            plm = new Polyline3d(Poly3dType.SimplePoly, pts, true);

            cutsolid.CreateExtrudedSolid(plm, Direction * span, new SweepOptions());

            solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);
            plm.Dispose();

            // J-bolt

            // calculate number of bolts

            // remaining length
            var rem = d - (t * 2);

            // number of bolts
            var bc = System.Math.Max(1, (int)(span / (rem * 2)));

            // remaining distance over 1/2 in
            var rem_space = Length - ((bc - 1) * ((rem * 2)));

            // Bolts are spaced 2 * rem apart, and rem_space centres the run. For d 12, t 0.25 and
            // Length 240: rem is 11.5, bc is (int)(216 / 23) = 9, and rem_space is 240 - 8 * 23 =
            // 56. That puts the first bolt 28 along and the last at 212, leaving 28 at each end.
            var bolt = Location;
            bolt = bolt + Direction * (rem_space / 2);
            // Bolt points sit t below the top, so each web low point, rem further down, lies at
            // depth d - t.
            bolt = bolt + Normal.Negate() * t;

            pt2 = bolt + (Normal.Negate() * rem);

            // The start rod runs from the first seat, bl along and bd down, to the first web low
            // point.
            pt = Location + (Direction * bl);
            pt = pt + Normal.Negate() * bd;

            // start bolt
            DrawRod(pt, pt2, t * 2, cutsolid);
            solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);

            pts.Clear();

            // web
            pt = bolt + Direction.Negate() * rem;
            // The web path starts rem before the first bolt, at the bolt's height.
            pts.Add(pt);

            // Each pass adds a low point under the bolt and a high point rem past it. The path
            // therefore zigzags and holds 1 + 2 * bc points.
            for (int i=0; i<bc; i++)
            {
                pt = bolt + (Normal.Negate() * rem);
                pt3 = bolt + Direction * rem;

                pts.Add(pt);
                pts.Add(pt3);

                bolt = bolt + (Direction * rem * 2);
            }

            // The path is left open for the sweep. The bar radius is t, so its diameter matches
            // the rods' 2t.
            plm = new Polyline3d(Poly3dType.SimplePoly, pts, false);
            var ssopt = new SweepOptionsBuilder();
            ssopt.Align = SweepOptionsAlignOption.AlignSweepEntityToPath;
            ssopt.BasePoint = plm.StartPoint;
            ssopt.Bank = true;

            // The circle is placed at the path start facing the first segment; bc is at least
            // one, so pts holds at least three points here.
            var dir = pts[0].GetVectorTo(pts[1]);
            var cir = new Circle(pts[0], dir, t);

            // If the sweep or the union throws, the web is left out and the method carries on to
            // the end rod.
            try
            {
                cutsolid.CreateSweptSolid(cir, plm, ssopt.ToSweepOptions());
                solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);
            }
            catch (System.Exception e)
            {

            }

            cir.Dispose();

            // end bolt
            bolt = bolt + (Direction.Negate() * rem * 2);
            // After the loop, bolt is one pitch past the last bolt, so stepping back 2 * rem lands
            // on the last low point.
            pt = bolt + (Normal.Negate() * rem);

            // The end rod goes from the far seat, Length - bl along and bd down, to that low
            // point.
            pt2 = Location + (Direction * (Length - bl));
            pt2 = pt2 + (Normal.Negate() * bd);

            DrawRod(pt2, pt, t * 2, cutsolid);
            solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);

            plm.Dispose();

            cutsolid.Dispose();

            pts.Dispose();

            return solid;
        }

        /// <summary>
        /// Writes a cylinder into the given solid. A circle centred on pt1 and facing pt2 is
        /// extruded along the full vector to pt2, with the diameter halved for the radius.
        /// </summary>
        protected void DrawRod(Point3d pt1, Point3d pt2, double diameter, Solid3d solid)
        {
            var dir = pt1.GetVectorTo(pt2);

            var c = new Circle(pt1, dir, diameter / 2);
            solid.CreateExtrudedSolid(c, dir, new SweepOptions());

            c.Dispose();
        }
    }
}

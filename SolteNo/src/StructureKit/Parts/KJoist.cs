/*
 * Builds a trussed joist solid as a chain of extrusions: paired angle top chords over the full
 * length, and angle seats bl long at both ends. It also adds bottom angle chords inset by the
 * depth at each end, a round bar web swept in a zigzag between top and bottom, and rods linking
 * the seats to the web ends. After each piece is united into the result, the scratch solid is
 * disposed and replaced, so every piece starts from an empty Solid3d. Dimensions go through
 * ConvertDim before any point is placed.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SolteNo.StructureKit.Parts
{
    public class KJoist : Joist
    {
        // Thickness is the additional width added on each side
        public KJoist()
        {
            // Reassigns the Dims entries already created by the Joist constructor, using the same
            // values as its defaults.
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

            // Both seats are sized from the first bearing's depth and length.
            var bd = ConvertDim(BearingDepth1);
            var bl = ConvertDim(BearingLength1);

            var solid = new Solid3d();
            var cutsolid = new Solid3d();

            var pts = new Point3dCollection();
            Polyline3d plm;
            // right crosses the joist at right angles to both Normal and Direction. Every profile
            // below is laid out from Location along right and -Normal.
            var right = Normal.RotateBy(-System.Math.PI / 2, Direction);

            // L part

            double remain = (w - t) / 2;

            // One top angle: it starts t off centre, goes out remain along right, drops t, returns
            // to 2t off centre, then runs down the inner leg to depth remain. With w = 3 and t =
            // 0.25 both legs are 1.375 long.
            var pt = Location + (right * t);
            var pt2 = pt + right * remain;
            var pt3 = pt2 + Normal.Negate() * t;
            var pt4 = pt3 + (right.Negate() * (remain - t));
            var pt5 = pt + Normal.Negate() * remain;
            var pt6 = pt5 + (right * t);

            pts.Add(pt);
            pts.Add(pt2);
            pts.Add(pt3);
            pts.Add(pt4);
            pts.Add(pt6);
            pts.Add(pt5);

            plm = new Polyline3d(Poly3dType.SimplePoly, pts, true);

            bool pl = plm.IsPlanar;

            // The first piece goes straight into solid; each later piece is built in cutsolid and
            // united.
            solid.CreateExtrudedSolid(plm, Direction * Length, new SweepOptions());

            plm.Dispose();

            // mirrored L part

            pt = Location + (right.Negate() * t);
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

            pl = plm.IsPlanar;

            cutsolid.CreateExtrudedSolid(plm, Direction * Length, new SweepOptions());

            // After each union cutsolid is disposed and replaced with a new Solid3d, so the next
            // extrusion starts empty.
            solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);
            cutsolid.Dispose();
            cutsolid = new Solid3d();

            plm.Dispose();

            // L joist bearing
            pt = Location + (right * t);
            // The start seat is an upturned angle: its flat leg lies at depth bd and its inner leg
            // rises to depth remain. With bd 2.5 and remain 1.375 the upright leg is 1.125 tall.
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
            pl = plm.IsPlanar;

            cutsolid.CreateExtrudedSolid(plm, Direction * bl, new SweepOptions());

            solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);
            cutsolid.Dispose();
            cutsolid = new Solid3d();

            // L joist bearing 2
            var matrix = new Matrix3d();
            // Displacing by Length - bl moves the start-seat profile so the second seat ends flush
            // with the far end of the joist.
            matrix = Matrix3d.Displacement(Direction * (Length - bl));
            plm.TransformBy(matrix);

            pl = plm.IsPlanar;

            cutsolid.CreateExtrudedSolid(plm, Direction * bl, new SweepOptions());

            solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);
            cutsolid.Dispose();
            cutsolid = new Solid3d();

            plm.Dispose();

            // J piece

            pt = Location + (right.Negate() * t);
            // Mirror image of the start seat on the -right side.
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

            pl = plm.IsPlanar;

            cutsolid.CreateExtrudedSolid(plm, Direction * bl, new SweepOptions());

            solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);
            cutsolid.Dispose();
            cutsolid = new Solid3d();

            // J joist bearing 2
            plm.TransformBy(matrix);

            pl = plm.IsPlanar;

            // The translated profile reuses matrix, giving the mirrored seat at the far end.
            cutsolid.CreateExtrudedSolid(plm, Direction * bl, new SweepOptions());

            solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);
            cutsolid.Dispose();
            cutsolid = new Solid3d();
            plm.Dispose();

            // bottom L part
            pt = Location + (right * t);
            // span is the bottom chord length once d is trimmed from each end. For Length 100 and
            // d 10 the chords run 80, from 10 to 90.
            var span = Length - d * 2;
            pt = pt + Direction * d;
            // The bottom angle's flat leg lies at depth d, and its upright leg rises remain toward
            // the top chord.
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

            pl = plm.IsPlanar;

            cutsolid.CreateExtrudedSolid(plm, Direction * span, new SweepOptions());

            solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);
            cutsolid.Dispose();
            cutsolid = new Solid3d();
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

            pl = plm.IsPlanar;

            cutsolid.CreateExtrudedSolid(plm, Direction * span, new SweepOptions());

            solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);
            cutsolid.Dispose();
            cutsolid = new Solid3d();
            plm.Dispose();

            // J-bolt

            // calculate number of bolts

            // remaining length
            var rem = d - (t * 2);

            // number of bolts
            var bc = System.Math.Max(1, (int)(span / (rem * 2)));

            // remaining distance over 1/2 in
            var rem_space = Length - ((bc - 1) * ((rem * 2)));

            // Spacing example for d 10, t 0.5 and Length 100: rem is 9 and the pitch is 18, span
            // is 80, and bc is (int)(80 / 18) = 4. rem_space is 100 - 3 * 18 = 46, which places
            // bolts at 23, 41, 59 and 77, with 23 to each end.
            var bolt = Location;
            bolt = bolt + Direction * (rem_space / 2);
            bolt = bolt + Normal.Negate() * t;

            // pt2 is the first web low point, rem below the bolt, at depth t + rem = d - t.
            pt2 = bolt + (Normal.Negate() * rem);

            // The start rod goes from the first seat, bl along and bd down, to that low point,
            // with diameter 2t.
            pt = Location + (Direction * bl);
            pt = pt + Normal.Negate() * bd;

            // start bolt
            DrawRod(pt, pt2, t * 2, cutsolid);
            solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);
            cutsolid.Dispose();
            cutsolid = new Solid3d();

            pts.Clear();

            // web
            pt = bolt + Direction.Negate() * rem;
            // The path begins rem before the first bolt, at the bolt's height.
            pts.Add(pt);

            // For bc = 4 the path has 9 points: one lead-in high point, then a low and high pair
            // per bolt, with each pair 2 * rem further on.
            for (int i = 0; i < bc; i++)
            {
                pt = bolt + (Normal.Negate() * rem);
                pt3 = bolt + Direction * rem;

                pts.Add(pt);
                pts.Add(pt3);

                bolt = bolt + (Direction * rem * 2);
            }

            plm = new Polyline3d(Poly3dType.SimplePoly, pts, false);
            var ssopt = new SweepOptionsBuilder();
            ssopt.Align = SweepOptionsAlignOption.AlignSweepEntityToPath;
            // The circle is swept from the path start, aligned to the path and banked through each
            // turn of the zigzag.
            ssopt.BasePoint = plm.StartPoint;
            ssopt.Bank = true;

            // bc is at least one, so pts holds at least three points here.
            var dir = pts[0].GetVectorTo(pts[1]);
            var cir = new Circle(pts[0], dir, t);
           
            // A failed sweep or union leaves the web out, but the end rod is still added.
            try
            {
                cutsolid.CreateSweptSolid(cir, plm, ssopt.ToSweepOptions());
                solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);
                cutsolid.Dispose();
                cutsolid = new Solid3d();
            }
            catch (System.Exception e)
            {

            }

            cir.Dispose();

            // end bolt
            bolt = bolt + (Direction.Negate() * rem * 2);
            // The loop left bolt one pitch past the last bolt, so it is stepped back before its
            // low point is taken.
            pt = bolt + (Normal.Negate() * rem);

            // The far seat point sits Length - bl along and bd down.
            pt2 = Location + (Direction * (Length - bl));
            pt2 = pt2 + (Normal.Negate() * bd);

            DrawRod(pt2, pt, t * 2, cutsolid);
            // A failed union here drops only the end rod; the solid built so far is still
            // returned.
            try
            {
                solid.BooleanOperation(BooleanOperationType.BoolUnite, cutsolid);
            }
            catch (System.Exception e)
            {

            }

            plm.Dispose();

            cutsolid.Dispose();

            pts.Dispose();

            // The scratch solid, path and point list are disposed above, and solid passes to the
            // caller.
            return solid;
        }

        /// <summary>
        /// Extrudes a circle centred on pt1 and facing pt2 along the vector to pt2. This gives a
        /// cylinder of the given diameter between the two points, written into solid.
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

/*
 * Builds a steel joist solid from two back-to-back L-shaped top chords, angle bearing seats at
 * both ends, a shorter bottom chord pair, vertical rods, two end diagonals and a swept zigzag web.
 * CreateSolid converts the section sizes with ConvertDim. It then builds each piece and unites it
 * into one accumulating solid, newJoist. Every chord or seat is a six-point L profile drawn in the
 * plane across Direction and extruded along Direction. The second side of each chord or seat is a
 * mirror copy made by negating the sideways axis. DrawRod supplies the round members as extruded
 * circles.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace SolteNo.StructureKit.Parts
{
    public class LHJoist : Joist
    {
        /// <summary>
        /// Defaults are a bearing depth of 5, a bearing length of 6 at both ends and a leg
        /// thickness of 0.5.
        /// </summary>
        public LHJoist()
        {
            BearingDepth1 = 5.0;
            BearingDepth2 = 5.0;
            BearingLength1 = 6;
            BearingLength2 = 6;
            Thickness = 0.5;

            // Width is derived from Thickness: (2.5 + 0.5) * 2 = 6. CreateSolid turns this into an
            // angle leg of (6 - 0.5) / 2 = 2.75.
            Width = (2.5 + Thickness) * 2;
        }

        public override Solid3d CreateSolid()
        {
            // Only the section and bearing sizes pass through ConvertDim; Length, used for the
            // extrusions, is taken as stored.
            double width = ConvertDim(Width);
            double depth = ConvertDim(Depth);
            double thickness = ConvertDim(Thickness);
            double brgDepth1 = ConvertDim(BearingDepth1);
            double brgLength1 = ConvertDim(BearingLength1);

            Solid3d newJoist = new Solid3d();
            Solid3d tempJoist = new Solid3d();
            Point3dCollection pts = new Point3dCollection();
            Polyline3d pl;
            // widdir is Normal turned -90° about Direction, so it is square to both and points
            // sideways. Positive widdir builds the left angle, and negated widdir mirrors it for
            // the right.
            Vector3d widdir = Normal.RotateBy(-Math.PI / 2, Direction);

            //Left side
            double halfTopFlangeWidth = (width - thickness) / 2;

            // The L profile starts thickness off the centreline. The flange runs
            // halfTopFlangeWidth out along widdir, drops thickness and returns to the leg, and the
            // leg reaches halfTopFlangeWidth below Location. With width 6 and thickness 0.5, both
            // legs are 2.75 long.
            Point3d ptLeftWebTopTop = Location + widdir * thickness;
            Point3d ptLeftWebTop = ptLeftWebTopTop + widdir * halfTopFlangeWidth;
            Point3d ptLeftWebBottom = ptLeftWebTop + Normal.Negate() * thickness;
            Point3d ptLeftWebBottomInside = ptLeftWebBottom + widdir.Negate() * (halfTopFlangeWidth - thickness);
            Point3d ptLeftWebInside = ptLeftWebTopTop + (Normal.Negate() * halfTopFlangeWidth);
            Point3d ptLeftWebInner = ptLeftWebInside + widdir * thickness;

            // The points go in order around the outline, so the closed Polyline3d traces the L
            // without crossing itself.
            pts.Add(ptLeftWebTopTop);
            pts.Add(ptLeftWebTop);
            pts.Add(ptLeftWebBottom);
            pts.Add(ptLeftWebBottomInside);
            pts.Add(ptLeftWebInner);
            pts.Add(ptLeftWebInside);

            pl = new Polyline3d(Poly3dType.SimplePoly, pts, true);

            // The first angle is extruded straight into newJoist, which then collects every later
            // union.
            newJoist.CreateExtrudedSolid(pl, Direction * Length, new SweepOptions());
            pl.Dispose();

            //Right side
            ptLeftWebTopTop = Location + widdir.Negate() * thickness;
            // This is the same profile with every widdir term negated, giving the mirror-image
            // angle on the other side of the centreline.
            ptLeftWebTop = ptLeftWebTopTop + widdir.Negate() * halfTopFlangeWidth;
            ptLeftWebBottom = ptLeftWebTop + Normal.Negate() * thickness;
            ptLeftWebBottomInside = ptLeftWebBottom + widdir * (halfTopFlangeWidth - thickness);
            ptLeftWebInside = ptLeftWebTopTop + (Normal.Negate() * halfTopFlangeWidth);
            ptLeftWebInner = ptLeftWebInside + widdir.Negate() * thickness;

            pts.Clear();
            pts.Add(ptLeftWebTopTop);
            pts.Add(ptLeftWebTop);
            pts.Add(ptLeftWebBottom);
            pts.Add(ptLeftWebBottomInside);
            pts.Add(ptLeftWebInner);
            pts.Add(ptLeftWebInside);

            pl = new Polyline3d(Poly3dType.SimplePoly, pts, true);
            // From here on, each piece is built into the scratch solid tempJoist and then united
            // into newJoist.
            tempJoist.CreateExtrudedSolid(pl, Direction * Length, new SweepOptions());
            newJoist.BooleanOperation(BooleanOperationType.BoolUnite, tempJoist);
            pl.Dispose();


            //Left bearing plate
            ptLeftWebTopTop = Location + widdir * thickness;
            // For the bearing seat, the flange is lowered to brgDepth1 below Location and the leg
            // points up along Normal. The leg ends halfTopFlangeWidth below Location, where the
            // top chord's leg stops. With defaults of 5 and 2.75, the seat spans depths 2.75 to 5.
            ptLeftWebTopTop += Normal.Negate() * brgDepth1;
            ptLeftWebTop = ptLeftWebTopTop + widdir * halfTopFlangeWidth;
            ptLeftWebBottom = ptLeftWebTop + Normal * thickness;
            ptLeftWebBottomInside = ptLeftWebBottom + widdir.Negate() * (halfTopFlangeWidth - thickness);
            ptLeftWebInside = ptLeftWebTopTop + (Normal * (brgDepth1 - halfTopFlangeWidth));
            ptLeftWebInner = ptLeftWebInside + widdir * thickness;

            pts.Clear();
            pts.Add(ptLeftWebTopTop);
            pts.Add(ptLeftWebTop);
            pts.Add(ptLeftWebBottom);
            pts.Add(ptLeftWebBottomInside);
            pts.Add(ptLeftWebInner);
            pts.Add(ptLeftWebInside);

            pl = new Polyline3d(Poly3dType.SimplePoly, pts, true);
            // The seat is extruded only brgLength1 along Direction, so it covers just the start of
            // the joist.
            tempJoist.CreateExtrudedSolid(pl, Direction * brgLength1, new SweepOptions());
            newJoist.BooleanOperation(BooleanOperationType.BoolUnite, tempJoist);

            Matrix3d m1;
            m1 = new Matrix3d();
            // m1 shifts the same profile by Length - brgLength1 so that its brgLength1 extrusion
            // ends flush with the far end. The right seat below reuses m1.
            m1 = Matrix3d.Displacement(Direction * (Length - brgLength1));
            pl.TransformBy(m1);
            tempJoist.CreateExtrudedSolid(pl, Direction * brgLength1, new SweepOptions());
            newJoist.BooleanOperation(BooleanOperationType.BoolUnite, tempJoist);
            pl.Dispose();

            //Right bearing plate
            ptLeftWebTopTop = Location + widdir.Negate() * thickness;
            // This mirrors the left seat; it is extruded at the start, then moved by m1 and
            // extruded again for the far end.
            ptLeftWebTopTop += Normal.Negate() * brgDepth1;
            ptLeftWebTop = ptLeftWebTopTop + widdir.Negate() * halfTopFlangeWidth;
            ptLeftWebBottom = ptLeftWebTop + Normal * thickness;
            ptLeftWebBottomInside = ptLeftWebBottom + widdir * (halfTopFlangeWidth - thickness);
            ptLeftWebInside = ptLeftWebTopTop + (Normal * (brgDepth1 - halfTopFlangeWidth));
            ptLeftWebInner = ptLeftWebInside + widdir.Negate() * thickness;

            pts.Clear();
            pts.Add(ptLeftWebTopTop);
            pts.Add(ptLeftWebTop);
            pts.Add(ptLeftWebBottom);
            pts.Add(ptLeftWebBottomInside);
            pts.Add(ptLeftWebInner);
            pts.Add(ptLeftWebInside);

            pl = new Polyline3d(Poly3dType.SimplePoly, pts, true);
            tempJoist.CreateExtrudedSolid(pl, Direction * brgLength1, new SweepOptions());
            newJoist.BooleanOperation(BooleanOperationType.BoolUnite, tempJoist);
            pl.TransformBy(m1);
            tempJoist.CreateExtrudedSolid(pl, Direction * brgLength1, new SweepOptions());
            newJoist.BooleanOperation(BooleanOperationType.BoolUnite, tempJoist);
            pl.Dispose();

            //Bottom plate
            double bottomChordLength = Length - depth * 2;
            // The bottom chord angles have their flange at depth below Location with the leg
            // pointing up halfTopFlangeWidth. They start depth along Direction and are extruded
            // Length - 2 * depth, so with Length 240 and depth 24 the chord runs from 24 to 216.
            ptLeftWebTopTop = Location + widdir * thickness;
            ptLeftWebTopTop += Direction * depth;
            ptLeftWebTopTop += Normal.Negate() * depth;
            ptLeftWebTop = ptLeftWebTopTop + widdir * halfTopFlangeWidth;
            ptLeftWebBottom = ptLeftWebTop + Normal * thickness;
            ptLeftWebBottomInside = ptLeftWebBottom + widdir.Negate() * (halfTopFlangeWidth - thickness);
            ptLeftWebInside = ptLeftWebTopTop + (Normal * halfTopFlangeWidth);
            ptLeftWebInner = ptLeftWebInside + widdir * thickness;

            pts.Clear();
            pts.Add(ptLeftWebTopTop);
            pts.Add(ptLeftWebTop);
            pts.Add(ptLeftWebBottom);
            pts.Add(ptLeftWebBottomInside);
            pts.Add(ptLeftWebInner);
            pts.Add(ptLeftWebInside);

            pl = new Polyline3d(Poly3dType.SimplePoly, pts, true);
            tempJoist.CreateExtrudedSolid(pl, Direction * bottomChordLength, new SweepOptions());
            newJoist.BooleanOperation(BooleanOperationType.BoolUnite, tempJoist);
            pl.Dispose();

            // This is the mirrored bottom-chord angle for the other side.
            ptLeftWebTopTop = Location + widdir.Negate() * thickness;
            ptLeftWebTopTop += Direction * depth;
            ptLeftWebTopTop += Normal.Negate() * depth;
            ptLeftWebTop = ptLeftWebTopTop + widdir.Negate() * halfTopFlangeWidth;
            ptLeftWebBottom = ptLeftWebTop + Normal * thickness;
            ptLeftWebBottomInside = ptLeftWebBottom + widdir * (halfTopFlangeWidth - thickness);
            ptLeftWebInside = ptLeftWebTopTop + (Normal * halfTopFlangeWidth);
            ptLeftWebInner = ptLeftWebInside + widdir.Negate() * thickness;

            pts.Clear();
            pts.Add(ptLeftWebTopTop);
            pts.Add(ptLeftWebTop);
            pts.Add(ptLeftWebBottom);
            pts.Add(ptLeftWebBottomInside);
            pts.Add(ptLeftWebInner);
            pts.Add(ptLeftWebInside);

            pl = new Polyline3d(Poly3dType.SimplePoly, pts, true);
            tempJoist.CreateExtrudedSolid(pl, Direction * bottomChordLength, new SweepOptions());
            newJoist.BooleanOperation(BooleanOperationType.BoolUnite, tempJoist);
            pl.Dispose();


            //Add some cross members
            double webDepth = depth - (thickness * 2);
            // One vertical per 2 * webDepth of bottom chord, truncated; with bottomChordLength 192
            // and webDepth 22 this is (int)(192 / 44) = 4. A non-positive result skips the loop.
            int crossMemberCount = (int)(bottomChordLength / (webDepth * 2));
            // offset centres the verticals, which are 2 * webDepth apart. With Length 240, 4
            // verticals and webDepth 22, the first vertical sits at (240 - 3 * 44) / 2 = 54.
            double offset = (Length - ((crossMemberCount - 1) * (webDepth * 2))) / 2;
            Point3d loc = Location;
            loc += Direction * offset;
            // Web points start thickness below Location, under the top flange. pt2 is webDepth
            // lower, at depth - thickness, which is the top face of the bottom chord flange.
            loc += Normal.Negate() * thickness;
            Point3d pt2 = loc + Normal.Negate() * webDepth;

            // The start-end diagonal runs from the bearing point (brgLength1 along, brgDepth1
            // down) to the foot of the first vertical.
            Point3d pt1 = Location + Direction * brgLength1;
            pt1 += Normal.Negate() * brgDepth1;
            DrawRod(pt1, pt2, thickness * 2, tempJoist);
            newJoist.BooleanOperation(BooleanOperationType.BoolUnite, tempJoist);
            pts.Clear();
            // The zigzag path begins at top level, one webDepth before the first vertical.
            pt1 = loc + Direction.Negate() * webDepth;
            pts.Add(pt1);

            // Each pass draws the current vertical and adds its foot plus a top point webDepth
            // beyond it, so the path alternates between bottom and top. loc then steps 2 *
            // webDepth to the next vertical.
            for (int i = 0; i < crossMemberCount; i++)
            {
                pt1 = loc + Normal.Negate() * webDepth;
                pt2 = loc + Direction * webDepth;
                pts.Add(pt1);
                pts.Add(pt2);

                Point3d pt3 = loc;
                Point3d pt4 = loc + Normal.Negate() * webDepth;
                DrawRod(pt3, pt4, thickness * 2, tempJoist);
                newJoist.BooleanOperation(BooleanOperationType.BoolUnite, tempJoist);
                loc += Direction * webDepth * 2;
            }
            // This open polyline through the zigzag points is the sweep path.
            pl = new Polyline3d(Poly3dType.SimplePoly, pts, false);

            // With no verticals, pts holds only the start point and the sweep is skipped.
            if (pts.Count > 1)
            {
                // The circle is aligned and banked along the path so it stays square to each
                // segment. Its radius of thickness matches the rods' diameter of thickness * 2.
                SweepOptionsBuilder tube_sob = new SweepOptionsBuilder();
                tube_sob.Align = SweepOptionsAlignOption.AlignSweepEntityToPath;
                tube_sob.BasePoint = pl.StartPoint;
                tube_sob.Bank = true;
                Vector3d dir = pts[0].GetVectorTo(pts[1]);

                Circle c = new Circle(pts[0], dir, thickness);
                // If the sweep throws, the zigzag is left out and the joist is still returned with
                // its other members.
                try
                {
                    tempJoist.CreateSweptSolid(c, pl, tube_sob.ToSweepOptions());
                    newJoist.BooleanOperation(BooleanOperationType.BoolUnite, tempJoist);
                }
                catch (Exception)
                {
                }
                c.Dispose();
            }

            // After the loop, loc sits one step past the last vertical; stepping back puts pt2 at
            // that vertical's foot for the far-end diagonal.
            loc += Direction.Negate() * webDepth * 2;
            pt2 = loc + Normal.Negate() * webDepth;
            pt1 = Location + Direction * (Length - brgLength1);
            pt1 += Normal.Negate() * brgDepth1;
            DrawRod(pt1, pt2, thickness * 2, tempJoist);
            newJoist.BooleanOperation(BooleanOperationType.BoolUnite, tempJoist);


            // Only the scratch objects are disposed; newJoist is handed to the caller.
            pl.Dispose();
            tempJoist.Dispose();
            pts.Dispose();

            return newJoist;
        }

        /// <summary>
        /// Makes a cylinder of the given diameter from pt1 to pt2. The circle's normal and the
        /// extrusion both use the pt1-to-pt2 vector, so the rod's length and direction match the
        /// two points. The result is written into solid, and callers do the union themselves.
        /// </summary>
        protected void DrawRod(Point3d pt1, Point3d pt2, double diameter, Solid3d solid)
        {
            Vector3d tubeDirection = pt1.GetVectorTo(pt2);
            Circle pipeSection = new Circle(pt1, tubeDirection, diameter / 2);
            solid.CreateExtrudedSolid(pipeSection, tubeDirection, new SweepOptions());
            pipeSection.Dispose();
        }
    }
}

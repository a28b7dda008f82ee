/*
 * Models a joist part whose bearing dimensions are stored in the shared Dims table and exposed as
 * typed properties. Each bearing-elevation setter moves one end of the member vertically and keeps
 * the other end fixed. It then recomputes Length, Direction and Normal from the two ends.
 * CreateSolidPreview extrudes a plain rectangle, the joist's width by its depth, along its whole
 * length; the derived joists override CreateSolid to build the detailed shape.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SolteNo.StructureKit.Parts
{
    public class Joist : Part3d
    {
        // assume this will be applied to an L part
        // Thickness is the additional width added on each side
        public Joist()
        {
            // Derived constructors run after this one and assign these entries through the
            // properties. The properties index into Dims, so the keys are not added a second time.
            Dims.Add("Bearing Depth 1", 2.5);
            Dims.Add("Bearing Depth 2", 2.5);

            Dims.Add("Bearing Length 1", 4);
            Dims.Add("Bearing Length 2", 4);

            Thickness = 0.25;
            // With Thickness 0.25 the default Width is (1.25 + 0.25) * 2 = 3.
            Width = (1.25 + Thickness) * 2;
        }

        public double BearingDepth1 { get { return Dims["Bearing Depth 1"]; } set { Dims["Bearing Depth 1"] = value; } }
        public double BearingDepth2 { get { return Dims["Bearing Depth 2"]; } set { Dims["Bearing Depth 2"] = value; } }

        public double BearingLength1 { get { return Dims["Bearing Length 1"]; } set { Dims["Bearing Length 1"] = value; } }
        public double BearingLength2 { get { return Dims["Bearing Length 2"]; } set { Dims["Bearing Length 2"] = value; } }

        public double BearingElevation1
        {
            get
            {
                // The bearing seat sits BearingDepth1 below the start point. For Location.Z = 100
                // and a depth of 2.5 this returns 97.5.
                return Location.Z - BearingDepth1;
            }
            set
            {
                // The far end is captured first so it stays put while only the start point moves.
                // Setting 90 with a depth of 2.5 puts Location at Z = 92.5.
                var pt2 = Location + Direction * Length;
                Location = new Point3d(Location.X, Location.Y, value + BearingDepth1);
                Length = Location.DistanceTo(pt2);

                var newdir = Location.GetVectorTo(pt2);
                newdir = newdir.DivideBy(newdir.Length);
                Direction = newdir;

                // Normal is rebuilt from the plan direction. Turning it -90° about Z gives a
                // horizontal vector across the joist, and a further -90° about Direction stands it
                // upright. For Direction (1,0,0), Normal becomes (0,0,1).
                var newnormal = new Vector3d(newdir.X, newdir.Y, 0);
                newnormal = newnormal.RotateBy(-System.Math.PI / 2, Vector3d.ZAxis);
                newnormal = newnormal.RotateBy(-System.Math.PI / 2, Direction);
                newnormal = newnormal.DivideBy(newnormal.Length);
                Normal = newnormal;
            }
        }
        public double BearingElevation2
        {
            get
            {
                // Same rule at the far end, which lies Length along Direction from Location.
                return (Location + Direction * Length).Z - BearingDepth2;
            }
            set
            {
                var pt2 = Location + Direction * Length;
                // Here Location stays fixed and only the far end's Z changes, to value +
                // BearingDepth2. Length and Direction are then recomputed from the start point.
                pt2 = new Point3d(pt2.X, pt2.Y, value + BearingDepth2);
                Length = Location.DistanceTo(pt2);

                var newdir = Location.GetVectorTo(pt2);
                newdir = newdir.DivideBy(newdir.Length);
                Direction = newdir;

                var newnormal = new Vector3d(newdir.X, newdir.Y, 0);
                newnormal = newnormal.RotateBy(-System.Math.PI / 2, Vector3d.ZAxis);
                newnormal = newnormal.RotateBy(-System.Math.PI / 2, Direction);
                newnormal = newnormal.DivideBy(newnormal.Length);
                Normal = newnormal;
            }
        }

        /// <summary>
        /// For a Depth of 12 the shortest allowed length is 48.
        /// </summary>
        public override double MinLength { get { return Depth * 4f; } }

        public override Solid3d CreateSolidPreview()
        {
            var w = ConvertDim(Width);
            var d = ConvertDim(Depth);

            var solid = new Solid3d();

            var pts = new Point3dCollection();
            // right is Normal turned -90° about Direction. With Direction (1,0,0) and Normal
            // (0,0,1), right is (0,1,0).
            var right = Normal.RotateBy(-System.Math.PI / 2, Direction);

            // The rectangle is centred on Location across the width and hangs d below it along
            // -Normal.
            var pt1 = Location + (right * (w / 2));
            var pt2 = pt1 + (right.Negate() * w);
            var pt3 = pt2 + (Normal.Negate() * d);
            var pt4 = pt3 + (right * w);

            pts.Add(pt1);
            pts.Add(pt2);
            pts.Add(pt3);
            pts.Add(pt4);

            var plm = new Polyline3d(Poly3dType.SimplePoly, pts, true);

            solid.CreateExtrudedSolid(plm, Direction * Length, new SweepOptions());

            pts.Dispose();
            plm.Dispose();

            return solid;
        }
    }
}

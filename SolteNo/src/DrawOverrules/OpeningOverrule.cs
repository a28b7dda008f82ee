/*
 * Draws an opening symbol for a DtObject from its Dims: Length1 runs along Direction, Length2 runs
 * across it, and Length3 runs along Normal. Both Draw overloads build the geometry in local
 * coordinates and move it into place with Matrix3d.AlignCoordinateSystem. The first overload sends
 * the result to a ViewportDraw as transient graphics. The second appends it to a BlockTableRecord
 * within the caller's Transaction. ObjectName substrings (WALL, ROUND, RECTANGULAR) and whether
 * Normal equals the world Z axis pick the shapes: filled Solid faces of a box, a closed outline
 * with its two diagonals, or two crossing lines.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using SolteNo.SyroDexClasses;
using System;
using System.Linq;
using Autodesk.AutoCAD.Runtime;


namespace SolteNo.DrawOverrules
{
    /// <summary>
    /// Holds no state; both static overloads read only dtObj and write only into vd or btr.
    /// </summary>
    public class OpeningOverrule 
    {

        /// <summary>
        /// Viewport overload. A name containing WALL, in any case, draws up to four Solid faces.
        /// Then, whether or not it is a wall, a RECTANGULAR name adds an outline with diagonals, or
        /// else a non-Z Normal adds two crossing lines. Nothing is added to the database.
        /// </summary>
        public static void Draw(DtObject dtObj, Entity ent, ViewportDraw vd)
        {

            if (dtObj.ObjectName.ToUpper().Contains("WALL"))
            {

                Vector3d parallel  = dtObj.Direction; 
                Vector3d perpendicular = dtObj.Normal;
                // rotated is Normal turned a quarter turn about Direction and serves as the
                // across-width axis. With right-hand rotation, Direction +X and Normal +Z give
                // rotated +Y.
                Vector3d rotated = perpendicular.RotateBy(-90.0 * ((Math.PI) / 180), parallel);
 
                Point3d tpl = dtObj.Location;
                double length = dtObj.Dims.Length1;

                // tpl2 and tpl3 are the two width edges, each Length2/2 from Location. With
                // Location at the origin and Length2 = 300, tpl2 = (0,150,0) and tpl3 =
                // (0,-150,0).
                Point3d tpl2 = tpl + (rotated * (dtObj.Dims.Length2/2));
                Point3d tpl3 = tpl + (rotated.Negate() * (dtObj.Dims.Length2 / 2));

                Point3d start = tpl2 + dtObj.Direction * length;

                Point3d mplfirst = tpl2 + dtObj.Normal * (dtObj.Dims.Length2 / 2);
                // mplsecond and mpl lie Length3/2 either side of tpl2 along Normal, and mpl2
                // shifts mpl across the full width. With Length3 = 200, they are (0,150,100),
                // (0,150,-100) and (0,-150,-100), the corner origins of the top, bottom and two
                // side faces.
                Point3d mplsecond = tpl2 + dtObj.Normal * (dtObj.Dims.Length3 / 2);

                Point3d mpl = tpl2 + dtObj.Normal.Negate() * (dtObj.Dims.Length3 / 2);
                Point3d mpl2 = mpl + (rotated.Negate() * (dtObj.Dims.Length2));


                // For ROUND names the top face origin drops to tpl2, the mid-height plane. Only
                // that face can be drawn below, because the other three are skipped for ROUND.
                if (dtObj.ObjectName.ToUpper().Contains("ROUND"))
                {
                    mplsecond = tpl2;
                }



                /////SOLIDS

                Point3d spt1 = new Point3d();
                Point3d spt2 = new Point3d();
                Point3d spt3 = new Point3d();
                Point3d spt4 = new Point3d();

                Point3d cpt1 = new Point3d();
                Point3d cpt2 = new Point3d();
                Point3d cpt3 = new Point3d();
                Point3d cpt4 = new Point3d();

                // Solid corners are 0,0 / w,0 / w,h / 0,h; Solid fills its third and fourth
                // points crosswise, so they are passed fourth then third, which gives a filled
                // rectangle rather than two triangles.
                spt1 = new Point3d(0, 0, 0);
                spt2 = new Point3d(dtObj.Dims.Length2, 0, 0);
                spt3 = new Point3d(dtObj.Dims.Length2, length, 0);
                spt4 = new Point3d(0, length, 0);

                // The cpt rectangle spans Length3 by length for the two side faces, while the spt
                // rectangle spans Length2 by length for the top and bottom.
                cpt1 = new Point3d(0, 0, 0);
                cpt2 = new Point3d(dtObj.Dims.Length3, 0, 0);
                cpt3 = new Point3d(dtObj.Dims.Length3, length, 0);
                cpt4 = new Point3d(0, length, 0);

                Solid solid = new Solid(spt1, spt2, spt4, spt3);
                Solid solid2 = new Solid(spt1, spt2, spt4, spt3);
                Solid solid3 = new Solid(cpt1, cpt2, cpt4, cpt3);
                Solid solid4 = new Solid(cpt1, cpt2, cpt4, cpt3);

                
                // vc1 points across the width from tpl2 toward tpl3 and vc2 points along the
                // length; they become the local X and Y of the top and bottom faces. vc2 is only a
                // direction when length is nonzero.
                Vector3d vc1 = tpl2.GetVectorTo(tpl3);
                vc1 = vc1.GetNormal();

                Vector3d vc2 = tpl2.GetVectorTo(start);
                vc2 = vc2.GetNormal();

                // vc3 runs along Normal whether or not mplsecond was moved for ROUND, because both
                // positions lie on the Normal side of mpl. As the side faces' local X, it stands
                // their Length3 edge along Normal.
                Vector3d vc3 = mpl.GetVectorTo(mplsecond);
                vc3 = vc3.GetNormal();
                Vector3d vc4 = dtObj.Direction;
                vc4 = vc4.GetNormal();



                // All four faces take dtObj's layer.
                solid.LayerId = dtObj.LayerId;
                solid2.LayerId = dtObj.LayerId;
                solid3.LayerId = dtObj.LayerId;
                solid4.LayerId = dtObj.LayerId;

                //ALLING WITH PERPENDICULAR TO NORMAL
                Matrix3d matrix = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, mplsecond, vc1, vc2, Vector3d.ZAxis);
                // Each matrix carries the world origin and axes to a face corner and two edge
                // directions. Continuing the example with length 1000: matrix puts the top
                // rectangle at z = 100, spanning y 150 to -150 and x 0 to 1000. matrix2 places the
                // same rectangle at z = -100. matrix3 and matrix4 stand the Length3 rectangles at
                // y = 150 and y = -150.
                Matrix3d matrix2 = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, mpl, vc1, vc2, Vector3d.ZAxis);
                Matrix3d matrix3 = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, mpl, vc3, vc4, rotated);
                Matrix3d matrix4 = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, mpl2, vc3, vc4, rotated);


                // The top face is drawn only for a Z-axis Normal or a RECTANGULAR name; ROUND
                // names skip the bottom and side faces.
                if (dtObj.Normal == Vector3d.ZAxis || dtObj.ObjectName.ToUpper().Contains("RECTANGULAR"))
                {
                    solid.TransformBy(matrix);
                    vd.Geometry.Draw(solid);
                }

                if (!dtObj.ObjectName.ToUpper().Contains("ROUND"))
                {
                    solid2.TransformBy(matrix2);
                    vd.Geometry.Draw(solid2);
                    solid3.TransformBy(matrix3);
                    vd.Geometry.Draw(solid3);
                    solid4.TransformBy(matrix4);
                    vd.Geometry.Draw(solid4);
                }

                // The solids only carry geometry to vd, so all four are disposed, including any
                // that were not drawn.
                solid.Dispose();
                solid2.Dispose();
                solid3.Dispose();
                solid4.Dispose();

            }

            // This test runs for every object, wall or not, and unlike the ones above it is
            // case-sensitive. The corners lie at z = Length1, at plus or minus Length2/2 by plus
            // or minus Length3/2. With 300, 200 and 1000 they are (-150,100,1000), (150,100,1000),
            // (150,-100,1000) and (-150,-100,1000).
            if (dtObj.ObjectName.Contains("RECTANGULAR"))
            {

                Point3dCollection collect = new Point3dCollection();

                Vector3d parallel = dtObj.Normal;
                Vector3d perpendicular = parallel.RotateBy(-90.0 * ((Math.PI) / 180), dtObj.Direction);
                Point3d tpl = dtObj.Location;
                double length = dtObj.Dims.Length1;

                Point3d pt = new Point3d((dtObj.Dims.Length2/-2), (dtObj.Dims.Length3 /2), dtObj.Dims.Length1);
                Point3d pt2 = new Point3d((dtObj.Dims.Length2 / 2), (dtObj.Dims.Length3 / 2), dtObj.Dims.Length1);
                Point3d pt3 = new Point3d((dtObj.Dims.Length2 / 2), (dtObj.Dims.Length3 / -2), dtObj.Dims.Length1);
                Point3d pt4 = new Point3d((dtObj.Dims.Length2 / -2), (dtObj.Dims.Length3 / -2), dtObj.Dims.Length1);
                collect.Add(pt);
                collect.Add(pt2);
                collect.Add(pt3);
                collect.Add(pt4);

                // pt to pt3 and pt2 to pt4 join opposite corners, so the two lines form the
                // diagonals of the closed outline.
                Line line1 = new Line(pt, pt3);
                Line line2 = new Line(pt2, pt4);
                Polyline3d poly = new Polyline3d(Poly3dType.SimplePoly, collect, true);

                // Local Z maps to Direction, so the rectangle lands Length1 along Direction from
                // Location. Its Length2 side runs along -perpendicular and its Length3 side along
                // Normal.
                Matrix3d matrix = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, dtObj.Location, perpendicular.Negate(),dtObj.Normal, dtObj.Direction);

                line1.TransformBy(matrix);
                line2.TransformBy(matrix);
                poly.TransformBy(matrix);

                line1.LayerId = dtObj.LayerId;
                line2.LayerId = dtObj.LayerId;
                poly.LayerId = dtObj.LayerId;

                vd.Geometry.Draw(line1);
                vd.Geometry.Draw(line2);
                vd.Geometry.Draw(poly);

            }
            else if(dtObj.Normal != Vector3d.ZAxis)
            {

                // Non-rectangular objects with a non-Z Normal get two lines crossing at
                // (0,0,Length1), each of length Length2. Their directions are Normal turned 45°
                // each way about Direction, so they meet at right angles; with Length2 = 200, each
                // end lies 100 from the crossing.
                Vector3d parallel = dtObj.Normal;
                Vector3d perpendicular = parallel.RotateBy(-90.0 * ((Math.PI) / 180), dtObj.Direction);
                Vector3d rotated = parallel.RotateBy(-45.0 * ((Math.PI) / 180), dtObj.Direction);
                Vector3d rotated2 = parallel.RotateBy(45.0 * ((Math.PI) / 180), dtObj.Direction);
                Point3d tpl = new Point3d(0,0,dtObj.Dims.Length1);
                Point3d tpl2 = tpl + (rotated * (dtObj.Dims.Length2/2));
                Point3d tpl3 = tpl + (rotated.Negate() * (dtObj.Dims.Length2 / 2));

                Point3d negtpl2 = tpl + (rotated2.Negate() * (dtObj.Dims.Length2/2));
                Point3d tplrd2 = tpl + (rotated2 * (dtObj.Dims.Length2/2));

                Line line1 = new Line(tpl2, tpl3);
                Line line2 = new Line(tplrd2, negtpl2);

                // This uses the same frame as the rectangular branch, moving the crossing point
                // Length1 along Direction from Location.
                Matrix3d matrix = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, dtObj.Location, perpendicular.Negate(), dtObj.Normal, dtObj.Direction);
                line1.TransformBy(matrix);
                line2.TransformBy(matrix);

                line1.LayerId = dtObj.LayerId;
                line2.LayerId = dtObj.LayerId;

                vd.Geometry.Draw(line1);
                vd.Geometry.Draw(line2);

            }
        }

        /// <summary>
        /// Database overload; btr must be open for write in trans. It makes no WALL check. A Z-axis
        /// Normal yields only the top face and returns, so the rectangular and crossing-line
        /// branches below see only other normals.
        /// </summary>
        public static void Draw (DtObject dtObj, Entity ent, Transaction trans, BlockTableRecord btr)
        {
            if (dtObj.Normal == Vector3d.ZAxis)
            {
                Vector3d parallel = dtObj.Normal;
                // perpendicular here equals rotated in the viewport overload, so tpl2, tpl3, start
                // and mplsecond take the same values.
                Vector3d perpendicular = parallel.RotateBy(-90.0 * ((Math.PI) / 180), dtObj.Direction);
                Point3d tpl = dtObj.Location;
                double length = dtObj.Dims.Length1;

                Point3d tpl2 = tpl + (perpendicular * (dtObj.Dims.Length2 / 2));
                Point3d tpl3 = tpl + (perpendicular.Negate() * (dtObj.Dims.Length2 / 2));

                Point3d start = tpl2 + dtObj.Direction * length;

                Point3d mplfirst = tpl2 + dtObj.Normal * (dtObj.Dims.Length2 / 2);
                Point3d mplsecond = tpl2 + dtObj.Normal * (dtObj.Dims.Length3 / 2);


                // As in the viewport overload, ROUND names place the face on the mid-height plane.
                if (dtObj.ObjectName.ToUpper().Contains("ROUND"))
                {
                    mplsecond = tpl2;
                }

                Point3d spt1 = new Point3d();
                Point3d spt2 = new Point3d();
                Point3d spt3 = new Point3d();
                Point3d spt4 = new Point3d();

                spt1 = new Point3d(0, 0, 0);
                spt2 = new Point3d(dtObj.Dims.Length2, 0, 0);
                spt3 = new Point3d(dtObj.Dims.Length2, length, 0);
                spt4 = new Point3d(0, length, 0);

                Solid solid = new Solid(spt1, spt2, spt4, spt3);


                Vector3d vc1 = tpl2.GetVectorTo(tpl3);
                vc1 = vc1.GetNormal();

                Vector3d vc2 = tpl2.GetVectorTo(start);
                vc2 = vc2.GetNormal();



                solid.LayerId = dtObj.LayerId;

                //ALLING WITH PERPENDICULAR TO NORMAL
                Matrix3d matrix = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, mplsecond, vc1, vc2, Vector3d.ZAxis);


                
                    solid.TransformBy(matrix);

                // Appending to btr and then registering with trans makes the solid part of the
                // drawing once the caller commits.
                btr.AppendEntity(solid);
                trans.AddNewlyCreatedDBObject(solid, true);
                solid.Dispose();

                return;

            }

            // This uses the same case-sensitive RECTANGULAR test and the same outline with
            // diagonals as the viewport overload.
            if (dtObj.ObjectName.Contains("RECTANGULAR"))
            {

                Point3dCollection collect = new Point3dCollection();

                Vector3d parallel = dtObj.Normal;
                Vector3d perpendicular = parallel.RotateBy(-90.0 * ((Math.PI) / 180), dtObj.Direction);
                Point3d tpl = dtObj.Location;
                double length = dtObj.Dims.Length1;

                Point3d pt = new Point3d((dtObj.Dims.Length2 / -2), (dtObj.Dims.Length3 / 2), dtObj.Dims.Length1);
                Point3d pt2 = new Point3d((dtObj.Dims.Length2 / 2), (dtObj.Dims.Length3 / 2), dtObj.Dims.Length1);
                Point3d pt3 = new Point3d((dtObj.Dims.Length2 / 2), (dtObj.Dims.Length3 / -2), dtObj.Dims.Length1);
                Point3d pt4 = new Point3d((dtObj.Dims.Length2 / -2), (dtObj.Dims.Length3 / -2), dtObj.Dims.Length1);
                collect.Add(pt);
                collect.Add(pt2);
                collect.Add(pt3);
                collect.Add(pt4);

                Line line1 = new Line(pt, pt3);
                Line line2 = new Line(pt2, pt4);
                Polyline3d poly = new Polyline3d(Poly3dType.SimplePoly, collect, true);

                Matrix3d matrix = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, dtObj.Location, perpendicular.Negate(), dtObj.Normal, dtObj.Direction);

                line1.TransformBy(matrix);
                line2.TransformBy(matrix);
                poly.TransformBy(matrix);

                line1.LayerId = dtObj.LayerId;
                line2.LayerId = dtObj.LayerId;
                poly.LayerId = dtObj.LayerId;

                // Each entity is appended first and then registered with the transaction, in that
                // order, one at a time.
                btr.AppendEntity(line1);
                trans.AddNewlyCreatedDBObject(line1, true);
                btr.AppendEntity(line2);
                trans.AddNewlyCreatedDBObject(line2, true);
                btr.AppendEntity(poly);
                trans.AddNewlyCreatedDBObject(poly, true);

            }
            else 
            {

                // Because of the early return, this branch sees only non-Z normals, matching the
                // viewport overload's else-if test on Normal.
                Vector3d parallel = dtObj.Normal;
                Vector3d perpendicular = parallel.RotateBy(-90.0 * ((Math.PI) / 180), dtObj.Direction);
                Vector3d rotated = parallel.RotateBy(-45.0 * ((Math.PI) / 180), dtObj.Direction);
                Vector3d rotated2 = parallel.RotateBy(45.0 * ((Math.PI) / 180), dtObj.Direction);
                Point3d tpl = new Point3d(0, 0, dtObj.Dims.Length1);
                Point3d tpl2 = tpl + (rotated * (dtObj.Dims.Length2 / 2));
                Point3d tpl3 = tpl + (rotated.Negate() * (dtObj.Dims.Length2 / 2));

                Point3d negtpl2 = tpl + (rotated2.Negate() * (dtObj.Dims.Length2 / 2));
                Point3d tplrd2 = tpl + (rotated2 * (dtObj.Dims.Length2 / 2));

                Line line1 = new Line(tpl2, tpl3);
                Line line2 = new Line(tplrd2, negtpl2);

                Matrix3d matrix = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, dtObj.Location, perpendicular.Negate(), dtObj.Normal, dtObj.Direction);
                line1.TransformBy(matrix);
                line2.TransformBy(matrix);

                line1.LayerId = dtObj.LayerId;
                line2.LayerId = dtObj.LayerId;

                // Both crossing lines go to btr and trans the same way as the rectangular branch's
                // entities.
                btr.AppendEntity(line1);
                trans.AddNewlyCreatedDBObject(line1, true);
                btr.AppendEntity(line2);
                trans.AddNewlyCreatedDBObject(line2, true);

            }
        }
    }
}

/*
 * Builds the insulation shell that is drawn around rectangular duct fittings while a viewport is
 * drawn. Draw copies the fitting and widens every connection by twice the parsed insulation
 * thickness. For some types it also pulls in the bend radii. It then hands the copy to
 * DrawSolid3D, which picks one of five builders by object type. Each builder constructs its solid
 * around the origin, in the axes given by the object's Normal and Direction, and writes into the
 * Solid3d passed by ref. On success it moves that solid by the object's Location. Draw then styles
 * the shared solid and draws it under the host entity's layer. A builder swallows its own
 * exceptions, so a failed build leaves a partial or empty solid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using SolteNo.Enumerations;
using SolteNo.SyroDexClasses;
 
namespace SolteNo.DrawOverrules
{
    public static class Insulation
    {
        /// <summary>
        /// Entry point: dtObj supplies the fitting data and ent is the host entity whose layer the
        /// shell is drawn under. Only Rect_Elbow_Radius, Rect_Offest_Radius, Rect_Parker,
        /// Rect_YBranch and Rect_Tee_Radius can add geometry. Every other type reaches the draw
        /// block with an empty solid.
        /// </summary>
        public static void Draw(DtObject dtObj, ViewportDraw vd, Entity ent)
        {
            // This one solid is shared: DrawSolid3D gets it by ref, the chosen builder adds its
            // body to it, and the block at the end draws it.
            Solid3d insulatedDuct = new Solid3d();
            // The widening and radius changes below are made on this copy, while the type tests in
            // the switch read dtObj's own offsets and depths.
            DtObject expandedObj = new DtObject(DtObject.DtObjectContext.Fitting);
            dtObj.CopyTo(expandedObj);

            // Nothing here guards the parse, so a value that is not a number makes double.Parse
            // throw out of Draw. A thickness of 25 adds 50 to every width and depth.
            double thk = double.Parse(expandedObj.Props["InsulationThickness"]);
            // Counts from 1 to Count because connections are read from index 1 throughout this
            // class. A 300 by 200 connection with thickness 25 becomes 350 by 250, so the centred
            // sections gain the thickness on each side.
            for (int i = 1; i <= expandedObj.Connections.Count; i++)
            {
                expandedObj.Connections[i].Width = expandedObj.Connections[i].Width + (thk * 2);
                expandedObj.Connections[i].Depth = expandedObj.Connections[i].Depth + (thk * 2);
            }
            switch (dtObj.ObjectType)
            {
                case ObjectType.Rect_Elbow_Radius:
                    // The elbow shell is built only when the bottom is offset or the two depths
                    // differ; otherwise nothing is added. Radius1 is pulled in by half the
                    // thickness, so 100 with thickness 25 becomes 87.5.
                    if (dtObj.Dims.OffsetBottom1 != 0 || dtObj.Connections[1].Depth != dtObj.Connections[2].Depth)
                    {
                        expandedObj.Dims.Radius1 = expandedObj.Dims.Radius1 - (thk / 2);
                        DrawSolid3D(expandedObj, ref insulatedDuct);
                    }break;
                case ObjectType.Rect_Offest_Radius:
                    // Offset and Parker fittings are always built, with no radius change.
                    DrawSolid3D(expandedObj, ref insulatedDuct);
                    break;
                case ObjectType.Rect_Parker:
                    DrawSolid3D(expandedObj, ref insulatedDuct);
                    break;
                case ObjectType.Rect_YBranch:
                    // Same test as the elbow, extended to the second bottom offset and the third
                    // connection's depth; only Radius1 is reduced.
                    if (dtObj.Dims.OffsetBottom1 != 0 || dtObj.Dims.OffsetBottom2 != 0 || dtObj.Connections[1].Depth != dtObj.Connections[2].Depth || dtObj.Connections[1].Depth != dtObj.Connections[3].Depth)
                    {
                        expandedObj.Dims.Radius1 = expandedObj.Dims.Radius1 - (thk / 2);
                        DrawSolid3D(expandedObj, ref insulatedDuct);
                    }break;
                case ObjectType.Rect_Tee_Radius:
                    // Both radii shrink by half the thickness, e.g. 150 and 100 with thickness 20
                    // become 140 and 90.
                    if (dtObj.Dims.OffsetBottom1 != 0 || dtObj.Dims.OffsetBottom2 != 0 || dtObj.Connections[1].Depth != dtObj.Connections[2].Depth || dtObj.Connections[1].Depth != dtObj.Connections[3].Depth)
                    {
                        expandedObj.Dims.Radius1 = expandedObj.Dims.Radius1 - (thk / 2);
                        expandedObj.Dims.Radius2 = expandedObj.Dims.Radius2 - (thk / 2);
                        DrawSolid3D(expandedObj, ref insulatedDuct);
                    }
                    break;
                default:
                    break;
            }
            // insulatedDuct is assigned a new Solid3d at the top of Draw, so this block runs for
            // every type, including when no builder added geometry.
            if (insulatedDuct != null)
            {
                // The shell gets the DOT2 linetype here and colour index 211 below, whatever the
                // fitting's own colour.
                insulatedDuct.Linetype = "DOT2";
                insulatedDuct.Transparency = new Autodesk.AutoCAD.Colors.Transparency(255);
                // Layer, colour and shadow settings are tried together. If the id conversion or a
                // setter throws, the rest of the block is skipped and the solid is still drawn
                // with what was set so far.
                try
                {
                    insulatedDuct.LayerId = dtObj.LayerId.ConvertToRedirectedId();
                    insulatedDuct.ColorIndex = 211;
                    insulatedDuct.CastShadows = false;
                }
                catch { }
                // The sub-entity traits take the host entity's layer before the solid is handed to
                // the viewport geometry.
                vd.SubEntityTraits.Layer = ent.LayerId;
                vd.Geometry.Draw(insulatedDuct);
            }
        }
        /// <summary>
        /// Chooses the builder by the type of the object it receives; each builder adds to
        /// solidOut. For any other type solidOut comes back untouched. Draw passes the widened
        /// copy, so the builders work with insulated sizes.
        /// </summary>
        public static void DrawSolid3D(DtObject dtObj, ref Solid3d solidOut)
        {
            switch (dtObj.ObjectType)
            {
                case ObjectType.Rect_Elbow_Radius:
                    DrawRectRadiusElbowSolid(dtObj, ref solidOut);
                    break;
                case ObjectType.Rect_Offest_Radius:
                    DrawRectRadiusOffsetSolid(dtObj, ref solidOut);
                    break;
                case ObjectType.Rect_Parker:
                    DrawRectParkerElbow(dtObj, ref solidOut);
                    break;
                case ObjectType.Rect_YBranch:
                    DrawRectYBranch(dtObj, ref solidOut);
                    break;
                case ObjectType.Rect_Tee_Radius:
                    DrawRectTeeRadius(dtObj, ref solidOut);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds a radius elbow around the origin. A plan region, bounded by the inlet face, an
        /// inner arc of radius1, an outer arc and the outlet face, is extruded along the normal.
        /// Lofted cutters then trim the floor and roof where the outlet is offset vertically, and
        /// straight boxes are united on both ends. An exception leaves solidOut as built so far,
        /// without the final move to Location.
        /// </summary>
        public static void DrawRectRadiusElbowSolid(DtObject dtObj, ref Solid3d solidOut)
        {
            try
            {
                #region Get Props
                Point3d zeroPoint = Point3d.Origin;
                Vector3d locVec = zeroPoint.GetVectorTo(dtObj.Location);
                Vector3d normalVec = dtObj.Normal;
                Vector3d connector1Vector = dtObj.Direction;
                //Connection 1
                double Connection1W = dtObj.Connections[1].Width;
                double Connection2W = dtObj.Connections[2].Width;
                double Connection1H = dtObj.Connections[1].Depth;
                double Connection2H = dtObj.Connections[2].Depth;
                //Dims
                double radius1 = dtObj.Dims.Radius1;
                double angle1 = dtObj.Dims.Angle1;
                double straight1 = dtObj.Dims.Straight1;
                double straight2 = dtObj.Dims.Straight2;

                #endregion
                #region get frame (rect offset changed this to intersection point system)
                // A NaN bottom offset counts as 0. OB2 is the matching gap at the roof: with
                // Connection1H 300, offsetBottom1 50 and Connection2H 200 it is 50, so floor and
                // roof each step in by 50 and the outlet ends 200 deep.
                double offsetBottom1 = double.IsNaN(dtObj.Dims.OffsetBottom1) ? 0.0 : dtObj.Dims.OffsetBottom1;
                double OB2 = Connection1H - offsetBottom1 - Connection2H;
                //Unit vectors
                connector1Vector = connector1Vector.DivideBy(connector1Vector.Length);
                Vector3d connector1Normal = connector1Vector.RotateBy(-Math.PI / 2, normalVec);
                //First get the straight points (vertical) for the two connectors
                Point3d pnt1 = zeroPoint + (connector1Normal.Negate() * (Connection1W / 2)) + (connector1Vector * straight1);
                Point3d pnt2 = zeroPoint + (connector1Normal * (Connection1W / 2)) + (connector1Vector * straight1);
                //Now get the point list that follows the arc
                Point3d pnt3 = pnt2 + (connector1Normal * radius1); //Center point for the arc
                //Now we need to create an arc
                Vector3d v1 = pnt3.GetVectorTo(pnt2);
                // v1 runs from the arc centre pnt3 to the inner corner pnt2. v2 is v1 swung
                // clockwise by angle1 degrees, so pnt3 + v2 is the inner corner at the outlet.
                Vector3d v2 = v1.RotateBy(-(angle1 * Math.PI / 180), normalVec);
                //Now we have the info we need to created the arc
                
                Point3d pnt4 = pnt3 + v2;
                //Now we can get the other side of the 2nd elbow/branching duct
                Vector3d pnt4Dir = v2.DivideBy(v2.Length);
                // pnt4Dir points away from the bend centre, so pnt5, Connection2W beyond pnt4, is
                // the outer outlet corner. vect2Norm1 is pnt4Dir turned clockwise a quarter turn
                // and later sets the direction of the outlet straight.
                Point3d pnt5 = pnt4 + (pnt4Dir * Connection2W);
                Vector3d vect2Norm1 = pnt4Dir.RotateBy(-Math.PI / 2, normalVec);
                // This outlet centre is still at mid height here; the straight2 block lifts it to
                // the outlet's own mid depth.
                Point3d verticalConnection2 = pnt4 + (pnt4Dir * (Connection2W / 2));//This point is the centerpoint of connection 2
                //Now we solve the frame

                Vector3d arcAxis = v1.CrossProduct(v2);
                // N1 is one reference direction perpendicular to the arc axis. Both angles are
                // measured from it, so the Arc constructor gets start and end angles in the same
                // plane.
                Vector3d N1 = arcAxis.GetPerpendicularVector();

                double startAngle1 = v1.GetAngleTo(N1, arcAxis.Negate());
                double endAngle1 = v2.GetAngleTo(N1, arcAxis.Negate());
                // arc1 is the inner wall: radius1 about pnt3 from pnt2 to pnt4.
                Arc arc1 = new Arc(pnt3, arcAxis, radius1, startAngle1, endAngle1);
                // The outer wall radius. When the widths are equal the first branch below keeps it
                // as Connection2W + radius1, and its centre pnt1 + connector1Normal × radius lands
                // exactly on pnt3. For example, width 400 and radius 100 put the centre 500 from
                // pnt1, which is 100 beyond pnt2.
                double arc2Radius = Connection1W + radius1;
                Point3d arc2Center = new Point3d();
                Arc arc2 = null;
                Line topLine = null;
                if (Connection1W >= Connection2W)
                {
                    arc2Radius = Connection2W + radius1;
                    #region Get Distances
                    double Cos1 = 0.0;
                    double Tan1 = 0.0;
                    double Tan1Half = 0.0;
                    // Under 90 degrees with unequal widths, the outer radius comes from this
                    // formula and the outer arc is followed by a straight topLine to pnt5.
                    // Example: angle 45, widths 400 and 300, radius 100 gives (400 / 0.7071 − 400
                    // − 100) / 1 / 0.4142 ≈ 158.6.
                    if (angle1 < 90 && Connection1W != Connection2W)
                    {
                        double angle1Rads = angle1 * (Math.PI / 180);
                        Cos1 = Math.Cos(angle1Rads);
                        Tan1 = Math.Tan(angle1Rads);
                        Tan1Half = Math.Tan(angle1Rads / 2);
                        arc2Radius = (((Connection2W + radius1) / Cos1) - Connection1W - radius1) / Tan1 / Tan1Half;
                    }
                    #endregion
                    // The centre sits on the line through pnt1 along connector1Normal, so arc2
                    // leaves pnt1 tangent to the inlet run. v4 swings by angle1 to find the arc's
                    // end, and topLine joins that end to pnt5.
                    arc2Center = pnt1 + (connector1Normal * arc2Radius);
                    Vector3d v3 = arc2Center.GetVectorTo(pnt1);
                    Vector3d v4 = v3.RotateBy(-(angle1 * Math.PI / 180), normalVec);
                    Point3d pnt1ArcEnd = arc2Center + v4;
                    arc2 = new Arc(arc2Center, arcAxis, arc2Radius, startAngle1, endAngle1);
                    topLine = new Line(pnt1ArcEnd, pnt5);
                }
                else if (Connection1W < Connection2W)
                {
                    // Outlet wider than inlet: the same formula with the widths exchanged. Widths
                    // 300 and 400 at 45 degrees with radius 100 again give about 158.6. Here the
                    // outer arc is anchored at the outlet corner pnt5, and its centre lies back
                    // along the outlet face toward pnt4.
                    arc2Radius = Connection1W + radius1;
                    if (angle1 < 90)
                    {
                        double angle1Rads = angle1 * (Math.PI / 180);
                        double Cos2 = Math.Cos(angle1Rads);
                        double Tan2 = Math.Tan(angle1Rads);
                        double Tan2Half = Math.Tan(angle1Rads / 2);
                        arc2Radius = (((Connection1W + radius1) / Cos2) - Connection2W - radius1) / Tan2 / Tan2Half;
                    }

                    Vector3d tempV5 = (pnt5.GetVectorTo(pnt4));
                    tempV5 = tempV5.DivideBy(tempV5.Length);
                    arc2Center = pnt5 + (tempV5 * arc2Radius);
                    Vector3d v3 = arc2Center.GetVectorTo(pnt5);
                    Vector3d v4 = v3.RotateBy(angle1 * (Math.PI / 180), normalVec);
                    Point3d pnt5ArcEnd = arc2Center + v4;
                    arc2 = new Arc(arc2Center, normalVec.Negate(), arc2Radius, startAngle1, endAngle1);//Reversed the normal of this arc so it works in both situations
                    topLine = new Line(pnt5ArcEnd, pnt1);
                }
                // Region.CreateFromCurves needs curves that meet end to end. Line endpoints within
                // 0.001 of an arc end are moved onto it, so floating point gaps do not leave the
                // loop open.
                DBObjectCollection dbObjCol1 = new DBObjectCollection();
                if (pnt1.DistanceTo(arc1.StartPoint) < .001) { pnt1 = arc1.StartPoint; }
                if (pnt2.DistanceTo(arc2.StartPoint) < .001) { pnt2 = arc2.StartPoint; }
                if (pnt4.DistanceTo(arc1.EndPoint) < .001) { pnt4 = arc1.EndPoint; }
                if (pnt5.DistanceTo(arc2.EndPoint) < .001) { pnt5 = arc2.EndPoint; }
                Line line1 = new Line(pnt1, pnt2);
                Line line2 = new Line(pnt4, pnt5);
                dbObjCol1.Add(line1);
                dbObjCol1.Add(line2);
                dbObjCol1.Add(arc1);
                dbObjCol1.Add(arc2);
                // topLine is needed only when the widths differ. With equal widths the arcs are
                // concentric and arc2 already ends at pnt5, so the two faces and two arcs close
                // the loop.
                if (Connection1W != Connection2W) { dbObjCol1.Add(topLine); }
                // Only the first region produced from the curves is used.
                DBObjectCollection regionDBObjCol = Region.CreateFromCurves(dbObjCol1);
                Region r1 = regionDBObjCol[0] as Region;
                // extr1 and extr2 are how far the body reaches below and above the centre plane:
                // half the inlet depth, plus the size of a negative offset. With Connection1H 300
                // and offsetBottom1 −50, the body starts 200 below, and the floor cutter removes
                // that extra except at the outlet.
                double extr1 = Connection1H / 2;
                if (offsetBottom1 < 0) { extr1 = extr1 + Math.Abs(offsetBottom1); }
                double extr2 = Connection1H / 2;
                if (OB2 < 0) { extr2 = extr2 + Math.Abs(OB2); }
                #endregion
                //Translate
                var mtx = Matrix3d.Displacement((normalVec * extr1).Negate());
                // The region is moved down by extr1 and swept along a straight path along the
                // normal from −extr1 to +extr2, which gives a prism of height extr1 + extr2.
                r1.TransformBy(mtx);
                Point3d startTest = zeroPoint.TransformBy(mtx);
                mtx = Matrix3d.Displacement(normalVec * (extr2));
                Point3d endTest = zeroPoint.TransformBy(mtx);
                Line extrudeLine = new Line(startTest, endTest);
                solidOut.ExtrudeAlongPath(r1, extrudeLine, 0.0);
                #region The next bit is the trim porition
                // bitInMM is a clearance of radius1 / 25 (4 for a radius of 100). The cutters
                // overhang the inner and outer walls by this amount.
                double bitInMM = radius1 / 25;
                // Floor cutter: a slab lofted about trimCenter through three rectangular sections,
                // at the inlet, at half angle1 and at full angle1. trimCenter falls on the elbow's
                // arc centre, straight1 ahead and Connection1W / 2 + radius1 to the side. With
                // offsetBottom1 50 the slab's top starts on the floor and rises 25 by the middle
                // and 50 by the outlet, so the floor climbs 50.
                if (offsetBottom1 != 0)
                {
                    double maxConnecWidth = Math.Max(Connection1W, Connection2W);
                    connector1Normal = connector1Normal.DivideBy(connector1Normal.Length);
                    // For a negative offset the slab starts 1 + 2|offset| thick and reaches below
                    // the extended floor. Each stage moves its top down and its bottom up by
                    // |offset| / 2. With −50 its top ends 50 under the original floor, where the
                    // deepened floor is, so the extra depth survives only toward the outlet.
                    double slabThickness = offsetBottom1 > 0 ? 1 : 1 + (2 * Math.Abs(offsetBottom1));
                    // The section's corner on the inner side sits bitInMM past the inner wall, on
                    // the floor. The other corners follow by stepping down slabThickness and
                    // across by the widest connection plus two clearances.
                    Point3d zeroSidePoint1 = zeroPoint + (connector1Vector * straight1) + (connector1Normal * ((Connection1W / 2) + (bitInMM))) + (normalVec.Negate() * (Connection1H / 2));
                    Point3d zeroSidepoint2 = zeroSidePoint1 + normalVec.Negate() * slabThickness;
                    pnt1 = zeroSidepoint2 + connector1Normal.Negate() * (maxConnecWidth + (bitInMM * 2));
                    pnt2 = pnt1 + (normalVec * (slabThickness));

                    Point3dCollection ptsColl2 = new Point3dCollection();
                    ptsColl2.Add(zeroSidePoint1);
                    ptsColl2.Add(zeroSidepoint2);
                    ptsColl2.Add(pnt1);
                    ptsColl2.Add(pnt2);
                    Polyline3d polyLine2 = new Polyline3d(Poly3dType.SimplePoly, ptsColl2, true);

                    Point3d curveCenter = zeroSidePoint1 + ((normalVec.Negate() * slabThickness) / 2);
                    Point3d trimCenter = curveCenter + (connector1Normal * (radius1 - bitInMM));
                    Vector3d v2ch = trimCenter.GetVectorTo(curveCenter);
                    Vector3d v3ch = v2ch.RotateBy(-angle1 * (Math.PI / 180), normalVec);
                    // The guide arcs share trimCenter and the normal, and v1ch is the reference
                    // for both angles. v2ch to v3ch is a clockwise sweep, while an Arc runs
                    // counterclockwise from start to end, so endAngle2 is passed as the start to
                    // cover the same span.
                    Vector3d v1ch = normalVec.GetPerpendicularVector();
                    double startAngle2 = v1ch.GetAngleTo(v2ch, normalVec);
                    double endAngle2 = v1ch.GetAngleTo(v3ch, normalVec);
                    // The radii match the section's inner and outer edges measured from
                    // trimCenter: radius1 − bitInMM and radius1 + the widest connection + bitInMM.
                    Arc arc1TrimHalo = new Arc(trimCenter, normalVec, radius1 - bitInMM, endAngle2, startAngle2);
                    Arc arc2TrimHalo = new Arc(trimCenter, normalVec, radius1 + maxConnecWidth + bitInMM, endAngle2, startAngle2);

                    // Each stage stretches the section by offsetBottom1 in total: the top corners
                    // move half of it up and the bottom corners half of it down, about the same
                    // mid plane.
                    zeroSidePoint1 = zeroSidePoint1 + (normalVec * (offsetBottom1 / 2));
                    zeroSidepoint2 = zeroSidepoint2 + normalVec.Negate() * (offsetBottom1 / 2);
                    pnt1 = pnt1 + normalVec.Negate() * (offsetBottom1 / 2);
                    pnt2 = pnt2 + (normalVec * (offsetBottom1 / 2));

                    Point3dCollection ptsColl3 = new Point3dCollection();
                    ptsColl3.Add(zeroSidePoint1);
                    ptsColl3.Add(zeroSidepoint2);
                    ptsColl3.Add(pnt1);
                    ptsColl3.Add(pnt2);
                    Polyline3d polyLine3 = new Polyline3d(Poly3dType.SimplePoly, ptsColl3, true);
                    // The half-stretched section is turned clockwise by half of angle1 about
                    // trimCenter, the same sense as the elbow's arcs.
                    var matrix = Matrix3d.Rotation(-angle1 / 2 * (Math.PI / 180), normalVec, trimCenter);
                    polyLine3.TransformBy(matrix);

                    zeroSidePoint1 = zeroSidePoint1 + (normalVec * (offsetBottom1 / 2));
                    zeroSidepoint2 = zeroSidepoint2 + normalVec.Negate() * (offsetBottom1 / 2);
                    pnt1 = pnt1 + normalVec.Negate() * (offsetBottom1 / 2);
                    pnt2 = pnt2 + (normalVec * (offsetBottom1 / 2));

                    Point3dCollection ptsColl4 = new Point3dCollection();
                    ptsColl4.Add(zeroSidePoint1);
                    ptsColl4.Add(zeroSidepoint2);
                    ptsColl4.Add(pnt1);
                    ptsColl4.Add(pnt2);
                    Polyline3d polyLine4 = new Polyline3d(Poly3dType.SimplePoly, ptsColl4, true);
                    // The fully stretched section is turned by the whole angle1, to the outlet end
                    // of the bend.
                    matrix = Matrix3d.Rotation(-angle1 * (Math.PI / 180), normalVec, trimCenter);
                    polyLine4.TransformBy(matrix);


                    Polyline3d[] polyColl1 = new Polyline3d[] { polyLine2, polyLine3, polyLine4 };
                    Arc[] arc1Coll = new Arc[] { arc1TrimHalo, arc2TrimHalo };
                    Solid3d solidToSubtract = new Solid3d();
                    // The loft runs through the three sections with the two arcs as guides; the
                    // result is subtracted from the main body below.
                    solidToSubtract.CreateLoftedSolid(polyColl1, arc1Coll, null, new LoftOptions());
                    // Subtraction must follow the main extrusion (ExtrudeAlongPath of r1); before
                    // that solidOut has no body to cut.
                    solidOut.BooleanOperation(BooleanOperationType.BoolSubtract, solidToSubtract);

                    #region Cleanup useless variables garbage collect
                    solidToSubtract.Dispose();
                    polyLine2.Dispose();
                    polyLine3.Dispose();
                    polyLine4.Dispose();
                    ptsColl2.Dispose();
                    ptsColl3.Dispose();
                    ptsColl4.Dispose();
                    arc1TrimHalo.Dispose();
                    arc2TrimHalo.Dispose();
                    #endregion

                }
                // Same cut for the top face, driven by OB2 instead of offsetBottom1. The slab
                // starts slabThickness above the top face so it grows downward into the duct.
                if (OB2 != 0)
                {
                    // With OB2 50, the slab's bottom edge starts on the roof and drops 50 by the
                    // outlet, which lowers the roof. A negative OB2 mirrors the floor case against
                    // the roof raised by extr2.
                    double maxConnecWidth = Math.Max(Connection1W, Connection2W);
                    connector1Normal = connector1Normal.DivideBy(connector1Normal.Length);
                    double slabThickness = OB2 > 0 ? 1 : 1 + (2 * Math.Abs(OB2));
                    Point3d zeroSidePoint1 = zeroPoint + (connector1Vector * straight1) + (connector1Normal * ((Connection1W / 2) + (bitInMM))) + (normalVec * (Connection1H / 2 + slabThickness));
                    Point3d zeroSidepoint2 = zeroSidePoint1 + normalVec.Negate() * slabThickness;
                    pnt1 = zeroSidepoint2 + connector1Normal.Negate() * (maxConnecWidth + (bitInMM * 2));
                    pnt2 = pnt1 + (normalVec * (slabThickness));

                    Point3dCollection ptsColl2 = new Point3dCollection();
                    ptsColl2.Add(zeroSidePoint1);
                    ptsColl2.Add(zeroSidepoint2);
                    ptsColl2.Add(pnt1);
                    ptsColl2.Add(pnt2);
                    Polyline3d polyLine2 = new Polyline3d(Poly3dType.SimplePoly, ptsColl2, true);

                    Point3d curveCenter = zeroSidePoint1 + ((normalVec.Negate() * slabThickness) / 2);
                    Point3d trimCenter = curveCenter + (connector1Normal * (radius1 - bitInMM));
                    Vector3d v2ch = trimCenter.GetVectorTo(curveCenter);
                    Vector3d v3ch = v2ch.RotateBy(-angle1 * (Math.PI / 180), normalVec);
                    Vector3d v1ch = normalVec.GetPerpendicularVector();
                    double startAngle2 = v1ch.GetAngleTo(v2ch, normalVec);
                    double endAngle2 = v1ch.GetAngleTo(v3ch, normalVec);
                    Arc arc1TrimHalo = new Arc(trimCenter, normalVec, radius1 - bitInMM, endAngle2, startAngle2);
                    Arc arc2TrimHalo = new Arc(trimCenter, normalVec, radius1 + maxConnecWidth + bitInMM, endAngle2, startAngle2);

                    zeroSidePoint1 = zeroSidePoint1 + (normalVec * (OB2 / 2));
                    zeroSidepoint2 = zeroSidepoint2 + normalVec.Negate() * (OB2 / 2);
                    pnt1 = pnt1 + normalVec.Negate() * (OB2 / 2);
                    pnt2 = pnt2 + (normalVec * (OB2 / 2));

                    Point3dCollection ptsColl3 = new Point3dCollection();
                    ptsColl3.Add(zeroSidePoint1);
                    ptsColl3.Add(zeroSidepoint2);
                    ptsColl3.Add(pnt1);
                    ptsColl3.Add(pnt2);
                    Polyline3d polyLine3 = new Polyline3d(Poly3dType.SimplePoly, ptsColl3, true);
                    var matrix = Matrix3d.Rotation(-angle1 / 2 * (Math.PI / 180), normalVec, trimCenter);
                    polyLine3.TransformBy(matrix);

                    zeroSidePoint1 = zeroSidePoint1 + (normalVec * (OB2 / 2));
                    zeroSidepoint2 = zeroSidepoint2 + normalVec.Negate() * (OB2 / 2);
                    pnt1 = pnt1 + normalVec.Negate() * (OB2 / 2);
                    pnt2 = pnt2 + (normalVec * (OB2 / 2));

                    Point3dCollection ptsColl4 = new Point3dCollection();
                    ptsColl4.Add(zeroSidePoint1);
                    ptsColl4.Add(zeroSidepoint2);
                    ptsColl4.Add(pnt1);
                    ptsColl4.Add(pnt2);
                    Polyline3d polyLine4 = new Polyline3d(Poly3dType.SimplePoly, ptsColl4, true);
                    matrix = Matrix3d.Rotation(-angle1 * (Math.PI / 180), normalVec, trimCenter);
                    polyLine4.TransformBy(matrix);

                    Polyline3d[] polyColl1 = new Polyline3d[] { polyLine2, polyLine3, polyLine4 };
                    Arc[] arc1Coll = new Arc[] { arc1TrimHalo, arc2TrimHalo };
                    Solid3d solidToSubtract = new Solid3d();
                    solidToSubtract.CreateLoftedSolid(polyColl1, arc1Coll, null, new LoftOptions());
                    solidOut.BooleanOperation(BooleanOperationType.BoolSubtract, solidToSubtract);

                    #region Cleanup useless variables garbage collect
                    solidToSubtract.Dispose();
                    polyLine2.Dispose();
                    polyLine3.Dispose();
                    polyLine4.Dispose();
                    ptsColl2.Dispose();
                    ptsColl3.Dispose();
                    ptsColl4.Dispose();
                    arc1TrimHalo.Dispose();
                    arc2TrimHalo.Dispose();
                    #endregion
                }

                // Inlet straight: a Connection1W by Connection1H rectangle centred on the origin
                // across Direction, extruded forward by straight1 and united. It has no vertical
                // shift, so it matches the inlet depth.
                if (straight1 > 0)
                {
                    connector1Normal = connector1Normal.DivideBy(connector1Normal.Length);
                    Point3d pnt1_3 = zeroPoint + (connector1Normal * (Connection1W / 2)) + (normalVec * Connection1H / 2);
                    Point3d pnt2_3 = pnt1_3 + normalVec.Negate() * Connection1H;
                    pnt1 = pnt2_3 + connector1Normal.Negate() * Connection1W;
                    pnt2 = pnt1 + (normalVec * Connection1H);
                    Point3dCollection ptsColl3_1 = new Point3dCollection();
                    ptsColl3_1.Add(pnt1_3);
                    ptsColl3_1.Add(pnt2_3);
                    ptsColl3_1.Add(pnt1);
                    ptsColl3_1.Add(pnt2);
                    Polyline3d shape = new Polyline3d(Poly3dType.SimplePoly, ptsColl3_1, true);
                    Solid3d box1 = new Solid3d();
                    box1.CreateExtrudedSolid(shape, connector1Vector * straight1, new SweepOptions());
                    solidOut.BooleanOperation(BooleanOperationType.BoolUnite, box1);

                    #region Cleanup useless variables garbage collect
                    box1.Dispose();
                    ptsColl3_1.Dispose();
                    shape.Dispose();
                    #endregion
                }
                // The outlet centre is lifted to −Connection1H / 2 + offsetBottom1 + Connection2H
                // / 2; with 300, 50 and 200 that is 0, and with offsetBottom1 0 it is −50.
                // vect2Norm2 is vect2Norm1 turned another quarter turn, which is opposite to
                // pnt4Dir. The rectangle is extruded along vect2Norm1 by straight2.
                if (straight2 > 0)
                {
                    verticalConnection2 = verticalConnection2 + (normalVec * (0 - Connection1H / 2 + offsetBottom1 + Connection2H / 2));
                    Vector3d vect2Norm2 = vect2Norm1.RotateBy(-Math.PI / 2, normalVec);
                    vect2Norm2 = vect2Norm2.DivideBy(vect2Norm2.Length);
                    Point3d pnt4Off = verticalConnection2 + (vect2Norm2 * (Connection2W / 2)) + (normalVec * (Connection2H / 2));
                    Point3d pnt5Off = pnt4Off + (normalVec.Negate() * Connection2H);
                    pnt1 = pnt5Off + (vect2Norm2.Negate() * Connection2W);
                    pnt2 = pnt1 + (normalVec * Connection2H);

                    Point3dCollection ptsColl1 = new Point3dCollection();
                    ptsColl1.Add(pnt4Off);
                    ptsColl1.Add(pnt5Off);
                    ptsColl1.Add(pnt1);
                    ptsColl1.Add(pnt2);
                    Polyline3d shape = new Polyline3d(Poly3dType.SimplePoly, ptsColl1, true);

                    Solid3d box2 = new Solid3d();
                    box2.CreateExtrudedSolid(shape, vect2Norm1 * straight2, new SweepOptions());
                    solidOut.BooleanOperation(BooleanOperationType.BoolUnite, box2);
                    #region Cleanup useless variables garbage collect
                    box2.Dispose();
                    ptsColl1.Dispose();
                    shape.Dispose();
                    #endregion
                }
                #region Cleanup all the variables no longer needed
                // Only solidOut is kept; the plan curves, the region and the path are released.
                arc1.Dispose();
                arc2.Dispose();
                topLine.Dispose();
                r1.Dispose();
                extrudeLine.Dispose();
                dbObjCol1.Dispose();
                line1.Dispose();
                line2.Dispose();
                #endregion
                #endregion

                // The body was built around the origin in the object's own axes, so a move by
                // Location is the only transform left.
                mtx = Matrix3d.Displacement(locVec);
                solidOut.TransformBy(mtx);
            }
            catch { }
        }
        /// <summary>
        /// Builds a radius offset fitting. An S-shaped plan made of two pairs of arcs joins the
        /// inlet at straight1 to the outlet, which is shifted sideways by offsetRight and
        /// vertically by offsetBottom. The plan is extruded through the full height range, sliced
        /// by tilted planes for vertical offsets, united with inlet and outlet boxes and moved to
        /// Location. An exception leaves solidOut as built so far.
        /// </summary>
        public static void DrawRectRadiusOffsetSolid(DtObject dtObj, ref Solid3d solidOut)
        {
            try
            {
                #region Get the inputs we need
                Point3d zeroPoint = Point3d.Origin;
                Vector3d locVec = zeroPoint.GetVectorTo(dtObj.Location);
                Vector3d normalVec = dtObj.Normal;
                Vector3d connector1Vector = dtObj.Direction;
                //Connection 1
                double connec1W = dtObj.Connections[1].Width;
                double connec2W = dtObj.Connections[2].Width;
                double connec1H = dtObj.Connections[1].Depth;
                double connec2H = dtObj.Connections[2].Depth;
                //Longitudinal
                double offsetRight = dtObj.Dims.OffsetRight1;
                // Side room left beside connection 2. With connec1W 400, offsetRight 100 and
                // connec2W 300, it is 0.
                double offsetRightDiff = connec1W - offsetRight - connec2W;
                //Vertical
                double offsetBottom = dtObj.Dims.OffsetBottom1;
                // The roof counterpart of offsetBottom: 300 deep inlet, offset 50 and 200 deep
                // outlet leave 50.
                double offsetBottomDiff = connec1H - offsetBottom - connec2H;
                //Size
                double straight1 = dtObj.Dims.Straight1;
                double straight2 = dtObj.Dims.Straight2;
                // length1 is the offset run between the straights, e.g. Length1 1000 with
                // straights of 100 and 100 leaves 800.
                double length1 = dtObj.Dims.Length1 - straight1 - straight2;
                // With only a vertical offset, widths and depths are exchanged and the normal
                // turned a quarter turn about Direction, so the vertical shift is built as a
                // sideways one. offsetRight 0 and offsetBottom 60 become offsetRight 60 and
                // offsetBottom 0, and both diffs are recomputed from the swapped sizes.
                if (offsetRight == 0 && offsetBottom != 0)
                {//We switch this so that we can assume that offset right is greater than 0
                    double temp = connec1W;
                    connec1W = connec1H;
                    connec1H = temp;
                    double temp2 = connec2W;
                    connec2W = connec2H;
                    connec2H = temp2;
                    normalVec = normalVec.RotateBy(Math.PI / 2, connector1Vector);
                    offsetRight = offsetBottom;
                    offsetBottom = 0;
                    offsetBottomDiff = connec1H - offsetBottom - connec2H;
                    offsetRightDiff = connec1W - offsetRight - connec2W;
                }
                // Negating the normal also flips connector1Normal, so the offset is measured from
                // the other edge, whose offset is the old diff. Widths 400 and 300 with
                // offsetRight −50 give a diff of 150, so afterwards offsetRight is 150 and the
                // diff −50. The flip also exchanges top and bottom, so that pair is swapped too.
                if (offsetRight < 0)
                {//This will fix right side overlap issues
                    normalVec = normalVec.Negate();
                    double tempR = offsetRight;
                    offsetRight = offsetRightDiff;
                    offsetRightDiff = tempR;
                    double tempB = offsetBottom;
                    offsetBottom = offsetBottomDiff;
                    offsetBottomDiff = tempB;
                }
                connector1Vector = connector1Vector.DivideBy(connector1Vector.Length);
                Vector3d connector1Normal = connector1Vector.RotateBy(-(Math.PI / 2), normalVec);

                //Intersection points
                Point3d pntA1 = zeroPoint + (connector1Normal * (connec1W / 2));
                // A1 and A2 are the inlet corners, A1 on the connector1Normal side; B1 and B2 are
                // the same corners at the end of straight1.
                Point3d pntA2 = zeroPoint + (connector1Normal.Negate() * (connec1W / 2));
                Point3d pntB1 = pntA1 + (connector1Vector * straight1);
                Point3d pntB2 = pntA2 + (connector1Vector * straight1);
                // vecLong reaches from A1 to the matching outlet corner C1: the full length
                // forward and offsetRight toward the A2 side. C2 is the other outlet corner. E1
                // and D1 are C1 and C2 pulled back by straight2, where the curved part ends.
                Vector3d vecLong = connector1Vector * (straight1 + straight2 + length1) + (connector1Normal.Negate() * offsetRight);
                Point3d pntC1 = pntA1 + vecLong;
                Point3d pntC2 = pntC1 + (connector1Normal.Negate() * connec2W);
                Point3d pntD1 = pntC2 + connector1Vector.Negate() * straight2;
                Point3d pntE1 = pntC1 + connector1Vector.Negate() * straight2;
                #endregion
                #region Get Frame Region and shift to center
                Point3d pntMid1; Point3d pntMid2; Point3d pntMid3;
                Point3d pntY1; Point3d pntY2; Point3d pntY3; Point3d pntY4;
                Point3d pntArc1; Point3d pntArc2; Point3d pntArc3; Point3d pntArc4;
                // Arc centres: a point a quarter of the way along each half of the middle line is
                // projected perpendicular to it onto the plane of the nearby straight end, giving
                // pntY1 and pntY3. pntY2 and pntY4 are placed across from the other mid points at
                // the same distances. The wider connection decides which corners start the arcs,
                // so the else branch mirrors this with widths and ends exchanged.
                if (connec1W >= connec2W)
                {
                    #region Offset frame square calculation
                    pntMid3 = pntB1 + connector1Normal.Negate() * (connec2W / 2);
                    pntMid1 = pntB2 + connector1Normal * (connec2W / 2);
                    pntMid2 = pntD1 + connector1Normal * (connec2W / 2);
                    Vector3d vec5 = pntMid1.GetVectorTo(pntMid2) * .25;
                    Point3d pntO1 = pntMid1 + vec5;
                    Plane plane1 = new Plane(pntB1, connector1Vector);
                    vec5 = vec5.RotateBy(Math.PI / 2, normalVec);
                    pntY1 = pntO1.Project(plane1, vec5);
                    pntY2 = pntMid2 + connector1Normal * pntMid1.DistanceTo(pntY1);
                    Vector3d vec6 = pntMid2.GetVectorTo(pntMid3) * .25;
                    Point3d pntO2 = pntMid2 + vec6;
                    Plane plane2 = new Plane(pntE1, connector1Vector);
                    vec6 = vec6.RotateBy(Math.PI / 2, normalVec);
                    pntY3 = pntO2.Project(plane2, vec6);
                    pntY4 = pntMid3 + connector1Normal.Negate() * pntMid2.DistanceTo(pntY3);
                    #endregion
                    pntArc1 = pntB2; pntArc2 = pntD1; pntArc3 = pntE1; pntArc4 = pntB1;
                }
                else
                {
                    #region Offset frame square calculation
                    pntMid3 = pntD1 + connector1Normal * (connec1W / 2);
                    pntMid1 = pntE1 + connector1Normal.Negate() * (connec1W / 2);
                    pntMid2 = pntB1 + connector1Normal.Negate() * (connec1W / 2);
                    Vector3d vec5 = pntMid1.GetVectorTo(pntMid2) * .25;
                    Point3d pntO1 = pntMid1 + vec5;
                    Plane plane1 = new Plane(pntE1, connector1Vector);
                    vec5 = vec5.RotateBy(Math.PI / 2, normalVec);
                    pntY1 = pntO1.Project(plane1, vec5);
                    pntY2 = pntMid2 + connector1Normal.Negate() * pntMid1.DistanceTo(pntY1);
                    Vector3d vec6 = pntMid2.GetVectorTo(pntMid3) * .25;
                    Point3d pntO2 = pntMid2 + vec6;
                    Plane plane2 = new Plane(pntB1, connector1Vector);
                    vec6 = vec6.RotateBy(Math.PI / 2, normalVec);
                    pntY3 = pntO2.Project(plane2, vec6);
                    pntY4 = pntMid3 + connector1Normal * pntMid2.DistanceTo(pntY3);
                    #endregion
                    pntArc1 = pntE1; pntArc2 = pntB1; pntArc3 = pntB2; pntArc4 = pntD1;
                }
                #region Frame arcs
                // Each arc is centred on a Y point, starts at its pntArc corner and sweeps about
                // the normal until it points at its partner centre. Where the two arcs of a pair
                // reach the line through both centres, they share a tangent direction, so the S
                // bends without a corner. Angles are measured from one shared reference
                // perpendicular to the normal.
                Vector3d perpVec = normalVec.GetPerpendicularVector();
                Vector3d vecStart = pntY1.GetVectorTo(pntArc1);
                double dAngle = vecStart.GetAngleTo(pntY1.GetVectorTo(pntY2), normalVec);
                Vector3d vecEnd = vecStart.RotateBy(dAngle, normalVec);
                double sAngle = perpVec.GetAngleTo(vecStart, normalVec);
                double eAngle = perpVec.GetAngleTo(vecEnd, normalVec);
                Arc arc1 = new Arc(pntY1, normalVec, pntY1.DistanceTo(pntArc1), sAngle, eAngle);
                vecStart = pntY2.GetVectorTo(pntArc2);
                dAngle = vecStart.GetAngleTo(pntY2.GetVectorTo(pntY1), normalVec);
                vecEnd = vecStart.RotateBy(dAngle, normalVec);
                sAngle = perpVec.GetAngleTo(vecStart, normalVec);
                eAngle = perpVec.GetAngleTo(vecEnd, normalVec);
                Arc arc2 = new Arc(pntY2, normalVec, pntY2.DistanceTo(pntArc2), sAngle, eAngle);
                vecStart = pntY3.GetVectorTo(pntArc3);
                dAngle = vecStart.GetAngleTo(pntY3.GetVectorTo(pntY4), normalVec);
                vecEnd = vecStart.RotateBy(dAngle, normalVec);
                sAngle = perpVec.GetAngleTo(vecStart, normalVec);
                eAngle = perpVec.GetAngleTo(vecEnd, normalVec);
                Arc arc3 = new Arc(pntY3, normalVec, pntY3.DistanceTo(pntArc3), sAngle, eAngle);
                vecStart = pntY4.GetVectorTo(pntArc4);
                dAngle = vecStart.GetAngleTo(pntY4.GetVectorTo(pntY3), normalVec);
                vecEnd = vecStart.RotateBy(dAngle, normalVec);
                sAngle = perpVec.GetAngleTo(vecStart, normalVec);
                eAngle = perpVec.GetAngleTo(vecEnd, normalVec);
                Arc arc4 = new Arc(pntY4, normalVec, pntY4.DistanceTo(pntArc4), sAngle, eAngle);
                #endregion
                #region gather up everything needed for the region
                // The closed boundary is the inlet face B1–B2, the outlet face E1–D1 and the four
                // arcs.
                DBObjectCollection dbObjCol1 = new DBObjectCollection();
                dbObjCol1.Add(new Line(pntB1, pntB2));
                dbObjCol1.Add(new Line(pntE1, pntD1));
                dbObjCol1.Add(arc1);
                dbObjCol1.Add(arc2);
                dbObjCol1.Add(arc3);
                dbObjCol1.Add(arc4);
                #endregion
                Region r1 = Region.CreateFromCurves(dbObjCol1)[0] as Region;
                // The depth range, as in the elbow: down by half the inlet depth plus any negative
                // offsetBottom, and up by half plus any negative offsetBottomDiff.
                Matrix3d mtx = Matrix3d.Displacement((normalVec * (connec1H / 2 + (offsetBottom < 0 ? Math.Abs(offsetBottom) : 0))).Negate());
                r1.TransformBy(mtx);
                Point3d pntZ1 = zeroPoint.TransformBy(mtx);
                mtx = Matrix3d.Displacement(normalVec * (connec1H / 2 + (offsetBottomDiff < 0 ? Math.Abs(offsetBottomDiff) : 0)));
                Point3d pntZ2 = zeroPoint.TransformBy(mtx);
                Line extrudeLine = new Line(pntZ1, pntZ2);
                #endregion
                solidOut.ExtrudeAlongPath(r1, extrudeLine, 0.0);
                // Roof slice: t tilts the cut so it drops offsetBottomDiff over length1; 50 over
                // 800 gives about −3.6 degrees. The plane passes through the roof line at B1 with
                // the normal tilted by t about connector1Normal. Its reversed normal makes Slice
                // keep the opposite side from the floor slice below.
                if (offsetBottomDiff != 0)
                {
                    //Make solid cutter here for the upper side
                    double t = Math.Atan2(offsetBottomDiff * (-1), length1);
                    Point3d cutterPnt = pntB1 + normalVec * (connec1H / 2);
                    Plane cutter = new Plane(cutterPnt, normalVec.RotateBy(t, connector1Normal));
                    solidOut.Slice((Plane)cutter.ReverseNormal);
                }
                // The floor slice passes through the floor at B1, tilted by atan2(offsetBottom,
                // length1), so the floor rises by offsetBottom over the run.
                if (offsetBottom != 0)
                {
                    double t = Math.Atan2(offsetBottom, length1);
                    Plane cutter = new Plane(pntB1 + normalVec.Negate() * (connec1H / 2), normalVec.RotateBy(t, connector1Normal));
                    solidOut.Slice(cutter);
                }
                // The frame curves are disposed, and the emptied collection is reused for each box
                // outline.
                foreach (DBObject obj in dbObjCol1) { obj.Dispose(); }
                dbObjCol1.Clear();
                // Inlet box: the A1, A2, B2, B1 rectangle on the floor, extruded through the full
                // inlet depth.
                if (straight1 > 0)
                {
                    dbObjCol1.Add(new Line(pntA1, pntA2));
                    dbObjCol1.Add(new Line(pntA2, pntB2));
                    dbObjCol1.Add(new Line(pntB2, pntB1));
                    dbObjCol1.Add(new Line(pntB1, pntA1));
                    Region box1Region = Region.CreateFromCurves(dbObjCol1)[0] as Region;
                    mtx = Matrix3d.Displacement((normalVec * (connec1H / 2)).Negate());
                    box1Region.TransformBy(mtx);
                    Point3d pntZ3 = zeroPoint.TransformBy(mtx);
                    mtx = Matrix3d.Displacement(normalVec * (connec1H / 2));
                    pntZ2 = zeroPoint.TransformBy(mtx);
                    Line box1Path = new Line(pntZ3, pntZ2);
                    Solid3d box1SolidOut = new Solid3d();
                    box1SolidOut.ExtrudeAlongPath(box1Region, box1Path, 0.0);
                    solidOut.BooleanOperation(BooleanOperationType.BoolUnite, box1SolidOut);
                    foreach (DBObject obj in dbObjCol1) { obj.Dispose(); }
                    dbObjCol1.Clear();
                    #region Garbage Collect
                    box1Region.Dispose();
                    box1SolidOut.Dispose();
                    box1Path.Dispose();
                    #endregion
                }
                // The outlet box runs from offsetBottom above the inlet floor to offsetBottomDiff
                // below its roof. With depth 300 and both offsets 50 it spans −100 to +100, the
                // 200 of the outlet.
                if (straight2 > 0)
                {
                    dbObjCol1.Add(new Line(pntD1, pntC2));
                    dbObjCol1.Add(new Line(pntC2, pntC1));
                    dbObjCol1.Add(new Line(pntC1, pntE1));
                    dbObjCol1.Add(new Line(pntE1, pntD1));
                    Region box2Region = Region.CreateFromCurves(dbObjCol1)[0] as Region;
                    mtx = Matrix3d.Displacement(normalVec.Negate() * (connec1H / 2 - offsetBottom));
                    box2Region.TransformBy(mtx);
                    Point3d pntZ3 = pntE1.TransformBy(mtx);
                    mtx = Matrix3d.Displacement(normalVec * (connec1H / 2 - offsetBottomDiff));
                    pntZ2 = pntE1.TransformBy(mtx);
                    Line box2Path = new Line(pntZ3, pntZ2);
                    Solid3d box2SolidOut = new Solid3d();
                    box2SolidOut.ExtrudeAlongPath(box2Region, box2Path, 0.0);
                    solidOut.BooleanOperation(BooleanOperationType.BoolUnite, box2SolidOut);
                    foreach (DBObject obj in dbObjCol1) { obj.Dispose(); }
                    dbObjCol1.Clear();
                    #region Garbage Collect
                    box2Region.Dispose();
                    box2SolidOut.Dispose();
                    box2Path.Dispose();
                    #endregion
                }
                #region Cleanup useless objects
                r1.Dispose();
                dbObjCol1.Dispose();
                extrudeLine.Dispose();
                arc1.Dispose();
                arc2.Dispose();
                arc3.Dispose();
                arc4.Dispose();
                #endregion

                // Final move from the local origin to the fitting's Location.
                mtx = Matrix3d.Displacement(locVec);
                solidOut.TransformBy(mtx);
            }
            catch { }
        }
        /// <summary>
        /// Builds a Parker elbow: a plan of the inlet run ending in a quarter-round corner of
        /// radius conWidth1 about C1, extruded to the inlet depth. Two planes slice it for vertical
        /// offsets, and an outlet block out to the side is united with it. An exception leaves
        /// solidOut as built so far.
        /// </summary>
        public static void DrawRectParkerElbow(DtObject dtObj, ref Solid3d solidOut)
        {
            try
            {
                #region Get Props
                Point3d zeroPoint = Point3d.Origin;
                Vector3d locVec = zeroPoint.GetVectorTo(dtObj.Location);
                Vector3d normalVec = dtObj.Normal;
                Vector3d connector1Vector = dtObj.Direction;
                //Connection 1
                double conWidth1 = dtObj.Connections[1].Width;
                double conWidth2 = dtObj.Connections[2].Width;
                double conHeight1 = dtObj.Connections[1].Depth;
                double conHeight2 = dtObj.Connections[2].Depth;
                //Dims
                double straight1 = dtObj.Dims.Straight1;
                double straight2 = dtObj.Dims.Straight2;
                double length1 = dtObj.Dims.Length1;
                double offsetBottom = dtObj.Dims.OffsetBottom1;
                // The roof gap: 300 deep inlet, offsetBottom 50 and 200 deep outlet leave 50.
                double offsetBottomDiff = conHeight1 - offsetBottom - conHeight2;
                #endregion
                //Check to make sure nothings goofy
                if (length1 < conWidth1 + straight1) { return; }
                // These checks return before any geometry is made and before the move by Location,
                // leaving solidOut untouched. That happens when length1 cannot hold straight1 plus
                // either connection width, or when either vertical offset is negative.
                if (length1 < conWidth2 + straight1) { return; }
                if (offsetBottom < 0 || offsetBottomDiff < 0) { return; }
                connector1Vector = connector1Vector.DivideBy(connector1Vector.Length);
                Vector3d connector1Normal = connector1Vector.RotateBy(-Math.PI / 2, normalVec);
                #region make them all points
                // A1 and A2 are the inlet corners, A2 on the connector1Normal side, and B1 and B2
                // are the same corners at straight1. C1 lies conWidth1 short of the far end on the
                // A2 side and centres the corner arc. C2 is across from C1 on the A1 side, D1 is
                // the far end on the A2 side, and D2 and E1 are D1 and C1 pushed sideways by
                // straight2.
                Point3d pntA1 = zeroPoint + connector1Normal.Negate() * (conWidth1 / 2);
                Point3d pntA2 = zeroPoint + connector1Normal * (conWidth1 / 2);
                Point3d pntB1 = zeroPoint + connector1Normal.Negate() * (conWidth1 / 2) + connector1Vector * straight1;
                Point3d pntB2 = zeroPoint + connector1Normal * (conWidth1 / 2) + connector1Vector * straight1;
                Point3d pntC1 = pntA2 + connector1Vector * (length1 - conWidth1);
                Point3d pntC2 = pntC1 + connector1Normal.Negate() * conWidth1;
                Point3d pntD1 = pntA2 + connector1Vector * (length1);
                Point3d pntD2 = pntD1 + connector1Normal * straight2;
                Point3d pntE1 = pntC1 + connector1Normal * straight2;
                #endregion

                // C1→C2 and C1→D1 are perpendicular, so arc1 is a counterclockwise quarter circle
                // of radius conWidth1 from C2 to D1. Their cross product is the arc's axis, and N1
                // is the reference for both angles.
                Vector3d arc1Axis = pntC1.GetVectorTo(pntC2);
                Vector3d arc1Axis2 = pntC1.GetVectorTo(pntD1);
                Vector3d arc1Axis3 = arc1Axis.CrossProduct(arc1Axis2);
                Vector3d N1 = arc1Axis3.GetPerpendicularVector();
                double startAngle1 = arc1Axis.GetAngleTo(N1, arc1Axis3.Negate());
                double endAngle1 = arc1Axis2.GetAngleTo(N1, arc1Axis3.Negate());

                Arc arc1 = new Arc(pntC1, arc1Axis3, conWidth1, startAngle1, endAngle1);
                #region do region ectrude
                DBObjectCollection dbObjCol1 = new DBObjectCollection();
                dbObjCol1.Add(new Line(pntA1, pntA2));
                dbObjCol1.Add(new Line(pntA2, pntD1));
                dbObjCol1.Add(arc1);
                // The line from C2 back to A1 is added only while length1 exceeds conWidth1; at
                // equality C2 coincides with A1.
                if (length1 - conWidth1 > 0)
                { dbObjCol1.Add(new Line(pntC2, pntA1)); }
                Region r1 = Region.CreateFromCurves(dbObjCol1)[0] as Region;
                var mtx = Matrix3d.Displacement(normalVec.Negate() * (conHeight1 / 2));
                r1.TransformBy(mtx);
                Point3d pntExactA1 = zeroPoint.TransformBy(mtx);
                mtx = Matrix3d.Displacement(normalVec * (conHeight1 / 2));
                Point3d pntExactOrigin = zeroPoint.TransformBy(mtx);
                Line extr1 = new Line(pntExactA1, pntExactOrigin);
                solidOut.ExtrudeAlongPath(r1, extr1, 0.0);
                #endregion
                #region do the offset bottoms
                // The floor plane passes through B1 and B2 on the floor and through D1 raised by
                // offsetBottom. With a depth of 300 and offsetBottom 50, the point at D1 is at
                // −100, so the floor ramps up toward the far end.
                if (offsetBottom != 0)
                {

                    Point3d WP1 = pntB1 + normalVec.Negate() * (conHeight1 / 2);
                    Point3d WP2 = pntB2 + normalVec.Negate() * (conHeight1 / 2);
                    Point3d WP3 = pntD1 + normalVec.Negate() * (conHeight1 / 2 - offsetBottom);
                    Plane p1 = new Plane(WP1, WP2, WP3);
                    solidOut.Slice((Plane)p1.ReverseNormal);
                }
                // The roof plane passes through B1 and B2 on the roof and through D1 lowered by
                // offsetBottomDiff. Slice is given this plane unreversed, so it keeps the opposite
                // side from the floor cut.
                if (offsetBottomDiff != 0)
                {
                    Point3d WP1 = pntB1 + normalVec * (conHeight1 / 2);
                    Point3d WP2 = pntB2 + normalVec * (conHeight1 / 2);
                    Point3d WP3 = pntD1 + normalVec * (conHeight1 / 2 - offsetBottomDiff);
                    Plane p1 = new Plane(WP1, WP2, WP3);
                    solidOut.Slice(p1);
                }
                #endregion
                // D1 and D2 move down to the outlet floor, −(conHeight1 / 2 − offsetBottom). The
                // slices above use the unmoved D1, so they must stay before this block. The new
                // rectangle runs back by conWidth2 from the far end and out by straight2, and
                // together with arc1 it is extruded up by conHeight2.
                if (straight2 > 0)
                {
                    // Lines from the main outline are disposed, but arc1 is kept for reuse.
                    foreach (DBObject obj in dbObjCol1) { if (obj != arc1) { obj.Dispose(); } }
                    dbObjCol1.Clear();
                    pntD1 = pntD1 + normalVec.Negate() * ((conHeight1 / 2) - offsetBottom);
                    pntD2 = pntD2 + normalVec.Negate() * ((conHeight1 / 2) - offsetBottom);
                    pntC1 = pntD1 + connector1Vector.Negate() * conWidth2;
                    pntE1 = pntD2 + connector1Vector.Negate() * conWidth2;
                    dbObjCol1.Add(new Line(pntC1, pntE1));
                    dbObjCol1.Add(new Line(pntE1, pntD2));
                    dbObjCol1.Add(new Line(pntD2, pntD1));
                    dbObjCol1.Add(new Line(pntD1, pntC1));
                    // The arc is reused in the outlet profile. It is kept out of the loop above
                    // and disposed once, with this collection, below.
                    dbObjCol1.Add(arc1);
                    Region r1Y = Region.CreateFromCurves(dbObjCol1)[0] as Region;
                    Line extruder = new Line(pntC1, pntC1 + normalVec * conHeight2);
                    Solid3d solis = new Solid3d();
                    solis.ExtrudeAlongPath(r1Y, extruder, 0.0);
                    solidOut.BooleanOperation(BooleanOperationType.BoolUnite, solis);
                    solis.Dispose();
                    r1Y.Dispose();
                    extruder.Dispose();
                }
                #region Clean up the garbage
                r1.Dispose();
                extr1.Dispose();
                // arc1 is in dbObjCol1 on both paths, so this loop releases it along with the
                // outlet lines.
                foreach (DBObject obj in dbObjCol1) { obj.Dispose(); }
                dbObjCol1.Dispose();
                #endregion
                Matrix3d mtx2 = Matrix3d.Displacement(locVec);
                solidOut.TransformBy(mtx2);
            }
            catch { }
        }
        /// <summary>
        /// Builds a Y-branch. Connection 3 leaves through a bend of radius1 that turns toward
        /// connector1Normal by Angle1, capped at 90 degrees; connection 2 runs straight on,
        /// offsetLeft1 in from the B2 side. The bent branch is lofted along four sloping spline
        /// rails, and the straight run is lofted from the inlet slice between B2 and Y1 to the
        /// connection 2 face. A triangular prism fills the fork, straight boxes are united, and the
        /// body is moved to Location.
        /// </summary>
        public static void DrawRectYBranch(DtObject dtObj, ref Solid3d solidOut)
        {
            try
            {

                Point3d zeroPoint = Point3d.Origin;
                Vector3d locVec = zeroPoint.GetVectorTo(dtObj.Location);
                Vector3d normalVec = dtObj.Normal;
                Vector3d connector1Vector = dtObj.Direction;
                double C1W = dtObj.Connections[1].Width;
                double C2W = dtObj.Connections[2].Width;
                double C3W = dtObj.Connections[3].Width;
                double C1H = dtObj.Connections[1].Depth;
                double C2H = dtObj.Connections[2].Depth;
                double C3H = dtObj.Connections[3].Depth;
                double radius1 = dtObj.Dims.Radius1;
                double straight1 = dtObj.Dims.Straight1;
                double straight2 = dtObj.Dims.Straight2;
                double straight3 = dtObj.Dims.Straight3;
                double angleDegrees = dtObj.Dims.Angle1 < 90 ? dtObj.Dims.Angle1 : 90;
                double offsetBottom2 = dtObj.Dims.OffsetBottom2;
                // The roof drop over the bent branch: C1H 300, offsetBottom2 50 and C3H 200 give
                // 50.
                double C2H_CutOff_CenterBranch = C1H - offsetBottom2 - C3H;
                double offsetBottom1 = dtObj.Dims.OffsetBottom1;
                double offsetLeft1 = dtObj.Dims.OffsetLeft1;
                double offsetLeft2 = dtObj.Dims.OffsetLeft2;
                double length1 = dtObj.Dims.Length1;
                // Each straight gains 0.001, so a zero straight still passes the > 0 tests below
                // and builds a thin box. straight1 also places straightP, B1 and B2 with this
                // margin.
                straight1 = straight1 + .001;
                straight2 = straight2 + .001;
                straight3 = straight3 + .001;
                #region Intersection points for intial paths
                connector1Vector = connector1Vector.DivideBy(connector1Vector.Length);
                Vector3d connector1Normal = connector1Vector.RotateBy(-Math.PI / 2, normalVec);
                // straightP faces along Direction at the end of straight1; its signed distances
                // pick the crossing further forward.
                Plane straightP = new Plane(zeroPoint + connector1Vector * straight1, connector1Vector);
                Point3d pntA1 = zeroPoint + connector1Normal * (C1W / 2);
                Point3d pntA2 = zeroPoint + connector1Normal.Negate() * (C1W / 2);
                Point3d pntB1 = pntA1 + connector1Vector * straight1;
                Point3d pntB2 = pntA2 + connector1Vector * straight1;
                // C1 is the bend centre, radius1 to the side of B1, and the arc through B1 is the
                // tight wall. vectC2 is vectC1 swung clockwise by the branch angle, so C2 ends the
                // tight wall at the branch outlet. D1, C3W further out from C1, is the branch's
                // other side.
                Point3d pntC1 = pntB1 + connector1Normal * radius1;
                Vector3d vectC1 = pntC1.GetVectorTo(pntB1);
                Vector3d vectC2 = vectC1.RotateBy(-angleDegrees * (Math.PI / 180), normalVec);
                Point3d pntC2 = pntC1 + vectC2;
                Vector3d vecColOffset = vectC2.DivideBy(vectC2.Length);
                //D2 is the center of the inside arc of the center branch
                Point3d pntD1 = pntC2 + vecColOffset * C3W;
                // D2 lies C1W + radius1 back from D1 along the same radial line, so a circle of
                // that radius about D2 passes through D1.
                Point3d pntD2 = pntD1 + vecColOffset.Negate() * (C1W + radius1);
                //D3 and D4 are the ends of the straight of the center branch (straight3)
                vecColOffset = vecColOffset.RotateBy(-Math.PI / 2, normalVec);
                Point3d pntD3 = pntC2 + vecColOffset * straight3;
                Point3d pntD4 = pntD1 + vecColOffset * straight3;
                #endregion
                #region Determine the inside arc
                // Where that circle crosses a line parallel to Direction, offsetLeft2 in from B2,
                // the inside curve meets the straight run's wall. The code reads two crossings, so
                // a line that misses the circle throws and the catch ends the build.
                CircularArc3d insideCircle = new CircularArc3d(pntD2, normalVec, C1W + radius1);
                Point3d pntL1 = pntB2 + connector1Normal * offsetLeft2;
                Point3d pntL2 = pntL1 + connector1Vector * (radius1 * 2);
                Line3d offsetLine = new Line3d(pntL1, pntL2);
                Point3d[] intersections = insideCircle.IntersectWith(offsetLine);
                Point3d pntY1;
                if (straightP.GetSignedDistanceTo(intersections[0]) > straightP.GetSignedDistanceTo(intersections[1]))
                { pntY1 = intersections[0]; }
                else { pntY1 = intersections[1]; }
                // Circle1 is split at D1 and Y1, and the shorter piece is kept as the inside wall
                // between the branch and the straight run.
                Circle Circle1 = new Circle(pntD2, normalVec, C1W + radius1);
                DBObjectCollection dbCol1 = new DBObjectCollection();
                Point3dCollection pntcol1 = new Point3dCollection();
                pntcol1.Add(pntD1);
                pntcol1.Add(pntY1);
                dbCol1 = Circle1.GetSplitCurves(pntcol1);
                Arc arc1 = null;
                Arc arcA = dbCol1[0] as Arc;
                Arc arcB = dbCol1[1] as Arc;
                if (arcA.Length < arcB.Length)
                { arc1 = arcA; }
                else { arc1 = arcB; }
                #region Main arc
                // arcMain1 runs counterclockwise from the angle of vectC2 to that of vectC1, from
                // C2 back to B1, which makes its end parameter the inlet end.
                Vector3d perpArc1 = normalVec.GetPerpendicularVector();
                double rot1 = perpArc1.GetAngleTo(vectC2, normalVec);
                double rot2 = perpArc1.GetAngleTo(vectC1, normalVec);
                Arc arcMain1 = new Arc(pntC1, normalVec, pntC1.DistanceTo(pntB1), rot1, rot2);
                #endregion
                #endregion
                #region Straight branch points
                // G1 is offsetLeft1 in from the B2 side at the start of the connection 2 straight:
                // length1 from the inlet, less both straights, each of which already carries
                // 0.001. G2 is C2W further across, and G3 and G4 are the far ends.
                Point3d pntG1 = pntB2 + connector1Vector * (length1 - straight1 - straight2);
                pntG1 = pntG1 + connector1Normal * offsetLeft1;
                Point3d pntG2 = pntG1 + connector1Normal * C2W;
                Point3d pntG3 = pntG1 + connector1Vector * straight2;
                Point3d pntG4 = pntG2 + connector1Vector * straight2;
                #endregion
                #region Start making the 3D Solid
                #region first loft solid
                #region Get arc path
                // Roof rails: the arc is raised to the top face and sampled at nine evenly spaced
                // parameters from its inlet end. Each point drops a further eighth of the roof
                // drop, 6.25 per step for a drop of 50, so the rail slopes down to the branch
                // roof.
                var mtx = Matrix3d.Displacement(normalVec * (C1H / 2));
                arcMain1.TransformBy(mtx);
                Point3dCollection arcPC1 = new Point3dCollection();
                double arcParam = (arcMain1.EndParam - arcMain1.StartParam) / 8;
                double arcParamHeight = C2H_CutOff_CenterBranch / 8;
                for (int i = 0; i <= 8; i++)
                {
                    arcPC1.Add(arcMain1.GetPointAtParameter(arcMain1.EndParam - (arcParam * i)) + normalVec.Negate() * (arcParamHeight * i));
                }
                // The spline is fitted through the nine sampled points with zero fit tolerance.
                Spline splineA1 = new Spline(arcPC1, 2, 0);
                arcPC1.Clear();

                arc1.TransformBy(mtx);
                arcParam = (arc1.EndParam - arc1.StartParam) / 8;
                arcParamHeight = C2H_CutOff_CenterBranch / 8;
                for (int i = 0; i <= 8; i++)
                {
                    arcPC1.Add(arc1.GetPointAtParameter(arc1.EndParam - (arcParam * i)) + normalVec.Negate() * (arcParamHeight * i));
                }
                Spline splineB1 = new Spline(arcPC1, 2, 0);


                // The arcs were raised to the top face by C1H / 2 before the upper rails were
                // sampled. Moving them down by the full C1H puts them on the bottom face for the
                // lower rails.
                mtx = Matrix3d.Displacement(normalVec.Negate() * (C1H));
                arcMain1.TransformBy(mtx);
                arcPC1.Clear();
                arcParam = (arcMain1.EndParam - arcMain1.StartParam) / 8;
                // The arcs now lie on the floor, and these rails climb in eighths of
                // offsetBottom2, so the branch floor ends offsetBottom2 higher.
                arcParamHeight = offsetBottom2 / 8;
                for (int i = 0; i <= 8; i++)
                {
                    arcPC1.Add(arcMain1.GetPointAtParameter(arcMain1.EndParam - (arcParam * i)) + normalVec * (arcParamHeight * i));
                }
                Spline splineA2 = new Spline(arcPC1, 2, 0);
                arcPC1.Clear();

                arc1.TransformBy(mtx);
                arcParam = (arc1.EndParam - arc1.StartParam) / 8;
                arcParamHeight = offsetBottom2 / 8;
                for (int i = 0; i <= 8; i++)
                {
                    arcPC1.Add(arc1.GetPointAtParameter(arc1.EndParam - (arcParam * i)) + normalVec * (arcParamHeight * i));
                }
                Spline splineB2 = new Spline(arcPC1, 2, 0);
                #endregion
                #region Get Loft Path
                // The end sections are the closed quads through the four rails' start points and
                // through their end points.
                arcPC1.Clear();
                arcPC1.Add(splineA1.StartPoint);
                arcPC1.Add(splineB1.StartPoint);
                arcPC1.Add(splineB2.StartPoint);
                arcPC1.Add(splineA2.StartPoint);
                Polyline3d ptStart = new Polyline3d(Poly3dType.SimplePoly, arcPC1, true);
                arcPC1.Clear();
                arcPC1.Add(splineA1.EndPoint);
                arcPC1.Add(splineB1.EndPoint);
                arcPC1.Add(splineB2.EndPoint);
                arcPC1.Add(splineA2.EndPoint);
                Polyline3d ptEnd = new Polyline3d(Poly3dType.SimplePoly, arcPC1, true);
                Polyline3d[] crossSections = { ptStart, ptEnd };
                Entity[] entCol1 = { splineA1, splineB1, splineB2, splineA2 };
                // The loft is tried only when both sections are planar; otherwise solidOut gets no
                // branch body. This first loft builds solidOut itself, and every later body is
                // united into it.
                if ((ptStart.IsPlanar & ptEnd.IsPlanar))
                {
                    solidOut.CreateLoftedSolid(crossSections, entCol1, null, new LoftOptions());
                }
                #region GarbageCollect
                ptStart.Dispose();
                ptEnd.Dispose();
                #endregion
                #endregion
                #endregion
                #region second loft solid
                // The straight run is lofted from the inlet slice between B2 and Y1, full inlet
                // depth, to the connection 2 face at G1 and G2. That face's floor is offsetBottom1
                // above the inlet floor: with C1H 300, offsetBottom1 50 and C2H 200 it spans −100
                // to +100. Two lines from opposite corners guide the loft.
                Point3d pntTop1 = pntB1 + normalVec * (C1H / 2);
                Point3d pntTop2 = pntY1 + normalVec * (C1H / 2);
                Point3d pntTop3 = pntB2 + normalVec * (C1H / 2);
                Point3d pntBot1 = pntB1 + normalVec.Negate() * (C1H / 2);
                Point3d pntBot2 = pntY1 + normalVec.Negate() * (C1H / 2);
                Point3d pntBot3 = pntB2 + normalVec.Negate() * (C1H / 2);
                Point3d pntH1 = pntG1 + normalVec.Negate() * (C1H / 2 - offsetBottom1);
                Point3d pntH2 = pntG2 + normalVec.Negate() * (C1H / 2 - offsetBottom1);
                Point3d pntH3 = pntH1 + normalVec * C2H;
                Point3d pntH4 = pntH2 + normalVec * C2H;

                arcPC1.Clear();
                arcPC1.Add(pntBot3);
                arcPC1.Add(pntTop3);
                arcPC1.Add(pntTop2);
                arcPC1.Add(pntBot2);
                Polyline3d ptStart2 = new Polyline3d(Poly3dType.SimplePoly, arcPC1, true);
                arcPC1.Clear();
                arcPC1.Add(pntH1);
                arcPC1.Add(pntH3);
                arcPC1.Add(pntH4);
                arcPC1.Add(pntH2);
                Polyline3d ptEnd2 = new Polyline3d(Poly3dType.SimplePoly, arcPC1, true);
                crossSections = new Polyline3d[] { ptStart2, ptEnd2 };
                Line[] guideLines = { new Line(pntTop3, pntH3), new Line(pntBot2, pntH2) };
                Solid3d loftedSolid = new Solid3d();
                if ((ptStart2.IsPlanar & ptEnd2.IsPlanar))
                {
                    loftedSolid.CreateLoftedSolid(crossSections, guideLines, null, new LoftOptions());
                    solidOut.BooleanOperation(BooleanOperationType.BoolUnite, loftedSolid);
                }
                #region GarbageCollect
                ptStart2.Dispose();
                ptEnd2.Dispose();
                guideLines[0].Dispose();
                guideLines[1].Dispose();
                loftedSolid.Dispose();
                #endregion
                #endregion
                #region Third Loft Solid
                // A triangular prism over B1, Y1 and B2 through the full inlet depth fills the
                // fork between the two lofts. This loft has no planarity check.
                arcPC1.Clear();
                arcPC1.Add(pntTop1);
                arcPC1.Add(pntTop2);
                arcPC1.Add(pntTop3);
                Polyline3d ptStart3 = new Polyline3d(Poly3dType.SimplePoly, arcPC1, true);
                arcPC1.Clear();
                arcPC1.Add(pntBot1);
                arcPC1.Add(pntBot2);
                arcPC1.Add(pntBot3);
                Polyline3d ptEnd3 = new Polyline3d(Poly3dType.SimplePoly, arcPC1, true);
                crossSections = new Polyline3d[] { ptStart3, ptEnd3 };
                entCol1 = new Entity[] { new Line(pntTop1, pntBot1), new Line(pntTop2, pntBot2), new Line(pntTop3, pntBot3) };
                loftedSolid = new Solid3d();
                loftedSolid.CreateLoftedSolid(crossSections, entCol1, null, new LoftOptions());
                entCol1[0].Dispose();
                entCol1[1].Dispose();
                entCol1[2].Dispose();
                solidOut.BooleanOperation(BooleanOperationType.BoolUnite, loftedSolid);
                #region GarbageCollect
                loftedSolid.Dispose();
                ptStart3.Dispose();
                ptEnd3.Dispose();
                #endregion
                #endregion
                #endregion

                #region Add the straights
                // Each box is drawn on the inlet floor and extruded upward. Branch boxes are first
                // lifted by their bottom offset and take their own depth.
                DBObjectCollection boxCol = new DBObjectCollection();
                if (straight1 > 0)
                {
                    boxCol.Clear();
                    Vector3d halfDown = normalVec.Negate() * (C1H / 2);
                    boxCol.Add(new Line(pntA1 + halfDown, pntA2 + halfDown));
                    boxCol.Add(new Line(pntA2 + halfDown, pntB2 + halfDown));
                    boxCol.Add(new Line(pntB2 + halfDown, pntB1 + halfDown));
                    boxCol.Add(new Line(pntB1 + halfDown, pntA1 + halfDown));
                    Region b1Region = Region.CreateFromCurves(boxCol)[0] as Region;
                    Line extrudeLine1 = new Line(pntA1 + halfDown, pntA1 + halfDown.Negate());
                    Solid3d straightSolid = new Solid3d();
                    straightSolid.ExtrudeAlongPath(b1Region, extrudeLine1, 0.0);
                    solidOut.BooleanOperation(BooleanOperationType.BoolUnite, straightSolid);
                    foreach (DBObject obj1 in boxCol)
                    { obj1.Dispose(); }
                    b1Region.Dispose();
                    extrudeLine1.Dispose();
                    straightSolid.Dispose();
                }
                // Branch 3 box: the C2, D1, D4, D3 rectangle beyond the bend, lifted by
                // offsetBottom2 and C3H tall.
                if (straight3 > 0)
                {
                    boxCol.Clear();
                    Vector3d halfDown = normalVec.Negate() * (C1H / 2);
                    boxCol.Add(new Line(pntC2 + halfDown, pntD1 + halfDown));
                    boxCol.Add(new Line(pntD1 + halfDown, pntD4 + halfDown));
                    boxCol.Add(new Line(pntD4 + halfDown, pntD3 + halfDown));
                    boxCol.Add(new Line(pntD3 + halfDown, pntC2 + halfDown));
                    Region b1Region = Region.CreateFromCurves(boxCol)[0] as Region;
                    b1Region.TransformBy(Matrix3d.Displacement(normalVec * offsetBottom2));
                    Line extrudeLine1 = new Line(pntC2 + normalVec * (-C1H / 2 + offsetBottom2), pntC2 + normalVec * (-C1H / 2 + offsetBottom2 + C3H));
                    Solid3d straightSolid = new Solid3d();
                    straightSolid.ExtrudeAlongPath(b1Region, extrudeLine1, 0.0);
                    solidOut.BooleanOperation(BooleanOperationType.BoolUnite, straightSolid);
                    foreach (DBObject obj1 in boxCol)
                    { obj1.Dispose(); }
                    b1Region.Dispose();
                    extrudeLine1.Dispose();
                    straightSolid.Dispose();
                }
                // Connection 2 box: the G rectangle, lifted by offsetBottom1 and C2H tall.
                if (straight2 > 0)
                {
                    boxCol.Clear();
                    Vector3d halfDown = normalVec.Negate() * (C1H / 2);
                    boxCol.Add(new Line(pntG1 + halfDown, pntG3 + halfDown));
                    boxCol.Add(new Line(pntG3 + halfDown, pntG4 + halfDown));
                    boxCol.Add(new Line(pntG4 + halfDown, pntG2 + halfDown));
                    boxCol.Add(new Line(pntG2 + halfDown, pntG1 + halfDown));
                    Region b1Region = Region.CreateFromCurves(boxCol)[0] as Region;
                    b1Region.TransformBy(Matrix3d.Displacement(normalVec * offsetBottom1));
                    Line extrudeLine1 = new Line(pntG1 + normalVec * (-C1H / 2 + offsetBottom1), pntG1 + normalVec * (-C1H / 2 + offsetBottom1 + C2H));
                    Solid3d straightSolid = new Solid3d();
                    straightSolid.ExtrudeAlongPath(b1Region, extrudeLine1, 0.0);
                    solidOut.BooleanOperation(BooleanOperationType.BoolUnite, straightSolid);
                    foreach (DBObject obj1 in boxCol)
                    { obj1.Dispose(); }
                    b1Region.Dispose();
                    extrudeLine1.Dispose();
                    straightSolid.Dispose();
                }
                #endregion
                #region Clean up the mess!
                // The helper circle, its split pieces, the arcs and the rails are released; only
                // solidOut is kept.
                Circle1.Dispose();
                foreach (DBObject obj1 in dbCol1)
                { obj1.Dispose(); }
                arc1.Dispose();
                arcMain1.Dispose();
                splineA1.Dispose();
                splineB1.Dispose();
                splineA2.Dispose();
                splineB2.Dispose();
                #endregion
                // Final move from the local origin to the fitting's Location.
                var mtx2 = Matrix3d.Displacement(locVec);
                solidOut.TransformBy(mtx2);
            }
            catch { }
        }
        /// <summary>
        /// Builds a radius tee with two bent branches. Connection 3 turns toward connector1Normal
        /// about a centre radius2 from B1, which sits at straight4. Connection 2 turns the other
        /// way about a centre radius1 from B2, which sits at straight1. Each branch is lofted along
        /// four sloping spline rails, a third loft joins them at the inlet, straight boxes are
        /// united, and the body is moved to Location.
        /// </summary>
        public static void DrawRectTeeRadius(DtObject dtObj, ref Solid3d solidOut)
        {
            try
            {
                #region Get Props
                Point3d zeroPoint = Point3d.Origin;
                Vector3d locVec = zeroPoint.GetVectorTo(dtObj.Location);
                Vector3d normalVec = dtObj.Normal;
                Vector3d connector1Vector = dtObj.Direction;
                double C1W = dtObj.Connections[1].Width;
                double C2W = dtObj.Connections[2].Width;
                double C3W = dtObj.Connections[3].Width;
                double C1H = dtObj.Connections[1].Depth;
                double C2H = dtObj.Connections[2].Depth;
                double C3H = dtObj.Connections[3].Depth;
                double radius1 = dtObj.Dims.Radius1;
                double radius2 = dtObj.Dims.Radius2;
                double straight1 = dtObj.Dims.Straight1;
                double straight2 = dtObj.Dims.Straight2;
                double straight3 = dtObj.Dims.Straight3;
                double straight4 = dtObj.Dims.Straight4;
                double angle1Deg = dtObj.Dims.Angle1;
                double angle2Deg = dtObj.Dims.Angle2;
                double offsetBottom2 = dtObj.Dims.OffsetBottom2;
                // The roof drop over each branch is C1H minus that branch's bottom offset and
                // depth, e.g. 300 − 50 − 200 = 50.
                double C2D_WithBottomOffset = C1H - offsetBottom2 - C3H;
                double offsetBottom1 = dtObj.Dims.OffsetBottom1;
                double C1D_WithBottomOffset = C1H - offsetBottom1 - C2H;
                #endregion
                #region Intersection points for intial paths
                connector1Vector = connector1Vector.DivideBy(connector1Vector.Length);
                Vector3d connector1Normal = connector1Vector.RotateBy(-Math.PI / 2, normalVec);
                Point3d pntA1 = zeroPoint + connector1Normal * (C1W / 2);
                Point3d pntA2 = zeroPoint + connector1Normal.Negate() * (C1W / 2);
                // B1 sits at straight4 and B2 at straight1, so the two sides of the inlet can end
                // at different distances.
                Point3d pntB1 = pntA1 + connector1Vector * straight4;
                Point3d pntB2 = pntA2 + connector1Vector * straight1;
                Point3d pntC1 = pntB1 + connector1Normal * radius2;
                Vector3d vectC1 = pntC1.GetVectorTo(pntB1);
                Vector3d vectC2 = vectC1.RotateBy(-angle2Deg * (Math.PI / 180), normalVec);
                Point3d pntC2 = pntC1 + vectC2;
                Vector3d vecColOffset = vectC2.DivideBy(vectC2.Length);
                //D2 is the center of the inside arc of the center branch
                Point3d pntD1 = pntC2 + vecColOffset * C3W;
                // D2, C3W + C1W back from D1 along the radial line, centres the inside wall of
                // branch 3.
                Point3d pntD2 = pntD1 + vecColOffset.Negate() * (C3W + C1W);

                // E1 mirrors C1 on the other side, and vectE2 swings counterclockwise by angle1,
                // so branch 2 bends away from connector1Normal. F1 is its far side, and F2, C2W +
                // C1W back, centres its inside wall.
                Point3d pntE1 = pntB2 + connector1Normal.Negate() * radius1;
                Vector3d vectE1 = pntE1.GetVectorTo(pntB2);
                Vector3d vectE2 = vectE1.RotateBy(angle1Deg * (Math.PI / 180), normalVec);
                Point3d pntE2 = pntE1 + vectE2;
                Vector3d vecColOffset2 = vectE2.DivideBy(vectE2.Length);
                //F2 is the center of the inside arc of the right branch
                Point3d pntF1 = pntE2 + vecColOffset2 * C2W;
                Point3d pntF2 = pntF1 + vecColOffset2.Negate() * (C2W + C1W);
                //D3, D4, F3 and F4 are the ends of the branch straights
                vecColOffset = vecColOffset.RotateBy(-Math.PI / 2, normalVec);
                // The straights run along each outlet: branch 3's radial direction is turned
                // clockwise and branch 2's counterclockwise, and both are then normalised.
                vecColOffset = vecColOffset / vecColOffset.Length;

                Point3d pntD3 = pntC2 + vecColOffset * straight3;
                Point3d pntD4 = pntD1 + vecColOffset * straight3;
                vecColOffset2 = vecColOffset2.RotateBy(Math.PI / 2, normalVec);
                vecColOffset2 = vecColOffset2 / vecColOffset2.Length;
                Point3d pntF3 = pntE2 + vecColOffset2 * straight2;
                Point3d pntF4 = pntF1 + vecColOffset2 * straight2;
                #endregion
                #region Determine for for arcs
                //This Part figures out where the two inside arcs intersect each other for the 3-way branch
                Circle Circle1 = new Circle(pntD2, normalVec, pntD2.DistanceTo(pntD1));
                // Each circle passes through its branch's far side point, D1 or F1.
                Circle Circle2 = new Circle(pntF2, normalVec, pntF2.DistanceTo(pntF1));
                Vector3d pntF2_2 = (pntF2.GetVectorTo(pntD2));
                double dis1 = pntF2_2.Length;
                pntF2_2 = pntF2_2 / pntF2_2.Length;
                // Two-circle intersection: dis1 is the distance between the centres, a is the
                // distance from F2 to the foot of the common chord, and h is half the chord. With
                // dis1 1000 and both radii 700, a is 500 and h about 490. Y1 is taken on the side
                // reached by turning the centre line counterclockwise. If the circles do not meet,
                // Math.Sqrt of a negative gives NaN.
                double a = (Math.Pow(dis1, 2) - Math.Pow(Circle1.Radius, 2) + Math.Pow(Circle2.Radius, 2)) / (dis1 * 2);
                Point3d pntX1 = pntF2 + (pntF2_2 * a);
                Vector3d p1Ang = pntF2_2.RotateBy(Math.PI / 2, normalVec);
                double h = Math.Sqrt(Math.Pow(Circle2.Radius, 2) - Math.Pow(a, 2));
                Point3d pntY1 = pntX1 + (p1Ang * h);
                DBObjectCollection dbCol1 = new DBObjectCollection();
                Point3dCollection pntcol1 = new Point3dCollection();
                pntcol1.Add(pntD1);
                pntcol1.Add(pntY1);
                // Each circle is split at its far side point and Y1, and the shorter piece is that
                // branch's inside wall up to where the two walls meet.
                dbCol1 = Circle1.GetSplitCurves(pntcol1);
                Arc arc1 = null;
                Arc arcA = dbCol1[0] as Arc;
                Arc arcB = dbCol1[1] as Arc;
                if (arcA.Length < arcB.Length)
                { arc1 = arcA; }
                else { arc1 = arcB; }
                DBObjectCollection dbCol2 = new DBObjectCollection();
                Point3dCollection pntcol2 = new Point3dCollection();
                pntcol2.Add(pntF1);
                pntcol2.Add(pntY1);
                dbCol2 = Circle2.GetSplitCurves(pntcol2);
                Arc arc2 = null;
                Arc arcC = dbCol2[0] as Arc;
                Arc arcD = dbCol2[1] as Arc;
                if (arcC.Length < arcD.Length)
                { arc2 = arcC; }
                else { arc2 = arcD; }
                //First part
                Vector3d perpArc1 = normalVec.GetPerpendicularVector();
                double rot1 = perpArc1.GetAngleTo(vectC2, normalVec);
                double rot2 = perpArc1.GetAngleTo(vectC1, normalVec);
                // arcMain1 runs counterclockwise from C2 back to B1, so its branch 3 rails are
                // sampled from EndParam to start at the inlet.
                Arc arcMain1 = new Arc(pntC1, normalVec, pntC1.DistanceTo(pntB1), rot1, rot2);
                //second part
                rot1 = perpArc1.GetAngleTo(vectE1, normalVec);
                rot2 = perpArc1.GetAngleTo(vectE2, normalVec);
                // arcMain2 runs counterclockwise from B2 to E2, so its rails are sampled from
                // StartParam, also starting at the inlet.
                Arc arcMain2 = new Arc(pntE1, normalVec, pntE1.DistanceTo(pntB2), rot1, rot2);
                #endregion
                #region Start making the 3D Solid
                #region Get arc paths
                // Same rail scheme as the Y-branch, once per branch. Roof rails drop in eighths of
                // that branch's roof drop; after the move down by C1H, floor rails rise in eighths
                // of its bottom offset.
                var mtx = Matrix3d.Displacement(normalVec * (C1H / 2));
                arcMain1.TransformBy(mtx);
                Point3dCollection arcPC1 = new Point3dCollection();
                double arcParam = (arcMain1.EndParam - arcMain1.StartParam) / 8;
                double arcParamHeight = C2D_WithBottomOffset / 8;
                for (int i = 0; i <= 8; i++)
                {
                    arcPC1.Add(arcMain1.GetPointAtParameter(arcMain1.EndParam - (arcParam * i)) + normalVec.Negate() * (arcParamHeight * i));
                }
                Spline splineA1 = new Spline(arcPC1, 2, 0);
                arcPC1.Clear();

                arc1.TransformBy(mtx);
                arcParam = (arc1.EndParam - arc1.StartParam) / 8;
                arcParamHeight = C2D_WithBottomOffset / 8;
                for (int i = 0; i <= 8; i++)
                {
                    arcPC1.Add(arc1.GetPointAtParameter(arc1.EndParam - (arcParam * i)) + normalVec.Negate() * (arcParamHeight * i));
                }
                Spline splineB1 = new Spline(arcPC1, 2, 0);
                arcPC1.Clear();

                arcMain2.TransformBy(mtx);
                arcParam = (arcMain2.EndParam - arcMain2.StartParam) / 8;
                arcParamHeight = C1D_WithBottomOffset / 8;
                for (int i = 0; i <= 8; i++)
                {
                    arcPC1.Add(arcMain2.GetPointAtParameter(arcMain2.StartParam + (arcParam * i)) + normalVec.Negate() * (arcParamHeight * i));
                }
                Spline splineC1 = new Spline(arcPC1, 2, 0);
                arcPC1.Clear();

                arc2.TransformBy(mtx);
                arcParam = (arc2.EndParam - arc2.StartParam) / 8;
                arcParamHeight = C1D_WithBottomOffset / 8;
                for (int i = 0; i <= 8; i++)
                {
                    arcPC1.Add(arc2.GetPointAtParameter(arc2.StartParam + (arcParam * i)) + normalVec.Negate() * (arcParamHeight * i));
                }
                Spline splineD1 = new Spline(arcPC1, 2, 0);

                mtx = Matrix3d.Displacement(normalVec.Negate() * (C1H));
                arcMain1.TransformBy(mtx);
                arcPC1.Clear();
                arcParam = (arcMain1.EndParam - arcMain1.StartParam) / 8;
                arcParamHeight = offsetBottom2 / 8;
                for (int i = 0; i <= 8; i++)
                {
                    arcPC1.Add(arcMain1.GetPointAtParameter(arcMain1.EndParam - (arcParam * i)) + normalVec * (arcParamHeight * i));
                }
                Spline splineA2 = new Spline(arcPC1, 2, 0);
                arcPC1.Clear();

                arc1.TransformBy(mtx);
                arcParam = (arc1.EndParam - arc1.StartParam) / 8;
                arcParamHeight = offsetBottom2 / 8;
                for (int i = 0; i <= 8; i++)
                {
                    arcPC1.Add(arc1.GetPointAtParameter(arc1.EndParam - (arcParam * i)) + normalVec * (arcParamHeight * i));
                }
                Spline splineB2 = new Spline(arcPC1, 2, 0);
                arcPC1.Clear();

                arcMain2.TransformBy(mtx);
                arcParam = (arcMain2.EndParam - arcMain2.StartParam) / 8;
                arcParamHeight = offsetBottom1 / 8;
                for (int i = 0; i <= 8; i++)
                {
                    arcPC1.Add(arcMain2.GetPointAtParameter(arcMain2.StartParam + (arcParam * i)) + normalVec * (arcParamHeight * i));
                }
                Spline splineC2 = new Spline(arcPC1, 2, 0);
                arcPC1.Clear();

                arc2.TransformBy(mtx);
                arcParam = (arc2.EndParam - arc2.StartParam) / 8;
                arcParamHeight = offsetBottom1 / 8;
                for (int i = 0; i <= 8; i++)
                {
                    arcPC1.Add(arc2.GetPointAtParameter(arc2.StartParam + (arcParam * i)) + normalVec * (arcParamHeight * i));
                }
                Spline splineD2 = new Spline(arcPC1, 2, 0);
                #endregion
                #region first loft solid
                arcPC1.Clear();
                arcPC1.Add(splineA1.StartPoint);
                arcPC1.Add(splineB1.StartPoint);
                arcPC1.Add(splineB2.StartPoint);
                arcPC1.Add(splineA2.StartPoint);
                Polyline3d ptStart = new Polyline3d(Poly3dType.SimplePoly, arcPC1, true);
                arcPC1.Clear();
                arcPC1.Add(splineA1.EndPoint);
                arcPC1.Add(splineB1.EndPoint);
                arcPC1.Add(splineB2.EndPoint);
                arcPC1.Add(splineA2.EndPoint);
                Polyline3d ptEnd = new Polyline3d(Poly3dType.SimplePoly, arcPC1, true);
                Polyline3d[] crossSections = { ptStart, ptEnd };
                // This loft builds solidOut directly, and only when both sections are planar.
                // Every later body is united into it, so it has to come first.
                Entity[] entCol1 = { splineA1, splineB1, splineA2, splineB2 };
                if (ptStart.IsPlanar && ptEnd.IsPlanar)
                {
                    solidOut.CreateLoftedSolid(crossSections, entCol1, null, new LoftOptions());
                }
                ptStart.Dispose();
                ptEnd.Dispose();
                #endregion
                #region second loft solid
                // The second branch is lofted from the quads through the C and D rails' ends and
                // united with solidOut.
                arcPC1.Clear();
                arcPC1.Add(splineC1.StartPoint);
                arcPC1.Add(splineD1.StartPoint);
                arcPC1.Add(splineD2.StartPoint);
                arcPC1.Add(splineC2.StartPoint);
                Polyline3d ptStarta = new Polyline3d(Poly3dType.SimplePoly, arcPC1, true);
                arcPC1.Clear();
                arcPC1.Add(splineC1.EndPoint);
                arcPC1.Add(splineD1.EndPoint);
                arcPC1.Add(splineD2.EndPoint);
                arcPC1.Add(splineC2.EndPoint);
                Polyline3d ptEnda = new Polyline3d(Poly3dType.SimplePoly, arcPC1, true);
                crossSections = new Polyline3d[] { ptStarta, ptEnda };
                entCol1 = new Entity[] { splineC1, splineD1, splineC2, splineD2 };
                Solid3d loftedSolid = new Solid3d();
                if (ptStarta.IsPlanar && ptEnda.IsPlanar)
                {
                    loftedSolid.CreateLoftedSolid(crossSections, entCol1, null, new LoftOptions());
                    solidOut.BooleanOperation(BooleanOperationType.BoolUnite, loftedSolid);
                }
                ptStarta.Dispose();
                ptEnda.Dispose();
                loftedSolid.Dispose();
                #endregion
                #region third loft solid, joining the branches at the start of the first solid
                // Triangles through the start points of rails C1, D1 and A1 at the top and C2, D2
                // and A2 at the bottom are lofted along vertical lines, which joins the two branch
                // lofts.
                arcPC1.Clear();
                arcPC1.Add(splineC1.StartPoint);
                arcPC1.Add(splineD1.StartPoint);
                arcPC1.Add(splineA1.StartPoint);
                Polyline3d ptStart3 = new Polyline3d(Poly3dType.SimplePoly, arcPC1, true);
                arcPC1.Clear();
                arcPC1.Add(splineC2.StartPoint);
                arcPC1.Add(splineD2.StartPoint);
                arcPC1.Add(splineA2.StartPoint);
                Polyline3d ptEnd3 = new Polyline3d(Poly3dType.SimplePoly, arcPC1, true);
                crossSections = new Polyline3d[] { ptStart3, ptEnd3 };
                entCol1 = new Entity[] { new Line(splineC1.StartPoint, splineC2.StartPoint), new Line(splineD1.StartPoint, splineD2.StartPoint), new Line(splineA1.StartPoint, splineA2.StartPoint) };
                var loftedSolid3 = new Solid3d();
                if (ptStart3.IsPlanar && ptEnd3.IsPlanar)
                {
                    loftedSolid3.CreateLoftedSolid(crossSections, entCol1, null, new LoftOptions());
                }
                entCol1[0].Dispose();
                entCol1[1].Dispose();
                entCol1[2].Dispose();
                solidOut.BooleanOperation(BooleanOperationType.BoolUnite, loftedSolid3);
                loftedSolid3.Dispose();
                ptStart3.Dispose();
                ptEnd3.Dispose();
                #endregion
                #endregion
                #region Add the straights
                DBObjectCollection boxCol = new DBObjectCollection();
                // B1 is at straight4 and B2 at straight1, so with unequal values this outline is a
                // trapezoid rather than a rectangle.
                if (straight1 > 0)
                {
                    boxCol.Clear();
                    Vector3d halfDown = normalVec.Negate() * (C1H / 2);
                    boxCol.Add(new Line(pntA1 + halfDown, pntA2 + halfDown));
                    boxCol.Add(new Line(pntA2 + halfDown, pntB2 + halfDown));
                    boxCol.Add(new Line(pntB2 + halfDown, pntB1 + halfDown));
                    boxCol.Add(new Line(pntB1 + halfDown, pntA1 + halfDown));
                    Region b1Region = Region.CreateFromCurves(boxCol)[0] as Region;
                    Line extrudeLine1 = new Line(pntA1 + halfDown, pntA1 + halfDown.Negate());
                    Solid3d straightSolid = new Solid3d();
                    straightSolid.ExtrudeAlongPath(b1Region, extrudeLine1, 0.0);
                    solidOut.BooleanOperation(BooleanOperationType.BoolUnite, straightSolid);
                    foreach (DBObject obj1 in boxCol)
                    { obj1.Dispose(); }
                    b1Region.Dispose();
                    extrudeLine1.Dispose();
                    straightSolid.Dispose();
                }
                // Branch 3 box: the C2, D1, D4, D3 rectangle, lifted by offsetBottom2 and C3H
                // tall.
                if (straight3 > 0)
                {
                    boxCol.Clear();
                    Vector3d halfDown = normalVec.Negate() * (C1H / 2);
                    boxCol.Add(new Line(pntC2 + halfDown, pntD1 + halfDown));
                    boxCol.Add(new Line(pntD1 + halfDown, pntD4 + halfDown));
                    boxCol.Add(new Line(pntD4 + halfDown, pntD3 + halfDown));
                    boxCol.Add(new Line(pntD3 + halfDown, pntC2 + halfDown));
                    Region b1Region = Region.CreateFromCurves(boxCol)[0] as Region;
                    b1Region.TransformBy(Matrix3d.Displacement(normalVec * offsetBottom2));
                    Line extrudeLine1 = new Line(pntC2 + normalVec * (-C1H / 2 + offsetBottom2), pntC2 + normalVec * (-C1H / 2 + offsetBottom2 + C3H));
                    Solid3d straightSolid = new Solid3d();
                    straightSolid.ExtrudeAlongPath(b1Region, extrudeLine1, 0.0);
                    solidOut.BooleanOperation(BooleanOperationType.BoolUnite, straightSolid);
                    foreach (DBObject obj1 in boxCol)
                    { obj1.Dispose(); }
                    b1Region.Dispose();
                    extrudeLine1.Dispose();
                    straightSolid.Dispose();
                }
                // Branch 2 box: the E2, F3, F4, F1 rectangle, lifted by offsetBottom1 and C2H
                // tall.
                if (straight2 > 0)
                {
                    boxCol.Clear();
                    Vector3d halfDown = normalVec.Negate() * (C1H / 2);
                    boxCol.Add(new Line(pntE2 + halfDown, pntF3 + halfDown));
                    boxCol.Add(new Line(pntF3 + halfDown, pntF4 + halfDown));
                    boxCol.Add(new Line(pntF4 + halfDown, pntF1 + halfDown));
                    boxCol.Add(new Line(pntF1 + halfDown, pntE2 + halfDown));
                    Region b1Region = Region.CreateFromCurves(boxCol)[0] as Region;
                    b1Region.TransformBy(Matrix3d.Displacement(normalVec * offsetBottom1));
                    Line extrudeLine1 = new Line(pntE2 + normalVec * (-C1H / 2 + offsetBottom1), pntE2 + normalVec * (-C1H / 2 + offsetBottom1 + C2H));
                    Solid3d straightSolid = new Solid3d();
                    straightSolid.ExtrudeAlongPath(b1Region, extrudeLine1, 0.0);
                    solidOut.BooleanOperation(BooleanOperationType.BoolUnite, straightSolid);
                    foreach (DBObject obj1 in boxCol)
                    { obj1.Dispose(); }
                    b1Region.Dispose();
                    extrudeLine1.Dispose();
                    straightSolid.Dispose();
                }
                #endregion
                #region Clean up
                Circle2.Dispose();
                Circle1.Dispose();
                foreach (DBObject obj1 in dbCol1)
                { obj1.Dispose(); }
                foreach (DBObject obj1 in dbCol2)
                { obj1.Dispose(); }
                arc1.Dispose();
                arcMain1.Dispose();
                arc2.Dispose();
                arcMain2.Dispose();
                splineA1.Dispose();
                splineB1.Dispose();
                splineA2.Dispose();
                splineB2.Dispose();
                splineC1.Dispose();
                splineD1.Dispose();
                splineC2.Dispose();
                splineD2.Dispose();
                #endregion
                // Final move from the local origin to the fitting's Location.
                var mtx2 = Matrix3d.Displacement(locVec);
                solidOut.TransformBy(mtx2);
            }
            catch { }
        }
    }
}

/*
 * Draws the outline of a rectangular-to-round duct transition into a viewport as world lines. End
 * locations, sizes and straight lengths come from a DtObject, and layer, linetype and colour come
 * from the entity being drawn. DrawSqToRdLines draws only when the view looks along world Z. It
 * finds which end is round from the connection contexts, then joins the two ends with edge lines,
 * 45-degree lines and a line across the round end. DrawSqToRdTapLines has no view check and joins
 * the rectangle at the object location to a full circle. Both methods swallow every exception, so
 * a failure ends drawing partway with no report.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices.Core;
using SolteNo.SyroDexClasses;
using SolteNo.Labels;


namespace SolteNo.DrawOverrules
{
    /// <summary>
    /// Stateless class; both routines write straight into the caller's ViewportDraw geometry and
    /// sub-entity traits.
    /// </summary>
    public class SquareToRound
    {
        public static void DrawSqToRdLines(DtObject dtObj, Entity ent, ViewportDraw vd)
        {
            Editor ed = null;
            // With no active document this default fails the Z-axis test below, so nothing is
            // drawn.
            Vector3d viewDirAcad = Vector3d.YAxis; //y works for misc cases didn't bother logic
            if (Application.DocumentManager.MdiActiveDocument != null)
            {
                ed = Application.DocumentManager.MdiActiveDocument.Editor; // layouts
                // VIEWDIR is read as a point and turned into a world vector through the current
                // UCS matrix.
                Point3d pt = (Point3d)Application.GetSystemVariable("VIEWDIR");
                viewDirAcad = pt.GetAsVector().TransformBy(ed.CurrentUserCoordinateSystem);
            }
            // Only views looking straight along +Z or -Z draw anything; every other view leaves
            // the entity without these lines.
            if (viewDirAcad == Vector3d.ZAxis || viewDirAcad == Vector3d.ZAxis.Negate())
            {
                if (dtObj == null)
                {
                    return;
                }

                LabelUtilities.SetObjectBaseType (dtObj);
                Database db = HostApplicationServices.WorkingDatabase;
                try
                {
                    // Side axis in the duct plane: Direction turned -90 degrees about Normal.
                    // Widths are laid out along it and heights along Normal.
                    Vector3d vectRotated = dtObj.Direction.RotateBy(-System.Math.PI / 2, dtObj.Normal);
                    // A NaN straight length counts as zero, so the end is not offset.
                    double taperLen = 0;
                    if (!double.IsNaN(dtObj.Dims.Straight2))
                    {
                        taperLen = dtObj.Dims.Straight2;
                    }
                    
                    Point3d locRd = Point3d.Origin;
                    Point3d locSq = Point3d.Origin;
                    Vector3d dir = new Vector3d();
                    double sqWidth = 0;
                    double sqHeight = 0;
                    double rdDiaWidth = 0;
                    double rdHeight = 0;//not required but just to be sure
                    double straightLen = 0;
                    if (!double.IsNaN(dtObj.Dims.Straight1))
                    {
                        straightLen = dtObj.Dims.Straight1;
                    }
                    // Connection 2's context decides which end is round. A context matched by no
                    // case leaves both locations at the origin and all sizes at zero.
                    switch (dtObj.Connections[2].ConnContext)
                    {
                        case DtConnection.DuctConnectionContext.Round:
                            dir = dtObj.Direction;
                            // The round end is pulled back from connection 2 by the taper
                            // straight, and the rectangular end is pushed forward from the object
                            // location by the first straight.
                            locRd = dtObj.Connections[2].Location + dir.Negate() * taperLen;
                            locSq = dtObj.Location + dir * straightLen;
                            rdHeight = rdDiaWidth = dtObj.Connections[2].Diameter;
                            sqWidth = dtObj.Connections[1].Width;
                            sqHeight = dtObj.Connections[1].Depth;

                            break;
                        case DtConnection.DuctConnectionContext.Spiral:
                            dir = dtObj.Direction;
                            locRd = dtObj.Connections[2].Location + dir.Negate() * taperLen;
                            locSq = dtObj.Location + dir * straightLen;
                            // Spiral takes width and depth separately, so the round end may be
                            // oval.
                            rdDiaWidth = dtObj.Connections[2].Width;
                            rdHeight = dtObj.Connections[2].Depth;
                            sqWidth = dtObj.Connections[1].Width;
                            sqHeight = dtObj.Connections[1].Depth;
                           
                            break;
                        case DtConnection.DuctConnectionContext.Rectangular:
                            // Connection 2 is rectangular, so the ends swap. With dir reversed,
                            // the round end sits at connection 1 moved along the original
                            // Direction by straightLen, and the rectangular end sits at connection
                            // 2 moved back by taperLen.
                            dir = dtObj.Direction.Negate();
                            locRd = dtObj.Connections[1].Location + dir.Negate() * straightLen;
                            locSq = dtObj.Connections[2].Location + dir * taperLen;
                            sqWidth = dtObj.Connections[2].Width;
                            sqHeight = dtObj.Connections[2].Depth;
                            // The side axis flips along with dir, so the sign pattern of the
                            // drawing code below works unchanged for the mirrored case.
                            vectRotated = vectRotated.Negate();
                            switch (dtObj.Connections[1].ConnContext)
                            {
                                case DtConnection.DuctConnectionContext.Round:
                                    rdHeight = rdDiaWidth = dtObj.Connections[1].Diameter;
                                    break;
                                case DtConnection.DuctConnectionContext.Spiral:
                                    rdDiaWidth = dtObj.Connections[1].Width;
                                    rdHeight = dtObj.Connections[1].Depth;

                                    break;
                                // Any other connection 1 context leaves the round sizes at zero,
                                // so the round end collapses to a point.
                                default: 
                                        break; 
                            }
                            break;
                    }
                    
                    // Length of the flat part of an oval end. For width 600 and height 400 this is
                    // 200, so the flat runs from -100 to +100 along the side axis. A round end, or
                    // one taller than wide, gives 0.
                    double rectDiff = 0;
                    if (rdDiaWidth > rdHeight)
                    {
                        rectDiff = rdDiaWidth - rdHeight;
                    }
                    else
                    {
                        rectDiff = 0;
                    }
                    // Traits are copied from the entity; colour is taken by ACI index only.
                    vd.SubEntityTraits.Layer = ent.LayerId;
                    vd.SubEntityTraits.LineType = ent.LinetypeId;
                    vd.SubEntityTraits.Color = ent.Color.ColorIndex;
                    // Top edges run from the rectangle's top corners to the top of the round end,
                    // each at the end of the flat.
                    vd.Geometry.WorldLine(locSq + dtObj.Normal * sqHeight / 2 + vectRotated * sqWidth / 2, locRd + dtObj.Normal * rdHeight / 2 + vectRotated * rectDiff / 2);

                    vd.Geometry.WorldLine(locSq + dtObj.Normal * sqHeight / 2 + vectRotated.Negate() * sqWidth / 2, locRd + dtObj.Normal * rdHeight / 2 + vectRotated.Negate() * rectDiff / 2);

                    // pt1 and pt2 are the centres of the oval's end arcs, and both equal locRd
                    // when rectDiff is 0.
                    Point3d pt1 = locRd + vectRotated * rectDiff / 2;
                    Point3d pt2 = locRd + vectRotated.Negate() * rectDiff / 2;
                    Point3d pt3 = pt1 + dtObj.Normal * rdHeight / 2;
                    Point3d pt4 = pt2 + dtObj.Normal * rdHeight / 2;

                    Vector3d vec1A = pt1.GetVectorTo(pt3);
                    Vector3d vec2B = pt2.GetVectorTo(pt4);
                    // The straight-up arm of length rdHeight/2 is turned 45 degrees about dir to
                    // land halfway round each arc. For a 400 round, pt5 and pt6 lie 200 from the
                    // centre, 45 degrees either side of Normal.
                    Point3d pt5 = pt1 + vec1A.RotateBy(System.Math.PI / 4, dir);
                    Point3d pt6 = pt2 + vec2B.RotateBy(-System.Math.PI / 4, dir);

                    vd.Geometry.WorldLine(locSq + dtObj.Normal * sqHeight / 2 + vectRotated * sqWidth / 2, pt5);

                    vd.Geometry.WorldLine(locSq + dtObj.Normal * sqHeight / 2 + vectRotated.Negate() * sqWidth / 2, pt6);

                    // Bottom edges mirror the top pair across the duct plane.
                    vd.Geometry.WorldLine(locSq + dtObj.Normal.Negate() * sqHeight / 2 + vectRotated * sqWidth / 2, locRd + dtObj.Normal.Negate() * rdHeight / 2 + vectRotated * rectDiff / 2);
                    vd.Geometry.WorldLine(locSq + dtObj.Normal.Negate() * sqHeight / 2 + vectRotated.Negate() * sqWidth / 2, locRd + dtObj.Normal.Negate() * rdHeight / 2 + vectRotated.Negate() * rectDiff / 2);

                    Point3d pt1Btm = locRd + vectRotated * rectDiff / 2;
                    Point3d pt2Btm = locRd + vectRotated.Negate() * rectDiff / 2;
                    Point3d pt3Btm = pt1Btm + dtObj.Normal.Negate() * rdHeight / 2;
                    Point3d pt4Btm = pt2Btm + dtObj.Normal.Negate() * rdHeight / 2;
                    // pt1Btm equals pt1, so starting from pt1 and pt2 is the same. With the arm
                    // pointing down, the opposite rotation signs put pt5Btm and pt6Btm on the same
                    // sides as pt5 and pt6.
                    Vector3d vec1B = pt1.GetVectorTo(pt3Btm);
                    Vector3d vec2S = pt2.GetVectorTo(pt4Btm);
                    Point3d pt5Btm = pt1 + vec1B.RotateBy(-System.Math.PI / 4, dir);
                    Point3d pt6Btm = pt2 + vec2S.RotateBy(System.Math.PI / 4, dir);

                    vd.Geometry.WorldLine(locSq + dtObj.Normal.Negate() * sqHeight / 2 + vectRotated * sqWidth / 2, pt5Btm);

                    // This closes the four 45-degree lines, two from the top corners and two from
                    // the bottom corners.
                    vd.Geometry.WorldLine(locSq + dtObj.Normal.Negate() * sqHeight / 2 + vectRotated.Negate() * sqWidth / 2, pt6Btm);

                    //dia line
                    vd.Geometry.WorldLine(locRd + vectRotated * rdDiaWidth / 2, locRd + vectRotated.Negate() * rdDiaWidth / 2);


                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Tap variant with no view-direction check. The rectangular end is connection 1's size at
        /// the object location with no straight offset, and the round end uses connection 2's
        /// Diameter only.
        /// </summary>
        public static void DrawSqToRdTapLines(DtObject dtObj, Entity ent, ViewportDraw vd)
        {
            if (dtObj == null)
            {
                return;
            }
            try
            {
                vd.SubEntityTraits.Layer = ent.LayerId;
                vd.SubEntityTraits.LineType = ent.LinetypeId;
                vd.SubEntityTraits.Color = ent.Color.ColorIndex;
                Vector3d vectRotated = dtObj.Direction.RotateBy(-System.Math.PI / 2, dtObj.Normal);

                // The round end is connection 2 pulled back along Direction by Straight2, where
                // NaN counts as zero.
                Point3d tapLocationRd = dtObj.Connections[2].Location + dtObj.Direction.Negate() * (double.IsNaN(dtObj.Dims.Straight2) ? 0 : dtObj.Dims.Straight2);

                // The two top corners both meet the top point of the circle.
                vd.Geometry.WorldLine(dtObj.Location + dtObj.Normal * dtObj.Connections[1].Depth / 2 + vectRotated * dtObj.Connections[1].Width / 2, tapLocationRd + dtObj.Normal * dtObj.Connections[2].Diameter / 2);

                vd.Geometry.WorldLine(dtObj.Location + dtObj.Normal * dtObj.Connections[1].Depth / 2 + vectRotated.Negate() * dtObj.Connections[1].Width / 2, tapLocationRd + dtObj.Normal * dtObj.Connections[2].Diameter / 2);

                // The two bottom corners meet the bottom point.
                vd.Geometry.WorldLine(dtObj.Location + dtObj.Normal.Negate() * dtObj.Connections[1].Depth / 2 + vectRotated * dtObj.Connections[1].Width / 2, tapLocationRd + dtObj.Normal.Negate() * dtObj.Connections[2].Diameter / 2);

                vd.Geometry.WorldLine(dtObj.Location + dtObj.Normal.Negate() * dtObj.Connections[1].Depth / 2 + vectRotated.Negate() * dtObj.Connections[1].Width / 2, tapLocationRd + dtObj.Normal.Negate() * dtObj.Connections[2].Diameter / 2);

                //side dia lines
                vd.Geometry.WorldLine(dtObj.Location + dtObj.Normal * dtObj.Connections[1].Depth / 2 + vectRotated.Negate() * dtObj.Connections[1].Width / 2, tapLocationRd + vectRotated.Negate() * dtObj.Connections[2].Diameter / 2);

                vd.Geometry.WorldLine(dtObj.Location + dtObj.Normal.Negate() * dtObj.Connections[1].Depth / 2 + vectRotated.Negate() * dtObj.Connections[1].Width / 2, tapLocationRd + vectRotated.Negate() * dtObj.Connections[2].Diameter / 2);

                // On the other side, the top and bottom corners also both meet the circle's side
                // point.
                vd.Geometry.WorldLine(dtObj.Location + dtObj.Normal * dtObj.Connections[1].Depth / 2 + vectRotated * dtObj.Connections[1].Width / 2, tapLocationRd + vectRotated * dtObj.Connections[2].Diameter / 2);

                vd.Geometry.WorldLine(dtObj.Location + dtObj.Normal.Negate() * dtObj.Connections[1].Depth / 2 + vectRotated * dtObj.Connections[1].Width / 2, tapLocationRd + vectRotated * dtObj.Connections[2].Diameter / 2);

                // The circle's normal is Direction, so it lies across the duct axis with radius
                // Diameter/2.
                vd.Geometry.Circle(tapLocationRd, dtObj.Connections[2].Diameter / 2, dtObj.Direction);

            }
            catch
            {
            }
        }
    }
}

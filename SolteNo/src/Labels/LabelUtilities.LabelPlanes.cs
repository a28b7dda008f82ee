/*
 * Computes the plane on which a duct object's label is drawn for one of six named views: TOP,
 * BOTTOM, LEFT, RIGHT, FRONT and BACK. The object type picks a group of cases, and each group
 * works out how far each face lies from the object's Location. Top and bottom are measured along
 * Normal, the sides across Direction, and the back along Direction. These distances come from
 * connection sizes and the object's Dims values. Width and Depth are read from connection 1 before
 * the dispatch, and some groups overwrite them. Types without their own case fall back to the
 * faces of the object's Bounds box. A view that no case matches leaves the result null.
 */
using System;
using Autodesk.AutoCAD.Geometry;

namespace SolteNo.Labels
{
    public static partial class LabelUtilities
    {
        /// <summary>
        /// Returns the plane for ViewString, or null when the string matches none of the chosen
        /// group's cases. The match is an exact, case-sensitive string comparison, so "top" yields
        /// null. Each plane is built from an origin and two in-plane axes, and the library takes
        /// the normal as the cross product of the first axis with the second. Swapping the two axes
        /// in any case would turn that plane to face the other way.
        /// </summary>
        public static Plane GetLabelPlane(SyroDexClasses.DtObject thisDtObjectBase, string ViewString, Vector3d CurrentViewDirection)
        {
            // Stays null until a view case assigns it. It is returned as null when the group has
            // no branch for the given ViewString. For CurbLayout it is also null for every view
            // except TOP.
            Plane pl = null;
            // Both values stay 0 when connection 1 is absent, which collapses the half-width and
            // half-depth offsets below onto Location. The opening and curb groups replace them
            // with Dims lengths.
            double Width = 0, Depth = 0;
            if (thisDtObjectBase.Connections.ContainsKey(1))
            {
                // A NaN width marks a round connection. Its Diameter then stands in for both Width
                // and Depth, so a 10 diameter behaves as a 10 by 10 section for every face offset
                // below.
                if (!Double.IsNaN(thisDtObjectBase.Connections[1].Width))
                {
                    Width = thisDtObjectBase.Connections[1].Width;
                    Depth = thisDtObjectBase.Connections[1].Depth;
                }
                else
                {
                    Width = thisDtObjectBase.Connections[1].Diameter;
                    Depth = thisDtObjectBase.Connections[1].Diameter;
                }
            }

            // Each group of object types shares one rule for placing the six faces. Top and bottom
            // sit half a Depth from Location and the sides half a Width, so the offsets treat
            // Location as the middle of the inlet section. Outlet overhangs, bend radii and
            // straight lengths push individual faces further out.
            switch (thisDtObjectBase.ObjectType)
            {
                // Straight pieces, caps, taps, screens, plenums and inline accessories use the
                // plain rule. Top, bottom and sides sit at half the connection 1 depth or width.
                // The back face comes from connection 2 or the bounds.
                case Enumerations.ObjectType.Rect_Duct:
                case Enumerations.ObjectType.Rect_Tap:
                case Enumerations.ObjectType.Rect_Round:
                case Enumerations.ObjectType.Rect_EndCap:
                case Enumerations.ObjectType.Rect_Canvas:
                case Enumerations.ObjectType.Rect_Spiral:
                case Enumerations.ObjectType.Rect_Telescopic_Duct:

                case Enumerations.ObjectType.Round_Duct:
                case Enumerations.ObjectType.Round_Tap:
                case Enumerations.ObjectType.Round_EndCap:
                case Enumerations.ObjectType.Round_Wiremesh_Screen:
                case Enumerations.ObjectType.Round_Rect:
                case Enumerations.ObjectType.Round_Canvas:
                case Enumerations.ObjectType.Round_NumberOnlyFitting:

                case Enumerations.ObjectType.Spiral_EndCap:
                case Enumerations.ObjectType.Spiral_Duct:
                case Enumerations.ObjectType.Spiral_Tee_Straight:
                case Enumerations.ObjectType.Spiral_Tee_Conical:
                case Enumerations.ObjectType.Spiral_Tee_Boot:
                case Enumerations.ObjectType.Spiral_Lateral_Straight:
                case Enumerations.ObjectType.Spiral_Lateral_Conical:
                case Enumerations.ObjectType.Spiral_Cross_Straight:
                case Enumerations.ObjectType.Spiral_Cross_Straight_Lateral:
                case Enumerations.ObjectType.Spiral_Cross_Conical:
                case Enumerations.ObjectType.Spiral_Cross_Conical_Lateral:
                case Enumerations.ObjectType.Spiral_Wye:
                case Enumerations.ObjectType.Spiral_Canvas:
                case Enumerations.ObjectType.Spiral_Coupling:
                case Enumerations.ObjectType.SpiralToRect:
                case Enumerations.ObjectType.Spiral_Tee_Bullhead:
                case Enumerations.ObjectType.Spiral_Cross_Boot:
                case Enumerations.ObjectType.Spiral_Tap:
                case Enumerations.ObjectType.Spiral_Wiremesh_Screen:

                case Enumerations.ObjectType.Rect_EndCap_For_Taps:
                case Enumerations.ObjectType.Rect_EndCap_Straight_Tap:
                case Enumerations.ObjectType.Rect_EndCap_Boot_Tap:

                case Enumerations.ObjectType.Rect_EndCap_Round_Straight_Tap:
                case Enumerations.ObjectType.Rect_EndCap_Round_Straight_Tap_VD:
                case Enumerations.ObjectType.Rect_EndCap_Round_Conical_Tap:
                case Enumerations.ObjectType.Rect_EndCap_Round_Conical_Tap_VD:

                case Enumerations.ObjectType.Rect_EndCap_Spiral_Straight_Tap:
                case Enumerations.ObjectType.Rect_EndCap_Spiral_Straight_Tap_VD:
                case Enumerations.ObjectType.Rect_EndCap_Spiral_Conical_Tap:
                case Enumerations.ObjectType.Rect_EndCap_Spiral_Conical_Tap_VD:

                case Enumerations.ObjectType.Rect_Wiremesh_Screen:
                case Enumerations.ObjectType.Rect_Pants:

                case Enumerations.ObjectType.RectangularPlenum:
                case Enumerations.ObjectType.Flex:
                case Enumerations.ObjectType.VD:
                case Enumerations.ObjectType.BackdraftDamper:
                case Enumerations.ObjectType.ReheatCoil:
                case Enumerations.ObjectType.Louver:
                case Enumerations.ObjectType.RoofCurb:
                case Enumerations.ObjectType.ROVD:
                case Enumerations.ObjectType.FilterRack:
                case Enumerations.ObjectType.Rect_Duct_Opening:
                    #region
                    // Every view below builds its origin first, then its first axis, then its
                    // second axis. The order of the two axes fixes which side of the plane counts
                    // as its front.
                    switch (ViewString)
                    {
                        // Worked trace with Direction along X, Normal along Z and Depth 8. The
                        // origin is Location plus (0,0,4). Direction turned -90 degrees about
                        // Normal is -Y, so the axes are -Y and X, and the normal (-Y) x X is +Z,
                        // facing up and away from the duct.
                        case "TOP":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Normal * (Depth / 2))),
                            thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;
                        // Mirror of TOP. With Depth 8 the origin is 4 below Location. Direction
                        // turned +90 degrees gives +Y as the first axis, so the normal Y x X is
                        // -Z, facing down.
                        case "BOTTOM":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Normal * (Depth / -2))),
                            thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;
                        // Direction turned +90 degrees about Normal points to the left-hand side,
                        // +Y in the trace. With Width 12 the origin sits 6 along +Y, and axes
                        // Normal and Direction give a normal of Z x X = +Y, outward.
                        case "LEFT":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(
                            thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal) * (Width / 2))),
                            thisDtObjectBase.Normal, thisDtObjectBase.Direction); break;
                        // Uses the same +Y side vector as LEFT but with a negative half width, so
                        // Width 12 puts the origin 6 along -Y. The negated Normal as first axis
                        // turns the normal to -Y, away from the duct.
                        case "RIGHT":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(
                            thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal) * (Width / -2))),
                            thisDtObjectBase.Normal.Negate(), thisDtObjectBase.Direction); break;
                        // The front plane passes through Location itself, the inlet face. Normal
                        // turned -90 degrees about the reversed Direction is -Y in the trace, and
                        // (-Y) x Z = -X, so this plane faces back against Direction.
                        case "FRONT":
                            pl = new Plane(thisDtObjectBase.Location, thisDtObjectBase.Normal.RotateBy(-Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;

                        // The back plane faces along Direction. Normal turned +90 degrees about
                        // the reversed Direction is +Y, and Y x Z = +X. When connection 2 exists
                        // its location is the origin, and the break inside the if leaves the view
                        // switch before the fallback below.
                        case "BACK":
                            if (thisDtObjectBase.Connections.ContainsKey(2))
                            {
                                pl = new Plane(thisDtObjectBase.Connections[2].Location,
                                    thisDtObjectBase.Normal.RotateBy(Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;
                            }

                            // Without connection 2, the origin is Location moved by the whole
                            // Bounds.Direction1 vector. That lands on the far end only where that
                            // bounds edge runs along Direction.
                            pl = new Plane(thisDtObjectBase.Location + thisDtObjectBase.Bounds.Direction1,
                                thisDtObjectBase.Normal.RotateBy(Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;
                    }
                    // Ends the outer case after the inner view switch. A view string with no inner
                    // case falls through to here with pl still null.
                    break;
                #endregion

                // Radius spiral elbow. The RIGHT face is pushed beyond half the inlet width by
                // Straight2. The BACK face sits at Straight1 plus the outlet width along
                // Direction. TOP, BOTTOM, LEFT and FRONT follow the plain rule.
                case Enumerations.ObjectType.Spiral_Elbow_Radius:
                    #region
                    double Connection2Width = 0;
                    if (thisDtObjectBase.Connections.ContainsKey(2))
                    {
                        // The outlet width falls back to Diameter when connection 2 reports a NaN
                        // width. It stays 0 when connection 2 is absent, which leaves the BACK
                        // face at Straight1 alone.
                        Connection2Width = !Double.IsNaN(thisDtObjectBase.Connections[2].Width) ? thisDtObjectBase.Connections[2].Width : thisDtObjectBase.Connections[2].Diameter;
                        Double Connection2Dpeth = thisDtObjectBase.Connections[2].Depth;
                    }
                    // Read from Dims as stored, with no NaN guard. These two values feed the RIGHT
                    // and BACK distances.
                    double Straight1 = thisDtObjectBase.Dims.Straight1;
                    double Straight2 = thisDtObjectBase.Dims.Straight2;
                    switch (ViewString)
                    {
                        case "TOP":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Normal * (Depth / 2))),
                            thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;
                        case "BOTTOM":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Normal * (Depth / -2))),
                            thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;
                        case "LEFT":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(
                            thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal) * (Width / 2))),
                            thisDtObjectBase.Normal, thisDtObjectBase.Direction); break;
                        // Turning Direction by -90 degrees and using a positive distance reaches
                        // the same -Y side that the first group reaches with a negative half
                        // width. With Width 10 and Straight2 6 the origin is 5 + 6 = 11 to the
                        // right of Location.
                        case "RIGHT":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(
                            thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal) * (Width / 2 + Straight2))),
                            thisDtObjectBase.Normal.Negate(), thisDtObjectBase.Direction); break;
                        case "FRONT":
                            pl = new Plane(thisDtObjectBase.Location, thisDtObjectBase.Normal.RotateBy(-Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;
                        // The back face sits along Direction at Straight1 plus the outlet width.
                        // Straight1 4 and an outlet 12 wide put it 16 beyond Location.
                        case "BACK":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Direction * (Straight1 + Connection2Width))),
                            thisDtObjectBase.Normal.RotateBy(Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;
                    }
                    break;
                #endregion

                // Square-throat and angled elbows, plus the square spiral elbow, use the same face
                // rule as the radius spiral elbow, with their own local names.
                case Enumerations.ObjectType.Rect_Elbow_Square:
                case Enumerations.ObjectType.Rect_Elbow_SquareT_RadiusH:
                case Enumerations.ObjectType.Rect_Elbow_SquareT_AngledH:
                case Enumerations.ObjectType.Rect_Elbow_AngledT_AngledH:
                case Enumerations.ObjectType.Rect_Elbow_AngledT_SquareH:
                case Enumerations.ObjectType.Rect_Cross_MiteredT_RadiusH:
                case Enumerations.ObjectType.Spiral_Elbow_Square:
                    #region

                    double Square_Connection2Width = 0;
                    if (thisDtObjectBase.Connections.ContainsKey(2))
                    {
                        // Same Diameter fallback for a NaN outlet width, and the same zero default
                        // when connection 2 is absent, as in the radius spiral elbow.
                        Square_Connection2Width = !Double.IsNaN(thisDtObjectBase.Connections[2].Width) ? thisDtObjectBase.Connections[2].Width : thisDtObjectBase.Connections[2].Diameter;
                        double Square_Connection2Dpeth = thisDtObjectBase.Connections[2].Depth;
                    }
                    double Square_Straight1 = thisDtObjectBase.Dims.Straight1;
                    double Square_Straight2 = thisDtObjectBase.Dims.Straight2;
                    switch (ViewString)
                    {
                        case "TOP":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Normal * (Depth / 2))),
                            thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;
                        case "BOTTOM":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Normal * (Depth / -2))),
                            thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;
                        case "LEFT":
                            // LEFT keeps the plain half-width distance, so the bend adds nothing
                            // on this side.
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(
                            thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal) * (Width / 2))),
                            thisDtObjectBase.Normal, thisDtObjectBase.Direction); break;
                        // The RIGHT face is half the inlet width plus Square_Straight2 along -Y.
                        // Width 16 and Straight2 3 give 8 + 3 = 11.
                        case "RIGHT":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal)
                            * (Width / 2 + Square_Straight2))),
                            thisDtObjectBase.Normal.Negate(), thisDtObjectBase.Direction); break;
                        case "FRONT":
                            pl = new Plane(thisDtObjectBase.Location, thisDtObjectBase.Normal.RotateBy(-Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;
                        // BACK sits at Square_Straight1 + Square_Connection2Width along Direction.
                        // Values 2 and 10 give 12.
                        case "BACK":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Direction * (Square_Straight1 + Square_Connection2Width))),
                            thisDtObjectBase.Normal.RotateBy(Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;
                    }
                    break;
                #endregion

                // Round elbow. The right face is pushed out by the bend radius, and the back face
                // sits one inlet width along Direction.
                case Enumerations.ObjectType.Round_Elbow:
                    #region
                    double Angle = 90;
                    if (!Double.IsNaN(thisDtObjectBase.Dims.Angle1)) Angle = thisDtObjectBase.Dims.Angle1;

                    // Uses Radius1 when it is set, otherwise the Diameter of connection 1. This
                    // read of connection 1 has no key check, so the case expects connection 1 to
                    // be present.
                    double Round_Radius = !Double.IsNaN(thisDtObjectBase.Dims.Radius1) ? thisDtObjectBase.Dims.Radius1 : thisDtObjectBase.Connections[1].Diameter;
                    switch (ViewString)
                    {
                        case "TOP":
                            // Adding the vector to the point directly gives the same origin as the
                            // Displacement transform used in other groups.
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Normal * (Depth / 2)), thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;
                        case "BOTTOM":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Normal.Negate() * (Depth / 2)), thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;
                        case "LEFT":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal) * (Width / 2)), thisDtObjectBase.Normal, thisDtObjectBase.Direction); break;
                        // A 10 wide elbow with radius 15 puts the right face 5 + 15 = 20 along -Y.
                        case "RIGHT":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal) * (Width / 2 + Round_Radius)),
                            thisDtObjectBase.Normal.Negate(), thisDtObjectBase.Direction); break;
                        case "FRONT":
                            pl = new Plane(thisDtObjectBase.Location, thisDtObjectBase.Normal.RotateBy(-Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;
                        // The back origin is one inlet width along Direction, so a 10 diameter
                        // elbow puts it 10 beyond Location.
                        case "BACK":
                            pl = new Plane(thisDtObjectBase.Location + thisDtObjectBase.Direction * Width,
                            thisDtObjectBase.Normal.RotateBy(Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;
                    }
                    break;
                #endregion

                // Square tee. Each side face is pushed out by its own straight length. The back
                // face clears the wider of the two outlets.
                case Enumerations.ObjectType.Rect_Tee_Square:
                    #region
                    double TeeSquare_Connection2Width = 0;
                    if (thisDtObjectBase.Connections.ContainsKey(2))
                    {
                        // The outlet width is taken as stored, with no Diameter fallback. A
                        // missing connection leaves 0.
                        TeeSquare_Connection2Width = thisDtObjectBase.Connections[2].Width;

                        double Connection2Dpeth = thisDtObjectBase.Connections[2].Depth;
                    }
                    double Connection3Width = 0;
                    if (thisDtObjectBase.Connections.ContainsKey(3))
                    {
                        Connection3Width = thisDtObjectBase.Connections[3].Width;

                        double Connection3Dpeth = thisDtObjectBase.Connections[3].Depth;
                    }

                    double TeeSquare_Straight1 = thisDtObjectBase.Dims.Straight1;
                    double TeeSquare_Straight2 = thisDtObjectBase.Dims.Straight2;
                    double TeeSquare_Straight3 = thisDtObjectBase.Dims.Straight3;

                    // Side distances from Location. Width 20 with Straight2 2 puts the LEFT face
                    // at 12, and Straight3 3 puts the RIGHT face at 13.
                    double TeeSquare_Straight2D = Width / 2 + TeeSquare_Straight2;
                    double TeeSquare_Straight3D = Width / 2 + TeeSquare_Straight3;

                    // Straight1 4 with outlets 10 and 14 wide gives 4 + max(10, 14) = 18 along
                    // Direction, so the back face lies beyond the wider outlet.
                    double TeeSquare_StraightX = TeeSquare_Straight1 + Math.Max(TeeSquare_Connection2Width, Connection3Width);
                    switch (ViewString)
                    {
                        case "TOP":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Normal * (Depth / 2)), thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;
                        case "BOTTOM":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Normal * (Depth / -2)), thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;
                        case "LEFT":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal) * TeeSquare_Straight2D), thisDtObjectBase.Normal, thisDtObjectBase.Direction); break;
                        case "RIGHT":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal) * TeeSquare_Straight3D), thisDtObjectBase.Normal.Negate(), thisDtObjectBase.Direction); break;
                        case "FRONT":
                            pl = new Plane(thisDtObjectBase.Location, thisDtObjectBase.Normal.RotateBy(-Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;
                        case "BACK":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction * TeeSquare_StraightX), thisDtObjectBase.Normal.RotateBy(Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;
                    }
                    break;
                #endregion

                // Radius tee. It works like the square tee, but each branch side also adds its
                // bend radius: Radius1 on the left and Radius2 on the right.
                case Enumerations.ObjectType.Rect_Tee_Radius:
                    #region
                    double TeeRadius_Connection2Width = 0;
                    if (thisDtObjectBase.Connections.ContainsKey(2))
                    {
                        TeeRadius_Connection2Width = thisDtObjectBase.Connections[2].Width;

                        double Connection2Dpeth = thisDtObjectBase.Connections[2].Depth;
                    }
                    double TeeRadius_Connection3Width = 0;
                    if (thisDtObjectBase.Connections.ContainsKey(3))
                    {
                        TeeRadius_Connection3Width = thisDtObjectBase.Connections[3].Width;

                        double Connection3Dpeth = thisDtObjectBase.Connections[3].Depth;
                    }

                    double TeeRadius_Straight1 = thisDtObjectBase.Dims.Straight1;
                    double TeeRadius_Straight2 = thisDtObjectBase.Dims.Straight2;
                    double TeeRadius_Straight3 = thisDtObjectBase.Dims.Straight3;
                    double Angle1 = thisDtObjectBase.Dims.Angle1;
                    double Angle2 = thisDtObjectBase.Dims.Angle2;
                    double Radius1 = thisDtObjectBase.Dims.Radius1;
                    double Radius2 = thisDtObjectBase.Dims.Radius2;


                    // Width 20, Radius1 8 and Straight2 2 put the LEFT face at 10 + 8 + 2 = 20.
                    // The right side pairs Radius2 with Straight3 in the same way.
                    double TeeRadius_Straight2D = Width / 2 + Radius1 + TeeRadius_Straight2;
                    double TeeRadius_Straight3D = Width / 2 + Radius2 + TeeRadius_Straight3;

                    // Each outlet is paired with its own radius before taking the maximum. Outlets
                    // 10 and 12 with radii 8 and 4 give max(18, 16) = 18, and Straight1 is then
                    // added.
                    double TeeRadiusStraightX = TeeRadius_Straight1 + Math.Max(TeeRadius_Connection2Width + Radius1, TeeRadius_Connection3Width + Radius2);
                    switch (ViewString)
                    {
                        case "TOP":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Normal * (Depth / 2)), thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;
                        case "BOTTOM":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Normal * (Depth / -2)), thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;
                        case "LEFT":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal) * TeeRadius_Straight2D), thisDtObjectBase.Normal, thisDtObjectBase.Direction); break;
                        case "RIGHT":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal) * TeeRadius_Straight3D), thisDtObjectBase.Normal.Negate(), thisDtObjectBase.Direction); break;
                        case "FRONT":
                            pl = new Plane(thisDtObjectBase.Location, thisDtObjectBase.Normal.RotateBy(-Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;
                        case "BACK":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction * TeeRadiusStraightX), thisDtObjectBase.Normal.RotateBy(Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;
                    }
                    break;
                #endregion

                // Cross. The side faces use Straight3 and Straight4 together with the two radii.
                // The back face takes the largest of the two branch extents and the run length.
                case Enumerations.ObjectType.Rect_Cross:
                    #region
                    double CrossSquare_Connection2Width = 0;
                    if (thisDtObjectBase.Connections.ContainsKey(2))
                    {
                        CrossSquare_Connection2Width = thisDtObjectBase.Connections[2].Width;

                        double Connection2Dpeth = thisDtObjectBase.Connections[2].Depth;
                    }
                    double CrossSquare_Connection3Width = 0;
                    if (thisDtObjectBase.Connections.ContainsKey(3))
                    {
                        CrossSquare_Connection3Width = thisDtObjectBase.Connections[3].Width;

                        double Connection3Dpeth = thisDtObjectBase.Connections[3].Depth;
                    }
                    double CrossSquare_Connection4Width = 0;
                    if (thisDtObjectBase.Connections.ContainsKey(4))
                    {
                        CrossSquare_Connection4Width = thisDtObjectBase.Connections[4].Width;

                        double Connection4Dpeth = thisDtObjectBase.Connections[4].Depth;
                    }

                    double CrossSquare_Straight1 = thisDtObjectBase.Dims.Straight1;
                    double CrossSquare_Straight2 = thisDtObjectBase.Dims.Straight2;
                    double CrossSquare_Straight3 = thisDtObjectBase.Dims.Straight3;
                    double CrossSquare_Straight4 = thisDtObjectBase.Dims.Straight4;
                    double CrossSquare_Angle1 = thisDtObjectBase.Dims.Angle1;
                    double CrossSquare_Angle2 = thisDtObjectBase.Dims.Angle2;
                    double CrossSquare_Radius1 = thisDtObjectBase.Dims.Radius1;
                    double CrossSquare_Radius2 = thisDtObjectBase.Dims.Radius2;
                    double CrossSquare_Length1 = thisDtObjectBase.Dims.Length1;


                    // The left distance pairs Radius1 with Straight3, and the right distance pairs
                    // Radius2 with Straight4. Width 16, Radius1 6 and Straight3 2 give 8 + 6 + 2 =
                    // 16.
                    double CrossSquare_Straight2D = Width / 2 + CrossSquare_Radius1 + CrossSquare_Straight3;
                    double CrossSquare_Straight3D = Width / 2 + CrossSquare_Radius2 + CrossSquare_Straight4;

                    // Takes the largest of: connection 3 width plus Radius1, connection 4 width
                    // plus Radius2, and Length1 plus Straight2. Straight1 is then added. Example:
                    // 10+6=16, 12+4=16 and 20+3=23 give 23, so with Straight1 2 the back face is
                    // 25 along Direction.
                    double CrossSquare_StraightX = CrossSquare_Straight1 + Math.Max(Math.Max(CrossSquare_Connection3Width + CrossSquare_Radius1, CrossSquare_Connection4Width + CrossSquare_Radius2), CrossSquare_Length1 + CrossSquare_Straight2);
                    switch (ViewString)
                    {
                        case "TOP":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Normal * (Depth / 2)), thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;
                        case "BOTTOM":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Normal * (Depth / -2)), thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;
                        case "LEFT":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal) * CrossSquare_Straight2D), thisDtObjectBase.Normal, thisDtObjectBase.Direction); break;
                        case "RIGHT":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal) * CrossSquare_Straight3D), thisDtObjectBase.Normal.Negate(), thisDtObjectBase.Direction); break;
                        case "FRONT":
                            pl = new Plane(thisDtObjectBase.Location, thisDtObjectBase.Normal.RotateBy(-Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;
                        case "BACK":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction * (CrossSquare_StraightX)), thisDtObjectBase.Normal.RotateBy(Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;
                    }
                    break;
                #endregion

                // Transitions, reducers, offsets and tapered laterals. The outlet may be larger
                // than the inlet or shifted from it, so each face moves out only by the part of
                // the outlet that overhangs the inlet section.
                case Enumerations.ObjectType.Rect_Transition:
                case Enumerations.ObjectType.Round_Reducer:
                case Enumerations.ObjectType.Round_Tapered_Lateral:
                case Enumerations.ObjectType.Round_Tapered_Lateral_Cross:
                case Enumerations.ObjectType.SpiralRound_Offset:
                case Enumerations.ObjectType.Spiral_Reducer:
                case Enumerations.ObjectType.Spiral_Offset:
                case Enumerations.ObjectType.Spiral_Tapered_Lateral_Straight:
                case Enumerations.ObjectType.Spiral_Tapered_Lateral_Cross_Straight:
                    #region
                    // Outlet width and depth, using Diameter for both when the width is NaN. Both
                    // stay 0 without connection 2.
                    double Transition_Connection2Width = 0, Transition_Connection2Depth = 0;
                    if (thisDtObjectBase.Connections.ContainsKey(2))
                    {
                        if (!Double.IsNaN(thisDtObjectBase.Connections[2].Width))
                        {
                            Transition_Connection2Width = thisDtObjectBase.Connections[2].Width;
                            Transition_Connection2Depth = thisDtObjectBase.Connections[2].Depth;
                        }
                        else
                        {
                            Transition_Connection2Width = thisDtObjectBase.Connections[2].Diameter;
                            Transition_Connection2Depth = thisDtObjectBase.Connections[2].Diameter;
                        }
                    }

                    // Signed positions of the outlet relative to the inlet, read from Dims. As the
                    // clamps below show, a negative value means the outlet reaches past the
                    // inlet's right or bottom edge.
                    double Transition_OffsetRight = thisDtObjectBase.Dims.OffsetRight1;
                    double Transition_OffsetBottom = thisDtObjectBase.Dims.OffsetBottom1;

                    // Tapered laterals have no stored offsets, so the offsets are rebuilt here
                    // from the connection 1 and outlet sizes instead.
                    if (thisDtObjectBase.ObjectType == Enumerations.ObjectType.Round_Tapered_Lateral || thisDtObjectBase.ObjectType == Enumerations.ObjectType.Round_Tapered_Lateral_Cross
                        || thisDtObjectBase.ObjectType == Enumerations.ObjectType.Spiral_Tapered_Lateral_Straight || thisDtObjectBase.ObjectType == Enumerations.ObjectType.Spiral_Tapered_Lateral_Cross_Straight)
                    {
                        // Inlet width for the rebuilt offsets, with the same Diameter fallback. It
                        // stays 0 without connection 1, which makes both rebuilt offsets minus
                        // half the outlet width.
                        double TransitionConnection1Width = 0;
                        if (thisDtObjectBase.Connections.ContainsKey(1))
                        {
                            if (!Double.IsNaN(thisDtObjectBase.Connections[1].Width))
                            {
                                TransitionConnection1Width = thisDtObjectBase.Connections[1].Width;
                            }
                            else
                            {
                                TransitionConnection1Width = thisDtObjectBase.Connections[1].Diameter;
                            }
                        }

                        // This centres the outlet across the inlet. Inlet 12 and outlet 10 give
                        // 1, which the clamp below turns into no overhang on the right.
                        Transition_OffsetRight = (TransitionConnection1Width - Transition_Connection2Width) / 2;
                        // This centres the outlet in the same way, so inlet 12 and outlet 10 give
                        // 1. Being positive, it clamps to no bottom overhang.
                        Transition_OffsetBottom = (TransitionConnection1Width - Transition_Connection2Width) / 2;
                    }

                    // Space left above the outlet: inlet depth minus outlet depth minus the bottom
                    // offset. It must be built from the signed bottom offset, before the clamp a
                    // few lines down replaces that offset with a magnitude.
                    double Transition_Offset1 = Depth - Transition_Connection2Depth - Transition_OffsetBottom;

                    // A value of 0 or more means the outlet stays under the inlet's top. A
                    // negative one becomes the top overhang. Depth 10, outlet depth 14 and bottom
                    // offset 0 give -4, so the TOP face rises by 4.
                    if (Transition_Offset1 >= 0) Transition_Offset1 = 0;
                    else Transition_Offset1 = -Transition_Offset1;

                    // Bottom overhang: an offset of -3 becomes 3, and any offset of 0 or more
                    // becomes 0.
                    if (Transition_OffsetBottom >= 0) Transition_OffsetBottom = 0;
                    else Transition_OffsetBottom = -Transition_OffsetBottom;

                    // Same test across the width, feeding the LEFT face. Width 12, outlet 16 and
                    // right offset 0 give -4, so the LEFT face moves out by 4.
                    double Transition_Offset2 = Width - Transition_Connection2Width - Transition_OffsetRight;

                    if (Transition_Offset2 >= 0) Transition_Offset2 = 0;
                    else Transition_Offset2 = -Transition_Offset2;

                    // The right overhang is the magnitude of a negative right offset, otherwise 0.
                    if (Transition_OffsetRight >= 0) Transition_OffsetRight = 0;
                    else Transition_OffsetRight = -Transition_OffsetRight;

                    switch (ViewString)
                    {
                        case "TOP":
                            // TOP sits at half the inlet depth plus the top overhang. Depth 10
                            // with an overhang of 4 gives 9 along Normal.
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Normal * (Depth / 2 + Transition_Offset1))),
                            thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;

                        case "BOTTOM":
                            // BOTTOM sits at half the depth plus the bottom overhang, along
                            // -Normal. Depth 10 with an overhang of 3 gives 8.
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Normal * (Depth / -2 - Transition_OffsetBottom))),
                            thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;

                        case "LEFT":
                            // LEFT sits at half the inlet width plus the left overhang, on the +Y
                            // side.
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal)
                            * (Width / 2 + Transition_Offset2))),
                            thisDtObjectBase.Normal, thisDtObjectBase.Direction); break;
                        case "RIGHT":
                            // RIGHT sits at half the width plus the right overhang, on the -Y
                            // side. The negative factor on the +Y vector puts it there.
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal)
                            * (Width / -2 - Transition_OffsetRight))),
                            thisDtObjectBase.Normal.Negate(), thisDtObjectBase.Direction); break;
                        case "FRONT":
                            pl = new Plane(thisDtObjectBase.Location, thisDtObjectBase.Normal.RotateBy(-Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal);

                            break;
                        case "BACK":
                            // BACK is placed at connection 2's location, indexed without a key
                            // check, so this view expects connection 2.
                            pl = new Plane(thisDtObjectBase.Connections[2].Location,
                        thisDtObjectBase.Normal.RotateBy(Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal);

                            break;
                    }
                    break;
                #endregion

                // Rectangular offsets use the same overhang rule as transitions. The outlet size
                // is read without a Diameter fallback, and only the bottom offset is guarded
                // against NaN.
                case Enumerations.ObjectType.Rect_Offest_Radius:
                case Enumerations.ObjectType.Rect_Offset_Square:
                case Enumerations.ObjectType.Rect_Offset_Zee:
                    #region
                    double Offset_Connection2Width = 0, Offset_Connection2Depth = 0;
                    if (thisDtObjectBase.Connections.ContainsKey(2))
                    {
                        Offset_Connection2Width = thisDtObjectBase.Connections[2].Width;
                        Offset_Connection2Depth = thisDtObjectBase.Connections[2].Depth;
                    }

                    double Offset_OffsetRight = thisDtObjectBase.Dims.OffsetRight1;
                    // A NaN bottom offset counts as 0, meaning the outlet is flush with the inlet
                    // bottom.
                    double Offset_OffsetBottom = !Double.IsNaN(thisDtObjectBase.Dims.OffsetBottom1) ? thisDtObjectBase.Dims.OffsetBottom1 : 0;

                    // Top test from the signed bottom offset, taken before the clamp that follows.
                    // Depth 12, outlet 12 and bottom offset -2 give 2, so there is no top
                    // overhang, while the bottom overhang becomes 2.
                    double Offset_Offset1 = Depth - Offset_Connection2Depth - Offset_OffsetBottom;

                    if (Offset_Offset1 >= 0) Offset_Offset1 = 0;
                    else Offset_Offset1 = -Offset_Offset1;

                    if (Offset_OffsetBottom >= 0) Offset_OffsetBottom = 0;
                    else Offset_OffsetBottom = -Offset_OffsetBottom;

                    // Left test from the signed right offset. Width 12, outlet 12 and right offset
                    // 3 give -3, so the LEFT face moves 3 out and the RIGHT face stays at half the
                    // width.
                    double Offset_Offset2 = Width - Offset_Connection2Width - Offset_OffsetRight;

                    if (Offset_Offset2 >= 0) Offset_Offset2 = 0;
                    else Offset_Offset2 = -Offset_Offset2;

                    if (Offset_OffsetRight >= 0) Offset_OffsetRight = 0;
                    else Offset_OffsetRight = -Offset_OffsetRight;

                    switch (ViewString)
                    {
                        case "TOP":
                            // TOP and BOTTOM add their overhangs to half the inlet depth, as for
                            // transitions.
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Normal * (Depth / 2 + Offset_Offset1))),
                            thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;
                        case "BOTTOM":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Normal * (Depth / -2 - Offset_OffsetBottom))),
                            thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;
                        case "LEFT":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal)
                            * (Width / 2 + Offset_Offset2))),
                            thisDtObjectBase.Normal, thisDtObjectBase.Direction); break;
                        case "RIGHT":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal)
                            * (Width / -2 - Offset_OffsetRight))),
                            thisDtObjectBase.Normal.Negate(), thisDtObjectBase.Direction); break;
                        case "FRONT":
                            pl = new Plane(thisDtObjectBase.Location, thisDtObjectBase.Normal.RotateBy(-Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal);

                            break;
                        case "BACK":
                            // Connection 2 is indexed without a key check here as well, so BACK
                            // expects it to exist.
                            pl = new Plane(thisDtObjectBase.Connections[2].Location,
                        thisDtObjectBase.Normal.RotateBy(Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal);

                            break;
                    }
                    break;
                #endregion


                // Radius elbows. Only top and bottom use outlet overhangs. The RIGHT face adds
                // Straight2 and Radius1, and the BACK face sits at Straight1 plus the outlet
                // width.
                case Enumerations.ObjectType.Rect_Elbow_Radius:
                case Enumerations.ObjectType.Rect_Elbow_RadiusT_SquareH:
                    #region
                    double Elbow_Connection2Width = 0, Elbow_Connection2Depth = 0;
                    if (thisDtObjectBase.Connections.ContainsKey(2))
                    {
                        Elbow_Connection2Width = thisDtObjectBase.Connections[2].Width;
                        Elbow_Connection2Depth = thisDtObjectBase.Connections[2].Depth;
                    }

                    double Elbow_Angle = thisDtObjectBase.Dims.Angle1;
                    double Elbow_LineRadius = thisDtObjectBase.Dims.Radius1;
                    double Elbow_Straight1 = thisDtObjectBase.Dims.Straight1;
                    double Elbow_Straight2 = thisDtObjectBase.Dims.Straight2;

                    // A NaN bottom offset is read as 0.
                    double Elbow_OffsetBottom = !double.IsNaN(thisDtObjectBase.Dims.OffsetBottom1) ? thisDtObjectBase.Dims.OffsetBottom1 : 0;

                    // Built from the signed offset before it is clamped on the next line. Depth
                    // 10, outlet depth 12 and offset 0 give -2, which becomes a 2 overhang above.
                    double Elbow_Offset1 = Depth - Elbow_Connection2Depth - Elbow_OffsetBottom;

                    // The bottom overhang is the magnitude of a negative offset, otherwise 0.
                    // Elbow_Offset1 gets the same clamp right after.
                    Elbow_OffsetBottom = Elbow_OffsetBottom < 0 ? Elbow_OffsetBottom * -1 : 0;

                    Elbow_Offset1 = Elbow_Offset1 < 0 ? Elbow_Offset1 * -1 : 0;

                    switch (ViewString)
                    {
                        case "TOP":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Normal * (Depth / 2 + Elbow_Offset1)),
                            thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;

                        case "BOTTOM":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Normal.Negate() * (Depth / 2 + Elbow_OffsetBottom)),
                            thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;

                        case "LEFT":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal)
                            * (Width / 2)),
                            thisDtObjectBase.Normal, thisDtObjectBase.Direction); break;

                        case "RIGHT":
                            // Width 10, Straight2 4 and Radius1 12 put the right face at 5 + 4 +
                            // 12 = 21 on the -Y side.
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal)
                            * (Width / 2 + Elbow_Straight2 + Elbow_LineRadius)),
                            thisDtObjectBase.Normal.Negate(), thisDtObjectBase.Direction); break;

                        case "FRONT":
                            pl = new Plane(thisDtObjectBase.Location, thisDtObjectBase.Normal.RotateBy(-Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal);

                            break;
                        case "BACK":
                            // Straight1 3 with an outlet 14 wide puts the back face 17 along
                            // Direction.
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction * (Elbow_Straight1 + Elbow_Connection2Width)),
                            thisDtObjectBase.Normal.RotateBy(Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal);

                            break;
                    }
                    break;
                #endregion

                // Y-branch with two outlets. TOP and BOTTOM take the larger overhang of the two
                // outlets. LEFT takes a negative left offset as an overhang. RIGHT adds Straight3
                // and Radius1. BACK sits at Length1.
                case Enumerations.ObjectType.Rect_YBranch:
                    #region

                    double Ybranch_Connection2Width = 0, Ybranch_Connection2Depth = 0;
                    if (thisDtObjectBase.Connections.ContainsKey(2))
                    {
                        // Only the outlet depths are read from the connections, so both width
                        // variables stay 0.
                        Ybranch_Connection2Depth = thisDtObjectBase.Connections[2].Depth;
                    }

                    double Ybranch_Connection3Width = 0, Ybranch_Connection3Depth = 0;
                    if (thisDtObjectBase.Connections.ContainsKey(3))
                    {
                        Ybranch_Connection3Depth = thisDtObjectBase.Connections[3].Depth;
                    }

                    double Ybranch_Straight1 = thisDtObjectBase.Dims.Straight1;
                    double Ybranch_Straight2 = thisDtObjectBase.Dims.Straight2;
                    double Ybranch_Straight3 = thisDtObjectBase.Dims.Straight3;
                    double Ybranch_Angle = thisDtObjectBase.Dims.Angle1;
                    double Ybranch_LineRadius = thisDtObjectBase.Dims.Radius1;
                    double Ybranch_Length = thisDtObjectBase.Dims.Length1;

                    // Each outlet's bottom offset, with NaN read as 0.
                    double Ybranch_OffsetBottom1 = !double.IsNaN(thisDtObjectBase.Dims.OffsetBottom1) ? thisDtObjectBase.Dims.OffsetBottom1 : 0;
                    double Ybranch_OffsetBottom2 = !double.IsNaN(thisDtObjectBase.Dims.OffsetBottom2) ? thisDtObjectBase.Dims.OffsetBottom2 : 0;

                    // Space above each outlet, built from its signed bottom offset before the
                    // clamps that follow.
                    double Ybranch_Offset1 = Depth - Ybranch_Connection2Depth - Ybranch_OffsetBottom1;
                    double Ybranch_Offset2 = Depth - Ybranch_Connection3Depth - Ybranch_OffsetBottom2;

                    // Each value becomes the magnitude of a negative result, otherwise 0.
                    Ybranch_OffsetBottom1 = Ybranch_OffsetBottom1 < 0 ? Ybranch_OffsetBottom1 * -1 : 0;
                    Ybranch_Offset1 = Ybranch_Offset1 < 0 ? Ybranch_Offset1 * -1 : 0;
                    Ybranch_OffsetBottom2 = Ybranch_OffsetBottom2 < 0 ? Ybranch_OffsetBottom2 * -1 : 0;
                    Ybranch_Offset2 = Ybranch_Offset2 < 0 ? Ybranch_Offset2 * -1 : 0;

                    // Picks the larger bottom and top overhang across both outlets. With Depth 12,
                    // outlet 10 at offset -1 gives a top of 3 (no overhang) and a bottom overhang
                    // of 1. Outlet 16 at offset 0 gives a top of -4 (overhang 4). Offset3 is 1 and
                    // Offset4 is 4, so TOP sits 10 and BOTTOM 7 from Location.
                    double Ybranch_Offset3 = Math.Max(Ybranch_OffsetBottom1, Ybranch_OffsetBottom2);
                    double Ybranch_Offset4 = Math.Max(Ybranch_Offset1, Ybranch_Offset2);
                    // A negative left offset becomes an overhang. An offset of 0, a positive one
                    // or NaN leaves the LEFT face at half the width.
                    double Ybranch_OffsetLeft = !Double.IsNaN(thisDtObjectBase.Dims.OffsetLeft1) ? thisDtObjectBase.Dims.OffsetLeft1 : 0;
                    Ybranch_OffsetLeft = Ybranch_OffsetLeft < 0 ? Ybranch_OffsetLeft * -1 : 0;


                    switch (ViewString)
                    {
                        case "TOP":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Normal * (Depth / 2 + Ybranch_Offset4)),
                            thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;

                        case "BOTTOM":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Normal.Negate() * (Depth / 2 + Ybranch_Offset3)),
                            thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;

                        case "LEFT":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal)
                            * (Width / 2 + Ybranch_OffsetLeft)),
                            thisDtObjectBase.Normal, thisDtObjectBase.Direction); break;

                        case "RIGHT":
                            // Width 14, Straight3 2 and Radius1 10 give 7 + 2 + 10 = 19 on the -Y
                            // side.
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal)
                            * (Width / 2 + Ybranch_Straight3 + Ybranch_LineRadius)),
                            thisDtObjectBase.Normal.Negate(), thisDtObjectBase.Direction); break;

                        case "FRONT":
                            pl = new Plane(thisDtObjectBase.Location, thisDtObjectBase.Normal.RotateBy(-Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal);

                            break;
                        case "BACK":
                            // The back face sits at Length1 along Direction, whatever the outlet
                            // sizes.
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction * (Ybranch_Length)),
                            thisDtObjectBase.Normal.RotateBy(Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal);

                            break;
                    }
                    break;
                #endregion

                // Parker fittings. Top, bottom and left sit on the inlet section, the right face
                // adds Straight2, and the back face sits at Length1.
                case Enumerations.ObjectType.Rect_Parker:
                    #region
                    double Parker_Connection2Width = 0, Parker_Connection2Depth = 0;
                    if (thisDtObjectBase.Connections.ContainsKey(2))
                    {
                        Parker_Connection2Width = thisDtObjectBase.Connections[2].Width;
                        Parker_Connection2Depth = thisDtObjectBase.Connections[2].Depth;
                    }
                    double Parker_Connection3Width = 0, Parker_Connection3Depth = 0;
                    if (thisDtObjectBase.Connections.ContainsKey(3))
                    {
                        Parker_Connection3Width = thisDtObjectBase.Connections[3].Width;
                        Parker_Connection3Depth = thisDtObjectBase.Connections[3].Depth;
                    }
                    double Parker_Straight1 = thisDtObjectBase.Dims.Straight1;
                    double Parker_Straight2 = thisDtObjectBase.Dims.Straight2;
                    double Parker_Length = thisDtObjectBase.Dims.Length1;

                    switch (ViewString)
                    {
                        case "TOP":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Normal * (Depth / 2)),
                            thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;

                        case "BOTTOM":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Normal * (Depth / -2)),
                            thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;

                        case "LEFT":
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal)
                            * (Width / 2)),
                            thisDtObjectBase.Normal, thisDtObjectBase.Direction); break;

                        case "RIGHT":
                            // Width 12 and Straight2 5 put the right face 6 + 5 = 11 out on the -Y
                            // side.
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal)
                            * (Width / 2 + Parker_Straight2)),
                            thisDtObjectBase.Normal.Negate(), thisDtObjectBase.Direction); break;

                        case "FRONT":
                            pl = new Plane(thisDtObjectBase.Location, thisDtObjectBase.Normal.RotateBy(-Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal);

                            break;
                        case "BACK":
                            // Back origin at Length1 along Direction. Connection sizes do not move
                            // it.
                            pl = new Plane(thisDtObjectBase.Location + (thisDtObjectBase.Direction * (Parker_Length)),
                            thisDtObjectBase.Normal.RotateBy(Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal);

                            break;
                    }
                    break;
                #endregion

                // Dampers and barriers. The four side faces are moved by signed offsets from Dims
                // with no clamping, so a negative offset pulls its face inward.
                case Enumerations.ObjectType.FD:
                case Enumerations.ObjectType.FSD:
                case Enumerations.ObjectType.SD:
                case Enumerations.ObjectType.SecurityBarrier:
                case Enumerations.ObjectType.MFD:
                case Enumerations.ObjectType.CFD:
                    #region
                    double OffsetTop1 = 0, OffsetBottom1 = 0, OffsetRight1 = 0, OffsetLeft1 = 0;
                    // Any exception while reading Dims is swallowed. Offsets read before it keep
                    // their values, and the rest stay 0.
                    try
                    {
                        OffsetTop1 = !Double.IsNaN(thisDtObjectBase.Dims.OffsetTop1) ? thisDtObjectBase.Dims.OffsetTop1 : 0;
                        OffsetBottom1 = !Double.IsNaN(thisDtObjectBase.Dims.OffsetBottom1) ? thisDtObjectBase.Dims.OffsetBottom1 : 0;
                        OffsetRight1 = !Double.IsNaN(thisDtObjectBase.Dims.OffsetRight1) ? thisDtObjectBase.Dims.OffsetRight1 : 0;
                        OffsetLeft1 = !Double.IsNaN(thisDtObjectBase.Dims.OffsetLeft1) ? thisDtObjectBase.Dims.OffsetLeft1 : 0;
                    }
                    catch { }
                    switch (ViewString)
                    {
                        case "TOP":
                            // Depth 10 with OffsetTop1 2 gives 7 along Normal, while OffsetTop1 -2
                            // gives 3.
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Normal * (Depth / 2 + OffsetTop1))),
                            thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;

                        case "BOTTOM":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Normal * (Depth / -2 - OffsetBottom1))),
                            thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;

                        case "LEFT":
                            // Width 12 with OffsetLeft1 1 gives 7 on the +Y side.
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal)
                            * (Width / 2 + OffsetLeft1))),
                            thisDtObjectBase.Normal, thisDtObjectBase.Direction); break;

                        case "RIGHT":
                            // Negative half width minus OffsetRight1 along +Y. Width 12 and
                            // OffsetRight1 1 give 7 on the -Y side.
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal)
                            * (Width / -2 - OffsetRight1))),
                            thisDtObjectBase.Normal.Negate(), thisDtObjectBase.Direction); break;

                        case "FRONT":
                            pl = new Plane(thisDtObjectBase.Location, thisDtObjectBase.Normal.RotateBy(-Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;

                        case "BACK":
                            // SD puts the back plane at Location, the same point as FRONT, but
                            // with axes that give the opposite normal.
                            if (thisDtObjectBase.ObjectType == Enumerations.ObjectType.SD)
                            {
                                pl = new Plane(thisDtObjectBase.Location,
                            thisDtObjectBase.Normal.RotateBy(Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;
                            }
                            // The other types in this group use connection 2's location, indexed
                            // without a key check.
                            pl = new Plane(thisDtObjectBase.Connections[2].Location,
                            thisDtObjectBase.Normal.RotateBy(Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;
                    }
                    break;
                #endregion

                // Openings size their faces from Dims lengths instead of the connection section.
                case Enumerations.ObjectType.Rect_Wall_Opening:
                case Enumerations.ObjectType.Rect_Slab_Opening:
                case Enumerations.ObjectType.Round_Wall_Opening:
                case Enumerations.ObjectType.Round_Slab_Opening:
                    #region
                    // The test is a case-sensitive substring match on ObjectName, not on
                    // ObjectType. A match uses Length2 for both width and depth.
                    if (thisDtObjectBase.ObjectName.Contains("ROUND"))
                    {
                        Depth = thisDtObjectBase.Dims.Length2; Width = thisDtObjectBase.Dims.Length2;
                    }
                    else
                    {
                        // Otherwise Length2 is the width and Length3 the depth. Both overwrite the
                        // connection 1 values for the faces below.
                        Depth = thisDtObjectBase.Dims.Length3; Width = thisDtObjectBase.Dims.Length2;
                    }
                    switch (ViewString)
                    {
                        case "TOP":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Normal * (Depth / 2))),
                            thisDtObjectBase.Direction.RotateBy(-Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;

                        case "BOTTOM":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Normal * (Depth / -2))),
                            thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Direction); break;

                        case "LEFT":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal)
                            * (Width / 2))),
                            thisDtObjectBase.Normal, thisDtObjectBase.Direction); break;

                        case "RIGHT":
                            pl = new Plane(thisDtObjectBase.Location.TransformBy(Matrix3d.Displacement(thisDtObjectBase.Direction.RotateBy(Math.PI / 2, thisDtObjectBase.Normal)
                            * (Width / -2))),
                            thisDtObjectBase.Normal.Negate(), thisDtObjectBase.Direction); break;

                        case "FRONT":
                            pl = new Plane(thisDtObjectBase.Location, thisDtObjectBase.Normal.RotateBy(-Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;

                        case "BACK":
                            // The back face is Length1 along Direction.
                            pl = new Plane(thisDtObjectBase.Location + thisDtObjectBase.Direction * (thisDtObjectBase.Dims.Length1),
                           thisDtObjectBase.Normal.RotateBy(Math.PI / 2, thisDtObjectBase.Direction.Negate()), thisDtObjectBase.Normal); break;
                    }
                    break;
                #endregion

                // Curb layout yields a plane for TOP alone. Every other view returns null.
                case Enumerations.ObjectType.CurbLayout:
                    {
                        Width = thisDtObjectBase.Dims.Length1;
                        Depth = thisDtObjectBase.Dims.Length2;

                        var newNormal = thisDtObjectBase.Normal;
                        // Normal turned -90 degrees about Direction. With Direction X and Normal Z
                        // this is +Y.
                        var newDirection = newNormal.RotateBy(-Math.PI / 2, thisDtObjectBase.Direction);

                        if (ViewString == "TOP")
                        {
                            // The plane passes through Location with axes Direction and that
                            // turned normal, so the trace gives X x Y = +Z. Unlike TOP in other
                            // groups, it is not lifted by half the depth.
                            pl = new Plane(thisDtObjectBase.Location, thisDtObjectBase.Direction, newDirection);
                        }
                    }
                    break;

                // Any other type is labelled on the faces of its Bounds box. BasePoint is the
                // corner where the bottom, left and front faces meet, and Direction1, Direction2
                // and Direction3 are the three edge vectors from it.
                default:
                    #region
                    var bounds = thisDtObjectBase.Bounds;
                    // Each edge is scaled to unit length for use as a plane axis. The unscaled
                    // edges are still used to reach the far faces.
                    var Direction1XY = (bounds.Direction1 / bounds.Direction1.Length);
                    var Direction2XY = (bounds.Direction2 / bounds.Direction2.Length);
                    var Direction3XY = (bounds.Direction3 / bounds.Direction3.Length);

                    switch (ViewString)
                    {
                        case "TOP":
                            // The top face is the far side along Direction3, spanned by the first
                            // two unit edges.
                            pl = new Plane(bounds.BasePoint + bounds.Direction3, Direction1XY, Direction2XY);
                            break;
                        case "BOTTOM":
                            // The bottom face passes through BasePoint. Negating the first axis
                            // turns its normal opposite to TOP's.
                            pl = new Plane(bounds.BasePoint, Direction1XY.Negate(), Direction2XY);
                            break;
                        case "LEFT":
                            // The left face at BasePoint is spanned by the Direction3 and
                            // Direction2 unit edges.
                            pl = new Plane(bounds.BasePoint, Direction3XY, Direction2XY);
                            break;
                        case "RIGHT":
                            // The right face lies one full Direction1 edge away. Its first axis is
                            // negated so it faces the other way from LEFT.
                            pl = new Plane(bounds.BasePoint + bounds.Direction1, Direction3XY.Negate(), Direction2XY);
                            break;
                        case "FRONT":
                            // The front face at BasePoint is spanned by the Direction1 and
                            // Direction3 unit edges.
                            pl = new Plane(bounds.BasePoint, Direction1XY, Direction3XY);
                            break;
                        case "BACK":
                            // The back face lies one full Direction2 edge away. Its first axis is
                            // negated against FRONT.
                            pl = new Plane(bounds.BasePoint + bounds.Direction2, Direction1XY.Negate(), Direction3XY);
                            break;
                    }
                    break;

                    #endregion
            }
            // Null for an unmatched view, otherwise the plane built by the case that ran.
            return pl;
        }
    }
}

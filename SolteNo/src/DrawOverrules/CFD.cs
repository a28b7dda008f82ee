/*
 * Draws a ceiling-diffuser style symbol as overlay graphics in the current viewport. It works from
 * the item's straight sizes, offsets and its second connection. The centreline start is placed
 * Straight1 + Length4 along Direction from the item's location, then moved across by the offsets
 * that suit the view. If that point is a take-off on a non-rectangular connection, three circles
 * are drawn. Otherwise a series of short slanted strokes is drawn between two centreline points.
 * Spacing depends on the drawing's unit system.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using SolteNo.Utilities;

namespace SolteNo.DrawOverrules
{
    public class CFD 
    {
        /// <summary>
        /// Returns without drawing if the object is null, if Straight1, Length4, OffsetRight1 or
        /// OffsetBottom1 is NaN, or if Length4 is negative. It requires Connections to have an
        /// entry at index 1.
        /// </summary>
        public static void Draw(SolteNo.SyroDexClasses.DtObject dtObj, Entity ent, ViewportDraw vd)
        {
            Point3d takeOffPt = Point3d.Origin;

            //Return if not a valid object:
            if (dtObj == null)
                return;

            //Return if missing required straight size info:
            if (double.IsNaN(dtObj.Dims.Straight1) || double.IsNaN(dtObj.Dims.Length4) || double.IsNaN(dtObj.Dims.OffsetRight1) || double.IsNaN(dtObj.Dims.OffsetBottom1) || (dtObj.Dims.Length4 < 0))
                return;

            string view = "TOP";
            Point3d centerlinePt1 = Point3d.Origin;
            Point3d centerlinePt2 = Point3d.Origin;
            Vector3d widthDir = Vector3d.YAxis.Negate();
            // The sub-entity traits are copied from the host entity, so every primitive drawn
            // below takes the entity's layer, linetype and colour index.
            vd.SubEntityTraits.Layer = ent.LayerId;

            vd.SubEntityTraits.LineType = ent.LinetypeId;
            vd.SubEntityTraits.Color = ent.Color.ColorIndex;
            string units = Units.GetUnitString();

            //Get position to start drawing the CL:

            int spacer_dist = 1;

            // The spacing unit is 25 when Units reports METRIC and 1 otherwise. It sets both the
            // stroke size and the gap between take-off circles.
            if (units == "METRIC")
            {
                spacer_dist = 25;
            }
            else
            {
                spacer_dist = 1;
            }

            //Determine in which plane the view reside
            view = SolteNo.Labels.LabelUtilities.DetermineView(vd.Viewport.ViewDirection, dtObj);

            //Determine the width direction of the object
            widthDir = dtObj.Direction.RotateBy(-(Math.PI / 2), dtObj.Normal);

            //Gather insertion point
            centerlinePt1 = dtObj.Location + (dtObj.Direction * dtObj.Dims.Straight1) + (dtObj.Direction * dtObj.Dims.Length4);



            // By this point centerlinePt1 lies Straight1 + Length4 along Direction from the
            // location. A take-off is recorded only for round, spiral or other non-rectangular
            // connections with Option3 set. Point3d.Origin stands for "no take-off", so a take-off
            // exactly at the world origin counts as unset.
            if (dtObj.Connections[1].ConnContext != SolteNo.SyroDexClasses.DtConnection.DuctConnectionContext.Rectangular) {
                if (dtObj.Dims.Option3 == true)
                {
                    //TakeOff is drawn
                    takeOffPt = centerlinePt1;
                }
                // These lines write back to the object's connection during drawing. A round
                // connection gets its Width and Depth set equal to its Diameter.
                if (dtObj.Connections[1].ConnContext == SolteNo.SyroDexClasses.DtConnection.DuctConnectionContext.Round) {
                    dtObj.Connections[1].Width = dtObj.Connections[1].Diameter;
                    dtObj.Connections[1].Depth = dtObj.Connections[1].Diameter;
                }
                // A spiral connection takes its Diameter from Depth, so the circle radius below is
                // Depth / 2.
                if (dtObj.Connections[1].ConnContext == SolteNo.SyroDexClasses.DtConnection.DuctConnectionContext.Spiral) {
                    dtObj.Connections[1].Diameter = dtObj.Connections[1].Depth;
                }
            }

            // In plan views the span runs across the width. For example, Straight3 = 10 and
            // OffsetRight1 = 2 put centerlinePt2 12 units from centerlinePt1, against widthDir.
            if ((string.Compare(view, "TOP") == 0) || (string.Compare(view, "BOTTOM") == 0) )
            {
                centerlinePt1 = centerlinePt1 + (widthDir * (dtObj.Dims.Straight3 / 2.0 + dtObj.Dims.OffsetRight1)
                                                       + dtObj.Normal * (dtObj.Dims.Straight4 / 2.0 - dtObj.Dims.OffsetBottom1));

                centerlinePt2 = centerlinePt1 + (widthDir.Negate() * (dtObj.Dims.Straight3 + dtObj.Dims.OffsetRight1));
            }
            else
            {
                // In other views the span runs along -Normal instead. Its length is Straight4 -
                // OffsetBottom1, so Straight4 = 8 and OffsetBottom1 = 2 give a span of 6.
                widthDir = dtObj.Normal.Negate();
                centerlinePt1 = centerlinePt1 + (widthDir * (dtObj.Dims.Straight4 / 2.0 + dtObj.Dims.OffsetBottom1)
                                                       + dtObj.Direction.RotateBy(-(Math.PI / 2), dtObj.Normal) * (dtObj.Dims.Straight3 / 2.0 + dtObj.Dims.OffsetRight1));

                centerlinePt2 = centerlinePt1 + (widthDir.Negate()) * (dtObj.Dims.Straight4 - dtObj.Dims.OffsetBottom1);
            }

            // If Straight3 or Straight4 is NaN, the distance is NaN, the "> 0" test fails, and no
            // strokes are drawn.
            double distance = centerlinePt1.DistanceTo(centerlinePt2);

            //Draw the CL using line segments if no take-off point is set:
            if ((distance > 0) && takeOffPt.Equals(Point3d.Origin))
            {
                //Move every other space point into left or right position:
                int side_movement = spacer_dist;

                //Start drawing from the middle:
                double pos = 0;
                // A distance that is an exact multiple of 2 starts at 0.5, and any other distance
                // starts at 0. With distance 12 and spacing 1, strokes start at 0.5, 2.5, up to
                // 10.5, which makes six strokes.
                if (distance % 2 == 0)
                {
                    pos = 0.5;
                }

                //Move out 
                while (pos < distance)
                {
                    // Each stroke starts on the span at pos. It ends one spacing further along the
                    // span and two spacings out along Direction. The next stroke then starts two
                    // spacings on.
                    Point3d spacerLowerPt = centerlinePt1 + (widthDir.Negate() * pos);
                    Point3d spacerUpperPt = centerlinePt1 + (widthDir.Negate() * (pos + side_movement) + (dtObj.Direction * side_movement * 2));
                    vd.Geometry.WorldLine(spacerLowerPt, spacerUpperPt);
                    pos += side_movement * 2;
                }
            }

            //Draw circles if a take-off point is set:
            if (!takeOffPt.Equals(Point3d.Origin))
            {
                // Three circles of radius Diameter / 2 sit in planes normal to Direction, at the
                // take-off and one and two spacings beyond it. A NaN diameter draws nothing.
                if (!double.IsNaN(dtObj.Connections[1].Diameter))
                {
                    vd.Geometry.Circle(takeOffPt, dtObj.Connections[1].Diameter / 2.0, dtObj.Direction);
                    vd.Geometry.Circle(takeOffPt + spacer_dist * dtObj.Direction, dtObj.Connections[1].Diameter / 2.0, dtObj.Direction);
                    vd.Geometry.Circle(takeOffPt + (spacer_dist*2) * dtObj.Direction, dtObj.Connections[1].Diameter / 2.0, dtObj.Direction);
                }
            }

        }

    }
}

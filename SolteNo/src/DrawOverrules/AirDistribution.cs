/*
 * Adds overlay lines to an air-distribution item while a viewport redraws it, using the item's
 * location, axes and dimensions from the DtObject. Draw runs only in side views and DrawOLD only
 * in top or bottom views. Both methods work the same way. Each builds a rectangle around the
 * item's location, makes four temporary lines from its corners to that location, and always draws
 * one diagonal pair. The item's TmpSystem hidden property decides whether the other lines are
 * drawn too. Items whose name contains CURVED get nothing from either method.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace SolteNo.DrawOverrules
{
    public class AirDistribution
    {
        /// <summary>
        /// Draws the corner-to-centre overlay in LEFT and RIGHT views. A null object or any other
        /// view draws nothing. The lines go on the item's layer, and the LEFT view shows them
        /// dashed.
        /// </summary>
        public static void Draw(SolteNo.SyroDexClasses.DtObject dtObj, Entity ent, ViewportDraw vd)
        {
            if (dtObj == null)
                return;

            if (dtObj.ObjectName.Contains("CURVED"))
                return;

            string view = SolteNo.Labels.LabelUtilities.DetermineView(vd.Viewport.ViewDirection, dtObj);
            // The view name comes from the viewport direction and the object, so the same item
            // gets this overlay only when it is seen from the side.
            if (view == "LEFT" || view == "RIGHT")
            {
                // The width axis is the item's Normal turned -90° about its Direction. It is
                // divided by its own length so that later multiples of Length1 are true distances.
                Vector3d length2Direction = dtObj.Normal.RotateBy(-Math.PI / 2, dtObj.Direction);
                length2Direction = length2Direction.DivideBy(length2Direction.Length);

                Point3d centerPt = dtObj.Location;
                Vector3d lengthDirection = dtObj.Direction;
                Vector3d depthDirection = dtObj.Normal;
                Vector3d widthDirection = length2Direction;
                Point3d rightTopPt;
                // With the centre at the origin, width along X, depth along Y, Length1 = 24 and
                // Length2 = 12, the first corner is (12, 6). A non-FLAT item also moves that
                // corner back along -Direction by 0.2 × Straight1, while the lines still end at
                // the unshifted centre.
                if (dtObj.ObjectName.Contains("FLAT"))
                    rightTopPt = centerPt + widthDirection * (dtObj.Dims.Length1 / 2) + depthDirection * (dtObj.Dims.Length2 / 2);
                else
                    rightTopPt = centerPt + widthDirection * (dtObj.Dims.Length1 / 2) +   //Shift to the right to the edge of item
                                depthDirection * (dtObj.Dims.Length2 / 2) +               //Shift to the top of item
                                lengthDirection.Negate() * dtObj.Dims.Straight1 * 0.2;    //Small offset up to edge of straight
                // The other corners come from stepping off the first one. In the example above
                // they are (-12, 6), (12, -6) and (-12, -6), which gives a Length1 × Length2
                // rectangle.
                Point3d rightLowerPt = rightTopPt + widthDirection.Negate() * dtObj.Dims.Length1;
                Point3d leftTopPt = rightTopPt + depthDirection.Negate() * dtObj.Dims.Length2;
                Point3d leftLowerPt = rightLowerPt + depthDirection.Negate() * dtObj.Dims.Length2;
                // Every line runs from a corner to the item's location, and the four lines are
                // numbered in the same order as the corners.
                Line lineToDraw1 = new Line(rightTopPt, centerPt);
                Line lineToDraw2 = new Line(rightLowerPt, centerPt);
                Line lineToDraw3 = new Line(leftTopPt, centerPt);
                Line lineToDraw4 = new Line(leftLowerPt, centerPt);
                lineToDraw1.LayerId = dtObj.LayerId;
                lineToDraw2.LayerId = dtObj.LayerId;
                lineToDraw3.LayerId = dtObj.LayerId;
                lineToDraw4.LayerId = dtObj.LayerId;
                // Only the LEFT view changes the linetype by name. The RIGHT view keeps the lines'
                // default linetype.
                if (view == "LEFT")
                {
                    lineToDraw1.Linetype = "DASHED";
                    lineToDraw2.Linetype = "DASHED";
                    lineToDraw3.Linetype = "DASHED";
                    lineToDraw4.Linetype = "DASHED";
                }

                //Draw lines:
                vd.Geometry.Draw(lineToDraw1);
                vd.Geometry.Draw(lineToDraw4);

                //Draw additional lines based off system:
                string systemToDraw = "RA";
                // The key is checked before it is read, so an object without TmpSystem falls back
                // to RA instead of throwing.
                if (dtObj.HiddenProps.ContainsKey("TmpSystem"))
                {
                    systemToDraw = dtObj.HiddenProps["TmpSystem"];
                }
                if (systemToDraw == "EA")   //EXH
                    vd.Geometry.Draw(lineToDraw3);
                else if (systemToDraw == "SALP")  //SA_LFIN
                {
                    vd.Geometry.Draw(lineToDraw2);
                    vd.Geometry.Draw(lineToDraw3);
                }
                // The lines are temporary objects used only for drawing. They are disposed after
                // all Draw calls, including the ones that were skipped.
                lineToDraw1.Dispose();
                lineToDraw2.Dispose();
                lineToDraw3.Dispose();
                lineToDraw4.Dispose();
            }
        }






        /// <summary>
        /// Same corner-to-centre overlay as Draw, but it runs only in TOP and BOTTOM views and
        /// never changes the linetype. Here Length1 is measured along the item's Direction and
        /// Length2 across it.
        /// </summary>
        public static void DrawOLD(SolteNo.SyroDexClasses.DtObject dtObj, Entity ent, ViewportDraw vd)
        {
            if (dtObj == null)
                return;

            if (dtObj.ObjectName.Contains("CURVED"))
                return;

            string view = SolteNo.Labels.LabelUtilities.DetermineView(vd.Viewport.ViewDirection, dtObj);
            if (view == "TOP" || view == "BOTTOM")
            {
                // Here the width axis is Direction turned -90° about Normal and then normalised,
                // so the rectangle lies in the plane seen from above or below.
                Vector3d widthDirection = dtObj.Direction.RotateBy(-Math.PI / 2, dtObj.Normal);
                widthDirection = widthDirection.DivideBy(widthDirection.Length);

                Point3d centerPt = dtObj.Location;
                Vector3d lengthDirection = dtObj.Normal;
                Vector3d depthDirection = dtObj.Direction;
                Vector3d widthDirection1 = widthDirection;
                Point3d rightTopPt;
                // Compared with Draw, the depth and length roles are swapped. A non-FLAT item is
                // shifted along -Normal by 0.2 × Straight1 instead of along -Direction.
                if (dtObj.ObjectName.Contains("FLAT"))
                    rightTopPt = centerPt + depthDirection * (dtObj.Dims.Length1 / 2) + widthDirection1 * (dtObj.Dims.Length2 / 2);
                else
                    rightTopPt = centerPt + depthDirection * (dtObj.Dims.Length1 / 2) +   //Shift to the right to the edge of item
                                widthDirection1 * (dtObj.Dims.Length2 / 2) +               //Shift to the top of item
                                lengthDirection.Negate() * dtObj.Dims.Straight1 * 0.2;    //Small offset up to edge of straight
                Point3d rightLowerPt = rightTopPt + depthDirection.Negate() * dtObj.Dims.Length1;
                Point3d leftTopPt = rightTopPt + widthDirection1.Negate() * dtObj.Dims.Length2;
                Point3d leftLowerPt = rightLowerPt + widthDirection1.Negate() * dtObj.Dims.Length2;
                Line lineToDraw1 = new Line(rightTopPt, centerPt);
                Line lineToDraw2 = new Line(rightLowerPt, centerPt);
                Line lineToDraw3 = new Line(leftTopPt, centerPt);
                Line lineToDraw4 = new Line(leftLowerPt, centerPt);
                lineToDraw1.LayerId = dtObj.LayerId;
                lineToDraw2.LayerId = dtObj.LayerId;
                lineToDraw3.LayerId = dtObj.LayerId;
                lineToDraw4.LayerId = dtObj.LayerId;

                //Draw lines:
                vd.Geometry.Draw(lineToDraw1);
                vd.Geometry.Draw(lineToDraw4);

                //Draw additional lines based off system:
                string systemToDraw = "RA";
                if (dtObj.HiddenProps.ContainsKey("TmpSystem"))
                {
                    systemToDraw = dtObj.HiddenProps["TmpSystem"];
                }
                if (systemToDraw == "EA")   //EXH
                    vd.Geometry.Draw(lineToDraw3);
                else if (systemToDraw == "SALP")  //SA_LFIN
                {
                    vd.Geometry.Draw(lineToDraw2);
                    vd.Geometry.Draw(lineToDraw3);
                }
                lineToDraw1.Dispose();
                lineToDraw2.Dispose();
                lineToDraw3.Dispose();
                lineToDraw4.Dispose();
            }
        }


    }
}

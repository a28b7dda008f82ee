/*
 * Draws a small M-shaped decal beside a DtObject as four world lines. It appears only when the
 * viewport looks along both world Z and the object's Normal and the DISPLAY-M-ON-MOTORS setting
 * (on by default) allows it.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Colors;
using SolteNo.SyroDexClasses;
using SolteNo.Utilities;

namespace SolteNo.DrawOverrules
{
   public class MOD
   {
      public static void DrawDecal(DtObject dtObj, ViewportDraw vd)
      {
         if (!vd.Viewport.ViewDirection.IsParallelTo(Vector3d.ZAxis, new Tolerance(.1, .1)))
            return;

         if (!vd.Viewport.ViewDirection.IsParallelTo(dtObj.Normal, new Tolerance(.1, .1)))
            return;

         if (!UserData.GetBoolean("DISPLAY-M-ON-MOTORS", true))
            return;

         // The default side is Direction turned clockwise about Normal. With no Angle1, Option1
         // flips the side; otherwise only an Angle1 of exactly 360 or 180 is drawn, and 180 flips
         // it.
         Vector3d dir = dtObj.Direction.RotateBy(-Math.PI / 2, dtObj.Normal);

         if (double.IsNaN(dtObj.Dims.Angle1))
         {
            if (dtObj.Dims.Option1 == true)
            {
               dir = dtObj.Direction.RotateBy(Math.PI / 2, dtObj.Normal);
            }
         }
         else
         {
            if (dtObj.Dims.Angle1 != 360.0 && dtObj.Dims.Angle1 != 180.0)
               return;

            if (dtObj.Dims.Angle1 == 180.0)
            {
               dir = dtObj.Direction.RotateBy(Math.PI / 2, dtObj.Normal);
            }
         }

         double size = 4.0;

         // The decal is 4 units, or 101.6 in a metric drawing (4 × 25.4).
         if (Units.IsDrawingMetric)
            size *= 25.4;

         double width = dtObj.Connections[1].Width;
         double depth = dtObj.Connections[1].Depth;

         if (double.IsNaN(width))
         {
            width = dtObj.Connections[1].Diameter;
         }

         // The centre sits out from Location by half the width (the diameter if the width is NaN),
         // then OffsetBottom1, then half the decal size.
         Point3d pt = dtObj.Location + (dir * (width / 2)) + (dir * dtObj.Dims.OffsetBottom1) + (dir * (size / 2));
         // Screen up and across in model space keep the letter upright on screen.
         Vector3d yOffset = (new Vector3d(0, 1, 0).TransformBy(vd.Viewport.EyeToModelTransform));
         Vector3d xOffset = yOffset.RotateBy(Math.PI / 2, vd.Viewport.ViewDirection);
         xOffset = xOffset.GetNormal();
         double pSize = size / 3.0;

         // With pSize = size/3 (1.333 imperial), p1 and p3 are top corners 2*pSize apart and p2
         // and p4 lie below them. The path p2-p1-pt-p3-p4 traces an M whose V meets at pt.
         Point3d p1 = pt + (yOffset * pSize);
         p1 = p1 + (xOffset * pSize);
         Point3d p2 = p1 + (yOffset.Negate() * (pSize * 2));
         Point3d p3 = p1 + (xOffset.Negate() * (pSize * 2));
         Point3d p4 = p3 + (yOffset.Negate() * (pSize * 2));

         vd.Geometry.WorldLine(p2, p1);
         vd.Geometry.WorldLine(p1, pt);
         vd.Geometry.WorldLine(pt, p3);
         vd.Geometry.WorldLine(p3, p4);
      }
   }
}

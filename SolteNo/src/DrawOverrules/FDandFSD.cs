/*
 * Draws a hatch of short slanted ticks across the end face of a duct-like DtObject at connection
 * 1, sized from that connection's width or depth plus the four face offsets. The viewport overload
 * draws the ticks as transient graphics, or three stacked circles when a non-rectangular
 * connection has Option3 set. The other overload appends real Line entities to a block table
 * record inside the caller's transaction. Both overloads overwrite connection 1's Width, Depth or
 * Diameter for round and spiral shapes before measuring.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Colors;
using SolteNo.SyroDexClasses;
using SolteNo.Utilities;
using SolteNo.Labels;

namespace SolteNo.DrawOverrules
{
   public class FDandFSD
   {
      /// <summary>
      /// Returns without drawing when dtObj is null, any of the six dimensions used below is NaN,
      /// or Length4 is negative. The traits come from ent, so the graphics follow its layer,
      /// linetype and colour index.
      /// </summary>
      public static void Draw(DtObject dtObj,Entity ent, ViewportDraw vd)
      {
         // Origin means no face point. Only an Option3 non-rectangular connection sets one, and a
         // face point that lands exactly on the origin acts as unset.
         Point3d faceLoc = Point3d.Origin;

         if (dtObj == null)
            return;

         if (double.IsNaN(dtObj.Dims.Straight1) || double.IsNaN(dtObj.Dims.Length4) || double.IsNaN(dtObj.Dims.OffsetRight1) || double.IsNaN(dtObj.Dims.OffsetLeft1) || double.IsNaN(dtObj.Dims.OffsetTop1) || double.IsNaN(dtObj.Dims.OffsetBottom1))
            return;

         if (dtObj.Dims.Length4 < 0)
            return;

         string view = "TOP";
         Point3d start = Point3d.Origin;
         Point3d end = Point3d.Origin;
         Point3d boxPt = Point3d.Origin;
         Vector3d dir = Vector3d.YAxis.Negate();
         SubEntityTraits trait = vd.SubEntityTraits;
         trait.Layer = ent.LayerId;
         trait.LineType = ent.LinetypeId;
         trait.Color = ent.Color.ColorIndex;
         string units = Units.GetUnitString();
         view = LabelUtilities.DetermineView(vd.Viewport.ViewDirection, dtObj);
         // dir is Direction turned a quarter turn clockwise about Normal, the sideways axis of the
         // face. start is the face centre, Straight1 + Length4 along Direction from Location.
         dir =dtObj.Direction.RotateBy(-Math.PI / 2, dtObj.Normal);
         start = dtObj.Location + (dtObj.Direction * dtObj.Dims.Straight1) + (dtObj.Direction * dtObj.Dims.Length4);
         

         if (dtObj.Connections[1].ConnContext != DtConnection.DuctConnectionContext.Rectangular)
         {
            if (dtObj.Dims.Option3 == true)
            {
               faceLoc = start;
            }
            if (dtObj.Connections[1].ConnContext == DtConnection.DuctConnectionContext.Round)
            {
               // This writes the diameter back into dtObj's connection as Width and Depth, so the
               // offset maths below can use them.
               dtObj.Connections[1].Width = dtObj.Connections[1].Diameter;
               dtObj.Connections[1].Depth = dtObj.Connections[1].Diameter;
            }
            if (dtObj.Connections[1].ConnContext == DtConnection.DuctConnectionContext.Spiral)
            {
               // Spiral runs the other way: Depth becomes the diameter used for the circles.
               dtObj.Connections[1].Diameter = dtObj.Connections[1].Depth;
            }
         }
         if (String.Compare(view, "TOP") == 0 || String.Compare(view, "BOTTOM") == 0)
         {
            // In plan, start moves to one edge (half width plus OffsetRight1 sideways, half depth
            // plus OffsetTop1 along Normal). The span to boxPt is Width + OffsetLeft1 +
            // OffsetRight1.
            start = start + (dir * ((dtObj.Connections[1].Width / 2) + dtObj.Dims.OffsetRight1)) + (dtObj.Normal * ((dtObj.Connections[1].Depth / 2) + dtObj.Dims.OffsetTop1));
            boxPt = start + (dir.Negate() * (dtObj.Connections[1].Width + dtObj.Dims.OffsetLeft1 + dtObj.Dims.OffsetRight1));
         }
         else
         {
            // In side views the hatch runs down the face along -Normal, spanning Depth +
            // OffsetBottom1 + OffsetTop1.
            dir = dtObj.Normal.Negate();
            start = start + (dir * ((dtObj.Connections[1].Depth / 2) + dtObj.Dims.OffsetBottom1)) + (((dtObj.Direction.RotateBy(-Math.PI / 2, dtObj.Normal)) * ((dtObj.Connections[1].Width / 2) + dtObj.Dims.OffsetRight1)));
            boxPt = start + (dir.Negate() * (dtObj.Connections[1].Depth + dtObj.Dims.OffsetBottom1 + dtObj.Dims.OffsetTop1));
         }

         double distance = start.DistanceTo(boxPt);
         int size = (units == "METRIC") ? 25 : 1;

         if (distance > 0)
         {
            if (faceLoc.Equals(Point3d.Origin))
            {
               // Example, imperial span 10: it is even, so counter starts at 0.5 and ticks land at
               // 0.5, 2.5, 4.5, 6.5 and 8.5. A span of 9 gives ticks at 0, 2, 4, 6 and 8.
               double counter = (distance % 2 == 0) ? 0.5 : 0;
               while (counter < distance)
               {
                  Point3d pt1, pt2;
                  pt1 = start + (dir.Negate() * counter);
                  // Each tick covers size along the span and 2*size along Direction. Stepping by
                  // 2*size leaves a gap of size between ticks.
                  pt2 = start + (dir.Negate() * (counter + size)) + (dtObj.Direction * (size * 2));
                  vd.Geometry.WorldLine(pt1, pt2);
                  counter += (size * 2);
               }
            }
         }
            // The hatch is skipped here, and three circles of radius Diameter/2 facing Direction
            // are drawn at faceLoc and at one and two size steps further on.
            if (!faceLoc.Equals (Point3d.Origin))
            {
               if (!double.IsNaN(dtObj.Connections[1].Diameter))
               {
                  vd.Geometry.Circle(faceLoc, dtObj.Connections[1].Diameter / 2, dtObj.Direction);
                  vd.Geometry.Circle(faceLoc + (size * dtObj.Direction), dtObj.Connections[1].Diameter / 2, dtObj.Direction);
                  vd.Geometry.Circle(faceLoc + ((size * 2) * dtObj.Direction), dtObj.Connections[1].Diameter / 2, dtObj.Direction);
               }
            }
      }
      /// <summary>
      /// Same checks and tick geometry as the viewport overload, but each tick becomes a Line on
      /// dtObj's layer.
      /// </summary>
      public static void Draw(DtObject dtObj, Entity ent, Transaction trans, BlockTableRecord btr )
      {
         Point3d faceLoc = Point3d.Origin;

         if (dtObj == null)
            return;

         if (double.IsNaN(dtObj.Dims.Straight1) || double.IsNaN(dtObj.Dims.Length4) || double.IsNaN(dtObj.Dims.OffsetRight1) || double.IsNaN(dtObj.Dims.OffsetLeft1) || double.IsNaN(dtObj.Dims.OffsetTop1) || double.IsNaN(dtObj.Dims.OffsetBottom1))
            return;

         if (dtObj.Dims.Length4 < 0)
            return;

         string view = "TOP";
         Point3d start = Point3d.Origin;
         Point3d end = Point3d.Origin;
         Point3d boxPt = Point3d.Origin;
         Vector3d dir = Vector3d.YAxis.Negate();
         string units = Units.GetUnitString();
         dir = dtObj.Direction.RotateBy(-Math.PI / 2, dtObj.Normal);
         start = dtObj.Location + (dtObj.Direction * dtObj.Dims.Straight1) + (dtObj.Direction * dtObj.Dims.Length4);

         if (dtObj.Connections[1].ConnContext != DtConnection.DuctConnectionContext.Rectangular)
         {
            if (dtObj.Dims.Option3 == true)
            {
               faceLoc = start;
            }
            if (dtObj.Connections[1].ConnContext == DtConnection.DuctConnectionContext.Round)
            {
               dtObj.Connections[1].Width = dtObj.Connections[1].Diameter;
               dtObj.Connections[1].Depth = dtObj.Connections[1].Diameter;
            }
            if (dtObj.Connections[1].ConnContext == DtConnection.DuctConnectionContext.Spiral)
            {
               dtObj.Connections[1].Diameter = dtObj.Connections[1].Depth;
            }
         }
         if (String.Compare(view, "TOP") == 0 || String.Compare(view, "BOTTOM") == 0)
         {
            start = start + (dir * ((dtObj.Connections[1].Width / 2) + dtObj.Dims.OffsetRight1)) + (dtObj.Normal * ((dtObj.Connections[1].Depth / 2) + dtObj.Dims.OffsetTop1));
            boxPt = start + (dir.Negate() * (dtObj.Connections[1].Width + dtObj.Dims.OffsetLeft1 + dtObj.Dims.OffsetRight1));
         }
         else
         {
            dir = dtObj.Normal.Negate();
            start = start + (dir * ((dtObj.Connections[1].Depth / 2) + dtObj.Dims.OffsetBottom1)) + (((dtObj.Direction.RotateBy(-Math.PI / 2, dtObj.Normal)) * ((dtObj.Connections[1].Width / 2) + dtObj.Dims.OffsetRight1)));
            boxPt = start + (dir.Negate() * (dtObj.Connections[1].Depth + dtObj.Dims.OffsetBottom1 + dtObj.Dims.OffsetTop1));
         }

         double distance = start.DistanceTo(boxPt);
         int size = (units == "METRIC") ? 25 : 1;

         if (distance > 0)
         {
            if (faceLoc.Equals(Point3d.Origin))
            {
               double counter = (distance % 2 == 0) ? 0.5 : 0;
               while (counter < distance)
               {
                  Point3d pt1, pt2;
                  pt1 = start + (dir.Negate() * counter);
                  pt2 = start + (dir.Negate() * (counter + size)) + (dtObj.Direction * (size * 2));
                  var hat = new Line(pt1, pt2);
                  hat.LayerId = dtObj.LayerId;
                  // btr must be open for write. Each line is appended to it, then registered with
                  // trans, so it is kept or dropped when the caller commits or aborts.
                  btr.AppendEntity(hat);
                  trans.AddNewlyCreatedDBObject(hat,true);
                  counter += (size * 2);
               }
            }
         }
      }
   }
}

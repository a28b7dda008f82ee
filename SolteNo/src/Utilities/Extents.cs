/*
 * Reads an entity's height range from its bounding box: the top is the larger Z of the two
 * corners, the bottom the smaller, and the center halfway. Bounds is nullable, so .Value throws
 * for an entity with no bounds.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;

namespace SolteNo.Utilities
{
    public static class Extents
    {
        public static double GetTopElevation(Entity ent)
        {
            Extents3d e = ent.Bounds.Value;

            return Math.Max(e.MaxPoint.Z, e.MinPoint.Z);
            
        }

        public static double GetBottomElevation(Entity ent)
        {
            Extents3d e = ent.Bounds.Value;

            return Math.Min(e.MaxPoint.Z, e.MinPoint.Z);

        }

        public static double GetCenterElevation(Entity ent)
        {
            Extents3d e = ent.Bounds.Value;

            double Top = Math.Max(e.MaxPoint.Z, e.MinPoint.Z);
            double Bot = Math.Min(e.MaxPoint.Z, e.MinPoint.Z);

            // Bottom 2 and top 10 give 2 + 8/2 = 6.
            return Bot + ((Top - Bot) / 2);

        }

    }
}

/*
 * Builds a flat oval, two half circles joined by straight sides, as a Region. A circle whose
 * diameter is the smaller of Width and Height is made with Direction as its normal and split
 * across the Normal axis into two arcs. The arcs are moved apart, each by half the size
 * difference, along the in-plane axis perpendicular to both, and lines join their ends. The curves
 * go to Region.CreateFromCurves, the temporary curves and collections are disposed, and the caller
 * owns the returned region.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;

using SolteNo.CoreClasses;
using SolteNo.Enumerations;
using System.Windows.Forms;

namespace SolteNo.Utilities
{
    public static class Drawing
    {
        public static Region GetOvalRegion(Point3d Location, Vector3d Direction, Vector3d Normal, double Width, double Height)
        {
            Point3d Ctr = Location;
            Vector3d FaceNorm = Normal;
            Vector3d v3d = Direction;

            double tHeight = Height;
            double tWidth = Width;

            Circle thisCir;
            Point3d SplitPt1, SplitPt2;

            // For a taller oval the split axis is turned 90 degrees about Direction, which moves
            // the long axis to the other in-plane direction.
            if (Width < Height) // the Oval is Taller than it is wide
            {
                FaceNorm = FaceNorm.RotateBy(Math.PI / 2, v3d);
                thisCir = new Circle(Location, v3d, (tWidth / 2));

                SplitPt1 = Ctr + (FaceNorm * (tWidth / 2));
                SplitPt2 = Ctr + (FaceNorm.Negate() * (tWidth / 2));
            }
            else  // the Oval is wider than it is tall
            {
                thisCir = new Circle(Location, v3d, (tHeight / 2));

                SplitPt1 = Ctr + (FaceNorm * (tHeight / 2));
                SplitPt2 = Ctr + (FaceNorm.Negate() * (tHeight / 2));
            }

            v3d = v3d.DivideBy(v3d.Length);     // normalize

            Vector3d Midway = v3d.RotateBy(-Math.PI / 2, FaceNorm);
            DBObjectCollection arcCircle = new DBObjectCollection();
            Point3dCollection thisPTs = new Point3dCollection();

            // Find the 2 points on the circle on either side of its center on the plane of the face
            thisPTs.Add(thisCir.GetClosestPointTo(SplitPt1, true));
            thisPTs.Add(thisCir.GetClosestPointTo(SplitPt2, true));
            arcCircle = thisCir.GetSplitCurves(thisPTs);
            Arc iArc = (Arc)arcCircle[0];
            Arc i2Arc = (Arc)arcCircle[1];

            // Xdist is the length of each straight side. Width 10 and Height 4 give a circle of
            // radius 2 and Xdist 6; each arc moves 3 away from the center, so the shape is 10 by
            // 4.
            double Xdist = Math.Max(tWidth, tHeight) - Math.Min(tWidth, tHeight);

            // Offset cicle (arc)
            Matrix3d mtx = Matrix3d.Displacement(Midway * (Xdist / 2));
            iArc.TransformBy(mtx);

            // Offset cicle (arc)
            mtx = Matrix3d.Displacement((Midway * (Xdist / 2)).Negate());
            i2Arc.TransformBy(mtx);

            DBObjectCollection rgDBObjects = new DBObjectCollection();
            // Each line joins the end of one shifted arc to the start of the other, closing the
            // outline.
            Line tLine = new Line(i2Arc.StartPoint, iArc.EndPoint);
            Line tLin2 = new Line(iArc.StartPoint, i2Arc.EndPoint);
            // only add the lines if they are not the same length.
            if (tWidth != tHeight)
            {
                // With equal Width and Height the sides would have zero length, so only the two
                // arcs are passed and the result is a circle.
                rgDBObjects.Add(tLine);
                rgDBObjects.Add(tLin2);
            }

            rgDBObjects.Add(iArc);
            rgDBObjects.Add(i2Arc);

            // Create a region from the region line collection
            DBObjectCollection rgResults = Region.CreateFromCurves(rgDBObjects);

            Region rgRegion = (Region)rgResults[0];

            thisCir.Dispose();
            tLine.Dispose();
            tLin2.Dispose();
            i2Arc.Dispose();
            iArc.Dispose();
            thisPTs.Dispose();
            arcCircle.Dispose();
            rgDBObjects.Dispose();
            return rgRegion;
        }
    }
}

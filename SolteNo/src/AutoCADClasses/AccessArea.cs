/*
 * Models a rectangular access area as an AutoCAD solid. The rectangle starts at Location, runs
 * Length along Direction and Width along AngleLeft, and is extruded by the vector from Location to
 * BottomLocation. CreatePreviewSolid builds only that box. CreateSolid starts from the preview box
 * and imprints rows of lines that run 45 degrees off Direction, spaced a fixed step apart.
 * GetCenterPoint returns the middle of the rectangle on the same side that the solids use.
 */
using System;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace SolteNo.AutoCADClasses
{    
    public class AccessArea
    {
        /// <summary>
        /// Extent measured along AngleLeft.
        /// </summary>
        public double Width { get; set; }
        /// <summary>
        /// Extent measured along Direction; both extents are multiplied by the vectors as given, so
        /// a non-unit Direction or AngleLeft scales the rectangle.
        /// </summary>
        public double Length { get; set; }
        public Point3d Location { get; set; }
        /// <summary>
        /// Only its offset from Location is used, as the extrusion vector, and CreateSolid compares
        /// its Z with Location's.
        /// </summary>
        public Point3d BottomLocation { get; set; }
        public Vector3d Direction { get; set; }
        public Vector3d AngleLeft { get; set; }

        /// <summary>
        /// Defaults give a 12 by 12 square at the origin, along X and Y; BottomLocation stays at
        /// the origin, so the preview gets the minimal extrusion.
        /// </summary>
        public AccessArea()
        {
            Width = 12;
            Length = 12;
            Location = new Point3d();
            Direction = Vector3d.XAxis;
            AngleLeft = Vector3d.YAxis;
        }

        /// <summary>
        /// With the defaults this gives (0,0,0) + 6·X + 6·Y = (6,6,0).
        /// </summary>
        public virtual Point3d GetCenterPoint()
        {
            Point3d returnValue;

            // The centre is offset along AngleLeft, on the same side as the preview rectangle,
            // which is built along +AngleLeft.
            returnValue = Location + (Length / 2 * Direction) + (AngleLeft * (Width / 2));

            return returnValue;
        }

        public virtual Solid3d CreatePreviewSolid()
        {
            Solid3d returnValue = new Solid3d();

            Point3dCollection pColl = new Point3dCollection();

            // Corners in order: start, far end along Direction, far end offset by Width, then back
            // beside the start, so the closed polyline does not cross itself.
            pColl.Add(Location);
            pColl.Add(Location + Direction * Length);
            pColl.Add(Location + Direction * Length + AngleLeft * Width);
            pColl.Add(Location + AngleLeft * Width);

            Vector3d zVector = this.Location.GetVectorTo(this.BottomLocation);
            // Only Z is tested, so a purely horizontal offset is also replaced by a 0.001 upward
            // extrusion to keep the solid from being flat.
            if (zVector.Z == 0)
            {
                zVector = Vector3d.ZAxis * 0.001;
            }

            // The polyline is a temporary profile that is never added to a database, and it is
            // disposed once the extrusion is done.
            using (Polyline3d pLine = new Polyline3d(Autodesk.AutoCAD.DatabaseServices.Poly3dType.SimplePoly, pColl, true))
            {
                try
                {
                    // If extrusion throws, the empty Solid3d created above is returned.
                    returnValue.CreateExtrudedSolid(pLine, zVector, new SweepOptions());
                }
                catch (System.Exception)
                {
                    //do nothing
                }
            }

            return returnValue;
        }

        public virtual Solid3d CreateSolid()
        {
            Solid3d returnValue = CreatePreviewSolid();

            try
            {
                // Walks start at the far end of the Direction edge.
                Point3d position = this.Location + this.Direction * this.Length;
                Vector3d vX = this.Direction;
                Vector3d vY = this.AngleLeft;
                // When BottomLocation is above Location, the side plane and second walk flip to
                // the negative AngleLeft side.
                if (this.BottomLocation.Z > this.Location.Z)
                {
                    vY = this.AngleLeft.Negate();
                }

                double length = this.Length;
                double width = this.Width;

                // plane is the end face, perpendicular to Direction; plane2 is the side face,
                // perpendicular to vY at Width from the edge.
                Plane plane = new Plane(position, vX);
                Plane plane2 = new Plane(position + vY * width, vY);

                // Imprinted lines run along Direction rotated minus 45 degrees about world Z.
                Vector3d rotatedX = vX.RotateBy(-(Math.PI / 4), Vector3d.ZAxis);
                // Step = 4·sin(45°)·2 ≈ 5.657 drawing units; for metric drawings it is multiplied
                // by 25.4 to about 143.7.
                double increment = 4 * (Math.Sin(Math.PI / 4) * 2);
                if (Utilities.Units.IsDrawingMetric)
                {
                    increment *= 25.4;
                }

                double comparison = increment;

                position = position + (vX.Negate() * increment);

                // For a length of 12 in an imperial drawing, the steps at 5.657 and 11.314 are
                // imprinted, and the loop stops at 16.97.
                for (; comparison < length; comparison += increment, position = position + (vX.Negate() * increment))
                {
                    // Each line runs along rotatedX from the walk point to whichever face plane is
                    // nearer.
                    if (plane.DistanceTo(position) < plane2.DistanceTo(position))
                    {
                        // create pline
                        using (Line pline = new Line(position, position.Project(plane, rotatedX)))
                        {
                            try
                            {
                                // A failed imprint skips only that line, and the walk continues.
                                returnValue.ImprintEntity(pline);
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception ex)
                            {

                            }
                        }
                    }
                    else
                    {
                        using (Line pline = new Line(position, position.Project(plane2, rotatedX)))
                        {
                            try
                            {
                                returnValue.ImprintEntity(pline);
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception ex)
                            {
                                continue;
                            }
                        }
                    }
                }

                //Part 2
                Plane plane3 = new Plane(position + vX.Negate() * length, vX);

                position = position.Project(plane3, rotatedX);

                comparison = increment;

                // This walk steps along vY and, unlike the first, includes a step equal to the
                // width.
                for (; comparison <= width; comparison += increment, position = position + (vY * increment))
                {
                    if (plane.DistanceTo(position) < plane2.DistanceTo(position))
                    {
                        // create pline
                        using (Line pline = new Line(position, position.Project(plane, rotatedX)))
                        {
                            try
                            {
                                returnValue.ImprintEntity(pline);
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception ex)
                            {
                                continue;
                            }
                        }
                    }
                    else
                    {
                        using (Line pline = new Line(position, position.Project(plane2, rotatedX)))
                        {
                            try
                            {
                                returnValue.ImprintEntity(pline);
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception ex)
                            {                               
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any other failure is written to the console, and the solid built so far is still
                // returned.
                Console.WriteLine(ex);
            }

            return returnValue;
        }
    }
}

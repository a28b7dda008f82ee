using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;

namespace SolteNo.StructureKit.Parts
{
    /// <summary>
    ///   A structure part that contains two bracketed ends, a short one and a long one.
    ///   It's used to make braced ends of an armBrace or a ceilingBrace by being added and changed to build said parts.
    /// </summary>
    public class BracePart : Part3d
    {
        /// <summary>
        ///   The length of the outer bracket, from its centerpoint
        /// </summary>
        public double OuterBracketLength
        {
            get
            {
                return Dims["Secondary Length"];
            }
            set
            {
                Dims["Secondary Length"] = value;
            }
        }

        /// <summary>
        ///   The length of the inner bracket, from its centerpoint
        /// </summary>
        public double FixedBracketLength
        {
            get
            {
                return Dims["Anchor Length"];
            }
            set
            {
                Dims["Anchor Length"] = value;
            }
        }

        /// <summary>
        ///   The angle that the outer bracket is at, with 0 being perpendicular, or at zero degrees, in relation to the
        ///   inner bracket, and 90° being parallel.
        /// </summary>
        public double Angle
        {
            get
            {
                return Dims["Angle"];
            }
            set
            {
                Dims["Angle"] = value;
            }
        }

        public BracePart()
        {
            Thickness = 0.125;
            Width = 1.375;
            Dims.Add("Secondary Length", 3.375);
            Dims.Add("Anchor Length", 2d);
            Dims.Add("Angle", 0.7854);
        }

        /// <summary>
        /// Returns the fixed bracket's midpoint, or with endOfBracket set, the tip of the outer
        /// bracket tilted by Angle about the axis perpendicular to Normal and Direction.
        /// </summary>
        public Point3d GetAttachmentPoint(bool endOfBracket)
        {
            // Dimensions are stored in inches and are converted to drawing units before use.
            double thickness = Part3d.ConvertDim(Thickness);
            double width = Part3d.ConvertDim(Width);
            double outerLength =
              Part3d.ConvertDim(OuterBracketLength);
            double innerLength =
              Part3d.ConvertDim(FixedBracketLength);

            // Size must be set before the point is computed, even though it does not enter the
            // geometry.
            if (string.IsNullOrEmpty(Size))
                throw new Exception("Size not defined in part.");

            if (endOfBracket)
            {
                //calculates the end of the bracket point, inner end of bracket is far end
                Vector3d perpendicular = Normal.RotateBy(-(Math.PI / 2), Direction);
                // Angle is in radians here, so 0 keeps the outer bracket along Direction.
                Vector3d angledDirection = Direction.RotateBy(Angle, perpendicular);
                angledDirection = angledDirection.DivideBy(angledDirection.Length);

                //inner starts from the middle of the mounted side, so it goes that distance away from the location to get a start point
                //outer goes through the middle of the bend at the inner point and extends to the angled direction at it's length - half of the inner width
                return this.Location + Direction * (innerLength / 2) + angledDirection * outerLength;

            }

            return Location + (Direction * (innerLength / 2));
        }
    }
}

/*
 * Lays out seismic brace arms for a hanger. Callers assign Angle in degrees, AnchorPart,
 * SuspensionPart (cloned for every arm) and Configuration, then call CreateBraceAssmebly. It binds
 * the hanger, validates, may append an extra lower member copied from the first lower, and builds
 * the arms. For each side that Configuration selects, GetBraceArmPoints returns an attach point on
 * a hanger arm and an end point reached by a diagonal at Angle up to the target elevation. A
 * BraceArm built from those points is added to the hanger's BraceAssemblies.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SolteNo.Enumerations;
using SolteNo.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolteNo.StructureKit.Parts
{    
    public class SeismicBrace
    {
        Hanger parentHanger = null;

        BraceOrientation orientation = BraceOrientation.Invalid;
        public BraceOrientation Orientation
        {
            get { return orientation; }
            set { orientation = value; }
        }
        BraceConfiguration configuration = BraceConfiguration.Invalid;

        public BraceConfiguration Configuration
        {
            get { return configuration; }
            set { configuration = value; }
        }

        bool? attachArmsToBrace = false;
        public bool? AttachArmsToBrace
        {
            get { return attachArmsToBrace; }
            set { attachArmsToBrace = value; }
        }

        BracePart anchorPart = null;
        public BracePart AnchorPart
        {
            get { return anchorPart; }
            set { anchorPart = value; }
        }

        Part3d suspensionPart = null;
        public Part3d SuspensionPart
        {
            get { return suspensionPart; }
            set { suspensionPart = value; }
        }
        Part3d additionalBrace = null;
        public Part3d AdditionalBrace
        {
            get { return additionalBrace; }
            set { additionalBrace = value; }
        }

        List<BraceArm> braceArms = null;
        bool disableAdditionalLower = false;
        /// <summary>
        /// Index of the first hanger arm used by every configuration; nothing here changes it from
        /// 0. Two-arm configurations pair it with arm 1.
        /// </summary>
        int armIndex = 0;

        double angle;
        public double Angle
        {
            get { return angle; }
            set { angle = value; }
        }

        /// <summary>
        /// Target height for the brace end, compared with Z coordinates; no constructor sets it, so
        /// it starts at 0.
        /// </summary>
        double elevation;
        public double Elevation
        {
            get { return elevation; }
            set { elevation = value; }
        }

        public bool DisableAdditionalLower
        {
            get { return disableAdditionalLower; }
            set { disableAdditionalLower = value; }
        }

        double ductHeight;
        public double DuctHeight
        {
            get { return ductHeight; }
            set { ductHeight = value; }
        }

        /// <summary>
        /// When true, the arm's own Location.Z replaces Elevation as the target height; false and
        /// null both keep Elevation.
        /// </summary>
        bool? setToArms = null;

        public bool? SetToArms
        {
            get { return setToArms; }
            set { setToArms = value; }
        }

        public SeismicBrace() 
        {
            parentHanger = null;
            orientation = BraceOrientation.Invalid;
            configuration = BraceConfiguration.Invalid;
            anchorPart = null;
            suspensionPart = null;
            attachArmsToBrace = false;
            // NaN marks the angle as unset, so CheckRequirements refuses to build until a caller
            // assigns Angle.
            angle = double.NaN;

            braceArms = new List<BraceArm>();
        }

        public SeismicBrace(BraceOrientation orientation, BraceConfiguration configuration, 
            Hanger hanger, BracePart anchorPart, Part3d braceArmPart)
        {            
            parentHanger = hanger;
            this.orientation = orientation;
            this.configuration = configuration;
            this.anchorPart = anchorPart;
            this.suspensionPart = braceArmPart;
            attachArmsToBrace = false;
            angle = double.NaN;

            braceArms = new List<BraceArm>();
        }

        /// <summary>
        /// Throws before touching the hanger's lists unless Angle and AnchorPart are assigned. The
        /// extra lower is appended before the arms are built: when the hanger had one lower, it
        /// becomes Lowers[1], which GetBraceArmPoints uses when AttachArmsToBrace is true.
        /// </summary>
        public void CreateBraceAssmebly(Hanger hanger)
        {
            parentHanger = hanger;

            if (!CheckRequirements())
            {
                throw new Exception("Required properties of Brace not assigned.");
            }

            if (additionalBrace != null && parentHanger.Lowers.Count <= 2 && parentHanger.Arms.Count > 1)
            {
                AddAdditionalBrace();
            }

            CreateBraceArmElements();
        }

        private bool CheckRequirements()
        {            
            if (double.IsNaN(Angle))
            {
                return false;
            }

            if (AnchorPart == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the first lower's direction, length and extensions onto the additional brace and
        /// reverses its Normal. It places the brace DuctHeight along the first lower's Normal. The
        /// first lower is read through an ExtendablePart cast.
        /// </summary>
        private void AddAdditionalBrace()
        {
            ExtendablePart additionalBracePart = additionalBrace as ExtendablePart;
            ExtendablePart lowerPart = parentHanger.Lowers[0] as ExtendablePart;

            additionalBracePart.Direction = parentHanger.Lowers[0].Direction;            
            additionalBracePart.Normal = parentHanger.Lowers[0].Normal.Negate();            
            additionalBracePart.Length = lowerPart.Length;
            additionalBracePart.Extension1 = lowerPart.Extension1;
            additionalBracePart.Extension2 = lowerPart.Extension2;
            additionalBracePart.Location = parentHanger.Lowers[0].Location + parentHanger.Lowers[0].Normal * ductHeight;

            parentHanger.Lowers.Add(additionalBracePart);
        }

        private Point3dCollection GetBraceArmPoints(Vector3d braceDirection, int pArmIndex)
        {
            Point3d bracketAttachPoint, bracketEndPoint;
            Point3dCollection points = new Point3dCollection();
            Part3d lowerPart = null;

            if (!parentHanger.Lowers.Any())
            {
                return null;
            }

            // false picks Lowers[0] and true picks Lowers[1] when present, else Lowers[0]; a null value converts to 0.
            lowerPart = parentHanger.Lowers[Math.Min(Convert.ToInt32(attachArmsToBrace), parentHanger.Lowers.Count - 1)];

            bracketAttachPoint = parentHanger.Arms[pArmIndex].Location;

            bracketEndPoint = parentHanger.Arms[pArmIndex].Location +
                parentHanger.Arms[pArmIndex].Direction * parentHanger.Arms[pArmIndex].Length;

            if (lowerPart != null)
            {
                // The attach height comes from the chosen lower, except on single-arm hangers,
                // where the arm's far-end Z is used instead.
                double z = lowerPart.Location.Z;

                if (parentHanger.Arms.Count < 2)
                {
                    z = bracketEndPoint.Z;
                }

                Point3d tempAttachPoint = new Point3d(bracketAttachPoint.X, bracketAttachPoint.Y, z);

                // Angle and Channel lowers raise the attach point along the hanger Normal by their
                // Thickness, and other sections by their Depth; neither value goes through
                // ConvertDim here.
                if (lowerPart is Angle || lowerPart is Channel)
                {
                    tempAttachPoint += parentHanger.Normal * lowerPart.Thickness;
                }
                else
                {
                    tempAttachPoint += parentHanger.Normal * lowerPart.Depth;
                }

                bracketAttachPoint = tempAttachPoint;
            }

            double braceElevation = elevation;

            if (setToArms == true)
            {
                braceElevation = parentHanger.Arms[pArmIndex].Location.Z;
            }

            // horizVec is the brace direction turned a quarter turn about the hanger Normal. It
            // serves as the axis about which diagVec is tilted Angle degrees away from the
            // reversed brace direction.
            Vector3d horizVec = braceDirection.Negate().RotateBy(-(Math.PI / 2), parentHanger.Normal);
            Vector3d diagVec = braceDirection.Negate().RotateBy(angle * (Math.PI / 180.0), horizVec);

            // The end point is built in three steps: half of FixedBracketLength out from the
            // attach point, the diagonal run, then the other half.
            bracketEndPoint = bracketAttachPoint +  braceDirection.Negate() * (anchorPart.FixedBracketLength / 2.0);

            // cos(90° − angle) equals sin(angle), so the slant length is the height gap divided by
            // sin(angle): angle 45 with a gap of 10 gives 10 / 0.7071 ≈ 14.14. The gap is measured
            // from the point after the first half bracket.
            bracketEndPoint += diagVec * ((braceElevation - bracketEndPoint.Z) / Math.Cos((90.0 - angle) * (Math.PI / 180.0)));

            bracketEndPoint += braceDirection.Negate() * (anchorPart.FixedBracketLength / 2.0);

            points.Add(bracketAttachPoint);
            points.Add(bracketEndPoint);

            return points;
        }

        private void CreateBraceArmElements()
        {            
            Vector3d horizDirection, vertDirection;
            Point3dCollection points1 = null, points2 = null;

            if (parentHanger.Lowers.Count > 0)
            {
                // Directions come from the first lower when one exists, otherwise from the first
                // arm. vertDirection is that direction turned a quarter turn about the hanger
                // Normal, not the Normal itself.
                horizDirection = parentHanger.Lowers[0].Direction;
                vertDirection = horizDirection.RotateBy(-(Math.PI / 2), parentHanger.Normal);
            }
            else
            {
                horizDirection = parentHanger.Arms[0].Direction;
                vertDirection = horizDirection.RotateBy(-(Math.PI / 2), parentHanger.Normal);
            }            

            // Isolated and Interior/Exterior cases brace along ±horizDirection, and Front/Back
            // cases along ±vertDirection. Two-arm cases read Arms[1], so the hanger needs at least
            // two arms. Any other value, including Invalid, leaves both point sets null and adds
            // nothing.
            switch (configuration)
            {
                case BraceConfiguration.OneArmIsolated:
                    points1 = GetBraceArmPoints(horizDirection, armIndex);
                    break;
                case BraceConfiguration.OneArmInteriorExterior:
                    points1 = GetBraceArmPoints(horizDirection, armIndex);
                    points2 = GetBraceArmPoints(horizDirection.Negate(), armIndex);
                    break;
                case BraceConfiguration.TwoArmExterior:
                    points1 = GetBraceArmPoints(horizDirection, armIndex);
                    points2 = GetBraceArmPoints(horizDirection.Negate(), 1);
                    break;
                case BraceConfiguration.TwoArmInterior:
                    points1 = GetBraceArmPoints(horizDirection.Negate(), armIndex);
                    points2 = GetBraceArmPoints(horizDirection, 1);
                    break;
                case BraceConfiguration.OneArmFrontBack:
                    points1 = GetBraceArmPoints(vertDirection.Negate(), armIndex);
                    points2 = GetBraceArmPoints(vertDirection, armIndex);
                    break;
                case BraceConfiguration.TwoArmFront:
                    points1 = GetBraceArmPoints(vertDirection.Negate(), armIndex);
                    points2 = GetBraceArmPoints(vertDirection.Negate(), 1);
                    break;
                case BraceConfiguration.TwoArmBack:
                    points1 = GetBraceArmPoints(vertDirection, armIndex);
                    points2 = GetBraceArmPoints(vertDirection, 1);
                    break;
                case BraceConfiguration.TwoArmFrontBack:
                    points1 = GetBraceArmPoints(vertDirection, armIndex);
                    points2 = GetBraceArmPoints(vertDirection.Negate(), 1);
                    break;                
            }

            // GetBraceArmPoints returns null when there are no lowers, so such a hanger gets no
            // arms. Each BraceArm receives its own clones of the anchor and suspension parts, with
            // the end point passed before the attach point.
            if (points1 != null)
            {
                parentHanger.BraceAssemblies.Add(new BraceArm(anchorPart.Clone() as BracePart,
                suspensionPart.Clone(), 
                points1[1], points1[0], angle));
            }

            if (points2 != null)
            {
                parentHanger.BraceAssemblies.Add(new BraceArm(anchorPart.Clone() as BracePart,
                suspensionPart.Clone(),
                points2[1], points2[0], angle));
            }
        }        
    }
}

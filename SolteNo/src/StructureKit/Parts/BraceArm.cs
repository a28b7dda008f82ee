/*
 * Builds a braced hanger from two BracePart brackets, one at a ceiling anchor and one at an arm
 * point, joined by a suspension part stretched between their attachment points. The constructor
 * and UpdateCeilingPoint both lead into UpdateBraceAssembly. It turns both braces along the
 * horizontal anchor-to-arm direction, places and sizes the suspension part, and sets this part's
 * own Location and Direction. CreateSolid and CreateSolidPreview both unite the preview solids of
 * the three sub-parts into one Solid3d.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using SolteNo.StructureKit;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace SolteNo.StructureKit.Parts
{
    /// <summary>
    /// A Suspended Part that uses two brace parts to attach to a corner as a connection
    /// </summary>
    public class BraceArm : Part3d
    {
        private Point3d anchorPoint;
        private Point3d armPoint;
        /// <summary>
        /// Bracket at the anchor point; the arm brace mirrors it, with a negated direction and
        /// normal.
        /// </summary>
        private BracePart ceilingBrace;
        private BracePart armBrace;
        /// <summary>
        /// UpdateBraceAssembly overwrites its Location, Direction and Length so that it spans the
        /// two braces' attachment points.
        /// </summary>
        private Part3d suspensionPart;
        /// <summary>
        /// The constructor takes this in degrees. UpdateBraceAssembly(false) converts it in place
        /// to radians, and UpdateBraceAssembly(true) recomputes it in radians from the two points.
        /// </summary>
        private double angle;

        public Point3d AttachmentPoint
        {
            get { return anchorPoint; }
            set { anchorPoint = value; }
        }

        public Point3d ArmPoint
        {
            get { return armPoint; }
        }

        public BracePart CeilingBrace { get
            {
                return ceilingBrace;
            }set
            {
                ceilingBrace = value;
            } }

        public BracePart HangerBrace { get
            {
                return armBrace;
            }
            set
            {
                armBrace = value;
            } }

        public Part3d SuspensionPart { get
            {
                return suspensionPart;
            }set
            {
                suspensionPart = value;
            } }

        public double Angle { get
            {
                return angle;
            }
            set
            {
                angle = value;
            } }

        public BraceArm()
        {

        }

        /// <summary>
        /// All fields are set before UpdateBraceAssembly(false) runs, because the brace geometry
        /// needs both points and the angle. The arm brace comes from bracePart.Clone() cast with
        /// as, so it is null if Clone returns another type.
        /// </summary>
        public BraceArm(BracePart bracePart, Part3d suspensionPart, Point3d ceilingPoint, Point3d armPoint, double angle)
        {
            this.ceilingBrace = bracePart;
            this.armBrace = bracePart.Clone() as BracePart;
            this.suspensionPart = suspensionPart;
            this.anchorPoint = ceilingPoint;
            this.armPoint = armPoint;
            this.angle = angle;
            UpdateBraceAssembly(false);

        }

        public void UpdateCeilingPoint(Point3d point)
        {
            this.anchorPoint = point;

            // Reads the arm brace's current location as the arm point, so only the anchor end
            // moves while the arm end stays where it was.
            this.armPoint = armBrace.Location;

            UpdateBraceAssembly(true);
        }


        public void UpdateBraceAssembly(bool updatingFromJig)
        {
            try
            {
                // Needs the anchor and arm to differ in X or Y, because the flattened vector is
                // divided by its own length.
                Vector3d direction = anchorPoint.GetVectorTo(armPoint);

                //Normalize direction, so direction.Z = 0
                Vector3d normalizedDirection = new Vector3d(direction.X, direction.Y, 0.0);
                normalizedDirection = normalizedDirection.DivideBy(normalizedDirection.Length);
                direction = direction.DivideBy(direction.Length);

                Point3d ceilingYardPoint;
                Point3d armYardPoint;
                if (updatingFromJig)
                {
                    ceilingYardPoint = anchorPoint + normalizedDirection * ceilingBrace.FixedBracketLength / 2;
                    armYardPoint = armPoint + normalizedDirection.Negate() * armBrace.FixedBracketLength / 2;
                    // This is the angle from the Z axis minus 90 degrees, in radians. A level arm
                    // gives 0, and an arm dropping at 45 degrees (135 degrees from Z) gives π/4.
                    this.angle = direction.GetAngleTo(Vector3d.ZAxis) - (Math.PI / 2);
                }
                else
                {
                    // Treats the stored value as degrees, so 45 becomes about 0.7854, the same as
                    // BracePart's default Angle.
                    this.angle = angle * (Math.PI / 180);
                    ceilingYardPoint = anchorPoint;
                    armYardPoint = armPoint;
                }

                // The braces face each other in the horizontal plane. The arm brace gets the
                // reversed direction and a downward normal, so its bracket bends the other way.
                ceilingBrace.Direction = normalizedDirection;
                ceilingBrace.Location = AttachmentPoint;
                ceilingBrace.Angle = angle;
                ceilingBrace.Normal = Vector3d.ZAxis;

                armBrace.Direction = normalizedDirection.Negate();
                armBrace.Location = armPoint;
                armBrace.Angle = angle;
                armBrace.Normal = Vector3d.ZAxis.Negate();

                // A Wire hangs from each bracket's outer end. Any other suspension part starts
                // half the fixed bracket length in from each brace's location.
                Point3d anchor2 = ceilingBrace.GetAttachmentPoint(AttachToBraceEnd());
                Point3d arm2 = armBrace.GetAttachmentPoint(AttachToBraceEnd());

                // The suspension part runs from the ceiling attachment to the arm attachment, so
                // its length is the distance between them.
                suspensionPart.Location = anchor2;
                suspensionPart.Direction = anchor2.GetVectorTo(arm2).GetNormal();
                suspensionPart.Length = anchor2.GetVectorTo(arm2).Length;

                // The assembly is placed by the anchor and the horizontal direction, so moving the
                // anchor moves the whole part.
                Location = AttachmentPoint;
                Direction = normalizedDirection;
            }
            catch (Exception ex)
            {
                // Writes to the console and rethrows, so callers still get the exception.
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Unites the arm brace and suspension previews into the ceiling brace's preview solid. All
        /// three sub-parts must be set before this call.
        /// </summary>
        public override Solid3d CreateSolidPreview()
        {
            Solid3d solid = ceilingBrace.CreateSolidPreview();

            solid.BooleanOperation(BooleanOperationType.BoolUnite, armBrace.CreateSolidPreview());
            solid.BooleanOperation(BooleanOperationType.BoolUnite, suspensionPart.CreateSolidPreview());

            return solid;
        }

        public override Solid3d CreateSolid()
        {
            Solid3d solid = ceilingBrace.CreateSolidPreview();

            solid.BooleanOperation(BooleanOperationType.BoolUnite, armBrace.CreateSolidPreview());
            solid.BooleanOperation(BooleanOperationType.BoolUnite, suspensionPart.CreateSolidPreview());

            return solid;
        }

        private bool AttachToBraceEnd()
        {
            if (suspensionPart is Wire)
                return true;

            return false;
        }
    }
}

/*
 * Groups a hanger's arms, lower members, upper members and brace assemblies, each in its own list
 * of Part3d, and treats them as one part. Moving, cloning and solid creation walk the four lists
 * in the same order and hand each child to its own Location, Clone, CreateSolid or
 * CreateSolidPreview. RecalculateLowersFromArms resizes and places the lower members from the
 * first two arms. GetAttachedDtObject uses the first lower member to pick the nearest eligible
 * DtObject from a list the caller passes in. Brace entries must be BraceArm instances wherever the
 * code casts them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SolteNo.Utilities;
using SolteNo.SyroDexClasses;

namespace SolteNo.StructureKit.Parts
{
    public class Hanger : Part3d
    {
        private List<Part3d> arms;
        private List<Part3d> lowers;
        private List<Part3d> uppers;
        private List<Part3d> braceAssemblies;
        private String ductSize;
        private String objectType;

        /// <summary>
        /// All four lists start empty, so the loops below run zero times and Location reports the
        /// origin until arms are added.
        /// </summary>
        public Hanger()
            : base()
        {
            this.Arms = new List<Part3d>();
            this.Lowers = new List<Part3d>();
            this.Uppers = new List<Part3d>();
            this.braceAssemblies = new List<Part3d>();
        }

        /// <summary>
        /// Ignores any location the base class stores: it reports the first arm's location, or a
        /// default Point3d, the origin, when there are no arms.
        /// </summary>
        public override Point3d Location
        {
            get
            {
                if ((this.Arms).Count > 0)
                {
                    return this.Arms[0].Location;
                }
                else
                {
                    return new Point3d();
                }
            }
        }

        public List<Part3d> Arms
        {
            get
            {
                return arms;
            }
            set
            {
                arms = value;
            }
        }

        public List<Part3d> Lowers
        {
            get
            {
                return lowers;
            }
            set
            {
                lowers = value;
            }
        }

        public List<Part3d> Uppers
        {
            get
            {
                return uppers;
            }
            set
            {
                uppers = value;
            }
        }

        public List<Part3d> BraceAssemblies
        {
            get
            {
                return braceAssemblies;
            }
            set
            {
                braceAssemblies = value;
            }
        }

        public String DuctSize
        {
            get
            {
                return ductSize;
            }
            set
            {
                ductSize = value;
            }
        }

        public String ObjectType
        {
            get
            {
                return objectType;
            }
            set
            {
                objectType = value;
            }
        }

        /// <summary>
        /// Braces are moved here along with the arms, lowers and uppers.
        /// </summary>
        public void TransformLocation(Vector3d moveDir)
        {
            // Each child is shifted by adding the vector to its current Location, so the move is
            // relative and the children keep their layout.
            foreach (Part3d arm in this.Arms)
            {
                arm.Location += moveDir;
            }
            foreach (Part3d lower in this.Lowers)
            {
                lower.Location += moveDir;
            }
            foreach (Part3d upper in this.Uppers)
            {
                upper.Location += moveDir;
            }
            // A brace assembly is drawn from its ceiling brace, hanger brace and suspension part,
            // so each of them moves with it.
            foreach (BraceArm brace in this.BraceAssemblies)
            {
                // The foreach casts each brace entry to BraceArm, so any other Part3d in
                // BraceAssemblies throws InvalidCastException here; AttachmentPoint is a
                // separately stored point and is shifted along with Location.
                brace.Location += moveDir;
                brace.AttachmentPoint += moveDir;
                brace.CeilingBrace.Location += moveDir;
                brace.HangerBrace.Location += moveDir;
                brace.SuspensionPart.Location += moveDir;
            }
        }

        public void RecalculateLowersFromArms()
        {
            // Needs at least two arms; the lower members are laid along the line from the first
            // arm to the second, and any further arms are ignored.
            if (this.Arms.Count >= 2 && this.Arms.Count >= 1)
            {
                Vector3d dirToArm = (this.Arms[0].Location).GetVectorTo(this.Arms[1].Location);
                // Two arms at the same point give no direction, so nothing changes rather than
                // dividing by a zero length.
                if (dirToArm.Length > 0.0)
                {
                    dirToArm = dirToArm.DivideBy(dirToArm.Length);
                    foreach (Part3d lower in this.Lowers)
                    {
                        Double arm0LengthAdj = 0.0;
                        // A rod-type first arm makes each lower member overhang both arms by twice
                        // the rod width, and other arm types give no overhang; only the first
                        // arm's type and width are consulted.
                        if (this.Arms[0] is Rod || this.Arms[0] is RodWithStrut || this.Arms[0] is RodWithAngle)
                        {
                            arm0LengthAdj = this.Arms[0].Width * 2.0;
                        }
                        lower.Direction = dirToArm;
                        // Example: arms 24 apart and a rod width of 0.5 give an overhang of 1.0
                        // and a lower length of 24 + 2 × 1.0 = 26.
                        lower.Length = this.Arms[0].Location.DistanceTo(this.Arms[1].Location) + (arm0LengthAdj * 2);
                        // The lower member takes the first arm's X and Y but keeps its own Z, then
                        // steps back by the overhang, so in the example it runs from 1 before the
                        // first arm to 1 past the second.
                        lower.Location = new Point3d(this.Arms[0].Location.X, this.Arms[0].Location.Y, lower.Location.Z);
                        lower.Location += (lower.Direction.Negate() * arm0LengthAdj);
                    }
                    // Turns the two arm normals to face each other along the lower member.
                    this.Arms[0].Normal = dirToArm;
                    this.Arms[1].Normal = dirToArm.Negate();
                }
            }
        }

        /// <summary>
        /// Unites every child's solid into one new solid, in the order arms, lowers, uppers,
        /// braces; each temporary child solid is disposed right after merging, and the caller owns
        /// the result.
        /// </summary>
        public override Solid3d CreateSolid()
        {
            Solid3d newSolid = new Solid3d();

            foreach (Part3d arm in this.Arms)
            {
                Solid3d solid = arm.CreateSolid();
                newSolid.BooleanOperation(BooleanOperationType.BoolUnite, solid);
                solid.Dispose();
            }

            foreach (Part3d lower in this.Lowers)
            {
                Solid3d solid = lower.CreateSolid();
                newSolid.BooleanOperation(BooleanOperationType.BoolUnite, solid);
                solid.Dispose();
            }

            foreach (Part3d upper in this.Uppers)
            {
                Solid3d solid = upper.CreateSolid();
                newSolid.BooleanOperation(BooleanOperationType.BoolUnite, solid);
                solid.Dispose();
            }

            // Brace assemblies contribute their preview solid even to the full solid, and this
            // loop also casts each entry to BraceArm.
            foreach (BraceArm brace in this.BraceAssemblies)
            {
                Solid3d solid = brace.CreateSolidPreview();
                newSolid.BooleanOperation(BooleanOperationType.BoolUnite, solid);
                solid.Dispose();
            }

            return newSolid;
        }

        /// <summary>
        /// Same union as CreateSolid, but built from every child's preview solid; brace entries are
        /// handled only as Part3d here.
        /// </summary>
        public override Solid3d CreateSolidPreview()
        {
            Solid3d newSolid = new Solid3d();

            foreach (Part3d s in this.Arms)
            {
                Solid3d solid = s.CreateSolidPreview();
                newSolid.BooleanOperation(BooleanOperationType.BoolUnite, solid);
                solid.Dispose();
            }

            foreach (Part3d s in this.Lowers)
            {
                Solid3d solid = s.CreateSolidPreview();
                newSolid.BooleanOperation(BooleanOperationType.BoolUnite, solid);
                solid.Dispose();
            }

            foreach (Part3d s in this.Uppers)
            {
                Solid3d solid = s.CreateSolidPreview();
                newSolid.BooleanOperation(BooleanOperationType.BoolUnite, solid);
                solid.Dispose();
            }

            foreach (Part3d brace in this.BraceAssemblies)
            {
                Solid3d solid = brace.CreateSolidPreview();
                newSolid.BooleanOperation(BooleanOperationType.BoolUnite, solid);
                solid.Dispose();
            }

            return newSolid;
        }

        /// <summary>
        /// base.Clone must return a Hanger or the cast throws; each child is cloned through its own
        /// Clone and appended to the new hanger's lists in the original order.
        /// </summary>
        public override Part3d Clone()
        {
            Hanger newHanger = (Hanger)base.Clone();
            foreach (Part3d s in this.Arms)
            {
                Part3d newS = s.Clone();
                newHanger.Arms.Add(newS);
            }

            foreach (Part3d s in this.Lowers)
            {
                Part3d newS = s.Clone();
                newHanger.Lowers.Add(newS);
            }

            foreach (Part3d s in this.Uppers)
            {
                Part3d newS = s.Clone();
                newHanger.Uppers.Add(newS);
            }

            foreach (Part3d brace in this.BraceAssemblies)
            {
                Part3d newBrace = brace.Clone();
                newHanger.BraceAssemblies.Add(newBrace);
            }
            return newHanger;
        }

        /// <summary>
        /// Returns the DtObject owning the qualifying connection nearest a reference point taken
        /// from the first lower member, or null when the list is empty or no connection qualifies.
        /// </summary>
        public DtObject GetAttachedDtObject(List<DtObject> dtObjs)
        {
            Point3d lowerClosestToLocation = Point3d.Origin;
            Vector3d dirOfLowerClosestToLocation = Vector3d.XAxis;
            // With no lower members, the reference stays at the origin and the X axis is the
            // direction to avoid.
            if (this.Lowers.Count > 0)
            {
                if (this.Lowers[0] is ExtendablePart)
                {
                    // For an extendable lower member, the reference is the midpoint of its Length
                    // dimension along Direction, raised 5 units along its Normal, and the avoided
                    // direction is its own run.
                    lowerClosestToLocation = Lowers[0].Location + (Lowers[0].Dims["Length"] / 2 * Lowers[0].Direction) + (Lowers[0].Normal * 5);
                    dirOfLowerClosestToLocation = Lowers[0].Direction;
                }
                else
                {
                    lowerClosestToLocation = Lowers[0].Location;
                    // For any other lower member, the reference is its location, and the avoided
                    // direction is perpendicular to both its Direction and its Normal.
                    dirOfLowerClosestToLocation = Lowers[0].Direction.CrossProduct(Lowers[0].Normal);
                }
            }
            DtObject dtClosestToLocation = null;
            double shortestDist = double.MaxValue;
            foreach (DtObject dtObj in dtObjs)
            {
                for (int i = 1; i < dtObj.Connections.Count; i++)
                {
                    // Connection 0 is skipped. A later connection counts only if it is not
                    // parallel, within a 0.01 tolerance, to the avoided direction or to the Z
                    // axis, and the object's name does not contain FLEX in any letter case.
                    if (!dtObj.Connections[i].Direction.IsParallelTo(dirOfLowerClosestToLocation, new Tolerance(0.01, 0.01)) && !dtObj.Connections[i].Direction.IsParallelTo(Vector3d.ZAxis, new Tolerance(0.01, 0.01)) && !dtObj.ObjectName.ToUpper().Contains("FLEX"))
                    {
                        double dist = dtObj.Connections[i].Location.DistanceTo(lowerClosestToLocation);
                        // Strict less-than keeps the first of equally distant connections; with
                        // connections at 7 and then 3 units, the object owning the 3-unit one is
                        // returned.
                        if (dist < shortestDist)
                        {
                            shortestDist = dist;
                            dtClosestToLocation = dtObj;
                        }
                    }
                }
            }
            return dtClosestToLocation;
        }
    }
}

/*
 * Builds a joist solid by configuring many Angle parts, asking each for its own solid and uniting
 * them into one Solid3d. Two chord angles run the full Length on either side of the centre line,
 * short bearing angles hang below them at both ends, a second pair runs at depth below between end
 * insets of depth, and a web of six small angles per panel is stepped along the span. Angle sizes
 * are handed over in the part's own units while positions come from ConvertDim results. Each piece
 * is disposed after its union.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SolteNo.StructureKit.Parts
{
    /// <summary>
    /// 3d representation of a double legged Joist(DLHJ)
    /// </summary>
    /// <remarks>Contains variables <c>BearingDepth1, Bearingdepth2</c> that represent the depth of the bearing part on the joist.<c>BearingLength1, BearingLength2</c> that represent the length of the bearing part on the joist.<c>Thickness</c> represents the joist material thickness.</remarks>
    public class DLHJoist : Joist
    {
        public DLHJoist()
        {
            this.BearingDepth1 = 5;
            this.BearingDepth2 = 5;
            this.BearingLength1 = 6;
            this.BearingLength2 = 6;
            this.Thickness = .5;
            // With Thickness .5 the width is (2.5 + .5) * 2 = 6, which CreateSolid turns back into
            // a 2.5 leg per angle.
            this.Width = (2.5 + this.Thickness) * 2;
        }

        /// <summary>
        /// Returns a solid of that of a DLHJ 
        /// </summary>
        /// <returns>Solid3d solid of DLHJ defined by length, width, depth</returns>
        public override Solid3d CreateSolid()
        {
            double width = ConvertDim(this.Width);
            // Depth is read as the joist's chord-to-chord height.
            double depth = ConvertDim(this.Depth);
            double thickness = ConvertDim(this.Thickness);
            double b1depth = ConvertDim(this.BearingDepth1);
            double b1length = ConvertDim(this.BearingLength1);

            Solid3d joint = new Solid3d();

            Solid3d angleSolid;

            // Span left between the two vertical end angles, using the converted depth.
            double dist = this.Length - (depth * 2);
            // Each chord angle's leg is half the width less one thickness; it stays unconverted
            // for Angle's own sizes and is converted separately for offsets.
            double angleWidth = this.Width/2 - this.Thickness;
            double scaledAngleWidth = ConvertDim(angleWidth);

            Angle angle;
            // widthVector is Normal turned a quarter turn about Direction, the side-to-side axis
            // that puts paired angles on opposite sides of Location.
            Vector3d widthVector = Normal.RotateBy(-Math.PI / 2, Direction);
            
            //First Angle
            angle = new Angle();
            angle.Width = angleWidth;
            angle.Depth = angleWidth;
            angle.Thickness = this.Thickness;
            // The chord is set off one thickness plus half a converted leg; its Length is the
            // loc-to-other distance and its Direction that vector made unit length, the pattern
            // every angle below repeats.
            Point3d loc = this.Location + widthVector * (thickness + scaledAngleWidth / 2);
            Point3d other = loc + Direction * this.Length;
            angle.Location = loc;
            angle.Normal = this.Normal;
            Vector3d newDir = loc.GetVectorTo(other);
            angle.Length = newDir.Length;
            newDir = newDir.DivideBy(newDir.Length);
            angle.Direction = newDir;
            angleSolid = angle.CreateSolid();
            joint.BooleanOperation(BooleanOperationType.BoolUnite, angleSolid);
            angleSolid.Dispose();

            //Second Angle
            angle = new Angle();
            angle.Width = angleWidth;
            angle.Depth = angleWidth;
            angle.Thickness = this.Thickness;
            // The mirror chord starts at the far end and points back toward Location, so the pair
            // differs in side and in the sign of Direction.
            other = this.Location + widthVector.Negate() * (thickness + scaledAngleWidth / 2);
            loc = other + Direction * this.Length;
            angle.Location = loc;
            angle.Normal = this.Normal;
            newDir = loc.GetVectorTo(other);
            angle.Length = newDir.Length;
            newDir = newDir.DivideBy(newDir.Length);
            angle.Direction = newDir;
            angleSolid = angle.CreateSolid();
            joint.BooleanOperation(BooleanOperationType.BoolUnite, angleSolid);
            angleSolid.Dispose();


            //Bearing1 Angle 1
            Angle bearing = new Angle();
            bearing.Width = angleWidth;
            // The bearing leg is the bearing depth less the chord leg, 5 - 2.5 = 2.5 with
            // defaults, and its Normal is flipped relative to the chords.
            bearing.Depth = this.BearingDepth1 - angleWidth;
            bearing.Thickness = this.Thickness;
            loc = this.Location + widthVector * (thickness + scaledAngleWidth / 2);
            loc += this.Normal.Negate() * b1depth;
            // This bearing drops b1depth below the chord and covers the first b1length, built from
            // its far end back toward Location.
            other = loc + Direction * b1length;
            bearing.Location = other;
            bearing.Normal = this.Normal.Negate();
            newDir = other.GetVectorTo(loc);
            bearing.Length = newDir.Length;
            newDir = newDir.DivideBy(newDir.Length);
            bearing.Direction = newDir;
            angleSolid = bearing.CreateSolid();
            joint.BooleanOperation(BooleanOperationType.BoolUnite, angleSolid);
            angleSolid.Dispose();
            // Moving the same Angle by Length - b1length shifts its start from b1length to Length,
            // so the copy covers the last b1length with the same sizes.
            bearing.Location = bearing.Location + this.Direction * (this.Length - b1length);
            angleSolid = bearing.CreateSolid();
            joint.BooleanOperation(BooleanOperationType.BoolUnite, angleSolid);
            angleSolid.Dispose();
            
            //Bearing1 Angle 2
            bearing = new Angle();
            bearing.Width = angleWidth;
            bearing.Depth = this.BearingDepth1 - angleWidth;
            bearing.Thickness = this.Thickness;
            loc = this.Location + widthVector.Negate() * (thickness + scaledAngleWidth / 2);
            loc += this.Normal.Negate() * b1depth;
            other = loc + Direction * b1length;
            bearing.Location = loc;
            bearing.Normal = this.Normal.Negate();
            newDir = loc.GetVectorTo(other);
            bearing.Length = newDir.Length;
            newDir = newDir.DivideBy(newDir.Length);
            bearing.Direction = newDir;
            angleSolid = bearing.CreateSolid();
            joint.BooleanOperation(BooleanOperationType.BoolUnite, angleSolid);
            angleSolid.Dispose();
            bearing.Location = bearing.Location + this.Direction * (this.Length - b1length);
            angleSolid = bearing.CreateSolid();
            joint.BooleanOperation(BooleanOperationType.BoolUnite, angleSolid);
            angleSolid.Dispose();

            //Vertical angle 1
            Angle v = new Angle();
            v.Width = angleWidth;
            v.Depth = angleWidth;
            v.Thickness = this.Thickness;
            loc = this.Location + widthVector * (thickness + scaledAngleWidth / 2);
            // These angles sit depth below the top and start depth in from Location; with dist =
            // Length - 2*depth they end depth short of the far end.
            loc += this.Normal.Negate() * depth;
            loc += this.Direction * depth;
            other = loc + Direction * dist;
            v.Location = other;
            v.Normal = this.Normal.Negate();
            newDir = other.GetVectorTo(loc);
            v.Length = newDir.Length;
            newDir = newDir.DivideBy(newDir.Length);
            v.Direction = newDir;
            angleSolid = v.CreateSolid();
            joint.BooleanOperation(BooleanOperationType.BoolUnite, angleSolid);
            angleSolid.Dispose();

            //Vertical angle 2
            v = new Angle();
            v.Width = angleWidth;
            v.Depth = angleWidth;
            v.Thickness = this.Thickness;
            loc = this.Location + widthVector.Negate() * (thickness + scaledAngleWidth / 2);
            loc += this.Normal.Negate() * depth;
            loc += this.Direction * depth;
            other = loc + Direction * dist;
            v.Location = loc;
            v.Normal = this.Normal.Negate();
            newDir = loc.GetVectorTo(other);
            v.Length = newDir.Length;
            newDir = newDir.DivideBy(newDir.Length);
            v.Direction = newDir;
            angleSolid = v.CreateSolid();
            joint.BooleanOperation(BooleanOperationType.BoolUnite, angleSolid);
            angleSolid.Dispose();


            //Horizontal Angles
            double length2 = depth - thickness * 2;
            // n counts whole panels of 2*length2 fitting between the bearing lengths, and offset
            // centres them. For Length 120, b1length 6, length2 11: n = floor(108/22) = 4, offset
            // = (120 - 66)/2 = 27, panel points at 27, 49, 71 and 93 = 120 - 27. A non-positive n
            // leaves out the web.
            int n = (int)((this.Length - b1length * 2) / (length2 * 2));
            double offset = (this.Length - (n - 1) * (length2 * 2)) / 2.0;
            Point3d pStart = this.Location;
            pStart = pStart + this.Direction * offset;
            // pStart is the panel point on the centre line, one thickness below the top.
            pStart = pStart + this.Normal.Negate() * thickness;
            // h1 and h2 are the verticals, dropping length2 from pStart at twice the thickness
            // either side of the centre line; web angles get a fixed 2 by 2 size and no Thickness
            // here.
            Angle h1 = new Angle();
            loc = pStart + widthVector * (thickness * 2);
            other = loc + this.Normal.Negate() * length2;
            h1.Width = 2;
            h1.Depth = 2;
            h1.Location = loc;
            h1.Normal = widthVector.Negate();
            newDir = loc.GetVectorTo(other);
            h1.Length = newDir.Length;
            newDir = newDir.DivideBy(newDir.Length);
            h1.Direction = newDir;

            Angle h2 = new Angle();
            loc = pStart + widthVector.Negate() * (thickness * 2);
            other = loc + this.Normal.Negate() * length2;
            h2.Width = 2;
            h2.Depth = 2;
            h2.Location = other;
            h2.Normal = widthVector;
            newDir = other.GetVectorTo(loc);
            h2.Length = newDir.Length;
            newDir = newDir.DivideBy(newDir.Length);
            h2.Direction = newDir;

            // h3 and h4 are diagonals from the bottom at pStart up to the top one length2 back
            // along Direction.
            Angle h3 = new Angle();
            loc = pStart + this.Direction.Negate() * length2;
            loc = loc + widthVector * (thickness * 2);
            other = loc + this.Normal.Negate() * length2;
            other = other + this.Direction * length2;
            h3.Width = 2;
            h3.Depth = 2;
            h3.Location = other;
            h3.Normal = widthVector.Negate();
            newDir = other.GetVectorTo(loc);
            h3.Length = newDir.Length;
            newDir = newDir.DivideBy(newDir.Length);
            h3.Direction = newDir;

            Angle h4 = new Angle();
            loc = pStart + this.Direction.Negate() * length2;
            loc = loc + widthVector.Negate() * (thickness * 2);
            other = loc + this.Normal.Negate() * length2;
            other = other + this.Direction * length2;
            h4.Width = 2;
            h4.Depth = 2;
            h4.Location = loc;
            h4.Normal = widthVector;
            newDir = loc.GetVectorTo(other);
            h4.Length = newDir.Length;
            newDir = newDir.DivideBy(newDir.Length);
            h4.Direction = newDir;


            // h5 and h6 rise from the bottom at pStart to the top one length2 forward, so each
            // panel point is a vertical flanked by a V of diagonals.
            Angle h5 = new Angle();
            loc = pStart + this.Normal.Negate() * length2;
            loc = loc + widthVector * (thickness * 2);
            other = loc + this.Normal * length2;
            other = other + this.Direction * length2;
            h5.Width = 2;
            h5.Depth = 2;
            h5.Location = other;
            h5.Normal = widthVector.Negate();
            newDir = other.GetVectorTo(loc);
            h5.Length = newDir.Length;
            newDir = newDir.DivideBy(newDir.Length);
            h5.Direction = newDir;


            Angle h6 = new Angle();
            loc = pStart + this.Normal.Negate() * length2;
            loc = loc + widthVector.Negate() * (thickness * 2);
            other = loc + this.Normal * length2;
            other = other + this.Direction * length2;
            h6.Width = 2;
            h6.Depth = 2;
            h6.Location = loc;
            h6.Normal = widthVector;
            newDir = loc.GetVectorTo(other);
            h6.Length = newDir.Length;
            newDir = newDir.DivideBy(newDir.Length);
            h6.Direction = newDir;

            //Build /add all parts
            for (int i = 0; i < n; i++)
            {
                // Each pass builds, unites and disposes the six web solids, then moves all six
                // Angles one panel (2*length2) along Direction; only their Locations change
                // between passes.
                angleSolid = h1.CreateSolid();
                joint.BooleanOperation(BooleanOperationType.BoolUnite, angleSolid);
                angleSolid.Dispose();
                angleSolid = h2.CreateSolid();
                joint.BooleanOperation(BooleanOperationType.BoolUnite, angleSolid);
                angleSolid.Dispose();
                angleSolid = h3.CreateSolid();
                joint.BooleanOperation(BooleanOperationType.BoolUnite, angleSolid);
                angleSolid.Dispose();
                angleSolid = h4.CreateSolid();
                joint.BooleanOperation(BooleanOperationType.BoolUnite, angleSolid);
                angleSolid.Dispose();
                angleSolid = h5.CreateSolid();
                joint.BooleanOperation(BooleanOperationType.BoolUnite, angleSolid);
                angleSolid.Dispose();
                angleSolid = h6.CreateSolid();
                joint.BooleanOperation(BooleanOperationType.BoolUnite, angleSolid);
                angleSolid.Dispose();


                pStart = pStart + Direction * length2 * 2;
                h1.Location += this.Direction * length2 * 2;
                h2.Location += this.Direction * length2 * 2;
                h3.Location += this.Direction * length2 * 2;
                h4.Location += this.Direction * length2 * 2;
                h5.Location += this.Direction * length2 * 2;
                h6.Location += this.Direction * length2 * 2;
            }


            return joint;
        }
    }
}

/*
 * Models an opening as a box or an oval tube running along Direction, with string properties
 * holding a round flag and two label texts. CreateSolid extrudes the profile over Length plus both
 * extensions, while the six plane properties describe the faces of the unextended box.
 * DrawBurnGraphics adds a flat Solid outline of a non-vertical opening to a block table record
 * inside the caller's transaction.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using SolteNo.SyroDexClasses;
using Autodesk.AutoCAD.Geometry;
using SolteNo.Utilities;

namespace SolteNo.StructureKit.Parts
{
    public class HoleOpening : ExtendablePart
    {
        /// <summary>
        /// The round flag is stored as the string T or F in Props, next to the two label texts.
        /// </summary>
        public HoleOpening()
            : base()
        {
            this.Props.Add("IsRound", "F");
            this.Props.Add("SlabText", "IN SLAB");
            this.Props.Add("WallText", "IN WALL");
        }

        public String SlabText
        {
            get
            {
                return this.Props["SlabText"];
            }
            set
            {
                this.Props["SlabText"] = value;
            }
        }

        public String WallText
        {
            get
            {
                return this.Props["WallText"];
            }
            set
            {
                this.Props["WallText"] = value;
            }
        }

        public bool IsRound
        {
            get
            {
                // Only an exact T reads as round; any other stored value, including a lower-case
                // t, reads as rectangular.
                if (this.Props["IsRound"] == "T")
                    return true;
                return false;
            }
            set
            {
                if (value == true)
                    this.Props["IsRound"] = "T";
                else
                    this.Props["IsRound"] = "F";
            }
        }

        public override Point3d TopLocation
        {
            get
            {
                // A vertical opening's top is the far end of its run along Direction; otherwise it
                // is the middle of the run raised half the depth along Normal, with BottomLocation
                // mirroring it below.
                if (this.IsVertical)
                {
                    return (this.Location + (this.Direction * this.Length));
                }
                else
                {
                    return (this.Location + (this.Direction * this.Length / 2) + (this.Normal * (this.Depth / 2)));
                }
            }
        }

        public override Point3d BottomLocation
        {
            get
            {
                if (this.IsVertical)
                {
                    return this.Location;
                }
                else
                {
                    return (this.Location + (this.Direction * this.Length / 2) + (this.Normal.Negate() * (this.Depth / 2)));
                }
            }
        }

        public override Solid3d CreateSolid()
        {
            Solid3d htSlab = new Solid3d();
            // The solid starts Extension1 behind Location and is Length + Extension1 + Extension2
            // long; for example, Length 10 with extensions 2 and 3 runs from 2 behind Location to
            // 13 ahead, 15 in all.
            Point3d adjustedLocation = this.Location + (this.Direction.Negate() * this.Extension1);
            Double adjustedLength = this.Length + this.Extension1 + this.Extension2;
            if (this.IsRound)
            {
                // A round opening extrudes a Width by Depth oval from Drawing.GetOvalRegion; an
                // exception during extrusion is swallowed and leaves the returned solid empty.
                Region rgn = Drawing.GetOvalRegion(adjustedLocation, this.Direction, this.Normal, this.Width, this.Depth);
                try
                {
                    htSlab.CreateExtrudedSolid(rgn, this.Direction * adjustedLength, new SweepOptions());
                }
                catch (Exception e) { }
                rgn.Dispose();
            }
            else
            {
                Point3dCollection pnt3dCol = new Point3dCollection();
                // A rectangular opening traces a Width by Depth rectangle centred on the run axis,
                // starting at the corner half a width along breadth and half a depth along Normal.
                Vector3d breadth = Normal.RotateBy(-Math.PI / 2.0, Direction);
                Point3d point1 = adjustedLocation + (breadth * (this.Width / 2));
                point1 = point1 + (this.Normal * (this.Depth / 2));
                Point3d point2 = point1 + (breadth.Negate() * this.Width);
                Point3d point3 = point2 + (Normal.Negate() * this.Depth);
                Point3d point4 = point3 + (breadth * this.Width);
                pnt3dCol.Add(point1);
                pnt3dCol.Add(point2);
                pnt3dCol.Add(point3);
                pnt3dCol.Add(point4);

                Polyline3d outerwall = new Polyline3d(Poly3dType.SimplePoly, pnt3dCol, true);
                try
                {
                    htSlab.CreateExtrudedSolid(outerwall, this.Direction * adjustedLength, new SweepOptions());
                }
                catch (Exception e) { }
                pnt3dCol.Dispose();
                outerwall.Dispose();
            }
            return htSlab;
        }

        public override Plane TopPlane
        {
            get
            {
                // The planes pass Length, Depth and Width through ConvertDim, unlike TopLocation,
                // BottomLocation and CreateSolid, and they ignore both extensions, so they bound
                // the unextended opening.
                Double locLength = ConvertDim(this.Length);
                Double locDepth = ConvertDim(this.Depth);
                return new Plane(this.Location + (this.Direction * (locLength / 2)) + (this.Normal * (locDepth / 2)), this.Normal);
            }
        }

        public override Plane BottomPlane
        {
            get
            {
                Double locLength = ConvertDim(this.Length);
                Double locDepth = ConvertDim(this.Depth);
                return new Plane(this.Location + (this.Direction * (locLength / 2)) + (this.Normal.Negate() * (locDepth / 2)), this.Normal.Negate());
            }
        }

        /// <summary>
        /// FrontPlane lies at Location facing back along Direction; BackPlane lies Length ahead,
        /// facing forward.
        /// </summary>
        public override Plane FrontPlane
        {
            get
            {
                Double locDepth = ConvertDim(this.Depth);
                return new Plane(this.Location, this.Direction.Negate());
            }
        }


        public override Plane BackPlane
        {
            get
            {
                Double locLength = ConvertDim(this.Length);
                return new Plane(this.Location + (this.Direction * locLength), this.Direction); 
            }
        }

        /// <summary>
        /// The left and right planes pass through the mid-length point, offset half a width along
        /// breadth and its negation, and each faces outward.
        /// </summary>
        public override Plane LeftPlane
        {
            get
            {
                Double locLength = ConvertDim(this.Length);
                Double locWidth = ConvertDim(this.Width);
                Vector3d breadth = Normal.RotateBy(-Math.PI / 2.0, Direction);
                return new Plane(this.Location + (this.Direction * (locLength / 2)) + (breadth * (locWidth / 2)), breadth);   
            }
        }

        public override Plane RightPlane
        {
            get
            {
                Double locLength = ConvertDim(this.Length);
                Double locWidth = ConvertDim(this.Width);
                Vector3d breadth = Normal.RotateBy(-Math.PI / 2.0, Direction);
                return new Plane(this.Location + (this.Direction * (locLength / 2)) + (breadth.Negate() * (locWidth / 2)), breadth.Negate());
            }
        }


        /// <summary>
        /// Does nothing for vertical openings. For the others, it builds a Width by extended-length
        /// rectangle at the world origin in the XY plane, then maps it onto the opening: X toward
        /// the opposite width edge, Y along Direction, Z kept as world Z.
        /// </summary>
        public void DrawBurnGraphics(BlockTableRecord btr, Transaction trans) 
        {
            if (!this.IsVertical)
            {
                Vector3d visualDepthVector = this.Normal.RotateBy(-Math.PI / 2.0, this.Direction);
                Point3d adjustedLocation = this.Location + (this.Direction.Negate() * this.Extension1);
                Double adjustedLength = this.Length + this.Extension1 + this.Extension2;
                Point3d bp1 = adjustedLocation + (visualDepthVector * (base.Width / 2));
                Point3d bp2 = adjustedLocation + (visualDepthVector.Negate() * (base.Width / 2));
                Point3d bp3 = bp1 + (this.Direction * adjustedLength);
                Point3d bpDepthAddLoc = bp1 + (Normal * (base.Depth / 2));

                Point3d vp1 = new Point3d(0, 0, 0);
                Point3d vp2 = new Point3d(this.Width, 0, 0);
                Point3d vp3 = new Point3d(this.Width, adjustedLength, 0);
                Point3d vp4 = new Point3d(0, adjustedLength, 0);

                // The corners go in as 1, 2, 4, 3 because an AutoCAD Solid joins its third and
                // fourth points crosswise; in 1, 2, 3, 4 order it would draw a bow tie.
                Solid viewSlab = new Solid(vp1, vp2, vp4, vp3);

                Vector3d baseVecX = bp1.GetVectorTo(bp2);
                baseVecX = baseVecX.GetNormal();
                Vector3d baseVecY = bp1.GetVectorTo(bp3);
                baseVecY = baseVecY.GetNormal();

                // Round openings are anchored at the width edge on the axis; rectangular ones sit
                // half a depth higher along Normal.
                Matrix3d align = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, 
                    this.IsRound ? bp1 : bpDepthAddLoc, baseVecX, baseVecY, Vector3d.ZAxis);
                viewSlab.TransformBy(align);
                viewSlab.LayerId = this.LayerID;
                // btr must be open for write; the entity goes onto the opening's layer and is
                // registered with the transaction, which commits it.
                btr.AppendEntity(viewSlab);
                trans.AddNewlyCreatedDBObject(viewSlab, true);
                viewSlab.Dispose();
            }
        }
    }
}

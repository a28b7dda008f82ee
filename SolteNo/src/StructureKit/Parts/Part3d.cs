/*
 * Base part for the structure kit. It keeps text properties and numeric sizes in two name-keyed
 * dictionaries, plus a placement (Location, Direction, Normal) and six per-face label
 * dictionaries. Typed properties such as Length or Size read and write those entries, so the keys
 * added in the constructor must stay present. CreateSolid builds geometry from them, and
 * AddToDatabase puts that solid into the active drawing and records its ObjectId. The plane and
 * bound members describe faces of the part, and ConvertDim turns stored inch values into drawing
 * units.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;

using SolteNo.Utilities;
using SolteNo.CoreClasses;
using SolteNo.CoreInterfaces;



namespace SolteNo.StructureKit.Parts
{
    public class Part3d:ILabel
    {
        /// <summary>
        /// The default placement is at the origin, running along X with Z up. Every Props key
        /// starts empty and each Dims key gets a placeholder size, so every typed getter works on a
        /// new part.
        /// </summary>
        public Part3d()
        {
            this.Location = Point3d.Origin;
            this.Direction = Vector3d.XAxis;
            this.Normal = Vector3d.ZAxis;

            Props = new Dictionary<string, string>();

            Props.Add("SystemName", "");
            Props.Add("Special", "");
            Props.Add("PieceNumber", "");
            Props.Add("DrawDate", "");
            Props.Add("StatusDate", "");
            Props.Add("Status", "");
            Props.Add("Package", "");
            Props.Add("Size", "");
            Props.Add("DuctSize", "");
            Props.Add("Type", "");
            Props.Add("Material", "");
            Props.Add("Version", "");

            Dims = new Dictionary<string, double>();

            Dims.Add("Length", 10.0);
            Dims.Add("Width", 12.0);
            Dims.Add("Depth", 18.0);
            Dims.Add("Thickness", 1.0);
           
            Dims.Add("Object Width", 10.0);//object we attached to
            Dims.Add("Object Depth", 10.0);
            Dims.Add("Object Elevation", 0.0);

            topLabels = new Dictionary<string, SyncLabel>();
            bottomLabels = new Dictionary<string, SyncLabel>();
            leftLabels = new Dictionary<string, SyncLabel>();
            rightLabels = new Dictionary<string, SyncLabel>();
            frontLabels = new Dictionary<string, SyncLabel>();
            backLabels = new Dictionary<string, SyncLabel>();
        }

        private ObjectId objectID;
        private ObjectId layerID;
        private Dictionary<string, string> props;
        private Dictionary<string, double> dims;
        private Point3d location = Point3d.Origin;
        private Vector3d direction;
        private Vector3d normal;
        private Dictionary<string, SyncLabel> topLabels;
        private Dictionary<string, SyncLabel> bottomLabels;
        private Dictionary<string, SyncLabel> leftLabels;
        private Dictionary<string, SyncLabel> rightLabels;
        private Dictionary<string, SyncLabel> frontLabels;
        private Dictionary<string, SyncLabel> backLabels;

        #region Properties
        public ObjectId ObjId { get { return objectID; } set { objectID = value; } }
        public ObjectId LayerID { get { return layerID; } set { layerID = value; } }
        /// <summary>
        /// Assigning a Props or Dims dictionary that lacks a key used below makes the matching
        /// property throw KeyNotFoundException.
        /// </summary>
        public Dictionary<string, string> Props { get { return props; } set { props = value; } }
        public Dictionary<string, double> Dims { get { return dims; } set { dims = value; } }
        public virtual Point3d Location { get { return location; } set { location = value; } }
        public Vector3d Direction { get { return direction; } set { direction = value; } }
        public Vector3d Normal { get { return normal; } set { normal = value; } }
        public double Length { get { return Dims["Length"]; } set { Dims["Length"] = value; } }
        public double Width { get { return Dims["Width"]; } set { Dims["Width"] = value; } }
        public double Depth { get { return Dims["Depth"]; } set { Dims["Depth"] = value; } }
        public double Thickness { get { return Dims["Thickness"]; } set { Dims["Thickness"] = value; } }

        public double ObjectWidth { get { return Dims["Object Width"]; } set { Dims["Object Width"] = value; } }
        public double ObjectDepth { get { return Dims["Object Depth"]; } set { Dims["Object Depth"] = value; } }
        public double ObjectElevation { get { return Dims["Object Elevation"]; } set { Dims["Object Elevation"] = value; } }

        public virtual double MinLength
        {
            get { return 1; }
        }
        public virtual bool IsVertical
        {
            // The part counts as vertical when Direction is parallel to Z within a 0.1 tolerance.
            get { return Direction.IsParallelTo(Vector3d.ZAxis, new Tolerance(0.1, 0.1)); }
        }
        public virtual Point3d TopLocation
        {
            // This is the midpoint along Length, at Location's level.
            get { return Location + Direction * (Length / 2); }
        }
        public virtual Point3d BottomLocation
        {
            get
            {
                // Depth is converted only when Size is non-empty; with the default empty Size it
                // is used as stored. The result is the mid-length point, that depth below
                // Location.
                double depth = Depth;
                if (Size != "")
                {
                    depth = ConvertDim(Depth);
                }
                return Location + Direction * (Length / 2) + Normal.Negate() * depth;
            }
        }

        /// <summary>
        /// The name is looked up by runtime type, so each subclass reports its own.
        /// </summary>
        public string PartName { get { return PartNames.GetNameOf(GetType()); } }

        public string Size
        {
            get { return Props["Size"]; }
            set
            {
                Props["Size"] = value;
            }
        }

        public string DuctSize
        {
            get { return Props["DuctSize"]; }
            set
            {
                Props["DuctSize"] = value;
            }
        }


        public PartStatus Status
        {
            get
            {
                try
                {
                    // Any parse failure, including the default empty string, yields
                    // PartStatus.Undefined.
                    return (PartStatus)Enum.Parse(typeof(PartStatus), Props["Status"]);
                }
                catch
                {
                    return PartStatus.Undefined;
                }
            }
            set
            {
                Props["Status"] = value.ToString();
                // StatusDate is rebuilt on every set from today's short date, " v" with the
                // assembly's major and two-digit minor version (3.5 becomes v3.05), and AutoCAD's
                // loginname system variable.
                Props["StatusDate"] = DateTime.Today.ToShortDateString();
                Props["StatusDate"] += " v" + Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + "." + Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString().PadLeft(2, '0');
                Props["StatusDate"] += " " + Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("loginname").ToString();
            }
        }
        #endregion

        public virtual Solid3d CreateSolid()
        {
            double width = ConvertDim(Width);
            double depth = ConvertDim(Depth);

            Solid3d newPart = new Solid3d();
            Point3dCollection pts = new Point3dCollection();
            // The default solid is a Width by Depth rectangle centred across widdir and hanging
            // below Location along -Normal, extruded Length along Direction.
            Vector3d widdir = Normal.RotateBy(-Math.PI / 2, Direction);
            Point3d pt1 = Location + widdir * (width / 2);
            Point3d pt2 = pt1 + widdir.Negate() * width;
            Point3d pt3 = pt2 + Normal.Negate() * depth;
            Point3d pt4 = pt3 + widdir * width;
            pts.Add(pt1);
            pts.Add(pt2);
            pts.Add(pt3);
            pts.Add(pt4);
            Polyline3d pl = new Polyline3d(Poly3dType.SimplePoly, pts, true);
            newPart.CreateExtrudedSolid(pl, Direction * Length, new SweepOptions());
            pts.Dispose();
            pl.Dispose();

            return newPart;
        }

        public virtual Solid3d CreateSolidPreview()
        {
            return CreateSolid();
        }

        public bool AddToDatabase()
        {
            Solid3d newPart = CreateSolid();
            // The active document stays locked while the solid is written to it.
            Autodesk.AutoCAD.ApplicationServices.DocumentLock pLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();
            // With no valid layer, the part falls back to the drawing's current layer and stores
            // it in LayerID for later calls.
            if (!(LayerID.IsValid))
            {
                LayerID = HostApplicationServices.WorkingDatabase.Clayer;
            }
            newPart.LayerId = LayerID;
            EntityIO.AddToDatabase(newPart);
            // ObjId is captured before the in-memory solid is disposed and before this part is
            // passed to EntityIO.WriteDataToEntity.
            ObjId = newPart.ObjectId;
            newPart.Dispose();
            pLock.Dispose();

            EntityIO.WriteDataToEntity(this);
            return true;
        }

        #region Stat Tools
        public static double ConvertDim(double inches)
        {
            // Stored sizes are in inches, and metric drawings get millimetres at 25.4 per inch, so
            // 12 becomes 304.8.
            if (Units.IsDrawingMetric)
            {
                return inches * 25.4;
            }
            else
            {
                return inches;
            }
        }
        #endregion

        public virtual Part3d Clone()
        {
            // The runtime type needs a public parameterless constructor. The defaults that
            // constructor sets are overwritten by the copied Props and Dims, while the label
            // dictionaries are not copied and stay empty.
            Part3d newObj = (Activator.CreateInstance(this.GetType())) as Part3d;

            newObj.ObjId = this.ObjId;
            newObj.LayerID = this.LayerID;
            
            // These are new dictionaries, so changing the clone's entries leaves this part's
            // entries unchanged.
            newObj.Props = new Dictionary<string, string>(this.Props);
            newObj.Dims = new Dictionary<string, double>(this.Dims);
            

            newObj.Location = this.Location;
            newObj.Direction = this.Direction;
            newObj.Normal = this.Normal;

            return newObj;
        }

        #region ILabel

        /// <summary>
        /// There are six label sets, one per face, each empty from the constructor until assigned.
        /// </summary>
        public Dictionary<string, SyncLabel> Labels_Top
        {
            get
            {
                return this.topLabels;
            }
            set
            {
                this.topLabels = value;
            }
        }

        public Dictionary<string, SyncLabel> Labels_Bottom
        {
            get
            {
                return this.bottomLabels;
            }
            set
            {
                this.bottomLabels = value;
            }
        }

        public Dictionary<string, SyncLabel> Labels_Left
        {
            get
            {
                return this.leftLabels;
            }
            set
            {
                this.leftLabels = value;
            }
        }

        public Dictionary<string, SyncLabel> Labels_Right
        {
            get
            {
                return this.rightLabels;
            }
            set
            {
                this.rightLabels = value;
            }
        }

        public Dictionary<string, SyncLabel> Labels_Front
        {
            get
            {
                return this.frontLabels;
            }
            set
            {
                this.frontLabels = value;
            }
        }

        public Dictionary<string, SyncLabel> Labels_Back
        {
            get
            {
                return this.backLabels;
            }
            set
            {
                this.backLabels = value;
            }
        }

        public virtual BoundBlock3d Bounds
        {
            get
            {
                // The bound is built from the three axis vectors only, not from Length, Width or
                // Depth, and the empty setter discards assigned values.
                return new BoundBlock3d(Location, Direction, Normal.RotateBy(Math.PI / 2, this.Direction), Normal);
            }
            set { }
        }

        public virtual Plane TopPlane
        {
            get
            {
                // The origin is a quarter Length along Direction. Both spanning vectors are square
                // to Normal, so the plane faces along Normal.
                return new Plane(this.Location + this.Direction * (this.Length / 4), this.Direction.RotateBy(-Math.PI / 2, this.Normal),
                    Direction);
            }
        }

        public virtual Plane BottomPlane
        {
            get
            {
                double length = ConvertDim(this.Length);
                double depth = ConvertDim(this.Depth);

                // This is the centre of the bottom face: mid-length, depth below Location, facing
                // -Normal.
                return new Plane(Location + Direction * (length / 2) + Normal.Negate() * depth, Normal.Negate());
            }
        }

        public virtual Plane FrontPlane
        {
            get
            {
                double depth = ConvertDim(this.Depth);

                // The start face is placed at half depth, facing back along Direction.
                return new Plane(Location + Normal.Negate() * (depth / 2), Direction.Negate());
            }
        }

        public virtual Plane BackPlane
        {
            get
            {
                double length = ConvertDim(this.Length);
                double depth = ConvertDim(this.Depth);

                // The far end is placed at half depth and spanned by the sideways axis and Normal,
                // so it faces along Direction.
                return new Plane(Location + Direction * length + Normal.Negate() * (depth / 2),
                    Normal.RotateBy(-Math.PI / 2, Direction), Normal);
            }
        }

        public virtual Plane LeftPlane
        {
            get
            {
                double length = ConvertDim(this.Length);
                double depth = ConvertDim(this.Depth);
                double width = ConvertDim(this.Width);

                // jnormal is the same sideways axis CreateSolid uses. The plane sits half Width
                // out along it, at mid-length and half depth, facing outward.
                Vector3d jnormal = Normal.RotateBy(-Math.PI / 2, this.Direction);

                return new Plane(Location + Direction * (length / 2) + jnormal * (width / 2) + Normal.Negate() * (depth / 2), jnormal);
            }
        }

        public virtual Plane RightPlane
        {
            get
            {
                double length = ConvertDim(this.Length);
                double depth = ConvertDim(this.Depth);
                double width = ConvertDim(this.Width);

                Vector3d jnormal = Normal.RotateBy(-Math.PI / 2, this.Direction);

                // This mirrors LeftPlane on the negated sideways axis.
                return new Plane(Location + Direction * (length / 2) + jnormal.Negate() * (width / 2) + Normal.Negate() * (depth / 2), jnormal.Negate());
            }
        }
        #endregion
    }
}

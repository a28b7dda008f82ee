/*
 * Holds the in-memory state of one AutoCAD drawing object and writes that state back onto the
 * matching entity in the working database. The state covers name, type, context, placement,
 * bounds, connections, dimensions, string properties and per-side label sets. Storage is split in
 * two: XData under the "dtdsData" application carries identity, geometry and connections, while
 * the entity's extension dictionary holds a DTDSDATA subdictionary (PROPERTY, HIDDENPROPERTY,
 * DIMENSION, LABEL, ACCESS) and a separate GELAYERABLE subdictionary. Each Update method either
 * opens and commits its own transaction, or works inside a transaction and entity supplied by the
 * caller and leaves commit or abort to that caller. Failures come back as false (or null) rather
 * than as exceptions, and CopyTo moves in-memory state between instances without touching the
 * database.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Exception = System.Exception;
using SolteNo.CoreClasses;
using SolteNo.CoreInterfaces;
using SolteNo.Enumerations;
using Math=System.Math;
using Point3d=Autodesk.AutoCAD.Geometry.Point3d;
using Polyline=Autodesk.AutoCAD.DatabaseServices.Polyline;
using Matrix3d=Autodesk.AutoCAD.Geometry.Matrix3d;

#endregion

namespace SolteNo.SyroDexClasses
{
    /// <summary>
    /// Most persisted state is tied to ObjId: the self-contained Update methods return false when
    /// ObjId is not valid, so ObjId must point at a database entity before any of them is called.
    /// The typed accessors such as PressureClass and Material are views over string entries in
    /// Props, so their changes reach the drawing only when UpdateProps runs afterwards.
    /// </summary>
    public class DtObject : Layerable, ILabel
    {
        /// <summary>
        /// Category of the object, fixed by the constructors and written as a 16-bit integer into
        /// the Context slot of the XData. Values 0 to 5 are consecutive while the Mep_ entries jump
        /// to 100 and 200, so code that stores or compares the raw integer must not assume the
        /// range is dense.
        /// </summary>
        public enum DtObjectContext
        {
            Base = 0,
            Fitting = 1,
            Equipment= 2,
            Grille = 3,
            Linear = 4,
            Opening = 5,

            Mep_Pipe = 100,
            Mep_Fitting = 200
        }

        /// <summary>
        /// Positions of values in the XData buffer written by the UpdateXData methods. Indices 0 to
        /// 11 match the fixed header order exactly, from the application name through
        /// ObjectVersion. The per-connection blocks come next, and the optional id string from
        /// UpdateXDataNoTrans(Entity, true) is appended after all of them, so it sits at index 12
        /// only when there are no connections.
        /// </summary>
        public enum FittingXDataIdentity
        {
            RegAppName = 0,
            Name = 1,
            Type = 2,
            Context = 3,
            Location = 4,
            Direction = 5,
            Normal = 6,
            BoundsBasePt = 7,
            BoundsDir1 = 8,
            BoundsDir2 = 9,
            BoundsDir3 = 10,
            Version = 11,
            Id = 12
        }

        #region Fields and Properties

        /// <summary>
        /// Written as the first ASCII string after the application name in the XData; an object
        /// that never gets a name is stored with the literal text "NULL". PartName reads and writes
        /// this same field.
        /// </summary>
        public string ObjectName = "NULL";
        public ObjectType ObjectType = ObjectType.Unknown;
        /// <summary>
        /// One label set per viewing side, keyed by string. The label update methods look each
        /// SyncLabel up in the drawing by its LabelName under the matching side subdictionary (TOP,
        /// BOTTOM, LEFT, RIGHT, FRONT, BACK), not by the key used here.
        /// </summary>
        private Dictionary<string, SyncLabel> LocalLabels_Top = new Dictionary<string, SyncLabel>();
        private Dictionary<string, SyncLabel> LocalLabels_Bottom = new Dictionary<string, SyncLabel>();
        private Dictionary<string, SyncLabel> LocalLabels_Left = new Dictionary<string, SyncLabel>();
        private Dictionary<string, SyncLabel> LocalLabels_Right = new Dictionary<string, SyncLabel>();
        private Dictionary<string, SyncLabel> LocalLabels_Front = new Dictionary<string, SyncLabel>();
        private Dictionary<string, SyncLabel> LocalLabels_Back = new Dictionary<string, SyncLabel>();
        /// <summary>
        /// Free-form string properties; both constructors replace this initial dictionary with a
        /// PropsCollection. UpdateProps mirrors the map into the PROPERTY subdictionary, one
        /// Xrecord per key, and the typed accessors below read and write fixed keys inside it.
        /// </summary>
        private Dictionary<string, string> Properties = new Dictionary<string, string>();
        /// <summary>
        /// Second string map, persisted separately by UpdateHiddenProps under HIDDENPROPERTY, with
        /// no typed accessors on top of it.
        /// </summary>
        private Dictionary<string, string> HiddenProperties = new Dictionary<string, string>();
        /// <summary>
        /// Connection records keyed by integer. The XData writers emit one fixed-size block per
        /// value in dictionary enumeration order, and CopyTo gives the target each value's Clone()
        /// result under the same key.
        /// </summary>
        public Dictionary<int, DtConnection> Connections = new Dictionary<int, DtConnection>();
        public SyroDexId DtId;
        /// <summary>
        /// Id of the database entity this object mirrors, exposed as ObjId. CopyTo copies it, so a
        /// copy and its source point at the same entity until ObjId is reassigned, and an Update
        /// call on either writes to that one entity.
        /// </summary>
        private ObjectId LocalObjID;
        /// <summary>
        /// Set from the constructor argument or from the copied source, and written into the XData
        /// Context slot.
        /// </summary>
        public DtObjectContext ObjectContext;
        /// <summary>
        /// Named dimension slots for the object. A double of NaN or an Option of null means "not
        /// set": UpdateDims skips such slots, Equals treats two unset slots as equal, and Reset
        /// turns unset doubles into 0.
        /// </summary>
        public class DimsBase
        {
            public double Straight1=double.NaN;
            public double Straight2=double.NaN;
            public double Straight3 = double.NaN;
            public double Straight4 = double.NaN;
            public double Straight5 = double.NaN;
            public double OffsetRight1 = double.NaN;
            public double OffsetRight2= double.NaN;
            public double OffsetRight3 = double.NaN;
            public double OffsetLeft1 = double.NaN;
            public double OffsetLeft2 = double.NaN;
            public double OffsetLeft3 = double.NaN;
            public double OffsetBottom1 = double.NaN;
            public double OffsetBottom2 = double.NaN;
            public double OffsetBottom3 = double.NaN;
            public double OffsetTop1 = double.NaN;
            public double OffsetTop2 = double.NaN;
            public double OffsetTop3 = double.NaN;
            public double Radius1 = double.NaN;
            public double Radius2 = double.NaN;
            public double Radius3= double.NaN;
            public double Radius4 = double.NaN;
            public double Length1 = double.NaN;
            public double Length2 = double.NaN;
            public double Length3 = double.NaN;
            public double Length4 = double.NaN;
            public double Angle1 = double.NaN;
            public double Angle2 = double.NaN;
            public double Angle3 = double.NaN;
            public double Angle4 = double.NaN;
            public Boolean? Option1 = null;
            public Boolean? Option2 = null;
            public Boolean? Option3 = null;
            public Boolean? Option4 = null;

            /// <summary>
            /// Replaces every NaN double with 0 and keeps values that are already set, so Straight1
            /// = NaN and Length2 = 24 become 0 and 24. The four Option flags are not touched, so a
            /// null option stays unset. After Reset every numeric slot counts as set, and
            /// UpdateDims then writes all 29 of them.
            /// </summary>
            public void Reset()
            {
                Straight1 = double.IsNaN(Straight1) ? 0 : Straight1;
                Straight2 = double.IsNaN(Straight2) ? 0 : Straight2;
                Straight3 = double.IsNaN(Straight3) ? 0 : Straight3;
                Straight4 = double.IsNaN(Straight4) ? 0 : Straight4;
                Straight5 = double.IsNaN(Straight5) ? 0 : Straight5;
                OffsetRight1 = double.IsNaN(OffsetRight1) ? 0 : OffsetRight1;
                OffsetRight2 = double.IsNaN(OffsetRight2) ? 0 : OffsetRight2;
                OffsetRight3 = double.IsNaN(OffsetRight3) ? 0 : OffsetRight3;
                OffsetLeft1 = double.IsNaN(OffsetLeft1) ? 0 : OffsetLeft1;
                OffsetLeft2 = double.IsNaN(OffsetLeft2) ? 0 : OffsetLeft2;
                OffsetLeft3 = double.IsNaN(OffsetLeft3) ? 0 : OffsetLeft3;
                OffsetBottom1 = double.IsNaN(OffsetBottom1) ? 0 : OffsetBottom1;
                OffsetBottom2 = double.IsNaN(OffsetBottom2) ? 0 : OffsetBottom2;
                OffsetBottom3 = double.IsNaN(OffsetBottom3) ? 0 : OffsetBottom3;
                OffsetTop1 = double.IsNaN(OffsetTop1) ? 0 : OffsetTop1;
                OffsetTop2 = double.IsNaN(OffsetTop2) ? 0 : OffsetTop2;
                OffsetTop3 = double.IsNaN(OffsetTop3) ? 0 : OffsetTop3;
                Radius1 = double.IsNaN(Radius1) ? 0 : Radius1;
                Radius2 = double.IsNaN(Radius2) ? 0 : Radius2;
                Radius3 = double.IsNaN(Radius3) ? 0 : Radius3;
                Radius4 = double.IsNaN(Radius4) ? 0 : Radius4;
                Length1 = double.IsNaN(Length1) ? 0 : Length1;
                Length2 = double.IsNaN(Length2) ? 0 : Length2;
                Length3 = double.IsNaN(Length3) ? 0 : Length3;
                Length4 = double.IsNaN(Length4) ? 0 : Length4;
                Angle1 = double.IsNaN(Angle1) ? 0 : Angle1;
                Angle2 = double.IsNaN(Angle2) ? 0 : Angle2;
                Angle3 = double.IsNaN(Angle3) ? 0 : Angle3;
                Angle4 = double.IsNaN(Angle4) ? 0 : Angle4;
            }
            /// <summary>
            /// Compares all 29 numeric slots through compare2doubles and the four Option flags by
            /// nullable equality, so null matches only null. The explicit cast throws for any
            /// argument that is not a DimsBase, and the catch turns that into false; instances of
            /// types derived from DimsBase pass the cast. The first mismatching slot ends the
            /// comparison.
            /// </summary>
            public override bool Equals(Object obj)
            {
                // If parameter is null return false.
                if (obj == null)
                {
                    return false;
                }

                // If parameter cannot be cast to DimsBase return false.
                DimsBase p = null;
                try
                {
                    p = (DimsBase)obj;
                }
                catch
                {
                    return false;
                }

                // if any dims are not the same return false
                if (!compare2doubles(this.Angle1, p.Angle1)) return false;
                if (!compare2doubles(this.Angle2, p.Angle2)) return false;
                if (!compare2doubles(this.Angle3, p.Angle3)) return false;
                if (!compare2doubles(this.Angle4, p.Angle4)) return false;
                if (!compare2doubles(this.Straight1, p.Straight1)) return false;
                if (!compare2doubles(this.Straight2, p.Straight2)) return false;
                if (!compare2doubles(this.Straight3, p.Straight3)) return false;
                if (!compare2doubles(this.Straight4, p.Straight4)) return false;
                if (!compare2doubles(this.Straight5, p.Straight5)) return false;
                if (!compare2doubles(this.OffsetBottom1, p.OffsetBottom1)) return false;
                if (!compare2doubles(this.OffsetBottom2, p.OffsetBottom2)) return false;
                if (!compare2doubles(this.OffsetBottom3, p.OffsetBottom3)) return false;
                if (!compare2doubles(this.OffsetRight1, p.OffsetRight1)) return false;
                if (!compare2doubles(this.OffsetRight2, p.OffsetRight2)) return false;
                if (!compare2doubles(this.OffsetRight3, p.OffsetRight3)) return false;
                if (!compare2doubles(this.OffsetLeft1, p.OffsetLeft1)) return false;
                if (!compare2doubles(this.OffsetLeft2, p.OffsetLeft2)) return false;
                if (!compare2doubles(this.OffsetLeft3, p.OffsetLeft3)) return false;
                if (!compare2doubles(this.OffsetTop1, p.OffsetTop1)) return false;
                if (!compare2doubles(this.OffsetTop2, p.OffsetTop2)) return false;
                if (!compare2doubles(this.OffsetTop3, p.OffsetTop3)) return false;
                if (!compare2doubles(this.Radius1, p.Radius1)) return false;
                if (!compare2doubles(this.Radius2, p.Radius2)) return false;
                if (!compare2doubles(this.Radius3, p.Radius3)) return false;
                if (!compare2doubles(this.Radius4, p.Radius4)) return false;
                if (!compare2doubles(this.Length1, p.Length1)) return false;
                if (!compare2doubles(this.Length2, p.Length2)) return false;
                if (!compare2doubles(this.Length3, p.Length3)) return false;
                if (!compare2doubles(this.Length4, p.Length4)) return false;
                if (this.Option1 != p.Option1) return false;
                if (this.Option2 != p.Option2) return false;
                if (this.Option3 != p.Option3) return false;
                if (this.Option4 != p.Option4) return false;
                return true;
            } // Equals


            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Treats two NaN values as equal and otherwise allows an absolute difference up to
            /// 0.001: 10.0 and 10.0005 compare equal, 10.0 and 10.002 do not. The tolerance is
            /// absolute, so it is the same for small angles and for large lengths.
            /// </summary>
            private Boolean compare2doubles(double value1, double value2)
            {
                // Two unset values count as a match, which a plain comparison would never give
                // because NaN is unequal to itself.
                if ((double.IsNaN(value1)) & (double.IsNaN(value2))) return true;
                // One unset (NaN) and one set value differ; NaN fails every comparison below.
                if ((double.IsNaN(value1)) | (double.IsNaN(value2))) return false;
                // Values exactly 0.001 apart still match, because only a strictly larger
                // difference fails.
                if (Math.Abs(value1 - value2) > 0.001) return false;
                return true;
            }
        }

        /// <summary>
        /// The setter accepts any dictionary, including the null that ClearLabels assigns. CopyTo
        /// treats a null source set as empty, but the label update methods enumerate the sets
        /// directly and end on their failure path when one is null.
        /// </summary>
        public Dictionary<string, SyncLabel> Labels_Top
        {
            get { return LocalLabels_Top; }
            set { LocalLabels_Top = value; }
        }
        public Dictionary<string, SyncLabel> Labels_Bottom
        {
            get { return LocalLabels_Bottom; }
            set { LocalLabels_Bottom = value; }
        }
        public Dictionary<string, SyncLabel> Labels_Left
        {
            get { return LocalLabels_Left; }
            set { LocalLabels_Left = value; }
        }
        public Dictionary<string, SyncLabel> Labels_Right
        {
            get { return LocalLabels_Right; }
            set { LocalLabels_Right = value; }
        }
        public Dictionary<string, SyncLabel> Labels_Front
        {
            get { return LocalLabels_Front; }
            set { LocalLabels_Front = value; }
        }
        public Dictionary<string, SyncLabel> Labels_Back
        {
            get { return LocalLabels_Back; }
            set { LocalLabels_Back = value; }
        }
        /// <summary>
        /// The setter swaps the whole map, which the constructors use to install a PropsCollection;
        /// the typed accessors below always go through this property, so they see the swapped map.
        /// </summary>
        public Dictionary<string, string> Props
        {
            get { return Properties; }
            set { Properties = value; }
        }
        public Dictionary<string, string> HiddenProps
        {
            get { return HiddenProperties; }
            set { HiddenProperties = value; }
        }
        /// <summary>
        /// Alias for ObjectName; both names change the same XData name string.
        /// </summary>
        public string PartName
        {
            get { return ObjectName; }
            set { ObjectName = value; }
        }
        public ObjectId ObjId
        {
            get { return LocalObjID; }
            set { LocalObjID = value; }
        }
		/// <summary>
		/// Insertion point written to the XData Location slot as a world coordinate and copied by
		/// CopyTo.
		/// </summary>
		private Point3d LocalLocation;
        public Point3d Location
        {
            get { return LocalLocation; }
            set { LocalLocation = value; }
        }
		/// <summary>
		/// Stored in the XData Direction slot; the writers convert the vector to a Point3d with the
		/// same X, Y and Z before adding it.
		/// </summary>
		private Vector3d LocalDirection;
        public Vector3d Direction
        {
            get { return LocalDirection; }
            set { LocalDirection = value; }
        }
		/// <summary>
		/// Stored in the XData Normal slot, converted to a Point3d the same way as Direction.
		/// </summary>
		private Vector3d LocalNormal;
        public Vector3d Normal
        {
            get { return LocalNormal; }
            set { LocalNormal = value; }
        }
        public Point3d ROPoint { get; set; }

        /// <summary>
        /// Copied by CopyTo; these are separate from the four layer names that UpdateLayerable
        /// writes into GELAYERABLE.
        /// </summary>
        public ObjectId LayerId;
        public string LayerName;
        public Color Color;
        /// <summary>
        /// The elevation values and message travel between instances only through CopyTo; none of
        /// the Update methods persist them.
        /// </summary>
        public double ElevationOffset;
        public double ElevationAdjustTop;
        public double ElevationAdjustCL;
        public double ElevationAdjustBottom;
        public Boolean Label_Visible = true;
        public Boolean Object_Visible = true;
        public string ElevationMessage = "";
        /// <summary>
        /// Oriented bounding block whose BasePoint and three direction vectors fill slots 7 to 10
        /// of the XData. When it is null, the XData writers fail inside their try blocks and return
        /// false.
        /// </summary>
        private BoundBlock3d LocalBounds;
        public BoundBlock3d Bounds
        {
            get 
            { 
                return LocalBounds; 
            }
            set { LocalBounds = value; }
        }
        /// <summary>
        /// Copied by CopyTo; these are distinct from the persisted Dims.Option flags.
        /// </summary>
        public Boolean PassOption1 = false;
        public Boolean PassOption2 = false;
        public Boolean PassOption3 = false;
        public Boolean PassOption4 = false;
        public Boolean DefaultLabelPlacement = true;
        /// <summary>
        /// Copied by CopyTo but not written by UpdateAccessData, which decides what to store from
        /// AccessGroupId alone.
        /// </summary>
        public Boolean HasAccessData=false;
        /// <summary>
        /// When null, UpdateAccessData leaves the ACCESS record's data as it was; otherwise this id
        /// heads the stored list.
        /// </summary>
        public ObjectId AccessGroupId = ObjectId.Null;
        /// <summary>
        /// Ids stored after AccessGroupId in the ACCESS record, in collection order.
        /// </summary>
        public ObjectIdCollection AccessSolidIdCollection = new ObjectIdCollection();
        /// <summary>
        /// CopyTo does not assign the anchor, accessory, preview-solid and air-system members, so a
        /// copy keeps its own values for them.
        /// </summary>
        public ObjectIdCollection AnchoredIds = new ObjectIdCollection();
        public ObjectId AnchoredToId = ObjectId.Null;
        public List<List<DtObject>> AnchoredSegments;
        public List<DtObject> AccessoryBases;
        public Solid3d PreviewSolid;
        public DtdsAirSystemType AirSystemType;
        /// <summary>
        /// Written as a real number in the Version slot of the XData; each new instance starts at
        /// 7.31 and CopyTo overwrites it with the source's value.
        /// </summary>
        public double ObjectVersion = 7.31;
        /// <summary>
        /// Created once per instance; CopyTo copies its slots field by field into the target's
        /// existing DimsBase instead of sharing this reference.
        /// </summary>
        public DimsBase Dims = new DimsBase();

        ///Public Variables for Custom Properties        
        public DtdsPressureClass PressureClass
        {
            // Maps the "Pressure" entry to an enum value after upper-casing, so "0.5 inch wg",
            // "0.5INCHWG" and "05INCHWG" all read as InchWG_05. A missing, empty or unrecognised
            // entry reads as Undefined. Inch classes accept only the listed spellings with or
            // without spaces, and gauges only the compact "14GA" form.
            get
            {
                if (!Props.ContainsKey("Pressure")) return DtdsPressureClass.Undefined;
                if (string.IsNullOrEmpty(Props["Pressure"])) return DtdsPressureClass.Undefined;
                switch (Props["Pressure"].ToUpper())
                {
                    case "05INCHWG":
                    case "0.5INCHWG":
                    case "0.5 INCH WG": return DtdsPressureClass.InchWG_05;
                    case "1INCHWG":
                    case "1 INCH WG": return DtdsPressureClass.InchWG_1;
                    case "2INCHWG":
                    case "2 INCH WG": return DtdsPressureClass.InchWG_2;
                    case "3INCHWG":
                    case "3 INCH WG": return DtdsPressureClass.InchWG_3;
                    case "4INCHWG":
                    case "4 INCH WG": return DtdsPressureClass.InchWG_4;
                    case "6INCHWG":
                    case "6 INCH WG": return DtdsPressureClass.InchWG_6;
                    case "10INCHWG":
                    case "10 INCH WG": return DtdsPressureClass.InchWG_10;
                    case "14GA": return DtdsPressureClass.Gauge_14;
                    case "16GA": return DtdsPressureClass.Gauge_16;
                    case "18GA": return DtdsPressureClass.Gauge_18;
                    case "20GA": return DtdsPressureClass.Gauge_20;
                    default: return DtdsPressureClass.Undefined;
                }
            }
            // Writes the spaced spelling for inch classes and the compact one for gauges, both of
            // which the getter recognises, so a set followed by a get returns the same class.
            // Undefined or any other value is stored as "UNDEFINED", which reads back as Undefined
            // through the default branch.
            set
            {
                if (!Props.ContainsKey("Pressure")) Props.Add("Pressure", "");
                switch (value)
                {
                    case DtdsPressureClass.InchWG_05:
                        Props["Pressure"] = "0.5 INCH WG";
                        break;
                    case DtdsPressureClass.InchWG_1:
                        Props["Pressure"] = "1 INCH WG";
                        break;
                    case DtdsPressureClass.InchWG_2:
                        Props["Pressure"] = "2 INCH WG";
                        break;
                    case DtdsPressureClass.InchWG_3:
                        Props["Pressure"] = "3 INCH WG";
                        break;
                    case DtdsPressureClass.InchWG_4:
                        Props["Pressure"] = "4 INCH WG";
                        break;
                    case DtdsPressureClass.InchWG_6:
                        Props["Pressure"] = "6 INCH WG";
                        break;
                    case DtdsPressureClass.InchWG_10:
                        Props["Pressure"] = "10 INCH WG";
                        break;
                    case DtdsPressureClass.Gauge_14:
                        Props["Pressure"] = "14GA";
                        break;
                    case DtdsPressureClass.Gauge_16:
                        Props["Pressure"] = "16GA";
                        break;
                    case DtdsPressureClass.Gauge_18:
                        Props["Pressure"] = "18GA";
                        break;
                    case DtdsPressureClass.Gauge_20:
                        Props["Pressure"] = "20GA";
                        break;
                    default:
                        Props["Pressure"] = "UNDEFINED";
                        break;
                }
            }
        }
        public DtdsMaterialType Material
        {
            // Matching is exact and case-sensitive, unlike PressureClass, so "galvanized" reads as
            // Undefined; an empty or unknown value also reads as Undefined.
            get
            {
                if (!Props.ContainsKey("MaterialName")) return DtdsMaterialType.Undefined;
                switch (Props["MaterialName"])
                {
                    case "Galvanized":
                        return DtdsMaterialType.Galvanized;
                    case "Aluminum":
                        return DtdsMaterialType.Aluminum;
                    case "Stainless304":
                        return DtdsMaterialType.Stainless304;
                    case "Stainless316":
                        return DtdsMaterialType.Stainless316;
                    case "Blackiron":
                        return DtdsMaterialType.Blackiron;
                    case "Fiberglass":
                        return DtdsMaterialType.Fiberglass;
                    case "PVCGalvanized":
                        return DtdsMaterialType.PVCGalvanized;
                    case "PVCStainless":
                        return DtdsMaterialType.PVCStainless;
                    case "Paintgrip":
                        return DtdsMaterialType.Paintgrip;
                    default:
                        return DtdsMaterialType.Undefined;
                }
            }
            // Stores the member name returned by Enum.GetName. A value that is not a defined
            // member yields null, which the getter's switch sends to its default branch, so it
            // reads back as Undefined.
            set
            {
                if (!Props.ContainsKey("MaterialName")) Props.Add("MaterialName", "");
                Props["MaterialName"] = Enum.GetName(typeof(DtdsMaterialType), value);
            }
        }
        public string Specification
        {
            // A missing key or an empty string reads as "Default", so callers see an empty
            // specification only when an exception occurs, such as Props being null; in that case
            // the result is the empty string.
            get
            {
                try
                {
                    if (Props.ContainsKey("Specification"))
                    {
                        if (Props["Specification"] == "")
                        {
                            return "Default";
                        }
                        return Props["Specification"];
                    }
                    return "Default";
                }
                catch
                {
                    return "";
                }
            }
            // Stores the value as given; writing "" later reads back as "Default".
            set
            {
                if (!Props.ContainsKey("Specification")) Props.Add("Specification", "");
                Props["Specification"] = value;
            }
        }
        public DtdsContructionType Construction
        {
            // Parses the stored text with Enum.Parse, which accepts a case-sensitive member name
            // or a numeric string. A missing key returns Undefined directly, and an empty or
            // unknown value throws inside the try and reads as Undefined.
            get
            {
                try
                {
                    if (Props.ContainsKey("Construction"))
                    {
                        return (DtdsContructionType)Enum.Parse(typeof(DtdsContructionType), Props["Construction"]);
                    }
                    return DtdsContructionType.Undefined;
                }
                catch
                {
                    return DtdsContructionType.Undefined;
                }
            }
            set
            {
                if (!Props.ContainsKey("Construction")) Props.Add("Construction", "");
                Props["Construction"] = Enum.GetName(typeof(DtdsContructionType), value);
            }
        }
        public DtdsFittingStyle FittingStyle
        {
            // Prefixes an underscore when the stored text starts with a digit, because enum member
            // names cannot begin with one: a stored "2X" is parsed as "_2X". A missing key or an
            // empty string throws inside the try (through the indexer or name[0]) and reads as
            // Undefined.
            get 
            {
                try 
                {
                    string name = Props["FittingStyle"];
                    if (char.IsNumber(name[0])) name = "_" + name;
                    return (DtdsFittingStyle)Enum.Parse(typeof(DtdsFittingStyle), name); 
                }
                catch 
                {
                    return DtdsFittingStyle.Undefined;
                }
            }
            // Drops one leading underscore from the member name before storing, the inverse of the
            // getter's prefix, so "_2X" is stored as "2X" and reads back as the same member.
            set
            {
                if (!Props.ContainsKey("FittingStyle")) Props.Add("FittingStyle", "");
                var style = Enum.GetName(typeof(DtdsFittingStyle), value);
                if (style.StartsWith("_")) style = style.Remove(0, 1);
                Props["FittingStyle"] = style;
            }
        }
        public DtdsLongseam Longseam1
        {
            // Reads the "Longseam1" entry with Enum.Parse; a missing key throws
            // KeyNotFoundException and, like an unknown name, reads as Undefined. Longseam2 and
            // Goreseam follow the same pattern with their own keys.
            get 
            {
                try
                {
                    return (DtdsLongseam)Enum.Parse(typeof(DtdsLongseam), Props["Longseam1"]);
                }
                catch
                {
                    return DtdsLongseam.Undefined;
                }
            }
            // Stores the member name, which the getter parses back to the same value.
            set
            {
                if (!Props.ContainsKey("Longseam1")) Props.Add("Longseam1", "");
                Props["Longseam1"] = Enum.GetName(typeof(DtdsLongseam), value);
            }
        }
        public DtdsLongseam Longseam2
        {
            get
            {
                try
                {
                    return (DtdsLongseam)Enum.Parse(typeof(DtdsLongseam), Props["Longseam2"]);
                }
                catch
                {
                    return DtdsLongseam.Undefined;
                }
            }
            set
            {
                if (!Props.ContainsKey("Longseam2")) Props.Add("Longseam2", "");
                Props["Longseam2"] = Enum.GetName(typeof(DtdsLongseam), value);
            }
        }
        public DtdsGoreSeam Goreseam
        {
            get
            {
                try
                {
                    return (DtdsGoreSeam)Enum.Parse(typeof(DtdsGoreSeam), Props["Goreseam"]);
                }
                catch
                {
                    return DtdsGoreSeam.Undefined;
                }
            }
            set
            {
                if (!Props.ContainsKey("Goreseam")) Props.Add("Goreseam", "");
                Props["Goreseam"] = Enum.GetName(typeof(DtdsGoreSeam), value);
            }
        }

        #endregion //Fields and Properties

        #region Constructors
        /// <summary>
        /// Replaces the field-initialised dictionary with a PropsCollection built from the context,
        /// then stores the context. The label, hidden-property and connection maps keep their empty
        /// initial dictionaries, and Dims starts with every slot unset.
        /// </summary>
        public DtObject(DtObjectContext ObjCont)
            : base()
        {
            this.Props = new PropsCollection(ObjCont);
            this.ObjectContext = ObjCont;
        }

        /// <summary>
        /// Builds a PropsCollection for the source's context, then CopyTo clears and refills it
        /// from the source, so the copy ends with exactly the source's Props entries in a Props
        /// instance of its own.
        /// </summary>
        public DtObject(DtObject CopyFromBase)
            : base()
        {
            this.Props = new PropsCollection(CopyFromBase.ObjectContext);
            this.ObjectContext = CopyFromBase.ObjectContext;
            CopyFromBase.CopyTo(this);
        }

        #endregion //Constructors

        #region Methods

        #region Copy

        /// <summary>
        /// Overwrites the target's state with this object's state. String maps are cleared and
        /// refilled, connections and labels are replaced with Clone() results, Dims slots are
        /// assigned one by one, and scalar fields and ids are assigned directly; a null map on the
        /// target is recreated before refilling. AnchoredIds, AnchoredToId, AnchoredSegments,
        /// AccessoryBases, PreviewSolid, AirSystemType, Color, ROPoint, DtId and
        /// DefaultLabelPlacement are not assigned, so the target keeps its own values for those.
        /// Nothing is written to the database.
        /// </summary>
        public void CopyTo(DtObject CopyToBase)
        {
            // Clearing first means the target ends with the source's layer names and none of its
            // own.
            CopyToBase.LayerNames.Clear();
            foreach (KeyValuePair<string, string> KVP in this.LayerNames)
            {
                if (CopyToBase.LayerNames.ContainsKey(KVP.Key))
                {
                    CopyToBase.LayerNames[KVP.Key] = KVP.Value;
                }
                else
                {
                    CopyToBase.LayerNames.Add(KVP.Key, KVP.Value);
                }
            }

            // A null target map is replaced with a parameterless PropsCollection, not one built
            // for a context.
            if (CopyToBase.Props == null) CopyToBase.Props = new PropsCollection();
            CopyToBase.Props.Clear();
            foreach (KeyValuePair<string, string> KVP in this.Props)
            {
                // A key that is already present is not overwritten; it is reported on the active
                // document's command line together with the object type and then skipped.
                if (CopyToBase.Props.ContainsKey(KVP.Key))
                {
                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nProp Key Already Exists: "+this.ObjectType.ToString()+" "+ KVP.Key);
                }
                else
                {
                    CopyToBase.Props.Add(KVP.Key, KVP.Value); 
                }
            }
            if (CopyToBase.HiddenProps == null) CopyToBase.HiddenProps = new Dictionary<string, string>();
            CopyToBase.HiddenProps.Clear();
            foreach (KeyValuePair<string, string> KVP in this.HiddenProps)
            {
                if (CopyToBase.HiddenProps.ContainsKey(KVP.Key))
                {
                    CopyToBase.HiddenProps[KVP.Key] = KVP.Value;
                }
                else
                {
                    CopyToBase.HiddenProps.Add(KVP.Key, KVP.Value);
                }
            }
            // Entries are re-added under the same keys in the source's enumeration order, each
            // value being its Clone() result rather than the source instance itself.
            if (CopyToBase.Connections == null) CopyToBase.Connections = new Dictionary<int, DtConnection>();
            CopyToBase.Connections.Clear();
            for (int i = 0; i <= this.Connections.Count - 1; i++)
            {
                CopyToBase.Connections.Add(this.Connections.ElementAt(i).Key,
                                                this.Connections.ElementAt(i).Value.Clone());
            }
            // Slot-by-slot copy into the target's own DimsBase, so NaN and null stay unset on the
            // target.
            CopyToBase.Dims.Straight1 = this.Dims.Straight1;
            CopyToBase.Dims.Straight2 = this.Dims.Straight2;
            CopyToBase.Dims.Straight3 = this.Dims.Straight3;
            CopyToBase.Dims.Straight4 = this.Dims.Straight4;
            CopyToBase.Dims.Straight5 = this.Dims.Straight5;
            CopyToBase.Dims.OffsetRight1 = this.Dims.OffsetRight1;
            CopyToBase.Dims.OffsetRight2 = this.Dims.OffsetRight2;
            CopyToBase.Dims.OffsetRight3 = this.Dims.OffsetRight3;
            CopyToBase.Dims.OffsetLeft1 = this.Dims.OffsetLeft1;
            CopyToBase.Dims.OffsetLeft2 = this.Dims.OffsetLeft2;
            CopyToBase.Dims.OffsetLeft3 = this.Dims.OffsetLeft3;
            CopyToBase.Dims.OffsetBottom1 = this.Dims.OffsetBottom1;
            CopyToBase.Dims.OffsetBottom2 = this.Dims.OffsetBottom2;
            CopyToBase.Dims.OffsetBottom3 = this.Dims.OffsetBottom3;
            CopyToBase.Dims.OffsetTop1 = this.Dims.OffsetTop1;
            CopyToBase.Dims.OffsetTop2 = this.Dims.OffsetTop2;
            CopyToBase.Dims.OffsetTop3 = this.Dims.OffsetTop3;
            CopyToBase.Dims.Radius1 = this.Dims.Radius1;
            CopyToBase.Dims.Radius2 = this.Dims.Radius2;
            CopyToBase.Dims.Radius3 = this.Dims.Radius3;
            CopyToBase.Dims.Radius4 = this.Dims.Radius4;
            CopyToBase.Dims.Length1 = this.Dims.Length1;
            CopyToBase.Dims.Length2 = this.Dims.Length2;
            CopyToBase.Dims.Length3 = this.Dims.Length3;
            CopyToBase.Dims.Length4 = this.Dims.Length4;
            CopyToBase.Dims.Angle1 = this.Dims.Angle1;
            CopyToBase.Dims.Angle2 = this.Dims.Angle2;
            CopyToBase.Dims.Angle3 = this.Dims.Angle3;
            CopyToBase.Dims.Angle4 = this.Dims.Angle4;
            CopyToBase.Dims.Option1 = this.Dims.Option1;
            CopyToBase.Dims.Option2 = this.Dims.Option2;
            CopyToBase.Dims.Option3 = this.Dims.Option3;
            CopyToBase.Dims.Option4 = this.Dims.Option4;
            // For each of the six sides, a null target set is recreated and then cleared, and a
            // null source set leaves the target side empty. Each SyncLabel is stored as the result
            // of its Clone(), cast back to SyncLabel.
            if (CopyToBase.Labels_Top == null) CopyToBase.Labels_Top = new Dictionary<string, SyncLabel>();
            CopyToBase.Labels_Top.Clear();
            if (this.Labels_Top != null)
                foreach (KeyValuePair<string, SyncLabel> KVP in this.Labels_Top)
                {
                    CopyToBase.Labels_Top.Add(KVP.Key, (SyncLabel)KVP.Value.Clone());
                }
            if (CopyToBase.Labels_Bottom == null) CopyToBase.Labels_Bottom = new Dictionary<string, SyncLabel>();
            CopyToBase.Labels_Bottom.Clear();
            if (this.Labels_Bottom != null)
                foreach (KeyValuePair<string, SyncLabel> KVP in this.Labels_Bottom)
                {
                    CopyToBase.Labels_Bottom.Add(KVP.Key, (SyncLabel)KVP.Value.Clone());
                }
            if (CopyToBase.Labels_Left == null) CopyToBase.Labels_Left = new Dictionary<string, SyncLabel>();
            CopyToBase.Labels_Left.Clear();
            if (this.Labels_Left != null)
                foreach (KeyValuePair<string, SyncLabel> KVP in this.Labels_Left)
                {
                    CopyToBase.Labels_Left.Add(KVP.Key, (SyncLabel)KVP.Value.Clone());
                }
            if (CopyToBase.Labels_Right == null) CopyToBase.Labels_Right = new Dictionary<string, SyncLabel>();
            CopyToBase.Labels_Right.Clear();
            if (this.Labels_Right != null)
                foreach (KeyValuePair<string, SyncLabel> KVP in this.Labels_Right)
                {
                    CopyToBase.Labels_Right.Add(KVP.Key, (SyncLabel)KVP.Value.Clone());
                }
            if (CopyToBase.Labels_Front == null) CopyToBase.Labels_Front = new Dictionary<string, SyncLabel>();
            CopyToBase.Labels_Front.Clear();
            if (this.Labels_Front != null)
                foreach (KeyValuePair<string, SyncLabel> KVP in this.Labels_Front)
                {
                    CopyToBase.Labels_Front.Add(KVP.Key, (SyncLabel)KVP.Value.Clone());
                }
            if (CopyToBase.Labels_Back == null) CopyToBase.Labels_Back = new Dictionary<string, SyncLabel>();
            CopyToBase.Labels_Back.Clear();
            if (this.Labels_Back != null)
                foreach (KeyValuePair<string, SyncLabel> KVP in this.Labels_Back)
                {
                    CopyToBase.Labels_Back.Add(KVP.Key, (SyncLabel)KVP.Value.Clone());
                }
            // ObjId is copied too, so both instances point at the same database entity.
            CopyToBase.ObjId = this.ObjId;
            CopyToBase.ObjectName = this.ObjectName;
            CopyToBase.ObjectType = this.ObjectType;
            CopyToBase.ObjectContext = this.ObjectContext;
            CopyToBase.Location = this.Location;
            CopyToBase.Direction = this.Direction;
            CopyToBase.Normal = this.Normal;
            CopyToBase.LayerId = this.LayerId;
            CopyToBase.LayerName = this.LayerName;
            CopyToBase.Label_Visible = this.Label_Visible;
            CopyToBase.Object_Visible = this.Object_Visible;
            CopyToBase.ElevationOffset = this.ElevationOffset;
            CopyToBase.ElevationAdjustTop = this.ElevationAdjustTop;
            CopyToBase.ElevationAdjustCL = this.ElevationAdjustCL;
            CopyToBase.ElevationAdjustBottom = this.ElevationAdjustBottom;
            CopyToBase.ElevationMessage = this.ElevationMessage;
            CopyToBase.Bounds = this.Bounds;
            CopyToBase.ObjectVersion = this.ObjectVersion;
            CopyToBase.PassOption1 = this.PassOption1;
            CopyToBase.PassOption2 = this.PassOption2;
            CopyToBase.PassOption3 = this.PassOption3;
            CopyToBase.PassOption4 = this.PassOption4;
            CopyToBase.AccessGroupId = this.AccessGroupId;
            CopyToBase.HasAccessData = this.HasAccessData;
            // A null collection on the target is replaced first; the ids are then added one by one
            // into the target's own collection rather than sharing the source's collection object.
            if (CopyToBase.AccessSolidIdCollection == null)
            {
                CopyToBase.AccessSolidIdCollection = new ObjectIdCollection();
            }
            CopyToBase.AccessSolidIdCollection.Clear();
            foreach (ObjectId objId in this.AccessSolidIdCollection)
            {
                CopyToBase.AccessSolidIdCollection.Add(objId);
            }
        }

        #endregion //Copy

        #region DB API Methods

        /// <summary>
        /// Writes Props into DTDSDATA/PROPERTY on the entity's extension dictionary inside its own
        /// transaction. The "dtdsData" application name is registered, and the extension dictionary
        /// and DTDSDATA are created, when missing. The old PROPERTY entry is removed and a fresh
        /// subdictionary is built, so keys deleted from Props disappear from the drawing. Returns
        /// false on an invalid ObjId, and aborts and returns false on any exception.
        /// </summary>
        public Boolean UpdateProps()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            if (!ObjId.IsValid) return false;
            using (Transaction myTransaction2 = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                try
                {
                    // Opened for write because CreateExtensionDictionary and
                    // RecordGraphicsModified below need a write-enabled entity.
                    Entity myDictObject = (Entity)myTransaction2.GetObject(ObjId, OpenMode.ForWrite);
                    RegAppTable acRegAppTbl;
                    acRegAppTbl = (RegAppTable)myTransaction2.GetObject(db.RegAppTableId, OpenMode.ForRead);
                    // The table is opened for read and upgraded only when the name is missing.
                    // Registering the name here keeps it available for UpdateXDataNoTrans(Entity),
                    // which returns false when the name is not registered.
                    if (acRegAppTbl.Has("dtdsData") == false)
                    {
                        acRegAppTbl.UpgradeOpen();
                        RegAppTableRecord regAppTblRec = new RegAppTableRecord();
                        regAppTblRec.Name = "dtdsData";
                        acRegAppTbl.Add(regAppTblRec);
                        myTransaction2.AddNewlyCreatedDBObject(regAppTblRec, true);
                    }
                    if (myDictObject.ExtensionDictionary.IsNull) myDictObject.CreateExtensionDictionary();
                    DBDictionary acExtDictObj =
                        myTransaction2.GetObject(myDictObject.ExtensionDictionary, OpenMode.ForWrite) as DBDictionary;
                    DBDictionary myDict;
                    // GetAt throws when DTDSDATA is absent, and the catch creates it. An entry
                    // under that name that is not a dictionary also fails the cast and is replaced
                    // by the new dictionary.
                    try
                    {
                        myDict = (DBDictionary)myTransaction2.GetObject(acExtDictObj.GetAt("DTDSDATA"), OpenMode.ForWrite);
                    }
                    catch
                    {
                        myDict = new DBDictionary();
                        acExtDictObj.SetAt("DTDSDATA", myDict);
                        myDict.TreatElementsAsHard = true;
                        myTransaction2.AddNewlyCreatedDBObject(myDict, true);
                    }
                    // GetAt throws when no PROPERTY entry exists yet; the empty catch lets the
                    // first save proceed.
                    try
                    {
                        if (!myDict.GetAt("PROPERTY").IsNull) myDict.Remove(myDict.GetAt("PROPERTY"));
                    }
                    catch
                    {

                    }
                    DBDictionary myDict2 = new DBDictionary();
                    myDict.SetAt("PROPERTY", myDict2); myDict2.TreatElementsAsHard = true;
                    myTransaction2.AddNewlyCreatedDBObject(myDict2, true);
                    ResultBuffer resultBuffer = null;
                    Xrecord xRecord = null;
                    // One Xrecord per key, each holding a single text value: Props["Pressure"] =
                    // "2 INCH WG" becomes PROPERTY/Pressure with that text. Keys are used verbatim
                    // as dictionary entry names.
                    foreach (string key in Props.Keys)
                    {
                        resultBuffer = new ResultBuffer(new TypedValue((int)DxfCode.XTextString, Props[key]));
                        xRecord = new Xrecord();
                        xRecord.Data = resultBuffer;
                        myDict2.SetAt(key, xRecord);
                        myTransaction2.AddNewlyCreatedDBObject(xRecord, true);
                    }
                    // Marks the entity's graphics as modified so it is redrawn once the
                    // transaction commits.
                    myDictObject.RecordGraphicsModified(true);
                }
                catch { myTransaction2.Abort(); return false; }
                myTransaction2.Commit();
            }
            return true;
        }
        /// <summary>
        /// Follows the same sequence as UpdateProps but rebuilds DTDSDATA/HIDDENPROPERTY from
        /// HiddenProps. The two subdictionaries are independent, so saving one leaves the other as
        /// it was.
        /// </summary>
        public Boolean UpdateHiddenProps()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            if (!ObjId.IsValid) return false;
            using (Transaction myTransaction2 = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                try
                {
                    Entity myDictObject = (Entity)myTransaction2.GetObject(ObjId, OpenMode.ForWrite);
                    RegAppTable acRegAppTbl;
                    acRegAppTbl = (RegAppTable)myTransaction2.GetObject(db.RegAppTableId, OpenMode.ForRead);
                    if (acRegAppTbl.Has("dtdsData") == false)
                    {
                        acRegAppTbl.UpgradeOpen();
                        RegAppTableRecord regAppTblRec = new RegAppTableRecord();
                        regAppTblRec.Name = "dtdsData";
                        acRegAppTbl.Add(regAppTblRec);
                        myTransaction2.AddNewlyCreatedDBObject(regAppTblRec, true);
                    }
                    if (myDictObject.ExtensionDictionary.IsNull) myDictObject.CreateExtensionDictionary();
                    DBDictionary acExtDictObj =
                        myTransaction2.GetObject(myDictObject.ExtensionDictionary, OpenMode.ForWrite) as DBDictionary;
                    DBDictionary myDict;
                    try
                    {
                        myDict = (DBDictionary)myTransaction2.GetObject(acExtDictObj.GetAt("DTDSDATA"), OpenMode.ForWrite);
                    }
                    catch
                    {
                        myDict = new DBDictionary();
                        acExtDictObj.SetAt("DTDSDATA", myDict);
                        myDict.TreatElementsAsHard = true;
                        myTransaction2.AddNewlyCreatedDBObject(myDict, true);
                    }
                    try
                    {
                        if (!myDict.GetAt("HIDDENPROPERTY").IsNull) myDict.Remove(myDict.GetAt("HIDDENPROPERTY"));
                    }
                    catch
                    {

                    }
                    DBDictionary myDict2 = new DBDictionary();
                    myDict.SetAt("HIDDENPROPERTY", myDict2); myDict2.TreatElementsAsHard = true;
                    myTransaction2.AddNewlyCreatedDBObject(myDict2, true);
                    ResultBuffer resultBuffer = null;
                    Xrecord xRecord = null;
                    foreach (string key in HiddenProps.Keys)
                    {
                        resultBuffer = new ResultBuffer(new TypedValue((int)DxfCode.XTextString, HiddenProps[key]));
                        xRecord = new Xrecord();
                        xRecord.Data = resultBuffer;
                        myDict2.SetAt(key, xRecord);
                        myTransaction2.AddNewlyCreatedDBObject(xRecord, true);
                    }
                    myDictObject.RecordGraphicsModified(true);
                }
                catch { myTransaction2.Abort(); return false; }
                myTransaction2.Commit();
            }
            return true;
        }
        /// <summary>
        /// Rebuilds DTDSDATA/DIMENSION from Dims inside its own transaction, and aborts and returns
        /// false on any exception. Only set slots are stored: a numeric slot holding NaN and an
        /// Option holding null produce no Xrecord. With only Angle1 = 90 and Radius1 = 12 set, the
        /// dictionary ends with exactly two entries, named after the DimsBase fields.
        /// </summary>
        public Boolean UpdateDims()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            if (!ObjId.IsValid) return false;
            using (Transaction myTransaction2 = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                try
                {
                    Entity myDictObject = (Entity)myTransaction2.GetObject(ObjId, OpenMode.ForWrite);
                    RegAppTable acRegAppTbl;
                    acRegAppTbl = (RegAppTable)myTransaction2.GetObject(db.RegAppTableId, OpenMode.ForRead);
                    if (acRegAppTbl.Has("dtdsData") == false)
                    {
                        acRegAppTbl.UpgradeOpen();
                        RegAppTableRecord regAppTblRec = new RegAppTableRecord();
                        regAppTblRec.Name = "dtdsData";
                        acRegAppTbl.Add(regAppTblRec);
                        myTransaction2.AddNewlyCreatedDBObject(regAppTblRec, true);
                    }
                    if (myDictObject.ExtensionDictionary.IsNull) myDictObject.CreateExtensionDictionary();
                    DBDictionary acExtDictObj =
                        myTransaction2.GetObject(myDictObject.ExtensionDictionary, OpenMode.ForWrite) as DBDictionary;
                    DBDictionary myDict;
                    myDict = null;
                    try
                    {
                        myDict = (DBDictionary)myTransaction2.GetObject(acExtDictObj.GetAt("DTDSDATA"), OpenMode.ForWrite);
                    }
                    catch
                    {
                        myDict = new DBDictionary();
                        acExtDictObj.SetAt("DTDSDATA", myDict);
                        myDict.TreatElementsAsHard = true;
                        myTransaction2.AddNewlyCreatedDBObject(myDict, true);
                    }
                    // Contains is checked first, so no exception is needed to detect a missing
                    // DIMENSION entry. The whole subdictionary is recreated on each call, which
                    // drops slots that have since become unset.
                    if (myDict.Contains("DIMENSION")) myDict.Remove(myDict.GetAt("DIMENSION"));
                    DBDictionary myDict2 = new DBDictionary();
                    myDict.SetAt("DIMENSION", myDict2);
                    myDict2.TreatElementsAsHard = true;
                    myTransaction2.AddNewlyCreatedDBObject(myDict2, true);
                    if (!double.IsNaN(Dims.Angle1)) AddDimValueToDict(myTransaction2, myDict2, Dims.Angle1, "Angle1");
                    if (!double.IsNaN(Dims.Angle2)) AddDimValueToDict(myTransaction2, myDict2, Dims.Angle2, "Angle2");
                    if (!double.IsNaN(Dims.Angle3)) AddDimValueToDict(myTransaction2, myDict2, Dims.Angle3, "Angle3");
                    if (!double.IsNaN(Dims.Angle4)) AddDimValueToDict(myTransaction2, myDict2, Dims.Angle4, "Angle4");
                    if (!double.IsNaN(Dims.Straight1)) AddDimValueToDict(myTransaction2, myDict2, Dims.Straight1, "Straight1");
                    if (!double.IsNaN(Dims.Straight2)) AddDimValueToDict(myTransaction2, myDict2, Dims.Straight2, "Straight2");
                    if (!double.IsNaN(Dims.Straight3)) AddDimValueToDict(myTransaction2, myDict2, Dims.Straight3, "Straight3");
                    if (!double.IsNaN(Dims.Straight4)) AddDimValueToDict(myTransaction2, myDict2, Dims.Straight4, "Straight4");
                    if (!double.IsNaN(Dims.Straight5)) AddDimValueToDict(myTransaction2, myDict2, Dims.Straight5, "Straight5");
                    if (!double.IsNaN(Dims.OffsetBottom1)) AddDimValueToDict(myTransaction2, myDict2, Dims.OffsetBottom1, "OffsetBottom1");
                    if (!double.IsNaN(Dims.OffsetBottom2)) AddDimValueToDict(myTransaction2, myDict2, Dims.OffsetBottom2, "OffsetBottom2");
                    if (!double.IsNaN(Dims.OffsetBottom3)) AddDimValueToDict(myTransaction2, myDict2, Dims.OffsetBottom3, "OffsetBottom3");
                    if (!double.IsNaN(Dims.OffsetTop1)) AddDimValueToDict(myTransaction2, myDict2, Dims.OffsetTop1, "OffsetTop1");
                    if (!double.IsNaN(Dims.OffsetTop2)) AddDimValueToDict(myTransaction2, myDict2, Dims.OffsetTop2, "OffsetTop2");
                    if (!double.IsNaN(Dims.OffsetTop3)) AddDimValueToDict(myTransaction2, myDict2, Dims.OffsetTop3, "OffsetTop3");
                    if (!double.IsNaN(Dims.OffsetRight1)) AddDimValueToDict(myTransaction2, myDict2, Dims.OffsetRight1, "OffsetRight1");
                    if (!double.IsNaN(Dims.OffsetRight2)) AddDimValueToDict(myTransaction2, myDict2, Dims.OffsetRight2, "OffsetRight2");
                    if (!double.IsNaN(Dims.OffsetRight3)) AddDimValueToDict(myTransaction2, myDict2, Dims.OffsetRight3, "OffsetRight3");
                    if (!double.IsNaN(Dims.OffsetLeft1)) AddDimValueToDict(myTransaction2, myDict2, Dims.OffsetLeft1, "OffsetLeft1");
                    if (!double.IsNaN(Dims.OffsetLeft2)) AddDimValueToDict(myTransaction2, myDict2, Dims.OffsetLeft2, "OffsetLeft2");
                    if (!double.IsNaN(Dims.OffsetLeft3)) AddDimValueToDict(myTransaction2, myDict2, Dims.OffsetLeft3, "OffsetLeft3");
                    if (!double.IsNaN(Dims.Radius1)) AddDimValueToDict(myTransaction2, myDict2, Dims.Radius1, "Radius1");
                    if (!double.IsNaN(Dims.Radius2)) AddDimValueToDict(myTransaction2, myDict2, Dims.Radius2, "Radius2");
                    if (!double.IsNaN(Dims.Radius3)) AddDimValueToDict(myTransaction2, myDict2, Dims.Radius3, "Radius3");
                    if (!double.IsNaN(Dims.Radius4)) AddDimValueToDict(myTransaction2, myDict2, Dims.Radius4, "Radius4");
                    if (!double.IsNaN(Dims.Length1)) AddDimValueToDict(myTransaction2, myDict2, Dims.Length1, "Length1");
                    if (!double.IsNaN(Dims.Length2)) AddDimValueToDict(myTransaction2, myDict2, Dims.Length2, "Length2");
                    if (!double.IsNaN(Dims.Length3)) AddDimValueToDict(myTransaction2, myDict2, Dims.Length3, "Length3");
                    if (!double.IsNaN(Dims.Length4)) AddDimValueToDict(myTransaction2, myDict2, Dims.Length4, "Length4");
                    // Option flags are stored as Bool values and only when not null, which keeps
                    // null distinct from false in the saved data.
                    if (Dims.Option1 != null) AddDimOptionValueToDict(myTransaction2, myDict2, (bool)Dims.Option1, "Option1");
                    if (Dims.Option2 != null) AddDimOptionValueToDict(myTransaction2, myDict2, (bool)Dims.Option2, "Option2");
                    if (Dims.Option3 != null) AddDimOptionValueToDict(myTransaction2, myDict2, (bool)Dims.Option3, "Option3");
                    if (Dims.Option4 != null) AddDimOptionValueToDict(myTransaction2, myDict2, (bool)Dims.Option4, "Option4");
                    myDictObject.RecordGraphicsModified(true);
                }
                catch { myTransaction2.Abort(); return false; }
                myTransaction2.Commit();
            }
            return true;
        }

        /// <summary>
        /// Writes every label of the six sides to DTDSDATA/LABEL/&lt;SIDE&gt; inside its own
        /// open-close transaction. DTDSDATA, LABEL and all six side dictionaries must already
        /// exist: a missing one makes GetAt throw, the transaction aborts and false comes back.
        /// CreateIfNotFound allows only new per-label entries inside a side dictionary. Errors for
        /// a single label are swallowed inside UpdateLabel_Single, so true does not mean each label
        /// was written.
        /// </summary>
        public Boolean UpdateLabelsNoTrans(Boolean CreateIfNotFound = false)
        {
            // Returns false without opening anything when the id is null or not valid.
            if ((ObjId.IsNull) || (!ObjId.IsValid)) return false;
            using (OpenCloseTransaction myTransaction2 = HostApplicationServices.WorkingDatabase.
                                                                TransactionManager.StartOpenCloseTransaction())
            {
                try
                {
                    // Opened for read. An entity with no extension dictionary makes the next
                    // GetObject fail, which ends in the abort path.
                    using (Entity myDictObject = (Entity)myTransaction2.GetObject(ObjId, OpenMode.ForRead))
                    {
                        using (DBDictionary acExtDictObj =
                            myTransaction2.GetObject(myDictObject.ExtensionDictionary, OpenMode.ForRead) as DBDictionary)
                        {
                            using (DBDictionary myDict =
                                (DBDictionary)myTransaction2.GetObject(acExtDictObj.GetAt("DTDSDATA"), OpenMode.ForRead))
                            {
                                using (DBDictionary labelDict =
                                    (DBDictionary)myTransaction2.GetObject(myDict.GetAt("LABEL"), OpenMode.ForRead))
                                {
                                    using (DBDictionary topDict =
                                        (DBDictionary)myTransaction2.GetObject(labelDict.GetAt("TOP"), OpenMode.ForRead))
                                    {
                                        // Labels are written in side order TOP, BOTTOM, LEFT,
                                        // RIGHT, FRONT, BACK; a null side set throws here and
                                        // aborts the whole update.
                                        foreach (SyncLabel thisLabelBase in Labels_Top.Values)
                                        {
                                            UpdateLabel_Single(myTransaction2, topDict, thisLabelBase, CreateIfNotFound);
                                        }
                                    }

                                    using (DBDictionary bottomDict =
                                        (DBDictionary)myTransaction2.GetObject(labelDict.GetAt("BOTTOM"), OpenMode.ForRead))
                                    {
                                        foreach (SyncLabel thisLabelBase in Labels_Bottom.Values)
                                        {
                                            UpdateLabel_Single(myTransaction2, bottomDict, thisLabelBase, CreateIfNotFound);
                                        }
                                    }

                                    using (DBDictionary leftDict =
                                        (DBDictionary)myTransaction2.GetObject(labelDict.GetAt("LEFT"), OpenMode.ForRead))
                                    {
                                        foreach (SyncLabel thisLabelBase in Labels_Left.Values)
                                        {
                                            UpdateLabel_Single(myTransaction2, leftDict, thisLabelBase, CreateIfNotFound);
                                        }
                                    }

                                    using (DBDictionary rightDict =
                                        (DBDictionary)myTransaction2.GetObject(labelDict.GetAt("RIGHT"), OpenMode.ForRead))
                                    {
                                        foreach (SyncLabel thisLabelBase in Labels_Right.Values)
                                        {
                                            UpdateLabel_Single(myTransaction2, rightDict, thisLabelBase, CreateIfNotFound);
                                        }
                                    }

                                    using (DBDictionary frontDict =
                                        (DBDictionary)myTransaction2.GetObject(labelDict.GetAt("FRONT"), OpenMode.ForRead))
                                    {
                                        foreach (SyncLabel thisLabelBase in Labels_Front.Values)
                                        {
                                            UpdateLabel_Single(myTransaction2, frontDict, thisLabelBase, CreateIfNotFound);
                                        }
                                    }

                                    using (DBDictionary backDict =
                                        (DBDictionary)myTransaction2.GetObject(labelDict.GetAt("BACK"), OpenMode.ForRead))
                                    {
                                        foreach (SyncLabel thisLabelBase in Labels_Back.Values)
                                        {
                                            UpdateLabel_Single(myTransaction2, backDict, thisLabelBase, CreateIfNotFound);
                                        }
                                    }
                                }
                            }
                        }

                        // The entity is upgraded to write only at the end, so
                        // RecordGraphicsModified can mark it for redraw after all label records
                        // have been written.
                        myDictObject.UpgradeOpen();
                        myDictObject.RecordGraphicsModified(true);
                    }
                }
                catch { myTransaction2.Abort(); return false; }
                myTransaction2.Commit();
            }
            return true;
        }
        /// <summary>
        /// Runs the same per-label write as UpdateLabelsNoTrans with CreateIfNotFound false, then
        /// returns the Top labels whose TextOn is true; labels on the other five sides are written
        /// but not added to the list. ObjId is not checked first, so an invalid id fails inside the
        /// try. Any failure aborts and returns null instead of an empty list, so callers must test
        /// for null.
        /// </summary>
        public List<SyncLabel> GetVisibleLabels()
        {
            List<SyncLabel> visibleLabels = new List<SyncLabel>();

            using (OpenCloseTransaction myTransaction2 = HostApplicationServices.WorkingDatabase.
                                                                TransactionManager.StartOpenCloseTransaction())
            {
                try
                {
                    using (Entity myDictObject = (Entity)myTransaction2.GetObject(ObjId, OpenMode.ForRead))
                    {
                        using (DBDictionary acExtDictObj =
                            myTransaction2.GetObject(myDictObject.ExtensionDictionary, OpenMode.ForRead) as DBDictionary)
                        {
                            using (DBDictionary myDict =
                                (DBDictionary)myTransaction2.GetObject(acExtDictObj.GetAt("DTDSDATA"), OpenMode.ForRead))
                            {
                                using (DBDictionary labelDict =
                                    (DBDictionary)myTransaction2.GetObject(myDict.GetAt("LABEL"), OpenMode.ForRead))
                                {
                                    using (DBDictionary topDict =
                                        (DBDictionary)myTransaction2.GetObject(labelDict.GetAt("TOP"), OpenMode.ForRead))
                                    {
                                        foreach (SyncLabel thisLabelBase in Labels_Top.Values)
                                        {
                                            UpdateLabel_Single(myTransaction2, topDict, thisLabelBase, false);
                                            // TextOn is read from the in-memory label, so the list
                                            // reflects the object's current state rather than the
                                            // stored record.
                                            if (thisLabelBase.TextOn) visibleLabels.Add(thisLabelBase);
                                        }
                                    }

                                    using (DBDictionary bottomDict =
                                        (DBDictionary)myTransaction2.GetObject(labelDict.GetAt("BOTTOM"), OpenMode.ForRead))
                                    {
                                        foreach (SyncLabel thisLabelBase in Labels_Bottom.Values)
                                        {
                                            UpdateLabel_Single(myTransaction2, bottomDict, thisLabelBase, false);
                                        }
                                    }

                                    using (DBDictionary leftDict =
                                        (DBDictionary)myTransaction2.GetObject(labelDict.GetAt("LEFT"), OpenMode.ForRead))
                                    {
                                        foreach (SyncLabel thisLabelBase in Labels_Left.Values)
                                        {
                                            UpdateLabel_Single(myTransaction2, leftDict, thisLabelBase, false);
                                        }
                                    }

                                    using (DBDictionary rightDict =
                                        (DBDictionary)myTransaction2.GetObject(labelDict.GetAt("RIGHT"), OpenMode.ForRead))
                                    {
                                        foreach (SyncLabel thisLabelBase in Labels_Right.Values)
                                        {
                                            UpdateLabel_Single(myTransaction2, rightDict, thisLabelBase, false);
                                        }
                                    }

                                    using (DBDictionary frontDict =
                                        (DBDictionary)myTransaction2.GetObject(labelDict.GetAt("FRONT"), OpenMode.ForRead))
                                    {
                                        foreach (SyncLabel thisLabelBase in Labels_Front.Values)
                                        {
                                            UpdateLabel_Single(myTransaction2, frontDict, thisLabelBase, false);
                                        }
                                    }

                                    using (DBDictionary backDict =
                                        (DBDictionary)myTransaction2.GetObject(labelDict.GetAt("BACK"), OpenMode.ForRead))
                                    {
                                        foreach (SyncLabel thisLabelBase in Labels_Back.Values)
                                        {
                                            UpdateLabel_Single(myTransaction2, backDict, thisLabelBase, false);
                                        }
                                    }
                                }
                            }
                        }

                        // This call upgrades the entity and marks its graphics modified like the
                        // update methods, because the label records above may have been rewritten.
                        myDictObject.UpgradeOpen();
                        myDictObject.RecordGraphicsModified(true);
                    }
                }
                catch { myTransaction2.Abort(); return null; }
                myTransaction2.Commit();
            }
            return visibleLabels;
        }

        /// <summary>
        /// Performs the label write inside the caller's open-close transaction on the entity the
        /// caller already opened, and neither commits nor aborts. On failure it returns false, and
        /// any records already changed stay pending in the caller's transaction. ObjId is only
        /// checked for null and validity; thisDtObject is the entity actually read.
        /// </summary>
        public Boolean UpdateLabelsTrans(OpenCloseTransaction trans, Entity thisDtObject)
        {
            if ((ObjId.IsNull) || (!ObjId.IsValid)) return false;
            List<SyncLabel> visibleLabels = new List<SyncLabel>();
            try
            {
                // thisDtObject must already have an extension dictionary with DTDSDATA/LABEL and
                // all six sides; otherwise GetObject or GetAt throws and the method returns false.
                using (DBDictionary acExtDictObj = (DBDictionary)trans.GetObject(thisDtObject.ExtensionDictionary, OpenMode.ForRead))
                {
                    using (DBDictionary myDict = (DBDictionary)trans.GetObject(acExtDictObj.GetAt("DTDSDATA"), OpenMode.ForRead))
                    {
                        using (DBDictionary labelDict = (DBDictionary)trans.GetObject(myDict.GetAt("LABEL"), OpenMode.ForRead))
                        {
                            using (DBDictionary topDict = (DBDictionary)trans.GetObject(labelDict.GetAt("TOP"), OpenMode.ForRead))
                            {
                                foreach (SyncLabel thisLabelBase in Labels_Top.Values)
                                {
                                    UpdateLabel_Single(trans, topDict, thisLabelBase, false);
                                    if (thisLabelBase.TextOn) visibleLabels.Add(thisLabelBase);
                                }
                            }

                            using (DBDictionary bottomDict = (DBDictionary)trans.GetObject(labelDict.GetAt("BOTTOM"), OpenMode.ForRead))
                            {
                                foreach (SyncLabel thisLabelBase in Labels_Bottom.Values)
                                {
                                    UpdateLabel_Single(trans, bottomDict, thisLabelBase, false);
                                }
                            }

                            using (DBDictionary leftDict = (DBDictionary)trans.GetObject(labelDict.GetAt("LEFT"), OpenMode.ForRead))
                            {
                                foreach (SyncLabel thisLabelBase in Labels_Left.Values)
                                {
                                    UpdateLabel_Single(trans, leftDict, thisLabelBase, false);
                                }
                            }

                            using (DBDictionary rightDict = (DBDictionary)trans.GetObject(labelDict.GetAt("RIGHT"), OpenMode.ForRead))
                            {
                                foreach (SyncLabel thisLabelBase in Labels_Right.Values)
                                {
                                    UpdateLabel_Single(trans, rightDict, thisLabelBase, false);
                                }
                            }

                            using (DBDictionary frontDict = (DBDictionary)trans.GetObject(labelDict.GetAt("FRONT"), OpenMode.ForRead))
                            {
                                foreach (SyncLabel thisLabelBase in Labels_Front.Values)
                                {
                                    UpdateLabel_Single(trans, frontDict, thisLabelBase, false);
                                }
                            }

                            using (DBDictionary backDict = (DBDictionary)trans.GetObject(labelDict.GetAt("BACK"), OpenMode.ForRead))
                            {
                                foreach (SyncLabel thisLabelBase in Labels_Back.Values)
                                {
                                    UpdateLabel_Single(trans, backDict, thisLabelBase, false);
                                }
                            }
                        }
                    }
                }

                // The caller may pass the entity open for read; it is upgraded only when it is not
                // already write-enabled.
                if (!thisDtObject.IsWriteEnabled)
                {
                    thisDtObject.UpgradeOpen();
                }
                thisDtObject.RecordGraphicsModified(true);
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Writes one label into a side dictionary under its LabelName. When the entry is missing
        /// and creation is allowed, it builds a label dictionary holding a PARENT Xrecord with 14
        /// values in a fixed order, plus one CHILD Xrecord per child flag. When the entry exists as
        /// a dictionary, it rewrites the PARENT values in place and leaves CHILD records as they
        /// are. Every exception is swallowed, so one failing label never stops the others.
        /// </summary>
        private void UpdateLabel_Single(OpenCloseTransaction trans, DBDictionary dirDict, SyncLabel thisLabelBase, Boolean CreateIfNotFound = false)
        {
            try
            {
                if (!dirDict.Contains(thisLabelBase.LabelName))
                {
                    // Without CreateIfNotFound, a label that is absent from the drawing is skipped
                    // silently.
                    if (CreateIfNotFound)
                    {
                        DBDictionary labelDict = new DBDictionary();
                        // The side dictionary arrives open for read and is upgraded only when a
                        // new entry has to be added.
                        if (!dirDict.IsWriteEnabled)
                        {
                            dirDict.UpgradeOpen();
                        }
                        dirDict.SetAt(thisLabelBase.LabelName, labelDict);
                        labelDict.TreatElementsAsHard = true;
                        trans.AddNewlyCreatedDBObject(labelDict, true);

                        // Slot order shared with the update branch below: 0 TextOn, 1 LeaderOn, 2
                        // TextPoint, 3 LeaderPoint, 4 TextPointDefault, 5 ConnWidthPoint, 6
                        // ConnDepthPoint, 7 AutoRotation, 8 ManualRotation, 9 ConnFollowIndex, 10
                        // ForceVertical, 11 SplitWDText, 12 TextValue, 13 AlternateTextValue.
                        // Points keep only X and Y; Z is always stored as 0.
                        ResultBuffer rbuff = new ResultBuffer(
                            new TypedValue((int)DxfCode.Bool, thisLabelBase.TextOn),
                            new TypedValue((int)DxfCode.Bool, thisLabelBase.LeaderOn),
                            new TypedValue((int)DxfCode.XCoordinate, new Point3d(
                                    thisLabelBase.TextPoint.X,
                                    thisLabelBase.TextPoint.Y,
                                    0)),
                            new TypedValue((int)DxfCode.XCoordinate, new Point3d(
                                    thisLabelBase.LeaderPoint.X,
                                    thisLabelBase.LeaderPoint.Y,
                                    0)),
                            new TypedValue((int)DxfCode.XCoordinate, new Point3d(
                                    thisLabelBase.TextPointDefault.X,
                                    thisLabelBase.TextPointDefault.Y,
                                    0)),
                            new TypedValue((int)DxfCode.XCoordinate, new Point3d(
                                    thisLabelBase.ConnWidthPoint.X,
                                    thisLabelBase.ConnWidthPoint.Y,
                                    0)),
                            new TypedValue((int)DxfCode.XCoordinate, new Point3d(
                                    thisLabelBase.ConnDepthPoint.X,
                                    thisLabelBase.ConnDepthPoint.Y,
                                    0)),
                            new TypedValue((int)DxfCode.Int32, thisLabelBase.AutoRotation),
                            new TypedValue((int)DxfCode.Real, thisLabelBase.ManualRotation),
                            new TypedValue((int)DxfCode.Int32, thisLabelBase.ConnFollowIndex),
                            new TypedValue((int)DxfCode.Bool, thisLabelBase.ForceVertical),
                            new TypedValue((int)DxfCode.Bool, thisLabelBase.SplitWDText),
                            new TypedValue((int)DxfCode.XTextString, thisLabelBase.TextValue),
                            new TypedValue((int)DxfCode.XTextString, thisLabelBase.AlternateTextValue)
                                );


                        Xrecord labelRecord = new Xrecord();
                        labelRecord.Data = rbuff;
                        labelDict.SetAt("PARENT", labelRecord);
                        trans.AddNewlyCreatedDBObject(labelRecord, true);

                        // Each child flag becomes its own Bool Xrecord named "CHILD" plus the
                        // child's key, so a child keyed "A" is stored as CHILDA.
                        if (thisLabelBase.Children != null)
                        {
                            foreach (string key in thisLabelBase.Children.Keys)
                            {
                                ResultBuffer rbuff2 = new ResultBuffer(
                                                                    new TypedValue((int)DxfCode.Bool, thisLabelBase.Children[key])
                                                                    );
                                Xrecord labelRecord2 = new Xrecord();
                                labelRecord2.Data = rbuff2;
                                labelDict.SetAt("CHILD" + key, labelRecord2);
                                trans.AddNewlyCreatedDBObject(labelRecord2, true);
                            }
                        }

                        labelDict.Dispose();
                        labelRecord.Dispose();
                        rbuff.Dispose();

                    }
                    else
                    {
                        return;
                    }
                }
                else if (dirDict.GetAt(thisLabelBase.LabelName).ObjectClass ==
                         RXObject.GetClass(typeof(DBDictionary)))
                {
                    // The label dictionary is only read, while the PARENT record is opened for
                    // write because its Data is replaced below.
                    using (DBDictionary labelDict = (DBDictionary)trans.GetObject(dirDict.GetAt(thisLabelBase.LabelName), OpenMode.ForRead))
                    {
                        using (Xrecord labelRecord = (Xrecord)trans.GetObject(labelDict.GetAt("PARENT"), OpenMode.ForWrite))
                        {
                            using (ResultBuffer rb = labelRecord.Data)
                            {
                                // Indexes 0 to 13 assume the record holds at least 14 values. A
                                // shorter record throws, the catch swallows the exception, and the
                                // label keeps its stored data unchanged.
                                TypedValue[] tvs = rb.AsArray();

                                // A slot whose stored type code is 0 is left exactly as stored;
                                // every other slot is overwritten with the current value of the
                                // same field, in the order used at creation.
                                if (tvs[0].TypeCode != 0)
                                {
                                    tvs[0] = new TypedValue((int)DxfCode.Bool, thisLabelBase.TextOn);
                                }

                                if (tvs[1].TypeCode != 0)
                                {
                                    tvs[1] = new TypedValue((int)DxfCode.Bool, thisLabelBase.LeaderOn);
                                }

                                if (tvs[2].TypeCode != 0)
                                {
                                    tvs[2] = new TypedValue((int)DxfCode.XCoordinate, new Point3d(
                                                thisLabelBase.TextPoint.X,
                                                thisLabelBase.TextPoint.Y,
                                                0));
                                }

                                if (tvs[3].TypeCode != 0)
                                {
                                    tvs[3] = new TypedValue((int)DxfCode.XCoordinate, new Point3d(
                                                thisLabelBase.LeaderPoint.X,
                                                thisLabelBase.LeaderPoint.Y,
                                                0));
                                }

                                if (tvs[4].TypeCode != 0)
                                {
                                    tvs[4] = new TypedValue((int)DxfCode.XCoordinate, new Point3d(
                                                thisLabelBase.TextPointDefault.X,
                                                thisLabelBase.TextPointDefault.Y,
                                                0));
                                }

                                if (tvs[5].TypeCode != 0)
                                {
                                    tvs[5] = new TypedValue((int)DxfCode.XCoordinate, new Point3d(
                                                thisLabelBase.ConnWidthPoint.X,
                                                thisLabelBase.ConnWidthPoint.Y,
                                                0));
                                }

                                if (tvs[6].TypeCode != 0)
                                {
                                    tvs[6] = new TypedValue((int)DxfCode.XCoordinate, new Point3d(
                                                thisLabelBase.ConnDepthPoint.X,
                                                thisLabelBase.ConnDepthPoint.Y,
                                                0));
                                }

                                if (tvs[7].TypeCode != 0)
                                {
                                    tvs[7] = new TypedValue((int)DxfCode.Int32, thisLabelBase.AutoRotation);
                                }

                                if (tvs[8].TypeCode != 0)
                                {
                                    tvs[8] = new TypedValue((int)DxfCode.Real, thisLabelBase.ManualRotation);
                                }

                                if (tvs[9].TypeCode != 0)
                                {
                                    tvs[9] = new TypedValue((int)DxfCode.Int32, thisLabelBase.ConnFollowIndex);
                                }

                                if (tvs[10].TypeCode != 0)
                                {
                                    tvs[10] = new TypedValue((int)DxfCode.Bool, thisLabelBase.ForceVertical);
                                }

                                if (tvs[11].TypeCode != 0)
                                {
                                    tvs[11] = new TypedValue((int)DxfCode.Bool, thisLabelBase.SplitWDText);
                                }

                                if (tvs[12].TypeCode != 0)
                                {
                                    tvs[12] = new TypedValue((int)DxfCode.XTextString, thisLabelBase.TextValue);
                                }

                                if (tvs[13].TypeCode != 0)
                                {
                                    tvs[13] = new TypedValue((int)DxfCode.XTextString, thisLabelBase.AlternateTextValue);
                                }

                                // Assigning a buffer rebuilt from the edited array is what
                                // persists the change; editing the array alone does not alter the
                                // record.
                                labelRecord.Data = new ResultBuffer(tvs);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Convenience overload that writes the XData without appending a new id.
        /// </summary>
        public Boolean UpdateXDataNoTrans(Entity thisFitting)
        {
            return UpdateXDataNoTrans(thisFitting, false);
        }

        /// <summary>
        /// Writes the object's XData onto an entity the caller has already opened, without a
        /// transaction of its own. This overload does not register "dtdsData": if the name is
        /// missing it returns false and leaves the entity as it was. The buffer is a 12-value
        /// header in FittingXDataIdentity order, then a 13-value block per connection, then the id
        /// string when updateId is true. Assigning it replaces the entity's existing dtdsData
        /// group.
        /// </summary>
        public Boolean UpdateXDataNoTrans(Entity thisFitting, Boolean updateId)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            try
            {
                // The entity may arrive open for read and must be writable before XData is
                // assigned.
                if (!thisFitting.IsWriteEnabled)
                {
                    thisFitting.UpgradeOpen();
                }

                RegAppTable acRegAppTbl;
                // The registered-application table is opened directly rather than through a
                // transaction, so it is closed on both paths before the method continues.
                acRegAppTbl = (RegAppTable)db.RegAppTableId.Open(OpenMode.ForRead);

                if (acRegAppTbl.Has("dtdsData") == false)
                {
                    acRegAppTbl.Close();
                    return false;
                }
                acRegAppTbl.Close();
                ResultBuffer resultBuffer;
                resultBuffer = new ResultBuffer();
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, "dtdsData"));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, ObjectName));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, ObjectType));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, ObjectContext));
                // Points use the world-position code, which moves, scales, rotates and mirrors
                // with the entity. The vectors use the world-direction code, which rotates and
                // mirrors but is not scaled or moved, so the stored values follow entity
                // transforms.
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXCoordinate, this.Location));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(this.Direction.X, this.Direction.Y, this.Direction.Z)));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(this.Normal.X, this.Normal.Y, this.Normal.Z)));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXCoordinate, Bounds.BasePoint));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(this.Bounds.Direction1.X, this.Bounds.Direction1.Y, this.Bounds.Direction1.Z)));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(this.Bounds.Direction2.X, this.Bounds.Direction2.Y, this.Bounds.Direction2.Z)));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(this.Bounds.Direction3.X, this.Bounds.Direction3.Y, this.Bounds.Direction3.Z)));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, ObjectVersion));
                // Each connection contributes 13 values in this order: index, context, type, two
                // size slots, location, direction, normal, sex, connection size, jog size, the
                // connected entity's handle and the connection direction. The fixed block length
                // lets a reader step through connections by position.
                foreach (DtConnection DtConn in Connections.Values)
                {
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, DtConn.ConnIndex));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, DtConn.ConnContext));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, DtConn.ConnType));
                    // Round and pipe connections store the diameter and then a 0 placeholder in
                    // the two size slots; any other context stores width then depth. A round of
                    // diameter 12 gives 12, 0, and a width of 20 with depth 10 gives 20, 10, so
                    // every block keeps the same length.
                    if ((DtConn.ConnContext == DtConnection.DuctConnectionContext.Round) |
                        (DtConn.ConnContext == DtConnection.DuctConnectionContext.Pipe))
                    {
                        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, DtConn.Diameter));
                        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, 0));
                    }
                    else
                    {
                        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, DtConn.Width));
                        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, DtConn.Depth));
                    }
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXCoordinate, DtConn.Location));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(DtConn.Direction.X, DtConn.Direction.Y, DtConn.Direction.Z)));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(DtConn.Normal.X, DtConn.Normal.Y, DtConn.Normal.Z)));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, DtConn.ConnSex));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, DtConn.ConnSize));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, DtConn.JogSize));
                    // The connected entity is stored by handle, which stays the same across saving
                    // and reopening the drawing, whereas an ObjectId is only valid within one
                    // session.
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataHandle, DtConn.ConnectedToId.Handle));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, DtConn.ConnDirection));
                }
                // The appended id is the text form of a freshly constructed SyroDexId, not the
                // DtId field, and it follows all connection blocks.
                if (updateId)
                {
                    SyroDexId id = new SyroDexId();
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, id.ToString()));
                }
                thisFitting.XData = resultBuffer;
                resultBuffer.Dispose();
                thisFitting.RecordGraphicsModified(true);
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Opens the entity by ObjId in its own open-close transaction, registers "dtdsData" when
        /// missing, and writes the same header and connection blocks as the entity overload, never
        /// appending an id. Aborts and returns false on any exception, including a null Bounds.
        /// </summary>
        public Boolean UpdateXDataNoTrans()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            if (!ObjId.IsValid) return false;
            using (OpenCloseTransaction myTransaction2 = HostApplicationServices.WorkingDatabase.TransactionManager.StartOpenCloseTransaction())
            {
                try
                {
                    Entity myEntity;
                    myEntity = (Entity)myTransaction2.GetObject(ObjId, OpenMode.ForRead);
                    // Opened for read and then upgraded, so the entity is write-enabled before its
                    // XData is replaced.
                    myEntity.UpgradeOpen();
                    RegAppTable acRegAppTbl;
                    acRegAppTbl = (RegAppTable)myTransaction2.GetObject(db.RegAppTableId, OpenMode.ForRead);
                    if (acRegAppTbl.Has("dtdsData") == false)
                    {
                        acRegAppTbl.UpgradeOpen();
                        RegAppTableRecord regAppTblRec = new RegAppTableRecord();
                        regAppTblRec.Name = "dtdsData";
                        acRegAppTbl.Add(regAppTblRec);
                        myTransaction2.AddNewlyCreatedDBObject(regAppTblRec, true);
                    }

                    ResultBuffer resultBuffer;
                    resultBuffer = new ResultBuffer();
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, "dtdsData"));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, ObjectName));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, ObjectType));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, ObjectContext));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXCoordinate, this.Location));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(this.Direction.X, this.Direction.Y, this.Direction.Z)));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(this.Normal.X, this.Normal.Y, this.Normal.Z)));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXCoordinate, Bounds.BasePoint));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(this.Bounds.Direction1.X, this.Bounds.Direction1.Y, this.Bounds.Direction1.Z)));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(this.Bounds.Direction2.X, this.Bounds.Direction2.Y, this.Bounds.Direction2.Z)));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(this.Bounds.Direction3.X, this.Bounds.Direction3.Y, this.Bounds.Direction3.Z)));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, ObjectVersion));
                    foreach (DtConnection DtConn in Connections.Values)
                    {
                        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, DtConn.ConnIndex));
                        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, DtConn.ConnContext));
                        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, DtConn.ConnType));
                        if ((DtConn.ConnContext == DtConnection.DuctConnectionContext.Round) || (DtConn.ConnContext == DtConnection.DuctConnectionContext.Pipe))
                        {
                            resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, DtConn.Diameter));
                            resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, 0));
                        }
                        else
                        {
                            resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, DtConn.Width));
                            resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, DtConn.Depth));
                        }
                        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXCoordinate, DtConn.Location));
                        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(DtConn.Direction.X, DtConn.Direction.Y, DtConn.Direction.Z)));
                        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(DtConn.Normal.X, DtConn.Normal.Y, DtConn.Normal.Z)));
                        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, DtConn.ConnSex));
                        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, DtConn.ConnSize));
                        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, DtConn.JogSize));
                        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataHandle, DtConn.ConnectedToId.Handle));
                        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, DtConn.ConnDirection));
                    }
                    myEntity.XData = resultBuffer;
                    resultBuffer.Dispose();
                    myEntity.RecordGraphicsModified(true);
                }
                catch { myTransaction2.Abort(); return false; }
                myTransaction2.Commit();
            }
            return true;
        }

        /// <summary>
        /// Transaction-bound variant that uses the caller's open-close transaction and entity,
        /// registers "dtdsData" through that transaction when missing, and leaves commit or abort
        /// to the caller. Its buffer matches UpdateXDataNoTrans() with no id slot. ObjId is only
        /// checked for validity; the data goes onto thisFitting.
        /// </summary>
        public Boolean UpdateXDataTrans(OpenCloseTransaction trans, Entity thisFitting)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            if (!ObjId.IsValid) return false;
            try
            {
                if (!thisFitting.IsWriteEnabled)
                {
                    thisFitting.UpgradeOpen();
                }
                RegAppTable acRegAppTbl;
                acRegAppTbl = (RegAppTable)trans.GetObject(db.RegAppTableId, OpenMode.ForRead);

                if (acRegAppTbl.Has("dtdsData") == false)
                {
                    acRegAppTbl.UpgradeOpen();
                    RegAppTableRecord regAppTblRec = new RegAppTableRecord();
                    regAppTblRec.Name = "dtdsData";
                    acRegAppTbl.Add(regAppTblRec);
                    trans.AddNewlyCreatedDBObject(regAppTblRec, true);
                }

                ResultBuffer resultBuffer;
                resultBuffer = new ResultBuffer();
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, "dtdsData"));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, ObjectName));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, ObjectType));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, ObjectContext));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXCoordinate, this.Location));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(this.Direction.X, this.Direction.Y, this.Direction.Z)));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(this.Normal.X, this.Normal.Y, this.Normal.Z)));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXCoordinate, Bounds.BasePoint));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(this.Bounds.Direction1.X, this.Bounds.Direction1.Y, this.Bounds.Direction1.Z)));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(this.Bounds.Direction2.X, this.Bounds.Direction2.Y, this.Bounds.Direction2.Z)));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(this.Bounds.Direction3.X, this.Bounds.Direction3.Y, this.Bounds.Direction3.Z)));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, ObjectVersion));
                foreach (DtConnection DtConn in Connections.Values)
                {
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, DtConn.ConnIndex));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, DtConn.ConnContext));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, DtConn.ConnType));
                    if ((DtConn.ConnContext == DtConnection.DuctConnectionContext.Round) || (DtConn.ConnContext == DtConnection.DuctConnectionContext.Pipe))
                    {
                        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, DtConn.Diameter));
                        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, 0));
                    }
                    else
                    {
                        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, DtConn.Width));
                        resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, DtConn.Depth));
                    }
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXCoordinate, DtConn.Location));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(DtConn.Direction.X, DtConn.Direction.Y, DtConn.Direction.Z)));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXDir, new Point3d(DtConn.Normal.X, DtConn.Normal.Y, DtConn.Normal.Z)));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, DtConn.ConnSex));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, DtConn.ConnSize));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataReal, DtConn.JogSize));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataHandle, DtConn.ConnectedToId.Handle));
                    resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, DtConn.ConnDirection));
                }
                thisFitting.XData = resultBuffer;
                resultBuffer.Dispose();
                thisFitting.RecordGraphicsModified(true);
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Saves the access ids into DTDSDATA/ACCESS inside its own transaction, and DTDSDATA must
        /// already exist. When it does not, the method returns from inside the using block without
        /// committing, so the disposed transaction rolls back everything it did, including a
        /// just-registered application name or extension dictionary. An existing ACCESS record is
        /// reused and a missing one is created.
        /// </summary>
        public Boolean UpdateAccessData()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            if (!ObjId.IsValid) return false;
            using (Transaction myTransaction2 = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                try
                {
                    Entity myDictObject = (Entity)myTransaction2.GetObject(ObjId, OpenMode.ForWrite);
                    RegAppTable acRegAppTbl;
                    acRegAppTbl = (RegAppTable)myTransaction2.GetObject(db.RegAppTableId, OpenMode.ForRead);
                    if (acRegAppTbl.Has("dtdsData") == false)
                    {
                        acRegAppTbl.UpgradeOpen();
                        RegAppTableRecord regAppTblRec = new RegAppTableRecord();
                        regAppTblRec.Name = "dtdsData";
                        acRegAppTbl.Add(regAppTblRec);
                        myTransaction2.AddNewlyCreatedDBObject(regAppTblRec, true);
                    }
                    if (myDictObject.ExtensionDictionary.IsNull) myDictObject.CreateExtensionDictionary();
                    DBDictionary acExtDictObj =
                        (DBDictionary)myTransaction2.GetObject(myDictObject.ExtensionDictionary, OpenMode.ForWrite);

                    DBDictionary myDict;
                    try
                    {
                        myDict = (DBDictionary)myTransaction2.GetObject(acExtDictObj.GetAt("DTDSDATA"), OpenMode.ForWrite);
                    }
                    catch
                    {
                        return false;
                    }

                    Xrecord xRecord;

                    if (myDict.Contains("ACCESS"))
                    {
                        xRecord = (Xrecord)myTransaction2.GetObject(myDict.GetAt("ACCESS"), OpenMode.ForWrite);
                    }
                    else
                    {
                        xRecord = new Xrecord();
                        myDict.SetAt("ACCESS", xRecord);
                        myTransaction2.AddNewlyCreatedDBObject(xRecord, true);
                    }

                    // Data is written only when AccessGroupId is set: value 0 is the group id and
                    // values 1..n are the solids in collection order, all as soft pointers. A
                    // group with two solids gives a three-value record. With a null group the
                    // record keeps whatever data it had, or stays empty when it was just created.
                    if(!AccessGroupId.IsNull)
                    {
                        TypedValue[] tvs=new TypedValue[AccessSolidIdCollection.Count+1];
                        tvs[0] = new TypedValue((int)DxfCode.SoftPointerId, AccessGroupId);
                        for (int i = 0; i <= AccessSolidIdCollection.Count - 1; i++)
                        {
                            tvs[i+1] = new TypedValue((int)DxfCode.SoftPointerId, AccessSolidIdCollection[i]);
                        }
                        using (ResultBuffer xrecBuffer = new ResultBuffer(tvs))
                        {
                            xRecord.Data = xrecBuffer;
                        }
                    }

                    myDictObject.RecordGraphicsModified(true);
                }
                catch { myTransaction2.Abort(); return false; }
                myTransaction2.Commit();
            }
            return true;
        }
        /// <summary>
        /// Writes the four layer names into GELAYERABLE, a sibling of DTDSDATA in the extension
        /// dictionary, inside its own open-close transaction. Each name becomes a one-value text
        /// Xrecord under OBJLAYERNAME, TEXTLAYERNAME, NUMLAYERNAME or ELEVLAYERNAME. SetAt on an
        /// existing name replaces that entry, so repeated calls keep one record per key. The
        /// registered-application table is not touched.
        /// </summary>
        public Boolean UpdateLayerable()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            if (!ObjId.IsValid) return false;
            using (OpenCloseTransaction myTransaction2 = db.TransactionManager.StartOpenCloseTransaction())
            {
                try
                {
                    Entity myDictObject = (Entity)myTransaction2.GetObject(ObjId, OpenMode.ForWrite);
                    if (myDictObject.ExtensionDictionary.IsNull) myDictObject.CreateExtensionDictionary();
                    DBDictionary acExtDictObj =
                        myTransaction2.GetObject(myDictObject.ExtensionDictionary, OpenMode.ForWrite) as DBDictionary;

                    if (acExtDictObj == null)
                    {
                        myTransaction2.Abort();
                        return false;
                    }

                    DBDictionary myDict;
                    // A missing GELAYERABLE makes GetAt throw, and the catch creates and registers
                    // a new dictionary.
                    try
                    {
                        myDict = (DBDictionary)myTransaction2.GetObject(acExtDictObj.GetAt("GELAYERABLE"), OpenMode.ForWrite);
                    }
                    catch
                    {
                        myDict = new DBDictionary();
                        acExtDictObj.SetAt("GELAYERABLE", myDict);
                        myDict.TreatElementsAsHard = true;
                        myTransaction2.AddNewlyCreatedDBObject(myDict, true);
                    }

                    ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.XTextString, ObjectsLayerName));
                    Xrecord xRecord = new Xrecord();
                    xRecord.Data = rb;
                    myDict.SetAt("OBJLAYERNAME", xRecord);
                    myTransaction2.AddNewlyCreatedDBObject(xRecord, true);
                    rb.Dispose();
                    xRecord.Dispose();

                    rb = new ResultBuffer(new TypedValue((int)DxfCode.XTextString, TextLayerName));
                    xRecord = new Xrecord();
                    xRecord.Data = rb;
                    myDict.SetAt("TEXTLAYERNAME", xRecord);
                    myTransaction2.AddNewlyCreatedDBObject(xRecord, true);
                    rb.Dispose();
                    xRecord.Dispose();

                    rb = new ResultBuffer(new TypedValue((int)DxfCode.XTextString, NumberLayerName));
                    xRecord = new Xrecord();
                    xRecord.Data = rb;
                    myDict.SetAt("NUMLAYERNAME", xRecord);
                    myTransaction2.AddNewlyCreatedDBObject(xRecord, true);
                    rb.Dispose();
                    xRecord.Dispose();

                    rb = new ResultBuffer(new TypedValue((int)DxfCode.XTextString, ElevationLayerName));
                    xRecord = new Xrecord();
                    xRecord.Data = rb;
                    myDict.SetAt("ELEVLAYERNAME", xRecord);
                    myTransaction2.AddNewlyCreatedDBObject(xRecord, true);
                    rb.Dispose();
                    xRecord.Dispose();

                    myDictObject.RecordGraphicsModified(true);
                }
                catch { myTransaction2.Abort(); return false; }
                myTransaction2.Commit();
            }
            return true;
        }

        /// <summary>
        /// Writes the same four records as the parameterless overload, through the caller's
        /// transaction on an entity the caller opened; nothing is committed here. The entity must
        /// be write-enabled when it has no extension dictionary yet, because
        /// CreateExtensionDictionary needs write access.
        /// </summary>
        public Boolean UpdateLayerable(Transaction trans, Entity thisFitting)
        {
            try
            {
                if (thisFitting.ExtensionDictionary.IsNull) thisFitting.CreateExtensionDictionary();

                using (DBDictionary acExtDictObj = (DBDictionary)trans.GetObject(thisFitting.ExtensionDictionary, OpenMode.ForWrite))
                {
                    if (acExtDictObj == null)
                        return false;
                    DBDictionary myDict;
                    try
                    {
                        // Contains decides between reuse and creation. The catch repeats the
                        // creation path when opening the existing entry fails, so a non-dictionary
                        // entry under that name is replaced.
                        if (acExtDictObj.Contains("GELAYERABLE"))
                        {
                            myDict = (DBDictionary)trans.GetObject(acExtDictObj.GetAt("GELAYERABLE"),
                                                                    OpenMode.ForWrite);
                        }
                        else
                        {
                            myDict = new DBDictionary();
                            acExtDictObj.SetAt("GELAYERABLE", myDict);
                            myDict.TreatElementsAsHard = true;
                            trans.AddNewlyCreatedDBObject(myDict, true);
                        }
                    }
                    catch
                    {
                        myDict = new DBDictionary();
                        acExtDictObj.SetAt("GELAYERABLE", myDict);
                        myDict.TreatElementsAsHard = true;
                        trans.AddNewlyCreatedDBObject(myDict, true);
                    }

                    using (myDict)
                    {
                        using (ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.XTextString, ObjectsLayerName)))
                        {
                            using (Xrecord xRecord = new Xrecord())
                            {
                                xRecord.Data = rb;
                                myDict.SetAt("OBJLAYERNAME", xRecord);
                                trans.AddNewlyCreatedDBObject(xRecord, true);
                            }
                        }

                        using (ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.XTextString, TextLayerName)))
                        {
                            using (Xrecord xRecord = new Xrecord())
                            {
                                xRecord.Data = rb;
                                myDict.SetAt("TEXTLAYERNAME", xRecord);
                                trans.AddNewlyCreatedDBObject(xRecord, true);
                            }
                        }

                        using (ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.XTextString, NumberLayerName)))
                        {
                            using (Xrecord xRecord = new Xrecord())
                            {
                                xRecord.Data = rb;
                                myDict.SetAt("NUMLAYERNAME", xRecord);
                                trans.AddNewlyCreatedDBObject(xRecord, true);
                            }
                        }

                        using (ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.XTextString, ElevationLayerName)))
                        {
                            using (Xrecord xRecord = new Xrecord())
                            {
                                xRecord.Data = rb;
                                myDict.SetAt("ELEVLAYERNAME", xRecord);
                                trans.AddNewlyCreatedDBObject(xRecord, true);
                            }
                        }
                        thisFitting.RecordGraphicsModified(true);
                    }
                }
            }
            catch { return false; }

            return true;
        }
        /// <summary>
        /// Adds one Xrecord holding a single Real under DimName, for example "Radius1" with 12.0.
        /// The dictionary must be open for write, and the record is registered with the transaction
        /// right after it is added.
        /// </summary>
        private void AddDimValueToDict(Transaction trans, DBDictionary DimDictionary, double DimValue, String DimName)
        {
            using (ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.Real, DimValue)))
            {
                using (Xrecord xRecord = new Xrecord())
                {
                    xRecord.Data = rb;
                    DimDictionary.SetAt(DimName, xRecord);
                    trans.AddNewlyCreatedDBObject(xRecord, true);
                }
            }
        }
        /// <summary>
        /// Stores a Bool the same way AddDimValueToDict stores a Real; only non-null options reach
        /// it, so saved options are always true or false.
        /// </summary>
        private void AddDimOptionValueToDict(Transaction trans, DBDictionary DimDictionary, Boolean OptionValue, String DimName)
        {
            using (ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.Bool, OptionValue)))
            {
                using (Xrecord xRecord = new Xrecord())
                {
                    xRecord.Data = rb;
                    DimDictionary.SetAt(DimName, xRecord);
                    trans.AddNewlyCreatedDBObject(xRecord, true);
                }
            }
        }

        #endregion //DB API Methods

        /// <summary>
        /// Sets all six label sets to null, not to empty dictionaries. CopyTo copes with that, but
        /// UpdateLabelsNoTrans, UpdateLabelsTrans and GetVisibleLabels enumerate each set and end
        /// on their failure path while any set is null, so the sets need new dictionaries before
        /// those methods can succeed.
        /// </summary>
        public void ClearLabels()
        {
            this.Labels_Top = null;
            this.Labels_Bottom = null;
            this.Labels_Right = null;
            this.Labels_Left = null;
            this.Labels_Front = null;
            this.Labels_Back = null;
        }
        #endregion //Methods
    }
}

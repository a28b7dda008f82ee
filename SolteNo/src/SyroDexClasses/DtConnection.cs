/*
 * Holds the data for one connection point of a duct or pipe part: its shape context, joint type,
 * size, placement vectors, sex, flow direction and the ObjectId it is joined to. Size is kept
 * either as a Diameter or as a Width and Depth pair, with NaN marking the fields not in use, and
 * the constructors choose between them from the depth argument. The enums give each property or
 * option a fixed numeric code. The helper methods return the mating sex, a short text label for
 * the joint type (which ToString also uses) and field-by-field copies.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace SolteNo.SyroDexClasses
{
    /// <summary>
    /// All state is in public fields with no validation, so a caller can break the rule that only
    /// one size form is set.
    /// </summary>
    public class DtConnection
    {
        #region Enumerations

        /// <summary>
        /// Numbers each connection property. Width and Diameter both map to 3 because a connection
        /// carries only one of them, as the constructors arrange, so the code 3 alone cannot tell
        /// which one is meant.
        /// </summary>
        public enum ConnectionXdataIdentity
        {
            Index = 0,
            Context = 1,
            Type = 2,
            Width = 3,
            Diameter = 3,
            Depth = 4,
            Location = 5,
            Direction = 6,//Connection direction relative to the Body.
            Normal = 7,
            Sex = 8,
            Size = 9,
            Jog = 10,
            ConnectedTo = 11,
            FlowDirection = 12,
        }

        public enum DuctConnectionContext
        {
            Undefined = 0,
            Rectangular = 1,
            Round = 2,
            Spiral = 3,
            Triangular = 4,
            Pipe = 10
        }

        /// <summary>
        /// Values fall in separate numeric ranges (1–16, 101, 201–209, 301, 999). Auto is the
        /// default for ConnType, and translateConnTypeToAbbr maps each value to a label.
        /// </summary>
        public enum DuctConnectionType
        {
            Undefined = 0,
            SlipDrive = 1,
            DriveSlip = 2,
            Slip4 = 3,
            Slips = 4,  //S&D
            TDF = 5,		// T-bar drive frame
            TDC = 6,    // T-bar drive clip
            DM = 7,
            Ward = 8,
            Flange = 9,
            Raw = 10,//No connection
            Hammerlock = 11,
            InsideTap = 12,
            Hem = 13,

            BELL0_5 = 14,
            BELL0_75 = 15,
            BELL1_0 = 16,

            Slip = 101,
            Beaded = 201,
            Accuflange = 202,
            EZflange = 203,
            Keating = 204,
            Companion = 205,
            Vanstone = 206,
            Crimped = 207,
            Coupling = 208,
            QuickFit = 209,
            Collar = 301,
            Auto = 999
        }


        public enum DuctConnectionSex
        {
            Undefined = 0,
            Male = 1,
            Female = 2
        }


        /// <summary>
        /// Bidirectional is 0, so a connection whose ConnDirection is never assigned, as with the
        /// parameterless constructor, reads as Bidirectional.
        /// </summary>
        public enum DuctConnectionDirection
        {
            Bidirectional = 0,
            Inlet = 1,
            Outlet = 2
        }

        public int ConnIndex;
        public DuctConnectionContext ConnContext;
        public DuctConnectionType ConnType = DuctConnectionType.Auto;
        public double Width = System.Double.NaN;//Check if it is NaN to determine whether it has value.
        public double Depth = System.Double.NaN;
        public double Diameter = System.Double.NaN;
        public Point3d Location;
        public Vector3d Direction;//Connection direction relative to the Body.
        public Vector3d Normal;
        public DuctConnectionSex ConnSex;
        public double ConnSize;
        public double JogSize;
        public ObjectId ConnectedToId = ObjectId.Null;
        public DuctConnectionDirection ConnDirection;
        /// <summary>
        /// Only the fourteen-argument constructor can set this to something other than zero. The
        /// other two constructors reset it to 0.
        /// </summary>
        public double ConnectorGrowth;

        #endregion


        #region Constructors

        /// <summary>
        /// Stores a connection with ConnectorGrowth set to 0. When mDepth is NaN or 0 the size is
        /// treated as round, so mWidthDiam goes to Diameter and Width and Depth become NaN;
        /// otherwise mWidthDiam is the width. For example, (12, 0) gives Diameter 12 and Width NaN,
        /// while (12, 8) gives Width 12, Depth 8 and Diameter NaN. ConnContext is stored but does
        /// not affect this choice.
        /// </summary>
        public DtConnection(int mIndex, DuctConnectionContext mConnContext, DuctConnectionType mConnType,
            double mWidthDiam, double mDepth, Point3d mLoc,
            Vector3d mDir, Vector3d mNorm, DuctConnectionSex mSex,
            double mSize, double mJog, ObjectId mConnId, DuctConnectionDirection mDirect)
        {
            ConnContext = mConnContext;
            ConnType = mConnType;
            // Afterwards exactly one size form is non-NaN unless mWidthDiam is itself NaN. Code
            // that checks these fields for NaN depends on this.
            if ((double.IsNaN(mDepth)) || (mDepth == 0))
            {
                Diameter = mWidthDiam;
                Width = System.Double.NaN;
                Depth = System.Double.NaN;
            }
            else
            {
                Width = mWidthDiam;
                Depth = mDepth;
                Diameter = System.Double.NaN;
            }

            Location = mLoc;
            Direction = mDir;
            Normal = mNorm;
            ConnIndex = mIndex;
            ConnSize = mSize;
            ConnSex = mSex;
            JogSize = mJog;
            ConnectedToId = mConnId;
            ConnDirection = mDirect;
            ConnectorGrowth = 0;
        }


        /// <summary>
        /// Same as the thirteen-argument constructor, including the round-or-rectangular depth
        /// rule, but it also stores mConnectorGrowth.
        /// </summary>
        public DtConnection(int mIndex, DuctConnectionContext mConnContext, DuctConnectionType mConnType,
            double mWidthDiam, double mDepth, Point3d mLoc,
            Vector3d mDir, Vector3d mNorm, DuctConnectionSex mSex,
            double mSize, double mJog, ObjectId mConnId, DuctConnectionDirection mDirect, double mConnectorGrowth)
        {
            ConnContext = mConnContext;
            ConnType = mConnType;
            if ((double.IsNaN(mDepth)) || (mDepth == 0))
            {
                Diameter = mWidthDiam;
                Width = System.Double.NaN;
                Depth = System.Double.NaN;
            }
            else
            {
                Width = mWidthDiam;
                Depth = mDepth;
                Diameter = System.Double.NaN;
            }

            Location = mLoc;
            Direction = mDir;
            Normal = mNorm;
            ConnIndex = mIndex;
            ConnSize = mSize;
            ConnSex = mSex;
            JogSize = mJog;
            ConnectedToId = mConnId;
            ConnDirection = mDirect;
            ConnectorGrowth = mConnectorGrowth;
        }


        /// <summary>
        /// Creates an empty connection: all three sizes are NaN, the type is Auto, the context and
        /// sex are Undefined, and ConnectedToId is Null. Location, Direction, Normal and
        /// ConnDirection are not assigned, so they keep their defaults (origin, zero vectors and
        /// Bidirectional). Clone builds on this and then overwrites every field.
        /// </summary>
        public DtConnection()
        {
            ConnContext = DuctConnectionContext.Undefined;
            ConnType = DuctConnectionType.Auto;
            Width = System.Double.NaN;
            Depth = System.Double.NaN;
            Diameter = System.Double.NaN;
            ConnIndex = 0;
            ConnSize = 0;
            ConnSex = DuctConnectionSex.Undefined;
            JogSize = 0;
            ConnectedToId = ObjectId.Null;
            ConnectorGrowth = 0;
        }
        #endregion


        /// <summary>
        /// Returns the sex a mating connection needs: Male gives Female and Female gives Male.
        /// Undefined, or any integer outside the enum, gives Undefined. ConnSex itself is not
        /// changed.
        /// </summary>
        public DuctConnectionSex GetOppositeSex()
        {
            DuctConnectionSex opS = new DuctConnectionSex();
            switch (ConnSex)
            {
                case DuctConnectionSex.Male:
                    opS = DuctConnectionSex.Female;
                    break;
                case DuctConnectionSex.Female:
                    opS = DuctConnectionSex.Male;
                    break;
                default:
                    opS = DuctConnectionSex.Undefined;
                    break;
            }
            return opS;
        }

        /// <summary>
        /// Turns ConnType into a display label. Most types have a fixed label, for example Slip4
        /// gives "S&amp;S", Flange gives "FLG" and Slip gives "Slip_Joint". The rest, namely
        /// Undefined, Collar and Auto, fall through to the enum member name.
        /// </summary>
        public string translateConnTypeToAbbr()
        {
            // This starting value is overwritten by every branch of the switch.
            string outs = "S&D";
            switch (this.ConnType)
            {
                case DuctConnectionType.SlipDrive: outs = "S&D"; break;
                case DuctConnectionType.DriveSlip: outs = "D&S"; break;
                case DuctConnectionType.Slip4: outs = "S&S"; break;
                case DuctConnectionType.Slips: outs = "SLIPS"; break;
                case DuctConnectionType.Slip: outs = "Slip_Joint"; break;
                case DuctConnectionType.TDC: outs = "TDC"; break;
                case DuctConnectionType.TDF: outs = "TDF"; break;
                case DuctConnectionType.Ward: outs = "WARD"; break;
                case DuctConnectionType.Flange: outs = "FLG"; break;
                case DuctConnectionType.Hem: outs = "HEM"; break;
                case DuctConnectionType.Raw: outs = "Raw"; break;
                case DuctConnectionType.DM: outs = "DM"; break;
                case DuctConnectionType.Accuflange: outs = "AccuFlange"; break;
                case DuctConnectionType.Beaded: outs = "Beaded"; break;
                case DuctConnectionType.Companion: outs = "Companion"; break;
                case DuctConnectionType.EZflange: outs = "EZ-Flange"; break;
                case DuctConnectionType.Hammerlock: outs = "Hammerlock"; break;
                case DuctConnectionType.Vanstone: outs = "Vanstone"; break;
                case DuctConnectionType.Keating: outs = "Keating"; break;
                case DuctConnectionType.Crimped: outs = "Crimped"; break;
                case DuctConnectionType.Coupling: outs = "Coupling"; break;
                case DuctConnectionType.QuickFit: outs = "QuickFit"; break;
                case DuctConnectionType.InsideTap: outs = "InsideTap"; break;
                case DuctConnectionType.BELL0_5: outs = "Bell0_5"; break;
                case DuctConnectionType.BELL0_75: outs = "Bell0_75"; break;
                case DuctConnectionType.BELL1_0: outs = "Bell1_0"; break;
                default:
                    {
                        // Gives the member name, so Auto gives "Auto". An integer cast to the enum
                        // that matches no member makes Enum.GetName return null, and that null is
                        // returned.
                        outs = Enum.GetName(typeof(DuctConnectionType), this.ConnType);
                        break;
                    }
            }
            return outs;
        }

        /// <summary>
        /// Shows the connection as its joint-type label, so a Flange connection prints as "FLG".
        /// </summary>
        public override string ToString()
        {
            return (this.translateConnTypeToAbbr());
        }

        /// <summary>
        /// Copies all fifteen fields into a new instance. Every field is a value type (numbers,
        /// enums, Point3d, Vector3d, ObjectId), so the copy shares no mutable state with the
        /// source. Width, Depth and Diameter are copied directly rather than through the
        /// constructor's depth rule, so their NaN pattern is kept exactly.
        /// </summary>
        public DtConnection Clone()
        {
            DtConnection out_conn = new DtConnection()
            {
                ConnContext = this.ConnContext,
                ConnDirection = this.ConnDirection,
                ConnectedToId = this.ConnectedToId,
                ConnectorGrowth = this.ConnectorGrowth,
                ConnIndex = this.ConnIndex,
                ConnSex = this.ConnSex,
                ConnSize = this.ConnSize,
                ConnType = this.ConnType,
                Depth = this.Depth,
                Diameter = this.Diameter,
                Direction = this.Direction,
                JogSize = this.JogSize,
                Location = this.Location,
                Normal = this.Normal,
                Width = this.Width
            };
            return out_conn;
        }

        /// <summary>
        /// Builds the same fifteen-field copy as Clone(), so either overload gives an identical
        /// result.
        /// </summary>
        public DtConnection Clone(bool CloneEverythingAsIs)
        {
            DtConnection out_conn = new DtConnection()
            {
                ConnContext = this.ConnContext,
                ConnDirection = this.ConnDirection,
                ConnectedToId = this.ConnectedToId,
                ConnectorGrowth = this.ConnectorGrowth,
                ConnIndex = this.ConnIndex,
                ConnSex = this.ConnSex,
                ConnSize = this.ConnSize,
                ConnType = this.ConnType,
                Depth = this.Depth,
                Diameter = this.Diameter,
                Direction = this.Direction,
                JogSize = this.JogSize,
                Location = this.Location,
                Normal = this.Normal,
                Width = this.Width
            };
            return out_conn;
        }
    }
}

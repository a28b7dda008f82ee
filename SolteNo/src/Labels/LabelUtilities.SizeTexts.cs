/*
 * Builds label text and placement for duct objects: a plane for a connection label, size strings
 * for openings and connections, and elevation strings for top, bottom and centre. Sizes and
 * elevations go through ConvertImpMet or ConvertMetImp when the stored conversion setting crosses
 * unit systems. They then go through GetTextFraction, which turns a number into rounded decimal,
 * fraction-glyph, side-by-side or exact text; ConvertToLabel wraps that pair and adds a
 * feet-and-inches form. Settings such as the conversion type and rounding steps are read from
 * UserData with defaults on every call, so a changed setting affects the next label without other
 * shared state. Font-specific diameter and fraction glyphs come from FontHelper using the shared
 * CurrEnablerFont.
 */
using SolteNo.SyroDexClasses;
using SolteNo.Enumerations;
using SolteNo.Utilities;
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.AutoCAD.Runtime;

namespace SolteNo.Labels
{


    public static partial class LabelUtilities
    {

        /// <summary>
        /// Returns a plane whose origin is the chosen connection's location projected along
        /// LabelPlane's normal onto LabelPlane, and whose axes orient text for that connection.
        /// </summary>
        public static Plane GetConnLabelPlane(DtObject thisDtObjectBase, Plane LabelPlane, string ViewString, int ConnectionIndex)
        {
            // Starting from the label plane means a ViewString matching no case returns LabelPlane
            // itself, with its own origin rather than the connection point.
            Plane ConnPlane = LabelPlane;

            // The connection direction is reversed, and the view cases below build axes from this
            // reversed vector. ConnectionIndex must be a valid index into Connections.
            Vector3d ConnDir = thisDtObjectBase.Connections[ConnectionIndex].Direction.Negate();
            Point3d ConnLoc = thisDtObjectBase.Connections[ConnectionIndex].Location;
            // The listed types, including Unknown, get the label plane's own axes at the
            // connection point; every other type is oriented by the view.
            switch (thisDtObjectBase.ObjectType)
            {
                case(ObjectType.Equipment):
                case(ObjectType.AirTerminal):
                case(ObjectType.AirHandler):
                case(ObjectType.AccessDoor):
                case(ObjectType.MotorOperatedDamper):
                case(ObjectType.DuctHeater):
                case(ObjectType.PressureSensor):
                case(ObjectType.SmokeDetector):
                case(ObjectType.SoundAttenuator_Straight):
                case(ObjectType.SoundAttenuator_Elbow):
                case(ObjectType.RoofCurb):
                case(ObjectType.SoundAttenuator_RoundStraight):
                case(ObjectType.SoundAttenuator_RoundElbow):
                case(ObjectType.AnchoredAirTerminal):
                case(ObjectType.Unknown):
                    // new Vector3d(plane, Vector2d) maps a 2D vector in the plane into 3D, so
                    // (1,0) and (0,1) are LabelPlane's own X and Y axes and the text stays
                    // unrotated.
                    return new Plane(ConnLoc.Project(LabelPlane, LabelPlane.Normal), new Vector3d(LabelPlane, new Vector2d(1, 0)), new Vector3d(LabelPlane, new Vector2d(0, 1)));

                default:
                    switch (ViewString)
                    {
                        case ("TOP"):
                            // In a top view the plane's Y axis runs along the reversed connection
                            // direction, and its X axis is that direction turned a quarter turn
                            // clockwise about the object normal, so text reads across the
                            // connection.
                            ConnPlane = new Plane(ConnLoc.Project(LabelPlane, LabelPlane.Normal), ConnDir.RotateBy(-System.Math.PI / 2, thisDtObjectBase.Normal), ConnDir);
                            break;

                        case ("BOTTOM"):
                            // The bottom view turns the other way (+90°) because the object normal
                            // is seen from the opposite side.
                            ConnPlane = new Plane(ConnLoc.Project(LabelPlane, LabelPlane.Normal), ConnDir.RotateBy(System.Math.PI / 2, thisDtObjectBase.Normal), ConnDir);
                            break;

                        case ("LEFT"):
                            // Side views ignore the connection direction and use the object's
                            // normal and direction as axes; RIGHT negates the normal to mirror
                            // LEFT.
                            ConnPlane = new Plane(ConnLoc.Project(LabelPlane, LabelPlane.Normal), thisDtObjectBase.Normal, thisDtObjectBase.Direction);
                            break;

                        case ("RIGHT"):
                            ConnPlane = new Plane(ConnLoc.Project(LabelPlane, LabelPlane.Normal), thisDtObjectBase.Normal.Negate(), thisDtObjectBase.Direction);
                            break;

                        case ("FRONT"):
                            // When the reversed connection points straight along the view normal,
                            // it has no in-plane component, so the object normal becomes the Y
                            // axis instead.
                            if (ConnDir.IsParallelTo(LabelPlane.Normal))
                            {
                                ConnPlane = new Plane(ConnLoc.Project(LabelPlane, LabelPlane.Normal), ConnDir.RotateBy(-System.Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Normal);
                            }
                            else
                            {
                                // Otherwise the direction is projected along the view normal onto
                                // LabelPlane. That projection becomes Y, and X is the projection
                                // rotated -90° about the view normal.
                                ConnPlane = new Plane(ConnLoc.Project(LabelPlane, LabelPlane.Normal), ConnDir.ProjectTo(LabelPlane.Normal, LabelPlane.Normal).RotateBy(-System.Math.PI / 2, LabelPlane.Normal), ConnDir.ProjectTo(LabelPlane.Normal, LabelPlane.Normal));
                            }
                            break;

                        case ("BACK"):
                            if (ConnDir.IsParallelTo(LabelPlane.Normal))
                            {
                                // Same degenerate check as FRONT, turning +90° about the object
                                // normal for a view from behind.
                                ConnPlane = new Plane(ConnLoc.Project(LabelPlane, LabelPlane.Normal), ConnDir.RotateBy(System.Math.PI / 2, thisDtObjectBase.Normal), thisDtObjectBase.Normal);
                            }
                            else
                            {
                                // The non-degenerate case uses the same projection and rotation as
                                // FRONT.
                                ConnPlane = new Plane(ConnLoc.Project(LabelPlane, LabelPlane.Normal), ConnDir.ProjectTo(LabelPlane.Normal, LabelPlane.Normal).RotateBy(-System.Math.PI / 2, LabelPlane.Normal), ConnDir.ProjectTo(LabelPlane.Normal, LabelPlane.Normal));
                            }
                            break;

                        default:
                            break;
                    }
                    return ConnPlane;
            }
        }

        /// <summary>
        /// Builds "WxD" text for objects whose ObjectName contains RECTANGULAR, from Dims.Length2
        /// and Length3, and diameter text for all others, from Length2 only. Returns an empty
        /// string when a size is zero. Unit conversion follows the stored CurrConversionType.
        /// </summary>
        internal static string GetOpeningSizeText(DtObject thisDtObjectBase, bool FlipDims)
        {
            string DatText = "";

            double OpeningSizeX = 0;
            string OpeningSizeXText = "";
            double OpeningSizeY = 0;
            string OpeningSizeYText = "";
            

            SolteNo.Enumerations.ConversionType ConvType = UserData.GetConversionType("CurrConversionType", ConversionType.Imp_Imp);
            // OpeningDispRounding is the display step in output units, and GetTextFraction
            // receives 1/step as its denominator: 0.25 gives 4, so 7.3 shows as 7.25. A step above
            // 1 gives a denominator of 0, which GetTextFraction raises to 1, meaning whole units.
            double SizingRound = UserData.GetDouble("OpeningDispRounding", 0.25);
            // The ImpToMet step applies only to hard conversions; for example, 12 in hard-converts
            // to round(304.8/10)*10 = 300 mm.
            double ImpToMetSizingRound = UserData.GetDouble("ImpToMetDispRounding", 10.0);
            double MetToImpSizingRound = UserData.GetDouble("MetToImpDispRounding", 0.25);
            
            
            // BASE SIZE DIMEION TEXT
            if (thisDtObjectBase.ObjectName.Contains("RECTANGULAR"))
            {
                OpeningSizeX = thisDtObjectBase.Dims.Length2;
                switch (ConvType)
                {
                    case SolteNo.Enumerations.ConversionType.Imp_Imp:
                    case SolteNo.Enumerations.ConversionType.Met_Met:
                        // Same-system settings skip conversion and only round for display.
                        OpeningSizeXText = LabelUtilities.GetTextFraction(OpeningSizeX, SolteNo.Enumerations.FractionType.RoundedDecimal, Convert.ToInt32(1 / SizingRound), false);
                        break;

                    case SolteNo.Enumerations.ConversionType.Imp_MetH:
                    case SolteNo.Enumerations.ConversionType.Imp_MetS:
                        // Worked: 13.7 in hard-converts to round(347.98/10)*10 = 350, and
                        // soft-converts to round(13.7)*25 = 350. The converted value replaces
                        // OpeningSizeX, so the zero check below tests the converted number.
                        OpeningSizeX = LabelUtilities.ConvertImpMet(OpeningSizeX, ConvType == ConversionType.Imp_MetS, ImpToMetSizingRound);
                        OpeningSizeXText = LabelUtilities.GetTextFraction(OpeningSizeX, SolteNo.Enumerations.FractionType.RoundedDecimal, Convert.ToInt32(1 / SizingRound), false);
                        break;

                    case ConversionType.Met_ImpH:
                    case ConversionType.Met_ImpS:
                        // 300 mm hard-converts as 300/25.4/0.25 = 47.24 → 47 → 11.75 in; soft
                        // conversion uses 25 mm per inch and gives 12.
                        OpeningSizeX = LabelUtilities.ConvertMetImp(OpeningSizeX, ConvType == ConversionType.Met_ImpS, MetToImpSizingRound);
                        OpeningSizeXText = LabelUtilities.GetTextFraction(OpeningSizeX, SolteNo.Enumerations.FractionType.RoundedDecimal, Convert.ToInt32(1 / SizingRound), false);
                        break;
                }

                OpeningSizeY = thisDtObjectBase.Dims.Length3;
                switch (ConvType)
                {
                    case SolteNo.Enumerations.ConversionType.Imp_Imp:
                    case SolteNo.Enumerations.ConversionType.Met_Met:
                        OpeningSizeYText = LabelUtilities.GetTextFraction(OpeningSizeY, SolteNo.Enumerations.FractionType.RoundedDecimal, Convert.ToInt32(1 / SizingRound), false);
                        break;

                    case SolteNo.Enumerations.ConversionType.Imp_MetH:
                    case SolteNo.Enumerations.ConversionType.Imp_MetS:
                        OpeningSizeY = LabelUtilities.ConvertImpMet(OpeningSizeY, ConvType == ConversionType.Imp_MetS, ImpToMetSizingRound);
                        OpeningSizeYText = LabelUtilities.GetTextFraction(OpeningSizeY, SolteNo.Enumerations.FractionType.RoundedDecimal, Convert.ToInt32(1 / SizingRound), false);
                        break;

                    case ConversionType.Met_ImpH:
                    case ConversionType.Met_ImpS:
                        OpeningSizeY = LabelUtilities.ConvertMetImp(OpeningSizeY, ConvType == ConversionType.Met_ImpS, MetToImpSizingRound);
                        OpeningSizeYText = LabelUtilities.GetTextFraction(OpeningSizeY, SolteNo.Enumerations.FractionType.RoundedDecimal, Convert.ToInt32(1 / SizingRound), false);
                        break;
                }


                // FlipDims swaps only the two texts; the numeric sizes keep their order.
                if (FlipDims)
                {
                    string Stransfer = OpeningSizeXText;
                    OpeningSizeXText = OpeningSizeYText;
                    OpeningSizeYText = Stransfer;
                }

            }
            else
            {
                OpeningSizeX = thisDtObjectBase.Dims.Length2;
                // Y copies the raw diameter before any conversion. Only X is converted and
                // formatted, and Y is used by the zero check below.
                OpeningSizeY = OpeningSizeX;
                switch (ConvType)
                {
                    case SolteNo.Enumerations.ConversionType.Imp_Imp:
                    case SolteNo.Enumerations.ConversionType.Met_Met:
                        OpeningSizeXText = LabelUtilities.GetTextFraction(OpeningSizeX, SolteNo.Enumerations.FractionType.RoundedDecimal, Convert.ToInt32(1 / SizingRound), false);
                        break;

                    case SolteNo.Enumerations.ConversionType.Imp_MetH:
                    case SolteNo.Enumerations.ConversionType.Imp_MetS:
                        OpeningSizeX = LabelUtilities.ConvertImpMet(OpeningSizeX, ConvType == ConversionType.Imp_MetS, ImpToMetSizingRound);
                        OpeningSizeXText = LabelUtilities.GetTextFraction(OpeningSizeX, SolteNo.Enumerations.FractionType.RoundedDecimal, Convert.ToInt32(1 / SizingRound), false);
                        break;

                    case ConversionType.Met_ImpH:
                    case ConversionType.Met_ImpS:
                        OpeningSizeX = LabelUtilities.ConvertMetImp(OpeningSizeX, ConvType == ConversionType.Met_ImpS, MetToImpSizingRound);
                        OpeningSizeXText = LabelUtilities.GetTextFraction(OpeningSizeX, SolteNo.Enumerations.FractionType.RoundedDecimal, Convert.ToInt32(1 / SizingRound), false);
                        break;
                }
            }
            

            if (thisDtObjectBase.ObjectName.Contains("RECTANGULAR"))
            {

                // A size of zero after conversion means no label. On bools, the single | evaluates
                // both operands and acts as a logical OR.
                if (OpeningSizeX == 0 | OpeningSizeY == 0)
                {
                    return "";
                }

                if (thisDtObjectBase.ObjectName.Contains("WALL"))
                {
                    // Wall openings return depth first when their normal lies within the 0.1
                    // tolerance of the world Y axis and their direction is not near vertical. This
                    // reorders after any FlipDims swap, so with FlipDims set the two swaps cancel
                    // and X comes first.
                    if (thisDtObjectBase.Normal.IsParallelTo(new Vector3d(0, 1, 0), new Tolerance(0.1, 0.1)))
                    {
                        if (!thisDtObjectBase.Direction.IsParallelTo(new Vector3d(0, 0, 1), new Tolerance(0.1, 0.1)))
                        {
                            
                            
                            return (OpeningSizeYText + "x" + OpeningSizeXText);
                        }
                    }
                }

                // Example: Length2 24 and Length3 12 under Imp_Imp with step 0.25 give "24x12".
                DatText = OpeningSizeXText + "x" + OpeningSizeYText;
            }
            else
            {
                if (OpeningSizeX == 0 | OpeningSizeY == 0)
                {
                    return "";
                }

                // The diameter glyph comes from FontHelper for CurrEnablerFont and is appended
                // after the size, e.g. "10" followed by that glyph.
                DatText = OpeningSizeXText + FontHelper.Diameter(LabelUtilities.CurrEnablerFont);
            }


            return DatText;
        }


        /// <summary>
        /// Works like GetOpeningSizeText, but reads sizes from Connections[ConnIndex] and picks the
        /// format from that connection's ConnContext. ConnIndex defaults to 1 and must exist. A NaN
        /// Width marks a connection with no rectangular size, so Diameter is used instead.
        /// </summary>
        internal static string GetSizeText(DtObject thisDtObjectBase, bool FlipDims, int ConnIndex = 1)
        {
            
            string DatText = "";


            double OpeningSizeX = 0;
            string OpeningSizeXText = "";
            double OpeningSizeY = 0;
            string OpeningSizeYText = "";

            SolteNo.Enumerations.ConversionType ConvType = UserData.GetConversionType("CurrConversionType", ConversionType.Imp_Imp);
            // This uses SizeDispRounding rather than the opening key, so connection labels and
            // opening labels round independently.
            double SizingRound = UserData.GetDouble("SizeDispRounding", 0.25);
            double ImpToMetSizingRound = UserData.GetDouble("ImpToMetDispRounding", 10.0);
            double MetToImpSizingRound = UserData.GetDouble("MetToImpDispRounding", 0.25);
            // When AdjustConnForLiner is on and the object has a LinerThickness property, the
            // thickness is subtracted once from each side before conversion. For example, 20x12
            // with a thickness of 1 becomes 19x11.
            bool AdjustSizesForLiners = UserData.GetBoolean("AdjustConnForLiner", false);

            // BASE SIZE DIMEION TEXT
            if (!Double.IsNaN(thisDtObjectBase.Connections[ConnIndex].Width))
            {
                // RECTANGULAR PORTION
                OpeningSizeX = thisDtObjectBase.Connections[ConnIndex].Width;
                OpeningSizeY = thisDtObjectBase.Connections[ConnIndex].Depth;

                if (AdjustSizesForLiners && thisDtObjectBase.Props.ContainsKey("LinerThickness"))
                {
                    try
                    {
                        // Both lines convert the same property, so either both subtractions happen
                        // or neither does. If the value won't convert, the exception is written to
                        // the console and the raw sizes are labelled.
                        OpeningSizeX -= Convert.ToDouble(thisDtObjectBase.Props["LinerThickness"]);
                        OpeningSizeY -= Convert.ToDouble(thisDtObjectBase.Props["LinerThickness"]);
                    }
                    catch (System.Exception ex)
                    {

                        System.Console.WriteLine(ex);
                    }
                }

                switch (ConvType)
                {
                    case SolteNo.Enumerations.ConversionType.Imp_Imp:
                    case SolteNo.Enumerations.ConversionType.Met_Met:
                        OpeningSizeXText = LabelUtilities.GetTextFraction(OpeningSizeX, SolteNo.Enumerations.FractionType.RoundedDecimal, Convert.ToInt32(1 / SizingRound), false);
                        break;

                    case SolteNo.Enumerations.ConversionType.Imp_MetH:
                    case SolteNo.Enumerations.ConversionType.Imp_MetS:
                        OpeningSizeX = LabelUtilities.ConvertImpMet(OpeningSizeX, ConvType == ConversionType.Imp_MetS, ImpToMetSizingRound);
                        OpeningSizeXText = LabelUtilities.GetTextFraction(OpeningSizeX, SolteNo.Enumerations.FractionType.RoundedDecimal, Convert.ToInt32(1 / SizingRound), false);
                        break;

                    case ConversionType.Met_ImpH:
                    case ConversionType.Met_ImpS:
                        OpeningSizeX = LabelUtilities.ConvertMetImp(OpeningSizeX, ConvType == ConversionType.Met_ImpS, MetToImpSizingRound);
                        OpeningSizeXText = LabelUtilities.GetTextFraction(OpeningSizeX, SolteNo.Enumerations.FractionType.RoundedDecimal, Convert.ToInt32(1 / SizingRound), false);
                        break;
                }

                switch (ConvType)
                {
                    case SolteNo.Enumerations.ConversionType.Imp_Imp:
                    case SolteNo.Enumerations.ConversionType.Met_Met:
                        OpeningSizeYText = LabelUtilities.GetTextFraction(OpeningSizeY, SolteNo.Enumerations.FractionType.RoundedDecimal, Convert.ToInt32(1 / SizingRound), false);
                        break;

                    case SolteNo.Enumerations.ConversionType.Imp_MetH:
                    case SolteNo.Enumerations.ConversionType.Imp_MetS:
                        OpeningSizeY = LabelUtilities.ConvertImpMet(OpeningSizeY, ConvType == ConversionType.Imp_MetS, ImpToMetSizingRound);
                        OpeningSizeYText = LabelUtilities.GetTextFraction(OpeningSizeY, SolteNo.Enumerations.FractionType.RoundedDecimal, Convert.ToInt32(1 / SizingRound), false);
                        break;

                    case ConversionType.Met_ImpH:
                    case ConversionType.Met_ImpS:
                        OpeningSizeY = LabelUtilities.ConvertMetImp(OpeningSizeY, ConvType == ConversionType.Met_ImpS, MetToImpSizingRound);
                        OpeningSizeYText = LabelUtilities.GetTextFraction(OpeningSizeY, SolteNo.Enumerations.FractionType.RoundedDecimal, Convert.ToInt32(1 / SizingRound), false);
                        break;
                }

                if (FlipDims)
                {
                    string Stransfer = OpeningSizeXText;
                    OpeningSizeXText = OpeningSizeYText;
                    OpeningSizeYText = Stransfer;
                }


            }
            else
            {
                OpeningSizeX = thisDtObjectBase.Connections[ConnIndex].Diameter;

                if (AdjustSizesForLiners && thisDtObjectBase.Props.ContainsKey("LinerThickness"))
                {
                    try
                    {
                        OpeningSizeX -= Convert.ToDouble(thisDtObjectBase.Props["LinerThickness"]);

                    }
                    catch (System.Exception ex)
                    {

                        System.Console.WriteLine(ex);
                    }
                }



                // Y is set after the liner subtraction but before unit conversion.
                OpeningSizeY = OpeningSizeX;

                switch (ConvType)
                {
                    case SolteNo.Enumerations.ConversionType.Imp_Imp:
                    case SolteNo.Enumerations.ConversionType.Met_Met:
                        OpeningSizeXText = LabelUtilities.GetTextFraction(OpeningSizeX, SolteNo.Enumerations.FractionType.RoundedDecimal, Convert.ToInt32(1 / SizingRound), false);
                        break;

                    case SolteNo.Enumerations.ConversionType.Imp_MetH:
                    case SolteNo.Enumerations.ConversionType.Imp_MetS:
                        OpeningSizeX = LabelUtilities.ConvertImpMet(OpeningSizeX, ConvType == ConversionType.Imp_MetS, ImpToMetSizingRound);
                        OpeningSizeXText = LabelUtilities.GetTextFraction(OpeningSizeX, SolteNo.Enumerations.FractionType.RoundedDecimal, Convert.ToInt32(1 / SizingRound), false);
                        break;

                    case ConversionType.Met_ImpH:
                    case ConversionType.Met_ImpS:
                        OpeningSizeX = LabelUtilities.ConvertMetImp(OpeningSizeX, ConvType == ConversionType.Met_ImpS, MetToImpSizingRound);
                        OpeningSizeXText = LabelUtilities.GetTextFraction(OpeningSizeX, SolteNo.Enumerations.FractionType.RoundedDecimal, Convert.ToInt32(1 / SizingRound), false);
                        break;
                }
            }


            // Any context other than the three handled here leaves DatText empty.
            switch (thisDtObjectBase.Connections[ConnIndex].ConnContext)
            {
                case DtConnection.DuctConnectionContext.Rectangular:
                    if (OpeningSizeX == 0 | OpeningSizeY == 0)
                    {
                        return "";
                    }
                    else
                    {
                        DatText = OpeningSizeXText + "x" + OpeningSizeYText;
                    }
                    
                    break;
                case DtConnection.DuctConnectionContext.Spiral:
                    if (OpeningSizeX == 0 | OpeningSizeY == 0)
                    {
                        return "";
                    }
                    else
                    {
                        // Equal values give a single diameter. Otherwise the diameter glyph is
                        // appended to the text of the smaller numeric value and both are joined
                        // with "x", e.g. 12 and 24 give "12" plus glyph, "x24". The comparison
                        // uses the numeric values in their original order, even when FlipDims
                        // swapped the texts.
                        if (OpeningSizeY == OpeningSizeX)
                        {
                            DatText = OpeningSizeXText + FontHelper.Diameter(LabelUtilities.CurrEnablerFont);
                        }
                        else
                        {
                            if (OpeningSizeX < OpeningSizeY)
                            {
                                OpeningSizeXText = OpeningSizeXText + FontHelper.Diameter(LabelUtilities.CurrEnablerFont);
                            }
                            else
                            {
                                OpeningSizeYText = OpeningSizeYText + FontHelper.Diameter(LabelUtilities.CurrEnablerFont);
                            }


                            DatText = OpeningSizeXText + "x" + OpeningSizeYText;
                        }
                    }
                    break;
                case DtConnection.DuctConnectionContext.Round:
                    if (OpeningSizeX == 0 | OpeningSizeY == 0)
                    {
                        return "";
                    }
                    else
                    {
                        // Round connections show only X followed by the diameter glyph.
                        DatText = OpeningSizeXText + FontHelper.Diameter(LabelUtilities.CurrEnablerFont);
                    }
                    break;
            }
            


            return DatText;
        }

        /// <summary>
        /// Converts inches to millimetres. Hard conversion multiplies by 25.4 and rounds to the
        /// nearest Rounding step. Soft conversion rounds the inches to a whole number and
        /// multiplies by 25, since the *25/25 cancels, so Rounding has no effect there. Math.Round
        /// rounds halves to even: 2.5 in soft-converts to 2 * 25 = 50.
        /// </summary>
        public static double ConvertImpMet(double ImperialInches, bool SoftConvert, double Rounding)
        {
            if (SoftConvert)
            {
                return System.Math.Round(ImperialInches * 25.0 / 25.0, 0) * 25.0; 
            }
            else
            {
                return System.Math.Round(ImperialInches * 25.4 / Rounding, 0) * Rounding; 
            }
        }

        /// <summary>
        /// Converts millimetres to inches. Both modes divide by a factor, 25 for soft and 25.4 for
        /// hard, and round to the nearest Rounding step. For example, 610 mm hard with 0.25 gives
        /// 24.016/0.25 = 96.06 → 96 → 24.
        /// </summary>
        public static double ConvertMetImp(double MetricMillimeters, bool SoftConvert, double Rounding)
        {
            if (SoftConvert)
            {
                return System.Math.Round(MetricMillimeters / 25.0 / Rounding, 0) * Rounding;
            }
            else
            {
                return System.Math.Round(MetricMillimeters / 25.4 / Rounding, 0) * Rounding;
            }
        }


        /// <summary>
        /// Turns a value into label text: converts when ConversionMethod crosses systems, rounds to
        /// RoundValue, then formats with GetTextFraction. Metric outputs never use the
        /// feet-and-inches form. A type matched by neither group, such as Invalid, returns "".
        /// </summary>
        public static string ConvertToLabel(double BaseValue, SolteNo.Enumerations.ConversionType ConversionMethod,
            SolteNo.Enumerations.FractionType FractionDisplayType, double RoundValue, bool FootInch = false)
        {
            


            string LabelValue = "";

            int SimpFractionDenom = 1;

            // A RoundValue of 1 or less sets the fraction denominator to its reciprocal (0.5 → 2,
            // 0.0625 → 16); larger steps keep a denominator of 1. A RoundValue of zero gives an
            // infinite reciprocal, which Convert.ToInt32 rejects with an OverflowException.
            if (!(RoundValue > 1))
            {
                SimpFractionDenom = System.Convert.ToInt32(1/RoundValue);
            }
            

            switch (ConversionMethod)
            {
                case SolteNo.Enumerations.ConversionType.Imp_MetH:
                case SolteNo.Enumerations.ConversionType.Imp_MetS:
                case SolteNo.Enumerations.ConversionType.Met_Met:
                    if (ConversionMethod != SolteNo.Enumerations.ConversionType.Met_Met)
                    {
                        // Converts with a 0.0001 step, so the only visible rounding is the
                        // RoundValue step applied next.
                        BaseValue = LabelUtilities.ConvertImpMet(BaseValue, ConversionMethod == SolteNo.Enumerations.ConversionType.Imp_MetS, 0.0001);
                    }
                    // Example: 347.98 with RoundValue 5 gives 69.596 → 70 → 350.
                    BaseValue = System.Math.Round(BaseValue / RoundValue, 0) * RoundValue;
                    
                    LabelValue = LabelUtilities.GetTextFraction(BaseValue, FractionDisplayType, SimpFractionDenom, false);
                    break;

                case SolteNo.Enumerations.ConversionType.Imp_Imp:
                case SolteNo.Enumerations.ConversionType.Met_ImpH:
                case SolteNo.Enumerations.ConversionType.Met_ImpS:                
                    if (ConversionMethod != SolteNo.Enumerations.ConversionType.Imp_Imp)
                    {
                        BaseValue = LabelUtilities.ConvertMetImp(BaseValue, ConversionMethod == SolteNo.Enumerations.ConversionType.Met_ImpS, 0.0001);
                    }
                    BaseValue = System.Math.Round(BaseValue / RoundValue, 0) * RoundValue;
                    if (!FootInch)
                    {
                        LabelValue = LabelUtilities.GetTextFraction(BaseValue, FractionDisplayType, SimpFractionDenom, false);
                    }
                    else
                    {
                        // FootInch splits the rounded value into its whole part and its fraction.
                        // The whole part is formatted by AutoCAD's Converter.DistanceToString in
                        // architectural units with precision 1. The fraction comes from
                        // GetTextFraction with FractionOnly and is inserted before the last
                        // character of the architectural string.
                        double dFoot = Math.Truncate(BaseValue);
                        string sRemainder = "";

                        sRemainder = LabelUtilities.GetTextFraction(BaseValue, FractionDisplayType, SimpFractionDenom, true);
                        
                        // SimpFrac returns "1" when the fraction rounds up to a whole. That "1" is
                        // dropped and carried into the whole part, so 5.97 with denominator 4
                        // formats 6 with no fraction.
                        if (sRemainder == "1")
                        {
                            sRemainder = "";
                            dFoot += 1;
                        }

                        LabelValue = Converter.DistanceToString(dFoot, DistanceUnitFormat.Architectural, 1);
                        LabelValue = LabelValue.Insert(LabelValue.Length - 1, sRemainder);
                    }

                    break;
            }

            return LabelValue;
        }

        /// <summary>
        /// Formats a number according to FractionType, with RoundDenominator clamped to 1–16. NaN
        /// returns the literal text "NAN". Types outside the four handled cases return the value's
        /// default ToString.
        /// </summary>
        public static string GetTextFraction(double DoubleValue, SolteNo.Enumerations.FractionType FracType, int RoundDenominator, bool FractionOnly = false)
        {
            if (double.IsNaN(DoubleValue))
            {
                return "NAN";
            }

            string ReturnVal = DoubleValue.ToString();


            switch (FracType)
            {
                case SolteNo.Enumerations.FractionType.SimpFrac:
                    // The integer part truncates toward zero, and the fraction is taken as a
                    // positive magnitude.
                    double intpart = (DoubleValue < 0) ? Math.Ceiling(DoubleValue) : Math.Floor(DoubleValue);
                    double decpart = Math.Abs(DoubleValue - intpart);
                    double denom = Math.Max(1, Math.Min(RoundDenominator, 16));

                    // Rounds the fraction to the nearest 1/denom. For 3.3 with denom 8: 0.3*8 =
                    // 2.4 → 2 → 0.25, which the chain below matches to the quarter glyph, giving
                    // "3" followed by that glyph.
                    double roundedPart = Convert.ToInt32(Math.Round(decpart / (1.0 / denom), 0)) / denom;


                    string fracPart = "";

                    // Sixteenths map to FontHelper glyphs for the current font, matched through
                    // Compare2doubles. A fraction not on a sixteenth, possible with denominators
                    // such as 3, falls through to two-place decimal text.
                    if (Compare2doubles(roundedPart, 0.0))
                    {
                        fracPart = "";
                    }
                    else if (Compare2doubles(roundedPart, 0.0625))
                    {
                        fracPart = FontHelper.Fraction_1_16(CurrEnablerFont);
                    }
                    else if (Compare2doubles(roundedPart, 0.125))
                    {
                        fracPart = FontHelper.Fraction_1_8(CurrEnablerFont);
                    }
                    else if (Compare2doubles(roundedPart, 0.1875))
                    {
                        fracPart = FontHelper.Fraction_3_16(CurrEnablerFont);
                    }
                    else if (Compare2doubles(roundedPart, 0.25))
                    {
                        fracPart = FontHelper.Fraction_1_4(CurrEnablerFont);
                    }
                    else if (Compare2doubles(roundedPart, 0.3125))
                    {
                        fracPart = FontHelper.Fraction_5_16(CurrEnablerFont);
                    }
                    else if (Compare2doubles(roundedPart, 0.375))
                    {
                        fracPart = FontHelper.Fraction_3_8(CurrEnablerFont);
                    }
                    else if (Compare2doubles(roundedPart, 0.4375))
                    {
                        fracPart = FontHelper.Fraction_7_16(CurrEnablerFont);
                    }
                    else if (Compare2doubles(roundedPart, 0.5))
                    {
                        fracPart = FontHelper.Fraction_1_2(CurrEnablerFont);
                    }
                    else if (Compare2doubles(roundedPart, 0.5625))
                    {
                        fracPart = FontHelper.Fraction_9_16(CurrEnablerFont);
                    }
                    else if (Compare2doubles(roundedPart, 0.625))
                    {
                        fracPart = FontHelper.Fraction_5_8(CurrEnablerFont);
                    }
                    else if (Compare2doubles(roundedPart, 0.6875))
                    {
                        fracPart = FontHelper.Fraction_11_16(CurrEnablerFont);
                    }
                    else if (Compare2doubles(roundedPart, 0.75))
                    {
                        fracPart = FontHelper.Fraction_3_4(CurrEnablerFont);
                    }
                    else if (Compare2doubles(roundedPart, 0.8125))
                    {
                        fracPart = FontHelper.Fraction_13_16(CurrEnablerFont);
                    }
                    else if (Compare2doubles(roundedPart, 0.875))
                    {
                        fracPart = FontHelper.Fraction_7_8(CurrEnablerFont);
                    }
                    else if (Compare2doubles(roundedPart, 0.9375))
                    {
                        fracPart = FontHelper.Fraction_15_16(CurrEnablerFont);
                    }
                    else if (Compare2doubles(roundedPart, 1.0))
                    {
                        // "1" marks a fraction that rounded up to a whole; for example, 3.97 with
                        // denom 4 gives 0.97*4 = 3.88 → 4 → 1.0.
                        fracPart = "1";
                    }
                    else
                    {
                        fracPart = Math.Round(roundedPart, 2).ToString();
                    }

                    if (!FractionOnly)
                    {
                        if (fracPart == "1")
                        {
                            // The carry adds one to the integer part, so 3 becomes "4".
                            ReturnVal = (intpart + 1).ToString();
                        }
                        else
                        {
                            ReturnVal = intpart.ToString() + fracPart;
                        }
                    }
                    else
                    {
                        // With FractionOnly, the "1" marker is passed through for the caller to
                        // carry, which ConvertToLabel does.
                        if (fracPart == "1")
                        {
                            ReturnVal = "1";
                        }
                        else
                        {
                            ReturnVal = fracPart;
                        }
                    }

                    
                    break;
                case SolteNo.Enumerations.FractionType.RoundedDecimal:
                    // Rounds to the nearest 1/denom and prints a plain decimal; FractionOnly is
                    // ignored. With denom 4, 7.3/0.25 = 29.2 → 29 → "7.25". Halves round to even,
                    // so 7.125 → 28.5 → 28 → "7".
                    double rndDenom = 1.0 / Math.Max(1, Math.Min(RoundDenominator, 16));

                    ReturnVal = (Math.Round(DoubleValue / rndDenom, 0) * rndDenom).ToString();
                    break;
                case SolteNo.Enumerations.FractionType.SideBySide:
                    double wholePart = Math.Floor(DoubleValue);
                    double decimalPart = DoubleValue - wholePart;
                    double sideDenom = Math.Max(1, Math.Min(RoundDenominator, 16));

                    // The numerator counts units of 1/sideDenom in the floor-based remainder: 2.4
                    // with denom 8 gives 3.2 → 3, producing "2 3/8". A numerator of 0 leaves just
                    // "2".
                    int sideNumer = Convert.ToInt32(Math.Round(decimalPart / (1 / sideDenom), 0));

                    ReturnVal = wholePart.ToString();

                    if (!FractionOnly)
                    {
                        if (sideNumer > 0)
                        {
                            ReturnVal = wholePart.ToString() + " " + sideNumer.ToString() + "/" + sideDenom.ToString();
                        }
                    }
                    else
                    {
                        if (sideNumer > 0)
                        {
                            // FractionOnly keeps the leading space and omits the whole part.
                            ReturnVal = " " + sideNumer.ToString() + "/" + sideDenom.ToString();
                        }
                    }
                    
                    break;
                case SolteNo.Enumerations.FractionType.ExactDecimal:
                    double floorPart = Math.Floor(DoubleValue);
                    double remainderPart = DoubleValue - floorPart;

                    if (!FractionOnly)
                    {
                        // Gives three-decimal text. With FractionOnly, the first character of the
                        // remainder text is removed, so 0.375 becomes ".375"; a zero remainder
                        // gives "0", which becomes "".
                        ReturnVal = Math.Round(DoubleValue, 3).ToString();
                    }
                    else
                    {
                        ReturnVal = Math.Round(remainderPart, 3).ToString().Remove(0, 1);
                    }
                    break;
            }


            return ReturnVal;
        }



        /// <summary>
        /// Fills TText, BText and CText with top, bottom and centreline elevation labels. Z extents
        /// come from the object's Bounds when set, otherwise from the entity's GeometricExtents,
        /// and ElevationOffset is subtracted. Example: min 100, max 124 and offset 10 give centre
        /// 102, bottom 90 and top 114 before adjustments.
        /// </summary>
        public static void GetOpeningElevationTexts(DtObject thisDtObjectBase, Entity thisDtObject, 
            ref string TText, ref string BText, ref string CText, double ElevationOffset)
        {
            double OpeningHeight = 0;
            double OpeningElev = 0;

            string OpeningElevT = UserData.GetString("ElevTopPrefix", "T");
            string OpeningElevB = UserData.GetString("ElevBottomPrefix", "B");


            if (!(thisDtObjectBase.Bounds == null))
            {
                double OpeningElevMax = thisDtObjectBase.Bounds.GetMaximumPoint().Z;
                double OpeningElevMin = thisDtObjectBase.Bounds.GetMinimumPoint().Z;

                OpeningHeight = OpeningElevMax - OpeningElevMin;
                OpeningElev = (OpeningElevMax + OpeningElevMin) / 2;
                OpeningElev -= ElevationOffset;
            }
            else
            {
                OpeningHeight = thisDtObject.GeometricExtents.MaxPoint.Z - thisDtObject.GeometricExtents.MinPoint.Z;
                OpeningElev = (thisDtObject.GeometricExtents.MaxPoint.Z + thisDtObject.GeometricExtents.MinPoint.Z) / 2;
                OpeningElev -= ElevationOffset;
            }

            double OpeningElevBot = OpeningElev - OpeningHeight / 2;
            double OpeningElevTop = OpeningElev + OpeningHeight / 2;

            // The per-object adjustments move only the bottom and top; the centre label keeps the
            // unadjusted midpoint.
            OpeningElevBot += thisDtObjectBase.ElevationAdjustBottom;
            OpeningElevTop += thisDtObjectBase.ElevationAdjustTop;


            
            // ElevConversionType overrides the general CurrConversionType unless it is Invalid. If
            // both are Invalid, ConvertToLabel returns "" and each label becomes just its prefix,
            // such as "B+".
            ConversionType ElevConversion = UserData.GetConversionType("ElevConversionType", ConversionType.Invalid);
            ConversionType UnitsConversion = UserData.GetConversionType("CurrConversionType", ConversionType.Invalid);

            ConversionType ConvertType = ElevConversion;

            if (ElevConversion == ConversionType.Invalid)
            {
                ConvertType = UnitsConversion;
            }

            
            

            // Elevations use the feet-and-inches form for imperial outputs, rounded by
            // ElevDispRounding (default 0.5, which gives denominator 2).
            BText = ConvertToLabel(OpeningElevBot, ConvertType,
                FractionDisplayType,
                UserData.GetDouble("ElevDispRounding", 0.5), true);

            // Non-negative text gets the prefix and "+", e.g. "B+"; negative text keeps its minus
            // sign and gets no prefix.
            if (!BText.StartsWith("-"))
            {
                BText = BText.Insert(0, OpeningElevB + "+");
            }

            // An asterisk flags a label whose value includes a manual adjustment.
            if (thisDtObjectBase.ElevationAdjustBottom != 0)
            {
                BText = BText + "*";
            }

            TText = ConvertToLabel(OpeningElevTop, ConvertType,
                FractionDisplayType,
                UserData.GetDouble("ElevDispRounding", 0.5), true);

            if (!TText.StartsWith("-"))
            {
                TText = TText.Insert(0, OpeningElevT + "+");
            }

            if (thisDtObjectBase.ElevationAdjustTop != 0)
            {
                TText = TText + "*";
            }

            CText = ConvertToLabel(OpeningElev, ConvertType, 
                FractionDisplayType,
                UserData.GetDouble("ElevDispRounding", 0.5), true);

            if (!CText.StartsWith("-"))
            {
                // The centreline always uses "CL+" rather than a stored prefix and never gets an
                // asterisk.
                CText = CText.Insert(0, "CL+");
            }
        }
    }
}

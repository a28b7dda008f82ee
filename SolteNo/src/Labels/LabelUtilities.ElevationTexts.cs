/*
 * Builds the top, bottom and center elevation strings shown on labels for drawing objects, from a
 * Z range and a caller-supplied elevation offset. Each overload finds a height span and a mid Z,
 * then derives top and bottom as the mid Z plus or minus half the span. The first overload can
 * widen the span by insulation on both sides, depending on user settings. The MEP pipe overload
 * can take its center from the pipe axis nearest the label leader, and also returns insulated top
 * and bottom. All of them format values through ConvertToLabel, using the same unit choice and
 * rounding settings from UserData.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;

using SolteNo.CoreClasses;
using SolteNo.SyroDexClasses;
using SolteNo.Enumerations;
using SolteNo.Utilities;

namespace SolteNo.Labels
{
    public static partial class LabelUtilities
    {
        /// <summary>
        /// Fills TText, BText and CText for a DtObject, preferring its stored Bounds and falling
        /// back to the entity's GeometricExtents when Bounds is null. ElevationOffset is subtracted
        /// from the center, so every reported value is relative to that datum.
        /// </summary>
        public static void GetElevationTexts(DtObject thisDtObjectBase, Entity thisDtObject, ref string TText, ref string BText, ref string CText, double ElevationOffset)
        {
            double thisDims_Radius3 = 0;
            double thisDims_OverallZ = 0;

            if (thisDtObjectBase.Bounds != null)
            {
                double thisDtObjectBaseBoundsMax_Z = thisDtObjectBase.Bounds.GetMaximumPoint().Z;
                double thisDtObjectBaseBoundsMin_Z = thisDtObjectBase.Bounds.GetMinimumPoint().Z;
                thisDims_Radius3 = thisDtObjectBaseBoundsMax_Z - thisDtObjectBaseBoundsMin_Z;
                // Example: Z range 10 to 14 with offset 2 gives a span of 4 and a center of 12 - 2
                // = 10.
                thisDims_OverallZ = (thisDtObjectBaseBoundsMax_Z + thisDtObjectBaseBoundsMin_Z) / 2 - ElevationOffset;
            }
            else
            {
                thisDims_Radius3 = thisDtObject.GeometricExtents.MaxPoint.Z - thisDtObject.GeometricExtents.MinPoint.Z;
                thisDims_OverallZ = (thisDtObject.GeometricExtents.MaxPoint.Z + thisDtObject.GeometricExtents.MinPoint.Z) / 2 - ElevationOffset;
            }

            double thisTextEntryPoint_Y = Double.NaN;
            double thisZOffset_B = Double.NaN;
            double thisInsulThickness = 0;
            double thisZOffset_M = Double.NaN;
            double thisZOffset_TI = Double.NaN;
            double thisZOffset_C = Double.NaN;

            // The FD, FSD, MFD and CFD types read the setting "ShowElevationToMetalFD", which
            // defaults to false. All other types read "ShowElevationToMetal", which defaults to
            // true. So by default only these four types include insulation.
            if (thisDtObjectBase.ObjectType == ObjectType.FD ||
                thisDtObjectBase.ObjectType == ObjectType.FSD ||
                thisDtObjectBase.ObjectType == ObjectType.MFD ||
                thisDtObjectBase.ObjectType == ObjectType.CFD)
            {
                try
                {
                    // The try covers both the setting lookup and the parse. A failure in either
                    // leaves thickness at 0, so the span stays the bare extents height.
                    if (!UserData.GetBoolean("ShowElevationToMetalFD", false))
                    {
                        if (thisDtObjectBase.Props.ContainsKey("InsulationThickness"))
                        {
                            // If the property text does not parse, double.Parse throws before the
                            // assignment, and the empty catch keeps thickness at 0.
                            thisInsulThickness = double.Parse(thisDtObjectBase.Props["InsulationThickness"]);
                        }
                    }
                }
                catch
                {
                }

                // Insulation is added on both faces. Example: span 4 with thickness 0.5 becomes 5,
                // so with center 10 the bottom is 7.5 and the top is 12.5.
                thisDims_Radius3 = thisDims_Radius3 + thisInsulThickness * 2;
            }
            else
            {
                // Insulation is added here only when the user turns off the elevation-to-metal
                // display.
                if (!UserData.GetBoolean("ShowElevationToMetal", true))
                {
                    try
                    {
                        if (thisDtObjectBase.Props.ContainsKey("InsulationThickness"))
                        {
                            thisInsulThickness = double.Parse(thisDtObjectBase.Props["InsulationThickness"]);
                        }
                    }
                    catch
                    {
                    }

                    thisDims_Radius3 = thisDims_Radius3 + thisInsulThickness * 2;
                }
            }

            if (double.IsNaN(thisZOffset_M))
            {
                thisZOffset_M = 0.0;

                if (!Double.IsNaN(thisTextEntryPoint_Y) &&
                    !Double.IsNaN(thisZOffset_B) &&
                    thisZOffset_B > thisTextEntryPoint_Y)
                {
                    thisZOffset_M = (thisTextEntryPoint_Y - thisZOffset_B) / 2;
                }
            }

            if (double.IsNaN(thisZOffset_TI))
            {
                thisZOffset_TI = 0.0;

                if (!Double.IsNaN(thisTextEntryPoint_Y) &&
                    !Double.IsNaN(thisZOffset_B) &&
                    thisZOffset_B > thisTextEntryPoint_Y)
                {
                    thisZOffset_TI = (thisZOffset_B - thisTextEntryPoint_Y) / 2;
                }
            }

            if (Double.IsNaN(thisZOffset_C))
            {
                thisZOffset_C = 0.0;
            }

            // Top and bottom are placed symmetrically about the unadjusted center. This is why the
            // center offset is applied only after these two lines.
            double thisBottom = thisDims_OverallZ - thisDims_Radius3 / 2;
            double thisTop = thisDims_OverallZ + thisDims_Radius3 / 2;

            thisDims_OverallZ = thisDims_OverallZ + thisZOffset_C;
            if (thisZOffset_TI > 0) { thisBottom = thisBottom + thisZOffset_TI; }
            if (thisZOffset_M < 0) { thisTop = thisTop + thisZOffset_M; }
            // Manual per-object adjustments are added last, after the geometric offsets. A nonzero
            // value is flagged below with a trailing asterisk.
            thisBottom = thisBottom + thisDtObjectBase.ElevationAdjustBottom;
            thisTop = thisTop + thisDtObjectBase.ElevationAdjustTop;

            ConversionType ElevConversionType = UserData.GetConversionType("ElevConversionType", ConversionType.Invalid);
            ConversionType CurrConversionType = UserData.GetConversionType("CurrConversionType", ConversionType.Invalid);
            // An elevation-specific unit type overrides the general current one. The general one
            // is used only when the elevation setting is Invalid or unset.
            ConversionType thisCurrConversionType = ElevConversionType == ConversionType.Invalid ? CurrConversionType : ElevConversionType;

            // All three strings share the same unit type, fraction display and "ElevDispRounding"
            // step, which defaults to 0.5.
            BText = LabelUtilities.ConvertToLabel(thisBottom, thisCurrConversionType, LabelUtilities.FractionDisplayType, UserData.GetDouble("ElevDispRounding", 0.5), true);
            // Non-negative values get an explicit "+", so every label shows a sign.
            if (!BText.StartsWith("-")) { BText = BText.Insert(0, "+"); }
            // The asterisk marks a bottom value that includes a manual ElevationAdjustBottom.
            if (thisDtObjectBase.ElevationAdjustBottom != 0) { BText = BText + "*"; }
            TText = LabelUtilities.ConvertToLabel(thisTop, thisCurrConversionType, LabelUtilities.FractionDisplayType, UserData.GetDouble("ElevDispRounding", 0.5), true);
            if (!TText.StartsWith("-")) { TText = TText.Insert(0, "+"); }
            if (thisDtObjectBase.ElevationAdjustTop != 0) { TText = TText + "*"; }
            CText = LabelUtilities.ConvertToLabel(thisDims_OverallZ, thisCurrConversionType, LabelUtilities.FractionDisplayType, UserData.GetDouble("ElevDispRounding", 0.5), true);
            if (!CText.StartsWith("-")) { CText = CText.Insert(0, "+"); }
        }

        /// <summary>
        /// Entity-only overload. It always uses GeometricExtents and applies no insulation and no
        /// manual adjustments, because there is no DtObject to read them from. Formatting and signs
        /// match the DtObject overload, but no asterisks are added.
        /// </summary>
        public static void GetElevationTexts(Entity thisEntity, ref string TText, ref string BText, ref string CText, double ElevationOffset)
        {
            double thisDims_Radius3 = 0; double thisDims_OverallZ = 0;

            // The span is the full Z height of the extents, and the center is its midpoint shifted
            // by ElevationOffset.
            thisDims_Radius3 = thisEntity.GeometricExtents.MaxPoint.Z - thisEntity.GeometricExtents.MinPoint.Z;
            thisDims_OverallZ = (thisEntity.GeometricExtents.MaxPoint.Z + thisEntity.GeometricExtents.MinPoint.Z) / 2 - ElevationOffset;

            double thisTextEntryPoint_Y = Double.NaN;
            double thisZOffset_B = Double.NaN;
            double thisZOffset_M = Double.NaN;
            double thisZOffset_TI = Double.NaN;
            double thisZOffset_C = Double.NaN;

            if (double.IsNaN(thisZOffset_M))
            {
                thisZOffset_M = 0.0;

                if (!Double.IsNaN(thisTextEntryPoint_Y) &&
                    !Double.IsNaN(thisZOffset_B) &&
                    thisZOffset_B > thisTextEntryPoint_Y)
                {
                    thisZOffset_M = (thisTextEntryPoint_Y - thisZOffset_B) / 2;
                }
            }

            if (double.IsNaN(thisZOffset_TI))
            {
                thisZOffset_TI = 0.0;

                if (!Double.IsNaN(thisTextEntryPoint_Y) &&
                    !Double.IsNaN(thisZOffset_B) &&
                    thisZOffset_B > thisTextEntryPoint_Y)
                {
                    thisZOffset_TI = (thisZOffset_B - thisTextEntryPoint_Y) / 2;
                }
            }

            if (Double.IsNaN(thisZOffset_C))
            {
                thisZOffset_C = 0.0;
            }

            // Same symmetric placement as the DtObject overload: top and bottom are half the span
            // above and below the center.
            double thisBottom = thisDims_OverallZ - thisDims_Radius3 / 2;
            double thisTop = thisDims_OverallZ + thisDims_Radius3 / 2;

            thisDims_OverallZ = thisDims_OverallZ + thisZOffset_C;
            if (thisZOffset_TI > 0) { thisBottom = thisBottom + thisZOffset_TI; }
            if (thisZOffset_M < 0) { thisTop = thisTop + thisZOffset_M; }

            ConversionType ElevConversionType = UserData.GetConversionType("ElevConversionType", ConversionType.Invalid);
            ConversionType CurrConversionType = UserData.GetConversionType("CurrConversionType", ConversionType.Invalid);
            ConversionType thisCurrConversionType = ElevConversionType == ConversionType.Invalid ? CurrConversionType : ElevConversionType;

            // The "+" prefixing follows the other overload, so labels from both paths look alike.
            BText = LabelUtilities.ConvertToLabel(thisBottom, thisCurrConversionType, LabelUtilities.FractionDisplayType, UserData.GetDouble("ElevDispRounding", 0.5), true);
            if (!BText.StartsWith("-")) { BText = BText.Insert(0, "+"); }
            TText = LabelUtilities.ConvertToLabel(thisTop, thisCurrConversionType, LabelUtilities.FractionDisplayType, UserData.GetDouble("ElevDispRounding", 0.5), true);
            if (!TText.StartsWith("-")) { TText = TText.Insert(0, "+"); }
            CText = LabelUtilities.ConvertToLabel(thisDims_OverallZ, thisCurrConversionType, LabelUtilities.FractionDisplayType, UserData.GetDouble("ElevDispRounding", 0.5), true);
            if (!CText.StartsWith("-")) { CText = CText.Insert(0, "+"); }
        }

        /// <summary>
        /// Elevation strings for MEP pipes. It also returns TIText and BIText, the top and bottom
        /// measured over insulation on both sides. The center comes from one of three sources, in
        /// this order: the pipe axis at the label leader, the stored Bounds, or the entity extents.
        /// Unlike the other overloads, these strings get no "+" prefix and no asterisk.
        /// </summary>
        public static void GetMEPPipeElevationTexts(DtObject thisDtObjectBase, SyncLabel thisLabel, Entity thisDtObject, ref string TText, ref string BText, ref string CText, ref string TIText, ref string BIText, double ElevationOffset)
        {
            double thisDims_Radius3 = 0; double thisDims_Radius3_DoubleInsul = 0; double thisDims_OverallZ = 0;

            // A leader point of exactly (0,0), or with a NaN X, counts as unset. In that case the
            // center falls back to Bounds or extents.
            if (thisLabel != null &&
                !thisLabel.LeaderPoint.IsEqualTo(new Point2d(0, 0)) &&
                !Double.IsNaN(thisLabel.LeaderPoint.X))
            {
                // Dims.Radius3 is used as the span when it is set. A NaN value falls back to the
                // extents height.
                if (Double.IsNaN(thisDtObjectBase.Dims.Radius3))
                {
                    thisDims_Radius3 = thisDtObject.GeometricExtents.MaxPoint.Z - thisDtObject.GeometricExtents.MinPoint.Z;
                }
                else
                {
                    thisDims_Radius3 = thisDtObjectBase.Dims.Radius3;
                }

                // The 2D leader point is lifted into 3D on the label's plane so it can be compared
                // with the 3D axis.
                Point3d leaderPt = new Point3d(thisLabel.LabelPlane, thisLabel.LeaderPoint);
                // A NaN Length1 leaves the axis one unit long along Direction from Location.
                double length = 1;
                if (!Double.IsNaN(thisDtObjectBase.Dims.Length1))
                {
                    length = thisDtObjectBase.Dims.Length1;
                }
                Curve centerLine = new Line(thisDtObjectBase.Location, thisDtObjectBase.Location + thisDtObjectBase.Direction * length);
                // With extend set to false, the closest point is clamped to the segment. A leader
                // beyond either end therefore reads the Z of that end.
                Point3d closestPt = centerLine.GetClosestPointTo(leaderPt, false);

                // Only the Z of the projected point is used. On a sloped pipe, the center
                // therefore follows where the leader attaches.
                thisDims_OverallZ = closestPt.Z - ElevationOffset;
            }
            else if (thisDtObjectBase.Bounds != null)
            {
                double thisDtObjectBaseBoundsMax_Z = thisDtObjectBase.Bounds.GetMaximumPoint().Z;
                double thisDtObjectBaseBoundsMin_Z = thisDtObjectBase.Bounds.GetMinimumPoint().Z;
                thisDims_Radius3 = thisDtObjectBaseBoundsMax_Z - thisDtObjectBaseBoundsMin_Z;
                thisDims_OverallZ = (thisDtObjectBaseBoundsMax_Z + thisDtObjectBaseBoundsMin_Z) / 2 - ElevationOffset;
            }
            else
            {
                thisDims_Radius3 = thisDtObject.GeometricExtents.MaxPoint.Z - thisDtObject.GeometricExtents.MinPoint.Z;
                thisDims_OverallZ = (thisDtObject.GeometricExtents.MaxPoint.Z + thisDtObject.GeometricExtents.MinPoint.Z) / 2 - ElevationOffset;
            }

            double thisInsulThickness = 0;
            double thisZOffset_M = 0;
            double thisZOffset_TI = 0;
            double thisZOffset_C = 0;

            // As in the first overload, a missing or unparsable thickness leaves it at 0. In that
            // case the insulated and bare values come out equal.
            try
            {
                if (thisDtObjectBase.Props.ContainsKey("InsulationThickness"))
                {
                    thisInsulThickness = double.Parse(thisDtObjectBase.Props["InsulationThickness"]);
                }
            }
            catch
            {
            }

            // Example: span 0.5 with insulation 0.25 gives an insulated span of 1.0. With center
            // 8, bottom is 7.75 and top is 8.25, while the insulated values are 7.5 and 8.5.
            thisDims_Radius3_DoubleInsul = thisDims_Radius3 + thisInsulThickness * 2;

            // The insulated pair is computed before the offsets and manual adjustments below, so
            // the adjustments apply only to the bare top and bottom.
            double thisBottom = thisDims_OverallZ - thisDims_Radius3 / 2;
            double thisTop = thisDims_OverallZ + thisDims_Radius3 / 2;
            double thisBottom_DoubleInsul = thisDims_OverallZ - thisDims_Radius3_DoubleInsul / 2;
            double thisTop_DoubleInsul = thisDims_OverallZ + thisDims_Radius3_DoubleInsul / 2;

            thisDims_OverallZ = thisDims_OverallZ + thisZOffset_C;
            if (thisZOffset_M > 0) { thisBottom = thisBottom + thisZOffset_M; }
            if (thisZOffset_TI < 0) { thisTop = thisTop + thisZOffset_TI; }
            // The manual ElevationAdjustBottom and ElevationAdjustTop shift only BText and TText.
            // BIText and TIText keep the pure geometric values.
            thisBottom = thisBottom + thisDtObjectBase.ElevationAdjustBottom;
            thisTop = thisTop + thisDtObjectBase.ElevationAdjustTop;

            ConversionType ElevConversionType = UserData.GetConversionType("ElevConversionType", ConversionType.Invalid);
            ConversionType CurrConversionType = UserData.GetConversionType("CurrConversionType", ConversionType.Invalid);
            ConversionType thisCurrConversionType = ElevConversionType == ConversionType.Invalid ? CurrConversionType : ElevConversionType;

            // No sign prefix or asterisk is added here. Negative values keep the formatter's "-",
            // and positive values appear unsigned.
            BText = LabelUtilities.ConvertToLabel(thisBottom, thisCurrConversionType, LabelUtilities.FractionDisplayType, UserData.GetDouble("ElevDispRounding", 0.5), true);
            TText = LabelUtilities.ConvertToLabel(thisTop, thisCurrConversionType, LabelUtilities.FractionDisplayType, UserData.GetDouble("ElevDispRounding", 0.5), true);
            CText = LabelUtilities.ConvertToLabel(thisDims_OverallZ, thisCurrConversionType, LabelUtilities.FractionDisplayType, UserData.GetDouble("ElevDispRounding", 0.5), true);
            // The insulated strings use the same unit type and rounding as the bare ones, so the
            // two pairs can be compared directly.
            BIText = LabelUtilities.ConvertToLabel(thisBottom_DoubleInsul, thisCurrConversionType, LabelUtilities.FractionDisplayType, UserData.GetDouble("ElevDispRounding", 0.5), true);
            TIText = LabelUtilities.ConvertToLabel(thisTop_DoubleInsul, thisCurrConversionType, LabelUtilities.FractionDisplayType, UserData.GetDouble("ElevDispRounding", 0.5), true);
        }
    }
}

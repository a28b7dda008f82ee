/*
 * Builds the display strings that labels show for piping parts and rectangular fittings: an offset
 * callout worded by view direction, a stacked pipe and insulation elevation text, package and
 * system names, and an opening size. Each method reads the part's connections, dimensions or
 * property dictionaries from the DtObject, and reads text tokens and rounding from UserData, which
 * falls back to the defaults passed in. The offset method first reduces the geometry to two
 * numbers, Offset and offStream1, and the view string then picks how they are worded. The offset
 * and elevation texts fall back to N/A when nothing applies; the opening text stays empty instead.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using SolteNo.CoreClasses;
using SolteNo.SyroDexClasses;
using SolteNo.Enumerations;
using SolteNo.Utilities;

namespace SolteNo.Labels
{
    public static partial class LabelUtilities
    {
        #region private methods
        /// <summary>
        /// Returns a one-line offset callout for a fitting as seen from ViewString: an equal token,
        /// a signed size with OFFSET, or a direction token followed by the size.
        /// </summary>
        private static string GetLabelText_OFFSETLEFT2(DtObject thisDtObjectBase, string ViewString)
        {
            var labelText = "N/A";

            // Each end's size is its Width, or its Diameter when Width is NaN, so round
            // connections still give a usable size; connections 1 and 2 are read by index, so the
            // object must expose both entries.
            var Width1 = !double.IsNaN(thisDtObjectBase.Connections[1].Width)
                ? thisDtObjectBase.Connections[1].Width
                : thisDtObjectBase.Connections[1].Diameter;
            var Width2 = !double.IsNaN(thisDtObjectBase.Connections[2].Width)
                ? thisDtObjectBase.Connections[2].Width
                : thisDtObjectBase.Connections[2].Diameter;
            // Offset and offStream1 are the two side offsets the views compare; each branch of the
            // type test below sets both before the view switch reads them.
            var Offset = 0.0;
            var offStream1 = 0.0;

            var currConversionType = UserData.GetConversionType("CurrConversionType",
                ConversionType.Imp_Imp);
            var FinalDisplayRounding = UserData.GetDouble("OffsetDispRounding", 0.5);
            var ltFlatTop = UserData.GetString("FlatTopString", "FT");
            var ltFlatBottom = UserData.GetString("FlatBottomString", "FB");
            var ltEqualLeftRight = UserData.GetString("EqualLeftRightString", "EQ");
            var ltTopUp = UserData.GetString("TopUpString", "TU");
            var ltTopDown = UserData.GetString("TopDownString", "TD");
            var ltBottomUp = UserData.GetString("BottomUpString", "BU");
            var ltBottomDown = UserData.GetString("BottomDownString", "BD");
            var ltOffsetUp = UserData.GetString("OffsetUpString", "UP");
            var ltOffsetDown = UserData.GetString("OffsetDownString", "DN");


            // For a Y-branch or cross only OffsetLeft2 is used, with NaN taken as 0, and Offset is
            // its negation, e.g. OffsetLeft2 3 gives offStream1 3 and Offset -3.
            if ((thisDtObjectBase.ObjectType == ObjectType.Rect_YBranch ||
                 thisDtObjectBase.ObjectType == ObjectType.Rect_Cross))
            {
                offStream1 = double.IsNaN(thisDtObjectBase.Dims.OffsetLeft2) ? 0 : thisDtObjectBase.Dims.OffsetLeft2;
                Offset = -offStream1;
            }
            else if ((thisDtObjectBase.ObjectType == ObjectType.Rect_Pants))
            {
                // Unlike the first two connections, the third falls back to 0 rather than to its
                // Diameter when Width is NaN.
                var width3 = !double.IsNaN(thisDtObjectBase.Connections[3].Width)
                    ? thisDtObjectBase.Connections[3].Width
                    : 0;

                var offStream2 = double.IsNaN(thisDtObjectBase.Dims.OffsetLeft2) ? 0 : thisDtObjectBase.Dims.OffsetLeft2;
                offStream1 = double.IsNaN(thisDtObjectBase.Dims.OffsetLeft1) ? 0 : thisDtObjectBase.Dims.OffsetLeft1;

                // The offset is negated so it carries the same sign convention as the Y-branch and
                // cross case, e.g. Width2 10, OffsetLeft2 3, width3 6, Width1 24, OffsetLeft1 2
                // gives -((10 + 3 + 6) - 24 + 2) = 3.
                Offset = ((Width2 + offStream2 + width3) - Width1 + offStream1) * -1;
            }
            else
            {
                // For other types offStream1 is what is left of Width1 after OffsetRight1 and
                // Width2, e.g. Width1 24, OffsetRight1 4 and Width2 16 give offStream1 4, so both
                // values match and TOP shows the equal token; OffsetRight1 is used as read,
                // without the NaN check.
                Offset = thisDtObjectBase.Dims.OffsetRight1;
                offStream1 = Width1 - Offset - Width2;
            }

            // A view string other than the six listed leaves the label as N/A.
            switch (ViewString)
            {
                case "TOP":
                    // Both values are compared at one decimal place; for a Y-branch or cross,
                    // where Offset is the negative of offStream1, they match only when offStream1
                    // rounds to 0.
                    if (Math.Round(Offset, 1) == Math.Round(offStream1, 1))
                    {
                        labelText = ltEqualLeftRight;
                    }
                    else
                    {
                        // TOP formats offStream1 with its sign, while BOTTOM formats Offset, so
                        // the two views can show different sides of the same fitting.
                        labelText = LabelUtilities.ConvertToLabel(offStream1, currConversionType, FractionDisplayType,
                            FinalDisplayRounding, false);
                        // Only the three listed conversion types get an inch mark; any other type
                        // leaves the number without a unit sign.
                        switch (currConversionType)
                        {
                            case ConversionType.Imp_Imp:
                                labelText += "\"";
                                break;
                            case ConversionType.Met_ImpH:
                                labelText += "\"";
                                break;
                            case ConversionType.Met_ImpS:
                                labelText += "\"";
                                break;
                        }

                        labelText += " OFFSET";
                    }

                    break;
                case "BOTTOM":
                    if (Math.Round(Offset, 1) == Math.Round(offStream1, 1))
                    {
                        labelText = ltEqualLeftRight;
                    }
                    else
                    {
                        // BOTTOM uses the same equal test as TOP but formats Offset, e.g. the
                        // other-type fitting with Offset 3 and offStream1 5 shows the formatted 3
                        // with OFFSET here and the formatted 5 in TOP.
                        labelText = LabelUtilities.ConvertToLabel(Offset, currConversionType, FractionDisplayType,
                            FinalDisplayRounding, false);
                        switch (currConversionType)
                        {
                            case ConversionType.Imp_Imp:
                                labelText += "\"";
                                break;
                            case ConversionType.Met_ImpH:
                                labelText += "\"";
                                break;
                            case ConversionType.Met_ImpS:
                                labelText += "\"";
                                break;
                        }

                        labelText += " OFFSET";
                    }

                    break;
                case "LEFT":
                    // The flat threshold is the display rounding itself, e.g. with the default 0.5
                    // an offStream1 of 0.3 prints the flat-top token, while 0.5 is formatted as a
                    // real offset.
                    if (Math.Abs(offStream1) < FinalDisplayRounding)
                    {
                        labelText = ltFlatTop;
                    }
                    else
                    {
                        var upText = ltTopUp;
                        var downText = ltTopDown;

                        // When the two offsets are equal and opposite at one decimal, which is
                        // always so for a Y-branch or cross, the generic up and down tokens
                        // replace the top-up and top-down ones.
                        if (Math.Round(Offset, 1) == -Math.Round(offStream1, 1))
                        {
                            upText = ltOffsetUp;
                            downText = ltOffsetDown;
                        }

                        // The magnitude is formatted and the direction comes from the prefix: a
                        // positive offStream1 takes the down token and a negative one the up
                        // token, e.g. an other-type fitting with offStream1 -2 gets the top-up
                        // token ahead of the formatted 2.
                        labelText = LabelUtilities.ConvertToLabel(Math.Abs(offStream1), currConversionType,
                            FractionDisplayType, FinalDisplayRounding, false);

                        if (offStream1 > 0)
                        {
                            labelText = downText + " " + labelText;
                        }

                        if (offStream1 < 0)
                        {
                            labelText = upText + " " + labelText;
                        }

                        // The inch mark goes after the direction prefix and number, so it ends the
                        // text.
                        switch (currConversionType)
                        {
                            case ConversionType.Imp_Imp:
                                labelText += "\"";
                                break;
                            case ConversionType.Met_ImpH:
                                labelText += "\"";
                                break;
                            case ConversionType.Met_ImpS:
                                labelText += "\"";
                                break;
                        }
                    }

                    break;
                case "RIGHT":
                    // RIGHT mirrors LEFT with the flat-bottom and bottom tokens, and its sign
                    // mapping is reversed: a positive offStream1 reads as up and a negative one as
                    // down.
                    if (Math.Abs(offStream1) < FinalDisplayRounding)
                    {
                        labelText = ltFlatBottom;
                    }
                    else
                    {
                        var upText = ltBottomUp;
                        var downText = ltBottomDown;

                        // Same equal-and-opposite test as LEFT, swapping in the generic up and
                        // down tokens.
                        if (Math.Round(Offset, 1) == -Math.Round(offStream1, 1))
                        {
                            upText = ltOffsetUp;
                            downText = ltOffsetDown;
                        }

                        labelText = LabelUtilities.ConvertToLabel(Math.Abs(offStream1), currConversionType,
                            FractionDisplayType, FinalDisplayRounding, false);

                        if (offStream1 > 0)
                        {
                            labelText = upText + " " + labelText;
                        }

                        if (offStream1 < 0)
                        {
                            labelText = downText + " " + labelText;
                        }

                        switch (currConversionType)
                        {
                            case ConversionType.Imp_Imp:
                                labelText += "\"";
                                break;
                            case ConversionType.Met_ImpH:
                                labelText += "\"";
                                break;
                            case ConversionType.Met_ImpS:
                                labelText += "\"";
                                break;
                        }
                    }

                    break;
                // FRONT and BACK share the TOP wording, formatting offStream1 with its sign.
                case "FRONT":
                case "BACK":
                    if (Math.Round(Offset, 1) == Math.Round(offStream1, 1))
                    {
                        labelText = ltEqualLeftRight;
                    }
                    else
                    {
                        labelText = LabelUtilities.ConvertToLabel(offStream1, currConversionType, FractionDisplayType,
                            FinalDisplayRounding, false);
                        switch (currConversionType)
                        {
                            case ConversionType.Imp_Imp:
                                labelText += "\"";
                                break;
                            case ConversionType.Met_ImpH:
                                labelText += "\"";
                                break;
                            case ConversionType.Met_ImpS:
                                labelText += "\"";
                                break;
                        }

                        labelText += " OFFSET";
                    }

                    break;
            }


            return labelText;
        }

        /// <summary>
        /// Builds a multi-line elevation text from the pipe's top, centerline, bottom and
        /// insulation elevations, keeping only the lines the label has switched on.
        /// </summary>
        private static string GetLabelText_PIPEELEV(Entity thisDtObject, DtObject thisDtObjectBase,
            SyncLabel thisLabel, string ElevationOption)
        {
            string ltFinal = "";
            string topPipe = "", centerLine = "", bottomPipe = "", topInsul = "", bottomInsul = "";
            string bottomPipePrefix = "", centerLinePrefix = "", topPipePrefix = "",
                bottomInsulPrefix = "", topInsulPrefix = "";
            string staHC = "";

            // GetElevOffset returns the offset passed on to the elevation texts and may fill staHC
            // by reference; that text is added as a last line below.
            var offset = GetElevOffset(thisDtObject, thisDtObjectBase, ref staHC);

            // The five elevation strings are filled by reference and stay empty if the call does
            // not set them.
            GetMEPPipeElevationTexts(thisDtObjectBase, thisLabel, thisDtObject, ref topPipe, ref bottomPipe,
                ref centerLine, ref topInsul, ref bottomInsul, offset);

            // Each prefix is looked up only when the part's HiddenProps holds the matching key;
            // without it the prefix stays empty and the line starts with the separating space.
            if (thisDtObjectBase.HiddenProps.ContainsKey("TopElevPrefix"))
            {
                topPipePrefix = UserData.GetString("PipeTopElevationPrefix", "T.O.P.");
            }

            if (thisDtObjectBase.HiddenProps.ContainsKey("BottomElevPrefix"))
            {
                bottomPipePrefix = UserData.GetString("PipeBottomElevationPrefix", "B.O.P.");
            }

            if (thisDtObjectBase.HiddenProps.ContainsKey("CLElevPrefix"))
            {
                centerLinePrefix = UserData.GetString("PipeCLElevationPrefix", " h EL.");
            }

            if (thisDtObjectBase.HiddenProps.ContainsKey("TopInsulElevPrefix"))
            {
                topInsulPrefix = UserData.GetString("PipeTopInsulElevationPrefix", "T.O.I.");
            }

            if (thisDtObjectBase.HiddenProps.ContainsKey("BottomInsulElevPrefix"))
            {
                bottomInsulPrefix = UserData.GetString("PipeBottomInsulElevationPrefix", "T.O.T.");
            }

            // Lines are appended in a fixed top-to-bottom order, insulation top, pipe top,
            // centerline, pipe bottom and insulation bottom, each only when its child key exists
            // and is true, with a newline before every line after the first.
            if (thisLabel.Children.Keys.Count > 0)
            {
                if (thisLabel.Children.ContainsKey("INSU_TOP") && thisLabel.Children["INSU_TOP"])
                {
                    var tempString = topInsulPrefix + " " + topInsul;
                    if ((!string.IsNullOrEmpty(tempString)))
                    {
                        if ((!string.IsNullOrEmpty(ltFinal)))
                            ltFinal += Environment.NewLine;
                        ltFinal += tempString;
                    }
                }

                if (thisLabel.Children.ContainsKey("PIPE_TOP") && thisLabel.Children["PIPE_TOP"])
                {
                    var tempString = topPipePrefix + " " + topPipe;
                    if ((!string.IsNullOrEmpty(tempString)))
                    {
                        if ((!string.IsNullOrEmpty(ltFinal)))
                            ltFinal += Environment.NewLine;
                        ltFinal += tempString;
                    }
                }

                if (thisLabel.Children.ContainsKey("PIPE_CL") && thisLabel.Children["PIPE_CL"])
                {
                    var tempString = centerLinePrefix + " " + centerLine;
                    if ((!string.IsNullOrEmpty(tempString)))
                    {
                        if ((!string.IsNullOrEmpty(ltFinal)))
                            ltFinal += Environment.NewLine;
                        ltFinal += tempString;
                    }
                }

                if (thisLabel.Children.ContainsKey("PIPE_BOTTOM") && thisLabel.Children["PIPE_BOTTOM"])
                {
                    var tempString = bottomPipePrefix + " " + bottomPipe;
                    if ((!string.IsNullOrEmpty(tempString)))
                    {
                        if ((!string.IsNullOrEmpty(ltFinal)))
                            ltFinal += Environment.NewLine;
                        ltFinal += tempString;
                    }
                }

                if (thisLabel.Children.ContainsKey("INSU_BOTTOM") && thisLabel.Children["INSU_BOTTOM"])
                {
                    var tempString = bottomInsulPrefix + " " + bottomInsul;
                    if ((!string.IsNullOrEmpty(tempString)))
                    {
                        if ((!string.IsNullOrEmpty(ltFinal)))
                            ltFinal += Environment.NewLine;
                        ltFinal += tempString;
                    }
                }
            }

            // The staHC text always goes on its own line after the elevation lines.
            if ((!string.IsNullOrEmpty(staHC)))
            {
                ltFinal = ltFinal + Environment.NewLine + staHC;
            }

            // With no child switched on and no staHC text the label reads N/A.
            if (string.IsNullOrEmpty(ltFinal))
                ltFinal = "N/A";

            return ltFinal;
        }
        #endregion

        #region miscellaneous text
        /// <summary>
        /// Returns the part's Package property in upper case.
        /// </summary>
        internal static string GetLabelText_PACKAGE(DtObject thisDtObjectBase)
        {
            var labelText = "N/A";
            // A missing key makes TryGetValue set labelText to null, so the result is then null
            // rather than N/A.
            thisDtObjectBase.Props.TryGetValue("Package", out labelText);

            if (!string.IsNullOrEmpty(labelText))
            {
                labelText = labelText.ToUpper();
            }

            return labelText;
        }

        /// <summary>
        /// Returns the part's system name in upper case, read from a property that depends on the
        /// object type.
        /// </summary>
        internal static string GetLabelText_SYSTEM(DtObject thisDtObjectBase)
        {
            var labelText = "N/A";
            // Pipes and pipe fittings keep the name under System, and every other type under
            // SystemName; as with the package text, a missing key yields null.
            if (thisDtObjectBase.ObjectType == ObjectType.MEP_Base_Pipe ||
                thisDtObjectBase.ObjectType == ObjectType.MEP_Base_Pipe_Fitting)
            {
                thisDtObjectBase.Props.TryGetValue("System", out labelText);

                if (!string.IsNullOrEmpty(labelText))
                {
                    labelText = labelText.ToUpper();
                }
            }
            else
            {
                thisDtObjectBase.Props.TryGetValue("SystemName", out labelText);

                if (!string.IsNullOrEmpty(labelText))
                {
                    labelText = labelText.ToUpper();
                }
            }

            return labelText;
        }

        #endregion

        #region structure text

        /// <summary>
        /// Returns the size text for rectangular openings, sleeves, voids and penetrations.
        /// </summary>
        internal static string GetLabelText_OPENING(DtObject thisDtObjectBase)
        {
            var currConversionType = UserData.GetConversionType("CurrConversionType",
                ConversionType.Imp_Imp);
            var ImpToMetDispRounding = UserData.GetDouble("ImpToMetDispRounding", 10.0);
            var MetToImpDispRounding = UserData.GetDouble("MetToImpDispRounding", 0.25);
            var SizeDispRounding = UserData.GetDouble("SizeDispRounding", 0.25);
            var GenDispRounding = UserData.GetDouble("GenDispRounding", 0.5);
            var labelText = "";

            // The indexer requires both OpeningSize and StructuralType to be present in Props
            // before any type check is made.
            var openingSize = thisDtObjectBase.Props["OpeningSize"].ToString();

            var structuralType = thisDtObjectBase.Props["StructuralType"].ToString();

            // Only the four rectangular opening types get text, from GetOpeningSizeText with
            // false; any other type returns an empty string rather than N/A.
            switch (thisDtObjectBase.ObjectType)
            {
                case ObjectType.Rect_RectOpening:
                case ObjectType.Rect_RectSleeve:
                case ObjectType.Rect_RectVoid:
                case ObjectType.Rect_RectPen:
                    labelText += GetOpeningSizeText(thisDtObjectBase, false);

                    break;
            }

            return labelText;
        }
        #endregion
    }
}

/*
 * Builds the display text for a drawing label from the object the label annotates. Two
 * SetLabelText overloads switch on the label's name and write the result into the SyncLabel's
 * TextValue field. The first reads the dimensions, connections and properties of a DtObject and
 * formats most lengths through ConvertToLabel, using rounding steps and a conversion type read
 * from UserData. The second reads the properties of an ILabel, most often a Part3d or a
 * HoleOpening. Both start from "N/A" when the incoming text is empty. Unless a branch returns
 * early, both end by handing the text by reference to AddChildText.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using SolteNo;
using SolteNo.SyroDexClasses;
using SolteNo.CoreClasses;
using SolteNo.CoreInterfaces;
using SolteNo.Utilities;
using SolteNo.Enumerations;
using SolteNo.StructureKit.Parts;

namespace SolteNo.Labels
{
    public static partial class LabelUtilities
    {
        /// <summary>
        /// Fills thisLabel.TextValue for a DtObject. The switch gives a first value, then three
        /// checks after it may replace that value or skip the child-text step. Several cases break
        /// without assigning anything, so the label keeps whatever text it arrived with, or "N/A"
        /// if that text was empty.
        /// </summary>
        public static void SetLabelText(DtObject thisDtObjectBase, Entity thisDtObject, SyncLabel thisLabel)
        {
            // Labels with no text start as "N/A". The connection-size fallback after the switch
            // depends on this marker, and so do the cases that break early to leave the text
            // unchanged.
            if (string.IsNullOrEmpty(thisLabel.TextValue))
            {
                thisLabel.TextValue = "N/A";
            }

            //Conversion calculations
            ConversionType ElevationConversionType = UserData.GetConversionType("ElevConversionType", ConversionType.Invalid);
            // CurrConversionType is passed to every ConvertToLabel call below. It also decides
            // whether an inch mark is appended in the SPAN, STRAIGHT and PIPINGSYSTEM cases, where
            // only Imp_Imp, Met_ImpH and Met_ImpS add the mark.
            ConversionType CurrConversionType = UserData.GetConversionType("CurrConversionType", ConversionType.Invalid);

            // Most cases below assign TextValue outright. Any name that no case lists, such as
            // "CONN2" or an ELEVATION label, falls to default and becomes "N/A". The checks after
            // the switch then take over for those names.
            switch (thisLabel.LabelName)
            {
                case "ANGLE":
                    {
                        double tempValue = thisDtObjectBase.Dims.Angle1;
                        // The angle is rounded to two decimals before the degree glyph for the
                        // current font is appended. An angle of 44.987 becomes "44.99" followed by
                        // that glyph.
                        thisLabel.TextValue = (Math.Round(tempValue, 2)).ToString() + FontHelper.Degrees(CurrEnablerFont);
                        break;
                    }
                // ANGLEL and ANGLER read the same two angles but swap them when the view is BOTTOM
                // or BACK. In those views ANGLEL shows Angle2 and ANGLER shows Angle1, and in
                // every other view it is the other way round.
                case "ANGLEL":
                    {
                        double tempValue = (thisLabel.ViewDirection == "BOTTOM" || thisLabel.ViewDirection == "BACK") ? thisDtObjectBase.Dims.Angle2 : thisDtObjectBase.Dims.Angle1;
                        thisLabel.TextValue = (Math.Round(tempValue, 2)).ToString() + FontHelper.Degrees(CurrEnablerFont);
                        break;
                    }
                case "ANGLER":
                    {
                        double tempValue = (thisLabel.ViewDirection == "BOTTOM" || thisLabel.ViewDirection == "BACK") ? thisDtObjectBase.Dims.Angle1 : thisDtObjectBase.Dims.Angle2;
                        thisLabel.TextValue = (Math.Round(tempValue, 2)).ToString() + FontHelper.Degrees(CurrEnablerFont);
                        break;
                    }
                case "CANVAS":
                    {
                        // The size comes from connection 1. The flag passed to GetSizeText is true
                        // only for the LEFT and RIGHT views. FRONT and BACK views also get " CANV"
                        // appended, while TOP and BOTTOM views get the bare size.
                        thisLabel.TextValue = GetSizeText(thisDtObjectBase, (thisLabel.ViewDirection == "LEFT" || thisLabel.ViewDirection == "RIGHT"), 1);
                        if (thisLabel.ViewDirection == "FRONT" || thisLabel.ViewDirection == "BACK")
                        {
                            thisLabel.TextValue += " CANV";
                        }
                        break;
                    }
                case "CAP":
                    {
                        thisLabel.TextValue = "EC";
                        break;
                    }
                case "DIAMETER":
                    {
                        // A NaN Radius3 leaves the existing text in place rather than formatting
                        // NaN.
                        if (double.IsNaN(thisDtObjectBase.Dims.Radius3))
                        {
                            break;
                        }

                        // The fraction denominator is the reciprocal of the SizeDispRounding step.
                        // The default 0.25 gives 4, and a step of 0.125 gives 8. Convert.ToInt32
                        // rounds any non-integral quotient to the nearest integer, so the setting
                        // must be nonzero.
                        thisLabel.TextValue = GetTextFraction(thisDtObjectBase.Dims.Radius3, FractionType.RoundedDecimal, Convert.ToInt32(1.0 / UserData.GetDouble("SizeDispRounding", 0.25)), false) + FontHelper.Diameter(CurrEnablerFont);
                        break;
                    }
                case "FLEXSIZE":
                    {                        
                        // Reads the diameter of the entry at index 1 of Connections. The value is
                        // formatted with the current FractionDisplayType and the SizeDispRounding
                        // step, then gets the diameter glyph.
                        double tempValue = thisDtObjectBase.Connections[1].Diameter;
                        thisLabel.TextValue = ConvertToLabel(tempValue, CurrConversionType, FractionDisplayType, UserData.GetDouble("SizeDispRounding", 0.25), false);
                        thisLabel.TextValue += FontHelper.Diameter(CurrEnablerFont);                        
                        break;
                    }
                case "HOLE":
                    {
                        double tempValue1 = thisDtObjectBase.Connections[1].Width;
                        double tempValue2 = thisDtObjectBase.Connections[1].Depth;
                        // Width and depth are printed with plain ToString, with no unit conversion
                        // or rounding. A width of 12 and a depth of 8 produce "12x8 OPNG.".
                        thisLabel.TextValue = tempValue1.ToString() + "x" + tempValue2.ToString() + " OPNG.";
                        break;
                    }
                case "RACKSIZE":
                {
                    // Without a SizeValue property the label keeps its current text.
                    if (!thisDtObjectBase.Props.ContainsKey("SizeValue"))
                    {
                        break;
                    }

                    thisLabel.TextValue = thisDtObjectBase.Props["SizeValue"];
                    break;
                }
                case "LENGTH":
                case "LENGTHCROTCH":
                    {
                        //Straight length
                        thisLabel.TextValue = GetLabelText_LENGTH(thisDtObjectBase, thisLabel.ViewDirection);
                        break;
                    }
                case "LENGTHR":
                    {
                        double lengthRoundRect = UserData.GetDouble("LenDispRndRect", 0.5);
                        // A NaN length is shown as 0.0 instead of being skipped. This differs from
                        // OVERLAP and DIAMETER, which leave the text unchanged on NaN.
                        double tempValue = !double.IsNaN(thisDtObjectBase.Dims.Length3) ? thisDtObjectBase.Dims.Length3 : 0.0;
                        thisLabel.TextValue = ConvertToLabel(tempValue, CurrConversionType, FractionDisplayType, lengthRoundRect, false);
                        break;
                    }
                case "LENGTHL":
                    {
                        double lengthRoundRect = UserData.GetDouble("LenDispRndRect", 0.5);
                        double tempValue = !double.IsNaN(thisDtObjectBase.Dims.Length2) ? thisDtObjectBase.Dims.Length2 : 0.0;
                        thisLabel.TextValue = ConvertToLabel(tempValue, CurrConversionType, FractionDisplayType, lengthRoundRect, false);
                        break;
                    }
                case "OVERLAP":
                    {
                        //Straight length
                        if (Double.IsNaN(thisDtObjectBase.Dims.Straight1))
                        {
                            break;
                        }
                        // The overlap uses the Straight1 dimension, rounded to the
                        // LenDispRndSpiral step, and gets " OVERLAP" appended.
                        thisLabel.TextValue = ConvertToLabel(thisDtObjectBase.Dims.Straight1, CurrConversionType, FractionDisplayType, UserData.GetDouble("LenDispRndSpiral", 0.5), false);
                        thisLabel.TextValue += " OVERLAP";
                        break;
                    }
                case "LINER":
                    {
                        // Each part has its own default, so a missing property only affects its
                        // half of the text. A LinerThickness of "2" with no LinerType yields
                        // "2xNONE", and with neither property the text is "0xNONE".
                        string thickness = "0x", type = "NONE";
                        if (thisDtObjectBase.Props.ContainsKey("LinerThickness"))
                        {
                            thickness = thisDtObjectBase.Props["LinerThickness"]+"x";
                        }
                        if (thisDtObjectBase.Props.ContainsKey("LinerType"))
                        {
                            type = thisDtObjectBase.Props["LinerType"];
                        }
                        thisLabel.TextValue = thickness + type;
                        break;
                    }
                case "NUMBER":
                    {
                        // TryGetValue writes its out argument even when the key is absent, so a
                        // missing PieceNumber sets TextValue to null rather than keeping "N/A".
                        thisDtObjectBase.Props.TryGetValue("PieceNumber", out thisLabel.TextValue);
                        // A null or empty piece number, or one stored as "N/A", shows as "#". The
                        // non-short-circuit | evaluates both comparisons, and comparing null with
                        // == is still valid.
                        if (string.IsNullOrEmpty(thisLabel.TextValue) | thisLabel.TextValue == "N/A")
                        {
                            thisLabel.TextValue = "#";
                        }
                        break;
                    }
                case "OFFSETBOTTOM":
                        // The OFFSET cases pass a connection index of 1 or 2 to the formatter. The
                        // plain and "2" variants use index 1, and BRANCH uses index 2.
                        thisLabel.TextValue = GetLabelText_OFFSETBOTTOM(thisDtObjectBase, thisLabel.ViewDirection, 1);
                    break;
                case "OFFSETBOTTOM2":
                thisLabel.TextValue = GetLabelText_OFFSETBOTTOM2(thisDtObjectBase, thisLabel.ViewDirection, 1);
                    break;
                case "OFFSETBOTTOML":
                    // OFFSETBOTTOML and OFFSETBOTTOMR swap connections 1 and 2 in the BOTTOM and
                    // BACK views, the same swap used for ANGLEL and ANGLER. The OFFSETTOPL and
                    // OFFSETTOPR cases below do the same.
                    thisLabel.TextValue = GetLabelText_OFFSETBOTTOM(thisDtObjectBase, thisLabel.ViewDirection, ((thisLabel.ViewDirection == "BOTTOM" || thisLabel.ViewDirection == "BACK") ? 2 : 1));
                    break;
                case "OFFSETBOTTOMBRANCH":
                    thisLabel.TextValue = GetLabelText_OFFSETBOTTOM(thisDtObjectBase, thisLabel.ViewDirection, 2);
                    break;
                case "OFFSETBOTTOMR":
                    thisLabel.TextValue = GetLabelText_OFFSETBOTTOM(thisDtObjectBase, thisLabel.ViewDirection, ((thisLabel.ViewDirection == "BOTTOM" || thisLabel.ViewDirection == "BACK") ? 1 : 2));
                    break;
                case "OFFSETTOP":
                    thisLabel.TextValue = GetLabelText_OFFSETTOP(thisDtObjectBase, thisLabel.ViewDirection, 1);
                    break;
                case "OFFSETTOP2":
                    thisLabel.TextValue = GetLabelText_OFFSETTOP2(thisDtObjectBase, thisLabel.ViewDirection, 1);
                    break;
                case "OFFSETTOPL":
                    thisLabel.TextValue = GetLabelText_OFFSETTOP(thisDtObjectBase, thisLabel.ViewDirection, ((thisLabel.ViewDirection == "BOTTOM" || thisLabel.ViewDirection == "BACK") ? 2 : 1));
                    break;
                case "OFFSETTOPBRANCH":
                    thisLabel.TextValue = GetLabelText_OFFSETTOP(thisDtObjectBase, thisLabel.ViewDirection, 2);
                    break;
                case "OFFSETTOPR":
                    thisLabel.TextValue = GetLabelText_OFFSETTOP(thisDtObjectBase, thisLabel.ViewDirection, ((thisLabel.ViewDirection == "BOTTOM" || thisLabel.ViewDirection == "BACK") ? 1 : 2));
                    break;
                case "OFFSETRIGHT":
                    // The left and right offset formatters take only the view direction and
                    // receive no connection index.
                    thisLabel.TextValue = GetLabelText_OFFSETRIGHT(thisDtObjectBase, thisLabel.ViewDirection);
                    break;
                case "OFFSETRIGHT2":
                    thisLabel.TextValue = GetLabelText_OFFSETRIGHT2(thisDtObjectBase, thisLabel.ViewDirection);
                    break;
                    case "OFFSETLEFT":
                        thisLabel.TextValue = GetLabelText_OFFSETLEFT(thisDtObjectBase, thisLabel.ViewDirection);
                        break; 
                    case "OFFSETLEFT2":
                        thisLabel.TextValue = GetLabelText_OFFSETLEFT2(thisDtObjectBase, thisLabel.ViewDirection);
                        break;
                    case "RADIUS":
                    {
                        double tempValue = thisDtObjectBase.Dims.Radius1;
                        // Radii use RoundedDecimal with their own RadiusDispRounding step instead
                        // of FractionDisplayType. The "R" suffix is left off for any object type
                        // whose name starts with "Rect_Elbow_Angled".
                        thisLabel.TextValue = ConvertToLabel(tempValue, CurrConversionType, FractionType.RoundedDecimal, UserData.GetDouble("RadiusDispRounding", 0.5), false);
                        if (!thisDtObjectBase.ObjectType.ToString().StartsWith("Rect_Elbow_Angled"))
                        {
                            thisLabel.TextValue += "R";
                        }
                        break;
                    }
                case "RADIUSL":
                    {
                        // RADIUSL and RADIUSR use the same BOTTOM/BACK swap of Radius1 and Radius2
                        // as the angle labels. Unlike RADIUS, they always append "R".
                        double tempValue = (thisLabel.ViewDirection == "BOTTOM" || thisLabel.ViewDirection == "BACK") ? thisDtObjectBase.Dims.Radius2 : thisDtObjectBase.Dims.Radius1;
                        thisLabel.TextValue = ConvertToLabel(tempValue, CurrConversionType, FractionType.RoundedDecimal, UserData.GetDouble("RadiusDispRounding", 0.5), false);
                        thisLabel.TextValue += "R";
                        break;
                    }
                case "RADIUSR":
                    {
                        double tempValue = (thisLabel.ViewDirection == "BOTTOM" || thisLabel.ViewDirection == "BACK") ? thisDtObjectBase.Dims.Radius1 : thisDtObjectBase.Dims.Radius2;
                        thisLabel.TextValue = ConvertToLabel(tempValue, CurrConversionType, FractionType.RoundedDecimal, UserData.GetDouble("RadiusDispRounding", 0.5), false);
                        thisLabel.TextValue += "R";
                        break;
                    }
                case "SPAN":
                    {
                        double tempValue = 0.0;
                        // The span value is taken from the OffsetLeft2 dimension.
                        tempValue = thisDtObjectBase.Dims.OffsetLeft2;
                        thisLabel.TextValue = ConvertToLabel(tempValue, CurrConversionType, FractionType.RoundedDecimal, UserData.GetDouble("StraightDispRounding", 0.5), false);
                        // Only the three listed conversion types add an inch mark, and every other
                        // type leaves the number bare. If the converted text is 24, Imp_Imp gives
                        // 24"SPAN, while other types give 24SPAN.
                        switch (CurrConversionType)
                        {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                            {
                                thisLabel.TextValue += "\"";
                                break;
                            }
                        }
                        thisLabel.TextValue += "SPAN";
                        break;
                    }
                case "SPECIAL":
                        // As with NUMBER, a missing Special property sets TextValue to null
                        // through the out parameter.
                        thisDtObjectBase.Props.TryGetValue("Special", out thisLabel.TextValue);
                        break; 
                    case "STRAIGHT1":
                case "STRAIGHT2":
                case "STRAIGHT3":
                case "STRAIGHT4":
                case "STRAIGHT5":
                    {
                        // The inner switch maps each STRAIGHTn label to the Dims field with the
                        // same number. Every name that reaches this block is one of the five
                        // listed, so tempValue is always reassigned.
                        double tempValue = 0.0;
                        switch (thisLabel.LabelName)
                        {
                            case "STRAIGHT1":
                                {
                                    tempValue = thisDtObjectBase.Dims.Straight1;
                                    break;
                                }
                            case "STRAIGHT2":
                                {
                                    tempValue = thisDtObjectBase.Dims.Straight2;
                                    break;
                                }
                            case "STRAIGHT3":
                                {
                                    tempValue = thisDtObjectBase.Dims.Straight3;
                                    break;
                                }
                            case "STRAIGHT4":
                                {
                                    tempValue = thisDtObjectBase.Dims.Straight4;
                                    break;
                                }
                            case "STRAIGHT5":
                                {
                                    tempValue = thisDtObjectBase.Dims.Straight5;
                                    break;
                                }
                        }
                        thisLabel.TextValue = ConvertToLabel(tempValue, CurrConversionType, FractionType.RoundedDecimal, UserData.GetDouble("StraightDispRounding", 0.5), false);
                        // For these square-throat elbows, the square tee and Rect_Offset_Zee, the
                        // suffix depends on the view. In all other cases it is "STR".
                        // Rect_Offset_Zee enters this branch but is excluded from both suffix
                        // blocks, so it always keeps the bare converted number.
                        if (thisDtObjectBase.ObjectType.ToString().StartsWith("Rect_Elbow_Square") || thisDtObjectBase.ObjectType == ObjectType.Spiral_Elbow_SquareT_AngledH ||
                            thisDtObjectBase.ObjectType == ObjectType.Spiral_Elbow_Square || thisDtObjectBase.ObjectType == ObjectType.Rect_Tee_Square ||
                            thisDtObjectBase.ObjectType == ObjectType.Rect_Offset_Zee)
                        {
                            // STRAIGHT1, 3 and 4 get "TH" only in the FRONT and BACK views. In the
                            // TOP, BOTTOM, LEFT or RIGHT views they keep the bare number.
                            if (thisLabel.LabelName == "STRAIGHT1" || thisLabel.LabelName == "STRAIGHT3" || thisLabel.LabelName == "STRAIGHT4")
                            {
                                if (thisLabel.ViewDirection == "FRONT" || thisLabel.ViewDirection == "BACK")
                                {
                                    if (thisDtObjectBase.ObjectType != ObjectType.Rect_Offset_Zee)
                                    {
                                        // The EndsWith check stops a second inch mark from being
                                        // added if ConvertToLabel already ended the text with one.
                                        // The same check appears in the other suffix blocks below.
                                        if (!thisLabel.TextValue.EndsWith("\""))
                                        {
                                            switch (CurrConversionType)
                                            {
                                                case ConversionType.Imp_Imp:
                                                case ConversionType.Met_ImpH:
                                                case ConversionType.Met_ImpS:
                                                {
                                                    thisLabel.TextValue += "\"";
                                                    break;
                                                }
                                            }
                                        }
                                        thisLabel.TextValue += "TH";
                                    }
                                }
                            }
                            // STRAIGHT2 is the reverse case: it gets "TH" only in the LEFT and
                            // RIGHT views.
                            if ((thisLabel.LabelName == "STRAIGHT2") && (thisLabel.ViewDirection == "LEFT" || thisLabel.ViewDirection == "RIGHT") && 
                                (thisDtObjectBase.ObjectType != ObjectType.Rect_Offset_Zee))
                            {
                                if (!thisLabel.TextValue.EndsWith("\""))
                                {
                                    switch (CurrConversionType)
                                    {
                                        case ConversionType.Imp_Imp:
                                        case ConversionType.Met_ImpH:
                                        case ConversionType.Met_ImpS:
                                        {
                                            thisLabel.TextValue += "\"";
                                            break;
                                        }
                                    }
                                }

                                thisLabel.TextValue += "TH";
                            }
                        }
                        else
                        {
                            // For every other object type, all five straight labels get "STR" in
                            // every view. For example, a converted 6 under Met_ImpS becomes 6"STR.
                            if (!thisLabel.TextValue.EndsWith("\""))
                            {
                                switch (CurrConversionType)
                                {
                                    case ConversionType.Imp_Imp:
                                    case ConversionType.Met_ImpH:
                                    case ConversionType.Met_ImpS:
                                    {
                                        thisLabel.TextValue += "\"";
                                        break;
                                    }
                                }
                            }
                            thisLabel.TextValue += "STR";
                        }
                        break;
                    }
                case "SYSTEM":
                    {
                        // SYSTEM, PACKAGE and TAG are built by their own formatters from the
                        // DtObject alone, and no view direction is passed.
                        thisLabel.TextValue = GetLabelText_SYSTEM(thisDtObjectBase);
                        break;
                    }
                case "PACKAGE":
                    {
                        thisLabel.TextValue = GetLabelText_PACKAGE(thisDtObjectBase);
                        break;
                    }
                case "TAG":
                    {
                        thisLabel.TextValue = GetLabelText_TAG(thisDtObjectBase);
                        break;
                    }
                case "LAYOUT_TAG":
                    {
                        // Length1 and Length2 are printed with plain ToString, then a space and
                        // the OpeningType property. No unit conversion or rounding is applied.
                        thisLabel.TextValue = thisDtObjectBase.Dims.Length1.ToString() + "x" + thisDtObjectBase.Dims.Length2.ToString()+" "+
                            thisDtObjectBase.Props["OpeningType"].ToString();
                        break;
                    }
                case "OPENING":
                    {
                        // Without an OpeningSize property the label keeps its current text.
                        if (!thisDtObjectBase.Props.ContainsKey("OpeningSize"))
                        {
                            break;
                        }

                        string tempValue1 = "";
                        if (thisDtObjectBase.Props["OpeningSize"] != "")
                        {
                            // Only the second space-separated word of OpeningSize is kept, so "A B
                            // C" yields "B". A nonempty value therefore needs at least one space.
                            // An empty value leaves the suffix blank, and the text becomes the
                            // size followed by a trailing space.
                            tempValue1 = thisDtObjectBase.Props["OpeningSize"].Split(' ')[1];
                        }

                        // Round and non-round openings currently build identical text from
                        // GetOpeningSizeText with its flag false.
                        if (thisDtObjectBase.ObjectName.Contains("ROUND"))
                        {
                            thisLabel.TextValue = (GetOpeningSizeText(thisDtObjectBase, false) + " " + tempValue1);
                            break;
                        }

                        thisLabel.TextValue = (GetOpeningSizeText(thisDtObjectBase, false) + " " + tempValue1);
                        break;
                    }
                case "WYETHROAT":
                    {
                        double tempValue = thisDtObjectBase.Dims.Length1;
                        // The wye throat is the Length1 dimension, rounded to the
                        // StraightDispRounding step.
                        thisLabel.TextValue = ConvertToLabel(tempValue, CurrConversionType, FractionType.RoundedDecimal, UserData.GetDouble("StraightDispRounding", 0.5), false);
                        break;
                    }
                case "USERPROPERTY1":
                        // When the property is absent, the current text is kept. The empty check
                        // then turns both an absent value and a stored empty string into "N/A".
                        // USERPROPERTY2 and 3 follow the same pattern.
                        if (thisDtObjectBase.Props.ContainsKey("UserProperty1"))
                        {
                            thisLabel.TextValue = thisDtObjectBase.Props["UserProperty1"];
                        }
                        if (string.IsNullOrEmpty(thisLabel.TextValue))
                        {
                            thisLabel.TextValue = "N/A";
                        }
                        break; 
                    case "USERPROPERTY2":
                        if (thisDtObjectBase.Props.ContainsKey("UserProperty2"))
                        {
                            thisLabel.TextValue = thisDtObjectBase.Props["UserProperty2"];
                        }
                        if (string.IsNullOrEmpty(thisLabel.TextValue))
                        {
                            thisLabel.TextValue = "N/A";
                        }
                        break; 
                    case "USERPROPERTY3":
                        if (thisDtObjectBase.Props.ContainsKey("UserProperty3"))
                        {
                            thisLabel.TextValue = thisDtObjectBase.Props["UserProperty3"];
                        }
                        if (string.IsNullOrEmpty(thisLabel.TextValue))
                        {
                            thisLabel.TextValue = "N/A";
                        }
                        break; 
                    case "PIPINGSYSTEM":
                    {
                        // Radius3 is printed with plain ToString, without ConvertToLabel rounding.
                        // An inch mark is added only for the three imperial-output conversion
                        // types.
                        thisLabel.TextValue = thisDtObjectBase.Dims.Radius3.ToString();
                        if (!thisLabel.TextValue.EndsWith("\""))
                        {
                            switch (CurrConversionType)
                            {
                                case ConversionType.Imp_Imp:
                                case ConversionType.Met_ImpH:
                                case ConversionType.Met_ImpS:
                                {
                                    thisLabel.TextValue += "\"";
                                    break;
                                }
                            }
                        }
                        // The PipingSystem property is appended after a space. For example, a
                        // Radius3 of 4 under Imp_Imp with a property value of "X" gives 4" X.
                        thisLabel.TextValue = thisLabel.TextValue + " " + thisDtObjectBase.Props["PipingSystem"];
                        break;
                    }
                case "VD":
                    {
                        thisLabel.TextValue = "VD";
                        break;
                    }
                case "OPENING_WIDTH":
                {
                    double tempValue = thisDtObjectBase.Dims.Length2;

                    // Opening width and depth use Length2 and Length3, rounded to the
                    // OpeningDispRounding step with the current FractionDisplayType.
                    thisLabel.TextValue = ConvertToLabel(tempValue, CurrConversionType, FractionDisplayType,
                        UserData.GetDouble("OpeningDispRounding", 0.5), false);

                    break;
                }
                case "OPENING_DEPTH":
                {
                    double tempValue = thisDtObjectBase.Dims.Length3;
                    
                    thisLabel.TextValue = ConvertToLabel(tempValue, CurrConversionType, FractionDisplayType,
                        UserData.GetDouble("OpeningDispRounding", 0.5), false);

                    break;
                }
                case "LAYOUT_WIDTH":
                {
                    double tempValue = thisDtObjectBase.Dims.Length1;
                    // Layout width and depth use Length1 and Length2 with plain ToString and no
                    // conversion. These are the same two values that LAYOUT_TAG combines.
                    thisLabel.TextValue = tempValue.ToString();
                    break;
                }
                case "LAYOUT_DEPTH":
                {
                    double tempValue = thisDtObjectBase.Dims.Length2;
                    thisLabel.TextValue = tempValue.ToString();
                    break;
                }
                // ADTAG and ADLTAG leave the text as it arrived, or as "N/A" if it was empty, and
                // still pass on to the checks below.
                case "ADTAG":
                    break;
                    case "ADLTAG":
                        break;
                default:
                    {
                        // Setting "N/A" here is what routes unlisted CONN labels into the
                        // connection-size block below.
                        thisLabel.TextValue = "N/A";
                        break;
                    }
            }

            // The non-short-circuit & evaluates both sides. Only labels whose text is still "N/A"
            // and whose name contains "CONN" are converted, so a CONN label that received real
            // text earlier keeps it.
            if ((thisLabel.TextValue == "N/A") & thisLabel.LabelName.Contains("CONN"))
            {
                // The first four characters are dropped and the rest is parsed as the connection
                // number. "CONN2" gives connID 2, so the name must be "CONN" followed only by
                // digits for Convert.ToInt32 to succeed.
                int connID = Convert.ToInt32(thisLabel.LabelName.Remove(0, 4));
                // Unlike CANVAS, the flag here is true for the LEFT, RIGHT, FRONT and BACK views,
                // and false only for TOP, BOTTOM or any other direction.
                thisLabel.TextValue = GetSizeText(thisDtObjectBase, (
                    thisLabel.ViewDirection == "LEFT" || 
                    thisLabel.ViewDirection == "RIGHT" || 
                    thisLabel.ViewDirection == "FRONT" ||
                    thisLabel.ViewDirection == "BACK"), connID);
            }

            // Any name containing "ELEVATION" gets its text from GetLabelText_PIPEELEV, replacing
            // whatever the switch produced. This is the only step that uses the Entity. The method
            // then returns, so no child text is appended.
            if (thisLabel.LabelName.Contains("ELEVATION"))
            {
                thisLabel.TextValue = GetLabelText_PIPEELEV(thisDtObject, thisDtObjectBase, thisLabel, thisLabel.LabelName);
                return;
            }

            // Names containing "SYSTEM" include both SYSTEM and PIPINGSYSTEM. When
            // SystemOnlyOverride is on, these return before AddChildText, keeping only the system
            // text.
            if (thisLabel.LabelName.Contains("SYSTEM") && UserData.GetBoolean("SystemOnlyOverride", false))
            {
                return;
            }

            // TextValue is passed by ref, so AddChildText can replace or extend the label text in
            // place. It also receives both the DtObject and its Entity.
            AddChildText(thisDtObjectBase, thisDtObject, thisLabel, ref thisLabel.TextValue);
        }

        /// <summary>
        /// Fills thisLabel.TextValue for any ILabel, such as a Part3d or a HoleOpening. No
        /// conversion type or rounding step is read here, so numbers are rounded with Math.Round or
        /// printed as they are. This overload has no CONN, ELEVATION or SystemOnlyOverride step
        /// after its switch.
        /// </summary>
        public static void SetLabelText(ILabel labelable, Entity thisEntity, SyncLabel thisLabel)
        {
            // As in the other overload, empty text starts as "N/A", and cases that break without
            // assigning leave it that way.
            if (string.IsNullOrEmpty(thisLabel.TextValue))
            {
                thisLabel.TextValue = "N/A";
            }

            switch (thisLabel.LabelName)
            {
                case "NUMBER":
                    {
                        // A missing PieceNumber becomes null through the out parameter, then "#"
                        // through the check below.
                        labelable.Props.TryGetValue("PieceNumber", out thisLabel.TextValue);
                        if (string.IsNullOrEmpty(thisLabel.TextValue) | thisLabel.TextValue == "N/A")
                        {
                            thisLabel.TextValue = "#";
                        }
                        break;
                    }
                case "SPECIAL":
                        labelable.Props.TryGetValue("Special", out thisLabel.TextValue);
                        break; 
                    case "SYSTEM":
                    {
                        // A missing SystemName sets the text to null through the out parameter and
                        // stops there. A found name is upper-cased.
                        labelable.Props.TryGetValue("SystemName", out thisLabel.TextValue);
                        if (string.IsNullOrEmpty(thisLabel.TextValue))
                        {
                            break;
                        }
                        thisLabel.TextValue = thisLabel.TextValue.ToUpper();
                        break;
                    }
                case "TAG":
                    {
                        // TAG, EQUIPMENTPAD_TAG, IBEAM_TAG and JOIST_TAG cast without checking the
                        // type, so these label names must only be used on Part3d objects. A failed
                        // cast throws InvalidCastException.
                        var thePart = (Part3d) labelable;
                        thisLabel.TextValue = thePart.PartName.ToUpper() ;
                        // The size is appended after a space only when it is present, so a part
                        // with no size shows just its upper-cased name.
                        if (string.IsNullOrEmpty(thePart.Size))
                        {
                            break;
                        }
                        thisLabel.TextValue = thisLabel.TextValue + " " + thePart.Size.ToUpper();
                        break;
                    }
                case "EQUIPMENTPAD_TAG":
                {
                    var thePart = (Part3d)labelable;
                    // Width and length are rounded to one decimal, and depth to a whole number on
                    // a second line. A 48.26 by 60 pad that is 5.6 deep gives "48.3x60", a new
                    // line, then "6 THICK PAD".
                    thisLabel.TextValue = Math.Round(thePart.Width, 1) + "x" + Math.Round(thePart.Length, 1) +
                                          Environment.NewLine +
                                          Math.Round(thePart.Depth) + " THICK PAD";
                    break;
                }
                case "OPENING_TAG":
                    {
                        // Only HoleOpening objects get an opening tag. For any other ILabel, the
                        // label keeps its current text and continues to AddChildText.
                        if (labelable is HoleOpening)
                        {
                            var theOpening = (HoleOpening) labelable;
                            // A nonempty Special property overrides the computed size text.
                            // Otherwise round openings show their width with the diameter glyph,
                            // and rectangular ones show width x depth. Both forms end with the
                            // SlabOpeningTagSuffix setting, which defaults to "SLEEVE".
                            if (theOpening.Props["Special"] != "")
                            {
                                thisLabel.TextValue = theOpening.Props["Special"];
                            }
                            else if (theOpening.IsRound)
                            {
                                thisLabel.TextValue = Math.Round(theOpening.Width, 1) +
                                                      FontHelper.Diameter(CurrEnablerFont) + " " +
                                                      UserData.GetString("SlabOpeningTagSuffix", "SLEEVE");
                            }
                            else
                            {
                                thisLabel.TextValue = Math.Round(theOpening.Width, 1) + "x" +
                                                      Math.Round(theOpening.Depth, 1) + " " +
                                                      UserData.GetString("SlabOpeningTagSuffix", "SLEEVE");
                            }

                            // Opening tags use AddChildTextOpeningSK and return at once, so the
                            // general AddChildText at the end is skipped for them.
                            AddChildTextOpeningSK(labelable, thisEntity, thisLabel, ref thisLabel.TextValue);
                            return;
                        }

                        break;
                }
                case "WIDTH":
                {
                    // WIDTH and DEPTH are filled only for rectangular HoleOpenings. Round openings
                    // and all other types keep their current text.
                    if (labelable is HoleOpening)
                    {
                        var theOpening = (HoleOpening) labelable;
                        if (!theOpening.IsRound)
                        {
                            thisLabel.TextValue = Math.Round(theOpening.Width, 1).ToString();
                        }
                    }
                    break;
                }
                case "DEPTH":
                {
                    if (labelable is HoleOpening)
                    {
                        var theOpening = (HoleOpening) labelable;
                        if (!theOpening.IsRound)
                        {
                            thisLabel.TextValue = Math.Round(theOpening.Depth, 1).ToString();
                        }
                    }
                    break;
                }
                case "IBEAM_TAG":
                {
                        var thePart = (Part3d)labelable;
                        // The text is cut at the first 'x' in Size, so "8x10" becomes "8". Size
                        // must contain an 'x', because IndexOf returns -1 otherwise and Remove(-1)
                        // throws.
                        thisLabel.TextValue = thePart.Size.Remove(thePart.Size.IndexOf('x'));
                    break;
                }
                case "JOIST_TAG":
                {
                        var thePart = (Part3d)labelable;
                        // Joist tags show Size unchanged, without upper-casing, unlike TAG.
                        thisLabel.TextValue = thePart.Size;
                    break;
                }
                case "USERPROPERTY1":
                        // The three user-property cases behave as in the DtObject overload. The
                        // current text is kept when the key is absent, and empty results become
                        // "N/A".
                        if (labelable.Props.ContainsKey("UserProperty1"))
                        {
                            thisLabel.TextValue = labelable.Props["UserProperty1"];
                        }
                        if (string.IsNullOrEmpty(thisLabel.TextValue))
                        {
                            thisLabel.TextValue = "N/A";
                        }
                        break; 
                    case "USERPROPERTY2":
                        if (labelable.Props.ContainsKey("UserProperty2"))
                        {
                            thisLabel.TextValue = labelable.Props["UserProperty2"];
                        }
                        if (string.IsNullOrEmpty(thisLabel.TextValue))
                        {
                            thisLabel.TextValue = "N/A";
                        }
                        break; 
                    case "USERPROPERTY3":
                        if (labelable.Props.ContainsKey("UserProperty3"))
                        {
                            thisLabel.TextValue = labelable.Props["UserProperty3"];
                        }
                        if (string.IsNullOrEmpty(thisLabel.TextValue))
                        {
                            thisLabel.TextValue = "N/A";
                        }
                        break; 
                    default:
                    {
                        // Unlisted names become "N/A". Because this overload has no CONN fallback,
                        // that text stays.
                        thisLabel.TextValue = "N/A";
                        break;
                    }
            }
            // TextValue is passed by ref so AddChildText can change it in place. Every case except
            // an OPENING_TAG on a HoleOpening reaches this call.
            AddChildText(labelable, thisEntity, thisLabel, ref thisLabel.TextValue);
        }
    }
}

/*
 * Builds the length and offset label texts for a duct object in a given view. GetLabelText_LENGTH
 * chooses a length formula by ObjectType and formats it with ConvertToLabel. In FRONT and BACK
 * views it can also add a quote or space, a suffix word and size text. The three offset methods
 * share one derivation. An upstream size comes from connection 1 and a downstream size from
 * connection OffsetNum+1. A bottom offset comes from Dims, and a contour offset is computed as
 * upstream minus bottom minus downstream. The view then picks a flat, centred, up/down-prefixed or
 * plain OFFSET text. Every method rereads the conversion type, rounding steps and marker strings
 * from UserData on each call and formats numbers through ConvertToLabel with the class's
 * FractionDisplayType.
 */
using System;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;

using SolteNo.Utilities;
using SolteNo.SyroDexClasses;


namespace SolteNo.Labels
{
    public static partial class LabelUtilities
    {
        #region Private Methods

        /// <summary>
        /// Returns the length text for thisDtObjectBase as seen from ViewString. Dims.Length1 is
        /// the base of every branch, and the switch on ObjectType decides three things: what is
        /// added to or subtracted from it, which of the rect, round or spiral rounding steps
        /// applies, and whether FRONT and BACK views get a suffix. Types with no case fall to the
        /// default branch, which formats Length1 alone with the rectangular step and no suffix in
        /// any view.
        /// </summary>
        private static String GetLabelText_LENGTH(DtObject thisDtObjectBase, string ViewString)
        {
            String txtValue = "";

            // A NaN Length1 returns the literal "NAN" before any setting is read, so none of the
            // branches below receive a NaN base length.
            if (Double.IsNaN(thisDtObjectBase.Dims.Length1))
            {
                return "NAN";
            }

            // The conversion type matters only in the FRONT/BACK branches. Imp_Imp, Met_ImpH and
            // Met_ImpS get a double-quote after the number, and every other type gets a space or
            // nothing instead.
            Enumerations.ConversionType iConvType = UserData.GetConversionType("CurrConversionType",
                                                        Enumerations.ConversionType.Imp_Imp);

            // Three separate rounding steps let rectangular, round and spiral items be rounded
            // differently. Each is passed to ConvertToLabel as its fourth argument, and all three
            // are called with 0.5 as the second argument.
            double dRoundRect = UserData.GetDouble("LenDispRndRect", 0.5);
            double dRoundRound = UserData.GetDouble("LenDispRndRound", 0.5);
            double dRoundSpiral = UserData.GetDouble("LenDispRndSpiral", 0.5);
            // These two flags are passed negated as ConvertToLabel's fifth argument, only for
            // round duct and spiral duct; every fitting branch passes false directly.
            bool bInchesRound = UserData.GetBoolean("LenDispInchesRound", true);
            bool bInchesSpiral = UserData.GetBoolean("LenDispInchesSpiral", true);

            // The spiral fitting, reducer and offset branches compare this against "BODY" with
            // exact, case-sensitive equality. Any other stored value selects the overall-length
            // formula in those branches.
            string fitLengthMethod = UserData.GetString("LABELS-SPIRAL-FITTINGLENGTH", "BODY");

            switch (thisDtObjectBase.ObjectType)
            {
                case Enumerations.ObjectType.Rect_Duct:
                    {
                        // Rounding to three decimals happens before the connection adjustments are
                        // added, so 59.99996 becomes 60.0 first; Math.Round uses the .NET default
                        // midpoint-to-even rule.
                        double length = Math.Round(thisDtObjectBase.Dims.Length1,3);
                        double lenJt = length;

                        // ContainsKey guards the indexer, so objects without a Construction entry
                        // keep the bare rounded length. The ToUpper comparison lets "coil", "Coil"
                        // and "COIL" all match.
                        if (thisDtObjectBase.Props.ContainsKey("Construction"))
                        {
                            if (thisDtObjectBase.Props["Construction"].ToUpper() == "COIL")
                            {
                                // For coil construction each end connection's ConnType adds its
                                // own adjustment. For example, length 60 with adjustments 1.5 and
                                // 1.5 is labelled as 63. Connections 1 and 2 must both exist on
                                // this path.
                                double len1 = GetConnLenAdjust(thisDtObjectBase.Connections[1].ConnType);
                                double len2 = GetConnLenAdjust(thisDtObjectBase.Connections[2].ConnType);
                                lenJt = length + len1 + len2;
                            }
                        }

                        // Unlike most calls in this method, the fifth argument is left out here.
                        txtValue = ConvertToLabel(lenJt,
                                                  iConvType,
                                                  FractionDisplayType,
                                                  dRoundRect);

                        // Only FRONT and BACK get the suffix; TOP, BOTTOM and any other view
                        // string keep the bare formatted length.
                        if (ViewString == "FRONT" || ViewString == "BACK")
                        {
                            if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                               iConvType == Enumerations.ConversionType.Met_ImpH ||
                               iConvType == Enumerations.ConversionType.Met_ImpS)
                            {
                                // The EndsWith test prevents a second quote when the formatted
                                // text already ends in one.
                                if (!txtValue.EndsWith("\""))
                                {
                                    txtValue = txtValue + "\"";
                                }
                            }
                            else
                            {
                                // For the other conversion types a space separates the number from
                                // JT instead of a quote.
                                txtValue = txtValue + " ";
                            }

                            // The final text is the number, then the quote or space, then JT, then
                            // GetSizeText's result for arguments false and 1, for example 60"
                            // followed by JT and the size text.
                            txtValue = txtValue + "JT " + GetSizeText(thisDtObjectBase, false, 1);
                        }
                        break;
                    }
                case Enumerations.ObjectType.Round_Duct:
                    {
                        // The diameter is read from connection 1 only and printed with plain
                        // ToString in the FRONT/BACK text, so it is neither rounded nor converted
                        // by ConvertToLabel.
                        double dia = thisDtObjectBase.Connections[1].Diameter;

                        // Round duct adds no connection adjustments, so only the rounded Length1
                        // is shown.
                        txtValue = ConvertToLabel(Math.Round(thisDtObjectBase.Dims.Length1, 3),
                                                   iConvType,
                                                   FractionDisplayType,
                                                   dRoundRound,
                                                   !bInchesRound);

                        if (ViewString == "FRONT" || ViewString == "BACK")
                        {
                            // The quote is added only when it is missing and only for the three
                            // matching conversion types. Other types get no separator, because the
                            // diameter goes on its own line.
                            if (!txtValue.EndsWith("\""))
                            {
                                if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                                   iConvType == Enumerations.ConversionType.Met_ImpH ||
                                   iConvType == Enumerations.ConversionType.Met_ImpS)
                                {
                                    txtValue = txtValue + "\"";
                                }
                            }

                            // FRONT/BACK text becomes three lines: an empty first line, the
                            // length, and then the diameter followed by the symbol that
                            // FontHelper.Diameter returns for CurrEnablerFont.
                            txtValue = Environment.NewLine + txtValue + Environment.NewLine +
                                        dia.ToString() + FontHelper.Diameter(CurrEnablerFont);
                        }

                        break;
                    }
                case Enumerations.ObjectType.Spiral_Duct:
                    {
                        // The length is rounded to three decimals before any end adjustment, as in
                        // the rectangular branch.
                        double length = Math.Round(thisDtObjectBase.Dims.Length1, 3);
                        double lenJt = length;

                        // Adjustments are added only when Length1 and Length2 are exactly equal as
                        // unrounded doubles. For example, 120 and 120 adds both end adjustments,
                        // while 120 and 119.9999 leaves the label at 120. No Construction check
                        // applies to spiral duct.
                        if (thisDtObjectBase.Dims.Length1 == thisDtObjectBase.Dims.Length2)
                        {
                            double len1 = GetConnLenAdjust(thisDtObjectBase.Connections[1].ConnType);
                            double len2 = GetConnLenAdjust(thisDtObjectBase.Connections[2].ConnType);
                            lenJt = length + len1 + len2;
                        }

                        // The spiral rounding step and the negated bInchesSpiral flag are used
                        // here.
                        txtValue = ConvertToLabel(lenJt,
                                                  iConvType,
                                                  FractionDisplayType,
                                                  dRoundSpiral,
                                                  !bInchesSpiral);

                        // The suffix rules here match rectangular duct: a quote only when it is
                        // missing, a space for other types, then JT and the size text.
                        if (ViewString == "FRONT" || ViewString == "BACK")
                        {
                            if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                               iConvType == Enumerations.ConversionType.Met_ImpH ||
                               iConvType == Enumerations.ConversionType.Met_ImpS)
                            {
                                if (!txtValue.EndsWith("\""))
                                {
                                    txtValue = txtValue + "\"";
                                }
                            }
                            else
                            {
                                txtValue = txtValue + " ";
                            }

                            txtValue = txtValue + "JT " + GetSizeText(thisDtObjectBase, false, 1);
                        }

                        break;
                    }
                #region Spiral Fittings
                // Every spiral tee, lateral and cross type listed here shares one formula and gets
                // no view suffix.
                case Enumerations.ObjectType.Spiral_Tee_Straight:
                case Enumerations.ObjectType.Spiral_Tee_Conical:
                case Enumerations.ObjectType.Spiral_Tee_Boot:

                case Enumerations.ObjectType.Spiral_Lateral_Straight:
                case Enumerations.ObjectType.Spiral_Lateral_Conical:

                case Enumerations.ObjectType.Spiral_Cross_Straight:
                case Enumerations.ObjectType.Spiral_Cross_Straight_Lateral:
                case Enumerations.ObjectType.Spiral_Cross_Conical:
                case Enumerations.ObjectType.Spiral_Cross_Conical_Lateral:
                case Enumerations.ObjectType.Spiral_Cross_Boot:
                    {
                        double lengthSpecified = Math.Round(thisDtObjectBase.Dims.Length1,3);
                        // A NaN Length2 counts as zero, so it cannot turn the overall sum into
                        // NaN.
                        double lengthCalculated = (Double.IsNaN(thisDtObjectBase.Dims.Length2)) ? 0.0 : thisDtObjectBase.Dims.Length2;
                        double lengthStraight1 = thisDtObjectBase.Dims.Straight1;
                        double lengthStraight2 = thisDtObjectBase.Dims.Straight2;

                        // A NaN OffsetBottom1 also counts as zero, so in BODY mode the label falls
                        // back to the rounded Length1.
                        double lengthOffsetBottom1 = Double.IsNaN(thisDtObjectBase.Dims.OffsetBottom1) ? 0.0 : thisDtObjectBase.Dims.OffsetBottom1;

                        // The overall formula sums specified, calculated and both straight
                        // lengths; for example, 24 + 0 + 2 + 2 = 28.
                        double tempLength = lengthSpecified + lengthCalculated + lengthStraight1 + lengthStraight2;

                        // BODY mode replaces the overall formula entirely with Length1 minus
                        // OffsetBottom1, for example 24 − 3 = 21. Length2 and the straights are
                        // then ignored.
                        if(fitLengthMethod == "BODY" )
                        {
                            tempLength = lengthSpecified - lengthOffsetBottom1;
                        }

                        // The text is the same in every view, because fittings never get a view
                        // suffix.
                        txtValue = ConvertToLabel(tempLength,
                                                   iConvType,
                                                    FractionDisplayType,
                                                   dRoundSpiral,
                                                   false);

                        break;
                    }
                // The tapered laterals use the same pattern as the group above but leave Length2
                // out of the overall sum.
                case Enumerations.ObjectType.Spiral_Tapered_Lateral_Straight:
                case Enumerations.ObjectType.Spiral_Tapered_Lateral_Cross_Straight:
                    {
                        double lengthSpecified = Math.Round(thisDtObjectBase.Dims.Length1, 3);
                        double lengthStraight1 = thisDtObjectBase.Dims.Straight1;
                        double lengthStraight2 = thisDtObjectBase.Dims.Straight2;

                        double lengthOffsetBottom1 = Double.IsNaN(thisDtObjectBase.Dims.OffsetBottom1) ? 0.0 : thisDtObjectBase.Dims.OffsetBottom1;

                        // The overall formula sums Length1 and both straights; for example, 18 + 3
                        // + 3 = 24.
                        double tempLength = lengthSpecified + lengthStraight1 + lengthStraight2;

                        // BODY mode subtracts only OffsetBottom1 from Length1, for example 18 − 2
                        // = 16; the straights are not used.
                        if (fitLengthMethod == "BODY")
                        {
                            tempLength = lengthSpecified - lengthOffsetBottom1;
                        }

                        txtValue = ConvertToLabel(tempLength,
                                                    iConvType,
                                                    FractionDisplayType,
                                                    dRoundSpiral,
                                                    false);

                        break;
                    }
                case Enumerations.ObjectType.Spiral_Coupling:
                    {
                        // A coupling shows only its rounded Length1, using the spiral step.
                        txtValue = ConvertToLabel(Math.Round(thisDtObjectBase.Dims.Length1,3),
                                                   iConvType,
                                                   FractionDisplayType,
                                                   dRoundSpiral,
                                                   false);

                        if ( ViewString == "FRONT" || 
                             ViewString == "BACK"  )
                        {
                            // For the three matching types, a double-quote and CPL are appended
                            // directly to the formatted number; other types get a space before
                            // CPL.
                            if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                                iConvType == Enumerations.ConversionType.Met_ImpH ||
                                iConvType == Enumerations.ConversionType.Met_ImpS)
                            {
                                txtValue = txtValue + "\"" + "CPL";
                            }
                            else
                            {
                                txtValue = txtValue + " " + "CPL"; 
                            }
                        }

                        break;
                    }
                case Enumerations.ObjectType.Spiral_Reducer:
                case Enumerations.ObjectType.Spiral_Offset:
                    {
                        // Reducers and offsets start from the rounded Length1 and, in BODY mode
                        // only, remove the straight lengths.
                        var lengthSpecified = Math.Round(thisDtObjectBase.Dims.Length1, 3);
                        var len1 = thisDtObjectBase.Dims.Straight1;
                        var len2 = thisDtObjectBase.Dims.Straight2;

                        var tempLength = lengthSpecified;

                        // BODY mode subtracts both straight lengths: Length1 30 with straights 3
                        // and 3 gives 24. Any other setting shows 30.
                        if (fitLengthMethod == "BODY")
                        {
                            tempLength = tempLength - len1 - len2;
                        }
                        
                        txtValue = ConvertToLabel(tempLength,
                                                    iConvType,
                                                    FractionDisplayType,
                                                    dRoundSpiral,
                                                    false);

                        break;
                    }
                #endregion
                #region Rectangular Fittings
                case Enumerations.ObjectType.Rect_Tap:
                    {
                        // A tap uses the rectangular rounding step, with false as the fifth
                        // argument.
                        txtValue = ConvertToLabel(Math.Round(thisDtObjectBase.Dims.Length1, 3),
                                                   iConvType,
                                                   FractionDisplayType,
                                                   dRoundRect,
                                                   false);

                        // The quote-or-space logic here matches rectangular duct.
                        if (ViewString == "FRONT" || ViewString == "BACK")
                        {
                            if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                               iConvType == Enumerations.ConversionType.Met_ImpH ||
                               iConvType == Enumerations.ConversionType.Met_ImpS)
                            {
                                if (!txtValue.EndsWith("\""))
                                {
                                    txtValue = txtValue + "\"";
                                }
                            }
                            else
                            {
                                txtValue = txtValue + " ";
                            }

                            // Tap text uses TAP and calls GetSizeText with 2 as the last argument,
                            // where the duct branches pass 1.
                            txtValue = txtValue + "TAP " + GetSizeText(thisDtObjectBase, false, 2);
                        }

                        break;
                    }                
                case Enumerations.ObjectType.Rect_Transition:
                    {
                        // A transition shows only its rounded Length1, plus TRANS after a quote or
                        // space in FRONT/BACK.
                        txtValue = ConvertToLabel(Math.Round(thisDtObjectBase.Dims.Length1, 3),
                                                   iConvType,
                                                   FractionDisplayType,
                                                   dRoundRect,
                                                   false);

                        if (ViewString == "FRONT" || ViewString == "BACK")
                        {
                            if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                               iConvType == Enumerations.ConversionType.Met_ImpH ||
                               iConvType == Enumerations.ConversionType.Met_ImpS)
                            {
                                txtValue = txtValue + "\"" + "TRANS";
                            }
                            else
                            {
                                txtValue = txtValue + " " + "TRANS";
                            }
                        }

                        break;
                    }
                case Enumerations.ObjectType.Rect_Drop_Beam:
                    {
                        // The drop-beam length is Length1 plus all four straight lengths, rounded
                        // once after summing; for example, 10 + 2 + 2 + 4 + 4 = 22.
                        txtValue = ConvertToLabel(Math.Round(thisDtObjectBase.Dims.Straight1 +
                                                             thisDtObjectBase.Dims.Straight2 +
                                                             thisDtObjectBase.Dims.Straight3 +                                                             
                                                             thisDtObjectBase.Dims.Straight4 +
                                                             thisDtObjectBase.Dims.Length1, 3),
                                                  iConvType,
                                                  FractionDisplayType,
                                                  dRoundRect,
                                                  false);

                        // In FRONT/BACK the text gets a quote or space followed by DRP BM, with no
                        // EndsWith check.
                        if (ViewString == "FRONT" || ViewString == "BACK")
                        {
                            if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                               iConvType == Enumerations.ConversionType.Met_ImpH ||
                               iConvType == Enumerations.ConversionType.Met_ImpS)
                            {
                                txtValue = txtValue + "\"" + "DRP BM";
                            }
                            else
                            {
                                txtValue = txtValue + " " + "DRP BM";
                            }
                        }

                        break;
                    }
                #endregion
                default:
                    {
                        // Any ObjectType without its own case shows Length1 alone, using the
                        // rectangular step.
                        if (!double.IsNaN(thisDtObjectBase.Dims.Length1))
                        {
                            txtValue = ConvertToLabel(Math.Round(thisDtObjectBase.Dims.Length1, 3),
                                                       iConvType,
                                                       FractionDisplayType,
                                                       dRoundRect,
                                                       false);
                        }

                        break;
                    }
            }


            // Every case assigns txtValue, so the result is the formatted text for the chosen
            // branch.
            return txtValue;
        }

        /// <summary>
        /// Returns the top-offset text for branch OffsetNum of thisDtObjectBase in ViewString. TOP
        /// labels the contour offset, BOTTOM labels the bottom offset, and LEFT/RIGHT/FRONT/BACK
        /// label the signed contour offset with an OFFSET suffix. Any other view string returns
        /// "N/A".
        /// </summary>
        private static String GetLabelText_OFFSETTOP(DtObject thisDtObjectBase, string ViewString, int OffsetNum)
        {
            String txtValue = "N/A";
            
            // Each connection size is its Depth when that is not NaN, otherwise its Diameter. This
            // lets one formula serve connections that carry only one of the two.
            double dUpstreamConn;

            if (!Double.IsNaN(thisDtObjectBase.Connections[1].Depth))
            {
                dUpstreamConn = thisDtObjectBase.Connections[1].Depth;
            }
            else
            {
                dUpstreamConn = thisDtObjectBase.Connections[1].Diameter;
            }

            Enumerations.ConversionType iConvType = UserData.GetConversionType("CurrConversionType", 
                                                        Enumerations.ConversionType.Imp_Imp);

            // One rounding step serves twice: as ConvertToLabel's rounding argument and as the
            // flat threshold. With 0.5, a contour offset of magnitude 0.4 is labelled flat.
            double dRound = UserData.GetDouble("OffsetDispRounding", 0.5);

            // Seven marker strings are read on every call. TOP and BOTTOM use the flat,
            // centreline, top up/down and offset up/down markers, while LEFT, RIGHT, FRONT and
            // BACK use only the EqualLeftRight marker.
            string strFlatTop = UserData.GetString("FlatTopString", "FT");
            string strEqualTopBottom = UserData.GetString("EqualTopBottomString", "CL");
            string strEqualLeftRight = UserData.GetString("EqualLeftRightString", "EQ");
            string strTopUp = UserData.GetString("TopUpString", "TU");
            string strTopDown = UserData.GetString("TopDownString", "TD");
            string strOffsetUp = UserData.GetString("OffsetUpString", "UP");
            string strOffsetDown = UserData.GetString("OffsetDownString", "DN");

            // This stays 0.0 in three cases: OffsetNum is neither 1 nor 2, the chosen OffsetBottom
            // value is NaN, or reading it throws.
            double dBottomOffset = 0.0;


            try
            {
                // OffsetNum 1 reads OffsetBottom1 and OffsetNum 2 reads OffsetBottom2, so each
                // branch of the object has its own bottom offset.
                switch (OffsetNum)
                {
                    case 1:
                        {
                            if(Double.IsNaN(thisDtObjectBase.Dims.OffsetBottom1))
                            {
                                dBottomOffset = 0.0;
                            }
                            else
                            {
                                dBottomOffset = thisDtObjectBase.Dims.OffsetBottom1;
                            }
                            break;
                        }
                    case 2:
                        {
                            if (Double.IsNaN(thisDtObjectBase.Dims.OffsetBottom2))
                            {
                                dBottomOffset = 0.0;
                            }
                            else
                            {
                                dBottomOffset = thisDtObjectBase.Dims.OffsetBottom2;
                            }
                            break;
                        }
                }
            }
            catch
            {
                //Just for simulated fitting instances
            }

            // For Rect_Cross the number is shifted by one before the downstream connection is
            // chosen, so OffsetNum 1 reads connection 3 instead of 2. The bottom offset above was
            // already taken with the unshifted number.
            if (thisDtObjectBase.ObjectType == Enumerations.ObjectType.Rect_Cross)
            {
                OffsetNum = OffsetNum + 1;
            }

            double dDownstreamConn;

            // The downstream connection index is OffsetNum+1. This read is outside the try block,
            // so a missing connection is not caught here.
            if (!Double.IsNaN(thisDtObjectBase.Connections[OffsetNum + 1].Depth))
            {
                dDownstreamConn = thisDtObjectBase.Connections[OffsetNum + 1].Depth;
            }
            else
            {
                dDownstreamConn = thisDtObjectBase.Connections[OffsetNum + 1].Diameter;
            }

            // Example: upstream 20, bottom offset 4 and downstream 12 give 20 − 4 − 12 = 4. With a
            // bottom offset of 0, the same sizes give 8.
            double dCoutourOffset = dUpstreamConn - dBottomOffset - dDownstreamConn;
                      

            switch (ViewString)
            {
                case "TOP":
                    {                        
                        // The flat test uses the contour offset's magnitude against dRound, so
                        // small offsets of either sign return the FlatTop marker.
                        if (Math.Abs(dCoutourOffset) < dRound)
                        {
                            txtValue = strFlatTop;
                        }
                        else
                        {
                            // Equality at one decimal is treated as centred. With upstream 20,
                            // downstream 12 and bottom 4, both values are 4, so the EqualTopBottom
                            // marker is returned. Values of 3.04 and 2.96 also match, since both
                            // round to 3.0.
                            if (Math.Round(dBottomOffset,1) == Math.Round(dCoutourOffset,1))
                            {
                                //Centerline
                                txtValue = strEqualTopBottom;
                            }
                            else
                            {
                                // By default, positive contour offsets get the TopDown marker and
                                // negative ones the TopUp marker.
                                string strTopUpDn = strTopUp;
                                string strTopDownDn = strTopDown;

                                // When the bottom offset equals the negated contour offset at one
                                // decimal, the OffsetUp/OffsetDown pair replaces the top pair. For
                                // example, upstream 12, downstream 12 and bottom 3 give a contour
                                // of −3, which triggers this swap.
                                if (Math.Round(dBottomOffset, 1) == -Math.Round(dCoutourOffset, 1))
                                {
                                    //not centerline!
                                    strTopUpDn = strOffsetUp;
                                    strTopDownDn = strOffsetDown;

                                }

                                // Only the magnitude is formatted; the sign is carried by the
                                // prefix chosen next.
                                txtValue = ConvertToLabel(Math.Abs(dCoutourOffset),
                                                        iConvType,
                                                        FractionDisplayType,
                                                        dRound);

                                // A positive contour takes the down marker and a negative one the
                                // up marker. Contour 8 with bottom 0 gives the TopDown marker, a
                                // space and the formatted 8, while the −3 example above gives the
                                // OffsetUp marker.
                                if (dCoutourOffset > 0.0)
                                {
                                    txtValue = strTopDownDn + " " + txtValue;
                                }
                                if (dCoutourOffset < 0.0)
                                {
                                    txtValue = strTopUpDn + " " + txtValue;
                                }

                                // The quote goes at the very end, after the prefix and number, and
                                // only for the three matching conversion types.
                                if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                                               iConvType == Enumerations.ConversionType.Met_ImpH ||
                                               iConvType == Enumerations.ConversionType.Met_ImpS)
                                {
                                    txtValue = txtValue + "\"";
                                }                                
                            }
                        }
                        break;
                    }
                case "BOTTOM":
                    {                        
                        // In the BOTTOM view of the top-offset text, the flat test and the label
                        // use the bottom offset, yet the flat case still returns the FlatTop
                        // marker.
                        if (Math.Abs(dBottomOffset) < dRound)
                        {
                            txtValue = strFlatTop;
                        }
                        else
                        {
                            // The centreline test here is the same one-decimal comparison as in
                            // the TOP view.
                            if (Math.Round(dBottomOffset, 1) == Math.Round(dCoutourOffset, 1))
                            {
                                //Centerline
                                txtValue = strEqualTopBottom;
                            }
                            else
                            {
                                // The pair is reversed from TOP: a positive bottom offset takes
                                // the TopDown marker and a negative one takes TopUp.
                                string strTopUpDn = strTopDown;
                                string strTopDownDn = strTopUp;

                                // In the mirrored case a positive bottom offset takes OffsetDown
                                // and a negative one takes OffsetUp.
                                if (Math.Round(dBottomOffset, 1) == -Math.Round(dCoutourOffset, 1))
                                {
                                    //not centerline!
                                    strTopUpDn = strOffsetDown;
                                    strTopDownDn = strOffsetUp;

                                }

                                // The magnitude of the bottom offset, not of the contour offset,
                                // is formatted here.
                                txtValue = ConvertToLabel(Math.Abs(dBottomOffset),
                                                        iConvType,
                                                        FractionDisplayType,
                                                        dRound);

                                if (dBottomOffset > 0.0)
                                {
                                    txtValue = strTopUpDn + " " + txtValue;
                                }
                                if (dBottomOffset < 0.0)
                                {
                                    txtValue = strTopDownDn + " " + txtValue;
                                }

                                if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                                               iConvType == Enumerations.ConversionType.Met_ImpH ||
                                               iConvType == Enumerations.ConversionType.Met_ImpS)
                                {
                                    txtValue = txtValue + "\"";
                                }                            
                            }
                        }
                        break;
                    }
                case "LEFT":
                case "RIGHT":
                    {                        
                        // LEFT and RIGHT skip the flat test; only one-decimal equality of the
                        // bottom and contour offsets returns the EqualLeftRight marker.
                        if (Math.Round(dBottomOffset, 1) == Math.Round(dCoutourOffset, 1))
                        {
                            //Centerline
                            txtValue = strEqualLeftRight;
                        }
                        else
                        {
                            // The signed contour offset goes straight to ConvertToLabel with no
                            // up/down marker, so contour −3 is formatted from −3.
                            txtValue = ConvertToLabel(dCoutourOffset,
                                                      iConvType,
                                                      FractionDisplayType,
                                                      dRound);
                            if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                               iConvType == Enumerations.ConversionType.Met_ImpH ||
                               iConvType == Enumerations.ConversionType.Met_ImpS)
                            {
                                txtValue = txtValue + "\"";
                            }

                            // The OFFSET suffix follows a space, after any quote.
                            txtValue = txtValue + " " + "OFFSET";
                        }
                        break;
                    }
                case "FRONT":
                case "BACK":
                    {                        
                        // FRONT and BACK follow the LEFT/RIGHT logic and differ only in the (T)
                        // suffix.
                        if (Math.Round(dBottomOffset, 1) == Math.Round(dCoutourOffset, 1))
                        {
                            //Centerline
                            txtValue = strEqualLeftRight;
                        }
                        else
                        {
                            txtValue = ConvertToLabel(dCoutourOffset,
                                                      iConvType,
                                                      FractionDisplayType,
                                                      dRound);
                            if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                               iConvType == Enumerations.ConversionType.Met_ImpH ||
                               iConvType == Enumerations.ConversionType.Met_ImpS)
                            {
                                txtValue = txtValue + "\"";
                            }

                            // For example, contour 8 gives the formatted 8, a quote for the
                            // matching types, then " OFFSET(T)".
                            txtValue = txtValue + " " + "OFFSET" + "(" + "T" + ")";
                        }
                        break;
                    }
            }

            return txtValue;
        }

        /// <summary>
        /// Computes the same top-offset text as GetLabelText_OFFSETTOP with the same view rules.
        /// The one difference is that the bottom offset is read from OffsetBottom2 whether
        /// OffsetNum is 1 or 2. OffsetNum still chooses the downstream connection, so OffsetNum 1
        /// with OffsetBottom2 = 5 uses 5 together with connection 2.
        /// </summary>
        private static String GetLabelText_OFFSETTOP2(DtObject thisDtObjectBase, string ViewString, int OffsetNum)
        {
            String txtValue = "N/A";

            double dUpstreamConn;

            // The upstream size is connection 1's Depth, falling back to its Diameter when Depth
            // is NaN.
            if (!Double.IsNaN(thisDtObjectBase.Connections[1].Depth))
            {
                dUpstreamConn = thisDtObjectBase.Connections[1].Depth;
            }
            else
            {
                dUpstreamConn = thisDtObjectBase.Connections[1].Diameter;
            }

            Enumerations.ConversionType iConvType = UserData.GetConversionType("CurrConversionType",
                                                        Enumerations.ConversionType.Imp_Imp);

            // As in the other offset methods, dRound is both the flat threshold and the formatting
            // step.
            double dRound = UserData.GetDouble("OffsetDispRounding", 0.5);

            string strFlatTop = UserData.GetString("FlatTopString", "FT");
            string strEqualTopBottom = UserData.GetString("EqualTopBottomString", "CL");
            string strEqualLeftRight = UserData.GetString("EqualLeftRightString", "EQ");
            string strTopUp = UserData.GetString("TopUpString", "TU");
            string strTopDown = UserData.GetString("TopDownString", "TD");
            string strOffsetUp = UserData.GetString("OffsetUpString", "UP");
            string strOffsetDown = UserData.GetString("OffsetDownString", "DN");

            // This stays 0.0 when OffsetBottom2 is NaN, when OffsetNum is neither 1 nor 2, or when
            // the read throws.
            double dBottomOffset = 0.0;


            try
            {
                // Both cases read OffsetBottom2, so OffsetNum affects only the connection index
                // below.
                switch (OffsetNum)
                {
                    case 1:
                        {
                            if (Double.IsNaN(thisDtObjectBase.Dims.OffsetBottom2))
                            {
                                dBottomOffset = 0.0;
                            }
                            else
                            {
                                dBottomOffset = thisDtObjectBase.Dims.OffsetBottom2;
                            }
                            break;
                        }
                    case 2:
                        {
                            if (Double.IsNaN(thisDtObjectBase.Dims.OffsetBottom2))
                            {
                                dBottomOffset = 0.0;
                            }
                            else
                            {
                                dBottomOffset = thisDtObjectBase.Dims.OffsetBottom2;
                            }
                            break;
                        }
                }
            }
            catch
            {
                //Just for simulated fitting instances
            }

            // The Rect_Cross shift moves the downstream read one connection further along, for
            // example from 2 to 3.
            if (thisDtObjectBase.ObjectType == Enumerations.ObjectType.Rect_Cross)
            {
                OffsetNum = OffsetNum + 1;
            }

            double dDownstreamConn;

            // The downstream size is connection OffsetNum+1's Depth, falling back to its Diameter;
            // this read is not inside the try block.
            if (!Double.IsNaN(thisDtObjectBase.Connections[OffsetNum + 1].Depth))
            {
                dDownstreamConn = thisDtObjectBase.Connections[OffsetNum + 1].Depth;
            }
            else
            {
                dDownstreamConn = thisDtObjectBase.Connections[OffsetNum + 1].Diameter;
            }

            // Example: upstream 16, OffsetBottom2 2 and downstream 10 give 16 − 2 − 10 = 4, which
            // equals neither 2 nor −2, so TOP prints a prefixed 4.
            double dCoutourOffset = dUpstreamConn - dBottomOffset - dDownstreamConn;


            switch (ViewString)
            {
                case "TOP":
                    {
                        // A contour offset smaller in magnitude than dRound returns the FlatTop
                        // marker.
                        if (Math.Abs(dCoutourOffset) < dRound)
                        {
                            txtValue = strFlatTop;
                        }
                        else
                        {
                            // One-decimal equality of the bottom and contour offsets returns the
                            // EqualTopBottom marker.
                            if (Math.Round(dBottomOffset, 1) == Math.Round(dCoutourOffset, 1))
                            {
                                //Centerline
                                txtValue = strEqualTopBottom;
                            }
                            else
                            {
                                string strTopUpDn = strTopUp;
                                string strTopDownDn = strTopDown;

                                // When the bottom offset equals the negated contour offset at one
                                // decimal, the OffsetUp/OffsetDown markers are used instead.
                                if (Math.Round(dBottomOffset, 1) == -Math.Round(dCoutourOffset, 1))
                                {
                                    //not centerline!
                                    strTopUpDn = strOffsetUp;
                                    strTopDownDn = strOffsetDown;

                                }

                                txtValue = ConvertToLabel(Math.Abs(dCoutourOffset),
                                                        iConvType,
                                                        FractionDisplayType,
                                                        dRound);

                                // A positive contour takes the down marker and a negative one the
                                // up marker; an exact zero gets no prefix.
                                if (dCoutourOffset > 0.0)
                                {
                                    txtValue = strTopDownDn + " " + txtValue;
                                }
                                if (dCoutourOffset < 0.0)
                                {
                                    txtValue = strTopUpDn + " " + txtValue;
                                }

                                if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                                               iConvType == Enumerations.ConversionType.Met_ImpH ||
                                               iConvType == Enumerations.ConversionType.Met_ImpS)
                                {
                                    txtValue = txtValue + "\"";
                                }
                            }
                        }
                        break;
                    }
                case "BOTTOM":
                    {
                        // The BOTTOM view tests and formats the bottom offset, again returning the
                        // FlatTop marker when it is small.
                        if (Math.Abs(dBottomOffset) < dRound)
                        {
                            txtValue = strFlatTop;
                        }
                        else
                        {
                            if (Math.Round(dBottomOffset, 1) == Math.Round(dCoutourOffset, 1))
                            {
                                //Centerline
                                txtValue = strEqualTopBottom;
                            }
                            else
                            {
                                // The reversed pair gives TopDown for a positive bottom offset and
                                // TopUp for a negative one.
                                string strTopUpDn = strTopDown;
                                string strTopDownDn = strTopUp;

                                if (Math.Round(dBottomOffset, 1) == -Math.Round(dCoutourOffset, 1))
                                {
                                    //not centerline!
                                    strTopUpDn = strOffsetDown;
                                    strTopDownDn = strOffsetUp;

                                }

                                txtValue = ConvertToLabel(Math.Abs(dBottomOffset),
                                                        iConvType,
                                                        FractionDisplayType,
                                                        dRound);

                                // The sign of the bottom offset picks the prefix; a zero offset
                                // gets none but is already caught by the flat test when dRound is
                                // positive.
                                if (dBottomOffset > 0.0)
                                {
                                    txtValue = strTopUpDn + " " + txtValue;
                                }
                                if (dBottomOffset < 0.0)
                                {
                                    txtValue = strTopDownDn + " " + txtValue;
                                }

                                if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                                               iConvType == Enumerations.ConversionType.Met_ImpH ||
                                               iConvType == Enumerations.ConversionType.Met_ImpS)
                                {
                                    txtValue = txtValue + "\"";
                                }
                            }
                        }
                        break;
                    }
                case "LEFT":
                case "RIGHT":
                    {
                        // LEFT/RIGHT return the EqualLeftRight marker on a one-decimal match;
                        // otherwise they show the signed contour offset followed by OFFSET.
                        if (Math.Round(dBottomOffset, 1) == Math.Round(dCoutourOffset, 1))
                        {
                            //Centerline
                            txtValue = strEqualLeftRight;
                        }
                        else
                        {
                            txtValue = ConvertToLabel(dCoutourOffset,
                                                      iConvType,
                                                      FractionDisplayType,
                                                      dRound);
                            if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                               iConvType == Enumerations.ConversionType.Met_ImpH ||
                               iConvType == Enumerations.ConversionType.Met_ImpS)
                            {
                                txtValue = txtValue + "\"";
                            }

                            txtValue = txtValue + " " + "OFFSET";
                        }
                        break;
                    }
                case "FRONT":
                case "BACK":
                    {
                        // FRONT/BACK text matches LEFT/RIGHT except for the (T) suffix.
                        if (Math.Round(dBottomOffset, 1) == Math.Round(dCoutourOffset, 1))
                        {
                            //Centerline
                            txtValue = strEqualLeftRight;
                        }
                        else
                        {
                            txtValue = ConvertToLabel(dCoutourOffset,
                                                      iConvType,
                                                      FractionDisplayType,
                                                      dRound);
                            if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                               iConvType == Enumerations.ConversionType.Met_ImpH ||
                               iConvType == Enumerations.ConversionType.Met_ImpS)
                            {
                                txtValue = txtValue + "\"";
                            }

                            txtValue = txtValue + " " + "OFFSET" + "(" + "T" + ")";
                        }
                        break;
                    }
            }

            return txtValue;
        }
        
        /// <summary>
        /// Returns the bottom-offset text, using the same upstream, downstream, bottom and contour
        /// derivation as the top-offset methods. The TOP and BOTTOM views swap roles here: TOP
        /// labels the bottom offset and BOTTOM labels the contour offset, both with Bottom markers.
        /// In FRONT and BACK only Rect_Elbow_Radius and Rect_Transition produce text, and other
        /// types keep "N/A".
        /// </summary>
        private static String GetLabelText_OFFSETBOTTOM(DtObject thisDtObjectBase, string ViewString, int OffsetNum)
        {
            String txtValue = "N/A";

            double dUpstreamConn;

            // The upstream size is connection 1's Depth, or its Diameter when Depth is NaN.
            if (!Double.IsNaN(thisDtObjectBase.Connections[1].Depth))
            {
                dUpstreamConn = thisDtObjectBase.Connections[1].Depth;
            }
            else
            {
                dUpstreamConn = thisDtObjectBase.Connections[1].Diameter;
            }

            // This stays 0.0 when OffsetNum is neither 1 nor 2, when the selected OffsetBottom
            // value is NaN, or when reading it throws.
            double dBottomOffset = 0.0;

            try
            {
                // OffsetNum 1 reads OffsetBottom1 and OffsetNum 2 reads OffsetBottom2, as in
                // GetLabelText_OFFSETTOP.
                switch (OffsetNum)
                {
                    case 1:
                        {
                            if (Double.IsNaN(thisDtObjectBase.Dims.OffsetBottom1))
                            {
                                dBottomOffset = 0.0;
                            }
                            else
                            {
                                dBottomOffset = thisDtObjectBase.Dims.OffsetBottom1;
                            }
                            break;
                        }
                    case 2:
                        {
                            if (Double.IsNaN(thisDtObjectBase.Dims.OffsetBottom2))
                            {
                                dBottomOffset = 0.0;
                            }
                            else
                            {
                                dBottomOffset = thisDtObjectBase.Dims.OffsetBottom2;
                            }
                            break;
                        }
                }
            }
            catch
            {
                //Just for simulated fitting instances
            }

            // For Rect_Cross the downstream connection moves one index further, for example
            // OffsetNum 2 reads connection 4.
            if (thisDtObjectBase.ObjectType == Enumerations.ObjectType.Rect_Cross)
            {
                OffsetNum = OffsetNum + 1;
            }

            double dDownstreamConn;

            if (!Double.IsNaN(thisDtObjectBase.Connections[OffsetNum + 1].Depth))
            {
                dDownstreamConn = thisDtObjectBase.Connections[OffsetNum + 1].Depth;
            }
            else
            {
                dDownstreamConn = thisDtObjectBase.Connections[OffsetNum + 1].Diameter;
            }

            // Example: upstream 24, bottom offset 6 and downstream 12 give 24 − 6 − 12 = 6. That
            // equals the bottom offset, so TOP and BOTTOM return the EqualTopBottom marker.
            double dCoutourOffset = dUpstreamConn - dBottomOffset - dDownstreamConn;


            Enumerations.ConversionType iConvType = UserData.GetConversionType("CurrConversionType",
                                                        Enumerations.ConversionType.Imp_Imp);

            // dRound is both the flat threshold and the formatting step for every view below.
            double dRound = UserData.GetDouble("OffsetDispRounding", 0.5);

            // Flat, up and down use the Bottom markers here, while the centreline and offset
            // up/down markers are the same settings the top-offset methods read.
            string strFlatBottom = UserData.GetString("FlatBottomString", "FB");
            string strEqualTopBottom = UserData.GetString("EqualTopBottomString", "CL");
            string strEqualLeftRight = UserData.GetString("EqualLeftRightString", "EQ");
            string strBottomUp = UserData.GetString("BottomUpString", "BU");
            string strBottomDown = UserData.GetString("BottomDownString", "BD");
            string strOffsetUp = UserData.GetString("OffsetUpString", "UP");
            string strOffsetDown = UserData.GetString("OffsetDownString", "DN");


            switch (ViewString)
            {
                case "TOP":
                    {
                        // The TOP view is flat when the bottom offset's magnitude is under dRound;
                        // for example, 0.3 against 0.5 returns the FlatBottom marker.
                        if (Math.Abs(dBottomOffset) < dRound)
                        {
                            txtValue = strFlatBottom;
                        }
                        else
                        {
                            if (Math.Round(dBottomOffset, 1) == Math.Round(dCoutourOffset, 1))
                            {
                                //Centerline
                                txtValue = strEqualTopBottom;
                            }
                            else
                            {
                                // By default a positive bottom offset takes the BottomUp marker
                                // and a negative one takes BottomDown.
                                string strTopUpDn = strBottomUp;
                                string strTopDownDn = strBottomDown;

                                // When the bottom offset equals the negated contour offset at one
                                // decimal, the OffsetUp/OffsetDown markers replace the bottom
                                // pair.
                                if (Math.Round(dBottomOffset, 1) == -Math.Round(dCoutourOffset, 1))
                                {
                                    //not centerline!
                                    strTopUpDn = strOffsetUp;
                                    strTopDownDn = strOffsetDown;

                                }

                                // The magnitude of the bottom offset is formatted, and its sign
                                // picks the prefix.
                                txtValue = ConvertToLabel(Math.Abs(dBottomOffset),
                                                        iConvType,
                                                        FractionDisplayType,
                                                        dRound);

                                if (dBottomOffset > 0.0)
                                {
                                    txtValue = strTopUpDn + " " + txtValue;
                                }
                                if (dBottomOffset < 0.0)
                                {
                                    txtValue = strTopDownDn + " " + txtValue;
                                }

                                if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                                               iConvType == Enumerations.ConversionType.Met_ImpH ||
                                               iConvType == Enumerations.ConversionType.Met_ImpS)
                                {
                                    txtValue = txtValue + "\"";
                                }
                            }
                        }
                        break;
                    }
                case "BOTTOM":
                    {
                        // The BOTTOM view is flat when the contour offset's magnitude is under
                        // dRound.
                        if (Math.Abs(dCoutourOffset) < dRound)
                        {
                            txtValue = strFlatBottom;
                        }
                        else
                        {
                            if (Math.Round(dBottomOffset, 1) == Math.Round(dCoutourOffset, 1))
                            {
                                //Centerline
                                txtValue = strEqualTopBottom;
                            }
                            else
                            {
                                // The pair is reversed: a positive contour offset takes the
                                // BottomUp marker and a negative one takes BottomDown. In the
                                // mirrored case below, positive takes OffsetUp and negative takes
                                // OffsetDown.
                                string strTopUpDn = strBottomDown;
                                string strTopDownDn = strBottomUp;

                                if (Math.Round(dBottomOffset, 1) == -Math.Round(dCoutourOffset, 1))
                                {
                                    //not centerline!
                                    strTopUpDn = strOffsetDown;
                                    strTopDownDn = strOffsetUp;
                                }

                                // Only the contour magnitude is formatted here; the sign is
                                // expressed by the prefix.
                                txtValue = ConvertToLabel(Math.Abs(dCoutourOffset),
                                                        iConvType,
                                                        FractionDisplayType,
                                                        dRound);

                                if (dCoutourOffset > 0.0)
                                {
                                    txtValue = strTopDownDn + " " + txtValue;
                                }
                                if (dCoutourOffset < 0.0)
                                {
                                    txtValue = strTopUpDn + " " + txtValue;
                                }

                                if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                                               iConvType == Enumerations.ConversionType.Met_ImpH ||
                                               iConvType == Enumerations.ConversionType.Met_ImpS)
                                {
                                    txtValue = txtValue + "\"";
                                }
                            }
                        }
                        break;
                    }
                case "LEFT":
                case "RIGHT":
                    {
                        // LEFT/RIGHT return the EqualLeftRight marker on a one-decimal match;
                        // otherwise the signed bottom offset is formatted, not the contour offset.
                        if (Math.Round(dBottomOffset, 1) == Math.Round(dCoutourOffset, 1))
                        {
                            //Centerline
                            txtValue = strEqualLeftRight;
                        }
                        else
                        {
                            txtValue = ConvertToLabel(dBottomOffset,
                                                      iConvType,
                                                      FractionDisplayType,
                                                      dRound);
                            if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                               iConvType == Enumerations.ConversionType.Met_ImpH ||
                               iConvType == Enumerations.ConversionType.Met_ImpS)
                            {
                                txtValue = txtValue + "\"";
                            }

                            // The OFFSET suffix follows a space, after any quote.
                            txtValue = txtValue + " " + "OFFSET";
                        }
                        break;
                    }
                case "FRONT":
                case "BACK":
                    {
                        // In FRONT/BACK a Rect_Elbow_Radius shows the signed bottom offset with an
                        // OFFSET suffix, with no flat or centreline test.
                        if (thisDtObjectBase.ObjectType == Enumerations.ObjectType.Rect_Elbow_Radius)
                        {
                            txtValue = ConvertToLabel(dBottomOffset,
                                                  iConvType,
                                                  FractionDisplayType,
                                                  dRound);
                            if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                               iConvType == Enumerations.ConversionType.Met_ImpH ||
                               iConvType == Enumerations.ConversionType.Met_ImpS)
                            {
                                txtValue = txtValue + "\"";
                            }

                            txtValue = txtValue + " " + "OFFSET";
                        }
                        else if (thisDtObjectBase.ObjectType == Enumerations.ObjectType.Rect_Transition)
                        {
                            // A Rect_Transition shows the same signed bottom offset, but with an
                            // OFFSET(B) suffix.
                            txtValue = ConvertToLabel(dBottomOffset,
                                                  iConvType,
                                                  FractionDisplayType,
                                                  dRound);

                            if (iConvType == Enumerations.ConversionType.Imp_Imp ||
                               iConvType == Enumerations.ConversionType.Met_ImpH ||
                               iConvType == Enumerations.ConversionType.Met_ImpS)
                            {
                                txtValue = txtValue + "\"";
                            }

                            txtValue = txtValue + " " + "OFFSET" + "(" + "B" + ")";
                        }
                        // Any other ObjectType in FRONT/BACK leaves txtValue as "N/A".
                        break;
                    }
            }            
            
            // The result is "N/A" for any view string outside TOP, BOTTOM, LEFT, RIGHT, FRONT and
            // BACK.
            return txtValue;
        }
        #endregion
    }
}

/*
 * Builds the offset annotation text that a label shows for a DtObject in a named view. Each method
 * reads connection sizes and stored offset dimensions. From them it derives a second offset on the
 * opposite side, then picks one of several texts according to ViewString: a flat marker, an equal
 * marker, a signed or prefixed size, or a size followed by an OFFSET suffix. All four methods read
 * unit conversion, the rounding threshold and the marker abbreviations from UserData on every
 * call, so a changed setting takes effect on the next label. Numbers are formatted through
 * ConvertToLabel with FractionDisplayType.
 */
using System;
using SolteNo.SyroDexClasses;
using SolteNo.Enumerations;
using SolteNo.Utilities;

namespace SolteNo.Labels {
    public static partial class LabelUtilities {

        /// <summary>
        /// Builds the second bottom-offset text. Offset1 comes from Dims.OffsetBottom2, and Offset2
        /// is the depth (or diameter) of the connection picked by OffsetNum. Offset3 is what is
        /// left of the first connection's depth: parDepth - Offset1 - Offset2.
        /// </summary>
        private static string GetLabelText_OFFSETBOTTOM2( DtObject thisDtObjectBase, string ViewString, int OffsetNum ) {

            // This stays the result when ViewString matches no case, or in FRONT/BACK when the
            // object is neither a radius elbow nor a transition. View names are matched
            // case-sensitively.
            string txt = "N/A";

            //  Continuing for Bottom Offset
            double parDepth = !double.IsNaN( thisDtObjectBase.Connections[1].Depth ) ? thisDtObjectBase.Connections[1].Depth : thisDtObjectBase.Connections[1].Diameter;

            //Top OffsetFromCenter if two objects together with no space between (such as the top inlet and bottom inlets of a parent 3way)
            double Offset1 = 0;

            // Any exception thrown while reading Dims is swallowed here, and Offset1 stays 0. An
            // OffsetNum other than 1 or 2 also leaves Offset1 at 0.
            try {
                switch( OffsetNum ) {
                    case 1: {
                        // A NaN dimension counts as a zero offset, so it later reads as flat in
                        // the TOP view.
                        Offset1 = double.IsNaN( thisDtObjectBase.Dims.OffsetBottom2 ) ? 0 : thisDtObjectBase.Dims.OffsetBottom2;
                        break;
                    }
                    case 2:
                    { 
                        // Case 2 reads the same OffsetBottom2 value as case 1. OffsetNum therefore
                        // only changes which connection supplies Offset2 below.
                        Offset1 = double.IsNaN( thisDtObjectBase.Dims.OffsetBottom2 ) ? 0 : thisDtObjectBase.Dims.OffsetBottom2;
                        break;
                    }
                }
            }
            catch {
            }

            // The bump happens after Offset1 has been chosen, so it only moves the Offset2
            // connection. For OffsetNum 1 that is Connections[2] normally and Connections[3] for a
            // Rect_Cross. The index must exist in Connections for the lookup below to succeed.
            if( thisDtObjectBase.ObjectType == ObjectType.Rect_Cross ) {
                OffsetNum = OffsetNum + 1;
            }

            //Bottom OffsetFromCenter  if two objects together with no space between (such as the top inlet and bottom inlets of a parent 3way)
            double Offset2 = !double.IsNaN( thisDtObjectBase.Connections[OffsetNum + 1].Depth ) ? thisDtObjectBase.Connections[OffsetNum + 1].Depth : thisDtObjectBase.Connections[OffsetNum + 1].Diameter; ;

            //calculate third dimension - from center to connection 2
            var Offset3 = parDepth - Offset1 - Offset2;
            // Worked example of Offset3 as computed just above: parDepth 12, Offset1 2 and Offset2
            // 8 give Offset3 = 12 - 2 - 8 = 2. In the TOP view this yields the EqualTopBottom
            // marker, because both sides round to 2.0.
            var Conv = UserData.GetConversionType( "CurrConversionType", ConversionType.Imp_Imp );

            // RoundVal has two uses: it is the threshold below which an offset counts as flat, and
            // it is passed to ConvertToLabel. The equal and opposite tests ignore it and always
            // compare at one decimal place.
            var RoundVal = UserData.GetDouble( "OffsetDispRounding", 0.5 );
            // Each marker is a user setting whose default is given here. Changing a default only
            // affects users with no stored value.
            var FlatBottom = UserData.GetString( "FlatBottomString", "FB" );
            var EqualTopBottom = UserData.GetString( "EqualTopBottomString", "CL" );
            var EqualLeftRight = UserData.GetString( "EqualLeftRightString", "EQ" );
            var BottomUp = UserData.GetString( "BottomUpString", "BU" );
            var BottomDown = UserData.GetString( "BottomDownString", "BD" );
            var OffsetUp = UserData.GetString( "OffsetUpString", "UP" );
            var OffsetDown = UserData.GetString( "OffsetDownString", "DN" );

            // The views fall into groups. TOP and BOTTOM give flat, equal or prefixed sizes. LEFT
            // and RIGHT give an equal marker or a signed offset. FRONT and BACK give text only for
            // two object types.
            switch( ViewString ) {
                case "TOP":
                    // TOP judges flatness on Offset1. A value like 0.3 with the default RoundVal
                    // of 0.5 gives the FlatBottom marker, before any equality test is run.
                    if( Math.Abs( Offset1 ) < RoundVal ) {
                        txt = FlatBottom;
                    }
                    else if( Math.Round( Offset1, 1 ) == Math.Round( Offset3, 1 ) ) {
                        txt = EqualTopBottom;
                    }
                    else {
                        // The bottom-up and bottom-down prefixes are the defaults. They are
                        // replaced only when the two sides are mirror images.
                        var DownOffText = BottomDown;
                        var UpOffText = BottomUp;
                        // Math.Round with its default to-even midpoint rule is symmetric. For
                        // example, Offset1 -1.5 and Offset3 1.5 round to -1.5 == -1.5, so the
                        // plain OffsetUp/OffsetDown prefixes are used instead.
                        if( Math.Round( Offset1, 1 ) == -Math.Round( Offset3, 1 ) ) {
                            UpOffText = OffsetUp;
                            DownOffText = OffsetDown;
                        }

                        // Only the magnitude is formatted, and the direction is carried by the
                        // prefix. Offset1 -1.5 becomes the OffsetDown text, a space, then the
                        // formatted 1.5.
                        txt = ConvertToLabel( Math.Abs( Offset1 ), Conv, FractionDisplayType, RoundVal );
                        if( Offset1 > 0 ) {
                            txt = UpOffText + " " + txt;
                        }

                        if( Offset1 < 0 ) {
                            txt = DownOffText + " " + txt;
                        }

                        // The inch mark goes after the prefix and number, and only for the three
                        // conversion types listed. Every other conversion type leaves the text
                        // without a unit mark.
                        switch( Conv ) {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }
                    }
                    break;
                case "BOTTOM":
                    // BOTTOM judges flatness on Offset3 and formats Offset3. The mirror test below
                    // still compares Offset1 with -Offset3, exactly as in TOP.
                    if( Math.Abs( Offset3 ) < RoundVal ) {
                        txt = FlatBottom;
                    }
                    else if( Math.Round( Offset1, 1 ) == Math.Round( Offset3, 1 ) ) {
                        txt = EqualTopBottom;
                    }
                    else {
                        var DownOffText = BottomDown;
                        var UpOffText = BottomUp;
                        if( Math.Round( Offset1, 1 ) == -Math.Round( Offset3, 1 ) ) {
                            UpOffText = OffsetUp;
                            DownOffText = OffsetDown;
                        }

                        // Offset3 picks the prefix here. With Offset1 2 and Offset3 -2 the
                        // OffsetDown prefix is used, in front of the formatted 2.
                        txt = ConvertToLabel( Math.Abs( Offset3 ), Conv, FractionDisplayType, RoundVal );
                        if( Offset3 > 0 ) {
                            txt = UpOffText + " " + txt;
                        }

                        if( Offset3 < 0 ) {
                            txt = DownOffText + " " + txt;
                        }

                        switch( Conv ) {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }
                    }
                    break;
                case "LEFT":
                // Neither side view has a flat test. The signed Offset1 is passed to
                // ConvertToLabel, so any sign it shows comes from the value itself rather than
                // from a prefix.
                case "RIGHT":
                    //check for EQ or different
                    if( Math.Round( Offset1, 1 ) == Math.Round( Offset3, 1 ) ) {
                        txt = EqualLeftRight;
                    }
                    else {
                        txt = ConvertToLabel( Offset1, Conv, FractionDisplayType, RoundVal );
                        switch( Conv )
                        {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }

                        // The suffix is added after the inch mark, giving the number, the unit
                        // mark, then OFFSET.
                        txt = txt + " OFFSET";
                    }
                    break;
                case "FRONT":
                case "BACK":
                    // Only these two object types get a FRONT/BACK label, and neither checks for
                    // equal sides. Both format the signed Offset1.
                    if( thisDtObjectBase.ObjectType == ObjectType.Rect_Elbow_Radius ) {
                        txt = ConvertToLabel( Offset1, Conv, FractionDisplayType, RoundVal );
                        switch( Conv )
                        {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }

                        txt += " OFFSET";
                    }
                    else if( thisDtObjectBase.ObjectType == ObjectType.Rect_Transition ) {
                        txt = ConvertToLabel( Offset1, Conv, FractionDisplayType, RoundVal );
                        switch( Conv )
                        {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }

                        // The (B) suffix is the only difference from the radius-elbow text above.
                        txt += " OFFSET(B)";
                    }
                    break;
            }

            // Every path returns a non-null string, at worst the N/A default.
            return txt;
        }


        /// <summary>
        /// Builds the first right-offset text. Offset1 is the stored right offset, and Offset3 is
        /// the remaining width: connection 1 width - Offset1 - connection 2 width. For a Rect_Pants
        /// both values are rebuilt from the left offsets and the common leg.
        /// </summary>
        private static string GetLabelText_OFFSETRIGHT( DtObject thisDtObjectBase, string ViewString ) {

            // N/A is kept only when ViewString matches none of the six view names.
            string txt = "N/A";
            //ofsWidth connection width maybe in width or diameter
            double pantsOutletWidth1 = !double.IsNaN( thisDtObjectBase.Connections[1].Width ) ? thisDtObjectBase.Connections[1].Width : thisDtObjectBase.Connections[1].Diameter;
            //ofsWidth connection width maybe in width or diameter
            double pantsOutletWidth2 = !double.IsNaN( thisDtObjectBase.Connections[2].Width ) ? thisDtObjectBase.Connections[2].Width : thisDtObjectBase.Connections[2].Diameter;

            ///use first connection width for parent machined plate
            double Offset1 = !double.IsNaN( thisDtObjectBase.Dims.OffsetRight1 ) ? thisDtObjectBase.Dims.OffsetRight1 : 0;

            //calculate third dimension - from center to connection 2
            var Offset3 = pantsOutletWidth1 - Offset1 - pantsOutletWidth2;

            // For a pants, Offset3 becomes the stored OffsetLeft1, and Offset1 is derived from the
            // leg widths rather than from OffsetRight1.
            if( thisDtObjectBase.ObjectType == ObjectType.Rect_Pants ) {
                // Unlike the outlet widths, the common leg has no diameter fallback; a NaN width
                // counts as 0.
                double CommonLeg = !double.IsNaN( thisDtObjectBase.Connections[3].Width ) ? thisDtObjectBase.Connections[3].Width : 0;
                double OffL = !double.IsNaN( thisDtObjectBase.Dims.OffsetLeft2 ) ? thisDtObjectBase.Dims.OffsetLeft2 : 0;
                Offset3 = !double.IsNaN( thisDtObjectBase.Dims.OffsetLeft1 ) ? thisDtObjectBase.Dims.OffsetLeft1 : 0;

                // Worked example: outlet widths 30 and 10, common leg 12, OffL 3 and Offset3 2
                // give Offset1 = -(10 + 3 + 12 - 30 + 2) = 3.
                Offset1 = (pantsOutletWidth2 + OffL + CommonLeg - pantsOutletWidth1 + Offset3) * -1;
            }

            var Conv = UserData.GetConversionType( "CurrConversionType", ConversionType.Imp_Imp );
            // As in the bottom-offset method, RoundVal sets the flat threshold only, while
            // equality is always tested at one decimal place.
            var RoundVal = UserData.GetDouble( "OffsetDispRounding", 0.5 );

            var FlatTopString = UserData.GetString( "FlatTopString", "FT" );
            var FlatBottom = UserData.GetString( "FlatBottomString", "FB" );
            var EqualLeftRight = UserData.GetString( "EqualLeftRightString", "EQ" );
            var TopUp = UserData.GetString( "TopUpString", "TU" );
            var TopDown = UserData.GetString( "TopDownString", "TD" );
            var BottomUp = UserData.GetString( "BottomUpString", "BU" );
            var BottomDown = UserData.GetString( "BottomDownString", "BD" );
            var OffsetUp = UserData.GetString( "OffsetUpString", "UP" );
            var OffsetDown = UserData.GetString( "OffsetDownString", "DN" );



            // TOP and BOTTOM show an equal marker or one of the two offsets. LEFT and RIGHT show
            // flat or prefixed magnitudes of Offset1. FRONT and BACK show Offset1 with an (R)
            // suffix.
            switch( ViewString ) {
                case "TOP":
                    //check for EQ or different
                    if( Math.Round( Offset1, 1 ) == Math.Round( Offset3, 1 ) ) {
                        txt = EqualLeftRight;
                    }
                    else {
                        // TOP formats the signed Offset1 with no direction prefix.
                        txt = ConvertToLabel( Offset1, Conv, FractionDisplayType, RoundVal );
                        switch( Conv ) {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }

                        txt = txt + " OFFSET";

                    }
                    break;
                case "BOTTOM":
                    //check for EQ or different
                    if( Math.Round( Offset1, 1 ) == Math.Round( Offset3, 1 ) ) {
                        txt = EqualLeftRight;
                    }
                    else {
                        // BOTTOM shows the other side, Offset3, but the equality test that gates
                        // it is the same one used in TOP.
                        txt = ConvertToLabel( Offset3, Conv, FractionDisplayType, RoundVal );
                        switch( Conv ) {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }

                        txt = txt + " OFFSET";

                    }

                    break;
                case "LEFT":
                    // The LEFT view labels the bottom side, so its markers are FlatBottom and the
                    // bottom-up/bottom-down prefixes, and a positive Offset1 takes the up text.
                    if( Math.Abs( Offset1 ) < RoundVal ) {
                        txt = FlatBottom;
                    }
                    else {
                        var DownOffText = BottomDown;
                        var UpOffText = BottomUp;
                        // The mirror test swaps in the plain up/down prefixes. With Offset1 3 and
                        // Offset3 -3 a LEFT label begins with the OffsetUp text.
                        if( Math.Round( Offset1, 1 ) == -Math.Round( Offset3, 1 ) ) {
                            UpOffText = OffsetUp;
                            DownOffText = OffsetDown;
                        }

                        txt = ConvertToLabel( Math.Abs( Offset1 ), Conv, FractionDisplayType, RoundVal );
                        if( Offset1 > 0 ) {
                            txt = UpOffText + " " + txt;
                        }

                        if( Offset1 < 0 ) {
                            txt = DownOffText + " " + txt;
                        }

                        switch( Conv ) {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }

                    }
                    break;
                case "RIGHT":
                    // RIGHT uses the top-side markers and reverses the sign rule: a positive
                    // Offset1 takes the down text and a negative one takes the up text.
                    if( Math.Abs( Offset1 ) < RoundVal ) {
                        txt = FlatTopString;
                    }
                    else {
                        var DownOffText = TopDown;
                        var UpOffText = TopUp;
                        if( Math.Round( Offset1, 1 ) == -Math.Round( Offset3, 1 ) ) {
                            UpOffText = OffsetUp;
                            DownOffText = OffsetDown;
                        }

                        // Only the magnitude is formatted. With Offset1 -2 and no mirror match,
                        // the label is the TopUp text followed by the formatted 2.
                        txt = ConvertToLabel( Math.Abs( Offset1 ), Conv, FractionDisplayType, RoundVal );
                        if( Offset1 > 0 ) {
                            txt = DownOffText + " " + txt;
                        }

                        if( Offset1 < 0 ) {
                            txt = UpOffText + " " + txt;
                        }

                        switch( Conv ) {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }
                    }

                    break;
                case "FRONT":
                case "BACK":
                    //check for EQ or different
                    if( Math.Round( Offset1, 1 ) == Math.Round( Offset3, 1 ) ) {
                        txt = EqualLeftRight;
                    }
                    else {
                        // FRONT and BACK share the TOP logic except for the (R) suffix.
                        txt = ConvertToLabel( Offset1, Conv, FractionDisplayType, RoundVal );
                        switch( Conv ) {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }

                        txt = txt + " OFFSET(R)";
                    }

                    break;
            }

            // The result is never null.
            return txt;

        }

        /// <summary>
        /// Same as GetLabelText_OFFSETRIGHT, except that Offset1 starts from the second stored
        /// right offset, OffsetRight2. Offset3 is again the width left after Offset1 and the second
        /// outlet.
        /// </summary>
        private static string GetLabelText_OFFSETRIGHT2( DtObject thisDtObjectBase, string ViewString ) {

            // As in the first right-offset method, only an unmatched view name leaves this value.
            string txt = "N/A";
            //ofsWidth connection width maybe in width or diameter
            double pantsOutletWidth1 = !double.IsNaN( thisDtObjectBase.Connections[1].Width ) ? thisDtObjectBase.Connections[1].Width : thisDtObjectBase.Connections[1].Diameter;
            //ofsWidth connection width maybe in width or diameter
            double pantsOutletWidth2 = !double.IsNaN( thisDtObjectBase.Connections[2].Width ) ? thisDtObjectBase.Connections[2].Width : thisDtObjectBase.Connections[2].Diameter;

            //get hole offset number 2
            double Offset1 = !double.IsNaN( thisDtObjectBase.Dims.OffsetRight2 ) ? thisDtObjectBase.Dims.OffsetRight2 : 0;
            //calculate third dimension - from center to connection 2
            var Offset3 = pantsOutletWidth1 - Offset1 - pantsOutletWidth2;
            //typical translation. Get common leg to calculate numbers

            if( thisDtObjectBase.ObjectType == ObjectType.Rect_Pants ) {
                // For a pants, the OffsetRight2 value read above is overwritten, so every view
                // gives the same text as GetLabelText_OFFSETRIGHT for the same object.
                double CommonLeg = !double.IsNaN( thisDtObjectBase.Connections[3].Width ) ? thisDtObjectBase.Connections[3].Width : 0;
                double OffL = !double.IsNaN( thisDtObjectBase.Dims.OffsetLeft2 ) ? thisDtObjectBase.Dims.OffsetLeft2 : 0;
                Offset3 = !double.IsNaN( thisDtObjectBase.Dims.OffsetLeft1 ) ? thisDtObjectBase.Dims.OffsetLeft1 : 0;

                // Same formula as in GetLabelText_OFFSETRIGHT: a pants has one layout.
                Offset1 = (pantsOutletWidth2 + OffL + CommonLeg - pantsOutletWidth1 + Offset3) * -1;
            }

            var Conv = UserData.GetConversionType( "CurrConversionType", ConversionType.Imp_Imp );
            // These settings are read again on this call rather than shared with the other
            // methods.
            var RoundVal = UserData.GetDouble( "OffsetDispRounding", 0.5 );
            var FlatTopString = UserData.GetString( "FlatTopString", "FT" );
            var FlatBottom = UserData.GetString( "FlatBottomString", "FB" );
            var EqualLeftRight = UserData.GetString( "EqualLeftRightString", "EQ" );
            var TopUp = UserData.GetString( "TopUpString", "TU" );
            var TopDown = UserData.GetString( "TopDownString", "TD" );
            var BottomUp = UserData.GetString( "BottomUpString", "BU" );
            var BottomDown = UserData.GetString( "BottomDownString", "BD" );
            var OffsetUp = UserData.GetString( "OffsetUpString", "UP" );
            var OffsetDown = UserData.GetString( "OffsetDownString", "DN" );

            // The view branches mirror GetLabelText_OFFSETRIGHT one for one, so a change to the
            // text rules there needs the same change here to keep both labels consistent.
            switch( ViewString ) {
                case "TOP":
                    //check for EQ or different
                    if( Math.Round( Offset1, 1 ) == Math.Round( Offset3, 1 ) ) {
                        txt = EqualLeftRight;
                    }
                    else {
                        txt = ConvertToLabel( Offset1, Conv, FractionDisplayType, RoundVal );
                        switch( Conv ) {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }

                        txt = txt + " OFFSET";

                    }
                    break;
                case "BOTTOM":
                    //check for EQ or different
                    if( Math.Round( Offset1, 1 ) == Math.Round( Offset3, 1 ) ) {
                        txt = EqualLeftRight;
                    }
                    else {
                        // BOTTOM formats the derived Offset3, so with outlet widths 30 and 10 and
                        // OffsetRight2 4 the label shows 16.
                        txt = ConvertToLabel( Offset3, Conv, FractionDisplayType, RoundVal );
                        switch( Conv ) {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }

                        txt = txt + " OFFSET";

                    }

                    break;
                case "LEFT":
                    // LEFT treats a magnitude below RoundVal as flat bottom; otherwise a positive
                    // Offset1 takes the up prefix.
                    if( Math.Abs( Offset1 ) < RoundVal ) {
                        txt = FlatBottom;
                    }
                    else {
                        var DownOffText = BottomDown;
                        var UpOffText = BottomUp;
                        if( Math.Round( Offset1, 1 ) == -Math.Round( Offset3, 1 ) ) {
                            UpOffText = OffsetUp;
                            DownOffText = OffsetDown;
                        }

                        txt = ConvertToLabel( Math.Abs( Offset1 ), Conv, FractionDisplayType, RoundVal );
                        if( Offset1 > 0 ) {
                            txt = UpOffText + " " + txt;
                        }

                        if( Offset1 < 0 ) {
                            txt = DownOffText + " " + txt;
                        }

                        switch( Conv ) {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }

                    }
                    break;
                case "RIGHT":
                    // RIGHT uses the top markers with the inverted sign rule, as in the first
                    // right-offset method.
                    if( Math.Abs( Offset1 ) < RoundVal ) {
                        txt = FlatTopString;
                    }
                    else {
                        var DownOffText = TopDown;
                        var UpOffText = TopUp;
                        if( Math.Round( Offset1, 1 ) == -Math.Round( Offset3, 1 ) ) {
                            UpOffText = OffsetUp;
                            DownOffText = OffsetDown;
                        }

                        txt = ConvertToLabel( Math.Abs( Offset1 ), Conv, FractionDisplayType, RoundVal );
                        if( Offset1 > 0 ) {
                            txt = DownOffText + " " + txt;
                        }

                        if( Offset1 < 0 ) {
                            txt = UpOffText + " " + txt;
                        }

                        switch( Conv ) {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }
                    }

                    break;
                case "FRONT":
                case "BACK":
                    //check for EQ or different
                    if( Math.Round( Offset1, 1 ) == Math.Round( Offset3, 1 ) ) {
                        txt = EqualLeftRight;
                    }
                    else {
                        // The (R) suffix matches the first right-offset FRONT/BACK text.
                        txt = ConvertToLabel( Offset1, Conv, FractionDisplayType, RoundVal );
                        switch( Conv ) {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }

                        txt = txt + " OFFSET(R)";
                    }

                    break;
            }

            return txt;

        }
        /// <summary>
        /// Builds the left-offset text. Offset1 and yc are the two side offsets compared and shown
        /// by the views, and their source depends on the object type. For a Rect_YBranch or
        /// Rect_Cross they come straight from OffsetLeft1, for a Rect_Pants from the leg formula,
        /// and otherwise from OffsetRight1 and the width balance.
        /// </summary>
        private static string GetLabelText_OFFSETLEFT( DtObject thisDtObjectBase, string ViewString ) {

            // N/A is returned for any view name not listed in the switch.
            string txt = "N/A";
            //ofsWidth connection width maybe in width or diameter
            double parWidth = !double.IsNaN( thisDtObjectBase.Connections[1].Width ) ? thisDtObjectBase.Connections[1].Width : thisDtObjectBase.Connections[1].Diameter;
            //ofsWidth connection width maybe in width or diameter
            double pantsOutletWidth2 = !double.IsNaN( thisDtObjectBase.Connections[2].Width ) ? thisDtObjectBase.Connections[2].Width : thisDtObjectBase.Connections[2].Diameter;

            //get Offset1 number 1
            double Offset1 = 0;
            // CommonLeg stays 0 except in the pants branch.
            double CommonLeg = 0;
            //calculate third dimension - from center to connection 2
            double yos, yc;

            //Alright, one is just flat out different. it runs at the center line thing...
            if( thisDtObjectBase.ObjectType == ObjectType.Rect_YBranch || thisDtObjectBase.ObjectType == ObjectType.Rect_Cross ) {

                // For these two types no width balance is used; a NaN left offset counts as 0.
                yos = !double.IsNaN( thisDtObjectBase.Dims.OffsetLeft1 ) ? thisDtObjectBase.Dims.OffsetLeft1 : 0;
                // Offset1 and yc are always exact negatives here. For example, OffsetLeft1 2 gives
                // Offset1 -2 and yc 2, so EqualLeftRight appears only when the offset rounds to
                // 0.0, and the side views always take the plain OffsetUp/OffsetDown prefixes.
                Offset1 = -yos;
                yc = yos;
            }
            else if( thisDtObjectBase.ObjectType == ObjectType.Rect_Pants ) {
                //typical translation. Get common leg to calculate numbers

                CommonLeg = !double.IsNaN( thisDtObjectBase.Connections[3].Width ) ? thisDtObjectBase.Connections[3].Width : 0;


                // The second left offset only feeds the Offset1 formula below; it is not shown on
                // its own.
                double OffL = !double.IsNaN( thisDtObjectBase.Dims.OffsetLeft2 ) ? thisDtObjectBase.Dims.OffsetLeft2 : 0;
                yos = !double.IsNaN( thisDtObjectBase.Dims.OffsetLeft1 ) ? thisDtObjectBase.Dims.OffsetLeft1 : 0;

                // This is the same pants formula as in the right-offset methods, with yos standing
                // in for Offset3. For example, widths 30 and 10, common leg 12, OffL 3 and yos 2
                // give Offset1 3 and yc 2.
                Offset1 = (pantsOutletWidth2 + OffL + CommonLeg - parWidth + yos) * -1;
                yc = yos;


            }
            else {

                // Unlike the branches above, OffsetRight1 is taken as read here, with no
                // NaN-to-zero replacement, and a NaN passes into yc.
                Offset1 = thisDtObjectBase.Dims.OffsetRight1;
                // Worked example: parWidth 30, OffsetRight1 8 and outlet width 10 give yc = 30 - 8
                // - 10 = 12.
                yc = parWidth - Offset1 - pantsOutletWidth2;
            }

            var Conv = UserData.GetConversionType( "CurrConversionType", ConversionType.Imp_Imp );
            // RoundVal is the flat threshold for yc in the LEFT and RIGHT views.
            var RoundVal = UserData.GetDouble( "OffsetDispRounding", 0.5 );

            var FlatTopString = UserData.GetString( "FlatTopString", "FT" );
            var FlatBottom = UserData.GetString( "FlatBottomString", "FB" );
            var EqualLeftRight = UserData.GetString( "EqualLeftRightString", "EQ" );
            var TopUp = UserData.GetString( "TopUpString", "TU" );
            var TopDown = UserData.GetString( "TopDownString", "TD" );
            var BottomUp = UserData.GetString( "BottomUpString", "BU" );
            var BottomDown = UserData.GetString( "BottomDownString", "BD" );
            var OffsetUp = UserData.GetString( "OffsetUpString", "UP" );
            var OffsetDown = UserData.GetString( "OffsetDownString", "DN" );

            // Compared with the right-offset methods, the roles of the two values are swapped.
            // TOP, FRONT and BACK show yc, BOTTOM shows Offset1, and the side views test and
            // format yc.
            switch( ViewString ) {
                case "TOP":
                    //check for EQ or different
                    if( Math.Round( Offset1, 1 ) == Math.Round( yc, 1 ) ) {
                        txt = EqualLeftRight;
                    }
                    else {
                        // TOP shows the signed yc, so for a Y-branch with OffsetLeft1 2 the
                        // formatted 2 is followed by the inch mark and OFFSET.
                        txt = ConvertToLabel( yc, Conv, FractionDisplayType, RoundVal );
                        switch( Conv ) {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }

                        txt = txt + " OFFSET";

                    }
                    break;
                case "BOTTOM":
                    //check for EQ or different
                    if( Math.Round( Offset1, 1 ) == Math.Round( yc, 1 ) ) {
                        txt = EqualLeftRight;
                    }
                    else {
                        // BOTTOM formats Offset1; for a Y-branch or cross this is the negated left
                        // offset.
                        txt = ConvertToLabel( Offset1, Conv, FractionDisplayType, RoundVal );
                        switch( Conv ) {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }

                        txt = txt + " OFFSET";

                    }
                    break;
                case "LEFT":
                    // The LEFT view uses the top-side markers. A yc magnitude below RoundVal gives
                    // FlatTop, and a positive yc takes the down prefix.
                    if( Math.Abs( yc ) < RoundVal ) {
                        txt = FlatTopString;
                    }
                    else {
                        var DownOffText = TopDown;
                        var UpOffText = TopUp;
                        // For a Y-branch or cross this test always succeeds, because Offset1 is
                        // -yc; the plain up/down prefixes are used there.
                        if( Math.Round( Offset1, 1 ) == -Math.Round( yc, 1 ) ) {
                            UpOffText = OffsetUp;
                            DownOffText = OffsetDown;
                        }

                        // Only the magnitude of yc is formatted, and its sign only chooses the
                        // prefix.
                        txt = ConvertToLabel( Math.Abs( yc ), Conv, FractionDisplayType, RoundVal );
                        if( yc > 0 ) {
                            txt = DownOffText + " " + txt;
                        }

                        if( yc < 0 ) {
                            txt = UpOffText + " " + txt;
                        }

                        switch( Conv ) {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }
                    }
                    break;
                case "RIGHT":
                    // RIGHT uses the bottom-side markers with the opposite sign rule to LEFT: a
                    // positive yc takes the up prefix.
                    if( Math.Abs( yc ) < RoundVal ) {
                        txt = FlatBottom;
                    }
                    else {
                        var DownOffText = BottomDown;
                        var UpOffText = BottomUp;
                        if( Math.Round( Offset1, 1 ) == -Math.Round( yc, 1 ) ) {
                            UpOffText = OffsetUp;
                            DownOffText = OffsetDown;
                        }

                        // As in LEFT, the number is the magnitude of yc and the prefix carries the
                        // direction.
                        txt = ConvertToLabel( Math.Abs( yc ), Conv, FractionDisplayType, RoundVal );
                        if( yc > 0 ) {
                            txt = UpOffText + " " + txt;
                        }

                        if( yc < 0 ) {
                            txt = DownOffText + " " + txt;
                        }

                        switch( Conv ) {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }
                    }

                    break;
                case "FRONT":
                case "BACK":
                    //check for EQ or different
                    if( Math.Round( Offset1, 1 ) == Math.Round( yc, 1 ) ) {
                        txt = EqualLeftRight;
                    }
                    else {
                        // FRONT and BACK share the TOP text, and here there is no (R) or (B)
                        // suffix.
                        txt = ConvertToLabel( yc, Conv, FractionDisplayType, RoundVal );
                        switch( Conv ) {
                            case ConversionType.Imp_Imp:
                            case ConversionType.Met_ImpH:
                            case ConversionType.Met_ImpS:
                                txt = txt + "\"";
                                break;
                        }
                        txt = txt + " OFFSET";
                    }

                    break;
            }

            // The result is never null; unmatched views fall through to N/A.
            return txt;

        }
    }
}

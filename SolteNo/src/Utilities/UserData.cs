/*
 * Loads drawing-stored label and display settings into the active document's per-document user
 * data, and gives typed get and set access to those values. RefreshCurrentDocUserData opens the
 * drawing's named objects dictionary in one open-close transaction and reads up to three
 * sub-dictionaries. It turns their text, boolean, number and object-id entries into settings,
 * choosing values, defaults and rounding values along the way. Each result is stored through the
 * Set methods. Those methods and the matching Get methods all work on the same Hashtable from
 * AcUtilities.ActiveDoc.UserData under keys prefixed "GraEnab-". So a value is visible to readers
 * only after a refresh, or a direct Set, has run for the document that is active at the time.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using SolteNo.Enumerations;
using SolteNo.Labels;
using System.Collections;
using Autodesk.AutoCAD.Colors;

namespace SolteNo.Utilities
{
    /// <summary>
    /// Static helper with no fields of its own; all state lives in the active document's UserData
    /// Hashtable. A setting written with one Set method can be read back only by the Get method of
    /// the same boxed type, because every getter checks the type with "is" before casting.
    /// </summary>
    public class UserData
    {
        /// <summary>
        /// Rebuilds the stored settings from the drawing. It returns true unless an exception
        /// escapes inside the main try block. Settings stored before such a failure stay in
        /// UserData, and the transaction is still committed. When none of the three
        /// sub-dictionaries exists, nothing is written, any values from an earlier refresh remain,
        /// and the result is true.
        /// </summary>
        public static bool RefreshCurrentDocUserData()
        {
            // Starts as true and is cleared only by the outer catch, so missing entries, which
            // fall back to defaults, never count as failure.
            bool RetVal = true;
            // Every dictionary read, and the possible edit or creation of the sm-text3D text
            // style, goes through this single transaction. It is committed after the try/catch, so
            // it is committed on both paths.
            using (OpenCloseTransaction OCTrans = AcUtilities.StartNewOpenCloseTransaction)
            {
                try
                {
                    DBDictionary NOD;
                    string TempStr;

                    // Opened only for read. The code below reads from it and never adds, removes
                    // or changes any of its entries.
                    NOD = (DBDictionary)OCTrans.GetObject(AcUtilities.WorkingDB.NamedObjectsDictionaryId, OpenMode.ForRead);

                    // This whole block, which covers most of the settings, runs only when this
                    // sub-dictionary exists. Without it, the keys set here keep whatever values
                    // they already had in UserData, or stay absent so that getters return their
                    // callers' defaults.
                    if (NOD.Contains("dtdsLabelStandards"))
                    {
                        DBDictionary OldNOD = (DBDictionary)OCTrans.GetObject(NOD["dtdsLabelStandards"], OpenMode.ForRead);

                        // The entry is read as text with "0" given as the default argument, then
                        // parsed. The TryParse result is ignored. On failure TryParse writes 0.0
                        // into OffsetValue, so text that is not a number stores 0.0, the same as
                        // the default.
                        TempStr = LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "ELEVATIONOFFSET", "0");
                        double OffsetValue = 0.0;
                        double.TryParse(TempStr, out OffsetValue);
                        UserData.SetDouble("ELEVATIONOFFSET", OffsetValue);

                        // Stored exactly as read, with no case change or check against a list of
                        // allowed values.
                        UserData.SetString("DT-UI-STANDARD", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "DT-UI-STANDARD", "IMPERIAL"));
                        UserData.SetBoolean("USE-DUCTTEXTLAYER-FOR-AIRDISTTEXT", LabelUtilities.GetBooleanFromXrecord(OCTrans, OldNOD, "USE-DUCTTEXTLAYER-FOR-AIRDISTTEXT", false));
                        UserData.SetBoolean("ELEVATION-USEELEVLAYER", LabelUtilities.GetBooleanFromXrecord(OCTrans, OldNOD, "ELEVATION-USEELEVLAYER", false));
                        UserData.SetBoolean("ELEVATION-USEDIMLAYER", LabelUtilities.GetBooleanFromXrecord(OCTrans, OldNOD, "ELEVATION-USEDIMLAYER", false));
                        // This local copy mirrors what is stored under CurrConversionType. It is
                        // needed just below to pick the rounding branch without reading UserData
                        // back.
                        ConversionType conversionType = ConversionType.Imp_Imp;
                        // The text is upper-cased before matching, so "soft" and "SOFT" both give
                        // Imp_MetS. "IMPERIALSOFT" and "SOFT" share a case, as do "IMPERIALHARD"
                        // and "HARD", while the metric forms need their full names. For example,
                        // "MetricHard" gives Met_ImpH.
                        switch (LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "METRIC-CONVERSION-METHOD", "IMPERIAL").ToUpper())
                        {
                            case "IMPERIAL":
                                UserData.SetConversionType("CurrConversionType", ConversionType.Imp_Imp);
                                conversionType = ConversionType.Imp_Imp;
                                break;
                            case "IMPERIALSOFT":
                            case "SOFT":
                                UserData.SetConversionType("CurrConversionType", ConversionType.Imp_MetS);
                                conversionType = ConversionType.Imp_MetS;
                                break;
                            case "IMPERIALHARD":
                            case "HARD":
                                UserData.SetConversionType("CurrConversionType", ConversionType.Imp_MetH);
                                conversionType = ConversionType.Imp_MetH;
                                break;
                            case "METRIC":
                                UserData.SetConversionType("CurrConversionType", ConversionType.Met_Met);
                                conversionType = ConversionType.Met_Met;
                                break;
                            case "METRICSOFT":
                                UserData.SetConversionType("CurrConversionType", ConversionType.Met_ImpS);
                                conversionType = ConversionType.Met_ImpS;
                                break;
                            case "METRICHARD":
                                UserData.SetConversionType("CurrConversionType", ConversionType.Met_ImpH);
                                conversionType = ConversionType.Met_ImpH;
                                break;
                            // Any unrecognised or empty text falls back to Imp_Imp, the same
                            // result as the default "IMPERIAL".
                            default:
                                UserData.SetConversionType("CurrConversionType", ConversionType.Imp_Imp);
                                conversionType = ConversionType.Imp_Imp;
                                break;
                        }

                        // Both start at .5, but each branch below assigns them again, so these
                        // starting values are never what gets stored.
                        double TempDoubleVal = .5;
                        double TempDoubleVal2 = .5;
                        // Imp_Imp, Met_ImpS and Met_ImpH take the .5 branch. Imp_MetS, Imp_MetH
                        // and Met_Met take the 1.0 branch. For example, "SOFT" gives Imp_MetS and
                        // so a GenDispRounding of 1.0, while "METRICSOFT" gives Met_ImpS and 0.5.
                        if (conversionType == ConversionType.Imp_Imp || conversionType == ConversionType.Met_ImpS || conversionType == ConversionType.Met_ImpH)
                        {
                            TempDoubleVal = LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "ELEV-LENGTH-DISPLAY-ROUNDOFF", .5);
                            TempDoubleVal2 = LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "HOLEOPENING-LENGTH-DISPLAY-ROUNDOFF", .5);
                            // Only the elevation and opening rounding values come from the
                            // drawing. The general, size, offset, straight and radius values are
                            // fixed here, with SizeDispRounding at .25 rather than .5.
                            UserData.SetDouble("GenDispRounding", .5);
                            UserData.SetDouble("ElevDispRounding", TempDoubleVal);
                            UserData.SetDouble("OpeningDispRounding", TempDoubleVal2);
                            UserData.SetDouble("SizeDispRounding", .25);
                            UserData.SetDouble("OffsetDispRounding", .5);
                            UserData.SetDouble("StraightDispRounding", .5);
                            UserData.SetDouble("RadiusDispRounding", .5);
                        }
                        else
                        {
                            // Same keys as the other branch, but the default argument given for
                            // the two drawing entries, and every fixed value, is 1.0.
                            // SizeDispRounding is 1.0 here too.
                            TempDoubleVal = LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "ELEV-LENGTH-DISPLAY-ROUNDOFF", 1.0);
                            TempDoubleVal2 = LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "HOLEOPENING-LENGTH-DISPLAY-ROUNDOFF", 1.0);
                            UserData.SetDouble("GenDispRounding", 1.0);
                            UserData.SetDouble("ElevDispRounding", TempDoubleVal);
                            UserData.SetDouble("OpeningDispRounding", TempDoubleVal2);
                            UserData.SetDouble("SizeDispRounding", 1.0);
                            UserData.SetDouble("OffsetDispRounding", 1.0);
                            UserData.SetDouble("StraightDispRounding", 1.0);
                            UserData.SetDouble("RadiusDispRounding", 1.0);
                        }
                        // The default text is empty, so a missing entry gives Invalid. Only
                        // IMPERIAL, SOFT and HARD are recognised. Unlike the method above,
                        // "METRIC" or "IMPERIALSOFT" also end up as Invalid.
                        switch (LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "METRIC-ELEVATION-METHOD", "").ToUpper())
                        {
                            case "IMPERIAL":
                                UserData.SetConversionType("ElevConversionType", ConversionType.Imp_Imp);
                                break;
                            case "SOFT":
                                UserData.SetConversionType("ElevConversionType", ConversionType.Imp_MetS);
                                break;
                            case "HARD":
                                UserData.SetConversionType("ElevConversionType", ConversionType.Imp_MetH);
                                break;
                            default:
                                UserData.SetConversionType("ElevConversionType", ConversionType.Invalid);
                                break;
                        }
                        // These three rounding values are read whatever the conversion type is,
                        // with .5 given as the default argument in every case.
                        UserData.SetDouble("LenDispRndRect", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "RCT-LENGTH-DISPLAY-ROUNDOFF", .5));
                        UserData.SetDouble("LenDispRndRound", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "RND-LENGTH-DISPLAY-ROUNDOFF", .5));
                        UserData.SetDouble("LenDispRndSpiral", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "SPR-LENGTH-DISPLAY-ROUNDOFF", .5));
                        // Each adjustment is stored under a shorter key than its drawing entry,
                        // with characters such as "&" dropped: "LENGTH-DISPLAY-ADJUST-S&D" becomes
                        // "LenDispAdjustSD". The defaults given differ per entry, for example
                        // -.125 here and -.25 for TDC.
                        UserData.SetDouble("LenDispAdjustDM", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "LENGTH-DISPLAY-ADJUST-DM", -.125));
                        UserData.SetDouble("LenDispAdjustSD", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "LENGTH-DISPLAY-ADJUST-S&D", 0));
                        UserData.SetDouble("LenDispAdjustSS", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "LENGTH-DISPLAY-ADJUST-S&S", 0));
                        UserData.SetDouble("LenDispAdjustTDC", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "LENGTH-DISPLAY-ADJUST-TDC", -.25));
                        UserData.SetDouble("LenDispAdjustTDF", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "LENGTH-DISPLAY-ADJUST-TDF", 0));
                        UserData.SetDouble("LenDispAdjustWARD", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "LENGTH-DISPLAY-ADJUST-WARD", -.125));
                        UserData.SetDouble("LenDispAdjustBEADED", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "LENGTH-DISPLAY-ADJUST-BEADED", 0));
                        UserData.SetDouble("LenDispAdjustCRIMPED", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "LENGTH-DISPLAY-ADJUST-CRIMPED", 0));
                        UserData.SetDouble("LenDispAdjustCOMPANION", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "LENGTH-DISPLAY-ADJUST-COMPANION", 0));
                        UserData.SetDouble("LenDispAdjustVANSTONE", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "LENGTH-DISPLAY-ADJUST-VANSTONE", 0));
                        UserData.SetDouble("LenDispAdjustEZFLANGE", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "LENGTH-DISPLAY-ADJUST-EZFLANGE", 0));
                        UserData.SetDouble("LenDispAdjustACCUFLANGE", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "LENGTH-DISPLAY-ADJUST-ACCUFLANGE", 0));
                        UserData.SetDouble("LenDispAdjustQUICKFIT", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "LENGTH-DISPLAY-ADJUST-QUICKFIT", 0));

                        // Both default to true when the entry is absent from the drawing.
                        UserData.SetBoolean("LenDispInchesRound", LabelUtilities.GetBooleanFromXrecord(OCTrans, OldNOD, "ROUNDPIPELABELINCHES", true));
                        UserData.SetBoolean("LenDispInchesSpiral", LabelUtilities.GetBooleanFromXrecord(OCTrans, OldNOD, "SPIRALPIPELABELINCHES", true));

                        UserData.SetDouble("TextHeight48", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "DUCTTEXT-HEIGHT48", 4.0));
                        UserData.SetBoolean("AdjustConnForLiner", LabelUtilities.GetBooleanFromXrecord(OCTrans, OldNOD, "ADJUSTCONNFORLINER", false));

                        // The two prefixes get a trailing sign removed before storing. "B+"
                        // becomes "B" and "T-" becomes "T". Only one character is removed, so
                        // "B+-" becomes "B+". An empty string is left unchanged because EndsWith
                        // returns false.
                        string BotPrefix = LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "BOTTOMPREFIX-TEXT", "B");
                        string TopPrefix = LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "TOPPREFIX-TEXT", "T");
                        // "|" evaluates both EndsWith calls. That is harmless here because neither
                        // call has side effects.
                        if (BotPrefix.EndsWith("+") | BotPrefix.EndsWith("-"))
                        {
                            BotPrefix = BotPrefix.Remove(BotPrefix.Length - 1, 1);
                        }
                        if (TopPrefix.EndsWith("+") | TopPrefix.EndsWith("-"))
                        {
                            TopPrefix = TopPrefix.Remove(TopPrefix.Length - 1, 1);
                        }

                        UserData.SetString("ElevBottomPrefix", BotPrefix);
                        UserData.SetString("ElevTopPrefix", TopPrefix);
                        // The centre-line prefix is fixed here and is not read from the drawing.
                        UserData.SetString("ElevClPrefix", "CL");

                        // Stored verbatim, with "WD" given as the default argument.
                        UserData.SetString("AdTagOrder", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "AD-TAG-ORDER", "WD"));

                        // The following direction and alignment strings are copied as read, each
                        // with its two- or three-letter default. No trimming is done, unlike the
                        // top and bottom prefixes above.
                        UserData.SetString("FlatTopString", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "FLATTOP-TEXT", "FT"));
                        UserData.SetString("FlatBottomString", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "FLATBOTTOM-TEXT", "FB"));
                        UserData.SetString("EqualTopBottomString", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "TOPBOTTOMEQUAL-TEXT", "CL"));
                        UserData.SetString("EqualLeftRightString", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "LEFTRIGHTEQUAL-TEXT", "EQ"));
                        UserData.SetString("TopUpString", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "TOPUP-TEXT", "TU"));
                        UserData.SetString("TopDownString", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "TOPDOWN-TEXT", "TD"));
                        UserData.SetString("BottomUpString", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "BOTTOMUP-TEXT", "BU"));
                        UserData.SetString("BottomDownString", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "BOTTOMDOWN-TEXT", "BD"));
                        UserData.SetString("OffsetUpString", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "UP-TEXT", "UP"));
                        UserData.SetString("OffsetDownString", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "DOWN-TEXT", "DN"));

                        // The comparison ignores case and must match the whole string, so "t" and
                        // "T" give true, while "TRUE", "F" or empty text give false.
                        TempStr = LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "DUALELEV", "T");
                        UserData.SetBoolean("DUALELEV", (String.Compare(TempStr, "T", true) == 0));
                        UserData.SetString("SINGLEELEV-OPTION", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "SINGLEELEV-OPTION", "BOTTOM"));

                        // The default argument is an empty string, so a missing entry stores empty
                        // text, not an absent key.
                        UserData.SetString("AirDistTagInfo", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "AIRDIST_TAGLABELINFO", ""));
                        UserData.SetString("SmokeDetectorLabel", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "SMOKEDETECTORLABEL", "SD"));

                        UserData.SetString("ROVDLabel", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "ROVDLABEL", "ROVD"));

                        UserData.SetString("LABELS-SPIRAL-FITTINGLENGTH", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "LABELS-SPIRAL-FITTINGLENGTH", "BODY"));

                        // Both default to true when the entry is absent from the drawing.
                        UserData.SetBoolean("ShowElevationToMetal", LabelUtilities.GetBooleanFromXrecord(OCTrans, OldNOD, "ELEVATION_TOMETAL", true));
                        UserData.SetBoolean("ShowElevationToMetalFD", LabelUtilities.GetBooleanFromXrecord(OCTrans, OldNOD, "ELEVATION_TOMETALFD", true));

                        // Only a name equal to "EQUIPTAGHEX", ignoring case, selects EquipHex. Any
                        // other name, including an empty or missing one, gives NotApplicable.
                        if (LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "EQUIP-TAGHEX-BLOCKNAME", "").ToUpper() == "EQUIPTAGHEX")
                        {
                            UserData.SetNumberShape("EquipContainer", NumberShape.EquipHex);
                        }
                        else
                        {
                            UserData.SetNumberShape("EquipContainer", NumberShape.NotApplicable);
                        }
                        // Each container shape has its own default. Rectangular numbers fall back
                        // to Circle, and "SQUARE" and "RECTANGLE" share a case, so "rectangle"
                        // gives Square.
                        switch (LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "NUMBER-SHAPE-RECT", "CIRCLE").ToUpper())
                        {
                            case "SQUARE":
                            case "RECTANGLE":
                                UserData.SetNumberShape("RectContainer", NumberShape.Square);
                                break;
                            case "HEX":
                                UserData.SetNumberShape("RectContainer", NumberShape.Hex);
                                break;
                            case "BRACES":
                                UserData.SetNumberShape("RectContainer", NumberShape.Braces);
                                break;
                            default:
                                UserData.SetNumberShape("RectContainer", NumberShape.Circle);
                                break;
                        }
                        // Round numbers default to Square. "RECTANGLE" has no case here, but it
                        // reaches the default and so still gives Square.
                        switch (LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "NUMBER-SHAPE-ROUND", "SQUARE").ToUpper())
                        {
                            case "CIRCLE":
                                UserData.SetNumberShape("RoundContainer", NumberShape.Circle);
                                break;
                            case "BRACES":
                                UserData.SetNumberShape("RoundContainer", NumberShape.Braces);
                                break;
                            case "HEX":
                                UserData.SetNumberShape("RoundContainer", NumberShape.Hex);
                                break;
                            default:
                                UserData.SetNumberShape("RoundContainer", NumberShape.Square);
                                break;
                        }
                        // Spiral numbers default to Hex, so any text other than CIRCLE, BRACES,
                        // SQUARE or RECTANGLE gives Hex.
                        switch (LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "NUMBER-SHAPE-SPIRAL", "HEX").ToUpper())
                        {
                            case "CIRCLE":
                                UserData.SetNumberShape("SpiralContainer", NumberShape.Circle);
                                break;
                            case "BRACES":
                                UserData.SetNumberShape("SpiralContainer", NumberShape.Braces);
                                break;
                            case "SQUARE":
                            case "RECTANGLE":
                                UserData.SetNumberShape("SpiralContainer", NumberShape.Square);
                                break;
                            default:
                                UserData.SetNumberShape("SpiralContainer", NumberShape.Hex);
                                break;
                        }
                        // The bracket container is always Braces. It is not read from the drawing.
                        UserData.SetNumberShape("BracketContainer", NumberShape.Braces);
                        // "ROUNDED" and "CIRCLE" give the rounded elevation shape. Anything else,
                        // including the default "RECTANGULAR", gives the rectangle.
                        switch (LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "ELEVATION-SHAPE", "RECTANGULAR").ToUpper())
                        {
                            case "ROUNDED":
                            case "CIRCLE":
                                UserData.SetNumberShape("ElevationContainer", NumberShape.ElevationRounded);
                                break;
                            default:
                                UserData.SetNumberShape("ElevationContainer", NumberShape.ElevationRectangle);
                                break;
                        }

                        UserData.SetBoolean("SpiralRectAsSpiralContainer", LabelUtilities.GetBooleanFromXrecord(OCTrans, OldNOD, "EXTRACT-SQRD-WITH-SPIRAL", false));

                        // Starts at 10, the same as the default text below, which is used when the
                        // entry is absent.
                        int RColor;
                        RColor = 10;
                        TempStr = LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "VOIDDUCT-COLOR", "10");
                        // Numeric text goes through FromColorIndex and back out as ColorIndex. For
                        // example, "7" stores 7. Other text is looked up as a System.Drawing
                        // colour name and converted. An exception from either path is swallowed,
                        // and whatever RColor holds at that point is stored.
                        try
                        {
                            if (int.TryParse(TempStr, out RColor))
                            {
                                RColor = Color.FromColorIndex(ColorMethod.ByColor, (short)RColor).ColorIndex;
                            }
                            else
                            {
                                RColor = Color.FromColor(System.Drawing.Color.FromName(TempStr)).ColorIndex;
                            }
                        }
                        catch
                        {
                        }
                        // The colour value is stored as an int, so it must be read back with
                        // GetInt.
                        UserData.SetInt("VoidColorIndex", RColor);

                        //Read roudtype duct colors
                        bool noGroupFound = true;
                        // groupIndex numbers the groups of per-type void colour keys. Group 0 has no
                        // suffix, and later groups use "-1", "-2" and so on. For example,
                        // "RAVOID-COLOR", then "RAVOID-COLOR-1".
                        int groupIndex = 0;

                        // Reads numbered groups of per-air-system void colours: group 0 has no
                        // suffix, then "-1", "-2" and so on. The loop stops at the first group
                        // that yields no usable entry. So if groups 0 and 1 exist and group 2 does
                        // not, a group 3 is never read.
                        while (true)
                        {
                            // Reset for each group. It is cleared only when an entry is actually
                            // parsed and stored.
                            noGroupFound = true;
                            string airSystem = "SAMP";
                            string iStr = "";
                            if (groupIndex == 0)
                            {
                                iStr = "";
                            }
                            else
                            {
                                iStr = "-" + groupIndex.ToString();
                            }
                            // Six fixed air-system prefixes are tried in order. Each forms a key
                            // such as "OAVOID-COLOR-2" for group 2.
                            for (int i = 0; i <= 5; i++)
                            {
                                switch (i)
                                {
                                    case 0:
                                        airSystem = "SAMP";
                                        break;
                                    case 1:
                                        airSystem = "SALP";
                                        break;
                                    case 2:
                                        airSystem = "RA";
                                        break;
                                    case 3:
                                        airSystem = "OA";
                                        break;
                                    case 4:
                                        airSystem = "TA";
                                        break;
                                    case 5:
                                        airSystem = "EA";
                                        break;
                                }
                                // Checking Contains first means a missing key neither stores a
                                // value nor counts as finding the group.
                                if (OldNOD.Contains(airSystem + "VOID-COLOR" + iStr))
                                {
                                    string typeColorText = LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, airSystem + "VOID-COLOR" + iStr, "red");
                                    // The value must take the form "name:colour". For example,
                                    // "DUCTA:3" stores 3 under "DUCTA-VoidColorIndex". Text
                                    // without a colon is skipped and does not keep the loop going.
                                    // With more than one colon, only the first two parts are used,
                                    // so "A:3:x" uses "3".
                                    if (typeColorText.Contains(":"))
                                    {
                                        string[] typeColorParts = typeColorText.Split(new Char[] { ':' });
                                        if (typeColorParts.Length > 1)
                                        {
                                            string typeKey = typeColorParts[0];
                                            // The colour part is converted the same way as
                                            // VOIDDUCT-COLOR above. If it throws, RColor keeps the
                                            // value it held at that point, and SetInt below still
                                            // runs with it.
                                            try
                                            {
                                                if (int.TryParse(typeColorParts[1], out RColor))
                                                {
                                                    RColor = Color.FromColorIndex(ColorMethod.ByColor, (short)RColor).ColorIndex;
                                                }
                                                else
                                                {
                                                    RColor = Color.FromColor(System.Drawing.Color.FromName(typeColorParts[1])).ColorIndex;
                                                }
                                            }
                                            catch
                                            {
                                            }
                                            // When several entries name the same type key, the one
                                            // read last wins. Later groups, and later air systems
                                            // within a group, overwrite earlier ones.
                                            UserData.SetInt(typeKey + "-VoidColorIndex", RColor);
                                            noGroupFound = false;
                                        }
                                    }
                                }
                            }
                            // No usable entry was found in this group, so the search ends. The
                            // group counter advances only while groups keep producing entries.
                            if (noGroupFound)
                            {
                                break;
                            }
                            groupIndex += 1;
                        }

                        // The default argument is an empty string, so a missing entry stores empty
                        // text.
                        UserData.SetString("OptionalSpiralConnSuffix", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "OVERRIDE-SPIRAL-LABEL-SUFFIX", ""));

                        // Stored under this exact key spelling, so readers must use the same
                        // spelling to find it. The default argument given is 4.0.
                        UserData.SetDouble("SystemOnlyTextHeigthOverride", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "LABEL-SHOWSYSTEM-TEXTHEIGHT", 4.0));
                        UserData.SetBoolean("SystemOnlyOverride", LabelUtilities.GetBooleanFromXrecord(OCTrans, OldNOD, "LABEL-SHOWSYSTEM-SYSTEMONLY", false));

                        // -1 marks "no override". Exactly the text "-1" skips parsing and stores
                        // -1.
                        RColor = -1;
                        TempStr = LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "LABEL-SHOWSYSTEM-TEXTCOLOR", "-1");
                        // Any other text is converted like the void colour: as an index if it is
                        // numeric, otherwise as a colour name.
                        if (string.Compare(TempStr, "-1", false) != 0)
                        {
                            try
                            {
                                if (int.TryParse(TempStr, out RColor))
                                {
                                    Color overrideColor = Color.FromColorIndex(ColorMethod.ByColor, (short)RColor);
                                    UserData.SetInt("SystemOnlyTextColorOverride", overrideColor.ColorIndex);
                                }
                                else
                                {
                                    Color overrideColor = Color.FromColor(System.Drawing.Color.FromName(TempStr));
                                    UserData.SetInt("SystemOnlyTextColorOverride", overrideColor.ColorIndex);
                                }

                            }
                            catch
                            {
                                // A failed conversion also stores -1, so readers see the same "no
                                // override" marker as for the "-1" text.
                                UserData.SetInt("SystemOnlyTextColorOverride", -1);
                            }
                        }
                        else
                        {
                            UserData.SetInt("SystemOnlyTextColorOverride", -1);
                        }
                        // The four collar values are read independently, each with 2.0 given as
                        // the default argument.
                        UserData.SetDouble("SpiralCollar_SWRD", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "SW-RD-COLLAR", 2.0));
                        UserData.SetDouble("SpiralCollar_SWOV", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "SW-OV-COLLAR", 2.0));
                        UserData.SetDouble("SpiralCollar_DWRD", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "DW-RD-COLLAR", 2.0));
                        UserData.SetDouble("SpiralCollar_DWOV", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "DW-OV-COLLAR", 2.0));

                        // Both conversion rounding values are fixed here and are not read from the
                        // drawing.
                        UserData.SetDouble("ImpToMetDispRounding", 10.0);
                        UserData.SetDouble("MetToImpDispRounding", 0.25);

                        // FontName keeps the case in which it was read, because it is reused below
                        // to build the text style's file name. Only the switch compares it
                        // upper-cased.
                        string FontName = LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "DUCTFONT", "SIMPFRAC");
                        switch (FontName.ToUpper())
                        {
                            case "SIMPFRAC":
                                // "SIMPFRAC" and "ARCHSTYL" map to their own font types. Any other
                                // font name, including an empty one, stores Other.
                                UserData.SetFontType("CurrEnablerFont", FontHelper.FontType.SimpFrac);
                                break;
                            case "ARCHSTYL":
                                UserData.SetFontType("CurrEnablerFont", FontHelper.FontType.ArchStyle);
                                break;
                            default:
                                UserData.SetFontType("CurrEnablerFont", FontHelper.FontType.Other);
                                break;
                        }

                        //Read User Layers
                        foreach (object enumVal in Enum.GetValues(typeof(LayerType)))
                        {
                            string LayType = enumVal.ToString().ToUpper();
                            // Absent entries store ObjectId.Null, so readers must test for Null
                            // rather than for a missing key.
                            UserData.SetObjectId(LayType + "-LAYER", LabelUtilities.GetObjectIdFromXrecord(OCTrans, OldNOD, LayType + "-LAYER", ObjectId.Null));
                        }

                        // The text style table is read through the same transaction as the
                        // dictionaries. It is opened for write only where an edit or a new record
                        // needs it.
                        TextStyleTable TextTable = (TextStyleTable)OCTrans.GetObject(AcUtilities.WorkingDB.TextStyleTableId, OpenMode.ForRead);

                        if (TextTable.Has("sm-text3D"))
                        {
                            // The id is stored before the record is adjusted, so it is recorded
                            // even if the adjustments below fail.
                            UserData.SetObjectId("TextStyleID", TextTable["sm-text3D"]);
                            TextStyleTableRecord Record = (TextStyleTableRecord)OCTrans.GetObject(TextTable["sm-text3D"], OpenMode.ForRead);
                            // An exact comparison. Any width factor other than 0.75 is reset to
                            // 0.75.
                            if (Record.XScale != 0.75)
                            {
                                try
                                {
                                    // The record was opened for read, so it is upgraded to write
                                    // for the change and downgraded afterwards. An exception is
                                    // swallowed and leaves the style as it was.
                                    Record.UpgradeOpen();
                                    Record.XScale = 0.75;
                                    Record.DowngradeOpen();
                                }
                                catch
                                {
                                }
                            }
                            // The stored file name is upper-cased and compared with FontName plus
                            // ".SHX". With the default font this is "SIMPFRAC.SHX". On a mismatch
                            // the file name is rewritten as FontName plus ".shx".
                            if (Record.FileName.ToUpper() != FontName + ".SHX")
                            {
                                try
                                {
                                    Record.UpgradeOpen();
                                    Record.FileName = FontName + ".shx";
                                    Record.DowngradeOpen();
                                }
                                catch
                                {
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                // Builds a new annotative style with a 0.75 width factor, a text
                                // height of 4.0 and the file name from FontName.
                                TextStyleTableRecord NewRecord = new TextStyleTableRecord();
                                NewRecord.Name = "sm-text3D";
                                NewRecord.FileName = FontName + ".shx";
                                Autodesk.AutoCAD.GraphicsInterface.FontDescriptor NewFont = new Autodesk.AutoCAD.GraphicsInterface.FontDescriptor("", false, false, 1, 0);
                                NewRecord.Font = NewFont;
                                NewRecord.XScale = 0.75;
                                NewRecord.TextSize = 4.0;
                                NewRecord.Annotative = AnnotativeStates.True;
                                // The table must be opened for write before Add.
                                // AddNewlyCreatedDBObject then hands the new record to the
                                // transaction, so the Commit at the end keeps it in the drawing.
                                TextTable.UpgradeOpen();
                                TextTable.Add(NewRecord);
                                OCTrans.AddNewlyCreatedDBObject(NewRecord, true);
                                // The record has an ObjectId once it has been added to the table,
                                // so the id can be stored here. If any step above throws, no
                                // TextStyleID is stored on this path.
                                UserData.SetObjectId("TextStyleID", NewRecord.ObjectId);
                            }
                            catch
                            {
                            }
                        }

                        // Defaults to true when the entry is absent.
                        UserData.SetBoolean("DISPLAY-M-ON-MOTORS", LabelUtilities.GetBooleanFromXrecord(OCTrans, OldNOD, "DISPLAY-M-ON-MOTORS", true));

                        // The default argument given is 2.5.
                        UserData.SetDouble("VANE-SPACING", LabelUtilities.GetDoubleFromXrecord(OCTrans, OldNOD, "VANE-SPACING", 2.5));

                        // Each elbow combination has its own vane-type entry, stored under its
                        // drawing name. The defaults given alternate between "SQVANES" and
                        // "FLOWVANES" per combination.
                        UserData.SetString("RCTELBOWSQTSQH-VANE-TYPE", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "RCTELBOWSQTSQH-VANE-TYPE", "SQVANES"));
                        UserData.SetString("RCTELBOWRADTRADH-VANE-TYPE", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "RCTELBOWRADTRADH-VANE-TYPE", "FLOWVANES"));
                        UserData.SetString("RCTELBOWSQTRADH-VANE-TYPE", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "RCTELBOWSQTRADH-VANE-TYPE", "SQVANES"));
                        UserData.SetString("RCTELBOWRADTSQH-VANE-TYPE", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "RCTELBOWRADTSQH-VANE-TYPE", "FLOWVANES"));
                        UserData.SetString("RCTELBOWATAH-VANE-TYPE", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "RCTELBOWATAH-VANE-TYPE", "SQVANES"));
                        UserData.SetString("RCTELBOWSQTAH-VANE-TYPE", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "RCTELBOWSQTAH-VANE-TYPE", "SQVANES"));
                        UserData.SetString("RCTELBOWATSQH-VANE-TYPE", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "RCTELBOWATSQH-VANE-TYPE", "SQVANES"));
                        UserData.SetString("RCTELBOWRADTAH-VANE-TYPE", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "RCTELBOWRADTAH-VANE-TYPE", "FLOWVANES"));
                        UserData.SetString("RCTELBOWATRADH-VANE-TYPE", LabelUtilities.GetStringFromXrecord(OCTrans, OldNOD, "RCTELBOWATRADH-VANE-TYPE", "SQVANES"));

                        // Read separately from the LayerType loop above, with ObjectId.Null given
                        // as the default argument.
                        UserData.SetObjectId("MEP_PIPE_LABELS-LAYER", LabelUtilities.GetObjectIdFromXrecord(OCTrans, OldNOD, "MEP_PIPE_LABELS-LAYER", ObjectId.Null));

                        // Releases the sub-dictionary object now that every entry has been read
                        // from it.
                        OldNOD.Dispose();
                    }

                    // Read independently of the block above, so these suffixes are refreshed even
                    // when the first sub-dictionary is missing.
                    if (NOD.Contains("SolteNoNOD"))
                    {
                        DBDictionary GENOD = (DBDictionary)OCTrans.GetObject(NOD["SolteNoNOD"], OpenMode.ForRead);

                        // The slab and wall suffixes are both read from the same entry,
                        // "Label-Suffix-OpeningTag", so a refresh gives them the same text.
                        UserData.SetString("SlabOpeningTagSuffix", LabelUtilities.GetStringFromXrecord(OCTrans, GENOD, "Label-Suffix-OpeningTag", "OPNG."));
                        UserData.SetString("WallOpeningTagSuffix", LabelUtilities.GetStringFromXrecord(OCTrans, GENOD, "Label-Suffix-OpeningTag", "OPNG."));
                        UserData.SetString("OpeningLengthSuffix", LabelUtilities.GetStringFromXrecord(OCTrans, GENOD, "Label-Suffix-Length", "LG."));
                    }
                    // Pipe label settings come from their own sub-dictionary, which is also read
                    // independently of the other two.
                    if (NOD.Contains("PipeMenuNODEntries"))
                    {
                        DBDictionary PipeNOD = (DBDictionary)OCTrans.GetObject(NOD["PipeMenuNODEntries"], OpenMode.ForRead);

                        // On failure TryParse writes 0 into Value, so the fallback 4.0 is assigned
                        // again. Without this, text that is not a number would store 0.
                        double Value = 4.0;
                        if (!double.TryParse(LabelUtilities.GetStringFromXrecord(OCTrans, PipeNOD, "PIPE-LABEL-TEXT-HEIGHT", @"4.0"), out Value))
                        {
                            Value = 4.0;
                        }
                        UserData.SetDouble("PIPE-LABEL-TEXT-HEIGHT", Value);

                        // The same reset pattern as for the text height, with 1.25 as the
                        // fallback.
                        Value = 1.25;
                        if (!double.TryParse(LabelUtilities.GetStringFromXrecord(OCTrans, PipeNOD, "PIPE-LABEL-MASK-SCALE", @"1.25"), out Value))
                        {
                            Value = 1.25;
                        }
                        UserData.SetDouble("PipeTextMaskingScale", Value);

                        // The elevation prefixes are stored verbatim, including any leading spaces
                        // in the text.
                        UserData.SetString("PipeTopElevationPrefix", LabelUtilities.GetStringFromXrecord(OCTrans, PipeNOD, "PIPE-TOP-ELEV-PREFIX", @"T.O.P."));
                        UserData.SetString("PipeCLElevationPrefix", LabelUtilities.GetStringFromXrecord(OCTrans, PipeNOD, "PIPE-CL-ELEV-PREFIX", " h EL."));
                        UserData.SetString("PipeBottomElevationPrefix", LabelUtilities.GetStringFromXrecord(OCTrans, PipeNOD, "PIPE-BOTTOM-ELEV-PREFIX", @"B.O.P."));
                        UserData.SetString("PipeTopInsulElevationPrefix", LabelUtilities.GetStringFromXrecord(OCTrans, PipeNOD, "PIPE-TOP-INSUL-ELEV-PREFIX", @"T.O.I."));
                        UserData.SetString("PipeBottomInsulElevationPrefix", LabelUtilities.GetStringFromXrecord(OCTrans, PipeNOD, "PIPE-BOTTOM-INSUL-ELEV-PREFIX", "T.O.T."));
                    }

                    //Close the Named Object Dictionary
                    NOD.Dispose();
                }
                catch
                {
                    // Any exception in the refresh lands here. The remaining settings are skipped,
                    // and those already stored keep their new values.
                    RetVal = false;
                }

                // Placed after the catch so that it runs on both success and failure, which keeps
                // any text style edit or creation made before a failure.
                OCTrans.Commit();
            }

            return RetVal;
        }

        /// <summary>
        /// Stores a bool under "GraEnab-" plus the name. It returns true when it adds the key or
        /// changes the stored value, and false when an equal bool is already stored or an exception
        /// occurs. Callers can use the result to tell whether anything changed.
        /// </summary>
        public static bool SetBoolean(string VariableName, bool Value)
        {
            bool RetVal = false;
            try
            {
                // Taken from the active document at call time, so the value lands in whichever
                // document is active then.
                Hashtable OverRideList = AcUtilities.ActiveDoc.UserData;
                if (OverRideList.ContainsKey("GraEnab-" + VariableName))
                {
                    // A value of another type under the same key, such as an int, is overwritten
                    // by the bool. This counts as a change and returns true.
                    if (OverRideList["GraEnab-" + VariableName] is bool)
                    {
                        if (Value == (bool)OverRideList["GraEnab-" + VariableName])
                        {
                            // An equal value is not rewritten. The false result means "no change",
                            // which is the same answer as an exception gives.
                            RetVal = false;
                        }
                        else
                        {
                            OverRideList["GraEnab-" + VariableName] = Value;
                            RetVal = true;
                        }
                    }
                    else
                    {
                        OverRideList["GraEnab-" + VariableName] = Value;
                        RetVal = true;
                    }
                }
                else
                {
                    // New keys are added rather than assigned through the indexer. Either works
                    // here, because ContainsKey has just shown that the key is absent.
                    OverRideList.Add("GraEnab-" + VariableName, Value);
                    RetVal = true;
                }
            }
            catch
            {
                // An exception, for example when there is no active document or its Hashtable is
                // null, is swallowed and reported as false.
                RetVal = false;
            }
            return RetVal;
        }

        /// <summary>
        /// Follows the same pattern as SetBoolean. The == on two strings compares their text. A
        /// stored null fails the "is string" test, so setting any value over a stored null
        /// overwrites it and returns true.
        /// </summary>
        public static bool SetString(string VariableName, string Value)
        {
            bool RetVal = false;
            try
            {
                Hashtable OverRideList = AcUtilities.ActiveDoc.UserData;
                if (OverRideList.ContainsKey("GraEnab-" + VariableName))
                {
                    if (OverRideList["GraEnab-" + VariableName] is string)
                    {
                        if (Value == (string)OverRideList["GraEnab-" + VariableName])
                        {
                            RetVal = false;
                        }
                        else
                        {
                            OverRideList["GraEnab-" + VariableName] = Value;
                            RetVal = true;
                        }
                    }
                    else
                    {
                        OverRideList["GraEnab-" + VariableName] = Value;
                        RetVal = true;
                    }
                }
                else
                {
                    OverRideList.Add("GraEnab-" + VariableName, Value);
                    RetVal = true;
                }
            }
            catch
            {
                RetVal = false;
            }
            return RetVal;
        }

        /// <summary>
        /// Follows the same pattern as SetBoolean, with an exact == comparison. Setting NaN over a
        /// stored NaN counts as a change and returns true, because NaN never equals itself.
        /// </summary>
        public static bool SetDouble(string VariableName, double Value)
        {
            bool RetVal = false;
            try
            {
                Hashtable OverRideList = AcUtilities.ActiveDoc.UserData;
                if (OverRideList.ContainsKey("GraEnab-" + VariableName))
                {
                    if (OverRideList["GraEnab-" + VariableName] is double)
                    {
                        if (Value == (double)OverRideList["GraEnab-" + VariableName])
                        {
                            RetVal = false;
                        }
                        else
                        {
                            OverRideList["GraEnab-" + VariableName] = Value;
                            RetVal = true;
                        }
                    }
                    else
                    {
                        OverRideList["GraEnab-" + VariableName] = Value;
                        RetVal = true;
                    }
                }
                else
                {
                    OverRideList.Add("GraEnab-" + VariableName, Value);
                    RetVal = true;
                }
            }
            catch
            {
                RetVal = false;
            }
            return RetVal;
        }

        /// <summary>
        /// Follows the same pattern as SetBoolean, for int. A colour index stored here can be read
        /// only with GetInt, not with GetDouble.
        /// </summary>
        public static bool SetInt(string VariableName, int Value)
        {
            bool RetVal = false;
            try
            {
                Hashtable OverRideList = AcUtilities.ActiveDoc.UserData;
                if (OverRideList.ContainsKey("GraEnab-" + VariableName))
                {
                    if (OverRideList["GraEnab-" + VariableName] is int)
                    {
                        if (Value == (int)OverRideList["GraEnab-" + VariableName])
                        {
                            RetVal = false;
                        }
                        else
                        {
                            OverRideList["GraEnab-" + VariableName] = Value;
                            RetVal = true;
                        }
                    }
                    else
                    {
                        OverRideList["GraEnab-" + VariableName] = Value;
                        RetVal = true;
                    }
                }
                else
                {
                    OverRideList.Add("GraEnab-" + VariableName, Value);
                    RetVal = true;
                }
            }
            catch
            {
                RetVal = false;
            }
            return RetVal;
        }

        /// <summary>
        /// Unlike the other setters, this one does no type or equality check. It overwrites every
        /// time and returns true unless an exception occurs, so its result never signals
        /// "unchanged".
        /// </summary>
        public static bool SetObjectId(string VariableName, ObjectId Value)
        {
            bool RetVal = false;
            try
            {
                Hashtable OverRideList = AcUtilities.ActiveDoc.UserData;
                if (OverRideList.ContainsKey("GraEnab-" + VariableName))
                {
                    OverRideList["GraEnab-" + VariableName] = Value;
                    RetVal = true;
                }
                else
                {
                    OverRideList.Add("GraEnab-" + VariableName, Value);
                    RetVal = true;
                }
            }
            catch
            {
                RetVal = false;
            }
            return RetVal;
        }

        /// <summary>
        /// Follows the same add, overwrite and compare pattern as SetBoolean, for FractionType
        /// values.
        /// </summary>
        public static bool SetFractionType(string VariableName, FractionType Value)
        {
            bool RetVal = false;
            try
            {
                Hashtable OverRideList = AcUtilities.ActiveDoc.UserData;
                if (OverRideList.ContainsKey("GraEnab-" + VariableName))
                {
                    if (OverRideList["GraEnab-" + VariableName] is FractionType)
                    {
                        if (Value == (FractionType)OverRideList["GraEnab-" + VariableName])
                        {
                            RetVal = false;
                        }
                        else
                        {
                            OverRideList["GraEnab-" + VariableName] = Value;
                            RetVal = true;
                        }
                    }
                    else
                    {
                        OverRideList["GraEnab-" + VariableName] = Value;
                        RetVal = true;
                    }
                }
                else
                {
                    OverRideList.Add("GraEnab-" + VariableName, Value);
                    RetVal = true;
                }
            }
            catch
            {
                RetVal = false;
            }
            return RetVal;
        }

        /// <summary>
        /// Follows the same pattern as SetBoolean, for font types such as the CurrEnablerFont
        /// setting written during a refresh.
        /// </summary>
        public static bool SetFontType(string VariableName, FontHelper.FontType Value)
        {
            bool RetVal = false;
            try
            {
                Hashtable OverRideList = AcUtilities.ActiveDoc.UserData;
                if (OverRideList.ContainsKey("GraEnab-" + VariableName))
                {
                    if (OverRideList["GraEnab-" + VariableName] is FontHelper.FontType)
                    {
                        if (Value == (FontHelper.FontType)OverRideList["GraEnab-" + VariableName])
                        {
                            RetVal = false;
                        }
                        else
                        {
                            OverRideList["GraEnab-" + VariableName] = Value;
                            RetVal = true;
                        }
                    }
                    else
                    {
                        OverRideList["GraEnab-" + VariableName] = Value;
                        RetVal = true;
                    }
                }
                else
                {
                    OverRideList.Add("GraEnab-" + VariableName, Value);
                    RetVal = true;
                }
            }
            catch
            {
                RetVal = false;
            }
            return RetVal;
        }

        /// <summary>
        /// Follows the same pattern as SetBoolean, for conversion types. The refresh writes
        /// CurrConversionType and ElevConversionType through it.
        /// </summary>
        public static bool SetConversionType(string VariableName, ConversionType Value)
        {
            bool RetVal = false;
            try
            {
                Hashtable OverRideList = AcUtilities.ActiveDoc.UserData;
                if (OverRideList.ContainsKey("GraEnab-" + VariableName))
                {
                    if (OverRideList["GraEnab-" + VariableName] is ConversionType)
                    {
                        if (Value == (ConversionType)OverRideList["GraEnab-" + VariableName])
                        {
                            RetVal = false;
                        }
                        else
                        {
                            OverRideList["GraEnab-" + VariableName] = Value;
                            RetVal = true;
                        }
                    }
                    else
                    {
                        OverRideList["GraEnab-" + VariableName] = Value;
                        RetVal = true;
                    }
                }
                else
                {
                    OverRideList.Add("GraEnab-" + VariableName, Value);
                    RetVal = true;
                }
            }
            catch
            {
                RetVal = false;
            }
            return RetVal;
        }

        /// <summary>
        /// Follows the same pattern as SetBoolean, for number shapes such as the container settings
        /// written during a refresh.
        /// </summary>
        public static bool SetNumberShape(string VariableName, NumberShape Value)
        {
            bool RetVal = false;
            try
            {
                Hashtable OverRideList = AcUtilities.ActiveDoc.UserData;
                if (OverRideList.ContainsKey("GraEnab-" + VariableName))
                {
                    if (OverRideList["GraEnab-" + VariableName] is NumberShape)
                    {
                        if (Value == (NumberShape)OverRideList["GraEnab-" + VariableName])
                        {
                            RetVal = false;
                        }
                        else
                        {
                            OverRideList["GraEnab-" + VariableName] = Value;
                            RetVal = true;
                        }
                    }
                    else
                    {
                        OverRideList["GraEnab-" + VariableName] = Value;
                        RetVal = true;
                    }
                }
                else
                {
                    OverRideList.Add("GraEnab-" + VariableName, Value);
                    RetVal = true;
                }
            }
            catch
            {
                RetVal = false;
            }
            return RetVal;
        }

        /// <summary>
        /// Returns the stored bool, or DefaultValue when the Hashtable is null, the key is missing,
        /// the stored value is not a bool, or an exception occurs. For example, a key that was last
        /// set with SetString("X", "true") still gives DefaultValue here.
        /// </summary>
        public static bool GetBoolean(string VariableName, bool DefaultValue)
        {
            bool TempBool = DefaultValue;
            try
            {
                Hashtable OverRideList = AcUtilities.ActiveDoc.UserData;
                // The getters check for a null Hashtable explicitly. The setters do not, and rely
                // on their catch block instead.
                if (OverRideList == null)
                {
                    return TempBool;
                }
                if (OverRideList.ContainsKey("GraEnab-" + VariableName))
                {
                    if (OverRideList["GraEnab-" + VariableName] is bool)
                    {
                        TempBool = (bool)OverRideList["GraEnab-" + VariableName];
                    }
                    else
                    {
                        TempBool = DefaultValue;
                    }
                }
                else
                {
                    TempBool = DefaultValue;
                }
            }
            catch
            {
                TempBool = DefaultValue;
            }
            return TempBool;
        }

        /// <summary>
        /// Returns the stored string, or DefaultValue in the same cases as GetBoolean. A stored
        /// null is not a string for "is", so it also gives DefaultValue rather than null.
        /// </summary>
        public static string GetString(string VariableName, string DefaultValue)
        {
            string result = DefaultValue;
            try
            {
                Hashtable OverRideList = AcUtilities.ActiveDoc.UserData;
                if (OverRideList == null)
                {
                    return result;
                }
                if (OverRideList.ContainsKey("GraEnab-" + VariableName))
                {
                    if (OverRideList["GraEnab-" + VariableName] is string)
                    {
                        result = (string)OverRideList["GraEnab-" + VariableName];
                    }
                    else
                    {
                        result = DefaultValue;
                    }
                }
                else
                {
                    result = DefaultValue;
                }
            }
            catch
            {
                result = DefaultValue;
            }
            return result;
        }

        /// <summary>
        /// The stored value must be a boxed double. A key set with SetInt("K", 4) gives
        /// DefaultValue here, not 4.0, because the boxed int fails the "is double" test.
        /// </summary>
        public static double GetDouble(string VariableName, double DefaultValue)
        {
            double result = DefaultValue;
            try
            {
                Hashtable OverRideList = AcUtilities.ActiveDoc.UserData;
                if (OverRideList == null)
                {
                    return result;
                }
                if (OverRideList.ContainsKey("GraEnab-" + VariableName))
                {
                    if (OverRideList["GraEnab-" + VariableName] is double)
                    {
                        result = (double)OverRideList["GraEnab-" + VariableName];
                    }
                    else
                    {
                        result = DefaultValue;
                    }
                }
                else
                {
                    result = DefaultValue;
                }
            }
            catch
            {
                result = DefaultValue;
            }
            return result;
        }
        /// <summary>
        /// The stored value must be a boxed int, as written by SetInt. Colour indexes such as
        /// VoidColorIndex are read back this way.
        /// </summary>
        public static int GetInt(string VariableName, int DefaultValue)
        {
            int result = DefaultValue;
            try
            {
                Hashtable OverRideList = AcUtilities.ActiveDoc.UserData;
                if (OverRideList == null)
                {
                    return result;
                }
                if (OverRideList.ContainsKey("GraEnab-" + VariableName))
                {
                    if (OverRideList["GraEnab-" + VariableName] is int)
                    {
                        result = (int)OverRideList["GraEnab-" + VariableName];
                    }
                    else
                    {
                        result = DefaultValue;
                    }
                }
                else
                {
                    result = DefaultValue;
                }
            }
            catch
            {
                result = DefaultValue;
            }
            return result;
        }

        /// <summary>
        /// Returns the stored id, or DefaultValue if the key is missing or holds another type. A
        /// stored ObjectId.Null is returned as it is, not replaced by DefaultValue.
        /// </summary>
        public static ObjectId GetObjectId(string VariableName, ObjectId DefaultValue)
        {
            ObjectId result = DefaultValue;
            try
            {
                Hashtable OverRideList = AcUtilities.ActiveDoc.UserData;
                if (OverRideList == null)
                {
                    return result;
                }
                if (OverRideList.ContainsKey("GraEnab-" + VariableName))
                {
                    if (OverRideList["GraEnab-" + VariableName] is ObjectId)
                    {
                        result = (ObjectId)OverRideList["GraEnab-" + VariableName];
                    }
                    else
                    {
                        result = DefaultValue;
                    }
                }
                else
                {
                    result = DefaultValue;
                }
            }
            catch
            {
                result = DefaultValue;
            }
            return result;
        }

        /// <summary>
        /// Follows the same lookup and fallback rules as GetBoolean, for FractionType values.
        /// </summary>
        public static FractionType GetFractionType(string VariableName, FractionType DefaultValue)
        {
            FractionType result = DefaultValue;
            try
            {
                Hashtable OverRideList = AcUtilities.ActiveDoc.UserData;
                if (OverRideList == null)
                {
                    return result;
                }
                if (OverRideList.ContainsKey("GraEnab-" + VariableName))
                {
                    if (OverRideList["GraEnab-" + VariableName] is FractionType)
                    {
                        result = (FractionType)OverRideList["GraEnab-" + VariableName];
                    }
                    else
                    {
                        result = DefaultValue;
                    }
                }
                else
                {
                    result = DefaultValue;
                }
            }
            catch
            {
                result = DefaultValue;
            }
            return result;
        }

        /// <summary>
        /// Follows the same lookup and fallback rules as GetBoolean, for font types.
        /// </summary>
        public static FontHelper.FontType GetFontType(string VariableName, FontHelper.FontType DefaultValue)
        {
            FontHelper.FontType result = DefaultValue;
            try
            {
                Hashtable OverRideList = AcUtilities.ActiveDoc.UserData;
                if (OverRideList == null)
                {
                    return result;
                }
                if (OverRideList.ContainsKey("GraEnab-" + VariableName))
                {
                    if (OverRideList["GraEnab-" + VariableName] is FontHelper.FontType)
                    {
                        result = (FontHelper.FontType)OverRideList["GraEnab-" + VariableName];
                    }
                    else
                    {
                        result = DefaultValue;
                    }
                }
                else
                {
                    result = DefaultValue;
                }
            }
            catch
            {
                result = DefaultValue;
            }
            return result;
        }

        /// <summary>
        /// Follows the same lookup and fallback rules as GetBoolean. After a refresh,
        /// ElevConversionType may legitimately hold Invalid, which is returned as it is.
        /// </summary>
        public static ConversionType GetConversionType(string VariableName, ConversionType DefaultValue)
        {
            ConversionType result = DefaultValue;
            try
            {
                Hashtable OverRideList = AcUtilities.ActiveDoc.UserData;
                if (OverRideList == null)
                {
                    return result;
                }
                if (OverRideList.ContainsKey("GraEnab-" + VariableName))
                {
                    if (OverRideList["GraEnab-" + VariableName] is ConversionType)
                    {
                        result = (ConversionType)OverRideList["GraEnab-" + VariableName];
                    }
                    else
                    {
                        result = DefaultValue;
                    }
                }
                else
                {
                    result = DefaultValue;
                }
            }
            catch
            {
                result = DefaultValue;
            }
            return result;
        }

        /// <summary>
        /// Follows the same lookup and fallback rules as GetBoolean, for the container shapes.
        /// </summary>
        public static NumberShape GetNumberShape(string VariableName, NumberShape DefaultValue)
        {
            NumberShape result = DefaultValue;
            try
            {
                Hashtable OverRideList = AcUtilities.ActiveDoc.UserData;
                if (OverRideList == null)
                {
                    return result;
                }
                if (OverRideList.ContainsKey("GraEnab-" + VariableName))
                {
                    if (OverRideList["GraEnab-" + VariableName] is NumberShape)
                    {
                        result = (NumberShape)OverRideList["GraEnab-" + VariableName];
                    }
                    else
                    {
                        result = DefaultValue;
                    }
                }
                else
                {
                    result = DefaultValue;
                }
            }
            catch
            {
                result = DefaultValue;
            }
            return result;
        }
    }
}

/*
 * Builds the multi-line text of a drawing label by adding child lines for one device, driven by
 * the label's Children (keyed bool flags) and the device's string Props, Dims and Connections.
 * There are four builders: two for air-distribution tags (point and linear devices), one for
 * layout tags and one for general equipment tags. Each takes LabelText by ref and usually grows it
 * as line break + old text + line break + new text, so the order of its if-blocks sets the order
 * of the lines. Sizes follow the user's conversion type: ConvertImpMet or ConvertMetImp with
 * rounding steps read from UserData, or else snapping to SizeDispRounding. Elevation lines come
 * from GetElevOffset, whose offset feeds GetElevationTexts, and each gets a prefix set by the
 * user.
 */
using System;
using System.Linq;
using System.Text;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;

using SolteNo.CoreClasses;
using SolteNo.Enumerations;
using SolteNo.Utilities;
using SolteNo.SyroDexClasses;

namespace SolteNo.Labels
{
    public static partial class LabelUtilities
    {      
        /// <summary>
        /// Builds an air-distribution device tag by running fixed blocks in order: quantity, tag
        /// code or model, size, CFM, throw, opening and elevation. Each enabled block adds its line
        /// beneath what LabelText already holds, and a block whose value is empty leaves LabelText
        /// unchanged. The caller's incoming LabelText survives only when the label has no QUANTITY
        /// key, because that block overwrites it.
        /// </summary>
        internal static void AddChildTextADTAG(DtObject thisDtObjectBase, SyncLabel thisLabel, ref string LabelText)
        {
            // A value of "MODEL" puts the method into model mode; any other value, including the
            // "TAG" default, keeps tag mode.
            string tagInfoFormat = UserData.GetString("AirDistTagInfo", "TAG");

            bool showTag = true;
            // Wiremesh screens are forced into model mode whatever the user setting, which also
            // lets the THROW block run for them.
            if (tagInfoFormat == "MODEL" || thisDtObjectBase.ObjectType == ObjectType.Rect_Wiremesh_Screen)
            {
                showTag = false;
            }

            // These are read once and shared by every size and opening conversion below; the three
            // rounding values are step sizes, so 1/4 snaps a value to quarter units.
            ConversionType userConversionType = UserData.GetConversionType("CurrConversionType", ConversionType.Imp_Imp);
            double ImpToMetDispRounding = UserData.GetDouble("ImpToMetDispRounding", 10);
            double MetToImpDispRounding = UserData.GetDouble("MetToImpDispRounding", 1.0 / 4.0);
            double sizeDispRounding = UserData.GetDouble("SizeDispRounding", 1.0 / 4.0);

            // A present QUANTITY key always replaces the incoming LabelText: with "(n)" when the
            // flag is on and n is above one, and otherwise with an empty string.
            if (thisLabel.Children.ContainsKey("QUANTITY"))
            {
                if (thisLabel.Children["QUANTITY"])
                {
                    int Quantity = 0;
                    // A TextValue that does not parse leaves Quantity at 0, so "abc", "", "0" and
                    // "1" all produce no quantity text, while "3" gives "(3)".
                    int.TryParse(thisLabel.TextValue, out Quantity);

                    string QuantityStr = Quantity.ToString();
                    if (Quantity <= 1)
                    {
                        QuantityStr = "";
                    }

                    if (!String.IsNullOrEmpty(QuantityStr))
                    {
                        LabelText = "(" + QuantityStr + ")";
                    }
                    else
                    {
                        LabelText = "";
                    }
                }
                else
                {
                    LabelText = "";
                }

            }

            string codeOrModel2 = "";

            if (showTag)
            {
                codeOrModel2 = "";
                // The IsNullOrEmpty check covers a missing or blank Code before ToUpper is called;
                // the model branch below does the same for Model.
                thisDtObjectBase.Props.TryGetValue("Code", out codeOrModel2);

                if (!String.IsNullOrEmpty(codeOrModel2)) { codeOrModel2 = codeOrModel2.ToUpper(); }
            }
            else
            {
                codeOrModel2 = "";
                thisDtObjectBase.Props.TryGetValue("Model", out codeOrModel2);

                if (!String.IsNullOrEmpty(codeOrModel2)) { codeOrModel2 = codeOrModel2.ToUpper(); }
            }

            // "N/A" counts as no value. Example: LabelText "(2)" and Code "sd-1" give a line
            // break, "(2)", a line break, then "SD-1"; if LabelText is empty or "N/A", the result
            // is just "SD-1".
            if (!String.IsNullOrEmpty(codeOrModel2) & codeOrModel2 != "N/A")
            {
               
                if (String.IsNullOrEmpty(LabelText) | LabelText == "N/A")
                {
                    LabelText = codeOrModel2;
                }
                else
                {
                    // The new text goes on the last line and the existing text is wrapped between
                    // line breaks, so each wrap adds one more leading line break to the result.
                    LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + codeOrModel2;
                }

            }

            // The dimensions used depend on the part name. Names not listed produce the literal
            // error text, so the label shows the problem instead of dropping the size line.
            if (thisLabel.Children.ContainsKey("SIZE") && thisLabel.Children["SIZE"])
            {
                string sizeStr = "";
                // Upper-casing the name makes the match against the upper-case case labels
                // independent of letter case.
                string PartName = thisDtObjectBase.ObjectName.ToUpper();

                switch (PartName)
                {
                    case ("SYRODEX ROUND NECK RECT FACE DIFFUSER"):
                    case ("SYRODEX ROUND NECK ROUND FACE DIFFUSER"):
                        // For these two parts the diameter comes from the connection at index 1.
                        double LatDiam = thisDtObjectBase.Connections[1].Diameter;

                        // Unlike the other cases, Imp_Imp and Met_Met leave this diameter
                        // unrounded, because they fall into groups whose convert call is skipped;
                        // a conversion type not listed here also leaves it unchanged.
                        switch (userConversionType)
                        {
                            case (ConversionType.Imp_MetH):
                            case (ConversionType.Imp_MetS):
                            case (ConversionType.Met_Met):
                                // The second argument is true only for the ...S variant of a
                                // conversion type and false for the ...H variant; the same pattern
                                // holds for every convert call in this file.
                                if (userConversionType != ConversionType.Met_Met) { LatDiam = ConvertImpMet(LatDiam, (userConversionType == ConversionType.Imp_MetS), ImpToMetDispRounding); }
                                
                                break;
                            case (ConversionType.Imp_Imp):
                            case (ConversionType.Met_ImpH):
                            case (ConversionType.Met_ImpS):
                                if (userConversionType != ConversionType.Imp_Imp) { LatDiam = ConvertMetImp(LatDiam, (userConversionType == ConversionType.Met_ImpS), MetToImpDispRounding); }
                                break;
                        }

                        // The text that FontHelper.Diameter returns for CurrEnablerFont is
                        // appended directly after the number.
                        sizeStr = LatDiam.ToString() + FontHelper.Diameter(CurrEnablerFont);

                        break;
                    // The result is the diameter, the diameter mark, "/", and then hole height "x"
                    // hole width, with the last two taken from Dims.Length3 and Length4.
                    case ("SYRODEX RECTRND NECK RECT FACE DIFFUSER"):
                        double RectRndLatDiam = thisDtObjectBase.Connections[1].Diameter;
                        double RectRndHoleHeight = thisDtObjectBase.Dims.Length3;
                        double RectRndHoleWidth = thisDtObjectBase.Dims.Length4;

                        switch (userConversionType)
                        {
                            case (ConversionType.Imp_MetH):
                            case (ConversionType.Imp_MetS):
                                RectRndLatDiam = ConvertImpMet(RectRndLatDiam, (userConversionType == ConversionType.Imp_MetS), ImpToMetDispRounding);
                                RectRndHoleHeight = ConvertImpMet(RectRndHoleHeight, (userConversionType == ConversionType.Imp_MetS), ImpToMetDispRounding);
                                RectRndHoleWidth = ConvertImpMet(RectRndHoleWidth, (userConversionType == ConversionType.Imp_MetS), ImpToMetDispRounding);
                                break;
                            case (ConversionType.Met_ImpH):
                            case (ConversionType.Met_ImpS):
                                RectRndLatDiam = ConvertMetImp(RectRndLatDiam, (userConversionType == ConversionType.Met_ImpS), MetToImpDispRounding);
                                RectRndHoleHeight = ConvertMetImp(RectRndHoleHeight, (userConversionType == ConversionType.Met_ImpS), MetToImpDispRounding);
                                RectRndHoleWidth = ConvertMetImp(RectRndHoleWidth, (userConversionType == ConversionType.Met_ImpS), MetToImpDispRounding);
                                break;
                            // The default branch covers Imp_Imp, Met_Met and any other type: there
                            // is no unit change, and each value is only snapped to the size
                            // rounding step.
                            default:
                                // Each value is snapped to the nearest multiple of
                                // sizeDispRounding. With 0.25, 10.37 / 0.25 = 41.48 rounds to 41,
                                // giving 10.25. Math.Round rounds midpoints to the even value, so
                                // 10.125 / 0.25 = 40.5 rounds to 40 and gives 10.
                                RectRndLatDiam =  Math.Round(RectRndLatDiam / sizeDispRounding, 0) * sizeDispRounding;
                                RectRndHoleHeight = Math.Round(RectRndHoleHeight / sizeDispRounding, 0) * sizeDispRounding;
                                RectRndHoleWidth = Math.Round(RectRndHoleWidth / sizeDispRounding, 0) * sizeDispRounding;
                                break;
                        }




                        sizeStr = RectRndLatDiam.ToString() + FontHelper.Diameter(CurrEnablerFont) + "/" + RectRndHoleHeight.ToString() + "x" + RectRndHoleWidth.ToString();
                        break;
                    // For both parts the neck size comes from connection 1's Width and Depth,
                    // printed as Width "x" Depth.
                    case ("SYRODEX RECT NECK RECT FACE DIFFUSER"):
                    case ("SYRODEX RECTANGULAR GRILLE"):
                        double RectNeckLength = thisDtObjectBase.Connections[1].Width;
                        double RectNeckWidth = thisDtObjectBase.Connections[1].Depth;
                        switch (userConversionType)
                        {
                            case (ConversionType.Imp_MetH):
                            case (ConversionType.Imp_MetS):
                                RectNeckLength = ConvertImpMet(RectNeckLength, (userConversionType == ConversionType.Imp_MetS), ImpToMetDispRounding);
                                RectNeckWidth = ConvertImpMet(RectNeckWidth, (userConversionType == ConversionType.Imp_MetS), ImpToMetDispRounding);
                                break;
                            case (ConversionType.Met_ImpH):
                            case (ConversionType.Met_ImpS):
                                RectNeckLength = ConvertMetImp(RectNeckLength, (userConversionType == ConversionType.Met_ImpS), MetToImpDispRounding);
                                RectNeckWidth = ConvertMetImp(RectNeckWidth, (userConversionType == ConversionType.Met_ImpS), MetToImpDispRounding);
                                break;
                            default:
                                RectNeckLength = Math.Round(RectNeckLength / sizeDispRounding, 0) * sizeDispRounding;
                                RectNeckWidth = Math.Round(RectNeckWidth / sizeDispRounding, 0) * sizeDispRounding;
                                break;
                        }


                        sizeStr = RectNeckLength.ToString() + "x" + RectNeckWidth.ToString();
                        break;
                    case ("SYRODEX ROUND GRILLE"):
                        double GrilLatDiam = thisDtObjectBase.Connections[1].Diameter;
                        switch (userConversionType)
                        {
                            case (ConversionType.Imp_MetH):
                            case (ConversionType.Imp_MetS):
                                GrilLatDiam = ConvertImpMet(GrilLatDiam, (userConversionType == ConversionType.Imp_MetS), ImpToMetDispRounding);
                                break;
                            case (ConversionType.Met_ImpH):
                            case (ConversionType.Met_ImpS):
                                GrilLatDiam = ConvertMetImp(GrilLatDiam, (userConversionType == ConversionType.Met_ImpS), MetToImpDispRounding);
                                break;
                            default:
                                GrilLatDiam = Math.Round(GrilLatDiam / sizeDispRounding, 0) * sizeDispRounding;
                                break;

                        }

                        sizeStr = GrilLatDiam.ToString() + FontHelper.Diameter(CurrEnablerFont);
                        break;
                    // The wiremesh size comes from Dims.Length1 and Length2, not from a
                    // connection.
                    case ("SYRODEX RECTANGULAR WIREMESH"):
                        double WireLength = thisDtObjectBase.Dims.Length1;
                        double WireWidth = thisDtObjectBase.Dims.Length2;
                        switch (userConversionType)
                        {
                            case (ConversionType.Imp_MetH):
                            case (ConversionType.Imp_MetS):
                                WireLength = ConvertImpMet(WireLength, (userConversionType == ConversionType.Imp_MetS), ImpToMetDispRounding);
                                WireWidth = ConvertImpMet(WireWidth, (userConversionType == ConversionType.Imp_MetS), ImpToMetDispRounding);
                                break;
                            case (ConversionType.Met_ImpH):
                            case (ConversionType.Met_ImpS):
                                WireLength = ConvertMetImp(WireLength, (userConversionType == ConversionType.Met_ImpS), MetToImpDispRounding);
                                WireWidth = ConvertMetImp(WireWidth, (userConversionType == ConversionType.Met_ImpS), MetToImpDispRounding);
                                break;
                            default:
                                WireLength = Math.Round(WireLength / sizeDispRounding, 0) * sizeDispRounding;
                                WireWidth = Math.Round(WireWidth / sizeDispRounding, 0) * sizeDispRounding;
                                break;
                        }

                        sizeStr = WireLength.ToString() + "x" + WireWidth.ToString();
                        break;
                    // These four parts read their face size from Dims.Length3 and Length4, printed
                    // height first.
                    case ("SYRODEX RECTANGULAR SIDEWALL DIFFUSER ROUND"):
                    case ("SYRODEX RECTANGULAR SIDEWALL DIFFUSER FLAT"):
                    case ("SYRODEX CURVED ROUND RECT FACE DIFFUSER"):
                    case ("SYRODEX RECTANGULAR SIDEWALL DIFFUSER"):
                        double RectHeight = thisDtObjectBase.Dims.Length3;
                        double RectWidth = thisDtObjectBase.Dims.Length4;
                        switch (userConversionType)
                        {
                            case (ConversionType.Imp_MetH):
                            case (ConversionType.Imp_MetS):
                                RectHeight = ConvertImpMet(RectHeight, (userConversionType == ConversionType.Imp_MetS), ImpToMetDispRounding);
                                RectWidth = ConvertImpMet(RectWidth, (userConversionType == ConversionType.Imp_MetS), ImpToMetDispRounding);
                                break;
                            case (ConversionType.Met_ImpH):
                            case (ConversionType.Met_ImpS):
                                RectHeight = ConvertMetImp(RectHeight, (userConversionType == ConversionType.Met_ImpS), MetToImpDispRounding);
                                RectWidth = ConvertMetImp(RectWidth, (userConversionType == ConversionType.Met_ImpS), MetToImpDispRounding);
                                break;
                            default:
                                RectHeight = Math.Round(RectHeight / sizeDispRounding, 0) * sizeDispRounding;
                                RectWidth = Math.Round(RectWidth / sizeDispRounding, 0) * sizeDispRounding;
                                break;
                        }

                        sizeStr = RectHeight.ToString() + "x" + RectWidth.ToString();
                        break;
                    default:
                        sizeStr = "SIZE ERROR - PART NAME";
                        break;                        

                }
                // sizeStr is never empty after the switch, because every case, including the
                // fallback, assigns a non-empty string; so the size line is either added below or
                // becomes the whole text.
                if (!String.IsNullOrEmpty(LabelText) & !String.IsNullOrEmpty(sizeStr))
                {
                    LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + sizeStr;
                }
                else if (!String.IsNullOrEmpty(sizeStr))
                {
                    LabelText = sizeStr;
                }
            }

            // The CFM value is added as stored with no unit suffix, unlike AddChildTextTAG, which
            // appends " CFM".
            if (thisLabel.Children.ContainsKey("CFM") && thisLabel.Children["CFM"])
            {

                string cfm = "";
                thisDtObjectBase.Props.TryGetValue("CFM",out cfm);
                if (!String.IsNullOrEmpty(LabelText) & !String.IsNullOrEmpty(cfm))
                {
                    LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + cfm;
                }
                else if (!String.IsNullOrEmpty(cfm))
                {
                    LabelText = cfm;
                }
            }

            // Throw is shown only in model mode; in tag mode the THROW flag is ignored even when
            // set.
            if (showTag == false && thisLabel.Children.ContainsKey("THROW") && thisLabel.Children["THROW"])
            {

                string throwStr = "";
                thisDtObjectBase.Props.TryGetValue("Throw", out throwStr);
                if (!String.IsNullOrEmpty(LabelText) & !String.IsNullOrEmpty(throwStr))
                {
                    LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + throwStr;
                }
                else if (!String.IsNullOrEmpty(throwStr))
                {
                    // When throw becomes the whole text it is upper-cased; when it is added below
                    // other text it keeps its stored case.
                    LabelText = throwStr.ToUpper();
                }
            }


            if (thisLabel.Children.ContainsKey("OPENING") && thisLabel.Children["OPENING"])
            { //convert opening

                string holeStr = "";
                thisDtObjectBase.Props.TryGetValue("HoleOpening", out holeStr);
                // Conversion runs only when LabelText already has content; with an empty LabelText
                // the raw HoleOpening value is only upper-cased and used as it is.
                if (!String.IsNullOrEmpty(LabelText) & !String.IsNullOrEmpty(holeStr))
                {
                    try
                    {
                        // Upper-casing first lets both "24x12" and "24X12" split on 'X'. Only the
                        // first two parts are read, and any further parts are ignored.
                        string[] initialStrArray = holeStr.ToUpper().Split('X');

                        // A missing second part or a non-numeric part throws, and the catch
                        // replaces the whole opening with "CONV_ERR". double.Parse reads numbers
                        // in the current culture's format.
                        double initialLength = double.Parse(initialStrArray[0]);
                        double initialWidth = double.Parse(initialStrArray[1]);

                        switch (userConversionType)
                        {
                            case (ConversionType.Imp_MetH):
                            case (ConversionType.Imp_MetS):
                                initialLength = ConvertImpMet(initialLength, (userConversionType == ConversionType.Imp_MetS), ImpToMetDispRounding);
                                initialWidth = ConvertImpMet(initialWidth, (userConversionType == ConversionType.Imp_MetS), ImpToMetDispRounding);


                                break;
                            case (ConversionType.Met_ImpH):
                            case (ConversionType.Met_ImpS):
                                initialLength = ConvertMetImp(initialLength, (userConversionType == ConversionType.Met_ImpS), MetToImpDispRounding);
                                initialWidth = ConvertMetImp(initialWidth, (userConversionType == ConversionType.Met_ImpS), MetToImpDispRounding);
                                break;
                            default:
                                initialLength = Math.Round(initialLength / sizeDispRounding, 0) * sizeDispRounding;
                                initialWidth = Math.Round(initialWidth / sizeDispRounding, 0) * sizeDispRounding;
                                break;
                        }

                        // Example with Imp_Imp and a rounding step of 0.25: "24.1x11.9" parses to
                        // 24.1 and 11.9, which snap to 24 and 12 and give "24x12".
                        holeStr = initialLength.ToString() + "x" + initialWidth.ToString();
                    }
                    catch
                    {
                        holeStr = "CONV_ERR";
                    }


                    // The opening line is always added here, even when it holds the error text.
                    LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + holeStr;
                }
                else if (!String.IsNullOrEmpty(holeStr))
                {
                    LabelText = holeStr.ToUpper();
                }
            }

            // The entity is fetched only to compute elevations; if ObjId does not resolve to an
            // Entity, the block adds nothing.
            if (thisLabel.Children.ContainsKey("ELEVATION") && thisLabel.Children["ELEVATION"])
            {
                Entity thisEntity = null;

                // An open-close transaction opens the object read-only, and Commit is called
                // before the using block disposes the transaction.
                using (Transaction tempTrans = SolteNo.SyroDexClasses.ActDoc.TransMan.StartOpenCloseTransaction())
                {
                    thisEntity = tempTrans.GetObject(thisDtObjectBase.ObjId, OpenMode.ForRead) as Entity;
                    tempTrans.Commit();
                }

                if (thisEntity != null)
                {
                    string bottomElev = "";
                    string centerLineElev = "";
                    string topElev = "";
                    string elevOffsetText = "";

                    // GetElevOffset has to run first, because the offset it returns is an input to
                    // GetElevationTexts.
                    double Offset = GetElevOffset(thisEntity, thisDtObjectBase, ref elevOffsetText);

                    GetElevationTexts(thisDtObjectBase, thisEntity, ref topElev, ref bottomElev, ref centerLineElev, Offset);

                    // Insert(0, ...) puts the user's prefix in front, so with the defaults the
                    // bottom text gains a leading "B" and the centre-line text gains a leading
                    // "CL".
                    topElev = topElev.Insert(0, UserData.GetString("ElevTopPrefix", "T"));
                    centerLineElev = centerLineElev.Insert(0, UserData.GetString("ElevClPrefix", "CL"));
                    bottomElev = bottomElev.Insert(0, UserData.GetString("ElevBottomPrefix", "B"));


                    // Only the bottomElev variable is appended here, together with the prefix
                    // that was inserted into it just above.
                    LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + bottomElev;
                    
                }
            }


        }

        /// <summary>
        /// Builds the tag for linear air-distribution devices in the same block order as
        /// AddChildTextADTAG, but with a compound model string and a size made from Length, Width
        /// or slot count, and an Active value. The mode depends only on AirDistTagInfo; no object
        /// type forces model mode here.
        /// </summary>
        internal static void AddChildTextADTAGlinear(DtObject thisDtObjectBase, SyncLabel thisLabel, ref string LabelText)
        {

            string codeOrModel = "";
            thisDtObjectBase.Props.TryGetValue("Model", out codeOrModel);

            if (!String.IsNullOrEmpty(codeOrModel)) { codeOrModel = codeOrModel.ToUpper(); }

            string tagInfoFormat = UserData.GetString("AirDistTagInfo", "TAG");

            bool showTag = true;
            if (tagInfoFormat == "MODEL")
            {
                showTag = false;
            }

            ConversionType userConversionType = UserData.GetConversionType("CurrConversionType", ConversionType.Imp_Imp);
            double ImpToMetDispRounding = UserData.GetDouble("ImpToMetDispRounding", 10);
            double MetToImpDispRounding = UserData.GetDouble("MetToImpDispRounding", 1.0 / 4.0);
            double sizeDispRounding = UserData.GetDouble("SizeDispRounding", 1.0 / 4.0);

            // This is the same quantity rule as in the point-device builder: a present QUANTITY
            // key overwrites LabelText with "(n)" when n is above one, or with an empty string.
            if (thisLabel.Children.ContainsKey("QUANTITY"))
            {
                if (thisLabel.Children["QUANTITY"])
                {
                    int Quantity = 0;
                    int.TryParse(thisLabel.TextValue, out Quantity);

                    string QuantityStr = Quantity.ToString();
                    if (Quantity <= 1)
                    {
                        QuantityStr = "";
                    }

                    if (!String.IsNullOrEmpty(QuantityStr))
                    {
                        LabelText = "(" + QuantityStr + ")";
                    }
                    else
                    {
                        LabelText = "";
                    }
                }
                else
                {
                    LabelText = "";
                }

            }

            string specialStr = "";

            if (showTag)
            {

                specialStr = "";
                thisDtObjectBase.Props.TryGetValue("Code", out specialStr);

                if (!String.IsNullOrEmpty(specialStr)) { specialStr = specialStr.ToUpper(); }
            }
            else
            {
                //CODE
                string codePart = "";
                // In model mode, specialStr joins Model, Border and EndTreatment with "/", each
                // upper-cased and skipped when empty or "N/A". Example: "ld-2", "tb" and "N/A"
                // give "LD-2/TB". With only "tb" the result is "TB", with no leading slash,
                // because a slash is added only after something is already present.
                thisDtObjectBase.Props.TryGetValue("Model", out codePart);

                if (!String.IsNullOrEmpty(codePart) & codePart != "N/A")
                {
                    specialStr += codePart.ToUpper();
                }

                //BORDER
                string borderPart = "";
                thisDtObjectBase.Props.TryGetValue("Border", out borderPart);

                if (!String.IsNullOrEmpty(borderPart) & borderPart != "N/A")
                {
                    if (!String.IsNullOrEmpty(specialStr))
                    {
                        specialStr += "/";
                    }

                    specialStr += borderPart.ToUpper();
                }

                //END TREATMENT
                string etPart = "";
                thisDtObjectBase.Props.TryGetValue("EndTreatment", out etPart);

                if (!String.IsNullOrEmpty(etPart) & etPart != "N/A")
                {
                    if (!String.IsNullOrEmpty(specialStr))
                    {
                        specialStr += "/";
                    }

                    specialStr += etPart.ToUpper();
                }
            }

            // This line merges like the code or model line of the point-device builder: it
            // replaces an empty or "N/A" LabelText, and otherwise goes on a new line below it.
            if (!String.IsNullOrEmpty(specialStr) & specialStr != "N/A")
            {
                if (String.IsNullOrEmpty(LabelText) | LabelText == "N/A")
                {
                    LabelText = specialStr;
                }
                else
                {
                    LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + specialStr;
                }
            }

            // The size is built from the length, then "x" and the width or slot count, then "/"
            // and Active; each part is skipped when its property is missing or "N/A". Example:
            // Length "48", NumberSlots "2" and Active "AD" give "48x2-SLOT/AD" under Imp_Imp with
            // a rounding step of 0.25.
            if (thisLabel.Children.ContainsKey("SIZE") && thisLabel.Children["SIZE"])
            {
                string sizeStr = "";

                string lenStr = "";
                thisDtObjectBase.Props.TryGetValue("Length", out lenStr);

                if (!String.IsNullOrEmpty(lenStr) & lenStr != "N/A")
                {
                    double tempDblLen = 0.0;
                    // A Length that does not parse is shown as "CONV_ERROR" in its place;
                    // otherwise the converted or snapped number's ToString replaces lenStr.
                    if (double.TryParse(lenStr, out tempDblLen))
                    {

                        switch (userConversionType)
                        {
                            case (ConversionType.Imp_MetH):
                            case (ConversionType.Imp_MetS):
                            lenStr = ConvertImpMet(tempDblLen, (userConversionType == ConversionType.Imp_MetS), ImpToMetDispRounding).ToString();
                            break;
                            case (ConversionType.Met_ImpH):
                            case (ConversionType.Met_ImpS):
                            lenStr = ConvertMetImp(tempDblLen, (userConversionType == ConversionType.Met_ImpS), MetToImpDispRounding).ToString();
                            break;
                            default:
                            lenStr = (Math.Round(tempDblLen / sizeDispRounding, 0) * sizeDispRounding).ToString();
                            break;
                        }

                       
                    }
                    else { lenStr = "CONV_ERROR"; }
                    // When Length is absent, the size text starts at the "x" of the next part, for
                    // example "x12".
                    sizeStr += lenStr;
                }

                string numSlotsStr = "";
                thisDtObjectBase.Props.TryGetValue("NumberSlots", out numSlotsStr);

                // Width is used only when NumberSlots is missing or "N/A"; otherwise the slot
                // count takes its place.
                if (String.IsNullOrEmpty(numSlotsStr) | numSlotsStr == "N/A")
                {
                    string wStr = "";
                    thisDtObjectBase.Props.TryGetValue("Width", out wStr);

                    if (!String.IsNullOrEmpty(wStr) & wStr != "N/A")
                    {
                        double tempDblW = 0.0;
                        if (double.TryParse(wStr, out tempDblW))
                        {
                            switch (userConversionType)
                            {
                                case (ConversionType.Imp_MetH):
                                case (ConversionType.Imp_MetS):
                                    wStr = ConvertImpMet(tempDblW, (userConversionType == ConversionType.Imp_MetS), ImpToMetDispRounding).ToString();
                                    break;
                                case (ConversionType.Met_ImpH):
                                case (ConversionType.Met_ImpS):
                                    wStr = ConvertMetImp(tempDblW, (userConversionType == ConversionType.Met_ImpS), MetToImpDispRounding).ToString();
                                    break;
                                default:
                                    wStr = (Math.Round(tempDblW / sizeDispRounding, 0) * sizeDispRounding).ToString();
                                    break;
                            }

                            
                        }
                        else { wStr = "CONV_ERROR"; }
                        sizeStr += "x" + wStr;
                    }
                }
                else
                {
                    // The slot count is added as stored, and "-SLOT" is added unless the size text
                    // already contains it in any letter case, so "3" becomes "x3-SLOT" while
                    // "3-slot" stays "x3-slot".
                    sizeStr += "x" + numSlotsStr;

                    if (!sizeStr.ToUpper().Contains("-SLOT"))
                    {
                        sizeStr += "-SLOT";
                    }
                }

                
                string activeDamperStr = "";
                thisDtObjectBase.Props.TryGetValue("Active", out activeDamperStr);

                // Active is preceded by "/" only if something comes before it; on its own it
                // becomes the whole size text.
                if (!String.IsNullOrEmpty(activeDamperStr) & activeDamperStr != "N/A")
                {
                    if (!String.IsNullOrEmpty(sizeStr))
                    {
                        sizeStr += "/";
                    }

                    sizeStr += activeDamperStr;
                }

                // Here sizeStr can be empty, when there is no Length, no usable Width or slot
                // count and no Active, and then LabelText is left as it was.
                if (!String.IsNullOrEmpty(LabelText) & !String.IsNullOrEmpty(sizeStr))
                {
                    LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + sizeStr;
                }
                else if (!String.IsNullOrEmpty(sizeStr))
                {
                    LabelText = sizeStr;
                }
            }
            
            if (thisLabel.Children.ContainsKey("CFM") && thisLabel.Children["CFM"])
            {

                string cfm = "";
                thisDtObjectBase.Props.TryGetValue("CFM", out cfm);
                if (!String.IsNullOrEmpty(LabelText) & !String.IsNullOrEmpty(cfm))
                {
                    LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + cfm;
                }
                else if (!String.IsNullOrEmpty(cfm))
                {
                    LabelText = cfm;
                }
            }

            // As in the point-device builder, throw appears only in model mode, but here it is
            // never upper-cased.
            if (showTag == false && thisLabel.Children.ContainsKey("THROW") && thisLabel.Children["THROW"])
            {

                string throwStr = "";
                thisDtObjectBase.Props.TryGetValue("Throw", out throwStr);
                if (!String.IsNullOrEmpty(LabelText) & !String.IsNullOrEmpty(throwStr))
                {
                    LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + throwStr;
                }
                else if (!String.IsNullOrEmpty(throwStr))
                {
                    LabelText = throwStr;
                }
            }


            if (thisLabel.Children.ContainsKey("OPENING") && thisLabel.Children["OPENING"])
            { //convert opening

                string holeStr = "";
                thisDtObjectBase.Props.TryGetValue("HoleOpening", out holeStr);
                // The conversion rules match the point-device opening; when LabelText is empty,
                // the raw value is used without conversion or upper-casing.
                if (!String.IsNullOrEmpty(LabelText) & !String.IsNullOrEmpty(holeStr))
                {
                    try
                    {
                        string[] initialStrArray = holeStr.ToUpper().Split('X');

                        double initialLength = double.Parse(initialStrArray[0]);
                        double initialWidth = double.Parse(initialStrArray[1]);

                        switch (userConversionType)
                        {
                            case (ConversionType.Imp_MetH):
                            case (ConversionType.Imp_MetS):
                                initialLength = ConvertImpMet(initialLength, (userConversionType == ConversionType.Imp_MetS), ImpToMetDispRounding);
                                initialWidth = ConvertImpMet(initialWidth, (userConversionType == ConversionType.Imp_MetS), ImpToMetDispRounding);
                                break;
                            case (ConversionType.Met_ImpH):
                            case (ConversionType.Met_ImpS):
                                initialLength = ConvertMetImp(initialLength, (userConversionType == ConversionType.Met_ImpS), MetToImpDispRounding);
                                initialWidth = ConvertMetImp(initialWidth, (userConversionType == ConversionType.Met_ImpS), MetToImpDispRounding);
                                break;
                            default:
                                initialLength = Math.Round(initialLength / sizeDispRounding, 0) * sizeDispRounding;
                                initialWidth = Math.Round(initialWidth / sizeDispRounding, 0) * sizeDispRounding;
                                break;
                        }

                        holeStr = initialLength.ToString() + "x" + initialWidth.ToString();
                    }
                    catch
                    {
                        holeStr = "CONV_ERR";
                    }


                    LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + holeStr;
                }
                else if (!String.IsNullOrEmpty(holeStr))
                {
                    LabelText = holeStr;
                }
            }


            // This fetches the entity and adds only the bottom elevation line with its prefix, as
            // AddChildTextADTAG does.
            if (thisLabel.Children.ContainsKey("ELEVATION") && thisLabel.Children["ELEVATION"])
            {
                Entity thisEntity = null;

                using (Transaction tempTrans = SolteNo.SyroDexClasses.ActDoc.TransMan.StartOpenCloseTransaction())
                {
                    thisEntity = tempTrans.GetObject(thisDtObjectBase.ObjId, OpenMode.ForRead) as Entity;
                    tempTrans.Commit();
                }

                if (thisEntity != null)
                {
                    string bottomElev = "";
                    string centerLineElev = "";
                    string topElev = "";
                    string elevOffsetText = "";

                    double Offset = GetElevOffset(thisEntity, thisDtObjectBase, ref elevOffsetText);

                    GetElevationTexts(thisDtObjectBase, thisEntity, ref topElev, ref bottomElev, ref centerLineElev, Offset);

                    topElev = topElev.Insert(0, UserData.GetString("ElevTopPrefix", "T"));
                    centerLineElev = centerLineElev.Insert(0, UserData.GetString("ElevClPrefix", "CL"));
                    bottomElev = bottomElev.Insert(0, UserData.GetString("ElevBottomPrefix", "B"));


                    // The line is added without checking for an empty LabelText, so on an empty
                    // LabelText the result begins with two line breaks.
                    LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + bottomElev;
                }
            }

        }
        /// <summary>
        /// Adds system name and equipment weight lines for a layout tag. Unlike the other builders,
        /// it adds the collected lines after the existing text with a single leading line break
        /// instead of re-wrapping LabelText. It returns unchanged when the label has no Children.
        /// </summary>
        internal static void AddChildTextLAYOUTTAG(DtObject thisDtObjectBase, Entity thisDtObject, SyncLabel thisLabel, ref string LabelText)
        {
            if (thisLabel.Children == null) { return; }

            string childStr = "";

            // Both values are read only when an entity is passed, so a null entity leaves
            // LabelText unchanged even when the flags are set.
            if (thisLabel.Children.ContainsKey("SYSTEM_NAME") && thisLabel.Children["SYSTEM_NAME"])
            {
                if (!String.IsNullOrEmpty(childStr)) { childStr += System.Environment.NewLine; }
                if (thisDtObject != null)
                {
                    if (thisDtObjectBase.Props.ContainsKey("SystemName"))
                    {
                        childStr += thisDtObjectBase.Props["SystemName"];
                    }
                }
            }

            if (thisLabel.Children.ContainsKey("EQUIPMENT_WEIGHT") && thisLabel.Children["EQUIPMENT_WEIGHT"])
            {
                // The separator is added whenever a system name was written, so the weight goes on
                // the next line.
                if (!String.IsNullOrEmpty(childStr)) { childStr += System.Environment.NewLine; }
                if (thisDtObject != null)
                {
                    if (thisDtObjectBase.Props.ContainsKey("EquipmentWeight"))
                    {
                        childStr += thisDtObjectBase.Props["EquipmentWeight"];
                    }
                }
            }


            // Example: SystemName "SA-1" and EquipmentWeight "250" turn "TAG" into "TAG", a line
            // break, "SA-1", a line break, then "250".
            if (!String.IsNullOrEmpty(childStr))
            {
                LabelText += System.Environment.NewLine + childStr;
            }
        }


        /// <summary>
        /// Builds a general equipment tag: size lines, elevation lines and CFM, followed last by
        /// the elevation offset text, each added below the current text in that fixed order. The
        /// elevation texts are computed up front from the passed entity whether or not any
        /// elevation flag is set.
        /// </summary>
        internal static void AddChildTextTAG(DtObject thisDtObjectBase, Entity thisDtObject, SyncLabel thisLabel, ref string LabelText)
        {

            string bottomElev = "";
            string centerLineElev = "";
            string topElev = "";
            string elevOffsetText = "";

            // The offset from GetElevOffset feeds GetElevationTexts, and elevOffsetText is kept
            // for the method's last line.
            double Offset = GetElevOffset(thisDtObject, thisDtObjectBase, ref elevOffsetText);

            GetElevationTexts(thisDtObjectBase, thisDtObject, ref topElev, ref bottomElev, ref centerLineElev, Offset);

            topElev = topElev.Insert(0, UserData.GetString("ElevTopPrefix", "T"));
            centerLineElev = centerLineElev.Insert(0, UserData.GetString("ElevClPrefix", "CL"));
            bottomElev = bottomElev.Insert(0, UserData.GetString("ElevBottomPrefix", "B"));

            // Any elevation block sets this, so the offset note is added only when an elevation is
            // actually shown.
            bool hasElevationLine = false;

            if (thisLabel.Children.ContainsKey("SIZE") && thisLabel.Children["SIZE"])
            {
                // Roof curbs print raw Dims values with no unit conversion or rounding. Option2
                // true gives the outside size from Length1 and Length2 with " O.D."; false gives
                // the inside size from Length3 and Length4 with " I.D.". Example: Length3 24 and
                // Length4 36 give "24x36 I.D.".
                if (thisDtObjectBase.ObjectType == ObjectType.RoofCurb)
                {
                    string roofCurbFullSize = "";

                    if (thisDtObjectBase.Dims.Option2 == true)
                    {
                        roofCurbFullSize = thisDtObjectBase.Dims.Length1.ToString() + "x" + thisDtObjectBase.Dims.Length2.ToString() + " O.D.";
                    }
                    else
                    {
                        roofCurbFullSize = thisDtObjectBase.Dims.Length3.ToString() + "x" + thisDtObjectBase.Dims.Length4.ToString() + " I.D.";
                    }


                    LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + roofCurbFullSize;
                }
                else
                {
                    // Objects other than roof curbs get their size text from GetSizeText with the
                    // arguments false and 1.
                    string oinsideSize = GetSizeText(thisDtObjectBase, false, 1);

                    LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + oinsideSize;
                }
            }
            // SASIZE adds the same GetSizeText line independently, so turning on both SIZE and
            // SASIZE for an object other than a roof curb shows that size twice.
            if (thisLabel.Children.ContainsKey("SASIZE") && thisLabel.Children["SASIZE"])
            {
                string oinsideSize = GetSizeText(thisDtObjectBase, false, 1);

                LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + oinsideSize;
            }

            // EQTOPELEV and EQTOPELEVATION both add the top elevation, so setting both adds it
            // twice; EQBOTELEV and EQELEVATION both add the bottom elevation in the same way.
            if (thisLabel.Children.ContainsKey("EQTOPELEV") && thisLabel.Children["EQTOPELEV"])
            {
                LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + topElev;
                hasElevationLine = true;
            }

            if (thisLabel.Children.ContainsKey("EQTOPELEVATION") && thisLabel.Children["EQTOPELEVATION"])
            {
                LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + topElev;
                hasElevationLine = true;
            }

            if (thisLabel.Children.ContainsKey("EQCLELEV") && thisLabel.Children["EQCLELEV"])
            {
                LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + centerLineElev;
                hasElevationLine = true;
            }

            if (thisLabel.Children.ContainsKey("EQBOTELEV") && thisLabel.Children["EQBOTELEV"])
            {
                LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + bottomElev;
                hasElevationLine = true;
            }

            if (thisLabel.Children.ContainsKey("EQELEVATION") && thisLabel.Children["EQELEVATION"])
            {
                LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + bottomElev;
                hasElevationLine = true;
            }

            // Unlike in the air-distribution builders, the CFM value gets a " CFM" suffix, so
            // "450" becomes "450 CFM".
            if (thisLabel.Children.ContainsKey("CFM") && thisLabel.Children["CFM"])
            {
                if (thisDtObjectBase.Props.ContainsKey("CFM") && thisDtObjectBase.Props["CFM"] != "")
                {
                    LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + thisDtObjectBase.Props["CFM"] + " CFM";
                }
            }


            // The offset note goes last, after CFM, and only when an elevation line was added and
            // GetElevOffset produced text.
            if (hasElevationLine & !String.IsNullOrEmpty(elevOffsetText))
            {
                LabelText = System.Environment.NewLine + LabelText + System.Environment.NewLine + elevOffsetText;
            }

        } //AddChildText

    } //class LabelUtilities

} //namespace SolteNo.Labels

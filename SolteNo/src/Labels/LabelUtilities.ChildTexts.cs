/*
 * Appends extra lines of text below a label's main text, one for each entry switched on in the
 * label's Children map. The main text is passed by reference and grown in place. AddChildText
 * walks the keys in the order Children gives them and switches on each one to handle parts, hole
 * openings and I-beams, writing "N/A" when a child cannot be produced. The two opening methods
 * instead test a fixed list of keys in a fixed order and collect their lines in a local buffer
 * joined by line breaks. They attach that buffer only when it is non-empty. Elevations are shifted
 * by an elevation offset and shown with T, B or CL prefixes, and opening lengths can be reduced by
 * the WallOpeningExtAdj user setting.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using SolteNo.CoreClasses;
using SolteNo.CoreInterfaces;
using SolteNo.SyroDexClasses;
using SolteNo.Enumerations;
using SolteNo.StructureKit;
using SolteNo.StructureKit.Parts;
using SolteNo.Utilities;

namespace SolteNo.Labels
{
    /// <summary>
    /// Class LabelUtilities.
    /// </summary>
    public static partial class LabelUtilities
    {
        #region Public Methods

        /// <summary>
        /// Adds the child text.
        /// </summary>
        /// <param name="labelable">The labelable.</param>
        /// <param name="ent">The ent.</param>
        /// <param name="label">The label.</param>
        /// <param name="ParentText">The parent text.</param>
        public static void AddChildText(ILabel labelable, Entity ent, SyncLabel label, ref string ParentText)
        {
            // Check to see if there are any children
            if (label.Children == null) return;

            // For each child in the child list
            foreach (string key in label.Children.Keys)
            {
                // Only keys whose flag is true produce a line; a false flag skips the key
                // entirely, so no "N/A" line is written for it.
                if (label.Children[key])
                {
                    // "N/A" is the fallback and is non-empty, so it is still appended. It stays
                    // when the key matches no case or when a case breaks early because the
                    // labelable has the wrong type, and the catch below restores it when a step
                    // throws.
                    string ChildText = "N/A";

                    try
                    {
                        // The key is upper-cased before matching, so keys are matched without
                        // regard to case; every case label is upper case.
                        switch (key.ToUpper())
                        {
                            case "TOP_ELEVATION":
                                {
                                    // Non-Part3d labelables break out here and leave the "N/A"
                                    // fallback in place.
                                    if (labelable is Part3d == false) break;

                                    var thisPart = (Part3d)labelable;

                                    // The offset is read fresh for every elevation child and
                                    // subtracted, so shown elevations are measured from that
                                    // offset rather than from zero.
                                    double eoffset = ElevationOffset.Get();
                                    // Example: an extents top of 112.5 with an offset of 100 gives
                                    // a top elevation of 12.5.
                                    double topElev = Extents.GetTopElevation(ent) - eoffset;
                                    string sign = Converter.DistanceToString(topElev, DistanceUnitFormat.Architectural, 1);

                                    // Metric drawings replace the architectural text with the
                                    // value rounded to a whole number. Math.Round sends midpoints
                                    // to the even neighbour, so 12.5 shows as 12 and 13.5 as 14.
                                    if (Units.IsDrawingMetric)
                                    {
                                        sign = Math.Round(topElev).ToString();
                                    }

                                    // Negative values get no "+" because the number text supplies
                                    // the minus sign, as in the metric case where -3.6 rounds to
                                    // -4 and gives "T-4". Zero and positive values get "T+", for
                                    // example "T+12".
                                    if (topElev < 0)
                                    {
                                        ChildText = "T" + sign;
                                    }
                                    else
                                    {
                                        ChildText = "T+" + sign;
                                    }                                    
                                    

                                    break;
                                }
                            case "BOTTOM_ELEVATION":
                                {
                                    if (labelable is Part3d == false) break;

                                    var thisPart = (Part3d)labelable;

                                    double eoffset = ElevationOffset.Get();
                                    // Same scheme as the top case, using the bottom of the
                                    // entity's extents and a "B" prefix.
                                    double bottomElev = Extents.GetBottomElevation(ent) - eoffset;
                                    string sign = Converter.DistanceToString(bottomElev, DistanceUnitFormat.Architectural, 1);

                                    if (Units.IsDrawingMetric)
                                    {
                                        sign = Math.Round(bottomElev).ToString();
                                    }

                                    if (bottomElev < 0)
                                    {
                                        ChildText = "B" + sign;
                                    }
                                    else
                                    {
                                        ChildText = "B+" + sign;
                                    }

                                    
                                    break;
                                }
                            case "CENTER_ELEVATION":
                                {
                                    if (labelable is Part3d == false) break;

                                    var thisPart = (Part3d)labelable;

                                    double eoffset = ElevationOffset.Get();
                                    // Same scheme again, using the extents' center elevation and a
                                    // "CL" prefix. For example, a metric center of 7.4 after the
                                    // offset gives "CL+7".
                                    double centerElev = Extents.GetCenterElevation(ent) - eoffset;
                                    string sign = Converter.DistanceToString(centerElev, DistanceUnitFormat.Architectural, 1);

                                    if (Units.IsDrawingMetric)
                                    {
                                        sign = Math.Round(centerElev).ToString();
                                    }

                                    if (centerElev < 0)
                                    {
                                        ChildText = "CL" + sign;
                                    }
                                    else
                                    {
                                        ChildText = "CL+" + sign;
                                    }
                                    


                                    break;
                                }
                            case "LENGTH":
                                {
                                    // Length applies to any Part3d. Metric drawings round it to
                                    // whole units and others to one decimal before any adjustment.
                                    if (labelable is Part3d == false) break;

                                    var thisPart = (Part3d)labelable;

                                    // Metric drawings show whole units, others show 1 decimal


                                    double length = Math.Round(thisPart.Length, Units.IsDrawingMetric ? 0 : 1);
                                    //Check for Wall extAdj
                                    var wallOpeningExtAdj = UserData.GetDouble("WallOpeningExtAdj", 0);
                                    // The adjustment is subtracted after rounding and only for
                                    // hole openings whose normal equals the Z axis. Example: a
                                    // non-metric length of 48.04 rounds to 48.0, an adjustment of
                                    // 0.5 leaves 47.5, and the line reads "47.5 LG." with the
                                    // default suffix.
                                    if (wallOpeningExtAdj != 0)
                                    { //see if it's applicable
                                        if (thisPart is HoleOpening && thisPart.Normal == Vector3d.ZAxis)
                                        {
                                            length -= wallOpeningExtAdj;
                                        }
                                    }

                                    // The suffix comes from the OpeningLengthSuffix setting,
                                    // default "LG.", and always follows a single space in this
                                    // method.
                                    ChildText = length.ToString() + " " + UserData.GetString("OpeningLengthSuffix", "LG.");
                                    break;
                                }
                            case "OPENING_TYPE":
                                {
                                    // Only hole openings carry an opening type; other labelables
                                    // leave "N/A".
                                    if (labelable is HoleOpening == false) break;

                                    var thisHole = (HoleOpening)labelable;
                                    // Vertical holes use the slab text and all others the wall
                                    // text; either string is added exactly as stored.
                                    if (thisHole.IsVertical)
                                    {
                                        ChildText = thisHole.SlabText;
                                    }
                                    else
                                    {
                                        ChildText = thisHole.WallText;
                                    }

                                    break;
                                }
                            case "IBEAM_WEIGHT":
                                {
                                    if (labelable is IBeam == false) break;

                                    var thisIBeam = (IBeam)labelable;
                                    // A null or empty size breaks out with ChildText still "N/A",
                                    // so an "N/A" line is added.
                                    if (string.IsNullOrEmpty(thisIBeam.Size)) break;

                                    // Now get the Weight from the Description (i.e. W12x22)
                                    string weight = thisIBeam.Size;

                                    // The weight is everything after the first lowercase 'x' in
                                    // the size, so "W12x22" gives "22". Without a lowercase 'x',
                                    // IndexOf returns -1 and Remove(0, 0) removes nothing, so the
                                    // whole size is used.
                                    int thisIndex = weight.IndexOf('x');
                                    weight = weight.Remove(0, thisIndex + 1);



                                    // The weight is spliced onto the end of the first line of the
                                    // parent text rather than added as a new line. For example, a
                                    // first line of "W12" becomes "W12X22". Lines appended earlier
                                    // by other children stay below it.
                                    if (ParentText.Contains(Environment.NewLine))
                                    {
                                        ParentText = ParentText.Insert(ParentText.IndexOf(Environment.NewLine), "X" + weight);
                                    }
                                    else
                                    {
                                        ParentText = ParentText + "X" + weight;
                                    }

                                    // Emptying the child text stops the usual new line from being
                                    // added, since the weight is already part of ParentText.
                                    ChildText = "";
                                    break;
                                }
                            case "SYSTEM_NAME":
                                {
                                    if (labelable is Part3d == false) break;

                                    var thisPart = (Part3d)labelable;
                                    // A part with no SystemName property keeps the "N/A" fallback.
                                    if (thisPart.Props.ContainsKey("SystemName") == false) break;

                                    ChildText = thisPart.Props["SystemName"];
                                    break;
                                }
                            case "EQELEVATION":
                                {
                                    string bottomElevText = "";
                                    string topElevText = "";
                                    string _txt = "";
                                    string _s = "";
                                    // GetElevOffset supplies the offset that GetElevationTexts
                                    // uses. Only the resulting bottom text is shown here, prefixed
                                    // by the ElevBottomPrefix setting, default "B".
                                    double offset = GetElevOffset(ent, ref _s);
                                    GetElevationTexts(ent, ref topElevText, ref bottomElevText, ref _txt, offset);
                                    bottomElevText = bottomElevText.Insert(0, UserData.GetString("ElevBottomPrefix", "B"));
                                    ChildText = bottomElevText;
                                    break;
                                }
                            case "EQTOPELEVATION":
                                {
                                    string bottomElevText = "";
                                    string topElevText = "";
                                    string _txt = "";
                                    string _s = "";
                                    double offset = GetElevOffset(ent, ref _s);

                                    // Mirrors EQELEVATION but shows the top text with the
                                    // ElevTopPrefix setting, default "T".
                                    GetElevationTexts(ent, ref topElevText, ref bottomElevText, ref _txt, offset);
                                    topElevText = topElevText.Insert(0, UserData.GetString("ElevTopPrefix", "T"));
                                    ChildText = topElevText;
                                    break;
                                }
                        }
                    }
                    catch
                    {
                        // An exception inside any case yields an "N/A" line instead of stopping
                        // the whole label. Any change a case already made to ParentText is kept.
                        ChildText = "N/A";
                    }

                    // Make sure it isn't an empty string
                    if (!string.IsNullOrEmpty(ChildText))
                    {
                        // Add the child text to the parent
                        ParentText = ParentText + Environment.NewLine + ChildText;
                    }


                }
            }
        }

        /// <summary>
        /// Builds an opening label from a DtObject in a fixed order: SIZE, SYSTEM_NAME, LENGTH,
        /// then top, bottom and center elevations, the offset text, and STRUCTURALTYPE. The key
        /// order in Children has no effect. Each piece is preceded by a line break only when the
        /// buffer already holds text, so the first piece starts on the first line.
        /// </summary>
        public static void AddChildTextOpening(DtObject thisDtObject, Entity thisEntity, SyncLabel thisLabel, ref string ParentText)
        {
            ////// Check to see if there are any children
            if (thisLabel.Children == null) return;

            var topElevText = "";
            var bottomElevText = "";
            var centerElevText = "";
            string s = "";
            // The offset and the three elevation texts are computed once, before any key is
            // checked, and are shared by every elevation child below. GetElevOffset also fills s
            // with a text that is shown later when an elevation child is on.
            double eoffset = GetElevOffset(thisEntity, thisDtObject, ref s);
            GetElevationTexts(thisDtObject, thisEntity, ref topElevText, ref bottomElevText, ref centerElevText, eoffset);

            string _txt = "";

            // A key counts only when it is present and its flag is true; absent keys are treated
            // as off.
            if (thisLabel.Children.ContainsKey("SIZE") && thisLabel.Children["SIZE"] == true)
            {
                if (thisDtObject != null)//For Hole (openings) only the dtObject passed, 
                    //not the Entity that derives from P3d or DTObj
                {
                    // Comparing the null-conditional result to true treats a missing property as
                    // absent, so the size simply contributes nothing.
                    if (thisDtObject?.Props.ContainsKey("OpeningSize") == true)
                    {
                        _txt += thisDtObject?.Props["OpeningSize"];
                    }
                }
            }
            if (thisLabel.Children.ContainsKey("SYSTEM_NAME") && thisLabel.Children["SYSTEM_NAME"] == true)
            {
                if (thisDtObject != null)
                {
                    if (_txt.Length > 0)
                    {
                        _txt += Environment.NewLine;
                    }

                    if (thisDtObject.Props.ContainsKey("SystemName"))
                    {

                        _txt += thisDtObject.Props["SystemName"];
                    }
                }
            }
            if (thisLabel.Children.ContainsKey("LENGTH") && thisLabel.Children["LENGTH"] == true)
            {
                // If the OPENINGS Length is accounting for the thickness of the wall hosting this Opening
                // you need to subtract  it from the Total Length below

                if (thisDtObject != null)//For Hole (openings) only the dtObject passed, 
                    //not the Entity that derives from P3d or DTObj
                {
                    // The opening's first dimension is the length shown.
                    var _length = thisDtObject.Dims.Length1;
                    //Check for Wall extAdj
                    var _wallOpeningExtAdj = UserData.GetDouble("WallOpeningExtAdj", 0);
                    if (_wallOpeningExtAdj != 0)
                    { //see if it's applicable
                        // The wall adjustment applies only when the object name contains "WALL",
                        // compared case-sensitively.
                        if (thisDtObject.ObjectName.Contains("WALL"))
                        {
                            _length -= _wallOpeningExtAdj;
                        }
                    }
                    if (_txt.Length > 0)
                    {
                        _txt += Environment.NewLine;
                    }
                    string suffix = " ";
                    // A suffix beginning with a double quote is written with no space, so an inch
                    // mark attaches directly to the number; any other suffix is separated by a
                    // space, as in "36 LG.".
                    if (UserData.GetString("OpeningLengthSuffix", "LG.").StartsWith("\""))
                    {
                        suffix = "";
                    }
                    // Convert the number to a label string in the current units
                    ConversionType units = UserData.GetConversionType("CurrConversionType", ConversionType.Invalid);

                    // The current conversion type from user settings, the class's
                    // FractionDisplayType and the OpeningDispRounding setting (default 0.5) are
                    // all passed to ConvertToLabel to turn the length into text.
                    double dispRound = UserData.GetDouble("OpeningDispRounding", 0.5);
                    _txt += ConvertToLabel(_length, units, FractionDisplayType, dispRound, true);
                    _txt += suffix + UserData.GetString("OpeningLengthSuffix", "LG.");
                }
            }
            if (thisLabel.Children.ContainsKey("TOP_ELEVATION") && thisLabel.Children["TOP_ELEVATION"] == true)
            {

                if (thisDtObject != null)//For Hole (openings) only the dtObject passed, 
                    //not the Entity that derives from P3d or DTObj
                {

                    double topElev = 0;
                    if (thisDtObject.ObjectName.Contains("SLAB")) topElev = thisDtObject.Location.Z + thisDtObject.Dims.Length1 - eoffset;
                    else if (thisDtObject.ObjectName.Contains("ROUND")) topElev = thisDtObject.Location.Z + thisDtObject.Dims.Length2 / 2 - eoffset;
                    else topElev = thisDtObject.Location.Z + thisDtObject.Dims.Length3 / 2 - eoffset;

                    string sign = Converter.DistanceToString(topElev, DistanceUnitFormat.Architectural, 1);
                    if (Units.IsDrawingMetric)
                    {
                        topElev = Math.Round(topElev);
                        sign = topElev.ToString();
                    }
                    if (_txt.Length > 0)
                    {
                        _txt += Environment.NewLine;
                    }

                    // The line written is the ElevTopPrefix setting, default "T", followed by
                    // topElevText, which GetElevationTexts produced at the start of the method.
                    if (topElev < 0)
                    {
                        _txt += UserData.GetString("ElevTopPrefix", "T");
                        _txt += topElevText;
                    }
                    else
                    {
                        _txt += UserData.GetString("ElevTopPrefix", "T");
                        _txt += topElevText;
                    }
                }
            }
            if (thisLabel.Children.ContainsKey("BOTTOM_ELEVATION") && thisLabel.Children["BOTTOM_ELEVATION"] == true)
            {

                if (thisDtObject != null)//For Hole (openings) only the dtObject passed, 
                   //not the Entity that derives from P3d or DTObj
                {

                    double bottomElev = 0;
                    if (thisDtObject.ObjectName.Contains("SLAB")) bottomElev = thisEntity.GeometricExtents.MinPoint.Z - eoffset;
                    else if (thisDtObject.ObjectName.Contains("ROUND")) bottomElev = thisDtObject.Location.Z - thisDtObject.Dims.Length2 / 2 - eoffset;
                    else bottomElev = thisDtObject.Location.Z - thisDtObject.Dims.Length3 / 2 - eoffset;
                    string sign = Converter.DistanceToString(bottomElev, DistanceUnitFormat.Architectural, 1);
                    if (Units.IsDrawingMetric)
                    {
                        bottomElev = Math.Round(bottomElev);
                        sign = bottomElev.ToString();
                    }
                    if (_txt.Length > 0)
                    {
                        _txt += Environment.NewLine;
                    }

                    // The bottom line is the ElevBottomPrefix setting, default "B", followed by
                    // bottomElevText from the same earlier call.
                    if (bottomElev < 0)
                    {
                        _txt += UserData.GetString("ElevBottomPrefix", "B");
                        _txt += bottomElevText;
                    }
                    else
                    {
                        _txt += UserData.GetString("ElevBottomPrefix", "B");
                        _txt += bottomElevText;
                    }
                }
            }
            if (thisLabel.Children.ContainsKey("CENTER_ELEVATION") && thisLabel.Children["CENTER_ELEVATION"] == true)
            {

                if (thisDtObject != null)//For Hole (openings) only the dtObject passed, 
                   //not the Entity that derives from P3d or DTObj
                {
                    double centerElev = 0;
                    centerElev = thisDtObject.Location.Z - eoffset;
                    string sign = Converter.DistanceToString(centerElev, DistanceUnitFormat.Architectural, 1);
                    if (Units.IsDrawingMetric)
                    {
                        centerElev = Math.Round(centerElev);
                        sign = centerElev.ToString();
                    }
                    if (_txt.Length > 0)
                    {
                        _txt += Environment.NewLine;
                    }

                    // The center line is the ElevClPrefix setting, default "CL", followed by
                    // centerElevText.
                    if (centerElev < 0)
                    {
                        _txt += UserData.GetString("ElevClPrefix", "CL");
                        _txt += centerElevText;
                    }
                    else
                    {
                        _txt += UserData.GetString("ElevClPrefix", "CL");
                        _txt += centerElevText;
                    }
                }
            }

            // The text returned through s becomes its own line after the elevation lines. It is
            // shown only when at least one of the three elevation children is on, so labels
            // without elevations never show it.
            if (s != "")
            {
                if ((thisLabel.Children.ContainsKey("CENTER_ELEVATION") && thisLabel.Children["CENTER_ELEVATION"]) ||
                    (thisLabel.Children.ContainsKey("TOP_ELEVATION") && thisLabel.Children["TOP_ELEVATION"]) ||
                    (thisLabel.Children.ContainsKey("BOTTOM_ELEVATION") && thisLabel.Children["BOTTOM_ELEVATION"]))
                {
                    if (_txt.Length > 0)
                    {
                        _txt += Environment.NewLine;
                    }
                    _txt += s;
                }

            }

            // The structural type comes last, after the offset text.
            if (thisLabel.Children.ContainsKey("STRUCTURALTYPE") && thisLabel.Children["STRUCTURALTYPE"] == true)
            {

                if (thisDtObject != null)//For Hole (openings) only the dtObject passed, 
                                         //not the Entity that derives from P3d or DTObj
                {
                    if (_txt.Length > 0)
                    {
                        _txt += Environment.NewLine;
                    }

                    if (thisDtObject.Props.ContainsKey("StructuralType"))
                    {
                        _txt += thisDtObject.Props["StructuralType"];
                    }
                }
            }

            // Make sure it isn't an empty string
            if (_txt != string.Empty)
            {
                // Add the child text to the parent
                ParentText = ParentText + Environment.NewLine + _txt;
            }
        }

        /// <summary>
        /// Adds the child text (overload for SK opening parts).
        /// </summary>
        /// <param name="labelable">The labelable.</param>
        /// <param name="thisEntity">The entity.</param>
        /// <param name="thisLabel">The label.</param>
        /// <param name="ParentText">The parent text.</param>
        public static void AddChildTextOpeningSK(ILabel labelable, Entity thisEntity, SyncLabel thisLabel, ref string ParentText)
        {

            ////// Check to see if there are any children
            if (thisLabel.Children == null) return;

            // Builds an opening label from a structure-kit part in the fixed order SYSTEM_NAME,
            // LENGTH, top, bottom and center elevations, then OPENING_TYPE. A labelable that is
            // not a Part3d skips the Part3d pieces without writing "N/A".
            string _txt = "";
            
            if (thisLabel.Children.ContainsKey("SYSTEM_NAME") && thisLabel.Children["SYSTEM_NAME"] == true)
            {
                if(labelable is Part3d)
                {
                    var p3d = (Part3d)labelable;
                    if (p3d.Props.ContainsKey("SystemName"))
                    {
                    
                        _txt += p3d.Props["SystemName"];
                    }
                }
            }
            if (thisLabel.Children.ContainsKey("LENGTH") && thisLabel.Children["LENGTH"] == true)
            {
                // If the OPENINGS Length is accounting for the thickness of the wall hosting this Opening
                // you need to subtract  it from the Total Length below

                if (labelable is Part3d)//For Hole (openings) only the dtObject passed, 
                                        //not the Entity that derives from P3d or DTObj
                {
                    var p3d = (Part3d)labelable;
                    // Length is rounded to one decimal whatever the drawing units. The adjustment
                    // is then subtracted for any part whose normal equals the Z axis, not just
                    // holes. Example: 36.04 rounds to 36.0, an adjustment of 0.5 gives 35.5, and
                    // the line reads "35.5 LG." with the default suffix.
                    var _length = Math.Round(p3d.Length,1);
                    //Check for Wall extAdj
                    var _wallOpeningExtAdj = UserData.GetDouble("WallOpeningExtAdj", 0);
                    if (_wallOpeningExtAdj != 0)
                    { //see if it's applicable
                        if (p3d.Normal == Vector3d.ZAxis)
                        {
                            _length -= _wallOpeningExtAdj;
                        }
                    }
                    if (_txt.Length > 0)
                    {
                        _txt += Environment.NewLine;
                    }
                    string suffix = " ";
                    // Same suffix rule as the DtObject overload: a suffix starting with a double
                    // quote gets no separating space.
                    if (UserData.GetString("OpeningLengthSuffix","LG.").StartsWith("\""))
                    {
                        suffix = "";
                    }
                    _txt += _length.ToString() + suffix +
                        UserData.GetString("OpeningLengthSuffix", "LG.");
                }
            }
            if (thisLabel.Children.ContainsKey("TOP_ELEVATION") && thisLabel.Children["TOP_ELEVATION"] == true)
            {

                if (labelable is Part3d)//For Hole (openings) only the dtObject passed, 
                   //not the Entity that derives from P3d or DTObj
                {
                    var p3d = (Part3d)labelable;

                    double eoffset = ElevationOffset.Get();
                    // The top comes from the part's TopLocation rather than the entity's extents,
                    // and the prefixes here are the fixed "T", "B" and "CL", not the user-setting
                    // prefixes. With metric units, a top of 3.2 after the offset shows as "T+3".
                    double topElev = p3d.TopLocation.Z - eoffset;

                    string sign = Converter.DistanceToString(topElev, DistanceUnitFormat.Architectural, 1);
                    if (Units.IsDrawingMetric)
                    {
                        topElev = Math.Round(topElev);
                        sign = topElev.ToString();
                    }
                    if (_txt.Length > 0)
                    {
                        _txt += Environment.NewLine;
                    }

                    // Zero and positive values get an explicit "+"; negative values rely on the
                    // number text to supply the minus sign.
                    if (topElev < 0)
                    {
                        _txt += "T" + sign;
                    }
                    else
                    {
                        _txt += "T+" + sign;
                    }
                }
            }
            if (thisLabel.Children.ContainsKey("BOTTOM_ELEVATION") && thisLabel.Children["BOTTOM_ELEVATION"] == true)
            {

                if (labelable is Part3d)//For Hole (openings) only the dtObject passed, 
                   //not the Entity that derives from P3d or DTObj
                {
                    var p3d = (Part3d)labelable;

                    double eoffset = ElevationOffset.Get();
                    double bottomElev = 0;
                    // The bottom comes from BottomLocation and follows the same offset, rounding
                    // and sign rules as the top.
                    bottomElev = p3d.BottomLocation.Z - eoffset;
                    string sign = Converter.DistanceToString(bottomElev, DistanceUnitFormat.Architectural, 1);
                    if (Units.IsDrawingMetric)
                    {
                        bottomElev = Math.Round(bottomElev);
                        sign = bottomElev.ToString();
                    }
                    if (_txt.Length > 0)
                    {
                        _txt += Environment.NewLine;
                    }

                    if (bottomElev < 0)
                    {
                        _txt += "B" + sign;
                    }
                    else
                    {
                        _txt += "B+" + sign;
                    }
                }
            }
            if (thisLabel.Children.ContainsKey("CENTER_ELEVATION") && thisLabel.Children["CENTER_ELEVATION"] == true)
            {

                if (labelable is Part3d)//For Hole (openings) only the dtObject passed, 
                   //not the Entity that derives from P3d or DTObj
                {
                    var p3d = (Part3d)labelable;
                    double eoffset = ElevationOffset.Get();
                    double centerElev = 0;
                    // The center is half the depth below the top. For example, a top of 10, a
                    // depth of 4 and a zero offset give 8, shown in metric as "CL+8".
                    centerElev = p3d.TopLocation.Z - (p3d.Depth / 2) - eoffset;
                    string sign = Converter.DistanceToString(centerElev, DistanceUnitFormat.Architectural, 1);
                    if (Units.IsDrawingMetric)
                    {
                        centerElev = Math.Round(centerElev);
                        sign = centerElev.ToString();
                    }
                    if (_txt.Length > 0)
                    {
                        _txt += Environment.NewLine;
                    }

                    if (centerElev < 0)
                    {
                        _txt += "CL" + sign;
                    }
                    else
                    {
                        _txt += "CL+" + sign;
                    }
                }
            }

            // The opening type goes last and needs a HoleOpening. Vertical holes show the slab
            // text and others the wall text.
            if (thisLabel.Children.ContainsKey("OPENING_TYPE") && thisLabel.Children["OPENING_TYPE"] == true)
            {

                if (labelable is HoleOpening)
                {
                    var thisHole = (HoleOpening)labelable;
                    if (_txt.Length > 0)
                    {
                        _txt += Environment.NewLine;
                    }
                    if (thisHole.IsVertical)
                    {
                        _txt += thisHole.SlabText;
                    }
                    else
                    {
                        _txt += thisHole.WallText;
                    }
                }
            }

            // Make sure it isn't an empty string
            if (_txt != string.Empty)
            {
                // Add the child text to the parent
                ParentText = ParentText + Environment.NewLine + _txt;
            }
        }
        #endregion
    }
}

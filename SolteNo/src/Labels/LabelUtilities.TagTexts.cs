/*
 * Builds the text shown in tag labels on drawing objects. GetLabelText_TAG picks a format by
 * ObjectType. It reads sizes from the object's Dims and its first keyed connection, converts or
 * rounds them according to the current conversion setting, and joins them with fixed prefixes and
 * suffixes and the object's property values. AddChildText adds to a caller's label string passed
 * by ref: either a specialised routine does the whole job, chosen by label name, or one line is
 * added for each enabled entry in the label's Children map. Both methods read their display
 * settings from UserData on every call, so a changed setting takes effect the next time a label is
 * built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using SolteNo.CoreClasses;
using SolteNo.Utilities;
using SolteNo.SyroDexClasses;
using SolteNo.Enumerations;
using System.Drawing.Text;
using static SolteNo.Utilities.FontHelper;

namespace SolteNo.Labels
{
    public static partial class LabelUtilities
    {
        /// <summary>
        /// Returns the tag text for one object. Sleeve-type objects get size, thickness and option
        /// text. Access doors, motor operated dampers, backdraft dampers, louvers and ceiling
        /// access panels get a size plus a suffix. A few types return fixed or configured text, and
        /// any other type falls back to its SystemName property. For the sleeve types, an exception
        /// while reading Dims or ObjectName ends the call with the text "N/A" instead of a partial
        /// label.
        /// </summary>
        internal static String GetLabelText_TAG(DtObject thisDtdObjectBase)
        {
            // Settings are read on every call and use these defaults when unset: Imp_Imp
            // conversion, 10 for the imperial-to-metric rounding argument, 0.25 for the
            // metric-to-imperial and size rounding, and 0.5 for the general rounding that applies
            // only to thickness.
            ConversionType CurrConversionType = UserData.GetConversionType("CurrConversionType", ConversionType.Imp_Imp);
            Double ImpToMetDispRounding = UserData.GetDouble("ImpToMetDispRounding", 10);
            Double MetToImpDispRounding = UserData.GetDouble("MetToImpDispRounding", 0.25);
            Double SizeDispRounding = UserData.GetDouble("SizeDispRounding", 0.25);
            Double GenDispRounding = UserData.GetDouble("GenDispRounding", 0.5);
            // Collects the label piece by piece. The sleeve-type branches start it with a type
            // prefix and then add size, thickness and options to it.
            String TxtPortion = "";
            switch (thisDtdObjectBase.ObjectType)
            {
                // Five object types share one body, and the prefix is chosen inside it. FD and MFD
                // both produce "FD ", FSD produces "F/SD ", SecurityBarrier produces "SB " and SD
                // produces "SD ".
                case ObjectType.FD:
                case ObjectType.FSD:
                case ObjectType.SD:
                case ObjectType.SecurityBarrier:
                case ObjectType.MFD:
                    if (thisDtdObjectBase.ObjectType == ObjectType.FD)
                        TxtPortion = "FD ";
                    else if (thisDtdObjectBase.ObjectType == ObjectType.FSD)
                        TxtPortion = "F/SD ";
                    else if (thisDtdObjectBase.ObjectType == ObjectType.MFD)
                        TxtPortion = "FD ";
                    else if (thisDtdObjectBase.ObjectType == ObjectType.SecurityBarrier)
                        TxtPortion = "SB ";
                    else
                        TxtPortion = "SD ";
                    String options = "";
                    thisDtdObjectBase.Props.TryGetValue("Options", out options);
                    // A value of "N/A" or an empty Options value adds nothing. Any other value
                    // gets a leading space so it sits after the size or the SLV word; for example,
                    // an Options value of X ends the label with " X".
                    if (options == "N/A" | String.IsNullOrEmpty(options))
                        options = "";
                    else
                        options = " " + options;
                    double offsetTop = 0.0;
                    double offsetBottom = 0.0;
                    double offsetRight = 0.0;
                    double offsetLeft = 0.0;
                    double thickness = 0.0;
                    // SD objects skip this read, so for them thickness and all four offsets stay 0
                    // and the outer size below equals the bare connection size.
                    if (thisDtdObjectBase.ObjectType != ObjectType.SD)
                    {
                        // Any exception while reading Length1, ObjectName or the offsets returns
                        // "N/A" for the whole tag, not a label with zero values.
                        try
                        {
                            thickness = thisDtdObjectBase.Dims.Length1;
                            // The match is case-insensitive because ObjectName is uppercased
                            // first. A name containing TRUE ROUND keeps every offset at 0, so its
                            // outer diameter equals the connection diameter.
                            if (!thisDtdObjectBase.ObjectName.ToUpper().Contains("TRUE ROUND"))
                            {
                                offsetTop = thisDtdObjectBase.Dims.OffsetTop1;
                                offsetBottom = thisDtdObjectBase.Dims.OffsetBottom1;
                                offsetRight = thisDtdObjectBase.Dims.OffsetRight1;
                                offsetLeft = thisDtdObjectBase.Dims.OffsetLeft1;
                            }
                        }
                        catch
                        {
                            return "N/A";
                        }
                    }
                    double width = 0.0;
                    double height = 0.0;
                    // When a connection reports Width or Depth as NaN, its Diameter is used for
                    // that axis instead. A connection with NaN width and depth and a diameter of
                    // 12 gives a width and height of 12 each.
                    width = !Double.IsNaN(thisDtdObjectBase.Connections[1].Width) ? thisDtdObjectBase.Connections[1].Width : thisDtdObjectBase.Connections[1].Diameter;
                    height = !Double.IsNaN(thisDtdObjectBase.Connections[1].Depth) ? thisDtdObjectBase.Connections[1].Depth : thisDtdObjectBase.Connections[1].Diameter;
                    Double dim1Width = 0.0;
                    Double dim1Height = 0.0;
                    // The outer size is the connection size plus the offsets on each side. A width
                    // of 12 with left and right offsets of 1 each gives dim1Width 14, and a height
                    // of 10 with top and bottom offsets of 0.5 each gives dim1Height 11.
                    dim1Width = width + offsetLeft + offsetRight;
                    dim1Height = height + offsetTop + offsetBottom;
                    // Both imperial-to-metric modes take this path. The flag passed to
                    // ConvertImpMet is true only for Imp_MetS, and the last argument is the
                    // ImpToMetDispRounding setting. All five values, thickness included, go
                    // through the same call.
                    if (CurrConversionType == ConversionType.Imp_MetH | CurrConversionType == ConversionType.Imp_MetS)
                    {
                        height = ConvertImpMet(height, CurrConversionType == ConversionType.Imp_MetS, ImpToMetDispRounding);
                        width = ConvertImpMet(width, CurrConversionType == ConversionType.Imp_MetS, ImpToMetDispRounding);
                        dim1Width = ConvertImpMet(dim1Width, CurrConversionType == ConversionType.Imp_MetS, ImpToMetDispRounding);
                        dim1Height = ConvertImpMet(dim1Height, CurrConversionType == ConversionType.Imp_MetS, ImpToMetDispRounding);
                        thickness = ConvertImpMet(thickness, CurrConversionType == ConversionType.Imp_MetS, ImpToMetDispRounding);
                    }
                    else if (CurrConversionType == ConversionType.Met_ImpH | CurrConversionType == ConversionType.Met_ImpS)
                    {
                        // Both metric-to-imperial modes take this path in the same way. The flag
                        // is true only for Met_ImpS, and MetToImpDispRounding is passed as the
                        // last argument.
                        height = ConvertMetImp(height, CurrConversionType == ConversionType.Met_ImpS, MetToImpDispRounding);
                        width = ConvertMetImp(width, CurrConversionType == ConversionType.Met_ImpS, MetToImpDispRounding);
                        dim1Width = ConvertMetImp(dim1Width, CurrConversionType == ConversionType.Met_ImpS, MetToImpDispRounding);
                        dim1Height = ConvertMetImp(dim1Height, CurrConversionType == ConversionType.Met_ImpS, MetToImpDispRounding);
                        thickness = ConvertMetImp(thickness, CurrConversionType == ConversionType.Met_ImpS, MetToImpDispRounding);
                    }
                    else
                    {
                        // In the non-converting modes each size snaps to the nearest multiple of
                        // SizeDispRounding. With 0.25, 12.3 / 0.25 = 49.2, which rounds to 49 and
                        // gives 12.25. Math.Round rounds halves to even by default, so 12.125 /
                        // 0.25 = 48.5 rounds to 48 and gives 12.
                        height = (Math.Round(height / SizeDispRounding, 0)) * SizeDispRounding;
                        width = (Math.Round(width / SizeDispRounding, 0)) * SizeDispRounding;
                        dim1Width = (Math.Round(dim1Width / SizeDispRounding, 0)) * SizeDispRounding;
                        dim1Height = (Math.Round(dim1Height / SizeDispRounding, 0)) * SizeDispRounding;
                        // Thickness snaps to GenDispRounding instead of the size step. With 0.5,
                        // 1.3 / 0.5 = 2.6, which rounds to 3 and gives 1.5.
                        thickness = (Math.Round(thickness / GenDispRounding, 0)) * GenDispRounding;
                    }
                    // For SD the size goes on a second line under "SD ", followed by the options,
                    // with no thickness or SLV. A name containing TRUE ROUND gives the size, a
                    // diameter glyph for the current font and " OD". SPIRAL gives width x height
                    // OD, and ROUND gives the size with a diameter glyph. Any other name is
                    // written height x width when Dims.Angle1 is exactly 0, 180 or 360, and width
                    // x height otherwise.
                    if (thisDtdObjectBase.ObjectType == ObjectType.SD)
                    {
                        // The order of these name tests matters: a name containing TRUE ROUND also
                        // contains ROUND, so the TRUE ROUND test has to come first.
                        if (thisDtdObjectBase.ObjectName.ToUpper().Contains("TRUE ROUND"))
                            TxtPortion = TxtPortion + Environment.NewLine + dim1Width.ToString() + Diameter(CurrEnablerFont) + " OD" + options;
                        else if (thisDtdObjectBase.ObjectName.ToUpper().Contains("SPIRAL"))
                            TxtPortion = TxtPortion + Environment.NewLine + dim1Width.ToString() + "x" + dim1Height.ToString() + " OD" + options;
                        else if (thisDtdObjectBase.ObjectName.ToUpper().Contains("ROUND"))
                            TxtPortion = TxtPortion + Environment.NewLine + dim1Width.ToString() + Diameter(CurrEnablerFont) + options;
                        else
                            if (thisDtdObjectBase.Dims.Angle1 == 0.0 | thisDtdObjectBase.Dims.Angle1 == 360.0 | thisDtdObjectBase.Dims.Angle1 == 180.0)
                            TxtPortion = TxtPortion + Environment.NewLine + dim1Height.ToString() + "x" + dim1Width.ToString() + options;
                        else
                            TxtPortion = TxtPortion + Environment.NewLine + dim1Width.ToString() + "x" + dim1Height.ToString() + options;

                        return TxtPortion;
                    }
                    else if (thisDtdObjectBase.ObjectType == ObjectType.SecurityBarrier)
                    {
                        // The SecurityBarrier label uses the inner size with " ID", not the offset
                        // size. Width 12 and height 10 with thickness 1.5 in Imp_Imp mode give "SB
                        // 12x10 ID", a newline, then 1.5" SLV followed by the options.
                        TxtPortion = TxtPortion + width.ToString() + "x" + height.ToString() + " ID" + Environment.NewLine + thickness.ToString();
                        // An inch mark follows the thickness only when the displayed units are
                        // imperial, which means Imp_Imp or either Met_Imp mode. In the metric
                        // modes the thickness stays bare.
                        if (CurrConversionType == ConversionType.Imp_Imp || CurrConversionType == ConversionType.Met_ImpH || CurrConversionType == ConversionType.Met_ImpS)
                            TxtPortion = TxtPortion + @"""";
                        TxtPortion = TxtPortion + " SLV" + options;
                        return TxtPortion;
                    }
                    else
                    {
                        // The remaining sleeve types show the outer size, with offsets added, and
                        // " OD". For example FD with an outer size of 14x11 and thickness 1.5 in
                        // Imp_Imp gives "FD 14x11 OD", a newline, then 1.5" SLV. A TRUE ROUND name
                        // shows a single size with a diameter glyph instead of width x height.
                        if (thisDtdObjectBase.ObjectName.ToUpper().Contains("TRUE ROUND"))
                            TxtPortion = TxtPortion + dim1Width.ToString() + Diameter(CurrEnablerFont) + @" OD" + Environment.NewLine + thickness.ToString();
                        else
                            TxtPortion = TxtPortion + dim1Width.ToString() + "x" + dim1Height.ToString() + @" OD" + Environment.NewLine + thickness.ToString();
                        if (CurrConversionType == ConversionType.Imp_Imp || CurrConversionType == ConversionType.Met_ImpH || CurrConversionType == ConversionType.Met_ImpS)
                            TxtPortion = TxtPortion + @"""";
                        TxtPortion = TxtPortion + " SLV" + options;
                        return TxtPortion;
                    }
                // CFD has its own body. It always produces the "FD " prefix, and it takes its size
                // from the Dims rather than from a connection.
                case ObjectType.CFD:
                    if (thisDtdObjectBase.ObjectType == ObjectType.CFD)
                        TxtPortion = "FD ";
                    // Options are handled the same way as in the sleeve branch above: "N/A" or an
                    // empty value adds nothing, and any other value gets a leading space.
                    String optionsCFD = "";
                    thisDtdObjectBase.Props.TryGetValue("Options", out optionsCFD);
                    if (optionsCFD == "N/A" | String.IsNullOrEmpty(optionsCFD))
                        optionsCFD = "";
                    else
                        optionsCFD = " " + optionsCFD;
                    // Thickness comes from Length1, with the same "N/A" result if reading Dims or
                    // ObjectName throws.
                    double thicknessCFD = 0.0;
                    if (thisDtdObjectBase.ObjectType != ObjectType.SD)
                    {
                        try
                        {
                            thicknessCFD = thisDtdObjectBase.Dims.Length1;
                            if (!thisDtdObjectBase.ObjectName.ToUpper().Contains("TRUE ROUND"))
                            {
                                offsetTop = thisDtdObjectBase.Dims.OffsetTop1;
                                offsetBottom = thisDtdObjectBase.Dims.OffsetBottom1;
                                offsetRight = thisDtdObjectBase.Dims.OffsetRight1;
                                offsetLeft = thisDtdObjectBase.Dims.OffsetLeft1;
                            }
                        }
                        catch
                        {
                            return "N/A";
                        }
                    }
                    // Width and height come from Straight3 and Straight4. The outer sizes are
                    // plain copies of these, so the inner and outer size shown for CFD are the
                    // same numbers.
                    Double widthCFD = thisDtdObjectBase.Dims.Straight3;
                    Double heightCFD = thisDtdObjectBase.Dims.Straight4;
                    Double dim1WidthCFD = widthCFD;
                    Double dim1HeightCFD = heightCFD;
                    // The conversion and rounding rules match the sleeve branch above, including
                    // thickness using GenDispRounding in the non-converting modes.
                    if (CurrConversionType == ConversionType.Imp_MetH | CurrConversionType == ConversionType.Imp_MetS)
                    {
                        heightCFD = ConvertImpMet(heightCFD, CurrConversionType == ConversionType.Imp_MetS, ImpToMetDispRounding);
                        widthCFD = ConvertImpMet(widthCFD, CurrConversionType == ConversionType.Imp_MetS, ImpToMetDispRounding);
                        dim1WidthCFD = ConvertImpMet(dim1WidthCFD, CurrConversionType == ConversionType.Imp_MetS, ImpToMetDispRounding);
                        dim1HeightCFD = ConvertImpMet(dim1HeightCFD, CurrConversionType == ConversionType.Imp_MetS, ImpToMetDispRounding);
                        thicknessCFD = ConvertImpMet(thicknessCFD, CurrConversionType == ConversionType.Imp_MetS, ImpToMetDispRounding);
                    }
                    else if (CurrConversionType == ConversionType.Met_ImpH | CurrConversionType == ConversionType.Met_ImpS)
                    {
                        heightCFD = ConvertMetImp(heightCFD, CurrConversionType == ConversionType.Met_ImpS, MetToImpDispRounding);
                        widthCFD = ConvertMetImp(widthCFD, CurrConversionType == ConversionType.Met_ImpS, MetToImpDispRounding);
                        dim1WidthCFD = ConvertMetImp(dim1WidthCFD, CurrConversionType == ConversionType.Met_ImpS, MetToImpDispRounding);
                        dim1HeightCFD = ConvertMetImp(dim1HeightCFD, CurrConversionType == ConversionType.Met_ImpS, MetToImpDispRounding);
                        thicknessCFD = ConvertMetImp(thicknessCFD, CurrConversionType == ConversionType.Met_ImpS, MetToImpDispRounding);
                    }
                    else
                    {
                        heightCFD = (Math.Round(heightCFD / SizeDispRounding, 0)) * SizeDispRounding;
                        widthCFD = (Math.Round(widthCFD / SizeDispRounding, 0)) * SizeDispRounding;
                        dim1WidthCFD = (Math.Round(dim1WidthCFD / SizeDispRounding, 0)) * SizeDispRounding;
                        dim1HeightCFD = (Math.Round(dim1HeightCFD / SizeDispRounding, 0)) * SizeDispRounding;
                        thicknessCFD = (Math.Round(thicknessCFD / GenDispRounding, 0)) * GenDispRounding;
                    }
                    if (thisDtdObjectBase.ObjectType == ObjectType.SD)
                    {
                        if (thisDtdObjectBase.ObjectName.ToUpper().Contains("TRUE ROUND"))
                            TxtPortion = TxtPortion + Environment.NewLine + dim1WidthCFD.ToString() + Diameter(CurrEnablerFont) + " OD" + optionsCFD;
                        else if (thisDtdObjectBase.ObjectName.ToUpper().Contains("SPIRAL"))
                            TxtPortion = TxtPortion + Environment.NewLine + dim1WidthCFD.ToString() + "x" + dim1HeightCFD.ToString() + " OD" + optionsCFD;
                        else if (thisDtdObjectBase.ObjectName.ToUpper().Contains("ROUND"))
                            TxtPortion = TxtPortion + Environment.NewLine + dim1WidthCFD.ToString() + "x" + dim1HeightCFD.ToString() + " OD" + optionsCFD;
                        else
                            TxtPortion = TxtPortion + Environment.NewLine + dim1WidthCFD.ToString() + "x" + dim1HeightCFD.ToString() + optionsCFD;

                        return TxtPortion;
                    }
                    else if (thisDtdObjectBase.ObjectType == ObjectType.SecurityBarrier)
                    {
                        TxtPortion = TxtPortion + widthCFD.ToString() + "x" + heightCFD.ToString() + " ID" + Environment.NewLine + thicknessCFD.ToString();
                        if (CurrConversionType == ConversionType.Imp_Imp || CurrConversionType == ConversionType.Met_ImpH || CurrConversionType == ConversionType.Met_ImpS)
                            TxtPortion = TxtPortion + @"""";
                        TxtPortion = TxtPortion + " SLV" + optionsCFD;
                        return TxtPortion;
                    }
                    else
                    {
                        // A CFD label takes the sleeve form, for example "FD 20x12 OD", a newline,
                        // then the thickness. The inch mark is added only in the imperial display
                        // modes, then " SLV" and the options follow.
                        if (thisDtdObjectBase.ObjectName.ToUpper().Contains("TRUE ROUND"))
                            TxtPortion = TxtPortion + dim1WidthCFD.ToString() + Diameter(CurrEnablerFont) + @" OD" + Environment.NewLine + thicknessCFD.ToString();
                        else
                            TxtPortion = TxtPortion + dim1WidthCFD.ToString() + "x" + dim1HeightCFD.ToString() + @" OD" + Environment.NewLine + thicknessCFD.ToString();
                        if (CurrConversionType == ConversionType.Imp_Imp || CurrConversionType == ConversionType.Met_ImpH || CurrConversionType == ConversionType.Met_ImpS)
                            TxtPortion = TxtPortion + @"""";
                        TxtPortion = TxtPortion + " SLV" + optionsCFD;
                        return TxtPortion;
                    }
                // These types map to fixed short texts and ignore the object's sizes and
                // properties.
                case ObjectType.VD:
                    return "VD";
                case ObjectType.ROVD:
                    // The ROVD text comes from the ROVDLabel user setting, with "ROVD" used when
                    // it is unset.
                    return Utilities.UserData.GetString("ROVDLabel", "ROVD");
                case ObjectType.FilterRack:
                    return "FR";
                case ObjectType.AccessDoor:
                    // Only two object names, matched exactly after uppercasing, get a sized label.
                    // Any other access door returns the plain text "AD".
                    Double dim1ADwidth = 0;
                    Double dim1ADheight = 0;
                    switch (thisDtdObjectBase.ObjectName.ToUpper())
                    {
                        case "SYRODEX RECTANGULAR ACCESS DOOR FLAT":
                            // The rectangular door takes width from Length1 and height from
                            // Length2. They are converted or rounded like the sleeve sizes, but no
                            // offsets are added.
                            dim1ADwidth = thisDtdObjectBase.Dims.Length1;
                            dim1ADheight = thisDtdObjectBase.Dims.Length2;
                            if (CurrConversionType == ConversionType.Imp_MetH | CurrConversionType == ConversionType.Imp_MetS)
                            {
                                dim1ADwidth = ConvertImpMet(dim1ADwidth, CurrConversionType == ConversionType.Imp_MetS, ImpToMetDispRounding);
                                dim1ADheight = ConvertImpMet(dim1ADheight, CurrConversionType == ConversionType.Imp_MetS, ImpToMetDispRounding);
                            }
                            else if (CurrConversionType == ConversionType.Met_ImpH | CurrConversionType == ConversionType.Met_ImpS)
                            {
                                dim1ADwidth = ConvertMetImp(dim1ADwidth, CurrConversionType == ConversionType.Met_ImpS, MetToImpDispRounding);
                                dim1ADheight = ConvertMetImp(dim1ADheight, CurrConversionType == ConversionType.Met_ImpS, MetToImpDispRounding);
                            }
                            else
                            {
                                dim1ADwidth = (Math.Round(dim1ADwidth / SizeDispRounding, 0)) * SizeDispRounding;
                                dim1ADheight = (Math.Round(dim1ADheight / SizeDispRounding, 0)) * SizeDispRounding;
                            }
                            // AdTagOrder sets the order of the two sizes. WD puts width first and
                            // DW puts height first. HL puts the larger value first, so a width of
                            // 10 and a height of 14 give "14x10AD". Any other setting value
                            // returns "AD" with no size.
                            String AdTagOrder = Utilities.UserData.GetString("AdTagOrder", "WD");
                            if (AdTagOrder == "WD")
                                return dim1ADwidth.ToString() + "x" + dim1ADheight.ToString() + "AD";
                            else if (AdTagOrder == "DW")
                                return dim1ADheight.ToString() + "x" + dim1ADwidth.ToString() + "AD";
                            else if (AdTagOrder == "HL")
                            {
                                if (dim1ADwidth >= dim1ADheight)
                                    return dim1ADwidth.ToString() + "x" + dim1ADheight.ToString() + "AD";
                                else
                                    return dim1ADheight.ToString() + "x" + dim1ADwidth.ToString() + "AD";
                            }
                            return "AD";
                        case "SYRODEX OVAL ACCESS DOOR ROUND":
                            // The oval door takes its radius from Radius1 and falls back to
                            // Length3 when Radius1 is NaN. The radius is converted or rounded
                            // along with width and height.
                            Double widthAD = thisDtdObjectBase.Dims.Length1;
                            Double heightAD = thisDtdObjectBase.Dims.Length2;
                            double radius = thisDtdObjectBase.Dims.Radius1;
                            if (double.IsNaN(radius))
                                radius = thisDtdObjectBase.Dims.Length3;
                            if (CurrConversionType == ConversionType.Imp_MetH | CurrConversionType == ConversionType.Imp_MetS)
                            {
                                widthAD = ConvertImpMet(widthAD, CurrConversionType == ConversionType.Imp_MetS, ImpToMetDispRounding);
                                heightAD = ConvertImpMet(heightAD, CurrConversionType == ConversionType.Imp_MetS, ImpToMetDispRounding);
                                radius = ConvertImpMet(radius, CurrConversionType == ConversionType.Imp_MetS, ImpToMetDispRounding);
                            }
                            else if (CurrConversionType == ConversionType.Met_ImpH | CurrConversionType == ConversionType.Met_ImpS)
                            {
                                widthAD = ConvertMetImp(widthAD, CurrConversionType == ConversionType.Met_ImpS, MetToImpDispRounding);
                                heightAD = ConvertMetImp(heightAD, CurrConversionType == ConversionType.Met_ImpS, MetToImpDispRounding);
                                radius = ConvertMetImp(radius, CurrConversionType == ConversionType.Met_ImpS, MetToImpDispRounding);
                            }
                            else
                            {
                                widthAD = (Math.Round(widthAD / SizeDispRounding, 0)) * SizeDispRounding;
                                heightAD = (Math.Round(heightAD / SizeDispRounding, 0)) * SizeDispRounding;
                                radius = (Math.Round(radius / SizeDispRounding, 0)) * SizeDispRounding;
                            }
                            AdTagOrder = Utilities.UserData.GetString("AdTagOrder", "WD");
                            // The slash before the radius is added only when the radius is a
                            // number, and "D" always closes the text. Width 20, height 10 and
                            // radius 5 in WD order give "20x10AD/5D".
                            if (AdTagOrder == "WD")
                                return (widthAD).ToString() + "x" + (heightAD).ToString() + "AD" + (double.IsNaN(radius) ? "" : "/") + (radius) + "D";
                            else if (AdTagOrder == "DW")
                                return (heightAD).ToString() + "x" + (widthAD).ToString() + "AD" + (double.IsNaN(radius) ? "" : "/") + (radius) + "D";
                            else if (AdTagOrder == "HL")
                            {
                                if (widthAD >= heightAD)
                                    return widthAD.ToString() + "x" + heightAD.ToString() + "AD" + (double.IsNaN(radius) ? "" : "/") + radius.ToString() + "D";
                                else
                                    return heightAD.ToString() + "x" + widthAD.ToString() + "AD" + (double.IsNaN(radius) ? "" : "/") + radius.ToString() + "D";
                            }
                            return "AD";
                        default:
                            return "AD";
                    }

                case ObjectType.MotorOperatedDamper:
                    // The size text comes from GetSizeText with its flag set to false. A space is
                    // added only when the size is non-empty, so an object with no size text gives
                    // just "MOD". Backdraft dampers and louvers below follow the same pattern.
                    string dims = GetSizeText(thisDtdObjectBase, false);
                    if (!string.IsNullOrEmpty(dims))
                        dims = dims + " ";
                    return dims + "MOD";
                case ObjectType.SmokeDetector:
                    // The text comes from the SmokeDetectorLabel setting, with "SD" used when it
                    // is unset.
                    return Utilities.UserData.GetString("SmokeDetectorLabel", "SD");
                case ObjectType.PressureSensor:
                    return "P";
                case ObjectType.BackdraftDamper:
                    dims = GetSizeText(thisDtdObjectBase, false);
                    if (!string.IsNullOrEmpty(dims))
                        dims = dims + " ";
                    return dims + "BDD";
                case ObjectType.Louver:
                    dims = GetSizeText(thisDtdObjectBase, false);
                    if (!string.IsNullOrEmpty(dims))
                        dims = dims + " ";
                    return dims + "LOUVER";
                case ObjectType.ReheatCoil:
                    // A reheat coil returns its SystemName property exactly as stored. Unlike the
                    // default case, the value is not uppercased.
                    String rhSys = "";
                    thisDtdObjectBase.Props.TryGetValue("SystemName", out rhSys);
                    return rhSys;
                case ObjectType.RectangularPlenum:
                    // A rectangular plenum returns its Tag property as its text.
                    String tag = "";
                    thisDtdObjectBase.Props.TryGetValue("Tag", out tag);
                    return tag;
                case ObjectType.CeilingAccessPanel:
                    // Length1 and Length2 are written as stored, with no unit conversion or
                    // rounding step, followed by " CAP".
                    return thisDtdObjectBase.Dims.Length1.ToString() + "x" + thisDtdObjectBase.Dims.Length2.ToString() + " CAP";
                default:
                    // Any other type returns its SystemName uppercased when it is non-empty.
                    String rSys = "";
                    thisDtdObjectBase.Props.TryGetValue("SystemName", out rSys);
                    if (!String.IsNullOrEmpty(rSys))
                        rSys = rSys.ToUpper();
                    return rSys;
            }
        }
        /// <summary>
        /// Adds the label's enabled child items to ParentText, which is passed by ref. Label names
        /// ADTAG, ADLTAG, TAG, OPENING and LAYOUT_TAG go to their own routines, which do the whole
        /// job. Any other label walks its Children map. SIZE puts its text in front of the existing
        /// text, BASEDIAMETER and TYPE add to it directly, and every other enabled child is added
        /// as a new line.
        /// </summary>
        public static void AddChildText(DtObject thisDtObjectBase, Entity thisDtObject, SyncLabel thisLabel, ref String ParentText)
        {
            // With no Children map there is nothing to add, so ParentText is left unchanged.
            if (thisLabel.Children == null)
                return;
            // These are the same UserData settings and defaults that GetLabelText_TAG uses.
            // GenDispRounding is not read here.
            ConversionType CurrConversionType = UserData.GetConversionType("CurrConversionType", ConversionType.Imp_Imp);
            Double ImpToMetDispRounding = UserData.GetDouble("ImpToMetDispRounding", 10);
            Double MetToImpDispRounding = UserData.GetDouble("MetToImpDispRounding", 0.25);
            Double SizeDispRounding = UserData.GetDouble("SizeDispRounding", 0.25);
            String SelectedSide = thisLabel.ViewDirection;
            switch (SelectedSide)
            {
                case @"TOP":
                    Dictionary<string, SyncLabel> ParentTextTop = thisDtObjectBase.Labels_Top;
                    break;
                case @"BOTTOM":
                    Dictionary<string, SyncLabel> ParentTextBottom = thisDtObjectBase.Labels_Bottom;
                    break;
                case @"LEFT":
                    Dictionary<string, SyncLabel> ParentTextLeft = thisDtObjectBase.Labels_Left;
                    break;
                case @"RIGHT":
                    Dictionary<string, SyncLabel> ParentTextRight = thisDtObjectBase.Labels_Right;
                    break;
                case @"FRONT":
                    Dictionary<string, SyncLabel> ParentTextFront = thisDtObjectBase.Labels_Front;
                    break;
                case @"BACK":
                    Dictionary<string, SyncLabel> ParentTextBack = thisDtObjectBase.Labels_Back;
                    break;
            }
            // The label name is uppercased before matching, so "adtag" and "ADTAG" reach the same
            // routine. Each of these cases returns right away, so the per-child loop below never
            // runs for them.
            switch (thisLabel.LabelName.ToUpper())
            {
                case "ADTAG":
                    AddChildTextADTAG(thisDtObjectBase, thisLabel, ref ParentText);
                    return;
                case "ADLTAG":
                    AddChildTextADTAGlinear(thisDtObjectBase, thisLabel, ref ParentText);
                    return;
                case "TAG":
                    AddChildTextTAG(thisDtObjectBase, thisDtObject, thisLabel, ref ParentText);
                    return;
                case "OPENING":
                    AddChildTextOpening(thisDtObjectBase, thisDtObject, thisLabel, ref ParentText);
                    return;
                case "LAYOUT_TAG":
                    AddChildTextLAYOUTTAG(thisDtObjectBase, thisDtObject, thisLabel, ref ParentText);
                    return;
                default:
                    // Children are visited in the map's key order, and only keys whose flag is
                    // true add anything. The order of the added lines therefore follows the order
                    // of the keys.
                    foreach (String childKey in thisLabel.Children.Keys)
                    {
                        if (thisLabel.Children[childKey] == true)
                        {
                            // Each child starts with "N/A". A child case either replaces this
                            // value, clears it, or uses continue to skip the shared step at the
                            // end of the loop.
                            String selectLabel = "N/A";
                            // An exception in any child case is caught. That child's text becomes
                            // "N/A", and the loop moves on to the remaining children.
                            try
                            {
                                switch (childKey.ToUpper())
                                {
                                    case "SIZE":
                                        // SIZE reads Radius3. When it is a number, selectLabel is
                                        // set empty so the shared step adds nothing, and the size
                                        // is put in front of ParentText instead.
                                        if (!double.IsNaN(thisDtObjectBase.Dims.Radius3))
                                        {
                                            selectLabel = "";
                                            double heightSize = thisDtObjectBase.Dims.Radius3;
                                            string dimLabel = "";
                                            switch (CurrConversionType)
                                            {
                                                case ConversionType.Imp_Imp:
                                                    // The last argument is the number of steps per unit.
                                                    // With SizeDispRounding 0.25 it is 1 / 0.25 = 4, so
                                                    // the size is written as a simplified fraction in
                                                    // quarters.
                                                    dimLabel = GetTextFraction(heightSize, FractionType.SimpFrac, Convert.ToInt32(1 / SizeDispRounding));
                                                    // In Imp_Imp mode an inch mark is added if the
                                                    // fraction text lacks one. Any leading '0'
                                                    // characters are then removed from the start of the
                                                    // text.
                                                    if (!dimLabel.EndsWith("\""))
                                                        dimLabel += "\"";
                                                    if (dimLabel.StartsWith("0"))
                                                        dimLabel = dimLabel.TrimStart('0');
                                                    break;
                                                case ConversionType.Met_Met:
                                                    dimLabel = GetTextFraction(heightSize, FractionType.RoundedDecimal, Convert.ToInt32(1 / SizeDispRounding));
                                                    break;
                                                case ConversionType.Imp_MetH:
                                                    heightSize = ConvertImpMet(heightSize, false, ImpToMetDispRounding);
                                                    dimLabel = GetTextFraction(heightSize, FractionType.RoundedDecimal, Convert.ToInt32(1 / SizeDispRounding));
                                                    break;
                                                case ConversionType.Imp_MetS:
                                                    heightSize = ConvertImpMet(heightSize, true, ImpToMetDispRounding);
                                                    dimLabel = GetTextFraction(heightSize, FractionType.RoundedDecimal, Convert.ToInt32(1 / SizeDispRounding));
                                                    break;
                                                case ConversionType.Met_ImpH:
                                                    heightSize = ConvertMetImp(heightSize, false, MetToImpDispRounding);
                                                    dimLabel = GetTextFraction(heightSize, FractionType.RoundedDecimal, Convert.ToInt32(1 / SizeDispRounding));
                                                    break;
                                                case ConversionType.Met_ImpS:
                                                    heightSize = ConvertMetImp(heightSize, true, MetToImpDispRounding);
                                                    dimLabel = GetTextFraction(heightSize, FractionType.RoundedDecimal, Convert.ToInt32(1 / SizeDispRounding));
                                                    break;
                                            }
                                            // The size goes in front of the parent text with one
                                            // space. A size text of 12" and a parent of "A" give
                                            // "12" A".
                                            if (!string.IsNullOrEmpty(dimLabel))
                                                ParentText = dimLabel + " " + ParentText;
                                        }
                                        break;
                                    case "MATERIAL":
                                        // MATERIAL and PRESSURE copy their property value,
                                        // uppercased, for the shared step to add as a new line.
                                        thisDtObjectBase.Props.TryGetValue("MaterialName", out selectLabel);
                                        if (!string.IsNullOrEmpty(selectLabel))
                                            selectLabel = selectLabel.ToUpper();
                                        break;
                                    case "PRESSURE":
                                        thisDtObjectBase.Props.TryGetValue("Pressure", out selectLabel);
                                        if (!string.IsNullOrEmpty(selectLabel))
                                            selectLabel = selectLabel.ToUpper();
                                        break;
                                    case "TYPELINER":
                                        // Without the properties, thickness defaults to "0x" and
                                        // type to "NONE". A thickness of "1" and a type of "foil"
                                        // give "1XFOIL" after uppercasing. An empty type or the
                                        // exact value NONE skips the child through continue, so
                                        // nothing is added for it.
                                        String linerThickness = "0x";
                                        String linerType = "NONE";
                                        if (thisDtObjectBase.Props.ContainsKey("LinerThickness"))
                                        {
                                            linerThickness = thisDtObjectBase.Props["LinerThickness"] + "x";
                                        }
                                        if (thisDtObjectBase.Props.ContainsKey("LinerType"))
                                        {
                                            linerType = thisDtObjectBase.Props["LinerType"];
                                        }
                                        selectLabel = linerThickness + linerType;
                                        if (!string.IsNullOrEmpty(selectLabel))
                                            selectLabel = selectLabel.ToUpper();
                                        if (String.IsNullOrEmpty(linerType) || linerType == "NONE")
                                            continue;
                                        break;
                                    case "EQELEVATION":
                                        {
                                            String bottomText = "";
                                            String topText = "";
                                            String centreText = "";
                                            String elevOffsetText = "";
                                            // GetElevOffset returns the offset that
                                            // GetElevationTexts needs. GetElevationTexts then
                                            // fills the top, bottom and centre texts through its
                                            // ref parameters.
                                            Double elevOffset = GetElevOffset(thisDtObject, thisDtObjectBase, ref elevOffsetText);
                                            GetElevationTexts(thisDtObjectBase, thisDtObject, ref topText, ref bottomText, ref centreText, elevOffset);
                                            // The bottom elevation text gets the ElevBottomPrefix
                                            // setting in front, with "B" used when it is unset.
                                            bottomText = bottomText.Insert(0, UserData.GetString("ElevBottomPrefix", "B"));
                                            selectLabel = bottomText;
                                            break;
                                        }
                                    case "EQTOPELEVATION":
                                        {
                                            String bottomText = "";
                                            String topText = "";
                                            String centreText = "";
                                            String elevOffsetText = "";
                                            Double elevOffset = GetElevOffset(thisDtObject, thisDtObjectBase, ref elevOffsetText);
                                            GetElevationTexts(thisDtObjectBase, thisDtObject, ref topText, ref bottomText, ref centreText, elevOffset);
                                            // The top elevation text gets the ElevTopPrefix
                                            // setting in front, with "T" used when it is unset.
                                            topText = topText.Insert(0, UserData.GetString("ElevTopPrefix", "T"));
                                            selectLabel = topText;
                                            break;
                                        }
                                    case "FLEXLENGTH":
                                        // FLEXLENGTH reads Length1. When the displayed units are
                                        // imperial the value is divided by 12 and rounded up, then
                                        // a foot mark is added.
                                        Double flexLength = thisDtObjectBase.Dims.Length1;
                                        switch (CurrConversionType)
                                        {
                                            case ConversionType.Imp_Imp:
                                            case ConversionType.Met_ImpH:
                                            case ConversionType.Met_ImpS:
                                                if (CurrConversionType != ConversionType.Imp_Imp)
                                                {
                                                    // In the Met_Imp modes, ConvertMetImp is called with
                                                    // 0.001 as its last argument before the division by
                                                    // 12. In every imperial display mode a value of 130
                                                    // becomes 130 / 12 = 10.83, which rounds up to 11
                                                    // and is shown as 11'.
                                                    flexLength = ConvertMetImp(flexLength, CurrConversionType == ConversionType.Met_ImpS, 0.001);
                                                }
                                                flexLength = Math.Ceiling(flexLength / 12);
                                                selectLabel = flexLength.ToString() + @"'";
                                                break;
                                            case ConversionType.Met_Met:
                                                // In Met_Met mode the length is only rounded up to a
                                                // whole number, with no unit mark.
                                                selectLabel = Math.Ceiling(flexLength).ToString();
                                                break;
                                            default:
                                                // The remaining modes, Imp_MetH and Imp_MetS, call
                                                // ConvertImpMet with the S flag and 10 as the last
                                                // argument, and use the result as the text.
                                                selectLabel = ConvertImpMet(flexLength, CurrConversionType == ConversionType.Imp_MetS, 10).ToString();
                                                break;
                                        }
                                        break;
                                    case "TYPE":
                                        // The connection index defaults to 1. A label name such as
                                        // CONN2 picks connection 2. The CONN prefix test is
                                        // case-sensitive, and a remainder that is not a number
                                        // throws, which the catch turns into "N/A".
                                        int connIndex = 1;
                                        if (thisLabel.LabelName.StartsWith("CONN"))
                                            connIndex = Convert.ToInt32(thisLabel.LabelName.Remove(0, 4));
                                        selectLabel = thisDtObjectBase.Connections[connIndex].translateConnTypeToAbbr().ToUpper();
                                        // Flanged connection types show the connector size in
                                        // place of the plain abbreviation. The unit mark depends
                                        // on the display mode.
                                        if (selectLabel.Contains("FLG"))
                                        {
                                            double connectorSize = thisDtObjectBase.Connections[connIndex].ConnSize;
                                            if (CurrConversionType == ConversionType.Met_Met || CurrConversionType == ConversionType.Met_ImpH || CurrConversionType == ConversionType.Met_ImpS)
                                            {
                                                // With metric source units, a size whose magnitude
                                                // is at most 5 is multiplied by 25 and rounded away
                                                // from zero. So 1.5 becomes 37.5 and then 38, and
                                                // -1.5 becomes -38. Larger magnitudes are used as
                                                // they are.
                                                if (Math.Abs(connectorSize) <= 5)
                                                {
                                                    if (connectorSize < 0)
                                                        connectorSize = Math.Floor(connectorSize * 25);
                                                    else
                                                        connectorSize = Math.Ceiling(connectorSize * 25);
                                                }
                                            }

                                            // Imperial displays add an inch mark. A negative size
                                            // is shown by its magnitude with "FLG-IN", so -2 gives
                                            // 2"FLG-IN, and a positive size gives, for example,
                                            // 2"FLG.
                                            if (CurrConversionType == ConversionType.Imp_Imp || CurrConversionType == ConversionType.Met_ImpH || CurrConversionType == ConversionType.Met_ImpS)
                                            {
                                                if (CurrConversionType != ConversionType.Imp_Imp)
                                                    connectorSize = ConvertMetImp(connectorSize, CurrConversionType == ConversionType.Met_ImpS, 1);
                                                if (connectorSize < 0)
                                                    selectLabel = Math.Abs(connectorSize).ToString() + "\"FLG-IN";
                                                else
                                                    selectLabel = connectorSize.ToString() + "\"FLG";
                                            }
                                            else
                                            {
                                                // Metric displays use the same sign rule without the
                                                // inch mark. ConvertImpMet is called only in the
                                                // Imp_Met modes, with 1 as its last argument.
                                                if (CurrConversionType != ConversionType.Met_Met)
                                                    connectorSize = ConvertImpMet(connectorSize, CurrConversionType == ConversionType.Imp_MetS, 1);
                                                if (connectorSize < 0)
                                                    selectLabel = Math.Abs(connectorSize).ToString() + "FLG-IN";
                                                else
                                                    selectLabel = connectorSize.ToString() + "FLG";
                                            }
                                        }
                                        // TYPE writes ParentText itself. An empty parent becomes
                                        // the type text unless that text contains UNDEFINED. A
                                        // non-empty parent gets the text on a new line. The
                                        // continue that follows skips the shared step, so the text
                                        // is never added twice.
                                        if (string.IsNullOrEmpty(ParentText))
                                        {
                                            if (!selectLabel.Contains("UNDEFINED"))
                                                ParentText = selectLabel;
                                        }
                                        else if (!string.IsNullOrEmpty(selectLabel))
                                            ParentText = Environment.NewLine + ParentText + Environment.NewLine + selectLabel.ToUpper();
                                        continue;
                                    case "BASEDIAMETER":
                                        // BASEDIAMETER reads Radius1. When it is a number, "/",
                                        // the value and a diameter glyph are added to the end of
                                        // the current line, and continue skips the shared step.
                                        if (!double.IsNaN(thisDtObjectBase.Dims.Radius1))
                                        {
                                            double baseDia = thisDtObjectBase.Dims.Radius1;
                                            string dimLabel = "";
                                            switch (CurrConversionType)
                                            {
                                                case ConversionType.Imp_Imp:
                                                case ConversionType.Met_Met:
                                                    // Unlike SIZE, the Imp_Imp mode here also uses
                                                    // rounded decimal text with no inch mark, the same
                                                    // format as Met_Met.
                                                    dimLabel = GetTextFraction(baseDia, FractionType.RoundedDecimal, Convert.ToInt32(1 / SizeDispRounding));
                                                    break;
                                                case ConversionType.Imp_MetH:
                                                    baseDia = ConvertImpMet(baseDia, false, ImpToMetDispRounding);
                                                    dimLabel = GetTextFraction(baseDia, FractionType.RoundedDecimal, Convert.ToInt32(1 / SizeDispRounding));
                                                    break;
                                                case ConversionType.Imp_MetS:
                                                    baseDia = ConvertImpMet(baseDia, true, ImpToMetDispRounding);
                                                    dimLabel = GetTextFraction(baseDia, FractionType.RoundedDecimal, Convert.ToInt32(1 / SizeDispRounding));
                                                    break;
                                                case ConversionType.Met_ImpH:
                                                    baseDia = ConvertMetImp(baseDia, false, MetToImpDispRounding);
                                                    dimLabel = GetTextFraction(baseDia, FractionType.RoundedDecimal, Convert.ToInt32(1 / SizeDispRounding));
                                                    break;
                                                case ConversionType.Met_ImpS:
                                                    baseDia = ConvertMetImp(baseDia, true, MetToImpDispRounding);
                                                    dimLabel = GetTextFraction(baseDia, FractionType.RoundedDecimal, Convert.ToInt32(1 / SizeDispRounding));
                                                    break;
                                            }
                                            if (!string.IsNullOrEmpty(dimLabel))
                                                ParentText = ParentText + @"/" + dimLabel + FontHelper.Diameter(CurrEnablerFont);
                                            continue;
                                        }
                                        break;

                                }
                            }
                            catch
                            {
                                // The catch only sets the text to "N/A". It is added by the step
                                // below like any other child text.
                                selectLabel = "N/A";
                            }
                            // Each added child wraps the whole existing text in newlines: a parent
                            // "A" with child text "b" becomes a newline, A, a newline, then B.
                            // Adding a second child "c" gives two leading newlines, then A, B and
                            // C on separate lines.
                            if (!String.IsNullOrEmpty(selectLabel))
                                ParentText = Environment.NewLine + ParentText + Environment.NewLine + selectLabel.ToUpper();
                        }
                    }
                    break;
            }
        }
    }
}

/*
 * Stamps a part's property bag with the Designed status and with date, add-in version and AutoCAD
 * login details.
 */
using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;

namespace SolteNo.SyroDexClasses
{
    public static class SharedUtilities
    {
        public static void SetPartProps(SolteNo.StructureKit.Parts.Part3d part)
        {
            // For a hanger, every arm, lower and upper part is stamped first, using the same
            // rules, and then the hanger itself. Nested hangers are handled by the same recursion.
            if (part is SolteNo.StructureKit.Parts.Hanger)
            {
                SolteNo.StructureKit.Parts.Hanger h = (SolteNo.StructureKit.Parts.Hanger)part;
                foreach (SolteNo.StructureKit.Parts.Part3d arm in h.Arms)
                    SetPartProps(arm);
                foreach (SolteNo.StructureKit.Parts.Part3d lower in h.Lowers)
                    SetPartProps(lower);
                foreach (SolteNo.StructureKit.Parts.Part3d upper in h.Uppers)
                    SetPartProps(upper);
            }

            // Only keys the part already has are updated. No keys are added.
            if (part.Props.ContainsKey("Status"))
                part.Props["Status"] = SolteNo.StructureKit.Parts.PartStatus.Designed.ToString();
            if (part.Props.ContainsKey("StatusDate"))
            {
                // The value is built in three steps: today's short date in the current culture,
                // then " v", the assembly's major version and its minor version padded to two
                // digits (3.5 gives "v3.05"), then a space and AutoCAD's loginname system
                // variable. DrawDate below follows the same steps.
                part.Props["StatusDate"] = DateTime.Today.ToShortDateString();
                part.Props["StatusDate"] = part.Props["StatusDate"] + " v" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + "." + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString().PadLeft(2, '0');
                part.Props["StatusDate"] = part.Props["StatusDate"] + " " + Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("loginname").ToString();
            }
            if (part.Props.ContainsKey("DrawDate"))
            {
                part.Props["DrawDate"] = DateTime.Today.ToShortDateString();
                part.Props["DrawDate"] = part.Props["DrawDate"] + " v" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + "." + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString().PadLeft(2, '0');
                part.Props["DrawDate"] = part.Props["DrawDate"] + " " + Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("loginname").ToString();
            }
            if (part.Props.ContainsKey("Version"))
            {
                // Uses the same major.minor format as the date stamps, for example 3.05, but
                // without the date or login name.
                string version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + "." + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString().PadLeft(2, '0');
                part.Props["Version"] = version;
            }
        }

    }
}

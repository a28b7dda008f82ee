/*
 * Builds the text of an opening's label and holds label display settings. AddChildTextOPENING gets
 * an elevation offset and notes, then the top, centerline and bottom elevation strings. It
 * prefixes each with a marker from UserData and appends size and elevation lines in a fixed order,
 * as the flags in the label's Children allow. FractionDisplayType is one static value for the
 * whole process, while CurrEnablerFont is read from and written to UserData on each access.
 */
using System;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

using SolteNo;

using SolteNo.CoreClasses;
using SolteNo.SyroDexClasses;
using SolteNo.Enumerations;
using SolteNo.Utilities;

namespace SolteNo.Labels
{
    public static partial class LabelUtilities
    {
#region "Shared Variables"

        private static bool DefaultsDebug = false;

        public static FractionType FractionDisplayType = FractionType.SimpFrac;
        // The drawing's DUCTFONT choice, kept per document by UserData.RefreshCurrentDocUserData.
        public static FontHelper.FontType CurrEnablerFont
        {
            // SimpFrac is passed as the fallback for a key that holds no value.
            get { return UserData.GetFontType("CurrEnablerFont", FontHelper.FontType.SimpFrac); }
            set { UserData.SetFontType("CurrEnablerFont", value); }
        }

#endregion

#region "Shared Methods"

        /// <summary>
        /// LabelText is both input and result. Each enabled item replaces it with a line break, the
        /// current text, a line break and the item, so leading line breaks pile up. For example,
        /// "A" with SIZE giving "10x8" and then EQTOPELEV giving "T12" ends as two line breaks,
        /// then A, 10x8 and T12 on separate lines.
        /// </summary>
        internal static void AddChildTextOPENING(DtObject thisDtObjectBase, Entity thisDtObject, SyncLabel thisLabel, ref string LabelText)
        {
            string BotElevStr = "";
            string TopElevStr = "";
            string CenterElevStr = "";
            string NotesStr = "";
            // Get the elevation strings
            double ElevOffset =  GetElevOffset(thisDtObject, thisDtObjectBase, ref NotesStr );
            // The offset is an input here, so GetElevOffset has to run first.
            GetElevationTexts(thisDtObjectBase, thisDtObject, ref TopElevStr, ref BotElevStr, ref CenterElevStr, ElevOffset);

            // Insert at index 0 puts the marker in front, e.g. T before the top elevation; the
            // markers fall back to T, CL and B.
            TopElevStr = TopElevStr.Insert(0, UserData.GetString("ElevTopPrefix", "T"));
            CenterElevStr = CenterElevStr.Insert(0, UserData.GetString("ElevClPrefix", "CL"));
            BotElevStr = BotElevStr.Insert(0, UserData.GetString("ElevBottomPrefix", "B"));
            // add the child label items
            bool LblHasElevation = false;
            // The ContainsKey test skips a label whose Children has no such key, instead of
            // letting it reach the indexer.
            if (thisLabel.Children.ContainsKey("SIZE") && thisLabel.Children["SIZE"])
            {
                string szText = GetSizeText(thisDtObjectBase, false, 1);
                LabelText = Environment.NewLine + LabelText + Environment.NewLine + szText;
            }

            // Appends the same size text as SIZE, so a label with both flags shows the size twice.
            if (thisLabel.Children.ContainsKey("SASIZE") && thisLabel.Children["SASIZE"])
            {
                string szText = GetSizeText(thisDtObjectBase, false, 1);
                LabelText = Environment.NewLine + LabelText + Environment.NewLine + szText;
            }
  
            if (thisLabel.Children.ContainsKey("EQTOPELEV") && thisLabel.Children["EQTOPELEV"])
            {
                LabelText = Environment.NewLine + LabelText + Environment.NewLine + TopElevStr;
                LblHasElevation = true;
            }

            if (thisLabel.Children.ContainsKey("EQTOPELEVATION") && thisLabel.Children["EQTOPELEVATION"])
            {
                LabelText = Environment.NewLine + LabelText + Environment.NewLine + TopElevStr;
                LblHasElevation = true;
            }

            if (thisLabel.Children.ContainsKey("EQCLELEV") && thisLabel.Children["EQCLELEV"])
            {
                LabelText = Environment.NewLine + LabelText + Environment.NewLine + CenterElevStr;
                LblHasElevation = true;
            }

            if (thisLabel.Children.ContainsKey("EQBOTELEV") && thisLabel.Children["EQBOTELEV"])
            {
                LabelText = Environment.NewLine + LabelText + Environment.NewLine + BotElevStr;
                LblHasElevation = true;
            }

            // Uses the bottom elevation, as EQBOTELEV does.
            if (thisLabel.Children.ContainsKey("EQELEVATION") && thisLabel.Children["EQELEVATION"])
            {
                LabelText = Environment.NewLine + LabelText + Environment.NewLine + BotElevStr;
                LblHasElevation = true;
            }

            // Size lines alone never bring in notes; only an added elevation line does, and empty
            // notes are skipped.
            if (LblHasElevation && !string.IsNullOrEmpty(NotesStr))
            {
                LabelText = Environment.NewLine + LabelText + Environment.NewLine + NotesStr;
            }
        }

#endregion

    }
}

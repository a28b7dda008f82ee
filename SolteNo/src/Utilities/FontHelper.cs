namespace SolteNo.Utilities
{
    /// <summary>
    /// Maps each fraction, diameter and degree symbol to the text a given font needs. SimpFrac and
    /// ArchStyle return single characters that only draw as fractions in those fonts, so the same
    /// string will show a plain letter or bracket in any other font.
    /// </summary>
    public class FontHelper
    {
        public enum FontType
        {
            /// <summary>
            /// These values are only compared for equality, so the numbers themselves carry no
            /// meaning here; any value outside the first two falls to the Other branch.
            /// </summary>
            SimpFrac = 1,
            ArchStyle = 2,
            Other = 999
        }

        public static string Fraction_1_16(FontType CurrentFontType)
        {
            if (CurrentFontType == FontType.SimpFrac)
                return "q";
            else // Other (AECOsim, Arch Style, and all else)
                return "{\\H0.7x;\\S1#16;}";
        }

        public static string Fraction_1_8(FontType CurrentFontType)
        {
            if (CurrentFontType == FontType.SimpFrac)
                return "w";
            else if (CurrentFontType == FontType.ArchStyle)
                return "_";
            else // Other (AECOsim and all else)
                return "{\\H0.7x;\\S1#8;}";
        }

        public static string Fraction_3_16(FontType CurrentFontType)
        {
            if (CurrentFontType == FontType.SimpFrac)
                return "e";
            else // Other (AECOsim, Arch Style, and all else)
                return "{\\H0.7x;\\S3#16;}";
        }

        public static string Fraction_1_4(FontType CurrentFontType)
        {
            if (CurrentFontType == FontType.SimpFrac)
                return "r";
            else if (CurrentFontType == FontType.ArchStyle)
                return "|";
            else // Other (AECOsim and all else)
                return "{\\H0.7x;\\S1#4;}";
        }

        public static string Fraction_5_16(FontType CurrentFontType)
        {
            if (CurrentFontType == FontType.SimpFrac)
                return "t";
            else // Other (AECOsim, Arch Style, and all else)
                return "{\\H0.7x;\\S5#16;}";
        }

        public static string Fraction_3_8(FontType CurrentFontType)
        {
            if (CurrentFontType == FontType.SimpFrac)
                return "y";
            else if (CurrentFontType == FontType.ArchStyle)
                return "{";
            else // Other (AECOsim and all else)
                return "{\\H0.7x;\\S3#8;}";
        }

        public static string Fraction_7_16(FontType CurrentFontType)
        {
            if (CurrentFontType == FontType.SimpFrac)
                return "u";
            else // Other (AECOsim, Arch Style, and all else)
                return "{\\H0.7x;\\S7#16;}";
        }

        public static string Fraction_1_2(FontType CurrentFontType)
        {
            if (CurrentFontType == FontType.SimpFrac)
                return "i";
            else if (CurrentFontType == FontType.ArchStyle)
                return "\\";
            else // Other (AECOsim and all else)
                return "{\\H0.7x;\\S1#2;}";
        }

        public static string Fraction_9_16(FontType CurrentFontType)
        {
            if (CurrentFontType == FontType.SimpFrac)
                return "o";
            else // Other (AECOsim, Arch Style, and all else)
                return "{\\H0.7x;\\S9#16;}";
        }

        public static string Fraction_5_8(FontType CurrentFontType)
        {
            if (CurrentFontType == FontType.SimpFrac)
                return "p";
            else if (CurrentFontType == FontType.ArchStyle)
                return "}";
            else // Other (AECOsim and all else)
                return "{\\H0.7x;\\S5#8;}";
        }

        public static string Fraction_11_16(FontType CurrentFontType)
        {
            if (CurrentFontType == FontType.SimpFrac)
                return "a";
            else // Other (AECOsim, Arch Style, and all else)
                return "{\\H0.7x;\\S11#16;}";
        }

        public static string Fraction_3_4(FontType CurrentFontType)
        {
            if (CurrentFontType == FontType.SimpFrac)
                return "s";
            else if (CurrentFontType == FontType.ArchStyle)
                return "[";
            else // Other (AECOsim and all else)
                return "{\\H0.7x;\\S3#4;}";
        }

        public static string Fraction_13_16(FontType CurrentFontType)
        {
            if (CurrentFontType == FontType.SimpFrac)
                return "d";
            else // Other (AECOsim, Arch Style, and all else)
                return "{\\H0.7x;\\S13#16;}";
        }

        public static string Fraction_7_8(FontType CurrentFontType)
        {
            if (CurrentFontType == FontType.SimpFrac)
                return "f";
            else if (CurrentFontType == FontType.ArchStyle)
                return "]";
            else // Other (AECOsim and all else)
                return "{\\H0.7x;\\S7#8;}";
        }

        public static string Fraction_15_16(FontType CurrentFontType)
        {
            if (CurrentFontType == FontType.SimpFrac)
                return "g";
            else // Other (AECOsim, Arch Style, and all else)
                return "{\\H0.7x;\\S15#16;}";
        }

        public static string Diameter(FontType CurrentFontType)
        {
            // %%c is the AutoCAD control code for the diameter sign, resolved by AutoCAD itself
            // rather than by the font.
            if (CurrentFontType == FontType.SimpFrac)
                return "%%c";
            else if (CurrentFontType == FontType.ArchStyle)
                return "%%c";
            else // Other (AECOsim and all else)
                // ø
                return "ø";
        }

        public static string Degrees(FontType CurrentFontType)
        {
            // %%d is the AutoCAD control code for the degree sign; other fonts get the literal
            // Unicode degree character.
            if (CurrentFontType == FontType.SimpFrac)
                return "%%d";
            else if (CurrentFontType == FontType.ArchStyle)
                return "%%d";
            else // Other (AECOsim and all else)
                return "°";
        }
    }
}

// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
using System;

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByLayer = 192, ByBlock = 193, ByColor = 194, ByAci = 195, ByPen = 196, Foreground = 197, None = 200 }

    public class Color
    {
        // The first nine colours of the host's index palette; a true colour maps to the nearest.
        private static readonly int[][] palette =
        {
            new[] { 0, 0, 0 }, new[] { 255, 0, 0 }, new[] { 255, 255, 0 }, new[] { 0, 255, 0 }, new[] { 0, 255, 255 },
            new[] { 0, 0, 255 }, new[] { 255, 0, 255 }, new[] { 255, 255, 255 }, new[] { 128, 128, 128 }, new[] { 192, 192, 192 },
        };

        private Color(ColorMethod method, short index) { ColorMethod = method; ColorIndex = index; }

        public ColorMethod ColorMethod { get; }
        public short ColorIndex { get; }

        public static Color FromColorIndex(ColorMethod method, short index)
        {
            if (method == ColorMethod.ByLayer) { index = 256; }
            if (method == ColorMethod.ByBlock) { index = 0; }
            return new Color(method, index);
        }

        public static Color FromRgb(byte red, byte green, byte blue)
        {
            short best = 1;
            int bestDist = int.MaxValue;
            for (short i = 1; i < palette.Length; i++)
            {
                int d = Sq(palette[i][0] - red) + Sq(palette[i][1] - green) + Sq(palette[i][2] - blue);
                if (d < bestDist) { bestDist = d; best = i; }
            }
            // Only the nearest palette index is kept and the RGB values are dropped, unlike
            // AutoCAD, whose Color keeps the true colour it was made from.
            return new Color(ColorMethod.ByColor, best);
        }

        public static Color FromColor(System.Drawing.Color color) { return FromRgb(color.R, color.G, color.B); }

        private static int Sq(int v) { return v * v; }

        public override string ToString() { return ColorIndex.ToString(); }
    }

    public struct Transparency
    {
        public Transparency(byte alpha) { Alpha = alpha; }
        public byte Alpha { get; }
    }
}

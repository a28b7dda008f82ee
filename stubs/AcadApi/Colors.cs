// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
namespace Autodesk.AutoCAD.Colors
{
    public class Color { }
    public struct Transparency { }
    public enum ColorMethod { ByLayer, ByBlock, ByAci, ByColor, None }
}

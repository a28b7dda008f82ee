// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        // There is no drawing window here to give the focus to.
        public static void SetFocusToDwgView() { }
    }
}

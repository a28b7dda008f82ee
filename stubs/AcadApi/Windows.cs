// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
namespace Autodesk.AutoCAD.Windows
{
    // The host's file dialog; nothing in the plug-in opens one.
    public class OpenFileDialog
    {
    }
}

// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public class Application { }
}

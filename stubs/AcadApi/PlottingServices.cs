// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
namespace Autodesk.AutoCAD.PlottingServices
{
    public class PlotReactorManager { }
    public class BeginDocumentEventArgs : System.EventArgs { }
    public class BeginPageEventArgs : System.EventArgs { }
    public delegate void BeginDocumentEventHandler(object sender, BeginDocumentEventArgs e);
    public delegate void BeginPageEventHandler(object sender, BeginPageEventArgs e);
}

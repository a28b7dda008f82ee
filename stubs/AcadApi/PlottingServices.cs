// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
// The plot reactor: the host raises BeginDocument and BeginPage when it plots.
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.PlottingServices
{
    public class PlotSettings
    {
        public PlotRotation PlotRotation { get; set; }
    }

    public class PlotInfo
    {
        public PlotSettings OverrideSettings { get; set; } = new PlotSettings();
    }

    public class BeginDocumentEventArgs : EventArgs
    {
        public BeginDocumentEventArgs(PlotInfo info) { PlotInfo = info; }
        public PlotInfo PlotInfo { get; }
    }

    public class BeginPageEventArgs : EventArgs
    {
        public BeginPageEventArgs(PlotInfo info) { PlotInfo = info; }
        public PlotInfo PlotInfo { get; }
    }

    public delegate void BeginDocumentEventHandler(object sender, BeginDocumentEventArgs e);
    public delegate void BeginPageEventHandler(object sender, BeginPageEventArgs e);

    public class PlotReactorManager : IDisposable
    {
        private static event BeginDocumentEventHandler beginDocument;
        private static event BeginPageEventHandler beginPage;

        public event BeginDocumentEventHandler BeginDocument { add { beginDocument += value; } remove { beginDocument -= value; } }
        public event BeginPageEventHandler BeginPage { add { beginPage += value; } remove { beginPage -= value; } }

        // A plot of one page with the rotation given.
        internal static void RaisePlot(PlotRotation rotation)
        {
            var info = new PlotInfo();
            info.OverrideSettings.PlotRotation = rotation;
            beginDocument?.Invoke(null, new BeginDocumentEventArgs(info));
            beginPage?.Invoke(null, new BeginPageEventArgs(info));
        }

        public void Dispose() { }
    }
}

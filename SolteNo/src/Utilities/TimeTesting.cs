/*
 * Times an operation from StartStopWatch until the active editor next goes quiescent, storing the
 * result in TotalMilliseconds. Watch and Description are static, so only one timing runs at a
 * time.
 */
using System;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace SolteNo.Utilities
{
    public class TimeTesting
    {
        public static double TotalMilliseconds = 0;
        public static string Description = "";
        public static System.Diagnostics.Stopwatch Watch;
        public static void StartStopWatch(string DescriptionValue)
        {
            Description = DescriptionValue;
            Watch = new System.Diagnostics.Stopwatch();
            Watch.Start();
            AcUtilities.ActiveEditor.EnteringQuiescentState += new EventHandler(EditorEvent_EnteringQuiescentState);
        }

        public static void EditorEvent_EnteringQuiescentState(object sender, EventArgs e)
        {
            Watch.Stop();
            TotalMilliseconds = Watch.Elapsed.TotalMilliseconds;
            // Removing a fresh delegate works because delegates compare equal by target and
            // method; this keeps the handler to one firing.
            AcUtilities.ActiveEditor.EnteringQuiescentState -= new EventHandler(EditorEvent_EnteringQuiescentState);
        }

    }
}

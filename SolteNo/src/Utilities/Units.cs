/*
 * IsDrawingMetric is true only when the UserData value for DT-UI-STANDARD is exactly "METRIC",
 * with IMPERIAL passed as the fallback. IsDrawingMetricOld reads the active drawing instead:
 * metric measurement or millimeter insertion units make it true, and anything else returns false.
 */
using System.Text;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace SolteNo.Utilities
{
    public static class Units
    {
        public static string GetUnitString()
        {
            return UserData.GetString("DT-UI-STANDARD", "IMPERIAL");     
        }

        public static bool IsDrawingMetric
        {
            get
            {
                return GetUnitString() == "METRIC";
            }
        }

        public static bool IsDrawingMetricOld
        {
            get
            {
                if (Application.DocumentManager.MdiActiveDocument.Database.Measurement
                  == MeasurementValue.Metric) return true;
                if (Application.DocumentManager.MdiActiveDocument.Database.Insunits
                  == UnitsValue.Millimeters) return true;

                // default to english if not metric
                return false;
            }
        }
    }
}

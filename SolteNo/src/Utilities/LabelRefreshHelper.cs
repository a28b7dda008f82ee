/*
 * Collects entity ids in a process-wide static list. RefreshGraphicsOnList opens each id for write
 * in one new transaction, marks its graphics modified so it redraws, commits, and then empties the
 * list.
 */
using System.Collections.Generic;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace SolteNo.Utilities
{
    public class LabelRefreshHelper
    {
        public static List<ObjectId> ObjectsToRefreshGraphics = new List<ObjectId>();

        public static void RefreshGraphicsOnList()
        {
            if (ObjectsToRefreshGraphics.Count > 0)
            {
                using (Transaction acTrans = AcUtilities.StartNewTransaction)
                {
                    foreach (ObjectId eachObj in ObjectsToRefreshGraphics)
                    {
                        // A failure on one id, such as an erased object or one that is not an
                        // Entity, is swallowed so the rest still refresh.
                        try
                        {
                            Entity eachEnt = acTrans.GetObject(eachObj, OpenMode.ForWrite) as Entity;
                            eachEnt.RecordGraphicsModified(true);
                        }
                        catch
                        {

                        }
                    }

                    acTrans.Commit();

                }
                ObjectsToRefreshGraphics.Clear();
            }

        }
    }
}

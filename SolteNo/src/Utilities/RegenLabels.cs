/*
 * Redraws model-space objects of selected classes in the working database. StartRegen reads the
 * block table and model space in an OpenCloseTransaction and filters each id by its runtime class
 * name. It opens the matches for read only and calls Draw on each; errors on a single object are
 * ignored.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;

using SolteNo.SyroDexClasses;
using SolteNo;
using SolteNo.Labels;
using SolteNo.Utilities;
using SolteNo.CoreClasses;


using SolteNo.Enumerations;


namespace SolteNo.Utilities
{
    public class RegenLabels
    {
        public static void StartRegen()
        {
            using (OpenCloseTransaction acCSTrans = AcUtilities.StartNewOpenCloseTransaction)
            {
                // Open the Block table record Model space for read
                BlockTable acBlkTbl;
                acBlkTbl = acCSTrans.GetObject(AcUtilities.WorkingDB.BlockTableId,
                    OpenMode.ForRead) as BlockTable;

                BlockTableRecord acBlkTblRec;
                acBlkTblRec = acCSTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                    OpenMode.ForRead) as BlockTableRecord;

                foreach (ObjectId acObjId in acBlkTblRec)
                {
                    // Checking ObjectClass.Name on the id avoids opening objects of other classes.
                    // The match is exact and case-sensitive against eight names: the 3D solid
                    // class and seven duct, pipe, fitting, part and anchor classes.
                    if (string.Compare(acObjId.ObjectClass.Name, "AcDb3dSolid", false) == 0
                         || string.Compare(acObjId.ObjectClass.Name, "AecbDbDuctFitting", false) == 0
                         || string.Compare(acObjId.ObjectClass.Name, "AecbDbDuct", false) == 0
                         || string.Compare(acObjId.ObjectClass.Name, "AecbDbMvPart", false) == 0
                         || string.Compare(acObjId.ObjectClass.Name, "AecbDbDuctFlex", false) == 0
                         || string.Compare(acObjId.ObjectClass.Name, "AecbDbPipe", false) == 0
                         || string.Compare(acObjId.ObjectClass.Name, "AecbDbPipeFitting", false) == 0
                         || string.Compare(acObjId.ObjectClass.Name, "AecbDbAnchorFittingToCurve", false) == 0)
                    {
                        try
                        {
                            // The as-cast leaves null for an object that is not an Entity, and the
                            // null check skips it.
                            Entity acEnt = acCSTrans.GetObject(acObjId, OpenMode.ForRead) as Entity;
                            if (acEnt != null)
                            {
                                acEnt.Draw();
                            }
                        }
                        catch
                        {

                        }
                    }

                }
                acCSTrans.Commit();
            }
        }
    }
}

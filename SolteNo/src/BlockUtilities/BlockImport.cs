/*
 * Copies a named block definition from an external drawing file into the active drawing, then
 * starts an interactive insertion of that block. The file is read into a side database with no
 * document. Block table records are matched by name, ignoring case. The matches are cloned into
 * the active drawing's block table, and a definition with the same name is replaced. The jig runs
 * after the side database is disposed.
 */
using System.IO;
using SolteNo.Utilities;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace SolteNo.BlockUtilities
{
    public static class BlockImport
    {
        public static void ImportBlockFromExternalDrawing(string externalDrawingLocation, string blockName, bool jigRotation)
        {
            ObjectIdCollection idCol = new ObjectIdCollection();
            Document doc = Application.DocumentManager.MdiActiveDocument;

            // Opened with no default objects and no document, so it exists only while this method
            // uses it.
            using (Database sourceDb = new Database(false, true))
            {
                try
                {
                    // An unreadable file prints a message and returns before any jig starts.
                    sourceDb.ReadDwgFile(externalDrawingLocation, FileShare.ReadWrite, true, "");
                }
                catch
                {
                    doc.Editor.WriteMessage("\nError reading block source drawing...");
                    return;
                }                

                using (Transaction sourceTR = sourceDb.TransactionManager.StartTransaction())
                {
                    Editor ed = doc.Editor;

                    BlockTable sourceBT = (BlockTable)sourceTR.GetObject(sourceDb.BlockTableId, OpenMode.ForRead);

                    foreach (ObjectId id in sourceBT)
                    {
                        if (string.Compare(((BlockTableRecord)id.GetObject(OpenMode.ForRead)).Name, blockName, true) == 0)
                        {
                            idCol.Add(id);
                        }

                    }

                    sourceTR.Commit();
                }

                if (idCol.Count != 0)
                {
                    ObjectId destinationBlockTableId = doc.Database.BlockTableId;

                    IdMapping mapping = new IdMapping();

                    // Replace overwrites an existing definition with the same name in the active
                    // drawing.
                    sourceDb.WblockCloneObjects(idCol, destinationBlockTableId, mapping, DuplicateRecordCloning.Replace, false);
                }
            }
            
            // Runs even when no record matched; CreateBlockJig then uses the drawing's existing
            // definition or reports that the block is missing.
            BlockJig.CreateBlockJig(blockName, jigRotation);
        }

    }
}

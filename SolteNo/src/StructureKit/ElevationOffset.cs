/*
 * Reads and writes one elevation offset, stored as text in an Xrecord named "ELEVATIONOFFSET"
 * inside the "dtdsLabelStandards" dictionary of the working database's named objects dictionary.
 * Get only reads and falls back to 0. Set creates the dictionary and the record when they are
 * absent, or else overwrites the record.
 */
using System;
using System.Globalization;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

using SolteNo.Utilities;

using A = Autodesk.AutoCAD;

namespace SolteNo.StructureKit
{
    public class ElevationOffset
    {

        /// <summary>
        /// Type code given to the single entry that Set writes; Get reads that entry's value as a
        /// string.
        /// </summary>
        private const int STR = 1000;

        /// <summary>
        /// Returns 0 when the dictionary or record is absent or when the text parses in neither
        /// culture. It expects the record to hold at least one entry.
        /// </summary>
        public static double Get()
        {
            double res = 0;
            using (var trans = AcUtilities.TransMan.StartOpenCloseTransaction())
            {
                var NOD = (DBDictionary)trans.GetObject(AcUtilities.WorkingDB.NamedObjectsDictionaryId, OpenMode.ForRead);
                if (NOD.Contains("dtdsLabelStandards"))
                {
                    var dict = (DBDictionary)trans.GetObject(NOD["dtdsLabelStandards"], OpenMode.ForRead);
                    if (dict.Contains("ELEVATIONOFFSET"))
                    {
                        var xrec = (Xrecord)trans.GetObject(dict["ELEVATIONOFFSET"], OpenMode.ForRead);
                        var data = xrec.Data;
                        var values = data.AsArray();
                        // The invariant parse fails on "1,5", for example; the second parse then
                        // uses the current culture, giving 1.5 in a comma-decimal culture. If both
                        // parses fail, TryParse leaves res at 0.
                        if (!double.TryParse((string)values[0].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out res))
                            double.TryParse((string)values[0].Value, out res);
                    }
                }
                trans.Commit();
            }
            return res;
        }

        public static void Set(double offset)
        {
            using (AcUtilities.ActiveDoc.LockDocument())
            {
                using (var trans = AcUtilities.TransMan.StartOpenCloseTransaction())
                {
                    var NOD = (DBDictionary)trans.GetObject(AcUtilities.WorkingDB.NamedObjectsDictionaryId, OpenMode.ForRead);
                    if (NOD.Contains("dtdsLabelStandards"))
                    {
                        var labelStandardsDict = (DBDictionary)trans.GetObject(NOD["dtdsLabelStandards"], OpenMode.ForRead);
                        if (labelStandardsDict.Contains("ELEVATIONOFFSET"))
                        {
                            // Assigning Data replaces the record's whole buffer, so only the new
                            // offset remains.
                            var xrec = (Xrecord)trans.GetObject(labelStandardsDict["ELEVATIONOFFSET"], OpenMode.ForWrite);

                            // The offset is written with the invariant culture, and Get parses it
                            // with the invariant culture first, so machines with any culture agree.
                            xrec.Data = new ResultBuffer(new TypedValue(STR, offset.ToString(CultureInfo.InvariantCulture)));
                        }
                        else
                        {
                            // The dictionary was opened for read, so it must be upgraded before
                            // SetAt can add an entry.
                            labelStandardsDict.UpgradeOpen();
                            var xrec = new Xrecord();
                            xrec.Data = new ResultBuffer(new TypedValue(STR, offset.ToString(CultureInfo.InvariantCulture)));
                            labelStandardsDict.SetAt("ELEVATIONOFFSET", xrec);
                            // Registers the new record with the transaction after it has been
                            // placed in the dictionary, so that it is committed along with it.
                            trans.AddNewlyCreatedDBObject(xrec, true);
                        }
                    }
                    else
                    {
                        // The parent dictionary is created and registered first so the new record
                        // has somewhere to be added.
                        NOD.UpgradeOpen();
                        var labelStandardsDict = new DBDictionary();
                        NOD.SetAt("dtdsLabelStandards", labelStandardsDict);
                        trans.AddNewlyCreatedDBObject(labelStandardsDict, true);

                        var xrec = new Xrecord();
                        var resBuffer = new ResultBuffer();
                        resBuffer.Add(new TypedValue(STR, offset.ToString(CultureInfo.InvariantCulture)));
                        xrec.Data = resBuffer;
                        try
                        {
                            labelStandardsDict.SetAt("ELEVATIONOFFSET", xrec);
                        }
                        catch { }
                        trans.AddNewlyCreatedDBObject(xrec, true);
                    }
                    // Without Commit, disposing the transaction would discard every change above.
                    trans.Commit();
                }
            }
        }
    }
}

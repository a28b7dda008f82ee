/*
 * Creates and looks up layers and linetypes in the working AutoCAD database, and keeps a
 * per-document cache of layer names and IDs. The creation helpers each run their own transactions.
 * CreateNewLayer builds or overwrites a layer and gets its linetype through CreateNewLinetype, and
 * GetCreateLabelLayerID uses CreateNewLayer to give a base layer a companion text layer.
 * UpdateLayerList rebuilds the name-to-ID and ID-to-name maps kept in the active document's
 * UserData. The Get...LayerIDFromObject lookups read that cache, so they only see layers present
 * at the last rebuild.
 */
namespace SolteNo.Layers
{
    using Autodesk.AutoCAD.Colors;
    using Autodesk.AutoCAD.DatabaseServices;
    using SolteNo.CoreClasses;
    using SolteNo.Labels;
    using SolteNo.Utilities;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public static class LayerUtilities
    {
        /// <summary>
        /// Cleared by UpdateLayerList only after a rebuild completes without an exception.
        /// </summary>
        public static bool UpdateLayerListFlag;
        /// <summary>
        /// Strips double quotes from both ends of layer and linetype names before they are used.
        /// </summary>
        internal static char[] trimQuotes = new char[] { '"' };
        /// <summary>
        /// Name-to-ID map stored in the active document's UserData, so each open document keeps its
        /// own copy.
        /// </summary>
        public static Dictionary<string, ObjectId> LayerList
        {
            get
            {
                // With no active document, no UserData, a missing key or a value of another type,
                // a new empty dictionary is returned. Entries added to that empty dictionary are
                // not stored anywhere.
                if ((AcUtilities.ActiveDoc != null) && (AcUtilities.ActiveDoc.UserData != null))
                {
                    Hashtable userData = AcUtilities.ActiveDoc.UserData;
                    if (userData != null)
                    {
                        if (userData.ContainsKey("GraEnab-3DLayerList"))
                        {
                            return (userData["GraEnab-3DLayerList"] as Dictionary<string, ObjectId>) ?? new Dictionary<string, ObjectId>();
                        }
                        return new Dictionary<string, ObjectId>();
                    }
                    return new Dictionary<string, ObjectId>();
                }
                return new Dictionary<string, ObjectId>();
            }
            set
            {
                // Without an active document the assignment is silently dropped.
                if ((AcUtilities.ActiveDoc != null) && (AcUtilities.ActiveDoc.UserData != null))
                {
                    Hashtable userData = AcUtilities.ActiveDoc.UserData;
                    if (userData != null)
                    {
                        if (userData.ContainsKey("GraEnab-3DLayerList"))
                        {
                            userData["GraEnab-3DLayerList"] = value;
                        }
                        else
                        {
                            userData.Add("GraEnab-3DLayerList", value);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// ID-to-name counterpart of LayerList, stored under its own UserData key and filled at the
        /// same time by UpdateLayerList.
        /// </summary>
        public static Dictionary<ObjectId, string> LayerListReversed
        {
            get
            {
                if ((AcUtilities.ActiveDoc != null) && (AcUtilities.ActiveDoc.UserData != null))
                {
                    Hashtable userData = AcUtilities.ActiveDoc.UserData;
                    if (userData != null)
                    {
                        if (userData.ContainsKey("GraEnab-3DLayerListReversed"))
                        {
                            return (userData["GraEnab-3DLayerListReversed"] as Dictionary<ObjectId, string>) ?? new Dictionary<ObjectId, string>();
                        }
                        return new Dictionary<ObjectId, string>();
                    }
                    return new Dictionary<ObjectId, string>();
                }
                return new Dictionary<ObjectId, string>();
            }
            set
            {
                if ((AcUtilities.ActiveDoc != null) && (AcUtilities.ActiveDoc.UserData != null))
                {
                    Hashtable userData = AcUtilities.ActiveDoc.UserData;
                    if (userData != null)
                    {
                        if (userData.ContainsKey("GraEnab-3DLayerListReversed"))
                        {
                            userData["GraEnab-3DLayerListReversed"] = value;
                        }
                        else
                        {
                            userData.Add("GraEnab-3DLayerListReversed", value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a single dash and gap into one-element arrays, giving a pattern of two entries.
        /// </summary>
        internal static ObjectId createNewLinetype(string linetypeName, string linetypeComments, double dash1, double gap1)
        {
            double[] dash = new double[] { dash1 };
            double[] gap = new double[] { gap1 };
            return CreateNewLinetype(linetypeName, linetypeComments, dash, gap);
        }

        /// <summary>
        /// Returns the ID of the named linetype, creating it first if the linetype table lacks it.
        /// If the name already exists, its pattern is left as it is.
        /// </summary>
        public static ObjectId CreateNewLinetype(string linetypeName, string linetypeComments, double[] dash, double[] gap)
        {
            ObjectId linetypeID = ObjectId.Null;
            using (Transaction linetypeTransaction = AcUtilities.StartNewTransaction)
            {
                try
                {
                    LinetypeTable linetypeTable = linetypeTransaction.GetObject(AcUtilities.WorkingDB.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
                    // The creating transaction is only committed when a record is added. Otherwise
                    // it is disposed without a commit and nothing changes.
                    if (!linetypeTable.Has(linetypeName))
                    {
                        LinetypeTableRecord newRecord = new LinetypeTableRecord();
                        linetypeName = linetypeName.Trim(trimQuotes);
                        newRecord.Name = linetypeName;
                        newRecord.Comments = linetypeComments;
                        newRecord.NumDashes = dash.Length * 2;
                        double patternLength = 0.0;
                        // Dash i goes to slot 2i as a positive length and gap i to slot 2i+1 as a
                        // negative one. For example, dash {0.5, 0.25} and gap {0.125, 0.125} give
                        // 0.5, -0.125, 0.25, -0.125, with four entries and a pattern length of
                        // 1.0.
                        for (int i = 0; i < dash.Length; i++)
                        {
                            newRecord.SetDashLengthAt(i * 2, Math.Abs(dash[i]));
                            patternLength += Math.Abs(dash[i]);
                            // If gap is shorter than dash, this indexing throws. The empty catch
                            // swallows the exception, no record is added, and the lookup below
                            // returns ObjectId.Null.
                            newRecord.SetDashLengthAt((i * 2) + 1, -Math.Abs(gap[i]));
                            patternLength += Math.Abs(gap[i]);
                        }
                        newRecord.PatternLength = patternLength;
                        linetypeTable.UpgradeOpen();
                        linetypeTable.Add(newRecord);
                        linetypeTransaction.AddNewlyCreatedDBObject(newRecord, true);
                        linetypeTable.Dispose();
                        newRecord.Dispose();
                        linetypeTransaction.Commit();
                    }
                }
                catch
                {
                }
            }
            // A separate read transaction finds the ID, so it works whether the linetype was just
            // created or already existed. It yields ObjectId.Null when the linetype is absent.
            using (Transaction newTransaction = AcUtilities.StartNewTransaction)
            {
                LinetypeTable linetypeTable = newTransaction.GetObject(AcUtilities.WorkingDB.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
                if (linetypeTable.Has(linetypeName))
                {
                    linetypeID = linetypeTable[linetypeName];
                }
                linetypeTable.Dispose();
                newTransaction.Commit();
            }
            return linetypeID;
        }

        /// <summary>
        /// Adds a layer, or overwrites the colour, linetype, visibility flags and description of an
        /// existing layer with the same name. Any exception aborts the whole transaction, so a
        /// partly set layer is never committed.
        /// </summary>
        internal static void CreateNewLayer(string layerName, string layerColor, string layerLineType, string layerDescription)
        {
            using (Transaction layerTransaction = AcUtilities.StartNewTransaction)
            {
                try
                {
                    using (LayerTable layerTable = layerTransaction.GetObject(AcUtilities.WorkingDB.LayerTableId, OpenMode.ForRead) as LayerTable)
                    {
                        LayerTableRecord addingLayer;
                        layerName = layerName.Trim(trimQuotes);
                        if (layerTable.Has(layerName))
                        {
                            addingLayer = layerTransaction.GetObject(layerTable[layerName], OpenMode.ForWrite) as LayerTableRecord;
                        }
                        else
                        {
                            addingLayer = new LayerTableRecord();
                            addingLayer.Name = layerName;
                        }
                        layerColor = layerColor.Trim(trimQuotes);
                        // 7 is the fallback ACI index when the colour text is neither a known name
                        // nor a number.
                        short colorIndex = 7;
                        colorIndex = ColorNameToIndex(layerColor, colorIndex);
                        addingLayer.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, colorIndex);
                        addingLayer.LineWeight = LineWeight.ByLayer;
                        // The linetype is looked up or made through its own transactions, using
                        // the layer's linetype name as both name and comment, with a 0.25 dash and
                        // zero gap.
                        addingLayer.LinetypeObjectId = createNewLinetype(layerLineType, layerLineType, 0.25, 0.0);
                        addingLayer.IsOff = false;
                        addingLayer.IsFrozen = false;
                        addingLayer.IsLocked = false;
                        addingLayer.IsPlottable = true;
                        addingLayer.Description = layerDescription;
                        // Only a brand-new record is added to the table. An existing one was
                        // opened for write and is updated in place when the transaction commits.
                        if (!layerTable.Has(layerName))
                        {
                            layerTable.UpgradeOpen();
                            layerTable.Add(addingLayer);
                            layerTransaction.AddNewlyCreatedDBObject(addingLayer, true);
                        }
                        addingLayer.Dispose();
                    }
                    layerTransaction.Commit();
                }
                catch
                {
                    layerTransaction.Abort();
                }
            }
        }

        /// <summary>
        /// Maps a colour name, ignoring case, to an AutoCAD colour index: the seven basic colours
        /// give 1 to 7, "bylayer" gives 256 and "byblock" gives 0. Any other text is parsed as a
        /// short, so "30" gives 30. Unparsable or out-of-range text such as "teal" or "70000"
        /// returns defaultColor.
        /// </summary>
        internal static short ColorNameToIndex(string colorName, short defaultColor)
        {
            // A null name throws here, outside the try. Inside CreateNewLayer that exception is
            // caught there and the layer transaction is aborted.
            switch (colorName.ToLower())
            {
                case "red":
                    return 1;

                case "yellow":
                    return 2;

                case "green":
                    return 3;

                case "cyan":
                    return 4;

                case "blue":
                    return 5;

                case "magenta":
                    return 6;

                case "white":
                    return 7;

                case "bylayer":
                    return 256;

                case "byblock":
                    return 0;
            }
            try
            {
                return Convert.ToInt16(colorName);
            }
            catch
            {
                return defaultColor;
            }
        }

        /// <summary>
        /// Returns the text layer paired with the given layer, preferring the name with "text"
        /// appended directly over the one with "-text". The "-text" layer is created as a cyan,
        /// continuous layer when neither exists.
        /// </summary>
        public static ObjectId GetCreateLabelLayerID(ObjectId FittingLayerID)
        {
            ObjectId returnID = FittingLayerID;
            using (Transaction newTransaction = AcUtilities.StartNewTransaction)
            {
                LayerTable layerTable = (LayerTable)newTransaction.GetObject(AcUtilities.WorkingDB.LayerTableId, OpenMode.ForRead);
                // The argument must refer to a layer record, since the cast fails for any other
                // object.
                LayerTableRecord fittingLayer = (LayerTableRecord)newTransaction.GetObject(FittingLayerID, OpenMode.ForRead);
                if (!layerTable.Has(fittingLayer.Name + "text"))
                {
                    if (!layerTable.Has(fittingLayer.Name + "-text"))
                    {
                        CreateNewLayer(fittingLayer.Name + "-text", "cyan", "continuous", "Text Layer");
                    }
                    // The indexer is read after CreateNewLayer has committed in its own
                    // transaction, so a layer created just above is found here.
                    returnID = layerTable[fittingLayer.Name + "-text"];
                }
                else
                {
                    returnID = layerTable[fittingLayer.Name + "text"];
                }
                layerTable.Dispose();
                fittingLayer.Dispose();
                newTransaction.Commit();
                return returnID;
            }
        }

        /// <summary>
        /// Reads the layer table directly rather than the cache, so it also sees layers added after
        /// the last UpdateLayerList. It returns default(ObjectId), the null ID, when the name is
        /// absent.
        /// </summary>
        public static ObjectId GetLayerIdFromName(string LayerName)
        {
            ObjectId result;
            using (Transaction newTransaction = AcUtilities.StartNewTransaction)
            {
                LayerTable layerTable = (LayerTable)newTransaction.GetObject(AcUtilities.WorkingDB.LayerTableId, OpenMode.ForRead);
                if (layerTable.Has(LayerName))
                {
                    result = layerTable[LayerName];
                }
                else
                {
                    result = default(ObjectId);
                }
                layerTable.Dispose();
                newTransaction.Commit();
            }
            return result;
        }

        /// <summary>
        /// Rebuilds both cache maps from every record in the layer table. The new maps are assigned
        /// even after an exception, so a failed pass can leave them partly filled or empty, and
        /// UpdateLayerListFlag then stays set.
        /// </summary>
        public static void UpdateLayerList()
        {
            Dictionary<string, ObjectId> newList = new Dictionary<string, ObjectId>();
            Dictionary<ObjectId, string> newListReversed = new Dictionary<ObjectId, string>();
            try
            {
                using (OpenCloseTransaction newOCTransaction = AcUtilities.StartNewOpenCloseTransaction)
                {
                    LayerTable table1 = (LayerTable)newOCTransaction.GetObject(AcUtilities.WorkingDB.LayerTableId, OpenMode.ForRead);
                    foreach (ObjectId layerID in table1)
                    {
                        LayerTableRecord layer = (LayerTableRecord)newOCTransaction.GetObject(layerID, OpenMode.ForRead);
                        // If a name or ID appears twice, the last one read wins instead of Add
                        // throwing.
                        if (newList.ContainsKey(layer.Name))
                        {
                            newList[layer.Name] = layerID;
                        }
                        else
                        {
                            newList.Add(layer.Name, layerID);
                        }
                        if (newListReversed.ContainsKey(layerID))
                        {
                            newListReversed[layerID] = layer.Name;
                        }
                        else
                        {
                            newListReversed.Add(layerID, layer.Name);
                        }
                    }
                    newOCTransaction.Commit();
                }
                UpdateLayerListFlag = false;
            }
            catch
            {
            }
            LayerList = newList;
            LayerListReversed = newListReversed;
        }

        /// <summary>
        /// Picks the layer for an object's text, starting from the entity's own layer. When the
        /// object names both its own layer and a text layer, a matching entity layer maps straight
        /// to TextLayerName. Otherwise any prefix in front of the last occurrence of
        /// ObjectsLayerName is kept, and TextLayerName is appended to it. Only names present in
        /// LayerList are used; anything else falls back to the entity's layer ID.
        /// </summary>
        public static ObjectId GetTextLayerIDFromObject(Layerable obj, Entity defObject)
        {
            ObjectId returnId = defObject.LayerId;
            if (!string.IsNullOrEmpty(obj.ObjectsLayerName) && !string.IsNullOrEmpty( obj.TextLayerName))
            {
                // string.Compare here is case-sensitive, so an entity layer differing only in case
                // goes to the prefix branch.
                if (string.Compare(obj.ObjectsLayerName, defObject.Layer) == 0)
                {
                    if (LayerList.ContainsKey(obj.TextLayerName))
                    {
                        returnId = LayerList[obj.TextLayerName];
                    }
                }
                else
                {
                    // For ObjectsLayerName "BEAM", TextLayerName "BEAM-TXT" and entity layer
                    // "L2-BEAM", LastIndexOf gives 3 and the candidate is "L2-BEAM-TXT". A match
                    // at index 0 or no match leaves the default.
                    int prefixLength = defObject.Layer.LastIndexOf(obj.ObjectsLayerName);
                    if (prefixLength > 0)
                    {
                        string newLayerName = defObject.Layer.Remove(prefixLength) + obj.TextLayerName;
                        if (LayerList.ContainsKey(newLayerName))
                        {
                            returnId = LayerList[newLayerName];
                        }
                    }
                }
            }
            else if (LayerList.ContainsKey(defObject.Layer))
            {
                returnId = LayerList[defObject.Layer];
            }
            return returnId;
        }

        /// <summary>
        /// Same rules as GetTextLayerIDFromObject, but the target name comes from NumberLayerName.
        /// </summary>
        public static ObjectId GetNumberLayerIDFromObject(Layerable obj, Entity defObject)
        {
            ObjectId returnID = defObject.LayerId;
            if (!string.IsNullOrEmpty(obj.ObjectsLayerName) && !string.IsNullOrEmpty(obj.NumberLayerName))
            {
                if (string.Compare(obj.ObjectsLayerName, defObject.Layer) == 0)
                {
                    if (LayerList.ContainsKey(obj.NumberLayerName))
                    {
                        returnID = LayerList[obj.NumberLayerName];
                    }
                }
                else
                {
                    // Remove(prefixLength) drops the matched layer name and everything after it,
                    // so only the leading prefix is kept before NumberLayerName is appended.
                    int prefixLength = defObject.Layer.LastIndexOf(obj.ObjectsLayerName);
                    if (prefixLength > 0)
                    {
                        string newLayerName = defObject.Layer.Remove(prefixLength) + obj.NumberLayerName;
                        if (LayerList.ContainsKey(newLayerName))
                        {
                            returnID = LayerList[newLayerName];
                        }
                    }
                }
            }
            else if (LayerList.ContainsKey(defObject.Layer))
            {
                returnID = LayerList[defObject.Layer];
            }
            return returnID;
        }

        /// <summary>
        /// Same rules as the text and number lookups, but the target name comes from
        /// ElevationLayerName.
        /// </summary>
        public static ObjectId GetElevationLayerIDFromObject(Layerable obj, Entity defObject)
        {
            ObjectId returnID = defObject.LayerId;
            if (!string.IsNullOrEmpty(obj.ObjectsLayerName) && !string.IsNullOrEmpty(obj.ElevationLayerName))
            {
                if (string.Compare(obj.ObjectsLayerName, defObject.Layer) == 0)
                {
                    if (LayerList.ContainsKey(obj.ElevationLayerName))
                    {
                        returnID = LayerList[obj.ElevationLayerName];
                    }
                }
                else
                {
                    int prefixLength = defObject.Layer.LastIndexOf(obj.ObjectsLayerName);
                    if (prefixLength > 0)
                    {
                        string newLayerName = defObject.Layer.Remove(prefixLength) + obj.ElevationLayerName;
                        if (LayerList.ContainsKey(newLayerName))
                        {
                            // In this branch the cached ID is passed through ConvertToRedirectedId
                            // before it is returned. The other branches return the cached or
                            // entity ID as it is.
                            returnID = LayerList[newLayerName].ConvertToRedirectedId();
                        }
                    }
                }
            }
            else if (LayerList.ContainsKey(defObject.Layer))
            {
                returnID = LayerList[defObject.Layer];
            }
            return returnID;
        }
    }
}

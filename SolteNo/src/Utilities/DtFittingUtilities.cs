/*
 * Reads a drawing entity's stored fitting data into a new SolteNo.SyroDexClasses.DtObject. The
 * ObjectId overload opens the entity in its own transaction and passes it to the Entity overload,
 * which asks for every section and forwards to the flag-driven overload where all the parsing
 * happens. That overload first decodes the DTDSDATA extended data: fixed header slots, 13-slot
 * connection blocks, and an optional trailing id. Then, when any section other than connections is
 * requested, it walks the entity's extension dictionary for layer names, properties, hidden
 * properties, dimensions, overrides, labels and access data. Missing or malformed required data
 * gives null, while a failure inside an optional section is swallowed and leaves that section
 * partly filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SolteNo.Enumerations;

namespace SolteNo.Utilities
{
    /// <summary>
    /// Static helpers whose parsing methods read no static state and write only into the DtObject
    /// that each call creates, so repeated calls on the same entity build independent results.
    /// </summary>
    public static class DtFittingUtilities
    {
        private static bool WriteDebug = true;
        private static bool WriteDebugB = false;

        /// <summary>
        /// Resolves an ObjectId to its fitting data. Returns null when the id does not open as an
        /// Entity, when the Entity overload rejects the entity, or when starting the transaction or
        /// opening the id throws; the empty catch turns each of those exceptions into a null result
        /// instead of letting it reach the caller.
        /// </summary>
        public static SolteNo.SyroDexClasses.DtObject GetDtObject(ObjectId id)
        {
            Entity e = null;
            SolteNo.SyroDexClasses.DtObject result = null;

            try
            {
                // The transaction comes from AcUtilities.TransMan. The using block disposes it
                // whether or not reading succeeds, and only read-mode opens happen inside it.
                using (Transaction DwgTrans = AcUtilities.TransMan.StartTransaction())
                {
                    // The as-cast gives null for a database object that is not an Entity, and the
                    // Entity overload turns that null into a null result rather than an exception.
                    e = DwgTrans.GetObject(id, OpenMode.ForRead) as Entity;
                    // The entity is read by the overload below while the transaction is still
                    // open.
                    result = DtFittingUtilities.GetDtObject(e);
                    // Commit is reached only after the overload has returned. If Commit itself
                    // throws, result has already been assigned and is still returned after the
                    // catch; if anything earlier throws, result stays null.
                    DwgTrans.Commit();
                }
            }
            catch { }

            // Null on any failure above; otherwise whatever the Entity overload returned, which
            // may itself be null.
            return result;
        }

        /// <summary>
        /// Requests every section: connections, dimensions, properties, hidden properties,
        /// overrides, labels, layer names and access data. Because the dictionary flags are all
        /// true, the entity must also have a valid extension dictionary holding a DTDSDATA entry,
        /// or the result is null even when its XData is complete.
        /// </summary>
        public static SolteNo.SyroDexClasses.DtObject GetDtObject(Entity thisFitting)
        {
            return DtFittingUtilities.GetDtObject(thisFitting, true, true, true, true, true, true, true, true);
        }

        /// <summary>
        /// Builds a DtObject in two passes. The XData pass is mandatory: the entity must carry a
        /// DTDSDATA application record whose header parses, or the method returns null. The
        /// dictionary pass runs only when a flag other than getConnections is set, and then needs
        /// an extension dictionary containing a DTDSDATA entry. Each flag gates one section; a
        /// section whose data is absent keeps the DtObject defaults, except layer names and access
        /// data, which set fallbacks.
        /// </summary>
        public static SolteNo.SyroDexClasses.DtObject GetDtObject(Entity thisFitting, bool getConnections, bool getDimensions, bool getProperties, bool getHiddenProperties, bool getOverrides, bool getLabels, bool getLayerable, bool getAccess)
        {

            // A null entity, such as the failed cast in the ObjectId overload, gives null.
            if (thisFitting == null)
            {
                return null;
            }

            // An entity with no extended data at all cannot hold a fitting record, so null is
            // returned before any object is created.
            if (thisFitting.XData == null)
            {
                return null;
            }

            // Created with the Base context; the XData header can replace that context below, and
            // Props is rebuilt only when the parsed context is not Base.
            SolteNo.SyroDexClasses.DtObject dtObject = new SolteNo.SyroDexClasses.DtObject(SyroDexClasses.DtObject.DtObjectContext.Base);

            // dataArr is reused as scratch storage by every later section, each of which assigns
            // it before reading from it.
            TypedValue[] dataArr = null;
            // This outer try catches failures in fetching the DTDSDATA buffer or turning it into
            // an array; such a failure returns null. Header and connection parsing have their own
            // try further in, which also returns null.
            try
            {
                // Asks for the entries of the DTDSDATA application only; the buffer is disposed
                // when this using block ends, after AsArray has produced dataArr.
                using (ResultBuffer dataRb = thisFitting.GetXDataForApplication("DTDSDATA"))
                {
                    // An entity that has XData only for other applications gets null here.
                    if (dataRb == null) { return null; }

                    // Positional layout read below: [0] application name, [1] object name, [2]
                    // type, [3] context, [4] location, [5] direction, [6] normal, [7] to [10]
                    // bounds, [11] version, then 13-slot connection blocks from [12], and
                    // optionally a text id containing DTID as the last entry.
                    dataArr = dataRb.AsArray();

                    //Get ObjectId of DBObject (AcDbEntity or AcDbObject) portion of this fitting
                    dtObject.ObjId = thisFitting.ObjectId;
                    // Layer and color are taken from the entity itself, not from the XData.
                    dtObject.LayerId = thisFitting.LayerId;
                    dtObject.Color = thisFitting.Color;

                    //Get XData unambiguous portion of this fitting.
                    if (dataArr != null)
                    {
                        // The first entry must carry the application-name code; otherwise the
                        // record is not treated as a fitting record and null is returned.
                        if (dataArr[0].TypeCode == (Int16)DxfCode.ExtendedDataRegAppName)
                        {
                            // The comparison ignores case, so a stored name of DTDSDATA or
                            // dtdsData both match; any other application name gives null.
                            if (string.Compare(dataArr[0].Value.ToString(), "dtdsData", true) == 0)
                            {
                                // Any exception in this block, such as an index past the end of a
                                // short record or a direct cast of a value with the wrong type,
                                // discards the object through the catch below and the method
                                // returns null.
                                try
                                {
                                    // Index 1 is read through ToString, so any type code is
                                    // accepted for the object name.
                                    dtObject.ObjectName = dataArr[1].Value.ToString();
                                    // Enum.Parse accepts either a member name or its numeric text;
                                    // if parsing fails the ObjectType keeps its value from
                                    // construction instead of failing the whole read.
                                    try { dtObject.ObjectType = (ObjectType)Enum.Parse(typeof(ObjectType), dataArr[2].Value.ToString()); }
                                    catch { }
                                    // The parsed context decides whether Props is rebuilt below; a
                                    // failed parse leaves ObjectContext as it was after
                                    // construction.
                                    try { dtObject.ObjectContext = (SyroDexClasses.DtObject.DtObjectContext)Enum.Parse(typeof(SyroDexClasses.DtObject.DtObjectContext), dataArr[3].Value.ToString()); }
                                    catch { }
                                    // Index 11 is the last fixed slot, read before the location
                                    // fields; the direct cast needs a real value there, and
                                    // anything else throws and returns null.
                                    dtObject.ObjectVersion = (double)dataArr[11].Value;
                                    // Indices 4 to 10 are cast directly to Point3d, so each must
                                    // hold a 3D point or the record is rejected. Direction and
                                    // normal are stored as points and turned into vectors from the
                                    // origin, so a stored point (0,0,1) becomes the vector
                                    // (0,0,1).
                                    dtObject.Location = (Point3d)dataArr[4].Value;
                                    dtObject.Direction = ((Point3d)dataArr[5].Value).GetAsVector();
                                    dtObject.Normal = ((Point3d)dataArr[6].Value).GetAsVector();

                                    //try to get the fitting Id, stored as the last XData value
                                    try
                                    {
                                        // Only the last entry is checked, so the id has to follow
                                        // every connection block. Example: a record with no
                                        // connections and no id ends at index 11, the version
                                        // number, whose text lacks DTID, so DtId is left unset.
                                        string dtid = dataArr[dataArr.Length - 1].Value.ToString();
                                        // The surrounding try means any exception from reading the
                                        // entry or constructing the id only leaves DtId unset,
                                        // without failing the header.
                                        if (dtid.Contains("DTID")) { dtObject.DtId = new SolteNo.SyroDexClasses.SyroDexId(dtid); }
                                    }
                                    catch { }

                                    // Bounds are stored as a base point plus three direction
                                    // points at indices 7 to 10, each turned into a vector before
                                    // the BoundBlock3d is built.
                                    Point3d bPoint = (Point3d)dataArr[7].Value;
                                    Vector3d bLengthDirection = ((Point3d)dataArr[8].Value).GetAsVector();
                                    Vector3d bWidthDirection = ((Point3d)dataArr[9].Value).GetAsVector();
                                    Vector3d bHeightDirection = ((Point3d)dataArr[10].Value).GetAsVector();
                                    dtObject.Bounds = new BoundBlock3d(bPoint, bLengthDirection, bWidthDirection, bHeightDirection);

                                    // Props is replaced only for a non-Base context, using the
                                    // context to build the collection; for Base the DtObject keeps
                                    // the Props it was created with.
                                    if (dtObject.ObjectContext != SyroDexClasses.DtObject.DtObjectContext.Base)
                                    {
                                        dtObject.Props = new SolteNo.SyroDexClasses.PropsCollection(dtObject.ObjectContext);
                                    }

                                    // With getConnections false the blocks are skipped entirely
                                    // and Connections stays as it was created, which lets callers
                                    // skip the per-slot parsing when they need only the header.
                                    if (getConnections)
                                    {
                                        //Get XData connection portion of this fitting.
                                        //13 elements per connection.  The connection starts at index 12 and stops at Array.Length - 13
                                        int connIndex = 0;
                                        // These locals live outside the loop. A slot whose type
                                        // code matches is parsed, and a mismatched code resets the
                                        // field to its default. An enum slot whose code matches
                                        // but whose parse throws keeps the value left by the
                                        // previous block, or the initial value shown here for the
                                        // first block.
                                        SyroDexClasses.DtConnection.DuctConnectionContext connContext = SyroDexClasses.DtConnection.DuctConnectionContext.Undefined;
                                        SyroDexClasses.DtConnection.DuctConnectionType connType = SolteNo.SyroDexClasses.DtConnection.DuctConnectionType.Undefined;
                                        double connSize1 = double.NaN;
                                        double connSize2 = double.NaN;
                                        Point3d connLocation;
                                        Vector3d connDirection;
                                        Vector3d connNormal;
                                        SyroDexClasses.DtConnection.DuctConnectionSex connSex = SolteNo.SyroDexClasses.DtConnection.DuctConnectionSex.Undefined;
                                        double connLength = 0;
                                        double connElevation = 0;
                                        ObjectId connAttachedId = ObjectId.Null;
                                        SolteNo.SyroDexClasses.DtConnection.DuctConnectionDirection connAirflow = SyroDexClasses.DtConnection.DuctConnectionDirection.Bidirectional;

                                        // A block is read only when all 13 of its slots exist.
                                        // Example: with two blocks and a trailing DTID the array
                                        // has 12 + 26 + 1 = 39 entries; i takes 12 and 25, and
                                        // then 38 fails 38 <= 26, so the id is never read as a
                                        // connection. Any run of fewer than 13 entries after the
                                        // last full block is likewise ignored.
                                        for (int i = 12; i <= dataArr.Length - 13; i += 13)
                                        {
                                            // Slot 0 of a block is the connection index, read only
                                            // from a 16-bit integer code and otherwise set to 0.
                                            if (dataArr[i].TypeCode == (Int16)DxfCode.ExtendedDataInteger16)
                                            {
                                                connIndex = System.Convert.ToInt32(dataArr[i].Value);
                                            }
                                            else
                                            {
                                                connIndex = 0;
                                            }

                                            // Slots 1, 2, 8 and 12 are enums stored as 16-bit
                                            // integers. Their text form is the number, which
                                            // Enum.Parse maps to the member with that value, so a
                                            // stored 2 becomes the member whose value is 2.
                                            if (dataArr[1 + i].TypeCode == (Int16)DxfCode.ExtendedDataInteger16)
                                            {
                                                try { connContext = (SyroDexClasses.DtConnection.DuctConnectionContext)Enum.Parse(typeof(SyroDexClasses.DtConnection.DuctConnectionContext), dataArr[1 + i].Value.ToString()); }
                                                catch { }
                                            }
                                            else
                                            {
                                                // A non-integer code here means no context was
                                                // stored, so Undefined is used rather than the
                                                // previous block's value.
                                                connContext = SyroDexClasses.DtConnection.DuctConnectionContext.Undefined;
                                            }

                                            if (dataArr[2 + i].TypeCode == (Int16)DxfCode.ExtendedDataInteger16)
                                            {
                                                try { connType = (SyroDexClasses.DtConnection.DuctConnectionType)Enum.Parse(typeof(SyroDexClasses.DtConnection.DuctConnectionType), dataArr[2 + i].Value.ToString()); }
                                                catch { }
                                            }
                                            else
                                            {
                                                connType = SyroDexClasses.DtConnection.DuctConnectionType.Undefined;
                                            }

                                            // Slots 3 and 4 are sizes. A missing real code gives
                                            // NaN rather than 0, which keeps an absent size
                                            // distinct from a stored zero.
                                            if (dataArr[3 + i].TypeCode == (Int16)DxfCode.ExtendedDataReal)
                                            {
                                                connSize1 = System.Convert.ToDouble(dataArr[3 + i].Value);
                                            }
                                            else
                                            {
                                                connSize1 = double.NaN;
                                            }

                                            if (dataArr[4 + i].TypeCode == (Int16)DxfCode.ExtendedDataReal)
                                            {
                                                connSize2 = System.Convert.ToDouble(dataArr[4 + i].Value);
                                            }
                                            else
                                            {
                                                connSize2 = double.NaN;
                                            }

                                            // Slot 5 must use the world-position code; otherwise
                                            // the connection is placed at the object's own
                                            // location from index 4.
                                            if (dataArr[5 + i].TypeCode == (Int16)DxfCode.ExtendedDataWorldXCoordinate)
                                            {
                                                connLocation = (Point3d)dataArr[5 + i].Value;
                                            }
                                            else
                                            {
                                                connLocation = dtObject.Location;
                                            }

                                            // Slots 6 and 7 use the world-direction code; when a
                                            // code is absent, the object's direction and normal
                                            // from indices 5 and 6 are used instead.
                                            if (dataArr[6 + i].TypeCode == (Int16)DxfCode.ExtendedDataWorldXDir)
                                            {
                                                connDirection = ((Point3d)dataArr[6 + i].Value).GetAsVector();
                                            }
                                            else
                                            {
                                                connDirection = dtObject.Direction;
                                            }

                                            if (dataArr[7 + i].TypeCode == (Int16)DxfCode.ExtendedDataWorldXDir)
                                            {
                                                connNormal = ((Point3d)dataArr[7 + i].Value).GetAsVector();
                                            }
                                            else
                                            {
                                                connNormal = dtObject.Normal;
                                            }

                                            if (dataArr[8 + i].TypeCode == (Int16)DxfCode.ExtendedDataInteger16)
                                            {
                                                try { connSex = (SyroDexClasses.DtConnection.DuctConnectionSex)Enum.Parse(typeof(SyroDexClasses.DtConnection.DuctConnectionSex), dataArr[8 + i].Value.ToString()); }
                                                catch { }
                                            }
                                            else
                                            {
                                                connSex = SyroDexClasses.DtConnection.DuctConnectionSex.Undefined;
                                            }

                                            // Slots 9 and 10, length and elevation, fall back to 0
                                            // rather than NaN when the real code is absent.
                                            if (dataArr[9 + i].TypeCode == (Int16)DxfCode.ExtendedDataReal)
                                            {
                                                connLength = System.Convert.ToDouble(dataArr[9 + i].Value);
                                            }
                                            else
                                            {
                                                connLength = 0;
                                            }

                                            if (dataArr[10 + i].TypeCode == (Int16)DxfCode.ExtendedDataReal)
                                            {
                                                connElevation = System.Convert.ToDouble(dataArr[10 + i].Value);
                                            }
                                            else
                                            {
                                                connElevation = 0;
                                            }

                                            // Slot 11 holds the handle of the attached object,
                                            // stored with the handle code; any other code leaves
                                            // the connection unattached.
                                            if (dataArr[11 + i].TypeCode == (Int16)DxfCode.ExtendedDataHandle)
                                            {
                                                connAttachedId = ObjectId.Null;

                                                // The handle text is parsed as hexadecimal, so 1A3
                                                // gives 1*256 + 10*16 + 3 = 419. This parse sits
                                                // outside the inner try: text that is not valid
                                                // hexadecimal throws to the catch below and the
                                                // whole method returns null. A zero handle means
                                                // nothing is attached and leaves ObjectId.Null.
                                                Int64 h = System.Convert.ToInt64(dataArr[11 + i].Value.ToString(), 16);
                                                if (h != 0)
                                                {
                                                    try
                                                    {
                                                        Handle hand = new Handle(h);
                                                        // The handle is looked up in the working database
                                                        // without creating a new id; if the lookup throws,
                                                        // connAttachedId stays ObjectId.Null and the block
                                                        // is still added.
                                                        connAttachedId = HostApplicationServices.WorkingDatabase.GetObjectId(false, hand, 0);
                                                    }
                                                    catch { }
                                                }
                                            }
                                            else
                                            {
                                                connAttachedId = ObjectId.Null;
                                            }

                                            // Slot 12 is the airflow direction; a block without
                                            // the integer code is treated as Bidirectional.
                                            if (dataArr[12 + i].TypeCode == (Int16)DxfCode.ExtendedDataInteger16)
                                            {
                                                try { connAirflow = (SyroDexClasses.DtConnection.DuctConnectionDirection)Enum.Parse(typeof(SyroDexClasses.DtConnection.DuctConnectionDirection), dataArr[12 + i].Value.ToString()); }
                                                catch { }
                                            }
                                            else
                                            {
                                                connAirflow = SyroDexClasses.DtConnection.DuctConnectionDirection.Bidirectional;
                                            }

                                            // The connection is built from the values gathered for
                                            // this block, with the index from slot 0, or 0 when
                                            // that slot lacked the integer code.
                                            SyroDexClasses.DtConnection connection = new SyroDexClasses.DtConnection(connIndex, connContext, connType, connSize1, connSize2, connLocation, connDirection, connNormal, connSex, connLength, connElevation, connAttachedId, connAirflow);
                                            // Connections are keyed by the connection's ConnIndex.
                                            // Any exception from Add ends in the catch below,
                                            // which returns null for the whole object rather than
                                            // dropping one block.
                                            dtObject.Connections.Add(connection.ConnIndex, connection);
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    // Any header or connection failure discards the partly built
                                    // object.
                                    return null;
                                }
                            }
                            else { return null; }
                        }
                        else { return null; }
                    }
                }
            }
            catch
            {
                // A failure in obtaining or reading the XData buffer also returns null.
                return null;
            }

            // Only getConnections belongs to the XData pass; every other flag needs the extension
            // dictionary. When all of them are false the method skips to the return with just the
            // XData fields, and ObjectsLayerName is not set.
            if (getDimensions || getProperties || getHiddenProperties || getOverrides || getLabels || getLayerable || getAccess)
            {
                // With any of these flags set, an entity lacking a valid extension dictionary
                // yields null through the else at the end, not a partial object.
                if (!thisFitting.ExtensionDictionary.IsNull && thisFitting.ExtensionDictionary.IsValid)
                {
                    // This try wraps the whole dictionary pass. The explicit returns inside still
                    // give null, but an exception that escapes a section's own try, such as a
                    // failed layer-name read, ends the pass and the object is returned with the
                    // sections read so far.
                    try
                    {
                        ObjectId id = thisFitting.ExtensionDictionary;
                        // Objects in this pass are opened with ObjectId.Open rather than through a
                        // transaction; each using block disposes what it opened, innermost first,
                        // before the next entry is opened.
                        using (DBDictionary extDict = (DBDictionary)id.Open(OpenMode.ForRead))
                        {

                            #region Get Layerable Data

                            // Layer names come from a GELAYERABLE sub-dictionary when one is
                            // present; otherwise ObjectsLayerName falls back to the entity's own
                            // layer. TextLayerName, NumberLayerName and ElevationLayerName get no
                            // fallback.
                            if (getLayerable)
                            {
                                // The entry must be present, have a non-null id and be valid
                                // before the sub-dictionary is opened.
                                if (extDict.Contains("GELAYERABLE") && !extDict.GetAt("GELAYERABLE").IsNull && extDict.GetAt("GELAYERABLE").IsValid)
                                {
                                    id = extDict.GetAt("GELAYERABLE");
                                    using (DBDictionary xrDict = (DBDictionary)id.Open(OpenMode.ForRead))
                                    {
                                        using (DbDictionaryEnumerator xrEnumerator = xrDict.GetEnumerator())
                                        {
                                            // Each entry is an Xrecord whose first value is a
                                            // layer name; keys other than the four listed are
                                            // skipped by the switch. If the dictionary exists but
                                            // has no OBJLAYERNAME entry, ObjectsLayerName is not
                                            // set at all.
                                            while (xrEnumerator.MoveNext())
                                            {
                                                string objectName = xrEnumerator.Key;

                                                switch (objectName)
                                                {
                                                    case "OBJLAYERNAME":
                                                        using (Xrecord objRec = (Xrecord)xrDict.GetAt(xrEnumerator.Key).Open(OpenMode.ForRead))
                                                        {
                                                            using (ResultBuffer objRb = objRec.Data)
                                                            {
                                                                // Convert.ToString accepts any type code in the
                                                                // first slot. These reads have no try of their own,
                                                                // so an Xrecord without a first value throws to the
                                                                // catch at the end and ends the dictionary pass.
                                                                dataArr = objRb.AsArray();

                                                                dtObject.ObjectsLayerName = System.Convert.ToString(dataArr[0].Value);
                                                            }
                                                        }
                                                        break;
                                                    case "TEXTLAYERNAME":
                                                        using (Xrecord textRec = (Xrecord)xrDict.GetAt(xrEnumerator.Key).Open(OpenMode.ForRead))
                                                        {
                                                            using (ResultBuffer textRb = textRec.Data)
                                                            {
                                                                dataArr = textRb.AsArray();

                                                                dtObject.TextLayerName = System.Convert.ToString(dataArr[0].Value);
                                                            }
                                                        }
                                                        break;
                                                    case "NUMLAYERNAME":
                                                        using (Xrecord numRec = (Xrecord)xrDict.GetAt(xrEnumerator.Key).Open(OpenMode.ForRead))
                                                        {
                                                            using (ResultBuffer numRb = numRec.Data)
                                                            {
                                                                dataArr = numRb.AsArray();

                                                                dtObject.NumberLayerName = System.Convert.ToString(dataArr[0].Value);
                                                            }
                                                        }
                                                        break;
                                                    case "ELEVLAYERNAME":
                                                        using (Xrecord elevRec = (Xrecord)xrDict.GetAt(xrEnumerator.Key).Open(OpenMode.ForRead))
                                                        {
                                                            using (ResultBuffer elevRb = elevRec.Data)
                                                            {
                                                                dataArr = elevRb.AsArray();

                                                                dtObject.ElevationLayerName = System.Convert.ToString(dataArr[0].Value);
                                                            }
                                                        }
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The dictionary lacks a usable GELAYERABLE entry, so the
                                    // entity's layer name is used.
                                    dtObject.ObjectsLayerName = thisFitting.Layer;
                                }
                            }
                            else
                            {
                                // Also the fallback when layer data was not requested, so
                                // ObjectsLayerName is set whenever the dictionary pass runs.
                                dtObject.ObjectsLayerName = thisFitting.Layer;
                            }

                            #endregion

                            // The DTDSDATA entry is required: if it is absent, null or invalid,
                            // the method returns null even though XData and layer names were
                            // already read.
                            if (extDict.Contains("DTDSDATA"))
                            {

                                if (!extDict.GetAt("DTDSDATA").IsNull)
                                {
                                    if (extDict.GetAt("DTDSDATA").IsValid)
                                    {
                                        id = extDict.GetAt("DTDSDATA");
                                        using (DBDictionary dtdsDict = (DBDictionary)id.Open(OpenMode.ForRead))
                                        {

                                            #region Get Properties

                                            // Properties come from two places: a CONTPT Xrecord
                                            // holding a point, and a PROPERTY sub-dictionary of
                                            // Xrecords keyed by property name.
                                            if (getProperties)
                                            {
                                                //Get Readonly point.
                                                if (dtdsDict.Contains("CONTPT"))
                                                {
                                                    if (!dtdsDict.GetAt("CONTPT").IsNull)
                                                    {
                                                        if (dtdsDict.GetAt("CONTPT").IsValid)
                                                        {
                                                            // CONTPT has no try of its own: a first value that
                                                            // is not a Point3d throws to the outer catch, ending
                                                            // the dictionary pass before PROPERTY and the later
                                                            // sections are read.
                                                            using (Xrecord contRec = (Xrecord)dtdsDict.GetAt("CONTPT").Open(OpenMode.ForRead))
                                                            {
                                                                TypedValue[] ta = contRec.Data.AsArray();
                                                                dtObject.ROPoint = (Point3d)ta[0].Value;
                                                            }
                                                        }
                                                    }
                                                }

                                                if (dtdsDict.Contains("PROPERTY"))
                                                {
                                                    if (!dtdsDict.GetAt("PROPERTY").IsNull)
                                                    {
                                                        if (dtdsDict.GetAt("PROPERTY").IsValid)
                                                        {
                                                            // An exception while reading properties stops this
                                                            // loop only; keys read so far keep their values and
                                                            // the later sections still run.
                                                            try
                                                            {
                                                                id = dtdsDict.GetAt("PROPERTY");
                                                                using (DBDictionary propDict = (DBDictionary)id.Open(OpenMode.ForRead))
                                                                {
                                                                    using (DbDictionaryEnumerator propEnumerator = propDict.GetEnumerator())
                                                                    {
                                                                        while (propEnumerator.MoveNext())
                                                                        {
                                                                            // CableLength gets an empty entry first when absent,
                                                                            // so the branch below treats it as an existing key
                                                                            // and fills it from its Xrecord.
                                                                            if (propEnumerator.Key == "CableLength" && (!(dtObject.Props.ContainsKey("CableLength"))))
                                                                            {
                                                                                dtObject.Props.Add("CableLength", "");
                                                                            }

                                                                            // Both branches end with the same assignment: an
                                                                            // existing key is updated in place, a new key is
                                                                            // first added with an empty value. Either way each
                                                                            // key read ends up holding its Xrecord's first value
                                                                            // as text, while keys in Props that the dictionary
                                                                            // lacks keep their earlier values.
                                                                            if (dtObject.Props.ContainsKey(propEnumerator.Key))
                                                                            {
                                                                                using (Xrecord propRec = (Xrecord)propDict.GetAt(propEnumerator.Key).Open(OpenMode.ForRead))
                                                                                {
                                                                                    using (ResultBuffer propRb = propRec.Data)
                                                                                    {
                                                                                        dataArr = propRb.AsArray();

                                                                                        // Only the first value of each Xrecord is kept,
                                                                                        // converted to text with the current culture; a
                                                                                        // stored real 12.5 becomes 12.5 as text, with the
                                                                                        // culture's decimal separator.
                                                                                        dtObject.Props[propEnumerator.Key] = System.Convert.ToString(dataArr[0].Value);
                                                                                    }
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                dtObject.Props.Add(propEnumerator.Key, "");
                                                                                using (Xrecord propRec = (Xrecord)propDict.GetAt(propEnumerator.Key).Open(OpenMode.ForRead))
                                                                                {
                                                                                    using (ResultBuffer propRb = propRec.Data)
                                                                                    {
                                                                                        dataArr = propRb.AsArray();

                                                                                        dtObject.Props[propEnumerator.Key] = System.Convert.ToString(dataArr[0].Value);
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception)
                                                            { }
                                                        }
                                                    }
                                                }
                                            }

                                            #endregion

                                            // Hidden properties follow the same pattern as Props,
                                            // from the HIDDENPROPERTY sub-dictionary, but with no
                                            // CableLength entry added first.
                                            if (getHiddenProperties)
                                            {
                                                if (dtdsDict.Contains("HIDDENPROPERTY"))
                                                {
                                                    if (!dtdsDict.GetAt("HIDDENPROPERTY").IsNull)
                                                    {
                                                        if (dtdsDict.GetAt("HIDDENPROPERTY").IsValid)
                                                        {
                                                            try
                                                            {
                                                                id = dtdsDict.GetAt("HIDDENPROPERTY");
                                                                using (DBDictionary hiddenPropDict = (DBDictionary)id.Open(OpenMode.ForRead))
                                                                {
                                                                    using (DbDictionaryEnumerator hiddenPropEnumerator = hiddenPropDict.GetEnumerator())
                                                                    {
                                                                        while (hiddenPropEnumerator.MoveNext())
                                                                        {
                                                                            // An existing key is overwritten; a new key gets an
                                                                            // empty entry and then the stored text, so in both
                                                                            // cases the value ends as the Xrecord's first value
                                                                            // as text.
                                                                            if (dtObject.HiddenProps.ContainsKey(hiddenPropEnumerator.Key))
                                                                            {
                                                                                Xrecord hiddenPropRec = (Xrecord)hiddenPropDict.GetAt(hiddenPropEnumerator.Key).Open(OpenMode.ForRead);

                                                                                ResultBuffer hiddenPropRb = hiddenPropRec.Data;
                                                                                dataArr = hiddenPropRb.AsArray();

                                                                                dtObject.HiddenProps[hiddenPropEnumerator.Key] = System.Convert.ToString(dataArr[0].Value);

                                                                                hiddenPropRb.Dispose();
                                                                                hiddenPropRec.Dispose();
                                                                            }
                                                                            else
                                                                            {
                                                                                dtObject.HiddenProps.Add(hiddenPropEnumerator.Key, "");
                                                                                Xrecord hiddenPropRec = (Xrecord)hiddenPropDict.GetAt(hiddenPropEnumerator.Key).Open(OpenMode.ForRead);

                                                                                ResultBuffer hiddenPropRb = hiddenPropRec.Data;
                                                                                dataArr = hiddenPropRb.AsArray();

                                                                                dtObject.HiddenProps[hiddenPropEnumerator.Key] = System.Convert.ToString(dataArr[0].Value);

                                                                                hiddenPropRec.Dispose();
                                                                                hiddenPropRb.Dispose();
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception)
                                                            { }
                                                        }
                                                    }
                                                }
                                            }

                                            #region Get Dimensions

                                            // Each Xrecord in the DIMENSION sub-dictionary is
                                            // matched by name to one Dims field; names not listed
                                            // in the switch are read and ignored.
                                            if (getDimensions)
                                            {
                                                if (dtdsDict.Contains("DIMENSION"))
                                                {
                                                    if (!dtdsDict.GetAt("DIMENSION").IsNull)
                                                    {
                                                        if (dtdsDict.GetAt("DIMENSION").IsValid)
                                                        {
                                                            try
                                                            {
                                                                id = dtdsDict.GetAt("DIMENSION");
                                                                using (DBDictionary dimDict = (DBDictionary)id.Open(OpenMode.ForRead))
                                                                {
                                                                    using (DbDictionaryEnumerator dimEnumerator = dimDict.GetEnumerator())
                                                                    {
                                                                        while (dimEnumerator.MoveNext())
                                                                        {
                                                                            using (Xrecord dimRec = (Xrecord)dimDict.GetAt(dimEnumerator.Key).Open(OpenMode.ForRead))
                                                                            {
                                                                                using (ResultBuffer dimRb = dimRec.Data)
                                                                                {
                                                                                    // Every numeric dimension uses a direct double cast
                                                                                    // of the first value, so it must be stored as a
                                                                                    // real. An integer or text value throws, which stops
                                                                                    // the dimension loop at that entry while keeping the
                                                                                    // fields already set.
                                                                                    dataArr = dimRb.AsArray();

                                                                                    switch (dimEnumerator.Key)
                                                                                    {
                                                                                        case "Angle1":
                                                                                            dtObject.Dims.Angle1 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "Angle2":
                                                                                            dtObject.Dims.Angle2 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "Angle3":
                                                                                            dtObject.Dims.Angle3 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "Angle4":
                                                                                            dtObject.Dims.Angle4 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "Straight1":
                                                                                            dtObject.Dims.Straight1 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "Straight2":
                                                                                            dtObject.Dims.Straight2 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "Straight3":
                                                                                            dtObject.Dims.Straight3 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "Straight4":
                                                                                            dtObject.Dims.Straight4 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "Straight5":
                                                                                            dtObject.Dims.Straight5 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "OffsetBottom1":
                                                                                            dtObject.Dims.OffsetBottom1 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "OffsetBottom2":
                                                                                            dtObject.Dims.OffsetBottom2 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "OffsetBottom3":
                                                                                            dtObject.Dims.OffsetBottom3 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "OffsetRight1":
                                                                                            dtObject.Dims.OffsetRight1 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "OffsetRight2":
                                                                                            dtObject.Dims.OffsetRight2 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "OffsetRight3":
                                                                                            dtObject.Dims.OffsetRight3 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "OffsetLeft1":
                                                                                            dtObject.Dims.OffsetLeft1 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "OffsetLeft2":
                                                                                            dtObject.Dims.OffsetLeft2 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "OffsetLeft3":
                                                                                            dtObject.Dims.OffsetLeft3 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "OffsetTop1":
                                                                                            dtObject.Dims.OffsetTop1 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "OffsetTop2":
                                                                                            dtObject.Dims.OffsetTop2 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "OffsetTop3":
                                                                                            dtObject.Dims.OffsetTop3 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "Radius1":
                                                                                            dtObject.Dims.Radius1 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "Radius2":
                                                                                            dtObject.Dims.Radius2 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "Radius3":
                                                                                            dtObject.Dims.Radius3 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "Radius4":
                                                                                            dtObject.Dims.Radius4 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "Length1":
                                                                                            dtObject.Dims.Length1 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "Length2":
                                                                                            dtObject.Dims.Length2 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "Length3":
                                                                                            dtObject.Dims.Length3 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        case "Length4":
                                                                                            dtObject.Dims.Length4 = (double)dataArr[0].Value;
                                                                                            break;
                                                                                        // Option flags are read through ToString, so text
                                                                                        // and numbers both work. Only 0, or False or F in
                                                                                        // any case, give false; anything else, such as 1,
                                                                                        // Yes or no, gives true. A stored real 0.0 prints as
                                                                                        // 0 and so gives false.
                                                                                        case "Option1":
                                                                                            string option1 = dataArr[0].Value.ToString();
                                                                                            if (string.Compare(option1, "0") == 0 || string.Compare(option1, "False", true) == 0 || string.Compare(option1, "F", true) == 0)
                                                                                            {
                                                                                                dtObject.Dims.Option1 = false;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                dtObject.Dims.Option1 = true;
                                                                                            }
                                                                                            break;
                                                                                        case "Option2":
                                                                                            string option2 = dataArr[0].Value.ToString();
                                                                                            if (string.Compare(option2, "0") == 0 || string.Compare(option2, "False", true) == 0 || string.Compare(option2, "F", true) == 0)
                                                                                            {
                                                                                                dtObject.Dims.Option2 = false;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                dtObject.Dims.Option2 = true;
                                                                                            }
                                                                                            break;
                                                                                        case "Option3":
                                                                                            string option3 = dataArr[0].Value.ToString();
                                                                                            if (string.Compare(option3, "0") == 0 || string.Compare(option3, "False", true) == 0 || string.Compare(option3, "F", true) == 0)
                                                                                            {
                                                                                                dtObject.Dims.Option3 = false;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                dtObject.Dims.Option3 = true;
                                                                                            }
                                                                                            break;
                                                                                        case "Option4":
                                                                                            string option4 = dataArr[0].Value.ToString();
                                                                                            if (string.Compare(option4, "0") == 0 || string.Compare(option4, "False", true) == 0 || string.Compare(option4, "F", true) == 0)
                                                                                            {
                                                                                                dtObject.Dims.Option4 = false;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                dtObject.Dims.Option4 = true;
                                                                                            }
                                                                                            break;
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception)
                                                            { }
                                                        }
                                                    }
                                                }
                                            }

                                            #endregion

                                            #region Get Overrides

                                            // OVERRIDES is a single Xrecord read by position;
                                            // missing trailing entries take defaults, so a short
                                            // record still loads.
                                            if (getOverrides)
                                            {
                                                if (dtdsDict.Contains("OVERRIDES"))
                                                {
                                                    if (!dtdsDict.GetAt("OVERRIDES").IsNull)
                                                    {
                                                        if (dtdsDict.GetAt("OVERRIDES").IsValid)
                                                        {
                                                            try
                                                            {
                                                                using (Xrecord overridesRec = (Xrecord)dtdsDict.GetAt("OVERRIDES").Open(OpenMode.ForRead))
                                                                {
                                                                    using (ResultBuffer overridesRb = overridesRec.Data)
                                                                    {
                                                                        dataArr = overridesRb.AsArray();

                                                                        if (dataArr.Length >= 1)
                                                                        {
                                                                            // Label visibility treats only 0 or False (any case)
                                                                            // as false; unlike the dimension options, F here
                                                                            // means true.
                                                                            if (string.Compare(dataArr[0].Value.ToString(), "0") == 0 || string.Compare(dataArr[0].Value.ToString(), "False", true) == 0)
                                                                            {
                                                                                dtObject.Label_Visible = false;
                                                                            }
                                                                            else
                                                                            {
                                                                                dtObject.Label_Visible = true;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            dtObject.Label_Visible = true;
                                                                        }

                                                                        // Example: a two-entry record sets visibility and
                                                                        // ElevationOffset, then ElevationMessage becomes an
                                                                        // empty text and both adjustments become 0. Entries
                                                                        // 1, 3 and 4 are direct double casts, so a non-real
                                                                        // value there throws and leaves the remaining fields
                                                                        // unchanged.
                                                                        if (dataArr.Length >= 2)
                                                                        {
                                                                            dtObject.ElevationOffset = (double)dataArr[1].Value;
                                                                        }
                                                                        else
                                                                        {
                                                                            dtObject.ElevationOffset = 0;
                                                                        }

                                                                        if (dataArr.Length >= 3)
                                                                        {
                                                                            dtObject.ElevationMessage = dataArr[2].Value.ToString();
                                                                        }
                                                                        else
                                                                        {
                                                                            dtObject.ElevationMessage = "";
                                                                        }

                                                                        if (dataArr.Length >= 4)
                                                                        {
                                                                            dtObject.ElevationAdjustTop = (double)dataArr[3].Value;
                                                                        }
                                                                        else
                                                                        {
                                                                            dtObject.ElevationAdjustTop = 0;
                                                                        }

                                                                        if (dataArr.Length >= 5)
                                                                        {
                                                                            dtObject.ElevationAdjustBottom = (double)dataArr[4].Value;
                                                                        }
                                                                        else
                                                                        {
                                                                            dtObject.ElevationAdjustBottom = 0;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception)
                                                            { }
                                                        }
                                                    }
                                                }
                                            }

                                            #endregion

                                            #region Get Label data

                                            // Labels are nested three levels deep: LABEL holds one
                                            // dictionary per view direction, each of which holds
                                            // per-label entries that are either an OVERRIDES
                                            // Xrecord or a dictionary with a PARENT Xrecord and
                                            // optional CHILD records.
                                            if (getLabels)
                                            {
                                                if (dtdsDict.Contains("LABEL"))
                                                {
                                                    if (!dtdsDict.GetAt("LABEL").IsNull)
                                                    {
                                                        if (dtdsDict.GetAt("LABEL").IsValid)
                                                        {
                                                            // One try covers every direction and label, so the
                                                            // first failure, such as a missing PARENT entry or a
                                                            // too-short record, stops all remaining label
                                                            // reading while labels already stored are kept.
                                                            try
                                                            {
                                                                id = dtdsDict.GetAt("LABEL");
                                                                using (DBDictionary labelDict = (DBDictionary)id.Open(OpenMode.ForRead))
                                                                {
                                                                    using (DbDictionaryEnumerator labelEnumerator = labelDict.GetEnumerator())
                                                                    {
                                                                        while (labelEnumerator.MoveNext())
                                                                        {
                                                                            //Each view direction holds a dictionary of its labels.
                                                                            id = labelDict.GetAt(labelEnumerator.Key);
                                                                            // The direction key, for instance TOP, is copied
                                                                            // into each label's ViewDirection and decides which
                                                                            // collection the label is stored in below.
                                                                            using (DBDictionary directionDict = (DBDictionary)id.Open(OpenMode.ForRead))
                                                                            {
                                                                                using (DbDictionaryEnumerator labelNameEnumerator = directionDict.GetEnumerator())
                                                                                {
                                                                                    while (labelNameEnumerator.MoveNext())
                                                                                    {
                                                                                        // A new label per entry; it is stored under its
                                                                                        // LabelName after the branch below.
                                                                                        CoreClasses.SyncLabel label = new CoreClasses.SyncLabel();

                                                                                        if (labelNameEnumerator.Key == "OVERRIDES")
                                                                                        {
                                                                                            using (Xrecord overridesRec = (Xrecord)directionDict.GetAt(labelNameEnumerator.Key).Open(OpenMode.ForRead))
                                                                                            {
                                                                                                using (ResultBuffer overridesRb = overridesRec.Data)
                                                                                                {
                                                                                                    dataArr = overridesRb.AsArray();

                                                                                                    label.LabelName = "OVERRIDES";
                                                                                                    // For the OVERRIDES entry only TextOn is read, from
                                                                                                    // the first value through Convert.ToBoolean, and the
                                                                                                    // label is stored under the name OVERRIDES alongside
                                                                                                    // the real labels of that direction.
                                                                                                    label.TextOn = System.Convert.ToBoolean(dataArr[0].Value);
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            //Open the true dictionary.
                                                                                            id = directionDict.GetAt(labelNameEnumerator.Key);
                                                                                            using (DBDictionary trueDict = (DBDictionary)id.Open(OpenMode.ForRead))
                                                                                            {
                                                                                                // GetAt throws when PARENT is absent, which ends
                                                                                                // label reading through the catch above.
                                                                                                id = trueDict.GetAt("PARENT");
                                                                                                using (Xrecord parentRec = (Xrecord)id.Open(OpenMode.ForRead))
                                                                                                {
                                                                                                    using (ResultBuffer parentRb = parentRec.Data)
                                                                                                    {
                                                                                                        // PARENT layout by position: 0 text on, 1 leader on,
                                                                                                        // 2 text point, 3 leader point, 4 default text
                                                                                                        // point, 5 width point, 6 depth point, 7
                                                                                                        // auto-rotation, 8 manual rotation, 9 followed
                                                                                                        // connection index, 10 force vertical, 11 split
                                                                                                        // text, 12 text, 13 alternate text, 14 masking.
                                                                                                        // Entries 0 to 9 are read unconditionally, so a
                                                                                                        // record with fewer than ten entries throws.
                                                                                                        dataArr = parentRb.AsArray();

                                                                                                        label.LabelName = labelNameEnumerator.Key;
                                                                                                        label.TextOn = System.Convert.ToBoolean(dataArr[0].Value);
                                                                                                        label.LeaderOn = System.Convert.ToBoolean(dataArr[1].Value);
                                                                                                        // Stored points are 3D and only X and Y are kept, so
                                                                                                        // (2, 3, 5) becomes (2, 3).
                                                                                                        label.TextPoint = new Point2d(((Point3d)dataArr[2].Value).X, ((Point3d)dataArr[2].Value).Y);
                                                                                                        label.LeaderPoint = new Point2d(((Point3d)dataArr[3].Value).X, ((Point3d)dataArr[3].Value).Y);
                                                                                                        label.TextPointDefault = new Point2d(((Point3d)dataArr[4].Value).X, ((Point3d)dataArr[4].Value).Y);
                                                                                                        label.ManualRotation = System.Convert.ToDouble(dataArr[8].Value);
                                                                                                        // The stored number is cast straight to
                                                                                                        // AutoRotateType without checking that it names a
                                                                                                        // defined member.
                                                                                                        label.AutoRotation = (AutoRotateType)System.Convert.ToInt32(dataArr[7].Value);
                                                                                                        label.ConnFollowIndex = System.Convert.ToInt32(dataArr[9].Value);
                                                                                                        label.ViewDirection = labelEnumerator.Key;

                                                                                                        // The text values are optional: if index 12 is
                                                                                                        // absent the read throws and neither text value is
                                                                                                        // set, and a present index 12 without index 13 sets
                                                                                                        // only TextValue. An entry with another type code is
                                                                                                        // skipped.
                                                                                                        try
                                                                                                        {
                                                                                                            if (dataArr[12].TypeCode == (Int16)DxfCode.XTextString)
                                                                                                            {
                                                                                                                label.TextValue = System.Convert.ToString(dataArr[12].Value);
                                                                                                            }

                                                                                                            if (dataArr[13].TypeCode == (Int16)DxfCode.XTextString)
                                                                                                            {
                                                                                                                label.AlternateTextValue = System.Convert.ToString(dataArr[13].Value);
                                                                                                            }
                                                                                                        }
                                                                                                        catch
                                                                                                        {
                                                                                                        }

                                                                                                        // Masking is read only when a fifteenth entry exists
                                                                                                        // and carries the Bool code.
                                                                                                        if (dataArr.Length > 14)
                                                                                                        {
                                                                                                            if (dataArr[14].TypeCode == (Int16)DxfCode.Bool)
                                                                                                            {
                                                                                                                label.TextMasking = System.Convert.ToBoolean(dataArr[14].Value);
                                                                                                            }
                                                                                                        }

                                                                                                        // Entries 5, 6, 10 and 11 are read only for labels
                                                                                                        // whose name starts with CONN, each only when it
                                                                                                        // carries the expected type code; the local try
                                                                                                        // keeps a short record from stopping label reading
                                                                                                        // here.
                                                                                                        if (label.LabelName.StartsWith("CONN"))
                                                                                                        {
                                                                                                            try
                                                                                                            {
                                                                                                                if (dataArr[11].TypeCode == (Int16)DxfCode.Bool)
                                                                                                                {
                                                                                                                    label.SplitWDText = System.Convert.ToBoolean(dataArr[11].Value);
                                                                                                                }

                                                                                                                if (dataArr[10].TypeCode == (Int16)DxfCode.Bool)
                                                                                                                {
                                                                                                                    label.ForceVertical = System.Convert.ToBoolean(dataArr[10].Value);
                                                                                                                }

                                                                                                                if (dataArr[5].TypeCode == (Int16)DxfCode.XCoordinate)
                                                                                                                {
                                                                                                                    label.ConnWidthPoint = new Point2d(((Point3d)dataArr[5].Value).X, ((Point3d)dataArr[5].Value).Y);
                                                                                                                }

                                                                                                                if (dataArr[6].TypeCode == (Int16)DxfCode.XCoordinate)
                                                                                                                {
                                                                                                                    label.ConnDepthPoint = new Point2d(((Point3d)dataArr[6].Value).X, ((Point3d)dataArr[6].Value).Y);
                                                                                                                }
                                                                                                            }
                                                                                                            catch
                                                                                                            { }
                                                                                                        }
                                                                                                    }
                                                                                                }

                                                                                                //If it's not the base label, it has a child dictionary
                                                                                                if (trueDict.Count > 1)
                                                                                                {
                                                                                                    // A count above one means entries besides PARENT
                                                                                                    // exist. Only keys beginning CHILD are read, and
                                                                                                    // their first five characters are removed, so
                                                                                                    // CHILDTEXT is stored as TEXT with the Boolean from
                                                                                                    // its first value; other keys are ignored.
                                                                                                    using (DbDictionaryEnumerator childEnumerator = trueDict.GetEnumerator())
                                                                                                    {
                                                                                                        bool childState = false;

                                                                                                        while (childEnumerator.MoveNext())
                                                                                                        {
                                                                                                            if (childEnumerator.Key.StartsWith("CHILD"))
                                                                                                            {
                                                                                                                using (Xrecord childRec = (Xrecord)trueDict.GetAt(childEnumerator.Key).Open(OpenMode.ForRead))
                                                                                                                {
                                                                                                                    using (ResultBuffer childRb = childRec.Data)
                                                                                                                    {
                                                                                                                        childState = System.Convert.ToBoolean(childRb.AsArray()[0].Value);

                                                                                                                        if (childRb != null) { childRb.Dispose(); }
                                                                                                                        if (childRec != null) { childRec.Dispose(); }

                                                                                                                        // Children is created only when the first CHILD
                                                                                                                        // record is found, so a label with no CHILD records
                                                                                                                        // keeps the Children value it was created with.
                                                                                                                        if (label.Children == null) { label.Children = new Dictionary<string, bool>(); }

                                                                                                                        label.Children.Add(childEnumerator.Key.Remove(0, 5), childState);
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }

                                                                                        // Routes the label to the collection for its view
                                                                                        // direction, replacing any entry with the same name.
                                                                                        // Direction keys other than the six listed produce
                                                                                        // labels that are built and then not stored
                                                                                        // anywhere.
                                                                                        if (labelEnumerator.Key == "TOP")
                                                                                        {
                                                                                            if (dtObject.Labels_Top.ContainsKey(label.LabelName))
                                                                                            {
                                                                                                dtObject.Labels_Top[label.LabelName] = label;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                dtObject.Labels_Top.Add(label.LabelName, label);
                                                                                            }
                                                                                        }
                                                                                        else if (labelEnumerator.Key == "BOTTOM")
                                                                                        {
                                                                                            if (dtObject.Labels_Bottom.ContainsKey(label.LabelName))
                                                                                            {
                                                                                                dtObject.Labels_Bottom[label.LabelName] = label;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                dtObject.Labels_Bottom.Add(label.LabelName, label);
                                                                                            }
                                                                                        }
                                                                                        else if (labelEnumerator.Key == "RIGHT")
                                                                                        {
                                                                                            if (dtObject.Labels_Right.ContainsKey(label.LabelName))
                                                                                            {
                                                                                                dtObject.Labels_Right[label.LabelName] = label;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                dtObject.Labels_Right.Add(label.LabelName, label);
                                                                                            }
                                                                                        }
                                                                                        else if (labelEnumerator.Key == "LEFT")
                                                                                        {
                                                                                            if (dtObject.Labels_Left.ContainsKey(label.LabelName))
                                                                                            {
                                                                                                dtObject.Labels_Left[label.LabelName] = label;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                dtObject.Labels_Left.Add(label.LabelName, label);
                                                                                            }
                                                                                        }
                                                                                        else if (labelEnumerator.Key == "FRONT")
                                                                                        {
                                                                                            if (dtObject.Labels_Front.ContainsKey(label.LabelName))
                                                                                            {
                                                                                                dtObject.Labels_Front[label.LabelName] = label;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                dtObject.Labels_Front.Add(label.LabelName, label);
                                                                                            }
                                                                                        }
                                                                                        else if (labelEnumerator.Key == "BACK")
                                                                                        {
                                                                                            if (dtObject.Labels_Back.ContainsKey(label.LabelName))
                                                                                            {
                                                                                                dtObject.Labels_Back[label.LabelName] = label;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                dtObject.Labels_Back.Add(label.LabelName, label);
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception)
                                                            {
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            #endregion

                                            #region Get Access data

                                            // Access data is one ACCESS Xrecord listing a group id
                                            // first and solid ids after it.
                                            if (getAccess)
                                            {
                                                if (dtdsDict.Contains("ACCESS"))
                                                {
                                                    if (!dtdsDict.GetAt("ACCESS").IsNull)
                                                    {
                                                        if (dtdsDict.GetAt("ACCESS").IsValid)
                                                        {
                                                            try
                                                            {
                                                                // The previous access values are cleared and
                                                                // HasAccessData is set before reading, so a failure
                                                                // part-way leaves HasAccessData true with only the
                                                                // ids read so far.
                                                                dtObject.AccessGroupId = ObjectId.Null;
                                                                dtObject.AccessSolidIdCollection.Clear();
                                                                dtObject.HasAccessData = true;

                                                                id = dtdsDict.GetAt("ACCESS");
                                                                using (Xrecord accessRec = (Xrecord)id.Open(OpenMode.ForRead))
                                                                {
                                                                    if (accessRec.Data != null)
                                                                    {
                                                                        TypedValue[] accessDataArr = accessRec.Data.AsArray();
                                                                        // Index 0 must be a Group; otherwise the loop stops
                                                                        // at once, leaving no group and no solids while
                                                                        // HasAccessData stays true. Later entries are kept
                                                                        // only when they are Solid3d ids; others are
                                                                        // skipped. Example: [group, solid, line, solid]
                                                                        // gives the group and two solids.
                                                                        for (int i = 0; i <= accessDataArr.Length - 1; i++)
                                                                        {
                                                                            if (i == 0)
                                                                            {
                                                                                // Each entry is cast to ObjectId before its class is
                                                                                // checked; a value that is not an ObjectId makes the
                                                                                // cast throw into the catch below.
                                                                                if (!((ObjectId)accessDataArr[0].Value).ObjectClass.IsDerivedFrom(Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Group)))) { break; }
                                                                                dtObject.AccessGroupId = (ObjectId)accessDataArr[0].Value;
                                                                            }
                                                                            else if (((ObjectId)accessDataArr[i].Value).ObjectClass.IsDerivedFrom(Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Solid3d))))
                                                                            {
                                                                                dtObject.AccessSolidIdCollection.Add((ObjectId)accessDataArr[i].Value);
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // An Xrecord without data counts as having no access
                                                                        // data.
                                                                        dtObject.HasAccessData = false;
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception)
                                                            { }
                                                        }
                                                        else
                                                        {
                                                            dtObject.HasAccessData = false;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        dtObject.HasAccessData = false;
                                                    }
                                                }
                                                else
                                                {
                                                    // Missing, null or invalid ACCESS entries all report
                                                    // HasAccessData false; when getAccess is false the
                                                    // flag is left untouched.
                                                    dtObject.HasAccessData = false;
                                                }
                                            }

                                            #endregion
                                        }
                                    }
                                    else
                                    {
                                        // The DTDSDATA entry exists but is not valid, so the
                                        // dictionary sections cannot be read and the whole read
                                        // fails.
                                        return null;
                                    }
                                }
                                else
                                {
                                    // The DTDSDATA entry's id is null.
                                    return null;
                                }
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                    catch (Exception)
                    { }
                }
                else
                {
                    // A requested dictionary section with no usable extension dictionary fails the
                    // whole read.
                    return null;
                }
            }

            // Reached after the XData pass alone when no dictionary section was requested, or
            // after the dictionary pass, which may have stopped early on an exception.
            return dtObject;
        }
    }
}

// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
// An in-memory drawing database: objects and their ids, symbol tables, dictionaries, xrecords,
// XData per registered application, extension dictionaries and transactions (an abort takes back
// what was added inside it; no other undo).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class TransformOverrule : Overrule
    {
        public virtual void TransformBy(Entity entity, Matrix3d transform)
        {
            Overrule.NextTransform(this, entity, transform);
        }
    }

    public class Database : RXObject
    {
        private readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        private long handSeed = 1;

        public event ObjectEventHandler ObjectModified;
        public event ObjectEventHandler ObjectAppended;

        public ObjectId BlockTableId { get; private set; }
        public ObjectId LayerTableId { get; private set; }
        public ObjectId LinetypeTableId { get; private set; }
        public ObjectId TextStyleTableId { get; private set; }
        public ObjectId RegAppTableId { get; private set; }
        public ObjectId ViewTableId { get; private set; }
        public ObjectId NamedObjectsDictionaryId { get; private set; }
        public ObjectId CurrentSpaceId { get; set; }
        public ObjectId Clayer { get; set; }
        public ObjectId Textstyle { get; set; }
        public string Filename { get; set; } = "";
        public string OriginalFileName { get; set; } = "";
        public AnnotationScale Cannoscale { get; set; } = new AnnotationScale("1:1", 1.0);
        public UnitsValue Insunits { get; set; } = UnitsValue.Inches;
        public MeasurementValue Measurement { get; set; } = MeasurementValue.English;
        public TransactionManager TransactionManager { get; }

        // Header variables read from a drawing file, by name without the '$'.
        public readonly Dictionary<string, object> Header = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public Database() : this(true, true) { }

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            if (buildDefaultDrawing) { BuildDefaults(); }
        }

        // The records every drawing has: model and paper space, layer "0", the standard linetypes,
        // text style and the ACAD application.
        internal void BuildDefaults()
        {
            var bt = new BlockTable(); BlockTableId = AddObject(bt, ObjectId.Null);
            var lt = new LayerTable(); LayerTableId = AddObject(lt, ObjectId.Null);
            var ltt = new LinetypeTable(); LinetypeTableId = AddObject(ltt, ObjectId.Null);
            var tst = new TextStyleTable(); TextStyleTableId = AddObject(tst, ObjectId.Null);
            var rat = new RegAppTable(); RegAppTableId = AddObject(rat, ObjectId.Null);
            ViewTableId = AddObject(new ViewTable(), ObjectId.Null);
            NamedObjectsDictionaryId = AddObject(new DBDictionary(), ObjectId.Null);
            CurrentSpaceId = bt.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            bt.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            ltt.Add(new LinetypeTableRecord { Name = "ByBlock" });
            ltt.Add(new LinetypeTableRecord { Name = "ByLayer" });
            var cont = ltt.Add(new LinetypeTableRecord { Name = "Continuous", Comments = "Solid line" });
            Clayer = lt.Add(new LayerTableRecord { Name = "0", LinetypeObjectId = cont });
            Textstyle = tst.Add(new TextStyleTableRecord { Name = "Standard", FileName = "txt" });
            rat.Add(new RegAppTableRecord { Name = "ACAD" });
        }

        // Gives the object an id and handle in this database.
        internal ObjectId AddObject(DBObject obj, ObjectId owner)
        {
            return AddObject(obj, owner, 0);
        }

        internal ObjectId AddObject(DBObject obj, ObjectId owner, long handle)
        {
            if (handle == 0 || objects.ContainsKey(handle)) { handle = handSeed; }
            handSeed = Math.Max(handSeed, handle + 1);
            objects[handle] = obj;
            obj.ObjectId = new ObjectId(this, handle);
            obj.OwnerId = owner;
            Transaction.Adding(obj);
            ObjectAppended?.Invoke(this, new ObjectEventArgs(obj));
            return obj.ObjectId;
        }

        internal DBObject Lookup(long handle)
        {
            DBObject obj;
            return objects.TryGetValue(handle, out obj) ? obj : null;
        }

        public bool TryGetObjectId(Handle handle, out ObjectId id)
        {
            id = objects.ContainsKey(handle.Value) ? new ObjectId(this, handle.Value) : ObjectId.Null;
            return !id.IsNull;
        }

        public ObjectId GetObjectId(bool createIfNotFound, Handle handle, int reserved)
        {
            ObjectId id;
            // The createIfNotFound argument is ignored here, so a handle with no object always
            // throws, unlike AutoCAD, which with createIfNotFound true hands back a new id for
            // that handle.
            if (!TryGetObjectId(handle, out id)) { throw new Runtime.Exception(ErrorStatus.UnknownHandle); }
            return id;
        }

        internal void RaiseModified(DBObject obj)
        {
            ObjectModified?.Invoke(this, new ObjectEventArgs(obj));
        }

        // Drawing files are DXF (ASCII) here: AutoCAD's own format can't be read.
        public void ReadDwgFile(string fileName, System.IO.FileShare share, bool allowCPConversion, string password)
        {
            objects.Clear();
            handSeed = 1;
            BuildDefaults();
            DxfReader.Read(this, fileName);
            Filename = fileName;
            OriginalFileName = fileName;
        }

        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password)
        {
            ReadDwgFile(fileName, System.IO.FileShare.Read, allowCPConversion, password);
        }

        // Copies the objects into the owner (a block table, or a block table record) of this
        // database, with their entities, extension dictionaries and XData.
        public void WblockCloneObjects(ObjectIdCollection ids, ObjectId owner, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation)
        {
            // The copies keep the ids they referred to in the source database (layer, linetype, a
            // reference's block) and deferTranslation is ignored. Nothing is translated through
            // the mapping and no referenced record is brought along. AutoCAD's wblock clone
            // translates those references into the destination database and copies the records
            // they need.
            DBObject target = owner.GetObject(OpenMode.ForWrite);
            foreach (ObjectId id in ids)
            {
                DBObject src = id.GetObject(OpenMode.ForRead);
                DBObject copy;
                if (target is SymbolTable table && src is SymbolTableRecord rec)
                {
                    if (table.Has(rec.Name))
                    {
                        ObjectId existing = table[rec.Name];
                        // Every cloning mode other than Ignore replaces the existing record below,
                        // so MangleName acts as Replace here, unlike AutoCAD, where MangleName
                        // keeps both records and gives the incoming one a changed name.
                        if (cloning == DuplicateRecordCloning.Ignore) { mapping.Add(new IdPair(id, existing, true)); continue; }
                        // A block replaced keeps its record, so the references to it show the
                        // new contents.
                        if (existing.GetObject(OpenMode.ForWrite) is BlockTableRecord old && src is BlockTableRecord block)
                        {
                            foreach (ObjectId eid in old) { eid.GetObject(OpenMode.ForWrite).Erase(); }
                            old.Clear();
                            old.Origin = block.Origin;
                            foreach (ObjectId eid in block) { old.Link((Entity)owner.Database.CloneInto(eid.GetObject(OpenMode.ForRead), existing, mapping)); }
                            mapping.Add(new IdPair(id, existing, true));
                            continue;
                        }
                        existing.GetObject(OpenMode.ForWrite).Erase();
                    }
                    copy = owner.Database.CloneInto(src, owner, mapping);
                    table.Link((SymbolTableRecord)copy);
                }
                else
                {
                    copy = owner.Database.CloneInto(src, owner, mapping);
                    if (target is BlockTableRecord btr) { btr.Link((Entity)copy); }
                }
            }
        }

        internal DBObject CloneInto(DBObject src, ObjectId owner, IdMapping mapping)
        {
            DBObject copy = (DBObject)src.Clone();
            AddObject(copy, owner);
            mapping?.Add(new IdPair(src.ObjectId, copy.ObjectId, true));
            if (!src.ExtensionDictionary.IsNull)
            {
                copy.ExtensionDictionaryId = CloneInto(src.ExtensionDictionary.GetObject(OpenMode.ForRead), copy.ObjectId, mapping).ObjectId;
            }
            if (src is DBDictionary sd)
            {
                var cd = (DBDictionary)copy;
                cd.Entries.Clear();
                foreach (var e in sd.Entries) { cd.Entries[e.Key] = CloneInto(e.Value.GetObject(OpenMode.ForRead), copy.ObjectId, mapping).ObjectId; }
            }
            if (src is BlockTableRecord sb)
            {
                var cb = (BlockTableRecord)copy;
                cb.Clear();
                foreach (ObjectId eid in sb) { cb.Link((Entity)CloneInto(eid.GetObject(OpenMode.ForRead), copy.ObjectId, mapping)); }
            }
            if (src is BlockReference sr)
            {
                var cr = (BlockReference)copy;
                cr.AttributeCollection.Clear();
                foreach (ObjectId aid in sr.AttributeCollection) { cr.AttributeCollection.AppendAttribute((AttributeReference)CloneInto(aid.GetObject(OpenMode.ForRead), copy.ObjectId, mapping)); }
            }
            foreach (var app in copy.XDataApps())
            {
                var rat = (RegAppTable)RegAppTableId.GetObject(OpenMode.ForWrite);
                if (!rat.Has(app)) { rat.Add(new RegAppTableRecord { Name = app }); }
            }
            return copy;
        }

        public IEnumerable<DBObject> AllObjects { get { return objects.Values; } }

        public ObjectId GetModelSpaceId() { return ((BlockTable)BlockTableId.GetObject(OpenMode.ForRead))[BlockTableRecord.ModelSpace]; }
    }

    public enum FileOpenMode { OpenForReadAndReadShare, OpenForReadAndWriteNoShare, OpenForReadAndAllShare, OpenTryForReadShare }
    public enum DuplicateRecordCloning { NotApplicable, Ignore, Replace, Xref, MangleName, Merge }
    public enum UnitsValue { Undefined = 0, Inches = 1, Feet = 2, Millimeters = 4, Centimeters = 5, Meters = 6 }
    public enum MeasurementValue { English = 0, Metric = 1 }

    public struct ObjectId : IEquatable<ObjectId>
    {
        private readonly Database db;
        private readonly long handle;

        internal ObjectId(Database db, long handle) { this.db = db; this.handle = handle; }

        public static ObjectId Null { get { return new ObjectId(); } }
        public bool IsNull { get { return db == null; } }
        public bool IsValid { get { return db != null && db.Lookup(handle) != null; } }
        public bool IsErased { get { DBObject o = db?.Lookup(handle); return o != null && o.IsErased; } }

        public bool IsEffectivelyErased
        {
            get
            {
                DBObject o = db?.Lookup(handle);
                while (o != null)
                {
                    if (o.IsErased) { return true; }
                    o = o.OwnerId.IsNull ? null : db.Lookup(o.OwnerId.handle);
                }
                return false;
            }
        }

        public Database Database { get { return db; } }
        public Handle Handle { get { return new Handle(handle); } }
        public RXClass ObjectClass { get { DBObject o = db?.Lookup(handle); return o == null ? null : new RXClass(o.GetType(), o.DxfClassName); } }
        public ObjectId ConvertToRedirectedId() { return this; }

        public DBObject GetObject(OpenMode mode) { return GetObject(mode, false); }

        /// <summary>
        /// No transaction is needed here: the object is found and handed out directly. In AutoCAD,
        /// ObjectId.GetObject works only while a transaction is open and throws when none is.
        /// </summary>
        public DBObject GetObject(OpenMode mode, bool openErased)
        {
            DBObject o = db?.Lookup(handle);
            if (o == null || (o.IsErased && !openErased)) { throw new Runtime.Exception(o == null ? ErrorStatus.NullObjectId : ErrorStatus.WasErased); }
            o.OpenedFor(mode);
            return o;
        }

        [Obsolete("Use a transaction's GetObject")]
        public DBObject Open(OpenMode mode) { return GetObject(mode); }

        public bool Equals(ObjectId other) { return db == other.db && handle == other.handle; }
        public override bool Equals(object obj) { return obj is ObjectId && Equals((ObjectId)obj); }
        public override int GetHashCode() { return handle.GetHashCode(); }
        public static bool operator ==(ObjectId a, ObjectId b) { return a.Equals(b); }
        public static bool operator !=(ObjectId a, ObjectId b) { return !a.Equals(b); }
        public override string ToString() { return "(" + handle + ")"; }
    }

    public struct Handle
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public override string ToString() { return Value.ToString("X"); }
    }

    public enum OpenMode { ForRead, ForWrite, ForNotify }

    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(DBObject obj) { DBObject = obj; }
        public DBObject DBObject { get; }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);

    public class DBObject : GraphicsInterface.Drawable
    {
        // XData per registered application, in the order the applications were first written.
        private List<KeyValuePair<string, List<TypedValue>>> xdata = new List<KeyValuePair<string, List<TypedValue>>>();
        private bool writeEnabled = true;

        // The class name of an object read from a drawing whose class this host doesn't have.
        internal string DxfClassName;
        public ObjectId ObjectId { get; internal set; }
        public override ObjectId Id { get { return ObjectId; } }
        public ObjectId OwnerId { get; internal set; }
        public Database Database { get { return ObjectId.Database; } }
        public Handle Handle { get { return ObjectId.Handle; } }
        public bool IsErased { get; private set; }
        public bool IsWriteEnabled { get { return writeEnabled; } }
        /// <summary>
        /// This is always true in this stub, unlike AutoCAD, where it reports whether the object is
        /// currently open for read.
        /// </summary>
        public bool IsReadEnabled { get { return true; } }
        internal ObjectId ExtensionDictionaryId;
        public ObjectId ExtensionDictionary { get { return ExtensionDictionaryId; } }

        internal void OpenedFor(OpenMode mode)
        {
            writeEnabled = mode == OpenMode.ForWrite;
            if (writeEnabled) { Transaction.Touch(this); }
        }

        public void UpgradeOpen() { OpenedFor(OpenMode.ForWrite); }
        public void DowngradeOpen() { writeEnabled = false; }
        public void Erase() { Erase(true); }
        /// <summary>
        /// No check is made that the object is open for write, here or in any setter of this stub,
        /// unlike AutoCAD, which throws when an object opened only for read is changed or erased.
        /// </summary>
        public void Erase(bool erasing) { IsErased = erasing; Transaction.Touch(this); }
        /// <summary>
        /// Close does nothing here, because objects are never held open, unlike AutoCAD, where an
        /// object opened with Open stays open until Close or Dispose is called.
        /// </summary>
        public void Close() { }

        // Taken back by an aborted transaction: erased, and out of the dictionary or owner that named it.
        internal void TakeBack()
        {
            IsErased = true;
            DBObject owner = Database.Lookup(OwnerId.Handle.Value);
            if (owner is DBDictionary d) { foreach (var e in d.Entries.Where(e => e.Value == ObjectId).ToList()) { d.Entries.Remove(e.Key); } }
            if (owner != null && owner.ExtensionDictionaryId == ObjectId) { owner.ExtensionDictionaryId = ObjectId.Null; }
        }

        public void CreateExtensionDictionary()
        {
            if (!ExtensionDictionaryId.IsNull) { return; }
            if (Database == null) { throw new Runtime.Exception(ErrorStatus.NotInDatabase); }
            ExtensionDictionaryId = Database.AddObject(new DBDictionary(), ObjectId);
        }

        // All applications' XData, each led by its application name.
        public ResultBuffer XData
        {
            get
            {
                if (xdata.Count == 0) { return null; }
                var rb = new ResultBuffer();
                foreach (var app in xdata)
                {
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, app.Key));
                    foreach (TypedValue tv in app.Value) { rb.Add(tv); }
                }
                return rb;
            }
            set
            {
                // Each application named replaces its own data; an application with no data is removed.
                if (value == null) { return; }
                string app = null;
                var groups = new List<KeyValuePair<string, List<TypedValue>>>();
                foreach (TypedValue tv in value)
                {
                    if (tv.TypeCode == (short)DxfCode.ExtendedDataRegAppName)
                    {
                        app = (string)tv.Value;
                        if (Database != null && !((RegAppTable)Database.RegAppTableId.GetObject(OpenMode.ForRead)).Has(app))
                        {
                            throw new Runtime.Exception(ErrorStatus.RegappIdNotFound);
                        }
                        groups.Add(new KeyValuePair<string, List<TypedValue>>(app, new List<TypedValue>()));
                    }
                    else if (app == null) { throw new Runtime.Exception(ErrorStatus.InvalidInput); }
                    else { groups[groups.Count - 1].Value.Add(tv); }
                }
                foreach (var g in groups)
                {
                    int i = xdata.FindIndex(x => string.Equals(x.Key, g.Key, StringComparison.OrdinalIgnoreCase));
                    if (i >= 0) { xdata.RemoveAt(i); }
                    if (g.Value.Count > 0)
                    {
                        if (i >= 0) { xdata.Insert(i, g); } else { xdata.Add(g); }
                    }
                }
                Transaction.Touch(this);
            }
        }

        public ResultBuffer GetXDataForApplication(string appName)
        {
            foreach (var app in xdata)
            {
                if (string.Equals(app.Key, appName, StringComparison.OrdinalIgnoreCase))
                {
                    var rb = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, app.Key));
                    foreach (TypedValue tv in app.Value) { rb.Add(tv); }
                    return rb;
                }
            }
            return null;
        }

        internal IEnumerable<string> XDataApps() { return xdata.Select(x => x.Key).ToList(); }

        // Moves the XData's world points and directions, scales its distances and scale factors.
        public virtual void XDataTransformBy(Matrix3d transform)
        {
            foreach (var app in xdata)
            {
                for (int i = 0; i < app.Value.Count; i++)
                {
                    TypedValue tv = app.Value[i];
                    switch ((DxfCode)tv.TypeCode)
                    {
                        case DxfCode.ExtendedDataWorldXCoordinate:
                            app.Value[i] = new TypedValue(tv.TypeCode, ((Point3d)tv.Value).TransformBy(transform));
                            break;
                        case DxfCode.ExtendedDataWorldXDisp:
                        case DxfCode.ExtendedDataWorldXDir:
                            app.Value[i] = new TypedValue(tv.TypeCode, ((Point3d)tv.Value).GetAsVector().TransformBy(transform).AsPoint());
                            break;
                        case DxfCode.ExtendedDataDist:
                        case DxfCode.ExtendedDataScale:
                            app.Value[i] = new TypedValue(tv.TypeCode, (double)tv.Value * new Vector3d(1, 0, 0).TransformBy(transform).Length);
                            break;
                    }
                }
            }
            Transaction.Touch(this);
        }

        public virtual object Clone()
        {
            var copy = (DBObject)MemberwiseClone();
            copy.ObjectId = ObjectId.Null;
            copy.OwnerId = ObjectId.Null;
            copy.ExtensionDictionaryId = ObjectId.Null;
            copy.IsErased = false;
            copy.xdata = xdata.Select(x => new KeyValuePair<string, List<TypedValue>>(x.Key, new List<TypedValue>(x.Value))).ToList();
            return copy;
        }
    }

    internal static class VectorExtensions
    {
        internal static Point3d AsPoint(this Vector3d v) { return new Point3d(v.X, v.Y, v.Z); }
    }

    public class TransactionManager
    {
        private readonly Database db;
        internal TransactionManager(Database db) { this.db = db; }
        public Transaction StartTransaction() { return new Transaction(db); }
        public OpenCloseTransaction StartOpenCloseTransaction() { return new OpenCloseTransaction(db); }
        /// <summary>
        /// Like ObjectId.GetObject in this stub, this works with no open transaction, unlike
        /// AutoCAD, which requires a top transaction for it.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode) { return id.GetObject(mode); }
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) { return id.GetObject(mode, openErased); }
    }

    // Objects are live: a transaction hands out the database's own objects and, when committed,
    // raises ObjectModified for those opened for write. Abort takes back the objects added inside
    // it (and inside inner transactions that committed); other changes stay.
    public class Transaction : RXObject
    {
        internal static readonly List<Transaction> Open = new List<Transaction>();
        private readonly List<DBObject> touched = new List<DBObject>();
        private readonly List<DBObject> added = new List<DBObject>();
        private bool done;

        internal Transaction(Database db) { Database = db; Open.Add(this); }

        public Database Database { get; }
        public TransactionManager TransactionManager { get { return Database.TransactionManager; } }

        // Objects changed outside any transaction are reported at once.
        internal static void Touch(DBObject obj)
        {
            if (obj.Database == null) { return; }
            Transaction top = Open.LastOrDefault();
            if (top == null) { obj.Database.RaiseModified(obj); }
            else if (!top.touched.Contains(obj)) { top.touched.Add(obj); }
        }

        internal static void Adding(DBObject obj)
        {
            Open.LastOrDefault(t => t.Database == obj.Database)?.added.Add(obj);
        }

        public DBObject GetObject(ObjectId id, OpenMode mode) { return id.GetObject(mode); }
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) { return id.GetObject(mode, openErased); }
        /// <summary>
        /// The forceOpenOnLockedLayer argument is ignored, and no open in this stub looks at the
        /// entity's layer. AutoCAD refuses to open an entity on a locked layer for write unless
        /// this flag is true.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer) { return id.GetObject(mode, openErased); }
        /// <summary>
        /// The add flag is ignored and the object is only marked as modified. In AutoCAD, this call
        /// puts the new object in the transaction's charge, so committing or aborting closes it.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { Touch(obj); }

        public void Commit()
        {
            done = true;
            Open.Remove(this);
            Transaction outer = Open.LastOrDefault();
            foreach (DBObject obj in touched)
            {
                if (outer != null) { if (!outer.touched.Contains(obj)) { outer.touched.Add(obj); } }
                else if (obj.Database != null) { obj.Database.RaiseModified(obj); }
            }
            touched.Clear();
            Open.LastOrDefault(t => t.Database == Database)?.added.AddRange(added);
        }

        public void Abort()
        {
            done = true;
            Open.Remove(this);
            touched.Clear();
            foreach (DBObject obj in added) { obj.TakeBack(); }
        }

        public override void Dispose()
        {
            if (!done) { Abort(); }
        }
    }

    public class OpenCloseTransaction : Transaction
    {
        internal OpenCloseTransaction(Database db) : base(db) { }
    }

    public enum DxfCode
    {
        Invalid = -9999,
        Start = 0,
        Text = 1,
        XRefPath = 1,
        ShapeName = 2,
        BlockName = 2,
        AttributeTag = 2,
        SymbolTableName = 2,
        MlineStyleName = 2,
        SymbolTableRecordName = 2,
        AttributePrompt = 3,
        DimStyleName = 3,
        LinetypeProse = 3,
        TextFontFile = 3,
        Description = 3,
        DimPostString = 3,
        TextBigFontFile = 4,
        DimensionAlternativePrefixSuffix = 4,
        CLShapeName = 4,
        SymbolTableRecordComments = 4,
        Handle = 5,
        DimensionBlock = 5,
        LinetypeName = 6,
        DimBlk1 = 6,
        TextStyleName = 7,
        DimBlk2 = 7,
        LayerName = 8,
        CLShapeText = 9,
        XCoordinate = 10,
        XYZCoordinate = 10,
        YCoordinate = 20,
        ZCoordinate = 30,
        Elevation = 38,
        Thickness = 39,
        Real = 40,
        TxtSize = 40,
        ViewportHeight = 40,
        Angle = 50,
        ViewportSnapAngle = 50,
        Visibility = 60,
        Color = 62,
        Int16 = 70,
        Int32 = 90,
        Subclass = 100,
        ControlString = 102,
        GraphicsData = 310,
        HardPointerId = 340,
        Bool = 290,
        OnOffFlag = 290,
        SoftPointerId = 330,
        HardOwnershipId = 360,
        ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001,
        ExtendedDataControlString = 1002,
        ExtendedDataLayerName = 1003,
        ExtendedDataBinaryChunk = 1004,
        ExtendedDataHandle = 1005,
        ExtendedDataXCoordinate = 1010,
        ExtendedDataWorldXCoordinate = 1011,
        ExtendedDataWorldXDisp = 1012,
        ExtendedDataWorldXDir = 1013,
        ExtendedDataReal = 1040,
        ExtendedDataDist = 1041,
        ExtendedDataScale = 1042,
        ExtendedDataInteger16 = 1070,
        ExtendedDataInteger32 = 1071,
        XTextString = 300,
        XDataAsciiString = 1000,
        Int64 = 160,
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public TypedValue(int typeCode) : this(typeCode, null) { }
        public short TypeCode { get; }
        public object Value { get; }
        public override string ToString() { return "(" + TypeCode + "," + Value + ")"; }
    }

    public class ResultBuffer : IEnumerable, IDisposable
    {
        private readonly List<TypedValue> values = new List<TypedValue>();

        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { this.values.AddRange(values); }

        public void Add(TypedValue value) { values.Add(value); }
        public void Add(object value) { values.Add((TypedValue)value); }
        public TypedValue[] AsArray() { return values.ToArray(); }
        public IEnumerator GetEnumerator() { return values.GetEnumerator(); }
        public void Dispose() { }
    }

    public class ObjectIdCollection : IEnumerable<ObjectId>, IDisposable
    {
        private readonly List<ObjectId> ids = new List<ObjectId>();

        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) { this.ids.AddRange(ids); }
        public int Count { get { return ids.Count; } }
        public ObjectId this[int index] { get { return ids[index]; } }
        public int Add(ObjectId id) { ids.Add(id); return ids.Count - 1; }
        public void Remove(ObjectId id) { ids.Remove(id); }
        public bool Contains(ObjectId id) { return ids.Contains(id); }
        public void Clear() { ids.Clear(); }
        public IEnumerator<ObjectId> GetEnumerator() { return ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return ids.GetEnumerator(); }
        public void Dispose() { }
    }

    public class DBObjectCollection : IEnumerable<DBObject>, IDisposable
    {
        private readonly List<DBObject> items = new List<DBObject>();

        public int Count { get { return items.Count; } }
        public DBObject this[int index] { get { return items[index]; } }
        public int Add(DBObject obj) { items.Add(obj); return items.Count - 1; }
        public void Remove(DBObject obj) { items.Remove(obj); }
        public void Clear() { items.Clear(); }
        public IEnumerator<DBObject> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
        public void Dispose() { }
    }

    public struct IdPair
    {
        public IdPair(ObjectId key, ObjectId value, bool isCloned) { Key = key; Value = value; IsCloned = isCloned; }
        public ObjectId Key { get; }
        public ObjectId Value { get; }
        public bool IsCloned { get; }
    }

    public class IdMapping : IEnumerable<IdPair>, IDisposable
    {
        private readonly List<IdPair> pairs = new List<IdPair>();
        public void Add(IdPair pair) { pairs.Add(pair); }
        public IdPair this[ObjectId key] { get { return pairs.First(p => p.Key == key); } }
        public bool Contains(ObjectId key) { return pairs.Any(p => p.Key == key); }
        public IEnumerator<IdPair> GetEnumerator() { return pairs.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return pairs.GetEnumerator(); }
        public void Dispose() { }
    }

    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    public class DbDictionaryEnumerator : IEnumerator<DBDictionaryEntry>
    {
        private readonly List<KeyValuePair<string, ObjectId>> items;
        private int index = -1;

        internal DbDictionaryEnumerator(DBDictionary dict) { items = dict.Entries.ToList(); }
        public DBDictionaryEntry Current { get { return new DBDictionaryEntry(items[index].Key, items[index].Value); } }
        object IEnumerator.Current { get { return Current; } }
        public string Key { get { return items[index].Key; } }
        public ObjectId Value { get { return items[index].Value; } }
        public DBDictionaryEntry Entry { get { return Current; } }
        public bool MoveNext() { return ++index < items.Count; }
        public void Reset() { index = -1; }
        public void Dispose() { }
    }

    // Names are matched without regard to case, as in the host; entries keep their order.
    public class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        internal SortedDictionary<string, ObjectId> Entries = new SortedDictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public bool TreatElementsAsHard { get; set; }
        public int Count { get { return Entries.Count; } }
        public bool Contains(string key) { return Entries.ContainsKey(key); }
        public bool Contains(ObjectId id) { return Entries.Values.Contains(id); }

        public ObjectId GetAt(string key)
        {
            ObjectId id;
            if (!Entries.TryGetValue(key, out id)) { throw new Runtime.Exception(ErrorStatus.KeyNotFound); }
            return id;
        }

        public ObjectId this[string key] { get { return GetAt(key); } }

        public ObjectId SetAt(string key, DBObject value)
        {
            if (Database == null) { throw new Runtime.Exception(ErrorStatus.NotInDatabase); }
            ObjectId old;
            if (Entries.TryGetValue(key, out old) && old != value.ObjectId && old.IsValid) { old.GetObject(OpenMode.ForWrite).Erase(); }
            if (value.ObjectId.IsNull) { Database.AddObject(value, ObjectId); }
            Entries[key] = value.ObjectId;
            Transaction.Touch(this);
            return value.ObjectId;
        }

        public void Remove(string key) { Entries.Remove(key); Transaction.Touch(this); }

        public void Remove(ObjectId id)
        {
            foreach (var e in Entries.Where(e => e.Value == id).ToList()) { Entries.Remove(e.Key); }
            Transaction.Touch(this);
        }

        public DbDictionaryEnumerator GetEnumerator() { return new DbDictionaryEnumerator(this); }
        IEnumerator<DBDictionaryEntry> IEnumerable<DBDictionaryEntry>.GetEnumerator() { return GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    // A named selection of entities; the plug-in only asks whether an object is one.
    public class Group : DBObject
    {
    }

    public class Xrecord : DBObject
    {
        private TypedValue[] data = new TypedValue[0];

        public ResultBuffer Data
        {
            get { return data.Length == 0 ? null : new ResultBuffer(data); }
            set
            {
                // The host keeps flags (290-299) as 0 or 1, and gives them back so.
                data = value == null ? new TypedValue[0] : value.AsArray().Select(tv => tv.TypeCode >= 290 && tv.TypeCode <= 299 && tv.Value is bool b ? new TypedValue(tv.TypeCode, (short)(b ? 1 : 0)) : tv).ToArray();
                Transaction.Touch(this);
            }
        }
    }

    public abstract class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> records = new List<ObjectId>();

        public bool Has(string name) { return Find(name) != null; }
        public bool Has(ObjectId id) { return records.Contains(id); }

        public ObjectId this[string name]
        {
            get
            {
                SymbolTableRecord r = Find(name);
                if (r == null) { throw new Runtime.Exception(ErrorStatus.KeyNotFound); }
                return r.ObjectId;
            }
        }

        private SymbolTableRecord Find(string name)
        {
            foreach (ObjectId id in records)
            {
                var r = (SymbolTableRecord)Database.Lookup(id.Handle.Value);
                if (r != null && !r.IsErased && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase)) { return r; }
            }
            return null;
        }

        public ObjectId Add(SymbolTableRecord record)
        {
            if (Database == null) { throw new Runtime.Exception(ErrorStatus.NotInDatabase); }
            if (Has(record.Name)) { throw new Runtime.Exception(ErrorStatus.DuplicateRecordName); }
            Database.AddObject(record, ObjectId);
            records.Add(record.ObjectId);
            Transaction.Touch(this);
            return record.ObjectId;
        }

        // Takes in a record already given an id in this database.
        internal void Link(SymbolTableRecord record) { records.Add(record.ObjectId); record.OwnerId = ObjectId; }

        public IEnumerator<ObjectId> GetEnumerator() { return records.Where(id => !id.IsErased).ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        private string name = "";
        public string Name { get { return name; } set { name = value; Transaction.Touch(this); } }
    }

    public class BlockTable : SymbolTable { }
    public class LayerTable : SymbolTable { }
    public class LinetypeTable : SymbolTable { }
    public class TextStyleTable : SymbolTable { }
    public class RegAppTable : SymbolTable { }
    public class ViewTable : SymbolTable { }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        private List<ObjectId> entities = new List<ObjectId>();

        public Point3d Origin { get; set; }
        public string Comments { get; set; } = "";
        public bool IsLayout { get { return Name.StartsWith("*Model", StringComparison.OrdinalIgnoreCase) || Name.StartsWith("*Paper", StringComparison.OrdinalIgnoreCase); } }
        public bool IsAnonymous { get { return Name.StartsWith("*") && !IsLayout; } }

        public bool HasAttributeDefinitions
        {
            get { return entities.Any(id => !id.IsErased && Database.Lookup(id.Handle.Value) is AttributeDefinition); }
        }

        public ObjectId AppendEntity(Entity entity)
        {
            if (Database == null) { throw new Runtime.Exception(ErrorStatus.NotInDatabase); }
            if (!entity.ObjectId.IsNull) { throw new Runtime.Exception(ErrorStatus.AlreadyInDb); }
            if (entity.LayerId.IsNull) { entity.SetDatabaseDefaults(Database); }
            Database.AddObject(entity, ObjectId);
            entities.Add(entity.ObjectId);
            Transaction.Touch(entity);
            return entity.ObjectId;
        }

        internal void Link(Entity entity) { entities.Add(entity.ObjectId); entity.OwnerId = ObjectId; }
        internal void Clear() { entities = new List<ObjectId>(); }

        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity)
        {
            // The directOnly and forceValidity arguments are ignored, and only references whose
            // own block is this record are found. AutoCAD with directOnly false also returns
            // references reached through nesting in other blocks.
            var ids = new ObjectIdCollection();
            foreach (DBObject o in Database.AllObjects)
            {
                if (o is BlockReference br && !br.IsErased && br.BlockTableRecord == ObjectId) { ids.Add(br.ObjectId); }
            }
            return ids;
        }

        public IEnumerator<ObjectId> GetEnumerator() { return entities.Where(id => !id.IsErased).ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public override object Clone()
        {
            var copy = (BlockTableRecord)base.Clone();
            copy.entities = new List<ObjectId>();
            return copy;
        }
    }

    public enum LineWeight { ByLineWeightDefault = -3, ByBlock = -2, ByLayer = -1, LineWeight000 = 0, LineWeight005 = 5, LineWeight009 = 9, LineWeight013 = 13, LineWeight015 = 15, LineWeight018 = 18, LineWeight020 = 20, LineWeight025 = 25, LineWeight030 = 30, LineWeight035 = 35, LineWeight040 = 40, LineWeight050 = 50, LineWeight053 = 53, LineWeight060 = 60, LineWeight070 = 70, LineWeight080 = 80, LineWeight090 = 90, LineWeight100 = 100 }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Colors.Color Color { get; set; } = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, 7);
        public string Description { get; set; } = "";
        public bool IsFrozen { get; set; }
        public bool IsHidden { get; set; }
        public bool IsLocked { get; set; }
        public bool IsOff { get; set; }
        public bool IsPlottable { get; set; } = true;
        public LineWeight LineWeight { get; set; } = LineWeight.ByLineWeightDefault;
        public ObjectId LinetypeObjectId { get; set; }
    }

    public class LinetypeTableRecord : SymbolTableRecord
    {
        private double[] dashes = new double[0];
        public string Comments { get; set; } = "";
        public double PatternLength { get; set; }
        public int NumDashes { get { return dashes.Length; } set { Array.Resize(ref dashes, value); } }
        public void SetDashLengthAt(int index, double value) { dashes[index] = value; }
    }

    public class TextStyleTableRecord : SymbolTableRecord
    {
        public AnnotativeStates Annotative { get; set; } = AnnotativeStates.False;
        public string FileName { get; set; } = "";
        public string BigFontFileName { get; set; } = "";
        public GraphicsInterface.FontDescriptor Font { get; set; }
        public double TextSize { get; set; }
        public double XScale { get; set; } = 1.0;
        public double ObliquingAngle { get; set; }
    }

    public enum AnnotativeStates { False, True, NotApplicable }

    public class RegAppTableRecord : SymbolTableRecord { }

    public class ViewTableRecord : SymbolTableRecord
    {
        public Point2d CenterPoint { get; set; }
        public double Height { get; set; } = 10;
        public double Width { get; set; } = 10;
        public Point3d Target { get; set; }
        public Vector3d ViewDirection { get; set; } = new Vector3d(0, 0, 1);
        public double ViewTwist { get; set; }
    }

    public class AnnotationScale : RXObject
    {
        public AnnotationScale() { }
        internal AnnotationScale(string name, double scale) { Name = name; Scale = scale; }
        public string Name { get; set; } = "1:1";
        public double Scale { get; set; } = 1.0;
        /// <summary>
        /// PaperUnits is fixed at 1 and DrawingUnits is derived from Scale, so a Scale of 0.02
        /// gives 50. In AutoCAD, both units are values set on the scale, and Scale follows from
        /// their ratio.
        /// </summary>
        public double PaperUnits { get { return 1.0; } }
        public double DrawingUnits { get { return 1.0 / Scale; } }
    }

    public enum PlotRotation { Degrees000, Degrees090, Degrees180, Degrees270 }

    public class HostApplicationServices
    {
        public static Database WorkingDatabase { get; set; }
        public static HostApplicationServices Current { get; } = new HostApplicationServices();

        // The host's services: its registry key and its search for support files.
        public string UserRegistryProductRootKey { get; set; } = @"Software\Autodesk\AutoCAD\R24.2\ACAD-6101:409";

        // Folders searched after the drawing's own, as AutoCAD's support file search path.
        public List<string> SupportPaths { get; } = new List<string>();

        public string FindFile(string fileName, Database database, FindFileHint hint)
        {
            if (System.IO.File.Exists(fileName)) { return System.IO.Path.GetFullPath(fileName); }
            var folders = new List<string>();
            if (database != null && !string.IsNullOrEmpty(database.Filename)) { folders.Add(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(database.Filename))); }
            folders.Add(Environment.CurrentDirectory);
            folders.AddRange(SupportPaths);
            foreach (string folder in folders)
            {
                string path = System.IO.Path.Combine(folder, System.IO.Path.GetFileName(fileName));
                if (System.IO.File.Exists(path)) { return path; }
            }
            throw new Runtime.Exception(ErrorStatus.FilerError);
        }
    }

    public enum FindFileHint { Default, FontFile, CompiledShapeFile, TrueTypeFontFile, EmbeddedImageFile, XRefDrawing, PatternFile, ArxApplication, FontMapFile, UnderlayFile }

    public static class SymbolUtilityServices
    {
        public static ObjectId GetBlockModelSpaceId(Database db) { return db.GetModelSpaceId(); }
        public static ObjectId GetLinetypeContinuousId(Database db) { return ((LinetypeTable)db.LinetypeTableId.GetObject(OpenMode.ForRead))["Continuous"]; }
        public static ObjectId GetLayerZeroId(Database db) { return ((LayerTable)db.LayerTableId.GetObject(OpenMode.ForRead))["0"]; }
    }
}

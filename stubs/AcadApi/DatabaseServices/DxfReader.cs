// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
// Reads a drawing from an ASCII DXF file into a database that already has its default records:
// header variables, classes, layers, linetypes, text styles, registered applications, blocks and
// their entities, model and paper space entities, dictionaries, xrecords and groups, with XData
// and extension dictionaries. The file's handles are kept where they are free; pointers are
// resolved once everything is read. An entity of a kind not known here (the MEP duct objects…)
// is kept as a plain entity named by the file's CLASSES section.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    internal static class DxfReader
    {
        internal static void Read(Database db, string path)
        {
            if (!File.Exists(path)) { throw new Runtime.Exception(Runtime.ErrorStatus.FileNotFound, "File not found: " + path); }
            List<Record> records;
            try { records = Split(File.ReadAllLines(path)); }
            catch (FormatException e) { throw new Runtime.Exception(Runtime.ErrorStatus.FilerError, path + ": " + e.Message); }
            new Reader(db, records).Run();
        }

        private struct Pair
        {
            public int Code;
            public string Value;
            public Pair(int code, string value) { Code = code; Value = value; }
        }

        // One object of the file: from a group 0 to the next. Its own groups (Body) are apart from
        // its 102 groups and its XData (from the first 1001 on).
        private class Record
        {
            public string Type;
            public readonly List<Pair> All = new List<Pair>();
            public readonly List<Pair> Body = new List<Pair>();
            public readonly List<Pair> XData = new List<Pair>();
            public string XDictionary;

            public long Handle { get { return Hex(Str(5) ?? Str(105)); } }
            public bool Has(int code) { return Body.Any(g => g.Code == code); }
            public string Str(int code) { foreach (Pair g in Body) { if (g.Code == code) { return g.Value; } } return null; }
            public string Name(int code) { return (Str(code) ?? "").Trim(); }
            public double Dbl(int code, double def = 0) { string s = Str(code); return s == null ? def : Num(s); }
            public int Int(int code, int def = 0) { string s = Str(code); return s == null ? def : (int)Num(s); }
            public Point3d Pt(int code) { return new Point3d(Dbl(code), Dbl(code + 10), Dbl(code + 20)); }
            public Vector3d Normal { get { return Has(210) ? Pt(210).GetAsVector().GetNormal() : Vector3d.ZAxis; } }
            public IEnumerable<string> Strs(int code) { return Body.Where(g => g.Code == code).Select(g => g.Value); }

            // Points given by repeated x, y (and z) groups, in order.
            public Point3dCollection Pts(int code)
            {
                var pts = new Point3dCollection();
                for (int i = 0; i < Body.Count; i++)
                {
                    if (Body[i].Code != code) { continue; }
                    double x = Num(Body[i].Value), y = 0, z = 0;
                    if (i + 1 < Body.Count && Body[i + 1].Code == code + 10) { y = Num(Body[++i].Value); }
                    if (i + 1 < Body.Count && Body[i + 1].Code == code + 20) { z = Num(Body[++i].Value); }
                    pts.Add(new Point3d(x, y, z));
                }
                return pts;
            }
        }

        private static double Num(string s) { return double.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture); }

        private static long Hex(string s)
        {
            long h;
            return s != null && long.TryParse(s.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out h) ? h : 0;
        }

        private static List<Record> Split(string[] lines)
        {
            var records = new List<Record>();
            Record rec = null;
            bool seen100 = false, inGroup = false;
            string groupName = null;
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                int code;
                if (!int.TryParse(lines[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
                {
                    throw new FormatException("line " + (i + 1) + ": a group code was expected, not \"" + lines[i] + "\"");
                }
                string value = lines[i + 1];
                if (code == 0)
                {
                    rec = new Record { Type = value.Trim() };
                    records.Add(rec);
                    seen100 = inGroup = false;
                    continue;
                }
                if (rec == null || code == 999) { continue; }
                rec.All.Add(new Pair(code, value));
                if (code == 100) { seen100 = true; }
                if (rec.XData.Count > 0 || code == 1001) { rec.XData.Add(new Pair(code, value)); }
                else if (code == 102 && !seen100 && value.Trim().StartsWith("{")) { inGroup = true; groupName = value.Trim(); }
                else if (code == 102 && inGroup && value.Trim() == "}") { inGroup = false; }
                else if (inGroup) { if (groupName == "{ACAD_XDICTIONARY" && code == 360) { rec.XDictionary = value; } }
                else { rec.Body.Add(new Pair(code, value)); }
            }
            return records;
        }

        private class Reader
        {
            private readonly Database db;
            private readonly List<Record> records;
            private readonly Dictionary<long, ObjectId> ids = new Dictionary<long, ObjectId>();
            private readonly Dictionary<string, string> classes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            private readonly List<Action> later = new List<Action>();
            private long spare;
            private bool namedObjectsRead;

            public Reader(Database db, List<Record> records)
            {
                this.db = db;
                this.records = records;
                // Objects whose handle is taken get handles past every handle of the file.
                spare = 1 + records.Select(r => r.Handle).DefaultIfEmpty(0).Max();
            }

            public void Run()
            {
                string section = null;
                BlockTableRecord block = null;
                for (int i = 0; i < records.Count; i++)
                {
                    Record r = records[i];
                    if (r.Type == "EOF") { break; }
                    if (r.Type == "SECTION")
                    {
                        section = r.Name(2);
                        if (section == "HEADER") { ReadHeader(r); }
                        continue;
                    }
                    if (r.Type == "ENDSEC") { section = null; continue; }
                    switch (section)
                    {
                        case "CLASSES":
                            if (r.Type == "CLASS") { classes[r.Name(1)] = r.Name(2); }
                            break;
                        case "TABLES":
                            ReadTableRecord(r);
                            break;
                        case "BLOCKS":
                            if (r.Type == "BLOCK")
                            {
                                block = Block(r.Name(2), Hex(r.Str(330)));
                                block.Origin = r.Pt(10);
                                if (r.Has(4)) { block.Comments = r.Str(4); }
                            }
                            else if (r.Type == "ENDBLK") { block = null; }
                            else if (block != null) { ReadEntity(ref i, block); }
                            break;
                        case "ENTITIES":
                            ReadEntity(ref i, Block(r.Int(67) == 1 ? BlockTableRecord.PaperSpace : BlockTableRecord.ModelSpace, 0));
                            break;
                        case "OBJECTS":
                            ReadObject(r);
                            break;
                    }
                }
                foreach (Action action in later) { action(); }
                SetCurrent();
            }

            // Gives the object an id in the database, with the file's handle when it is free.
            private ObjectId Add(DBObject obj, ObjectId owner, long handle)
            {
                long h = handle;
                if (h == 0 || db.Lookup(h) != null)
                {
                    while (db.Lookup(spare) != null) { spare++; }
                    h = spare++;
                }
                ObjectId id = db.AddObject(obj, owner, h);
                if (handle != 0) { ids[handle] = id; }
                return id;
            }

            private ObjectId Id(string handle)
            {
                ObjectId id;
                return ids.TryGetValue(Hex(handle), out id) ? id : ObjectId.Null;
            }

            private T Table<T>(ObjectId id) where T : SymbolTable { return (T)db.Lookup(id.Handle.Value); }

            // The extension dictionary and XData of any object, taken in once everything is read.
            private void Common(DBObject obj, Record r)
            {
                if (r.XDictionary != null)
                {
                    later.Add(() =>
                    {
                        ObjectId dict = Id(r.XDictionary);
                        if (dict.IsNull) { return; }
                        obj.ExtensionDictionaryId = dict;
                        db.Lookup(dict.Handle.Value).OwnerId = obj.ObjectId;
                    });
                }
                if (r.XData.Count > 0)
                {
                    later.Add(() =>
                    {
                        var rat = Table<RegAppTable>(db.RegAppTableId);
                        foreach (Pair g in r.XData.Where(g => g.Code == 1001))
                        {
                            string app = g.Value.Trim();
                            if (!rat.Has(app)) { Put(rat, new RegAppTableRecord { Name = app }, 0); }
                        }
                        obj.XData = new ResultBuffer(Values(r.XData).ToArray());
                    });
                }
            }

            // Group values typed as the host types them; handles of objects of this file point
            // at the objects (ids for 330-369, 390-399, 480-481; the handle, as text, for 1005).
            private List<TypedValue> Values(List<Pair> groups)
            {
                var values = new List<TypedValue>();
                for (int i = 0; i < groups.Count; i++)
                {
                    int code = groups[i].Code;
                    string s = groups[i].Value;
                    bool point = (code >= 10 && code <= 18) || (code >= 110 && code <= 112) || code == 210 || (code >= 1010 && code <= 1013);
                    if (point && i + 1 < groups.Count && groups[i + 1].Code == code + 10)
                    {
                        double x = Num(s), y = Num(groups[++i].Value), z = 0;
                        if (i + 1 < groups.Count && groups[i + 1].Code == code + 20) { z = Num(groups[++i].Value); }
                        values.Add(new TypedValue(code, new Point3d(x, y, z)));
                    }
                    else if (code == 1001)
                    {
                        values.Add(new TypedValue(code, s.Trim()));
                    }
                    else if ((code >= 330 && code <= 369) || (code >= 390 && code <= 399) || code == 480 || code == 481)
                    {
                        values.Add(new TypedValue(code, Id(s)));
                    }
                    else if (code == 1005)
                    {
                        ObjectId id = Id(s);
                        values.Add(new TypedValue(code, id.IsNull ? s.Trim() : id.Handle.ToString()));
                    }
                    else
                    {
                        values.Add(new TypedValue(code, Typed(code, s)));
                    }
                }
                return values;
            }

            // 290-299 are flags: the host gives them as 0 or 1 (Int16).
            private static object Typed(int code, string s)
            {
                if ((code >= 10 && code <= 59) || (code >= 110 && code <= 149) || (code >= 210 && code <= 239) || (code >= 460 && code <= 469) || (code >= 1010 && code <= 1059)) { return Num(s); }
                if ((code >= 60 && code <= 79) || (code >= 170 && code <= 179) || (code >= 270 && code <= 299) || (code >= 370 && code <= 389) || (code >= 400 && code <= 409) || (code >= 1060 && code <= 1070)) { return (short)Num(s); }
                if ((code >= 90 && code <= 99) || (code >= 420 && code <= 429) || (code >= 440 && code <= 459) || code == 1071) { return (int)Num(s); }
                if (code >= 160 && code <= 169) { return (long)Num(s); }
                if ((code >= 310 && code <= 319) || code == 1004)
                {
                    s = s.Trim();
                    var bytes = new byte[s.Length / 2];
                    for (int i = 0; i < bytes.Length; i++) { bytes[i] = Convert.ToByte(s.Substring(2 * i, 2), 16); }
                    return bytes;
                }
                return s;
            }

            private void ReadHeader(Record r)
            {
                for (int i = 0; i < r.All.Count; i++)
                {
                    if (r.All[i].Code != 9) { continue; }
                    string name = r.All[i].Value.Trim().TrimStart('$');
                    var groups = new List<Pair>();
                    while (i + 1 < r.All.Count && r.All[i + 1].Code != 9) { groups.Add(r.All[++i]); }
                    if (groups.Count == 0) { continue; }
                    List<TypedValue> values = Values(groups);
                    object value = values[0].Value;
                    // Every header variable is kept in db.Header, but only INSUNITS, MEASUREMENT
                    // and CANNOSCALE change database properties here, along with CLAYER and
                    // TEXTSTYLE in SetCurrent. AutoCAD's DXF import, by contrast, sets the
                    // database's system variables from the whole header.
                    db.Header[name] = value;
                    if (name.Equals("INSUNITS", StringComparison.OrdinalIgnoreCase)) { db.Insunits = (UnitsValue)Convert.ToInt32(value); }
                    if (name.Equals("MEASUREMENT", StringComparison.OrdinalIgnoreCase)) { db.Measurement = (MeasurementValue)Convert.ToInt32(value); }
                    if (name.Equals("CANNOSCALE", StringComparison.OrdinalIgnoreCase)) { db.Cannoscale = Scale(value.ToString()); }
                }
            }

            // An annotation scale from its name: paper units to drawing units, as "1:50" or
            // "1/4\" = 1'-0\"" (feet, inches and fractions of an inch).
            private static AnnotationScale Scale(string name)
            {
                string[] sides = name.Split(name.Contains("=") ? '=' : ':');
                double paper = sides.Length == 2 ? Length(sides[0]) : 0, drawing = sides.Length == 2 ? Length(sides[1]) : 0;
                return new AnnotationScale(name, paper > 0 && drawing > 0 ? paper / drawing : 1.0);
            }

            private static double Length(string text)
            {
                double total = 0;
                foreach (string part in text.Replace("-", " ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    double factor = part.EndsWith("'") ? 12 : 1;
                    string[] fraction = part.TrimEnd('\'', '"').Split('/');
                    double n, d = 1;
                    if (!double.TryParse(fraction[0], NumberStyles.Float, CultureInfo.InvariantCulture, out n) ||
                        (fraction.Length == 2 && !double.TryParse(fraction[1], NumberStyles.Float, CultureInfo.InvariantCulture, out d))) { return 0; }
                    total += factor * n / d;
                }
                return total;
            }

            // The current layer and text style named in the header.
            private void SetCurrent()
            {
                object name;
                var layers = Table<LayerTable>(db.LayerTableId);
                if (db.Header.TryGetValue("CLAYER", out name) && layers.Has(name.ToString())) { db.Clayer = layers[name.ToString()]; }
                var styles = Table<TextStyleTable>(db.TextStyleTableId);
                if (db.Header.TryGetValue("TEXTSTYLE", out name) && styles.Has(name.ToString())) { db.Textstyle = styles[name.ToString()]; }
            }

            // A record of a table: the one of that name already there is updated, or a new one added.
            private T Put<T>(SymbolTable table, T record, long handle) where T : SymbolTableRecord
            {
                if (table.Has(record.Name))
                {
                    ObjectId id = table[record.Name];
                    if (handle != 0) { ids[handle] = id; }
                    return (T)db.Lookup(id.Handle.Value);
                }
                Add(record, table.ObjectId, handle);
                table.Link(record);
                return record;
            }

            private BlockTableRecord Block(string name, long handle)
            {
                if (name.Equals("$MODEL_SPACE", StringComparison.OrdinalIgnoreCase)) { name = BlockTableRecord.ModelSpace; }
                if (name.Equals("$PAPER_SPACE", StringComparison.OrdinalIgnoreCase)) { name = BlockTableRecord.PaperSpace; }
                ObjectId known;
                if (handle != 0 && ids.TryGetValue(handle, out known) && db.Lookup(known.Handle.Value) is BlockTableRecord btr) { return btr; }
                return Put(Table<BlockTable>(db.BlockTableId), new BlockTableRecord { Name = name }, handle);
            }

            private LayerTableRecord Layer(string name, long handle)
            {
                return Put(Table<LayerTable>(db.LayerTableId), new LayerTableRecord { Name = name, LinetypeObjectId = SymbolUtilityServices.GetLinetypeContinuousId(db) }, handle);
            }

            private void ReadTableRecord(Record r)
            {
                string name = r.Name(2);
                SymbolTableRecord rec = null;
                // Only layer, linetype, text style, registered application and block records are
                // taken in here. VPORT, VIEW, UCS and DIMSTYLE records are passed over, unlike
                // AutoCAD, whose DXF import restores them as well.
                switch (r.Type)
                {
                    case "TABLE":
                        ObjectId table = TableId(name);
                        if (!table.IsNull && r.Handle != 0) { ids[r.Handle] = table; }
                        return;
                    case "LAYER":
                        var layer = Layer(name, r.Handle);
                        int flags = r.Int(70), color = r.Int(62, 7);
                        layer.IsFrozen = (flags & 1) != 0;
                        layer.IsLocked = (flags & 4) != 0;
                        layer.IsOff = color < 0;
                        layer.Color = Color.FromColorIndex(ColorMethod.ByAci, (short)Math.Abs(color == 0 ? 7 : color));
                        if (r.Has(370)) { layer.LineWeight = (LineWeight)r.Int(370); }
                        if (r.Has(290)) { layer.IsPlottable = r.Int(290) != 0; }
                        string ltype = r.Name(6);
                        if (ltype.Length > 0)
                        {
                            later.Add(() =>
                            {
                                var ltt = Table<LinetypeTable>(db.LinetypeTableId);
                                if (ltt.Has(ltype)) { layer.LinetypeObjectId = ltt[ltype]; }
                            });
                        }
                        rec = layer;
                        break;
                    case "LTYPE":
                        var lt = Put(Table<LinetypeTable>(db.LinetypeTableId), new LinetypeTableRecord { Name = name }, r.Handle);
                        if (r.Has(3)) { lt.Comments = r.Str(3); }
                        // Only the dash lengths are read. The shapes and text embedded in a
                        // complex linetype are dropped in this stub, whereas AutoCAD keeps them
                        // with the linetype.
                        var dashes = r.Strs(49).Select(Num).ToList();
                        lt.PatternLength = r.Dbl(40);
                        lt.NumDashes = dashes.Count;
                        for (int i = 0; i < dashes.Count; i++) { lt.SetDashLengthAt(i, dashes[i]); }
                        rec = lt;
                        break;
                    case "STYLE":
                        if (name.Length == 0) { return; }
                        var style = Put(Table<TextStyleTable>(db.TextStyleTableId), new TextStyleTableRecord { Name = name }, r.Handle);
                        style.FileName = r.Str(3) ?? style.FileName;
                        style.BigFontFileName = r.Str(4) ?? "";
                        style.TextSize = r.Dbl(40);
                        style.XScale = r.Dbl(41, 1.0);
                        style.ObliquingAngle = r.Dbl(50) * Math.PI / 180;
                        // A TrueType font's name is in the ACAD XData of the style.
                        int acad = r.XData.FindIndex(g => g.Code == 1001 && g.Value.Trim() == "ACAD");
                        if (acad >= 0 && acad + 1 < r.XData.Count && r.XData[acad + 1].Code == 1000)
                        {
                            style.Font = new FontDescriptor(r.XData[acad + 1].Value, false, false, 0, 0);
                        }
                        rec = style;
                        break;
                    case "APPID":
                        rec = Put(Table<RegAppTable>(db.RegAppTableId), new RegAppTableRecord { Name = name }, r.Handle);
                        break;
                    case "BLOCK_RECORD":
                        rec = Block(name, r.Handle);
                        break;
                }
                if (rec != null) { Common(rec, r); }
            }

            private ObjectId TableId(string name)
            {
                switch (name)
                {
                    case "BLOCK_RECORD": return db.BlockTableId;
                    case "LAYER": return db.LayerTableId;
                    case "LTYPE": return db.LinetypeTableId;
                    case "STYLE": return db.TextStyleTableId;
                    case "APPID": return db.RegAppTableId;
                    case "VIEW": return db.ViewTableId;
                    default: return ObjectId.Null;
                }
            }

            // From an entity's own coordinate system (its normal's arbitrary axes) to the world.
            private static Point3d Wcs(Vector3d n, Point3d p)
            {
                if (n.IsEqualTo(Vector3d.ZAxis)) { return p; }
                Vector3d ax = (Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? Vector3d.YAxis : Vector3d.ZAxis).CrossProduct(n).GetNormal();
                Vector3d ay = n.CrossProduct(ax).GetNormal();
                return Point3d.Origin + ax * p.X + ay * p.Y + n * p.Z;
            }

            private static double Rad(double degrees) { return degrees * Math.PI / 180; }

            // The entity at records[i] (with its vertices or attributes, which i moves past),
            // added to the block.
            private void ReadEntity(ref int i, BlockTableRecord block)
            {
                Record r = records[i];
                Vector3d n = r.Normal;
                Entity e;
                var following = new List<Record>();
                if ((r.Type == "POLYLINE") || (r.Type == "INSERT" && r.Int(66) == 1))
                {
                    while (i + 1 < records.Count && records[i + 1].Type != "SEQEND" && (records[i + 1].Type == "VERTEX" || records[i + 1].Type == "ATTRIB")) { following.Add(records[++i]); }
                    if (i + 1 < records.Count && records[i + 1].Type == "SEQEND") { i++; }
                }
                switch (r.Type)
                {
                    case "LINE":
                        e = new Line(r.Pt(10), r.Pt(11)) { Normal = n, Thickness = r.Dbl(39) };
                        break;
                    case "CIRCLE":
                        e = new Circle(Wcs(n, r.Pt(10)), n, r.Dbl(40)) { Thickness = r.Dbl(39) };
                        break;
                    case "ARC":
                        e = new Arc(Wcs(n, r.Pt(10)), n, r.Dbl(40), Rad(r.Dbl(50)), Rad(r.Dbl(51))) { Thickness = r.Dbl(39) };
                        break;
                    case "LWPOLYLINE":
                        var pl = new Polyline { Normal = n, Elevation = r.Dbl(38), Thickness = r.Dbl(39) };
                        int k = -1;
                        double x = 0, y = 0, bulge = 0, sw = r.Dbl(43), ew = r.Dbl(43);
                        foreach (Pair g in r.Body.Concat(new[] { new Pair(10, "0") }))
                        {
                            if (g.Code == 10)
                            {
                                if (k >= 0) { pl.AddVertexAt(k, new Point2d(x, y), bulge, sw, ew); }
                                k++;
                                x = Num(g.Value); y = 0; bulge = 0; sw = ew = r.Dbl(43);
                            }
                            else if (k < 0) { continue; }
                            else if (g.Code == 20) { y = Num(g.Value); }
                            else if (g.Code == 40) { sw = Num(g.Value); }
                            else if (g.Code == 41) { ew = Num(g.Value); }
                            else if (g.Code == 42) { bulge = Num(g.Value); }
                        }
                        pl.Closed = (r.Int(70) & 1) != 0;
                        e = pl;
                        break;
                    case "POLYLINE":
                        e = ReadPolyline(r, following.Where(v => (v.Int(70) & 16) == 0).ToList());
                        break;
                    case "SPLINE":
                        Point3dCollection fit = r.Pts(11);
                        // The curve is rebuilt through fit points. When the file gives fewer than
                        // two fit points, the control points are taken as fit points instead.
                        // Knots and weights are not kept, so a spline stored without fit points
                        // comes out as a different curve. AutoCAD restores the spline exactly as
                        // stored.
                        e = new Spline(fit.Count >= 2 ? fit : r.Pts(10), r.Int(71, 3), r.Dbl(44));
                        break;
                    case "TEXT":
                    case "ATTDEF":
                    case "ATTRIB":
                        e = Text(r, n);
                        break;
                    case "MTEXT":
                        var m = new MText
                        {
                            Location = r.Pt(10),
                            Normal = n,
                            TextHeight = r.Dbl(40, 0.2),
                            Width = r.Dbl(41),
                            Attachment = (AttachmentPoint)r.Int(71, 1),
                            Contents = string.Concat(r.Strs(3)) + (r.Str(1) ?? ""),
                        };
                        if (r.Has(11)) { m.Direction = r.Pt(11).GetAsVector(); } else { m.Rotation = r.Dbl(50); }
                        if (r.Has(44)) { m.LineSpacingFactor = r.Dbl(44); }
                        Style(r, id => m.TextStyleId = id);
                        e = m;
                        break;
                    case "SOLID":
                        e = new Solid(Wcs(n, r.Pt(10)), Wcs(n, r.Pt(11)), Wcs(n, r.Pt(12)), Wcs(n, r.Has(13) ? r.Pt(13) : r.Pt(12))) { Normal = n, Thickness = r.Dbl(39) };
                        break;
                    case "INSERT":
                        e = new BlockReference(Wcs(n, r.Pt(10)), Block(r.Name(2), 0).ObjectId)
                        {
                            ScaleFactors = new Scale3d(r.Dbl(41, 1), r.Dbl(42, 1), r.Dbl(43, 1)),
                            Rotation = Rad(r.Dbl(50)),
                            Normal = n,
                        };
                        break;
                    case "VIEWPORT":
                        e = new Viewport
                        {
                            CenterPoint = r.Pt(10),
                            Width = r.Dbl(40, 10),
                            Height = r.Dbl(41, 10),
                            ViewCenter = new Point2d(r.Dbl(12), r.Dbl(22)),
                            ViewDirection = r.Has(16) ? r.Pt(16).GetAsVector() : Vector3d.ZAxis,
                            ViewTarget = r.Pt(17),
                            ViewHeight = r.Dbl(45, 10),
                            TwistAngle = r.Dbl(51),
                            Number = r.Int(69, -1),
                        };
                        break;
                    case "3DSOLID":
                        // The solid is left empty in this stub: its body data in the file is
                        // ignored. AutoCAD rebuilds the solid's body from that data.
                        e = new Solid3d();
                        break;
                    default:
                        // Any other kind, such as HATCH, DIMENSION, ELLIPSE, POINT or LEADER,
                        // becomes a plain entity with no geometry in this stub. AutoCAD reads
                        // these as their own entity classes.
                        e = new Entity();
                        break;
                }
                if (e.GetType() == typeof(Entity) && e.DxfClassName == null) { e.DxfClassName = ClassName(r); }
                Add(e, block.ObjectId, r.Handle);
                Properties(e, r);
                block.Link(e);
                if (e is BlockReference br)
                {
                    foreach (Record a in following.Where(a => a.Type == "ATTRIB"))
                    {
                        Entity att = Text(a, a.Normal);
                        Add(att, br.ObjectId, a.Handle);
                        Properties(att, a);
                        br.AttributeCollection.AppendAttribute((AttributeReference)att);
                    }
                }
            }

            // The class name of a kind of entity or object not known here: from CLASSES, else the
            // file's last subclass marker.
            private string ClassName(Record r)
            {
                string name;
                if (classes.TryGetValue(r.Type, out name)) { return name; }
                string marker = r.Strs(100).LastOrDefault();
                return marker != null ? marker.Trim() : "AcDb" + r.Type;
            }

            private void Properties(Entity e, Record r)
            {
                string layer = r.Name(8);
                if (layer.Length == 0) { layer = "0"; }
                Layer(layer, 0);
                e.Layer = layer;
                e.Linetype = r.Has(6) ? r.Name(6) : "ByLayer";
                int color = r.Int(62, 256);
                // Only the color index is read here, and the same holds for layers. A true color
                // or color book color given in the file is lost, though AutoCAD would restore it.
                e.Color = color == 256 ? Color.FromColorIndex(ColorMethod.ByLayer, 256) : color == 0 ? Color.FromColorIndex(ColorMethod.ByBlock, 0) : Color.FromColorIndex(ColorMethod.ByAci, (short)Math.Abs(color));
                if (r.Has(370)) { e.LineWeight = (LineWeight)r.Int(370); }
                if (r.Has(48)) { e.LinetypeScale = r.Dbl(48); }
                if (r.Has(60)) { e.Visible = r.Int(60) == 0; }
                Common(e, r);
            }

            private Entity ReadPolyline(Record r, List<Record> vertices)
            {
                int flags = r.Int(70);
                bool closed = (flags & 1) != 0;
                if ((flags & 8) != 0)
                {
                    var pts = new Point3dCollection();
                    foreach (Record v in vertices) { pts.Add(v.Pt(10)); }
                    return new Polyline3d(Poly3dType.SimplePoly, pts, closed);
                }
                if ((flags & (16 | 64)) != 0)
                {
                    // Polyface and polygon meshes become plain entities without vertices in this
                    // stub. AutoCAD reads them as PolyFaceMesh and PolygonMesh, with their
                    // vertices.
                    return new Entity { DxfClassName = (flags & 64) != 0 ? "AcDbPolyFaceMesh" : "AcDbPolygonMesh" };
                }
                var pl = new Polyline { Normal = r.Normal, Elevation = r.Pt(10).Z, Thickness = r.Dbl(39), Closed = closed };
                for (int i = 0; i < vertices.Count; i++)
                {
                    Record v = vertices[i];
                    pl.AddVertexAt(i, new Point2d(v.Dbl(10), v.Dbl(20)), v.Dbl(42), v.Dbl(40, r.Dbl(40)), v.Dbl(41, r.Dbl(41)));
                }
                return pl;
            }

            // A text, an attribute definition or an attribute.
            private DBText Text(Record r, Vector3d n)
            {
                DBText t;
                int flags = r.Int(70);
                if (r.Type == "ATTDEF")
                {
                    t = new AttributeDefinition { Tag = r.Str(2) ?? "", Prompt = r.Str(3) ?? "", Invisible = (flags & 1) != 0, Constant = (flags & 2) != 0, Verifiable = (flags & 4) != 0, Preset = (flags & 8) != 0 };
                }
                else if (r.Type == "ATTRIB")
                {
                    t = new AttributeReference { Tag = r.Str(2) ?? "", Invisible = (flags & 1) != 0, IsConstant = (flags & 2) != 0 };
                }
                else
                {
                    t = new DBText();
                }
                t.Normal = n;
                t.Position = Wcs(n, r.Pt(10));
                t.Height = r.Dbl(40, 0.2);
                t.TextString = r.Str(1) ?? "";
                t.Rotation = Rad(r.Dbl(50));
                t.WidthFactor = r.Dbl(41, 1);
                t.Oblique = Rad(r.Dbl(51));
                t.HorizontalMode = (TextHorizontalMode)r.Int(72);
                // A text's vertical mode is its 73; an attribute's (and its definition's) is its 74.
                t.VerticalMode = (TextVerticalMode)r.Int(r.Type == "TEXT" ? 73 : 74);
                t.AlignmentPoint = r.Has(11) ? Wcs(n, r.Pt(11)) : t.Position;
                Style(r, id => t.TextStyleId = id);
                return t;
            }

            private void Style(Record r, Action<ObjectId> set)
            {
                string name = r.Name(7);
                if (name.Length == 0) { return; }
                later.Add(() =>
                {
                    var styles = Table<TextStyleTable>(db.TextStyleTableId);
                    if (styles.Has(name)) { set(styles[name]); }
                });
            }

            // Dictionaries (the first is the named objects dictionary), xrecords, groups; any
            // other object is kept plain, with its class name.
            private void ReadObject(Record r)
            {
                DBObject obj;
                switch (r.Type)
                {
                    case "DICTIONARY":
                    case "ACDBDICTIONARYWDFLT":
                        DBDictionary dict;
                        if (!namedObjectsRead)
                        {
                            namedObjectsRead = true;
                            dict = (DBDictionary)db.Lookup(db.NamedObjectsDictionaryId.Handle.Value);
                            if (r.Handle != 0) { ids[r.Handle] = dict.ObjectId; }
                        }
                        else
                        {
                            dict = new DBDictionary();
                            Add(dict, ObjectId.Null, r.Handle);
                        }
                        dict.TreatElementsAsHard = r.Int(280) == 1;
                        var entries = new List<KeyValuePair<string, string>>();
                        for (int i = 0; i + 1 < r.Body.Count; i++)
                        {
                            if (r.Body[i].Code == 3 && (r.Body[i + 1].Code == 350 || r.Body[i + 1].Code == 360))
                            {
                                entries.Add(new KeyValuePair<string, string>(r.Body[i].Value, r.Body[++i].Value));
                            }
                        }
                        later.Add(() =>
                        {
                            foreach (var entry in entries)
                            {
                                ObjectId id = Id(entry.Value);
                                if (id.IsNull) { continue; }
                                dict.Entries[entry.Key] = id;
                                DBObject value = db.Lookup(id.Handle.Value);
                                if (value.OwnerId.IsNull) { value.OwnerId = dict.ObjectId; }
                            }
                        });
                        obj = dict;
                        break;
                    case "XRECORD":
                        var xr = new Xrecord();
                        Add(xr, ObjectId.Null, r.Handle);
                        // The data follows the subclass marker and the cloning flag.
                        int start = r.Body.FindIndex(g => g.Code == 100 && g.Value.Trim() == "AcDbXrecord") + 1;
                        if (start > 0 && start < r.Body.Count && r.Body[start].Code == 280) { start++; }
                        List<Pair> data = start > 0 ? r.Body.Skip(start).ToList() : r.Body.SkipWhile(g => g.Code == 5 || g.Code == 330 || g.Code == 100).ToList();
                        later.Add(() => xr.Data = data.Count == 0 ? null : new ResultBuffer(Values(data).ToArray()));
                        obj = xr;
                        break;
                    case "GROUP":
                        // The group's description and member entities are not read, so the group
                        // comes out empty. AutoCAD's import fills the group with its entities.
                        obj = new Group();
                        Add(obj, ObjectId.Null, r.Handle);
                        break;
                    default:
                        obj = new DBObject { DxfClassName = ClassName(r) };
                        Add(obj, ObjectId.Null, r.Handle);
                        break;
                }
                string owner = r.Str(330);
                if (owner != null && obj.ObjectId != db.NamedObjectsDictionaryId)
                {
                    later.Insert(0, () => { ObjectId id = Id(owner); if (!id.IsNull) { obj.OwnerId = id; } });
                }
                Common(obj, r);
            }
        }
    }
}

// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
// The entity base: layer, colour, linetype and the other common properties, extents, and
// transforming through the transform overrules.
using System;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Entity : DBObject
    {
        private string layer = "0";
        private string linetype = "ByLayer";

        // A new entity's names resolve in the working database until it is appended.
        private Database NameBase { get { return Database ?? HostApplicationServices.WorkingDatabase; } }

        private static ObjectId Find(Database db, ObjectId tableId, string name)
        {
            if (db == null) { return ObjectId.Null; }
            var table = (SymbolTable)tableId.GetObject(OpenMode.ForRead);
            return table.Has(name) ? table[name] : ObjectId.Null;
        }

        private static string NameOf(ObjectId id)
        {
            return ((SymbolTableRecord)id.GetObject(OpenMode.ForRead)).Name;
        }

        public string Layer
        {
            get { return layer; }
            set
            {
                if (NameBase != null && Find(NameBase, NameBase.LayerTableId, value).IsNull) { throw new Runtime.Exception(ErrorStatus.KeyNotFound); }
                layer = value;
                Transaction.Touch(this);
            }
        }

        public ObjectId LayerId
        {
            get { return NameBase == null ? ObjectId.Null : Find(NameBase, NameBase.LayerTableId, layer); }
            set { layer = NameOf(value); Transaction.Touch(this); }
        }

        public string Linetype
        {
            get { return linetype; }
            set { linetype = value; Transaction.Touch(this); }
        }

        public ObjectId LinetypeId
        {
            get { return NameBase == null ? ObjectId.Null : Find(NameBase, NameBase.LinetypeTableId, linetype); }
            set { linetype = NameOf(value); Transaction.Touch(this); }
        }

        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);

        public int ColorIndex
        {
            get { return Color.ColorIndex; }
            set { Color = Color.FromColorIndex(ColorMethod.ByAci, (short)value); }
        }

        public LineWeight LineWeight { get; set; } = LineWeight.ByLayer;
        public Transparency Transparency { get; set; }
        public double LinetypeScale { get; set; } = 1.0;
        public bool Visible { get; set; } = true;
        public bool CastShadows { get; set; }
        public ObjectId BlockId { get { return OwnerId; } }

        public void SetDatabaseDefaults() { SetDatabaseDefaults(HostApplicationServices.WorkingDatabase); }

        public void SetDatabaseDefaults(Database db)
        {
            layer = db == null || db.Clayer.IsNull ? "0" : NameOf(db.Clayer);
            linetype = "ByLayer";
            Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        }

        // The box around the entity's geometry; an entity without geometry has none.
        public Extents3d GeometricExtents
        {
            get
            {
                Extents3d? ext = SubGetExtents();
                if (ext == null) { throw new Runtime.Exception(ErrorStatus.InvalidExtents); }
                return ext.Value;
            }
        }

        public Extents3d? Bounds { get { return SubGetExtents(); } }

        protected internal virtual Extents3d? SubGetExtents() { return null; }

        public void TransformBy(Matrix3d transform)
        {
            Overrule.Transform(this, transform);
            Transaction.Touch(this);
        }

        // The entity's own geometry transformed; the transform overrules call down to it.
        protected internal virtual void SubTransformBy(Matrix3d transform) { }

        // The end of the transform chain: the geometry, and the XData's world points and
        // directions, which the host moves with its own entities (not with other programs' objects).
        internal void OwnTransformBy(Matrix3d transform)
        {
            SubTransformBy(transform);
            if (DxfClassName == null) { XDataTransformBy(transform); }
        }

        public Entity GetTransformedCopy(Matrix3d transform)
        {
            var copy = (Entity)Clone();
            copy.SubTransformBy(transform);
            return copy;
        }

        // Draws the entity now, through its overrules, for the active view; what it drew goes to
        // standard output, as the host's REGEN prints it.
        public void Draw() { DrawTo(Console.Out, false); }

        // The entity's heading, then one line per primitive or entity drawn.
        internal void DrawTo(System.IO.TextWriter output, bool plotting)
        {
            var vd = new ViewportDraw();
            vd.Viewport.ViewDirection = ApplicationServices.Application.DocumentManager.MdiActiveDocument?.Editor.ViewDirection ?? Vector3d.ZAxis;
            vd.Context.IsPlotGeneration = plotting;
            vd.Context.Database = Database;
            ApplyTraits(vd.SubEntityTraits);
            output.WriteLine(Handle + " " + ObjectId.ObjectClass?.Name + " layer=" + Layer);
            try
            {
                if (!WorldDraw(vd)) { ViewportDraw(vd); }
            }
            catch (System.Exception e)
            {
                vd.Log.Add("Error: " + e.GetType().Name + ": " + e.Message);
            }
            foreach (string what in vd.Log) { output.WriteLine("    " + what); }
        }

        public void RecordGraphicsModified(bool setModified) { if (setModified) { Transaction.Touch(this); } }

        // The traits this entity draws with.
        internal void ApplyTraits(SubEntityTraits traits)
        {
            traits.Layer = LayerId;
            traits.LineType = LinetypeId;
            traits.Color = Color.ColorIndex;
            traits.LineWeight = LineWeight;
        }

        // A short text for what was drawn (a text's string, a reference's block); null for none.
        protected internal virtual string Describe() { return null; }
    }
}

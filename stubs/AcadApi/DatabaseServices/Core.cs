// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class TransformOverrule : Autodesk.AutoCAD.Runtime.Overrule { public virtual void TransformBy(Entity e, Autodesk.AutoCAD.Geometry.Matrix3d m) { } }
    public class Database { }
    public struct ObjectId { }
    public struct Handle { }
    public class DBObject : Autodesk.AutoCAD.GraphicsInterface.Drawable { }
    public class Entity : DBObject { }
    public class Transaction : Autodesk.AutoCAD.Runtime.RXObject { }
    public class OpenCloseTransaction : Transaction { }
    public class TransactionManager { }
    public enum OpenMode { ForRead, ForWrite, ForNotify }
    public class DBDictionary : DBObject { }
    public class Xrecord : DBObject { }
    public class ResultBuffer { }
    public struct TypedValue { }
    public enum DxfCode { }
    public class ObjectIdCollection { }
    public class DBObjectCollection { }
    public class IdMapping { }
    public class SymbolTable : DBObject { }
    public class SymbolTableRecord : DBObject { }
    public class BlockTable : SymbolTable { }
    public class BlockTableRecord : SymbolTableRecord { }
    public class LayerTable : SymbolTable { }
    public class LayerTableRecord : SymbolTableRecord { }
    public class LinetypeTable : SymbolTable { }
    public class LinetypeTableRecord : SymbolTableRecord { }
    public class TextStyleTable : SymbolTable { }
    public class TextStyleTableRecord : SymbolTableRecord { }
    public class RegAppTable : SymbolTable { }
    public class RegAppTableRecord : SymbolTableRecord { }
    public class ViewTableRecord : SymbolTableRecord { }
    public class HostApplicationServices { }
    public class SymbolUtilityServices { }
    public class ObjectEventArgs : System.EventArgs { }
    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);
    public class AnnotationScale { }
    public class Curve : Entity { }
    public class Line : Curve { }
    public class Arc : Curve { }
    public class Circle : Curve { }
    public class Polyline : Curve { }
    public class Polyline3d : Curve { }
    public class Spline : Curve { }
    public class DBText : Entity { }
    public class MText : Entity { }
    public class Solid : Entity { }
    public class Solid3d : Entity { }
    public class Region : Entity { }
    public class BlockReference : Entity { }
    public class AttributeReference : DBText { }
    public class AttributeDefinition : DBText { }
    public class AttributeCollection { }
    public class Viewport : Entity { }
    public class SweepOptions { }
    public class SweepOptionsBuilder { }
    public class LoftOptions { }
    public enum Poly3dType { SimplePoly }
    public enum BooleanOperationType { BoolUnite, BoolIntersect, BoolSubtract }
}
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum PlotRotation { Degrees000, Degrees090, Degrees180, Degrees270 }
}

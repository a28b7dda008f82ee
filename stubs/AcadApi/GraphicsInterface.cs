// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
namespace Autodesk.AutoCAD.GraphicsInterface
{
    public class Drawable : Autodesk.AutoCAD.Runtime.RXObject { }
    public class DrawableOverrule : Autodesk.AutoCAD.Runtime.Overrule { public virtual bool WorldDraw(Drawable d, WorldDraw wd) { return false; } public virtual void ViewportDraw(Drawable d, ViewportDraw vd) { } }
    public class WorldDraw { }
    public class ViewportDraw { }
    public class WorldGeometry { }
    public class ViewportGeometry { }
    public class SubEntityTraits { }
    public class Viewport { }
    public class Context { }
    public struct FontDescriptor { }
    public class TextStyle { }
    public enum ArcType { ArcSimple, ArcSector, ArcChord }
    public enum RegenType { }
}

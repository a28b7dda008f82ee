// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor { }
    public enum PromptStatus { OK, Cancel, None, Error }
    public enum SamplerStatus { OK, NoChange, Cancel }
    public class PromptResult { }
    public class PromptPointResult : PromptResult { }
    public class PromptStringOptions { }
    public class PromptPointOptions { }
    public class JigPrompts { }
    public class JigPromptPointOptions { }
    public class Jig { protected virtual SamplerStatus Sampler(JigPrompts p) { return SamplerStatus.OK; } }
    public class EntityJig : Jig { protected virtual bool Update() { return true; } }
    public class DrawJig : Jig { protected virtual bool WorldDraw(Autodesk.AutoCAD.GraphicsInterface.WorldDraw wd) { return true; } protected virtual void ViewportDraw(Autodesk.AutoCAD.GraphicsInterface.ViewportDraw vd) { } }
}

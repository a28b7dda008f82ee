// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
namespace Autodesk.AutoCAD.Runtime
{
    public class RXObject : System.MarshalByRefObject, System.IDisposable { public void Dispose() { } }
    public class RXClass : RXObject { }
    public class Overrule : RXObject { }
    public interface IExtensionApplication { void Initialize(); void Terminate(); }
    public class CommandMethodAttribute : System.Attribute { public CommandMethodAttribute(string name) { } }
    public class Exception : System.Exception { }
    public enum ErrorStatus { OK }
}

// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document { }
    public class DocumentCollection { }
    public class DocumentLock : System.IDisposable { public void Dispose() { } }
    public class DocumentCollectionEventArgs : System.EventArgs { }
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);
    public class Application { }
}

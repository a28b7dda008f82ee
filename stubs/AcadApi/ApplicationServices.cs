// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
// The application, its documents and their events, the idle event and system variables.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document
    {
        internal Document(Database db, string name)
        {
            Database = db;
            Name = name;
            Editor = new Editor(this);
        }

        public Database Database { get; }
        public string Name { get; }
        public Editor Editor { get; }
        public Hashtable UserData { get; } = new Hashtable();
        public string CommandInProgress { get; internal set; } = "";
        public DatabaseServices.TransactionManager TransactionManager { get { return Database.TransactionManager; } }
        /// <summary>
        /// Locking does nothing in this stub: the returned lock holds no state and its Dispose
        /// releases nothing, unlike AutoCAD, where the document stays locked until the lock is
        /// disposed.
        /// </summary>
        public DocumentLock LockDocument() { return new DocumentLock(); }
    }

    public class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document doc) { Document = doc; }
        public Document Document { get; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollection : IEnumerable
    {
        private readonly List<Document> documents = new List<Document>();
        private Document active;

        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;

        public int Count { get { return documents.Count; } }

        public Document MdiActiveDocument
        {
            get { return active; }
            set
            {
                active = value;
                HostApplicationServices.WorkingDatabase = value?.Database;
                if (value != null) { DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(value)); }
            }
        }

        // Opens a drawing (a DXF file here) as a new document, then makes it the active one.
        public Document Open(string fileName)
        {
            var db = new Database(false, true);
            db.ReadDwgFile(fileName, System.IO.FileShare.Read, true, "");
            return AddDocument(db, fileName);
        }

        // A new empty drawing.
        public Document Add(string templateFileName)
        {
            // The template name is ignored here, and the new drawing gets only this stub's default
            // records, unlike AutoCAD, which builds the new document from the named template.
            return AddDocument(new Database(true, false), "Drawing" + (documents.Count + 1) + ".dwg");
        }

        private Document AddDocument(Database db, string name)
        {
            // The new document is current while its creation is announced, then activated.
            var doc = new Document(db, name);
            documents.Add(doc);
            active = doc;
            HostApplicationServices.WorkingDatabase = db;
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            MdiActiveDocument = doc;
            return doc;
        }

        public void CloseAll()
        {
            foreach (Document doc in documents.ToArray()) { DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(doc)); }
            documents.Clear();
            active = null;
        }

        public IEnumerator GetEnumerator() { return documents.GetEnumerator(); }
    }

    public static class Application
    {
        private static readonly Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "OSMODE", (short)0 },
            { "SNAPMODE", (short)0 },
            { "LOGINNAME", Environment.UserName },
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static Version Version { get; } = new Version(24, 2, 0, 0);

        public static event EventHandler Idle;

        // VIEWDIR follows the active editor's view.
        public static object GetSystemVariable(string name)
        {
            // ACADPREFIX is the support file search path, each folder followed by ';'.
            if (string.Equals(name, "ACADPREFIX", StringComparison.OrdinalIgnoreCase))
            {
                return Environment.CurrentDirectory + ";" + string.Concat(HostApplicationServices.Current.SupportPaths.ConvertAll(f => f + ";"));
            }
            if (string.Equals(name, "VIEWDIR", StringComparison.OrdinalIgnoreCase))
            {
                Vector3d dir = DocumentManager.MdiActiveDocument?.Editor.ViewDirection ?? Vector3d.ZAxis;
                return new Point3d(dir.X, dir.Y, dir.Z);
            }
            object value;
            if (!variables.TryGetValue(name, out value)) { throw new ArgumentException("Unknown system variable: " + name); }
            return value;
        }

        public static void SetSystemVariable(string name, object value)
        {
            // Any name is stored without a check in this stub, so a read-only variable such as
            // LOGINNAME can be changed, unlike AutoCAD, which rejects unknown names and read-only
            // variables.
            if (value is int i) { value = (short)i; }
            variables[name] = value;
        }

        // The host calls this when it has nothing to do, after each command.
        internal static void RaiseIdle()
        {
            Idle?.Invoke(null, EventArgs.Empty);
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    // The same application, under the namespace newer releases use.
    public static class Application
    {
        public static DocumentCollection DocumentManager { get { return ApplicationServices.Application.DocumentManager; } }
        public static Version Version { get { return ApplicationServices.Application.Version; } }
        public static object GetSystemVariable(string name) { return ApplicationServices.Application.GetSystemVariable(name); }
        public static void SetSystemVariable(string name, object value) { ApplicationServices.Application.SetSystemVariable(name, value); }

        public static event EventHandler Idle
        {
            add { ApplicationServices.Application.Idle += value; }
            remove { ApplicationServices.Application.Idle -= value; }
        }
    }
}

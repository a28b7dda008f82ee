// Stand-in for the CAD host (AutoCAD): does the host's part and no more. It opens a drawing, makes
// sure its product key is in the registry, loads the plug-in (IExtensionApplication.Initialize and
// its CommandMethod commands), then runs the command lines read from its input, raising Idle after
// each one. REGEN and PLOT draw the model-space entities through the overrules and print what was
// drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Runtime;
using Microsoft.Win32;

namespace AcadHost
{
    public class Host
    {
        private readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        private readonly List<IExtensionApplication> applications = new List<IExtensionApplication>();
        private readonly TextWriter output;

        public Host(TextWriter output)
        {
            this.output = output;
        }

        // Runs the host: args are the plug-in's path and, optionally, a drawing (DXF). The editor's
        // messages (standard output) go to the output given while it runs.
        public static int Run(string[] args, TextReader input, TextWriter output)
        {
            if (args.Length < 1)
            {
                output.WriteLine("Usage: AcadHost.exe <plug-in.dll> [drawing.dxf]");
                return 2;
            }
            TextWriter savedOut = Console.Out;
            TextReader savedIn = Editor.Input;
            Console.SetOut(output);
            Editor.Input = input;
            try
            {
                var host = new Host(output);
                if (!host.Start(args[0], args.Length > 1 ? args[1] : null)) { return 1; }
                host.Loop(input);
                host.Stop();
                return 0;
            }
            finally
            {
                output.Flush();
                Console.SetOut(savedOut);
                Editor.Input = savedIn;
            }
        }

        public IEnumerable<string> CommandNames { get { return commands.Keys; } }

        // Opens the drawing (or a new one), makes sure the product key exists, loads the plug-in.
        public bool Start(string pluginPath, string drawing)
        {
            try
            {
                if (drawing != null) { Application.DocumentManager.Open(Path.GetFullPath(drawing)); }
                else { Application.DocumentManager.Add(""); }
            }
            catch (System.Exception e)
            {
                output.WriteLine("Cannot open \"" + drawing + "\": " + e.Message);
                return false;
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(HostApplicationServices.Current.UserRegistryProductRootKey)) { }
            if (!Load(pluginPath)) { return false; }
            Idle();
            return true;
        }

        // Loads the plug-in as the host does: each IExtensionApplication made and initialized,
        // each CommandMethod collected by its name.
        public bool Load(string path)
        {
            Assembly assembly;
            Type[] types;
            try
            {
                assembly = Assembly.LoadFrom(Path.GetFullPath(path));
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            }
            catch (System.Exception e)
            {
                output.WriteLine("Cannot load \"" + path + "\": " + e.Message);
                return false;
            }
            foreach (Type type in types)
            {
                if (type.IsAbstract || type.IsInterface || !typeof(IExtensionApplication).IsAssignableFrom(type)) { continue; }
                try
                {
                    var app = (IExtensionApplication)Activator.CreateInstance(type);
                    applications.Add(app);
                    app.Initialize();
                }
                catch (System.Exception e)
                {
                    output.WriteLine("Error initializing " + type.FullName + ": " + Inner(e));
                }
            }
            foreach (Type type in types)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    foreach (CommandMethodAttribute attribute in method.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                    {
                        commands[attribute.GlobalName] = method;
                    }
                }
            }
            return true;
        }

        public void Stop()
        {
            foreach (IExtensionApplication app in applications)
            {
                try { app.Terminate(); }
                catch (System.Exception e) { output.WriteLine("Error terminating: " + Inner(e)); }
            }
            Application.DocumentManager.CloseAll();
        }

        // Reads command lines until the end of the input; a line starting with ';' is a comment.
        public void Loop(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith(";")) { continue; }
                output.WriteLine("Command: " + line);
                Execute(line);
                Idle();
            }
        }

        private static void Idle()
        {
            Application.RaiseIdle();
            Application.DocumentManager.MdiActiveDocument?.Editor.RaiseQuiescent();
        }

        public void Execute(string line)
        {
            string[] parts = line.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string name = parts[0];
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            Document doc = Application.DocumentManager.MdiActiveDocument;
            MethodInfo method;
            bool known = commands.TryGetValue(name, out method);
            // Only OPEN, REGEN, VPOINT, PLOT, MOVE and LIST are built into this host, so any other
            // AutoCAD command is reported as unknown here, while AutoCAD has its full command set.
            if (!known && Array.IndexOf(new[] { "OPEN", "REGEN", "VPOINT", "PLOT", "MOVE", "LIST" }, name.ToUpperInvariant()) < 0)
            {
                output.WriteLine("Unknown command \"" + name.ToUpperInvariant() + "\".  Press F1 for help.");
                return;
            }
            if (doc != null) { doc.CommandInProgress = name.ToUpperInvariant(); }
            try
            {
                // The CommandMethod flags are never read here, so every command runs the same way;
                // AutoCAD honours them, for example running a Session command in the application
                // context.
                if (known) { Invoke(method, name.ToUpperInvariant()); return; }
                switch (name.ToUpperInvariant())
                {
                    case "OPEN": Application.DocumentManager.Open(Path.GetFullPath(rest)); break;
                    case "REGEN": Regen(false); break;
                    case "VPOINT": doc.Editor.ViewDirection = ParseVector(rest); break;
                    case "PLOT": Plot(rest); break;
                    case "MOVE": Move(rest); break;
                    case "LIST": List(rest); break;
                }
            }
            catch (System.Exception e)
            {
                output.WriteLine("Error: " + Inner(e));
            }
            finally
            {
                if (doc != null) { doc.CommandInProgress = ""; }
            }
        }

        // A plug-in command: a static method, or an instance method on one instance per class.
        private void Invoke(MethodInfo method, string name)
        {
            object target = null;
            // Instances are kept per declaring class for the whole run; AutoCAD makes one per
            // document for instance command methods unless the command has the Session flag.
            if (!method.IsStatic && !instances.TryGetValue(method.DeclaringType, out target))
            {
                target = Activator.CreateInstance(method.DeclaringType);
                instances[method.DeclaringType] = target;
            }
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                output.WriteLine("Exception in command " + name + ": " + e.InnerException);
            }
        }

        private static string Inner(System.Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) { e = e.InnerException; }
            if (e is Autodesk.AutoCAD.Runtime.Exception ae) { return "e" + ae.ErrorStatus + ": " + ae.Message; }
            return e.GetType().Name + ": " + e.Message;
        }

        // Draws every model-space entity as the host does, WorldDraw first, ViewportDraw when it
        // asks for it, for the current view; prints the entity, then what it drew.
        public void Regen(bool plotting)
        {
            Application.DocumentManager.MdiActiveDocument.Editor.Regen(output, plotting);
        }

        private void Plot(string rest)
        {
            PlotRotation rotation;
            // Rotation is the only plot setting this host takes; AutoCAD's PLOT also asks for the
            // device, paper size, plot area and scale.
            switch (rest)
            {
                case "0": rotation = PlotRotation.Degrees000; break;
                case "90": rotation = PlotRotation.Degrees090; break;
                case "180": rotation = PlotRotation.Degrees180; break;
                case "270": rotation = PlotRotation.Degrees270; break;
                default: output.WriteLine("Plot rotation must be 0, 90, 180 or 270."); return;
            }
            PlotReactorManager.RaisePlot(rotation);
            Regen(true);
        }

        private void Move(string rest)
        {
            // MOVE takes a hex handle and a displacement on one line here, whereas AutoCAD's MOVE
            // prompts for a selection, a base point and a second point.
            string[] parts = rest.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2) { output.WriteLine("MOVE needs a handle and a displacement dx,dy,dz."); return; }
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            ObjectId id = Find(db, parts[0]);
            if (id.IsNull) { return; }
            Vector3d v = ParseVector(parts[1]);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var ent = tr.GetObject(id, OpenMode.ForWrite) as Entity;
                if (ent == null) { output.WriteLine("Object " + parts[0] + " is not an entity."); return; }
                ent.TransformBy(Matrix3d.Displacement(v));
                tr.Commit();
            }
        }

        private ObjectId Find(Database db, string handle)
        {
            long value;
            ObjectId id;
            if (!long.TryParse(handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value) || !db.TryGetObjectId(new Handle(value), out id) || id.IsErased)
            {
                output.WriteLine("No object with handle " + handle + ".");
                return ObjectId.Null;
            }
            return id;
        }

        // Lists an object (or every model-space entity): class, handle, layer, XData and the
        // extension dictionary's tree with the xrecords' data.
        public void List(string rest)
        {
            // Unlike AutoCAD's LIST, which prompts for a selection and shows no XData or extension
            // dictionary, this takes an optional hex handle and lists both.
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            if (rest.Length > 0)
            {
                ObjectId id = Find(db, rest);
                if (!id.IsNull) { ListObject(id); }
                return;
            }
            foreach (ObjectId id in (BlockTableRecord)db.GetModelSpaceId().GetObject(OpenMode.ForRead)) { ListObject(id); }
        }

        private void ListObject(ObjectId id)
        {
            DBObject obj = id.GetObject(OpenMode.ForRead);
            var ent = obj as Entity;
            output.WriteLine(id.ObjectClass.Name + "  Handle = " + id.Handle + (ent == null ? "" : "  Layer: \"" + ent.Layer + "\""));
            string text = ent?.Describe();
            if (text != null) { output.WriteLine("    " + text); }
            ResultBuffer xdata = obj.XData;
            if (xdata != null)
            {
                output.WriteLine("    XData:");
                foreach (TypedValue tv in xdata) { output.WriteLine("        " + Format(tv)); }
            }
            if (obj is DBDictionary)
            {
                ListDictionary(id, "    ");
            }
            if (obj is Xrecord record && record.Data != null)
            {
                output.WriteLine("    " + string.Join(" ", record.Data.AsArray().Select(Format)));
            }
            if (!obj.ExtensionDictionary.IsNull && obj.ExtensionDictionary.IsValid)
            {
                output.WriteLine("    Extension dictionary (" + obj.ExtensionDictionary.Handle + "):");
                ListDictionary(obj.ExtensionDictionary, "        ");
            }
        }

        private void ListDictionary(ObjectId dictId, string indent)
        {
            var dict = (DBDictionary)dictId.GetObject(OpenMode.ForRead);
            foreach (DBDictionaryEntry entry in dict)
            {
                DBObject value = entry.Value.IsValid ? entry.Value.GetObject(OpenMode.ForRead) : null;
                if (value is DBDictionary)
                {
                    output.WriteLine(indent + entry.Key + ":");
                    ListDictionary(entry.Value, indent + "    ");
                }
                else if (value is Xrecord xr)
                {
                    ResultBuffer data = xr.Data;
                    output.WriteLine(indent + entry.Key + " = " + (data == null ? "(no data)" : string.Join(" ", data.AsArray().Select(Format))));
                }
                else
                {
                    output.WriteLine(indent + entry.Key + " = " + (value == null ? "(none)" : entry.Value.ObjectClass.Name + " " + entry.Value.Handle));
                }
            }
        }

        private static string Format(TypedValue tv)
        {
            object v = tv.Value;
            string text;
            if (v is double d) { text = d.ToString("R", CultureInfo.InvariantCulture); }
            else if (v is Point3d p) { text = "(" + string.Join(",", new[] { p.X, p.Y, p.Z }.Select(c => c.ToString("R", CultureInfo.InvariantCulture))) + ")"; }
            else if (v is ObjectId oid) { text = oid.IsNull ? "<null id>" : "<id " + oid.Handle + ">"; }
            else if (v is string s) { text = "\"" + s + "\""; }
            else if (v is byte[] b) { text = BitConverter.ToString(b).Replace("-", ""); }
            else { text = Convert.ToString(v, CultureInfo.InvariantCulture); }
            return "(" + tv.TypeCode + " " + text + ")";
        }

        // "x,y,z" (z may be left out).
        private static Vector3d ParseVector(string text)
        {
            double[] v = new double[3];
            string[] parts = text.Split(',');
            if (parts.Length < 2 || parts.Length > 3) { throw new FormatException("A vector is x,y,z: \"" + text + "\"."); }
            for (int i = 0; i < parts.Length; i++) { v[i] = double.Parse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture); }
            return new Vector3d(v[0], v[1], v[2]);
        }
    }
}

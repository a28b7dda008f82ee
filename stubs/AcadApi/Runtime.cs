// Stand-in for the CAD host (AutoCAD) API: only what the plug-in calls, plainly working.
// Overrules: registered per class, filtered by an extension-dictionary entry, and chained:
// each overrule's base call goes on to the next, then to the object.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.Runtime
{
    public class RXObject : MarshalByRefObject, IDisposable
    {
        public static RXClass GetClass(Type type) { return new RXClass(type); }
        /// <summary>
        /// Dispose does nothing in this stub, while AutoCAD's RXObject releases the native object
        /// it wraps.
        /// </summary>
        public virtual void Dispose() { }
    }

    public class RXClass : RXObject
    {
        private readonly string name;

        internal RXClass(Type type) : this(type, null) { }
        internal RXClass(Type type, string name) { Type = type; this.name = name; }
        public Type Type { get; }

        // The class name as the host gives it: "AcDb" and the managed name, or a drawing's own
        // class name for objects read from a file.
        public string Name
        {
            get
            {
                if (name != null) { return name; }
                if (Type == typeof(Solid3d)) { return "AcDb3dSolid"; }
                if (Type == typeof(Polyline3d)) { return "AcDb3dPolyline"; }
                return "AcDb" + Type.Name;
            }
        }
        /// <summary>
        /// The DXF name here is the managed type name in capitals, such as SOLID3D for Solid3d,
        /// whereas AutoCAD gives the entity's DXF name, such as 3DSOLID.
        /// </summary>
        public string DxfName { get { return Type.Name.ToUpperInvariant(); } }
        public bool IsDerivedFrom(RXClass other) { return other.Type.IsAssignableFrom(Type); }
        public override bool Equals(object obj) { return obj is RXClass c && c.Type == Type && c.Name == Name; }
        public override int GetHashCode() { return Type.GetHashCode(); }

        // The host has one class object per class, so == compares classes.
        public static bool operator ==(RXClass a, RXClass b) { return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b)); }
        public static bool operator !=(RXClass a, RXClass b) { return !(a == b); }
    }

    public class Overrule : RXObject
    {
        private static readonly List<KeyValuePair<Type, Overrule>> registered = new List<KeyValuePair<Type, Overrule>>();
        private string extensionDictionaryEntry;

        public static bool Overruling { get; set; }

        public static void AddOverrule(RXClass targetClass, Overrule overrule, bool addAtHead)
        {
            var entry = new KeyValuePair<Type, Overrule>(targetClass.Type, overrule);
            if (addAtHead) { registered.Insert(0, entry); } else { registered.Add(entry); }
        }

        public static void RemoveOverrule(RXClass targetClass, Overrule overrule)
        {
            registered.RemoveAll(e => e.Key == targetClass.Type && e.Value == overrule);
        }

        public void SetExtensionDictionaryEntryFilter(string entryName) { extensionDictionaryEntry = entryName; }

        public virtual bool IsApplicable(RXObject overruledSubject) { return true; }

        private bool Accepts(RXObject subject)
        {
            var obj = subject as DBObject;
            if (extensionDictionaryEntry != null)
            {
                if (obj == null || obj.ExtensionDictionary.IsNull || !obj.ExtensionDictionary.IsValid) { return false; }
                var dict = (DBDictionary)obj.ExtensionDictionary.GetObject(OpenMode.ForRead);
                if (!dict.Contains(extensionDictionaryEntry)) { return false; }
            }
            return IsApplicable(subject);
        }

        internal static List<T> Applicable<T>(RXObject subject) where T : Overrule
        {
            if (!Overruling) { return new List<T>(); }
            return registered.Where(e => e.Key.IsInstanceOfType(subject) && e.Value is T).Select(e => (T)e.Value).Distinct().Where(o => o.Accepts(subject)).ToList();
        }

        // The chains in progress: which overrule of which subject's list is running.
        private class Chain
        {
            public RXObject Subject;
            public List<Overrule> Overrules;
            public int Index;
        }

        [ThreadStatic] private static Stack<Chain> chains;

        private static Chain Start<T>(RXObject subject) where T : Overrule
        {
            if (chains == null) { chains = new Stack<Chain>(); }
            var chain = new Chain { Subject = subject, Overrules = Applicable<T>(subject).Cast<Overrule>().ToList(), Index = -1 };
            chains.Push(chain);
            return chain;
        }

        // The next overrule after the caller in the subject's chain, or null for the object's own.
        private static Overrule Next(Overrule caller, RXObject subject)
        {
            Chain chain = chains?.FirstOrDefault(c => c.Subject == subject && c.Index >= 0 && c.Overrules[c.Index] == caller);
            if (chain == null) { return null; }
            chain.Index++;
            return chain.Index < chain.Overrules.Count ? chain.Overrules[chain.Index] : null;
        }

        internal static bool DrawWorld(Drawable drawable, WorldDraw wd)
        {
            Chain chain = Start<DrawableOverrule>(drawable);
            try
            {
                if (chain.Overrules.Count == 0) { return drawable.SubWorldDraw(wd); }
                chain.Index = 0;
                return ((DrawableOverrule)chain.Overrules[0]).WorldDraw(drawable, wd);
            }
            finally { chains.Pop(); }
        }

        internal static void DrawViewport(Drawable drawable, ViewportDraw vd)
        {
            Chain chain = Start<DrawableOverrule>(drawable);
            try
            {
                if (chain.Overrules.Count == 0) { drawable.SubViewportDraw(vd); return; }
                chain.Index = 0;
                ((DrawableOverrule)chain.Overrules[0]).ViewportDraw(drawable, vd);
            }
            finally { chains.Pop(); }
        }

        internal static bool NextWorldDraw(DrawableOverrule caller, Drawable drawable, WorldDraw wd)
        {
            var next = (DrawableOverrule)Next(caller, drawable);
            return next != null ? next.WorldDraw(drawable, wd) : drawable.SubWorldDraw(wd);
        }

        internal static void NextViewportDraw(DrawableOverrule caller, Drawable drawable, ViewportDraw vd)
        {
            var next = (DrawableOverrule)Next(caller, drawable);
            if (next != null) { next.ViewportDraw(drawable, vd); } else { drawable.SubViewportDraw(vd); }
        }

        internal static void Transform(Entity entity, Matrix3d transform)
        {
            Chain chain = Start<TransformOverrule>(entity);
            try
            {
                if (chain.Overrules.Count == 0) { entity.OwnTransformBy(transform); return; }
                chain.Index = 0;
                ((TransformOverrule)chain.Overrules[0]).TransformBy(entity, transform);
            }
            finally { chains.Pop(); }
        }

        internal static void NextTransform(TransformOverrule caller, Entity entity, Matrix3d transform)
        {
            var next = (TransformOverrule)Next(caller, entity);
            if (next != null) { next.TransformBy(entity, transform); } else { entity.OwnTransformBy(transform); }
        }
    }

    public enum DistanceUnitFormat { Current = -1, Scientific = 1, Decimal = 2, Engineering = 3, Architectural = 4, Fractional = 5 }

    public static class Converter
    {
        // A distance in drawing units (inches) as the host writes it; architectural is feet and
        // inches with the inches rounded to 1/2^precision, like 12'-6 1/2".
        public static string DistanceToString(double value, DistanceUnitFormat format, int precision)
        {
            // Only architectural has its own notation in this stub: Current, Scientific, Decimal,
            // Engineering and Fractional all come out as fixed-point decimals, whereas AutoCAD
            // writes scientific with an exponent, engineering as feet and decimal inches, and
            // fractional with a fraction.
            if (format != DistanceUnitFormat.Architectural)
            {
                return value.ToString("F" + precision, System.Globalization.CultureInfo.InvariantCulture);
            }
            int denominator = 1 << precision;
            long steps = (long)Math.Round(Math.Abs(value) * denominator);
            long feet = steps / (12 * denominator);
            long rest = steps % (12 * denominator);
            long inches = rest / denominator;
            long numerator = rest % denominator;
            int d = denominator;
            while (numerator != 0 && numerator % 2 == 0) { numerator /= 2; d /= 2; }
            string inchText = inches + (numerator == 0 ? "" : " " + numerator + "/" + d) + "\"";
            if (numerator != 0 && inches == 0) { inchText = numerator + "/" + d + "\""; }
            string text = feet == 0 ? inchText : feet + "'-" + inchText;
            return (value < 0 && steps != 0 ? "-" : "") + text;
        }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [Flags]
    public enum CommandFlags { Modal = 0, Transparent = 1, UsePickSet = 2, Redraw = 4, NoPaperSpace = 64, NoMultiple = 256, Session = 2097152 }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public CommandMethodAttribute(string globalName, CommandFlags flags) : this(globalName) { Flags = flags; }
        public CommandMethodAttribute(string groupName, string globalName, CommandFlags flags) : this(globalName, flags) { GroupName = groupName; }
        public string GlobalName { get; }
        public string GroupName { get; }
        public CommandFlags Flags { get; }
    }

    public enum ErrorStatus
    {
        OK = 0,
        NotImplementedYet = 3,
        InvalidInput = 5,
        KeyNotFound = 52,
        DuplicateKey = 53,
        InvalidExtents = 78,
        NullObjectId = 87,
        WasErased = 84,
        NotInDatabase = 95,
        FilerError = 29,
        AlreadyInDb = 101,
        DuplicateRecordName = 138,
        RegappIdNotFound = 180,
        UnknownHandle = 85,
        FileNotFound = 146,
        NotApplicable = 112,
        InvalidIndex = 3010,
    }

    public class Exception : System.Exception
    {
        /// <summary>
        /// The message here is the bare status name, such as InvalidInput, whereas AutoCAD's
        /// exception messages put an e in front, such as eInvalidInput.
        /// </summary>
        public Exception(ErrorStatus status) : base(status.ToString()) { ErrorStatus = status; }
        public Exception(ErrorStatus status, string message) : base(message) { ErrorStatus = status; }
        public ErrorStatus ErrorStatus { get; }
    }
}

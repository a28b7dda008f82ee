using System;
using System.IO;
using System.Text.RegularExpressions;
using AcadHost;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolteNo.Tests
{
    /// <summary>
    /// The host example started in-process with the real plug-in, as a user starts it: the
    /// drawing opened, the plug-in loaded, then command lines run; prompts take the lines after
    /// their command.
    /// </summary>
    internal sealed class HostSession : IDisposable
    {
        private readonly StringWriter output = new StringWriter();
        private readonly TextWriter savedOut = Console.Out;

        public HostSession(string drawing)
        {
            Console.SetOut(output);
            Editor.Input = new StringReader("");
            Host = new Host(output);
            Host.Start(typeof(Loader).Assembly.Location, drawing == null ? null : Data(drawing));
        }

        public Host Host { get; }
        public string Output { get { return output.ToString(); } }

        public static string Data(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
        }

        // What REGEN printed for one entity: the lines under its heading.
        public static string Drawn(string regen, string handle)
        {
            return Regex.Match(regen, "^" + handle + " [^\n]*\n((?: [^\n]*\n)*)", RegexOptions.Multiline).Groups[1].Value;
        }

        // An object of the active drawing, by its handle.
        public static ObjectId Id(long handle)
        {
            return HostApplicationServices.WorkingDatabase.GetObjectId(false, new Handle(handle), 0);
        }

        public string Run(params string[] lines)
        {
            int start = output.GetStringBuilder().Length;
            var input = new StringReader(string.Join("\n", lines));
            Editor.Input = input;
            Host.Loop(input);
            return output.ToString().Substring(start);
        }

        // Answers for the prompts of a call made directly, as a caller of the plug-in does.
        public void Answer(params string[] lines)
        {
            Editor.Input = new StringReader(string.Join("\n", lines));
        }

        public void Dispose()
        {
            Host.Stop();
            Console.SetOut(savedOut);
            Editor.Input = Console.In;
        }
    }
}

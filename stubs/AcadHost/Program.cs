// Stand-in for the CAD host (AutoCAD): the host example's start, as "mono AcadHost.exe <plug-in.dll> [drawing.dxf]".
using System;

namespace AcadHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return Host.Run(args, Console.In, Console.Out);
        }
    }
}

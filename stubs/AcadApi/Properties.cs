// Stand-in for the CAD host (AutoCAD) API: the host example (and its tests) drive it as the host does.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("AcadHost")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SolteNo.Tests")]

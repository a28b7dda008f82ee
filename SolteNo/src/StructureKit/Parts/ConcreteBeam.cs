/*
 * A Part3d that only sets default dimensions, 12 wide and 16 deep.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
namespace SolteNo.StructureKit.Parts
{
    public class ConcreteBeam : Part3d
    {
        public ConcreteBeam()
        {
            Width = 12.0;
            Depth = 16.0;
        }
    }
}

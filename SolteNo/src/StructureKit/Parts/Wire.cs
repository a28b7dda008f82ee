/*
 * A Rod whose constructor sets Thickness to 0.15; every other behaviour is inherited from Rod.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SolteNo.CoreClasses;
using SolteNo.Enumerations;
using SolteNo.Utilities;
using Region = Autodesk.AutoCAD.DatabaseServices.Region;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;
using Circle = Autodesk.AutoCAD.DatabaseServices.Circle;
using Arc = Autodesk.AutoCAD.DatabaseServices.Arc;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;


namespace SolteNo.StructureKit.Parts
{
	public class Wire: Rod
	{
		public Wire()
		{
			Thickness = 0.15;
		}
	}
}

/*
 * Builds a thin oval band around an object of ObjectWidth by ObjectDepth. An outer oval, grown by
 * the thickness on each side, is extruded one thickness along Direction. An inner oval of the
 * object's own size is extruded the same way and subtracted from it. TopLocation gives the point
 * on the band's outer face directly above the object's top.
 */
using System;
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
	public class WireWrap: Part3d
	{
		//Methods
		#region Methods
		public WireWrap(): base()
		{
			this.Thickness = 0.15;
		}
		#endregion


		//Properties
		#region Properties
		/// <summary>
		/// The top location usedd for generating the defintionpoints
		/// </summary>
		public override Point3d TopLocation
		{
			get
			{
				// Example: with ObjectDepth 10 and a converted thickness of 0.15, the point lands
				// 5.15 along Normal from Location.
				Point3d topLoc = Location + Normal * (ObjectDepth / 2);
				double dblWidth = Part3d.ConvertDim(Thickness);
				return topLoc + Normal * dblWidth;
			}
		}
		#endregion


		//Methods
		#region Methods
		/// <summary>
		/// Creates the solid for this part
		/// </summary>
		/// <returns>Solid3d</returns>
		public override Solid3d CreateSolid()
		{
			double dblWidth = Part3d.ConvertDim(Width);
			double dblDepth = Part3d.ConvertDim(Depth);
			double dblThickness = Part3d.ConvertDim(Thickness);

			Solid3d final = new Solid3d();
			// Stepping back half the thickness centres the band's length on Location.
			Point3d objLoc = Location + Direction.Negate() * (dblThickness/2);
			Vector3d dirDown = Normal.RotateBy(-Math.PI / 2, Direction);

			Region innerOval = SolteNo.Utilities.Drawing.GetOvalRegion(objLoc, Direction, Normal, ObjectWidth, ObjectDepth);
			Region outerOval = SolteNo.Utilities.Drawing.GetOvalRegion(objLoc, Direction, Normal, ObjectWidth + dblThickness * 2.0, ObjectDepth + dblThickness * 2.0);
			final.CreateExtrudedSolid(outerOval, Direction * dblThickness, new SweepOptions());

			Solid3d innerCore = new Solid3d();
			innerCore.CreateExtrudedSolid(innerOval, Direction * dblThickness, new SweepOptions());

			// The subtraction leaves only the ring, one thickness wide, between the two ovals.
			final.BooleanOperation(BooleanOperationType.BoolSubtract, innerCore);

			//Cleanup memory
			innerCore.Dispose();
			innerOval.Dispose();
			outerOval.Dispose();

			return final;
		}
		#endregion
	}
}

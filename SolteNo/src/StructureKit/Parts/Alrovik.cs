/*
 * Builds a strut solid by extruding a closed cross-section along Direction. Width, Depth and
 * Thickness are converted with Part3d.ConvertDim. Points are then laid out in the plane spanned by
 * Normal and dirDown, and lines and half circles join them into one loop. That loop becomes a
 * Region, which is extruded by Length plus both extensions. CreateSolid and CreateSolidPreview run
 * the same steps, and each disposes its temporary circles, collections, arcs and region before
 * returning the solid.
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
	public class Alrovik: ExtendablePart
	{
		public Alrovik()
		{
		}


		/// <summary>
		/// Creates the solid for the strut.
		/// </summary>
		/// <returns>The solid.</returns>
		public override Solid3d CreateSolid()
		{
			double dblWidth = Part3d.ConvertDim(Width);
			double dblDepth = Part3d.ConvertDim(Depth);
			double dblThickness = Part3d.ConvertDim(Thickness);


			// Get the points

			//First define one end of the strut
			Point3d extLoc = Location + Direction.Negate() * Extension1;
			// dirDown is Normal rotated by -90° about Direction, giving the sideways axis of the
			// section when Normal is perpendicular to Direction.
			Vector3d dirDown = Normal.RotateBy(-Math.PI / 2, Direction);

			// Worked example with converted width 40, depth 40 and thickness 1, written as (along
			// dirDown, along Normal) from extLoc: P1 (20, 0), P2 (14, -34), P3 (15, -34), P4 (17,
			// -34), P5 (19, -34), P6 (20, -34), P7 (19, -1), P8 (-19, -1), P9 (-19, -34), P10
			// (-17, -34), P11 (-20, -34), P12 (-14, -34), P13 (-15, -34), P14 (-20, 0).
			Point3d P1 = extLoc + (dirDown * dblWidth / 2);
			Point3d P2 = P1 + (Normal.Negate() * dblDepth) + (dirDown.Negate() * 6.0 * dblThickness) + (Normal * 6.0 * dblThickness);
			Point3d P3 = P2 + (dirDown * dblThickness);

			Point3d P4 = P2 + (dirDown * 3.0 * dblThickness);
			Point3d P5 = P2  + (dirDown * 5.0 * dblThickness);

			Point3d P6 = P5 + (dirDown * dblThickness);
			Point3d P7 = P5 + (Normal * (dblDepth - 7.0 * dblThickness));

			Point3d P8 = P7 + (dirDown.Negate() * (dblWidth - 2.0 * dblThickness));
			Point3d P9 = P8 + (Normal.Negate() * (dblDepth - 7.0 * dblThickness));
			Point3d P10 = P9 + (dirDown * 2.0 * dblThickness);
			Point3d P11 = P9 + (dirDown.Negate() * dblThickness);
			Point3d P12 = P9 + (dirDown * 5.0 * dblThickness);
			Point3d P13 = P12 + (dirDown.Negate() * dblThickness);
			Point3d P14 = P12 + (Normal.Negate() * 6.0 * dblThickness) + (dirDown.Negate() * 6.0 * dblThickness) + (Normal * dblDepth);

			// Each side has a circle pair centred on P4 or P10, with radii of 2 and 3 thicknesses.
			// In the example, the inner circle at (17, -34) passes through P3 and P5 and the outer
			// one through P2 and P6, so each split cuts at the ends of a horizontal diameter and
			// yields half circles. The outer circles take the negated normal, so they run in the
			// opposite sense to the inner ones.
			Circle C1 = new Circle(P4, Direction, dblThickness * 2.0);
			Circle C2 = new Circle(P4, Direction.Negate(), dblThickness * 3.0);
			Circle C3 = new Circle(P10, Direction, dblThickness * 2.0);
			Circle C4 = new Circle(P10, Direction.Negate(), dblThickness * 3.0);

			//Find the trim points
			Point3dCollection filterPtsC1 = new Point3dCollection();
			filterPtsC1.Add(P3);
			filterPtsC1.Add(P5);

			DBObjectCollection c1Split = C1.GetSplitCurves(filterPtsC1);
			Arc C1Top = c1Split[0] as Arc;

			Point3dCollection filterPtsC2 = new Point3dCollection();
			filterPtsC2.Add(P6);
			filterPtsC2.Add(P2);
			DBObjectCollection c2Split = C2.GetSplitCurves(filterPtsC2);
			Arc C2Top = c2Split[0] as Arc;

			Point3dCollection filterPtsC3 = new Point3dCollection();
			filterPtsC3.Add(P9);
			filterPtsC3.Add(P13);
			DBObjectCollection c3Split = C3.GetSplitCurves(filterPtsC3);
			Arc C3Top = c3Split[0] as Arc;

			Point3dCollection filterPtsC4 = new Point3dCollection();
			filterPtsC4.Add(P12);
			filterPtsC4.Add(P11);
			DBObjectCollection c4Split = C4.GetSplitCurves(filterPtsC4);
			Arc C4Top = c4Split[0] as Arc;

			// The loop goes down the outer face from P1 and around one curl, with a short line
			// bridging the two arcs. It then rises along the inner face to P7, crosses to P8, goes
			// through the other curl and returns via P14 along the top. In the example every wall,
			// including the top between 0 and -1, is one thickness thick. The loop only closes if
			// the first split piece of each circle ends where these lines expect.
			DBObjectCollection curves = new DBObjectCollection();
			curves.Add(new Line(P1, C2Top.StartPoint));
			curves.Add(C2Top);
			curves.Add(new Line(C2Top.EndPoint, C1Top.StartPoint));
			curves.Add(C1Top);
			curves.Add(new Line(C1Top.EndPoint, P7));
			curves.Add(new Line(P7, P8));
			curves.Add(new Line(P8, C3Top.StartPoint));
			curves.Add(C3Top);
			curves.Add(new Line(C3Top.EndPoint, C4Top.StartPoint));
			curves.Add(C4Top);
			curves.Add(new Line(C4Top.EndPoint, P14));
			curves.Add(new Line(P14, P1));

			Region section = Region.CreateFromCurves(curves)[0] as Region;
			Solid3d strut = new Solid3d();
			// The section starts Extension1 behind Location, so this length carries the solid
			// Extension2 past the far end of Length.
			Vector3d ext = Direction * (Length + Extension1 + Extension2);

			// If extrusion throws, the exception is swallowed and an empty Solid3d is returned.
			try
			{
				strut.CreateExtrudedSolid(section, ext, new SweepOptions());
			}
			catch
			{
				//Do nothing
			}

			//Cleanup memory
			C1.Dispose();
			C2.Dispose();
			C3.Dispose();
			C4.Dispose();
			filterPtsC1.Dispose();
			filterPtsC2.Dispose();
			filterPtsC3.Dispose();
			filterPtsC4.Dispose();
			c1Split.Dispose();
			c2Split.Dispose();
			c3Split.Dispose();
			c4Split.Dispose();
			C1Top.Dispose();
			C2Top.Dispose();
			C3Top.Dispose();
			C4Top.Dispose();
			curves.Clear();
			curves.Dispose();
			section.Dispose();

			return strut;
		}


		/// <summary>
		/// createsolids used for visibilitypreview.
		/// </summary>
		/// <returns>The solid preview.</returns>
		public override Solid3d CreateSolidPreview()
		{
			// Builds exactly the same profile and extrusion as CreateSolid; a change to one must
			// be copied to the other, or the preview will differ from the created solid.
			double dblWidth = Part3d.ConvertDim(Width);
			double dblDepth = Part3d.ConvertDim(Depth);
			double dblThickness = Part3d.ConvertDim(Thickness);


			// Get the points

			//First define one end of the strut
			Point3d extLoc = Location + Direction.Negate() * Extension1;
			Vector3d dirDown = Normal.RotateBy(-Math.PI / 2, Direction);

			Point3d P1 = extLoc + (dirDown * dblWidth / 2);
			Point3d P2 = P1 + (Normal.Negate() * dblDepth) + (dirDown.Negate() * 6.0 * dblThickness) + (Normal * 6.0 * dblThickness);
			Point3d P3 = P2 + (dirDown * dblThickness);

			Point3d P4 = P2 + (dirDown * 3.0 * dblThickness);
			Point3d P5 = P2  + (dirDown * 5.0 * dblThickness);

			Point3d P6 = P5 + (dirDown * dblThickness);
			Point3d P7 = P5 + (Normal * (dblDepth - 7.0 * dblThickness));

			Point3d P8 = P7 + (dirDown.Negate() * (dblWidth - 2.0 * dblThickness));
			Point3d P9 = P8 + (Normal.Negate() * (dblDepth - 7.0 * dblThickness));
			Point3d P10 = P9 + (dirDown * 2.0 * dblThickness);
			Point3d P11 = P9 + (dirDown.Negate() * dblThickness);
			Point3d P12 = P9 + (dirDown * 5.0 * dblThickness);
			Point3d P13 = P12 + (dirDown.Negate() * dblThickness);
			Point3d P14 = P12 + (Normal.Negate() * 6.0 * dblThickness) + (dirDown.Negate() * 6.0 * dblThickness) + (Normal * dblDepth);

			Circle C1 = new Circle(P4, Direction, dblThickness * 2.0);
			Circle C2 = new Circle(P4, Direction.Negate(), dblThickness * 3.0);
			Circle C3 = new Circle(P10, Direction, dblThickness * 2.0);
			Circle C4 = new Circle(P10, Direction.Negate(), dblThickness * 3.0);

			//Find the trim points
			Point3dCollection filterPtsC1 = new Point3dCollection();
			filterPtsC1.Add(P3);
			filterPtsC1.Add(P5);

			DBObjectCollection c1Split = C1.GetSplitCurves(filterPtsC1);
			Arc C1Top = c1Split[0] as Arc;

			Point3dCollection filterPtsC2 = new Point3dCollection();
			filterPtsC2.Add(P6);
			filterPtsC2.Add(P2);
			DBObjectCollection c2Split = C2.GetSplitCurves(filterPtsC2);
			Arc C2Top = c2Split[0] as Arc;

			Point3dCollection filterPtsC3 = new Point3dCollection();
			filterPtsC3.Add(P9);
			filterPtsC3.Add(P13);
			DBObjectCollection c3Split = C3.GetSplitCurves(filterPtsC3);
			Arc C3Top = c3Split[0] as Arc;

			Point3dCollection filterPtsC4 = new Point3dCollection();
			filterPtsC4.Add(P12);
			filterPtsC4.Add(P11);
			DBObjectCollection c4Split = C4.GetSplitCurves(filterPtsC4);
			Arc C4Top = c4Split[0] as Arc;

			DBObjectCollection curves = new DBObjectCollection();
			curves.Add(new Line(P1, C2Top.StartPoint));
			curves.Add(C2Top);
			curves.Add(new Line(C2Top.EndPoint, C1Top.StartPoint));
			curves.Add(C1Top);
			curves.Add(new Line(C1Top.EndPoint, P7));
			curves.Add(new Line(P7, P8));
			curves.Add(new Line(P8, C3Top.StartPoint));
			curves.Add(C3Top);
			curves.Add(new Line(C3Top.EndPoint, C4Top.StartPoint));
			curves.Add(C4Top);
			curves.Add(new Line(C4Top.EndPoint, P14));
			curves.Add(new Line(P14, P1));

			Region section = Region.CreateFromCurves(curves)[0] as Region;
			Solid3d strut = new Solid3d();
			Vector3d ext = Direction * (Length + Extension1 + Extension2);

			try
			{
				strut.CreateExtrudedSolid(section, ext, new SweepOptions());
			}
			catch
			{
				//Do nothing
			}

			//Cleanup memory
			C1.Dispose();
			C2.Dispose();
			C3.Dispose();
			C4.Dispose();
			filterPtsC1.Dispose();
			filterPtsC2.Dispose();
			filterPtsC3.Dispose();
			filterPtsC4.Dispose();
			c1Split.Dispose();
			c2Split.Dispose();
			c3Split.Dispose();
			c4Split.Dispose();
			C1Top.Dispose();
			C2Top.Dispose();
			C3Top.Dispose();
			C4Top.Dispose();
			curves.Clear();
			curves.Dispose();
			section.Dispose();

			return strut;
		}
	}
}

/*
 * Builds a damper-handle solid from fixed inch dimensions (multiplied by 25 in metric) and draws
 * it for certain duct tap objects. Draw picks the tap types and checks for connection 2, plus the
 * Accessories text for the square taps. It derives a start point, axis and width from connection 2
 * and the object's normal, then passes them to GetDamperHandleSolid. That method models a grooved
 * rod and a slot-shaped handle about the world origin, unites them and moves the result to the
 * start point. Draw then applies the entity's traits, draws the solid into the viewport and
 * disposes it.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using SolteNo.SyroDexClasses;
using SolteNo.Enumerations;
using SolteNo.Utilities;

namespace SolteNo.DrawOverrules
{
    /// <summary>
    /// Stateless; both members are static and share no fields.
    /// </summary>
    public class DamperHandle
    {
        // Create a solid that represents a damper handle, based on supplied data. The caller is responsible for adding
        // the created solid to the database, or disposing of it.
        // Pass in the point that represents the end of the duct, in effect the start of the damper handle as it
        // extends along the DuctDirection
        // DuctWidth is the width/diameter (only the width is used for round damper handles) of the end of the duct
        // Normal is the normal of the drawing, DuctDirection is the direction the duct runs
        public static void GetDamperHandleSolid(ref Solid3d SolidOut, Point3d Location, Vector3d Direction, 
            Vector3d Normal, double DuctWidth, bool IsMetric, bool UseOppExt = true)
        {
            Point3d Origin = Point3d.Origin;
            // Every shape below is built around the world origin, and only this vector moves the
            // result to Location at the end.
            Vector3d vOriginToLocation = Origin.GetVectorTo(Location);

            Vector3d VecNormal = Normal;
            Vector3d VecDirection = Direction;
            double ductWidth = DuctWidth;

            double handleThickness = 1;     // Inches
            double oppEdgeExt = 5;          // Inches, distance the "hook" extends from the damper edge
            double handleDistOut = 0.25;   // Inches, distance the handle sticks out from the duct edge
            double handleDistIn = 1;        // Inches, the distance the handle goes into the duct
            // Turns the flag into a length: one extra inch of rod at the far end when true,
            // nothing when false.
            double useOppExt = UseOppExt ? 1 : 0;
            double plateHeight = 0.25;    // the thickness of the handle actuating plate, to match the real world component

            // Each inch value is multiplied by 25, so a 1 inch thickness becomes 25 and the extra
            // rod length becomes 25 or 0.
            if (IsMetric)
            {
                handleThickness *= 25;
                oppEdgeExt *= 25;
                handleDistOut *= 25;
                handleDistIn *= 25;
                useOppExt *= 25;
                plateHeight *= 25;
            }

            try
            {
                // Normalized so that each offset below is a true distance along the axis.
                VecDirection = VecDirection.DivideBy(VecDirection.Length);
                // In-plane perpendicular to the axis; the slot-shaped handle stretches this way.
                Vector3d VecAwayDamper = VecDirection.RotateBy(-Math.PI / 2.0, VecNormal);

                Matrix3d xDisp;

                // With a 10 inch duct the rod starts 1 + 0.25 + 5 = 6.25 behind the origin.
                xDisp = Matrix3d.Displacement(VecDirection.Negate() * (handleDistIn + handleDistOut + ductWidth / 2));
                Point3d PtCirc1Center = Origin.TransformBy(xDisp);
                Circle CirclePlate = new Circle(PtCirc1Center, VecDirection, plateHeight / 2);

                Solid3d SolidPlate = new Solid3d();
                // Same example: the rod is 0.25 + 1 + 10 + 1 = 12.25 long, spanning -6.25 to +6
                // along the axis.
                SolidPlate.CreateExtrudedSolid(CirclePlate, VecDirection * (handleDistOut + handleDistIn + ductWidth + useOppExt), new SweepOptions());

                xDisp = Matrix3d.Displacement(VecDirection.Negate() * (ductWidth / 2));
                Circle CircleHoleCut = new Circle(Origin.TransformBy(xDisp),
                                                  VecDirection, plateHeight / 2);

                Solid3d SolidHoleCut = new Solid3d();
                // The cutter spans -5 to +5 at the rod's own radius.
                SolidHoleCut.CreateExtrudedSolid(CircleHoleCut, VecDirection * (ductWidth), new SweepOptions());

                // Removes the rod inside the duct span, leaving short stubs from -6.25 to -5 and
                // from +5 to +6 in the example.
                SolidPlate.BooleanOperation(BooleanOperationType.BoolSubtract, SolidHoleCut);

                Circle CircleProfile = new Circle(PtCirc1Center, VecDirection, handleThickness / 2);
                xDisp = Matrix3d.Displacement(VecNormal * (handleThickness / 2));
                Point3d PlusNormOnCirc = PtCirc1Center.TransformBy(xDisp);
                xDisp = Matrix3d.Displacement(VecNormal.Negate() * (handleThickness / 2));
                Point3d MinusNormOnCirc = PtCirc1Center.TransformBy(xDisp);

                DBObjectCollection SplitCurves = new DBObjectCollection();

                Point3dCollection SplitPt = new Point3dCollection();
                SplitPt.Add(PlusNormOnCirc);
                SplitPt.Add(MinusNormOnCirc);
                // Splitting at the two points offset by half the thickness along the normal gives
                // two half circles, one on each side of that line.
                SplitCurves = CircleProfile.GetSplitCurves(SplitPt);

                Arc arc1 = (Arc)SplitCurves[0];
		        Arc arc2 = (Arc)SplitCurves[1];

                // Shifting one half by oppEdgeExt minus the thickness (5 - 1 = 4 inches) makes a
                // slot 5 inches long and 1 inch wide, measured over the round ends.
                double totalHandleDistOut = oppEdgeExt - handleThickness;
                xDisp = Matrix3d.Displacement(VecAwayDamper * (totalHandleDistOut));
                arc1.TransformBy(xDisp);

                DBObjectCollection CurveCollection = new DBObjectCollection();
                // The two lines join opposite ends of the separated arcs, closing the outline so a
                // region can be made from it.
                CurveCollection.Add(new Line(arc2.StartPoint, arc1.EndPoint));
                CurveCollection.Add(new Line(arc1.StartPoint, arc2.EndPoint));
                CurveCollection.Add(arc1);
                CurveCollection.Add(arc2);

                Region r1 = (Region)Region.CreateFromCurves(CurveCollection)[0];
                xDisp = Matrix3d.Displacement(VecDirection * (handleDistOut));
                Point3d PtPathPoint = PtCirc1Center.TransformBy(xDisp);
                Line LinePath = new Line(PtCirc1Center, PtPathPoint);
                // The handle profile is swept 0.25 along the axis from the rod's start, so in the
                // example it occupies -6.25 to -6.
                SolidOut.ExtrudeAlongPath(r1, LinePath, 0.0);

                SolidOut.BooleanOperation(BooleanOperationType.BoolUnite, SolidPlate);
                SolidOut.TransformBy(Matrix3d.Displacement(vOriginToLocation));

                CirclePlate.Dispose();
                SolidPlate.Dispose();
                CircleHoleCut.Dispose();
                SolidHoleCut.Dispose();
                CircleProfile.Dispose();
                // The two arcs and both joining lines are all disposed through this collection.
                foreach (DBObject c in CurveCollection)
                {
                    c.Dispose();
                }
                r1.Dispose();
                LinePath.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only the tap types listed in the switch get a handle; any other ObjectType draws
        /// nothing.
        /// </summary>
        public static void Draw(DtObject dtObj, Entity ent, ViewportDraw vd)
        {
            switch (dtObj.ObjectType)
            {
                case ObjectType.Rect_EndCap_Boot_Tap:
                case ObjectType.Rect_Tap:
                case ObjectType.Rect_Tap_Trans:
                case ObjectType.Rect_EndCap_Straight_Tap:
                    // Square taps need "VD" somewhere in Accessories, compared in upper case, and
                    // a connection keyed 2.
                    if (dtObj.Props.ContainsKey("Accessories") && !string.IsNullOrEmpty(dtObj.Props["Accessories"])
                        && dtObj.Props["Accessories"].ToUpper().Contains("VD") && dtObj.Connections.ContainsKey(2))
                    {
                        string unitString = "";
                        unitString = Units.GetUnitString();

                        // Grab normal and duct direction

                        Vector3d normal = dtObj.Normal;
                        // Crossing connection 2's direction with the normal gives an in-plane axis
                        // perpendicular to that connection; its negation is the handle axis.
                        Vector3d ductDir = dtObj.Connections[2].Direction.CrossProduct(dtObj.Normal);

                        // Create new solid object to hold the damper handle
                        Solid3d damperHandleSolid = new Solid3d();
                        Point3d handleStartLocation = dtObj.Connections[2].Location;

                        // The start point steps back from connection 2 by half of Straight2, or by
                        // half of Length1 when Straight2 is not positive; a NaN Straight2 also
                        // fails this test.
                        if (dtObj.Dims.Straight2 > 0)
                        {
                            handleStartLocation = handleStartLocation +
                                dtObj.Connections[2].Direction.Negate() * dtObj.Dims.Straight2 / 2;
                        }
                        else
                        {
                            handleStartLocation = handleStartLocation +
                                dtObj.Connections[2].Direction.Negate() * dtObj.Dims.Length1 / 2;
                        }

                        // Negating both vectors reverses the axis passed on, while the rotated
                        // away-direction comes out unchanged, so the handle mirrors along the duct
                        // axis about its start point.
                        if(dtObj.Props["Accessories"].ToUpper().Contains("VD-R"))
                        {
                            normal = normal.Negate();
                            ductDir = ductDir.Negate();
                        }

                        // Connection 2's width serves as the duct width; units are metric only
                        // when the unit string, upper-cased, equals METRIC.
                        GetDamperHandleSolid(ref damperHandleSolid, handleStartLocation, ductDir.Negate(), normal,
                            dtObj.Connections[2].Width, unitString.ToUpper() == "METRIC");
                        try
                        {
                            // A failed layer lookup is ignored; the drawn appearance comes from
                            // the traits set below, taken from ent.
                            damperHandleSolid.LayerId = dtObj.LayerId.ConvertToRedirectedId();
                        }
                        catch { }

                        // Draw the solid, all other properties are settable here
                        vd.SubEntityTraits.Layer = ent.LayerId;
                        vd.SubEntityTraits.LineType = ent.LinetypeId;
                        vd.SubEntityTraits.Color = ent.Color.ColorIndex;

                        // The solid exists only for this draw call and is disposed straight after.
                        vd.Geometry.Draw(damperHandleSolid);
                        damperHandleSolid.Dispose();
                    }
                    break;
                case ObjectType.Rect_EndCap_Round_Straight_Tap_VD:
                case ObjectType.Rect_EndCap_Round_Conical_Tap_VD:
                case ObjectType.Rect_EndCap_Spiral_Straight_Tap_VD:
                case ObjectType.Rect_EndCap_Spiral_Conical_Tap_VD:
                    // Round and spiral damper taps draw whenever connection 2 exists, without
                    // checking Accessories.
                    if (dtObj.Connections.ContainsKey(2))
                    {
                        string unitString = "";
                        unitString = Units.GetUnitString();

                        // Grab normal and duct direction

                        Vector3d normal = dtObj.Normal;
                        Vector3d ductDir = dtObj.Connections[2].Direction.CrossProduct(dtObj.Normal);
                        // The diameter is used unless it is NaN, in which case the connection
                        // width stands in.
                        double diam = !double.IsNaN(dtObj.Connections[2].Diameter) ? dtObj.Connections[2].Diameter :
                            dtObj.Connections[2].Width;

                        // Create new solid object to hold the damper handle
                        Solid3d damperHandleSolid = new Solid3d();
                        Point3d handleStartLocation = dtObj.Connections[2].Location;

                        // Same start-point rule as the square taps, with an explicit NaN guard on
                        // Straight2.
                        if (!double.IsNaN(dtObj.Dims.Straight2) && dtObj.Dims.Straight2 > 0)
                        {
                            handleStartLocation = dtObj.Connections[2].Location +
                                dtObj.Connections[2].Direction.Negate() * (dtObj.Dims.Straight2 / 2);
                        }
                        else
                        {
                            handleStartLocation = dtObj.Connections[2].Location +
                                dtObj.Connections[2].Direction.Negate() * (dtObj.Dims.Length1 / 2);
                        }
                        // Here "VD-L" triggers the mirror, where the square taps use "VD-R".
                        if (dtObj.Props.ContainsKey("Accessories") && !string.IsNullOrEmpty(dtObj.Props["Accessories"])
                            && dtObj.Props["Accessories"].ToUpper().Contains("VD-L"))
                        {
                            normal = normal.Negate();
                            ductDir = ductDir.Negate();
                        }

                        GetDamperHandleSolid(ref damperHandleSolid, handleStartLocation, ductDir.Negate(), normal,
                            diam, unitString.ToUpper() == "METRIC");
                        try
                        {
                            damperHandleSolid.LayerId = dtObj.LayerId.ConvertToRedirectedId();
                        }
                        catch { }

                        // Draw the solid, all other properties are settable here
                        vd.SubEntityTraits.Layer = ent.LayerId;
                        vd.SubEntityTraits.LineType = ent.LinetypeId;
                        vd.SubEntityTraits.Color = ent.Color.ColorIndex;

                        vd.Geometry.Draw(damperHandleSolid);
                        damperHandleSolid.Dispose();
                    }
                    break;
            }
        }
    }
}

/*
 * Draws turning-vane symbols inside rectangular elbow, tee and offset fittings described by a
 * DtObject, either as transient viewport graphics or, when BurnLabel is set, as Arc and Line
 * entities appended to btr inside trans. Draw picks a branch by fitting type. For most elbows it
 * requires VANES in the Accessories property, reads the shared spacing and a per-type vane style
 * through GetVaneInformation, and hands off to DrawSquareVanes or DrawFlowVanes. The tee and zee
 * cases build their guide lines and arcs inline. Traits that Draw sets on vd stay in force for the
 * geometry the helpers emit afterward. Geometry errors inside the try blocks are caught, so that
 * fitting just gets fewer or no vanes.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Linq;
using C = Autodesk.AutoCAD.Colors;
using G = Autodesk.AutoCAD.GraphicsInterface;
using R = Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using SolteNo.Utilities;
using Autodesk.AutoCAD.Runtime;
using System;
using G2 = Autodesk.AutoCAD.GraphicsInterface.Drawable;
using LinqExpression = System.Linq.Expressions.Expression;
using System.Text;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.EditorInput;

namespace SolteNo.DrawOverrules
{
/// <summary>
/// All members are static and there are no fields, so nothing carries over between calls. Spacing
/// and style are read again from user data on every Draw.
/// </summary>
public class Vanes
{
    /// <summary>
    /// ent only supplies layer, linetype and colour for viewport drawing. trans and btr are touched
    /// only when BurnLabel is true, and then vanes become database entities instead of transient
    /// graphics. The code indexes Connections[1], [2] and, for the tee, [3], so those entries must
    /// exist for the chosen type.
    /// </summary>
    public static void Draw(SyroDexClasses.DtObject dtObj, Autodesk.AutoCAD.DatabaseServices.Entity ent, G.ViewportDraw vd, bool BurnLabel, OpenCloseTransaction trans, BlockTableRecord btr)
    {
        // Only dtObj is checked for null here. ent, vd and the other arguments are used as given.
        if (dtObj == null) return;

        double vaneSpacing = 2.5;   // centers of vanes will be this distance apart along the route - typically 'touching' if this equals vane radius*2
        // With the default spacing of 2.5 this gives a radius and heel offset of 1.875. Every
        // drawing case recomputes both from the spacing returned by GetVaneInformation, so the
        // default matters only as that lookup's fallback.
        double vaneRadius = vaneSpacing * 0.75;
        double vaneHeelOffset = vaneRadius;
        string vaneType = "SQVANES";    //can be SQVANES or FLOWVANES
        var type = dtObj.ObjectType;

        // C# does not allow one case to fall into the next, so cases that have nothing to draw use
        // goto case to jump to the shared empty case at the bottom, which only breaks.
        switch (type)
        {
            case Enumerations.ObjectType.Rect_Elbow_Square:
                // ContainsKey is tested first so the indexer never runs on a missing key. The
                // VANES test is case-insensitive through ToUpper and matches anywhere in the text,
                // so a value like "Turning Vanes" qualifies. A missing or empty value skips
                // drawing. This type reaches the final else branch of DrawSquareVanes.
                if ((!dtObj.Props.ContainsKey("Accessories")) || (String.IsNullOrEmpty(dtObj.Props["Accessories"])) || !dtObj.Props["Accessories"].ToUpper().Contains("VANES"))
                    goto case Enumerations.ObjectType.Rect_Elbow_RadiusT_AngledH;

                // Each fitting type has its own user-data key for the vane style, while the
                // spacing comes from one shared key. Rect_Tee_Square and Rect_Offset_Zee reuse
                // this same key.
                string vaneKey = "RCTELBOWSQTSQH-VANE-TYPE";
                vaneSpacing = GetVaneInformation(vaneSpacing, vaneKey, ref vaneType);
                // The radius and heel offset follow the user's spacing. For example, a stored
                // spacing of 4 gives a radius of 3 and a heel offset of 3.
                vaneRadius = vaneSpacing * 0.75;
                vaneHeelOffset = vaneRadius;

                // In viewport mode the vanes copy the fitting entity's layer, linetype and colour
                // index. In BurnLabel mode vd is left alone, because each created entity gets
                // dtObj's layer directly.
                if (!BurnLabel)
                {
                    vd.SubEntityTraits.Layer = ent.LayerId;
                    vd.SubEntityTraits.LineType = ent.LinetypeId;
                    vd.SubEntityTraits.Color = ent.Color.ColorIndex;
                }
                // The style comparison is case-insensitive. A stored value other than SQVANES or
                // FLOWVANES draws nothing, and the case still ends normally. Flow vanes are always
                // requested with includeStraights true, so the inlet and outlet extensions are
                // drawn when their lengths are positive.
                switch (vaneType.ToUpper())
                {
                    case ("SQVANES"):
                        DrawSquareVanes(vd, ent, dtObj, vaneSpacing, vaneRadius, vaneHeelOffset, BurnLabel, trans, btr);
                        break;
                    case ("FLOWVANES"):
                        DrawFlowVanes(vd, dtObj, true, BurnLabel, trans, btr);
                        break;
                }
                break;
            // SquareT_RadiusH reaches the final else branch of DrawSquareVanes. There the RadiusH
            // suffix shortens the guide line.
            case Enumerations.ObjectType.Rect_Elbow_SquareT_RadiusH:
                if ((!dtObj.Props.ContainsKey("Accessories")) || (String.IsNullOrEmpty(dtObj.Props["Accessories"])) || !dtObj.Props["Accessories"].ToUpper().Contains("VANES"))
                    goto case Enumerations.ObjectType.Rect_Elbow_RadiusT_AngledH;

                vaneKey = "RCTELBOWSQTRADH-VANE-TYPE";
                vaneSpacing = GetVaneInformation(vaneSpacing, vaneKey, ref vaneType);
                vaneRadius = vaneSpacing * 0.75;
                vaneHeelOffset = vaneRadius;

                if (!BurnLabel)
                {
                    vd.SubEntityTraits.Layer = ent.LayerId;
                    vd.SubEntityTraits.LineType = ent.LinetypeId;
                    vd.SubEntityTraits.Color = ent.Color.ColorIndex;
                }
                switch (vaneType.ToUpper())
                {
                    case ("SQVANES"):
                        DrawSquareVanes(vd, ent, dtObj, vaneSpacing, vaneRadius, vaneHeelOffset, BurnLabel, trans, btr);
                        break;
                    case ("FLOWVANES"):
                        DrawFlowVanes(vd, dtObj, true, BurnLabel, trans, btr);
                        break;
                }
                break;
            // This case uses the positive form of the Accessories test and draws inside the if,
            // instead of jumping away when vanes are absent. It reaches the radius branch of
            // DrawSquareVanes, which resets the guide line to the smaller connection width for
            // this type.
            case Enumerations.ObjectType.Rect_Elbow_Radius:
                if ((dtObj.Props.ContainsKey("Accessories")) && (!String.IsNullOrEmpty(dtObj.Props["Accessories"])) && dtObj.Props["Accessories"].ToUpper().Contains("VANES"))
                {
                    vaneKey = "RCTELBOWRADTRADH-VANE-TYPE";
                    vaneSpacing = GetVaneInformation(vaneSpacing, vaneKey, ref vaneType);
                    vaneRadius = vaneSpacing * 0.75;
                    vaneHeelOffset = vaneRadius;

                    if (!BurnLabel)
                    {
                        vd.SubEntityTraits.Layer = ent.LayerId;
                        vd.SubEntityTraits.LineType = ent.LinetypeId;
                        vd.SubEntityTraits.Color = ent.Color.ColorIndex;
                    }
                    switch (vaneType.ToUpper())
                    {
                        case ("SQVANES"):
                            DrawSquareVanes(vd, ent, dtObj, vaneSpacing, vaneRadius, vaneHeelOffset, BurnLabel, trans, btr);
                            break;
                        case ("FLOWVANES"):
                            DrawFlowVanes(vd, dtObj, true, BurnLabel, trans, btr);
                            break;
                    }
                }
                if (((double.IsNaN(dtObj.Dims.OffsetBottom1)) || (dtObj.Dims.OffsetBottom1 == 0)) && (dtObj.Connections[1].Depth == dtObj.Connections[2].Depth))
                {
                    goto case Enumerations.ObjectType.Rect_Elbow_RadiusT_AngledH;
                }
                break;
            // RadiusT_SquareH reaches the radius branch of DrawSquareVanes through its _RADIUST
            // name match, keeping the projected start point rather than the width-based one.
            case Enumerations.ObjectType.Rect_Elbow_RadiusT_SquareH:
                if ((!dtObj.Props.ContainsKey("Accessories")) || (String.IsNullOrEmpty(dtObj.Props["Accessories"])) || !dtObj.Props["Accessories"].ToUpper().Contains("VANES"))
                    goto case Enumerations.ObjectType.Rect_Elbow_RadiusT_AngledH;

                vaneKey = "RCTELBOWRADTSQH-VANE-TYPE";
                vaneSpacing = GetVaneInformation(vaneSpacing, vaneKey, ref vaneType);
                vaneRadius = vaneSpacing * 0.75;
                vaneHeelOffset = vaneRadius;

                if (!BurnLabel)
                {
                    vd.SubEntityTraits.Layer = ent.LayerId;
                    vd.SubEntityTraits.LineType = ent.LinetypeId;
                    vd.SubEntityTraits.Color = ent.Color.ColorIndex;
                }
                switch (vaneType.ToUpper())
                {
                    case ("SQVANES"):
                        DrawSquareVanes(vd, ent, dtObj, vaneSpacing, vaneRadius, vaneHeelOffset, BurnLabel, trans, btr);
                        break;
                    case ("FLOWVANES"):
                        DrawFlowVanes(vd, dtObj, true, BurnLabel, trans, btr);
                        break;
                }
                break;
            // SquareT_AngledH reaches the ANGLE branch of DrawSquareVanes, where only the heel
            // adjustment applies: the guide line becomes Radius2 long.
            case Enumerations.ObjectType.Rect_Elbow_SquareT_AngledH:
                if ((!dtObj.Props.ContainsKey("Accessories")) || (String.IsNullOrEmpty(dtObj.Props["Accessories"])) || !dtObj.Props["Accessories"].ToUpper().Contains("VANES"))
                    goto case Enumerations.ObjectType.Rect_Elbow_RadiusT_AngledH;

                vaneKey = "RCTELBOWSQTAH-VANE-TYPE";
                vaneSpacing = GetVaneInformation(vaneSpacing, vaneKey, ref vaneType);
                vaneRadius = vaneSpacing * 0.75;
                vaneHeelOffset = vaneRadius;

                if (!BurnLabel)
                {
                    vd.SubEntityTraits.Layer = ent.LayerId;
                    vd.SubEntityTraits.LineType = ent.LinetypeId;
                    vd.SubEntityTraits.Color = ent.Color.ColorIndex;
                }
                switch (vaneType.ToUpper())
                {
                    case ("SQVANES"):
                        DrawSquareVanes(vd, ent, dtObj, vaneSpacing, vaneRadius, vaneHeelOffset, BurnLabel, trans, btr);
                        break;
                    case ("FLOWVANES"):
                        DrawFlowVanes(vd, dtObj, true, BurnLabel, trans, btr);
                        break;
                }
                break;
            // AngledT_SquareH reaches the ANGLE branch of DrawSquareVanes, where only the throat
            // point is shifted by Radius1 and projected back onto the miter plane.
            case Enumerations.ObjectType.Rect_Elbow_AngledT_SquareH:
                if ((!dtObj.Props.ContainsKey("Accessories")) || (String.IsNullOrEmpty(dtObj.Props["Accessories"])) || !dtObj.Props["Accessories"].ToUpper().Contains("VANES"))
                    goto case Enumerations.ObjectType.Rect_Elbow_RadiusT_AngledH;

                vaneKey = "RCTELBOWATSQH-VANE-TYPE";
                vaneSpacing = GetVaneInformation(vaneSpacing, vaneKey, ref vaneType);
                vaneRadius = vaneSpacing * 0.75;
                vaneHeelOffset = vaneRadius;

                if (!BurnLabel)
                {
                    vd.SubEntityTraits.Layer = ent.LayerId;
                    vd.SubEntityTraits.LineType = ent.LinetypeId;
                    vd.SubEntityTraits.Color = ent.Color.ColorIndex;
                }
                switch (vaneType.ToUpper())
                {
                    case ("SQVANES"):
                        DrawSquareVanes(vd, ent, dtObj, vaneSpacing, vaneRadius, vaneHeelOffset, BurnLabel, trans, btr);
                        break;
                    case ("FLOWVANES"):
                        DrawFlowVanes(vd, dtObj, true, BurnLabel, trans, btr);
                        break;
                }
                break;
            // AngledT_AngledH reaches the ANGLE branch of DrawSquareVanes with both adjustments,
            // throat first and then heel, in that order.
            case Enumerations.ObjectType.Rect_Elbow_AngledT_AngledH:
                if ((!dtObj.Props.ContainsKey("Accessories")) || (String.IsNullOrEmpty(dtObj.Props["Accessories"])) || !dtObj.Props["Accessories"].ToUpper().Contains("VANES"))
                    goto case Enumerations.ObjectType.Rect_Elbow_RadiusT_AngledH;

                vaneKey = "RCTELBOWATAH-VANE-TYPE";
                vaneSpacing = GetVaneInformation(vaneSpacing, vaneKey, ref vaneType);
                vaneRadius = vaneSpacing * 0.75;
                vaneHeelOffset = vaneRadius;

                if (!BurnLabel)
                {
                    vd.SubEntityTraits.Layer = ent.LayerId;
                    vd.SubEntityTraits.LineType = ent.LinetypeId;
                    vd.SubEntityTraits.Color = ent.Color.ColorIndex;
                }
                switch (vaneType.ToUpper())
                {
                    case ("SQVANES"):
                        DrawSquareVanes(vd, ent, dtObj, vaneSpacing, vaneRadius, vaneHeelOffset, BurnLabel, trans, btr);
                        break;
                    case ("FLOWVANES"):
                        DrawFlowVanes(vd, dtObj, true, BurnLabel, trans, btr);
                        break;
                }
                break;
            // The square tee draws its vanes inline along two guide lines that meet at a shared
            // point, one row for each branch. The style read below does not route this case to
            // either helper.
            case Enumerations.ObjectType.Rect_Tee_Square:
                if ((!dtObj.Props.ContainsKey("Accessories")) || (String.IsNullOrEmpty(dtObj.Props["Accessories"])) || !dtObj.Props["Accessories"].ToUpper().Contains("VANES"))
                    goto case Enumerations.ObjectType.Rect_Elbow_RadiusT_AngledH;

                vaneKey = "RCTELBOWSQTSQH-VANE-TYPE";
                vaneSpacing = GetVaneInformation(vaneSpacing, vaneKey, ref vaneType);
                vaneRadius = vaneSpacing * 0.75;
                vaneHeelOffset = vaneRadius;

                if (!BurnLabel)
                {
                    vd.SubEntityTraits.Layer = ent.LayerId;
                    vd.SubEntityTraits.LineType = ent.LinetypeId;
                    vd.SubEntityTraits.Color = ent.Color.ColorIndex;
                    vd.SubEntityTraits.Sectionable = true;
                }
                try
                {
                    // Straight1 is the inlet straight, used as a distance along Direction.
                    var inletStraight = dtObj.Dims.Straight1;
                    // heelAngle is a right angle. Each RotateBy of plus or minus heelAngle about
                    // Normal turns the current run direction by a quarter turn, so the marks below
                    // walk around the tee outline one corner at a time.
                    var heelAngle = Math.PI / 2;
                    // This is half the inlet width along Direction turned +90° about Normal.
                    // Adding it to Location gives startExit, one side edge of connection 1.
                    Vector3d BelowSideRun = dtObj.Direction.RotateBy(Math.PI / 2, dtObj.Normal) * 0.5 * dtObj.Connections[1].Width;
                    Point3d RouteMarker = dtObj.Location - BelowSideRun;
                    Point3d startExit = dtObj.Location + BelowSideRun;
                    Vector3d ToTop = dtObj.Normal * 0.5 * dtObj.Connections[1].Depth;
                    Vector3d ToElbow = dtObj.Direction * inletStraight;
                    Point3d ElbowMark = startExit + ToElbow;
                    // Adding ToTop lifts the mark by half of connection 1's depth along Normal.
                    // Every later mark is offset from this one, so all vane centres lie on that
                    // mid-depth level.
                    ElbowMark = ElbowMark + ToTop;

                    // RunForward is Direction turned +90°. PipeMark lies Straight2 sideways from
                    // ElbowMark.
                    var RunForward = dtObj.Direction.RotateBy(heelAngle, dtObj.Normal);
                    ToElbow = RunForward * dtObj.Dims.Straight2;
                    Point3d PipeMark = ElbowMark + ToElbow;

                    // Turning RunForward back by -90° gives Direction again. CircleMark is one
                    // connection-2 width further forward.
                    var AngleStepDevL = RunForward.RotateBy(-heelAngle, dtObj.Normal);
                    ToElbow = AngleStepDevL * dtObj.Connections[2].Width;
                    Point3d CircleMark = PipeMark + ToElbow;

                    // This splits connection 1's width in proportion to the two branch widths. For
                    // example, widths of 20, 10 and 30 for connections 1, 2 and 3 give 10 / 40 ×
                    // 20 = 5.
                    var SideRun2 = dtObj.Connections[2].Width / (dtObj.Connections[2].Width + dtObj.Connections[3].Width) * dtObj.Connections[1].Width;
                    // RunDown points opposite RunForward. MarkLoc2 comes back across by Straight2
                    // plus the branch-2 share of the inlet width, and both guide lines start
                    // there.
                    var RunDown = AngleStepDevL.RotateBy(-heelAngle, dtObj.Normal);
                    ToElbow = RunDown * (dtObj.Dims.Straight2 + SideRun2);
                    Point3d MarkLoc2 = CircleMark + ToElbow;

                    // ThatLoc goes the full distance across: Straight2, the whole inlet width and
                    // Straight3.
                    ToElbow = RunDown * (dtObj.Dims.Straight2 + dtObj.Connections[1].Width + dtObj.Dims.Straight3);
                    Point3d ThatLoc = CircleMark + ToElbow;

                    // RunAcross2 points opposite Direction. LastLoc steps back by connection 3's
                    // width.
                    var RunAcross2 = RunDown.RotateBy(-heelAngle, dtObj.Normal);
                    ToElbow = RunAcross2 * dtObj.Connections[3].Width;
                    Point3d LastLoc = ThatLoc + ToElbow;

                    // After a fourth quarter turn, RunDown equals the original RunForward.
                    // LastLoc2 moves Straight3 along it and ends the second guide line.
                    RunDown = RunAcross2.RotateBy(-heelAngle, dtObj.Normal);
                    ToElbow = RunDown * dtObj.Dims.Straight3;
                    Point3d LastLoc2 = LastLoc + ToElbow;

                    // guideLine runs from MarkLoc2 to ElbowMark and guideLine2 from MarkLoc2 to
                    // LastLoc2. Each vane centre is pushed vaneHeelOffset along its own line's
                    // direction.
                    LineSegment3d guideLine = new LineSegment3d(MarkLoc2, ElbowMark);
                    LineSegment3d guideLine2 = new LineSegment3d(MarkLoc2, LastLoc2);
                    Vector3d guideVec = guideLine.Direction * vaneHeelOffset;
                    Vector3d guideVec2 = guideLine2.Direction * vaneHeelOffset;
                    var guideSteps = Math.Floor(Math.Round(guideLine.Length / vaneSpacing));

                    // pc2 is filled from guideLine and pc from guideLine2. Each arc loop below
                    // uses the direction of the line its own points came from, so the pairing must
                    // be kept if either list changes.
                    Point3dCollection pc = new Point3dCollection();
                    Point3dCollection pc2 = new Point3dCollection();
                    for (int i = 1; i < (guideSteps - 1); i++)
                    {
                        // guideSteps is a double, so i / guideSteps is a real fraction and not integer
                        // division.
                        pc2.Add(guideLine.EvaluatePoint(i / guideSteps) + guideVec);
                    }
                    guideSteps = Math.Floor(Math.Round(guideLine2.Length / vaneSpacing));
                    for (int i = 1; i < (guideSteps - 1); i++)
                    {
                        pc.Add(guideLine2.EvaluatePoint(i / guideSteps) + guideVec2);
                    }

                    RunForward = dtObj.Direction;
                    var mitedAngle = RunForward.RotateBy((Math.PI / 2 - heelAngle) / 2, dtObj.Normal);
                    RunForward = dtObj.Direction;
                    var mitedAngle2 = RunForward.RotateBy((Math.PI / 2 - heelAngle) / 2, dtObj.Normal);
                    // Arcs for the second guide line use that line's direction as the reference
                    // vector.
                    foreach (Point3d p in pc)
                    {
                        // Angles 0.75π to 1.25π measured from the reference vector give a 90° arc
                        // centred on the direction opposite the guide line, so each vane bulges
                        // back toward the line's start. With radius 1.875 the chord is 1.875 × √2
                        // ≈ 2.65.
                        using (CircularArc3d ca = new CircularArc3d(p, dtObj.Normal, guideLine2.Direction, vaneRadius, Math.PI * 0.75, Math.PI * 1.25))
                        {   // The arc needs to be drawn facing 'forward' (direction of the connector) - since STraIGhT drwaing the 'startangle' shows up at the 'right/back', AKA 'towards the start' wheras the proper start angle should be pointing 'forward'
                            // The viewport overload takes three points. The middle one, centre
                            // minus direction × radius, is the arc's point at angle π, which
                            // reproduces the same quarter arc in world coordinates.
                            if (!BurnLabel)
                                vd.Geometry.CircularArc(ca.StartPoint, ca.Center + guideLine2.Direction.Negate() * vaneRadius, ca.EndPoint, G.ArcType.ArcSimple);
                            else
                            {
                                // The database Arc constructor measures its angles in the plane of
                                // the normal, not from the reference vector. AngleOnPlane gives
                                // the reference vector's angle in that plane.
                                double rotationAngle = 0;
                                using (Plane p2 = new Plane(ca.Center, ca.Normal))
                                {
                                    rotationAngle = ca.ReferenceVector.AngleOnPlane(p2);
                                }
                                double startAngle = ca.StartAngle + rotationAngle;
                                // Adding that angle to both ends moves the entity onto the
                                // viewport arc. For example, a reference at 30° turns the range
                                // 135° to 225° into 165° to 255°.
                                double endAngle = ca.EndAngle + rotationAngle;
                                // The entity takes dtObj's layer rather than ent's and gets its
                                // other properties from SetDatabaseDefaults. AppendEntity must
                                // come before AddNewlyCreatedDBObject, and the using block
                                // disposes the wrapper once the transaction owns the object.
                                using (Arc arc3 = new Arc(ca.Center, ca.Normal, ca.Radius, startAngle, endAngle))
                                {
                                    arc3.SetDatabaseDefaults(AcUtilities.WorkingDB);
                                    arc3.LayerId = dtObj.LayerId;
                                    btr.AppendEntity(arc3);
                                    trans.AddNewlyCreatedDBObject(arc3, true);
                                }
                            }
                        }
                    }
                    // Same arc construction for the first guide line's points, using guideLine's
                    // direction as reference and for the middle point.
                    foreach (Point3d p in pc2)
                    {
                        using (CircularArc3d ca = new CircularArc3d(p, dtObj.Normal, guideLine.Direction, vaneRadius, Math.PI * 0.75, Math.PI * 1.25))
                        {   // The arc needs to be drawn facing 'forward' (direction of the connector) - since STraIGhT drwaing the 'startangle' shows up at the 'right/back', AKA 'towards the start' wheras the proper start angle should be pointing 'forward'
                            if (!BurnLabel)
                                vd.Geometry.CircularArc(ca.StartPoint, ca.Center + guideLine.Direction.Negate() * vaneRadius, ca.EndPoint, G.ArcType.ArcSimple);
                            else
                            {
                                double rotationAngle = 0;
                                using (Plane p2 = new Plane(ca.Center, ca.Normal))
                                {
                                    rotationAngle = ca.ReferenceVector.AngleOnPlane(p2);
                                }
                                double startAngle = ca.StartAngle + rotationAngle;
                                double endAngle = ca.EndAngle + rotationAngle;
                                using (Arc arc4 = new Arc(ca.Center, ca.Normal, ca.Radius, startAngle, endAngle))
                                {
                                    arc4.SetDatabaseDefaults(AcUtilities.WorkingDB);
                                    arc4.LayerId = dtObj.LayerId;
                                    btr.AppendEntity(arc4);
                                    trans.AddNewlyCreatedDBObject(arc4, true);
                                }
                            }
                        }
                    }
                }
                catch { }
                // Whether the tee drew or an exception was caught, control leaves through the
                // shared empty case.
                goto case Enumerations.ObjectType.Rect_Elbow_RadiusT_AngledH;
            // The offset zee has no Accessories test, so vanes are attempted whenever this type is
            // drawn. It shares the square elbow's style key, but like the tee it draws square arcs
            // inline.
            case Enumerations.ObjectType.Rect_Offset_Zee:
                {
                    vaneKey = "RCTELBOWSQTSQH-VANE-TYPE";
                    vaneSpacing = GetVaneInformation(vaneSpacing, vaneKey, ref vaneType);
                    vaneRadius = vaneSpacing * 0.75;
                    vaneHeelOffset = vaneRadius;

                    if (!BurnLabel)
                    {
                        vd.SubEntityTraits.Layer = ent.LayerId;
                        vd.SubEntityTraits.LineType = ent.LinetypeId;
                        vd.SubEntityTraits.Color = ent.Color.ColorIndex;
                        vd.SubEntityTraits.Sectionable = true;
                    }
                    try
                    {
                        double heelAngle = Math.PI / 2;
                        // This is the sideways distance between the two connection centrelines.
                        // For example, widths of 20 and 10 with OffsetRight1 of 5 give 10 + 5 + 5
                        // = 20. Subtracting connection 1's width below leaves 0, and subtracting
                        // connection 2's width leaves 10.
                        double distanceApart = dtObj.Connections[1].Width / 2 + dtObj.Connections[2].Width / 2 + dtObj.Dims.OffsetRight1;
                        Vector3d BelowSideRun = dtObj.Direction.RotateBy(Math.PI / 2, dtObj.Normal) * 0.5 * dtObj.Connections[1].Width;
                        Point3d RouteMarker = dtObj.Location - BelowSideRun;
                        Point3d startExit = dtObj.Location + BelowSideRun;
                        Vector3d ToTop = dtObj.Normal * 0.5 * dtObj.Connections[1].Depth;
                        Vector3d ToElbow = dtObj.Direction * dtObj.Dims.Straight1;
                        Point3d ElbowMark = startExit + ToElbow;
                        ElbowMark = ElbowMark + ToTop;

                        // PipeMark lies sideways from ElbowMark by the offset less connection 1's
                        // width. This is the corner where the jog meets the outlet run.
                        var RunForward = dtObj.Direction.RotateBy(heelAngle, dtObj.Normal);
                        ToElbow = RunForward * (distanceApart - dtObj.Connections[1].Width);
                        Point3d PipeMark = ElbowMark + ToElbow;

                        var AngleStepDevL = RunForward.RotateBy(-heelAngle, dtObj.Normal);
                        // Turning back to Direction, CircleMark moves forward by Length1 less the
                        // inlet straight.
                        ToElbow = AngleStepDevL * (dtObj.Dims.Length1 - dtObj.Dims.Straight1);
                        Point3d CircleMark = PipeMark + ToElbow;

                        // RunUp points opposite the first RunForward. CircleMark3 crosses
                        // connection 2's width.
                        var RunUp = AngleStepDevL.RotateBy(-heelAngle, dtObj.Normal);
                        ToElbow = RunUp * dtObj.Connections[2].Width;
                        Point3d CircleMark3 = CircleMark + ToElbow;

                        // SideRun points opposite Direction. LastLoc runs back by Straight2.
                        var SideRun = RunUp.RotateBy(-heelAngle, dtObj.Normal);
                        ToElbow = SideRun * dtObj.Dims.Straight2;
                        Point3d LastLoc = CircleMark3 + ToElbow;

                        // Turning SideRun by +90° gives the direction opposite the first
                        // RunForward again. LastLoc2 closes the outline by the offset less
                        // connection 2's width.
                        RunForward = SideRun.RotateBy(heelAngle, dtObj.Normal);
                        ToElbow = RunForward * (distanceApart - dtObj.Connections[2].Width);
                        Point3d LastLoc2 = LastLoc + ToElbow;


                        // The two guide lines are PipeMark to LastLoc and LastLoc2 to ElbowMark,
                        // one for each bend of the zee.
                        LineSegment3d guideLine = new LineSegment3d(PipeMark, LastLoc);
                        LineSegment3d guideLine2 = new LineSegment3d(LastLoc2, ElbowMark);
                        // The vane centres are shifted by vaneRadius here. Draw sets vaneRadius
                        // equal to vaneHeelOffset, so the shift matches the other cases.
                        Vector3d guideVec = guideLine.Direction * vaneRadius;
                        Vector3d guideVec2 = guideLine2.Direction * vaneRadius;
                        var guideSteps = Math.Floor(Math.Round(guideLine.Length / vaneSpacing));

                        Point3dCollection pc = new Point3dCollection();
                        Point3dCollection pc2 = new Point3dCollection();
                        int i = 0;
                        // The bound is inclusive here, so each line gets one more vane than in the
                        // tee block. For example, 8 steps give 7 vanes at 1/8 through 7/8.
                        for (i = 1; i <= (guideSteps - 1); i++)
                        {
                            pc2.Add(guideLine.EvaluatePoint(i / guideSteps) + guideVec);
                        }
                        guideSteps = Math.Floor(Math.Round(guideLine2.Length / vaneSpacing));
                        for (i = 1; i <= (guideSteps - 1); i++)
                        {
                            pc.Add(guideLine2.EvaluatePoint(i / guideSteps) + guideVec2);
                        }

                        RunForward = dtObj.Direction;
                        var mitedAngle = RunForward.RotateBy((Math.PI / 2 - heelAngle) / 2, dtObj.Normal);
                        RunForward = dtObj.Direction;
                        var mitedAngle2 = RunForward.RotateBy((Math.PI / 2 - heelAngle) / 2, dtObj.Normal);
                        foreach (Point3d p in pc)
                        {
                            using (CircularArc3d ca = new CircularArc3d(p, dtObj.Normal, guideLine2.Direction, vaneRadius, Math.PI * 0.75, Math.PI * 1.25))
                            {   // The arc needs to be drawn facing 'forward' (direction of the connector) - since STraIGhT drwaing the 'startangle' shows up at the 'right/back', AKA 'towards the start' wheras the proper start angle should be pointing 'forward'
                                if (!BurnLabel)
                                    vd.Geometry.CircularArc(ca.StartPoint, ca.Center + guideLine2.Direction.Negate() * vaneRadius, ca.EndPoint, G.ArcType.ArcSimple);
                                else
                                {
                                    double rotationAngle = 0;
                                    using (Plane p2 = new Plane(ca.Center, ca.Normal))
                                    {
                                        rotationAngle = ca.ReferenceVector.AngleOnPlane(p2);
                                    }
                                    double startAngle = ca.StartAngle + rotationAngle;
                                    double endAngle = ca.EndAngle + rotationAngle;
                                    using (Arc arc3 = new Arc(ca.Center, ca.Normal, ca.Radius, startAngle, endAngle))
                                    {
                                        arc3.SetDatabaseDefaults(AcUtilities.WorkingDB);
                                        arc3.LayerId = dtObj.LayerId;
                                        btr.AppendEntity(arc3);
                                        trans.AddNewlyCreatedDBObject(arc3, true);
                                    }

                                }
                            }
                        }
                        foreach (Point3d p in pc2)
                        {
                            using (CircularArc3d ca = new CircularArc3d(p, dtObj.Normal, guideLine.Direction, vaneRadius, Math.PI * 0.75, Math.PI * 1.25))
                            {   // The arc needs to be drawn facing 'forward' (direction of the connector) - since STraIGhT drwaing the 'startangle' shows up at the 'right/back', AKA 'towards the start' wheras the proper start angle should be pointing 'forward'
                                if (!BurnLabel)
                                    vd.Geometry.CircularArc(ca.StartPoint, ca.Center + guideLine.Direction.Negate() * vaneRadius, ca.EndPoint, G.ArcType.ArcSimple);
                                else
                                {
                                    double rotationAngle = 0;
                                    using (Plane p2 = new Plane(ca.Center, ca.Normal))
                                    {
                                        rotationAngle = ca.ReferenceVector.AngleOnPlane(p2);
                                    }
                                    double startAngle = ca.StartAngle + rotationAngle;
                                    double endAngle = ca.EndAngle + rotationAngle;
                                    using (Arc arc4 = new Arc(ca.Center, ca.Normal, ca.Radius, startAngle, endAngle))
                                    {
                                        arc4.SetDatabaseDefaults(AcUtilities.WorkingDB);
                                        arc4.LayerId = dtObj.LayerId;
                                        btr.AppendEntity(arc4);
                                        trans.AddNewlyCreatedDBObject(arc4, true);
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                    goto case Enumerations.ObjectType.Rect_Elbow_RadiusT_AngledH;
                }
            // This is the target of every goto case above. These fitting types, and any type with
            // no case, draw no vanes.
            case Enumerations.ObjectType.Rect_Elbow_RadiusT_AngledH:
            case Enumerations.ObjectType.Rect_Elbow_AngledT_RadiusH:
            case Enumerations.ObjectType.Rect_Tee_Radius:
            case Enumerations.ObjectType.Rect_Tee_RadiusT_SquareH:
            case Enumerations.ObjectType.Rect_Tee_RadiusT_MiteredH:
                //nothing yet
                break;
        }
    }

    /// <summary>
    /// Draws one to three curved vanes through the bend. Each vane is a three-point arc whose
    /// distance from the bend centre grows on a log scale, with optional straight extensions along
    /// the inlet and outlet. Vanes drawn before an exception remain, and the catch ends the rest
    /// silently.
    /// </summary>
    private static void DrawFlowVanes(G.ViewportDraw vd, SyroDexClasses.DtObject dtObj, bool includeStraights, bool BurnLabel,OpenCloseTransaction trans,BlockTableRecord btr)
    {
        try
        {
            //calculate direction of arc
            Vector3d direction = dtObj.Direction.RotateBy(-Math.PI / 2, dtObj.Normal);

            // Only the exact string METRIC selects the 25 default throat radius. Any other unit
            // string uses 1. The default applies only when Radius1 is NaN.
            string units = Units.GetUnitString();
            double logThroatRadius, throatRadius, m, n;
            if (double.IsNaN(dtObj.Dims.Radius1))
            {
                // When Radius1 is NaN, logThroatRadius is ln(throatRadius), so a radius of 1
                // gives a logThroatRadius of 0.
                logThroatRadius = Math.Log(units == "METRIC" ? 25 : 1);
                throatRadius = (units == "METRIC" ? 25.0 : 1.0);
            }
            else
            {
                logThroatRadius = Math.Log(dtObj.Dims.Radius1);
                throatRadius = dtObj.Dims.Radius1;
            }
            // m and n are the logs of the outer distances from start on the inlet and outlet
            // sides, each the throat radius plus that connection's width.
            m = Math.Log(throatRadius + dtObj.Connections[1].Width);
            n = Math.Log(throatRadius + dtObj.Connections[2].Width);

            // The vane count comes from the larger width, so both sides always get the same number
            // of vanes.
            var maxSize = Math.Max(dtObj.Connections[1].Width, dtObj.Connections[2].Width);
            int counter = 1;
            // The ratio of the heel to the throat radius chooses the vane count: 1 vane up to a
            // ratio of 4, 2 above 4, and 3 above 8. For example, a width of 12 with throatRadius 1
            // gives 13 / 1 = 13, so 3 vanes.
            if ((maxSize + throatRadius) / throatRadius > 4)
                counter = 2;

            if ((maxSize + throatRadius) / throatRadius > 8)
                counter = 3;

            // Dividing by counter + 1 leaves a gap on both sides of the vane set. With a width of
            // 12 and throatRadius 1, ln(13) / 4 per step places vanes at about 13^0.75 - 1 = 5.85,
            // 13^0.5 - 1 = 2.61 and 13^0.25 - 1 = 0.90 from the throat.
            double sizeOfM = (m - logThroatRadius) / (counter + 1);
            // The outlet side is split into the same number of log steps. With a throat radius of
            // 1 and widths of 12 and 6, each side is split into four steps and the outlet step is
            // ln(7) / 4.
            double sizeOfN = (n - logThroatRadius) / (counter + 1);

            //we need to create multiple arcs to get the shape of the flowvanes we want
            Point3d start = dtObj.Location + dtObj.Direction * dtObj.Dims.Straight1 + (direction * (dtObj.Connections[1].Width / 2 + throatRadius)) + (dtObj.Normal * dtObj.Connections[1].Depth / 2);
            // In viewport mode the hidden linetype is set once for all vanes. In BurnLabel mode it
            // is set on each entity instead.
            if(!BurnLabel)
            {
                vd.SubEntityTraits.LineType = DtDrawOverrule.HiddenId;
                vd.SubEntityTraits.Sectionable = true;
            }
            // m and n shrink on each pass, so the outermost vane is drawn first and the loop ends
            // at the one nearest the throat.
            while (counter > 0)
            {
                //generate points
                m = m - sizeOfM;
                n = n - sizeOfN;
                // These are the distances beyond the throat radius. Continuing the 12 and 6 width
                // example, the first pass gives mm ≈ 5.85 and nn = 7^0.75 − 1 ≈ 3.30, and the
                // midpoint of the arc uses (5.85 + 3.30) / 2 ≈ 4.58.
                double mm = Math.Exp(m) - throatRadius;
                double nn = Math.Exp(n) - throatRadius;
                double middleSize = (mm + nn) / 2;
                // dir1 starts as Direction turned +90°, pointing from start across the inlet, so
                // p1 lies on the inlet cross-section.
                Vector3d dir1 = direction.Negate();

                Point3d p1 = start + dir1 * (throatRadius + mm);
                // Angle1 is in degrees. Two turns of half its value each put p2 at the middle of
                // the bend and p3 at its full angle. For example, Angle1 of 90 gives two 45°
                // turns.
                dir1 = dir1.RotateBy(dtObj.Dims.Angle1 * (Math.PI / 180) / -2, dtObj.Normal);
                Point3d p2 = start + (dir1 * (throatRadius + middleSize));
                dir1 = dir1.RotateBy(dtObj.Dims.Angle1 * (Math.PI / 180) / -2, dtObj.Normal);
                Point3d p3 = start + (dir1 * (throatRadius + nn));

                if(!BurnLabel)
                    vd.Geometry.CircularArc(p1, p2, p3, G.ArcType.ArcSimple);
                else
                {   
                    // CircularArc3d through the same three points supplies the centre, radius and
                    // angles for the database Arc.
                    using(CircularArc3d ca = new CircularArc3d(p1, p2, p3))
                    {
                        //Arc drawing in BurnLabel mode will need to compensate for arc's ref vector not pointing "forward" (direction of the traces)
                        double rotationAngle = 0;   //rotation counterclockwise from 3:00
                        using (Plane p22 = new Plane(ca.Center, ca.Normal))
                        {
                            rotationAngle = ca.ReferenceVector.AngleOnPlane(p22);
                        }
                        double startAngle = ca.StartAngle + rotationAngle;
                        double endAngle = ca.EndAngle + rotationAngle;
                        // The hidden linetype is assigned here because the entity gets nothing
                        // from vd.
                        using (Arc arc5 = new Arc(ca.Center, ca.Normal, ca.Radius, startAngle, endAngle))
                        {
                            arc5.SetDatabaseDefaults(AcUtilities.WorkingDB);
                            arc5.LayerId = dtObj.LayerId;
                            arc5.LinetypeId = DtDrawOverrule.HiddenId; //trying to "inherit" this from the overrule isn't working for some reason
                            btr.AppendEntity(arc5);
                            trans.AddNewlyCreatedDBObject(arc5, true);
                        }
                    }
                }
                // This extends the vane back from p1 through the inlet straight, along the reverse
                // of Direction. A NaN Straight1 fails the > 0 test, so no extension is drawn.
                if (dtObj.Dims.Straight1 > 0 && includeStraights)
                {
                    if (!BurnLabel)
                        vd.Geometry.WorldLine(p1, p1 + dtObj.Direction.Negate() * dtObj.Dims.Straight1);
                    else
                    {
                        using (Line line = new Line(p1, p1 + dtObj.Direction.Negate() * dtObj.Dims.Straight1))
                        {
                            line.SetDatabaseDefaults(AcUtilities.WorkingDB);
                            line.LayerId = dtObj.LayerId;
                            line.LinetypeId = DtDrawOverrule.HiddenId; //trying to "inherit" this from the overrule isn't working for some reason
                            btr.AppendEntity(line);
                            trans.AddNewlyCreatedDBObject(line, true);
                        }
                    }
                }
                // After both rotations dir1 is Direction turned +90° less Angle1. Turning it -90°
                // more gives Direction turned by -Angle1, the outlet run, so the extension leaves
                // p3 along the outlet. For Angle1 of 90 this equals direction.
                if (dtObj.Dims.Straight2 > 0 && includeStraights)
                {
                    // Square-throat elbows have no throat radius built into their outlet straight.
                    // The straight is shortened by throatRadius so that it ends at the same place.
                    if (dtObj.ObjectType.ToString().ToUpper().EndsWith("ELBOW_SQUARE") | dtObj.ObjectType.ToString().ToUpper().Contains("ELBOW_SQUARET"))
                    {
                        // For example, Straight2 of 6 with a throat radius of 1 gives an extension
                        // 5 long.
                        if (!BurnLabel)
                            vd.Geometry.WorldLine(p3, p3 + dir1.RotateBy(-Math.PI / 2, dtObj.Normal) * (dtObj.Dims.Straight2 - throatRadius));
                        else
                        {
                            using (Line line = new Line(p3, p3 + dir1.RotateBy(-Math.PI / 2, dtObj.Normal) * (dtObj.Dims.Straight2 - throatRadius)))
                            {
                                line.SetDatabaseDefaults(AcUtilities.WorkingDB);
                                line.LayerId = dtObj.LayerId;
                                line.LinetypeId = DtDrawOverrule.HiddenId; //trying to "inherit" this from the overrule isn't working for some reason
                                btr.AppendEntity(line);
                                trans.AddNewlyCreatedDBObject(line, true);
                            }
                        }
                    }
                    else
                    {
                        // Other fitting types extend the full Straight2 from p3.
                        if (!BurnLabel)
                            vd.Geometry.WorldLine(p3, p3 + dir1.RotateBy(-Math.PI / 2, dtObj.Normal) * dtObj.Dims.Straight2);
                        else
                        {
                            using (Line line = new Line(p3, p3 + dir1.RotateBy(-Math.PI / 2, dtObj.Normal) * dtObj.Dims.Straight2))
                            {
                                line.SetDatabaseDefaults(AcUtilities.WorkingDB);
                                line.LayerId = dtObj.LayerId;
                                line.LinetypeId = DtDrawOverrule.HiddenId; //trying to "inherit" this from the overrule isn't working for some reason
                                btr.AppendEntity(line);
                                trans.AddNewlyCreatedDBObject(line, true);
                            }
                        }
                    }
                }
                // The loop ends after counter passes, one arc and up to two straights each.
                counter -= 1;
            }   //end while loop
        }
        catch { }
    }

    /// <summary>
    /// Chooses one of three geometry branches by matching the enum name: text containing ANGLE
    /// first, then _RADIUST or ELBOW_RADIUS, then everything else. Each branch builds one guide
    /// line and places quarter-arc vanes along it the same way Draw's tee block does. Angle1 is in
    /// degrees. In viewport mode layer, linetype and colour come from the traits Draw set, except
    /// that the last branch switches to the hidden linetype.
    /// </summary>
    private static void DrawSquareVanes(G.ViewportDraw vd,Entity ent, SyroDexClasses.DtObject dtObj, double vaneSpacing, double vaneRadius, double vaneHeelOffset, bool BurnLabel,OpenCloseTransaction trans,BlockTableRecord btr)
    {
        // From Draw this branch is reached by SquareT_AngledH, AngledT_SquareH and
        // AngledT_AngledH. The ANGLE test is checked before the radius test, so a name containing
        // both lands here.
        if (dtObj.ObjectType.ToString().ToUpper().Contains("ANGLE"))
        {
            //(Length1:=Radius1,Length2:=Straight1,Length3:=Radius2,Length4=Straight2,Angle1=ElbowAngle)
            //Datum Section One  = Location
            //section one = Direction (Original direction)
            //section two = Connection[2].Location with direction = Connection[2].Direction
            //Section three = Location with dir = "from section 2 to section 1"
            try
            {
                Vector3d direction = dtObj.Direction;
                // By the right-hand rule, Direction × Normal is Direction turned -90° about
                // Normal. Dividing by the length keeps the half-width offsets exact even when the
                // cross product is not a unit vector.
                Vector3d side = direction.CrossProduct(dtObj.Normal);
                side = side / side.Length;
                // ch2Loc is at mid-depth on the side edge, at the end of the inlet straight. It is
                // the throat end of the guide line.
                Point3d ch2Loc = dtObj.Location + dtObj.Normal * (dtObj.Connections[1].Depth / 2) + side * (dtObj.Connections[1].Width / 2) + dtObj.Direction * (dtObj.Dims.Straight1);
                // ch1Loc starts at mid-depth on the opposite edge at Location. The projection
                // below slides it forward.
                Point3d ch1Loc = dtObj.Location + dtObj.Normal * (dtObj.Connections[1].Depth / 2) + side.Negate() * (dtObj.Connections[1].Width / 2);
                // The plane passes through connection 2's location, moved half its width along its
                // Direction turned +90°, and uses that same vector as its normal, so it holds the
                // outlet's side wall. ch1Loc slides along Direction until it meets that wall.
                using (Plane p2plane = new Plane(dtObj.Connections[2].Location + (dtObj.Connections[2].Direction.RotateBy(Math.PI/2, dtObj.Normal)) * (dtObj.Connections[2].Width / 2), dtObj.Connections[2].Direction.RotateBy(Math.PI/2, dtObj.Normal)))
                {
                    ch1Loc = ch1Loc.Project(p2plane, dtObj.Direction);
                }


                // The plane is built through ch2Loc before ch2Loc moves. Shifting the point
                // sideways by Radius1 and then projecting along offsetDir, Direction turned by
                // half of Angle1, brings it back onto the miter plane through the original point.
                // For example, Angle1 of 90 uses a 45° offsetDir.
                if ((dtObj.ObjectType == Enumerations.ObjectType.Rect_Elbow_AngledT_SquareH) || (dtObj.ObjectType == Enumerations.ObjectType.Rect_Elbow_AngledT_AngledH))
                {
                    Vector3d dir = dtObj.Direction;
                    var offsetDir = dir.RotateBy((dtObj.Dims.Angle1 / 2) * (Math.PI / 180), dtObj.Normal);
                    offsetDir = offsetDir / offsetDir.Length;
                    using (Plane p1plane = new Plane(ch2Loc, offsetDir))
                    {
                        ch2Loc = ch2Loc + side * dtObj.Dims.Radius1;
                        ch2Loc = ch2Loc.Project(p1plane, offsetDir);
                    }
                }   //end if seciton one mitered
                // The heel point is replaced by ch2Loc plus Radius2 along offsetDir, so the guide
                // line is exactly Radius2 long. For AngledT_AngledH this starts from the ch2Loc
                // already moved above, so the two blocks must stay in this order.
                if ((dtObj.ObjectType == Enumerations.ObjectType.Rect_Elbow_SquareT_AngledH) || (dtObj.ObjectType == Enumerations.ObjectType.Rect_Elbow_AngledT_AngledH))
                {
                    Vector3d dir = dtObj.Direction;
                    var offsetDir = dir.RotateBy((dtObj.Dims.Angle1 / 2) * (Math.PI / 180), dtObj.Normal);
                    offsetDir = offsetDir / offsetDir.Length;
                    ch1Loc = ch2Loc + offsetDir * dtObj.Dims.Radius2;
                }   //end if seciton two mitered

                //now that we have the points, loop through to create a series of circles, and place 'vanes' at each point where there is a connection
                if (!BurnLabel)
                    vd.SubEntityTraits.Sectionable = true;

                using (LineSegment3d guideLine = new LineSegment3d(ch1Loc, ch2Loc))
                {
                    //need to calculate heel dist for the 'long' portion of the elbow, and for the 'straight' portion on the other end
                    int guideSteps = Convert.ToInt32(Math.Floor(Math.Round(guideLine.Length / vaneSpacing)));
                    Point3dCollection pc = new Point3dCollection();
                    for (int i = 1; i < guideSteps - 1; i++)
                    {   // ignore 2nd and last points since these overlap with the 'miter line'
                        pc.Add(guideLine.EvaluatePoint((double)i / guideSteps) + guideLine.Direction * vaneHeelOffset);
                    }
                    foreach (Point3d p in pc)
                    {
                        // This is the same quarter-arc construction and BurnLabel angle conversion
                        // as in Draw's tee block, with guideLine's direction as reference.
                        using (CircularArc3d ca = new CircularArc3d(p, dtObj.Normal, guideLine.Direction, vaneRadius, Math.PI * 0.75, Math.PI * 1.25))
                        {   // The arc needs to be drawn facing 'forward' (direction of the connector) - since STraIGhT drwaing the 'startangle' shows up at the 'right/back', AKA 'towards the start' wheras the proper start angle should be pointing 'forward'
                            if (!BurnLabel)
                                vd.Geometry.CircularArc(ca.StartPoint, ca.Center + guideLine.Direction.Negate() * vaneRadius, ca.EndPoint, G.ArcType.ArcSimple);
                            else
                            {
                                double rotationAngle = 0;   //rotation counterclockwise from 3:00
                                using (Plane p2plane = new Plane(ca.Center, ca.Normal))
                                {
                                    rotationAngle = ca.ReferenceVector.AngleOnPlane(p2plane);
                                }
                                double startAngle = ca.StartAngle + rotationAngle;
                                double endAngle = ca.EndAngle + rotationAngle;
                                using (Arc arc2 = new Arc(ca.Center, ca.Normal, ca.Radius, startAngle, endAngle))
                                {
                                    arc2.SetDatabaseDefaults(AcUtilities.WorkingDB);
                                    arc2.LayerId = dtObj.LayerId;
                                    btr.AppendEntity(arc2);
                                    trans.AddNewlyCreatedDBObject(arc2, true);
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }
        else if (dtObj.ObjectType.ToString().ToUpper().Contains("_RADIUST") || dtObj.ObjectType.ToString().ToUpper().Contains("ELBOW_RADIUS"))
        {
            //(Length1:=Radius1,Length2:=Straight1,Length3:=Radius2,Length4=Straight2,Angle1=ElbowAngle)
            try
            {
                // From Draw this branch is reached by Rect_Elbow_Radius and
                // Rect_Elbow_RadiusT_SquareH. It starts from the same two edge points and
                // outlet-wall projection as the angled branch.
                Vector3d direction = dtObj.Direction;
                Vector3d side = direction.CrossProduct(dtObj.Normal);
                side = side / side.Length;

                var ch2Loc = dtObj.Location + dtObj.Normal * (dtObj.Connections[1].Depth / 2) + side * (dtObj.Connections[1].Width / 2) + dtObj.Direction * (dtObj.Dims.Straight1);
                Point3d ch1Loc = dtObj.Location + dtObj.Normal * (dtObj.Connections[1].Depth / 2) + side.Negate() * (dtObj.Connections[1].Width / 2);
                using (Plane p2plane = new Plane(dtObj.Connections[2].Location + (dtObj.Connections[2].Direction.RotateBy(Math.PI / 2, dtObj.Normal)) * (dtObj.Connections[2].Width / 2), dtObj.Connections[2].Direction.RotateBy(Math.PI / 2, dtObj.Normal)))
                {
                    ch1Loc = ch1Loc.Project(p2plane, dtObj.Direction);
                }
                // Rooffset is a unit vector along Direction turned by half of Angle1, the bisector
                // of the bend.
                Vector3d Rooffset = dtObj.Direction.RotateBy((dtObj.Dims.Angle1 / 2) * (Math.PI / 180), dtObj.Normal);
                Rooffset = Rooffset / Rooffset.Length;

                // The throat end moves out by Radius1 sideways and then by Radius1 along the
                // bisector, so it sits on the throat radius rather than at the square corner.
                ch2Loc += side * (dtObj.Dims.Radius1);
                ch2Loc += Rooffset * (dtObj.Dims.Radius1);

                if (dtObj.ObjectType == Enumerations.ObjectType.Rect_Elbow_Radius || dtObj.ObjectType == Enumerations.ObjectType.Rect_Elbow_Radius)
                    ch1Loc = ch2Loc + Rooffset * (Math.Min(dtObj.Connections[1].Width, dtObj.Connections[2].Width));

                //now that we have the points, loop through to create a series of circles, and place 'vanes' at each point where there is a connection
                if (!BurnLabel)
                    vd.SubEntityTraits.Sectionable = true;

                using (LineSegment3d guideLine = new LineSegment3d(ch1Loc, ch2Loc))
                {
                    //need to calculate heel dist for the 'long' portion of the elbow, and for the 'straight' portion on the other end
                    int guideSteps = Convert.ToInt32(Math.Floor(Math.Round(guideLine.Length / vaneSpacing)));
                    Point3dCollection pc = new Point3dCollection();
                    for (int i = 1; i < guideSteps - 1; i++)
                    {   // ignore 2nd and last points since these overlap with the 'miter line'
                        pc.Add(guideLine.EvaluatePoint((double)i / guideSteps) + guideLine.Direction * vaneHeelOffset);
                    }
                    foreach (Point3d p in pc)
                    {
                        using (CircularArc3d ca = new CircularArc3d(p, dtObj.Normal, guideLine.Direction, vaneRadius, Math.PI * 0.75, Math.PI * 1.25))
                        {   // The arc needs to be drawn facing 'forward' (direction of the connector) - since STraIGhT drwaing the 'startangle' shows up at the 'right/back', AKA 'towards the start' wheras the proper start angle should be pointing 'forward'
                            if (!BurnLabel)
                                vd.Geometry.CircularArc(ca.StartPoint, ca.Center + guideLine.Direction.Negate() * vaneRadius, ca.EndPoint, G.ArcType.ArcSimple);
                            else
                            {
                                double rotationAngle = 0;
                                using (Plane p2 = new Plane(ca.Center, ca.Normal))
                                {
                                    rotationAngle = ca.ReferenceVector.AngleOnPlane(p2);
                                }
                                double startAngle = ca.StartAngle + rotationAngle;
                                double endAngle = ca.EndAngle + rotationAngle;
                                using (Arc arc2 = new Arc(ca.Center, ca.Normal, ca.Radius, startAngle, endAngle))
                                {
                                    arc2.SetDatabaseDefaults(AcUtilities.WorkingDB);
                                    arc2.LayerId = dtObj.LayerId;
                                    btr.AppendEntity(arc2);
                                    trans.AddNewlyCreatedDBObject(arc2, true);
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }
        else
        {
            //rectangular straight or Nightmare type, start placement from back of end conn
            try
            {
                // From Draw this branch is reached by Rect_Elbow_Square and
                // Rect_Elbow_SquareT_RadiusH. Angle1 is converted from degrees because RotateBy
                // takes radians.
                var elbowAngle = dtObj.Dims.Angle1 * (Math.PI / 180);
                Vector3d dir = dtObj.Direction;
                // side is half of connection 1's width along Direction turned +90°. ch1Loc and
                // ch1Loc2 are the two inlet edges at Location.
                Vector3d side = dir.RotateBy(Math.PI / 2, dtObj.Normal) * 0.5 * dtObj.Connections[1].Width;
                Point3d ch1Loc = dtObj.Location + side;
                Point3d ch1Loc2 = dtObj.Location - side;
                Vector3d toMidDepth = dtObj.Normal * 0.5 * dtObj.Connections[1].Depth;
                Vector3d offset = dtObj.Direction * dtObj.Dims.Straight1;
                // SubNeck is the ch1Loc2 edge at the end of the inlet straight, raised to
                // mid-depth. The guide line ends there.
                Point3d SubNeck = ch1Loc2 + offset;
                SubNeck += toMidDepth;

                dir = dtObj.Direction;
                // headed is Direction turned by -Angle1, the outlet run. ch2Loc lies Straight2
                // along it, and ch2Loc2 lies one connection-2 width across it.
                var headed = dir.RotateBy(-elbowAngle, dtObj.Normal);
                offset = headed * dtObj.Dims.Straight2;
                Point3d ch2Loc = SubNeck + offset;
                offset = headed.RotateBy(Math.PI / 2, dtObj.Normal) * dtObj.Connections[2].Width;
                Point3d ch2Loc2 = ch2Loc + offset;

                // This plane holds the inlet wall through ch1Loc, with side as its normal. Sliding
                // ch2Loc2 along headed onto it gives the heel corner where the outer walls meet.
                Plane p1plane = new Plane(ch1Loc, side);
                var ch2Loc3 = ch2Loc2.Project(p1plane, headed);

                // The match is case-sensitive on the enum name. For radius-heel types the heel
                // point is pulled along the same diagonal to a distance of maxW − lenW from
                // SubNeck. For example, widths of 12 and 8 at 60° give 12 − 4 × 0.5 = 10, and at
                // 90° the cosine is about 0, giving about 12.
                if (dtObj.ObjectType.ToString().EndsWith("RadiusH"))
                {	//move the vertex of the radiused heel towards the beginning of the line
                    var TowardsTail = SubNeck.GetVectorTo(ch2Loc3);
                    TowardsTail = TowardsTail / TowardsTail.Length;
                    var maxW = Math.Max(dtObj.Connections[1].Width, dtObj.Connections[2].Width);
                    var lenW = Math.Abs(dtObj.Connections[1].Width - dtObj.Connections[2].Width) * (Math.Cos(dtObj.Dims.Angle1 * (Math.PI / 180)) / (1));
                    ch2Loc3 = SubNeck + TowardsTail * (maxW - lenW);
                }

                // The guide line runs from the heel corner to SubNeck. Vane centres are shifted
                // toward SubNeck by the heel offset.
                LineSegment3d guideLine = new LineSegment3d(ch2Loc3, SubNeck);
                var guideVec = guideLine.Direction * vaneHeelOffset;

                //need to calculate heel dist for the 'long' portion of the elbow, and for the 'straight' portion on the other end
                var guideSteps = Math.Floor(Math.Round(guideLine.Length / vaneSpacing));
                Point3dCollection pc = new Point3dCollection();
                for (int i = 1; i < guideSteps - 1; i++)
                {
                    pc.Add(guideLine.EvaluatePoint(i / guideSteps) + guideVec);
                }
                // Only this branch of DrawSquareVanes overrides the viewport linetype with the
                // hidden one. The other branches keep whatever Draw copied from the entity.
                if (!BurnLabel)
                {
                    vd.SubEntityTraits.LineType = DtDrawOverrule.HiddenId;
                    vd.SubEntityTraits.Sectionable = true;
                }
                foreach (Point3d p in pc)
                {
                    using (CircularArc3d ca = new CircularArc3d(p, dtObj.Normal, guideLine.Direction, vaneRadius, Math.PI * 0.75, Math.PI * 1.25))
                    {   // The arc needs to be drawn facing 'forward' (direction of the connector) - since STraIGhT drwaing the 'startangle' shows up at the 'right/back', AKA 'towards the start' wheras the proper start angle should be pointing 'forward'
                        if (!BurnLabel)
                            vd.Geometry.CircularArc(ca.StartPoint, ca.Center + guideLine.Direction.Negate() * vaneRadius, ca.EndPoint, G.ArcType.ArcSimple);
                        else
                        {
                            double rotationAngle = 0;
                            using (Plane p2 = new Plane(ca.Center, ca.Normal))
                            {
                                rotationAngle = ca.ReferenceVector.AngleOnPlane(p2);
                            }
                            double startAngle = ca.StartAngle + rotationAngle;
                            double endAngle = ca.EndAngle + rotationAngle;
                            using (Arc arc2 = new Arc(ca.Center, ca.Normal, ca.Radius, startAngle, endAngle))
                            {
                                arc2.SetDatabaseDefaults(AcUtilities.WorkingDB);
                                arc2.LayerId = dtObj.LayerId;
                                btr.AppendEntity(arc2);
                                trans.AddNewlyCreatedDBObject(arc2, true);
                            }
                        }
                    }
                }
                // The guide line and point collection are not in using blocks in this branch, so
                // they are disposed here after the arcs are drawn.
                guideLine.Dispose();
                pc.Dispose();
            }
            catch { }
        }
    }



    #region user_input
    /// <summary>
    /// Returns the shared spacing with DefaultValue as the fallback. It also writes the fitting's
    /// vane type into returnedVaneType, and the value passed in is the fallback for that.
    /// </summary>
    private static double GetVaneInformation(double DefaultValue, string vaneTypeKey, ref string returnedVaneType)
    {
        // One spacing key serves every fitting type. Draw derives the vane radius and heel offset
        // as 0.75 of the spacing returned here.
        double d = UserData.GetDouble("VANE-SPACING", DefaultValue);
        // Draw compares the upper-cased result with SQVANES and FLOWVANES. A stored style matching
        // neither leaves the fitting without vanes.
        returnedVaneType = UserData.GetString(vaneTypeKey, returnedVaneType);
        return d;
    }
    #endregion user_input
}
}

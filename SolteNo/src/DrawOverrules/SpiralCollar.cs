/*
 * Draws a collar outline at each male beaded, crimped or coupling connection of a spiral duct
 * object, either as transient viewport graphics or as permanent Circle, Arc and Line entities.
 * Draw filters the object's connections and reads a collar length from user settings, chosen by
 * liner thickness and by whether the section is round. It then builds either a round profile (an
 * end circle plus four lengthwise lines) or an oval profile (two half-circles pushed apart, joined
 * by flats, plus six lengthwise lines). Shapes are laid out around the world origin and shifted by
 * the connection location. The BurnLabel flag picks the output path: the ViewportDraw when false,
 * the transaction and block table record when true.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;

namespace SolteNo.DrawOverrules
{
    /// <summary>
    /// Stateless holder for one static drawing routine. Every value it uses comes from its
    /// arguments, the user settings and the shared hidden-linetype id.
    /// </summary>
    public class SpiralCollar
    {
        /// <summary>
        /// Only the BurnLabel == false path touches vd. Only the BurnLabel == true path touches
        /// trans and btr, which must then be open for write so new entities can be appended. ent
        /// supplies the layer and color for viewport traits and the fallback linetype for both
        /// paths.
        /// </summary>
        public static void Draw(SolteNo.SyroDexClasses.DtObject dtObj, Entity ent, Autodesk.AutoCAD.GraphicsInterface.ViewportDraw vd, bool BurnLabel, OpenCloseTransaction trans, BlockTableRecord btr)
        {
            // A null object draws nothing. Every other object is checked connection by connection.
            if (dtObj == null) return;

            // Each connection that passes the context, type and sex checks below gets its own
            // collar. The others are skipped without effect.
            foreach (SolteNo.SyroDexClasses.DtConnection conn in dtObj.Connections.Values)
            {
                if (conn.ConnContext == SolteNo.SyroDexClasses.DtConnection.DuctConnectionContext.Spiral)
                {
                    if (conn.ConnType == SolteNo.SyroDexClasses.DtConnection.DuctConnectionType.Beaded || 
                        conn.ConnType == SolteNo.SyroDexClasses.DtConnection.DuctConnectionType.Crimped ||
                        conn.ConnType == SolteNo.SyroDexClasses.DtConnection.DuctConnectionType.Coupling)
                    {
                        if (conn.ConnSex == SolteNo.SyroDexClasses.DtConnection.DuctConnectionSex.Male)
                        {
                            // This return leaves the whole method, not just this connection. It
                            // runs before anything is drawn, so an object with this name gets no
                            // collars at all.
                            if (dtObj.ObjectName == "SYRODEX SPIRAL CONICAL SADDLE") return;

                            // Every exception from here on is swallowed by the empty catch at the
                            // end of the loop body. Geometry already drawn or appended for this
                            // connection stays, and the loop moves on to the next connection.
                            try
                            {
                                // basePt stays at the world origin. Shapes are built around it and
                                // moved to the connection afterwards, by adding or applying
                                // toParentOriginVec.
                                Point3d basePt = Point3d.Origin;
                                // conn.Location is taken as the offset from the world origin, so
                                // it serves as the final displacement for every shape.
                                Vector3d toParentOriginVec = Autodesk.AutoCAD.Geometry.Point3d.Origin.GetVectorTo(conn.Location);
                                // The cross product is perpendicular to both Direction and Normal.
                                // Normal and normalCross therefore span the cross-section plane,
                                // and Direction runs along the duct. Dividing by the length makes
                                // it a unit vector, so the half-width offsets come out at true
                                // size.
                                Vector3d normalCross = conn.Direction.CrossProduct(conn.Normal);
                                normalCross = normalCross / normalCross.Length;

                                // A quarter unit is taken off both section sizes before any
                                // sizing. For example, a connection of 20.25 by 12.25 gives
                                // ductWidth 20.0 and ductDepth 12.0.
                                double ductWidth = conn.Width - 0.250;
                                double ductDepth = conn.Depth - 0.250;

                                // The collar length along Direction. Each settings lookup below
                                // also passes 2.0 as its default.
                                double dist = 2.0;
                                double tThickness = 0.0;
                                    if (dtObj.Props.ContainsKey("LinerThickness"))
                                    {
                                        double.TryParse(dtObj.Props["LinerThickness"], out tThickness);
                                    }
                                    // A missing or unparsable LinerThickness leaves tThickness at
                                    // 0, so the duct is treated as unlined.
                                    if (tThickness == 0.0)
                                    {
                                       // Sizes within 0.010 of each other count as round for
                                       // choosing the setting. The drawing branch further down
                                       // uses a looser 0.100 test. For example, 12.05 by 12.0
                                       // (difference 0.05) reads the oval setting but is still
                                       // drawn as a round collar.
                                       if (Math.Abs(ductWidth - ductDepth) <= 0.010)
                                        {
                                            dist = SolteNo.Utilities.UserData.GetDouble("SpiralCollar_SWRD", 2.0);
                                        }
                                        else
                                        {
                                            dist = SolteNo.Utilities.UserData.GetDouble("SpiralCollar_SWOV", 2.0);
                                        }

                                    }
                                    else
                                    {
                                       // Same round-or-oval choice for lined ducts, reading the
                                       // lined settings instead.
                                       if (Math.Abs(ductWidth - ductDepth) <= 0.010)
                                        {
                                            dist = SolteNo.Utilities.UserData.GetDouble("SpiralCollar_DWRD", 2.0);
                                        }
                                        else
                                        {
                                            dist = SolteNo.Utilities.UserData.GetDouble("SpiralCollar_DWOV", 2.0);
                                        }
                                    }

                                // A zero or tiny collar length leaves the whole method, so any
                                // connections not yet visited are skipped as well.
                                if (dist <= 0.001) return;

                                //Ductwork Hidden Linetype
                                ObjectId linetypeId;
                                // The shared hidden linetype is used when its id is set and valid.
                                // Otherwise the entity's own linetype is used. The result applies
                                // to both output paths.
                                if (!DtDrawOverrule.Hidden2Id.IsNull & DtDrawOverrule.Hidden2Id.IsValid)
                                    linetypeId = DtDrawOverrule.Hidden2Id;
                                else
                                    linetypeId = ent.LinetypeId;

                                // Traits are set only for viewport drawing. Entities created on
                                // the burn path get their properties from the working database
                                // defaults, and only their linetype is set explicitly.
                                if (!BurnLabel)
                                {
                                    vd.SubEntityTraits.Layer = ent.LayerId;
                                    vd.SubEntityTraits.LineType = linetypeId;
                                    // Only the color index is copied, so true-color or color-book
                                    // values on the entity are reduced to that index.
                                    vd.SubEntityTraits.Color = ent.Color.ColorIndex;
                                    vd.SubEntityTraits.Sectionable = true;
                                }

                                // Round profile. It uses ductWidth alone as the diameter, so
                                // ductDepth is ignored within this tolerance.
                                if (Math.Abs(ductWidth - ductDepth) < 0.100)
                                {
                                    if (!BurnLabel)
                                    {
                                        //NON BURN (2D Profile)
                                        //Snapping Type
                                        basePt = basePt + toParentOriginVec;

                                        // The end circle lies dist ahead of the connection along
                                        // Direction, in the plane normal to Direction. The four
                                        // lines below run from the connection plane to that circle
                                        // at the ±Normal and ±normalCross extremes. Together these
                                        // give the side silhouettes from any axis-aligned view.
                                        vd.Geometry.Circle(basePt + dist * conn.Direction, ductWidth / 2.0, conn.Direction);

                                        vd.Geometry.WorldLine(basePt + conn.Normal * ductWidth / 2.0, 
                                                        basePt + conn.Normal * ductWidth / 2.0 + conn.Direction * dist);

                                        vd.Geometry.WorldLine(basePt + conn.Normal.Negate() * ductWidth / 2.0,
                                            basePt + conn.Normal.Negate() * ductWidth / 2.0 + conn.Direction * dist);


                                        vd.Geometry.WorldLine(basePt + normalCross * ductWidth / 2.0,
                                            basePt + normalCross * ductWidth / 2.0 + conn.Direction * dist);

                                        vd.Geometry.WorldLine(basePt + normalCross.Negate() * ductWidth / 2.0,
                                            basePt + normalCross.Negate() * ductWidth / 2.0 + conn.Direction * dist);
                                    }
                                    else
                                    {
                                        // Burn path of the round profile. Each entity is built at
                                        // the origin, takes database defaults and the chosen
                                        // linetype, is displaced to the connection, then is
                                        // appended to btr and registered with the transaction. The
                                        // using block disposes each managed wrapper once it has
                                        // been added.
                                        using (Circle circle = new Circle(basePt + dist * conn.Direction, conn.Direction, ductWidth / 2.0))
                                        {
                                            circle.SetDatabaseDefaults(SolteNo.Utilities.AcUtilities.WorkingDB);
                                            circle.LinetypeId = linetypeId;
                                            circle.TransformBy(Matrix3d.Displacement(toParentOriginVec));
                                            btr.AppendEntity(circle);
                                            trans.AddNewlyCreatedDBObject(circle, true);
                                        }

                                        // Same four lengthwise lines as the viewport path, one
                                        // entity each.
                                        using (Line line = new Line(basePt + conn.Normal * ductWidth / 2.0,
                                                        basePt + conn.Normal * ductWidth / 2.0 + conn.Direction * dist))
                                        {
                                            line.SetDatabaseDefaults(SolteNo.Utilities.AcUtilities.WorkingDB);
                                            line.LinetypeId = linetypeId;
                                            line.TransformBy(Matrix3d.Displacement(toParentOriginVec));
                                            btr.AppendEntity(line);
                                            trans.AddNewlyCreatedDBObject(line, true);
                                        }

                                        using (Line line = new Line(basePt + conn.Normal.Negate() * ductWidth / 2.0,
                                            basePt + conn.Normal.Negate() * ductWidth / 2.0 + conn.Direction * dist))
                                        {
                                            line.SetDatabaseDefaults(SolteNo.Utilities.AcUtilities.WorkingDB);
                                            line.LinetypeId = linetypeId;
                                            line.TransformBy(Matrix3d.Displacement(toParentOriginVec));
                                            btr.AppendEntity(line);
                                            trans.AddNewlyCreatedDBObject(line, true);
                                        }


                                        using (Line line = new Line(basePt + normalCross * ductWidth / 2.0,
                                            basePt + normalCross * ductWidth / 2.0 + conn.Direction * dist))
                                        {
                                            line.SetDatabaseDefaults(SolteNo.Utilities.AcUtilities.WorkingDB);
                                            line.LinetypeId = linetypeId;
                                            line.TransformBy(Matrix3d.Displacement(toParentOriginVec));
                                            btr.AppendEntity(line);
                                            trans.AddNewlyCreatedDBObject(line, true);
                                        }

                                        using (Line line = new Line(basePt + normalCross.Negate() * ductWidth / 2.0,
                                            basePt + normalCross.Negate() * ductWidth / 2.0 + conn.Direction * dist))
                                        {
                                            line.SetDatabaseDefaults(SolteNo.Utilities.AcUtilities.WorkingDB);
                                            line.LinetypeId = linetypeId;
                                            line.TransformBy(Matrix3d.Displacement(toParentOriginVec));
                                            btr.AppendEntity(line);
                                            trans.AddNewlyCreatedDBObject(line, true);
                                        }
                                    }
                                    

                                }// This collar is Square, or nearly square
                                else
                                {
                                    // Oval profile. A circle with the smaller dimension as its
                                    // diameter is split in half along one axis. The two halves are
                                    // pushed apart along offsetVector by half the size difference,
                                    // and the gap is closed with straight flats.
                                    Circle splitCircle;
                                    Point3d ptw;
                                    Point3d pte;
                                    Vector3d offsetVector = Vector3d.ZAxis;

                                    // When width exceeds depth, the split points lie along Normal
                                    // and the halves move along normalCross. In the other case the
                                    // roles swap, so offsetVector always runs along the longer
                                    // dimension.
                                    if (ductWidth > ductDepth)
                                    {
                                        splitCircle = new Circle(basePt, conn.Direction,
                                            ductDepth / 2.0);
                                        ptw = basePt + conn.Normal * (ductDepth / 2.0);
                                        // Projecting onto the circle places the split points
                                        // exactly on the curve, which is what the split needs.
                                        ptw = splitCircle.GetClosestPointTo(ptw, false);
                                        pte = basePt + conn.Normal.Negate() * (ductDepth / 2.0);
                                        pte = splitCircle.GetClosestPointTo(pte, false);

                                        offsetVector = normalCross;
                                    }
                                    else
                                    {
                                        splitCircle = new Circle(basePt, conn.Direction,
                                            ductWidth / 2.0);
                                        ptw = basePt + normalCross * (ductWidth / 2.0);
                                        ptw = splitCircle.GetClosestPointTo(ptw, false);
                                        pte = basePt + normalCross.Negate() * (ductWidth / 2.0);
                                        pte = splitCircle.GetClosestPointTo(pte, false);

                                        offsetVector = conn.Normal;
                                    }

                                    Point3dCollection pts = new Point3dCollection();
                                    pts.Add(ptw);
                                    pts.Add(pte);

                                    //Get the split curves
                                    DBObjectCollection splits = new DBObjectCollection();
                                    // Splitting a closed circle at the two points gives its two
                                    // half-arcs.
                                    splits = splitCircle.GetSplitCurves(pts);
                                    // d1 is the push-out of each half, and d2 is the half-circle
                                    // radius. For 20 by 12, d1 = (20 - 12) / 2 = 4 and d2 = 6.
                                    // Each apex then sits 4 + 6 = 10 from the centre, restoring
                                    // the full width of 20, and each flat is 2 * d1 = 8 long.
                                    double d1 = (Math.Max(ductWidth, ductDepth) - Math.Min(ductDepth, ductWidth)) / 2.0;
                                    double d2 = Math.Min(ductDepth, ductWidth) / 2.0;

                                    // The end outline is drawn only when the split gave two
                                    // pieces. The six lengthwise lines after this block are drawn
                                    // either way.
                                    if (splits.Count >= 2)
                                    {
                                        if (!BurnLabel)
                                        {
                                            // These points are the centre, pte and ptw, shifted to
                                            // the connection and forward by dist to the collar
                                            // end.
                                            Point3d basePt0 = basePt + toParentOriginVec + conn.Direction * dist;
                                            Point3d basePt1 = pte + toParentOriginVec + conn.Direction * dist;
                                            Point3d basePt2 = ptw + toParentOriginVec + conn.Direction * dist;
                                            
                                            // Each arc passes through three points: the shifted
                                            // ptw end, the apex at d1 + d2 along offsetVector, and
                                            // the shifted pte end. With d1 = 4 and d2 = 6, ptB
                                            // sits 10 out and ptA and ptC sit 4 out, each 6 to
                                            // either side of the axis.
                                            Point3d ptA = basePt2 + offsetVector * d1; 
                                            Point3d ptB = basePt0 + offsetVector * d1 + offsetVector * d2; 
                                            Point3d ptC = basePt1 + offsetVector * d1;
                                            Point3d ptD = basePt2 + offsetVector.Negate() * d1;
                                            Point3d ptE = basePt0 + offsetVector.Negate() * d1 + offsetVector.Negate() * d2;
                                            Point3d ptF = basePt1 + offsetVector.Negate() * d1;

                                            vd.Geometry.CircularArc(ptA, ptB, ptC, Autodesk.AutoCAD.GraphicsInterface.ArcType.ArcSimple);
                                            vd.Geometry.CircularArc(ptD, ptE, ptF, Autodesk.AutoCAD.GraphicsInterface.ArcType.ArcSimple);

                                            // These two lines join the ends of the opposite arcs,
                                            // forming the flats of the oval.
                                            vd.Geometry.WorldLine(ptA, ptD);
                                            vd.Geometry.WorldLine(ptC, ptF);
                                        }
                                        else
                                        {
                                            // The cast assumes the split pieces are Arc objects.
                                            // Any other type throws, and the empty catch swallows
                                            // the exception.
                                            using (Arc arc = (Arc)splits[0])
                                            {
                                                arc.SetDatabaseDefaults(SolteNo.Utilities.AcUtilities.WorkingDB);
                                                arc.LinetypeId = linetypeId;


                                                // The first half moves along +offsetVector and the
                                                // second along −offsetVector. Each then moves
                                                // forward to the collar end. Both remain
                                                // origin-based until the final displacement.
                                                arc.TransformBy(Matrix3d.Displacement(offsetVector * d1));

                                                //forward displacement from the connection
                                                arc.TransformBy(Matrix3d.Displacement(conn.Direction * dist));

                                                using (Arc arc2 = (Arc)splits[1])
                                                {
                                                    arc2.SetDatabaseDefaults(SolteNo.Utilities.AcUtilities.WorkingDB);
                                                    arc2.LinetypeId = linetypeId;

                                                    arc2.TransformBy(Matrix3d.Displacement(offsetVector.Negate() * d1));

                                                    //forward displacement from the connection
                                                    arc2.TransformBy(Matrix3d.Displacement(conn.Direction * dist));


                                                    // The flats are built from the arc endpoints while
                                                    // the arcs are still origin-based, so each line gets
                                                    // its own connection displacement. The arcs are
                                                    // moved to the connection only after the lines are
                                                    // made. Moving them earlier would shift the lines by
                                                    // the connection offset twice.
                                                    using (Line line = new Line(arc2.StartPoint, arc.EndPoint))
                                                    {
                                                        line.SetDatabaseDefaults(SolteNo.Utilities.AcUtilities.WorkingDB);
                                                        line.LinetypeId = linetypeId;
                                                        line.TransformBy(Matrix3d.Displacement(toParentOriginVec));
                                                        btr.AppendEntity(line);
                                                        trans.AddNewlyCreatedDBObject(line, true);
                                                    }
                                                    using (Line line = new Line(arc.StartPoint, arc2.EndPoint))
                                                    {
                                                        line.SetDatabaseDefaults(SolteNo.Utilities.AcUtilities.WorkingDB);
                                                        line.LinetypeId = linetypeId;
                                                        line.TransformBy(Matrix3d.Displacement(toParentOriginVec));
                                                        btr.AppendEntity(line);
                                                        trans.AddNewlyCreatedDBObject(line, true);
                                                    }
                                                    // The inner arc is displaced, appended and
                                                    // registered before its using block ends. The outer
                                                    // arc gets the same treatment after it.
                                                    arc2.TransformBy(Matrix3d.Displacement(toParentOriginVec));
                                                    btr.AppendEntity(arc2);
                                                    trans.AddNewlyCreatedDBObject(arc2, true);
                                                }

                                                arc.TransformBy(Matrix3d.Displacement(toParentOriginVec));
                                                btr.AppendEntity(arc);
                                                trans.AddNewlyCreatedDBObject(arc, true);
                                            }
                                        }


                                    }

                                    // Six lengthwise lines from the connection plane to the collar
                                    // end. They sit at the four flat ends (ptw and pte, each ±d1)
                                    // and at the two apexes (the centre ± (d1 + d2)), matching the
                                    // outline drawn above.
                                    if (!BurnLabel)
                                    {
                                        Point3d basePt0 = basePt + toParentOriginVec;
                                        Point3d basePt1 = pte + toParentOriginVec;
                                        Point3d basePt2 = ptw + toParentOriginVec;
                                        vd.Geometry.WorldLine(basePt2 + offsetVector * d1,
                                            basePt2 + offsetVector * d1 + conn.Direction * dist);
                                        vd.Geometry.WorldLine(basePt2 + offsetVector.Negate() * d1,
                                            basePt2 + offsetVector.Negate() * d1 + conn.Direction * dist);

                                        vd.Geometry.WorldLine(basePt1 + offsetVector * d1,
                                            basePt1 + offsetVector * d1 + conn.Direction * dist);
                                        vd.Geometry.WorldLine(basePt1 + offsetVector.Negate() * d1,
                                            basePt1 + offsetVector.Negate() * d1 + conn.Direction * dist);

                                        vd.Geometry.WorldLine(basePt0 + offsetVector * d1 + offsetVector * d2,
                                            basePt0 + offsetVector * d1 + offsetVector * d2 + conn.Direction * dist);
                                        vd.Geometry.WorldLine(basePt0 + offsetVector.Negate() * d1 + offsetVector.Negate() * d2,
                                            basePt0 + offsetVector.Negate() * d1 + offsetVector.Negate() * d2 + conn.Direction * dist);
                                    }
                                    else
                                    {
                                        // The burn variant builds the same six lines around the
                                        // origin and displaces each one to the connection.
                                        Point3d basePt0 = basePt;
                                        Point3d basePt1 = pte;
                                        Point3d basePt2 = ptw;

                                        using (Line line = new Line(basePt2 + offsetVector * d1,
                                            basePt2 + offsetVector * d1 + conn.Direction * dist))
                                        {
                                            line.SetDatabaseDefaults(SolteNo.Utilities.AcUtilities.WorkingDB);
                                            line.LinetypeId = linetypeId;
                                            line.TransformBy(Matrix3d.Displacement(toParentOriginVec));
                                            btr.AppendEntity(line);
                                            trans.AddNewlyCreatedDBObject(line, true);
                                        }
                                        using (Line line = new Line(basePt2 + offsetVector.Negate() * d1,
                                            basePt2 + offsetVector.Negate() * d1 + conn.Direction * dist))
                                        {
                                            line.SetDatabaseDefaults(SolteNo.Utilities.AcUtilities.WorkingDB);
                                            line.LinetypeId = linetypeId;
                                            line.TransformBy(Matrix3d.Displacement(toParentOriginVec));
                                            btr.AppendEntity(line);
                                            trans.AddNewlyCreatedDBObject(line, true);
                                        }
                                        using (Line line = new Line(basePt1 + offsetVector * d1,
                                            basePt1 + offsetVector * d1 + conn.Direction * dist))
                                        {
                                            line.SetDatabaseDefaults(SolteNo.Utilities.AcUtilities.WorkingDB);
                                            line.LinetypeId = linetypeId;
                                            line.TransformBy(Matrix3d.Displacement(toParentOriginVec));
                                            btr.AppendEntity(line);
                                            trans.AddNewlyCreatedDBObject(line, true);
                                        }
                                        using (Line line = new Line(basePt1 + offsetVector.Negate() * d1,
                                            basePt1 + offsetVector.Negate() * d1 + conn.Direction * dist))
                                        {
                                            line.SetDatabaseDefaults(SolteNo.Utilities.AcUtilities.WorkingDB);
                                            line.LinetypeId = linetypeId;
                                            line.TransformBy(Matrix3d.Displacement(toParentOriginVec));
                                            btr.AppendEntity(line);
                                            trans.AddNewlyCreatedDBObject(line, true);
                                        }
                                        // These are the apex lines, at d1 + d2 from the centre on
                                        // each side along offsetVector.
                                        using (Line line = new Line(basePt0 + offsetVector * d1 + offsetVector * d2,
                                            basePt0 + offsetVector * d1 + offsetVector * d2 + conn.Direction * dist))
                                        {
                                            line.SetDatabaseDefaults(SolteNo.Utilities.AcUtilities.WorkingDB);
                                            line.LinetypeId = linetypeId;
                                            line.TransformBy(Matrix3d.Displacement(toParentOriginVec));
                                            btr.AppendEntity(line);
                                            trans.AddNewlyCreatedDBObject(line, true);
                                        }
                                        using (Line line = new Line(basePt0 + offsetVector.Negate() * d1 + offsetVector.Negate() * d2,
                                            basePt0 + offsetVector.Negate() * d1 + offsetVector.Negate() * d2 + conn.Direction * dist))
                                        {
                                            line.SetDatabaseDefaults(SolteNo.Utilities.AcUtilities.WorkingDB);
                                            line.LinetypeId = linetypeId;
                                            line.TransformBy(Matrix3d.Displacement(toParentOriginVec));
                                            btr.AppendEntity(line);
                                            trans.AddNewlyCreatedDBObject(line, true);
                                        }
                                    }

                                    // In the viewport path the split arcs were never used as
                                    // entities, so they are released here. In the burn path with
                                    // two pieces, their using blocks have already disposed them
                                    // after they were appended.
                                    if (!BurnLabel)
                                        foreach (DBObject obj in splits) obj.Dispose();
                                    splits.Dispose();
                                    pts.Dispose();
                                    // The split circle was never added to the database. It served
                                    // only as construction geometry and is released here.
                                    splitCircle.Dispose();
                                }
                            }
                            catch { }


                        }
                    }
                }
            }
        }
    }
}

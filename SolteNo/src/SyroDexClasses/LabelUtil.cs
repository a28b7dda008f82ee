/*
 * Builds the label data that each part entity carries in its extension dictionary, and takes the
 * user through placing those labels on screen. CreateLabels picks a builder by part name. Each
 * builder rebuilds six view dictionaries under Part3d/LABEL, writes a PARENT xrecord for each
 * label plus CHILD records for its sub-values, and queues its tag name in the static
 * LabelSelection dictionary. SetLabelsAndLeaders then drains that queue. For each name,
 * SetLabelLocation jigs the label position in the current view, and when it returns a point other
 * than (0,0), SetLeaderLocation jigs the leader point for the same label. Both jig methods switch
 * the UCS to world and change OSMODE for the duration, and write their results into the PARENT
 * xrecord slots that CreateLabel lays out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolteNo.CoreClasses;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SolteNo.StructureKit;
using SolteNo.Enumerations;
using SolteNo.Jigs;
using SolteNo.Labels;
using SolteNo.StructureKit.Parts;
using SolteNo.Utilities;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

namespace SolteNo.SyroDexClasses
{
    /// <summary>
    /// Every member is static and works on the active document through ActDoc; the only state kept
    /// between calls is LabelSelection.
    /// </summary>
    public class LabelUtil
    {
        /// <summary>
        /// Queue of label names waiting for interactive placement, keyed by label name; the bool
        /// says whether a leader step may follow the placement. Builders fill it with
        /// Dictionary.Add, which throws when the key is already present, so it must be empty before
        /// a builder runs again. CreateLabels clears it first and SetLabelsAndLeaders clears it
        /// after use. Being static, it is shared by every call in the process.
        /// </summary>
        public static Dictionary<string, bool> LabelSelection = new Dictionary<string, bool>();

        /// <summary>
        /// Entry point for a newly created part: clears the queue, checks that part.ObjId opens as
        /// an entity, then dispatches on PartName. Only the Equipment Pad and Hole Opening branches
        /// run interactive placement here. The IBeam, joist and default builders leave their tag
        /// queued in LabelSelection until the next SetLabelsAndLeaders or CreateLabels call, and
        /// Hanger queues nothing.
        /// </summary>
        public static void CreateLabels(Part3d part)
        {
            LabelSelection.Clear();

            Entity entity = null; 
            // The entity is opened read-only only to confirm it resolves; the transaction is
            // committed straight away and the reference is kept just for its ObjectId.
            using (OpenCloseTransaction trans = ActDoc.TransMan.StartOpenCloseTransaction())
            {
                // The cast to Entity throws if the id opens as a non-entity object.
                entity = (Entity)trans.GetObject(part.ObjId, OpenMode.ForRead);
                trans.Commit();
            }

            if (entity == null)
                return;

            // Matching is on the exact, case-sensitive part name; any other name falls through to
            // CreateLabels_Default.
            switch (part.PartName)
            {
                case "Hanger":
                    {
                        CreateLabels_Hanger(part);
                        break;
                    }
                case "Equipment Pad":
                    {
                        CreateLabels_EquipmentPad((EquipmentPad)part);
                        // Runs after the builder because it reads the PARENT records and the queue
                        // entry that the builder has just written.
                        SetLabelsAndLeaders(entity.ObjectId);
                        break;
                    }
                case "Hole Opening":
                    {
                        CreateLabels_Hole_Opening((HoleOpening)part);
                        SetLabelsAndLeaders(entity.ObjectId);
                        break;
                    }

                case "IBeam":
                    {
                        CreateLabels_Beam(part);
                        break;
                    }

                // All three joist families share one builder.
                case "K-Joist":
                case "LH-Joist":
                case "DLH-Joist":
                    {
                        CreateLabels_Joist(part);
                        break;
                    }
                default:
                    {
                        CreateLabels_Default(part);
                        break;
                    }
            }
        }

        #region Label Utilities
        /// <summary>
        /// Drains LabelSelection in enumeration order. For each entry, SetLabelLocation jigs the
        /// label. A result of (0,0) means no leader step: label not found, placement cancelled,
        /// leader not wanted, or an EquipHex container. Any other result makes SetLeaderLocation
        /// jig the leader for the same label. An empty queue does nothing.
        /// </summary>
        public static void SetLabelsAndLeaders(ObjectId thisFittingId, bool HandSetNumber = false)
        {
            if (LabelSelection.Count > 0)
            {
                Dictionary<string, bool>.Enumerator Iterator = LabelSelection.GetEnumerator();
                while (Iterator.MoveNext())
                {
                    // Put labels in approximate correct position
                    Point2d thisPoint = SetLabelLocation(thisFittingId, Iterator.Current.Key, Iterator.Current.Value);
                    // (0,0) is the skip-leader signal that SetLabelLocation returns on every path
                    // except an accepted pick with SetLeader true.
                    if (thisPoint != new Point2d(0, 0))
                    {
                        SetLeaderLocation(thisFittingId, Iterator.Current.Key);
                    }
                }
                
                // Cleared after the loop, so every entry is consumed even when its placement was
                // cancelled or skipped.
                LabelSelection.Clear();
            }
        }
        /// <summary>
        /// Places one label interactively in the current view. A first, open-close transaction
        /// works out which of the six views the part is seen from, clones that view's label
        /// definition from the part, configures it and makes its layers visible. A second, regular
        /// transaction jigs the label, stores visibility and position in the label's PARENT xrecord
        /// and marks the entity for redraw. Returns the picked point only when SetLeader is true
        /// and the pick was accepted; every other outcome returns (0,0).
        /// </summary>
        public static Point2d SetLabelLocation(ObjectId fittingId, string LabelName, bool SetLeader)
        {
            // Moves input focus to the drawing window so the jig gets the cursor and keyboard
            // input.
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            Database thisDb = ActDoc.WorkingDB;
            // OSMODE is saved and set to 0, which turns object snaps off while the label is
            // dragged; the normal path restores the saved value before committing.
            short CurrentOSMODE = Convert.ToInt16(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("OSMODE"));
            Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable("OSMODE", 0);
            Matrix3d CurrentUCS = ActDoc.ActiveEditor.CurrentUserCoordinateSystem;
            // Aligning the world axes onto the world axes yields the identity matrix, so this sets
            // the UCS to world coordinates for the jig; CurrentUCS is put back right after the jig
            // returns.
            ActDoc.ActiveEditor.CurrentUserCoordinateSystem = Matrix3d.AlignCoordinateSystem(new Point3d(0, 0, 0), new Vector3d(1, 0, 0), new Vector3d(0, 1, 0), new Vector3d(0, 0, 1), Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);

            Point2d output = new Point2d(0, 0);
            // Current view direction
            Point3d CurrentViewing = (Point3d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWDIR");
            SyncLabel newLabel = null;
            using (OpenCloseTransaction trans = thisDb.TransactionManager.StartOpenCloseTransaction())
            {
                Entity Fitting = (Entity)trans.GetObject(fittingId, OpenMode.ForRead);
                // EntityToPart builds the part object from the entity; a null result ends the
                // method with the no-leader result.
                Part3d MainPart = EntityIO.EntityToPart(Fitting);
                if (MainPart == null)
                    return new Point2d(0, 0);
                
                // The returned name has to be one of the six view keys, because it selects the
                // case below and later keys the entity's LABEL dictionary. Any other value leaves
                // newLabel null.
                string View = LabelUtilities.DetermineView(CurrentViewing.GetAsVector(), MainPart.Normal, MainPart.Direction, MainPart.TopLocation);
                // Each case looks LabelName up in that view's label dictionary on the part and
                // takes the object returned by Clone(); a name missing from that view leaves
                // newLabel null.
                switch (View)
                {
                    case "TOP":
                        {
                            if (MainPart.Labels_Top.ContainsKey(LabelName))
                            {
                                newLabel = (SyncLabel)MainPart.Labels_Top[LabelName].Clone();
                            }
                            break;
                        }
                    case "BOTTOM":
                        {
                            if (MainPart.Labels_Bottom.ContainsKey(LabelName))
                            {
                                newLabel = (SyncLabel)MainPart.Labels_Bottom[LabelName].Clone();
                            }
                            break;
                        }
                    case "LEFT":
                        {
                            if (MainPart.Labels_Left.ContainsKey(LabelName))
                            {
                                newLabel = (SyncLabel)MainPart.Labels_Left[LabelName].Clone();
                            }
                            break;
                        }
                    case "RIGHT":
                        {
                            if (MainPart.Labels_Right.ContainsKey(LabelName))
                            {
                                newLabel = (SyncLabel)MainPart.Labels_Right[LabelName].Clone();
                            }
                            break;
                        }
                    case "FRONT":
                        {
                            if (MainPart.Labels_Front.ContainsKey(LabelName))
                            {
                                newLabel = (SyncLabel)MainPart.Labels_Front[LabelName].Clone();
                            }
                            break;
                        }
                    case "BACK":
                        {
                            if (MainPart.Labels_Back.ContainsKey(LabelName))
                            {
                                newLabel = (SyncLabel)MainPart.Labels_Back[LabelName].Clone();
                            }
                            break;
                        }
                }
                if (newLabel == null)
                {
                    // A label that does not exist for the current view is reported in the command
                    // line and skipped with the no-leader result.
                    ActDoc.ActiveEditor.WriteMessage(Environment.NewLine + "Label entry not found in dictionary: " + LabelName);
                    return new Point2d(0, 0);
                }
                // ViewDirection is set before GetLabelPlane reads it, and later serves as the key
                // into the entity's LABEL dictionary, so it must equal the view chosen above.
                newLabel.ViewDirection = View;
                newLabel.LabelPlane = LabelUtilities.GetLabelPlane(MainPart, newLabel.ViewDirection);
                // Without a label plane the label cannot be placed; the failure is reported and
                // the no-leader result returned.
                if (newLabel.LabelPlane == null)
                {
                    ActDoc.ActiveEditor.WriteMessage(Environment.NewLine + "Null Labelplane: " + LabelName);
                    return new Point2d(0, 0);
                }
                // The text layer defaults to the fitting's layer before SetupLabel receives the
                // label; the layer checks below read TextLayerId and AlternateLayerid after
                // SetupLabel has run.
                newLabel.TextLayerId = Fitting.LayerId;
                // Connector-follow starts at index 1 along the part's own direction.
                newLabel.ConnFollowIndex = 1;
                newLabel.ConnFollowDirection = MainPart.Direction;
                // SetupLabel fills the label from the part and the fitting once view, plane and
                // layer are set.
                LabelProperties.SetupLabel(MainPart, Fitting, newLabel);
                //Assign Label to Good Layer
                try
                {
                    // A label layer that is off or frozen is turned on and thawed so the jig
                    // preview and the placed label can be seen. Any exception while opening or
                    // changing the layer is swallowed and placement carries on.
                    LayerTableRecord LblLayer = (LayerTableRecord)trans.GetObject(newLabel.TextLayerId, OpenMode.ForRead);
                    if (LblLayer.IsOff || LblLayer.IsFrozen)
                    {
                        LblLayer.UpgradeOpen();
                        LblLayer.IsOff = false;
                        LblLayer.IsFrozen = false;
                    }
                    LblLayer.Dispose();

                } 
                catch (System.Exception e)
                {

                }
                //Alt Layer
                if (!newLabel.AlternateLayerid.IsNull)
                {
                    try
                    {
                        LayerTableRecord LblLayer = (LayerTableRecord)trans.GetObject(newLabel.AlternateLayerid, OpenMode.ForRead);
                        if (LblLayer.IsOff || LblLayer.IsFrozen)
                        {
                            LblLayer.UpgradeOpen();
                            LblLayer.IsOff = false;
                            LblLayer.IsFrozen = false;
                        }
                        LblLayer.Dispose();

                    }
                    catch (System.Exception e)
                    {

                    }
                }

                // Committing keeps the layer changes before the jig transaction starts.
                trans.Commit();
            }

            // This transaction holds the entity open for write across the interactive jig. If
            // anything in the try throws, the transaction is committed as it stands and (0,0) is
            // returned.
            using (Transaction xAct = thisDb.TransactionManager.StartTransaction())
            {
                try
                {
                    // The label data sits at ExtensionDictionary → Part3d → LABEL → view name →
                    // label name → PARENT. GetAt throws on any missing key along that path, which
                    // lands in the catch below.
                    Entity Fitting = (Entity)xAct.GetObject(fittingId, OpenMode.ForWrite);
                    DBDictionary FitExtDict = (DBDictionary)xAct.GetObject(Fitting.ExtensionDictionary, OpenMode.ForRead);
                    DBDictionary part3dDict = (DBDictionary)xAct.GetObject(FitExtDict.GetAt("Part3d"), OpenMode.ForRead);
                    DBDictionary labelsDict = (DBDictionary)xAct.GetObject(part3dDict.GetAt("LABEL"), OpenMode.ForRead);
                    DBDictionary viewDirDict = (DBDictionary)xAct.GetObject(labelsDict.GetAt(newLabel.ViewDirection), OpenMode.ForRead);
                    DBDictionary thisLabelsDict = (DBDictionary)xAct.GetObject(viewDirDict.GetAt(LabelName), OpenMode.ForRead);
                    // Opened for write because the jig result is written back into this record.
                    Xrecord labelInfoRec = (Xrecord)xAct.GetObject(thisLabelsDict.GetAt("PARENT"), OpenMode.ForWrite);
                    // The slot layout comes from CreateLabel: 0 visible, 1 leader on, 2
                    // orientation point, 3 leader point, 4 text point, 7 auto-rotate, 8 extra
                    // rotation, 9 connector follow, 12 and 13 text values, 14 masking.
                    TypedValue[] values = labelInfoRec.Data.AsArray();
                    // Title-cases the label name for the prompt, for example NUMBER becomes
                    // "Number", giving "Select Number Position".
                    string ProperName = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(LabelName.ToLower());
                    // The preview's leader stays off only when the stored leader flag's text is
                    // exactly "0"; any other text turns it on.
                    if (string.Compare(values[1].Value.ToString(), "0") == 0)
                    {
                        newLabel.LeaderOn = false;
                    }
                    else
                    {
                        newLabel.LeaderOn = true;
                    }
                    // The stored leader point's X and Y feed the preview; Z is dropped.
                    newLabel.LeaderPoint = new Point2d(((Point3d)values[3].Value).X, ((Point3d)values[3].Value).Y);

                    TextStyleTable tt = (TextStyleTable)xAct.GetObject(thisDb.TextStyleTableId, OpenMode.ForRead);
                    // Uses the sm-text3D text style when the drawing defines it; otherwise the
                    // label keeps the style it already had.
                    if (tt.Has("sm-text3D"))
                        newLabel.TextStyleId = tt["sm-text3D"];
                    Point2d tempPoint = new Point2d(0, 0);
                    // The jig starts from (0,0), not from the stored position.
                    JigLabel newLbl = new JigLabel(newLabel, "Select " + ProperName + " Position", tempPoint);
                        PromptStatus Status = newLbl.StartJig();

                        // The UCS is put back before the result is examined, so it is restored
                        // whether or not the user accepted.
                        ActDoc.ActiveEditor.CurrentUserCoordinateSystem = CurrentUCS;

                        // Accepting marks the label visible in slot 0, stores the pick as its
                        // orientation point in slot 2, and keeps the pick in output for the return
                        // value.
                        if (Status == PromptStatus.OK)
                        {
                            tempPoint = newLbl.PickedPt;

                            //Must Clone VALUES (TypedValue) from array to modify one value, then assembling back into array to be applied again to another XRecord
                            values[0] = new TypedValue((int)(DxfCode.Bool), true);
                            values[2] = new TypedValue((int)DxfCode.XCoordinate, new Point3d(tempPoint.X, tempPoint.Y, 0));  //XRecord.OrientationPt
                            // AsArray hands back a separate array, so the edited values only reach
                            // the xrecord when wrapped in a new ResultBuffer and assigned to Data.
                            labelInfoRec.Data = new ResultBuffer(values);
                            output = tempPoint;
                            // Flags the entity's graphics as modified so it redraws with the new
                            // label state.
                            Fitting.RecordGraphicsModified(true);
                        }
                        else
                        {
                            // Any status other than OK (cancel, none, error) hides the label and
                            // clears SetLeader, so the method returns (0,0) and no leader step
                            // follows.
                            values[0] = new TypedValue((int)(DxfCode.Bool), false);
                            labelInfoRec.Data = new ResultBuffer(values);
                            Fitting.RecordGraphicsModified(true);
                        SetLeader = false;
                        }
                        Fitting.Dispose();
                        FitExtDict.Dispose();
                        part3dDict.Dispose();
                        labelsDict.Dispose();
                        viewDirDict.Dispose();
                        thisLabelsDict.Dispose();
                        labelInfoRec.Dispose();
                }
                catch
                {
                    // Any exception during placement commits whatever was written so far and
                    // reports no leader.
                    xAct.Commit();
                    return new Point2d(0, 0);
                }

                // The saved OSMODE goes back before the commit on the normal path.
                Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable("OSMODE", CurrentOSMODE);
                xAct.Commit();


            }

            // An EquipHex container never gets a leader step. Otherwise the pick is returned only
            // when SetLeader survived. Example: SetLeader true, pick accepted at (12.5, 4): (12.5,
            // 4) is returned and SetLabelsAndLeaders goes on to SetLeaderLocation.
            if (newLabel.ContainerType == NumberShape.EquipHex)
                return new Point2d(0, 0);
            else
                if (SetLeader)
                return output;
            return new Point2d(0, 0);
        }
        /// <summary>
        /// Places the leader for a label already positioned by SetLabelLocation. It rebuilds the
        /// same cloned label for the current view, reads auto-rotation and the leader flag from the
        /// PARENT xrecord, then jigs from the label's text point. OK stores the pick as the leader
        /// point and turns the leader on. Cancel (Escape) turns the leader off. Any other status,
        /// such as Enter, leaves the record unchanged, which keeps the default leader.
        /// </summary>
        public static void SetLeaderLocation(ObjectId fittingId, string LabelName)
        {  
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            Database thisDb = ActDoc.ActiveDoc.Database;
            short CurrentOSMODE = Convert.ToInt16(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("OSMODE"));

            // 512 is the Nearest object-snap bit, so the leader end snaps onto nearby geometry;
            // the saved OSMODE is restored after the jig.
            Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable("OSMODE", 512);
            // The current UCS is saved and the UCS set to world, as in SetLabelLocation.
            Matrix3d CurrentUCS = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;
            ActDoc.ActiveEditor.CurrentUserCoordinateSystem = Matrix3d.AlignCoordinateSystem(new Point3d(0, 0, 0), new Vector3d(1, 0, 0), new Vector3d(0, 1, 0), new Vector3d(0, 0, 1), Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);

            // Current view direction
            Point3d CurrentViewing = (Point3d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWDIR");
            SyncLabel newLabel = null;
            using (OpenCloseTransaction trans = thisDb.TransactionManager.StartOpenCloseTransaction())
            {
                Entity Fitting = (Entity)trans.GetObject(fittingId, OpenMode.ForRead);
                Part3d MainPart = EntityIO.EntityToPart(Fitting);
                if (MainPart == null)
                    return;
                // The view is worked out again from VIEWDIR, so it matches SetLabelLocation's
                // choice only if the view has not changed between the two calls.
                string View = LabelUtilities.DetermineView(CurrentViewing.GetAsVector(), MainPart.Normal, MainPart.Direction, MainPart.TopLocation);
                switch (View)
                {
                    case "TOP":
                        {
                            if (MainPart.Labels_Top.ContainsKey(LabelName))
                            {
                                newLabel = (SyncLabel)MainPart.Labels_Top[LabelName].Clone();
                            }
                            break;
                        }
                    case "BOTTOM":
                        {
                            if (MainPart.Labels_Bottom.ContainsKey(LabelName))
                            {
                                newLabel = (SyncLabel)MainPart.Labels_Bottom[LabelName].Clone();
                            }
                            break;
                        }
                    case "LEFT":
                        {
                            if (MainPart.Labels_Left.ContainsKey(LabelName))
                            {
                                newLabel = (SyncLabel)MainPart.Labels_Left[LabelName].Clone();
                            }
                            break;
                        }
                    case "RIGHT":
                        {
                            if (MainPart.Labels_Right.ContainsKey(LabelName))
                            {
                                newLabel = (SyncLabel)MainPart.Labels_Right[LabelName].Clone();
                            }
                            break;
                        }
                    case "FRONT":
                        {
                            if (MainPart.Labels_Front.ContainsKey(LabelName))
                            {
                                newLabel = (SyncLabel)MainPart.Labels_Front[LabelName].Clone();
                            }
                            break;
                        }
                    case "BACK":
                        {
                            if (MainPart.Labels_Back.ContainsKey(LabelName))
                            {
                                newLabel = (SyncLabel)MainPart.Labels_Back[LabelName].Clone();
                            }
                            break;
                        }
                }
                if (newLabel == null)
                {
                    ActDoc.ActiveEditor.WriteMessage("\nLabel entry not found in dictionary: " + LabelName);
                    return;
                }

                newLabel.ViewDirection = View;
                // The plane is needed below, where ConnFollowDirection is built in it.
                newLabel.LabelPlane = LabelUtilities.GetLabelPlane(MainPart, newLabel.ViewDirection);
                newLabel.TextLayerId = Fitting.LayerId;
                // SetupLabel runs after view, plane and text layer are set, as in
                // SetLabelLocation.
                LabelProperties.SetupLabel(MainPart, Fitting, newLabel);
                //Assign Label to Good Layer
                try
                {
                    LayerTableRecord LblLayer = (LayerTableRecord)trans.GetObject(newLabel.TextLayerId, OpenMode.ForRead);
                    // The non-short-circuit | reads both flags, which gives the same result as ||
                    // for these two property reads; the layer is turned on and thawed when either
                    // is set, and failures are swallowed.
                    if (LblLayer.IsOff | LblLayer.IsFrozen)
                    {
                        LblLayer.UpgradeOpen();
                        LblLayer.IsOff = false;
                        LblLayer.IsFrozen = false;
                    }

                }
                catch
                {
                }
                //Alt Layer
                if (!newLabel.AlternateLayerid.IsNull)
                {
                    try
                    {
                        // The alternate layer gets the same treatment, but only when the label has
                        // one.
                        LayerTableRecord LblLayer = (LayerTableRecord)trans.GetObject(newLabel.AlternateLayerid, OpenMode.ForRead);
                        if (LblLayer.IsOff | LblLayer.IsFrozen)
                        {
                            LblLayer.UpgradeOpen();
                            LblLayer.IsOff = false;
                            LblLayer.IsFrozen = false;
                        }
                    }
                    catch
                    {
                    }
                }

                trans.Commit();
            }

            // A missing key anywhere on the dictionary path throws out of this method, since
            // nothing here catches it.
            using (Transaction xAct = thisDb.TransactionManager.StartTransaction())
            {
                Entity Fitting = (Entity)xAct.GetObject(fittingId, OpenMode.ForWrite);
                DBDictionary FitExtDict = (DBDictionary)xAct.GetObject(Fitting.ExtensionDictionary, OpenMode.ForRead);
                DBDictionary part3dDict = (DBDictionary)xAct.GetObject(FitExtDict.GetAt("Part3d"), OpenMode.ForRead);
                DBDictionary labelsDict = (DBDictionary)xAct.GetObject(part3dDict.GetAt("LABEL"), OpenMode.ForRead);
                DBDictionary viewDirDict = (DBDictionary)xAct.GetObject(labelsDict.GetAt(newLabel.ViewDirection), OpenMode.ForRead);
                DBDictionary thisLabelsDict = (DBDictionary)xAct.GetObject(viewDirDict.GetAt(LabelName), OpenMode.ForRead);
                // Opened for write so the leader point and leader flag can be stored.
                Xrecord labelInfoRec = (Xrecord)xAct.GetObject(thisLabelsDict.GetAt("PARENT"), OpenMode.ForWrite);
                TypedValue[] values = labelInfoRec.Data.AsArray();
                //Must Clone VALUES (TypedValue) from array to modify one value, then assembling back into array to be applied again to another XRecord
                newLabel.ConnFollowIndex = (int)values[9].Value;
                // Auto-rotation comes from slot 7, where CreateLabel stored the AutoRotateType
                // under an Int32 code.
                newLabel.AutoRotation = (AutoRotateType)values[7].Value;
                // Whatever slot 9 held, the connector-follow index ends as 1.
                newLabel.ConnFollowIndex = 1;
                // The constructor taking a plane and a 2D vector turns the plane's (0,1) direction
                // into a 3D vector, so the label follows the label plane's own Y axis.
                newLabel.ConnFollowDirection = new Vector3d(newLabel.LabelPlane, new Vector2d(0, 1));
                bool LabelWithLeader;
                // Same leader test as in SetLabelLocation: only text exactly "0" means no leader.
                if (string.Compare(values[1].Value.ToString(), "0") == 0)
                {
                    LabelWithLeader = false;
                }
                else
                {
                    LabelWithLeader = true;
                }

                // The prompt tells the user what each key does, matching the status handling
                // below. Without a leader, Enter or Escape skip. With one, Enter keeps it and
                // Escape turns it off.
                string LeaderMsg = "Select Leader Position (Press Enter Or Escape To Skip)";
                if (LabelWithLeader)
                    LeaderMsg = "Select New Leader Position (Press Enter To Keep Default Or Escape To Turn Off)";

                TextStyleTable tt = (TextStyleTable)xAct.GetObject(thisDb.TextStyleTableId, OpenMode.ForRead);
                if (tt.Has("sm-text3D"))
                    newLabel.TextStyleId = tt["sm-text3D"];

                Point2d tempPoint = new Point2d(0, 0);

                // The jig starts at the label's TextPoint, so the leader is dragged out from where
                // the label text sits.
                JigLabel newLbl = new JigLabel(newLabel, LeaderMsg, newLabel.TextPoint);

                PromptStatus Status = newLbl.StartJig();

                //Restore Saved UCS
                ActDoc.ActiveEditor.CurrentUserCoordinateSystem = CurrentUCS;

                // OK stores the pick as the leader point in slot 3 and sets the leader flag in
                // slot 1.
                if (Status == PromptStatus.OK)
                {
                
                    tempPoint = newLbl.PickedPt;
                    values[3] = new TypedValue((int)DxfCode.XCoordinate, new Point3d(tempPoint.X, tempPoint.Y, 0));
                    values[1] = new TypedValue((int)(DxfCode.Bool), true);
                    labelInfoRec.Data = new ResultBuffer(values);
                }
                else if (Status == PromptStatus.Cancel) //->USER PRESSED ESCAPE KEY TO SKIP ADDING A LEADER
                {
                    // Escape writes the leader flag off and keeps the stored leader point.
                    values[1] = new TypedValue((int)(DxfCode.Bool), false);
                    labelInfoRec.Data = new ResultBuffer(values);
                }
                // Ends the prompt line in the command window.
                ActDoc.ActiveEditor.WriteMessage(Environment.NewLine);

                // OSMODE is restored, then the entity is flagged for redraw before the commit.
                Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable("OSMODE", CurrentOSMODE);
                Fitting.RecordGraphicsModified(true);
                Fitting.Dispose();
                FitExtDict.Dispose();
                part3dDict.Dispose();
                labelsDict.Dispose();
                viewDirDict.Dispose();
                thisLabelsDict.Dispose();
                labelInfoRec.Dispose();

                xAct.Commit();
            }
        }
        #endregion

        /// <summary>
        /// Adds one label named LabelName to a view dictionary: a new sub-dictionary holding a
        /// PARENT xrecord of 15 slots with the label's defaults. SetAt runs before
        /// AddNewlyCreatedDBObject, so the dictionary and the xrecord are already owned when the
        /// transaction registers them. Calling it again with the same LabelName replaces the
        /// earlier entry. Value1 and Value2 go to slots 12 and 13 and default to empty strings.
        /// </summary>
        internal static void CreateLabel(OpenCloseTransaction trans, DBDictionary ParentDirectionDict, string LabelName, Point2d DefTextLoc, bool DefVisible, bool DefLeader, double DefRotation, AutoRotateType AutoRotate, int ConnectorFollow, string Value1 = "", string Value2 = "", bool UseZeroZeroLeader = false, bool TextMasking = false)
        {
            DBDictionary thisLabelDictionary = new DBDictionary();
            ParentDirectionDict.SetAt(LabelName, thisLabelDictionary);
            // The label dictionary treats its entries as hard references, matching the view and
            // LABEL dictionaries.
            thisLabelDictionary.TreatElementsAsHard = true;
            trans.AddNewlyCreatedDBObject((DBObject)thisLabelDictionary, true);

            // Slots 5, 6, 10 and 11 are not assigned and keep the default TypedValue; the readers
            // in this class use slots 0 to 3, 7 and 9.
            TypedValue[] labelInfo = new TypedValue[15];
            labelInfo[0] = new TypedValue((int)DxfCode.Bool, DefVisible);
            labelInfo[1] = new TypedValue((int)DxfCode.Bool, DefLeader);
            labelInfo[2] = new TypedValue((int)DxfCode.XCoordinate, new Point3d(DefTextLoc.X, DefTextLoc.Y, 0));  //Orientation Pt
            // The leader point starts at the text location only when a default leader is wanted
            // and UseZeroZeroLeader is false; otherwise it is the origin. Every call in this class
            // passes DefLeader false, so here it is always (0,0,0).
            if (DefLeader && !UseZeroZeroLeader)
                labelInfo[3] = new TypedValue((int)DxfCode.XCoordinate, new Point3d(DefTextLoc.X, DefTextLoc.Y, 0)); //Leader Pt
            else
                labelInfo[3] = new TypedValue((int)DxfCode.XCoordinate, new Point3d(0, 0, 0));
            labelInfo[4] = new TypedValue((int)DxfCode.XCoordinate, new Point3d(DefTextLoc.X, DefTextLoc.Y, 0)); // Text Pt
            // Stored under an Int32 code and cast back to AutoRotateType in SetLeaderLocation.
            labelInfo[7] = new TypedValue((int)DxfCode.Int32, AutoRotate); //Placement Rotation
            labelInfo[8] = new TypedValue((int)DxfCode.Real, DefRotation); //Extra Rotation 
            labelInfo[9] = new TypedValue((int)DxfCode.Int32, ConnectorFollow); //Connector Follow
            labelInfo[12] = new TypedValue((int)DxfCode.XTextString, Value1);
            labelInfo[13] = new TypedValue((int)DxfCode.XTextString, Value2);
            labelInfo[14] = new TypedValue((int)DxfCode.Bool, TextMasking);
            // The whole slot array goes into one ResultBuffer that becomes the PARENT record's
            // data.
            ResultBuffer rb = new ResultBuffer(labelInfo);

            Xrecord xRecord = new Xrecord();
            xRecord.Data = rb;

            // PARENT is the fixed key that SetLabelLocation and SetLeaderLocation open under each
            // label.
            thisLabelDictionary.SetAt("PARENT", xRecord);
            trans.AddNewlyCreatedDBObject((DBObject)xRecord, true);

            thisLabelDictionary.Dispose();
            rb.Dispose();
            xRecord.Dispose();
        }
        /// <summary>
        /// Adds a CHILD-prefixed xrecord holding one visibility flag to an existing label's
        /// dictionary; for example, ChildLabelName SYSTEM_NAME gives the key CHILDSYSTEM_NAME.
        /// GetAt throws when ParentLabelName is not yet in the view dictionary, so this must follow
        /// CreateLabel for the same parent.
        /// </summary>
        internal static void CreateLabelChild(OpenCloseTransaction trans, DBDictionary ParentDirectionDict, string ParentLabelName, string ChildLabelName, bool DefVisible)
        {
            DBDictionary parentLabelDictionary = (DBDictionary)trans.GetObject(ParentDirectionDict.GetAt(ParentLabelName), OpenMode.ForWrite);

            ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.Bool, DefVisible));

            Xrecord xRecord = new Xrecord();
            xRecord.Data = rb;

            // Setting the same child name twice replaces the earlier record.
            parentLabelDictionary.SetAt("CHILD" + ChildLabelName, xRecord);
            trans.AddNewlyCreatedDBObject((DBObject)xRecord, true);

            parentLabelDictionary.Dispose();
            rb.Dispose();
            xRecord.Dispose();
        }

        /// <summary>
        /// Rebuilds the pad's six view dictionaries. Each view gets an EQUIPMENTPAD_TAG label
        /// (system name shown, top and bottom elevation hidden) and a NUMBER label at (0,0), both
        /// stored hidden and without a leader. Then EQUIPMENTPAD_TAG is queued for interactive
        /// placement with a leader step allowed.
        /// </summary>
        public static void CreateLabels_EquipmentPad(EquipmentPad pad)
        {
            using (OpenCloseTransaction trans = ActDoc.TransMan.StartOpenCloseTransaction())
            {
                Entity entity = (Entity)trans.GetObject(pad.ObjId, OpenMode.ForRead);
                DBDictionary entityExtDict = (DBDictionary)trans.GetObject(entity.ExtensionDictionary, OpenMode.ForRead);
                DBDictionary part3dDict = (DBDictionary)trans.GetObject(entityExtDict.GetAt("Part3d"), OpenMode.ForRead);
                DBDictionary labelDict = (DBDictionary)trans.GetObject(part3dDict.GetAt("LABEL"), OpenMode.ForRead);

                // Wipes the existing view entries under LABEL and creates TOP to BACK, so the loop
                // below runs once for each view.
                CreateDirectionDictionaries(trans, labelDict);

                // Every view dictionary receives the same label set.
                DbDictionaryEnumerator iter = labelDict.GetEnumerator();
                while (iter.MoveNext())
                {
                    DBDictionary dicDirection = (DBDictionary)trans.GetObject(iter.Value, OpenMode.ForRead);
                    // The tag's default text location is (1,0) in label-plane units, and its
                    // rotation follows the view.
                    CreateLabel(trans, dicDirection, "EQUIPMENTPAD_TAG", new Point2d(1, 0), false, false, 0, AutoRotateType.FollowView, 1);
                    CreateLabelChild(trans, dicDirection, "EQUIPMENTPAD_TAG", "SYSTEM_NAME", true);
                    CreateLabelChild(trans, dicDirection, "EQUIPMENTPAD_TAG", "TOP_ELEVATION", false);
                    CreateLabelChild(trans, dicDirection, "EQUIPMENTPAD_TAG", "BOTTOM_ELEVATION", false);
                    // NUMBER sits at the origin of the label plane with the same hidden, no-leader
                    // defaults.
                    CreateLabel(trans, dicDirection, "NUMBER", new Point2d(0, 0), false, false, 0, AutoRotateType.FollowView, 1);
                    dicDirection.Dispose();
                }

                entityExtDict.Dispose();
                part3dDict.Dispose();
                labelDict.Dispose();
                iter.Dispose();
                
                trans.Commit();
            }
            // Add throws if EQUIPMENTPAD_TAG is still queued from an earlier call, so the queue
            // must be cleared before this runs.
            LabelSelection.Add("EQUIPMENTPAD_TAG", true);
        }

        /// <summary>
        /// Same rebuild as the equipment pad, with an OPENING_TAG label whose system name and
        /// length children start visible while the elevations and opening type start hidden, plus a
        /// NUMBER label. OPENING_TAG is then queued with a leader step allowed.
        /// </summary>
        public static void CreateLabels_Hole_Opening(HoleOpening hole)
        {
            using (OpenCloseTransaction trans = ActDoc.TransMan.StartOpenCloseTransaction())
            {
                Entity entity = (Entity)trans.GetObject(hole.ObjId, OpenMode.ForRead);
                DBDictionary entityExtDict = (DBDictionary)trans.GetObject(entity.ExtensionDictionary, OpenMode.ForRead);
                DBDictionary part3dDict = (DBDictionary)trans.GetObject(entityExtDict.GetAt("Part3d"), OpenMode.ForRead);
                DBDictionary labelDict = (DBDictionary)trans.GetObject(part3dDict.GetAt("LABEL"), OpenMode.ForRead);

                CreateDirectionDictionaries(trans, labelDict);

                DbDictionaryEnumerator iter = labelDict.GetEnumerator();
                while (iter.MoveNext())
                {
                    DBDictionary dicDirection = (DBDictionary)trans.GetObject(iter.Value, OpenMode.ForRead);                    

                    CreateLabel(trans, dicDirection, "OPENING_TAG", new Point2d(1, 0), false, false, 0, AutoRotateType.FollowView, 1);
                    CreateLabelChild(trans, dicDirection, "OPENING_TAG", "SYSTEM_NAME", true);
                    CreateLabelChild(trans, dicDirection, "OPENING_TAG", "LENGTH", true);
                    // IsChildeVisible is false, so bottom and center elevation are written hidden
                    // like top elevation and opening type.
                    bool IsChildeVisible = false;
                    CreateLabelChild(trans, dicDirection, "OPENING_TAG", "TOP_ELEVATION", false);
                    CreateLabelChild(trans, dicDirection, "OPENING_TAG", "BOTTOM_ELEVATION", IsChildeVisible);
                    CreateLabelChild(trans, dicDirection, "OPENING_TAG", "CENTER_ELEVATION", IsChildeVisible);
                    CreateLabelChild(trans, dicDirection, "OPENING_TAG", "OPENING_TYPE", false);
                    CreateLabel(trans, dicDirection, "NUMBER", new Point2d(0, 0), false, false, 0, AutoRotateType.FollowView, 1);                    
                    dicDirection.Dispose();
                }

                entityExtDict.Dispose();
                part3dDict.Dispose();
                labelDict.Dispose();
                iter.Dispose();

                trans.Commit();
            }
            // As for the pad, Add throws if OPENING_TAG is already queued.
            LabelSelection.Add("OPENING_TAG", true);
        }

        /// <summary>
        /// Builds JOIST_TAG (top and bottom elevation hidden) and NUMBER in each of the six views,
        /// then queues JOIST_TAG. CreateLabels does not run placement for it, so the entry waits
        /// for a later SetLabelsAndLeaders.
        /// </summary>
        public static void CreateLabels_Joist(Part3d part)
        {
            using (OpenCloseTransaction trans = ActDoc.TransMan.StartOpenCloseTransaction())
            {
                Entity entity = (Entity)trans.GetObject(part.ObjId, OpenMode.ForRead);
                DBDictionary entityExtDict = (DBDictionary)trans.GetObject(entity.ExtensionDictionary, OpenMode.ForRead);
                DBDictionary part3dDict = (DBDictionary)trans.GetObject(entityExtDict.GetAt("Part3d"), OpenMode.ForRead);
                DBDictionary labelDict = (DBDictionary)trans.GetObject(part3dDict.GetAt("LABEL"), OpenMode.ForRead);

                CreateDirectionDictionaries(trans, labelDict);

                DbDictionaryEnumerator iter = labelDict.GetEnumerator();
                while (iter.MoveNext())
                {
                    DBDictionary dicDirection = (DBDictionary)trans.GetObject(iter.Value, OpenMode.ForRead);
                    // The tag's rotation follows the connector length in TOP, BOTTOM, LEFT and
                    // RIGHT, and follows the view in FRONT and BACK, the keys compared against
                    // iter.Key.
                    AutoRotateType autoRotateType = AutoRotateType.ConnectorLength;
                    if (iter.Key == "FRONT" || iter.Key == "BACK")
                        autoRotateType = AutoRotateType.FollowView;

                    CreateLabel(trans, dicDirection, "JOIST_TAG", new Point2d(1, 0), false, false, 0, autoRotateType, 1);
                    CreateLabelChild(trans, dicDirection, "JOIST_TAG", "BOTTOM_ELEVATION", false);
                    CreateLabelChild(trans, dicDirection, "JOIST_TAG", "TOP_ELEVATION", false);
                    CreateLabel(trans, dicDirection, "NUMBER", new Point2d(0, 0), false, false, 0, AutoRotateType.FollowView, 1);
                    dicDirection.Dispose();
                }

                entityExtDict.Dispose();
                part3dDict.Dispose();
                labelDict.Dispose();
                iter.Dispose();

                trans.Commit();
            }
            LabelSelection.Add("JOIST_TAG", true);
        }
        /// <summary>
        /// Same as the joist builder but with IBEAM_TAG and an extra hidden IBEAM_WEIGHT child; the
        /// rotation rule by view is identical.
        /// </summary>
        public static void CreateLabels_Beam(Part3d part)
        {
            using (OpenCloseTransaction trans = ActDoc.TransMan.StartOpenCloseTransaction())
            {
                Entity entity = (Entity)trans.GetObject(part.ObjId, OpenMode.ForRead);
                DBDictionary entityExtDict = (DBDictionary)trans.GetObject(entity.ExtensionDictionary, OpenMode.ForRead);
                DBDictionary part3dDict = (DBDictionary)trans.GetObject(entityExtDict.GetAt("Part3d"), OpenMode.ForRead);
                DBDictionary labelDict = (DBDictionary)trans.GetObject(part3dDict.GetAt("LABEL"), OpenMode.ForRead);

                CreateDirectionDictionaries(trans, labelDict);

                DbDictionaryEnumerator iter = labelDict.GetEnumerator();
                while (iter.MoveNext())
                {
                    DBDictionary dicDirection = (DBDictionary)trans.GetObject(iter.Value, OpenMode.ForRead);
                    AutoRotateType autoRotateType = AutoRotateType.ConnectorLength;
                    if (iter.Key == "FRONT" || iter.Key == "BACK")
                        autoRotateType = AutoRotateType.FollowView;

                    CreateLabel(trans, dicDirection, "IBEAM_TAG", new Point2d(1, 0), false, false, 0, autoRotateType, 1);
                    CreateLabelChild(trans, dicDirection, "IBEAM_TAG", "IBEAM_WEIGHT", false);
                    CreateLabelChild(trans, dicDirection, "IBEAM_TAG", "BOTTOM_ELEVATION", false);
                    CreateLabelChild(trans, dicDirection, "IBEAM_TAG", "TOP_ELEVATION", false);                    
                    CreateLabel(trans, dicDirection, "NUMBER", new Point2d(0, 0), false, false, 0, AutoRotateType.FollowView, 1);
                    dicDirection.Dispose();
                }


                entityExtDict.Dispose();
                part3dDict.Dispose();
                labelDict.Dispose();
                iter.Dispose();

                trans.Commit();
            }
            // Queued only; CreateLabels does not place it right away.
            LabelSelection.Add("IBEAM_TAG", true);
        }

        /// <summary>
        /// Hangers get only a NUMBER label in each view and nothing is queued, so CreateLabels runs
        /// no interactive placement for them.
        /// </summary>
        public static void CreateLabels_Hanger(Part3d part)
        {
            using (OpenCloseTransaction trans = ActDoc.TransMan.StartOpenCloseTransaction())
            {
                Entity entity = (Entity)trans.GetObject(part.ObjId, OpenMode.ForRead);
                DBDictionary entityExtDict = (DBDictionary)trans.GetObject(entity.ExtensionDictionary, OpenMode.ForRead);
                DBDictionary part3dDict = (DBDictionary)trans.GetObject(entityExtDict.GetAt("Part3d"), OpenMode.ForRead);
                DBDictionary labelDict = (DBDictionary)trans.GetObject(part3dDict.GetAt("LABEL"), OpenMode.ForRead);

                double NumberOffset = 0;
                // NumberOffset becomes the Y of the default text location: (0, 50) in metric
                // drawings, (0, 0) otherwise.
                if (Units.IsDrawingMetric) NumberOffset = 50;  //For metric drawings offset the number by 50

                CreateDirectionDictionaries(trans, labelDict);

                DbDictionaryEnumerator iter = labelDict.GetEnumerator();
                while (iter.MoveNext())
                {
                    DBDictionary dicDirection = (DBDictionary)trans.GetObject(iter.Value, OpenMode.ForRead);
                    CreateLabel(trans, dicDirection, "NUMBER", new Point2d(0, NumberOffset), false, false, 0, AutoRotateType.FollowView, 1);
                    dicDirection.Dispose();
                }

                entityExtDict.Dispose();
                part3dDict.Dispose();
                labelDict.Dispose();
                iter.Dispose();

                trans.Commit();
            }
        }

        /// <summary>
        /// Fallback for any unlisted part name: a generic TAG label with hidden top and bottom
        /// elevation children, plus NUMBER, in each view, and TAG queued without immediate
        /// placement.
        /// </summary>
        public static void CreateLabels_Default(Part3d part)
        {
            using (OpenCloseTransaction trans = ActDoc.TransMan.StartOpenCloseTransaction())
            {
                Entity entity = (Entity)trans.GetObject(part.ObjId, OpenMode.ForRead);
                DBDictionary entityExtDict = (DBDictionary)trans.GetObject(entity.ExtensionDictionary, OpenMode.ForRead);
                DBDictionary part3dDict = (DBDictionary)trans.GetObject(entityExtDict.GetAt("Part3d"), OpenMode.ForRead);
                DBDictionary labelDict = (DBDictionary)trans.GetObject(part3dDict.GetAt("LABEL"), OpenMode.ForRead);

                CreateDirectionDictionaries(trans, labelDict);

                DbDictionaryEnumerator iter = labelDict.GetEnumerator();
                while (iter.MoveNext())
                {
                    DBDictionary dicDirection = (DBDictionary)trans.GetObject(iter.Value, OpenMode.ForRead);

                    CreateLabel(trans, dicDirection, "TAG", new Point2d(1, 0), false, false, 0, AutoRotateType.FollowView, 1);
                    CreateLabelChild(trans, dicDirection, "TAG", "BOTTOM_ELEVATION", false);
                    CreateLabelChild(trans, dicDirection, "TAG", "TOP_ELEVATION", false);
                    CreateLabel(trans, dicDirection, "NUMBER", new Point2d(0, 0), false, false, 0, AutoRotateType.FollowView, 1);
                    dicDirection.Dispose();
                }

                entityExtDict.Dispose();
                part3dDict.Dispose();
                labelDict.Dispose();
                iter.Dispose();

                trans.Commit();
            }
            LabelSelection.Add("TAG", true);
        }

        /// <summary>
        /// Replaces the contents of a part's LABEL dictionary with six empty view dictionaries,
        /// TOP, BOTTOM, LEFT, RIGHT, FRONT and BACK, each holding an OVERRIDES record. These keys
        /// are the view names used to look up labels during placement, so all six must exist for a
        /// PARENT record to be found in any view. Existing label data for the part is lost.
        /// </summary>
        public static void CreateDirectionDictionaries(Autodesk.AutoCAD.DatabaseServices.Transaction trans, DBDictionary DTLabelDict)
        {
            // The dictionary may arrive read-only and is upgraded so entries can be removed and
            // added.
            if (!DTLabelDict.IsWriteEnabled)
                DTLabelDict.UpgradeOpen();

            DbDictionaryEnumerator iter = DTLabelDict.GetEnumerator();
            while (iter.MoveNext() )
            {
                try
                {
                    // Each old entry is removed by key; any exception from a removal is swallowed
                    // and the loop moves on.
                    DTLabelDict.Remove(DTLabelDict.GetAt(iter.Key));
                }
                catch
                {
                }
            }
            iter.Dispose();
            // New entries are treated as hard references, like the label dictionaries below them.
            DTLabelDict.TreatElementsAsHard = true;

            DBDictionary TopDictionary = new DBDictionary();
            // The view dictionary is attached with SetAt before the transaction is told about it,
            // the same ownership order used throughout this class.
            DTLabelDict.SetAt("TOP", TopDictionary);
            TopDictionary.TreatElementsAsHard = true;
            trans.AddNewlyCreatedDBObject((DBObject)TopDictionary, true);
            //Global Overrides Dictionary Record
            CreateOverridesRecord(trans, TopDictionary);
            TopDictionary.Dispose();


            DBDictionary BottomDictionary = new DBDictionary();
            DTLabelDict.SetAt("BOTTOM", BottomDictionary);
            BottomDictionary.TreatElementsAsHard = true;
            trans.AddNewlyCreatedDBObject((DBObject)BottomDictionary, true);
            CreateOverridesRecord(trans, BottomDictionary);
            BottomDictionary.Dispose();


            DBDictionary LeftDictionary = new DBDictionary();
            DTLabelDict.SetAt("LEFT", LeftDictionary);
            LeftDictionary.TreatElementsAsHard = true;
            trans.AddNewlyCreatedDBObject((DBObject)LeftDictionary, true);
            CreateOverridesRecord(trans, LeftDictionary);
            LeftDictionary.Dispose();


            DBDictionary RightDictionary = new DBDictionary();
            DTLabelDict.SetAt("RIGHT", RightDictionary);
            RightDictionary.TreatElementsAsHard = true;
            trans.AddNewlyCreatedDBObject((DBObject)RightDictionary, true);
            CreateOverridesRecord(trans, RightDictionary);
            RightDictionary.Dispose();


            DBDictionary FrontDictionary = new DBDictionary();
            DTLabelDict.SetAt("FRONT", FrontDictionary);
            FrontDictionary.TreatElementsAsHard = true;
            trans.AddNewlyCreatedDBObject((DBObject)FrontDictionary, true);
            CreateOverridesRecord(trans, FrontDictionary);
            FrontDictionary.Dispose();


            DBDictionary BackDictionary = new DBDictionary();
            DTLabelDict.SetAt("BACK", BackDictionary);
            BackDictionary.TreatElementsAsHard = true;
            trans.AddNewlyCreatedDBObject((DBObject)BackDictionary, true);
            CreateOverridesRecord(trans, BackDictionary);
            BackDictionary.Dispose();
        }

        /// <summary>
        /// Adds an OVERRIDES xrecord holding one true flag to a view dictionary, which must be open
        /// for write. Runs once for each view when the view dictionaries are rebuilt.
        /// </summary>
        private static void CreateOverridesRecord(Autodesk.AutoCAD.DatabaseServices.Transaction trans, DBDictionary DirectionDictionary)
        {
            ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.Bool, true));

            Xrecord xRecord = new Xrecord();
            xRecord.Data = rb;

            // Setting OVERRIDES again on the same dictionary replaces the previous record.
            DirectionDictionary.SetAt("OVERRIDES", xRecord);
            trans.AddNewlyCreatedDBObject((DBObject)xRecord, true);

            rb.Dispose();
            xRecord.Dispose();
        }
        /// <summary>
        /// Makes the named xrecord in ParentDictionary hold exactly one hard pointer to XrecValue,
        /// creating the record if needed. Returns true only when the record had to be created. On
        /// that path SetAt is called, so ParentDictionary must be open for write. An existing
        /// record's previous data is replaced, not appended.
        /// </summary>
        public static bool SetJobfileXRecPointer(Autodesk.AutoCAD.DatabaseServices.Transaction trans, DBDictionary ParentDictionary, string XrecordName, ObjectId XrecValue)
        {
            bool isNewRecord = false;
            Xrecord xrec;
            try
            {
                // The indexer throws for a missing name, and that exception is what selects the
                // create path below.
                xrec = (Xrecord)trans.GetObject(ParentDictionary[XrecordName], OpenMode.ForWrite);
            }
            catch
            {
                isNewRecord = true;
                xrec = new Xrecord();
                ParentDictionary.SetAt(XrecordName, xrec);
                trans.AddNewlyCreatedDBObject((DBObject)xrec, true);
            }
            // A HardPointerId entry keeps a hard reference from the record to the target object.
            xrec.Data = new ResultBuffer(new TypedValue((int)(DxfCode.HardPointerId), XrecValue));
            if (xrec != (object)null)
            {
                xrec.Dispose();
            }
            return isNewRecord;
        }
    }
}

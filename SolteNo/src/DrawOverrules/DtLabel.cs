/*
 * Builds and draws the labels of one drawing object for the current view direction. Draw picks the
 * object's label set for the view and checks the text layer, the object status and the user
 * settings. It then clones each stored SyncLabel, fills in its plane, scale, layer and leader
 * data, and runs the matching Setup method before calling one of the label's own Draw methods. The
 * Setup methods set text, layers, container shape and leader end for one kind of label;
 * SetupConnectionLabel also formats connection sizes in the current unit conversion and tells Draw
 * which connection drawing to use. Settings come from UserData and layer state from
 * LayerUtilities, and both are refreshed near the start of Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using SolteNo.CoreClasses;
using SolteNo.SyroDexClasses;
using SolteNo.Enumerations;
using SolteNo.Labels;
using SolteNo.Layers;
using SolteNo.Utilities;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace SolteNo.DrawOverrules
{
    /// <summary>
    /// Has only static members. Draw is the entry point, and each Setup method takes the working
    /// clone after Draw has already given it a label plane, scale factor and layer.
    /// </summary>
    public class DtLabel
    {
        private static bool WriteDebug = false;

        /// <summary>
        /// Makes SyncLabel objects with geometry. Vector2d typeface are relative to the label plane
        /// which should map (1,0) to the default label Right or (-1,0) label Left,
        /// and (0,1) to the default label Up or (0,-1) if label Down (Vector convertable in CoreClasses.DispRep.SetupLabelPoints)
        /// And then calls each label's DrawLeader, DrawConnRectTextLeader, or DrawConnRoundTextLeader
        /// </summary>
        /// <param name="dtObj">Parent DrawTech object</param>
        /// <param name="ent">Base AcadEntity</param>
        /// <param name="vd">ViewportDraw object to pass to draw (it has useful parameters like dev mode)</param>
        /// <param name="BurnLabel">Doing a DXF Out (burning) or regular display (this overallows visibility overrides)</param>
        /// <param name="currentViewDirection">view direction for orienting labels and auto label plane selection</param>
        /// <param name="burningTransaction">Transaction for subentities</param>
        /// <param name="burningBtr">Default space as transient graphics are in 3d, we need the basic main space paper space</param>
        public static List<SyncLabel> Draw(DtObject dtObj, Entity ent, ViewportDraw vd, bool BurnLabel, Vector3d currentViewDirection, OpenCloseTransaction burningTransaction, BlockTableRecord burningBtr, AnnotationScale annoScale)
        {

            // A null object or a hidden label set returns null rather than an empty list, so
            // callers must handle both.
            if (dtObj == null) return null;
            if (!dtObj.Label_Visible) return null; //if label is off for dtObject (like conical)

            // During shaded regens the object's base type is refreshed before any label set is
            // chosen.
            if (vd != null && vd.RegenType == RegenType.ShadedDisplay)
            {
                LabelUtilities.SetObjectBaseType(dtObj); //okay to try and update when just moving around, just updates if there is a conical change
            }

            // The view name selects one of six stored label dictionaries. Any other string leaves
            // the dictionary null, and Draw returns null.
            string ViewString = LabelUtilities.DetermineView(currentViewDirection, dtObj);
            Dictionary<string, SyncLabel> workingLabelDict = null;

            switch (ViewString)
            {
                case "TOP":
                    workingLabelDict = dtObj.Labels_Top;
                    break;
                case "BOTTOM":
                    workingLabelDict = dtObj.Labels_Bottom;
                    break;
                case "LEFT":
                    workingLabelDict = dtObj.Labels_Left;
                    break;
                case "RIGHT":
                    workingLabelDict = dtObj.Labels_Right;
                    break;
                case "FRONT":
                    workingLabelDict = dtObj.Labels_Front;
                    break;
                case "BACK":
                    workingLabelDict = dtObj.Labels_Back;
                    break;
            }

            if (workingLabelDict == null) return null;

            //master overall labels on or off first
            if (workingLabelDict.ContainsKey("OVERRIDES") && !workingLabelDict["OVERRIDES"].TextOn) return null;

            //check for frozen/off/hidden layers and conns (we already do labels but we don't know annoscale until draw() is called)
            bool baseLabelsVisible = true;

            // The flag defaults to true, so the first draw always tries a refresh. It is cleared
            // only when RefreshCurrentDocUserData returns true, so a failed refresh is tried again
            // on the next draw.
            if (UserData.GetBoolean("UserDataRequiresUpdate", true) && UserData.RefreshCurrentDocUserData())
            {
                UserData.SetBoolean("UserDataRequiresUpdate", false);
            }

            // Rebuilds the cached layer list when it is flagged or empty, before the text layer
            // lookup below relies on it.
            if (LayerUtilities.UpdateLayerListFlag || LayerUtilities.LayerList.Count <= 0)
            {
                LayerUtilities.UpdateLayerList();
            }

            // This layer id becomes every label's default TextLayerId. The Elevation and Number
            // setups later replace it with their own layers.
            ObjectId labelParentDrawTechLayerId = LayerUtilities.GetTextLayerIDFromObject(dtObj, ent);

            // When no TextStyleID setting is stored, every label gets ObjectId.Null as its style.
            ObjectId textStyleId = UserData.GetObjectId("TextStyleID", ObjectId.Null);
            // The layer is opened only when the id points to a live object; otherwise
            // baseLabelsVisible stays true.
            if (!labelParentDrawTechLayerId.IsNull && labelParentDrawTechLayerId.IsValid && !labelParentDrawTechLayerId.IsErased &&
                !labelParentDrawTechLayerId.IsEffectivelyErased)
            {
                // A separate open/close transaction is used only to read the layer flags. It is
                // committed after the read, and any exception aborts it and leaves
                // baseLabelsVisible true.
                using (var tempTransLabels = ent.Database.TransactionManager.StartOpenCloseTransaction())
                {
                    try
                    {
                        using (var tempWorkingLayer = tempTransLabels.GetObject(labelParentDrawTechLayerId, OpenMode.ForRead) as LayerTableRecord)
                        {
                            if (tempWorkingLayer != null)
                            {
                                // A layer that is off, frozen or hidden hides every label except
                                // NUMBER, which the loop below still lets through.
                                if (tempWorkingLayer.IsOff || tempWorkingLayer.IsFrozen || tempWorkingLayer.IsHidden)
                                {
                                    baseLabelsVisible = false;
                                }
                            }
                        }

                        tempTransLabels.Commit();
                    }
                    catch
                    {
                        tempTransLabels.Abort();
                    }
                }
            }


            // Status sets the Voided flag passed to each label. The seven listed values, compared
            // in upper case, keep it false; any other value sets it; a missing Status key leaves
            // it false.
            bool voided = false;

            //got base data, now get label specific data and labeling
            if (dtObj.Props.ContainsKey("Status"))
            {
                switch (dtObj.Props["Status"].ToUpper())
                {
                    case "UNDEFINED":
                    case "DESIGNED":
                    case "REVIEWED":
                    case "READYFOREXPORT":
                    case "PRECOORDINATED":
                    case "COORDINATING":
                    case "COORDINATED":
                        voided = false;
                        break;
                    default:
                        voided = true;
                        break;
                }
            }

            // Collects the working clones for the caller. Labels that leave the loop through
            // continue are drawn or skipped but not added. These are the skipped labels and the
            // ARROW, ELEVATION and NUMBER kinds.
            List<SyncLabel> lastSetOfSyncLabels = new List<SyncLabel>();

            //first pass, separate relations ("controlled objects") from masters, init all master labels
            foreach (SyncLabel tempLabel in workingLabelDict.Values)
            {
                // Every change below is made on the Clone result, not on the entry held in the
                // object's label dictionary. OVERRIDES and labels with text turned off are dropped
                // before any setup.
                SyncLabel thisLabel = (SyncLabel)tempLabel.Clone();
                if (thisLabel.LabelName == "OVERRIDES") continue;
                if (thisLabel.TextOn == false) continue;
                // An exception anywhere in setup or drawing is caught below, and the clone is then
                // still added to the list.
                try
                {
                    //override by base level or text layer
                    if (!baseLabelsVisible && thisLabel.LabelName != "NUMBER")
                        continue;

                    // Common per-draw values are copied onto each clone before the kind-specific
                    // setup reads them: database, layer, style, view name, object type, void state
                    // and masking scale.
                    thisLabel.ParentFittingDb = AcUtilities.WorkingDB;
                    thisLabel.TextLayerId = labelParentDrawTechLayerId;
                    thisLabel.TextStyleId = textStyleId;
                    thisLabel.ViewDirection = ViewString;
                    thisLabel.ParentFittingType = dtObj.ObjectType;
                    // The rounded reciprocal of the annotation scale is divided by 48. A scale of
                    // 1/48 gives 48/48 = 1, 1/96 gives 2, and 1/100 gives 100/48, about 2.083.
                    // Text heights in the Setup methods are multiplied by this factor.
                    thisLabel.AnnoScaleFactor = (Math.Round(1 / annoScale.Scale)) / 48;
                    thisLabel.AnnoScale = annoScale;
                    thisLabel.Voided = voided;
                    thisLabel.ObjLayerNameUsedForVoids = ent.Layer;
                    thisLabel.TextMaskScale = UserData.GetDouble("PipeTextMaskingScale", 1.25);
                    // A null plane means no label plane exists for this view. The label is then
                    // skipped and not added.
                    thisLabel.LabelPlane = LabelUtilities.GetLabelPlane(dtObj, ViewString, currentViewDirection);
                    if (thisLabel.LabelPlane == null) continue;

                    //debug a off mgds
                    if (thisLabel.TextPoint.X > 1000000 ||
                        thisLabel.TextPoint.Y > 1000000 ||
                        thisLabel.TextPoint.X < -1000000 ||
                        thisLabel.TextPoint.Y < -1000000 ||
                        thisLabel.LeaderPoint.X > 1000000 ||
                        thisLabel.LeaderPoint.Y > 1000000 ||
                        thisLabel.LeaderPoint.X < -1000000 ||
                        thisLabel.LeaderPoint.Y < -1000000)
                    {
                        // A text or leader point beyond plus or minus 1,000,000 on either axis
                        // makes the loop skip the label entirely.
                        continue;
                    }

                    // A text point within 3 drawing units of its leader point turns the leader
                    // off. For example, points (0,0) and (2,2) are 2.83 apart, so no leader is
                    // drawn.
                    if (thisLabel.TextPoint.GetDistanceTo(thisLabel.LeaderPoint) < 3)
                        thisLabel.LeaderOn = false;

                    // Index 0, and any index with no matching connection, falls to the else
                    // branch. For a valid index the connection direction is projected onto the
                    // label plane along its normal, which gives the in-plane direction the label
                    // follows.
                    if (dtObj.Connections.ContainsKey(thisLabel.ConnFollowIndex) && thisLabel.ConnFollowIndex != 0)
                    {
                        thisLabel.ConnFollowDirection = dtObj.Connections[thisLabel.ConnFollowIndex].Direction.ProjectTo(thisLabel.LabelPlane.Normal, thisLabel.LabelPlane.Normal);
                        if (thisLabel.ConnFollowIndex == 1) //positive is down, positive is up for MEP, map to label plane
                        {
                            thisLabel.ConnFollowDirection = thisLabel.ConnFollowDirection.Negate();
                        }
                    }
                    else
                    {
                        // The fallback forces the index to 1 and uses the plane's own (0,1) axis
                        // as the follow direction. A CONN label on an object with no connection 1
                        // is therefore rejected later by SetupConnectionLabel.
                        thisLabel.ConnFollowIndex = 1;
                        thisLabel.ConnFollowDirection = new Vector3d(thisLabel.LabelPlane, new Vector2d(0, 1));
                    }

                    // Each kind pairs a Setup call, which fills text, layers and shapes, with the
                    // drawing call that consumes them, so the Setup must run first. The first
                    // three cases use continue and the rest use break, which decides whether the
                    // clone reaches the returned list.
                    switch (thisLabel.LabelName)
                    {
                        case "ARROW":
                            SetupArrowLabel(dtObj, ent, thisLabel);
                            thisLabel.DrawOffsetArrow(vd, BurnLabel, burningTransaction, burningBtr);
                            continue;
                        case "ELEVATION":
                            SetupElevationLabel(dtObj, ent, thisLabel);
                            // The elevation prefixes come from user settings, with T and B as
                            // defaults. With DUALELEV off, the setup filled only one of TextValue
                            // or AlternateTextValue.
                            thisLabel.DrawDualElevation(vd, UserData.GetString("ElevTopPrefix", "T"), UserData.GetString("ElevBottomPrefix", "B"), BurnLabel, burningTransaction, burningBtr);
                            continue;

                        case "NUMBER":
                            SetupNumberLabel(dtObj, ent, thisLabel);
                            thisLabel.DrawBaseLabelLeader(vd, BurnLabel, burningTransaction, burningBtr);
                            continue;

                        case "TAG":
                            // Starts as true; SetupTagLabel changes it only for the fire damper
                            // types that DrawFDLabel handles.
                            bool fdNumVisible = true;
                            SetupTagLabel(dtObj, ent, thisLabel, ref fdNumVisible);
                            //if fire damper, fire damper rect label, fire super damper, fire damper
                            switch (dtObj.ObjectType)
                            {
                                // These same six types get a hex piece-number container in
                                // SetupTagLabel, and only they use the fire damper drawing.
                                case ObjectType.FD:
                                case ObjectType.FSD:
                                case ObjectType.SD:
                                case ObjectType.SecurityBarrier:
                                case ObjectType.MFD:
                                case ObjectType.CFD:
                                    thisLabel.DrawFDLabel(vd, fdNumVisible, BurnLabel, burningTransaction, burningBtr);
                                    break;
                                default:
                                    thisLabel.DrawBaseLabelLeader(vd, BurnLabel, burningTransaction, burningBtr);
                                    break;
                            }
                            break;

                        case "LAYOUT_TAG":
                            SetupLayoutTagLabel(dtObj, ent, thisLabel);
                            thisLabel.DrawBaseLabelLeader(vd, BurnLabel, burningTransaction, burningBtr);
                            break;
                        case "OPENING":
                            SetupOpeningLabel(dtObj, ent, thisLabel);
                            thisLabel.DrawBaseLabelLeader(vd, BurnLabel, burningTransaction, burningBtr);
                            break;
                        case "CANVAS":
                            SetupCanvasLabel(dtObj, ent, thisLabel);
                            thisLabel.DrawBaseLabelLeader(vd, BurnLabel, burningTransaction, burningBtr);
                            break;

                        case "CABLE":
                            // Uses connection 1's diameter, or its width when the diameter is NaN.
                            // An object with no connection 1 throws here, and the outer catch
                            // still adds the clone.
                            double cableWidth = double.IsNaN(dtObj.Connections[1].Diameter) ? dtObj.Connections[1].Width : dtObj.Connections[1].Diameter;
                            // The leader start is offset sideways from Location by half the cable
                            // width plus Dims.Length4, with Direction turned by -90 degrees about
                            // Normal. For example, width 2 and Length4 3 place it 4 units away.
                            Point3d leaderStart = dtObj.Location + dtObj.Direction.RotateBy(Math.PI / -2, dtObj.Normal) * (cableWidth / 2 + dtObj.Dims.Length4);
                            // With no stored end point the leader end equals its start.
                            Point3d leaderEnd = leaderStart;

                            // Option1 set to true moves the start to the opposite side, at +90
                            // degrees, keeping the same distance.
                            if (dtObj.Dims.Option1.HasValue && dtObj.Dims.Option1.Value)
                            {
                                leaderStart = dtObj.Location + dtObj.Direction.RotateBy(Math.PI / 2, dtObj.Normal) * (cableWidth / 2 + dtObj.Dims.Length4);
                            }

                            // The end point is read from the first value of the CONTPT Xrecord
                            // inside the entity's DTDSDATA extension dictionary. Each step checks
                            // that the id exists and is valid, and any exception leaves leaderEnd
                            // unchanged.
                            using (OpenCloseTransaction transparentTrans = ent.Database.TransactionManager.StartOpenCloseTransaction())
                            {
                                DBDictionary extDict = null;
                                DBDictionary dtDict = null;
                                Xrecord data = null;
                                try
                                {
                                    if (!ent.ExtensionDictionary.IsNull)
                                    {
                                        if (ent.ExtensionDictionary.IsValid)
                                        {
                                            extDict = (DBDictionary)transparentTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);

                                            if (extDict.Contains("DTDSDATA"))
                                            {
                                                if (!extDict.GetAt("DTDSDATA").IsNull)
                                                {
                                                    if (extDict.GetAt("DTDSDATA").IsValid)
                                                    {
                                                        dtDict = (DBDictionary)transparentTrans.GetObject(extDict.GetAt("DTDSDATA"), OpenMode.ForRead);
                                                        if (dtDict.Contains("CONTPT"))
                                                        {
                                                            data = (Xrecord)transparentTrans.GetObject(dtDict.GetAt("CONTPT"), OpenMode.ForRead);
                                                            // The first typed value of the Xrecord must hold a
                                                            // Point3d; otherwise the cast throws and the empty
                                                            // catch absorbs it.
                                                            leaderEnd = (Point3d)data.Data.AsArray()[0].Value;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                catch
                                { }
                                // The opened objects are disposed before the read-only transaction
                                // is committed.
                                if (extDict != null) extDict.Dispose();
                                if (dtDict != null) dtDict.Dispose();
                                if (data != null) data.Dispose();
                                transparentTrans.Commit();
                            }

                            thisLabel.DrawROVDCable(vd, leaderStart, leaderEnd, BurnLabel, burningTransaction, burningBtr);
                            break;
                        default:
                            // Names starting with CONN are connection size labels. Every other
                            // name not listed above is treated as a base property label.
                            if (!thisLabel.LabelName.StartsWith("CONN"))
                            {
                                SetupBaseLabel(dtObj, ent, thisLabel, workingLabelDict);
                                thisLabel.DrawBaseLabelLeader(vd, BurnLabel, burningTransaction, burningBtr);
                            }
                            else
                            {
                                // SetupConnectionLabel fills this with the visible connection size
                                // that the rectangular and round drawings receive. The split
                                // drawing does not take it.
                                double visConnWidth = 0;
                                switch (SetupConnectionLabel(dtObj, ent, thisLabel, currentViewDirection, ViewString, ref visConnWidth))
                                {
                                    case ConnectionLabelToShow.WidthDepthConnection:
                                        thisLabel.DrawConnRectTextLeader(vd, visConnWidth, BurnLabel, burningTransaction, burningBtr);
                                        break;
                                    case ConnectionLabelToShow.WidthDepthSplitConnection:
                                        thisLabel.DrawConnSplitTextLeader(vd, BurnLabel, burningTransaction, burningBtr);
                                        break;
                                    case ConnectionLabelToShow.RoundConnection:
                                        thisLabel.DrawConnRoundTextLeader(vd, visConnWidth, BurnLabel, burningTransaction, burningBtr);
                                        break;
                                    // DoNotShow skips drawing and keeps the clone out of the
                                    // returned list.
                                    default:
                                        continue;
                                }
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                }
                lastSetOfSyncLabels.Add(thisLabel); //add cloned working sync labels to list passed to hanger and other DrawOverules
            }
            return lastSetOfSyncLabels;
        }

        /// <summary>
        /// Turns the label into an arrow centred on its text point and pointing along the object's
        /// direction as seen in the label plane. TextPoint becomes the tail and LeaderPoint the
        /// head.
        /// </summary>
        public static bool SetupArrowLabel(DtObject dtObj, Entity ent, SyncLabel thisLabel)
        {
            // The arrow length comes from Dims.Length1, or from Dims.Radius1 when Length1 is NaN.
            double length1 = 0;
            if (double.IsNaN(dtObj.Dims.Length1))
                length1 = dtObj.Dims.Radius1;
            else
                length1 = dtObj.Dims.Length1;

            double charHeight = UserData.GetDouble("TextHeight48", 4) * thisLabel.AnnoScaleFactor;
            // The arrow is at most four character heights long and stays 2 units shorter than the
            // object length. For example, text height 4 at factor 1 and length 10 give min(8, 16)
            // = 8, which puts the tail and head 4 units either side of the text point.
            double labelLength = Math.Min(length1 - 2, charHeight * 4);
            Vector3d dtDir = dtObj.Direction;
            // The 3D direction is converted into the label plane's 2D coordinates. The result is
            // scaled by labelLength / 2 as it stands, without normalizing.
            Vector2d baseVec = dtDir.Convert2d(thisLabel.LabelPlane);

            //we need an implicit direction if auto selected
            if (thisLabel.AutoRotation == AutoRotateType.FollowTextLead)
            {
                // With FollowTextLead, ManualRotation turns the direction before the ends are
                // placed.
                baseVec = baseVec.RotateBy(thisLabel.ManualRotation);
            }


            Point2d arrowTail = thisLabel.TextPoint + (baseVec.Negate() * labelLength / 2);
            Point2d arrowHead = thisLabel.TextPoint + (baseVec * labelLength / 2);

            // Overwriting TextPoint and LeaderPoint makes the arrow drawing use the leader
            // endpoints as its two ends.
            thisLabel.TextPoint = arrowTail;
            thisLabel.LeaderPoint = arrowHead;
            return true;
        }

        /// <summary>
        /// Builds the bottom and top elevation strings on the elevation layer and places them
        /// according to the dual or single elevation setting.
        /// </summary>
        public static bool SetupElevationLabel(DtObject dtObj, Entity ent, SyncLabel thisLabel)
        {
            thisLabel.TextLayerId = LayerUtilities.GetElevationLayerIDFromObject(dtObj, ent);

            var botElevStr = "";
            var topElevStr = "";
            var elevValue = "";
            // MessageText is cleared first because GetElevOffset writes into it by reference.
            thisLabel.MessageText = "";
            var normElevOffset = LabelUtilities.GetElevOffset(ent, dtObj, ref thisLabel.MessageText);

            // The offset from the call above feeds the text computation; the three strings are
            // outputs.
            LabelUtilities.GetElevationTexts(dtObj, ent, ref topElevStr, ref botElevStr, ref elevValue, normElevOffset);

            // Dual elevation, the default, puts the bottom value in TextValue and the top value in
            // AlternateTextValue.
            if (UserData.GetBoolean("DUALELEV", true))
            {
                thisLabel.TextValue = botElevStr;
                thisLabel.AlternateTextValue = topElevStr;

            }
            else
            {
                // Single mode compares the option case-insensitively. BOTTOM, the default, fills
                // only TextValue; any other value fills only AlternateTextValue with the top
                // elevation.
                if (string.Compare(UserData.GetString("SINGLEELEV-OPTION", "BOTTOM"), "BOTTOM", true) == 0)
                {
                    thisLabel.TextValue = botElevStr;
                }
                else
                {
                    thisLabel.AlternateTextValue = topElevStr;
                }
            }
            // The container shape comes from the ElevationContainer setting, with
            // ElevationRectangle as the default.
            thisLabel.ContainerType = UserData.GetNumberShape("ElevationContainer", NumberShape.ElevationRectangle);
            return true;
        }

        /// <summary>
        /// Number labels move to the number layer, take their text and container shape from the
        /// object, and end in a dot.
        /// </summary>
        public static bool SetupNumberLabel(DtObject dtObj, Entity ent, SyncLabel thisLabel)
        {
            thisLabel.TextLayerId = LayerUtilities.GetNumberLayerIDFromObject(dtObj, ent);
            LabelUtilities.SetLabelText(dtObj, ent, thisLabel);
            thisLabel.ContainerType = LabelUtilities.GetContainerShape(dtObj);
            thisLabel.LeaderEnd = LeaderEndType.Dot;
            return true;
        }

        /// <summary>
        /// Layout tags get centred text, a dot leader and no container.
        /// </summary>
        public static bool SetupLayoutTagLabel(DtObject dtObj, Entity ent, SyncLabel thisLabel)
        {
            LabelUtilities.SetLabelText(dtObj, ent, thisLabel);
            thisLabel.LeaderEnd = LeaderEndType.Dot;
            thisLabel.ContainerType = NumberShape.NotApplicable;
            thisLabel.CenterText = true;
            return true;
        }

        public static bool SetupOpeningLabel(DtObject dtObj, Entity ent, SyncLabel thisLabel) //opening type label
        {
            LabelUtilities.SetLabelText(dtObj, ent, thisLabel);
            // Only the four opening types get a dot leader and no container. For any other type
            // these fields keep whatever the clone already held.
            switch (dtObj.ObjectType)
            {
                case ObjectType.Rect_Wall_Opening:
                case ObjectType.Rect_Slab_Opening:
                case ObjectType.Round_Wall_Opening:
                case ObjectType.Round_Slab_Opening:
                    thisLabel.LeaderEnd = LeaderEndType.Dot;
                    thisLabel.ContainerType = NumberShape.NotApplicable;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Sets the text and display style of TAG labels by object type. For fire damper types it
        /// also reports, through fdNumVisible, whether the piece number should show.
        /// </summary>
        public static bool SetupTagLabel(DtObject dtObj, Entity ent, SyncLabel thisLabel, ref bool fdNumVisible)
        {
            LabelUtilities.SetLabelText(dtObj, ent, thisLabel);
            switch (dtObj.ObjectType)
            {
                case ObjectType.FD:
                case ObjectType.FSD:
                case ObjectType.SD:
                case ObjectType.SecurityBarrier:
                case ObjectType.MFD:
                case ObjectType.CFD:
                    // Fire damper types carry a second value, the piece number, on the number
                    // layer inside a hex container.
                    thisLabel.AlternateLayerid = LayerUtilities.GetNumberLayerIDFromObject(dtObj, ent);
                    if (dtObj.Props.ContainsKey("PieceNumber"))
                    {
                        thisLabel.AlternateTextValue = dtObj.Props["PieceNumber"];
                    }
                    // A missing, empty or N/A piece number is shown as #.
                    if (string.IsNullOrEmpty(thisLabel.AlternateTextValue) || thisLabel.AlternateTextValue == "N/A")
                    {
                        thisLabel.AlternateTextValue = "#";
                    }
                    thisLabel.ContainerType = NumberShape.Hex;
                    // Visibility starts from the ShowFireDamperNumbers setting, true by default.
                    // It is then turned off when the number layer is off, frozen or hidden.
                    fdNumVisible = UserData.GetBoolean("ShowFireDamperNumbers", true);
                    try
                    {
                        if (thisLabel.AlternateLayerid.IsValid && !thisLabel.AlternateLayerid.IsNull)
                        {
                            // The layer is opened directly rather than through a transaction and
                            // is disposed by the using block. Any exception leaves fdNumVisible at
                            // the setting's value.
                            using (LayerTableRecord tempLyr = (LayerTableRecord)thisLabel.AlternateLayerid.Open(OpenMode.ForRead))
                            {
                                if (fdNumVisible)
                                {
                                    fdNumVisible = !tempLyr.IsOff && !tempLyr.IsFrozen && !tempLyr.IsHidden;
                                }
                            }
                        }
                    }
                    catch { }
                    break;
                // Louvers get centred text with an arrow leader. The opening types below get a dot
                // leader and no container.
                case ObjectType.Louver:
                    thisLabel.CenterText = true;
                    thisLabel.LeaderEnd = LeaderEndType.Arrow;
                    thisLabel.ContainerType = NumberShape.NotApplicable;
                    break;
                case ObjectType.Rect_Wall_Opening:
                case ObjectType.Rect_Slab_Opening:
                case ObjectType.Round_Wall_Opening:
                case ObjectType.Round_Slab_Opening:
                    thisLabel.ContainerType = NumberShape.NotApplicable;
                    thisLabel.LeaderEnd = LeaderEndType.Dot;
                    break;
                // All other types get centred text and a dot leader. Only air handlers and
                // equipment read a container shape, from EquipContainer.
                default:
                    thisLabel.CenterText = true;
                    thisLabel.LeaderEnd = LeaderEndType.Dot;
                    if (dtObj.ObjectType == ObjectType.AirHandler || dtObj.ObjectType == ObjectType.Equipment)
                    {
                        thisLabel.ContainerType = UserData.GetNumberShape("EquipContainer", NumberShape.NotApplicable);
                    }
                    else
                    {
                        thisLabel.ContainerType = NumberShape.NotApplicable;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Canvas labels get the same leader, centring and container settings as layout tags.
        /// </summary>
        public static bool SetupCanvasLabel(DtObject dtObj, Entity ent, SyncLabel thisLabel)
        {
            LabelUtilities.SetLabelText(dtObj, ent, thisLabel);
            thisLabel.LeaderEnd = LeaderEndType.Dot;
            thisLabel.CenterText = true;
            thisLabel.ContainerType = NumberShape.NotApplicable;
            return true;
        }

        /// <summary>
        /// Computes the two possible leader starts for a cable, a quarter turn either side of
        /// Direction at half the cable width plus Dims.Length4. It reads CONTPT the same way as the
        /// CABLE case in Draw.
        /// </summary>
        public static bool SetupCableLabel(DtObject dtObj, Entity ent, SyncLabel thisLabel)
        {
            double cableWidth = double.IsNaN(dtObj.Connections[1].Diameter) ? dtObj.Connections[1].Width : dtObj.Connections[1].Diameter;
            Point3d normalLeaderStart = dtObj.Location + dtObj.Direction.RotateBy(Math.PI / -2, dtObj.Normal) * (cableWidth / 2 + dtObj.Dims.Length4);
            Point3d flippedLeaderStart = dtObj.Location + dtObj.Direction.RotateBy(Math.PI / 2, dtObj.Normal) * (cableWidth / 2 + dtObj.Dims.Length4);

            bool flipped = false;
            // Option1 set to true marks the flipped side.
            if (dtObj.Dims.Option1.HasValue && dtObj.Dims.Option1.Value)
            {
                flipped = true;
            }

            using (OpenCloseTransaction transparentTrans = ent.Database.TransactionManager.StartOpenCloseTransaction())
            {
                DBDictionary extDict = null;
                DBDictionary dtDict = null;
                Xrecord data = null;
                try
                {
                    if (!ent.ExtensionDictionary.IsNull)
                    {
                        if (ent.ExtensionDictionary.IsValid)
                        {
                            extDict = (DBDictionary)transparentTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);

                            if (extDict.Contains("DTDSDATA"))
                            {
                                if (!extDict.GetAt("DTDSDATA").IsNull)
                                {
                                    if (extDict.GetAt("DTDSDATA").IsValid)
                                    {
                                        dtDict = (DBDictionary)transparentTrans.GetObject(extDict.GetAt("DTDSDATA"), OpenMode.ForRead);
                                        if (dtDict.Contains("CONTPT"))
                                        {
                                            data = (Xrecord)transparentTrans.GetObject(dtDict.GetAt("CONTPT"), OpenMode.ForRead);
                                            Point3d leaderStart = (Point3d)data.Data.AsArray()[0].Value;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                { }
                if (extDict != null) extDict.Dispose();
                if (dtDict != null) dtDict.Dispose();
                if (data != null) data.Dispose();
                transparentTrans.Commit();
            }


            return true;
        }

        /// <summary>
        /// Fills the property text of labels with no dedicated setup and chooses the leader end by
        /// whether the object is an MEP pipe.
        /// </summary>
        public static bool SetupBaseLabel(DtObject dtObj, Entity ent, SyncLabel thisLabel, Dictionary<string, SyncLabel> thisLabelDict)
        {

            // On a square rect tee that has no STRAIGHT4 label of its own, a STRAIGHT1 label is
            // renamed so it shows the shorter straight; for example, Straight4 2 and Straight1 5
            // cause the rename. The rename happens before SetLabelText, so that call receives the
            // new name.
            if (dtObj.ObjectType == ObjectType.Rect_Tee_Square && thisLabel.LabelName == "STRAIGHT1")
            {
                if (thisLabelDict != null && !thisLabelDict.ContainsKey("STRAIGHT4"))
                {
                    if (dtObj.Dims.Straight4 < dtObj.Dims.Straight1)
                    {
                        thisLabel.LabelName = "STRAIGHT4";
                    }
                }
            }

            LabelUtilities.SetLabelText(dtObj, ent, thisLabel);

            // Pipes and pipe fittings end in a dot; all other types use an arrow.
            if (dtObj.ObjectType == ObjectType.MEP_Base_Pipe || dtObj.ObjectType == ObjectType.MEP_Base_Pipe_Fitting)
            {
                thisLabel.LeaderEnd = LeaderEndType.Dot;
            }
            else
            {
                if (string.Compare(thisLabel.LabelName, "SYSTEM", true) == 0)
                {
                    // A SYSTEM label, matched case-insensitively, gets its own text height equal
                    // to the setting times AnnoScaleFactor, for example 4 x 2 = 8 at a 1/96 scale.
                    // It also gets a colour index that defaults to 112.
                    thisLabel.TextHeightOverride = UserData.GetDouble("SystemOnlyTextHeigthOverride", 4) * thisLabel.AnnoScaleFactor;
                    thisLabel.TextColorIndexOverride = UserData.GetInt("SystemOnlyTextColorOverride", 112);
                }
                thisLabel.LeaderEnd = LeaderEndType.Arrow;
            }
            thisLabel.ContainerType = NumberShape.NotApplicable;
            return true;
        }


        /// <summary>
        /// Formats the size of the connection the label follows and returns which connection
        /// drawing Draw should use. A connection with both width and depth takes the rectangular
        /// path, which can still report round for a near-square spiral; otherwise the diameter path
        /// runs. VisbleConnWidth returns the shown size minus twice the liner thickness.
        /// </summary>
        public static ConnectionLabelToShow SetupConnectionLabel(DtObject dtObj, Entity ent, SyncLabel thisLabel, Vector3d currentViewDirection, string ViewString, ref double VisbleConnWidth)
        {
            // A label whose follow index names no connection is not shown.
            if (!dtObj.Connections.ContainsKey(thisLabel.ConnFollowIndex))
            {
                return ConnectionLabelToShow.DoNotShow;
            }


            // The plane is replaced by one computed for this connection from the earlier plane and
            // the view name. A null plane hides the label.
            thisLabel.LabelPlane = LabelUtilities.GetConnLabelPlane(dtObj, thisLabel.LabelPlane, thisLabel.ViewDirection, thisLabel.ConnFollowIndex);
            if (thisLabel.LabelPlane == null)
            {
                return ConnectionLabelToShow.DoNotShow;
            }

            // Child text is appended into MessageText; the BASEDIAMETER branches later clear it.
            LabelUtilities.AddChildText(dtObj, ent, thisLabel, ref thisLabel.MessageText);


            // When no conversion is stored, imperial is used on both sides.
            ConversionType convType = UserData.GetConversionType("CurrConversionType", ConversionType.Imp_Imp);

            //these doubles refer to the second index, real fraction display ie 20 = 1/20 = .05, SizeDispRounding is used if frac to round off, then imp to met
            double displayRounding = UserData.GetDouble("SizeDispRounding", 0.25); //used for converting to one of our rounded fractions
            // Convert.ToInt32(1 / displayRounding) is the value passed to every GetTextFraction
            // call below. The default 0.25 gives 4, and 0.3 gives 3 (3.33 rounded). A setting of
            // zero makes 1/0 infinite, the conversion throws, and the catch in Draw absorbs it.
            double impToMetDispRounding = UserData.GetDouble("ImpToMetDispRounding", 10); //used for raw mm conversion cleanup
            double metToImpDispRounding = UserData.GetDouble("MetToImpDispRounding", 0.25); //used for raw inch conversion cleanup

            // When this setting is on, twice the liner thickness is taken off the connection size
            // before formatting.
            bool adjustConnForLiner = UserData.GetBoolean("AdjustConnForLiner", false);

            // Having both width and depth means a rectangular, oval or spiral connection. A round
            // spiral also comes through here, with equal width and depth.
            if (!double.IsNaN(dtObj.Connections[thisLabel.ConnFollowIndex].Width) && !double.IsNaN(dtObj.Connections[thisLabel.ConnFollowIndex].Depth))
            {


                //rectangle and spiral setup (round duct is also rect type with same width and depth, our directives always set width to diameter if diamater is the value)
                //this deal with raw conversion to whatever the current dipslay is, does not deal with fractions, 
                double tempW1 = 0;
                string tempW2 = "";
                double tempD1 = 0;
                string tempD2 = "";

                //store the converted dimensions stacked for current display
                tempW1 = dtObj.Connections[thisLabel.ConnFollowIndex].Width; //(in drwtech object dims)
                tempD1 = dtObj.Connections[thisLabel.ConnFollowIndex].Depth;


                if (adjustConnForLiner)
                {
                    if (dtObj.Props.ContainsKey("LinerThickness"))
                    {
                        try
                        {
                            // Both sides lose twice the thickness, so 12 x 10 with a liner of 1
                            // becomes 10 x 8. An unparsable thickness throws on the first line,
                            // which leaves both values unchanged, and the error is only written to
                            // the console.
                            tempW1 = tempW1 - (Convert.ToDouble(dtObj.Props["LinerThickness"]) * 2);
                            tempD1 = tempD1 - (Convert.ToDouble(dtObj.Props["LinerThickness"]) * 2);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex);
                        }
                    }
                }

                //temp w top
                switch (convType)
                {

                    // Same-system types only format the value. The metric and imperial pairs
                    // convert first with their own cleanup rounding, and the S variants pass true
                    // as the second argument. Any other conversion type leaves the text empty
                    // while the number keeps its raw value.
                    case ConversionType.Imp_Imp:
                    case ConversionType.Met_Met:
                        tempW2 = LabelUtilities.GetTextFraction(tempW1, FractionType.RoundedDecimal, Convert.ToInt32(1 / displayRounding), false);
                        break;
                    case ConversionType.Imp_MetH:
                    case ConversionType.Imp_MetS:
                        tempW1 = LabelUtilities.ConvertImpMet(tempW1, convType == ConversionType.Imp_MetS, impToMetDispRounding);
                        tempW2 = LabelUtilities.GetTextFraction(tempW1, FractionType.RoundedDecimal, Convert.ToInt32(1 / displayRounding), false);
                        break;
                    case ConversionType.Met_ImpH:
                    case ConversionType.Met_ImpS:
                        tempW1 = LabelUtilities.ConvertMetImp(tempW1, convType == ConversionType.Met_ImpS, metToImpDispRounding);
                        tempW2 = LabelUtilities.GetTextFraction(tempW1, FractionType.RoundedDecimal, Convert.ToInt32(1 / displayRounding), false);
                        break;
                }

                //temp d bottom
                switch (convType)
                {
                    // The depth goes through the same conversion as the width, so both sides share
                    // one unit.
                    case ConversionType.Imp_Imp:
                    case ConversionType.Met_Met:
                        tempD2 = LabelUtilities.GetTextFraction(tempD1, FractionType.RoundedDecimal, Convert.ToInt32(1 / displayRounding), false);
                        break;
                    case ConversionType.Imp_MetH:
                    case ConversionType.Imp_MetS:
                        tempD1 = LabelUtilities.ConvertImpMet(tempD1, convType == ConversionType.Imp_MetS, impToMetDispRounding);
                        tempD2 = LabelUtilities.GetTextFraction(tempD1, FractionType.RoundedDecimal, Convert.ToInt32(1 / displayRounding), false);
                        break;
                    case ConversionType.Met_ImpH:
                    case ConversionType.Met_ImpS:
                        tempD1 = LabelUtilities.ConvertMetImp(tempD1, convType == ConversionType.Met_ImpS, metToImpDispRounding);
                        tempD2 = LabelUtilities.GetTextFraction(tempD1, FractionType.RoundedDecimal, Convert.ToInt32(1 / displayRounding), false);
                        break;
                }





                // Spiral connections are compared after conversion. Sides within 0.020 of each
                // other count as one round size; otherwise the smaller side gets the diameter
                // mark, so width 8 and depth 12 mark the width.
                if (dtObj.Connections[thisLabel.ConnFollowIndex].ConnContext == DtConnection.DuctConnectionContext.Spiral)
                {
                    if (Math.Abs(tempD1 - tempW1) < .020)
                    {
                        // Round spiral text is the depth followed by the diameter mark from the
                        // current font.
                        thisLabel.TextValue = tempD2 + FontHelper.Diameter(LabelUtilities.CurrEnablerFont);
                        //show core dia in chord, not effective dia in displayed full round size
                        if (thisLabel.Children != null && thisLabel.Children.ContainsKey("BASEDIAMETER") && thisLabel.Children["BASEDIAMETER"] && !double.IsNaN(dtObj.Dims.Radius1))
                        {
                            // Dims.Radius1 is formatted as given in the same unit conversion, then
                            // appended after a slash with its own diameter mark.
                            double tempChordDiameter = dtObj.Dims.Radius1;
                            string tempLiningFraction = "";
                            switch (convType)
                            {
                                case ConversionType.Imp_Imp:
                                case ConversionType.Met_Met:
                                    tempLiningFraction = LabelUtilities.GetTextFraction(tempChordDiameter, FractionType.RoundedDecimal, Convert.ToInt32(1 / displayRounding), false);
                                    break;
                                case ConversionType.Imp_MetH:
                                case ConversionType.Imp_MetS:
                                    tempChordDiameter = LabelUtilities.ConvertImpMet(tempChordDiameter, convType == ConversionType.Imp_MetS, impToMetDispRounding);
                                    tempLiningFraction = LabelUtilities.GetTextFraction(tempChordDiameter, FractionType.RoundedDecimal, Convert.ToInt32(1 / displayRounding), false);
                                    break;
                                case ConversionType.Met_ImpH:
                                case ConversionType.Met_ImpS:
                                    tempChordDiameter = LabelUtilities.ConvertMetImp(tempChordDiameter, convType == ConversionType.Met_ImpS, metToImpDispRounding);
                                    tempLiningFraction = LabelUtilities.GetTextFraction(tempChordDiameter, FractionType.RoundedDecimal, Convert.ToInt32(1 / displayRounding), false);
                                    break;
                            }
                            if (!string.IsNullOrEmpty(tempLiningFraction))
                            {
                                thisLabel.TextValue = thisLabel.TextValue + "/" + tempLiningFraction + FontHelper.Diameter(LabelUtilities.CurrEnablerFont);

                            }

                            thisLabel.MessageText = ""; //clear effective/nominal diameter child text
                        }


                        // The liner thickness is parsed here with TryParse, so an unparsable value
                        // counts as 0.
                        double connLiningThickness = 0;
                        if (dtObj.Props.ContainsKey("LinerThickness"))
                        {
                            double.TryParse(dtObj.Props["LinerThickness"], out connLiningThickness);
                        }

                        // A non-empty OptionalSpiralConnSuffix is added after a space.
                        if (!string.IsNullOrEmpty(UserData.GetString("OptionalSpiralConnSuffix", "")))
                        {
                            thisLabel.TextValue = thisLabel.TextValue + " " + UserData.GetString("OptionalSpiralConnSuffix", "");
                        }

                        // For example, depth 10 with a liner of 1 reports a visible width of 8.
                        VisbleConnWidth = tempD1 - (connLiningThickness * 2);
                        return ConnectionLabelToShow.RoundConnection;
                    }
                    else if (tempW1 < tempD1)
                        tempW2 += FontHelper.Diameter(LabelUtilities.CurrEnablerFont);
                    else
                        tempD2 += FontHelper.Diameter(LabelUtilities.CurrEnablerFont);
                }



                // Split labels place the width and depth at separate points and are shown only
                // when the view looks straight along the label plane's normal.
                if (thisLabel.SplitWDText)
                {
                    // The angle between the view direction and the plane normal, in degrees.
                    double angle = currentViewDirection.GetAngleTo(thisLabel.LabelPlane.Normal) * 180.0 / Math.PI;
                    if (Math.Abs(angle - 180) < 1) //reverse it so it is parallel
                    {
                        thisLabel.LabelPlane = (Plane)thisLabel.LabelPlane.ReverseNormal;
                    }

                    // The test uses the angle measured before any reversal, so views near both 0
                    // and 180 degrees pass; anything else returns DoNotShow.
                    if (angle < 1 || Math.Abs(angle - 180) < 1)
                    {
                        if (ViewString == "FRONT" || ViewString == "BACK")
                        {
                            // In FRONT and BACK views the X and Y of the stored width and depth
                            // points are swapped before use.
                            thisLabel.TextPoint = new Point2d(thisLabel.ConnWidthPoint.Y, thisLabel.ConnWidthPoint.X);
                            thisLabel.LeaderPoint = new Point2d(thisLabel.ConnDepthPoint.Y, thisLabel.ConnDepthPoint.X);
                        }
                        else
                        {
                            thisLabel.TextPoint = new Point2d(thisLabel.ConnWidthPoint.X, thisLabel.ConnWidthPoint.Y);
                            thisLabel.LeaderPoint = new Point2d(thisLabel.ConnDepthPoint.X, thisLabel.ConnDepthPoint.Y);
                        }


                        // The width text goes to TextValue and the depth text to
                        // AlternateTextValue, drawn at TextPoint and LeaderPoint.
                        thisLabel.TextValue = tempW2;
                        thisLabel.AlternateTextValue = tempD2;
                        return ConnectionLabelToShow.WidthDepthSplitConnection;
                    }
                    return ConnectionLabelToShow.DoNotShow;
                }

                // The top view shows width over depth. The four side views swap the two strings
                // and use depth as the drawn size, so 12 x 10 reads 10 over 12 in FRONT.
                double displayWidth = tempW1;

                if (ViewString == "LEFT" || ViewString == "RIGHT" || ViewString == "FRONT" || ViewString == "BACK")
                {
                    displayWidth = tempD1;
                    string tempSwap = tempW2;
                    tempW2 = tempD2;
                    tempD2 = tempSwap;
                }

                thisLabel.TextValue = tempW2;
                thisLabel.AlternateTextValue = tempD2;

                double connectionLiningThickness = 0;
                if (dtObj.Props.ContainsKey("LinerThickness"))
                {
                    double.TryParse(dtObj.Props["LinerThickness"], out connectionLiningThickness);
                }

                // For a spiral connection that is not round, the suffix follows the second line of
                // text, which is the swapped text in side views.
                if (dtObj.Connections[thisLabel.ConnFollowIndex].ConnContext == DtConnection.DuctConnectionContext.Spiral && !string.IsNullOrEmpty(UserData.GetString("OptionalSpiralConnSuffix", "")))
                {
                    thisLabel.AlternateTextValue = thisLabel.AlternateTextValue + " " + UserData.GetString("OptionalSpiralConnSuffix", "");
                }


                // Applies the same lining subtraction as the round case to the displayed side.
                VisbleConnWidth = displayWidth - (connectionLiningThickness * 2);
                return ConnectionLabelToShow.WidthDepthConnection;
            }

            //round duct and pipe setup, connection doesn't exist for other pipes
            double tempDiameter = dtObj.Connections[thisLabel.ConnFollowIndex].Diameter;
            string tempDiameterStr = "";

            if (adjustConnForLiner)
            {
                if (dtObj.Props.ContainsKey("LinerThickness"))
                {
                    try
                    {
                        // The liner adjustment works as above: diameter 12 with a liner of 1
                        // becomes 10, and a parse failure leaves it unchanged.
                        tempDiameter = tempDiameter - (Convert.ToDouble(dtObj.Props["LinerThickness"]) * 2);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
            }

            // The diameter goes through the same conversion choices. An unlisted type leaves an
            // empty number in front of the diameter mark.
            switch (convType)
            {
                case ConversionType.Imp_Imp:
                case ConversionType.Met_Met:
                    tempDiameterStr = LabelUtilities.GetTextFraction(tempDiameter, FractionType.RoundedDecimal, Convert.ToInt32(1 / displayRounding), false);
                    break;
                case ConversionType.Imp_MetH:
                case ConversionType.Imp_MetS:
                    tempDiameter = LabelUtilities.ConvertImpMet(tempDiameter, convType == ConversionType.Imp_MetS, impToMetDispRounding);
                    tempDiameterStr = LabelUtilities.GetTextFraction(tempDiameter, FractionType.RoundedDecimal, Convert.ToInt32(1 / displayRounding), false);
                    break;
                case ConversionType.Met_ImpH:
                case ConversionType.Met_ImpS:
                    tempDiameter = LabelUtilities.ConvertMetImp(tempDiameter, convType == ConversionType.Met_ImpS, metToImpDispRounding);
                    tempDiameterStr = LabelUtilities.GetTextFraction(tempDiameter, FractionType.RoundedDecimal, Convert.ToInt32(1 / displayRounding), false);
                    break;
            }
            thisLabel.TextValue = tempDiameterStr + FontHelper.Diameter(LabelUtilities.CurrEnablerFont);




            //show core dia in chord, not effective dia in displayed full round size
            if (thisLabel.Children != null && thisLabel.Children.ContainsKey("BASEDIAMETER") && thisLabel.Children["BASEDIAMETER"] && !double.IsNaN(dtObj.Dims.Radius1))
            {
                // With the BASEDIAMETER child on, Radius1 is appended after a slash and the child
                // message text is cleared.
                double tempChordDiameter = dtObj.Dims.Radius1;
                string tempChordDiameterStr = "";
                switch (convType)
                {
                    case ConversionType.Imp_Imp:
                    case ConversionType.Met_Met:
                        tempChordDiameterStr = LabelUtilities.GetTextFraction(tempChordDiameter, FractionType.RoundedDecimal, Convert.ToInt32(1 / displayRounding), false);
                        break;
                    case ConversionType.Imp_MetH:
                    case ConversionType.Imp_MetS:
                        tempChordDiameter = LabelUtilities.ConvertImpMet(tempChordDiameter, convType == ConversionType.Imp_MetS, impToMetDispRounding);
                        tempChordDiameterStr = LabelUtilities.GetTextFraction(tempChordDiameter, FractionType.RoundedDecimal, Convert.ToInt32(1 / displayRounding), false);
                        break;
                    case ConversionType.Met_ImpH:
                    case ConversionType.Met_ImpS:
                        tempChordDiameter = LabelUtilities.ConvertMetImp(tempChordDiameter, convType == ConversionType.Met_ImpS, metToImpDispRounding);
                        tempChordDiameterStr = LabelUtilities.GetTextFraction(tempChordDiameter, FractionType.RoundedDecimal, Convert.ToInt32(1 / displayRounding), false);
                        break;
                }
                if (!string.IsNullOrEmpty(tempChordDiameterStr))
                {
                    thisLabel.TextValue = thisLabel.TextValue + "/" + tempChordDiameterStr + FontHelper.Diameter(LabelUtilities.CurrEnablerFont);

                }

                thisLabel.MessageText = ""; //clear effective/nominal diameter child text

            }



            // VisbleConnWidth subtracts twice the TryParse liner value from the converted
            // diameter, which may already be liner-adjusted.
            double liningThickness = 0;
            if (dtObj.Props.ContainsKey("LinerThickness"))
            {
                double.TryParse(dtObj.Props["LinerThickness"], out liningThickness);
            }
            VisbleConnWidth = tempDiameter - (liningThickness * 2);
            return ConnectionLabelToShow.RoundConnection;

        }
    }
}

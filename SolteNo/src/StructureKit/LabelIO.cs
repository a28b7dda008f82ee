/*
 * Saves an object's labels into a tree of drawing dictionaries and loads them back. WriteAllLabels
 * clears the given dictionary and builds one sub-dictionary for each of the six view directions
 * (TOP, BOTTOM, LEFT, RIGHT, FRONT, BACK). For each direction it calls WriteLabel once per label,
 * then CreateOverridesRecord once. WriteLabel stores each label as its own dictionary: one
 * positional PARENT Xrecord plus one CHILD-prefixed Xrecord per child flag. ReadLabels walks the
 * same tree and rebuilds SyncLabel objects by reading those record positions, so the value order
 * in WriteLabel and in ReadLabels must stay in step.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SolteNo.CoreInterfaces;
using SolteNo.CoreClasses;
using SolteNo.Enumerations;


namespace SolteNo.StructureKit
{
    /// <summary>
    /// Holds no state; every method works only on the transaction and dictionaries passed to it.
    /// </summary>
    public static class LabelIO
    {
        /// <summary>
        /// Replaces the whole content of labelDict with six direction dictionaries built from obj's
        /// six label collections. A direction is written even when its collection is empty, so each
        /// direction dictionary gets at least its OVERRIDES record.
        /// </summary>
        public static void WriteAllLabels(OpenCloseTransaction tr, ILabel obj, DBDictionary labelDict)
        {
            // The dictionary may arrive opened for read only; removing and adding entries below
            // needs write access.
            if (!labelDict.IsWriteEnabled)
            {
                labelDict.UpgradeOpen();
            }

            // Every existing entry is removed before writing, so labels no longer in obj do not
            // stay in the drawing; a removal that throws is skipped and the loop moves on.
            using (DbDictionaryEnumerator dicList_enum = labelDict.GetEnumerator())
            {
                while (dicList_enum.MoveNext())
                {
                    try
                    {
                        labelDict.Remove(labelDict.GetAt(dicList_enum.Key));      // leave this, otherwise useless info empty records remain later
                    }
                    catch { }
                }
            }
            // Marks entries as hard-owned, so the direction dictionaries added below are owned by
            // this dictionary rather than only referenced by it.
            labelDict.TreatElementsAsHard = true;

            DBDictionary TopDict = new DBDictionary();
            // The new dictionary is put into its parent and then registered with the transaction;
            // it needs both steps to become part of the database when the transaction commits.
            labelDict.SetAt("TOP", TopDict);
            TopDict.TreatElementsAsHard = true;
            tr.AddNewlyCreatedDBObject(TopDict, true);

            foreach (string loopLabelName in obj.Labels_Top.Keys)
            {
                // UseZeroZeroLeader is false here, so each label's own leader point is stored
                // whenever its leader is on.
                WriteLabel(tr, TopDict, obj.Labels_Top[loopLabelName], false);
            }

            // Runs after the labels are written, so the OVERRIDES key ends up holding this record
            // even if a label in the collection had that name.
            CreateOverridesRecord(tr, TopDict);

            TopDict.Dispose();

            // The BOTTOM, LEFT, RIGHT, FRONT and BACK blocks repeat the TOP pattern; their key
            // strings must match the cases that ReadLabels switches on.
            DBDictionary BottomDict = new DBDictionary();
            labelDict.SetAt("BOTTOM", BottomDict);
            BottomDict.TreatElementsAsHard = true;
            tr.AddNewlyCreatedDBObject(BottomDict, true);

            foreach (string loopLabelName in obj.Labels_Bottom.Keys)
            {
                WriteLabel(tr, BottomDict, obj.Labels_Bottom[loopLabelName], false);
            }

            CreateOverridesRecord(tr, BottomDict);

            BottomDict.Dispose();

            DBDictionary LeftDict = new DBDictionary();
            labelDict.SetAt("LEFT", LeftDict);
            LeftDict.TreatElementsAsHard = true;
            tr.AddNewlyCreatedDBObject(LeftDict, true);

            foreach (string loopLabelName in obj.Labels_Left.Keys)
            {
                WriteLabel(tr, LeftDict, obj.Labels_Left[loopLabelName], false);
            }

            CreateOverridesRecord(tr, LeftDict);

            LeftDict.Dispose();

            DBDictionary RightDict = new DBDictionary();
            labelDict.SetAt("RIGHT", RightDict);
            RightDict.TreatElementsAsHard = true;
            tr.AddNewlyCreatedDBObject(RightDict, true);

            foreach (string loopLabelName in obj.Labels_Right.Keys)
            {
                WriteLabel(tr, RightDict, obj.Labels_Right[loopLabelName], false);
            }

            CreateOverridesRecord(tr, RightDict);

            RightDict.Dispose();

            DBDictionary FrontDict = new DBDictionary();
            labelDict.SetAt("FRONT", FrontDict);
            FrontDict.TreatElementsAsHard = true;
            tr.AddNewlyCreatedDBObject(FrontDict, true);

            foreach (string loopLabelName in obj.Labels_Front.Keys)
            {
                WriteLabel(tr, FrontDict, obj.Labels_Front[loopLabelName], false);
            }

            CreateOverridesRecord(tr, FrontDict);

            FrontDict.Dispose();

            DBDictionary BackDict = new DBDictionary();
            labelDict.SetAt("BACK", BackDict);
            BackDict.TreatElementsAsHard = true;
            tr.AddNewlyCreatedDBObject(BackDict, true);

            foreach (string loopLabelName in obj.Labels_Back.Keys)
            {
                WriteLabel(tr, BackDict, obj.Labels_Back[loopLabelName], false);
            }

            CreateOverridesRecord(tr, BackDict);

            BackDict.Dispose();
        }

        /// <summary>
        /// Adds one dictionary, keyed by label.LabelName, under the given direction dictionary and
        /// fills it with the label's values. ParentDirectionDict is left open; the caller disposes
        /// it.
        /// </summary>
        public static void WriteLabel(OpenCloseTransaction tr, DBDictionary ParentDirectionDict, SyncLabel label, bool UseZeroZeroLeader)
        {
            DBDictionary LabelDict = new DBDictionary();
            ParentDirectionDict.SetAt(label.LabelName, LabelDict);
            LabelDict.TreatElementsAsHard = true;
            tr.AddNewlyCreatedDBObject(LabelDict, true);
            
            // Values sit at fixed indices that ReadLabels reads back by position: 0 text on, 1
            // leader on, 2 text point, 3 leader point, 4 default text point, 7 auto rotation, 8
            // manual rotation, 9 follow index, 12 and 13 the two texts, 14 masking.
            TypedValue[] tv = new TypedValue[15];

            tv[0] = new TypedValue((int)DxfCode.OnOffFlag, label.TextOn);
            tv[1] = new TypedValue((int)DxfCode.OnOffFlag, label.LeaderOn);
            // Only X and Y are kept; Z is written as 0, and ReadLabels drops it again when it
            // rebuilds the 2D point.
            tv[2] = new TypedValue((int)DxfCode.XYZCoordinate, new Autodesk.AutoCAD.Geometry.Point3d(label.TextPoint.X, label.TextPoint.Y, 0));
            // check to see if we need zero zero leader
            if (label.LeaderOn == true && UseZeroZeroLeader == false)
            {
                // For example, with LeaderOn true, UseZeroZeroLeader false and LeaderPoint (3, 4),
                // this stores (3, 4, 0); with the leader off or the flag set, the origin is stored
                // instead.
                tv[3] = new TypedValue((int)DxfCode.XYZCoordinate, new Autodesk.AutoCAD.Geometry.Point3d(label.LeaderPoint.X, label.LeaderPoint.Y, 0));
            }
            else
            {
                tv[3] = new TypedValue((int)DxfCode.XYZCoordinate, new Autodesk.AutoCAD.Geometry.Point3d(0,0,0));
            }
            // Slot 4 gets the same current text point as slot 2; ReadLabels loads it as
            // TextPointDefault, so after a save and load the default equals the text position at
            // save time.
            tv[4] = new TypedValue((int)DxfCode.XYZCoordinate, new Autodesk.AutoCAD.Geometry.Point3d(label.TextPoint.X, label.TextPoint.Y, 0));
            // Stored as a plain integer; ReadLabels casts it back to AutoRotateType.
            tv[7] = new TypedValue((int)DxfCode.Int32, label.AutoRotation);
            tv[8] = new TypedValue((int)DxfCode.Real, label.ManualRotation);
            tv[9] = new TypedValue((int)DxfCode.Int32, label.ConnFollowIndex);
            tv[12] = new TypedValue((int)DxfCode.XTextString, label.TextValue);
            tv[13] = new TypedValue((int)DxfCode.XTextString, label.AlternateTextValue);
            tv[14] = new TypedValue((int)DxfCode.OnOffFlag, label.TextMasking);

            ResultBuffer rb = new ResultBuffer(tv);

            Xrecord x = new Xrecord();
            x.Data = rb;

            // ReadLabels opens the fixed key PARENT for every entry except OVERRIDES, so every
            // label dictionary must contain it.
            LabelDict.SetAt("PARENT", x);
            tr.AddNewlyCreatedDBObject(x, true);

            // Children is optional; when it is null no CHILD records are written, and on reading
            // Children is only created if CHILD records exist.
            if(label.Children != null)
            {
                foreach(string child in label.Children.Keys)
                {
                    bool value = label.Children[child];
                    ResultBuffer rbx = new ResultBuffer(new TypedValue((int)DxfCode.OnOffFlag, value));
                    Xrecord xx = new Xrecord();
                    xx.Data = rbx;
                    // Each child flag becomes its own Xrecord keyed CHILD plus the child name. For
                    // example, child "A" set to true becomes record CHILDA holding true, and
                    // ReadLabels strips the five-letter prefix to get "A" back.
                    LabelDict.SetAt("CHILD" + child, xx);
                    tr.AddNewlyCreatedDBObject(xx, true);
                    rbx.Dispose();
                    xx.Dispose();
                }
            }
            LabelDict.Dispose();
            rb.Dispose();
            x.Dispose();
        }

        /// <summary>
        /// Adds an OVERRIDES Xrecord holding a single true flag to the given direction dictionary.
        /// ReadLabels reads that flag into the TextOn of a label named OVERRIDES.
        /// </summary>
        public static void CreateOverridesRecord(Transaction trans, DBDictionary LabelDictionary)
        {
            ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.OnOffFlag, true));
            Xrecord xRec = new Xrecord();
            xRec.Data = rb;
            LabelDictionary.SetAt("OVERRIDES", xRec);
            trans.AddNewlyCreatedDBObject(xRec, true);
            rb.Dispose();
            xRec.Dispose();
        }

        /// <summary>
        /// Rebuilds labels from the tree that WriteAllLabels produces and merges them by name into
        /// obj's six collections, replacing same-named labels and leaving the rest alone. Objects
        /// are opened directly with Open rather than through tr, which is why each one is disposed
        /// by hand. labelDict itself is disposed at the end, so the caller should not use it after
        /// this call.
        /// </summary>
        public static void ReadLabels(Transaction tr, DBDictionary labelDict, ILabel obj)
        {
            DbDictionaryEnumerator dicList_enum = labelDict.GetEnumerator();

            while (dicList_enum.MoveNext())
            {
                // Every entry of labelDict is cast to DBDictionary, so an entry of any other
                // object type throws here.
                DBDictionary ParentDictionary = (DBDictionary)labelDict.GetAt(dicList_enum.Key).Open(OpenMode.ForRead);
                DbDictionaryEnumerator ParentDictionary_enum = ParentDictionary.GetEnumerator();

                while (ParentDictionary_enum.MoveNext())
                {
                    // A new SyncLabel is made for each entry, so no values carry over from the
                    // previous label.
                    SyncLabel thisLabel = new SyncLabel();

                    // The OVERRIDES record becomes a label of its own, which gets only its name
                    // and TextOn; it is then stored in the direction's collection like any other
                    // label.
                    if (ParentDictionary_enum.Key == "OVERRIDES")
                    {
                        Xrecord overridesRec = (Xrecord)ParentDictionary.GetAt(ParentDictionary_enum.Key).Open(OpenMode.ForRead);
                        ResultBuffer overridesRb = overridesRec.Data;
                        TypedValue[] overridesValues = overridesRb.AsArray();
                        thisLabel.LabelName = "OVERRIDES";
                        thisLabel.TextOn = Convert.ToBoolean(overridesValues[0].Value);
                        overridesRec.Dispose();
                        overridesRb.Dispose();
                    }
                    else
                    {
                        // Any other key is treated as a label dictionary written by WriteLabel,
                        // with a PARENT record inside.
                        DBDictionary LabelDict = (DBDictionary)ParentDictionary.GetAt(ParentDictionary_enum.Key).Open(OpenMode.ForRead);
                        Xrecord ParameterRecord = (Xrecord)LabelDict.GetAt("PARENT").Open(OpenMode.ForRead);
                        ResultBuffer labelReport = ParameterRecord.Data;
                        TypedValue[] label_result = labelReport.AsArray();

                        thisLabel.LabelName = ParentDictionary_enum.Key;
                        thisLabel.TextOn = Convert.ToBoolean(label_result[0].Value);
                        thisLabel.LeaderOn = Convert.ToBoolean(label_result[1].Value);
                        // The stored Point3d values are cut back to 2D, dropping Z.
                        thisLabel.TextPoint = new Autodesk.AutoCAD.Geometry.Point2d(((Autodesk.AutoCAD.Geometry.Point3d)label_result[2].Value).X, ((Autodesk.AutoCAD.Geometry.Point3d)label_result[2].Value).Y);
                        thisLabel.LeaderPoint = new Autodesk.AutoCAD.Geometry.Point2d(((Autodesk.AutoCAD.Geometry.Point3d)label_result[3].Value).X, ((Autodesk.AutoCAD.Geometry.Point3d)label_result[3].Value).Y);
                        thisLabel.TextPointDefault = new Autodesk.AutoCAD.Geometry.Point2d(((Autodesk.AutoCAD.Geometry.Point3d)label_result[4].Value).X, ((Autodesk.AutoCAD.Geometry.Point3d)label_result[4].Value).Y);
                        thisLabel.ManualRotation = Convert.ToDouble(label_result[8].Value);
                        // Slot 7 holds the rotation mode and slot 8 the manual angle, matching
                        // WriteLabel's order.
                        thisLabel.AutoRotation = (AutoRotateType)Convert.ToInt32(label_result[7].Value);
                        thisLabel.ConnFollowIndex = Convert.ToInt32(label_result[9].Value);
                        // ViewDirection takes the direction key, for example "TOP", and is set
                        // only for real labels, not for the OVERRIDES entry.
                        thisLabel.ViewDirection = dicList_enum.Key;
                        // A record too short to reach index 12 or 13 throws here, and the catch
                        // leaves the missing texts unset. For example, with 13 values TextValue is
                        // read and AlternateTextValue keeps SyncLabel's default.
                        try
                        {
                            if (label_result[12].TypeCode == (int)DxfCode.XTextString)
                            {
                                thisLabel.TextValue = Convert.ToString(label_result[12].Value);
                            }
                            if (label_result[13].TypeCode == (int)DxfCode.XTextString)
                            {
                                thisLabel.AlternateTextValue = Convert.ToString(label_result[13].Value);
                            }
                           
                        }
                        catch { }

                        // The length check keeps shorter records from throwing; without a flag at
                        // index 14, TextMasking keeps SyncLabel's default.
                        if(label_result.Length > 14 && label_result[14].TypeCode == (int)DxfCode.OnOffFlag)
                        {
                            thisLabel.TextMasking = Convert.ToBoolean(label_result[14].Value);
                        }

                        // A count above one means the label dictionary holds more than PARENT,
                        // which is where CHILD records appear.
                        if (LabelDict.Count > 1)
                        {
                            DbDictionaryEnumerator LabelDict_enum = LabelDict.GetEnumerator();
                            bool Child_Value = false;
                            while (LabelDict_enum.MoveNext())
                            {
                                if (LabelDict_enum.Key.StartsWith("CHILD"))
                                {
                                    Xrecord Child_X = (Xrecord)LabelDict.GetAt(LabelDict_enum.Key).Open(OpenMode.ForRead);
                                    ResultBuffer Child_Result = Child_X.Data;
                                    // Only the first value of each child record is read, matching
                                    // the single flag that WriteLabel stores.
                                    Child_Value = Convert.ToBoolean(Child_Result.AsArray()[0].Value);
                                    if (Child_Result != null) Child_Result.Dispose();
                                    if (Child_X != null) Child_X.Dispose();
                                    // Children is created on first use if it is still null.
                                    if (thisLabel.Children == null) thisLabel.Children = new Dictionary<string, bool>();
                                    // Remove(0, 5) drops the CHILD prefix; since dictionary keys
                                    // are unique, the stripped names are unique too, and Add does
                                    // not meet a repeat.
                                    thisLabel.Children.Add(LabelDict_enum.Key.Remove(0, 5), Child_Value);
                                }
                            }
                            LabelDict_enum.Dispose();
                        }
                        LabelDict.Dispose();
                        labelReport.Dispose();
                        ParameterRecord.Dispose();
                    }

                    

                    // The direction key chooses the target collection. A key outside the six cases
                    // is read and then dropped, and a repeated name replaces the earlier label
                    // rather than throwing.
                    switch (dicList_enum.Key)
                    {
                        case "TOP":
                            if (obj.Labels_Top.ContainsKey(thisLabel.LabelName))
                            {
                                obj.Labels_Top[thisLabel.LabelName] = thisLabel;
                            }
                            else
                            {
                                obj.Labels_Top.Add(thisLabel.LabelName, thisLabel);
                            }
                            break;
                        case "BOTTOM":
                            if (obj.Labels_Bottom.ContainsKey(thisLabel.LabelName))
                            {
                                obj.Labels_Bottom[thisLabel.LabelName] = thisLabel;
                            }
                            else
                            {
                                obj.Labels_Bottom.Add(thisLabel.LabelName, thisLabel);
                            }
                            break;
                        case "RIGHT":
                            if (obj.Labels_Right.ContainsKey(thisLabel.LabelName))
                            {
                                obj.Labels_Right[thisLabel.LabelName] = thisLabel;
                            }
                            else
                            {
                                obj.Labels_Right.Add(thisLabel.LabelName, thisLabel);
                            }
                            break;
                        case "LEFT":
                            if (obj.Labels_Left.ContainsKey(thisLabel.LabelName))
                            {
                                obj.Labels_Left[thisLabel.LabelName] = thisLabel;
                            }
                            else
                            {
                                obj.Labels_Left.Add(thisLabel.LabelName, thisLabel);
                            }
                            break;
                        case "FRONT":
                            if (obj.Labels_Front.ContainsKey(thisLabel.LabelName))
                            {
                                obj.Labels_Front[thisLabel.LabelName] = thisLabel;
                            }
                            else
                            {
                                obj.Labels_Front.Add(thisLabel.LabelName, thisLabel);
                            }
                            break;
                        case "BACK":
                            if (obj.Labels_Back.ContainsKey(thisLabel.LabelName))
                            {
                                obj.Labels_Back[thisLabel.LabelName] = thisLabel;
                            }
                            else
                            {
                                obj.Labels_Back.Add(thisLabel.LabelName, thisLabel);
                            }
                            break;

                    }
                }

                // Each direction dictionary and its enumerator are released before moving on to
                // the next one.
                ParentDictionary_enum.Dispose();
                ParentDictionary.Dispose();
            }
            dicList_enum.Dispose();
            labelDict.Dispose();
        }
    }
}

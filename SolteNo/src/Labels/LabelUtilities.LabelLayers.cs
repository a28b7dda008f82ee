namespace SolteNo.Labels
{
    using System;
    using Autodesk.AutoCAD.DatabaseServices;

    using SolteNo.Enumerations;
    using SolteNo.Layers;
    using SolteNo.Utilities;
    
    public static partial class LabelUtilities
    {
        
        #region GetLabelLayerID
        public static ObjectId GetLabelLayerID(LayerType FittingLayerType, ObjectId FittingLayerID,
            ObjectType thisFittingType)
        {
            var labelLayerID = FittingLayerID;


            //Derive the likely name of the fitting's default label layer by taking the portion of the fitting's normal layer name the precedes the word "DUCT" and adding "NUMBER" or "TEXT".
            // First, get the prefix of the label layer name and the suffix of it (NUMBER or TEXT).


            #region MEP OBJECTS-----------------------------------------------------------------------------------------


            if (thisFittingType == ObjectType.MEP_Base_Pipe || thisFittingType == ObjectType.MEP_Base_Pipe_Fitting)
            {
                //The Pipe labels will normally be found on the base object; appending a suffix that makes it a "text" layer.
                try
                {
                    using (var _ocTransaction = AcUtilities.StartNewOpenCloseTransaction)
                    using (var _layTable = (LayerTable) _ocTransaction.GetObject(AcUtilities.WorkingDB.LayerTableId, OpenMode.ForRead))
                    using (var _lyr = (LayerTableRecord) _ocTransaction.GetObject(FittingLayerID, OpenMode.ForRead))
                    {
                        //Try it with no hyphen first.
                        if (_layTable.Has(_lyr.Name + "text"))
                        {
                            _ocTransaction.Commit();
                            // Commit is called before returning so the read-only transaction ends
                            // normally rather than being aborted on dispose.
                            return _layTable[_lyr.Name + "text"];
                        }
                        //Try it with a hyphen, next.
                        if (!_layTable.Has(_lyr.Name + "-text"))
                        {
                            // The new layer is created through LayerUtilities rather than this
                            // read-only layer table.
                            LayerUtilities.CreateNewLayer(_lyr.Name + "-text", "cyan", "continuous", "Text Layer");
                        }
                        _ocTransaction.Commit();
                        return _layTable[_lyr.Name + "-text"];
                    }
                }
                catch
                {
                    //If can't get an existing layer--or can't create a new one with the appropriate name for some reason, fallback on the base layer for the label (bad idea, but at least it won't clutter the drawing area)
                    return FittingLayerID;
                }

            }

            #endregion

            #region ALL OTHER OBJECTS-----------------------------------------------------------------------------------


            // From here on the decision rests on the upper-cased enum name of the layer type, not
            // on the layer's actual name.
            string sLayerTypeName = Enum.GetName(typeof (LayerType), FittingLayerType).ToUpper();
            string sLayerType = "TEXT";

            // The order of these tests matters. Each name is matched by the first suffix test it
            // passes, and only the first match strips anything.
            if (sLayerTypeName.EndsWith("DUCT"))
            {
                // Remove(Length - 4) keeps everything before the four-letter suffix. For an
                // 8-character name ending in DUCT, characters 0 to 3 are kept.
                sLayerTypeName = sLayerTypeName.Remove(sLayerTypeName.Length - 4);
            }
            else if (sLayerTypeName.EndsWith("NUMBER"))
            {
                // NUMBER types look up a "NUMBER" layer instead of a "TEXT" one, with the same
                // prefix.
                sLayerType = "NUMBER";
                // Six characters are cut off because "NUMBER" has six letters.
                sLayerTypeName = sLayerTypeName.Remove(sLayerTypeName.Length - 6);
            }
            else if (sLayerTypeName.EndsWith("EQUIP"))
            {
                //added for equipment 10-12-12
                //just leave it as equipment text
            }
            else if (sLayerTypeName.EndsWith("EQUIPTEXT")) //equipment
            {
                // Cutting 4 from a name ending in EQUIPTEXT removes "TEXT" and leaves a name
                // ending in EQUIP.
                sLayerTypeName = sLayerTypeName.Remove(sLayerTypeName.Length - 4);
            }

            else if (sLayerTypeName == "EQUIPMENT")
            {
                //added for equipment 10-12-12                        
                sLayerTypeName = "EQUIP";
            }

            else if (sLayerTypeName.EndsWith("ELEV"))
            {
                //for orphan elevations, put the ELEV text in the ELEVTEXT layer or in the same-named layer; if user has selected the ELEVATION-USEELEVLAYER key it'll go to a layer matching the prefix, but with ELEV-LAYER in place of text.
                sLayerTypeName = sLayerTypeName.Remove(sLayerTypeName.Length - 4); //removes the "ELEV"

                // Both flags default to false, so elevations go to the TEXT layer unless the user
                // has turned one of these settings on.
                bool UseSeparateElevationLayer = UserData.GetBoolean("ELEVATION-USEELEVLAYER", false);
                bool UseSeparateDimElevLayer = UserData.GetBoolean("ELEVATION-USEDIMLAYER", false);
                if (UseSeparateElevationLayer)
                {
                    // GetObjectId is given FittingLayerID as its default, so a missing key should
                    // leave the label on the fitting's layer.
                    labelLayerID = UserData.GetObjectId(sLayerTypeName + "ELEV-LAYER", FittingLayerID);
                }
                else
                {
                    //use the appropriate text layer.
                    labelLayerID = UserData.GetObjectId(sLayerTypeName + "TEXT-LAYER", FittingLayerID);
                }

                //override if they want all the elevs on the separate elev-dim layer.
                if (UseSeparateDimElevLayer)
                {
                    // This runs after the ELEV or TEXT choice and replaces it, so the DIMS layer
                    // wins whenever both settings are on.
                    labelLayerID = UserData.GetObjectId(sLayerTypeName + "DIMS-LAYER", FittingLayerID);
                }

                // A stored id can be null or no longer valid, for example when the layer it named
                // has since gone; either way the fitting's layer is used.
                if (labelLayerID.IsNull || !labelLayerID.IsValid)
                {
                    labelLayerID = FittingLayerID;
                }

                return labelLayerID;
            }

            else if ((sLayerTypeName == "SADIFFUSER") || (sLayerTypeName == "RAGRILLE") ||
                     (sLayerTypeName == "OALOUVER") || (sLayerTypeName == "TAGRILLE") || (sLayerTypeName == "EAGRILLE"))
            {
                //Devices use the duct's text layer.
                bool UseDuctTextForAD = UserData.GetBoolean("USE-DUCTTEXTLAYER-FOR-AIRDISTTEXT", false);
                // Louvers always use their own per-device text layer, whatever the user setting
                // says.
                if (thisFittingType == ObjectType.Louver)
                {
                    UseDuctTextForAD = true;
                }

                if (UseDuctTextForAD)
                {
                    // This switch uses the enum value rather than the upper-cased name. It only
                    // reaches these five cases because of the name test above.
                    switch (FittingLayerType)
                    {
                        case LayerType.SADIFFUSER:
                            // The supply diffuser key is "SALPTEXT", not "SATEXT" as the pattern
                            // of the other four keys would suggest.
                            labelLayerID = UserData.GetObjectId("SALPTEXT-LAYER", FittingLayerID);
                            break;
                        case LayerType.RAGRILLE:
                            labelLayerID = UserData.GetObjectId("RATEXT-LAYER", FittingLayerID);
                            break;
                        case LayerType.OALOUVER:
                            labelLayerID = UserData.GetObjectId("OATEXT-LAYER", FittingLayerID);
                            break;
                        case LayerType.TAGRILLE:
                            labelLayerID = UserData.GetObjectId("TATEXT-LAYER", FittingLayerID);
                            break;
                        case LayerType.EAGRILLE:
                            labelLayerID = UserData.GetObjectId("EATEXT-LAYER", FittingLayerID);
                            break;
                    }
                }
                else
                {
                    // When the user has not asked for per-device layers, all five device kinds
                    // share one air-distribution text layer.
                    labelLayerID = UserData.GetObjectId("AIRDISTTEXT-LAYER", FittingLayerID);
                }


                // The same fallback as for elevations applies when the stored id is null or not
                // valid.
                if (labelLayerID.IsNull || !labelLayerID.IsValid)
                {
                    labelLayerID = FittingLayerID;
                }

                return labelLayerID;
            }
            else if (sLayerTypeName == "MEP_PIPE_LABELS")
            {
                //The special layer called MEP_PIPE_LABELS accepts all MEP Pipe Labels.
                labelLayerID = UserData.GetObjectId("MEP_PIPE_LABELS-LAYER", FittingLayerID);
                if (labelLayerID.IsNull || !labelLayerID.IsValid)
                {
                    labelLayerID = FittingLayerID;
                }
                return labelLayerID;
            }
            //just return the fitting layer for anything else
            else return labelLayerID;


            labelLayerID = UserData.GetObjectId(sLayerTypeName + sLayerType + "-LAYER", FittingLayerID);
            if (labelLayerID.IsNull || !labelLayerID.IsValid)
            {
                labelLayerID = FittingLayerID;
            }
            return labelLayerID;
            #endregion
        }

        /// <summary>
        /// Faster core for the above one, which doesn't require that the XRecord be searched for before being opened.
        /// </summary>
        /// <param name="FittingLayerType">The layertype of the fitting</param>
        /// <param name="FittingLayerID">The ObjectID of the fitting's layer.</param>
        /// <param name="thisFittingType">The ObjectType of the object we're getting the label layer for</param>
        /// <param name="FittingDb">The database in which the object lurks</param>
        /// <returns>The ObjectId of the layertablerecord that should host the label.</returns>
        public static ObjectId GetLabelLayerID(LayerType FittingLayerType, ObjectId FittingLayerID,
            ObjectType thisFittingType, Database FittingDb)
        {
            Database db = FittingDb;
            // The transaction is disposed when this block exits, so every return path below leaves
            // through it whether or not Commit was called.
            using (OpenCloseTransaction ocTrans = db.TransactionManager.StartOpenCloseTransaction())
            {
                ObjectId labelLayerID = FittingLayerID;
                DBDictionary appDictionary;
                DBDictionary labelDictionary = null;

                try
                {
                    appDictionary = (DBDictionary) ocTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                    // When the drawing has no label-standards dictionary, the label stays on the
                    // fitting's own layer and no lookup is tried.
                    if (appDictionary.Contains("dtdsLabelStandards"))
                    {
                        labelDictionary =
                            (DBDictionary) ocTrans.GetObject(appDictionary["dtdsLabelStandards"], OpenMode.ForRead);
                    }
                    else
                    {
                        ocTrans.Commit();
                        return labelLayerID;
                    }
                }
                catch
                {
                    ocTrans.Commit();
                    return labelLayerID;
                }
                // labelLayerID still holds FittingLayerID here; the SetXFromXrecord calls below
                // only replace it when they find a value.
                labelLayerID = FittingLayerID;

                #region MEP OBJECTS-------------------------------------------------------------------------------------

                if (thisFittingType == ObjectType.MEP_Base_Pipe ||
                    thisFittingType == ObjectType.MEP_Base_Pipe_Fitting)
                {
                    //The Pipe labels will normally be found on the base object; appending a suffix that makes it a "text" layer.
                    var _layTable = (LayerTable) ocTrans.GetObject(FittingDb.LayerTableId, OpenMode.ForRead);
                    var _lyr = (LayerTableRecord) ocTrans.GetObject(FittingLayerID, OpenMode.ForRead);

                    //Try it with no hyphen first.
                    if (_layTable.Has(_lyr.Name + "text"))
                        return _layTable[_lyr.Name + "text"];

                    //Try it with a hyphen, next.
                    if (!_layTable.Has(_lyr.Name + "-text"))
                    {
                        LayerUtilities.CreateNewLayer(_lyr.Name + "-text", "cyan", "continuous", "Text Layer");
                    }
                    return _layTable[_lyr.Name + "-text"];
                }
                #endregion
                #region ALL OTHER OBJECTS-------------------------------------------------------------------------------------

                string sLayerTypeName = Enum.GetName(typeof (LayerType), FittingLayerType).ToUpper();
                string sLayerType = "TEXT";

                if (sLayerTypeName.EndsWith("DUCT"))
                {
                    sLayerTypeName = sLayerTypeName.Remove(sLayerTypeName.Length - 4);
                }
                else if (sLayerTypeName.EndsWith("NUMBER"))
                {
                    sLayerType = "NUMBER";
                    sLayerTypeName = sLayerTypeName.Remove(sLayerTypeName.Length - 6);
                }
                else if (sLayerTypeName.EndsWith("EQUIP"))
                {
                    //added for equipment 10-12-12
                    //just leave it as equipment text
                }
                else if (sLayerTypeName.EndsWith("EQUIPTEXT")) //equipment
                {
                    sLayerTypeName = sLayerTypeName.Remove(sLayerTypeName.Length - 4);
                }

                else if (sLayerTypeName == "EQUIPMENT")
                {
                    //added for equipment 10-12-12                        
                    sLayerTypeName = "EQUIP";
                }

                else if (sLayerTypeName.EndsWith("ELEV"))
                {
                    //for orphan elevations, put the ELEV text in the ELEVTEXT layer or in the same-named layer; if user has selected the ELEVATION-USEELEVLAYER key it'll go to a layer matching the prefix, but with ELEV-LAYER in place of text.
                    sLayerTypeName = sLayerTypeName.Remove(sLayerTypeName.Length - 4); //removes the "ELEV"

                    bool UseSeparateElevationLayer = false;
                    // The flag is only changed when the xrecord supplies a value, so a missing key
                    // leaves it false, as the UserData default does in the first overload.
                    SetBooleanFromXrecord(ocTrans, labelDictionary, ref UseSeparateElevationLayer,
                        "ELEVATION-USEELEVLAYER");
                    bool UseSeparateDimElevLayer = false;
                    SetBooleanFromXrecord(ocTrans, labelDictionary, ref UseSeparateDimElevLayer, "ELEVATION-USEDIMLAYER");
                    if (UseSeparateElevationLayer)
                    {
                        // labelLayerID is passed by ref, so a missing xrecord leaves the
                        // FittingLayerID it was given above.
                        SetObjectIdFromXrecord(ocTrans, labelDictionary, ref labelLayerID,
                            sLayerTypeName + "ELEV-LAYER");
                    }
                    else
                    {
                        //use the appropriate text layer.
                        SetObjectIdFromXrecord(ocTrans, labelDictionary, ref labelLayerID,
                            sLayerTypeName + "TEXT-LAYER");
                    }

                    //override if they want all the elevs on the separate elev-dim layer.
                    if (UseSeparateDimElevLayer)
                    {
                        // As in the first overload, this runs last so the DIMS layer overrides the
                        // ELEV or TEXT choice.
                        SetObjectIdFromXrecord(ocTrans, labelDictionary, ref labelLayerID,
                            sLayerTypeName + "DIMS-LAYER");
                    }

                    if (labelLayerID.IsNull || !labelLayerID.IsValid)
                    {
                        labelLayerID = FittingLayerID;
                    }
                    return labelLayerID;
                }


                else if ((sLayerTypeName == "SADIFFUSER") || (sLayerTypeName == "RAGRILLE") ||
                         (sLayerTypeName == "OALOUVER") ||
                         (sLayerTypeName == "TAGRILLE") ||
                         (sLayerTypeName == "EAGRILLE"))
                {
                    //Devices use the duct's text layer.
                    bool UseDuctTextForAD = false;
                    SetBooleanFromXrecord(ocTrans, labelDictionary, ref UseDuctTextForAD,
                        "USE-DUCTTEXTLAYER-FOR-AIRDISTTEXT");
                    // The same rule as the first overload: louvers always use their per-device
                    // text layer.
                    if (thisFittingType == ObjectType.Louver)
                    {
                        UseDuctTextForAD = true;
                    }

                    if (UseDuctTextForAD)
                    {
                        switch (FittingLayerType)
                        {
                            case LayerType.SADIFFUSER:
                                SetObjectIdFromXrecord(ocTrans, labelDictionary, ref labelLayerID, "SALPTEXT-LAYER");
                                break;
                            case LayerType.RAGRILLE:
                                SetObjectIdFromXrecord(ocTrans, labelDictionary, ref labelLayerID, "RATEXT-LAYER");
                                break;
                            case LayerType.OALOUVER:
                                SetObjectIdFromXrecord(ocTrans, labelDictionary, ref labelLayerID, "OATEXT-LAYER");
                                break;
                            case LayerType.TAGRILLE:
                                SetObjectIdFromXrecord(ocTrans, labelDictionary, ref labelLayerID, "TATEXT-LAYER");
                                break;
                            case LayerType.EAGRILLE:
                                SetObjectIdFromXrecord(ocTrans, labelDictionary, ref labelLayerID, "EATEXT-LAYER");
                                break;
                        }
                    }
                    else
                    {
                        SetObjectIdFromXrecord(ocTrans, labelDictionary, ref labelLayerID, "AIRDISTTEXT-LAYER");
                    }


                    if (labelLayerID.IsNull || !labelLayerID.IsValid)
                    {
                        labelLayerID = FittingLayerID;
                    }

                    return labelLayerID;
                }
                else if (sLayerTypeName == "MEP_PIPE_LABELS")
                {
                    //The special layer called MEP_PIPE_LABELS accepts all MEP Pipe Labels.
                    SetObjectIdFromXrecord(ocTrans, labelDictionary, ref labelLayerID, "MEP_PIPE_LABELS-LAYER");
                    if (labelLayerID.IsNull || !labelLayerID.IsValid)
                    {
                        labelLayerID = FittingLayerID;
                    }
                    return labelLayerID;
                }
                    //just return the fitting layer for anything else
                else
                {
                    ocTrans.Commit();
                    return labelLayerID;
                }


                //best to open as little as possible for best performance
                SetObjectIdFromXrecord(ocTrans, labelDictionary, ref labelLayerID, sLayerTypeName + sLayerType + "-LAYER");
                ocTrans.Commit();
                return labelLayerID;
                #endregion
            }
        }

        /// <summary>
        /// Even faster core that accepts the transaction and xrecord dictionaries and call just one transaction for all the layer retrieval
        /// </summary>
        /// <param name="trans">The transaction in which this routine will take place.</param>
        /// <param name="dtJobfileDictionary">The dictionary (xrecord) containing all the label layer standards for this drawing.</param>
        /// <param name="FittingLayerType">The layertype of the fitting</param>
        /// <param name="FittingLayerID">ObjectId of the fitting's layer</param>
        /// <param name="thisFittingType">ObjectType of the object for whom we're getting a label layer.</param>
        /// <param name="FittingDb">The database where all this is occurring.</param>
        /// <returns>The ObjectId of the TableRecord that should hold this object's label.</returns>
        public static ObjectId GetLabelLayerID(OpenCloseTransaction trans, DBDictionary dtJobfileDictionary,
            LayerType FittingLayerType, ObjectId FittingLayerID,
            ObjectType thisFittingType, Database FittingDb)
        {
            // Every path starts from the fitting's layer, so any lookup that finds nothing returns
            // that layer.
            ObjectId labelLayerID = FittingLayerID;

            #region MEP OBJECTS-------------------------------------------------------------------------------------

            if (thisFittingType == ObjectType.MEP_Base_Pipe || thisFittingType == ObjectType.MEP_Base_Pipe_Fitting)
            {
                //The Pipe labels will normally be found on the base object; appending a suffix that makes it a "text" layer.
                var _layTable = (LayerTable) trans.GetObject(FittingDb.LayerTableId, OpenMode.ForRead);
                // FittingLayerID has to be a layer table record in FittingDb; the cast throws
                // otherwise, and this overload has no catch.
                var _lyr = (LayerTableRecord) trans.GetObject(FittingLayerID, OpenMode.ForRead);

                //Try it with no hyphen first.
                if (_layTable.Has(_lyr.Name + "text"))
                    return _layTable[_lyr.Name + "text"];

                //Try it with a hyphen, next.
                if (!_layTable.Has(_lyr.Name + "-text"))
                {
                    LayerUtilities.CreateNewLayer(_lyr.Name + "-text", "cyan", "continuous", "Text Layer");
                }
                return _layTable[_lyr.Name + "-text"];
            }
            #endregion

            #region ALL OTHER OBJECTS-------------------------------------------------------------------------------------
            // The suffix rules below match the other two overloads and should be kept in step with
            // them.
            string sLayerTypeName = Enum.GetName(typeof (LayerType), FittingLayerType).ToUpper();
            string sLayerType = "TEXT";

            if (sLayerTypeName.EndsWith("DUCT"))
            {
                sLayerTypeName = sLayerTypeName.Remove(sLayerTypeName.Length - 4);
            }
            else if (sLayerTypeName.EndsWith("NUMBER"))
            {
                sLayerType = "NUMBER";
                sLayerTypeName = sLayerTypeName.Remove(sLayerTypeName.Length - 6);
            }
            else if (sLayerTypeName.EndsWith("EQUIP"))
            {
                //added for equipment 10-12-12
                //just leave it as equipment text
            }
            else if (sLayerTypeName.EndsWith("EQUIPTEXT")) //equipment
            {
                sLayerTypeName = sLayerTypeName.Remove(sLayerTypeName.Length - 4);
            }

            else if (sLayerTypeName == "EQUIPMENT")
            {
                //added for equipment 10-12-12                        
                sLayerTypeName = "EQUIP";
            }

            else if (sLayerTypeName.EndsWith("ELEV"))
            {
                //for orphan elevations, put the ELEV text in the ELEVTEXT layer or in the same-named layer; if user has selected the ELEVATION-USEELEVLAYER key it'll go to a layer matching the prefix, but with ELEV-LAYER in place of text.
                sLayerTypeName = sLayerTypeName.Remove(sLayerTypeName.Length - 4); //removes the "ELEV"

                bool UseSeparateElevationLayer = false;
                // Settings are read from the caller's dictionary, not from UserData, so results
                // follow the label standards stored in this drawing.
                SetBooleanFromXrecord(trans, dtJobfileDictionary, ref UseSeparateElevationLayer,
                    "ELEVATION-USEELEVLAYER");
                bool UseSeparateDimElevLayer = false;
                SetBooleanFromXrecord(trans, dtJobfileDictionary, ref UseSeparateDimElevLayer, "ELEVATION-USEDIMLAYER");
                if (UseSeparateElevationLayer)
                {
                    SetObjectIdFromXrecord(trans, dtJobfileDictionary, ref labelLayerID,
                        sLayerTypeName + "ELEV-LAYER");
                }
                else
                {
                    //use the appropriate text layer.
                    SetObjectIdFromXrecord(trans, dtJobfileDictionary, ref labelLayerID,
                        sLayerTypeName + "TEXT-LAYER");
                }

                //override if they want all the elevs on the separate elev-dim layer.
                if (UseSeparateDimElevLayer)
                {
                    // The DIMS layer overrides the ELEV or TEXT choice when that flag is set.
                    SetObjectIdFromXrecord(trans, dtJobfileDictionary, ref labelLayerID,
                        sLayerTypeName + "DIMS-LAYER");
                }

                if (labelLayerID.IsNull || !labelLayerID.IsValid)
                {
                    labelLayerID = FittingLayerID;
                }

                return labelLayerID;
            }


            else if ((sLayerTypeName == "SADIFFUSER") || (sLayerTypeName == "RAGRILLE") ||
                     (sLayerTypeName == "OALOUVER") ||
                     (sLayerTypeName == "TAGRILLE") ||
                     (sLayerTypeName == "EAGRILLE"))
            {
                //Devices use the duct's text layer.
                bool UseDuctTextForAD = false;
                SetBooleanFromXrecord(trans, dtJobfileDictionary, ref UseDuctTextForAD,
                    "USE-DUCTTEXTLAYER-FOR-AIRDISTTEXT");
                // Louvers force per-device text layers here as well.
                if (thisFittingType == ObjectType.Louver)
                {
                    UseDuctTextForAD = true;
                }

                if (UseDuctTextForAD)
                {
                    switch (FittingLayerType)
                    {
                        case LayerType.SADIFFUSER:
                            // The key is "SALPTEXT" here too, matching the other overloads.
                            SetObjectIdFromXrecord(trans, dtJobfileDictionary, ref labelLayerID, "SALPTEXT-LAYER");
                            break;
                        case LayerType.RAGRILLE:
                            SetObjectIdFromXrecord(trans, dtJobfileDictionary, ref labelLayerID, "RATEXT-LAYER");
                            break;
                        case LayerType.OALOUVER:
                            SetObjectIdFromXrecord(trans, dtJobfileDictionary, ref labelLayerID, "OATEXT-LAYER");
                            break;
                        case LayerType.TAGRILLE:
                            SetObjectIdFromXrecord(trans, dtJobfileDictionary, ref labelLayerID, "TATEXT-LAYER");
                            break;
                        case LayerType.EAGRILLE:
                            SetObjectIdFromXrecord(trans, dtJobfileDictionary, ref labelLayerID, "EATEXT-LAYER");
                            break;
                    }
                }
                else
                {
                    SetObjectIdFromXrecord(trans, dtJobfileDictionary, ref labelLayerID, "AIRDISTTEXT-LAYER");
                }


                if (labelLayerID.IsNull || !labelLayerID.IsValid)
                {
                    labelLayerID = FittingLayerID;
                }

                return labelLayerID;
            }
            else if (sLayerTypeName == "MEP_PIPE_LABELS")
            {
                //The special layer called MEP_PIPE_LABELS accepts all MEP Pipe Labels.
                SetObjectIdFromXrecord(trans, dtJobfileDictionary, ref labelLayerID, "MEP_PIPE_LABELS-LAYER");
                // This falls back to the fitting's layer when the stored id is null or not valid.
                if (labelLayerID.IsNull || !labelLayerID.IsValid)
                {
                    labelLayerID = FittingLayerID;
                }
                return labelLayerID;
            }
                //just return the fitting layer for anything else
            else
            {
                return labelLayerID;
            }


            //best to open as little as possible for best performance
            SetObjectIdFromXrecord(trans, dtJobfileDictionary, ref labelLayerID, sLayerTypeName + sLayerType + "-LAYER");
            return labelLayerID;
            #endregion
        }
        #endregion
    }
}

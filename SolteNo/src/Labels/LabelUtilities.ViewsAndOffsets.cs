/*
 * Gathers label helpers for duct objects in an AutoCAD drawing. They detect stored label data,
 * look up per-connection length adjustments and number container shapes, and compute elevation
 * offsets from the ELEVATIONOFFSET entry in the "dtdsLabelStandards" dictionary. That offset is
 * read from the working drawing and, for an entity held in another database, from that database
 * and the Z of a matching block reference. DetermineOrientation chains DetermineView,
 * GetLabelPlane and GetViewQuad to encode which side of an object is seen and how the camera's up
 * vector sits on the label plane. The only shared inputs are the working database and the UserData
 * settings.
 */
namespace SolteNo.Labels
{
    using System;
    using System.Globalization;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using Utilities;
    using SolteNo.Enumerations;
    using SyroDexClasses;
    using static SyroDexClasses.DtConnection;

    public static partial class LabelUtilities
    {
        // Helper Functions

        public static bool CheckLabel(DBObject dbObj)
        {
            // Returns true when the object's extension dictionary holds a DTDSDATA or Part3d
            // subdictionary that contains a LABEL entry; any exception while reading leaves the
            // result false.
            bool retVal = false;

            // Objects with no extension dictionary are rejected before any transaction is opened.
            if (dbObj.ExtensionDictionary.IsNull)
                return false;

            Database db = HostApplicationServices.WorkingDatabase;
            using (OpenCloseTransaction oct = db.TransactionManager.StartOpenCloseTransaction())
            {
                try
                {
                    DBDictionary dtdsBaseDictionary = (DBDictionary)oct.GetObject(dbObj.ExtensionDictionary, OpenMode.ForRead);
                    // DTDSDATA is checked first and Part3d only when DTDSDATA is absent, so an
                    // object carrying both, with LABEL only under Part3d, yields false.
                    if (dtdsBaseDictionary.Contains("DTDSDATA"))
                    {
                        DBDictionary dtdsDataDictionary = (DBDictionary)oct.GetObject(dtdsBaseDictionary.GetAt("DTDSDATA"), OpenMode.ForRead);
                        if (dtdsDataDictionary.Contains("LABEL"))
                        {
                            retVal = true;
                        }
                        dtdsDataDictionary.Dispose();
                    }
                    else if (dtdsBaseDictionary.Contains("Part3d"))
                    {
                        DBDictionary part3dDictionary = (DBDictionary)oct.GetObject(dtdsBaseDictionary.GetAt("Part3d"), OpenMode.ForRead);
                        if (part3dDictionary.Contains("LABEL"))
                        {
                            retVal = true;
                        }
                        part3dDictionary.Dispose();
                    }
                    dtdsBaseDictionary.Dispose();
                }
                catch
                {
                }
                // Commit also runs after a swallowed exception; every object here is opened for
                // read, so committing changes no data.
                oct.Commit();
            }
            return retVal;
        }
        public static double GetConnLenAdjust(DuctConnectionType ConnType)
        {
            // Maps a connection type to a length display adjustment from user settings, passing
            // the second argument as the fallback value. For example, DM gives -0.125 and TDC
            // gives -0.25 unless their settings say otherwise. SlipDrive and DriveSlip share one
            // setting, and types not listed return 0.
            switch (ConnType)
            {
                case DuctConnectionType.DM:
                    return UserData.GetDouble("LenDispAdjustDM", -0.125);

                case DuctConnectionType.SlipDrive:
                case DuctConnectionType.DriveSlip:
                    return UserData.GetDouble("LenDispAdjustSD", 0);

                case DuctConnectionType.Slip4:
                    return UserData.GetDouble("LenDispAdjustSS", 0);

                case DuctConnectionType.TDC:
                    return UserData.GetDouble("LenDispAdjustTDC", -0.25);

                case DuctConnectionType.TDF:
                    return UserData.GetDouble("LenDispAdjustTDF", 0);

                case DuctConnectionType.Ward:
                    return UserData.GetDouble("LenDispAdjustWARD", -0.125);
                case DuctConnectionType.Beaded:
                    return UserData.GetDouble("LenDispAdjustBEADED", 0);
                case DuctConnectionType.Crimped:
                    return UserData.GetDouble("LenDispAdjustCRIMPED", 0);
                case DuctConnectionType.Accuflange:
                    return UserData.GetDouble("LenDispAdjustACCUFLANGE", 0);
                case DuctConnectionType.QuickFit:
                    return UserData.GetDouble("LenDispAdjustQUICKFIT", 0);
                case DuctConnectionType.Companion:
                    return UserData.GetDouble("LenDispAdjustCOMPANION", 0);
                case DuctConnectionType.Vanstone:
                    return UserData.GetDouble("LenDispAdjustVANSTONE", 0);
                case DuctConnectionType.EZflange:
                    return UserData.GetDouble("LenDispAdjustEZFLANGE", 0);
                default:
                    return 0;
            }
        }
        public static NumberShape GetContainerShape(DtObject thisDtObjectBase)
        {
            // Stays None if an exception escapes or if connection 1 has a context other than the
            // three handled below.
            NumberShape container = NumberShape.None;
            try
            {
                // Transition types are decided by object type alone; they return before the
                // connection-based logic.
                switch (thisDtObjectBase.ObjectType)
                {
                    case ObjectType.Rect_Round:
                    case ObjectType.Round_Rect:
                        return UserData.GetNumberShape("RectContainer", NumberShape.Circle);
                    case ObjectType.Rect_Spiral:
                    case ObjectType.SpiralToRect:
                        {
                            // Rect/spiral transitions get the spiral container only when
                            // SpiralRectAsSpiralContainer is enabled, otherwise the rectangular
                            // one.
                            if (UserData.GetBoolean("SpiralRectAsSpiralContainer", false))
                                return UserData.GetNumberShape("SpiralContainer", NumberShape.Hex);
                            else
                                return UserData.GetNumberShape("RectContainer", NumberShape.Circle);
                        }
                    case ObjectType.Round_Tap:
                        {
                            try
                            {
                                // A round tap whose name contains SPIRAL in any letter case gets
                                // the spiral container. If reading the name throws (for instance a
                                // null name), the break below sends it on to the connection-based
                                // choice.
                                if (thisDtObjectBase.ObjectName.ToUpper().Contains("SPIRAL"))
                                    return UserData.GetNumberShape("SpiralContainer", NumberShape.Hex);
                                else
                                    return UserData.GetNumberShape("RoundContainer", NumberShape.Square);
                            }
                            catch
                            {
                            }
                            break;
                        }

                }
                // Other types use connection 1's context, so a Spiral context gives
                // SpiralContainer with Hex as fallback. Objects without a connection keyed 1 get
                // the rectangular container.
                if (thisDtObjectBase.Connections.ContainsKey(1))
                {
                    switch (thisDtObjectBase.Connections[1].ConnContext)
                    {
                        case DtConnection.DuctConnectionContext.Rectangular:
                            container = UserData.GetNumberShape("RectContainer", NumberShape.Circle);
                            break;
                        case DtConnection.DuctConnectionContext.Spiral:
                            container = UserData.GetNumberShape("SpiralContainer", NumberShape.Hex);
                            break;
                        case DtConnection.DuctConnectionContext.Round:
                            container = UserData.GetNumberShape("RoundContainer", NumberShape.Square);
                            break;
                    }
                }
                else
                {
                    container = UserData.GetNumberShape("RectContainer", NumberShape.Circle);
                }
            }
            catch
            {
            }
            return container;
        }

        public static double GetElevOffset(Entity thisDtObject, DtObject thisDtObjectbase, ref string ElevationMessage)
        {
            // Returns the working drawing's ELEVATIONOFFSET plus the object's own ElevationOffset,
            // corrected when the entity lives in a different database, and sets ElevationMessage
            // from the object.
            double retVal = 0.0;
            bool OriginalDatabase = false;
            string dvValue = "";
            string dvStr = "";
            double dvOffset = 0.0;
            double dvOriginOffset = 0.0;
            double dvObjectOffset = 0.0;
            double dvBlockOffset = 0.0;

            // For an entity in another database, two extra values are gathered: the Z of a
            // matching block reference in the working drawing, and that database's own
            // ELEVATIONOFFSET.
            if (thisDtObject.Database != HostApplicationServices.WorkingDatabase)
            {
                OriginalDatabase = true;
                using (OpenCloseTransaction oct = AcUtilities.StartNewOpenCloseTransaction)
                {
                    SymbolTable bt = (SymbolTable)oct.GetObject(HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForRead);
                    // A block matches when its name appears, ignoring case, inside the other
                    // database's original file name. Each match with references overwrites
                    // dvBlockOffset, so the last such block wins, using the first reference id
                    // returned.
                    foreach (ObjectId objectId in bt)
                    {
                        BlockTableRecord block = (BlockTableRecord)oct.GetObject(objectId, OpenMode.ForRead);
                        if (thisDtObject.Database.OriginalFileName.ToUpper().Contains(block.Name.ToUpper()))
                        {
                            try
                            {
                                ObjectIdCollection ids = block.GetBlockReferenceIds(true, true);
                                if (ids.Count > 0)
                                {
                                    dvBlockOffset = ((BlockReference)oct.GetObject(ids[0], OpenMode.ForRead)).Position.Z;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    oct.Commit();
                }

                using (OpenCloseTransaction oct = thisDtObject.Database.TransactionManager.StartOpenCloseTransaction())
                {
                    DBDictionary dtdsLabelStandardsDictionary = null;
                    DBDictionary nod = (DBDictionary)oct.GetObject(thisDtObject.Database.NamedObjectsDictionaryId, OpenMode.ForRead);
                    if (nod.Contains("dtdsLabelStandards"))
                    {
                        dtdsLabelStandardsDictionary = (DBDictionary)oct.GetObject(nod.GetAt("dtdsLabelStandards"), OpenMode.ForRead);
                        SetStringFromXrecord(oct, dtdsLabelStandardsDictionary, ref dvStr, "ELEVATIONOFFSET");
                        // Parses with the invariant culture first, then the current culture. For
                        // example, "1,5" fails invariantly but parses as 1.5 under a comma-decimal
                        // culture. If both fail, TryParse leaves 0.
                        if (!double.TryParse(dvStr, NumberStyles.Float, CultureInfo.InvariantCulture, out dvObjectOffset))
                            double.TryParse(dvStr, out dvObjectOffset);
                    }
                    oct.Commit();
                }
            }

            {
                // The working drawing is always read; without the dictionary, dvOffset stays 0.
                Database db = HostApplicationServices.WorkingDatabase;
                using (OpenCloseTransaction oct = db.TransactionManager.StartOpenCloseTransaction())
                {
                    DBDictionary dtdsLabelStandardsDictionary = null;
                    DBDictionary nod = (DBDictionary)oct.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                    if (nod.Contains("dtdsLabelStandards"))
                    {
                        dtdsLabelStandardsDictionary = (DBDictionary)oct.GetObject(nod.GetAt("dtdsLabelStandards"), OpenMode.ForRead);
                        SetStringFromXrecord(oct, dtdsLabelStandardsDictionary, ref dvValue, "ELEVATIONOFFSET");
                        if (!double.TryParse(dvValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dvOffset))
                            double.TryParse(dvValue, out dvOffset);
                    }
                    oct.Commit();
                }
            }
            try
            {
                // If the object has no message but a nonzero offset, one is built from the
                // formatted offset prefixed with "+" (unless already negative) and then "FROM",
                // giving e.g. "FROM+" followed by the label text. ElevConversionType is used
                // unless it is Invalid, in which case CurrConversionType (fallback Imp_Imp)
                // applies.
                dvOriginOffset = thisDtObjectbase.ElevationOffset;
                string dtObjectMessage = thisDtObjectbase.ElevationMessage;
                if (string.IsNullOrEmpty(dtObjectMessage) & dvOriginOffset != 0)
                {
                    ConversionType bCT = UserData.GetConversionType("ElevConversionType", ConversionType.Invalid) == ConversionType.Invalid
                        ? UserData.GetConversionType("CurrConversionType", ConversionType.Imp_Imp)
                        : UserData.GetConversionType("ElevConversionType", ConversionType.Invalid);
                    dtObjectMessage = ConvertToLabel(dvOriginOffset, bCT, FractionDisplayType, UserData.GetDouble("ElevDispRounding", 0.5), true);
                    if (!dtObjectMessage.StartsWith("-"))
                        dtObjectMessage = dtObjectMessage.Insert(0, "+");
                    dtObjectMessage = dtObjectMessage.Insert(0, "FROM");
                }
                // The caller's message is replaced even by an empty object message; only an
                // exception above leaves it unchanged.
                ElevationMessage = dtObjectMessage;
            }
            catch
            {
            }

            // For example, with block Z 0, other-database offset 0 or equal to the working offset
            // 10, and object offset 2, the result is 12. With block Z 4, other offset 6 and
            // working 10, since 4 + 6 == 10 the result is 10 - 4 + 2 = 8. Any mismatch drops the
            // object offset and clears the message (10 or 6 in these cases). The equality checks
            // are exact double comparisons.
            if (OriginalDatabase)
            {
                if (dvBlockOffset == 0)
                {
                    if (dvObjectOffset == dvOffset || dvObjectOffset == 0)
                    {
                        retVal = dvOffset + dvOriginOffset;
                    }
                    else
                    {
                        retVal = dvOffset;
                        ElevationMessage = "";
                    }
                }
                else
                {
                    if (dvBlockOffset + dvObjectOffset == dvOffset)
                    {
                        retVal = dvOffset - dvBlockOffset + dvOriginOffset;
                    }
                    else
                    {
                        retVal = dvOffset - dvBlockOffset;
                        ElevationMessage = "";
                    }
                }
            }
            else
            {
                // Same-database case: the working offset plus the object's own offset.
                retVal = dvOffset + dvOriginOffset;
            }
            return retVal;
        }

        public static double GetElevOffset(Entity thisEntity, ref string ElevationMessage)
        {
            // Same database reading as the DtObject overload, but with no object offset and no
            // message building. ElevationMessage is only cleared here on a mismatch, never set.
            double retVal = 0.0;
            bool OriginalDatabase = false;
            string dvValue = "";
            string dvStr = "";
            double dvOffset = 0.0;
            double dvObjectOffset = 0.0;
            double dvBlockOffset = 0.0;

            if (thisEntity.Database != HostApplicationServices.WorkingDatabase)
            {
                OriginalDatabase = true;
                using (OpenCloseTransaction oct = AcUtilities.StartNewOpenCloseTransaction)
                {
                    SymbolTable bt = (SymbolTable)oct.GetObject(HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForRead);
                    foreach (ObjectId objectId in bt)
                    {
                        BlockTableRecord block = (BlockTableRecord)oct.GetObject(objectId, OpenMode.ForRead);
                        if (thisEntity.Database.OriginalFileName.ToUpper().Contains(block.Name.ToUpper()))
                        {
                            try
                            {
                                ObjectIdCollection ids = block.GetBlockReferenceIds(true, true);
                                if (ids.Count > 0)
                                {
                                    dvBlockOffset = ((BlockReference)oct.GetObject(ids[0], OpenMode.ForRead)).Position.Z;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    oct.Commit();
                }

                using (OpenCloseTransaction oct = thisEntity.Database.TransactionManager.StartOpenCloseTransaction())
                {
                    DBDictionary dtdsLabelStandardsDictionary = null;
                    DBDictionary nod = (DBDictionary)oct.GetObject(thisEntity.Database.NamedObjectsDictionaryId, OpenMode.ForRead);
                    if (nod.Contains("dtdsLabelStandards"))
                    {
                        dtdsLabelStandardsDictionary = (DBDictionary)oct.GetObject(nod.GetAt("dtdsLabelStandards"), OpenMode.ForRead);
                        SetStringFromXrecord(oct, dtdsLabelStandardsDictionary, ref dvStr, "ELEVATIONOFFSET");
                        if (!double.TryParse(dvStr, NumberStyles.Float, CultureInfo.InvariantCulture, out dvObjectOffset))
                            double.TryParse(dvStr, out dvObjectOffset);
                    }
                    oct.Commit();
                }
            }

            {
                Database db = HostApplicationServices.WorkingDatabase;
                using (OpenCloseTransaction oct = db.TransactionManager.StartOpenCloseTransaction())
                {
                    DBDictionary dtdsLabelStandardsDictionary = null;
                    DBDictionary nod = (DBDictionary)oct.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                    if (nod.Contains("dtdsLabelStandards"))
                    {
                        dtdsLabelStandardsDictionary = (DBDictionary)oct.GetObject(nod.GetAt("dtdsLabelStandards"), OpenMode.ForRead);
                        SetStringFromXrecord(oct, dtdsLabelStandardsDictionary, ref dvValue, "ELEVATIONOFFSET");
                        if (!double.TryParse(dvValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dvOffset))
                            double.TryParse(dvValue, out dvOffset);
                    }
                    oct.Commit();
                }
            }
            if (OriginalDatabase)
            {
                // With no block offset, both branches return dvOffset; they differ only in whether
                // the message is cleared.
                if (dvBlockOffset == 0)
                {
                    if (dvObjectOffset == dvOffset || dvObjectOffset == 0)
                    {
                        retVal = dvOffset;
                    }
                    else
                    {
                        retVal = dvOffset;
                        ElevationMessage = "";
                    }
                }
                else
                {
                    // Example: block Z 4, other offset 6 and working offset 10 match, giving 6; a
                    // mismatch also gives 6 but clears the message.
                    if (dvBlockOffset + dvObjectOffset == dvOffset)
                    {
                        retVal = dvOffset - dvBlockOffset;
                    }
                    else
                    {
                        retVal = dvOffset - dvBlockOffset;
                        ElevationMessage = "";
                    }
                }
            }
            else
            {
                retVal = dvOffset;
            }
            return retVal;
        }
        public static ObjectId getLinetypeID(string linetypeName)
        {
            // A default ObjectId (null) is returned when the working drawing's linetype table has
            // no entry of that name, so callers should test IsNull.
            ObjectId retVal = new ObjectId();
            Database db = HostApplicationServices.WorkingDatabase;
            using (OpenCloseTransaction oct = db.TransactionManager.StartOpenCloseTransaction())
            {
                var linetypeTable = (LinetypeTable)oct.GetObject(db.LinetypeTableId, OpenMode.ForRead, false);
                if (linetypeTable.Has(linetypeName))
                {
                    retVal = linetypeTable[linetypeName];
                }
                oct.Commit();
            }
            return retVal;
        }
        public static int[] DetermineOrientation(Vector3d CurrentView, Vector3d AdjustedCameraUp, DtObject thisDtObjectBase)
        {
            // Element 0 is the view code and element 1 the quadrant code, using the numbering in
            // the comments. Both default to 0, so an empty view string reads as TOP and a skipped
            // or unmatched quadrant as FR.
            int[] retVal = new int[2];
            /*
             *  TOP = 0
             *  BOTTOM = 1
             *  LEFT = 2
             *  RIGHT = 3
             *  FRONT = 4
             *  BACK = 5
             */
            string objectView = DetermineView(CurrentView, thisDtObjectBase);
            switch (objectView)
            {
                case "TOP":
                    retVal[0] = 0;
                    break;
                case "BOTTOM":
                    retVal[0] = 1;
                    break;
                case "LEFT":
                    retVal[0] = 2;
                    break;
                case "RIGHT":
                    retVal[0] = 3;
                    break;
                case "FRONT":
                    retVal[0] = 4;
                    break;
                case "BACK":
                    retVal[0] = 5;
                    break;
            }
            /*
             *  FR = 0
             *  FL = 1
             *  L = 2
             *  R = 3
             *  BR = 4
             *  BL = 5
             */
            if (AdjustedCameraUp != new Vector3d(0.0, 0.0, 0.0))
            {
                // The quadrant is computed only for a nonzero camera up vector and a non-null
                // label plane; otherwise element 1 stays 0.
                Plane normalPlane = GetLabelPlane(thisDtObjectBase, objectView, CurrentView);
                if (normalPlane != null)
                {
                    string labelViewQuad = GetViewQuad(AdjustedCameraUp, normalPlane);
                    switch (labelViewQuad)
                    {
                        case "FR":
                            retVal[1] = 0;
                            break;
                        case "FL":
                            retVal[1] = 1;
                            break;
                        case "L":
                            retVal[1] = 2;
                            break;
                        case "R":
                            retVal[1] = 3;
                            break;
                        case "BR":
                            retVal[1] = 4;
                            break;
                        case "BL":
                            retVal[1] = 5;
                            break;
                    }
                }
            }
            return retVal;
        }

        public static string DetermineView(Vector3d CurrentView, DtObject thisDtObjectBase)
        {
            // Equipment-like types and Unknown take their axes from the bounding block: Direction2
            // scaled to unit length is the direction, Direction3 scaled to unit length is the
            // normal, and the base point is the location. All other types use the object's own
            // Normal, Direction and Location.
            Vector3d EntityNormal;
            Vector3d EntityDirection;
            Point3d EntityLocation;
            switch (thisDtObjectBase.ObjectType)
            {
                case ObjectType.Equipment:
                case ObjectType.AirTerminal:
                case ObjectType.AirHandler:
                case ObjectType.LinearDiffuser:
                case ObjectType.AccessDoor:
                case ObjectType.MotorOperatedDamper:
                case ObjectType.DuctHeater:
                case ObjectType.PressureSensor:
                case ObjectType.SmokeDetector:
                case ObjectType.SoundAttenuator_Straight:
                case ObjectType.SoundAttenuator_Elbow:
                case ObjectType.RoofCurb:
                case ObjectType.SoundAttenuator_RoundStraight:
                case ObjectType.SoundAttenuator_RoundElbow:
                case ObjectType.AnchoredAirTerminal:
                case ObjectType.Unknown:
                    {
                        BoundBlock3d boundBlock = thisDtObjectBase.Bounds;
                        EntityDirection = boundBlock.Direction2;
                        EntityDirection = EntityDirection.DivideBy(boundBlock.Direction2.Length);
                        EntityNormal = boundBlock.Direction3;
                        EntityNormal = EntityNormal.DivideBy(boundBlock.Direction3.Length);
                        EntityLocation = boundBlock.BasePoint;
                        break;
                    }
                default:
                    {
                        EntityNormal = thisDtObjectBase.Normal;
                        EntityDirection = thisDtObjectBase.Direction;
                        EntityLocation = thisDtObjectBase.Location;
                        break;
                    }
            }
            // EntityLocation is passed along, but the classification below uses only the two
            // vectors.
            return DetermineView(CurrentView, EntityNormal, EntityDirection, EntityLocation);
        }
        public static string DetermineView(Vector3d CurrentView, Vector3d EntityNormal, Vector3d EntityDirection, Point3d EntityLocation)
        {
            // The windows are half-widths in degrees around each target angle.
            double sideWindow = 10.0;
            double topWindow = 65.0;
            double crossWindow = 70.0;
            string currentView = "";
            // GetAngleTo with a reference vector returns 0 to 2π, measured about that reference
            // axis, converted here to degrees. The second angle is measured about the in-plane
            // axis perpendicular to the direction, and the third is the view projected onto the
            // object's plane, measured from the direction about the normal.
            double cvAngletoNormal = CurrentView.GetAngleTo(EntityNormal, EntityDirection) * (180 / Math.PI);
            double cViewAngletoCross = CurrentView.GetAngleTo(EntityNormal, EntityDirection.RotateBy(Math.PI / 2, EntityNormal)) * (180 / Math.PI);
            double pjCVtoNANDAngletoStartA = CurrentView.ProjectTo(EntityNormal, EntityNormal).GetAngleTo(EntityDirection, EntityNormal) * (180 / Math.PI);
            // TOP needs the normal angle within 65° of 0 and the cross angle within 70° of 0;
            // failing the cross test returns "" rather than falling through to a side. For
            // example, normal 30° with cross 100° gives "". BOTTOM uses the same widths around
            // 180°.
            if ((cvAngletoNormal < topWindow) || (cvAngletoNormal > (360.0 - topWindow)))
            {
                if ((cViewAngletoCross < crossWindow) || (cViewAngletoCross > (360.0 - crossWindow)))
                    currentView = "TOP";
            }
            else if ((cvAngletoNormal < (180.0 + topWindow)) && (cvAngletoNormal > (180.0 - topWindow)))
            {
                if ((cViewAngletoCross < (180.0 + crossWindow)) && (cViewAngletoCross > (180.0 - crossWindow)))
                    currentView = "BOTTOM";
            }
            else
            {
                // Sides come from the projected angle: 10–170 is RIGHT, 190–350 LEFT, below 10 or
                // above 350 BACK, 170–190 FRONT. For example, 90 gives RIGHT and 180 gives FRONT.
                // The ranges do not overlap, so at most one assignment fires, and the exact
                // boundaries 10, 170, 190 and 350 leave "".
                if ((pjCVtoNANDAngletoStartA < (180.0 - sideWindow)) && (pjCVtoNANDAngletoStartA > (sideWindow)))
                    currentView = "RIGHT";
                if ((pjCVtoNANDAngletoStartA < (360.0 - sideWindow)) && (pjCVtoNANDAngletoStartA > (180.0 + sideWindow)))
                    currentView = "LEFT";
                if ((pjCVtoNANDAngletoStartA < (sideWindow)) || (pjCVtoNANDAngletoStartA > (360.0 - sideWindow)))
                    currentView = "BACK";
                if ((pjCVtoNANDAngletoStartA < (180.0 + sideWindow)) && (pjCVtoNANDAngletoStartA > (180.0 - sideWindow)))
                    currentView = "FRONT";
            }
            return currentView;
        }
        public static string GetViewQuad(Vector3d AdjustedCameraUp, Plane LabelPlane)
        {
            // Projects the camera up vector into the label plane, negates it, and measures its
            // angle from the plane's local Y axis about the plane normal, in degrees from 0 to
            // 360.
            string viewQuad = "";
            Vector3d planeNormal = LabelPlane.Normal;
            // Builds the 3D vector of the plane's local Y axis.
            Vector3d labelView = new Vector3d(LabelPlane, new Vector2d(0, 1));
            Vector3d vectorInPlane = AdjustedCameraUp.ProjectTo(LabelPlane.Normal, LabelPlane.Normal);
            double labelViewAngle = (vectorInPlane.Negate().GetAngleTo(labelView, planeNormal) * (180 / Math.PI));
            // Rounding to two decimals lets near-boundary values such as 44.999999 settle to 45,
            // which falls in BR.
            labelViewAngle = Math.Round(labelViewAngle, 2);
            // Sectors: (0,45] is BR, (45,135) R, [135,180] FR, (180,225] FL, (225,315) L, and
            // everything else BL, including exactly 0 and 315. For example, a camera up equal to
            // the plane's Y axis negates to the opposite direction, giving 180 and FR.
            if (labelViewAngle <= 45 && labelViewAngle > 0)
            {
                viewQuad = "BR";
            }
            else if (labelViewAngle < 135 && labelViewAngle > 45)
            {
                viewQuad = "R";
            }
            else if (labelViewAngle <= 180 && labelViewAngle >= 135)
            {
                viewQuad = "FR";
            }
            else if (labelViewAngle <= 225 && labelViewAngle > 180)
            {
                viewQuad = "FL";
            }
            else if (labelViewAngle < 315 && labelViewAngle > 225)
            {
                viewQuad = "L";
            }
            else
            {
                viewQuad = "BL";
            }
            return viewQuad;
        }
    }
}

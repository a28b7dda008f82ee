using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using SolteNo.Enumerations;
using SolteNo.Utilities;
using Autodesk.AutoCAD.Geometry;

namespace SolteNo.Labels
{
    public static partial class LabelUtilities
    {
        /// <summary>
        /// Returns an adjusted vector pointing upward for the current
        /// view on this device, assuming the device's defined view up
        /// vector points toward the top of the logical device.
        /// </summary>
        /// <param name="vd">The ViewportDraw object.
        /// </param>
        /// <returns>The adjusted vector pointing upward.
        /// </returns>

        public static Vector3d PlotAdjustedCameraUp(ViewportDraw vd)
        {
            // Starts from the eye-space Y axis, so after the transform this is the screen's up
            // direction expressed in model coordinates.
            Vector3d up = new Vector3d(0.0, 1.0, 0.0);
            up = up.TransformBy(vd.Viewport.EyeToModelTransform);
            // The plot rotation is applied only while a plot is being generated. On-screen drawing
            // always uses the unrotated view up vector.
            if (vd.Context.IsPlotGeneration)
                switch (Loader.rotation)
                {
                    // Turning the up vector by a negative quarter turn about the view direction
                    // counteracts the paper being rotated a quarter turn. This keeps label text
                    // upright on the plotted sheet.
                    case PlotRotation.Degrees090:  // 90 degrees
                        up = up.RotateBy(-(Math.PI / 2.0), vd.Viewport.ViewDirection);
                        break;
                    // A half turn reverses the up vector, so labels on a sheet plotted upside down
                    // still read upright.
                    case PlotRotation.Degrees180:  // 180 degrees
                        up = up.RotateBy(-Math.PI, vd.Viewport.ViewDirection);
                        break;
                    // Three quarters of a turn back about the view direction keeps labels upright
                    // on a sheet plotted at 270 degrees.
                    case PlotRotation.Degrees270: // 270 degrees
                        up = up.RotateBy(-(Math.PI * 1.5), vd.Viewport.ViewDirection);
                        break;
                }
            return up;
        }

        /// <summary>
        /// Compares two values with some tolerance.
        /// </summary>
        /// <param name="value1">A number</param>
        /// <param name="value2">Another number</param>
        /// <returns>True if the values are equal within the tolerance, false otherwise</returns>
        public static bool Compare2doubles(double value1, double value2)
        {
            // Two NaN values are treated as equal here, although NaN never equals NaN under normal
            // floating-point comparison.
            if (double.IsNaN(value1) && double.IsNaN(value2))
                return true;

            // The tolerance is absolute, not relative. For example, 1.0 and 1.0009 count as equal,
            // but 1.0 and 1.002 do not. The same 0.001 band applies whether the values are large
            // or tiny.
            if (Math.Abs(value1 - value2) > 0.001)
                return false;

            return true;
        }

        /// <summary>
        /// Removes scaling from a transformation matrix
        /// </summary>
        /// <param name="mx">The transformation matrix to adjust</param>
        internal static void RemoveScaling(ref Matrix3d mx)
        {
            // Each of the three upper rows is rescaled to unit length. For example, a row of (2,
            // 0, 0) becomes (1, 0, 0). This removes uniform or per-axis scale while keeping the
            // direction of each row.
            List<Vector3d> normalizedRows = new List<Vector3d>();
            for (int i = 0; i <= 2; i++)
            {
                Vector3d row = new Vector3d(
                  mx[i, 0], mx[i, 1],
                  mx[i, 2]);
                row = row.GetNormal();
                normalizedRows.Add(row);
            }

            // The translation column (mx[i, 3]) and the bottom row are copied unchanged, so the
            // matrix still moves geometry to the same place after scaling is removed.
            double[] newMatrixValues = new double[]
                {normalizedRows[0].X, normalizedRows[0].Y, normalizedRows[0].Z, mx[0, 3],
                 normalizedRows[1].X, normalizedRows[1].Y, normalizedRows[1].Z, mx[1, 3],
                 normalizedRows[2].X, normalizedRows[2].Y, normalizedRows[2].Z, mx[2, 3],
                 mx[3, 0], mx[3, 1], mx[3, 2], mx[3, 3]};

            // The caller's matrix is replaced through the ref parameter rather than returned.
            mx = new Matrix3d(newMatrixValues);
        }

        /// <summary>
        /// Loads the ObjectId value in an Xrecord contained in a specified Dictionary into a reference variable.
        /// </summary>
        /// <param name="trans">The transaction to work within</param>
        /// <param name="ParentDictionary">  The dictionary that contains the Xrecord</param>
        /// <param name="refID">A reference to the ObjectId variable that will receive the value</param>
        /// <param name="XRecName"> The Xrecord name</param>
        private static void SetObjectIdFromXrecord(OpenCloseTransaction trans, DBDictionary ParentDictionary, ref ObjectId refID, string XRecName)
        {
            // When the named entry is absent, refID keeps whatever value the caller passed in.
            // Callers must seed it with their default.
            if (ParentDictionary.Contains(XRecName))
            {
                // Any failure while opening or reading the record is swallowed. In that case refID
                // is left as it was.
                try
                {
                    DBObject tempDbObj = trans.GetObject(ParentDictionary[XRecName], OpenMode.ForRead);

                    if (tempDbObj is Xrecord)
                    {
                        Xrecord tempXrec = (Xrecord)tempDbObj;

                        TypedValue[] aryTypedValues = tempXrec.Data.AsArray();

                        // Only the first TypedValue of the record is read. A first value of
                        // another type leaves refID unchanged.
                        if (aryTypedValues[0].Value is ObjectId)
                            refID = (ObjectId)aryTypedValues[0].Value;

                        tempXrec.Dispose();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Loads the double value in an Xrecord contained in a specified Dictionary into a reference variable.
        /// </summary>
        /// <param name="trans">The transaction to work within</param>
        /// <param name="ParentDictionary">  The dictionary that contains the Xrecord</param>
        /// <param name="refDouble">A reference to the double variable that will receive the value</param>
        /// <param name="XRecName"> The Xrecord name</param>
        private static void SetDoubleFromXrecord(OpenCloseTransaction trans, DBDictionary ParentDictionary, ref double refDouble, string XRecName)
        {
            // This reader has no try/catch, so any exception thrown by GetObject or by reading the
            // data propagates to the caller.
            if (ParentDictionary.Contains(XRecName))
            {
                DBObject tempDbObj = trans.GetObject(ParentDictionary[XRecName], OpenMode.ForRead);

                if (tempDbObj is Xrecord)
                {
                    Xrecord tempXrec = (Xrecord)tempDbObj;

                    TypedValue[] aryTypedValues = tempXrec.Data.AsArray();

                    // The value is taken only when the first entry is already boxed as a double.
                    // Text such as "2.5" is not parsed.
                    if (aryTypedValues[0].Value is double)
                        refDouble = (double)aryTypedValues[0].Value;

                    tempXrec.Dispose();
                }
            }
        }

        /// <summary>
        /// Loads the boolean value in an Xrecord contained in a specified Dictionary into a reference variable.
        /// </summary>
        /// <param name="trans">The transaction to work within</param>
        /// <param name="ParentDictionary">  The dictionary that contains the Xrecord</param>
        /// <param name="refBool">A reference to the boolean variable that will receive the value</param>
        /// <param name="XRecName"> The Xrecord name</param>
        private static void SetBooleanFromXrecord(OpenCloseTransaction trans, DBDictionary ParentDictionary, ref bool refBool, string XRecName)
        {
            if (ParentDictionary.Contains(XRecName))
            {
                DBObject tempDbObj = trans.GetObject(ParentDictionary[XRecName], OpenMode.ForRead);

                if (tempDbObj is Xrecord)
                {
                    Xrecord tempXrec = (Xrecord)tempDbObj;

                    TypedValue[] aryTypedValues = tempXrec.Data.AsArray();

                    // Group code 290 is the DXF boolean code. Values stored under any other code
                    // leave refBool unchanged.
                    if (aryTypedValues[0].TypeCode == (short)DxfCode.Bool)
                    {
                        // Only a value whose text is exactly "0" means false. Every other value
                        // under code 290 means true.
                        if (String.Compare(aryTypedValues[0].Value.ToString(), "0") == 0)
                            refBool = false;
                        else
                            refBool = true;
                    }

                    tempXrec.Dispose();
                }
            }
        }

        /// <summary>
        /// Loads the string value in an Xrecord contained in a specified Dictionary into a reference variable.
        /// </summary>
        /// <param name="trans">The transaction to work within</param>
        /// <param name="ParentDictionary">  The dictionary that contains the Xrecord</param>
        /// <param name="refString">A reference to the string variable that will receive the value</param>
        /// <param name="XRecName"> The Xrecord name</param>
        private static void SetStringFromXrecord(OpenCloseTransaction trans, DBDictionary ParentDictionary, ref string refString, string XRecName)
        {
            // Only the read of the record's data is guarded. An exception from GetObject itself
            // still propagates.
            if (ParentDictionary.Contains(XRecName))
            {
                DBObject tempDbObj = trans.GetObject(ParentDictionary[XRecName], OpenMode.ForRead);
                if (tempDbObj is Xrecord)
                {
                    try
                    {
                        Xrecord tempXrec = (Xrecord)tempDbObj;

                        TypedValue[] aryTypedValues = tempXrec.Data.AsArray();


                        // The value is taken only when the first entry is a string. A first entry
                        // of any other type keeps the caller's value.
                        if (aryTypedValues[0].Value is string)
                            refString = aryTypedValues[0].Value.ToString();

                        tempXrec.Dispose();
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Loads the ObjectId value in an Xrecord contained in a specified Dictionary.
        /// </summary>
        /// <param name="trans"> The current tranaction</param>
        /// <param name="ParentDictionary">  The dictionary that contains the Xrecord</param>
        /// <param name="XRecName">The Xrecord name</param>
        /// <param name="DefaultValue">The value to return if the Xrecord is not found</param>
        /// <returns>The value in the Xrecord, or the DefaultValue parameter if the Xrecord is not found</returns>
        internal static ObjectId GetObjectIdFromXrecord(OpenCloseTransaction trans, DBDictionary ParentDictionary, string XRecName, ObjectId DefaultValue)
        {
            // The default is returned both when the entry is missing and when reading it fails, so
            // callers cannot tell these cases apart.
            ObjectId refID = DefaultValue;

            if (ParentDictionary.Contains(XRecName))
            {
                // Exceptions while reading are swallowed, and the default is then returned.
                try
                {
                    DBObject tempDbObj = trans.GetObject(ParentDictionary[XRecName], OpenMode.ForRead);
                    if (tempDbObj is Xrecord)
                    {
                        Xrecord tempXrec = (Xrecord)tempDbObj;

                        TypedValue[] aryTypedValues = tempXrec.Data.AsArray();

                        if (aryTypedValues[0].Value is ObjectId)
                            refID = (ObjectId)aryTypedValues[0].Value;

                        tempXrec.Dispose();
                    }
                }
                catch
                {
                }
            }
            return refID;
        }

        /// <summary>
        /// Loads the double value in an Xrecord contained in a specified Dictionary
        /// </summary>
        /// <param name="trans"> The current tranaction</param>
        /// <param name="ParentDictionary">  The dictionary that contains the Xrecord </param>
        /// <param name="XRecName">The Xrecord name</param>
        /// <param name="DefaultValue">The value to return if the Xrecord is not found</param>
        /// <returns>The value in the Xrecord, or the DefaultValue parameter if the Xrecord is not found</returns>
        internal static double GetDoubleFromXrecord(OpenCloseTransaction trans, DBDictionary ParentDictionary, string XRecName, double DefaultValue)
        {
            // Unlike the ObjectId and string getters, this one lets exceptions from opening or
            // reading the record reach the caller.
            double returnDouble = DefaultValue;

            if (ParentDictionary.Contains(XRecName))
            {
                DBObject tempDbObj = trans.GetObject(ParentDictionary[XRecName], OpenMode.ForRead);

                if (tempDbObj is Xrecord)
                {
                    Xrecord tempXrec = (Xrecord)tempDbObj;

                    TypedValue[] aryTypedValues = tempXrec.Data.AsArray();

                    if (aryTypedValues[0].Value is double)
                        returnDouble = (double)aryTypedValues[0].Value;

                    tempXrec.Dispose();
                }
            }

            return returnDouble;
        }

        /// <summary>
        /// Loads the boolean value in an Xrecord contained in a specified Dictionary
        /// </summary>
        /// <param name="trans"> The current tranaction</param>
        /// <param name="ParentDictionary">  The dictionary that contains the Xrecord </param>
        /// <param name="XRecName">The Xrecord name</param>
        /// <param name="DefaultValue">The value to return if the Xrecord is not found</param>
        /// <returns>The value in the Xrecord, or the DefaultValue parameter if the Xrecord is not found</returns>
        internal static bool GetBooleanFromXrecord(OpenCloseTransaction trans, DBDictionary ParentDictionary, string XRecName, bool DefaultValue)
        {
            bool returnBool = DefaultValue;

            if (ParentDictionary.Contains(XRecName))
            {
                DBObject tempDbObj = trans.GetObject(ParentDictionary[XRecName], OpenMode.ForRead);

                if (tempDbObj is Xrecord)
                {
                    Xrecord tempXrec = (Xrecord)tempDbObj;

                    TypedValue[] aryTypedValues = tempXrec.Data.AsArray();

                    // The same rule as SetBooleanFromXrecord applies: only group code 290 counts,
                    // and only the text "0" is false.
                    if (aryTypedValues[0].TypeCode == (short)DxfCode.Bool)
                    {
                        if (String.Compare(aryTypedValues[0].Value.ToString(), "0") == 0)
                            returnBool = false;
                        else
                            returnBool = true;
                    }

                    tempXrec.Dispose();
                }
            }

            return returnBool;
        }

        /// <summary>
        /// Loads the string value in an Xrecord contained in a specified Dictionary
        /// </summary>
        /// <param name="trans"> The current tranaction</param>
        /// <param name="ParentDictionary">  The dictionary that contains the Xrecord</param>
        /// <param name="XRecName">The Xrecord name</param>
        /// <param name="DefaultValue">The value to return if the Xrecord is not found</param>
        /// <returns>The value in the Xrecord, or the DefaultValue parameter if the Xrecord is not found</returns>
        internal static string GetStringFromXrecord(OpenCloseTransaction trans, DBDictionary ParentDictionary, string XRecName, string DefaultValue)
        {
            // The default is kept when the entry is missing, when it is not an Xrecord, or when
            // its first value is not a string.
            string returnString = DefaultValue;

            if (ParentDictionary.Contains(XRecName))
            {
                DBObject tempDbObj = trans.GetObject(ParentDictionary[XRecName], OpenMode.ForRead);
                if (tempDbObj is Xrecord)
                {
                    try
                    {
                        Xrecord tempXrec = (Xrecord)tempDbObj;

                        TypedValue[] aryTypedValues = tempXrec.Data.AsArray();


                        if (aryTypedValues[0].Value is string)
                            returnString = aryTypedValues[0].Value.ToString();

                        tempXrec.Dispose();
                    }
                    catch
                    {
                    }
                }
            }
            return returnString;
        }

        /// <summary>
        /// Sets a double value from an Xrecord contained in the jobfile's dictionary
        /// </summary>
        /// <param name="trans">The current trasaction</param>
        /// <param name="JobfileDictionary">The dictionary holding the Xrecord</param>
        /// <param name="TextHeightAt48">The variable which receives the value</param>
        public static void SetPipeAnnoTextHeightValues(OpenCloseTransaction trans, DBDictionary JobfileDictionary, ref double TextHeightAt48)
        {
            // "3.5" is the default used when the jobfile has no PIPE-LABEL-TEXT-HEIGHT entry.
            string refString = "3.5";
            LabelUtilities.SetStringFromXrecord(trans, JobfileDictionary, ref refString, "PIPE-LABEL-TEXT-HEIGHT");
            // The stored height is kept as text and read with a decimal point first, then in the
            // machine's own form. If both fail, TextHeightAt48 is 0 rather than the default.
            if (!double.TryParse(refString, NumberStyles.Float, CultureInfo.InvariantCulture, out TextHeightAt48))
                double.TryParse(refString, out TextHeightAt48);
        }

        /// <summary>
        /// Gets the ObjectId of the preferred text style for adding routing labels
        /// </summary>
        /// <param name="CreateIfNotFound">If the preferred text style isn't found in the database, shall one be created?</param>
        /// <param name="FittingDb">The database to to look in for the text style</param>
        /// <returns>The ObjectId of the text style</returns>
        public static ObjectId GetLabelTextStyleID(bool CreateIfNotFound, Database FittingDb)
        {
            ObjectId TextStyleID = ObjectId.Null;
            Database db = FittingDb;
            using (OpenCloseTransaction trans = db.TransactionManager.StartOpenCloseTransaction())
            {
                // SIMPFRAC is used when the drawing has no label-standards dictionary or no
                // DUCTFONT entry.
                string textFont =  "SIMPFRAC";

                // A missing "dtdsLabelStandards" key throws from the indexer. The catch then
                // leaves textFont at its default.
                try
                {
                    DBDictionary namesDict = (DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                    DBDictionary dtJobfileDictionary = (DBDictionary)trans.GetObject(namesDict["dtdsLabelStandards"], OpenMode.ForRead);
                    SetStringFromXrecord(trans, dtJobfileDictionary, ref textFont, "DUCTFONT");
                }
                catch
                {
                }
                // The match is case-insensitive, and any font other than the two known names maps
                // to FontType.Other. This sets shared state that later label drawing reads.
                switch (textFont.ToUpper())
                {
                    case "SIMPFRAC":
                        CurrEnablerFont = SolteNo.Utilities.FontHelper.FontType.SimpFrac;
                        break;
                    case "ARCHSTYL":
                        CurrEnablerFont =SolteNo.Utilities.FontHelper.FontType.ArchStyle;
                        break;
                    default:
                        CurrEnablerFont = SolteNo.Utilities.FontHelper.FontType.Other;
                        break;
                }
                // The text style table is opened for read only. It is upgraded only if a new style
                // has to be added.
                TextStyleTable DBTextStyleTbl = (TextStyleTable)trans.GetObject(db.TextStyleTableId,
                                                                                    OpenMode.ForRead);
                if (DBTextStyleTbl.Has("sm-text3D"))
                {
                    TextStyleID = DBTextStyleTbl["sm-text3D"];
                    TextStyleTableRecord tblTxtStyleRec = (TextStyleTableRecord)trans.GetObject(DBTextStyleTbl["sm-text3D"],
                                                                                     OpenMode.ForRead);

                    // An existing "sm-text3D" style is forced back to a 0.75 width factor every
                    // time this runs. Changes made to it in the drawing are overwritten.
                    if (tblTxtStyleRec.XScale != 0.75)
                    {
                        try
                        {
                            // The record is opened for write just long enough to change it, then
                            // returned to read. A failure to upgrade, such as a locked document,
                            // is ignored and the old value stays.
                            tblTxtStyleRec.UpgradeOpen();
                            tblTxtStyleRec.XScale = 0.75;
                            tblTxtStyleRec.DowngradeOpen();
                        }
                        catch
                        {
                        }
                    }
                    // This comparison is against the upper-cased file name, so it matches only
                    // when textFont and ".SHX" already have the same case as the stored name
                    // upper-cased.
                    if (tblTxtStyleRec.FileName.ToUpper() != (textFont + ".SHX"))
                    {
                        try
                        {
                            tblTxtStyleRec.UpgradeOpen();
                            tblTxtStyleRec.FileName = textFont + ".shx";
                            tblTxtStyleRec.DowngradeOpen();
                        }
                        catch
                        {
                        }
                    }
                    // In an OpenCloseTransaction, edits to the style are kept only once it is
                    // committed. Every branch therefore ends with a commit.
                    trans.Commit();
                }
                else
                {
                    // When CreateIfNotFound is false and no style exists, the method returns
                    // ObjectId.Null.
                    if (CreateIfNotFound)
                    {
                        try
                        {
                            TextStyleTableRecord textStyleRecord = new TextStyleTableRecord();

                            textStyleRecord.Name = "sm-text3D";
                            textStyleRecord.FileName = textFont + ".shx";

                            // The font descriptor has an empty typeface, so the style uses the SHX
                            // file named in FileName.
                            FontDescriptor fontDescriptor = new FontDescriptor("", false,
                                                                               false, 1, 0);
                            textStyleRecord.Font = fontDescriptor;
                            // A new style gets the same 0.75 width factor that existing styles are
                            // forced to, with a 4.0 text size. It is annotative, so its size
                            // follows the annotation scale.
                            textStyleRecord.XScale = 0.75;
                            textStyleRecord.TextSize = 4.0;
                            textStyleRecord.Annotative = AnnotativeStates.True;

                            DBTextStyleTbl.UpgradeOpen();
                            DBTextStyleTbl.Add(textStyleRecord);

                            // The new record must be registered with the transaction so it is kept
                            // when the transaction commits.
                            trans.AddNewlyCreatedDBObject(textStyleRecord, true);

                            trans.Commit();

                            // The ObjectId is read only after the record has been added to the
                            // table, because before that it has no id.
                            TextStyleID = textStyleRecord.ObjectId;
                        }
                        catch
                        {
                            // If creation fails, the transaction is still committed and Null is
                            // returned.
                            trans.Commit();
                        }
                    }
                    else
                        trans.Commit();
                }
            }
            return TextStyleID;
        }

        /// <summary>
        /// Gets the ObjectId of the preferred text style for adding routing labels
        /// </summary>
        /// <param name="trans">The transaction to work within</param>
        /// <param name="FittingDb">The database to to look in for the text style</param>
        /// <param name="dtJobfileDictionary">The jobfile dictionary</param>
        /// <param name="CreateIfNotFound">If the preferred text style isn't found in the database, shall one be created?</param>
        /// <returns>The ObjectId of the text style</returns>
        public static ObjectId GetLabelTextStyleID(OpenCloseTransaction trans, DBDictionary dtJobfileDictionary, bool CreateIfNotFound, Database FittingDb)
        {
            // This overload works inside the caller's transaction and never commits. The caller
            // must commit for any style change or new style to be kept.
            ObjectId TextStyleID = ObjectId.Null;
            string textFont = "SIMPFRAC";

            // A null jobfile dictionary is allowed and means the default SIMPFRAC font is used.
            if (dtJobfileDictionary != null)
            {
                SetStringFromXrecord(trans, dtJobfileDictionary, ref textFont, "DUCTFONT");
            }
            switch (textFont.ToUpper())
            {
                case "SIMPFRAC":
                    CurrEnablerFont = SolteNo.Utilities.FontHelper.FontType.SimpFrac;
                    break;
                case "ARCHSTYL":
                    CurrEnablerFont = SolteNo.Utilities.FontHelper.FontType.ArchStyle;
                    break;
                default:
                    CurrEnablerFont = SolteNo.Utilities.FontHelper.FontType.Other;
                    break;
            }
            TextStyleTable DBTextStyleTbl = (TextStyleTable)trans.GetObject(FittingDb.TextStyleTableId,
                                                                                OpenMode.ForRead);
            // The existing style is brought to the same width factor and font file as in the other
            // overload.
            if (DBTextStyleTbl.Has("sm-text3D"))
            {
                TextStyleID = DBTextStyleTbl["sm-text3D"];
                TextStyleTableRecord tblTxtStyleRec = (TextStyleTableRecord)trans.GetObject(DBTextStyleTbl["sm-text3D"],
                                                                                    OpenMode.ForRead);

                if (tblTxtStyleRec.XScale != 0.75)
                {
                    try
                    {
                        tblTxtStyleRec.UpgradeOpen();
                        tblTxtStyleRec.XScale = 0.75;
                        tblTxtStyleRec.DowngradeOpen();
                    }
                    catch
                    {
                    }
                }
                if (tblTxtStyleRec.FileName.ToUpper() != (textFont + ".SHX"))
                {
                    try
                    {
                        tblTxtStyleRec.UpgradeOpen();
                        tblTxtStyleRec.FileName = textFont + ".shx";
                        tblTxtStyleRec.DowngradeOpen();
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                // If creation fails, the exception is swallowed and ObjectId.Null is returned.
                if (CreateIfNotFound)
                {
                    try
                    {
                        TextStyleTableRecord textStyleRecord = new TextStyleTableRecord();

                        textStyleRecord.Name = "sm-text3D";
                        textStyleRecord.FileName = textFont + ".shx";

                        FontDescriptor fontDescriptor = new FontDescriptor("", false,
                                                                           false, 1, 0);
                        textStyleRecord.Font = fontDescriptor;
                        textStyleRecord.XScale = 0.75;
                        textStyleRecord.TextSize = 4.0;
                        textStyleRecord.Annotative = AnnotativeStates.True;

                        DBTextStyleTbl.UpgradeOpen();
                        DBTextStyleTbl.Add(textStyleRecord);

                        // The record is added to the caller's transaction. It is kept only if the
                        // caller commits.
                        trans.AddNewlyCreatedDBObject(textStyleRecord, true);

                        TextStyleID = textStyleRecord.ObjectId;
                    }
                    catch
                    {
                    }
                }
            }
            return TextStyleID;
        }

        /// <summary>
        /// Gets the type of the layer.
        /// </summary>
        /// <param name="FittingLayerId">The fitting layer id.</param>
        /// <returns></returns>
        public static LayerType GetLayerType(ObjectId FittingLayerId)
        {
            // Undefined is returned when no layer setting matches FittingLayerId.
            LayerType ltype = LayerType.Undefined;
            // Each enum name is looked up as "<NAME>-LAYER" in the user settings. The first enum
            // value whose stored layer id matches wins, so enum order decides which type is chosen
            // if two settings share a layer.
            foreach (var val in Enum.GetValues(typeof(LayerType)))
            {
                string name = val.ToString().ToUpper();
                if (UserData.GetObjectId(name + "-LAYER", ObjectId.Null) == FittingLayerId)
                {
                    //FLEX IS DUCT so flip it
                    if (name.Contains("FLEX"))
                    {
                        // A FLEX layer is reported as the matching DUCT type. This requires every
                        // FLEX enum name to have a DUCT counterpart with the same spelling, or
                        // Enum.Parse throws.
                        name = name.Replace("FLEX", "DUCT");
                    }
                    ltype = (LayerType)Enum.Parse(typeof(LayerType), name);
                    break;
                }
            }
            return ltype;
        }

        /// <summary>
        /// Gets the type of the layer.
        /// </summary>
        /// <param name="FittingLayerId">The Id of the fitting label layer.</param>
        /// <param name="FittingDb">The database with fittings.</param>
        public static LayerType GetLayerType(ObjectId FittingLayerId, Database FittingDb)
        {
            // This overload reads the layer ids from the drawing's own label-standards dictionary
            // instead of the user settings.
            LayerType ltype = LayerType.Undefined;
            Database db = FittingDb;
            using (OpenCloseTransaction trans = db.TransactionManager.StartOpenCloseTransaction())
            {
                DBDictionary namesDict;
                DBDictionary dtJobfileDictionary = null;
                try
                {
                    namesDict = (DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                    // A drawing without the "dtdsLabelStandards" dictionary always yields
                    // Undefined.
                    if (namesDict.Contains("dtdsLabelStandards"))
                    {
                        dtJobfileDictionary = (DBDictionary)trans.GetObject(namesDict["dtdsLabelStandards"], OpenMode.ForRead);
                    }
                    else
                    {
                        // The transaction is committed before the early return so it is ended the
                        // same way as on the normal path.
                        trans.Commit();
                        return LayerType.Undefined;
                    }
                }
                catch
                {
                    trans.Commit();
                    return LayerType.Undefined;
                }

                foreach (var val in Enum.GetValues(typeof(LayerType)))
                {
                    string name = val.ToString().ToUpper();
                    // The id is reset to Null before each lookup, so a missing entry compares as
                    // Null rather than carrying over the previous enum value's id.
                    ObjectId layerId = ObjectId.Null;
                    SetObjectIdFromXrecord(trans, dtJobfileDictionary, ref layerId, name + "-LAYER");
                    if (layerId == FittingLayerId)
                    {
                        //FLEX IS DUCT so flip it
                        if (name.Contains("FLEX"))
                        {
                            name = name.Replace("FLEX", "DUCT");
                        }
                        ltype = (LayerType)Enum.Parse(typeof(LayerType), name);
                        break;
                    }
                }
                // Nothing is modified here. The commit just ends the read-only transaction
                // consistently.
                trans.Commit();
            }
            return ltype;
        }

        /// <summary>
        /// Gets the type of the layer.
        /// </summary>
        /// <param name="FittingLayerId">The fitting layer id.</param>
        /// <param name="trans">The current tranaction.</param>
        /// <param name="FittingDb">The database with fittings.</param>
        /// <param name="dtJobfileDictionary">The jobfile dictionary</param>
        public static LayerType GetLayerType(OpenCloseTransaction trans, DBDictionary dtJobfileDictionary, ObjectId FittingLayerId, Database FittingDb)
        {
            // This overload uses the caller's transaction and dictionary and does not commit.
            // dtJobfileDictionary must not be null, because the lookup reads from it directly.
            LayerType ltype = LayerType.Undefined;

            foreach (var val in Enum.GetValues(typeof(LayerType)))
            {
                string name = val.ToString().ToUpper();
                ObjectId layerId = ObjectId.Null;
                // The same first-match and FLEX-to-DUCT rules apply as in the other overloads.
                SetObjectIdFromXrecord(trans, dtJobfileDictionary, ref layerId, name + "-LAYER");
                if (layerId == FittingLayerId)
                {
                    //FLEX IS DUCT so flip it
                    if (name.Contains("FLEX"))
                    {
                        name = name.Replace("FLEX", "DUCT");
                    }
                    ltype = (LayerType)Enum.Parse(typeof(LayerType), name);
                    break;
                }
            }
            return ltype;
        }
    }
}

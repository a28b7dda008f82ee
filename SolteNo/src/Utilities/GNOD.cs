/*
 * Stores single values as Xrecords in a DBDictionary that the caller passes, inside the caller's
 * transaction. Each call creates the Xrecord if its name is missing and returns whether the record
 * was created or its stored value differs from the new one. SetString, SetDouble, SetBoolean and
 * SetObjectId each write one typed value. Their overloads that take a UserData key copy a value
 * into UserData first and then call the base method. The dictionary must be open for write
 * whenever an Xrecord has to be added.
 */
using System;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using SolteNo;


namespace SolteNo.Utilities
{
    public class GNOD
    {
        public const string DtDictionaryName = "dtdsLabelStandards";
        public const string PipeMenuDictionaryName = "PipeMenuNODEntries";
        public const string SolteNoNODName = "SolteNoNOD";
        /// <summary>
        /// Any failure in the try, such as a missing name or a record with no data, falls into the
        /// catch. The catch puts a fresh Xrecord under that name and reports true.
        /// </summary>
        public static bool SetString(Transaction Trans, DBDictionary ParentDictionary, string XrecName, string XrecValue)
        {
            // CREATE XRECORD
            bool NeedsUpdate = false;
            Xrecord NODXrec = null;

            try
            {
                NODXrec = (Xrecord)Trans.GetObject(ParentDictionary[XrecName], OpenMode.ForWrite);
                // The comparison is case-sensitive, so "Abc" replacing "abc" counts as a change.
                if (string.Compare(XrecValue, NODXrec.Data.AsArray()[0].Value.ToString(), false) != 0) NeedsUpdate = true;
            }
            catch
            {
                NODXrec = new Xrecord();
                ParentDictionary.SetAt(XrecName, NODXrec);
                Trans.AddNewlyCreatedDBObject(NODXrec, true);
                NeedsUpdate = true;
            }
            // The data is rewritten even when it is unchanged and afterwards holds one text value,
            // dropping any other entries; the return value only reports the difference.
            NODXrec.Data
                = new ResultBuffer(new TypedValue((int)DxfCode.XTextString, XrecValue));
            NODXrec.Dispose();
            return NeedsUpdate;

        }
        /// <summary>
        /// The UserData copy happens before the dictionary write, so it stays even if that write
        /// throws; a null or empty key skips it.
        /// </summary>
        public static bool SetString(Transaction Trans, DBDictionary ParentDictionary, string XrecName, string XrecValue, string UserDataKeyToUpdate)
        {
            if (!string.IsNullOrEmpty(UserDataKeyToUpdate)) UserData.SetString(UserDataKeyToUpdate, XrecValue);
            return SetString(Trans, ParentDictionary, XrecName, XrecValue);
        }

        /// <summary>
        /// The int is stored as its text, e.g. 12 as "12", while UserData gets the int itself.
        /// </summary>
        public static bool SetString(Transaction Trans, DBDictionary ParentDictionary, string XrecName, int XrecValue, string UserDataKeyToUpdate)
        {
            if (!string.IsNullOrEmpty(UserDataKeyToUpdate)) UserData.SetInt(UserDataKeyToUpdate, XrecValue);
            return SetString(Trans, ParentDictionary, XrecName, XrecValue.ToString());
        }

        /// <summary>
        /// This and the following overloads copy a separately given value to UserData, which can
        /// differ from the text written. They do not check the key for null or empty.
        /// </summary>
        public static bool SetString(Transaction Trans, DBDictionary ParentDictionary, string XrecName, string XrecValue, string UserDataKeyToUpdate, int UserDataValue)
        {
            UserData.SetInt(UserDataKeyToUpdate, UserDataValue);
            return SetString(Trans, ParentDictionary, XrecName, XrecValue);
        }

        public static bool SetString(Transaction Trans, DBDictionary ParentDictionary, string XrecName, string XrecValue, string UserDataKeyToUpdate, double UserDataValue)
        {
            UserData.SetDouble(UserDataKeyToUpdate, UserDataValue);
            return SetString(Trans, ParentDictionary, XrecName, XrecValue);
        }

        public static bool SetString(Transaction Trans, DBDictionary ParentDictionary, string XrecName, string XrecValue, string UserDataKeyToUpdate, SolteNo.Enumerations.ConversionType UserDataValue)
        {
            UserData.SetConversionType(UserDataKeyToUpdate, UserDataValue);
            return SetString(Trans, ParentDictionary, XrecName, XrecValue);
        }

        public static bool SetString(Transaction Trans, DBDictionary ParentDictionary, string XrecName, string XrecValue, string UserDataKeyToUpdate, SolteNo.Enumerations.NumberShape UserDataValue)
        {
            UserData.SetNumberShape(UserDataKeyToUpdate, UserDataValue);
            return SetString(Trans, ParentDictionary, XrecName, XrecValue);
        }

        public static bool SetString(Transaction Trans, DBDictionary ParentDictionary, string XrecName, string XrecValue, string UserDataKeyToUpdate, SolteNo.Enumerations.FractionType UserDataValue)
        {
            UserData.SetFractionType(UserDataKeyToUpdate, UserDataValue);
            return SetString(Trans, ParentDictionary, XrecName, XrecValue);
        }

        public static bool SetString(Transaction Trans, DBDictionary ParentDictionary, string XrecName, string XrecValue, string UserDataKeyToUpdate, SolteNo.Utilities.FontHelper.FontType UserDataValue)
        {
            UserData.SetFontType(UserDataKeyToUpdate, UserDataValue);
            return SetString(Trans, ParentDictionary, XrecName, XrecValue);
        }

        public static bool SetDouble(Transaction Trans, DBDictionary ParentDictionary, string XrecName, double XrecValue)
        {
            // CREATE XRECORD
            bool NeedsUpdate = false;
            Xrecord NODXrec = null;

            try
            {
                NODXrec = (Xrecord)Trans.GetObject(ParentDictionary[XrecName], OpenMode.ForWrite);
                double curVal = System.Convert.ToDouble(NODXrec.Data.AsArray()[0].Value);

                if (Math.Abs(XrecValue - curVal) > .0001) NeedsUpdate = true;

            }
            catch
            {
                NODXrec = new Xrecord();
                ParentDictionary.SetAt(XrecName, NODXrec);
                Trans.AddNewlyCreatedDBObject(NODXrec, true);
                NeedsUpdate = true;
            }
            NODXrec.Data
                = new ResultBuffer(new TypedValue((int)DxfCode.Real, XrecValue));
            NODXrec.Dispose();
            return NeedsUpdate;

        }

        /// <summary>
        /// Same mirroring as the string overload, with the double written both to UserData and to
        /// the record.
        /// </summary>
        public static bool SetDouble(Transaction Trans, DBDictionary ParentDictionary, string XrecName, double XrecValue, string UserDataKeyToUpdate)
        {
            if (!string.IsNullOrEmpty(UserDataKeyToUpdate)) UserData.SetDouble(UserDataKeyToUpdate, XrecValue);
            return SetDouble(Trans, ParentDictionary, XrecName, XrecValue);
        }

        /// <summary>
        /// The stored value is read as text. "0", and "False" or "F" in any letter case, count as
        /// false; anything else, such as "1" or "Yes", counts as true. The new value is then
        /// written as a Bool.
        /// </summary>
        public static bool SetBoolean(Transaction Trans, DBDictionary ParentDictionary, string XrecName, bool XrecValue)
        {
            // CREATE XRECORD
            bool NeedsUpdate = false;
            Xrecord NODXrec = null;
            bool CurrVal;

            try
            {
                NODXrec = (Xrecord)Trans.GetObject(ParentDictionary[XrecName], OpenMode.ForWrite);
                string CurStr = NODXrec.Data.AsArray()[0].Value.ToString();
                CurrVal = false;
                if (string.Compare(CurStr, "0") == 0) { CurrVal = false; }
                else if (string.Compare(CurStr, "False", true) == 0) { CurrVal = false; }
                else if (string.Compare(CurStr, "F", true) == 0) { CurrVal = false; }
                else { CurrVal = true; }
                if (XrecValue != CurrVal) NeedsUpdate = true;
            }
            catch
            {
                NODXrec = new Xrecord();
                ParentDictionary.SetAt(XrecName, NODXrec);
                Trans.AddNewlyCreatedDBObject(NODXrec, true);
                NeedsUpdate = true;
            }
            NODXrec.Data
                = new ResultBuffer(new TypedValue((int)DxfCode.Bool, XrecValue));
            NODXrec.Dispose();
            return NeedsUpdate;
        }

        public static bool SetBoolean(Transaction Trans, DBDictionary ParentDictionary, string XrecName, bool XrecValue, string UserDataKeyToUpdate)
        {
            if (!string.IsNullOrEmpty(UserDataKeyToUpdate)) UserData.SetBoolean(UserDataKeyToUpdate, XrecValue);
            return SetBoolean(Trans, ParentDictionary, XrecName, XrecValue);
        }

        /// <summary>
        /// The existing id is not compared, so this reports true only when the Xrecord is created;
        /// an existing record gets the new id and reports false.
        /// </summary>
        public static bool SetObjectId(Transaction Trans, DBDictionary ParentDictionary, string XrecName, ObjectId XrecValue)
        {
            // CREATE XRECORD
            bool NeedsUpdate = false;
            Xrecord NODXrec = null;

            try
            {
                NODXrec = (Xrecord)Trans.GetObject(ParentDictionary[XrecName], OpenMode.ForWrite);
            }
            catch
            {
                NODXrec = new Xrecord();
                ParentDictionary.SetAt(XrecName, NODXrec);
                Trans.AddNewlyCreatedDBObject(NODXrec, true);
                NeedsUpdate = true;
            }
            NODXrec.Data
                = new ResultBuffer(new TypedValue((int)DxfCode.HardPointerId, XrecValue));
            NODXrec.Dispose();
            return NeedsUpdate;
        }

        /// <summary>
        /// UserData gets the id before the dictionary write, unless the key is null or empty.
        /// </summary>
        public static bool SetObjectId(Transaction Trans, DBDictionary ParentDictionary, string XrecName, ObjectId XrecValue, string UserDataKeyToUpdate)
        {
            if (!string.IsNullOrEmpty(UserDataKeyToUpdate)) UserData.SetObjectId(UserDataKeyToUpdate, XrecValue);
            return SetObjectId(Trans, ParentDictionary, XrecName, XrecValue);
        }

    }
}

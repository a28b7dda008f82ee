/*
 * A string-to-string dictionary that comes preloaded with property names, each set to an empty
 * string or a default value. The context constructor first adds a common set of keys for most
 * object kinds, then the keys for the given kind. Equality compares the entries with any string
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolteNo.SyroDexClasses
{
    public class PropsCollection : Dictionary<string, string>
    {
        /// <summary>
        /// With no context, the collection gets the common status keys plus the three UserProperty
        /// keys, but not Submittal or Vendor.
        /// </summary>
        public PropsCollection()
            : base()
        {
            if (this.Count != 0)
                this.Clear();
            this.Add("SystemName", "");
            this.Add("Construction", "");
            this.Add("Manufacturer", "");
            this.Add("Model", "");
            this.Add("Special", "");
            this.Add("DrawDate", "");
            this.Add("StatusDate", "");
            this.Add("Status", "");
            this.Add("Accessories", "");
            this.Add("Package", "");
            this.Add("UserProperty1", "");
            this.Add("UserProperty2", "");
            this.Add("UserProperty3", "");
        }
        public PropsCollection(DtObject.DtObjectContext objContext)
        {
            if (this.Count != 0)
                this.Clear();
            // Mep_Fitting, Mep_Pipe and Opening skip the common keys. Opening adds SystemName,
            // DrawDate, StatusDate and Status itself, and Dictionary.Add throws on a duplicate
            // key.
            if((objContext != DtObject.DtObjectContext.Mep_Fitting) && (objContext != DtObject.DtObjectContext.Mep_Pipe) && (objContext != DtObject.DtObjectContext.Opening))
            {
                this.Add("SystemName", "");
                this.Add("Construction", "");
                this.Add("Manufacturer", "");
                this.Add("Model", "");
                this.Add("Special", "");
                this.Add("DrawDate", "");
                this.Add("StatusDate", "");
                this.Add("Status", "");
                this.Add("Accessories", "");
                this.Add("Package", "");
                this.Add("Submittal", "");
                this.Add("Vendor", "");
            }
            // Base, Fitting, Equipment, Grille, Linear and Opening each add their own keys. Any
            // other context keeps only the common keys, and Mep_Fitting and Mep_Pipe end up empty.
            switch (objContext)
            {
                case DtObject.DtObjectContext.Base:
                    this.Add("UserProperty1", "");
                    this.Add("UserProperty2", "");
                    this.Add("UserProperty3", "");
                    break;
                case DtObject.DtObjectContext.Fitting:
                    this.Add("Pressure", "");
                    this.Add("MaterialName", "");
                    this.Add("MaterialGauge", "");
                    // Liner and insulation keys start as "None" and "0" instead of an empty
                    // string.
                    this.Add("LinerType", "None");
                    this.Add("LinerThickness", "0");    //Not used
                    this.Add("InsulationThickness", "0");
                    this.Add("PieceNumber", "");
                    this.Add("FittingStyle", "");
                    this.Add("Longseam1", "");
                    this.Add("Longseam2", "");
                    this.Add("Goreseam1", "");
                    this.Add("UserProperty1", "");
                    this.Add("UserProperty2", "");
                    this.Add("UserProperty3", "");
                    this.Add("InnerWallMaterialGauge", "");
                    this.Add("InnerWallPerforated", "");
                    this.Add("DoubleWallLinerWeight", "");
                    this.Add("Specification", "");
                    break;
                case DtObject.DtObjectContext.Equipment:
                    this.Add("Pressure", "");
                    this.Add("MaterialName", "");
                    this.Add("MaterialGauge", "");
                    this.Add("LinerType", "None");
                    this.Add("LinerThickness", "0");    //Not used
                    this.Add("InsulationThickness", "0");
                    this.Add("PieceNumber", "");
                    this.Add("Options", "");    //Like blades in CFD
                    this.Add("Style", "");  //Like model in CFD
                    this.Add("RoomName", "");
                    this.Add("RoomNumber", "");
                    this.Add("CFM", "");
                    this.Add("UserProperty1", "");
                    this.Add("UserProperty2", "");
                    this.Add("UserProperty3", "");
                    break;
                case DtObject.DtObjectContext.Grille:
                    this.Add("Style", "");
                    this.Add("RoomName", "");
                    this.Add("RoomNumber", "");
                    this.Add("Code", "");
                    this.Add("CFM", "");
                    this.Add("ThrowDirection", "");
                    this.Add("Mark", "");
                    this.Add("NeckSize", "");
                    this.Add("FaceSize", "");
                    this.Add("Size", "");
                    this.Add("Finish", "");
                    this.Add("HoleOpening", "");
                    this.Add("UserProperty1", "");
                    this.Add("UserProperty2", "");
                    this.Add("UserProperty3", "");
                    break;
                case DtObject.DtObjectContext.Linear:
                    this.Add("Style", "");
                    this.Add("RoomName", "");
                    this.Add("RoomNumber", "");
                    this.Add("Code", "");
                    this.Add("CFM", "");
                    this.Add("ThrowDirection", "");
                    this.Add("Mark", "");
                    this.Add("Width", "");
                    this.Add("Length", "");
                    this.Add("NumberSlots", "");
                    this.Add("Border", "");
                    this.Add("EndTreatment", "");
                    this.Add("Active", "");
                    this.Add("Plenum", "");
                    this.Add("InletSize", "");
                    this.Add("Damper", "");
                    this.Add("Finish", "");
                    this.Add("HoleOpeningWidth", "");
                    this.Add("HoleOpeningLength", "");
                    this.Add("UserProperty1", "");
                    this.Add("UserProperty2", "");
                    this.Add("UserProperty3", "");
                    break;
                case DtObject.DtObjectContext.Opening:
                    this.Add("SystemName", "");
                    this.Add("OpeningSize", "");
                    this.Add("StructuralType", "");
                    this.Add("OpeningType", "");                    
                    this.Add("DrawDate", "");
                    this.Add("StatusDate", "");
                    this.Add("EquipmentWeight", "");
                    this.Add("Status", "");
                    break;
                // Contexts without a case here add nothing more.
                default:
                    break;
            }
        }
        /// <summary>
        /// Two collections are equal when the other object is a Dictionary&lt;string,string&gt;
        /// with the same number of keys and the same value for each of this collection's keys.
        /// </summary>
        public override bool Equals(object obj)
        {
            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            Dictionary<string,string> p;
            try
            {
                // A failed cast, such as another dictionary type, is caught and reported as not
                // equal.
                p = (Dictionary<string,string>)obj;
            }
            catch
            {
                return false;
            }

            // Return true if the fields match:
            if (this.Keys.Count != p.Keys.Count)
                return false;
            try
            {
                foreach (string key in this.Keys)
                {
                    // Values are compared as ordinary string equality. A key missing from the
                    // other dictionary throws on lookup, and that is caught below as not equal.
                    if (this[key] != p[key])
                        return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}

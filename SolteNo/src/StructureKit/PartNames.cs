/*
 * Maps user-facing part names to the part classes in SolteNo.StructureKit.Parts and supplies fixed
 * lists of names grouped by role: hangers, braces, openings and point types. The static dic map is
 * the only two-way lookup: GetTypeOf goes from name to Type, GetNameOf goes back, and GetNames
 * lists every key. The other list methods return hard-coded arrays that do not consult dic, so
 * their entries are not guaranteed to be keys of it. Nothing changes the map after its static
 * initialiser runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolteNo.StructureKit.Parts;

namespace SolteNo.StructureKit
{
    public static class PartNames
    {
        #region fields

        /// <summary>
        /// Each of the 31 keys names a distinct type, so GetNameOf and GetTypeOf invert each other
        /// over these names. Keys must match exactly, including case, spaces and hyphens.
        /// </summary>
        private static Dictionary<string, Type> dic = new Dictionary<string,Type>
        {
            {"Angle",typeof(Angle)},
            {"Brace Arm",typeof(BraceArm)},
            {"Channel",typeof(Channel)},
            {"C-Clamp",typeof(CClamp)},
            {"Clevis",typeof(Clevis)},
            {"Clevis Band",typeof(ClevisBand)},
            {"Concrete Beam",typeof(ConcreteBeam)},
            {"Concrete Column",typeof(ConcreteColumn)},
            {"Concrete Insert",typeof(ConcreteInsert)},
            {"DLH-Joist",typeof(DLHJoist)},
            {"Equipment Pad",typeof(EquipmentPad)},
            {"Hanger",typeof(Hanger)},
            {"Hinged Brace",typeof(HingedBrace)},
            {"Hole Opening",typeof(HoleOpening)},
            {"IBeam",typeof(IBeam)},
            {"K-Joist",typeof(KJoist)},
            {"KCS-Joist",typeof(KCSJoist)},
            {"LH-Joist",typeof(LHJoist)},
            {"Lintel T",typeof(LintelT)},
            {"Rect Tube",typeof(RectTube)},
            {"Rod",typeof(Rod)},
            {"Rod with Strut",typeof(RodWithStrut)},
            {"Rod with Angle",typeof(RodWithAngle)},
            {"Solid Brace",typeof(SolidBrace)},
            {"Strap",typeof(Strap)},
            {"Strap Band",typeof(StrapBand)},
            {"Tab",typeof(Tab)},
            {"Trapeze Band",typeof(TrapezeBand)},
            {"Alrovik",typeof(Alrovik)},
            {"Wire",typeof(Wire)},
            {"Wire Wrap",typeof(WireWrap)}
        };

        #endregion 

        #region methods

        /// <summary>
        /// Copies the keys into a new array sized to the map; the order is whatever the Dictionary
        /// enumeration yields.
        /// </summary>
        public static string[] GetNames()
        {
            string[] names = new string[dic.Count];
            int i = 0;
            foreach (KeyValuePair<string, Type> pair in dic)
            {
                names[i] = pair.Key;
                i++;
            }
            return names;
        }

        /// <summary>
        /// Returns 24 of the map's names; the ones left out are Brace Arm, C-Clamp, Concrete
        /// Insert, Equipment Pad, Hanger, Hinged Brace and Hole Opening.
        /// </summary>
        public static string[] GetPartNamesForUserDefinedSizes()
        {
            return new string[] {"Angle","Channel","Clevis","Clevis Band","Concrete Beam",
                "Concrete Column","DLH-Joist","IBeam","K-Joist","KCS-Joist","LH-Joist","Lintel T",
                "Rect Tube","Rod","Rod with Strut","Rod with Angle","Solid Brace","Strap",
                "Strap Band","Tab","Trapeze Band","Alrovik","Wire","Wire Wrap"}; 
        }

        /// <summary>
        /// Like every list method here, this builds a new array on each call, so a caller may
        /// change it without affecting later calls.
        /// </summary>
        public static string[] GetLinearPartNames()
        {
            string[] arr = new string[]
            {"Angle","Channel","IBeam","Concrete Beam","K-Joist",
                "KCS-Joist","LH-Joist","Lintel T","DLH-Joist","Rod",
                "Rod with Strut","Rod with Angle","Strap" , "Rect Tube", "Alrovik" , "Wire" };
            return arr;
        }

        public static string[] GetHangerArmNames()
        {
            return new string[] { "Rod", "Rod with Strut", "Rod with Angle", "Wire", "Strap" };
        }

        public static string[] GetHangerLowerSingleNames()
        {
            return new string[] { "Strap Band", "Strap Foot", "Trapeze Band", "Wire Wrap", "Clevis", "Clevis Band", "Tab" };
        }

        public static string[] GetHangerLowerDoubleNames()
        {
            return new string[] { "Angle", "Alrovik", "Channel", "Rect Tube" };
        }

        public static string[] GetBraceArmItemNames()
        {
            return new string[] { "Angle","Wire" };
        }

        public static string[] GetBraceAttachmentNames()
        {
            return new string[] { "Solid Brace" };
        }

        public static string[] GetBraceTypeNames()
        {
            return new string[] { "Transverse", "Longitudinal" };
        }

        /// <summary>
        /// Any value other than the exact strings Longitudinal or Transverse, including null, falls
        /// through to the two-entry default list. For example, "Transverse" gives three styles,
        /// while "transverse" gives the default two.
        /// </summary>
        public static string[] GetBraceTypeStyleNames(string braceType)
        {
            if (braceType == "Longitudinal")
                return new string[] { "1 Arm - Front and Back", "2 Arm - Front and Back", "2 Arm - Front","2 Arm - Back" };
            if (braceType == "Transverse")
                return new string[] { "1 Arm - Interior and Exterior", "2 Arm - Interior", "2 Arm - Exterior" };
            return new string[] { "1 Arm - Isolated", "1 Arm - Interior and Exterior" };
        }

        public static string[] GetHangerLowerMiscNames()
        {
            return new string[] {"Angle", "Channel","Alrovik", "Trapeze Band",
                "Rect Tube"};
        }

        /// <summary>
        /// Returns the singles followed by the doubles, 7 + 4 = 11 names; no duplicates are
        /// removed, though the two lists share none.
        /// </summary>
        public static string[] GetHangerLowerNames()
        {
            List<string> names = new List<string>(GetHangerLowerSingleNames());
            names.AddRange(GetHangerLowerDoubleNames());
            return names.ToArray();
        }

        public static string[] GetHangerUpperNames()
        {
            return new string[] { "C-Clamp" };
        }

        public static string[] GetOpeningNames()
        {
            return new string[]{"Wrapped","Unwrapped","Grease","Louver", "Roof Duct"};
        }

        public static string[] GetPointTypes()
        {
            return new string[] { "Control", "DuctHanger", "PipeHanger" };
        }

        /// <summary>
        /// Returns the first key whose type matches; an unknown or null type gives null.
        /// ContainsValue and the loop may each scan the whole map.
        /// </summary>
        public static string GetNameOf(Type t)
        {
            if(dic.ContainsValue(t))
            {
                foreach(KeyValuePair<string,Type> pair in dic)
                {
                    if(pair.Value == t)
                    {
                        return pair.Key;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Exact, case-sensitive lookup; an unknown name gives null, while a null name makes
        /// ContainsKey throw ArgumentNullException.
        /// </summary>
        public static Type GetTypeOf(string s)
        {
            if (dic.ContainsKey(s))
            {
                return dic[s];
            }

            return null;
        }

        #endregion
    }
}

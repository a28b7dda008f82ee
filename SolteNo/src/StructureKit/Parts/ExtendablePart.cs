using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SolteNo.StructureKit.Parts
{
    /// <summary>
    /// An extension on the Part3d class to allow the part to be extended by adding two optional sections on either end 
    /// </summary>
    /// <remarks>Contains variables <c>Extension1</c> and <c>Extension2</c> to host the distances of the two extensions </remarks>
    public class ExtendablePart : Part3d
    {
        /// <summary>
        /// All extensions default to 0, so a new part is just its base Length.
        /// </summary>
        public ExtendablePart()
        {
            Dims.Add("Extension 1", 0);
            Dims.Add("Extension 2", 0);
            Dims.Add("Extension Angle 1", 0);
            Dims.Add("Extension Angle 2", 0);
            Dims.Add("Secondary Length 1", 0);
            Dims.Add("Secondary Length 2", 0);
        }

        /// <summary>
        /// Returns or sets the <c>Extension1</c> length
        /// </summary>
        public double Extension1 { get { return Dims["Extension 1"]; } set { Dims["Extension 1"] = value; } }
        /// <summary>
        /// Returns or sets the <c>Extension2</c> length
        /// </summary>
        public double Extension2 { get { return Dims["Extension 2"]; } set { Dims["Extension 2"] = value; } }
        public double ExtensionAngle1 { get { return Dims["Extension Angle 1"]; } set { Dims["Extension Angle 1"] = value; } }
        public double ExtensionAngle2 { get { return Dims["Extension Angle 2"]; } set { Dims["Extension Angle 2"] = value; } }
        public double SecondaryLength1 { get { return Dims["Secondary Length 1"]; } set { Dims["Secondary Length 1"] = value; } }
        public double SecondaryLength2 { get { return Dims["Secondary Length 2"]; } set { Dims["Secondary Length 2"] = value; } }

        /// <summary>
        /// Sum of magnitudes, so a negative dim still adds length; with Length 100 and extensions 6
        /// and -4 it gives 110.
        /// </summary>
        public virtual double TotalLength
        {
            get
            {
                // The extension angle values are added as lengths; the secondary lengths are not
                // included.
                return (Math.Abs(this.Length)
                    + Math.Abs(this.Extension1)
                    + Math.Abs(this.Extension2)
                    + Math.Abs(this.ExtensionAngle1)
                    + Math.Abs(this.ExtensionAngle2));
            }
        }
    }
}

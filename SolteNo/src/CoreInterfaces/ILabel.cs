using System.Collections.Generic;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace SolteNo.CoreInterfaces
{
    using Enumerations;
    using CoreClasses;

    /// <summary>
    /// A labelled part. It has label sets keyed by string for each of six sides, plus free-form
    /// properties and its placement.
    /// </summary>
    public interface ILabel
    {

        #region Collections
        /// <summary>
        /// Collection of top spool labels
        /// </summary>
        Dictionary<string, SyncLabel> Labels_Top { get; set; }
        /// <summary>
        ///  Collection of bottom spool labels
        /// </summary>
        Dictionary<string, SyncLabel> Labels_Bottom { get; set; }
        /// <summary>
        /// Collection of left spool labels
        /// </summary>
        Dictionary<string, SyncLabel> Labels_Left { get; set; }
        /// <summary>
        /// Collection of right spool labels
        /// </summary>
        Dictionary<string, SyncLabel> Labels_Right { get; set; }
        /// <summary>
        /// Collection of front spool labels
        /// </summary>
        Dictionary<string, SyncLabel> Labels_Front { get; set; }
        /// <summary>
        /// Collection of back spool labels
        /// </summary>
        Dictionary<string, SyncLabel> Labels_Back { get; set; }
        /// <summary>
        /// Collection of associated properies
        /// </summary>
        Dictionary<string, string> Props { get; set; }
        #endregion

        string PartName { get; }
        ObjectId ObjId { get; set; }
        Point3d Location { get; set; }
        Vector3d Direction { get; set; }
        Vector3d Normal { get; set; }
        BoundBlock3d Bounds { get; set; }
    }
}

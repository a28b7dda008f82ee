using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using SolteNo.Enumerations;
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using ap = Autodesk.AutoCAD.ApplicationServices;

namespace SolteNo.Utilities
{
    public static class AcUtilities
    {
        #region Static Properties

        private static AcadVersionEnum _AcadVersion;
        public static AcadVersionEnum AcadVersion
        {
            get
            {
                return _AcadVersion;
            }
            set
            {
                _AcadVersion = value;
            }
        }

        #endregion
        #region Dynamic Property Methods

        /// <summary>
        /// Returns the document in the active window; the properties below depend on it.
        /// </summary>
        public static Autodesk.AutoCAD.ApplicationServices.Document ActiveDoc
        {
            get
            {
                return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            }
        }

        /// <summary>
        /// This returns the Editor Object in the current drawing
        /// </summary>
        public static Editor ActiveEditor
        {
            get
            {
                return ActiveDoc.Editor;
            }
        }

        /// <summary>
        /// This returns the Working Database in the current drawing
        /// </summary>
        public static Database WorkingDB
        {
            get
            {
                return HostApplicationServices.WorkingDatabase;
            }
        }

        /// <summary>
        /// This returns the TransactionManager for the working database
        /// </summary>
        public static TransactionManager TransMan
        {
            get
            {
                return WorkingDB.TransactionManager;
            }
        }

        /// <summary>
        /// This returns a new transaction in the working database
        /// </summary>
        public static Transaction StartNewTransaction
        {
            // Each read starts a new transaction, so the caller owns it and must dispose of it.
            get
            {
                return TransMan.StartTransaction();
            }
        }

        /// <summary>
        /// This returns a new OpenCloseTransaction in the working database
        /// </summary>
        public static OpenCloseTransaction StartNewOpenCloseTransaction
        {
            get
            {
                return TransMan.StartOpenCloseTransaction();
            }
        }

        /// <summary>
        /// This returns the Active Documents Name with file path
        /// </summary>
        public static string ActiveDocNameAndPath
        {
            get
            {
                string fullFilePath = "";

                // Get our current host application reference
                HostApplicationServices hs = HostApplicationServices.Current;

                try
                {
                    // FindFile resolves the document name to a full path; if it throws, the
                    // working database's file name is used instead.
                    fullFilePath = hs.FindFile(AcUtilities.ActiveDoc.Name, AcUtilities.ActiveDoc.Database, FindFileHint.Default);
                }
                catch
                {
                    fullFilePath = HostApplicationServices.WorkingDatabase.Filename;
                }
                return fullFilePath;
            }
        }

        #endregion
        #region Static Methods

        /// <summary>
        /// The text is written as given, so callers add their own leading newline.
        /// </summary>
        public static void EditorWriteMessage(string MessageToWrite)
        {
            ActiveEditor.WriteMessage(MessageToWrite);
        }

        public static void ZoomToObject(Entity ent)
        {
            try
            {

                using (Transaction trans = AcUtilities.StartNewOpenCloseTransaction)
                {
                    using (ViewTableRecord CurrentView = AcUtilities.ActiveEditor.GetCurrentView())
                    {
                        // Builds the plane-to-world transform of the current view from its
                        // direction, target and twist; inverting it below maps world points into
                        // view coordinates, where the view's width, height and centre are
                        // expressed.
                        Matrix3d worldToPlane = Matrix3d.PlaneToWorld(CurrentView.ViewDirection);
                        worldToPlane = Matrix3d.Displacement(CurrentView.Target - Point3d.Origin) * worldToPlane;
                        worldToPlane = Matrix3d.Rotation(-CurrentView.ViewTwist, CurrentView.ViewDirection, CurrentView.Target) * worldToPlane;
                        // The order of steps matters: the twist rotation is applied after the
                        // displacement to the target, so the inverse undoes them in reverse order.
                        worldToPlane = worldToPlane.Inverse();

                        // Extents are taken in world coordinates, so they must be transformed
                        // before their X and Y can be compared with the view size.
                        Extents3d extents3d = ent.GeometricExtents;
                        extents3d.TransformBy(worldToPlane);

                        double curViewRatio = (CurrentView.Width / CurrentView.Height);
                        double extWidth = extents3d.MaxPoint.X - extents3d.MinPoint.X;
                        double extHeight = extents3d.MaxPoint.Y - extents3d.MinPoint.Y;
                        // Widens the height to keep the view's aspect ratio when the object is
                        // wider than the view. For a 2:1 view and an object 10 wide by 2 high, the
                        // height becomes 5.
                        if (extWidth > (extHeight * curViewRatio))
                            extHeight = extWidth / curViewRatio;

                        // Centre the view on the middle of the zoom to area
                        Point2d newCenter = new Point2d((extents3d.MaxPoint.X + extents3d.MinPoint.X) / 2,
                                                          (extents3d.MaxPoint.Y + extents3d.MinPoint.Y) / 2);

                        // Finally, apply the changes to the current view and make sure to
                        // enlarge it a bit to make some space around the objects zoomed to
                        CurrentView.Height = extHeight * 5;
                        // Both sizes are multiplied by 5, so an object 10 by 5 gives a view 50 by
                        // 25 and leaves room around it.
                        CurrentView.Width = extWidth * 5;
                        CurrentView.CenterPoint = newCenter;



                        // The changed view has no effect on screen until it is passed back to the
                        // editor.
                        AcUtilities.ActiveEditor.SetCurrentView(CurrentView);

                        // Commit your changes and thats it
                        trans.Commit();
                    }


                }
            }
            catch (System.Exception)
            {
                // Any failure, such as an entity with no geometric extents, only writes a message
                // and leaves the view unchanged.
                AcUtilities.ActiveEditor.WriteMessage("\nZoom and Focus failed!  Canceling.");
                return;
            }


        }
        #endregion
    }
}

/*
 * Changes how structural parts are shown: beams and joists can be drawn as single centre lines,
 * and hole openings get a cross in their outline or a filled plan rectangle. WorldDraw converts
 * the entity to a part, draws the line or cross, and returns false so ViewportDraw runs.
 * ViewportDraw converts the entity again, draws the filled rectangle for non-vertical openings,
 * and then draws the part's labels for the side facing the view. Label drawing reads cached user
 * settings, the viewport's annotation scale and the part layer's visibility before drawing each
 * enabled label.
 */
using System;
using SolteNo.StructureKit.Parts;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace SolteNo.DrawOverrules
{
    using Enumerations;

    using StructureKit;
    using System.Collections.Generic;
    using StructureKit.Parts;
    using Utilities;
    using CoreClasses;
    using CoreInterfaces;
    using Labels;

    /// <summary>
    /// Overrule for structural part entities; one shared instance is handed out by theOverrule.
    /// </summary>
    public class ILabelDrawOverrule : DrawableOverrule
    {
        static ILabelDrawOverrule thisInstance = new ILabelDrawOverrule();

        /// <summary>
        /// Looked up once when the class is first used, so this id belongs to whichever drawing was
        /// open at that moment.
        /// </summary>
        internal static ObjectId Hidden2Id = LabelUtilities.getLinetypeID("Hidden2");
        internal static bool LookupStuff = true;
        bool WriteDebug = false;

        public static ILabelDrawOverrule theOverrule { get { return thisInstance; } }

        public override bool WorldDraw(Drawable drawable, WorldDraw wd)
        {
            Part3d part = EntityIO.EntityToPart((Entity)drawable);

            // In line mode a recognised beam or joist is drawn only as a line from its location
            // along its direction for its length. Returning true keeps the solid's own graphics
            // and the ViewportDraw labels from being drawn.
            if (Loader.DrawStructureAsLines )
            {
                bool recognize = false;
                if (part is IBeam || part is Joist) { recognize = true; }
                if (recognize)
                {
                    Point3d insert = part.Location;
                    Point3d end = insert + (part.Direction * part.Length);
                    Line line = new Line(insert, end);
                    line.LayerId = part.LayerID;
                    // The drawable is cast to Solid3d here, so this path assumes beam and joist
                    // entities are solids.
                    line.Color = ((Solid3d)drawable).Color;
                    wd.Geometry.Draw(line);
                    line.Dispose();
                    return true;
                }
            }

            if (part is HoleOpening)
            {
                HoleOpening opening = (HoleOpening)part;
                // Only vertical openings are crossed here; horizontal ones get a filled rectangle
                // in ViewportDraw instead.
                if (opening.IsVertical)
                {
                    //cross through the opening outline, pulled in to the circle for round openings
                    Vector3d widthDir = opening.Normal.RotateBy(-Math.PI / 2, opening.Direction);
                    // Builds the four corners of the opening's end face: from the location, half
                    // the depth along the normal, half the width sideways, then the full length
                    // along the direction.
                    Point3d topRight = opening.Location + opening.Normal * (opening.Depth / 2);
                    topRight += widthDir * (opening.Width / 2);
                    topRight += opening.Direction * opening.Length;
                    Point3d topLeft = topRight + widthDir.Negate() * opening.Width;
                    Point3d botLeft = topLeft + opening.Normal.Negate() * opening.Depth;
                    Point3d botRight = topRight + opening.Normal.Negate() * opening.Depth;

                    if (opening.IsRound)
                    {
                        Vector3d diagA = topRight.GetVectorTo(botLeft); diagA = diagA.GetNormal();
                        Vector3d diagB = topLeft.GetVectorTo(botRight); diagB = diagB.GetNormal();
                        double inset = (Math.Sqrt(opening.Width * opening.Width + opening.Depth * opening.Depth) - opening.Width) / 2;
                        topRight += diagA * inset;
                        botLeft += diagA.Negate() * inset;
                        topLeft += diagB * inset;
                        botRight += diagB.Negate() * inset;
                    }

                    // The temporary lines are drawn on the opening's layer and disposed right
                    // after drawing, since they never join the database.
                    Line crossA = new Line(topRight, botLeft);
                    Line crossB = new Line(topLeft, botRight);
                    crossA.LayerId = opening.LayerID;
                    crossB.LayerId = opening.LayerID;
                    wd.Geometry.Draw(crossA);
                    wd.Geometry.Draw(crossB);
                    crossA.Dispose();
                    crossB.Dispose();
                }
            }

            // Returns false so ViewportDraw still runs for labels and openings.
            base.WorldDraw(drawable, wd);
            return false;
        }

        public override void ViewportDraw(Drawable drawable, ViewportDraw vd)
        {
            if (!drawable.Id.IsValid)
            {
                base.ViewportDraw(drawable, vd);
                return;
            }

            string cmd = "";
            if (AcUtilities.ActiveDoc != null)
            {
                cmd = AcUtilities.ActiveDoc.CommandInProgress;
            }
            // While WBLOCK runs nothing is drawn, not even the base graphics.
            if (cmd.ToUpper() == "WBLOCK") { return; }
            base.ViewportDraw(drawable, vd);


            Part3d part = EntityIO.EntityToPart((Entity)drawable);
            // Entities that do not convert to a part get only their normal graphics.
            if (part == null) { return; }

            if (part is HoleOpening)
            {
                HoleOpening opening = (HoleOpening)part;
                if (!opening.IsVertical)
                {
                    Vector3d widthDir = opening.Normal.RotateBy(-Math.PI / 2, opening.Direction);
                    // The rectangle starts before the location by Extension1 and covers the length
                    // plus both extensions.
                    Point3d refLoc = opening.Location + opening.Direction.Negate() * opening.Extension1;
                    double totalLength = opening.Length + opening.Extension1 + opening.Extension2; 

                    Point3d topCntr = refLoc + widthDir * (opening.Width / 2);
                    Point3d botCntr = refLoc + widthDir.Negate() * (part.Width / 2);
                    Point3d start = topCntr + opening.Direction * totalLength;
                    Point3d rDepthPtInPlan = topCntr + opening.Normal * (opening.Depth / 2);

                    //x = width, y = length, z = 0
                    Point3d lowCorner = new Point3d(0, 0, 0);
                    Point3d lowRight = new Point3d(part.Width, 0, 0);
                    Point3d upRight = new Point3d(part.Width, totalLength, 0); //start
                    Point3d upLeft = new Point3d(0, totalLength, 0);
                    // The filled rectangle is built flat at the origin, width along X and total
                    // length along Y; Solid takes its corners in zigzag order, which is why upLeft
                    // comes before upRight.
                    Solid plane = new Solid(lowCorner, lowRight, upLeft, upRight);

                    Vector3d fromTopToBot = topCntr.GetVectorTo(botCntr); fromTopToBot = fromTopToBot.GetNormal();
                    Vector3d fromLocToStart = topCntr.GetVectorTo(start); fromLocToStart = fromLocToStart.GetNormal();

                    // Maps the origin to topCntr, X to the width direction and Y to the run
                    // direction, placing the flat rectangle over the opening in plan while keeping
                    // Z.
                    Matrix3d tform = Matrix3d.AlignCoordinateSystem(
                        Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                        topCntr, fromTopToBot, fromLocToStart, Vector3d.ZAxis);
                    plane.TransformBy(tform);

                    plane.LayerId = opening.LayerID;
                    plane.ViewportDraw(vd);
                    plane.Dispose();
                }
            }

            // Labels are drawn for every part that converts, opening or not.
            DrawILabel((Entity)drawable, part, vd);
        }

        void DrawILabel(Entity ent, Part3d part, ViewportDraw vd)
        {
            Vector3d viewDir = vd.Viewport.ViewDirection;

            // Works out which side of the part faces the viewer; only the label set stored for
            // that side is drawn.
            string flatViewDir = LabelUtilities.DetermineView(viewDir, part.Normal, part.Direction, part.Location);

            Dictionary<string, SyncLabel> dict = null;
            switch (flatViewDir)
            {
                case "TOP": { dict = part.Labels_Top; } break;
                case "BOTTOM": { dict = part.Labels_Bottom; } break;
                case "LEFT": { dict = part.Labels_Left; } break;
                case "RIGHT": { dict = part.Labels_Right; } break;
                case "FRONT": { dict = part.Labels_Front; } break;
                case "BACK": { dict = part.Labels_Back; } break;
            }

            // A side name not in the switch leaves no label set, so nothing is drawn.
            if (dict == null) { return; }

            // An OVERRIDES entry with text switched off hides every label on that side.
            if (dict.ContainsKey("OVERRIDES") && !dict["OVERRIDES"].TextOn) { return; }

            AnnotationScale annoScale = null;

            bool textLayerVisible = true;
            // need to check if cached values need to be updated
            if (UserData.GetBoolean("UserDataRequiresUpdate", true))
            {
                if (UserData.RefreshCurrentDocUserData()) { UserData.SetBoolean("UserDataRequiresUpdate", false); }
            }

            //layer type for coor label color
            LayerType layerTyp = LabelUtilities.GetLayerType(ent.LayerId);

            //text layer
            ObjectId textLayer = part.LayerID;

            //text style id from config
            ObjectId textStyleId = UserData.GetObjectId("TextStyleID", ObjectId.Null);

            //current viewport scale
            if (!vd.ViewportObjectId.IsNull)
            {
                if (String.Compare(vd.ViewportObjectId.ObjectClass.Name, "AcDbViewport") == 0)
                {
                    // The viewport's annotation scale is used when drawing inside a viewport
                    // entity; on any failure the drawing's current annotation scale is used.
                    using (OpenCloseTransaction tr=ent.Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        try
                        {
                            using (Autodesk.AutoCAD.DatabaseServices.Viewport vp = (Autodesk.AutoCAD.DatabaseServices.Viewport)tr.GetObject(vd.ViewportObjectId, OpenMode.ForRead))
                            {
                                if (vp != null) { annoScale = vp.AnnotationScale; }
                                else { annoScale = AcUtilities.WorkingDB.Cannoscale; }
                            }
                            tr.Commit();
                        }
                        catch
                        {
                            tr.Abort();
                            annoScale = AcUtilities.WorkingDB.Cannoscale;
                        }
                    }
                }
            }
            if (annoScale == null) { annoScale = AcUtilities.WorkingDB.Cannoscale; }

            //pickup layers visibility
            if (!textLayer.IsNull && textLayer.IsValid && !textLayer.IsErased && !textLayer.IsEffectivelyErased)
            {
                using(OpenCloseTransaction tr=ent.Database.TransactionManager.StartOpenCloseTransaction())
                {
                    try
                    {
                        using(LayerTableRecord check= tr.GetObject(textLayer, OpenMode.ForRead) as LayerTableRecord)
                        {
                            if (check != null)
                            {
                                if (check.IsOff || check.IsFrozen || check.IsHidden)
                                { textLayerVisible = false; }
                            }
                        }
                        tr.Commit();
                    }
                    catch
                    {
                        tr.Abort();
                    }
                }
            }

            // Parts with a status outside the listed active ones (ignoring case) are drawn as
            // voided; parts without a Status property are not.
            Boolean voided = false;
            if (part.Props.ContainsKey("Status"))
            {
                string stat = part.Props["Status"];
                switch (stat.ToUpper())
                {
                    case "UNDEFINED":
                    case "DESIGNED":
                    case "REVIEWED":
                    case "COORDINATING":
                    case "READYFOREXPORT":
                    case "PRECOORDINATED":
                    case "COORDINATED": { voided = false; } break;
                    default: { voided = true; } break;
                }
            }
            foreach (SyncLabel lab in dict.Values)
            {

                // Each label is cloned so the settings applied below never change the label stored
                // on the part.
                SyncLabel lbl = (SyncLabel)lab.Clone();

                if (lbl.LabelName == "OVERRIDES") { continue; }
                if (!lbl.TextOn && lbl.LabelName != "OVERRIDES") { continue; }

                try
                {
                    //only the number label is drawn while the text layer is hidden
                    if (!textLayerVisible && lbl.LabelName != "NUMBER") { continue; }

                    #region LabelParams
                    // Per-draw settings: database, layer, style, view side and scale are set on
                    // the clone before its plane and points are checked.
                    lbl.ParentFittingDb = HostApplicationServices.WorkingDatabase;

                    lbl.TextLayerId = textLayer;
                    lbl.TextStyleId = textStyleId;
                    lbl.ViewDirection = flatViewDir;
                    lbl.ParentFittingType = ObjectType.Unknown;
                    // Scales against 1/48 as the base. Example: an annotation scale of 1/48 gives
                    // round(48) / 48 = 1, and 1/96 gives 2.
                    lbl.AnnoScaleFactor = Math.Round(1 / annoScale.Scale) / 48;
                    lbl.AnnoScale = annoScale;

                    lbl.Voided = voided;

                    #endregion

                    //Setup label plane with correct position, normal and upvector
                    lbl.LabelPlane = LabelUtilities.GetLabelPlane(part, flatViewDir);
                    // Labels with no plane for this view side are skipped; the next check also
                    // skips any label whose text or leader point lies beyond ±1,000,000 in X or Y.
                    if (lbl.LabelPlane == null) { continue; }


                    //Label point validation
                    if (lbl.TextPoint.X > 1E+06 ||
                        lbl.TextPoint.Y > 1E+06 ||
                        lbl.TextPoint.X < -1E+06 ||
                        lbl.TextPoint.Y < -1E+06 ||
                        lbl.LeaderPoint.X > 1E+06 ||
                        lbl.LeaderPoint.Y > 1E+06 ||
                        lbl.LeaderPoint.X < -1E+06 ||
                        lbl.LeaderPoint.Y < -1E+06)
                    { continue; }

                    // A leader is not drawn when the text sits less than 3 units from its leader
                    // point.
                    if (lbl.TextPoint.GetDistanceTo(lbl.LeaderPoint) < 3) { lbl.LeaderOn = false; }


                    lbl.ConnFollowIndex = 1;

                    lbl.ConnFollowDirection = part.Direction;
                    // The plane is fetched again after the connection settings, just before the
                    // label is set up from the part and entity.
                    lbl.LabelPlane = LabelUtilities.GetLabelPlane(part, flatViewDir);

                    LabelProperties.SetupLabel(part, ent, lbl);

                    // Any failure while setting up or drawing one label is swallowed so the
                    // remaining labels are still drawn.
                    lbl.DrawBaseLabelLeader(vd, false, null, null);
                }
                catch (Exception)
                {
                }
            }

            // The annotation scale is disposed once after all labels are drawn.
            if (annoScale != null) { annoScale.Dispose(); }


        }
    }
}

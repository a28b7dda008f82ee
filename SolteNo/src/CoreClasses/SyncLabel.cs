/*
 * Builds annotation labels in AutoCAD: text with optional leaders, tip dots or arrows, outline
 * containers, elevation boxes and connection-size layouts. Each label is either drawn as transient
 * viewport graphics or burned as entities appended to a block table record. Most Draw methods
 * follow the same path: read UserData settings, derive a text height from the annotation scale,
 * and get camera up and direction vectors (from VIEWDIR and the UCS when burning, from the
 * viewport otherwise). Under FollowView they then rebuild the working plane LabelPlaneInt to face
 * the camera, build MText and 2D polylines in that plane, and map them into world space. The
 * public fields are shared state that the methods read and overwrite: TextPoint, LeaderPoint,
 * LabelPlaneInt, AnnoScaleFactor, ViewQuadrant and CompiledText change as side effects of drawing.
 * DrawDot and DrawArrow read LabelPlaneInt and LeaderPoint, so a caller must have set that plane
 * first; Clone lets DrawFDLabel draw its number through a copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.GraphicsInterface;
using SolteNo.Labels;
using SolteNo.Utilities;
using SolteNo.Enumerations;


namespace SolteNo.CoreClasses
{
    /// <summary>
    /// Holds every setting of one label and draws it. All fields are public and mutable, and the
    /// drawing methods both read and overwrite them, so the values left after a call reflect the
    /// last draw rather than what a caller first assigned.
    /// </summary>
    public class SyncLabel: ICloneable
    {
        private bool WriteDebug = false;

        /// <summary>
        /// Pairs a label name with a text-visibility flag and carries no behaviour of its own.
        /// </summary>
        public class SyncLabelChild
        {
            public string LabelName = "";
            public bool TextOn;
        }

        public string LabelName = "";
        public string ViewDirection = "TOP";
        /// <summary>
        /// One of the six quadrant codes (FR, R, BR, BL, L, FL) that the switches in this class
        /// compare against. DrawConnRectTextLeader, DrawConnRoundTextLeader,
        /// DrawConnSplitTextLeader and DrawFDLabel overwrite it from LabelUtilities.GetViewQuad on
        /// every call.
        /// </summary>
        public string ViewQuadrant = "FR";
        /// <summary>
        /// Main text put into the MText. DrawFDLabel's number label copies AlternateTextValue into
        /// this field on its clone.
        /// </summary>
        public string TextValue = "N/A";
        public LabelTypeEnum LabelType;
        /// <summary>
        /// Text anchor in the 2D coordinates of the label plane. When a draw method rebuilds the
        /// plane for FollowView, it rewrites this point in the new plane's coordinates, which puts
        /// it at or near (0,0) because that plane's origin is the text point.
        /// </summary>
        public Point2d TextPoint = new Point2d(0, 0);
        /// <summary>
        /// Compared with TextPoint by the connection methods. FollowConnection rotation stays in
        /// force only while the two are equal, so moving the text switches the label to FollowView
        /// behaviour.
        /// </summary>
        public Point2d TextPointDefault = new Point2d(0, 0);
        /// <summary>
        /// Copied to MText.BackgroundScaleFactor. An absolute value of 0.0001 or less turns the
        /// background mask off even when TextMasking is true.
        /// </summary>
        public double TextMaskScale = 1.15;
        /// <summary>
        /// Leader tip in label-plane coordinates. Dots are centred on it and arrows point at it,
        /// and DrawConnSplitTextLeader uses it as the position of the second text instead.
        /// </summary>
        public Point2d LeaderPoint = new Point2d(0, 0);
        /// <summary>
        /// Base plane in which all stored 2D points are expressed. Each draw copies it into
        /// LabelPlaneInt before any camera adjustment.
        /// </summary>
        public Plane LabelPlane;
        public bool TextMasking = false;
        /// <summary>
        /// Radians. It is passed to LabelUtilities.DetermineTextDirection, used as the starting
        /// rotation of connection text, and used as the arrow angle in DrawOffsetArrow under
        /// FollowTextLead.
        /// </summary>
        public double ManualRotation = 0;
        public AutoRotateType AutoRotation = AutoRotateType.FollowView;
        public bool TextOn = true;
        public bool LeaderOn = false;
        /// <summary>
        /// Picks the arrow, the dot or nothing at the leader tip in the plain and MEP leader paths.
        /// Container shapes draw a dot when LeaderOn is set (EquipHex draws none) without reading
        /// this.
        /// </summary>
        public LeaderEndType LeaderEnd;
        public int ConnFollowIndex = 1;
        /// <summary>
        /// When false, a leadered label is re-anchored at the end that faces its plate line. When
        /// true, it keeps its MiddleCenter attachment.
        /// </summary>
        public bool CenterText = false;
        public ObjectId TextStyleId = ObjectId.Null;
        public ObjectId TextLayerId = ObjectId.Null;
        /// <summary>
        /// Prefix of a per-layer UserData key. When it is non-empty the void colour is read from
        /// name + "-VoidColorIndex", falling back to the global VoidColorIndex.
        /// </summary>
        public string ObjLayerNameUsedForVoids = "";
        /// <summary>
        /// Outline drawn around the text by DrawBaseLabelLeader. DrawDualElevation checks it only
        /// for ElevationRounded, and DrawFDLabel only for Hex.
        /// </summary>
        public NumberShape ContainerType = NumberShape.NotApplicable;
        /// <summary>
        /// Database whose defaults new entities take. The main draw methods fall back to the
        /// working database when it is null.
        /// </summary>
        public Database ParentFittingDb = null;
        public ObjectType ParentFittingType = ObjectType.Unknown;
        /// <summary>
        /// Passed as the last argument of LabelUtilities.DetermineTextDirection by the base, MEP
        /// and round-connection paths.
        /// </summary>
        public Vector3d ConnFollowDirection;
        /// <summary>
        /// Recomputed on every draw as the rounded reciprocal of AnnoScale.Scale divided by 48, so
        /// a value stored here by a caller is overwritten.
        /// </summary>
        public double AnnoScaleFactor = 1;
        /// <summary>
        /// Must be set before drawing, because every method that derives a text height dereferences
        /// its Scale.
        /// </summary>
        public AnnotationScale AnnoScale;
        /// <summary>
        /// Makes DrawConnRectTextLeader use the stacked form no matter whether the one-line form
        /// fits.
        /// </summary>
        public bool ForceVertical = false;
        public ObjectId AlternateLayerid = ObjectId.Null;
        /// <summary>
        /// Second value of a label: the second dimension in connection labels, the upper line in
        /// dual elevations and the number in DrawFDLabel.
        /// </summary>
        public string AlternateTextValue = "#";
        /// <summary>
        /// Working plane for the current draw, either a copy of LabelPlane or a camera-facing plane
        /// through the text point under FollowView. DrawDot and DrawArrow map their geometry
        /// through it, so it must be set before they run.
        /// </summary>
        public Plane LabelPlaneInt;
        /// <summary>
        /// Extra line added under the text by the elevation and connection methods, with a blank
        /// line added above it as well.
        /// </summary>
        public string MessageText = "";
        /// <summary>
        /// Final MText contents as last drawn, including format codes. It is set by
        /// DrawBaseLabelLeader, DrawDualElevation and DrawConnRectTextLeader.
        /// </summary>
        public string CompiledText = "";
        public Point2d ConnWidthPoint = new Point2d(0, 0);
        public Point2d ConnDepthPoint = new Point2d(0, 0);
        /// <summary>
        /// When true, text and outlines take the void colour index read from UserData.
        /// </summary>
        public bool Voided = false;
        public bool SplitWDText = false;
        /// <summary>
        /// Values above zero replace the scale-derived height in DrawBaseLabelLeader, DrawDot and
        /// DrawArrow. The default of -1 leaves the scaled height in use.
        /// </summary>
        public double TextHeightOverride = -1;
        /// <summary>
        /// Values above zero are applied after the void colour, so they win over it, on the base
        /// text, its plain leader, dots and arrows.
        /// </summary>
        public int TextColorIndexOverride = -1;
        /// <summary>
        /// Not initialised here, so it stays null until a caller assigns it.
        /// </summary>
        public Dictionary<string, bool> Children;

        /// <summary>
        /// Returns the world position of the text. Under FollowView it rebuilds LabelPlaneInt to
        /// face the current camera and rewrites TextPoint and LeaderPoint in that plane, just as
        /// the draw methods do, so calling it changes those fields. Otherwise it evaluates
        /// TextPoint on the stored LabelPlane. It reads VIEWDIR and the active document's UCS, so
        /// an active document is required.
        /// </summary>
        public Point3d GetLabelLocation()
        {
            // Start from the stored plane on each call, so a camera-facing plane from an earlier
            // call does not carry over.
            this.LabelPlaneInt = this.LabelPlane;

            Vector3d camUp = new Vector3d(0, 1, 0);

            //get current user coordinate system matrix
            Matrix3d ucs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;

            Vector3d cameraDir;
            // VIEWDIR is reported in UCS coordinates, and transforming it by the UCS matrix gives
            // the view direction in world coordinates.
            cameraDir = ((Point3d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWDIR")).GetAsVector().TransformBy(ucs);

            //The following code sets the camUp Vector X, Y, Z to the camera direction, rotates it 90 degrees around the Z axis using the
            //right hand rule, then it recalculates the camera up vector to be perpendicular to the camera normal so the text can be rotated.
            camUp = cameraDir.GetPerpendicularVector().RotateBy(-Math.PI / 2, cameraDir.Negate());

            if (AutoRotation == AutoRotateType.FollowView)
            {
                // Both points are taken into world space before the plane is replaced, because
                // their 2D values only mean something in the old plane.
                Point3d textPtTmp = this.LabelPlaneInt.EvaluatePoint(this.TextPoint);
                Point3d leaderPtTmp = this.LabelPlaneInt.EvaluatePoint(this.LeaderPoint);

                // The text x-axis is camUp turned −90 degrees about the view direction, so
                // together with camUp it spans a plane square to the line of sight.
                Vector3d textVector = camUp.RotateBy(-Math.PI / 2, cameraDir);

                // Plane(origin, uAxis, vAxis) puts the origin at the text point, x along
                // textVector and y along camUp, so the text point becomes the new origin.
                this.LabelPlaneInt = new Plane(textPtTmp, textVector, camUp);

                // Projecting along the new normal flattens each point onto the screen-facing
                // plane. The text point already lies on it; the leader point generally does not.
                textPtTmp = textPtTmp.Project(this.LabelPlaneInt, this.LabelPlaneInt.Normal);
                leaderPtTmp = leaderPtTmp.Project(this.LabelPlaneInt, this.LabelPlaneInt.Normal);

                // Both points are re-expressed in the new plane, and from here on the fields hold
                // LabelPlaneInt coordinates.
                this.TextPoint = textPtTmp.Convert2d(this.LabelPlaneInt);
                this.LeaderPoint = leaderPtTmp.Convert2d(this.LabelPlaneInt);
            }

            // This evaluates against LabelPlaneInt, the plane TextPoint is expressed in.
            return this.LabelPlaneInt.EvaluatePoint(this.TextPoint);
        }
        /// <summary>
        /// Draws one text value with an optional container (braces, circle, square, hexagon) and
        /// leader. With BurnLabel, entities are appended to btr inside trans, which owns them
        /// afterwards; otherwise they are drawn through vd and disposed. Geometry is built as 2D
        /// polylines in label-plane coordinates and moved onto the plane by adjustLabelPlaneToWCS.
        /// The MText is measured first, so containers and leaders size themselves from its
        /// ActualWidth and ActualHeight, and it is output last. DrawFDLabel calls this on a clone
        /// to draw its number.
        /// </summary>
        public void DrawBaseLabelLeader(ViewportDraw vd, bool BurnLabel = false, OpenCloseTransaction trans = null, BlockTableRecord btr = null)
        {
            // SetDatabaseDefaults below needs a database, and the working database is used when
            // none was given.
            if (this.ParentFittingDb == null)
            {
                this.ParentFittingDb = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            }

            // The conversion type decides further down whether the text is narrowed with an MText
            // width-factor code.
            ConversionType CurrConversionType = UserData.GetConversionType("CurrConversionType", ConversionType.Invalid);
            // Base text height at 1:48, defaulting to 4 drawing units when the setting is missing.
            double TextHeight48 = UserData.GetDouble("TextHeight48", 4);
            int VoidColorIndex = UserData.GetInt("VoidColorIndex", 10);
            // A layer-specific void colour, when stored, replaces the global one, which stays as
            // the fallback value.
            if (!string.IsNullOrEmpty(this.ObjLayerNameUsedForVoids)) VoidColorIndex = UserData.GetInt(this.ObjLayerNameUsedForVoids + "-VoidColorIndex", VoidColorIndex);

            // Any exception from setting the viewport layer is swallowed. In burn mode vd is
            // touched only here and inside the guarded or preview-only code of DrawArrow and
            // DrawDot, and every entity also sets its own LayerId.
            try
            {
                vd.SubEntityTraits.Layer = this.TextLayerId;
            }
            catch { }

            // Scale 1/48 gives round(48)/48 = 1 and a 4-unit text height. Scale 1/96 gives 2 and 8
            // units, and 1:1 gives 1/48 and about 0.083 units. Rounding snaps scales whose
            // reciprocal is not whole; for example 1/50.4 becomes 50/48.
            this.AnnoScaleFactor = Math.Round(1 / this.AnnoScale.Scale, 0) / 48;
            double actualTextHeight = TextHeight48 * this.AnnoScaleFactor;
            // An explicit override replaces the scaled height outright and is not multiplied by
            // the scale factor.
            if (this.TextHeightOverride > 0)
            {
                actualTextHeight = TextHeightOverride;
            }
            this.LabelPlaneInt = this.LabelPlane;

            Vector3d camUp = new Vector3d(0, 1, 0);
            Vector3d camDir;
            MText mText;

            //Compute direction vectors needed for leader lines based on the current view.
            if (BurnLabel)
            {
                //get current user coordinate system matrix
                Matrix3d ucs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;

                // With no viewport in burn mode, the camera comes from the VIEWDIR system
                // variable, so it follows the active view of the document.
                camDir = ((Point3d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWDIR")).GetAsVector().TransformBy(ucs);

                //The following code sets the camUp Vector X, Y, Z to the camera direction, rotates it 90 degrees around the Z axis using the
                //right hand rule, then it recalculates the camera up vector to be perpendicular to the camera normal so the text can be rotated.
                camUp = camDir.GetPerpendicularVector().RotateBy(-Math.PI / 2, camDir.Negate());
            }
            else
            {
                //Get Camera Direction for the current viewport 
                camDir = vd.Viewport.ViewDirection;

                // LabelUtilities.PlotAdjustedCameraUp supplies the up vector for the viewport
                // being drawn.
                camUp = LabelUtilities.PlotAdjustedCameraUp(vd);
            }
            // FollowView rebuilds the working plane to face this camera, using the same steps as
            // GetLabelLocation.
            if (AutoRotation == AutoRotateType.FollowView)
            {
                Point3d textPtTmp = this.LabelPlaneInt.EvaluatePoint(this.TextPoint);
                Point3d leaderPtTmp = this.LabelPlaneInt.EvaluatePoint(this.LeaderPoint);

                Vector3d textVector = camUp.RotateBy(-Math.PI / 2, camDir);

                // The rebuilt plane has its origin at the text, so all later 2D geometry is
                // measured from the text point.
                this.LabelPlaneInt = new Plane(textPtTmp, textVector, camUp);

                textPtTmp = textPtTmp.Project(this.LabelPlaneInt, this.LabelPlaneInt.Normal);
                leaderPtTmp = leaderPtTmp.Project(this.LabelPlaneInt, this.LabelPlaneInt.Normal);

                this.TextPoint = textPtTmp.Convert2d(this.LabelPlaneInt);
                this.LeaderPoint = leaderPtTmp.Convert2d(this.LabelPlaneInt);
            }
            Vector3d LabelPlaneNormal = this.LabelPlaneInt.Normal;
            Vector3d planeUp = new Vector3d(this.LabelPlaneInt, new Vector2d(0, 1));
            // camUp projected onto the label plane along its normal. The leader logic measures the
            // leader's angle against it.
            Vector3d normalCam = camUp.ProjectTo(this.LabelPlaneInt.Normal, this.LabelPlaneInt.Normal);
            string ViewQuadrant = LabelUtilities.GetViewQuad(camUp, this.LabelPlaneInt);

            //This is the temporary label.  The base label drawn here is drawn without contentration/vertical break stacking alternatives.  It is used
            //to calculate measurements on so the other things can be drawn in the correct positions.
            mText = new MText();
            // The MText is both output and a measuring tool: its ActualWidth and ActualHeight
            // drive every container and leader size below.
            mText.SetDatabaseDefaults(this.ParentFittingDb);
            mText.TextHeight = actualTextHeight;
            mText.Contents = this.TextValue;

            // {\W0.6;...} is an MText width-factor group that narrows the characters to 60 percent
            // for the three metric conversion types.
            if (CurrConversionType == ConversionType.Met_Met || CurrConversionType == ConversionType.Imp_MetH || CurrConversionType == ConversionType.Imp_MetS)
                mText.Contents = "{\\W0.6;" + mText.Contents + "}";

            // A NaN X in TextPoint ends the draw with nothing output, and the measuring MText is
            // disposed first.
            if (Double.IsNaN(this.TextPoint.X)) { mText.Dispose(); return; }

            // Placed MiddleCenter at TextPoint, so the containers below are centred on the text
            // point.
            mText.Location = this.LabelPlaneInt.EvaluatePoint(this.TextPoint);
            mText.Attachment = AttachmentPoint.MiddleCenter;
            mText.Normal = this.LabelPlaneInt.Normal;
            mText.TextStyleId = this.TextStyleId;
            mText.LayerId = this.TextLayerId;
            if (this.Voided)
            {
                mText.ColorIndex = VoidColorIndex;
            }
            if (this.TextOn == false)
            {
                mText.Visible = false;
            }
            // The override colour is set after the void colour, so it takes precedence when both
            // apply.
            if (this.TextColorIndexOverride > 0)
            {
                mText.ColorIndex = this.TextColorIndexOverride;
            }
            // The direction comes from LabelUtilities.DetermineTextDirection, using the rotation
            // mode, the manual angle and the follow direction.
            mText.Direction = LabelUtilities.DetermineTextDirection(camUp, this.LabelPlaneInt, this.AutoRotation, this.ManualRotation, this.ConnFollowDirection);
            mText.BackgroundScaleFactor = this.TextMaskScale;
            mText.UseBackgroundColor = true;
            // Masking needs a non-zero scale factor; a factor within 0.0001 of zero forces
            // BackgroundFill off.
            if (Math.Abs(this.TextMaskScale) > 0.0001) mText.BackgroundFill = this.TextMasking;
            else mText.BackgroundFill = false;
            // Maps the world XY plane onto the label plane, so a polyline whose vertices are
            // label-plane 2D coordinates lands in the right place after TransformBy.
            Matrix3d adjustLabelPlaneToWCS = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                this.LabelPlaneInt.EvaluatePoint(new Point2d(0, 0)), new Vector3d(this.LabelPlaneInt, new Vector2d(1, 0)), new Vector3d(this.LabelPlaneInt, new Vector2d(0, 1)), this.LabelPlaneInt.Normal);

            //This switch statement draws the container around the label (if one is specified) and then the leader line from the appropriate end
            //of the container to the label.  The container as it applies to this part of the code is the part of the label appendix that
            //surrounds the label or parts of the label.
            NumberShape ContainerType = this.ContainerType;
            // Shapes not listed fall to the default case, which draws only the text.
            switch (ContainerType)
            {
                case NumberShape.None:
                case NumberShape.NotApplicable:
                    // With no container, the leader is a polyline from LeaderPoint to the far end
                    // of a short plate beside the text, then along the plate to its near end.
                    if (this.LeaderOn)
                    {
                        // Plate gap and plate length in text heights. With height 4 the plate
                        // starts 0.75 past the text edge and runs 2 further, so for text 10 wide
                        // it spans 5.75 to 7.75 from the centre.
                        double leaderPlateOffsetDist = actualTextHeight * 0.1875;
                        double leaderPlateLineLen = actualTextHeight * 0.5;

                        // World position of the tip, used for the side test here and for the arrow
                        // angle.
                        Point3d actualLeaderEndPoint = this.LabelPlaneInt.EvaluatePoint(this.LeaderPoint);

                        Vector3d leaderLineDir = actualLeaderEndPoint.GetVectorTo(mText.Location);
                        Vector3d planeNormal = this.LabelPlaneInt.Normal;
                        // GetAngleTo with a reference normal returns an angle from 0 to 2π. Once
                        // converted to degrees, anything above 180 moves the plate to the text's
                        // forward side; otherwise it stays on the backward side.
                        double angleToDevUp = leaderLineDir.GetAngleTo(normalCam, planeNormal);

                        bool plateExtentsInReverse = false;

                        // camDir is reused from here on to hold the text direction.
                        camDir = mText.Direction;
                        Vector3d plateExtentDir = camDir.Negate();
                        if (angleToDevUp * (180 / Math.PI) > 180)
                        {
                            plateExtentDir = mText.Direction;
                            plateExtentsInReverse = true;
                        }

                        // Half the text width reaches the text edge and the plate gap is added;
                        // the end point lies one plate length further out.
                        Point3d leaderPlateOffsetPoint = mText.Location + plateExtentDir * (mText.ActualWidth / 2 + leaderPlateOffsetDist);
                        Point3d leaderPlateOffsetEndPnt = leaderPlateOffsetPoint + plateExtentDir * leaderPlateLineLen;

                        Point2d leaderPlateOffsetPnt = leaderPlateOffsetPoint.Convert2d(this.LabelPlaneInt);
                        Point2d leaderPlateOffsetEndPnt2d = leaderPlateOffsetEndPnt.Convert2d(this.LabelPlaneInt);

                        Polyline leaderPoly = new Polyline();
                        leaderPoly.SetDatabaseDefaults(this.ParentFittingDb);

                        // The vertex order LeaderPoint, plate far end, plate near end gives a
                        // dog-leg that meets the plate at its outer end.
                        leaderPoly.AddVertexAt(leaderPoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                        leaderPoly.AddVertexAt(leaderPoly.NumberOfVertices, leaderPlateOffsetEndPnt2d, 0, 0, 0);
                        leaderPoly.AddVertexAt(leaderPoly.NumberOfVertices, leaderPlateOffsetPnt, 0, 0, 0);

                        // The clone is transformed and drawn, while the 2D original stays in plane
                        // coordinates and is disposed in the preview path.
                        Polyline clonedLeaderPoly = (Polyline)leaderPoly.Clone();
                        try
                        {
                            // If the transform fails, the failure is ignored and the polyline is
                            // drawn untransformed.
                            clonedLeaderPoly.TransformBy(adjustLabelPlaneToWCS);
                        }
                        catch { }

                        // The leader takes the text layer, then the void colour, then any override
                        // colour.
                        clonedLeaderPoly.LayerId = this.TextLayerId;
                        if (this.Voided)
                        {
                            clonedLeaderPoly.ColorIndex = VoidColorIndex;
                        }
                        if (this.TextColorIndexOverride > 0)
                        {
                            clonedLeaderPoly.ColorIndex = this.TextColorIndexOverride;
                        }
                        // Burned entities are registered with the transaction, which owns them
                        // from then on, so they are not disposed here.
                        if (BurnLabel)
                        {
                            btr.AppendEntity(clonedLeaderPoly);
                            trans.AddNewlyCreatedDBObject(clonedLeaderPoly, true);
                        }
                        else
                        {
                            // Update the graphics (required when outside of Transaction context)
                            if (vd.RegenType == RegenType.AllRegens)
                            {
                                // Full regenerations draw the entity through its own ViewportDraw;
                                // other regen types go through vd.Geometry.Draw.
                                clonedLeaderPoly.ViewportDraw(vd);
                            }
                            else
                            {
                                vd.Geometry.Draw(clonedLeaderPoly);
                            }
                            // Preview entities are not added to any database, so both the clone
                            // and the 2D original are disposed after drawing.
                            clonedLeaderPoly.Dispose();
                            leaderPoly.Dispose();
                        }

                        // The tip marker goes at LeaderPoint: an arrow aimed along the last leader
                        // segment, a dot, or nothing.
                        switch (this.LeaderEnd)
                        {
                            case LeaderEndType.Arrow:
                                // theta is the angle from the plane's y-axis to the leader's final
                                // segment, from plate end to tip. DrawArrow rotates its
                                // upward-pointing triangle by it, so the tip lands on LeaderPoint.
                                double theta = planeUp.GetAngleTo(leaderPlateOffsetEndPnt.GetVectorTo(actualLeaderEndPoint), this.LabelPlaneInt.Normal);
                                DrawArrow(vd, theta, BurnLabel, trans, btr);
                                break;
                            case LeaderEndType.Dot:
                                DrawDot(vd, BurnLabel, trans, btr);
                                break;
                            default: //Do nothing
                                break;
                        }

                        // Switching the attachment to the plate side and shifting the location by
                        // half the width leaves the text where it is but anchors it at the end
                        // facing the plate, so longer text grows away from the leader. For
                        // example, with width 10 and MiddleLeft, the location moves 5 against the
                        // text direction.
                        if (!this.CenterText)
                        {
                            if (plateExtentsInReverse)
                            {
                                mText.Attachment = AttachmentPoint.MiddleRight;
                                mText.Location = mText.Location + mText.Direction * (mText.ActualWidth / 2);
                            }
                            else
                            {
                                mText.Attachment = AttachmentPoint.MiddleLeft;
                                mText.Location = mText.Location + (mText.Direction.Negate() * (mText.ActualWidth / 2));
                            }
                        }
                    }
                    break;
                // Braces are drawn as two extra MText objects, sized and turned like the label and
                // placed outside each end of the text.
                case NumberShape.Braces:
                    MText lbrace = new MText();
                    lbrace.SetDatabaseDefaults(this.ParentFittingDb);
                    lbrace.TextHeight = actualTextHeight;
                    // The verbatim string holds an escaped brace, so MText prints a literal brace
                    // instead of opening a format group.
                    lbrace.Contents = @"\{";
                    lbrace.Attachment = AttachmentPoint.MiddleCenter;
                    lbrace.Normal = this.LabelPlaneInt.Normal;
                    lbrace.TextStyleId = this.TextStyleId;
                    lbrace.LayerId = this.TextLayerId;
                    if (!TextOn)
                    {
                        lbrace.Visible = false;
                    }
                    lbrace.Direction = LabelUtilities.DetermineTextDirection(camUp, this.LabelPlaneInt, this.AutoRotation, this.ManualRotation, this.ConnFollowDirection);

                    MText rbrace = new MText();
                    rbrace.SetDatabaseDefaults(this.ParentFittingDb);
                    rbrace.TextHeight = actualTextHeight;
                    rbrace.Contents = @"\}";
                    rbrace.Attachment = AttachmentPoint.MiddleCenter;
                    rbrace.Normal = this.LabelPlaneInt.Normal;
                    rbrace.TextStyleId = this.TextStyleId;
                    rbrace.LayerId = this.TextLayerId;
                    if (!TextOn)
                    {
                        rbrace.Visible = false;
                    }
                    rbrace.Direction = LabelUtilities.DetermineTextDirection(camUp, this.LabelPlaneInt, this.AutoRotation, this.ManualRotation, this.ConnFollowDirection);

                    // Unit text direction in plane coordinates, normalised by dividing by its
                    // length.
                    camDir = mText.Direction;
                    Vector2d dir2d = camDir.Convert2d(this.LabelPlaneInt);
                    dir2d = dir2d.DivideBy(dir2d.Length);

                    Point2d tmpLabelLocPt2d = mText.Location.Convert2d(this.LabelPlaneInt);
                    // The leader attachment points sit 3.5 brace widths beyond each text end. Each
                    // brace is then placed one brace width back toward the text, 2.5 widths beyond
                    // the end.
                    Point2d equipTagLeftBracePt = tmpLabelLocPt2d + dir2d.Negate() * ((lbrace.ActualWidth * 3.5) + (mText.ActualWidth / 2));
                    Point2d equipTagRightBracePt = tmpLabelLocPt2d + dir2d * ((rbrace.ActualWidth * 3.5) + (mText.ActualWidth / 2));

                    lbrace.Location = this.LabelPlaneInt.EvaluatePoint(equipTagLeftBracePt + dir2d * lbrace.ActualWidth);
                    rbrace.Location = this.LabelPlaneInt.EvaluatePoint(equipTagRightBracePt + dir2d.Negate() * rbrace.ActualWidth);

                    // The leader runs straight from LeaderPoint to whichever outer brace point is
                    // nearer; a tie goes to the left one.
                    if (this.LeaderOn)
                    {
                        Point2d closestBracePoint = equipTagLeftBracePt;
                        if (this.LeaderPoint.GetDistanceTo(closestBracePoint) > this.LeaderPoint.GetDistanceTo(equipTagRightBracePt))
                        {
                            closestBracePoint = equipTagRightBracePt;
                        }

                        Polyline leaderPoly = new Polyline();
                        leaderPoly.SetDatabaseDefaults(this.ParentFittingDb);

                        if (closestBracePoint == equipTagLeftBracePt && this.LeaderOn)
                        {
                            leaderPoly.AddVertexAt(leaderPoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                            leaderPoly.AddVertexAt(leaderPoly.NumberOfVertices, equipTagLeftBracePt, 0, 0, 0);
                        }
                        if (closestBracePoint == equipTagRightBracePt && this.LeaderOn)
                        {
                            leaderPoly.AddVertexAt(leaderPoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                            leaderPoly.AddVertexAt(leaderPoly.NumberOfVertices, equipTagRightBracePt, 0, 0, 0);
                        }

                        // The leader gets the same plane-to-world transform, layer and void colour
                        // as in the plain case.
                        Polyline clonedLeaderPoly = (Polyline)leaderPoly.Clone();
                        try
                        {
                            clonedLeaderPoly.TransformBy(adjustLabelPlaneToWCS);
                        }
                        catch { }

                        clonedLeaderPoly.LayerId = this.TextLayerId;
                        if (this.Voided)
                        {
                            clonedLeaderPoly.ColorIndex = VoidColorIndex;
                        }
                        if (BurnLabel)
                        {
                            btr.AppendEntity(clonedLeaderPoly);
                            trans.AddNewlyCreatedDBObject(clonedLeaderPoly, true);
                        }
                        else
                        {
                            if (vd.RegenType == RegenType.AllRegens)
                            {
                                clonedLeaderPoly.ViewportDraw(vd);
                            }
                            else
                            {
                                vd.Geometry.Draw(clonedLeaderPoly);
                            }
                            clonedLeaderPoly.Dispose();
                            leaderPoly.Dispose();
                        }
                    }
                    if (this.Voided)
                    {
                        lbrace.ColorIndex = VoidColorIndex;
                        rbrace.ColorIndex = VoidColorIndex;
                    }
                    // Both braces are appended before either is registered with the transaction.
                    if (BurnLabel)
                    {
                        btr.AppendEntity(lbrace);
                        trans.AddNewlyCreatedDBObject(lbrace, true);
                        btr.AppendEntity(rbrace);
                        trans.AddNewlyCreatedDBObject(rbrace, true);
                    }
                    else
                    {
                        if (vd.RegenType == RegenType.AllRegens)
                        {
                            lbrace.ViewportDraw(vd);
                            rbrace.ViewportDraw(vd);
                        }
                        else
                        {
                            vd.Geometry.Draw(lbrace);
                            vd.Geometry.Draw(rbrace);
                        }
                        lbrace.Dispose();
                        rbrace.Dispose();
                    }

                    // Container shapes mark the leader tip with a dot and do not consult
                    // LeaderEnd.
                    if (this.LeaderOn)
                    {
                        DrawDot(vd, BurnLabel, trans, btr);
                    }
                    break;
                // Draws a circle for short text, or a rounded six-point outline for long text. The
                // leader is spliced into the outline as an out-and-back spur at the nearest point.
                case NumberShape.Circle:
                    double xtentsTmp = mText.ActualWidth;
                    // The outline height is 1.4 text heights, which is 5.6 for height 4.
                    double yTentTmp = actualTextHeight * 1.4;

                    // The circle is built around TextPoint itself rather than the measured MText
                    // location.
                    Point2d ptBase = this.TextPoint;
                    Point2d ptCntr = this.TextPoint;

                    Vector2d labelToLeaderVec = ptBase.GetVectorTo(this.LeaderPoint);

                    // Offsets from the centre for the six outline points. R and L sit half of
                    // yTentTmp beyond the text ends on the centre line; the other four sit at the
                    // text ends, one yTentTmp above or below.
                    Vector2d txR = new Vector2d((yTentTmp * 0.5) + (xtentsTmp / 2), 0);
                    Vector2d txT = new Vector2d(xtentsTmp / 2, -yTentTmp);
                    Vector2d txTL = new Vector2d(xtentsTmp / -2, -yTentTmp);
                    Vector2d txL = new Vector2d((-yTentTmp * 0.5) + (-xtentsTmp / 2), 0);
                    Vector2d txBL = new Vector2d(xtentsTmp / -2, yTentTmp);
                    Vector2d txBR = new Vector2d(xtentsTmp / 2, yTentTmp);

                    // A leader point on top of the text point would give a zero vector, so the
                    // x-axis is used instead and the normalisation below never divides by zero.
                    if (labelToLeaderVec.Length == 0) labelToLeaderVec = new Vector2d(1, 0);
                    labelToLeaderVec = labelToLeaderVec.DivideBy(labelToLeaderVec.Length);

                    Polyline leaderPoly2 = new Polyline();
                    leaderPoly2.SetDatabaseDefaults(this.ParentFittingDb);

                    // Text wider than 1.5 outline heights gets the elongated outline; with height
                    // 4 the cut-off is a width of 8.4.
                    if (mText.ActualWidth > yTentTmp * 1.5)
                    {
                        //The six base points to fit the label to.
                        Point2d ptR = ptCntr + txR; //Right
                        Point2d ptT = ptCntr + txT; //Top
                        Point2d ptTL = ptCntr + txTL; //Top Left
                        Point2d ptL = ptCntr + txL; //Left
                        Point2d ptBL = ptCntr + txBL; //Bottom Left
                        Point2d ptBR = ptCntr + txBR; //Bottom Right

                        // The nearest of the six points to LeaderPoint wins; on ties the earlier
                        // point in this order is kept.
                        ptBase = ptR;
                        if (this.LeaderPoint.GetDistanceTo(ptBase) > this.LeaderPoint.GetDistanceTo(ptR)) ptBase = ptR;
                        if (this.LeaderPoint.GetDistanceTo(ptBase) > this.LeaderPoint.GetDistanceTo(ptT)) ptBase = ptT;
                        if (this.LeaderPoint.GetDistanceTo(ptBase) > this.LeaderPoint.GetDistanceTo(ptTL)) ptBase = ptTL;
                        if (this.LeaderPoint.GetDistanceTo(ptBase) > this.LeaderPoint.GetDistanceTo(ptL)) ptBase = ptL;
                        if (this.LeaderPoint.GetDistanceTo(ptBase) > this.LeaderPoint.GetDistanceTo(ptBL)) ptBase = ptBL;
                        if (this.LeaderPoint.GetDistanceTo(ptBase) > this.LeaderPoint.GetDistanceTo(ptBR)) ptBase = ptBR;

                        // Each spur repeats the outline point before and after LeaderPoint, so the
                        // outline resumes from the same point, with the arc bulge on the returning
                        // vertex.
                        if (ptBase == ptR && this.LeaderOn)
                        {
                            leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptR, 0, 0, 0);
                            leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                            // Bulge -0.25 makes the next segment a clockwise arc of about 56
                            // degrees. Segments with bulge 0, across the top and bottom, are
                            // straight.
                            leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptR, -.25, 0, 0);
                        }
                        else leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptR, -.25, 0, 0);
                        leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptT, 0, 0, 0);
                        if (ptBase == ptT && this.LeaderOn)
                        {
                            leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                            leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptT, 0, 0, 0);
                        }
                        if (ptBase == ptTL && this.LeaderOn)
                        {
                            leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptTL, 0, 0, 0);
                            leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                            leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptTL, -.25, 0, 0);
                        }
                        else leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptTL, -.25, 0, 0);
                        if (ptBase == ptL && this.LeaderOn)
                        {
                            leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptL, 0, 0, 0);
                            leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                            leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptL, -.25, 0, 0);
                        }
                        else leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptL, -.25, 0, 0);
                        leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptBL, 0, 0, 0);
                        if (ptBase == ptBL && this.LeaderOn)
                        {
                            leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                            leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptBL, 0, 0, 0);
                        }
                        if (ptBase == ptBR && this.LeaderOn)
                        {
                            leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptBR, 0, 0, 0);
                            leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                            leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptBR, -.25, 0, 0);
                        }
                        else leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptBR, -.25, 0, 0);
                        // Ending back at ptR closes the loop.
                        leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptR, -.25, 0, 0);
                    }
                    else
                    {
                        // For short text there is an optional straight leader from LeaderPoint,
                        // followed by a full circle of radius yTentTmp around TextPoint.
                        if (this.LeaderOn) leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, this.LeaderPoint, 0, 0, 0);

                        // The circle starts at the rim point facing the leader, so the leader ends
                        // on the rim.
                        ptBase = ptBase + (labelToLeaderVec * yTentTmp);
                        // Bulge 1 is a semicircle, so two bulged segments out to the opposite
                        // point and back close the circle; with height 4 its radius is 5.6.
                        leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptBase, 1, 0, 0);
                        leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptBase - (labelToLeaderVec * (yTentTmp * 2)), 1, 0, 0);
                        leaderPoly2.AddVertexAt(leaderPoly2.NumberOfVertices, ptBase, 1, 0, 0);
                    }

                    // The outline is transformed, coloured and output the same way as the plain
                    // leader.
                    Polyline clonedLeaderPoly2 = (Polyline)leaderPoly2.Clone();
                    try
                    {
                        clonedLeaderPoly2.TransformBy(adjustLabelPlaneToWCS);
                    }
                    catch { }

                    clonedLeaderPoly2.LayerId = this.TextLayerId;
                    if (this.Voided)
                    {
                        clonedLeaderPoly2.ColorIndex = VoidColorIndex;
                    }
                    if (BurnLabel)
                    {
                        btr.AppendEntity(clonedLeaderPoly2);
                        trans.AddNewlyCreatedDBObject(clonedLeaderPoly2, true);
                    }
                    else
                    {
                        // Update the graphics (required when outside of Transaction context)
                        if (vd.RegenType == RegenType.AllRegens)
                        {
                            clonedLeaderPoly2.ViewportDraw(vd);
                        }
                        else
                        {
                            vd.Geometry.Draw(clonedLeaderPoly2);
                        }
                        clonedLeaderPoly2.Dispose();
                        leaderPoly2.Dispose();
                    }

                    if (this.LeaderOn) DrawDot(vd, BurnLabel, trans, btr);
                    break;
                // Draws a rectangle around the text, never smaller than a square, with the leader
                // spliced in at the nearest corner.
                case NumberShape.Square:
                    // Half of the box side in text heights: height 4 gives a half-size of 6, so a
                    // 12 by 12 box.
                    double sqrWH = actualTextHeight * 1.5;
                    camDir = mText.Direction;
                    Vector2d dirVec = camDir.Convert2d(this.LabelPlaneInt);
                    dirVec = dirVec.DivideBy(dirVec.Length);
                    // The perpendicular to the text within the plane gives the box's up direction.
                    Vector2d normDirVec = dirVec.RotateBy(Math.PI / 2);
                    normDirVec = normDirVec.DivideBy(normDirVec.Length);
                    // Extra half-length when the text is wider than the box. Text 10 wide with
                    // half-size 6 gives (10 − 6) / 2 = 2, so the box reaches 8 each way along the
                    // text; narrow text gives a negative value, which is clamped to 0.
                    double squarePctOffs = (mText.ActualWidth - sqrWH) / 2;
                    squarePctOffs = Math.Max(0.0d, squarePctOffs);
                    Point2d ptCntr2;
                    tmpLabelLocPt2d = mText.Location.Convert2d(this.LabelPlaneInt);
                    ptCntr2 = tmpLabelLocPt2d;
                    Point2d ptTRC = ptCntr2 + (normDirVec * sqrWH) + (dirVec * (sqrWH + squarePctOffs));
                    Point2d ptBRC = ptCntr2 + (normDirVec.Negate() * sqrWH) + (dirVec * (sqrWH + squarePctOffs));
                    Point2d ptTLC = ptCntr2 + (normDirVec * sqrWH) + (dirVec.Negate() * (sqrWH + squarePctOffs));
                    Point2d ptBLC = ptCntr2 + (normDirVec.Negate() * sqrWH) + (dirVec.Negate() * (sqrWH + squarePctOffs));

                    // The corner nearest LeaderPoint is chosen; ties keep the earlier corner in
                    // the order TR, BR, BL, TL.
                    Point2d closestSqrP = ptTRC;
                    if (this.LeaderPoint.GetDistanceTo(closestSqrP) > this.LeaderPoint.GetDistanceTo(ptBRC)) closestSqrP = ptBRC;
                    if (this.LeaderPoint.GetDistanceTo(closestSqrP) > this.LeaderPoint.GetDistanceTo(ptBLC)) closestSqrP = ptBLC;
                    if (this.LeaderPoint.GetDistanceTo(closestSqrP) > this.LeaderPoint.GetDistanceTo(ptTLC)) closestSqrP = ptTLC;

                    Polyline squarePoly = new Polyline();
                    squarePoly.SetDatabaseDefaults(this.ParentFittingDb);
                    // The outline runs TR, BR, BL, TL and back to TR, with the leader spur
                    // inserted after the chosen corner.
                    squarePoly.AddVertexAt(squarePoly.NumberOfVertices, ptTRC, 0, 0, 0);
                    if (closestSqrP == ptTRC && this.LeaderOn)
                    {
                        squarePoly.AddVertexAt(squarePoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                        squarePoly.AddVertexAt(squarePoly.NumberOfVertices, ptTRC, 0, 0, 0);
                    }
                    squarePoly.AddVertexAt(squarePoly.NumberOfVertices, ptBRC, 0, 0, 0);
                    if (closestSqrP == ptBRC && this.LeaderOn)
                    {
                        squarePoly.AddVertexAt(squarePoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                        squarePoly.AddVertexAt(squarePoly.NumberOfVertices, ptBRC, 0, 0, 0);
                    }
                    squarePoly.AddVertexAt(squarePoly.NumberOfVertices, ptBLC, 0, 0, 0);
                    if (closestSqrP == ptBLC && this.LeaderOn)
                    {
                        squarePoly.AddVertexAt(squarePoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                        squarePoly.AddVertexAt(squarePoly.NumberOfVertices, ptBLC, 0, 0, 0);
                    }
                    squarePoly.AddVertexAt(squarePoly.NumberOfVertices, ptTLC, 0, 0, 0);
                    if (closestSqrP == ptTLC && this.LeaderOn)
                    {
                        squarePoly.AddVertexAt(squarePoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                        squarePoly.AddVertexAt(squarePoly.NumberOfVertices, ptTLC, 0, 0, 0);
                    }
                    squarePoly.AddVertexAt(squarePoly.NumberOfVertices, ptTRC, 0, 0, 0);

                    Polyline clonedSqrPoly = (Polyline)squarePoly.Clone();
                    try
                    {
                        clonedSqrPoly.TransformBy(adjustLabelPlaneToWCS);
                    }
                    catch { }

                    clonedSqrPoly.LayerId = this.TextLayerId;
                    if (this.Voided)
                    {
                        clonedSqrPoly.ColorIndex = VoidColorIndex;
                    }
                    if (BurnLabel)
                    {
                        btr.AppendEntity(clonedSqrPoly);
                        trans.AddNewlyCreatedDBObject(clonedSqrPoly, true);
                    }
                    else
                    {
                        // Update the graphics (required when outside of Transaction context)
                        if (vd.RegenType == RegenType.AllRegens)
                        {
                            clonedSqrPoly.ViewportDraw(vd);
                        }
                        else
                        {
                            vd.Geometry.Draw(clonedSqrPoly);
                        }
                        clonedSqrPoly.Dispose();
                        squarePoly.Dispose();
                    }

                    if (this.LeaderOn) DrawDot(vd, BurnLabel, trans, btr);
                    break;
                // Draws a hexagon with points at both text ends and flat top and bottom. The
                // EquipHex variant deepens for two-line text, adds a dividing line, enforces a
                // minimum width, and never draws a leader or dot.
                case NumberShape.EquipHex:
                case NumberShape.Hex:
                    // Distance from the centre to the flat top and bottom edges: 1.5 text heights,
                    // or 6 for height 4.
                    double actualHexSpacing = actualTextHeight * 1.5;
                    bool twoLines = false;
                    // Two-line EquipHex text, meaning text taller than one text height, deepens
                    // the hexagon by 0.3125 heights, or 1.25 for height 4.
                    if (ContainerType == NumberShape.EquipHex && mText.ActualHeight > actualTextHeight)
                    {
                        actualHexSpacing += actualTextHeight * .3125;
                        twoLines = true;
                    }
                    // A regular hexagon's centre-to-point distance follows from its flat-edge
                    // distance: 6 / sin 60° ≈ 6.93 for height 4. The flat edges span half of that
                    // on either side.
                    double flatSpacing = actualHexSpacing / Math.Sin(Math.PI / 3);
                    camDir = mText.Direction;
                    Vector2d dir = camDir.Convert2d(this.LabelPlaneInt);
                    dir = dir.DivideBy(dir.Length);
                    Vector2d normDir = dir.RotateBy(Math.PI / 2);
                    normDir = normDir.DivideBy(normDir.Length);

                    tmpLabelLocPt2d = mText.Location.Convert2d(this.LabelPlaneInt);
                    Point2d center = tmpLabelLocPt2d;

                    // The base hexagon has two points on the text axis at ±flatSpacing and four on
                    // the top and bottom edges at ±flatSpacing/2 along the text.
                    Point2d hexTRC = center + (dir * flatSpacing);
                    Point2d hexBRC = center + (normDir.Negate() * actualHexSpacing) + (dir * (flatSpacing / 2));
                    Point2d hexBLC = center + (normDir.Negate() * actualHexSpacing) + (dir.Negate() * (flatSpacing / 2));
                    Point2d hexTLC = center + (dir.Negate() * flatSpacing);
                    Point2d hexTC = center + (normDir * actualHexSpacing) + (dir * (flatSpacing / 2));
                    Point2d hexBC = center + (normDir * actualHexSpacing) + (dir.Negate() * (flatSpacing / 2));

                    if (ContainerType == NumberShape.EquipHex)
                    {
                        double pctOffset = (mText.ActualWidth - flatSpacing) / 2;

                        // For EquipHex the stretch is at least 16 × AnnoScaleFactor − flatSpacing,
                        // so the end points lie at least 16 × AnnoScaleFactor from the centre (16
                        // at factor 1). Wider text stretches further, by half the excess of its
                        // width over flatSpacing.
                        pctOffset = Math.Max(16 * AnnoScaleFactor - flatSpacing, pctOffset);
                        // For two lines every point shifts down by 0.75 text heights, 3 for height
                        // 4; for one line the shift is a zero vector.
                        Vector2d shiftDown = twoLines ? (actualTextHeight / 2 + (actualTextHeight * .25)) * normDir.Negate() : 0 * normDir.Negate();

                        hexTRC = hexTRC + (dir * (pctOffset)) + (shiftDown);
                        hexBRC = hexBRC + (dir * (pctOffset)) + (shiftDown);
                        hexBLC = hexBLC + (dir.Negate() * (pctOffset)) + (shiftDown);
                        hexTLC = hexTLC + (dir.Negate() * (pctOffset)) + (shiftDown);
                        hexTC = hexTC + (dir * (pctOffset)) + (shiftDown);
                        hexBC = hexBC + (dir.Negate() * (pctOffset)) + (shiftDown);
                    }
                    else
                    {
                        // For Hex the stretch starts only once the text is wider than 1.3 ×
                        // flatSpacing, about 9 for height 4, and is clamped at zero. twoLines is
                        // only ever set for EquipHex, so the shift here is zero.
                        double pctOffset = (mText.ActualWidth - (flatSpacing * 1.3)) / 2;
                        pctOffset = Math.Max(0.0d, pctOffset);
                        Vector2d shiftDown = twoLines ? (actualTextHeight / 2 + (actualTextHeight * .25)) * normDir.Negate() : 0 * normDir.Negate();

                        hexTRC = hexTRC + (dir * (pctOffset)) + (shiftDown);
                        hexBRC = hexBRC + (dir * (pctOffset)) + (shiftDown);
                        hexBLC = hexBLC + (dir.Negate() * (pctOffset)) + (shiftDown);
                        hexTLC = hexTLC + (dir.Negate() * (pctOffset)) + (shiftDown);
                        hexTC = hexTC + (dir * (pctOffset)) + (shiftDown);
                        hexBC = hexBC + (dir.Negate() * (pctOffset)) + (shiftDown);
                    }

                    // The nearest of the six points to LeaderPoint is chosen; ties keep the
                    // earlier point in the order listed.
                    Point2d closestHexP = hexTC;
                    if (this.LeaderPoint.GetDistanceTo(closestHexP) > this.LeaderPoint.GetDistanceTo(hexTRC)) closestHexP = hexTRC;
                    if (this.LeaderPoint.GetDistanceTo(closestHexP) > this.LeaderPoint.GetDistanceTo(hexBRC)) closestHexP = hexBRC;
                    if (this.LeaderPoint.GetDistanceTo(closestHexP) > this.LeaderPoint.GetDistanceTo(hexBLC)) closestHexP = hexBLC;
                    if (this.LeaderPoint.GetDistanceTo(closestHexP) > this.LeaderPoint.GetDistanceTo(hexTLC)) closestHexP = hexTLC;
                    if (this.LeaderPoint.GetDistanceTo(closestHexP) > this.LeaderPoint.GetDistanceTo(hexBC)) closestHexP = hexBC;

                    Polyline hexPoly = new Polyline();
                    hexPoly.SetDatabaseDefaults(this.ParentFittingDb);
                    hexPoly.LayerId = this.TextLayerId;
                    hexPoly.AddVertexAt(hexPoly.NumberOfVertices, hexTC, 0, 0, 0);
                    // Leader spurs are spliced in only for plain Hex.
                    if (closestHexP == hexTC && this.LeaderOn && ContainerType != NumberShape.EquipHex)
                    {
                        hexPoly.AddVertexAt(hexPoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                        hexPoly.AddVertexAt(hexPoly.NumberOfVertices, hexTC, 0, 0, 0);
                    }
                    hexPoly.AddVertexAt(hexPoly.NumberOfVertices, hexTRC, 0, 0, 0);
                    if (closestHexP == hexTRC && this.LeaderOn && ContainerType != NumberShape.EquipHex)
                    {
                        hexPoly.AddVertexAt(hexPoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                        hexPoly.AddVertexAt(hexPoly.NumberOfVertices, hexTRC, 0, 0, 0);
                    }
                    hexPoly.AddVertexAt(hexPoly.NumberOfVertices, hexBRC, 0, 0, 0);
                    if (closestHexP == hexBRC && this.LeaderOn && ContainerType != NumberShape.EquipHex)
                    {
                        hexPoly.AddVertexAt(hexPoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                        hexPoly.AddVertexAt(hexPoly.NumberOfVertices, hexBRC, 0, 0, 0);
                    }
                    hexPoly.AddVertexAt(hexPoly.NumberOfVertices, hexBLC, 0, 0, 0);
                    if (closestHexP == hexBLC && this.LeaderOn && ContainerType != NumberShape.EquipHex)
                    {
                        hexPoly.AddVertexAt(hexPoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                        hexPoly.AddVertexAt(hexPoly.NumberOfVertices, hexBLC, 0, 0, 0);
                    }
                    hexPoly.AddVertexAt(hexPoly.NumberOfVertices, hexTLC, 0, 0, 0);
                    if (closestHexP == hexTLC && this.LeaderOn && ContainerType != NumberShape.EquipHex)
                    {
                        hexPoly.AddVertexAt(hexPoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                        hexPoly.AddVertexAt(hexPoly.NumberOfVertices, hexTLC, 0, 0, 0);
                    }
                    hexPoly.AddVertexAt(hexPoly.NumberOfVertices, hexBC, 0, 0, 0);
                    if (closestHexP == hexBC && this.LeaderOn && ContainerType != NumberShape.EquipHex)
                    {
                        hexPoly.AddVertexAt(hexPoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                        hexPoly.AddVertexAt(hexPoly.NumberOfVertices, hexBC, 0, 0, 0);
                    }
                    hexPoly.AddVertexAt(hexPoly.NumberOfVertices, hexTC, 0, 0, 0);
                    // Two-line EquipHex adds a line across between the two end points, dividing
                    // the hexagon between the text lines.
                    if (ContainerType == NumberShape.EquipHex & twoLines)
                    {
                        hexPoly.AddVertexAt(hexPoly.NumberOfVertices, hexTRC, 0, 0, 0);
                        hexPoly.AddVertexAt(hexPoly.NumberOfVertices, hexTLC, 0, 0, 0);
                    }

                    Polyline clonedHexPoly = (Polyline)hexPoly.Clone();
                    try
                    {
                        clonedHexPoly.TransformBy(adjustLabelPlaneToWCS);
                    }
                    catch { }

                    clonedHexPoly.LayerId = this.TextLayerId;
                    if (this.Voided)
                    {
                        clonedHexPoly.ColorIndex = VoidColorIndex;
                    }
                    if (BurnLabel)
                    {
                        btr.AppendEntity(clonedHexPoly);
                        trans.AddNewlyCreatedDBObject(clonedHexPoly, true);
                    }
                    else
                    {
                        // Update the graphics (required when outside of Transaction context)
                        if (vd.RegenType == RegenType.AllRegens)
                        {
                            clonedHexPoly.ViewportDraw(vd);
                        }
                        else
                        {
                            vd.Geometry.Draw(clonedHexPoly);
                        }
                        clonedHexPoly.Dispose();
                        hexPoly.Dispose();
                    }

                    // EquipHex draws no tip dot.
                    if (this.LeaderOn && ContainerType != NumberShape.EquipHex) DrawDot(vd, BurnLabel, trans, btr);
                    break;
                default:
                    break;
            }
            // Records the contents, including any width wrapper, before the text is burned or
            // disposed.
            this.CompiledText = mText.Contents;
            // The text is output after every outline.
            if (BurnLabel)
            {
                btr.AppendEntity(mText);
                trans.AddNewlyCreatedDBObject(mText, true);
            }
            else
            {
                // Update the graphics (required when outside of Transaction context)
                if (vd.RegenType == RegenType.AllRegens)
                {
                    mText.ViewportDraw(vd);
                }
                else
                {
                    vd.Geometry.Draw(mText);
                }
                mText.Dispose();
                mText = null;
            }
        }

        /// <summary>
        /// Leader-only variant of DrawBaseLabelLeader. It uses the same height, camera, FollowView
        /// and plate-leader steps, but has no container shapes and no height or colour overrides,
        /// and it passes the plane matrix through LabelUtilities.RemoveScaling. It does not set
        /// CompiledText.
        /// </summary>
        public void DrawBaseMEPPipeLabelLeader(ViewportDraw vd, bool BurnLabel = false, OpenCloseTransaction trans = null, BlockTableRecord btr = null)
        {
            if (this.ParentFittingDb == null)
            {
                this.ParentFittingDb = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            }

            ConversionType CurrConversionType = UserData.GetConversionType("CurrConversionType", ConversionType.Invalid);

            double TextHeight48 = UserData.GetDouble("TextHeight48", 4);
            int VoidColorIndex = UserData.GetInt("VoidColorIndex", 10);
            if (!string.IsNullOrEmpty(this.ObjLayerNameUsedForVoids)) VoidColorIndex = UserData.GetInt(this.ObjLayerNameUsedForVoids + "-VoidColorIndex", VoidColorIndex);

            try
            {
                vd.SubEntityTraits.Layer = this.TextLayerId;
            }
            catch { }

            // Text height follows the annotation scale alone, because TextHeightOverride is not
            // read here.
            this.AnnoScaleFactor = Math.Round(1 / this.AnnoScale.Scale, 0) / 48;
            double actualTextHeight = TextHeight48 * this.AnnoScaleFactor;
            this.LabelPlaneInt = this.LabelPlane;

            Vector3d camUp = new Vector3d(0, 1, 0);

            Vector3d camDir;
            MText mText;
            Matrix3d ucs;
            if (BurnLabel)
            {
                //get current user coordinate system matrix
                ucs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;

                camDir = ((Point3d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWDIR")).GetAsVector().TransformBy(ucs);

                //The following code sets the camUp Vector X, Y, Z to the camera direction, rotates it 90 degrees around the Z axis using the
                //right hand rule, then it recalculates the camera up vector to be perpendicular to the camera normal so the text can be rotated.
                camUp = camDir.GetPerpendicularVector().RotateBy(-Math.PI / 2, camDir.Negate());
            }
            else
            {
                //Get Camera Direction for the current viewport 
                camDir = vd.Viewport.ViewDirection;

                camUp = LabelUtilities.PlotAdjustedCameraUp(vd);
            }
            if (AutoRotation == AutoRotateType.FollowView)
            {
                Point3d textPtTmp = this.LabelPlaneInt.EvaluatePoint(this.TextPoint);
                Point3d leaderPtTmp = this.LabelPlaneInt.EvaluatePoint(this.LeaderPoint);

                Vector3d textVector = camUp.RotateBy(-Math.PI / 2, camDir);

                this.LabelPlaneInt = new Plane(textPtTmp, textVector, camUp);

                textPtTmp = textPtTmp.Project(this.LabelPlaneInt, this.LabelPlaneInt.Normal);
                leaderPtTmp = leaderPtTmp.Project(this.LabelPlaneInt, this.LabelPlaneInt.Normal);

                this.TextPoint = textPtTmp.Convert2d(this.LabelPlaneInt);
                this.LeaderPoint = leaderPtTmp.Convert2d(this.LabelPlaneInt);
            }
            Vector3d LabelPlaneNormal = this.LabelPlaneInt.Normal;
            Vector3d planeUp = new Vector3d(this.LabelPlaneInt, new Vector2d(0, 1));
            Vector3d normalCam = camUp.ProjectTo(this.LabelPlaneInt.Normal, this.LabelPlaneInt.Normal);
            string ViewQuadrant = LabelUtilities.GetViewQuad(camUp, this.LabelPlaneInt);

            mText = new MText();
            mText.SetDatabaseDefaults(this.ParentFittingDb);
            mText.TextHeight = actualTextHeight;
            mText.Contents = this.TextValue;
            if (CurrConversionType == ConversionType.Met_Met || CurrConversionType == ConversionType.Imp_MetH || CurrConversionType == ConversionType.Imp_MetS)
                mText.Contents = "{\\W0.6;" + mText.Contents + "}";

            // A NaN X in TextPoint ends the draw before anything is output.
            if (Double.IsNaN(this.TextPoint.X)) { return; }

            mText.Location = this.LabelPlaneInt.EvaluatePoint(this.TextPoint);
            mText.Attachment = AttachmentPoint.MiddleCenter;
            mText.Normal = this.LabelPlaneInt.Normal;
            mText.TextStyleId = this.TextStyleId;
            mText.LayerId = this.TextLayerId;
            if (this.Voided)
            {
                mText.ColorIndex = VoidColorIndex;
            }
            if (this.TextOn == false)
            {
                mText.Visible = false;
            }
            mText.Direction = LabelUtilities.DetermineTextDirection(camUp, this.LabelPlaneInt, this.AutoRotation, this.ManualRotation, this.ConnFollowDirection);
            mText.BackgroundScaleFactor = this.TextMaskScale;
            mText.UseBackgroundColor = true;
            if (Math.Abs(this.TextMaskScale) > 0.0001) mText.BackgroundFill = this.TextMasking;
            else mText.BackgroundFill = false;
            Matrix3d adjustLabelPlaneToWCS = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                this.LabelPlaneInt.EvaluatePoint(new Point2d(0, 0)), new Vector3d(this.LabelPlaneInt, new Vector2d(1, 0)), new Vector3d(this.LabelPlaneInt, new Vector2d(0, 1)), this.LabelPlaneInt.Normal);

            // The matrix is passed by reference to LabelUtilities.RemoveScaling, so any change it
            // makes applies to every transform that follows.
            LabelUtilities.RemoveScaling(ref adjustLabelPlaneToWCS);

            // Uses the same plate construction as DrawBaseLabelLeader's no-container case:
            // LeaderPoint, then plate far end, then plate near end.
            if (this.LeaderOn)
            {
                double leaderPlateOffsetDist = actualTextHeight * 0.1875;
                double leaderPlateLineLen = actualTextHeight * 0.5;

                Point3d actualLeaderEndPoint = this.LabelPlaneInt.EvaluatePoint(this.LeaderPoint);

                Vector3d leaderLineDir = actualLeaderEndPoint.GetVectorTo(mText.Location);
                Vector3d planeNormal = this.LabelPlaneInt.Normal;
                double angleToDevUp = leaderLineDir.GetAngleTo(normalCam, planeNormal);

                bool plateExtentsInReverse = false;

                camDir = mText.Direction;
                Vector3d plateExtentDir = camDir.Negate();
                // Above 180 degrees the plate moves to the text's forward side, and the text is
                // later anchored MiddleRight.
                if (angleToDevUp * (180 / Math.PI) > 180)
                {
                    plateExtentDir = mText.Direction;
                    plateExtentsInReverse = true;
                }

                Point3d leaderPlateOffsetPoint = mText.Location + plateExtentDir * (mText.ActualWidth / 2 + leaderPlateOffsetDist);
                Point3d leaderPlateOffsetEndPnt = leaderPlateOffsetPoint + plateExtentDir * leaderPlateLineLen;

                Point2d leaderPlateOffsetPnt = leaderPlateOffsetPoint.Convert2d(this.LabelPlaneInt);
                Point2d leaderPlateOffsetEndPnt2 = leaderPlateOffsetEndPnt.Convert2d(this.LabelPlaneInt);

                Polyline leaderPoly = new Polyline();
                leaderPoly.SetDatabaseDefaults(this.ParentFittingDb);

                leaderPoly.AddVertexAt(leaderPoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                leaderPoly.AddVertexAt(leaderPoly.NumberOfVertices, leaderPlateOffsetEndPnt2, 0, 0, 0);
                leaderPoly.AddVertexAt(leaderPoly.NumberOfVertices, leaderPlateOffsetPnt, 0, 0, 0);

                Polyline clonedLeaderPoly = (Polyline)leaderPoly.Clone();
                try
                {
                    clonedLeaderPoly.TransformBy(adjustLabelPlaneToWCS);
                }
                catch { }

                clonedLeaderPoly.LayerId = this.TextLayerId;
                if (this.Voided)
                {
                    clonedLeaderPoly.ColorIndex = VoidColorIndex;
                }
                if (BurnLabel)
                {
                    btr.AppendEntity(clonedLeaderPoly);
                    trans.AddNewlyCreatedDBObject(clonedLeaderPoly, true);
                }
                else
                {
                    // Update the graphics (required when outside of Transaction context)
                    if (vd.RegenType == RegenType.AllRegens)
                    {
                        clonedLeaderPoly.ViewportDraw(vd);
                    }
                    else
                    {
                        vd.Geometry.Draw(clonedLeaderPoly);
                    }
                    clonedLeaderPoly.Dispose();
                    clonedLeaderPoly = null;
                    leaderPoly.Dispose();
                    leaderPoly = null;
                }

                // The tip marker follows LeaderEnd just as in the base method.
                switch (this.LeaderEnd)
                {
                    case LeaderEndType.Arrow:
                        double theta = planeUp.GetAngleTo(leaderPlateOffsetEndPnt.GetVectorTo(actualLeaderEndPoint), this.LabelPlaneInt.Normal);
                        DrawArrow(vd, theta, BurnLabel, trans, btr);
                        break;
                    case LeaderEndType.Dot:
                        DrawDot(vd, BurnLabel, trans, btr);
                        break;
                    default: //Do nothing
                        break;
                }

                // The text stays in place but is attached at the end beside the plate, unless
                // CenterText is set.
                if (!this.CenterText)
                {
                    if (plateExtentsInReverse)
                    {
                        mText.Attachment = AttachmentPoint.MiddleRight;
                        mText.Location = mText.Location + mText.Direction * (mText.ActualWidth / 2);
                    }

                    else
                    {
                        mText.Attachment = AttachmentPoint.MiddleLeft;
                        mText.Location = mText.Location + (mText.Direction.Negate() * (mText.ActualWidth / 2));
                    }
                }
            }
            // Only the text follows the leader, since this path has no container.
            if (BurnLabel)
            {
                btr.AppendEntity(mText);
                trans.AddNewlyCreatedDBObject(mText, true);
            }
            else
            {
                // Update the graphics (required when outside of Transaction context)
                if (vd.RegenType == RegenType.AllRegens)
                {
                    mText.ViewportDraw(vd);
                }
                else
                {
                    vd.Geometry.Draw(mText);
                }
                mText.Dispose();
                mText = null;
            }
        }
        /// <summary>
        /// Draws an elevation tag: one or two lines of text inside a box, with a centre line
        /// between the lines when two values are shown, optional rounded ends, a leader from the
        /// nearer box end and a dot at the tip. TopPrefix goes before AlternateTextValue on the
        /// upper line, and BottomPrefix before TextValue on the lower line. The box is sized from
        /// the text measured before any MessageText is added.
        /// </summary>
        public void DrawDualElevation(ViewportDraw vd, string TopPrefix, string BottomPrefix, bool BurnLabel = false, OpenCloseTransaction trans = null, BlockTableRecord btr = null)
        {
            if (this.ParentFittingDb == null)
            {
                this.ParentFittingDb = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            }

            // A valid elevation conversion type also triggers the narrowing wrapper further down,
            // alongside the three metric current types.
            ConversionType ElevConversionType = UserData.GetConversionType("ElevConversionType", ConversionType.Invalid);
            ConversionType CurrConversionType = UserData.GetConversionType("CurrConversionType", ConversionType.Invalid);

            double TextHeight48 = UserData.GetDouble("TextHeight48", 4);
            int VoidColorIndex = UserData.GetInt("VoidColorIndex", 10);
            if (!string.IsNullOrEmpty(this.ObjLayerNameUsedForVoids)) VoidColorIndex = UserData.GetInt(this.ObjLayerNameUsedForVoids + "-VoidColorIndex", VoidColorIndex);

            try
            {
                vd.SubEntityTraits.Layer = this.TextLayerId;
            }
            catch { }

            this.AnnoScaleFactor = Math.Round(1 / this.AnnoScale.Scale, 0) / 48;
            double actualTextHeight = TextHeight48 * this.AnnoScaleFactor;
            // gap and xtraWidth are padding in text heights: 1.5 and 1 for height 4.
            double gap = actualTextHeight * .375;
            double xtraWidth = actualTextHeight * .25;
            this.LabelPlaneInt = this.LabelPlane;

            Vector3d camUp = new Vector3d(0, 1, 0);

            Vector3d camDir;
            Vector3d worldUp;
            MText mText;
            if (BurnLabel)
            {
                //get current user coordinate system matrix
                Matrix3d ucs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;

                camDir = ((Point3d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWDIR")).GetAsVector().TransformBy(ucs);

                //The following code sets the camUp Vector X, Y, Z to the camera direction, rotates it 90 degrees around the Z axis using the
                //right hand rule, then it recalculates the camera up vector to be perpendicular to the camera normal so the text can be rotated.
                camUp = camDir.GetPerpendicularVector().RotateBy(-Math.PI / 2, camDir.Negate());
            }
            else
            {
                //Get Camera Direction for the current viewport 
                camDir = vd.Viewport.ViewDirection;

                camUp = LabelUtilities.PlotAdjustedCameraUp(vd);
            }
            worldUp = camUp.RotateBy(-Math.PI / 2, camDir);
            if (AutoRotation == AutoRotateType.FollowView)
            {
                Point3d textPtTmp = this.LabelPlaneInt.EvaluatePoint(this.TextPoint);
                Point3d leaderPtTmp = this.LabelPlaneInt.EvaluatePoint(this.LeaderPoint);

                Vector3d textVector = camUp.RotateBy(-Math.PI / 2, camDir);

                this.LabelPlaneInt = new Plane(textPtTmp, textVector, camUp);

                textPtTmp = textPtTmp.Project(this.LabelPlaneInt, this.LabelPlaneInt.Normal);
                leaderPtTmp = leaderPtTmp.Project(this.LabelPlaneInt, this.LabelPlaneInt.Normal);

                this.TextPoint = textPtTmp.Convert2d(this.LabelPlaneInt);
                this.LeaderPoint = leaderPtTmp.Convert2d(this.LabelPlaneInt);
            }
            Vector3d planeUp = new Vector3d(this.LabelPlaneInt, new Vector2d(0, 1));
            // Text direction in plane coordinates, with the plane's y-axis as the follow
            // direction. labelPerpDir is a quarter turn counter-clockwise from it, so positive
            // multiples point to the upper side.
            Vector2d labelDir = LabelUtilities.DetermineTextDirection(camUp, this.LabelPlaneInt, this.AutoRotation, this.ManualRotation, planeUp).Convert2d(this.LabelPlaneInt);
            Vector2d labelPerpDir = labelDir.RotateBy(Math.PI / 2);

            mText = new MText();
            mText.SetDatabaseDefaults(this.ParentFittingDb);
            mText.TextHeight = actualTextHeight;
            // Tighter line spacing keeps the two lines inside the box height (boxHeight).
            mText.LineSpacingFactor = .925;

            // If both values are present there are two lines, with the alternate value on top.
            // Otherwise there is one line: the alternate value when present, else TextValue, which
            // may itself be empty and leave only BottomPrefix.
            bool isDual = true;
            if (!string.IsNullOrEmpty(this.TextValue) && !string.IsNullOrEmpty(this.AlternateTextValue))
            {
                isDual = true;
                mText.Contents = TopPrefix + AlternateTextValue + Environment.NewLine + BottomPrefix + TextValue;
            }
            else
            {
                isDual = false;
                if (!string.IsNullOrEmpty(this.AlternateTextValue))
                    mText.Contents = TopPrefix + AlternateTextValue;
                else
                    mText.Contents = BottomPrefix + TextValue;
            }

            if (CurrConversionType == ConversionType.Met_Met || CurrConversionType == ConversionType.Imp_MetH || CurrConversionType == ConversionType.Imp_MetS || ElevConversionType != ConversionType.Invalid)
                mText.Contents = "{\\W0.6;" + mText.Contents + "}";

            // The text stays MiddleCenter at TextPoint, and the box below is built around the same
            // point.
            mText.Location = this.LabelPlaneInt.EvaluatePoint(this.TextPoint);
            mText.Attachment = AttachmentPoint.MiddleCenter;
            mText.Normal = this.LabelPlaneInt.Normal;
            mText.TextStyleId = this.TextStyleId;
            mText.LayerId = this.TextLayerId;
            if (this.Voided)
            {
                mText.ColorIndex = VoidColorIndex;
            }
            if (this.TextOn == false)
            {
                mText.Visible = false;
            }
            Vector3d visualLeft = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, 0)).GetVectorTo(this.LabelPlaneInt.EvaluatePoint(new Point2d(0, 1)));
            mText.Direction = LabelUtilities.DetermineTextDirection(camUp, this.LabelPlaneInt, this.AutoRotation, this.ManualRotation, planeUp);

            // The box length is the text width plus 2 × xtraWidth, but never under 6 text heights.
            // Height 4 and text 15 wide give max(17, 24) = 24.
            double elevCntrLineLen = Math.Max(mText.ActualWidth + (2 * xtraWidth), actualTextHeight * 6);
            // The box height is two text heights plus four gaps: 8 + 6 = 14 for height 4.
            double boxHeight = actualTextHeight * 2 + (gap * 4);
            // Rounded ends lengthen the box by half its height less 0.35 text heights: 7 − 1.4 =
            // 5.6 for height 4, giving 29.6 in the example above.
            if (this.ContainerType == NumberShape.ElevationRounded)
            {
                elevCntrLineLen += (boxHeight / 2) - (actualTextHeight * 0.35);
            }
            Polyline elevCntrLinePoly = new Polyline();
            elevCntrLinePoly.SetDatabaseDefaults(this.ParentFittingDb);
            // In the dual case the path runs from the right middle point around the bottom half to
            // the left, back along the centre line to the right, then around the top half. The
            // centre line therefore separates the two text lines.
            if (isDual == true)
            {
                // Points are measured from TextPoint: R and L at half the length along the text
                // axis, and the corners also half the box height above or below.
                Point2d dblCntR = this.TextPoint + (labelDir * (elevCntrLineLen / 2));
                Point2d dblCntBR = this.TextPoint + (labelDir * (elevCntrLineLen / 2)) + (labelPerpDir.Negate() * (boxHeight / 2));
                Point2d dblCntBL = this.TextPoint + (labelDir.Negate() * (elevCntrLineLen / 2)) + (labelPerpDir.Negate() * (boxHeight / 2));
                Point2d dblCntL = this.TextPoint + (labelDir.Negate() * (elevCntrLineLen / 2));
                Point2d dblCntTL = this.TextPoint + (labelDir.Negate() * (elevCntrLineLen / 2)) + (labelPerpDir * (boxHeight / 2));
                Point2d dblCntTR = this.TextPoint + (labelDir * (elevCntrLineLen / 2)) + (labelPerpDir * (boxHeight / 2));

                double endBulge = 0;
                // Rounded ends pull the corners in by half the box height and give the end
                // segments bulge tan(π/8) ≈ 0.414, a 90-degree arc. R to BR and BL to L then form
                // quarter circles of radius boxHeight/2, so each end becomes a semicircle.
                if (this.ContainerType == NumberShape.ElevationRounded)
                {
                    Vector2d labelDirTrimmed = ((boxHeight) / 2) * labelDir.Negate();
                    dblCntTR += labelDirTrimmed;
                    dblCntBR += labelDirTrimmed;
                    dblCntTL += labelDirTrimmed.Negate();
                    dblCntBL += labelDirTrimmed.Negate();
                    endBulge = Math.Tan(Math.PI / 8);
                }

                // The leader joins whichever of R and L is nearer LeaderPoint; a tie goes to R.
                Point2d closesElevCntrLinePnt = dblCntR;
                if (this.LeaderPoint.GetDistanceTo(closesElevCntrLinePnt) > this.LeaderPoint.GetDistanceTo(dblCntL)) closesElevCntrLinePnt = dblCntL;

                // For R, the path starts at R, goes out to LeaderPoint, and returns to R before
                // the outline continues.
                if (closesElevCntrLinePnt == dblCntR && this.LeaderOn)
                {
                    elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, dblCntR, 0, 0, 0);
                    elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                }
                elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, dblCntR, -1 * endBulge, 0, 0);
                elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, dblCntBR, 0, 0, 0);
                elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, dblCntBL, -1 * endBulge, 0, 0);
                elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, dblCntL, 0, 0, 0);
                // For L, the spur goes out and back at L before the centre line.
                if (closesElevCntrLinePnt == dblCntL && this.LeaderOn)
                {
                    elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                    elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, dblCntL, 0, 0, 0);
                }
                elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, dblCntR, endBulge, 0, 0);
                elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, dblCntTR, 0, 0, 0);
                elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, dblCntTL, endBulge, 0, 0);
                elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, dblCntL, 0, 0, 0);
            }
            else
            {
                // A single line gets a plain rectangle whose height is the box height minus one
                // text height, 10 for height 4, with the same rounded-end option.
                Point2d sglCntTR = this.TextPoint + (labelDir * (elevCntrLineLen / 2)) + (labelPerpDir * ((boxHeight / 2) - (actualTextHeight / 2)));
                Point2d sglCntBR = this.TextPoint + (labelDir * (elevCntrLineLen / 2)) + (labelPerpDir.Negate() * ((boxHeight / 2) - (actualTextHeight / 2)));
                Point2d sglCntBL = this.TextPoint + (labelDir.Negate() * (elevCntrLineLen / 2)) + (labelPerpDir.Negate() * ((boxHeight / 2) - (actualTextHeight / 2)));
                Point2d sglCntTL = this.TextPoint + (labelDir.Negate() * (elevCntrLineLen / 2)) + (labelPerpDir * ((boxHeight / 2) - (actualTextHeight / 2)));

                double endBulge = 0;
                if (this.ContainerType == NumberShape.ElevationRounded)
                {
                    Vector2d labelDirTrimmed = ((boxHeight) / 2) * labelDir.Negate();
                    sglCntTR += labelDirTrimmed;
                    sglCntBR += labelDirTrimmed;
                    sglCntTL += labelDirTrimmed.Negate();
                    sglCntBL += labelDirTrimmed.Negate();
                    endBulge = Math.Tan(Math.PI / 8);
                }

                // The leader joins the nearer of the two top corners; a tie goes to TR.
                Point2d closesElevCntrLinePnt = sglCntTR;
                if (this.LeaderPoint.GetDistanceTo(closesElevCntrLinePnt) > this.LeaderPoint.GetDistanceTo(sglCntTL)) closesElevCntrLinePnt = sglCntTL;

                if (closesElevCntrLinePnt == sglCntTR && this.LeaderOn)
                {
                    elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, sglCntTR, 0, 0, 0);
                    elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                }
                elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, sglCntTR, -1 * endBulge, 0, 0);
                elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, sglCntBR, 0, 0, 0);
                elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, sglCntBL, -1 * endBulge, 0, 0);
                elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, sglCntTL, 0, 0, 0);
                if (closesElevCntrLinePnt == sglCntTL && this.LeaderOn)
                {
                    elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                    elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, sglCntTL, 0, 0, 0);
                }
                // Returning to TR closes the outline along the top edge.
                elevCntrLinePoly.AddVertexAt(elevCntrLinePoly.NumberOfVertices, sglCntTR, endBulge, 0, 0);
            }

            Polyline clonedLeaderPoly = (Polyline)elevCntrLinePoly.Clone();
            // The matrix is built only once the box is complete, and it goes through the same
            // RemoveScaling step as in the other methods.
            Matrix3d adjustLabelPlaneToWCS = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                this.LabelPlaneInt.EvaluatePoint(new Point2d(0, 0)), new Vector3d(this.LabelPlaneInt, new Vector2d(1, 0)), new Vector3d(this.LabelPlaneInt, new Vector2d(0, 1)), this.LabelPlaneInt.Normal);

            LabelUtilities.RemoveScaling(ref adjustLabelPlaneToWCS);
            try
            {
                clonedLeaderPoly.TransformBy(adjustLabelPlaneToWCS);
            }
            catch { }

            clonedLeaderPoly.LayerId = this.TextLayerId;
            if (this.Voided)
            {
                clonedLeaderPoly.ColorIndex = VoidColorIndex;
            }

            // The message is added after the box was sized, so it does not widen the box. The
            // leading blank line balances the message line, so the elevation text stays centred on
            // TextPoint.
            if (string.IsNullOrEmpty(this.MessageText) == false) mText.Contents = Environment.NewLine + mText.Contents + Environment.NewLine + this.MessageText;
            this.CompiledText = mText.Contents;
            // Both entities are appended to btr before either is registered with the transaction.
            if (BurnLabel)
            {
                btr.AppendEntity(mText);
                btr.AppendEntity(clonedLeaderPoly);
                trans.AddNewlyCreatedDBObject(mText, true);
                trans.AddNewlyCreatedDBObject(clonedLeaderPoly, true);
            }
            else
            {
                // Update the graphics (required when outside of Transaction context)
                if (vd.RegenType == RegenType.AllRegens)
                {
                    clonedLeaderPoly.ViewportDraw(vd);
                    // TextOn hides the text on both draw paths.
                    if (this.TextOn == true) mText.ViewportDraw(vd);
                }
                else
                {
                    vd.Geometry.Draw(clonedLeaderPoly);
                    if (this.TextOn == true) vd.Geometry.Draw(mText);
                }
                mText.Dispose();
                clonedLeaderPoly.Dispose();
                elevCntrLinePoly.Dispose();
            }

            // The tip dot is drawn whenever the leader is on, and LeaderEnd is not consulted.
            if (this.LeaderOn) DrawDot(vd, BurnLabel, trans, btr);
        }

        /// <summary>
        /// Draws a connection size, TextValue by AlternateTextValue, either as one line "A x B" or
        /// stacked as A, a small X and B on separate lines. Rotation, position and stacking are
        /// chosen from the view quadrant and from whether the text fits across VisibleConnWidth. It
        /// may add a plate leader and dot, and it sets ViewQuadrant and CompiledText.
        /// </summary>
        public void DrawConnRectTextLeader(ViewportDraw vd, double VisibleConnWidth, bool BurnLabel = false, OpenCloseTransaction trans = null, BlockTableRecord btr = null)
        {
            if (this.ParentFittingDb == null)
            {
                this.ParentFittingDb = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            }

            ConversionType CurrConversionType = UserData.GetConversionType("CurrConversionType", ConversionType.Invalid);

            double TextHeight48 = UserData.GetDouble("TextHeight48", 4);
            int VoidColorIndex = UserData.GetInt("VoidColorIndex", 10);
            if (!string.IsNullOrEmpty(this.ObjLayerNameUsedForVoids)) VoidColorIndex = UserData.GetInt(this.ObjLayerNameUsedForVoids + "-VoidColorIndex", VoidColorIndex);
            // Suffix that the stacked form moves onto its own line; empty by default.
            string OptionalSpiralConnSuffix = UserData.GetString("OptionalSpiralConnSuffix", "");

            // FollowConnection applies only while the text sits at its default point; once the
            // text is moved, the label behaves as FollowView.
            bool textAtDefault = false;
            if (this.TextPoint == this.TextPointDefault) textAtDefault = true;
            try
            {
                vd.SubEntityTraits.Layer = this.TextLayerId;
            }
            catch { }

            bool useStackedText = false;
            // The rotation starts from ManualRotation. The switch below may replace it, and cases
            // it does not match keep it.
            double TextRotation = this.ManualRotation;
            AutoRotateType ActualAutoRot = this.AutoRotation;
            if (this.AutoRotation == AutoRotateType.FollowConnection & !textAtDefault) ActualAutoRot = AutoRotateType.FollowView;

            this.LabelPlaneInt = this.LabelPlane;

            Vector3d camUp = new Vector3d(0, 1, 0);

            Vector3d camDir;
            MText mText;
            if (BurnLabel)
            {
                //get current user coordinate system matrix
                Matrix3d ucs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;

                camDir = ((Point3d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWDIR")).GetAsVector().TransformBy(ucs);

                //The following code sets the camUp Vector X, Y, Z to the camera direction, rotates it 90 degrees around the Z axis using the
                //right hand rule, then it recalculates the camera up vector to be perpendicular to the camera normal so the text can be rotated.
                camUp = camDir.GetPerpendicularVector().RotateBy(-Math.PI / 2, camDir.Negate());
            }
            else
            {
                //Get Camera Direction for the current viewport 
                camDir = vd.Viewport.ViewDirection;

                camUp = LabelUtilities.PlotAdjustedCameraUp(vd);
            }
            if (ActualAutoRot == AutoRotateType.FollowView)
            {
                Point3d textPtTmp = this.LabelPlaneInt.EvaluatePoint(this.TextPoint);
                Point3d leaderPtTmp = this.LabelPlaneInt.EvaluatePoint(this.LeaderPoint);

                Vector3d textVector = camUp.RotateBy(-Math.PI / 2, camDir);

                this.LabelPlaneInt = new Plane(textPtTmp, textVector, camUp);

                textPtTmp = textPtTmp.Project(this.LabelPlaneInt, this.LabelPlaneInt.Normal);
                leaderPtTmp = leaderPtTmp.Project(this.LabelPlaneInt, this.LabelPlaneInt.Normal);

                this.TextPoint = textPtTmp.Convert2d(this.LabelPlaneInt);
                this.LeaderPoint = leaderPtTmp.Convert2d(this.LabelPlaneInt);
            }
            Vector3d normalCam = camUp.ProjectTo(this.LabelPlaneInt.Normal, this.LabelPlaneInt.Normal);
            // This writes the field, and the switches below branch on it.
            this.ViewQuadrant = LabelUtilities.GetViewQuad(camUp, this.LabelPlaneInt);

            this.AnnoScaleFactor = Math.Round(1 / this.AnnoScale.Scale, 0) / 48;
            double actualTextHeight = TextHeight48 * this.AnnoScaleFactor;

            //This is the temporary label.  The base label drawn here is drawn without contentration/vertical break stacking alternatives.  It is used
            //to calculate measurements on so the other things can be drawn in the correct positions.
            double leaderPlateOffsetDist2 = actualTextHeight * 0.5;
            // In this method the plate gap used in the fit tests and the plate length used for
            // placement are both half a text height, 2 for height 4.
            double leaderPlateLineLen2 = actualTextHeight * 0.5;
            string connTextValue = this.TextValue;
            string connAltTextValue = this.AlternateTextValue;
            if (CurrConversionType == ConversionType.Met_Met || CurrConversionType == ConversionType.Imp_MetH || CurrConversionType == ConversionType.Imp_MetS)
            {
                // The wrapper is applied to local copies, so TextValue and AlternateTextValue
                // keep their stored values.
                connTextValue = "{\\W0.6;" + connTextValue + "}";
                connAltTextValue = "{\\W0.6;" + connAltTextValue + "}";
            }

            string connSingleLineTxt;
            string connDualLineTxt;
            // The one-line form joins the two values with an x padded by narrow spaces (MText
            // width factor 0.25).
            connSingleLineTxt = connTextValue + "{\\W0.25; }x{\\W0.25; }" + connAltTextValue;

            connDualLineTxt = "";
            // The stacked form uses a smaller X; \H0.7x scales it to 70 percent. When the
            // alternate value ends with a space plus the suffix, that tail (suffix length + 1
            // characters) is cut off and the suffix gets a fourth line. With the default empty
            // suffix, the test matches any alternate value ending in a space.
            if (connAltTextValue.EndsWith(" " + OptionalSpiralConnSuffix))
            {
                string tmpAltConnTxt = connAltTextValue.Remove(connAltTextValue.Length - (OptionalSpiralConnSuffix.Length + 1));
                connDualLineTxt = connTextValue + Environment.NewLine + "{\\H0.7x;X}" + Environment.NewLine + tmpAltConnTxt + Environment.NewLine + " " + OptionalSpiralConnSuffix;
            }
            else connDualLineTxt = connTextValue + Environment.NewLine + "{\\H0.7x;X}" + Environment.NewLine + connAltTextValue;

            // One MText is measured in both forms before the final contents are chosen.
            mText = new MText();
            mText.SetDatabaseDefaults(this.ParentFittingDb);

            // The tighter line spacing also affects the measured stacked height.
            mText.LineSpacingFactor = 0.8;

            mText.TextHeight = actualTextHeight;
            mText.Contents = connSingleLineTxt;

            mText.Location = this.LabelPlaneInt.EvaluatePoint(this.TextPoint);
            mText.Attachment = AttachmentPoint.MiddleCenter;
            mText.Normal = this.LabelPlaneInt.Normal;
            mText.TextStyleId = this.TextStyleId;
            mText.LayerId = this.TextLayerId;
            if (this.Voided)
            {
                mText.ColorIndex = VoidColorIndex;
            }
            // xtentsTmp is the width of the one-line form.
            double xtentsTmp = mText.ActualWidth;

            mText.Contents = connDualLineTxt;
            // yTentsTmp and dualLineWidth are the height and width of the stacked form.
            double yTentsTmp = mText.ActualHeight;
            double dualLineWidth = mText.ActualWidth;

            // FollowConnection places the text along the plane's y-axis from the plane origin
            // rather than at TextPoint. Its fit tests compare measured sizes with VisibleConnWidth
            // less the plate gap.
            switch (ActualAutoRot)
            {
                case AutoRotateType.FollowConnection:
                    switch (ViewQuadrant)
                    {
                        // In FR, one-line text wider than the threshold runs along the axis
                        // (rotation 0), centred half its width plus the plate length out.
                        // Otherwise it is turned −90 degrees and set half a text height plus the
                        // plate length out. With height 4 and visible width 20 the threshold is
                        // 18: width 15 gives −90 degrees at y = 4, and width 22 gives 0 at y = 13.
                        case "FR":
                            useStackedText = false;
                            if (xtentsTmp > (VisibleConnWidth) - leaderPlateOffsetDist2)
                            {
                                TextRotation = 0;
                                mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (xtentsTmp / 2) + leaderPlateLineLen2));
                            }
                            else
                            {
                                TextRotation = -Math.PI / 2;
                                mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (actualTextHeight / 2) + leaderPlateLineLen2));
                            }
                            break;
                        // R and L keep a fixed rotation and choose the form instead: stacked when
                        // the stacked height fits within the threshold, one-line otherwise.
                        case "R":
                            TextRotation = 0;
                            if (yTentsTmp > (VisibleConnWidth) - leaderPlateOffsetDist2)
                            {
                                useStackedText = false;
                                mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (xtentsTmp / 2) + leaderPlateLineLen2));
                            }
                            else
                            {
                                useStackedText = true;
                                mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (dualLineWidth / 2) + leaderPlateLineLen2));
                            }
                            break;
                        // BR, BL and FL repeat FR's test with their own rotations, but centre the
                        // fitting case on the stacked width.
                        case "BR":
                            useStackedText = false;
                            if (xtentsTmp > (VisibleConnWidth) - leaderPlateOffsetDist2)
                            {
                                TextRotation = 0;
                                mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (xtentsTmp / 2) + leaderPlateLineLen2));
                            }
                            else
                            {
                                TextRotation = Math.PI / 2;
                                mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (dualLineWidth / 2) + leaderPlateLineLen2));
                            }
                            break;
                        case "BL":
                            useStackedText = false;
                            if (xtentsTmp > (VisibleConnWidth) - leaderPlateOffsetDist2)
                            {
                                TextRotation = Math.PI;
                                mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (xtentsTmp / 2) + leaderPlateLineLen2));
                            }
                            else
                            {
                                TextRotation = Math.PI / 2;
                                mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (dualLineWidth / 2) + leaderPlateLineLen2));
                            }
                            break;
                        case "L":
                            TextRotation = Math.PI;
                            if (yTentsTmp > (VisibleConnWidth) - leaderPlateOffsetDist2)
                            {
                                useStackedText = false;
                                mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (xtentsTmp / 2) + leaderPlateLineLen2));
                            }
                            else
                            {
                                useStackedText = true;
                                mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (dualLineWidth / 2) + leaderPlateLineLen2));
                            }
                            break;
                        case "FL":
                            useStackedText = false;
                            if (xtentsTmp > (VisibleConnWidth) - leaderPlateOffsetDist2)
                            {
                                TextRotation = Math.PI;
                                mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (xtentsTmp / 2) + leaderPlateLineLen2));
                            }
                            else
                            {
                                TextRotation = -Math.PI / 2;
                                mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (dualLineWidth / 2) + leaderPlateLineLen2));
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                // FollowZero and FollowView share one rule: the rotation is the angle from the
                // plane's y-axis to the projected camera up, minus 90 degrees. A camera up at 90
                // degrees from the y-axis gives rotation 0.
                case AutoRotateType.FollowZero:
                case AutoRotateType.FollowView:
                    useStackedText = false;
                    Vector3d planeNormal = this.LabelPlaneInt.Normal;
                    Vector3d devicePlaneUpVector = new Vector3d(this.LabelPlaneInt, new Vector2d(0, 1));
                    TextRotation = devicePlaneUpVector.GetAngleTo(normalCam, planeNormal) - (Math.PI / 2);
                    break;
                // FollowQuad sets a fixed rotation per quadrant and keeps the one-line form.
                case AutoRotateType.FollowQuad:
                    switch (ViewQuadrant)
                    {
                        case "FR":
                        case "FL":
                            TextRotation = -Math.PI / 2;
                            break;
                        case "R":
                            TextRotation = 0;
                            break;
                        case "BR":
                        case "BL":
                            TextRotation = Math.PI / 2;
                            break;
                        case "L":
                            TextRotation = Math.PI;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }

            // The final contents are stacked or one-line as decided, ForceVertical forces the
            // stacked form, and the optional message lines come last.
            if (useStackedText == true) mText.Contents = connDualLineTxt;
            else mText.Contents = connSingleLineTxt;
            if (this.ForceVertical == true) mText.Contents = connDualLineTxt;
            if (string.IsNullOrEmpty(this.MessageText) == false) mText.Contents = Environment.NewLine + mText.Contents + Environment.NewLine + this.MessageText;
            // The direction is the plane's y-axis turned by TextRotation about the normal, so
            // rotation 0 runs the text along the y-axis.
            Vector3d vectorDir = new Vector3d(this.LabelPlaneInt, new Vector2d(0, 1));
            mText.Direction = vectorDir.RotateBy(TextRotation, this.LabelPlaneInt.Normal);

            if (this.LeaderOn)
            {
                // The leader plate uses the standard 0.1875 text-height gap here, not the
                // half-height value from the fit tests above.
                double leaderPlateOffsetDist = actualTextHeight * 0.1875;
                double leaderPlateLineLen = actualTextHeight * 0.5;

                Point3d actualLeaderEndPoint = this.LabelPlaneInt.EvaluatePoint(this.LeaderPoint);

                Vector3d leaderLineDir = actualLeaderEndPoint.GetVectorTo(mText.Location);
                Vector3d planeNormal = this.LabelPlaneInt.Normal;
                Vector3d devicePlaneUpVector = new Vector3d(this.LabelPlaneInt, new Vector2d(0, 1));
                double angleToDevUp = leaderLineDir.GetAngleTo(normalCam, planeNormal);

                camDir = mText.Direction;
                Vector3d plateExtentDir = camDir.Negate();
                // The plate side is chosen as in the base leader, but the text keeps its
                // MiddleCenter attachment.
                if (angleToDevUp * (180 / Math.PI) > 180)
                {
                    plateExtentDir = mText.Direction;
                }

                Point3d leaderPlateOffsetPoint = mText.Location + plateExtentDir * (mText.ActualWidth / 2 + leaderPlateOffsetDist);
                Point3d leaderPlateOffsetEndPnt = leaderPlateOffsetPoint + plateExtentDir * leaderPlateLineLen;

                Point2d leaderPlateOffsetPnt = leaderPlateOffsetPoint.Convert2d(this.LabelPlaneInt);
                Point2d leaderPlateOffsetEndPnt2 = leaderPlateOffsetEndPnt.Convert2d(this.LabelPlaneInt);

                Polyline leaderPoly = new Polyline();
                leaderPoly.SetDatabaseDefaults(this.ParentFittingDb);

                leaderPoly.AddVertexAt(leaderPoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                leaderPoly.AddVertexAt(leaderPoly.NumberOfVertices, leaderPlateOffsetEndPnt2, 0, 0, 0);
                leaderPoly.AddVertexAt(leaderPoly.NumberOfVertices, leaderPlateOffsetPnt, 0, 0, 0);

                Polyline clonedLeaderPoly = (Polyline)leaderPoly.Clone();
                // The plane-to-world matrix is built only when a leader is drawn, and it passes
                // through LabelUtilities.RemoveScaling.
                Matrix3d adjustLabelPlaneToWCS = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                this.LabelPlaneInt.EvaluatePoint(new Point2d(0, 0)), new Vector3d(this.LabelPlaneInt, new Vector2d(1, 0)), new Vector3d(this.LabelPlaneInt, new Vector2d(0, 1)), this.LabelPlaneInt.Normal);

                LabelUtilities.RemoveScaling(ref adjustLabelPlaneToWCS);
                try
                {
                    clonedLeaderPoly.TransformBy(adjustLabelPlaneToWCS);
                }
                catch { }

                clonedLeaderPoly.LayerId = this.TextLayerId;
                if (this.Voided)
                {
                    clonedLeaderPoly.ColorIndex = VoidColorIndex;
                }
                if (BurnLabel)
                {
                    btr.AppendEntity(clonedLeaderPoly);
                    trans.AddNewlyCreatedDBObject(clonedLeaderPoly, true);
                }
                else
                {
                    // Update the graphics (required when outside of Transaction context)
                    if (vd.RegenType == RegenType.AllRegens)
                    {
                        clonedLeaderPoly.ViewportDraw(vd);
                    }
                    else
                    {
                        vd.Geometry.Draw(clonedLeaderPoly);
                    }
                    clonedLeaderPoly.Dispose();
                    leaderPoly.Dispose();
                }

                // The tip always gets a dot here, and LeaderEnd is not consulted.
                DrawDot(vd, BurnLabel, trans, btr);
            }

            // Recorded after every content change, message lines included.
            this.CompiledText = mText.Contents;
            if (BurnLabel)
            {
                btr.AppendEntity(mText);
                trans.AddNewlyCreatedDBObject(mText, true);
            }
            else
            {
                // Update the graphics (required when outside of Transaction context)
                if (vd.RegenType == RegenType.AllRegens)
                {
                    mText.ViewportDraw(vd);
                }
                else
                {
                    vd.Geometry.Draw(mText);
                }
                mText.Dispose();
            }
        }

        /// <summary>
        /// Draws two separate MText objects that share one quadrant-based direction: TextValue at
        /// TextPoint and AlternateTextValue at LeaderPoint. No leader, container or dot is drawn;
        /// LeaderPoint only positions the second text.
        /// </summary>
        public void DrawConnSplitTextLeader(ViewportDraw vd, bool BurnLabel = false, OpenCloseTransaction trans = null, BlockTableRecord btr = null)
        {
            if (this.ParentFittingDb == null)
            {
                this.ParentFittingDb = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            }

            ConversionType CurrConversionType = UserData.GetConversionType("CurrConversionType", ConversionType.Invalid);

            double TextHeight48 = UserData.GetDouble("TextHeight48", 4);
            int VoidColorIndex = UserData.GetInt("VoidColorIndex", 10);
            if (!string.IsNullOrEmpty(this.ObjLayerNameUsedForVoids)) VoidColorIndex = UserData.GetInt(this.ObjLayerNameUsedForVoids + "-VoidColorIndex", VoidColorIndex);

            try
            {
                vd.SubEntityTraits.Layer = this.TextLayerId;
            }
            catch { }

            this.AnnoScaleFactor = Math.Round(1 / this.AnnoScale.Scale, 0) / 48;
            double actualTextHeight = TextHeight48 * this.AnnoScaleFactor;

            this.LabelPlaneInt = this.LabelPlane;

            Vector3d camUp = new Vector3d(0, 1, 0);

            Vector3d camDir;
            MText mText;
            if (BurnLabel)
            {
                //get current user coordinate system matrix
                Matrix3d ucs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;

                camDir = ((Point3d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWDIR")).GetAsVector().TransformBy(ucs);

                //The following code sets the camUp Vector X, Y, Z to the camera direction, rotates it 90 degrees around the Z axis using the
                //right hand rule, then it recalculates the camera up vector to be perpendicular to the camera normal so the text can be rotated.
                camUp = camDir.GetPerpendicularVector().RotateBy(-Math.PI / 2, camDir.Negate());
            }
            else
            {
                //Get Camera Direction for the current viewport 
                camDir = vd.Viewport.ViewDirection;

                camUp = LabelUtilities.PlotAdjustedCameraUp(vd);
            }
            if (AutoRotation == AutoRotateType.FollowView)
            {
                Point3d textPtTmp = this.LabelPlaneInt.EvaluatePoint(this.TextPoint);
                Point3d leaderPtTmp = this.LabelPlaneInt.EvaluatePoint(this.LeaderPoint);

                Vector3d textVector = camUp.RotateBy(-Math.PI / 2, camDir);

                this.LabelPlaneInt = new Plane(textPtTmp, textVector, camUp);

                textPtTmp = textPtTmp.Project(this.LabelPlaneInt, this.LabelPlaneInt.Normal);
                leaderPtTmp = leaderPtTmp.Project(this.LabelPlaneInt, this.LabelPlaneInt.Normal);

                this.TextPoint = textPtTmp.Convert2d(this.LabelPlaneInt);
                this.LeaderPoint = leaderPtTmp.Convert2d(this.LabelPlaneInt);
            }
            Vector3d normalCam = camUp.ProjectTo(this.LabelPlaneInt.Normal, this.LabelPlaneInt.Normal);
            // Writes the ViewQuadrant field, which the switch turns into a rotation from the
            // plane's y-axis.
            ViewQuadrant = LabelUtilities.GetViewQuad(camUp, this.LabelPlaneInt);
            // A quadrant code not listed leaves the rotation at 0.
            double textRotation = 0;
            switch (ViewQuadrant)
            {
                case "FR":
                    textRotation = -Math.PI / 2;
                    break;
                case "R":
                    textRotation = 0;
                    break;
                case "BR":
                    textRotation = Math.PI / 2;
                    break;
                case "L":
                    textRotation = Math.PI;
                    break;
                case "BL":
                    textRotation = Math.PI / 2;
                    break;
                case "FL":
                    textRotation = -Math.PI / 2;
                    break;
            }
            // Both texts share this direction: the plane's y-axis rotated about the normal.
            Vector3d vectorDir = new Vector3d(this.LabelPlaneInt, new Vector2d(0, 1));
            vectorDir = vectorDir.RotateBy(textRotation, this.LabelPlaneInt.Normal);

            mText = new MText();
            mText.SetDatabaseDefaults(this.ParentFittingDb);
            mText.TextHeight = actualTextHeight;
            mText.Contents = this.TextValue;
            if (CurrConversionType == ConversionType.Met_Met || CurrConversionType == ConversionType.Imp_MetH || CurrConversionType == ConversionType.Imp_MetS)
                mText.Contents = "{\\W0.6;" + mText.Contents + "}";
            mText.Location = this.LabelPlaneInt.EvaluatePoint(this.TextPoint);
            mText.Attachment = AttachmentPoint.MiddleCenter;
            mText.Normal = this.LabelPlaneInt.Normal;
            mText.Direction = vectorDir;
            mText.TextStyleId = this.TextStyleId;
            mText.LayerId = this.TextLayerId;
            if (this.Voided)
            {
                mText.ColorIndex = VoidColorIndex;
            }

            // The second text takes the same height, narrowing rule, style, layer and void colour
            // as the first.
            MText altMText = new MText();
            altMText.SetDatabaseDefaults(this.ParentFittingDb);
            altMText.TextHeight = actualTextHeight;
            altMText.Contents = this.AlternateTextValue;
            if (CurrConversionType == ConversionType.Met_Met || CurrConversionType == ConversionType.Imp_MetH || CurrConversionType == ConversionType.Imp_MetS)
                altMText.Contents = "{\\W0.6;" + altMText.Contents + "}";

            altMText.Location = this.LabelPlaneInt.EvaluatePoint(this.LeaderPoint);
            altMText.Attachment = AttachmentPoint.MiddleCenter;
            altMText.Normal = this.LabelPlaneInt.Normal;
            altMText.Direction = vectorDir;
            altMText.TextStyleId = this.TextStyleId;
            altMText.LayerId = this.TextLayerId;
            if (this.Voided)
            {
                altMText.ColorIndex = VoidColorIndex;
            }
            // Both texts are appended before either is registered with the transaction.
            if (BurnLabel)
            {
                btr.AppendEntity(mText);
                btr.AppendEntity(altMText);
                trans.AddNewlyCreatedDBObject(mText, true);
                trans.AddNewlyCreatedDBObject(altMText, true);
            }
            else
            {
                // Update the graphics (required when outside of Transaction context)
                if (vd.RegenType == RegenType.AllRegens)
                {
                    mText.ViewportDraw(vd);
                    altMText.ViewportDraw(vd);
                }
                else
                {
                    vd.Geometry.Draw(mText);
                    vd.Geometry.Draw(altMText);
                }
                mText.Dispose();
                altMText.Dispose();
            }
        }

        /// <summary>
        /// Draws a single connection size with an optional plate leader and dot. Under effective
        /// FollowConnection it places and turns the text from the view quadrant and from whether
        /// the text fits across VisibleConnWidth; otherwise LabelUtilities.DetermineTextDirection
        /// sets the direction. The text is output before the leader, whose geometry still reads the
        /// text's location and width.
        /// </summary>
        public void DrawConnRoundTextLeader(ViewportDraw vd, double VisibleConnWidth, bool BurnLabel = false, OpenCloseTransaction trans = null, BlockTableRecord btr = null)
        {
            if (this.ParentFittingDb == null)
            {
                this.ParentFittingDb = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            }

            ConversionType CurrConversionType = UserData.GetConversionType("CurrConversionType", ConversionType.Invalid);

            double TextHeight48 = UserData.GetDouble("TextHeight48", 4);
            int VoidColorIndex = UserData.GetInt("VoidColorIndex", 10);
            if (!string.IsNullOrEmpty(this.ObjLayerNameUsedForVoids)) VoidColorIndex = UserData.GetInt(this.ObjLayerNameUsedForVoids + "-VoidColorIndex", VoidColorIndex);

            try
            {
                vd.SubEntityTraits.Layer = this.TextLayerId;
            }
            catch { }

            // The same default-point rule as DrawConnRectTextLeader applies: moving the text turns
            // FollowConnection into FollowView.
            bool textAtDefault = false;
            if (this.TextPoint == this.TextPointDefault) textAtDefault = true;

            this.AnnoScaleFactor = Math.Round(1 / this.AnnoScale.Scale, 0) / 48;
            double actualTextHeight = TextHeight48 * this.AnnoScaleFactor;

            double TextRotation = this.ManualRotation;
            AutoRotateType ActualAutoRot = this.AutoRotation;
            if (this.AutoRotation == AutoRotateType.FollowConnection & !textAtDefault) ActualAutoRot = AutoRotateType.FollowView;
            this.LabelPlaneInt = this.LabelPlane;
            Vector3d camUp = new Vector3d(0, 1, 0);

            Vector3d camDir;
            MText mText;
            if (BurnLabel)
            {
                //get current user coordinate system matrix
                Matrix3d ucs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;

                camDir = ((Point3d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWDIR")).GetAsVector().TransformBy(ucs);

                //The following code sets the camUp Vector X, Y, Z to the camera direction, rotates it 90 degrees around the Z axis using the
                //right hand rule, then it recalculates the camera up vector to be perpendicular to the camera normal so the text can be rotated.
                camUp = camDir.GetPerpendicularVector().RotateBy(-Math.PI / 2, camDir.Negate());
            }
            else
            {
                //Get Camera Direction for the current viewport 
                camDir = vd.Viewport.ViewDirection;

                camUp = LabelUtilities.PlotAdjustedCameraUp(vd);
            }
            if (ActualAutoRot == AutoRotateType.FollowView)
            {
                Point3d textPtTmp = this.LabelPlaneInt.EvaluatePoint(this.TextPoint);
                Point3d leaderPtTmp = this.LabelPlaneInt.EvaluatePoint(this.LeaderPoint);

                Vector3d textVector = camUp.RotateBy(-Math.PI / 2, camDir);

                this.LabelPlaneInt = new Plane(textPtTmp, textVector, camUp);

                textPtTmp = textPtTmp.Project(this.LabelPlaneInt, this.LabelPlaneInt.Normal);
                leaderPtTmp = leaderPtTmp.Project(this.LabelPlaneInt, this.LabelPlaneInt.Normal);

                this.TextPoint = textPtTmp.Convert2d(this.LabelPlaneInt);
                this.LeaderPoint = leaderPtTmp.Convert2d(this.LabelPlaneInt);
            }
            Vector3d normalCam = camUp.ProjectTo(this.LabelPlaneInt.Normal, this.LabelPlaneInt.Normal);
            this.ViewQuadrant = LabelUtilities.GetViewQuad(camUp, this.LabelPlaneInt);

            mText = new MText();
            mText.SetDatabaseDefaults(this.ParentFittingDb);
            mText.TextHeight = actualTextHeight;
            mText.Contents = this.TextValue;
            if (CurrConversionType == ConversionType.Met_Met || CurrConversionType == ConversionType.Imp_MetH || CurrConversionType == ConversionType.Imp_MetS)
                mText.Contents = "{\\W0.6;" + mText.Contents + "}";

            mText.Location = this.LabelPlaneInt.EvaluatePoint(this.TextPoint);
            mText.Attachment = AttachmentPoint.MiddleCenter;
            mText.Normal = this.LabelPlaneInt.Normal;
            mText.TextStyleId = this.TextStyleId;
            mText.LayerId = this.TextLayerId;
            if (this.Voided)
            {
                mText.ColorIndex = VoidColorIndex;
            }

            //This is the temporary label.  The base label drawn here is drawn without contentration/vertical break stacking alternatives.  It is used
            //to calculate measurements on so the other things can be drawn in the correct positions.
            double leaderPlateOffsetDist = actualTextHeight * 0.5;
            // Half a text height serves both as the fit-test gap and as the placement offset, 2
            // for height 4.
            double leaderPlateLineLen = actualTextHeight * 0.5;
            if (ActualAutoRot == AutoRotateType.FollowConnection)
            {
                switch (ViewQuadrant)
                {
                    // In FR, text wider than VisibleConnWidth less the gap runs along the axis;
                    // otherwise it is turned −90 degrees and set closer, at half a text height
                    // plus the plate length. R and L always run along the axis, and the other
                    // quadrants centre on half the text width plus the plate length.
                    case "FR":
                        if (mText.ActualWidth > (VisibleConnWidth) - leaderPlateOffsetDist)
                        {
                            TextRotation = 0;
                            mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (mText.ActualWidth / 2) + leaderPlateLineLen));
                        }
                        else
                        {
                            TextRotation = -Math.PI / 2;
                            mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, actualTextHeight / 2 + leaderPlateLineLen));
                        }
                        break;
                    case "R":
                        TextRotation = 0;
                        mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (mText.ActualWidth / 2) + leaderPlateLineLen));
                        break;
                    case "BR":
                        if (mText.ActualWidth > (VisibleConnWidth) - leaderPlateOffsetDist)
                        {
                            TextRotation = 0;
                            mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (mText.ActualWidth / 2) + leaderPlateLineLen));
                        }
                        else
                        {
                            TextRotation = Math.PI / 2;
                            mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (mText.ActualWidth / 2) + leaderPlateLineLen));
                        }
                        break;
                    case "BL":
                        if (mText.ActualWidth > (VisibleConnWidth) - leaderPlateOffsetDist)
                        {
                            TextRotation = Math.PI;
                            mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (mText.ActualWidth / 2) + leaderPlateLineLen));
                        }
                        else
                        {
                            TextRotation = Math.PI / 2;
                            mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (mText.ActualWidth / 2) + leaderPlateLineLen));
                        }
                        break;
                    case "L":
                        TextRotation = Math.PI;
                        mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (mText.ActualWidth / 2) + leaderPlateLineLen));
                        break;
                    case "FL":
                        if (mText.ActualWidth > (VisibleConnWidth) - leaderPlateOffsetDist)
                        {
                            TextRotation = Math.PI;
                            mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (mText.ActualWidth / 2) + leaderPlateLineLen));
                        }
                        else
                        {
                            TextRotation = -Math.PI / 2;
                            mText.Location = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, (mText.ActualWidth / 2) + leaderPlateLineLen));
                        }
                        break;
                    default:
                        break;
                }
                // Unit vector along the plane's y-axis, turned by the chosen rotation to give the
                // text direction.
                Vector3d upVector = this.LabelPlaneInt.EvaluatePoint(new Point2d(0, 0)).GetVectorTo(this.LabelPlaneInt.EvaluatePoint(new Point2d(0, 1)));
                mText.Direction = upVector.RotateBy(TextRotation, this.LabelPlaneInt.Normal);
            }
            else
            {
                // Outside FollowConnection, the direction comes from the shared helper, with the
                // effective rotation mode.
                mText.Direction = LabelUtilities.DetermineTextDirection(camUp, this.LabelPlaneInt, ActualAutoRot, this.ManualRotation, this.ConnFollowDirection);
            }

            // The message lines are left off while the label still follows the connection at its
            // default point.
            if (this.AutoRotation != AutoRotateType.FollowConnection || TextPointDefault != this.TextPoint)
            {
                if (string.IsNullOrEmpty(this.MessageText) == false) mText.Contents = Environment.NewLine + mText.Contents + Environment.NewLine + this.MessageText;
            }

            // In burn mode the text entity is owned by the transaction from here on, but it is
            // still read below for the leader geometry.
            if (BurnLabel)
            {
                btr.AppendEntity(mText);
                trans.AddNewlyCreatedDBObject(mText, true);
            }
            else
            {
                // Update the graphics (required when outside of Transaction context)
                if (vd.RegenType == RegenType.AllRegens)
                {
                    mText.ViewportDraw(vd);
                }
                else
                {
                    vd.Geometry.Draw(mText);
                }
            }

            if (this.LeaderOn)
            {
                // The leader plate here uses the standard 0.1875 text-height gap.
                double leaderPlateOffsetDist2 = actualTextHeight * 0.1875;
                double leaderPlateLineLen2 = actualTextHeight * 0.5;

                Point3d actualLeaderEndPoint = this.LabelPlaneInt.EvaluatePoint(this.LeaderPoint);

                Vector3d leaderLineDir = actualLeaderEndPoint.GetVectorTo(mText.Location);
                Vector3d planeNormal = this.LabelPlaneInt.Normal;
                Vector3d devicePlaneUpVector = new Vector3d(this.LabelPlaneInt, new Vector2d(0, 1));
                double angleToDevUp = leaderLineDir.GetAngleTo(normalCam, planeNormal);

                camDir = mText.Direction;
                Vector3d plateExtentDir = camDir.Negate();
                if (angleToDevUp * (180 / Math.PI) > 180)
                {
                    plateExtentDir = mText.Direction;
                }

                Point3d leaderPlateOffsetPoint = mText.Location + plateExtentDir * (mText.ActualWidth / 2 + leaderPlateOffsetDist2);
                Point3d leaderPlateOffsetEndPnt = leaderPlateOffsetPoint + plateExtentDir * leaderPlateLineLen2;

                Point2d leaderPlateOffsetPnt = leaderPlateOffsetPoint.Convert2d(this.LabelPlaneInt);
                Point2d leaderPlateOffsetEndPnt2 = leaderPlateOffsetEndPnt.Convert2d(this.LabelPlaneInt);

                Polyline leaderPoly = new Polyline();
                leaderPoly.SetDatabaseDefaults(this.ParentFittingDb);

                leaderPoly.AddVertexAt(leaderPoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
                leaderPoly.AddVertexAt(leaderPoly.NumberOfVertices, leaderPlateOffsetEndPnt2, 0, 0, 0);
                leaderPoly.AddVertexAt(leaderPoly.NumberOfVertices, leaderPlateOffsetPnt, 0, 0, 0);

                Polyline clonedLeaderPoly = (Polyline)leaderPoly.Clone();
                Matrix3d adjustLabelPlaneToWCS = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                this.LabelPlaneInt.EvaluatePoint(new Point2d(0, 0)), new Vector3d(this.LabelPlaneInt, new Vector2d(1, 0)), new Vector3d(this.LabelPlaneInt, new Vector2d(0, 1)), this.LabelPlaneInt.Normal);

                LabelUtilities.RemoveScaling(ref adjustLabelPlaneToWCS);
                try
                {
                    clonedLeaderPoly.TransformBy(adjustLabelPlaneToWCS);
                }
                catch { }

                clonedLeaderPoly.LayerId = this.TextLayerId;
                if (this.Voided)
                {
                    clonedLeaderPoly.ColorIndex = VoidColorIndex;
                }
                if (BurnLabel)
                {
                    btr.AppendEntity(clonedLeaderPoly);
                    trans.AddNewlyCreatedDBObject(clonedLeaderPoly, true);
                }
                else
                {
                    // Update the graphics (required when outside of Transaction context)
                    if (vd.RegenType == RegenType.AllRegens)
                    {
                        clonedLeaderPoly.ViewportDraw(vd);
                    }
                    else
                    {
                        vd.Geometry.Draw(clonedLeaderPoly);
                    }
                    clonedLeaderPoly.Dispose();
                    leaderPoly.Dispose();
                }

                DrawDot(vd, BurnLabel, trans, btr);
            }

            // Burned text belongs to the transaction, so only the preview copy is disposed.
            if (!BurnLabel)
            {
                mText.Dispose();
            }
        }

        /// <summary>
        /// Draws a text with a plate line along it, a line from the text point to LeaderPoint with
        /// a tip dot, and, when NumberOn is set, a number label drawn by a clone through
        /// DrawBaseLabelLeader past the far end of the plate line. The plate direction is chosen
        /// from the leader angle and decides which side the text and the number go on.
        /// </summary>
        public void DrawFDLabel(ViewportDraw vd, bool NumberOn, bool BurnLabel = false, OpenCloseTransaction trans = null, BlockTableRecord btr = null)
        {
            if (this.ParentFittingDb == null)
            {
                this.ParentFittingDb = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            }

            ConversionType CurrConversionType = UserData.GetConversionType("CurrConversionType", ConversionType.Invalid);

            double TextHeight48 = UserData.GetDouble("TextHeight48", 4);
            int VoidColorIndex = UserData.GetInt("VoidColorIndex", 10);
            if (!string.IsNullOrEmpty(this.ObjLayerNameUsedForVoids)) VoidColorIndex = UserData.GetInt(this.ObjLayerNameUsedForVoids + "-VoidColorIndex", VoidColorIndex);

            try
            {
                vd.SubEntityTraits.Layer = this.TextLayerId;
            }
            catch { }

            this.AnnoScaleFactor = Math.Round(1 / this.AnnoScale.Scale, 0) / 48;
            double actualTextHeight = TextHeight48 * this.AnnoScaleFactor;
            this.LabelPlaneInt = this.LabelPlane;

            Vector3d camUp = new Vector3d(0, 1, 0);

            Vector3d camDir;
            MText mText;
            Matrix3d adjustLabelPlaneToWCS;
            bool plateExtentsInReverse;
            Vector3d planeNormal;
            Vector3d normalCam;
            Point3d leaderPlateOffsetPoint;
            Point2d leaderPlateOffsetPnt;
            Polyline leaderPoly;
            Polyline clonedLeaderPoly;
            if (BurnLabel)
            {
                //get current user coordinate system matrix
                Matrix3d ucs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;

                camDir = ((Point3d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWDIR")).GetAsVector().TransformBy(ucs);

                //The following code sets the camUp Vector X, Y, Z to the camera direction, rotates it 90 degrees around the Z axis using the
                //right hand rule, then it recalculates the camera up vector to be perpendicular to the camera normal so the text can be rotated.
                camUp = camDir.GetPerpendicularVector().RotateBy(-Math.PI / 2, camDir.Negate());
            }
            else
            {
                //Get Camera Direction for the current viewport 
                camDir = vd.Viewport.ViewDirection;

                camUp = LabelUtilities.PlotAdjustedCameraUp(vd);
            }
            if (AutoRotation == AutoRotateType.FollowView)
            {
                Point3d textPtTmp = this.LabelPlaneInt.EvaluatePoint(this.TextPoint);
                Point3d leaderPtTmp = this.LabelPlaneInt.EvaluatePoint(this.LeaderPoint);

                Vector3d textVector = camUp.RotateBy(-Math.PI / 2, camDir);

                this.LabelPlaneInt = new Plane(textPtTmp, textVector, camUp);

                textPtTmp = textPtTmp.Project(this.LabelPlaneInt, this.LabelPlaneInt.Normal);
                leaderPtTmp = leaderPtTmp.Project(this.LabelPlaneInt, this.LabelPlaneInt.Normal);

                this.TextPoint = textPtTmp.Convert2d(this.LabelPlaneInt);
                this.LeaderPoint = leaderPtTmp.Convert2d(this.LabelPlaneInt);
            }
            normalCam = camUp.ProjectTo(this.LabelPlaneInt.Normal, this.LabelPlaneInt.Normal);
            this.ViewQuadrant = LabelUtilities.GetViewQuad(camUp, this.LabelPlaneInt);

            mText = new MText();
            mText.SetDatabaseDefaults(this.ParentFittingDb);
            mText.TextHeight = actualTextHeight;
            mText.Contents = this.TextValue;
            if (CurrConversionType == ConversionType.Met_Met || CurrConversionType == ConversionType.Imp_MetH || CurrConversionType == ConversionType.Imp_MetS)
                mText.Contents = "{\\W0.6;" + mText.Contents + "}";

            mText.Location = this.LabelPlaneInt.EvaluatePoint(this.TextPoint);
            mText.Attachment = AttachmentPoint.MiddleCenter;
            mText.Normal = this.LabelPlaneInt.Normal;
            mText.TextStyleId = this.TextStyleId;
            mText.LayerId = this.TextLayerId;
            if (this.Voided)
            {
                mText.ColorIndex = VoidColorIndex;
            }
            // Line spacing factor 1.15 for this label.
            mText.LineSpacingFactor = 1.15;
            // The plane's y-axis is passed as the follow direction.
            mText.Direction = LabelUtilities.DetermineTextDirection(camUp, this.LabelPlaneInt, this.AutoRotation, this.ManualRotation, new Vector3d(this.LabelPlaneInt, new Vector2d(0, 1)));
            adjustLabelPlaneToWCS = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                this.LabelPlaneInt.EvaluatePoint(new Point2d(0, 0)), new Vector3d(this.LabelPlaneInt, new Vector2d(1, 0)), new Vector3d(this.LabelPlaneInt, new Vector2d(0, 1)), this.LabelPlaneInt.Normal);
            LabelUtilities.RemoveScaling(ref adjustLabelPlaneToWCS);

            // A gap of 0.25 text heights lies between the text point and the text, and again past
            // the text end: 1 each for height 4.
            double leaderPlateOffsetDist = actualTextHeight * 0.25;
            planeNormal = this.LabelPlaneInt.Normal;

            Point3d actualLeaderEndPoint = this.LabelPlaneInt.EvaluatePoint(this.LeaderPoint);

            Vector3d leaderLineDir = actualLeaderEndPoint.GetVectorTo(mText.Location);
            double angleToDevUp = leaderLineDir.GetAngleTo(normalCam, planeNormal);

            plateExtentsInReverse = false;

            // Here the plate starts on the text's forward side, the reverse of the other leader
            // methods, and flips backward above 180 degrees.
            Vector3d plateExtentDir = mText.Direction;
            if (angleToDevUp * (180 / Math.PI) > 180)
            {
                plateExtentDir = mText.Direction.Negate();
                plateExtentsInReverse = true;
            }

            // The plate end is the text width plus two gaps from the text point, so height 4 and
            // text 12 wide put it 14 away along the plate direction.
            leaderPlateOffsetPoint = mText.Location + plateExtentDir * (mText.ActualWidth + leaderPlateOffsetDist * 2);
            leaderPlateOffsetPnt = leaderPlateOffsetPoint.Convert2d(this.LabelPlaneInt);

            leaderPoly = new Polyline();
            leaderPoly.SetDatabaseDefaults(this.ParentFittingDb);

            // The polyline runs from the plate end back to TextPoint and on to LeaderPoint when
            // the leader is on, so plate and leader form one line.
            leaderPoly.AddVertexAt(leaderPoly.NumberOfVertices, leaderPlateOffsetPnt, 0, 0, 0);
            leaderPoly.AddVertexAt(leaderPoly.NumberOfVertices, this.TextPoint, 0, 0, 0);
            if (this.LeaderOn)
            {
                leaderPoly.AddVertexAt(leaderPoly.NumberOfVertices, this.LeaderPoint, 0, 0, 0);
            }
            clonedLeaderPoly = (Polyline)leaderPoly.Clone();
            try
            {
                clonedLeaderPoly.TransformBy(adjustLabelPlaneToWCS);
            }
            catch { }

            clonedLeaderPoly.LayerId = this.TextLayerId;
            if (this.Voided)
            {
                clonedLeaderPoly.ColorIndex = VoidColorIndex;
            }
            if (BurnLabel)
            {
                btr.AppendEntity(clonedLeaderPoly);
                trans.AddNewlyCreatedDBObject(clonedLeaderPoly, true);
            }
            else
            {
                // Update the graphics (required when outside of Transaction context)
                if (vd.RegenType == RegenType.AllRegens)
                {
                    clonedLeaderPoly.ViewportDraw(vd);
                }
                else
                {
                    vd.Geometry.Draw(clonedLeaderPoly);
                }
                clonedLeaderPoly.Dispose();
                leaderPoly.Dispose();
            }

            // A dot goes at LeaderPoint only when the leader is on.
            if (this.LeaderOn) DrawDot(vd, BurnLabel, trans, btr);

            // Both cases use MiddleLeft. Forward places the text one gap past TextPoint. Reversed
            // places its left edge gap plus width behind, so its right edge sits one gap behind
            // TextPoint.
            if (plateExtentsInReverse)
            {
                mText.Attachment = AttachmentPoint.MiddleLeft;
                mText.Location = mText.Location + (mText.Direction.Negate() * (leaderPlateOffsetDist + mText.ActualWidth));
            }

            else
            {
                mText.Attachment = AttachmentPoint.MiddleLeft;
                mText.Location = mText.Location + (mText.Direction * leaderPlateOffsetDist);
            }

            if (BurnLabel)
            {
                btr.AppendEntity(mText);
                trans.AddNewlyCreatedDBObject(mText, true);
            }
            else
            {
                // Update the graphics (required when outside of Transaction context)
                if (vd.RegenType == RegenType.AllRegens)
                {
                    mText.ViewportDraw(vd);
                }
                else
                {
                    vd.Geometry.Draw(mText);
                }
                mText.Dispose();
            }

            // The number is placed one spacing beyond the plate end, along the plate direction.
            if (NumberOn == true)
            {
                // Default spacing is 1.5 text heights, 6 for height 4.
                double actualEquipHexSpacing = actualTextHeight * 1.5;
                // For Hex the spacing becomes the hexagon's centre-to-point distance plus the
                // stretch rule DrawBaseLabelLeader uses for Hex, putting the hexagon's near point
                // at about the plate end. For height 4: 6 / sin 60° ≈ 6.93, and a number 11 wide
                // adds (11 − 9.0) / 2 ≈ 1.0.
                if (this.ContainerType == NumberShape.Hex)
                {
                    //This is here to nudge the point forward so the number sits in the middle of the hexagon with the maximum allotted width.
                    MText altMText = new MText();
                    altMText.SetDatabaseDefaults(this.ParentFittingDb);
                    altMText.TextHeight = actualTextHeight;
                    altMText.Contents = this.AlternateTextValue;
                    altMText.TextStyleId = this.TextStyleId;
                    altMText.LayerId = this.TextLayerId;

                    actualEquipHexSpacing = actualEquipHexSpacing / Math.Sin(Math.PI / 3);
                    double equipPctOffset = (altMText.ActualWidth - (actualEquipHexSpacing * 1.3)) / 2;
                    equipPctOffset = Math.Max(0.0d, equipPctOffset);
                    actualEquipHexSpacing = actualEquipHexSpacing + equipPctOffset;
                    altMText.Dispose();
                }

                //This is an offset from the end of the plate line to draw the number label.
                Point3d equipCircPointTmp = leaderPlateOffsetPoint + plateExtentDir * actualEquipHexSpacing;
                // The clone's draw starts again from LabelPlane, so the point is projected onto
                // LabelPlane and converted into its coordinates rather than LabelPlaneInt's.
                equipCircPointTmp = equipCircPointTmp.Project(this.LabelPlane, this.LabelPlaneInt.Normal);
                Point2d equipCircPointPt = equipCircPointTmp.Convert2d(this.LabelPlane);

                // The MemberwiseClone copy carries over style, plane, scale and container; only
                // position, value and the leader flag are changed.
                SyncLabel NumberLabel = (SyncLabel)this.Clone();
                NumberLabel.TextPoint = equipCircPointPt;
                NumberLabel.LeaderPoint = equipCircPointPt;
                NumberLabel.LeaderOn = false;
                NumberLabel.TextValue = this.AlternateTextValue;
                // The clone runs DrawBaseLabelLeader with its leader off, so only its text and
                // container are drawn, and the draw's side effects land on the clone rather than
                // on this label.
                NumberLabel.DrawBaseLabelLeader(vd, BurnLabel, trans, btr);
            }
        }
        /// <summary>
        /// Draws a filled disc at LeaderPoint in LabelPlaneInt coordinates, using the same height,
        /// override, layer and colour rules as the text.
        /// </summary>
        private void DrawDot(ViewportDraw vd, bool BurnLabel = false, OpenCloseTransaction trans = null, BlockTableRecord btr = null)
        {
            double TextHeight48 = UserData.GetDouble("TextHeight48", 4);
            int VoidColorIndex = UserData.GetInt("VoidColorIndex", 10);
            if (!string.IsNullOrEmpty(this.ObjLayerNameUsedForVoids)) VoidColorIndex = UserData.GetInt(this.ObjLayerNameUsedForVoids + "-VoidColorIndex", VoidColorIndex);

            // AnnoScaleFactor is recomputed here, so no earlier height calculation is needed.
            this.AnnoScaleFactor = Math.Round(1 / this.AnnoScale.Scale, 0) / 48;
            double actualTextHeight = TextHeight48 * this.AnnoScaleFactor;
            if (this.TextHeightOverride > 0)
            {
                actualTextHeight = TextHeightOverride;
            }
            // The radius is 0.09375 text heights, 0.375 for height 4.
            double leaderDotRadius = actualTextHeight * 0.09375;

            Polyline dotPoly = new Polyline();
            dotPoly.SetDatabaseDefaults(this.ParentFittingDb);

            // Two bulge-1 semicircles around LeaderPoint with a constant width of twice the radius
            // fill a solid disc reaching twice the radius from the centre, 0.75 for height 4.
            dotPoly.AddVertexAt(dotPoly.NumberOfVertices, new Point2d(LeaderPoint.X - leaderDotRadius, LeaderPoint.Y), 1, leaderDotRadius * 2, leaderDotRadius * 2);
            dotPoly.AddVertexAt(dotPoly.NumberOfVertices, new Point2d(LeaderPoint.X + leaderDotRadius, LeaderPoint.Y), 1, leaderDotRadius * 2, leaderDotRadius * 2);
            dotPoly.AddVertexAt(dotPoly.NumberOfVertices, new Point2d(LeaderPoint.X - leaderDotRadius, LeaderPoint.Y), 1, leaderDotRadius * 2, leaderDotRadius * 2);

            Polyline clonedDotPoly = (Polyline)dotPoly.Clone();
            // The same plane-to-world mapping as the draw methods, with RemoveScaling applied.
            Matrix3d adjustLabelPlaneToWCS = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                this.LabelPlaneInt.EvaluatePoint(new Point2d(0, 0)), new Vector3d(this.LabelPlaneInt, new Vector2d(1, 0)), new Vector3d(this.LabelPlaneInt, new Vector2d(0, 1)), this.LabelPlaneInt.Normal);

            LabelUtilities.RemoveScaling(ref adjustLabelPlaneToWCS);
            try
            {
                clonedDotPoly.TransformBy(adjustLabelPlaneToWCS);
            }
            catch { }

            clonedDotPoly.LayerId = this.TextLayerId;
            if (this.Voided)
            {
                clonedDotPoly.ColorIndex = VoidColorIndex;
            }
            // The override colour is applied after the void colour and wins over it.
            if (TextColorIndexOverride > 0)
            {
                clonedDotPoly.ColorIndex = TextColorIndexOverride;
            }
            if (BurnLabel)
            {
                btr.AppendEntity(clonedDotPoly);
                trans.AddNewlyCreatedDBObject(clonedDotPoly, true);
            }
            else
            {
                // Update the graphics (required when outside of Transaction context)
                if (vd.RegenType == RegenType.AllRegens)
                {
                    clonedDotPoly.ViewportDraw(vd);
                }
                else
                {
                    vd.Geometry.Draw(clonedDotPoly);
                }
                clonedDotPoly.Dispose();
                dotPoly.Dispose();
            }
        }

        /// <summary>
        /// Draws a solid triangular arrowhead with its tip at LeaderPoint. ArrowRot is in radians,
        /// measured from the label plane's y-axis, and the triangle is built in plane coordinates
        /// and mapped onto LabelPlaneInt.
        /// </summary>
        private void DrawArrow(ViewportDraw vd, double ArrowRot, bool BurnLabel = false, OpenCloseTransaction trans = null, BlockTableRecord btr = null)
        {
            double TextHeight48 = UserData.GetDouble("TextHeight48", 4);
            int VoidColorIndex = UserData.GetInt("VoidColorIndex", 10);
            if (!string.IsNullOrEmpty(this.ObjLayerNameUsedForVoids)) VoidColorIndex = UserData.GetInt(this.ObjLayerNameUsedForVoids + "-VoidColorIndex", VoidColorIndex);

            try
            {
                // The viewport layer is set only for a non-null layer id, and any failure is
                // ignored.
                if (!this.TextLayerId.IsNull)
                {
                    vd.SubEntityTraits.Layer = this.TextLayerId;
                }
            }
            catch { }

            // dirVec points from the arrow base to the tip; normDir is square to it and gives the
            // base width.
            Vector2d dirVec = new Vector2d(0, 1).RotateBy(ArrowRot);
            Vector2d normDir = dirVec.RotateBy(-Math.PI / 2);

            AnnoScaleFactor = Math.Round(1 / this.AnnoScale.Scale, 0) / 48;
            double actualTextHeight = TextHeight48 * this.AnnoScaleFactor;
            if (this.TextHeightOverride > 0)
            {
                actualTextHeight = TextHeightOverride;
            }

            // The base width is 0.5 and the length 1.2 text heights, so for height 4 the triangle
            // is 2 wide and 4.8 long.
            double xTent = actualTextHeight * .5;
            double yTent = actualTextHeight * 1.2;

            // The base centre sits one arrow length behind the tip.
            Point2d arrowBaseMid = LeaderPoint + (dirVec.Negate() * yTent);
            Point2d arrowBaseCorner1 = arrowBaseMid + (normDir.Negate() * (xTent / 2));
            Point2d arrowBaseCorner2 = arrowBaseMid + (normDir * (xTent / 2));
            Point3d arrowSt1 = new Point3d(LeaderPoint.X, LeaderPoint.Y, 0);
            Point3d arrowSt2 = new Point3d(arrowBaseCorner1.X, arrowBaseCorner1.Y, 0);
            Point3d arrowSt3 = new Point3d(arrowBaseCorner2.X, arrowBaseCorner2.Y, 0);
            // A three-point Solid is a filled triangle; its points sit in plane coordinates at z =
            // 0 until transformed.
            Solid arrowArr = new Solid(arrowSt1, arrowSt2, arrowSt3);
            arrowArr.SetDatabaseDefaults(this.ParentFittingDb);
            arrowArr.LayerId = this.TextLayerId;
            if (this.Voided)
            {
                // A failure while setting the void colour is ignored.
                try
                {
                    arrowArr.ColorIndex = VoidColorIndex;
                }
                catch { }
            }
            if (this.TextColorIndexOverride > 0)
            {
                arrowArr.ColorIndex = TextColorIndexOverride;
            }
            Matrix3d adjustLabelPlaneToWCS = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
            this.LabelPlaneInt.EvaluatePoint(new Point2d(0, 0)), new Vector3d(this.LabelPlaneInt, new Vector2d(1, 0)), new Vector3d(this.LabelPlaneInt, new Vector2d(0, 1)), this.LabelPlaneInt.Normal);

            LabelUtilities.RemoveScaling(ref adjustLabelPlaneToWCS);

            try
            {
                // As with the polylines, a failed transform leaves the solid untransformed.
                arrowArr.TransformBy(adjustLabelPlaneToWCS);
            }
            catch { }
            if (BurnLabel)
            {
                btr.AppendEntity(arrowArr);
                trans.AddNewlyCreatedDBObject(arrowArr, true);
            }
            else
            {
                // Update the graphics (required when outside of Transaction context)
                if (vd.RegenType == RegenType.AllRegens)
                {
                    arrowArr.ViewportDraw(vd);
                }
                else
                {
                    vd.Geometry.Draw(arrowArr);
                }
                arrowArr.Dispose();
            }
        }

        /// <summary>
        /// Draws a line between TextPoint and LeaderPoint on the stored LabelPlane, with no camera
        /// adjustment, and an arrowhead at LeaderPoint. Under FollowTextLead the arrow is turned by
        /// ManualRotation; otherwise it points along the plane's y-axis.
        /// </summary>
        public void DrawOffsetArrow(ViewportDraw vd, bool BurnLabel = false, OpenCloseTransaction trans = null, BlockTableRecord btr = null)
        {
            int VoidColorIndex = UserData.GetInt("VoidColorIndex", 10);
            if (!string.IsNullOrEmpty(this.ObjLayerNameUsedForVoids)) VoidColorIndex = UserData.GetInt(this.ObjLayerNameUsedForVoids + "-VoidColorIndex", VoidColorIndex);

            // DrawArrow reads LabelPlaneInt, so it is reset to the stored plane before anything is
            // drawn.
            this.LabelPlaneInt = this.LabelPlane;
            try
            {
                vd.SubEntityTraits.Layer = this.TextLayerId;
            }
            catch { }

            Polyline linePoly = new Polyline();
            linePoly.SetDatabaseDefaults(this.ParentFittingDb);

            // The line goes out to LeaderPoint and back to TextPoint, three vertices over one
            // path.
            linePoly.AddVertexAt(linePoly.NumberOfVertices, TextPoint, 0, 0, 0);
            linePoly.AddVertexAt(linePoly.NumberOfVertices, LeaderPoint, 0, 0, 0);
            linePoly.AddVertexAt(linePoly.NumberOfVertices, TextPoint, 0, 0, 0);

            Polyline clonedLinePoly = (Polyline)linePoly.Clone();
            Matrix3d adjustLabelPlaneToWCS = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                this.LabelPlaneInt.EvaluatePoint(new Point2d(0, 0)), new Vector3d(this.LabelPlaneInt, new Vector2d(1, 0)), new Vector3d(this.LabelPlaneInt, new Vector2d(0, 1)), this.LabelPlaneInt.Normal);

            LabelUtilities.RemoveScaling(ref adjustLabelPlaneToWCS);
            try
            {
                clonedLinePoly.TransformBy(adjustLabelPlaneToWCS);
            }
            catch { }

            clonedLinePoly.LayerId = this.TextLayerId;
            if (this.Voided)
            {
                clonedLinePoly.ColorIndex = VoidColorIndex;
            }
            if (BurnLabel)
            {
                btr.AppendEntity(clonedLinePoly);
                trans.AddNewlyCreatedDBObject(clonedLinePoly, true);
            }
            else
            {
                // Update the graphics (required when outside of Transaction context)
                if (vd.RegenType == RegenType.AllRegens)
                {
                    clonedLinePoly.ViewportDraw(vd);
                }
                else
                {
                    vd.Geometry.Draw(clonedLinePoly);
                }
                clonedLinePoly.Dispose();
                linePoly.Dispose();
            }

            // Only FollowTextLead uses ManualRotation for the arrow; every other mode uses 0.
            if (this.AutoRotation == AutoRotateType.FollowTextLead)
            {
                DrawArrow(vd, ManualRotation, BurnLabel, trans, btr);
            }
            else
            {
                DrawArrow(vd, 0, BurnLabel, trans, btr);
            }
        }

        /// <summary>
        /// Draws a circled R at endPt facing the camera, plus two lines: one from basePt at
        /// basePt's Z level to the point with endPt's X and Y, and one from there to the circle. It
        /// works in world coordinates and does not use the label plane, TextPoint or LeaderPoint.
        /// </summary>
        public void DrawROVDCable(ViewportDraw vd, Point3d basePt, Point3d endPt, bool BurnLabel = false, OpenCloseTransaction trans = null, BlockTableRecord btr = null)
        {
            if (this.ParentFittingDb == null)
            {
                this.ParentFittingDb = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            }

            double TextHeight48 = UserData.GetDouble("TextHeight48", 4);
            int VoidColorIndex = UserData.GetInt("VoidColorIndex", 10);
            if (!string.IsNullOrEmpty(this.ObjLayerNameUsedForVoids)) VoidColorIndex = UserData.GetInt(this.ObjLayerNameUsedForVoids + "-VoidColorIndex", VoidColorIndex);

            try
            {
                vd.SubEntityTraits.Layer = this.TextLayerId;
            }
            catch { }

            this.AnnoScaleFactor = Math.Round(1 / this.AnnoScale.Scale, 0) / 48;
            double actualTextHeight = TextHeight48 * this.AnnoScaleFactor;
            this.LabelPlaneInt = this.LabelPlane;

            Vector3d camUp = new Vector3d(0, 1, 0);

            Vector3d camDir;
            MText mText;
            if (BurnLabel)
            {
                //get current user coordinate system matrix
                Matrix3d ucs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;

                camDir = ((Point3d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWDIR")).GetAsVector().TransformBy(ucs);

                //The following code sets the camUp Vector X, Y, Z to the camera direction, rotates it 90 degrees around the Z axis using the
                //right hand rule, then it recalculates the camera up vector to be perpendicular to the camera normal so the text can be rotated.
                camUp = camDir.GetPerpendicularVector().RotateBy(-Math.PI / 2, camDir.Negate());
            }
            else
            {
                //Get Camera Direction for the current viewport 
                camDir = vd.Viewport.ViewDirection;

                camUp = LabelUtilities.PlotAdjustedCameraUp(vd);
            }

            mText = new MText();
            mText.SetDatabaseDefaults(this.ParentFittingDb);
            // The R is three quarters of the scaled text height, 3 for height 4.
            mText.TextHeight = actualTextHeight * .75;
            mText.Contents = "R";

            mText.Location = endPt;
            mText.Attachment = AttachmentPoint.MiddleCenter;
            // The normal is set to the view direction, so the text and circle face the viewer. The
            // text direction is derived from camUp as in the plane rebuild.
            mText.Normal = camDir;
            mText.TextStyleId = this.TextStyleId;
            mText.LayerId = this.TextLayerId;

            mText.Direction = camUp.RotateBy(-Math.PI / 2, camDir);

            // The circle radius is 0.75 of the measured text height.
            double circleRadius = mText.ActualHeight * .75;

            Circle rCircle = new Circle(mText.Location, mText.Normal, circleRadius);
            rCircle.SetDatabaseDefaults(this.ParentFittingDb);
            rCircle.LayerId = this.TextLayerId;

            // The corner point takes endPt's X and Y at basePt's Z.
            Point3d lineInsPt = new Point3d(endPt.X, endPt.Y, basePt.Z);
            Vector3d lineDir = basePt.GetVectorTo(lineInsPt);
            // endPt must differ from basePt in X or Y; otherwise the length is zero and the
            // division gives non-finite coordinates.
            lineDir = lineDir / lineDir.Length;
            // Both line ends are pulled back by the circle radius along the first line's
            // direction, so the lines stop short. The text and circle keep the original endPt they
            // were given above.
            lineInsPt = lineInsPt + (lineDir.Negate() * circleRadius);
            endPt = endPt + (lineDir.Negate() * circleRadius);

            Line line = new Line(basePt, lineInsPt);
            line.SetDatabaseDefaults(this.ParentFittingDb);
            line.LayerId = this.TextLayerId;

            Line line2 = new Line(lineInsPt, endPt);
            line2.SetDatabaseDefaults(this.ParentFittingDb);
            line2.LayerId = this.TextLayerId;

            // All four entities are appended before any is registered with the transaction.
            if (BurnLabel)
            {
                btr.AppendEntity(mText);
                btr.AppendEntity(rCircle);
                btr.AppendEntity(line);
                btr.AppendEntity(line2);
                trans.AddNewlyCreatedDBObject(mText, true);
                trans.AddNewlyCreatedDBObject(rCircle, true);
                trans.AddNewlyCreatedDBObject(line, true);
                trans.AddNewlyCreatedDBObject(line2, true);
            }
            else
            {
                // Update the graphics (required when outside of Transaction context)
                if (vd.RegenType == RegenType.AllRegens)
                {
                    mText.ViewportDraw(vd);
                }
                else
                {
                    vd.Geometry.Draw(mText);
                }
                if (vd.RegenType == RegenType.AllRegens)
                {
                    rCircle.ViewportDraw(vd);
                }
                else
                {
                    vd.Geometry.Draw(rCircle);
                }
                if (vd.RegenType == RegenType.AllRegens)
                {
                    line.ViewportDraw(vd);
                }
                else
                {
                    vd.Geometry.Draw(line);
                }
                if (vd.RegenType == RegenType.AllRegens)
                {
                    line2.ViewportDraw(vd);
                }
                else
                {
                    vd.Geometry.Draw(line2);
                }
                mText.Dispose();
                rCircle.Dispose();
                line.Dispose();
                line2.Dispose();
            }
        }

        /// <summary>
        /// Shallow copy through MemberwiseClone. Value fields such as points, vectors and ids are
        /// copied, while reference fields (the planes, database, annotation scale and Children) are
        /// shared with the original.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}

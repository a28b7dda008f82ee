/*
 * Adds extra graphics to drawing entities that resolve to a fitting data object: WorldDraw finds
 * that object, refreshes cached user settings and returns false so the host also calls
 * ViewportDraw. ViewportDraw then picks per-type decoration routines from the object's type, adds
 * collar and vane graphics, and draws the labels at the viewport's annotation scale. The object
 * found by WorldDraw is kept in an instance field and reused by ViewportDraw, so the two calls
 * must run in that order. Three linetype ids are cached in static fields and looked up again
 * whenever the working drawing changes.
 */
using System;
using System.Globalization;
using SolteNo.Enumerations;

namespace SolteNo.DrawOverrules
{
    using Autodesk.AutoCAD.Colors;
    using Autodesk.AutoCAD.ApplicationServices.Core;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.GraphicsInterface;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.AutoCAD.Runtime;
    using Utilities;
    using SyroDexClasses;
	using Labels;

    /// <summary>
    /// Overrule that adds fitting decorations and labels on top of the entity's own graphics; it is
    /// reached through the single shared instance below.
    /// </summary>
    public class DtDrawOverrule : DrawableOverrule
    {
        /// <summary>
        /// Single shared instance handed out by theOverrule, so every registration uses the same
        /// object and the same dtObj field.
        /// </summary>
        static DtDrawOverrule thisInstance = new DtDrawOverrule();

        /// <summary>
        /// Fitting data found by the last WorldDraw; ViewportDraw reads it and only looks it up
        /// again during a render regen.
        /// </summary>
        DtObject dtObj;

        static ObjectId hidden2Id;
        static ObjectId hiddenId;
        static ObjectId continuousId;

        public static DtDrawOverrule theOverrule { get { return thisInstance; } }

        public static ObjectId Hidden2Id
        {
            get 
            {
                // The cached id is looked up again when it is null, invalid, or belongs to a
                // database whose file name differs (ignoring case) from the working database, so
                // ids never leak between open drawings.
                if (hidden2Id.IsNull ||
                    !hidden2Id.IsValid ||
                    (string.Compare(hidden2Id.Database.Filename, AcUtilities.WorkingDB.Filename, true) != 0))
                {
                    // A failed lookup is swallowed and the previous, possibly null, id is
                    // returned.
                    try { hidden2Id = LabelUtilities.getLinetypeID("Hidden2"); }
                    catch { }
                }
                return hidden2Id;
            }
        }

        public static ObjectId HiddenId
        {
            get
            {
                if (hiddenId.IsNull ||
                    !hiddenId.IsValid ||
                    (string.Compare(hiddenId.Database.Filename, AcUtilities.WorkingDB.Filename, true) != 0))
                {
                    try { hiddenId = LabelUtilities.getLinetypeID("Hidden"); }
                    catch { }
                }
                return hiddenId;
            }
        }

        public static ObjectId ContinuousId
        {
            get
            {
                if (continuousId.IsNull ||
                    !continuousId.IsValid ||
                    (string.Compare(continuousId.Database.Filename, AcUtilities.WorkingDB.Filename, true) != 0))
                {
                    try { continuousId = LabelUtilities.getLinetypeID("Continuous"); }
                    catch { }
                }
                return continuousId;
            }
        }

        public override bool WorldDraw(Drawable drawable, WorldDraw wd)
        {
            // Clears the previous entity's data so a failed lookup cannot leave stale fitting data
            // behind for ViewportDraw.
            dtObj = null;
            dtObj = DtFittingUtilities.GetDtObject((Entity)drawable);
            // Entities without fitting data keep their normal graphics and get no decorations.
            if (dtObj == null) { return base.WorldDraw(drawable, wd); }

			LabelUtilities.SetObjectBaseType(dtObj);
			
			// Cached user settings are refreshed at most once until something sets the flag again;
			// the flag is only cleared when the refresh reports success, so a failed refresh is
			// retried on the next draw.
			if (UserData.GetBoolean("UserDataRequiresUpdate", true))
			{
				if (UserData.RefreshCurrentDocUserData()) { UserData.SetBoolean("UserDataRequiresUpdate", false); }
			}

			// Returning false after the base draw tells the host that view-dependent graphics are
			// still needed, so ViewportDraw runs next.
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
            if (Application.DocumentManager.MdiActiveDocument != null)
            {
                cmd = Application.DocumentManager.MdiActiveDocument.CommandInProgress;
            }
            // While WBLOCK runs, nothing is drawn here, not even the base graphics, so no
            // decorations are written out with the block.
            if (cmd.ToUpper() == "WBLOCK") { return; }

            base.ViewportDraw(drawable, vd);
            // A render regen may skip WorldDraw, so the fitting data is looked up again; otherwise
            // the value from WorldDraw is used.
            if (vd.RegenType == RegenType.RenderCommand)
            {
                dtObj = DtFittingUtilities.GetDtObject((Entity)drawable);
            }
            if (dtObj == null) { return; }

            // Picks the decoration routine from the fitting type; types with empty cases get no
            // extra graphics here but still get the collar, vane and label steps below.
            switch ((ObjectType)dtObj.ObjectType)
            {
                case ObjectType.Rect_Round: { SquareToRound.DrawSqToRdLines(dtObj, (Entity)drawable, vd); } break;
                case ObjectType.Rect_Spiral: { SquareToRound.DrawSqToRdLines(dtObj, (Entity)drawable, vd); } break;
                case ObjectType.Rect_Elbow_Radius: {  } break;
                case ObjectType.Rect_Offest_Radius: {  } break;
                case ObjectType.Rect_Tee_Radius: {  } break;
                case ObjectType.Rect_Tap: { DamperHandle.Draw(dtObj, (Entity)drawable, vd); } break;
                case ObjectType.Rect_Tap_Trans: { DamperHandle.Draw(dtObj, (Entity)drawable, vd); } break;
                case ObjectType.Round_Tap: 
                    {
                        // Round and spiral taps only get transition lines when the object name is
                        // one of the two rectangular-to-round tap names, compared
                        // case-sensitively.
                        if (String.Compare(dtObj.ObjectName, "SYRODEX RECTANGULAR TO ROUND TAP VD") == 0 ||
                            String.Compare(dtObj.ObjectName, "SYRODEX RECTANGULAR TO ROUND TAP") == 0)
                        {
                            SquareToRound.DrawSqToRdTapLines(dtObj, (Entity)drawable, vd);
                        }
                    } break;
                case ObjectType.Spiral_Tap:
                    {
                        if (String.Compare(dtObj.ObjectName, "SYRODEX RECTANGULAR TO ROUND TAP VD") == 0 ||
                            String.Compare(dtObj.ObjectName, "SYRODEX RECTANGULAR TO ROUND TAP") == 0)
                        {
                            SquareToRound.DrawSqToRdTapLines(dtObj, (Entity)drawable, vd);
                        }
                    }
                    break;
                case ObjectType.SpiralToRect: { SquareToRound.DrawSqToRdLines(dtObj, (Entity)drawable, vd); } break;
                case ObjectType.Round_Rect: { SquareToRound.DrawSqToRdLines(dtObj, (Entity)drawable, vd); } break;
                case ObjectType.FD:
                case ObjectType.FSD:
                case ObjectType.MFD: { FDandFSD.Draw(dtObj, (Entity)drawable, vd); } break;
                case ObjectType.CFD: { CFD.Draw(dtObj, (Entity)drawable, vd); } break;
                case ObjectType.FireDoor: { } break;
                case ObjectType.MotorOperatedDamper: { MOD.DrawDecal(dtObj, vd); } break;
                case ObjectType.AnchoredAirTerminal:
                    {
                        try
                        {
                            // The date is the first space-separated word of the DrawDate property;
                            // terminals drawn before the cutoff date use the older drawing
                            // routine. A missing property or an unparsable date throws and is
                            // caught below, so such a terminal gets no decoration.
                            DateTime drawn = Convert.ToDateTime(dtObj.Props["DrawDate"].Split()[0]);
                            DateTime usedNew = Convert.ToDateTime("08/23/2017", CultureInfo.InvariantCulture);
                            if (drawn < usedNew)
                            { AirDistribution.DrawOLD(dtObj, (Entity)drawable, vd); }
                            else
                            { AirDistribution.Draw(dtObj, (Entity)drawable, vd); }
                        }
                        catch (System.Exception)
                        { }
                    }
                    break;
                case ObjectType.Rect_Wall_Opening:
                case ObjectType.Rect_Slab_Opening:
                case ObjectType.Round_Wall_Opening:
                case ObjectType.Round_Slab_Opening:
                    {
                        OpeningOverrule.Draw(dtObj, (Entity)drawable, vd);
                    } break;
                case ObjectType.Rect_EndCap_Straight_Tap:
                case ObjectType.Rect_EndCap_Boot_Tap:
                case ObjectType.Rect_EndCap_Round_Straight_Tap_VD:
                case ObjectType.Rect_EndCap_Round_Conical_Tap_VD:
                case ObjectType.Rect_EndCap_Spiral_Straight_Tap_VD:
                case ObjectType.Rect_EndCap_Spiral_Conical_Tap_VD:
                    {//damper handel draw
                        DamperHandle.Draw(dtObj, (Entity)drawable, vd);
                    } break;
                default: { } break;
            }
            // Collars are only drawn for objects whose context is Fitting; vanes are attempted for
            // every object.
            if (dtObj.ObjectContext == DtObject.DtObjectContext.Fitting)
            {
                SpiralCollar.Draw(dtObj, (Entity)drawable, vd, false, null, null);
            }
            Vanes.Draw(dtObj, (Entity)drawable, vd, false, null, null);

            AnnotationScale annoScale = null;
            if (vd != null)
            {
                if (!vd.ViewportObjectId.IsNull)
                {
                    // The annotation scale is read from the viewport entity when drawing inside
                    // one; if opening it fails, the drawing's current annotation scale is used.
                    if (String.Compare(vd.ViewportObjectId.ObjectClass.Name, "AcDbViewport") == 0)
                    {
                        using (OpenCloseTransaction tr=((Entity)drawable).Database.TransactionManager.StartOpenCloseTransaction())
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
            }
            // Model space views and failed lookups fall back to the drawing's current annotation
            // scale, so labels are always drawn with a scale.
            if (annoScale == null) { annoScale = AcUtilities.WorkingDB.Cannoscale; }
            DtLabel.Draw(dtObj, (Entity)drawable, vd, false, vd.Viewport.ViewDirection, null, null, annoScale);
            if (annoScale != null) { annoScale.Dispose(); }
        }
    }


}

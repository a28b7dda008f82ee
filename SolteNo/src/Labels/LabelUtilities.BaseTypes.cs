/*
 * Classifies a drawing object by upper-casing its ObjectName, matching that text against a fixed
 * table of product names, and writing the matching Enumerations.ObjectType value back onto the
 * same DtObject. Many names share one type, so details such as gore count, duct shape, drop-cheek
 * form or a VD suffix are often lost in the type and kept only in ObjectName. A name with no exact
 * match goes to a default branch. That branch starts from Unknown, then lets the object's
 * ObjectContext and words in the name override it in a fixed order. The method returns nothing, so
 * callers read ObjectType off the object after the call.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using SolteNo.SyroDexClasses;
using System;
using System.Linq;

namespace SolteNo.Labels
{
    public static partial class LabelUtilities
    {
        /// <summary>
        /// The object and its ObjectName must both be non-null. ObjectName.ToUpper() runs before
        /// any test and throws NullReferenceException on null. ObjectContext is read only when the
        /// name misses every case. ObjectType is the only member written, and every path overwrites
        /// whatever it held before. Calling the method twice with the same name and context
        /// therefore gives the same result.
        /// </summary>
        public static void SetObjectBaseType(DtObject thisDtObjectBase)
        {
            // Upper-casing makes the match ignore letter case, using the current culture's casing
            // rules. For example, "Syrodex Round Pipe" becomes "SYRODEX ROUND PIPE" and hits the
            // Round_Duct case. Spaces are not trimmed or collapsed, so "SYRODEX ROUND PIPE " with
            // a trailing space misses every case and lands in default. The default branch also
            // searches this upper-cased copy for its keywords.
            string tempObjName = thisDtObjectBase.ObjectName.ToUpper();

            // Each label is a constant string compared by whole-string equality, and C# rejects a
            // label that appears twice in one switch. Adding a name that already exists elsewhere
            // in this list will therefore not build. The region blocks only group labels for
            // reading; their order has no effect on which case is taken.
            switch (tempObjName)
            {
                #region Rectangular Static
                #region Duct Classes
                // Plain and telescopic rectangular duct get separate types, so the two stay
                // distinct in ObjectType.
                case "SYRODEX RECTANGULAR DUCT":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Duct;
                    break;
                case "SYRODEX RECTANGULAR TELESCOPIC DUCT":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Telescopic_Duct;
                    break;
                // Two spellings of the square-throat square-heel elbow share Rect_Elbow_Square.
                // ObjectType alone does not show which spelling the object carried.
                case "SYRODEX RECTANGULAR SQUARE ELBOW":
                case "SYRODEX RECTANGULAR ELBOW SQUARE-THROAT SQUARE-HEEL":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Elbow_Square;
                    break;
                case "SYRODEX RECTANGULAR ELBOW SQUARE-THROAT RADIUS-HEEL":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Elbow_SquareT_RadiusH;
                    break;
                // Plain radius, drop-cheek radius and radius-throat radius-heel elbows all give
                // Rect_Elbow_Radius. The drop-cheek detail survives only in ObjectName.
                case "SYRODEX RECTANGULAR RADIUS ELBOW":
                case "SYRODEX RECTANGULAR DROP-CHEEK RADIUS ELBOW":
                case "SYRODEX RECTANGULAR ELBOW RADIUS-THROAT RADIUS-HEEL":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Elbow_Radius;
                    break;
                case "SYRODEX RECTANGULAR ELBOW RADIUS-THROAT SQUARE-HEEL":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Elbow_RadiusT_SquareH;
                    break;
                // Angled-throat and angled-heel elbows get one type for each throat and heel
                // pairing, unlike the radius group above.
                case "SYRODEX RECTANGULAR ELBOW SQUARE-THROAT ANGLED-HEEL":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Elbow_SquareT_AngledH;
                    break;
                case "SYRODEX RECTANGULAR ELBOW ANGLED-THROAT SQUARE-HEEL":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Elbow_AngledT_SquareH;
                    break;
                case "SYRODEX RECTANGULAR ELBOW ANGLED-THROAT ANGLED-HEEL":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Elbow_AngledT_AngledH;
                    break;
                case "SYRODEX RECTANGULAR TRANSITION":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Transition;
                    break;
                case "SYRODEX RECTANGULAR OFFSET SQUARE":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Offset_Square;
                    break;
                // As with the radius elbow, each drop-cheek form in this run maps to the same type
                // as its plain form: offset, tee, Y-branch and cross.
                case "SYRODEX RECTANGULAR OFFSET RADIUS":
                case "SYRODEX RECTANGULAR OFFSET RADIUS DROP-CHEEK":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Offest_Radius;
                    break;
                case "SYRODEX RECTANGULAR DROP BEAM":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Drop_Beam;
                    break;
                case "SYRODEX RECTANGULAR TEE SQUARE":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Tee_Square;
                    break;
                case "SYRODEX RECTANGULAR TEE RADIUS":
                case "SYRODEX RECTANGULAR TEE RADIUS DROP-CHEEK":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Tee_Radius;
                    break;
                case "SYRODEX RECTANGULAR Y-BRANCH":
                case "SYRODEX RECTANGULAR Y-BRANCH DROP-CHEEK":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_YBranch;
                    break;
                case "SYRODEX RECTANGULAR CROSS":
                case "SYRODEX RECTANGULAR CROSS DROP-CHEEK":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Cross;
                    break;
                case "SYRODEX RECTANGULAR PARKER":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Parker;
                    break;
                case "SYRODEX RECTANGULAR START MITERED DUCT":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Start_MiteredDuct;
                    break;
                case "SYRODEX RECTANGULAR END MITERED DUCT":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_End_MiteredDuct;
                    break;
                // Endcaps are split finely. Each tap style (straight or boot, round or spiral,
                // straight or conical) gets its own type, and each VD-suffixed name does too. This
                // differs from the tap groups further down, where VD and non-VD names share one
                // type.
                case "SYRODEX RECTANGULAR ENDCAP":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_EndCap;
                    break;
                case "SYRODEX RECTANGULAR ENDCAP FOR TAPS":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_EndCap_For_Taps;
                    break;
                case "SYRODEX RECTANGULAR ENDCAP WITH STRAIGHT TAP":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_EndCap_Straight_Tap;
                    break;
                case "SYRODEX RECTANGULAR ENDCAP WITH BOOT TAP":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_EndCap_Boot_Tap;
                    break;
                case "SYRODEX RECTANGULAR ENDCAP WITH ROUND STRAIGHT TAP":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_EndCap_Round_Straight_Tap;
                    break;
                case "SYRODEX RECTANGULAR ENDCAP WITH ROUND STRAIGHT TAP VD":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_EndCap_Round_Straight_Tap_VD;
                    break;
                case "SYRODEX RECTANGULAR ENDCAP WITH ROUND CONICAL TAP":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_EndCap_Round_Conical_Tap;
                    break;
                case "SYRODEX RECTANGULAR ENDCAP WITH ROUND CONICAL TAP VD":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_EndCap_Round_Conical_Tap_VD;
                    break;
                case "SYRODEX RECTANGULAR ENDCAP WITH SPIRAL STRAIGHT TAP":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_EndCap_Spiral_Straight_Tap;
                    break;
                case "SYRODEX RECTANGULAR ENDCAP WITH SPIRAL STRAIGHT TAP VD":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_EndCap_Spiral_Straight_Tap_VD;
                    break;
                case "SYRODEX RECTANGULAR ENDCAP WITH SPIRAL CONICAL TAP":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_EndCap_Spiral_Conical_Tap;
                    break;
                case "SYRODEX RECTANGULAR ENDCAP WITH SPIRAL CONICAL TAP VD":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_EndCap_Spiral_Conical_Tap_VD;
                    break;
                case "SYRODEX RECTANGULAR PANTS":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Pants;
                    break;
                // The nesting frame names differ only in their last word, HORIZONTAL, VERTICAL or
                // VARIABLE. That word must match exactly for the case to be taken.
                case "SYRODEX RECTANGULAR NESTING FRAME 1-2 HORIZONTAL":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_NestFrame_1to2_Horz;
                    break;
                case "SYRODEX RECTANGULAR NESTING FRAME 1-2 VERTICAL":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_NestFrame_1to2_Vert;
                    break;
                case "SYRODEX RECTANGULAR NESTING FRAME 1-2 VARIABLE":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_NestFrame_1to3_Var;
                    break;
                #endregion
                #region Round Static
                // This round endcap case sits inside the rectangular block but is matched like any
                // other label, since its region does not affect matching.
                case "SYRODEX ROUND ENDCAP":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Round_EndCap;
                    break;
                #endregion
                #region Spiral Items
                case "SYRODEX SPIRAL ENDCAP":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_EndCap;
                    break;
                #endregion
                #region Canvas Connections
                case "SYRODEX RECTANGULAR CANVAS CONNECTOR":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Canvas;
                    break;
                #endregion
                #region Duct Transition Classes
                // Rectangular-to-round and rectangular-to-spiral transitions are separate types.
                // The three rectangular-to-spiral spellings (round, oval or unqualified) all give
                // Rect_Spiral.
                case "SYRODEX RECTANGULAR TO ROUND TRANSITION":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Round;
                    break;
                case "SYRODEX RECTANGULAR TO SPIRAL ROUND TRANSITION":
                case "SYRODEX RECTANGULAR TO SPIRAL OVAL TRANSITION":
                case "SYRODEX RECTANGULAR TO SPIRAL TRANSITION":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Spiral;
                    break;
                #endregion
                #region Duct Offset Classes
                // The zee offset has its own type, separate from the square and radius offsets
                // above.
                case "SYRODEX RECTANGULAR OFFSET ZEE":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Offset_Zee;
                    break;
                #endregion
                #region Duct Tap Classes Round
                // Four rectangular names give one Rect_Tap: straight tap, boot tap, plain tap and
                // saddle. ObjectType does not tell these four apart.
                case "SYRODEX RECTANGULAR TAP STRAIGHT":
                case "SYRODEX RECTANGULAR BOOT TAP":
                case "SYRODEX RECTANGULAR TAP":
                case "SYRODEX RECTANGULAR SADDLE":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Tap;
                    break;
                #endregion
                #region Duct Opening Classes
                // A duct opening is typed separately from the wall and slab openings in the
                // structural group below.
                case "SYRODEX RECTANGULAR DUCT OPENING":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Duct_Opening;
                    break;
                #endregion
                #region Plenum Classes
                case "SYRODEX RECTANGULAR PLENUM":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.RectangularPlenum;
                    break;
                #endregion
                #endregion
                #region Round Static
                #region Duct Classes
                // Round pipe gives Round_Duct, while the spiral pipe names further down give
                // Spiral_Duct, so round and spiral runs keep separate types.
                case "SYRODEX ROUND PIPE":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Round_Duct;
                    break;
                #endregion
                #region Canvas Connections
                case "SYRODEX ROUND CANVAS CONNECTOR":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Round_Canvas;
                    break;
                #endregion
                #region Duct Elbow Classes
                // Gore count is dropped: the unnumbered elbow and the 2 to 5 gore names all give
                // Round_Elbow. A name such as "SYRODEX ROUND ELBOW 6 GORE" has no case. It falls
                // to default and ends as Unknown unless its context or words change that.
                case "SYRODEX ROUND ELBOW":
                case "SYRODEX ROUND ELBOW 2 GORE":
                case "SYRODEX ROUND ELBOW 3 GORE":
                case "SYRODEX ROUND ELBOW 4 GORE":
                case "SYRODEX ROUND ELBOW 5 GORE":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Round_Elbow;
                    break;
                #endregion
                #region Duct Tees
                case "SYRODEX ROUND TEE":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Round_Tee_Straight;
                    break;
                // Both word orders of the bullhead tee are accepted and give the same type.
                case "SYRODEX ROUND BULLHEAD TEE":
                case "SYRODEX ROUND TEE BULLHEAD":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Round_Tee_Bullhead;
                    break;
                #endregion
                #region Reducers
                case "SYRODEX ROUND REDUCER":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Round_Reducer;
                    break;
                #endregion
                #region Duct Lateral
                // A tapered lateral and a tapered cross are separate round types.
                case "SYRODEX ROUND TAPERED LATERAL":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Round_Tapered_Lateral;
                    break;
                case "SYRODEX ROUND TAPERED CROSS":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Round_Tapered_Lateral_Cross;
                    break;
                #endregion
                #region Duct Classes
                // Round flex gives the shared Flex type rather than a Round-prefixed one.
                case "SYRODEX ROUND FLEX":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Flex;
                    break;
                #endregion
                #region Duct Transition Classes
                // Round-to-rectangular and spiral-to-rectangular transitions are separate types.
                // The three spiral spellings (round, oval or unqualified) all give SpiralToRect.
                case "SYRODEX ROUND TO RECTANGULAR TRANSITION":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Round_Rect;
                    break;
                case "SYRODEX SPIRAL ROUND TO RECTANGULAR TRANSITION":
                case "SYRODEX SPIRAL OVAL TO RECTANGULAR TRANSITION":
                case "SYRODEX SPIRAL TO RECTANGULAR TRANSITION":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.SpiralToRect;
                    break;
                #endregion
                #region Duct Tap Classes Round
                // Twenty names give Round_Tap, with and without the VD suffix. They include
                // conical, straight, lateral and conical-lateral taps and saddles, bellmouth taps
                // and the rectangular-to-round tap. The tap style and the VD suffix are kept only
                // in ObjectName.
                case "SYRODEX CONICAL TAP VD":
                case "SYRODEX CONICAL TAP":
                case "SYRODEX CONICAL SADDLE VD":
                case "SYRODEX CONICAL SADDLE":
                case "SYRODEX RECTANGULAR TO ROUND TAP VD":
                case "SYRODEX RECTANGULAR TO ROUND TAP":
                case "SYRODEX ROUND STRAIGHT SADDLE":
                case "SYRODEX ROUND STRAIGHT SADDLE VD":
                case "SYRODEX ROUND STRAIGHT TAP VD":
                case "SYRODEX ROUND STRAIGHT TAP":
                case "SYRODEX ROUND LATERAL TAP VD":
                case "SYRODEX ROUND LATERAL TAP":
                case "SYRODEX BELLMOUTH TAP":
                case "SYRODEX BELLMOUTH TAP VD":
                case "SYRODEX ROUND LATERAL SADDLE VD":
                case "SYRODEX ROUND LATERAL SADDLE":
                case "SYRODEX ROUND CONICAL LATERAL TAP VD":
                case "SYRODEX ROUND CONICAL LATERAL TAP":
                case "SYRODEX ROUND CONICAL LATERAL SADDLE VD":
                case "SYRODEX ROUND CONICAL LATERAL SADDLE":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Round_Tap;
                    break;
                #endregion

                #endregion
                #region Spiral Static
                #region Duct Classes
                // Spiral, spiral oval and spiral round pipe share Spiral_Duct, so oval and round
                // spiral pipe differ only by name.
                case "SYRODEX SPIRAL PIPE":
                case "SYRODEX SPIRAL OVAL PIPE":
                case "SYRODEX SPIRAL ROUND PIPE":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Duct;
                    break;
                #endregion
                #region Duct Elbow Classes
                // The gored spiral elbows, 2 to 5 or unnumbered, all give Spiral_Elbow_Radius,
                // matching the round elbow group.
                case "SYRODEX SPIRAL ELBOW":
                case "SYRODEX SPIRAL ELBOW 2 GORE":
                case "SYRODEX SPIRAL ELBOW 3 GORE":
                case "SYRODEX SPIRAL ELBOW 4 GORE":
                case "SYRODEX SPIRAL ELBOW 5 GORE":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Elbow_Radius;
                    break;
                // A mitered spiral elbow is typed Spiral_Elbow_Square, apart from the gored elbows
                // above.
                case "SYRODEX SPIRAL ELBOW MITERED":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Elbow_Square;
                    break;
                case "SYRODEX SPIRAL ELBOW SQUARE-THROAD ANGLED-HEEL":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Elbow_SquareT_AngledH;
                    break;
                #endregion
                #region Reducers
                // Nine names share Spiral_Reducer. They cover round and oval ends in each order,
                // the numbered oval-oval variants and the unqualified reducer. A numbered variant
                // beyond the four listed has no case and goes to default.
                case "SYRODEX SPIRAL ROUND-ROUND REDUCER":
                case "SYRODEX SPIRAL OVAL-ROUND REDUCER":
                case "SYRODEX SPIRAL ROUND-OVAL REDUCER":
                case "SYRODEX SPIRAL OVAL-OVAL REDUCER":
                case "SYRODEX SPIRAL OVAL-OVAL REDUCER1":
                case "SYRODEX SPIRAL OVAL-OVAL REDUCER2":
                case "SYRODEX SPIRAL OVAL-OVAL REDUCER3":
                case "SYRODEX SPIRAL OVAL-OVAL REDUCER4":
                case "SYRODEX SPIRAL REDUCER":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Reducer;
                    break;
                #endregion
                #region Duct Tee
                // Spiral tees, laterals and crosses are typed by both branch shape (straight or
                // conical) and form. Each lateral cross has a type of its own, separate from the
                // plain cross with the same branch shape.
                case "SYRODEX SPIRAL TEE STRAIGHT":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Tee_Straight;
                    break;
                #endregion
                #region Duct Lateral
                case "SYRODEX SPIRAL LATERAL STRAIGHT":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Lateral_Straight;
                    break;
                #endregion
                #region Duct Cross
                case "SYRODEX SPIRAL CROSS STRAIGHT":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Cross_Straight;
                    break;
                case "SYRODEX SPIRAL LATERAL CROSS STRAIGHT":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Cross_Straight_Lateral;
                    break;
                #endregion
                #region Conical Lateral
                case "SYRODEX SPIRAL TEE CONICAL":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Tee_Conical;
                    break;
                #endregion
                #region Duct Lateral
                case "SYRODEX SPIRAL LATERAL CONICAL":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Lateral_Conical;
                    break;
                #endregion
                #region Conical Cross
                case "SYRODEX SPIRAL CROSS CONICAL":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Cross_Conical;
                    break;
                case "SYRODEX SPIRAL LATERAL CROSS CONICAL":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Cross_Conical_Lateral;
                    break;
                #endregion
                #region Duct Tee
                // The bullhead tee is separate from the straight and conical tees.
                case "SYRODEX SPIRAL TEE BULLHEAD":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Tee_Bullhead;
                    break;
                #endregion
                #region Duct Boot Class
                // Boot tee and boot cross get their own types, unlike the boot taps and saddles
                // further down, which all fall into Spiral_Tap.
                case "SYRODEX SPIRAL TEE BOOT":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Tee_Boot;
                    break;
                case "SYRODEX SPIRAL CROSS BOOT":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Cross_Boot;
                    break;
                #endregion
                #region Duct Wye Classes
                // The wye is a single spiral type with no straight or conical split.
                case "SYRODEX SPIRAL WYE":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Wye;
                    break;
                #endregion
                #region Duct Offset Classes
                // Spiral offset is kept apart from SpiralRound_Offset below.
                case "SYRODEX SPIRAL OFFSET":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Offset;
                    break;
                #endregion
                #region Duct Lateral
                // Tapered laterals have straight variants only in this list, one for the plain
                // form and one for the cross.
                case "SYRODEX SPIRAL TAPERED LATERAL STRAIGHT":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Tapered_Lateral_Straight;
                    break;
                case "SYRODEX SPIRAL TAPERED LATERAL CROSS STRAIGHT":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Tapered_Lateral_Cross_Straight;
                    break;
                #endregion
                #region Coupling
                // Coupling names for fitting and for pipe, with or without the ROUND word, all
                // give Spiral_Coupling.
                case "SYRODEX SPIRAL COUPLING-FITTING":
                case "SYRODEX SPIRAL ROUND COUPLING-FITTING":
                case "SYRODEX SPIRAL COUPLING-PIPE":
                case "SYRODEX SPIRAL ROUND COUPLING-PIPE":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Coupling;
                    break;
                #endregion
                #region Canvas Stuff
                case "SYRODEX SPIRAL CANVAS CONNECTOR":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Canvas;
                    break;
                #endregion
                #region Duct Transition Classes
                // The spiral round offset gets SpiralRound_Offset, a type separate from
                // Spiral_Offset above.
                case "SYRODEX SPIRAL ROUND OFFSET":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.SpiralRound_Offset;
                    break;
                #endregion
                #region Duct Class
                // The linerstop has its own type and shares no label with any other name.
                case "SYRODEX SPIRAL LINERSTOP":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Linerstop;
                    break;
                #endregion
                #region Tap Stuff
                // Twenty-one names give Spiral_Tap, VD or not. They include conical, straight,
                // lateral, bellmouth and boot taps and saddles. "SYRODEX OVAL TO ROUND TAP" is
                // also here, although it lacks the SPIRAL word.
                case "SYRODEX SPIRAL CONICAL TAP":
                case "SYRODEX SPIRAL STRAIGHT TAP":
                case "SYRODEX SPIRAL LATERAL TAP":
                case "SYRODEX SPIRAL LATERAL TAP VD":
                case "SYRODEX SPIRAL STRAIGHT SADDLE":
                case "SYRODEX SPIRAL CONICAL SADDLE":
                case "SYRODEX SPIRAL CONICAL SADDLE VD":
                case "SYRODEX SPIRAL CONICAL TAP VD":
                case "SYRODEX SPIRAL CONICAL LATERAL SADDLE":
                case "SYRODEX SPIRAL CONICAL LATERAL SADDLE VD":
                case "SYRODEX SPIRAL CONICAL LATERAL TAP":
                case "SYRODEX SPIRAL CONICAL LATERAL TAP VD":
                case "SYRODEX SPIRAL LATERAL SADDLE":
                case "SYRODEX SPIRAL LATERAL SADDLE VD":
                case "SYRODEX SPIRAL BELLMOUTH TAP VD":
                case "SYRODEX SPIRAL BELLMOUTH TAP":
                case "SYRODEX OVAL TO ROUND TAP":
                case "SYRODEX SPIRAL BOOT TAP":
                case "SYRODEX SPIRAL BOOT TAP VD":
                case "SYRODEX SPIRAL BOOT SADDLE":
                case "SYRODEX SPIRAL BOOT SADDLE VD":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Spiral_Tap;
                    break;
                #endregion

                #endregion

                #region Rectangular Packaged

                #region Duct Accessories

                // Each damper family folds duct shape into one type. Rectangular, round, oval and
                // true round fire dampers all give FD, so the shape survives only in ObjectName.
                case "SYRODEX RECTANGULAR FIRE DAMPER":
                case "SYRODEX ROUND FIRE DAMPER":
                case "SYRODEX OVAL FIRE DAMPER":
                case "SYRODEX TRUE ROUND FIRE DAMPER":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.FD;
                    break;

                // Custom fire dampers give CFD, a type separate from FD, across the same four
                // shapes.
                case "SYRODEX RECTANGULAR CUSTOM FIRE DAMPER":
                case "SYRODEX ROUND CUSTOM FIRE DAMPER":
                case "SYRODEX OVAL CUSTOM FIRE DAMPER":
                case "SYRODEX TRUE ROUND CUSTOM FIRE DAMPER":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.CFD;
                    break;

                case "SYRODEX RECTANGULAR FIRE SMOKE DAMPER":
                case "SYRODEX ROUND FIRE SMOKE DAMPER":
                case "SYRODEX OVAL FIRE SMOKE DAMPER":
                case "SYRODEX TRUE ROUND FIRE SMOKE DAMPER":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.FSD;
                    break;

                // Motorized fire dampers give MFD, separate from the MotorOperatedDamper type
                // further down.
                case "SYRODEX RECTANGULAR MOTORIZED FIRE DAMPER":
                case "SYRODEX ROUND MOTORIZED FIRE DAMPER":
                case "SYRODEX OVAL MOTORIZED FIRE DAMPER":
                case "SYRODEX TRUE ROUND MOTORIZED FIRE DAMPER":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.MFD;
                    break;

                // The smoke damper family also accepts a spiral name, which none of the fire
                // damper families above accept.
                case "SYRODEX RECTANGULAR SMOKE DAMPER":
                case "SYRODEX ROUND SMOKE DAMPER":
                case "SYRODEX OVAL SMOKE DAMPER":
                case "SYRODEX TRUE ROUND SMOKE DAMPER":
                case "SYRODEX SPIRAL SMOKE DAMPER":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.SD;
                    break;

                case "SYRODEX RECTANGULAR SECURITY BARRIER":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.SecurityBarrier;
                    break;

                // Balancing dampers give VD for the rectangular, round and three spiral names.
                // This type is unrelated to the VD suffix on tap names, which does not change
                // their type.
                case "SYRODEX RECTANGULAR BALANCING DAMPER":
                case "SYRODEX ROUND BALANCING DAMPER":
                case "SYRODEX SPIRAL ROUND BALANCING DAMPER":
                case "SYRODEX SPIRAL OVAL BALANCING DAMPER":
                case "SYRODEX SPIRAL BALANCING DAMPER":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.VD;
                    break;

                // Remote operated dampers accept rectangular, round and oval names only; a spiral
                // or true round spelling goes to default.
                case "SYRODEX RECTANGULAR REMOTE OPERATED DAMPER":
                case "SYRODEX ROUND REMOTE OPERATED DAMPER":
                case "SYRODEX OVAL REMOTE OPERATED DAMPER":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.ROVD;
                    break;

                // A flat rectangular access door and a round oval access door share the AccessDoor
                // type.
                case "SYRODEX RECTANGULAR ACCESS DOOR FLAT":
                case "SYRODEX OVAL ACCESS DOOR ROUND":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.AccessDoor;
                    break;

                // Motor operated dampers give MotorOperatedDamper, kept apart from MFD for
                // motorized fire dampers.
                case "SYRODEX RECTANGULAR MOTOR OPERATED DAMPER":
                case "SYRODEX ROUND MOTOR OPERATED DAMPER":
                case "SYRODEX OVAL MOTOR OPERATED DAMPER":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.MotorOperatedDamper;
                    break;

                case "SYRODEX RECTANGULAR DUCT HEATER":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.DuctHeater;
                    break;

                // The sensor and detector names carry no shape word and each maps to one type.
                case "SYRODEX PRESSURE SENSOR":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.PressureSensor;
                    break;

                case "SYRODEX SMOKE DETECTOR":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.SmokeDetector;
                    break;

                // The reheat coil is accepted with or without the RECTANGULAR word.
                case "SYRODEX REHEAT COIL":
                case "SYRODEX RECTANGULAR REHEAT COIL":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.ReheatCoil;
                    break;

                // Backdraft dampers fold rectangular, round and oval into BackdraftDamper.
                case "SYRODEX RECTANGULAR BACKDRAFT DAMPER":
                case "SYRODEX ROUND BACKDRAFT DAMPER":
                case "SYRODEX OVAL BACKDRAFT DAMPER":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.BackdraftDamper;
                    break;

                case "SYRODEX RECTANGULAR LOUVER":
                case "SYRODEX ROUND LOUVER":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Louver;
                    break;

                // Sound attenuators are split by both shape and form, giving four names and four
                // types.
                case "SYRODEX RECTANGULAR SOUND ATTENUATOR STRAIGHT":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.SoundAttenuator_Straight;
                    break;
                case "SYRODEX RECTANGULAR SOUND ATTENUATOR ELBOW":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.SoundAttenuator_Elbow;
                    break;
                case "SYRODEX ROUND SOUND ATTENUATOR STRAIGHT":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.SoundAttenuator_RoundStraight;
                    break;
                case "SYRODEX ROUND SOUND ATTENUATOR ELBOW":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.SoundAttenuator_RoundElbow;
                    break;
                // Curb and curb layout are separate types, although one name is a prefix of the
                // other; string cases compare whole strings.
                case "SYRODEX RECTANGULAR CURB":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.RoofCurb;
                    break;
                case "SYRODEX RECTANGULAR CURB LAYOUT":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.CurbLayout;
                    break;
                case "SYRODEX RECTANGULAR FILTER RACK":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.FilterRack;
                    break;
                case "SYRODEX RECTANGULAR WIREMESH":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Wiremesh_Screen;
                    break;

                #endregion

                #region Structural
                // Openings are typed by both host (wall or slab) and shape (rectangular or round),
                // giving four types.
                case "SYRODEX RECTANGULAR WALL OPENING":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Wall_Opening;
                    break;
                case "SYRODEX ROUND WALL OPENING":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Round_Wall_Opening;
                    break;
                case "SYRODEX RECTANGULAR SLAB OPENING":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Rect_Slab_Opening;
                    break;
                case "SYRODEX ROUND SLAB OPENING":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Round_Slab_Opening;
                    break;
                #endregion

                #region Diffuser Grille Register

                // These three diffuser names are typed AnchoredAirTerminal and never reach
                // default, so its DIFFUSER substring test cannot turn them into AirTerminal.
                // Adding a case for any other diffuser or grille name likewise removes that name
                // from the fallback.
                case "SYRODEX CURVED ROUND RECT FACE DIFFUSER":
                case "SYRODEX RECTANGULAR SIDEWALL DIFFUSER ROUND":
                case "SYRODEX RECTANGULAR SIDEWALL DIFFUSER FLAT":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.AnchoredAirTerminal;
                    break;
                // The ceiling access panel is typed here and bypasses the default branch.
                case "SYRODEX CEILING ACCESS PANEL":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.CeilingAccessPanel;
                    break;
                #endregion
                #region MEP

                // These names carry no "SYRODEX" prefix and are matched exactly as written, in
                // upper case with underscores.
                case "MEP_BASE_PIPE":
                    // Because the name is upper-cased first, a stored "mep_base_pipe" also matches
                    // this label.
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.MEP_Base_Pipe;
                    break;
                // This is a separate label, not a prefix match. MEP_BASE_PIPE_FITTING does not
                // take the MEP_BASE_PIPE case above, because string cases compare whole strings.
                case "MEP_BASE_PIPE_FITTING":
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.MEP_Base_Pipe_Fitting;
                    break;
                #endregion
                #endregion

                // Default is reached by any name without an exact case, including an empty string.
                // The steps that follow run in order, and each later match overwrites the earlier
                // value. Priority therefore runs from lowest to highest: Unknown, Equipment,
                // AirTerminal, LinearDiffuser.
                default:
                    // Unknown is the value that remains when no later test matches. That happens
                    // when the context is not Equipment, Grille or Linear and the name contains
                    // neither DIFFUSER nor GRILLE. An example is "SYRODEX ROUND ELBOW 6 GORE"
                    // under another context.
                    thisDtObjectBase.ObjectType = Enumerations.ObjectType.Unknown;
                    // An Equipment context sets Equipment here, but the tests below can still
                    // replace it. For example, an object named "SYRODEX CUSTOM GRILLE" with an
                    // Equipment context goes from Unknown to Equipment, then ends as AirTerminal.
                    if (thisDtObjectBase.ObjectContext == SyroDexClasses.DtObject.DtObjectContext.Equipment && thisDtObjectBase.ObjectType != Enumerations.ObjectType.AirHandler)
                    {
                        thisDtObjectBase.ObjectType = Enumerations.ObjectType.Equipment;
                    }
                    // The object becomes AirTerminal if the upper-cased name contains DIFFUSER or
                    // GRILLE, or if the context is Grille. For example, "SYRODEX CUSTOM GRILLE"
                    // matches on the word, and a Grille-context object named "BOX-1" matches on
                    // its context alone. Any Equipment value set just above is replaced when this
                    // test matches.
                    if (tempObjName.Contains("DIFFUSER") || tempObjName.Contains("GRILLE") || thisDtObjectBase.ObjectContext == SyroDexClasses.DtObject.DtObjectContext.Grille)
                    {
                        thisDtObjectBase.ObjectType = Enumerations.ObjectType.AirTerminal;
                    }
                    // The word check here is a substring test, so "SYRODEX SLOT LINEAR DIFFUSER"
                    // first matches "DIFFUSER" above and becomes AirTerminal, then matches here
                    // and ends as LinearDiffuser. A Linear context gives LinearDiffuser whatever
                    // the name says.
                    if (tempObjName.Contains("LINEAR DIFFUSER") || thisDtObjectBase.ObjectContext == SyroDexClasses.DtObject.DtObjectContext.Linear)
                    {
                        // As the last write in default, this also replaces Equipment. An
                        // Equipment-context object whose name contains LINEAR DIFFUSER ends as
                        // LinearDiffuser, not Equipment.
                        thisDtObjectBase.ObjectType = Enumerations.ObjectType.LinearDiffuser;
                    }
                    break;
            }
        }
    }
}

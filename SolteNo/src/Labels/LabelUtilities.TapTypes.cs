/*
 * Classifies a tap fitting by its name: the single method upper-cases the given fitting name,
 * matches it against a fixed set of names and writes the matching ObjectType onto the object
 * passed in. Several spellings or word orders lead to the same type, and names ending in VD lead
 * to a separate VD variant of that type. Any name not listed falls back to Round_Tap. Nothing is
 * returned, so callers read the result from the object's ObjectType after the call.
 */
using System;

using SolteNo.Enumerations;
using SolteNo.SyroDexClasses;

namespace SolteNo.Labels
{
    public static partial class LabelUtilities
    {
        /// <summary>
        /// Every branch, the default included, assigns ObjectType, so a call always overwrites
        /// whatever type the object held before. A null fittingName throws NullReferenceException
        /// at the ToUpper call, and a null object throws at the assignment. The method reads
        /// nothing else from the object.
        /// </summary>
        public static void SetObjectBaseTapType(DtObject thisDtObjectBase, string fittingName)
        {
            // Matching ignores letter case only. The name is not trimmed, so leading, trailing or
            // doubled spaces miss every case and fall to the default. For example, "Syrodex
            // conical tap" becomes "SYRODEX CONICAL TAP" and maps to Round_Tap_Conical, but
            // "Syrodex conical tap " with a trailing space becomes Round_Tap.
            switch (fittingName.ToUpper())
            {
                // Every rectangular tap and saddle name from here through the boot saddle maps to
                // Rect_Tap. Boot, straight and saddle forms are not told apart, and both word
                // orders are accepted.
                case "SYRODEX RECTANGULAR BOOT TAP":
                case "SYRODEX RECTANGULAR TAP BOOT":
                    thisDtObjectBase.ObjectType = ObjectType.Rect_Tap;
                    break;
                case "SYRODEX RECTANGULAR TAP STRAIGHT":
                case "SYRODEX RECTANGULAR STRAIGHT TAP":
                case "SYRODEX RECTANGULAR TAP":
                    thisDtObjectBase.ObjectType = ObjectType.Rect_Tap;
                    break;
                case "SYRODEX RECTANGULAR STRAIGHT SADDLE":
                    thisDtObjectBase.ObjectType = ObjectType.Rect_Tap;
                    break;
                case "SYRODEX RECTANGULAR SADDLE":
                    thisDtObjectBase.ObjectType = ObjectType.Rect_Tap;
                    break;
                case "SYRODEX RECTANGULAR BOOT SADDLE":
                    thisDtObjectBase.ObjectType = ObjectType.Rect_Tap;
                    break;
                // Duct opening is the only rectangular name that gets a type other than Rect_Tap.
                case "SYRODEX RECTANGULAR DUCT OPENING":
                    thisDtObjectBase.ObjectType = ObjectType.Rect_Duct_Opening;
                    break;
                // The word ROUND is optional for conical taps, so both spellings yield the same
                // type.
                case "SYRODEX ROUND CONICAL TAP":
                case "SYRODEX CONICAL TAP":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_Conical;
                    break;
                // Cases compare whole strings, so the VD suffix sends a name here and never to the
                // plain conical case above.
                case "SYRODEX ROUND CONICAL TAP VD":
                case "SYRODEX CONICAL TAP VD":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_Conical_VD;
                    break;
                case "SYRODEX CONICAL SADDLE TAP":
                case "SYRODEX CONICAL SADDLE":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_ConicalSaddle;
                    break;
                case "SYRODEX CONICAL SADDLE VD":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_ConicalSaddle_VD;
                    break;
                case "SYRODEX ROUND STRAIGHT SADDLE":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_StraightSaddle;
                    break;
                case "SYRODEX ROUND STRAIGHT SADDLE VD":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_StraightSaddle_VD;
                    break;
                // This maps to Round_Tap, the same value the default assigns. After the call, a
                // round straight tap cannot be told apart from an unrecognised name.
                case "SYRODEX ROUND STRAIGHT TAP":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap;
                    break;
                case "SYRODEX ROUND STRAIGHT TAP VD":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_Straight_VD;
                    break;
                case "SYRODEX ROUND LATERAL TAP":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_Lateral;
                    break;
                case "SYRODEX ROUND LATERAL TAP VD":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_Lateral_VD;
                    break;
                // A rectangular-to-round name maps to a round type with the Sqrd suffix, not to
                // Rect_Tap.
                case "SYRODEX RECTANGULAR TO ROUND TAP":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_CenterlineSqrd;
                    break;
                case "SYRODEX RECTANGULAR TO ROUND TAP VD":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_CenterlineSqrd_VD;
                    break;
                case "SYRODEX BELLMOUTH TAP":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_Bellmouth;
                    break;
                case "SYRODEX BELLMOUTH TAP VD":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_Bellmouth_VD;
                    break;
                case "SYRODEX ROUND LATERAL SADDLE VD":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_LateralSaddle_VD;
                    break;
                case "SYRODEX ROUND LATERAL SADDLE":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_LateralSaddle;
                    break;
                case "SYRODEX ROUND CONICAL LATERAL TAP VD":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_ConLateral_VD;
                    break;
                case "SYRODEX ROUND CONICAL LATERAL TAP":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_ConLateral;
                    break;
                case "SYRODEX ROUND CONICAL LATERAL SADDLE VD":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_ConLateralSaddle_VD;
                    break;
                case "SYRODEX ROUND CONICAL LATERAL SADDLE":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_ConLateralSaddle;
                    break;
                // "SPIRAL ROUND CONICAL TAP", "SPIRAL CONICAL TAP" and "SPIRAL OVAL CONICAL TAP"
                // all end at Spiral_Tap_Conical. The same happens for straight saddles and
                // straight taps, so oval spiral names share the plain spiral types.
                case "SYRODEX SPIRAL ROUND CONICAL TAP":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_Conical;
                    break;
                case "SYRODEX SPIRAL ROUND STRAIGHT SADDLE":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_StraightSaddle;
                    break;
                case "SYRODEX SPIRAL ROUND STRAIGHT TAP":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap;
                    break;
                // Oval spiral names have no VD cases of their own. "SYRODEX SPIRAL OVAL CONICAL
                // TAP VD" matches nothing here and falls to the default Round_Tap.
                case "SYRODEX SPIRAL CONICAL TAP":
                case "SYRODEX SPIRAL OVAL CONICAL TAP":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_Conical;
                    break;
                case "SYRODEX SPIRAL CONICAL TAP VD":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_Conical_VD;
                    break;
                case "SYRODEX SPIRAL STRAIGHT TAP":
                case "SYRODEX SPIRAL OVAL STRAIGHT TAP":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap;
                    break;
                case "SYRODEX SPIRAL CONICAL SADDLE":
                case "SYRODEX SPIRAL OVAL CONICAL SADDLE":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_ConicalSaddle;
                    break;
                case "SYRODEX SPIRAL CONICAL SADDLE VD":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_ConicalSaddle_VD;
                    break;
                case "SYRODEX SPIRAL STRAIGHT SADDLE":
                case "SYRODEX SPIRAL OVAL STRAIGHT SADDLE":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_StraightSaddle;
                    break;
                case "SYRODEX SPIRAL BELLMOUTH TAP":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_Bellmouth;
                    break;
                case "SYRODEX SPIRAL BELLMOUTH TAP VD":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_Bellmouth_VD;
                    break;
                case "SYRODEX SPIRAL LATERAL TAP":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_Lateral;
                    break;
                case "SYRODEX SPIRAL LATERAL TAP VD":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_Lateral_VD;
                    break;
                case "SYRODEX SPIRAL LATERAL SADDLE":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_LateralSaddle;
                    break;
                case "SYRODEX SPIRAL LATERAL SADDLE VD":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_LateralSaddle_VD;
                    break;
                // Oval-to-round maps into the round family with the Ovrd suffix rather than into a
                // spiral type, in the same way that rectangular-to-round uses Sqrd.
                case "SYRODEX OVAL TO ROUND TAP":
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap_CenterlineOvrd;
                    break;
                // Spiral conical laterals each have their own tap, saddle and VD types, as do the
                // round ones above.
                case "SYRODEX SPIRAL CONICAL LATERAL SADDLE":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_ConLateralSaddle;
                    break;
                case "SYRODEX SPIRAL CONICAL LATERAL SADDLE VD":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_ConLateralSaddle_VD;
                    break;
                case "SYRODEX SPIRAL CONICAL LATERAL TAP":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_ConLateral;
                    break;
                case "SYRODEX SPIRAL CONICAL LATERAL TAP VD":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_ConLateral_VD;
                    break;
                // Unlike rectangular boots, which collapse into Rect_Tap, spiral boot taps and
                // boot saddles each keep a distinct type, with separate VD variants.
                case "SYRODEX SPIRAL BOOT TAP":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_Boot;
                    break;
                case "SYRODEX SPIRAL BOOT TAP VD":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_Boot_VD;
                    break;
                case "SYRODEX SPIRAL BOOT SADDLE":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_BootSaddle;
                    break;
                case "SYRODEX SPIRAL BOOT SADDLE VD":
                    thisDtObjectBase.ObjectType = ObjectType.Spiral_Tap_BootSaddle_VD;
                    break;
                // Any unlisted name, such as a misspelling, a different prefix or one with extra
                // spaces, becomes Round_Tap without raising an error. A new fitting name needs its
                // own case here, or it will be classed as a plain round tap.
                default:
                    thisDtObjectBase.ObjectType = ObjectType.Round_Tap;
                    break;
            }

        }
    }
}

/*
 * Assigns integer codes to duct, pipe, fitting, tap, accessory and opening kinds, grouped into
 * numeric bands by family. Rectangular codes lie below 100 and from 500 to 551, round codes from
 * 100 to 199, and spiral codes from 204 to 460. Equipment, accessories and openings run from 900
 * to 999, and the MEP base items sit at 2000 and 3000. Several names are aliases that share one
 * value, so they compare equal and only one name of each pair can appear as a case label in a
 * switch. Because Rect_Duct is 0, a default or uninitialized ObjectType reads as Rect_Duct rather
 * than Unknown.
 */
namespace SolteNo.Enumerations
{
    /// <summary>
    /// Types of objects in Seven Duct and Pipe System
    /// </summary>
    public enum ObjectType
    {
        //RECTANGULAR DUCT FITTING


        //Elbow 0 - 9
        Rect_Duct = 0,
        /// <summary>
        /// Rect_Elbow_Radius and Rect_Elbow_RadiusT_RadiusH are both 1, and Rect_Elbow_Square and
        /// Rect_Elbow_SquareT_SquareH are both 4. ToString on such a value returns one of the names
        /// without saying which, so name-based lookups cannot tell the aliases apart.
        /// </summary>
        Rect_Elbow_Radius = 1,
        Rect_Elbow_RadiusT_RadiusH = 1,
        Rect_Elbow_RadiusT_SquareH = 2,
        Rect_Elbow_RadiusT_AngledH = 3,
        Rect_Elbow_Square = 4,
        Rect_Elbow_SquareT_SquareH = 4,
        Rect_Elbow_SquareT_RadiusH = 5,
        Rect_Elbow_SquareT_AngledH = 6,
        Rect_Elbow_AngledT_AngledH = 7,
        Rect_Elbow_AngledT_RadiusH = 8,
        Rect_Elbow_AngledT_SquareH = 9,

        //Tee 10 - 18
        Rect_Tee_Radius = 10,
        /// <summary>
        /// Rect_Tee_Radius shares 10 with Rect_Tee_RadiusT_RadiusH, and Rect_Tee_Square shares 13
        /// with Rect_Tee_SquareT_SquareH.
        /// </summary>
        Rect_Tee_RadiusT_RadiusH = 10,
        Rect_Tee_RadiusT_SquareH = 11,
        Rect_Tee_RadiusT_MiteredH = 12,
        Rect_Tee_Square = 13,
        Rect_Tee_SquareT_SquareH = 13,
        Rect_Tee_SquareT_RadiusH = 14,
        Rect_Tee_SquareT_MiteredH = 15,
        Rect_Tee_MiteredT_MiteredH = 16,
        Rect_Tee_MiteredT_RadiusH = 17,
        Rect_Tee_MiteredT_SquareH = 18,

        //YBranch 19 - 27
        Rect_YBranch = 19,
        /// <summary>
        /// Rect_YBranch shares 19 with this entry, and the nine variants fill 19 to 27 without
        /// gaps. The cross codes at 28 to 36 repeat the same name order.
        /// </summary>
        Rect_YBranch_RadiusT_RadiusH = 19,
        Rect_YBranch_RadiusT_SquareH = 20,
        Rect_YBranch_RadiusT_MiteredH = 21,
        Rect_YBranch_SquareT_SquareH = 22,
        Rect_YBranch_SquareT_RadiusH = 23,
        Rect_YBranch_SquareT_MiteredH = 24,
        Rect_YBranch_MiteredT_MiteredH = 25,
        Rect_YBranch_MiteredT_RadiusH = 26,
        Rect_YBranch_MiteredT_SquareH = 27,

        //Cross 28 - 36
        Rect_Cross = 28,
        Rect_Cross_RadiusT_RadiusH = 28,
        Rect_Cross_RadiusT_SquareH = 29,
        Rect_Cross_RadiusT_MiteredH = 30,
        Rect_Cross_SquareT_SquareH = 31,
        Rect_Cross_SquareT_RadiusH = 32,
        Rect_Cross_SquareT_MiteredH = 33,
        Rect_Cross_MiteredT_MiteredH = 34,
        Rect_Cross_MiteredT_RadiusH = 35,
        Rect_Cross_MiteredT_SquareH = 36,

        /// <summary>
        /// The offset codes jump to 76, leaving 37 to 75 unused except for the two end caps at 50
        /// and 51 declared further down.
        /// </summary>
        Rect_Offest_Radius = 76,
        Rect_Offset_Square = 77,
        Rect_Offset_Zee = 78,

        //Taps
        Rect_Tap = 79,
        Rect_Tap_Straight = 79,
        Rect_Tap_Trans = 80,

        Rect_Round = 82,

        //Transition
        Rect_Transition = 83,

        Rect_EndCap = 84,

        Rect_Canvas = 85,

        Rect_Spiral = 86,

        Rect_Parker = 88,

        /// <summary>
        /// These end caps are 50 and 51, not inside the 76 to 98 block they are declared among, so
        /// a range check such as value &gt;= 76 &amp;&amp; value &lt;= 98 leaves them out.
        /// </summary>
        Rect_Round_Endcap = 50,

        Rect_Spiral_Endcap = 51,

        //Mitered Ducts
        Rect_Start_MiteredDuct = 90,
        Rect_End_MiteredDuct = 91,

        Rect_Telescopic_Duct = 95,

        Rect_NestFrame_1to2_Horz = 96,

        Rect_NestFrame_1to2_Vert = 97,

        Rect_NestFrame_1to3_Var = 98,

        //Rect Tap Endcaps
        Rect_EndCap_For_Taps = 500, //dummy

        //Endcaps connected with a straight tap segment
        Rect_EndCap_Straight_Tap = 520,

        //Boot
        Rect_EndCap_Boot_Tap = 522,

        //Endcaps connected with a round straight tap segment
        Rect_EndCap_Round_Straight_Tap = 524,

        /// <summary>
        /// Each _VD end cap code is its base code plus one, for example 524 and 525, or 526 and
        /// 527.
        /// </summary>
        Rect_EndCap_Round_Straight_Tap_VD = 525,

        //Endcaps connected with a round conical tap segment
        Rect_EndCap_Round_Conical_Tap = 526,

        Rect_EndCap_Round_Conical_Tap_VD = 527,

        //Endcaps connected with a spiral straight tap
        Rect_EndCap_Spiral_Straight_Tap = 530,

        Rect_EndCap_Spiral_Straight_Tap_VD = 531,

        //Endcaps connected with a spiral conical tap
        Rect_EndCap_Spiral_Conical_Tap = 532,

        Rect_EndCap_Spiral_Conical_Tap_VD = 533,

        Rect_Wiremesh_Screen = 540,

        Rect_Pants = 550,

        Rect_Drop_Beam = 551,

        //ROUND DUCT FITTINGS

        //Round Duct 100 - 109
        Round_Duct = 100,
        Round_Elbow = 101,
        Round_Elbow_Radius = 101,
        Round_Elbow_Square = 102,
        Round_Elbow_Mitered = 103,

        //Taps 120-149
        Round_Tap = 120,
        /// <summary>
        /// The round tap codes 120 to 149 place each base name at an even value and its _VD form at
        /// the next odd value. The spiral tap codes 420 to 449 repeat the same names in the same
        /// order exactly 300 higher, for example Round_Tap_Bellmouth 132 and Spiral_Tap_Bellmouth
        /// 432.
        /// </summary>
        Round_Tap_Straight = 120,
        Round_Tap_Straight_VD = 121,
        Round_Tap_Conical = 122,
        Round_Tap_Conical_VD = 123,
        Round_Tap_Lateral = 124,
        Round_Tap_Lateral_VD = 125,
        Round_Tap_ConLateral = 126,
        Round_Tap_ConLateral_VD = 127,
        Round_Tap_StrSidedSqrd = 128,
        Round_Tap_StrSidedSqrd_VD = 129,
        Round_Tap_CenterlineSqrd = 130,
        Round_Tap_CenterlineSqrd_VD = 131,
        Round_Tap_Bellmouth = 132,
        Round_Tap_Bellmouth_VD = 133,
        Round_Tap_Boot = 134,
        Round_Tap_Boot_VD = 135,
        Round_Tap_StraightSaddle = 136,
        Round_Tap_StraightSaddle_VD = 137,
        Round_Tap_ConicalSaddle = 138,
        Round_Tap_ConicalSaddle_VD = 139,
        Round_Tap_LateralSaddle = 140,
        Round_Tap_LateralSaddle_VD = 141,
        Round_Tap_ConLateralSaddle = 142,
        Round_Tap_ConLateralSaddle_VD = 143,
        Round_Tap_BootSaddle = 144,
        Round_Tap_BootSaddle_VD = 145,
        //STREL BELLMOUTH OVERRULED TAPS
        Round_Tap_StrSidedOvrd = 146,
        Round_Tap_StrSidedOvrd_VD = 147,
        Round_Tap_CenterlineOvrd = 148,
        Round_Tap_CenterlineOvrd_VD = 149,

        //Round Reducers
        Round_Reducer = 160,

        //Tee 161
        Round_Tee_Bullhead = 161,

        //Tee 162
        Round_Tee_Straight = 162,

        //Tee 163
        Round_Tapered_Lateral = 163,

        //Cross 164
        Round_Tapered_Lateral_Cross = 164,


        //Res Layout 170-199
        Round_EndCap = 170,

        //Terminal tap ENDCAP
        Round_EndCap_Straight_Tap = 180,
        /// <summary>
        /// The same base-plus-one _VD layout applies here: 180 with 181, and 182 with 183.
        /// </summary>
        Round_EndCap_Straight_Tap_VD = 181,
        Round_EndCap_Conical_Tap = 182,
        Round_EndCap_Conical_Tap_VD = 183,
        Round_Wiremesh_Screen = 190,

        Round_Rect = 194,

        Round_Canvas = 195,

        Round_NumberOnlyFitting = 199,

        /// <summary>
        /// SpiralRound_Offset is 204, placed among the spiral end caps in the 200s rather than next
        /// to Spiral_Offset at 321.
        /// </summary>
        SpiralRound_Offset = 204,

        //SPIRAL DUCT FITTING
        Spiral_EndCap = 210,
        Spiral_Linerstop = 211,


        //TERMINAL TAP PARENT
        Spiral_EndCap_Straight_Tap = 220,
        /// <summary>
        /// The spiral end cap codes 220 to 223 follow the layout of the round end caps at 180 to
        /// 183, offset by 40.
        /// </summary>
        Spiral_EndCap_Straight_Tap_VD = 221,
        Spiral_EndCap_Conical_Tap = 222,
        Spiral_EndCap_Conical_Tap_VD = 223,

        //SPIRAL DUCT 300-399
        Spiral_Duct = 300,

        Spiral_Elbow_Radius = 301,
        Spiral_Elbow_Square = 302,

        Spiral_Elbow_Mitered = 303,

        Spiral_Elbow_SquareT_AngledH = 304,

        //TAPS
        Spiral_Tee_Straight = 310,
        Spiral_Tee_Conical = 311,

        Spiral_Tee_Boot = 312,
        /// <summary>
        /// Spiral_Tee_Bullhead (325) and Spiral_Cross_Boot (326, below) are declared among lower
        /// values. Enum.GetValues returns members sorted by value, so both come after SpiralToRect
        /// (324) rather than beside their neighbours here.
        /// </summary>
        Spiral_Tee_Bullhead = 325,
        Spiral_Lateral_Straight = 313,
        Spiral_Lateral_Conical = 314,
        Spiral_Cross_Straight = 315,

        Spiral_Cross_Straight_Lateral = 316,

        Spiral_Cross_Conical = 317,

        Spiral_Cross_Conical_Lateral = 318,

        Spiral_Cross_Boot = 326,
        Spiral_Reducer = 319,

        Spiral_Wye = 320,

        Spiral_Offset = 321,

        Spiral_Canvas = 322,

        Spiral_Coupling = 323,

        SpiralToRect = 324,

        Spiral_Tapered_Lateral_Straight = 327,

        Spiral_Tapered_Lateral_Cross_Straight = 328,

        //Spiral Tap Endcaps
        Spiral_Tap = 420,
        Spiral_Tap_Straight = 420,
        Spiral_Tap_Straight_VD = 421,
        Spiral_Tap_Conical = 422,
        Spiral_Tap_Conical_VD = 423,
        Spiral_Tap_Lateral = 424,
        Spiral_Tap_Lateral_VD = 425,
        Spiral_Tap_ConLateral = 426,
        Spiral_Tap_ConLateral_VD = 427,
        Spiral_Tap_StrSidedSqrd = 428,
        Spiral_Tap_StrSidedSqrd_VD = 429,
        Spiral_Tap_CenterlineSqrd = 430,
        Spiral_Tap_CenterlineSqrd_VD = 431,
        Spiral_Tap_Bellmouth = 432,
        Spiral_Tap_Bellmouth_VD = 433,
        Spiral_Tap_Boot = 434,
        Spiral_Tap_Boot_VD = 435,
        Spiral_Tap_StraightSaddle = 436,
        Spiral_Tap_StraightSaddle_VD = 437,
        Spiral_Tap_ConicalSaddle = 438,
        Spiral_Tap_ConicalSaddle_VD = 439,
        Spiral_Tap_LateralSaddle = 440,
        Spiral_Tap_LateralSaddle_VD = 441,
        Spiral_Tap_ConLateralSaddle = 442,
        Spiral_Tap_ConLateralSaddle_VD = 443,
        Spiral_Tap_BootSaddle = 444,
        Spiral_Tap_BootSaddle_VD = 445,
        //STREL BELLMOUTH OVERRULED TAPS
        Spiral_Tap_StrSidedOvrd = 446,
        Spiral_Tap_StrSidedOvrd_VD = 447,
        Spiral_Tap_CenterlineOvrd = 448,
        Spiral_Tap_CenterlineOvrd_VD = 449,
        /// <summary>
        /// At 460, this is not 300 above Round_Wiremesh_Screen (190), so the +300 correspondence
        /// holds only for the tap codes.
        /// </summary>
        Spiral_Wiremesh_Screen = 460,

        RectangularPlenum = 667,

        // Miscellaneous 900-999
        Equipment = 900,

        /// <summary>
        /// The codes from here run one by one from 901 to 923 and then continue from 930 to 938.
        /// </summary>
        Flex = 901,
        FD = 902,
        FSD = 903,
        SD = 904,
        VD = 905,
        AirTerminal = 906,
        AirHandler = 907,
        LinearDiffuser = 908,
        AccessDoor = 909,
        MotorOperatedDamper = 910,
        SecurityBarrier = 911,
        DuctHeater = 912,
        PressureSensor = 913,
        SmokeDetector = 914,
        BackdraftDamper = 915,
        ReheatCoil = 916,
        Louver = 917,
        SoundAttenuator_Straight = 918,
        SoundAttenuator_Elbow = 919,
        RoofCurb = 920,
        ROVD = 921,
        FilterRack = 922,
        CurbLayout = 923,
        DrainPan = 930,
        RectangularNosing = 931,
        MFD = 932,
        SoundAttenuator_RoundStraight = 933,
        SoundAttenuator_RoundElbow = 934,
        CFD = 935,
        AnchoredAirTerminal = 936,
        CeilingAccessPanel = 937,
        FireDoor = 938,

        // OPENING PARENT ANNO
        Rect_Wall_Opening = 950,

        Rect_Slab_Opening = 951,
        Round_Wall_Opening = 952,
        Round_Slab_Opening = 953,
        Rect_Duct_Opening = 954,
        Rect_RectOpening = 955,
        Rect_RectSleeve = 956,
        Rect_RectVoid = 957,
        Rect_RectPen = 958,

        /// <summary>
        /// Unknown takes 999, the top of the miscellaneous band, and the opening codes 950 to 958
        /// also lie inside that band.
        /// </summary>
        Unknown = 999,

        //-----------------------------
        // MEP API ENUMS
        MEP_Base_Pipe = 2000,
        /// <summary>
        /// The MEP codes at 2000 and 3000 fall outside the 0 to 999 span of every other member, so
        /// a check that treats values above 999 as invalid would reject them.
        /// </summary>
        MEP_Base_Pipe_Fitting = 3000
    }
}

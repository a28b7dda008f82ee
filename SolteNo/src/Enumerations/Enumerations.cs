/*
 * Shared enumerations: layer categories, product release numbers, duct property sets, label
 * settings marked obsolete, and bracing options. Many members have explicit values, and gaps in
 * the numbering group related members. Code that stores or compares these numbers depends on the
 * values listed here.
 */
using System;

namespace SolteNo.Enumerations
{
    /// <summary>
    /// Layers are grouped by tens. Groups 10 to 60 and the 910 group use the same slots: 0 duct, 1
    /// text, 2 number, 3 dims, and in groups 10 to 60 also 4 flex, 5 elev, 6 equip, 7 equiptext.
    /// For example RATEXT is 31 and OATEXT is 51. The equipment and air-distribution groups at 70
    /// and 80 follow their own order.
    /// </summary>
    public enum LayerType
    {
        SAMPDUCT = 10, SAMPTEXT = 11, SAMPNUMBER = 12, SAMPDIMS = 13, SAMPFLEX = 14, SAMPELEV = 15, SAMPEQUIP = 16, SAMPEQUIPTEXT = 17,
        SALPDUCT = 20, SALPTEXT = 21, SALPNUMBER = 22, SALPDIMS = 23, SALPFLEX = 24, SALPELEV = 25, SALPEQUIP = 26, SALPEQUIPTEXT = 27,
        RADUCT   = 30, RATEXT   = 31, RANUMBER   = 32, RADIMS  = 33, RAFLEX   = 34, RAELEV   = 35, RAEQUIP   = 36, RAEQUIPTEXT   = 37,
        EADUCT   = 40, EATEXT   = 41, EANUMBER   = 42, EADIMS  = 43, EAFLEX   = 44, EAELEV   = 45, EAEQUIP   = 46, EAEQUIPTEXT   = 47,
        OADUCT   = 50, OATEXT   = 51, OANUMBER   = 52, OADIMS  = 53, OAFLEX   = 54, OAELEV   = 55, OAEQUIP   = 56, OAEQUIPTEXT   = 57,
        TADUCT   = 60, TATEXT   = 61, TANUMBER   = 62, TADIMS  = 63, TAFLEX   = 64, TAELEV   = 65, TAEQUIP   = 66, TAEQUIPTEXT   = 67,
        EQUIPMENT= 70, EQUIPTEXT= 71, EQUIPDIMS  = 72, FDNUMBER= 73,
        AIRDISTTEXT=80,SADIFFUSER=81,RAGRILLE    = 82, OALOUVER= 83, TAGRILLE =84, EAGRILLE  = 85,
        ANYDUCT  = 910, ANYTEXT    = 911, ANYNUMBER    = 912, ANYDIMS = 913,
        Undefined = 999,
        MEP_PIPE_LABELS = 2000
    }

    /// <summary>
    /// NullVersion and Version2007 share 0, so a zero value matches either name. Each later year
    /// adds one, up to Version2023 = 16.
    /// </summary>
    public enum AcadVersionEnum
    {
        NullVersion = 0,
        Version2007 = 0, Version2008 = 1, Version2009 = 2,
        Version2010 = 3, Version2011 = 4, Version2012 = 5,
        Version2013 = 6, Version2014 = 7, Version2015 = 8,
        Version2016 = 9, Version2017 = 10, Version2018 = 11,
        Version2019 = 12, Version2020 = 13, Version2021 = 14,
        Version2022 = 15, Version2023 = 16
    }

    public enum DtdsAirSystemType { ANY, SAMP, SALP, RA, OA, TA, EA }
    public enum DtdsContructionType { Undefined, Burn, Shear, Coil, Purchase, Spiral, Fabricate }
    /// <summary>
    /// The unnamed members count up from 0, so PVCStainless is 6 and Paintgrip is 7; Stainless304
    /// jumps to 20 and Stainless316 is 21.
    /// </summary>
    public enum DtdsMaterialType { Undefined, Galvanized, Aluminum, Blackiron, Fiberglass, PVCGalvanized,
        PVCStainless, Paintgrip, Stainless304 = 20, Stainless316 }
    /// <summary>
    /// The inch entries run 0 to 7, and the gauge entries run 21 to 24.
    /// </summary>
    public enum DtdsPressureClass { Undefined, InchWG_05, InchWG_1, InchWG_2, InchWG_3,
        InchWG_4, InchWG_6, InchWG_10, Gauge_14 = 21, Gauge_16, Gauge_18, Gauge_20 };
    public enum DtdsLongseam { Undefined, Pittsburgh, Snaplock, Pipelock, SpotWeld, Weld, LapTack, Rivet, Spiral = 10 }
    public enum DtdsGoreSeam { Undefined, SpotWeld, Weld, LapTack }
    /// <summary>
    /// The tens digit matches the piece count; _2PieceL is 21, and _4PieceMFMF and _4PieceMMFF are
    /// 41 and 42. The leading underscore is needed because a C# name cannot start with a digit.
    /// </summary>
    public enum DtdsFittingStyle { Undefined, Stamped, _1Piece = 10, _2Piece = 20, _2PieceL, _3Piece = 30, _4Piece = 40, _4PieceMFMF, _4PieceMMFF, _5Piece = 50, _6Piece = 60 }

    /// <summary>
    /// Each enum marked Obsolete still works, but every use is flagged with this message.
    /// </summary>
    [Obsolete("This will now be a part of the SyroDex Core Library")]
    public enum ConversionType { Invalid = -1, Imp_Imp = 0, Imp_MetH = 1, Imp_MetS = 2, Met_Met = 10, Met_ImpH = 11, Met_ImpS = 12 }
    [Obsolete("This will now be a part of the SyroDex Core Library")]
    public enum FractionType { SimpFrac = 0, SideBySide = 1, RoundedDecimal = 2, ExactDecimal = 3 }
    /// <summary>
    /// The order Top, Bottom, Left, Right, Front, Back matches the six label collections in ILabel.
    /// </summary>
    [Obsolete("This will now be a part of the SyroDex Core Library")]
    public enum DtDirection { Top = 0, Bottom = 1, Left = 2, Right = 3, Front = 4, Back = 5 }
    [Obsolete("This will now be a part of the SyroDex Core Library")]
    public enum DtQuadrant { FrontRight, FrontLeft, Left, Right, BackRight, BackLeft }
    [Obsolete("This will now be a part of the SyroDex Core Library")]
    public enum LeaderEndType { Arrow, Dot }
    [Obsolete("This will now be a part of the SyroDex Core Library")]
    public enum AutoRotateType { Manual, ConnectorWidth, ConnectorLength, FollowZero, FollowConnection, FollowQuad, FollowView, FollowTextLead }
    [Obsolete("This will now be a part of the SyroDex Core Library")]
    public enum ConnectionLabelToShow { WidthDepthConnection, WidthDepthSplitConnection, RoundConnection, DoNotShow }
    [Obsolete("This will now be a part of the SyroDex Core Library")]
    public enum LabelTypeEnum { BaseTextLeader, Number, ElevationDual, ElevationSingle, FD }
    [Obsolete("This will now be a part of the SyroDex Core Library")]
    public enum LabelOverrides { Visible, ElevationOffset, ElevationMessage, ElevationAdjustTop, ElevationAdjustBottom,
        OpeningElevationAdjustTop, OpeningElevationAdjustCL, OpeningElevationAdjustBottom }
    [Obsolete("This will now be a part of the SyroDex Core Library")]
    public enum LabelEnum { VisibleText, VisibleLeader, PositionText, PositionLeader, PositionDefault, PositionWidth, PositionDepth,
        /// <summary>
        /// Count is 15, the number of members before it.
        /// </summary>
        RotationAutoType, RotationManual, ConnectorFollow, ForceVertical, SplitWidthDepth, ValueText1, ValueText2, TextMasking, Count }

    /// <summary>
    /// BraceOrientation and BraceConfiguration reserve 0 for Invalid, while BraceObjectType gives 0
    /// to SingleArmIsolated.
    /// </summary>
    public enum BraceOrientation { Invalid = 0, Single, Transverse, Longitudinal }
    public enum BraceObjectType { SingleArmIsolated = 0, TrapezeHanger, PipeHanger }
    public enum BraceConfiguration { Invalid = 0, OneArmIsolated, OneArmInteriorExterior, TwoArmExterior,
        TwoArmInterior, OneArmFrontBack, TwoArmFrontBack, TwoArmFront, TwoArmBack }
}

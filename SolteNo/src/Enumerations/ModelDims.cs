/*
 * Dimension identifiers counted from 1, so Straight3 is 3 and OffsetTop3 is 25. The angle entries
 * restart at 101, and 0 has no name.
 */
namespace SolteNo.Enumerations
{   
    public enum ModelDims
    {
        Straight1 = 1,
        Straight2 = 2,
        Straight3,
        Straight4,
        OffsetRight1,
        OffsetLeft1,
        OffsetBottom1,
        OffsetTop1,
        OffsetRight2,
        OffsetLeft2,
        OffsetBottom2,
        OffsetTop2,
        Radius1,
        Radius2,
        Radius3,
        Radius4,
        Length1,
        Length2,
        Length3,
        Length4,
        Straight5,
        OffsetRight3,
        OffsetLeft3,
        OffsetBottom3,
        OffsetTop3,
        Angle1 = 101,
        Angle2,
        Angle3,
        Angle4
    }
}

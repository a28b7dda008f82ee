namespace SolteNo.Enumerations
{
    /// <summary>
    /// Frame values are grouped by view in hundreds: 1-5 fitting schedule, 101-103 equipment
    /// layout, 201-202 elevation, and NotApplicable at 999 set apart from None at 0.
    /// </summary>
    [System.Obsolete("This will now be a part of the DrawTech Core Library")]
    public enum NumberShape
    {
        None = 0,
        //fitting schedule view frame types
        Rectangle = 1,
        Circle = 2,
        Hex = 3,
        Square = 4,
        Braces = 5, //new {}

        //equipment  layout view frame types
        EquipRectangle = 101,
        EquipHex = 102,
        EquipRounded = 103,

        //Elevation Views
        ElevationRectangle = 201,
        ElevationRounded = 202,

        /// <summary>
        /// No Number
        /// </summary>
        NotApplicable = 999
    }
}

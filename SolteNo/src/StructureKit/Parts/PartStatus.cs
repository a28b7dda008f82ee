/*
 * Stages rise in steps of 5 from Designed to AsBuilt, and Undefined is 0, which is also the
 * default value.
 */
namespace SolteNo.StructureKit.Parts
{
    /// <summary>
    /// Lifecycle status values of parts.
    /// </summary>
    public enum PartStatus
    {
        Undefined = 0,
        Designed = 5,
        Reviewed = 10,
        Precoordinated = 15,
        Coordinated = 20,
        Estimated = 25,
        ReadyForExport = 30,
        Exported = 35,
        Processed = 40,
        Fabricated = 45,
        OnSite = 50,
        Installing = 55,
        Installed = 60,
        Testing = 65,
        Tested = 70,
        Accepted = 75,
        AsBuilt = 80,
        /// <summary>
        /// Voided is 999, above every stage, so status &gt;= Installed is true for a voided part.
        /// </summary>
        Voided = 999
    }
}

namespace Civilization.GameLogic
{
    /// <summary>
    /// Army message (201) sub-types under the names the repair panel uses, after the army
    /// sub-messages FormationService.CS_SUB_MSG numbers.
    /// </summary>
    public enum NetProtolType
    {
        /// <summary>
        /// Sends every army of the role back to its city.
        /// </summary>
        RedeployAll = 18,
    }
}

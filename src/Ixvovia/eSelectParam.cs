namespace Ixvovia
{
    /// <summary>
    /// This enum represent a list of state to select.
    /// </summary>
    public enum eSelectParam
    {
        /// <summary>
        /// Selection criteria by name or by type name.
        /// </summary>
        NAME,
        TYPENAME
    }
}

namespace Ixvovia
{
    /// <summary>
    /// This enum represent the type of Selection mode we can use when selecting component.
    /// </summary>
    public enum eSelectionMode
    {
        /// <summary>
        /// Which component levels a selection covers.
        /// </summary>
        TOP,
        SUB,
        ALL
    };
}

/*
 * Enum with the two action kinds, SELECT and DESELECT.
 */
namespace Ixvovia
{
    public enum eActionType
    {
        SELECT,
        DESELECT
    }
}

/*
 * Five named integer positions, a tile path followed by four corner positions.
 */
namespace Dorlario.Ortho.Parser
{
    public enum eTileParams
    {
        TILE_PATH = 0,
        BOTTOM_LEFT = 1,
        TOP_RIGHT = 2,
        BOTTOM_RIGHT = 3,
        TOP_LEFT = 4
    }
}

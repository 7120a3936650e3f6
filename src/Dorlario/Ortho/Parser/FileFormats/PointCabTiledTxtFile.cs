namespace Dorlario.Ortho.Parser.FileFormats
{
    /// <summary>
    /// Reads the PointCab tiled text file: a "PointCab" header with "Tiles", then one block of the PointCab merged layout a tile.
    /// </summary>
    public class PointCabTiledTxtFile : PointCabMergedTxtFile
    {
    }
}

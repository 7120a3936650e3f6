namespace Dorlario.Ortho.Parser.FileFormats
{
    /// <summary>
    /// Reads the SCENE merged text file: a "SCENE" header, then one block of the PointCab merged layout.
    /// </summary>
    public class SCENEMergedTxtFile : PointCabMergedTxtFile
    {
    }
}

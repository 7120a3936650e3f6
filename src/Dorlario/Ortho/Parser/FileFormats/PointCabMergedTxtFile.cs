using System;
using System.Collections.Generic;

namespace Dorlario.Ortho.Parser.FileFormats
{
    /// <summary>
    /// Reads the PointCab merged text file: a "PointCab" header, then one block of a FilePath line and four corner lines "CornerXxx X Y Z", in the order of the XML variant.
    /// </summary>
    public class PointCabMergedTxtFile : IFileParser
    {
        private const String COORDS = @"\s+(?<COORD_X>\S+)\s+(?<COORD_Y>\S+)\s+(?<COORD_Z>\S+)\s*$";

        /// Key : eTileParams value of the line
        /// Value : Pattern of the line, in the order of the lines in the file
        Dictionary<int, String> pattern;

        /// <summary>
        /// Constructor
        /// </summary>
        public PointCabMergedTxtFile()
        {
            pattern = new Dictionary<int, String>()
            {
                { (int)eTileParams.TILE_PATH, @"^\s*FilePath\s+(?<TILE_PATH>.+?)\s*$"},
                { (int)eTileParams.TOP_LEFT, @"^\s*CornerLeftUpper" + COORDS},
                { (int)eTileParams.BOTTOM_LEFT, @"^\s*CornerLeftBottom" + COORDS},
                { (int)eTileParams.TOP_RIGHT, @"^\s*CornerRightUpper" + COORDS},
                { (int)eTileParams.BOTTOM_RIGHT, @"^\s*CornerRightBottom" + COORDS},
            };
        }

        /// <summary>
        /// Parse the file given, to build a dictionary containing all tiles, and their properties
        /// </summary>
        /// <param name="filePath">Path to the target file</param>
        /// <returns>A dictionary containing a dictionary of all tiles and their properties</returns>
        public List<Dictionary<int, String>> Parse(String filePath)
        {
            return TxtHelper.Parse(filePath, pattern);
        }
    }
}

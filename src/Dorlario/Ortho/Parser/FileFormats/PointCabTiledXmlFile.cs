using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Dorlario.Ortho.Parser.FileFormats
{ 
    /// <summary>
    /// Reads the XML variant, where each Tile element holds child nodes for the path and the four
    /// corners. Each pattern string is turned into a node name by XmlHelper.
    /// </summary>
    public class PointCabTiledXmlFile : IFileParser
    {
        private const int TILE_NODES_DEPTH = 2;

        /// Key : Line number
        /// Value : Field to parse
        Dictionary<int, String> pattern;

        /// <summary>
        /// Constructor
        /// </summary>
        public PointCabTiledXmlFile()
        {
            // The keys are arbitrary ids; each property is stored under the id of its name.
            pattern = new Dictionary<int, String>()
            {
                { (int)eTileParams.TILE_PATH,"FilePath;;;3"},
                { (int)eTileParams.TOP_LEFT,"CornerLeftUpper;;;3"},
                { (int)eTileParams.BOTTOM_LEFT,"CornerLeftBottom;;;3"},
                { (int)eTileParams.TOP_RIGHT,"CornerRightUpper;;;3"},
                { (int)eTileParams.BOTTOM_RIGHT,"CornerRightBottom;;;3"},
            };
        }

        /// <summary>
        /// Parse the file given, to build a dictionary containing all tiles, and their properties
        /// </summary>
        /// <param name="filePath">Path to the target file</param>
        /// <returns>A dictionary containing a dictionary of all tiles and their properties</returns>
        public List<Dictionary<int, String>> Parse(String filePath)
        {
            XmlHelper helper = new XmlHelper();

            // Convert patterns to XmlNodeProperties
            Dictionary<int, XmlNodeProperties> nodeProperties = new Dictionary<int, XmlNodeProperties>();

            foreach (var entry in pattern)
            {
                nodeProperties.Add(entry.Key, helper.PatternToXmlNodeProp(entry.Value));
            }

            // Parse XML file
            XmlDocument doc = new XmlDocument();
            // Setting the resolver to null stops the document from loading external DTDs or
            // entities while it is read.
            doc.XmlResolver = null;
            doc.Load(filePath);

            
            List<Dictionary<int, String>> tiles = new List<Dictionary<int, string>>();
            Dictionary<int, String> tileProperties = new Dictionary<int, String>();
            List<XmlNodeList> xmlNodes = new List<XmlNodeList>();

            // Nodes down to two levels below the root's children are scanned for Tile elements.
            helper.GetNodesAtDepth(ref xmlNodes,
                                    doc.DocumentElement.ChildNodes,
                                    0,
                                    TILE_NODES_DEPTH);

            foreach (XmlNodeList nodeList in xmlNodes)
            {
                foreach (XmlNode tile in nodeList)
                {
                    if (tile.Name == "Tile")
                    {
                        int propCount = 0;
                        XmlNodeList propNodes = tile.ChildNodes;

                        foreach (XmlNode propNode in propNodes)
                        {
                            foreach (var nodeProp in nodeProperties)
                            {
                                if (propNode.Name == nodeProp.Value.Name)
                                {
                                    // The id is the one of the name that matched, so children may
                                    // come in any order.
                                    int idKey = nodeProp.Key;

                                    // Path
                                    if (nodeProp.Key == (int)eTileParams.TILE_PATH)
                                    {
                                        // The key is id XOR 822, the same value
                                        // TokenHasher.GetHashCodeByString gives for "TILE_PATH".
                                        // This lets readers look the path up by label.
                                        tileProperties.Add(idKey ^ GlobalParser.TILE_PATH,
                                                           propNode.InnerText);
                                    }
                                    // Points Features
                                    else
                                    {
                                        char[] delimiterChars = { ' ' };
                                        // Expects at least three space-separated numbers. Fewer
                                        // makes words[1] or words[2] throw
                                        // IndexOutOfRangeException.
                                        String[] words = propNode.InnerText.Split(delimiterChars, 4);
                                        // A repeated property in one tile produces a duplicate
                                        // key, and Add then throws ArgumentException.
                                        tileProperties.Add(TokenHasher.GetHashCodeByID(idKey, GlobalParser.COORD_X), words[0]);
                                        tileProperties.Add(TokenHasher.GetHashCodeByID(idKey, GlobalParser.COORD_Y), words[1]);
                                        tileProperties.Add(TokenHasher.GetHashCodeByID(idKey, GlobalParser.COORD_Z), words[2]);
                                    }

                                    ++propCount;
                                }
                            }
                        }
                        // A tile with any property missing makes the whole parse return null,
                        // discarding the tiles already read.
                        if (propCount == pattern.Count)
                        {
                            /// Adding tile in the list and
                            /// reinitializing tileProperties to contains next tile properties
                            tiles.Add(tileProperties);
                            tileProperties = new Dictionary<int, string>();
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
            }
            return tiles;
        }
    }
}

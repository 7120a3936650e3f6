/*
 * Chooses a parser for an orthophoto description file and runs it. GetOrthoType reads the file and
 * picks an eOrthoType from its extension and content. GetOrthoInfos maps that type to a new
 * IFileParser, wraps it in GlobalParser and returns the resulting Infos, or null for NONE.
 */
using static Ixvovia.Control.FileDialog;
using SolidWorks.Interop.sldworks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Dorlario.Ortho.Parser.FileFormats;
using Dorlario.Ortho.Parser;
using Dorlario.UI;

namespace Dorlario.Ortho
{
    public class ParserDispatcher
    {
        /// <summary>
        /// Values are implicit: TILE_PATH 0, BOTTOM_LEFT 1, TOP_RIGHT 2, BOTTOM_RIGHT 3, TOP_LEFT
        /// 4.
        /// </summary>
        public enum eTileParamValue
        {
            TILE_PATH,
            BOTTOM_LEFT,
            TOP_RIGHT,
            BOTTOM_RIGHT,
            TOP_LEFT,
        };

        private ISldWorks iSwApp;

        public ParserDispatcher(ISldWorks iSwApp, UserInterface uiMgr)
        {
            this.iSwApp = iSwApp;
        }

        /// <summary>
        /// Detection is by extension plus substrings, checked in order: a .txt containing
        /// "PointCab" wins over one containing "SCENE", and a PointCab text file that mentions
        /// "Tiles" is the tiled layout. Anything unmatched comes back as NONE.
        /// </summary>
        public eOrthoType GetOrthoType(Dictionary<eFileInfo, String> fileInfo)
        {
            String filePath = fileInfo[eFileInfo.PATH];
            String fileName = fileInfo[eFileInfo.NAME];
            String fileExt = fileInfo[eFileInfo.EXT];

            // The whole file is read into memory before any extension check, for .lse files too; a
            // missing path makes StreamReader throw.
            StreamReader reader = new StreamReader(filePath);
            String fileContent = reader.ReadToEnd();
            reader.Dispose();
            eOrthoType result = eOrthoType.NONE;
            bool tiledFormat = false;

            // Contains is case-sensitive, as are the extension comparisons below, so "tiles" or
            // ".TXT" do not match.
            if (fileContent.Contains("Tiles"))
            {
                tiledFormat = true;
            }

            /// Point Cab legacy
            if (fileExt == ".txt" && fileContent.Contains("PointCab"))
            {
                if (tiledFormat == false)
                {
                    result = eOrthoType.PC_MERGED;
                }
                else
                {
                    result = eOrthoType.PC_TILED;
                }
            }
            /// LightScan
            else if (fileExt == ".txt" && fileContent.Contains("SCENE"))
            {
                result = eOrthoType.SC_MERGED;
            }
            /// POINTCAB Scene
            else if (fileExt == ".lse")
            {
                result = eOrthoType.PC_LSE;
            }
                return result;
        }

        public Infos GetOrthoInfos(eOrthoType orthoType, Dictionary<eFileInfo, String> fileInfos)
        {
            // A new instance of every parser is built on each call, although only the one for
            // orthoType is used.
            Dictionary<eOrthoType, IFileParser> parsers = new Dictionary<eOrthoType, IFileParser>
            {
                { eOrthoType.NONE, null },
                { eOrthoType.PC_MERGED, new PointCabMergedTxtFile() },
                { eOrthoType.PC_TILED, new PointCabTiledTxtFile() },
                { eOrthoType.PC_LSE, new PointCabTiledXmlFile() },
                { eOrthoType.SC_MERGED, new SCENEMergedTxtFile() },
            };

            // The indexer throws KeyNotFoundException for a type not listed above; NONE is listed
            // and maps to null, which makes the method return null.
            IFileParser parser = parsers[orthoType];

            if (parser != null)
            {
                GlobalParser globalParser = new GlobalParser(parser);

                return globalParser.Parse(fileInfos);
            }
            else
            {
                return null;
            }
        }
    }
}

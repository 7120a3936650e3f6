/*
 * Turns an ortho map file into an Infos object. Parse builds the file metadata and hands the path
 * to the injected IFileParser. FormatTilesData then turns each returned block of key/value strings
 * into a Tile. Parse computes one bounding box over all tiles and passes it, and each tile's box,
 * to DimensionConverter.SetLocalParams. Every failure shows an alert and returns null rather than
 * a partial result.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

using Ixvovia.Control;
using static Ixvovia.Control.FileDialog;

using SolidWorks.Interop.swconst;

namespace Dorlario.Ortho.Parser
{
	public class GlobalParser
	{
		/// <summary>
		/// Each parsed block must hold exactly this many entries, or FormatTilesData rejects the
		/// whole file.
		/// </summary>
		private const int BLOCK_MATCH_COUNT = 13;
		/// <summary>
		/// At or above this tile count, the user is asked whether to continue.
		/// </summary>
		private const int MAX_TILES_COUNT = 300;

		/// <summary>
		/// Each corner value is XORed with these to get the lookup key for that corner's X, Y or Z
		/// text; TILE_PATH is itself the key of the image path.
		/// </summary>
		public const int COORD_X  = 66; 
		public const int COORD_Y  = 132;
		public const int COORD_Z  = 360;
		public const int TILE_PATH = 822;

        private IFileParser	parsingStrategy;

		public GlobalParser(IFileParser parsingStrategy)
		{
			this.parsingStrategy = parsingStrategy;	
		}

		/// <summary>
		/// Returns null as soon as any block has the wrong entry count or a coordinate that fails
		/// to parse, so one bad block discards every tile; an empty input gives an empty list.
		/// </summary>
		private List<Tile> FormatTilesData(List<Dictionary<int, string>> results)
		{
			List<Tile> tiles = new List<Tile>();

			for (int i = 0; i < results.Count; i++)
			{
				CultureInfo culture = CultureInfo.InvariantCulture;

				Dictionary<int, Point3D> points = new Dictionary<int, Point3D>();
				Dictionary<int, string>  currentBlockResults = results[i];

				if(currentBlockResults.Count != BLOCK_MATCH_COUNT)
				{
                    return null;
				}
				
				// Every eTileParams value except TILE_PATH is treated as a corner and yields one
				// point stored under that value.
				Array tileEnumValues = Enum.GetValues(typeof(eTileParams));
				foreach (object tileAttr in tileEnumValues)
				{
                    if ((int)tileAttr == (int)eTileParams.TILE_PATH)
                        continue;

					int    cornerKey = (int)tileAttr;
					double coordX = 0, coordY = 0, coordZ = 0;
					// The invariant culture makes a dot the decimal separator whatever the system
					// locale; a key absent from the block makes the indexer throw instead of
					// returning null.
					bool   parseX = double.TryParse(currentBlockResults[cornerKey ^ COORD_X], NumberStyles.Any, culture, out coordX);
					bool   parseY = double.TryParse(currentBlockResults[cornerKey ^ COORD_Y], NumberStyles.Any, culture, out coordY);
					bool   parseZ = double.TryParse(currentBlockResults[cornerKey ^ COORD_Z], NumberStyles.Any, culture, out coordZ);

					if (parseX && parseY && parseZ) 
					{
						points[cornerKey] = new Point3D(coordX, coordY, coordZ);
					}
					else
						return null;
				}

				Tile tile = new Tile(points);
				// The same path string feeds both properties: ImgName keeps only the file name,
				// while ImgPath normalizes the leading prefix and the slashes.
				tile.ImgName = currentBlockResults[TILE_PATH];

                tile.ImgPath = currentBlockResults[TILE_PATH];
                tile.BoundingBox.CenterX = 0;
                tile.BoundingBox.CenterY = 0;
				tiles.Add(tile);
			}

			return tiles;
		}

		private Infos CreateOrthoInfo(Dictionary<eFileInfo,string> fileInfos)
		{
			Infos ortho = new Infos();
			ortho.FilePath = fileInfos[eFileInfo.PATH];
			// The trailing backslash lets callers append a file name directly.
			ortho.FolderPath = Path.GetDirectoryName(ortho.FilePath) + @"\";
			ortho.FileName = fileInfos[eFileInfo.NAME];

			return ortho;
		}

        public Infos Parse(Dictionary<eFileInfo, string> fileInfos)
		{
			Infos mapInfos = CreateOrthoInfo(fileInfos); 
			// Null from the strategy means the file could not be parsed; an empty list passes this
			// check and is reported as a format error below.
			List<Dictionary<int, string>> parseResults = parsingStrategy.Parse(mapInfos.FilePath);

            if (parseResults == null)
			{
				Alert.Instance().Show(Alert.eAlertID.PARSE_FILE_ERROR, mapInfos.FilePath, swMessageBoxBtn_e.swMbOk);
				return null;
			}

			List<Tile> tiles = FormatTilesData(parseResults);

            if (tiles == null || tiles.Count == 0)
			{
                Alert.Instance().Show(Alert.eAlertID.FILE_FORMAT_ERROR, mapInfos.FilePath, swMessageBoxBtn_e.swMbOk);
				return null;
			}

			if (tiles.Count >= MAX_TILES_COUNT)
			{
				// With OK the parse goes on despite the large count; only Cancel aborts it.
				int ret = Alert.Instance().Show(Alert.eAlertID.TOO_MANY_TILES, mapInfos.FilePath, swMessageBoxBtn_e.swMbOkCancel);
				if(ret == (int)swMessageBoxResult_e.swMbHitCancel)//Cancel button
					return null;
			}

            // The overall box is computed from the tile boxes before any of them is handed to
            // SetLocalParams by ref.
            mapInfos.boundingBox = DimensionConverter.CalculateBoundingValues(tiles);
			DimensionConverter.SetLocalParams(ref mapInfos.boundingBox);

			foreach(Tile tile in tiles)
			{
				// boundingBox is a public field because a property cannot be passed by ref.
				DimensionConverter.SetLocalParams(ref tile.boundingBox);
			}

            mapInfos.Tiles = tiles;

			return mapInfos;
		}
	}
}

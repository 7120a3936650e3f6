/*
 * Feeds each sample file straight to a ParserDispatcher built with two null arguments and checks
 * the tiles and bounding box it reports. It also checks the null the dispatcher gives for a file
 * of no known format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dorlario.Ortho;
using Xunit;
using static Ixvovia.Control.FileDialog;

namespace Dorlario.Tests
{
    public class ParserTests
    {
        /// <summary>
        /// Builds the three entries the parser reads: the full path, the file name without
        /// extension, and the extension, which Path.GetExtension returns with its leading dot, e.g.
        /// ".lse".
        /// </summary>
        private static Dictionary<eFileInfo, string> FileInfo(string file)
        {
            string path = Machine.Data(file);
            return new Dictionary<eFileInfo, string>
            {
                { eFileInfo.PATH, path },
                { eFileInfo.NAME, Path.GetFileNameWithoutExtension(path) },
                { eFileInfo.EXT, Path.GetExtension(path) },
            };
        }

        [Theory]
        [InlineData("pointcab_merged.txt", eOrthoType.PC_MERGED, "ortho.png")]
        [InlineData("pointcab_tiled.txt", eOrthoType.PC_TILED, "tile_0.png", "tile_1.png")]
        [InlineData("scene_merged.txt", eOrthoType.SC_MERGED, "ortho.png")]
        [InlineData("one_tile.lse", eOrthoType.PC_LSE, "ortho.png")]
        [InlineData("several_tiles.lse", eOrthoType.PC_LSE, "tile_0.png", "tile_1.png")]
        [InlineData("tiles_other_order.lse", eOrthoType.PC_LSE, "tile_0.png", "tile_1.png")]
        public void FileGivesItsTilesAndBox(string file, eOrthoType type, params string[] images)
        {
            Infos infos = new ParserDispatcher(null, null).GetOrthoInfos(type, FileInfo(file));

            Assert.Equal(images, infos.Tiles.Select(t => t.ImgPath));
            // Every sample file describes the same box, from (0, 0, 5) to (10, 0, 0), and
            // tiles_other_order.lse must still give tile_0 before tile_1.
            Assert.Equal(new[] { 0.0, 0, 5, 10, 0, 0 }, new[] {
                infos.BoundingBox.TopLeftCorner.X, infos.BoundingBox.TopLeftCorner.Y, infos.BoundingBox.TopLeftCorner.Z,
                infos.BoundingBox.BottomRightCorner.X, infos.BoundingBox.BottomRightCorner.Y, infos.BoundingBox.BottomRightCorner.Z });
        }

        [Fact]
        public void OtherFileGivesNull()
        {
            ParserDispatcher dispatcher = new ParserDispatcher(null, null);
            Dictionary<eFileInfo, string> info = FileInfo("not_ortho.txt");

            // The type comes from GetOrthoType here rather than being fixed, so this one check
            // covers detection and parsing of the unknown file together.
            Assert.Null(dispatcher.GetOrthoInfos(dispatcher.GetOrthoType(info), info));
        }
    }
}

/*
 * Runs one start behind the licence check, shared by all four tests through a Lazy. It loads
 * several_tiles.lse, picks a point on face 1 and then uses each tile tool in turn. The printed
 * output is split at each "\n> ", so each test checks only the text that follows its own command.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Dorlario.Tests
{
    /// <summary>The tools that work on loaded tiles, from one start behind the licence check.</summary>
    public class TileToolTests
    {
        private static readonly Lazy<string[]> Steps = new Lazy<string[]>(() => Regex.Split(new Machine().RunBehindLicenceCheck(
            "file " + Machine.Data("several_tiles.lse"), "click Add ortho images", "selectface 1 0 0 0",
            "click Show/hide tiles", "click Invert background", "click Insert camera",
            "clear", "selectfeature Orthoimages", "click Remove ortho folder"), "\n> "));

        private static string After(string command)
        {
            // Gives the first piece that starts with the given prefix, or null if none does; a
            // short prefix such as "click Invert" is enough because each tool is clicked only
            // once.
            return Array.Find(Steps.Value, s => s.StartsWith(command));
        }

        [Fact]
        public void ShowHideHidesTheTileNearestThePickedPoint()
        {
            Assert.Matches("decal 1: .* transparency 1 ", After("click Show/hide"));
            Assert.Matches("decal 2: .* transparency 0 ", After("click Show/hide"));
        }

        [Fact]
        public void InvertBackgroundSwitchesTheMaskOfTheSelectedTiles()
        {
            Assert.Matches("decal 1: .* mask 3", After("click Invert"));
            Assert.Matches("decal 2: .* mask 3", After("click Invert"));
        }

        [Fact]
        public void InsertCameraAddsACamera()
        {
            Assert.Contains("camera: Camera1", After("click Insert camera"));
        }

        [Fact]
        public void RemoveOrthoFolderDeletesTheFolderWithItsTilesAndDecals()
        {
            Assert.Contains("FtrFolder:several_tiles-", After("selectfeature"));
            Assert.DoesNotContain("several_tiles", After("click Remove"));
            Assert.DoesNotContain("decal ", After("click Remove"));
        }
    }
}

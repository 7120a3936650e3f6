/*
 * Runs the host example as a separate process on a fresh Machine, feeds it scripted commands and
 * checks the text it prints. The first two tests start the host example itself, so the add-in's
 * licence check decides what is enabled. The last two go through RunBehindLicenceCheck, which runs
 * the jobs with the add-in enabled.
 */
using System;
using System.Linq;
using Xunit;

namespace Dorlario.Tests
{
    /// <summary>
    /// Starts of the host example on a clean machine, and the add-in's jobs, each started behind
    /// the licence check.
    /// </summary>
    public class HostTests
    {
        [Fact]
        public void CleanStartWithoutALicenceFileLeavesTheJobsGreyedOut()
        {
            string output = new Machine().Run("click About", "click Add ortho images");

            // Each of the six job commands must be listed as disabled, while Settings and About
            // stay enabled, and clicking a job only reports that it is greyed out.
            foreach (string command in new[] { "Add ortho images", "Remove ortho folder", "Image properties", "Show/hide tiles", "Invert background", "Insert camera" })
                Assert.Contains("[off] " + command + " -> ControlDispatcher(", output);
            Assert.Contains("[on ] Settings", output);
            Assert.Contains("[on ] About", output);
            Assert.Contains("icons embedded", output);
            Assert.DoesNotContain("icons missing", output);
            Assert.Contains("License status unknown", output);
            Assert.Contains("command is greyed out: Add ortho images", output);
        }

        [Fact]
        public void SettingsAreSavedAndReadAtTheNextStartWhereAMadeUpLicenceIsRefused()
        {
            Machine machine = new Machine();
            string licence = Machine.Data("not_ortho.txt");
            string output = machine.Run("click Settings", "set 11 Français", "set 14 5", "page", "set 8 " + licence, "press 18", "ok");
            Assert.Contains("13 Tile selection radius / Tile selection radius: 5", output);
            Assert.Contains("Settings were saved", output);

            // This second start on the same Machine shares its home folder, so the French language
            // saved in the first start is read back and the menu captions are French; the made-up
            // licence saved then still leaves the first job off.
            output = machine.Run("click Paramètres", "page", "click À propos");
            Assert.Contains("11 Langue / Langue: Français", output);
            Assert.Contains("14 Rayon de sélection des tuiles / Rayon de sélection des tuiles: 5", output);
            Assert.Contains("8 Licence / : " + licence, output);
            Assert.Contains("[off] Ajouter des orthoimages", output);
            Assert.DoesNotContain("Jours d'essai restants", output);
        }

        [Fact]
        public void AddOrthoLoadsEachFormatIntoDecalsAndFoldersAndRefusesOtherFiles()
        {
            string files = string.Join(";", new[] { "one_tile.lse", "several_tiles.lse", "pointcab_merged.txt", "pointcab_tiled.txt", "scene_merged.txt" }.Select(Machine.Data));
            string output = new Machine().RunBehindLicenceCheck("file " + files, "click Add ortho images", "file " + Machine.Data("not_ortho.txt"), "click Add ortho images");

            foreach (string name in new[] { "one_tile", "several_tiles", "pointcab_merged", "pointcab_tiled", "scene_merged" })
                Assert.Contains("FtrFolder:" + name + "-", output);
            // The five files give 1 + 2 + 1 + 2 + 1 = 7 decals (tile counts as in ParserTests), so
            // decal 7 must exist, and a decal 8 would mean the refused file added one.
            Assert.Contains("decal 7:", output);
            Assert.DoesNotContain("decal 8:", output);
            Assert.Contains("message: [DORLARIO] Unsupported orthoimage file format : not_ortho", output);
        }

        [Fact]
        public void ImagePageAppliesLuminosityAndTransparencyToTheSelectedDecals()
        {
            string output = new Machine().RunBehindLicenceCheck("file " + Machine.Data("one_tile.lse") + ";" + Machine.Data("several_tiles.lse"), "click Add ortho images",
                "selectface 2", "click Image properties", "set 1 40", "set 5 30", "page", "press 6", "ok");

            Assert.Contains("2 Luminosity / Luminosity: 40", output);
            Assert.Contains("4 Transparency / Transparency: 30", output);
            // Only the selected decal 2 changes: the page values 40 and 30 are percentages, shown
            // on the decal as 0.4 and 0.3, while decal 1 keeps 0 and 0.
            Assert.Matches("decal 1: .* brightness 0 transparency 0 ", output);
            Assert.Matches("decal 2: .* brightness 0.4 transparency 0.3 ", output);
        }
    }
}

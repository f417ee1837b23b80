/*
 * Runs the program twice in one home folder: the first run has no licence file, starts as player
 * and quits from its menu, then saves language 1 into the player settings. The second run reuses
 * that folder and must show its menu in the saved language.
 */
using UnityEngine;
using Xunit;

public class StartupTests
{
    [Fact]
    public void StartsAsPlayerInTheSavedLanguageAndQuitsFromItsMenu()
    {
        string home;
        using (Harness h = new Harness())
        {
            Assert.True(Zentrale.isPlayer);
            Assert.Contains("no licence file: player", h.Log.ToString());
            Assert.Equal(new[] { "Beenden", "Standpunkte" }, h.Screen());
            Assert.True(h.Click("Beenden"));
            Assert.True(Engine.HasQuit);
            Assert.Contains("Quitt  isSaved:  True", h.Log.ToString());

            OptionsMenue.EditorOptionSettings player = new OptionsMenue.EditorOptionSettings("playerSettings");
            player.settingsTable["lang"][1] = 1;
            player.Save();
            // Keep stops the first harness from removing its home folder, so the second harness
            // can start in it.
            h.Keep = true;
            home = h.Home;
        }
        using (Harness h = new Harness(home: home))
        {
            Assert.Equal(new[] { "Exit", "Viewpoints" }, h.Screen());
            Assert.Equal(1, Zentrale.currentLanguage);
        }
    }
}

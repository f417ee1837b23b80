/*
 * Exercises the Options dialog by clicking labels in whichever language is active. Options picks
 * File or Datei and Options or Optionen from Zentrale.currentLanguage, so the helper works before
 * and after English is chosen. One test checks that changed options act at once, are written to
 * the settings files and are read again by a second harness started in the kept folder. Another
 * checks that Cancel restores the live language and the settings tables. The last removes the
 * licence.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>File > Options: set, save and apply; cancel; the licence tab.</summary>
public class OptionsTests
{
    static void Options(Harness h)
    {
        // The English label is used only when a menu exists and the language is 1.
        Assert.True(h.Click(h.Menu != null && Zentrale.currentLanguage == 1 ? "File" : "Datei"));
        Assert.True(h.Click(Zentrale.currentLanguage == 1 ? "Options" : "Optionen"));
    }

    [Fact]
    public void ChangedOptionsAreAppliedSavedAndReadByTheNextStart()
    {
        string home;
        using (Harness h = EditorTests.Editor())
        {
            EditorTests.Open(h, "house");
            // The ground renderer is kept across the dialog so its shader can be compared after
            // each OK.
            Renderer ground = GameObject.Find("Ground").renderer;
            Options(h);
            Assert.True(h.Click("Spiegelnder Boden"));
            // Several controls share the label arrowRight, so nth picks one by its order on
            // screen.
            Assert.True(h.Click("arrowRight", 4));
            Assert.True(h.Click("OK"));
            // The walker must hold 20 + 2 × 15 = 50 after OK.
            Assert.Equal(20f + 2 * 15, h.Field<float>(GameObject.Find("First Person Controller").GetComponent<FPSWalker>(), "maxLodDist"));
            Assert.Equal("Presenter/FX/Mirror_Ground", ground.sharedMaterial.shader.name);
            Assert.True(ground.GetComponent<MirrorReflection>().enabled);
            // Applying options marks the scene as unsaved.
            Assert.False(Zentrale.IsSaved);

            Options(h);
            Assert.True(h.Click("arrowRight", 1));
            // After the first arrow the tab already shows English labels, so the language switches
            // before OK.
            Assert.Contains("Language", h.Screen());
            Assert.Contains("English", h.Screen());
            Assert.True(h.Click("arrowRight", 2));
            Assert.True(h.Click("arrowRight", 4));
            Assert.True(h.Click("Shadow"));
            Assert.True(h.Click("Player"));
            Directory.CreateDirectory(Path.Combine(h.Home, "SPECIALS"));
            // An 8 × 4 PNG saved as splash.jpg gives the splash picker one entry to click.
            // Data/playerSplash.jpg must exist after the dialog.
            File.WriteAllBytes(Path.Combine(h.Home, "SPECIALS/splash.jpg"), new Texture2D(8, 4).EncodeToPNG());
            Assert.True(h.Click("Splash image"));
            Assert.True(h.Click("splash"));
            Assert.True(h.Click("OK"));
            Assert.True(h.Click("arrowRight", 5));
            Assert.True(h.Click("OK"));
            Assert.Equal(LightRenderMode.ForcePixel, GameObject.Find("Sun").light.renderMode);
            Assert.Equal("Presenter/Diffuse", ground.sharedMaterial.shader.name);
            Assert.False(ground.GetComponent<MirrorReflection>().enabled);
            // After No, the waits expect the program to pass through level 0 and then back to
            // level 1 with a menu.
            Assert.True(h.Click("No"));

            Assert.True(File.Exists(Path.Combine(h.Home, "Data/playerSplash.jpg")));
            h.Frames(200, () => Application.loadedLevel == 0);
            h.Frames(400, () => Application.loadedLevel == 1 && h.Menu != null);
            h.Frames(3);
            // Width and height are compared using the same float arithmetic the expected values
            // are built with: 1920 / 1.2, then that width / 1.6.
            Assert.Equal((int)(1920 / 1.2f), Screen.width);
            Assert.Equal((int)((int)(1920 / 1.2f) / 1.6f), Screen.height);
            Assert.Equal("File", h.Screen()[0]);
            // New settings objects read the saved files, proving the values were written and not
            // only held in memory.
            Assert.Equal(3, new OptionsMenue.EditorOptionSettings("editorSettings").getCurrent("perf"));
            Assert.Equal(4f, new OptionsMenue.EditorOptionSettings("playerSettings").getCurrent("splashDuration"));
            // Keep holds the folder, so the second harness starts there and reads the saved
            // options.
            h.Keep = true;
            home = h.Home;
        }
        using (Harness h = new Harness(licensed: true, home: home))
        {
            Assert.Equal((int)(1920 / 1.2f), Screen.width);
            // A language of 1 after a fresh start shows that it came from the saved settings.
            Assert.Equal(1, Zentrale.currentLanguage);
        }
    }

    [Fact]
    public void CancelPutsEveryOptionBack()
    {
        using (Harness h = EditorTests.Editor())
        {
            Options(h);
            Assert.True(h.Click("arrowRight", 1));
            Assert.True(h.Click("arrowRight", 3));
            // The language changes live while the dialog is open, and Cancel must put it back to
            // 0.
            Assert.Equal(1, Zentrale.currentLanguage);
            Assert.True(h.Click("Cancel"));
            Assert.Equal(0, Zentrale.currentLanguage);
            Assert.Equal("Datei", h.Screen()[0]);
            OptionsMenue options = h.Z.GetComponent<OptionsMenue>();
            var table = h.Field<OptionsMenue.EditorOptionSettings>(options, "editor_settings").settingsTable;
            Assert.Equal(0, table["lang"][1]);
            Assert.Equal(2, table["aspect"][1]);
            // Cancel must not write the editor settings file.
            Assert.False(File.Exists(Path.Combine(h.Home, "Data/editorSettings.dat")));

            // Cancel goes back to what OK last saved.
            Options(h);
            Assert.True(h.Click("Player"));
            Assert.True(h.Click("arrowRight", 5));
            Assert.True(h.Click("OK"));
            Options(h);
            Assert.True(h.Click("Abbrechen"));
            // Cancel leaves splashDuration at the 3 that the earlier OK saved.
            Assert.Equal(3, h.Field<OptionsMenue.EditorOptionSettings>(options, "player_settings").settingsTable["splashDuration"][1]);
        }
    }

    [Fact]
    public void TheLicenceTabClearsTheLicence()
    {
        using (Harness h = EditorTests.Editor())
        {
            Options(h);
            Assert.True(h.Click("Lizenz"));
            Assert.True(h.Click("Lizenz entfernen"));
            h.Frames(2);
            // Removing the licence deletes the file and logs a message.
            Assert.False(File.Exists(Path.Combine(h.Home, "presenter.license")));
            Assert.Contains("licence cleared", h.Log.ToString());
        }
    }
}

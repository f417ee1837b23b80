/*
 * Opens the house scene in the editor and drives the Datei entries for styles and the
 * Veröffentlichen submenu. Publish clicks an item, an optional toggle and then the confirm button,
 * in that order. The tests then look at files under OUTPUT or SPECIALS and at the URLs the program
 * asked to open. They also check that the menu and the camera return to how they were. The package
 * test ends by starting an unlicensed harness inside the package folder to load what was written.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The editor's File and Publish jobs on an open scene: styles, player, screenshot, panorama.</summary>
public class PublishTests
{
    static Harness OpenHouse()
    {
        Harness h = EditorTests.Editor();
        EditorTests.Open(h, "house");
        return h;
    }

    static void Publish(Harness h, string item, string ok, string toggle = null)
    {
        Assert.True(h.Click("Datei"));
        Assert.True(h.Click("Veröffentlichen"));
        Assert.True(h.Click(item));
        if (toggle != null) Assert.True(h.Click(toggle));
        Assert.True(h.Click(ok));
    }

    static void ImportStyle(Harness h, string name)
    {
        Assert.True(h.Click("Datei"));
        Assert.True(h.Click("Stil importieren"));
        GUI.Type(name);
        Assert.True(h.Click("Stil importieren"));
        // Ten frames let the import take effect before the material is read.
        h.Frames(10);
    }

    [Fact]
    public void AnExportedStyleImportedAgainGivesTheMaterialsBack()
    {
        using (Harness h = OpenHouse())
        {
            Assert.True(h.Click("Datei"));
            Assert.True(h.Click("Stil exportieren"));
            // The second click, on the dialog's button with the same label, performs the export.
            Assert.True(h.Click("Stil exportieren"));
            Assert.True(File.Exists(Path.Combine(h.Home, "OUTPUT/styles/house.bin")));

            PRES_Material chair = EditorTests.ChairMaterial(h);
            chair.setColorFromTable(Color.green);
            // Fills the 16-entry colour table with black, so the import must restore entry 15.
            h.Z.getPreviewBehaviour().setColorTable(Enumerable.Repeat(Color.black, 16).ToArray());
            ImportStyle(h, "house");
            Assert.Equal(SceneFile.ChairColor, chair.color);
            Assert.StartsWith("wood.png", chair.mainTexture.name);
            Assert.Equal(new Color(1f, 0.5f, 0.5f, 1f), h.Z.getPreviewBehaviour().getColorTable()[15]);

            chair.setColorFromTable(Color.green);
            // A style written with version 2.00 must still restore the colour.
            SceneFile.Write(h.Home, "OUTPUT/styles/old", bin: true, version: "2.00");
            ImportStyle(h, "old");
            Assert.Equal(SceneFile.ChairColor, chair.color);
            // A style name with no file must not throw.
            ImportStyle(h, "missing");
            Assert.DoesNotContain("Exception:", h.Log.ToString());
        }
    }

    [Fact]
    public void PublishPlayerWritesAPackageThatOpensInThePlayer()
    {
        string package;
        using (Harness h = OpenHouse())
        {
            Publish(h, "Player", "Player", "Per E-Mail senden");
            h.Frames(5);
            package = Path.Combine(h.Home, "OUTPUT/player/house");
            Assert.True(File.Exists(Path.Combine(package, "house.bin")));
            Assert.True(File.Exists(Path.Combine(package, "UnityPlayer.exe")));
            Assert.True(File.Exists(Path.Combine(package, "Data/symbole/S/S_Chair.unity3d")));
            // The package leaves out the licence and the menu settings, and the player folder
            // holds only the package directory.
            Assert.False(File.Exists(Path.Combine(package, "presenter.license")));
            Assert.False(File.Exists(Path.Combine(package, "Data/menuSettings.dat")));
            Assert.Empty(Directory.GetFiles(Path.Combine(h.Home, "OUTPUT/player")));
            // Publishing leaves the scene loaded in the editor unchanged.
            Assert.Equal("scenes/house.prs", h.Z.getLoadedFilename());
            Assert.StartsWith("mailto:?subject=house&body=", Application.OpenedURLs.Last());
            h.Keep = true;
        }
        // Started unlicensed in the package folder, this harness runs the way the player does.
        using (Harness p = new Harness(home: package))
        {
            p.Z.openBinFile("house.bin");
            EditorTests.Loaded(p);
            Assert.Equal("scene loaded", Textout.getText());
            Assert.Equal(3, ((PresenterSymbolObject)p.Z.getPresenterList()["S_Chair&7"]).transforms.Length);
        }
        // Three levels up from the package is the first harness's Home, which Keep preserved, so
        // it is deleted here.
        Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(package))), true);
    }

    [Fact]
    public void ScreenshotWritesAPngAndOpensIt()
    {
        using (Harness h = OpenHouse())
        {
            Publish(h, "Bildschirmfoto", "Bildschirmfoto");
            // The menu is hidden while the shot is taken and shown again afterwards.
            Assert.True(h.Menu.invisible);
            h.Seconds(1);
            string png = Path.Combine(h.Home, "OUTPUT/screenshots/house.png");
            Texture2D shot = new Texture2D(4, 4);
            Assert.True(shot.LoadImage(File.ReadAllBytes(png)));
            // The saved image is as wide as the screen.
            Assert.Equal(Screen.width, shot.width);
            Assert.False(h.Menu.invisible);
            Assert.Equal("OUTPUT/screenshots/house.png", Application.OpenedURLs.Last());
        }
    }

    [Fact]
    public void PanoramaWritesSixFacesAndGivesTheCameraBack()
    {
        using (Harness h = OpenHouse())
        {
            Camera cam = Camera.main;
            float fov = cam.fieldOfView;
            Publish(h, "Panorama", "Panorama");
            h.Frames(3);
            for (int i = 0; i < 6; i++)
                Assert.True(File.Exists(Path.Combine(h.Home, "SPECIALS/PANORAMA/pano" + i + ".png")));
            // The field of view and the viewport width must match what they were before the
            // panorama.
            Assert.Equal(fov, cam.fieldOfView);
            Assert.Equal(new Rect(0, 0, 1, 1).width, cam.rect.width);
            Assert.False(h.Menu.invisible);
        }
    }
}
